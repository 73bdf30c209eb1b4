/*
 * Stores an XY series as either plain points or points with error values, keeping the two kinds in
 * separate arrays, and turns the active kind into screen-space line segments, symbol positions and
 * error-bar geometry. Data arrives through the Points and PointsWithErrors setters, LoadFromCSV or
 * the AddPoints overloads. When the point count limit is on, the active array becomes a ring
 * buffer: m_iIndexOfFirstPointInArray marks the oldest entry and m_nSeriesPointCountToDraw the
 * live length. The draw-data methods read that ring, and each keeps per-bank "already processed"
 * counters so that without a limit only newly appended points are converted; Clear and
 * FreeDrawData reset those counters. Writes that change the arrays take m_lockObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.ComponentModel;

using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.DataCursor;

namespace Arction.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Freeform point-line series.
    /// </summary>
    [Serializable]
    [Description("Freeform point-line series.")]
    public class FreeformPointLineSeries : PointLineSeriesBase, IPerPointColoredSeries, IDataCursor<PointDouble2D>
    {
        #region --- Variables ---

        #region --- Data ---
        /// <summary>
        /// Used when m_pointsType is Points.
        /// </summary>
        internal SeriesPoint[] m_aPoints = new SeriesPoint[0];

        /// <summary>
        /// Used when m_pointsType is ErrorPoints.
        /// </summary>
        internal SeriesErrorPoint[] m_aPointsWithErrors = new SeriesErrorPoint[0];
        
        /// <summary>
        /// Type of series points.
        /// </summary>
        internal PointsType m_pointsType;

        /// <summary>
        /// Error bars settings.
        /// </summary>
        internal ErrorBarSettings m_errorBarSettings;

        /// <summary>
        /// Is point count limit enabled?
        /// </summary>
        internal bool m_bPointCountLimitEnabled = false;

        /// <summary>
        /// Defines point count limit, if limit is enabled.
        /// </summary>
        internal int m_iPointCountLimit = 100;

        /// <summary>
        /// Array index of first point. Used only when point count limit is enabled.
        /// </summary>
        internal int m_iIndexOfFirstPointInArray = 0;
        #endregion

        #region --- Draw Data ---
        protected const int ciPointInitialSize = 0;

        /// <summary>
        /// Drawn point count for the primary data bank; FreeDrawData sets it back to zero together
        /// with the per-kind counters below.
        /// </summary>
        [NonSerialized]
        internal int m_iDrawnPointCount = 0;

        /// <summary>
        /// Secondary-bank counterpart of m_iDrawnPointCount; FreeDrawData also resets it.
        /// </summary>
        [NonSerialized]
        internal int m_iDrawnPointCountSecondary = 0;

        /// <summary>
        /// Points already processed into line draw data, primary data bank.
        /// </summary>
        [NonSerialized]
        internal int m_iLineDrawnPointCount = 0;

        /// <summary>
        /// Points already processed into line draw data, secondary data bank.
        /// </summary>
        [NonSerialized]
        internal int m_iLineDrawnPointCountSecondary = 0;

        /// <summary>
        /// Points already processed into point symbol draw data, primary data bank.
        /// </summary>
        [NonSerialized]
        internal int m_iSymbolDrawnPointCount = 0;

        /// <summary>
        /// Points already processed into point symbol draw data, secondary data bank.
        /// </summary>
        [NonSerialized]
        internal int m_iSymbolDrawnPointCountSecondary = 0;

        /// <summary>
        /// Points already processed into error bar draw data, primary data bank.
        /// </summary>
        [NonSerialized]
        internal int m_iErrorBarDrawnPointCount = 0;

        /// <summary>
        /// Points already processed into error bar draw data, secondary data bank.
        /// </summary>
        [NonSerialized]
        internal int m_iErrorBarDrawnPointCountSecondary = 0;

        /// <summary>
        /// Line draw data of the primary bank. It is not serialized, so OnDeserialized creates a
        /// new empty list; without that it would be null after deserialization and Clear and
        /// FreeDrawData would receive null.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_lineDrawData = new List<DrawData>();

        /// <summary>
        /// Line draw data of the secondary bank; OnDeserialized recreates it for the same reason as
        /// the primary list.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_lineDrawDataSecondary = new List<DrawData>();

        /// <summary>
        /// Point symbol draw data of the primary bank; recreated empty by OnDeserialized and
        /// emptied by Clear.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_pointDrawData = new List<DrawData>();

        /// <summary>
        /// Point symbol draw data of the secondary bank; recreated empty by OnDeserialized and
        /// emptied by Clear.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_pointDrawDataSecondary = new List<DrawData>();
        #endregion

        #region --- Others ---
        /// <summary>
        /// Start index kept for error-bar range seeks. It is set back to 0 whenever a new point
        /// array is assigned or the series is cleared, because an index into the old data has no
        /// meaning in the new data.
        /// </summary>
        internal int m_iEBLastRangeSeekStartPointIndex;

        [NonSerialized]
        internal int m_iVisibleDrawDataCount;

        /// <summary>
        /// Defines point coloring target.
        /// </summary>
        internal PointColoringTarget m_eColoringSource;

        /// <summary>
        /// Used to store pen representation of m_lineStyle.
        /// </summary>
        [NonSerialized]
        internal LinePen m_linePen;
        #endregion
        #endregion

        #region --- Construction & disposal ---
        /// <summary>
        /// Constructor.
        /// </summary>
        public FreeformPointLineSeries()
            : base()
        {
            // Construct runs after the base constructor so that error bar settings exist before
            // the series is used. This constructor assigns no axes, and the draw and solve methods
            // return early until both axes are set.
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="axisX"></param>
        /// <param name="axisY"></param>
        public FreeformPointLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            // The axes are stored before the series is registered with the owner view, and
            // Construct runs only after registration.
            m_axisY = axisY;
            m_axisX = axisX;

            //add this to view
            ViewXYAddSeries(owner);

            Construct();
        }

        /// <summary>
        /// Error bar settings are disposed only on managed disposal (disposing == true). The
        /// reference is cleared in both cases so that nothing uses the settings after the series is
        /// gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_errorBarSettings != null)
                {
                    m_errorBarSettings.Dispose();
                }
            }

            m_errorBarSettings = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// The base part is built first, then this series adds its own error bar settings on top.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            //create error bars settings
            SeriesConstruct();
        }

        /// <summary>
        /// Creates default error bar settings with this series as their parent node.
        /// ErrorBarsInternalSet also calls it when null is assigned, so after that setter has run
        /// ErrorBars is not left null.
        /// </summary>
        private void SeriesConstruct()
        {
            m_errorBarSettings = new ErrorBarSettings((IChartNode)this);
        }
        #endregion

        #region --- Methods ---
        /// <summary>
        /// Replaces the standard point array with the caller's array reference, without copying it,
        /// while holding m_lockObject so that AddPoints and the draw-data code never see a
        /// half-updated array and count. A null array gives a count of zero.
        /// </summary>
        private void PointsInternalSet(SeriesPoint[] value)
        {
            int ptCount = (value != null) ? value.Length : 0;

            lock (m_lockObject)
            {
                m_aPoints = value;
                // A newly assigned array is in plain order from index 0, so the ring start goes
                // back to 0.
                m_iIndexOfFirstPointInArray = 0;
                // The count is set before PointArraysMoveByLimit runs, because that method reads
                // m_nSeriesPointCountToDraw to choose which points to keep.
                m_nSeriesPointCountToDraw = ptCount;

                // With the limit on and too many points, only the newest ones are kept. Example
                // with 250 points and a limit of 100: the ring start is 0 and the count equals the
                // array length, so the "rotating" branch of PointArraysMoveByLimit copies indices
                // 150..249 into a new 100-element array.
                if (m_bPointCountLimitEnabled)
                {
                    if (ptCount > m_iPointCountLimit)
                    {
                        PointArraysMoveByLimit(true);
                        ptCount = m_iPointCountLimit;
                    }
                }

                // Marks the data as set by the user instead of generated by the designer
                // randomizer.
                m_bPointsCreatedByDesignerRandomizer = false;

                //clear cached values
                m_iEBLastRangeSeekStartPointIndex = 0;
                // Both range-seek start indices are cleared, because they point into the data that
                // was just replaced.
                m_iEBLastRangeSeekStartPointIndex2 = 0;

                // The final count, capped by the limit, is stored both as the draw count and as
                // the remembered standard-point count. PointsTypeInternalSet restores the draw
                // count from that remembered value. Resetting the statistics makes the next
                // InvalidateData rebuild min and max from the new data.
                m_nSeriesPointCountToDraw = ptCount;
                m_aPointsCount = ptCount;
                m_stat.Reset();
            }
        }

        /// <summary>
        /// Switches which array is active. The draw count becomes the remembered count of the
        /// chosen kind, so switching to error points and back restores the earlier standard-point
        /// count. The ring start index and the array contents are left as they are.
        /// </summary>
        private void PointsTypeInternalSet(PointsType value)
        {
            m_pointsType = value;

            //depending on point type specified, direct the reference to specified points
            //error points or standard points
            if (value == PointsType.ErrorPoints)
                m_nSeriesPointCountToDraw = m_aPointsWithErrorsCount;
            else if (value == PointsType.Points)
                m_nSeriesPointCountToDraw = m_aPointsCount;

            // The cached statistics describe the other array, so they are dropped.
            m_stat.Reset();
        }

        /// <summary>
        /// Error-point counterpart of PointsInternalSet: stores the caller's array, trims it to the
        /// newest points when the limit is exceeded, and records the count as the remembered
        /// error-point count, all under m_lockObject.
        /// </summary>
        private void PointsWithErrorsInternalSet(SeriesErrorPoint[] value)
        {
            int ptCount = (value != null) ? value.Length : 0;

            lock (m_lockObject)
            {
                m_aPointsWithErrors = value;
                m_iIndexOfFirstPointInArray = 0;
                m_nSeriesPointCountToDraw = ptCount;
                // Same trimming as for standard points. Example: 130 error points with a limit of
                // 100 keep indices 30..129.
                if (m_bPointCountLimitEnabled)
                {
                    if (ptCount > m_iPointCountLimit)
                    {
                        PointArraysMoveByLimit(true);
                        ptCount = m_iPointCountLimit;
                    }
                }

                //clear cached values
                m_iEBLastRangeSeekStartPointIndex = 0;
                m_iEBLastRangeSeekStartPointIndex2 = 0;

                m_bPointsCreatedByDesignerRandomizer = false;

                m_nSeriesPointCountToDraw = ptCount;
                // The remembered error-point count is used by PointsTypeInternalSet when switching
                // back to error points.
                m_aPointsWithErrorsCount = ptCount;
                m_stat.Reset();
            }
        }

        /// <summary>
        /// Swaps the error bar settings object. The old object is disposed only when a different
        /// one is assigned, so assigning the current instance again does not dispose it while it is
        /// still in use.
        /// </summary>
        private void ErrorBarsInternalSet(ErrorBarSettings value)
        {
            // The cast to object compares references, so any custom equality on the settings type
            // has no effect here.
            if (m_errorBarSettings != null && (object)m_errorBarSettings != (object)value)
            {
                m_errorBarSettings.Dispose();
            }
            
            m_errorBarSettings = value;

            //add to chart object tree and do other tasks
            if (m_errorBarSettings != null)
            {
                // Adding the new settings to the view links them into the chart object tree under
                // this series. Assigning null instead creates fresh default settings.
                m_errorBarSettings.AddToView(this);
            }
            else
            {
                //create settings
                SeriesConstruct();
            }
        }

        /// <summary>
        /// The reshaping runs before the flag is updated because PointArraysMoveByLimit reads the
        /// old value of m_bPointCountLimitEnabled to know how the existing data is laid out. Linear
        /// when the limit was off, possibly rotated when it was on.
        /// </summary>
        private void PointCountLimitEnabledInternalSet(bool value)
        {
            PointArraysMoveByLimit(value);

            m_bPointCountLimitEnabled = value;
        }

        /// <summary>
        /// The new limit is stored first because PointArraysMoveByLimit sizes the new array from
        /// it. When the limit is off, only the value is kept and the data stays as it is.
        /// </summary>
        private void PointCountLimitInternalSet(int value)
        {
            m_iPointCountLimit = value;
            if (m_bPointCountLimitEnabled)
            {
                PointArraysMoveByLimit(m_bPointCountLimitEnabled);
            }
        }

        #region ---- IPerPointColoredSeries ----
        /// <summary>
        /// Reports which part of the drawing the per-point colors apply to. CalculateDrawDataY
        /// reads the same field to decide whether to gather colors.
        /// </summary>
        PointColoringTarget IPerPointColoredSeries.PointColoringTaget { get { return m_eColoringSource; } }
        #endregion

        #region ---- Data manipulation ----
        /// <summary>
        /// Get last point.
        /// </summary>
        /// <returns></returns>
        public SeriesPoint GetLastPoint()
        {
            // Returns a default (zero) point when the series is empty. Only the standard point
            // array is read.
            SeriesPoint lastPoint = new SeriesPoint();

            if (m_nSeriesPointCountToDraw > 0)
            {
                //if oldest point is in the beginning of the array, last point is at the end
                if (m_iIndexOfFirstPointInArray == 0)
                {
                    // A ring start of 0 means the array has not wrapped, so the newest point is
                    // the last counted one.
                    lastPoint.X = m_aPoints[m_nSeriesPointCountToDraw - 1].X;
                    lastPoint.Y = m_aPoints[m_nSeriesPointCountToDraw - 1].Y;
                }
                else
                {
                    // After wrapping, the newest point sits just before the oldest one. Example:
                    // limit 5, five points, ring start 2 gives the newest point at index 1.
                    lastPoint.X = m_aPoints[m_iIndexOfFirstPointInArray - 1].X;
                    lastPoint.Y = m_aPoints[m_iIndexOfFirstPointInArray - 1].Y;
                }
            }

            return lastPoint;
        }

        /// <summary>
        /// Calculates the min and max values of series' X axis values.
        /// Result values are stored in xMin and xMax.
        /// </summary>
        /// <param name="xMin">Minimum value of series' X axis values.</param>
        /// <param name="xMax">Maximum value of series' X axis values.</param>
        /// <returns>True if calculation was successful.</returns>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            //init result to default values
            xMin = 0;
            xMax = 0;

            // On an empty series the method returns false and both outputs stay 0.
            if (m_nSeriesPointCountToDraw <= 0)
                return false;

            // Sentinel start values. If every X equals the data-break value, all points are
            // skipped and these sentinels are returned with true.
            double valueMin = Double.MaxValue;
            double valueMax = Double.MinValue;
            double value;

            //standard points
            if (m_pointsType == PointsType.Points)
            {
                // Entries 0..count-1 are scanned in storage order. Min and max do not depend on
                // order, and with the limit on the live points fill exactly indices 0..count-1
                // whether or not the ring has wrapped.
                for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                {
                    value = m_aPoints[i].X;

                    //skip DataBreaking
                    if (DataBreaking.m_bEnabled && value == DataBreaking.m_dValue)
                        continue;

                    if (value > valueMax)
                        valueMax = value;
                    if (value < valueMin)
                        valueMin = value;
                }
            }
            else //points with error-bars
            {
                // Data-break values are not skipped for error points; every counted X takes part.
                for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                {
                    value = m_aPointsWithErrors[i].X;

                    if (value > valueMax)
                        valueMax = value;
                    if (value < valueMin)
                        valueMin = value;
                }
            }

            // Both outputs are written together, so xMin <= xMax whenever at least one value was
            // counted.
            xMin = valueMin;
            xMax = valueMax;

            return true;
        }

        /// <summary>
        /// Reshapes only the active array when the limit is switched on, re-applied or switched
        /// off. Switching it on, or re-applying it, with too many points keeps the newest points
        /// oldest-first in an array of limit length. With too few points the array grows to the
        /// limit length. Switching it off unrolls the ring into an array 1.5 times as long. When
        /// the array length already equals the limit nothing moves and the ring keeps its rotation.
        /// Everything runs under m_lockObject so that AddPoints and drawing never see a partial
        /// copy.
        /// </summary>
        private void PointArraysMoveByLimit(bool bNewLimitEnabled)
        {
            lock (m_lockObject)
            {
                // bNewLimitEnabled is the state being set. m_bPointCountLimitEnabled still holds
                // the state in effect before, and the branches below use it to read the current
                // layout.
                if (bNewLimitEnabled) //move data if limit mode becomes enabled
                {
                    //get number of points in array
                    int iArrLen = 0;
                    // Only the active array is reshaped; the other array is kept as it is.
                    if (m_pointsType == PointsType.Points)
                        iArrLen = m_aPoints.Length;
                    else
                        iArrLen = m_aPointsWithErrors.Length;

                    bool bCreateNewArray = true;
                    //move last points into beginning of array
                    if (iArrLen > m_iPointCountLimit)
                    {
                        SeriesPoint[] barrPoint = null;
                        SeriesErrorPoint[] barrErrorPoint = null;
                        //allocate memory
                        try
                        {
                            // The new array is allocated first. On OutOfMemoryException the code
                            // forces a garbage collection and retries once. A second failure is
                            // reported as a recoverable error when the chart is available, and the
                            // method returns with the data unchanged. The same pattern appears at
                            // every allocation in this file.
                            if (m_pointsType == PointsType.Points)
                                barrPoint = new SeriesPoint[m_iPointCountLimit];
                            else
                                barrErrorPoint = new SeriesErrorPoint[m_iPointCountLimit];
                        }
                        catch (System.OutOfMemoryException)
                        {
                            //do garbage collection
                            GC.Collect();
                            try
                            {
                                //try to allocate memory
                                if (m_pointsType == PointsType.Points)
                                    barrPoint = new SeriesPoint[m_iPointCountLimit];
                                else
                                    barrErrorPoint = new SeriesErrorPoint[m_iPointCountLimit];
                            }
                            catch (System.OutOfMemoryException oome)
                            {
                                // The early return leaves the old array, count and ring start
                                // untouched, so the series stays consistent, only unlimited.
                                if (ExtensionsClass.IsAvailable(m_chart, false))
                                    m_chart.ReportRecoverableError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Charts.ccSeries.ToString(), oome.StackTrace, false, oome);
                                return;
                            }
                        }

                        // The limit was off, so data is stored oldest-first from index 0 and the
                        // newest points are the last counted ones. Example: 250 points, limit 100
                        // copies indices 150..249.
                        if (m_bPointCountLimitEnabled == false)
                        {
                            //set new limit-appropriate values in the beginning of the array
                            int iKeepCount = Math.Min(m_nSeriesPointCountToDraw, m_iPointCountLimit);
                            if (m_pointsType == PointsType.Points)
                                Array.Copy(m_aPoints, m_nSeriesPointCountToDraw - iKeepCount, barrPoint, 0, iKeepCount);
                            else
                                Array.Copy(m_aPointsWithErrors, m_nSeriesPointCountToDraw - iKeepCount, barrErrorPoint, 0, iKeepCount);
                        }
                        else if (m_iIndexOfFirstPointInArray == 0 && m_nSeriesPointCountToDraw < iArrLen)
                        {
                            //array is not filled yet, so things are simple
                            if (m_pointsType == PointsType.Points)
                            {
                                // The array is not full and not wrapped, so the points are in
                                // order from 0. Example: array length 200, 120 points, limit 100
                                // copies indices 20..119. With 80 points all 80 are copied.
                                if (m_nSeriesPointCountToDraw > 0)
                                {
                                    if (m_nSeriesPointCountToDraw <= m_iPointCountLimit)
                                        Array.Copy(m_aPoints, 0, barrPoint, 0, m_nSeriesPointCountToDraw);
                                    else
                                        Array.Copy(m_aPoints, m_nSeriesPointCountToDraw - m_iPointCountLimit, barrPoint, 0, m_iPointCountLimit);
                                }
                                
                            }
                            else //error points
                            {
                                if (m_nSeriesPointCountToDraw > 0)
                                {
                                    if (m_nSeriesPointCountToDraw <= m_iPointCountLimit)
                                        Array.Copy(m_aPointsWithErrors, 0, barrErrorPoint, 0, m_nSeriesPointCountToDraw);
                                    else
                                        Array.Copy(m_aPointsWithErrors, m_nSeriesPointCountToDraw - m_iPointCountLimit, barrErrorPoint, 0, m_iPointCountLimit);
                                }
                            }
                        }
                        else //array is already filled and rotating
                        {
                            //move oldest point to the beginning of array
                            int iFirstPart = m_iIndexOfFirstPointInArray;
                            // A full, rotating ring holds its newest points below the ring start.
                            // The newest iFirstPartLen of them go to the end of the new array, and
                            // the rest are taken from the tail of the old array. Example: old ring
                            // of 8 with start 3, new limit 5: old[0..2] go to new[2..4], then
                            // old[6..7] go to new[0..1]. The result is old 6,7,0,1,2, which is
                            // oldest-first.
                            int iFirstPartLen = 0;
                            if (iFirstPart >= m_iPointCountLimit)
                                iFirstPartLen = m_iPointCountLimit;
                            else
                                iFirstPartLen = iFirstPart;

                            if (m_pointsType == PointsType.Points)
                                Array.Copy(m_aPoints, m_iIndexOfFirstPointInArray - iFirstPartLen, barrPoint, m_iPointCountLimit - iFirstPartLen, iFirstPartLen);
                            else
                                Array.Copy(m_aPointsWithErrors, m_iIndexOfFirstPointInArray - iFirstPartLen, barrErrorPoint, m_iPointCountLimit - iFirstPartLen, iFirstPartLen);

                            // Only when the part below the ring start does not fill the new limit
                            // are older points taken from the end of the old array.
                            if (iFirstPartLen < m_iPointCountLimit)
                            {
                                int iRemain = m_iPointCountLimit - iFirstPartLen;

                                if (m_pointsType == PointsType.Points)
                                    Array.Copy(m_aPoints, m_nSeriesPointCountToDraw - iRemain, barrPoint, 0, iRemain);
                                else
                                    Array.Copy(m_aPointsWithErrors, m_nSeriesPointCountToDraw - iRemain, barrErrorPoint, 0, iRemain);
                            }
                        }

                        // The new array is laid out oldest-first from 0, so the ring start is
                        // cleared and the count capped at the limit.
                        m_iIndexOfFirstPointInArray = 0;
                        m_nSeriesPointCountToDraw = Math.Min(m_nSeriesPointCountToDraw, m_iPointCountLimit);

                        if (bCreateNewArray)
                        {
                            if (barrPoint != null)
                                m_aPoints = barrPoint;
                            if (barrErrorPoint != null)
                                m_aPointsWithErrors = barrErrorPoint;
                        }
                    }
                    else if (iArrLen < m_iPointCountLimit)
                    {
                        // Growing to a larger limit: an unwrapped, not yet full array can be
                        // resized in place, since Array.Resize keeps the element order.
                        if (m_iIndexOfFirstPointInArray == 0 && m_nSeriesPointCountToDraw < iArrLen)
                        {
                            //simple resize
                            if (m_pointsType == PointsType.Points)
                                Array.Resize<SeriesPoint>(ref m_aPoints, m_iPointCountLimit);
                            else
                                Array.Resize<SeriesErrorPoint>(ref m_aPointsWithErrors, m_iPointCountLimit);
                        }
                        else
                        {
                            //allocate memory
                            SeriesPoint[]      barrPoint = null;
                            SeriesErrorPoint[] barrErrorPoint = null;
                            // A wrapped or full array must be unrolled into a new one of limit
                            // length, with the same allocation retry.
                            try
                            {
                                if (m_pointsType == PointsType.Points)
                                    barrPoint = new SeriesPoint[m_iPointCountLimit];
                                else
                                    barrErrorPoint = new SeriesErrorPoint[m_iPointCountLimit];
                            }
                            catch (System.OutOfMemoryException)
                            {
                                //do garbage collection
                                GC.Collect();
                                try
                                {
                                    //try to allocate memory
                                    if (m_pointsType == PointsType.Points)
                                        barrPoint = new SeriesPoint[m_iPointCountLimit];
                                    else
                                        barrErrorPoint = new SeriesErrorPoint[m_iPointCountLimit];
                                }
                                catch (System.OutOfMemoryException oome)
                                {
                                    if (ExtensionsClass.IsAvailable(m_chart, false))
                                        m_chart.ReportRecoverableError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Charts.ccSeries.ToString(), oome.StackTrace, false, oome);
                                    return;
                                }
                            }

                            //copy values to new array in correct rotation order
                            int iCopy1Len = m_nSeriesPointCountToDraw - m_iIndexOfFirstPointInArray;

                            // The first copy takes the oldest points from the ring start to the
                            // count, the second the newer points from 0. Example: 6 points in an
                            // array of 6 with start 2 and a new limit of 10: old[2..5] go to
                            // new[0..3] and old[0..1] to new[4..5].
                            if (m_pointsType == PointsType.Points)
                            {
                                Array.Copy(m_aPoints, m_iIndexOfFirstPointInArray, barrPoint, 0, iCopy1Len);
                                Array.Copy(m_aPoints, 0, barrPoint, iCopy1Len, m_nSeriesPointCountToDraw - iCopy1Len);

                                m_aPoints = barrPoint;
                            }
                            else //error points
                            {
                                Array.Copy(m_aPointsWithErrors, m_iIndexOfFirstPointInArray, barrErrorPoint, 0, iCopy1Len);
                                Array.Copy(m_aPointsWithErrors, 0, barrErrorPoint, iCopy1Len, m_nSeriesPointCountToDraw - iCopy1Len);

                                m_aPointsWithErrors = barrErrorPoint;
                            }
                        }

                        // Either path leaves the data oldest-first from index 0.
                        m_iIndexOfFirstPointInArray = 0; //index needs to be updated
                    }
                }
                else //move data if limit mode becomes disabled
                {
                    //ensure that array is not using too much memory if much more space is allocated
                    if (m_bPointCountLimitEnabled)
                    {
                        //allocate memory
                        SeriesPoint[]      barrPoint = null;
                        // Runs only when the limit was actually on; switching off an already
                        // disabled limit changes nothing.
                        SeriesErrorPoint[] barrErrorPoint = null;
                        try
                        {
                            // The new length is (length * 6) / 4 in integer math, for example 100
                            // becomes 150. This leaves spare room so that the next unlimited
                            // AddPoints can append without an immediate reallocation.
                            if (m_pointsType == PointsType.Points)
                                barrPoint = new SeriesPoint[(m_aPoints.Length * 6) / 4];
                            else
                                barrErrorPoint = new SeriesErrorPoint[(m_aPointsWithErrors.Length * 6) / 4];
                        }
                        catch (System.OutOfMemoryException)
                        {
                            //do garbage collection
                            GC.Collect();
                            try
                            {
                                //try to allocate memory
                                if (m_pointsType == PointsType.Points)
                                    barrPoint = new SeriesPoint[(m_aPoints.Length * 6) / 4];
                                else
                                    barrErrorPoint = new SeriesErrorPoint[(m_aPointsWithErrors.Length * 6) / 4];
                            }
                            catch (System.OutOfMemoryException oome)
                            {
                                if (ExtensionsClass.IsAvailable(m_chart, false))
                                    m_chart.ReportRecoverableError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Charts.ccSeries.ToString(), oome.StackTrace, false, oome);
                                return;
                            }
                        }

                        //copy values to new array in correct rotation order
                        int iCopy1Len = m_nSeriesPointCountToDraw - m_iIndexOfFirstPointInArray;

                        // The ring is unrolled in the same two-copy order as when growing, so
                        // unlimited appends continue after the newest point.
                        if (m_pointsType == PointsType.Points)
                        {
                            Array.Copy(m_aPoints, m_iIndexOfFirstPointInArray, barrPoint, 0, iCopy1Len);
                            Array.Copy(m_aPoints, 0, barrPoint, iCopy1Len, m_nSeriesPointCountToDraw - iCopy1Len);

                            m_aPoints = barrPoint;
                        }
                        else //error points
                        {
                            Array.Copy(m_aPointsWithErrors, m_iIndexOfFirstPointInArray, barrErrorPoint, 0, iCopy1Len);
                            Array.Copy(m_aPointsWithErrors, 0, barrErrorPoint, iCopy1Len, m_nSeriesPointCountToDraw - iCopy1Len);

                            m_aPointsWithErrors = barrErrorPoint;
                        }
                        m_iIndexOfFirstPointInArray = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Appends points given as separate X and Y value arrays.
        /// </summary>
        /// <param name="xValues">X values.</param>
        /// <param name="yValues">Y values.</param>
        /// <param name="invalidateChart">Refresh the chart after adding.</param>
        /// <returns>Point count.</returns>
        public int AddPoints(double[] xValues, double[] yValues, bool invalidateChart)
        {
            //only standard points supported
            if (m_pointsType != PointsType.Points)
            {
                // Only the standard-point array can take X/Y value pairs. With error points
                // active, a type-mismatch warning is reported and the count is returned unchanged.
                if (ExtensionsClass.IsAvailable(m_chart, false))
                    m_chart.ReportRecoverableError(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, Charts.ccSeries.ToString(), "", false, null);
                return m_nSeriesPointCountToDraw;
            }

            //empty input?
            if ((xValues == null) || (xValues.Length == 0) || (yValues == null) || (yValues.Length == 0))
                return m_nSeriesPointCountToDraw;

            //check if values are specified
            if ((xValues == null) || (yValues == null))
                return m_nSeriesPointCountToDraw;

            // Points are paired index by index up to the shorter array.
            int arrayX_Len = xValues.Length;
            int arrayY_Len = yValues.Length;
            // max_Len ends up holding the shorter length. Example: 5 X values and 3 Y values give
            // 3 points, and the last two X values are ignored.
            int max_Len = arrayX_Len;
            if (arrayY_Len < arrayX_Len)
                max_Len = arrayY_Len;

            SeriesPoint[] barr = null;
            //allocate memory
            try
            {
                // The temporary array is allocated with the usual collect-and-retry fallback. If
                // that fails, the current count is returned and nothing is added.
                barr = new SeriesPoint[max_Len];
            } 
            catch (System.OutOfMemoryException)
            {
                //do garbage collection
                GC.Collect();
                try
                {
                    //try to allocate memory
                    barr = new SeriesPoint[max_Len];
                }
                catch (System.OutOfMemoryException oome)
                {
                    if (ExtensionsClass.IsAvailable(m_chart, false))
                        m_chart.ReportRecoverableError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Arction.WinForms.Charting.TextStrings.FastLineSeriesAddPoints, oome.StackTrace, false, oome);
                    return m_nSeriesPointCountToDraw;
                }
            }

            //save points to array
            for (int i = 0; i < max_Len; i++)
            {
                barr[i].X = xValues[i];
                barr[i].Y = yValues[i];
            }

            // Locking, limit handling and change flags are left to the SeriesPoint overload, so
            // both entry points behave the same.
            return AddPoints(barr, invalidateChart);
        }

        /// <summary>
        /// Appends given range of points to the end of the internal point array.
        /// Original array is resized to accommodate the new points, or rotated when point count limit is enabled.
        /// </summary>
        /// <param name="points">Points to append.</param>
        /// <param name="invalidateChart">Refresh the chart after adding.</param>
        /// <returns>Point count.</returns>
        public int AddPoints(SeriesErrorPoint[] points, bool invalidateChart)
        {
            // Error points can only be appended while error points are active. Otherwise a warning
            // is reported and the count is returned unchanged.
            if (m_pointsType != PointsType.ErrorPoints)
            {
                if (ExtensionsClass.IsAvailable(m_chart, false))
                    m_chart.ReportRecoverableError(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, Charts.ccSeries.ToString(), "", false, null);
                return m_nSeriesPointCountToDraw;
            }

            // Null or empty input changes nothing and returns the current count.
            if ((points == null) || (points.Length) == 0)
                return m_nSeriesPointCountToDraw;

            lock (m_lockObject)
            {
                // With the limit on, the error-point array is used as a ring of limit length. New
                // points either overwrite it fully or are written after the newest point, wrapping
                // to index 0 if needed.
                if (m_bPointCountLimitEnabled)
                {
                    //get new points length
                    int iNewLen = points.Length;

                    // Input at least as long as the limit replaces the whole ring with the newest
                    // limit input points, written to 0..limit-1. Example: limit 100 and 250 new
                    // points copy input indices 150..249, with count 100 and ring start 0.
                    if (m_iPointCountLimit <= iNewLen)
                    {
                        //copy only that many points which are permitted by limit
                        Array.Copy(points, iNewLen - m_iPointCountLimit, m_aPointsWithErrors, 0, m_iPointCountLimit);
                        m_nSeriesPointCountToDraw = m_iPointCountLimit;
                        m_iIndexOfFirstPointInArray = 0;
                    }
                    else //input is smaller than point count limit
                    {
                        int start_index;
                        int iSetLen = iNewLen;
                        bool bTwoPass = true;
                        //save start index
                        if (m_nSeriesPointCountToDraw == m_iPointCountLimit)
                        {
                            //check if input must be trimmed to fit, i.e. not to flow into array beginning
                            if((m_iPointCountLimit - m_iIndexOfFirstPointInArray) < iSetLen)
                            {
                                //reduce points
                                iSetLen = m_iPointCountLimit - m_iIndexOfFirstPointInArray;
                                bTwoPass = false;
                            }

                            // In a full ring, new points overwrite the oldest ones starting at the
                            // ring start, and the ring start moves past them. Example: limit 10,
                            // start 3, 4 new points are written to 3..6 and the start becomes 7.
                            start_index = m_iIndexOfFirstPointInArray;
                            // When the input was cut at the array end, this wraps the start to 0.
                            // Example: limit 10, start 8, 5 new points: the first pass writes 2
                            // points to 8..9 and the start becomes 0.
                            m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iSetLen) % m_iPointCountLimit;
                        }
                        else //array is incomplete
                        {
                            // A ring that is not yet full holds its points from 0, so new points
                            // go right after the last one. If they exceed the free space, the free
                            // space is filled first and the rest wraps to the beginning.
                            int iFreeSpaceForPointsWithoutTrim = m_iPointCountLimit - m_nSeriesPointCountToDraw;

                            //check if input must be trimmed to fit into the free space
                            if (iFreeSpaceForPointsWithoutTrim < iSetLen)
                            {
                                iSetLen = iFreeSpaceForPointsWithoutTrim;
                                bTwoPass = false;
                            }

                            // Example: limit 10, 7 points, 5 new ones. The free space is 3, so 3
                            // points go to 7..9, and bTwoPass becomes false to request the second
                            // copy.
                            start_index = m_nSeriesPointCountToDraw;
                        }

                        //resize input array if needed
                        if (m_aPointsWithErrors == null)
                            m_aPointsWithErrors = new SeriesErrorPoint[m_iPointCountLimit];

                        // Makes sure the ring has its full limit length before indices up to
                        // limit-1 are written.
                        if (m_aPointsWithErrors.Length < m_iPointCountLimit)
                            Array.Resize<SeriesErrorPoint>(ref m_aPointsWithErrors, m_iPointCountLimit);

                        //we have enough space in array, so do the actual copying
                        Array.Copy(points, 0, m_aPointsWithErrors, start_index, iSetLen);

                        //add point count
                        m_nSeriesPointCountToDraw += iSetLen;
                        if (m_nSeriesPointCountToDraw > m_iPointCountLimit)
                            m_nSeriesPointCountToDraw = m_iPointCountLimit;

                        //check if we need a second cycle because of crossing array beginning
                        if (bTwoPass == false)
                        {
                            // Second copy for the part that did not fit before the array end. In
                            // the example above, 2 points go to 0..1 and the start becomes (0 + 2)
                            // % 10 = 2, so the overwritten oldest points drop out.
                            int iSetLen2 = iNewLen - iSetLen;
                            //copy second part to the array beginning
                            Array.Copy(points, iSetLen, m_aPointsWithErrors, 0, iSetLen2);
                            // The start advances by the wrapped count, so it always points at the
                            // oldest surviving entry.
                            m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iSetLen2) % m_iPointCountLimit;
                        }
                    }
                }
                else
                {
                    //check if array is initialized
                    if (m_aPointsWithErrors == null)
                        m_aPointsWithErrors = new SeriesErrorPoint[0];

                    // Without a limit the array grows only when the new points do not fit after
                    // the current count.
                    if (m_nSeriesPointCountToDraw + points.Length > m_aPointsWithErrors.Length)
                    {
                        //allocate memory
                        int iNewLen = 6 * (m_nSeriesPointCountToDraw + points.Length) / 4;
                        // The new length is 1.5 times the needed count. Example: 100 points plus
                        // 20 new ones allocate 6 * 120 / 4 = 180 slots, so small later appends
                        // need no copy.
                        SeriesErrorPoint[] barr = null;
                        //allocate memory
                        try
                        {
                            barr = new SeriesErrorPoint[iNewLen];
                        }
                        catch (System.OutOfMemoryException)
                        {
                            //do garbage collection
                            GC.Collect();
                            try
                            {
                                //try to allocate memory
                                barr = new SeriesErrorPoint[iNewLen];
                            }
                            catch (System.OutOfMemoryException oome)
                            {
                                if (ExtensionsClass.IsAvailable(m_chart, false))
                                    m_chart.ReportRecoverableError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Arction.WinForms.Charting.TextStrings.FastLineSeriesAddPoints, oome.StackTrace, false, oome);
                                return m_nSeriesPointCountToDraw;
                            }
                        }

                        //copy previous points to new array
                        Array.Copy(m_aPointsWithErrors, barr, m_nSeriesPointCountToDraw);
                        m_aPointsWithErrors = barr;
                    }

                    //add new point at the end of the internal point array
                    Array.Copy(points, 0, m_aPointsWithErrors, m_nSeriesPointCountToDraw, points.Length);
                    // New points are appended after the last counted point. The slots between the
                    // count and the array length are spare room, not data.
                    m_nSeriesPointCountToDraw += points.Length;

                    // The statistics point count is refreshed on this unlimited path only.
                    m_stat.PointCount = m_nSeriesPointCountToDraw;
                }

                // The remembered error-point count follows the live count, so a later switch of
                // points type restores it.
                m_aPointsWithErrorsCount = m_nSeriesPointCountToDraw;
            }

            //new points are added so points are changed - set some flags for needed operations
            bool bSweepingAndExpantionSuspended = false;

            // Sweeping is treated as suspended when the X axis is in sweeping mode and its scroll
            // position has passed its maximum.
            if (ExtensionsClass.IsAvailable(m_chart, false) && m_axisX != null)
            {
                // Both the chart and the X axis must be present. Otherwise the flag stays false
                // and both banks are marked changed.
                bSweepingAndExpantionSuspended = (m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping) && (m_axisX.m_dScrollPos > m_axisX.m_dMaximum);
            }

            // Index 0 is the primary data bank and index 1 the secondary. While sweeping is
            // suspended, only the secondary bank is marked as changed.
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bSweepingAndExpantionSuspended;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

            // Overall change marker for the series, set after every successful append.
            m_bPointsChanged = true;

            // Refreshing only on request lets callers add many batches and redraw once.
            if (invalidateChart)
            {
                InvalidateInternal(this, this, 0u, "");
            }

            return m_nSeriesPointCountToDraw;
        }

        /// <summary>
        /// Appends given range of points to the end of the internal point array.
        /// Original array is resized to accommodate the new points, or rotated when point count limit is enabled.
        /// </summary>
        /// <param name="points">Points to append.</param>
        /// <param name="invalidateChart">Refresh the chart after adding.</param>
        /// <returns>Point count.</returns>
        public int AddPoints(SeriesPoint[] points, bool invalidateChart)
        {
            // Standard-point counterpart of the error-point overload, with the same type check,
            // ring logic and flags, applied to m_aPoints.
            if (m_pointsType != PointsType.Points)
            {
                if (ExtensionsClass.IsAvailable(m_chart, false))
                    m_chart.ReportRecoverableError(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, Charts.ccSeries.ToString(), "", false, null);
                return m_nSeriesPointCountToDraw;
            }

            if ((points == null) || (points.Length == 0))
                return m_nSeriesPointCountToDraw;

            lock (m_lockObject)
            {
                // With the limit on, m_aPoints is a ring of limit length with the same
                // overwrite-or-append rules as the error-point overload.
                if (m_bPointCountLimitEnabled)
                {
                    //get new points length
                    int iNewLen = points.Length;

                    // Input at least as long as the limit: the newest limit input points replace
                    // the ring at 0..limit-1, the count becomes the limit and the start 0.
                    if (m_iPointCountLimit <= iNewLen)
                    {
                        //copy only that many points which are permitted by limit
                        Array.Copy(points, iNewLen - m_iPointCountLimit, m_aPoints, 0, m_iPointCountLimit);
                        m_nSeriesPointCountToDraw = m_iPointCountLimit;
                        m_iIndexOfFirstPointInArray = 0;
                    }
                    else //input is smaller than point count limit
                    {
                        int start_index;
                        int iSetLen = iNewLen;
                        bool bTwoPass = true;
                        //save start index
                        if (m_nSeriesPointCountToDraw == m_iPointCountLimit)
                        {
                            //check if input must be trimmed to fit, i.e. not to flow into array beginning
                            if ((m_iPointCountLimit - m_iIndexOfFirstPointInArray) < iSetLen)
                            {
                                //reduce points
                                iSetLen = m_iPointCountLimit - m_iIndexOfFirstPointInArray;
                                bTwoPass = false;
                            }

                            // In a full ring, the new points overwrite from the oldest entry
                            // onward, up to the array end.
                            start_index = m_iIndexOfFirstPointInArray;
                            m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iSetLen) % m_iPointCountLimit;
                        }
                        else //array is incomplete
                        {
                            int iFreeSpaceForPointsWithoutTrim = m_iPointCountLimit - m_nSeriesPointCountToDraw;

                            //check if input must be trimmed to fit into the free space
                            if (iFreeSpaceForPointsWithoutTrim < iSetLen)
                            {
                                iSetLen = iFreeSpaceForPointsWithoutTrim;
                                bTwoPass = false;
                            }

                            // In a ring that is not full, new points go after the last counted
                            // point at index count.
                            start_index = m_nSeriesPointCountToDraw;
                        }

                        //resize input array if needed
                        if (m_aPoints == null)
                            m_aPoints = new SeriesPoint[m_iPointCountLimit];

                        if (m_aPoints.Length < m_iPointCountLimit)
                            Array.Resize<SeriesPoint>(ref m_aPoints, m_iPointCountLimit);

                        //we have enough space in array, so do the actual copying
                        Array.Copy(points, 0, m_aPoints, start_index, iSetLen);

                        //add point count
                        m_nSeriesPointCountToDraw += iSetLen;
                        if (m_nSeriesPointCountToDraw > m_iPointCountLimit)
                            m_nSeriesPointCountToDraw = m_iPointCountLimit;

                        //check if we need a second cycle because of crossing array beginning
                        if (bTwoPass == false)
                        {
                            // The rest of the input that did not fit before the array end is
                            // written from index 0, and the ring start advances by that amount.
                            int iSetLen2 = iNewLen - iSetLen;
                            //copy second part to the array beginning
                            Array.Copy(points, iSetLen, m_aPoints, 0, iSetLen2);
                            m_iIndexOfFirstPointInArray = (m_iIndexOfFirstPointInArray + iSetLen2) % m_iPointCountLimit;
                        }
                    }
                }
                else
                {
                    //check if array is initialized
                    if (m_aPoints == null)
                        m_aPoints = new SeriesPoint[0];

                    // Unlimited appends grow the array to 1.5 times the needed count only when the
                    // spare room is too small.
                    if (m_nSeriesPointCountToDraw + points.Length > m_aPoints.Length)
                    {
                        //allocate memory
                        int iNewLen = 6 * (m_nSeriesPointCountToDraw + points.Length) / 4;
                        SeriesPoint[] barr = null;
                        //allocate memory
                        try
                        {
                            barr = new SeriesPoint[iNewLen];
                        }
                        catch (System.OutOfMemoryException)
                        {
                            //do garbage collection
                            GC.Collect();
                            try
                            {
                                //try to allocate memory
                                barr = new SeriesPoint[iNewLen];
                            }
                            catch (System.OutOfMemoryException oome)
                            {
                                if (ExtensionsClass.IsAvailable(m_chart, false))
                                    m_chart.ReportRecoverableError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Arction.WinForms.Charting.TextStrings.FastLineSeriesAddPoints, oome.StackTrace, false, oome);
                                return m_nSeriesPointCountToDraw;
                            }
                        }

                        //copy previous points to new array
                        Array.Copy(m_aPoints, barr, m_nSeriesPointCountToDraw);
                        m_aPoints = barr;
                    }

                    //add new point at the end of the internal point array
                    Array.Copy(points, 0, m_aPoints, m_nSeriesPointCountToDraw, points.Length);
                    m_nSeriesPointCountToDraw += points.Length;

                    m_stat.PointCount = m_nSeriesPointCountToDraw;
                }

                // Keeps the remembered standard-point count equal to the live count for
                // PointsTypeInternalSet.
                m_aPointsCount = m_nSeriesPointCountToDraw;
            }

            //new points are added so points are changed - set some flags for needed operations
            bool bSweepingAndExpantionSuspended = false;

            if (ExtensionsClass.IsAvailable(m_chart, false) && m_axisX != null)
            {
                // Same sweeping check as in the error-point overload: while the sweep has passed
                // the axis maximum, only the secondary bank is flagged.
                bSweepingAndExpantionSuspended = (m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping) && (m_axisX.m_dScrollPos > m_axisX.m_dMaximum);
            }

            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bSweepingAndExpantionSuspended;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

            m_bPointsChanged = true;
            
            if (invalidateChart)
            {
                InvalidateInternal(this, this, 0u, "");
            }
            
            return m_nSeriesPointCountToDraw;
        }

        /// <summary>
        /// Callback called on invalidate data routine.
        /// </summary>
        public override void InvalidateData()
        {
            //update statistics for quick look-up of maximum and minimum values of data
            m_stat.Reset();
            // Visible counts are set to the full count because this method takes statistics over
            // all points, not only those in the view.
            m_stat.PointCount = m_nSeriesPointCountToDraw;
            m_stat.VisiblePointCount = m_nSeriesPointCountToDraw;

            // The ring length is the array length, so the modulo below walks the points in time
            // order even after wrapping.
            int iArrLen = m_aPoints.Length;
            if (m_pointsType == PointsType.ErrorPoints)
                iArrLen = m_aPointsWithErrors.Length;

            if (m_nSeriesPointCountToDraw > 0)
            {
                if (m_pointsType == PointsType.Points)
                {
                    SeriesPoint valTemp;
                    double valueMinY = double.MaxValue;
                    double valueMaxY = double.MinValue;
                    double valueMinX = double.MaxValue;
                    double valueMaxX = double.MinValue;

                    // The loop runs only when the count is positive, so the modulo never divides
                    // by zero.
                    for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                    {
                        // Example: array length 10, ring start 7, i = 5 reads index (7 + 5) % 10 =
                        // 2.
                        valTemp = m_aPoints[(m_iIndexOfFirstPointInArray + i) % iArrLen];

                        //update max and min for X values
                        if (valTemp.X > valueMaxX)
                            valueMaxX = valTemp.X;
                        if (valTemp.X < valueMinX)
                            valueMinX = valTemp.X;

                        //update max and min for Y values
                        if (valTemp.Y > valueMaxY)
                            valueMaxY = valTemp.Y;
                        if (valTemp.Y < valueMinY)
                            valueMinY = valTemp.Y;
                    }
                    //then update statistical data for quick look-up of maximum and minimum values of data
                    m_stat.XMin = valueMinX;
                    m_stat.XMax = valueMaxX;
                    m_stat.VisibleXMax = valueMaxX;
                    m_stat.VisibleXMin = valueMinX;
                    m_stat.VisibleYMax = valueMaxY;
                    m_stat.VisibleYMin = valueMinY;
                    // Marks the statistics valid only after a non-empty pass. An empty series
                    // keeps the reset statistics.
                    m_stat.StatDataValid = true;
                }
                else //error points
                {
                    SeriesErrorPoint valTemp;
                    double valueMinY = double.MaxValue;
                    double valueMaxY = double.MinValue;
                    double valueMinX = double.MaxValue;
                    double valueMaxX = double.MinValue;

                    for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                    {
                        valTemp = m_aPointsWithErrors[(m_iIndexOfFirstPointInArray + i) % iArrLen];

                        //update max and min for X values
                        if (valTemp.X > valueMaxX)
                            valueMaxX = valTemp.X;
                        if (valTemp.X < valueMinX)
                            valueMinX = valTemp.X;

                        //update max and min for Y values
                        if (valTemp.Y > valueMaxY)
                            valueMaxY = valTemp.Y;
                        if (valTemp.Y < valueMinY)
                            valueMinY = valTemp.Y;
                    }
                    //then update statistical data for quick look-up of maximum and minimum values of data
                    m_stat.XMin = valueMinX;
                    m_stat.XMax = valueMaxX;
                    m_stat.VisibleXMax = valueMaxX;
                    m_stat.VisibleXMin = valueMinX;
                    m_stat.VisibleYMax = valueMaxY;
                    m_stat.VisibleYMin = valueMinY;
                    m_stat.StatDataValid = true;
                }
            }

            // The base class runs its own invalidation after the statistics are rebuilt.
            base.InvalidateData();
        }

        /// <summary>
        /// Returns all X values in array.
        /// </summary>
        /// <returns></returns>
        public double[] GetXValues()
        {
            // The copy is made under the lock so that a concurrent AddPoints cannot change the
            // count or swap the array while it runs.
            lock (m_lockObject)
            {
                // Values come from m_aPoints in storage order, which differs from time order once
                // a limited ring has wrapped (see OldestPointIndex).
                double[] arr = new double[m_nSeriesPointCountToDraw];
                for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                {
                    arr[i] = m_aPoints[i].X;
                }
                return arr;
            }
        }

        /// <summary>
        /// Returns all Y values in array.
        /// </summary>
        /// <returns></returns>
        public double[] GetYValues()
        {
            lock (m_lockObject)
            {
                double[] arr = new double[m_nSeriesPointCountToDraw];
                for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                {
                    arr[i] = m_aPoints[i].Y;
                }

                return arr;
            }
        }

        /// <summary>
        /// Sets the X value of the point at given index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="xValue"></param>
        public void SetXValue(int index, double xValue)
        {
            // The index is a storage index in the active array. Values outside 0..count-1 are
            // ignored without any message. No change flag or invalidation is set here.
            if (index < m_nSeriesPointCountToDraw && index >= 0)
            {
                lock (m_lockObject)
                {
                    if (m_pointsType == PointsType.Points)
                        m_aPoints[index].X = xValue;
                    else
                        m_aPointsWithErrors[index].X = xValue;
                }
            }
        }

        /// <summary>
        /// Sets the Y value of the point at given index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="yValue"></param>
        public void SetYValue(int index, double yValue)
        {
            // Same rules as SetXValue: storage index, silent ignore when out of range, no
            // invalidation.
            if (index < m_nSeriesPointCountToDraw && index >= 0)
            {
                lock (m_lockObject)
                {
                    if (m_pointsType == PointsType.Points)
                        m_aPoints[index].Y = yValue;
                    else
                        m_aPointsWithErrors[index].Y = yValue;
                }
            }
        }

        /// <summary>
        /// Clear points from the series.
        /// </summary>
        public override void Clear()
        {
            // The base class is cleared first, then this series drops its own point data and draw
            // state.
            base.Clear();

            lock (m_lockObject)
            {
                //clear point data
                if (m_bPointCountLimitEnabled)
                {
                    //reset internal point array in order to not to leak memory
                    if (m_pointsType == PointsType.Points)
                        m_aPoints = new SeriesPoint[m_iPointCountLimit];
                    else
                        m_aPointsWithErrors = new SeriesErrorPoint[m_iPointCountLimit];

                    // With the limit on, a fresh array of limit length is kept, so limited
                    // AddPoints can write into it at once. The ring start returns to 0.
                    m_iIndexOfFirstPointInArray = 0;
                }
                else
                {
                    // Without a limit the active array becomes empty. Only the array of the
                    // current points type is replaced.
                    if (m_pointsType == PointsType.Points)
                        m_aPoints = new SeriesPoint[0];
                    else
                        m_aPointsWithErrors = new SeriesErrorPoint[0];
                }

                //clear point count
                m_nSeriesPointCountToDraw = 0;
            }

            //points are changed - set some flags for needed operations
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
            // Both banks are marked as changed so that both rebuild their draw data.
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            //clear cached values
            m_iEBLastRangeSeekStartPointIndex = 0;
            m_iEBLastRangeSeekStartPointIndex2 = 0;
            m_iLastDrawnIndex = 0;
            m_iLastDrawnIndexSecondary = 0;

            // The processed-point counters go back to 0 so that the next draw-data pass starts
            // from the first point instead of the old count.
            m_iLineDrawnPointCount = 0;
            m_iLineDrawnPointCountSecondary = 0;
            m_iSymbolDrawnPointCount = 0;
            m_iSymbolDrawnPointCountSecondary = 0;
            m_iErrorBarDrawnPointCount = 0;
            m_iErrorBarDrawnPointCountSecondary = 0;

            //free draw data
            FreeDrawData(false);

            // Line and point caches of both banks are emptied, the primary ones after their items
            // are disposed.
            ExtensionsClass.DisposeItems<DrawDataCache>(m_lineCaches);
            m_lineCachesSecondary.Clear();
            ExtensionsClass.DisposeItems<DrawDataCache>(m_pointCaches);
            m_pointCachesSecondary.Clear();

            if (m_lineDrawData != null)
                m_lineDrawData.Clear();
            if (m_lineDrawDataSecondary != null)
                m_lineDrawDataSecondary.Clear();
            if (m_pointDrawData != null)
                m_pointDrawData.Clear();
            if (m_pointDrawDataSecondary != null)
                m_pointDrawDataSecondary.Clear();

            //clear statistical data
            m_stat.XMax = double.MinValue;
            // The X range goes back to inverted sentinels, so the first point measured afterwards
            // sets both ends.
            m_stat.XMin = double.MaxValue;

            InvalidateInternal(this, this, 0u, "");
        }

        /// <summary>
        /// Finds the point nearest a pixel position, with error reporting on and the non-"real"
        /// value search.
        /// </summary>
        public bool SolveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
        {
            return SolveNearestDataPointByCoordReal(xCoordinate, yCoordinate, out nearestPointXValue, out nearestPointYValue, out nearestIndex, true, false);
        }

        /// <summary>
        /// Converts the pixel position to axis values, then delegates to a value-domain search. It
        /// returns false when either axis or the chart is missing, or when either conversion fails.
        /// </summary>
        internal bool SolveNearestDataPointByCoordReal(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex, bool bReportErrors, bool bSearchReal)
        {
            //init results
            nearestIndex = -1;
            nearestPointXValue = 0;
            nearestPointYValue = 0;

            //check model validity
            if (m_axisX == null || m_axisY == null)
                return false;

            if (m_chart == null)
                return false;

            //convert coordinate to value domain
            double xValue = 0;
            bool bConvertedX = m_axisX.CoordToValue(xCoordinate, out xValue, false, bReportErrors);

            //convert y coordinate to value domain
            double yValue = 0;
            bool bConvertedY = m_axisY.CoordToValue(yCoordinate, out yValue, bReportErrors);

            // Both conversions must succeed, because the search needs a value on each axis.
            if ((bConvertedX == false) || (bConvertedY == false))
                return false;

            // The "real" search passes bReportData = false and no list, so it follows the
            // segment-interpolation path of SolveNearestDataPointByValueReal.
            if (bSearchReal)
                return SolveNearestDataPointByValueReal(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, this.m_aPoints, this.m_aPointsWithErrors, (!bSearchReal), null);
            else
                return SolveNearestDataPointByValue(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, this.m_aPoints, this.m_aPointsWithErrors);
        }

        /// <summary>
        /// Public value-domain search over the current points type and arrays.
        /// </summary>
        public bool SolveNearestDataPointByValue(double xValue, double yValue, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
        {
            return SolveNearestDataPointByValue(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, m_aPoints, m_aPointsWithErrors);
        }

        /// <summary>
        /// Solves nearest standard/error point from series points based on X and Y axis value.
        /// </summary>
        /// <param name="xValue">X axis value.</param>
        /// <param name="yValue">Y axis value.</param>
        /// <param name="nearestPointXValue">Result parameter X axis value of nearest point.</param>
        /// <param name="nearestPointYValue">Result parameter Y axis value of nearest point.</param>
        /// <param name="nearestIndex">Result parameter Index of nearest point.</param>
        /// <returns></returns>
        internal bool SolveNearestDataPointByValueReal(double xValue, double yValue, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex, PointsType pt, SeriesPoint[] points, SeriesErrorPoint[] errorPoints, bool bReportData, List<PointInt> collAllPoints = null)
        {
            //init results
            nearestIndex = -1;
            nearestPointXValue = 0;
            nearestPointYValue = 0;

            // The search covers entries 0..count-1 in storage order.
            int pc = m_nSeriesPointCountToDraw;

            //check model validity
            if (m_axisX == null || m_axisY == null || m_chart == null || m_chart.m_viewXY == null)
            {
                return false;
            }

            //try to find the nearest point when both axis are linear scaled
            if (m_axisX.m_scaleType == ScaleType.Linear && m_axisY.m_scaleType == ScaleType.Linear)
            {
                double normalDistance;

                double normDistTemp = Double.MaxValue;
                double distTemp = Double.MaxValue;

                // The segment path is used when bReportData is false or a collection was passed.
                // It looks for segments whose X span contains xValue and measures the vertical
                // distance to the line there.
                if (bReportData == false || collAllPoints != null)
                {
                    for (int i = 0; i < (pc - 1); i++)
                    {
                        double fX;
                        double gX;
                        if (pt == PointsType.Points)
                        {
                            fX = points[i].X;
                            gX = points[i + 1].X;
                        }
                        else
                        {
                            fX = errorPoints[i].X;
                            gX = errorPoints[i + 1].X;
                        }

                        // Segments with a NaN X end are skipped, since no X span can be formed.
                        if (ChartTools.DoubleIsNaN(fX) || ChartTools.DoubleIsNaN(gX))
                            continue;

                        // Both X directions are accepted, so segments drawn right to left also
                        // count.
                        if (((fX <= xValue) && (xValue <= gX)) || ((gX <= xValue) && (xValue <= fX)))
                        {
                            double fY;
                            double gY;
                            if (pt == PointsType.Points)
                            {
                                fY = points[i].Y;
                                gY = points[i + 1].Y;
                            }
                            else
                            {
                                fY = errorPoints[i].Y;
                                gY = errorPoints[i + 1].Y;
                            }

                            if (ChartTools.DoubleIsNaN(fY) || ChartTools.DoubleIsNaN(gY))
                                continue;

                            double ndist = 0;

                            //line value at the given X
                            double ny = fY;
                            // A horizontal segment uses fY directly. Otherwise the line's Y at
                            // xValue is interpolated. Example: (0,0) to (10,20) at x 5 gives 0 + 5
                            // / (10 / 20) = 10.
                            if (gY != fY)
                            {
                                ny += (xValue - fX) / ((gX - fX) / (gY - fY));
                                ndist = yValue - ny;
                            }
                            else
                            {
                                ndist = yValue - fY;
                            }

                            // Only the vertical offset is compared. In the example above, yValue
                            // 12 gives (12 - 10)^2 = 4.
                            normalDistance = ndist * ndist;
                            if (normalDistance < normDistTemp)
                            {
                                normDistTemp = normalDistance;
                                nearestPointXValue = xValue;
                                nearestPointYValue = ny;
                                // The reported index is the segment end nearer in X. On a tie,
                                // such as x 5 between 0 and 10, the later point i + 1 wins.
                                if ((fX - xValue) * (fX - xValue) < (gX - xValue) * (gX - xValue))
                                {
                                    nearestIndex = i;
                                }
                                else
                                {
                                    nearestIndex = i + 1;
                                }
                            }

                            // When a collection is supplied, it receives pixel positions in
                            // addition to the best index.
                            if (collAllPoints != null)
                            {
                                if (bReportData == false)
                                {
                                    // With bReportData false, the interpolated crossing of every
                                    // spanning segment is added, converted to pixels.
                                    collAllPoints.Add(new PointInt(m_axisX.ValueToCoordInSegment(xValue, false, null), m_axisY.ValueToCoordFloat(ny)));
                                }
                                else
                                {
                                    //calculate point distances to the given X
                                    double dist1 = (fX - xValue) * (fX - xValue);
                                    // With bReportData true, the list keeps only the segment ends
                                    // tied at the smallest X distance seen so far. A strictly
                                    // closer end clears the list first.
                                    double dist2 = (gX - xValue) * (gX - xValue);

                                    if (dist1 < dist2)
                                    {
                                        if (dist1 <= distTemp)
                                        {
                                            if (dist1 < distTemp)
                                            {
                                                collAllPoints.Clear();
                                                distTemp = dist1;
                                            }

                                            collAllPoints.Add(new PointInt(m_axisX.ValueToCoordInSegment(fX, false, null), m_axisY.ValueToCoordFloat(fY)));
                                        }
                                    }
                                    else if (dist2 < dist1)
                                    {
                                        if (dist2 <= distTemp)
                                        {
                                            if (dist2 < distTemp)
                                            {
                                                distTemp = dist2;
                                                collAllPoints.Clear();
                                            }

                                            collAllPoints.Add(new PointInt(m_axisX.ValueToCoordInSegment(gX, false, null), m_axisY.ValueToCoordFloat(gY)));
                                        }
                                    }
                                    else //equal distance
                                    {
                                        if (dist1 <= distTemp)
                                        {
                                            if (dist1 < distTemp)
                                            {
                                                distTemp = dist1;
                                                collAllPoints.Clear();
                                            }

                                            // Ends at equal distance are both added, unless they
                                            // are the same point, which is added once.
                                            if (fX == gX && fY == gY)
                                                collAllPoints.Add(new PointInt(m_axisX.ValueToCoordInSegment(fX, false, null), m_axisY.ValueToCoordFloat(fY)));
                                            else
                                            {
                                                collAllPoints.Add(new PointInt(m_axisX.ValueToCoordInSegment(fX, false, null), m_axisY.ValueToCoordFloat(fY)));
                                                collAllPoints.Add(new PointInt(m_axisX.ValueToCoordInSegment(gX, false, null), m_axisY.ValueToCoordFloat(gY)));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The segment path returns immediately with the interpolated position (xValue
                    // and the line's Y), not the stored point. If no segment spans xValue, it
                    // falls through and returns false.
                    if (0 <= nearestIndex)
                    {
                        return true;
                    }
                }
                else //search by scaled distance of each point, much faster than searching in screen space
                {
                    // This path scales value differences into pixels so that distances match what
                    // the user sees, without converting every point through the axes.
                    double diffX;
                    double diffY;

                    //get scaling of graph segment in data domain
                    double rngTresholdX = (m_chart.InternalWidth - m_chart.m_viewXY.m_margins.Left - m_chart.m_viewXY.m_margins.Right) / (m_axisX.m_dMaximum - m_axisX.m_dMinimum);
                    float graphSegmentTop;
                    float graphSegmentHeight;
                    m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
                    // The factors are pixels per unit. Example: chart width 800 with 50-pixel
                    // margins on each side and an X axis from 0 to 100 gives 700 / 100 = 7 pixels
                    // per unit.
                    double rngTresholdY = (graphSegmentHeight / (m_axisY.m_dMaximum - m_axisY.m_dMinimum));

                    for (int i = 0; i < pc; i++)
                    {
                        if (pt == PointsType.Points)
                        {
                            diffX = (points[i].X - xValue) * rngTresholdX;
                            diffY = (points[i].Y - yValue) * rngTresholdY;
                        }
                        else
                        {
                            diffX = (errorPoints[i].X - xValue) * rngTresholdX;
                            diffY = (errorPoints[i].Y - yValue) * rngTresholdY;
                        }

                        // The squared pixel distance is enough for comparison, and the first point
                        // at the minimum wins ties.
                        normalDistance = diffX * diffX + diffY * diffY;

                        if (normalDistance < normDistTemp)
                        {
                            normDistTemp = normalDistance;
                            nearestIndex = i;
                        }
                    }
                }
            }
            else //at least one axis is logarithmically scaled
            {
                // With a logarithmic axis the pixel scale is not uniform, so the cursor and each
                // point are converted to pixels through the axes.
                float cursorX = m_axisX.ValueToCoord(xValue, true);
                float cursorY = m_axisY.ValueToCoordFloat(yValue);

                float coordXTemp = 0;
                float coordYTemp = 0;
                float distTemp = Single.MaxValue;
                float distCoordX;
                float distCoordY;

                for (int i = 0; i < pc; i++)
                {
                    if (pt == PointsType.Points)
                    {
                        coordXTemp = m_axisX.ValueToCoord(points[i].X, true);
                        coordYTemp = m_axisY.ValueToCoordFloat(points[i].Y);
                    }
                    else
                    {
                        coordXTemp = m_axisX.ValueToCoord(errorPoints[i].X, true);
                        coordYTemp = m_axisY.ValueToCoordFloat(errorPoints[i].Y);
                    }
                    distCoordX = coordXTemp - cursorX;
                    distCoordY = coordYTemp - cursorY;

                    // Squared float pixel distance. A strictly smaller value replaces the
                    // candidate, so the earlier point wins ties.
                    float distTempAbsolute = distCoordX * distCoordX + distCoordY * distCoordY;

                    if (distTempAbsolute < distTemp)
                    {
                        distTemp = distTempAbsolute;
                        nearestIndex = i;
                    }
                }
            }

            // The result values are read back from the stored point at the chosen index.
            if (nearestIndex >= 0)
            {
                if (pt == PointsType.Points)
                {
                    nearestPointXValue = points[nearestIndex].X;
                    nearestPointYValue = points[nearestIndex].Y;
                }
                else
                {
                    nearestPointXValue = errorPoints[nearestIndex].X;
                    nearestPointYValue = errorPoints[nearestIndex].Y;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Solves series Y-coordinates at specified X coordinate.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="useDIP">Is the coordinate given in device independent pixels.</param>
        /// <returns></returns>
        public IList<LineSeriesCoordinateSolveResult> SolveYCoordsAtXCoord(float x, bool useDIP = false)
        {
            // Returns one entry for each place where the drawn line meets the vertical screen line
            // at x. Each entry gives the top and bottom pixel Y, the nearer end X, the first point
            // index and the number of points involved.
            IList<LineSeriesCoordinateSolveResult> retList = new List<LineSeriesCoordinateSolveResult>();
            LineSeriesCoordinateSolveResult ret = new LineSeriesCoordinateSolveResult();
            ret.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            // NaN, missing chart, missing axes or an empty series each end the method with an
            // empty list. All but the missing chart also report a message.
            if (ChartTools.FloatIsNaN(x))
            {
                m_chart.ReportRecoverableError(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "x", "", false, null);                
                return retList;
            }

            if (m_chart == null)
            {
                return retList;
            }

            if (m_axisX == null || m_axisY == null)
            {
                m_chart.ReportRecoverableError(MessageSeverity.Warning, MessageType.NullReference, this, Charts.ccAxisX + " | " + Charts.ccAxisY, "", false, null);                
                return retList;
            }

            if (m_nSeriesPointCountToDraw < 1)
            {
                m_chart.ReportRecoverableError(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "points", "", false, null);                
                return retList;
            }

            // A device-independent coordinate is converted to physical pixels before it is
            // compared with the point coordinates.
            if (useDIP)
            {
                x = DpiHelper.DipToPx(x, true);
            }

            //Check if x is strictly inside scale break
            if (m_axisX.HasScaleBreaks())
            {
                // With scale breaks, x is mapped back to a value to find the break it falls into,
                // if any.
                double xValue = m_axisX.CoordToValue((int)x);
                ScaleBreak selectedBreak = m_axisX.GetScaleBreakByValue(xValue);
                bool isXValueInsideDataBreak = true;
                if (selectedBreak != null)
                {
                    isXValueInsideDataBreak = (selectedBreak.m_dBegin < m_dataBreaking.m_dValue
                        && m_dataBreaking.m_dValue < selectedBreak.m_dEnd);
                }
                // When x lies in a scale break that does not strictly contain the data-break
                // value, nothing is returned unless the line continues over scale breaks.
                if (selectedBreak != null && !isXValueInsideDataBreak && !m_bContinuousOverScaleBreak)
                {
                    return retList;
                }
            }

            //get all points as coordinates
            PointFloat[] seriesPointCoords = null;
            int seriesPointCounter = 0;
            float coordX;
            float coordY;

            // Only the first count entries of the active array are converted.
            if (m_aPoints.Length != 0 && m_pointsType == PointsType.Points)
            {
                // The first count points are converted to pixel coordinates in storage order. The
                // foreach stops early because the array can be longer than the count.
                seriesPointCoords = new PointFloat[m_nSeriesPointCountToDraw];
                foreach (SeriesPoint pt in m_aPoints)
                {
                    if (seriesPointCounter >= m_nSeriesPointCountToDraw)
                        break;
                    coordX = m_axisX.ValueToCoord(pt.X, false);
                    coordY = m_axisY.ValueToCoord(pt.Y, false);
                    PointFloat pf = new PointFloat(coordX, coordY);
                    seriesPointCoords[seriesPointCounter] = pf;
                    seriesPointCounter++;
                }
            }
            else if (m_aPointsWithErrors.Length != 0 && m_pointsType == PointsType.ErrorPoints)
            {
                seriesPointCoords = new PointFloat[m_nSeriesPointCountToDraw];
                foreach (SeriesErrorPoint pt in m_aPointsWithErrors)
                {
                    if (seriesPointCounter >= m_nSeriesPointCountToDraw)
                        break;
                    coordX = m_axisX.ValueToCoord(pt.X, false);
                    coordY = m_axisY.ValueToCoord(pt.Y, false);
                    PointFloat pf = new PointFloat(coordX, coordY);
                    seriesPointCoords[seriesPointCounter] = pf;
                    seriesPointCounter++;
                }
            }

            float zeroX = 0;
            int numberOfInterpolations = 0;
            bool overZeroPoint = false;
            bool exactZeroX = false;
            bool xInsideDataBreak = false;
            int pointsOnVerticalLine = 0;
            // firstPointOfSegment always holds the left end of the current segment, and the loop
            // moves it forward.
            PointFloat firstPointOfSegment = seriesPointCoords[0];

            for (int i = 1; i < seriesPointCoords.Length; i++)
            {
                xInsideDataBreak = false;
                exactZeroX = false;

                // With data breaking on, a segment is treated as broken in these cases: the cursor
                // value equals the break value at the first point, the first point's Y is the
                // break value, or the cursor lies within the X span and an end is a break or NaN.
                // Broken segments produce no result.
                if (m_dataBreaking.m_bEnabled)
                {
                    double dataBreakValue = m_dataBreaking.Value;
                    double valueX;
                    double p1X, p1Y, p2X, p2Y;
                    bool bKnownType = true;

                    if (m_pointsType == PointsType.Points)
                    {
                        p1X = m_aPoints[i - 1].X;
                        p1Y = m_aPoints[i - 1].Y;
                        p2X = m_aPoints[i].X;
                        p2Y = m_aPoints[i].Y;
                    }
                    else if (m_pointsType == PointsType.ErrorPoints)
                    {
                        p1X = m_aPointsWithErrors[i - 1].X;
                        p1Y = m_aPointsWithErrors[i - 1].Y;
                        p2X = m_aPointsWithErrors[i].X;
                        p2Y = m_aPointsWithErrors[i].Y;
                    }
                    else
                    {
                        p1X = p1Y = p2X = p2Y = 0;
                        bKnownType = false;
                    }

                    if (bKnownType)
                    {
                        // Converts the pixel x to an axis value for comparing with raw point
                        // values.
                        m_axisX.CoordToValue((int)x, out valueX, true, false);
                        if (dataBreakValue == valueX && valueX == p1X)
                        {
                            xInsideDataBreak = true;
                        }
                        if (dataBreakValue == p1Y)
                        {
                            xInsideDataBreak = true;
                        }

                        bool xBetweenAscending = p1X < valueX && valueX < p2X;
                        bool xBetweenDescending = p1X > valueX && valueX > p2X;
                        bool coordIsNullPoint1 = ChartTools.DoubleIsNaN(p1X) || ChartTools.DoubleIsNaN(p1Y);
                        bool coordIsNullPoint2 = ChartTools.DoubleIsNaN(p2X) || ChartTools.DoubleIsNaN(p2Y);
                        bool point1IsBreak = p1X == dataBreakValue || p1Y == dataBreakValue;
                        bool point2IsBreak = p2X == dataBreakValue || p2Y == dataBreakValue;
                        bool breakBetweenAscending = p1X < dataBreakValue && dataBreakValue < p2X;
                        bool breakBetweenDescending = p1X > dataBreakValue && dataBreakValue > p2X;

                        // The inner test repeats the NaN checks, so any NaN end under an in-span
                        // cursor marks the segment as broken.
                        if (xBetweenAscending || xBetweenDescending || coordIsNullPoint1 || coordIsNullPoint2)
                        {
                            if (point1IsBreak || point2IsBreak || coordIsNullPoint1 || coordIsNullPoint2 || (breakBetweenAscending && point2IsBreak) || (breakBetweenDescending && point1IsBreak))
                            {
                                xInsideDataBreak = true;
                            }
                        }
                    }
                }

                // These values are used only when an end's pixel X is NaN, for example a point
                // mapped into a scale break.
                double firstValueX = 0;
                double secondValueX = 0;
                double otherValueX = 0;
                double cursorValueX = 0;
                bool exactBreakXExists = false;
                m_axisX.CoordToValue((int)x, out cursorValueX, true, false);
                bool firstIsNull = ChartTools.DoubleIsNaN(firstPointOfSegment.X);
                bool secondIsNull = ChartTools.DoubleIsNaN(seriesPointCoords[i].X);

                // When one end has no pixel X but the raw values still bracket the cursor across a
                // scale break, the segment is still reported (exactBreakXExists).
                if (firstIsNull && !secondIsNull) //first value in segment is NaN and second isn't
                {
                    if (m_pointsType == PointsType.Points)
                        firstValueX = m_aPoints[i - 1].X;
                    else if (m_pointsType == PointsType.ErrorPoints)
                        firstValueX = m_aPointsWithErrors[i - 1].X;

                    m_axisX.CoordToValue((int)seriesPointCoords[i].X, out otherValueX, true, false);
                    bool isBreak = firstValueX < cursorValueX && cursorValueX < otherValueX && m_axisX.HasScaleBreaks() && !xInsideDataBreak;
                    bool isBreakReversed = firstValueX > cursorValueX && cursorValueX > otherValueX && m_axisX.HasScaleBreaks() && !xInsideDataBreak;
                    if (isBreak || isBreakReversed)
                    {
                        exactBreakXExists = true;
                    }
                }
                if (secondIsNull && !firstIsNull) //second value in segment is NaN and first isn't
                {
                    if (m_pointsType == PointsType.Points)
                        secondValueX = m_aPoints[i].X;
                    else if (m_pointsType == PointsType.ErrorPoints)
                        secondValueX = m_aPointsWithErrors[i].X;

                    m_axisX.CoordToValue((int)firstPointOfSegment.X, out otherValueX, true, false);
                    bool isBreak = secondValueX < cursorValueX && cursorValueX < otherValueX && m_axisX.HasScaleBreaks() && !xInsideDataBreak;
                    bool isBreakReversed = secondValueX > cursorValueX && cursorValueX > otherValueX && m_axisX.HasScaleBreaks() && !xInsideDataBreak;
                    if (isBreak || isBreakReversed)
                    {
                        exactBreakXExists = true;
                    }
                }

                // Strict inequalities: a cursor exactly on an end is handled by the exact-hit
                // branch below, not here.
                bool xBetween = firstPointOfSegment.X < x && x < seriesPointCoords[i].X && !xInsideDataBreak;
                bool xBetweenReversed = firstPointOfSegment.X > x && x > seriesPointCoords[i].X && !xInsideDataBreak;
                bool overBreak = firstValueX < cursorValueX && cursorValueX < secondValueX && m_axisX.HasScaleBreaks() && !xInsideDataBreak;
                bool overBreakReversed = firstValueX > cursorValueX && cursorValueX > secondValueX && m_axisX.HasScaleBreaks() && !xInsideDataBreak;

                // A crossing gives one entry with PointCount 2 and MinIndex at the segment's first
                // point.
                if (xBetween || xBetweenReversed || (firstIsNull && secondIsNull && overBreak) || (firstIsNull && secondIsNull && overBreakReversed) || exactBreakXExists)
                {
                    overZeroPoint = false;
                    exactZeroX = false;
                    numberOfInterpolations = 2;
                    // NearestX is the pixel X of the end closer to the cursor.
                    double tempA = System.Math.Abs(x - firstPointOfSegment.X);
                    double tempB = System.Math.Abs(x - seriesPointCoords[i].X);
                    if (tempA < tempB)
                    {
                        ret.NearestX = firstPointOfSegment.X;
                    }
                    else
                    {
                        ret.NearestX = seriesPointCoords[i].X;
                    }
                    // Screen Y grows downward, so CoordTop takes the smaller Y of the two ends.
                    if (firstPointOfSegment.Y < seriesPointCoords[i].Y)
                    {
                        ret.CoordBottom = seriesPointCoords[i].Y;
                        ret.CoordTop = firstPointOfSegment.Y;
                    }
                    else
                    {
                        ret.CoordBottom = firstPointOfSegment.Y;
                        ret.CoordTop = seriesPointCoords[i].Y;
                    }
                    
                    ret.MinIndex = i - 1;
                    ret.PointCount = numberOfInterpolations;
                    ret.SolveStatus = LineSeriesSolveStatus.OK;
                    retList.Add(ret);
                }
                // The cursor sits exactly on the segment's first point.
                if (firstPointOfSegment.X == x && !xInsideDataBreak) // cursor is exactly on a point
                {
                    zeroX = x;
                    // If the next point has the same pixel X, the line has a vertical run at the
                    // cursor, which is collected as one entry.
                    if (firstPointOfSegment.X == x && x == seriesPointCoords[i].X)
                    {
                        overZeroPoint = true;
                    }
                    if (!overZeroPoint)
                    {
                        exactZeroX = false;
                        numberOfInterpolations++;
                        ret.CoordBottom = firstPointOfSegment.Y;
                        ret.CoordTop = firstPointOfSegment.Y;
                        ret.MinIndex = i - 1;
                        ret.NearestX = zeroX;
                        ret.PointCount = numberOfInterpolations;
                        ret.SolveStatus = LineSeriesSolveStatus.OK;
                        retList.Add(ret);
                    }
                    else
                    {
                        // Walks forward while points share the cursor X. CoordBottom stays at the
                        // first point's Y and CoordTop follows the last point in the run. Example:
                        // pixel X 10, 20, 20, 30 with cursor 20: at the first 20 the run contains
                        // one more point, giving PointCount 2.
                        pointsOnVerticalLine = 0;
                        numberOfInterpolations++;
                        ret.CoordBottom = firstPointOfSegment.Y;
                        ret.MinIndex = i - 1;
                        ret.NearestX = zeroX;
                        ret.SolveStatus = LineSeriesSolveStatus.OK;
                        int overZeroCounter = i;
                        // The walk stops at the first point with a different X or at the end of
                        // the array.
                        while (overZeroPoint)
                        {
                            if (overZeroCounter == seriesPointCoords.Length - 1)
                            {
                                overZeroPoint = false;
                            }
                            float zeroPtX = seriesPointCoords[overZeroCounter].X;
                            float zeroPtY = seriesPointCoords[overZeroCounter].Y;
                            if (zeroPtX == x)
                            {
                                pointsOnVerticalLine++;
                                ret.CoordTop = zeroPtY;
                                numberOfInterpolations++;
                            }
                            else
                            {
                                overZeroPoint = false;
                            }
                            overZeroCounter++;
                        }
                        ret.PointCount = numberOfInterpolations;
                        exactZeroX = true;
                        retList.Add(ret);
                    }
                }
                // After a vertical run the loop skips past it. If the run reached the last point,
                // the list is complete and returned.
                if (exactZeroX) // continue to next segment
                {
                    if (i + pointsOnVerticalLine < seriesPointCoords.Length)
                    {
                        firstPointOfSegment.X = seriesPointCoords[i + pointsOnVerticalLine].X;
                        firstPointOfSegment.Y = seriesPointCoords[i + pointsOnVerticalLine].Y;
                        i = i + pointsOnVerticalLine;
                    }
                    else
                    {
                        return retList;
                    }
                }
                else
                {
                    firstPointOfSegment.X = seriesPointCoords[i].X;
                    firstPointOfSegment.Y = seriesPointCoords[i].Y;
                }
                // Resets the count of points collected for the next segment's result.
                numberOfInterpolations = 0;
            }
            return retList;
        }

        /// <summary>
        /// Solves series Y-values at specified X value.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <returns></returns>
        public IList<LineSeriesValueSolveResult> SolveYValuesAtXValue(double x)
        {
            // Value-domain version of SolveYCoordsAtXCoord. Results carry Y value ranges and the
            // index of the point nearest in pixels, rather than pixel coordinates.
            IList<LineSeriesValueSolveResult> retList = new List<LineSeriesValueSolveResult>();
            LineSeriesValueSolveResult ret = new LineSeriesValueSolveResult();
            ret.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            if (ChartTools.DoubleIsNaN(x))
            {
                m_chart.ReportRecoverableError(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "x", "", false, null);
                return retList;
            }

            if (m_chart == null)
            {
                return retList;
            }

            if (m_axisX == null || m_axisY == null)
            {
                m_chart.ReportRecoverableError(MessageSeverity.Warning, MessageType.NullReference, this, Charts.ccAxisX + ", " + Charts.ccAxisY, "", false, null);
                return retList;
            }

            if (m_nSeriesPointCountToDraw < 1)
            {
                m_chart.ReportRecoverableError(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "points", "", false, null);
                return retList;
            }

            //Check if x is strictly inside scale break
            if (m_axisX.HasScaleBreaks())
            {
                // Same scale-break rule as the pixel version: x inside a break that does not
                // strictly contain the data-break value returns nothing unless the line continues
                // over breaks.
                ScaleBreak selectedBreak = m_axisX.GetScaleBreakByValue(x);
                bool isXValueInsideDataBreak = true;
                if (selectedBreak != null)
                {
                    isXValueInsideDataBreak = (selectedBreak.m_dBegin < m_dataBreaking.m_dValue
                        && m_dataBreaking.m_dValue < selectedBreak.m_dEnd);
                }
                if ((selectedBreak != null && !isXValueInsideDataBreak)
                    || ChartTools.DoubleIsNaN(x))
                {
                    if (!m_bContinuousOverScaleBreak)
                        return retList;
                }
            }

            //get all points
            double coordX = m_axisX.ValueToCoord(x, false);
            // The cursor is converted to pixels once, to pick the visually nearer end of each
            // crossed segment.
            Double2[] seriesPointsValues = null;
            int seriesPointCounter = 0;
            if (m_aPoints.Length != 0 && m_pointsType == PointsType.Points)
            {
                seriesPointsValues = new Double2[m_nSeriesPointCountToDraw];
                foreach (SeriesPoint pt in m_aPoints)
                {
                    if (seriesPointCounter >= m_nSeriesPointCountToDraw)
                        break;
                    Double2 p = new Double2(pt.X, pt.Y);
                    seriesPointsValues[seriesPointCounter] = p;
                    seriesPointCounter++;
                }
            }
            else if (m_aPointsWithErrors.Length != 0 && m_pointsType == PointsType.ErrorPoints)
            {
                seriesPointsValues = new Double2[m_nSeriesPointCountToDraw];
                foreach (SeriesErrorPoint pt in m_aPointsWithErrors)
                {
                    if (seriesPointCounter >= m_nSeriesPointCountToDraw)
                        break;
                    Double2 p = new Double2(pt.X, pt.Y);
                    seriesPointsValues[seriesPointCounter] = p;
                    seriesPointCounter++;
                }
            }
            double X1 = 0;
            double X2 = 0;
            double Y1 = 0;
            double Y2 = 0;
            bool overZeroPoint = false;
            bool exactX = false;
            bool xIsInDataBreak = false;
            int pointsOnVerticalLine = 0;
            // The first point starts the first segment. The loop then walks the consecutive pairs.
            Double2 firstPointOfSegment = seriesPointsValues[0];

            for (int i = 1; i < seriesPointsValues.Length; i++)
            {
                xIsInDataBreak = false;
                exactX = false;
                X1 = firstPointOfSegment.X;
                X2 = seriesPointsValues[i].X;
                Y1 = firstPointOfSegment.Y;
                Y2 = seriesPointsValues[i].Y;

                // Data-break tests are made directly on the values. A segment that meets them
                // produces no result.
                if (m_dataBreaking.m_bEnabled)
                {
                    double dataBreakValue = m_dataBreaking.Value;
                    if (dataBreakValue == x && X1 == x)
                    {
                        xIsInDataBreak = true;
                    }
                    if (Y1 == dataBreakValue)
                    {
                        xIsInDataBreak = true;
                    }
                    bool xBetweenAscending = X1 < x && x < X2;
                    bool xBetweenDescending = X1 > x && x > X2;
                    bool coordIsNullPoint1 = ChartTools.DoubleIsNaN(X1) || ChartTools.DoubleIsNaN(Y1);
                    bool coordIsNullPoint2 = ChartTools.DoubleIsNaN(X2) || ChartTools.DoubleIsNaN(Y2);
                    bool point1IsBreak = X1 == dataBreakValue || Y1 == dataBreakValue;
                    bool point2IsBreak = X2 == dataBreakValue || Y2 == dataBreakValue;
                    bool breakBetweenAscending = X1 < dataBreakValue && dataBreakValue < X2;
                    bool breakBetweenDescending = X1 > dataBreakValue && dataBreakValue > X2;

                    if (xBetweenAscending || xBetweenDescending || coordIsNullPoint1 || coordIsNullPoint2)
                    {
                        if (point1IsBreak || point2IsBreak || coordIsNullPoint1 || coordIsNullPoint2 || (breakBetweenAscending && point2IsBreak) || (breakBetweenDescending && point1IsBreak))
                        {
                            xIsInDataBreak = true;
                        }
                    }
                }
                // Strict inequalities leave exact X hits to the branch below.
                bool xBetween = X1 < x && x < X2 && !xIsInDataBreak;
                bool xBetweenReversed = X1 > x && x > X2 && !xIsInDataBreak;
                if (xBetween || xBetweenReversed)
                {
                    overZeroPoint = false;
                    exactX = false;
                    Y1 = firstPointOfSegment.Y;
                    Y2 = seriesPointsValues[i].Y;
                    if (Y1 < Y2)
                    {
                        ret.YMin = Y1;
                        ret.YMax = Y2;
                    }
                    else
                    {
                        ret.YMin = Y2;
                        ret.YMax = Y1;
                    }
                    // The nearer end is chosen by pixel distance, so a logarithmic or segmented
                    // axis picks the end that looks closer.
                    float point1X = m_axisX.ValueToCoord(firstPointOfSegment.X, false);
                    float point2X = m_axisX.ValueToCoord(seriesPointsValues[i].X, false);
                    double tempA = System.Math.Abs(coordX - point1X);
                    double tempB = System.Math.Abs(coordX - point2X);
                    if (tempA < tempB)
                    {
                        ret.NearestX = X1;
                        ret.NearestDataPointIndex = i - 1;
                    }
                    else
                    {
                        ret.NearestX = X2;
                        ret.NearestDataPointIndex = i;
                    }

                    ret.SolveStatus = LineSeriesSolveStatus.OK;
                    retList.Add(ret);
                }
                // An exact hit on the first point gives either a single-point entry or, for a
                // vertical run, an entry spanning from its first to its last Y.
                if (X1 == x && !xIsInDataBreak)
                {
                    if (X1 == x && x == X2)
                    {
                        overZeroPoint = true;
                    }
                    if (!overZeroPoint)
                    {
                        exactX = false;
                        Y1 = firstPointOfSegment.Y;
                        ret.YMin = Y1;
                        ret.YMax = Y1;
                        ret.NearestX = X1;
                        ret.NearestDataPointIndex = i - 1;
                        ret.SolveStatus = LineSeriesSolveStatus.OK;
                        retList.Add(ret);
                    }
                    else
                    {
                        // YMin holds the first point's Y and YMax the last Y of the run, in
                        // sequence order, not sorted.
                        pointsOnVerticalLine = 0;
                        Y1 = firstPointOfSegment.Y;
                        ret.YMin = Y1;
                        ret.NearestX = X1;
                        ret.NearestDataPointIndex = i - 1;
                        ret.SolveStatus = LineSeriesSolveStatus.OK;
                        int overZeroCounter = i;
                        while (overZeroPoint)
                        {
                            if (overZeroCounter == seriesPointsValues.Length - 1)
                            {
                                overZeroPoint = false;
                            }
                            double XPt = seriesPointsValues[overZeroCounter].X;
                            double YPt = seriesPointsValues[overZeroCounter].Y;
                            if (XPt == x)
                            {
                                pointsOnVerticalLine++;
                                ret.YMax = YPt;
                            }
                            else
                            {
                                overZeroPoint = false;
                            }
                            overZeroCounter++;
                        }
                        retList.Add(ret);
                        exactX = true;
                    }
                }
                // Skips past the vertical run just reported, or returns when it reached the end.
                if (exactX) // Continue to next segment.
                {
                    if (i + pointsOnVerticalLine < seriesPointsValues.Length)
                    {
                        firstPointOfSegment.X = seriesPointsValues[i + pointsOnVerticalLine].X;
                        firstPointOfSegment.Y = seriesPointsValues[i + pointsOnVerticalLine].Y;
                        i = i + pointsOnVerticalLine;
                    }
                    else
                    {
                        return retList;
                    }
                }
                else
                {
                    firstPointOfSegment.X = seriesPointsValues[i].X;
                    firstPointOfSegment.Y = seriesPointsValues[i].Y;
                }
            }
            return retList;
        }
        #endregion

        #region Draw data related
        /// <summary>
        /// Calculates line draw data for the series.
        /// </summary>
        /// <param name="minX">Minimum visible X axis value.</param>
        /// <param name="maxX">Maximum visible X axis value.</param>
        /// <param name="plotSizeX">Width of plottable target space.</param>
        /// <param name="offsetX">Left offset of the graph.</param>
        /// <param name="yAxisWidth">Space reserved at the right side.</param>
        /// <param name="dataBank">Data bank, 0 for primary.</param>
        /// <param name="xShift">X positions are shifted with this value.</param>
        /// <param name="index">Point indices output, kept empty.</param>
        /// <param name="bGetPointIndices">Collect point indices of each segment.</param>
        /// <param name="segmentIndices">Point indices of each segment.</param>
        /// <returns>Line segments in screen coordinates.</returns>
        internal override List<PointFloat[]> CalculateDrawDataX(double minX, double maxX, int plotSizeX, int offsetX, int yAxisWidth, int dataBank, double auxValue, int auxIndex, double xShift, out int[] index, bool bGetPointIndices, out List<int[]> segmentIndices, bool bDataChanged = true)
        {
            // The outputs start as an empty index array and no segment list, so they are defined
            // on the early null return.
            index = new int[0];
            segmentIndices = null;

            #region --- Check validity ---
            // At least two points are needed to form a line, and axes and chart must be present.
            if (m_axisY == null || m_axisX == null || m_chart == null || m_nSeriesPointCountToDraw < 2)
                return null;
            #endregion

            #region --- Calculate input parameters ---
            float graphSegmentTop;
            float graphSegmentHeight;
            m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);

            //get data multiplier (source/target ratio)
            double multiplierX = 1.0;
            double multiplierY = 1.0;
            bool bReversedX = m_axisX.m_bReversed;
            bool bReversedY = m_axisY.m_bReversed;
            double axisYRangeMin = m_axisY.m_dMinimum;
            double axisYRangeMax = m_axisY.m_dMaximum;

            // Linear X mapping is minX2 + (value - minX) * multiplierX. Example: plotSizeX 800,
            // offsetX 50, yAxisWidth 0 and an X range of 0..100 give a multiplier of (800 - 1 -
            // 50) / 100 = 7.49, and value 40 maps to 50 + 299.6 = 349.6.
            double minX2 = offsetX;
            double maxX2 = plotSizeX - yAxisWidth;
            // A reversed X axis maps from maxX2 downward, and its right edge is taken one pixel
            // in.
            if (bReversedX)
                maxX2--;

            double rngX2 = plotSizeX - minX2 - yAxisWidth;
            double axisYFlip = graphSegmentHeight - 1.0;
            bool bUseSegment = false;

            // A zero-width range keeps multiplier 1 instead of dividing by zero.
            if (maxX - minX != 0)
                multiplierX = (plotSizeX - 1 - offsetX - yAxisWidth) / (maxX - minX);
            // Linear Y maps to top + height - 1 - (value - min) * multiplierY, because screen Y
            // grows downward. Example: height 401, top 0, range 0..100 give multiplier 4, and
            // value 25 maps to 300.
            if (axisYRangeMax - axisYRangeMin != 0)
                multiplierY = axisYFlip / (axisYRangeMax - axisYRangeMin);

            //segmented X axis: use the current segment's range
            if (dataBank == 0 && m_axisX.PrepareSegments(dataBank) && m_axisX.m_segmentMapping != null && m_axisX.m_currentSegment != null)
            {
                // For the primary bank on a segmented X axis, the pixel bounds, multiplier and
                // value range of the current segment replace the plot-wide ones. The secondary
                // bank does not prepare segments here.
                bUseSegment = true;
                minX2 = m_axisX.m_currentSegment.Bounds.Left;
                maxX2 = m_axisX.m_currentSegment.Bounds.Right;
                multiplierX = m_axisX.m_segmentMapping.Transform.Multiplier;
                rngX2 = m_axisX.m_currentSegment.Bounds.Width;
                minX = m_axisX.m_currentSegment.Minimum;
                maxX = m_axisX.m_currentSegment.Maximum;
            }

            // With a logarithmic axis, values are first mapped to the axis's linear scale and then
            // spread over the pixel range.
            bool bDrawnAsLogY = m_axisY.m_scaleType == ScaleType.Logarithmic;
            bool bDrawnAsLogX = m_axisX.m_scaleType == ScaleType.Logarithmic;
            double logScaleMinX = 0;
            double logScaleMaxX = 1;

            if (bDrawnAsLogX)
            {
                logScaleMinX = m_axisX.ScaleToLinScaleValue(minX);
                logScaleMaxX = m_axisX.ScaleToLinScaleValue(maxX);
            }
            #endregion

            #region --- Resolve points to calculate ---
            int pointsToCalculate = 0;
            int firstIndex = 0;

            // With the limit on, every pass recomputes the whole ring from its oldest point.
            // Cached line data is reset (primary) or disposed (secondary), and the range
            // statistics restart because they are rebuilt from all points.
            if (m_bPointCountLimitEnabled)
            {
                pointsToCalculate = m_nSeriesPointCountToDraw;
                firstIndex = m_iIndexOfFirstPointInArray;

                if (dataBank == 0)
                {
                    foreach (DrawDataCache cache in m_lineCaches)
                        cache.Reset();
                }
                else
                {
                    DrawData.Dispose((object)m_lineCachesSecondary);
                }

                m_stat.XMax = double.MinValue;
                m_stat.XMin = double.MaxValue;
                m_stat.VisibleYMin = double.MaxValue;
                m_stat.VisibleYMax = double.MinValue;
            }
            else if (dataBank == 0)
            {
                // Without the limit, only points at or after the last processed index are
                // converted, which turns appends into incremental work.
                pointsToCalculate = m_nSeriesPointCountToDraw - m_iLineDrawnPointCount;
                firstIndex = m_iLineDrawnPointCount;
            }
            else
            {
                pointsToCalculate = m_nSeriesPointCountToDraw - m_iLineDrawnPointCountSecondary;
                firstIndex = m_iLineDrawnPointCountSecondary;
            }

            // On a segmented axis all points are recomputed from index 0.
            if (bUseSegment)
            {
                firstIndex = 0;
                pointsToCalculate = m_nSeriesPointCountToDraw;
            }

            //continue line from the previous point
            if (pointsToCalculate < 3)
            {
                // Short batches start one point earlier so the new piece joins the line already
                // drawn. Example: processed up to 99 and count 101 gives 2 points, so conversion
                // starts at 98 with 3 points.
                firstIndex--;
                if (firstIndex < 0)
                    firstIndex = 0;
                else
                    pointsToCalculate++;
            }
            #endregion

            #region --- Allocate memory for output ---
            List<PointFloat[]> combined_output = new List<PointFloat[]>(1);
            segmentIndices = new List<int[]>(1);

            // With zero-level points, each point after the first is written twice so that every
            // consecutive pair forms its own segment. The buffers are therefore doubled.
            bool alsoAddZeroLevelPoints = UsesZeroLevelPoints();

            PointFloat[] coordinates = null;
            int[] coordinateIndices = null;

            try
            {
                // Allocation uses the same collect-and-retry fallback. If both tries fail, the
                // method returns null.
                if (alsoAddZeroLevelPoints)
                {
                    coordinates = new PointFloat[pointsToCalculate * 2];
                    if (bGetPointIndices)
                        coordinateIndices = new int[pointsToCalculate * 2];
                }
                else
                {
                    coordinates = new PointFloat[pointsToCalculate];
                    if (bGetPointIndices)
                        coordinateIndices = new int[pointsToCalculate];
                }
            }
            catch (System.OutOfMemoryException)
            {
                //do garbage collection
                GC.Collect();
                try
                {
                    if (alsoAddZeroLevelPoints)
                    {
                        coordinates = new PointFloat[pointsToCalculate * 2];
                        if (bGetPointIndices)
                            coordinateIndices = new int[pointsToCalculate * 2];
                    }
                    else
                    {
                        coordinates = new PointFloat[pointsToCalculate];
                        if (bGetPointIndices)
                            coordinateIndices = new int[pointsToCalculate];
                    }
                }
                catch (System.OutOfMemoryException oome)
                {
                    if (ExtensionsClass.IsAvailable(m_chart, false))
                        m_chart.ReportRecoverableError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Arction.WinForms.Charting.TextStrings.ComputeDrawData, oome.StackTrace, false, oome);
                    return null;
                }
            }
            #endregion

            #region --- Iterate points ---
            // k counts coordinates written to the current output segment. prevValueX and
            // prevValueY detect repeated input values.
            int arrayIndex = 0;
            int k = 0;
            double valueX = 0;
            double valueY = 0;
            float fShift = (float)xShift;
            double prevValueX = 0;
            double prevValueY = 0;
            float fX;
            float fY;

            // The length of the active array is used to guard index reads below.
            int arrayLength = 0;
            if (m_pointsType == PointsType.Points)
                arrayLength = m_aPoints.Length;
            else
                arrayLength = m_aPointsWithErrors.Length;

            int startIndex = firstIndex;

            for (int i = 0; i < pointsToCalculate; i++)
            {
                // The modulo walks the ring in time order. Example: count 10, first index 7, i = 5
                // reads index 2.
                arrayIndex = (i + firstIndex) % m_nSeriesPointCountToDraw;
                m_iCurrentPointIndex = arrayIndex;

                if (0 < i && startIndex == i + firstIndex)
                    break;

                // An index past the array end keeps the previous values, which the repeat check
                // below then drops.
                if (arrayIndex < arrayLength)
                {
                    if (m_pointsType == PointsType.Points)
                    {
                        valueX = m_aPoints[arrayIndex].X;
                        valueY = m_aPoints[arrayIndex].Y;
                    }
                    else
                    {
                        valueX = m_aPointsWithErrors[arrayIndex].X;
                        valueY = m_aPointsWithErrors[arrayIndex].Y;
                    }
                }

                // Data breaks are tested only in zero-level mode, where the output is built from
                // explicit pairs.
                if (alsoAddZeroLevelPoints)
                {
                    bool bIsBreakPoint = false;
                    if (m_dataBreaking.m_bUseNaN)
                    {
                        if (ChartTools.DoubleIsNaN(valueX) || ChartTools.DoubleIsNaN(valueY))
                            bIsBreakPoint = true;
                    }
                    else if (valueX == m_dataBreaking.m_dValue || valueY == m_dataBreaking.m_dValue)
                    {
                        bIsBreakPoint = true;
                    }

                    if (bIsBreakPoint)
                    {
                        //close current segment and start a new one
                        if (1 < k)
                        {
                            // An odd k means an unpaired trailing coordinate, which is cut off so
                            // that only complete pairs remain. A segment is closed only if it
                            // holds at least two coordinates.
                            if (k % 2 != 0)
                            {
                                Array.Resize<PointFloat>(ref coordinates, k - 1);
                                if (bGetPointIndices)
                                    Array.Resize<int>(ref coordinateIndices, k - 1);
                            }
                            else
                            {
                                Array.Resize<PointFloat>(ref coordinates, k);
                                if (bGetPointIndices)
                                    Array.Resize<int>(ref coordinateIndices, k);
                            }

                            // Each closed segment becomes its own array in the output, so no line
                            // is drawn across the break.
                            combined_output.Add(coordinates);
                            segmentIndices.Add(coordinateIndices);

                            try
                            {
                                coordinates = new PointFloat[pointsToCalculate * 2];
                                if (bGetPointIndices)
                                    coordinateIndices = new int[pointsToCalculate * 2];
                            }
                            catch (System.OutOfMemoryException)
                            {
                                //do garbage collection
                                GC.Collect();
                                try
                                {
                                    coordinates = new PointFloat[pointsToCalculate * 2];
                                    if (bGetPointIndices)
                                        coordinateIndices = new int[pointsToCalculate * 2];
                                }
                                catch (System.OutOfMemoryException oome)
                                {
                                    if (ExtensionsClass.IsAvailable(m_chart, false))
                                        m_chart.ReportRecoverableError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Arction.WinForms.Charting.TextStrings.ComputeDrawData, oome.StackTrace, false, oome);
                                    return null;
                                }
                            }
                        }

                        // After a break, the next valid point starts a fresh segment.
                        k = 0;
                        continue;
                    }
                }

                //skip repeated points
                if (i <= 0 || valueX != prevValueX || valueY != prevValueY)
                {
                    // Consecutive identical values produce no new coordinate.
                    prevValueX = valueX;
                    prevValueY = valueY;

                    // Log X mapping: the share of the point within the linear-scale range times
                    // (rngX2 - 1) pixels, measured from the left or, for a reversed axis, from the
                    // right edge.
                    if (bDrawnAsLogX)
                    {
                        if (bReversedX)
                            fX = (float)(maxX2 - (m_axisX.ScaleToLinScaleValue(valueX) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                        else
                            fX = (float)(minX2 + (m_axisX.ScaleToLinScaleValue(valueX) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                    }
                    else if (bReversedX)
                    {
                        fX = (float)(maxX2 - (valueX - minX) * multiplierX);
                    }
                    else
                    {
                        fX = (float)(minX2 + (valueX - minX) * multiplierX);
                    }

                    // xShift moves every X coordinate by the same amount after mapping.
                    fX += fShift;

                    // Log Y mapping uses the axis's log minimum and maximum. Without reversal,
                    // larger values move upward from the bottom edge of the graph segment.
                    if (bDrawnAsLogY)
                    {
                        if (bReversedY)
                            fY = graphSegmentTop + (float)((m_axisY.ScaleToLinScaleValue(valueY) - m_axisY.m_dLogMinimum) * axisYFlip / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        else
                            fY = graphSegmentTop + graphSegmentHeight - 1f - (float)((m_axisY.ScaleToLinScaleValue(valueY) - m_axisY.m_dLogMinimum) * axisYFlip / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                    }
                    else if (bReversedY)
                    {
                        fY = graphSegmentTop - (float)((valueY - axisYRangeMin) * -multiplierY);
                    }
                    else
                    {
                        // Non-reversed linear Y: the bottom pixel row of the graph segment
                        // corresponds to the axis minimum.
                        fY = graphSegmentTop + graphSegmentHeight - 1f - (float)((valueY - axisYRangeMin) * multiplierY);
                    }

                    //update coordinate range
                    if (fX < m_fCoordMinX)
                        m_fCoordMinX = fX;
                    if (m_fCoordMaxX < fX)
                        m_fCoordMaxX = fX;
                    if (fY < m_fCoordMinY)
                        m_fCoordMinY = fY;
                    if (m_fCoordMaxY < fY)
                        m_fCoordMaxY = fY;

                    // The first coordinate of a segment is always written. Later points are
                    // written only if they land on a different pixel than the previous coordinate.
                    if (k == 0)
                    {
                        coordinates[k].X = fX;
                        coordinates[k].Y = fY;
                        if (bGetPointIndices)
                            coordinateIndices[k] = arrayIndex;
                        k++;
                    }
                    else if (0 < k)
                    {
                        //skip points falling on the same coordinate
                        if (fX != coordinates[k - 1].X || fY != coordinates[k - 1].Y)
                        {
                            coordinates[k].X = fX;
                            coordinates[k].Y = fY;
                            if (bGetPointIndices)
                                coordinateIndices[k] = arrayIndex;
                            k++;

                            //line segment start point for the next segment
                            if (alsoAddZeroLevelPoints && k < coordinates.Length)
                            {
                                // Zero-level mode writes the same point again as the start of the
                                // next pair. Example: points A, B, C give A, B, B, C, C, and the
                                // final crop to an even length leaves A, B, B, C.
                                coordinates[k].X = fX;
                                coordinates[k].Y = fY;
                                if (bGetPointIndices)
                                    coordinateIndices[k] = arrayIndex;
                                k++;
                            }
                        }
                    }

                    // Value statistics build up over the converted points. With the limit on they
                    // were reset above.
                    if (valueX < m_stat.XMin)
                        m_stat.XMin = valueX;
                    if (valueX > m_stat.XMax)
                        m_stat.XMax = valueX;
                    if (valueY < m_stat.VisibleYMin)
                        m_stat.VisibleYMin = valueY;
                    if (valueY > m_stat.VisibleYMax)
                        m_stat.VisibleYMax = valueY;
                }
            }
            #endregion

            #region --- Update statistical data ---
            // The statistics count as valid whenever the series holds any points.
            if (m_nSeriesPointCountToDraw > 0)
                m_stat.StatDataValid = true;
            else
                m_stat.StatDataValid = false;

            // Stores the visible maximum and its pixel X, computed with the same mapping as the
            // points.
            m_dLastMaxX = maxX;
            if (bDrawnAsLogX)
            {
                if (bReversedX)
                    m_fLastMaxXCoord = (float)(maxX2 - (m_axisX.ScaleToLinScaleValue(maxX) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                else
                    m_fLastMaxXCoord = (float)(minX2 + (m_axisX.ScaleToLinScaleValue(maxX) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
            }
            else if (bReversedX)
            {
                m_fLastMaxXCoord = (float)(maxX2 - (maxX - minX) * multiplierX);
            }
            else
            {
                m_fLastMaxXCoord = (float)(minX2 + (maxX - minX) * multiplierX);
            }

            // VisiblePointCount is added to, not set, so several draw passes in one update sum up.
            m_stat.VisiblePointCount += pointsToCalculate;
            m_stat.PointCount = m_nSeriesPointCountToDraw;

            // Without the limit, the next pass starts at the last point of this one (count - 1),
            // so the line continues from there. With the limit on, every pass starts over.
            if (m_bPointCountLimitEnabled == false)
            {
                if (dataBank == 0)
                    m_iLineDrawnPointCount = m_nSeriesPointCountToDraw - 1;
                else
                    m_iLineDrawnPointCountSecondary = m_nSeriesPointCountToDraw - 1;
            }
            #endregion

            #region --- Crop and add the last segment ---
            // The last open segment is trimmed to its filled length, or to an even length in
            // zero-level mode, and added if it is not empty.
            if (0 < k)
            {
                if (alsoAddZeroLevelPoints)
                {
                    if (k % 2 != 0)
                    {
                        Array.Resize<PointFloat>(ref coordinates, k - 1);
                        if (bGetPointIndices)
                            Array.Resize<int>(ref coordinateIndices, k - 1);
                    }
                    else if (k != coordinates.Length)
                    {
                        Array.Resize<PointFloat>(ref coordinates, k);
                        if (bGetPointIndices)
                            Array.Resize<int>(ref coordinateIndices, k);
                    }
                }
                else if (k != coordinates.Length)
                {
                    Array.Resize<PointFloat>(ref coordinates, k);
                    if (bGetPointIndices)
                        Array.Resize<int>(ref coordinateIndices, k);
                }

                if (coordinates.Length != 0)
                    combined_output.Add(coordinates);

                // Index arrays are added only when they hold more than one index.
                if (bGetPointIndices && 1 < coordinateIndices.Length)
                    segmentIndices.Add(coordinateIndices);
            }
            #endregion

            return combined_output;
        }

        /// <summary>
        /// Calculates point symbol draw data for the series.
        /// </summary>
        /// <param name="minX">Minimum visible X axis value.</param>
        /// <param name="maxX">Maximum visible X axis value.</param>
        /// <param name="plotSizeX">Width of plottable target space.</param>
        /// <param name="offsetX">Left offset of the graph.</param>
        /// <param name="yAxisWidth">Space reserved at the right side.</param>
        /// <param name="dataBank">Data bank, 0 for primary.</param>
        /// <param name="colors">Point colors.</param>
        /// <returns>Point coordinates.</returns>
        internal override PointFloat[] CalculateDrawDataY(double minX, double maxX, int plotSizeX, int offsetX, int yAxisWidth, int dataBank, double auxValue, int auxIndex, double xShift, out int[] colors)
        {
            // colors starts empty so that early null returns still give a non-null color array.
            colors = new int[0];

            #region --- Check validity ---
            if (m_axisY == null || m_axisX == null || m_chart == null || m_nSeriesPointCountToDraw == 0)
                return null;
            #endregion

            // pointColors holds the working color buffer and is published to colors only on
            // success.
            int[] pointColors = colors;

            // The whole computation runs under m_lockObject so the arrays and the count cannot
            // change mid-pass.
            lock (m_lockObject)
            {
                #region --- Calculate input parameters ---
                float graphSegmentTop;
                float graphSegmentHeight;
                m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);

                double multiplierX = 1.0;
                double multiplierY = 1.0;
                double axisYRangeMin = m_axisY.m_dMinimum;
                double axisYRangeMax = m_axisY.m_dMaximum;
                double minX2 = offsetX;
                double maxX2 = plotSizeX - yAxisWidth;
                double rngX2 = (double)(plotSizeX - offsetX) - (double)yAxisWidth;

                // Same linear mapping as the line data, with a zero range keeping multiplier 1.
                if (maxX - minX != 0)
                    multiplierX = (plotSizeX - 1 - offsetX - yAxisWidth) / (maxX - minX);
                if (axisYRangeMax - axisYRangeMin != 0)
                    multiplierY = (graphSegmentHeight - 1f) / (axisYRangeMax - axisYRangeMin);

                // Segments are prepared for either bank, but their bounds replace the plot-wide
                // mapping only for the primary bank.
                bool bSegmentsPrepared = m_axisX.PrepareSegments(dataBank);
                if (dataBank == 0 && m_axisX.m_segments != null && 0 < m_axisX.m_segments.Count && m_axisX.m_currentSegment != null && m_axisX.m_segmentMapping != null)
                {
                    minX2 = m_axisX.m_currentSegment.Bounds.Left;
                    maxX2 = m_axisX.m_currentSegment.Bounds.Right;
                    multiplierX = m_axisX.m_segmentMapping.Transform.Multiplier;
                    rngX2 = m_axisX.m_currentSegment.Bounds.Width;
                    minX = m_axisX.m_currentSegment.Minimum;
                    maxX = m_axisX.m_currentSegment.Maximum;
                }

                bool bReversedX = m_axisX.m_bReversed;
                bool bReversedY = m_axisY.m_bReversed;
                // Colors are gathered only when the coloring target is not its default value.
                bool bUseColors = m_eColoringSource != default(PointColoringTarget);
                #endregion

                #region --- Resolve points to calculate ---
                int pointsToCalculate = 0;
                int firstIndex = 0;

                // With the limit on, all ring points are recomputed and the cached symbol data is
                // disposed.
                if (m_bPointCountLimitEnabled)
                {
                    pointsToCalculate = m_nSeriesPointCountToDraw;
                    firstIndex = m_iIndexOfFirstPointInArray;

                    if (dataBank == 0)
                        ExtensionsClass.DisposeItems<DrawDataCache>(m_pointCaches);
                    else
                        DrawData.Dispose((object)m_pointCachesSecondary);

                    // The range statistics are reset here only when the line is hidden. Otherwise
                    // they are left as they are.
                    if (!m_bLineVisible)
                    {
                        m_stat.XMax = double.MinValue;
                        m_stat.XMin = double.MaxValue;
                        m_stat.VisibleYMin = double.MaxValue;
                        m_stat.VisibleYMax = double.MinValue;
                    }
                }
                else if (dataBank == 0)
                {
                    // Without the limit, conversion starts at the symbol counter of the requested
                    // bank.
                    pointsToCalculate = m_nSeriesPointCountToDraw - m_iSymbolDrawnPointCount;
                    firstIndex = m_iSymbolDrawnPointCount;
                }
                else
                {
                    pointsToCalculate = m_nSeriesPointCountToDraw - m_iSymbolDrawnPointCountSecondary;
                    firstIndex = m_iSymbolDrawnPointCountSecondary;
                }

                //nothing to draw
                if (pointsToCalculate < 1)
                    return null;
                #endregion

                #region --- Allocate memory for output ---
                PointFloat[] final_coordinates = null;

                try
                {
                    final_coordinates = new PointFloat[pointsToCalculate];
                    pointColors = new int[pointsToCalculate];
                }
                catch (System.OutOfMemoryException)
                {
                    //do garbage collection
                    GC.Collect();
                    try
                    {
                        final_coordinates = new PointFloat[pointsToCalculate];
                        pointColors = new int[pointsToCalculate];
                    }
                    catch (System.OutOfMemoryException oome)
                    {
                        if (ExtensionsClass.IsAvailable(m_chart, false))
                            m_chart.ReportRecoverableError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Arction.WinForms.Charting.TextStrings.ComputeDrawData, oome.StackTrace, false, oome);
                        return null;
                    }
                }
                #endregion

                bool bDrawnAsLogY = m_axisY.m_scaleType == ScaleType.Logarithmic;
                bool bDrawnAsLogX = m_axisX.m_scaleType == ScaleType.Logarithmic;
                // The linear-scale ends are computed even for linear axes, but only the log
                // branches use them.
                double logScaleMinX = m_axisX.ScaleToLinScaleValue(minX);
                double logScaleMaxX = m_axisX.ScaleToLinScaleValue(maxX);
                float fMinX2 = (float)minX2;
                float fMaxX2 = (float)maxX2;
                double axisYFlip = graphSegmentHeight - 1.0;

                #region --- Transform points into screen space ---
                // Without zero-level points every point becomes one symbol, so the work runs in
                // parallel.
                if (!UsesZeroLevelPoints())
                {
                    // Each iteration writes only its own slot i of the coordinate and color
                    // arrays, so the outputs do not overlap.
                    Parallel.For(0, pointsToCalculate, ParallelSettings.Options, i =>
                    {
                        // Time-order index into the ring, as in the line pass.
                        int arrayIndex = (i + firstIndex) % m_nSeriesPointCountToDraw;
                        double valueX;
                        double valueY;

                        if (m_pointsType == PointsType.Points)
                        {
                            valueX = m_aPoints[arrayIndex].X;
                            valueY = m_aPoints[arrayIndex].Y;
                            if (bUseColors)
                                pointColors[i] = ((IColorPointInt)m_aPoints[arrayIndex]).ColorInt;
                        }
                        else
                        {
                            valueX = m_aPointsWithErrors[arrayIndex].X;
                            valueY = m_aPointsWithErrors[arrayIndex].Y;
                            if (bUseColors)
                                pointColors[i] = ((IColorPointInt)m_aPointsWithErrors[arrayIndex]).ColorInt;
                        }

                        float pX;
                        if (bDrawnAsLogX)
                        {
                            if (bReversedX)
                                pX = (float)(fMaxX2 - (m_axisX.ScaleToLinScaleValue(valueX) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                            else
                                pX = (float)(fMinX2 + (m_axisX.ScaleToLinScaleValue(valueX) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                        }
                        else if (bReversedX)
                        {
                            pX = fMaxX2 - (float)((valueX - minX) * multiplierX);
                        }
                        else
                        {
                            pX = fMinX2 + (float)((valueX - minX) * multiplierX);
                        }

                        float pY;
                        if (bDrawnAsLogY)
                        {
                            if (bReversedY)
                                pY = graphSegmentTop + (float)((m_axisY.ScaleToLinScaleValue(valueY) - m_axisY.m_dLogMinimum) * axisYFlip / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                            else
                                pY = graphSegmentTop + graphSegmentHeight - 1f - (float)((m_axisY.ScaleToLinScaleValue(valueY) - m_axisY.m_dLogMinimum) * axisYFlip / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        }
                        else if (bReversedY)
                        {
                            pY = graphSegmentTop - (float)((valueY - axisYRangeMin) * -multiplierY);
                        }
                        else
                        {
                            pY = graphSegmentTop + graphSegmentHeight - 1f - (float)((valueY - axisYRangeMin) * multiplierY);
                        }

                        final_coordinates[i].X = pX;
                        final_coordinates[i].Y = pY;

                        if (valueX < m_stat.XMin)
                            m_stat.XMin = valueX;
                        if (valueX > m_stat.XMax)
                            m_stat.XMax = valueX;
                        if (valueY < m_stat.VisibleYMin)
                            m_stat.VisibleYMin = valueY;
                        if (valueY > m_stat.VisibleYMax)
                            m_stat.VisibleYMax = valueY;
                    });
                }
                else
                {
                    // In zero-level mode the loop is sequential, because data-break points are
                    // dropped and k compacts the output.
                    int k = 0;
                    for (int i = 0; i < pointsToCalculate; i++)
                    {
                        int arrayIndex = (i + firstIndex) % m_nSeriesPointCountToDraw;
                        double valueX;
                        double valueY;

                        if (m_pointsType == PointsType.Points)
                        {
                            valueX = m_aPoints[arrayIndex].X;
                            valueY = m_aPoints[arrayIndex].Y;
                            // The color is written to slot k before the break test. If the point
                            // is then skipped, the next kept point overwrites that slot because k
                            // is not advanced.
                            if (bUseColors)
                                pointColors[k] = ((IColorPointInt)m_aPoints[arrayIndex]).ColorInt;
                        }
                        else
                        {
                            valueX = m_aPointsWithErrors[arrayIndex].X;
                            valueY = m_aPointsWithErrors[arrayIndex].Y;
                            if (bUseColors)
                                pointColors[k] = ((IColorPointInt)m_aPointsWithErrors[arrayIndex]).ColorInt;
                        }

                        //skip data break points
                        if (m_dataBreaking.m_bUseNaN)
                        {
                            if (ChartTools.DoubleIsNaN(valueX) || ChartTools.DoubleIsNaN(valueY))
                                continue;
                        }
                        else if (valueX == m_dataBreaking.m_dValue || valueY == m_dataBreaking.m_dValue)
                        {
                            continue;
                        }

                        float fX;
                        if (bDrawnAsLogX)
                        {
                            if (bReversedX)
                                fX = (float)(fMaxX2 - (m_axisX.ScaleToLinScaleValue(valueX) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                            else
                                fX = (float)(fMinX2 + (m_axisX.ScaleToLinScaleValue(valueX) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                        }
                        else if (bReversedX)
                        {
                            fX = fMaxX2 - (float)((valueX - minX) * multiplierX);
                        }
                        else
                        {
                            fX = fMinX2 + (float)((valueX - minX) * multiplierX);
                        }

                        float fY;
                        if (bDrawnAsLogY)
                        {
                            if (bReversedY)
                                fY = graphSegmentTop + (float)((m_axisY.ScaleToLinScaleValue(valueY) - m_axisY.m_dLogMinimum) * axisYFlip / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                            else
                                fY = graphSegmentTop + graphSegmentHeight - 1f - (float)((m_axisY.ScaleToLinScaleValue(valueY) - m_axisY.m_dLogMinimum) * axisYFlip / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        }
                        else if (bReversedY)
                        {
                            fY = graphSegmentTop - (float)((valueY - axisYRangeMin) * -multiplierY);
                        }
                        else
                        {
                            fY = graphSegmentTop + graphSegmentHeight - 1f - (float)((valueY - axisYRangeMin) * multiplierY);
                        }

                        // k advances only for kept points, so the coordinates stay contiguous.
                        final_coordinates[k].X = fX;
                        final_coordinates[k].Y = fY;
                        k++;

                        if (valueX < m_stat.XMin)
                            m_stat.XMin = valueX;
                        if (valueX > m_stat.XMax)
                            m_stat.XMax = valueX;
                        if (valueY < m_stat.VisibleYMin)
                            m_stat.VisibleYMin = valueY;
                        if (valueY > m_stat.VisibleYMax)
                            m_stat.VisibleYMax = valueY;
                    }

                    //crop final arrays if necessary
                    if (final_coordinates.Length != k)
                    {
                        // The arrays shrink to the kept count when break points were dropped,
                        // keeping colors aligned with coordinates.
                        Array.Resize<PointFloat>(ref final_coordinates, k);
                        Array.Resize<int>(ref pointColors, k);
                    }
                }
                #endregion

                #region --- Update statistical data ---
                // Same statistics rules as the line pass: valid whenever points exist, and the
                // visible count is added to.
                if (m_nSeriesPointCountToDraw > 0)
                    m_stat.StatDataValid = true;
                else
                    m_stat.StatDataValid = false;

                m_stat.VisiblePointCount += pointsToCalculate;
                m_stat.PointCount = m_nSeriesPointCountToDraw;

                // When segments could not be prepared, the bank's symbol counter goes back to 0 so
                // the next pass converts all points.
                if (!bSegmentsPrepared)
                {
                    if (dataBank == 0)
                        m_iSymbolDrawnPointCount = 0;
                    else
                        m_iSymbolDrawnPointCountSecondary = 0;
                }
                #endregion

                // Colors are published together with the coordinates. They are empty only on early
                // returns.
                colors = pointColors;
                return final_coordinates;
            }
        }

        /// <summary>
        /// Calculates error bar draw data. X and Y hold the point coordinates, error values hold the error bar lengths in screen space.
        /// </summary>
        internal virtual SeriesErrorPoint[] CalculateErrorBarsDrawData(double minX, double maxX, int plotSizeX, int offsetX, int yAxisWidth, int dataBank, double auxValue, int auxIndex)
        {
            #region --- Check validity ---
            // Missing axes or chart, or an empty series, return null.
            if (m_axisY == null || m_axisX == null || m_chart == null)
                return null;

            if (m_nSeriesPointCountToDraw == 0)
                return null;
            #endregion

            #region --- Calculate input parameters ---
            float graphSegmentTop;
            float graphSegmentHeight;
            m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);

            double multiplierX = 1.0;
            double multiplierY = 1.0;
            double axisYRangeMin = m_axisY.m_dMinimum;
            double axisYRangeMax = m_axisY.m_dMaximum;
            // Same plot-wide linear mapping as the other draw passes, with the segment override
            // for the primary bank.
            double maxX2 = plotSizeX - yAxisWidth;
            double minX2 = offsetX;
            double rngX2 = plotSizeX - minX2 - yAxisWidth;

            if (maxX - minX != 0)
                multiplierX = (plotSizeX - 1 - offsetX - yAxisWidth) / (maxX - minX);
            if (axisYRangeMax - axisYRangeMin != 0)
                multiplierY = (graphSegmentHeight - 1f) / (axisYRangeMax - axisYRangeMin);

            // Segments are prepared for the requested bank before their bounds are checked.
            m_axisX.PrepareSegments(dataBank);
            if (dataBank == 0 && m_axisX.m_segments != null && 0 < m_axisX.m_segments.Count && m_axisX.m_currentSegment != null && m_axisX.m_segmentMapping != null)
            {
                minX2 = m_axisX.m_currentSegment.Bounds.Left;
                maxX2 = m_axisX.m_currentSegment.Bounds.Right;
                multiplierX = m_axisX.m_segmentMapping.Transform.Multiplier;
                rngX2 = m_axisX.m_currentSegment.Bounds.Width;
                minX = m_axisX.m_currentSegment.Minimum;
                maxX = m_axisX.m_currentSegment.Maximum;
            }

            bool bReversedX = m_axisX.m_bReversed;
            bool bReversedY = m_axisY.m_bReversed;
            #endregion

            #region --- Resolve points to calculate ---
            int pointsToCalculate = 0;
            int firstIndex = 0;

            // With the limit on, all ring points are recomputed, and the line and symbol draw data
            // of that bank is disposed.
            if (m_bPointCountLimitEnabled)
            {
                pointsToCalculate = m_nSeriesPointCountToDraw;
                firstIndex = m_iIndexOfFirstPointInArray;

                if (dataBank == 0)
                {
                    ExtensionsClass.DisposeItems<DrawData>(m_lineDrawData);
                    ExtensionsClass.DisposeItems<DrawData>(m_pointDrawData);
                }
                else
                {
                    ExtensionsClass.DisposeItems<DrawData>(m_lineDrawDataSecondary);
                    ExtensionsClass.DisposeItems<DrawData>(m_pointDrawDataSecondary);
                }

                if (!m_bLineVisible)
                {
                    m_stat.XMax = double.MinValue;
                    m_stat.XMin = double.MaxValue;
                    m_stat.VisibleYMin = double.MaxValue;
                    m_stat.VisibleYMax = double.MinValue;
                }
            }
            else if (dataBank == 0)
            {
                // Without the limit, only points after the bank's error-bar counter are converted.
                // When nothing new was added, an empty array is returned.
                pointsToCalculate = m_nSeriesPointCountToDraw - m_iErrorBarDrawnPointCount;
                firstIndex = m_iErrorBarDrawnPointCount;
            }
            else
            {
                pointsToCalculate = m_nSeriesPointCountToDraw - m_iErrorBarDrawnPointCountSecondary;
                firstIndex = m_iErrorBarDrawnPointCountSecondary;
            }
            #endregion

            #region --- Allocate memory for output point array ---
            SeriesErrorPoint[] finalArray = null;

            try
            {
                // Allocation uses the usual collect-and-retry fallback, returning null if both
                // tries fail.
                finalArray = new SeriesErrorPoint[pointsToCalculate];
            }
            catch (System.OutOfMemoryException)
            {
                //do garbage collection
                GC.Collect();
                try
                {
                    finalArray = new SeriesErrorPoint[pointsToCalculate];
                }
                catch (System.OutOfMemoryException oome)
                {
                    if (ExtensionsClass.IsAvailable(m_chart, false))
                        m_chart.ReportRecoverableError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Arction.WinForms.Charting.TextStrings.ComputeDrawData, oome.StackTrace, false, oome);
                    return null;
                }
            }
            #endregion

            #region --- Transform points and errors into screen space ---
            int arrayIndex = 0;
            int k = 0;
            double valueX = 0;
            double valueY = 0;
            bool bDrawnAsLogY = m_axisY.m_scaleType == ScaleType.Logarithmic;
            bool bDrawnAsLogX = m_axisX.m_scaleType == ScaleType.Logarithmic;
            double logScaleMinX = m_axisX.ScaleToLinScaleValue(minX);
            double logScaleMaxX = m_axisX.ScaleToLinScaleValue(maxX);
            double axisYFlip = graphSegmentHeight - 1.0;
            float fX;
            float fY;

            // Reads the error-point array in ring time order, whatever the current points type.
            for (int i = 0; i < pointsToCalculate; i++)
            {
                arrayIndex = (i + firstIndex) % m_nSeriesPointCountToDraw;
                // The result reuses the error-point structure. X and Y become pixel positions and
                // the four error fields become pixel lengths.
                SeriesErrorPoint source = m_aPointsWithErrors[arrayIndex];

                valueX = source.X;
                // On a log X axis, the error lengths are the pixel differences between the mapped
                // centre and the mapped value minus or plus the error, so they follow the
                // non-uniform scale.
                if (bDrawnAsLogX)
                {
                    if (bReversedX)
                    {
                        fX = (float)(maxX2 - (m_axisX.ScaleToLinScaleValue(valueX) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                        finalArray[k].ErrorXMinus = fX - (float)(maxX2 - (m_axisX.ScaleToLinScaleValue(valueX - source.ErrorXMinus) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                        finalArray[k].ErrorXPlus = (float)(maxX2 - (m_axisX.ScaleToLinScaleValue(valueX + source.ErrorXPlus) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX)) - fX;
                    }
                    else
                    {
                        fX = (float)(minX2 + (m_axisX.ScaleToLinScaleValue(valueX) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                        finalArray[k].ErrorXMinus = fX - (float)(minX2 + (m_axisX.ScaleToLinScaleValue(valueX - source.ErrorXMinus) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX));
                        finalArray[k].ErrorXPlus = (float)(minX2 + (m_axisX.ScaleToLinScaleValue(valueX + source.ErrorXPlus) - logScaleMinX) * (rngX2 - 1) / (logScaleMaxX - logScaleMinX)) - fX;
                    }
                }
                else if (bReversedX)
                {
                    // On a reversed linear X axis the error lengths are the values times the
                    // negated multiplier, so they come out negative.
                    fX = (float)(maxX2 - (valueX - minX) * multiplierX);
                    finalArray[k].ErrorXMinus = (float)(source.ErrorXMinus * -multiplierX);
                    finalArray[k].ErrorXPlus = (float)(source.ErrorXPlus * -multiplierX);
                }
                else
                {
                    // On a linear X axis each error is the value times the multiplier. Example:
                    // multiplier 7.49 and ErrorXPlus 2 give about 15 pixels.
                    fX = (float)(minX2 + (valueX - minX) * multiplierX);
                    finalArray[k].ErrorXMinus = (float)(source.ErrorXMinus * multiplierX);
                    finalArray[k].ErrorXPlus = (float)(source.ErrorXPlus * multiplierX);
                }

                valueY = source.Y;
                // On a log Y axis the lengths come from mapping value - ErrorYMinus and value +
                // ErrorYPlus and subtracting the centre's pixel Y.
                if (bDrawnAsLogY)
                {
                    double logMinY = m_axisY.m_dLogMinimum;
                    double logRangeY = m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum;
                    if (bReversedY)
                    {
                        fY = graphSegmentTop + (float)((m_axisY.ScaleToLinScaleValue(valueY) - logMinY) * axisYFlip / logRangeY);
                        finalArray[k].ErrorYMinus = graphSegmentTop + (float)((m_axisY.ScaleToLinScaleValue(valueY - source.ErrorYMinus) - logMinY) * axisYFlip / logRangeY) - fY;
                        finalArray[k].ErrorYPlus = fY - (graphSegmentTop + (float)((m_axisY.ScaleToLinScaleValue(valueY + source.ErrorYPlus) - logMinY) * axisYFlip / logRangeY));
                    }
                    else
                    {
                        fY = graphSegmentTop + graphSegmentHeight - 1f - (float)((m_axisY.ScaleToLinScaleValue(valueY) - logMinY) * axisYFlip / logRangeY);
                        finalArray[k].ErrorYMinus = graphSegmentTop + graphSegmentHeight - 1f - (float)((m_axisY.ScaleToLinScaleValue(valueY - source.ErrorYMinus) - logMinY) * axisYFlip / logRangeY) - fY;
                        finalArray[k].ErrorYPlus = fY - (graphSegmentTop + graphSegmentHeight - 1f - (float)((m_axisY.ScaleToLinScaleValue(valueY + source.ErrorYPlus) - logMinY) * axisYFlip / logRangeY));
                    }
                }
                else if (bReversedY)
                {
                    // On a reversed linear Y axis the errors are the values times the negated Y
                    // multiplier.
                    fY = graphSegmentTop - (float)((valueY - axisYRangeMin) * -multiplierY);
                    finalArray[k].ErrorYMinus = source.ErrorYMinus * -multiplierY;
                    finalArray[k].ErrorYPlus = source.ErrorYPlus * -multiplierY;
                }
                else
                {
                    // On a linear Y axis the errors are the values times the Y multiplier.
                    // Example: multiplier 4 and ErrorYPlus 2.5 give 10 pixels.
                    fY = graphSegmentTop + graphSegmentHeight - 1f - (float)((valueY - axisYRangeMin) * multiplierY);
                    finalArray[k].ErrorYMinus = source.ErrorYMinus * multiplierY;
                    finalArray[k].ErrorYPlus = source.ErrorYPlus * multiplierY;
                }

                finalArray[k].X = fX;
                finalArray[k].Y = fY;
                k++;

                if (valueX < m_stat.XMin)
                    m_stat.XMin = valueX;
                if (valueX > m_stat.XMax)
                    m_stat.XMax = valueX;
                if (valueY < m_stat.VisibleYMin)
                    m_stat.VisibleYMin = valueY;
                if (valueY > m_stat.VisibleYMax)
                    m_stat.VisibleYMax = valueY;
            }
            #endregion

            #region --- Update statistical data ---
            if (m_nSeriesPointCountToDraw > 0)
                m_stat.StatDataValid = true;
            else
                m_stat.StatDataValid = false;

            m_stat.VisiblePointCount += pointsToCalculate;
            m_stat.PointCount = m_nSeriesPointCountToDraw;

            // The bank's counter moves to the full count, so the next unlimited pass converts only
            // points added after this one.
            if (dataBank == 0)
                m_iErrorBarDrawnPointCount = m_nSeriesPointCountToDraw;
            else
                m_iErrorBarDrawnPointCountSecondary = m_nSeriesPointCountToDraw;
            #endregion

            // One entry for each converted point, in time order.
            return finalArray;
        }

        /// <summary>
        /// Gets point from point array.
        /// </summary>
        /// <param name="cachedPointIndex">Index in point array.</param>
        /// <returns></returns>
        internal override PointDouble2D GetPointFromCache(int cachedPointIndex)
        {
            // The index is a storage index into the active array. A null array or an index out of
            // range falls back to the base implementation.
            if (m_pointsType == PointsType.Points)
            {
                if (m_aPoints != null && cachedPointIndex >= 0 && cachedPointIndex < m_aPoints.Length)
                {
                    return new PointDouble2D(m_aPoints[cachedPointIndex].X, m_aPoints[cachedPointIndex].Y, m_aPoints[cachedPointIndex].Tag);
                }
            }
            else
            {
                if (m_aPointsWithErrors != null && cachedPointIndex >= 0 && cachedPointIndex < m_aPointsWithErrors.Length)
                {
                    return new PointDouble2D(m_aPointsWithErrors[cachedPointIndex].X, m_aPointsWithErrors[cachedPointIndex].Y, m_aPointsWithErrors[cachedPointIndex].Tag);
                }
            }

            // Reached only when the active array cannot supply the point.
            return base.GetPointFromCache(cachedPointIndex);
        }

        /// <summary>
        /// Rebuilds the pen from the current line style. m_linePen is not serialized and holds
        /// nothing until this runs.
        /// </summary>
        internal void UpdateLinePen()
        {
            m_linePen = ChartTools.CreatePen(m_lineStyle);
        }

        /// <summary>
        /// Releases all converted draw data and clears every processed-point counter, so the next
        /// draw pass recomputes from the first point.
        /// </summary>
        internal override void FreeDrawData(bool bDisposeAll = false)
        {
            // All six per-kind counters and the two general ones return to 0 together. Leaving one
            // behind would make its pass skip points.
            m_iLineDrawnPointCount = 0;
            m_iLineDrawnPointCountSecondary = 0;
            m_iErrorBarDrawnPointCount = 0;
            m_iErrorBarDrawnPointCountSecondary = 0;
            m_iSymbolDrawnPointCount = 0;
            m_iSymbolDrawnPointCountSecondary = 0;
            m_iDrawnPointCount = 0;
            m_iDrawnPointCountSecondary = 0;

            // The four line and point lists are handed to DrawData.Dispose before the base class
            // frees its own data.
            DrawData.Dispose((object)m_lineDrawData);
            DrawData.Dispose((object)m_lineDrawDataSecondary);
            DrawData.Dispose((object)m_pointDrawData);
            DrawData.Dispose((object)m_pointDrawDataSecondary);

            base.FreeDrawData(bDisposeAll);
        }
        #endregion

        #region Crosshair Support
        /// <summary>
        /// Computes the crosshair's pixel Y at xCoord from a result of SolveYCoordsAtXCoord, either
        /// by snapping to the nearest point or by interpolating on the adjacent segment.
        /// </summary>
        internal override int ComputeDragDotCoordInternal(ref float xCoord, bool noLookup, LineSeriesCoordinateSolveResult res, DigitalLineSeriesCoordinateSolveResult resD, bool bSearchFxyMinMax, double currentMinX, double currentMaxX, AxisSegment selSegment = null)
        {
            // When a segment is selected, its value range replaces the supplied X range.
            if (selSegment != null)
            {
                currentMinX = selSegment.Minimum;
                currentMaxX = selSegment.Maximum;
            }

            // The point count bounds the look-ahead to the segment after the nearest point.
            int cachedPointCount = GetCachedPointCount();
            int yCoord = 0;

            if (bSearchFxyMinMax)
            {
                float dx1 = res.NearestX;
                float dx2 = res.NearestX;
                float deriv;
                float diffX;
                float oy1;
                float oy2;
                PointDouble2D pointA;
                PointDouble2D pointB;
                int snapDistance = 1;

                // Within 1 pixel of the nearest point X, the crosshair snaps to it and uses the
                // middle of the result's top and bottom Y.
                if (MathRoutines.RoundToInt(xCoord) - snapDistance <= res.NearestX
                    && MathRoutines.RoundToInt(xCoord) + snapDistance >= res.NearestX)
                {
                    //snap to the nearest point
                    xCoord = res.NearestX;
                    yCoord = MathRoutines.RoundToInt((res.CoordTop + res.CoordBottom) / 2f);
                }
                else if ((res.NearestX < xCoord && m_axisX.m_bReversed) || (xCoord < res.NearestX && !m_axisX.m_bReversed))
                {
                    // The cursor lies before the nearest point in drawing direction, taking
                    // reversal into account. With no earlier point, it snaps to the nearest one.
                    if (res.MinIndex - 1 < 0)
                    {
                        xCoord = res.NearestX;
                        yCoord = MathRoutines.RoundToInt((res.CoordTop + res.CoordBottom) / 2f);
                    }
                    else
                    {
                        //interpolate on the segment before the nearest point
                        pointA = GetPointFromCache(res.MinIndex - 1);
                        pointB = GetPointFromCache(res.MinIndex);

                        // The segment ending at MinIndex gives the slope value deriv, the X step,
                        // the end X coordinates and the end Y values used for interpolation.
                        ProcessFillStyles(pointA, pointB, m_bContinuousOverScaleBreak, out deriv, out diffX, out dx1, out dx2, out oy1, out oy2, selSegment);

                        // When deriv lies strictly between -1 and 1, the midpoint of the two end
                        // Ys is used instead of the line formula.
                        if (-1f < deriv && deriv < 1f)
                        {
                            yCoord = (int)((oy1 + oy2) / 2f);
                        }
                        else
                        {
                            yCoord = (int)(oy1 + (xCoord - dx1) / deriv * diffX);

                            // When oy1 lies outside the int range, Y is computed from the other
                            // end instead.
                            if (oy1 < int.MinValue || int.MaxValue < oy1)
                                yCoord = (int)(oy2 - (dx2 - xCoord) / deriv * diffX);
                        }
                    }
                }
                else
                {
                    // lastPointIndex is the last point of the result, which for a vertical run is
                    // its final point.
                    int lastPointIndex = res.MinIndex + res.PointCount - 1;

                    // If another point follows, Y is interpolated on the segment after the result.
                    if (lastPointIndex < cachedPointCount - 1)
                    {
                        //interpolate on the segment after the nearest point
                        pointA = GetPointFromCache(lastPointIndex);
                        pointB = GetPointFromCache(lastPointIndex + 1);

                        ProcessFillStyles(pointA, pointB, m_bContinuousOverScaleBreak, out deriv, out diffX, out dx1, out dx2, out oy1, out oy2, selSegment);

                        if (-1f < deriv && deriv < 1f)
                        {
                            yCoord = (int)(oy2 + (dx2 - xCoord) / deriv * diffX);
                        }
                        else
                        {
                            yCoord = (int)(oy1 + (xCoord - dx1) / deriv * diffX);
                        }
                    }
                    else
                    {
                        //last point
                        xCoord = res.NearestX;
                        // At the last point there is nothing to interpolate, so the crosshair
                        // snaps to it and uses its mapped Y.
                        PointDouble2D lastPoint = GetPointFromCache(res.MinIndex + res.PointCount - 1);
                        yCoord = (int)m_axisY.ValueToCoordFloat(lastPoint.Y);
                    }
                }
            }
            else
            {
                // Without the min/max search, Y is the middle of the result's top and bottom
                // pixel.
                yCoord = MathRoutines.RoundToInt((res.CoordTop + res.CoordBottom) / 2f);
            }

            return yCoord;
        }

        /// <summary>
        /// Brute-force nearest point in pixel space. Every counted point is mapped and the first
        /// one at the smallest distance wins. When nothing qualifies, both results are NaN.
        /// </summary>
        internal override PointDouble2D GetNearestDataPoint(int xCoordinate, int yCoordinate, out PointFloat pointCoord)
        {
            PointFloat point = new PointFloat((float)xCoordinate, (float)yCoordinate);

            //distance
            float locMin = float.MaxValue;

            //result
            PointFloat coordMin = new PointFloat(float.NaN, float.NaN);
            PointDouble2D valMin = new PointDouble2D(double.NaN, double.NaN);

            PointFloat locTemp = default(PointFloat);

            double minY = m_axisY.m_dMinimum;
            double maxY = m_axisY.m_dMaximum;
            bool bReversedX = m_axisX.m_bReversed;

            for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
            {
                PointDouble2D lhs = GetPointFromCache(i);
                // When Y is limited to the stack segment, points outside the Y axis range are
                // ignored.
                if (m_bLimitYToStackSegment && (lhs.Y < minY || maxY < lhs.Y))
                    continue;

                // Adding 0.5 centres the point on its pixel, and a reversed axis shifts one pixel
                // left. Points whose X maps to NaN are skipped.
                locTemp.X = bReversedX ? (m_axisX.ValueToCoordInSegment(lhs.X, false, null) + 0.5f - 1f) : (m_axisX.ValueToCoordInSegment(lhs.X, false, null) + 0.5f);
                if (float.IsNaN(locTemp.X))
                    continue;

                // Y is rounded to a whole pixel with the same +0.5 and floor.
                locTemp.Y = (float)Math.Floor((double)(m_axisY.ValueToCoordFloat(lhs.Y) + 0.5f));

                float dist = MathRoutines.PointFloatDiff(locTemp, point);

                if (dist < locMin)
                {
                    locMin = dist;
                    coordMin = locTemp;
                    valMin = lhs;
                }
            }

            pointCoord = coordMin;
            return valMin;
        }

        /// <summary>
        /// Data-cursor lookup. Depending on settings it returns the nearest stored point or the
        /// nearest position on the drawn line within the X axis segment under the cursor.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat coord, DataCursor.DataCursor cursor, out PointFloat nearestCoord, out float distance)
        {
            distance = float.MaxValue;

            // Tracking off, a hidden series or an empty series return NaN for both value and
            // coordinate.
            if (!m_bEnableCursorTracking || !m_bVisible || m_nSeriesPointCountToDraw < 1)
            {
                nearestCoord = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            // In snap mode, or when the line is hidden and only symbols show, the nearest stored
            // point is used.
            if (cursor.m_bSnapToNearestDataPoint || !m_bLineVisible)
            {
                return GetNearestDataPoint((int)coord.X, (int)coord.Y, out nearestCoord);
            }

            // The pixel position is mapped to its X axis segment. Without a segment there is no
            // line to measure against.
            int segmentIndex = m_axisX.GetSegmentIndex(coord.X);
            AxisSegment segment = m_axisX.GetSegmentAt((int)coord.X, (int)coord.Y, segmentIndex, false);
            if (segment == null)
            {
                nearestCoord = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            // The walk begins at point 0, and each later point is compared with the one before it
            // as a segment.
            PointDouble2D firstPoint = GetPointFromCache(0);
            double prevX = firstPoint.X;
            double prevY = firstPoint.Y;

            float minDistance = float.MaxValue;
            PointFloat bestCoord = new PointFloat(float.NaN, float.NaN);
            PointDouble2D bestValue = new PointDouble2D(double.NaN, double.NaN);

            double minY = m_axisY.m_dMinimum;
            double maxY = m_axisY.m_dMaximum;
            // Break settings are read once. bBreakByNaN chooses between NaN breaks and a fixed
            // break value.
            bool bBreakingEnabled = m_dataBreaking != null && m_dataBreaking.m_bEnabled;
            bool bBreakByNaN = bBreakingEnabled && m_dataBreaking.m_bUseNaN;
            double breakValue = bBreakingEnabled ? m_dataBreaking.m_dValue : 0;

            //checks a single point, used next to data breaks
            void CheckSinglePoint(double valueX, double valueY)
            {
                // Used next to a break, where a point has no segment on that side and is measured
                // as an isolated point.
                float pointX = m_axisX.ValueToCoordInSegment(valueX, false, segment);
                float pointY = m_axisY.ValueToCoordFloat(valueY);
                PointFloat pointCoord = new PointFloat(pointX, pointY);
                float dist = MathRoutines.PointFloatDiff(coord, pointCoord);
                if (dist < minDistance)
                {
                    minDistance = dist;
                    bestCoord = pointCoord;
                    bestValue.X = valueX;
                    bestValue.Y = valueY;
                }
            }

            // Each step measures the segment from the previous point to the current one.
            for (int i = 1; i < m_nSeriesPointCountToDraw; i++)
            {
                PointDouble2D point = GetPointFromCache(i);
                double x = point.X;
                double y = point.Y;

                //skip segments entirely outside of the stack segment
                if (m_bLimitYToStackSegment)
                {
                    // A segment whose two ends lie both below or both above the Y range is skipped
                    // entirely.
                    if ((prevY < minY && y < minY) || (maxY < prevY && maxY < y))
                    {
                        prevX = x;
                        prevY = y;
                        continue;
                    }
                }

                if (bBreakingEnabled)
                {
                    if (bBreakByNaN)
                    {
                        // A segment touching a NaN break is not measured as a line. Only its valid
                        // end is checked as a single point.
                        if (double.IsNaN(prevX) || double.IsNaN(prevY))
                        {
                            if (!double.IsNaN(x) && !double.IsNaN(y))
                                CheckSinglePoint(x, y);
                            prevX = x;
                            prevY = y;
                            continue;
                        }
                        if (double.IsNaN(x) || double.IsNaN(y))
                        {
                            if (!double.IsNaN(prevX) && !double.IsNaN(prevY))
                                CheckSinglePoint(prevX, prevY);
                            prevX = x;
                            prevY = y;
                            continue;
                        }
                    }
                    else
                    {
                        // With a fixed break value, an end equal to it in X or Y splits the line
                        // in the same way.
                        if (prevX == breakValue || prevY == breakValue)
                        {
                            if (x != breakValue && y != breakValue)
                                CheckSinglePoint(x, y);
                            prevX = x;
                            prevY = y;
                            continue;
                        }
                        // When the current point is the break, the previous valid point is checked
                        // alone.
                        if (x == breakValue || y == breakValue)
                        {
                            if (!double.IsNaN(prevX) && !double.IsNaN(prevY))
                                CheckSinglePoint(prevX, prevY);
                            prevX = x;
                            prevY = y;
                            continue;
                        }
                    }
                }

                // Only a strictly shorter distance records the segment's first point as nearest.
                // Otherwise minDistance is restored to the value before the call.
                float previousMin = minDistance;
                bool bOnSegment;
                SolveNearestOnSegment(coord, ref minDistance, ref bestCoord, ref bestValue, prevX, prevY, x, y, segment, m_bLimitYToStackSegment, out bOnSegment, false);
                if (minDistance < previousMin)
                {
                    m_iNearestPointIndex = i - 1;
                }
                else
                {
                    // Restores the best distance from before this segment was measured.
                    minDistance = previousMin;
                }

                prevX = x;
                prevY = y;
            }

            nearestCoord = bestCoord;
            return bestValue;
        }
        #endregion

        #region Etc..
        /// <summary>
        /// Loads points from CSV file.
        /// </summary>
        /// <param name="file">CSV file.</param>
        /// <param name="separator">CSV file value separator.</param>
        /// <returns></returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // A missing file returns false at once.
            bool ok = ChartTools.FileExists(file);

            if (!ok)
                return false;

            try
            {
                char firstPriority;
                char secondPriority;

                // The first-priority character splits fields and the second one is used for
                // decimal marks.
                ChartTools.SetDecimalSeparatorCharacters(separator, out firstPriority, out secondPriority);

                // The parser fills a list in memory, and the series is replaced only after the
                // whole file loads.
                if (m_pointsType == PointsType.Points)
                {
                    List<SeriesPoint> ptlist = new List<SeriesPoint>();

                    ChartTools.LineParser del = new ChartTools.LineParser(line =>
                    {
                        string[] vals = line.Split(firstPriority);

                        // A line must split into 2 fields, as SaveToCSV writes, or 4; X and Y
                        // are taken. Other field counts make the parser return false for that line.
                        if (vals.Length != 2 && vals.Length != 4)
                            return false;

                        SeriesPoint pt = new SeriesPoint();

                        //set values
                        pt.X = ParseValue(vals[0]);
                        pt.Y = ParseValue(vals[1]);

                        ptlist.Add(pt);

                        return true;
                    });

                    if (ChartTools.LoadFile(file, separator, del).Item1)
                    {
                        // Assigning through the property applies limit trimming, resets caches and
                        // invalidates the chart.
                        Points = ptlist.ToArray();
                    }
                    else
                        ok = false;
                }
                else
                {
                    List<SeriesErrorPoint> ptlist = new List<SeriesErrorPoint>();

                    ChartTools.LineParser del = new ChartTools.LineParser(line =>
                    {
                        string[] vals = line.Split(firstPriority);

                        // An error-point line must split into exactly 6 fields: X, Y, then the X
                        // minus/plus and Y minus/plus errors.
                        if (vals.Length != 6)
                            return false;

                        SeriesErrorPoint pt = new SeriesErrorPoint();

                        //set values
                        pt.X = ParseValue(vals[0]);
                        pt.Y = ParseValue(vals[1]);
                        pt.ErrorXMinus = ParseValue(vals[2]);
                        pt.ErrorXPlus = ParseValue(vals[3]);
                        pt.ErrorYMinus = ParseValue(vals[4]);
                        pt.ErrorYPlus = ParseValue(vals[5]);
                        ptlist.Add(pt);

                        return true;
                    });

                    if (ChartTools.LoadFile(file, separator, del).Item1)
                    {
                        // Replaced through the property, so trimming and invalidation apply as for
                        // standard points.
                        PointsWithErrors = ptlist.ToArray();
                    }
                    else
                        ok = false;
                }
            }
            catch
            {
                // Any exception while reading or parsing gives false, and the existing points stay
                // in place.
                ok = false;
            }

            return ok;
        }

        /// <summary>
        /// Saves series to CSV file.
        /// </summary>
        /// <param name="file">Target file path.</param>
        /// <param name="separator">Value separator.</param>
        /// <returns></returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // The array length, not the count, is used as the ring length for the modulo below.
            int seriesLen = (m_aPoints != null) ? m_aPoints.Length : 0;
            bool ok = false;

            ChartTools.CreateFilePath(file);

            // File.CreateText replaces any existing file. Exceptions while opening or writing are
            // not caught here.
            using (StreamWriter writer = File.CreateText(file))
            {
                if (m_aPoints != null && m_pointsType == PointsType.Points)
                {
                    SeriesPoint pt;
                    char firsts, seconds;

                    ChartTools.SetDecimalSeparatorCharacters(separator, out firsts, out seconds);

                    // One header line, then one line per point.
                    writer.WriteLine(TextStrings.CSVSeriesFreeformPointLine + firsts.ToString() + TextStrings.CSVSeriesFreeformPointLine2);

                    //write all points to text file, oldest first
                    for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                    {
                        // Points are written in time order starting at the ring start, so a
                        // wrapped ring is saved oldest-first.
                        pt = m_aPoints[(m_iIndexOfFirstPointInArray + i) % seriesLen];

                        string s = string.Format(TextStrings.CSVNumberPadding + firsts.ToString() + TextStrings.CSVSeriesFreeformPointLine3, ChartTools.GetNumberSeparatorExtended(pt.X, seconds), ChartTools.GetNumberSeparatorExtended(pt.Y, seconds));

                        writer.WriteLine(s);
                    }
                }
                else if (m_aPointsWithErrors != null && m_pointsType == PointsType.ErrorPoints)
                {
                    SeriesErrorPoint pt;
                    int errorSeriesLen = m_aPointsWithErrors.Length;
                    char firsts, seconds;

                    ChartTools.SetDecimalSeparatorCharacters(separator, out firsts, out seconds);

                    writer.WriteLine(TextStrings.CSVSeriesFreeformPointLine + firsts + TextStrings.CSVSeriesFreeformPointLine2 + firsts + TextStrings.CSVSeriesFreeformPointLine4 + firsts + TextStrings.CSVSeriesFreeformPointLine5 + firsts + TextStrings.CSVSeriesFreeformPointLine6 + firsts + TextStrings.CSVSeriesFreeformPointLine7);

                    //write all points to text file, oldest first
                    for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                    {
                        pt = m_aPointsWithErrors[(m_iIndexOfFirstPointInArray + i) % errorSeriesLen];

                        string s = string.Format(TextStrings.CSVNumberPadding + firsts.ToString() + TextStrings.CSVSeriesFreeformPointLine3 + firsts.ToString() + TextStrings.CSVNumberPadding + firsts.ToString() + TextStrings.CSVNumberPadding + firsts.ToString() + TextStrings.CSVNumberPadding + firsts.ToString() + TextStrings.CSVNumberPadding, new object[]{ ChartTools.GetNumberSeparatorExtended(pt.X, seconds), ChartTools.GetNumberSeparatorExtended(pt.Y, seconds), ChartTools.GetNumberSeparatorExtended(pt.ErrorXMinus, seconds), ChartTools.GetNumberSeparatorExtended(pt.ErrorXPlus, seconds), ChartTools.GetNumberSeparatorExtended(pt.ErrorYMinus, seconds), ChartTools.GetNumberSeparatorExtended(pt.ErrorYPlus, seconds)});

                        writer.WriteLine(s);
                    }
                }

                // true is returned once the writer block finishes, even if neither branch wrote
                // any points.
                ok = true;
            }

            return ok;
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Non-serialized lists come back null after deserialization, so they are created again
            // here. Non-serialized counters come back as 0.
            m_lineDrawData = new List<DrawData>();
            m_lineDrawDataSecondary = new List<DrawData>();
            m_pointDrawData = new List<DrawData>();
            m_pointDrawDataSecondary = new List<DrawData>();
        }

        /// <summary>
        /// Gets Y value range of the points inside given X range.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            // The sentinels stay in place when no point falls in the range, and true is still
            // returned. A caller should check yMin <= yMax. Example: range 50..60 with all X below
            // 50 gives MaxValue and MinValue.
            double valueMin = double.MaxValue;
            double valueMax = double.MinValue;
            double valueY;
            double valueX;

            if (m_pointsType == PointsType.Points)
            {
                if (m_aPoints == null)
                {
                    yMin = valueMin;
                    yMax = valueMax;
                    return false;
                }

                // Entries 0..count-1 in storage order; the order does not affect min and max.
                for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                {
                    valueX = m_aPoints[i].X;
                    if (xRangeMin <= valueX && valueX <= xRangeMax)
                    {
                        valueY = m_aPoints[i].Y;
                        // With ignoreZeros, Y values exactly equal to 0 are left out.
                        if (!ignoreZeros || valueY != 0)
                        {
                            if (valueY > valueMax)
                                valueMax = valueY;
                            if (valueY < valueMin)
                                valueMin = valueY;
                        }
                    }
                }
            }
            else if (m_pointsType == PointsType.ErrorPoints)
            {
                if (m_aPointsWithErrors == null)
                {
                    yMin = valueMin;
                    yMax = valueMax;
                    return false;
                }

                for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                {
                    valueX = m_aPointsWithErrors[i].X;
                    if (xRangeMin <= valueX && valueX <= xRangeMax)
                    {
                        valueY = m_aPointsWithErrors[i].Y;
                        if (!ignoreZeros || valueY != 0)
                        {
                            if (valueY > valueMax)
                                valueMax = valueY;
                            if (valueY < valueMin)
                                valueMin = valueY;
                        }
                    }
                }
            }

            // For a points type other than the two handled here, the sentinels are returned with
            // true.
            yMin = valueMin;
            yMax = valueMax;
            return true;
        }

        /// <summary>
        /// Gets Y value range of the points inside given X range, skipping points with the ignored Y value.
        /// </summary>
        public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
        {
            // Same as GetMinMaxFromXRange, but skips Y values equal to dIgnoreValue. A NaN ignore
            // value never matches, since NaN is unequal to everything.
            double valueMin = double.MaxValue;
            double valueMax = double.MinValue;
            double valueY;
            double valueX;

            if (m_pointsType == PointsType.Points)
            {
                if (m_aPoints == null)
                {
                    yMin = valueMin;
                    yMax = valueMax;
                    return false;
                }

                for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                {
                    valueX = m_aPoints[i].X;
                    if (xRangeMin <= valueX && valueX <= xRangeMax)
                    {
                        valueY = m_aPoints[i].Y;
                        // The comparison is exact equality on doubles.
                        if (valueY != dIgnoreValue)
                        {
                            if (valueY > valueMax)
                                valueMax = valueY;
                            if (valueY < valueMin)
                                valueMin = valueY;
                        }
                    }
                }
            }
            else if (m_pointsType == PointsType.ErrorPoints)
            {
                if (m_aPointsWithErrors == null)
                {
                    yMin = valueMin;
                    yMax = valueMax;
                    return false;
                }

                for (int i = 0; i < m_nSeriesPointCountToDraw; i++)
                {
                    valueX = m_aPointsWithErrors[i].X;
                    if (xRangeMin <= valueX && valueX <= xRangeMax)
                    {
                        valueY = m_aPointsWithErrors[i].Y;
                        if (valueY != dIgnoreValue)
                        {
                            if (valueY > valueMax)
                                valueMax = valueY;
                            if (valueY < valueMin)
                                valueMin = valueY;
                        }
                    }
                }
            }

            // Sentinels with true when no point qualified, as in GetMinMaxFromXRange.
            yMin = valueMin;
            yMax = valueMax;
            return true;
        }
        #endregion
        #endregion

        #region --- Properties ---
        [Description("Series points.")]
        public SeriesPoint[] Points
        {
            // Returns the internal array itself. With the limit on it is in ring order, and it can
            // be longer than the live count.
            get { return m_aPoints; }
            set
            {
                // Stores and trims the array under the lock, then invalidates the chart.
                PointsInternalSet(value);
                InvalidateInternal(this, this, 32u, "");
            }
        }

        [Description("Series points.")]
        [DefaultValue(Arction.WinForms.Charting.PointsType.Points)]
        public PointsType PointsType
        {
            // Selects which of the two arrays the series draws and searches.
            get { return m_pointsType; }
            set
            {
                // Setting the same type again does nothing, so the count and statistics are kept.
                if (value != m_pointsType)
                {
                    PointsTypeInternalSet(value);
                    InvalidateInternal(this, this, 32u, "");
                }
            }
        }

        [Description("Series points with error tolerance indicators.")]
        public SeriesErrorPoint[] PointsWithErrors
        {
            // Returns the internal error-point array, in ring order when the limit is on.
            get { return m_aPointsWithErrors; }
            set
            {
                PointsWithErrorsInternalSet(value);
                InvalidateInternal(this, this, 32u, "");
            }
        }

        [Description("Error bars.")]
        public ErrorBarSettings ErrorBars
        {
            // The settings object is owned by this series and disposed with it.
            get { return m_errorBarSettings; }
            set
            {
                // Assigning null results in fresh default settings.
                ErrorBarsInternalSet(value);
                InvalidateInternal(this, this, 32u, "");
            }
        }

        [Description("Limit point count by dropping oldest points.")]
        [DefaultValue(false)]
        public bool PointCountLimitEnabled
        {
            // When on, AddPoints keeps at most PointCountLimit points and drops the oldest.
            get { return m_bPointCountLimitEnabled; }
            set
            {
                // The data is reshaped before the flag changes. See
                // PointCountLimitEnabledInternalSet.
                PointCountLimitEnabledInternalSet(value);
                InvalidateInternal(this, this, 32u, "");
            }
        }

        [Description("Point count limit.")]
        [DefaultValue(100)]
        public int PointCountLimit
        {
            // Capacity of the ring when the limit is on.
            get { return m_iPointCountLimit; }
            set
            {
                // Values below 1 are raised to 1, because the ring arithmetic takes indices modulo
                // the limit and 0 would divide by zero.
                if (value < 1)
                    value = 1;

                PointCountLimitInternalSet(value);
                InvalidateInternal(this, this, 32u, "");
            }
        }

        [Description("Index of oldest point in Points array.")]
        public int OldestPointIndex
        {
            // Storage index of the oldest point. It stays 0 until a limited ring wraps.
            get { return m_iIndexOfFirstPointInArray; }
        }

        public PointColoringTarget IndividualPointColoring
        {
            get { return m_eColoringSource; }
            set
            {
                // Any non-default value makes CalculateDrawDataY gather a color for each symbol.
                m_eColoringSource = value;
                InvalidateInternal(this, this, 0u, null);
            }
        }

        [Description("Cursor tracking enabled.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get { return m_bEnableCursorTracking; }
            set
            {
                // Read by the data-cursor lookup, which returns NaN results while tracking is off.
                m_bEnableCursorTracking = value;
                InvalidateInternal(this, this, 0u, "");
            }
        }
        #endregion
    }
}
