/*
 * Describes a span from Begin to End that an X axis leaves out of its scale, shown as a gap of Gap
 * pixels drawn with a chosen style, fill and line style. Each dependency property's change
 * callback copies the new value into an internal m_ field, recomputes m_dRangeLength when Begin or
 * End moves, and calls ckvgs. The overlap tests, the gap math and the comparison read only those
 * m_ fields, not GetValue, so the callbacks must keep the fields in step with the properties.
 * GetGapFromBegin and GetGapFromEnd split the gap in proportion to where a value sits inside the
 * span, on a linear or logarithmic scale per the owning AxisX. ScaleBreaksCollection holds the
 * breaks and throws when items are added to an axis that is not in automatic scroll mode with a
 * linear scale.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    /// <summary>
    /// This class allows chart user to exclude range from axis scale.
    /// It is also possible to specify, if there is gap between scales. There are multiple extra traits to choose from.
    /// </summary>
    /// <remarks>
    /// <para> Exclude range can be added to both axes of the chart (X and Y).</para>
    /// <para> Both the dependency property versions (XAML) and normal <see cref="System.Collections.Generic.List{T}">List(of ScaleBreak)</see> collection of excluded ranges exist.</para>
    /// <para></para><para></para>
    /// <para class="tm_content_header">Features</para>
    /// <list type="bullet">
    /// <item>Create range of values as should be excluded from axis scale.</item>
    /// <item>This may save space and provide additional clarity to specific data.</item>
    /// <item>Multiple ScaleBreak(s) may be added for single axis.</item>
    /// <item>Gap between scales</item>
    /// </list>
    /// <para class="tm_content_header">Related</para>
    /// <para><see cref="Arction.Wpf.ChartingMVVM.Axes.AxisX.ScaleBreaks">AxisX.ScaleBreaks</see> for info.</para>
    /// <para></para>
    /// </remarks>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Exclude range")]
    public class ScaleBreak : ChartNode, System.IComparable<ScaleBreak>
    {




        #region DependencyProperties

        /// <summary>
        /// Start of the excluded span. The getter reads the dependency property, while internal
        /// code reads m_dBegin, which OnBeginChanged keeps equal to it.
        /// </summary>
        [Description("Gets or sets range Begin value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double Begin
        {
            get
            {
                return (double)this.GetValue(BeginProperty);
            }
            set
            {
                this.SetValue(BeginProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Begin dependency property.
        /// </summary>
        public static readonly DependencyProperty BeginProperty = DependencyProperty.Register(
            /* 87742 */ "\xF49A" + "Begin" + "\xF497" + "\xF496" + "\xF497" + "\xF49F",
            typeof(double),
            /* 87742 */ typeof(ScaleBreak),
            /* 87742 */ new PropertyMetadata(0.0, new PropertyChangedCallback(OnBeginChanged)));

        /// <summary>
        /// Returns early when the field already holds the value, so pushing the same value again
        /// does not call ckvgs. Otherwise it stores the value and recomputes the cached length,
        /// e.g. Begin 20 with End 50 gives m_dRangeLength 30, the divisor used by the linear gap
        /// math.
        /// </summary>
        internal static void OnBeginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)d;

            double val = (double)e.NewValue;
            if (scaleBreak.m_dBegin == val)
                return;
            scaleBreak.m_dBegin = val;

            scaleBreak.m_dRangeLength = scaleBreak.m_dEnd - scaleBreak.m_dBegin;

            // Begin, End, Enabled, Gap and DiagonalLineSpacing changes pass 128 to ckvgs, while
            // Style, LineStyle and Fill changes pass 0.
            scaleBreak.ckvgs(128u);
        }

        /// <summary>
        /// End of the excluded span. The metadata default is 0, but m_dEnd starts at 1 and
        /// InitializeStyles pushes it into the property, so a default-built break reads End as 1
        /// and its length as 1.
        /// </summary>
        [Description("Gets or sets range Begin value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double End
        {
            get
            {
                return (double)this.GetValue(EndProperty);
            }
            set
            {
                this.SetValue(EndProperty, value);
            }
        }

        /// <summary>
        /// Identifies the End dependency property.
        /// </summary>
        public static readonly DependencyProperty EndProperty = DependencyProperty.Register(
            /* 87736 */ "\xF49A" + "End" + "\xF497" + "\xF496" + "\xF497" + "\xF49F",
            typeof(double),
            /* 87736 */ typeof(ScaleBreak),
            /* 87736 */ new PropertyMetadata(0.0, new PropertyChangedCallback(OnEndChanged)));

        /// <summary>
        /// Mirrors Begin's callback: it skips equal values, stores the new end and recomputes
        /// m_dRangeLength from the stored begin.
        /// </summary>
        internal static void OnEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)d;

            double val = (double)e.NewValue;
            if (scaleBreak.m_dEnd == val)
                return;
            scaleBreak.m_dEnd = val;

            scaleBreak.m_dRangeLength = scaleBreak.m_dEnd - scaleBreak.m_dBegin;

            scaleBreak.ckvgs(128u);
        }

        /// <summary>
        /// Whether the break is active, copied into m_bEnabled by its change callback.
        /// </summary>
        [Description("Gets or sets if range is enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                return (bool)this.GetValue(EnabledProperty);
            }
            set
            {
                this.SetValue(EnabledProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Enabled dependency property.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register(
            /* 87684 */ "\xF49A" + "Enabled",
            typeof(bool),
            /* 87684 */ typeof(ScaleBreak),
            /* 87684 */ new PropertyMetadata(true, new PropertyChangedCallback(OnEnabledChanged)));

        internal static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)d;

            bool val = (bool)e.NewValue;
            if (scaleBreak.m_bEnabled == val)
                return;
            scaleBreak.m_bEnabled = val;

            scaleBreak.ckvgs(128u);
        }

        /// <summary>
        /// Gap width in pixels. It is registered through ChartNode.ckvgk with CoerceGap, so the
        /// stored value is never 1 or less.
        /// </summary>
        [Description("Gets or sets gap of range in pixels. This is a dependency property.")]
        [DefaultValue(10.0)]
        public double Gap
        {
            get
            {
                return (double)this.GetValue(GapProperty);
            }
            set
            {
                this.SetValue(GapProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Gap dependency property.
        /// </summary>
        public static readonly DependencyProperty GapProperty = ChartNode.ckvgk<double, ScaleBreak>(
            /* 87692 */ "\xF49A" + "Gap", 10.0,
            new PropertyChangedCallback(OnGapChanged),
            new ChartNode.mowsf(CoerceGap), null);

        internal static void OnGapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)d;

            double val = (double)e.NewValue;
            if (scaleBreak.m_dGap == val)
                return;
            scaleBreak.m_dGap = val;

            scaleBreak.ckvgs(128u);
        }

        /// <summary>
        /// Keeps a value only when it is strictly above 1. For example 10 stays 10, while 1, 0.5,
        /// -3 and NaN all become 1.0, because the comparison 1 &lt; NaN is false.
        /// </summary>
        internal static object CoerceGap(DependencyObject d, object baseValue)
        {
            double val = (double)baseValue;

            if (1 < val)
                return val;

            return 1.0;
        }

        /// <summary>
        /// Gap drawing style. A change reaches m_style and calls ckvgs with 0.
        /// </summary>
        [Description("Gets or sets gap style. This is a dependency property.")]
        [DefaultValue(typeof(AxisRangeGapStyle), "None")]
        public AxisRangeGapStyle Style
        {
            get
            {
                return (AxisRangeGapStyle)this.GetValue(StyleProperty);
            }
            set
            {
                this.SetValue(StyleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Style dependency property.
        /// </summary>
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register(
            /* 87688 */ "\xF49A" + "Style" + "\xF49D" + "\xF48E" + "\xF489",
            typeof(AxisRangeGapStyle),
            /* 87688 */ typeof(ScaleBreak),
            /* 87688 */ new PropertyMetadata(AxisRangeGapStyle.None, new PropertyChangedCallback(OnStyleChanged)));

        /// <summary>
        /// Same early-return pattern as the other callbacks: an unchanged value does nothing.
        /// </summary>
        private static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)d;

            AxisRangeGapStyle val = (AxisRangeGapStyle)e.NewValue;
            if (scaleBreak.m_style == val)
                return;
            scaleBreak.m_style = val;

            scaleBreak.ckvgs(0u);
        }

        [Description("Gets or sets gap line style, if style is diagonal line. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get
            {
                return (LineStyle)this.GetValue(LineStyleProperty);
            }
            set
            {
                this.SetValue(LineStyleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the LineStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register(
            /* 87698 */ "\xF49A" + "LineStyle" + "\xF48A" + "\xF48B" + "\xF48E",
            typeof(LineStyle),
            /* 87698 */ typeof(ScaleBreak),
            /* 87698 */ new PropertyMetadata(null, new PropertyChangedCallback(OnLineStyleChanged)));

        /// <summary>
        /// Compares by reference, so assigning the instance already held is ignored. A different
        /// instance, even one with the same settings, goes through SetLineStyle, which disposes the
        /// current one.
        /// </summary>
        internal static void OnLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)d;

            LineStyle val = (LineStyle)e.NewValue;
            if ((object)scaleBreak.m_lineStyle == (object)val)
                return;

            scaleBreak.SetLineStyle(val);

            scaleBreak.ckvgs(0u);
        }

        /// <summary>
        /// Fill used for the gap. Its change goes through SetFill, which disposes the Fill held
        /// before.
        /// </summary>
        [Description("Gets or sets gap Fill. Applicable if Style is set to Fill. This is a dependency property.")]
        public Fill Fill
        {
            get
            {
                return (Fill)this.GetValue(FillProperty);
            }
            set
            {
                this.SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Fill dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            /* 87704 */ "\xF49A" + "Fill",
            typeof(Fill),
            /* 87704 */ typeof(ScaleBreak),
            /* 87704 */ new PropertyMetadata(null, new PropertyChangedCallback(OnFillChanged)));

        internal static void OnFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)d;

            Fill val = (Fill)e.NewValue;
            // Reference comparison, as for LineStyle. Only a different instance triggers the
            // replace-and-dispose path.
            if ((object)scaleBreak.m_fill == (object)val)
                return;

            scaleBreak.SetFill(val);

            scaleBreak.ckvgs(0u);
        }

        /// <summary>
        /// Spacing in pixels between diagonal gap lines. It is coerced with the same above-1 rule
        /// as Gap.
        /// </summary>
        [Description("Gets or sets gap of lines in pixels. Applied, if fill style is line. This is a dependency property.")]
        [DefaultValue(10.0)]
        public double DiagonalLineSpacing
        {
            get
            {
                return (double)this.GetValue(DiagonalLineSpacingProperty);
            }
            set
            {
                this.SetValue(DiagonalLineSpacingProperty, value);
            }
        }

        /// <summary>
        /// Identifies the DiagonalLineSpacing dependency property.
        /// </summary>
        public static readonly DependencyProperty DiagonalLineSpacingProperty = ChartNode.ckvgk<double, ScaleBreak>(
            /* 87907 */ "\xF49A" + "DiagonalLineSpacing", 10.0,
            new PropertyChangedCallback(OnDiagonalLineSpacingChanged),
            new ChartNode.mowsf(CoerceDiagonalLineSpacing), null);

        internal static void OnDiagonalLineSpacingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)d;

            double val = (double)e.NewValue;
            if (scaleBreak.m_dDiagonalLineSpacing == val)
                return;
            scaleBreak.m_dDiagonalLineSpacing = val;

            scaleBreak.ckvgs(128u);
        }

        /// <summary>
        /// Same rule as CoerceGap: 10 stays 10, while 0 or 1 becomes 1.0.
        /// </summary>
        internal static object CoerceDiagonalLineSpacing(DependencyObject d, object baseValue)
        {
            double val = (double)baseValue;

            if (1 < val)
                return val;

            return 1.0;
        }

        #endregion DependencyProperties





        #region Constructors

        /// <summary>
        /// Parameterless form used by CreateInstanceCore and CreateCopy. The fields keep their
        /// initial values Begin 0, End 1 and Gap 10.
        /// </summary>
        public ScaleBreak()
            : base()
        {
            this.InitializeStyles();
        }

        public ScaleBreak(AxisBase owner)
            : base(owner)
        {
            this.InitializeStyles();
        }

        /// <summary>
        /// The float gap is widened to double. For example, owner, 20, 50, 10f gives a span of 30
        /// with a 10-pixel gap.
        /// </summary>
        public ScaleBreak(AxisBase owner, double begin, double end, float gap)
            : base(owner)
        {
            this.m_dBegin = begin;
            this.m_dEnd = end;
            this.m_dGap = gap;
            this.m_dRangeLength = this.m_dEnd - this.m_dBegin;

            // The fields are set before these calls, so each change callback finds its field
            // already equal and returns without calling ckvgs. The value still reaches the
            // dependency property, though it passes through CoerceGap first.
            this.SetCurrentValue(BeginProperty, this.m_dBegin);
            this.SetCurrentValue(EndProperty, this.m_dEnd);
            this.SetCurrentValue(GapProperty, this.m_dGap);

            this.InitializeStyles();
        }

        /// <summary>
        /// Every constructor runs this. It creates a Fill and a LineStyle with this break as their
        /// argument and publishes them through their properties so the getters return them.
        /// </summary>
        private void InitializeStyles()
        {
            this.m_fill = new Fill(this);
            this.m_lineStyle = new LineStyle(this);
            this.m_dRangeLength = this.m_dEnd - this.m_dBegin;

            // Without this line a default-built break would report End 0 from the metadata while
            // m_dEnd is 1. Begin needs no push because the field and the metadata both hold 0.
            this.SetCurrentValue(EndProperty, this.m_dEnd);
            // m_fill already holds this instance, so OnFillChanged returns early. SetFill and
            // yspxo are not called here, and likewise for the line style.
            this.SetCurrentValue(FillProperty, this.m_fill);
            this.SetCurrentValue(LineStyleProperty, this.m_lineStyle);
        }

        /// <summary>
        /// When disposing is true, it disposes the Fill and LineStyle this break currently holds,
        /// then runs the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose managed resources.
                if (this.m_fill != null)
                    this.m_fill.Dispose();
                if (this.m_lineStyle != null)
                    this.m_lineStyle.Dispose();
            }

            // Call base class implementation.
            base.Dispose(disposing);
        }

        #endregion Constructors





        #region Properties

        /// <summary>
        /// Not serialized. CreateCopy carries it over to the copy.
        /// </summary>
        [NonSerialized]
        internal int m_iInternalValue;

        /// <summary>
        /// Cached End minus Begin. It is not serialized, so OnDeserialized rebuilds it from the
        /// restored ends.
        /// </summary>
        [NonSerialized]
        internal double m_dRangeLength = 1;

        /// <summary>
        /// Mirror of Begin, read by Overlap, IsInsideRange, the gap methods and CompareTo.
        /// </summary>
        internal double m_dBegin = 0;

        /// <summary>
        /// Range end.
        /// </summary>
        internal double m_dEnd = 1;

        internal bool m_bEnabled = true;

        /// <summary>
        /// Mirror of Gap in pixels, the amount the gap methods scale.
        /// </summary>
        internal double m_dGap = 10;


        /// <summary>
        /// Line style this break holds. SetLineStyle and Dispose dispose it when it is replaced or
        /// when the break is disposed.
        /// </summary>
        internal LineStyle m_lineStyle;


        internal AxisRangeGapStyle m_style;


        internal Fill m_fill;


        internal double m_dDiagonalLineSpacing = 10;


        #endregion Properties





        #region Methods

        /// <summary>
        /// Disposes the current line style before taking the new one, then calls yspxo with this
        /// break on the new one. Passing null disposes the old style and leaves the field null.
        /// </summary>
        private void SetLineStyle(LineStyle lineStyle)
        {
            if (this.m_lineStyle != null)
                this.m_lineStyle.Dispose();

            this.m_lineStyle = lineStyle;

            if (this.m_lineStyle != null)
            {
                this.m_lineStyle.yspxo(this);
            }
        }

        /// <summary>
        /// Same replace-and-dispose sequence as SetLineStyle, applied to the Fill.
        /// </summary>
        private void SetFill(Fill fill)
        {
            if (this.m_fill != null)
                this.m_fill.Dispose();

            this.m_fill = fill;

            if (this.m_fill != null)
            {
                this.m_fill.yspxo(this);
            }
        }

        /// <summary>
        /// Runs after deserialization. The non-serialized length field does not survive the round
        /// trip, and the gap math divides by it, so it is recomputed from the restored Begin and
        /// End.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            this.m_dRangeLength = this.m_dEnd - this.m_dBegin; // Fixes crash when ScaleBreaks are loaded
        }

        /// <summary>
        /// Builds a copy by writing fields directly instead of setting the dependency properties,
        /// so no change callback or ckvgs call runs for the copied values.
        /// </summary>
        internal ScaleBreak CreateCopy()
        {
            ScaleBreak newRange = new ScaleBreak();
            newRange.m_bEnabled = this.m_bEnabled;
            newRange.m_dBegin = this.m_dBegin;
            newRange.m_dEnd = this.m_dEnd;
            newRange.m_dRangeLength = this.m_dEnd - this.m_dBegin;
            newRange.m_dGap = this.m_dGap;

            // The new break's constructor already created its own Fill. It is disposed here before
            // the cloned one from Fill.yidqq takes its place, and the same happens for the line
            // style below.
            if (newRange.m_fill != null)
                newRange.m_fill.Dispose();
            newRange.m_fill = Fill.yidqq(this.m_fill, true);

            if (newRange.m_lineStyle != null)
                newRange.m_lineStyle.Dispose();
            newRange.m_lineStyle = this.m_lineStyle.btjbm();

            newRange.m_style = this.m_style;


            newRange.m_iInternalValue = this.m_iInternalValue;
            // Attaches the copy to the same parent as this break through yspxo.
            newRange.yspxo(((IChartNodeInt)this).Parent);
            return newRange;
        }

        /// <summary>
        /// Treats both spans as closed intervals, so touching ends count as overlapping. For
        /// example 0..10 against 10..20 returns true, while 0..10 against 11..20 returns false
        /// because 10 &lt; 11.
        /// </summary>
        public bool Overlap(ScaleBreak excludeRange)
        {
            if ((this.m_dEnd < excludeRange.m_dBegin) || (excludeRange.m_dEnd < this.m_dBegin))
                return false;
            return true;
        }

        /// <summary>
        /// True only when the whole span lies within min..max, ends included. For example 5..8 fits
        /// 0..10, while 5..12 does not.
        /// </summary>
        internal bool IsInsideRange(double min, double max)
        {
            return ((min <= this.m_dBegin) && (this.m_dEnd <= max) ? true : false);
        }

        /// <summary>
        /// Returns the part of the gap lying between value and End, in pixels. It returns 0, with
        /// stopAddingGaps false, when the owner is not an AxisX or value is outside Begin..End.
        /// </summary>
        internal float GetGapFromBegin(double value, out bool stopAddingGaps)
        {
            bool result = false;
            stopAddingGaps = result;

            if (this.xmhzh is AxisX)
            {
                AxisX axis = this.xmhzh as AxisX;

                if (this.m_dBegin <= value && value <= this.m_dEnd)
                {
                    // At exactly Begin it returns the full gap and sets stopAddingGaps, so the
                    // caller can stop adding the gaps of further breaks.
                    if (value == this.m_dBegin)
                    {
                        result = true; // Stop Adding gaps
                        stopAddingGaps = result;

                        return (float)this.m_dGap;   // See comment below. This way gap between
                        // first range and previous range equals to gap between first and second first range.
                    }

                    // Linear case: with Begin 20, End 50, length 30 and Gap 10, value 35 gives (50
                    // - 35) / 30 * 10 = 5, and value 50 gives 0.
                    if (axis.m_scaleType == TXAxisScaleType.Linear)
                        return (float)(((this.m_dEnd - value) / m_dRangeLength) * this.m_dGap);
                    else
                    {
                        // Logarithmic case, using the axis log base. With base 10, Begin 10, End
                        // 1000 and Gap 10, value 100 gives (3 - 2) / (3 - 1) * 10 = 5. Math.Log
                        // returns -Infinity for 0 and NaN for negative input, so these values must
                        // be positive.
                        double base10_history_end = Math.Log(this.m_dBegin, axis.m_dLogBase);
                        double base10_right_side = Math.Log(this.m_dEnd, axis.m_dLogBase);

                        double val = Math.Log(value, axis.m_dLogBase);
                        return (float)(((base10_right_side - val) / (base10_right_side - base10_history_end)) * this.m_dGap);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Complement of GetGapFromBegin: the part of the gap between Begin and value. For a value
        /// strictly between the ends, the two results add up to Gap.
        /// </summary>
        internal float GetGapFromEnd(double value, out bool stopAddingGaps)
        {
            bool result = false;
            stopAddingGaps = result;

            if (this.xmhzh is AxisX)
            {
                AxisX axis = this.xmhzh as AxisX;

                if (this.m_dBegin <= value && value <= this.m_dEnd)
                {
                    // At exactly End it returns the full gap and sets stopAddingGaps.
                    if (value == this.m_dEnd)
                    {
                        result = true; // Stop Adding gaps
                        stopAddingGaps = result;

                        return (float)this.m_dGap;   // See comment below. This way gap between
                        // first range and previous range equals to gap between first and second first range.
                    }

                    // Linear case: with Begin 20, End 50 and Gap 10, value 40 gives 10 - (10 / 30)
                    // * 10 = 6.67, and value 20 gives 0.
                    if (axis.m_scaleType == TXAxisScaleType.Linear)
                        return (float)(this.m_dGap - ((this.m_dEnd - value) / m_dRangeLength) * this.m_dGap);
                    else
                    {
                        double base10_history_end = Math.Log(this.m_dBegin, axis.m_dLogBase);
                        double base10_right_side = Math.Log(this.m_dEnd, axis.m_dLogBase);

                        double val = Math.Log(value, axis.m_dLogBase);
                        // Same log ratio as the Begin version, subtracted from Gap. Base 10, Begin
                        // 10, End 1000, value 100 gives 10 - 5 = 5.
                        return (float)(this.m_dGap - ((base10_right_side - val) / (base10_right_side - base10_history_end)) * this.m_dGap);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Exact double equality on both ends, so values that differ only by rounding count as
        /// different ranges.
        /// </summary>
        internal bool HasSameRange(ScaleBreak other)
        {
            return ((this.m_dBegin == other.m_dBegin) && (this.m_dEnd == other.m_dEnd) ? true : false);
        }

        /// <summary>
        /// Orders by Begin, then by End when the Begins are equal. For example 0..5 against 0..10
        /// gives -1, 20..30 against 10..40 gives 1, and equal Begins where this End is not smaller
        /// give 0.
        /// </summary>
        public int CompareTo(ScaleBreak other)
        {
            if ((this.m_dBegin < other.m_dBegin) || ((this.m_dBegin == other.m_dBegin) && (this.m_dEnd < other.m_dEnd)))
                return -1;
            else if (this.m_dBegin == other.m_dBegin)
                return 0;
            else
                return 1;
        }

        #endregion Methods





        /// <summary>
        /// Returns an empty string, so any display that relies on ToString shows nothing for a
        /// break.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Freezable cloning creates the new instance through this method. It gets the default
        /// constructor's fields, Fill and LineStyle.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new ScaleBreak();
        }
    }

    /// <summary>
    /// Collection of breaks for an axis, built on ChildObjectCollection.
    /// </summary>
    public class ScaleBreaksCollection : Arction.Wpf.ChartingMVVM.ChildObjectCollection<ScaleBreak>
    {
        public ScaleBreaksCollection()
            : base()
        {
            this.rqbmw = 1024;
        }

        /// <summary>
        /// Runs on collection changes. Removals and other changes without new items go straight to
        /// the base handler, while additions are checked against the owning axis first.
        /// </summary>
        internal override void ufoge( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            AxisX _axis = rqbmu.Target as AxisX;
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // Adding a break throws unless the axis scroll mode is Automatic. The throw comes
                // before base.ufoge, so the base handling does not run for that change.
                if (_axis.m_enumScrollMode != RXAxisScrollMode.Automatic)
                    throw new System.Exception(
                        /* 87935 */ "" + "\xF494\xF49B\xF494\xF49B\xF494\xF49F\xF490\xF48B\xF494\xF49B\xF495\xF498\xF495\xF48B\xF49D\xF48F\xF48E\xF482\xF7C3\xF7C0\xF795\xF795\xF494\xF49B\xF494\xF49B\xF494\xF49F\xF490\xF48B\xF494\xF49B\xF495\xF498\xF495\xF48B\xF49D\xF48F\xF48E\xF482\xF795\xF795\xF794\xF7C9\xF79P\xFBCD\xFBC0\xFBC0\xFBC7\xFBC7\xFBC2\xFBC8\xFBCD\xFBC9\xFBC7\xFBC7\xFBC9\xFBC6\xFBC2\xFBC8\xFBCT\xFBCT\xFBC9\xFBCU");
                // Adding a break also throws unless the axis scale type is Linear.
                if (_axis.m_scaleType != TXAxisScaleType.Linear)
                    throw new System.Exception(
                        /* 87850 */ "" + "\xF49F\xF4B7\xF4A9\xF4AF\xF4BA\xF4A3\xF4AA\xF495\xF497\xF4AD\xF494\xF4A6\xF497\xF4B8\xF489\xF49A\xF495\xF499\xF4A9\xF49D\xF49E\xF49F\xF4B0\xF498\xF499\xF49F\xF496\xF4B1\xF4A2\xF4B6\xF7C3\xF7C0\xF795\xF785\xF490\xF4A9\xF49D\xF49E\xF49F\xF4B0\xF498\xF499\xF49F\xF496\xF4B1\xF4A2\xF4B6\xF795\xF795\xF794\xF7C9\xF79D\xFBEC\xFBE7\xFBE7\xFBE6\xFBEA\xFBE9\xFBE5\xFBED\xFBEA\xFBE7\xFBE9\xFBF2\xFBF7\xFBF5\xFBE9\xFBE8\xFBEB\xFBEB\xFBEB\xFBE6\xFBE5\xFBE7");
            }
            base.ufoge(sender, e);
        }
    }
}
