/*
 * Holds a line's width, pattern, pattern scale, anti-aliasing and color as WPF dependency
 * properties, each mirrored in an internal field that other code reads directly. Property-changed
 * callbacks update the fields, return early when nothing changed, and otherwise request
 * recalculation and rendering. Color is kept in three forms: a WPF Color, a ColorRD and that
 * ColorRD's integer. SetColor updates all three together, and the constructor, deserialization and
 * the color callback all go through it. Width and pattern scale are coerced to at least 1, and an
 * anti-aliasing change re-runs width coercion. Copy and the Freezable ClonePrivates both duplicate
 * the fields, but only Copy then pushes them into the new instance's properties.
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
    public class LineStyle : ChartNode, IComparable
    {
        internal LineAntialias m_enumAntiAliasing;
        /// <summary>
        /// Serialized form of the color. The non-serialized m_colorRD and m_iColor are rebuilt from
        /// it in OnDeserialized.
        /// </summary>
        internal Color m_colorUI;
        [NonSerialized]
        internal int m_iColor;
        /// <summary>
        /// Not serialized. OnDeserialized resets it to Uninitialized.
        /// </summary>
        [NonSerialized]
        internal LineRenderState m_renderState;

        #region Constructors.

        /// <summary>
        /// Constructor.
        /// </summary>
        public LineStyle ()
            : this((IChartNode)null)
        {
        }

        /// <summary>
        /// Initial values match the registered property defaults (width 1.0, Solid, scale 1), so
        /// fields and properties agree when construction starts.
        /// </summary>
        internal double m_dWidth = 1;
        internal LinePattern m_enumPattern = LinePattern.Solid;
        internal int m_iPatternScale = 1;

        /// <summary>
        /// Start-up color taken from the first palette entry. The constructor derives m_colorUI and
        /// m_iColor from it.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRD = (ColorRD)DefaultColors.Palette[0]; //start-up color.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Object that owns this one.</param>
        public LineStyle (IChartNode owner)
            : base(owner)
        {
            // Field initializers have already run, so SetColor turns the palette ColorRD into a
            // Color and back, filling all three color fields. This must come before the next call,
            // which reads m_colorUI.
            this.SetColor(ExtensionsClass.ToColor(m_colorRD));
            this.InitializeDependencyProperiesDefaultValues();
        }

        /// <summary>
        /// Pushes every mirrored field into its dependency property. Each changed-callback compares
        /// the incoming value with the field, so when the fields already hold these values the
        /// callbacks return early and no rendering is requested.
        /// </summary>
        internal void InitializeDependencyProperiesDefaultValues()
        {
            this.SetCurrentValue(ColorProperty, m_colorUI);
            this.SetCurrentValue(PatternProperty, m_enumPattern);
            this.SetCurrentValue(PatternScaleProperty, m_iPatternScale);
            this.SetCurrentValue(WidthProperty, m_dWidth);
            this.SetCurrentValue(AntiAliasingProperty, m_enumAntiAliasing);
        }

        /// <summary>
        /// Keeps m_colorUI, m_colorRD and m_iColor consistent. It neither updates ColorProperty nor
        /// requests rendering; callers do that when needed.
        /// </summary>
        internal void SetColor(Color color)
        {
            this.m_colorUI = color;
            this.m_colorRD = ExtensionsClass.ToColorRD(this.m_colorUI);
            this.m_iColor = this.m_colorRD.Color;
        }

        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Called after deserialization.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Only m_colorUI comes back from serialization, so the ColorRD and integer forms are
            // rebuilt from it here.
            this.SetColor(m_colorUI); //Serialization: This is deserialization, not setting.

            m_renderState = LineRenderState.Uninitialized;
        }

        #endregion

        #region Copy

        /// <summary>
        /// Creates copy of the this style instance. Use to copy user spesified parameters from reference style.
        /// </summary>
        /// <returns>Copy of this style</returns>
        internal LineStyle Copy()
        {
            // Fields are copied directly and then pushed into the new instance's dependency
            // properties so both stay in step.
            LineStyle newInstance = new LineStyle();

            //colors
            ChartTools.CopyColor(ref newInstance.m_colorRD, m_colorRD, ref newInstance.m_colorUI);
            // Copies the integer color as it is rather than deriving it from the copied ColorRD.
            newInstance.m_iColor = m_iColor;
            //parameters
            newInstance.m_enumAntiAliasing = m_enumAntiAliasing;
            // The render state is copied along with the user parameters.
            newInstance.m_renderState = m_renderState;
            newInstance.m_enumPattern = m_enumPattern;
            newInstance.m_dWidth = m_dWidth;
            newInstance.m_iPatternScale = m_iPatternScale;
            // The new instance's constructor already pushed palette defaults into its properties.
            // This call overwrites them with the copied values, and because the fields already
            // match, the callbacks exit early.
            newInstance.InitializeDependencyProperiesDefaultValues();
            return newInstance;
        }

        #endregion


        /// <summary>
        /// Returns an empty string for every instance.
        /// </summary>
        public override string ToString()
        {
          return "";
        }

        /// <summary>
        /// See <see cref="IComparable.CompareTo"/>.
        /// </summary>
        /// <param name="other">Object.</param>
        /// <returns>See <see cref="IComparable.CompareTo"/>.</returns>
        public int CompareTo(LineStyle other)
        {
            // Returns 0 only when the != comparison reports the two equal; any other LineStyle
            // gets -1. Property values are never compared, and no ordering between two styles is
            // produced.
            if (this != other)
                return -1;

            return 0;
        }

        /// <summary>
        /// Any argument that is not a LineStyle, including null, gives -1.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj is LineStyle)
                return this.CompareTo(obj as LineStyle);

            return -1;
        }

        #region DependencyProperty management.

        /// <summary>
        /// Receives the value after CoerceWidth, so it is at least 1. An unchanged value returns
        /// before any rendering request.
        /// </summary>
        internal static void OnWidthChanged(DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle style = (LineStyle)_o;
            double newValue = (double)_e.NewValue;
            if (style.m_dWidth == newValue)
                return;
            style.m_dWidth = newValue;
            // All the changed-callbacks in this class pass the same 48u flag.
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        internal static void OnPatternChanged(DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle style = (LineStyle)_o;
            LinePattern newValue = (LinePattern)_e.NewValue;
            if (style.m_enumPattern == newValue)
                return;
            style.m_enumPattern = newValue;
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        internal static void OnPatternScaleChanged(DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle style = (LineStyle)_o;
            int newValue = (int)_e.NewValue;
            if (style.m_iPatternScale == newValue)
                return;
            style.m_iPatternScale = newValue;
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        internal static void OnAntiAliasingChanged(DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle style = (LineStyle)_o;
            LineAntialias newValue = (LineAntialias)_e.NewValue;
            if (style.m_enumAntiAliasing == newValue)
                return;
            style.m_enumAntiAliasing = newValue;
            // Makes the property system re-run CoerceWidth on the current width before rendering
            // is requested.
            style.CoerceValue(LineStyle.WidthProperty);
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        /// <summary>
        /// Goes through SetColor so the ColorRD and integer forms follow the new WPF color.
        /// </summary>
        internal static void OnColorChanged(DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            LineStyle style = (LineStyle)_o;
            Color newValue = (Color)_e.NewValue;
            if (style.m_colorUI == newValue)
                return;
            style.SetColor(newValue);
            style.AffectsDimensionsCalculation_RenderingSurelyNeeded(48u, null);
        }

        #region OnCoerce

        /// <summary>
        /// Validation callback for PatternScale. It accepts only a boxed int of at least 1, so 0,
        /// -5 or a boxed long return false.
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
        /// Clamps widths below 1 up to 1. For example 0.5 becomes 1, while 2.5 is returned
        /// unchanged.
        /// </summary>
        internal static object CoerceWidth(DependencyObject _o, object _value)
        {
            LineStyle style = (LineStyle)_o;
            double coerced = (double)_value; 

            if (coerced < 1)
                coerced = 1;

            return coerced;
        }

        /// <summary>
        /// Clamps pattern scales below 1 up to 1. For example -3 becomes 1.
        /// </summary>
        internal static object CoercePatternScale(DependencyObject _o, object _value)
        {
            LineStyle style = (LineStyle)_o;
            int coerced = (int)_value;

            if (coerced < 1)
                coerced = 1;

            return coerced;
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
                // Returns the effective, already coerced value from the property system, while
                // rendering code reads m_dWidth.
                return (double)GetValue(LineStyle.WidthProperty);
            }
            set
            {
                this.SetValue(LineStyle.WidthProperty, value);
            }
        }

        /// <summary>
        /// Registered through ChartNode's helper with default 1.0, OnWidthChanged and CoerceWidth,
        /// and no validation callback.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            ChartNode.RegisterDependencyProperty<double, LineStyle>(StringTable.Get(4634), 1.0, OnWidthChanged, CoerceWidth, null);

        /// <summary>
        /// Gets and sets pattern of line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets pattern of line. This is a dependency property.")]
        [DefaultValue(LinePattern.Solid)]
        public LinePattern Pattern
        {
            get
            {
                return (LinePattern)GetValue(LineStyle.PatternProperty);
            }
            set
            {
                this.SetValue(LineStyle.PatternProperty, value);
            }
        }

        /// <summary>
        /// Plain registration with default Solid. There is no coercion or validation, so any
        /// LinePattern value is stored.
        /// </summary>
        public static readonly DependencyProperty PatternProperty =
            DependencyProperty.Register(StringTable.Get(4836), typeof(LinePattern), typeof(LineStyle),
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
                return (int)GetValue(LineStyle.PatternScaleProperty);
            }
            set
            {
                this.SetValue(LineStyle.PatternScaleProperty, value);
            }
        }

        /// <summary>
        /// The only property here registered with both a coercion callback and a validation
        /// callback.
        /// </summary>
        public static readonly DependencyProperty PatternScaleProperty =
            ChartNode.RegisterDependencyProperty<int, LineStyle>(StringTable.Get(4844), 1, OnPatternScaleChanged, CoercePatternScale, IsValidPatternScale);

        /// <summary>
        /// Gets and sets anti-aliased line. This is a dependency property.
        /// </summary>
        [Description("Gets and sets anti-aliased line. This is a dependency property.")]
        [DefaultValue(LineAntialias.None)]
        public LineAntialias AntiAliasing
        {
            get
            {
                return (LineAntialias)GetValue(LineStyle.AntiAliasingProperty);
            }
            set
            {
                this.SetValue(LineStyle.AntiAliasingProperty, value);
            }
        }

        /// <summary>
        /// Default None. OnAntiAliasingChanged also re-coerces Width.
        /// </summary>
        public static readonly DependencyProperty AntiAliasingProperty =
            DependencyProperty.Register(StringTable.Get(4863), typeof(LineAntialias), typeof(LineStyle),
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
                return (Color)GetValue(LineStyle.ColorProperty);
            }
            set
            {
                this.SetValue(LineStyle.ColorProperty, value);
            }
        }

        /// <summary>
        /// The default is the first palette entry, the same source the constructor uses for the
        /// fields.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(StringTable.Get(4802), typeof(Color), typeof(LineStyle),
            new PropertyMetadata(DefaultColors.Palette[0], OnColorChanged)
            );

        #region Freezable

        /// <summary>
        /// Freezable cloning creates the target through this method and then fills it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new LineStyle();
        }

        /// <summary>
        /// Copies the internal fields that are not dependency properties. The cast assumes the
        /// source is a LineStyle, which holds when a LineStyle is being cloned.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            LineStyle _source = sourceFreezable as LineStyle;

            this.m_colorRD = _source.m_colorRD;
            this.m_enumAntiAliasing = _source.m_enumAntiAliasing;
            this.m_renderState = _source.m_renderState;
            this.m_enumPattern = _source.m_enumPattern;
            this.m_dWidth = _source.m_dWidth;
            this.m_iPatternScale = _source.m_iPatternScale;
        }

        #endregion
    }
}
