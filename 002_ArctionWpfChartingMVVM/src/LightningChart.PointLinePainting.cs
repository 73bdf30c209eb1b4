/*
 * Builds and updates the render-engine draw data for point-line and freeform point-line series,
 * and dispatches stock series painting, within the chart's XY render pass.
 * PaintSeriesXYIteratePoints checks the series' axis assignment. It then decides from per-slot
 * change flags and the new visible X maximum whether geometry must be rebuilt or only moved. It
 * handles error bars, the line and the points in that order, each reading and writing cached
 * per-series state such as the last drawn maximum, previous index and offset. In scrolling mode,
 * stored draw data is shifted and merged rather than regenerated; in sweeping mode, pieces are
 * concatenated and may be uploaded to a vertex buffer. PaintStockSeries resolves the series' X
 * axis, skips series on other axes or with no data, and hands the drawing to the stock item
 * painter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System.Xml.Serialization;
using System.Threading.Tasks;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener
    {
        #region Private methods

        #region Series drawing methods

        #region XY series drawing

        /// <summary>
        /// Refreshes one series' cached draw data for one draw slot. drawIndex 0 writes into the
        /// per-state main lists (xmixb, xmixf); any other value writes into the secondary lists
        /// (xmixc, xmixg), but the rebuild tests only recognise 1. minX and maxX are the new
        /// visible X range, and the caches keep what was drawn for the previous range. The method
        /// ends by storing minX as the visible minimum, which the next call uses as the previous
        /// one. The order of the error-bar, line and point sections matters, because they share
        /// shift and lastValue.
        /// </summary>
        private void PaintSeriesXYIteratePoints(Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase series, int drawIndex, double minX, double maxX, double lengthX, int sweepPageCount, bool forceUpdate)
        {
            // The flag is cleared first because CheckIsPainting receives it by ref and only the
            // check can raise it. If painting is already in progress, the method returns before
            // any cached state or change flag is touched.
            series.m_isPainting = false;
            series.CheckIsPainting(ref series.m_isPainting);
            // skip
            if (series.m_isPainting)
                return;

            // With no render device there is nothing to build. Returning here, before the change
            // flag is consumed below, keeps a pending rebuild request for a later call.
            if (m_rd == null)
                return;

            // Check if assign index property is valid
            if (series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0)
                return;

            // Series can be moved assign Graph to exisint Graph at this point.
            if (!series.IsAssignedGraphValid(m_viewXY))
                series.ResetAssignedGraphToBackup(m_viewXY);

            // If target Graph still did not found then throw error message
            if (!m_viewXY.IsViewContainingXAxisIndex(series))
            {
                // An X axis index that is not part of the view is treated as a configuration
                // error: it throws instead of silently skipping the series.
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(30982), false);
            }

            // The axis object held in xmiaq drives every pixel conversion (fpfkv) and the
            // scroll-mode checks below. Without it the method returns, leaving the change flags
            // set.
            Arction.Wpf.ChartingMVVM.Axes.AxisX axisX = series.xmiaq;
            if (axisX == null || series.m_iAssignXAxisIndex < 0)
                return;

            // Check if assign index property is valid
            if (!m_viewXY.IsViewContainingYAxisIndex(series))
            {
                // Same rule for the Y axis: an index outside the view throws, while a merely
                // missing axis object (checked next) only skips drawing.
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(31224), false);
            }

            // Without a Y axis object there is nothing to draw. The Y axis index is resolved later
            // from xmiar.
            if (series.xmiar == null || series.m_iAssignYAxisIndex < 0)
                return;

            // dataChanged asks for a rebuild of the main slot, and secondaryDataChanged for the
            // secondary slot. scrollShiftPending asks for already stored draw data to be shifted
            // and merged even when nothing is rebuilt.
            bool dataChanged = false;
            bool secondaryDataChanged = false;
            bool scrollShiftPending = false;

            // Only these two concrete types carry error-bar settings. For any other
            // PointLineSeriesBase both references stay null, errorBarsVisible stays false and the
            // error-bar section is skipped.
            Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries pointLineSeries = null;
            Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries freeformSeries = null;

            bool errorBarsVisible = false;

            if (series is Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries)
            {
                pointLineSeries = series as Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries;
                errorBarsVisible = pointLineSeries.m_errorBarSettings.m_bShowXError || pointLineSeries.m_errorBarSettings.m_bShowYError;

            }
            else if (series is Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
            {
                freeformSeries = series as Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries;
                errorBarsVisible = freeformSeries.m_errorBarSettings.m_bShowXError || freeformSeries.m_errorBarSettings.m_bShowYError;
            }

            // A forced update marks only the main slot dirty, and only when axisX.xmjol is not
            // negative. A forced secondary slot is rebuilt only if its own flag was already set.
            if (forceUpdate && drawIndex == 0 && axisX.xmjol >= 0)
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawIndex] = true;

            // The per-slot change flag is consumed here and cleared, so one data change causes one
            // rebuild, not a rebuild on every later frame.
            if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawIndex])
            {
                if (drawIndex == 0)
                    dataChanged = true;
                else
                    secondaryDataChanged = true;

                // when indication flag is up, always set it to false after this line.
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawIndex] = false;
            }

            // A snapshot taken before the empty-list check and the scroll test can raise
            // dataChanged. The scroll test uses it to avoid adding a shift when a rebuild was
            // already requested by the data flag.
            bool dataChangedInitially = dataChanged;

            // inform rendering engine about geometry shader when scrolling
            if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling && axisX.ScrollPosition != 0)
            {
                // The render device is told to switch geometry shader whenever a scrolling axis
                // has a non-zero scroll position, whether or not this series changes.
                m_rd.ChangeGeometryShader();
            }

            // Selects which entry of the per-state draw data lists (xmixb, xmixf) this call reads
            // and replaces. It is read again after the point coordinates are computed.
            int stateIndex = series.GetCurrentStateIndex();

            // if line or point drawdata list is empty  
            if ((series.m_bLineVisible && series.xmixb != null && series.xmixb[stateIndex].qbhsz.Count == 0) ||
                (series.m_bPointsVisible && series.xmixf != null && series.xmixf[stateIndex].qbhsz.Count == 0))
                dataChanged = true;

            #region Run this section when either Line or point values have changed

            // The range moved if the new maximum differs from the one last used for the line
            // (xmiwr), the points (xmiws) or, for PointLineSeries, the error bars (xmiwf).
            // Example: last line maximum 10, new maxX 11, line visible gives true. The error-bar
            // part also needs xmird below xmilq - 1 and axisX.xmjon.
            if ((series.m_bLineVisible && maxX != series.xmiwr) || (series.m_bPointsVisible && maxX != series.xmiws) ||
                (errorBarsVisible && pointLineSeries != null && maxX != pointLineSeries.xmiwf && series.xmird < series.xmilq - 1 && axisX.xmjon))
            {
                // Only scrolling mode turns a moved range into a pending shift. Sweeping and other
                // modes rely on the rebuild flags alone.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    // When xmirk is set, one rebuild plus shift is forced and the flag is cleared,
                    // so this happens once per setting.
                    if (series.xmirk)
                    {
                        #region New point added to the empty series index

                        scrollShiftPending = true;
                        dataChanged = true;
                        series.xmirk = false;

                        #endregion
                    }
                    else if ((series.xmird < series.xmilq - 1 && series.m_bLineVisible) ||
                              (series.xmiwt < series.xmilq - 1 && series.m_bPointsVisible))
                    {
                        // A shift is added here only if no rebuild was requested at entry. When
                        // the data flag already asked for one, the rebuild branch computes its own
                        // shift from the last stored value instead.
                        if (!dataChangedInitially)
                        {
                            scrollShiftPending = true;
                            dataChanged = true;
                        }
                    }
                }
            }

            #endregion

            #region Y axis index

            // IndexOf gives -1 when the series' Y axis is not in the view's list (or the list is
            // null), and the series is then skipped. The check runs before the layered override,
            // so a missing axis is caught even in layered layout.
            int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.xmiar) : -1;

            if (yAxisIndex < 0)
                return;

            // Get y axes layout
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            // Without a layout object the default is Layered, in which every series uses Y slot 0
            // whatever its axis position in the list.
            if (m_viewXY.m_axisLayout != null)
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            // If layered then set index to 0.
            if (yAxesLayout == YAxesLayout.Layered)
                yAxisIndex = 0;

            #endregion

            #region SHIFT OFFSET CALCULATION

            // shift contains value that will be used for shifting the line or point drawdata to left (scrolling mode).
            float shift = 0;
            // lastValue is reused by the error-bar, line and point sections, each of which reloads
            // it from its own cache. double.MinValue marks "no previous value", and every shift
            // below is skipped while it holds that value.
            double lastValue = 0;

            // previous visible minimum is used for calculating the shift. Scrolling mode.
            double previousVisibleMin = series.m_stat.VisibleXMin;

            // Loaded from the series cache xmixl before the line section. It is passed to the
            // segment and point builders and added in before pixel rounding.
            float scrollShiftX;

            // Error bars are handled before the line. Stored error-bar draw data (xmirz, xmisb) is
            // always collapsed into one shifted entry, and is rebuilt only when this slot's data
            // changed.
            if (errorBarsVisible)
            {
                // 0 means data exists, 1 means the main error-bar list is empty and 2 means the
                // secondary one is empty. The value tells PaintSeriesXYDrawDataErrorBars how to
                // build.
                int emptyState = 0;

                // Same casts as at entry. If neither type matches, both stay null and the code
                // below only rebuilds through PaintSeriesXYDrawDataErrorBars.
                pointLineSeries = series as Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries;
                freeformSeries = series as Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries;

                // The single & is a non-short-circuit AND on bools; both sides are evaluated and
                // the result equals &&.
                if ((drawIndex == 0 & dataChanged) || (drawIndex == 1 & secondaryDataChanged))
                {

                    // 1 = no line drawdata
                    // 2 = no point drawdata

                    if (pointLineSeries != null)
                    {
                        // PointLineSeries keeps its last error-bar value in xmiwd. The freeform
                        // branch below uses 0, which always passes the double.MinValue check.
                        lastValue = pointLineSeries.xmiwd;

                        if (drawIndex == 0)
                        {
                            if (pointLineSeries.xmirz.Count == 0)
                                emptyState = 1;
                        }
                        else
                        {
                            if (pointLineSeries.xmisa.Count == 0)
                                emptyState = 2;
                        }
                    }
                    else if (freeformSeries != null)
                    {
                        lastValue = 0;

                        if (drawIndex == 0)
                        {
                            if (freeformSeries.xmirz.Count == 0)
                                emptyState = 1;
                        }
                        else
                        {
                            if (freeformSeries.xmisa.Count == 0)
                                emptyState = 2;
                        }
                    }


                    // Shifting is skipped when axisX.xmjon is false or no previous value exists
                    // (lastValue is double.MinValue).
                    if (axisX.xmjon && lastValue != double.MinValue)
                    {
                        if (pointLineSeries != null)
                        {
                            // The shift is the difference of fpfkv results for the previous
                            // error-bar maximum and the new maxX. Example: if these give 500 and
                            // 520, errorBarShift is -20 and the stored geometry is moved by -20.
                            float errorBarShift = axisX.fpfkv(pointLineSeries.xmiwf, false, null) - axisX.fpfkv(maxX, false, null);

                            // A copy of the list is passed because the original is cleared right
                            // after. The list is then replaced by the single DrawData that
                            // ShiftDataX returns.
                            DrawData shiftedDd1 = m_rd.ShiftDataX(new List<DrawData>(pointLineSeries.xmirz), errorBarShift);
                            pointLineSeries.xmirz.Clear();
                            pointLineSeries.xmirz.Add(shiftedDd1);


                            DrawData shiftedDd2 = m_rd.ShiftDataX(new List<DrawData>(pointLineSeries.xmisb), errorBarShift);
                            pointLineSeries.xmisb.Clear();
                            pointLineSeries.xmisb.Add(shiftedDd2);
                        }
                        else if (freeformSeries != null)
                        {
                            // Freeform error bars are never moved sideways. The zero shift still
                            // collapses each list to one entry before the rebuild adds new pieces.
                            float errorBarShift = 0f;

                            DrawData shiftedDd1 = m_rd.ShiftDataX(new List<DrawData>(freeformSeries.xmirz), errorBarShift);
                            freeformSeries.xmirz.Clear();
                            freeformSeries.xmirz.Add(shiftedDd1);


                            DrawData shiftedDd2 = m_rd.ShiftDataX(new List<DrawData>(freeformSeries.xmisb), errorBarShift);
                            freeformSeries.xmisb.Clear();
                            freeformSeries.xmisb.Add(shiftedDd2);
                        }
                    }

                    // Builds error-bar geometry for the new range on top of the shifted, collapsed
                    // lists.
                    PaintSeriesXYDrawDataErrorBars(series, minX, maxX, drawIndex, lengthX, yAxisIndex, emptyState);
                }
                else
                {
                    // No rebuild for this slot: the stored error bars are only moved. The
                    // reference maximum comes from the line cache when the line is visible,
                    // otherwise from the point cache.
                    float errorBarShift;

                    if (series.m_bLineVisible)
                    {
                        lastValue = series.xmixj;
                        // Example: fpfkv of the last line maximum gives 300, and of the new maxX
                        // gives 310, so errorBarShift is -10.
                        errorBarShift = axisX.fpfkv(series.xmiwr, false, null) - axisX.fpfkv(maxX, false, null);

                    }
                    else
                    {
                        lastValue = series.xmiwq;
                        errorBarShift = axisX.fpfkv(series.xmiws, false, null) - axisX.fpfkv(maxX, false, null);
                    }

                    // Shift drawdatas in case when not repainting new data, but series is shifting view in onscroll. 
                    if (axisX.xmjon && lastValue != double.MinValue)
                    {
                        // Same collapse-and-shift as in the rebuild branch, but freeform series
                        // here use the computed shift instead of zero.
                        if (pointLineSeries != null)
                        {
                            DrawData shiftedDd2 = m_rd.ShiftDataX(new List<DrawData>(pointLineSeries.xmirz), errorBarShift);
                            pointLineSeries.xmirz.Clear();
                            pointLineSeries.xmirz.Add(shiftedDd2);

                            DrawData shiftedDd3 = m_rd.ShiftDataX(new List<DrawData>(pointLineSeries.xmisb), errorBarShift);
                            pointLineSeries.xmisb.Clear();
                            pointLineSeries.xmisb.Add(shiftedDd3);
                        }
                        else if (freeformSeries != null)
                        {
                            DrawData shiftedDd2 = m_rd.ShiftDataX(new List<DrawData>(freeformSeries.xmirz), errorBarShift);
                            freeformSeries.xmirz.Clear();
                            freeformSeries.xmirz.Add(shiftedDd2);

                            DrawData shiftedDd3 = m_rd.ShiftDataX(new List<DrawData>(freeformSeries.xmisb), errorBarShift);
                            freeformSeries.xmisb.Clear();
                            freeformSeries.xmisb.Add(shiftedDd3);

                        }
                    }
                }

                // Stores the maximum used for the error bars, read by the range-moved test and the
                // shift on the next call. Freeform series keep no such value.
                if (pointLineSeries != null)
                    pointLineSeries.xmiwf = maxX;
            }

            #endregion

            #region PROCESS LINE

            // scrollShiftX is added to the builders' output and to the pixel-rounded start offset.
            scrollShiftX = series.xmixl;

            // The line section either rebuilds segments for this slot or only shifts the stored
            // ones. In both cases it then may merge the per-state list into a single draw data.
            if (series.m_bLineVisible)
            {
                #region Disposing of previously used line drawdata

                // Any leftover temporary line draw data from an earlier pass is released so each
                // segment below starts from an empty xmixd.
                DrawData.DisposeAndNull(ref series.xmixd);

                #endregion

                #region Init variables

                // Previous index, offset and last value are saved. If no segment gets drawn, they
                // are restored so the next call still compares against the last geometry actually
                // stored.
                bool shiftOnly = false;
                lastValue = series.xmixj;
                float previousOffset = series.xmirl;

                int previousIndex = series.xmird;
                bool lineChanged = false;

                // Segments are joined to earlier geometry when the previous index is positive or
                // xmird holds the special value -2.
                bool connectToPrevious = (previousIndex > 0 || series.xmird == -2);

                // lineFlag comes from tsvio() and is passed to MakeLineDrawData. Together with
                // xmixx it also forces the shift and merge steps.
                bool lineFlag = series.tsvio();

                // freeformFlag can only be true for FreeformPointLineSeries, whatever tsvim()
                // returns.
                bool freeformFlag = series.tsvim() && series is Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries;

                #endregion

                #region Track all line points if dataupdatereqpointidndex true.

                // Filled by tsvjv with one index array per returned segment. Entry n belongs to
                // segment n and may be missing.
                List<int[]> segmentIndexList = null;

                if ((drawIndex == 0 & dataChanged) || (drawIndex == 1 & secondaryDataChanged))
                {
                    #region Empty check

                    // 0 means data exists, 1 means the main line list for this state is empty and
                    // 2 means the secondary line list is empty.
                    int emptyState = 0;

                    if (drawIndex == 0)
                    {
                        if (series.xmixb[stateIndex].qbhsz.Count == 0)
                            emptyState = 1;
                    }
                    else
                    {
                        if (series.xmixc.Count == 0)
                            emptyState = 2;
                    }

                    #endregion

                    // tsvjv turns the visible range into float point segments and may advance
                    // xmird. That change is what tells a new-data rebuild apart from a repeat of
                    // the same data.
                    List<PointFloat[]> glsegments = series.tsvjv(minX, maxX, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, drawIndex, lengthX, emptyState, (double)scrollShiftX, freeformFlag, out segmentIndexList, true);

                    // Freeform series always count as changed, since the line is not tracked by a
                    // moving index.
                    lineChanged = previousIndex != series.xmird || series is Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries;

                    if (lineChanged || (lineFlag && series.xmixx))
                    {
                        // In scrolling mode the shift is the fpfkv position of the last value
                        // minus the offset stored at the previous draw. Pixel rounding is applied
                        // when the series asks for it.
                        if (axisX.xmjon && lastValue != double.MinValue && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            shift = axisX.fpfkv(lastValue, false, null) - previousOffset;

                            if (series.m_bScrollModeShiftPixelRounding)
                                shift = RoundScrollShift(series, shift);
                        }
                    }

                    // End X of the last segment drawn earlier, used to join the first new segment
                    // to it without a gap.
                    float lastSegmentEndX = series.xmixi;

                    if (glsegments != null && glsegments.Count > 0)
                    {
                        // When fpfks allows it for this slot, two-point segments are built even if
                        // the line index did not move.
                        bool twoPointSegmentsAllowed = axisX.fpfks(drawIndex);

                        bool segmentDrawn = false;

                        for (int segmentNo = 0; segmentNo < glsegments.Count; segmentNo++)
                        {
                            PointFloat[] glsegment = glsegments[segmentNo];

                            // Segments are skipped unless the line changed or this is an allowed
                            // two-point segment. Skipped segments only restore the cached state in
                            // the else-if branch.
                            if (lineChanged || (twoPointSegmentsAllowed && glsegment.Length == 2))
                            {
                                #region Disposing of previously used line drawdata

                                // Leftover temporary draw data is released only when the target
                                // list already holds pieces.
                                if (drawIndex == 0)
                                {
                                    if ((series.xmixb != null && series.xmixb.Count > 0) && series.xmixb[stateIndex].qbhsz.Count > 0)
                                        DrawData.DisposeAndNull(ref series.xmixd);
                                }
                                else
                                {
                                    if (series.xmixc != null && series.xmixc.Count > 0)
                                        DrawData.DisposeAndNull(ref series.xmixd);
                                }

                                #endregion

                                // Segments with fewer than two points cannot form a line and are
                                // skipped. segmentDrawn records whether at least one was built.
                                if (glsegment != null && glsegment.Length > 1)
                                {
                                    segmentDrawn = true;

                                    #region MShiftLinestart - Shift main line start to the end of the previous line if it is less than a pixel away.

                                    // Only the first segment is joined, and only when earlier
                                    // pieces exist in the target list. Example: previous end 100.0
                                    // and start offset -3 give target 97.0; a segment starting at
                                    // 97.4 is 0.4 away, under one pixel, so its first X is set to
                                    // 97.0 and no hairline gap appears.
                                    if (segmentNo == 0)
                                    {
                                        bool busAtIndex = ((drawIndex == 0) && (series.xmixb != null && series.xmixb.Count > 0) && (series.xmixb[stateIndex].qbhsz.Count > 0)) ||
                                            ((drawIndex == 1) && (series.xmixc != null && series.xmixc.Count > 0));

                                        if (busAtIndex)
                                        {
                                            float startOffset = 0;

                                            if (axisX.xmjon && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling && lastValue != double.MinValue)
                                            {
                                                startOffset = axisX.fpfkv(series.xmiwr, false, null) - axisX.fpfkv(maxX, false, null);

                                                if (series.m_bScrollModeShiftPixelRounding)
                                                {
                                                    // Rounding is half away from zero and includes
                                                    // scrollShiftX. Example: startOffset -4.2 and
                                                    // scrollShiftX 0.9 give -3.3, then (int)(-3.8) = -3.
                                                    // A value of 2.5 gives 3.
                                                    float shiftValue = startOffset + scrollShiftX;
                                                    if (shiftValue >= 0)
                                                        startOffset = (int)(shiftValue + 0.5f);
                                                    else
                                                        startOffset = (int)(shiftValue - 0.5f);
                                                }
                                            }

                                            // No snapping when xmixx is set or on a forced update.
                                            // Those cases keep the builder's exact start X.
                                            if (!series.xmixx && !forceUpdate && Math.Abs(glsegment[0].X - (lastSegmentEndX + startOffset)) < 1)
                                                glsegment[0].X = (lastSegmentEndX + startOffset);
                                        }
                                    }

                                    if (segmentNo == glsegments.Count - 1)
                                    {
                                        // The final X of the last segment is kept for joining the
                                        // next call's first segment.
                                        series.xmixi = glsegment[glsegment.Length - 1].X;
                                    }

                                    #endregion

                                    bool ginit = true;
                                    bool ginit1 = true;

                                    int[] glindices = null;
                                    if (segmentIndexList != null && segmentIndexList.Count >= (segmentNo + 1))
                                        glindices = segmentIndexList[segmentNo];
                                    // tsvin may replace both the segment array and its index array
                                    // by ref. It returns the indices used for drawing, or null.
                                    int[] indices = series.tsvin(ref glsegment, drawIndex, ginit, ginit1, ref glindices);

                                    #region Create line drawdata

                                    // A line is drawn through the wide path only when indices
                                    // exist and the style width exceeds 1. With null indices, even
                                    // a wide line uses the thin path.
                                    bool thinLine = true;

                                    if (indices != null)
                                    {
                                        if (series.m_lineStyle.m_dWidth > 1)
                                            thinLine = false;

                                        // The indices used for this segment are cached on the
                                        // series.
                                        series.xmixv = indices;
                                        series.xmixw = glindices;
                                    }

                                    // Highlighted series get a colour mixed 50 with the highlight
                                    // colour and a width 2 larger. Any other highlight mode keeps
                                    // the normal colour xmhzu and width. xmhzr records whether the
                                    // highlight look was applied.
                                    if (series.IsHighlighted())
                                    {
                                        int glhighlightClr1;
                                        float glhighlightWidth1;

                                        if (series.m_mouseHighlight == Highlight.Blink)
                                        {
                                            series.xmhzr = true;

                                            // Blink increments the chart's rdxjz counter on every
                                            // highlighted line segment painted and blends towards
                                            // rdxjh.
                                            rdxjz++;
                                            glhighlightClr1 = series.m_lineStyle.xmhzk.CalculateGradient(rdxjh, 50).ToArgb();
                                            glhighlightWidth1 = (float)(series.m_lineStyle.m_dWidth + 2);

                                        }
                                        else if (series.m_mouseHighlight == Highlight.Simple)
                                        {
                                            series.xmhzr = true;

                                            glhighlightClr1 = series.m_lineStyle.xmhzk.CalculateGradient(ExtensionsClass.GetAsColorRD(DefaultColors.srgim), 50).ToArgb();
                                            glhighlightWidth1 = (float)(series.m_lineStyle.m_dWidth + 2);
                                        }
                                        else
                                        {
                                            series.xmhzr = false;

                                            glhighlightClr1 = series.m_lineStyle.xmhzu;
                                            glhighlightWidth1 = (float)series.m_lineStyle.m_dWidth;
                                        }


                                        // Thin lines pass the segment as built with false. Wide
                                        // lines first go through
                                        // LineDataHelper.ConvertPoints/ConvertIndices and pass
                                        // true.
                                        if (thinLine)
                                        {
                                            m_rd.MakeLineDrawData(glsegment, lineFlag,
                                               glhighlightWidth1,
                                               series.m_lineStyle.m_enumPattern,
                                               series.m_lineStyle.m_iPatternScale,
                                               series.m_lineStyle.m_enumAntiAliasing,
                                               glhighlightClr1, series.m_lineStyle.xmhzv, false, connectToPrevious, indices, ref series.xmixd);
                                        }
                                        else
                                        {
                                            PointFloat[] newGlsegment = LineDataHelper.ConvertPoints(glsegment);
                                            int[] newGlindices = LineDataHelper.ConvertIndices(indices);

                                            m_rd.MakeLineDrawData(newGlsegment, lineFlag,
                                               glhighlightWidth1,
                                               series.m_lineStyle.m_enumPattern,
                                               series.m_lineStyle.m_iPatternScale,
                                               series.m_lineStyle.m_enumAntiAliasing,
                                               glhighlightClr1, series.m_lineStyle.xmhzv, true, connectToPrevious, newGlindices, ref series.xmixd);
                                        }
                                    }
                                    else
                                    {
                                        series.xmhzr = false;

                                        if (thinLine)
                                        {
                                            // Same build as the highlighted case, but with the
                                            // style's own width and colour.
                                            m_rd.MakeLineDrawData(glsegment, lineFlag,
                                                (float)series.m_lineStyle.m_dWidth,
                                                series.m_lineStyle.m_enumPattern,
                                                series.m_lineStyle.m_iPatternScale,
                                                series.m_lineStyle.m_enumAntiAliasing,
                                                series.m_lineStyle.xmhzk.ToArgb(), series.m_lineStyle.xmhzv, false, connectToPrevious, indices, ref series.xmixd);
                                        }
                                        else
                                        {
                                            PointFloat[] newGlsegment = LineDataHelper.ConvertPoints(glsegment);
                                            int[] newGlindices = LineDataHelper.ConvertIndices(indices);

                                            m_rd.MakeLineDrawData(newGlsegment, lineFlag,
                                                (float)series.m_lineStyle.m_dWidth,
                                                series.m_lineStyle.m_enumPattern,
                                                series.m_lineStyle.m_iPatternScale,
                                                series.m_lineStyle.m_enumAntiAliasing,
                                                series.m_lineStyle.xmhzk.ToArgb(), series.m_lineStyle.xmhzv, true, connectToPrevious, newGlindices, ref series.xmixd);
                                        }
                                    }


                                    // The finished piece is added to the current state's main list
                                    // with axnrw, or appended to the secondary list.
                                    if (drawIndex == 0)
                                    {
                                        series.xmixb[stateIndex].axnrw(series.xmixd);
                                    }
                                    else
                                    {
                                        series.xmixc.Add(series.xmixd);
                                    }

                                    // The list now owns the piece. Clearing xmixd keeps the next
                                    // DisposeAndNull on it from disposing geometry that is stored
                                    // in the list.
                                    series.xmixd = null;

                                    #endregion
                                }
                            }
                            else if (axisX.xmjon)
                            {
                                // The segment was skipped, so the saved offset, index and last
                                // value are written back, undoing any change made by tsvjv.
                                series.xmirl = previousOffset;
                                series.xmird = previousIndex;
                                series.xmixj = lastValue;
                            }
                        }

                        // Nothing was built and xmixx is not set: the earlier state is restored
                        // and lineChanged is cleared, so only a pending shift can trigger the
                        // merge below.
                        if (!segmentDrawn && !series.xmixx)
                        {
                            series.xmird = previousIndex;
                            series.xmixj = lastValue;
                            series.xmirl = previousOffset;
                            lineChanged = false;
                        }
                    }
                    else if (!series.xmixx)
                    {
                        // Same restore when the builder returned no segments at all.
                        series.xmird = previousIndex;
                        series.xmixj = lastValue;
                        series.xmirl = previousOffset;
                        lineChanged = false;
                    }
                }
                else if (axisX.xmjon)
                {
                    // No rebuild for this slot: with axisX.xmjon set, the stored line only moves.
                    // In scrolling mode the shift is the fpfkv difference between the previous
                    // visible minimum and the new minX.
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                    {
                        shift = axisX.fpfkv(previousVisibleMin, false, null) - axisX.fpfkv(minX, false, null);

                        if (series.m_bScrollModeShiftPixelRounding)
                            shift = RoundScrollShift(series, shift);
                    }

                    scrollShiftPending = true;
                    shiftOnly = true;
                }

                #endregion

                #region glfull2

                // A pending scroll overrides the shift with the difference between the last line
                // maximum and the new maxX, then adds it to the stored offset xmirl. Example:
                // offset 40 and shift -10 leave xmirl at 30.
                if (scrollShiftPending && axisX.xmjon && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling && lastValue != double.MinValue)
                {
                    shift = axisX.fpfkv(series.xmiwr, false, null) - axisX.fpfkv(maxX, false, null);
                    series.xmixl = scrollShiftX;

                    if (series.m_bScrollModeShiftPixelRounding)
                        shift = RoundScrollShift(series, shift);

                    series.xmirl = series.xmirl + shift;

                    // When the state list holds a single piece, the stored end X is moved too, so
                    // joining the next segment uses the shifted position.
                    if (series.xmixb[stateIndex].qbhsz.Count == 1)
                        series.xmixi = series.xmixi + shift;
                }

                #endregion

                #region glfull3

                // The merge step runs when a segment was built, a shift is pending, or both
                // lineFlag and xmixx are set. The single | evaluates both sides.
                if (lineChanged | scrollShiftPending || (lineFlag && series.xmixx))
                {
                    // main series
                    if (drawIndex == 0)
                    {
                        DrawData tmpdd = null;

                        #region Scroll canvas

                        if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (shiftOnly)
                            {
                                // Shift-only: the stored pieces are moved without new geometry,
                                // and tsvis is told the same shift for this state.
                                tmpdd = m_rd.ShiftDataX(series.xmixb[stateIndex].qbhsz, shift);

                                series.tsvis(stateIndex, shift);
                            }
                            else
                            {
                                // Wide rectangle-type lines pass "data breaking disabled" as the
                                // third argument. Every other style passes true.
                                if (series.m_lineStyle.xmhzv == LineType.Rectangle && series.m_lineStyle.m_dWidth > 1)
                                {
                                    tmpdd = m_rd.CombineDrawData(series.xmixb[stateIndex].qbhsz, shift, !series.m_dataBreaking.m_bEnabled);
                                }
                                else
                                {
                                    tmpdd = m_rd.CombineDrawData(series.xmixb[stateIndex].qbhsz, shift, true);
                                }

                                series.tsvis(stateIndex, shift);
                            }

                            if (tmpdd != null)
                            {
                                // The combined result from ShiftDataX or CombineDrawData is added
                                // to the list with axnrw. A null result adds nothing.
                                series.xmixb[stateIndex].axnrw(tmpdd);
                                tmpdd = null;
                            }
                        }
                        else
                        {
                            // use vertex buffer in sweeping mode with solid lines
                            bool vbaUseInSweep = series.m_lineStyle.m_enumPattern == LinePattern.Solid && (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && sweepPageCount > 1);

                            // Concatenate the drawdatas
                            DrawData tmpConcatenatePoints = null;
                            // In sweeping or other non-scrolling modes, more than one piece is
                            // combined, the list is cleared and the single result is added back.
                            // Afterwards the list holds at most one piece.
                            if (series.xmixb[stateIndex].qbhsz.Count > 1)
                            {
                                tmpdd = m_rd.CombineDrawData(series.xmixb[stateIndex].qbhsz, false, true);
                                series.xmixb[stateIndex].qbhsz.Clear();

                                if (tmpdd != null)
                                    series.xmixb[stateIndex].axnrw(tmpdd);
                            }

                            if (series.xmixb[stateIndex].qbhsz.Count > 0)
                                tmpConcatenatePoints = series.xmixb[stateIndex].qbhsz[0];

                            // Reset if drawdata is too big to fit buffer
                            if (vbaUseInSweep && m_rd.IsDrawDataTooBigForVertexBuffer(tmpConcatenatePoints))
                            {
                                // Geometry too large for a vertex buffer falls back to normal
                                // drawing, and any buffer already held is released.
                                vbaUseInSweep = false;
                                if (series.xmixo != null)
                                {
                                    m_rd.DisposeVertexBuffer(ref series.xmixo);
                                    series.xmixo = null;
                                }
                            }

                            if (vbaUseInSweep && series.xmixb[stateIndex].qbhsz.Count > 0)
                            {
                                // The single concatenated piece is stored in the series' vertex
                                // buffer, which is reused through xmixo. The out value is written
                                // to xmiva.
                                series.xmixo = m_rd.StoreVertexBufferDataFromVertices(series.xmixo,
                                    tmpConcatenatePoints, true, out series.xmiva);
                            }
                        }

                        #endregion
                    }
                    else
                    {

                        DrawData tmpdd = null;

                        // Secondary slot: its whole list is combined with the scroll shift in
                        // scrolling mode, or without a shift otherwise, and the result is
                        // appended.
                        if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            tmpdd = m_rd.CombineDrawData(series.xmixc, shift, true);
                        }
                        else
                            tmpdd = m_rd.CombineDrawData(series.xmixc, false, true);

                        if (tmpdd != null)
                            series.xmixc.Add(tmpdd);
                    }
                }

                #endregion

                #region Reset

                // xmixd is cleared again, and maxX becomes the line's last maximum for the
                // range-moved test, the start offset and the scroll shift on the next call.
                series.xmixd = null;
                series.xmiwr = maxX;

                #endregion
            }

            #endregion

            #region PROCESS POINTS

            // The point section follows the line section's pattern: rebuild or shift-only, then
            // merge. It computes its own shift only when the line is hidden, because otherwise the
            // line section has already set it.
            if (series.m_bPointsVisible)
            {
                #region Init variables

                // The static texture path is used only in scrolling mode with LotsOfPixels. In
                // other modes LotsOfPixels falls back to pixel points.
                bool useStaticTexture = false;
                bool shiftOnly = false;

                // Point index, last value and offset are saved so a rebuild that adds no new
                // points can restore the offset.
                int previousPointIndex = series.xmiwt;

                lastValue = series.xmiwq;

                float previousPointOffset = series.xmixk;

                bool pointsChanged = false;
                bool pointsShifted = false;

                #endregion

                #region Track all points if dataupdatereqpointidndex true.

                if ((drawIndex == 0 & dataChanged) || (drawIndex == 1 & secondaryDataChanged))
                {
                    int[] pointColors;
                    int highlightArgb;
                    PointFloat[] glp1 = null;

                    #region Empty check

                    // 0 means data exists, 1 means the main point list for this state is empty and
                    // 3 means the secondary point list is empty.
                    int emptyState = 0;

                    if (drawIndex == 0)
                    {
                        if (series.xmixf[stateIndex].qbhsz.Count == 0)
                            emptyState = 1;
                    }
                    else
                    {
                        if (series.xmixg.Count == 0)
                            emptyState = 3;
                    }

                    #endregion

                    // tsvjx returns the point coordinates and, through pointColors, one colour per
                    // point. The state index is read again after the call.
                    glp1 = series.tsvjx(minX, maxX, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, drawIndex, lengthX, emptyState, (double)scrollShiftX, out pointColors);
                    stateIndex = series.GetCurrentStateIndex();

                    // Points count as changed only when xmiwt moved, except for freeform series,
                    // which always rebuild.
                    pointsChanged = !(series.xmiwt == previousPointIndex);

                    if (series is Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
                        pointsChanged = true;

                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        useStaticTexture = series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels;

                    if (pointsChanged)
                    {
                        // When the line is hidden, the points compute their own scroll shift the
                        // same way the line does, from the last value and the previous point
                        // offset.
                        if (axisX.xmjon && lastValue != double.MinValue && !series.m_bLineVisible && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            shift = axisX.fpfkv(lastValue, false, null) - previousPointOffset;

                            if (series.m_bScrollModeShiftPixelRounding)
                                shift = RoundScrollShift(series, shift);
                        }

                        // The default coloring target means no per-point colouring, and the
                        // per-point colours are then left unchanged.
                        PointColoringTarget coloringTarget = default(PointColoringTarget);
                        if (series is IPerPointColoredSeries)
                            coloringTarget = (series as IPerPointColoredSeries).PointColoringTaget;

                        if (glp1 != null)
                        {
                            #region Init point drawdatas

                            if (series.m_pointStyle.m_enumShape == Shape.Bitmap)
                            {
                                // A bitmap shape's texture is created only when the stored id is
                                // negative or the device reports it as disposed. Later calls reuse
                                // it.
                                if (series.m_pointStyle.xmhzc < 0 || m_rd.IsTextureDisposed(series.m_pointStyle.xmhzc))
                                {
                                    series.m_pointStyle.xmhzc = m_rd.CreateTexture(series.m_pointStyle.xmhzd, series.m_pointStyle.m_iBitmapAlphaLevel);
                                }
                            }

                            // dispose
                            DrawData.DisposeAndNull(ref series.xmixe);

                            #endregion

                            // Points are drawn as pixels for the Pixels option, and for
                            // LotsOfPixels outside scrolling mode.
                            bool pixelPoints = (series.m_pointsOptimization == PointsRenderOptimization.Pixels) ||
                                        (series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels && axisX.m_enumScrollMode != XAxisScrollMode.Scrolling);

                            // Highlighted points blend all three shape colours 50 towards the
                            // highlight colour. Blink advances the rdxjz counter and uses rdxjh,
                            // and every other mode uses the default highlight colour.
                            if (series.IsHighlighted())
                            {
                                ColorRD glvlf = series.m_pointStyle.xmhze;
                                ColorRD glll1 = series.m_pointStyle.xmhzf;
                                ColorRD glid = series.m_pointStyle.xmiaw;

                                series.xmhzr = true;

                                ColorRD glewg;

                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    rdxjz++;
                                    glewg = rdxjh;
                                }
                                else
                                {
                                    glewg = ExtensionsClass.GetAsColorRD(DefaultColors.srgim);
                                }

                                glvlf = series.m_pointStyle.xmhze.CalculateGradient(glewg, 50);
                                glll1 = series.m_pointStyle.xmhzf.CalculateGradient(glewg, 50);
                                glid = series.m_pointStyle.xmiaw.CalculateGradient(glewg, 50);

                                #region per point coloring

                                if (coloringTarget != default(PointColoringTarget))
                                {
                                    highlightArgb = glewg.ToArgb();
                                    // More than 100000 colours are blended with Parallel.For. Each
                                    // index is read and written by one iteration only, so the loop
                                    // needs no locking.
                                    if (100000 < pointColors.Length)
                                    {
                                        Parallel.For(0,
                                                     pointColors.Length,
                                                     ParallelSettings.Options,
                                                     colorIndex => { pointColors[colorIndex] = ExtensionsClass.CalculateGradient(pointColors[colorIndex], highlightArgb, 50); }
                                            );
                                    }
                                    else
                                    {
                                        for (int i = 0; i < pointColors.Length; i++)
                                        {
                                            pointColors[i] = ExtensionsClass.CalculateGradient(pointColors[i], highlightArgb, 50);
                                        }
                                    }
                                }

                                #endregion

                                #region PointShapeData

                                // The style's shape data is taken and its three colours are
                                // replaced with the blended ones before building the shape list.
                                PointShapeData gluyg = series.m_pointStyle.GetPointShapeData();
                                gluyg.color1 = glvlf.ToArgb();
                                gluyg.color2 = glll1.ToArgb();
                                gluyg.color3 = glid.ToArgb();

                                #endregion

                                m_rd.MakeShapeListDrawData(ref series.xmixe, glp1, gluyg, !series.m_bUserInteraction, pixelPoints, pointColors, coloringTarget);
                            }
                            else
                            {
                                series.xmhzr = false;

                                if (useStaticTexture)
                                {
                                    #region Static texture

                                    // The texture covers the axis area for this slot intersected
                                    // with xmigm and grown by one pixel in each direction. For
                                    // example, a 400 by 300 intersection gives a 401 by 301
                                    // texture.
                                    RectangleRD gluyh;
                                    if (drawIndex == 0)
                                        gluyh = RectangleRD.Intersect(axisX.xmjoj, m_viewXY.xmigm);
                                    else
                                        gluyh = RectangleRD.Intersect(axisX.xmjok, m_viewXY.xmigm);
                                    gluyh.Width += 1;
                                    gluyh.Height += 1;

                                    series.xmixs = m_rd.CoordsToOnOffPixels(glp1, drawIndex, gluyh);
                                    // The previous point texture is released before the new on/off
                                    // pixel texture replaces it, and its width is kept in xmixt.
                                    ExtensionsClass.ReleaseTexture(this, ref series.xmixm);
                                    series.xmixm = m_rd.CreateTexture(series.xmixs, series.m_pointStyle.xmhze, gluyh);

                                    series.xmixt = (int)(gluyh.Width);

                                    #endregion
                                }
                                else
                                {
                                    m_rd.MakeShapeListDrawData(ref series.xmixe, glp1, series.m_pointStyle.GetPointShapeData(), !series.m_bUserInteraction, pixelPoints, pointColors, coloringTarget);
                                }
                            }
                        }
                    }
                    else if (axisX.xmjon)
                    {
                        // No new points: the saved offset is written back so the next shift is
                        // measured from the last real draw.
                        series.xmixk = previousPointOffset;
                    }
                }
                else if (axisX.xmjon)
                {
                    // Shift-only for points, used only when the line is hidden in scrolling mode.
                    // The stored offset xmixk gets the unrounded shift; rounding only changes the
                    // value applied to the draw data.
                    if (!series.m_bLineVisible && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                    {
                        shift = axisX.fpfkv(series.m_stat.VisibleXMin, false, null) - axisX.fpfkv(minX, false, null);

                        series.xmixk = series.xmixk + shift;

                        if (series.m_bScrollModeShiftPixelRounding)
                            shift = RoundScrollShift(series, shift);

                        pointsShifted = true;
                    }

                    // These two flags are set whenever axisX.xmjon is true, even when the line is
                    // visible. In that case the shift comes from the line section.
                    shiftOnly = true;
                    scrollShiftPending = true;
                }

                #endregion

                #region Scroll

                // A pending scroll with the line hidden recomputes the shift from the last point
                // maximum to the new maxX, as the line section does for its maximum.
                if (scrollShiftPending && axisX.xmjon && !series.m_bLineVisible && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    shift = axisX.fpfkv(series.xmiws, false, null) - axisX.fpfkv(maxX, false, null);

                    if (pointsShifted)
                        series.xmixl = scrollShiftX;

                    if (series.m_bScrollModeShiftPixelRounding)
                        shift = RoundScrollShift(series, shift);
                }

                #endregion

                #region GLFULLLIM

                // The stored point lists are only merged or shifted when xmixm is negative. With a
                // static texture in place, that texture is drawn instead.
                if ((pointsChanged | scrollShiftPending) && series.xmixm < 0)
                {
                    // main series
                    if (drawIndex == 0)
                    {
                        DrawData gldgfw = null;

                        // add new point list
                        if (series.xmixe != null)
                            series.xmixf[stateIndex].axnrw(series.xmixe);

                        #region GLFULLOF

                        // Shift-only moves the stored pieces; otherwise they are combined with the
                        // shift. Outside scrolling mode they are combined without one.
                        if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (shiftOnly)
                            {
                                gldgfw = m_rd.ShiftDataX(series.xmixf[stateIndex].qbhsz, shift);
                            }
                            else
                            {
                                gldgfw = m_rd.CombineDrawData(series.xmixf[stateIndex].qbhsz, shift, true);
                            }
                        }
                        else
                            gldgfw = m_rd.CombineDrawData(series.xmixf[stateIndex].qbhsz, false, true);

                        #endregion

                        if (gldgfw != null)
                            series.xmixf[stateIndex].axnrw(gldgfw);
                    }
                    else
                    {
                        // Secondary slot: the new piece is appended and the whole list is
                        // combined, with the shift only in scrolling mode.
                        if (series.xmixe != null)
                            series.xmixg.Add(series.xmixe);

                        DrawData gldgfw = null;

                        #region GLFULLOF

                        if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            gldgfw = m_rd.CombineDrawData(series.xmixg, shift, true);
                        }
                        else
                        {
                            gldgfw = m_rd.CombineDrawData(series.xmixg, false, true);
                        }

                        #endregion

                        if (gldgfw != null)
                            series.xmixg.Add(gldgfw);
                    }

                    // The lists now own the new piece, so the temporary reference is dropped
                    // before the next pass disposes xmixe.
                    series.xmixe = null;
                }

                #endregion

                #region Reset

                // The new maximum becomes the points' last maximum, read by the range-moved test
                // and the shift computations on the next call.
                series.xmiws = maxX;

                #endregion
            }

            #endregion

            // Stores the visible minimum that the next call reads as the previous one, both for
            // the shift-only line shift and the points shift. It runs on every path that reaches
            // the end.
            series.m_stat.VisibleXMin = minX;
        }

        #endregion

        #region Stock series drawing

        /// <summary>
        /// Paint stock series items on chart canvas
        /// </summary>
        /// <param name="series">Stock series</param>
        /// <param name="drawIndex">Draw data index</param>
        /// <param name="axisX">X axis that is currently handled. Series connected to other X axes are ignored.</param>
        /// <param name="minX">Minimum X value</param>
        /// <param name="maxX">Maximum X value</param>
        /// <param name="lengthX">X length</param>
        /// <param name="seriesIndex">Series index</param>
        private void PaintStockSeries(Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries series,
                                     int drawIndex,
                                     Arction.Wpf.ChartingMVVM.Axes.AxisX axisX,
                                     double minX,
                                     double maxX,
                                     double lengthX,
                                     int seriesIndex
                                     )
        {
            // Series can be moved assign Graph to exisint Graph at this point.
            if (!series.IsAssignedGraphValid(m_viewXY))
                series.ResetAssignedGraphToBackup(m_viewXY);

            // Set axis object pointer to this series if it was null and assigned index is set
            if (series.xmiaq == null && series.m_iAssignXAxisIndex >= 0)
            {
                // The axis object is filled in only when the index lies inside the X axis list. A
                // null list counts as empty, so nothing is assigned.
                if (series.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes == null ? 0 : m_viewXY.m_listXAxes.Count))
                {
                    series.xmiaq = m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
                }
            }

            // Each call handles only the series attached to the X axis being painted. Hidden
            // series and series on other axes return here.
            if (!series.m_bVisible || series.xmiaq != axisX)
                return;

            // no need to draw if there's no data
            if (series.xmiyx == 0)
                return;


            // Check if assign index property is valid
            if (!m_viewXY.IsViewContainingXAxisIndex(series))
            {
                // Only series that reached this point are checked: an X axis index outside the
                // view throws.
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(31161), false);
            }


            // Check if assign index property is valid
            if (!m_viewXY.IsViewContainingYAxisIndex(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(32327), false);
            }


            // A Y axis not found in the list gives -1. Layered layout then resets it to 0, so the
            // negative check only rejects non-layered views.
            int index;
            // Get assigned y index
            index = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.xmiar) : -1;
            // If layered then set index to 0.
            YAxesLayout ylayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                ylayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            if (ylayout == YAxesLayout.Layered)
                index = 0;

            if (index < 0)
                return;

            // skip series with unspecified axis or series being painted
            if (!series.m_bVisible || series.xmiar == null || series.m_isPainting)
                return;

            // The painting flag is refreshed through CheckIsPainting before the items are handed
            // to the stock painter.
            series.m_isPainting = false;
            series.CheckIsPainting(ref series.m_isPainting);

            // paint items
            PaintStockSeriesDrawKochlindGraphItem(series, minX, maxX, drawIndex, lengthX);
        }
        #endregion

        #endregion

        #endregion
    }
}
