/*
 * Draws the Y axes of the XY view and, depending on the two flags, their grid lines and grid
 * strips. The method walks the rdxsa entries of rdxry. For each visible axis it works out the axis
 * X position, the tick spans, the tick values and their screen points, the labels, strips, grid
 * lines, axis band, ticks, title, units and mini scale. Tick labels, titles and mini-scale texts
 * are collected into three lists across all axes and drawn together after the loop. Results such
 * as tick values, formats, minor tick points and the axis rectangle are written back onto each
 * axis for later use. Any exception is reported through cslvn as a warning instead of being
 * rethrown.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {

        /// <summary>
        /// Renders every Y axis in one pass; drawAxes enables tick labels, axis bands, ticks,
        /// titles, units and mini scales, while drawGrid enables strips and grid lines, so a caller
        /// can draw grid and axes in separate passes by calling with different flags.
        /// </summary>
        private void csmjh(bool drawAxes, bool drawGrid)
        {
            // labelState carries the label anchor X, the current label text, the time and color
            // settings and the shared label list; it is passed by ref to avqah so end-point label
            // handling sees and updates the same state.
            yvqeo labelState = default(yvqeo);
            yvqen axesState;
            // axesState.hkwsl holds the drawAxes flag and is what the body tests from here on,
            // because it also travels by ref into avqah.
            axesState.hkwsl = drawAxes;
            // Nothing can be drawn without the rdxsi renderer object, the view and its axis list,
            // so the method leaves quietly when any of them is null.
            if (rdxsi == null || m_viewXY == null || m_viewXY.m_listYAxes == null)
            {
                return;
            }
            try
            {
                // An empty axis list is also a no-op; the repeated null check makes the count zero
                // in that case.
                if (((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0) <= 0)
                {
                    return;
                }
                // When the bottom and top margins together exceed the height rdxkb, the plot area
                // would be negative, so nothing is drawn; a height of exactly zero still
                // continues.
                if (rdxkb - m_viewXY.m_iMarginBottom - m_viewXY.m_iMarginTop < 0)
                {
                    return;
                }
                string numberFormat;
                string customFormat = "";
                int majorTickLength = 0;
                int minorTickLength = 0;
                int majorTickStart = 0;
                int majorTickEnd = 0;
                int minorTickStart = 0;
                int minorTickEnd = 0;
                // ovqjv is the X anchor for the current axis's labels; it is reset here and
                // recomputed for each axis from its tick alignment.
                labelState.ovqjv = 0;
                int axisX;
                double axisMinimum, axisMaximum;
                // The custom-tick arrays and maximum length are filled by kwhwc via ref and reused
                // by later steps on the same axis: the tick X spans, the grid indices and the
                // custom major tick geometry.
                bool[] customTickVisibility = null;
                double[] customTickLengths = null;
                int[] customTickIndices = null;
                double customTickMaxLength = 0.0;
                // Tick labels of all axes go into this one list and are drawn in a single batch
                // after the loop; title/units items and mini-scale items are kept in their own
                // lists because they are drawn under a different clip.
                labelState.ovqjx = new List<BatchTextDrawItem>();
                List<BatchTextDrawItem> titleItems = new List<BatchTextDrawItem>();
                List<BatchTextDrawItem> miniScaleItems = new List<BatchTextDrawItem>();
                int maxPaletteSteps = 0;
                // Palette pass: for each axis whose palette has steps, kjwon is called when
                // m_listSteps and xmicd differ in count, so the two lists match before use; the
                // largest xmicd count is tracked in maxPaletteSteps.
                if (m_viewXY.m_listYAxes != null)
                {
                    IList<AxisY> yAxes = m_viewXY.m_listYAxes;
                    foreach (AxisY paletteAxis in yAxes)
                    {
                        if (paletteAxis.m_bUsePalette && paletteAxis.xmjpv != null && paletteAxis.xmjpv.m_palette != null)
                        {
                            if (((paletteAxis.xmjpv.m_palette.m_listSteps != null) ? paletteAxis.xmjpv.m_palette.m_listSteps.Count : 0) > 0)
                            {
                                ValueRangePalette palette;
                                palette = paletteAxis.xmjpv.m_palette;
                                if (palette.m_listSteps.Count != palette.xmicd.Count)
                                {
                                    palette.kjwon();
                                }
                                if (maxPaletteSteps < palette.xmicd.Count)
                                {
                                    maxPaletteSteps = palette.xmicd.Count;
                                }
                            }
                        }
                    }
                }
                // Layout defaults used when the view has no AxisLayout: no grid strips, manual
                // placement, layered axes, grid axis 0 and no title auto-placement.
                AxisLayout axisLayout;
                axisLayout = m_viewXY.m_axisLayout;
                XYAxisGridStrips gridStrips;
                gridStrips = XYAxisGridStrips.None;
                YAxisAutoPlacement autoPlacement;
                autoPlacement = YAxisAutoPlacement.Off;
                YAxesLayout yAxesLayout;
                yAxesLayout = YAxesLayout.Layered;
                int gridAxisIndex;
                gridAxisIndex = 0;
                bool titleAutoPlacement;
                titleAutoPlacement = false;
                if (axisLayout != null)
                {
                    gridStrips = axisLayout.m_axisGridStrips;
                    autoPlacement = axisLayout.m_YAxisAutoPlacement;
                    yAxesLayout = axisLayout.m_YAxesLayout;
                    gridAxisIndex = axisLayout.m_iYGridAxisIndex;
                    titleAutoPlacement = axisLayout.m_bYAxisTitleAutoplacement;
                }
                // The loop runs over rdxry and rdxsa, not m_listYAxes; the same index also selects
                // the auto-placed X position in rdxsb, so these arrays must stay aligned.
                for (int axisIndex = 0; axisIndex < rdxsa; axisIndex++)
                {
                    yvqep axisContext;
                    axisContext = new yvqep();
                    axisContext.mrscs = rdxry[axisIndex];
                    AxisY axis;
                    axis = axisContext.mrscs;
                    if (axis != null && axis.m_bVisible)
                    {
                        // An axis is skipped only when drawGrid is set, the major grid exists and
                        // is hidden, and strips are None or X-only. For example, a grid pass with
                        // a hidden major grid but Y strips still processes the axis so its strips
                        // get drawn.
                        if (!drawGrid || axis.m_majorGrid == null || axis.m_majorGrid.m_bVisible || (gridStrips != XYAxisGridStrips.None && gridStrips != XYAxisGridStrips.X))
                        {
                            // yspxo is given the view before any axis setting is read, and the
                            // rest of this block reads the axis state as it stands after that
                            // call.
                            axis.yspxo(m_viewXY);
                            labelState.ovqju = axis.m_strLabelsTimeFormat;
                            numberFormat = axis.m_strLabelsNumberFormat;
                            majorTickLength = 0;
                            minorTickLength = 0;
                            labelState.ovqjw = axis.xmjma;
                            axisMinimum = axis.m_dMinimum;
                            axisMaximum = axis.m_dMaximum;
                            axisContext.mrscu = axis.m_labelsFont;
                            axisContext.mrsct = default(PointFloat);
                            // With manual placement, X is the left margin plus the given percent
                            // of the plot width, plus a pixel offset. Example: left margin 50,
                            // rdxkc 850, right margin 50, position 50% gives 50 + round(375) =
                            // 425, then m_iPositionOffset is added.
                            if (autoPlacement == YAxisAutoPlacement.Off)
                            {
                                axisX = m_viewXY.m_iMarginLeft + MathRoutines.RoundToInt(axis.m_dPositionInPercents / 100.0 * (rdxkc - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft)) + axis.m_iPositionOffset;
                            }
                            else
                            {
                                // With auto-placement on, the X value for this index is taken from
                                // rdxsb.
                                axisX = (int)rdxsb[axisIndex];
                            }
                            // Left alignment moves X one thickness to the left and Center moves it
                            // half a thickness, so that axisX is the left edge of the axis band.
                            // The cast binds before the division, so a thickness of 3 shifts by 1
                            // in the Center case.
                            if (axis.m_enumAlignment == AlignmentHorizontal.Left)
                            {
                                axisX -= (int)axis.m_dAxisThickness;
                            }
                            else if (axis.m_enumAlignment == AlignmentHorizontal.Center)
                            {
                                axisX -= (int)axis.m_dAxisThickness / 2;
                            }
                            double[] tickValues;
                            tickValues = null;
                            // For custom ticks, kwhwc returns the tick values and fills the
                            // visibility, per-tick length and index arrays and the longest tick
                            // length; later steps may still replace these tick values.
                            if (axis.m_bCustomTicksEnabled)
                            {
                                tickValues = axis.kwhwc(ref customTickVisibility, ref customTickLengths, ref customTickIndices, drawGrid, axesState.hkwsl, ref customTickMaxLength);
                            }
                            // Major ticks span majorTickStart..majorTickEnd and decide where
                            // labels anchor. Near draws to the left, ending at the band's right
                            // edge, with labels a gap further left. Far starts at axisX and puts
                            // labels a gap right of the end. Center centres on the band with
                            // labels at axisX. Example Near: axisX 100, length 6, thickness 2 and
                            // gap 4 give start 96, end 102 and label X 92.
                            if (axis.m_majorTickStyle != null)
                            {
                                if (axis.m_bCustomTicksEnabled)
                                {
                                    // With custom ticks the span uses the longest custom tick, so
                                    // each shorter tick fits inside it in the tick loop.
                                    majorTickLength = (int)customTickMaxLength;
                                }
                                else
                                {
                                    majorTickLength = axis.m_majorTickStyle.m_iLineLength;
                                }
                                if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                                {
                                    majorTickStart = axisX - majorTickLength + (int)axis.m_dAxisThickness;
                                    labelState.ovqjv = majorTickStart - (int)axis.m_dLabelTickGap;
                                    majorTickEnd = majorTickStart + majorTickLength;
                                }
                                else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                                {
                                    majorTickStart = axisX;
                                    majorTickEnd = axisX + majorTickLength;
                                    labelState.ovqjv = majorTickEnd + (int)axis.m_dLabelTickGap;
                                }
                                else
                                {
                                    majorTickStart = axisX - majorTickLength / 2 + (int)(axis.m_dAxisThickness / 2.0);
                                    majorTickEnd = majorTickStart + majorTickLength;
                                    labelState.ovqjv = axisX;
                                }
                            }
                            else
                            {
                                // Without a major tick style the span is zero-length at axisX;
                                // when labels are visible, xmjpd.X is moved left by the label gap
                                // plus xmjmc.
                                majorTickStart = axisX;
                                majorTickEnd = majorTickStart + majorTickLength;
                                labelState.ovqjv = axisX;
                                if (axis.m_bLabelsVisible)
                                {
                                    axis.xmjpd.X -= (float)(axis.m_dLabelTickGap + axis.xmjmc);
                                }
                            }
                            axisContext.mrsct.X = labelState.ovqjv;
                            // Minor tick spans use the same Near/Far/Center geometry as major
                            // ticks, but they do not move the label anchor.
                            if (axis.m_minorTickStyle != null)
                            {
                                minorTickLength = axis.m_minorTickStyle.m_iLineLength;
                                if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                                {
                                    minorTickStart = axisX - minorTickLength + (int)axis.m_dAxisThickness;
                                    minorTickEnd = minorTickStart + minorTickLength;
                                }
                                else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                                {
                                    minorTickStart = axisX;
                                    minorTickEnd = minorTickStart + minorTickLength;
                                }
                                else
                                {
                                    minorTickStart = axisX - minorTickLength / 2 + (int)(axis.m_dAxisThickness / 2.0);
                                    minorTickEnd = minorTickStart + minorTickLength;
                                }
                            }
                            bool isLogarithmic;
                            isLogarithmic = axis.m_scaleType == ScaleType.Logarithmic;
                            float segmentTop = 0f;
                            float segmentHeight = 0f;
                            // Segment top and height come from the axis itself; a segment shorter
                            // than one pixel skips ticks, labels, strips, grid, axis band, title
                            // and mini scale for this axis.
                            axis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            if (!(segmentHeight < 1f))
                            {
                                // xmjln is refreshed from kwhvk(false) and copied into xmjmc only
                                // while xmjmc is negative, so a non-negative xmjmc already set is
                                // kept.
                                axis.xmjln = axis.kwhvk(false);
                                if (axis.xmjmc < 0f)
                                {
                                    axis.xmjmc = axis.xmjln;
                                }
                                // Without a cached xmjqo, kwhvy produces the tick values for the
                                // segment height and may rewrite the number, time and custom
                                // formats through its ref parameters.
                                if (axis.xmjqo == null)
                                {
                                    tickValues = axis.kwhvy(segmentHeight, ref numberFormat, ref labelState.ovqju, ref customFormat, rdxnq);
                                }
                                else
                                {
                                    // With a cached xmjqo, its stored formats are adopted only
                                    // when custom ticks are off; the tick values become xmjqo in
                                    // both cases, replacing any values from kwhwc.
                                    if (!axis.m_bCustomTicksEnabled)
                                    {
                                        tickValues = axis.xmjqo;
                                        labelState.ovqju = axis.xmjqr;
                                        numberFormat = axis.xmjqq;
                                        customFormat = axis.xmjqp;
                                    }
                                    tickValues = axis.xmjqo;
                                }
                                // The resolved ticks and formats are stored on the axis, so other
                                // code reads what this pass actually drew.
                                axis.xmjls = tickValues;
                                axis.xmjlu = labelState.ovqju;
                                axis.xmjlv = numberFormat;
                                int tickCount = 0;
                                if (tickValues != null)
                                {
                                    tickCount = tickValues.Length;
                                }
                                PointFloat[] tickPoints;
                                // Each tick contributes two points, its start and end on the tick
                                // line; pointIndex advances by 2 per tick, so tick i sits at
                                // entries 2i and 2i+1.
                                tickPoints = new PointFloat[tickCount * 2];
                                int pointIndex;
                                pointIndex = 0;
                                axisContext.mrscv = RectangleRD.Empty;
                                double tickValue;
                                bool showAllCustomLabels;
                                // Custom ticks with division reduction off show every label with
                                // no overlap test.
                                showAllCustomLabels = axis.m_bCustomTicksEnabled && !axis.m_bDivisionReduction;
                                int labelSize = 0;
                                axisContext.mrscr = 0;
                                int labelCount = 0;
                                int labelInterval;
                                // csmdv returns the step between labelled tick indices and reports
                                // through ref a label size and mrscr; mrscr is later used as the
                                // minimum vertical distance between custom labels.
                                labelInterval = csmdv(axis, axis.m_dMinimum, axis.m_dMaximum, numberFormat, labelState.ovqju, tickValues, tickCount, axisContext.mrscu, rdxnq, segmentHeight, ref labelSize, ref axisContext.mrscr);
                                int lastLabelY;
                                // int.MaxValue means no custom label has been placed yet, so the
                                // first one always draws.
                                lastLabelY = int.MaxValue;
                                bool showEndPointLabels;
                                double[] logMinorValues;
                                float graphTop;
                                RectangleRD graphRect;
                                int tickPointCount;
                                PointFloat[] clippedTickPoints;
                                for (int tickIndex = 0; tickIndex < tickCount; tickIndex++)
                                {
                                    tickValue = tickValues[tickIndex];
                                    // kwhvo maps the tick value into the segment's pixel range,
                                    // and both points of the tick share this Y.
                                    tickPoints[pointIndex].Y = axis.kwhvo(tickValue, segmentTop, segmentHeight);
                                    // Custom tick X: Near ends each tick at majorTickEnd, Center
                                    // centres it on the span's midpoint, and other alignments
                                    // start at majorTickStart. Example Center: span 96..102 and a
                                    // tick length 4 give 97..101.
                                    if (axis.m_bCustomTicksEnabled)
                                    {
                                        if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                                        {
                                            tickPoints[pointIndex].X = majorTickEnd - (float)customTickLengths[tickIndex];
                                            tickPoints[pointIndex + 1].X = majorTickEnd;
                                        }
                                        else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                                        {
                                            float centerX;
                                            centerX = (majorTickEnd + majorTickStart) / 2f;
                                            tickPoints[pointIndex].X = centerX - (float)customTickLengths[tickIndex] / 2f;
                                            tickPoints[pointIndex + 1].X = centerX + (float)customTickLengths[tickIndex] / 2f;
                                        }
                                        else
                                        {
                                            tickPoints[pointIndex].X = majorTickStart;
                                            tickPoints[pointIndex + 1].X = majorTickStart + (float)customTickLengths[tickIndex];
                                        }
                                    }
                                    else
                                    {
                                        tickPoints[pointIndex].X = majorTickStart;
                                        tickPoints[pointIndex + 1].X = majorTickEnd;
                                    }
                                    tickPoints[pointIndex + 1].Y = tickPoints[pointIndex].Y;
                                    // Labels are only produced when axes are drawn, labels are
                                    // visible and the tick lies inside min..max inclusive.
                                    // labelCount counts every such tick even if its text ends up
                                    // empty or skipped, and it feeds the end-point threshold
                                    // below.
                                    if (axesState.hkwsl && axis.m_bLabelsVisible && axis.m_dMinimum <= tickValue && tickValue <= axis.m_dMaximum)
                                    {
                                        labelCount++;
                                        // Text from dcffe wins; only an empty or null result falls
                                        // back to FormatAxisValue with the resolved time and
                                        // number formats.
                                        labelState.ovqjt = axis.dcffe(tickValue);
                                        if (string.IsNullOrEmpty(labelState.ovqjt))
                                        {
                                            labelState.ovqjt = axis.FormatAxisValue(tickValue, labelState.ovqju, numberFormat, true);
                                        }
                                        axisContext.mrsct.Y = MathRoutines.RoundToInt(tickPoints[pointIndex].Y);
                                        bool drawLabel;
                                        drawLabel = false;
                                        if (!string.IsNullOrEmpty(labelState.ovqjt))
                                        {
                                            // Custom labels skip overlap: on a normal axis Y must
                                            // be at least mrscr above the last drawn label, on a
                                            // reversed axis at least mrscr below. Example normal:
                                            // last Y 200, mrscr 12; Y 180 draws (192 < 200), Y 190
                                            // does not (202).
                                            if (axis.m_bCustomTicksEnabled)
                                            {
                                                if (showAllCustomLabels || lastLabelY == int.MaxValue)
                                                {
                                                    drawLabel = true;
                                                }
                                                else if (axis.m_bReversed)
                                                {
                                                    if (lastLabelY < axisContext.mrsct.Y - axisContext.mrscr)
                                                    {
                                                        drawLabel = true;
                                                    }
                                                    else
                                                    {
                                                        drawLabel = false;
                                                    }
                                                }
                                                else if (axisContext.mrsct.Y + axisContext.mrscr < lastLabelY)
                                                {
                                                    drawLabel = true;
                                                }
                                                else
                                                {
                                                    drawLabel = false;
                                                }
                                                // Only a label that is actually drawn moves the
                                                // reference Y, so skipped labels don't push later
                                                // ones further away.
                                                if (drawLabel)
                                                {
                                                    lastLabelY = (int)axisContext.mrsct.Y;
                                                }
                                            }
                                            else if (showAllCustomLabels || tickIndex % labelInterval == 0 || (tickIndex == tickCount - 1 && labelInterval == 1))
                                            {
                                                drawLabel = true;
                                            }
                                            if (drawLabel)
                                            {
                                                // The label's horizontal alignment follows the major
                                                // tick alignment, or Center without a tick style,
                                                // and vertical alignment is Far. The item is created
                                                // with axisContext.mrscv passed by ref.
                                                Alignment labelAlignment;
                                                labelAlignment = Alignment.Center;
                                                if (axis.m_majorTickStyle != null)
                                                {
                                                    labelAlignment = axis.m_majorTickStyle.m_enumAlignment;
                                                }
                                                labelState.ovqjx.Add(new BatchTextDrawItem(axisContext.mrsct, null, labelState.ovqjt, axisContext.mrsct, axisContext.mrscu, labelState.ovqjw, labelAlignment, Alignment.Far, axis.m_dLabelsAngle, ref axisContext.mrscv));
                                            }
                                        }
                                    }
                                    pointIndex += 2;
                                }
                                // A threshold of -1 or lower always allows end-point labels;
                                // otherwise they appear only when fewer in-range labels than the
                                // threshold were made. Example: threshold 3 with 2 labels shows
                                // them.
                                showEndPointLabels = axis.m_iEndPointMajorTickThreshold <= -1 || labelCount < axis.m_iEndPointMajorTickThreshold;
                                if (axesState.hkwsl && axis.m_bLabelsVisible && axis.m_bEndPointLabelsVisible && showEndPointLabels)
                                {
                                    // The minimum gets its own label when no tick label was made
                                    // or the minimum lies below the first tick. The first list
                                    // item (index 0) or null with -1 is passed to avqah together
                                    // with the avqaf comparer.
                                    if (labelCount == 0 || axisMinimum < tickValues[0])
                                    {
                                        int firstIndex;
                                        firstIndex = ((labelState.ovqjx.Count > 0) ? 0 : -1);
                                        BatchTextDrawItem firstItem;
                                        firstItem = ((firstIndex >= 0) ? labelState.ovqjx[firstIndex] : null);
                                        axisContext.avqah(axisMinimum, firstItem, firstIndex, new Func<double, double, bool>(axisContext.avqaf), ref axesState, ref labelState);
                                    }
                                    // The same check runs for the maximum against the last tick,
                                    // using the last item in the shared label list and the avqag
                                    // comparer.
                                    if (labelCount == 0 || axisMaximum > tickValues[tickValues.Length - 1])
                                    {
                                        int lastIndex;
                                        lastIndex = labelState.ovqjx.Count - 1;
                                        BatchTextDrawItem lastItem;
                                        lastItem = ((lastIndex >= 0) ? labelState.ovqjx[lastIndex] : null);
                                        axisContext.avqah(axisMaximum, lastItem, lastIndex, new Func<double, double, bool>(axisContext.avqag), ref axesState, ref labelState);
                                    }
                                }
                                // Minor tick points are rebuilt on every pass and exist only when
                                // the minor grid or minor ticks are visible and custom ticks are
                                // off. Linear axes use csmgq; logarithmic axes use csmgr, which
                                // also outputs the minor values.
                                axis.xmjqs = null;
                                logMinorValues = null;
                                if ((axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible) || (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible))
                                {
                                    if (!axis.m_bCustomTicksEnabled)
                                    {
                                        if (!isLogarithmic)
                                        {
                                            axis.xmjqs = csmgq(tickValues, axis, axis.m_dMinimum, axis.m_dMaximum, 1.0, 1.0, minorTickStart, minorTickEnd, segmentTop, segmentTop + segmentHeight);
                                        }
                                        else
                                        {
                                            axis.xmjqs = csmgr(tickPoints, tickValues, false, axis.m_iMinorDivCount, minorTickStart, minorTickEnd, segmentTop, segmentTop + segmentHeight, axis.m_bReversed, axis.m_dLogBase, axis, out logMinorValues);
                                        }
                                    }
                                }
                                // On logarithmic axes with few labels, csmeb gets the middle minor
                                // point's Y (Length/2, so 9 points give index 4). The count tested
                                // is of the shared label list, which includes labels of axes
                                // already processed in this pass.
                                if (axesState.hkwsl && isLogarithmic && axis.xmjqs != null && axis.xmjqs.Length != 0 && labelState.ovqjx.Count <= axis.m_iEndPointMajorTickThreshold && axis.m_bEndPointLabelsVisible)
                                {
                                    Alignment logLabelAlignment;
                                    logLabelAlignment = Alignment.Center;
                                    if (axis.m_majorTickStyle != null)
                                    {
                                        logLabelAlignment = axis.m_majorTickStyle.m_enumAlignment;
                                    }
                                    int divisor;
                                    divisor = 2;
                                    axisContext.mrsct.Y = axis.xmjqs[axis.xmjqs.Length / divisor].Y;
                                    csmeb(labelState.ovqju, axisContext.mrsct, axisContext.mrscu, labelState.ovqjw, axisContext.mrscv, divisor, tickPoints, axis.xmjqs, logMinorValues, labelState.ovqjx, axis, axis.m_title, logLabelAlignment, Alignment.Far);
                                }
                                // The strip and grid clip spans horizontally from rdxri to rdxkc
                                // minus rdxrk and vertically over the axis segment, then is
                                // intersected with m_viewXY.xmigm.
                                graphTop = 0f;
                                axis.GetGraphSegmentTopAndHeight(out graphTop, out segmentHeight);
                                graphRect = new RectangleRD((float)rdxri, graphTop, (float)(rdxkc - rdxri - rdxrk), segmentHeight);
                                graphRect.Intersect(m_viewXY.xmigm);
                                tickPointCount = tickPoints.Length;
                                if (drawGrid)
                                {
                                    if (gridStrips == XYAxisGridStrips.Both || gridStrips == XYAxisGridStrips.Y)
                                    {
                                        // Stacked and Segmented layouts give each axis its own
                                        // strips; in the layered layout only the axis at the grid
                                        // axis index draws them.
                                        if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented || axisIndex == gridAxisIndex)
                                        {
                                            // Custom ticks form strips in pairs (0,1), (2,3) and
                                            // so on, since the index also advances inside the
                                            // loop; an unpaired last tick makes no strip. Each
                                            // pair is tested with jdpce against tickValues: both
                                            // true spans tick to tick, only the start true runs to
                                            // the maximum, only the end true runs from the
                                            // minimum, neither true adds nothing.
                                            if (axis.m_bCustomTicksEnabled)
                                            {
                                                int customTickCount;
                                                customTickCount = axis.xmjlw.Count;
                                                if (customTickCount > 1)
                                                {
                                                    for (int customIndex = 0; customIndex < customTickCount; customIndex++)
                                                    {
                                                        CustomAxisTick startTick;
                                                        startTick = axis.xmjlw[customIndex];
                                                        float startTickY;
                                                        startTickY = MathRoutines.RoundToInt(axis.kwhvo(startTick.m_dValue, graphTop, segmentHeight));
                                                        customIndex++;
                                                        if (customIndex < customTickCount)
                                                        {
                                                            CustomAxisTick endTick;
                                                            endTick = axis.xmjlw[customIndex];
                                                            float endTickY;
                                                            endTickY = MathRoutines.RoundToInt(axis.kwhvo(endTick.m_dValue, graphTop, segmentHeight));
                                                            float stripStart = 0f;
                                                            float stripEnd = 0f;
                                                            bool addStrip = false;
                                                            if (ExtensionsClass.jdpce<double>(tickValues, startTick.m_dValue) && ExtensionsClass.jdpce<double>(tickValues, endTick.m_dValue))
                                                            {
                                                                stripStart = startTickY;
                                                                stripEnd = endTickY;
                                                                addStrip = true;
                                                            }
                                                            else if (ExtensionsClass.jdpce<double>(tickValues, startTick.m_dValue) && !ExtensionsClass.jdpce<double>(tickValues, endTick.m_dValue))
                                                            {
                                                                stripStart = startTickY;
                                                                stripEnd = MathRoutines.RoundToInt(axis.kwhvo(axis.m_dMaximum, graphTop, segmentHeight));
                                                                addStrip = true;
                                                            }
                                                            else if (!ExtensionsClass.jdpce<double>(tickValues, startTick.m_dValue) && ExtensionsClass.jdpce<double>(tickValues, endTick.m_dValue))
                                                            {
                                                                stripStart = MathRoutines.RoundToInt(axis.kwhvo(axis.m_dMinimum, graphTop, segmentHeight));
                                                                stripEnd = endTickY;
                                                                addStrip = true;
                                                            }
                                                            if (addStrip)
                                                            {
                                                                RectangleRD customStrip;
                                                                customStrip = default(RectangleRD);
                                                                customStrip.X = (float)rdxri;
                                                                customStrip.Width = (float)(rdxkc - rdxrk - rdxri);
                                                                customStrip.Height = Math.Abs(stripStart - stripEnd);
                                                                customStrip.Y = Math.Min(stripStart, stripEnd);
                                                                // Each custom strip covers the full plot width and
                                                                // the span between its two rounded Y values,
                                                                // whichever is higher.
                                                                rdxra.Add(customStrip);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (2 < tickPointCount)
                                            {
                                                int valueIndex;
                                                valueIndex = 0;
                                                int valueCount;
                                                valueCount = tickValues.Length;
                                                // xmjpm remembers a tick value on the axis across
                                                // redraws; while xjary holds for it or it is zero,
                                                // it is seeded from successive tick values.
                                                while ((ChartTools.xjary(axis.xmjpm) || axis.xmjpm == 0.0) && valueIndex < valueCount)
                                                {
                                                    axis.xmjpm = tickValues[valueIndex++];
                                                }
                                                double stripPeriod;
                                                // The strip period is two tick spacings. If the
                                                // first tick's phase differs from xmjpm's by more
                                                // than an eighth of a period, strips start at the
                                                // second tick. Example: ticks 0, 10, 20 with xmjpm
                                                // 10 give period 20 and |0 − 10| > 2.5, so strips
                                                // start at index 2. After scrolling to 10, 20, … the
                                                // phase matches and they start at 0, keeping the
                                                // same bands shaded.
                                                stripPeriod = (tickValues[1] - tickValues[0]) * 2.0;
                                                int firstStripIndex;
                                                firstStripIndex = 0;
                                                if (stripPeriod / 8.0 < Math.Abs(Math.Abs(tickValues[0] % stripPeriod) - Math.Abs(axis.xmjpm % stripPeriod)))
                                                {
                                                    axis.xmjpm = tickValues[1];
                                                    firstStripIndex = 2;
                                                }
                                                else
                                                {
                                                    axis.xmjpm = tickValues[0];
                                                }
                                                RectangleRD strip;
                                                strip = RectangleRD.Empty;
                                                strip.X = (float)rdxri;
                                                strip.Y = (float)rdxrj;
                                                strip.Width = (float)(rdxkc - rdxrk - rdxri);
                                                int stripIndex;
                                                stripIndex = firstStripIndex;
                                                // Regular strips replace the whole rdxra list each
                                                // pass.
                                                rdxra.Clear();
                                                int pointCount;
                                                pointCount = tickPoints.Length;
                                                strip.Y = tickPoints[2].Y;
                                                float tickGap;
                                                tickGap = Math.Abs(tickPoints[0].Y - tickPoints[2].Y);
                                                float direction;
                                                // On a normal axis larger values sit higher on
                                                // screen (Y falls), so direction is -1; a reversed
                                                // axis uses +1.
                                                direction = (axis.m_bReversed ? 1f : -1f);
                                                // Each step covers four point entries (two ticks),
                                                // shading every other interval while the strip still
                                                // overlaps the segment. Past the last tick,
                                                // positions are extrapolated from the previous strip
                                                // and the tick gap. Example normal, ticks at Y 400,
                                                // 350, 300: index 0 gives 400..450, beyond the first
                                                // tick, and index 4 gives 300..350.
                                                for (; graphTop <= strip.Y + strip.Height && (segmentHeight + graphTop >= strip.Y && stripIndex <= pointCount + 2); stripIndex += 4)
                                                {
                                                    float stripTop = 0f;
                                                    float stripBottom = 0f;
                                                    stripBottom = ((stripIndex < pointCount) ? tickPoints[stripIndex].Y : (strip.Y + (direction > 0f ? strip.Height : 0f) + 2f * tickGap * direction));
                                                    stripTop = ((stripIndex <= 2 || stripIndex > pointCount) ? (stripBottom - tickGap * direction) : tickPoints[stripIndex - 2].Y);
                                                    strip.Height = Math.Abs(stripTop - stripBottom);
                                                    strip.Y = Math.Min(stripBottom, stripTop);
                                                    rdxra.Add(strip);
                                                }
                                            }
                                            // Strips are drawn with the graph rectangle set
                                            // through tdbqn and the previous rectangle from tdbqm
                                            // restored afterwards. The geometry from tdbqs, built
                                            // with xmjpo, is disposed right after tdbpz draws it.
                                            if (0 < rdxra.Count)
                                            {
                                                RectangleRD previousClip;
                                                previousClip = rdxsi.tdbqm();
                                                rdxsi.tdbqn(graphRect);
                                                ryehh stripsGeometry;
                                                stripsGeometry = rdxsi.tdbqs(rdxra.ToArray(), axis.xmjpo, axis.xmjpo, Direction.Horizontal, 0f, axis.xmjpo);
                                                rdxsi.tdbpz(stripsGeometry, true);
                                                DrawData.Dispose(stripsGeometry);
                                                rdxsi.tdbqn(previousClip);
                                            }
                                        }
                                    }
                                }
                                // csmdt limits the tick points to the segment's Y range; major
                                // grid lines and major ticks both use this result, while minor
                                // ticks are limited separately.
                                clippedTickPoints = csmdt(tickPoints, segmentTop, segmentTop + segmentHeight);
                                // Grid lines are drawn inside the graph rectangle and the prior
                                // rectangle is restored after both minor and major lines.
                                if (drawGrid)
                                {
                                    RectangleRD gridClip;
                                    gridClip = rdxsi.tdbqm();
                                    rdxsi.tdbqn(graphRect);
                                    // The minor grid relies on the minor points computed above,
                                    // which exist under the same visibility and non-custom
                                    // conditions. Grid lines are always drawn 1 px wide without
                                    // anti-aliasing, copying only color and pattern from the grid
                                    // settings.
                                    if (axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible && !axis.m_bCustomTicksEnabled)
                                    {
                                        LineStyle minorGridStyle;
                                        minorGridStyle = new LineStyle(null);
                                        minorGridStyle.m_enumAntiAliasing = LineAntialias.None;
                                        minorGridStyle.xmhzk = axis.m_minorGrid.xmhzk;
                                        minorGridStyle.m_enumPattern = axis.m_minorGrid.m_enumPattern;
                                        minorGridStyle.m_iPatternScale = axis.m_minorGrid.m_iPatternScale;
                                        minorGridStyle.m_dWidth = 1.0;
                                        ryehh minorGridGeometry;
                                        minorGridGeometry = rdxsi.tdbqd(csmjk(axis.xmjqs, false), true, minorGridStyle, false);
                                        rdxsi.tdbpz(minorGridGeometry, true);
                                        minorGridStyle.Dispose();
                                    }
                                    if (axis.m_majorGrid != null && axis.m_majorGrid.m_bVisible)
                                    {
                                        LineStyle majorGridStyle;
                                        majorGridStyle = new LineStyle(null);
                                        majorGridStyle.m_enumAntiAliasing = LineAntialias.None;
                                        majorGridStyle.xmhzk = axis.m_majorGrid.xmhzk;
                                        majorGridStyle.m_enumPattern = axis.m_majorGrid.m_enumPattern;
                                        majorGridStyle.m_iPatternScale = axis.m_majorGrid.m_iPatternScale;
                                        majorGridStyle.m_dWidth = 1.0;
                                        ryehh majorGridGeometry;
                                        majorGridGeometry = null;
                                        // Custom ticks draw grid lines only at the indices
                                        // returned by kwhwd, which takes the custom indices,
                                        // visibility and chart size into account.
                                        if (axis.m_bCustomTicksEnabled)
                                        {
                                            int[] gridTickIndices;
                                            gridTickIndices = null;
                                            gridTickIndices = axis.kwhwd(tickPoints, customTickIndices, customTickVisibility, m_viewXY, rdxkb, rdxkc, axis.m_majorGrid);
                                            majorGridGeometry = rdxsi.tdbqg(csmjk(clippedTickPoints, false), true, majorGridStyle, false, gridTickIndices);
                                        }
                                        else
                                        {
                                            majorGridGeometry = rdxsi.tdbqd(csmjk(clippedTickPoints, false), true, majorGridStyle, false);
                                        }
                                        rdxsi.tdbpz(majorGridGeometry, true);
                                        majorGridStyle.Dispose();
                                    }
                                    rdxsi.tdbqn(gridClip);
                                }
                                // The remaining items (axis band, ticks, title, units and mini
                                // scale) belong to the axes pass only.
                                if (axesState.hkwsl)
                                {
                                    int axisLineX;
                                    axisLineX = axisX;
                                    RectangleRD axisRect;
                                    axisRect = default(RectangleRD);
                                    // Undoing the earlier alignment shift gives axisRect.X = axisX
                                    // for Left and Right, while Center lands close to axisX. The
                                    // rectangle starts half a pixel above the segment, is stored
                                    // in xmjni, and is filled with xmjlz only when its width and
                                    // height are positive.
                                    if (axis.m_enumAlignment == AlignmentHorizontal.Left)
                                    {
                                        axisLineX += (int)axis.m_dAxisThickness;
                                        axisRect.X = (float)(axisLineX - (int)axis.m_dAxisThickness);
                                    }
                                    else if (axis.m_enumAlignment == AlignmentHorizontal.Center)
                                    {
                                        axisLineX += (int)axis.m_dAxisThickness / 2;
                                        axisRect.X = (float)axisLineX - (float)axis.m_dAxisThickness / 2f;
                                    }
                                    else if (axis.m_enumAlignment == AlignmentHorizontal.Right)
                                    {
                                        axisRect.X = (float)axisLineX;
                                    }
                                    axisRect.Width = (float)axis.m_dAxisThickness;
                                    axisRect.Y = segmentTop - 0.5f;
                                    axisRect.Height = segmentHeight;
                                    axis.xmjni = axisRect;
                                    if (0f < axisRect.Width && 0f < axisRect.Height)
                                    {
                                        rdxsi.tdbqo(axisRect, axis.xmjlz);
                                    }
                                    // Minor ticks are drawn solid, 1 px wide, from the minor
                                    // points limited to the segment, and only when custom ticks
                                    // are off.
                                    if (axis.m_minorTickStyle != null && axis.xmjqs != null && axis.xmjqs.Length != 0 && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
                                    {
                                        LineStyle minorTickStyle;
                                        minorTickStyle = new LineStyle(null);
                                        minorTickStyle.m_enumAntiAliasing = LineAntialias.None;
                                        minorTickStyle.xmhzk = axis.m_minorTickStyle.xmhzk;
                                        minorTickStyle.m_enumPattern = LinePattern.Solid;
                                        minorTickStyle.m_iPatternScale = 1;
                                        minorTickStyle.m_dWidth = 1.0;
                                        PointFloat[] minorTickPoints;
                                        minorTickPoints = csmdt(axis.xmjqs, segmentTop, segmentTop + segmentHeight);
                                        ryehh minorTickGeometry;
                                        minorTickGeometry = rdxsi.tdbqd(minorTickPoints, true, minorTickStyle, true);
                                        rdxsi.tdbpz(minorTickGeometry, true);
                                        minorTickStyle.Dispose();
                                    }
                                    if (axis.m_majorTickStyle != null && tickPoints != null && tickPointCount > 0 && axis.m_majorTickStyle.m_bVisible)
                                    {
                                        LineStyle majorTickStyle;
                                        majorTickStyle = new LineStyle(null);
                                        majorTickStyle.m_enumAntiAliasing = LineAntialias.None;
                                        majorTickStyle.xmhzk = axis.m_majorTickStyle.xmhzk;
                                        majorTickStyle.m_enumPattern = LinePattern.Solid;
                                        majorTickStyle.m_iPatternScale = 1;
                                        majorTickStyle.m_dWidth = 1.0;
                                        ryehh majorTickGeometry;
                                        majorTickGeometry = null;
                                        // Whatever xmjpx holds is disposed and nulled before new
                                        // major tick geometry is built; custom ticks pass their
                                        // indices to tdbqg so only the selected ticks draw.
                                        DrawData.DisposeAndNull(ref axis.xmjpx);
                                        if (axis.m_bCustomTicksEnabled)
                                        {
                                            majorTickGeometry = rdxsi.tdbqg(clippedTickPoints, true, majorTickStyle, false, customTickIndices);
                                        }
                                        else
                                        {
                                            majorTickGeometry = rdxsi.tdbqd(clippedTickPoints, true, majorTickStyle, true);
                                        }
                                        rdxsi.tdbpz(majorTickGeometry, true);
                                        majorTickStyle.Dispose();
                                    }
                                    if (axis.m_title != null && axis.m_title.m_bVisible)
                                    {
                                        int titleX;
                                        titleX = axisX;
                                        int titleDistance;
                                        titleDistance = axis.m_title.m_iDistanceFromAxis;
                                        BatchTextDrawItem titleItem;
                                        PointFloat titleCenter;
                                        RectangleRD savedTitleRect;
                                        SharedFont titleFont;
                                        RectangleRD titleRect;
                                        // Title auto-placement shifts the title past the widest of
                                        // the axis band and the tick length (the custom maximum
                                        // from dcffi if larger), plus the gap and the label width
                                        // xmjmc. Example: thickness 2, tick 6, gap 4 and xmjmc 30
                                        // move it 40 px.
                                        if (titleAutoPlacement)
                                        {
                                            YAxisTitleAlignmentHorizontal titleAlignment;
                                            titleAlignment = axis.m_title.m_enumHorizAlign;
                                            int tickLength = 0;
                                            if (axis.m_majorTickStyle != null)
                                            {
                                                tickLength = axis.m_majorTickStyle.m_iLineLength;
                                            }
                                            int customTickLength = 0;
                                            if (axis.m_bCustomTicksEnabled)
                                            {
                                                customTickLength = axis.dcffi();
                                                if (tickLength < customTickLength)
                                                {
                                                    tickLength = customTickLength;
                                                }
                                            }
                                            int titleOffset;
                                            titleOffset = (int)(Math.Max(axis.m_dAxisThickness, (double)tickLength) + axis.m_dLabelTickGap);
                                            if (axis.m_bLabelsVisible)
                                            {
                                                titleOffset += (int)axis.xmjmc;
                                            }
                                            if (titleAlignment == YAxisTitleAlignmentHorizontal.Right)
                                            {
                                                titleX += titleOffset;
                                            }
                                            else if (titleAlignment == YAxisTitleAlignmentHorizontal.Left)
                                            {
                                                titleX -= titleOffset;
                                            }
                                            // The distance from the axis is zeroed only while
                                            // csmji lays out the title, because the auto offset
                                            // already places it, and it is restored right after.
                                            axis.m_title.m_iDistanceFromAxis = 0;
                                        }
                                        titleItem = csmji(axis, axis.m_title, titleX, segmentTop, segmentTop + segmentHeight, ref titleItems);
                                        axis.m_title.m_iDistanceFromAxis = titleDistance;
                                        // The title's background and border are drawn by csmjm
                                        // around the title centre, using text measured at 90% font
                                        // size. xmioi holds that measurement only during the call
                                        // and is then restored.
                                        titleItem.m_rectFTextMeasured = rdxnq.Invoke(axis.m_title.m_strTitleText, axis.m_title.xmhzl);
                                        titleCenter = cslws(titleItem, rdxnq);
                                        savedTitleRect = axis.m_title.xmioi;
                                        titleFont = new SharedFont(axis.m_title.xmhzl, axis.m_title.xmhzl.Size * 0.9f);
                                        axis.m_title.xmioi = rdxnq.Invoke(axis.m_title.m_strTitleText, titleFont);
                                        titleRect = new RectangleRD(titleCenter.X - axis.m_title.xmioi.Width / 2f, titleCenter.Y - axis.m_title.xmioi.Height / 2f, axis.m_title.xmioi.Width, axis.m_title.xmioi.Height);
                                        csmjm(titleRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.m_title.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.xmhze, axis.m_title.m_border.xmhzf);
                                        axis.m_title.xmioi = savedTitleRect;
                                    }
                                    if (axis.m_units != null)
                                    {
                                        // The units rectangle xmioo is cleared on every pass, even
                                        // when units are hidden.
                                        axis.m_units.xmioo = RectangleRD.Empty;
                                    }
                                    if (axis.m_units != null && axis.m_units.m_bVisible)
                                    {
                                        int unitsX;
                                        unitsX = axisX;
                                        int unitsDistance;
                                        unitsDistance = axis.m_units.m_iDistanceFromAxis;
                                        SharedFont unitsFont;
                                        BatchTextDrawItem unitsItem;
                                        PointFloat unitsCenter;
                                        RectangleRD savedUnitsRect, unitsRect;
                                        // The units offset differs from the title's: custom tick
                                        // lengths are ignored, and the gap is added only when
                                        // labels are visible. Example: thickness 2, tick 6, gap 4
                                        // and xmjmc 30 give 40, or 6 with labels hidden.
                                        if (titleAutoPlacement)
                                        {
                                            YAxisTitleAlignmentHorizontal unitsAlignment;
                                            unitsAlignment = axis.m_units.m_enumHorizAlign;
                                            int unitsTickLength = 0;
                                            if (axis.m_majorTickStyle != null)
                                            {
                                                unitsTickLength = axis.m_majorTickStyle.m_iLineLength;
                                            }
                                            int unitsOffset;
                                            unitsOffset = Math.Max((int)axis.m_dAxisThickness, unitsTickLength);
                                            if (axis.m_bLabelsVisible)
                                            {
                                                unitsOffset += (int)(axis.m_dLabelTickGap + axis.xmjmc);
                                            }
                                            if (unitsAlignment == YAxisTitleAlignmentHorizontal.Left)
                                            {
                                                unitsX -= unitsOffset;
                                            }
                                            else if (unitsAlignment == YAxisTitleAlignmentHorizontal.Right)
                                            {
                                                unitsX += unitsOffset;
                                            }
                                            axis.m_units.m_iDistanceFromAxis = 0;
                                        }
                                        // The units text is measured with a 90% size font for both
                                        // the item and its background box, and xmioi is restored
                                        // after csmjm draws the box.
                                        unitsFont = new SharedFont(axis.m_units.xmhzl, axis.m_units.xmhzl.Size * 0.9f);
                                        unitsItem = csmji(axis, axis.m_units, unitsX, segmentTop, segmentTop + segmentHeight, ref titleItems);
                                        axis.m_units.m_iDistanceFromAxis = unitsDistance;
                                        unitsItem.m_rectFTextMeasured = rdxnq.Invoke(axis.m_units.m_strTitleText, unitsFont);
                                        unitsCenter = cslws(unitsItem, rdxnq);
                                        savedUnitsRect = axis.m_units.xmioi;
                                        axis.m_units.xmioi = rdxnq.Invoke(axis.m_units.m_strTitleText, unitsFont);
                                        unitsRect = new RectangleRD(unitsCenter.X - axis.m_units.xmioi.Width / 2f, unitsCenter.Y - axis.m_units.xmioi.Height / 2f, axis.m_units.xmioi.Width, axis.m_units.xmioi.Height);
                                        csmjm(unitsRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.m_units.m_dAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.xmhze, axis.m_units.m_border.xmhzf);
                                        axis.m_units.xmioi = savedUnitsRect;
                                    }
                                }
                                // While the mini scale is laid out, RectangleRD.Empty is set
                                // through tdbqn and the prior rectangle is restored afterwards. In
                                // the layered layout, other axes whose mini scales share both
                                // alignments are counted and this axis's list index is found.
                                if (axis.m_miniScale != null && axesState.hkwsl && axis.m_miniScale.m_bVisible)
                                {
                                    RectangleRD miniScaleClip;
                                    miniScaleClip = rdxsi.tdbqm();
                                    rdxsi.tdbqn(RectangleRD.Empty);
                                    int sameAlignedCount = 0;
                                    int ownIndex = 0;
                                    int offsetX, offsetY;
                                    if (yAxesLayout == YAxesLayout.Layered)
                                    {
                                        for (int otherIndex = 0; otherIndex < m_viewXY.m_listYAxes.Count; otherIndex++)
                                        {
                                            if (m_viewXY.m_listYAxes[otherIndex] != axis)
                                            {
                                                if (m_viewXY.m_listYAxes[otherIndex].m_miniScale.m_enumHorizAlign == axis.m_miniScale.m_enumHorizAlign && m_viewXY.m_listYAxes[otherIndex].m_miniScale.m_enumVertAlign == axis.m_miniScale.m_enumVertAlign)
                                                {
                                                    sameAlignedCount++;
                                                }
                                            }
                                            else
                                            {
                                                ownIndex = otherIndex;
                                            }
                                        }
                                    }
                                    offsetX = 0;
                                    offsetY = 0;
                                    // Same-aligned mini scales are spread by steps of twice their
                                    // preferred width. Example: width 20 with three such axes and
                                    // own index 1 gives Left 40, Center 0 and Right -40. Integer
                                    // arithmetic is used and offsetY stays 0.
                                    if (sameAlignedCount > 0)
                                    {
                                        if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            offsetX = ownIndex * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2;
                                        }
                                        else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            offsetX = -(sameAlignedCount + 1) * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2 / 2 + ownIndex * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2 + (int)axis.m_miniScale.m_preferredSize.m_dWidth;
                                        }
                                        else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                                        {
                                            offsetX = ownIndex * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2 - sameAlignedCount * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2;
                                        }
                                    }
                                    csmjl(axis, segmentTop, segmentTop + segmentHeight, offsetX, offsetY, ref miniScaleItems);
                                    rdxsi.tdbqn(miniScaleClip);
                                }
                            }
                        }
                    }
                }
                // After all axes, the tick labels are drawn in one batch. Mini-scale texts and
                // titles follow under rdxsm, and the previous rectangle is restored before the
                // three lists go to jdpbf.
                rdxsi.tdbql(labelState.ovqjx);
                RectangleRD savedClip;
                savedClip = rdxsi.tdbqm();
                rdxsi.tdbqn(rdxsm);
                if (miniScaleItems.Count > 0)
                {
                    rdxsi.tdbql(miniScaleItems);
                }
                if (titleItems.Count > 0)
                {
                    rdxsi.tdbql(titleItems);
                }
                rdxsi.tdbqn(savedClip);
                ExtensionsClass.jdpbf<BatchTextDrawItem>(miniScaleItems);
                ExtensionsClass.jdpbf<BatchTextDrawItem>(titleItems);
                ExtensionsClass.jdpbf<BatchTextDrawItem>(labelState.ovqjx);
            }
            catch (Exception exception)
            {
                // Any exception during drawing is reported as a warning through cslvn with its
                // text, stack trace and the exception itself, and is not rethrown, so rendering of
                // the rest of the chart continues.
                cslvn(MessageSeverity.Warning, MessageType.Unknown, this, exception.ToString(), exception.StackTrace, false, exception);
            }
        }
    }
}
