/*
 * Reacts to change notifications from the chart's child objects, such as axes, series, legend
 * boxes, annotations and the axis layout, by freeing cached drawing data, rerunning axis scaling
 * and X-axis layout, and raising redraw flags, then passes the notification on to the base view.
 * Two dispatches run in turn: one on the updated instance p and one on the emitting sender, and
 * bits of triggerIssue select the extra work. A polling pass, OnSearchSelectedItem, compares
 * stored counts of axes, series, annotations, cursors and markers with the current ones to detect
 * structural changes and reports whether anything changed. Shared state includes m_internal's
 * graphics lock, its Y-axis scaling prevention counter raised and lowered under
 * m_objLockGraphicsAccess, and cached segmentation info. The remaining methods build the series
 * layering list, fill a rendering configuration from block series, reset runtime state, clear the
 * text batching tables and restore axis ranges from the zoom stack.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.RenderingDefinitions;



namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region "Methods"

        /// <summary>
        /// Event handler for children callback. "sender" is the emitter. "p" is the instance which is updated.
        /// </summary>
        [Description("Child property has changed.")]
        internal override void OnChildPropertyHasChanged(object sender, object p, uint triggerIssue, String strDebug)
        {
            // First dispatch, on the updated instance p; its branches are independent of the later
            // dispatch on sender, so one call can run work from both.
            if (p is AxisX)
            {
                // Only the left, middle and right button actions are checked, and only a Zoom
                // action is changed; any other action is kept.
                if ((triggerIssue & 4u) == 4u)
                {

                    //Reset interactive action to prevent problems with process flow
                    if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom)
                        m_zoomPanOptions.m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.None;
                    if (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom)
                        m_zoomPanOptions.m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.None;
                    if (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                        m_zoomPanOptions.m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.None;
                }

                // With automatic margins, a change in one X axis can shift the space used by all
                // of them, so every X axis drops its draw data, not only p.
                if (m_axisLayout != null)
                {
                    if (m_axisLayout.m_bAutoAdjustMargins)
                    {
                        IList<AxisX> xAxes = m_listXAxes;
                        if (xAxes != null)
                        {
                            foreach (var axisX in xAxes)
                            {
                                axisX.FreeDrawData();
                            }
                        }
                    }
                }
            }
            else if (p is AxisY)
            {
                if (m_axisLayout != null)
                {
                    if (m_axisLayout.m_bAutoAdjustMargins)
                    {
                        // The field is read once into a local, so the null check and the loop use
                        // the same list reference.
                        IList<AxisY> yAxes = m_listYAxes;
                        if (yAxes != null)
                        {
                            foreach (var axisY in yAxes)
                            {
                                axisY.FreeDrawData();
                                // Y axes also drop their scaling rows here, which the X-axis
                                // branch above does not do.
                                FreeAxisYScalingRows(axisY);
                            }
                        }
                    }
                }
            }
            else if (p is AutoYFit)
            {
                // The fit runs at once only when bit value 8 is set and auto Y fit is enabled in
                // the zoom/pan options.
                if ((triggerIssue & 8u) == 8u)
                {
                    if (m_zoomPanOptions.m_autoYFit.m_bEnabled)
                    {
                        // If LockGraphics(false) returns false, no axis is fitted and the
                        // prevention counter is left untouched.
                        if (m_internal.LockGraphics(false))
                        {
                            lock (m_internal.m_objLockGraphicsAccess)
                            {
                                // The counter stays raised for the whole fitting loop and is
                                // lowered by the matching decrement after it, the same bracketing
                                // used in ZoomOutPopFromStack.
                                m_internal.m_iPreventYAxisScaling_LevelCounter += 1;
                            }
                            IList<AxisY> yAxes = m_listYAxes;
                            if (yAxes != null)
                            {
                                foreach (var axisY in yAxes)
                                {
                                    // An axis is fitted when the options target all Y axes or when
                                    // the axis itself allows auto fit; with neither, it keeps its
                                    // range.
                                    if (m_zoomPanOptions.m_autoYFit.m_bTargetAllYAxes || axisY.m_bAllowAutoYFit)
                                    {
                                        bool bFitted;
                                        // Margin percent, thoroughness and the ignore-zeros
                                        // setting come from the zoom/pan options; the bFitted
                                        // result is not used afterwards.
                                        axisY._DontCallMe_AutomaticallyFitOneAxis(
                                            false,
                                            m_zoomPanOptions.m_autoYFit.m_dMarginPercent,
                                            0,
                                            out bFitted,
                                            m_zoomPanOptions.m_autoYFit.m_bThorough,
                                            m_zoomPanOptions.m_bIgnoreZerosInLogFit,
                                            false,
                                            0,
                                            0);
                                    }
                                }
                            }
                            lock (m_internal.m_objLockGraphicsAccess)
                            {
                                m_internal.m_iPreventYAxisScaling_LevelCounter -= 1;
                            }
                        }
                    }
                }
            }
            else if (p is YAxisSegment)
            {
                if (m_axisLayout != null)
                {
                    // Only the segmented Y layout reruns scaling and X layout when a segment
                    // changes; the cached segmentation info below is dropped in every layout mode
                    // once the lock succeeds.
                    if (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                    {
                        _DontCallMe_ScaleAxesAutomatically();
                        RedesignXAxesLayout(false);
                    }
                }

                if (m_internal.LockGraphics(false))
                {
                    // Setting the cached info to null discards it.
                    m_internal.m_graphSegmentationInfo = null;
                }
            }

            // The dynamic redraw flag is ORed in, so it accumulates with flags already set
            // earlier.
            if ((triggerIssue & 16u) == 16u)
            {
                m_triggeredRedrawFlags |= SChart.REDRAW_DYNAMIC;
            }

            // Second dispatch, on the sender; a series sender is handled first, and axis, bar
            // options, legend and annotation senders go to the else branch.
            if (sender is SeriesXY.SeriesBaseXY)
            {
                if ((triggerIssue & 64u) == 64u)
                {
                    SeriesXY.SeriesBaseXY s = sender as SeriesXY.SeriesBaseXY;
                    // Legend-related draw data is freed only when the series' legend box index is
                    // below the box count and that box exists and is visible; with 2 boxes, index
                    // 1 passes and index 2 is skipped.
                    if (m_listLegendBoxes != null &&
                        s.m_iLegendBoxIndex < m_listLegendBoxes.Count)
                    {
                        LegendBoxXY legendBox = m_listLegendBoxes[s.m_iLegendBoxIndex];
                        if (legendBox != null && legendBox.m_bVisible)
                        {
                            s.FreeDrawData_RelatedToLegend();
                        }
                    }
                }

                {
                    // A series title that turned off auto placement is taken out of the label
                    // locator.
                    if (p is Titles.SeriesTitle)
                    {
                        Titles.SeriesTitle instance = p as Titles.SeriesTitle;
                        if (!instance.m_bAutoPlacement)
                        {
                            m_autoLabelLocator.DontCall_RemoveSeriesTitleFromAutoPlacement(instance);
                        }
                    }

                    // With bit 32, the sender's draw data is freed by its concrete type, tested
                    // top-down so the first matching type wins; a bar series clears the shared bar
                    // view cache instead, and a sender matching none of the types frees nothing.
                    if ((triggerIssue & 32u) == 32u)
                    {
                        if (sender is PointLineSeriesBase)
                        {
                            ((PointLineSeriesBase)sender).FreeDrawData(false);
                        }
                        else if (sender is ConstantLine)
                        {
                            ((ConstantLine)sender).FreeDrawData(false);
                        }
                        else if (sender is BarSeries)
                        {
                            FreeBarViewsCache();
                        }
                        else if (sender is Band)
                        {
                            ((Band)sender).FreeDrawData(false);
                        }
                        else if (sender is IntensitySeriesBase)
                        {
                            ((IntensitySeriesBase)sender).FreeDrawData(false);
                        }
                        else if (sender is PolygonSeries)
                        {
                            ((PolygonSeries)sender).FreeDrawData(false);
                        }
                        else if (sender is StockSeries)
                        {
                            ((StockSeries)sender).FreeDrawData(false);
                        }
                        else if (sender is LineCollection)
                        {
                            ((LineCollection)sender).FreeDrawData(false);
                        }
                    }
                }
            }
            else if (sender is AxisY ||
                     sender is AxisX ||
                     sender is BarViewOptions ||
                     sender is LegendBoxBase ||
                     sender is AnnotationXY)
            {
                // Axis senders: bit value 128 frees this axis' scaling rows, and here the Y axis
                // sender is cast directly.
                if (sender is AxisY)
                {
                    if ((triggerIssue & 128u) == 128u)
                    {
                        FreeAxisYScalingRows((AxisY)sender);
                    }

                    // Annotations are matched by reference to the sender through their assigned Y
                    // axis object; only matching annotations drop their static draw data.
                    if ((triggerIssue & 131072u) == 131072u)
                    {
                        IList<AnnotationXY> annotations = m_listAnnotations;

                        if (annotations != null)
                        {
                            foreach (var annotation in annotations)
                            {
                                if (annotation.internal_AssignYAxisAsObject == sender)
                                {
                                    annotation.FreeDrawData(SChart.REDRAW_STATIC);
                                }
                            }
                        }
                    }

                    // With automatic margins a Y axis change rescales all axes, redesigns the X
                    // layout and discards segmentation info; the X axis branch below does the same
                    // but skips the layout redesign.
                    if (m_axisLayout != null)
                    {
                        if (m_axisLayout.m_bAutoAdjustMargins)
                        {
                            _DontCallMe_ScaleAxesAutomatically();
                            RedesignXAxesLayout(false);
                            if (m_internal.LockGraphics(false))
                            {
                                m_internal.m_graphSegmentationInfo = null;
                            }
                        }
                    }
                }
                else if (sender is AxisX)
                {
                    // Bit 128 and bit 262144 call FreeAxisXScalingColumns with false and true
                    // respectively, and both calls run when both bits are set.
                    if ((triggerIssue & 128u) == 128u)
                    {
                        FreeAxisXScalingColumns((AxisX)sender, false);
                    }

                    if ((triggerIssue & 262144u) == 262144u)
                    {
                        FreeAxisXScalingColumns((AxisX)sender, true);
                    }

                    // Same matching as for Y axes, here by the annotation's assigned X axis
                    // object.
                    if ((triggerIssue & 131072u) == 131072u)
                    {
                        IList<AnnotationXY> annotations = m_listAnnotations;

                        if (annotations != null)
                        {
                            foreach (var annotation in annotations)
                            {
                                if (annotation.internal_AssignXAxisAsObject == sender)
                                {
                                    annotation.FreeDrawData(SChart.REDRAW_STATIC);
                                }
                            }
                        }
                    }

                    if (m_axisLayout != null)
                    {
                        if (m_axisLayout.m_bAutoAdjustMargins)
                        {
                            _DontCallMe_ScaleAxesAutomatically();
                            if (m_internal.LockGraphics(false))
                            {
                                m_internal.m_graphSegmentationInfo = null;
                            }
                        }
                    }
                }
                else if (sender is BarViewOptions)
                {
                    // Any change from bar view options drops the bar view cache shared by all bar
                    // series.
                    FreeBarViewsCache();
                }
                else if (sender is LegendBoxBase)
                {
                    FreeLegends();
                }
                else if (sender is AnnotationXY)
                {
                    AnnotationXY s = (AnnotationXY)sender;

                    // With bit 8192 the annotation's size change is validated with the debug
                    // string and this view; otherwise only its static text data is freed.
                    if ((triggerIssue & 8192u) == 8192u)
                    {
                        ValidateAnnotationWidthAndHeightChanges(s, strDebug, this);
                    }
                    else
                    {
                        //Free annotation scaling rows
                        s.FreeDrawData(SChart.REDRAW_STATIC_TEXT);
                    }
                }
            }

            // Reference comparison: this fires when p is the Y axis list itself or the layout's
            // segment list, that is, a collection change rather than a change in one item.
            if (p == m_listYAxes ||
                (m_axisLayout != null && p == m_axisLayout.m_listYAxisSegments))
            {
                UpdateGraphSegmentInformation();
            }

            // Any axis p: with automatic margins all axes are rescaled; otherwise only that axis
            // drops its draw data, in addition to the AxisX or AxisY handling above.
            if (p is AxisBase)
            {
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    _DontCallMe_ScaleAxesAutomatically();
                    if (m_internal.LockGraphics(false))
                    {
                        m_internal.m_graphSegmentationInfo = null;
                    }
                }
                else
                {
                    ((AxisBase)p).FreeDrawData();
                }
            }
            else if (p is AxisLayout)
            {
                // A layout change always rescales axes, whether or not margins are adjusted
                // automatically; only the X layout redesign depends on that setting.
                _DontCallMe_ScaleAxesAutomatically();


                if (m_axisLayout != null)
                {
                    if (m_axisLayout.m_bAutoAdjustMargins)
                    {
                        RedesignXAxesLayout(false);
                    }
                }

                if (m_internal.LockGraphics(false))
                {
                    m_internal.m_graphSegmentationInfo = null;
                }
            }

            // A change coming from the graph fill marks the graph background for redraw.
            if (sender == m_fillGraph)
            {
                if (m_internal.LockGraphics(false))
                {
                    m_internal.m_bTriggeredRedrawForGraphBackground = true;
                }
            }

            if (m_autoLabelLocator != null)
            {
                if (m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                {
                    // The visible series count is recomputed on each call and compared with the
                    // count stored on the previous call.
                    int iSeriesCountVisible_Run = _DontCallMe_Get_SeriesCount_Visible();

                    //Optionally reset Auto Label Locator
                    // - keep some "event flood" protections
                    bool bPreventTriggeringAlsoResetAction = false;
                    // Bit 65536 asks for a full reset after the per-title handling; if the visible
                    // count changed, a full reset already ran and this request is dropped, so e.g.
                    // a stored count of 3, a new count of 2 and bit 65536 give one full reset, not
                    // two.
                    if ((triggerIssue & 65536u) == 65536u)
                    {
                        bPreventTriggeringAlsoResetAction = true;
                    }

                    if (p is Titles.SeriesTitle || m_iCountVisibleSeries != iSeriesCountVisible_Run)
                    {
                        //This is used to fix bug relating to deleting series
                        if (m_iCountVisibleSeries != iSeriesCountVisible_Run)
                        {
                            m_autoLabelLocator.ResetAllSeriesTitleArtificialAutoPlacerValueVars();
                            bPreventTriggeringAlsoResetAction = false;
                        }

                        //Reset variables relating to this single series
                        Titles.SeriesTitle titleInstance = p as Titles.SeriesTitle;
                        if (titleInstance != null)
                        {
                            m_autoLabelLocator.DontCall_ResetThisSeriesTitleArtificialAutoPlacerValueVars(titleInstance);
                        }
                    }
                    // The stored count is refreshed on every call while auto placement is on, so
                    // the next call compares against this value.
                    m_iCountVisibleSeries = iSeriesCountVisible_Run;

                    if (bPreventTriggeringAlsoResetAction)
                    {
                        m_autoLabelLocator.DontCall_ResetAllSeriesTitleArtificialAutoPlacerValueVars();
                    }
                }
            }

            // The stored segment count is updated before the lock attempt, so a later call with
            // the same segment count does not resize the Y axis arrays again.
            if (m_axisLayout != null && m_axisLayout.m_listYAxisSegments != null &&
                m_iYAxisSegmentsCountIn != m_axisLayout.m_listYAxisSegments.Count)
            {
                m_iYAxisSegmentsCountIn = m_axisLayout.m_listYAxisSegments.Count;
                if (m_internal.LockGraphics(false))
                {
                    m_internal._DontCallMe_Resize_YAxisArrays(false);
                }
            }

            // Bit 16384 marks the graph background for redraw, the same effect as a change from
            // the graph fill.
            if ((triggerIssue & 16384u) == 16384u)
            {
                if (m_internal.LockGraphics(false))
                {
                    m_internal.m_bTriggeredRedrawForGraphBackground = true;
                }
            }

            // The base class receives this view as the sender, with the original p, flags and
            // debug string.
            base.OnChildPropertyHasChanged(this, p, triggerIssue, strDebug);
        }

        /// <summary>
        /// Update graph segment information.
        /// </summary>
        internal void UpdateGraphSegmentInformation()
        {
            // Stores the result in this view's m_graphSegmentationInfo, a different field from
            // m_internal.m_graphSegmentationInfo, which other paths set to null.
            m_graphSegmentationInfo = GetGraphSegmentInfo();
        }

        /// <summary>
        /// Return calculated amount of actual visible series. Visible series are single line graphs among different variants thus. 
        /// </summary>
        internal int _DontCallMe_Get_SeriesCount_Visible()
        {
            // Only the m_bVisible flag counts; a visible series with no points is still counted,
            // and an empty series list gives 0.
            int i = 0;
            foreach (SeriesXY.SeriesBaseXY s in GetAll2DSeries())
            {
                if (s.m_bVisible)
                {
                    i++;
                }
            }
            return i;
        }

        /// <summary>
        /// Return list of series in layering order.
        /// </summary>
        private List<SeriesXY.SeriesBaseXY> _DontCallMe_Get_SeriesAndConstantLines_AccordingToSeriesLayeringSettings()
        {
            // Every kind is walked from last index to first, and non-behind items of the first
            // kinds come before the unconditional kinds, while behind items follow in the mirrored
            // kind order.
            List<SeriesXY.SeriesBaseXY> list = new List<SeriesXY.SeriesBaseXY>();

            int iPolygonSeriesCount = (m_listPolygonSeries != null) ? m_listPolygonSeries.Count : 0;

            // Reverse order within a kind: polygons A, B, C, none behind, are added as C, B, A.
            for (int ipp = iPolygonSeriesCount - 1; ipp >= 0; ipp--)
            {
                if (!m_listPolygonSeries[ipp].m_bBehind)
                {
                    list.Add((SeriesXY.SeriesBaseXY)m_listPolygonSeries[ipp]);
                }
            }

            int iBandCount = (m_listBands != null) ? m_listBands.Count : 0;

            for (int ib = iBandCount - 1; ib >= 0; ib--)
            {
                if (!m_listBands[ib].m_bIsBehind)
                {
                    list.Add((SeriesXY.SeriesBaseXY)m_listBands[ib]);
                }
            }
            // The constant line and stock stick lists are read without a null check, so they must
            // exist when this runs; the same holds for the point line, area, high-low and
            // intensity mesh lists below.
            int iCLSCount = m_listConstantLineSeries.Count;
            for (int iCLS = iCLSCount - 1; iCLS >= 0; iCLS--)
            {
                if (!m_listConstantLineSeries[iCLS].m_bIsBehind)
                {
                    list.Add((SeriesXY.SeriesBaseXY)m_listConstantLineSeries[iCLS]);
                }
            }
            int iLineCollectionsCount = (m_listLineCollections != null) ? m_listLineCollections.Count : 0;

            for (int ilc = iLineCollectionsCount - 1; ilc >= 0; ilc--)
            {
                if (!m_listLineCollections[ilc].m_bBehind)
                {
                    list.Add((SeriesXY.SeriesBaseXY)m_listLineCollections[ilc]);
                }
            }
            int iStockStickSeriesCount = m_listStockStickSeries.Count;
            for (int issc = iStockStickSeriesCount - 1; issc >= 0; issc--)
            {
                if (!m_listStockStickSeries[issc].m_bBehindLineSeries)
                {
                    list.Add((SeriesXY.SeriesBaseXY)m_listStockStickSeries[issc]);
                }
            }

            // From digital line series through bar series, items are added unconditionally, since
            // these kinds have no behind flag tested here.
            int iDigitalLineSeriesCount = (m_listDigitalLineSeries != null) ? m_listDigitalLineSeries.Count : 0;
            for (int iddlc = iDigitalLineSeriesCount - 1; iddlc >= 0; iddlc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listDigitalLineSeries[iddlc]);
            }

            int iLiteFreeformLineSeriesCount = (m_listLiteFreeformLineSeries != null) ? m_listLiteFreeformLineSeries.Count : 0;
            for (int iliflsc = iLiteFreeformLineSeriesCount - 1; iliflsc >= 0; iliflsc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listLiteFreeformLineSeries[iliflsc]);
            }

            int iLiteSeriesCount = (m_listLiteLineSeries != null) ? m_listLiteLineSeries.Count : 0;
            for (int iliblc = iLiteSeriesCount - 1; iliblc >= 0; iliblc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listLiteLineSeries[iliblc]);
            }

            int iSampleDataBlockSeriesCount = (m_listSampleDataBlockSeries != null) ? m_listSampleDataBlockSeries.Count : 0;
            for (int isdbc = iSampleDataBlockSeriesCount - 1; isdbc >= 0; isdbc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listSampleDataBlockSeries[isdbc]);
            }

            int iFreeformPointLineSeriesCount = (m_listFreeformPointLineSeries != null) ? m_listFreeformPointLineSeries.Count : 0;
            for (int ifreeformpointdc = iFreeformPointLineSeriesCount - 1; ifreeformpointdc >= 0; ifreeformpointdc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listFreeformPointLineSeries[ifreeformpointdc]);
            }

            for (int ipldc = m_listPointLineSeries.Count - 1; ipldc >= 0; ipldc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listPointLineSeries[ipldc]);
            }

            int iSampleDataSeriesCount = (m_listSampleDataSeries != null) ? m_listSampleDataSeries.Count : 0;
            for (int isdc = iSampleDataSeriesCount - 1; isdc >= 0; isdc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listSampleDataSeries[isdc]);
            }

            for (int iardc = m_listAreaSeries.Count - 1; iardc >= 0; iardc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listAreaSeries[iardc]);
            }

            for (int ihldc = m_listHighLowSeries.Count - 1; ihldc >= 0; ihldc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listHighLowSeries[ihldc]);
            }

            // Second pass over stock series, adding only those flagged behind line series, after
            // high-low and before intensity mesh series.
            for (int issc = iStockStickSeriesCount - 1; issc >= 0; issc--)
            {
                //Add series behind line series
                if (m_listStockStickSeries[issc].m_bBehindLineSeries)
                {
                    list.Add((SeriesXY.SeriesBaseXY)m_listStockStickSeries[issc]);
                }
            }

            for (int iimdc = m_listIntensityMeshSeries.Count - 1; iimdc >= 0; iimdc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listIntensityMeshSeries[iimdc]);
            }

            int iIntensityGridCount = (m_listIntensityGridSeries != null) ? m_listIntensityGridSeries.Count : 0;

            for (int iigc = iIntensityGridCount - 1; iigc >= 0; iigc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listIntensityGridSeries[iigc]);
            }

            int iBarSeriesCount = (m_listBarSeries != null) ? m_listBarSeries.Count : 0;

            for (int ibsc = iBarSeriesCount - 1; ibsc >= 0; ibsc--)
            {
                list.Add((SeriesXY.SeriesBaseXY)m_listBarSeries[ibsc]);
            }

            // Behind-flagged line collections, constant lines, bands and polygons are appended in
            // that order, so the list ends with behind polygons; each item appears once because
            // the two passes test opposite flag values.
            for (int ilc = iLineCollectionsCount - 1; ilc >= 0; ilc--)
            {
                if (m_listLineCollections[ilc].m_bBehind)
                {
                    list.Add((SeriesXY.SeriesBaseXY)m_listLineCollections[ilc]);
                }
            }

            for (int iCLS = iCLSCount - 1; iCLS >= 0; iCLS--)
            {
                if (m_listConstantLineSeries[iCLS].m_bIsBehind)
                {
                    list.Add((SeriesXY.SeriesBaseXY)m_listConstantLineSeries[iCLS]);
                }
            }

            for (int ib = iBandCount - 1; ib >= 0; ib--)
            {
                if (m_listBands[ib].m_bIsBehind)
                {
                    list.Add((SeriesXY.SeriesBaseXY)m_listBands[ib]);
                }
            }

            for (int ipp = iPolygonSeriesCount - 1; ipp >= 0; ipp--)
            {
                if (m_listPolygonSeries[ipp].m_bBehind)
                {
                    list.Add((SeriesXY.SeriesBaseXY)m_listPolygonSeries[ipp]);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns false at once for a null config, an iCoordsFloatDouble other than 0 or 1, or an
        /// empty series list; otherwise the result depends on what each series contributes.
        /// </summary>
        internal bool VisualizeSeriesToConfig<TSerXY>(double DataScalingFactorX, double DataScalingFactorY, IDisposable Config, int iCoordsFloatDouble, int iCoordsUintInt, List<TSerXY> SeriesList, out bool pIsIntDoublePreferredForSIAutoAdj) where TSerXY : SeriesXY.SeriesBaseXY
        {
            pIsIntDoublePreferredForSIAutoAdj = false;
            if (Config == null)
            {
                return false;
            }
            if (iCoordsFloatDouble < 0 || iCoordsFloatDouble > 1)
            {
                return false;
            }
            if (SeriesList.Count < 1)
            {
                return false;
            }
            bool bVisible = false;
            // Only series with both axis indices non-negative are processed; others are skipped
            // silently.
            foreach (var varSeriesLine in SeriesList)
            {
                //Is this series valid
                if (varSeriesLine.m_iAssignXAxisIndex >= 0 && varSeriesLine.m_iAssignYAxisIndex >= 0)
                {
                    // A series not painted in the last redraw round gets its search pass before
                    // the axis checks.
                    if (!varSeriesLine.WasPaintedLastRedrawRound(this))
                    {
                        ((ChartNode)varSeriesLine).OnSearchSelectedItem(this);
                    }

                    // Invalid axis indices throw a ChartException with InvalidAxisIndexForSeries,
                    // which stops the whole loop.
                    if (!Validate_XYAxisIndeces(varSeriesLine))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, SChart.SPREF_E(12108), false);
                    }

                    if (varSeriesLine.internal_AssignXAxisAsObject != null && varSeriesLine.m_iAssignXAxisIndex >= 0)
                    {
                        if (!Validate_XAxis(varSeriesLine))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, SChart.SPREF_E(12046), false);
                        }

                        if (varSeriesLine.internal_AssignYAxisAsObject != null && varSeriesLine.m_iAssignYAxisIndex >= 0)
                        {
                            // Only BlockSeriesBase series fill the config using both scaling
                            // factors; a true result sets both the output flag and bVisible.
                            if (varSeriesLine is BlockSeriesBase)
                            {
                                if ((varSeriesLine as BlockSeriesBase).InternalPublicRecursive_FillConfig(DataScalingFactorX, DataScalingFactorY))
                                {
                                    pIsIntDoublePreferredForSIAutoAdj = true;
                                    bVisible = true;
                                }
                            }
                            else
                            {
                                // Any other series type only breaks into an attached debugger;
                                // without one, the loop carries on.
                                if (Debugger.IsAttached)
                                    Debugger.Break();
                                //error!
                            }

                            // ORed across the loop, so any series that is visible and has at least
                            // one point makes bVisible true.
                            bVisible |= (varSeriesLine.m_bVisible && 0 < varSeriesLine.GetAmountOfPointsInternal());

                            if (varSeriesLine != null)
                            {
                                ((ChartNode)varSeriesLine).OnSearchSelectedItem(this);
                            }
                        }
                    }
                }
            }

            // Example: a block series whose fill returns false but which is visible with 10
            // points, plus an invisible series, gives bVisible true, the output flag false, and a
            // result of true.
            return bVisible || pIsIntDoublePreferredForSIAutoAdj;
        }

        /// <summary>
        /// Results are combined with |=, so the method returns true when the base or any child
        /// reports true, or when a stored count differs from the current one.
        /// </summary>
        internal override bool OnSearchSelectedItem(IChartNodeInt sender)
        {
            bool bAllOk = base.OnSearchSelectedItem(sender);

            // The label locator is built on first need, and building it counts as a change.
            if (m_autoLabelLocator == null)
            {
                InternalConstruct_AutoLabelLocator();
                bAllOk = true;
            }

            if (m_barViewOptions != null)
            {
                bAllOk |= m_barViewOptions.OnSearchSelectedItem(this);
            }
            if (m_zoomPanOptions != null)
            {
                bAllOk |= m_zoomPanOptions.OnSearchSelectedItem(this);
            }

            IList<LegendBoxXY> lb = m_listLegendBoxes;
            if (lb != null)
            {
                foreach (var lb1 in lb)
                {
                    if (lb1 != null)
                    {
                        bAllOk |= lb1.OnSearchSelectedItem(this);
                    }
                }
            }

            IList<AxisY> ac = m_listYAxes;
            if (ac != null)
            {
                foreach (var ac1 in ac)
                {
                    if (ac1 != null)
                    {
                        bAllOk |= ac1.OnSearchSelectedItem(this);
                    }
                }
            }

            IList<AxisX> ax = m_listXAxes;
            if (ax != null)
            {
                foreach (var ax1 in ax)
                {
                    if (ax1 != null)
                    {
                        bAllOk |= ax1.OnSearchSelectedItem(this);
                    }
                }
            }

            int iAnnotationCount = (m_listAnnotations != null) ? m_listAnnotations.Count : 0;
            // A different annotation count from the previous call forces true and stores the new
            // count; the same pattern is used for cursors and event markers below.
            if (m_iLoaded_AnnotationCount != iAnnotationCount)
            {
                bAllOk = true;
                m_iLoaded_AnnotationCount = iAnnotationCount;
            }

            IList<AnnotationXY> ad = m_listAnnotations;
            if (ad != null)
            {
                foreach (var ad1 in ad)
                {
                    if (ad1 != null)
                    {
                        bAllOk |= ad1.OnSearchSelectedItem(this);
                    }
                }
            }

            if (m_autoLabelLocator != null)
            {
                bAllOk |= m_autoLabelLocator.OnSearchSelectedItem(this);
            }

            int iCountYAxes = (m_listYAxes != null) ? m_listYAxes.Count : 0;
            int iCountXAxes = (m_listXAxes != null) ? m_listXAxes.Count : 0;
            // A change in either axis count rescales axes, frees legends, redesigns the X layout
            // and clears the segment info array; e.g. 2 stored Y axes and 3 now run this once, and
            // the next call with 3 skips it.
            if (iCountYAxes != m_iPreviousTimerRoundYAxisCount || iCountXAxes != m_iPreviousTimerRoundXAxisCount)
            {
                _DontCallMe_ScaleAxesAutomatically();
                FreeLegends();
                RedesignXAxesLayout(false);
                m_iPreviousTimerRoundYAxisCount = iCountYAxes;
                m_iPreviousTimerRoundXAxisCount = iCountXAxes;
                bAllOk = true;

                if (m_internal != null)
                {
                    m_internal.Clear_ArrayOfGraphSegmentInformations();
                }
            }

            IList<SeriesXY.SeriesBaseXY> sl = GetAll2DSeries();

            int iSeriesCountIn = sl.Count;

            foreach (var seriesin in sl)
            {
                if (seriesin != null)
                {
                    bAllOk |= seriesin.OnSearchSelectedItem(this);

                    // A series without a Y axis object reassigns its current index through the
                    // property; one whose axis object is no longer in the Y axis list gets index
                    // -1.
                    if (seriesin.internal_AssignYAxisAsObject == null)
                    {
                        seriesin.AssignYAxisIndex = seriesin.AssignYAxisIndex;
                    }
                    else if (seriesin.internal_AssignYAxisAsObject != null &&
                             this.m_listYAxes.IndexOf(seriesin.internal_AssignYAxisAsObject) < 0)
                    {
                        seriesin.AssignYAxisIndex = -1;
                    }
                    if (seriesin.internal_AssignXAxisAsObject == null)
                    {
                        seriesin.AssignXAxisIndex = seriesin.AssignXAxisIndex;
                    }
                    else if (seriesin.internal_AssignXAxisAsObject != null)
                    {
                        // A null X axis list counts as not found, so the index becomes -1.
                        if ((m_listXAxes != null ? m_listXAxes.IndexOf(seriesin.internal_AssignXAxisAsObject) : -1) < 0)
                        {
                            seriesin.AssignXAxisIndex = -1;
                        }
                    }
                }
            }

            // When the series count changes, legends are freed only if some legend box is visible,
            // while the X layout is redesigned either way.
            if (iSeriesCountIn != m_iLoaded_SeriesCountIn)
            {
                bool bVisibleLegendFound = false;
                lb = m_listLegendBoxes;
                if (lb != null)
                {
                    foreach (var lb1 in lb)
                    {
                        if (lb1.m_bVisible)
                        {
                            bVisibleLegendFound = true;
                            break;
                        }
                    }
                }

                if (bVisibleLegendFound)
                {
                    FreeLegends();
                }

                RedesignXAxesLayout(false);

                //new series just appeared
                m_iLoaded_SeriesCountIn = iSeriesCountIn;
                bAllOk = true;
            }

            int iCountCursorsIn = (m_listCursors != null) ? m_listCursors.Count : 0;

            if (m_iLoaded_CursorCount != iCountCursorsIn)
            {
                bAllOk = true;
                m_iLoaded_CursorCount = iCountCursorsIn;
            }

            IList<LineSeriesCursor> lc = m_listCursors;
            if (lc != null)
            {
                foreach (var lc1 in lc)
                {
                    if (lc1 != null)
                    {
                        bAllOk |= lc1.OnSearchSelectedItem(this);
                    }
                }
            }

            int iCountMarkers = (m_listChartEventMarkers != null) ? m_listChartEventMarkers.Count : 0;

            if (m_iLoaded_MarkerCount != iCountMarkers)
            {
                bAllOk = true;
                m_iLoaded_MarkerCount = iCountMarkers;
            }

            IList<ChartEventMarker> le = m_listChartEventMarkers;
            if (le != null)
            {
                foreach (var le1 in le)
                {
                    if (le1 != null)
                    {
                        bAllOk |= le1.OnSearchSelectedItem(this);
                    }
                }
            }

            if (m_map != null)
            {
                bAllOk |= m_map.OnSearchSelectedItem(this);
            }

            if (m_axisLayout != null)
            {
                bAllOk |= m_axisLayout.OnSearchSelectedItem(this);
            }

            // True means a change was seen in this pass by the view or any of its children.
            return bAllOk;
        }

        /// <summary>
        /// Resets runtime state after the base reset: segment info and zoom stack state are
        /// recomputed first, then axes are rescaled before the X layout is redesigned, the same
        /// order used elsewhere in this class.
        /// </summary>
        internal override void InternalConstruct_AllRunTimeVariables()
        {
            base.InternalConstruct_AllRunTimeVariables();

            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.ResetAllSeriesTitleArtificialAutoPlacerValueVars();
            }

            if (m_zoomPanOptions != null && m_zoomPanOptions.m_aspectRatio != null)
            {
                m_zoomPanOptions.m_aspectRatio.InternalConstruct_AllRunTimeVariables();
            }

            m_graphSegmentationInfo = GetGraphSegmentInfo();

            m_zoomStackState = ZoomStackCheck();

            _DontCallMe_ScaleAxesAutomatically();

            InternalClear_AutoYFit();

            FreeBarViewsCache();

            FreeLegends();

            RedesignXAxesLayout(false);

            FreeSeriesDrawData(SChart.REDRAW_ALL);

            OnDesign_DataPointRecyclingAutoScrollingCheck();
        }

        /// <summary>
        /// Sets m_fLastYMax to 0 on every Y and every X axis; a null list is skipped.
        /// </summary>
        private void InternalClear_AutoYFit()
        {
            if (m_listYAxes != null)
            {
                int iCountYAxesIn = m_listYAxes.Count;
                for (int iyax = 0; iyax < iCountYAxesIn; iyax++)
                {
                    m_listYAxes[iyax].m_fLastYMax = 0f;
                }
            }

            if (m_listXAxes != null)
            {
                int iCountXAxesIn = m_listXAxes.Count;
                for (int ixax = 0; ixax < iCountXAxesIn; ixax++)
                {
                    m_listXAxes[ixax].m_fLastYMax = 0f;
                }
            }
        }

        /// <summary>
        /// Internal method to clear rendering engine batch text tables.
        /// </summary>
        internal void FreeRenderingEngineBatchTextTables()
        {
            // Each of the five tables is emptied if present and then replaced by a new empty list,
            // so afterwards all five are non-null and empty even if some were null before.
            if (m_Table_TextForBatching != null)
            {
                m_Table_TextForBatching.EraseAllElements();
            }
            m_Table_TextForBatching = new List<BatchTextDrawItem>();

            if (m_Table_TextForBatching_Top != null)
            {
                m_Table_TextForBatching_Top.EraseAllElements();
            }
            m_Table_TextForBatching_Top = new List<BatchTextDrawItem>();

            if (m_Table_TextForBatching_Bottom != null)
            {
                m_Table_TextForBatching_Bottom.EraseAllElements();
            }
            m_Table_TextForBatching_Bottom = new List<BatchTextDrawItem>();

            if (m_Table_TextForBatching_Left != null)
            {
                m_Table_TextForBatching_Left.EraseAllElements();
            }
            m_Table_TextForBatching_Left = new List<BatchTextDrawItem>();

            if (m_Table_TextForBatching_Right != null)
            {
                m_Table_TextForBatching_Right.EraseAllElements();
            }
            m_Table_TextForBatching_Right = new List<BatchTextDrawItem>();
        }
        #endregion

        #region "Events"

        /// <summary>
        /// Cancels rectangle zooming process.
        /// </summary>
        public void CancelRectangleZooming()
        {
            // Acts only while a rectangle is being drawn with the left button; the cancel flag is
            // set first and is not reset here, and the notification passes flags 0, so none of the
            // bit-dependent branches run.
            if (m_chartMouseSelectionAction == ChartMouseSelectionAction.DrawingRectangleWithLeftMouse)
            {
                m_boolIsProcessingCancelZoomRectangle = true;
                FreeZoomDrawData();
                m_chartMouseSelectionAction = ChartMouseSelectionAction.NotSelecting;
                OnChildPropertyHasChanged(this, this, 0, "");
            }
        }

        #endregion

        /// <summary>
        /// Removes last zooming state from zoom stack and sets appropriate axes ranges according to it.
        /// </summary>
        public void ZoomOutPopFromStack()
        {
            // An empty stack does nothing; a popped entry with no ranges is discarded without any
            // other effect.
            if (m_stackZoom.Count > 0)
            {
                List<RangeChangeInfo> list = m_stackZoom.Pop();

                if (list.Count > 0)
                {
                    lock (m_internal.m_objLockGraphicsAccess)
                    {
                        m_internal.m_iPreventYAxisScaling_LevelCounter += 1;
                    }

                    foreach (RangeChangeInfo range in list)
                    {
                        // The old limits are written straight to the axis fields, and the
                        // following call reports the change for all X and Y axes at once.
                        range.Axis.m_MinValue = range.OldMin;
                        range.Axis.m_MaxValue = range.OldMax;
                    }
                    _DontCallMe_ValueMinMaxChanged(this.m_listXAxes, this.m_listYAxes, false, false);
                    // Outside cancellation, the current ranges are pushed to history using copies
                    // of the axis lists, and scale breaks are freed.
                    if (!m_boolIsProcessingCancelZoomRectangle)
                    {
                        AddAxesToZoomHistory(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
                        FreeAxisScaleBreaks();
                    }

                    lock (m_internal.m_objLockGraphicsAccess)
                    {
                        m_internal.m_iPreventYAxisScaling_LevelCounter -= 1;
                    }

                    // The view notifies itself only during a rectangle zoom that is not being
                    // cancelled.
                    if (!m_boolIsProcessingCancelZoomRectangle && m_boolIsProcessingRectangleZooming)
                    {
                        OnChildPropertyHasChanged(this, this, 0, "");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the name of the view.
        /// </summary>
        public override String ToString()
        {
            // The name is fetched from the chart's string table by a fixed index.
            return SChart.SPREF_E(12239);
        }
    }
}
