/*
 * Stores XY data for a line-and-point chart series in one of two arrays, plain points or points
 * with error margins. The points type chooses which array is live, and the shared m_pointCount
 * always counts entries in that array, so nearly every method branches on the type before it reads
 * data. Data enters through the Points and PointsWithErrors dependency properties, whose change
 * callbacks replace an array outright, or through AddPoints, which appends into a buffer that
 * grows by half again under m_lockPointStore. Each data change resets statistics and marks the
 * regression fit stale. Rendering calls CalculatePoints or CalculatePointsWithErrors, which resume
 * after the last processed index so repeated calls convert only newly appended points; Clear,
 * FreeDrawData and DeletePointsBeforeX reset or shift that progress. The remaining methods answer
 * queries over the live array: interpolated Y at an X, nearest point, trigger-edge search, Y range
 * inside an X window, and CSV load and save.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Input;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Point line series.
    /// </summary>
    [Serializable()]
    [Description("Point line series.")]
    public class PointLineSeries : ProgressiveSingleLineSeriesBase, ITrackable, ILevelTriggable, IRealtimeShiftable, IPerPointColoredSeries, IDataReader
    {
        #region definitions
        protected const int ciPointInitialSize = 0;
        #endregion

        #region fields
        /// <summary>
        /// Regression kind that UpdateRegressionFitting applies. It is kept equal to the
        /// RegressionFitting property by OnRegressionFittingChanged, and with None,
        /// GetRegressionFactors returns null.
        /// </summary>
        internal Regression m_regressionFitting = Regression.None;

        /// <summary>
        /// Polynomial order used for PolynomialFit. CoerceRegressionPolyOrder keeps it at -1 or
        /// above, and -1 makes UpdateRegressionFitting use the point count minus one as the order.
        /// </summary>
        internal int m_iRegressionPolyOrder = 3;

        /// <summary>
        /// Mirror of the ScrollModePointsKeepLevel property. CoerceScrollModePointsKeepLevel clamps
        /// it into 1..100 before OnScrollModePointsKeepLevelChanged stores it.
        /// </summary>
        internal int m_iScrollModePointsKeepLevel = 5;

        /// <summary>
        /// Coefficients copied from PolynomialRegression.C by the last fit. The field is not
        /// serialized, and OnDeserialized sets m_bRegressionFittingNeedsUpdate so the fit is
        /// rebuilt after loading.
        /// </summary>
        [NonSerialized]
        private double[] m_aRagressionFactors = null; // not to be dependency property!

        /// <summary>
        /// Seed index that CalculatePointsWithErrors passes to SeekVisibleRangeStartPointIndex on
        /// traversing step 0 when it must search for the visible start. Step 1 uses the Step1 field
        /// below. Clear and FreeDrawData set both seeds back to 0.
        /// </summary>
        [NonSerialized]
        internal int m_iErrorRangeStartIndex;

        [NonSerialized]
        internal int m_iErrorRangeStartIndexStep1;

        /// <summary>
        /// X of the last error point converted by CalculatePointsWithErrors. When the progress
        /// index is -1, it serves as a lower bound for the next search start, so already drawn X
        /// positions are not searched again.
        /// </summary>
        [NonSerialized]
        internal double m_dErrorLastProcessedX;

        /// <summary>
        /// Index of the last error point converted, or -1 when no progress is recorded, which
        /// forces a fresh search. DeletePointsBeforeX shifts it down by the removed count and
        /// clamps it at -1. FreeDrawData and OnDeserialized reset it to -1.
        /// </summary>
        [NonSerialized]
        internal int m_iErrorLastProcessedIndex = -1;

        /// <summary>
        /// Reset to double.MinValue by FreeDrawData and by OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal double m_dDepartureIntercept = double.MinValue;

        /// <summary>
        /// Four lists of renderer draw data for segmented drawing. RemoveStaleDrawData trims them,
        /// GetPointMinXInScreenCoords scans them, and Clear and FreeDrawData empty them. They are
        /// not serialized, so OnDeserialized creates them again.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_pointingPart1 = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> m_linesPart1 = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> m_pointingPart2 = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> m_linesPart2 = new List<DrawData>();

        /// <summary>
        /// Dirty flag for the regression fit. Every data change, points type change and regression
        /// setting change sets it, and only the end of UpdateRegressionFitting clears it.
        /// </summary>
        [NonSerialized]
        internal bool m_bRegressionFittingNeedsUpdate = true;

        /// <summary>
        /// Chooses the live array: m_points for Points, m_pointsWithErrors otherwise. m_pointCount
        /// and the X statistics always refer to the chosen array.
        /// </summary>
        internal PointsType m_pointsType = PointsType.Points;

        /// <summary>
        /// Error bar settings owned by this series. Dispose, InitializeErrorBarSettings,
        /// ChangeErrorBarSettings and OnErrorBarsChanged all dispose the previous instance before
        /// replacing it.
        /// </summary>
        internal ErrorBarSettings m_errorBarSettings = null;

        /// <summary>
        /// Plain point array. After AddPoints has grown it, its length can exceed m_pointCount, and
        /// only the first m_pointCount entries hold data.
        /// </summary>
        internal SeriesPoint[] m_points;

        /// <summary>
        /// Error point array, with the same capacity rule as m_points: only the first m_pointCount
        /// entries are valid while ErrorPoints is active.
        /// </summary>
        internal SeriesErrorPoint[] m_pointsWithErrors;

        [NonSerialized]
        internal PolynomialRegression m_polyFit = null;

        /// <summary>
        /// Per-point coloring target. Any value other than Off makes CalculatePoints read each
        /// point's ColorInt into the returned color array.
        /// </summary>
        internal PointColoringTarget m_eColoringSource = PointColoringTarget.Off;

        #endregion

        #region constructors

        /// <summary>
        /// Creates a series with no owner or axes. CreateInstanceCore uses it when a Freezable copy
        /// is made.
        /// </summary>
        public PointLineSeries()
        {
            this.Construct();
        }

        /// <summary>
        /// Sets the axes and owner before Construct runs, so the empty stores, the error bar
        /// settings and the save command are created for a series that is already attached.
        /// </summary>
        public PointLineSeries(ViewXY owner, AxisX axisX,AxisY axisY):base(owner)
        {
            this.m_axisY = axisY;
            this.m_axisX = axisX;
            this.SetOwner(owner);
            this.Construct();
        }

        /// <summary>
        /// Error bar settings are disposed only on the managed path (disposing true). The reference
        /// is cleared on both paths before the base class releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_errorBarSettings != null)
                {
                    this.m_errorBarSettings.Dispose();
                }
            }

            this.m_errorBarSettings = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Both stores start as empty arrays rather than null. Code that indexes them while
        /// m_pointCount is zero then has a real array to work on. Error bar settings and the save
        /// command follow.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            this.m_points = new SeriesPoint[0];
            this.m_pointsWithErrors = new SeriesErrorPoint[0];

            this.InitializeErrorBarSettings();
            this.InitializeCommands();
        }

        /// <summary>
        /// Any previous settings are disposed and a new instance bound to this series is created.
        /// Publishing it with SetCurrentValue runs OnErrorBarsChanged, which sees the same non-null
        /// reference and returns at once, so the new instance is not disposed by its own callback.
        /// </summary>
        private void InitializeErrorBarSettings()
        {
            if (this.m_errorBarSettings != null)
            {
                this.m_errorBarSettings.Dispose();
            }

            this.m_errorBarSettings = new ErrorBarSettings(this);
            this.SetCurrentValue(ErrorBarsProperty, m_errorBarSettings);
        }

        /// <summary>
        /// Switches the shared count to the count recorded for the newly chosen store. Example: 100
        /// plain points and 20 error points are stored; switching to ErrorPoints sets m_pointCount
        /// to 20. Statistics are reset but XMin and XMax are not recomputed here, and a PointsType
        /// value other than the two handled leaves the count unchanged.
        /// </summary>
        private void ApplyPointTypesToPointStore(PointsType type)
        {
            m_bRegressionFittingNeedsUpdate = true;
            this.m_pointsType = type;

            if (type == PointsType.ErrorPoints)
            {
                this.m_pointCount = this.m_pointCountInPointsWithErrors;
            }
            else if (type == PointsType.Points)
            {
                this.m_pointCount = this.m_pointCountInPoints;
            }

            m_stat.Reset();
        }

        /// <summary>
        /// Replaces the plain store and its count under the lock and restarts scroll-mode indices
        /// at 0. X statistics come from the first and last entries, which describe the X range only
        /// when X is ascending. A null array gives a count of 0.
        /// </summary>
        private void ChangePoints(SeriesPoint[] points)
        {
            int pointCount = 0;
            if (points != null)
            {
                pointCount = points.Length;
            }

            lock (m_lockPointStore)
            {
                this.m_points = points;
                m_bPointsCreatedByDesignerRandomizer = false;

                this.m_bRegressionFittingNeedsUpdate = true;
                this.m_iScrollModePointIndexStart = 0;
                this.m_iScrollModePointIndexStartInRange = 0;
                m_pointCount = pointCount;
                m_pointCountInPoints = m_pointCount;
                m_stat.Reset();

                if (pointCount > 0)
                {
                    m_stat.XMin = this.m_points[0].X;
                    m_stat.XMax = this.m_points[m_pointCount - 1].X;
                }
            }
        }

        /// <summary>
        /// Disposes the current settings before storing the new ones. A non-null instance is
        /// attached to this series with Chart_Assign. A null argument falls through to
        /// InitializeErrorBarSettings, so after this call the series always holds a settings
        /// object.
        /// </summary>
        private void ChangeErrorBarSettings(ErrorBarSettings newErrorBarSettings)
        {
            if (this.m_errorBarSettings != null)
            {
                this.m_errorBarSettings.Dispose();
            }

            this.m_errorBarSettings = newErrorBarSettings;

            if (this.m_errorBarSettings != null)
            {
                this.m_errorBarSettings.Chart_Assign(this);
            }
            else
            {
                this.InitializeErrorBarSettings();
            }
        }
        #endregion

        #region public API

        /// <summary>
        /// Explicit interface member that exposes the coloring target held in m_eColoringSource.
        /// </summary>
        Arction.RenderingDefinitions.PointColoringTarget IPerPointColoredSeries.PointColoringTaget
        {
            get
            {
                return m_eColoringSource;
            }
        }

        /// <summary>
        ///     Adds points to series and returns total number of points.
        /// </summary>
        /// <returns></returns>
        public int AddPoints(SeriesPoint[] points, bool invalidateChart)
        {
            // Plain points can only be appended while the Points type is active. Otherwise a
            // warning is raised, and only when the chart is enabled, and the current count is
            // returned with nothing added.
            if (this.m_pointsType != PointsType.Points)
            {
                if (m_owner.Chart_IsEnabled())
                {
                    m_owner.Chart_Message(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, Res.ID_MSG_POINTSERRORTYPEEXPECTED, "", false);
                }
                return m_pointCount;
            }

            // A null or empty input returns the current count and leaves flags, statistics and
            // events untouched.
            if (points == null || points.Length == 0)
            {
                return m_pointCount;
            }

            // Growth, copying and statistics all happen under the point-store lock so readers such
            // as GetXValues and CalculatePoints never see a half-copied array.
            lock (m_lockPointStore)
            {
                // validate destination
                if (m_points == null || m_pointCount + points.Length > m_points.Length)
                {
                    // New capacity is one and a half times the required count. Example: 100 stored
                    // and 20 added need 120, and 6 * 120 / 4.0 gives 180, leaving room for 60 more
                    // appends before the next reallocation.
                    int iNewSize = (int)(6 * (m_pointCount + points.Length) / 4.0);

                    // allocate more memory
                    SeriesPoint[] newPoints = null;

                    // If allocation fails, a full garbage collection runs and the allocation is
                    // tried once more. A second failure reports a recoverable error when the chart
                    // is enabled and returns the old count with the store unchanged.
                    try
                    {
                        newPoints = new SeriesPoint[iNewSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();

                        try
                        {
                            newPoints = new SeriesPoint[iNewSize];
                        }
                        catch (OutOfMemoryException err)
                        {
                            if (m_owner.Chart_IsEnabled())
                            {
                                m_owner.Chart_Message(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Res.ID_MSG_OUTOFMEMORYWHILEDATAPOINTARRAYRESIZE, err.StackTrace, false, err);
                            }
                            return m_pointCount;
                        }
                    }

                    // Only the m_pointCount valid entries are copied into the new buffer; the
                    // unused tail of the old buffer is dropped.
                    if (m_points != null)
                    {
                        // copy existing points
                        Array.Copy(m_points, newPoints, m_pointCount);
                    }
                    // The field is switched to the new buffer before the append below, so the
                    // append writes into the larger array.
                    m_points = newPoints;
                }

                // copy points
                Array.Copy(points, 0, m_points, m_pointCount, points.Length);
                // The new points land at positions m_pointCount onward, and the count then covers
                // them.
                m_pointCount += points.Length;

                // new point was assigned to the store, update statistics
                m_stat.PointCount = m_pointCount;
                // XMin and XMax are taken from the first and last stored points, which matches the
                // X range only for ascending X data.
                if (m_pointCount > 0)
                {
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_pointCount - 1].X;
                }
            }

            // Sweeping scroll mode with the scroll position past the axis maximum counts as a
            // recording case. Then only the second changed flag is raised and the first is left
            // false; otherwise both are raised.
            bool bRecordYMinMax = false;
            if (m_owner.Chart_IsEnabled() && m_axisX != null)
            {
                bRecordYMinMax = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
            }
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bRecordYMinMax;

            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            m_needsNewDrawData = true;
            m_bRegressionFittingNeedsUpdate = true;

            // The added-without-invalidate marker is only written when the chart is enabled and no
            // traversing step is in progress. It becomes true when the caller passed
            // invalidateChart false.
            if (m_owner.Chart_IsEnabled() && m_owner.m_iTraversingStep == 0)
            {
                m_bPointsAddedWithoutInvalidate = invalidateChart == false;
            }

            // m_points already points to the current buffer here, so OnPointsChanged sees the same
            // non-null reference and returns early. That keeps m_pointCount equal to the stored
            // count rather than the buffer length. The Points property therefore exposes the whole
            // buffer, whose length can exceed PointCount.
            SetValue(PointCountProperty, m_pointCount);
            SetValue(PointsProperty, m_points);

            // The series-changed event fires only on request. Callers appending in bursts can pass
            // false and invalidate once at the end.
            if (invalidateChart)
            {
                FireSeriesChangedEvent(this, this, 0, "");
            }

            return m_pointCount;
        }

        /// <summary>
        ///     Adds points to series and returns total number of points.
        /// </summary>
        /// <returns></returns>
        public int AddPoints(SeriesErrorPoint[] points, bool invalidateChart)
        {
            // Error points are accepted only while ErrorPoints is active. A mismatch warns when
            // the chart is enabled and returns the count unchanged.
            if (this.m_pointsType != PointsType.ErrorPoints)
            {
                if (m_owner.Chart_IsEnabled())
                {
                    m_owner.Chart_Message(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, Res.ID_MSG_POINTSTYPEEXPECTED, "", false);
                }
                return m_pointCount;
            }

            // A null or empty input returns without touching the store.
            if (points == null || points.Length == 0)
            {
                return m_pointCount;
            }

            lock (m_lockPointStore)
            {
                // validate destination
                if (m_pointsWithErrors == null || m_pointCount + points.Length > m_pointsWithErrors.Length)
                {
                    // Same one-and-a-half growth rule as the plain overload. Example: 10 stored
                    // and 2 added need 12, giving a capacity of 18.
                    int iNewSize = (int)(6 * (m_pointCount + points.Length) / 4.0);

                    // allocate more memory
                    SeriesErrorPoint[] newPoints = null;

                    // One retry after a forced collection; on a second failure the store is left
                    // as it was and the current count is returned.
                    try
                    {
                        newPoints = new SeriesErrorPoint[iNewSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();

                        try
                        {
                            newPoints = new SeriesErrorPoint[iNewSize];
                        }
                        catch (OutOfMemoryException err)
                        {
                            if (m_owner.Chart_IsEnabled())
                            {
                                m_owner.Chart_Message(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Res.ID_MSG_OUTOFMEMORYWHILEDATAPOINTWITHERRORARRAYRESIZE, err.StackTrace, false, err);
                            }
                            return m_pointCount;
                        }
                    }

                    // With no previous array, nothing is copied and the count restarts at 0, so
                    // the appended points begin at index 0.
                    if (m_pointsWithErrors != null)
                    {
                        // copy existing points
                        Array.Copy(m_pointsWithErrors, newPoints, m_pointCount);
                    }
                    else
                    {
                        m_pointCount = 0;
                    }
                    m_pointsWithErrors = newPoints;
                }

                // copy points
                Array.Copy(points, 0, m_pointsWithErrors, m_pointCount, points.Length);
                // Count and statistics are updated inside the lock, together with the copy.
                m_pointCount += points.Length;

                // new point was assigned to the store, update statistics
                m_stat.PointCount = m_pointCount;

                // X range is read from the first and last error points, which presumes ascending
                // X.
                if (m_pointCount > 0)
                {
                    m_stat.XMin = this.m_pointsWithErrors[0].X;
                    m_stat.XMax = this.m_pointsWithErrors[m_pointCount - 1].X;
                }
            }

            // Same sweeping-mode rule as the plain overload decides whether the first changed flag
            // is raised.
            bool bRecordYMinMax = false;
            if (m_owner.Chart_IsEnabled() && this.m_axisX != null)
            {
                bRecordYMinMax = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
            }
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bRecordYMinMax;

            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            m_needsNewDrawData = true;
            m_bRegressionFittingNeedsUpdate = true;

            // Recorded only on an enabled chart outside a traversing step, mirroring the plain
            // overload.
            if (m_owner.Chart_IsEnabled() && m_owner.m_iTraversingStep == 0)
            {
                m_bPointsAddedWithoutInvalidate = invalidateChart == false;
            }

            // The field already holds the current buffer, so OnPointsWithErrorsChanged returns
            // early on the same reference and the stored count is kept.
            SetValue(PointCountProperty, m_pointCount);
            SetValue(PointsWithErrorsProperty, m_pointsWithErrors);

            // The event is raised only when invalidateChart is true.
            if (invalidateChart)
            {
                FireSeriesChangedEvent(this, this, 0, "");
            }

            return m_pointCount;
        }

        /// <summary>
        /// Adds points from X and Y value arrays to series.
        /// </summary>
        /// <param name="xValues"></param>
        /// <param name="yValues"></param>
        /// <returns>total number of points</returns>
        public int AddPoints(double[] xValues, double[] yValues, bool invalidateChart)
        {
            // Type check comes first so the pairing buffer below is never allocated for a series
            // in error-point mode.
            if (this.m_pointsType != PointsType.Points)
            {
                if (m_owner.Chart_IsEnabled())
                {
                    m_owner.Chart_Message(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, Res.ID_MSG_POINTSERRORTYPEEXPECTED, "", false);
                }
                return m_pointCount;
            }

            // Either array being null or empty makes the call a no-op that returns the current
            // count.
            if (xValues == null || xValues.Length == 0 || yValues == null || yValues.Length == 0)
            {
                return m_pointCount;
            }

            int valueCountX = xValues.Length, valueCountY = yValues.Length;
            // Unequal arrays are paired up to the shorter length. Example: 5 X values and 3 Y
            // values add 3 points and ignore the last two X values.
            int pointCount = valueCountX;
            if (valueCountY < valueCountX)
            {
                pointCount = valueCountY;
            }

            SeriesPoint[] newPointAddition = null;

            // The temporary pairing buffer gets the same collect-and-retry handling as the store
            // itself.
            try
            {
                newPointAddition = new SeriesPoint[pointCount];
            }
            catch (OutOfMemoryException)
            {
                GC.Collect();

                try
                {
                    newPointAddition = new SeriesPoint[pointCount];
                }
                catch (OutOfMemoryException err)
                {
                    if (m_owner.Chart_IsEnabled())
                    {
                        m_owner.Chart_Message(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Res.ID_MSG_SERIESPOINTADDITIONBUFFERALLOCFAILED, err.StackTrace, false, err);
                    }
                    return m_pointCount;
                }
            }

            for (int i = 0; i < pointCount; i++)
            {
                newPointAddition[i].X = xValues[i];
                newPointAddition[i].Y = yValues[i];
            }
            // Delegates to the SeriesPoint overload, which repeats the type check, appends under
            // the lock, updates flags and fires the optional event.
            return AddPoints(newPointAddition, invalidateChart);
        }

        /// <summary>
        /// Return the xValues of the points.
        /// </summary>
        /// <returns></returns>
        public double[] GetXValues()
        {
            // Returns a new array of exactly m_pointCount X values copied from the live store
            // under the lock. Changes to the result do not affect the series, and an empty series
            // gives an empty array.
            lock (m_lockPointStore)
            {
                double[] xValues = new double[m_pointCount];

                if (this.m_pointsType == PointsType.Points)
                {
                    for (int i = 0; i < m_pointCount; i++)
                    {
                        xValues[i] = m_points[i].X;
                    }
                }
                else
                {
                    for (int i = 0; i < m_pointCount; i++)
                    {
                        xValues[i] = m_pointsWithErrors[i].X;
                    }
                }

                return xValues;
            }
        }

        /// <summary>
        /// Return the yValues of the points.
        /// </summary>
        /// <returns></returns>
        public double[] GetYValues()
        {
            // Same as GetXValues for Y: a fresh array of m_pointCount values from the live store,
            // copied under the lock.
            lock (m_lockPointStore)
            {
                double[] yValues = new double[m_pointCount];

                if (this.m_pointsType == PointsType.Points)
                {
                    for (int i = 0; i < m_pointCount; i++)
                    {
                        yValues[i] = m_points[i].Y;
                    }
                }
                else
                {
                    for (int i = 0; i < m_pointCount; i++)
                    {
                        yValues[i] = m_pointsWithErrors[i].Y;
                    }
                }

                return yValues;
            }
        }

        /// <summary>
        ///     Sets an X value for point in specified point index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="xValue"></param>
        public void SetXValue(int index, double xValue)
        {
            // Out of range indexes are ignored without any message. The store of the active points
            // type is written.
            if (index < m_pointCount && index >= 0)
            {
                // Only X is written. Statistics, dirty flags and the series-changed event are left
                // as they are.
                lock (m_lockPointStore)
                {
                    if (this.m_pointsType == PointsType.Points)
                        m_points[index].X = xValue;
                    else
                        m_pointsWithErrors[index].X = xValue;
                }
            }
        }
        /// <summary>
        ///     Checks if the X data in all the data points in series
        ///     are in ascending order.
        /// </summary>
        /// <returns>TRUE if the data points are in ascending order.</returns>
        public bool CheckDataPointsAreInAscendingOrder()
        {
            // With zero or one point the answer is true without taking the lock. Equal
            // neighbouring X values count as ascending, since only a strict decrease returns
            // false.
            if (this.m_pointCount <= 1)
            {
                return true;
            }
            lock (this.m_lockPointStore)
            {
                if (this.m_pointsType == PointsType.Points)
                {
                    for (int i = 1; i < this.m_pointCount; i++)
                    {
                        if (this.m_points[i].X < this.m_points[i - 1].X)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    for (int i = 1; i < this.m_pointCount; i++)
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

        /// <summary>
        ///     Sets an Y value for point in specified point index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="yValue"></param>
        public void SetYValue(int index, double yValue)
        {
            // Out-of-range indexes are ignored silently, as in SetXValue. The index is checked
            // against m_pointCount before the lock is taken, and nothing else is updated.
            if (index < m_pointCount && index >= 0)
            {
                lock (m_lockPointStore)
                {
                    if (this.m_pointsType == PointsType.Points)
                        m_points[index].Y = yValue;
                    else
                        m_pointsWithErrors[index].Y = yValue;
                }
            }
        }

        /// <summary>
        ///     Deletes the data points that are before specified X value.
        /// </summary>
        /// <param name="xValue">All data points before this X value will be removed.</param>
        public void DeletePointsBeforeX(double xValue)
        {
            // Removes the leading run of points whose X is below xValue and copies the rest into a
            // fresh buffer, then shifts every stored progress index down by the number removed.
            lock (m_lockPointStore)
            {
                int iIndex = 0;
                if (this.m_pointsType == PointsType.Points)
                {
                    // Counts leading points with X below xValue. Example: X values 0..9 and xValue
                    // 3.5 give iIndex 4.
                    iIndex = SearchIndexBeforeX(xValue);

                    // New capacity is one and a half times what remains. Continuing the example, 6
                    // points remain and (int)(6 * 6 / 4.0) gives 9. If every point is removed the
                    // size is 0.
                    int iNewSize = (int)(6 * (m_pointCount - iIndex) / 4.0);

                    // allocate more memory
                    SeriesPoint[] newPoints = null;

                    // On a repeated allocation failure the method returns before anything is
                    // removed, so store, count and indices stay consistent.
                    try
                    {
                        newPoints = new SeriesPoint[iNewSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();

                        try
                        {
                            newPoints = new SeriesPoint[iNewSize];
                        }
                        catch (OutOfMemoryException err)
                        {
                            if (m_owner.Chart_IsEnabled())
                            {
                                m_owner.Chart_Message(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Res.ID_MSG_OUTOFMEMORYWHILEDATAPOINTARRAYRESIZE, err.StackTrace, false, err);
                            }
                            return;
                        }
                    }

                    // copy existing points after xValue
                    Array.Copy(m_points, iIndex, newPoints, 0, m_pointCount - iIndex);
                    m_points = newPoints;

                    m_pointCount -= iIndex;
                    m_stat.PointCount = m_pointCount;
                    // The removal is reported to the scroll-mode erased-point counter as a
                    // negative count.
                    this.AddToContiguousScrollModeErasedPointCount(-iIndex);

                    if (m_pointCount > 0)
                    {
                        m_stat.XMin = this.m_points[0].X;
                        m_stat.XMax = this.m_points[m_pointCount - 1].X;
                    }

                    // The plain store's recorded count is kept equal to the new live count so a
                    // later switch of points type restores the right value.
                    m_pointCountInPoints = m_pointCount;
                }
                else
                {
                    // Same leading-run count for the error store.
                    iIndex = SearchIndexBeforeX(xValue);

                    // Capacity for the remaining error points follows the same one-and-a-half
                    // rule.
                    int iNewSize = (int)(6 * (m_pointCount - iIndex) / 4.0);

                    // allocate more memory
                    SeriesErrorPoint[] newPoints = null;

                    try
                    {
                        newPoints = new SeriesErrorPoint[iNewSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();

                        try
                        {
                            newPoints = new SeriesErrorPoint[iNewSize];
                        }
                        catch (OutOfMemoryException err)
                        {
                            if (m_owner.Chart_IsEnabled())
                            {
                                m_owner.Chart_Message(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Res.ID_MSG_OUTOFMEMORYWHILEDATAPOINTARRAYRESIZE, err.StackTrace, false, err);
                            }
                            return;
                        }
                    }

                    // copy existing points after xValue
                    Array.Copy(m_pointsWithErrors, iIndex, newPoints, 0, m_pointCount - iIndex);
                    // The error store gets the trimmed buffer; the plain store is not touched by
                    // this branch.
                    m_pointsWithErrors = newPoints;

                    m_pointCount -= iIndex;
                    m_stat.PointCount = m_pointCount;
                    this.AddToContiguousScrollModeErasedPointCount(-iIndex);

                    if (m_pointCount > 0)
                    {
                        m_stat.XMin = this.m_pointsWithErrors[0].X;
                        m_stat.XMax = this.m_pointsWithErrors[m_pointCount - 1].X;
                    }

                    // Keeps the error store's recorded count in step with the live count.
                    m_pointCountInPointsWithErrors = m_pointCount;
                }

                // Shifts progress indices so they keep pointing at the same points after the front
                // was cut off. The drawn-start index is floored at -2, and the two last-processed
                // indices at -1. Example: last processed 2 with 4 points removed gives -2, clamped
                // to -1, which makes the next CalculatePoints search again.
                m_iDrawnPointsStartIndex -= iIndex;
                if (m_iDrawnPointsStartIndex < -1)
                {
                    m_iDrawnPointsStartIndex = -2;
                }
                m_iLastProcessedIndex -= iIndex;
                if (m_iLastProcessedIndex < -1)
                {
                    m_iLastProcessedIndex = -1;
                }
                m_iErrorLastProcessedIndex -= iIndex;
                if (m_iErrorLastProcessedIndex < -1)
                {
                    m_iErrorLastProcessedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Counts points from index 0 while X is strictly below xValue and stops at the first that
        /// is not. The result lies in 0..m_pointCount. A NaN X stops the count because the
        /// comparison is false. Points further on with smaller X are not counted.
        /// </summary>
        private int SearchIndexBeforeX(double xValue)
        {
            int iBeforeX = 0;
            if (this.m_pointsType == PointsType.Points)
            {
                for (int i = 0; i < m_pointCount; i++)
                {
                    if (!(m_points[i].X < xValue))
                        break;

                    iBeforeX++;
                }
            }
            else
            {
                for (int i = 0; i < m_pointCount; i++)
                {
                    if (!(m_pointsWithErrors[i].X < xValue))
                        break;

                    iBeforeX++;
                }
            }
            return iBeforeX;
        }

        /// <summary>
        /// Event arguments are built only when a handler is attached. They carry the cut-off X, the
        /// smallest remaining X and this series.
        /// </summary>
        internal void OldDataDroppedInternal(double dRunningMinPointValue, double dXValueDroppedBefore)
        {
            if (this.OldDataDropped != null)
            {
                OldDataDroppedPointLineSeriesEventArgs e = new OldDataDroppedPointLineSeriesEventArgs();
                e.DroppedBeforeX = dXValueDroppedBefore;
                e.ExistingDataPointMinX = dRunningMinPointValue;
                e.Series = this;
                OldDataDropped(this, e);
            }
        }       

        /// <summary>
        ///     Removes rendering data that lies before the X axis minimum.
        /// </summary>
        /// <param name="axisForModes"></param>
        /// <param name="dXAxisMinimum"></param>
        internal void RemoveStaleDrawData(AxisX axisForModes, double dXAxisMinimum)
        {
            // The axis minimum is converted to one pixel coordinate, and every draw-data list is
            // trimmed at it. On a reversed axis, values below the minimum lie to the right of that
            // coordinate, so data after it is deleted; otherwise data before it is deleted.
            float fAxisMinPos = axisForModes.ValueToCoord(dXAxisMinimum, false, null);

            // Every chunk's draw data is trimmed, not only the first chunk's.
            if (m_pointChunks != null)
            {
                for (int i = 0; i < m_pointChunks.Count; i++)
                {
                    for (int j = 0; j < m_pointChunks[i].drawData.Count; j++)
                    {
                        DrawData drawData = m_pointChunks[i].drawData[j];

                        //check which part of axis is reversed
                        if (axisForModes.m_bReversed)
                        {
                            m_owner.m_rd.DeleteRenderingDataAfterX(drawData, fAxisMinPos);
                        }
                        else
                        {
                            m_owner.m_rd.DeleteRenderingDataBeforeX(drawData, fAxisMinPos);
                        }
                    }
                }
            }

            // Unchunked point geometry is trimmed with the same direction rule.
            if (m_pointDrawData != null)
            {
                for (int i = 0; i < m_pointDrawData.Count; i++)
                {
                    DrawData drawData = m_pointDrawData[i];

                    //check which part of axis is reversed
                    if (axisForModes.m_bReversed)
                    {
                        m_owner.m_rd.DeleteRenderingDataAfterX(drawData, fAxisMinPos);
                    }
                    else
                    {
                        m_owner.m_rd.DeleteRenderingDataBeforeX(drawData, fAxisMinPos);
                    }
                }
            }

            // Line chunks follow the same pattern as the point chunks above.
            if (m_lineChunks != null)
            {
                for (int i = 0; i < m_lineChunks.Count; i++)
                {
                    for (int j = 0; j < m_lineChunks[i].drawData.Count; j++)
                    {
                        DrawData drawData = m_lineChunks[i].drawData[j];

                        //check which part of axis is reversed
                        if (axisForModes.m_bReversed)
                        {
                            m_owner.m_rd.DeleteRenderingDataAfterX(drawData, fAxisMinPos);
                        }
                        else
                        {
                            m_owner.m_rd.DeleteRenderingDataBeforeX(drawData, fAxisMinPos);
                        }
                    }
                }
            }

            // Unchunked line geometry is trimmed next.
            if (m_lineDrawData != null)
            {
                for (int i = 0; i < m_lineDrawData.Count; i++)
                {
                    DrawData drawData = m_lineDrawData[i];

                    //check which part of axis is reversed
                    if (axisForModes.m_bReversed)
                    {
                        m_owner.m_rd.DeleteRenderingDataAfterX(drawData, fAxisMinPos);
                    }
                    else
                    {
                        m_owner.m_rd.DeleteRenderingDataBeforeX(drawData, fAxisMinPos);
                    }
                }
            }

            // The four segment lists are trimmed too, so segmented drawing keeps no geometry left
            // of the axis minimum.
            if (this.m_pointingPart1 != null)
            {
                for (int i = 0; i < m_pointingPart1.Count; i++)
                {
                    DrawData drawData = m_pointingPart1[i];

                    //check which part of axis is reversed
                    if (axisForModes.m_bReversed)
                    {
                        m_owner.m_rd.DeleteRenderingDataAfterX(drawData, fAxisMinPos);
                    }
                    else
                    {
                        m_owner.m_rd.DeleteRenderingDataBeforeX(drawData, fAxisMinPos);
                    }
                }
            }

            if (this.m_linesPart1 != null)
            {
                for (int i = 0; i < m_linesPart1.Count; i++)
                {
                    DrawData drawData = m_linesPart1[i];

                    //check which part of axis is reversed
                    if (axisForModes.m_bReversed)
                    {
                        m_owner.m_rd.DeleteRenderingDataAfterX(drawData, fAxisMinPos);
                    }
                    else
                    {
                        m_owner.m_rd.DeleteRenderingDataBeforeX(drawData, fAxisMinPos);
                    }
                }
            }

            if (this.m_pointingPart2 != null)
            {
                for (int i = 0; i < m_pointingPart2.Count; i++)
                {
                    DrawData drawData = m_pointingPart2[i];

                    //check which part of axis is reversed
                    if (axisForModes.m_bReversed)
                    {
                        m_owner.m_rd.DeleteRenderingDataAfterX(drawData, fAxisMinPos);
                    }
                    else
                    {
                        m_owner.m_rd.DeleteRenderingDataBeforeX(drawData, fAxisMinPos);
                    }
                }
            }

            if (this.m_linesPart2 != null)
            {
                for (int i = 0; i < m_linesPart2.Count; i++)
                {
                    DrawData drawData = m_linesPart2[i];

                    //check which part of axis is reversed
                    if (axisForModes.m_bReversed)
                    {
                        m_owner.m_rd.DeleteRenderingDataAfterX(drawData, fAxisMinPos);
                    }
                    else
                    {
                        m_owner.m_rd.DeleteRenderingDataBeforeX(drawData, fAxisMinPos);
                    }
                }
            }

            // Chunk bookkeeping is trimmed last, after the render data it refers to.
            this.RemoveStaleChunkData(axisForModes, dXAxisMinimum);
        }

        /// <summary>
        ///     Invalidates the data and updates the X range statistics.
        /// </summary>
        public override void InvalidateData()
        {
            // Only the error store has its X range refreshed here. The plain store's range is kept
            // current by AddPoints, DeletePointsBeforeX and OnPointsChanged. The base call then
            // does the general invalidation.
            if (m_pointCount > 0 && m_pointsType != PointsType.Points)
            {
                m_stat.XMin = this.m_pointsWithErrors[0].X;
                m_stat.XMax = this.m_pointsWithErrors[m_pointCount - 1].X;
            }

            base.InvalidateData();
        }

        /// <summary>
        ///     Clears all points stored.
        /// </summary>
        public override void Clear()
        {
            // Only the live store is replaced with an empty array. Because the new array is a
            // different reference, its change callback runs and resets count and scroll indices.
            // The other store keeps its data and its recorded count.
            lock (m_lockPointStore)
            {
                if (this.m_pointsType == PointsType.Points)
                {
                    SeriesPoint[] points = new SeriesPoint[0];
                    this.SetCurrentValue(PointsProperty, points);
                }
                else
                {
                    SeriesErrorPoint[] pointsWithErrors = new SeriesErrorPoint[0];
                    this.SetCurrentValue(PointsWithErrorsProperty, pointsWithErrors);
                }

                // Count and statistics are zeroed again inside the lock after the callback has
                // run.
                m_pointCount = 0;
                m_stat.Reset();
                m_stat.PointCount = m_pointCount;
            }

            // Both changed flags are raised, and the search seeds for both traversing steps and
            // for error points go back to 0, so the next CalculatePoints or
            // CalculatePointsWithErrors starts its search from the front.
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            m_iScrollModePointIndexStart = 0;
            m_iScrollModePointIndexStartInRange = 0;
            m_iRangeStartIndex = 0;
            m_iRangeStartIndexStep1 = 0;
            m_iErrorRangeStartIndex = 0;
            m_iErrorRangeStartIndexStep1 = 0;

            // Base clearing runs before the segment lists are emptied and before the change event
            // fires.
            base.Clear();

            ExtensionsClass.ListClear(this.m_pointingPart1);
            ExtensionsClass.ListClear(this.m_linesPart1);
            ExtensionsClass.ListClear(this.m_pointingPart2);
            ExtensionsClass.ListClear(this.m_linesPart2);

            // The change event always fires, even when the series was already empty.
            FireSeriesChangedEvent(this, this, 0, "");
        }

        /// <summary>
        ///     Calculate the point index of visible range start point when sliding window traversing.
        /// </summary>
        protected int SeekVisibleRangeStartPointIndex(double startXValue, int currentRangeStartPointIndex)
        {
            // Finds where drawing should start for startXValue, beginning from a seed index. It
            // returns -1 when the store is empty or every point lies left of startXValue. If the
            // seed point is already right of startXValue it walks backward; otherwise it walks
            // forward to the first X at or past startXValue.
            int rangeStartIndex = 0;
            int iRangeStartIndex = currentRangeStartPointIndex;
            if (m_pointCount == 0)
            {
                return -1;
            }
            bool bIndicesHaveBeenCalculated = false;

            if (this.m_pointsType == PointsType.Points)
            {
                // The last point's X is checked first. Left of the start value means nothing can
                // be visible, and -1 tells callers to return no data.
                if (m_points[m_pointCount - 1].X < startXValue)
                {
                    return -1;
                }

                int fromIndex = 0;

                // A seed at or past the count is replaced by 0, so a stale seed after a shrink
                // cannot index outside the data.
                if (iRangeStartIndex < m_pointCount)
                {
                    fromIndex = iRangeStartIndex;
                }

                if (m_points[fromIndex].X > startXValue)
                {
                    // Backward walk to the nearest point at or before the start value. Example: X
                    // 0..4, start 2.5, seed 4 gives index 2 on this walk.
                    for (int i = fromIndex; i >= 0; i--)
                    {
                        if (m_points[i].X <= startXValue)
                        {
                            rangeStartIndex = i;
                            // In the plain branch the result is never allowed below the seed. When
                            // the seed itself was the starting point, any index found behind it is
                            // replaced by the seed. Continuing the example, 2 becomes 4.
                            if (rangeStartIndex < currentRangeStartPointIndex)
                                rangeStartIndex = currentRangeStartPointIndex;
                            bIndicesHaveBeenCalculated = true;

                            break;
                        }
                    }
                }
                else
                {
                    // Forward walk to the first point at or past the start value. Example: X 0..4,
                    // start 2.5, seed 0 gives index 3.
                    for (int i = fromIndex; i < this.m_pointCount; i++)
                    {
                        if (m_points[i].X >= startXValue)
                        {
                            rangeStartIndex = i;

                            bIndicesHaveBeenCalculated = true;

                            break;
                        }
                    }
                }
            }
            else
            {
                if (m_pointsWithErrors[m_pointCount - 1].X < startXValue)
                {
                    return -1;
                }

                int fromIndex = 0;

                if (iRangeStartIndex < m_pointCount)
                {
                    fromIndex = iRangeStartIndex;
                }

                if (m_pointsWithErrors[fromIndex].X > startXValue)
                {
                    // Error-store backward walk. Unlike the plain branch, the found index is kept
                    // without the seed clamp.
                    for (int i = fromIndex; i >= 0; i--)
                    {
                        if (m_pointsWithErrors[i].X <= startXValue)
                        {
                            rangeStartIndex = i;

                            bIndicesHaveBeenCalculated = true;

                            break;
                        }
                    }
                }
                else
                {
                    // Error-store forward walk, identical in rule to the plain one.
                    for (int i = fromIndex; i < this.m_pointCount; i++)
                    {
                        if (m_pointsWithErrors[i].X >= startXValue)
                        {
                            rangeStartIndex = i;

                            bIndicesHaveBeenCalculated = true;

                            break;
                        }
                    }
                }
            }

            // No qualifying point, for example a start value left of the first point or NaN values
            // that fail every comparison, yields 0, so drawing starts from the first point.
            if (!bIndicesHaveBeenCalculated)
            {
                return 0;
            }

            return rangeStartIndex;
        }

        /// <summary>
        ///     Get points' XMin/XMax in series.
        /// </summary>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <returns></returns>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            // Outputs are zeroed first so callers get defined values even when false is returned
            // for an empty series.
            xMin = 0;
            xMax = 0;

            if (this.m_pointCount <= 0)
            {
                return false;
            }

            // The range is taken as first and last X of the live store, which is the true minimum
            // and maximum only for ascending X. The store is read without the point-store lock.
            if (this.m_pointsType == PointsType.Points)
            {
                xMin = this.m_points[0].X;
                xMax = this.m_points[this.m_pointCount - 1].X;
            }
            else
            {
                xMin = this.m_pointsWithErrors[0].X;
                xMax = this.m_pointsWithErrors[this.m_pointCount - 1].X;
            }

            return true;
        }

        /// <summary>
        /// Scans consecutive point pairs for a crossing of trigLevel whose second point lies in
        /// [seekStartX, seekEndX]. The scan starts at the second point, so a series with fewer than
        /// two points never triggers.
        /// </summary>
        public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
        {
            trigPosX = 0;
            lock (m_lockPointStore)
            {
                if (this.m_pointsType == PointsType.Points)
                {
                    for (int i = 1; i < this.m_pointCount; i++)
                    {
                        if (m_points[i].X >= seekStartX)
                        {
                            // Points are assumed ascending in X: the first point past seekEndX
                            // ends the search rather than being skipped.
                            if (m_points[i].X > seekEndX)
                            {
                                break;
                            }

                            if (edge == TriggeringEdge.Rising)
                            {
                                // Rising edge means the previous Y is below the level and the
                                // current Y is at or above it. Example: level 0.5 with Y 0.2 then
                                // 0.7 triggers at the X of the 0.7 point. The X returned is that
                                // point's X, not an interpolated crossing.
                                if (m_points[i - 1].Y < trigLevel && m_points[i].Y >= trigLevel)
                                {
                                    trigPosX = m_points[i].X;
                                    return true;
                                }
                            }
                            else
                            {
                                // Falling edge is the mirror rule: previous Y above the level,
                                // current Y at or below it.
                                if (m_points[i - 1].Y > trigLevel && m_points[i].Y <= trigLevel)
                                {
                                    trigPosX = m_points[i].X;
                                    return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The error store is searched with the same rules as the plain store.
                    for (int i = 1; i < this.m_pointCount; i++)
                    {
                        if (m_pointsWithErrors[i].X >= seekStartX)
                        {
                            if (m_pointsWithErrors[i].X > seekEndX)
                            {
                                break;
                            }

                            if (edge == TriggeringEdge.Rising)
                            {
                                if (m_pointsWithErrors[i - 1].Y < trigLevel && m_pointsWithErrors[i].Y >= trigLevel)
                                {
                                    trigPosX = m_pointsWithErrors[i].X;
                                    return true;
                                }
                            }
                            else
                            {
                                if (m_pointsWithErrors[i - 1].Y > trigLevel && m_pointsWithErrors[i].Y <= trigLevel)
                                {
                                    trigPosX = m_pointsWithErrors[i].X;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Reaching here means no crossing was found in the window, and trigPosX stays 0.
            return false;
        }

        /// <summary>
        /// Copies X and Y of the live store into fresh arrays and fits them. The copy runs without
        /// the point-store lock. With Regression.None no fit is built and the old coefficients
        /// stay, but the dirty flag is still cleared at the end.
        /// </summary>
        private void UpdateRegressionFitting()
        {
            double[] xVal, yVal;
            int num;
            if (this.m_pointsType == PointsType.Points)
            {
                SeriesPoint[] p = m_points;
                num = m_pointCount;
                xVal = new double[num];
                yVal = new double[num];
                for (int i = 0; i < num; i++)
                {
                    xVal[i] = p[i].X;
                    yVal[i] = p[i].Y;
                }
            }
            else
            {
                num = m_pointCount;
                xVal = new double[num];
                yVal = new double[num];
                for (int i = 0; i < num; i++)
                {
                    xVal[i] = m_pointsWithErrors[i].X;
                    yVal[i] = m_pointsWithErrors[i].Y;
                }
            }

            // A line fit is a polynomial of order 1, and its coefficient array comes from the
            // fitted object.
            if (m_regressionFitting == Regression.LineFit)
            {
                m_polyFit = new PolynomialRegression(xVal, yVal, 1);
                m_aRagressionFactors = m_polyFit.C;
            }
            else if (m_regressionFitting == Regression.PolynomialFit)
            {
                int lUSEDPOLYORDER = m_iRegressionPolyOrder;
                // Order -1 picks the order from the data as count minus one. Example: 5 points
                // give order 4.
                if (m_iRegressionPolyOrder == -1) //poly order autodefine
                {
                    lUSEDPOLYORDER = (int)(num - 1);
                }
                m_polyFit = new PolynomialRegression(xVal, yVal, lUSEDPOLYORDER);
                m_aRagressionFactors = m_polyFit.C;
            }

            // Cleared whichever branch ran, so the fit is not recomputed until a data or setting
            // change sets the flag again.
            m_bRegressionFittingNeedsUpdate = false;
        }

        /// <summary>
        /// Gets the regression factors.
        /// </summary>
        public double[] GetRegressionFactors()
        {
            // Returns the coefficients of the last fit without starting a new one. With a
            // regression kind set, the result can be null or out of date until
            // UpdateRegressionFitting has run.
            if (m_regressionFitting == Regression.None)
            {
                return null;
            }
            return this.m_aRagressionFactors;
        }

        /// <summary>
        /// Returns an X value, the X of the last point whose X and Y are both free of the
        /// data-breaking marker, or double.MinValue for an empty series.
        /// </summary>
        internal double SearchMaxDataPointIndexFreeFromDataBreaks()
        {
            double dSearchedMaxXValue = 0;

            if (m_pointCount < 1)
                return double.MinValue;

            if (IsDataBreakingToValueEnabled())
            {
                if (this.m_pointsType == PointsType.Points)
                {
                    // With NaN as the marker, the walk goes backward from the last point while X
                    // or Y is NaN. It stops at index 0 even if that point is a marker too.
                    // Example: Y values 1, NaN, NaN give the X of the first of the three.
                    if (m_dataBreaking.m_bIsUsingNaN)
                    {
                        int i = m_pointCount - 1;
                        dSearchedMaxXValue = m_points[i].X;

                        while ((ChartTools.IsNaN(dSearchedMaxXValue) || ChartTools.IsNaN(m_points[i].Y)) && 0 < i)
                        {
                            dSearchedMaxXValue = m_points[--i].X;
                        }
                    }
                    else
                    {
                        // With a numeric marker, exact equality of X or Y to the marker value is
                        // what gets skipped.
                        int i = m_pointCount - 1;
                        dSearchedMaxXValue = m_points[i].X;

                        while ((dSearchedMaxXValue == m_dataBreaking.m_dValue || m_points[i].Y == m_dataBreaking.m_dValue) && 0 < i)
                        {
                            dSearchedMaxXValue = m_points[--i].X;
                        }
                    }
                }
                else
                {
                    if (m_dataBreaking.m_bIsUsingNaN)
                    {
                        int i = m_pointCount - 1;
                        dSearchedMaxXValue = m_pointsWithErrors[i].X;

                        while ((ChartTools.IsNaN(dSearchedMaxXValue) || ChartTools.IsNaN(m_pointsWithErrors[i].Y)) && 0 < i)
                        {
                            dSearchedMaxXValue = m_pointsWithErrors[--i].X;
                        }
                    }
                    else
                    {
                        int i = m_pointCount - 1;
                        dSearchedMaxXValue = m_pointsWithErrors[i].X;

                        while ((dSearchedMaxXValue == m_dataBreaking.m_dValue || m_pointsWithErrors[i].Y == m_dataBreaking.m_dValue) && 0 < i)
                        {
                            dSearchedMaxXValue = m_pointsWithErrors[--i].X;
                        }
                    }
                }

            }
            else
            {
                // Without data breaking enabled, the last stored X is returned directly.
                if (this.m_pointsType == PointsType.Points)
                {
                    dSearchedMaxXValue = m_points[m_pointCount - 1].X;
                }
                else
                {
                    dSearchedMaxXValue = m_pointsWithErrors[m_pointCount - 1].X;
                }
            }

            return dSearchedMaxXValue;
        }

        /// <summary>
        ///     Calculates series graph points.
        /// </summary>
        internal override PointFloat[] CalculatePoints(double xAxisMinimum, double xAxisMaximum, int chartWidthPixels, int chartAppearanceSpaceLeftPixels, int chartAppearanceSpaceRightPixels, int traversingStep, double axisTraversingMinimum, int iMaxPointsToEraseFromBeginning, double xCoordShift, out int[] volatilePointColors)
        {
            // Turns points from the resume position onward into pixel coordinates and returns
            // them, and fills volatilePointColors with one entry per returned point. Progress
            // indices, visible statistics and, when the line is hidden, cursor columns are updated
            // too. A null return means nothing is visible or a required axis, owner or point is
            // missing.
            volatilePointColors = new int[0];

            if (this.m_axisY == null || m_axisX == null || this.m_owner == null)
            {
                return null;
            }
            if (m_pointCount < 1)
            {
                return null;
            }

            // y coordinates limits
            float fYMinPixel, fYAxisHeightPixels;
            // Top pixel and height of the Y axis segment bound the vertical mapping below.
            this.m_axisY.GetGraphSegmentTopAndHeight(out fYMinPixel, out fYAxisHeightPixels);

            //factors for converting rel data pts X and Y to rel. coordinates (pixs.)
            double mx = 1.0, my = 1.0;

            //saving some info about axes for speed
            bool bReverseX = m_axisX.m_bReversed;
            // Axis properties are copied into locals once so the per-point loop does not read them
            // repeatedly.
            bool bReverseY = m_axisY.m_bReversed;
            double xCoordLimMin = chartAppearanceSpaceLeftPixels;
            double xCoordLimMax = chartWidthPixels - chartAppearanceSpaceRightPixels;
            // On a reversed X axis the right pixel limit moves in by one before it is used as the
            // mapping origin.
            if (bReverseX) xCoordLimMax -= 1;
            double xCoordRangeWidth = chartWidthPixels - xCoordLimMin - chartAppearanceSpaceRightPixels;

            double axisYMin = m_axisY.m_dMinimum, axisYMax = m_axisY.m_dMaximum;

            bool bXAxisLogScale = m_axisX.m_scaleType == ScaleType.Logarithmic;
            bool bYAxisLogScale = m_axisY.m_scaleType == ScaleType.Logarithmic;
            bool bXAxisBreaksActive = false;

            double dXAxisMinLog = m_axisX.ToLogScale(xAxisMinimum);
            double dXAxisMaxLog = m_axisX.ToLogScale(xAxisMaximum);
            // One pixel less than the height is the usable span, so the axis minimum maps to the
            // bottom row and the maximum to the top row. Example: height 101 gives a span of 100.
            double dYRangePixels = fYAxisHeightPixels - 1.0;

            // Pixels per X unit across the plot width minus margins minus one. Example: width
            // 1000, margins 50 and 50, axis range 0..100 gives 899 / 100 = 8.99. A zero range
            // keeps the factor at 1.
            if (xAxisMaximum - xAxisMinimum != 0)
            {
                mx = (chartWidthPixels - 1 - chartAppearanceSpaceLeftPixels - chartAppearanceSpaceRightPixels) / (xAxisMaximum - xAxisMinimum);
            }

            // Pixels per Y unit. Example: span 100 over Y range 0..50 gives 2.
            if (axisYMax - axisYMin != 0)
            {
                my = dYRangePixels / (axisYMax - axisYMin);
            }

            // Scale breaks apply only on traversing step 0. The active segment's pixel bounds,
            // pixel scale and value range then replace those of the whole axis.
            if (traversingStep == 0 && m_axisX.m_activeSegment != null && m_axisX.m_segmentLayout != null)
            {
                bXAxisBreaksActive = true;
                xCoordLimMin = m_axisX.m_activeSegment.Bounds.Left;
                xCoordLimMax = m_axisX.m_activeSegment.Bounds.Right;
                mx = m_axisX.m_segmentLayout.Scale.PixelsPerValue;
                xCoordRangeWidth = m_axisX.m_activeSegment.Bounds.Width;
                xAxisMinimum = m_axisX.m_activeSegment.Minimum;
                xAxisMaximum = m_axisX.m_activeSegment.Maximum;
            }

            int fromIndex = -1;
            PointFloat[] graphPointBuffer = null;
            // Colors are read per point only when individual coloring is on; otherwise every entry
            // stays 0.
            bool bAreColored = this.m_eColoringSource != PointColoringTarget.Off;

            lock (m_lockPointStore)
            {
                double dLastPointX = 0;
                if (this.m_pointsType == PointsType.Points)
                {
                    dLastPointX = m_points[m_pointCount - 1].X;
                }
                else
                {
                    dLastPointX = m_pointsWithErrors[m_pointCount - 1].X;
                }

                // The search starts at the later of the axis minimum and the traversing minimum.
                // If the last point is left of that, nothing is visible and null is returned.
                double dSeekStartX = xAxisMinimum;
                if (axisTraversingMinimum > dSeekStartX)
                {
                    dSeekStartX = axisTraversingMinimum;
                }
                if (dLastPointX < dSeekStartX)
                {
                    return null;
                }

                // With no recorded progress, the start is searched from the seed for this
                // traversing step, using the last processed X as a floor when it is further right.
                // With progress, the loop resumes right after the last converted point, so
                // repeated calls convert only points appended since.
                if (m_iLastProcessedIndex == -1)
                {
                    if (m_dLastProcessedX > dSeekStartX)
                    {
                        dSeekStartX = m_dLastProcessedX;
                    }
                    int iSeedIndex = m_iRangeStartIndex;
                    if (traversingStep == 1)
                    {
                        iSeedIndex = m_iRangeStartIndexStep1;
                    }
                    fromIndex = SeekVisibleRangeStartPointIndex(dSeekStartX, iSeedIndex);
                }
                else
                {
                    fromIndex = m_iLastProcessedIndex + 1;
                }

                // In active scroll mode the start is searched again from the axis minimum, seeded
                // one point before the current start.
                if (m_axisX.IsScrollModeActive(traversingStep))
                {
                    fromIndex = SeekVisibleRangeStartPointIndex(xAxisMinimum, 0 < fromIndex ? fromIndex - 1 : 0);
                }

                // Backs off up to iMaxPointsToEraseFromBeginning points, never below index 0.
                // Example: start 10 and erase count 3 give 7, while start 2 and erase count 5 give
                // 0. The back-off is skipped when scale breaks are active and continuous drawing
                // over breaks is on.
                if (!bXAxisBreaksActive || !this.m_bContinuousOverScaleBreak)
                    fromIndex -= Math.Min(fromIndex, iMaxPointsToEraseFromBeginning);

                // A -1 start from the search means no visible data, so no buffer is produced.
                if (fromIndex < 0)
                {
                    return null;
                }

                // The start is kept as the seed for the next search on the same traversing step.
                if (traversingStep == 1)
                {
                    m_iRangeStartIndexStep1 = fromIndex;
                }
                else
                {
                    m_iRangeStartIndex = fromIndex;
                }

                m_stat.PointCount = m_pointCount;
                // The visible X minimum is the X of the first point to be converted.
                if (fromIndex <= m_pointCount - 1)
                {
                    if (this.m_pointsType == PointsType.Points)
                    {
                        m_stat.VisibleXMin = this.m_points[fromIndex].X;
                    }
                    else
                    {
                        m_stat.VisibleXMin = this.m_pointsWithErrors[fromIndex].X;
                    }
                }

                // One slot per remaining point plus one for a carried-over pending point. Example:
                // 50 points with start 40 give 11 slots.
                int drawPointCount = m_pointCount - fromIndex + 1;
                // Continuous drawing over scale breaks reserves two more slots per break for the
                // extra points added at segment edges.
                if (bXAxisBreaksActive && m_bContinuousOverScaleBreak && m_axisX.ScaleBreaks != null && 0 < m_axisX.ScaleBreaks.Count)
                {
                    drawPointCount += m_axisX.ScaleBreaks.Count * 2;//we need two more points for every break to draw point line between break values.
                }

                graphPointBuffer = new PointFloat[drawPointCount];
                volatilePointColors = new int[drawPointCount];

                List<CoordinateColumn> columns = new List<CoordinateColumn>();

                int iPointBufferIndex = 0;
                double dYPointMin = double.MaxValue;
                double dYPointMax = double.MinValue;
                // The running Y extremes are seeded by InitializeYRange before the loop widens
                // them with every converted point.
                InitializeYRange(this, ref dYPointMin, ref dYPointMax, m_pointCount - 1);

                double yValue = 0;
                double xValue = 0;
                int iVisiblePointCount = 0;
                bool bStoppedOutsideRange = false;
                float fXCoord;
                float fXCoordShift = (float)xCoordShift;
                double dPrevXValue = 0;
                float fRoundedXCoord = 0f;
                float fLastXCoord = 0f;

                // A point carried over from the previous call, set when a scale break was crossed,
                // goes first in the buffer, and the loop restarts at that point's source index.
                if (0 <= m_iPendingPointIndex)
                {
                    fromIndex = m_iPendingPointIndex;
                    m_iPendingPointIndex = -1;
                    graphPointBuffer[0] = m_pendingPoint;
                    volatilePointColors[0] = m_iPendingPointColor;
                    iPointBufferIndex = 1;
                }

                // The data-breaking state and marker are read once outside the loop.
                bool bDataBreaking = IsDataBreakingToValueEnabled();
                double dBreakValue = m_dataBreaking.m_dValue;

                //draw every data point in graph, starting from first data point inside chart
                for (int i = fromIndex; i < m_pointCount; i++)
                {
                    int color = 0;

                    if (this.m_pointsType == PointsType.Points)
                    {
                        yValue = m_points[i].Y;
                        xValue = m_points[i].X;
                        if (bAreColored)
                        {
                            color = ((IColorPointInt)m_points[i]).ColorInt;
                        }
                        if (i > 0)
                        {
                            dPrevXValue = m_points[i - 1].X;
                        }
                    }
                    else
                    {
                        yValue = m_pointsWithErrors[i].Y;
                        xValue = m_pointsWithErrors[i].X;
                        if (bAreColored)
                        {
                            color = ((IColorPointInt)m_pointsWithErrors[i]).ColorInt;
                        }
                        if (i > 0)
                        {
                            dPrevXValue = m_pointsWithErrors[i - 1].X;
                        }
                    }

                    // Marker points are skipped entirely: they are not converted, not counted as
                    // visible and not included in the Y range.
                    if (bDataBreaking)
                    {
                        if (m_dataBreaking.m_bIsUsingNaN)
                        {
                            if (ChartTools.IsNaN(xValue) || ChartTools.IsNaN(yValue))
                            {
                                continue;
                            }
                        }
                        else if (xValue == dBreakValue || yValue == dBreakValue)
                        {
                            continue;
                        }
                    }

                    // Counted before the range check below, so the point whose predecessor ends
                    // the loop is counted as well.
                    iVisiblePointCount++;

                    if (i > 0)
                    {
                        bool bJumpedOverScaleBreak = false;

                        // With continuous drawing, a point past the current segment maximum
                        // triggers a lookup of the next segment. The first point at or after that
                        // segment's minimum is converted with the next segment's geometry and
                        // appended. It is also stored as a pending point so the next call starts
                        // with it.
                        if (m_bContinuousOverScaleBreak && xAxisMaximum < xValue)
                        {
                            //add the first point of the next scale segment
                            int iNextSegment = m_axisX.m_iActiveSegmentIndex + 1;

                            if (m_axisX.m_segmentLayout != null && iNextSegment < m_axisX.m_segmentLayout.Segments.Count)
                            {
                                ScaleBreakSegment nextSegment = m_axisX.m_segmentLayout.Segments[iNextSegment];
                                double origXAxisMinimum = xAxisMinimum;
                                double origXValue = xValue;

                                xAxisMinimum = nextSegment.Minimum;
                                // The search for the next segment's first point is seeded at the
                                // current index, so it cannot return a point already passed.
                                int newFromIndex = SeekVisibleRangeStartPointIndex(xAxisMinimum, i);

                                if (i <= newFromIndex)
                                {
                                    double origXAxisMaximum = xAxisMaximum;
                                    double origXCoordLimMin = xCoordLimMin;
                                    double origXCoordLimMax = xCoordLimMax;
                                    double origXCoordRangeWidth = xCoordRangeWidth;

                                    xAxisMaximum = nextSegment.Maximum;
                                    xCoordLimMin = nextSegment.Bounds.Left;
                                    xCoordLimMax = nextSegment.Bounds.Right;
                                    xCoordRangeWidth = nextSegment.Bounds.Width;

                                    if (this.m_pointsType == PointsType.Points)
                                    {
                                        xValue = m_points[newFromIndex].X;
                                        yValue = m_points[newFromIndex].Y;
                                    }
                                    else
                                    {
                                        xValue = m_pointsWithErrors[newFromIndex].X;
                                        yValue = m_pointsWithErrors[newFromIndex].Y;
                                    }

                                    // The next segment's point gets a floored X from segment-aware
                                    // conversion and a Y from the axis's own conversion, not from
                                    // the local formulas below.
                                    int iXCoord = (int)Math.Floor(m_axisX.ValueToCoordInSegment(xAxisMinimum, xAxisMinimum, xAxisMaximum, xValue, mx, xCoordRangeWidth, xCoordLimMin, xCoordLimMax));
                                    float fYCoord = m_axisY.ValueToCoord(yValue);

                                    graphPointBuffer[iPointBufferIndex].X = iXCoord;
                                    graphPointBuffer[iPointBufferIndex].Y = fYCoord;
                                    iPointBufferIndex++;

                                    if (xAxisMaximum == xValue)
                                    {
                                        m_pendingPoint = graphPointBuffer[iPointBufferIndex];
                                        m_iPendingPointColor = volatilePointColors[iPointBufferIndex - 1];
                                    }
                                    else
                                    {
                                        m_pendingPoint = graphPointBuffer[iPointBufferIndex - 1];
                                        m_iPendingPointColor = volatilePointColors[iPointBufferIndex - 1];
                                    }

                                    if (yValue < dYPointMin)
                                        dYPointMin = yValue;
                                    if (yValue > dYPointMax)
                                        dYPointMax = yValue;

                                    // Tells the next call to begin at this point's index, with the
                                    // stored pending point already in its buffer.
                                    m_iPendingPointIndex = newFromIndex;

                                    // The current segment's geometry is restored so the stop check
                                    // below uses the segment being drawn.
                                    xAxisMaximum = origXAxisMaximum;
                                    xCoordLimMin = origXCoordLimMin;
                                    xCoordLimMax = origXCoordLimMax;
                                    xCoordRangeWidth = origXCoordRangeWidth;
                                }

                                xAxisMinimum = origXAxisMinimum;
                                xValue = origXValue;
                                m_stat.VisibleXMax = xValue;
                                bJumpedOverScaleBreak = true;
                            }
                        }

                        // Stops once the previous point is at or past the axis maximum, or after a
                        // break jump. The first point at or beyond the maximum is therefore still
                        // converted. Example: maximum 10 with X 9, 10.5, 12 converts 9 and 10.5
                        // and stops at 12, recording the index of 10.5 as last processed so the
                        // next call resumes at 12.
                        if (dPrevXValue >= xAxisMaximum | bJumpedOverScaleBreak)
                        {
                            m_stat.VisibleXMax = dPrevXValue;
                            if (this.m_pointsType == PointsType.Points)
                            {
                                m_dLastProcessedX = m_points[i - 1].X;
                            }
                            else
                            {
                                m_dLastProcessedX = m_pointsWithErrors[i - 1].X;
                            }
                            m_fLastProcessedXCoord = fLastXCoord;
                            m_iLastProcessedIndex = i - 1;
                            bStoppedOutsideRange = true;
                            break;
                        }
                    }

                    //x - coord :
                    if (bXAxisLogScale)
                    {
                        // Logarithmic X maps the point's fraction of the log range onto the range
                        // width minus one, measured from the right limit when reversed and from
                        // the left limit otherwise.
                        if (bReverseX)
                            fXCoord = (float)(xCoordLimMax - (m_axisX.ToLogScale(xValue) - dXAxisMinLog) * (xCoordRangeWidth - 1.0) / (dXAxisMaxLog - dXAxisMinLog));
                        else
                            fXCoord = (float)(xCoordLimMin + (m_axisX.ToLogScale(xValue) - dXAxisMinLog) * (xCoordRangeWidth - 1.0) / (dXAxisMaxLog - dXAxisMinLog));
                    }
                    else if (bReverseX)
                    {
                        // Reversed linear X counts leftward from the right limit. Example: right
                        // limit 949, axis minimum 0, mx 8.99 and X 10 give 859.1.
                        fXCoord = (float)(xCoordLimMax - (xValue - xAxisMinimum) * mx);
                    }
                    else
                    {
                        // Normal linear X counts rightward from the left limit. Example: left
                        // limit 50, mx 8.99 and X 10 give 139.9.
                        fXCoord = (float)(xCoordLimMin + (xValue - xAxisMinimum) * mx);
                    }

                    //y - coord :
                    if (bYAxisLogScale)
                    {
                        // Logarithmic Y measures down from the segment top when reversed and up
                        // from the bottom row otherwise. The result is truncated to an integer.
                        if (bReverseY)
                            graphPointBuffer[iPointBufferIndex].Y = (int)(fYMinPixel + (float)((m_axisY.ToLogScale(yValue) - m_axisY.m_dLogMin) * dYRangePixels / (m_axisY.m_dLogMax - m_axisY.m_dLogMin)));
                        else
                            graphPointBuffer[iPointBufferIndex].Y = (int)(fYMinPixel + fYAxisHeightPixels - 1f - (float)((m_axisY.ToLogScale(yValue) - m_axisY.m_dLogMin) * dYRangePixels / (m_axisY.m_dLogMax - m_axisY.m_dLogMin)));
                    }
                    else if (bReverseY)
                    {
                        // Reversed linear Y grows downward from the top. Example: top 20, my 2,
                        // axis minimum 0 and Y 10 give 40.
                        graphPointBuffer[iPointBufferIndex].Y = (int)(fYMinPixel - (float)((yValue - axisYMin) * -my));
                    }
                    else
                    {
                        // Normal linear Y grows upward from the bottom row. Example: top 20,
                        // height 101, my 2 and Y 10 give 20 + 100 - 20 = 100.
                        graphPointBuffer[iPointBufferIndex].Y = (int)(fYMinPixel + fYAxisHeightPixels - 1f - (float)((yValue - axisYMin) * my));
                    }

                    // After the scroll shift is added, X is rounded half away from zero. Examples:
                    // 12.5 becomes 13 and -12.5 becomes -13. Y above is truncated instead.
                    fRoundedXCoord = fXCoord + fXCoordShift;
                    if (fRoundedXCoord < 0f)
                    {
                        fRoundedXCoord = (int)(fRoundedXCoord - 0.5);
                    }
                    else
                    {
                        fRoundedXCoord = (int)(fRoundedXCoord + 0.5);
                    }

                    graphPointBuffer[iPointBufferIndex].X = fRoundedXCoord;
                    volatilePointColors[iPointBufferIndex] = color;

                    // With the line hidden, consecutive points that land on the same rounded X are
                    // merged into one column that keeps first, last, minimum and maximum Y, the
                    // count and the first data index, for cursor lookup. Example: X coordinates 5,
                    // 5, 6 give two columns, the first with Count 2.
                    if (!m_bLineVisible)
                    {
                        // group points that share the same X coordinate for cursor resolving
                        int iLastColumn = columns.Count - 1;
                        if (0 <= iLastColumn)
                        {
                            CoordinateColumn lastColumn = columns[iLastColumn];
                            if (graphPointBuffer[iPointBufferIndex].X != lastColumn.X)
                            {
                                CoordinateColumn newColumn = new CoordinateColumn()
                                {
                                    FirstY = graphPointBuffer[iPointBufferIndex].Y,
                                    LastY = graphPointBuffer[iPointBufferIndex].Y,
                                    MinY = graphPointBuffer[iPointBufferIndex].Y,
                                    MaxY = graphPointBuffer[iPointBufferIndex].Y,
                                    X = graphPointBuffer[iPointBufferIndex].X,
                                    Count = 1,
                                    FirstIndex = i
                                };
                                columns.Add(newColumn);
                            }
                            else
                            {
                                lastColumn.LastY = graphPointBuffer[iPointBufferIndex].Y;
                                if (graphPointBuffer[iPointBufferIndex].Y < lastColumn.MinY)
                                {
                                    lastColumn.MinY = graphPointBuffer[iPointBufferIndex].Y;
                                }
                                if (lastColumn.MaxY < graphPointBuffer[iPointBufferIndex].Y)
                                {
                                    lastColumn.MaxY = graphPointBuffer[iPointBufferIndex].Y;
                                }
                                lastColumn.Count++;
                                // The updated column value is stored back into the list.
                                columns[iLastColumn] = lastColumn;
                            }
                        }
                        else
                        {
                            CoordinateColumn firstColumn = default(CoordinateColumn);
                            firstColumn.FirstY = graphPointBuffer[iPointBufferIndex].Y;
                            firstColumn.LastY = graphPointBuffer[iPointBufferIndex].Y;
                            firstColumn.MinY = graphPointBuffer[iPointBufferIndex].Y;
                            firstColumn.MaxY = graphPointBuffer[iPointBufferIndex].Y;
                            firstColumn.X = graphPointBuffer[iPointBufferIndex].X;
                            firstColumn.FirstIndex = i;
                            firstColumn.Count = 1;
                            columns.Add(firstColumn);
                        }
                    }

                    iPointBufferIndex++;

                    // Y extremes include every converted point, including the one past the axis
                    // maximum.
                    if (yValue < dYPointMin)
                        dYPointMin = yValue;
                    if (yValue > dYPointMax)
                        dYPointMax = yValue;

                    // The unshifted X coordinate is kept so the stop branch can record it as the
                    // last processed coordinate.
                    fLastXCoord = fXCoord;
                }

                // When the loop ran to the end without stopping early, the last stored point
                // counts as processed, so the next call starts at points appended after it.
                if (m_pointCount > 0 && !bStoppedOutsideRange)
                {
                    m_dLastProcessedX = dLastPointX;
                    m_iLastProcessedIndex = m_pointCount - 1;
                    m_fLastProcessedXCoord = fLastXCoord;
                }

                // Visible statistics reflect only the points converted in this call plus the seed
                // values from InitializeYRange.
                m_stat.VisibleYMax = dYPointMax;
                m_stat.VisibleYMin = dYPointMin;

                m_stat.VisiblePointCount = iVisiblePointCount;

                //resize return buffer accordingly
                Array.Resize(ref volatilePointColors, iPointBufferIndex);
                Array.Resize(ref graphPointBuffer, iPointBufferIndex);

                // Cursor columns are published under their own lock. Traversing step 1 goes to the
                // X list and other steps to the Y list, together with the pixel X limits in use.
                if (!m_bLineVisible)
                {
                    CoordinateColumn[] columnArray = columns.ToArray();
                    lock (m_lockCursorResolverData)
                    {
                        CursorResolverData<CoordinateColumn> _lineData = new CursorResolverData<CoordinateColumn>();
                        _lineData.Columns = columnArray;
                        _lineData.XMin = (float)xCoordLimMin;
                        _lineData.XMax = (float)xCoordLimMax;
                        if (traversingStep == 1)
                            this.m_aCalculatedPointsX.Add(_lineData);
                        else
                            this.m_aCalculatedPointsY.Add(_lineData);
                    }
                }
            }

            return graphPointBuffer;
        }

        internal override PointDouble2D GetDataPointValue(int iDataPointIndex)
        {

            // Data breaking is honoured only when its settings exist and are enabled. A marker
            // point is reported as a NaN pair rather than its stored value.
            bool bTakeAccountForDataBreaking = (this.m_dataBreaking != null) && this.m_dataBreaking.m_bEnabled;

            // The index is checked against m_pointCount, so entries in the unused capacity tail
            // are never returned here.
            if (this.m_pointsType == PointsType.Points && m_points != null && 0 <= iDataPointIndex && iDataPointIndex < m_pointCount)
            {
                if (bTakeAccountForDataBreaking)
                {
                    if (m_dataBreaking.m_bIsUsingNaN)
                    {
                        if (double.IsNaN(m_points[iDataPointIndex].X) || double.IsNaN(m_points[iDataPointIndex].Y))
                        {
                            return new PointDouble2D(double.NaN, double.NaN);
                        }
                    }
                    else
                    {
                        if (m_points[iDataPointIndex].X == m_dataBreaking.m_dValue || m_points[iDataPointIndex].Y == m_dataBreaking.m_dValue)
                        {
                            return new PointDouble2D(double.NaN, double.NaN);
                        }
                    }
                }
                return new PointDouble2D(this.m_points[iDataPointIndex].X, this.m_points[iDataPointIndex].Y);
            }
            else if (m_pointsType == PointsType.ErrorPoints && m_pointsWithErrors != null && 0 <= iDataPointIndex && iDataPointIndex < m_pointCount)
            {
                if (bTakeAccountForDataBreaking)
                {
                    if (m_dataBreaking.m_bIsUsingNaN)
                    {
                        if (double.IsNaN(m_pointsWithErrors[iDataPointIndex].X) || double.IsNaN(m_pointsWithErrors[iDataPointIndex].Y))
                        {
                            return new PointDouble2D(double.NaN, double.NaN);
                        }
                    }
                    else
                    {
                        if (m_pointsWithErrors[iDataPointIndex].X == m_dataBreaking.m_dValue || m_pointsWithErrors[iDataPointIndex].Y == m_dataBreaking.m_dValue)
                        {
                            return new PointDouble2D(double.NaN, double.NaN);
                        }
                    }
                }
                return new PointDouble2D(this.m_pointsWithErrors[iDataPointIndex].X, this.m_pointsWithErrors[iDataPointIndex].Y);
            }

            // A wrong type, a missing store or an out-of-range index falls back to the base class
            // lookup.
            return base.GetDataPointValue(iDataPointIndex);
        }

        internal virtual SeriesErrorPoint[] CalculatePointsWithErrors(double xAxisMinimum, double xAxisMaximum, int chartWidthPixels, int chartAppearanceSpaceLeftPixels, int chartAppearanceSpaceRightPixels, int traversingStep, double axisTraversingMinimum, int iMaxPointsToEraseFromBeginning)
        {
            // Converts error points to pixel positions plus pixel lengths for each error margin,
            // resuming after the last converted point like CalculatePoints. There is no
            // data-breaking skip, X shift, pending point or continuous break handling here.
            if (this.m_axisY == null || m_axisX == null || this.m_owner == null)
            {
                return null;
            }
            if (m_pointCount < 1)
            {
                return null;
            }

            // y coordinates limits
            float fYMinPixel, fYAxisHeightPixels;
            this.m_axisY.GetGraphSegmentTopAndHeight(out fYMinPixel, out fYAxisHeightPixels);

            //factors for converting rel data pts X and Y to rel. coordinates (pixs.)
            double mx = 1.0, my = 1.0;

            bool bReverseX = m_axisX.m_bReversed;
            bool bReverseY = m_axisY.m_bReversed;
            // Unlike CalculatePoints, the right pixel limit is not moved in by one on a reversed X
            // axis.
            double xCoordLimMax = chartWidthPixels - chartAppearanceSpaceRightPixels;
            double xCoordLimMin = chartAppearanceSpaceLeftPixels;
            double xCoordRangeWidth = chartWidthPixels - xCoordLimMin - chartAppearanceSpaceRightPixels;

            double axisYMin = m_axisY.m_dMinimum, axisYMax = m_axisY.m_dMaximum;

            bool bYAxisLogScale = m_axisY.m_scaleType == ScaleType.Logarithmic;
            bool bXAxisLogScale = m_axisX.m_scaleType == ScaleType.Logarithmic;

            double dXAxisMinLog = m_axisX.ToLogScale(xAxisMinimum);
            double dXAxisMaxLog = m_axisX.ToLogScale(xAxisMaximum);

            if (xAxisMaximum - xAxisMinimum != 0)
            {
                mx = (chartWidthPixels - 1 - chartAppearanceSpaceLeftPixels - chartAppearanceSpaceRightPixels) / (xAxisMaximum - xAxisMinimum);
            }

            if (axisYMax - axisYMin != 0)
            {
                // Pixels per Y unit, the same rule as in CalculatePoints: span of height minus one
                // over the axis range.
                my = (fYAxisHeightPixels - 1f) / (axisYMax - axisYMin);
            }

            // On step 0, the active scale break segment replaces the whole-axis geometry, as in
            // CalculatePoints.
            if (traversingStep == 0 && m_axisX.m_activeSegment != null && m_axisX.m_segmentLayout != null)
            {
                xCoordLimMin = m_axisX.m_activeSegment.Bounds.Left;
                xCoordLimMax = m_axisX.m_activeSegment.Bounds.Right;
                mx = m_axisX.m_segmentLayout.Scale.PixelsPerValue;
                xCoordRangeWidth = m_axisX.m_activeSegment.Bounds.Width;
                xAxisMinimum = m_axisX.m_activeSegment.Minimum;
                xAxisMaximum = m_axisX.m_activeSegment.Maximum;
            }

            int fromIndex = -1;
            SeriesErrorPoint[] graphPointBuffer = null;
            double dYRangePixels = fYAxisHeightPixels - 1.0;

            lock (m_lockPointStore)
            {
                double dSeekStartX = xAxisMinimum;
                if (axisTraversingMinimum > dSeekStartX)
                {
                    dSeekStartX = axisTraversingMinimum;
                }
                // Reads the error store directly, so this method presumes ErrorPoints is active. A
                // last X left of the seek start means nothing is visible.
                if (m_pointsWithErrors[m_pointCount - 1].X < dSeekStartX)
                {
                    return null;
                }

                // The resume rule matches CalculatePoints but uses the error progress fields, so
                // the two renderers keep separate positions.
                if (m_iErrorLastProcessedIndex == -1)
                {
                    if (m_dErrorLastProcessedX > dSeekStartX)
                    {
                        dSeekStartX = m_dErrorLastProcessedX;
                    }
                    int iSeedIndex = m_iErrorRangeStartIndex;
                    if (traversingStep == 1)
                    {
                        iSeedIndex = m_iErrorRangeStartIndexStep1;
                    }
                    fromIndex = SeekVisibleRangeStartPointIndex(dSeekStartX, iSeedIndex);
                }
                else
                {
                    fromIndex = m_iErrorLastProcessedIndex + 1;
                }

                // The back-off for erased points is applied here without any scale-break
                // exception.
                fromIndex -= Math.Min(fromIndex, iMaxPointsToEraseFromBeginning);

                if (fromIndex < 0)
                    return null;

                // The start index becomes the search seed for the same traversing step next time.
                if (traversingStep == 1)
                {
                    m_iErrorRangeStartIndexStep1 = fromIndex;
                }
                else
                {
                    m_iErrorRangeStartIndex = fromIndex;
                }

                m_stat.PointCount = m_pointCount;
                if (fromIndex <= m_pointCount - 1)
                {
                    m_stat.VisibleXMin = this.m_pointsWithErrors[fromIndex].X;
                }

                // Sized for every remaining point plus one. The resize at the end trims the slots
                // left unused.
                graphPointBuffer = new SeriesErrorPoint[m_pointCount - fromIndex + 1];

                double dYPointMin = double.MaxValue;
                double dYPointMax = double.MinValue;
                InitializeYRange(this, ref dYPointMin, ref dYPointMax, m_pointCount - 1);

                float fXCoord = 0f;
                double yValue;
                int iPointBufferIndex = 0;
                int iVisiblePointCount = 0;
                bool bStoppedOutsideRange = false;

                //draw every data point in graph, starting from first data point inside chart
                for (int i = fromIndex; i < this.m_pointCount; i++)
                {
                    // Counted before the range check, so the point that ends the loop is included
                    // in the visible count.
                    iVisiblePointCount++;
                    yValue = m_pointsWithErrors[i].Y;

                    // Stops when the previous point is strictly past the axis maximum, so the
                    // point after the first one beyond the maximum is still converted. Progress is
                    // recorded at that previous point.
                    if (i > 0 && m_pointsWithErrors[i - 1].X > xAxisMaximum)
                    {
                        m_stat.VisibleXMax = m_pointsWithErrors[i - 1].X;
                        m_dErrorLastProcessedX = m_pointsWithErrors[i - 1].X;
                        m_iErrorLastProcessedIndex = i - 1;
                        bStoppedOutsideRange = true;
                        break;
                    }

                    //x - coord and horizontal error margins:
                    if (bXAxisLogScale)
                    {
                        if (bReverseX)
                        {
                            fXCoord = (float)(xCoordLimMax - (m_axisX.ToLogScale(m_pointsWithErrors[i].X) - dXAxisMinLog) * (xCoordRangeWidth - 1.0) / (dXAxisMaxLog - dXAxisMinLog));
                            // On log axes each X error length is the pixel distance between the
                            // point and the position of X minus or plus its margin. Both lengths
                            // are formed so that they come out positive when the margins are
                            // positive.
                            graphPointBuffer[iPointBufferIndex].ErrorXMinus = fXCoord - (float)(xCoordLimMax - (m_axisX.ToLogScale(m_pointsWithErrors[i].X - m_pointsWithErrors[i].ErrorXMinus) - dXAxisMinLog) * (xCoordRangeWidth - 1.0) / (dXAxisMaxLog - dXAxisMinLog));
                            graphPointBuffer[iPointBufferIndex].ErrorXPlus = (float)(xCoordLimMax - (m_axisX.ToLogScale(m_pointsWithErrors[i].X + m_pointsWithErrors[i].ErrorXPlus) - dXAxisMinLog) * (xCoordRangeWidth - 1.0) / (dXAxisMaxLog - dXAxisMinLog)) - fXCoord;
                        }
                        else
                        {
                            fXCoord = (float)(xCoordLimMin + (m_axisX.ToLogScale(m_pointsWithErrors[i].X) - dXAxisMinLog) * (xCoordRangeWidth - 1.0) / (dXAxisMaxLog - dXAxisMinLog));
                            graphPointBuffer[iPointBufferIndex].ErrorXMinus = fXCoord - (float)(xCoordLimMin + (m_axisX.ToLogScale(m_pointsWithErrors[i].X - m_pointsWithErrors[i].ErrorXMinus) - dXAxisMinLog) * (xCoordRangeWidth - 1.0) / (dXAxisMaxLog - dXAxisMinLog));
                            graphPointBuffer[iPointBufferIndex].ErrorXPlus = (float)(xCoordLimMin + (m_axisX.ToLogScale(m_pointsWithErrors[i].X + m_pointsWithErrors[i].ErrorXPlus) - dXAxisMinLog) * (xCoordRangeWidth - 1.0) / (dXAxisMaxLog - dXAxisMinLog)) - fXCoord;
                        }
                    }
                    else if (bReverseX)
                    {
                        fXCoord = (float)(xCoordLimMax - (m_pointsWithErrors[i].X - xAxisMinimum) * mx);
                        // On a reversed linear axis the X margins are scaled by the negative pixel
                        // factor. Example: margin 0.5 with mx 8.99 gives -4.495.
                        graphPointBuffer[iPointBufferIndex].ErrorXMinus = (float)(m_pointsWithErrors[i].ErrorXMinus * -mx);
                        graphPointBuffer[iPointBufferIndex].ErrorXPlus = (float)(m_pointsWithErrors[i].ErrorXPlus * -mx);
                    }
                    else
                    {
                        fXCoord = (float)(xCoordLimMin + (m_pointsWithErrors[i].X - xAxisMinimum) * mx);
                        // On a normal linear axis each X margin is scaled by mx. Example: margin
                        // 0.5 with mx 8.99 gives 4.495 pixels.
                        graphPointBuffer[iPointBufferIndex].ErrorXMinus = (float)(m_pointsWithErrors[i].ErrorXMinus * mx);
                        graphPointBuffer[iPointBufferIndex].ErrorXPlus = (float)(m_pointsWithErrors[i].ErrorXPlus * mx);
                    }

                    //y - coord and vertical error margins:
                    if (bYAxisLogScale)
                    {
                        if (bReverseY)
                        {
                            // On a reversed log Y axis the point is measured down from the top,
                            // and each Y error is the pixel difference to the position of Y minus
                            // or plus its margin.
                            graphPointBuffer[iPointBufferIndex].Y = fYMinPixel + (float)((m_axisY.ToLogScale(yValue) - m_axisY.m_dLogMin) * dYRangePixels / (m_axisY.m_dLogMax - m_axisY.m_dLogMin));
                            graphPointBuffer[iPointBufferIndex].ErrorYMinus = fYMinPixel + (float)((m_axisY.ToLogScale(yValue - m_pointsWithErrors[i].ErrorYMinus) - m_axisY.m_dLogMin) * dYRangePixels / (m_axisY.m_dLogMax - m_axisY.m_dLogMin)) - graphPointBuffer[iPointBufferIndex].Y;
                            graphPointBuffer[iPointBufferIndex].ErrorYPlus = graphPointBuffer[iPointBufferIndex].Y - (fYMinPixel + (float)((m_axisY.ToLogScale(yValue + m_pointsWithErrors[i].ErrorYPlus) - m_axisY.m_dLogMin) * dYRangePixels / (m_axisY.m_dLogMax - m_axisY.m_dLogMin)));
                        }
                        else
                        {
                            // On a normal log Y axis the point is measured up from the bottom row,
                            // with Y errors again taken as pixel differences. Unlike
                            // CalculatePoints, the coordinates here are not truncated.
                            graphPointBuffer[iPointBufferIndex].Y = fYMinPixel + fYAxisHeightPixels - 1f - (float)((m_axisY.ToLogScale(yValue) - m_axisY.m_dLogMin) * dYRangePixels / (m_axisY.m_dLogMax - m_axisY.m_dLogMin));
                            graphPointBuffer[iPointBufferIndex].ErrorYMinus = fYMinPixel + fYAxisHeightPixels - 1f - (float)((m_axisY.ToLogScale(yValue - m_pointsWithErrors[i].ErrorYMinus) - m_axisY.m_dLogMin) * dYRangePixels / (m_axisY.m_dLogMax - m_axisY.m_dLogMin)) - graphPointBuffer[iPointBufferIndex].Y;
                            graphPointBuffer[iPointBufferIndex].ErrorYPlus = graphPointBuffer[iPointBufferIndex].Y - (fYMinPixel + fYAxisHeightPixels - 1f - (float)((m_axisY.ToLogScale(yValue + m_pointsWithErrors[i].ErrorYPlus) - m_axisY.m_dLogMin) * dYRangePixels / (m_axisY.m_dLogMax - m_axisY.m_dLogMin)));
                        }
                    }
                    else if (bReverseY)
                    {
                        graphPointBuffer[iPointBufferIndex].Y = fYMinPixel - (float)((yValue - axisYMin) * -my);
                        // On a reversed linear Y axis the margins are scaled by the negated pixel
                        // factor. Example: margin 0.5 with my 2 gives -1.
                        graphPointBuffer[iPointBufferIndex].ErrorYMinus = m_pointsWithErrors[i].ErrorYMinus * -my;
                        graphPointBuffer[iPointBufferIndex].ErrorYPlus = m_pointsWithErrors[i].ErrorYPlus * -my;
                    }
                    else
                    {
                        graphPointBuffer[iPointBufferIndex].Y = fYMinPixel + fYAxisHeightPixels - 1f - (float)((yValue - axisYMin) * my);
                        // On a normal linear Y axis the margins are scaled by my. Example:
                        // ErrorYPlus 0.5 with my 2 gives 1 pixel.
                        graphPointBuffer[iPointBufferIndex].ErrorYMinus = m_pointsWithErrors[i].ErrorYMinus * my;
                        graphPointBuffer[iPointBufferIndex].ErrorYPlus = m_pointsWithErrors[i].ErrorYPlus * my;
                    }

                    // add new point to points buffer
                    graphPointBuffer[iPointBufferIndex].X = fXCoord;
                    iPointBufferIndex++;

                    if (yValue < dYPointMin)
                        dYPointMin = yValue;
                    if (yValue > dYPointMax)
                        dYPointMax = yValue;
                }

                // A loop that reached the end marks the last error point as processed, so the next
                // call resumes after it.
                if (m_pointCount > 0 && !bStoppedOutsideRange)
                {
                    m_dErrorLastProcessedX = m_pointsWithErrors[m_pointCount - 1].X;
                    m_iErrorLastProcessedIndex = m_pointCount - 1;
                }

                // Visible Y extremes include only point Y values, not the error margins.
                m_stat.VisibleYMax = dYPointMax;
                m_stat.VisibleYMin = dYPointMin;

                m_stat.VisiblePointCount = iVisiblePointCount;

                //resize return buffer accordingly
                Array.Resize(ref graphPointBuffer, iPointBufferIndex);
            }

            return graphPointBuffer;
        }

        /// <summary>
        /// Clears base draw data, then resets error-point progress and seeds so the next
        /// CalculatePointsWithErrors searches from scratch. It also empties the segment lists,
        /// marks the fit stale and drops any pending point or printed-point progress.
        /// </summary>
        internal override void FreeDrawData(bool removeDrawData = false)
        {
            base.FreeDrawData(removeDrawData);

            this.m_iErrorRangeStartIndex = 0;
            this.m_iErrorRangeStartIndexStep1 = 0;
            this.m_iErrorLastProcessedIndex = -1;
            this.m_dErrorLastProcessedX = 0;

            this.m_dDepartureIntercept = double.MinValue;

            this.ClearSegmentizedDrawingData();

            m_bRegressionFittingNeedsUpdate = true;

            this.m_iLastPrintedPointIndex = -1;
            this.m_iPendingPointIndex = -1;
        }

        /// <summary>
        /// Empties the four segment draw-data lists; the list objects themselves are kept.
        /// </summary>
        private void ClearSegmentizedDrawingData()
        {
            ExtensionsClass.ListClear(this.m_pointingPart1);
            ExtensionsClass.ListClear(this.m_linesPart1);
            ExtensionsClass.ListClear(this.m_pointingPart2);
            ExtensionsClass.ListClear(this.m_linesPart2);
        }

        /// <summary>
        ///     Gets Min and Max Y values in range between xRangeMin and xRangeMax.
        /// </summary>
        /// <param name="yMin">Minimum Y value found within x-range.</param>
        /// <param name="yMax">Maximum Y value found within x-range.</param>
        /// <param name="xRangeMin"></param>
        /// <param name="xRangeMax"></param>
        /// <param name="ignoreZeros"></param>
        /// <returns>Returns true if successfull.</returns>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            // The start is the first point at or after xRangeMin. A -1 from the search, for an
            // empty series or one with every point left of xRangeMin, becomes index 0, and the
            // loop then stops only at an X beyond xRangeMax.
            int fromIndex = this.SeekVisibleRangeStartPointIndex(xRangeMin, 0);
            if (fromIndex < 0)
            {
                fromIndex = 0;
            }

            // The result always reports true. When no point qualifies, yMin stays double.MaxValue
            // and yMax stays double.MinValue.
            double _yMin = double.MaxValue;
            double _yMax = double.MinValue;
            double _yVal;

            if (this.m_pointsType == PointsType.Points)
            {
                for (int i = fromIndex; i < m_pointCount; i++)
                {
                    if (m_points[i].X > xRangeMax)
                    {
                        break;
                    }
                    _yVal = m_points[i].Y;

                    // ignoreZeros drops Y values exactly equal to 0. Example: X 0..4, Y 3, 0, 5,
                    // 1, 2 with range 1..3 covers Y 0, 5, 1, skips the 0, and gives minimum 1 and
                    // maximum 5.
                    if (!ignoreZeros || _yVal != 0)
                    {
                        if (_yVal > _yMax)
                            _yMax = _yVal;
                        if (_yVal < _yMin)
                            _yMin = _yVal;
                    }
                }
            }
            else
            {
                for (int i = fromIndex; i < m_pointCount; i++)
                {
                    if (m_pointsWithErrors[i].X > xRangeMax)
                    {
                        break;
                    }
                    _yVal = m_pointsWithErrors[i].Y;

                    if (!ignoreZeros || _yVal != 0)
                    {
                        if (_yVal > _yMax)
                            _yMax = _yVal;
                        if (_yVal < _yMin)
                            _yMin = _yVal;
                    }
                }
            }

            yMin = _yMin;
            yMax = _yMax;

            return true;
        }

        /// <summary>
        ///     Gets Min and Max Y values in range between xRangeMin and xRangeMax.
        /// </summary>
        /// <param name="yMin">Minimum Y value found within x-range.</param>
        /// <param name="yMax">Maximum Y value found within x-range.</param>
        /// <param name="xRangeMin"></param>
        /// <param name="xRangeMax"></param>
        /// <param name="dIgnoreValue"></param>
        /// <returns>Returns true if successfull.</returns>
        public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
        {
            // Same X-window rule as GetMinMaxFromXRange, including restarting at index 0 when the
            // search returns -1. The store is read without the point-store lock.
            int fromIndex = this.SeekVisibleRangeStartPointIndex(xRangeMin, 0);
            if (fromIndex < 0)
            {
                fromIndex = 0;
            }

            double _yMin = double.MaxValue;
            double _yMax = double.MinValue;
            double _yVal;

            if (this.m_pointsType == PointsType.Points)
            {
                for (int i = fromIndex; i < m_pointCount; i++)
                {
                    if (m_points[i].X > xRangeMax)
                    {
                        break;
                    }
                    _yVal = m_points[i].Y;

                    // Only Y values unequal to dIgnoreValue count. Since NaN never compares equal,
                    // a NaN ignore value excludes no point.
                    if (_yVal != dIgnoreValue)
                    {
                        if (_yVal > _yMax)
                            _yMax = _yVal;
                        if (_yVal < _yMin)
                            _yMin = _yVal;
                    }
                }
            }
            else
            {
                for (int i = fromIndex; i < m_pointCount; i++)
                {
                    if (m_pointsWithErrors[i].X > xRangeMax)
                    {
                        break;
                    }
                    _yVal = m_pointsWithErrors[i].Y;

                    if (_yVal != dIgnoreValue)
                    {
                        if (_yVal > _yMax)
                            _yMax = _yVal;
                        if (_yVal < _yMin)
                            _yMin = _yVal;
                    }
                }
            }

            // True is returned even when every point was ignored, leaving the sentinel extremes in
            // the outputs.
            yMin = _yMin;
            yMax = _yMax;

            return true;
        }

        /// <summary>
        /// Finds the extreme first X coordinate reported by the renderer across all of this series'
        /// draw data. On a non-reversed axis that is the smallest value and on a reversed axis the
        /// largest. Returns false when no draw data reports a coordinate.
        /// </summary>
        internal bool GetPointMinXInScreenCoords(AxisX axis, out float fXCoordMin)
        {
            // The local flag holds the negation of the axis's reversed setting, so true here means
            // the axis is not reversed.
            bool bReverseX = !axis.m_bReversed;
            float fPositionMin = float.MaxValue;
            float fPositionMax = float.MinValue;
            float fx;

            //collect all possible draw datas to one list:
            List<DrawData> _dlist = new List<DrawData>();

            // Only the first chunk of each chunk list takes part, while the unchunked lists and
            // all four segment lists are added whole.
            if (this.m_pointChunks != null && this.m_pointChunks.Count > 0 && this.m_pointChunks[0].drawData != null)
            {
                _dlist.AddRange(m_pointChunks[0].drawData);
            }

            if (m_pointDrawData != null)
            {
                _dlist.AddRange(m_pointDrawData);
            }

            if (m_lineChunks != null && m_lineChunks.Count > 0 && m_lineChunks[0].drawData != null)
            {
                _dlist.AddRange(m_lineChunks[0].drawData);
            }

            if (m_lineDrawData != null)
            {
                _dlist.AddRange(m_lineDrawData);
            }

            if (this.m_pointingPart1 != null)
                _dlist.AddRange(this.m_pointingPart1);
            if (this.m_linesPart1 != null)
                _dlist.AddRange(this.m_linesPart1);
            if (this.m_pointingPart2 != null)
                _dlist.AddRange(this.m_pointingPart2);
            if (this.m_linesPart2 != null)
                _dlist.AddRange(this.m_linesPart2);

            for (int i = 0; i < _dlist.Count; i++)
            {
                DrawData _dd = _dlist[i];
                // Draw data for which the renderer reports no first coordinate is skipped.
                if (m_owner.m_rd.GetFirstXCoord(_dd, out fx))
                {
                    if (bReverseX && fx < fPositionMin)
                    {
                        fPositionMin = fx;
                    }
                    else if (!bReverseX && fx > fPositionMax)
                    {
                        fPositionMax = fx;
                    }
                }
            }

            if (bReverseX)
            {
                fXCoordMin = fPositionMin;
                return fXCoordMin < float.MaxValue;
            }
            else
            {
                fXCoordMin = fPositionMax;
                return fXCoordMin > float.MinValue;
            }
        }

        /// <summary>
        ///		Tries to find the nearest data point on screen coordinates point.
        /// </summary>
        /// <param name="xCoordinate"></param>
        /// <param name="yCoordinate"></param>
        /// <param name="nearestPointXValue"></param>
        /// <param name="nearestPointYValue"></param>
        /// <param name="nearestIndex"></param>
        /// <returns></returns>
        public bool SolveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
        {
            // Outputs default to index -1 and zero values so a false return still leaves them
            // defined.
            nearestIndex = -1;
            nearestPointXValue = 0;
            nearestPointYValue = 0;

            if (this.m_axisX == null || this.m_axisY == null)
            {
                return false;
            }

            if (this.m_owner == null)
            {
                return false;
            }

            //convert screen coords to value coords

            double xValue = 0;
            // Pixel coordinates are converted to axis values first. If either axis cannot convert
            // its coordinate, no search is attempted.
            bool bSucc = this.m_axisX.CoordToValue(xCoordinate, out xValue, false, true);

            double yValue = 0;
            bool bSucc2 = this.m_axisY.CoordToValue(yCoordinate, out yValue, true);

            if (!bSucc || !bSucc2)
            {
                return false;
            }

            // The search receives the active type and both stores, so it can read whichever one is
            // live.
            return SolveNearestDataPoint(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, this.m_pointsType, this.m_points, this.m_pointsWithErrors);
        }

        /// <summary>
        ///     Tries to find the nearest data point on specified XY value coordinates.
        /// </summary>
        /// <param name="xValue"></param>
        /// <param name="yValue"></param>
        /// <param name="nearestPointXValue"></param>
        /// <param name="nearestPointYValue"></param>
        /// <param name="nearestIndex"></param>
        /// <returns></returns>
        public bool SolveNearestDataPointByValue(double xValue, double yValue, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
        {
            // Same search as the coordinate version, but starting from values that need no
            // conversion.
            return SolveNearestDataPoint(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, this.m_pointsType, this.m_points, this.m_pointsWithErrors);
        }


        /// <summary>
        ///     Calculates the Y value of this series for specified X value.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            // Binary search over the live store for x, which presumes ascending X. An exact hit
            // reports the Y range of all points sharing that X. Otherwise Y is interpolated
            // between the two points around x, and the nearer of the two gives
            // NearestDataPointIndex.
            LineSeriesValueSolveResult _result = new LineSeriesValueSolveResult();

            // No points or a NaN x returns NoPointsFound without taking the lock.
            if (this.m_pointCount < 1 || ChartTools.IsNaN(x))
            {
                _result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return _result;
            }

            _result.SolveStatus = LineSeriesSolveStatus.OK;

            int iMinIndex = 0;

            int iMaxIndex = this.m_pointCount - 1;

            double dXPtProbing = 0;
            int iIndexProbingAt;

            lock (this.m_lockPointStore)
            {
                while (true)
                {
                    //middle index
                    iIndexProbingAt = (iMinIndex + iMaxIndex) / 2;

                    if (this.m_pointsType == PointsType.ErrorPoints)
                    {
                        dXPtProbing = this.m_pointsWithErrors[iIndexProbingAt].X;
                    }
                    else
                    {
                        dXPtProbing = this.m_points[iIndexProbingAt].X;
                    }

                    // Exact match: CollectYRangeAtSameX fills YMin and YMax from every point
                    // sharing this X.
                    if (dXPtProbing == x)
                    {
                        _result.NearestX = dXPtProbing;
                        _result.NearestDataPointIndex = iIndexProbingAt;
                        CollectYRangeAtSameX(iIndexProbingAt, ref _result);
                        return _result;
                    }

                    // The bounds can no longer shrink here, so the remaining one or two candidates
                    // are resolved directly instead of looping on.
                    if (iIndexProbingAt == iMinIndex)
                    {
                        double dXPt1 = 0;
                        double dXPt2 = 0;
                        double dYPt1 = 0;
                        double dYPt2 = 0;

                        // With two candidates the upper one is checked for an exact match first.
                        // Otherwise the probe moves to it only when it is strictly closer, so a
                        // tie stays at the lower index.
                        if (iMinIndex + 1 == iMaxIndex)
                        {
                            double dXPt = 0;
                            double dXPt3 = 0;
                            if (this.m_pointsType == PointsType.ErrorPoints)
                            {
                                dXPt = this.m_pointsWithErrors[iMaxIndex].X;
                                dXPt3 = this.m_pointsWithErrors[iIndexProbingAt].X;
                            }
                            else
                            {
                                dXPt = this.m_points[iMaxIndex].X;
                                dXPt3 = this.m_points[iIndexProbingAt].X;
                            }

                            if (dXPt == x)
                            {
                                _result.NearestX = x;
                                _result.NearestDataPointIndex = iMaxIndex;
                                if (this.m_pointsType == PointsType.ErrorPoints)
                                {
                                    _result.YMin = _result.YMax = this.m_pointsWithErrors[iMaxIndex].Y;
                                }
                                else
                                {
                                    _result.YMin = _result.YMax = this.m_points[iMaxIndex].Y;
                                }

                                return _result;
                            }

                            // Example: X 0, 2, 4 with Y 0, 10, 20 and x = 3 narrows to indices 1
                            // and 2. Distances are 1 and 1, so index 1 stays, which lies left of
                            // x; interpolation with index 2 gives Y 15. NearestDataPointIndex
                            // becomes 2 because the tie test below is strict.
                            if (Math.Abs(dXPt - x) < Math.Abs(dXPt3 - x))
                            {
                                iIndexProbingAt = iMaxIndex;
                            }
                        }

                        int iSeriesPointCount = this.m_pointCount - 1;

                        if (this.m_pointsType == PointsType.ErrorPoints)
                        {
                            // Error points: a probe left of x interpolates with the next point. At
                            // the last point the result is clamped to that point's X and Y
                            // instead.
                            if (m_pointsWithErrors[iIndexProbingAt].X < x)
                            {
                                dXPt1 = this.m_pointsWithErrors[iIndexProbingAt].X;
                                dYPt1 = this.m_pointsWithErrors[iIndexProbingAt].Y;

                                if (iIndexProbingAt < iSeriesPointCount)
                                {
                                    dXPt2 = this.m_pointsWithErrors[iIndexProbingAt + 1].X;
                                    dYPt2 = this.m_pointsWithErrors[iIndexProbingAt + 1].Y;

                                    _result = InterpolateY(x, _result, dXPt1, dYPt1, dXPt2, dYPt2);

                                    if (Math.Abs(dXPt1 - x) < Math.Abs(dXPt2 - x))
                                    {
                                        _result.NearestDataPointIndex = iIndexProbingAt;
                                    }
                                    else
                                    {
                                        _result.NearestDataPointIndex = iIndexProbingAt + 1;
                                    }

                                    return _result;
                                }
                                else//(iIndexProbingAt == iSeriesPointCount)
                                {
                                    _result.NearestX = this.m_pointsWithErrors[iSeriesPointCount].X;
                                    _result.YMin = _result.YMax = this.m_pointsWithErrors[iSeriesPointCount].Y;
                                    _result.NearestDataPointIndex = iSeriesPointCount;

                                    return _result;
                                }
                            }
                            else//if (x < this.m_pointsWithErrors[iIndexProbingAt].X)
                            {
                                // Error points: a probe right of x interpolates with the previous
                                // point. At index 0 the result is clamped to the first point.
                                if (0 < iIndexProbingAt)
                                {
                                    dXPt1 = this.m_pointsWithErrors[iIndexProbingAt - 1].X;
                                    dYPt1 = this.m_pointsWithErrors[iIndexProbingAt - 1].Y;
                                    dXPt2 = this.m_pointsWithErrors[iIndexProbingAt].X;
                                    dYPt2 = this.m_pointsWithErrors[iIndexProbingAt].Y;

                                    _result = InterpolateY(x, _result, dXPt1, dYPt1, dXPt2, dYPt2);

                                    if (Math.Abs(dXPt1 - x) < Math.Abs(dXPt2 - x))
                                    {
                                        _result.NearestDataPointIndex = iIndexProbingAt - 1;
                                    }
                                    else
                                    {
                                        _result.NearestDataPointIndex = iIndexProbingAt;
                                    }

                                    return _result;
                                }
                                else //(iIndexProbingAt == iMinIndex == 0)
                                {
                                    _result.NearestX = this.m_pointsWithErrors[0].X;
                                    _result.YMin = _result.YMax = this.m_pointsWithErrors[0].Y;
                                    _result.NearestDataPointIndex = 0;

                                    return _result;
                                }
                            }
                        }
                        else//m_pointsType==PointsType.Point
                        {
                            double dXPt;
                            double dYPt;

                            {
                                dXPt = this.m_points[iIndexProbingAt].X;
                                dYPt = this.m_points[iIndexProbingAt].Y;

                                // Plain points interpolate the same way, but x beyond either end
                                // returns NoPointsFound with NaN X instead of clamping.
                                if (dXPt < x)
                                {
                                    dXPt1 = dXPt;
                                    dYPt1 = dYPt;
                                    if (iIndexProbingAt < iSeriesPointCount)
                                    {
                                        dXPt2 = this.m_points[iIndexProbingAt + 1].X;
                                        dYPt2 = this.m_points[iIndexProbingAt + 1].Y;

                                        _result = InterpolateY(x, _result, dXPt1, dYPt1, dXPt2, dYPt2);

                                        if (Math.Abs(dXPt1 - x) < Math.Abs(dXPt2 - x))
                                        {
                                            _result.NearestDataPointIndex = iIndexProbingAt;
                                        }
                                        else
                                        {
                                            _result.NearestDataPointIndex = iIndexProbingAt + 1;
                                        }

                                        return _result;
                                    }
                                    else//(iIndexProbingAt == iSeriesPointCount)
                                    {
                                        _result.NearestX = double.NaN;
                                        _result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

                                        return _result;
                                    }
                                }
                                else//if (x < xPt)
                                {
                                    if (0 < iIndexProbingAt)
                                    {
                                        dXPt1 = this.m_points[iIndexProbingAt - 1].X;
                                        dYPt1 = this.m_points[iIndexProbingAt - 1].Y;
                                        dXPt2 = this.m_points[iIndexProbingAt].X;
                                        dYPt2 = this.m_points[iIndexProbingAt].Y;

                                        _result = InterpolateY(x, _result, dXPt1, dYPt1, dXPt2, dYPt2);

                                        if (Math.Abs(dXPt1 - x) < Math.Abs(dXPt2 - x))
                                        {
                                            _result.NearestDataPointIndex = iIndexProbingAt - 1;
                                        }
                                        else
                                        {
                                            _result.NearestDataPointIndex = iIndexProbingAt;
                                        }

                                        return _result;
                                    }
                                    else //if (iIndexProbingAt == iMinIndex == 0) 
                                    {
                                        _result.NearestX = double.NaN;
                                        _result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

                                        return _result;
                                    }
                                }
                            }
                        }
                    }

                    // The probe becomes the new lower or upper bound depending on which side of x
                    // its X lies.
                    if (dXPtProbing < x)
                    {
                        iMinIndex = iIndexProbingAt;
                    }
                    else if (x < dXPtProbing)
                    {
                        iMaxIndex = iIndexProbingAt;
                    }
                }
            }
        }

        /// <summary>
        /// Straight-line interpolation between the two points. Example: (2, 10) and (4, 20) at x =
        /// 3 give 10 + 0.5 * 10 = 15. Equal X values give the midpoint of the two Ys instead of
        /// dividing by zero. NearestX is set to x itself.
        /// </summary>
        private static LineSeriesValueSolveResult InterpolateY(double x, LineSeriesValueSolveResult result, double xPoint1, double yPoint1, double xPoint2, double yPoint2)
        {
            double xLength = xPoint2 - xPoint1;
            double yLength = yPoint2 - yPoint1;
            result.NearestX = x;

            if (xLength != 0)
            {
                result.YMin = result.YMax = yPoint1 + (x - xPoint1) / xLength * yLength;
            }
            else   //lower of points
            {
                result.YMin = result.YMax = yPoint1 + yLength / 2;
            }

            return result;
        }

        /// <summary>
        /// Collects the Y range over the run of points whose X equals the matched X, walking back
        /// from the match and then forward. Example: X 1, 2, 2, 2, 3 with Y values 4, 9, 1 at the
        /// three X = 2 points give YMin 1 and YMax 9.
        /// </summary>
        private void CollectYRangeAtSameX(int iIndexProbingAt, ref LineSeriesValueSolveResult _result)
        {
            if (m_pointsType == PointsType.ErrorPoints)
            {
                //Extract the matching point:
                double dXPt = this.m_pointsWithErrors[iIndexProbingAt].X;

                _result.YMax = double.MinValue;
                _result.YMin = double.MaxValue;

                // The backward walk includes the matched index itself, so the forward walk starts
                // one past it.
                for (int i = iIndexProbingAt; 0 <= i && this.m_pointsWithErrors[i].X == dXPt; i--)
                {
                    if (_result.YMax < m_pointsWithErrors[i].Y)
                    {
                        _result.YMax = m_pointsWithErrors[i].Y;
                    }
                    if (m_pointsWithErrors[i].Y < _result.YMin)
                    {
                        _result.YMin = m_pointsWithErrors[i].Y;
                    }
                }

                for (int i = iIndexProbingAt + 1; i < this.m_pointCount && m_pointsWithErrors[i].X == dXPt; i++)
                {
                    if (_result.YMax < m_pointsWithErrors[i].Y)
                    {
                        _result.YMax = m_pointsWithErrors[i].Y;
                    }
                    if (m_pointsWithErrors[i].Y < _result.YMin)
                    {
                        _result.YMin = m_pointsWithErrors[i].Y;
                    }
                }
            }
            else
            {
                //Extract the matching point:
                double dXPt = this.m_points[iIndexProbingAt].X;

                _result.YMax = double.MinValue;
                _result.YMin = double.MaxValue;

                for (int i = iIndexProbingAt; 0 <= i && m_points[i].X == dXPt; i--)
                {
                    if (_result.YMax < m_points[i].Y)
                    {
                        _result.YMax = m_points[i].Y;
                    }
                    if (m_points[i].Y < _result.YMin)
                    {
                        _result.YMin = m_points[i].Y;
                    }
                }

                for (int i = iIndexProbingAt + 1; i < this.m_pointCount && m_points[i].X == dXPt; i++)
                {
                    if (_result.YMax < m_points[i].Y)
                    {
                        _result.YMax = m_points[i].Y;
                    }
                    if (m_points[i].Y < _result.YMin)
                    {
                        _result.YMin = m_points[i].Y;
                    }
                }
            }
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Fields marked NonSerialized come back as zero or null after deserialization. Here
            // the progress index, the departure value and the segment lists are rebuilt, and the
            // fit is marked stale.
            this.m_iErrorLastProcessedIndex = -1;
            this.m_dDepartureIntercept = double.MinValue;

            m_pointingPart1 = new List<DrawData>();
            m_linesPart1 = new List<DrawData>();
            m_pointingPart2 = new List<DrawData>();
            m_linesPart2 = new List<DrawData>();
            m_bRegressionFittingNeedsUpdate = true;
        }

        /// <summary>
        ///     Loads data points from comma-separated-values text file.
        /// </summary>
        /// <param name="file"></param>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // A missing or empty file returns false before any parsing or change to the series.
            if (!ChartTools.FileExistsAndHasContent(file))
            {
                return false;
            }

            char SeparatorChar;
            char DecimalSeparatorChar;
            ChartTools.DetermineCharsToBeUsedBySeparatorCSV(separator, out SeparatorChar, out DecimalSeparatorChar);

            ChartTools.IterationDelegate lineParser = null;

            List<SeriesPoint> _dlp = new List<SeriesPoint>();
            List<SeriesErrorPoint> _dlep = new List<SeriesErrorPoint>();

            // The parser is chosen by the points type at call time. Lines are gathered into a
            // temporary list and reach the series only after the whole file parsed successfully.
            if (this.m_pointsType == PointsType.Points)
            {
                lineParser = delegate(string l)
                {
                    string[] parts = l.Split(new char[] { SeparatorChar });

                    // Plain-point lines need exactly two fields; any other count returns false
                    // from the line parser.
                    if (parts.Length != 2)
                    {
                        return false;
                    }

                    SeriesPoint p = default(SeriesPoint);
                    p.X = ParseCsvValue(parts[0]);
                    p.Y = ParseCsvValue(parts[1]);

                    _dlp.Add(p);

                    return true;
                };
            }
            else if (this.m_pointsType == PointsType.ErrorPoints)
            {
                lineParser = delegate(string l)
                {
                    string[] parts = l.Split(new char[] { SeparatorChar });

                    // Lines must have three or six fields. With three, only X and Y are read and
                    // the error margins stay zero. With six, the error margins are read too.
                    if (parts.Length != 3 && parts.Length != 6)
                    {
                        return false;
                    }

                    SeriesErrorPoint p = default(SeriesErrorPoint);
                    p.X = ParseCsvValue(parts[0]);
                    p.Y = ParseCsvValue(parts[1]);
                    if (parts.Length == 6)
                    {
                        p.ErrorXMinus = ParseCsvValue(parts[2]);
                        p.ErrorXPlus = ParseCsvValue(parts[3]);
                        p.ErrorYMinus = ParseCsvValue(parts[4]);
                        p.ErrorYPlus = ParseCsvValue(parts[5]);
                    }

                    _dlep.Add(p);

                    return true;
                };
            }

            // On success the parsed array is assigned through the public property, whose change
            // callback sets count, scroll indices and X statistics and notifies the chart.
            if (ChartTools.ParseCSVCommon(file, separator, lineParser).Item1)
            {
                if (this.m_pointsType == PointsType.Points)
                {
                    this.Points = _dlp.ToArray();
                }
                else if (this.m_pointsType == PointsType.ErrorPoints)
                {
                    this.PointsWithErrors = _dlep.ToArray();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        ///     Save data points to comma-separated-values text file.
        /// </summary>
        /// <param name="file"></param>
        /// <returns>Returns true if successfull.</returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // Creates missing directories and overwrites the file. Writes one header line, then
            // one line per stored point up to m_pointCount, with decimal separators converted
            // through ChartTools.Convert.
            bool bRetVal = false;
            ChartTools.CreateDirectoriesForPath(file);

            // The writer is disposed when the block ends, so the file is closed even if a write
            // throws.
            using (StreamWriter writer = File.CreateText(file))
            {
                if (this.m_pointsType == PointsType.Points)
                {
                    char SeparatorChar;
                    char DecimalSeparatorChar;
                    ChartTools.DetermineCharsToBeUsedBySeparatorCSV(separator, out SeparatorChar, out DecimalSeparatorChar);

                    if (m_points != null)
                    {
                        // Plain header: two enum values as integers, joined by the separator.
                        writer.WriteLine(((int)RedefinedArgument.XAndY).ToString() +
                                       SeparatorChar
                                       + ((int)RedefinedArgument.XAndYAndErrorInformationOnX).ToString());

                        string s;

                        // Only the first m_pointCount entries are written, so the unused capacity
                        // tail never reaches the file.
                        for (int i = 0; i < m_pointCount; i++)
                        {
                            s =
                            string.Format("{0}{1}{2}",
                                ChartTools.Convert(m_points[i].X, DecimalSeparatorChar),
                                SeparatorChar,
                                ChartTools.Convert(m_points[i].Y, DecimalSeparatorChar));

                            writer.WriteLine(s);
                        }
                    }
                }
                else if (this.m_pointsWithErrors != null && this.m_pointsType == PointsType.ErrorPoints)
                {
                    SeriesErrorPoint p;
                    char SeparatorChar;
                    char DecimalSeparatorChar;
                    ChartTools.DetermineCharsToBeUsedBySeparatorCSV(separator, out SeparatorChar, out DecimalSeparatorChar);

                    // Error-point header: six enum values as integers, one per column written
                    // below.
                    writer.WriteLine(
                        ((int)RedefinedArgument.XAndY).ToString() + SeparatorChar +
                        ((int)RedefinedArgument.XAndYAndErrorInformationOnX).ToString() + SeparatorChar +
                        ((int)RedefinedArgument.XAndYAndErrorInformationOnXMinusErrorInformationOnX).ToString() + SeparatorChar +
                        ((int)RedefinedArgument.XAndYAndErrorInformationOnXPlusErrorInformationOnX).ToString() + SeparatorChar +
                        ((int)RedefinedArgument.XAndYAndErrorInformationOnYMinus).ToString() + SeparatorChar +
                        ((int)RedefinedArgument.XAndYAndErrorInformationOnYPlus).ToString());

                    string s;
                    for (int i = 0; i < m_pointCount; i++)
                    {
                        p = m_pointsWithErrors[i];
                        // Field order is X, Y, then the X minus, X plus, Y minus and Y plus
                        // margins; placeholder 6 is the separator between them.
                        s =
                            string.Format(
                            "{0}{6}{1}{6}{2}{6}{3}{6}{4}{6}{5}",
                            ChartTools.Convert(p.X, DecimalSeparatorChar),
                            ChartTools.Convert(p.Y, DecimalSeparatorChar),
                            ChartTools.Convert(p.ErrorXMinus, DecimalSeparatorChar),
                            ChartTools.Convert(p.ErrorXPlus, DecimalSeparatorChar),
                            ChartTools.Convert(p.ErrorYMinus, DecimalSeparatorChar),
                            ChartTools.Convert(p.ErrorYPlus, DecimalSeparatorChar),
                            SeparatorChar);

                        writer.WriteLine(s);
                    }
                }

                // True is returned whenever the file was created, including when the live store
                // was null and only the plain header or nothing was written.
                bRetVal = true;
            }

            return bRetVal;
        }

        #region IDataReader

        /// <summary>
        /// Index bounds are checked against the length of the live array. An out-of-range index or
        /// a null array gives NaN.
        /// </summary>
        double IDataReader.GetDataX(int index)
        {
            if (this.m_pointsType == PointsType.Points)
            {
                if (this.m_points == null || 0 > index || index >= this.m_points.Length)
                {
                    return double.NaN;
                }
                return this.m_points[index].X;
            }
            else
            {
                if (this.m_pointsWithErrors == null || 0 > index || index >= this.m_pointsWithErrors.Length)
                {
                    return double.NaN;
                }
                return this.m_pointsWithErrors[index].X;
            }
        }

        /// <summary>
        /// Y counterpart of GetDataX, with the same bounds rule and NaN result.
        /// </summary>
        double IDataReader.GetDataY(int index)
        {
            if (this.m_pointsType == PointsType.Points)
            {
                if (this.m_points == null || 0 > index || index >= this.m_points.Length)
                {
                    return double.NaN;
                }
                return this.m_points[index].Y;
            }
            else
            {
                if (this.m_pointsWithErrors == null || 0 > index || index >= this.m_pointsWithErrors.Length)
                {
                    return double.NaN;
                }
                return this.m_pointsWithErrors[index].Y;
            }
        }

        #endregion

        /// <summary>
        /// A found point's values are converted back to pixels through the axes. If no point is
        /// found, the base class answers.
        /// </summary>
        internal override PointDouble2D GetNearestDataPoint(int xCoordinate, int yCoordinate, out PointFloat nearestPointCoordinate)
        {
            double xVal;
            double yVal;
            int index;

            if (SolveNearestDataPointByCoord(xCoordinate, yCoordinate, out xVal, out yVal, out index))
            {
                nearestPointCoordinate.X = this.m_axisX.ValueToCoord(xVal, false, null);
                nearestPointCoordinate.Y = this.m_axisY.ValueToCoord(yVal);

                return new PointDouble2D(xVal, yVal);
            }
            else
            {
                return base.GetNearestDataPoint(xCoordinate, yCoordinate, out nearestPointCoordinate);
            }
        }

        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedHandler(object sender, OldDataDroppedPointLineSeriesEventArgs e);

        /// <summary>
        ///     A topical event-driven alerter to the user when old data points are dropped.
        ///     This event can be used to notify the user that data has been lost and therefore it is time to clean up and export the obsolete data.
        /// </summary>
        [Description("Occurs when old data points have been dropped.")]
        [field: NonSerialized]
        public event OldDataDroppedHandler OldDataDropped;

        #endregion

        #region Property Changes

        /// <summary>
        /// An unchanged value returns without marking the fit stale. A change stores the kind,
        /// marks the fit stale and notifies the chart.
        /// </summary>
        internal static void OnRegressionFittingChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = (PointLineSeries)owner;
            Regression value = (Regression)e.NewValue;
            if (series.m_regressionFitting == value)
            {
                return;
            }

            series.m_regressionFitting = value;
            series.m_bRegressionFittingNeedsUpdate = true;

            series.NotifyChanged(32u, null);
        }

        /// <summary>
        /// Value has already passed CoerceRegressionPolyOrder. A change marks the fit stale and
        /// notifies.
        /// </summary>
        internal static void OnRegressionPolyOrderChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = (PointLineSeries)owner;
            int value = (int)e.NewValue;
            if (series.m_iRegressionPolyOrder == value)
            {
                return;
            }

            series.m_iRegressionPolyOrder = value;
            series.m_bRegressionFittingNeedsUpdate = true;

            series.NotifyChanged(32u, null);
        }

        /// <summary>
        /// Applied on every callback without an equality check. The shared count and statistics
        /// then follow the newly chosen store.
        /// </summary>
        internal static void OnPointsTypeChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = owner as PointLineSeries;
            PointsType value = (PointsType)e.NewValue;

            series.ApplyPointTypesToPointStore(value);

            series.NotifyChanged(32u, null);
        }

        internal static void OnPointsWithErrorsChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = (PointLineSeries)owner;
            SeriesErrorPoint[] value = (SeriesErrorPoint[])e.NewValue;
            // The same non-null reference returns at once. AddPoints relies on this so that
            // republishing its buffer does not reset the count to the buffer length.
            if (series.m_pointsWithErrors == value && value != null)
            {
                return;
            }

            lock (series.m_lockPointStore)
            {
                series.m_pointsWithErrors = value;
                if (series.m_pointsWithErrors != null)
                {
                    // The shared count is set from this array's length regardless of m_pointsType,
                    // and a null array gives 0.
                    series.m_pointCount = series.m_pointsWithErrors.Length;
                }
                else
                {
                    series.m_pointCount = 0;
                }
                series.m_iScrollModePointIndexStart = 0;                
                series.m_iScrollModePointIndexStartInRange = 0;
                series.m_bPointsCreatedByDesignerRandomizer = false;                

                series.m_pointCountInPointsWithErrors = series.m_pointCount;
                series.m_stat.PointCount = series.m_pointCount;
                series.m_bRegressionFittingNeedsUpdate = true;

                if (series.m_pointCount > 0)
                {
                    series.m_stat.XMin = series.m_pointsWithErrors[0].X;
                    series.m_stat.XMax = series.m_pointsWithErrors[series.m_pointCount - 1].X;
                }

                // PointCount is pushed with SetCurrentValue, still inside the lock, so the count
                // property matches the new array before notification.
                series.SetCurrentValue(PointLineSeriesBase.PointCountProperty, series.m_pointCount);
            }

            series.NotifyChanged(32u, null);
        }

        internal static void OnPointsChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = (PointLineSeries)owner;
            SeriesPoint[] value = (SeriesPoint[])e.NewValue;
            // The same non-null reference is ignored, which lets AddPoints and
            // SyncDependencyProperties publish the current buffer without side effects.
            if (series.m_points == value && value != null)
            {
                return;
            }

            lock (series.m_lockPointStore)
            {
                series.m_points = value;
                if (series.m_points != null)
                {
                    // Count is the full array length, so an array assigned through the property is
                    // taken to be completely filled.
                    series.m_pointCount = series.m_points.Length; 
                }
                else
                {
                    series.m_pointCount = 0;
                }
                // Recorded per-store count so a later points type switch restores this value.
                series.m_pointCountInPoints = series.m_pointCount;
                series.m_iScrollModePointIndexStart = 0;
                series.m_iScrollModePointIndexStartInRange = 0;
                series.m_bPointsCreatedByDesignerRandomizer = false;

                series.m_stat.PointCount = series.m_pointCount;
                series.m_bRegressionFittingNeedsUpdate = true;

                if (series.m_pointCount > 0)
                {
                    series.m_stat.XMin = series.m_points[0].X;
                    series.m_stat.XMax = series.m_points[series.m_pointCount - 1].X;
                }

                series.SetCurrentValue(PointLineSeriesBase.PointCountProperty, series.m_pointCount);
            }

            series.NotifyChanged(32u, null);
        }

        internal override void SyncDependencyProperties()
        {
            base.SyncDependencyProperties();

            // Pushes the plain array into the property. Because the callback sees the same
            // reference, nothing is reset.
            this.SetCurrentValue(PointsProperty, this.m_points);
        }

        internal static void OnScrollingStabilizingChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = (PointLineSeries)owner;
            bool value = (bool)e.NewValue;

            // An unchanged value returns early. A change stores it in the scroll-mode pixel
            // rounding flag and notifies.
            if (series.m_bScrollModeShiftPixelRounding == value)
            {
                return;
            }

            series.m_bScrollModeShiftPixelRounding = value;

            series.NotifyChanged(32u, null);
        }

        internal static void OnErrorBarsChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = (PointLineSeries)owner;
            ErrorBarSettings value = (ErrorBarSettings)e.NewValue;
            // The same non-null instance is ignored, which is what InitializeErrorBarSettings
            // relies on.
            if (series.m_errorBarSettings == value && value != null)
            {
                return;
            }

            if (series.m_errorBarSettings != null)
            {
                // The previous settings are disposed before the new value is stored. Assigning
                // null therefore leaves the series with no settings, unlike
                // ChangeErrorBarSettings.
                series.m_errorBarSettings.Dispose();
            }

            series.m_errorBarSettings = value;

            series.NotifyChanged(32u, null);
        }

        internal static void OnScrollModePointsKeepLevelChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = (PointLineSeries)owner;
            int value = (int)e.NewValue;
            // Stored without an equality check and without notifying the chart. The value was
            // already clamped by CoerceScrollModePointsKeepLevel.
            series.m_iScrollModePointsKeepLevel = value;
        }

        internal static void OnCursorTrackEnabledChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = (PointLineSeries)owner;
            bool value = (bool)e.NewValue;
            if (series.m_bEnableCursorTracking == value)
            {
                return;
            }
            series.m_bEnableCursorTracking = value;

            // Cursor tracking, coloring and continuous-break changes notify with a different code
            // than the data-related setters.
            series.NotifyChanged(0u, null);
        }

        internal static void OnIndividualPointColoringChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = (PointLineSeries)owner;
            PointColoringTarget value = (PointColoringTarget)e.NewValue;
            if (series.m_eColoringSource == value)
            {
                return;
            }

            // A change takes effect on the next CalculatePoints, which checks this field to decide
            // whether to read per-point colors.
            series.m_eColoringSource = value;

            series.NotifyChanged(0u, null);
        }

        internal static void OnContinuousOverScaleBreakChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e)
        {
            PointLineSeries series = (PointLineSeries)owner;
            bool value = (bool)e.NewValue;
            if (series.m_bContinuousOverScaleBreak == value)
            {
                return;
            }

            // Read by CalculatePoints to decide whether to skip the erase back-off and whether to
            // add connecting points at segment edges.
            series.m_bContinuousOverScaleBreak = value;

            series.NotifyChanged(0u, null);
        }

        internal static object CoerceRegressionPolyOrder(DependencyObject owner, object value)
        {
            int order = (int)value;

            // Orders below -1 are raised to -1. Example: -5 becomes -1, which means automatic
            // order. Zero and positive orders pass unchanged.
            if (order < -1)
            {
                order = -1;
            }

            return order;
        }

        internal static object CoerceScrollModePointsKeepLevel(DependencyObject owner, object value)
        {
            int level = (int)value;

            // Clamps into 1..100. Examples: 0 becomes 1, and 250 becomes 100.
            if (level > 100)
            {
                level = 100;
            }
            else if (level < 1)
            {
                level = 1;
            }

            return level;
        }

        #endregion Property Changes

        #region Command Properties

        /// <summary>
        /// Command for binding a save action: the parameter is used as the file name, with
        /// automatic separator choice.
        /// </summary>
        public ICommand SaveToCsv
        {
            get
            {
                return m_saveToCsv;
            }
        }

        private DelegateCommand m_saveToCsv;

        /// <summary>
        /// Called from Construct, so every instance, including Freezable copies, has the command.
        /// </summary>
        private void InitializeCommands()
        {
            this.m_saveToCsv = new DelegateCommand(new Action<object>(this.ExecuteSaveToCsv));
        }

        /// <summary>
        /// A parameter that is not a string reaches SaveToCSV as null. The boolean result is
        /// discarded.
        /// </summary>
        private void ExecuteSaveToCsv(object filename)
        {
            SaveToCSV(filename as string, SeparatorCSV.Auto);
        }

        #endregion

        /// <summary>
        /// Freezable copying needs a fresh instance of the concrete type, which the parameterless
        /// constructor provides.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PointLineSeries();
        }

        #region Dependency Properties

        /// <summary>
        ///     Specifies, which regression fitting to calculate
        /// </summary>
        public static readonly DependencyProperty RegressionFittingProperty = DependencyProperty.Register("RegressionFitting", typeof(Regression), typeof(PointLineSeries), new PropertyMetadata(Regression.None, OnRegressionFittingChanged));

        /// <summary>
        ///     Gets or sets regression fitting to data points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets regression fitting to data points. This is a dependency property.")]
        [DefaultValue(Regression.None)]
        public Regression RegressionFitting
        {
            get
            {
                return (Regression)GetValue(RegressionFittingProperty);
            }
            set
            {
                this.SetValue(RegressionFittingProperty, value);
            }
        }

        /// <summary>
        /// Default order 3, with a change callback and a coercion that raises values below -1 to
        /// -1.
        /// </summary>
        public static readonly DependencyProperty RegressionPolyOrderProperty =
                    ChartNode.RegisterProperty<int, PointLineSeries>
            ("RegressionPolyOrder", 3, new PropertyChangedCallback(OnRegressionPolyOrderChanged), new ChartNode.CoerceValueDelegate(CoerceRegressionPolyOrder), null);

        /// <summary>
        ///     Gets or sets polynomial regression order. This is a dependency property.
        /// </summary>
        [Description("Gets or sets polynomial regression order. This is a dependency property.")]
        [DefaultValue(3)]
        public int RegressionPolyOrder
        {
            get
            {
                return (int)GetValue(RegressionPolyOrderProperty);
            }
            set
            {
                SetValue(RegressionPolyOrderProperty, value);
            }
        }

        /// <summary>
        ///     Specifies, what type of data points, standard or points with error, are being used 
        /// </summary>
        public static readonly DependencyProperty PointsTypeProperty = DependencyProperty.Register("PointsType", typeof(PointsType), typeof(PointLineSeries), new PropertyMetadata(PointsType.Points, OnPointsTypeChanged));

        /// <summary>
        ///     Gets or sets points type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets points type. This is a dependency property.")]
        [DefaultValue(PointsType.Points)]
        public PointsType PointsType
        {
            get
            {
                return (PointsType)GetValue(PointsTypeProperty);
            }
            set
            {
                this.SetValue(PointsTypeProperty, value);
            }
        }

        /// <summary>
        ///     Series points with error tolerance indicators.
        /// </summary>
        public static readonly DependencyProperty PointsWithErrorsProperty = DependencyProperty.Register("PointsWithErrors", typeof(SeriesErrorPoint[]), typeof(PointLineSeries), new PropertyMetadata(null, OnPointsWithErrorsChanged));

        /// <summary>
        ///     Gets or sets series points with error tolerance indicators. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points with error tolerance indicators. This is a dependency property.")]
        public SeriesErrorPoint[] PointsWithErrors
        {
            get
            {
                return GetValue(PointsWithErrorsProperty) as SeriesErrorPoint[];
            }
            set
            {
                this.SetValue(PointsWithErrorsProperty, value);
            }
        }

        /// <summary>
        ///     Series points.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(SeriesPoint[]), typeof(PointLineSeries), new PropertyMetadata(null, OnPointsChanged));

        /// <summary>
        ///     Gets or sets series points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public SeriesPoint[] Points
        {
            get
            {
                // Returns the property value. After AddPoints this is the backing buffer, whose
                // length can be greater than PointCount.
                return GetValue(PointsProperty) as SeriesPoint[];
            }
            set
            {
                this.SetValue(PointsProperty, value);
            }
        }

        /// <summary>
        /// Default false. Changes are copied to the scroll-mode pixel rounding flag.
        /// </summary>
        public static readonly DependencyProperty ScrollingStabilizingProperty = DependencyProperty.Register("ScrollingStabilizing", typeof(bool), typeof(PointLineSeries), new PropertyMetadata(false, OnScrollingStabilizingChanged));

        /// <summary>
        ///     Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.")]
        [DefaultValue(false)]
        public bool ScrollingStabilizing
        {
            get
            {
                return (bool)GetValue(ScrollingStabilizingProperty);
            }
            set
            {
                SetValue(ScrollingStabilizingProperty, value);
            }
        }

        /// <summary>
        ///     ErrorBarSettings to series. Error tolerance bars.
        /// </summary>
        public static readonly DependencyProperty ErrorBarsProperty = DependencyProperty.Register("ErrorBars", typeof(ErrorBarSettings), typeof(PointLineSeries), new PropertyMetadata(null, OnErrorBarsChanged));

        /// <summary>
        ///     Gets or sets error bars. This is a dependency property.
        /// </summary>
        [Description("Gets or sets error bars. This is a dependency property.")]
        public ErrorBarSettings ErrorBars
        {
            get
            {
                return (ErrorBarSettings)GetValue(ErrorBarsProperty);
            }
            set
            {
                SetValue(ErrorBarsProperty, value);
            }
        }

        /// <summary>
        ///     Defines, how often the draw data is cleared when XAxis is in scroll mode. 5 by default
        /// </summary>
        public static readonly DependencyProperty ScrollModePointsKeepLevelProperty =
                    ChartNode.RegisterProperty<int, PointLineSeries>
            ("ScrollModePointsKeepLevel", 5, new PropertyChangedCallback(OnScrollModePointsKeepLevelChanged), new ChartNode.CoerceValueDelegate(CoerceScrollModePointsKeepLevel), null);

        /// <summary>
        ///     Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.
        /// </summary>
        [Description("Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.")]
        [DefaultValue(typeof(int), "5")]
        public int ScrollModePointsKeepLevel
        {
            get
            {
                return (int)GetValue(ScrollModePointsKeepLevelProperty);
            }
            set
            {
                SetValue(ScrollModePointsKeepLevelProperty, value);
            }
        }

        /// <summary>
        /// Default true. The change callback copies the value into the cursor tracking field.
        /// </summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty = DependencyProperty.Register("CursorTrackEnabled", typeof(bool), typeof(PointLineSeries), new PropertyMetadata(true, OnCursorTrackEnabledChanged));

        /// <summary>
        ///     Gets or sets if cursor tracking is enabled. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get
            {
                return (bool)GetValue(CursorTrackEnabledProperty);
            }
            set
            {
                SetValue(CursorTrackEnabledProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="IndividualPointColoring"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty IndividualPointColoringProperty =
            DependencyProperty.Register("IndividualPointColoring", typeof(PointColoringTarget), typeof(PointLineSeries), new PropertyMetadata(PointColoringTarget.Off, OnIndividualPointColoringChanged));

        /// <summary>
        ///     Gets or sets the IndividualPointColoring.
        /// </summary>
        public PointColoringTarget IndividualPointColoring
        {
            // The getter reads the field rather than the property. The change callback keeps the
            // two equal after each SetValue.
            get
            {
                return m_eColoringSource;
            }
            set
            {
                this.SetValue(IndividualPointColoringProperty, value);
            }
        }

        /// <summary>
        /// Default false. When true, CalculatePoints draws across scale breaks by carrying the
        /// first point of the next segment.
        /// </summary>
        public static readonly DependencyProperty ContinuousOverScaleBreakProperty = DependencyProperty.Register("ContinuousOverScaleBreak", typeof(bool), typeof(PointLineSeries), new PropertyMetadata(false, OnContinuousOverScaleBreakChanged));

        /// <summary>
        ///     Gets or sets whether to draw a linear connecting line over ExcludeRange. This is a dependency property.
        /// </summary>
        [Description("Draws a connecting line over ExcludeRange gap, if this flag is set. This is a dependency property.")]
        [DefaultValue(false)]
        public bool ContinuousOverScaleBreak
        {
            get
            {
                return (bool)GetValue(ContinuousOverScaleBreakProperty);
            }
            set
            {
                SetValue(ContinuousOverScaleBreakProperty, value);
            }
        }

        #endregion DependencyProperties
    }
}
