/*
 * Builds or scrolls the cached draw data for one point-line series on one section of the X axis,
 * either section 0 (X) or section 1 (Y), and then stores visibleXMin in the series statistics.
 * After checks on the render device, axis indices and the qqhfq flag, it decides per call whether
 * to regenerate from the series' points (rebuildX/rebuildY) or only move existing draw data
 * (scrollAll, shiftOnly). Error bars, lines and points are then handled in that order. Each part
 * either regenerates pieces through ycggl, ycggm or CalculateAndAddErrorStatistics and merges
 * them, or moves the stored pieces by a pixel shift taken from differences of axis.mhwpr values.
 * The shift comes from the xMax and VisibleXMin stored on the series by the previous call, so each
 * call depends on what the previous one saved.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region private

        /// <summary>
        /// Scrolls data, checks datagrid and updates series statistics with given visibleXMin point and saves given xMax point.
        /// </summary>
        private void RemoveAndScrollAndDataGridCheckAndStatistics(
            PointLineSeriesBase series,
            int section,
            double visibleXMin,
            double xMax,
            double xReference,
            int pageCount,
            bool forceRebuild)
        {
            // The flag is cleared and then set by qqhfq through ref. When it comes back true the
            // method returns at once, so nothing is built or shifted and m_stat.VisibleXMin keeps
            // its old value for the next call.
            series.m_bDataGridItemNeedsRebuild = false;
            series.qqhfq(ref series.m_bDataGridItemNeedsRebuild);
            if (series.m_bDataGridItemNeedsRebuild)
            {
                return;
            }
            // Without the render device m_rd no draw data can be built, so the method returns and
            // the statistics are not updated.
            if (m_rd == null)
            {
                return;
            }

            // A series with no assigned X or Y axis index is skipped silently. An index that is
            // set but does not verify throws below.
            if (series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0)
            {
                return;
            }

            // When qqhfh reports false for this view, ylogk is called with the view before the
            // axis indices are verified.
            if (!series.qqhfh(m_viewXY))
            {
                series.ylogk(m_viewXY);
            }

            // A failed verification is raised as a ChartException instead of being skipped like
            // the negative indices above.
            if (!m_viewXY.VerifyAxisIndexForSeries(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid axis index for series (VerifyAxisIndexForSeries)", false);
            }

            // This X axis supplies the scroll mode, the qqgtn flag and the mhwpr values that every
            // shift below is computed from.
            AxisX axis = series.qqffl;
            if (axis == null || series.m_iAssignXAxisIndex < 0)
            {
                return;
            }

            if (!m_viewXY.VerifyAxisIndexForSeriesY(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid axis index for series (VerifyAxisIndexForSeriesY)", false);
            }

            if (series.m_axisY == null || series.m_iAssignYAxisIndex < 0)
            {
                return;
            }

            // rebuildX and rebuildY ask for regeneration from the data for section 0 and section
            // 1. scrollAll asks for the stored draw data to be moved or recombined as a whole.
            bool rebuildX = false;
            bool rebuildY = false;
            bool scrollAll = false;
            PointLineSeries point_line_series = null;
            FreeformPointLineSeries freeform_point_line_series = null;
            bool showErrorBars = false;

            // Only these two series types carry error bar settings. Error bars count as shown when
            // either the X or the Y error display is on.
            if (series is PointLineSeries)
            {
                point_line_series = series as PointLineSeries;
                showErrorBars = point_line_series.m_errorBarSettings.m_bShowXError || point_line_series.m_errorBarSettings.m_bShowYError;
            }
            else if (series is FreeformPointLineSeries)
            {
                freeform_point_line_series = series as FreeformPointLineSeries;
                showErrorBars = freeform_point_line_series.m_errorBarSettings.m_bShowXError || freeform_point_line_series.m_errorBarSettings.m_bShowYError;
            }

            // forceRebuild only acts on section 0, and only when m_iStoreSizeAcc is zero or more.
            // In that case it marks the points as changed so the block below turns it into
            // rebuildX.
            if (forceRebuild && section == 0 && 0 <= axis.m_iStoreSizeAcc)
            {
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[section] = true;
            }

            // The changed flag is consumed here. The next call with no new points therefore goes
            // to the scroll path instead of rebuilding again.
            if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[section])
            {
                if (section == 0)
                {
                    rebuildX = true;
                }
                else
                {
                    rebuildY = true;
                }
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[section] = false;
            }

            // wasChanged records whether rebuildX came from changed points, before the empty-store
            // and xMax checks below can also set it.
            bool wasChanged = rebuildX;

            // In scrolling mode with a nonzero ScrollPosition, the geometry shader of the device
            // is changed before any draw data is made.
            if (axis.m_enumScrollMode == XAxisScrollMode.Scrolling && axis.ScrollPosition != 0.0)
            {
                m_rd.ChangeGeometryShader();
            }

            // hlszc picks the entry of qqgbz and qqgcd used in this call. The point part calls it
            // again after ycggm.
            int i_line_store_array_index = series.hlszc();

            // An empty line or point store for a visible part forces a rebuild, for example on the
            // first call after the stores were cleared.
            if (series.m_bLineVisible && ((series.qqgbz != null && series.qqgbz[i_line_store_array_index].ocxvy.Count == 0)) ||
                series.m_bPointsVisible && series.qqgcd != null && series.qqgcd[i_line_store_array_index].ocxvy.Count == 0)
            {
                rebuildX = true;
            }
            // xMax is compared with the values saved at the end of the previous call: qqgbp for
            // lines, qqgbq for points and qqgbd for error bars. A difference means the X range
            // moved since then.
            if (series.m_bLineVisible && xMax != series.qqgbp ||
                series.m_bPointsVisible && xMax != series.qqgbq ||
                (showErrorBars && point_line_series != null && xMax != point_line_series.qqgbd) && series.qqfwb < series.qqfqo - 1 && axis.qqgtn)
            {
                if (axis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    // qqfwi acts as a one-shot request. It forces a rebuild plus a whole-line
                    // shift once, and is then cleared.
                    if (series.qqfwi)
                    {
                        scrollAll = true;
                        rebuildX = true;
                        series.qqfwi = false;
                    }
                    else if ((series.qqfwb < series.qqfqo - 1 && series.m_bLineVisible) ||
                            (series.qqgbr < series.qqfqo - 1 && series.m_bPointsVisible))
                    {
                        //Clearing was done on previous rendering loop already.
                        if (!wasChanged)
                        {
                            // When the rebuild already came from changed points (wasChanged), no
                            // whole-line shift is added on top of it.
                            scrollAll = true;
                            rebuildX = true;
                        }
                    }
                }
            }

            // The index of the series' Y axis in the view's list is passed only to
            // CalculateAndAddErrorStatistics. A Y axis not found in the list, or a missing list,
            // ends the call.
            int i_yaxis_index = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.m_axisY) : -1;
            if (i_yaxis_index < 0)
            {
                return;
            }
            YAxesLayout yaxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yaxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // In the layered layout every series uses Y axis slot 0 for its error statistics,
            // whatever its real Y axis is.
            if (yaxesLayout == YAxesLayout.Layered)
            {
                i_yaxis_index = 0;
            }

            // shift is the pixel amount by which stored draw data is moved. When lines are visible
            // and the point part does not reassign it, the point part combines with the value left
            // by the line part.
            float shift = 0.0f;
            double lastX = 0.0;
            // The previous minimum is read before the last line of the method overwrites it. The
            // line scroll path uses it to measure how far the view moved.
            double previousVisibleXMin = series.m_stat.VisibleXMin;

            float pixelOffset;

            // statistics
            if (showErrorBars)
            {
                // iClearEnabled is 0 to keep stored error data, 1 when the section 0 error store
                // is empty and 2 when the section 1 store is empty. It is passed on to
                // CalculateAndAddErrorStatistics.
                int iClearEnabled = 0;

                // The casts are repeated here, so exactly one of the two variables is non-null for
                // the two supported types.
                point_line_series = series as PointLineSeries;
                freeform_point_line_series = series as FreeformPointLineSeries;

                if (section == 0 & rebuildX || section == 1 & rebuildY)
                {
                    if (point_line_series != null)
                    {
                        // lastX is qqgbb for a PointLineSeries. For a freeform series it is set to
                        // 0.0, so the Double.MinValue check below always lets the freeform branch
                        // run.
                        lastX = point_line_series.qqgbb;
                        if (section == 0)
                        {
                            if (point_line_series.qqfwx.Count == 0)
                            {
                                iClearEnabled = 1;
                            }
                        }
                        else
                        {
                            if (point_line_series.qqfwy.Count == 0)
                            {
                                iClearEnabled = 2;
                            }
                        }
                    }
                    else if (freeform_point_line_series != null)
                    {
                        lastX = 0.0;
                        if (section == 0)
                        {
                            if (freeform_point_line_series.qqfwx.Count == 0)
                            {
                                iClearEnabled = 1;
                            }
                        }
                        else
                        {
                            if (freeform_point_line_series.qqfwy.Count == 0)
                            {
                                iClearEnabled = 2;
                            }
                        }
                    }

                    if (axis.qqgtn && lastX != Double.MinValue)
                    {
                        if (point_line_series != null)
                        {
                            // errorShift is mhwpr of the previous error xMax (qqgbd) minus mhwpr
                            // of the new xMax. For example, values of 500 and 520 give -20, and
                            // the stored pieces are moved by that amount before new error data is
                            // added.
                            float errorShift = axis.mhwpr(point_line_series.qqgbd, false) - axis.mhwpr(xMax, false);

                            // The store is copied into a new list before being cleared. ShiftDataX
                            // therefore works on its own list, and its single merged result
                            // replaces the old pieces.
                            DrawData dx = m_rd.ShiftDataX(new List<DrawData>(point_line_series.qqfwx), errorShift);
                            point_line_series.qqfwx.Clear();
                            point_line_series.qqfwx.Add(dx);

                            DrawData dy = m_rd.ShiftDataX(new List<DrawData>(point_line_series.qqfwz), errorShift);
                            point_line_series.qqfwz.Clear();
                            point_line_series.qqfwz.Add(dy);
                        }
                        else if (freeform_point_line_series != null)
                        {
                            // For freeform series the stored error pieces are only merged into one
                            // DrawData, with a shift of zero.
                            float value = 0;
                            DrawData dx = m_rd.ShiftDataX(new List<DrawData>(freeform_point_line_series.qqfwx), value);
                            freeform_point_line_series.qqfwx.Clear();
                            freeform_point_line_series.qqfwx.Add(dx);

                            DrawData dy = m_rd.ShiftDataX(new List<DrawData>(freeform_point_line_series.qqfwz), value);
                            freeform_point_line_series.qqfwz.Clear();
                            freeform_point_line_series.qqfwz.Add(dy);
                        }
                    }

                    // New error statistics are computed for the visible range and added to the
                    // stores. iClearEnabled tells the method whether the store started empty.
                    CalculateAndAddErrorStatistics(series, visibleXMin, xMax, section, xReference, i_yaxis_index, iClearEnabled);
                }
                else
                {
                    // Without a rebuild the error data is only moved. The shift uses the stored
                    // line xMax (qqgbp) when lines are visible, otherwise the stored point xMax
                    // (qqgbq).
                    float errorShift;
                    if (series.m_bLineVisible)
                    {
                        lastX = series.qqgch;
                        errorShift = axis.mhwpr(series.qqgbp, false) - axis.mhwpr(xMax, false);
                    }
                    else
                    {
                        lastX = series.qqgbo;
                        errorShift = axis.mhwpr(series.qqgbq, false) - axis.mhwpr(xMax, false);
                    }

                    if (axis.qqgtn && lastX != Double.MinValue)
                    {
                        if (point_line_series != null)
                        {
                            DrawData dx = m_rd.ShiftDataX(new List<DrawData>(point_line_series.qqfwx), errorShift);
                            point_line_series.qqfwx.Clear();
                            point_line_series.qqfwx.Add(dx);

                            DrawData dy = m_rd.ShiftDataX(new List<DrawData>(point_line_series.qqfwz), errorShift);
                            point_line_series.qqfwz.Clear();
                            point_line_series.qqfwz.Add(dy);
                        }
                        else if (freeform_point_line_series != null)
                        {
                            DrawData dx = m_rd.ShiftDataX(new List<DrawData>(freeform_point_line_series.qqfwx), errorShift);
                            freeform_point_line_series.qqfwx.Clear();
                            freeform_point_line_series.qqfwx.Add(dx);

                            DrawData dy = m_rd.ShiftDataX(new List<DrawData>(freeform_point_line_series.qqfwz), errorShift);
                            freeform_point_line_series.qqfwz.Clear();
                            freeform_point_line_series.qqfwz.Add(dy);
                        }
                    }
                }

                // update
                if (point_line_series != null)
                {
                    // qqgbd keeps this xMax so the next call can compare against it and compute
                    // errorShift. Freeform series have no such field here.
                    point_line_series.qqgbd = xMax;
                }
            }

            // pixelOffset is read from qqgcj. It is passed to ycggl and ycggm, added before
            // rounding at the first-segment snap, and written back to qqgcj in the whole-shift
            // branches.
            pixelOffset = series.qqgcj;

            double previousX;
            // shiftOnly is set when lines are not rebuilt. The stored pieces are then moved with
            // ShiftDataX instead of being recombined with CombineDrawData.
            bool shiftOnly = false;

            // lines
            if (series.m_bLineVisible)
            {
                // Any working DrawData left in qqgcb is released before new line data is built
                // into it.
                DrawData.DisposeAndNull(ref series.qqgcb);
                previousX = series.qqgch;

                // These three values are kept so that the undo branches can restore them when the
                // rebuild produces nothing to draw.
                float previousLineShift = series.qqfwj;
                int previousLineCount = series.qqfwb;
                bool lineChanged = false;
                // At this point qqfwb still equals previousLineCount. continueLine is therefore
                // true when the previous call had lines or the count holds -2, and it is passed to
                // every MakeLineDrawData call below.
                bool continueLine = previousLineCount > 0 || series.qqfwb == -2;

                bool lineFlag = series.hlsxx();
                // freeformFlag can only be true for a FreeformPointLineSeries, and then only when
                // hlsxv also returns true.
                bool freeformFlag = series.hlsxv() && series is FreeformPointLineSeries;
                List<int[]> list_segments = null;
                if (section == 0 & rebuildX || section == 1 & rebuildY)
                {
                    // iClearEnabled is 1 when the section 0 line store is empty and 2 when the
                    // section 1 list qqgca is empty. It is passed to ycggl.
                    int iClearEnabled = 0;
                    if (section == 0)
                    {
                        if (series.qqgbz[i_line_store_array_index].ocxvy.Count == 0)
                        {
                            iClearEnabled = 1;
                        }
                    }
                    else
                    {
                        if (series.qqgca.Count == 0)
                        {
                            iClearEnabled = 2;
                        }
                    }
                    List<PointFloat[]> segmentPoints;
                    // ycggl returns the point arrays of the line segments for the visible range
                    // and gives the matching segment index arrays through list_segments.
                    segmentPoints = series.ycggl(visibleXMin, xMax, dsuza, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, section, xReference, iClearEnabled, pixelOffset, freeformFlag, out list_segments, true);

                    // Lines count as changed when qqfwb differs from the count taken before ycggl.
                    // For freeform series they always count as changed.
                    lineChanged = previousLineCount != series.qqfwb || series is FreeformPointLineSeries;

                    if (lineChanged || lineFlag && series.qqgcv)
                    {
                        if (axis.qqgtn && previousX != Double.MinValue)
                        {
                            if (axis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                            {
                                // In scrolling mode the shift is mhwpr of the previous line X
                                // minus the accumulated line shift, optionally rounded by
                                // GetScrollModeShiftPixelRounding.
                                shift = axis.mhwpr(previousX, false) - previousLineShift;
                                if (series.m_bScrollModeShiftPixelRounding)
                                {
                                    shift = GetScrollModeShiftPixelRounding(series, shift);
                                }
                            }
                        }
                    }

                    // lastSegmentEndX is the end X of the last segment drawn by the previous call.
                    // The first new segment is snapped to it below.
                    float lastSegmentEndX = series.qqgcg;

                    if (!(segmentPoints is null) && 0 < segmentPoints.Count)
                    {
                        // With sectionFlag from mhwpo, a segment of exactly two points is
                        // processed even when lineChanged is false. Other segments then take the
                        // undo branch.
                        bool sectionFlag = axis.mhwpo(section);
                        bool anySegmentDrawn = false;
                        for (int i_segment = 0; i_segment < segmentPoints.Count; i_segment++)
                        {
                            // adjust start in scrolling for viewport corner point.
                            PointFloat[] points = segmentPoints[i_segment];
                            if (lineChanged || sectionFlag && points.Length == 2)
                            {
                                if (section == 0)
                                {
                                    // When the store already holds data, qqgcb is disposed again
                                    // before a new build writes into it.
                                    if (series.qqgbz != null && 0 < series.qqgbz.Count && 0 < series.qqgbz[i_line_store_array_index].ocxvy.Count)
                                    {
                                        DrawData.DisposeAndNull(ref series.qqgcb);
                                    }
                                }
                                else
                                {
                                    if (series.qqgca != null && 0 < series.qqgca.Count)
                                    {
                                        DrawData.DisposeAndNull(ref series.qqgcb);
                                    }
                                }

                                // Segments with fewer than two points are skipped and do not count
                                // toward anySegmentDrawn.
                                if (points != null && 1 < points.Length)
                                {
                                    anySegmentDrawn = true;

                                    if (i_segment == 0)
                                    {
                                        // Only the first segment, and only when the store already
                                        // holds line data, is checked for joining onto the line
                                        // drawn in an earlier call.
                                        if ((section == 0 && series.qqgbz != null && 0 < series.qqgbz.Count && 0 < series.qqgbz[i_line_store_array_index].ocxvy.Count) ||
                                            (section == 1 && series.qqgca != null && 0 < series.qqgca.Count))
                                        {
                                            float dmove = 0;

                                            if (axis.qqgtn && axis.m_enumScrollMode == XAxisScrollMode.Scrolling && previousX != Double.MinValue)
                                            {
                                                // dmove uses the same formula as the whole-line
                                                // shift: mhwpr of the stored line xMax minus mhwpr
                                                // of the new xMax.
                                                dmove = axis.mhwpr(series.qqgbp, false) - axis.mhwpr(xMax, false);
                                                if (series.m_bScrollModeShiftPixelRounding)
                                                {
                                                    // The value is rounded half away from zero by
                                                    // truncation. For example, 2.6 becomes (int)3.1,
                                                    // which is 3; -2.6 becomes (int)-3.1, which is -3;
                                                    // and 2.4 becomes 2.
                                                    float itmp = dmove + pixelOffset;
                                                    if (itmp >= 0)
                                                    {
                                                        dmove = (int)(itmp + 0.5f);
                                                    }
                                                    else
                                                    {
                                                        dmove = (int)(itmp - 0.5f);
                                                    }
                                                }
                                            }

                                            // When the new start lies within 1 of the previous end
                                            // after its shift, it is set exactly to that end. For
                                            // example, an end of 300 and a dmove of -5 turn a
                                            // start of 295.4 into 295. Skipped when qqgcv or
                                            // forceRebuild is set.
                                            if (!series.qqgcv && !forceRebuild && Math.Abs(points[0].X - (lastSegmentEndX + dmove)) < 1)
                                            {
                                                points[0].X = lastSegmentEndX + dmove;
                                            }
                                        }
                                    }

                                    if (i_segment == segmentPoints.Count - 1)
                                    {
                                        // The end X of the last segment is saved as the join
                                        // target for the next call.
                                        series.qqgcg = points[points.Length - 1].X;
                                    }

                                    bool firstOption = true;
                                    bool secondOption = true;

                                    int[] segments = null;
                                    // When list_segments has fewer entries than segmentPoints,
                                    // segments stays null for this segment.
                                    if (list_segments != null && list_segments.Count >= i_segment + 1)
                                    {
                                        segments = list_segments[i_segment];
                                    }

                                    // hlsxw receives the points and segment indices by ref and may
                                    // replace them. It returns break indices, or null when there
                                    // are none.
                                    int[] breakIndices = series.hlsxw(ref points, section, firstOption, secondOption, ref segments);

                                    bool drawWhole = true;

                                    // With breaks and a line width above 1, the points and indices
                                    // go through eexgm.gdxoa and gdxoc, and MakeLineDrawData gets
                                    // true as its ninth argument. The breaks are kept in qqgct and
                                    // qqgcu.
                                    if (breakIndices != null)
                                    {
                                        if (series.m_lineStyle.m_dWidth > 1)
                                        {
                                            drawWhole = false;
                                        }

                                        series.qqgct = breakIndices;
                                        series.qqgcu = segments;
                                    }

                                    // highlight
                                    if (series.IsHighlighted())
                                    {
                                        // Blink highlighting blends the line color 50 with dsuyf
                                        // and increments dsuyx. Simple highlighting blends it with
                                        // the default highlight gradient. Both widen the line by
                                        // 2. Any other mode uses qqfep at normal width.
                                        int highlight_color;

                                        float width;
                                        if (series.m_mouseHighlight == Highlight.Blink)
                                        {
                                            series.qqfem = true;
                                            dsuyx++;
                                            highlight_color = series.m_lineStyle.qqfef.CalculateGradient(dsuyf, 50).ToArgb();
                                            width = (float)(series.m_lineStyle.m_dWidth + 2);
                                        }
                                        else if (series.m_mouseHighlight == Highlight.Simple)
                                        {
                                            series.qqfem = true;
                                            highlight_color = series.m_lineStyle.qqfef.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient), 50).ToArgb();
                                            width = (float)(series.m_lineStyle.m_dWidth + 2);
                                        }
                                        else
                                        {
                                            // Highlight disabled
                                            series.qqfem = false;

                                            highlight_color = series.m_lineStyle.qqfep;
                                            width = (float)(series.m_lineStyle.m_dWidth);
                                        }

                                        if (drawWhole)
                                        {
                                            m_rd.MakeLineDrawData(
                                           points,
                                           lineFlag,
                                           width,
                                           series.m_lineStyle.m_enumPattern,
                                           series.m_lineStyle.m_iPatternScale,
                                           series.m_lineStyle.m_enumAntiAliasing,
                                           highlight_color,
                                           series.m_lineStyle.qqfeq,
                                           false,
                                           continueLine,
                                           breakIndices,
                                           ref series.qqgcb);
                                        }
                                        else // Still draws line but with intersected points
                                        {
                                            PointFloat[] splitPoints = eexgm.gdxoa(points);
                                            int[] splitIndices = eexgm.gdxoc(breakIndices);

                                            m_rd.MakeLineDrawData(
                                           splitPoints,
                                           lineFlag,
                                           width,
                                           series.m_lineStyle.m_enumPattern,
                                           series.m_lineStyle.m_iPatternScale,
                                           series.m_lineStyle.m_enumAntiAliasing,
                                           highlight_color,
                                           series.m_lineStyle.qqfeq,
                                           true,
                                           continueLine,
                                           splitIndices,
                                           ref series.qqgcb);
                                        }
                                    }
                                    else
                                    {
                                        // Highlight disabled
                                        series.qqfem = false;

                                        if (drawWhole)
                                        {
                                            m_rd.MakeLineDrawData(
                                           points,
                                           lineFlag,
                                           (float)(series.m_lineStyle.m_dWidth),
                                           series.m_lineStyle.m_enumPattern,
                                           series.m_lineStyle.m_iPatternScale,
                                           series.m_lineStyle.m_enumAntiAliasing,
                                           series.m_lineStyle.qqfef.ToArgb(),
                                           series.m_lineStyle.qqfeq,
                                           false,
                                           continueLine,
                                           breakIndices,
                                           ref series.qqgcb);
                                        }
                                        else // Still draws line but with intersected points
                                        {
                                            PointFloat[] splitPoints = eexgm.gdxoa(points);
                                            int[] splitIndices = eexgm.gdxoc(breakIndices);

                                            m_rd.MakeLineDrawData(
                                           splitPoints,
                                           lineFlag,
                                           (float)(series.m_lineStyle.m_dWidth),
                                           series.m_lineStyle.m_enumPattern,
                                           series.m_lineStyle.m_iPatternScale,
                                           series.m_lineStyle.m_enumAntiAliasing,
                                           series.m_lineStyle.qqfef.ToArgb(),
                                           series.m_lineStyle.qqfeq,
                                           true,
                                           continueLine,
                                           splitIndices,
                                           ref series.qqgcb);
                                        }
                                    }

                                    if (section == 0)
                                    {
                                        // After the piece is added to the store or list, qqgcb is
                                        // cleared. The stored reference is then not disposed by
                                        // DisposeAndNull at the start of the next call.
                                        series.qqgbz[i_line_store_array_index].AddDrawData(series.qqgcb);
                                    }
                                    else
                                    {
                                        series.qqgca.Add(series.qqgcb);
                                    }
                                    series.qqgcb = null;
                                }
                            }
                            else if (axis.qqgtn)
                            {
                                // undo
                                series.qqfwj = previousLineShift;
                                // A segment that is not processed restores the snapshot, but only
                                // when axis.qqgtn is set.
                                series.qqfwb = previousLineCount;
                                series.qqgch = previousX;
                            }
                        }
                        // When no segment had two or more points and qqgcv is not set, the
                        // snapshot is restored and lineChanged is cleared, so the combine step
                        // below is skipped unless scrollAll is set.
                        if (!anySegmentDrawn && !series.qqgcv)
                        {
                            // undo
                            series.qqfwb = previousLineCount;
                            series.qqgch = previousX;
                            series.qqfwj = previousLineShift;
                            lineChanged = false;
                        }
                    }
                    else if (!series.qqgcv)
                    {
                        // undo
                        series.qqfwb = previousLineCount;
                        // The same restore happens when ycggl returns null or an empty list.
                        series.qqgch = previousX;
                        series.qqfwj = previousLineShift;
                        lineChanged = false;
                    }
                }
                else
                {
                    // scroll
                    if (axis.qqgtn)
                    {
                        if (axis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            // The shift is the difference of mhwpr between the previous and
                            // current visible minimum. For example, 100 and 90 give 10. The
                            // whole-line block below replaces it whenever previousX is not
                            // Double.MinValue.
                            shift = axis.mhwpr(previousVisibleXMin, false) - axis.mhwpr(visibleXMin, false);
                            if (series.m_bScrollModeShiftPixelRounding)
                            {
                                shift = GetScrollModeShiftPixelRounding(series, shift);
                            }
                        }

                        scrollAll = true;
                        shiftOnly = true;
                    }
                }

                // whole line
                if (scrollAll)
                {
                    if (axis.qqgtn && axis.m_enumScrollMode == XAxisScrollMode.Scrolling && previousX != Double.MinValue)
                    {
                        // The whole-line shift runs from the stored line xMax to the new xMax and
                        // is added to the accumulated shift qqfwj.
                        shift = axis.mhwpr(series.qqgbp, false) - axis.mhwpr(xMax, false);
                        series.qqgcj = pixelOffset;
                        if (series.m_bScrollModeShiftPixelRounding)
                        {
                            shift = GetScrollModeShiftPixelRounding(series, shift);
                        }
                        series.qqfwj += shift;
                        // When the store holds a single piece, the saved segment end moves with
                        // it. The first-segment snap above then keeps matching the shifted line.
                        if (series.qqgbz[i_line_store_array_index].ocxvy.Count == 1)
                        {
                            series.qqgcg += shift;
                        }
                    }
                }

                // Line pieces are merged when lines changed, when a whole shift is pending, or
                // when both lineFlag and qqgcv are set.
                if (lineChanged || scrollAll || lineFlag && series.qqgcv)
                {
                    if (section == 0)
                    {
                        DrawData combined = null;
                        if (axis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (shiftOnly)
                            {
                                // When only shifting, ShiftDataX moves the stored pieces and hlsyb
                                // is applied to the store entry with the same shift.
                                combined = m_rd.ShiftDataX(series.qqgbz[i_line_store_array_index].ocxvy, shift);
                                series.hlsyb(i_line_store_array_index, shift);
                            }
                            else
                            {
                                // For line style eexeg.nyjwf wider than 1, the third
                                // CombineDrawData argument is the opposite of the data breaking
                                // setting. Otherwise it is true.
                                if (series.m_lineStyle.qqfeq == eexeg.nyjwf && series.m_lineStyle.m_dWidth > 1)
                                {
                                    combined = m_rd.CombineDrawData(series.qqgbz[i_line_store_array_index].ocxvy, shift, !series.m_dataBreaking.m_bEnabled);
                                }
                                else
                                {
                                    combined = m_rd.CombineDrawData(series.qqgbz[i_line_store_array_index].ocxvy, shift, true);
                                }
                                series.hlsyb(i_line_store_array_index, shift);
                            }

                            // The merged result is added back to the store as its current draw
                            // data.
                            if ((object)combined != null)
                            {
                                series.qqgbz[i_line_store_array_index].AddDrawData(combined);
                                combined = null;
                            }
                        }
                        else
                        {
                            // Outside scrolling mode the pieces are merged in place without a
                            // shift. A vertex buffer is used only for a solid line in sweeping
                            // mode with more than one page.
                            bool useVertexBuffer = series.m_lineStyle.m_enumPattern == LinePattern.Solid &&
                                 (axis.m_enumScrollMode == XAxisScrollMode.Sweeping && pageCount > 1);

                            DrawData firstDrawData = null;
                            if (series.qqgbz[i_line_store_array_index].ocxvy.Count > 1)
                            {
                                combined = m_rd.CombineDrawData(series.qqgbz[i_line_store_array_index].ocxvy, false, true);
                                series.qqgbz[i_line_store_array_index].ocxvy.Clear();
                                if ((object)combined != null)
                                {
                                    series.qqgbz[i_line_store_array_index].AddDrawData(combined);
                                }
                            }
                            // After merging, the first entry is the combined line. It is the one
                            // sent to the vertex buffer.
                            if (series.qqgbz[i_line_store_array_index].ocxvy.Count > 0) // combined line is also in list to render
                            {
                                firstDrawData = series.qqgbz[i_line_store_array_index].ocxvy[0];
                            }
                            // When the first entry is too big for a vertex buffer, the vertex
                            // buffer is not used and any existing buffer is disposed.
                            if (useVertexBuffer && m_rd.IsDrawDataTooBigForVertexBuffer(firstDrawData))
                            {
                                useVertexBuffer = false;
                                if (series.qqgcm != null)
                                {
                                    m_rd.DisposeVertexBuffer(ref series.qqgcm);
                                    series.qqgcm = null;
                                }
                            }
                            if (useVertexBuffer && series.qqgbz[i_line_store_array_index].ocxvy.Count > 0)
                            {
                                // The buffer is refilled from the first entry and reused when it
                                // already exists. A value is also written to qqfzy through the out
                                // argument.
                                series.qqgcm = m_rd.StoreVertexBufferDataFromVertices(series.qqgcm, firstDrawData, true, out series.qqfzy);
                            }
                        }
                    }
                    else // y
                    {
                        DrawData combinedY = null;
                        if (axis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            // The Y section keeps its line pieces in the plain list qqgca. The
                            // merged result is appended to that list.
                            combinedY = m_rd.CombineDrawData(series.qqgca, shift, true);
                        }
                        else
                        {
                            combinedY = m_rd.CombineDrawData(series.qqgca, false, true);
                        }

                        if ((object)combinedY != null)
                        {
                            series.qqgca.Add(combinedY);
                        }
                    }
                }

                // qqgbp stores this xMax for the next call's comparison and for its whole-line and
                // first-segment shifts.
                series.qqgcb = null;
                //next
                series.qqgbp = xMax;
            }

            // Point
            //----------------------------------------------------------------------
            if (series.m_bPointsVisible)
            {
                bool usePixelTexture = false;
                bool pointsShiftOnly = false;
                // The point count, X and shift are kept so that qqgci can be restored when the
                // rebuild leaves the count unchanged.
                int previousPointCount = series.qqgbr;
                previousX = series.qqgbo;

                float previousPointShift = series.qqgci;

                bool pointsChanged = false;
                bool pointsScrolled = false;
                if (section == 0 & rebuildX || section == 1 & rebuildY)
                {
                    int[] pointColors;
                    PointFloat[] pointCoords;
                    // iClear is 1 when the section 0 point store is empty and 3 when the section 1
                    // list qqgce is empty. The line part uses 2 for the second case.
                    int iClear = 0;
                    if (section == 0)
                    {
                        if (series.qqgcd[i_line_store_array_index].ocxvy.Count == 0)
                        {
                            iClear = 1;
                        }
                    }
                    else
                    {
                        if (series.qqgce.Count == 0)
                        {
                            iClear = 3;
                        }
                    }
                    // ycggm returns the point coordinates for the visible range and one color per
                    // point through pointColors.
                    pointCoords = series.ycggm(visibleXMin, xMax, dsuza, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, section, xReference, iClear, pixelOffset, out pointColors);

                    // The store index is taken again after ycggm. The point stores are addressed
                    // with this value, which can differ from the one used by the line part.
                    i_line_store_array_index = series.hlszc();

                    pointsChanged = !(series.qqgbr == previousPointCount);

                    if (series is FreeformPointLineSeries) pointsChanged = true;

                    if (axis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                    {
                        // The pixel texture path is only used in scrolling mode with LotsOfPixels
                        // optimization, and only when the points are not highlighted.
                        usePixelTexture = series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels;
                    }

                    if (pointsChanged)
                    {
                        // shift move if needed
                        if (axis.qqgtn && previousX != Double.MinValue && !series.m_bLineVisible && axis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            // Only when lines are hidden does the point part compute its own
                            // shift. Otherwise the shift left by the line part is kept.
                            shift = axis.mhwpr(previousX, false) - previousPointShift;
                            if (series.m_bScrollModeShiftPixelRounding)
                            {
                                shift = GetScrollModeShiftPixelRounding(series, shift);
                            }
                        }

                        PointColoringTarget coloringTarget = default(PointColoringTarget);
                        if (series is IPerPointColoredSeries)
                        {
                            // coloringTarget stays at its default unless the series implements
                            // per-point coloring. The default value disables the per-point
                            // highlight blend below.
                            coloringTarget = (series as IPerPointColoredSeries).PointColoringTaget;
                        }

                        if (pointCoords != null)
                        {
                            if (series.m_pointStyle.m_enumShape == Shape.Bitmap)
                            {
                                // The bitmap texture for the point shape is created when its id is
                                // negative or the device reports it disposed.
                                if (series.m_pointStyle.qqfdx < 0 || m_rd.IsTextureDisposed(series.m_pointStyle.qqfdx))
                                {
                                    series.m_pointStyle.qqfdx = m_rd.CreateTexture(series.m_pointStyle.qqfdy, series.m_pointStyle.m_iBitmapAlphaLevel);
                                }
                            }

                            DrawData.DisposeAndNull(ref series.qqgcc);

                            // Pixels optimization always renders as pixels. LotsOfPixels renders
                            // as pixels only outside scrolling mode, because in scrolling mode the
                            // non-highlighted path uses the pixel texture instead.
                            bool renderAsPixels = series.m_pointsOptimization == PointsRenderOptimization.Pixels ||
                                            series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels &&
                                            axis.m_enumScrollMode != XAxisScrollMode.Scrolling;

                            // highlight
                            if (series.IsHighlighted())
                            {
                                ColorRD fillColor = series.m_pointStyle.qqfdz; //color
                                ColorRD borderColor = series.m_pointStyle.qqfea; // border color
                                ColorRD backColor = series.m_pointStyle.qqffr; // back

                                series.qqfem = true;
                                ColorRD highlightColor;
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    dsuyx++;
                                    highlightColor = dsuyf;
                                }
                                else
                                {
                                    highlightColor = ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);
                                }

                                // Fill, border and back colors are each blended 50 with the chosen
                                // highlight color.
                                fillColor = series.m_pointStyle.qqfdz.CalculateGradient(highlightColor, 50);
                                borderColor = series.m_pointStyle.qqfea.CalculateGradient(highlightColor, 50);
                                backColor = series.m_pointStyle.qqffr.CalculateGradient(highlightColor, 50);

                                //match data point colors
                                if (coloringTarget != default(PointColoringTarget))
                                {
                                    int highlightArgb = highlightColor.ToArgb();
                                    // Above 100000 points the color blend runs in Parallel.For.
                                    // Each iteration writes only its own index, so the result
                                    // matches the sequential loop.
                                    if (100000 < pointColors.Length)
                                    {
                                        Parallel.For(0, pointColors.Length, eexgo.kdxmq,
                                            i => pointColors[i] = ExtensionsClass.xcxbc(pointColors[i], highlightArgb, 50));
                                    }
                                    else
                                    {
                                        for (int i = 0; i < pointColors.Length; i++)
                                        {
                                            pointColors[i] = ExtensionsClass.xcxbc(pointColors[i], highlightArgb, 50);
                                        }
                                    }
                                }

                                // The shape data from the point style gets the three blended
                                // colors in place of its own before the shapes are made.
                                PointShapeData shapeData = ExtensionsClass.xcxfr(series.m_pointStyle);
                                shapeData.color1 = fillColor.ToArgb();
                                shapeData.color2 = borderColor.ToArgb();
                                shapeData.color3 = backColor.ToArgb();

                                m_rd.MakeShapeListDrawData(ref series.qqgcc, pointCoords, shapeData,
                                        !series.m_bUserInteraction, renderAsPixels, pointColors, coloringTarget);
                            }
                            else
                            {
                                // Highlight disabled
                                series.qqfem = false;
                                if (usePixelTexture)
                                {
                                    // tile
                                    RectangleRD tileRect;
                                    if (section == 0)
                                    {
                                        // The tile is the part of the axis section rectangle
                                        // (qqgtj or qqgtk) that lies inside qqfll, widened by one
                                        // pixel in each direction.
                                        tileRect = RectangleRD.Intersect(axis.qqgtj, m_viewXY.qqfll);
                                    }
                                    else
                                    {
                                        tileRect = RectangleRD.Intersect(axis.qqgtk, m_viewXY.qqfll);
                                    }

                                    // extra pixel
                                    tileRect.Width += 1.0f;
                                    tileRect.Height += 1.0f;

                                    // The coordinates become an on/off pixel map in qqgcq. The old
                                    // texture id goes through xcxem by ref before a new texture is
                                    // made in the fill color, and qqgcr keeps the truncated tile
                                    // width.
                                    series.qqgcq = m_rd.CoordsToOnOffPixels(pointCoords, section, tileRect);
                                    ExtensionsClass.xcxem(this, ref series.qqgck);
                                    series.qqgck = m_rd.CreateTexture(series.qqgcq, series.m_pointStyle.qqfdz, tileRect);
                                    series.qqgcr = (int)(tileRect.Width);
                                }
                                else
                                {
                                    //combine
                                    m_rd.MakeShapeListDrawData(ref series.qqgcc, pointCoords,
                                        ExtensionsClass.xcxfr(series.m_pointStyle), !series.m_bUserInteraction, renderAsPixels, pointColors, coloringTarget);
                                }
                            }
                        }
                    }
                    else if (axis.qqgtn)
                    {
                        // undo
                        series.qqgci = previousPointShift;
                    }
                }
                else
                {
                    // scroll
                    if (axis.qqgtn)
                    {
                        if (!series.m_bLineVisible && axis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            // Points scroll on their own only when lines are hidden. qqgci
                            // accumulates the unrounded shift, and the rounding is applied only to
                            // the shift used below.
                            shift = axis.mhwpr(series.m_stat.VisibleXMin, false) - axis.mhwpr(visibleXMin, false);
                            series.qqgci += shift;
                            if (series.m_bScrollModeShiftPixelRounding)
                            {
                                shift = GetScrollModeShiftPixelRounding(series, shift);
                            }
                            pointsScrolled = true;
                        }
                        pointsShiftOnly = true;
                        scrollAll = true;
                    }
                }

                if (scrollAll && axis.qqgtn && axis.m_enumScrollMode == XAxisScrollMode.Scrolling && series.m_bLineVisible == false)
                {
                    // When lines are hidden, the whole point shift runs from the stored point xMax
                    // to the new xMax and replaces the scroll shift above. qqgcj is updated only
                    // after a scroll.
                    shift = axis.mhwpr(series.qqgbq, false) - axis.mhwpr(xMax, false);
                    if (pointsScrolled)
                    {
                        series.qqgcj = pixelOffset;
                    }
                    if (series.m_bScrollModeShiftPixelRounding)
                    {
                        shift = GetScrollModeShiftPixelRounding(series, shift);
                    }
                }

                // Shape pieces are merged only while no pixel texture is held (qqgck negative).
                // When a texture exists, its pixels stand in for the merged shapes.
                if ((pointsChanged || scrollAll) && 0 > series.qqgck)
                {
                    if (section == 0)
                    {
                        DrawData combined = null;
                        if ((object)series.qqgcc != null)
                        {
                            // The new shapes are added to the store first, so the merge or shift
                            // below includes them.
                            series.qqgcd[i_line_store_array_index].AddDrawData(series.qqgcc);
                        }

                        if (axis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (pointsShiftOnly)
                            {
                                // When only shifting, the stored point pieces are moved without
                                // recombination.
                                combined = m_rd.ShiftDataX(series.qqgcd[i_line_store_array_index].ocxvy, shift);
                            }
                            else
                            {
                                combined = m_rd.CombineDrawData(series.qqgcd[i_line_store_array_index].ocxvy, shift, true);
                            }
                        }
                        else
                        {
                            combined = m_rd.CombineDrawData(series.qqgcd[i_line_store_array_index].ocxvy, false, true);
                        }

                        if ((object)combined != null)
                        {
                            series.qqgcd[i_line_store_array_index].AddDrawData(combined);
                        }
                    }
                    else // y
                    {
                        if ((object)series.qqgcc != null)
                        {
                            // The Y section keeps points in the list qqgce. The new piece and the
                            // merged result are appended there.
                            series.qqgce.Add(series.qqgcc);
                        }
                        DrawData combinedY = null;
                        if (axis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            combinedY = m_rd.CombineDrawData(series.qqgce, shift, true);
                        }
                        else
                        {
                            combinedY = m_rd.CombineDrawData(series.qqgce, false, true);
                        }

                        if ((object)combinedY != null)
                        {
                            series.qqgce.Add(combinedY);
                        }
                    }
                    // The store now holds qqgcc, so the working reference is cleared and the next
                    // rebuild does not dispose it.
                    series.qqgcc = null;
                }
                // qqgbq stores this xMax for the next call's xMax comparison and point shift.
                series.qqgbq = xMax;
            }

            // This minimum is the previous value the next call scrolls from. It is written only
            // when no early return above was taken.
            series.m_stat.VisibleXMin = visibleXMin;
        }

        #endregion
    }
}
