/*
 * Holds the settings of a 3D legend box: the categorization mode, the category title font and
 * color, and the surface scale settings. It also raises events when the pointer moves onto or off
 * a series title. Each setting is a dependency property. Its changed callback copies the new value
 * into an internal field, returns early when that field already holds the value, and otherwise
 * calls Update. The constructor fills the fields with style defaults before pushing them back with
 * SetCurrentValue, so those callbacks return at once. Fields marked NonSerialized are rebuilt in
 * OnDeserialized.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// LegendBox.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Legend box shows the series names and draw styles in a box.")]
    public class LegendBox3D : LegendBox3DBase
    {

        #region Fields

        /// <summary>
        /// Rendering-side form of m_colorCategoryUI. ULegendBox3DCategoryColor and OnDeserialized
        /// keep the two in step.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorCategory = DefaultColors.LegendBoxCategory.ToColorRD();
        /// <summary>
        /// These text fields are not serialized and are reset to empty after deserialization.
        /// </summary>
        [NonSerialized]
        internal string m_strText1 = string.Empty;
        [NonSerialized]
        internal string m_strText2 = string.Empty;
        [NonSerialized]
        internal string m_strText3 = string.Empty;
        [NonSerialized]
        internal string m_strText4 = string.Empty;
        [NonSerialized]
        internal string m_strText5 = string.Empty;
        /// <summary>
        /// Mirrors the Categorization property. Any value other than the enum's zero value makes
        /// IsUpdatingOnlyWithCategorization return true.
        /// </summary>
        internal LegendBox3DCategorization m_enumCategorization;
        /// <summary>
        /// Serialized color that OnDeserialized uses to rebuild m_colorCategory.
        /// </summary>
        internal Color m_colorCategoryUI;
        /// <summary>
        /// Surface scale settings owned by this box. They are disposed in Dispose, and a null value
        /// is replaced by a fresh default.
        /// </summary>
        internal LegendBoxSurfaces m_legendBoxSurfaceScale;
        /// <summary>
        /// Backing delegate for the custom event accessors. It is not serialized, so subscribed
        /// handlers are not saved with the object.
        /// </summary>
        [NonSerialized]
        private SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOnEvent;
        [NonSerialized]
        private SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOffEvent;
        /// <summary>
        /// The WPF font exposed through CategoryFont. m_fontCategory is the shared font taken from
        /// it or from the style manager.
        /// </summary>
        internal WpfFont m_fontCategoryRef;
        internal SharedFont m_fontCategory;
        #endregion


        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBox3D() : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBox3D(IChartNode owner) : base(owner)
        {
            // Runs after the base constructor, so the owner is already set when the defaults are
            // created.
            ULegendBox3D();
        }

        /// <summary>
        /// Members used by all constructors.
        /// </summary>
        void ULegendBox3D()
        {
            // The font defaults come first, then the surface scales, then the color. Each helper
            // stores its field before calling SetCurrentValue, so the change callback it triggers
            // sees an equal value and returns without calling Update.
            ULegendBox3DText();
            ULegendBox3DSurfaces();
            // The UI color is derived from the rendering color default and then pushed to
            // CategoryColor.
            m_colorCategoryUI = m_colorCategory.ToColor();
            this.SetCurrentValue(CategoryColorProperty, m_colorCategoryUI);
        }

        /// <summary>
        /// Default value for legend box surface scales.
        /// </summary>
        void ULegendBox3DSurfaces()
        {
            // The new settings object receives this box as its owner.
            m_legendBoxSurfaceScale = new LegendBoxSurfaces(this);
            this.SetCurrentValue(SurfaceScalesProperty, m_legendBoxSurfaceScale);
        }

        /// <summary>
        /// Reports whether any categorization mode is active, based on the stored field rather than
        /// the dependency property.
        /// </summary>
        internal override bool IsUpdatingOnlyWithCategorization()
        {
            return m_enumCategorization != 0;
        }

        #endregion

        #region Events

        /// <summary>
        /// Handler signature for the event raised when the pointer moves onto a series title.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves in over the series title.")]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn
        {
            // Custom accessors store handlers in a private field so that
            // UnderSoretitleMouseMoveOnOrOff can invoke them directly.
            add { SeriesTitleMouseMoveOverOnEvent += value; }
            remove { SeriesTitleMouseMoveOverOnEvent -= value; }
        }

        /// <summary>
        /// Handler signature for the event raised when the pointer moves off a series title.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves out over the series title.")]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff
        {
            // Same storage pattern as the on-event, using its own field.
            add { SeriesTitleMouseMoveOverOffEvent += value; }
            remove { SeriesTitleMouseMoveOverOffEvent -= value; }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Free resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // With disposing false, the font and surface objects are not disposed, but all three
            // references are still cleared below.
            if (disposing)
            {
                if (m_fontCategoryRef != null)
                    m_fontCategoryRef.Dispose();
                if (m_legendBoxSurfaceScale != null)
                    m_legendBoxSurfaceScale.Dispose();
            }
            m_legendBoxSurfaceScale = null;
            m_fontCategoryRef = null;
            m_fontCategory = null;
            base.Dispose(disposing);
        }

        #endregion


        #region Updater methods

        /// <summary>
        /// Adopts a new surface scale object. A non-null value is taken over with SetOwner. Null is
        /// replaced by a fresh default, so the field is never left null.
        /// </summary>
        void ULegendBox3DSurfaces(LegendBoxSurfaces legendBoxSurfaceScale)
        {
            m_legendBoxSurfaceScale = legendBoxSurfaceScale;
            if (m_legendBoxSurfaceScale != null)
            {
                m_legendBoxSurfaceScale.SetOwner(this);
            }
            else
            {
                // This pushes the new default back through SetCurrentValue. The re-entered
                // callback finds the field equal and returns.
                ULegendBox3DSurfaces();
            }
        }

        /// <summary>
        /// Updates the UI color and its rendering form together, so later rendering reads a
        /// matching value.
        /// </summary>
        void ULegendBox3DCategoryColor(Color categoryColor)
        {
            m_colorCategoryUI = categoryColor;
            m_colorCategory = m_colorCategoryUI.ToColorRD();
        }

        /// <summary>
        /// Raises the series title mouse move over on or off event.
        /// </summary>
        internal void UnderSoretitleMouseMoveOnOrOff(bool bMouseIsOn, Series3D.SeriesBase3D series)
        {
            // bMouseIsOn selects the event. Event arguments are only built when that event has
            // handlers, and each carries the series whose title was crossed.
            if (bMouseIsOn)
            {
                if (SeriesTitleMouseMoveOverOnEvent != null)
                {
                    SeriesTitleUserInteractiveDeviceMovedEventArgs e = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
                    e.Series = series;
                    SeriesTitleMouseMoveOverOnEvent(this, e);
                }
            }
            else
            {
                if (SeriesTitleMouseMoveOverOffEvent != null)
                {
                    SeriesTitleUserInteractiveDeviceMovedEventArgs e = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
                    e.Series = series;
                    SeriesTitleMouseMoveOverOffEvent(this, e);
                }
            }
        }

        /// <summary>
        /// Return string that describes this.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Required for serialization
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Rebuilds the non-serialized fields from the serialized color and font reference.
            m_colorCategory = m_colorCategoryUI.ToColorRD();
            m_strText1 = string.Empty;
            m_strText2 = string.Empty;
            m_strText3 = string.Empty;
            m_strText4 = string.Empty;
            m_strText5 = string.Empty;
            // The shared font is taken again from the deserialized font reference.
            m_fontCategory = m_fontCategoryRef.GetSharedFont();
        }

        #endregion

        #region Dependency property callbacks

        /// <summary>
        /// Occurs when CategorizationType is changed.
        /// </summary>
        internal static void OnCategorizationPropertyChangedInternal(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            LegendBox3D legendBox3D = (LegendBox3D)o;
            LegendBox3DCategorization enumCategorizationType = (LegendBox3DCategorization)args.NewValue;
            // An unchanged value causes no update.
            if (legendBox3D.m_enumCategorization == enumCategorizationType)
                return;
            legendBox3D.m_enumCategorization = enumCategorizationType;
            // The update is tagged with the Categorization render property.
            legendBox3D.Update(RenderPropertyEnum.Categorization);
        }

        /// <summary>
        /// Occurs when CategoryFont is changed.
        /// </summary>
        internal static void OnCategoryFontPropertyChangedInternal(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            LegendBox3D legendBox3D = (LegendBox3D)o;
            WpfFont font = (WpfFont)args.NewValue;
            // The same non-null instance is ignored. Null always goes on, so it is replaced by the
            // style default.
            if (font != null && font == legendBox3D.m_fontCategoryRef)
                return;
            legendBox3D.m_fontCategoryRef = font;
            // A non-null font is taken over with SetOwner. For null, ULegendBox3DText builds a
            // default and sets it through SetCurrentValue. That re-enters this callback, finds the
            // field equal and returns.
            if (font != null)
                font.SetOwner(legendBox3D);
            else
                legendBox3D.ULegendBox3DText();
            // A null font is replaced by the style default font before GetSharedFont is called.
            legendBox3D.m_fontCategory = legendBox3D.m_fontCategoryRef.GetSharedFont();
            // The update is tagged with Categorization, like a categorization change.
            legendBox3D.Update(RenderPropertyEnum.Categorization);
        }

        /// <summary>
        /// Occurs when CategoryColor is changed.
        /// </summary>
        internal static void OnCategoryColorPropertyChangedInternal(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            LegendBox3D legendBox3D = (LegendBox3D)o;
            Color categoryColor = (Color)args.NewValue;
            // Struct equality on Color, so setting the same ARGB value again does nothing.
            if (legendBox3D.m_colorCategoryUI == categoryColor)
                return;
            legendBox3D.ULegendBox3DCategoryColor(categoryColor);
            legendBox3D.Update();
        }

        /// <summary>
        /// Occurs when SurfaceScales is changed.
        /// </summary>
        internal static void OnSurfaceScalePropertyChangedInternal(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            LegendBox3D legendBox3D = (LegendBox3D)o;
            LegendBoxSurfaces legendBox3DSurfaces = (LegendBoxSurfaces)args.NewValue;
            // Reference comparison, so only a different object, including null, is processed.
            if (legendBox3D.m_legendBoxSurfaceScale == legendBox3DSurfaces)
                return;
            legendBox3D.ULegendBox3DSurfaces(legendBox3DSurfaces);
            legendBox3D.Update();
        }
        #endregion

        #region Dependency properties

        /// <summary>
        /// DependencyProperty CategorizationProperty.
        /// </summary>
        public static readonly DependencyProperty CategorizationProperty =
            DependencyProperty.Register("cGmt.cnt06", typeof(LegendBox3DCategorization), typeof(LegendBox3D),
                new PropertyMetadata(LegendBox3DCategorization.None, new PropertyChangedCallback(OnCategorizationPropertyChangedInternal)));

        /// <summary>
        /// Get / Set the categorization.
        /// </summary>
        [Description("Gets or sets categorization. This is a dependency property.")]
        [DefaultValue(LegendBox3DCategorization.None)]
        public LegendBox3DCategorization Categorization
        {
            // The getter reads the dependency property, not m_enumCategorization, though the
            // callback keeps the two equal.
            get { return (LegendBox3DCategorization)GetValue(CategorizationProperty); }
            set { SetValue(CategorizationProperty, value); }
        }

        /// <summary>
        /// DependencyProperty CategoryFontProperty.
        /// </summary>
        public static readonly DependencyProperty CategoryFontProperty =
            DependencyProperty.Register("cGmt.Aw.rn", typeof(WpfFont), typeof(LegendBox3D),
                new PropertyMetadata(null, new PropertyChangedCallback(OnCategoryFontPropertyChangedInternal)));

        /// <summary>
        /// Get/Set category font.
        /// </summary>
        [Description("Gets or sets category font. This is a dependency property.")]
        public WpfFont CategoryFont
        {
            get { return (WpfFont)GetValue(CategoryFontProperty); }
            set { SetValue(CategoryFontProperty, value); }
        }

        /// <summary>
        /// DependencyProperty CategoryColorProperty.
        /// </summary>
        public static readonly DependencyProperty CategoryColorProperty =
            DependencyProperty.Register("cGmt.Aw.gnp.Aw", typeof(Color), typeof(LegendBox3D),
                new PropertyMetadata(DefaultColors.LegendBoxCategory, new PropertyChangedCallback(OnCategoryColorPropertyChangedInternal)));

        /// <summary>
        /// Get/Set category title color.
        /// </summary>
        [Description("Gets or sets category title color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "White")]
        public Color CategoryColor
        {
            get { return (Color)GetValue(CategoryColorProperty); }
            set { SetValue(CategoryColorProperty, value); }
        }

        /// <summary>
        /// DependencyProperty SurfaceScalesProperty.
        /// </summary>
        public static readonly DependencyProperty SurfaceScalesProperty =
            DependencyProperty.Register("cGmt.cnt0602.cnt12", typeof(LegendBoxSurfaces), typeof(LegendBox3D),
                new PropertyMetadata(null, new PropertyChangedCallback(OnSurfaceScalePropertyChangedInternal)));

        /// <summary>
        /// Get/Set surface scales.
        /// </summary>
        [Description("Gets or sets surface scales. This is a dependency property.")]
        public LegendBoxSurfaces SurfaceScales
        {
            get { return (LegendBoxSurfaces)GetValue(SurfaceScalesProperty); }
            set { SetValue(SurfaceScalesProperty, value); }
        }

        #endregion

        /// <summary>
        /// Resets the category font to the style default. Any previous font reference is disposed
        /// before it is replaced, and the new one is pushed to CategoryFont.
        /// </summary>
        private void ULegendBox3DText()
        {
            m_fontCategory = StyleMgr.GetFont(StyleFont.LegendBox3DCategory);
            if (m_fontCategoryRef != null)
                m_fontCategoryRef.Dispose();
            m_fontCategoryRef = m_fontCategory.ToWpfFont(this);
            // m_fontCategoryRef is assigned first, so the triggered callback sees the same
            // instance and returns early.
            this.SetCurrentValue(CategoryFontProperty, m_fontCategoryRef);
        }

        #region Freezable

        /// <summary>
        /// Makes a new instance of the deriving class.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Returns a default-built instance. Freezable cloning then copies the dependency
            // property values onto it through its callbacks.
            return new LegendBox3D();
        }

        #endregion

    }
}
