/*
 * Holds a chart series whose data lives in one of two growable arrays, plain points or points with
 * error values, and the points type decides which one is active; most data methods branch on that
 * mode and work under the moving-window lock. Data enters through AddPoints, SetValues, the Points
 * and PointsWithErrors setters or CSV loading. Each of these updates PointCount, the statistics X
 * range and flags that tell the renderer and the regression solver that the data changed. At draw
 * time, GetRenderingData and GetErrorPointRenderingData turn points into pixel coordinates. They
 * start from an index found by SeekVisibleRangeStartPointIndex and record where they stopped, so
 * the next call continues from there. DeletePointsBeforeX and DropTrackingDataBeforeX trim old
 * data and already drawn segments, while SolveYValueAtXValue and the nearest-point methods answer
 * cursor queries.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

using Arction.WinForms.Charting.Axes;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Views.ViewXY;
using DrawData = Arction.RenderingEngine.DrawData;

namespace Arction.WinForms.Charting.SeriesXY
{
	#region public class PointLineSeries
	/// <summary>
	/// Point Line Series draws points using either the series color or individual point colors.
	/// Points are connected with an optional line.
	/// A regression fitting method can be used to define the fitting line.
	/// </summary>
	[Serializable]
	[Description("Point line series.")]
    public class PointLineSeries : ProgressiveSingleLineSeriesBase, ITrackable, ILevelTriggable, IRealtimeShiftable, IPerPointColoredSeries, IDataReader
    {
        #region Fields

        protected const int ciPointInitialSize  = 0;

        /// <summary>
        /// Chooses the fit that CalculateRegression computes: order 1 for LineFit, the configured
        /// order for PolynomialFit. Any other value leaves the stored factors untouched, and
        /// GetRegressionFactors returns null when this is None.
        /// </summary>
        internal Regression m_regressionFitting  = Regression.None;
        /// <summary>
        /// Order used by PolynomialFit. CalculateRegression resolves -1 to the point count minus
        /// one, and the RegressionPolyOrder setter clamps any lower value to -1.
        /// </summary>
        internal int m_iRegressionPolyOrder = 3;

        /// <summary>
        /// Factors from the most recent CalculateRegression call. They are not serialized, so after
        /// loading they stay unset until a new solve runs; OnDeserialized marks that solve as
        /// needed.
        /// </summary>
        [NonSerialized]
        private double[] m_regressionFactors;

        /// <summary>
        /// Selects the active storage: m_points in Points mode and m_pointsWithErrors in
        /// ErrorPoints mode. Many methods test only for Points and treat every other value as
        /// error-point mode.
        /// </summary>
        internal PointsType m_pointsType = PointsType.Points;

        /// <summary>
        /// Error bar settings owned by this series. They are disposed when the series is disposed
        /// and whenever they are replaced through CreateErrorBarSettings or the ErrorBars setter.
        /// </summary>
        internal Arction.WinForms.Charting.Views.ViewXY.ErrorBarSettings m_errorBarSettings  = null;

        /// <summary>
        /// Plain point storage. After AddPoints grows it, capacity can exceed PointCount, so only
        /// indexes below PointCount hold data; every reader here loops to PointCount, not to the
        /// array length.
        /// </summary>
        internal SeriesPoint[] m_points  = null;
        /// <summary>
        /// Error point storage, with the same rule as m_points: only the first PointCount entries
        /// are live data and the rest is spare capacity left by growth or deletion.
        /// </summary>
        internal SeriesErrorPoint[] m_pointsWithErrors  = null;

        /// <summary>
        /// Start index found by the last error-point extraction for axis index 0. It is passed back
        /// to SeekVisibleRangeStartPointIndex as a search hint, and Clear and FreeDrawData reset it
        /// to 0.
        /// </summary>
        [NonSerialized]
        internal int m_errPointCentricMinX;
        /// <summary>
        /// Start index found by the last error-point extraction for axis index 1, kept apart from
        /// the axis 0 hint so the two extraction passes do not disturb each other's search.
        /// </summary>
        [NonSerialized]
        internal int m_errPointCentricMinXY;
        /// <summary>
        /// X value of the last error point emitted. When the tracking index is -1,
        /// GetErrorPointRenderingData uses it as a lower bound so that points already drawn are not
        /// searched for again.
        /// </summary>
        [NonSerialized]
        internal double m_lastDrawnErrorPointX;
        /// <summary>
        /// Index of the last error point emitted, or -1 when none is tracked. When it is -1 the
        /// next extraction seeks; otherwise it resumes at this index plus one. DeletePointsBeforeX
        /// shifts it down by the number of dropped points.
        /// </summary>
        [NonSerialized]
        internal int m_errPointVisibilityTrackingIndex  = -1;
        /// <summary>
        /// Reset to Double.MinValue whenever draw data is freed or the series is deserialized.
        /// </summary>
        [NonSerialized]
        internal double m_dScrollModeDataRemainLimit  = Double.MinValue;

        /// <summary>
        /// Tells how often the draw data is cleared when using X-axis scroll mode.
        /// </summary>
        internal int m_iScrollModePointsKeepLevel  = 5;

        /// <summary>
        /// Raised by every change to data, points type or regression settings, and by FreeDrawData.
        /// CalculateRegression clears it after solving, so it marks factors that no longer match
        /// the data.
        /// </summary>
        [NonSerialized]
        internal bool m_bNewRegSolveNeeded  = true;

        /// <summary>
        /// Solver built by the latest CalculateRegression call for LineFit or PolynomialFit; it is
        /// replaced on each solve and is not serialized.
        /// </summary>
        [NonSerialized]
        internal RegressionSolver m_regressionSolver;

        /// <summary>
        /// Per-point coloring target. GetRenderingData reads each point's color integer only when
        /// this differs from the enum's default value; otherwise every color entry stays 0.
        /// </summary>
        internal PointColoringTarget m_eColoringSource;

        #region Data range visibility tracking
        /// <summary>
        /// DrawData handles of segments this series has rendered. DropTrackingDataBeforeX trims
        /// them and AxisXYNewCoordTo scans them. Clear and FreeDrawData empty them, and
        /// OnDeserialized recreates them because they are not serialized.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_receivedDrawnXSegments  = new List<DrawData>();
        /// <summary>
        /// Second list of rendered segment handles, trimmed, scanned and cleared together with
        /// m_receivedDrawnXSegments.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_receivedDrawnYSegments  = new List<DrawData>();
        /// <summary>
        /// Handles of rendered point segments, handled the same way as the other received-segment
        /// lists.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_receivedDrawnPointSegments  = new List<DrawData>();
        /// <summary>
        /// Handles of rendered error bar data. They are trimmed by X like the line segments, so old
        /// error bars go away together with old points.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_receivedDrawnErrorBarPoints  = new List<DrawData>();
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointLineSeries()
        {
            // Builds the empty point arrays and default error bar settings. The axes stay null, so
            // GetRenderingData and the nearest-point methods return early until axes are assigned.
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner view.</param>
        /// <param name="axisX">X-axis.</param>
        /// <param name="axisY">Y-axis.</param>
        public PointLineSeries(Arction.WinForms.Charting.Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            // The axes are stored first, then the series registers with the owner view, then the
            // empty arrays and error bar settings are built.
            m_axisY = axisY;
            m_axisX = axisX;
            AssignOwner(owner);
            Construct();
        }

        #endregion

        #region Relay methods

        #region protected override void Dispose(Boolean) //Relay to m_errorBarSettings.Dispose()
        /// <summary>
        /// The error bar settings are disposed only on managed disposal, but the reference is
        /// cleared on both paths before the base class finishes.
        /// </summary>
        protected override void Dispose(Boolean disposing)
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
        #endregion

        #region protected override void Construct()
        /// <summary>
        /// Both arrays start empty rather than null, so a mode switch or an index check with
        /// PointCount 0 never meets a null array. Fresh error bar settings owned by this series are
        /// also created.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            m_points = new SeriesPoint[0];
            m_pointsWithErrors = new SeriesErrorPoint[0];
            CreateErrorBarSettings();
        } 
        #endregion

        #region private void CreateErrorBarSettings()
        /// <summary>
        /// Any existing settings object is disposed before the new one, owned by this series,
        /// replaces it.
        /// </summary>
        private void CreateErrorBarSettings()
        {
            if (m_errorBarSettings != null)
            {
                m_errorBarSettings.Dispose();
            }
            m_errorBarSettings = new Arction.WinForms.Charting.Views.ViewXY.ErrorBarSettings(this);
        }
        #endregion

        #region private void _pointsType_setter(PointsType)
        /// <summary>
        /// Switches the active array. PointCount is restored from the count saved for the target
        /// mode (m_errPointCount or m_pointCount), so each array keeps its own length across
        /// switches. Statistics are reset and the regression is marked stale.
        /// </summary>
        private void _pointsType_setter(PointsType value)
        {
			m_bNewRegSolveNeeded = true;
            m_pointsType = value;

            if (value == PointsType.ErrorPoints)
            {
                PointCount =  m_errPointCount;
            }
            else if (value == PointsType.Points)
            {
                PointCount = m_pointCount;
            }

            m_stat.Reset();
        }
        #endregion

        #region private void _points_setter(SeriesPoint[])
        /// <summary>
        /// Replaces the plain point data wholesale. The array reference itself is stored, not
        /// copied, so PointCount equals its length and there is no spare capacity. Push indexes
        /// restart at 0 and the statistics X range is taken from the first and last point, which
        /// assumes ascending X.
        /// </summary>
        private void _points_setter(SeriesPoint[] value)
        {
            // A null array gives a count of 0, while m_points itself becomes null.
            int valueCount = (value != null) ? value.Length : 0;

            lock (m_movingWindowLockPoint)
            {
                m_points = value;
                m_bPointsCreatedByDesignerRandomizer = false;
				m_bNewRegSolveNeeded = true;
                m_pointPushIndex = 0;
                m_pointPushPullIndex = 0;
                PointCount = valueCount;
                // Saves the count for Points mode so that _pointsType_setter can restore it after
                // a trip through error-point mode.
                m_pointCount = PointCount;
                m_stat.Reset();

                if (valueCount > 0)
                {
                    // First and last X stand for the minimum and maximum only when the data is
                    // sorted by X.
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[PointCount - 1].X;
                }
            }
        }
        #endregion

        #region private void _errorBarSettings_setter(Arction.WinForms.Charting.Views.ViewXY.ErrorBarSettings)
        /// <summary>
        /// Replacing the settings disposes the old object. A non-null value gets this series as its
        /// owner, while null creates fresh default settings instead, so this setter never leaves
        /// m_errorBarSettings null.
        /// </summary>
        private void _errorBarSettings_setter(Arction.WinForms.Charting.Views.ViewXY.ErrorBarSettings value)
        {
            if (m_errorBarSettings != null)
            {
                m_errorBarSettings.Dispose();
            }
            m_errorBarSettings = value;

            if (m_errorBarSettings != null)
            {
                m_errorBarSettings.SetOwner(this);
            }
            else
            {
                CreateErrorBarSettings();
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Exposes the coloring target through the per-point colored series interface; it returns
        /// the same field as IndividualPointColoring.
        /// </summary>
        PointColoringTarget IPerPointColoredSeries.PointColoringTaget
        {
            get
            {
                return m_eColoringSource;
            }
        }

        #region public int AddPoints(SeriesPoint[], bool)
        /// <summary>
        /// Adds points to the data.
        /// </summary>
        /// <param name="points">Array of points to be added.</param>
        /// <param name="invalidateChart">Make this parameter true, if you like to make the LightningChart® Ultimate to be
        /// repainted.</param>
        /// <returns></returns>
        public int AddPoints(SeriesPoint[] points, Boolean invalidateChart)
        {
            // Plain points are refused while the series is in error-point mode: a warning is shown
            // when the renderer is alive and the unchanged count is returned.
            if (m_pointsType != PointsType.Points)
            {
                if (ExtensionsClass.IsAlive(m_renderer, false))
                {
                    m_renderer.DisplayMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Cannot add points, because the series is in Error point mode and points that do not support errors are added.", "", false, null);
                }
                return PointCount;
            }

            // A null or empty array adds nothing, sets no change flags and requests no repaint.
            if (points == null || points.Length == 0)
            {
                return PointCount;
            }

            lock (m_movingWindowLockPoint)
            {
                #region Table capacity maintenance

                // The array grows only when the live points plus the new ones exceed capacity. The
                // new length is 1.5 times the needed count, so later appends often fit without
                // reallocation. Example: 100 live points and 20 new need 120, so the new array has
                // 6*120/4 = 180 slots.
                if (m_points == null || PointCount + points.Length > m_points.Length)
                {
                    int newLength = 6 * (PointCount + points.Length) / 4;

                    SeriesPoint[] tempPoints = null;
                    try
                    {
                        tempPoints = new SeriesPoint[newLength];
                    }
                    catch (OutOfMemoryException)
                    {
                        // On the first allocation failure a full garbage collection is forced and
                        // the allocation is tried once more. If that fails too, a recoverable
                        // error is reported and the method returns without adding any point.
                        GC.Collect();
                        try
                        {
                            tempPoints = new SeriesPoint[newLength];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (ExtensionsClass.IsAlive(m_renderer, false))
                            {
                                m_renderer.DisplayMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory. Unable to re-allocate point memory.", ex.StackTrace, false, ex);
                            }
                            return PointCount;
                        }
                    }

                    if (m_points != null)
                    {
                        // Only the PointCount live points are copied; spare capacity past them
                        // holds nothing worth keeping.
                        Array.Copy(m_points, tempPoints, PointCount);
                    }
                    m_points = tempPoints;
                }

                #endregion

                // The new points are appended directly after the last live point, in the order
                // given.
                Array.Copy(points, 0, m_points, PointCount, points.Length);

                PointCount += points.Length;

                m_stat.PointCount = PointCount;

                // The statistics range comes from the first and last live points, which again
                // assumes the data is in ascending X order.
                if (PointCount > 0)
                {
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[PointCount - 1].X;
                }
            }

            Boolean pointAdditionParticipatesVisibleRangeSeek = false;
            if (ExtensionsClass.IsAlive(m_renderer, false) && m_axisX != null)
            {
                // If the point is added in real-time mode sweeping type visibility tracking, then drawn points cannot be cleared by AddPoints()
                pointAdditionParticipatesVisibleRangeSeek = (m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping &&
                                                          m_axisX.m_dScrollPos > m_axisX.m_dMaximum);
            }
            // In sweeping scroll mode, when the scroll position has passed the axis maximum, flag
            // 0 stays false so that this addition does not cause already drawn data to be cleared.
            // In every other case flag 0 is set. Flag 1 is set by every successful addition.
            this.m_aHasPointsChangedSinceLastDrawdataUpdate[0] = (pointAdditionParticipatesVisibleRangeSeek == false);
            this.m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

            // Signals the rest of the series that new points arrived since the last draw.
            m_bNewDataAdded = true;

            // Any stored regression factors no longer describe the data, so a new solve is marked
            // as needed.
            this.m_bNewRegSolveNeeded = true;
            
            // In Presentation update mode a refresh is left pending only when this call does not
            // invalidate the chart itself; with invalidateChart true the OnModified call below
            // takes care of the repaint.
            if (ExtensionsClass.IsAlive(m_renderer, false) && m_renderer.m_updateMode == UpdateMode.Presentation)
			{
                m_bRefreshPending = !invalidateChart;
			}

            if (invalidateChart)
            {
                // The Data modification is raised only on request, so callers streaming many
                // batches can repaint once at the end.
                OnModified(this, this, ComponentModification.Data, "");
            }

            return PointCount;
        }
        #endregion

        #region public int AddPoints(SeriesErrorPoint[], bool)
        /// <summary>
        /// Adds error points to the data.
        /// </summary>
        /// <param name="points">Array of error points to be added</param>
        /// <param name="invalidateChart">make this true if animation is needed</param>
        /// <returns></returns>
        public int AddPoints(SeriesErrorPoint[] points, Boolean invalidateChart)
        {
            // Error points are refused unless the series is in error-point mode; a warning is
            // shown when the renderer is alive and the count is returned unchanged.
            if (m_pointsType != PointsType.ErrorPoints)
            {
                if (ExtensionsClass.IsAlive(m_renderer, false))
                {
                    m_renderer.DisplayMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Cannot add points, because the series is in Points point mode and points that support errors are added.", "", false, null);
                }
                return PointCount;
            }

            if (points == null || points.Length == 0)
            {
                return PointCount;
            }

            lock (m_movingWindowLockPoint)
            {
                #region Table capacity maintenance

                // Same 1.5 times growth rule as the plain point overload. Example: 40 live error
                // points plus 4 new need 44, so 66 slots are allocated.
                if (m_pointsWithErrors == null || PointCount + points.Length > m_pointsWithErrors.Length)
                {
                    int newLength = 6 * (PointCount + points.Length) / 4;

                    SeriesErrorPoint[] tempPoints = null;
                    try
                    {
                        tempPoints = new SeriesErrorPoint[newLength];
                    }
                    catch (OutOfMemoryException)
                    {
                        // Forces a collection and retries once; a second failure reports the error
                        // and leaves the data untouched.
                        GC.Collect();
                        try
                        {
                            tempPoints = new SeriesErrorPoint[newLength];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (ExtensionsClass.IsAlive(m_renderer, false))
                            {
                                m_renderer.DisplayMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory. Unable to re-allocate point memory.", ex.StackTrace, false, ex);
                            }
                            return PointCount;
                        }
                    }

                    if (m_pointsWithErrors != null)
                    {
                        Array.Copy(m_pointsWithErrors, tempPoints, PointCount);
                    }
                    else
                    {
                        // With no previous array there is nothing to keep, so counting restarts at
                        // 0 and the new points land at the start of the fresh array.
                        PointCount = 0;
                    }
                    m_pointsWithErrors = tempPoints;
                }

                #endregion

                // Appends after the last live error point; the statistics and change flags below
                // follow the same rules as the plain point overload.
                Array.Copy(points, 0, m_pointsWithErrors, PointCount, points.Length);

                PointCount += points.Length;

                m_stat.PointCount = PointCount;

                if (PointCount > 0)
                {
                    m_stat.XMin = m_pointsWithErrors[0].X;
                    m_stat.XMax = m_pointsWithErrors[PointCount - 1].X;
                }
            }

            Boolean pointAdditionParticipatesVisibleRangeSeek = false;
            if (ExtensionsClass.IsAlive(m_renderer, false) && m_axisX != null)
            {
                // If the point is added in real-time mode sweeping type visibility tracking, then drawn points cannot be cleared by AddPoints()
                pointAdditionParticipatesVisibleRangeSeek = (m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping &&
                                                          m_axisX.m_dScrollPos > m_axisX.m_dMaximum);
            }
            // Same sweeping-mode rule as for plain points: drawn data is kept when the scroll
            // position is past the axis maximum.
            this.m_aHasPointsChangedSinceLastDrawdataUpdate[0] = (pointAdditionParticipatesVisibleRangeSeek == false);
            this.m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

            m_bNewDataAdded = true;

            this.m_bNewRegSolveNeeded = true;
            
            if (ExtensionsClass.IsAlive(m_renderer, false) && m_renderer.m_updateMode == UpdateMode.Presentation)
			{
                m_bRefreshPending = !invalidateChart;
			}

            if (invalidateChart)
            {
                OnModified(this, this, ComponentModification.Data, "");
            }

            return PointCount;
        }
        #endregion

        #region public int AddPoints(double[], double[], Boolean)
        /// <summary>
        /// Adds points to the data.
        /// </summary>
        /// <param name="xValues">Array of X-values.</param>
        /// <param name="yValues">Array of Y-values.</param>
        /// <param name="invalidateChart">Make this parameter true, if you like to make the LightningChart® Ultimate to be
        /// repainted.</param>
        /// <returns></returns>
        public int AddPoints(Double[] xValues, Double[] yValues, Boolean invalidateChart)
        {
            // Checks the mode here as well, so that no temporary array is built for points that
            // would be refused.
            if (m_pointsType != PointsType.Points)
            {
                if (ExtensionsClass.IsAlive(m_renderer, false))
                {
                    m_renderer.DisplayMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, "Cannot add points, because the series is in Error point mode and points that do not support errors are added.", "", false, null);
                }
                return PointCount;
            }

            // Either array being null or empty makes the call a no-op that returns the current
            // count.
            if (xValues == null || xValues.Length == 0 ||
                yValues == null || yValues.Length == 0)
            {
                return PointCount;
            }

            int xValuesLength = xValues.Length;
            int yValuesLength = yValues.Length;
            // Values are paired by index up to the shorter array and the extra values are ignored.
            // Example: 5 X values and 3 Y values give 3 points.
            int len = xValuesLength;
            if (yValuesLength < xValuesLength)
            {
                len = yValuesLength;
            }

            SeriesPoint[] newPoints = null;
            try
            {
                newPoints = new SeriesPoint[len];
            }
            catch (OutOfMemoryException)
            {
                // Allocation failure of the temporary array gets the same one-retry treatment as
                // the capacity growth.
                GC.Collect();
                try
                {
                    newPoints = new SeriesPoint[len];
                }
                catch (OutOfMemoryException ex)
                {
                    if (ExtensionsClass.IsAlive(m_renderer, false))
                    {
                        m_renderer.DisplayMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory. Unable to re-allocate point memory.", ex.StackTrace, false, ex);
                    }
                    return PointCount;
                }
            }

            for (int i = 0; i < len; i++)
            {
                newPoints[i].X = xValues[i];
                newPoints[i].Y = yValues[i];
            }

            // Delegates to the SeriesPoint overload, so mode checks, capacity growth, statistics
            // and change flags are all handled there.
            return AddPoints(newPoints, invalidateChart);
        } 
        #endregion

        #region public double[] GetXValues()
        /// <summary>
        /// Returns series X-values.
        /// </summary>
        /// <returns></returns>
        public double[] GetXValues()
        {
            // Returns a new array holding only the live X values, taken from whichever array the
            // current mode selects; changing it does not affect the series.
            lock (m_movingWindowLockPoint)
            {
                Double[] xValues = new Double[PointCount];
                if (m_pointsType == PointsType.Points)
                {
                    for (int i = 0; i < PointCount; i++)
                    {
                        // Indexes run up to PointCount, so spare capacity left by growth never
                        // appears in the result.
                        xValues[i] = m_points[i].X;
                    }
                }
                else //(Error Points mode)
                {
                    for (int i = 0; i < PointCount; i++)
                    {
                        xValues[i] = m_pointsWithErrors[i].X;
                    }
                }
                return xValues;
            }
        } 
        #endregion

        #region public double[] GetYValues()
        /// <summary>
        /// Returns series Y-values.
        /// </summary>
        /// <returns></returns>
        public double[] GetYValues()
        {
            // Returns a new array of the live Y values from the active array, copied under the
            // lock so it matches a single snapshot of the data.
            lock (m_movingWindowLockPoint)
            {
                Double[] yValues = new Double[PointCount];
                if (m_pointsType == PointsType.Points)
                {
                    for (int i = 0; i < PointCount; i++)
                    {
                        yValues[i] = m_points[i].Y;
                    }
                }
                else
                {
                    for (int i = 0; i < PointCount; i++)
                    {
                        yValues[i] = m_pointsWithErrors[i].Y;
                    }
                }
                return yValues;
            }
        } 
        #endregion

        #region public void SetXValue(Int32, Double)
        /// <summary>
        /// Sets X-value at nth point. No effect if there is no nth point.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="xValue"></param>
        public void SetXValue(Int32 index, Double xValue)
        {
            // An index outside 0 to PointCount-1 is ignored without notice. Only the stored value
            // changes; no change flag, statistics update or repaint request is raised here.
            if (index >= PointCount || index < 0)
            {
                return;
            }
            lock (m_movingWindowLockPoint)
            {
                if (m_pointsType == PointsType.Points)
                    m_points[index].X = xValue;
                else
                    m_pointsWithErrors[index].X = xValue;
            }
        }

        /// <summary>
        /// Checks the point order of the series. Returns false if a point has a smaller X-value than the preceding point;
        /// otherwise returns true.
        /// </summary>
        /// <returns></returns>
        public bool CheckDataPointsAreInAscendingOrder()
        {
            // Zero or one point counts as ascending. Neighbours with equal X are allowed, and only
            // a strict decrease fails. Example: X 1, 2, 2, 3 gives true; X 1, 3, 2 gives false at
            // index 2.
            if (this.PointCount <= 1)
            {
                return true;
            }

            lock(m_movingWindowLockPoint)
            {
                if (m_pointsType == PointsType.Points)
                {
                    for (int i = 1; i < this.PointCount; ++i)
                    {
                        // Returns at the first decrease, so only the first out-of-order pair is
                        // looked at.
                        if (this.m_points[i].X < this.m_points[i - 1].X)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    for (int i = 1; i < this.PointCount; ++i)
                    {
                        if (this.m_pointsWithErrors[i].X < this.m_pointsWithErrors[i - 1].X)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #endregion

        #region public void SetYValue(Int32, Double)
        /// <summary>
        /// Sets Y-value at nth point. No effect if there is no nth point.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="yValue"></param>
        public void SetYValue(Int32 index, Double yValue)
        {
            // Out-of-range indexes are ignored. Like SetXValue, only the stored Y changes and no
            // modification is raised.
            if (index >= PointCount || index < 0)
            {
                return;
            }
            lock (m_movingWindowLockPoint)
            {
                if (m_pointsType == PointsType.Points)
                    m_points[index].Y = yValue;
                else
                    m_pointsWithErrors[index].Y = yValue;
            }
        }
        #endregion

        #region public void SetValues(Double[], Double[])
        /// <summary>
        /// Sets internally all points.
        /// </summary>
        /// <param name="xValues"></param>
        /// <param name="yValues"></param>
        public void SetValues(Double[] xValues, Double[] yValues)
        {
            // Unlike AddPoints, the arrays are not checked for null, so reading Length on a null
            // argument throws. Values are paired up to the shorter length.
            Int32 xValuesLen = xValues.Length;
            if (yValues.Length < xValuesLen)
            {
                xValuesLen = yValues.Length;
            }

            SeriesPoint[] newPoints  = new SeriesPoint[xValuesLen];
            for (Int32 i  = 0; i < xValuesLen; i++)
            {
                newPoints[i].X = xValues[i];
                newPoints[i].Y = yValues[i];
            }
            // Going through the Points setter replaces all plain data, resets the push indexes and
            // statistics and raises a Properties modification.
            Points = newPoints;
        }
        #endregion

        #region public void DeletePointsBeforeX(Double)
        /// <summary>
        /// Deletes all points before given X-value.
        /// </summary>
        /// <param name="xValue">X-axis position before which all points get deleted.</param>
        public void DeletePointsBeforeX(Double xValue)
        {
            //protection is needed in case runtimed code is accessed from another thread
            lock (m_movingWindowLockPoint)
            {
                // Counts the leading points with X strictly below xValue, then copies the
                // survivors to the front of a new array sized 1.5 times their count. Example: 10
                // points with X 0 to 9 and xValue 4 drop 4 points and keep 6 in a 9-slot array;
                // the point at X 4 stays.
                Int32 deletePointIndex = 0;
                if (m_pointsType == PointsType.Points)
                {
                    deletePointIndex = FindDroppableDataPointsBeforeX(xValue);
                    Int32 newLen = 6 * (PointCount - deletePointIndex) / 4;

                    SeriesPoint[] tempPoints = null;
                    try
                    {
                        tempPoints = new SeriesPoint[newLen];
                    }
                    catch (OutOfMemoryException)
                    {
                        // If the retried allocation fails the method returns with nothing deleted
                        // and the tracking indexes untouched.
                        GC.Collect();
                        try
                        {
                            tempPoints = new SeriesPoint[newLen];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (ExtensionsClass.IsAlive(m_renderer, false))
                            {
                                m_renderer.DisplayMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory. Unable to re-allocate point memory.", ex.StackTrace, false, ex);
                            }
                            return;
                        }
                    }

                    Array.Copy(m_points, deletePointIndex, tempPoints, 0, PointCount - deletePointIndex);
                    m_points = tempPoints;
                    // The count drops by the number of removed points, and the push position is
                    // handed the negative of that number so it follows the shifted indexes.
                    PointCount -= deletePointIndex;
                    
                    m_stat.PointCount = PointCount;
                    AccountNewPointPushPosition(-deletePointIndex);
                    if (PointCount > 0)
                    {
                        m_stat.XMin = m_points[0].X;
                        m_stat.XMax = m_points[PointCount - 1].X;
                    }
					// Saves the new count for Points mode so that a later mode switch restores the
					// trimmed length.
					m_pointCount = PointCount;
                }
                else
                {
                    // Same trimming for the error point array, using the same strict less-than
                    // rule.
                    deletePointIndex = FindDroppableDataPointsBeforeX(xValue);
                    Int32 newLen = 6 * (PointCount - deletePointIndex) / 4;
                    SeriesErrorPoint[] tempPoints = null;

                    try
                    {
                        tempPoints = new SeriesErrorPoint[newLen];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();
                        try
                        {
                            tempPoints = new SeriesErrorPoint[newLen];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (ExtensionsClass.IsAlive(m_renderer, false))
                            {
                                m_renderer.DisplayMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory. Unable to re-allocate point memory.", ex.StackTrace, false, ex);
                            }
                            return;
                        }
                    }

                    Array.Copy(m_pointsWithErrors, deletePointIndex, tempPoints, 0, PointCount - deletePointIndex);
                    m_pointsWithErrors = tempPoints;
                    PointCount -= deletePointIndex;

                    m_stat.PointCount = PointCount;
                    AccountNewPointPushPosition(-deletePointIndex);
                    if (PointCount > 0)
                    {
                        m_stat.XMin = m_pointsWithErrors[0].X;
                        m_stat.XMax = m_pointsWithErrors[PointCount - 1].X;
                    }
                    // Saves the trimmed count for error-point mode so that _pointsType_setter
                    // restores it.
                    m_errPointCount = PointCount;
                }

                // Move the indexes kept for clearing
                m_drawDataClearingStartIndex -= deletePointIndex;
                // Surviving points moved down by the dropped count, so stored indexes move with
                // them. The clearing start index is floored at -2 once it falls below -1. Both
                // visibility trackers are floored at -1, meaning nothing is tracked and the next
                // extraction seeks afresh. Example: a tracking index of 5 with 8 dropped points
                // becomes -3, then -1.
                if (m_drawDataClearingStartIndex < -1)
                {
                    m_drawDataClearingStartIndex = -2;
                }
                m_regPointVisibilityTrackingIndex -= deletePointIndex;
                if (m_regPointVisibilityTrackingIndex < -1)
                {
                    m_regPointVisibilityTrackingIndex = -1;
                }
                m_errPointVisibilityTrackingIndex -= deletePointIndex;
                if (m_errPointVisibilityTrackingIndex < -1)
                {
                    m_errPointVisibilityTrackingIndex = -1;
                }
            }
        }

        /// <summary>
        /// Counts the leading run of points with X strictly below xValue and stops at the first
        /// point that fails. This assumes ascending X: a later point with a smaller X is not
        /// counted. A NaN X also stops the scan, because every comparison with NaN is false.
        /// </summary>
        private int FindDroppableDataPointsBeforeX(double xValue)
        {
            int retVal = 0;
            if (m_pointsType == PointsType.Points)
            {
                for (Int32 i = 0; i < PointCount; i++)
                {
                    if (!(m_points[i].X < xValue))
                    {
                        break;
                    }
                    retVal++;
                }
            }
            else
            {
                for (Int32 i = 0; i < PointCount; i++)
                {
                    if (!(m_pointsWithErrors[i].X < xValue))
                    {
                        break;
                    }
                    retVal++;
                }
            }
            return retVal;
        }

        /// <summary>
        /// The event arguments are built only when a handler is attached; both X values are passed
        /// through unchanged, with this series as the sender.
        /// </summary>
        internal void RaiseOldDataDroppedEvent(double existingDataPointMinX, double droppedBeforeX)
        {
            if (OldDataDropped != null)
            {
                OldDataDroppedPointLineSeriesEventArgs eventArgs  = new OldDataDroppedPointLineSeriesEventArgs();
                eventArgs.DroppedBeforeX = droppedBeforeX;
                eventArgs.ExistingDataPointMinX = existingDataPointMinX;
                eventArgs.Series = this;
                OldDataDropped(this, eventArgs);
            }
        }


        /// <summary>
        /// Converts xValue to a pixel coordinate once, then trims every tracked DrawData list at
        /// that coordinate: the per-scale-range lists, the combined XY and YX lists, and this
        /// series' own segment, point and error bar lists. It finishes with
        /// DropMarkedTrackingDataBeforeX for marked positions.
        /// </summary>
        internal void DropTrackingDataBeforeX(AxisX xAxis, double xValue)
        {
            float xCoord = xAxis.GetCoordFromValue(xValue, false, null);

            if (this.m_xaxisOverScaleRanges != null)
            {
                // Each over-scale-range entry carries its own list of X segments, so both levels
                // are walked.
                for(int i = 0; i < m_xaxisOverScaleRanges.Count; i++)
                {
                    for (int j = 0; j < m_xaxisOverScaleRanges[i].m_receivedDrawnXSegments.Count; j++)
                    {
                        DrawData dd = m_xaxisOverScaleRanges[i].m_receivedDrawnXSegments[j];

                        // On a reversed X axis older values are drawn at larger pixel coordinates,
                        // so data with smaller values lies after the coordinate rather than before
                        // it.
                        if (xAxis.m_bReversed)
                        {
                            m_renderer.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
                        }
                        else
                        {
                            m_renderer.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
                        }
                    }
                }
            }
            if (this.m_xyaxisOverScaleRanges != null)
            {
                // These combined lists hold DrawData directly, so each element is trimmed without
                // an inner loop.
                for (int i = 0; i < m_xyaxisOverScaleRanges.Count; i++)
                {
                    DrawData dd = m_xyaxisOverScaleRanges[i];

                    if (xAxis.m_bReversed)
                    {
                        m_renderer.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
                    }
                    else
                    {
                        m_renderer.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
                    }
                }
            }
            if (this.m_yaxisOverScaleRanges != null)
            {
                for (int i = 0; i < m_yaxisOverScaleRanges.Count; i++)
                {
                    for (int j = 0; j < m_yaxisOverScaleRanges[i].m_receivedDrawnXSegments.Count; j++)
                    {
                        DrawData dd = m_yaxisOverScaleRanges[i].m_receivedDrawnXSegments[j];

                        if (xAxis.m_bReversed)
                        {
                            m_renderer.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
                        }
                        else
                        {
                            m_renderer.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
                        }
                    }
                }
            }
            if (this.m_yxaxisOverScaleRanges != null)
            {
                for (int i = 0; i < m_yxaxisOverScaleRanges.Count; i++)
                {
                    DrawData dd = m_yxaxisOverScaleRanges[i];

                    if (xAxis.m_bReversed)
                    {
                        m_renderer.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
                    }
                    else
                    {
                        m_renderer.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
                    }
                }
            }

            // The series' own segment lists are trimmed with the same reversed-axis rule as the
            // scale-range lists.
            if (this.m_receivedDrawnYSegments != null)
            {
                for (int i = 0; i < m_receivedDrawnYSegments.Count; i++)
                {
                    DrawData dd = m_receivedDrawnYSegments[i];

                    if (xAxis.m_bReversed)
                    {
                        m_renderer.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
                    }
                    else
                    {
                        m_renderer.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
                    }
                }
            }
            if (this.m_receivedDrawnXSegments != null)
            {
                for (int i = 0; i < m_receivedDrawnXSegments.Count; i++)
                {
                    DrawData dd = m_receivedDrawnXSegments[i];

                    if (xAxis.m_bReversed)
                    {
                        m_renderer.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
                    }
                    else
                    {
                        m_renderer.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
                    }
                }
            }
            if (this.m_receivedDrawnPointSegments != null)
            {
                for (int i = 0; i < m_receivedDrawnPointSegments.Count; i++)
                {
                    DrawData dd = m_receivedDrawnPointSegments[i];

                    if (xAxis.m_bReversed)
                    {
                        m_renderer.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
                    }
                    else
                    {
                        m_renderer.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
                    }
                }
            }
            // Error bar data is trimmed too, so error bars disappear together with the points they
            // belong to.
            if (this.m_receivedDrawnErrorBarPoints != null)
            {
                for (int i = 0; i < m_receivedDrawnErrorBarPoints.Count; i++)
                {
                    DrawData dd = m_receivedDrawnErrorBarPoints[i];

                    if (xAxis.m_bReversed)
                    {
                        m_renderer.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
                    }
                    else
                    {
                        m_renderer.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
                    }
                }
            }

            //Continue for drop marked positions
            DropMarkedTrackingDataBeforeX(xAxis, xValue);
        }

        #endregion

        #region public override void InvalidateData()
        /// <summary>
        /// Refreshes the statistics X range from the first and last live points of the active array
        /// before the base invalidation. On an empty series the previous range is left as it was.
        /// </summary>
        public override void InvalidateData()
        {
            if (PointCount > 0)
            {
                if (m_pointsType == PointsType.Points)
                {
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[PointCount-1].X;
                }
                else //( ErrorPoints)
                {
                    m_stat.XMin = m_pointsWithErrors[0].X;
                    m_stat.XMax = m_pointsWithErrors[PointCount - 1].X;
                }
            }

            base.InvalidateData();
        }
        #endregion

        #region public override void Clear()
        /// <summary>
        /// Empties only the active mode's array; the other mode's array is left untouched. The
        /// count, statistics, both change flags, push indexes, search hints and tracked segments
        /// are all reset, and a Data modification is raised.
        /// </summary>
        public override void Clear()
        {
            lock (m_movingWindowLockPoint)
            {
                if (m_pointsType == PointsType.Points)
                {
                    m_points = new SeriesPoint[0];
                }
                else //( ErrorPoints)
                {
                    m_pointsWithErrors = new SeriesErrorPoint[0];
                }
                PointCount = 0;
                m_stat.Reset();
                m_stat.PointCount = PointCount;
            }
            // Both change flags are set so that the next draw rebuilds its data from scratch
            // instead of extending what was drawn.
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

            m_pointPushIndex = 0;
            m_pointPushPullIndex = 0;
            // The search hints go back to 0 because old indexes would point past the new, empty
            // data.
            m_pointCentricMinX = 0;
            m_pointCentricMinXY = 0;
            m_errPointCentricMinX = 0;
            m_errPointCentricMinXY = 0;
            base.Clear();

            // The tracked segment handles refer to drawings of the removed data, so they are
            // dropped along with it.
            ExtensionsClass.ClearIfNotNull(m_receivedDrawnXSegments);
            ExtensionsClass.ClearIfNotNull(m_receivedDrawnYSegments);
            ExtensionsClass.ClearIfNotNull(m_receivedDrawnPointSegments);
            ExtensionsClass.ClearIfNotNull(m_receivedDrawnErrorBarPoints);

            OnModified(this, this, ComponentModification.Data, "");
        }
        #endregion
        
        #region protected Int32 SeekVisibleRangeStartPointIndex(Double, Int32)
        /// <summary>
        /// Returns -1 when the series is empty or when the last X is below startXValue. Otherwise
        /// it starts at the hint, or at 0 when the hint is not below PointCount. If that point lies
        /// after startXValue it walks back to the nearest point with X at or below it; if not, it
        /// walks forward to the first point with X at or above it. It returns 0 when the walk finds
        /// nothing.
        /// </summary>
        protected Int32 SeekVisibleRangeStartPointIndex(double startXValue, Int32 currentRangeStartPointIndex)
        {
            Int32 retVal = 0;
            // Define search algorithm initial starting point index
            Int32 searchStartIndex  = currentRangeStartPointIndex;

            if (PointCount == 0)
            {
                return -1;
            }

            // Stays false when a backward walk reaches index 0 without a point at or below
            // startXValue, which means the range starts before all data.
            Boolean xMatchFound  = false;

            if (m_pointsType == PointsType.Points)
            {
                if (m_points[PointCount - 1].X < startXValue)
                {
                    return -1; // Check if the visible range is entirely outside data bounds, then reset search optimization
                }

                Int32 getStartIndex  = 0;
                if (searchStartIndex < PointCount)
                {
                    getStartIndex = searchStartIndex;
                }

                // Example with X 0, 10, 20, 30: a hint of 0 and a start of 15 gives a forward walk
                // ending at index 2.
                if (m_points[getStartIndex].X > startXValue)
                {
                    // Search backwards for a match
                    for (Int32 i  = getStartIndex; i >= 0; i--)
                    {
                        // Example with the same data, a hint of 2 and a start of 15: point 2 lies
                        // after 15, and the walk back stops at index 1 with X 10.
                        if (m_points[i].X <= startXValue)
                        {
                            retVal = i;
                            // Allow search optimization only for point span
                            if (retVal < currentRangeStartPointIndex)
                            {
                                // In Points mode a backward match below the hint is raised back to
                                // the hint, so the result never moves before it. In the example
                                // above, index 1 becomes 2. The error-point branch below has no
                                // such clamp and keeps index 1.
                                retVal = currentRangeStartPointIndex;
                            }
                            xMatchFound = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Search forwards for a match
                    for (Int32 i  = getStartIndex; i < PointCount; i++)
                    {
                        if (m_points[i].X >= startXValue)
                        {
                            retVal = i;
                            xMatchFound = true;
                            break;
                        }
                    }
                }
            }
            else //(Error Points mode)
            {
                // Same search over the error point array; the backward result here is returned
                // without raising it to the hint.
                if (m_pointsWithErrors[PointCount - 1].X < startXValue)
                {
                    return -1; // Check if the visible range is entirely outside data bounds, then reset search optimization
                }

                Int32 getStartIndex  = 0;
                if (searchStartIndex < PointCount)
                {
                    getStartIndex = searchStartIndex;
                }

                if (m_pointsWithErrors[getStartIndex].X > startXValue)
                {
                    // Search backwards for a match
                    for (Int32 i  = getStartIndex; i >= 0; i--)
                    {
                        if (m_pointsWithErrors[i].X <= startXValue)
                        {
                            retVal = i;
                            xMatchFound = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Search forwards for a match
                    for (Int32 i  = getStartIndex; i < PointCount; i++)
                    {
                        if (m_pointsWithErrors[i].X >= startXValue)
                        {
                            retVal = i;
                            xMatchFound = true;
                            break;
                        }
                    }
                }
            }
            if (xMatchFound == false)
            {
                // Backward walks that fall off the front end land here, so a range starting before
                // the data begins at index 0.
                return 0;
            }
            return retVal;
        }
        #endregion

        #region public override Boolean GetXMinMax(out Double, out Double)
        /// <summary>
        /// Returns series X-axis minimum and maximum values.
        /// </summary>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <returns></returns>
        public override Boolean GetXMinMax( out Double xMin, out Double xMax )
        {
            // Both outputs are 0 and the result is false for an empty series. Otherwise the first
            // and last live X are returned, which are the true extremes only for ascending data.
            xMin = 0;
            xMax = 0;

            if (PointCount <= 0)
            {
                return false;
            }

            if (m_pointsType == PointsType.Points)
            {
                xMin = m_points[0].X;
                xMax = m_points[PointCount - 1].X;
            }
            else //( ErrorPoints)
            {
                xMin = m_pointsWithErrors[0].X;
                xMax = m_pointsWithErrors[PointCount - 1].X;
            }
            return true;
        }
        #endregion

        #region public Boolean SeekTriggerPos(out Double, Double, Double, Double, TriggeringEdge)
        /// <summary>
        /// Return X-value from the position where the series Y-value crosses the level in given edge between seekStartX and seekEndX.
        /// </summary>
        /// <param name="trigPosX"></param>
        /// <param name="trigLevel"></param>
        /// <param name="seekStartX"></param>
        /// <param name="seekEndX"></param>
        /// <param name="edge"></param>
        /// <returns></returns>
        public Boolean SeekTriggerPos(out Double trigPosX, Double trigLevel, Double seekStartX, Double seekEndX, TriggeringEdge edge )
        {
            // Scans consecutive point pairs from index 1. Pairs whose second point lies before
            // seekStartX are skipped, and the scan ends at the first point beyond seekEndX. It
            // returns the X of the pair's second point, without interpolating. Example: level 0, Y
            // -1 at X 2 and Y 1 at X 3 gives a rising trigger at X 3.
            trigPosX = 0;

            //protection is needed in case runtimed code is accessed from another thread
            lock (m_movingWindowLockPoint)
            {
                if (m_pointsType == PointsType.Points)
                {
                    for (Int32 i = 1; i < PointCount; i++)
                    {
                        if (!(m_points[i].X >= seekStartX))
                        {
                            continue;
                        }

                        if (m_points[i].X > seekEndX)
                        {
                            break;
                        }

                        if (edge == TriggeringEdge.Rising)
                        {
                            // A rising edge needs the previous Y strictly below the level and the
                            // current Y at or above it, so a point sitting exactly on the level
                            // counts once and does not trigger again on the next pair.
                            if ((m_points[i-1].Y < trigLevel) && (m_points[i].Y >= trigLevel))
                            {
                                trigPosX = m_points[i].X;
                                return true;
                            }
                        }
                        else
                        {
                            // A falling edge mirrors this: the previous Y strictly above the level
                            // and the current Y at or below it.
                            if ((m_points[i-1].Y > trigLevel) && (m_points[i].Y <= trigLevel))
                            {
                                trigPosX = m_points[i].X;
                                return true;
                            }
                        }
                    }
                }
                else //(Error Points mode)
                {
                    for (Int32 i = 1; i < PointCount; i++)
                    {
                        if (!(m_pointsWithErrors[i].X >= seekStartX))
                        {
                            continue;
                        }

                        if (m_pointsWithErrors[i].X > seekEndX)
                        {
                            break;
                        }

                        if (edge == TriggeringEdge.Rising)
                        {
                            if ((m_pointsWithErrors[i-1].Y < trigLevel) && (m_pointsWithErrors[i].Y >= trigLevel))
                            {
                                trigPosX = m_pointsWithErrors[i].X;
                                return true;
                            }
                        }
                        else
                        {
                            if ((m_pointsWithErrors[i-1].Y > trigLevel) && (m_pointsWithErrors[i].Y <= trigLevel))
                            {
                                trigPosX = m_pointsWithErrors[i].X;
                                return true;
                            }
                        }
                    }
                }
            }

            // Also reached with fewer than two points, since the loop starts at index 1.
            return false;
        }
        #endregion

        #region private void CalculateRegression()
        /// <summary>
        /// Copies the live X and Y values into separate arrays and solves with order 1 for LineFit,
        /// or with the configured order for PolynomialFit. The stale flag is cleared in every mode,
        /// including None, where the factors stay as they were.
        /// </summary>
        private void CalculateRegression()
        {
            double[] xi;
            double[] yi;
            int ptCount;
            if (m_pointsType == PointsType.Points)
            {
                var pts = m_points;
                ptCount = PointCount;
                xi = new double[ptCount];
                yi = new double[ptCount];
                for (int i = 0; i < ptCount; i++)
                {
                    xi[i] = pts[i].X;
                    yi[i] = pts[i].Y;
                }
            }
            else //(Error Points mode)
            {
                ptCount = PointCount;
                xi = new double[ptCount];
                yi = new double[ptCount];
                for (int i = 0; i < ptCount; i++)
                {
                    xi[i] = m_pointsWithErrors[i].X;
                    yi[i] = m_pointsWithErrors[i].Y;
                }
            }

            if (m_regressionFitting == Regression.LineFit)
            {
                m_regressionSolver = new RegressionSolver(xi, yi, 1);
                m_regressionFactors = m_regressionSolver.Factors;
            }
            else if (m_regressionFitting == Regression.PolynomialFit)
            {
                int polyOrder = m_iRegressionPolyOrder;
                if (m_iRegressionPolyOrder == -1)
                {
                    // -1 asks for the highest order the points allow. Example: 5 points give order
                    // 4.
                    polyOrder = ptCount - 1;
                }
                m_regressionSolver = new RegressionSolver(xi, yi, polyOrder);
                m_regressionFactors = m_regressionSolver.Factors;
            }
            this.m_bNewRegSolveNeeded = false;
        }
        #endregion

        #region public double[] GetRegressionFactors()
        /// <summary>
        /// Does not solve on demand: it returns whatever the last CalculateRegression call stored,
        /// which is null until a solve has run, and it always returns null when fitting is None.
        /// </summary>
        public double[] GetRegressionFactors()
        {
            if (m_regressionFitting == Regression.None)
            {
                return null;
            }
            return m_regressionFactors;
        }
        #endregion

        /// <summary>
        /// Returns Double.MinValue for an empty series. Without data breaking it returns the last
        /// X. With data breaking it walks back from the end past points whose X or Y is NaN, or
        /// equals the break value, and returns the first X not excluded. Example: X 1, 2, 3 with
        /// the last Y NaN gives 2.
        /// </summary>
        internal double GetMaxVisiblePointPosX()
        {
            double maxVal = 0;
            if ( PointCount < 1 )
            {
                return Double.MinValue;
            }

            if (IsDataBreakingEnabled())
            {
                if (m_pointsType == PointsType.Points)
                {
                    if (m_dataBreaking.m_bBreakOnNaN)
                    {
                        int i = PointCount - 1;
                        maxVal = m_points[i].X;
                        // The walk stops at index 0 even when that point is excluded too, so a
                        // series made only of breaking points returns that point's X.
                        while ((ChartTools.IsNaN(maxVal) || ChartTools.IsNaN(m_points[i].Y)) && 0 < i)
                        {
                            maxVal = m_points[--i].X;
                        }
                    }
                    else
                    {
                        int i = PointCount - 1;
                        maxVal = m_points[i].X;
                        while ((maxVal == m_dataBreaking.m_dValue || m_points[i].Y == m_dataBreaking.m_dValue) && 0 < i )
                        {
                            maxVal = m_points[--i].X;
                        }
                    }
                }
                else if (m_dataBreaking.m_bBreakOnNaN) //(Error Points mode)
                {
                    int i = PointCount - 1;
                    maxVal = m_pointsWithErrors[i].X;
                    while ((ChartTools.IsNaN(maxVal) || ChartTools.IsNaN(m_pointsWithErrors[i].Y)) && 0 < i)
                    {
                        maxVal = m_pointsWithErrors[--i].X;
                    }
                }
                else
                {
                    int i = PointCount - 1;
                    maxVal = m_pointsWithErrors[i].X;
                    while ((maxVal == m_dataBreaking.m_dValue || m_pointsWithErrors[i].Y == m_dataBreaking.m_dValue) && 0 < i )
                    {
                        maxVal = m_pointsWithErrors[--i].X;
                    }
                }
            }
            else if (m_pointsType == PointsType.Points)
            {
                maxVal = m_points[PointCount - 1].X;
            }
            else
            {
                maxVal = m_pointsWithErrors[PointCount - 1].X;
            }

            return maxVal;
        }

        #region internal override PointFloat[] GetRenderingData(...)
        /// <summary>
        /// Converts the live points from a start index into pixel coordinates for drawing and fills
        /// colorSrc with matching color integers. It returns null when the axes or renderer are
        /// missing, there are no points, or no point lies at or after the start limit. Extraction
        /// is incremental: a tracking index of -1 triggers a seek, otherwise it resumes after the
        /// last point emitted, and the stopping point is recorded for the next call.
        /// </summary>
        internal override PointFloat[] GetRenderingData(double xMin, double xMax, Int32 width, Int32 leftOffset, Int32 rightOffset, Int32 axisIndex, Double startXLimit, Int32 extraPointCount, Double xPixelShift, out Int32[] colorSrc)
        {
            // Early returns leave colorSrc as an empty array rather than null.
            colorSrc = new Int32[0];

            if (m_axisY == null || m_axisX == null || m_renderer == null)
            {
                return null;// data extraction not possible
            }

            if (this.PointCount < 1)
            {
                return null;// no data to extract
            }

            float yAxisOffsetY, plotHeight;
            m_axisY.GetGraphSegmentTopAndHeight(out yAxisOffsetY, out plotHeight);
            
            Double stepXSize = 1;
            Double stepYSize = 1;

            Boolean xAxisIsReversed = m_axisX.m_bReversed;
            Boolean yAxisIsReversed = m_axisY.m_bReversed;

            // x1 is the left plot edge and x0 the right one. On a reversed axis x0 moves one pixel
            // in so the two directions map symmetrically. Example: width 500 and offsets 40 and 10
            // give a step spanning 449 pixels. Normal mapping sends xMin to 40 and xMax to 489;
            // reversed mapping sends xMin to 489 and xMax to 40.
            Double x1 = leftOffset;
            Double x0 = width - rightOffset;

            if (xAxisIsReversed)
                x0--;

            Double dWidth = width - x1 - rightOffset;

            double visYMin = m_axisY.m_dMinimum;
            double visYMax = m_axisY.m_dMaximum;

            Boolean xAxisIsInLogMode = m_axisX.m_scaleType == ScaleType.Logarithmic;
            Boolean yAxisIsInLogMode = m_axisY.m_scaleType == ScaleType.Logarithmic;

            Boolean usesScaleBreaks = false;

            double xZoomLogMin = m_axisX.LogApplyBase(xMin);
            double xZoomLogMax = m_axisX.LogApplyBase(xMax);

            // The plot spans plotHeight minus one pixel steps from its top row to its bottom row.
            double yAxisRangeTotal = plotHeight - 1;

            // Pixels per X unit. With a zero-width range the step stays 1, which avoids a division
            // by zero. Example: width 500, offsets 40 and 10 and a range of 0 to 100 give 449/100
            // = 4.49 pixels per unit.
            if (xMax - xMin != 0)
            {
                stepXSize = (width - 1 - leftOffset - rightOffset) / (xMax - xMin);
            }
            // Pixels per Y unit over the axis range; a zero range keeps the step at 1.
            if (visYMax - visYMin != 0)
            {
                stepYSize = yAxisRangeTotal / (visYMax - visYMin);
            }

            // For axis index 0 with an active scale break range, the plot area, scale and value
            // range are replaced by that range's, so points map into the current break segment
            // only.
            if (axisIndex == 0 && m_axisX.m_seriesAccessScaleBreakRange != null && m_axisX.m_scaleBreaker != null)
            {
                usesScaleBreaks = true;
                x1 = m_axisX.m_seriesAccessScaleBreakRange.Area.Left;
                x0 = m_axisX.m_seriesAccessScaleBreakRange.Area.Right;
                stepXSize = m_axisX.m_scaleBreaker.m_scaler.PixelsPerValue;
                dWidth = m_axisX.m_seriesAccessScaleBreakRange.Area.Width;
                xMin = m_axisX.m_seriesAccessScaleBreakRange.FromValue;
                xMax = m_axisX.m_seriesAccessScaleBreakRange.ToValue;
            }

            Int32 drawPointRangeTargetStartIndex = -1;

            PointFloat[] retVal = null;
            Boolean pointPerColored = m_eColoringSource != default(PointColoringTarget);

            lock (m_movingWindowLockPoint)
            {
                double dataXMax = 0;

				if (this.m_pointsType == PointsType.Points)
				{
					dataXMax = m_points[PointCount - 1].X;
				}
				else
				{
					dataXMax = m_pointsWithErrors[PointCount - 1].X;
				}

                // The lower limit is the larger of xMin and startXLimit. When even the last point
                // lies below it, there is nothing new to draw.
                Double localMinX = xMin;
                if (startXLimit > localMinX)
                {
                    localMinX = startXLimit;
                }
                if (dataXMax < localMinX)
                {
                    return null; // No new data is available
                }

                // Without tracking, the search starts from the later of the lower limit and the
                // last drawn X, using the hint stored for this axis index. With tracking,
                // extraction resumes right after the last emitted point.
                if (m_regPointVisibilityTrackingIndex == -1)
                {
                    if (m_lastDrawnPointX > localMinX)
                    {
                        localMinX = m_lastDrawnPointX;
                    }
                    Int32 currentStartPointIndex = m_pointCentricMinX;
                    if (axisIndex == 1)
                    {
                        currentStartPointIndex = m_pointCentricMinXY;
                    }
                    drawPointRangeTargetStartIndex = SeekVisibleRangeStartPointIndex(localMinX, currentStartPointIndex);
                }
                else
                {
                    drawPointRangeTargetStartIndex = m_regPointVisibilityTrackingIndex + 1;
                }

                // When the axis asks for a full-range seek, the start is found again from xMin,
                // with a hint one point earlier than the current start.
                if (m_axisX.IsFullRangeSeekNeeded(axisIndex))
                {
                    drawPointRangeTargetStartIndex = SeekVisibleRangeStartPointIndex(xMin, 0 < drawPointRangeTargetStartIndex ? drawPointRangeTargetStartIndex - 1 : 0);
                }

                // Steps back extraPointCount points so that lines enter the view from a point
                // before it, never going below index 0. Example: a start of 10 with 2 extra points
                // gives 8; a start of 1 gives 0. This is skipped when bridging continuously over
                // scale breaks.
                if (!usesScaleBreaks || !m_bContinuousOverScaleBreak)
                {
                    drawPointRangeTargetStartIndex -= Math.Min(drawPointRangeTargetStartIndex, extraPointCount);
                }

                // A seek result of -1 (empty data, or a range beyond all data) ends extraction
                // here.
                if (drawPointRangeTargetStartIndex < 0)
                {
                    return null;
                }

                // The chosen start is stored as the search hint for the next call with the same
                // axis index.
                if (axisIndex == 1)
                {
                    m_pointCentricMinXY = drawPointRangeTargetStartIndex;
                }
                else
                {
                    m_pointCentricMinX = drawPointRangeTargetStartIndex;
                }

                m_stat.PointCount = this.PointCount;
                if (drawPointRangeTargetStartIndex <= PointCount - 1)
                {
                    if (this.m_pointsType == PointsType.Points)
                    {
                        m_stat.VisibleXMin = m_points[drawPointRangeTargetStartIndex].X;
                    }
                    else //(Error Points mode)
                    {
                        m_stat.VisibleXMin = m_pointsWithErrors[drawPointRangeTargetStartIndex].X;
                    }
                }

                // One slot per point from the start to the end, plus one that leaves room for a
                // bridge coordinate placed first. Scale-break bridging adds two per break.
                // Example: 100 points starting at 40 give 61 slots.
                Int32 retLen = PointCount - drawPointRangeTargetStartIndex + 1;
                if (usesScaleBreaks && m_bContinuousOverScaleBreak && m_axisX.m_scaleBreakPositions != null && 0 < m_axisX.m_scaleBreakPositions.Count)
                {
                    // Room for the bridging points over the scale breaks
                    retLen += m_axisX.m_scaleBreakPositions.Count * 2;
                }
                retVal = new PointFloat[retLen];
                colorSrc = new Int32[retLen];

                // Per-pixel-column summaries of the drawn points, filled only when the line is
                // hidden and handed to cursor tracking at the end.
                List<DataSegmentPosition> receivedDrawnYsageList = new List<DataSegmentPosition>();

                Int32 drawPointIndex = 0;
                // The extremes start at the opposite ends of the double range so that the first
                // real value replaces both.
                Double yValueMin = Double.MaxValue;
                Double yValueMax = Double.MinValue;

                IncludeLastPointInYRange(this, ref yValueMin, ref yValueMax, PointCount - 1);

                double yValue = 0;
                double pointX = 0;
                Int32 visiblePointsCount = 0;
                Boolean stoppedAtRangeEnd = false;

                float xCoord;
                float pixelShift = (float)xPixelShift;
                Double previousPointX = 0;
                float xPixelCoordNow = 0;
                float lastXCoord = 0;

                // A bridge coordinate saved by the previous call at a scale break is emitted
                // first, and drawing resumes at the saved start index. Both values are consumed
                // here, so a bridge is used only once.
                if (0 <= m_sweepingModeBridgeRangeStartIndex)
                {
                    drawPointRangeTargetStartIndex = m_sweepingModeBridgeRangeStartIndex;
                    m_sweepingModeBridgeRangeStartIndex = -1;

                    retVal[0] = m_sweepingModeBridgeCoordinate;
                    colorSrc[0] = m_sweepingModeBridgeCoordinateColor;
                    drawPointIndex = 1;
                }
                
                Boolean dataBreakingEnabled = IsDataBreakingEnabled();
                Double dataBreakingBreakValue = m_dataBreaking.m_dValue;
                
                // Each iteration reads one point from the active array, skips breaking points,
                // tests whether the range has ended, maps the point to pixels, and updates the
                // column summaries and visible Y range.
                for (Int32 pointIndex = drawPointRangeTargetStartIndex; pointIndex < PointCount; ++pointIndex)
                {
                    Int32 colorAtIndex = 0;
                    
                    if (m_pointsType == PointsType.Points)
                    {
                        yValue = m_points[pointIndex].Y;
                        pointX = m_points[pointIndex].X;
                        if (pointPerColored)
                        {
                            colorAtIndex = ((IColorPointInt)m_points[pointIndex]).ColorInt;
                        }
                        // previousPointX comes from the array's previous point even when that
                        // point was skipped by data breaking.
                        if (0 < pointIndex)
                        {
                            previousPointX = m_points[pointIndex - 1].X;
                        }
                    }
                    else //(Error Points mode)
                    {
                        yValue = m_pointsWithErrors[pointIndex].Y;
                        pointX = m_pointsWithErrors[pointIndex].X;
                        if (pointPerColored)
                        {
                            colorAtIndex = ((IColorPointInt)m_pointsWithErrors[pointIndex]).ColorInt;
                        }
                        if (0 < pointIndex)
                        {
                            previousPointX = m_pointsWithErrors[pointIndex - 1].X;
                        }
                    }

                    // Breaking points are skipped entirely: they emit no coordinate, do not count
                    // as visible and do not widen the Y range, which leaves a gap in the drawn
                    // data.
                    if (dataBreakingEnabled)
                    {
                        if (m_dataBreaking.m_bBreakOnNaN)
                        {
                            if (ChartTools.IsNaN(pointX) || ChartTools.IsNaN(yValue))
                            {
                                continue;
                            }
                        }
                        else if (pointX == dataBreakingBreakValue || yValue == dataBreakingBreakValue)
                        {
                            continue;
                        }
                    }

                    // Counted before the range-end test below.
                    visiblePointsCount++;

                    if (0 < pointIndex)
                    {
                        Boolean onScaleBreak = false;
                        // When bridging over scale breaks and the point lies past xMax, the first
                        // point of the next break range is found and mapped into that range's
                        // pixel area. The point and its start index are saved for the next call to
                        // emit first, then the original range values are restored and this range
                        // ends.
                        if (m_bContinuousOverScaleBreak && xMax < pointX)
                        {
                            int nextScaleBreakIndex = m_axisX.m_iActiveBreakIndex + 1;
                            if (m_axisX.m_scaleBreaker != null && nextScaleBreakIndex < m_axisX.m_scaleBreaker.m_scaleBreaks.Count)
                            {
                                ScaleBreakRange range = m_axisX.m_scaleBreaker.m_scaleBreaks[nextScaleBreakIndex];
                                Double xMinOrig = xMin;
                                Double pointXOrig = pointX;

                                xMin = range.FromValue;
                                Int32 startPointIndex = SeekVisibleRangeStartPointIndex(xMin, pointIndex);

                                // The bridge is built only when the next range's first point is at
                                // or after the current point, so drawing never jumps backwards.
                                if (pointIndex <= startPointIndex)
                                {
                                    Double xMaxOrig = xMax;
                                    Double x1Orig = x1;
                                    Double x0Orig = x0;
                                    Double dWidthOrig = dWidth;
                                    xMax = range.ToValue;
                                    x1 = range.Area.Left;
                                    x0 = range.Area.Right;
                                    dWidth = range.Area.Width;

                                    if (m_pointsType == PointsType.Points)
                                    {
                                        pointX = m_points[startPointIndex].X;
                                        yValue = m_points[startPointIndex].Y;
                                    }
                                    else //(Error Points mode)
                                    {
                                        pointX = m_pointsWithErrors[startPointIndex].X;
                                        yValue = m_pointsWithErrors[startPointIndex].Y;
                                    }

                                    Int32 xCoordStart = (Int32)Math.Floor(m_axisX.AlignCoordinateToPixelCenter(xMin, xMin, xMax, pointX, stepXSize, dWidth, x1, x0));
                                    Single yCoordStart = m_axisY.GetCoordFromValue(yValue);

                                    retVal[drawPointIndex].X = xCoordStart;
                                    retVal[drawPointIndex].Y = yCoordStart;

                                    drawPointIndex++;
                                    if (xMax == pointX)
                                    {
                                        m_sweepingModeBridgeCoordinate = retVal[drawPointIndex];
                                        m_sweepingModeBridgeCoordinateColor = colorSrc[drawPointIndex - 1];
                                    }
                                    else
                                    {
                                        m_sweepingModeBridgeCoordinate = retVal[drawPointIndex - 1];
                                        m_sweepingModeBridgeCoordinateColor = colorSrc[drawPointIndex - 1];
                                    }

                                    if (yValue < yValueMin)
                                    {
                                        yValueMin = yValue;
                                    }
                                    if (yValue > yValueMax)
                                    {
                                        yValueMax = yValue;
                                    }

                                    // The next call resumes at this index, right after emitting
                                    // the saved bridge coordinate.
                                    m_sweepingModeBridgeRangeStartIndex = startPointIndex;

                                    xMax = xMaxOrig;
                                    x1 = x1Orig;
                                    x0 = x0Orig;
                                    dWidth = dWidthOrig;
                                }

                                xMin = xMinOrig;
                                pointX = pointXOrig;
                                m_stat.VisibleXMax = pointX;

                                onScaleBreak = true;
                            }
                        }

                        // Drawing goes on until the previous point is at or beyond xMax, so the
                        // first point past the range is still emitted and the line reaches the
                        // plot edge. Example: xMax 100 and X 90, 105, 110 emit 90 and 105 and stop
                        // at 110, with tracking index 1 and last drawn X 105.
                        if (previousPointX >= xMax || onScaleBreak)
                        {
                            m_stat.VisibleXMax = previousPointX;
                            if (m_pointsType == PointsType.Points)
                            {
                                m_lastDrawnPointX = m_points[pointIndex - 1].X;
                            }
                            else //(Error Points mode)
                            {
                                m_lastDrawnPointX = m_pointsWithErrors[pointIndex - 1].X;
                            }
                            m_lastDrawnXCoord = lastXCoord;
                            m_regPointVisibilityTrackingIndex = pointIndex - 1;
                            stoppedAtRangeEnd = true;
                            break;
                        }
                    }

                    // Log scales map the log-transformed position over dWidth minus one pixels.
                    // Linear scales multiply by stepXSize, and reversed axes measure leftward from
                    // x0. Example: x1 40, step 4.49, xMin 0 and X 10 give 84.9.
                    if (xAxisIsInLogMode)
                    {
                        if (xAxisIsReversed)
                        {
                            xCoord = (float)(x0 - (m_axisX.LogApplyBase(pointX) - xZoomLogMin) * (dWidth - 1) / (xZoomLogMax - xZoomLogMin)); // Log reversed scale
                        }
                        else
                        {
                            xCoord = (float)(x1 + (m_axisX.LogApplyBase(pointX) - xZoomLogMin) * (dWidth - 1) / (xZoomLogMax - xZoomLogMin)); // Log scale
                        }
                    }
                    else if (xAxisIsReversed)
                    {
                        xCoord = (float)(x0 - (pointX - xMin) * stepXSize); // Normal, reversed scale
                    }
                    else
                    {
                        xCoord = (float)(x1 + (pointX - xMin) * stepXSize); //Normal scale
                    }

                    // A normal Y scale puts visYMin on the bottom pixel row and grows upward, and
                    // a reversed scale puts it on the top row. Results are truncated to whole
                    // pixels. Example: top 20, height 201 and Y range 0 to 100 give a step of 2,
                    // so Y 25 maps to 20+200-50 = 170.
                    if (yAxisIsInLogMode)
                    {
                        if (yAxisIsReversed)
                        {
                            retVal[drawPointIndex].Y = (int)(yAxisOffsetY + (float)((m_axisY.LogApplyBase(yValue) - m_axisY.m_dLogMinimum) * yAxisRangeTotal / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum))); // Log reversed scale
                        }
                        else
                        {
                            retVal[drawPointIndex].Y = (int)(yAxisOffsetY + plotHeight - 1f - (float)((m_axisY.LogApplyBase(yValue) - m_axisY.m_dLogMinimum) * yAxisRangeTotal / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum))); // Log scale
                        }
                    }
                    else if (yAxisIsReversed)
                    {
                        retVal[drawPointIndex].Y = (int)(yAxisOffsetY - (float)((yValue - visYMin) * -stepYSize)); // Normal, reversed scale
                    }
                    else
                    {
                        retVal[drawPointIndex].Y = (int)(yAxisOffsetY + plotHeight - 1f - (float)((yValue - visYMin) * stepYSize)); // Normal scale
                    }

                    // The scroll pixel shift is added, then the sum is rounded half away from
                    // zero. Negative values need their own branch because an int cast truncates
                    // toward zero. Example: 2.7 gives 3 and -2.7 gives (int)(-3.2) = -3.
                    xPixelCoordNow = xCoord + pixelShift;
                    if (xPixelCoordNow < 0f)
                    {
                        //Round correctly also negative values
                        xPixelCoordNow = (int)(xPixelCoordNow - 0.5);
                    }
                    else
                    {
                        xPixelCoordNow = (int)(xPixelCoordNow + 0.5); //Normal rounding
                    }

                    retVal[drawPointIndex].X = xPixelCoordNow;
                    colorSrc[drawPointIndex] = colorAtIndex;

                    // With the line hidden, consecutive points on the same X pixel merge into one
                    // summary of first, last, minimum and maximum Y and a count; a new pixel
                    // column starts a new entry with its point index. Example: Y 10, 14 and 8 on
                    // pixel 50 give first 10, last 8, min 8, max 14 and count 3.
                    if (!m_bLineVisible)
                    {
                        #region Ensure unique vertical lines in drawn pixel range

                        int visiblePtsIndexTracking = receivedDrawnYsageList.Count - 1;
                        if (0 <= visiblePtsIndexTracking)
                        {
                            DataSegmentPosition segPos = receivedDrawnYsageList[visiblePtsIndexTracking];
                            if (retVal[drawPointIndex].X != segPos.X)
                            {
                                DataSegmentPosition plotDescriptorNew = new DataSegmentPosition();
                                plotDescriptorNew.FirstY = plotDescriptorNew.LastY = plotDescriptorNew.MinY = plotDescriptorNew.MaxY = retVal[drawPointIndex].Y;
                                plotDescriptorNew.X = retVal[drawPointIndex].X;
                                plotDescriptorNew.Count = 1;
                                plotDescriptorNew.Index = pointIndex;

                                receivedDrawnYsageList.Add(plotDescriptorNew);
                            }
                            else
                            {
                                // The merged entry is written back into the list after its fields
                                // are updated.
                                segPos.LastY = retVal[drawPointIndex].Y;
                                if (retVal[drawPointIndex].Y < segPos.MinY)
                                {
                                    segPos.MinY = retVal[drawPointIndex].Y;
                                }
                                if (segPos.MaxY < retVal[drawPointIndex].Y)
                                {
                                    segPos.MaxY = retVal[drawPointIndex].Y;
                                }
                                segPos.Count++;
                                receivedDrawnYsageList[visiblePtsIndexTracking] = segPos;
                            }
                        }
                        else
                        {
                            // The first visible point always opens a new column entry.
                            DataSegmentPosition plotDescriptorNew = new DataSegmentPosition();
                            plotDescriptorNew.FirstY = plotDescriptorNew.LastY = plotDescriptorNew.MinY = plotDescriptorNew.MaxY = retVal[drawPointIndex].Y;
                            plotDescriptorNew.X = retVal[drawPointIndex].X;
                            plotDescriptorNew.Index = pointIndex;
                            plotDescriptorNew.Count = 1;
                        
                            receivedDrawnYsageList.Add(plotDescriptorNew);
                        }

                        #endregion
                    }
                    drawPointIndex++;

                    if (yValue < yValueMin)
                    {
                        yValueMin = yValue;
                    }
                    if (yValue > yValueMax)
                    {
                        yValueMax = yValue;
                    }
                    // Remembered so that a later stop can record the last drawn X pixel.
                    lastXCoord = xCoord;
                }

                if (PointCount > 0 && !stoppedAtRangeEnd)
                {
                    // All the points are drawn, so track the newest point
                    m_lastDrawnPointX = dataXMax;
                    // The loop reached the end without stopping, so tracking points at the newest
                    // point and the next call draws only points added afterwards.
                    m_regPointVisibilityTrackingIndex = PointCount - 1;
                    m_lastDrawnXCoord = lastXCoord;
                }

                // The visible Y range covers the emitted points and whatever
                // IncludeLastPointInYRange adds for the last point.
                m_stat.VisibleYMax = yValueMax;
                m_stat.VisibleYMin = yValueMin;

                m_stat.VisiblePointCount = visiblePointsCount;

                // Shrink the extracted data to match the number of drawn points
                Array.Resize(ref colorSrc, drawPointIndex);
                Array.Resize(ref retVal, drawPointIndex);

                // With the line hidden, the column summaries and the plot edges are stored under
                // the cursor resolver lock: in the XY list for axis index 1 and in the plain list
                // otherwise.
                if (!m_bLineVisible)
                {
                    DataSegmentPosition[] receivedDrawnYSegments = receivedDrawnYsageList.ToArray();
                    lock (m_lockCursorResolverData)
                    {
                        // store the extracted rendering data for cursor tracking tasks
                        GroupedSeriesCursorPositionResolveItems<DataSegmentPosition> rsi = new GroupedSeriesCursorPositionResolveItems<DataSegmentPosition>();
                        rsi.sourceData = receivedDrawnYSegments;
                        rsi.areaLeft = (float)x1;
                        rsi.areaRight = (float)x0;
                        if (axisIndex == 1)
                        {
                            this.m_cursorResolverDataElementsXY.Add(rsi);
                        }
                        else
                        {
                            this.m_cursorResolverDataElements.Add(rsi);
                        }
                    }
                }
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Returns the point at index from the active array, or a NaN pair when data breaking marks
        /// it. An index out of range, a null array or an unknown mode falls through to the base
        /// class.
        /// </summary>
        internal override PointDouble2D GetVisibleDataPointByIndex(int index)
        {
            Boolean usesDataBreaking = (m_dataBreaking != null && m_dataBreaking.m_bEnabled);
            if (m_pointsType == PointsType.Points && m_points != null && 0 <= index && index < this.PointCount)
            {
                if (usesDataBreaking == true)
                {
                    if (m_dataBreaking.m_bBreakOnNaN)
                    {
                        if (Double.IsNaN(m_points[index].X) || Double.IsNaN(m_points[index].Y))
                        {
                            return new PointDouble2D(Double.NaN, Double.NaN);
                        }
                    }
                    else
                    {
                        if (m_points[index].X == m_dataBreaking.m_dValue || m_points[index].Y == m_dataBreaking.m_dValue)
                        {
                            return new PointDouble2D(Double.NaN, Double.NaN);
                        }
                    }
                }

                return new PointDouble2D(m_points[index].X, m_points[index].Y);
            }
            else if (m_pointsType == PointsType.ErrorPoints && m_pointsWithErrors != null && 0 <= index && index < this.PointCount)
            {
                if (usesDataBreaking == true)
                {
                    if (m_dataBreaking.m_bBreakOnNaN)
                    {
                        if (Double.IsNaN(m_pointsWithErrors[index].X) || Double.IsNaN(m_pointsWithErrors[index].Y))
                        {
                            return new PointDouble2D(Double.NaN, Double.NaN);
                        }
                    }
                    else
                    {
                        if (m_pointsWithErrors[index].X == m_dataBreaking.m_dValue || m_pointsWithErrors[index].Y == m_dataBreaking.m_dValue)
                        {
                            return new PointDouble2D(Double.NaN, Double.NaN);
                        }
                    }
                }

                return new PointDouble2D(m_pointsWithErrors[index].X, m_pointsWithErrors[index].Y);
            }

            return base.GetVisibleDataPointByIndex(index);
        }

        #region internal virtual SeriesErrorPoint[] GetErrorPointRenderingData(...)
        /// <summary>
        /// Returns the error points in a visible area, converted to screen coordinates.
        /// </summary>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <param name="width"></param>
        /// <param name="leftOffset"></param>
        /// <param name="rightOffset"></param>
        /// <param name="axisIndex"></param>
        /// <param name="startXLimit"></param>
        /// <param name="extraPointCount"></param>
        /// <returns></returns>
        internal virtual SeriesErrorPoint[] GetErrorPointRenderingData(double xMin, double xMax, Int32 width, Int32 leftOffset, Int32 rightOffset, Int32 axisIndex, Double startXLimit, Int32 extraPointCount)
        {
            // Error-point counterpart of GetRenderingData, with separate tracking fields. It
            // returns SeriesErrorPoint entries whose X and Y are pixel positions and whose error
            // fields are pixel lengths. It has no data breaking, no scale-break bridging and no
            // pixel rounding.
            if (m_axisY == null || m_axisX == null || m_renderer == null)
            {
                return null;// data extraction not possible
            }

            if (this.PointCount < 1)
            {
                return null;// no data to extract
            }

            float plotHeight, yAxisOffsetY;
            m_axisY.GetGraphSegmentTopAndHeight(out yAxisOffsetY, out plotHeight);

            Double xPtStep = 1;
            Double yPtStep = 1;

            Boolean xAxisIsReversed = m_axisX.m_bReversed;
            Boolean yAxisIsReversed = m_axisY.m_bReversed;

            Double x0 = width - rightOffset;
            Double x1 = leftOffset;

            Double dWidth = width - x1 - rightOffset;

            double visYMin = m_axisY.m_dMinimum;
            double visYMax = m_axisY.m_dMaximum;

            Boolean yAxisIsInLogMode = (m_axisY.m_scaleType == ScaleType.Logarithmic);
            Boolean xAxisIsInLogMode = (m_axisX.m_scaleType == ScaleType.Logarithmic);

            double xZoomLogMin = m_axisX.LogApplyBase(xMin);
            double xZoomLogMax = m_axisX.LogApplyBase(xMax);

            // Same step rules as GetRenderingData; zero ranges keep a step of 1.
            if (xMax - xMin != 0)
            {
                xPtStep = (width - 1 - leftOffset - rightOffset) / (xMax - xMin);
            }
            if (visYMax - visYMin != 0)
            {
                yPtStep = (plotHeight - 1f) / (visYMax - visYMin);
            }

            // Scale break ranges replace the area and range for axis index 0, as in
            // GetRenderingData.
            if (axisIndex == 0 && m_axisX.m_seriesAccessScaleBreakRange != null && m_axisX.m_scaleBreaker != null)
            {
                x1 = m_axisX.m_seriesAccessScaleBreakRange.Area.Left;
                x0 = m_axisX.m_seriesAccessScaleBreakRange.Area.Right;
                xPtStep = m_axisX.m_scaleBreaker.m_scaler.PixelsPerValue;
                dWidth = m_axisX.m_seriesAccessScaleBreakRange.Area.Width;
                xMin = m_axisX.m_seriesAccessScaleBreakRange.FromValue;
                xMax = m_axisX.m_seriesAccessScaleBreakRange.ToValue;
            }

            Int32 drawPointRangeTargetStartIndex = -1;
            SeriesErrorPoint[] retVal = null;
            double yAxisRangeTotal = plotHeight - 1;

            lock (m_movingWindowLockPoint)
            {
                #region Move initial points over non-visible graph area

                double localMinX = xMin;
                if (startXLimit > localMinX)
                {
                    localMinX = startXLimit;
                }

                // When the last error point lies below the lower limit there is no new data and
                // null is returned.
                if (m_pointsWithErrors[PointCount - 1].X < localMinX)
                {
                    return null; // No new data is available
                }

                // A tracking index of -1 triggers a seek from the later of the lower limit and the
                // last drawn error point X; otherwise extraction resumes after the last emitted
                // error point.
                if (m_errPointVisibilityTrackingIndex == -1)
                {
                    if (m_lastDrawnErrorPointX > localMinX)
                    {
                        localMinX = m_lastDrawnErrorPointX;
                    }
                    Int32 searchStartindex = m_errPointCentricMinX;
                    if (axisIndex == 1)
                    {
                        searchStartindex = m_errPointCentricMinXY;
                    }
                    drawPointRangeTargetStartIndex = SeekVisibleRangeStartPointIndex(localMinX, searchStartindex);
                }
                else
                {
                    drawPointRangeTargetStartIndex = m_errPointVisibilityTrackingIndex + 1;
                }

                // Steps back extraPointCount points, never below 0, without the scale-break
                // exception used for plain points.
                drawPointRangeTargetStartIndex -= Math.Min(drawPointRangeTargetStartIndex, extraPointCount);

                if (drawPointRangeTargetStartIndex < 0)
                {
                    return null;
                }

                // Stores the start as the search hint for this axis index.
                if (axisIndex == 1)
                {
                    m_errPointCentricMinXY = drawPointRangeTargetStartIndex;
                }
                else
                {
                    m_errPointCentricMinX = drawPointRangeTargetStartIndex;
                }
                
                #endregion

                m_stat.PointCount = this.PointCount;
                if (drawPointRangeTargetStartIndex <= PointCount - 1)
                {
                    m_stat.VisibleXMin = m_pointsWithErrors[drawPointRangeTargetStartIndex].X;
                }

                // One slot per point from the start to the end, plus one; the array is trimmed to
                // the emitted count at the end.
                retVal = new SeriesErrorPoint[PointCount - drawPointRangeTargetStartIndex + 1];

                Double yValueMin = Double.MaxValue;
                Double yValueMax = Double.MinValue;

                IncludeLastPointInYRange(this, ref yValueMin, ref yValueMax, PointCount - 1);

                float xCoord = 0;
                double yValue = 0;
                Int32 drawPointIndex = 0;
                Int32 visiblePointsCount = 0;
                Boolean stoppedAtRangeEnd = false;

                for (Int32 pointIndex = drawPointRangeTargetStartIndex; pointIndex < PointCount; ++pointIndex)
                {
                    visiblePointsCount ++;

                    yValue = m_pointsWithErrors[pointIndex].Y;

                    // Stops once the previous point lies strictly beyond xMax, so one point past
                    // the range is still emitted. Example: xMax 50 and X 40, 55, 60 emit 40 and 55
                    // and track index 1.
                    if (pointIndex > 0 && m_pointsWithErrors[pointIndex - 1].X > xMax)
                    {
                        m_stat.VisibleXMax = m_pointsWithErrors[pointIndex - 1].X;
                        m_lastDrawnErrorPointX = m_pointsWithErrors[pointIndex - 1].X;
                        m_errPointVisibilityTrackingIndex = pointIndex - 1;
                        stoppedAtRangeEnd = true;
                        break;
                    }

                    // In log mode each error end is mapped to pixels and stored as a distance from
                    // the center. In linear mode the error is multiplied by pixels per unit and
                    // negated on a reversed axis. Example: an error of 2 at 4.49 pixels per unit
                    // becomes 8.98 pixels.
                    if (xAxisIsInLogMode)
                    {
                        if (xAxisIsReversed)
                        {
                            xCoord = (float)(x0 - (m_axisX.LogApplyBase(m_pointsWithErrors[pointIndex].X) - xZoomLogMin) * (dWidth - 1) / (xZoomLogMax - xZoomLogMin)); // Log reversed scale
                            retVal[drawPointIndex].ErrorXMinus = xCoord - (float)(x0 - (m_axisX.LogApplyBase(m_pointsWithErrors[pointIndex].X - m_pointsWithErrors[pointIndex].ErrorXMinus) - xZoomLogMin) * (dWidth - 1) / (xZoomLogMax - xZoomLogMin));
                            retVal[drawPointIndex].ErrorXPlus = (float)(x0 - (m_axisX.LogApplyBase(m_pointsWithErrors[pointIndex].X + m_pointsWithErrors[pointIndex].ErrorXPlus) - xZoomLogMin) * (dWidth - 1) / (xZoomLogMax - xZoomLogMin)) - xCoord;
                        }
                        else
                        {
                            xCoord = (float)(x1 + (m_axisX.LogApplyBase(m_pointsWithErrors[pointIndex].X) - xZoomLogMin) * (dWidth - 1) / (xZoomLogMax - xZoomLogMin)); // Log scale
                            retVal[drawPointIndex].ErrorXMinus = xCoord - (float)(x1 + (m_axisX.LogApplyBase(m_pointsWithErrors[pointIndex].X - m_pointsWithErrors[pointIndex].ErrorXMinus) - xZoomLogMin) * (dWidth - 1) / (xZoomLogMax - xZoomLogMin));
                            retVal[drawPointIndex].ErrorXPlus = (float)(x1 + (m_axisX.LogApplyBase(m_pointsWithErrors[pointIndex].X + m_pointsWithErrors[pointIndex].ErrorXPlus) - xZoomLogMin) * (dWidth - 1) / (xZoomLogMax - xZoomLogMin)) - xCoord;
                        }
                    }
                    else if (xAxisIsReversed)
                    {
                        xCoord = (float)(x0 - (m_pointsWithErrors[pointIndex].X - xMin) * xPtStep); // Normal, reversed scale
                        retVal[drawPointIndex].ErrorXMinus = (float)(m_pointsWithErrors[pointIndex].ErrorXMinus * -xPtStep);
                        retVal[drawPointIndex].ErrorXPlus = (float)(m_pointsWithErrors[pointIndex].ErrorXPlus * -xPtStep);
                    }
                    else
                    {
                        xCoord = (float)(x1 + (m_pointsWithErrors[pointIndex].X - xMin) * xPtStep); // Normal scale
                        retVal[drawPointIndex].ErrorXMinus = (float)(m_pointsWithErrors[pointIndex].ErrorXMinus * xPtStep);
                        retVal[drawPointIndex].ErrorXPlus = (float)(m_pointsWithErrors[pointIndex].ErrorXPlus * xPtStep);
                    }

                    // Y errors follow the same idea. In log mode the minus length is the pixel
                    // offset of Y minus error from the center, and the plus length is the center
                    // minus the pixel of Y plus error. Linear errors scale by yPtStep. Example: a
                    // step of 2 and an error of 3 give 6 pixels.
                    if (yAxisIsInLogMode)
                    {
                        double logMin = m_axisY.m_dLogMinimum;
                        double logMax = m_axisY.m_dLogMaximum;
                        if (yAxisIsReversed)
                        {
                            retVal[drawPointIndex].Y = yAxisOffsetY + (float)((m_axisY.LogApplyBase(yValue) - logMin) * yAxisRangeTotal / (logMax - logMin)); // Log reversed scale
                            retVal[drawPointIndex].ErrorYMinus = yAxisOffsetY + (float)((m_axisY.LogApplyBase(yValue - m_pointsWithErrors[pointIndex].ErrorYMinus) - logMin) * yAxisRangeTotal / (logMax - logMin)) - retVal[drawPointIndex].Y;
                            retVal[drawPointIndex].ErrorYPlus = retVal[drawPointIndex].Y - (yAxisOffsetY + (float)((m_axisY.LogApplyBase(yValue + m_pointsWithErrors[pointIndex].ErrorYPlus) - logMin) * yAxisRangeTotal / (logMax - logMin)));
                        }
                        else
                        {
                            retVal[drawPointIndex].Y = yAxisOffsetY + plotHeight - 1f - (float)((m_axisY.LogApplyBase(yValue) - logMin) * yAxisRangeTotal / (logMax - logMin)); // Log scale
                            retVal[drawPointIndex].ErrorYMinus = yAxisOffsetY + plotHeight - 1f - (float)((m_axisY.LogApplyBase(yValue - m_pointsWithErrors[pointIndex].ErrorYMinus) - logMin) * yAxisRangeTotal / (logMax - logMin)) - retVal[drawPointIndex].Y;
                            retVal[drawPointIndex].ErrorYPlus = retVal[drawPointIndex].Y - (yAxisOffsetY + plotHeight - 1f - (float)((m_axisY.LogApplyBase(yValue + m_pointsWithErrors[pointIndex].ErrorYPlus) - logMin) * yAxisRangeTotal / (logMax - logMin)));
                        }
                    }
                    else if (yAxisIsReversed)
                    {
                        retVal[drawPointIndex].Y = yAxisOffsetY - (float)((yValue - visYMin) * -yPtStep); // Normal, reversed scale
                        retVal[drawPointIndex].ErrorYMinus = m_pointsWithErrors[pointIndex].ErrorYMinus * -yPtStep;
                        retVal[drawPointIndex].ErrorYPlus = m_pointsWithErrors[pointIndex].ErrorYPlus * -yPtStep;
                    }
                    else
                    {
                        retVal[drawPointIndex].Y = yAxisOffsetY + plotHeight - 1f - (float)((yValue - visYMin) * yPtStep); // Normal scale
                        retVal[drawPointIndex].ErrorYMinus = m_pointsWithErrors[pointIndex].ErrorYMinus * yPtStep;
                        retVal[drawPointIndex].ErrorYPlus = m_pointsWithErrors[pointIndex].ErrorYPlus * yPtStep;
                    }

                    retVal[drawPointIndex].X = xCoord;
                    drawPointIndex++;

                    if (yValue < yValueMin)
                    {
                        yValueMin = yValue;
                    }
                    if (yValue > yValueMax)
                    {
                        yValueMax = yValue;
                    }
                }

                // With no stop, tracking moves to the newest error point so later calls draw only
                // newer data.
                if (PointCount > 0 && !stoppedAtRangeEnd)
                {
                    // All the points are drawn, so track the newest point
                    m_lastDrawnErrorPointX = m_pointsWithErrors[PointCount - 1].X;
                    m_errPointVisibilityTrackingIndex = PointCount - 1;
                }

                m_stat.VisibleYMax = yValueMax;
                m_stat.VisibleYMin = yValueMin;

                m_stat.VisiblePointCount = visiblePointsCount;

                // Shrink the extracted data to match the number of drawn points
                Array.Resize(ref retVal, drawPointIndex);
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// After the base release, the error-point hints and trackers are reset so the next
        /// extraction seeks from scratch. The tracked segment lists are emptied, the regression is
        /// marked stale and the scale index and bridge start are reset.
        /// </summary>
        internal override void FreeDrawData(bool afterScaleBreakageChanged = false)
        {
            base.FreeDrawData(afterScaleBreakageChanged);

            m_errPointCentricMinX = 0;
            m_errPointCentricMinXY = 0;
            m_errPointVisibilityTrackingIndex = -1;
            m_lastDrawnErrorPointX = 0;
            m_dScrollModeDataRemainLimit = Double.MinValue;
            FreeRenderingDataVisibilityTrackers();
            m_bNewRegSolveNeeded = true;

            m_lastScalePointIndex = -1;
            m_sweepingModeBridgeRangeStartIndex = -1;
        }

        /// <summary>
        /// Empties the four segment handle lists, leaving them allocated for reuse.
        /// </summary>
        private void FreeRenderingDataVisibilityTrackers()
        {
            ExtensionsClass.ClearIfNotNull(m_receivedDrawnXSegments);
            ExtensionsClass.ClearIfNotNull(m_receivedDrawnYSegments);
            ExtensionsClass.ClearIfNotNull(m_receivedDrawnPointSegments);
            ExtensionsClass.ClearIfNotNull(m_receivedDrawnErrorBarPoints);
        }

        #region public override Boolean GetMinMaxFromXRange(out Double, out Double, Double, Double, Boolean)
        /// <summary>
        /// Scans from the seek result for xRangeMin, or from index 0 when the seek returns -1,
        /// until X exceeds xRangeMax. Zero Y values are skipped when ignoreZeros is set. It always
        /// returns true; if no value qualified, yMin stays Double.MaxValue and yMax
        /// Double.MinValue. Example: Y 0, 4, -2 with ignoreZeros gives -2 and 4.
        /// </summary>
        public override Boolean GetMinMaxFromXRange(out Double yMin, out Double yMax, Double xRangeMin, Double xRangeMax, Boolean ignoreZeros )
        {
            Int32 drawPointRangeTargetStartIndex = SeekVisibleRangeStartPointIndex(xRangeMin, 0);
            if (drawPointRangeTargetStartIndex < 0)
            {
                drawPointRangeTargetStartIndex = 0;
            }

            Double yValueMin = Double.MaxValue;
            Double yValueMax = Double.MinValue;

            Double currentVal;
            if (m_pointsType == PointsType.Points)
            {
                for (Int32 i = drawPointRangeTargetStartIndex; i < PointCount; i++)
                {
                    // The scan stops at the first point past the range, which relies on ascending
                    // X.
                    if (m_points[i].X > xRangeMax)
                    {
                        break;
                    }

                    currentVal = m_points[i].Y;
                    if (ignoreZeros && currentVal == 0)
                    {
                        continue;
                    }

                    if (currentVal > yValueMax)
                    {
                        yValueMax = currentVal;
                    }
                    if (currentVal < yValueMin)
                    {
                        yValueMin = currentVal;
                    }
                }
            }
            else //(Error Points mode)
            {
                for (Int32 i = drawPointRangeTargetStartIndex; i < PointCount; i++)
                {
                    if (m_pointsWithErrors[i].X > xRangeMax)
                    {
                        break;
                    }

                    currentVal = m_pointsWithErrors[i].Y;
                    if (ignoreZeros && currentVal == 0)
                    {
                        continue;
                    }

                    if (currentVal > yValueMax)
                    {
                        yValueMax = currentVal;
                    }
                    if (currentVal < yValueMin)
                    {
                        yValueMin = currentVal;
                    }
                }
            }

            yMin = yValueMin;
            yMax = yValueMax;
            return true;
        }
        #endregion

        #region public override Boolean GetMinMaxFromXRangeIgnoreValue(out Double, out Double, Double, Double, Double)
        /// <summary>
        /// Same scan as GetMinMaxFromXRange, but Y values exactly equal to dIgnoreValue are
        /// skipped. A NaN ignore value never matches, because NaN compares unequal to everything.
        /// </summary>
        public override Boolean GetMinMaxFromXRangeIgnoreValue(out Double yMin, out Double yMax, Double xRangeMin, Double xRangeMax, Double dIgnoreValue)
        {
            Int32 drawPointRangeTargetStartIndex = SeekVisibleRangeStartPointIndex(xRangeMin, 0);
            if (drawPointRangeTargetStartIndex < 0)
            {
                drawPointRangeTargetStartIndex = 0;
            }

            Double yValueMin = Double.MaxValue;
            Double yValueMax = Double.MinValue;

            Double currentVal;
            if (m_pointsType == PointsType.Points)
            {
                for (Int32 i = drawPointRangeTargetStartIndex; i < PointCount; i++)
                {
                    if (m_points[i].X > xRangeMax)
                    {
                        break;
                    }

                    currentVal = m_points[i].Y;
                    if (currentVal == dIgnoreValue)
                    {
                        continue;
                    }

                    if (currentVal > yValueMax)
                    {
                        yValueMax = currentVal;
                    }
                    if (currentVal < yValueMin)
                    {
                        yValueMin = currentVal;
                    }
                }
            }
            else //(Error Points mode)
            {
                for (Int32 i = drawPointRangeTargetStartIndex; i < PointCount; i++)
                {
                    if (m_pointsWithErrors[i].X > xRangeMax)
                    {
                        break;
                    }

                    currentVal = m_pointsWithErrors[i].Y;
                    if (currentVal == dIgnoreValue)
                    {
                        continue;
                    }

                    if (currentVal > yValueMax)
                    {
                        yValueMax = currentVal;
                    }
                    if (currentVal < yValueMin)
                    {
                        yValueMin = currentVal;
                    }
                }
            }

            yMin = yValueMin;
            yMax = yValueMax;
            return true;
        }
        #endregion

        /// <summary>
        /// Collects DrawData from the first entry of each per-scale-range X list, the combined
        /// lists and the series' own lists, and asks the renderer for each one's first X
        /// coordinate. It returns the smallest coordinate on a normal axis or the largest on a
        /// reversed one. The result is false when no record yields a coordinate.
        /// </summary>
        internal bool AxisXYNewCoordTo(AxisX axis, out float coord) 
        {
            bool isInOrder = !axis.m_bReversed;

            float minCoord = Single.MaxValue;
            float maxCoord = Single.MinValue;

            float currentCoordValue;

            List<DrawData> allRecords = new List<DrawData>();

            if (m_xaxisOverScaleRanges != null && m_xaxisOverScaleRanges.Count > 0)
            {
                if (m_xaxisOverScaleRanges[0].m_receivedDrawnXSegments != null)
                {
                    allRecords.AddRange(m_xaxisOverScaleRanges[0].m_receivedDrawnXSegments);
                }
            }
            if (m_xyaxisOverScaleRanges != null)
            {
                allRecords.AddRange(m_xyaxisOverScaleRanges);
            }
            if (m_yaxisOverScaleRanges != null && m_yaxisOverScaleRanges.Count > 0)
            {
                if (m_yaxisOverScaleRanges[0].m_receivedDrawnXSegments != null)
                {
                    allRecords.AddRange(m_yaxisOverScaleRanges[0].m_receivedDrawnXSegments);
                }
            }
            if (m_yxaxisOverScaleRanges != null)
            {
                allRecords.AddRange(m_yxaxisOverScaleRanges);
            }

            if (m_receivedDrawnYSegments != null)
            {
                allRecords.AddRange(m_receivedDrawnYSegments);
            }
            if (m_receivedDrawnXSegments != null)
            {
                allRecords.AddRange(m_receivedDrawnXSegments);
            }
            if (m_receivedDrawnPointSegments != null)
            {
                allRecords.AddRange(m_receivedDrawnPointSegments);
            }
            if (m_receivedDrawnErrorBarPoints != null)
            {
                allRecords.AddRange(m_receivedDrawnErrorBarPoints);
            }

            for (Int32 locationIndex = 0; locationIndex < allRecords.Count; ++locationIndex)
            {
                DrawData tempDescriptor = allRecords[locationIndex];
                
                if (m_renderer.m_rd.GetFirstXCoord(tempDescriptor, out currentCoordValue))
                {
                    if (isInOrder == true)
                    {
                        if (currentCoordValue < minCoord)
                        {
                            minCoord = currentCoordValue;
                        }
                    }
                    else
                    {
                        if (currentCoordValue > maxCoord)
                        {
                            maxCoord = currentCoordValue;
                        }
                    }
                }
            }

            if (isInOrder == true)
            {
                coord = minCoord;
                // The result is true only if some record replaced the starting sentinel.
                return (coord < float.MaxValue);
            }
            coord = maxCoord;
            return (coord > float.MinValue);
        }

        #region public Boolean SolveNearestDataPointByCoord(Int32, Int32, out Double, out Double, out Int32)
        /// <summary>
        /// Solves the nearest data point by coordinate.
        /// </summary>
        /// <param name="xCoordinate">The x coordinate describing the range.</param>
        /// <param name="yCoordinate">The y coordinate describing the range.</param>
        /// <param name="nearestPointXValue">The current nearest point to the selected location.</param>
        /// <param name="nearestPointYValue">Nearest point y value.</param>
        /// <param name="nearestIndex">The Index of the data point in the series.</param>
        /// <returns>True, if any point is found. Otherwise false.</returns>
        public Boolean SolveNearestDataPointByCoord(Int32 xCoordinate, Int32 yCoordinate, out Double nearestPointXValue, out Double nearestPointYValue, out Int32 nearestIndex)
        {
            // The outputs default to -1 and 0. The result is false when axes or renderer are
            // missing or when either pixel coordinate cannot be converted to an axis value;
            // otherwise the values are passed to the value-based solve.
            nearestIndex = -1;
            nearestPointXValue = 0;
            nearestPointYValue = 0;

            if (m_axisX == null || m_axisY == null)
            {
                return false;
            }

            if (m_renderer == null)
            {
                return false;
            }

            double xVal = 0;
            Boolean xValOk = m_axisX.CoordToValue(xCoordinate, out xVal, false, true);
            double yVal = 0;
            Boolean yValOk = m_axisY.CoordToValue(yCoordinate, out yVal, true);

            if (xValOk == false || yValOk == false)
            {
                return false;
            }

            return SolveNearestDataPointByValue(xVal, yVal, out nearestPointXValue, out nearestPointYValue, out nearestIndex);
        }
        #endregion

        #region public Boolean SolveNearestDataPointByValue(Double, Double, out Double, out Double, out Int32)
        /// <summary>
        /// Solves the nearest series data point by given values.
        /// </summary>
        /// <param name="xValue"></param>
        /// <param name="yValue"></param>
        /// <param name="nearestPointXValue"></param>
        /// <param name="nearestPointYValue"></param>
        /// <param name="nearestIndex"></param>
        /// <returns></returns>
        public Boolean SolveNearestDataPointByValue(Double xValue, Double yValue, out Double nearestPointXValue, out Double nearestPointYValue, out Int32 nearestIndex)
        {
            // Hands the current mode and both arrays to the general overload, which picks the
            // array to search.
            return SolveNearestDataPointByValue(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, m_points, m_pointsWithErrors);
        }
        #endregion

        #region public override LineSeriesValueSolveResult SolveYValueAtXValue(Double)

        /// <summary>
        /// Binary search over ascending X. An exact hit returns the Y span of all points sharing
        /// that X. Otherwise the search narrows to two neighbours, interpolates Y linearly at x and
        /// reports the nearer point's index. Outside the data, Points mode reports NoPointsFound
        /// with NaN, while error-point mode returns the first or last point.
        /// </summary>
        public override LineSeriesValueSolveResult SolveYValueAtXValue(Double x)
        {
            #region Binary search based implementation

            LineSeriesValueSolveResult result;

            // An empty series or a NaN x cannot be searched, so the result carries NoPointsFound.
            if (PointCount < 1 || ChartTools.IsNaN(x))
            {
                result = new LineSeriesValueSolveResult();
                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return result;
            }

            result = new LineSeriesValueSolveResult();
            result.SolveStatus = LineSeriesSolveStatus.OK;

            double xVal;

            Int32 _leftIndex = 0;
            Int32 _rightIndex = PointCount - 1;

            Int32 _middleIndex;
            // protection is needed in case runtimed code is accessed from another thread
            lock (m_movingWindowLockPoint)
            {
                while (true) // Find the matching point
                {
                    // The midpoint is rounded down, so once left and right are adjacent the
                    // midpoint equals left and the neighbour branch below ends the search.
                    _middleIndex = (_leftIndex + _rightIndex)/2;
                    if (m_pointsType == PointsType.ErrorPoints)
                    {
                        xVal = m_pointsWithErrors[_middleIndex].X;
                    }
                    else
                    {
                        xVal = m_points[_middleIndex].X;
                    }

                    // An exact hit stops immediately; the equal-X helper then widens YMin and YMax
                    // over any neighbours with the same X.
                    if (xVal == x)
                    {
                        result.NearestX = xVal;
                        result.NearestDataPointIndex = _middleIndex;
                        SetYValuesForEquallyPlacedPoints(_middleIndex, ref result);
                        return result;
                    }

                    // Reached when the window has shrunk to one or two points. Example with X 0,
                    // 10, 20, 30 and x 14: the window narrows to indexes 1 and 2, X 20 is not
                    // equal to x, and X 10 is closer, so the middle stays 1.
                    if (_middleIndex == _leftIndex)
                    {
                        Double p1X, p2X, p1Y, p2Y;
                        if ((_leftIndex + 1) == _rightIndex)
                        {
                            Double match = 0;
                            Double oneLower = 0;
                            if (m_pointsType == PointsType.ErrorPoints)
                            {
                                match = m_pointsWithErrors[_rightIndex].X;
                                oneLower = m_pointsWithErrors[_middleIndex].X;
                            }
                            else
                            {
                                match = m_points[_rightIndex].X;
                                oneLower = m_points[_middleIndex].X;
                            }

                            if (match == x)
                            {
                                result.NearestX = x;
                                result.NearestDataPointIndex = _rightIndex;
                                if (m_pointsType == PointsType.ErrorPoints)
                                {
                                    result.YMin = result.YMax = m_pointsWithErrors[_rightIndex].Y;
                                }
                                else
                                {
                                    result.YMin = result.YMax = m_points[_rightIndex].Y;
                                }
                                return result;
                            }

                            // Takes the right point as the base when it is strictly closer to x;
                            // on a tie the left point is kept.
                            if (Math.Abs(match - x) < Math.Abs(oneLower - x))
                            {
                                _middleIndex = _rightIndex;
                            }
                        }

                        var rightIndex = (PointCount - 1);
                        if (m_pointsType == PointsType.ErrorPoints)
                        {
                            // When the base lies below x, the segment to the next point is
                            // interpolated; with no next point, x lies past the end and the last
                            // point is returned.
                            if (m_pointsWithErrors[_middleIndex].X < x)
                            {
                                p1X = m_pointsWithErrors[_middleIndex].X;
                                p1Y = m_pointsWithErrors[_middleIndex].Y;
                                if (_middleIndex < rightIndex)
                                {
                                    p2X = m_pointsWithErrors[_middleIndex + 1].X;
                                    p2Y = m_pointsWithErrors[_middleIndex + 1].Y;

                                    result = GetPointAtValueAlignedToLine(x, result, p1X, p1Y, p2X, p2Y);

                                    if (Math.Abs(p1X - x) < Math.Abs(p2X - x))
                                    {
                                        result.NearestDataPointIndex = _middleIndex;
                                    }
                                    else
                                    {
                                        result.NearestDataPointIndex = _middleIndex + 1;
                                    }

                                    return result;
                                }

                                // Just Right
                                result.NearestX = m_pointsWithErrors[rightIndex].X;
                                result.YMin = result.YMax = m_pointsWithErrors[rightIndex].Y;
                                result.NearestDataPointIndex = rightIndex;
                                return result;
                            }

                            // When the base lies above x, the segment from the previous point is
                            // interpolated; at index 0, x lies before all data and the first point
                            // is returned.
                            if (0 < _middleIndex)
                            {
                                p1X = m_pointsWithErrors[_middleIndex - 1].X;
                                p1Y = m_pointsWithErrors[_middleIndex - 1].Y;
                                p2X = m_pointsWithErrors[_middleIndex].X;
                                p2Y = m_pointsWithErrors[_middleIndex].Y;

                                result = GetPointAtValueAlignedToLine(x, result, p1X, p1Y, p2X, p2Y);

                                if (Math.Abs(p1X - x) < Math.Abs(p2X - x))
                                {
                                    result.NearestDataPointIndex = _middleIndex - 1;
                                }
                                else
                                {
                                    result.NearestDataPointIndex = _middleIndex;
                                }

                                return result;
                            }

                            // Most left
                            result.NearestX = m_pointsWithErrors[0].X;
                            result.YMin = result.YMax = m_pointsWithErrors[0].Y;
                            result.NearestDataPointIndex = 0;
                            return result;
                        }

                        Double points_X;
                        Double points_Y;
                        {
                            // Continuing the example, X[1] = 10 lies below 14, so Y is
                            // interpolated between points 1 and 2 at 40 percent of the way, and
                            // index 1 is reported as nearest.
                            points_X = m_points[_middleIndex].X;
                            points_Y = m_points[_middleIndex].Y;
                            if (points_X < x)
                            {
                                p1X = points_X;
                                p1Y = points_Y;
                                if (_middleIndex < rightIndex)
                                {
                                    p2X = m_points[_middleIndex + 1].X;
                                    p2Y = m_points[_middleIndex + 1].Y;

                                    result = GetPointAtValueAlignedToLine(x, result, p1X, p1Y, p2X, p2Y);

                                    if (Math.Abs(p1X - x) < Math.Abs(p2X - x))
                                    {
                                        result.NearestDataPointIndex = _middleIndex;
                                    }
                                    else
                                    {
                                        result.NearestDataPointIndex = _middleIndex + 1;
                                    }

                                    return result;
                                }

                                // Just Right
                                result.NearestX = double.NaN;
                                // In Points mode x beyond the last point gives NoPointsFound
                                // instead of clamping to the last point.
                                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                                return result;
                            }
                            else //points_X > x
                            {
                                if (0 < _middleIndex)
                                {
                                    p1X = m_points[_middleIndex - 1].X;
                                    p1Y = m_points[_middleIndex - 1].Y;
                                    p2X = m_points[_middleIndex].X;
                                    p2Y = m_points[_middleIndex].Y;

                                    result = GetPointAtValueAlignedToLine(x, result, p1X, p1Y, p2X, p2Y);

                                    if (Math.Abs(p1X - x) < Math.Abs(p2X - x))
                                    {
                                        result.NearestDataPointIndex = _middleIndex - 1;
                                    }
                                    else
                                    {
                                        result.NearestDataPointIndex = _middleIndex;
                                    }

                                    return result;

                                }
                                else
                                {
                                    // Most left
                                    result.NearestX = double.NaN;
                                    // In Points mode x before the first point gives NoPointsFound
                                    // as well.
                                    result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                                    return result;
                                }
                            }
                        }
                    }

                    // Narrowing keeps x between the values at left and right.
                    if (xVal < x)
                    {
                        _leftIndex = _middleIndex;
                    }
                    else if (x < xVal)
                    {
                        _rightIndex = _middleIndex;
                    }   
                }
            }

            #endregion
        }

        /// <summary>
        /// Linear interpolation between the two points, with YMin and YMax both set to the result.
        /// When the points share an X, the midpoint of their Y values is used instead. Example:
        /// (10, 4) and (20, 8) at x 14 give 4 + 0.4*4 = 5.6.
        /// </summary>
        private static LineSeriesValueSolveResult GetPointAtValueAlignedToLine(Double x, LineSeriesValueSolveResult result, double p1X, double p1Y, double p2X, double p2Y)
        {
            Double deltaX = p2X - p1X;
            Double deltaY = p2Y - p1Y;

            result.NearestX = x;
            if (deltaX != 0)
            {
                result.YMin = result.YMax = p1Y + (x - p1X) / deltaX * deltaY;
            }
            else
            {
                result.YMin = result.YMax = p1Y + (deltaY / 2.0);
            }
            return result;
        }

        /// <summary>
        /// Walks backward from the index, then forward, over all points with exactly the same X,
        /// collecting their smallest and largest Y. Example: X 5, 5, 5 with Y 1, 7, 3 give YMin 1
        /// and YMax 7, so a vertical run reports its full span.
        /// </summary>
        private void SetYValuesForEquallyPlacedPoints(Int32 equalPointIndex, ref LineSeriesValueSolveResult results)
        {
            if (m_pointsType == PointsType.ErrorPoints)
            {
                Double x0 = m_pointsWithErrors[equalPointIndex].X;
                results.YMax = Double.MinValue;
                results.YMin = Double.MaxValue;

                Int32 index = equalPointIndex;
                while (0 <= index && m_pointsWithErrors[index].X == x0)
                {
                    if (results.YMax < m_pointsWithErrors[index].Y)
                    {
                        results.YMax = m_pointsWithErrors[index].Y;
                    }
                    if (m_pointsWithErrors[index].Y < results.YMin)
                    {
                        results.YMin = m_pointsWithErrors[index].Y;
                    }
                    --index;
                }

                index = equalPointIndex + 1;
                while (index < PointCount && m_pointsWithErrors[index].X == x0)
                {
                    if (results.YMax < m_pointsWithErrors[index].Y)
                    {
                        results.YMax = m_pointsWithErrors[index].Y;
                    }
                    if (m_pointsWithErrors[index].Y < results.YMin)
                    {
                        results.YMin = m_pointsWithErrors[index].Y;
                    }
                    ++index;
                }
            }
            else
            {
                Double x0 = m_points[equalPointIndex].X;
                results.YMax = Double.MinValue;
                results.YMin = Double.MaxValue;

                Int32 index = equalPointIndex;
                while (0 <= index && m_points[index].X == x0)
                {
                    if (results.YMax < m_points[index].Y)
                    {
                        results.YMax = m_points[index].Y;
                    }
                    if (m_points[index].Y < results.YMin)
                    {
                        results.YMin = m_points[index].Y;
                    }
                    --index;
                }

                index = equalPointIndex + 1;
                while (index < PointCount && m_points[index].X == x0)
                {
                    if (results.YMax < m_points[index].Y)
                    {
                        results.YMax = m_points[index].Y;
                    }
                    if (m_points[index].Y < results.YMin)
                    {
                        results.YMin = m_points[index].Y;
                    }
                    ++index;
                }
            }
        }
        #endregion

        #region [OnDeserialized]
        /// <summary>
        /// Deserialization does not run field initializers, so the fields marked NonSerialized are
        /// restored here. The tracking index and limit get their defaults, the segment lists are
        /// created fresh and a new regression solve is marked as needed.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_errPointVisibilityTrackingIndex = -1;
            m_dScrollModeDataRemainLimit = Double.MinValue;
            m_receivedDrawnXSegments = new List<DrawData>();
            m_receivedDrawnYSegments = new List<DrawData>();
            m_receivedDrawnPointSegments = new List<DrawData>();
            m_receivedDrawnErrorBarPoints = new List<DrawData>();
            m_bNewRegSolveNeeded = true;
        }
        #endregion

        #region public override Boolean LoadFromCSV(String, SeparatorCSV)
        
        /// <summary>
        /// Returns false for a rejected file name. Otherwise each line is split on the decoded
        /// separator and parsed into a point for the current mode. On success the whole active
        /// array is replaced through the Points or PointsWithErrors setter, and the other mode's
        /// data is left alone.
        /// </summary>
        public override Boolean LoadFromCSV(String file, SeparatorCSV separator)
        {
            if (!ChartTools.IsFileNameOk(file))
            {
                return false;
            }

            char cSeparator;
             char cDecimalSeparator;
            ChartTools.DecodeSeparatorCSV(separator, out cSeparator, out cDecimalSeparator);

            ChartTools.ReadingLineOfTextCallback callback = null;
            List<SeriesPoint> lsPoints = new List<SeriesPoint>();
            List<SeriesErrorPoint> lsPointsWithErrors = new List<SeriesErrorPoint>();

            if (m_pointsType == PointsType.Points)
            {
                callback = delegate(String line)
                {
                    String[] elements = line.Split(new Char[] { cSeparator });                    
                    // Plain rows must have exactly two fields; any other count makes the callback
                    // report false for that line.
                    if (elements.Length != 2)
                    {
                        return false;
                    }

                         SeriesPoint _pnt = new SeriesPoint();
                        _pnt.X = ChartTools.GetDoubleValueFromCSV(elements[0]);
                        _pnt.Y = ChartTools.GetDoubleValueFromCSV(elements[1]);
                        lsPoints.Add(_pnt);

                    return true;

                };
            }
            else if (m_pointsType == PointsType.ErrorPoints)
            {
                callback = delegate(String line)
                {

                    String[] elements = line.Split(new Char[] { cSeparator });
                    // Error point rows need three or six fields. With three only X and Y are
                    // read; with six, as SaveToCSV writes them, the error values are read too.
                    if (elements.Length != 3 && elements.Length != 6)
                    {
                        return false;
                    }

                        SeriesErrorPoint _pnt = new SeriesErrorPoint();
                        _pnt.X = ChartTools.GetDoubleValueFromCSV(elements[0]);
                        _pnt.Y = ChartTools.GetDoubleValueFromCSV(elements[1]);
                        if (elements.Length == 6)
                        {
                            _pnt.ErrorXMinus = ChartTools.GetDoubleValueFromCSV(elements[2]);
                            _pnt.ErrorXPlus = ChartTools.GetDoubleValueFromCSV(elements[3]);
                            _pnt.ErrorYMinus = ChartTools.GetDoubleValueFromCSV(elements[4]);
                            _pnt.ErrorYPlus = ChartTools.GetDoubleValueFromCSV(elements[5]);
                        }
                        lsPointsWithErrors.Add(_pnt);

                    return true;
                    
                };
            }

            // The callback collects points into lists; only when reading succeeds are the lists
            // turned into arrays and assigned.
            var readResult  = ChartTools.ReadLinesOfTexts(file, separator, callback);
            if (readResult.Item1) // set the array of points
            {
                if (m_pointsType == PointsType.Points)
                {
                    Points = lsPoints.ToArray();
                }
                else if (m_pointsType == PointsType.ErrorPoints)
                {
                    PointsWithErrors = lsPointsWithErrors.ToArray();
                }
                
                return true;
            }
            return false;
        }
        #endregion
        
        #region public override Boolean SaveToCSV(String, SeparatorCSV)
        
        /// <summary>
        /// The file name is checked, then the file is created or overwritten. A header row is
        /// written, then one row per live point with the chosen field and decimal separators, and
        /// the result is true once writing finishes. Errors while creating or writing the file
        /// throw and are not turned into false.
        /// </summary>
        public override Boolean SaveToCSV(String file, SeparatorCSV separator)
        {
            Boolean retVal = false;
            ChartTools.TestsDataFileName(file);

            using (StreamWriter w = File.CreateText(file))
            {
                if (m_pointsType == PointsType.Points)
                {
                    char sep;
                    char decSep;
                    ChartTools.DecodeSeparatorCSV(separator, out sep, out decSep);
                    
                    if (m_points != null)
                    {
                        // Plain mode writes an X and Y header even though LoadFromCSV parses every
                        // two-field line the same way.
                        w.WriteLine("X" + sep.ToString() + "Y");
                        String s;
                        for (Int32 i = 0; i < PointCount; i++)
                        {
                            s = String.Format("{0}" + sep.ToString()
                                + "{1}", ChartTools.ToStringWithDecimalSeparator(m_points[i].X, decSep),
                                ChartTools.ToStringWithDecimalSeparator(m_points[i].Y, decSep));
                            w.WriteLine(s);
                        }
                    }
                }
                else if (m_pointsWithErrors != null && m_pointsType == PointsType.ErrorPoints)
                {
                    SeriesErrorPoint _pointsWithErrors;
                    char sep;
                    char decSep;
                    ChartTools.DecodeSeparatorCSV(separator, out sep, out decSep);

                    // Error-point columns are written in the order X, Y, X minus, X plus, Y minus,
                    // Y plus, which is the order the six-field form of LoadFromCSV reads back.
                    w.WriteLine("X" + sep.ToString() + "Y" + sep.ToString() + "XErrorMinus" + sep.ToString() + "XErrorPlus" + sep.ToString() + "YErrorMinus" + sep.ToString() + "YErrorPlus");

                    String s;
                    for (Int32 i = 0; i < PointCount; i++)
                    {
                        _pointsWithErrors = m_pointsWithErrors[i];
                        s = String.Format("{0}" + sep.ToString()
                            + "{1}" + sep.ToString() + "{2}" + sep.ToString() + "{3}" + sep.ToString() + "{4}" + sep.ToString() + "{5}",
                            ChartTools.ToStringWithDecimalSeparator(_pointsWithErrors.X, decSep), ChartTools.ToStringWithDecimalSeparator(_pointsWithErrors.Y, decSep),
                            ChartTools.ToStringWithDecimalSeparator(_pointsWithErrors.ErrorXMinus, decSep), ChartTools.ToStringWithDecimalSeparator(_pointsWithErrors.ErrorXPlus, decSep),
                            ChartTools.ToStringWithDecimalSeparator(_pointsWithErrors.ErrorYMinus, decSep), ChartTools.ToStringWithDecimalSeparator(_pointsWithErrors.ErrorYPlus, decSep));
                        w.WriteLine(s);
                    }
                }
                retVal = true;
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// Bounds are checked against the active array's length, not PointCount, and an
        /// out-of-range index or a null array gives NaN.
        /// </summary>
        double IDataReader.GetX(int index)
        {
            if (this.m_pointsType == PointsType.Points)
            {
                if (this.m_points == null || 0 > index || index >= m_points.Length)
                {
                    return Double.NaN;
                }
                return m_points[index].X;
            }
            else //(Error Points mode)
            {
                if (this.m_pointsWithErrors == null || 0 > index || index >= m_pointsWithErrors.Length)
                {
                    return Double.NaN;
                }
                return m_pointsWithErrors[index].X;
            }
        }

        /// <summary>
        /// Same bounds rule as GetX, reading Y from the active array.
        /// </summary>
        double IDataReader.GetY(int index)
        {
            if (this.m_pointsType == PointsType.Points)
            {
                if (this.m_points == null || 0 > index || index >= m_points.Length)
                {
                    return Double.NaN;
                }
                return m_points[index].Y;
            }
            else //(Error Points mode)
            {
                if (this.m_pointsWithErrors == null || 0 > index || index >= m_pointsWithErrors.Length)
                {
                    return Double.NaN;
                }
                return m_pointsWithErrors[index].Y;
            }
        }

        /// <summary>
        /// Solves the nearest point from pixel coordinates, then maps the found values back to
        /// pixels for the caller. If no point is found, it falls back to the base implementation.
        /// </summary>
        internal override PointDouble2D GetNearestDataPoint(int xCoordinate, int yCoordinate, out PointFloat coordinate)
        {
            double nearestX, nearestY;
            int nearestIndex;
            if (SolveNearestDataPointByCoord(xCoordinate, yCoordinate, out nearestX, out nearestY, out nearestIndex))
            {
                coordinate = new PointFloat();
                coordinate.X = m_axisX.GetCoordFromValue(nearestX, false, null);
                coordinate.Y = m_axisY.GetCoordFromValue(nearestY);
                return new PointDouble2D(nearestX, nearestY);
            }
            return base.GetNearestDataPoint(xCoordinate, yCoordinate, out coordinate);
        }

        #region Events and properties

        /// <summary>
        /// Occurs when old data points have been dropped.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when old data points have been dropped.")]
        public event OldDataDroppedHandler OldDataDropped;

        /// <summary>
        /// Regression fitting to data points.
        /// </summary>
        [Description("Regression fitting to data points.")]
        [DefaultValue(Regression.None)]
        public Regression RegressionFitting
        {
            get
            {
                return m_regressionFitting;
            }
            set
            {
                // The stale flag and the Properties modification are raised even when the same
                // value is assigned again.
                m_regressionFitting = value;
                m_bNewRegSolveNeeded = true;
                OnModified(this, this, ComponentModification.Properties, "");
            }
        }

        /// <summary>
        /// Polynomial regression order. -1 uses the point count minus one.
        /// </summary>
        [Description("Polynomial regression order.")]
        [DefaultValue(Regression.None)]
        public int RegressionPolyOrder
        {
            get
            {
                return m_iRegressionPolyOrder;
            }
            set
            {
                // Values below -1 are clamped. Example: -5 becomes -1, which CalculateRegression
                // treats as the point count minus one.
                if (value < -1)
                {
                    value = -1;
                }
                m_iRegressionPolyOrder = value;
                m_bNewRegSolveNeeded = true;
                OnModified(this, this, ComponentModification.Properties, "");
            }
        }

        /// <summary>
        /// Series points type.
        /// </summary>
        [Description("Series points.")]
        [DefaultValue(PointsType.Points)]
        public PointsType PointsType
        {
            get
            {
                return m_pointsType;
            }
            set
            {
                // Switching happens only for a different value, so assigning the current type does
                // not reset statistics or raise a modification.
                if (value != m_pointsType)
                {
                    _pointsType_setter(value);
                    OnModified(this, this, ComponentModification.Properties, "");
                }
            }
        }

        /// <summary>
        /// Series points with error tolerance indicators.
        /// </summary>
        [Description("Series points with error tolerance indicators.")]
        public SeriesErrorPoint[] PointsWithErrors
        {
            get
            {
                return m_pointsWithErrors;
            }
            set
            {
                // Stores the array reference and sets PointCount and the saved error-point count
                // from its length. It resets push indexes and marks the regression stale, then
                // takes the statistics X range from the first and last points.
                lock (m_movingWindowLockPoint)
                {
                    m_pointsWithErrors = value;
                    PointCount = (m_pointsWithErrors != null) ? m_pointsWithErrors.Length : 0;
                    m_errPointCount = PointCount;
                    m_pointPushIndex = 0;
                    m_pointPushPullIndex = 0;
                    m_bPointsCreatedByDesignerRandomizer = false;
                    m_stat.PointCount = PointCount;
                    m_bNewRegSolveNeeded = true;
                    if (PointCount > 0)
                    {
                        m_stat.XMin = m_pointsWithErrors[0].X;
                        m_stat.XMax = m_pointsWithErrors[PointCount - 1].X;
                    }
                }
                OnModified(this, this, ComponentModification.Properties, "");
            }
        }

        /// <summary>
        /// Series points.
        /// </summary>
        [Description("Series points.")]
        public SeriesPoint[] Points
        {
            get
            {
                return m_points;
            }
            set
            {
                // Delegates to _points_setter, which replaces the data under the lock, then raises
                // a Properties modification.
                _points_setter(value);
                OnModified(this, this, ComponentModification.Properties, "");
            }
        }

        /// <summary>
        /// Stabilize scrolling mode by rounding shifting to nearest integer pixel position.
        /// </summary>
        [Description("Stabilize scrolling mode by rounding shifting to nearest integer pixel position.")]
        public bool ScrollingStabilizing
        {
            get
            {
                return m_bScrollModeShiftPixelRounding;
            }
            set
            {
                // A modification is raised only when the value actually changes.
                bool oldValue = m_bScrollModeShiftPixelRounding;
                m_bScrollModeShiftPixelRounding = value;
                if (oldValue != m_bScrollModeShiftPixelRounding)
                {
                    OnModified(this, this, ComponentModification.Properties, "");
                }
            }
        }

        /// <summary>
        /// Error bars.
        /// </summary>
        [Description("Error bars.")]
        public Arction.WinForms.Charting.Views.ViewXY.ErrorBarSettings ErrorBars
        {
            get
            {
                return m_errorBarSettings;
            }
            set
            {
                // The setter disposes the previous settings and replaces null with fresh defaults
                // before the modification is raised.
                _errorBarSettings_setter(value);
                OnModified(this, this, ComponentModification.Properties, "");
            }
        }

        /// <summary>
        /// Tells how often the draw data is cleared when using X-axis scroll mode.
        /// </summary>
        [Description("Tells how often the draw data is cleared when using X-axis scroll mode.")]
        [DefaultValue(typeof(int), "5")]
        public int ScrollModePointsKeepLevel
        {
            get
            {
                return m_iScrollModePointsKeepLevel;
            }
            set
            {
                // Clamped to the range 1 to 100, and no modification is raised. Example: 0 becomes
                // 1 and 250 becomes 100.
                if (value > 100)
                {
                    value = 100;
                }
                if (value < 1)
                {
                    value = 1;
                }
                m_iScrollModePointsKeepLevel = value;
            }
        }

        /// <summary>
        /// Cursor tracking enabled.
        /// </summary>
        [Description("Cursor tracking enabled.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get
            {
                return m_bEnableCursorTracking;
            }
            set
            {
                // Raises a Data modification so that drawn data is rebuilt with the new tracking
                // setting.
                m_bEnableCursorTracking = value;
                OnModified(this, this, ComponentModification.Data, "");
            }
        }

        /// <summary>
        /// Individual point coloring target.
        /// </summary>
        public PointColoringTarget IndividualPointColoring
        {
            get
            {
                return m_eColoringSource;
            }
            set
            {
                // A Data modification follows because GetRenderingData reads per-point colors only
                // when this target is not the default.
                m_eColoringSource = value;
                OnModified(this, this, ComponentModification.Data, null);
            }
        }

        /// <summary>
        /// Draws a connecting line over ExcludeRange gap, if this flag is set.
        /// </summary>
        [Description("Draws a connecting line over ExcludeRange gap, if this flag is set.")]
        [DefaultValue(false)]
        public bool ContinuousOverScaleBreak
        {
            get
            {
                return m_bContinuousOverScaleBreak;
            }
            set
            {
                // Only an actual change raises the Data modification; GetRenderingData reads this
                // flag when deciding whether to bridge scale breaks.
                if (m_bContinuousOverScaleBreak != value)
                {
                    m_bContinuousOverScaleBreak = value;
                    OnModified(this, this, ComponentModification.Data, null);
                }
            }
        }

        #endregion

        #region public delegate void OldDataDroppedHandler(Object, OldDataDroppedPointLineSeriesEventArgs)
        /// <summary>
        /// Represents a method that handles the OldDataDropped
        /// events of the <see cref="PointLineSeries"/> class.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedHandler(Object sender, OldDataDroppedPointLineSeriesEventArgs e);
        #endregion
    }
    #endregion
}
