/*
 * Keeps a chart legend box's settings as WPF dependency properties; each change callback copies
 * the new value into an m_ field, and most then call ckvgs, so drawing and hit testing read the
 * fields rather than the properties. Init builds fonts, fill, shadow and offset and pushes the
 * defaults back through SetCurrentValue. Turning AutoSize off, or setting Width or Height, builds
 * two scrollbars that the two render methods lay out inside m_rectRender. yspxp maps the pointer
 * near an edge to a ResizePoint and then to size deltas. Series-title routed events go to the
 * owning chart, with handlers queued until a chart exists.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;

using PointFloat = Arction.RenderingDefinitions.PointFloat;
using RectangleRD = Arction.RenderingDefinitions.RectangleRD;
using ColorRD = Arction.RenderingDefinitions.ColorRD;

using System.Runtime.Serialization;

namespace Arction.Wpf.ChartingMVVM.Views
{
    //===============================================================================================================================
    /// <summary>
    /// Base class of the legend box.
    /// </summary>
    [Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]

    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxBase : DraggableObject
    {
        //############################################################################################
        // **** STATIC MEMBERS AND EVENTS ****

        /// <summary>Minimum width of legendbox when resizing.</summary>
        internal static readonly int MinWidth = 50;
        /// <summary>Minimum height of legendbox when resizing.</summary>
        internal static readonly int MinHeight = 25;

        /// <summary>
        /// Extra pixels outside m_rectRender that still count as being on the box, read from the
        /// system resize-frame border sizes when the type initializes. IsPositionOver and the edge
        /// tests in yspxp widen the rectangle by these, so a resize grip can be grabbed just
        /// outside the drawn border. Later changes to the system setting are not re-read.
        /// </summary>
        private static int OutsidePixelMarginHorizontal = (int)SystemParameters.ResizeFrameVerticalBorderWidth;
        private static int OutsidePixelMarginVertical = (int)SystemParameters.ResizeFrameHorizontalBorderHeight;
        /// <summary>Identifies the <see cref="SeriesTitleMouseDownEvent"/>.</summary>
        [NonSerializedAttribute]
        [Description("Occurs when a user interactive device is pressed down on a series title.")]
        public static RoutedEvent SeriesTitleMouseDownEvent = EventManager.RegisterRoutedEvent(
            "SeriesTitleMouseDown", RoutingStrategy.Bubble, typeof(SeriesTitleUserActionEventHandler), typeof(LegendBoxBase));

        /// <summary>Identifies the <see cref="SeriesTitleMouseUpEvent"/>.</summary>
        [NonSerializedAttribute]
        [Description("Occurs when a user interactive device button is released over a series title.")]
        public static RoutedEvent SeriesTitleMouseUpEvent = EventManager.RegisterRoutedEvent(
            "SeriesTitleMouseUp", RoutingStrategy.Bubble, typeof(SeriesTitleUserActionEventHandler), typeof(LegendBoxBase));

        /// <summary>Identifies the <see cref="SeriesTitleMouseClickEvent"/>.</summary>
        [NonSerializedAttribute]
        [Description("Occurs when a user interactive device button is clicked on a series title.")]
        public static RoutedEvent SeriesTitleMouseClickEvent = EventManager.RegisterRoutedEvent(
            "SeriesTitleMouseClick", RoutingStrategy.Bubble, typeof(SeriesTitleUserActionEventHandler), typeof(LegendBoxBase));

        /// <summary>Identifies the <see cref="SeriesTitleMouseDoubleClickEvent"/>.</summary>
        [NonSerializedAttribute]
        [Description("Occurs when a mouse button is double-clicked on a series title.")]
        public static RoutedEvent SeriesTitleMouseDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "SeriesTitleMouseDoubleClick", RoutingStrategy.Bubble, typeof(SeriesTitleUserActionEventHandler), typeof(LegendBoxBase));

        /// <summary>The Visible dependency property's name.</summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(LegendBoxBase),
            new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleProperty)));
        /// <summary>Defines if legend box is visible.</summary>
        [Description("Gets or sets if legend box is visible. This is a dependency property.")]
        [DefaultValue(true)]

        public bool Visible
        {
            // OnVisibleProperty mirrors the value into the inherited m_bVisible and skips the
            // update when the field already holds it.
            get { return ((bool)GetValue(LegendBoxBase.VisibleProperty)); }
            set { SetValue(LegendBoxBase.VisibleProperty, value); }
        }
        /// <summary>The Offset dependency property's name.</summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(PointIntXY), typeof(LegendBoxBase),
            new PropertyMetadata(null, new PropertyChangedCallback(OnOffsetProperty)));
        /// <summary>Offset from location calculated by Position property.</summary>
        [Description("Gets or sets offset from location calculated by Position property. This is a dependency property.")]

        public PointIntXY Offset
        {
            // The metadata default is null, but Init's CreateOffset sets a current value of a new
            // PointIntXY at (0, 0), and assigning null makes SetOffsetValue create another one.
            get { return ((PointIntXY)GetValue(LegendBoxBase.OffsetProperty)); }
            set { SetValue(LegendBoxBase.OffsetProperty, value); }
        }
        /// <summary>The Layout dependency property's name.</summary>
        public static readonly DependencyProperty LayoutProperty =
            ChartNode.ckvgk<LegendBoxLayout, LegendBoxBase>(
            "Layout", LegendBoxLayout.Horizontal,
            new PropertyChangedCallback(OnLayoutProperty),
            new ChartNode.mowsf(LayoutCoerceValue),
            null
            );
        /// <summary>Defines layout.</summary>
        [Description("Gets or sets layout. This is a dependency property.")]
        [DefaultValue(LegendBoxLayout.Horizontal)]

        public LegendBoxLayout Layout
        {
            // Reads the coerced value. While AutoSize is false, LayoutCoerceValue turns
            // HorizontalRowSpan into Horizontal and VerticalColumnSpan into Vertical, so a span
            // layout set here can read back as the plain one.
            get { return ((LegendBoxLayout)GetValue(LegendBoxBase.LayoutProperty)); }
            set { SetValue(LegendBoxBase.LayoutProperty, value); }
        }
        /// <summary>The ShowCheckBoxes dependency property's name.</summary>
        public static readonly DependencyProperty ShowCheckboxesProperty =
            DependencyProperty.Register("ShowCheckBoxes", typeof(bool), typeof(LegendBoxBase),
            new PropertyMetadata(true, new PropertyChangedCallback(OnShowCheckboxesProperty)));
        /// <summary>Defines if show checkboxes.</summary>
        [Description("Gets or sets if show checkboxes for selecting visibility of series. This is a dependency property.")]
        [DefaultValue(true)]

        public bool ShowCheckboxes
        {
            get { return ((bool)GetValue(LegendBoxBase.ShowCheckboxesProperty)); }
            set { SetValue(LegendBoxBase.ShowCheckboxesProperty, value); }
        }
        /// <summary>The CheckBoxSize dependency property's name.</summary>
        public static readonly DependencyProperty CheckBoxSizeProperty =
            ChartNode.ckvgk<int, LegendBoxBase>(
            "CheckBoxSize", (int)15,
            new PropertyChangedCallback(OnCheckBoxSizeProperty),
            new ChartNode.mowsf(OnLegendBoxCheckBoxSizeCoerceValue),
            null
            );
        /// <summary>Checkbox size for legendbox.</summary>
        [Description("Gets or sets checkbox size in DPI. This is a dependency property.")]
        [DefaultValue(15)]

        public int CheckBoxSize
        {
            // Negative sizes are coerced to 0 before OnCheckBoxSizeProperty copies the value into
            // both m_iLegendBoxCheckBoxSizeBase and m_iCheckBoxSize; setting -5 stores 0.
            get { return ((int)GetValue(LegendBoxBase.CheckBoxSizeProperty)); }
            set { SetValue(LegendBoxBase.CheckBoxSizeProperty, value); }
        }
        /// <summary>The CheckBoxColor dependency property's name.</summary>
        public static readonly DependencyProperty CheckBoxColorProperty =
            DependencyProperty.Register("CheckBoxColor",
            typeof(Color), typeof(LegendBoxBase),
            new PropertyMetadata(DefaultColors.srgjb, new PropertyChangedCallback(OnCheckBoxColorProperty)));
        /// <summary>Defines the color of checkbox selectors for series.</summary>
        [Description("Gets or sets checkbox color. This is a dependency property.")]

        public Color CheckBoxColor
        {
            // Color properties like this one keep two copies in step: the WPF Color in
            // m_colorCheckBoxUI, which is serialized, and the ColorRD in m_colorCheckBox, which is
            // not and is rebuilt from the Color after deserialization.
            get { return ((Color)GetValue(LegendBoxBase.CheckBoxColorProperty)); }
            set { SetValue(LegendBoxBase.CheckBoxColorProperty, value); }
        }
        /// <summary>The CheckMarkColor dependency property's name.</summary>
        public static readonly DependencyProperty CheckMarkColorProperty =
            DependencyProperty.Register("CheckMarkColor",
            typeof(Color), typeof(LegendBoxBase),
            new PropertyMetadata(DefaultColors.srgjc, new PropertyChangedCallback(OnCheckMarkColorProperty)));
        /// <summary>Defines the color of checkbox check mark for series.</summary>
        [Description("Gets or sets checkbox mark color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Khaki")]

        public Color CheckMarkColor
        {
            get { return ((Color)GetValue(LegendBoxBase.CheckMarkColorProperty)); }
            set { SetValue(LegendBoxBase.CheckMarkColorProperty, value); }
        }

        /// <summary>The SeriesTitleFont dependency property's name.</summary>
        public static readonly DependencyProperty SeriesTitleFontProperty =
            DependencyProperty.Register("SeriesTitleFont",
            typeof(WpfFont), typeof(LegendBoxBase),
            new PropertyMetadata(null, new PropertyChangedCallback(OnSeriesTitleFontProperty)));
        /// <summary>Defines the font of the series titles.</summary>
        [Description("Gets or sets series title font. This is a dependency property.")]

        public WpfFont SeriesTitleFont
        {
            // The metadata default is null, but CreateItemFont sets a current value at
            // construction. Assigning a different font disposes the previous WpfFont, so a font
            // object given here should not still be in use by another owner.
            get { return ((WpfFont)GetValue(LegendBoxBase.SeriesTitleFontProperty)); }
            set { SetValue(LegendBoxBase.SeriesTitleFontProperty, value); }
        }
        /// <summary>The SeriesTitleColor dependency property's name.</summary>
        public static readonly DependencyProperty SeriesTitleColorProperty =
            DependencyProperty.Register("SeriesTitleColor",
            typeof(Color), typeof(LegendBoxBase),
            new PropertyMetadata(DefaultColors.srgje, new PropertyChangedCallback(OnSeriesTitleColorProperty)));
        /// <summary>Defines the color of the series titles.</summary>
        [Description("Gets or sets series title color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "White")]

        public Color SeriesTitleColor
        {
            get { return ((Color)GetValue(LegendBoxBase.SeriesTitleColorProperty)); }
            set { SetValue(LegendBoxBase.SeriesTitleColorProperty, value); }
        }

        /// <summary>The ValueLabelFont dependency property's name.</summary>
        public static readonly DependencyProperty ValueLabelFontProperty =
            DependencyProperty.Register("ValueLabelFont",
            typeof(WpfFont), typeof(LegendBoxBase),
            new PropertyMetadata(null, new PropertyChangedCallback(OnValueLabelFontProperty)));
        /// <summary>Defines the font of the series value labels.</summary>
        [Description("Gets or sets series value text font. This is a dependency property.")]

        public WpfFont ValueLabelFont
        {
            get { return ((WpfFont)GetValue(LegendBoxBase.ValueLabelFontProperty)); }
            set { SetValue(LegendBoxBase.ValueLabelFontProperty, value); }
        }
        /// <summary>The ValueLabelColor dependency property's name.</summary>
        public static readonly DependencyProperty ValueLabelColorProperty =
            DependencyProperty.Register("ValueLabelColor",
            typeof(Color), typeof(LegendBoxBase),
            new PropertyMetadata(DefaultColors.srgje, new PropertyChangedCallback(OnValueLabelColorProperty)));
        /// <summary>Defines the color of the series value labels.</summary>
        [Description("Gets or sets series value color. This is a dependency property.")]

        [DefaultValue(typeof(Color), "White")]
        public Color ValueLabelColor
        {
            get { return ((Color)GetValue(LegendBoxBase.ValueLabelColorProperty)); }
            set { SetValue(LegendBoxBase.ValueLabelColorProperty, value); }
        }

        /// <summary>The UnitsFont dependency property's name.</summary>
        public static readonly DependencyProperty UnitsFontProperty =
            DependencyProperty.Register("UnitsFont",
            typeof(WpfFont), typeof(LegendBoxBase),
            new PropertyMetadata(null, new PropertyChangedCallback(OnUnitsFontProperty)));
        /// <summary>Defines the font of the series value unit(s).</summary>
        [Description("Gets or sets units text font. This is a dependency property.")]

        public WpfFont UnitsFont
        {
            get { return ((WpfFont)GetValue(LegendBoxBase.UnitsFontProperty)); }
            set { SetValue(LegendBoxBase.UnitsFontProperty, value); }
        }
        /// <summary>The UnitsColor dependency property's name.</summary>
        public static readonly DependencyProperty UnitsColorProperty =
            DependencyProperty.Register("UnitsColor",
            typeof(Color), typeof(LegendBoxBase),
            new PropertyMetadata(DefaultColors.srgje, new PropertyChangedCallback(OnUnitsColorProperty)));
        /// <summary>Defines the color of the series value unit(s).</summary>
        [Description("Gets or sets units text color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "White")]

        public Color UnitsColor
        {
            get { return ((Color)GetValue(LegendBoxBase.UnitsColorProperty)); }
            set { SetValue(LegendBoxBase.UnitsColorProperty, value); }
        }

        /// <summary>The UseSeriesTitlesColors dependency property's name.</summary>
        public static readonly DependencyProperty UseSeriesTitlesColorsProperty =
            DependencyProperty.Register("UseSeriesTitlesColors", typeof(bool), typeof(LegendBoxBase),
            new PropertyMetadata(false, new PropertyChangedCallback(OnUseSeriesTitlesColorsProp)));
        /// <summary>Defines if use series title color, if false, use Items color.</summary>
        [Description("Gets or sets if use series title color. If false, uses Items color. This is a dependency property.")]
        [DefaultValue(false)]

        public bool UseSeriesTitlesColors
        {
            get { return ((bool)GetValue(LegendBoxBase.UseSeriesTitlesColorsProperty)); }
            set { SetValue(LegendBoxBase.UseSeriesTitlesColorsProperty, value); }
        }
        /// <summary>The Fill dependency property's name.</summary>
        public static readonly DependencyProperty FillProperty =
             DependencyProperty.Register("Fill", typeof(Fill), typeof(LegendBoxBase),
                new PropertyMetadata(null, new PropertyChangedCallback(OnFillProperty)));
        /// <summary>Defines fill of the legendbox.</summary>
        [Description("Gets or sets fill. This is a dependency property.")]

        public Fill Fill
        {
            // Assigning null does not leave the box without a fill: SetFillValue disposes the old
            // fill and CreateFill makes and pushes a new default. The scrollbar arrow color is
            // taken from this fill's xmhzo.
            get { return ((Fill)GetValue(LegendBoxBase.FillProperty)); }
            set { SetValue(LegendBoxBase.FillProperty, value); }
        }
        /// <summary>The Shadow dependency property's name.</summary>
        public static readonly DependencyProperty ShadowProperty =
            DependencyProperty.Register("Shadow", typeof(Shadow), typeof(LegendBoxBase),
            new PropertyMetadata(null, new PropertyChangedCallback(OnShadowProperty)));
        /// <summary>Defines the Shadow of legendbox.</summary>
        [Description("Gets or sets shadow beneath the legend box. This is a dependency property.")]

        public Shadow Shadow
        {
            // Assigning null makes SetShadowValue call CreateShadow, which installs a default
            // shadow offset by 2 pixels in X and Y.
            get { return ((Shadow)GetValue(LegendBoxBase.ShadowProperty)); }
            set { SetValue(LegendBoxBase.ShadowProperty, value); }
        }
        /// <summary>The BorderWidth dependency property's name.</summary>
        public static readonly DependencyProperty BorderWidthProperty =
            ChartNode.ckvgk<int, LegendBoxBase>(
            "BorderWidth", (int)1,
            new PropertyChangedCallback(OnBorderWidthProperty),
            new ChartNode.mowsf(OnBorderWidthPropertyCoerceValue),
            null
            );
        /// <summary>Defines the border width.</summary>
        [Description("Gets or sets border width. This is a dependency property.")]
        [DefaultValue(1)]

        public int BorderWidth
        {
            // Coerced to at least 0. A width of 0 also turns off mouse resizing, because yspxp
            // looks for a resize edge only when m_iBorderWidth is positive. The width also insets
            // both scrollbars.
            get { return ((int)GetValue(LegendBoxBase.BorderWidthProperty)); }
            set { SetValue(LegendBoxBase.BorderWidthProperty, value); }
        }
        /// <summary>The BorderColor dependency property's name.</summary>
        public static readonly DependencyProperty BorderColorProperty =
            DependencyProperty.Register("BorderColor",
            typeof(Color), typeof(LegendBoxBase),
            new PropertyMetadata(DefaultColors.srgjd, new PropertyChangedCallback(OnBorderColorProperty)));
        /// <summary>Defines the border color.</summary>
        [Description("Gets or sets border color. This is a dependency property.")]

        public Color BorderColor
        {
            get { return ((Color)GetValue(LegendBoxBase.BorderColorProperty)); }
            set { SetValue(LegendBoxBase.BorderColorProperty, value); }
        }
        /// <summary>The MoveFromSeriesTitle dependency property's name.</summary>
        public static readonly DependencyProperty MoveFromSeriesTitleProperty =
            DependencyProperty.Register("MoveFromSeriesTitle", typeof(bool), typeof(LegendBoxBase),
            new PropertyMetadata(true, new PropertyChangedCallback(OnMoveFromSeriesTitleProp)));
        /// <summary>Defines if allow legendbox moving from series title, prevents sending messages from the series title clicks.</summary>
        [Description("Gets or sets if allow legendbox moving from series title, which prevents sending messages from the series title clicks. This is a dependency property.")]
        [DefaultValue(true)]

        public bool MoveFromSeriesTitle
        {
            // OnMoveFromSeriesTitleProp stores the value in m_bMoveFromSeriesTitle without calling
            // ckvgs, unlike the other callbacks in this class.
            get { return ((bool)GetValue(LegendBoxBase.MoveFromSeriesTitleProperty)); }
            set { SetValue(LegendBoxBase.MoveFromSeriesTitleProperty, value); }
        }
        /// <summary>The ShowIcons dependency property's name.</summary>
        public static readonly DependencyProperty ShowIconsProperty =
            DependencyProperty.Register("ShowIcons", typeof(bool), typeof(LegendBoxBase),
            new PropertyMetadata(true, new PropertyChangedCallback(OnShowIconsProp)));
        /// <summary>Defines if show icons.</summary>
        [Description("Gets or sets if show icons. This is a dependency property.")]
        [DefaultValue(true)]

        public bool ShowIcons
        {
            get { return ((bool)GetValue(LegendBoxBase.ShowIconsProperty)); }
            set { SetValue(LegendBoxBase.ShowIconsProperty, value); }
        }
        /// <summary>The HighlightSeriesOnTitle dependency property's name.</summary>
        public static readonly DependencyProperty HighlightSeriesOnTitleProperty =
            DependencyProperty.Register("HighlightSeriesOnTitle", typeof(bool), typeof(LegendBoxBase),
            new PropertyMetadata(true, new PropertyChangedCallback(OnHighlightSeriesWhenMouseOverTitleProp)));
        /// <summary>Properties for highlight series, if user interactive device is over it or title on legendbox.</summary>
        [Description("Highlight series, if user interactive device is over it or title on legendbox.")]
        [DefaultValue(true)]

        public bool HighlightSeriesOnTitle
        {
            get { return ((bool)GetValue(LegendBoxBase.HighlightSeriesOnTitleProperty)); }
            set { SetValue(LegendBoxBase.HighlightSeriesOnTitleProperty, value); }
        }
        /// <summary>The HighlightSeriesTitleColor dependency property's name.</summary>
        public static readonly DependencyProperty HighlightSeriesTitleColorProperty =
            DependencyProperty.Register("HighlightSeriesTitleColor",
            typeof(Color), typeof(LegendBoxBase),
            new PropertyMetadata(DefaultColors.srgjf,
            new PropertyChangedCallback(OnHighlightSeriesTitleColorProp)));
        /// <summary>Defines the color of highlighted series title on legend box.</summary>
        [Description("Highlighted series title color on legend box.")]
        [DefaultValue(typeof(Color), "Yellow")]

        public Color HighlightSeriesTitleColor
        {
            get { return ((Color)GetValue(LegendBoxBase.HighlightSeriesTitleColorProperty)); }
            set { SetValue(LegendBoxBase.HighlightSeriesTitleColorProperty, value); }
        }
        /// <summary>The Width dependency property's name.</summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(int), typeof(LegendBoxBase),
            new PropertyMetadata((int)0, new PropertyChangedCallback(OnWidthProperty)));
        /// <summary>Defines width of the legend box.</summary>
        [Description("Gets or sets the width of the legend box. This is a dependency property.")]
        [DefaultValue(0)]

        public int Width
        {
            // Any change sets m_iWidth and m_bWidthSet, and if AutoSize was on, turns it off and
            // builds the scrollbars.
            get { return ((int)GetValue(LegendBoxBase.WidthProperty)); }
            set { SetValue(LegendBoxBase.WidthProperty, value); }
        }
        /// <summary>The Height dependency property's name.</summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(int), typeof(LegendBoxBase),
            new PropertyMetadata((int)0, new PropertyChangedCallback(OnHeightProperty)));
        /// <summary>Defines height of the legend box.</summary>
        [Description("Gets or sets the height of the legend box. This is a dependency property.")]
        [DefaultValue(0)]

        public int Height
        {
            // Same as Width for the vertical size: any change sets m_iHeight and m_bHeightSet and
            // switches AutoSize off.
            get { return ((int)GetValue(LegendBoxBase.HeightProperty)); }
            set { SetValue(LegendBoxBase.HeightProperty, value); }
        }

        /// <summary>The ScrollBarVisibility dependency property's name.</summary>
        public static readonly DependencyProperty ScrollBarVisibilityProperty =
            DependencyProperty.Register("ScrollBarVisibility", typeof(LegendBoxScrollBarVisibility), typeof(LegendBoxBase),
            new PropertyMetadata(LegendBoxScrollBarVisibility.Both, new PropertyChangedCallback(OnScrollBarVisibility)));
        /// <summary>Defines which scrollbars are shown.</summary>
        public enum LegendBoxScrollBarVisibility
        {
            /// <summary>Do not show any scrollbars.</summary>
            None = 0,
            /// <summary>Show horizontal scrollbar.</summary>
            Horizontal,
            /// <summary>Show vertical scrollbar.</summary>
            Vertical,
            /// <summary>Show both scrollbars.</summary>
            Both,
        }

        /// <summary>Scroll bar visibility setting</summary>
        [Description("Scroll bar visibility setting")]
        [DefaultValue(LegendBoxScrollBarVisibility.Both)]
        public LegendBoxScrollBarVisibility ScrollBarVisibility
        {
            // Returns the m_scrollBarVisibility field, which OnScrollBarVisibility updates. The
            // setter goes through SetValue so that this callback runs and the field follows.
            get { return m_scrollBarVisibility; }
            set { SetValue(ScrollBarVisibilityProperty, value); }
        }

        /// <summary>The AllowResize dependency property's name.</summary>
        public static readonly DependencyProperty AllowResizeProperty =
            DependencyProperty.Register("AllowResize", typeof(bool), typeof(LegendBoxBase),
            new PropertyMetadata(true, new PropertyChangedCallback(OnAllowResizeProperty)));
        /// <summary>Defines whether the legend box can be resized by user interactive device.</summary>
        [Description("Gets or sets whether the legend box can be resized by user interactive device. This is a dependency property.")]
        [DefaultValue(true)]

        public bool AllowResize
        {
            // Mirrored into m_bAllowMouseResize, which gates the edge hit test in yspxp. With
            // false, m_resizePoint stays None and SetProperCursor uses the base cursor.
            get { return ((bool)GetValue(LegendBoxBase.AllowResizeProperty)); }
            set { SetValue(LegendBoxBase.AllowResizeProperty, value); }
        }

        /// <summary>The AutoSize dependency property's name.</summary>
        public static readonly DependencyProperty AutoSizeProperty =
            DependencyProperty.Register("AutoSize", typeof(bool), typeof(LegendBoxBase),
            new PropertyMetadata(true, new PropertyChangedCallback(OnAutoSizeProperty)));
        /// <summary>Defines whether the legend box resizes itself.</summary>
        [Description("Gets or sets whether the legend box resizes itself. This is a dependency property.")]
        [DefaultValue(true)]

        public bool AutoSize
        {
            // Setting false builds both scrollbars and collapses span layouts to their plain
            // forms; setting true disposes the scrollbars.
            get { return ((bool)GetValue(LegendBoxBase.AutoSizeProperty)); }
            set { SetValue(LegendBoxBase.AutoSizeProperty, value); }
        }

        //############################################################################################
        // **** MEMBERS AND EVENTS ****

        #region ITEMS_MEMBERS
        // Members
        internal PointIntXY m_offset = null;

        /// <summary>
        /// Mirror of Layout. OnAutoSizeProperty rewrites it directly when AutoSize turns off and
        /// then pushes it back to the property.
        /// </summary>
        internal LegendBoxLayout m_layout;
        internal bool m_bUseSeriesTitlesColors = false;

        /// <summary>
        /// Rectangle the box was last placed in, in pixels. Hit tests, resize edge detection, drag
        /// start and both scrollbar layouts are computed from it. It is not serialized and is reset
        /// to default after deserialization.
        /// </summary>
        [NonSerializedAttribute]
        internal Arction.RenderingDefinitions.RectangleRD m_rectRender = default(Arction.RenderingDefinitions.RectangleRD);
        /// <summary>
        /// Series or slice whose checkbox was last toggled; WasItemVisibilityChanged reads its new
        /// state from it.
        /// </summary>
        [NonSerializedAttribute]
        internal object m_checkBoxItem = null;
        /// <summary>
        /// Item whose title the pointer acted on; SendSeriesTitleEvent reports it as the event's
        /// Series.
        /// </summary>
        [NonSerializedAttribute]
        internal object m_titleItem = null;
        /// <summary>
        /// Rectangle handed back by GetRenderedRect; in this class only SetRenderedRect writes it.
        /// </summary>
        [NonSerializedAttribute]
        internal RectangleXY m_renderedRect;

        /// <summary>
        /// Top-left of the box in pixels as moved by resizing and dragging. Resizing from the top
        /// or left edge shifts these by the pointer delta, and SetItemDragPosition and yspxn
        /// overwrite them.
        /// </summary>
        [NonSerializedAttribute]
        internal int m_iRenderTop = 0;
        [NonSerializedAttribute]
        internal int m_iRenderLeft = 0;
        [NonSerializedAttribute]
        internal int m_iContentWidth = 0;
        [NonSerializedAttribute]
        internal int m_iContentHeight = 0;

        /// <summary>
        /// Set when Width or Height is assigned through its property; nothing in this class clears
        /// them again.
        /// </summary>
        [NonSerializedAttribute]
        internal bool m_bWidthSet = false;
        [NonSerializedAttribute]
        internal bool m_bHeightSet = false;

        /// <summary>
        /// Edge or corner under the pointer. It is chosen in the idle and selection states of yspxp
        /// and then used in the Resize state to decide which of size and position change. None
        /// means no resize is offered.
        /// </summary>
        [NonSerializedAttribute]
        internal ResizePoint m_resizePoint = ResizePoint.None;

        /// <summary>
        /// Pointer position at the previous resize step. Each step applies the difference from it
        /// and then stores the new position, so the same movement is never applied twice.
        /// </summary>
        [NonSerializedAttribute]
        private int m_iResizeLastX = 0;
        [NonSerializedAttribute]
        private int m_iResizeLastY = 0;
        [NonSerializedAttribute]
        internal bool m_bItemsUpdated = false;
        /// <summary>
        /// When true, the AutoSize, AllowResize, Width, Height, Position, Offset and Layout
        /// callbacks return at once without touching fields; the other callbacks do not check it.
        /// </summary>
        [NonSerializedAttribute]
        internal bool m_bIgnorePropertyChanges = false;

        /// <summary>
        /// Placement mode set by SetPosition and OnPositionProperty. OnPositionProperty clears
        /// xmiap whenever the previous position was Manual.
        /// </summary>
        internal LegendBoxPosition m_position = LegendBoxPosition.BottomRight;

        internal bool m_bShowCheckboxes = true;
        /// <summary>
        /// Checkbox size as set through CheckBoxSize. It is copied into m_iCheckBoxSize at
        /// construction and on every change, and reset to 15 after deserialization.
        /// </summary>
        internal int m_iLegendBoxCheckBoxSizeBase = 15;

        /// <summary>
        /// The fill is disposed when replaced through SetFillValue or CreateFill. Both fill and
        /// shadow are disposed together with this object.
        /// </summary>
        internal Fill m_fill;
        internal Shadow m_shadow;
        [NonSerializedAttribute]
        internal ColorRD m_colorHighlightSeriesTitle = ColorRD.Yellow;

        /// <summary>
        /// Border width in pixels mirrored from BorderWidth; coercion keeps it non-negative.
        /// </summary>
        internal int m_iBorderWidth = 1;
        /// <summary>
        /// Render-side border color. It is rebuilt from m_colorBorderUI after deserialization and
        /// read by BuildScrollBars, UpdateScrollBarColors and yspxn.
        /// </summary>
        [NonSerializedAttribute]
        internal ColorRD m_colorBorder = DefaultColors.srgjd.jdoza();

        internal bool m_bMoveFromSeriesTitle = true;
        internal bool m_bShowIcons = true;
        internal bool m_bHighlightSeriesWhenMouseOverTitle = true;
        /// <summary>
        /// Both bars exist only after BuildScrollBars and are null again after DisposeScrollBars.
        /// Most code that uses them checks for null first.
        /// </summary>
        internal HorizontalScrollBar m_horizontalScrollBar = null;
        internal VerticalScrollBar m_verticalScrollBar = null;

        /// <summary>
        /// Decides which bars RenderScrolls and RenderScrollsVerticalU actually draw. A hidden bar
        /// still exists, and dcizk still runs on it.
        /// </summary>
        internal LegendBoxScrollBarVisibility m_scrollBarVisibility = LegendBoxScrollBarVisibility.Both;

        /// <summary>
        /// Explicit size in pixels from Width and Height. Mouse resizing adds the pointer deltas to
        /// these directly.
        /// </summary>
        internal int m_iHeight = 0;
        internal int m_iWidth = 0;
        internal bool m_bAutoSize = true;
        internal bool m_bAllowMouseResize = true;

        /// <summary>
        /// These ColorRD fields are not serialized. MakeFontDeserialize restores each from its
        /// ...UI Color partner, so every change has to update both; the callbacks do this through
        /// ChartTools.xjast.
        /// </summary>
        [NonSerializedAttribute]
        internal ColorRD m_colorCheckBox = DefaultColors.srgjb.jdoza();
        [NonSerializedAttribute]
        internal ColorRD m_colorCheckMark = DefaultColors.srgjc.jdoza();
        /// <summary>
        /// Item spacing and icon size are not serialized, and MakeFontDeserialize writes the same
        /// values back.
        /// </summary>
        [NonSerializedAttribute]
        internal int m_iItemSpacing = 3;
        [NonSerializedAttribute]
        internal int m_iIconWidth = 20;
        [NonSerializedAttribute]
        internal int m_iIconHeight = 20;

        [NonSerializedAttribute]
        internal ColorRD m_colorSeriesTitle = DefaultColors.srgje.jdoza();
        [NonSerializedAttribute]
        internal ColorRD m_colorSeriesValue = DefaultColors.srgje.jdoza();
        [NonSerializedAttribute]
        internal ColorRD m_colorUnits = DefaultColors.srgje.jdoza();

        /// <summary>
        /// Serialized WPF copies of the render colors. Init fills them from the ColorRD fields with
        /// jdozb, and deserialization converts them back with jdoza.
        /// </summary>
        internal Color m_colorHighlightSeriesTitleUI;
        internal Color m_colorBorderUI;
        internal Color m_colorCheckBoxUI;
        internal Color m_colorCheckMarkUI;
        internal Color m_colorSeriesTitleUI;
        internal Color m_colorSeriesValueUI;
        internal Color m_colorUnitsUI;

        /// <summary>
        /// Each font has a WpfFont exposed through its property and a SharedFont derived from it.
        /// The property callbacks dispose the old WpfFont and rebuild the SharedFont with jdpdw.
        /// After deserialization, each SharedFont is restored from its WpfFont.
        /// </summary>
        internal WpfFont m_fontSeriesTitleRef;
        internal Arction.RenderingDefinitions.SharedFont m_fontSeriesTitle;
        internal WpfFont m_fontValueTextRef;
        internal Arction.RenderingDefinitions.SharedFont m_fontValueText;
        internal WpfFont m_fontUnitsTextRef;
        internal Arction.RenderingDefinitions.SharedFont m_fontUnitsText;

        #endregion ITEMS_MEMBERS
        
        /// <summary>
        /// Checkbox size in use. The constructor and OnCheckBoxSizeProperty set it equal to
        /// m_iLegendBoxCheckBoxSizeBase.
        /// </summary>
        [NonSerializedAttribute]
        internal int m_iCheckBoxSize = 15;

        /// <summary>
        /// Queue for series-title handlers that are added or removed before an owning chart exists.
        /// yspxo hands it to a new chart with jdauz, and a fresh queue is made after
        /// deserialization.
        /// </summary>
        [NonSerializedAttribute]
        private ryebr m_pendingHandlers = new ryebr();

        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseAction event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseAction event.")]
        public delegate void SeriesTitleUserActionEventHandler(object sender, SeriesTitleUserActionEventArgs e);
        /// <summary>
        /// The delegate to use for handlers that receive the CheckBoxStateChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the CheckBoxStateChanged event.")]
        public delegate void CheckBoxStateChangedHandler(object sender, CheckBoxStateChangedEventArgs e);

        /// <summary>
        /// Occurs when a user interactive device button is clicked on a series title.
        /// </summary>
        public event RoutedEventHandler SeriesTitleMouseClick
        {
            // SendSeriesTitleEvent raises these routed events on the owning chart, so handlers go
            // straight to the chart when xmhzi is set. Otherwise they wait in m_pendingHandlers
            // until yspxo attaches an owner.
            add
            {
                if (xmhzi != null) { xmhzi.AddHandler(SeriesTitleMouseClickEvent, value); }
                else { m_pendingHandlers.jdaux(SeriesTitleMouseClickEvent, value); }
            }
            // Before an owner exists, the removal is recorded in the queue with jdauy instead of
            // being applied to a chart.
            remove
            {
                if (xmhzi != null) { xmhzi.RemoveHandler(SeriesTitleMouseClickEvent, value); }
                else { m_pendingHandlers.jdauy(SeriesTitleMouseClickEvent, value); }
            }
        }

        /// <summary>
        /// Occurs when a user interactive device button is up on a series title.
        /// </summary>
        public event RoutedEventHandler SeriesTitleMouseUp
        {
            // Same pattern as SeriesTitleMouseClick: attached to the chart when one exists, queued
            // otherwise.
            add
            {
                if (xmhzi != null) { xmhzi.AddHandler(SeriesTitleMouseUpEvent, value); }
                else { m_pendingHandlers.jdaux(SeriesTitleMouseUpEvent, value); }
            }
            remove
            {
                if (xmhzi != null) { xmhzi.RemoveHandler(SeriesTitleMouseUpEvent, value); }
            }
        }

        /// <summary>
        /// Occurs when a user interactive device is double-clicked on a series title.
        /// </summary>
        public event RoutedEventHandler SeriesTitleMouseDoubleClick
        {
            add
            {
                if (xmhzi != null) { xmhzi.AddHandler(SeriesTitleMouseDoubleClickEvent, value); }
                else { m_pendingHandlers.jdaux(SeriesTitleMouseDoubleClickEvent, value); }
            }
            remove
            {
                if (xmhzi != null) { xmhzi.RemoveHandler(SeriesTitleMouseDoubleClickEvent, value); }
            }
        }

        /// <summary>
        /// Occurs when a user interactive device is down on a series title.
        /// </summary>
        public event RoutedEventHandler SeriesTitleMouseDown
        {
            add
            {
                if (xmhzi != null) { xmhzi.AddHandler(SeriesTitleMouseDownEvent, value); }
                else { m_pendingHandlers.jdaux(SeriesTitleMouseDownEvent, value); }
            }
            remove
            {
                if (xmhzi != null) { xmhzi.RemoveHandler(SeriesTitleMouseDownEvent, value); }
            }
        }

        /// <summary>
        /// Occurs when the state of a series title check box has changed.
        /// </summary>
        [Description("Occurs when the state of a series title check box has changed.")]
        [field: NonSerialized]
        public virtual event CheckBoxStateChangedHandler CheckBoxStateChanged;
        //---------------------------------------------------------------

        /// <summary>
        /// Constructor without owner chart object.
        /// </summary>
        internal LegendBoxBase()
            : this(null)
        {
        }
        /// <summary>
        /// Constructor with owner chart object.
        /// </summary>
        /// <param name="owner">Owner chart that contains this object.</param>
        public LegendBoxBase(IChartNode owner)
            : base(owner)
        {
            // Copied before Init so the in-use checkbox size matches the base size from the start.
            m_iCheckBoxSize = m_iLegendBoxCheckBoxSizeBase;
            Init();
        }

        /// <summary>
        /// The order matters. Fonts come first. The fill is created before any scrollbar, because
        /// BuildScrollBars reads m_fill.xmhzo for the arrow color. The colors come last, so
        /// SetCurrentValue pushes finished values. yspxo calls this again when m_fill is null.
        /// </summary>
        private void Init()
        {
            CreateItemFont();                                                       // should always be at beginning
            CreateUnitsFont();
            CreateItemValueFont();

            // CreateFill, CreateShadow and CreateOffset each dispose an earlier instance before
            // making a new one, so a repeated Init replaces the children instead of keeping the
            // old ones.
            CreateFill();
            CreateShadow();
            CreateOffset();

            // With the default m_bAutoSize of true, no scrollbars are built here. They appear when
            // AutoSize turns off or when Width or Height is set.
            if (!m_bAutoSize) { BuildScrollBars(); }

            // Initialize UI colors
            m_colorHighlightSeriesTitleUI = m_colorHighlightSeriesTitle.jdozb();
            // Each ColorRD is converted with jdozb to its WPF Color partner, so each pair starts
            // out equal.
            m_colorBorderUI = m_colorBorder.jdozb();
            m_colorCheckBoxUI = m_colorCheckBox.jdozb();
            m_colorCheckMarkUI = m_colorCheckMark.jdozb();
            m_colorSeriesTitleUI = m_colorSeriesTitle.jdozb();
            m_colorSeriesValueUI = m_colorSeriesValue.jdozb();
            m_colorUnitsUI = m_colorUnits.jdozb();

            // SetCurrentValue keeps any binding on the property. Each callback then finds its
            // ...UI field already equal to the new value and returns early; for example,
            // OnBorderColorProperty compares m_colorBorderUI with val and stops.
            SetCurrentValue(HighlightSeriesTitleColorProperty, m_colorHighlightSeriesTitleUI);
            SetCurrentValue(BorderColorProperty, m_colorBorderUI);
            SetCurrentValue(CheckBoxColorProperty, m_colorCheckBoxUI);
            SetCurrentValue(CheckMarkColorProperty, m_colorCheckMarkUI);
            SetCurrentValue(SeriesTitleColorProperty, m_colorSeriesTitleUI);
            SetCurrentValue(ValueLabelColorProperty, m_colorSeriesValueUI);
            SetCurrentValue(UnitsColorProperty, m_colorUnitsUI);
        }

        //-------------------------------------------------------------------
        // Build and dispose scrollbars
        internal void BuildScrollBars()
        {
            // Disposing first lets this run repeatedly without keeping the earlier bars, for
            // example when AutoSize is turned off and then Width and Height are set.
            DisposeScrollBars();

            // ------- Horizontal ------
            m_horizontalScrollBar = new HorizontalScrollBar();
            // The bar is 8 pixels thick with a 1-pixel outer border. The arrow symbols are 6 by 6
            // and the thumb is 6 thick, all with solid fills. Border and button colors come from
            // m_colorBorder.
            m_horizontalScrollBar.m_size.Height = 8;
            m_horizontalScrollBar.m_border.m_style = BorderType.Outer;
            ChartTools.xjasu(ref m_horizontalScrollBar.m_border.xmhze, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color1UI);
            ChartTools.xjasu(ref m_horizontalScrollBar.m_border.xmhzf, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color2UI);
            m_horizontalScrollBar.m_border.m_dWidth = 1;

            m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth = 0;
            m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.xjasu(ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.xmhze, m_colorBorder, ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_dWidth = 6;
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_dHeight = 6;
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_enumGradientFill = GradientFillPoint.Solid;
            // The arrow symbols take the fill's xmhzo color, so m_fill must exist before this
            // runs.
            ChartTools.xjasu(ref m_horizontalScrollBar.m_buttonOptions.m_symbol.xmhze, m_fill.xmhzo, ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
            // Thumb auto-size is off, so RenderScrolls uses m_scrollThumbOptions.m_dHeight, 6
            // here, as the thumb thickness.
            m_horizontalScrollBar.m_scrollThumbOptions.m_bAutoSize = false;
            m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth = 0;
            m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.xjasu(ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.xmhze, m_colorBorder, ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            m_horizontalScrollBar.m_scrollThumbOptions.m_dHeight = 6;
            m_horizontalScrollBar.m_backgroundFill.m_enumGradientFillType = GradientFill.Solid;
            ChartTools.xjasu(ref m_horizontalScrollBar.m_backgroundFill.xmhzk, ColorRD.Transparent, ref m_horizontalScrollBar.m_backgroundFill.m_colorUI);
            // LargeChange is set one above Maximum. RenderScrolls hides the thumb whenever
            // LargeChange exceeds Maximum minus Minimum. With Minimum 0 and Maximum 100,
            // LargeChange 101 keeps the thumb hidden until the range or LargeChange changes.
            m_horizontalScrollBar.m_dLargeChange = m_horizontalScrollBar.m_dMaximum + 1;
            // Attaches this legend box as the scrollbar's owner through yspxo.
            m_horizontalScrollBar.yspxo(this);

            // ------- Vertical ------
            m_verticalScrollBar = new VerticalScrollBar();
            // The vertical bar repeats the horizontal setup, with Width as its thickness.
            // RenderScrollsVerticalU reads the thumb's m_dHeight as the thumb width.
            m_verticalScrollBar.m_size.Width = 8;
            m_verticalScrollBar.m_border.m_style = BorderType.Outer;
            ChartTools.xjasu(ref m_verticalScrollBar.m_border.xmhze, m_colorBorder, ref m_verticalScrollBar.m_border.m_color1UI);
            ChartTools.xjasu(ref m_verticalScrollBar.m_border.xmhzf, m_colorBorder, ref m_verticalScrollBar.m_border.m_color2UI);
            m_verticalScrollBar.m_border.m_dWidth = 1;

            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth = 0;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.xjasu(ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhze, m_colorBorder, ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_dWidth = 6;
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_dHeight = 6;
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.xjasu(ref m_verticalScrollBar.m_buttonOptions.m_symbol.xmhze, m_fill.xmhzo, ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
            m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize = false;
            m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth = 0;
            m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.xjasu(ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.xmhze, m_colorBorder, ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            m_verticalScrollBar.m_scrollThumbOptions.m_dHeight = 6;
            m_verticalScrollBar.m_backgroundFill.m_enumGradientFillType = GradientFill.Solid;
            ChartTools.xjasu(ref m_verticalScrollBar.m_backgroundFill.xmhzk, ColorRD.Transparent, ref m_verticalScrollBar.m_backgroundFill.m_colorUI);
            m_verticalScrollBar.m_dLargeChange = m_verticalScrollBar.m_dMaximum + 1;
            m_verticalScrollBar.yspxo(this);
        }
        /// <summary>
        /// The fields are set to null after disposing, so the null checks in the render methods,
        /// ScrollHit and yspxp treat the bars as absent.
        /// </summary>
        private void DisposeScrollBars()
        {
            if (m_horizontalScrollBar != null)
            {
                m_horizontalScrollBar.Dispose();
                m_horizontalScrollBar = null;
            }
            if (m_verticalScrollBar != null)
            {
                m_verticalScrollBar.Dispose();
                m_verticalScrollBar = null;
            }
        }
        /// <summary>
        /// Reapplies the border colors and the fill-derived arrow color to existing bars. yspxn
        /// calls it when the bar colors no longer match m_fill.xmhzo or m_colorBorder.
        /// </summary>
        internal void UpdateScrollBarColors()
        {
            if (m_horizontalScrollBar != null)
            {
                ChartTools.xjasu(ref m_horizontalScrollBar.m_border.xmhze, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color1UI);
                ChartTools.xjasu(ref m_horizontalScrollBar.m_border.xmhzf, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color2UI);
                ChartTools.xjasu(ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.xmhze, m_colorBorder, ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.xjasu(ref m_horizontalScrollBar.m_buttonOptions.m_symbol.xmhze, m_fill.xmhzo, ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.xjasu(ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.xmhze, m_colorBorder, ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            }
            if (m_verticalScrollBar != null)
            {
                ChartTools.xjasu(ref m_verticalScrollBar.m_border.xmhze, m_colorBorder, ref m_verticalScrollBar.m_border.m_color1UI);
                ChartTools.xjasu(ref m_verticalScrollBar.m_border.xmhzf, m_colorBorder, ref m_verticalScrollBar.m_border.m_color2UI);
                ChartTools.xjasu(ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhze, m_colorBorder, ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.xjasu(ref m_verticalScrollBar.m_buttonOptions.m_symbol.xmhze, m_fill.xmhzo, ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.xjasu(ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.xmhze, m_colorBorder, ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            }
        }

        //-------------------------------------------------------------------
        private void CreateItemFont()
        {
            // The SharedFont comes from ryeap.npvxz, and the WpfFont exposed through
            // SeriesTitleFont is derived from it with jdpdx.
            m_fontSeriesTitle = ryeap.npvxz(ryeao.qspll);                                     // default font

            if (m_fontSeriesTitleRef != null)
            {
                m_fontSeriesTitleRef.Dispose();
            }

            // The field is assigned before SetCurrentValue, so OnSeriesTitleFontProperty sees the
            // same non-null reference and returns early without disposing anything. The other two
            // font methods follow the same order.
            m_fontSeriesTitleRef = m_fontSeriesTitle.jdpdx(this);						    // Create immediate copy.
            SetCurrentValue(SeriesTitleFontProperty, m_fontSeriesTitleRef);
        }
        //-------------------------------------------------------------------
        private void CreateUnitsFont()
        {
            m_fontUnitsText = ryeap.npvxz(ryeao.qsplm);                                       // default font

            if (m_fontUnitsTextRef != null)
            {
                m_fontUnitsTextRef.Dispose();
            }

            m_fontUnitsTextRef = m_fontUnitsText.jdpdx(this);						        // Create immediate copy.
            SetCurrentValue(UnitsFontProperty, m_fontUnitsTextRef);
        }

        //-------------------------------------------------------------------
        private void CreateItemValueFont()
        {
            m_fontValueText = ryeap.npvxz(ryeao.qspln);                                       // default font

            if (m_fontValueTextRef != null)
            {
                m_fontValueTextRef.Dispose();
            }

            m_fontValueTextRef = m_fontValueText.jdpdx(this);						        // Create immediate copy.
            SetCurrentValue(ValueLabelFontProperty, m_fontValueTextRef);
        }
        //-------------------------------------------------------------------
        // Freezable.CreateInstanceCore()
        protected override Freezable CreateInstanceCore()
        {
            // Freezable clones start from the parameterless constructor, which runs Init with no
            // owner.
            return new LegendBoxBase();
        }
        //-------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Children and scrollbars are disposed only when disposing is true, but every
            // reference is cleared in both cases before the base runs.
            if (disposing)
            {
                if (m_fill != null) { m_fill.Dispose(); }
                if (m_offset != null) { m_offset.Dispose(); }
                if (m_shadow != null) { m_shadow.Dispose(); }
                if (m_horizontalScrollBar != null) { m_horizontalScrollBar.Dispose(); }
                if (m_verticalScrollBar != null) { m_verticalScrollBar.Dispose(); }
                if (m_pendingHandlers != null)
                {
                    // Before the queue is disposed, jdava receives the chart when
                    // xmhzi.jdpbu(false) holds.
                    if (xmhzi.jdpbu(false)) { m_pendingHandlers.jdava(xmhzi); }
                    m_pendingHandlers.Dispose();
                }
            }

            m_offset = null;
            m_shadow = null;
            m_fill = null;
            m_fontSeriesTitle = null;
            m_fontUnitsText = null;
            m_fontValueText = null;
            m_horizontalScrollBar = null;
            m_verticalScrollBar = null;
            m_pendingHandlers = null;
            base.Dispose(disposing);
        }
        //-------------------------------------------------------------------
        internal void UpdateToolTips()
        {
            // Runs only when xmhzh is a ViewBase. It is called after every resize step in yspxp.
            if (xmhzh is ViewBase) { (xmhzh as ViewBase).hvgew(); }
        }
        //-------------------------------------------------------------------
        internal virtual void FreeDrawData()
        {
            if (m_fill != null) { m_fill.yidqo(); }
        }

        /// <summary>
        /// Passing the current object returns at once, so that object is not disposed while it is
        /// kept. Passing null leads to CreateOffset, whose SetCurrentValue re-enters
        /// OnOffsetProperty with the new object; SetOffsetValue then finds it already stored and
        /// stops.
        /// </summary>
        private void SetOffsetValue(PointIntXY offset)
        {
            if (m_offset == offset) { return; }

            if (m_offset != null) { m_offset.Dispose(); }

            m_offset = offset;

            if (m_offset != null) { m_offset.yspxo(this); }
            else { CreateOffset(); }
        }

        /// <summary>
        /// Same rules as SetOffsetValue: the same instance is a no-op, the old fill is disposed,
        /// and null is replaced by a default from CreateFill.
        /// </summary>
        private void SetFillValue(Fill fill)
        {
            if (fill == m_fill) { return; }

            if (m_fill != null) { m_fill.Dispose(); }

            m_fill = fill;

            if (m_fill != null) { m_fill.yspxo(this); }
            else { CreateFill(); }
        }
        //-------------------------------------------------------------------
        private void SetShadowValue(Shadow shadow)
        {
            // Null is replaced by a default shadow from CreateShadow; a non-null shadow is
            // attached to this owner.
            m_shadow = shadow;

            if (m_shadow != null) { m_shadow.yspxo(this); }
            else { CreateShadow(); }
        }

        #region MOUSE_CURSOR_METHODS
        //-------------------------------------------------------------------
        /// <summary>
        /// Method sets current mouse cursor as defined by this object and its resize state.
        /// </summary>
        public override void SetProperCursor()
        {
            // Without a resize point, the base cursor is used. In the idle, resize and selection
            // states, opposite corners share a diagonal cursor (TopLeft and BottomRight NWSE,
            // TopRight and BottomLeft NESW) and edges use NS or WE. Any other state, such as a
            // drag, gets the default cursor.
            if (m_resizePoint == ResizePoint.None) { base.SetProperCursor(); return; }
            else if (xmhzw == InteractionState.IdleOver || xmhzw == InteractionState.Resize || xmhzw == InteractionState.Selecting || xmhzw == InteractionState.Release || xmhzw == InteractionState.Selected)
            {
                switch (m_resizePoint)
                {
                    case ResizePoint.Bottom: SetChartCursor(MouseCursors.SizeNS); break;
                    case ResizePoint.BottomLeft: SetChartCursor(MouseCursors.SizeNESW); break;
                    case ResizePoint.BottomRight: SetChartCursor(MouseCursors.SizeNWSE); break;
                    case ResizePoint.Left: SetChartCursor(MouseCursors.SizeWE); break;
                    case ResizePoint.Right: SetChartCursor(MouseCursors.SizeWE); break;
                    case ResizePoint.Top: SetChartCursor(MouseCursors.SizeNS); break;
                    case ResizePoint.TopLeft: SetChartCursor(MouseCursors.SizeNWSE); break;
                    case ResizePoint.TopRight: SetChartCursor(MouseCursors.SizeNESW); break;
                }
            }
            else { SetChartCursor(MouseCursors.Default); }
        }

        //-------------------------------------------------------------------
        internal bool WasItemVisibilityChanged()
        {
            // Reads the new checked state from whichever item type m_checkBoxItem is; an unlisted
            // type leaves it false.
            bool bVisNew = false;

            if (m_checkBoxItem is SeriesBaseXY)
            {
                bVisNew = (m_checkBoxItem as SeriesBaseXY).m_bVisible;
            }
            else if (m_checkBoxItem is Series3D.SeriesBase3D)
            {
                bVisNew = (m_checkBoxItem as Series3D.SeriesBase3D).m_bVisible;
            }
            else if (m_checkBoxItem is SeriesPolar.SeriesBasePolar)
            {
                bVisNew = (m_checkBoxItem as SeriesPolar.SeriesBasePolar).m_bVisible;
            }
            else if (m_checkBoxItem is SeriesPolar.Sector)
            {
                bVisNew = (m_checkBoxItem as SeriesPolar.Sector).m_bVisible;
            }
            else if (m_checkBoxItem is Views.ViewPie3D.PieSlice)
            {
                // For a pie slice, the checked state is its explode flag rather than a visibility
                // flag.
                bVisNew = (m_checkBoxItem as Views.ViewPie3D.PieSlice).m_bExplode;
            }

            CheckBoxStateChangedEventArgs chkEventArgs = new CheckBoxStateChangedEventArgs();
            chkEventArgs.IsChecked = bVisNew;
            chkEventArgs.Series = m_checkBoxItem as UserInteractiveObject;

            // The event is invoked through xmhzi.cslso with this box and the arguments, and its
            // result is returned.
            return xmhzi.cslso(CheckBoxStateChanged, new object[] { this, chkEventArgs });
        }
        //-------------------------------------------------------------------
        internal bool SendSeriesTitleEvent(UserInteractiveDeviceEventType eType)
        {
            // Wheel and move inputs never produce a title event and return false, so the caller
            // can tell that nothing was raised.
            if (eType == UserInteractiveDeviceEventType.WheelScrolled || eType == UserInteractiveDeviceEventType.Moved) { return false; }

            SeriesTitleUserActionEventArgs seriesTitleUserActionEventArgs = new SeriesTitleUserActionEventArgs();
            seriesTitleUserActionEventArgs.UserEventArguments = xmiaa;
            seriesTitleUserActionEventArgs.Series = m_titleItem as UserInteractiveObject;

            // Each button type raises its own routed event on the chart, with Source set to the
            // argument object, so handlers read e.Source to get the series and the user arguments.
            // The method returns true for these four types and false for any other.
            if (eType == UserInteractiveDeviceEventType.ButtonDown)
            {
                RoutedEventArgs e = new RoutedEventArgs(SeriesTitleMouseDownEvent);
                e.Source = seriesTitleUserActionEventArgs;
                xmhzi.RaiseEvent(e);
                // The mouse event counts as handled if either the routed event or the user
                // arguments were marked handled by a listener.
                m_bMouseEventHandled = e.Handled || seriesTitleUserActionEventArgs.UserEventArguments.Handled;
                return true;
            }
            else if (eType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                RoutedEventArgs e = new RoutedEventArgs(SeriesTitleMouseClickEvent);
                e.Source = seriesTitleUserActionEventArgs;
                xmhzi.RaiseEvent(e);
                m_bMouseEventHandled = e.Handled || seriesTitleUserActionEventArgs.UserEventArguments.Handled;
                return true;
            }
            else if (eType == UserInteractiveDeviceEventType.ButtonUp)
            {
                RoutedEventArgs e = new RoutedEventArgs(SeriesTitleMouseUpEvent);
                e.Source = seriesTitleUserActionEventArgs;
                xmhzi.RaiseEvent(e);
                m_bMouseEventHandled = e.Handled || seriesTitleUserActionEventArgs.UserEventArguments.Handled;
                return true;
            }
            else if (eType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                RoutedEventArgs e = new RoutedEventArgs(SeriesTitleMouseDoubleClickEvent);
                e.Source = seriesTitleUserActionEventArgs;
                xmhzi.RaiseEvent(e);
                m_bMouseEventHandled = e.Handled || seriesTitleUserActionEventArgs.UserEventArguments.Handled;
                return true;
            }

            return false;
        }

        //-------------------------------------------------------------------
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // With useDIP, the coordinates are first converted by ssbrd. The test widens
            // m_rectRender by the outside margins: with X 100, Right 300 and a horizontal margin
            // of 4, x from 96 to 304 counts as over.
            if (useDIP)
            {
                UserInteractiveObject.ssbrd(ref x, ref y);
            }

            return x >= m_rectRender.X - OutsidePixelMarginHorizontal &&
            x <= m_rectRender.Right + OutsidePixelMarginHorizontal &&
            y >= m_rectRender.Y - OutsidePixelMarginVertical &&
            y <= m_rectRender.Bottom + OutsidePixelMarginVertical;

        }
        #endregion MOUSE_CURSOR_METHODS

        #region DRAG_METHODS
        //-------------------------------------------------------------------
        // DraggableObject.SetItemDragStartPosition()
        protected override void SetItemDragStartPosition()
        {
            // The drag starts from the rectangle's top-left in pixels, with xmiaf and xmiag set to
            // 0.
            xmiad = (int)m_rectRender.Location.X;
            xmiae = (int)m_rectRender.Location.Y;
            xmiaf = 0;
            xmiag = 0;
        }
        //-------------------------------------------------------------------
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // The pointer coordinates start as the point value and are converted only for polar
            // views. Whenever both axes are known, the rectangle's top-left pixel is converted to
            // axis values instead.
            double xValue = x;
            double yValue = y;

            // Setting xmiap makes yspxn later copy m_offset into m_iRenderLeft and m_iRenderTop.
            // OnPositionProperty clears it when the previous position was Manual.
            xmiap = true;

            if (xmhzi.jdpbu(false))
            {
                AxisX axisX = xmiaq;
                AxisY axisY = xmiar;

                if (xmhzi.m_chartType == ActiveView.ViewXY)
                {
                    ViewXY.ViewXY pViewXY = xmhzi.m_viewXY;

                    // Without assigned axes, the XY view's first X axis and first Y axis are used.
                    if (axisX == null) { axisX = (pViewXY.m_listXAxes != null) ? pViewXY.m_listXAxes[0] : null; }
                    if (axisY == null) { axisY = (pViewXY.m_listYAxes != null) ? pViewXY.m_listYAxes[0] : null; }
                }
                else if (xmhzi.m_chartType == ActiveView.ViewPolar)
                {
                    // Polar views convert the pointer with iawko, using half of xmjng. The first
                    // polar axis is used when none is assigned.
                    AxisPolar axisPolar = xmias;
                    if (axisPolar == null) { axisPolar = xmhzi.m_viewPolar.m_listAxesPolar[0]; }
                    axisPolar.iawko(x, y, axisPolar.xmjng / 2d, out xValue, out yValue, false);
                }

                // This runs after the view branches. In any view with both axes known, it
                // overwrites the earlier values with the rectangle's X and Y pixels converted
                // through CoordToValue.
                if (axisX != null && axisY != null)
                {
                    axisX.CoordToValue((int)m_rectRender.X, out xValue, false, true);
                    axisY.CoordToValue((int)m_rectRender.Y, out yValue, true);
                }
            }

            // The computed point is stored in xmiao, and the render position follows the
            // rectangle.
            xmiao = new PointDouble2D(xValue, yValue);

            m_iRenderLeft = (int)m_rectRender.X;
            m_iRenderTop = (int)m_rectRender.Y;
        }

        //-------------------------------------------------------------------
        internal void SetRenderedRect(int left, int top, int width, int height)
        {
            m_renderedRect.X = left;
            m_renderedRect.Y = top;
            m_renderedRect.Width = width;
            m_renderedRect.Height = height;
        }

        //-------------------------------------------------------------------
        /// <summary>Get last rendered rectangle <see cref="RectangleXY">RectangleXY</see> location and size in DPI.</summary>
        /// <returns><see cref="RectangleXY">RectangleXY</see> object with location and size in pixel.</returns>
        public RectangleXY GetRenderedRect()
        {
            return m_renderedRect;
        }

        #endregion DRAG_METHODS

        #region DESERIALIZATION_INTERNAL_METHODS
        //-------------------------------------------------------------------
        [OnDeserialized()]
        private void MakeFontDeserialize(StreamingContext context)
        {
            // Runs after deserialization to rebuild everything marked NonSerialized: the three
            // SharedFonts from their serialized WpfFont references, a new empty handler queue, the
            // layout constants, and the ColorRD colors from their ...UI partners.
            m_fontSeriesTitle = m_fontSeriesTitleRef.jdpdw();
            m_fontUnitsText = m_fontUnitsTextRef.jdpdw();
            m_fontValueText = m_fontValueTextRef.jdpdw();
            m_pendingHandlers = new ryebr();

            // The resize state and the render rectangle restart empty, so no edge is armed until
            // the pointer moves again.
            m_resizePoint = ResizePoint.None;
            m_iIconWidth = 20;
            m_iIconHeight = 20;
            m_iItemSpacing = 3;
            m_iLegendBoxCheckBoxSizeBase = 15;
            m_rectRender = default(Arction.RenderingDefinitions.RectangleRD);
            m_colorHighlightSeriesTitle = m_colorHighlightSeriesTitleUI.jdoza();
            m_colorBorder = m_colorBorderUI.jdoza();
            m_colorCheckBox = m_colorCheckBoxUI.jdoza();
            m_colorCheckMark = m_colorCheckMarkUI.jdoza();
            m_colorSeriesTitle = m_colorSeriesTitleUI.jdoza();
            m_colorSeriesValue = m_colorSeriesValueUI.jdoza();
            m_colorUnits = m_colorUnitsUI.jdoza();
        }
        //-------------------------------------------------------------------
        internal override void yspxn(object sender, object eProperty, uint level, string strPostfix)
        {
            // When an owner view exists and AutoSize is off, the scrollbar colors are refreshed if
            // the fill's xmhzo or m_colorBorder no longer match the horizontal bar. This needs the
            // bars to exist whenever AutoSize is off.
            if (xmhzh != null)
            {
                if (!m_bAutoSize)
                {
                    if (m_fill.xmhzo != m_horizontalScrollBar.m_buttonOptions.m_symbol.xmhze || m_colorBorder != m_horizontalScrollBar.m_border.xmhze)
                    {
                        UpdateScrollBarColors();
                    }
                }
                // After a drag (xmiap set), the render position is taken from Offset.
                if (xmiap)
                {
                    m_iRenderLeft = m_offset.X;
                    m_iRenderTop = m_offset.Y;
                }
            }

            base.yspxn(this, eProperty, level, strPostfix);
        }

        //-------------------------------------------------------------------
        internal override bool yspxo(IChartNodeInt owner)
        {
            // The previous chart is saved so that the queued handlers are handed over with jdauz
            // only when the base call actually changed the chart to a non-null one.
            LightningChart pPrevOwner = xmhzi;
            bool bModify = base.yspxo(owner);
            if (pPrevOwner != xmhzi && xmhzi != null)
            {
                m_pendingHandlers.jdauz(xmhzi);
            }
            // When m_fill is null, Init rebuilds fonts, fill, shadow and offset, and the result is
            // reported as modified. Otherwise each existing child is re-attached and its modified
            // flag is OR-ed in.
            if (m_fill == null)
            {
                Init();
                bModify = true;
            }
            else
            {
                bModify |= m_fill.yspxo(this);
            }
            if (m_shadow != null)
            {
                bModify |= m_shadow.yspxo(this);
            }
            if (m_offset != null)
            {
                bModify |= m_offset.yspxo(this);
            }
            if (m_horizontalScrollBar != null)
            {
                bModify |= m_horizontalScrollBar.yspxo(this);
            }
            if (m_verticalScrollBar != null)
            {
                bModify |= m_verticalScrollBar.yspxo(this);
            }

            return bModify;
        }
        #endregion DESERIALIZATION_INTERNAL_METHODS

        //*******************************************************************
        public override string ToString()
        {
            return "";
        }

        //-------------------------------------------------------------------
        internal bool ScrollHit(int x, int y)
        {
            //HORIZONTAL SCROLLBAR VISIBLE
            if (m_horizontalScrollBar != null)
            {
                // Only the horizontal bar is tested. A hit needs x between the inner left border
                // and that point plus the bar's stored width, and y inside the bottom strip of the
                // bar's height. With X 100, Y 50, height 120, border 1, width 186 and thickness 8,
                // x 101 to 287 and y 161 to 169 hit.
                if (x >= ((double)m_rectRender.X) + m_iBorderWidth && x <= ((double)m_rectRender.X) + m_iBorderWidth + m_horizontalScrollBar.m_size.Width &&
                    y >= ((double)m_rectRender.Y) + m_rectRender.Height - m_iBorderWidth - m_horizontalScrollBar.m_size.Height && y <= ((double)m_rectRender.Y) + m_rectRender.Height - m_iBorderWidth)
                {
                    return true;
                }
            }

            // Without a horizontal bar, or outside its strip, nothing is hit.
            return false;
        }

        internal override bool yspxp(UserInteractiveDeviceEventArgs argsUI, UserInteractiveDeviceEventType eType, ryeax locMouse, bool bIgnoreKeyForFwd, bool bRemoved, bool bCancelMouse)
        {
            // Three paths by interaction state. The idle and selection states pick the resize edge
            // under the pointer. Resize applies pointer deltas to size and position. Any other
            // state clears the resize point.
            bool bModified = false;

            //-------- BEGIN MOUSEOVER ACTION ---------
            if (xmhzw == InteractionState.IdleOver || xmhzw == InteractionState.Selecting || xmhzw == InteractionState.Release || xmhzw == InteractionState.Selected)
            {
                var resizePoint = ResizePoint.None;

                // Edges are looked for only when resizing is allowed and the border is at least 1
                // pixel wide; otherwise resizePoint stays None.
                if (m_bAllowMouseResize && m_iBorderWidth > 0)
                {
                    int mouseX = 0;
                    int mouseY = 0;
                    // The pointer position comes from the chart's rdxmb; without a chart it stays
                    // at 0, 0.
                    if (xmhzi != null)
                    {
                        var mousePos = xmhzi.rdxmb;
                        mouseX = (int)mousePos.X;
                        mouseY = (int)mousePos.Y;
                    }
                    // Thickness of each bar as last laid out in xmibl by the render methods, or 0
                    // without a bar. It widens the bottom-right corner zone so the grip covers the
                    // corner between the bars.
                    int scrollBarHeight = (int)(m_horizontalScrollBar != null ? m_horizontalScrollBar.xmibl.Height : 0f);
                    int scrollBarWidth = (int)(m_verticalScrollBar != null ? m_verticalScrollBar.xmibl.Width : 0f);

                    // The bottom-right corner is tested first. With Right 300, Bottom 170, border
                    // 1, both bars 8 thick and margins of 4, x from 291 to 304 and y from 161 to
                    // 174 select BottomRight.
                    if (m_rectRender.Right - scrollBarWidth - m_iBorderWidth <= mouseX && mouseX <= m_rectRender.Right + OutsidePixelMarginHorizontal &&
                        m_rectRender.Bottom - scrollBarHeight - m_iBorderWidth <= mouseY && mouseY <= m_rectRender.Bottom + OutsidePixelMarginVertical)
                    {
                        resizePoint = ResizePoint.BottomRight;
                    }
                    else if (m_rectRender.X - OutsidePixelMarginHorizontal <= mouseX && mouseX <= m_rectRender.X + m_iBorderWidth)
                    {
                        // The left and right bands run from the margin outside the edge to the
                        // border width inside it, for example x 96 to 101 when X is 100 and the
                        // margin is 4.
                        resizePoint = ResizePoint.Left;
                    }
                    else if (m_rectRender.Right - m_iBorderWidth <= mouseX && mouseX <= m_rectRender.Right + OutsidePixelMarginHorizontal)
                    {
                        resizePoint = ResizePoint.Right;
                    }
                    // A BottomRight choice is final. Otherwise a top or bottom band combines with
                    // a left or right choice into a corner, or stands alone as Top or Bottom.
                    if (resizePoint != ResizePoint.BottomRight) //exclude right+bottom corner
                    {
                        if (m_rectRender.Y - OutsidePixelMarginVertical <= mouseY && mouseY <= m_rectRender.Y + m_iBorderWidth)
                        {
                            if (resizePoint == ResizePoint.Left) { resizePoint = ResizePoint.TopLeft; }
                            else if (resizePoint == ResizePoint.Right) { resizePoint = ResizePoint.TopRight; }
                            else { resizePoint = ResizePoint.Top; }
                        }
                        else if (m_rectRender.Bottom - m_iBorderWidth <= mouseY && mouseY <= m_rectRender.Bottom + OutsidePixelMarginVertical)
                        {
                            if (resizePoint == ResizePoint.Left) { resizePoint = ResizePoint.BottomLeft; }
                            else if (resizePoint == ResizePoint.Right) { resizePoint = ResizePoint.BottomRight; }
                            else { resizePoint = ResizePoint.Bottom; }
                        }
                    }
                    // Recording the pointer here makes the first Resize step measure its delta
                    // from where the grip was found.
                    if (resizePoint != ResizePoint.None)
                    {
                        m_iResizeLastX = mouseX;
                        m_iResizeLastY = mouseY;
                    }
                }
                // Stored even when it is None, so moving away from the edges clears the grip.
                m_resizePoint = resizePoint;
            }
            //-------- RESIZE ---------
            else if (xmhzw == InteractionState.Resize)
            {
                var mousePos = xmhzi.rdxmb;
                var mouseX = (int)mousePos.X;
                var mouseY = (int)mousePos.Y;

                // Deltas are measured from the previous step. For Left, with last X 100 and now
                // 90, offsetX is -10, so m_iRenderLeft drops by 10 and m_iWidth grows by 10,
                // keeping the right edge fixed. Right, Bottom and BottomRight change only the
                // size. Left, Top and the corners that include them also move the origin.
                int offsetX = mouseX - m_iResizeLastX;
                int offsetY = mouseY - m_iResizeLastY;

                if (m_resizePoint == ResizePoint.Left)        //LEFT BORDER
                {
                    m_iRenderLeft += offsetX;
                    m_iWidth -= offsetX;
                }
                else if (m_resizePoint == ResizePoint.Right)        //RIGHTBORDER
                {
                    m_iWidth += offsetX;
                }
                else if (m_resizePoint == ResizePoint.Top)    //TOPBORDER
                {
                    m_iHeight -= offsetY;
                    m_iRenderTop += offsetY;
                }
                else if (m_resizePoint == ResizePoint.Bottom)    //BOTTOMBORDER
                {
                    m_iHeight += offsetY;
                }
                else if (m_resizePoint == ResizePoint.TopLeft)   //TOPLEFT
                {
                    m_iHeight -= offsetY;
                    m_iRenderLeft += offsetX;
                    m_iRenderTop += offsetY;
                    m_iWidth -= offsetX;
                }
                else if (m_resizePoint == ResizePoint.TopRight)       //TOPRIGHT
                {
                    m_iHeight -= offsetY;
                    m_iRenderTop += offsetY;
                    m_iWidth += offsetX;
                }
                else if (m_resizePoint == ResizePoint.BottomLeft)       //BOTTOMLEFT
                {
                    m_iHeight += offsetY;
                    m_iRenderLeft += offsetX;
                    m_iWidth -= offsetX;
                }
                else if (m_resizePoint == ResizePoint.BottomRight)       //BOTTOMRIGHT
                {
                    m_iHeight += offsetY;
                    m_iWidth += offsetX;
                }

                // Storing the new position makes the next step's delta relative to this one.
                m_iResizeLastX = mouseX;
                m_iResizeLastY = mouseY;
                bModified = true;

                UpdateToolTips();
            }
            else
            {
                // During a drag the box is reported as modified. Any state other than the handled
                // ones clears the resize point.
                if (xmhzw == InteractionState.Drag) { bModified = true; }
                m_resizePoint = ResizePoint.None;
            }

            //Recalc scrolls positions
            if (m_horizontalScrollBar != null) { if (bModified) { m_horizontalScrollBar.dcizk(); } }
            if (m_verticalScrollBar != null) { if (bModified) { m_verticalScrollBar.dcizk(); } }

            // The base receives whether a resize grip is active in place of the caller's
            // bCancelMouse.
            return base.yspxp(argsUI, eType, locMouse, bIgnoreKeyForFwd, bRemoved, m_resizePoint != ResizePoint.None);
        }

        /// <summary>
        /// Determines whether the mouse interaction state updates the traversal highlight state.
        /// </summary>
        /// <returns>Returns true if the mouse interaction is done on the legendbox title.</returns>
        protected internal virtual bool LegendBoxTitleStateUpdateEnabled()
        {
            // Highlighting on title hover applies only when enabled and the pointer state is
            // IdleOver or Selected.
            return m_bHighlightSeriesWhenMouseOverTitle && (this.xmhzw == InteractionState.IdleOver || this.xmhzw == InteractionState.Selected);
        }

        //################################################################
        // INTERNAL METHODS
        //-------------------------------------------------------------------
        internal void RenderScrolls(Arction.RenderingEngine.IRenderingEngine pRendering)
        {
            // dcizk runs even when the visibility setting hides this bar, so the bar's state stays
            // current. Drawing stops for None and Vertical.
            if (m_horizontalScrollBar == null) { return; }

            m_horizontalScrollBar.dcizk();

            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None || m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical) { return; }

            HorizontalScrollBar scrollBar = m_horizontalScrollBar;
            // Layout inside the border: with X 100, Y 50, Width 200, Height 120, border 1, bar
            // border 1 and thickness 8, left is 102 and top is 50 + 120 - 1 - 8 - 1 = 160.
            int left = (int)(m_rectRender.X + m_iBorderWidth + (int)m_horizontalScrollBar.m_border.m_dWidth);
            int width;
            int height = (int)m_horizontalScrollBar.m_size.m_dHeight;
            int top = (int)(m_rectRender.Y + m_rectRender.Height - m_iBorderWidth - height - (int)m_horizontalScrollBar.m_border.m_dWidth);

            // Horizontal-only uses the full inner width, 200 - 2 - 2 = 196 in the example. With
            // both bars it also subtracts this bar's height and four bar borders, 200 - 2 - 8 - 4
            // = 186, leaving the corner for the vertical bar.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal) { width = (int)(m_rectRender.Width - m_iBorderWidth * 2 - (int)m_horizontalScrollBar.m_border.m_dWidth * 2); }
            else { width = (int)(m_rectRender.Width - m_iBorderWidth * 2 - m_horizontalScrollBar.m_size.Height - (int)m_horizontalScrollBar.m_border.m_dWidth * 4); }

            bool bScrollThumbVisible = true;
            int lbScrollThumbx = 0;
            int lbScrollThumby = 0;
            int lbScrollThumbWidth = 0;
            int lbScrollThumbHeight = 0;
            int maxScrollPosition = 0;

            int lbScrollBaseWidth = (int)scrollBar.m_buttonOptions.m_dWidth;
            int lbScrollBaseHeight = (int)scrollBar.m_buttonOptions.m_dHeight;
            // Arrow buttons are centered across the bar's thickness. When auto-sized, they become
            // squares as tall as the bar and start at its top.
            int arrowY = top + (height - lbScrollBaseHeight) / 2;

            if (scrollBar.m_buttonOptions.m_bAutoSize) { lbScrollBaseWidth = height; lbScrollBaseHeight = lbScrollBaseWidth; arrowY = top; }

            // The button shape size excludes the shape's own border on both sides.
            scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = lbScrollBaseWidth - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = lbScrollBaseHeight - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;

            // Track length between the two buttons; thumb size and offset are both scaled against
            // it.
            int areaBetweenButtonsWidth = width - lbScrollBaseWidth * 2;

            // When LargeChange exceeds the range, the whole content fits and no thumb is drawn.
            if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum) { bScrollThumbVisible = false; }
            else
            {
                // Thumb length is the track's share of LargeChange over the range, rounded, at
                // least 1 and then at least 10 pixels. With track 170, LargeChange 20 and range
                // 100: 170 × 20 / 100 = 34, and adding 0.5 truncates to 34.
                maxScrollPosition = (int)(((ulong)(long)areaBetweenButtonsWidth * scrollBar.m_dLargeChange) / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
                if (maxScrollPosition < 1) { maxScrollPosition = 1; }

                lbScrollThumbWidth = maxScrollPosition;
                if (lbScrollThumbWidth < 10) { lbScrollThumbWidth = 10; }
                int buttonBorder = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;

                // The thumb offset scales the value within the range onto the track and is clamped
                // so the thumb stays inside. Value 50 of range 0 to 100 on track 170 gives 85,
                // below the limit of 170 - 34 = 136.
                int offsetX = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * ((ulong)(long)areaBetweenButtonsWidth) / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
                if (offsetX > (areaBetweenButtonsWidth - lbScrollThumbWidth)) { offsetX = (areaBetweenButtonsWidth - lbScrollThumbWidth); }

                lbScrollThumbx = left + lbScrollBaseWidth + offsetX;

                lbScrollThumbHeight = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
                // Thumb thickness is m_dHeight, 6 from BuildScrollBars, or the full bar height
                // when auto-sized; the thumb is centered across the bar.
                if (scrollBar.m_scrollThumbOptions.m_bAutoSize) { lbScrollThumbHeight = height; }

                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = lbScrollThumbWidth - 2 * buttonBorder;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = lbScrollThumbHeight - 2 * buttonBorder;
                lbScrollThumby = top + (height - lbScrollThumbHeight) / 2;
            }

            // The laid-out rectangle is stored in xmibl; yspxp reads its height to size the corner
            // resize zone.
            scrollBar.xmibl = new RectangleRD(left, top, width, height);

            // Button draw data is built only while xmibf or xmibg is null and is reused
            // afterwards. For the left button, when xmibe is awoso.aqoei and xmibd is awosn.aypsk,
            // the two shape colors are swapped just for that build and restored. The right button
            // uses the matching aqoej and aypsl test.
            if (scrollBar.xmibf == null || scrollBar.xmibg == null)
            {
                ColorRD color1 = scrollBar.m_buttonOptions.m_buttonShape.xmhze;
                ColorRD color2 = scrollBar.m_buttonOptions.m_buttonShape.xmhzf;

                if (scrollBar.xmibe == ScrollBarBase.awoso.aqoei && scrollBar.xmibd == ScrollBarBase.awosn.aypsk)
                {
                    scrollBar.m_buttonOptions.m_buttonShape.xmhze = color2;
                    scrollBar.m_buttonOptions.m_buttonShape.xmhzf = color1;
                }

                pRendering.MakeShapeListDrawData(ref scrollBar.xmibf, new[] { new PointFloat(left + lbScrollBaseWidth / 2.0f, arrowY + lbScrollBaseHeight / 2.0f) }, scrollBar.m_buttonOptions.m_buttonShape.jdpdl());

                scrollBar.m_buttonOptions.m_buttonShape.xmhze = color1;
                scrollBar.m_buttonOptions.m_buttonShape.xmhzf = color2;

                if (scrollBar.xmibe == ScrollBarBase.awoso.aqoej && scrollBar.xmibd == ScrollBarBase.awosn.aypsl)
                {
                    scrollBar.m_buttonOptions.m_buttonShape.xmhze = color2;
                    scrollBar.m_buttonOptions.m_buttonShape.xmhzf = color1;
                }
                pRendering.MakeShapeListDrawData(ref scrollBar.xmibg,
                    new[] { new PointFloat(left + (float)(width) - lbScrollBaseWidth / 2.0f, arrowY + lbScrollBaseHeight / 2.0f) },
                    scrollBar.m_buttonOptions.m_buttonShape.jdpdl());
                scrollBar.m_buttonOptions.m_buttonShape.xmhze = color1;
                scrollBar.m_buttonOptions.m_buttonShape.xmhzf = color2;
            }

            if (scrollBar.xmibh == null || scrollBar.xmibi == null)
            {
                float scrollButtonAngle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
                // The first arrow is built with its symbol turned by 180 degrees so it faces away
                // from the second, then the angle is restored. A 1-pixel offset is added to the
                // first arrow when xmibe is aqoei and to the second when it is aqoej.
                scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;
                int downArrowOffsetX = 0;
                int downArrowOffsetY = 0;

                if (scrollBar.xmibe == ScrollBarBase.awoso.aqoei) { downArrowOffsetX = 1; downArrowOffsetY = 1; }

                // Bitmap arrows need a live texture, so one is created when the index is negative
                // or the engine reports it disposed.
                if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (scrollBar.m_buttonOptions.m_symbol.xmhzc < 0 || pRendering.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.xmhzc))
                    {
                        scrollBar.m_buttonOptions.m_symbol.xmhzc = pRendering.CreateTexture(scrollBar.m_buttonOptions.m_symbol.xmhzd, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                    }
                }

                pRendering.MakeShapeListDrawData(ref scrollBar.xmibh,
                    new[] { new PointFloat(left + lbScrollBaseWidth / 2.0f + downArrowOffsetX, arrowY + lbScrollBaseHeight / 2.0f + downArrowOffsetY) },
                    scrollBar.m_buttonOptions.m_symbol.jdpdl());
                scrollBar.m_buttonOptions.m_symbol.m_dAngle = scrollButtonAngle;
                downArrowOffsetX = 0; downArrowOffsetY = 0;
                if (scrollBar.xmibe == ScrollBarBase.awoso.aqoej) { downArrowOffsetX = 1; downArrowOffsetY = 1; }
                pRendering.MakeShapeListDrawData(ref scrollBar.xmibi,
                    new[] { new PointFloat(left + ((width) - lbScrollBaseWidth / 2.0f + downArrowOffsetX), arrowY + lbScrollBaseHeight / 2.0f + downArrowOffsetY) },
                    scrollBar.m_buttonOptions.m_symbol.jdpdl());
            }
            if (scrollBar.xmibj == null)
            {
                ColorRD color1 = scrollBar.m_scrollThumbOptions.m_buttonShape.xmhze;
                ColorRD color2 = scrollBar.m_scrollThumbOptions.m_buttonShape.xmhzf;

                // The thumb's colors are swapped while it is built if xmibe is awoso.aqoek, or if
                // the bar is selecting with xmibd equal to awosn.aypsm, and then restored.
                var bDragger = scrollBar.xmibe == ScrollBarBase.awoso.aqoek || (scrollBar.xmhzw == InteractionState.Selecting && scrollBar.xmibd == ScrollBarBase.awosn.aypsm);

                if (bDragger)
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.xmhze = color2;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.xmhzf = color1;
                }

                pRendering.MakeShapeListDrawData(ref scrollBar.xmibj,
                    new[] { new PointFloat(lbScrollThumbx + lbScrollThumbWidth / 2, lbScrollThumby + lbScrollThumbHeight / 2) },
                    scrollBar.m_scrollThumbOptions.m_buttonShape.jdpdl());

                if (bDragger)
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.xmhze = color1;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.xmhzf = color2;
                }
            }

            // Background and border are drawn through xmhzi.csmdi with a light direction of 0.5,
            // 0.5.
            var lightDirection = new PointFloat(0.5f, 0.5f);
            var scrollBarRect = new RectangleRD(left, top, width, height);
            xmhzi.csmdi(scrollBarRect, lightDirection, scrollBar.m_backgroundFill, false, RectangleRD.Empty, 0, scrollBar.m_border.m_style, (float)(scrollBar.m_border.m_dWidth), scrollBar.m_border.xmhze, scrollBar.m_border.xmhzf, false);

            // Buttons use anti-aliasing only for the Oval style, arrows always use it, and it is
            // switched off at the end. With a non-oval style the buttons draw without it, then it
            // is switched on for the arrows. With Oval it is switched on once before the buttons.
            var bAntiAlias = false;
            if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval) { bAntiAlias = true; }
            if (bAntiAlias) { pRendering.EnableAntiAlias(true); }
            pRendering.DrawWithDrawData(scrollBar.xmibf);
            pRendering.DrawWithDrawData(scrollBar.xmibg);
            if (!bAntiAlias) { pRendering.EnableAntiAlias(true); }
            pRendering.DrawWithDrawData(scrollBar.xmibh);
            pRendering.DrawWithDrawData(scrollBar.xmibi);
            pRendering.EnableAntiAlias(false);
            // The thumb is drawn only when the range check above allowed it.
            if (bScrollThumbVisible)
            {
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval) { pRendering.EnableAntiAlias(true); }
                pRendering.DrawWithDrawData(scrollBar.xmibj);
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval) { pRendering.EnableAntiAlias(false); }
            }

            // The computed width is written back to m_size.Width, which ScrollHit uses for its hit
            // range.
            m_horizontalScrollBar.m_size.Width = (int)width;
        }

        internal void RenderScrollsVerticalU(Arction.RenderingEngine.IRenderingEngine pRendering)
        {
            // Same flow as RenderScrolls for the vertical bar: dcizk runs whenever the bar exists,
            // and drawing stops for None and Horizontal.
            if (m_verticalScrollBar == null) { return; }
            m_verticalScrollBar.dcizk();

            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None || m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal) { return; }

            // The bar sits against the right inner edge. With X 100, Width 200, border 1,
            // thickness 8 and bar border 1, left is 100 + 200 - 1 - 8 - 1 = 290, and top is Y plus
            // 2.
            int left = (int)(m_rectRender.X + m_rectRender.Width - m_iBorderWidth - m_verticalScrollBar.m_size.m_dWidth - (int)m_verticalScrollBar.m_border.m_dWidth);
            int top = (int)(m_rectRender.Y + m_iBorderWidth + (int)m_verticalScrollBar.m_border.m_dWidth);
            int width = (int)m_verticalScrollBar.m_size.m_dWidth;
            int height;

            // Vertical-only takes the full inner height. With both bars it leaves the bottom
            // corner free by subtracting this bar's width and four bar borders.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical) { height = (int)(m_rectRender.Height - m_iBorderWidth * 2 - (int)m_verticalScrollBar.m_border.m_dWidth * 2); }
            else { height = (int)(m_rectRender.Height - m_iBorderWidth * 2 - m_verticalScrollBar.m_size.Width - (int)m_verticalScrollBar.m_border.m_dWidth * 4); }

            bool bScrollThumbVisible = true;
            int lbScrollThumbx = 0;
            int lbScrollThumby = 0;
            int lbScrollThumbWidth = 0;
            int lbScrollThumbHeight = 0;
            int lbScrollBaseWidth = (int)m_verticalScrollBar.m_buttonOptions.m_dWidth;
            int lbScrollBaseHeight = (int)m_verticalScrollBar.m_buttonOptions.m_dHeight;
            // arrowY is the top of the bottom button and arrowYT the top of the top button.
            int arrowY = top + height - lbScrollBaseHeight;
            int arrowYT = top;

            if (m_verticalScrollBar.m_buttonOptions.m_bAutoSize) { lbScrollBaseWidth = width; lbScrollBaseHeight = lbScrollBaseWidth; arrowY = top + height - lbScrollBaseHeight; }

            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dWidth = lbScrollBaseWidth - 2 * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dHeight = lbScrollBaseHeight - 2 * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;

            if (m_verticalScrollBar.m_dLargeChange > m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum) { bScrollThumbVisible = false; }
            else
            {
                // Thumb length uses the same scaling and 10-pixel minimum as the horizontal bar.
                // offsetX here is a vertical offset below the top button.
                int areaBetweenButtonsHeight = height - lbScrollBaseHeight * 2;
                int maxScrollPosition = (int)(((ulong)(long)areaBetweenButtonsHeight * m_verticalScrollBar.m_dLargeChange) / (m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum) + 0.5);
                if (maxScrollPosition < 1) { maxScrollPosition = 1; }

                if (maxScrollPosition < 10) { lbScrollThumbHeight = 10; }
                else { lbScrollThumbHeight = maxScrollPosition; }

                int offsetX = (int)((m_verticalScrollBar.m_dValue - m_verticalScrollBar.m_dMinimum) * ((ulong)(long)areaBetweenButtonsHeight) / (m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum));

                if (offsetX > (areaBetweenButtonsHeight - lbScrollThumbHeight)) { offsetX = (areaBetweenButtonsHeight - lbScrollThumbHeight); }

                lbScrollThumby = top + offsetX + lbScrollBaseHeight;

                // The thumb width is the bar width when auto-sized; otherwise it is m_dHeight,
                // which holds the thumb thickness for both bars.
                if (m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize) { lbScrollThumbWidth = width; }
                else { lbScrollThumbWidth = (int)m_verticalScrollBar.m_scrollThumbOptions.m_dHeight; }

                int buttonBorder = (int)m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = (float)lbScrollThumbWidth - 2 * buttonBorder;
                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = (float)lbScrollThumbHeight - 2 * buttonBorder;
                lbScrollThumbx = left;
            }

            m_verticalScrollBar.xmibl = new RectangleRD(left, top, width, height);

            // When xmibc is set, the vertical bar draws an extra outline from its line style. The
            // outline rectangle grows by half the line width, plus the border width for an Outer
            // border, on every side. Its draw data is built once, while xmibk is null.
            if (m_verticalScrollBar.xmibc && m_verticalScrollBar.xmibk == null)
            {
                float extraWidth = (float)(m_verticalScrollBar.m_lineStyle.m_dWidth / 2);
                float borderWidth = 0;

                if (m_verticalScrollBar.m_border.m_style == BorderType.Outer)
                {
                    extraWidth += (float)m_verticalScrollBar.m_border.m_dWidth;
                    borderWidth = (float)m_verticalScrollBar.m_border.m_dWidth;
                }

                Arction.RenderingEngine.DrawData.Dispose(m_verticalScrollBar.xmibk);
                m_verticalScrollBar.xmibk = pRendering.MakeBorderRectDrawData(
                    new RectangleRD(left - extraWidth, top - extraWidth, (float)(width + 2 * borderWidth + m_verticalScrollBar.m_lineStyle.m_dWidth), (float)(height + 2 * borderWidth + m_verticalScrollBar.m_lineStyle.m_dWidth)),
                    true, (float)m_verticalScrollBar.m_lineStyle.m_dWidth, m_verticalScrollBar.m_lineStyle.m_enumPattern, m_verticalScrollBar.m_lineStyle.m_iPatternScale, m_verticalScrollBar.m_lineStyle.m_enumAntiAliasing, m_verticalScrollBar.m_lineStyle.xmhzk.ToArgb(), m_verticalScrollBar.m_lineStyle.xmhzv);
            }

            if (m_verticalScrollBar.xmibf == null || m_verticalScrollBar.xmibg == null)
            {
                ColorRD color1 = m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhze;
                ColorRD color2 = m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhzf;

                if (m_verticalScrollBar.xmibe == ScrollBarBase.awoso.aqoei && m_verticalScrollBar.xmibd == ScrollBarBase.awosn.aypsk)
                {
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhze = color2;
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhzf = color1;
                }
                pRendering.MakeShapeListDrawData(
                    ref m_verticalScrollBar.xmibf,
                    new[] { new PointFloat(left + width / 2.0f, top + lbScrollBaseHeight / 2.0f) },
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.jdpdl());

                m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhze = color1;
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhzf = color2;

                if (m_verticalScrollBar.xmibe == ScrollBarBase.awoso.aqoej && m_verticalScrollBar.xmibd == ScrollBarBase.awosn.aypsl)
                {
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhze = color2;
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhzf = color1;
                }
                pRendering.MakeShapeListDrawData(
                    ref m_verticalScrollBar.xmibg,
                    new[] { new PointFloat(left + width / 2.0f, arrowY + lbScrollBaseHeight / 2.0f) },
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.jdpdl());

                m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhze = color1;
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.xmhzf = color2;
            }

            if (m_verticalScrollBar.xmibh == null || m_verticalScrollBar.xmibi == null)
            {
                float scrollButtonAngle = (float)m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle;
                // The top arrow is built turned 180 degrees from the bottom one, and the angle is
                // restored afterwards.
                m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;
                int downArrowOffsetX = 0;
                int downArrowOffsetY = 0;
                if (m_verticalScrollBar.xmibe == ScrollBarBase.awoso.aqoei) { downArrowOffsetX = 1; downArrowOffsetY = 1; }

                if (m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (m_verticalScrollBar.m_buttonOptions.m_symbol.xmhzc < 0 || pRendering.IsTextureDisposed(m_verticalScrollBar.m_buttonOptions.m_symbol.xmhzc))
                    {
                        m_verticalScrollBar.m_buttonOptions.m_symbol.xmhzc = pRendering.CreateTexture(m_verticalScrollBar.m_buttonOptions.m_symbol.xmhzd, m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                    }
                }
                pRendering.MakeShapeListDrawData(
                    ref m_verticalScrollBar.xmibh,
                    new[] { new PointFloat(left + width / 2.0f + downArrowOffsetX, arrowYT + lbScrollBaseHeight / 2.0f + downArrowOffsetY) },
                    m_verticalScrollBar.m_buttonOptions.m_symbol.jdpdl());

                m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle = scrollButtonAngle;
                downArrowOffsetX = 0; downArrowOffsetY = 0;
                if (m_verticalScrollBar.xmibe == ScrollBarBase.awoso.aqoej) { downArrowOffsetX = 1; downArrowOffsetY = 1; }
                pRendering.MakeShapeListDrawData(
                    ref m_verticalScrollBar.xmibi,
                    new[] { new PointFloat(left + width / 2.0f + downArrowOffsetX, arrowY + lbScrollBaseHeight / 2.0f + downArrowOffsetY) },
                    m_verticalScrollBar.m_buttonOptions.m_symbol.jdpdl());
            }
            if (m_verticalScrollBar.xmibj == null)
            {
                ColorRD color1 = m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.xmhze;
                ColorRD color2 = m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.xmhzf;

                var bDragger = m_verticalScrollBar.xmibe == ScrollBarBase.awoso.aqoek || (m_verticalScrollBar.xmhzw == InteractionState.Selecting && m_verticalScrollBar.xmibd == ScrollBarBase.awosn.aypsm);

                if (bDragger)
                {
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.xmhze = color2;
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.xmhzf = color1;
                }

                pRendering.MakeShapeListDrawData(
                    ref m_verticalScrollBar.xmibj,
                    new[] { new PointFloat(lbScrollThumbx + width / 2.0f, lbScrollThumby + lbScrollThumbHeight / 2) },
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.jdpdl());

                if (bDragger)
                {
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.xmhze = color1;
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.xmhzf = color2;
                }
            }

            if (m_verticalScrollBar.xmibc)
            {
                pRendering.DrawWithDrawData(m_verticalScrollBar.xmibk);
            }

            var lightDirection = new PointFloat(0.5f, 0.5f);
            var scrollBarRect = new RectangleRD(left, top, width, height);
            xmhzi.csmdi(scrollBarRect, lightDirection, m_verticalScrollBar.m_backgroundFill, false, RectangleRD.Empty, 0, m_verticalScrollBar.m_border.m_style, (float)m_verticalScrollBar.m_border.m_dWidth, m_verticalScrollBar.m_border.xmhze, m_verticalScrollBar.m_border.xmhzf, false);

            var bAntiAlias = false;
            if (m_verticalScrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval) { bAntiAlias = true; }
            if (bAntiAlias) { pRendering.EnableAntiAlias(true); }
            pRendering.DrawWithDrawData(m_verticalScrollBar.xmibf);
            pRendering.DrawWithDrawData(m_verticalScrollBar.xmibg);
            if (!bAntiAlias) { pRendering.EnableAntiAlias(true); }
            pRendering.DrawWithDrawData(m_verticalScrollBar.xmibh);
            pRendering.DrawWithDrawData(m_verticalScrollBar.xmibi);
            pRendering.EnableAntiAlias(false);

            if (bScrollThumbVisible)
            {
                if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval) { pRendering.EnableAntiAlias(true); }
                pRendering.DrawWithDrawData(m_verticalScrollBar.xmibj);
                if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval) { pRendering.EnableAntiAlias(false); }
            }

            // The computed height is written back to m_size.Height.
            m_verticalScrollBar.m_size.Height = height;
        }

        //-------------------------------------------------------------------
        internal virtual void SetPosition(LegendBoxPosition position)
        {
            // Stores the placement only; derived classes may add to this.
            m_position = position;
        }

        internal static ColorRD CalcScrollColor(ColorRD bkgColor)
        {
            // Calls CalculateGradient toward White with 50 unless some channel is 255, in which
            // case it goes toward Black. For example, (30, 30, 40) goes toward white and (255, 0,
            // 0) toward black.
            byte R = bkgColor.R, G = bkgColor.G, B = bkgColor.B;
            if ((R != 255) && (G != 255) && (B != 255)) { return bkgColor.CalculateGradient(ColorRD.White, 50); }
            return bkgColor.CalculateGradient(ColorRD.Black, 50);
        }

        internal static void OnAutoSizeProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback casts with as and uses the result at once, so d must be a
            // LegendBoxBase.
            var self = d as LegendBoxBase;
            if (self.m_bIgnorePropertyChanges) { return; }

            bool val = (bool)e.NewValue;
            self.m_bAutoSize = val;

            // Turning AutoSize off builds the scrollbars and collapses span layouts, because the
            // coerce rule allows span layouts only while the box sizes itself. Turning it on
            // disposes the bars.
            if (!val)
            {
                self.BuildScrollBars();
                if (self.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    self.m_layout = LegendBoxLayout.Horizontal;
                }
                else if (self.m_layout == LegendBoxLayout.VerticalColumnSpan) { self.m_layout = LegendBoxLayout.Vertical; }
                // Pushing the layout back runs LayoutCoerceValue, which applies the same mapping
                // because m_bAutoSize is already false.
                self.SetCurrentValue(LayoutProperty, self.m_layout);
            }
            else { self.DisposeScrollBars(); }

            self.ckvgs(16, null);
        }

        internal static void OnAllowResizeProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = d as LegendBoxBase;
            if (self.m_bIgnorePropertyChanges) { return; }

            bool val = (bool)e.NewValue;
            self.m_bAllowMouseResize = val;
            self.ckvgs(16, null);
        }

        internal static void OnHeightProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = d as LegendBoxBase;
            if (self.m_bIgnorePropertyChanges) { return; }

            // This also turns AutoSize off. m_bAutoSize is cleared before SetCurrentValue, so if
            // the property still held true, OnAutoSizeProperty runs, builds the bars and collapses
            // the layout. The BuildScrollBars call after that then disposes those bars and builds
            // new ones.
            self.m_iHeight = (int)e.NewValue;
            self.m_bHeightSet = true;

            if (self.m_bAutoSize)
            {
                self.m_bAutoSize = false;
                self.SetCurrentValue(AutoSizeProperty, false);
                self.BuildScrollBars();
            }

            self.ckvgs(16, null);
        }

        //-------------------------------------------------------------------
        internal static void OnWidthProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = d as LegendBoxBase;
            if (self.m_bIgnorePropertyChanges) { return; }

            self.m_iWidth = (int)e.NewValue;
            self.m_bWidthSet = true;

            if (self.m_bAutoSize)
            {
                self.m_bAutoSize = false;
                self.SetCurrentValue(AutoSizeProperty, false);
                self.BuildScrollBars();
            }

            self.ckvgs(16, null);
        }

        //-------------------------------------------------------------------
        private static void OnScrollBarVisibility(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = d as LegendBoxBase;
            // Not guarded by m_bIgnorePropertyChanges, so the field follows every change to the
            // property.
            var val = (LegendBoxScrollBarVisibility)e.NewValue;
            self.m_scrollBarVisibility = val;
            self.ckvgs(0, null);
        }
        //-------------------------------------------------------------------
        internal static void OnVisibleProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            bool val = (bool)e.NewValue;
            // m_bVisible is inherited; a value equal to it is ignored.
            if (self.m_bVisible == val) { return; }

            self.m_bVisible = val;
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnPositionProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = d as LegendBoxBase;
            if (self.m_bIgnorePropertyChanges) { return; }

            var val = (LegendBoxPosition)e.NewValue;
            // xmiap is cleared when the previous position was Manual, whatever the new one is.
            if (self.m_position == LegendBoxPosition.Manual) { self.xmiap = false; }
            self.m_position = val;
            self.ckvgs(16, null);
        }

        //-------------------------------------------------------------------
        internal static void OnOffsetProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = d as LegendBoxBase;
            if (self.m_bIgnorePropertyChanges) { return; }

            // A null value, or one that is not a PointIntXY, reaches SetOffsetValue as null, which
            // installs a default offset.
            PointIntXY val = e.NewValue as PointIntXY;
            self.SetOffsetValue(val);
            self.ckvgs(16, null);
        }

        //-------------------------------------------------------------------
        // ****** Coerce function CALLBACKS for Dependency Properties *******
        public static object LayoutCoerceValue(DependencyObject d, object baseValue)
        {
            // Span layouts are collapsed only while AutoSize is false: HorizontalRowSpan becomes
            // Horizontal and VerticalColumnSpan becomes Vertical. Other values, and any value
            // while AutoSize is on, pass through unchanged.
            if ((d as LegendBoxBase).m_bAutoSize == false)
            {
                LegendBoxLayout val = (LegendBoxLayout)baseValue;

                if (val == LegendBoxLayout.HorizontalRowSpan) { val = LegendBoxLayout.Horizontal; }
                else if (val == LegendBoxLayout.VerticalColumnSpan) { val = LegendBoxLayout.Vertical; }
                return val;
            }

            return baseValue;
        }

        internal static void OnLayoutProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = d as LegendBoxBase;
            if (self.m_bIgnorePropertyChanges) { return; }

            var val = (LegendBoxLayout)e.NewValue;
            self.m_layout = val;
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnShowCheckboxesProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;

            var val = (bool)e.NewValue;

            // A value equal to the field is ignored, so no refresh is triggered.
            if (self.m_bShowCheckboxes == val) { return; }

            self.m_bShowCheckboxes = val;
            self.ckvgs(16, null);
        }

        //-------------------------------------------------------------------
        internal static void OnCheckBoxSizeProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;

            var val = (int)e.NewValue;

            if (self.m_iLegendBoxCheckBoxSizeBase == val) { return; }

            // Both the base size and the in-use size take the new value.
            self.m_iLegendBoxCheckBoxSizeBase = self.m_iCheckBoxSize = val;
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static object OnLegendBoxCheckBoxSizeCoerceValue(DependencyObject d, object iBaseValue)
        {
            int iVal = (int)iBaseValue;
            // Negative sizes become 0; larger values are not limited.
            if (iVal < 0) { iVal = 0; }

            return iVal;
        }
        //-------------------------------------------------------------------
        internal static void OnCheckBoxColorProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            var val = (Color)e.NewValue;
            if (self.m_colorCheckBoxUI == val) { return; }

            // ChartTools.xjast receives both the Color partner and the ColorRD field by reference,
            // keeping in step the pair that deserialization depends on.
            ChartTools.xjast(ref self.m_colorCheckBoxUI, val, ref self.m_colorCheckBox);
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnCheckMarkColorProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            var val = (Color)e.NewValue;

            if (self.m_colorCheckMarkUI == val) { return; }

            ChartTools.xjast(ref self.m_colorCheckMarkUI, val, ref self.m_colorCheckMark);
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnSeriesTitleFontProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            WpfFont val = (WpfFont)e.NewValue;
            // The same non-null font is ignored, but null always goes through: the old font is
            // disposed and both font fields become null.
            if ((self.m_fontSeriesTitleRef == val) && (val != null)) { return; }

            if (self.m_fontSeriesTitleRef != null) { self.m_fontSeriesTitleRef.Dispose(); }
            self.m_fontSeriesTitleRef = val;
            // The SharedFont used for drawing is rebuilt from the new WpfFont with jdpdw, and the
            // font is then attached to this owner.
            self.m_fontSeriesTitle = (val != null) ? self.m_fontSeriesTitleRef.jdpdw() : null;
            if (val != null) { val.yspxo(self); }
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnSeriesTitleColorProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            var val = (Color)e.NewValue;
            if (self.m_colorSeriesTitleUI == val) { return; }
            ChartTools.xjast(ref self.m_colorSeriesTitleUI, val, ref self.m_colorSeriesTitle);
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnValueLabelFontProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;

            WpfFont val = (WpfFont)e.NewValue;
            if ((self.m_fontValueTextRef == val) && (val != null)) { return; }

            if (self.m_fontValueTextRef != null) { self.m_fontValueTextRef.Dispose(); }
            self.m_fontValueTextRef = val;
            self.m_fontValueText = (val != null) ? self.m_fontValueTextRef.jdpdw() : null;
            if (val != null) { val.yspxo(self); }
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnValueLabelColorProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            Color val = (Color)e.NewValue;

            if (self.m_colorSeriesValueUI == val) { return; }
            ChartTools.xjast(ref self.m_colorSeriesValueUI, val, ref self.m_colorSeriesValue);
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnUnitsFontProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;

            WpfFont val = (WpfFont)e.NewValue;
            if ((self.m_fontUnitsTextRef == val) && (val != null)) { return; }

            if (self.m_fontUnitsTextRef != null) { self.m_fontUnitsTextRef.Dispose(); }
            self.m_fontUnitsTextRef = val;
            self.m_fontUnitsText = (val != null) ? self.m_fontUnitsTextRef.jdpdw() : null;
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnUnitsColorProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            var val = (Color)e.NewValue;
            if (self.m_colorUnitsUI == val) { return; }

            ChartTools.xjast(ref self.m_colorUnitsUI, val, ref self.m_colorUnits);
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnUseSeriesTitlesColorsProp(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            bool val = (bool)e.NewValue;
            if (self.m_bUseSeriesTitlesColors == val) { return; }

            self.m_bUseSeriesTitlesColors = val;
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnFillProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            var val = (Fill)e.NewValue;
            if (self.m_fill == val) { return; }

            self.SetFillValue(val);
            // Fill changes pass 96 to ckvgs, where most callbacks here pass 16.
            self.ckvgs(96, null);
        }
        //-------------------------------------------------------------------
        internal static void OnShadowProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            Shadow val = (Shadow)e.NewValue;
            if (self.m_shadow == val) { return; }

            self.SetShadowValue(val);
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnBorderWidthProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            var val = (int)e.NewValue;

            if (self.m_iBorderWidth == val) { return; }

            self.m_iBorderWidth = val;
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnBorderColorProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            Color val = (Color)e.NewValue;
            if (self.m_colorBorderUI == val) { return; }

            ChartTools.xjast(ref self.m_colorBorderUI, val, ref self.m_colorBorder);
            self.ckvgs(16, null);
        }
        //-------------------------------------------------------------------
        internal static void OnMoveFromSeriesTitleProp(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            bool val = (bool)e.NewValue;
            // No equality check and no ckvgs call; the new value takes effect when the flag is
            // next read.
            self.m_bMoveFromSeriesTitle = val;
        }
        //-------------------------------------------------------------------
        internal static void OnShowIconsProp(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            bool val = (bool)e.NewValue;
            if (self.m_bShowIcons == val) { return; }

            self.m_bShowIcons = val;
            // Icon, hover-highlight and highlight-color changes pass 0 to ckvgs.
            self.ckvgs(0, null);
        }
        //-------------------------------------------------------------------
        internal static void OnHighlightSeriesWhenMouseOverTitleProp(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            bool val = (bool)e.NewValue;
            if (self.m_bHighlightSeriesWhenMouseOverTitle == val) { return; }

            self.m_bHighlightSeriesWhenMouseOverTitle = val;
            self.ckvgs(0, null);
        }
        //-------------------------------------------------------------------
        internal static void OnHighlightSeriesTitleColorProp(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxBase self = (LegendBoxBase)d;
            Color val = (Color)e.NewValue;
            if (self.m_colorHighlightSeriesTitleUI == val) { return; }

            ChartTools.xjast(ref self.m_colorHighlightSeriesTitleUI, val, ref self.m_colorHighlightSeriesTitle);
            self.ckvgs(0, null);
        }

        internal static object OnBorderWidthPropertyCoerceValue(DependencyObject d, object iBaseValue)
        {
            var iVal = (int)iBaseValue;
            // Negative border widths become 0, which also disables mouse resizing in yspxp.
            if (iVal < 0) { iVal = 0; }

            return iVal;
        }

        private void CreateFill()
        {
            if (m_fill != null) { m_fill.Dispose(); }

            m_fill = new Fill(this);
            // Default colors from DefaultColors are written to both the fill's Color and ColorRD
            // fields and then pushed to the fill's own properties.
            ChartTools.xjast(ref m_fill.m_colorUI, DefaultColors.srgiy, ref m_fill.xmhzk);
            ChartTools.xjast(ref m_fill.m_colorGradientUI, DefaultColors.srgiz, ref m_fill.xmhzo);
            m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_colorUI);
            m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);
            // OnFillProperty finds m_fill already equal and returns, so SetFillValue does not run
            // again.
            SetCurrentValue(FillProperty, m_fill);
        }

        private void CreateShadow()
        {
            if (m_shadow != null) { m_shadow.Dispose(); }

            m_shadow = new Shadow(this);
            ChartTools.xjast(ref m_shadow.m_colorUI, DefaultColors.srgja, ref m_shadow.xmhzk);
            // The default shadow is offset 2 pixels right and down and is visible. Each value is
            // also pushed to the child's property so that the properties read the same.
            m_shadow.m_offset.m_iX = 2;
            m_shadow.m_offset.m_iY = 2;
            m_shadow.m_bVisible = true;

            m_shadow.SetCurrentValue(Shadow.ColorProperty, m_shadow.m_colorUI);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_shadow.m_offset.m_iX);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_shadow.m_offset.m_iY);
            m_shadow.SetCurrentValue(Shadow.VisibleProperty, m_shadow.m_bVisible);

            // OnShadowProperty finds the same shadow already stored and returns early.
            SetCurrentValue(ShadowProperty, m_shadow);
        }

        protected virtual void CreateOffset()
        {
            if (m_offset != null)
            {
                m_offset.Dispose();
            }

            // A new zero offset owned by this box. SetCurrentValue then re-enters
            // OnOffsetProperty, where SetOffsetValue stops because the object is already stored.
            m_offset = new PointIntXY(this, 0, 0);
            SetCurrentValue(OffsetProperty, m_offset);
        }

        internal virtual bool HasScrolls()
        {
            // The base class reports no scrolls; derived classes may override this.
            return false;
        }

        /// <summary>
        /// Edge or corner grabbed for mouse resizing; None means no grip. SetProperCursor maps each
        /// value to a sizing cursor, and yspxp maps it to the size and position fields it changes.
        /// </summary>
        internal enum ResizePoint
        {
            None = 0,
            Left,
            Top,
            Right,
            Bottom,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
        }

    }	// class

}	// ns
