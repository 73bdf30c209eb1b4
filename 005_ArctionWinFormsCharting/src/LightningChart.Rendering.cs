/*
 * Draws X axes with their grids, ticks and labels, and then the line series cursors with their
 * tracking markers, for the XY view of the chart control. r1_RenderAxes walks the axes by index
 * over parallel collections (dsvgi for axes, dsvgr for axis coordinates, dsvgk to dsvgp for
 * alignment values). For each drawing pass it sets a clip on dsvhe, calls khsbc to draw and
 * collect label items, and flushes those items through dsvhe.oawkq. In sweeping scroll mode an
 * axis can be drawn in two parts, with the second part's range shifted by one data range.
 * RenderLineSeriesCursors draws the cursors assigned to one X axis and solves Y positions on
 * tracked series for the hair-cross and point styles. It also stores marker rectangles in each
 * cursor's qqfjs. Both methods read the clip with dsvhe.oawkr and set it back after drawing with a
 * narrower one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting
{
    #region class LightningChart
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
        #region ViewXY rendering

        // Draw axes and grids and prepare texts for labels.
        void r1_RenderAxes()
        {
            #region Set state variables

            // None of these three flags is reassigned in this method, so every khsbc call below
            // gets the same grid and first-set values.
            bool bGridsBehindData = true;

            bool bGridsAfterData = false;

            bool bFirstSet = true;

            #endregion

            // qqflc is emptied at the start of every render and then gets the scale break label
            // items appended axis by axis, so items from the previous frame are not kept.
            m_viewXY.qqflc.Clear();

            // Tick label items from every X axis collect here and are drawn in one batch only
            // after the loop, with the clip set to dsvhi.
            var tickListX = new List<BatchTextDrawItem>();
            var tickListY = new List<BatchTextDrawItem>();
            var scaleBreakLabels = new List<BatchTextDrawItem>();

            //save orig clip:
            var origClip = dsvhe.oawkr();

            // j indexes dsvgi and dsvgr together with the alignment lists read at the end of the
            // loop, so those collections must each have an entry for every index below dsvgq.
            for (int j = 0; j < dsvgq; ++j)
            {
                AxisX axisX = dsvgi[j];
                
                // The axis coordinate from dsvgr is passed unchanged to every khsbc pass for this
                // axis, whether it draws the full axis, one sweep part or one range.
                float coordAxis = dsvgr[j];

                if(axisX != null)
                {
                    axisX.ylogk(m_viewXY);
                }

                // The labels-rising flag is computed once per axis and reused by every pass for
                // that axis.
                bool bLabelsRising = axisX.qtbcd(m_viewXY);

                if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    // Determine state. (Is full axis visible right now.. state 1 or partial.. state 2)
                    int iXScrollingState = 1;
                    double dDataRange = axisX.m_dMaximum - axisX.m_dMinimum;
                    double dGap = axisX.m_dSweepingGapPercents * dDataRange / 100.0;
                    // The axis counts as partly swept once the scroll position passes the maximum
                    // minus the gap. Example: minimum 0, maximum 100 and a gap of 10 percent give
                    // dGap 10. A scroll position of 80 stays in state 1, while 150 is above 90 and
                    // selects state 2.
                    if (axisX.m_dScrollPos > axisX.m_dMaximum - dGap) iXScrollingState = 2;

                    if (iXScrollingState == 1)
                    {
                        // Full data axis.
                        // - Render axis normally.
                        dsvhe.oawks(dsvhi);

                        // In state 1 the whole axis is drawn in one pass with part index 0 over
                        // its own minimum and maximum. Labels collect in this local list and are
                        // drawn right after the call.
                        var list = new List<BatchTextDrawItem>();
                        khsbc(
                            axisX,
                            0,
                            iXScrollingState,
                            coordAxis, m_viewXY.qqflk.Height, 0,
                            axisX.m_dMinimum,
                            axisX.m_dMaximum,
                            bFirstSet,
                            bLabelsRising,
                            bGridsBehindData, bGridsAfterData,
                            true,
                            ref list,
                            ref tickListX,
                            ref scaleBreakLabels,
                            null);

                        // The labels are drawn while the clip is still dsvhi, the clip set just
                        // before khsbc.
                        if (list.Count > 0)
                        {
                            dsvhe.oawkq(list);
                        }

                        // The collected scale break label items are copied into the view's qqflc
                        // list rather than drawn here.
                        if (0 < scaleBreakLabels.Count)
                        {
                            m_viewXY.qqflc.AddRange(scaleBreakLabels);
                        }

                        //don't need this list any more:
                        ExtensionsClass.xcxdm(list);
                    }
                    else
                    {
                        // scrollMax is the value where part A, the remainder of the previous
                        // sweep, begins. With minimum 0, maximum 100, gap 10 and scroll position
                        // 150, it is 150 - 100 + 10 = 60.
                        double scrollMax = axisX.m_dScrollPos - dDataRange + dGap;
                        // The gap is converted to pixels from the plot width between the margins.
                        // Example: dsuza 1000 and margins of 50 each give 900 * 10 / 100 = 90
                        // pixels.
                        int scrollGap = MathRoutines.RoundToInt((double)(dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100.0);
                        RectangleRD rectVp = m_viewXY.qqflk;

                        // For a reversed axis, part A runs from one pixel left of the viewport to
                        // the pixel of scrollMax, less the left margin. Otherwise it runs from the
                        // pixel of scrollMax to the right margin, plus one pixel. mhwpr maps the
                        // value to a pixel X here.
                        if (axisX.m_bReversed)
                        {
                            // Axis A.
                            axisX.qqgtj.X = rectVp.X - 1;
                            axisX.qqgtj.Width = (float)MathRoutines.RoundToInt(axisX.mhwpr(scrollMax, false, null) - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            // Axis A.
                            axisX.qqgtj.X = (float)MathRoutines.RoundToInt(axisX.mhwpr(scrollMax, false, null));
                            axisX.qqgtj.Width = dsuza - m_viewXY.m_iMarginRight - axisX.qqgtj.X + 1;
                        }

                        // A zero or negative width means part A has no visible area, so its pass
                        // is skipped entirely and qqgtj keeps the computed X and Width.
                        if (axisX.qqgtj.Width > 0)
                        {
                            // Part A spans the full control height, so the clip set from qqgtj
                            // limits drawing only horizontally.
                            axisX.qqgtj.Y = 0;
                            axisX.qqgtj.Height = dsuyz;

                            var list = new List<BatchTextDrawItem>();

                            dsvhe.oawks(axisX.qqgtj);

                            // Part A is drawn with part index 0 and scrolling state 2 over the
                            // axis's own minimum and maximum, clipped to qqgtj.
                            khsbc(
                                axisX,
                                0,
                                iXScrollingState,
                                coordAxis, m_viewXY.qqflk.Height, 0,
                                axisX.m_dMinimum,
                                axisX.m_dMaximum,
                                bFirstSet,
                                bLabelsRising,
                                bGridsBehindData, bGridsAfterData,
                                true,
                                ref list,
                                ref tickListX,
                                ref tickListY,
                                null);

                            if (list.Count > 0)
                            {
                                // The part A rectangle is saved so the clip can be widened only
                                // for drawing labels. A reversed axis gets its clip extended from
                                // X 0 to include the left margin, and a normal axis up to the
                                // control's right edge dsuza, so labels near the edge can reach
                                // into the margin.
                                int width = (int)axisX.qqgtj.Width;
                                int horizontalLocation = (int)axisX.qqgtj.X;

                                if (axisX.m_bReversed)
                                {
                                    axisX.qqgtj.Width = m_viewXY.m_iMarginLeft + width;
                                    axisX.qqgtj.X = 0;
                                }
                                else
                                {
                                    axisX.qqgtj.Width = dsuza - horizontalLocation;
                                }

                                dsvhe.oawks(axisX.qqgtj);
                                dsvhe.oawkq(list);

                                // X and Width are restored after the labels are drawn, so qqgtj
                                // again holds the part A rectangle that was used for khsbc.
                                axisX.qqgtj.X = horizontalLocation;
                                axisX.qqgtj.Width = width;
                            }
                            // The clip is reset to RectangleRD.Empty after each sweep part, and
                            // the label list is passed to ExtensionsClass.xcxdm once it has been
                            // drawn.
                            dsvhe.oawks(RectangleRD.Empty);
                            ExtensionsClass.xcxdm(list);
                        }

                        // Axis B.
                        bool aborted = false;

                        // Part B, the new sweep, ends at the pixel of scrollPos minus one data
                        // range. With scroll position 150 on a 0 to 100 axis that is value 50,
                        // which leaves a gap of 10 up to part A at 60.
                        if (axisX.m_bReversed)
                        {
                            int horCoordAxis = MathRoutines.RoundToInt(axisX.mhwpr((axisX.m_dScrollPos - dDataRange), false, null));

                            axisX.qqgtk.X = horCoordAxis;
                            // If the gap would pass the viewport's left edge, part B keeps its X
                            // at the sweep pixel and its width becomes the viewport width minus
                            // the gap. aborted then stops the label clip from being widened later.
                            if (horCoordAxis - scrollGap < rectVp.Left)
                            {
                                axisX.qqgtk.Width = rectVp.Right - rectVp.Left - scrollGap;
                                aborted = true;
                            }
                            else
                            {
                                axisX.qqgtk.Width = rectVp.Right - horCoordAxis;
                            }
                        }
                        else
                        {
                            // In the normal direction, a sweep pixel whose gap would pass the
                            // right margin sets part B's width to the plot width minus the gap.
                            // qqgtk.X is not assigned on this path, so it keeps the value it
                            // already held.
                            int horCoordAxis = MathRoutines.RoundToInt(axisX.mhwpr((axisX.m_dScrollPos - dDataRange), false, null));
                            if (horCoordAxis + scrollGap > dsuza - m_viewXY.m_iMarginRight)
                            {
                                axisX.qqgtk.Width = dsuza - scrollGap - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                aborted = true;
                            }
                            else
                            {
                                // Otherwise part B runs from one pixel left of the viewport up to
                                // the sweep pixel.
                                axisX.qqgtk.X = rectVp.X - 1;
                                axisX.qqgtk.Width = horCoordAxis - axisX.qqgtk.X;
                            }
                        }

                        // When part B has no positive width, nothing is drawn for it.
                        if (axisX.qqgtk.Width > 0)
                        {
                            var list = new List<BatchTextDrawItem>();

                            axisX.qqgtk.Y = 0;
                            axisX.qqgtk.Height = dsuyz;
                            dsvhe.oawks(axisX.qqgtk);

                            // Part B uses part index 1 and a range shifted by one data range, so a
                            // 0 to 100 axis labels this part 100 to 200.
                            khsbc(
                                axisX,
                                1,
                                iXScrollingState,
                                coordAxis, m_viewXY.qqflk.Height, 0,
                                axisX.m_dMinimum + dDataRange,
                                axisX.m_dMaximum + dDataRange,
                                bFirstSet,
                                bLabelsRising,
                                bGridsBehindData, bGridsAfterData,
                                true,
                                ref list,
                                ref tickListX,
                                ref scaleBreakLabels,
                                null);
                            
                            if (list.Count > 0)
                            {
                                int width = (int)axisX.qqgtk.Width;
                                int horizontalLocation = (int)axisX.qqgtk.X;

                                // The label clip is widened only when part B was not clipped by
                                // the gap check. It extends to the right edge for a reversed axis,
                                // and from X 0 including the left margin otherwise.
                                if (axisX.m_bReversed)
                                {
                                    if (!aborted)
                                        axisX.qqgtk.Width = dsuza - horizontalLocation;
                                }
                                else
                                {
                                    if (!aborted)
                                    {
                                        axisX.qqgtk.X = 0;
                                        axisX.qqgtk.Width = m_viewXY.m_iMarginLeft + width;
                                    }
                                }

                                dsvhe.oawks(axisX.qqgtk);
                                dsvhe.oawkq(list);

                                // Restoring X and Width leaves qqgtk holding the part B rectangle
                                // rather than the widened label clip.
                                axisX.qqgtk.X = horizontalLocation;
                                axisX.qqgtk.Width = width;
                            }

                            dsvhe.oawks(RectangleRD.Empty);
                            ExtensionsClass.xcxdm(list);
                        }
                    }
                }
                else
                {
                    // Axis that scrolls normally.
                    axisX.qqgtj = m_viewXY.qqfll;

                    // For a non-sweeping axis, labels from every range pass, or from the single
                    // pass, collect in tmpList and are drawn once after the passes.
                    var tmpList = new List<BatchTextDrawItem>();

                    // No clip rectangle is set for the passes of a non-sweeping axis: the clip is
                    // RectangleRD.Empty, the same value used for the reset after each sweep part.
                    dsvhe.oawks(RectangleRD.Empty);

                    // Render ranges?
                    if (axisX.qqgto.olkpl != null && 0 < axisX.qqgto.olkpl.Count)
                    {
                        // Each range in olkpl is drawn as its own pass over that range's acfog and
                        // acfoh values, with the range object passed as the last argument.
                        for (int i = 0; i < axisX.qqgto.olkpl.Count; ++i)
                        {
                            var range = axisX.qqgto.olkpl[i];

                            // qqgtl holds the index of the range being drawn while khsbc runs.
                            // After the loop it keeps the last index.
                            axisX.qqgtl = i;
                            khsbc(
                                axisX,
                                0,
                                1,
                                coordAxis, m_viewXY.qqflk.Height, 0,
                                range.acfog,
                                range.acfoh,
                                bFirstSet,
                                bLabelsRising,
                                bGridsBehindData, bGridsAfterData,
                                true,
                                ref tmpList,
                                ref tickListX,
                                ref scaleBreakLabels,
                                range);

                        }

                        //Update scale break style and visuals
                        float startPos = 0, endPos = 0;
                        ScaleBreak startBreak = null, endBreak = null;
                        // mhwqn fills the start and end breaks and positions through its ref
                        // arguments. Only the start break is used afterwards, and khsbd is called
                        // only when that break exists and its style is not None.
                        axisX.mhwqn(ref startBreak, ref endBreak, ref startPos, ref endPos);
                        if (startBreak != null && startBreak.m_style != ScaleBreakStyle.None)
                        {
                            khsbd(axisX, null, startBreak);
                        }
                    }
                    else
                    {
                        // Usual axis without ranges.
                        khsbc(
                            axisX,
                            0,
                            1,
                            coordAxis, m_viewXY.qqflk.Height, 0,
                            axisX.m_dMinimum,
                            axisX.m_dMaximum,
                            bFirstSet,
                            bLabelsRising,
                            bGridsBehindData, bGridsAfterData,
                            true,
                            ref tmpList,
                            ref tickListX,
                            ref scaleBreakLabels,
                            null);
                    }
                    // The clip is still RectangleRD.Empty when the collected labels are drawn
                    // below.
                    dsvhe.oawks(RectangleRD.Empty);

                    //draw the label strings:
                    if (tmpList.Count > 0)
                    {
                        dsvhe.oawkq(tmpList);
                    }

                    // As in the sweeping branch, the scale break label items go to qqflc instead
                    // of being drawn here.
                    if (0 < scaleBreakLabels.Count)
                    {
                        m_viewXY.qqflc.AddRange(scaleBreakLabels);
                    }

                    //don't need this list any more:
                    ExtensionsClass.xcxdm(tmpList);
                }

                // When dsvgs is set, alignment values for axis j are copied from the parallel
                // lists. Title, units and tick values are applied only when their list is
                // non-empty and the target object exists. dsvgk and dsvgn are indexed with no
                // count check, so they need an entry for each axis.
                if (this.dsvgs)
                {
                    // Alignment adjustment.
                    if (this.dsvgl.Count != 0 && axisX.m_title != null) axisX.m_title.m_enumVertAlign = this.dsvgl[j];
                    if (this.dsvgm.Count != 0 && axisX.m_units != null) axisX.m_units.m_enumVertAlign = this.dsvgm[j];
                    axisX.m_enumLabelsPos = this.dsvgk[j];
                    axisX.m_enumAlignment = this.dsvgn[j];
                    if (this.dsvgo.Count != 0 && axisX.m_majorTickStyle != null) axisX.m_majorTickStyle.m_enumAlignment = this.dsvgo[j];
                    if (this.dsvgp.Count != 0 && axisX.m_minorTickStyle != null) axisX.m_minorTickStyle.m_enumAlignment = this.dsvgp[j];
                }

                // Each axis's draw data is freed once all of its passes and alignment updates are
                // done.
                axisX.FreeDrawData();
            }

            // Tick labels from all axes are drawn together after the loop under the dsvhi clip.
            // After that the clip read at the start of the method is put back.
            dsvhe.oawks(dsvhi);
            if (tickListX.Count > 0)
            {
                dsvhe.oawkq(tickListX);
            }
            ExtensionsClass.xcxdm(tickListX);

            //restore orig clip:
            dsvhe.oawks(origClip);
        }

        #endregion

        #region Rendering general
        // Render line series cursors.
        private void RenderLineSeriesCursors(
            Axes.AxisX xAxis,
            double dMinimum, double dMaximum,
            bool bBehind,
            int iRangeIndex)
        {

            // A null or empty cursor list makes begin zero, and the method returns before drawing
            // anything.
            int begin = this.m_viewXY.m_listCursors != null ? this.m_viewXY.m_listCursors.Count : 0;
            if(begin < 1)
            {
                return;
            }
            // Cursors are walked from the last to the first, so later cursors in the list are
            // drawn first.
            for (int i = begin - 1; i >= 0; i--)
            {
                Views.ViewXY.LineSeriesCursor lineSeriesCursor = this.m_viewXY.m_listCursors[i];

                // Only cursors whose m_bBehind matches bBehind are handled. The method therefore
                // draws only one of the two layers per call, the one chosen by bBehind.
                if(lineSeriesCursor.m_bBehind == bBehind)
                {
                    if (lineSeriesCursor != null) lineSeriesCursor.ylogk(this.m_viewXY);

                    // An unassigned cursor gets its axis from m_iAssignXAxisIndex when that index
                    // is inside the axis list. An index at or past the list's end leaves qqffl
                    // null, so the check below skips the cursor.
                    if (lineSeriesCursor.qqffl == null && lineSeriesCursor.m_iAssignXAxisIndex >= 0)
                    {
                        if(lineSeriesCursor.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
                        {
                            lineSeriesCursor.qqffl = this.m_viewXY.m_listXAxes[lineSeriesCursor.m_iAssignXAxisIndex];
                        }
                    }

                    // Points for track markers collect here. The list stays empty unless point
                    // tracking adds points, and it is used at the end to rebuild the marker
                    // rectangles.
                    List<PointInt> listCursorsPoints = new List<PointInt>();

                    if (lineSeriesCursor.Visible && lineSeriesCursor.qqffl == xAxis)
                    {
                        float fCoordX = 0f;
                        float fCursorX = 0f;

                        // qqffk chooses whether the cursor's own axis or the axis passed in
                        // converts the cursor value. Both conversions use the dMinimum and
                        // dMaximum given for this pass.
                        if (lineSeriesCursor.qqffk)
                        {
                            fCursorX = lineSeriesCursor.qqffl.mhwpt(lineSeriesCursor.m_dXValue, dMinimum, dMaximum);
                        }
                        else
                        {
                            fCursorX = xAxis.mhwpt(lineSeriesCursor.m_dXValue, dMinimum, dMaximum);
                        }

                        // fCoordX keeps the converted position even if fCursorX is later moved to
                        // a scale break edge, and the built-in solvers use fCoordX.
                        fCoordX = fCursorX;
                        
                        //Cursor is at scale break position.

                        if (ChartTools.wxpmi(fCursorX) && lineSeriesCursor.qqffl.mhwpo(iRangeIndex))
                        {
                            Axes.ScaleBreak startBreak = lineSeriesCursor.qqffl.mhwqp(lineSeriesCursor.m_dXValue);

                            if (startBreak != null)
                            {
                                // The cursor snaps to the nearer break edge, and a tie goes to the
                                // end edge. Example: a break from 10 to 20 and a value of 13 give
                                // distances 3 and 7, so the cursor moves to 10. A value of 15
                                // gives 5 and 5 and moves to 20.
                                if (Math.Abs(startBreak.m_dBegin - lineSeriesCursor.m_dXValue) < Math.Abs(startBreak.m_dEnd - lineSeriesCursor.m_dXValue))
                                {
                                    //closer to begin
                                    fCursorX = lineSeriesCursor.qqffl.mhwpr(startBreak.m_dBegin, false, null);
                                }
                                else
                                {
                                    fCursorX = lineSeriesCursor.qqffl.mhwpr(startBreak.m_dEnd, false, null);
                                }
                            }
                        }

                        // If wxpmi still holds after the snap, the cursor is skipped completely.
                        // Its line is not drawn and its qqfjs rectangles are not rebuilt.
                        if(ChartTools.wxpmi(fCursorX))
                        {
                            continue;
                        }

                        // Series are searched only for the two tracking styles or when snapping is
                        // on. The clip is saved in ca and set to the viewport while hair-cross
                        // lines are drawn.
                        if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking || lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking || lineSeriesCursor.m_bSnapToPoints)
                        {
                            var serieses = this.m_viewXY.GetAllLineSeries();
                            var ca = dsvhe.oawkr();
                            dsvhe.oawks(m_viewXY.qqflk);

                            // These values are shared by ref across the khrza and khryz calls for
                            // every series, so a later series sees what an earlier call left in
                            // them.
                            bool fromDigital = false;
                            double exactXC = 0;
                            double distance = 0;
                            bool found = false;
                            {
                                foreach (var deriva in serieses)
                                {
                                    // Line series count only when visible, tracking-enabled and on
                                    // this X axis. TrackLineSeries can filter them further, and a
                                    // null delegate accepts every series.
                                    if (deriva.m_bVisible && deriva.m_bEnableCursorTracking && deriva.qqffl == xAxis)
                                    {
                                        if (lineSeriesCursor.TrackLineSeries?.Invoke(deriva as SeriesXY.ITrackable) ?? true)
                                        {
                                            float nearestXC2 = fCursorX;

                                            LineSeriesCoordinateSolveResult lsxr = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                                            {
                                                LineSeriesCoordinateSolveResult tmp;
                                                // A SolveYValue delegate replaces the built-in
                                                // solving when it returns a value. A successful
                                                // result moves the X to its NearestX. Without that
                                                // delegate, only high-low and progressive single
                                                // line series solve at fCoordX, and freeform point
                                                // line series keep the NoPointsFound status.
                                                var tmpnullable = lineSeriesCursor.SolveYValue?.Invoke(deriva as SeriesXY.ITrackable);
                                                if (tmpnullable != null)
                                                {
                                                    tmp = tmpnullable.Value;
                                                    lsxr = tmp;
                                                    if (lsxr.SolveStatus == LineSeriesSolveStatus.Success)
                                                    {
                                                        nearestXC2 = lsxr.NearestX;
                                                    }
                                                }
                                                else if (!(deriva is SeriesXY.FreeformPointLineSeries))
                                                {
                                                    if (deriva is SeriesXY.HighLowSeriesBase hlSeries)
                                                    {
                                                        lsxr = ((SeriesXY.ISingleLineSeriesSolveResultReturningSeries)hlSeries).SolveYCoordAtXCoord(fCoordX, false);
                                                    }
                                                    else if (deriva is SeriesXY.ProgressiveSingleLineSeriesBase progSingLineSeries)
                                                    {
                                                        lsxr = ((SeriesXY.ISingleLineSeriesSolveResultReturningSeries)progSingLineSeries).SolveYCoordAtXCoord(fCoordX, false);
                                                    }
                                                }
                                            }

                                            // A series is counted as found and passed to khrza
                                            // only when khryx rejects its nearest X. A fresh
                                            // digital result is created for each series.
                                            if (!khryx(nearestXC2))
                                            {
                                                found = true;

                                                DigitalLineSeriesCoordinateSolveResult dlsxr = new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                                                khrza(xAxis, dMinimum, dMaximum, lineSeriesCursor, listCursorsPoints, ref fromDigital, ref exactXC, lineSeriesCursor.m_dXValue, ref distance, deriva, deriva.m_lineStyle.qqfef, ref nearestXC2, ref lsxr, ref dlsxr, true);
                                            }
                                        }
                                    }
                                }

                                // Sample data block, lite line and digital line series are
                                // combined into one collection and each passed to khryz with the
                                // cursor's X. These calls do not change found.
                                eexez serieses2 = new eexez(m_viewXY.m_listSampleDataBlockSeries);
                                serieses2.coslq(m_viewXY.m_listLiteLineSeries);
                                serieses2.coslq(m_viewXY.m_listDigitalLineSeries);
                                foreach (SeriesXY.BlockSeriesBase deriva in serieses2)
                                {
                                    khryz(xAxis, dMinimum, dMaximum, lineSeriesCursor, listCursorsPoints, fCursorX, ref fromDigital,
                                        ref exactXC, lineSeriesCursor.m_dXValue, ref distance,
                                        deriva, false);
                                }
                            }

                            //Add point for high low series cursor
                            var highSerieses = this.m_viewXY.GetAllHighLowSeries();
                            // High-low series get their own pass, which draws hair-cross lines and
                            // adds point markers directly instead of going through khrza.
                            foreach (var deriva in highSerieses)
                            {
                                if (deriva.m_bVisible && deriva.m_bEnableCursorTracking)
                                {
                                    if (deriva.qqffl == xAxis)
                                    {
                                        float nearestXC = fCursorX;
                                        SeriesXY.ISingleLineSeriesSolveResultReturningSeries solvingSeries = deriva;
                                        var lsxr = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                                        LineSeriesCoordinateSolveResult tmp;
                                        // The SolveYValue delegate is tried first. Only when it
                                        // returns nothing does the series solve itself at fCoordX.
                                        var tmpnullable = lineSeriesCursor.SolveYValue?.Invoke(deriva);
                                        if (tmpnullable != null)
                                        {
                                            tmp = tmpnullable.Value;
                                            lsxr = tmp;
                                            if (lsxr.SolveStatus == LineSeriesSolveStatus.Success)
                                            {
                                                nearestXC = lsxr.NearestX;
                                            }
                                        }
                                        else
                                        {
                                            lsxr = solvingSeries.SolveYCoordAtXCoord(fCoordX, false);
                                        }

                                        if (lsxr.SolveStatus == LineSeriesSolveStatus.Success)
                                        {
                                            bool usedTopInstead = false;

                                            // Snapping moves the X to the solved NearestX. Without
                                            // snapping, a result built from a single point sets
                                            // usedTopInstead, which switches the Y values below to
                                            // those from lgyar.
                                            if (lineSeriesCursor.m_bSnapToPoints)
                                            {
                                                nearestXC = (float)lsxr.NearestX;
                                            }
                                            else if (lsxr.PointCount == 1)
                                            {
                                                usedTopInstead = true;
                                            }

                                            if (!khryx(nearestXC))
                                            {
                                                found = true;
                                                var hlsxr = deriva.qqffm;

                                                float YTop = 0f;
                                                float YBottom = 0f;
                                                // lgyar fills YTop and YBottom and may change
                                                // nearestXC through its ref argument. That nearestXC
                                                // is used as the X of the point markers.
                                                deriva.lgyar(ref nearestXC, lsxr, usedTopInstead, ref YTop, ref YBottom, dMinimum, dMaximum);

                                                //find hairCross pos:
                                                if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking)
                                                {
                                                    // A thin hair cross is one pixel high. Otherwise the
                                                    // line is as thick as the cursor's line style.
                                                    float lineWidth = 1f;
                                                    float YC = 0;
                                                    if(lineSeriesCursor.m_bThinHairCross)
                                                    {
                                                        lineWidth = 1f;
                                                    }
                                                    else
                                                    {
                                                        lineWidth = (float)lineSeriesCursor.m_lineStyle.m_dWidth;
                                                    }

                                                    ColorRD lineCol;
                                                    // With color mixing, the cursor color is blended
                                                    // with the series line color at a factor of 40.
                                                    // Otherwise the cursor color is used alone.
                                                    if (lineSeriesCursor.m_bHairCrossColorMixing)
                                                    {
                                                        lineCol = lineSeriesCursor.m_lineStyle.qqfef.CalculateGradient(deriva.m_lineStyle.qqfef, 40);
                                                    }
                                                    else
                                                    {
                                                        lineCol = lineSeriesCursor.m_lineStyle.qqfef;
                                                    }

                                                    // Area series get one horizontal line at the solved
                                                    // top. Example: CoordTop 100 with width 3 gives 100
                                                    // - 0.5 - 1.5 = 98. A single-point result uses YTop
                                                    // - 0.5 whatever the thickness.
                                                    if (deriva is SeriesXY.AreaSeries)
                                                    {
                                                        if (lineSeriesCursor.m_bThinHairCross)
                                                        {
                                                            YC = lsxr.CoordTop - 0.5f;
                                                        }
                                                        else
                                                        {
                                                            YC = lsxr.CoordTop - 0.5f - lineWidth / 2;
                                                        }

                                                        if(usedTopInstead)
                                                        {
                                                            YC = YTop - 0.5f;
                                                        }

                                                        // The horizontal line is filled as a rectangle from
                                                        // the left margin across the plot width, lineWidth
                                                        // pixels high.
                                                        RectangleRD hRect = new RectangleRD((float)m_viewXY.m_iMarginLeft, YC,
                                                            (float)(dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), lineWidth);

                                                        dsvhe.oawkt(hRect, lineCol);
                                                    }
                                                    else
                                                    {
                                                        // Other high-low series get two horizontal lines.
                                                        // The first is at CoordTop and the second at
                                                        // CoordBottom, or at YBottom and then YTop when
                                                        // usedTopInstead is set. Thick lines are shifted up
                                                        // by half their width so they are centred.
                                                        if (usedTopInstead)
                                                        {
                                                            if (lineSeriesCursor.m_bThinHairCross)
                                                            {
                                                                YC = YBottom;
                                                            }
                                                            else
                                                            {
                                                                YC = YBottom - lineWidth / 2;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if(lineSeriesCursor.m_bThinHairCross)
                                                            {
                                                                YC = lsxr.CoordTop;
                                                            }
                                                            else
                                                            {
                                                                YC = lsxr.CoordTop - lineWidth / 2;
                                                            }
                                                        }

                                                        RectangleRD hRect = new RectangleRD((float)m_viewXY.m_iMarginLeft, YC,
                                                            (float)(dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), lineWidth);

                                                        dsvhe.oawkt(hRect, lineCol);

                                                        if (usedTopInstead)
                                                        {
                                                            if (lineSeriesCursor.m_bThinHairCross)
                                                            {
                                                                YC = YTop;
                                                            }
                                                            else
                                                            {
                                                                YC = YTop - lineWidth / 2;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if(lineSeriesCursor.m_bThinHairCross)
                                                            {
                                                                YC = lsxr.CoordBottom;
                                                            }
                                                            else
                                                            {
                                                                YC = lsxr.CoordBottom - lineWidth / 2;
                                                            }
                                                        }

                                                        // The same rectangle is reused for the second line,
                                                        // with only Y changed.
                                                        hRect.Y = YC;
                                                        dsvhe.oawkt(hRect, lineCol);
                                                    }
                                                }

                                                //find point pos:
                                                if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
                                                {
                                                    // High-low series add a first marker at CoordBottom,
                                                    // or at YTop for a single point. Every tracked
                                                    // series then adds a marker at CoordTop or YBottom.
                                                    // An area series therefore gets only one marker.
                                                    float yPos = lsxr.CoordBottom;

                                                    if (deriva is SeriesXY.HighLowSeries)
                                                    {
                                                        if (usedTopInstead)
                                                        {
                                                            yPos = YTop;
                                                        }
                                                        listCursorsPoints.Add(new PointInt((int)nearestXC, (int)yPos));
                                                    }
                                                    
                                                    if (usedTopInstead)
                                                    {
                                                        yPos = YBottom;
                                                    }
                                                    else
                                                    {
                                                        yPos = lsxr.CoordTop;
                                                    }

                                                    listCursorsPoints.Add(new PointInt((int)nearestXC, (int)yPos));
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // When no series was found and khryx also rejects the cursor X, the
                            // clip is restored and the cursor is skipped without drawing its line.
                            if (!found)
                            {
                                if(khryx(fCursorX))
                                {
                                    dsvhe.oawks(ca);
                                    continue;
                                }
                            }

                            dsvhe.oawks(ca);
                        }

                        // A full-height cursor spans the whole control from Y 0. Otherwise it
                        // starts at the top margin and is as tall as the viewport.
                        int YSCV = 0;
                        int iCursorHeight = dsuyz;
                        if (!lineSeriesCursor.m_bFullHeight)
                        {
                            YSCV = this.m_viewXY.m_iMarginTop;
                            iCursorHeight = (int)this.m_viewXY.qqflk.Height;
                        }

                        // The line's left edge is rounded from its centre. Example: fCursorX 200.3
                        // and width 3 give 200.3 - 1.5 + 0.5 = 199.3, which rounds to 199, and the
                        // vertical line is then drawn at 199 + 1.5 = 200.5.
                        var x = MathRoutines.RoundToInt(fCursorX - lineSeriesCursor.m_lineStyle.m_dWidth / 2.0 + 0.5);
                        lineSeriesCursor.qqfjr = new RectangleRD(x, YSCV, (float)lineSeriesCursor.m_lineStyle.m_dWidth, (float)iCursorHeight);

                        if (lineSeriesCursor.IsHighlighted())
                        {
                            ColorRD colorRGB = ColorRD.FromArgb(255, (int)lineSeriesCursor.m_lineStyle.qqfef.R, (int)lineSeriesCursor.m_lineStyle.qqfef.G, (int)lineSeriesCursor.m_lineStyle.qqfef.B);
                            ColorRD colorRGB2 = lineSeriesCursor.m_lineStyle.qqfef;
                            // Simple highlight blends the cursor color 50 percent towards white at
                            // the same alpha. Blink increments dsuyx and blends 50 percent towards
                            // dsuyf.
                            if (lineSeriesCursor.m_mouseHighlight == Highlight.Simple)
                            {
                                //highlight, whitish
                                colorRGB2 = lineSeriesCursor.m_lineStyle.qqfef.CalculateGradient(ColorRD.FromArgb((int)lineSeriesCursor.m_lineStyle.qqfef.A, ColorRD.White), 50.0);
                            }
                            else if (lineSeriesCursor.m_mouseHighlight == Highlight.Blink)
                            {
                                //blink, cursor color
                                this.dsuyx++;
                                colorRGB2 = lineSeriesCursor.m_lineStyle.qqfef.CalculateGradient(this.dsuyf, 50.0);
                            }

                            // A temporary line style copies the cursor's style with the highlight
                            // color, and it is disposed right after the line is drawn.
                            LineStyle lineStyle = new LineStyle((IChartNode)null);
                            lineStyle.qqfef = colorRGB2;
                            lineStyle.m_enumAntiAliasing = lineSeriesCursor.m_lineStyle.m_enumAntiAliasing;
                            lineStyle.qqfeq = lineSeriesCursor.m_lineStyle.qqfeq;
                            lineStyle.m_enumPattern = lineSeriesCursor.m_lineStyle.m_enumPattern;
                            lineStyle.m_dWidth = lineSeriesCursor.m_lineStyle.m_dWidth;
                            lineStyle.m_iPatternScale = lineSeriesCursor.m_lineStyle.m_iPatternScale;
                            float x2 = (float)(lineSeriesCursor.qqfjr.Left + lineSeriesCursor.m_lineStyle.m_dWidth / 2.0);
                            eexkt lineArgs = dsvhe.oawki(new PointFloat[]
                            {
                            new PointFloat(x2, lineSeriesCursor.qqfjr.Top),
                            new PointFloat(x2, lineSeriesCursor.qqfjr.Bottom)
                            }, true, lineStyle, false);
                            dsvhe.oawke(lineArgs, true);
                            lineStyle.Dispose();

                            //highlight for linked markers
                            if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                RectangleRD oldClip = dsvhe.oawkr();
                                dsvhe.oawks(m_viewXY.qqflk);

                                // The point style belongs to the cursor itself, so its five colors
                                // are saved, whitened or set to gray for drawing the markers, and
                                // then restored. This keeps the highlight from lasting past this
                                // frame.
                                var mouseHighCol = lineSeriesCursor.m_pointStyle.qqfdz;
                                var mouseHighColDark = lineSeriesCursor.m_pointStyle.qqfea;
                                var mouseHighColContour = lineSeriesCursor.m_pointStyle.qqffr;
                                var mouseHighColLightning = lineSeriesCursor.m_pointStyle.qqffq;
                                var mouseHighColLines = lineSeriesCursor.m_pointStyle.qqffs;

                                lineSeriesCursor.m_pointStyle.qqfdz = lineSeriesCursor.m_pointStyle.qqfdz.CalculateGradient(ColorRD.FromArgb((int)lineSeriesCursor.m_pointStyle.qqfdz.A, ColorRD.White), 50.0);
                                lineSeriesCursor.m_pointStyle.qqfea = lineSeriesCursor.m_pointStyle.qqfea.CalculateGradient(ColorRD.FromArgb((int)lineSeriesCursor.m_pointStyle.qqfea.A, ColorRD.White), 50.0);
                                lineSeriesCursor.m_pointStyle.qqffr = lineSeriesCursor.m_pointStyle.qqffr.CalculateGradient(ColorRD.FromArgb((int)lineSeriesCursor.m_pointStyle.qqffr.A, ColorRD.White), 50.0);
                                lineSeriesCursor.m_pointStyle.qqffq = lineSeriesCursor.m_pointStyle.qqffq.CalculateGradient(ColorRD.FromArgb((int)lineSeriesCursor.m_pointStyle.qqffq.A, ColorRD.White), 50.0);
                                lineSeriesCursor.m_pointStyle.qqffs = ColorRD.Gray;

                                //point
                                foreach (var point in listCursorsPoints)
                                {
                                    dsvhe.oawlf(ExtensionsClass.xcxfj(lineSeriesCursor.m_pointStyle), point.X, point.Y);
                                }
                                lineSeriesCursor.m_pointStyle.qqfdz = mouseHighCol;
                                lineSeriesCursor.m_pointStyle.qqfea = mouseHighColDark;
                                lineSeriesCursor.m_pointStyle.qqffr = mouseHighColContour;
                                lineSeriesCursor.m_pointStyle.qqffq = mouseHighColLightning;
                                lineSeriesCursor.m_pointStyle.qqffs = mouseHighColLines;

                                dsvhe.oawks(oldClip);
                            }
                        }
                        else
                        {
                            // Without highlighting, the vertical line is drawn with the cursor's
                            // own line style. Point markers, if any, are drawn clipped to the
                            // viewport.
                            float x3 = (float)(lineSeriesCursor.qqfjr.Left + lineSeriesCursor.m_lineStyle.m_dWidth / 2.0);
                            eexkt line2Args = dsvhe.oawki(new PointFloat[]
                            {
                            new PointFloat(x3, lineSeriesCursor.qqfjr.Top),
                            new PointFloat(x3, lineSeriesCursor.qqfjr.Bottom)
                            }, true, lineSeriesCursor.m_lineStyle, false);

                            dsvhe.oawke(line2Args, true);

                            if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                RectangleRD pc = dsvhe.oawkr();
                                dsvhe.oawks(m_viewXY.qqflk);

                                foreach (var point in listCursorsPoints)
                                {
                                    dsvhe.oawlf(ExtensionsClass.xcxfj(lineSeriesCursor.m_pointStyle), point.X, point.Y);
                                }
                                dsvhe.oawks(pc);
                            }
                        }

                    }

                    // The marker rectangles are rebuilt for every cursor of this layer, including
                    // hidden cursors and those on other axes, whose point list is empty. After
                    // such a call their qqfjs is empty.
                    lineSeriesCursor.qqfjs.Clear();

                    // Although named half, this holds the full border width, and it is added on
                    // each side of the marker.
                    var halfBorderW = (float)lineSeriesCursor.m_pointStyle.m_dBorderWidth;
                    //Cursor Track Marker rectangles
                    foreach (var point in listCursorsPoints)
                    {
                        RectangleRD rect;
                        // Example: a 10 by 10 marker with border 1 at point (50, 50) gives
                        // rectangle (44, 44, 12, 12). For a flag with body thickness 2, the
                        // offsets are X +6 and Y -5, so the rectangle becomes (50, 39, 12, 12).
                        if (lineSeriesCursor.m_pointStyle.m_enumShape == Shape.Flag ||
                            lineSeriesCursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
                        {
                            //take flag body offset into account
                            var offsetY = (float)-lineSeriesCursor.m_pointStyle.m_dHeight / 2;
                            var offsetX = (float)lineSeriesCursor.m_pointStyle.m_dWidth / 2 +
                                          (float)lineSeriesCursor.m_pointStyle.m_dBodyThickness / 2;

                            rect = new RectangleRD((float) (point.X - lineSeriesCursor.m_pointStyle.m_dWidth / 2 - halfBorderW + offsetX),
                                (float)(point.Y - lineSeriesCursor.m_pointStyle.m_dHeight / 2 - halfBorderW + offsetY),
                                (float)(lineSeriesCursor.m_pointStyle.m_dWidth + 2 * halfBorderW),
                                (float)(lineSeriesCursor.m_pointStyle.m_dHeight + 2 * halfBorderW));
                        }
                        else
                        {
                            rect =
                                new RectangleRD((float)(point.X - lineSeriesCursor.m_pointStyle.m_dWidth / 2 - halfBorderW),
                                    (float)(point.Y - lineSeriesCursor.m_pointStyle.m_dHeight / 2 - halfBorderW),
                                    (float)(lineSeriesCursor.m_pointStyle.m_dWidth + 2 * halfBorderW),
                                    (float)(lineSeriesCursor.m_pointStyle.m_dHeight + 2 * halfBorderW));
                        }
                        lineSeriesCursor.qqfjs.Add(rect);
                    }
                }
            }
        }
        #endregion


    }
    #endregion //LightningChart
}
