/*
 * A 3D counterpart of LineStyle. It holds width, pattern, pattern scale, anti-aliasing, color and
 * line optimization as dependency properties mirrored in internal fields that the
 * changed-callbacks keep in step. The constructor fills the three color forms (WPF Color, ColorRD,
 * integer) through SetColor but pushes only Color into its property. The other properties start at
 * their metadata defaults. Width has no coercion and is stored with float precision. PatternScale
 * is coerced and validated to at least 1. An implicit conversion builds a LineStyle from the
 * shared fields, leaving out line optimization, which LineStyle lacks.
 */
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Line drawing parameters.
    /// <para>
    /// Note that it is not possible to declare LineStyle as StaticResource.
    /// </para>
    /// <para>
    /// Note that it is not possible to create Null line option in XAML. Use <see cref="PointLineSeries.LineStyle"/>.<see cref="LineStyle.Color"/>='Transparent' instead.
    /// </para>
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Line drawing parameters.")]
    public class LineStyle3D : ChartNode
    {
        internal LineAntialias m_enumAntiAliasing;
        /// <summary>
        /// The only color field that is serialized. OnDeserialized derives m_colorRD and m_iColor
        /// from it.
        /// </summary>
        internal Color m_colorUI;

        /// <summary>
        /// Initialized from the first palette entry. The constructor then recomputes it through
        /// SetColor.
        /// </summary>
        [NonSerialized]
        internal int m_iColor = ExtensionsClass.ToColorInt(DefaultColors.Palette[0]);
        /// <summary>
        /// Not serialized. It is reset to Uninitialized after deserialization.
        /// </summary>
        [NonSerialized]
        internal LineRenderState m_renderState;

        #region Constructors.

        /// <summary>
        /// Constructor.
        /// </summary>
        public LineStyle3D ()
            : this ((IChartNode)null)
        {
        }

        /// <summary>
        /// Initial values match the metadata defaults of Width (1.0), Pattern (Solid) and
        /// PatternScale (1).
        /// </summary>
        internal double m_dWidth = 1;
        internal LinePattern m_enumPattern = LinePattern.Solid;
        internal int m_iPatternScale = 1;
        /// <summary>
        /// Mirrors LineOptimizationProperty, which has no counterpart in LineStyle.
        /// </summary>
        internal LineOptimization m_enumLineOptimization = LineOptimization.Normal;

        [NonSerialized]
        internal ColorRD m_colorRD = ExtensionsClass.ToColorRD(DefaultColors.Palette[0]);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Object that owns this one.</param>
        public LineStyle3D (IChartNode owner)
            : base(owner)
        {
            // A round trip from ColorRD to Color and back, which leaves m_colorUI, m_colorRD and
            // m_iColor consistent.
            this.SetColor(ExtensionsClass.ToColor(this.m_colorRD));
            // Only Color is pushed here. The other properties keep their registered defaults.
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        /// <summary>
        /// Does the same work as SetColor, written inline, then resets the render state so it is
        /// rebuilt before the next draw.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext _SC)
        {
            this.m_colorRD = ExtensionsClass.ToColorRD(m_colorUI);
            m_iColor = m_colorRD.Color;
            m_renderState = LineRenderState.Uninitialized;
        }

        /// <summary>
        /// Updates the three color fields only. Callers handle ColorProperty and rendering.
        /// </summary>
        private void SetColor(System.Windows.Media.Color _Color)
        {
            m_colorUI = _Color;
            this.m_colorRD = ExtensionsClass.ToColorRD(m_colorUI);
            this.m_iColor = m_colorRD.Color;
        }

        #endregion

        /// <summary>
        /// Builds a new LineStyle, whose constructor first applies palette defaults, and then
        /// overwrites its fields. Unlike LineStyle.Copy, it does not push the copied values into
        /// the new style's dependency properties. m_enumLineOptimization has no target and is
        /// dropped.
        /// </summary>
        public static implicit operator LineStyle (LineStyle3D s)
        {
            LineStyle LS = new LineStyle();

            ChartTools.CopyColor (ref LS.m_colorRD, s.m_colorRD, ref LS.m_colorUI);
            // The integer color is derived from the copied ColorRD rather than copied from
            // s.m_iColor.
            LS.m_iColor = LS.m_colorRD.Color;
            LS.m_enumAntiAliasing = s.m_enumAntiAliasing;
            LS.m_renderState = s.m_renderState;
            LS.m_enumPattern = s.m_enumPattern;
            LS.m_dWidth = s.m_dWidth;
            LS.m_iPatternScale = s.m_iPatternScale;

            return LS;
        }

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Returns an empty string for every instance.
        /// </summary>
        public override string ToString()
        {
          return "";
        }

        #region DependencyProperty management.

        internal static void OnWidthChanged(DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle3D style = (LineStyle3D)_o;
            double newValue = (double)_e.NewValue;
            // Compares against the stored field, which may hold a float-rounded value.
            if (style.m_dWidth == newValue)
                return;
            // Rounds to float precision before storing in the double field. 1.5 is kept exactly,
            // but 0.1 becomes 0.10000000149011612. WidthProperty has no coercion, so widths below
            // 1 arrive here as set.
            style.m_dWidth = (float)newValue;
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        internal static void OnLineOptimizationChanged (DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle3D style = (LineStyle3D)_o;
            LineOptimization newValue = (LineOptimization)_e.NewValue;
            if (style.m_enumLineOptimization == newValue)
                return;
            // Every changed-callback in this class passes the same 48u flag when requesting
            // rendering.
            style.m_enumLineOptimization = newValue;
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        internal static void OnPatternChanged (DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle3D style = (LineStyle3D)_o;
            LinePattern newValue = (LinePattern)_e.NewValue;
            if (style.m_enumPattern == newValue)
                return;
            style.m_enumPattern = newValue;
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        internal static void OnPatternScaleChanged(DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle3D style = (LineStyle3D)_o;
            int newValue = (int)_e.NewValue;
            if (style.m_iPatternScale == newValue)
                return;
            style.m_iPatternScale = (int)newValue;
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        internal static void OnAntiAliasingChanged(DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle3D style = (LineStyle3D)_o;
            LineAntialias newValue = (LineAntialias)_e.NewValue;
            if (style.m_enumAntiAliasing == newValue)
                return;
            style.m_enumAntiAliasing = newValue;
            // Unlike LineStyle, this does not re-coerce Width, because Width has no coercion here.
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        internal static void OnColorChanged (DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle3D style = (LineStyle3D)_o;
            Color newValue = (Color)_e.NewValue;
            if (style.m_colorUI == newValue)
                return;
            // Goes through SetColor so all three color forms follow the new value.
            style.SetColor(newValue);
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        #region OnCoerce

        /// <summary>
        /// Accepts only a boxed int of at least 1. For example 0 or a boxed double returns false.
        /// </summary>
        private static bool IsValidPatternScale(object c)
        {
            if (c is int)
            {
                int value = (int)c;
                return (1 <= value);
            }

            return false;
        }

        /// <summary>
        /// Clamps values below 1 up to 1. For example 0 becomes 1.
        /// </summary>
        internal static object CoercePatternScale(DependencyObject _o, object _value)
        {
            LineStyle3D style = (LineStyle3D)_o;

            int i = (int)_value;

            if (i < 1)
                i = 1;

            return i;
        }

        #endregion

        #endregion

        /// <summary>
        /// Gets and sets width of line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets width of line. This is a dependency property.")]
        [DefaultValue(typeof(double), "1")]
        public double Width
        {
            get
            {
                // Returns the property system's value, while rendering code reads the
                // float-rounded m_dWidth.
                return (double)GetValue(LineStyle3D.WidthProperty);
            }
            set
            {
                this.SetValue(LineStyle3D.WidthProperty, value);
            }
        }

        /// <summary>
        /// Plain registration with default 1.0 and no coercion or validation, unlike LineStyle's
        /// width.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(StringTable.Get(4812), typeof(double), typeof(LineStyle3D),
            new PropertyMetadata(1.0, OnWidthChanged)
            );

        /// <summary>
        /// Gets and sets line rendering optimization. This is a dependency property.
        /// </summary>
        [Description("Gets and sets line rendering optimization. This is a dependency property.")]
        [DefaultValue(LineOptimization.Normal)]
        public LineOptimization LineOptimization
        {
            get
            {
                return (LineOptimization)GetValue(LineStyle3D.LineOptimizationProperty);
            }
            set
            {
                this.SetValue(LineStyle3D.LineOptimizationProperty, value);
            }
        }

        /// <summary>
        /// Default Normal. Changes are mirrored into m_enumLineOptimization.
        /// </summary>
        public static readonly DependencyProperty LineOptimizationProperty =
            DependencyProperty.Register(StringTable.Get(4822), typeof(LineOptimization), typeof(LineStyle3D),
            new PropertyMetadata(LineOptimization.Normal, OnLineOptimizationChanged)
            );

        /// <summary>
        /// Gets and sets pattern of line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets pattern of line. This is a dependency property.")]
        [DefaultValue(LinePattern.Solid)]
        public LinePattern Pattern
        {
            get
            {
                return (LinePattern)GetValue(LineStyle3D.PatternProperty);
            }
            set
            {
                this.SetValue(LineStyle3D.PatternProperty, value);
            }
        }

        public static readonly DependencyProperty PatternProperty =
            DependencyProperty.Register(StringTable.Get(4773), typeof(LinePattern), typeof(LineStyle3D),
            new PropertyMetadata(LinePattern.Solid, OnPatternChanged)
            );

        /// <summary>
        /// Gets and sets pattern scale. This is a dependency property.
        /// </summary>
        [Description("Gets and sets pattern scale. This is a dependency property.")]
        [DefaultValue(1)]
        public int PatternScale
        {
            get
            {
                return (int)GetValue(LineStyle3D.PatternScaleProperty);
            }
            set
            {
                this.SetValue(LineStyle3D.PatternScaleProperty, value);
            }
        }

        /// <summary>
        /// Registered through ChartNode's helper with both coercion and validation, unlike the
        /// other properties of this class.
        /// </summary>
        public static readonly DependencyProperty PatternScaleProperty =
            ChartNode.RegisterDependencyProperty<int, LineStyle3D>(StringTable.Get(4781), 1, OnPatternScaleChanged, CoercePatternScale, IsValidPatternScale);

        /// <summary>
        /// Gets and sets anti-aliased line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets anti-aliased line. This is a dependency property.")]
        [DefaultValue(LineAntialias.None)]
        public LineAntialias AntiAliasing
        {
            get
            {
                return (LineAntialias)GetValue(LineStyle3D.AntiAliasingProperty);
            }
            set
            {
                this.SetValue(LineStyle3D.AntiAliasingProperty, value);
            }
        }

        public static readonly DependencyProperty AntiAliasingProperty =
            DependencyProperty.Register(StringTable.Get(4784), typeof(LineAntialias), typeof(LineStyle3D),
            new PropertyMetadata(LineAntialias.None, OnAntiAliasingChanged)
            );

        /// <summary>
        /// Gets and sets line color. This is a dependency property.
        /// </summary>
        [Description("Gets and sets line color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Yellow")]
        public Color Color
        {
            get
            {
                return (Color)GetValue(LineStyle3D.ColorProperty);
            }
            set
            {
                this.SetValue(LineStyle3D.ColorProperty, value);
            }
        }

        /// <summary>
        /// The default is the first palette entry, the same source used by the field initializers.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(StringTable.Get(4739), typeof(Color), typeof(LineStyle3D),
            new PropertyMetadata(DefaultColors.Palette[0], OnColorChanged)
            );

        #region Freezable

        protected override Freezable CreateInstanceCore()
        {
            return new LineStyle3D();
        }

        /// <summary>
        /// Copies the non-property fields, including m_enumLineOptimization. The cast assumes a
        /// LineStyle3D source.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            LineStyle3D _source = sourceFreezable as LineStyle3D;

            this.m_colorRD = _source.m_colorRD;
            this.m_enumAntiAliasing = _source.m_enumAntiAliasing;
            this.m_renderState = _source.m_renderState;
            this.m_enumLineOptimization = _source.m_enumLineOptimization;
            this.m_enumPattern = _source.m_enumPattern;
            this.m_dWidth = _source.m_dWidth;
            this.m_iPatternScale = _source.m_iPatternScale;
        }

        #endregion
    }
}
