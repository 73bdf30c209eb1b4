/*
 * Gathers every XY series the view owns into one list and routes a pointer button click through
 * the view's interactive objects in a fixed front-to-back order. DeviceButtonClicked offers the
 * click to one candidate at a time. When a candidate leaves the Idle interaction state, it is
 * usually stored in m_pickInfo.m_pickedObject and routing stops. That picked object is the shared
 * state between calls: it gets first refusal on the next click, and
 * UserInteractiveDevice_doMouseScrolling only acts when it is null. Smaller helpers set zoom and
 * pan cursors from modifier keys, hit-test the graph area inside the margins, and clear the
 * selection on every annotation except the one just picked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Helpers;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Legends;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Represents the description for the XY graph. XY graphs can be used, for example, to visualize how quantity changes in time.
    /// </summary>
    /// <functiongroup id="viewxy-properties">
    /// <name>Properties</name>
    /// <description>Properties related to the ViewXY.</description>
    /// </functiongroup>
    /// <functiongroup id="viewxy-series">
    /// <name>Series</name>
    /// <description>Methods for the ViewXY series.</description>
    /// </functiongroup>
    /// <functiongroup id="viewxy-marker">
    /// <name>Markers</name>
    /// <description>Methods for the markers.</description>
    /// </functiongroup>
    /// <functiongroup id="viewxy-annotations">
    /// <name>Annotations</name>
    /// <description>Methods for the annotations.</description>
    /// </functiongroup>
    /// <functiongroup id="viewxy-legend">
    /// <name>Legend boxes</name>
    /// <description>Legend box related functionality.</description>
    /// </functiongroup>
    /// <functiongroup id="viewxy-axis">
    /// <name>Axes</name>
    /// <description>Axis related functionality.</description>
    /// </functiongroup>
    /// <functiongroup id="viewxy-titles">
    /// <name>Titles</name>
    /// <description>Title related methods.</description>
    /// </functiongroup>
    /// <functiongroup id="viewxy-zoompan">
    /// <name>Zooming and panning</name>
    /// <description>ViewXY provides full zooming and panning support with configurable options for:
    /// - Zoom using mouse wheel: zoom in/out charts using the mouse wheel
    /// - Zooming using left mouse: the left mouse button can be assigned a zoom behavior
    /// - Zooming using middle/right mouse: the middle mouse button can be assigned a zoom behavior; similarly the right-mouse button
    /// - Panning using middle/right mouse: the middle mouse button can be assigned a pan behavior; similarly the right-mouse button
    /// - Restoring to Fit: to restore to fitted view is assigned to the 'spacebar' key and/or the mouse double-click
    /// Refer to <see cref="Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY.ZoomPanOptions"/> for more details.
    /// </description>
    /// </functiongroup>
    public partial class ViewXY : View2D
    {
        #region Methods: Series
        /// <summary>
        /// Gets all series.
        /// </summary>
        [Description("Gets all series")]
        public IList<SeriesBaseXY> GetAll2DSeries()
        {
            // A new list is built on each call, so callers may add or remove entries without
            // touching the view's per-type lists. The series objects themselves are the view's own
            // instances.
            List<SeriesBaseXY> result = new List<SeriesBaseXY>();

            // Each per-type list may be null and then counts as zero entries. The order of the
            // blocks below fixes the order callers see. For example, the legend-box checkbox hit
            // test in DeviceButtonClicked stops at the first series in this order that reports a
            // hit.
            int count_FreeformPointLineSeries = m_listFreeformPointLineSeries == null ? 0 : m_listFreeformPointLineSeries.Count;
            for (int i = 0; i < count_FreeformPointLineSeries; i++)
            {
                result.Add(m_listFreeformPointLineSeries[i]);
            }
            int count_PointLineSeries = m_listPointLineSeries == null ? 0 : m_listPointLineSeries.Count;
            for (int i = 0; i < count_PointLineSeries; i++)
            {
                result.Add(m_listPointLineSeries[i]);
            }
            int count_SampleDataSeries = m_listSampleDataSeries == null ? 0 : m_listSampleDataSeries.Count;
            for (int i = 0; i < count_SampleDataSeries; i++)
            {
                result.Add(m_listSampleDataSeries[i]);
            }
            int count_LineCollections = m_listLineCollections == null ? 0 : m_listLineCollections.Count;
            for (int i = 0; i < count_LineCollections; i++)
            {
                result.Add(m_listLineCollections[i]);
            }
            int count_Constants = m_listConstantLineSeries == null ? 0 : m_listConstantLineSeries.Count;
            for (int i = 0; i < count_Constants; i++)
            {
                result.Add(m_listConstantLineSeries[i]);
            }
            int count_BarSeries = m_listBarSeries == null ? 0 : m_listBarSeries.Count;
            for (int i = 0; i < count_BarSeries; i++)
            {
                result.Add(m_listBarSeries[i]);
            }
            int count_List_Bands = m_listBands == null ? 0 : m_listBands.Count;
            for (int i = 0; i < count_List_Bands; i++)
            {
                result.Add(m_listBands[i]);
            }
            int count_StockStickSeries = m_listStockStickSeries == null ? 0 : m_listStockStickSeries.Count;
            for (int i = 0; i < count_StockStickSeries; i++)
            {
                result.Add(m_listStockStickSeries[i]);
            }
            int count_HighLowSeries = m_listHighLowSeries == null ? 0 : m_listHighLowSeries.Count;
            for (int i = 0; i < count_HighLowSeries; i++)
            {
                result.Add(m_listHighLowSeries[i]);
            }
            int count_List_Areas = m_listAreaSeries == null ? 0 : m_listAreaSeries.Count;
            for (int i = 0; i < count_List_Areas; i++)
            {
                result.Add(m_listAreaSeries[i]);
            }
            int count_IntensityGridSeries = m_listIntensityGridSeries == null ? 0 : m_listIntensityGridSeries.Count;
            for (int i = 0; i < count_IntensityGridSeries; i++)
            {
                result.Add(m_listIntensityGridSeries[i]);
            }
            int count_IntensityMeshSeries = m_listIntensityMeshSeries == null ? 0 : m_listIntensityMeshSeries.Count;
            for (int i = 0; i < count_IntensityMeshSeries; i++)
            {
                result.Add(m_listIntensityMeshSeries[i]);
            }
            int count_PolygonSeries = m_listPolygonSeries == null ? 0 : m_listPolygonSeries.Count;
            for (int i = 0; i < count_PolygonSeries; i++)
            {
                result.Add(m_listPolygonSeries[i]);
            }
            int count_SampleDataBlockSeries = m_listSampleDataBlockSeries == null ? 0 : m_listSampleDataBlockSeries.Count;
            for (int i = 0; i < count_SampleDataBlockSeries; i++)
            {
                result.Add(m_listSampleDataBlockSeries[i]);
            }
            int count_LiteLineSeries = m_listLiteLineSeries == null ? 0 : m_listLiteLineSeries.Count;
            for (int i = 0; i < count_LiteLineSeries; i++)
            {
                result.Add(m_listLiteLineSeries[i]);
            }
            int count_LiteFreeformLineSeries = m_listLiteFreeformLineSeries == null ? 0 : m_listLiteFreeformLineSeries.Count;
            for (int i = 0; i < count_LiteFreeformLineSeries; i++)
            {
                result.Add(m_listLiteFreeformLineSeries[i]);
            }
            // Digital line series are appended last, so they come after every other series type in
            // the result.
            int count_DigitalLineSeries = m_listDigitalLineSeries == null ? 0 : m_listDigitalLineSeries.Count;
            for (int i = 0; i < count_DigitalLineSeries; i++)
            {
                result.Add(m_listDigitalLineSeries[i]);
            }

            // When every per-type list is null or empty, the result is an empty list rather than
            // null.
            return result;
        }
        /// <summary>
        /// Gets series which use given legend box.
        /// </summary>
        /// <param name="legendBoxIndex">Index to searched legend box.</param>
        internal IList<SeriesBaseXY> GetAll2DSeriesWithLegendBox(int legendBoxIndex)
        {
            // Filters the combined list by exact legend box index. For example, with
            // legendBoxIndex 1 and series whose indices are 0, 1 and 1, the last two are returned,
            // in GetAll2DSeries order.
            List<SeriesBaseXY> result = new List<SeriesBaseXY>();
            IList<SeriesBaseXY> all2DSeries = GetAll2DSeries();
            foreach (SeriesBaseXY series in all2DSeries)
            {
                // Null entries in the per-type lists are skipped here instead of being
                // dereferenced.
                if (series != null)
                {
                    if (series.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        result.Add(series);
                    }
                }
            }

            return result;
        }
        #endregion


        /// <summary>
        /// Chooses a zoom cursor from the held modifier keys and reports whether the gesture counts
        /// as zooming. With Shift and Ctrl both enabled and held, the cursor becomes ZoomXY; Shift
        /// alone gives ZoomX and Ctrl alone gives ZoomY.
        /// </summary>
        internal bool UserInteractiveDevice_zoom(UserInteractiveDeviceModifiers eventType)
        {
            // Modifier zooming only applies while the aspect ratio lock is Disabled. With any lock
            // set, both modifier flags below stay false and control falls to the cursor-reset
            // branch.
            bool bZoomEnabled = m_zoomPanOptions.m_aspectRatio.m_aspectRatio == AspectRatioLockType.Disabled;
            bool bShiftPressed = bZoomEnabled && m_zoomPanOptions.m_bShiftEnabled == true && ((eventType & UserInteractiveDeviceModifiers.ShiftDown) != 0);
            bool bCtrlPressed = bZoomEnabled && m_zoomPanOptions.m_bCtrlEnabled == true && ((eventType & UserInteractiveDeviceModifiers.CtrlDown) != 0);
            bool isZoomInteraction = false;
            if (bShiftPressed && bCtrlPressed)
            {
                this.SetChartCursor(MouseCursors.ZoomXY);
                isZoomInteraction = true;
            }
            else if (bShiftPressed)
            {
                this.SetChartCursor(MouseCursors.ZoomX);
                isZoomInteraction = true;
            }
            else if (bCtrlPressed)
            {
                this.SetChartCursor(MouseCursors.ZoomY);
                isZoomInteraction = true;
            }
            else
            {
                // The cursor is reset only if it currently shows one of the three zoom cursors, so
                // a pan or other cursor set elsewhere is left as it is.
                if (ExtensionsClass.IsValid(m_chart, false))
                {
                    if (m_chart.Cursor == MouseCursors.ZoomX || m_chart.Cursor == MouseCursors.ZoomY || m_chart.Cursor == MouseCursors.ZoomXY)
                    {
                        SetChartCursor(MouseCursors.Default);
                    }
                }
            }
            // Returns true even without modifiers when the other-action mode is AreaSelect, so
            // area selection is treated as a zoom interaction.
            return isZoomInteraction || m_mouseInteractiveDeviceOnOtherAction == View2D.MouseInteractiveDeviceOnOtherAction.AreaSelect;
        }

        /// <summary>
        /// Shows the pan cursor that matches the configured pan direction. Any other direction
        /// value leaves the current cursor unchanged.
        /// </summary>
        internal bool UserInteractiveDevice_pan(UserInteractiveDeviceModifiers eventType)
        {
            // Panning using mouse.
            if (m_zoomPanOptions.m_panDirection == PanDirection.Both)
            {
                SetChartCursor(MouseCursors.Pan);
            }
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Horizontal)
            {
                SetChartCursor(MouseCursors.PanX);
            }
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Vertical)
            {
                SetChartCursor(MouseCursors.PanY);
            }

            // The result depends only on the other-action mode being Pan, not on which cursor was
            // set above.
            return m_mouseInteractiveDeviceOnOtherAction == View2D.MouseInteractiveDeviceOnOtherAction.Pan;
        }

        /// <summary>
        /// Handles a wheel or scroll event by refreshing the zoom cursor for the current modifiers.
        /// Nothing happens when m_license is null, or while an object is picked.
        /// </summary>
        internal void UserInteractiveDevice_doMouseScrolling(UserInteractiveDeviceRotation eventRotation, UserInteractiveDeviceModifiers eventType, UserInteractiveDeviceAxis axis)
        {
            if (m_license == null)
            {
                return;
            }
            // Check if mouse button has zooming assigned.
            bool hasZoomingButton = m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
                                    m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
                                    m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom;

            // No object is being interacted with.
            if (m_pickInfo.m_pickedObject == null)
            {
                // Only X or None scroll axes lead to the cursor update, so scrolling on other axes
                // does nothing here.
                if (axis == UserInteractiveDeviceAxis.X || axis == UserInteractiveDeviceAxis.None)
                {
                    // Perform zoom only if zoom button is assigned or if mouse wheel zooming is specified.
                    if (hasZoomingButton || m_zoomPanOptions.m_mouseWheelZooming != MouseWheelZooming.Disabled)
                    {
                        // Only the cursor change made by UserInteractiveDevice_zoom takes effect
                        // here; its return value is not used.
                        UserInteractiveDevice_zoom(eventType);
                    }
                }
            }
        }

        /// <summary>
        /// Hit-tests a point against the graph area, meaning the chart size minus the four margins,
        /// with every edge inclusive. For example, with width 800, left margin 50 and right margin
        /// 30, X passes from 50 to 770. A null chart always gives false.
        /// </summary>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            if (m_chart == null)
            {
                return false;
            }
            return coord.X >= m_iMarginLeft && coord.X <= m_chart.m_iWidth - m_iMarginRight
                && coord.Y >= m_iMarginTop && coord.Y <= m_chart.m_iHeight - m_iMarginBottom;
        }

        /// <summary>
        /// Routes a button click front to back through these groups: picked object, chart title,
        /// scroll bars, legend boxes, front annotations, the annotation being created, titles, axis
        /// titles and units, annotations behind series or axes, front cursors, event markers, axes,
        /// series, back cursors, and rearmost annotations. The method returns true once a group
        /// handles the click. It returns false after the empty-area and map handling at the end.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_chart == null)
            {
                return false;
            }
            // The base view's click handling runs before any of the routing below, whatever this
            // override returns afterwards.
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            bool handled = false;
            // Outside-graph status comes from the hover flag kept by the view, not from
            // PositionOverGraph at this point.
            bool bOutsideGraph = !m_bUserInteractiveDeviceIsOverGraph;
            Arction.RenderingDefinitions.Double2 position = m_chart.m_mousePosition;
            // The mouse position is truncated to whole pixels for the legend box bounds test; for
            // example, 120.7 becomes 120.
            int x = (int)position.X;
            int y = (int)position.Y;

            // The object picked earlier gets the event first.
            if (m_pickInfo.m_pickedObject != null)
            {
                // If the earlier pick is still busy after this event, the click ends here and the
                // pick is kept. If it went back to Idle, routing continues with the pick
                // unchanged, and later groups may replace it.
                UserInteractiveObject picked = m_pickInfo.m_pickedObject as UserInteractiveObject;
                if (picked != null)
                {
                    picked.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                    if (picked.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        return true;
                    }
                }
            }

            // Chart title.
            if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                // The chart title is only offered the click when it is visible and user
                // interaction is on. If it reacts, it becomes the picked object.
                m_chart.m_title.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, true, bOutsideGraph, false);
                if (m_chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_pickInfo.m_pickedObject = m_chart.m_title;
                    return true;
                }
            }

            // Scroll bars.
            bool bHorizontalScrollBarHandled = HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bOutsideGraph);
            bool bVerticalScrollBarHandled = HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bOutsideGraph);
            if (bHorizontalScrollBarHandled || bVerticalScrollBarHandled)
            {
                return true;
            }

            // Legend boxes, topmost first.
            if (m_listLegendBoxes != null && m_listLegendBoxes.Count > 0)
            {
                for (int i = m_listLegendBoxes.Count - 1; i >= 0; i--)
                {
                    // The bounds test includes all four edges of the legend box.
                    LegendBoxXY legendBox = m_listLegendBoxes[i];
                    if (x >= legendBox.m_bounds.X && x <= legendBox.m_bounds.Right && y >= legendBox.m_bounds.Y && y <= legendBox.m_bounds.Bottom)
                    {
                        IList<SeriesBaseXY> allSeries = GetAll2DSeries();
                        // Pressed-series markers from an earlier click are cleared before any new
                        // hit test, so a click that hits nothing leaves both null.
                        legendBox.m_pressedCheckboxSeries = null;
                        legendBox.m_pressedTitleSeries = null;
                        // Checkbox hits take precedence over title hits. Series titles are only
                        // tested when checkboxes are hidden and m_bMoveFromSeriesTitle is false.
                        // The first series that reports a hit ends the whole routing.
                        if (legendBox.m_bShowCheckboxes)
                        {
                            foreach (SeriesBaseXY series in allSeries)
                            {
                                if (((LegendBoxObject)series).HandleCheckboxClicked(x, y, legendBox, this))
                                {
                                    return true;
                                }
                            }
                        }
                        else if (!legendBox.m_bMoveFromSeriesTitle)
                        {
                            foreach (SeriesBaseXY series in allSeries)
                            {
                                if (((LegendBoxObject)series).HandleTitleClicked(x, y, legendBox, this))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    // The box's scroll bars and the box itself get the click even when the pointer
                    // lies outside the box bounds. That test only guards the checkbox and title
                    // hit tests above.
                    if (HandleDeviceButtonClickedOnLegendBoxScrollBars(legendBox, eventArguments, eventType, bOutsideGraph))
                    {
                        return true;
                    }
                    legendBox.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, true, bOutsideGraph, false);
                    if (legendBox.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_pickInfo.m_pickedObject = legendBox;
                        return true;
                    }
                }
            }

            // Annotations in front of everything.
            int annotationCount = m_chart.m_annotationsInDrawOrder.Count;
            // Front annotations are skipped entirely in AreaSelect mode. The pass runs from the
            // last drawn to the first, so the annotation drawn on top answers first.
            if (m_mouseInteractiveDeviceOnOtherAction != View2D.MouseInteractiveDeviceOnOtherAction.AreaSelect && annotationCount > 0)
            {
                for (int i = annotationCount - 1; i >= 0; i--)
                {
                    AnnotationXY annotation = m_chart.m_annotationsInDrawOrder[i];
                    // Only annotations drawn in front of both series and axes take part. The first
                    // one that reacts is picked and ends routing.
                    if (annotation.m_bVisible && !annotation.m_bBehind && !annotation.m_bRenderBehindAxes)
                    {
                        // Front annotations are always told the pointer is inside the graph,
                        // unlike the later annotation passes.
                        annotation.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, false, false);
                        if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_pickInfo.m_pickedObject = annotation;
                            if (annotation.m_bSelected)
                            {
                                // Picking a selected annotation clears the selection on every
                                // other annotation, so only one stays selected.
                                DeselectOtherAnnotations(annotation);
                            }
                            return true;
                        }
                    }
                }
            }

            // Annotation being created.
            if (m_mouseInteractiveDeviceOnOtherAction != View2D.MouseInteractiveDeviceOnOtherAction.AreaSelect && m_chart.m_newAnnotation != null)
            {
                // User interaction is forced on only for this one event. Afterwards the new
                // annotation is always left unselected, non-interactive and out of creation state,
                // whether it reacted or not. Routing then continues, because this block never
                // returns.
                AnnotationXY newAnnotation = m_chart.m_newAnnotation;
                newAnnotation.m_bUserInteraction = true;
                newAnnotation.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, true, bOutsideGraph, false);
                if (newAnnotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_chart.HandleNewAnnotationClicked(newAnnotation, eventArguments);
                }
                newAnnotation.m_bUserInteraction = false;
                newAnnotation.m_bSelected = false;
                newAnnotation.m_creationState = AnnotationBase.CreationState.None;
            }

            // Titles.
            int viewTitleCount = m_batchTextDrawingViewTitles.Count;
            if (viewTitleCount > 0)
            {
                for (int i = viewTitleCount - 1; i >= 0; i--)
                {
                    if (m_batchTextDrawingViewTitles[i].m_titleRelated != null)
                    {
                        TitleBase title = m_batchTextDrawingViewTitles[i].m_titleRelated as TitleBase;
                        title.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                        if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_pickInfo.m_pickedObject = title;
                            return true;
                        }
                    }
                }
            }
            // xmigb and xmige are handled exactly like the view titles above: reverse order, with
            // the first title that reacts becoming the pick.
            int chartTitleCount = xmigb.Count;
            if (chartTitleCount > 0)
            {
                for (int i = chartTitleCount - 1; i >= 0; i--)
                {
                    if (xmigb[i].m_titleRelated != null)
                    {
                        TitleBase title = xmigb[i].m_titleRelated as TitleBase;
                        title.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                        if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_pickInfo.m_pickedObject = title;
                            return true;
                        }
                    }
                }
            }
            int subTitleCount = xmige.Count;
            if (subTitleCount > 0)
            {
                for (int i = subTitleCount - 1; i >= 0; i--)
                {
                    if (xmige[i].m_titleRelated != null)
                    {
                        TitleBase title = xmige[i].m_titleRelated as TitleBase;
                        title.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                        if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_pickInfo.m_pickedObject = title;
                            return true;
                        }
                    }
                }
            }

            // Y axis titles and units.
            int yAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;
            for (int i = yAxisCount - 1; i >= 0; i--)
            {
                if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                {
                    TitleBase title = m_listYAxes[i].m_title;
                    if (title.m_bVisible && title.m_bUserInteraction)
                    {
                        title.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                        if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_pickInfo.m_pickedObject = title;
                            return true;
                        }
                    }
                }
            }
            for (int i = yAxisCount - 1; i >= 0; i--)
            {
                if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                {
                    TitleBase units = m_listYAxes[i].m_units;
                    if (units.m_bVisible && units.m_bUserInteraction)
                    {
                        units.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                        if (units.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_pickInfo.m_pickedObject = units;
                            return true;
                        }
                    }
                }
            }

            // X axis titles and units.
            int xAxisCount = m_listXAxes != null ? m_listXAxes.Count : 0;
            if (xAxisCount > 0)
            {
                for (int i = xAxisCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                    {
                        TitleBase title = m_listXAxes[i].m_title;
                        if (title.m_bVisible && title.m_bUserInteraction)
                        {
                            title.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                            if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_pickInfo.m_pickedObject = title;
                                return true;
                            }
                        }
                    }
                }
                for (int i = xAxisCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                    {
                        TitleBase units = m_listXAxes[i].m_units;
                        if (units.m_bVisible && units.m_bUserInteraction)
                        {
                            units.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                            if (units.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_pickInfo.m_pickedObject = units;
                                return true;
                            }
                        }
                    }
                }
            }

            // Annotations either behind series or behind axes.
            for (int i = annotationCount - 1; i >= 0; i--)
            {
                AnnotationXY annotation = m_chart.m_annotationsInDrawOrder[i];
                if (annotation.m_bVisible && annotation.m_bBehind ^ annotation.m_bRenderBehindAxes)
                {
                    annotation.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                    if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_pickInfo.m_pickedObject = annotation;
                        if (annotation.m_bSelected)
                        {
                            DeselectOtherAnnotations(annotation);
                        }
                        return true;
                    }
                }
            }

            // Cursors in front of series.
            int cursorCount = m_listCursors != null ? m_listCursors.Count : 0;
            LineSeriesCursor draggedCursor = null;
            for (int i = 0; i < cursorCount; i++)
            {
                LineSeriesCursor cursor = m_listCursors[i];
                if (!cursor.m_bBehind)
                {
                    if (cursor.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        draggedCursor = cursor;
                    }
                    cursor.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                    if (cursor.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_pickInfo.m_pickedObject = cursor;
                        if (draggedCursor == null)
                        {
                            draggedCursor = cursor;
                        }
                        handled = true;
                    }
                }
            }
            // m_lastDraggedCursor is only updated when the dragged cursor is not the current pick.
            // For example, if cursor A was already dragging and cursor B reacts, B is picked and A
            // is recorded as the last dragged cursor.
            if (draggedCursor != null && !ReferenceEquals(draggedCursor, m_pickInfo.m_pickedObject))
            {
                m_lastDraggedCursor = draggedCursor;
            }

            // The interactive series are fetched once and shared by the series event marker pass
            // and the series handler.
            List<SeriesBaseXY> interactiveSeries = GetInteractiveSeries();

            // Chart event markers.
            int chartMarkerCount = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
            // The marker's return value is OR'd into handled. A marker that reacts but disallows
            // interaction is reset to Idle, yet the click still ends here. If an interactive
            // cursor was already dragging, that cursor keeps the pick instead of the marker.
            for (int i = chartMarkerCount - 1; i >= 0; i--)
            {
                ChartEventMarker marker = m_listChartEventMarkers[i];
                handled |= marker.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                if (marker.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    if (!marker.m_bAllowUserInteraction)
                    {
                        ViewBase.SetInteractiveObjectToIdle(marker);
                    }
                    else
                    {
                        if (draggedCursor != null && draggedCursor.m_bAllowUserInteraction)
                        {
                            m_pickInfo.m_pickedObject = draggedCursor;
                            ViewBase.SetInteractiveObjectToIdle(marker);
                            return true;
                        }
                        m_pickInfo.m_pickedObject = marker;
                    }
                    return true;
                }
                // A marker's label is tried whenever the marker itself stayed Idle. A reacting
                // label sets handled but does not stop the loop, so later markers can still take
                // the pick.
                if (marker.m_label != null && marker.m_label.m_bVisible)
                {
                    marker.m_label.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                    if (marker.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        if (!marker.m_label.m_bAllowUserInteraction)
                        {
                            ViewBase.SetInteractiveObjectToIdle(marker.m_label);
                        }
                        else
                        {
                            m_pickInfo.m_pickedObject = marker.m_label;
                            handled = true;
                        }
                    }
                }
            }

            // Series event markers.
            foreach (SeriesBaseXY series in interactiveSeries)
            {
                IList<SeriesEventMarker> seriesMarkers = null;
                if (series is BlockSeriesBase)
                {
                    seriesMarkers = ((BlockSeriesBase)series).m_listSeriesEventMarkers;
                }
                else if (series is PointLineSeriesBase)
                {
                    seriesMarkers = ((PointLineSeriesBase)series).m_listSeriesEventMarkers;
                }
                else if (series is Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries)
                {
                    seriesMarkers = ((Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries)series).m_listSeriesEventMarkers;
                }
                else if (series is HighLowSeriesBase)
                {
                    seriesMarkers = ((HighLowSeriesBase)series).m_listSeriesEventMarkers;
                }
                if (seriesMarkers == null)
                {
                    continue;
                }
                // Unlike chart event markers, a reacting series marker does not return at once.
                // The loop goes on, and a later marker can overwrite the pick. A marker's label is
                // only tried when the marker stayed Idle.
                for (int i = seriesMarkers.Count - 1; i >= 0; i--)
                {
                    SeriesEventMarker marker = seriesMarkers[i];
                    if (!marker.m_bVisible)
                    {
                        continue;
                    }
                    marker.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                    if (marker.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        if (!marker.m_bAllowUserInteraction)
                        {
                            ViewBase.SetInteractiveObjectToIdle(marker);
                        }
                        else
                        {
                            if (draggedCursor != null && draggedCursor.m_bAllowUserInteraction)
                            {
                                m_pickInfo.m_pickedObject = draggedCursor;
                                ViewBase.SetInteractiveObjectToIdle(marker);
                                return true;
                            }
                            m_pickInfo.m_pickedObject = marker;
                        }
                        handled = true;
                    }
                    else if (marker.m_label != null && marker.m_label.m_bVisible)
                    {
                        marker.m_label.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                        if (marker.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            if (!marker.m_label.m_bAllowUserInteraction)
                            {
                                ViewBase.SetInteractiveObjectToIdle(marker.m_label);
                            }
                            else
                            {
                                m_pickInfo.m_pickedObject = marker.m_label;
                                handled = true;
                            }
                        }
                    }
                }
            }
            // Any marker or front cursor that handled the click stops routing before axes and
            // series are tried.
            if (handled)
            {
                return true;
            }

            // Axes.
            List<AxisXYBase> axes = new List<AxisXYBase>(20);
            axes.AddRange(m_listYAxes);
            axes.AddRange(m_listXAxes);
            for (int i = 0; i < axes.Count; i++)
            {
                AxisXYBase axis = axes[i];
                if (axis != null && axis.m_bVisible)
                {
                    axis.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, true, bOutsideGraph, false);
                    if (axis.m_axisInteractionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        handled = true;
                        m_pickInfo.m_pickedObject = axis;
                    }
                }
            }

            // Series.
            bool bNothingPicked = m_pickInfo.m_pickedObject == null;
            handled |= HandleSeriesDeviceButtonClicked(eventArguments, eventType, bOutsideGraph, ref bNothingPicked, interactiveSeries);
            if (handled)
            {
                return true;
            }

            // Cursors behind series.
            for (int i = 0; i < cursorCount; i++)
            {
                LineSeriesCursor cursor = m_listCursors[i];
                if (cursor.m_bBehind)
                {
                    if (cursor.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        draggedCursor = cursor;
                    }
                    cursor.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                    if (cursor.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_pickInfo.m_pickedObject = cursor;
                        if (draggedCursor == null)
                        {
                            draggedCursor = cursor;
                        }
                        handled = true;
                    }
                }
            }
            if (draggedCursor != null && !ReferenceEquals(draggedCursor, m_pickInfo.m_pickedObject))
            {
                m_lastDraggedCursor = draggedCursor;
            }
            if (handled)
            {
                return true;
            }

            // Annotations behind both series and axes.
            annotationCount = m_chart.m_annotationsInDrawOrder.Count;
            for (int i = annotationCount - 1; i >= 0; i--)
            {
                AnnotationXY annotation = m_chart.m_annotationsInDrawOrder[i];
                if (annotation.m_bVisible && annotation.m_bBehind && annotation.m_bRenderBehindAxes)
                {
                    annotation.ProcessDeviceEvent(eventArguments, eventType, DeviceEventKind.ButtonClicked, false, bOutsideGraph, false);
                    if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_pickInfo.m_pickedObject = annotation;
                        if (annotation.m_bSelected)
                        {
                            DeselectOtherAnnotations(annotation);
                        }
                        return true;
                    }
                }
            }

            // The empty-area handling is reached only when nothing above handled the click, and it
            // runs before the map selection.
            HandleDeviceButtonClickedOnEmptyArea(eventArguments);

            // Map item under the pointer.
            if (m_map != null && m_map.m_mouseOverMapItem != null && eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary))
            {
                m_map.SelectMapItem(m_map.m_mouseOverMapItem, m_map.m_iMouseOverMapItemLayer);
            }
            return false;
        }

        /// <summary>
        /// Clears the selection of all annotations except the given one.
        /// </summary>
        /// <param name="selected">Annotation which stays selected.</param>
        private void DeselectOtherAnnotations(AnnotationXY selected)
        {
            // Walks m_listAnnotations, not the draw-order list. Every other selected annotation is
            // deselected and its draw data freed. A single change notification follows only if at
            // least one annotation changed. For example, with A picked and selected, B selected
            // and C not, only B is cleared and one notification is sent.
            bool bChanged = false;
            if (m_listAnnotations != null)
            {
                foreach (AnnotationXY annotation in m_listAnnotations)
                {
                    if (!ReferenceEquals(annotation, selected) && annotation.m_bSelected)
                    {
                        annotation.m_bSelected = false;
                        annotation.FreeDrawData(DrawDataScope.All);
                        bChanged = true;
                    }
                }
            }
            if (bChanged)
            {
                // Grouping the notification after the loop means one event is sent for any number
                // of deselected annotations, and none when nothing changed.
                NotifyChanged(this, this, 0u, "");
            }
        }
    }
}
