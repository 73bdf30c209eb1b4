/*
 * Maps X-axis values to screen pixels and back, lays the axis out into segments, measures how tall
 * the axis band must be, fits the axis range to its series, and moves the range during real-time
 * scrolling while dropping data that has scrolled out. The layout method mhwqh fills the segment
 * lists in qqgto (primary set olkpl, second sweep set olkpm), the shared pixels-per-value ratio
 * qqgto.olkpn.grqcx and the rectangle list qqgtp. When breaks are active, the value/pixel
 * conversions (mhwpr, mhwpw, CoordToValue, mhwqt, mhwqu) read those segments, so they follow the
 * last layout. Scale breaks set by the user are merged by mhwqm into the sorted list qqgua, whose
 * positions are the indexes that segments (acfok) and breaks (qqgvt) refer to. Label, title and
 * tick measurement in mhwqa caches its total in qqgtz until FreeDrawData, mhwqh or deserialization
 * resets it to -1.
 */
using System;
using SharpDX;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.TypeConverters;
using System.Collections.Generic;
using Arction.WinForms.Charting.SeriesXY;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Arction.WinForms.Charting.Extensions;

namespace Arction.WinForms.Charting.Axes
{    
    /// <summary>
    /// X axis class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("X axis class.")]
    public class AxisX : AxisXYBase
	{
        #region fields

        /// <summary>
        /// Rendering objects released by FreeDrawData, which also sets them back to null.
        /// </summary>
        [NonSerialized]
        internal DrawData qqgtd;
        [NonSerialized]
        internal DrawData qqgte;
        [NonSerialized]
        internal DrawData qqgtf;
        [NonSerialized]
        internal DrawData qqgtg;
        /// <summary>
        /// Marked NonSerialized like the other render-time fields. Fit reads qqgth and qqgti only
        /// on the AxisY instances, not on this axis.
        /// </summary>
        [NonSerialized]
        internal eexfl qqgth;
        [NonSerialized]
        internal eexfl qqgti;
        /// <summary>
        /// Pixel span of segment set 0. mhwpl, mhwpm and CoordToValue hit-test against it first, so
        /// where the two rectangles overlap, set 0 wins.
        /// </summary>
        [NonSerialized]
        internal RectangleRD qqgtj;
        /// <summary>
        /// Pixel span of the second segment set. It only counts in hit tests when it is not empty,
        /// so an empty rectangle means there is no second set.
        /// </summary>
        [NonSerialized]
        internal RectangleRD qqgtk;
        /// <summary>
        /// Set to true by ScrollPosition in Scrolling mode when the range has just moved; the other
        /// modes set it to false.
        /// </summary>
        [NonSerialized]
        internal bool qqgtn;
        /// <summary>
        /// mhwqh sets qqgtr and qqgts on its single-segment path: the primary label settings and
        /// the primary segment. mhwqv compares segments against qqgts.
        /// </summary>
        [NonSerialized]
        internal eexgb qqgtr;
        [NonSerialized]
        internal eexgc qqgts;
        /// <summary>
        /// Value offsets stored by qtbcl when a pan first pulls the axis minimum (qqgtt) or maximum
        /// (qqgtu) into a scale break. Later pan steps add break-rate movement on top of them.
        /// </summary>
        [NonSerialized]
        internal double qqgtt;
        [NonSerialized]
        internal double qqgtu;
        /// <summary>
        /// Title height and units height in pixels, stored by mhwqa. Either is zero when its title
        /// is hidden.
        /// </summary>
        [NonSerialized]
        internal float qqgtv;
        [NonSerialized]
        internal float qqgtw;
        [NonSerialized]
        internal float qqgtx;
        /// <summary>
        /// Merged, sorted list of enabled breaks built by mhwqm from the user's list. A segment's
        /// acfok and a break's qqgvt are indexes into it.
        /// </summary>
        [NonSerialized]
        internal List<ScaleBreak> qqgua;
        [NonSerialized]
        internal int qqgub;
        internal Triggering m_triggering;
        internal XAxisScrollMode m_enumScrollMode;
        internal double m_dScrollPos;
        internal double m_dScrollingGapPercents;
        internal AxisXTitle m_title;
        internal AxisXTitle m_units;
        [NonSerialized]
        internal List<DrawData> qqgsz = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> qqgta = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> qqgtb = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> qqgtc = new List<DrawData>();
        /// <summary>
        /// qqgtl and qqgtm use -1 as the unset value. mhwqh resets qqgtl to -1 and sets it to 0
        /// once the range is positive.
        /// </summary>
        [NonSerialized]
        internal int qqgtl = -1;
        [NonSerialized]
        internal int qqgtm = -1;
        /// <summary>
        /// Per-axis layout state: the segment lists olkpl and olkpm, the label settings olkpn and
        /// olkpo, and the flags olkpp and olkpq that qtbcl uses to track panning inside a break.
        /// </summary>
        [NonSerialized]
        internal eexga qqgto = new eexga();
        /// <summary>
        /// Pixel rectangles of the segments, rebuilt in the order mhwqh lays the segments out.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> qqgtp = new List<RectangleRD>();
        [NonSerialized]
        internal eexga qqgtq = new eexga();
        /// <summary>
        /// Measured label widths, one per tick label, plus the end-point labels when they are
        /// shown. mhwqa fills it and mhwqh clears it.
        /// </summary>
        [NonSerialized]
        internal List<float> qqgty = new List<float>();
        /// <summary>
        /// Cached total axis height from mhwqa. A negative value means it must be measured again.
        /// </summary>
        [NonSerialized]
        internal float qqgtz = -1f;
        internal double m_dSteppingInterval = 1.0;
        internal double m_dSweepingGapPercents = 5.0;
        internal double m_dPositionInPercents = 100.0;
        internal AlignmentVertical m_enumAlignment = AlignmentVertical.Bottom;
        internal Alignment m_enumLabelsPos = Alignment.Far;
        internal int m_iGridSegmentIndex = -1;
        internal XAxisExplicitAutoPlacementSide m_eExplicitAutoPlacementSide = XAxisExplicitAutoPlacementSide.Bottom;
        /// <summary>
        /// The user's own break objects. Layout and conversions use the merged qqgua instead.
        /// </summary>
        internal List<ScaleBreak> m_listScaleBreaksFromUser = new List<ScaleBreak>();

        #endregion

        #region constructors

        /// <summary>
        /// AxisX constructor.
        /// </summary>
        public AxisX(ViewXY owner):base(owner)
        {
            // Construct must run first: it sets m_valueType to Number, which ApplyLabelFormats
            // reads to choose between the time and number formats.
            Construct();

            ApplyLabelFormats();
        }

        /// <summary>
        /// AxisX constructor.
        /// </summary>
        public AxisX()
        {
            Construct();

            ApplyLabelFormats();
        }

        #endregion
        private void ApplyLabelFormats()
        {
            // Time and DateTime axes format their labels with the time format string, all others
            // with the number format.
            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
            {
                qqgri = m_strLabelsTimeFormat;
            }
            else
            {
                qqgri = m_strLabelsNumberFormat;
            }

            qqgqs = m_strLabelsTimeFormat;

            // An empty user format falls back to a fixed library string for both label sets, so
            // the label sets never hold an empty number format.
            if (!string.IsNullOrEmpty(m_strLabelsNumberFormat))
            {
                qqgto.olkpn.grqcu = m_strLabelsNumberFormat;
                qqgto.olkpo.grqcu = m_strLabelsNumberFormat;
            }
            else
            {
                qqgto.olkpn.grqcu = eexkz.snhnm(23568);
                qqgto.olkpo.grqcu = eexkz.snhnm(23568);
            }
            // Same fallback for the time format, applied to both the primary and the second label
            // set.
            if (!string.IsNullOrEmpty(m_strLabelsTimeFormat))
            {
                qqgto.olkpn.grqcv = m_strLabelsTimeFormat;
                qqgto.olkpo.grqcv = m_strLabelsTimeFormat;
            }
            else
            {
                qqgto.olkpn.grqcv = eexkz.snhnm(23572);
                qqgto.olkpo.grqcv = eexkz.snhnm(23572);
            }

        }

        protected override void Dispose(bool disposing)
        {
            // Child objects and rendering resources are released only on an explicit dispose. The
            // references are cleared on both paths.
            if (disposing)
            {
                FreeDrawData();

                if (m_title != null) m_title.Dispose();
                if (m_triggering != null) m_triggering.Dispose();
                if (m_units != null) m_units.Dispose();
                if (qqgua != null)
                {
                    // qqgua holds the merged break entries created by mhwqm, so it is handed to
                    // ExtensionsClass.xcxdm separately from the user's list.
                    ExtensionsClass.xcxdm(qqgua);
                }
            }

            m_title = null;
            m_triggering = null;
            m_units = null;
         
            base.Dispose(disposing);
        }

        /// <summary>
        /// CreateTitle method.
        /// </summary>
        protected virtual void CreateTitle()
        {
            // Any previous title is disposed before it is replaced, so calling this again does not
            // leave the old title attached.
            if (m_title != null) m_title.Dispose();
            m_title = new AxisXTitle((IChartNode)this);
        }

        /// <summary>
        /// CreateUnits.
        /// </summary>
        protected virtual void CreateUnits()
        {
            // Units text starts hidden, horizontal, 25 pixels from the axis and aligned to the
            // bottom right, with its shadow off.
            m_units = new AxisXTitle((IChartNode)this, eexea.rdajx);

            m_units.m_strTitleText = eexkz.snhnm(23565);

            m_units.m_dAngle = 0;
            m_units.m_bVisible = false;
            ChartTools.wxpnd(ref m_units.m_colorUI, DefaultColors.AxisUnits, ref m_units.qqfef);
            m_units.m_shadow.m_style = TextShadowStyle.Off;
            m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
            m_units.m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Right;

            m_units.m_iDistanceFromAxis = 25;
        }
               
        /// <summary>
        /// CreateScaleNib method.
        /// </summary>
        protected override void CreateScaleNib()
        {
            base.CreateScaleNib();
            // The scale nib of an X axis is wider than it is tall: 8 by 3.
            m_scaleNib.m_size.m_dHeight = 3;
            m_scaleNib.m_size.m_dWidth = 8;
        }

        private void CreateTriggering()
        {
            m_triggering = new Triggering(this);
        }

        /// <summary>
        /// CreateMajorTickStyle method.
        /// </summary>
        protected override void CreateMajorTickStyle()
        {
            base.CreateMajorTickStyle();
            // Far-aligned ticks count with their full length in the height computed by mhwqa.
            // Center-aligned ticks count with half their length.
            m_majorTickStyle.m_enumAlignment = Alignment.Far;
        }        

        /// <summary>
        /// CreateMinorTickStyle method.
        /// </summary>
        protected override void CreateMinorTickStyle()
        {
            base.CreateMinorTickStyle();
            m_minorTickStyle.m_enumAlignment = Alignment.Far;
        }

        #region [Serialization]
        /// <summary>
        /// Field initializers do not run when an object is deserialized, so every NonSerialized
        /// list and helper would be null. They are rebuilt here, and the -1 sentinels are restored
        /// so the first draw measures everything again.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            qqgsz = new List<DrawData>();
            qqgta = new List<DrawData>();
            qqgtb = new List<DrawData>();
            qqgtc = new List<DrawData>();
            qqgty = new List<float>();
            qqgto = new eexga();
            qqgtp = new List<RectangleRD>();
            qqgtj = default(RectangleRD);
            qqgtk = default(RectangleRD);
            qqgtl = -1;
            qqgtm = -1;
            // -1 forces mhwqa to measure the axis height again instead of returning a stale cache.
            qqgtz = -1;
            qqgtq = new eexga();
        }
        #endregion

        private void SetTriggering(Triggering triggering)
        {
            // The old object is disposed only when a different one replaces it, so assigning the
            // same instance again keeps it alive.
            if (m_triggering != null && !ReferenceEquals(m_triggering, triggering)) m_triggering.Dispose();
            m_triggering = triggering;
            // A null assignment is never kept: a fresh default Triggering is created instead, so
            // ScrollPosition can always call m_triggering in Triggering mode.
            if (m_triggering != null) m_triggering.ylogk(this);
            else CreateTriggering();
        }
        private void SetTitle(AxisXTitle title)
        {
            // Unlike triggering, null is kept as it is, and the code that measures and frees the
            // title checks for null.
            if (m_title != null && !ReferenceEquals(m_title, title)) m_title.Dispose();
            m_title = title;
            if (m_title != null) m_title.ylogk(this);
        }
        private void SetUnits(AxisXTitle units)
        {
            if (m_units != null && !ReferenceEquals(m_units, units)) m_units.Dispose();
            m_units = units;
            if (m_units != null) m_units.ylogk(this);
        }
        private void SetGridSegmentIndex(int index)
        {
            // Every value below -1 collapses to -1, the "no segment" marker. For example -5
            // becomes -1, while 0 and above are kept.
            if (index < -1) m_iGridSegmentIndex = -1;
            else m_iGridSegmentIndex = index;
        }

		/// <summary>
		/// Picks the label settings for the segment set (0 is the primary set, any other value the
		/// sweep set), stores the division step in grqcw, and asks mdksk for the tick values and
		/// the label format between minimum and maximum.
		/// </summary>
		internal double[] mhwpi(int axisWidth, int segmentSet, out string labelFormat, double minimum, double maximum)
		{
			eexgb labels = null;
			if (segmentSet == 0)
			{
				labels = qqgto.olkpn;
			}
			else
			{
				labels = qqgto.olkpo;
			}
			int divCount = 1;
			// With automatic spacing the step comes from the measured label width in mhwpj.
			// Otherwise mdksi chooses it.
			if (m_bAutoDivSpacing)
			{
				labels.grqcw = mhwpj(axisWidth, out divCount, minimum, maximum);
			}
			else
			{
				labels.grqcw = mdksi(minimum, maximum, axisWidth, out divCount);
			}
			return mdksk(labels.grqcw, minimum, maximum, out labelFormat);
		}

		/// <summary>
		/// Fits as many divisions as the labels allow. For example axisWidth 600, label width qqgql
		/// 40 and a 50 percent gap give 600 / 60 = 10 divisions, so a 0..100 range gets a step of
		/// 10.
		/// </summary>
		internal double mhwpj(int axisWidth, out int divCount, double minimum, double maximum)
		{
			int count = (int)((double)axisWidth / ((double)qqgql * (100.0 + m_dAutoDivSpacePercent) / 100.0));
			double step;
			// With room for at most one label the step spans the whole range, so only the ends are
			// labelled.
			if (count <= 1)
			{
				step = maximum - minimum;
			}
			else
			{
				step = (maximum - minimum) / (double)count;
			}
			// The step is made positive and never smaller than m_cdDIT, which keeps the tick loop
			// from stalling on a tiny or reversed range.
			step = Math.Max(Math.Abs(step), m_cdDIT);
			divCount = count;
			// When the maximum lies on a step, one more division is counted for the tick at the
			// end. For example 100 % 10 = 0, so divCount becomes 11.
			if (maximum % step < m_cdDIT)
			{
				divCount++;
			}
			return step;
		}

		internal override void FreeDrawData()
		{
			// Releases the base rendering data, this axis's own lists and objects, and those of
			// the title, triggering and units.
			base.FreeDrawData();
			DrawData.Dispose((object)qqgta);
			DrawData.Dispose((object)qqgtc);
			ExtensionsClass.xcxec(qqgte);
			ExtensionsClass.xcxec(qqgtg);
			ExtensionsClass.xcxec(qqgtd);
			ExtensionsClass.xcxec(qqgtf);
			DrawData.Dispose((object)qqgsz);
			DrawData.Dispose((object)qqgtb);
			if (m_title != null)
			{
				m_title.FreeDrawData();
			}
			if (m_triggering != null)
			{
				m_triggering.ajccs();
			}
			if (m_units != null)
			{
				m_units.FreeDrawData();
			}
			qqgte = null;
			qqgtg = null;
			qqgtd = null;
			qqgtf = null;
			// Resetting the cached height makes the next call to mhwqa measure again after the
			// rendering data was freed.
			qqgtz = -1f;
		}

		/// <summary>
		/// Estimates the pixel width of the widest label by formatting the axis maximum and
		/// measuring that text with the label font. The result becomes qqgql, the label width mhwpj
		/// divides the axis by.
		/// </summary>
		internal int mhwpk(bool measureScaled)
		{
			string text;
			if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
			{
				// The format comes from mdkso for the visible span, so the sample text has the
				// same shape as the real labels.
				string format = AxisBase.mdkso(m_dMaximum - m_dMinimum);
				if (m_dMaximum >= 0.0)
				{
					DateTime dateTime = DateTime.MaxValue;
					try
					{
						double dMaximum = m_dMaximum;
						DateTime maxValue = DateTime.MaxValue;
						// DateTime.MaxValue.Second is 59, so the maximum is converted to a date
						// only up to 59. Above that, DateTime.MaxValue formatted with the same
						// format is what gets measured.
						if (dMaximum <= (double)maxValue.Second)
						{
							TimeSpan value = TimeSpan.FromSeconds(m_dMaximum);
							dateTime = new DateTime(value.Ticks);
						}
					}
					catch
					{
					}
					text = dateTime.ToString(format);
				}
				else
				{
					// Negative maxima are measured as a fixed prefix followed by the magnitude, so
					// the sign's width is included.
					DateTime negativeDateTime = DateTime.MaxValue;
					try
					{
						double negatedMaximum = (0.0 - m_dMaximum);
						DateTime maxValue = DateTime.MaxValue;
						if (negatedMaximum <= (double)maxValue.Second)
						{
							negativeDateTime = new DateTime(TimeSpan.FromSeconds(0.0 - m_dMaximum).Ticks);
						}
					}
					catch
					{
					}
					text = eexkz.snhnm(23555) + negativeDateTime.ToString(format);
				}
			}
			else if (m_valueType == AxisValueType.Number)
			{
				text = m_dMaximum.ToString(eexkz.snhnm(23557));
			}
			else
			{
				text = FormatAxisValue(m_dMaximum, "", eexkz.snhnm(23610), true);
			}
			// Without a chart or renderer nothing can be measured, and 20 pixels is the fallback
			// width.
			if (qqfed == null)
			{
				return 20;
			}
			if (qqfed.m_rd == null)
			{
				return 20;
			}
			Vector2 dir = new Vector2(1f, 0f);
			RectangleRD rectangleRD = RectangleRD.Empty;
			rectangleRD = ((!measureScaled) ? qqfed.dsvcm(text, qqgro) : qqfed.dsvcm(text, qqgro));
			// eexgn.ympcy turns the text rectangle, the label angle and the horizontal direction
			// into a length, and Math.Ceiling rounds it up to whole pixels.
			return (int)Math.Ceiling(eexgn.ympcy(rectangleRD, m_dLabelsAngle, dir));
		}

		/// <summary>
		/// Hit-tests a pixel column: -1 outside the plot margins, 0 inside the primary set's span
		/// qqgtj, 1 inside a non-empty second span qqgtk, and -1 in any other spot.
		/// </summary>
		internal int mhwpl(int x)
		{
			if (qqfed == null || qqfed.m_viewXY == null)
			{
				return -1;
			}
			if (x < qqfed.m_viewXY.m_iMarginLeft || x > qqfed.dsuza - qqfed.m_viewXY.m_iMarginRight)
			{
				return -1;
			}
			if (x >= qqgtj.X && x <= qqgtj.Right)
			{
				return 0;
			}
			if (x >= qqgtk.X && x <= qqgtk.Right && !qqgtk.IsEmpty)
			{
				return 1;
			}
			return -1;
		}

		/// <summary>
		/// The same test as mhwpl on a float position, without the check against the plot margins.
		/// </summary>
		internal int mhwpm(float x)
		{
			if (x >= qqgtj.X && x <= qqgtj.Right)
			{
				return 0;
			}
			if (x >= qqgtk.X && x <= qqgtk.Right && !qqgtk.IsEmpty)
			{
				return 1;
			}
			return -1;
		}

