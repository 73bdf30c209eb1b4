using System;
using System.Collections.Generic;

internal class eexjg : eexhk, eexhg {
		public eexjg() { }
		public eexjg(string name) { ykodj = name; }
		public eexjg(string name, float x1, float y1) {
			ykodj = name; baoee = (eexhs)x1; baoef = (eexhs)y1;
		}
		public override string ykodk { get { return "AreaSeries"; } }
		public eexhs baoec { get {return (eexhs)tbdjk["m_baSeriesToFill"];} set {tbdjk["m_baSeriesToFill"] = value;} }
        public eexhs baoed { get {return (eexhs)tbdjk["m_baSeriesToAdd"];} set {tbdjk["m_baSeriesToAdd"] = value;} }
		public eexhs baoee { get {return (eexhs)tbdjk["m_baSeriesToFill1"];} set {tbdjk["m_baSeriesToFill1"] = value;} }
		public eexhs baoef { get {return (eexhs)tbdjk["m_baSeriesToFill2"];} set {tbdjk["m_baSeriesToFill2"] = value;} }
		public eexhy baoeg { get {return (eexhy)tbdjk["m_stGradientFilling"];} set {tbdjk["m_stGradientFilling"] = value;} }
		public eexhs baoeh {get {return (eexhs)tbdjk["m_baYoungModulus"];} set { tbdjk["m_baYoungModulus"] = value; } }
		public string	baoei {get {return (string)tbdjk["m_baFailureStrainsCSV"];} set { tbdjk["m_baFailureStrainsCSV"] = value; } }
		public string baoej {get {return ((eexhl)tbdjj[0]).ptblt ;} set { ((eexhl)tbdjj[0]).ptblt = value; } }
		public eexia ykodi { get { return new eexia(this); } set { value.kinxb(this); } }
		public string ykodj { get { return (string)tbdjk["m_strSeriesToAdd"]; } set { tbdjk["m_strSeriesToAdd"] = value; } }
}
namespace Arction.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Area Series:
    /// The Area consists of List of Area Series Points stored in memory (contained in 'AreaSeries.Points' property).
    /// Each vertex in the Area Series is filled to the given Y-axis value (point color is defined in 'AreaSeries.PointStyle.Color' property).
    /// 'AreaSeries.LineStyle' property defines the looks for lines that link the adjacent area points within Area series.
    /// 'AreaSeries.LineStyle.Visible' defines whether lines that link higher points in adjacent data points, are drawn.
    /// 'AreaSeries.PointStyle.Visible' defines whether to draw a marker to the higher points of data.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Area series.")]
    [System.ComponentModel.TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    public class AreaSeries : HighLowSeriesBase
    {
        #region Private fields
        internal double m_dBaseValue; // BaseValue
        internal bool m_internalCall;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs an area series.
        /// </summary>
        public AreaSeries()
        {
            // CONSTRUCTOR
            Construct();
        }

        public AreaSeries(Views.ViewXY.ViewXY owner, Axes.AxisX axisX, Axes.AxisY axisY)
            : base(owner, axisX, axisY)
        {
            Construct();
        }

        #region Construct
        protected override void Construct()
        {
            base.Construct();			// Constructs common things

            // Set some default values
            m_title.m_strTitleText = "Area";
            CreatePointStyleHigh();
            // The low-side markers and lines are hidden, since an area series shows only its upper
            // edge.
            m_bPointsVisibleLow = false;
            m_bLineVisibleLow = false;
        }

        protected virtual void CreatePointStyleHigh()
        {
            // Any previous high point style is disposed before being replaced, so a re-run of
            // Construct does not leak it.
            if (m_pointStyleHigh != null)
            {
                m_pointStyleHigh.Dispose();
                m_pointStyleHigh = null;
            }
            m_pointStyleHigh = new PointShapeStyle(this);
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Drawing data is freed only on explicit disposal, not during finalization.
                FreeDrawData(false);
            }
            base.Dispose(disposing);
        }
        #endregion
        #endregion

        private void SetPointStyleHigh(PointShapeStyle style)
        {
            // The old style is disposed only when a different instance replaces it. Reassigning
            // the same style keeps it alive.
            if ((m_pointStyleHigh != null) && (m_pointStyleHigh != style))
            {
                m_pointStyleHigh.Dispose();
            }
            m_pointStyleHigh = style;
            if (m_pointStyleHigh != null)
            {
                m_pointStyleHigh.ylogk(this);
            }
            else
            {
                // Assigning null does not leave the series without a style. A fresh default style
                // is created instead.
                CreatePointStyleHigh();
            }
        }

        #region Public methods

        /// <summary>
        /// Clears all series data as well as all rendering objects.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Add array of points to area series at once.
        /// Points are copied to internal array managed by Area series, and the given values array is not retained.
        /// Performance of this function is considerably better than adding points individually.
        /// </summary>
        /// <param name="values">Array of area series points.</param>
        public int AddValues(AreaSeriesPoint[] values)
        {
            // Null or empty input returns the current point count unchanged.
            if (values == null || values.Length == 0) return qqfqo;
            AddPoints(values, true);
            return qqfqo;
        }

        internal int AddPoints(AreaSeriesPoint[] values, bool append)
        {
            // Null or empty input returns the current count without touching data or raising
            // events.
            if (values == null || values.Length == 0) return qqfqo;
#region Statistics
            // 1st. Copy given points to the end of array of already existing points
            lock (qqgdn)
            {
                // If necessary, adjust size of array 'points'
                if (append && qqfqo + values.Length > m_points.Length)
                {
                    // Grows to about 1.5 times the needed count so repeated appends reallocate
                    // less often. For example, 10 stored points plus 6 new ones need 16 slots, so
                    // 6 * 16 / 4 = 24 slots are allocated.
                    int increment = 6 * (qqfqo + values.Length) / 4;	// NOTE: ~ 50% larger as is being used => less allocations => better perf.
                    HighLowSeriesPoint[] newPoints = null;
                    try
                    {
                        newPoints = new HighLowSeriesPoint[increment];
                    }
                    catch (OutOfMemoryException)
                    {
                        // On the first allocation failure, a full collection runs and the
                        // allocation is tried once more.
                        System.GC.Collect();
                        try
                        {
                            newPoints = new HighLowSeriesPoint[increment];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            // If the retry also fails, the failure is reported when a reporter
                            // exists. The call then returns the unchanged count: no points are
                            // added and no change event is raised.
                            if (qqfed != null)
                            {
                                qqfed.khrnr(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "", ex.StackTrace, false, ex);
                            }
                            return qqfqo;
                        }
                    }
                    Array.Copy(m_points, newPoints, qqfqo);
                    m_points = newPoints;
                }

                int iNumOfNewPoints = values.Length;
                for (int i = 0; i < iNumOfNewPoints; i++)
                {
                    // Each point is written after the existing ones, with 0 as its low value. The
                    // area uses only the high value plus BaseValue.
                    m_points[i + qqfqo] = HighLowSeriesPoint.vkhot(values[i], 0d);
                }
                
                qqfqo += values.Length;
                m_stat.PointCount = qqfqo;
                if (qqfqo > 0)
                {
                    // Min and max X are taken from the first and last stored points, so these
                    // stats hold only while points are in ascending X order.
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[qqfqo - 1].X;
                }
                // Stats
                bool skip = false;
                if (qqfed != null && qqffl != null)
                {
                    // In sweeping scroll mode, once the scroll position has passed the axis
                    // maximum, the first change flag stays cleared. The second flag is always set.
                    skip = qqffl.m_enumScrollMode == XAxisScrollMode.Sweeping && qqffl.m_dScrollPos > qqffl.m_dMaximum;
                }
                m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !skip;
                m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

                qqfwh = true;
            }
#endregion

            // 2nd. Invoke events
            xvryd(this, this, 0u, "");
            return qqfqo;
        }

        /// <summary>
        /// Get Area series point at given index.
        /// If given index is out of range then returns false.
        /// </summary>
        /// <param name="index">Index of point to get.</param>
        /// <param name="point">Given Point at index.</param>
        /// <returns>True if point was found at given index, false if not.</returns>
        public bool GetPoint(int index, out AreaSeriesPoint point)
        {
            if (index >= 0 && index < qqfqo)
            {
                point = AreaSeriesPoint.odxcf(m_points[index]);
                return true;
            }
            else
            {
                point = new AreaSeriesPoint();
                return false;
            }
        }

        /// <summary>
        /// Get Area series point coordinates at given index.
        /// If given index is out of range then returns false.
        /// </summary>
        /// <param name="index">Index of point to get.</param>
        /// <param name="xValue">X axis value of Area Series Point at given index.</param>
        /// <param name="yValue">Y axis value of Area Series Point at given index.</param>
        /// <returns>True if point was found at given index, false if not.</returns>
        public bool GetPoint(int index, out double xValue, out double yValue)
        {
            if (index >= 0 && index < qqfqo)
            {
                xValue = m_points[index].X;
                yValue = m_points[index].YHigh;
                return true;
            }
            else
            {
                xValue = 0;
                yValue = 0;
                return false;
            }
        }
        #endregion

        #region Public IO methods

        /// <summary>
        /// Load Area series data from a comma-separated value file.
        /// </summary>
        /// <param name="file">Path to input file.</param>
        /// <param name="separator">Separator between the tokens.</param>
        /// <returns>True on success, false when aborted due to errors.</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            List<AreaSeriesPoint> t = new List<AreaSeriesPoint>();
            char s;
            char dc;
            // Returns false before any parsing if the file check fails. Existing points are then
            // left as they were.
            bool e = ChartTools.wxpmk(file);
            if (!e) return false;
            ChartTools.wxplp(separator, out s, out dc);
            try
            {
                var ts = ChartTools.wxpmn(file, separator, (c) =>
                {
                    var ss = c.Split(s);
                    // A line that does not split into exactly two tokens makes the callback return
                    // false and is not added.
                    if (ss.Length != 2) return false;
                    var tt = new AreaSeriesPoint()
                    {
                        X = this.qqhfr(ss[0]),
                        Y = this.qqhfr(ss[1])
                    };
                    t.Add(tt);
                    return true;
                });
                // Points are replaced only when the whole read reports success. Otherwise the
                // series keeps its previous data.
                if (ts.Item1 == true)
                {
                    this.Points = t.ToArray();
                    return true;
                }
                e = false;
            }
            catch
            {
                // Any exception during reading or parsing makes the load return false and leaves
                // the points unchanged.
                e = false;
            }
            return e;
        }

        /// <summary>
        /// Save Area series data as a comma-separated value file.
        /// </summary>
        /// <param name="file">Path to output file.</param>
        /// <param name="separator">Separator between the tokens.</param>
        /// <returns>True on success, false when aborted due to errors.</returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool bResult = false;
            // The file is created even when there are no points.
            ChartTools.wxpml(file);
            using (System.IO.StreamWriter sw = System.IO.File.CreateText(file))
            {
                // When m_points is null, the file is left empty with no header. Otherwise a header
                // line precedes one line per stored point.
                if (m_points != null)
                {
                    HighLowSeriesPoint tp;
                    char s, dc;
                    ChartTools.wxplp(separator, out s, out dc);
                    sw.WriteLine(Strings.XVariable + s.ToString() + Strings.YVariable);
                    string line;
                    for (int i = 0; i < qqfqo; i++)
                    {
                        tp = m_points[i];
                        // Only X and the high value are written, and Tag is not saved. Numbers are
                        // formatted with the decimal character chosen for the separator, so the
                        // file can be read back by LoadFromCSV.
                        line = string.Format("{0}" + s.ToString() + "{1}", (ChartTools.wxplq(tp.X, dc)), (ChartTools.wxplq(tp.YHigh, dc)));
                        sw.WriteLine(line);
                    }
                }
                bResult = true;
            }
            return bResult;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Base value.
        /// </summary>
        [System.ComponentModel.Description("Base value.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0")]
        public double BaseValue
        {
            get
            {
                return m_dBaseValue;
            }
            set
            {
                m_dBaseValue = value;
                // Raises the same change notification as the other appearance properties, so
                // dependent views update.
                xvryd(this, this, 32u, "");
            }
        }
        
        /// <summary>
        /// Boolean value for whether to render Area series marker point
        /// </summary>
        [System.ComponentModel.Description("Points visible.")]
        [System.ComponentModel.DefaultValue(false)]

        public override bool PointsVisible
        {
            get
            {
                return m_bPointsVisibleHigh;
            }
            set
            {
                m_bPointsVisibleHigh = value;
                // In this series, PointsVisible maps to the high-side markers only. The low-side
                // markers stay off.
                xvryd(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Point / marker style object containing point color, shape and size.
        /// </summary>
        [System.ComponentModel.Description("Point style.")]

        public override PointShapeStyle PointStyle
        {
            get
            {
                return m_pointStyleHigh;
            }
            set
            {
                SetPointStyleHigh(value);
                // The change event is raised after the style has been swapped and attached to this
                // series.
                xvryd(this, this, 32u, "");
            }
        }
        
        /// <summary>
        /// Area series point array, which is containing all plot data.
        /// </summary>
        [System.ComponentModel.Description("Area series points array, to store data at once.")]
        public AreaSeriesPoint[] Points
        {
            get
            {
                // Returns a new copy of the points on every call. Changes to the returned array do
                // not affect the series.
                AreaSeriesPoint[] values = new AreaSeriesPoint[qqfqo];
                for(int i = 0 ; i < qqfqo ; ++i)
                {
                    values[i].X = m_points[i].X;
                    // The stored high value is what callers see as Y.
                    values[i].Y = m_points[i].YHigh;
                    values[i].Tag = m_points[i].Tag;
                }
                return values;
            }
            set
            {
                if(value != null)
                {
                    // The array is sized exactly to the new data. That is why AddPoints is called
                    // with append false below.
                    m_points = new HighLowSeriesPoint[value.Length];
                }
                else
                {
                    // A null assignment leaves an empty series. AddPoints returns early on null,
                    // so only the change event follows.
                    m_points = new HighLowSeriesPoint[0];
                }

                // The count is reset first so the new points start at index 0 and no old data
                // remains visible.
                qqfqo = 0;
                AddPoints(value, false);    // should be false!!! (we just created new array to hold given points, no need to copy again)
                xvryd(this, this, 32u, "");
            }
        }
        #endregion
    }
}
