/*
 * ChartManager links a set of LightningChart instances so that an XY series can be dragged from
 * one chart and dropped onto an axis of another, and it can also run a background loop that forces
 * garbage collection. DragSeriesToChart records the dragged series and raises SeriesDragStarted.
 * ContinueSeriesDragOnChart maps each mouse position into every registered chart and picks the
 * owner chart's cursor. DropSeriesToChart maps the drop point the same way and moves the series
 * through AssignSeriesToView. It then rebinds the series' axes, notifies both charts and raises
 * SeriesDragFinished. Either constructor creates the garbage-collection worker,
 * MemoryGarbageCollecting starts and stops it, and Dispose cancels and releases it.
 */
namespace Arction.Wpf.ChartingMVVM.ChartManager
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.ComponentModel;
    using Arction.Wpf.ChartingMVVM.Axes;
    using Arction.Wpf.ChartingMVVM.SeriesXY;
    using Arction.Wpf.ChartingMVVM.Views;
    using Arction.Wpf.ChartingMVVM.Views.ViewXY;

    /// <summary>
    /// Deriving from Component lets a designer container hold the manager. The chart list, the drag
    /// state and the worker all belong to one instance.
    /// </summary>
    [Description("Chart manager handles charts co-operation.")]
    public sealed class ChartManager : System.ComponentModel.Component
    {
        private string m_strName = "";

        /// <summary>
        /// Set with the owner chart by DragSeriesToChart when a drag begins, and left out of
        /// serialization.
        /// </summary>
        [NonSerialized]
        internal SeriesBaseXY m_seriesUnderDragging;
        /// <summary>
        /// True while a cancelled worker is still finishing and a restart has been queued. It keeps
        /// the setter from hooking the completion handler a second time.
        /// </summary>
        private bool m_bStartNewBackgroundWorker;
        internal bool m_bCollectGarbage;
        /// <summary>
        /// Charts taking part in drag and drop. AddChart and RemoveChart keep each chart in the
        /// list at most once, and both drop and drag-over scan it in list order, so an earlier
        /// chart wins when axes overlap.
        /// </summary>
        internal List<LightningChart> m_listCharts = new List<LightningChart>();
        private LightningChart m_seriesUnderDraggingOwnerChart;

        [Description("Delegate for SeriesDragStarted event.")]
        public delegate void SeriesDragStartedHandler(LightningChart chart, SeriesBaseXY series);

        [NonSerialized]
        private SeriesDragStartedHandler m_seriesDragStarted;

        [Description("Delegate for SeriesDragFinished event.")]
        public delegate void SeriesDragFinishedHandler(SeriesBaseXY series, LightningChart sourceChart, LightningChart targetChart, Arction.Wpf.ChartingMVVM.Axes.AxisY targetYAxis);

        [NonSerialized]
        private SeriesDragFinishedHandler m_seriesDragFinished;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created once per instance by CreateBackgroundWorker and set to null by Dispose, which is
        /// why CollectGarbage checks it for null on every pass.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorkerGC;

        /// <summary>
        /// The worker is created but not started; garbage collection begins only when
        /// MemoryGarbageCollecting is set to true.
        /// </summary>
        public ChartManager()
        {
            this.CreateBackgroundWorker();
        }

        /// <summary>
        /// Adding to the container lets the container dispose this component along with its other
        /// components.
        /// </summary>
        public ChartManager(System.ComponentModel.IContainer container)
        {
            container.Add((System.ComponentModel.IComponent)this);

            this.CreateBackgroundWorker();
        }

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

                // A true value always restarts the loop. If the worker is still running,
                // RunWorkerAsync would throw, so the worker is cancelled and RunWorkerCompleted
                // starts it again. Example: setting true, then true again while it runs, cancels
                // the first run and queues exactly one restart.
                if (m_bCollectGarbage)
                {
                    // Do garbage collection in separate thread to increase chart drawing performance.
                    if (backgroundWorkerGC.IsBusy && !m_bStartNewBackgroundWorker)
                    {
                        backgroundWorkerGC.CancelAsync();
                        m_bStartNewBackgroundWorker = true;
                        backgroundWorkerGC.RunWorkerCompleted += backgroundWorkerGC_RunWorkerCompleted;
                        return;
                    }
                    // When a restart is already queued the worker is still busy here, and the
                    // exception from RunWorkerAsync is swallowed; the queued restart will start
                    // it.
                    try
                    {
                        backgroundWorkerGC.RunWorkerAsync();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Cancellation is requested only once. The loop notices it only after its
                    // current wait ends, so it can keep running for up to three seconds.
                    if (!backgroundWorkerGC.CancellationPending)
                        backgroundWorkerGC.CancelAsync();
                }
            }
        }

        /// <summary>
        /// RunWorkerCompleted fires after DoWork has returned, so the worker accepts a new run
        /// here. The handler unhooks itself first so that it acts once per queued restart.
        /// </summary>
        void backgroundWorkerGC_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            backgroundWorkerGC.RunWorkerCompleted -= backgroundWorkerGC_RunWorkerCompleted;

            if (m_bStartNewBackgroundWorker)
            {
                backgroundWorkerGC.RunWorkerAsync();
                m_bStartNewBackgroundWorker = false;
            }
        }

        [Description("Name of the component.")]
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        [Category("ChartManager")]
        [Description("List of charts to be coordinated.\nDon't add items with form designer.\nInstead, use ChartManager property for each chart to assign the manager.")]
        public System.Collections.Generic.List<LightningChart> Charts
        {
            // Returns the live list, so adding through it skips the duplicate check that AddChart
            // does.
            get { return m_listCharts; }
        }

        [Description("Series dragging has started on a chart.")]
        public event SeriesDragStartedHandler SeriesDragStarted
        {
            add
            { m_seriesDragStarted += value; }
            remove
            { m_seriesDragStarted -= value; }
        }

        [Description("Series dragging has finished on a chart.")]
        public event SeriesDragFinishedHandler SeriesDragFinished
        {
            add
            { m_seriesDragFinished += value; }
            remove
            { m_seriesDragFinished -= value; }
        }

        /// <summary>
        /// Adding a chart that is already present does nothing, so a chart is never scanned twice.
        /// </summary>
        internal void AddChart(LightningChart targetChart)
        {
            if (!m_listCharts.Contains(targetChart))
            {
                m_listCharts.Add(targetChart);
            }
        }


        /// <summary>
        /// A chart that is not in the list is ignored.
        /// </summary>
        internal void RemoveChart(LightningChart targetChart)
        {
            if (m_listCharts.Contains(targetChart))
            {
                m_listCharts.Remove(targetChart);
            }
        }

        /// <summary>
        /// A null chart or null series starts no drag and raises no event; otherwise the series and
        /// its chart are recorded before the SeriesDragStarted handlers run.
        /// </summary>
        internal void DragSeriesToChart(LightningChart ownerChart, ViewBase ownerView, SeriesBaseXY series)
        {
            if (ownerChart != null && series != null)
            {
                m_seriesUnderDragging = series;
                m_seriesUnderDraggingOwnerChart = ownerChart;

                if (m_seriesDragStarted != null)
                {
                    m_seriesDragStarted(ownerChart, series);
                }
            }
        }

        /// <summary>
        /// The drop point arrives in the owner chart's local coordinates. It is converted to an
        /// absolute position and then into each chart's local pixels, so one physical point is
        /// tested against every chart. The first eligible axis that accepts the series ends the
        /// call; if no axis does, the series stays where it was.
        /// </summary>
        internal void DropSeriesToChart(LightningChart ownerChart, ViewBase ownerView, SeriesBaseXY series, PointFloatXY currentMousePosition)
        {
            if (ownerChart == null || series == null)
            {
                return;
            }
            PointFloatXY screenPositionMouse = ownerChart.GetLocationAbsolute(currentMousePosition);

            foreach (LightningChart targetChart in (m_listCharts))
            {
                PointIntXY targetMouse = targetChart.GetPixelLocationInLocalCoordinates(screenPositionMouse).ConvertToPointIntXY();

                // Only drags that start in an XY view are handled, and each target chart is
                // examined through its ViewXY.
                if (ownerView is ViewXY)
                {
                    ViewXY ownerViewXY = (ViewXY)ownerView;
                    ViewXY targetViewXY = targetChart.ViewXY;
                    AxisY targetYAxis;

                    // Y axes are searched before X axes. An axis is a target only if it allows
                    // series drag and drop and the point lies inside it or inside its KeepVisible
                    // area.
                    if (targetViewXY.m_listYAxes != null)
                    {
                        for (int n = 0; n < targetViewXY.m_listYAxes.Count; n++)
                        {
                            targetYAxis = targetViewXY.m_listYAxes[n];
                            if (targetYAxis.m_bAllowSeriesDragDrop == false)
                            {
                                continue;
                            }
                            if (targetYAxis.Contains(targetMouse.X, targetMouse.Y) || targetYAxis.KeepVisible(targetMouse.X, targetMouse.Y))
                            {
                                // Axes of the chart the series came from are skipped, so dropping
                                // back onto the same chart changes nothing.
                                if (targetChart != ownerChart)
                                {
                                    if (AssignSeriesToView(series, ownerViewXY, targetViewXY, AxisBinding.YAxis))
                                    {
                                        // Once the series has moved between the view lists, its
                                        // cached draw data is freed and it is bound to the target
                                        // view before any axis index is set. The Y index becomes
                                        // the index n of the axis it was dropped on.
                                        series.FreeDrawData(false);
                                        series.CreateAxisAssociation(targetViewXY);
                                        series.AssignYAxisIndex = n;
                                        // A null axis list counts as zero axes. The X index is
                                        // kept only when both views have the same number of X
                                        // axes. Example: a series on X axis 1 of a two-axis owner
                                        // dropped on a one-axis target gets index 0.
                                        if ((ownerViewXY.m_listXAxes != null ? ownerViewXY.m_listXAxes.Count : 0) ==
                                            (targetViewXY.m_listXAxes != null ? targetViewXY.m_listXAxes.Count : 0))
                                        {
                                            series.AssignXAxisIndex = series.m_iAssignXAxisIndex;
                                        }
                                        else
                                        {
                                            series.AssignXAxisIndex = 0;
                                        }
                                        ((IChartNodeInt)ownerChart).InvokePropertyChanged(this, this, 16u, "");
                                        // Raised after the owner chart is notified and before the
                                        // target chart is, so handlers see the series already
                                        // moved.
                                        OnSeriesDragFinished(ownerChart, ownerChart.m_viewXY, series);
                                        ((IChartNodeInt)targetChart).InvokePropertyChanged(this, this, 16u, "");
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    // Reached only when no Y axis of this chart took the series. It mirrors the
                    // Y-axis case with the roles of the axes swapped.
                    if (targetViewXY.m_listXAxes != null)
                    {
                        for (int n = 0; n < targetViewXY.m_listXAxes.Count; n++)
                        {
                            AxisX targetXAxis = targetViewXY.m_listXAxes[n];
                            if (targetXAxis.m_bAllowSeriesDragDrop == false)
                            {
                                continue;
                            }
                            if (targetXAxis.Contains(targetMouse.X, targetMouse.Y) || targetXAxis.KeepVisible(targetMouse.X, targetMouse.Y))
                            {
                                if (targetChart != ownerChart)
                                {
                                    if (AssignSeriesToView(series, ownerViewXY, targetViewXY, AxisBinding.XAxis))
                                    {
                                        series.FreeDrawData(false);
                                        series.CreateAxisAssociation(targetViewXY);
                                        // The X index becomes the index of the X axis the series
                                        // was dropped on; the Y index is kept only when both views
                                        // have the same number of Y axes, and otherwise it is
                                        // reset to 0.
                                        series.AssignXAxisIndex = n;
                                        if ((ownerViewXY.m_listYAxes != null ? ownerViewXY.m_listYAxes.Count : 0) ==
                                            (targetViewXY.m_listYAxes != null ? targetViewXY.m_listYAxes.Count : 0))
                                        {
                                            series.AssignYAxisIndex = series.m_iAssignYAxisIndex;
                                        }
                                        else
                                        {
                                            series.AssignYAxisIndex = 0;
                                        }
                                        ((IChartNodeInt)ownerChart).InvokePropertyChanged(this, this, 16u, "");
                                        OnSeriesDragFinished(ownerChart, ownerChart.m_viewXY, series);
                                        ((IChartNodeInt)targetChart).InvokePropertyChanged(this, this, 16u, "");
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Branches on the series' runtime type. Each branch adds the series to the matching target
        /// list only if that list does not already hold it, then removes it from the source list
        /// and returns true. Branches that test the target list for null return false when it is
        /// null. A series already in the target, or of an unlisted type, gives false, and the
        /// caller then tries the next axis.
        /// </summary>
        private static bool AssignSeriesToView(SeriesBaseXY series, ViewXY sourceViewXY, ViewXY targetViewXY, AxisBinding axisBinding)
        {
            if (series is FreeformPointLineSeries)
            {
                FreeformPointLineSeries line = series as FreeformPointLineSeries;

                if (targetViewXY.m_listFreeformPointLineSeries != null && !targetViewXY.m_listFreeformPointLineSeries.Contains(line))
                {
                    targetViewXY.m_listFreeformPointLineSeries.Add(line);

                    sourceViewXY.m_listFreeformPointLineSeries.Remove(line);
                    return true;
                }
            }
            else if (series is PointLineSeries)
            {
                PointLineSeries line = series as PointLineSeries;

                if (!targetViewXY.m_listPointLineSeries.Contains(line))
                {
                    targetViewXY.m_listPointLineSeries.Add(line);

                    sourceViewXY.m_listPointLineSeries.Remove(line);
                    return true;
                }
            }
            else if (series is SampleDataSeries)
            {
                SampleDataSeries sample = series as SampleDataSeries;

                if (targetViewXY.m_listSampleDataSeries != null && !targetViewXY.m_listSampleDataSeries.Contains(sample))
                {
                    targetViewXY.m_listSampleDataSeries.Add(sample);

                    sourceViewXY.m_listSampleDataSeries.Remove(sample);
                    return true;
                }
            }
            else if (series is ConstantLine)
            {
                ConstantLine line = series as ConstantLine;

                if (!targetViewXY.m_listConstantLineSeries.Contains(line))
                {
                    targetViewXY.m_listConstantLineSeries.Add(line);

                    sourceViewXY.m_listConstantLineSeries.Remove(line);
                    return true;
                }
            }
            else if (series is BarSeries)
            {
                BarSeries chart = series as BarSeries;

                if (targetViewXY.m_listBarSeries != null && !targetViewXY.m_listBarSeries.Contains(chart))
                {
                    targetViewXY.m_listBarSeries.Add(chart);

                    sourceViewXY.m_listBarSeries.Remove(chart);
                    return true;
                }
            }
            else if (series is Band)
            {
                Band band = series as Band;

                // A band moves only when its own binding matches the kind of axis it was dropped
                // on. For example, a Y-bound band dropped on an X axis returns false.
                if (axisBinding == AxisBinding.YAxis)
                {
                    if (band.m_enumBinding == AxisBinding.YAxis)
                    {
                        bool isTagetBandAlreadyExist = targetViewXY.m_listBands != null ? targetViewXY.m_listBands.Contains(band) : false;
                        // Unlike the other branches, both the target and the source band lists
                        // must be non-null before the band moves.
                        if (targetViewXY.m_listBands != null && sourceViewXY.m_listBands != null && !isTagetBandAlreadyExist)
                        {
                            targetViewXY.m_listBands.Add(band);

                            sourceViewXY.m_listBands.Remove(band);
                            return true;
                        }
                    }
                }
                else
                {
                    if (band.m_enumBinding == AxisBinding.XAxis)
                    {
                        bool isTagetBandAlreadyExist = targetViewXY.m_listBands != null ? targetViewXY.m_listBands.Contains(band) : false;
                        if (targetViewXY.m_listBands != null && sourceViewXY.m_listBands != null && !isTagetBandAlreadyExist)
                        {
                            targetViewXY.m_listBands.Add(band);

                            sourceViewXY.m_listBands.Remove(band);
                            return true;
                        }
                    }
                }
                return false;
            }
            else if (series is StockSeries)
            {
                StockSeries data = series as StockSeries;

                if (!targetViewXY.m_listStockStickSeries.Contains(data))
                {
                    targetViewXY.m_listStockStickSeries.Add(data);

                    sourceViewXY.m_listStockStickSeries.Remove(data);
                    return true;
                }
            }
            else if (series is AreaSeries)
            {
                AreaSeries area = series as AreaSeries;

                if (!targetViewXY.m_listAreaSeries.Contains(area))
                {
                    targetViewXY.m_listAreaSeries.Add(area);

                    sourceViewXY.m_listAreaSeries.Remove(area);
                    // The area series re-links its axes only after it is in the target view's
                    // list.
                    area.AssociateAxes();
                    return true;
                }
            }
            else if (series is HighLowSeries)
            {
                HighLowSeries data = series as HighLowSeries;

                if (!targetViewXY.m_listHighLowSeries.Contains(data))
                {
                    targetViewXY.m_listHighLowSeries.Add(data);

                    sourceViewXY.m_listHighLowSeries.Remove(data);
                    // As with area series, axes are re-associated after the move and not before.
                    data.AssociateAxes();
                    return true;
                }
            }
            else if (series is PolygonSeries)
            {
                PolygonSeries chart = series as PolygonSeries;

                if (targetViewXY.m_listPolygonSeries != null && !targetViewXY.m_listPolygonSeries.Contains(chart))
                {
                    targetViewXY.m_listPolygonSeries.Add(chart);

                    sourceViewXY.m_listPolygonSeries.Remove(chart);
                    // Point markers are shown again once the polygon is in the target view.
                    chart.ShowPointMarkers();
                    return true;
                }
            }
            else if (series is IntensityGridSeries)
            {
                IntensityGridSeries chart = series as IntensityGridSeries;

                if (targetViewXY.m_listIntensityGridSeries != null && !targetViewXY.m_listIntensityGridSeries.Contains(chart))
                {
                    targetViewXY.m_listIntensityGridSeries.Add(chart);

                    sourceViewXY.m_listIntensityGridSeries.Remove(chart);
                    // Axis bindings are rebuilt against the target view after the move.
                    chart.RecreateAxesBindings();
                    return true;
                }
            }
            else if (series is IntensityMeshSeries)
            {
                IntensityMeshSeries chart = series as IntensityMeshSeries;

                if (!targetViewXY.m_listIntensityMeshSeries.Contains(chart))
                {
                    targetViewXY.m_listIntensityMeshSeries.Add(chart);

                    sourceViewXY.m_listIntensityMeshSeries.Remove(chart);
                    // Same rebinding as for the intensity grid, done after the series has moved
                    // between lists.
                    chart.RecreateAxesBindings();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing when there are no subscribers. The target chart and Y axis are the series'
        /// OwnerChart and YAxis at the moment of the call.
        /// </summary>
        internal void OnSeriesDragFinished(LightningChart ownerChart, ViewBase ownerView, SeriesBaseXY series)
        {
            if (m_seriesDragFinished != null)
            {
                m_seriesDragFinished(series, ownerChart, series.OwnerChart, series.YAxis);
            }
        }

        /// <summary>
        /// Chooses the owner chart's cursor as the mouse moves during a drag; it moves nothing.
        /// Each chart whose area contains the mapped point is remembered, and a later match
        /// overwrites an earlier one. Unlike a drop, axes of the owner chart also count here. The
        /// first eligible axis found under the mouse sets the cursor and stops the scan of all
        /// charts.
        /// </summary>
        internal void ContinueSeriesDragOnChart(LightningChart ownerChart, ViewBase ownerView, SeriesBaseXY series, PointInt currentMousePosition)
        {
            if (ownerChart == null || series == null)
            {
                return;
            }
            bool isTargetAxisUnderMouse = false;
            bool isTargetResults = false;
            LightningChart targetResultsChart = null;

            foreach (LightningChart chart in m_listCharts)
            {
                PointFloatXY screenPositionMouse2 = ownerChart.GetLocationAbsolute(new PointFloatXY(currentMousePosition.X, currentMousePosition.Y));

                PointIntXY mappedPositionMouse2 = chart.GetPixelLocationInLocalCoordinates(screenPositionMouse2).ConvertToPointIntXY();

                if (chart.IsPositionOver(mappedPositionMouse2.X, mappedPositionMouse2.Y))
                {
                    isTargetResults = true;
                    targetResultsChart = chart;
                }

                // The parameter is replaced by each chart's ViewXY when that chart's active view
                // is XY, and otherwise by null. A non-XY chart is then only tested for whether the
                // point lies over it.
                ownerView = chart.m_chartType == ActiveView.ViewXY ? chart.m_viewXY : null;
                ViewXY viewXY = ownerView as ViewXY;
                if (viewXY != null)
                {
                    if (viewXY.m_listYAxes != null)
                    {
                        foreach (AxisY targetAxis in viewXY.m_listYAxes ?? System.Linq.Enumerable.Empty<AxisY>())
                        {
                            if (targetAxis.m_bAllowSeriesDragDrop == false)
                            {
                                continue;
                            }
                            if (targetAxis.Contains(mappedPositionMouse2.X, mappedPositionMouse2.Y) || targetAxis.KeepVisible(mappedPositionMouse2.X, mappedPositionMouse2.Y))
                            {
                                // Over a Y axis, an X-bound band shows the No cursor; every other
                                // series shows DragDrop.
                                if (series is Band)
                                {
                                    if ((series as Band).m_enumBinding == AxisBinding.XAxis)
                                    {
                                        ownerChart.SetCursor(MouseCursors.No);
                                    }
                                    else
                                    {
                                        ownerChart.SetCursor(MouseCursors.DragDrop);
                                    }
                                }
                                else
                                {
                                    ownerChart.SetCursor(MouseCursors.DragDrop);
                                }
                                isTargetAxisUnderMouse = true;
                                break;
                            }
                        }
                    }

                    // Leaves the chart loop as well, so charts later in the list are not checked
                    // once an axis matches.
                    if (isTargetAxisUnderMouse)
                    {
                        break;
                    }

                    if (viewXY.m_listXAxes != null)
                    {
                        foreach (AxisX targetAxis in viewXY.m_listXAxes ?? System.Linq.Enumerable.Empty<AxisX>())
                        {
                            if (targetAxis.m_bAllowSeriesDragDrop == false)
                            {
                                continue;
                            }
                            if (targetAxis.Contains(mappedPositionMouse2.X, mappedPositionMouse2.Y) || targetAxis.KeepVisible(mappedPositionMouse2.X, mappedPositionMouse2.Y))
                            {
                                // Over an X axis, an X-bound band shows Hand, a Y-bound band shows
                                // No, and other series show DragDrop.
                                if (series is Band)
                                {
                                    if ((series as Band).m_enumBinding == AxisBinding.XAxis)
                                    {
                                        ownerChart.SetCursor(MouseCursors.Hand);
                                    }
                                    else
                                    {
                                        ownerChart.SetCursor(MouseCursors.No);
                                    }
                                }
                                else
                                {
                                    ownerChart.SetCursor(MouseCursors.DragDrop);
                                }
                                isTargetAxisUnderMouse = true;
                                break;
                            }
                        }
                    }

                    if (isTargetAxisUnderMouse)
                    {
                        break;
                    }
                }
            }

            // With no axis under the mouse, the cursor depends on the last chart found under the
            // point. Another chart gives No for every series type. The owner chart gives ScrollNS
            // for a constant line and lets a band choose its own cursor. If no chart is under the
            // point, the cursor is left unchanged.
            if (isTargetAxisUnderMouse == false)
            {
                if (isTargetResults && targetResultsChart != ownerChart)
                {
                    if (series is ConstantLine)
                    {
                        ownerChart.SetCursor(MouseCursors.No);
                    }
                    else if (series is Band)
                    {
                        ownerChart.SetCursor(MouseCursors.No);
                    }
                    else
                    {
                        ownerChart.SetCursor(MouseCursors.No);
                    }
                }
                else if (isTargetResults && targetResultsChart == ownerChart)
                {
                    if (series is ConstantLine)
                    {
                        ownerChart.SetCursor(MouseCursors.ScrollNS);
                    }
                    else if (series is Band)
                    {
                        (series as Band).SetProperCursor();
                    }
                    else
                    {
                        ownerChart.SetCursor(MouseCursors.No);
                    }
                }
            }
        }

        //Garbage collection handling
        private void CollectGarbage(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker's thread until cancellation is requested or Dispose sets the
            // field to null. The Optimized mode lets the runtime skip a collection it judges
            // unproductive.
            while ((backgroundWorkerGC != null && !backgroundWorkerGC.CancellationPending))
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);
                // The event is never signalled, so Wait always times out; this spaces the
                // collections three seconds apart.
                using (ManualResetEventSlim mre = new ManualResetEventSlim(false))
                    mre.Wait(3000);
            }
        }

        public override string ToString()
        {
            // Returns a fixed component name constant, not the Name property.
            return ComponentName.ComponentNameChartManager;
        }

        /// <summary>
        /// Worker cleanup runs only on explicit disposal. The loop may still be inside its wait and
        /// exits once it next finds the field null or cancellation requested. Base disposal comes
        /// last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (backgroundWorkerGC != null)
                {
                    backgroundWorkerGC.CancelAsync();
                    backgroundWorkerGC.DoWork -= this.CollectGarbage;
                    backgroundWorkerGC.Dispose();
                    backgroundWorkerGC = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cancellation support must be on, otherwise the CancelAsync calls in the setter and
        /// Dispose would throw. CollectGarbage is hooked here exactly once per worker.
        /// </summary>
        private void CreateBackgroundWorker()
        {
            this.backgroundWorkerGC = new BackgroundWorker();
            this.backgroundWorkerGC.WorkerSupportsCancellation = true;
            this.backgroundWorkerGC.DoWork += this.CollectGarbage;
        }
    }
}