		/// <summary>
		/// CoordToValue method.
		/// </summary>
		public bool CoordToValue(int xCoord, out double xValue, bool rangeValidation, bool UseDIP = true)
		{
			// The output is 0 when the method returns early, so callers must check the returned
			// bool before using it.
			xValue = 0.0;
			if (qqfed == null || qqfed.m_viewXY == null)
			{
				return false;
			}
			if (UseDIP)
			{
				// Device-independent input is turned into physical pixels by multiplying by
				// qqfed.dsvbr. ValueToCoordD does the opposite conversion.
				xCoord = (int)((float)xCoord * qqfed.dsvbr);
			}
			int left = qqfed.m_viewXY.m_iMarginLeft;
			int right = qqfed.dsuza - qqfed.m_viewXY.m_iMarginRight;
			// With validation, points left or right of the plot snap to the axis end on that side,
			// honouring reversal, and the call reports false.
			if (rangeValidation)
			{
				if (xCoord < left)
				{
					xValue = (m_bReversed ? m_dMaximum : m_dMinimum);
					return false;
				}
				if (xCoord >= right)
				{
					xValue = (m_bReversed ? m_dMinimum : m_dMaximum);
					return false;
				}
			}
			double dMaximum = m_dMaximum;
			double dMinimum = m_dMinimum;
			// The pixel span is one less than the plot width, so the leftmost pixel maps to the
			// minimum and the last pixel to the maximum. For example left 50 and right 650 give
			// 599 pixels.
			double width = right - 1 - left;
			int segmentSet = 0;
			if (xCoord >= qqgtj.X && xCoord <= qqgtj.Right)
			{
				segmentSet = 0;
			}
			else if (xCoord >= qqgtk.X && xCoord <= qqgtk.Right && !qqgtk.IsEmpty)
			{
				double range = m_dMaximum - m_dMinimum;
				dMaximum = m_dMaximum + range;
				dMinimum = m_dMinimum + range;
				segmentSet = 1;
			}
			else if (rangeValidation)
			{
				return false;
			}
			eexgc segment = null;
			// With active breaks, the segment under the pixel supplies its own value range and
			// rectangle. right is set to the segment's right edge plus one, so right - 1 - left in
			// the log branch equals the segment width minus one.
			if (mhwpn(xCoord, segmentSet, out segment))
			{
				if (segment != null)
				{
					dMinimum = segment.acfog;
					dMaximum = segment.acfoh;
					width = segment.acfol.Width - 1f;
					left = (int)segment.acfol.Left;
					right = (int)segment.acfol.Right + 1;
				}
				else
				{
					// The pixel lies in a break gap, which has no single value, so NaN is
					// returned.
					xValue = double.NaN;
					return false;
				}
			}
			// Linear interpolation. For example left 50, width 599 and range 0..599 give 1 value
			// per pixel, so x = 150 maps to 100, or to 499 when the axis is reversed.
			if (m_scaleType == ScaleType.Linear)
			{
				double valuePerPixel = 0.0;
				if (width != 0.0)
				{
					valuePerPixel = (dMaximum - dMinimum) / width;
				}
				if (m_bReversed)
				{
					xValue = dMaximum - ((double)xCoord - (double)left) * valuePerPixel;
				}
				else
				{
					xValue = dMinimum + ((double)xCoord - (double)left) * valuePerPixel;
				}
			}
			else
			{
				// Log scales interpolate the mdksj values of the ends and raise m_dLogBase to the
				// result with Math.Pow.
				double logMin = mdksj(dMinimum);
				double logMax = mdksj(dMaximum);
				double logWidth = right - 1 - left;
				if (m_bReversed)
				{
					double y = logMax - ((double)xCoord - (double)left) * (logMax - logMin) / logWidth;
					xValue = Math.Pow(m_dLogBase, y);
				}
				else
				{
					double y = logMin + ((double)xCoord - (double)left) * (logMax - logMin) / logWidth;
					xValue = Math.Pow(m_dLogBase, y);
				}
			}
			// Values are clamped to the segment's range only for break segments under validation,
			// since rounding at segment edges can step slightly outside.
			if (segment != null && rangeValidation)
			{
				if (xValue < dMinimum)
				{
					xValue = dMinimum;
				}
				else if (dMaximum < xValue)
				{
					xValue = dMaximum;
				}
			}
			return true;
		}

