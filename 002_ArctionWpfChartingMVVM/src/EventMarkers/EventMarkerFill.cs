/*
 * Holds the fill settings for a rectangle: a fill style, a primary color and a gradient color, the
 * gradient direction and type, and an owned bitmap fill. Each color is kept twice, as a WPF Color
 * for the dependency properties and as a ColorRD for rendering. Each color write in the
 * constructor, setters, clone and deserialization path converts one form into the other.
 * Dependency property callbacks compare the new value with the stored field, update the field and
 * raise a chart change notification. The bitmap fill is a child node that is disposed, re-parented
 * and cloned together with the fill.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
namespace Arction.Wpf.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Fill class that can be applied to a rectangle.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Fill class that can be applied to a rectangle.")]
    public class EventMarkerFill : ChartNode
    {
        #region class
        /// <summary>
        /// Constructor.
        /// </summary>
        public EventMarkerFill()
            : this(null)
        {
        }
        /// <summary>
        /// Owner-aware constructor; the parameterless constructor forwards null here, and
        /// CreateInstanceCore uses the parameterless form.
        /// </summary>
        public EventMarkerFill(IChartNode owner)
            : base(owner)
        {
            this.Construct();
        }

        /// <summary>
        /// Constructs fill.
        /// </summary>
        protected virtual void Construct()
        {
            // Field initializers have already set the render colors to white and to gray (140,
            // 140, 140), so SetColorRD_Dual derives the WPF colors from them; both values match
            // the dependency property defaults.
            this.CreateBitmapFill();
            ChartTools.SetColorRD_Dual(ref m_colorRD, m_colorRD, ref m_colorUI);
            ChartTools.SetColorRD_Dual(ref m_color2RD, m_color2RD, ref m_colorGradientUI);
            // Pushes the initial values into the dependency properties; any callback this raises
            // finds the field already equal and returns without notifying.
            this.SetCurrentValue(BitmapProperty, m_bitmapFill);
            this.SetCurrentValue(ColorProperty, m_colorUI);
            this.SetCurrentValue(GradientColorProperty, m_colorGradientUI);
        }
        #endregion

        #region dispose
        /// <summary>
        /// Disposes the fill.
        /// </summary>
        /// <param name="disposing">True if called from manual dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // The bitmap fill is disposed only on an explicit dispose, but the reference is
            // dropped in both cases.
            if (disposing && m_bitmapFill != null)
                m_bitmapFill.Dispose();
            m_bitmapFill = null;
            base.Dispose(disposing);
        }
        #endregion

        #region create
        /// <summary>
        /// Creates new bitmap fill.
        /// </summary>
        protected virtual void CreateBitmapFill()
        {
            // Replaces any existing bitmap fill with a new one owned by this fill; BitmapChanged
            // then sees an equal field and does nothing.
            if (m_bitmapFill != null) m_bitmapFill.Dispose();
            this.m_bitmapFill = new BitmapFill(this);
            this.SetCurrentValue(BitmapProperty, m_bitmapFill);
        }
        #endregion

        #region clone
        /// <summary>
        /// Clones EventMarkerFill.
        /// </summary>
        /// <param name="value">EventMarkerFill to clone.</param>
        /// <param name="AttachToOwner">Attach the cloned bitmap fill into owner.</param>
        /// <returns>Cloned EventMarkerFill.</returns>
        internal static EventMarkerFill Clone(EventMarkerFill value, bool AttachToOwner)
        {
            // Null in gives null out.
            if (value == null)
                return null;
            // The clone shares the source's owner; its constructor creates a default bitmap fill,
            // which is replaced when the source has one.
            EventMarkerFill rRetVal = new EventMarkerFill(value.owner as IChartNode);
            if (value.m_bitmapFill != null)
                rRetVal.m_bitmapFill = BitmapFill.Clone(value.m_bitmapFill, AttachToOwner);

            // The primary pair is set from the source's render color, and the gradient pair from
            // the source's WPF color; each pair is consistent with itself afterwards.
            ChartTools.SetColorRD_Dual(ref rRetVal.m_colorRD, value.m_colorRD, ref rRetVal.m_colorUI);
            ChartTools.SetColorRD_Dual(ref rRetVal.m_color2RD, ExtensionsClass.GetColorRD(value.m_colorGradientUI), ref rRetVal.m_colorGradientUI);
            // The gradient direction is copied along with the gradient type and style.
            rRetVal.m_enumGradientDirection = value.m_enumGradientDirection;
            rRetVal.m_enumGradientFillType = value.m_enumGradientFillType;
            rRetVal.m_enumStyle = value.m_enumStyle;

            return rRetVal;
        }
        #endregion

        #region set
        /// <summary>
        /// Sets bitmap parameters.
        /// </summary>
        /// <param name="value">Bitmap parameters.</param>
        void SetBitmap(BitmapFill value)
        {
            // A different instance replaces and disposes the old bitmap fill, while the same
            // instance is kept as it is. Null makes CreateBitmapFill build a fresh one, so the
            // fill never stays without a bitmap fill.
            if (m_bitmapFill != null && m_bitmapFill != value)
                m_bitmapFill.Dispose();
            this.m_bitmapFill = value;
            if (m_bitmapFill != null)
                m_bitmapFill.SetOwner(this);
            else
                CreateBitmapFill();
        }

        /// <summary>
        /// Sets fill color.
        /// </summary>
        /// <param name="value">New fill color.</param>
        void SetFillColor(System.Windows.Media.Color value)
        {
            // Stores the WPF color and converts it to the render color so both stay in step;
            // SetGradientColor does the same for the second color.
            this.m_colorUI = value;
            m_colorRD = ExtensionsClass.GetColorRD(m_colorUI);
        }

        /// <summary>
        /// Sets gradient color.
        /// </summary>
        /// <param name="value">New gradient color.</param>
        void SetGradientColor(System.Windows.Media.Color value)
        {
            this.m_colorGradientUI = value;
            m_color2RD = ExtensionsClass.GetColorRD(m_colorGradientUI);
        }
        #endregion

        #region imp
        /// <summary>
        /// Re-parents the bitmap fill too; the result is true if either call reported true.
        /// </summary>
        internal override bool SetOwner(IChartNodeInt value)
        {
            bool bRetVal;
            bRetVal = base.SetOwner(value);
            if (m_bitmapFill != null) bRetVal |= m_bitmapFill.SetOwner(this);
            return bRetVal;
        }
        #endregion

        #region OnDeserialized
        /// <summary>
        /// The render colors are not serialized, so they are rebuilt here from the serialized WPF
        /// colors.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_colorRD = ExtensionsClass.GetColorRD(m_colorUI);
            m_color2RD = ExtensionsClass.GetColorRD(m_colorGradientUI);
        }
        #endregion

        #region freezable
        /// <summary>
        /// Creates a new instance of the fill.
        /// </summary>
        /// <returns>New instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning creates instances through this method; the new fill starts with
            // default values.
            return new EventMarkerFill();
        }
        #endregion

        #region rendering values
        /// <summary>
        /// Field copies of the style and gradient settings; each is written only by its property
        /// callback and by Clone.
        /// </summary>
        internal RectFillStyle m_enumStyle = RectFillStyle.ColorOnly;

        /// <summary>
        /// Declared with new, so it hides an inherited member of the same name; the code in this
        /// class uses this field.
        /// </summary>
        internal new Direction m_enumGradientDirection;
        internal GradientFill m_enumGradientFillType = GradientFill.Linear;
        internal BitmapFill m_bitmapFill;
        private System.Windows.Media.Color m_colorUI;
        private System.Windows.Media.Color m_colorGradientUI;
        /// <summary>
        /// Render colors are excluded from serialization and rebuilt from the WPF colors in
        /// OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRD = ColorRD.White;
        [NonSerialized]
        internal ColorRD m_color2RD = ColorRD.FromArgb(255, 140, 140, 140);
        #endregion

        #region dependency properties

        /// <summary>
        /// Dependency property identifier for <see cref="Style"/>.
        /// </summary>
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register(Globals.DP_EventMarkers_FillStyle, typeof(RectFillStyle), typeof(EventMarkerFill), new PropertyMetadata(RectFillStyle.ColorOnly, new PropertyChangedCallback(StyleChanged)));
        /// <summary>
        /// Each callback returns early when the field already holds the new value; otherwise it
        /// stores the value and notifies the chart with ChartToolsNodePropertyValueChanged(0u).
        /// </summary>
        internal static void StyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerFill ctr = (EventMarkerFill)d;
            RectFillStyle newValue = (RectFillStyle)e.NewValue;
            if (ctr.m_enumStyle == newValue)
                return;
            ctr.m_enumStyle = newValue;
            ctr.ChartToolsNodePropertyValueChanged(0u);
        }
        /// <summary>
        /// Gets or sets fill style. This is a dependency property.
        /// </summary>
        [DefaultValue(RectFillStyle.ColorOnly)]
        [Description("Gets or sets fill style. This is a dependency property.")]
        public RectFillStyle Style
        {
            get { return (RectFillStyle)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        /// <summary>
        /// Dependency property identifier for <see cref="Color"/>.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(Globals.DP_EventMarkers_FillColor1, typeof(System.Windows.Media.Color), typeof(EventMarkerFill), new PropertyMetadata(Colors.White, new PropertyChangedCallback(ColorChanged)));
        /// <summary>
        /// Goes through SetFillColor so the render color is converted along with the WPF color.
        /// </summary>
        internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerFill ctr = (EventMarkerFill)d;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;
            if (ctr.m_colorUI == newValue)
                return;
            ctr.SetFillColor(newValue);
            ctr.ChartToolsNodePropertyValueChanged(0u);
        }
        /// <summary>
        /// Gets or sets fill color. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(System.Windows.Media.Color), "White")]
        [Description("Gets or sets fill color. This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Dependency property identifier for <see cref="GradientColor"/>.
        /// </summary>
        public static readonly DependencyProperty GradientColorProperty = DependencyProperty.Register(Globals.DP_EventMarkers_FillGradientColor2, typeof(System.Windows.Media.Color), typeof(EventMarkerFill), new PropertyMetadata(Color.FromArgb(255, 140, 140, 140), new PropertyChangedCallback(GradientColorChanged)));
        /// <summary>
        /// Goes through SetGradientColor so the second render color follows the WPF value.
        /// </summary>
        internal static void GradientColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerFill ctr = (EventMarkerFill)d;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;
            if (ctr.m_colorGradientUI == newValue)
                return;
            ctr.SetGradientColor(newValue);
            ctr.ChartToolsNodePropertyValueChanged(0u);
        }
        /// <summary>
        /// Gets or sets gradient color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gradient color. This is a dependency property.")]
        public System.Windows.Media.Color GradientColor
        {
            get { return (System.Windows.Media.Color)GetValue(GradientColorProperty); }
            set { SetValue(GradientColorProperty, value); }
        }

        /// <summary>
        /// Dependency property identifier for <see cref="GradientDirection"/>.
        /// </summary>
        public static readonly DependencyProperty GradientDirectionProperty = DependencyProperty.Register(Globals.DP_EventMarkers_FillGradientDirection, typeof(Direction), typeof(EventMarkerFill), new PropertyMetadata(Direction.None, new PropertyChangedCallback(GradientDirectionChanged)));
        internal static void GradientDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerFill ctr = (EventMarkerFill)d;
            Direction newValue = (Direction)e.NewValue;
            if (ctr.m_enumGradientDirection == newValue)
                return;
            ctr.m_enumGradientDirection = newValue;
            ctr.ChartToolsNodePropertyValueChanged(0u);
        }
        /// <summary>
        /// Gets or sets gradient direction. This is a dependency property.
        /// </summary>
        [DefaultValue(Direction.None)]
        [Description("Gets or sets gradient direction. This is a dependency property.")]
        public Direction GradientDirection
        {
            get { return (Direction)GetValue(GradientDirectionProperty); }
            set { SetValue(GradientDirectionProperty, value); }
        }

        /// <summary>
        /// Dependency property identifier for <see cref="GradientFill"/>.
        /// </summary>
        public static readonly DependencyProperty GradientFillProperty = DependencyProperty.Register(Globals.DP_EventMarkers_FillGradientType, typeof(GradientFill), typeof(EventMarkerFill), new PropertyMetadata(GradientFill.Linear, new PropertyChangedCallback(GradientFillChanged)));
        internal static void GradientFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerFill ctr = (EventMarkerFill)d;
            GradientFill newValue = (GradientFill)e.NewValue;
            if (ctr.m_enumGradientFillType == newValue)
                return;
            ctr.m_enumGradientFillType = newValue;
            ctr.ChartToolsNodePropertyValueChanged(0u);
        }
        /// <summary>
        /// Gets or sets gradient type. This is a dependency property.
        /// </summary>
        [DefaultValue(GradientFill.Linear)]
        [Description("Gets or sets gradient type. This is a dependency property.")]
        public GradientFill GradientFill
        {
            get { return (GradientFill)GetValue(GradientFillProperty); }
            set { SetValue(GradientFillProperty, value); }
        }

        /// <summary>
        /// Dependency property identifier for <see cref="Bitmap"/>.
        /// </summary>
        public static readonly DependencyProperty BitmapProperty = DependencyProperty.Register(Globals.DP_EventMarkers_FillBitmap, typeof(BitmapFill), typeof(EventMarkerFill), new PropertyMetadata(null, new PropertyChangedCallback(BitmapChanged)));
        /// <summary>
        /// Routes through SetBitmap, so setting null yields a new default bitmap fill; the nested
        /// BitmapChanged raised by CreateBitmapFill stops at the equality check.
        /// </summary>
        internal static void BitmapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerFill ctr = (EventMarkerFill)d;
            BitmapFill newValue = (BitmapFill)e.NewValue;
            if (ctr.m_bitmapFill == newValue)
                return;
            ctr.SetBitmap(newValue);
            ctr.ChartToolsNodePropertyValueChanged(0u);
        }
        /// <summary>
        /// Gets or sets bitmap fill options. This is a dependency property.
        /// </summary>
        [Description("Gets or sets bitmap fill options. This is a dependency property.")]
        public BitmapFill Bitmap
        {
            get { return (BitmapFill)GetValue(BitmapProperty); }
            set { SetValue(BitmapProperty, value); }
        }

        #endregion
    }
}
