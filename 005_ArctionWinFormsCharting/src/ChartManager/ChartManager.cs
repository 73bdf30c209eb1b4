/*
 * Coordinates a set of charts so that an XY series dragged on one chart can be dropped onto an
 * axis of another, and optionally runs a background loop that forces garbage collection every
 * three seconds. Charts register through AddChart, and the drag flow then runs in order:
 * OnDragStarted records the series, OnCursorDragging picks the mouse cursor while the pointer
 * moves, and OnDragEnded hit-tests the axes of every registered chart. On a successful drop,
 * SetSeriesDrag2 moves the series between the views' per-type lists, and OnDragFinished raises
 * SeriesDragFinished. The MemoryGarbageCollecting property, the completion handler and Dispose
 * share one BackgroundWorker and a restart flag to start, stop and restart the collection loop.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Runtime.CompilerServices;

using Arction.WinForms.Charting;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views;

namespace Arction.WinForms.Charting.ChartManager
{
    /// <summary>
    /// Chart manager that handles charts co-operation 
    /// such as series drag and drop.
    /// </summary>
    [Description("Chart manager handles charts co-operation.")]
    public sealed class ChartManager : Component
    {
        #region Delegates.
        /// <summary>
        /// Delegate for SeriesDragFinished event.
        /// </summary>
        [Description("Delegate for SeriesDragFinished event.")]
        public delegate void SeriesDragFinishedHandler(SeriesBaseXY series, LightningChart sourceChart, LightningChart targetChart, AxisY targetYAxis);
        /// <summary>
        /// Delegate for SeriesDragStarted event.
        /// </summary>
        [Description("Delegate for SeriesDragStarted event.")]
        public delegate void SeriesDragStartedHandler(LightningChart chart, SeriesBaseXY series);
        #endregion // Delegates.

        #region Local variables.
        /// <summary>
        /// Backing field for Name; ToString does not use it.
        /// </summary>
        string m_strName = "";
        /// <summary>
        /// Charts that take part in drag and drop; OnDragEnded and OnCursorDragging scan them in
        /// list order, so order decides which chart wins when several are hit.
        /// </summary>
        internal List<LightningChart> m_listCharts = new List<LightningChart>();
        [NonSerialized()]
        internal Arction.WinForms.Charting.SeriesXY.SeriesBaseXY m_seriesUnderDragging;
        /// <summary>
        /// Set when collection is switched on while the worker is still running; the completion
        /// handler then starts a fresh run and clears it. It also stops a second cancel-and-restart
        /// from being queued while one is pending.
        /// </summary>
        bool m_bStartNewBackgroundWorker = false;
        /// <summary>
        /// Backing field for MemoryGarbageCollecting; it only records the requested state and is
        /// not read by the worker loop.
        /// </summary>
        internal bool m_bCollectGarbage = false;
        /// <summary>
        /// Chart that OnDragStarted recorded as the owner of the series being dragged.
        /// </summary>
        LightningChart m_seriesUnderDraggingOwnerChart = null;
        #endregion // Local variables.

        #region Events.
        /// <summary>
        /// Handler list for SeriesDragStarted, changed only through the lock-free accessors below.
        /// </summary>
        [NonSerialized()]
        SeriesDragStartedHandler m_evSeriesDragStarted;
        /// <summary>
        /// Series dragging has started on a chart.
        /// </summary>
        [Description("Series dragging has started on a chart.")]
        public event SeriesDragStartedHandler SeriesDragStarted
        {
            // Compare-and-swap loop: builds a combined delegate from the value just read and
            // stores it only if the field still holds that value, retrying when another thread
            // changed it in between, so concurrent subscriptions are not lost.
            add
            {
                SeriesDragStartedHandler o, n;
                do
                {
                    o = m_evSeriesDragStarted;
                    n = (SeriesDragStartedHandler)Delegate.Combine(o, value);
                }
                while (o != System.Threading.Interlocked.CompareExchange(ref m_evSeriesDragStarted, n, o));
            }
            // Same retry loop as add; removing a handler that is not subscribed leaves the list
            // unchanged.
            remove
            {
                SeriesDragStartedHandler o, n;
                do
                {
                    o = m_evSeriesDragStarted;
                    n = (SeriesDragStartedHandler)Delegate.Remove(o, value);
                }
                while (o != System.Threading.Interlocked.CompareExchange(ref m_evSeriesDragStarted, n, o));
            }
        }

        /// <summary>
        /// Handler list for SeriesDragFinished, updated with the same compare-and-swap pattern as
        /// SeriesDragStarted.
        /// </summary>
        [NonSerialized()]
        SeriesDragFinishedHandler m_evSeriesDragFinished;
        /// <summary>
        /// Series dragging has finished on a chart.
        /// </summary>
        [Description("Series dragging has finished on a chart.")]
        public event SeriesDragFinishedHandler SeriesDragFinished
        {
            // Retries until the combined delegate is swapped in against an unchanged field value.
            add
            {
                SeriesDragFinishedHandler o, n;
                do
                {
                    o = m_evSeriesDragFinished;
                    n = (SeriesDragFinishedHandler)Delegate.Combine(o, value);
                }
                while (o != System.Threading.Interlocked.CompareExchange(ref m_evSeriesDragFinished, n, o));
            }
            // Retries until the reduced delegate is swapped in against an unchanged field value.
            remove
            {
                SeriesDragFinishedHandler o, n;
                do
                {
                    o = m_evSeriesDragFinished;
                    n = (SeriesDragFinishedHandler)Delegate.Remove(o, value);
                }
                while (o != System.Threading.Interlocked.CompareExchange(ref m_evSeriesDragFinished, n, o));
            }
        }
        #endregion // Events.

        #region Constructors.
        /// <summary>
        /// ChartManager constructor.
        /// </summary>
        public ChartManager()
        {
            // Creates the garbage collection worker; it must exist before MemoryGarbageCollecting
            // or Dispose touch it.
            this.Init();
        }

        /// <summary>
        /// ChartManager constructor with container.
        /// </summary>
        public ChartManager(System.ComponentModel.IContainer container)
        {
            // Registering with the container lets the container dispose this component with the
            // form; a null container throws here before Init runs.
            container.Add(this);
            this.Init();
        }

        /// <summary>
        /// Shared by both constructors so the worker is set up the same way either way.
        /// </summary>
        void Init()
        {
            InitializeComponent();
        }
        #endregion // Constructors.

        #region Properties & Methods.
        /// <summary>
        /// Use separate thread for forced garbage collection. 
        /// Increases data drawing smoothness, but causes some extra CPU overhead.
        /// Recommended to be used with multi-core processors.
        /// </summary>
        [Category("ChartManager")]
        [Description("Use separate thread for forced garbage collection. \nIncreases data drawing smoothness, but causes some extra CPU overhead.\nRecommended to be used with multi-core processors.")]
        public bool MemoryGarbageCollecting
        {
            get
            {
                return m_bCollectGarbage;
            }
            set
            {
                m_bCollectGarbage = value;
                // Turning collection on has two paths: if a run is active and no restart is
                // queued, that run is cancelled and a one-shot completion handler restarts it;
                // otherwise a new run is started directly.
                if (m_bCollectGarbage)
                {
                    // RunWorkerAsync cannot be called while IsBusy, so the restart is deferred to
                    // RunWorkerCompleted, which fires only after the old run has left its loop.
                    if (backgroundWorkerGC.IsBusy && !m_bStartNewBackgroundWorker)
                    {
                        backgroundWorkerGC.CancelAsync();
                        m_bStartNewBackgroundWorker = true;
                        // Subscribed per restart request; the handler removes itself, so repeated
                        // true assignments do not stack handlers while the flag is set.
                        backgroundWorkerGC.RunWorkerCompleted += backgroundWorkerGC_RunWorkerCompleted;
                    }
                    else
                    {
                        // Any exception from starting the worker is ignored, for example when it
                        // is still busy with a restart already queued, so setting the property
                        // never throws.
                        try
                        {
                            backgroundWorkerGC.RunWorkerAsync();
                        }
                        catch
                        {
                        }
                    }
                }
                else if (!backgroundWorkerGC.CancellationPending)
                {
                    // Checking CancellationPending first avoids repeating the cancel request when
                    // one is already in flight.
                    backgroundWorkerGC.CancelAsync();
                }
            }
        }
        
        /// <summary>
        /// Runs once after a cancelled run ends, because it unsubscribes itself before doing
        /// anything else.
        /// </summary>
        void backgroundWorkerGC_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            backgroundWorkerGC.RunWorkerCompleted -= backgroundWorkerGC_RunWorkerCompleted;
            // The flag is cleared only after the new run has been started, so a property
            // assignment in between still sees the restart as pending.
            if (m_bStartNewBackgroundWorker)
            {
                backgroundWorkerGC.RunWorkerAsync();
                m_bStartNewBackgroundWorker = false;
            }
        }

        /// <summary>
        /// Name of the component.
        /// </summary>
        [Description("Name of the component.")]
        public string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                m_strName = value;
            }
        }

        /// <summary>
        /// List of charts to be coordinated.
        /// Don't add items with form designer.
        /// Instead, use ChartManager property for each chart to assign the manager.
        /// </summary>
        [Category("ChartManager")]
        [Description("List of charts to be coordinated.\nDon't add items with form designer.\nInstead, use ChartManager property for each chart to assign the manager.")]
        public List<LightningChart> Charts
        {
            // Returns the live list, not a copy; items added to it directly skip the duplicate
            // check in AddChart.
            get
            {
                return m_listCharts;
            }
        }

        /// <summary>
        /// Add chart to chart manager.
        /// </summary>
        /// <param name="chart">Chart to be added to list.</param>
        internal void AddChart(LightningChart chart)
        {
            // The Contains check keeps each chart in the list at most once, so a chart is never
            // hit-tested twice.
            if (!m_listCharts.Contains(chart))m_listCharts.Add(chart);
        }

        /// <summary>
        /// Remove chart from chart manager.
        /// </summary>
        /// <param name="chart">Chart to be removed from manager.</param>
        internal void RemoveChart(LightningChart chart)
        {
            // Removing a chart that is not in the list does nothing.
            if (m_listCharts.Contains(chart)) m_listCharts.Remove(chart);
        }

        /// <summary>
        /// Requests for series dragging to be started.
        /// </summary>
        /// <param name="chart">Chart, from where the dragging was started from.</param>
        /// <param name="view">View, which contains series.</param>
        /// <param name="series">Series to be dragged.</param>
        internal void OnDragStarted(LightningChart chart, ViewBase view, SeriesBaseXY series)
        {
            // With a null chart or series, nothing is recorded and no event is raised.
            if (chart != null && series != null)
            {
                m_seriesUnderDragging = series;
                m_seriesUnderDraggingOwnerChart = chart;
                if (m_evSeriesDragStarted != null)
                    m_evSeriesDragStarted(chart, series);
            }
        }

        /// <summary>
        /// Requests for series dragging to be stopped.
        /// </summary>
        /// <param name="chart">Chart, in which space the dragging was finished.</param>
        /// <param name="view">View, in which space the dragging was finished.</param>
        /// <param name="series">Dragged series.</param>
        /// <param name="posOnChart">Mouse position inside the chart, where cursor was moved last.</param>
        internal void OnDragEnded(LightningChart chart, ViewBase view, SeriesBaseXY series, PointFloatXY posOnChart)
        {
            // Both the chart under the pointer and the series are needed for the coordinate
            // conversion and the move.
            if (chart == null || series == null) return;

            // Converts the pointer from the source chart's pixels into view coordinates, which
            // each registered chart can map back into its own pixels.
            PointFloatXY posOnViewf = chart.PointToView(posOnChart);

            //Check if series dragging is over some chart.
            foreach (LightningChart ch in m_listCharts)
            {
                // The same screen point expressed in this chart's pixel space, so the axis hit
                // tests below compare like with like.
                PointIntXY pt = ExtensionsClass.ToPointIntXY(ch.ViewToPoint(posOnViewf));

                // Only XY views take part; for other views the loop finds nothing and the series
                // stays where it was.
                if (view is ViewXY)
                {
                    ViewXY sourceView = (ViewXY)view;
                    ViewXY binding = ch.ViewXY;

                    // Y axes are tried before X axes, and the first axis that is hit and accepts
                    // the series ends the method.
                    int iYAxisCount = binding.m_listYAxes != null ? binding.m_listYAxes.Count : 0;
                    for (int iYAxis = 0; iYAxis < iYAxisCount; iYAxis++)
                    {
                        AxisY axisY = binding.m_listYAxes[iYAxis];
                        // Axes that do not allow drag and drop are skipped even when the pointer
                        // is on them.
                        if (axisY.m_bAllowSeriesDragDrop)
                        if (axisY.HitTest(pt.X, pt.Y) || axisY.HitTestOuter(pt.X, pt.Y))
                        {
                            // Dropping onto the series' own chart is not a move. SetSeriesDrag2
                            // runs first and must succeed, so an unsupported type or a series
                            // already in the target view falls through to the next axis.
                            if (ch != chart && SetSeriesDrag2(series, sourceView, binding, AxisBinding.YAxis))
                            {
                                // Drawing data built for the old view is released before the
                                // series is rebound to the target view.
                                series.FreeDrawData(false);
                                series.SetOwnerView(binding);
                                // The series is bound to the Y axis that was hit, by its index in
                                // the target view's list.
                                series.AssignYAxisIndex = iYAxis;

                                // The X axis index is kept only when both views have the same
                                // number of X axes; otherwise it resets to 0. For example, source
                                // 2 and target 2 keeps index 1, while source 2 and target 3 gives
                                // 0.
                                int iSSourceXAxes = sourceView.m_listXAxes != null ? sourceView.m_listXAxes.Count : 0;
                                int iSTargetXAxes = binding.m_listXAxes != null ? binding.m_listXAxes.Count : 0;
                                if (iSSourceXAxes == iSTargetXAxes)
                                    series.AssignXAxisIndex = series.m_iAssignXAxisIndex;
                                else
                                    series.AssignXAxisIndex = 0;

                                ((IChartNodeInt)chart).NotifyInvalidate(this, this, 16u, "");
                                
                                // The finished event is raised between the two invalidations,
                                // after the series already belongs to the target view.
                                OnDragFinished(chart, chart.m_viewXY, series);
                                ((IChartNodeInt)ch).NotifyInvalidate(this, this, 16u, "");
                                // The first successful drop ends the search, so later axes and
                                // charts are not checked.
                                return;
                            }
                        }
                    }

                    // Reached only when no Y axis of this chart took the series; the same flow as
                    // above, with the roles of X and Y swapped.
                    int iXAxisCount = binding.m_listXAxes != null ? binding.m_listXAxes.Count : 0;
                    for (int iXAxis = 0; iXAxis < iXAxisCount; iXAxis++)
                    {
                        AxisX axisX = binding.m_listXAxes[iXAxis];
                        if(axisX.m_bAllowSeriesDragDrop)
                        if (axisX.HitTest(pt.X, pt.Y) || axisX.HitTestOuter(pt.X, pt.Y))
                        {
                            // Passing XAxis lets SetSeriesDrag2 refuse bands that are bound to Y
                            // axes.
                            if (ch != chart && SetSeriesDrag2(series, sourceView, binding, AxisBinding.XAxis))
                            {
                                series.FreeDrawData(false);
                                series.SetOwnerView(binding);
                                // The series is bound to the X axis that was hit.
                                series.AssignXAxisIndex = iXAxis;

                                // The Y axis index is kept when both views have the same Y axis
                                // count, otherwise it resets to 0.
                                int iSSourceYAxes = sourceView.m_listYAxes != null ? sourceView.m_listYAxes.Count : 0;
                                int iSTargetYAxes = binding.m_listYAxes != null ? binding.m_listYAxes.Count : 0;
                                if (iSSourceYAxes == iSTargetYAxes)
                                    series.AssignYAxisIndex = series.m_iAssignYAxisIndex;
                                else
                                    series.AssignYAxisIndex = 0;

                                ((IChartNodeInt)chart).NotifyInvalidate(this, this, 16u, "");

                                // Same order as the Y-axis branch: invalidate the source chart,
                                // raise the event, then invalidate the target chart.
                                OnDragFinished(chart, chart.m_viewXY, series);
                                ((IChartNodeInt)ch).NotifyInvalidate(this, this, 16u, "");
                                // Stops after the first accepted drop.
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the series from the source view's list for its type into the target view's list
        /// and returns true only when that move happened. It returns false when the target already
        /// holds the series, when a checked target list is null, or when the type is none of those
        /// listed. The first matching type test wins, so the order of the branches decides where a
        /// type matching several tests goes.
        /// </summary>
        static bool SetSeriesDrag2(SeriesBaseXY series, ViewXY fromView, ViewXY toView, AxisBinding binding)
        {
            if (series is FreeformPointLineSeries)
            {
                FreeformPointLineSeries s = series as FreeformPointLineSeries;
                // The series is added to the target before it is removed from the source, and true
                // is returned only after both steps.
                if (toView.m_listFreeformPointLineSeries != null && !toView.m_listFreeformPointLineSeries.Contains(s))
                {
                    toView.m_listFreeformPointLineSeries.Add(s as FreeformPointLineSeries);
                    fromView.m_listFreeformPointLineSeries.Remove(s as FreeformPointLineSeries);
                    return true;
                }
            }
            else if (series is PointLineSeries)
            {
                PointLineSeries s = series as PointLineSeries;
                // This list is not null-checked, unlike the freeform list above.
                if (!toView.m_listPointLineSeries.Contains(s))
                {
                    toView.m_listPointLineSeries.Add(s as PointLineSeries);
                    fromView.m_listPointLineSeries.Remove(s as PointLineSeries);
                    return true;
                }
            }
            else if (series is SampleDataSeries)
            {
                SampleDataSeries s = series as SampleDataSeries;
                // A null target list means the view cannot take sample data series, so the move is
                // refused.
                if (toView.m_listSampleDataSeries != null && !toView.m_listSampleDataSeries.Contains(s))
                {
                    toView.m_listSampleDataSeries.Add(s as SampleDataSeries);
                    fromView.m_listSampleDataSeries.Remove(s as SampleDataSeries);
                    return true;
                }
            }
            else if (series is ConstantLine)
            {
                ConstantLine s = series as ConstantLine;
                // Constant lines move with no extra rebuild step.
                if (!toView.m_listConstantLineSeries.Contains(s))
                {
                    toView.m_listConstantLineSeries.Add(s as ConstantLine);
                    fromView.m_listConstantLineSeries.Remove(s as ConstantLine);
                    return true;
                }
            }
            else if (series is BarSeries)
            {
                BarSeries s = series as BarSeries;
                // A null target bar list refuses the move.
                if (toView.m_listBarSeries != null && !toView.m_listBarSeries.Contains(s))
                {
                    toView.m_listBarSeries.Add(s as BarSeries);
                    fromView.m_listBarSeries.Remove(s as BarSeries);
                    return true;
                }
            }
            else if (series is Band)
            {
                Band s = series as Band;
                // A band moves only when the axis kind it was dropped on matches its own binding,
                // so a band bound to a Y axis cannot be dropped on an X axis, and the reverse.
                if (binding == AxisBinding.YAxis)//If attaching band to Y axis, make sure that horizontal bands can be attached.
                {
                    if (s.m_enumBinding == AxisBinding.YAxis)
                    {
                        // A null target list counts as not containing the band, but the next check
                        // still refuses the move in that case.
                        bool bContains = toView.m_listBands != null ? toView.m_listBands.Contains(s) : false;
                        // Both band lists must exist, because the band is removed from the source
                        // list as well as added to the target list.
                        if (toView.m_listBands != null && fromView.m_listBands != null && !bContains)
                        {
                            toView.m_listBands.Add(s);
                            fromView.m_listBands.Remove(s);
                            return true;
                        }
                    }
                }
                else//If attaching band to X axis, make sure that vertical bands can be attached.
                {
                    // Drop on an X axis: only bands bound to X axes are accepted.
                    if (s.m_enumBinding == AxisBinding.XAxis)
                    {
                        bool bContains = toView.m_listBands != null ? toView.m_listBands.Contains(s) : false;
                        if (toView.m_listBands != null && fromView.m_listBands != null && !bContains)
                        {
                            toView.m_listBands.Add(s);
                            fromView.m_listBands.Remove(s);
                            return true;
                        }
                    }
                }
                // Any band not moved above ends here, so band handling never reaches the generic
                // false at the end.
                return false;
            }
            else if (series is StockSeries)
            {
                StockSeries s = series as StockSeries;
                // Stock series move without a null check on the target list.
                if (!toView.m_listStockStickSeries.Contains(s))
                {
                    toView.m_listStockStickSeries.Add(s as StockSeries);
                    fromView.m_listStockStickSeries.Remove(s as StockSeries);
                    return true;
                }
            }
            else if (series is AreaSeries)
            {
                AreaSeries s = series as AreaSeries;
                if (!toView.m_listAreaSeries.Contains(s))
                {
                    toView.m_listAreaSeries.Add(s as AreaSeries);
                    fromView.m_listAreaSeries.Remove(s as AreaSeries);
                    // Area series are invalidated after the move so their cached geometry is
                    // rebuilt for the new view.
                    s.Invalidate();
                    return true;
                }
            }
            else if (series is HighLowSeries)
            {
                HighLowSeries s = series as HighLowSeries;
                if (!toView.m_listHighLowSeries.Contains(s))
                {
                    toView.m_listHighLowSeries.Add(s as HighLowSeries);
                    fromView.m_listHighLowSeries.Remove(s as HighLowSeries);
                    // High-low series are invalidated after the move, as area series are.
                    s.Invalidate();
                    return true;
                }
            }
            else if (series is PolygonSeries)
            {
                PolygonSeries s = series as PolygonSeries;
                if (toView.m_listPolygonSeries != null && !toView.m_listPolygonSeries.Contains(s))
                {
                    toView.m_listPolygonSeries.Add(s as PolygonSeries);
                    fromView.m_listPolygonSeries.Remove(s as PolygonSeries);
                    // The polygon path is rebuilt after the move rather than kept from the old
                    // view.
                    s.CreatePolygonPath();
                    return true;
                }
            }
            else if (series is IntensityGridSeries)
            {
                IntensityGridSeries s = series as IntensityGridSeries;
                if (toView.m_listIntensityGridSeries != null && !toView.m_listIntensityGridSeries.Contains(s))
                {
                    toView.m_listIntensityGridSeries.Add(s as IntensityGridSeries);
                    fromView.m_listIntensityGridSeries.Remove(s as IntensityGridSeries);
                    // The grid image is rebuilt for the target view after the list move.
                    s.CreateImage();
                    return true;
                }
            }
            else if (series is IntensityMeshSeries)
            {
                IntensityMeshSeries s = series as IntensityMeshSeries;
                if (!toView.m_listIntensityMeshSeries.Contains(s))
                {
                    toView.m_listIntensityMeshSeries.Add(s as IntensityMeshSeries);
                    fromView.m_listIntensityMeshSeries.Remove(s as IntensityMeshSeries);
                    // The mesh image is rebuilt after the move, as for the intensity grid.
                    s.CreateImage();
                    return true;
                }
            }
            // Types not listed above are never moved.
            return false;
        }

        /// <summary>
        /// Requests for series dragging to be finished.
        /// </summary>
        /// <param name="chart">Chart, from where the dragging is finished.</param>
        /// <param name="view">View, from where the dragging is finished.</param>
        /// <param name="series">Dragged series.</param>
        internal void OnDragFinished(LightningChart chart, ViewBase view, SeriesBaseXY series)
        {
            // The third and fourth arguments are read from the series when the event is raised, so
            // after a drop they reflect its reassigned owner view.
            if (m_evSeriesDragFinished != null)
                m_evSeriesDragFinished(series, chart, series.OwnerChart, series.Y);
        }

        /// <summary>
        /// Request for dragged series cursor to be set.
        /// </summary>
        /// <param name="targetChart">Chart where the dragging is over.</param>
        /// <param name="posOnChart">Cursor position on chart.</param>
        internal void OnCursorDragging(LightningChart targetChart, ViewBase targetView, SeriesBaseXY series, PointInt posOnChart)
        {
            // Set when the pointer lies over some registered chart, whether or not an axis is hit.
            bool bChartUnderPosition = false;
            bool bYAxisSelectionAvailable = false;
            bool bXAxisSelectionAvailable = false;
            // The last chart in list order that lies under the pointer, used only when no axis was
            // hit.
            LightningChart underChart = null;

            // With no chart or no series, the cursor is left unchanged.
            if (targetChart == null || series == null) return;

            foreach (LightningChart ch in m_listCharts)
            {
                // The pointer is converted from the target chart's pixels to view coordinates;
                // this value is the same on every pass of the loop.
                PointFloatXY posOnViewf = targetChart.PointToView(new PointFloatXY(posOnChart.X, posOnChart.Y));
                PointIntXY pt = ExtensionsClass.ToPointIntXY(ch.ViewToPoint(posOnViewf));

                //Check if any chart is under the position.
                if (ch.IsPositionOver(pt.X, pt.Y))
                {
                    bChartUnderPosition = true;
                    underChart = ch;
                }

                // The targetView argument is overwritten on each pass with this chart's XY view,
                // or with null when the chart is not an XY chart, so the argument passed in is
                // never used.
                targetView = ch.m_chartType == ChartType.ViewXY ? ch.m_viewXY : null;
                if (targetView != null && targetView is ViewXY)
                {
                    ViewXY vxy = (ViewXY)targetView;
                    if (vxy.m_listYAxes != null)
                    foreach (AxisY axisY in vxy.m_listYAxes)
                    {
                        // Y-axis cursor rules: a band bound to an X axis gets No, and any other
                        // series, including a band bound to a Y axis, gets DragDrop.
                        if (axisY.m_bAllowSeriesDragDrop)
                        if (axisY.HitTest(pt.X, pt.Y) || axisY.HitTestOuter(pt.X, pt.Y))
                        {
                            if (series is Band)
                            {
                                if (((Band)series).m_enumBinding == AxisBinding.XAxis)
                                {
                                    targetChart.SetMouseCursor(MouseCursors.No);
                                }
                                else
                                {
                                    targetChart.SetMouseCursor(MouseCursors.DragDrop);
                                }
                            }
                            else
                            {
                                targetChart.SetMouseCursor(MouseCursors.DragDrop);
                            }
                            bYAxisSelectionAvailable = true;
                            break;
                        }
                    }
                    // A Y-axis hit ends the scan of all charts, so the first chart in list order
                    // with a hit decides the cursor.
                    if (bYAxisSelectionAvailable)break;

                    if (vxy.m_listXAxes != null)
                    foreach (AxisX axisX in vxy.m_listXAxes)
                    {
                        // X-axis cursor rules: a band bound to an X axis gets Hand, a band bound
                        // to a Y axis gets No, and other series get DragDrop.
                        if (axisX.m_bAllowSeriesDragDrop)
                        if (axisX.HitTest(pt.X, pt.Y) || axisX.HitTestOuter(pt.X, pt.Y))
                        {
                            if (series is Band)
                            {
                                if ((series as Band).m_enumBinding == AxisBinding.XAxis)
                                {
                                    targetChart.SetMouseCursor(MouseCursors.Hand);
                                }
                                else
                                {
                                    targetChart.SetMouseCursor(MouseCursors.No);
                                }
                            }
                            else
                            {
                                targetChart.SetMouseCursor(MouseCursors.DragDrop);
                            }
                            bXAxisSelectionAvailable = true;
                            break;
                        }
                    }
                    // An X-axis hit also ends the chart scan.
                    if (bXAxisSelectionAvailable)break;
                }
            }
            // With no axis hit, the cursor depends only on which chart lies under the pointer; if
            // no chart does, the cursor is left as it was.
            if (!bYAxisSelectionAvailable && !bXAxisSelectionAvailable)
            {
                // Over a different chart but off its axes, every series type gets No.
                if (bChartUnderPosition && underChart != targetChart)
                {
                    if (series is ConstantLine)
                    {
                        targetChart.SetMouseCursor(MouseCursors.No);
                    }
                    else
                    {
                        targetChart.SetMouseCursor(MouseCursors.No);
                    }
                }
                else if (bChartUnderPosition && underChart == targetChart)
                {
                    if (series is ConstantLine)
                    {
                        targetChart.SetMouseCursor(MouseCursors.ScrollNS);
                    }
                    else if (series is Band)
                    {
                        (series as Band).SetProperCursor();
                    }
                    else
                    {
                        targetChart.SetMouseCursor(MouseCursors.No);
                    }
                }
            }
        }
        #endregion // Properties & Methods.


        #region Backgound worker.
        /// <summary>
        /// Runs on the worker thread until cancellation is requested or Dispose clears the worker
        /// field. Each pass asks for a collection of all generations in Optimized mode, where the
        /// runtime may skip it, and then pauses.
        /// </summary>
        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (backgroundWorkerGC != null && !(backgroundWorkerGC.CancellationPending))
            {
                // The request is made at the start of each pass, so the first collection happens
                // as soon as the worker starts.
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);
                // The event is never set, so Wait always times out and acts as a three-second
                // pause. A cancel request is therefore noticed up to three seconds late.
                using (ManualResetEventSlim mre = new ManualResetEventSlim(false))
                {
                    mre.Wait(3000); // wait for three seconds
                }
            }
        }
        #endregion

        /// <summary>
        /// Converts to a string representation.
        /// </summary>
        public override string ToString()
        {
            // Returns fixed text whatever Name is set to.
            return "ChartManager";
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.backgroundWorkerGC = new System.ComponentModel.BackgroundWorker();

            // 
            // backgroundWorkerGC
            // 
            this.backgroundWorkerGC.WorkerSupportsCancellation = true;
            this.backgroundWorkerGC.DoWork += backgroundWorker_DoWork;
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created in InitializeComponent and set to null in Dispose; the worker loop checks for
        /// that null to stop.
        /// </summary>
        private BackgroundWorker backgroundWorkerGC;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit Dispose, not during finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The cancel request lets a running loop exit at its next check, and clearing the
                // field afterwards ends it even if the check has already passed.
                if (backgroundWorkerGC != null)
                {
                    backgroundWorkerGC.CancelAsync();
                    backgroundWorkerGC.DoWork -= backgroundWorker_DoWork;
                    backgroundWorkerGC.Dispose();
                    backgroundWorkerGC = null;
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
