/*
 * Renders one frame of the XY view, then draws each X axis's graphics through a per-axis helper.
 * csmbl first validates the view's owner and axes, recomputes scale breaks, and tracks whether
 * series count, visibility or order changed. It then resets margins, lays out axis segments and
 * computes the graph rectangle, and returns early through csmbo when that rectangle is empty or
 * there is nothing to draw. Otherwise it draws map layers, grids behind and in front of series,
 * series via csmbm, zoom rectangles, a second csmbm pass and the data cursor. csmbm sets the
 * renderer's clip rectangle for one X axis and hands the drawing to csmbq on the first pass or
 * csmbn on the second. It splits a sweeping axis into two rounds when the scroll position is
 * inside the sweep gap.
 */
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.View2D;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        void csmbl()
        {
            // The renderer's XY drawing setup and cslte run before the null check on m_viewXY, so
            // they happen even when there is no XY view to draw.
            m_rd.InitializeXYDraw();

            cslte();

            if (m_viewXY == null)
                return;

            //If owner has been changed...
            if (m_viewXY.OwnerChart != this)
                m_viewXY.SetViewXYOwner(this);

            //If all neccessery objects exist...
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1
                || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
                return;

            // Despite its name, this flag is set by a visible logarithmic axis of either kind,
            // because the X-axis loop below also sets it.
            bool logarithmicYAxisExists = false;
            //Update to every x axis

            if (m_viewXY.m_listXAxes != null)
            {
                // Each X axis is re-parented to the view, and its scale breaks are rebuilt from
                // scratch each frame over the whole double range.
                foreach (AxisX xAxisCurrent in m_viewXY.m_listXAxes)
                {
                    if (xAxisCurrent != null) xAxisCurrent.SetViewXYOwner(m_viewXY);

                    if (xAxisCurrent.m_bVisible)
                    {
                        logarithmicYAxisExists |= xAxisCurrent.m_scaleType == ScaleType.Logarithmic;
                    }

                    //Remove previous scale breaks
                    if (xAxisCurrent.m_listScaleBreaks != null)
                        ExtensionsClass.RemoveAll(xAxisCurrent.m_listScaleBreaks);

                    // Only the returned list of breaks is kept; the two out values are discarded.
                    double dMinimumNull, dMaximumNull;
                    xAxisCurrent.m_listScaleBreaks = xAxisCurrent.GetScaleBreaks(double.MinValue, double.MaxValue, out dMinimumNull, out dMaximumNull, true);

                }
            }

            //Update to every y axis
            {
                if (m_viewXY.m_listYAxes != null)
                {
                    // Y axes are re-parented and checked for a visible logarithmic scale, but
                    // their scale breaks are not rebuilt here.
                    foreach (AxisY yAxisCurrent in m_viewXY.m_listYAxes)
                    {
                        if (yAxisCurrent != null) yAxisCurrent.SetViewXYOwner(m_viewXY);

                        if (yAxisCurrent.m_bVisible)
                        {
                            logarithmicYAxisExists |= yAxisCurrent.m_scaleType == ScaleType.Logarithmic;
                        }
                    }
                }

                // A fixed aspect ratio is switched off when any visible axis is logarithmic. The
                // option is written both to the field and to the dependency property, so later
                // code and bindings both see Off.
                if (logarithmicYAxisExists && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_aspectRatio != null
                    && m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
                {
                    m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;
                    m_viewXY.m_zoomPanOptions.m_aspectRatio.SetCurrentValue(AspectRatioOptions.AspectRatioProperty, ViewAspectRatio.Off);
                }

                // These margin values are passed on to csmbp together with the margins saved
                // below.
                int iModifiedMarginLeft = rdxru;
                int iModifiedMarginRight = rdxsa;

                int iCountVisibleSeries = 0;
                // The series list taken here is compared with the list from the previous frame and
                // then stored for the next one.
                IList<SeriesBaseXY> tseries_array = m_viewXY.GetAll2DSeries();
                int iCountSeries = tseries_array.Count;

                foreach (SeriesBaseXY rs in tseries_array)
                {
                    if (rs.m_bVisible)
                        iCountVisibleSeries++;
                    if (rs is PointLineSeriesBase)
                    {
                        var series = rs as PointLineSeriesBase;
                        // The event marker count is cached per line series, with 0 when the list
                        // is null.
                        series.m_iSeriesMarkerCount = series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0;
                    }
                }

                // For example, going from 3 series to 4, or hiding one of 3, sets the flag. The
                // new counts are stored so the next frame compares against this one.
                bool m_bSeriesAmountOrOrderChanged = m_viewXY.m_iPreviousTimerRoundSeriesCount != iCountSeries || m_viewXY.m_iCountVisibleSeries != iCountVisibleSeries;
                m_viewXY.m_iPreviousTimerRoundSeriesCount = iCountSeries;
                m_viewXY.m_iCountVisibleSeries = iCountVisibleSeries;

                // Order is compared position by position only when the stored list has the same
                // length; a length change is already caught by the count check above.
                if (m_viewXY.m_listSerialisationOrderedAll2DSeries != null && m_viewXY.m_listSerialisationOrderedAll2DSeries.Count == tseries_array.Count)
                {
                    for (int i3 = 0; i3 < m_viewXY.m_listSerialisationOrderedAll2DSeries.Count; i3++)
                    {
                        if (m_viewXY.m_listSerialisationOrderedAll2DSeries[i3] != tseries_array[i3])
                        {
                            m_bSeriesAmountOrOrderChanged = true;
                            break;
                        }
                    }
                }

                m_viewXY.m_listSerialisationOrderedAll2DSeries = tseries_array;

                // Force certain customization properties to be updated
                if (m_viewXY.m_custDirt.HasFlag(CustomisationDirties.Unknown) || m_bSeriesAmountOrOrderChanged)
                    m_viewXY.UpdateAxisOptionsExceptTheDefaults();

                // Annotation, cursor and marker counts are recorded with 0 for null lists, for
                // comparison on a later frame.
                m_viewXY.m_iPreviousTimerRoundAnnotationCount = m_viewXY.m_listAnnotations != null ? m_viewXY.m_listAnnotations.Count : 0;
                m_viewXY.m_iPreviousTimerRoundCursorCount = m_viewXY.m_listCursors != null ? m_viewXY.m_listCursors.Count : 0;
                m_viewXY.m_iPreviousTimerRoundChartMarkerCount = m_viewXY.m_listChartEventMarkers != null ? m_viewXY.m_listChartEventMarkers.Count : 0;

                // The margins computed on the previous frame are kept for csmbp before being
                // overwritten below.
                int m_iRecalculateMarginLeft = m_viewXY.m_iMarginLeft;
                int m_iRecalculateMarginRight = m_viewXY.m_iMarginRight;
                int m_iRecalculateMarginTop = m_viewXY.m_iMarginTop;
                int m_iRecalculateMarginBottom = m_viewXY.m_iMarginBottom;

                // The working margins restart from the configured Margins each frame. The cast
                // truncates, so a margin of 10.7 becomes 10.
                m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
                m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
                m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
                m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;

                // These four values are copied from the current sizes here and again before series
                // drawing.
                rdxkd = rdxkb;
                rdxke = rdxkc;

                rdxkf = rdxri;
                rdxkg = rdxrk;

                // A negative predefined height means the title has not been measured yet. It is
                // measured once and then cached, and only when the title is visible and does not
                // include its own height.
                if (m_title != null && m_title.m_bVisible && !m_title.m_bIncludeHeight && m_title.m_fPredefinedHeight < 0)
                    m_title.m_fPredefinedHeight = AxisBase.MeasureText(m_title.m_strTitleText
                        , m_title.m_titleStyle, m_title.m_dAngle, rdxnq).Height;

                // Both segment calculations receive rdxkc less rdxri and rdxrk.
                // SetSizeForManualSegments is called again after csmbp, once margins are final.
                m_viewXY.SetAxisSegmentHeightTotalSum(rdxkc - rdxri - rdxrk, rdxnq);
                m_viewXY.SetSizeForManualSegments(rdxkc - rdxri - rdxrk, rdxnq);

                rdxpf.tatwd(m_viewXY, rdxnq, rdxkc, rdxkb, 5, rdxmv);

                // Segment info is fetched again after every step that can change the segment
                // layout. csmbm reads it to clip each axis to its segment.
                m_viewXY.m_graphSegmentInfo = m_viewXY.GetGraphSegmentInfo();

                // A non-negative result is the index of an axis pointing at a segment that does
                // not exist, and rendering stops with a ChartException.
                int tempInvalidSegmentIndexYAxes = m_viewXY.FindInvalidSegmentIndexForAxis();
                if (0 <= tempInvalidSegmentIndexYAxes)
                    throw new ChartException(this, MessageType.InvalidSegmentForYAxis, @"tempInvalidSegmentIndex4=" + tempInvalidSegmentIndexYAxes, false);

                // Layered is the fallback when no axis layout object is set.
                YAxesLayout yLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                {
                    yLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
                }

                m_viewXY.m_graphSegmentInfo = m_viewXY.GetGraphSegmentInfo();

                // csmbp receives the margins saved before the reset, along with the Y layout.
                csmbp(iModifiedMarginLeft, iModifiedMarginRight, m_iRecalculateMarginLeft, m_iRecalculateMarginRight
                    , m_iRecalculateMarginTop, m_iRecalculateMarginBottom, yLayout);

                // Adjust zooming and panning...
                if (m_viewXY.m_listYAxes != null)
                {
                    // Each Y axis's fit-into-view state is cleared. Custom ticks are dropped when
                    // custom ticks are disabled, so stale ticks are not drawn.
                    foreach (AxisY axis in m_viewXY.m_listYAxes)
                    {
                        axis.m_adjustZoomingPan_keepFitsIntoView = false;
                        axis.m_adjustZoomingPan_keepFitsIntoView_fit_font_index = -1;
                        if (!axis.m_bCustomTicksEnabled)
                            axis.m_customTicks = null;
                    }
                }

                m_viewXY.SetSizeForManualSegments(rdxkc - rdxri - rdxrk, rdxnq);

                // Zoom is clamped into its allowed bounds before the renderer gets the final
                // margins and the graph rectangle is computed from them.
                m_viewXY.PutChartZoomBackIntoAllowedBounds();
                m_rd.SetMargins(m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginTop, m_viewXY.m_iMarginRight, m_viewXY.m_iMarginBottom);

                m_viewXY.m_rectCalcLeadDist = m_viewXY.CalculateSegmentGraphRectangle();

                // To avoid Singular opject error
                if (m_viewXY.m_rectCalcLeadDist.Width <= 0 || m_viewXY.m_rectCalcLeadDist.Height <= 0)
                {
                    // A map-related step still runs first when feature slot 8 is enabled, and the
                    // rectangle is recomputed after it.
                    if (_featureNumbers[8] > 0)
                        csmgj();

                    m_viewXY.m_rectCalcLeadDist = m_viewXY.CalculateSegmentGraphRectangle();

                    // The information message is raised only when margins are not auto-adjusted
                    // and rdxkc and rdxkb are both greater than 1. Auto-adjusted margins are left
                    // to correct the layout on their own.
                    if (!m_viewXY.m_axisLayout.m_bAutoAdjustMargins && 1 < rdxkc && 1 < rdxkb)
                        cslvn(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, @"SingularOpject", @"", false, null);

                    csmbo();

                    return;
                }

                m_viewXY.m_graphSegmentInfo = m_viewXY.GetGraphSegmentInfo();

                // Y and X axis counts are stored for comparison on the next frame.
                m_viewXY.m_iPreviousTimerRoundYAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
                m_viewXY.m_iPreviousTimerRoundXAxisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;


                // m_rectGraph first gets the full calculated rectangle, which is what csmdf and
                // csmdg see.
                m_viewXY.m_rectGraph.X = m_viewXY.m_rectCalcLeadDist.X;
                m_viewXY.m_rectGraph.Y = m_viewXY.m_rectCalcLeadDist.Y;
                m_viewXY.m_rectGraph.Width = m_viewXY.m_rectCalcLeadDist.Width;
                m_viewXY.m_rectGraph.Height = m_viewXY.m_rectCalcLeadDist.Height;

                csmdf();

                // The untouched rectangle is kept here and written back into m_rectCalcLeadDist
                // after all drawing. The 1-pixel adjustments below therefore apply only to this
                // frame's drawing.
                RectangleRD cachedGraphRectangle = m_viewXY.m_rectCalcLeadDist;
                csmdg();

                // The drawing area is inset by one pixel on every side. For example, X 50 and
                // width 400 become X 51 and width 398.
                m_viewXY.m_rectGraph.X = m_viewXY.m_rectCalcLeadDist.X + 1;
                m_viewXY.m_rectGraph.Y = m_viewXY.m_rectCalcLeadDist.Y + 1;
                m_viewXY.m_rectGraph.Width = m_viewXY.m_rectCalcLeadDist.Width - 2;
                m_viewXY.m_rectGraph.Height = m_viewXY.m_rectCalcLeadDist.Height - 2;

                // The calculation rectangle moves by one pixel but shrinks by only one. X 50 and
                // width 400 become X 51 and width 399, so it keeps the right edge that m_rectGraph
                // loses.
                m_viewXY.m_rectCalcLeadDist.X = m_viewXY.m_rectCalcLeadDist.X + 1;
                m_viewXY.m_rectCalcLeadDist.Y = m_viewXY.m_rectCalcLeadDist.Y + 1;
                m_viewXY.m_rectCalcLeadDist.Width = m_viewXY.m_rectCalcLeadDist.Width - 1;
                m_viewXY.m_rectCalcLeadDist.Height = m_viewXY.m_rectCalcLeadDist.Height - 1;

                // Adjust zooming and panning...
                bool keepFitsIntoView = false;
                int yCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

                // A change in the Y-axis count triggers refitting only in Stacked or Segmented
                // layout. In Layered layout the stored counter is left unchanged, so the
                // difference stays pending.
                if (m_viewXY.yAxisCounter != yCount)
                {
                    if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                    {
                        m_viewXY.yAxisCounter = yCount;
                        keepFitsIntoView = true;
                    }
                }

                int xCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;

                // Any change in the X-axis count triggers refitting, whatever the layout.
                if (m_viewXY.xAxisCounter != xCount)
                {
                    m_viewXY.xAxisCounter = xCount;
                    keepFitsIntoView = true;
                }

                if (m_viewXY.CheckAxisSegmentHeigths())
                    keepFitsIntoView = true;

                if (keepFitsIntoView)
                {
                    // Axes are refitted into view once, even when several of the conditions above
                    // hold.
                    this.cslvi(false);
                }

                // When csmce reports true, the frame ends here through csmbo, and no grids or
                // series are drawn.
                if (csmce())
                {
                    csmbo();
                    return;
                }

                bool gridsExist = false;
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_viewXY.m_listXAxes)
                    {
                        // Every X axis gets its draw ranges before the check below decides whether
                        // any axis has graphics to draw.
                        axisX.SetDrawRanges(rdxkc, rdxkb, rdxri, rdxrj, rdxrk, rdxrl);

                        if (axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBacked != null && 0 < axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBacked.Count)
                            gridsExist = true;
                    }
                }

                // When no X axis has entries in its intensityMeasurementsCompletelyBacked list,
                // drawing stops here, but the frame is still finished by csmbo.
                if (gridsExist == false)
                {
                    csmbo();
                    return;
                }

                #region Map layers

                bool drawWatermark = true;

                // Map layers are handled only when a map exists and feature slot 9 is enabled.
                if (m_viewXY.m_map != null && _featureNumbers[9] > 0)
                {
                    if (m_viewXY.m_map.m_mapType != MapType.Off)
                    {
                        // The csmce result is OR'd in, so an already pending map refresh request
                        // is never cleared here.
                        m_viewXY.m_map.m_requestRefreshRectangleData |= csmce();
                        m_viewXY.m_map.srdht();
                        csmcm();
                        csmcn();
                    }

                    m_viewXY.m_map.srdhr(rdxkc, rdxkb);

                    csmcf(false);

                    // A negative layer index means the intensity step goes through csmcv.
                    // Otherwise csmcw(true) draws other series before the image layer, and the
                    // watermark is suppressed for the rest of the frame.
                    if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                    {
                        csmcv();
                    }
                    // If there is an image layer above this then render other series before that image layer.
                    else
                    {
                        drawWatermark = false;
                        csmcw(true);
                    }
                    csmcf(true);
                    csmcg();
                }
                #endregion

                // Label placement runs before clipping to the inset graph rectangle, and all grid
                // and series drawing below is clipped to it.
                m_viewXY.m_autoLabelLocator.do_lx();
                m_rd.SetClipRect(m_viewXY.m_rectGraph);

                #region Behind grids

                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_viewXY.m_listXAxes)
                    {
                        // Static grids of triggering axes are drawn here only when their Behind
                        // option is set; the rest are drawn after the series. The minor grid is
                        // drawn first, so the major grid lies on top.
                        if (axisX.m_enumScrollMode == XAxisScrollMode.Triggering
                            && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                        {
                            if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible
                                && axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                            {
                                csmdy(axisX);
                            }

                            if (axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                            {
                                csmdz(axisX);
                            }
                        }

                        // csmdd runs for every X axis once the map step has turned the watermark
                        // off.
                        if (!drawWatermark && _featureNumbers[9] > 0)
                        {
                            csmdd(axisX);
                        }
                    }
                }
                #endregion
                // The flag starts true and becomes false only when some X axis is Sweeping. Axes
                // whose scroll mode is None leave it true, as does an empty axis list.
                bool allAreTriggering = true;
                for (int axisIndex = 0, axisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0; axisIndex < axisCount; axisIndex++)
                {
                    if (m_viewXY.m_listXAxes[axisIndex].m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        allAreTriggering = false;
                    }
                }

                //Grid lines... 'Behind series'
                if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
                {
                    // When grids go behind series, csmbw runs only if no axis is Sweeping.
                    // csmdr(false, true) runs in either case.
                    if (allAreTriggering)
                        csmbw(xCount);

                    csmdr(false, true);
                }

                #region Rendering series

                // Line series in Blink mode drop their cached draw data while highlighted, so that
                // they are drawn again in the new state.
                IList<PointLineSeriesBase> logicalListLineSeries = m_viewXY.GetAllLineSeries();
                IList<HighLowSeriesBase> logicalListHighLowSeries = m_viewXY.GetAllHighLowSeries();
                foreach (PointLineSeriesBase logSer in logicalListLineSeries)
                {
                    if (logSer.m_mouseHighlight == Highlight.Blink)
                    {
                        if (logSer.m_highlightStatus != Highlight.Off || logSer.IsHighlighted())
                            logSer.FreeDrawData(false);
                    }
                }
                // Because && binds tighter than ||, any high-low series that reports
                // IsHighlighted() has its draw data freed, whatever its highlight mode.
                foreach (HighLowSeriesBase logSer in logicalListHighLowSeries)
                {
                    if (logSer.m_mouseHighlight == Highlight.Blink
                        && logSer.m_highlightStatus != Highlight.Off || logSer.IsHighlighted())
                    {
                        logSer.FreeDrawData(false);
                    }
                }

                // The marker list is emptied so that this frame's series drawing refills it.
                m_viewXY.m_tbMarkersVisibleAndYfits.Clear();


                if (m_viewXY.m_listBands != null)
                {
                    // Bands are told to recompute their rectangles, and their location caches are
                    // emptied, because the graph area may have moved.
                    foreach (Band logSer in m_viewXY.m_listBands)
                    {
                        logSer.m_bRequestRefreshRectangleData = true;
                        if (logSer.m_rectangleRDUpperLocationCache != null)
                            logSer.m_rectangleRDUpperLocationCache.Clear();
                        if (logSer.m_rectangleRDLowerLocationCache != null)
                            logSer.m_rectangleRDLowerLocationCache.Clear();
                    }
                }
                if (m_viewXY.m_listConstantLineSeries != null)
                {
                    foreach (ConstantLine logSer in m_viewXY.m_listConstantLineSeries)
                    {
                        logSer.m_bRequestRefreshRectangleData = true;
                    }
                }
                if (m_viewXY.m_listCursors != null)
                {
                    // Cursor bounds are reset to an off-screen empty rectangle at (-1, -1) until
                    // the cursor is drawn again this frame.
                    foreach (LineSeriesCursor logSer in m_viewXY.m_listCursors)
                    {
                        logSer.m_rectangleDrawnCursorBounds = new RectangleRD(-1, -1, 0, 0);
                    }
                }

                cslxn();

                // The white rectangle in rdxqx is built only once, on the first frame where it is
                // null, and then reused.
                if (rdxqx == null)
                    m_rd.MakeRectangle(m_viewXY.m_rectGraph, 0d, ColorRD.White, ColorRD.White, ref rdxqx);

                // Although named as if all axes must qualify, this flag becomes true as soon as
                // any X axis has a scroll mode other than None. It later selects the behavior of
                // csmdn.
                bool areAllXaxesForStyle = false;
                rdxkd = rdxkb;
                rdxke = rdxkc;
                rdxkf = rdxri;
                rdxkg = rdxrk;

                // The loop uses xCount captured earlier, so the axis list must not change during
                // drawing.
                for (int axisIndex = 0; axisIndex < xCount; axisIndex++)
                {
                    AxisX axisX = m_viewXY.m_listXAxes[axisIndex];
                    bool axisXIsIntensityGrid = axisX.m_enumScrollMode == XAxisScrollMode.Sweeping;
                    areAllXaxesForStyle |= axisX.m_enumScrollMode != XAxisScrollMode.None;
                    // This is the first pass for the axis, so csmbm calls csmbq rather than csmbn.
                    csmbm(drawWatermark, allAreTriggering, axisIndex, axisX, axisXIsIntensityGrid);

                    // Draw triggering grids
                    if (axisX.m_triggering != null
                        && axisX.m_triggering.m_staticXGridMajorOptions != null
                        && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                    {
                        if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible
                            && !axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                        {
                            csmdy(axisX);
                        }

                        if (!axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                        {
                            csmdz(axisX);
                        }
                    }
                }

                //Grid lines...   'Front series'              
                if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
                {
                    csmbw(xCount);
                    csmdr(false, true);
                }
                // csmea and csmdr(true, false) run whatever the grid order is.
                csmea();
                csmdr(true, false);

                // Clipping is cleared before csmbo and before anything drawn outside the graph
                // area.
                m_rd.SetClipRect(RenderingDefinitions.RectangleRD.Empty);

                csmbo();

                //Every X axis
                if (m_viewXY.m_listXAxes != null)
                {

                    foreach (AxisX axisX in m_viewXY.m_listXAxes)
                    {
                        // The retained static-range change flag is cleared once all axes have been
                        // drawn, so it lasts for exactly one rendered frame.
                        axisX.m_bStaticRangeChangedRetain = false;
                    }
                }

                // The current clip rectangle is read and set back unchanged.
                var r_clipRect2 = m_rd.GetClipRect();
                m_rd.SetClipRect(r_clipRect2);

                if (_featureNumbers[8] > 0)
                {
                    csmdk();
                    csmdn(areAllXaxesForStyle);
                }
                // Zoom rectangle (RectangleDraw)
                if (m_viewXY.m_drawMode == DrawModeXY.ZoomRectangle)
                {
                    // For a zoom rectangle, the fill is drawn only when its style is not None, but
                    // the outline draw data is drawn whenever the rectangle is not empty.
                    if (m_viewXY.m_rectDrawnZoomRectangle != RectangleRD.Empty)
                    {
                        if (m_viewXY.m_zoomPanOptions.m_zoomRectFill.m_enumStyle != FillStyleRD.None)
                            csmdh(m_viewXY.m_rectDrawnZoomRectangle, m_viewXY.m_zoomPanOptions.m_zoomRectFill, true, m_viewXY.m_rectCalcLeadDist);

                        m_rd.DrawWithDrawData(m_viewXY.m_drawDataRectangle);
                    }

                    // The zoom-out rectangle is drawn only when right-to-left zooming is enabled.
                    // Both the normal and the inverse rectangle draw data are used.
                    if (m_viewXY.m_rectDrawnZoomOutRectangle != RectangleRD.Empty)
                    {
                        if (m_viewXY.m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomAction.Off)
                        {
                            if (m_viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_enumStyle != FillStyleRD.None)
                                csmdh(m_viewXY.m_rectDrawnZoomOutRectangle, m_viewXY.m_zoomPanOptions.m_zoomOutRectFill, true, m_viewXY.m_rectCalcLeadDist);

                            m_rd.DrawWithDrawData(m_viewXY.m_drawDataRectangle);
                            m_rd.DrawWithDrawData(m_viewXY.m_drawDataRectangleInv);
                        }
                    }
                }

                //End, Zoom rectangle (RectangleDraw)

                m_viewXY.m_rectCalcLeadDist = cachedGraphRectangle;

                // The map refresh request and rdxqo are cleared only after a frame drawn on a
                // valid device, with the map, its axes and its color bar axis all present.
                // Otherwise the request stays set for the next frame.
                if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null && m_viewXY.m_listYAxes != null && m_viewXY.m_listXAxes != null && m_viewXY.m_map != null && m_viewXY.m_map.m_axisX != null && m_viewXY.m_map.m_axisY != null && m_viewXY.m_map.m_axisForDrawingColorBarUsingTheZeroBasedIndex != null)
                {
                    rdxqo = false;


                    m_viewXY.m_map.m_requestRefreshRectangleData = false;
                }



                // This is the second pass over the X axes. With secondPass true, csmbm calls csmbn
                // instead of csmbq for every region.
                for (int axisIndex = 0, axisCount = m_viewXY.m_listXAxes.Count; axisIndex < axisCount; axisIndex++)
                {
                    var axis = m_viewXY.m_listXAxes[axisIndex] as AxisX;
                    csmbm(drawWatermark, allAreTriggering, axisIndex, axis, axis.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
                }

                #region Map Stuff
                if (_featureNumbers[8] > 0)
                {
                    csmgj();
                }

                #endregion
                #region DataCursor rendering

                // The data cursor is drawn last, only when it is visible and rdxpv is set. The
                // offset in rdxmb is passed as a float point.
                if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null
                    && m_viewXY.m_dataCursor != null && m_viewXY.m_dataCursor.m_bVisible && rdxpv)
                {
                    PointFloat deltaMove = new PointFloat((float)rdxmb.X, (float)rdxmb.Y);
                    m_viewXY.m_dataCursor.SetViewXYOwner(m_viewXY);
                    this.cslxr(m_viewXY.m_dataCursor, deltaMove, true);
                }

                #endregion
                // The resizing flag is cleared once a full frame has been drawn.
                m_viewXY.m_bResizing = false;

                m_viewXY.hvgec();
                #endregion
            }
        }

        /// <summary>
        /// drawWatermark and allAreTriggering are only passed through to csmbq, and on the second
        /// pass they are not used at all. Each path ends by resetting clipping to Empty.
        /// </summary>
        void csmbm(bool drawWatermark, bool allAreTriggering, int axisIndex, AxisX axisX, bool isSweeping, bool secondPass = false)
        {


            int drawRounds;
            // The gap is a percentage of the axis range. With min 0, max 10 and a 5 % gap, the gap
            // is 0.5. A scroll position of 9.8 is above 9.5 and needs two rounds; 9.0 needs one.
            if (isSweeping)
            {
                double dGrDrawMinMax = axisX.m_dMaximum - axisX.m_dMinimum;
                double gapPercents = axisX.m_dSweepingGapPercents * dGrDrawMinMax / 100.0;
                if (axisX.m_dScrollPos > axisX.m_dMaximum - gapPercents)
                {
                    drawRounds = 2;



                }
                else
                {
                    drawRounds = 1;
                }

                if (drawRounds == 1)
                {
                    // In one round, the axis draws over the whole inset graph area, widened by one
                    // pixel on each side when shesk() reports true. For example, X 51 and width
                    // 398 become X 50 and width 400.
                    axisX.m_rectRangeDrawBounds = m_viewXY.m_rectGraph;

                    if (m_viewXY.m_tbMarginBorder.shesk())
                    {
                        axisX.m_rectRangeDrawBounds.X -= 1;
                        axisX.m_rectRangeDrawBounds.Y -= 1;


                        axisX.m_rectRangeDrawBounds.Width += 2;
                        axisX.m_rectRangeDrawBounds.Height += 2;


                    }

                    // When the axis has a valid segment index, the clip keeps the axis's
                    // horizontal bounds but is limited vertically to that segment's top and
                    // bottom. Otherwise the whole bounds rectangle is used.
                    int graphSegmentIndex10 = axisX.m_iGridSegmentIndex;
                    if (graphSegmentIndex10 >= 0
                        && graphSegmentIndex10 < m_viewXY.m_graphSegmentInfo.SegmentCount)
                    {
                        RectangleRD invalidateRect = new RectangleRD(axisX.m_rectRangeDrawBounds.Left
                            , m_viewXY.m_graphSegmentInfo.SegmentTops[graphSegmentIndex10], axisX.m_rectRangeDrawBounds.Width
                            , m_viewXY.m_graphSegmentInfo.SegmentBottoms[graphSegmentIndex10] - m_viewXY.m_graphSegmentInfo.SegmentTops[graphSegmentIndex10]);
                        m_rd.SetClipRect(invalidateRect);


                    }
                    else
                    {
                        m_rd.SetClipRect(axisX.m_rectRangeDrawBounds);
                    }

                    // The arguments 0 and 1 are passed as the first region of one. The first pass
                    // draws through csmbq, the second through csmbn.
                    if (secondPass)
                    {
                        csmbn(axisX, 0, 1, axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBacked, false, false);
                    }
                    else
                    {
                        csmbq(0, 1, drawWatermark, allAreTriggering, axisIndex, axisX, axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBacked);
                    }

                }
                else
                {
                    // The first region starts at the data value scroll position minus range plus
                    // gap. With position 9.8, range 10 and gap 0.5, this is 0.3, which is
                    // converted to a pixel X below.
                    double tSecondMinMax
                        = axisX.m_dScrollPos - dGrDrawMinMax + gapPercents;


                    axisX.m_rectRangeDrawBounds.X = (int)MathRoutines.RoundToInt(axisX.m_dAxisX_MajorDivCoordCalculationCache(tSecondMinMax, false, null));


                    axisX.m_rectRangeDrawBounds.Y = m_viewXY.m_rectGraph.Y;
                    axisX.m_rectRangeDrawBounds.Height = m_viewXY.m_rectGraph.Height;
                    // The first region runs from that pixel to one pixel before rdxkc less the
                    // right margin.
                    axisX.m_rectRangeDrawBounds.Width = (rdxkc - m_viewXY.m_iMarginRight - axisX.m_rectRangeDrawBounds.X) - 1;


                    //Change min-len region due to reverse

                    if (axisX.m_bReversed)
                    {
                        float tLeft1 = m_viewXY.m_rectGraph.X;
                        axisX.m_rectRangeDrawBounds.X = tLeft1;
                        axisX.m_rectRangeDrawBounds.Width = MathRoutines.RoundToInt(axisX.m_dAxisX_MajorDivCoordCalculationCache(tSecondMinMax, false, null))
                            - tLeft1 - 1;
                    }


                    axisX.m_rectRangeDrawBounds.Y = m_viewXY.m_rectGraph.Y;
                    axisX.m_rectRangeDrawBounds.Height = m_viewXY.m_rectGraph.Height;

                    // With shesk() true, the first region grows one pixel up and down and one
                    // pixel to the right.
                    if (m_viewXY.m_tbMarginBorder.shesk())
                    {
                        axisX.m_rectRangeDrawBounds.Y -= 1;

                        axisX.m_rectRangeDrawBounds.Height += 2;
                        axisX.m_rectRangeDrawBounds.Width += 1;
                    }

                    RectangleRD gRect = m_viewXY.m_rectGraph;

                    // The gap is converted to pixels from rdxkc less both margins. For example,
                    // 600 - 50 - 50 = 500 at 5 % gives 25.
                    int intGap = MathRoutines.RoundToInt((rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100.0);
                    if (axisX.m_bReversed)
                    {
                        // On a reversed axis, the second region starts at the pixel for scroll
                        // position minus range. If the gap would reach past the graph's left edge,
                        // the width becomes graph width minus the gap; otherwise the region runs
                        // to the graph's right edge.
                        int toKeepValue = MathRoutines.RoundToInt(axisX.m_dAxisX_MajorDivCoordCalculationCache(axisX.m_dScrollPos - dGrDrawMinMax, false, null));
                        axisX.m_rectangleDrawBoundsVirtual.X = (int)toKeepValue;

                        if (toKeepValue - intGap < gRect.Left)
                        {
                            // Keep in the latest portion always!
                            axisX.m_rectangleDrawBoundsVirtual.Width = (gRect.Right - gRect.Left) - intGap;
                        }
                        else
                        {
                            axisX.m_rectangleDrawBoundsVirtual.Width = gRect.Right - (int)toKeepValue;
                        }
                    }

                    else
                    {
                        // The second region starts at the graph's left edge and ends at the pixel
                        // for scroll position minus range. With right limit 550, toKeepValue 540
                        // and gap 25, 565 exceeds 550, so X moves right by 15 (50 to 65) and the
                        // width becomes 540 - 65 = 475.
                        int toKeepValue = MathRoutines.RoundToInt(axisX.m_dAxisX_MajorDivCoordCalculationCache(axisX.m_dScrollPos - dGrDrawMinMax, false, null));
                        axisX.m_rectangleDrawBoundsVirtual.X = gRect.X;

                        // Keep in the latest portion always!
                        if (toKeepValue + intGap > rdxkc - m_viewXY.m_iMarginRight)
                        {
                            axisX.m_rectangleDrawBoundsVirtual.X += toKeepValue + intGap - (rdxkc - m_viewXY.m_iMarginRight);
                        }
                        axisX.m_rectangleDrawBoundsVirtual.Width = toKeepValue - axisX.m_rectangleDrawBoundsVirtual.X;
                    }

                    axisX.m_rectangleDrawBoundsVirtual.Y = gRect.Y;
                    axisX.m_rectangleDrawBoundsVirtual.Height = gRect.Height;

                    // The second region also grows by one pixel on the left, top and bottom when
                    // shesk() is true.
                    if (m_viewXY.m_tbMarginBorder.shesk())
                    {
                        axisX.m_rectangleDrawBoundsVirtual.X -= 1;
                        axisX.m_rectangleDrawBoundsVirtual.Y -= 1;

                        axisX.m_rectangleDrawBoundsVirtual.Height += 2;
                        axisX.m_rectangleDrawBoundsVirtual.Width += 1;
                    }

                    // Round 1 is clipped like the single-round case, using the first region's
                    // horizontal bounds.
                    int graphSegmentIndex10 = axisX.m_iGridSegmentIndex;
                    if (graphSegmentIndex10 >= 0
                        && graphSegmentIndex10 < m_viewXY.m_graphSegmentInfo.SegmentCount)
                    {
                        RectangleRD invalidateRect = new RectangleRD(axisX.m_rectRangeDrawBounds.Left
                            , m_viewXY.m_graphSegmentInfo.SegmentTops[graphSegmentIndex10], axisX.m_rectRangeDrawBounds.Width
                            , m_viewXY.m_graphSegmentInfo.SegmentBottoms[graphSegmentIndex10] - m_viewXY.m_graphSegmentInfo.SegmentTops[graphSegmentIndex10]);
                        m_rd.SetClipRect(invalidateRect);
                    }
                    else
                    {
                        m_rd.SetClipRect(axisX.m_rectRangeDrawBounds);
                    }
                    #region Round 1
                    axisX.xmjol = 0;
                    {
                        // Round 1 uses csmbq only on the first pass with a positive width.
                        // Otherwise it goes through csmbn, whose last argument is true only on the
                        // first pass.
                        if (secondPass == false
                            && axisX.m_rectRangeDrawBounds.Width > 0)
                        {
                            csmbq(0, 2, drawWatermark, allAreTriggering, axisIndex, axisX, axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBacked);
                        }
                        else
                        {
                            csmbn(axisX, 0, 2, axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBacked, false, !secondPass);
                        }
                    }
                    #endregion

                    #region Round 2
                    // After round 1, the first region's bounds are stretched to span Y 0 to rdxkb,
                    // and clipping is cleared before round 2 sets its own.
                    axisX.m_rectRangeDrawBounds.Y = 0;
                    axisX.m_rectRangeDrawBounds.Height = rdxkb;
                    m_rd.SetClipRect(RenderingDefinitions.RectangleRD.Empty);

                    // Round 2 is clipped to the second region. With no valid segment and a width
                    // of zero or less, the clip stays Empty.
                    int local2GraphSegmentIndex = axisX.m_iGridSegmentIndex;
                    if (local2GraphSegmentIndex >= 0
                        && local2GraphSegmentIndex < m_viewXY.m_graphSegmentInfo.SegmentCount)
                    {
                        RectangleRD invalidateRect = new RectangleRD(axisX.m_rectangleDrawBoundsVirtual.Left
                            , m_viewXY.m_graphSegmentInfo.SegmentTops[local2GraphSegmentIndex]
                            , axisX.m_rectangleDrawBoundsVirtual.Width
                            , m_viewXY.m_graphSegmentInfo.SegmentBottoms[local2GraphSegmentIndex]
                                - m_viewXY.m_graphSegmentInfo.SegmentTops[local2GraphSegmentIndex]);

                        m_rd.SetClipRect(invalidateRect);
                    }
                    else if (0 < axisX.m_rectangleDrawBoundsVirtual.Width)
                        m_rd.SetClipRect(axisX.m_rectangleDrawBoundsVirtual);

                    // Round 2 draws region 1 of 2 from the reversed list ...BackedRev. It uses
                    // csmbn on the second pass or when the region has no width, and csmbq
                    // otherwise.
                    if (secondPass
                        || axisX.m_rectangleDrawBoundsVirtual.Width <= 0)
                    {
                        csmbn(axisX, 1, 2, axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBackedRev, false, !secondPass);
                    }
                    else if (axisX.m_rectangleDrawBoundsVirtual.Width > 0)
                    {
                        csmbq(1, 2, drawWatermark, allAreTriggering, axisIndex, axisX, axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBackedRev);
                    }
                    // The second region's height is stretched to rdxkb after drawing, matching
                    // what round 1 did to the first region.
                    axisX.m_rectangleDrawBoundsVirtual.Height = rdxkb;
                    #endregion
                    m_rd.SetClipRect(RenderingDefinitions.RectangleRD.Empty);
                }
            }
            else
            {
                // A non-sweeping axis draws in a single region whose bounds come from csmbx,
                // clipped to its segment when the segment index is valid.
                axisX.m_rectRangeDrawBounds = csmbx(axisX);

                int graphSegmentIndex10 = axisX.m_iGridSegmentIndex;
                if (graphSegmentIndex10 >= 0
                    && graphSegmentIndex10 < m_viewXY.m_graphSegmentInfo.SegmentCount)
                {
                    RectangleRD invalidateRect = new RectangleRD(axisX.m_rectRangeDrawBounds.Left
                        , m_viewXY.m_graphSegmentInfo.SegmentTops[graphSegmentIndex10]
                        , axisX.m_rectRangeDrawBounds.Width
                        , m_viewXY.m_graphSegmentInfo.SegmentBottoms[graphSegmentIndex10]
                            - m_viewXY.m_graphSegmentInfo.SegmentTops[graphSegmentIndex10]);
                    m_rd.SetClipRect(invalidateRect);
                }
                else
                {
                    m_rd.SetClipRect(axisX.m_rectRangeDrawBounds);
                }

                // Nothing is drawn for this axis when its list is null or empty.
                if (axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBacked != null

                    && 0 < axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBacked.Count)
                {

                    // rdxri, rdxrk and the left and right margins are saved before drawing and
                    // restored afterwards. Any change the drawing call makes to them is undone, so
                    // later axes and later steps see the values from the layout.
                    int oldGraphicsWidth = rdxri;
                    int oldGraphicsHeight = rdxrk;
                    int oldAutoMarginLeft = m_viewXY.m_iMarginLeft;
                    int old = m_viewXY.m_iMarginRight;

                    if (secondPass)
                    {
                        csmbn(axisX, 0, 1, axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBacked, false, false);
                    }
                    else
                    {
                        csmbq(0, 1, drawWatermark, allAreTriggering, axisIndex, axisX, axisX.m_listGraphicsLists.intensityMeasurementsCompletelyBacked);
                    }

                    rdxri = oldGraphicsWidth;
                    rdxrk = oldGraphicsHeight;
                    m_viewXY.m_iMarginLeft = oldAutoMarginLeft;
                    m_viewXY.m_iMarginRight = old;
                }

            }
            // Every path leaves clipping cleared, so the caller's next drawing step starts
            // unclipped.
            m_rd.SetClipRect(RenderingDefinitions.RectangleRD.Empty);

        }
    }
}
