/*
 * Draws one X axis of the XY view for a given render pass: the axis bar, major and minor ticks,
 * tick labels, grid lines, alternating grid strips, range-end nibs, scale-break marks, and the
 * title and units texts. csmec first works out the vertical spans of ticks and labels from the
 * axis position and alignments. It then maps each tick value to a pixel X through fpfkw and thins
 * out labels so they don't overlap. Label and title text is not drawn here; it is queued into the
 * caller's lists as BatchTextDrawItem entries. Grid and tick line draw data are cached on the axis
 * separately for render pass 0 and pass 1, and a cache is rebuilt only when it is null. When a
 * segment is passed, the horizontal span is cut to that segment's rectangle and lines are masked
 * with a stencil; layout rectangles are written back onto the axis and its title and units.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using System;
using System.Collections.Generic;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        // Primary drawing function of the X axis and ticks.
        private void csmec(AxisX axis, int renderPass, int reserved, float graphTop, float graphHeight, int axisIndex, double minimum, double maximum, bool highlightEnabled, bool drawNibs, bool drawLabels, bool drawGrid, bool drawAxis,
            ref List<BatchTextDrawItem> labelItems, ref List<BatchTextDrawItem> titleItems, ref List<BatchTextDrawItem> titleDrawItems, ryecr segment = null)
        {
            // The yvqey object carries the axis, the visible range, the label flag and the
            // per-tick working values. Those values are read later by lglvw and its lglvu/lglvv
            // predicates when end-range labels are added, so each field must be set before those
            // calls.
            var state = new yvqey();
            state.gxorj = axis;
            state.gxork = minimum;
            state.gxorl = maximum;
            state.gxorr = drawLabels;

            // An invisible axis returns before any render state, layout rectangle or cached draw
            // data is touched, so the values from its previous frame stay on the axis unchanged.
            if (!axis.m_bVisible)
            {
                return;
            }

            // Culling is set for the whole call, so every rectangle and line drawn below is drawn
            // under counter-clockwise culling.
            m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);

            // Tick default position.
            var xAxisLayout = this.m_viewXY.m_axisLayout;
            var autoPlacement = xAxisLayout != null ? xAxisLayout.m_XAxisAutoPlacement : XAxisAutoPlacement.Off;
            // Without auto placement the axis sits at a percentage of the graph height; with any
            // other auto placement it snaps to graphTop. Example: graphTop 100, graphHeight 400,
            // position 50% gives 100 + 0.5 * 400 = 300. The cast to int drops the fraction, so
            // ticks land on whole pixels.
            float tickPathY = (int)(autoPlacement == XAxisAutoPlacement.Off ? graphTop + (float)(axis.m_dPositionInPercents / 100.0 * graphHeight) : graphTop);

            // Start value for major ticks
            var majorDivMagnitude = axis.m_dMajorDivMagnitude;

            double num1;

            if (minimum >= 0.0)
            {
                num1 = (minimum + majorDivMagnitude - ((minimum + majorDivMagnitude) % majorDivMagnitude));
            }
            else
            {
                num1 = minimum + majorDivMagnitude - ((minimum - majorDivMagnitude) % majorDivMagnitude);
            }

            if (minimum < 0.0)
                num1 -= majorDivMagnitude;

            if (minimum == 0.0)
                num1 = 0.0;

            int num2 = 0;
            int num3 = 0;
            // Gap in pixels between the tick ends and the label anchor. The cast truncates a
            // fractional gap, so 3.7 becomes 3.
            int num4 = (int)axis.m_dLabelTickGap;

            double[] arr = null;
            bool[] useArr = null;
            double[] longTicks = null;
            int[] majorTicksThickness = null;

            double majorTickShorten = 0.0;

            // Custom axis tick position calculations
            if (axis.m_bCustomTicksEnabled && axis.xmjly)
            {
                // When custom ticks are enabled and xmjly is set, dcffa runs before fpflj so that
                // fpflj works from the state dcffa leaves.
                axis.dcffa();
            }
            if (axis.m_bCustomTicksEnabled)
            {
                // With custom ticks, fpflj supplies the tick values for the visible range. It also
                // fills the per-tick usage flags, long-tick lengths, major thicknesses and the
                // major tick length (majorTickShorten) through its ref arguments.
                arr = axis.fpflj(minimum, maximum, ref useArr, ref longTicks, ref majorTicksThickness, drawGrid, drawLabels, ref majorTickShorten);
            }

            // If appropriate one of the ticks has not been set, it defaults to 0 length.
            if (axis.m_majorTickStyle != null)
            {
                if (axis.m_bCustomTicksEnabled)
                {
                    // Custom ticks take their major length from fpflj rather than from the style;
                    // a hidden style forces the length to 0 either way, so the tick span
                    // collapses.
                    num2 = (int)majorTickShorten;
                }
                else
                {
                    num2 = axis.m_majorTickStyle.m_iLineLength;
                }

                if (!axis.m_majorTickStyle.m_bVisible)
                    num2 = 0;
            }

            if (axis.m_minorTickStyle != null)
            {
                if (axis.m_minorTickStyle.m_bVisible)
                    num3 = axis.m_minorTickStyle.m_iLineLength;
            }

            // num5 shifts the tick band against the axis alignment. Top moves it up by the full
            // axis thickness and Center by half. The cast happens before the division, so a
            // thickness of 5 gives (int)-5 / 2 = -2.
            int num5 = 0;

            // For alignment turn it the opposite way
            if (axis.m_enumAlignment == AlignmentVertical.Top)
                num5 = (int)-axis.m_dAxisThickness;
            else if (axis.m_enumAlignment == AlignmentVertical.Center)
                num5 = (int)-axis.m_dAxisThickness / 2;

            axis.xmjpd.X = rdxri;
            // xmjpd holds the axis band rectangle. It spans the plot width between the left margin
            // rdxri and the right margin rdxrk.
            axis.xmjpd.Width = rdxkc - rdxri - rdxrk;

            if (axis.m_bLabelsVisible)
            {
                // With labels shown, the band height is the axis thickness plus a gap on both
                // sides of the label height xmjmc. Example: thickness 4, gap 3, xmjmc 12 gives 4 +
                // 6 + 12 = 22.
                axis.xmjpd.Height = (int)(axis.m_dAxisThickness + 2 * axis.m_dLabelTickGap + axis.xmjmc);
            }
            else
            {
                axis.xmjpd.Height = (int)(axis.m_dAxisThickness + axis.m_dLabelTickGap);
            }

            // The band is made at least as tall as the major and minor tick lengths, so a long
            // tick still fits inside xmjpd.
            axis.xmjpd.Height = Math.Max(axis.xmjpd.Height, num2);
            axis.xmjpd.Height = Math.Max(axis.xmjpd.Height, num3);

            // num7 is the top Y of a major tick and num8 its bottom. The default, used for Far
            // alignment, starts the tick at the aligned axis line and lets it grow downward.
            float num7 = tickPathY + num5;

            if (axis.m_majorTickStyle != null)
            {
                if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    // Center alignment puts the tick's midpoint on the axis middle. Example:
                    // tickPathY 300, tick length 10, num5 0, thickness 4 gives 300 - 5 + 0 + 2 =
                    // 297 to 307.
                    num7 = tickPathY - num2 / 2 + num5 + (int)(axis.m_dAxisThickness / 2);
                    axis.xmjpd.Y = (int)num7;
                }
                else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    num7 = tickPathY - num2 + num5 + (int)axis.m_dAxisThickness;
                    // Near alignment ends the tick at the far edge of the axis line, so it grows
                    // upward. The band rectangle is moved fully above tickPathY to match.
                    axis.xmjpd.Y = (int)tickPathY - axis.xmjpd.Height;
                }
                else
                {
                    axis.xmjpd.Y = (int)num7;
                }
            }
            else
            {
                axis.xmjpd.Y = (int)num7;
                // Without a major tick style num2 is still 0, so this equals the default tickPathY
                // + num5.
                num7 = tickPathY - num2 + num5;
            }

            float num8 = num7 + num2;
            // state.gxory is the label anchor Y. Near labels sit one gap above the tick top, Far
            // labels one gap below the tick bottom, and any other alignment keeps them on the axis
            // line.
            state.gxory = tickPathY;

            if (axis.m_enumLabelsPos == Alignment.Near)
                state.gxory = num7 - num4;

            if (axis.m_enumLabelsPos == Alignment.Far)
                state.gxory = num8 + num4;

            // The minor tick span num10..num11 follows the same alignment rules as the major span,
            // but with the minor length num3.
            float num10 = tickPathY + num5;

            if (axis.m_minorTickStyle != null)
            {
                if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    num10 = tickPathY - num3 / 2 + num5 + (int)(axis.m_dAxisThickness / 2);
                }
                else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    num10 = tickPathY - num3 + num5 + (int)axis.m_dAxisThickness;
                }
            }

            float num11 = num10 + num3;

            int pointIndex = 0;
            ryecq viewMetrics;

            // Pass 0 takes its metrics and tick values from ywtpm and ywtpk[xmjol]. Pass 1 uses
            // ywtpn and ywtpl[xmjom], and only if ywtpl has entries. Without custom ticks and with
            // an empty ywtpl, arr stays null and no ticks, labels or strips come out.
            if (renderPass == 0)
            {
                viewMetrics = axis.xmjoo.ywtpm;

                if (!axis.m_bCustomTicksEnabled)
                    arr = axis.xmjoo.ywtpk[axis.xmjol].cunxi;
            }
            else
            {
                viewMetrics = axis.xmjoo.ywtpn;

                if (!axis.m_bCustomTicksEnabled)
                {
                    if (axis.xmjoo.ywtpl.Count > 0)
                        arr = axis.xmjoo.ywtpl[axis.xmjom].cunxi;
                }
            }

            // The format from uelrm and the value from uelrn are used by FormatAxisValue and
            // csmee. gxorm, set from uelrp below, goes into every fpfkw value-to-pixel mapping.
            string format = viewMetrics.uelrm;
            state.gxort = viewMetrics.uelrn;

            axis.xmjln = axis.fpfko(true);

            var axisTypeIsLogarithmic = (axis.m_scaleType == ScaleType.Logarithmic);

            // gxoro and gxorp are the left and right pixel limits for ticks and labels, and gxorn
            // is their width. They default to the plot area between the margins.
            state.gxorn = rdxkc - rdxri - rdxrk;
            state.gxoro = rdxri;
            state.gxorp = rdxkc - rdxrk;

            if (segment != null)
            {
                state.gxoro = (int)segment.cunxg.Left;
                // For a segment, the right limit is the plot right when that is smaller, otherwise
                // the segment right plus half a pixel before truncation. Example: plot right 800,
                // segment 100..400.5 gives gxorp (int)400.5... = 400 wait no, 400.5 + 0.5 = 401,
                // and width 301.
                state.gxorp = (int)((state.gxorp < segment.cunxg.Right) ? state.gxorp : segment.cunxg.Right + 0.5f);
                state.gxorn = (int)(state.gxorp - state.gxoro);
            }

            var pointsToMeasure = (arr != null) ? arr.Length : 0;
            // Two points per tick, start and end, so tick k lives at indices 2k and 2k+1. The
            // grid, strip and tick builders below index labelPoints on that basis.
            var labelPoints = new PointFloat[pointsToMeasure * 2];
            state.gxorx = new PointFloat();
            state.gxorz = axis.m_labelsFont;
            state.gxosa = axis.xmjma;
            state.gxosb = RectangleRD.Empty;
            state.gxoru = 0;
            state.gxorw = 0;
            int labelVisibleCount = 0;

            if (format != viewMetrics.uelrm)
            {
                format = viewMetrics.uelrm;
            }

            if (state.gxort != viewMetrics.uelrn)
            {
                state.gxort = viewMetrics.uelrn;
            }

            // csmee returns the label step (every n-th tick gets a label) and writes two measures
            // into gxoru and gxorw through ref. Their ratio is used below to estimate each label's
            // pixel width from its character count.
            int labelStep = csmee(axis, minimum, maximum, format, state.gxort, arr, pointsToMeasure, state.gxorz, rdxnq, ref state.gxoru, ref state.gxorw);

            // someMinPosition tracks the edge of the last accepted label. It starts half of xmjln
            // left of zero, or, on a reversed axis, half of xmjln right of the right limit, so the
            // first label always has room.
            int someMinPosition = -axis.xmjln / 2;

            if (axis.m_bReversed)
            {
                if (segment != null)
                {
                    someMinPosition = (int)(segment.cunxg.Right + axis.xmjln / 2);
                }
                else
                {
                    someMinPosition = rdxkc + axis.xmjln / 2;
                }
            }

            // Custom ticks without division reduction skip the overlap test, and every in-range
            // label is accepted.
            var canSkipAxisTicks = axis.m_bCustomTicksEnabled && !axis.m_bDivisionReduction;

            // Minimum pixel gap (4) kept between neighbouring labels in the overlap test.
            state.gxorh = 4;
            state.gxorm = viewMetrics.uelrp;

            int lastLabelLength = -1;  // Check largest label length.

            // Primary ticks & labels
            for (int majorTickIterIdx = 0; majorTickIterIdx < pointsToMeasure; majorTickIterIdx++)
            {
                var tickPosition = arr[majorTickIterIdx];
                // fpfkw maps the tick value to a float X within gxoro..gxorp, using the
                // dcfeu-transformed range ends. The rounded X, gxorq, is shared by the tick line
                // and its label.
                state.gxori = (float)axis.fpfkw(minimum, axis.dcfeu(minimum), axis.dcfeu(maximum), tickPosition, state.gxorm, state.gxorn, state.gxoro, state.gxorp);
                state.gxorq = MathRoutines.RoundToInt(state.gxori);

                // Start point of the tick mark.
                labelPoints[pointIndex].X = state.gxorq;
                labelPoints[pointIndex].Y = num7;

                // End point of the tick mark.
                labelPoints[pointIndex + 1].X = state.gxorq;

                if (axis.m_bCustomTicksEnabled && longTicks.Length != 0)
                {
                    // A custom long-tick length shortens the tick from the bottom. Example: num8
                    // 307, num2 10, long tick 6 gives an end Y of 307 - (10 - 6) = 303.
                    labelPoints[pointIndex + 1].Y = num8 - (num2 - (float)longTicks[majorTickIterIdx]);
                }
                else
                {
                    labelPoints[pointIndex + 1].Y = num8;
                }

                // Draw only labels which are inside the scope
                if (drawLabels && axis.m_bLabelsVisible && minimum <= tickPosition && tickPosition <= maximum)
                {
                    labelVisibleCount++;

                    // Text from dcffe takes priority; only when it is null or empty is the value
                    // formatted with FormatAxisValue.
                    state.gxors = axis.dcffe(tickPosition);

                    if (string.IsNullOrEmpty(state.gxors))
                    {
                        state.gxors = axis.FormatAxisValue(tickPosition, state.gxort, format, true);
                    }

                    if (!string.IsNullOrEmpty(state.gxors))
                    {
                        if (0 < state.gxoru)
                        {
                            // Estimated label width = length * gxorw / gxoru. Example: 5
                            // characters, gxorw 60, gxoru 10 gives 30 px. A zero gxoru yields 0,
                            // and labels of zero width are skipped.
                            state.gxorv = (int)((float)state.gxors.Length * (float)state.gxorw / state.gxoru);
                        }
                        else
                        {
                            state.gxorv = 0;
                        }

                        if (state.gxorv > 0)
                        {
                            if (lastLabelLength < state.gxors.Length)
                            {
                                lastLabelLength = state.gxors.Length;
                            }

                            int num26 = state.gxorv / 2;
                            bool flag = false;
                            if (axis.m_bCustomTicksEnabled)
                            {
                                // Custom ticks accept the first label outright. Later labels need
                                // a gap of gxorh plus a 1 px tolerance past the last label's edge.
                                // An accepted label moves someMinPosition to its own far edge: the
                                // left edge on a reversed axis, the right edge otherwise.
                                if (canSkipAxisTicks || majorTickIterIdx == 0)
                                {
                                    flag = true;
                                }
                                else if (axis.m_bReversed)
                                {
                                    if (state.gxorq + num26 + state.gxorh < someMinPosition + 1)
                                    {
                                        flag = true;
                                    }
                                }
                                else if (someMinPosition - 1 < state.gxorq - num26 - state.gxorh)
                                {
                                    flag = true;
                                }

                                if (flag)
                                {
                                    if (axis.m_bReversed)
                                        someMinPosition = state.gxorq - num26;
                                    else
                                        someMinPosition = state.gxorq + num26;
                                }
                            }
                            else
                            {
                                // Regular ticks offer only every labelStep-th label, plus the last
                                // tick when the step is 1, and then apply the overlap test.
                                // Example: step 1, last edge 115, next label at X 140 and 30 wide:
                                // 140 - 15 - 4 = 121 > 115, so it is accepted and the edge moves
                                // to 155.
                                if (canSkipAxisTicks || majorTickIterIdx % labelStep == 0 || majorTickIterIdx == pointsToMeasure - 1 && labelStep == 1)
                                {
                                    if (canSkipAxisTicks)
                                    {
                                        flag = true;
                                        if (axis.m_bReversed)
                                        {
                                            someMinPosition = state.gxorq - num26;
                                        }
                                        else
                                        {
                                            someMinPosition = state.gxorq + num26;
                                        }
                                    }
                                    else if (axis.m_bReversed)
                                    {
                                        if (state.gxorq + num26 + state.gxorh < someMinPosition)
                                        {
                                            flag = true;
                                            someMinPosition = state.gxorq - num26;
                                        }
                                    }
                                    else if (someMinPosition < state.gxorq - num26 - state.gxorh)
                                    {
                                        flag = true;
                                        someMinPosition = state.gxorq + num26;
                                    }
                                }
                            }

                            // An accepted label is queued only if its X lies within the limits
                            // widened by 1 px. Labels of ticks just outside the segment or plot
                            // are dropped, but they still take part in the overlap test above.
                            if (flag && state.gxoro <= state.gxorq + 1 && state.gxorq - 1 <= state.gxorp)
                            {
                                // Add a label to the existing batch text drawer, which will be drawn later.
                                state.gxorx.X = state.gxorq;
                                state.gxorx.Y = MathRoutines.RoundToInt(state.gxory);

                                if (axis.m_bLabelsVisible)
                                {
                                    labelItems.Add(new BatchTextDrawItem(axis.m_majorTickStyle, axis.m_title, state.gxors, state.gxorx, state.gxorz, state.gxosa, Arction.RenderingDefinitions.Alignment.Center, axis.m_enumLabelsPos, axis.m_dLabelsAngle, ref state.gxosb));
                                }
                            }
                        }
                    }
                }

                pointIndex += 2;
            }

            // Estimate range end point labels

            // Don't show end-range text if there are already too much major tick labels...
            // Examples:
            // - millisecond time axis range 1ms
            // - Logarithmic axis where major ticks are displayed on each logarithmic scale
            bool endRangeTextAllowed = axis.m_iEndPointMajorTickThreshold > -1 ? labelVisibleCount < axis.m_iEndPointMajorTickThreshold : true;

            if (drawLabels && axis.m_bLabelsVisible && axis.m_bEndPointLabelsVisible && endRangeTextAllowed)
            {
                // An end label at the range minimum is added when no tick label was visible or the
                // range starts before the first tick. It is given the first queued item and its
                // index (or null and -1) so lglvw can compare against that neighbour.
                if (labelVisibleCount == 0 || minimum < arr[0])
                {
                    int firstIndex = labelItems.Count > 0 ? 0 : -1;
                    BatchTextDrawItem firstItem = firstIndex >= 0 ? labelItems[firstIndex] : null;
                    state.lglvw(minimum, firstItem, firstIndex, new Func<double, double, double, double, bool>(state.lglvu), ref labelItems);
                }

                // The same step at the maximum uses the last queued item, with lglvv as the
                // predicate in place of lglvu.
                if (labelVisibleCount == 0 || maximum > arr[arr.Length - 1])
                {
                    int lastIndex = labelItems.Count - 1;
                    BatchTextDrawItem lastItem = lastIndex >= 0 ? labelItems[lastIndex] : null;
                    state.lglvw(maximum, lastItem, lastIndex, new Func<double, double, double, double, bool>(state.lglvv), ref labelItems);
                }
            }

            // Minor tick lines & line batch
            PointFloat[] arrayMinorLinesStart = null;
            double[] arrayMinorLinesOffsets = null;

            // Minor positions are computed when either the minor grid or the minor ticks are
            // visible, and only if there are major ticks. Logarithmic axes derive them from the
            // major points and the log base via csmgr, which also returns offsets; linear axes use
            // csmgq.
            if (axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible || axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible)
            {
                if (pointsToMeasure > 0)
                {
                    if (axisTypeIsLogarithmic)
                    {
                        arrayMinorLinesStart = csmgr(labelPoints, arr, true, axis.m_iMinorDivCount, (float)num10, (float)num11, state.gxoro, state.gxorp, axis.m_bReversed, axis.m_dLogBase, axis, out arrayMinorLinesOffsets);
                    }
                    else
                    {
                        arrayMinorLinesStart = csmgq(arr, axis, minimum, maximum, state.gxorm, state.gxorn, (float)num10, (float)num11, state.gxoro, state.gxorp);
                    }
                }
            }

            // X end scales
            if (drawLabels && axisTypeIsLogarithmic && arrayMinorLinesStart != null && arrayMinorLinesStart.Length != 0 && labelItems.Count <= axis.m_iEndPointMajorTickThreshold && axis.m_bEndPointLabelsVisible)
            {
                state.gxorx.Y = state.gxory;
                csmeb(state.gxort, state.gxorx, state.gxorz, state.gxosa, state.gxosb, 2, labelPoints, arrayMinorLinesStart, arrayMinorLinesOffsets, labelItems, axis, axis.m_title, Arction.RenderingDefinitions.Alignment.Center, axis.m_enumLabelsPos);
            }

            // Line metric values
            int lengthOfGrid = labelPoints.Length;

            // Grid strips are filled for only the one X axis whose index matches the layout's grid
            // axis index, and only when the strip setting includes X.
            if (xAxisLayout != null && axisIndex == xAxisLayout.m_iXGridAxisIndex && drawGrid)
            {
                if (xAxisLayout.m_axisGridStrips == XYAxisGridStrips.Both || xAxisLayout.m_axisGridStrips == XYAxisGridStrips.X)
                {
                    if (axis.m_bCustomTicksEnabled)
                    {
                        // Custom ticks strip drawing.
                        int numCustomTicks = axis.xmjlw.Count;
                        if (numCustomTicks > 1)
                        {
                            rdxqz.Clear();
                            // Custom ticks are taken in pairs (0,1), (2,3) and so on; the i++
                            // inside the loop consumes the second tick of each pair. With an odd
                            // count, the last tick has no partner and gets no strip.
                            for (int i = 0; i < numCustomTicks; i++)
                            {
                                CustomAxisTick startTick = axis.xmjlw[i];
                                float startValue = MathRoutines.RoundToInt((float)axis.fpfkw(minimum, axis.dcfeu(minimum), axis.dcfeu(maximum), startTick.m_dValue, state.gxorm, state.gxorn, state.gxoro, state.gxorp));
                                i++;
                                if (i < numCustomTicks)
                                {
                                    CustomAxisTick endTick = axis.xmjlw[i];
                                    float endValue = MathRoutines.RoundToInt((float)axis.fpfkw(minimum, axis.dcfeu(minimum), axis.dcfeu(maximum), endTick.m_dValue, state.gxorm, state.gxorn, state.gxoro, state.gxorp));

                                    float stripStartPos = 0;
                                    float stripEndPos = 0;
                                    bool endRangeStrip = false;

                                    //Check if strip values are visible in axis range and calculate area for valid strip.
                                    if (ExtensionsClass.jdpce(arr, startTick.m_dValue) && ExtensionsClass.jdpce(arr, endTick.m_dValue))
                                    {
                                        stripStartPos = startValue;
                                        stripEndPos = endValue;
                                        endRangeStrip = true;
                                    }
                                    else if (ExtensionsClass.jdpce(arr, startTick.m_dValue) && !ExtensionsClass.jdpce(arr, endTick.m_dValue))
                                    {
                                        stripStartPos = startValue;
                                        stripEndPos = MathRoutines.RoundToInt((float)axis.fpfkw(minimum, axis.dcfeu(minimum), axis.dcfeu(maximum), axis.m_dMaximum, state.gxorm, state.gxorn, state.gxoro, state.gxorp));
                                        endRangeStrip = true;
                                    }
                                    else if (!ExtensionsClass.jdpce(arr, startTick.m_dValue) && ExtensionsClass.jdpce(arr, endTick.m_dValue))
                                    {
                                        stripStartPos = MathRoutines.RoundToInt((float)axis.fpfkw(minimum, axis.dcfeu(minimum), axis.dcfeu(maximum), axis.m_dMinimum, state.gxorm, state.gxorn, state.gxoro, state.gxorp));
                                        stripEndPos = endValue;
                                        endRangeStrip = true;
                                    }

                                    if (endRangeStrip)
                                    {
                                        //Create fill strip
                                        RectangleRD currentRectangle;
                                        currentRectangle = new RectangleRD();
                                        currentRectangle.Y = rdxrj;
                                        // Each strip covers the full plot height between the top
                                        // margin rdxrj and the bottom margin rdxrl. Min and Abs
                                        // keep the width positive when the end lies left of the
                                        // start, as on a reversed axis.
                                        currentRectangle.Height = rdxkb - rdxrl - rdxrj;            //Height of the strip fill
                                        currentRectangle.Width = Math.Abs(stripStartPos - stripEndPos); //Width / end position of the strip fill
                                        currentRectangle.X = Math.Min(stripStartPos, stripEndPos);  //Starting position of the strip fill
                                        rdxqz.Add(currentRectangle);
                                    }
                                }
                            }
                        }
                    }
                    else if (2 < lengthOfGrid)
                    {
                        int i = 0;
                        int majorTickLength = arr.Length;
                        // xmjpm is kept on the axis between calls. While it is zero or flagged by
                        // ChartTools.xjary, it is replaced by successive tick values, so the phase
                        // test below has a reference value.
                        while ((ChartTools.xjary(axis.xmjpm) || axis.xmjpm == 0.0) && i < majorTickLength)
                        {
                            axis.xmjpm = arr[i++];
                        }

                        var tickDifference = (arr[1] - arr[0]) * 2;
                        var skip = 0;
                        // The phase test uses a period of two tick spacings. If the first tick's
                        // position in that period differs from xmjpm's by more than an eighth of
                        // it, strips start one tick later (skip 2). Example: ticks 10, 20, …,
                        // period 40, xmjpm 30: |10 - 30| = 20 > 5, so skip. The strips then keep
                        // the same parity while the range scrolls.
                        if (tickDifference / 8.0 < Math.Abs(Math.Abs(arr[0] % tickDifference) - Math.Abs(axis.xmjpm % tickDifference)))
                        {
                            axis.xmjpm = arr[1];
                            skip = 2;
                        }
                        else
                        {
                            axis.xmjpm = arr[0];
                        }

                        RectangleRD currentRectangle;
                        currentRectangle = new RectangleRD();
                        currentRectangle.Y = rdxrj;
                        currentRectangle.Height = rdxkb - rdxrl - rdxrj;
                        int offsetXGridLoop = skip;
                        rdxqz.Clear();

                        float startPos = (int)state.gxoro;
                        float endPos = (int)state.gxorp;
                        currentRectangle.X = labelPoints[2].X;
                        // The first tick spacing is used to extend strips beyond the tick list.
                        // With more than two points there are at least two ticks, so indices 0 and
                        // 2 exist.
                        float spaceBetweenLabels = Math.Abs(labelPoints[0].X - labelPoints[2].X);
                        float direction = axis.m_bReversed ? -1f : 1f;

                        //Odd strips
                        while (startPos <= currentRectangle.X + currentRectangle.Width && endPos >= currentRectangle.X && offsetXGridLoop <= lengthOfGrid + 2)
                        {
                            float potTick = 0;
                            float tick = 0;
                            //For the last strip, we must make sure that end position is beyond the clip path right
                            tick = (offsetXGridLoop < lengthOfGrid) ? labelPoints[offsetXGridLoop].X : currentRectangle.X + (currentRectangle.Width + 2f * spaceBetweenLabels) * direction;
                            potTick = (offsetXGridLoop >= 2 && offsetXGridLoop <= lengthOfGrid) ? labelPoints[offsetXGridLoop - 2].X : tick - spaceBetweenLabels * direction;
                            currentRectangle.Width = Math.Abs(tick - potTick);
                            currentRectangle.X = Math.Min(potTick, tick);
                            rdxqz.Add(currentRectangle);
                            offsetXGridLoop += 4;
                        }
                    }
                    if (0 < rdxqz.Count)
                    {
                        // Strips are drawn under a clip rectangle (the segment, or the plot area)
                        // and the previous clip is restored afterwards, so later drawing is not
                        // clipped. The draw data is built per call and disposed right away.
                        var prevClip = m_rd.GetClipRect();
                        if (segment != null)
                        {
                            m_rd.SetClipRect(segment.cunxg);
                        }
                        else
                        {
                            m_rd.SetClipRect(new RectangleRD(rdxri, rdxrj, state.gxorn, rdxkb - rdxrj - rdxrl));
                        }
                        DrawData areaGridData = m_rd.MakeRectListDrawData(rdxqz.ToArray(), axis.xmjpo, axis.xmjpo, Direction.Horizontal, 0f, axis.xmjpo);
                        m_rd.DrawWithDrawData(areaGridData);
                        m_rd.SetClipRect(prevClip);
                        DrawData.Dispose(areaGridData);
                    }
                }
            }

            if (drawGrid)
            {
                // Primary Minor Grid
                if ((axis.m_minorGrid != null) && axis.m_minorGrid.m_bVisible && !axis.m_bCustomTicksEnabled)
                {
                    #region Minor grid
                    // csmdu receives the minor line points along with the horizontal limits
                    // gxoro..gxorp, and its result feeds the line builder below.
                    var processedMinorLineStart = csmdu(arrayMinorLinesStart, state.gxoro, state.gxorp);
                    if (renderPass == 0)
                    {
                        // In pass 0 the cached minor grid (xmjod) is discarded when fpfks reports
                        // true for the pass and then rebuilt. In pass 1 xmjof is built only while
                        // null.
                        if (axis.fpfks(renderPass))
                        {
                            DrawData.DisposeAndNull(ref axis.xmjod);
                        }

                        if (axis.xmjod == null)
                        {
                            m_rd.MakeLineDrawData(ref axis.xmjod, csmgs(processedMinorLineStart, true, axis.m_minorGrid), true, 1.0f, LinePattern.Solid, 1, LineAntialias.None, axis.m_minorGrid.xmhzk.ToArgb(), LineJointMitering.None, true, false);
                        }
                    }
                    else
                    {
                        if (renderPass == 1 && axis.xmjof == null)
                        {
                            m_rd.MakeLineDrawData(ref axis.xmjof, csmgs(processedMinorLineStart, true, axis.m_minorGrid), true, 1.0f, LinePattern.Solid, 1, LineAntialias.None, axis.m_minorGrid.xmhzk.ToArgb(), LineJointMitering.None, true, false);
                        }
                    }

                    if (renderPass == 0)
                    {
                        if (segment != null)
                        {
                            // With a segment, the segment rectangle is drawn as a stencil so the
                            // cached grid, built for the whole axis, shows only inside it. The
                            // stencil is disabled again once drawing is done.
                            DrawData rectStencilData = m_rd.MakeRectangleRotatedDrawData(segment.cunxg, 0, ColorRD.White);
                            m_rd.DrawDataAsStencil(rectStencilData);
                            DrawData.DisposeAndNull(ref rectStencilData);
                        }
                        m_rd.DrawWithDrawData(axis.xmjod);
                    }
                    else
                    {
                        m_rd.DrawWithDrawData(axis.xmjof);
                    }

                    if (segment != null)
                        m_rd.DisableStencil();
                    #endregion
                }
                // Primary Major Grid
                if ((axis.m_majorGrid != null) && axis.m_majorGrid.m_bVisible)
                {
                    #region Major grid
                    // Major grid lines reuse the tick points, with limits widened by half a pixel
                    // so lines on the exact edges are kept.
                    var processedLabelPoints = csmdu(labelPoints, state.gxoro - 0.5f, state.gxorp + 0.5f);
                    if (renderPass == 0 && axis.xmjoe == null)
                    {
                        if (axis.m_bCustomTicksEnabled)
                        {
                            // Render custom grid lines with their own thicknesses
                            int[] stipple = null;
                            if (segment != null)
                            {
                                // Custom ticks get a stipple array from fpflk, built from the
                                // per-tick thicknesses and usage flags. The width passed is the
                                // segment width when there is a segment, otherwise rdxkc.
                                stipple = axis.fpflk(processedLabelPoints, majorTicksThickness, useArr, m_viewXY, rdxkb, (int)segment.cunxg.Width, axis.m_majorGrid);
                            }
                            else
                            {
                                stipple = axis.fpflk(processedLabelPoints, majorTicksThickness, useArr, m_viewXY, rdxkb, rdxkc, axis.m_majorGrid);
                            }

                            m_rd.MakeLineDrawData(csmgs(processedLabelPoints, true, axis.m_majorGrid), true, 1.0f, LinePattern.Solid, 1, LineAntialias.None, 0, LineJointMitering.None, true, false, stipple, ref axis.xmjoe);
                        }
                        else
                        {
                            m_rd.MakeLineDrawData(ref axis.xmjoe, csmgs(processedLabelPoints, true, axis.m_majorGrid), true, 1.0f, LinePattern.Solid, 1, LineAntialias.None, axis.m_majorGrid.xmhzk.ToArgb(), LineJointMitering.None, true, false);
                        }
                    }
                    else
                    {
                        if (renderPass == 1 && axis.xmjog == null)
                        {
                            m_rd.MakeLineDrawData(ref axis.xmjog, csmgs(processedLabelPoints, true, axis.m_majorGrid), true, 1.0f, LinePattern.Solid, 1, LineAntialias.None, axis.m_majorGrid.xmhzk.ToArgb(), LineJointMitering.None, true, false);
                        }
                    }

                    if (renderPass == 0)
                    {
                        if (segment != null)
                        {
                            DrawData rectStencilData = m_rd.MakeRectangleRotatedDrawData(segment.cunxg, 0, ColorRD.White);
                            m_rd.DrawDataAsStencil(rectStencilData);
                            DrawData.DisposeAndNull(ref rectStencilData);
                        }
                        m_rd.DrawWithDrawData(axis.xmjoe);
                        if (segment != null)
                            m_rd.DisableStencil();
                    }
                    else
                    {
                        if (segment != null)
                        {
                            DrawData rectStencilData = m_rd.MakeRectangleRotatedDrawData(segment.cunxg, 0, ColorRD.White);
                            m_rd.DrawDataAsStencil(rectStencilData);
                            DrawData.DisposeAndNull(ref rectStencilData);
                        }
                        m_rd.DrawWithDrawData(axis.xmjog);
                        if (segment != null)
                            m_rd.DisableStencil();
                    }
                    #endregion
                }
            }

            // gxorq is reset to the left limit after the tick loop.
            state.gxorq = (int)state.gxoro;
            if (drawLabels)
            {
                // Initialize position of axis range end nibs
                RectangleRD rectS;
                rectS = new RectangleRD();
                float metrixY = 0;
                // rectS is the axis bar. Its top follows the alignment: Bottom puts it at the axis
                // line, Center centres it, Top puts it above. metrixY is the nib top, centred or
                // aligned with the nib height in the same way.
                if (axis.m_enumAlignment == AlignmentVertical.Bottom)
                {
                    rectS.Y = tickPathY;
                    metrixY = rectS.Y;
                }
                else if (axis.m_enumAlignment == AlignmentVertical.Center)
                {
                    rectS.Y = tickPathY - (float)axis.m_dAxisThickness / 2f;
                    metrixY = tickPathY - (float)axis.m_scaleNib.m_size.Height / 2f;
                }
                else if (axis.m_enumAlignment == AlignmentVertical.Top)
                {
                    rectS.Y = tickPathY - (float)axis.m_dAxisThickness;
                    metrixY = tickPathY - (float)axis.m_scaleNib.m_size.Height;
                }
                rectS.Width = state.gxorn;
                rectS.Height = (float)axis.m_dAxisThickness;

                // With a segment, the bar starts at the segment left and is cut at gxorp. A
                // stencil of the segment's width over the full height rdxkd masks the bar and the
                // ticks drawn after it, until it is disabled further down.
                if (segment != null)
                {
                    rectS.X = segment.cunxg.Left;
                    if (state.gxorp < rectS.Right)
                    {
                        rectS.Width = state.gxorp - rectS.Left;
                    }

                    var cr = segment.cunxg;
                    cr.Y = 0;
                    cr.Height = rdxkd;

                    DrawData rectStencilData = m_rd.MakeRectangleRotatedDrawData(cr, 0, ColorRD.White);
                    m_rd.DrawDataAsStencil(rectStencilData);
                    DrawData.DisposeAndNull(ref rectStencilData);
                }
                else
                {
                    rectS.X = rdxri;
                }

                // The bar rectangle is stored in xmjni before drawing.
                axis.xmjni = rectS;
                m_rd.DrawRect(rectS, axis.xmjlz);
                // Highlighting needs mouse scrolling allowed, highlightEnabled, and xmjlm or xmjpc
                // in the matching state. Simple draws an inner rectangle inset by 1 px, tinted 50
                // toward white. Blink increments rdxjz and tints toward rdxjh instead.
                if (((axis.xmjlm == AxisXYBase.yfdjb.pqalk || axis.xmjpc == AxisXYBase.yfdiz.jlhko) && axis.m_bAllowMouseScrolling) && highlightEnabled)
                {
                    if (axis.m_mouseHighlight == Highlight.Simple)
                    {
                        m_rd.DrawRect(new RectangleRD(rectS.X + 1, rectS.Y + 1, rectS.Width - 2, rectS.Height - 2), axis.xmjlz.CalculateGradient(ColorRD.White, 50));
                    }
                    else if (axis.m_mouseHighlight == Highlight.Blink)
                    {
                        rdxjz++;
                        m_rd.DrawRect(new RectangleRD(rectS.X + 1, rectS.Y + 1, rectS.Width - 2, rectS.Height - 2), axis.xmjlz.CalculateGradient(rdxjh, 50));
                    }
                }

                if (arrayMinorLinesStart != null && (arrayMinorLinesStart.Length) != 0)
                {
                    if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
                    {
                        List<DrawData> minorTickDataList;
                        if (renderPass == 0)
                            minorTickDataList = axis.xmjnz;
                        else
                            minorTickDataList = axis.xmjob;

                        // The cache list is padded with nulls until axisIndex is a valid index, so
                        // each axis index has its own slot.
                        while (minorTickDataList.Count - 1 < axisIndex)
                            minorTickDataList.Add(null);

                        // Minor tick draw data is rebuilt when the slot is empty or a segment is
                        // given, since segment limits change the points. The old data is disposed
                        // before it is replaced.
                        if ((minorTickDataList[axisIndex] == null) || (segment != null))
                        {
                            var processedMinorLineStart = csmdu(arrayMinorLinesStart, state.gxoro, state.gxorp);
                            if (minorTickDataList[axisIndex] != null)
                            {
                                DrawData.Dispose(minorTickDataList[axisIndex]);
                            }
                            minorTickDataList[axisIndex] = m_rd.MakeLineDrawData(processedMinorLineStart, true, 1.0f, LinePattern.Solid, 1, LineAntialias.None, axis.m_minorTickStyle.xmhzk.ToArgb(), LineJointMitering.None, true, false);
                        }

                        m_rd.DrawWithDrawData(minorTickDataList[axisIndex]);
                    }
                }

                if (labelPoints != null && (labelPoints.Length) != 0)
                {
                    if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
                    {
                        List<DrawData> majorTickDataList;
                        if (renderPass == 0)
                            majorTickDataList = axis.xmjoa;
                        else
                            majorTickDataList = axis.xmjoc;

                        while (majorTickDataList.Count - 1 < axisIndex)
                            majorTickDataList.Add(null);

                        DrawData majorTickStripDrawData = null;
                        if (majorTickDataList[axisIndex] == null)
                        {
                            var processedMajorLineStart = csmdu(labelPoints, state.gxoro, state.gxorp);
                            // Axis ticks are stripped and they have varying thicknesses.
                            if (axis.m_bCustomTicksEnabled)
                            {
                                m_rd.MakeLineDrawData(processedMajorLineStart, true, 1.0f, LinePattern.Solid, 1, LineAntialias.None, 0, LineJointMitering.None, true, false, majorTicksThickness, ref majorTickStripDrawData);
                            }
                            else
                            {
                                majorTickDataList[axisIndex] = m_rd.MakeLineDrawData(processedMajorLineStart, true, 1.0f, LinePattern.Solid, 1, LineAntialias.None, axis.m_majorTickStyle.xmhzk.ToArgb(), LineJointMitering.None, true, false);
                            }
                        }
                        if (axis.m_bCustomTicksEnabled)
                        {
                            m_rd.DrawWithDrawData(majorTickStripDrawData);
                            ExtensionsClass.jdpbv(majorTickStripDrawData);
                        }
                        else
                        {
                            m_rd.DrawWithDrawData(majorTickDataList[axisIndex]);
                            DrawData.Dispose(majorTickDataList);
                        }
                    }
                }
                if (segment != null)
                    m_rd.DisableStencil();

                double axisRange = axis.m_dMaximum - axis.m_dMinimum;
                // flag2 is true when the drawn minimum equals the axis minimum or m_dMinimum +
                // range (the axis maximum). flag3 is true when the drawn maximum equals m_dMaximum
                // or m_dMaximum + range. Example: axis 0..10 drawn as 0..4 gives flag2 only, so
                // only one nib is placed.
                bool flag2 = minimum == axis.m_dMinimum || minimum == axis.m_dMinimum + axisRange;
                bool flag3 = maximum == axis.m_dMaximum || maximum == axis.m_dMaximum + axisRange;

                if (drawNibs && (flag2 | flag3))
                {
                    RectangleRD rectB = new RectangleRD(rectS.X, metrixY, (float)axis.m_scaleNib.m_size.Width, (float)axis.m_scaleNib.m_size.Height);
                    RectangleRD rect4 = new RectangleRD(rectS.X + rectS.Width - (float)axis.m_scaleNib.m_size.Width, metrixY, (float)axis.m_scaleNib.m_size.Width, (float)axis.m_scaleNib.m_size.Height);

                    // rectB sits at the bar's left end and rect4 at its right end. On a reversed
                    // axis the maximum's nib (xmjnk) goes left and the minimum's (xmjnj) goes
                    // right.
                    if (axis.m_bReversed)
                    {
                        if (flag3)
                            axis.xmjnk = rectB;

                        if (flag2)
                            axis.xmjnj = rect4;
                    }
                    else
                    {
                        if (flag3)
                            axis.xmjnk = rect4;

                        if (flag2)
                            axis.xmjnj = rectB;
                    }
                    // The nib's inner rectangle defaults to its colour blended 50 toward black. A
                    // matching mouse state switches it to a blend toward white (Simple) or toward
                    // rdxjh (Blink, also incrementing rdxjz).
                    ColorRD mouseBiLowTint = axis.m_scaleNib.xmhzk.CalculateGradient(ColorRD.Black, 50);
                    if (flag3)
                    {
                        m_rd.DrawRect(axis.xmjnk, axis.m_scaleNib.xmhzk);
                        if (axis.xmjlm == AxisXYBase.yfdjb.pqalm || axis.xmjpc == AxisXYBase.yfdiz.jlhkq)
                        {
                            if (axis.m_mouseHighlight == Highlight.Simple)
                            {
                                mouseBiLowTint = axis.m_scaleNib.xmhzk.CalculateGradient(ColorRD.White, 50);
                            }
                            else if (axis.m_mouseHighlight == Highlight.Blink)
                            {
                                rdxjz++;
                                mouseBiLowTint = axis.m_scaleNib.xmhzk.CalculateGradient(rdxjh, 50);
                            }
                        }
                        m_rd.DrawRect(new RectangleRD(axis.xmjnk.X + 1, axis.xmjnk.Y + 1, axis.xmjnk.Width - 2, axis.xmjnk.Height - 2), mouseBiLowTint);
                    }
                    if (flag2)
                    {
                        m_rd.DrawRect(axis.xmjnj, axis.m_scaleNib.xmhzk);
                        if (axis.xmjlm == AxisXYBase.yfdjb.pqall || axis.xmjpc == AxisXYBase.yfdiz.jlhkp)
                        {
                            if (axis.m_mouseHighlight == Highlight.Simple)
                            {
                                mouseBiLowTint = axis.m_scaleNib.xmhzk.CalculateGradient(ColorRD.White, 50);
                            }
                            else if (axis.m_mouseHighlight == Highlight.Blink)
                            {
                                rdxjz++;
                                mouseBiLowTint = axis.m_scaleNib.xmhzk.CalculateGradient(rdxjh, 50);
                            }
                        }
                        m_rd.DrawRect(new RectangleRD(axis.xmjnj.X + 1, axis.xmjnj.Y + 1, axis.xmjnj.Width - 2, axis.xmjnj.Height - 2), mouseBiLowTint);
                    }
                }

                // A scale-break mark is drawn by csmed only when fpfks is true for this pass, a
                // segment is given, its index cunxf is not negative, and the break style at that
                // index is not None.
                if (axis.fpfks(renderPass) && segment != null && 0 <= segment.cunxf)
                {
                    var scaleBreak = axis.xmjpa[segment.cunxf];
                    var styleBreak = scaleBreak.m_style;
                    if (styleBreak != ScaleBreakStyle.None)
                    {
                        csmed(axis, segment, scaleBreak);
                    }
                }
            }

            // Title
            if (drawAxis)
            {
                float num29 = tickPathY;
                bool flag4 = false;

                if (xAxisLayout != null)
                {
                    flag4 = xAxisLayout.m_bXAxisTitleAutoplacement;
                }

                int num30 = 0;
                int num31 = 0;
                int num32 = 0;

                // num31 and num32 are how far the visible major and minor ticks reach past the
                // axis line. Far counts the full length, Center half, Near 0. num30 keeps the
                // larger one.
                if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
                {
                    if (axis.m_majorTickStyle.Alignment == Alignment.Far)
                    {
                        num31 = axis.m_majorTickStyle.m_iLineLength;
                    }
                    else if (axis.m_majorTickStyle.Alignment == Alignment.Center)
                    {
                        num31 = axis.m_majorTickStyle.m_iLineLength / 2;
                    }
                    else
                    {
                        num31 = 0;
                    }
                }

                if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible)
                {
                    if (axis.m_minorTickStyle.Alignment == Alignment.Far)
                    {
                        num32 = axis.m_minorTickStyle.m_iLineLength;
                    }
                    else if (axis.m_minorTickStyle.Alignment == Alignment.Center)
                    {
                        num32 = axis.m_minorTickStyle.m_iLineLength / 2;
                    }
                    else
                    {
                        num32 = 0;
                    }
                }

                // More visible.
                num30 = Math.Max(num31, num32);

                if (axis.m_title != null && axis.m_title.m_bVisible)
                {
                    // Set default label rect to zero
                    axis.m_title.xmioo = RectangleRD.Empty;
                    int m_iDistanceFromAxis = axis.m_title.m_iDistanceFromAxis;

                    if (flag4)
                    {
                        // With title auto placement, the title moves by the larger of thickness
                        // and tick reach, plus the gap, xmjov and, with labels shown, xmjmc.
                        // Example: 4, ticks 8, gap 3, xmjov 5, xmjmc 12 gives 8 + 3 + 5 + 12 = 28.
                        int autoplacingSpace = (int)(Math.Max(axis.m_dAxisThickness, num30) + axis.m_dLabelTickGap + axis.xmjov);

                        if (axis.m_bLabelsVisible)
                        {
                            autoplacingSpace += (int)axis.xmjmc;
                        }

                        if (axis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            // Top adds the space minus xmioq to num29; Bottom subtracts the space.
                            num29 += autoplacingSpace - axis.m_title.xmioq;
                        }
                        else if (axis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            num29 -= autoplacingSpace;
                        }

                        // m_iDistanceFromAxis is set to 0 only while csmef places the title, so
                        // the auto offset replaces it. The saved value is restored right after
                        // csmef.
                        axis.m_title.m_iDistanceFromAxis = 0;
                    }

                    if (axis.m_title.xmioi == RectangleRD.Empty)
                    {
                        // The title size xmioi is measured with rdxnq only while it is Empty;
                        // later calls reuse the stored size.
                        axis.m_title.xmioi = rdxnq(axis.m_title.m_strTitleText, axis.m_title.xmhzl);
                    }

                    var crnt = csmef(axis, axis.m_title, num29, ref titleItems, false);
                    titleDrawItems.Add(crnt);

                    axis.m_title.m_iDistanceFromAxis = m_iDistanceFromAxis;
                    // A highlighted title (the object held in xmidx.hqqbf, with highlight not
                    // None) takes its colour from csmdm.
                    if (m_viewXY.xmidx.hqqbf == (object)axis.m_title && axis.m_title.m_mouseHighlight != Highlight.None)
                    {
                        crnt.m_color = csmdm(axis.m_title);
                    }

                    var centerPoint = cslws(crnt, rdxnq);
                    // cslws gives the title's centre point. xmioo becomes the title's rectangle
                    // with its size taken from xmioi and each value truncated to int. csmdi then
                    // draws the fill and border around the centre, rotated by the title angle.
                    var centerPointRect = new RectangleRD(centerPoint.X - axis.m_title.xmioi.Width / 2, centerPoint.Y - axis.m_title.xmioi.Height / 2, axis.m_title.xmioi.Width, axis.m_title.xmioi.Height);
                    axis.m_title.xmioo = new RectangleRD((int)centerPointRect.Left, (int)centerPointRect.Top, (int)centerPointRect.Width, (int)centerPointRect.Height);
                    axis.m_title.hvljx();
                    csmdi(centerPointRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.m_title.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.xmhze, axis.m_title.m_border.xmhzf, false);
                }

                if (axis.m_units != null && axis.m_units.m_bVisible)
                {
                    // Set default label rect to zero
                    axis.m_units.xmioo = RectangleRD.Empty;

                    // The units text starts again from the axis line. It is placed like the title,
                    // but uses xmjow for its offset, subtracts no height for Top, and passes true
                    // to csmef.
                    num29 = tickPathY;
                    int m_iDistanceFromAxis = axis.m_units.m_iDistanceFromAxis;

                    if (flag4)
                    {
                        var num34 = (int)(Math.Max((int)axis.m_dAxisThickness, num30) + axis.m_dLabelTickGap + axis.xmjow);

                        if (axis.m_bLabelsVisible)
                        {
                            num34 += (int)axis.xmjmc;
                        }

                        if (axis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            num29 += num34;
                        }
                        else if (axis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            num29 -= num34;
                        }

                        axis.m_units.m_iDistanceFromAxis = 0;
                    }

                    if (axis.m_units.xmioi == RectangleRD.Empty)
                    {
                        axis.m_units.xmioi = rdxnq(axis.m_units.m_strTitleText, axis.m_units.xmhzl);
                    }

                    var crnt = csmef(axis, axis.m_units, num29, ref titleItems, true);
                    titleDrawItems.Add(crnt);

                    axis.m_units.m_iDistanceFromAxis = m_iDistanceFromAxis;
                    if (m_viewXY.xmidx.hqqbf == (object)axis.m_units && axis.m_units.m_mouseHighlight != Highlight.None)
                    {
                        crnt.m_color = csmdm(axis.m_units);
                    }

                    var centerPoint = cslws(crnt, rdxnq);
                    var centerPointRect = new RectangleRD(centerPoint.X - axis.m_units.xmioi.Width / 2, centerPoint.Y - axis.m_units.xmioi.Height / 2, axis.m_units.xmioi.Width, axis.m_units.xmioi.Height);
                    axis.m_units.xmioo = new RectangleRD((int)centerPointRect.Left, (int)centerPointRect.Top, (int)centerPointRect.Width, (int)centerPointRect.Height);
                    axis.m_units.hvljx();
                    csmdi(centerPointRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.m_units.m_dAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.xmhze, axis.m_units.m_border.xmhzf, false);
                }
            }
        }
    }
}
