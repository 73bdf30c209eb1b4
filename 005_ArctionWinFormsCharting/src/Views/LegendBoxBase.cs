/*
 * Holds the state and behaviour shared by chart legend boxes: appearance settings, three fonts, a
 * fill, a shadow, an offset and, when auto-sizing is off, a horizontal and a vertical scroll bar.
 * Each colour is kept twice, as a serialized System.Drawing.Color and a non-serialized ColorRD
 * copy, and the two are synchronised in _init, in the setters and in _onDeserialized. Most
 * property setters store their value and then call xvryd, which refreshes scroll bar colours when
 * they drift from the box colours and copies the offset into the stored position before passing on
 * to the base class. Pointer handling in vubia finds which edge or corner of m_rectBox the pointer
 * is near; in the Resize state it moves the stored position and size by the pointer's movement and
 * asks the owning view to update. DrawHorizontalScrollBar and DrawVerticalScrollBar lay out the
 * buttons, track and thumb inside m_rectBox, rebuild draw data only where the cached data is null,
 * and draw it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.SeriesPolar;
using Arction.WinForms.Charting.LegendBoxItems;
using Arction.WinForms.Charting.Views.ViewPie3D;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Markers;

namespace Arction.WinForms.Charting.Views
{
    /// <summary>
    /// LegendBox shows the series names and line/point styles in a box.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxBase : DraggableObject
    {
        /// <summary>
        /// The delegate to use for handlers that receive the CheckBoxStateChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the CheckBoxStateChanged event.")]
        public delegate void CheckBoxStateChangedHandler(object sender, CheckBoxStateChangedEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseAction event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseAction event.")]
        public delegate void SeriesTitleUserActionEventHandler(object sender, SeriesTitleUserActionEventArgs e);

        /// <summary>
        /// Edge or corner of the box that a resize would act on. vubia sets it from the pointer
        /// position, SetProperCursor turns it into a cursor shape, and the Resize branch of vubia
        /// uses it to decide which of position, width and height to change. None means no resize
        /// grip is under the pointer.
        /// </summary>
        internal enum ResizeArea
        {
            None = 0,
            Left = 1,
            Top = 2,
            Right = 3,
            Bottom = 4,
            TopLeft = 5,
            TopRight = 6,
            BottomLeft = 7,
            BottomRight = 8
        }

        internal static readonly int MinWidth = 50;
        internal static readonly int MinHeight = 25;

        /// <summary>
        /// Offset added to the location chosen by m_position. Once a drag has set qqffk, xvryd
        /// copies its X and Y into m_iPositionX and m_iPositionY on each call; _setOffset and
        /// CreateOffset keep it non-null after construction.
        /// </summary>
        internal PointIntXY m_offset;
        internal LegendBoxPosition m_position = LegendBoxPosition.BottomRight;
        internal LegendBoxLayout m_layout;
        internal bool m_bShowCheckboxes = true;
        internal int m_iBorderWidth = 1;
        internal bool m_bMoveFromSeriesTitle = true;
        internal bool m_bShowIcons = true;
        internal bool m_bHighlightSeriesWhenMouseOverTitle = true;
        internal bool m_bUseSeriesTitlesColors;
        /// <summary>
        /// Only read by the two Draw methods: None skips both bars, Horizontal or Vertical skips
        /// the other one, and Both also shortens each bar so the two do not overlap in the corner.
        /// </summary>
        internal LegendBoxScrollBarVisibility m_scrollBarVisibility = LegendBoxScrollBarVisibility.Both;
        /// <summary>
        /// True by default, so the constructor creates no scroll bars. Switching auto-size off
        /// through AutoSize, Width or Height is what creates them, and switching it back on through
        /// AutoSize disposes them.
        /// </summary>
        internal bool m_bAutoSize = true;
        internal bool m_bAllowMouseResize = true;
        internal Fill m_fill;
        internal Shadow m_shadow;
        internal HorizontalScrollBar m_horizontalScrollBar;
        internal VerticalScrollBar m_verticalScrollBar;
        /// <summary>
        /// Explicit size, used when auto-sizing is off. The Resize branch of vubia adds or
        /// subtracts pointer movement in pixels straight to these two fields.
        /// </summary>
        internal int m_iHeight;
        internal int m_iWidth;
        /// <summary>
        /// Tolerance band outside the box edge: the Windows sizing border width times the border
        /// multiplier factor. IsPositionOver and vubia widen the box by it, so the resize grip can
        /// be caught just outside the drawn border. For example, a sizing border of 5 with a factor
        /// of 1 lets points up to 5 pixels outside the rectangle count.
        /// </summary>
        static int OutsidePixelMarginHorizontal = System.Windows.Forms.SystemInformation.SizingBorderWidth * System.Windows.Forms.SystemInformation.BorderMultiplierFactor;
        /// <summary>
        /// Static field initializers run in textual order, so this reads the horizontal margin
        /// after that margin has been computed and gets the same value.
        /// </summary>
        static int OutsidePixelMarginVertical = OutsidePixelMarginHorizontal;
        /// <summary>
        /// These UI colours are the serialized form of the box colours. The ColorRD fields below
        /// are not serialized and are rebuilt from these in _onDeserialized; at construction _init
        /// goes the other way.
        /// </summary>
        internal Color m_colorHighlightSeriesTitleUI;
        internal Color m_colorBorderUI;
        internal Color m_colorCheckBoxUI;
        internal Color m_colorCheckMarkUI;
        internal Color m_colorSeriesTitleUI;
        internal Color m_colorSeriesValueUI;
        internal Color m_colorUnitsUI;

        /// <summary>
        /// ColorRD copies of the box colours, seeded from DefaultColors through xcxbf (highlight
        /// starts as Yellow). They are marked NonSerialized, so after deserialization they hold
        /// whatever _onDeserialized derives from the matching UI colour.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorHighlightSeriesTitle = ColorRD.Yellow;
        [NonSerialized]
        internal ColorRD m_colorBorder = ExtensionsClass.xcxbf(DefaultColors.LegendBoxBorder);
        [NonSerialized]
        internal ColorRD m_colorCheckBox = ExtensionsClass.xcxbf(DefaultColors.LegendBoxCheckBox);
        [NonSerialized]
        internal ColorRD m_colorCheckMark = ExtensionsClass.xcxbf(DefaultColors.LegendBoxCheckMark);
        [NonSerialized]
        internal ColorRD m_colorSeriesTitle = ExtensionsClass.xcxbf(DefaultColors.LegendBoxText);
        [NonSerialized]
        internal ColorRD m_colorSeriesValue = ExtensionsClass.xcxbf(DefaultColors.LegendBoxText);
        [NonSerialized]
        internal ColorRD m_colorUnits = ExtensionsClass.xcxbf(DefaultColors.LegendBoxText);

        /// <summary>
        /// Serialized base checkbox size. The CheckBoxSize setter keeps this and m_iCheckBoxSize
        /// equal, and the getter returns this one. _onDeserialized resets it to 15 whatever value
        /// was serialized.
        /// </summary>
        internal int m_iLegendBoxCheckBoxSizeBase = 15;
        /// <summary>
        /// Layout spacing values (checkbox margin, row spacing, horizontal text spacing). They are
        /// not serialized and _onDeserialized sets them back to 3, 20 and 20.
        /// </summary>
        [NonSerialized]
        internal int m_iCheckBoxMargin = 3;

        [NonSerialized]
        internal int m_iTextSpaceBetweenRows = 20;

        [NonSerialized]
        internal int m_iTextSpaceHorizontal = 20;

        /// <summary>
        /// Box rectangle in pixels. IsPositionOver, IsPositionOverScrollBar, vubia, the drag
        /// methods and both scroll bar layouts all measure from it. It is replaced by an empty
        /// rectangle after deserialization.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectBox = new RectangleRD();

        /// <summary>
        /// Item whose checkbox changed, typed as object because RaiseCheckBoxStateChanged accepts
        /// XY, 3D and polar series, Sector and PieSlice. Other types give IsChecked false.
        /// </summary>
        [NonSerialized]
        internal object m_checkBoxItem;

        /// <summary>
        /// Item whose title the pointer event concerns. RaiseSeriesTitleUserAction passes it on as
        /// the event's Series; if it is not a UserInteractiveObject, Series is null.
        /// </summary>
        [NonSerialized]
        internal object m_titleItem;

        [NonSerialized]
        internal int m_iCheckBoxSize = 15;

        /// <summary>
        /// Current top-left of the box in pixels. It is set from m_rectBox at the end of a drag,
        /// from m_offset in xvryd once qqffk is true, and shifted by Left and Top resizes in vubia.
        /// </summary>
        [NonSerialized]
        internal int m_iPositionY;

        [NonSerialized]
        internal int m_iPositionX;

        [NonSerialized]
        internal int m_iContentWidth;

        [NonSerialized]
        internal int m_iContentHeight;

        /// <summary>
        /// Set by the Width and Height setters; nothing in this class clears them again.
        /// </summary>
        [NonSerialized]
        internal bool m_bWidthSetByUser;

        [NonSerialized]
        internal bool m_bHeightSetByUser;

        [NonSerialized]
        internal ResizeArea m_resizeArea;

        /// <summary>
        /// Pointer position at the last hit test that found a resize area, or at the last resize
        /// step. The Resize branch computes its deltas against these, then updates them so each
        /// step applies only the new movement.
        /// </summary>
        [NonSerialized]
        private int m_iResizeLastX;

        [NonSerialized]
        private int m_iResizeLastY;

        [NonSerialized]
        internal bool m_bNeedsUpdate;

        /// <summary>
        /// LegendBoxBase constructor. Do not use.
        /// </summary>
        internal LegendBoxBase() : this(null)
        {
        }

        /// <summary>
        /// LegendBoxBase constructor. Do not use.
        /// </summary>
        public LegendBoxBase(IChartNode owner)
            : base(owner)
        {
            // The effective checkbox size starts equal to the base size before _init runs. _init
            // does not read it, so the order does not matter for _init itself.
            m_iCheckBoxSize = m_iLegendBoxCheckBoxSizeBase;

            // _init runs after the base constructor has taken the owner, so the children it
            // creates are built with this box already attached to its owner.
            _init();
        }

        /// <summary>
        /// Builds every owned child and derived value from defaults. The constructor calls it, and
        /// ylogk calls it again when m_fill is null. Existing fill, shadow, offset and scroll bars
        /// are disposed by the helper methods before being replaced, but the fonts are overwritten
        /// without being disposed.
        /// </summary>
        void _init()
        {
            // Each font helper builds a shared font first and derives the System.Drawing.Font from
            // it, the reverse direction of SetFont and _onDeserialized.
            _initFont();
            _initFontUnits();
            _initFontValueText();

            // The fill must exist before _initScrollBars, because the scroll bar symbol colour is
            // copied from the fill's qqfej colour.
            _initFill();
            _initShadow();

            CreateOffset();

            // At construction m_bAutoSize is true, so no bars are created here. When ylogk re-runs
            // _init on a box whose auto-size is off, the bars are rebuilt here.
            if (!m_bAutoSize)
                _initScrollBars();

            // Derive the UI colours from the ColorRD defaults so the getters return the same
            // colours the box draws with.
            m_colorHighlightSeriesTitleUI = ExtensionsClass.xcxbi(m_colorHighlightSeriesTitle);
            m_colorBorderUI = ExtensionsClass.xcxbi(m_colorBorder);
            m_colorCheckBoxUI = ExtensionsClass.xcxbi(m_colorCheckBox);
            m_colorCheckMarkUI = ExtensionsClass.xcxbi(m_colorCheckMark);
            m_colorSeriesTitleUI = ExtensionsClass.xcxbi(m_colorSeriesTitle);
            m_colorSeriesValueUI = ExtensionsClass.xcxbi(m_colorSeriesValue);
            m_colorUnitsUI = ExtensionsClass.xcxbi(m_colorUnits);
        }

        /// <summary>
        /// Creates a new pair of scroll bars styled from the box colours. Existing bars are
        /// disposed first, so calling this repeatedly (for example by setting AutoSize to false
        /// twice) leaves one pair, and any scroll value they held is lost.
        /// </summary>
        internal void _initScrollBars()
        {
            _disposeScrollBars();

            m_horizontalScrollBar = new HorizontalScrollBar();
            // The bar is 8 pixels thick. Both border colours are written from m_colorBorder, each
            // wxpne call filling a ColorRD field and its paired UI field by ref.
            m_horizontalScrollBar.m_size.Height = 8;
            m_horizontalScrollBar.m_border.m_style = BorderType.Outer;
            ChartTools.wxpne(ref m_horizontalScrollBar.m_border.qqfdz, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color1UI);
            ChartTools.wxpne(ref m_horizontalScrollBar.m_border.qqfea, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color2UI);
            m_horizontalScrollBar.m_border.m_dWidth = 1;

            // Buttons have no border and a solid fill in the border colour. Their 6 x 6 symbol
            // takes the fill's qqfej colour, which _initFill pairs with m_colorGradientUI, so the
            // arrow contrasts with the button.
            m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth = 0;
            m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.wxpne(ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.qqfdz, m_colorBorder, ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_dWidth = 6;
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_dHeight = 6;
            m_horizontalScrollBar.m_buttonOptions.m_symbol.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.wxpne(ref m_horizontalScrollBar.m_buttonOptions.m_symbol.qqfdz, this.m_fill.qqfej, ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);

            // The thumb is fixed at 6 pixels across, inside the 8-pixel bar.
            // DrawHorizontalScrollBar centres it: thumbY = sbarY + (8 - 6) / 2 = sbarY + 1.
            m_horizontalScrollBar.m_scrollThumbOptions.m_bAutoSize = false;
            m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth = 0;
            m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.wxpne(ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz, m_colorBorder, ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            m_horizontalScrollBar.m_scrollThumbOptions.m_dHeight = 6;

            m_horizontalScrollBar.m_backgroundFill.m_enumGradientFillType = GradientFill.Solid;
            // Transparent track background, so the legend fill shows through between the buttons
            // and the thumb.
            ChartTools.wxpne(ref m_horizontalScrollBar.m_backgroundFill.qqfef, ColorRD.Transparent, ref m_horizontalScrollBar.m_backgroundFill.m_colorUI);

            // With m_dMinimum at zero or above, LargeChange = Maximum + 1 exceeds Maximum -
            // Minimum. The Draw methods then skip the thumb until the range or the large change is
            // changed.
            m_horizontalScrollBar.m_dLargeChange = m_horizontalScrollBar.m_dMaximum + 1;
            // The bar is handed this box through ylogk, just as ylogk below does for every child.
            m_horizontalScrollBar.ylogk(this);

            // The vertical bar is set up the same way with its thickness in Width. Its
            // m_scrollThumbOptions.m_dHeight of 6 is used by DrawVerticalScrollBar as the thumb's
            // thickness across the bar.
            m_verticalScrollBar = new VerticalScrollBar();
            m_verticalScrollBar.m_size.Width = 8;
            m_verticalScrollBar.m_border.m_style = BorderType.Outer;
            ChartTools.wxpne(ref m_verticalScrollBar.m_border.qqfdz, m_colorBorder, ref m_verticalScrollBar.m_border.m_color1UI);
            ChartTools.wxpne(ref m_verticalScrollBar.m_border.qqfea, m_colorBorder, ref m_verticalScrollBar.m_border.m_color2UI);
            m_verticalScrollBar.m_border.m_dWidth = 1;

            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth = 0;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.wxpne(ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfdz, m_colorBorder, ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_dWidth = 6;
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_dHeight = 6;
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.wxpne(ref m_verticalScrollBar.m_buttonOptions.m_symbol.qqfdz, this.m_fill.qqfej, ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);

            m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize = false;
            m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth = 0;
            m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_enumGradientFill = GradientFillPoint.Solid;
            ChartTools.wxpne(ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz, m_colorBorder, ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            m_verticalScrollBar.m_scrollThumbOptions.m_dHeight = 6;

            m_verticalScrollBar.m_backgroundFill.m_enumGradientFillType = GradientFill.Solid;
            ChartTools.wxpne(ref m_verticalScrollBar.m_backgroundFill.qqfef, ColorRD.Transparent, ref m_verticalScrollBar.m_backgroundFill.m_colorUI);

            m_verticalScrollBar.m_dLargeChange = m_verticalScrollBar.m_dMaximum + 1;
            m_verticalScrollBar.ylogk(this);
        }

        /// <summary>
        /// Dispose each bar and clear the reference. Every use of the bars in this class checks for
        /// null, so a null bar counts as absent: no hit testing, no drawing and no colour updates.
        /// </summary>
        void _disposeScrollBars()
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
        /// Copies the current border colour into the bars' border, button and thumb shapes, and the
        /// fill's qqfej colour into the button symbols, for whichever bars exist. The background
        /// stays transparent. xvryd calls this when the horizontal bar's colours no longer match
        /// the box.
        /// </summary>
        internal void UpdateScrollBarColors()
        {
            if (m_horizontalScrollBar != null)
            {
                ChartTools.wxpne(ref m_horizontalScrollBar.m_border.qqfdz, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color1UI);
                ChartTools.wxpne(ref m_horizontalScrollBar.m_border.qqfea, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color2UI);

                ChartTools.wxpne(ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.qqfdz, m_colorBorder, ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.wxpne(ref m_horizontalScrollBar.m_buttonOptions.m_symbol.qqfdz, m_fill.qqfej, ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);

                ChartTools.wxpne(ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz, m_colorBorder, ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            }

            if (m_verticalScrollBar != null)
            {
                ChartTools.wxpne(ref m_verticalScrollBar.m_border.qqfdz, m_colorBorder, ref m_verticalScrollBar.m_border.m_color1UI);
                ChartTools.wxpne(ref m_verticalScrollBar.m_border.qqfea, m_colorBorder, ref m_verticalScrollBar.m_border.m_color2UI);

                ChartTools.wxpne(ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfdz, m_colorBorder, ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.wxpne(ref m_verticalScrollBar.m_buttonOptions.m_symbol.qqfdz, m_fill.qqfej, ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);

                ChartTools.wxpne(ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz, m_colorBorder, ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
            }
        }

        /// <summary>
        /// Replaces the fill with a new one seeded from DefaultColors. The base colour goes to
        /// m_colorUI and qqfef, and the gradient colour to m_colorGradientUI and qqfej. Any
        /// previous fill is disposed first.
        /// </summary>
        void _initFill()
        {
            if (m_fill != null)
                m_fill.Dispose();

            m_fill = new Fill(this);
            ChartTools.wxpnd(ref m_fill.m_colorUI, DefaultColors.LegendBox, ref m_fill.qqfef);
            ChartTools.wxpnd(ref m_fill.m_colorGradientUI, DefaultColors.LegendBoxGradient, ref m_fill.qqfej);
        }

        /// <summary>
        /// Replaces the shadow with a visible one offset 2 pixels right and down in the default
        /// shadow colour. Any previous shadow is disposed first.
        /// </summary>
        void _initShadow()
        {
            if (m_shadow != null)
                m_shadow.Dispose();

            m_shadow = new Shadow(this);
            ChartTools.wxpnd(ref m_shadow.m_colorUI, DefaultColors.LegendBoxShadow, ref m_shadow.qqfef);
            m_shadow.m_offset.m_iX = 2;
            m_shadow.m_offset.m_iY = 2;
            m_shadow.m_bVisible = true;
        }

        /// <summary>
        /// Virtual so subclasses can supply their own offset type. The base version disposes any
        /// previous offset and creates a zero offset owned by this box; _setOffset also calls it
        /// when null is assigned.
        /// </summary>
        protected virtual void CreateOffset()
        {
            if (m_offset != null)
                m_offset.Dispose();

            m_offset = new PointIntXY(this, 0, 0);
        }

        /// <summary>
        /// Stores f as the font and rebuilds the shared font from it with xcxgb. The old Font
        /// object is disposed unless it is the same instance as f, so a caller must not keep using
        /// a font it has just replaced. A null f still disposes the old font and passes null on.
        /// </summary>
        internal void SetFont(System.Drawing.Font f, ref System.Drawing.Font font, ref SharedFont sharedFont)
        {
            if (font != null && font != f)
                font.Dispose();

            font = f;
            sharedFont = ExtensionsClass.xcxgb(font);
        }

        /// <summary>
        /// The base box never reports a custom position; subclasses override this.
        /// </summary>
        internal virtual bool HasCustomPosition()
        {
            return false;
        }

        /// <summary>
        /// Owned children are disposed only on an explicit dispose. All references are cleared in
        /// both cases, so later null checks treat the children as gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fill != null) m_fill.Dispose();
                if (m_offset != null) m_offset.Dispose();
                if (m_shadow != null) m_shadow.Dispose();
                if (m_horizontalScrollBar != null) m_horizontalScrollBar.Dispose();
                if (m_verticalScrollBar != null) m_verticalScrollBar.Dispose();
            }

            m_offset = null;
            m_shadow = null;
            m_fill = null;

            //These are not actually disposed but simply set to null. The objects
            //m_fontSeriesTitleRef, m_fontUnitsTextRef and m_fontValueTextRef are the ones that
            //are to be disposed.
            m_sharedFontSeriesTitle = null;
            m_sharedFontUnitsText = null;
            m_sharedFontValueText = null;

            m_horizontalScrollBar = null;
            m_verticalScrollBar = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Only acts when qqfec is a ViewBase; for any other owner it does nothing. The Resize
        /// branch of vubia calls it after each size change.
        /// </summary>
        internal void RequestViewUpdate()
        {
            if (qqfec is ViewBase)
            {
                ((qqfec as ViewBase)).okttw();
            }
        }

        /// <summary>
        /// Virtual hook; the base version only passes the call to the fill's laajj.
        /// </summary>
        internal virtual void FreeDrawData()
        {
            if (m_fill != null)
                m_fill.laajj();
        }

        /// <summary>
        /// The field target keeps the event's backing delegate out of serialization, so a
        /// deserialized box starts with no subscribers.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when the state of a series title check box has changed.")]
        public virtual event CheckBoxStateChangedHandler CheckBoxStateChanged;
        
        [field: NonSerialized]
        [Description("Occurs when a user interactive device is pressed down on a series title.")]
        public virtual event SeriesTitleUserActionEventHandler SeriesTitleMouseDown;

        [field: NonSerialized]
        [Description("Occurs when a user interactive device button is released over a series title.")]
        public virtual event SeriesTitleUserActionEventHandler SeriesTitleMouseUp;

        [field: NonSerialized]
        [Description("Occurs when a user interactive device button is clicked on a series title.")]
        public virtual event SeriesTitleUserActionEventHandler SeriesTitleMouseClick;

        [field: NonSerialized]
        [Description("Occurs when a mouse button is double-clicked on a series title.")]
        public virtual event SeriesTitleUserActionEventHandler SeriesTitleMouseDoubleClick;

        /// <summary>
        /// Each text style is stored as a serialized Font plus a non-serialized shared font.
        /// SetFont and _onDeserialized rebuild the shared font from the Font, so the two stay in
        /// step.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.SharedFont m_sharedFontSeriesTitle;
        internal System.Drawing.Font m_fontSeriesTitleRef = null;

        [NonSerialized]
        internal Arction.RenderingDefinitions.SharedFont m_sharedFontValueText;
        internal System.Drawing.Font m_fontValueTextRef = null;

        [NonSerialized]
        internal Arction.RenderingDefinitions.SharedFont m_sharedFontUnitsText;
        internal System.Drawing.Font m_fontUnitsTextRef = null;

        /// <summary>
        /// Is legend box visible.
        /// </summary>
        [Description("Is legend box visible.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return this.m_bVisible;
            }
            set
            {
                // Like most setters here, this stores the value and then calls xvryd with flag
                // 16u. The Fill setter uses 96u, and the interaction and size setters further down
                // use 0u.
                this.m_bVisible = value;
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Offset from location calculated by Position property.
        /// </summary>
        [Description("Offset from location calculated by Position property.")]
        public PointIntXY Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                // _setOffset ignores the same instance, disposes a replaced offset and makes a
                // fresh zero offset for null, so Offset is not left null.
                _setOffset(value);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// LegendBox Layout.
        /// </summary>
        [Description("LegendBox Layout.")]
        [DefaultValue(LegendBoxLayout.Horizontal)]
        public LegendBoxLayout Layout
        {
            get
            {
                return m_layout;
            }
            // When auto-sizing is off, the span layouts collapse to their plain forms, and
            // assigning the layout already in use returns without calling xvryd. For example, with
            // m_layout Horizontal, assigning HorizontalRowSpan maps to Horizontal and returns. In
            // auto-size mode every assignment is stored and passed to xvryd.
            set
            {
                if (!m_bAutoSize)
                {
                    if (value == LegendBoxLayout.HorizontalRowSpan)
                        value = LegendBoxLayout.Horizontal;
                    else if (value == LegendBoxLayout.VerticalColumnSpan)
                        value = LegendBoxLayout.Vertical;

                    if (value == m_layout)
                        return;
                }

                m_layout = value;
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Show checkboxes for selecting visibility of series.
        /// </summary>
        [Description("Show checkboxes for selecting visibility of series.")]
        [DefaultValue(true)]
        public bool ShowCheckboxes
        {
            get
            {
                return m_bShowCheckboxes;
            }
            set
            {
                m_bShowCheckboxes = value;
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Checkbox color.
        /// </summary>
        [Description("Checkbox color.")]
        public Color CheckBoxColor
        {
            get
            {
                return m_colorCheckBoxUI;
            }
            // wxpnd stores the UI colour and its ColorRD pair together, so drawing and the getter
            // agree.
            set
            {
                ChartTools.wxpnd(ref m_colorCheckBoxUI, value, ref m_colorCheckBox);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Checkbox mark color.
        /// </summary>
        [Description("Checkbox mark color.")]
        [DefaultValue(typeof(Color), "Khaki")]
        public Color CheckMarkColor
        {
            get
            {
                return m_colorCheckMarkUI;
            }
            set
            {
                ChartTools.wxpnd(ref m_colorCheckMarkUI, value, ref m_colorCheckMark);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Series title font.
        /// </summary>
        [Description("Series title font.")]
        public System.Drawing.Font SeriesTitleFont
        {
            get
            {
                return m_fontSeriesTitleRef;
            }
            // Setting a new font disposes the Font object that was set before, unless it is the
            // same instance.
            set
            {
                SetFont(value, ref m_fontSeriesTitleRef, ref m_sharedFontSeriesTitle);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Series title color.
        /// </summary>
        [Description("Series title color.")]
        [DefaultValue(typeof(Color), "White")]
        public Color SeriesTitleColor
        {
            get
            {
                return m_colorSeriesTitleUI;
            }
            set
            {
                ChartTools.wxpnd(ref m_colorSeriesTitleUI, value, ref m_colorSeriesTitle);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Series value label font.
        /// </summary>
        [Description("Series value label font.")]
        public System.Drawing.Font ValueLabelFont
        {
            get
            {
                return m_fontValueTextRef;
            }
            set
            {
                SetFont(value, ref m_fontValueTextRef, ref m_sharedFontValueText);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Series value label color.
        /// </summary>
        [Description("Series value label color.")]
        [DefaultValue(typeof(Color), "White")]
        public Color ValueLabelColor
        {
            get
            {
                return m_colorSeriesValueUI;
            }
            set
            {
                ChartTools.wxpnd(ref m_colorSeriesValueUI, value, ref m_colorSeriesValue);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Units text font.
        /// </summary>
        [Description("Units text font.")]
        public System.Drawing.Font UnitsFont
        {
            get
            {
                return m_fontUnitsTextRef;
            }
            set
            {
                SetFont(value, ref m_fontUnitsTextRef, ref m_sharedFontUnitsText);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Units text color.
        /// </summary>
        [Description("Units text color.")]
        [DefaultValue(typeof(Color), "White")]
        public Color UnitsColor
        {
            get
            {
                return m_colorUnitsUI;
            }
            set
            {
                ChartTools.wxpnd(ref m_colorUnitsUI, value, ref m_colorUnits);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Use series title color.
        /// </summary>
        [Description("Use series title color.")]
        [DefaultValue(false)]
        public bool UseSeriesTitlesColors
        {
            get
            {
                return m_bUseSeriesTitlesColors;
            }
            set
            {
                m_bUseSeriesTitlesColors = value;
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Fill.
        /// </summary>
        [Description("Fill.")]
        public Fill Fill
        {
            get
            {
                return m_fill;
            }
            // _setFill returns early for the same instance, disposes the previous fill and falls
            // back to defaults for null. The call to xvryd uses 96u here rather than 16u.
            set
            {
                _setFill(value);
                xvryd(this, this, 96u, "");
            }
        }

        /// <summary>
        /// Shadow beneath the LegendBox.
        /// </summary>
        [Description("Shadow beneath the LegendBox.")]
        public Shadow Shadow
        {
            get
            {
                return m_shadow;
            }
            // _setShadow falls back to a new default shadow when null is assigned, so Shadow is
            // not left null.
            set
            {
                _setShadow(value);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Border width.
        /// </summary>
        [Description("Border width.")]
        [DefaultValue(1)]
        public int BorderWidth
        {
            get
            {
                return m_iBorderWidth;
            }
            // Negative widths are clamped to 0. A width of 0 also turns off resize-area detection,
            // because vubia only tests the edges when m_iBorderWidth > 0.
            set
            {
                if (value < 0)
                    value = 0;

                m_iBorderWidth = value;
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Border color.
        /// </summary>
        [Description("Border color.")]
        public Color BorderColor
        {
            get
            {
                return m_colorBorderUI;
            }
            set
            {
                ChartTools.wxpnd(ref m_colorBorderUI, value, ref m_colorBorder);
                xvryd(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Allow LegendBox moving from series title, which prevents sending messages from the series title clicks.
        /// </summary>
        [Description("Allow LegendBox moving from series title, which prevents sending messages from the series title clicks.")]
        [DefaultValue(true)]
        public bool MoveFromSeriesTitle
        {
            get
            {
                return m_bMoveFromSeriesTitle;
            }
            // This setter only stores the flag and does not call xvryd.
            set
            {
                m_bMoveFromSeriesTitle = value;
            }
        }

        /// <summary>
        /// Highlight series, if user interactive device is over it or title on legend box.
        /// </summary>
        [Description("Highlight series, if user interactive device is over it or title on legend box.")]
        [DefaultValue(true)]
        public bool HighlightSeriesOnTitle
        {
            get
            {
                return m_bHighlightSeriesWhenMouseOverTitle;
            }
            // Read by LegendBoxTitleStateUpdateEnabled; when false, that method returns false in
            // every interaction state.
            set
            {
                m_bHighlightSeriesWhenMouseOverTitle = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Highlighted series title color on legend box.
        /// </summary>
        [Description("Highlighted series title color on legend box.")]
        [DefaultValue(typeof(Color), "Yellow")]
        public Color HighlightSeriesTitleColor
        {
            get
            {
                return m_colorHighlightSeriesTitleUI;
            }
            set
            {
                ChartTools.wxpnd(ref m_colorHighlightSeriesTitleUI, value, ref m_colorHighlightSeriesTitle);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Show icons.
        /// </summary>
        [Description("Show icons.")]
        [DefaultValue(true)]
        public bool ShowIcons
        {
            get
            {
                return m_bShowIcons;
            }
            set
            {
                m_bShowIcons = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Allow resize by user interactive device.
        /// </summary>
        [Description("Allow resize by user interactive device.")]
        [DefaultValue(true)]
        public bool AllowResize
        {
            get
            {
                return m_bAllowMouseResize;
            }
            // vubia checks this first; when false, m_resizeArea stays None and the pointer can
            // only drag the box, not resize it.
            set
            {
                m_bAllowMouseResize = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Automatic sizing based on contents.
        /// </summary>
        [Description("Automatic sizing based on contents.")]
        [DefaultValue(true)]
        public bool AutoSize
        {
            get
            {
                return m_bAutoSize;
            }
            // m_bAutoSize is stored before the branches run. Turning auto-size off creates a fresh
            // pair of scroll bars and collapses the span layouts as the Layout setter does;
            // turning it on disposes the bars.
            set
            {
                m_bAutoSize = value;

                if (!value)
                {
                    _initScrollBars();

                    if (m_layout == LegendBoxLayout.HorizontalRowSpan)
                        m_layout = LegendBoxLayout.Horizontal;
                    else if (m_layout == LegendBoxLayout.VerticalColumnSpan)
                        m_layout = LegendBoxLayout.Vertical;
                }
                else
                {
                    _disposeScrollBars();
                }

                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Height. Applies when AutoSize is not used.
        /// </summary>
        [Description("Height. Applies when AutoSize is not used.")]
        [DefaultValue(0)]
        public int Height
        {
            get
            {
                return m_iHeight;
            }
            // Setting a height marks it as user-set. If auto-size was on, it is switched off
            // directly and scroll bars are created, without going through the AutoSize setter, so
            // m_layout is left as it is. Width below does the same.
            set
            {
                m_iHeight = value;
                m_bHeightSetByUser = true;
                if (m_bAutoSize)
                {
                    m_bAutoSize = false;
                    _initScrollBars();
                }
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Width. Applies when AutoSize is not used.
        /// </summary>
        [Description("Width. Applies when AutoSize is not used.")]
        [DefaultValue(0)]
        public int Width
        {
            get
            {
                return m_iWidth;
            }
            set
            {
                m_iWidth = value;
                m_bWidthSetByUser = true;
                if (m_bAutoSize)
                {
                    m_bAutoSize = false;
                    _initScrollBars();
                }
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// None = 0,
        /// Horizontal = 1,
        /// Vertical = 2,
        /// Both = 3
        /// </summary>
        public enum LegendBoxScrollBarVisibility
        {
            None,
            Horizontal,
            Vertical,
            Both
        }

        /// <summary>
        /// Legend box scroll bar visibility setting.
        /// </summary>
        [Description("Legend box scroll bar visibility setting.")]
        [DefaultValue(LegendBoxScrollBarVisibility.Both)]
        public LegendBoxScrollBarVisibility ScrollBarVisibility
        {
            get
            {
                return m_scrollBarVisibility;
            }
            // Only the Draw methods read this. Each one still calls idjgi on its bar before
            // checking visibility.
            set
            {
                m_scrollBarVisibility = value;
                
                xvryd(this, this, 0u, "");
            }
        }


        /// <summary>
        /// LegendBox checkbox size in DPI.
        /// </summary>
        [Description("LegendBox checkbox size in DPI.")]
        [DefaultValue(15)]
        public int CheckBoxSize
        {
            get
            {
                return m_iLegendBoxCheckBoxSizeBase;
            }
            // Negative sizes are clamped to 0. Base and effective sizes are both set, while the
            // getter returns the base value.
            set
            {
                if (value < 0)
                    m_iCheckBoxSize = m_iLegendBoxCheckBoxSizeBase = 0;
                else
                    m_iCheckBoxSize = m_iLegendBoxCheckBoxSizeBase = value;

                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Default series title font: the shared font comes from eexeb.gknja and the Font is
        /// derived from it through xcxgd with this box passed in. The units and value-text helpers
        /// below follow the same pattern with their own keys.
        /// </summary>
        void _initFont()
        {
            m_sharedFontSeriesTitle = eexeb.gknja(eexea.rdakt);
            m_fontSeriesTitleRef = ExtensionsClass.xcxgd(m_sharedFontSeriesTitle, this);
        }

        void _initFontUnits()
        {
            m_sharedFontUnitsText = eexeb.gknja(eexea.rdaku);
            m_fontUnitsTextRef = ExtensionsClass.xcxgd(m_sharedFontUnitsText, this);
        }

        void _initFontValueText()
        {
            m_sharedFontValueText = eexeb.gknja(eexea.rdakv);
            m_fontValueTextRef = ExtensionsClass.xcxgd(m_sharedFontValueText, this);
        }

        /// <summary>
        /// Keeps m_offset non-null. The same instance is ignored; otherwise the old offset is
        /// disposed, and the new one is attached through ylogk, or for null a fresh zero offset is
        /// made by CreateOffset.
        /// </summary>
        private void _setOffset(PointIntXY value)
        {
            if (m_offset == value) return;
            if (m_offset != null) m_offset.Dispose();
            m_offset = value;
            if (m_offset != null) m_offset.ylogk(this);
            else CreateOffset();
        }

        /// <summary>
        /// Same instance is ignored; otherwise the previous fill is disposed and the new one
        /// attached through ylogk. Null falls back to _initFill, so m_fill is not left null after
        /// this call.
        /// </summary>
        private void _setFill(Fill value)
        {
            if (value == m_fill) return;
            if (m_fill != null)
                m_fill.Dispose();
            m_fill = value;
            if (m_fill != null)
                m_fill.ylogk(this);
            else
                _initFill();
        }

        /// <summary>
        /// Stores the new shadow and attaches it through ylogk. Null falls back to _initShadow,
        /// which disposes nothing here because m_shadow was just set to null.
        /// </summary>
        private void _setShadow(Shadow value)
        {
            m_shadow = value;

            if (m_shadow != null)
                m_shadow.ylogk(this);
            else
                _initShadow();
        }

        /// <summary>
        /// With no resize area, the base cursor logic applies. Otherwise, in the hover, resize and
        /// selection states, the cursor follows the grip: Top and Bottom give SizeNS, Left and
        /// Right give SizeWE, TopLeft and BottomRight give SizeNWSE, and TopRight and BottomLeft
        /// give SizeNESW. Any other state shows the default cursor.
        /// </summary>
        public override void SetProperCursor()
        {
            if (m_resizeArea == ResizeArea.None)
            {
                base.SetProperCursor();
                return;
            }

            if (qqfer == InteractionState.IdleOver || qqfer == InteractionState.Resize || qqfer == InteractionState.Selecting ||
                qqfer == InteractionState.Release || qqfer == InteractionState.Selected)
            {
                switch (m_resizeArea)
                {
                    case ResizeArea.Bottom:
                        SetChartCursor(MouseCursors.SizeNS);
                        break;

                    case ResizeArea.BottomLeft:
                    case ResizeArea.TopRight:
                        SetChartCursor(MouseCursors.SizeNESW);
                        break;

                    case ResizeArea.BottomRight:
                    case ResizeArea.TopLeft:
                        SetChartCursor(MouseCursors.SizeNWSE);
                        break;

                    case ResizeArea.Left:
                    case ResizeArea.Right:
                        SetChartCursor(MouseCursors.SizeWE);
                        break;

                    case ResizeArea.Top:
                        SetChartCursor(MouseCursors.SizeNS);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        /// <summary>
        /// Reports the item's state after the toggle: series and sectors report m_bVisible, and a
        /// PieSlice reports m_bExplode. Any other type reports false. Series is the item cast to
        /// UserInteractiveObject, which is null when the cast fails. The event and arguments go to
        /// qqfed.khrld, and its return value is passed back.
        /// </summary>
        internal bool RaiseCheckBoxStateChanged()
        {
            bool isChecked = false;

            if (m_checkBoxItem is SeriesBaseXY)
                isChecked = (m_checkBoxItem as SeriesBaseXY).m_bVisible;
            else if (m_checkBoxItem is SeriesBase3D)
                isChecked = (m_checkBoxItem as SeriesBase3D).m_bVisible;
            else if (m_checkBoxItem is SeriesBasePolar)
                isChecked = (m_checkBoxItem as SeriesBasePolar).m_bVisible;
            else if (m_checkBoxItem is Sector)
                isChecked = (m_checkBoxItem as Sector).m_bVisible;
            else if (m_checkBoxItem is PieSlice)
                isChecked = (m_checkBoxItem as PieSlice).m_bExplode;

            var args = new CheckBoxStateChangedEventArgs();
            args.IsChecked = isChecked;
            args.Series = m_checkBoxItem as UserInteractiveObject;

            return qqfed.khrld(CheckBoxStateChanged, new object[] { this, args });
        }

        /// <summary>
        /// Wheel and move events never raise a title event and return false. Down, click, up and
        /// double-click map to their matching events. Any other type also returns false. The
        /// arguments carry qqfev as the raw pointer arguments and m_titleItem as the series.
        /// </summary>
        internal bool RaiseSeriesTitleUserAction(UserInteractiveDeviceEventType eventType)
        {
            if ((eventType == UserInteractiveDeviceEventType.WheelScrolled) ||
                (eventType == UserInteractiveDeviceEventType.Moved))
                return false;

            var args = new SeriesTitleUserActionEventArgs();
            args.UserEventArguments = qqfev;
            args.Series = m_titleItem as UserInteractiveObject;

            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
                return qqfed.khrld(SeriesTitleMouseDown, new object[] { this, args });

            if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
                return qqfed.khrld(SeriesTitleMouseClick, new object[] { this, args });

            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                return qqfed.khrld(SeriesTitleMouseUp, new object[] { this, args });

            if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                return qqfed.khrld(SeriesTitleMouseDoubleClick, new object[] { this, args });

            return false;
        }

        /// <summary>
        /// With useDIP, the point is converted first through ggtcf. The bounds are inclusive and
        /// widened by the sizing margin on every side. For example, a box at X = 100 and width 200
        /// with a margin of 4 accepts x from 96 to 304.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP)
                UserInteractiveObject.ggtcf(ref x, ref y);

            return x >= m_rectBox.X - OutsidePixelMarginHorizontal && x <= m_rectBox.Right + OutsidePixelMarginHorizontal && y >= m_rectBox.Y - OutsidePixelMarginVertical && y <= m_rectBox.Bottom + OutsidePixelMarginVertical;
        }

        /// <summary>
        /// Records the box's pixel location as the drag start in qqfey and qqfez, and resets qqffa
        /// and qqffb to zero.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            qqfey = (int)m_rectBox.Location.X;
            qqfez = (int)m_rectBox.Location.Y;
            qqffa = 0;
            qqffb = 0;
        }

        /// <summary>
        /// Ends with qqffk true, which makes later xvryd calls copy the offset into the stored
        /// position. value1 and value2 start as the raw pixel coordinates. In an XY view they take
        /// the axis values at the box's top-left, using qqffl and qqffm or else the first X and Y
        /// axes. In a polar view, regjv on qqffn or the first polar axis converts x and y instead.
        /// If both qqffl and qqffm are set, the axis conversion runs last and overwrites the polar
        /// result.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            double value1 = x;
            double value2 = y;

            qqffk = true;

            if (ExtensionsClass.xcxeb(qqfed, false))
            {
                AxisX xAxis = qqffl;
                AxisY yAxis = qqffm;

                if (qqfed.m_chartType == ActiveView.ViewXY)
                {
                    var currentView = qqfed.m_viewXY;

                    // A null axis list leaves the axis null, and then the conversion below is
                    // skipped and the raw coordinates are kept.
                    if (xAxis == null)
                        xAxis = currentView.m_listXAxes != null ? currentView.m_listXAxes[0] : null;

                    if (yAxis == null)
                        yAxis = currentView.m_listYAxes != null ? currentView.m_listYAxes[0] : null;
                }
                else if (qqfed.m_chartType == ActiveView.ViewPolar)
                {
                    var polarAxis = qqffn;

                    if (polarAxis == null)
                        polarAxis = qqfed.m_viewPolar.m_listAxesPolar[0];

                    polarAxis.regjv(x, y, polarAxis.qqgsh * 0.5, out value1, out value2, false);
                }

                if (xAxis != null && yAxis != null)
                {
                    // The box's pixel corner, not the pointer's x and y, is what gets converted to
                    // axis values.
                    xAxis.CoordToValue((int)m_rectBox.X, out value1, false, true);
                    yAxis.CoordToValue((int)m_rectBox.Y, out value2, true);
                }
            }

            // Store the resulting pair in qqffj and take the pixel position from the box
            // rectangle, so both describe the same top-left corner.
            qqffj = new PointDouble2D(value1, value2);

            m_iPositionX = (int)m_rectBox.X;
            m_iPositionY = (int)m_rectBox.Y;
        }

        /// <summary>
        /// Writes the rectangle the box was last rendered at into m_renderedRect, which
        /// GetRenderedRect returns.
        /// </summary>
        internal void SetRenderedRect(int xx, int yy, int w, int h)
        {
            m_renderedRect.X = xx;
            m_renderedRect.Y = yy;
            m_renderedRect.Width = w;
            m_renderedRect.Height = h;
        }

        [NonSerialized]
        internal RectangleXY m_renderedRect;
        public RectangleXY GetRenderedRect()
        {
            return this.m_renderedRect;
        }

        /// <summary>
        /// Rebuilds everything marked NonSerialized from the serialized fields. The shared fonts
        /// come from the serialized Font objects, the ColorRD colours from their UI pairs, and
        /// spacing, checkbox base size, resize state and the box rectangle return to their
        /// defaults.
        /// </summary>
        [OnDeserialized]
        void _onDeserialized(System.Runtime.Serialization.StreamingContext sc)
        {
            m_sharedFontSeriesTitle = ExtensionsClass.xcxgb(m_fontSeriesTitleRef);
            m_sharedFontUnitsText = ExtensionsClass.xcxgb(m_fontUnitsTextRef);
            m_sharedFontValueText = ExtensionsClass.xcxgb(m_fontValueTextRef);

            this.m_resizeArea = ResizeArea.None;

            this.m_iTextSpaceBetweenRows = 20;
            this.m_iTextSpaceHorizontal = 20;
            this.m_iCheckBoxMargin = 3;
            m_iLegendBoxCheckBoxSizeBase = 15;

            this.m_rectBox = new RectangleRD();

            //Colors
            this.m_colorHighlightSeriesTitle = ExtensionsClass.xcxbf(this.m_colorHighlightSeriesTitleUI);
            this.m_colorBorder = ExtensionsClass.xcxbf(this.m_colorBorderUI);
            this.m_colorCheckBox = ExtensionsClass.xcxbf(this.m_colorCheckBoxUI);
            this.m_colorCheckMark = ExtensionsClass.xcxbf(this.m_colorCheckMarkUI);
            this.m_colorSeriesTitle = ExtensionsClass.xcxbf(this.m_colorSeriesTitleUI);
            this.m_colorSeriesValue = ExtensionsClass.xcxbf(this.m_colorSeriesValueUI);
            this.m_colorUnits = ExtensionsClass.xcxbf(this.m_colorUnitsUI);
        }

        /// <summary>
        /// Does its own work only while qqfec is set. When auto-size is off, a mismatch between the
        /// fill's qqfej colour and the horizontal button symbol, or between the border colour and
        /// the horizontal bar border, triggers UpdateScrollBarColors for both bars. The base call
        /// receives this box as source, whatever source was passed in.
        /// </summary>
        internal override void xvryd(object source, object args, uint flags, string debugComment)
        {
            if (qqfec != null)
            {
                if (!m_bAutoSize)
                {
                    if (m_fill.qqfej != m_horizontalScrollBar.m_buttonOptions.m_symbol.qqfdz || m_colorBorder != m_horizontalScrollBar.m_border.qqfdz)
                    {
                        UpdateScrollBarColors();
                    }
                }

                // After a drag has set qqffk, the offset becomes the stored position on every
                // call.
                if (qqffk)
                {
                    m_iPositionX = m_offset.X;
                    m_iPositionY = m_offset.Y;
                }
            }

            base.xvryd(this, args, flags, debugComment);
        }

        /// <summary>
        /// Attaches this box and every child to their owners and reports whether anything changed.
        /// When m_fill is null, the whole _init rebuild runs and counts as a change. Otherwise each
        /// existing child's ylogk result is OR-ed in.
        /// </summary>
        internal override bool ylogk(IChartNodeInt node)
        {
            bool isChanged = base.ylogk(node);

            if (m_fill == null)
            {
                _init();
                isChanged = true;
            }
            else
            {
                isChanged |= m_fill.ylogk(this);
            }

            if (m_shadow != null) { isChanged |= m_shadow.ylogk(this); }
            if (m_offset != null) { isChanged |= m_offset.ylogk(this); }
            if (m_horizontalScrollBar != null) { isChanged |= m_horizontalScrollBar.ylogk(this); }
            if (m_verticalScrollBar != null) { isChanged |= m_verticalScrollBar.ylogk(this); }

            return isChanged;
        }

        /// <summary>
        /// Returns an empty string, so the box shows no text where its ToString is used.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Tests only the horizontal bar: a strip starting at the inner left edge, m_size.Width
        /// wide (set by DrawHorizontalScrollBar), along the bottom inside the border and
        /// m_size.Height tall. For example, with a box at (100, 50, 200, 100), border 1, width 186
        /// and height 8, the strip covers x 101..287 and y 141..149.
        /// </summary>
        internal bool IsPositionOverScrollBar(int x, int y)
        {
            if ((m_horizontalScrollBar != null) &&
                (x >= m_rectBox.X + m_iBorderWidth) &&
                (x <= m_rectBox.X + m_iBorderWidth + m_horizontalScrollBar.m_size.Width) &&
                (y >= m_rectBox.Y + m_rectBox.Height - m_iBorderWidth - m_horizontalScrollBar.m_size.Height) &&
                (y <= m_rectBox.Y + m_rectBox.Height - m_iBorderWidth))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates resize state from the pointer and then defers to the base handler. In the hover
        /// and selection states it finds the resize area; in Resize it applies pointer movement to
        /// the stored position and size; in any other state it clears the resize area. The pointer
        /// position is read from qqfed.dsvax, not from uipt.
        /// </summary>
        internal override bool vubia(UserInteractiveDeviceEventArgs uipt, UserInteractiveDeviceEventType eventType, eexej eventState, bool prepColorIfHighlighted, bool paintChart, bool useCustomisableInteractivity)
        {
            bool repaint = false;

            if (qqfer == InteractionState.IdleOver || qqfer == InteractionState.Selecting || qqfer == InteractionState.Release || qqfer == InteractionState.Selected)
            {
                ResizeArea e = ResizeArea.None;

                if (m_bAllowMouseResize)
                {
                    // A border width of 0 skips detection entirely, so m_resizeArea becomes None.
                    if (m_iBorderWidth > 0)
                    {
                        int positionX = 0;
                        int positionY = 0;

                        if (qqfed != null)
                        {
                            Double2 pos = this.qqfed.dsvax;
                            positionX = (int)pos.X;
                            positionY = (int)pos.Y;
                        }

                        // The bars' current rectangles widen the bottom-right grip by the scroll
                        // bar thickness. With no bars, the grip is just the border.
                        int scrollBarHeight = (int)(m_horizontalScrollBar != null ? m_horizontalScrollBar.qqfgg.Height : 0);
                        int scrollBarWidth = (int)(m_verticalScrollBar != null ? m_verticalScrollBar.qqfgg.Width : 0);

                        //check if bottom right
                        if (m_rectBox.Right - scrollBarWidth - m_iBorderWidth <= positionX && positionX <= m_rectBox.Right + OutsidePixelMarginHorizontal &&
                            m_rectBox.Bottom - scrollBarHeight - m_iBorderWidth <= positionY && positionY <= m_rectBox.Bottom + OutsidePixelMarginVertical)
                        {
                            e = ResizeArea.BottomRight;
                        }
                        //check if left
                        else if (m_rectBox.X - OutsidePixelMarginHorizontal <= positionX && positionX <= m_rectBox.X + m_iBorderWidth)
                        {
                            e = ResizeArea.Left;
                        }
                        //check if right
                        else if (m_rectBox.Right - m_iBorderWidth <= positionX && positionX <= m_rectBox.Right + OutsidePixelMarginHorizontal)
                        {
                            e = ResizeArea.Right;
                        }

                        //check if top or bottom
                        if (e != ResizeArea.BottomRight)
                        {
                            //top
                            if (m_rectBox.Y - OutsidePixelMarginVertical <= positionY && positionY <= m_rectBox.Y + m_iBorderWidth)
                            {
                                if (e == ResizeArea.Left)
                                    e = ResizeArea.TopLeft;
                                else if (e == ResizeArea.Right)
                                    e = ResizeArea.TopRight;
                                else
                                    e = ResizeArea.Top;
                            }
                            //bottom
                            else if (m_rectBox.Bottom - m_iBorderWidth <= positionY && positionY <= m_rectBox.Bottom + OutsidePixelMarginVertical)
                            {
                                if (e == ResizeArea.Left)
                                    e = ResizeArea.BottomLeft;
                                else if (e == ResizeArea.Right)
                                    e = ResizeArea.BottomRight;
                                else
                                    e = ResizeArea.Bottom;
                            }
                        }

                        // Remember where the grip was found, so the first Resize step measures
                        // movement from this point.
                        if (e != ResizeArea.None)
                        {
                            m_iResizeLastX = positionX;
                            m_iResizeLastY = positionY;
                        }
                    }
                }

                m_resizeArea = e;
            }
            else if (qqfer == InteractionState.Resize)
            {
                Double2 pos = this.qqfed.dsvax;
                int newX = ((int)pos.X);
                int newY = ((int)pos.Y);
                int xChange = newX - m_iResizeLastX;
                int yChange = newY - m_iResizeLastY;

                // Each edge changes the size by the pointer delta, and left and top edges also
                // move the position so the opposite edge stays put. For example, a Left resize
                // where the pointer goes from 100 to 90 gives xChange = -10, so X decreases by 10
                // and width grows by 10.
                if (m_resizeArea == ResizeArea.Left)
                {
                    m_iPositionX += xChange;
                    m_iWidth -= xChange;
                }
                else if (m_resizeArea == ResizeArea.Right)
                {
                    m_iWidth += xChange;
                }
                else if (m_resizeArea == ResizeArea.Top)
                {
                    m_iHeight -= yChange;
                    m_iPositionY += yChange;
                }
                else if (m_resizeArea == ResizeArea.Bottom)
                {
                    m_iHeight += yChange;
                }
                else if (m_resizeArea == ResizeArea.TopLeft)
                {
                    m_iHeight -= yChange;
                    m_iPositionX += xChange;
                    m_iPositionY += yChange;
                    m_iWidth -= xChange;
                }
                else if (m_resizeArea == ResizeArea.TopRight)
                {
                    m_iHeight -= yChange;
                    m_iPositionY += yChange;
                    m_iWidth += xChange;
                }
                else if (m_resizeArea == ResizeArea.BottomLeft)
                {
                    m_iHeight += yChange;
                    m_iPositionX += xChange;
                    m_iWidth -= xChange;
                }
                else if (m_resizeArea == ResizeArea.BottomRight)
                {
                    m_iHeight += yChange;
                    m_iWidth += xChange;
                }

                // Move the reference point to the new position so the next step applies only the
                // new movement, then repaint and ask the view to update.
                m_iResizeLastX = newX;
                m_iResizeLastY = newY;
                repaint = true;
                RequestViewUpdate();
            }
            else
            {
                // Dragging also requests a scroll bar refresh. Leaving any of the handled states
                // clears the resize area.
                if (qqfer == InteractionState.Drag)
                {
                    repaint = true;
                }

                m_resizeArea = ResizeArea.None;
            }

            // When repaint is set, both existing bars run idjgi after the box has moved or
            // resized.
            if (m_horizontalScrollBar != null)
            {
                // Horizontally update the size and location of legend box scrollers if they are visible.
                if (repaint)
                {
                    m_horizontalScrollBar.idjgi();
                }
            }

            if (m_verticalScrollBar != null)
            {
                // Vertically update the size and location of legend box scrollers if they are visible.
                if (repaint)
                {
                    m_verticalScrollBar.idjgi();
                }
            }

            // The caller's useCustomisableInteractivity is replaced by whether a resize area is
            // active.
            return base.vubia(uipt, eventType, eventState, prepColorIfHighlighted, paintChart, (m_resizeArea != ResizeArea.None));
        }

        /// <summary>
        /// Title highlighting is enabled only when HighlightSeriesOnTitle is set and the box is in
        /// the IdleOver or Selected state.
        /// </summary>
        protected internal virtual bool LegendBoxTitleStateUpdateEnabled()
        {
            return m_bHighlightSeriesWhenMouseOverTitle == true && (qqfer == InteractionState.IdleOver || qqfer == InteractionState.Selected);
        }

        internal void DrawHorizontalScrollBar(IRenderingEngine re)
        {
            if (m_horizontalScrollBar == null)
                return;

            // idjgi runs even when visibility then hides the bar.
            m_horizontalScrollBar.idjgi();

            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None ||
                m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical)
                return;

            HorizontalScrollBar b = m_horizontalScrollBar;

            // The bar starts inside both the legend border and its own border. With box X = 100,
            // border 1 and bar border 1, buttonX = 102. sbarY puts the bar's bottom the same
            // distance above the box bottom.
            int buttonX = (int)(m_rectBox.X + m_iBorderWidth + (int)m_horizontalScrollBar.m_border.m_dWidth);
            int buttonY;
            int buttonHeight = (int)(m_horizontalScrollBar.m_size.m_dHeight);
            int sbarY = (int)(m_rectBox.Y + m_rectBox.Height - m_iBorderWidth - buttonHeight - (int)m_horizontalScrollBar.m_border.m_dWidth);
            int sbarWidth;
            // A horizontal-only bar spans the full inner width. With both bars, it also leaves the
            // corner square of the bar's thickness and two more border widths. For example, box
            // width 200 with border 1, bar border 1 and thickness 8 gives 196 alone, or 200 - 2 -
            // 8 - 4 = 186 with both bars.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal)
            {
                sbarWidth = (int)(m_rectBox.Width - m_iBorderWidth * 2 - (int)m_horizontalScrollBar.m_border.m_dWidth * 2);
            }
            else
            {
                sbarWidth = (int)(m_rectBox.Width - m_iBorderWidth * 2 - m_horizontalScrollBar.m_size.Height - (int)m_horizontalScrollBar.m_border.m_dWidth * 4);
            }

            // Obviously scroll thumb is drawn and a scroll button required.
            bool drawScrollThumb = true;

            int thumbX = 0;
            int thumbY = 0;
            int thumbWidth = 0;
            int thumbActualLength;
            int thumbHeight = 0;

            // Calculate BAR backGROUND button size and position relating to theoretical location based on a BAR.
            int buttonWidth = (int)b.m_buttonOptions.m_dWidth;
            int buttonActualHeight = (int)b.m_buttonOptions.m_dHeight;

            // Fixed-size buttons are centred across the bar. Auto-sized buttons become squares of
            // the bar's thickness aligned with its top.
            buttonY = sbarY + ((buttonHeight - buttonActualHeight) / 2);

            if (b.m_buttonOptions.m_bAutoSize)
            {
                buttonWidth = buttonHeight;
                buttonActualHeight = buttonWidth;

                buttonY = sbarY;
            }

            // The shape size is the button size minus its border on both sides. _initScrollBars
            // sets that border to 0, so the shape fills the button.
            b.m_buttonOptions.m_buttonShape.m_dWidth = buttonWidth - 2 * b.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            b.m_buttonOptions.m_buttonShape.m_dHeight = buttonActualHeight - 2 * b.m_buttonOptions.m_buttonShape.m_dBorderWidth;

            // Calculate actual SCROLL THUMB's size and position based on actual maximum length of SCROLL BAR.
            // The length of track bar for scrolling thumb is the actual BAR minus two button lengths.
            int sbarTrackWidth = sbarWidth - (buttonWidth * 2);

            // No thumb when one page covers more than the whole range, including the initial state
            // set up by _initScrollBars.
            if (b.m_dLargeChange > b.m_dMaximum - b.m_dMinimum)
            {
                drawScrollThumb = false;
            }
            else
            {
                // thumb size in pixels
                thumbActualLength = (int)(((double)sbarTrackWidth * b.m_dLargeChange) / (b.m_dMaximum - b.m_dMinimum) + 0.5);

                // The thumb takes LargeChange / (Maximum - Minimum) of the track, rounded. For
                // example, a 170-pixel track with LargeChange 10 and range 100 gives 17. A result
                // below 1 becomes 1, and the drawn width has a floor of 10 pixels.
                if (thumbActualLength < 1) { thumbActualLength = 1; }

                thumbWidth = thumbActualLength;

                if (thumbWidth < 10) { thumbWidth = 10; }

                int trackTopLeftBorderWidth = (int)b.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
                // Thumb offset is proportional to the value within the range and is clamped so the
                // thumb ends before the far button. With the numbers above, value 50 gives 85,
                // well under the limit of 170 - 17 = 153.
                int pixelsThumbCurrPosition = (int)(((b.m_dValue - b.m_dMinimum) * sbarTrackWidth) /
                                                    (b.m_dMaximum - b.m_dMinimum));

                if (pixelsThumbCurrPosition > sbarTrackWidth - thumbWidth)
                    pixelsThumbCurrPosition = sbarTrackWidth - thumbWidth;

                thumbX = (buttonX + buttonWidth) + pixelsThumbCurrPosition;

                thumbHeight = (int)b.m_scrollThumbOptions.m_dHeight;

                if (b.m_scrollThumbOptions.m_bAutoSize)
                {
                    thumbHeight = buttonHeight;
                }

                b.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbWidth - 2 * trackTopLeftBorderWidth;
                b.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbHeight - 2 * trackTopLeftBorderWidth;

                thumbY = sbarY + ((buttonHeight - thumbHeight) / 2);
            }

            // Now AFTER the drawn SCROLL TRACK's size and position are calculated we
            // update the actual BAR component's size and position.
            b.qqfgg = new RectangleRD(buttonX, sbarY, sbarWidth, buttonHeight);

            // Draw actual button background with arior.
            if (b.qqfga == null || b.qqfgb == null)
            {
                // Button draw data is rebuilt only when one of the pair is missing; otherwise the
                // cached data from an earlier call is reused unchanged. The two shape colours are
                // swapped for the first button when qqffz is hwlio and qqffy is dabtt, and
                // restored right after building.
                ColorRD tmpClr1 = b.m_buttonOptions.m_buttonShape.qqfdz;
                ColorRD tmpClr2 = b.m_buttonOptions.m_buttonShape.qqfea;

                if (b.qqffz == ScrollBarBase.rutsv.hwlio &&
                    b.qqffy == ScrollBarBase.rutsu.dabtt)
                {
                    b.m_buttonOptions.m_buttonShape.qqfdz = tmpClr2;
                    b.m_buttonOptions.m_buttonShape.qqfea = tmpClr1;
                }

                // The first button is centred at the bar's left end.
                re.MakeShapeListDrawData(ref b.qqfga, new[] { new PointFloat(buttonX + buttonWidth / 2f, buttonY + buttonActualHeight / 2f) }, ExtensionsClass.xcxfr(b.m_buttonOptions.m_buttonShape), false, false, null);

                b.m_buttonOptions.m_buttonShape.qqfdz = tmpClr1;
                b.m_buttonOptions.m_buttonShape.qqfea = tmpClr2;

                // The second button gets the same temporary swap when qqffz is hwlip and qqffy is
                // dabtu. It is centred at the right end, half a button in from buttonX +
                // sbarWidth.
                if (b.qqffz == ScrollBarBase.rutsv.hwlip &&
                    b.qqffy == ScrollBarBase.rutsu.dabtu)
                {
                    b.m_buttonOptions.m_buttonShape.qqfdz = tmpClr2;
                    b.m_buttonOptions.m_buttonShape.qqfea = tmpClr1;
                }

                re.MakeShapeListDrawData(ref b.qqfgb, new[] { new PointFloat((float)buttonX + (float)sbarWidth - buttonWidth / 2f, buttonY + buttonActualHeight / 2f) }, ExtensionsClass.xcxfr(b.m_buttonOptions.m_buttonShape), false, false, null);

                b.m_buttonOptions.m_buttonShape.qqfdz = tmpClr1;
                b.m_buttonOptions.m_buttonShape.qqfea = tmpClr2;
            }

            // Draw actual button symbol on button background, without a problem with a arior on left button.
            if (b.qqfgc == null || b.qqfgd == null)
            {
                // One symbol definition serves both buttons. It is turned 180 degrees for the
                // first one and the angle is restored before the second is built, so the two point
                // opposite ways.
                float xangle = (float)b.m_buttonOptions.m_symbol.m_dAngle;
                b.m_buttonOptions.m_symbol.m_dAngle += 180;

                var dx1 = 0;
                var dy1 = 0;

                // The first symbol moves 1 pixel right and down when qqffz is hwlio; the second
                // does the same for hwlip.
                if (b.qqffz == ScrollBarBase.rutsv.hwlio)
                {
                    dx1 = 1;
                    dy1 = 1;
                }

                // Draw symbol texture
                if (b.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    // A bitmap symbol needs a live texture. It is created from qqfdy with the
                    // symbol's alpha level when the stored id is negative or the engine reports it
                    // disposed.
                    if (b.m_buttonOptions.m_symbol.qqfdx < 0 ||
                        re.IsTextureDisposed(b.m_buttonOptions.m_symbol.qqfdx))
                    {
                        b.m_buttonOptions.m_symbol.qqfdx = re.CreateTexture(
                            b.m_buttonOptions.m_symbol.qqfdy, b.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                    }
                }

                re.MakeShapeListDrawData(ref b.qqfgc, new[] { new PointFloat(buttonX + buttonWidth / 2f + dx1, buttonY + buttonActualHeight / 2f + dy1) }, ExtensionsClass.xcxfr(b.m_buttonOptions.m_symbol), false, false, null);

                // Do not need this symbol anymore.
                b.m_buttonOptions.m_symbol.m_dAngle = xangle;

                dx1 = 0;
                dy1 = 0;

                if (b.qqffz == ScrollBarBase.rutsv.hwlip)
                {
                    dx1 = 1;
                    dy1 = 1;
                }

                re.MakeShapeListDrawData(ref b.qqfgd, new[] { new PointFloat((float)buttonX + (float)sbarWidth - buttonWidth / 2f + dx1, buttonY + buttonActualHeight / 2f + dy1) }, ExtensionsClass.xcxfr(b.m_buttonOptions.m_symbol), false, false, null);
            }

            // Draws scroll thumb, if visible -- last drawing of the scroll bar.
            // if thumb data exists, it is important to notice that actual drawn thumb data may be recreated.
            if (b.qqfge == null)
            {
                ColorRD tmpClr1 = b.m_scrollThumbOptions.m_buttonShape.qqfdz;
                ColorRD tmpClr2 = b.m_scrollThumbOptions.m_buttonShape.qqfea;

                // The thumb's two colours are swapped while qqffz is hwliq, or while the bar is
                // Selecting with qqffy dabtv, and restored after building. Like the buttons, the
                // thumb is rebuilt only when its draw data is null.
                var hover = b.qqffz == ScrollBarBase.rutsv.hwliq ||
                            (b.qqfer == InteractionState.Selecting && b.qqffy == ScrollBarBase.rutsu.dabtv);

                if (hover)
                {
                    b.m_scrollThumbOptions.m_buttonShape.qqfdz = tmpClr2;
                    b.m_scrollThumbOptions.m_buttonShape.qqfea = tmpClr1;
                }

                // Integer division here, so for odd sizes the centre point is rounded down.
                re.MakeShapeListDrawData(ref b.qqfge, new[] { new PointFloat(thumbX + thumbWidth / 2, thumbY + thumbHeight / 2) }, ExtensionsClass.xcxfr(b.m_scrollThumbOptions.m_buttonShape), false, false, null);

                if (hover)
                {
                    b.m_scrollThumbOptions.m_buttonShape.qqfdz = tmpClr1;
                    b.m_scrollThumbOptions.m_buttonShape.qqfea = tmpClr2;
                }
            }

            // Start by drawing background.
            var minMax = new PointFloat(0.5f, 0.5f);
            // The track background and border are drawn first through qqfed.khrvm over the full
            // bar rectangle, so the buttons and thumb paint on top.
            RectangleRD layout = new RectangleRD(buttonX, sbarY, sbarWidth, buttonHeight);
            qqfed.khrvm(layout, minMax, b.m_backgroundFill, false, RectangleRD.Empty, 0.0, b.m_border.m_style, (float)b.m_border.m_dWidth, b.m_border.qqfdz, b.m_border.qqfea, false);

            // Draw actual buttons.
            var isOvalStyle = false;

            // Oval button backgrounds are anti-aliased; otherwise anti-aliasing is turned on only
            // for the symbols. Either way the symbols are smoothed, and anti-aliasing is off again
            // before the thumb.
            if (b.m_buttonOptions.m_style == ScrollButtonStyle.Oval) isOvalStyle = true;

            if (isOvalStyle)
                re.EnableAntiAlias(true);

            re.DrawWithDrawData(b.qqfga);
            re.DrawWithDrawData(b.qqfgb);

            if (!isOvalStyle)
                re.EnableAntiAlias(true);

            re.DrawWithDrawData(b.qqfgc);
            re.DrawWithDrawData(b.qqfgd);

            re.EnableAntiAlias(false);

            // Draw scrolling thumb.
            if (drawScrollThumb)
            {
                // The thumb is smoothed only for the oval style, and anti-aliasing is switched off
                // again afterwards.
                if (b.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval) re.EnableAntiAlias(true);
                re.DrawWithDrawData(b.qqfge);
                if (b.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval) re.EnableAntiAlias(false);
            }

            // The computed length is written back to the bar's size, where IsPositionOverScrollBar
            // reads it as the hit width.
            m_horizontalScrollBar.m_size.Width = sbarWidth;
        }

        internal void DrawVerticalScrollBar(IRenderingEngine re)
        {
            if (m_verticalScrollBar == null)
                return;

            // idjgi runs even when visibility then hides the bar.
            m_verticalScrollBar.idjgi();

            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None ||
                m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal)
                return;

            // The vertical bar sits against the inner right edge, inside the legend border and its
            // own border, starting below the top border.
            int buttonX = (int)(m_rectBox.X + m_rectBox.Width - m_iBorderWidth - m_verticalScrollBar.m_size.m_dWidth - m_verticalScrollBar.m_border.m_dWidth);
            int buttonY = (int)(m_rectBox.Y + m_iBorderWidth + m_verticalScrollBar.m_border.m_dWidth);
            int buttonWidth = (int)m_verticalScrollBar.m_size.m_dWidth;
            int sbarHeight;
            // A vertical-only bar spans the full inner height. With both bars, it also leaves room
            // for the corner, using this bar's own thickness and four border widths, matching the
            // horizontal bar's width calculation.
            if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical)
            {
                sbarHeight = (int)(m_rectBox.Height - m_iBorderWidth * 2 - m_verticalScrollBar.m_border.m_dWidth * 2);
            }
            else
            {
                sbarHeight = (int)(m_rectBox.Height - m_iBorderWidth * 2 - m_verticalScrollBar.m_size.Width - m_verticalScrollBar.m_border.m_dWidth * 4);
            }

            // Obviously scroll thumb is drawn and a scroll button required.
            bool drawScrollThumb = true;

            int thumbX = 0;
            int thumbY = 0;
            int thumbLength = 0;
            int thumbHeight = 0;

            // Calculate BAR backGROUND button size and position relating to theoretical location based on a BAR.
            int buttonHeight = (int)m_verticalScrollBar.m_buttonOptions.m_dWidth;
            // Along the bar each button is m_dHeight long. sbuttonX, despite its name, is the y
            // coordinate where the bottom button starts, so the bottom button ends where the bar
            // ends.
            int buttonActualWidth = (int)m_verticalScrollBar.m_buttonOptions.m_dHeight;
            int sbuttonX = buttonY + sbarHeight - buttonActualWidth;

            int buttonY2 = buttonY;

            // Auto-sized buttons become squares of the bar's thickness, and the bottom button's y
            // is recomputed for the new length.
            if (m_verticalScrollBar.m_buttonOptions.m_bAutoSize)
            {
                buttonHeight = buttonWidth;
                buttonActualWidth = buttonHeight;

                sbuttonX = buttonY + sbarHeight - buttonActualWidth;
                buttonY2 = buttonY;
            }

            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonHeight - 2 * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonActualWidth - 2 * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;

            // Calculate actual SCROLL THUMB's size and position based on actual maximum length of SCROLL BAR.
            // The length of track bar for scrolling thumb is the actual BAR minus two button lengths.

            int sbarTrackHeight;

            // No thumb when one page covers more than the whole range; the track height is only
            // computed when a thumb is drawn.
            if (m_verticalScrollBar.m_dLargeChange > m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum)
            {
                drawScrollThumb = false;
            }
            else
            {
                sbarTrackHeight = sbarHeight - (buttonActualWidth * 2);

                // thumb size in pixels
                int thumbActualHeight = (int)((m_verticalScrollBar.m_dLargeChange * sbarTrackHeight) / (m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum) + 0.5);

                // A result below 1 becomes 1, and the drawn height has a floor of 10 pixels. For
                // example, a 6-pixel computed length is drawn 10 pixels tall.
                if (thumbActualHeight < 1) { thumbActualHeight = 1; }

                if (thumbActualHeight < 10) { thumbHeight = 10; }
                else { thumbHeight = thumbActualHeight; }

                int trackLeftTopBorderWidth = (int)m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
                // Offset along the track is proportional to the value and clamped so the thumb
                // stops above the bottom button. thumbY then adds the top button's length.
                int pixelsThumbCurrPosition = (int)(((m_verticalScrollBar.m_dValue - m_verticalScrollBar.m_dMinimum) * sbarTrackHeight) /
                                                    (m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum));

                if (pixelsThumbCurrPosition > sbarTrackHeight - thumbHeight)
                    pixelsThumbCurrPosition = sbarTrackHeight - thumbHeight;

                thumbY = buttonY + pixelsThumbCurrPosition + buttonActualWidth;

                // Thumb thickness fills the bar when auto-sized, or else uses the 6-pixel
                // m_dHeight from _initScrollBars. Either way it is placed from the bar's left
                // edge.
                if (m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize)
                {
                    thumbLength = buttonWidth;
                }
                else
                {
                    thumbLength = (int)m_verticalScrollBar.m_scrollThumbOptions.m_dHeight;
                }

                int thumbActualLength = (thumbLength - 2 * trackLeftTopBorderWidth);

                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbActualLength;
                m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbHeight - 2 * trackLeftTopBorderWidth;

                thumbX = buttonX;
            }

            // Now AFTER the drawn SCROLL TRACK's size and position are calculated we
            // update the actual BAR component's size and position.
            m_verticalScrollBar.qqfgg = new RectangleRD(buttonX, buttonY, buttonWidth, sbarHeight);

            // Draw border around the bar
            if (m_verticalScrollBar.qqffx && m_verticalScrollBar.qqfgf == null)
            {
                // The outline rectangle grows by half the line width so the stroke sits outside
                // the bar. With an Outer border it also grows by the border width. It is built
                // only when qqffx is set and no outline draw data exists yet.
                float extra = (float)(m_verticalScrollBar.m_lineStyle.m_dWidth / 2);
                float extra2 = 0;
                if (m_verticalScrollBar.m_border.m_style == BorderType.Outer)
                {
                    extra += (float)m_verticalScrollBar.m_border.m_dWidth;
                    extra2 = (float)m_verticalScrollBar.m_border.m_dWidth;
                }

                // Release any old outline draw data before replacing it.
                DrawData.Dispose(m_verticalScrollBar.qqfgf);
                m_verticalScrollBar.qqfgf = re.MakeBorderRectDrawData(new RectangleRD(buttonX - extra, buttonY - extra, (float)(buttonWidth + 2 * extra2 + m_verticalScrollBar.m_lineStyle.m_dWidth), (float)(sbarHeight + 2 * extra2 + m_verticalScrollBar.m_lineStyle.m_dWidth)), true, (float)m_verticalScrollBar.m_lineStyle.m_dWidth, m_verticalScrollBar.m_lineStyle.m_enumPattern, m_verticalScrollBar.m_lineStyle.m_iPatternScale, m_verticalScrollBar.m_lineStyle.m_enumAntiAliasing, m_verticalScrollBar.m_lineStyle.qqfef.ToArgb(), m_verticalScrollBar.m_lineStyle.qqfeq);
            }

            // Draw actual button background with arior.
            if (m_verticalScrollBar.qqfga == null)
            {
                // Same colour swap and rebuild-when-missing rule as the horizontal bar. The top
                // button is centred at buttonY2 and the bottom one at sbuttonX.
                ColorRD hue1 = m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfdz;
                ColorRD hue2 = m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfea;

                if (m_verticalScrollBar.qqffz == ScrollBarBase.rutsv.hwlio &&
                    m_verticalScrollBar.qqffy == ScrollBarBase.rutsu.dabtt)
                {
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfdz = hue2;
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfea = hue1;
                }

                re.MakeShapeListDrawData(ref m_verticalScrollBar.qqfga, new[] { new PointFloat(buttonX + buttonWidth * 0.5f, buttonY2 + buttonHeight * 0.5f) }, ExtensionsClass.xcxfr(m_verticalScrollBar.m_buttonOptions.m_buttonShape), false, false, null);

                m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfdz = hue1;
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfea = hue2;

                if (m_verticalScrollBar.qqffz == ScrollBarBase.rutsv.hwlip &&
                    m_verticalScrollBar.qqffy == ScrollBarBase.rutsu.dabtu)
                {
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfdz = hue2;
                    m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfea = hue1;
                }

                re.MakeShapeListDrawData(ref m_verticalScrollBar.qqfgb, new[] { new PointFloat(buttonX + buttonWidth * 0.5f, sbuttonX + buttonHeight * 0.5f) }, ExtensionsClass.xcxfr(m_verticalScrollBar.m_buttonOptions.m_buttonShape), false, false, null);

                m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfdz = hue1;
                m_verticalScrollBar.m_buttonOptions.m_buttonShape.qqfea = hue2;
            }

            // Draw actual button symbol on button background, without a problem with a arior on left/top button.
            if (m_verticalScrollBar.qqfgc == null)
            {
                // The symbol is turned 180 degrees for the top button and restored before the
                // bottom button is built. Each symbol moves 1 pixel for its pressed-state check,
                // as in the horizontal bar.
                float xangle = (float)m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle;
                m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;

                var dx1 = 0;
                var dy1 = 0;

                if (m_verticalScrollBar.qqffz == ScrollBarBase.rutsv.hwlio)
                {
                    dx1 = 1;
                    dy1 = 1;
                }

                // Draw symbol texture
                if (m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    // A bitmap symbol gets a texture when the stored id is negative or the engine
                    // reports it disposed.
                    if (m_verticalScrollBar.m_buttonOptions.m_symbol.qqfdx < 0 ||
                        re.IsTextureDisposed(m_verticalScrollBar.m_buttonOptions.m_symbol.qqfdx))
                    {
                        m_verticalScrollBar.m_buttonOptions.m_symbol.qqfdx = re.CreateTexture(
                            m_verticalScrollBar.m_buttonOptions.m_symbol.qqfdy, m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                    }
                }

                re.MakeShapeListDrawData(ref m_verticalScrollBar.qqfgc, new[] { new PointFloat(buttonX + buttonWidth * 0.5f + dx1, buttonY2 + buttonHeight * 0.5f + dy1) }, ExtensionsClass.xcxfr(m_verticalScrollBar.m_buttonOptions.m_symbol), false, false, null);

                // Do not need this symbol anymore.
                m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle = xangle;

                dx1 = 0;
                dy1 = 0;

                if (m_verticalScrollBar.qqffz == ScrollBarBase.rutsv.hwlip)
                {
                    dx1 = 1;
                    dy1 = 1;
                }

                re.MakeShapeListDrawData(ref m_verticalScrollBar.qqfgd, new[] { new PointFloat(buttonX + buttonWidth * 0.5f + dx1, sbuttonX + buttonHeight * 0.5f + dy1) }, ExtensionsClass.xcxfr(m_verticalScrollBar.m_buttonOptions.m_symbol), false, false, null);
            }

            // Draws scroll thumb, if visible -- last drawing of the scroll bar.
            // If thumb data exists, it is important to notice that actual drawn thumb data must be recreated.
            if (m_verticalScrollBar.qqfge == null)
            {
                ColorRD tmpClr1 = m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz;
                ColorRD tmpClr2 = m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.qqfea;

                // The thumb's colours are swapped in the same hover conditions as the horizontal
                // thumb and restored after building.
                var hover = m_verticalScrollBar.qqffz == ScrollBarBase.rutsv.hwliq ||
                            (m_verticalScrollBar.qqfer == InteractionState.Selecting && m_verticalScrollBar.qqffy == ScrollBarBase.rutsu.dabtv);

                if (hover)
                {
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz = tmpClr2;
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.qqfea = tmpClr1;
                }

                re.MakeShapeListDrawData(ref m_verticalScrollBar.qqfge, new[] { new PointFloat(thumbX + thumbLength * 0.5f, thumbY + thumbHeight * 0.5f) }, ExtensionsClass.xcxfr(m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape), false, false, null);

                if (hover)
                {
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.qqfdz = tmpClr1;
                    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.qqfea = tmpClr2;
                }
            }

            // The optional outline is drawn before the background, so the track paints over its
            // inner part.
            if (m_verticalScrollBar.qqffx)
                re.DrawWithDrawData(m_verticalScrollBar.qqfgf);

            // Start by drawing background.
            var minMax = new PointFloat(0.5f, 0.5f);
            // Background and border first, then buttons, symbols and thumb, with the same
            // anti-aliasing order as the horizontal bar.
            RectangleRD layout = new RectangleRD(buttonX, buttonY, buttonWidth, sbarHeight);
            qqfed.khrvm(layout, minMax, m_verticalScrollBar.m_backgroundFill, false, RectangleRD.Empty, 0.0, m_verticalScrollBar.m_border.m_style, (float)m_verticalScrollBar.m_border.m_dWidth, m_verticalScrollBar.m_border.qqfdz, m_verticalScrollBar.m_border.qqfea, false);

            // Draw actual buttons.
            var isOvalStyle = false;

            if (m_verticalScrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval) isOvalStyle = true;

            if (isOvalStyle)
                re.EnableAntiAlias(true);

            re.DrawWithDrawData(m_verticalScrollBar.qqfga);
            re.DrawWithDrawData(m_verticalScrollBar.qqfgb);

            if (!isOvalStyle)
                re.EnableAntiAlias(true);

            re.DrawWithDrawData(m_verticalScrollBar.qqfgc);
            re.DrawWithDrawData(m_verticalScrollBar.qqfgd);

            re.EnableAntiAlias(false);

            // Draw scrolling thumb.
            if (drawScrollThumb)
            {
                if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval) re.EnableAntiAlias(true);
                re.DrawWithDrawData(m_verticalScrollBar.qqfge);
                if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval) re.EnableAntiAlias(false);
            }

            // The computed length is written back to the bar's size.
            m_verticalScrollBar.m_size.Height = sbarHeight;
        }

        /// <summary>
        /// The base version only stores the position; subclasses override it.
        /// </summary>
        internal virtual void SetPosition(LegendBoxPosition position)
        {
            m_position = position;
        }

        /// <summary>
        /// Returns the colour blended toward black by CalculateGradient with parameter 50 when any
        /// channel is at full 255, and toward white otherwise. For example, (255, 0, 0) goes toward
        /// black and (200, 200, 200) toward white.
        /// </summary>
        internal static ColorRD GetContrastColor(ColorRD rgb)
        {
            byte R = rgb.R;
            int G = rgb.G;
            int B = rgb.B;

            if (R == 255 || G == 255 || B == 255)
                return rgb.CalculateGradient(ColorRD.Black, 50);
            else
                return rgb.CalculateGradient(ColorRD.White, 50);
        }
    }
}
