/*
 * Describes one excluded range on an axis, from Begin to End, that is drawn as a fixed pixel gap.
 * It supplies the axis with overlap and containment tests, an ordering for sorting, and the share
 * of the gap lying before or after a value inside the range. The cached m_dDenominator must equal
 * End minus Begin; the constructors, the Begin and End setters, Copy and the deserialization
 * callback each recompute it. The break owns its Fill and LineStyle, disposing them when they are
 * replaced or when it is disposed. The gap calculations give a non-zero result only when the
 * parent node is an AxisX.
 */
using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// Exclude range.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Exclude range")]
    public class ScaleBreak : ChartNode, IComparable<ScaleBreak>
    {
        #region Fields

        internal Double m_dBegin = (double)0.0;

        internal Double m_dEnd = (double)1.0;

        internal Boolean m_bEnabled = true;

        internal Double m_dGap = (Double)10.0;

        internal AxisRangeGapStyle m_style;

        internal Arction.WinForms.Charting.LineStyle m_lineStyle;

        internal Arction.WinForms.Charting.Fill m_fill;

        internal Double m_dDiagonalLineSpacing = (Double)10.0;

        /// <summary>
        /// Not serialized; apart from Copy, no code in this class sets it.
        /// </summary>
        [NonSerialized] internal Int32 m_iHiLoSeriesCount;

        /// <summary>
        /// Cached End minus Begin, used as the divisor in the linear gap math; because it is not
        /// serialized, OnDeserialized restores it.
        /// </summary>
        [NonSerialized] internal Double m_dDenominator = (double)1.0;

        #endregion Fields

        #region - Constructors -
        /// <summary>
        /// Constructor.
        /// </summary>
        public ScaleBreak()
        {
            // No owner is set, but Initialize still creates the Fill and LineStyle with this break
            // as their owner.
            Initialize();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScaleBreak(AxisBase owner)
            : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScaleBreak(AxisBase owner, double begin, double end, float gap) : base(owner)
        {
            m_dBegin = begin;
            m_dEnd = end;
            // The float gap is widened to double and, unlike in the Gap setter, not raised to at
            // least 1.
            m_dGap = gap;
            m_dDenominator = m_dEnd - m_dBegin;
            Initialize();
        }

        /// <summary>
        /// Constructor utility.
        /// </summary>
        private void Initialize()
        {
            // Create Fill.
            m_fill = new Fill(this);
            // Create line style.
            m_lineStyle = new LineStyle(this);
            // Current denominator.
            m_dDenominator = m_dEnd - m_dBegin;
        }
        #endregion

        /// <summary>
        /// See <see cref="IChartNode.Dispose()"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The owned Fill and LineStyle are disposed only on explicit disposal; a call with
            // disposing false reaches only the base.
            if (disposing)
            {
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }

                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets line style.
        /// </summary>
        private void SetLineStyle(LineStyle value)
        {
            // The old style is disposed before the new one is attached, so the replaced object
            // must not be used afterwards; null is accepted and leaves the break without a line
            // style.
            if (m_lineStyle != null) m_lineStyle.Dispose();
            m_lineStyle = value;
            if (m_lineStyle != null)
                m_lineStyle.AddParent(this);
        }

        /// <summary>
        /// Sets fill style.
        /// </summary>
        private void SetFill(Fill value)
        {
            // Same ownership rule as SetLineStyle: dispose the old fill, store the new one and
            // register this break as its parent.
            if (m_fill != null) m_fill.Dispose();
            m_fill = value;
            if (m_fill != null)
                m_fill.AddParent(this);
        }

        /// <summary>
        /// Deserialize event handler.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // m_dDenominator is NonSerialized, so it comes back as 0 and must be recomputed from
            // the restored Begin and End.
            this.m_dDenominator = m_dEnd - m_dBegin;
        }

        /// <summary>
        /// Creates copy.
        /// </summary>
        internal ScaleBreak Copy()
        {
            // The new instance already has a default Fill and LineStyle from Initialize; these are
            // disposed below and replaced with the results of Fill.Copy and LineStyle.Copy.
            ScaleBreak copied = new ScaleBreak();
            copied.m_bEnabled = this.m_bEnabled;
            copied.m_dBegin = this.m_dBegin;
            copied.m_dEnd = this.m_dEnd;
            copied.m_dDenominator = m_dEnd - m_dBegin;
            copied.m_dGap = this.m_dGap;
            if (copied.m_fill != null) copied.m_fill.Dispose();
            copied.m_fill = Fill.Copy(this.m_fill, true);
            if (copied.m_lineStyle != null) copied.m_lineStyle.Dispose();
            copied.m_lineStyle = this.m_lineStyle.Copy();
            copied.m_style = this.m_style;
            copied.m_iHiLoSeriesCount = this.m_iHiLoSeriesCount;
            // The copy is attached to the same parent node as this break.
            copied.AddParent(((IChartNodeInt)this).Parent);
            return copied;
        }

        /// <summary>
        /// Checks if two ranges overlap.
        /// </summary>
        public bool Overlap(ScaleBreak excludeRange)
        {
            // Ranges count as overlapping unless one ends strictly before the other begins, so
            // touching ends overlap: [0,5] and [5,8] give true, while [0,5] and [6,8] give false.
            return !((m_dEnd < excludeRange.m_dBegin) || (excludeRange.m_dEnd < m_dBegin));
        }

        /// <summary>
        /// Checks if range is enclosed into another.
        /// </summary>
        internal bool IsEnclosedIn(double regionMin, double regionMax)
        {
            // Inclusive at both ends: with a region from 0 to 10, a break from 0 to 10 is enclosed
            // but one from 0 to 10.5 is not.
            return (regionMin <= m_dBegin) && (m_dEnd <= regionMax);
        }

        /// <summary>
        /// Calculates relative gap between range's left border and given value.
        /// </summary>
        internal float GetGapFromBegin(double value, out bool drawGap)
        {
            drawGap = false;
            // Any parent other than AxisX, or a value outside Begin..End, returns 0 with drawGap
            // false.
            if (((IChartNodeInt)this).Parent is AxisX)
            {
                AxisX ax = ((IChartNodeInt)this).Parent as AxisX;
                // In the linear case the result is the gap times the share of the range still
                // lying after the value: Begin 0, End 10, Gap 10 and value 4 give (10-4)/10*10 =
                // 6.
                if (m_dBegin <= value && value <= m_dEnd)
                {
                    // At exactly Begin the whole gap is returned and drawGap is set. This also
                    // covers Begin equal to End, so an in-range value never reaches the division
                    // with a zero denominator.
                    if (value == m_dBegin)
                    {
                        drawGap = true;
                        return (float)m_dGap;
                    }
                    else
                    {
                        // Linear or Logarithmic.
                        if (ax.m_scaleType == AxisScaleType.Linear)
                            return (float)((m_dEnd - value) / m_dDenominator * m_dGap);
                        else
                        {
                            // Every scale type other than Linear takes this branch and measures in
                            // log space of the axis log base: base 10, Begin 1, End 100 and value
                            // 10 give logs 0, 2 and 1, so (2-1)/(2-0)*10 = 5.
                            double min = Math.Log(m_dBegin, ax.m_dLogBase);
                            double max = Math.Log(m_dEnd, ax.m_dLogBase);
                            double val = Math.Log(value, ax.m_dLogBase);
                            return (float)((max - val) / (max - min) * m_dGap);
                        }
                    }
                }
            }
            return 0f;
        }

        /// <summary>
        /// Calculates relative gap between range's right border and given value.
        /// </summary>
        internal float GetGapFromEnd(double value, out bool drawGap)
        {
            drawGap = false;
            if (((IChartNodeInt)this).Parent is AxisX)
            {
                AxisX ax = ((IChartNodeInt)this).Parent as AxisX;
                if (m_dBegin <= value && value <= m_dEnd)
                {
                    // Mirror of GetGapFromBegin: the full gap with drawGap at End, otherwise the
                    // gap minus the share after the value, so both results for one value add up to
                    // Gap: Begin 0, End 10, Gap 10 and value 4 give 10 - 6 = 4.
                    if (value == m_dEnd)
                    {
                        drawGap = true;
                        return (float)m_dGap;
                    }
                    else
                    {
                        // Linear or Logarithmic.
                        if (ax.m_scaleType == AxisScaleType.Linear)
                            return (float)(m_dGap - (m_dEnd - value) / m_dDenominator * m_dGap);
                        else
                        {
                            // Log example: base 10, Begin 1, End 100 and value 10 give 10 - 5 = 5.
                            double min = Math.Log(m_dBegin, ax.m_dLogBase);
                            double max = Math.Log(m_dEnd, ax.m_dLogBase);
                            double val = Math.Log(value, ax.m_dLogBase);
                            return (float)(m_dGap - (max - val) / (max - min) * m_dGap);
                        }
                    }
                }
            }
            return 0f;
        }

        /// <summary>
        /// Checks if two breaks have the same range.
        /// </summary>
        internal bool HasSameRange(ScaleBreak br)
        {
            // Compares both ends by exact double equality; Enabled, Gap and the styles are not
            // compared.
            return (m_dBegin == br.m_dBegin && m_dEnd == br.m_dEnd);
        }

        /// <summary>
        /// Implements IComparable interface.
        /// </summary>
        public int CompareTo(ScaleBreak other)
        {
            // Orders by Begin ascending. With equal Begin, this break sorts first only when its
            // End is smaller, and any other equal-Begin pair compares as 0: [1,3] vs [2,4] gives
            // -1, [1,3] vs [1,5] gives -1, and [1,5] vs [1,3] gives 0.
            if ((m_dBegin < other.m_dBegin) || (m_dBegin == other.m_dBegin && m_dEnd < other.m_dEnd))
            {
                return -1;
            }
            else if (m_dBegin == other.m_dBegin)
                return 0;
            return 1;
        }

        public override string ToString()
        {
            // Always returns an empty string rather than the range.
            return "";
        }

        #region Properties

        /// <summary>
        /// Range begin value.
        /// </summary>
        [Description("Range begin value.")]
        [DefaultValue(typeof(double), "0")]
        public double Begin
        {
            get
            {
                return m_dBegin;
            }
            set
            {
                // An equal value is ignored; otherwise the denominator is recomputed before
                // notifying. Begin larger than End leaves a negative denominator, and the gap
                // methods then return 0 for every value because the in-range test fails.
                if (value != m_dBegin)
                {
                    m_dBegin = value;
                    m_dDenominator = m_dEnd - m_dBegin;
                    NotifyPropertyChangedInternalLogic();
                }
            }
        }

        /// <summary>
        /// Range end value.
        /// </summary>
        [Description("Range end value.")]
        [DefaultValue(typeof(double), "0")]
        public double End
        {
            get
            {
                return m_dEnd;
            }
            set
            {
                if (value != m_dEnd)
                {
                    // Same pattern as Begin: store, recompute the denominator, then notify.
                    m_dEnd = value;
                    m_dDenominator = m_dEnd - m_dBegin;
                    NotifyPropertyChangedInternalLogic();
                }
            }
        }

        /// <summary>
        /// Turns range on or off.
        /// </summary>
        [Description("Enabled.")]
        [DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                return m_bEnabled;
            }
            set
            {
                if (value != m_bEnabled)
                {
                    m_bEnabled = value;
                    NotifyPropertyChangedInternalLogic();
                }
            }
        }

        /// <summary>
        /// Range gap in pixels.
        /// </summary>
        [Description("Gap of range in pixels.")]
        [DefaultValue(10f)]
        public double Gap
        {
            get
            {
                return m_dGap;
            }
            set
            {
                double old = m_dGap;
                // Values below 1 become 1: 0.5 and -2 store 1, and 15 stores 15. A notification is
                // raised only if the stored value changed, so setting 0.5 when Gap is already 1
                // raises none.
                if (1 <= value)
                    m_dGap = value;
                else m_dGap = 1;
                if (m_dGap != old)
                    NotifyPropertyChangedInternalLogic();
            }
        }

        /// <summary>
        /// Range gap style.
        /// </summary>
        [DefaultValue(typeof(AxisRangeGapStyle), "None")]
        [Description("Gap style.")]
        public AxisRangeGapStyle Style
        {
            get
            {
                return m_style;
            }
            set
            {
                if (value != m_style)
                {
                    m_style = value;
                    // Style, LineStyle and Fill call NotifyPropertyChanged, while the range,
                    // Enabled and spacing settings call NotifyPropertyChangedInternalLogic.
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Line style.
        /// </summary>
        [Description("Gap line style, if style is diagonal line.")]
        public Arction.WinForms.Charting.LineStyle LineStyle
        {
            get
            {
                return m_lineStyle;
            }
            set
            {
                if (value != m_lineStyle)
                {
                    // Compares by reference: assigning the same instance does nothing, while a
                    // different instance causes the current one to be disposed first.
                    SetLineStyle(value);
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Fill mode.
        /// </summary>
        [Description("Gap Fill. Applicable if Style is set to Fill.")]
        public Arction.WinForms.Charting.Fill Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                if (value != m_fill)
                {
                    SetFill(value);
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Space between lines.
        /// </summary>
        [Description("Gap of lines in pixels. Applied, if fill style is line.")]
        [DefaultValue((double)10)]
        public double DiagonalLineSpacing
        {
            get
            {
                return m_dDiagonalLineSpacing;
            }
            set
            {
                double old = m_dDiagonalLineSpacing;
                // Same lower bound of 1 and change-only notification as Gap.
                if (1 <= value)
                    m_dDiagonalLineSpacing = value;
                else m_dDiagonalLineSpacing = 1;
                if (m_dDiagonalLineSpacing != old)
                    NotifyPropertyChangedInternalLogic();
            }
        }
        #endregion Properties

    }

}
