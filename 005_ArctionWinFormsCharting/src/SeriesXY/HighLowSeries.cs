/*
 * Provides a chart series whose points each hold one X value and a high and a low Y value. It
 * draws a high edge and a low edge, each with its own line and point styles, plus a reverse fill.
 * Construction builds the default styles and a title. The high edge reuses the base class line
 * style, so the inherited LineStyle and LineVisible members are hidden and mirrored by
 * LineStyleHigh and LineVisibleHigh. AddValues, the Points setter and LoadFromCSV all pass through
 * AddPoints, which under a lock updates m_points, the used count qqfqo, the X range statistics and
 * the redraw flags.
 */
namespace Arction.WinForms.Charting.SeriesXY
{
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.Views.ViewXY;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;

    [Serializable, TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter)), Description("HighLow series.")]
    public class HighLowSeries : HighLowSeriesBase
    {
        public HighLowSeries()
        {
            this.Construct();
        }

        public HighLowSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY)
        {
            this.Construct();
        }

        /// <summary>
        /// Builds every default style before the title, in a fixed order. CreateLineStyleHigh goes
        /// through base.CreateLineStyle, so the high edge's style is the inherited m_lineStyle
        /// rather than a separate field.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            this.CreateLineStyleLow();
            this.CreateLineStyleHigh();
            this.CreatePointStyleHigh();
            this.CreatePointStyleLow();
            this.CreateTitle();
        }

        protected override void CreateTitle()
        {
            base.CreateTitle();
            this.m_title.m_shadow.m_style = TextShadowStyle.Off;
            this.m_title.m_strTitleText = eexkz.snhnm(18);
            this.m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            this.m_title.m_enumVertAlign = AlignmentVertical.Top;
            // Any font already set on the title is disposed before a new one is assigned, so
            // replacing it does not leave the old font object undisposed.
            if (this.m_title.m_fontRef != null)
            {
                this.m_title.m_fontRef.Dispose();
            }
            this.m_title.qqfeg = eexeb.gknja(eexea.rdakg);
            this.m_title.m_fontRef = this.m_title.qqfeg.xcxgd(this.m_title);
            ChartTools.wxpne(ref this.m_title.qqfef, Arction.RenderingDefinitions.ColorRD.Black, ref this.m_title.m_colorUI);
        }

        protected virtual void CreatePointStyleHigh()
        {
            this.m_pointStyleHigh = new PointShapeStyle(this);
            this.m_pointStyleHigh.m_enumShape = Shape.Rectangle;
        }

        protected virtual void CreatePointStyleLow()
        {
            this.m_pointStyleLow = new PointShapeStyle(this);
            this.m_pointStyleLow.m_enumShape = Shape.Triangle;
        }

        /// <summary>
        /// The low edge gets its own red, two-unit-wide line, while the high edge keeps whatever
        /// the base line style sets up. The Action-based setter reuses this method to recreate the
        /// style when it is given null.
        /// </summary>
        protected virtual void CreateLineStyleLow()
        {
            this.m_lineStyleLow = new LineStyle(this);
            this.m_lineStyleLow.m_dWidth = 2.0;
            this.m_lineStyleLow.m_enumAntiAliasing = LineAntialias.Normal;
            ChartTools.wxpne(ref this.m_lineStyleLow.qqfef, Arction.RenderingDefinitions.ColorRD.Red, ref this.m_lineStyleLow.m_colorUI);
        }

        private void CreateLineStyleHigh()
        {
            base.CreateLineStyle();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The base line style is hidden from the designer and from IntelliSense because
        /// LineStyleHigh exposes the same m_lineStyle object under a name that matches the low
        /// edge's property.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override LineStyle LineStyle
        {
            get
            {
                return this.m_lineStyle;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override PointShapeStyle PointStyle
        {
            get
            {
                return this.m_pointStyle;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override bool PointsVisible
        {
            get
            {
                return this.m_bPointsVisible;
            }
        }

        /// <summary>
        /// Reads the same m_bLineVisible flag as LineVisibleHigh, so the two always agree.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override bool LineVisible
        {
            get
            {
                return this.m_bLineVisible;
            }
        }

        /// <summary>
        /// A null value is not stored as null: CreateReversedFill puts a default fill in its place.
        /// A non-null fill is handed this series through ylogk.
        /// </summary>
        private void SetReverseFill(Fill value)
        {
            this.m_fillReverse = value;
            if (this.m_fillReverse != null)
            {
                this.m_fillReverse.ylogk(this);
            }
            else
            {
                this.CreateReversedFill();
            }
        }

        private void SetLineStyleLow(LineStyle value)
        {
            ChartNode.pmbve<LineStyle>(ref this.m_lineStyleLow, value, this, new Action(this.CreateLineStyleLow));
        }

        private void SetPointStyleLow(PointShapeStyle value)
        {
            ChartNode.pmbve<PointShapeStyle>(ref this.m_pointStyleLow, value, this, new Action(this.CreatePointStyleLow));
        }

        /// <summary>
        /// Follows the same pattern as SetReverseFill. A null value is replaced by a fresh
        /// rectangle-shaped default, and a non-null style is handed this series through ylogk.
        /// </summary>
        private void SetPointStyleHigh(PointShapeStyle value)
        {
            this.m_pointStyleHigh = value;
            if (this.m_pointStyleHigh != null)
            {
                this.m_pointStyleHigh.ylogk(this);
            }
            else
            {
                this.CreatePointStyleHigh();
            }
        }

        public override void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Only indices below qqfqo are accepted, so the spare capacity slots past the used count
        /// in m_points are never returned. On failure the method returns false and point keeps its
        /// default, all-zero value.
        /// </summary>
        public bool GetPoint(int index, out HighLowSeriesPoint point)
        {
            point = default(HighLowSeriesPoint);
            if ((index >= 0) && (index < this.qqfqo))
            {
                point.X = this.m_points[index].X;
                point.YHigh = this.m_points[index].YHigh;
                point.YLow = this.m_points[index].YLow;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Null or empty input adds nothing. The return value is the total number of stored points
        /// after the call, not the number just added.
        /// </summary>
        public int AddValues(HighLowSeriesPoint[] values)
        {
            if ((values != null) && (values.Length != 0))
            {
                this.AddPoints(values, true);
            }
            return this.qqfqo;
        }

        /// <summary>
        /// When grow is false, the caller must have sized m_points to fit already; the Points
        /// setter does this.
        /// </summary>
        internal void AddPoints(HighLowSeriesPoint[] values, bool grow)
        {
            if ((values != null) && (values.Length != 0))
            {
                lock (this.qqgdn)
                {
                    // The array grows only when the new total exceeds capacity, and then to 1.5
                    // times the total using integer division. For example, 10 stored points plus 6
                    // new ones against a capacity of 12 gives 16, so the new array is 6 * 16 / 4 =
                    // 24 long.
                    if (grow && ((this.qqfqo + values.Length) > this.m_points.Length))
                    {
                        int num = (6 * (this.qqfqo + values.Length)) / 4;
                        HighLowSeriesPoint[] destinationArray = null;
                        try
                        {
                            destinationArray = new HighLowSeriesPoint[num];
                        }
                        catch (OutOfMemoryException)
                        {
                            GC.Collect();
                            try
                            {
                                destinationArray = new HighLowSeriesPoint[num];
                            }
                            catch (OutOfMemoryException exception)
                            {
                                this.qqfed.khrnr(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, eexkz.snhnm(0), exception.StackTrace, false, exception);
                            }
                        }
                        Array.Copy(this.m_points, destinationArray, this.qqfqo);
                        this.m_points = destinationArray;
                    }
                    Array.Copy(values, 0, this.m_points, this.qqfqo, values.Length);
                    this.qqfqo += values.Length;
                    this.m_stat.PointCount = this.qqfqo;
                    // The first and last stored X values are taken as the minimum and maximum.
                    // This holds only if points are appended in ascending X order.
                    if (this.qqfqo > 0)
                    {
                        this.m_stat.XMin = this.m_points[0].X;
                        this.m_stat.XMax = this.m_points[this.qqfqo - 1].X;
                    }
                    bool flag = false;
                    // When qqfed.xcxeb(false) passes and qqffl is set, a sweeping axis whose
                    // scroll position is past its maximum leaves the first change flag cleared.
                    // The second flag is always set.
                    if (this.qqfed.xcxeb(false) && (this.qqffl != null))
                    {
                        flag = (this.qqffl.m_enumScrollMode == XAxisScrollMode.Sweeping) && (this.qqffl.m_dScrollPos > this.qqffl.m_dMaximum);
                    }
                    this.m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !flag;
                    this.m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
                    this.qqfwh = true;
                }
                // The change is reported after the lock is released, so the notification never
                // runs while qqgdn is held.
                this.xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Returns false at once if ChartTools.wxpmk rejects the path. The current points are
        /// replaced only when the whole read succeeds, so a failed load leaves the series
        /// unchanged.
        /// </summary>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            if (!ChartTools.wxpmk(file))
            {
                return false;
            }
            List<HighLowSeriesPoint> points = new List<HighLowSeriesPoint>();
            char valueSeparator;
            char decimalSeparator;
            // Splits the separator option into a value separator and a decimal separator, which
            // qqhfr presumably uses when parsing each field.
            ChartTools.wxplp(separator, out valueSeparator, out decimalSeparator);
            ChartTools.ffgbo parseLine = new ChartTools.ffgbo(delegate (string line)
            {
                string[] strArray = line.Split(new char[] { valueSeparator });
                // Each line must split into exactly three fields, in the order X, high, low. Any
                // other count makes the callback return false for that line.
                if (strArray.Length != 3)
                {
                    return false;
                }
                HighLowSeriesPoint point = default(HighLowSeriesPoint);
                point.X = this.qqhfr(strArray[0]);
                point.YHigh = this.qqhfr(strArray[1]);
                point.YLow = this.qqhfr(strArray[2]);
                points.Add(point);
                return true;
            });
            if (ChartTools.wxpmn(file, separator, parseLine).Item1)
            {
                // Assigning through the Points setter resets the count and statistics rather than
                // appending to the existing data.
                this.Points = points.ToArray();
                return true;
            }
            return false;
        }

        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool flag = false;
            ChartTools.wxpml(file);
            using (StreamWriter writer = File.CreateText(file))
            {
                if (this.m_points != null)
                {
                    HighLowSeriesPoint point;
                    char chr;
                    char chr2;
                    ChartTools.wxplp(separator, out chr, out chr2);
                    // The header row and the data rows use the same value separator, so the file
                    // can be read back with LoadFromCSV using the same separator option.
                    string[] textArray1 = new string[] { eexkz.snhnm(53), chr.ToString(), eexkz.snhnm(55), chr.ToString(), eexkz.snhnm(45) };
                    writer.WriteLine(string.Concat(textArray1));
                    // Writes only the first qqfqo entries, so spare capacity at the end of
                    // m_points never reaches the file. Each value is formatted with the chosen
                    // decimal separator through wxplq.
                    for (int i = 0; i < this.qqfqo; i++)
                    {
                        point = this.m_points[i];
                        string s = string.Format(eexkz.snhnm(34) + chr.ToString() + eexkz.snhnm(38) + chr.ToString() + eexkz.snhnm(90), ChartTools.wxplq(point.X, chr2), ChartTools.wxplq(point.YHigh, chr2), ChartTools.wxplq(point.YLow, chr2));
                        writer.WriteLine(s);
                    }
                }
                flag = true;
            }
            return flag;
        }

        [Description("Reverse fill.")]
        public Fill ReverseFill
        {
            get
            {
                return this.m_fillReverse;
            }
            // Every styling and visibility setter below reports its change through xvryd with the
            // code 0x20. AddPoints uses 0 instead.
            set
            {
                this.SetReverseFill(value);
                this.xvryd(this, this, 0x20, "");
            }
        }

        [Description("Line style for high edge.")]
        public LineStyle LineStyleHigh
        {
            get
            {
                return this.m_lineStyle;
            }
            set
            {
                // The Action passed here recreates the high line through the base class when the
                // value is null, matching how the low line is handled.
                ChartNode.pmbve<LineStyle>(ref this.m_lineStyle, value, this, new Action(this.CreateLineStyleHigh));
                this.xvryd(this, this, 0x20, "");
            }
        }

        [Description("Line style for low edge.")]
        public LineStyle LineStyleLow
        {
            get
            {
                return this.m_lineStyleLow;
            }
            set
            {
                this.SetLineStyleLow(value);
                this.xvryd(this, this, 0x20, "");
            }
        }

        [Description("Point style low.")]
        public PointShapeStyle PointStyleLow
        {
            get
            {
                return this.m_pointStyleLow;
            }
            set
            {
                this.SetPointStyleLow(value);
                this.xvryd(this, this, 0x20, "");
            }
        }

        [Description("Point style high.")]
        public PointShapeStyle PointStyleHigh
        {
            get
            {
                return this.m_pointStyleHigh;
            }
            set
            {
                this.SetPointStyleHigh(value);
                this.xvryd(this, this, 0x20, "");
            }
        }

        [DefaultValue(true), Description("High line visible.")]
        public bool LineVisibleHigh
        {
            // Shares its storage with the hidden LineVisible property.
            get
            {
                return this.m_bLineVisible;
            }
            set
            {
                this.m_bLineVisible = value;
                this.xvryd(this, this, 0x20, "");
            }
        }

        [DefaultValue(true), Description("Low line visible.")]
        public bool LineVisibleLow
        {
            get
            {
                return this.m_bLineVisibleLow;
            }
            set
            {
                this.m_bLineVisibleLow = value;
                this.xvryd(this, this, 0x20, "");
            }
        }

        [Description("Low points visible."), DefaultValue(false)]
        public bool PointsVisibleLow
        {
            get
            {
                return this.m_bPointsVisibleLow;
            }
            set
            {
                this.m_bPointsVisibleLow = value;
                this.xvryd(this, this, 0x20, "");
            }
        }

        [Description("High points visible."), DefaultValue(false)]
        public bool PointsVisibleHigh
        {
            get
            {
                return this.m_bPointsVisibleHigh;
            }
            set
            {
                this.m_bPointsVisibleHigh = value;
                this.xvryd(this, this, 0x20, "");
            }
        }

        [Description("Points array")]
        public HighLowSeriesPoint[] Points
        {
            get
            {
                return this.m_points;
            }
            // Allocates an array of exactly the input length, resets the count to zero, then
            // copies with grow false, so no spare capacity is left. A null value produces an empty
            // array. Because AddPoints ignores empty input, assigning null or an empty array
            // leaves the count at zero and the old XMin and XMax in m_stat.
            set
            {
                if (value != null)
                {
                    this.m_points = new HighLowSeriesPoint[value.Length];
                }
                else
                {
                    this.m_points = new HighLowSeriesPoint[0];
                }
                this.qqfqo = 0;
                this.m_stat.PointCount = 0;
                this.AddPoints(value, false);
                this.xvryd(this, this, 0x20, "");
            }
        }
    }
}
