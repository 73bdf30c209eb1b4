/*
 * Holds the line style of a 3D zoom box as WPF dependency properties and keeps a copy of each
 * value in an internal field. Each property's change callback writes the new value into its field
 * and returns early when the field already holds it. The color is kept in three forms: the media
 * color, an engine color made from it, and that engine color's integer value. SetUIColor updates
 * all three together. Pattern scale must be an int of at least 1. Cloning copies the internal
 * fields, and deserialization rebuilds the non-serialized color fields from the serialized media
 * color.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using Color = System.Windows.Media.Color;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Line drawing parameters.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    public class LineStyle3DZoomBox : ChartNode
    {
        /// <summary>
        /// Passes a null owner to the main constructor; CreateInstanceCore uses this overload.
        /// </summary>
        public LineStyle3DZoomBox()
            : this(null)
        {
        }

        internal LinePattern m_enumPattern = LinePattern.Solid;
        internal int m_iPatternScale = 1;
        internal LineAntialias m_enumAntiAliasing;
        internal Color m_colorUI;
        /// <summary>
        /// Marked NonSerialized, so after deserialization these two fields come back only through
        /// OnDeserialized, which rebuilds them from m_colorUI.
        /// </summary>
        [NonSerialized] internal ColorRD m_colorEngine = DefaultColors.colorProp.MediaColorToColorRD();
        [NonSerialized] internal int m_colorEngineValue = DefaultColors.colorProp.MediaColorToColorRD().Color;

        public LineStyle3DZoomBox(IChartNode owner) : base(owner)
        {
            // Converts the initial engine color back to a media color and runs it through
            // SetUIColor, so all three color fields start out matching.
            SetUIColor(m_colorEngine.ColorRDToMediaColor());
            // Pushes the stored color into the Color property. If this differs from the property
            // default, the change callback runs and returns early, because m_colorUI already
            // equals the value.
            SetCurrentValue(ColorProperty, m_colorUI);
        }

        /// <summary>
        /// Every color change should go through here so the media color, the engine color and its
        /// integer value stay in step.
        /// </summary>
        private void SetUIColor(Color colorValue)
        {
            m_colorUI = colorValue;
            m_colorEngine = m_colorUI.MediaColorToColorRD();
            m_colorEngineValue = m_colorEngine.Color;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Only m_colorUI survives serialization; passing it back through SetUIColor rebuilds
            // m_colorEngine and m_colorEngineValue.
            SetUIColor(m_colorUI);
        }

        public override string ToString()
        {
            // Returns an empty string whatever the property values are.
            return "";
        }
        /// <summary>
        /// Mirrors the new pattern into m_enumPattern; the equality test skips the write when
        /// nothing changed.
        /// </summary>
        internal static void PatternProperty_onValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineStyle3DZoomBox _this = (LineStyle3DZoomBox)d;
            LinePattern value = (LinePattern)e.NewValue;
            if (_this.m_enumPattern == value)
            {
                return;
            }
            _this.m_enumPattern = value;
        }

        /// <summary>
        /// Receives the value after coercion, so under the checks below the field gets only values
        /// of 1 or more.
        /// </summary>
        internal static void PatternScaleProperty_onValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineStyle3DZoomBox _this = (LineStyle3DZoomBox)d;
            int value = (int)e.NewValue;
            if (_this.m_iPatternScale == value)
            {
                return;
            }
            _this.m_iPatternScale = value;
        }

        internal static void AntiAliasingProperty_onValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineStyle3DZoomBox _this = (LineStyle3DZoomBox)d;
            LineAntialias value = (LineAntialias)e.NewValue;
            if (_this.m_enumAntiAliasing == value)
            {
                return;
            }
            _this.m_enumAntiAliasing = value;
        }

        /// <summary>
        /// Routes the new color through SetUIColor rather than setting m_colorUI alone, so the
        /// engine color and its integer value are refreshed too.
        /// </summary>
        internal static void ColorProperty_onValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineStyle3DZoomBox _this = (LineStyle3DZoomBox)d;
            Color value = (Color)e.NewValue;
            if (_this.m_colorUI == value)
            {
                return;
            }
            _this.SetUIColor(value);
        }

        // PatternScale property validation
        private static bool ValidatePatternScale(object value)
        {
            // Rejects anything that is not a boxed int. For example, a long or a string fails here
            // even if it holds 2.
            if (value is int)
            {
                int v = (int)value;
                // 1 and above pass; 0 or -3 fail.
                return v >= 1;
            }
            return false;
        }
        /// <summary>
        /// Clamps values below 1 up to 1: -2 becomes 1, while 5 stays 5. The cast expects an int.
        /// </summary>
        internal static object CoerceValue_PatternScale(DependencyObject d, object value)
        {
            int st = (int)value;
            if (st < 1)
            {
                st = 1;
            }
            return st;
        }

        /// <summary>
        /// Gets and sets pattern of line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets pattern of line. This is a dependency property.")]
        [DefaultValue(LinePattern.Solid)]
        public LinePattern Pattern { get { return (LinePattern)GetValue(PatternProperty); } set { SetValue(PatternProperty, value); } }

        /// <summary>
        /// Gets and sets pattern scale. This is a dependency property.
        /// </summary>
        [Description("Gets and sets pattern scale. This is a dependency property.")]
        [DefaultValue(1)]
        public int PatternScale { get { return (int)GetValue(PatternScaleProperty); } set { SetValue(PatternScaleProperty, value); } }

        /// <summary>
        /// Gets and sets anti-aliased line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets anti-aliased line. This is a dependency property.")]
        [DefaultValue(LineAntialias.None)]
        public LineAntialias AntiAliasing { get { return (LineAntialias)GetValue(AntiAliasingProperty); } set { SetValue(AntiAliasingProperty, value); } }

        /// <summary>
        /// Gets and sets line color. This is a dependency property.
        /// </summary>
        [Description("Gets and sets line color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Yellow")]
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }

        // Attaching of checking value event to parameter
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register(
            "Pattern", typeof(LinePattern), typeof(LineStyle3DZoomBox),
            new PropertyMetadata(LinePattern.Solid, new PropertyChangedCallback(PatternProperty_onValueChanged)));
        /// <summary>
        /// Registered through the ChartNode helper with a default of 1, together with the change,
        /// coerce and validate callbacks above.
        /// </summary>
        public static readonly DependencyProperty PatternScaleProperty = Arction.Wpf.ChartingMVVM.ChartNode.RegisterDependencyProperty<int, LineStyle3DZoomBox>(
            "PatternScale", 1, PatternScaleProperty_onValueChanged, CoerceValue_PatternScale, ValidatePatternScale);
        public static readonly DependencyProperty AntiAliasingProperty = DependencyProperty.Register(
            "AntiAliasing", typeof(LineAntialias), typeof(LineStyle3DZoomBox),
            new PropertyMetadata(LineAntialias.None, new PropertyChangedCallback(AntiAliasingProperty_onValueChanged)));
        /// <summary>
        /// The default comes from DefaultColors.colors[0], while the field initializers use
        /// DefaultColors.colorProp.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(LineStyle3DZoomBox),
            new PropertyMetadata(DefaultColors.colors[0], new PropertyChangedCallback(ColorProperty_onValueChanged)));

        /// <summary>
        /// Freezable cloning starts from a blank instance made here and then copies the values into
        /// it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new LineStyle3DZoomBox();
        }

        /// <summary>
        /// Copies internal fields that are not dependency property values after the base class has
        /// done its own copying. The source must be a LineStyle3DZoomBox, or the cast gives null
        /// and the next line throws.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            LineStyle3DZoomBox b = sourceFreezable as LineStyle3DZoomBox;
            this.m_colorEngine = b.m_colorEngine;
            this.m_enumAntiAliasing = b.m_enumAntiAliasing;
            this.m_enumPattern = b.m_enumPattern;
            this.m_iPatternScale = b.m_iPatternScale;
        }
    }
}
