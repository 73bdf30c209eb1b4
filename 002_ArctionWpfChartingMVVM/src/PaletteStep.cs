/*
 * One step of a ValueRangePalette: a color, a maximum value and a legend-label flag. Each
 * dependency property's change callback copies a differing new value into an internal field and
 * calls ckvgs. Constructors write the fields first and then push them with SetCurrentValue, so
 * those callbacks find equal values and return early. The color is kept both as a WPF Color in
 * m_colorUI and as a rendering ColorRD in m_colorChart, and SetColor updates the two together. The
 * owning palette is cached in m_palette and refreshed whenever yspxo assigns an owner.
 */
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    using System;

    using System.ComponentModel;

    using System.Windows;
    using System.Windows.Media;

    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Palette step.")]
    public class PaletteStep : ChartNode
    {
        /// <summary>
        /// Set only by the internal constructor. The public constructors set m_bIsCreatedByUserCode
        /// instead, and the internal constructor leaves that flag false.
        /// </summary>
        internal bool m_bIsCreatedByPaletteContructor = false;
        internal bool m_bIsCreatedByUserCode = false; // For cosmetic purpose.

        [NonSerialized]
        internal ValueRangePalette m_palette = null;
        /// <summary>
        /// Not serialized; OnDeserialized rebuilds it from m_colorUI.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorChart = Arction.RenderingDefinitions.ColorRD.LightGray;
        internal Color m_colorUI;

        /// <summary>
        /// Gets or sets step color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets step color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "LightGray")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Field copy of MaxValue; its value of 0 matches the property default.
        /// </summary>
        internal double m_dMaxValue = 0;

        /// <summary>
        /// Gets or sets step maximum value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets step maximum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        internal bool m_bShowLegendLabel = true;

        /// <summary>
        /// Show palette step labels.
        /// </summary>
        [Description("Show palette step labels.")]
        [DefaultValue(true)]
        public bool ShowLegendLabel
        {
            get { return (bool)GetValue(ShowLegendLabelProperty); }
            set { SetValue(ShowLegendLabelProperty, value); }
        }

        /// <summary>
        /// m_palette stays null until yspxo assigns an owner.
        /// </summary>
        public PaletteStep() : this(null) { }

        public PaletteStep(ValueRangePalette owner)
            : base(owner)
        {
            m_palette = owner;
            m_bIsCreatedByUserCode = true;

            // The default color starts as LightGray in m_colorChart and is converted with jdozb;
            // SetCurrentValue updates the property without replacing a binding.
            m_colorUI = ExtensionsClass.jdozb(m_colorChart);
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        public PaletteStep(ValueRangePalette owner, Color color, double value)
            : base(owner)
        {
            m_bIsCreatedByUserCode = true;
            m_palette = owner;

            // SetColor fills both color fields before the palette is notified.
            SetColor(color);

            m_dMaxValue = value;
            // The owner must not be null here, since kjwon is called on it.
            m_palette.kjwon();

            // The fields already hold these values, so the change callbacks return early and ckvgs
            // is not called.
            this.SetCurrentValue(MaxValueProperty, m_dMaxValue);
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }



        internal PaletteStep(ValueRangePalette owner, Color color, double value, bool createdByPaletteConstructor) :
            base(owner)
        {
            // Differs from the public constructor only in which creation flag it sets.
            m_bIsCreatedByPaletteContructor = createdByPaletteConstructor;

            SetColor(color);

            m_dMaxValue = value;
            m_palette = owner;
            m_palette.kjwon();

            this.SetCurrentValue(MaxValueProperty, m_dMaxValue);
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        internal void SetColor(Color color)
        {
            m_colorUI = color;
            // m_colorChart is derived from m_colorUI through jdoza, so both should change only
            // through this method.
            m_colorChart = ExtensionsClass.jdoza(m_colorUI);
        }

        protected override void Dispose(bool disposing)
        {
            m_palette = null;
            base.Dispose(disposing);
        }

        internal override bool yspxo(IChartNodeInt owner)
        {
            bool result = base.yspxo(owner);

            // The palette is re-read from xmhzh after the base assigns the owner; an owner that is
            // not a ValueRangePalette leaves it null.
            m_palette = xmhzh as ValueRangePalette;

            return result;
        }

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Rebuilds the non-serialized m_colorChart from the restored m_colorUI.
            this.SetColor(m_colorUI);
        }

        public override String ToString()
        {
            // Every step reports an empty string.
            return "";
        }

        internal static void OnMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaletteStep PaletteStepStep = (PaletteStep)d;
            double newValue = (double)e.NewValue;
            // Skipping equal values keeps constructor pushes from calling ckvgs. NaN never equals
            // itself, so setting NaN calls ckvgs every time.
            if (PaletteStepStep.m_dMaxValue == newValue)
                return;

            PaletteStepStep.m_dMaxValue = newValue;
            PaletteStepStep.ckvgs();
        }

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(ryehn.relyo(5709), typeof(double), typeof(PaletteStep), new PropertyMetadata(0.0, new PropertyChangedCallback(OnMaxValueChanged)));

        internal static void OnShowLegendLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaletteStep PaletteStepStep = (PaletteStep)d;
            var newValue = (bool)e.NewValue;
            if (PaletteStepStep.m_bShowLegendLabel == newValue)
                return;

            PaletteStepStep.m_bShowLegendLabel = newValue;
            PaletteStepStep.ckvgs();
        }

        public static readonly DependencyProperty ShowLegendLabelProperty = DependencyProperty.Register(ryehn.relyo(5716), typeof(bool), typeof(PaletteStep), new PropertyMetadata(true, new PropertyChangedCallback(OnShowLegendLabelChanged)));

        internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaletteStep thisPaletteStep = (PaletteStep)d;
            var newValue = (Color)e.NewValue;
            // Colors use the same equality skip; a new color passes through SetColor so that
            // m_colorChart follows it.
            if (thisPaletteStep.m_colorUI == newValue)
                return;

            thisPaletteStep.SetColor(newValue);
            thisPaletteStep.ckvgs();
        }

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(ryehn.relyo(5699), typeof(Color), typeof(PaletteStep), new PropertyMetadata(Colors.LightGray, new PropertyChangedCallback(OnColorChanged)));

        /// <summary>
        /// A Freezable clone starts from a step with no owner.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Arction.Wpf.ChartingMVVM.PaletteStep();
        }
    }

    /// <summary>
    /// Collection for PaletteSteps.
    /// </summary>
    public class PaletteStepCollection : ChildObjectCollection<PaletteStep>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PaletteStepCollection() :
            base()
        {
        }
    }
}