		/// <summary>
		/// Finds the break segment under pixel x for a segment set. It returns false when no break
		/// overlaps that set's range. It returns true with a null segment when x falls in a gap
		/// between segments.
		/// </summary>
		internal bool mhwpn(int x, int segmentSet, out eexgc segment)
		{
			bool result = false;
			segment = null;
			if (qqgua != null && 0 < qqgua.Count)
			{
				result = mhwpo(segmentSet);
				List<eexgc> list = null;
				list = ((segmentSet == 0) ? qqgto.olkpl : qqgto.olkpm);
				if (list != null && 0 < list.Count)
				{
					// Pixels beyond the laid-out segments attach to the nearest end segment. On a
					// reversed axis the last segment is drawn leftmost, so the checks are
					// mirrored.
					if (m_bReversed)
					{
						if ((float)x < list[list.Count - 1].acfol.X)
						{
							segment = list[list.Count - 1];
							return true;
						}
						if (list[0].acfol.Right < (float)x)
						{
							segment = list[0];
							return true;
						}
					}
					else
					{
						if ((float)x < list[0].acfol.X)
						{
							segment = list[0];
							return true;
						}
						if (list[list.Count - 1].acfol.Right < (float)x)
						{
							segment = list[list.Count - 1];
							return true;
						}
					}
					foreach (eexgc item in list)
					{
						// Segment edges are widened by half a pixel and truncated, so a pixel on a
						// rounded boundary still hits a segment.
						if ((double)((int)(item.acfol.Left - 0.5f)) <= (double)x && (double)x <= (double)((int)(item.acfol.Right + 0.5f)))
						{
							segment = item;
							return true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reports whether any enabled break overlaps the value range of a segment set. For set 1
		/// the range moves up one full range, so 0..100 is tested as 100..200.
		/// </summary>
		internal bool mhwpo(int segmentSet)
		{
			if (qqgua != null && 0 < qqgua.Count)
			{
				double minimum = m_dMinimum;
				double maximum = m_dMaximum;
				if (segmentSet == 1)
				{
					double range = m_dMaximum - m_dMinimum;
					minimum += range;
					maximum = minimum + range;
				}
				foreach (ScaleBreak item in qqgua)
				{
					if (item.m_bEnabled && maximum >= item.m_dBegin && item.m_dEnd >= minimum)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True if any break in the merged list is enabled, whatever the visible range. ScrollMode
		/// uses it to refuse scrolling modes.
		/// </summary>
		internal bool mhwpp()
		{
			if (qqgua != null)
			{
				foreach (ScaleBreak item in qqgua)
				{
					if (item.m_bEnabled)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// CoordsToValues method.
		/// </summary>
		public bool CoordsToValues(int[] xCoords, out double[] xValues, bool UseDIP = true)
		{
			// The scaler works on its own copy of the array (Clone) before scaling, so the
			// caller's coordinates are never changed.
			CoordScaler scaler = new CoordScaler();
			scaler.Coords = xCoords;
			xValues = null;
			if (qqfed == null || qqfed.m_viewXY == null || scaler.Coords == null)
			{
				return false;
			}
			// Scaling runs only when qqfed.dsvbr differs from 1 and DIP input was requested. Each
			// index is scaled in parallel with the options held in eexgo.kdxmq.
			if (!(qqfed.dsvbr == 1f) & UseDIP)
			{
				int coordCount = scaler.Coords.Length;
				scaler.Coords = (int[])scaler.Coords.Clone();
				scaler.Scale = qqfed.dsvbr;
				Parallel.For(0, coordCount, eexgo.kdxmq, scaler.ScaleCoord);
			}
			int count = scaler.Coords.Length;
			xValues = new double[count];
			double dMaximum = m_dMaximum;
			double dMinimum = m_dMinimum;
			// Breaks are checked for segment set 0 only, so this batch conversion never maps into
			// the sweep set.
			bool hasBreaks = mhwpo(0);
			int segmentSet = 0;
			int left = qqfed.m_viewXY.m_iMarginLeft;
			if (m_scaleType == ScaleType.Linear)
			{
				double valuePerPixel = 0.0;
				double width = qqfed.dsuza - 1 - qqfed.m_viewXY.m_iMarginLeft - qqfed.m_viewXY.m_iMarginRight;
				if (width != 0.0)
				{
					valuePerPixel = (dMaximum - dMinimum) / width;
				}
				// The whole-axis ratio is kept aside because, with breaks, each point may replace
				// valuePerPixel with its segment's ratio. Points that hit no break segment fall
				// back to the saved value.
				double axisValuePerPixel = valuePerPixel;
				if (hasBreaks)
				{
					for (int i = 0; i < count; i++)
					{
						eexgc segment = null;
						// Each point that hits a segment uses that segment's range, left edge and
						// width, and the result is clamped to the segment's range. A point in a
						// gap becomes NaN, as in CoordToValue.
						if (mhwpn(scaler.Coords[i], segmentSet, out segment))
						{
							if (segment != null)
							{
								dMinimum = segment.acfog;
								dMaximum = segment.acfoh;
								width = segment.acfol.Width;
								left = (int)segment.acfol.Left;
								if (width != 0.0)
								{
									valuePerPixel = (dMaximum - dMinimum) / width;
								}
								if (m_bReversed)
								{
									xValues[i] = dMaximum - ((double)scaler.Coords[i] - (double)left) * valuePerPixel;
								}
								else
								{
									xValues[i] = dMinimum + ((double)scaler.Coords[i] - (double)left) * valuePerPixel;
								}
								if (xValues[i] < dMinimum)
								{
									xValues[i] = dMinimum;
								}
								else if (dMaximum < xValues[i])
								{
									xValues[i] = dMaximum;
								}
							}
							else
							{
								xValues[i] = double.NaN;
							}
						}
						else if (m_bReversed)
						{
							xValues[i] = m_dMaximum - ((double)scaler.Coords[i] - (double)qqfed.m_viewXY.m_iMarginLeft) * axisValuePerPixel;
						}
						else
						{
							xValues[i] = m_dMinimum + ((double)scaler.Coords[i] - (double)qqfed.m_viewXY.m_iMarginLeft) * axisValuePerPixel;
						}
					}
				}
				else if (m_bReversed)
				{
					// Without breaks a single ratio from the left margin covers every point, for
					// example 1 value per pixel on a 599-pixel, 0..599 axis.
					for (int j = 0; j < count; j++)
					{
						xValues[j] = dMaximum - ((double)scaler.Coords[j] - (double)left) * valuePerPixel;
					}
				}
				else
				{
					for (int k = 0; k < count; k++)
					{
						xValues[k] = dMinimum + ((double)scaler.Coords[k] - (double)left) * valuePerPixel;
					}
				}
			}
			else
			{
				// Log scales interpolate linearly between the mdksj values of the ends and then
				// apply Math.Pow with m_dLogBase.
				double logMin = mdksj(dMinimum);
				double logMax = mdksj(dMaximum);
				if (hasBreaks)
				{
					for (int l = 0; l < count; l++)
					{
						eexgc segment = null;
						double width = qqfed.dsuza - 1 - qqfed.m_viewXY.m_iMarginLeft - qqfed.m_viewXY.m_iMarginRight;
						if (mhwpn(scaler.Coords[l], segmentSet, out segment))
						{
							if (segment != null)
							{
								dMinimum = segment.acfog;
								dMaximum = segment.acfoh;
								logMin = mdksj(dMinimum);
								logMax = mdksj(dMaximum);
								left = (int)segment.acfol.Left;
								width = segment.acfol.Width - 1f;
								if (m_bReversed)
								{
									double y = logMax - ((double)scaler.Coords[l] - (double)left) * (logMax - logMin) / width;
									xValues[l] = Math.Pow(m_dLogBase, y);
								}
								else
								{
									double y = logMin + ((double)scaler.Coords[l] - (double)left) * (logMax - logMin) / width;
									xValues[l] = Math.Pow(m_dLogBase, y);
								}
								if (xValues[l] < dMinimum)
								{
									xValues[l] = dMinimum;
								}
								else if (dMaximum < xValues[l])
								{
									xValues[l] = dMaximum;
								}
							}
							else
							{
								xValues[l] = double.NaN;
							}
						}
						else if (m_bReversed)
						{
							double y = logMax - ((double)scaler.Coords[l] - (double)left) * (logMax - logMin) / width;
							xValues[l] = Math.Pow(m_dLogBase, y);
						}
						else
						{
							double y = logMin + ((double)scaler.Coords[l] - (double)left) * (logMax - logMin) / width;
							xValues[l] = Math.Pow(m_dLogBase, y);
						}
					}
				}
				else
				{
					double width = qqfed.dsuza - 1 - qqfed.m_viewXY.m_iMarginLeft - qqfed.m_viewXY.m_iMarginRight;
					if (m_bReversed)
					{
						for (int m = 0; m < count; m++)
						{
							double y = logMax - ((double)scaler.Coords[m] - (double)qqfed.m_viewXY.m_iMarginLeft) * (logMax - logMin) / width;
							xValues[m] = Math.Pow(m_dLogBase, y);
						}
					}
					else
					{
						for (int n = 0; n < count; n++)
						{
							double y = logMin + ((double)scaler.Coords[n] - (double)qqfed.m_viewXY.m_iMarginLeft) * (logMax - logMin) / width;
							xValues[n] = Math.Pow(m_dLogBase, y);
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// ValueToCoord method.
		/// </summary>
		public float ValueToCoord(double xValue, bool UseDIP = true)
		{
			// The double result of ValueToCoordD is cast to float, so DIP conversion applies here
			// too unless UseDIP is false.
			return (float)ValueToCoordD(xValue, UseDIP);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal int mhwpq(double value, bool extrapolateInBreak = false, eexgc segment = null)
		{
			if (!m_bReversed)
			{
				return (int)(mhwpr(value, extrapolateInBreak, segment) + 0.5);
			}
			return (int)(mhwpr(value, extrapolateInBreak, segment) + 0.5) - 1;
		}

		/// <summary>
		/// Maps a value to a physical pixel. With breaks it searches the primary segments and the
		/// breaks; otherwise it uses one ratio over the whole plot. Without a view it returns 0.
		/// </summary>
		internal float mhwpr(double value, bool extrapolateInBreak = false, eexgc segment = null)
		{
			if (qqfed == null || qqfed.m_viewXY == null)
			{
				return 0f;
			}
			double dAxisRatio = 0.0;
			double dAxisWidth = qqfed.dsuza - 1 - qqfed.m_viewXY.m_iMarginLeft - qqfed.m_viewXY.m_iMarginRight;
			// Break handling applies only when breaks overlap the primary range. A segment passed
			// in by the caller skips the search.
			if (mhwpo(0))
			{
				if (segment != null)
				{
					dAxisRatio = qqgto.olkpn.grqcx;
					dAxisWidth = segment.acfol.Width;
					return (float)mhwps(segment.acfog, segment.acfoi, segment.acfoj, value, dAxisRatio, dAxisWidth, segment.acfol.Left, segment.acfol.Right);
				}
				// The first primary segment whose range holds the value supplies the pixel
				// rectangle. All segments share the ratio grqcx.
				foreach (eexgc item in qqgto.olkpl)
				{
					if (value >= item.acfog && value <= item.acfoh)
					{
						dAxisRatio = qqgto.olkpn.grqcx;
						dAxisWidth = item.acfol.Width;
						return (float)mhwps(item.acfog, item.acfoi, item.acfoj, value, dAxisRatio, dAxisWidth, item.acfol.Left, item.acfol.Right);
					}
				}
				ScaleBreak scaleBreak = null;
				if (qqgua != null)
				{
					foreach (ScaleBreak item2 in qqgua)
					{
						if (item2.m_dBegin <= value && value <= item2.m_dEnd)
						{
							scaleBreak = item2;
							break;
						}
					}
				}
				// A value inside a break has no pixel unless extrapolation is requested. In that
				// case it is placed inside the gap, in proportion to how far it lies into the
				// break.
				if (scaleBreak != null)
				{
					if (extrapolateInBreak)
					{
						int previousIndex = -1;
						int i;
						// Looks for the segment tied to this break through its index qqgvt. The
						// segment before it is the one whose right edge the gap starts from.
						for (i = 0; i < qqgto.olkpl.Count; i++)
						{
							eexgc current = qqgto.olkpl[i];
							if (0 <= current.acfok && current.acfok == scaleBreak.qqgvt)
							{
								previousIndex = i - 1;
								break;
							}
						}
						if (0 <= previousIndex)
						{
							eexgc previous = qqgto.olkpl[previousIndex];
							ScaleBreak previousBreak = qqgua[previous.acfok];
							float offset = (float)((value - previous.acfog) * previousBreak.m_dGap / (previousBreak.m_dEnd - previousBreak.m_dBegin));
							if (m_bReversed)
							{
								return (float)((double)previous.acfol.Left - (double)offset);
							}
							return (float)((double)previous.acfol.Right + (double)offset);
						}
						// Without a preceding segment, the first segment's edge is the reference:
						// its left edge on normal axes, its right edge on reversed ones.
						eexgc first = qqgto.olkpl[0];
						if (m_bReversed)
						{
							float offset = (float)((first.acfoh - value) * scaleBreak.m_dGap / (scaleBreak.m_dEnd - scaleBreak.m_dBegin));
							return (float)((double)first.acfol.Right + (double)offset);
						}
						float leftOffset = (float)((first.acfog - value) * scaleBreak.m_dGap / (scaleBreak.m_dEnd - scaleBreak.m_dBegin));
						return (float)((double)first.acfol.Left - (double)leftOffset);
					}
					return float.NaN;
				}
			}
			// Values outside every segment and break also end up here and are mapped over the
			// whole axis. The ratio is width divided by range, and stays 0 for an empty range so
			// every value lands on the left margin.
			if (m_scaleType == ScaleType.Linear)
			{
				if (segment != null)
				{
					dAxisRatio = qqgto.olkpn.grqcx;
					dAxisWidth = segment.acfol.Width;
					return (float)mhwps(segment.acfog, segment.acfoi, segment.acfoj, value, dAxisRatio, dAxisWidth, segment.acfol.Left, segment.acfol.Right);
				}
				double range = m_dMaximum - m_dMinimum;
				if (0.0 != range)
				{
					dAxisRatio = dAxisWidth / range;
				}
			}
			// qqgqp and qqgqo are passed as the log-space ends. mhwqh sets them from mdksj of the
			// axis minimum and maximum when it lays out break segments.
			return (float)mhwps(m_dMinimum, qqgqp, qqgqo, value, dAxisRatio, dAxisWidth, qqfed.m_viewXY.m_iMarginLeft, qqfed.dsuza - qqfed.m_viewXY.m_iMarginRight);
		}

		/// <summary>
		/// Offsets from the left edge by (value - segmentMinimum) * ratio. For example left 50,
		/// minimum 0, ratio 2 and value 10 give 70. On reversed axes the offset is taken from the
		/// right edge less one pixel: right 650 gives 629.
		/// </summary>
		internal double mhwps(double segmentMinimum, double logMinimum, double logMaximum, double value, double ratio, double width, double left, double right)
		{
			if (m_scaleType == ScaleType.Logarithmic)
			{
				// Log scales ignore ratio and share the width in proportion to the mdksj distance
				// from the log minimum.
				double logOffset = (mdksj(value) - logMinimum) * width / (logMaximum - logMinimum);
				if (m_bReversed)
				{
					return right - logOffset - 1.0;
				}
				return left + logOffset;
			}
			double offset = (value - segmentMinimum) * ratio;
			if (m_bReversed)
			{
				return right - offset - 1.0;
			}
			return left + offset;
		}

		/// <summary>
		/// ValuesToCoords method.
		/// </summary>
		public float[] ValuesToCoords(double[] xValues, bool UseDIP = true)
		{
			// Converts against the current axis minimum and maximum. Breaks, if any, are used
			// through the segments rather than through these limits.
			return mhwpw(xValues, m_dMinimum, m_dMaximum, UseDIP);
		}

		/// <summary>
		/// ValueToCoordD method.
		/// </summary>
		public double ValueToCoordD(double xValue, bool UseDIP = true)
		{
			// Pixels are converted to device-independent units only when UseDIP is true.
			// Extensions.PxToDip does the conversion.
			double value = mhwpr(xValue, false, null);
			if (!UseDIP)
			{
				return value;
			}
			return Arction.WinForms.Charting.Extensions.Extensions.PxToDip(value, true);
		}

		/// <summary>
		/// Maps one value against a caller-supplied range over the full plot, ignoring breaks. A
		/// zero linear range gives ratio 0, so every value lands on the left margin, or on right
		/// minus one when reversed.
		/// </summary>
		internal float mhwpt(double value, double minimum, double maximum)
		{
			if (m_scaleType == ScaleType.Linear)
			{
				double ratio = 0.0;
				double range = maximum - minimum;
				if (range != 0.0)
				{
					ratio = (double)(qqfed.dsuza - 1 - qqfed.m_viewXY.m_iMarginLeft - qqfed.m_viewXY.m_iMarginRight) / range;
				}
				float offset = (float)((value - minimum) * ratio);
				if (m_bReversed)
				{
					return (float)qqfed.dsuza - (float)qqfed.m_viewXY.m_iMarginRight - offset - 1f;
				}
				return (float)qqfed.m_viewXY.m_iMarginLeft + offset;
			}
			// For log scales, offsets are shares of the mdksj distance between the given minimum
			// and maximum.
			double logMin = mdksj(minimum);
			double logMax = mdksj(maximum);
			float logOffset = (float)((mdksj(value) - logMin) * (double)(qqfed.dsuza - 1 - qqfed.m_viewXY.m_iMarginLeft - qqfed.m_viewXY.m_iMarginRight) / (logMax - logMin));
			if (m_bReversed)
			{
				return (float)qqfed.dsuza - (float)qqfed.m_viewXY.m_iMarginRight - logOffset - 1f;
			}
			return (float)qqfed.m_viewXY.m_iMarginLeft + logOffset;
		}

		/// <summary>
		/// Pixel-to-value for callers that already hold physical pixels: DIP scaling is turned off.
		/// </summary>
		internal bool mhwpu(int x, out double value, bool rangeValidation)
		{
			return CoordToValue(x, out value, rangeValidation, UseDIP: false);
		}

		internal float[] mhwpv(double[] values, double minimum, double maximum)
		{
			return mhwpw(values, minimum, maximum, false);
		}

		/// <summary>
		/// Batch value-to-pixel conversion. It returns null when there is no chart or no input, and
		/// an empty array for empty input.
		/// </summary>
		internal float[] mhwpw(double[] values, double minimum, double maximum, bool useDip)
		{
			if (qqfed == null || values == null)
			{
				return null;
			}
			int count = values.Length;
			float[] coords = new float[count];
			bool hasBreaks = mhwpo(0);
			if (m_scaleType == ScaleType.Linear)
			{
				if (hasBreaks)
				{
					double dAxisRatio = qqgto.olkpn.grqcx;
					for (int i = 0; i < count; i++)
					{
						double value = values[i];
						// Each segment that does not hold the value writes NaN before the loop
						// moves on, and a match overwrites it and breaks out. A value in no
						// segment therefore stays NaN.
						foreach (eexgc item in qqgto.olkpl)
						{
							if (item.acfog <= value && value <= item.acfoh)
							{
								double dAxisWidth = item.acfol.Width;
								coords[i] = (float)mhwps(item.acfog, item.acfoi, item.acfoj, value, dAxisRatio, dAxisWidth, item.acfol.Left, item.acfol.Right);
								if (!useDip)
								{
									break;
								}
								// Dividing by qqfed.dsvbr turns physical pixels into
								// device-independent ones, the inverse of the multiplication in
								// CoordToValue.
								coords[i] /= qqfed.dsvbr;
								break;
							}
							coords[i] = float.NaN;
						}
					}
				}
				else
				{
					// Without breaks, a single ratio over the caller's range and the plot width
					// maps every value. A zero range leaves the ratio 0.
					double ratio = 0.0;
					double range = maximum - minimum;
					if (range != 0.0)
					{
						ratio = (double)(qqfed.dsuza - 1 - qqfed.m_viewXY.m_iMarginLeft - qqfed.m_viewXY.m_iMarginRight) / range;
					}
					for (int j = 0; j < count; j++)
					{
						float offset = (float)((values[j] - minimum) * ratio);
						if (m_bReversed)
						{
							coords[j] = (float)qqfed.dsuza - (float)qqfed.m_viewXY.m_iMarginRight - offset - 1f;
						}
						else
						{
							coords[j] = (float)qqfed.m_viewXY.m_iMarginLeft + offset;
						}
						if (useDip)
						{
							coords[j] /= qqfed.dsvbr;
						}
					}
				}
			}
			else if (hasBreaks)
			{
				double dAxisRatio2 = qqgto.olkpn.grqcx;
				for (int k = 0; k < count; k++)
				{
					double value = values[k];
					foreach (eexgc item2 in qqgto.olkpl)
					{
						if (item2.acfog <= value && value <= item2.acfoh)
						{
							double dAxisWidth2 = item2.acfol.Width;
							coords[k] = (float)mhwps(item2.acfog, item2.acfoi, item2.acfoj, value, dAxisRatio2, dAxisWidth2, item2.acfol.Left, item2.acfol.Right);
							if (!useDip)
							{
								break;
							}
							coords[k] /= qqfed.dsvbr;
							break;
						}
						coords[k] = float.NaN;
					}
				}
			}
			else
			{
				// Log scales without breaks share the plot width in proportion to the mdksj
				// distance between the ends.
				double logMin = mdksj(minimum);
				double logMax = mdksj(maximum);
				for (int l = 0; l < count; l++)
				{
					float offset = (float)((mdksj(values[l]) - logMin) * (double)(qqfed.dsuza - 1 - qqfed.m_viewXY.m_iMarginLeft - qqfed.m_viewXY.m_iMarginRight) / (logMax - logMin));
					if (m_bReversed)
					{
						coords[l] = (float)qqfed.dsuza - (float)qqfed.m_viewXY.m_iMarginRight - offset - 1f;
					}
					else
					{
						coords[l] = (float)qqfed.m_viewXY.m_iMarginLeft + offset;
					}
					if (useDip)
					{
						coords[l] /= qqfed.dsvbr;
					}
				}
			}
			return coords;
		}

		/// <summary>
		/// AxisX searches Chart coordinate system limits.
		/// <para>These coordinates are virtual and they are not affected by chart size.</para>
		/// </summary>
		/// <param name="scaleChanged">Returns is Max and Min limits changed.</param>		
		/// <param name="thorough">True, when stat structure data is recalculated. False, when reuse calculated stat data.</param>
		public void Fit(out bool scaleChanged, bool thorough)
		{
			// Fits the axis range to every visible series included in auto fit. Per-series ranges
			// are collected in parallel, widened for bar series, merged, then applied through
			// SetRange.
			FitContext context = new FitContext();
			context.Thorough = thorough;
			context.Axis = this;
			scaleChanged = false;
			double oldMaximum = m_dMaximum;
			double oldMinimum = m_dMinimum;
			// Each series has its own slot in Ranges, written only by its own parallel task. Bar
			// totals are shared and updated under SyncRoot.
			context.Series = qqfed.m_viewXY.GetSeriesOfAxisX(this);
			int count = context.Series.Count;
			context.Ranges = new SeriesXRange[count];
			// The bar extremes start at the opposite sentinels, so the first bar value replaces
			// them.
			context.BarMin = double.MaxValue;
			context.BarMax = double.MinValue;
			context.HasBars = false;
			context.HorizontalBars = new ConcurrentBag<BarSeries>();

			context.SyncRoot = new object();
			Parallel.For(0, count, eexgo.kdxmq, context.CollectRange);

			if (context.HasBars)
			{
				BarViewOptions barViewOptions = qqfed.m_viewXY.m_barViewOptions;
				// Vertical bars grouped by location are widened by the pixel space their bars take
				// beside each location, converted into axis units.
				if (qqfed.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation && barViewOptions.m_orientation == BarsOrientation.Vertical)
				{
					int leftSpace = 0;
					int rightSpace = 0;
					if (qqfed.m_viewXY.m_listYAxes != null)
					{
						foreach (AxisY axisY in qqfed.m_viewXY.m_listYAxes)
						{
							bool hasVisibleBars = false;
							foreach (SeriesBaseXY series in qqfed.m_viewXY.GetSeriesOfAxisY(axisY))
							{
								if (series is BarSeries && series.m_bVisible)
								{
									hasVisibleBars = true;
									break;
								}
							}
							if (hasVisibleBars)
							{
								if (axisY.qqgth != null)
								{
									int space = 0;
									// Unstacked bars add one bar spacing between neighbouring
									// bars. For example width 20, three bars and spacing 4 give 20
									// + 2 * 4 = 28 pixels.
									space = ((barViewOptions.m_enumStacking != BarsStacking.None) ? axisY.qqgth.kdlbm : (axisY.qqgth.kdlbm + (axisY.qqgth.kdlbi.Count - 1) * barViewOptions.m_iBarSpacing));
									if (space > leftSpace)
									{
										leftSpace = space;
									}
								}
								if (axisY.qqgti != null)
								{
									int space = 0;
									space = ((barViewOptions.m_enumStacking != BarsStacking.None) ? axisY.qqgti.kdlbm : (axisY.qqgti.kdlbm + (axisY.qqgti.kdlbi.Count - 1) * barViewOptions.m_iBarSpacing));
									if (space > rightSpace)
									{
										rightSpace = space;
									}
								}
								// A temporary axis holding only the bar range is used so lfmyo
								// converts pixels against that range. It is disposed right after
								// use.
								AxisX axisX = new AxisX(null);
								axisX.m_dMinimum = context.BarMin;
								axisX.m_dMaximum = context.BarMax;
								context.BarMin -= qqfed.m_viewXY.lfmyo(axisX, leftSpace, 0, -1, -1.0);
								context.BarMax += qqfed.m_viewXY.lfmyo(axisX, rightSpace, 0, -1, -1.0);
								axisX.Dispose();
							}
						}
					}
				}
				else if (barViewOptions.m_orientation == BarsOrientation.Horizontal)
				{
					// Horizontal bars put their values on this axis, so the bar extremes are
					// rebuilt from the values instead of from the locations.
					context.BarMin = double.MaxValue;
					if (barViewOptions.m_enumStacking == BarsStacking.Stack)
					{
						int maxLength = 0;
						int length = 0;
						foreach (BarSeries bar in context.HorizontalBars)
						{
							length = bar.m_aValues.Length;
							if (length > maxLength)
							{
								maxLength = length;
							}
						}
						// Stacked bars sum positive and negative parts per index apart, measured
						// from each series' base level. For example values 3 and -2 over base 0
						// give sums of 3 and -2.
						double[] positiveSums = new double[maxLength];
						double[] negativeSums = new double[maxLength];
						foreach (BarSeries bar in context.HorizontalBars)
						{
							int valueCount = bar.m_aValues.Length;
							for (int i = 0; i < valueCount; i++)
							{
								double value = bar.m_aValues[i].Value - bar.m_dBaseLevel;
								if (0.0 <= value)
								{
									positiveSums[i] += value;
								}
								else
								{
									negativeSums[i] += value;
								}
							}
						}
						context.BarMax = double.MinValue;
						for (int j = 0; j < maxLength; j++)
						{
							if (positiveSums[j] > context.BarMax)
							{
								context.BarMax = positiveSums[j];
							}
							if (negativeSums[j] < context.BarMin)
							{
								context.BarMin = negativeSums[j];
							}
						}
					}
					else if (barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
					{
						// Bars stretched to a sum always reach the configured stack sum. The
						// minimum stays at its sentinel and so does not affect the merged minimum.
						context.BarMax = barViewOptions.m_dStackSum;
					}
					else
					{
						context.BarMax = 0.0;
						int maxLength = 0;
						int length = 0;
						foreach (BarSeries bar in context.HorizontalBars)
						{
							length = bar.m_aValues.Length;
							if (length > maxLength)
							{
								maxLength = length;
							}
						}
						foreach (BarSeries bar in context.HorizontalBars)
						{
							int valueCount = bar.m_aValues.Length;
							for (int k = 0; k < valueCount; k++)
							{
								// Unstacked horizontal bars span from their base level to base
								// plus value, so the base level can be the minimum.
								double value = bar.m_dBaseLevel + bar.m_aValues[k].Value;
								if (value > context.BarMax)
								{
									context.BarMax = value;
								}
								if (value < context.BarMin)
								{
									context.BarMin = value;
								}
								if (bar.m_dBaseLevel < context.BarMin)
								{
									context.BarMin = bar.m_dBaseLevel;
								}
							}
						}
					}
				}
			}
			double minimum = double.MaxValue;
			double maximum = double.MinValue;
			bool hasRange = false;
			// The merged range covers every series that reported one.
			for (int l = 0; l < count; l++)
			{
				if (context.Ranges[l].HasRange)
				{
					if (context.Ranges[l].XMax > maximum)
					{
						maximum = context.Ranges[l].XMax;
					}
					if (context.Ranges[l].XMin < minimum)
					{
						minimum = context.Ranges[l].XMin;
					}
					hasRange = true;
				}
			}
			// Bar extremes widen the merged range only when they reach beyond it.
			if (context.HasBars)
			{
				if (context.BarMax > maximum)
				{
					maximum = context.BarMax;
				}
				if (context.BarMin < minimum)
				{
					minimum = context.BarMin;
				}
			}
			if (context.HasBars || hasRange)
			{
				// A single X value would give an empty range, so half of the previous span is
				// added on each side. All points at 5 with an old range of 0..10 give 0..10.
				if (minimum == maximum)
				{
					double range = Math.Abs(oldMaximum - oldMinimum);
					minimum -= range / 2.0;
					maximum += range / 2.0;
				}
				// Sentinels that survived the merge keep the current axis limit on that side.
				if (double.MaxValue == minimum)
				{
					minimum = m_dMinimum;
				}
				if (double.MinValue == maximum)
				{
					maximum = m_dMaximum;
				}
				SetRange(minimum, maximum);
			}
			// The scale counts as changed when either end moved by m_cdDIT or more. If nothing
			// reported a range, SetRange is skipped and the flag stays false.
			if (!(oldMaximum - m_cdDIT < m_dMaximum) || !(m_dMaximum < oldMaximum + m_cdDIT) || !(oldMinimum - m_cdDIT < m_dMinimum) || !(m_dMinimum < oldMinimum + m_cdDIT))
			{
				scaleChanged = true;
			}
		}
	

        /// <summary>
        /// Removes data that has scrolled out to the left of the axis minimum: series points
        /// through DropOldSeriesData, then this axis's chart event markers, then old bar values.
        /// </summary>
        internal void mhwpx()
        {
            if(qqfed==null) return;

            IList<SeriesBaseXY> listSeriesXY = qqfed.m_viewXY.GetSeriesOfAxisX(this);            
            double minValue = m_dMinimum;

            DropOldSeriesData(listSeriesXY, minValue);

            //Remove event markers if they go outside of the axis
            if(qqfed.m_viewXY.m_bDropOldEventMarkers)
            {
                int count = (qqfed.m_viewXY.m_listChartEventMarkers == null) ? 0 : qqfed.m_viewXY.m_listChartEventMarkers.Count;
                // The list is walked backwards so RemoveAt does not shift entries that have not
                // been checked yet.
                for (int i = count - 1; i >= 0; i--)
                {
                    ChartEventMarker marker = qqfed.m_viewXY.m_listChartEventMarkers[i];

                    // Only markers attached to this axis are candidates for removal.
                    if (! ReferenceEquals(marker.qqffl, this)) continue;

                    if (marker.m_dXValue < minValue)
                    {
                        qqfed.m_viewXY.m_listChartEventMarkers[i].Dispose();
                        qqfed.m_viewXY.m_listChartEventMarkers.RemoveAt(i);                        
                    }
                }
            }

            //Cleanup bar series
            if (qqfed.m_viewXY.m_listBarSeries != null)
            {
                foreach (BarSeries bar in qqfed.m_viewXY.m_listBarSeries)
                {
                    if (qqfed.m_viewXY.m_bDropOldSeriesData && qqfed.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
                    {
                        //Find out if first bar is far enough to remove
                        bool bIsFarEnough = true;

                        //...unless in scrolling mode, then let's be more strict
                        if (m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            bIsFarEnough = false;
                            // In Scrolling mode, bars go only once the first bar lies more than a
                            // third of the range before the minimum. For a 90..180 view that means
                            // a location below 60.
                            if (bar.m_aValues.Length > 0 && bar.m_aValues[0].Location < m_dMinimum - (m_dMaximum - m_dMinimum) / 3)
                            {
                                bIsFarEnough = true;
                            }
                        }

                        if (bIsFarEnough)
                        {
                            double removedFirstLocation = 0;
                            if (bar.m_aValues.Length > 0) removedFirstLocation = bar.m_aValues[0].Location;

                            // The first location before the delete and the cut-off are passed to
                            // timqg after removal.
                            bar.DeleteValuesBeforeX(minValue);
                            bar.timqg(removedFirstLocation, minValue);
                        }
                    }
                }
            }
        }

        private void DropOldSeriesData(IList<SeriesBaseXY> series, double minValue)
        {
            // Runs DropOldPoints for each series in parallel, with the minimum and the pixel limit
            // shared through one context object.
            SeriesDropContext context = new SeriesDropContext();
            context.Axis = this;
            context.Series = series;
            context.MinValue = minValue;
            if (context.Series == null) return;
            int seriesCount = context.Series.Count;
            if (seriesCount <= 0) return;

            // The pixel limit for hiding series lies half a plot width left of the chart, or 1.5
            // widths for reversed axes. For a 700-pixel chart that is -350 or 1050.
            context.Shift = -(float)qqfed.dsuza / 2;
            if (m_bReversed) context.Shift = 1.5f * qqfed.dsuza;
            Parallel.For(0, seriesCount, eexgo.kdxmq, context.DropPoints);
        }

        /// <summary>
        /// Decides for one series whether old points must be deleted or hidden, according to the
        /// scroll mode.
        /// </summary>
        private void DropOldPoints(SeriesBaseXY series, double minValue, float shift)
        {            
            bool needToDropPoints = false; // if true, search for and call seriesBase.DeletePointsBeforeX
            bool dropPoints = false; // only if needToDropPoints is true, then this is used to determine

            if (m_enumScrollMode == XAxisScrollMode.Scrolling)
            {
                needToDropPoints = false;
                dropPoints = false;
                                
                if (qqfed.m_viewXY.m_bDropOldSeriesData)
                {
                    //PointLineSeries
                    if (series is PointLineSeries)
                    {
                        PointLineSeries pls = series as PointLineSeries;
                        if(pls.qqfqo>0)
                        {
                            if(pls.m_pointsType==PointsType.Double)
                            {
                                // Points are deleted once the first one is older than the minimum
                                // minus keep-level tenths of the range. For example view 100..200
                                // and keep level 5 give a threshold of 50.
                                if (pls.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pls.m_iScrollModePointsKeepLevel / 10.0))
                                {
                                    needToDropPoints = true;
                                    dropPoints = true;
                                }
                            }
                            else
                            {
                                if (pls.m_pointsWithErrors[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pls.m_iScrollModePointsKeepLevel / 10.0))
                                {
                                    needToDropPoints = true;
                                    dropPoints = true;
                                }
                            }                           
                        }
                    }
                    //SampleDataSeries
                    else if (series is SampleDataSeries)
                    {
                        SampleDataSeries pls = series as SampleDataSeries;
                        if (pls.m_dFirstSampleTimeStamp < m_dMinimum - (m_dMaximum - m_dMinimum) * (pls.m_iScrollModePointsKeepLevel / 10.0))
                        {
                            needToDropPoints = true;
                            dropPoints = true;
                        }
                    }
                    //BlockSeriesBase
                    else if (series is BlockSeriesBase)
                    {
                        BlockSeriesBase pls = series as BlockSeriesBase;
                        PointDouble2D p1;
                        // Block series are tested through the first point uiqhu returns. If it
                        // reports none, nothing is dropped.
                        if (pls.uiqhu(0, out p1))
                        {
                            if (qqfed.m_viewXY.m_bDropOldSeriesData && p1.X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pls.m_iScrollModePointsKeepLevel / 10.0))
                            {
                                needToDropPoints = true;
                                dropPoints = true;
                            }
                        }
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        HighLowSeriesBase p = series as HighLowSeriesBase;
                        if (p.qqfqo > 0)
                        {
                            if (p.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (p.m_iScrollModePointsKeepLevel / 10.0))
                            {
                                needToDropPoints = true;
                                dropPoints = true;
                            }
                        }
                    }
                    //StockSeries
                    else if (series is StockSeries)
                    {
                        StockSeries pls = series as StockSeries;
                        if (0 < pls.qqgdv)
                        {
                            if (pls.qqgdr[0] < m_dMinimum - (m_dMaximum - m_dMinimum) * pls.m_iScrollModePointsKeepLevel / 10.0)
                            {
                                needToDropPoints = true;
                                dropPoints = true;
                            }
                        }
                    }

                }

                // When data is kept rather than deleted, each series reports its leftmost drawn
                // pixel, and series drawn past the pixel limit are trimmed for display.
                if (!dropPoints && !qqfed.m_viewXY.m_bDropOldSeriesData)
                {
                    // points not removed, but dropped (hidden)
                    // check if the series needs to be hidden:
                    float fLeft = 0;
                    bool isVisible = false;
                    if (series is PointLineSeries)
                    {                        
                        isVisible = ((PointLineSeries)series).dqcty(this, out fLeft);
                    }
                    else if (series is SampleDataSeries)
                    {                        
                        isVisible = ((SampleDataSeries)series).hiedm(this, out fLeft);
                    }
                    else if (series is BlockSeriesBase)
                    {
                        isVisible = false;
                    }
                    else if (series is HighLowSeriesBase)
                    {                        
                        isVisible = ((HighLowSeriesBase)series).lgyay(this, out fLeft);
                    }

                    if (isVisible)
                    {
                        // Reversed axes scroll toward the right, so the test against the limit is
                        // mirrored.
                        if (m_bReversed && fLeft > shift) dropPoints = true;
                        else if (!m_bReversed && fLeft < shift) dropPoints = true;
                    }
                }

                // The display trimming calls run even when m_bDropOldSeriesData is set. In that
                // case the deletion below also runs.
                if (dropPoints)
                {
                    if (series is PointLineSeries)
                    {
                        ((PointLineSeries)series).dqctu(this, minValue);
                    }
                    else if (series is SampleDataSeries)
                    {                        
                        ((SampleDataSeries)series).hiedn(this, minValue);
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        ((HighLowSeriesBase)series).lgyaz(this, minValue);
                    }
                }
            }
            else if (m_enumScrollMode == XAxisScrollMode.Triggering)
            {
                // Triggering mode keeps three full ranges of history behind the view. For view
                // 100..200 points older than -200 go.
                needToDropPoints = false;

                //PointLineSeries
                if (series is PointLineSeries)
                {
                    PointLineSeries pls = series as PointLineSeries;
                    if(pls.qqfqo>0)
                    {
                        if(pls.m_pointsType==PointsType.Double)
                        {
                            if (pls.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3)
                            {
                                needToDropPoints = true;
                            }
                        }
                        else
                        {
                            if (pls.m_pointsWithErrors[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3)
                            {
                                needToDropPoints = true;
                            }
                        }
                    }
                }
                //SampleDataSeries
                else if (series is SampleDataSeries)
                {
                    SampleDataSeries pls = series as SampleDataSeries;
                    if (pls.m_dFirstSampleTimeStamp < m_dMinimum - (m_dMaximum - m_dMinimum) * 3)
                    {
                        needToDropPoints = true;
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    BlockSeriesBase pls = series as BlockSeriesBase;
                    if (pls.uiqim(0) < m_dMinimum - (m_dMaximum - m_dMinimum) * 3)
                    {
                        needToDropPoints = true;
                    }
                }
                else if (series is HighLowSeriesBase)
                {
                    HighLowSeriesBase p = series as HighLowSeriesBase;
                    if (p.qqfqo > 0)
                    {
                        if (p.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3)
                        {
                            needToDropPoints = true;
                        }
                    }
                }


                if (needToDropPoints)
                {
                    // The cut-off moves back to that three-range threshold, so the deletion below
                    // keeps the history triggering needs.
                    minValue = m_dMinimum - (m_dMaximum - m_dMinimum) * 3;
                }
            }
            else
            {
                // The other modes, None, Stepping and Sweeping included, always request deletion,
                // but it happens only when m_bDropOldSeriesData is set.
                needToDropPoints = true;
            }  

            if (needToDropPoints)
            {
                if (qqfed.m_viewXY.m_bDropOldSeriesData)
                {
                    // Type checks run in order, so a more specific series type must be tested
                    // before a type it derives from.
                    if (series is PointLineSeries)
                    {                       
                        PointLineSeries p = (PointLineSeries)series;
                        // The first X is recorded before deleting, so dqctt receives both the
                        // removed start and the cut-off.
                        double removedFirstX = 0;
                        if (p.m_points.Length > 0) removedFirstX = p.m_points[0].X;
                        
                        p.DeletePointsBeforeX(minValue);

                        //shift to zero, meaning, deleted points added to that value
                        p.dqctt(removedFirstX, minValue);
                    }
                    else if (series is SampleDataSeries)
                    {                        
                        SampleDataSeries p = series as SampleDataSeries;
                        double old = p.m_dFirstSampleTimeStamp;
                        p.DeleteSamplesBeforeX(minValue, false);
                        p.hiedo(old, minValue);
                    }
                    else if (series is SampleDataBlockSeries)
                    {
                        SampleDataBlockSeries p = series as SampleDataBlockSeries;
                        double old = p.m_dFirstSampleTimeStamp;
                        p.DeleteSamplesBeforeX(minValue, false);
                        p.uiqhs(old, minValue);
                    }
                    else if (series is LiteLineSeries)
                    {
                        LiteLineSeries p = series as LiteLineSeries;
                        double old = p.uiqim(0);
                        p.DeletePointsBeforeX(minValue, false);
                        p.jufun(old, minValue);
                    }
                    else if (series is HighLowSeriesBase)
                    {
                        HighLowSeriesBase p = series as HighLowSeriesBase;
                        double old = 0;
                        if (p.m_points.Length > 0)
                        {
                            old = p.m_points[0].X;
                        }
                        p.DeletePointsBeforeX(minValue);
                        p.lgybg(old, minValue);

                    }
                    else if (series is StockSeries)
                    {
                        StockSeries p = series as StockSeries;
                        double old = 0;
                        if (p.m_aDataPoints != null && p.m_aDataPoints.Length > 0)
                        {
                            // Stock data points carry dates, so the first one is converted to an
                            // axis value before it is recorded.
                            old = DateTimeToAxisValue(p.m_aDataPoints[0].Date);
                        }
                        p.DeletePointsBeforeX(minValue, this, true);
                        p.uxrwm(old, minValue);
                    }

                }

                if (qqfed.m_viewXY.m_bDropOldEventMarkers)
                {

                    IList<SeriesEventMarker> markerList = null;
                    // These series types keep no series event markers, so there is nothing to
                    // remove.
                    if (series is Band)
                    {
                        markerList = null;
                    }
                    else if (series is ConstantLine)
                    {
                        markerList = null;
                    }
                    else if (series is IntensityGridSeries)
                    {
                        markerList = null;
                    }
                    else if (series is IntensityMeshSeries)
                    {
                        markerList = null;
                    }
                    else if (series is LineCollection)
                    {
                        markerList = null;
                    }
                    else if (series is PolygonSeries)
                    {
                        markerList = null;
                    }
                    else if (series is SampleDataBlockSeries)
                    {
                        SampleDataBlockSeries p = series as SampleDataBlockSeries;
                        markerList = p.m_listSeriesEventMarkers;
                    }
                    else if (series is StockSeries)
                    {
                        StockSeries p = series as StockSeries;
                        markerList = p.m_listSeriesEventMarkers;
                    }
                    else if (series is PointLineSeriesBase)//other series
                    {
                        PointLineSeriesBase p = series as PointLineSeriesBase;
                        markerList = p.m_listSeriesEventMarkers;
                    }

                    int count = (markerList == null) ? 0 : markerList.Count;
                    // Walked backwards so removal does not skip entries. Each removed marker is
                    // disposed after it leaves the list.
                    for (int i = count - 1; i >= 0; i--)
                    {
                        if (markerList[i].m_dXValue < minValue)
                        {
                            SeriesEventMarker marker = markerList[i];
                            markerList.RemoveAt(i);
                            ((IDisposable)marker).Dispose();
                        }
                    }
                }

            }
            
        }

        /// <summary>
        /// Returns the pixel height the axis band needs: axis line or nib, ticks, labels and
        /// titles. The result is cached in qqgtz, and later calls return the cache until something
        /// resets it to a negative value.
        /// </summary>
        internal float mhwqa(AxisLayout layout, int axisIndex, double minimum, double maximum, LightningChart.onyai measureText, int axisWidth, bool remeasure = false)
		{
			LabelMeasureContext context;
			context.Axis = this;
			context.MeasureText = measureText;
			if (0f <= qqgtz)
			{
				return qqgtz;
			}
			context.Font = qqgro;
			float labelsHeight = 0f;
			if (m_bLabelsVisible)
			{
				// Labels are measured again only when no label height (qqgrc) or widths exist yet,
				// or when the caller forces it. Forcing also clears the old widths.
				if ((qqgrc <= 0f || qqgty.Count < 1) | remeasure)
				{
					if (remeasure)
					{
						qqgty.Clear();
					}
					double[] tickValues = mhwqc(minimum, maximum, 0, axisWidth);
					if (tickValues != null)
					{
						List<string> labels = new List<string>();
						int tickCount = tickValues.Length;
						for (int index = 0; index < tickCount; index++)
						{
							double value = tickValues[index];
							string item = mdkst(value);
							// A label text that mdkst leaves empty is formatted with the primary
							// label formats instead.
							if (item == null || item.Length == 0)
							{
								item = FormatAxisValue(value, qqgto.olkpn.grqcv, qqgto.olkpn.grqcu, true);
							}
							labels.Add(item);
							// MeasureLabel raises qqgrc to the tallest label as a side effect and
							// returns the label's width for qqgty.
							qqgty.Add(MeasureLabel(item, ref context));
						}
						// End-point labels are measured as well, so qqgty holds the minimum
						// label's width first and the maximum label's width last.
						if (m_bEndPointLabelsVisible)
						{
							string text = mdkst(minimum);
							if (string.IsNullOrEmpty(text))
							{
								string format = mdksu(minimum);
								text = FormatAxisValue(minimum, qqgto.olkpn.grqcv, format, true);
							}
							qqgty.Insert(0, MeasureLabel(text, ref context));
							text = mdkst(maximum);
							if (string.IsNullOrEmpty(text))
							{
								string format = mdksu(maximum);
								text = FormatAxisValue(maximum, qqgto.olkpn.grqcv, format, true);
							}
							qqgty.Add(MeasureLabel(text, ref context));
						}
					}
					else
					{
						// With no ticks there are no labels, so the label height is zero.
						qqgrc = 0f;
					}
				}
				labelsHeight = qqgrc;
				if (m_bCustomTicksEnabled)
				{
					labelsHeight += mdksx();
				}
			}
			if (m_title != null && m_title.m_bVisible)
			{
				// The title height is measured once and kept in qqfto. The padding added is
				// log10(font size) * 5, so a size-10 font adds 5 pixels.
				if (m_title.qqfto < 0f)
				{
					m_title.qqfto = AxisBase.mdksy(m_title.m_strTitleText, m_title.qqfeg, m_title.m_dAngle, context.MeasureText).Height;
					m_title.qqftp = (float)Math.Log((double)m_title.qqfeg.Size, 10.0) * 5f;
					m_title.qqfto += m_title.qqftp;
				}
				qqgtv = m_title.qqfto;
			}
			else
			{
				qqgtv = 0f;
			}
			if (m_units != null && m_units.m_bVisible)
			{
				if (m_units.qqfto < 0f)
				{
					m_units.qqfto = AxisBase.mdksy(m_units.m_strTitleText, m_units.qqfeg, m_units.m_dAngle, context.MeasureText).Height;
				}
				qqgtw = m_units.qqfto;
			}
			else
			{
				qqgtw = 0f;
			}
			// Far-aligned ticks add their full length below the axis, Center ones half, and any
			// other alignment none. A length of 6 at Center counts as 3.
			int majorTickLength = 0;
			if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible)
			{
				if (m_majorTickStyle.Alignment == Alignment.Far)
				{
					majorTickLength = m_majorTickStyle.m_iLineLength;
				}
				else if (m_majorTickStyle.Alignment == Alignment.Center)
				{
					majorTickLength = m_majorTickStyle.m_iLineLength / 2;
				}
				else
				{
					majorTickLength = 0;
				}
			}
			int minorTickLength = 0;
			if (m_minorTickStyle != null && m_minorTickStyle.m_bVisible)
			{
				if (m_minorTickStyle.Alignment == Alignment.Far)
				{
					minorTickLength = m_minorTickStyle.m_iLineLength;
				}
				else if (m_minorTickStyle.Alignment == Alignment.Center)
				{
					minorTickLength = m_minorTickStyle.m_iLineLength / 2;
				}
				else
				{
					minorTickLength = 0;
				}
			}
			// The taller of the two tick kinds, then the label gap and label height when labels
			// have height. Tick 6, gap 2 and labels 14 give 22.
			double height = Math.Max(majorTickLength, minorTickLength);
			if (0f < labelsHeight)
			{
				height = height + m_dLabelTickGap + (double)labelsHeight;
			}
			// With explicit title placement, the title only adds height when it sits on the axis's
			// own side and its alignment pushes it beyond the ticks and labels.
			if (layout != null && !layout.m_bXAxisTitleAutoplacement)
			{
				float titleHeight = Math.Max(qqgtv, qqgtw);
				if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllBottom)
				{
					height += titleHeight;
				}
				else if (m_title != null)
				{
					// Chooses the axis's side: all on top, or alternating, with even indexes on
					// top for TopThenBottom and odd indexes on top for BottomThenTop.
					bool placeOnTop = layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex % 2 == 0) || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex % 2 == 1);
					if (placeOnTop)
					{
						// The first axis on its side gets the centered title at half height, since
						// nothing else shares that edge.
						bool isFirstOnSide = ((layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllBottom) && axisIndex == 0) || ((layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex == 0) || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex == 1));
						if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
						{
							height = Math.Max(height, (double)(m_title.m_iDistanceFromAxis + m_title.qqfto));
						}
						else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
						{
							if (isFirstOnSide)
							{
								height = Math.Max(height, (double)majorTickLength + m_dLabelTickGap + (double)(m_title.qqfto / 2f));
							}
							else
							{
								height = Math.Max(height, (double)majorTickLength + m_dLabelTickGap + (double)m_title.qqfto);
							}
						}
						else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom && !isFirstOnSide)
						{
							height = Math.Max(height, (double)(m_title.m_iDistanceFromAxis + m_title.qqfto));
						}
					}
					else
					{
						bool isFirstOnSide = ((layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllBottom) && axisIndex == 0) || ((layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex == 0) || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex == 1));
						if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
						{
							if (!isFirstOnSide)
							{
								height = Math.Max(height, (double)(m_title.m_iDistanceFromAxis + m_title.qqfto));
							}
						}
						else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
						{
							if (isFirstOnSide)
							{
								height = Math.Max(height, (double)majorTickLength + m_dLabelTickGap + (double)(m_title.qqfto / 2f));
							}
							else
							{
								height = Math.Max(height, (double)majorTickLength + m_dLabelTickGap + (double)m_title.qqfto);
							}
						}
						else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
						{
							height = Math.Max(height, (double)(m_title.m_iDistanceFromAxis + m_title.qqfto));
						}
					}
				}
			}
			else
			{
				// With automatic title placement, the taller of title and units is stacked under
				// the labels.
				height += Math.Max(qqgtv, qqgtw);
			}
			// The base is the axis thickness or the nib height, whichever is larger. Thickness 2,
			// nib 3 and 22 above give a cached total of 25.
			double totalHeight = (float)m_dAxisThickness;
			totalHeight = Math.Max(totalHeight, m_scaleNib.m_size.m_dHeight);
			totalHeight += height;
			qqgtz = (float)totalHeight;
			return qqgtz;
		}

		/// <summary>
		/// Width of the horizontal band that rotated text covers. Without a measuring callback the
		/// rectangle is empty and the result is 0.
		/// </summary>
		internal static float mhwqb(string text, SharedFont font, double angle, LightningChart.onyai measureText)
		{
			RectangleRD rectangleRD = RectangleRD.Empty;
			if (measureText != null)
			{
				rectangleRD = measureText(text, font);
			}
			float height = rectangleRD.Height;
			float width = rectangleRD.Width;
			// Negative angles are wrapped into 0..360, so -30 becomes 330.
			double normalizedAngle = angle % 360.0;
			if (normalizedAngle < 0.0)
			{
				normalizedAngle += 360.0;
			}
			// Angles are folded into 0..90. The second and fourth quadrants swap width and height
			// so one cosine/sine formula covers every angle.
			if (90.0 < normalizedAngle)
			{
				if (normalizedAngle <= 180.0)
				{
					float swap = height;
					height = width;
					width = swap;
					normalizedAngle -= 90.0;
				}
				else if (normalizedAngle <= 270.0)
				{
					normalizedAngle -= 180.0;
				}
				else
				{
					float swap = height;
					height = width;
					width = swap;
					normalizedAngle -= 270.0;
				}
			}
			normalizedAngle = MathRoutines.DegreesAsRadians(normalizedAngle);
			double sin = Math.Sin(normalizedAngle);
			double cos = Math.Cos(normalizedAngle);
			// For example 100 by 20 text at 30 degrees gives 86.6 + 10 = 96.6, rounded up to 97.
			// At 120 degrees the swap gives 20 * cos 30 + 100 * sin 30 = 67.3, rounded up to 68.
			return (float)Math.Ceiling((double)width * cos + (double)height * sin);
		}

		/// <summary>
		/// Produces the tick values for a range and segment set and fills the label formats. It
		/// refreshes the label width qqgql first, because the automatic step depends on it.
		/// </summary>
		internal double[] mhwqc(double minimum, double maximum, int segmentSet, int axisWidth)
		{
			bool isLogarithmic = m_scaleType == ScaleType.Logarithmic;
			double[] tickValues = null;
			qqgql = mhwpk(qqfed.dsveb);
			eexgb labels = null;
			labels = ((segmentSet == 0) ? qqgto.olkpn : qqgto.olkpo);
			// The user's formats are restored first, so automatic formats from a previous call do
			// not carry over.
			labels.grqcu = m_strLabelsNumberFormat;
			labels.grqcv = m_strLabelsTimeFormat;
			// Automatic spacing applies only to linear axes without custom ticks. Log scales and
			// custom ticks take the other branch.
			if (m_bAutoDivSpacing && !isLogarithmic && !m_bCustomTicksEnabled)
			{
				tickValues = mhwpi(axisWidth, segmentSet, out labels.grqct, minimum, maximum);
				if (m_bAutoFormatLabels)
				{
					if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
					{
						labels.grqcv = labels.grqct;
					}
					else
					{
						labels.grqcu = labels.grqct;
					}
				}
				else
				{
					labels.grqcu = m_strLabelsNumberFormat;
					labels.grqcv = m_strLabelsTimeFormat;
				}
			}
			else
			{
				if (m_bCustomTicksEnabled && 0 < qqgqw.Count)
				{
					List<CustomAxisTick> list = qqgqu;
					int count = list.Count;
					double[] values = new double[count];
					double value = default(double);
					int valueCount = 0;
					for (int i = 0; i < count; i++)
					{
						value = list[i].m_dValue;
						// Only custom ticks inside the range count, and the array is trimmed to
						// them. With none inside, the tick values stay null.
						if (minimum <= value && value <= maximum)
						{
							values[valueCount++] = value;
						}
					}
					if (0 < valueCount)
					{
						if (valueCount != count)
						{
							Array.Resize(ref values, valueCount);
						}
						tickValues = values;
					}
				}
				else if (isLogarithmic)
				{
					tickValues = mdksh();
				}
				else
				{
					tickValues = mdksg(minimum, maximum, axisWidth);
				}
				if (m_bAutoFormatLabels)
				{
					if (m_scaleType == ScaleType.Logarithmic)
					{
						if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
						{
							labels.grqcv = mdksn();
						}
						else
						{
							labels.grqcu = mdksn();
						}
					}
					else
					{
						// At least two ticks are assumed, so the step (range divided by ticks
						// minus one) is never divided by zero. For example 0..100 with 11 ticks
						// gives 10.
						int tickCount = 2;
						if (tickValues != null)
						{
							tickCount = tickValues.Length;
						}
						if (tickCount < 2)
						{
							tickCount = 2;
						}
						double step = 0.0;
						mdksl((maximum - minimum) / (double)(tickCount - 1), ref labels.grqct, ref step, double.NaN);
						if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
						{
							labels.grqcv = labels.grqct;
						}
						else
						{
							labels.grqcu = labels.grqct;
						}
					}
				}
			}
			return tickValues;
		}

        /// <summary>
        /// Records a zoom drag: which end is nearer the value in qqgup, and the values under the
        /// start and end pixels.
        /// </summary>
        internal void mhwqd(PointFloat start, PointFloat end)
        {
            if (m_bZoomingEnabled)
            {
                qtbcg();
                // With breaks anywhere on the axis, pixels go through mhwqs, which also resolves
                // positions inside gaps and off the plot.
                if (mhwpp())
                {
                    float minimumCoord = mhwpr(qqgup, true, null);
                    // True when the drag end lies nearer the qqgup pixel. mhwqe then anchors on
                    // the end value qqguu rather than the start value qqgut.
                    qqgus = (Math.Abs(minimumCoord - end.X) < Math.Abs(minimumCoord - start.X));
                    qqgut = mhwqs((int)start.X);
                    qqguu = mhwqs((int)end.X);
                }
                else
                {
                    float dValue = mhwpr(qqgup, false, null);
                    qqgus = (Math.Abs(dValue - end.X) < Math.Abs(dValue - start.X));
                    
                    mhwpu((int)start.X, out qqgut, false);
                    mhwpu((int)end.X, out qqguu, false);
                }
            }
        }

        /// <summary>
        /// Computes the zoomed range into qqgrd and qqgre while dragging. The span scales with the
        /// ratio of the two drag distances, and one stored value stays pinned under the current
        /// pointer.
        /// </summary>
        internal void mhwqe(PointFloat checkoutStart, PointFloat checkoutEnd, PointFloat checkinStart, PointFloat checkinEnd)
        {
            if (m_bZoomingEnabled)
            {
                ViewXY viewXY = qqfec as ViewXY;
                double range;
                if (m_scaleType == ScaleType.Linear)
                {
                    range = qqguq - qqgup;
                }
                else
                {
                    // Log scales measure the span in log units of m_dLogBase, so zooming is even
                    // per decade.
                    range = Math.Log(qqguq, m_dLogBase) - Math.Log(qqgup, m_dLogBase);
                }

                //global distances in pixels
                double dGlobalDistanceTemp = Math.Abs(checkoutStart.X - checkoutEnd.X); //temporary checkout distance
                double dGlobalDistance = Math.Abs(checkinStart.X - checkinEnd.X); //checkin distance
                // Distances below 1 pixel count as 1, so neither ratio divides by zero.
                if (dGlobalDistanceTemp < 1) dGlobalDistanceTemp = 1;
                if (dGlobalDistance < 1) dGlobalDistance = 1;

                //current global 'checked out' range in axis units
                double dGlobalRange = range * (dGlobalDistanceTemp / dGlobalDistance);


                //pixels as view coordinates
                double dChartWidth = qqfed.dsuza - viewXY.m_iMarginRight - viewXY.m_iMarginLeft - 2;

                //scale ratio
                if (m_scaleType == ScaleType.Linear)
                {
                    double dAxisRatio = dChartWidth / dGlobalRange;

                    //pixel shift inside chart X area
                    if (m_bReversed)
                    {
                        double shift = qqfed.dsuza - viewXY.m_iMarginRight - 1;
                        if (qqgus)
                        {
                            // Solves for the minimum that puts the stored value at the pointer
                            // pixel on a reversed axis.
                            double value = (checkinEnd.X - shift + dAxisRatio * qqguu) / dAxisRatio;
                            qqgrd = value;
                        }
                        else
                        {
                            double value = (checkinStart.X - shift + dAxisRatio * qqgut) / dAxisRatio;
                            qqgrd = value;
                        }
                    }
                    else
                    {
                        double shift = viewXY.m_iMarginLeft + 1;
                        if (qqgus)
                        {
                            // On a normal axis the minimum is the stored value less the pointer's
                            // offset from the left edge in values. For example shift 51, ratio 2,
                            // value 40 and pointer at 131 give 40 - 80 / 2 = 0.
                            double value = (shift + dAxisRatio * qqguu - checkinEnd.X) / dAxisRatio;
                            qqgrd = value;
                        }
                        else
                        {
                            double value = (shift + dAxisRatio * qqgut - checkinStart.X) / dAxisRatio;
                            qqgrd = value;
                        }
                    }

                    qqgre = qqgrd + dGlobalRange;
                }
                else
                {
                    double value;

                    if (m_bReversed)
                    {
                        double shift = qqfed.dsuza - viewXY.m_iMarginRight - 1;
                        if (qqgus)
                        {
                            value = (dGlobalRange * (checkinEnd.X - shift + dChartWidth * Math.Log(qqguu, m_dLogBase) / dGlobalRange)) / dChartWidth;
                        }
                        else
                        {
                            value = (dGlobalRange * (checkinStart.X - shift + dChartWidth * Math.Log(qqgut, m_dLogBase) / dGlobalRange)) / dChartWidth;
                        }
                    }
                    else
                    {
                        double shift = viewXY.m_iMarginLeft + 1;
                        if (qqgus)
                        {
                            value = (dGlobalRange * (checkinEnd.X - shift - dChartWidth * Math.Log(qqguu, m_dLogBase) / dGlobalRange)) / -dChartWidth;
                        }
                        else
                        {
                            value = (dGlobalRange * (checkinStart.X - shift - dChartWidth * Math.Log(qqgut, m_dLogBase) / dGlobalRange)) / -dChartWidth;
                        }
                    }

                    // The log-space minimum and span go back to values through Math.Pow.
                    qqgrd = Math.Pow(m_dLogBase, value);
                    qqgre = Math.Pow(m_dLogBase, value + dGlobalRange);
                }

                // A non-positive span is replaced by the smallest allowed range. If adding it is
                // lost to floating-point rounding, mdkrr adjusts the pair.
                if (qqgre <= qqgrd) qqgre = qqgrd + cdMinRange;

                if (qqgre == qqgrd) AxisBase.mdkrr(ref qqgrd, ref qqgre, true);

            }
        }

        public override string ToString()
        {
            return eexkz.snhnm(23614);
        }
       
        /// <summary>
        /// Passes ylogk on to the title, units, triggering and every merged break, with this axis
        /// as parent. The result is true if any of those calls or the base call returned true.
        /// </summary>
        internal override bool ylogk(IChartNodeInt parent)
        {
            bool result = base.ylogk(parent);
            if (m_title != null)
            {
                result |= m_title.ylogk(this);
            }
            if (m_units != null)
            {
                result |= m_units.ylogk(this);
            }
            if (m_triggering != null)
            {
                result |= m_triggering.ylogk(this);
            }
            if (qqgua != null)
            {                
                foreach (ScaleBreak item in qqgua)
                {
                    if (item != null)
                    {
                        result |= item.ylogk(this);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds custom tick or grid data in the range. Ticks give values, lengths and two colors
        /// per tick; grid gives values and one color each. Without custom ticks it returns null and
        /// leaves the ref arrays untouched.
        /// </summary>
        internal double[] mhwqf(double minimum, double maximum, ref bool[] visible, ref double[] lengths, ref int[] colors, bool option, bool forTicks, ref double maxLength)
		{
			double[] result = null;
			if (m_bCustomTicksEnabled)
			{
				colors = null;
				if (forTicks)
				{
					List<CustomAxisTick> list = qqgqu;
					int count = list.Count;
					double[] values = new double[count];
					visible = new bool[count];
					lengths = new double[count];
					colors = new int[count * 2];
					int valueCount = 0;
					int colorIndex = 0;
					for (int i = 0; i < count; i++)
					{
						visible[i] = list[i].m_bVisible;
						// visible keeps one entry per custom tick, in the original order, and is
						// not trimmed with the other arrays.
						if (!visible[i])
						{
							continue;
						}
						if (list[i].m_style == CustomTickStyle.Both || list[i].m_style == CustomTickStyle.Tick)
						{
							// A length is written even for an out-of-range tick. The next kept
							// tick overwrites that slot, but maxLength still counts it.
							lengths[valueCount] = list[i].m_iLength;
							maxLength = Math.Max(lengths[valueCount], maxLength);
							double value = (double)(list[i].m_dValue);
							if (minimum <= value && value <= maximum)
							{
								values[valueCount++] = value;
								// Each tick gets its color twice, once for each line end.
								colors[colorIndex] = list[i].qqfef.ToArgb();
								colors[colorIndex + 1] = colors[colorIndex];
								colorIndex += 2;
							}
						}
					}
					// The arrays are trimmed to the ticks actually kept. Colors keep two entries
					// per tick.
					if (valueCount != count)
					{
						Array.Resize(ref values, valueCount);
						Array.Resize(ref lengths, valueCount);
						Array.Resize(ref colors, valueCount * 2);
					}
					result = values;
				}
				else
				{
					List<CustomAxisTick> gridList = qqgqv;
					int gridCount = gridList.Count;
					lengths = new double[gridCount];
					double[] gridValues = new double[gridCount];
					visible = new bool[gridCount];
					colors = new int[gridCount];
					int valueCount = 0;
					for (int j = 0; j < gridCount; j++)
					{
						visible[j] = gridList[j].m_bVisible;
						if (visible[j] && (gridList[j].m_style == CustomTickStyle.Both || gridList[j].m_style == CustomTickStyle.Grid))
						{
							// The grid color is written before the range check. An out-of-range
							// line's color is overwritten by the next kept line.
							colors[valueCount] = gridList[j].qqfef.ToArgb();
							double value = (double)(gridList[j].m_dValue);
							if (minimum <= value && value <= maximum)
							{
								gridValues[valueCount++] = value;
							}
						}
					}
					if (valueCount != gridCount)
					{
						Array.Resize(ref gridValues, valueCount);
						Array.Resize(ref colors, valueCount);
					}
					result = gridValues;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds per-vertex colors for dashed vertical grid lines. The pattern sets how many
		/// dashes fit in the plot height, and each dash gets two color entries.
		/// </summary>
		internal int[] mhwqg(PointFloat[] points, int[] lineColors, bool[] visible, ViewXY view, int height, int width, GridOptions options)
		{
			int[] result = null;
			if (points != null && 0 < width && 0 < height)
			{
				int resultIndex = 0;
				float top = default(float);
				float bottom = default(float);
				top = view.m_iMarginTop;
				bottom = height - view.m_iMarginBottom;
				int dashesPerPattern = 1;
				int patternLength = 5;
				int patternCount = 1;
				// Dash patterns repeat every 5 pixels times the pattern scale. For example a
				// 400-pixel plot at scale 2 gives 40 dashes per line.
				if (options.m_enumPattern == LinePattern.Dash)
				{
					dashesPerPattern = 1;
					patternLength *= options.m_iPatternScale;
					patternCount = (int)Math.Ceiling((double)((bottom - top) / (float)patternLength));
				}
				else if (options.m_enumPattern == LinePattern.Dot)
				{
					dashesPerPattern = 1;
					patternLength = 4;
					patternLength *= options.m_iPatternScale;
					patternCount = (int)Math.Ceiling((double)((bottom - top) / (float)patternLength));
				}
				else if (options.m_enumPattern == LinePattern.DashDot)
				{
					// Dash-dot draws two dashes in each 5-pixel pattern, which doubles the count.
					dashesPerPattern = 2;
					patternLength *= options.m_iPatternScale;
					patternCount = (int)Math.Ceiling((double)((bottom - top) / (float)patternLength));
				}
				else if (options.m_enumPattern == LinePattern.SmallDot)
				{
					dashesPerPattern = 1;
					patternLength = 2;
					patternLength *= options.m_iPatternScale;
					patternCount = (int)Math.Ceiling((double)((bottom - top) / (float)patternLength));
				}
				else
				{
					// Solid and any other pattern draw one dash per line.
					dashesPerPattern = 1;
					patternCount = 1;
				}
				int dashesPerLine = patternCount * dashesPerPattern;
				// Each line takes two points, so an odd trailing point is ignored.
				int lineCount = points.Length / 2;
				if (lineCount != 0)
				{
					int dashCount = lineCount * dashesPerLine;
					if (0 < dashCount * 2)
					{
						result = new int[dashCount * 2];
						int color = 0;
						// Lines beyond the colors supplied stay at color 0 in the result.
						for (int i = 0; i < lineCount && i < lineColors.Length; i++)
						{
							color = lineColors[i];
							for (int j = 0; j < dashesPerLine * 2; j++)
							{
								result[resultIndex] = color;
								resultIndex++;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Lays the axis out for the given chart size and margins. It builds the segment lists, the
		/// pixels-per-value ratio, the segment rectangles and their tick values, and measures the
		/// axis height for each segment.
		/// </summary>
		internal void mhwqh(int width, int height, int marginLeft, int marginTop, int marginRight, int marginBottom)
		{
			if (qqgto == null)
			{
				qqgto = new eexga();
			}
			qqgto.rarbc();
			qqgtp.Clear();
			qqgty.Clear();
			qqgtl = -1;
			double range = m_dMaximum - m_dMinimum;
			// An empty or inverted range leaves no segments at all, with qqgtl at -1.
			if (range <= 0.0)
			{
				return;
			}
			int segmentCount = 1;
			qqgtl = 0;
			// Without breaks, or in any scroll mode, one segment covers the whole plot. Sweeping
			// can add a second pass.
			if (qqgua == null || qqgua.Count < 1 || m_enumScrollMode != XAxisScrollMode.None)
			{
				if (m_enumScrollMode == XAxisScrollMode.Sweeping)
				{
					// Sweeping adds the next pass once the scroll position enters the gap before
					// the maximum. For 0..100 with a 5 percent gap that happens past 95.
					double sweepingGap = m_dSweepingGapPercents * range / 100.0;
					if (m_dScrollPos > m_dMaximum - sweepingGap)
					{
						segmentCount = 2;
					}
				}
				qqgto.olkpl.Clear();
				eexgc segment = new eexgc();
				segment.acfog = m_dMinimum;
				segment.acfoh = m_dMaximum;
				segment.acfol = new RectangleRD((float)marginLeft, (float)marginTop, (float)(width - marginLeft - marginRight), (float)(height - marginTop - marginBottom));
				segment.acfoi = mdksj(segment.acfog);
				segment.acfoj = mdksj(segment.acfoh);
				qqgto.olkpl.Add(segment);
				qqgtp.Add(segment.acfol);
				qqgto.olkpn.grqcu = m_strLabelsNumberFormat;
				qqgto.olkpn.grqcv = m_strLabelsTimeFormat;
				// Ticks for the segment are computed and the axis height measured again from
				// scratch (remeasure true).
				segment.acfon = mhwqc(m_dMinimum, m_dMaximum, 0, (int)segment.acfol.Width);
				mhwqa(qqfed.m_viewXY.m_axisLayout, qqfed.m_viewXY.m_listXAxes.IndexOf(this), segment.acfog, segment.acfoh, qqfed.dsvcm, (int)segment.acfol.Width, true);
				// The shared ratio uses the plot width less one pixel. For example 599 pixels over
				// 0..599 give 1 pixel per value.
				qqgto.olkpn.grqcx = (double)(width - 1 - marginLeft - marginRight) / range;
				if (segmentCount == 2)
				{
					// The sweep pass shares the plot rectangle but covers values one range ahead,
					// for example 100..200 over a 0..100 axis.
					eexgc sweepSegment = new eexgc();
					sweepSegment.acfog = m_dMinimum + range;
					sweepSegment.acfoh = m_dMaximum + range;
					sweepSegment.acfol = segment.acfol;
					sweepSegment.acfoi = mdksj(sweepSegment.acfog);
					sweepSegment.acfoj = mdksj(sweepSegment.acfoh);
					sweepSegment.acfom = true;
					qqgto.olkpm.Add(sweepSegment);
					qqgtp.Add(segment.acfol);
					sweepSegment.acfon = mhwqc(sweepSegment.acfog, sweepSegment.acfoh, 1, (int)sweepSegment.acfol.Width);
					// Clearing both caches makes mhwqa measure again for the second pass without
					// dropping the widths already in qqgty.
					qqgtz = -1f;
					qqgrc = -1f;
					mhwqa(qqfed.m_viewXY.m_axisLayout, qqfed.m_viewXY.m_listXAxes.IndexOf(this), segment.acfog, segment.acfoh, qqfed.dsvcm, (int)segment.acfol.Width, false);
					// The second label set copies the primary formats and ratio so both passes
					// label alike.
					qqgto.olkpo.grqcu = qqgto.olkpn.grqcu;
					qqgto.olkpo.grqcv = qqgto.olkpn.grqcv;
					qqgto.olkpo.grqcx = qqgto.olkpn.grqcx;
				}
				else
				{
					segment.acfom = true;
				}
				qqgtr = qqgto.olkpn;
				qqgts = segment;
				return;
			}
			if (qqgua != null)
			{
				// Breaks are reattached to this axis before the segments are built.
				foreach (ScaleBreak scaleBreak in qqgua)
				{
					if (scaleBreak != null)
					{
						scaleBreak.ylogk(this);
					}
				}
			}
			List<ScaleBreak> list = null;
			double dAxisBreaksWidth = range;
			double scaleBreaksLength = 0.0;
			qqgto.olkpl = CreateSegments(m_dMinimum, m_dMaximum, out list, out dAxisBreaksWidth, out scaleBreaksLength);
			// With no segments, the temporary break list is handed to ExtensionsClass.xcxdm and
			// nothing is laid out.
			if (qqgto.olkpl == null || qqgto.olkpl.Count < 1)
			{
				if (list != null)
				{
					ExtensionsClass.xcxdm(list);
				}
				return;
			}
			// The ratio shares the plot width, less the gap pixels, among the visible value span.
			if (dAxisBreaksWidth != 0.0)
			{
				qqgto.olkpn.grqcx = (double)(width - 1 - scaleBreaksLength - marginLeft - marginRight) / dAxisBreaksWidth;
			}
			else
			{
				// A zero visible span falls back to a ratio over the full range and skips the
				// break layout.
				dAxisBreaksWidth = m_dMaximum - m_dMinimum;
				if (dAxisBreaksWidth != 0.0)
				{
					qqgto.olkpn.grqcx = (double)(width - 1 - marginLeft - marginRight) / dAxisBreaksWidth;
				}
				if (list != null)
				{
					ExtensionsClass.xcxdm(list);
				}
				return;
			}
			if (list != null && qqgto.olkpl != null)
			{
				float leadingWidth = 0f;
				float trailingWidth = 0f;
				// The ratio is worked out again from the full gap width, which includes partial
				// gaps at either end. leadingWidth and trailingWidth shift the usable edges.
				float breaksWidth = GetScaleBreaksWidth(m_dMinimum, m_dMaximum, list, out leadingWidth, out trailingWidth);
				qqgto.olkpn.grqcw = double.MinValue;
				qqgto.olkpn.grqcx = 0.0;
				if (dAxisBreaksWidth != 0.0)
				{
					qqgto.olkpn.grqcx = (double)(width - 1 - breaksWidth - marginLeft - marginRight) / dAxisBreaksWidth;
				}
				float left = leadingWidth + (float)marginLeft;
				float right = (float)width - trailingWidth - (float)marginRight;
				float segmentHeight = (float)height;
				float segmentTop = 0f;
				double dAxisBreaksMinimum = m_dMinimum;
				double logMinimum = qqgqp = mdksj(m_dMinimum);
				double logMaximum = qqgqo = mdksj(m_dMaximum);
				int firstIndex = 0;
				// A segment that begins after the axis minimum, because the minimum sits inside a
				// break, is placed first. firstIndex then tells LayoutSegments to skip it.
				LayoutFirstSegment(width, ref left, ref right, segmentHeight, segmentTop, ref dAxisBreaksMinimum, ref logMinimum, logMaximum, ref firstIndex, qqgto.olkpn.grqcx, qqgto.olkpl);
				width = (int)(right - left);
				LayoutSegments(ref width, ref left, ref right, segmentHeight, segmentTop, ref dAxisBreaksMinimum, logMinimum, logMaximum, firstIndex, qqgto.olkpn.grqcx, qqgto.olkpl);
				eexgb labels = null;
				labels = qqgto.olkpn;
				eexgc widest = null;

				// Ticks and the height are measured on the widest segment first (remeasure true),
				// so the label sizes come from the most room.
				if (!m_bCustomTicksEnabled)
				{
					labels.grqcw = double.MinValue;
					foreach (eexgc item in qqgto.olkpl)
					{
						if (widest == null || widest.acfol.Width <= item.acfol.Width)
						{
							widest = item;
						}
					}
					widest.acfon = mhwqc(widest.acfog, widest.acfoh, 0, (int)widest.acfol.Width);
					qqgtz = -1f;
					qqgrc = -1f;
					mhwqa(qqfed.m_viewXY.m_axisLayout, qqfed.m_viewXY.m_listXAxes.IndexOf(this), widest.acfog, widest.acfoh, qqfed.dsvcm, (int)widest.acfol.Width, true);
				}
				foreach (eexgc item2 in qqgto.olkpl)
				{
					qqgtp.Add(item2.acfol);
					// Every other segment is measured without clearing the earlier widths. With
					// custom ticks those segments get no tick values of their own.
					if (!(item2 == widest))
					{
						qqgtz = -1f;
						qqgrc = -1f;
						mhwqa(qqfed.m_viewXY.m_axisLayout, qqfed.m_viewXY.m_listXAxes.IndexOf(this), item2.acfog, item2.acfoh, qqfed.dsvcm, (int)item2.acfol.Width, false);
						if (!m_bCustomTicksEnabled)
						{
							item2.acfon = mhwqc(item2.acfog, item2.acfoh, 0, (int)item2.acfol.Width);
						}
						else
						{
							item2.acfon = null;
						}
					}
				}
			}
			else
			{
				// The fallback single segment starts one pixel in from the margins, unlike the
				// no-break path above.
				qqgto.olkpl.Clear();
				eexgc single = new eexgc();
				single.acfog = m_dMinimum;
				single.acfoh = m_dMaximum;
				single.acfoi = mdksj(single.acfog);
				single.acfoj = mdksj(single.acfoh);
				single.acfol = new RectangleRD((float)(marginLeft + 1), (float)(marginTop + 1), (float)(width - marginRight - marginLeft), (float)(height - marginTop - marginBottom));
				qqgtp.Add(single.acfol);
				double[] tickValues = mhwqc(m_dMinimum, m_dMaximum, 0, width - marginLeft - marginRight);
				if (tickValues != null && tickValues.Length != 0)
				{
					single.acfon = tickValues;
				}
				else
				{
					single.acfon = null;
				}
				qqgtz = -1f;
				qqgrc = -1f;
				mhwqa(qqfed.m_viewXY.m_axisLayout, qqfed.m_viewXY.m_listXAxes.IndexOf(this), m_dMinimum, m_dMaximum, qqfed.dsvcm, (int)single.acfol.Width, true);
				qqgto.olkpl.Add(single);
			}
			// The break entries from CreateSegments are handed to ExtensionsClass.xcxdm once
			// layout is done.
			if (list != null)
			{
				ExtensionsClass.xcxdm(list);
			}
		}

		/// <summary>
		/// Places segments one after another, each followed by its break's pixel gap, and keeps the
		/// running left or right edge and the segment minimum for the next one.
		/// </summary>
		private void LayoutSegments(ref int width, ref float left, ref float right, float height, float top, ref double segmentMinimum, double logMinimum, double logMaximum, int firstIndex, double ratio, List<eexgc> segments)
		{
			for (int i = firstIndex; i < segments.Count; i++)
			{
				RectangleRD rectangleRD = default(RectangleRD);
				rectangleRD.Y = top;
				rectangleRD.Height = height;
				// Width is the segment's value span from the running minimum, times the ratio,
				// rounded. Ratio 2 with span 10..40 gives 60 pixels.
				rectangleRD.Width = (float)Math.Floor((segments[i].acfoh - segmentMinimum) * ratio + 0.5);
                
                if (m_bReversed)
				{
					rectangleRD.X = right - rectangleRD.Width;
					right = rectangleRD.X;
				}
				else
				{
					rectangleRD.X = left;
					// On normal axes the last segment is stretched to the right edge, so rounding
					// errors never leave a sliver.
					if (i == segments.Count - 1)
					{
						rectangleRD.Width = right - rectangleRD.X;
					}
				}
				segments[i].acfol = rectangleRD;
				// A segment with no break after it is the last one, so placement stops there.
				if (0 > segments[i].acfok)
				{
					break;
				}
				if (m_bReversed)
				{
					right -= (float)qqgua[segments[i].acfok].m_dGap;
				}
				else
				{
					// The next segment starts after this one's width and the break's gap. Values
					// resume at the break's end.
					left += (float)qqgua[segments[i].acfok].m_dGap + rectangleRD.Width;
				}
				segmentMinimum = qqgua[segments[i].acfok].m_dEnd;
				width = (int)(right - left);
			}
		}

		/// <summary>
		/// When the axis minimum lies before the first segment's start, places that first segment
		/// from the current edge with its full width.
		/// </summary>
		private void LayoutFirstSegment(int width, ref float left, ref float right, float height, float top, ref double segmentMinimum, ref double logMinimum, double logMaximum, ref int firstIndex, double ratio, List<eexgc> segments)
		{
			if (segmentMinimum < segments[0].acfog)
			{
				ScaleBreak scaleBreak = mhwqp(segments[0].acfog);
				if (scaleBreak == null)
				{
					scaleBreak = mhwqp(segmentMinimum);
				}
				// firstIndex 1 makes LayoutSegments skip the segment placed here.
				firstIndex = 1;
				RectangleRD rectangleRD = default(RectangleRD);
				rectangleRD.Y = top;
				rectangleRD.Height = height;
				_ = (segments[0].acfog - segmentMinimum) * scaleBreak.m_dGap / scaleBreak.qqgvu;
				rectangleRD.Width = (float)((segments[0].acfoh - segments[0].acfog) * ratio);
				if (m_bReversed)
				{
					rectangleRD.X = right - rectangleRD.Width;
					right = rectangleRD.X;
				}
				else
				{
					rectangleRD.X = left;
					left = rectangleRD.Right;
				}
				segments[0].acfol = rectangleRD;
				if (0 <= segments[0].acfok)
				{
					if (m_bReversed)
					{
						right -= (float)qqgua[segments[0].acfok].m_dGap;
					}
					else
					{
						left += (float)qqgua[segments[0].acfok].m_dGap;
					}
					segmentMinimum = qqgua[segments[0].acfok].m_dEnd;
					logMinimum = mdksj(segmentMinimum);
				}
				else
				{
					// With no break after the first segment, the running minimum becomes the axis
					// maximum.
					segmentMinimum = m_dMaximum;
					logMaximum = mdksj(segmentMinimum);
				}
			}
		}

        /// <summary>
        /// Returns the total gap pixels: full gaps of breaks lying wholly inside the range, plus
        /// the largest partial widths that dybcr and dybcs report at the minimum and maximum ends.
        /// </summary>
        private float GetScaleBreaksWidth(double minimum, double maximum, List<ScaleBreak> breaks, out float leadingWidth, out float trailingWidth)
        {
            float result = 0f;
            leadingWidth = 0f;
            trailingWidth = 0f;
            for (int i = 0; i < breaks.Count; i++)
            {
                bool startsInside = false;
                bool endsInside = false;
                float first = breaks[i].dybcr(minimum, out startsInside);
                float second = breaks[i].dybcs(maximum, out endsInside);
                // Reversed axes draw the minimum on the right, so the minimum-end width becomes
                // the trailing one.
                if (m_bReversed)
                {
                    if (trailingWidth < first)
                    {
                        trailingWidth = first;
                    }
                    if (leadingWidth < second)
                    {
                        leadingWidth = second;
                    }
                }
                else
                {
                    if (leadingWidth < first)
                    {
                        leadingWidth = first;
                    }
                    if (trailingWidth < second)
                    {
                        trailingWidth = second;
                    }
                }
                // A break that the range starts or ends inside is counted once, through the
                // partial widths, not as a full gap.
                if (breaks[i].dybcq(minimum, maximum) && (!startsInside) && (!endsInside))
                {
                    result += (float)breaks[i].m_dGap;
                }
            }
            return result + leadingWidth + trailingWidth;
        }

        /// <summary>
        /// Splits minimum..maximum into segments between the merged breaks. valueWidth returns the
        /// visible value span and gapWidth the gap pixels. Range 0..100 with a 40..60 break of gap
        /// 10 gives 0..40 and 60..100, an 80 value span and 10 pixels.
        /// </summary>
        private List<eexgc> CreateSegments(double minimum, double maximum, out List<ScaleBreak> breaks, out double valueWidth, out double gapWidth)
        {
            breaks = mhwqm(minimum, maximum, out double temp_dSubtractFromMin, out double temp_dAddToMax);
            valueWidth = 0.0;
            gapWidth = 0.0;
            List<eexgc> list = new List<eexgc>();
            // When mhwqm reports a covered span that encloses the range, one segment covers it
            // all.
            if (temp_dSubtractFromMin <= minimum && maximum <= temp_dAddToMax)
            {
                valueWidth = maximum - minimum;
                eexgc segment = new eexgc();
                segment.acfog = minimum;
                segment.acfoh = maximum;
                segment.acfoi = mdksj(segment.acfog);
                segment.acfoj = mdksj(segment.acfoh);
                segment.acfom = true;
                list.Add(segment);
                return list;
            }
            if (breaks != null)
            {
                double segmentStart = minimum;
                ScaleBreak scaleBreak = breaks[0];
                double dBegin = scaleBreak.m_dBegin;
                eexgc segment;
                // A segment before the first break exists only if the range starts before that
                // break.
                if (segmentStart < dBegin)
                {
                    segment = new eexgc();
                    segment.acfok = scaleBreak.qqgvt;
                    segment.acfog = segmentStart;
                    segment.acfoh = dBegin;
                    segment.acfoi = mdksj(segment.acfog);
                    segment.acfoj = mdksj(segment.acfoh);
                    valueWidth += dBegin - segmentStart;
                    if (scaleBreak.m_dEnd < maximum)
                    {
                        gapWidth += scaleBreak.m_dGap;
                    }
                    else
                    {
                        // A break running past the maximum contributes only the visible share of
                        // its gap, scaled by its qqgvu.
                        gapWidth += (maximum - scaleBreak.m_dBegin) / scaleBreak.qqgvu * scaleBreak.m_dGap;
                    }
                    list.Add(segment);
                }
                else
                {
                    // A range that starts inside the first break contributes the part of the gap
                    // from the minimum to the break's end.
                    gapWidth += (scaleBreak.m_dEnd - minimum) / scaleBreak.qqgvu * scaleBreak.m_dGap;
                }
                segmentStart = scaleBreak.m_dEnd;
                for (int i = 1; i < breaks.Count; i++)
                {
                    scaleBreak = breaks[i];
                    dBegin = scaleBreak.m_dBegin;
                    double dEnd = scaleBreak.m_dEnd;
                    segment = new eexgc();
                    segment.acfok = scaleBreak.qqgvt;
                    segment.acfog = segmentStart;
                    segment.acfoi = mdksj(segment.acfog);
                    // A break that ends inside the range closes this segment at its begin, and its
                    // full gap is counted.
                    if (dEnd <= maximum)
                    {
                        segment.acfoh = dBegin;
                        segment.acfoj = mdksj(segment.acfoh);
                        valueWidth += dBegin - segmentStart;
                        gapWidth += qqgua[scaleBreak.qqgvt].m_dGap;
                    }
                    else
                    {
                        // A break reaching past the maximum ends the list: the segment up to its
                        // begin is added with a partial gap, then the loop stops.
                        segment.acfoh = dBegin;
                        segment.acfoj = mdksj(segment.acfoh);
                        valueWidth += dBegin - segmentStart;
                        gapWidth += (maximum - dBegin) / (dEnd - dBegin) * scaleBreak.m_dGap;
                        list.Add(segment);
                        segmentStart = scaleBreak.m_dEnd;
                        break;
                    }
                    list.Add(segment);
                    segmentStart = scaleBreak.m_dEnd;
                }
                // Values after the last break up to the maximum form the tail segment.
                if (segmentStart < maximum)
                {
                    segment = new eexgc();
                    segment.acfog = segmentStart;
                    segment.acfoh = maximum;
                    segment.acfoi = mdksj(segment.acfog);
                    segment.acfoj = mdksj(segment.acfoh);
                    valueWidth += maximum - segmentStart;
                    list.Add(segment);
                }
            }
            else
            {
                valueWidth = maximum - minimum;
                eexgc segment = new eexgc();
                segment.acfog = minimum;
                segment.acfoh = maximum;
                segment.acfoi = mdksj(segment.acfog);
                segment.acfoj = mdksj(segment.acfoh);
                list.Add(segment);
            }
            if (list != null && 0 < list.Count)
            {
                // The last segment is flagged in acfom.
                list[list.Count - 1].acfom = true;
            }
            return list;
        }

        /// <summary>
        /// Filters the user's breaks to enabled, non-empty ones with a positive gap that overlap
        /// the range, then sorts and merges them. It returns null when none qualify.
        /// </summary>
        internal List<ScaleBreak> mhwqm(double minimum, double maximum, out double coveredMinimum, out double coveredMaximum, bool assignIndexes = false)
        {
            coveredMinimum = double.MaxValue;
            coveredMaximum = double.MinValue;
            if (m_listScaleBreaksFromUser != null && 0 < m_listScaleBreaksFromUser.Count)
            {
                List<ScaleBreak> list = new List<ScaleBreak>();
                for (int i = 0; i < m_listScaleBreaksFromUser.Count; i++)
                {
                    ScaleBreak scaleBreak = m_listScaleBreaksFromUser[i];
                    if (scaleBreak != null)
                    {
                        scaleBreak.ylogk(this);
                    }
                    // Overlap is tested with exclusive ends, so a break that only touches the
                    // minimum or maximum is left out.
                    if (scaleBreak.m_bEnabled && scaleBreak.m_dBegin < scaleBreak.m_dEnd && 0.0 < scaleBreak.m_dGap && !(scaleBreak.m_dEnd <= minimum) && !(maximum <= scaleBreak.m_dBegin))
                    {
                        if (minimum != double.MinValue && maximum != double.MaxValue && coveredMinimum <= minimum && maximum <= coveredMaximum)
                        {
                            if (scaleBreak.m_dBegin < coveredMinimum)
                            {
                                coveredMinimum = scaleBreak.m_dBegin;
                            }
                            if (coveredMaximum < scaleBreak.m_dEnd)
                            {
                                coveredMaximum = scaleBreak.m_dEnd;
                            }
                        }
                        // The list holds dybcp results, so merging below does not change the
                        // user's objects.
                        list.Add(scaleBreak.dybcp());
                    }
                }
                if (0 < list.Count)
                {
                    list.Sort();
                    for (int j = 0; j < list.Count; j++)
                    {
                        // Overlapping neighbours merge into the one with the larger gap, stretched
                        // over both. 10..20 gap 5 and 15..30 gap 8 give 10..30 gap 8.
                        if (j < list.Count - 1 && list[j].Overlap(list[j + 1]))
                        {
                            if (list[j].m_dGap < list[j + 1].m_dGap)
                            {
                                list[j + 1].m_dBegin = Math.Min(list[j].m_dBegin, list[j + 1].m_dBegin);
                                list[j + 1].m_dEnd = Math.Max(list[j].m_dEnd, list[j + 1].m_dEnd);
                                list.RemoveAt(j);
                            }
                            else
                            {
                                list[j].m_dBegin = Math.Min(list[j].m_dBegin, list[j + 1].m_dBegin);
                                list[j].m_dEnd = Math.Max(list[j].m_dEnd, list[j + 1].m_dEnd);
                                list.RemoveAt(j + 1);
                            }
                            // Stepping back one lets the merged break be compared with its earlier
                            // neighbour again.
                            if (0 < j)
                            {
                                j--;
                            }
                        }
                        // When indexes are assigned, each merged break gets its list position, and
                        // each user break that dybct matches takes the same index.
                        if (assignIndexes)
                        {
                            list[j].qqgvt = j;
                            foreach (ScaleBreak item in m_listScaleBreaksFromUser)
                            {
                                if (item.dybct(list[j]))
                                {
                                    item.qqgvt = list[j].qqgvt;
                                }
                            }
                            continue;
                        }
                        // Otherwise the merged break takes the index that its matching user break
                        // already holds.
                        foreach (ScaleBreak item2 in m_listScaleBreaksFromUser)
                        {
                            if (item2.dybct(list[j]))
                            {
                                list[j].qqgvt = item2.qqgvt;
                            }
                        }
                    }
                    return list;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the total gap pixels for the current range. It also reports, through the refs,
        /// the last break found crossing the minimum and the last crossing the maximum, with their
        /// visible widths.
        /// </summary>
        internal float mhwqn(ref ScaleBreak firstBreak, ref ScaleBreak lastBreak, ref float firstWidth, ref float lastWidth)
        {
            if (qqgua == null)
            {
                return 0f;
            }
            float gapSum = 0f;
            for (int i = 0; i < qqgua.Count; i++)
            {
                ScaleBreak scaleBreak = qqgua[i];
                if (!(scaleBreak.m_dGap <= 0.0) && !(scaleBreak.m_dEnd <= scaleBreak.m_dBegin) && scaleBreak.m_bEnabled)
                {
                    bool isInside = false;

                    float val = scaleBreak.dybcr(m_dMinimum, out isInside);
                    if (0f < val)
                    {
                        firstBreak = scaleBreak;
                        firstWidth = val;
                    }

                    val = scaleBreak.dybcs(m_dMaximum, out isInside);
                    if (0f < val)
                    {
                        lastBreak = scaleBreak;
                        lastWidth = val;
                    }

                    // Only breaks lying wholly within the range add their full gap. Breaks
                    // crossing an end add through the partial widths.
                    if (m_dMinimum <= scaleBreak.m_dBegin && scaleBreak.m_dEnd <= m_dMaximum)
                    {
                        gapSum += (float)scaleBreak.m_dGap;
                    }
                }
            }
            return gapSum + firstWidth + lastWidth;
        }

        /// <summary>
        /// Returns the first segment of the chosen set whose rectangle holds the point, or only the
        /// column when xOnly is true. Returns null when none does.
        /// </summary>
        internal eexgc mhwqo(int x, int y, int segmentSet = 0, bool xOnly = false)
        {
            if (qqgto != null)
            {
                List<eexgc> list = (segmentSet == 0) ? qqgto.olkpl : qqgto.olkpm;
                if (list != null)
                {
                    foreach (eexgc segment in list)
                    {
                        if (xOnly)
                        {
                            if ((float)x >= segment.acfol.X && (float)x <= segment.acfol.Right)
                            {
                                return segment;
                            }
                        }
                        else if (segment.acfol.Contains((float)x, (float)y))
                        {
                            return segment;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first merged break whose range holds the value, ends included.
        /// </summary>
        internal ScaleBreak mhwqp(double value)
        {
            if (qqgua != null)
            {
                foreach (ScaleBreak scaleBreak in qqgua)
                {
                    if (scaleBreak.m_dBegin <= value && value <= scaleBreak.m_dEnd)
                    {
                        return scaleBreak;
                    }
                }
            }
            return null;
        }

        internal override void qtbck(ViewXY view, int x, int y)
		{
			base.qtbck(view, x, y);
			// A new pan starts with neither end inside a break, so qtbcl sets the entry offsets up
			// again.
			qqgto.olkpp = false;
			qqgto.olkpq = false;
		}

        /// <summary>
        /// Pans the range by the mouse movement. While the minimum or maximum is inside a break,
        /// that end moves at the break's gap rate instead of the normal pixel rate.
        /// </summary>
        internal override void qtbcl(ViewXY view, int deltaX, ref int panStartX, int x, int y, ref double newMinimum, ref double newMaximum, double range)
        {
            base.qtbcl(view, deltaX, ref panStartX, x, y, ref newMinimum, ref newMaximum, range);
            int delta = deltaX;
            double dData = 0.0;
            ScaleBreak firstBreak = null;
            ScaleBreak lastBreak = null;
            float breaksWidth = 0f;
            if (qqgua != null && 0 < qqgua.Count)
            {
                float firstWidth = 0f;
                float lastWidth = 0f;
                breaksWidth = mhwqn(ref firstBreak, ref lastBreak, ref firstWidth, ref lastWidth);
                List<ScaleBreak> list;
                double valueWidth, gapWidth;
                CreateSegments(m_dMinimum, m_dMaximum, out list, out valueWidth, out gapWidth);
                ExtensionsClass.xcxdm(list);
                // qqguh is the value span of one pixel, taken from lfmyo over the plot width minus
                // the gap pixels. dData is the pan distance: 20 pixels at 0.5 per pixel is 10.
                qqguh = view.lfmyo(this, 100, 100, (int)(qqfed.vuair - breaksWidth), valueWidth) / 100.0;
                dData = qqguh * delta;
                bool minimumAdjusted = false;
                if (firstBreak != null)
                {
                    // On first entry into a break, the pan moves normally and the entry pixel and
                    // offset are stored for the next steps.
                    if (!qqgto.olkpp)
                    {
                        qqgto.olkpp = true;
                        newMinimum = qqgui + dData;
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                        }
                        newMaximum = newMinimum + (m_dMaximum - m_dMinimum);
                        qqgto.olkpr = x;
                        qqgtt = dData;
                        if (lastBreak != null)
                        {
                            qqgto.olkpq = true;
                            qqgto.olkps = x;
                            qqgtu = dData;
                        }
                        return;
                    }
                    float pixels = qqgto.olkpr - x;
                    if (m_bReversed)
                    {
                        pixels = -pixels;
                    }
                    // Inside the break the minimum moves by qqgvu / gap per pixel from the stored
                    // entry point, and mhwqq keeps it at the break's edge.
                    double shift = qqgtt + firstBreak.qqgvu / firstBreak.m_dGap * pixels;
                    newMinimum = qqgui + shift;
                    newMinimum = mhwqq(newMinimum, firstBreak, firstWidth);
                    if (m_bMouseDragSnapToDiv)
                    {
                        newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                    }
                    minimumAdjusted = true;
                    if (lastBreak == null)
                    {
                        newMaximum = qqguj + dData;
                        // Once the minimum has left the break, the pan origin is moved to the
                        // current pixel and the entry flag is cleared, so normal panning resumes
                        // from here.
                        if (firstBreak.m_dEnd < newMinimum || newMaximum < firstBreak.m_dBegin)
                        {
                            qqgui = newMinimum;
                            qqguj = newMaximum;
                            qqgtt = dData;
                            view.m_pointPanStart.X = panStartX = x;
                            qqgto.olkpp = false;
                        }
                        return;
                    }
                }
                else if (qqgto.olkpp)
                {
                    // The minimum has left its break since the last step, so the pan restarts from
                    // the current range.
                    newMinimum = m_dMinimum;
                    newMaximum = m_dMaximum;
                    qqgui = newMinimum;
                    qqguj = newMaximum;
                    qqgtt = dData;
                    view.m_pointPanStart.X = panStartX = x;
                    qqgto.olkpp = false;
                    if (lastBreak == null)
                    {
                        return;
                    }
                }
                if (lastBreak != null)
                {
                    // Same handling for the maximum, whose break entry is tracked with olkpq,
                    // olkps and qqgtu.
                    if (!qqgto.olkpq)
                    {
                        qqgto.olkpq = true;
                        if (!minimumAdjusted)
                        {
                            newMinimum = qqgui + dData;
                        }
                        newMaximum = newMinimum + (m_dMaximum - m_dMinimum);
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
                        }
                        qqgto.olkps = x;
                        qqgtu = dData;
                        return;
                    }
                    float pixels = qqgto.olkps - x;
                    if (m_bReversed)
                    {
                        pixels = -pixels;
                    }
                    double shift = qqgtu + lastBreak.qqgvu / lastBreak.m_dGap * pixels;
                    newMaximum = qqguj + shift;
                    newMaximum = mhwqr(newMaximum, lastBreak, lastWidth);
                    if (m_bMouseDragSnapToDiv)
                    {
                        newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
                    }
                    if (firstBreak == null)
                    {
                        if (!minimumAdjusted)
                        {
                            newMinimum = qqgui + dData;
                        }
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                        }
                        if (lastBreak.m_dEnd < newMaximum || newMaximum < lastBreak.m_dBegin)
                        {
                            qqgui = newMinimum;
                            qqguj = newMaximum;
                            qqgtu = dData;
                            view.m_pointPanStart.X = panStartX = x;
                            qqgto.olkpq = false;
                        }
                        return;
                    }
                }
                else if (qqgto.olkpq)
                {
                    // The maximum has left its break, so the pan origin is reset to the current
                    // range.
                    qqgui = m_dMinimum;
                    qqguj = m_dMaximum;
                    panStartX = x;
                    view.m_pointPanStart.X = x;
                    qqgto.olkpq = false;
                    if (firstBreak == null)
                    {
                        return;
                    }
                }
            }
            else
            {
                // Without breaks, the per-pixel value comes from the plot width between
                // qqfed.dsvge and qqfed.dsvgg.
                qqguh = view.lfmyo(this, 100, 100, qqfed.dsuza - 1 - qqfed.dsvge - qqfed.dsvgg, -1.0) / 100.0;
                dData = qqguh * delta;
            }
            // Plain panning shifts the minimum from the pan origin qqgui and keeps the span.
            // Snapping to divisions rounds the minimum only.
            if (firstBreak == null && lastBreak == null)
            {
                qqgto.olkpp = false;
                qqgto.olkpq = false;
                newMinimum = qqgui + dData;
                if (m_bMouseDragSnapToDiv)
                {
                    newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                }
                newMaximum = newMinimum + range;
            }
        }
        
        /// <summary>
        /// Pulls a value lying beyond a break's edge back toward that edge by the share of the gap
        /// that is hidden. Gap 20, visible 5 and qqguh 0.5 give 0.375, so a value past the end
        /// becomes end + 0.375 on a normal axis.
        /// </summary>
        internal double mhwqq(double value, ScaleBreak scaleBreak, float visibleGap)
		{
			if (m_bReversed)
			{
				if (scaleBreak.m_dEnd < value)
				{
					value = scaleBreak.m_dEnd - ((double)scaleBreak.m_dGap - (double)visibleGap) / (double)scaleBreak.m_dGap * qqguh;
				}
				else if (value < scaleBreak.m_dBegin)
				{
					value = scaleBreak.m_dBegin + ((double)scaleBreak.m_dGap - (double)visibleGap) / (double)scaleBreak.m_dGap * qqguh;
				}
			}
			else if (scaleBreak.m_dEnd < value)
			{
				value = scaleBreak.m_dEnd + ((double)scaleBreak.m_dGap - (double)visibleGap) / (double)scaleBreak.m_dGap * qqguh;
			}
			else if (value < scaleBreak.m_dBegin)
			{
				value = scaleBreak.m_dBegin - ((double)scaleBreak.m_dGap - (double)visibleGap) / (double)scaleBreak.m_dGap * qqguh;
			}
			return value;
		}

		/// <summary>
		/// Same adjustment as mhwqq, used for the maximum end while panning.
		/// </summary>
		internal double mhwqr(double value, ScaleBreak scaleBreak, float visibleGap)
		{
			if (m_bReversed)
			{
				if (scaleBreak.m_dEnd < value)
				{
					value = scaleBreak.m_dEnd - ((double)scaleBreak.m_dGap - (double)visibleGap) / (double)scaleBreak.m_dGap * qqguh;
				}
				else if (value < scaleBreak.m_dBegin)
				{
					value = scaleBreak.m_dBegin + ((double)scaleBreak.m_dGap - (double)visibleGap) / (double)scaleBreak.m_dGap * qqguh;
				}
			}
			else if (scaleBreak.m_dEnd < value)
			{
				value = scaleBreak.m_dEnd + ((double)scaleBreak.m_dGap - (double)visibleGap) / (double)scaleBreak.m_dGap * qqguh;
			}
			else if (value < scaleBreak.m_dBegin)
			{
				value = scaleBreak.m_dBegin - ((double)scaleBreak.m_dGap - (double)visibleGap) / (double)scaleBreak.m_dGap * qqguh;
			}
			return value;
		}

		/// <summary>
		/// Converts a pixel to a value across segments and gaps, including pixels outside the plot,
		/// choosing the walk direction by reversal.
		/// </summary>
		internal double mhwqs(int x)
		{
			if (m_bReversed)
			{
				return mhwqu(x);
			}
			return mhwqt(x);
		}

		/// <summary>
		/// Pixel-to-value for normal axes with breaks. Inside a segment it interpolates linearly,
		/// inside a gap at the break's qqgvu / gap rate, and outside the plot it walks through the
		/// breaks beyond the ends.
		/// </summary>
		internal double mhwqt(int x)
		{
			int areaLeft = qqfed.dsuzd + 1;
			int areaRight = qqfed.dsuzc - qqfed.dsuze - 1;
			int breakIndex = -1;
			if (areaLeft <= x && x <= areaRight)
			{
				eexgc before = null;
				for (int i = 0; i < qqgto.olkpl.Count; i++)
				{
					eexgc segment = qqgto.olkpl[i];
					if (x < segment.acfol.X)
					{
						breakIndex = segment.acfok - 1;
						break;
					}
					if (segment.acfol.X <= x && x <= segment.acfol.Right)
					{
						// Segment X 50, minimum 0 and ratio 2 put x = 70 at value 10.
						return segment.acfog + (x - segment.acfol.X) / qqgto.olkpn.grqcx;
					}
					if (segment.acfol.Right < x && (i == qqgto.olkpl.Count - 1 || (i < qqgto.olkpl.Count - 1 && x < qqgto.olkpl[i + 1].acfol.X)))
					{
						breakIndex = segment.acfok;
						before = segment;
						break;
					}
				}
				if (breakIndex < 0)
				{
					return double.NaN;
				}
				ScaleBreak scaleBreak = qqgua[breakIndex];
				if (before != null)
				{
					// In a gap, values rise at qqgvu per gap width. Right edge 130, begin 40,
					// qqgvu 20 and gap 10 give x = 135 → 50.
					return scaleBreak.m_dBegin + (x - before.acfol.Right) * scaleBreak.qqgvu / scaleBreak.m_dGap;
				}
				return qqgto.olkpl[0].acfog - (qqgto.olkpl[0].acfol.X - x) * scaleBreak.qqgvu / scaleBreak.m_dGap;
			}
			double ratio = qqgto.olkpn.grqcx;
			// Left of the plot, the walk goes backwards, alternating value spans at the ratio and
			// break gaps, until x is reached.
			if (x < areaLeft)
			{
				eexgc first = qqgto.olkpl[0];
				breakIndex = first.acfok - 1;
				if (breakIndex < 0)
				{
					for (int j = qqgua.Count - 1; 0 <= j; j--)
					{
						if (qqgua[j].m_dEnd <= first.acfog)
						{
							breakIndex = j;
							break;
						}
					}
					if (breakIndex < 0)
					{
						// With no break before the first segment, values go on linearly to the
						// left.
						return first.acfog - (first.acfol.X - x) / ratio;
					}
				}
				ScaleBreak scaleBreak = qqgua[breakIndex];
				double position = first.acfol.X;
				position -= (first.acfog - scaleBreak.m_dEnd) * ratio;
				if (position <= x)
				{
					return scaleBreak.m_dEnd + (x - position) / ratio;
				}
				while (x < position && 0 < breakIndex)
				{
					position -= scaleBreak.m_dGap;
					if (position <= x)
					{
						return scaleBreak.m_dBegin + (x - position) * scaleBreak.qqgvu / scaleBreak.m_dGap;
					}
					breakIndex--;
					position -= (scaleBreak.m_dBegin - qqgua[breakIndex].m_dEnd) * ratio;
					if (position <= x)
					{
						return qqgua[breakIndex].m_dEnd + (x - position) / ratio;
					}
					scaleBreak = qqgua[breakIndex];
				}
				position -= scaleBreak.m_dGap;
				if (position <= x)
				{
					return scaleBreak.m_dBegin + (x - position) * scaleBreak.qqgvu / scaleBreak.m_dGap;
				}
				return scaleBreak.m_dBegin - (position - x) / ratio;
			}
			// Right of the plot, the walk goes forward from the last segment through the following
			// breaks in the same way.
			eexgc last = qqgto.olkpl[qqgto.olkpl.Count - 1];
			breakIndex = last.acfok;
			if (breakIndex < 0)
			{
				for (int k = 0; k < qqgua.Count; k++)
				{
					ScaleBreak candidate = qqgua[k];
					if (last.acfoh <= candidate.m_dBegin)
					{
						breakIndex = k;
						break;
					}
				}
			}
			if (breakIndex < 0)
			{
				return last.acfoh + (x - last.acfol.Right) / ratio;
			}
			ScaleBreak nextBreak = qqgua[breakIndex];
			double right = last.acfol.Right;
			right += (nextBreak.m_dBegin - last.acfoh) * ratio;
			if (x < right)
			{
				return last.acfoh + (x - last.acfol.Right) / ratio;
			}
			while (right < x && breakIndex < qqgua.Count - 1)
			{
				if (x <= right + nextBreak.m_dGap)
				{
					return nextBreak.m_dBegin + (x - right) * nextBreak.qqgvu / nextBreak.m_dGap;
				}
				right += nextBreak.m_dGap;
				breakIndex++;
				right += (qqgua[breakIndex].m_dBegin - nextBreak.m_dEnd) * ratio;
				if (x < right)
				{
					return qqgua[breakIndex].m_dBegin - (right - x) / ratio;
				}
				nextBreak = qqgua[breakIndex];
			}
			if (x < right + nextBreak.m_dGap)
			{
				return nextBreak.m_dBegin + (x - right) * nextBreak.qqgvu / nextBreak.m_dGap;
			}
			right += nextBreak.m_dGap;
			return nextBreak.m_dEnd + (x - right) / ratio;
		}

		/// <summary>
		/// Mirror of mhwqt for reversed axes, where values grow to the left: inside a segment the
		/// value is its minimum plus the pixel's distance from the right edge over the ratio.
		/// </summary>
		internal double mhwqu(int x)
		{
			int areaLeft = qqfed.dsuzd + 1;
			int areaRight = qqfed.dsuzc - qqfed.dsuze - 1;
			double ratio = qqgto.olkpn.grqcx;
			int breakIndex = -1;
			if (areaLeft <= x && x <= areaRight)
			{
				ScaleBreak scaleBreak = null;
				for (int i = 0; i < qqgto.olkpl.Count; i++)
				{
					eexgc segment = qqgto.olkpl[i];
					if (segment.acfol.X <= x && x <= segment.acfol.Right)
					{
						return segment.acfog + (segment.acfol.Right - x) / ratio;
					}
					// On a reversed axis, a pixel right of a segment lies in the break before it,
					// so values fall from that break's end.
					if (segment.acfol.Right < x)
					{
						breakIndex = segment.acfok - 1;
						if (breakIndex < 0)
						{
							for (int j = qqgua.Count - 1; 0 <= j; j--)
							{
								if (qqgua[j].m_dEnd <= segment.acfog)
								{
									breakIndex = j;
									break;
								}
							}
						}
						scaleBreak = qqgua[breakIndex];
						return scaleBreak.m_dEnd - (x - segment.acfol.Right) * scaleBreak.qqgvu / scaleBreak.m_dGap;
					}
				}
				eexgc lastSegment = qqgto.olkpl[qqgto.olkpl.Count - 1];
				breakIndex = lastSegment.acfok;
				if (breakIndex < 0)
				{
					return lastSegment.acfoh + (x - lastSegment.acfol.X) / qqgto.olkpn.grqcx;
				}
				scaleBreak = qqgua[breakIndex];
				return scaleBreak.m_dBegin + (lastSegment.acfol.Left - x) * scaleBreak.qqgvu / scaleBreak.m_dGap;
			}
			// Left of the plot on a reversed axis, values grow past the last segment, so the walk
			// goes forward through the later breaks.
			if (x < areaLeft)
			{
				eexgc last = qqgto.olkpl[qqgto.olkpl.Count - 1];
				breakIndex = last.acfok;
				ScaleBreak nextBreak = null;
				double position = last.acfol.X;
				if (breakIndex < 0)
				{
					for (int k = 0; k < qqgua.Count; k++)
					{
						if (last.acfoh <= qqgua[k].m_dBegin)
						{
							breakIndex = k;
							break;
						}
					}
				}
				if (breakIndex < 0)
				{
					return last.acfoh + (last.acfol.X - x) / ratio;
				}
				nextBreak = qqgua[breakIndex];
				position -= (nextBreak.m_dBegin - last.acfoh) * ratio;
				if (position <= x)
				{
					return last.acfoh + (last.acfol.X - x) / ratio;
				}
				while (x < position && breakIndex < qqgua.Count - 1)
				{
					position -= nextBreak.m_dGap;
					if (position <= x)
					{
						return nextBreak.m_dEnd - (x - position) * nextBreak.qqgvu / nextBreak.m_dGap;
					}
					breakIndex++;
					position -= (qqgua[breakIndex].m_dBegin - nextBreak.m_dEnd) * ratio;
					nextBreak = qqgua[breakIndex];
					if (position <= x)
					{
						return nextBreak.m_dBegin - (x - position) / ratio;
					}
				}
				position -= nextBreak.m_dGap;
				if (position <= x)
				{
					return nextBreak.m_dEnd - (x - position) * nextBreak.qqgvu / nextBreak.m_dGap;
				}
				return nextBreak.m_dEnd + (position - x) / ratio;
			}
			// Right of the plot on a reversed axis, values fall below the first segment, so the
			// walk goes backwards through the earlier breaks.
			eexgc first = qqgto.olkpl[0];
			breakIndex = -1;
			if (0 <= first.acfok)
			{
				breakIndex = first.acfok - 1;
			}
			if (breakIndex < 0)
			{
				for (int m = qqgua.Count - 1; 0 <= m; m--)
				{
					if (qqgua[m].m_dEnd <= first.acfog)
					{
						breakIndex = m;
						break;
					}
				}
			}
			if (breakIndex < 0)
			{
				return first.acfog - (x - first.acfol.Right) / ratio;
			}
			ScaleBreak previousBreak = qqgua[breakIndex];
			double right = first.acfol.Right;
			right += (first.acfog - previousBreak.m_dEnd) * ratio;
			if (x < right)
			{
				return first.acfog - (x - first.acfol.Right) / ratio;
			}
			while (right < x && 0 < breakIndex)
			{
				right += previousBreak.m_dGap;
				if (x <= right)
				{
					return previousBreak.m_dBegin + (right - x) * previousBreak.qqgvu / previousBreak.m_dGap;
				}
				breakIndex--;
				right += (previousBreak.m_dBegin - qqgua[breakIndex].m_dEnd) * ratio;
				previousBreak = qqgua[breakIndex];
				if (x < right)
				{
					return previousBreak.m_dEnd + (right - x) / ratio;
				}
			}
			right += previousBreak.m_dGap;
			if (x < right)
			{
				return previousBreak.m_dBegin + (right - x) * previousBreak.qqgvu / previousBreak.m_dGap;
			}
			return previousBreak.m_dBegin - (x - right) / ratio;
		}

		/// <summary>
		/// Returns false when breaks overlap the set and the value falls in a primary segment other
		/// than qqgts. Otherwise it returns true, or with checkPrimarySegment, whether the value
		/// lies within qqgts.
		/// </summary>
		internal static bool mhwqv(AxisX axis, int segmentSet, double value, bool checkPrimarySegment = false)
		{
			if (axis.mhwpo(segmentSet))
			{
				foreach (eexgc item in axis.qqgto.olkpl)
				{
					if (item != axis.qqgts && item.acfog <= value && value <= item.acfoh)
					{
						return false;
					}
				}
			}
			if (checkPrimarySegment)
			{
				return axis.qqgts.acfog <= value && value <= axis.qqgts.acfoh;
			}
			return true;
		}

		#region public Properties

        /// <summary>
        /// Triggering options. Used when ScrollMode is 'Triggered'.
        /// </summary>
        [Description("Triggering options. Used when ScrollMode is 'Triggered'.")]
        public Triggering Triggering
        {
            get
            {
                return m_triggering;
            }
            set
            {
                SetTriggering(value);
                // xvryd is called with this axis and flag mask 0 after the triggering is replaced.
                xvryd(this, this, 0u, "");
            }
        }
       
        /// <summary>
        /// ScrollMode.
        /// </summary>
        /// <remarks>
        /// With help of certain ScrollMode, X axis is able to move automatically.
        /// </remarks>
        [Description("Scroll mode.")]
        [DefaultValue(XAxisScrollMode.None)]
        public XAxisScrollMode ScrollMode
        {
            get
            {
                return m_enumScrollMode;
            }
            set
            {
                // The base mask 128 | 131072 is widened with 4 when leaving Sweeping mode.
                uint mask = 128u | 131072u;

                if (m_enumScrollMode == XAxisScrollMode.Sweeping) mask |= 4u;
                
                // Log scales and enabled breaks allow only the None scroll mode. Both refusals
                // throw before anything changes.
                if (value != XAxisScrollMode.None && m_scaleType == ScaleType.Logarithmic)
                {
                    throw new System.Exception(eexkz.snhnm(23584));
                }

                if (mhwpp() && value != XAxisScrollMode.None)
                {
                    throw new System.Exception(eexkz.snhnm(23663));
                }

                m_enumScrollMode = value;
                // The current position is assigned again, so the new mode's rules act on it at
                // once.
                ScrollPosition = m_dScrollPos;
                xvryd(this, this, mask, "");

            }
        }
                
        /// <summary>
        /// AllowScaling.
        /// </summary>
        /// <remarks>
        /// When true (default), axis Min and Max values can be adjusted by user.
        /// </remarks>
        [Description("Axis min and max values adjust by user.")]
        [DefaultValue(true)]
        public bool AllowScaling
        {
            get
            {
                return m_bAllowMouseScaling;
            }
            set
            {
                // Sweeping forces mouse scaling off. A request for true throws after the flag is
                // set to false, and no notification follows.
                if (m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    m_bAllowMouseScaling = false;
                    if (value == true)
                    {
                        throw new System.Exception(eexkz.snhnm(17331));
                    }
                }
                else
                {
                    m_bAllowMouseScaling = value;
                    xvryd(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// ScrollPosition.
        /// </summary>
        [Description("Current real-time scrolling position, in X axis values")]
        [DefaultValue(typeof(double), "0")]
        public double ScrollPosition
        {
            get
            {
                return m_dScrollPos;
            }
            set
            {
                double dOldPos = m_dScrollPos;
                m_dScrollPos = value;

                // Each mode moves the range in its own way when the position leaves the visible
                // part. Every move that shifts the range to a higher maximum drops old data with
                // mhwpx.
                switch (m_enumScrollMode)
                {
                    default:
                        break;
                    case XAxisScrollMode.None:
                        qqgtn = false;
                        break;
                    case XAxisScrollMode.Scrolling:
                        #region Scrolling
                        {
                            uint mask = 131072u;
                            double dRange = m_dMaximum - m_dMinimum;
                            // The gap is a share of the range. 10 percent of 0..100 is 10, so a
                            // position past 90 moves the range.
                            double dGap = m_dScrollingGapPercents * (m_dMaximum - m_dMinimum) / 100;
                            if (m_dScrollPos > m_dMaximum - dGap)
                            {
                                // Position 95 gives maximum 105 and minimum 5, so the span stays
                                // the same.
                                m_dMaximum = m_dScrollPos + dGap;
                                m_dMinimum = m_dMaximum - dRange;
                                mhwpx();
                                bool seriesChanged = false;
                                mdksf(ref seriesChanged);
                                if (seriesChanged)
                                {
                                    mask |= 32768u;
                                }

                                // A jump that leaves the old position outside the new range asks
                                // for a full refresh (128). Otherwise the scroll flag 262144 is
                                // sent.
                                if (dOldPos < m_dMinimum || m_dScrollPos > m_dMaximum)
                                {
                                    mask |= 128u;
                                }
                                else
                                {
                                    mask |= 262144u;
                                }

                                qqgtn = true;
                                xvryd(this, this, mask, "");
                                return;
                            }

                            // Scrolling back below the gap at the start moves the range down. No
                            // data is dropped in this direction.
                            if (m_dScrollPos < m_dMinimum + dGap)
                            {
                                m_dMinimum = m_dScrollPos - dGap;
                                m_dMaximum = m_dMinimum + dRange;
                                bool seriesChanged = false;
                                mdksf(ref seriesChanged);
                                if (seriesChanged)
                                {
                                    mask |= 32768u;
                                }

                                if (dOldPos < m_dMinimum || m_dScrollPos > m_dMaximum)
                                {
                                    mask |= 128u;
                                }
                                else
                                {
                                    mask |= 262144u;
                                }

                                qqgtn = true;
                                xvryd(this, this, mask, "");
                                return;
                            }
                        }
                        #endregion
                        break;
                    case XAxisScrollMode.Stepping:
                        #region Stepping
                        {
                            qqgtn = false;
                            uint mask = 131072u;
                            double dRange = m_dMaximum - m_dMinimum;
                            double dNewValue = m_dScrollPos;
                            // Stepping moves by whole intervals, but a position past more than one
                            // interval is jumped to directly. Maximum 100, interval 10: position
                            // 105 gives 110, position 125 gives 125.
                            if (m_dScrollPos > m_dMaximum)
                            {
                                if (dNewValue > m_dMaximum + m_dSteppingInterval)
                                {
                                    m_dMaximum = dNewValue;
                                }
                                else
                                {
                                    m_dMaximum += m_dSteppingInterval;
                                }
                                m_dMinimum = m_dMaximum - dRange;
                                mhwpx();
                                bool seriesChanged = false;
                                mdksf(ref seriesChanged);
                                if (seriesChanged)
                                {
                                    mask |= 32768u;
                                }
                                mask |= 128u;
                                xvryd(this, this, mask, "");
                                return;
                            }

                            if (m_dScrollPos < m_dMinimum)
                            {
                                // Below the minimum the range steps back by exactly one interval,
                                // whatever the position.
                                m_dMinimum = m_dMinimum - m_dSteppingInterval;
                                m_dMaximum = m_dMinimum + dRange;
                                bool seriesChanged = false;
                                mdksf(ref seriesChanged);
                                if (seriesChanged)
                                {
                                    mask |= 32768u;
                                }
                                mask |= 128u;
                                xvryd(this, this, mask, "");
                                return;
                            }
                        }
                        #endregion
                        break;
                    case XAxisScrollMode.Sweeping:
                        #region Sweeping
                        {
                            qqgtn = false;
                            uint mask = 131072u;
                            double dRange = m_dMaximum - m_dMinimum;
                            // Sweeping keeps two passes on screen, and the range moves only once
                            // the position passes a second full range. 0..100 with position 250
                            // moves by one range to 100..200.
                            if (m_dScrollPos > m_dMinimum + dRange * 2.0)
                            {
                                //shift series, which causes axis also to shift
                                int j = (int)((m_dScrollPos - m_dMaximum) / dRange);
                                m_dMaximum += dRange * (double)j;
                                m_dMinimum += dRange * (double)j;
                                mhwpx();
                                bool seriesChanged = false;
                                mdksf(ref seriesChanged);
                                if (seriesChanged)
                                {
                                    mask |= 32768u;
                                }
                                mask |= 128u;
                                xvryd(this, this, mask, "");
                                return;
                            }
                        }
                        #endregion
                        break;
                    case XAxisScrollMode.Triggering:
                        #region Triggering
                        {
                            qqgtn = false;
                            uint mask = 131072u;

                            //Seek to trigger if there exists a distance to a next trigger which fits the view.
                            double dTriggerPos;
                            // When a trigger is found, only old data is dropped, and no range
                            // change or notification is sent from here.
                            if(m_triggering.SeekToTrigger(out dTriggerPos))
                            {
                                mhwpx();
                                break;
                            }
                            //If not triggered, shift one window width
                            double dRange = m_dMaximum - m_dMinimum;
                            // Without a trigger, the window ends at the current position and keeps
                            // its span.
                            m_dMaximum = m_dScrollPos;
                            m_dMinimum = m_dMaximum - dRange;
                            mhwpx();
                            mask |= 128u;
                            bool seriesChanged = false;
                            mdksf(ref seriesChanged);
                            if (seriesChanged)
                            {
                                mask |= 32768u;
                            }
                            xvryd(this, this, mask, "");
                        }
                        #endregion
                        break;
                }
            }        
        }

        /// <summary>
        /// ScrollingGap.
        /// </summary>
        [Description("Scrolling gap, percents of graph width.")]
        [DefaultValue(typeof(double), "0")]
        public double ScrollingGap
        {
            get
            {
                return m_dScrollingGapPercents;
            }
            set
            {
                double dOldGap = m_dScrollingGapPercents;
                // The gap is clamped to 0..90 percent, so -5 becomes 0 and 95 becomes 90.
                if (value < 0)
                {
                    m_dScrollingGapPercents = 0;
                }
                else if (value > 90)
                {
                    m_dScrollingGapPercents = 90;
                }
                else
                {
                    m_dScrollingGapPercents = value;
                }

                if (m_dScrollingGapPercents > dOldGap)
                {
                    //If to increase the gap, recalculate the Minimum and Maximum scale values so that the position stays same
                    double dRange = m_dMaximum - m_dMinimum;
                    // A wider gap moves the range when the position now falls inside it. Range
                    // 0..100, new gap 20 and position 85 give 5..105, and SetMinimum then takes
                    // over instead of the notification below.
                    if (m_dScrollPos > m_dMinimum + dRange * (100.0 - m_dScrollingGapPercents) / 100.0)
                    {
                        m_dMaximum = m_dScrollPos + dRange * m_dScrollingGapPercents / 100.0;
                        SetMinimum(m_dMaximum - dRange);
                        return;
                    }
                }

                xvryd(this, this, 131200u, "");
            }
        }
        
        /// <summary>
        /// SteppingInterval.
        /// </summary>
        [Description("Stepping interval.")]
        [DefaultValue(typeof(double), "1")]
        public double SteppingInterval
        {
            get
            {
                return m_dSteppingInterval;
            }
            set
            {
                // The interval is stored as given. ScrollPosition uses it in Stepping mode.
                m_dSteppingInterval = value;
                xvryd(this, this, 131200u, "");
            }
        }
        
        /// <summary>
        /// SweepingGap.
        /// </summary>
        [Description("Sweeping gap, percents of graph width.")]
        [DefaultValue(typeof(double), "5")]
        public double SweepingGap
        {
            get
            {
                return m_dSweepingGapPercents;
            }
            set
            {
                // Clamped to 0..50 percent. No notification is sent; mhwqh reads the value at the
                // next layout.
                if (value < 0)
                {
                    m_dSweepingGapPercents = 0;
                }
                else if (value > 50)
                {
                    m_dSweepingGapPercents = 50;
                }
                else
                {
                    m_dSweepingGapPercents = value;
                }
            }
        }
        
        /// <summary>
        /// Position.
        /// </summary>
        [Description("X-Axis placement as percents of the graph height.")]
        [DefaultValue(typeof(double), "100")]
        public double Position
        {
            get
            {
                return m_dPositionInPercents;
            }
            set
            {
                m_dPositionInPercents = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// VerticalAlign.
        /// </summary>
        [Description("Axis alignment from its calculated position.")]
        [DefaultValue(AlignmentVertical.Bottom)]
        public AlignmentVertical VerticalAlign
        {
            get
            {
                return m_enumAlignment;
            }
            set
            {
                m_enumAlignment = value;
                xvryd(this, this, 0u, "");
            }
        }
        
        /// <summary>
        /// LabelsPosition.
        /// </summary>
        [Description("Labels position.")]
        [DefaultValue(Alignment.Far)]
        public Alignment LabelsPosition
        {
            get
            {
                return m_enumLabelsPos;
            }
            set
            {
                m_enumLabelsPos = value;
                // Label position changes send mask 2 rather than the 0 used by the other layout
                // properties.
                xvryd(this, this, 2u, "");
            }
        }       

        /// <summary>
        /// Title object of this axis.
        /// </summary>
        [Description("Axis title.")]
        public AxisXTitle Title
        {
            get
            {
                return m_title;
            }
            set
            {
                SetTitle(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Units object of this axis.
        /// </summary>
        [Description("Axis units.")]
        public AxisXTitle Units
        {
            get
            {
                return m_units;
            }
            set
            {
                SetUnits(value);
                xvryd(this, this, 0u, "");
            }
        }
       
        /// <summary>
        /// The base setup runs first. Then the value type, resize cursor and child objects are set,
        /// and empty break lists are created so layout and conversions can read them.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            ChartTools.wxpnd(ref m_axisColorUI, DefaultColors.XAxis, ref qqgqz);

            m_valueType = AxisValueType.Number;
            m_cursorNibScaleDrag = MouseCursors.SizeWE;
            m_bKeepDivCount = false;

            // An axis already in Sweeping mode must not allow mouse scaling, matching the rule in
            // AllowScaling.
            if(m_enumScrollMode == XAxisScrollMode.Sweeping)
            {
                m_bAllowMouseScaling = false;
            }

            CreateTriggering();
            CreateTitle();
            CreateUnits();
            //
            qqgua = new List<ScaleBreak>();
            m_listScaleBreaksFromUser = new List<ScaleBreak>();
        }
        #endregion

        #region internal properties

        /// <summary>
        /// GridSegmentIndex.
        /// </summary>
        /// <remarks>
        /// Inside grid segment of the selected index, grid is not clipped by the grid segment.
        /// </remarks>
        [Description("GridSegmentIndex, Clip grid inside segment of the index.")]
        [DefaultValue(-1)]
        public int GridSegmentIndex
        {
            get
            {
                return m_iGridSegmentIndex;
            }
            set
            {
                // Same clamping as SetGridSegmentIndex: any value below -1 becomes -1.
                if (value < -1)
                {
                    m_iGridSegmentIndex = -1;
                }
                else
                {
                    m_iGridSegmentIndex = value;
                }
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Scale breaks of this axis.
        /// </summary>
        [Description("ScaleBreaks list. Used to not display defined axis value ranges.")]
        public List<ScaleBreak> ScaleBreaks
        {
            get
            {
                return m_listScaleBreaksFromUser;
            }
            set
            {
                // A list that is replaced has its breaks disposed and is cleared. Assigning the
                // same list again keeps it.
                if (m_listScaleBreaksFromUser != null && !ReferenceEquals(m_listScaleBreaksFromUser, value))
                {
                    foreach (ScaleBreak item in m_listScaleBreaksFromUser)
                    {
                        item.Dispose();
                    }
                    m_listScaleBreaksFromUser.Clear();
                }
                // Breaks require scroll mode None and a linear scale. Either rule throws.
                if (m_enumScrollMode != XAxisScrollMode.None)
                {
                    throw new Exception(eexkz.snhnm(17406));
                }
                if (m_scaleType != ScaleType.Linear)
                {
                    throw new Exception(eexkz.snhnm(17155));
                }
                
                m_listScaleBreaksFromUser = value;
                if (m_listScaleBreaksFromUser != null)
                {
                    foreach (ScaleBreak item2 in m_listScaleBreaksFromUser)
                    {
                        if (item2 != null)
                        {
                            item2.ylogk(this);
                        }
                    }
                }
                // The merged list is rebuilt over an unbounded range, with indexes assigned back
                // onto the user's breaks, so segments and breaks share index numbers.
                qqgua = mhwqm(double.MinValue, double.MaxValue, out double _, out double _, true);
                xvryd(this, this, 128u, "");
            }
        }

        /// <summary>
        /// ExplicitAutoPlacementSide.
        /// </summary>
        /// <remarks>
        /// Axis automatic location, when XAxisAutoPlacement is Explicit.
        /// </remarks>
        [Description("Axis automatic location, when XAxisAutoPlacement is Explicit.")]
        [DefaultValue(XAxisExplicitAutoPlacementSide.Bottom)]
        public XAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
        {
            get
            {
                return m_eExplicitAutoPlacementSide;
            }
            set
            {
                // Notification is sent only on a real change, so assigning the same side again
                // does nothing.
                if (value != m_eExplicitAutoPlacementSide)
                {
                    m_eExplicitAutoPlacementSide = value;
                    xvryd(this, this, 1024u, "");
                }
            }
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Measures one label for mhwqa. It returns the label's horizontal extent and raises qqgrc
        /// to the tallest vertical extent found so far.
        /// </summary>
        private float MeasureLabel(string text, ref LabelMeasureContext context)
		{
			// Horizontal labels, including upside-down ones, use the text rectangle as it is.
			if (m_dLabelsAngle == 0.0 || m_dLabelsAngle == 180.0 || m_dLabelsAngle == -180.0)
			{
				RectangleRD rectangleRD = RectangleRD.Empty;
				if (context.MeasureText != null)
				{
					rectangleRD = context.MeasureText(text, context.Font);
				}
				if (qqgrc < rectangleRD.Height)
				{
					qqgrc = rectangleRD.Height;
				}
				return rectangleRD.Width;
			}
			// Vertical labels swap the two sides: text width becomes height and text height
			// becomes the extent along the axis.
			if (m_dLabelsAngle == 90.0 || m_dLabelsAngle == 270.0 || m_dLabelsAngle == -90.0)
			{
				RectangleRD rectangleRD2 = RectangleRD.Empty;
				if (context.MeasureText != null)
				{
					rectangleRD2 = context.MeasureText(text, context.Font);
				}
				if (qqgrc < rectangleRD2.Width)
				{
					qqgrc = rectangleRD2.Width;
				}
				return rectangleRD2.Height;
			}
			// Other angles use the rotated height from mdksy and the rotated width from mhwqb.
			qqgrc = Math.Max(qqgrc, AxisBase.mdksy(text, context.Font, m_dLabelsAngle, context.MeasureText).Height);
			return mhwqb(text, context.Font, m_dLabelsAngle, context.MeasureText);
		}
        #endregion

        #region helper 'providers' for Axis.Fit();

        /// <summary>
        /// The X range of one series as found by Fit. HasRange stays false when the series reported
        /// none.
        /// </summary>
        internal struct SeriesXRange
        {
            internal double XMin;
            internal double XMax;
            internal bool HasRange;
        }

        [StructLayout(LayoutKind.Auto)]
        private struct LabelMeasureContext
        {
            public AxisX Axis;
            public LightningChart.onyai MeasureText;
            public SharedFont Font;
        }

        /// <summary>
        /// Scales coordinates in place for Parallel.For. Each index touches only its own element,
        /// so no locking is needed.
        /// </summary>
        private sealed class CoordScaler
        {
            public int[] Coords;
            public float Scale;
            public CoordScaler()
            {
            }
            internal void ScaleCoord(int index)
            {
                float scaled = Scale * (float)Coords[index];
                // Rounds half away from zero. With scale 1.5, coordinate 3 becomes 5 and -3
                // becomes -5.
                if (scaled < 0f)
                {
                    Coords[index] = (int)(scaled - 0.5f);
                }
                else
                {
                    Coords[index] = (int)(scaled + 0.5f);
                }
            }
        }

        /// <summary>
        /// Shared state for the parallel range collection in Fit. Ranges and HorizontalBars are
        /// safe per task, and the bar totals are changed under SyncRoot.
        /// </summary>
        private sealed class FitContext
        {
            public IList<SeriesBaseXY> Series;

            public bool Thorough;

            public SeriesXRange[] Ranges;

            public AxisX Axis;

            public object SyncRoot;

            public bool HasBars;

            public double BarMax;

            public double BarMin;

            public ConcurrentBag<BarSeries> HorizontalBars;

            public FitContext()
            {
            }

            internal void CollectRange(int index)
            {
                SeriesBaseXY seriesBaseXY = Series[index];
                // Hidden series, and series left out of auto fit, keep HasRange false.
                if (seriesBaseXY.m_bVisible && seriesBaseXY.m_bIncludeInAutoFit)
                {
                    if (seriesBaseXY is PointLineSeriesBase)
                    {
                        PointLineSeriesBase pointLineSeriesBase = seriesBaseXY as PointLineSeriesBase;
                        // Cached statistics are reused unless a thorough fit is requested or the
                        // cache is invalid.
                        if (Thorough || !pointLineSeriesBase.m_stat.StatDataValid)
                        {
                            if (pointLineSeriesBase.GetXMinMax(out double xMin, out double xMax))
                            {
                                Ranges[index].XMax = xMax;
                                Ranges[index].XMin = xMin;
                                Ranges[index].HasRange = true;
                            }
                        }
                        else
                        {
                            Ranges[index].XMax = pointLineSeriesBase.m_stat.XMax;
                            Ranges[index].XMin = pointLineSeriesBase.m_stat.XMin;
                            Ranges[index].HasRange = true;
                        }
                    }
                    else if (seriesBaseXY is BlockSeriesBase)
                    {
                        BlockSeriesBase blockSeriesBase = seriesBaseXY as BlockSeriesBase;
                        if (Thorough || !blockSeriesBase.qqfwd.StatDataValid)
                        {
                            if (blockSeriesBase.GetXMinMax(out double xMin, out double xMax))
                            {
                                Ranges[index].XMax = xMax;
                                Ranges[index].XMin = xMin;
                                Ranges[index].HasRange = true;
                            }
                        }
                        else
                        {
                            Ranges[index].XMax = blockSeriesBase.qqfwd.XMax;
                            Ranges[index].XMin = blockSeriesBase.qqfwd.XMin;
                            Ranges[index].HasRange = true;
                        }
                    }
                    else if (seriesBaseXY is BarSeries)
                    {
                        BarSeries barSeries = seriesBaseXY as BarSeries;
                        int valueCount = barSeries.m_aValues.Length;
                        // Vertical bars put locations on this axis. The series slot ends with its
                        // last bar's position, while the bar totals hold the full extent.
                        if (Axis.qqfed.m_viewXY.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
                        {
                            for (int i = 0; i < valueCount; i++)
                            {
                                Ranges[index].XMax = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Location;
                                Ranges[index].XMin = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Location;
                                Ranges[index].HasRange = true;
                                lock (SyncRoot)
                                {
                                    HasBars = true;
                                    if (Ranges[index].XMax > BarMax)
                                    {
                                        BarMax = Ranges[index].XMax;
                                    }
                                    if (Ranges[index].XMin < BarMin)
                                    {
                                        BarMin = Ranges[index].XMin;
                                    }
                                }
                            }
                            return;
                        }
                        // Horizontal bars only mark that bars exist and join the bag. Fit computes
                        // their extent from the values afterwards.
                        BarMin = 0.0;
                        for (int j = 0; j < valueCount; j++)
                        {
                            Ranges[index].XMax = barSeries.m_dBaseLevel + barSeries.m_aValues[j].Value;
                            Ranges[index].XMin = barSeries.m_dBaseLevel + barSeries.m_aValues[j].Value;
                            Ranges[index].HasRange = true;
                            lock (SyncRoot)
                            {
                                HasBars = true;
                            }
                        }
                        HorizontalBars.Add(barSeries);
                    }
                    else if (seriesBaseXY is StockSeries)
                    {
                        StockSeries stockSeries = seriesBaseXY as StockSeries;
                        if (Thorough || !stockSeries.m_stat.StatDataValid)
                        {
                            if (stockSeries.GetXMinMax(out double xMin, out double xMax))
                            {
                                Ranges[index].XMax = xMax;
                                Ranges[index].XMin = xMin;
                                Ranges[index].HasRange = true;
                            }
                        }
                        else
                        {
                            Ranges[index].XMax = stockSeries.m_stat.XMax;
                            Ranges[index].XMin = stockSeries.m_stat.XMin;
                            Ranges[index].HasRange = true;
                        }
                    }
                    else if (seriesBaseXY is HighLowSeriesBase)
                    {
                        HighLowSeriesBase highLowSeriesBase = seriesBaseXY as HighLowSeriesBase;
                        if (Thorough || !highLowSeriesBase.m_stat.StatDataValid)
                        {
                            if (highLowSeriesBase.GetXMinMax(out double xMin, out double xMax))
                            {
                                Ranges[index].XMax = xMax;
                                Ranges[index].XMin = xMin;
                                Ranges[index].HasRange = true;
                            }
                        }
                        else
                        {
                            Ranges[index].XMax = highLowSeriesBase.m_stat.XMax;
                            Ranges[index].XMin = highLowSeriesBase.m_stat.XMin;
                            Ranges[index].HasRange = true;
                        }
                    }
                    else if (seriesBaseXY is IntensityGridSeries)
                    {
                        IntensityGridSeries intensityGridSeries = (IntensityGridSeries)(object)seriesBaseXY;
                        Ranges[index].XMax = intensityGridSeries.m_dXMax;
                        Ranges[index].XMin = intensityGridSeries.m_dXMin;
                        Ranges[index].HasRange = true;
                    }
                    else if (seriesBaseXY is IntensityMeshSeries)
                    {
                        if ((seriesBaseXY as IntensityMeshSeries).GetMinimumsAndMaximums(out double xMin, out double xMax, out double _, out double _, out double _, out double _))
                        {
                            Ranges[index].XMax = xMax;
                            Ranges[index].XMin = xMin;
                            Ranges[index].HasRange = true;
                        }
                    }
                    else if (seriesBaseXY is PolygonSeries)
                    {
                        PolygonSeries polygonSeries = seriesBaseXY as PolygonSeries;
                        if (Thorough || !polygonSeries.qqfwd.StatDataValid)
                        {
                            if (polygonSeries.GetMinMaxValues(out double xMin, out double xMax, out double _, out double _))
                            {
                                Ranges[index].XMax = xMax;
                                Ranges[index].XMin = xMin;
                                Ranges[index].HasRange = true;
                            }
                        }
                        else
                        {
                            Ranges[index].XMax = polygonSeries.qqfwd.XMax;
                            Ranges[index].XMin = polygonSeries.qqfwd.XMin;
                            Ranges[index].HasRange = true;
                        }
                    }
                    else if (seriesBaseXY is LineCollection)
                    {
                        LineCollection lineCollection = seriesBaseXY as LineCollection;
                        // Line collections refresh their statistics with qpckl when they are
                        // invalid, even if the fit is not thorough.
                        if (!lineCollection.m_stat.StatDataValid)
                        {
                            lineCollection.qpckl();
                        }
                        Ranges[index].XMax = lineCollection.m_stat.XMax;
                        Ranges[index].XMin = lineCollection.m_stat.XMin;
                        Ranges[index].HasRange = true;
                    }
                }
            }
        }

        #endregion

        #region Series drop helpers

        /// <summary>
        /// Carries the axis, series list, cut-off value and pixel limit into the parallel
        /// per-series drop.
        /// </summary>
        private sealed class SeriesDropContext
        {
            public AxisX Axis;

            public IList<SeriesBaseXY> Series;

            public double MinValue;

            public float Shift;

            public SeriesDropContext()
            {
            }

            /// <summary>
            /// Runs the per-series drop for one index. Calls for different indexes may run at the
            /// same time.
            /// </summary>
            internal void DropPoints(int index)
            {
                Axis.DropOldPoints(Series[index], MinValue, Shift);
            }
        }
        #endregion
    }
}
