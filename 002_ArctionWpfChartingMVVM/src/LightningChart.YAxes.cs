/*
 * Draws the Y axes of the XY view in one of two passes chosen by flags: a grid pass that fills and
 * paints alternating grid strips and grid lines, and an objects pass that paints the axis body,
 * ticks, scale nibs, tick labels, titles, units and mini scales. For each axis in the draw array
 * it first lays out the axis horizontally (tick, label and area extents), then gets tick values
 * from the cache, from custom ticks or from a fresh calculation, and uses the tick points for
 * labels, strips, grid lines and tick lines. Text is not drawn per axis: labels, titles and mini
 * scale texts are collected in lists and drawn in batches after the loop, then registered with the
 * view's auto label locator. Results are also written back onto each axis (area and axis
 * rectangles, last ticks and formats, scale nib rectangles, title bounds, cached draw data), and
 * any exception is reported as a warning instead of being thrown.
 */
using System;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// drawGrid selects the strip and grid-line work and drawObjects selects the axis body,
        /// ticks, labels and texts, so one call can do either part or both; the per-axis layout and
        /// tick calculation run in both cases.
        /// </summary>
        private void DrawYAxes(bool drawObjects, bool drawGrid)
        {
            // Without a renderer, an XY view or its Y axis list there is nothing to draw into or
            // from, so the method returns before touching any shared state.
            if (m_rd == null || m_viewXY == null || m_viewXY.m_listYAxes == null) return;

            try
            {
                // Returns when there are no Y axes or when the top and bottom margins leave a
                // negative height for the graph.
                if ((m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0) <= 0) return;
                if (m_iChartHeight - m_viewXY.m_iMarginBottom - m_viewXY.m_iMarginTop < 0) return;
                // The shared strip rectangle list is emptied only in a grid pass, because only
                // grid passes fill and draw it.
                if (drawGrid) m_listGridStripRects.Clear();
                m_rd.EnableAntiAlias(true);
                m_rd.EnableAntiAlias(false);
                string numberFormat;
                string customFormat = "";
                string timeFormat;
                string tickLabel;
                int majorTickLength = 0;
                int minorTickLength = 0;
                int majorTickStart = 0;
                int majorTickEnd = 0;
                int minorTickStart = 0;
                int minorTickEnd = 0;
                int labelX = 0;
                int axisX;
                double minimum;
                double maximum;
                bool[] customTickFlags = null;
                double[] customTickLengths = null;
                int[] customTickGroups = null;
                double maxCustomTickLength = 0;
                // These four lists gather text items across all axes; they are drawn in batches
                // after the axis loop and released at the end of the method.
                List<BatchTextDrawItem> listLabels = new List<BatchTextDrawItem>();
                List<BatchTextDrawItem> listTitles = new List<BatchTextDrawItem>();
                List<BatchTextDrawItem> listMiniScale = new List<BatchTextDrawItem>();
                List<BatchTextDrawItem> listTitleItems = new List<BatchTextDrawItem>();
                int maxPaletteColors = 0;
                bool bUsePalette = false;
                if (m_viewXY.m_listYAxes != null)
                {
                    // Scans every axis in the view list, not only the ones drawn, so
                    // maxPaletteColors holds the largest palette color count and the palette
                    // effect loaded later is sized for any axis; a palette whose step and color
                    // counts differ is refreshed with UpdateColors before its colors are counted.
                    foreach (AxisY yAxis in m_viewXY.m_listYAxes ?? System.Linq.Enumerable.Empty<AxisY>())
                    {
                        if (yAxis.m_bUsePalette && yAxis.m_axisFill?.m_palette != null)
                        {
                            if ((yAxis.m_axisFill.m_palette.m_listSteps != null ? yAxis.m_axisFill.m_palette.m_listSteps.Count : 0) > 0)
                            {
                                ValueRangePalette palette = yAxis.m_axisFill.m_palette;
                                if (palette.m_listSteps.Count != palette.m_listColors.Count)
                                {
                                    palette.UpdateColors();
                                }
                                if (maxPaletteColors < palette.m_listColors.Count) maxPaletteColors = palette.m_listColors.Count;
                                // This flag is recomputed for each axis before it is read in the
                                // objects pass.
                                bUsePalette = true;
                            }
                        }
                    }
                }
                // When the view has no axis layout these defaults apply: no grid strips, manual
                // axis placement, layered axes, grid strip axis index 0 and no title
                // autoplacement.
                ViewXY.AxisLayout layout = m_viewXY.m_axisLayout;
                XYAxisGridStrips gridStrips = XYAxisGridStrips.None;
                YAxisAutoPlacement autoPlacement = YAxisAutoPlacement.Off;
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                int iYGridAxisIndex = 0;
                bool bYAxisTitleAutoplacement = false;
                if (layout != null)
                {
                    gridStrips = layout.m_axisGridStrips;
                    autoPlacement = layout.m_YAxisAutoPlacement;
                    yAxesLayout = layout.m_YAxesLayout;
                    iYGridAxisIndex = layout.m_iYGridAxisIndex;
                    bYAxisTitleAutoplacement = layout.m_bYAxisTitleAutoplacement;
                }
                // Axes are taken from m_arrayYAxesToDraw up to m_iYAxisDrawCount, so axisIndex
                // indexes that draw array and the auto position array, not the view's axis list.
                for (int axisIndex = 0; axisIndex < m_iYAxisDrawCount; axisIndex++)
                {
                    AxisY axis = m_arrayYAxesToDraw[axisIndex];
                    if (axis != null && axis.m_bVisible)
                    {
                        // In an objects pass every visible axis is processed; in a grid pass an
                        // axis is processed when its major grid is missing or visible, or when the
                        // strip mode is neither None nor X.
                        if (drawGrid == false || axis.m_majorGrid == null || axis.m_majorGrid.m_bVisible || (gridStrips != XYAxisGridStrips.None && gridStrips != XYAxisGridStrips.X))
                        {
                            if (axis != null) axis.PrepareForRendering(m_viewXY);
                            bool bScaleNibsVisible = axis.AreScaleNibsVisible(m_viewXY);
                            timeFormat = axis.m_strLabelsTimeFormat;
                            numberFormat = axis.m_strLabelsNumberFormat;
                            majorTickLength = 0;
                            minorTickLength = 0;
                            var labelsColor = axis.m_labelsColorRD;
                            minimum = axis.m_dMinimum;
                            maximum = axis.m_dMaximum;
                            var labelsFont = axis.m_labelsFont;
                            PointFloat labelPosition = default(PointFloat);
                            // With manual placement the axis position is the left margin plus a
                            // percentage of the width between the margins plus a pixel offset; for
                            // example margins 50 and 30 on a 1000 pixel chart leave 920 pixels, so
                            // 50% gives 50 + 460 = 510 before the offset; with auto placement the
                            // precomputed position for this draw index is used.
                            if (autoPlacement == YAxisAutoPlacement.Off)
                            {
                                axisX = m_viewXY.m_iMarginLeft + MathRoutines.RoundToInt(axis.m_dPositionInPercents / 100.0 * (m_iChartWidth - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft)) + axis.m_iPositionOffset;
                            }
                            else
                            {
                                axisX = (int)m_arrayYAxisAutoPositions[axisIndex];
                            }
                            // Left alignment moves the start left by the full thickness and Center
                            // by half of it, so axisX becomes the left edge of the axis body; the
                            // cast binds before the division, so a thickness of 5 shifts a
                            // centered axis by 2.
                            if (axis.m_enumAlignment == AlignmentHorizontal.Left) axisX -= (int)axis.m_dAxisThickness;
                            else if (axis.m_enumAlignment == AlignmentHorizontal.Center) axisX -= (int)axis.m_dAxisThickness / 2;

                            // Custom ticks are sorted before their values are read whenever they
                            // are marked dirty.
                            if (axis.m_bCustomTicksEnabled && axis.m_bCustomTicksDirty) axis.SortCustomTicks();
                            double[] ticks = null;
                            if (axis.m_bCustomTicksEnabled)
                            {
                                // GetCustomTickValues also fills the flag, length and group arrays
                                // and the largest custom tick length; these arrays are reused
                                // below for tick point lengths, grid line groups and tick line
                                // groups.
                                ticks = axis.GetCustomTickValues(ref customTickFlags, ref customTickLengths, ref customTickGroups, drawGrid, drawObjects, ref maxCustomTickLength);
                            }
                            // Near ticks end at the axis body's right edge and labels sit left of
                            // them, Far ticks start at axisX with labels to their right, and
                            // centered ticks straddle the body with labels at axisX; for example
                            // Near with axisX 100, thickness 4, length 8 and gap 3 gives ticks 96
                            // to 104 and labelX 93.
                            if (axis.m_majorTickStyle != null)
                            {
                                if (axis.m_bCustomTicksEnabled) majorTickLength = (int)maxCustomTickLength;
                                else majorTickLength = axis.m_majorTickStyle.m_iLineLength;
                                // A hidden major tick style counts as zero length, so the ticks
                                // collapse onto the axis and the labels move in next to it.
                                if (axis.m_majorTickStyle.m_bVisible == false) majorTickLength = 0;
                                if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                                {
                                    majorTickStart = axisX - majorTickLength + (int)axis.m_dAxisThickness;
                                    labelX = majorTickStart - (int)axis.m_dLabelTickGap;
                                    majorTickEnd = majorTickStart + majorTickLength;
                                    axis.m_rectAxisArea.X = (float)labelX;
                                    // For Near ticks the reserved axis area starts at the left
                                    // edge of the label column, so the labels sit inside it.
                                    if (axis.m_bLabelsVisible) axis.m_rectAxisArea.X -= axis.m_fLabelsWidth;
                                }
                                else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                                {
                                    majorTickStart = axisX;
                                    majorTickEnd = axisX + majorTickLength;
                                    labelX = majorTickEnd + (int)axis.m_dLabelTickGap;
                                    axis.m_rectAxisArea.X = (float)majorTickStart;
                                }
                                else
                                {
                                    majorTickStart = axisX - majorTickLength / 2 + (int)(axis.m_dAxisThickness / 2.0);
                                    majorTickEnd = majorTickStart + majorTickLength;
                                    labelX = axisX;
                                    axis.m_rectAxisArea.X = (float)majorTickStart;
                                }
                            }
                            else
                            {
                                // Without a major tick style the tick length stays at the 0 set
                                // above, labels start at axisX and the area is widened to the left
                                // by the gap plus the label width.
                                majorTickStart = axisX;
                                majorTickEnd = majorTickStart + majorTickLength;
                                labelX = axisX;
                                axis.m_rectAxisArea.X = (float)majorTickStart;
                                if (axis.m_bLabelsVisible) axis.m_rectAxisArea.X -= (float)(axis.m_dLabelTickGap + axis.m_fLabelsWidth);
                            }
                            // The area width is the wider of the tick, gap and label extent or the
                            // axis thickness; for example ticks 8, gap 3 and labels 40 give 51
                            // pixels even on a 4 pixel axis.
                            if (axis.m_bLabelsVisible)
                                axis.m_rectAxisArea.Width = (float)System.Math.Max(majorTickLength + axis.m_dLabelTickGap + axis.m_fLabelsWidth, axis.m_dAxisThickness);
                            else
                                axis.m_rectAxisArea.Width = (float)System.Math.Max((double)majorTickLength, axis.m_dAxisThickness);
                            //labels
                            labelPosition.X = labelX;
                            // Minor ticks follow the same three alignment rules as major ticks but
                            // get no label offset.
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
                            bool bLogarithmic = axis.m_scaleType == ScaleType.Logarithmic;
                            float y0 = 0;
                            float height = 0;
                            // The axis's vertical segment gives its top and height; an axis less
                            // than one pixel high is skipped for the rest of this pass, after its
                            // area X and width were already updated.
                            axis.GetGraphSegmentTopAndHeight(out y0, out height);
                            if (height < 1) continue;
                            // Labels width is recalculated when either stored width is negative,
                            // and the calculated value replaces the labels width only when that
                            // width is negative, so a non-negative width already set is kept.
                            if (axis.m_fLabelsWidth < 0 || axis.m_iCalculatedLabelsWidth < 0)
                            {
                                axis.m_iCalculatedLabelsWidth = axis.CalculateLabelsWidth(true);
                            }
                            if (axis.m_fLabelsWidth < 0) axis.m_fLabelsWidth = axis.m_iCalculatedLabelsWidth;
                            // Without a tick cache the ticks come from CalculateTicks, which gets
                            // the segment height and may rewrite the three format strings; with a
                            // cache and custom ticks off the cached ticks and formats are used;
                            // with a cache and custom ticks on the custom values from above stay.
                            if (axis.m_cachedTicks == null) ticks = axis.CalculateTicks(height, ref numberFormat, ref timeFormat, ref customFormat, m_textDimensionFunc);
                            else if (!axis.m_bCustomTicksEnabled)
                            {
                                ticks = axis.m_cachedTicks;
                                timeFormat = axis.m_strCachedTimeFormat;
                                numberFormat = axis.m_strCachedNumberFormat;
                                customFormat = axis.m_strCachedCustomFormat;
                            }
                            // The ticks and formats actually used are stored on the axis so code
                            // that runs after rendering can read what was drawn.
                            axis.m_lastTicks = ticks;
                            axis.m_strLastTimeFormat = timeFormat;
                            axis.m_strLastNumberFormat = numberFormat;
                            int tickCount = 0;
                            if (ticks != null) tickCount = ticks.Length;
                            // Each tick takes two points, the start and end of its horizontal
                            // line, so tickPointIndex advances by 2 per tick and
                            // SetYAxisTickPoints writes at that index.
                            PointFloat[] tickPoints = new PointFloat[tickCount * 2];

                            int tickPointIndex = 0;
                            RectangleRD labelsRect = RectangleRD.Empty;

                            axis.m_rectAxisArea.Y = y0;
                            axis.m_rectAxisArea.Height = height;

                            double tickValue;

                            // With custom ticks and division reduction off, every custom label in
                            // range is drawn without any spacing filter.
                            bool bMethod2 = axis.m_bCustomTicksEnabled && !axis.m_bDivisionReduction;

                            int iLabelCount = 0;
                            int labelMinimumGap = 0;
                            int iVisibleLabels = 0;
                            // CalculateLabelInterval returns N so that every N-th generated tick
                            // gets a label, and also fills the label count and the minimum pixel
                            // gap used for custom tick and end point labels.
                            int iEveryNTick = CalculateLabelInterval(axis, axis.m_dMinimum, axis.m_dMaximum, numberFormat, timeFormat, ticks, tickCount, labelsFont, m_textDimensionFunc, height, ref iLabelCount, ref labelMinimumGap);
                            int lastDrawnCustomTick = int.MaxValue;
                            // Tick points are computed for every tick, but a label is queued only
                            // in an objects pass, with labels visible and the tick value inside
                            // the axis minimum and maximum.
                            for (int q = 0; q < tickCount; q++)
                            {
                                tickValue = ticks[q];
                                SetYAxisTickPoints(majorTickStart, majorTickEnd, customTickLengths, axis, y0, height, tickPoints, tickPointIndex, tickValue, q);
                                if (drawObjects && axis.m_bLabelsVisible == true &&
                                    axis.m_dMinimum <= tickValue && tickValue <= axis.m_dMaximum)
                                {
                                    iVisibleLabels++;
                                    // A custom label text takes precedence; only when it is null
                                    // or empty is the value formatted with the current time and
                                    // number formats.
                                    tickLabel = axis.GetCustomTickLabel(tickValue);
                                    if (string.IsNullOrEmpty(tickLabel)) tickLabel = axis.FormatAxisValue(tickValue, timeFormat, numberFormat, true);
                                    labelPosition.Y = MathRoutines.RoundToInt(tickPoints[tickPointIndex].Y);
                                    bool bMustDraw = false;
                                    if (!string.IsNullOrEmpty(tickLabel))
                                    {
                                        // Custom tick labels are thinned by pixel distance:
                                        // int.MaxValue means nothing is drawn yet, so the first
                                        // label always passes; otherwise a non-reversed axis needs
                                        // Y plus the gap below the last drawn Y, so with last 300
                                        // and gap 12 a label at 290 is skipped and one at 280 is
                                        // drawn, and a reversed axis uses the mirrored test.
                                        if (axis.m_bCustomTicksEnabled)
                                        {
                                            if (bMethod2 || lastDrawnCustomTick == int.MaxValue) bMustDraw = true;
                                            else if (axis.m_bReversed)
                                            {
                                                if (lastDrawnCustomTick < labelPosition.Y - labelMinimumGap) bMustDraw = true;
                                            }
                                            else
                                            {
                                                if (labelPosition.Y + labelMinimumGap < lastDrawnCustomTick) bMustDraw = true;
                                            }
                                            if (bMustDraw) lastDrawnCustomTick = (int)labelPosition.Y;
                                        }
                                        else
                                        {
                                            // Generated ticks are labeled at indices divisible by
                                            // N, counting from the first tick; for example N = 3
                                            // labels ticks 0, 3, 6 and so on.
                                            if (bMethod2 || q % iEveryNTick == 0 || (q == tickCount - 1 && iEveryNTick == 1)) bMustDraw = true;
                                        }
                                        if (bMustDraw)
                                        {
                                            // The label's horizontal alignment follows the major
                                            // tick alignment, centered when there is no major tick
                                            // style, and its vertical alignment is Far.
                                            Arction.RenderingDefinitions.Alignment alignment = Arction.RenderingDefinitions.Alignment.Center;
                                            if (axis.m_majorTickStyle != null) alignment = axis.m_majorTickStyle.m_enumAlignment;
                                            listLabels.Add(new BatchTextDrawItem(labelPosition, null, tickLabel, labelPosition, labelsFont, labelsColor, alignment, Arction.RenderingDefinitions.Alignment.Far, axis.m_dLabelsAngle, ref labelsRect));
                                        }
                                    }
                                }
                                tickPointIndex += 2;
                            }

                            // A threshold of -1 or lower lets end point labels through; otherwise
                            // they appear only while fewer labels than the threshold were visible,
                            // so a threshold of 3 with 2 visible labels allows them.
                            bool endPointLabelsAllowed = axis.m_iEndPointMajorTickThreshold > -1 ? iVisibleLabels < axis.m_iEndPointMajorTickThreshold : true;
                            if (drawObjects &&
                                axis.m_bLabelsVisible && axis.m_bEndPointLabelsVisible && endPointLabelsAllowed)
                            {
                                // The minimum gets its own label when no tick label was in range
                                // or the range starts below the first tick; the first queued
                                // label, or none, is passed in together with the IsBelowFirstTick
                                // test for the helper to check against.
                                if (iVisibleLabels == 0 || minimum < ticks[0])
                                {
                                    int index = listLabels.Count > 0 ? 0 : -1;
                                    BatchTextDrawItem existingLabel = index >= 0 ? listLabels[index] : null;
                                    AddYAxisEndPointLabel(axis, minimum, existingLabel, index, new Func<double, double, bool>(IsBelowFirstTick),
                                        labelsFont, labelsColor, timeFormat, labelX, labelMinimumGap, ref labelPosition, ref labelsRect, listLabels);
                                }
                                // The maximum is handled the same way against the last queued
                                // label and the last tick, with the IsAboveLastTick test.
                                if (iVisibleLabels == 0 || maximum > ticks[ticks.Length - 1])
                                {
                                    int index = listLabels.Count - 1;
                                    BatchTextDrawItem existingLabel = index >= 0 ? listLabels[index] : null;
                                    AddYAxisEndPointLabel(axis, maximum, existingLabel, index, new Func<double, double, bool>(IsAboveLastTick),
                                        labelsFont, labelsColor, timeFormat, labelX, labelMinimumGap, ref labelPosition, ref labelsRect, listLabels);
                                }
                            }
                            // Minor tick points are cleared on every pass and rebuilt only when
                            // the minor grid or minor ticks are visible and custom ticks are off:
                            // linear axes space them between the major ticks within the segment,
                            // and logarithmic axes derive them from the major tick points,
                            // division count and log base, which also returns the minor values.
                            axis.m_minorTickPoints = null;

                            double[] minorTickValues = null;
                            if ((axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible) || (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible))
                            {
                                if (!axis.m_bCustomTicksEnabled)
                                {
                                    if (!bLogarithmic)
                                    {
                                        axis.m_minorTickPoints = CreateMinorTicks(ticks, axis, axis.m_dMinimum,
                                            axis.m_dMaximum, 1, 1, minorTickStart, minorTickEnd, y0, y0 + height);
                                    }
                                    else
                                    {
                                        axis.m_minorTickPoints = CreateLogMinorTicks(tickPoints, ticks, false,
                                            axis.m_iMinorDivCount, minorTickStart, minorTickEnd,
                                            y0, y0 + height, axis.m_bReversed, axis.m_dLogBase, axis, out minorTickValues);
                                    }
                                }
                            }
                            // On logarithmic axes with end point labels on and no more queued
                            // labels than the threshold, minor ticks also get labels; itemStep is
                            // 2 because each minor tick has two points, and the start Y is taken
                            // from the middle of the minor point array.
                            if (drawObjects && bLogarithmic && axis.m_minorTickPoints != null && axis.m_minorTickPoints.Length != 0 && listLabels.Count <= axis.m_iEndPointMajorTickThreshold && axis.m_bEndPointLabelsVisible)
                            {
                                Arction.RenderingDefinitions.Alignment alignment = Arction.RenderingDefinitions.Alignment.Center;
                                if (axis.m_majorTickStyle != null) alignment = axis.m_majorTickStyle.m_enumAlignment;
                                int itemStep = 2;
                                labelPosition.Y = axis.m_minorTickPoints[axis.m_minorTickPoints.Length / itemStep].Y;
                                AddLogMinorTickLabels(timeFormat, labelPosition, labelsFont, labelsColor, labelsRect, itemStep,
                                    tickPoints, axis.m_minorTickPoints, minorTickValues, listLabels, axis, axis.m_title, alignment, Arction.RenderingDefinitions.Alignment.Far);
                            }
                            int tickPointCount = tickPoints.Length;

                            // The clip rectangle spans the graph horizontally between the graph
                            // margins and covers this axis's segment vertically, cut to the graph
                            // area, so strips and grid lines never spill into other segments or
                            // margins.
                            float segmentTop = 0;
                            axis.GetGraphSegmentTopAndHeight(out segmentTop, out height);
                            RectangleRD rectClip = new RectangleRD((float)m_iGraphMarginLeft, segmentTop, (float)(m_iChartWidth - m_iGraphMarginLeft - m_iGraphMarginRight), height);
                            rectClip.Intersect(m_viewXY.m_rectGraphArea);
                            // Strips are painted only in a grid pass with strip mode Both or Y; in
                            // stacked or segmented layouts each axis paints its own, while in the
                            // layered layout only the axis at the grid axis index does.
                            if (drawGrid && (gridStrips == XYAxisGridStrips.Both || gridStrips == XYAxisGridStrips.Y) &&
                                (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented || axisIndex == iYGridAxisIndex))
                            {
                                // Custom grid entries are taken in pairs because q is advanced
                                // twice per loop, so values 0, 10, 20, 30 give strips 0 to 10 and
                                // 20 to 30; when only one end of a pair is among the ticks the
                                // strip runs to the axis maximum or from the minimum, when neither
                                // is, no strip is added, and an unpaired last entry adds nothing.
                                if (axis.m_bCustomTicksEnabled)
                                {
                                    CustomAxisTickCollection list = axis.m_listSortedCustomGrids;
                                    int listCount = list.Count;
                                    if (listCount > 1)
                                    {
                                        for (int q = 0; q < listCount; q++)
                                        {
                                            CustomAxisTick tickP = list[q];
                                            float startY = MathRoutines.RoundToInt(axis.ValueToCoordinate(tickP.m_dValue, segmentTop, height));
                                            q++;
                                            if (q < listCount)
                                            {
                                                CustomAxisTick tickN = list[q];
                                                float endY = MathRoutines.RoundToInt(axis.ValueToCoordinate(tickN.m_dValue, segmentTop, height));
                                                float sY = 0, eY = 0; bool bDraw = false;
                                                if (ExtensionsClass.ContainsValue<double>(ticks, tickP.m_dValue) && ExtensionsClass.ContainsValue<double>(ticks, tickN.m_dValue))
                                                {
                                                    sY = startY;
                                                    eY = endY;
                                                    bDraw = true;
                                                }
                                                else if (ExtensionsClass.ContainsValue<double>(ticks, tickP.m_dValue) && !ExtensionsClass.ContainsValue<double>(ticks, tickN.m_dValue))
                                                {
                                                    sY = startY;
                                                    eY = MathRoutines.RoundToInt(axis.ValueToCoordinate(axis.m_dMaximum, segmentTop, height));
                                                    bDraw = true;
                                                }
                                                else if (!ExtensionsClass.ContainsValue<double>(ticks, tickP.m_dValue) && ExtensionsClass.ContainsValue<double>(ticks, tickN.m_dValue))
                                                {
                                                    sY = MathRoutines.RoundToInt(axis.ValueToCoordinate(axis.m_dMinimum, segmentTop, height));
                                                    eY = endY;
                                                    bDraw = true;
                                                }
                                                if (bDraw)
                                                {
                                                    RectangleRD line = default(RectangleRD);
                                                    line.X = (float)m_iGraphMarginLeft;
                                                    line.Width = (float)(m_iChartWidth - m_iGraphMarginRight - m_iGraphMarginLeft);
                                                    line.Height = Math.Abs(sY - eY);
                                                    line.Y = Math.Min(sY, eY);
                                                    m_listGridStripRects.Add(line);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (2 < tickPointCount)
                                {
                                    // The stored reference value is replaced by successive ticks
                                    // while it is invalid or zero; the step covers two tick
                                    // intervals, one strip and one gap, and when the first tick's
                                    // phase within that step differs from the reference's by more
                                    // than step/8, strips start at the second tick; for example
                                    // ticks 0, 10, 20 with reference 10 give step 20 and a phase
                                    // difference of 10, above 2.5, so offset becomes 2.
                                    int j = 0;
                                    int n = ticks.Length;
                                    while ((ChartTools.IsInvalidValue(axis.m_dGridStripReferenceValue) || axis.m_dGridStripReferenceValue == 0) && j < n) axis.m_dGridStripReferenceValue = ticks[j++];
                                    double step = (ticks[1] - ticks[0]) * 2;
                                    int offset = 0;
                                    if (step / 8.0 < Math.Abs(Math.Abs(ticks[0] % step) - Math.Abs(axis.m_dGridStripReferenceValue % step)))
                                    {
                                        axis.m_dGridStripReferenceValue = ticks[1];
                                        offset = 2;
                                    }
                                    else axis.m_dGridStripReferenceValue = ticks[0];

                                    RectangleRD line = default(RectangleRD);
                                    line.X = (float)m_iGraphMarginLeft;
                                    line.Width = (float)(m_iChartWidth - m_iGraphMarginRight - m_iGraphMarginLeft);
                                    int pointIndex = offset;
                                    // The list is cleared again so only this axis's strips are
                                    // painted.
                                    m_listGridStripRects.Clear();
                                    int pointCount = tickPoints.Length;
                                    // Strips are one tick interval high and taken at every other
                                    // interval, with pointIndex stepping 4 points; for example
                                    // ticks at Y 400, 350, 300, 250 on a non-reversed axis give
                                    // 400 to 450 extrapolated below the first tick, then 300 to
                                    // 350, then 200 to 250 with the end extrapolated beyond the
                                    // last tick, and the loop stops once the index passes the
                                    // point count plus 2 or the strip leaves the segment.
                                    line.Y = tickPoints[2].Y;
                                    float stripHeight = Math.Abs(tickPoints[0].Y - tickPoints[2].Y);
                                    float direction = axis.m_bReversed ? 1 : -1;
                                    for (; segmentTop <= line.Y + line.Height && (height + segmentTop >= line.Y && pointIndex <= pointCount + 2); pointIndex += 4)
                                    {
                                        float startY = 0;
                                        float endY = 0;
                                        endY = pointIndex < pointCount ? tickPoints[pointIndex].Y : line.Y + (direction > 0 ? line.Height : 0) + 2.0f * stripHeight * direction;
                                        startY = (pointIndex <= 2 || pointIndex > pointCount) ?
                                            (endY - stripHeight * direction) :
                                            tickPoints[pointIndex - 2].Y;
                                        line.Height = Math.Abs(startY - endY);
                                        line.Y = Math.Min(endY, startY);
                                        m_listGridStripRects.Add(line);
                                    }
                                }
                                // Strips are drawn with the renderer clip switched to the axis
                                // segment and restored afterward; their draw data is built and
                                // disposed on every call, unlike the grid line draw data cached on
                                // the axis.
                                if (0 < m_listGridStripRects.Count)
                                {
                                    RectangleRD rectClipPrev = m_rd.GetClipRect();
                                    m_rd.SetClipRect(rectClip);
                                    Arction.RenderingEngine.DrawData drawData = m_rd.MakeRectListDrawData(m_listGridStripRects.ToArray(),
                                        axis.m_gridStripColor, axis.m_gridStripColor, Arction.RenderingDefinitions.Direction.Vertical, 0, axis.m_gridStripColor);
                                    m_rd.DrawWithDrawData(drawData);
                                    Arction.RenderingEngine.DrawData.Dispose(drawData);
                                    m_rd.SetClipRect(rectClipPrev);
                                }
                            }
                            // The clipped major tick points feed both the major grid lines and the
                            // major tick lines.
                            PointFloat[] clippedTickPoints = ClipTickPoints(tickPoints, y0, y0 + height);
                            if (drawGrid)
                            {
                                RectangleRD rectClipPrev = m_rd.GetClipRect();
                                m_rd.SetClipRect(rectClip);
                                // Grid draw data is cached on the axis and built only while the
                                // field is null, so it is rebuilt only after that field has been
                                // set to null; the minor grid is skipped for custom ticks.
                                if (axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible && !axis.m_bCustomTicksEnabled)
                                {
                                    if (axis.m_minorGridDrawData == null)
                                    {
                                        m_rd.MakeLineDrawData(ref axis.m_minorGridDrawData, CreateGridLinePoints(axis.m_minorTickPoints,
                                            false, axis.m_minorGrid), true, 1, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1,
                                            Arction.RenderingDefinitions.LineAntialias.Normal, axis.m_minorGrid.m_colorRD.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Normal, true, false);
                                    }
                                    m_rd.DrawWithDrawData(axis.m_minorGridDrawData);
                                }
                                if (axis.m_majorGrid != null && axis.m_majorGrid.m_bVisible)
                                {
                                    if (axis.m_majorGridDrawData == null)
                                    {
                                        // For custom ticks the major grid lines get group indices
                                        // from GetCustomGridLineGroups and a color argument of 0,
                                        // instead of the single grid color used otherwise.
                                        if (axis.m_bCustomTicksEnabled)
                                        {
                                            int[] gridLineGroups = axis.GetCustomGridLineGroups(clippedTickPoints, customTickGroups, customTickFlags, m_viewXY, m_iChartHeight, m_iChartWidth, axis.m_majorGrid);
                                            m_rd.MakeLineDrawData(CreateGridLinePoints(clippedTickPoints,
                                                false, axis.m_majorGrid), true, 1, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1,
                                                Arction.RenderingDefinitions.LineAntialias.Normal, 0, Arction.RenderingDefinitions.LineJointMitering.Normal, true, false, gridLineGroups, ref axis.m_majorGridDrawData);
                                        }
                                        else
                                        {
                                            m_rd.MakeLineDrawData(ref axis.m_majorGridDrawData, CreateGridLinePoints(clippedTickPoints,
                                                false, axis.m_majorGrid), true, 1, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1,
                                                Arction.RenderingDefinitions.LineAntialias.Normal, axis.m_majorGrid.m_colorRD.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Normal, true, false);
                                        }
                                    }
                                    m_rd.DrawWithDrawData(axis.m_majorGridDrawData);
                                }
                                m_rd.SetClipRect(rectClipPrev);
                            }
                            if (drawObjects)
                            {
                                // The alignment shift made earlier is undone to find the nominal
                                // axis position, from which the axis rectangle and the scale nib X
                                // are placed for Left, Center and Right alignment; the rectangle
                                // is stored on the axis.
                                int axisPosition = axisX;
                                RectangleRD rcAxis = default(RectangleRD);
                                float nibX = 0;
                                if (axis.m_enumAlignment == AlignmentHorizontal.Left)
                                {
                                    axisPosition += (int)axis.m_dAxisThickness;
                                    rcAxis.X = (float)(axisPosition - (int)axis.m_dAxisThickness);
                                    nibX = (float)(axisPosition - axis.m_scaleNib.m_size.m_dWidth);
                                }
                                else if (axis.m_enumAlignment == AlignmentHorizontal.Center)
                                {
                                    axisPosition += (int)axis.m_dAxisThickness / 2;
                                    rcAxis.X = axisPosition - (float)axis.m_dAxisThickness / 2f;
                                    nibX = axisPosition - (float)(axis.m_scaleNib.m_size.m_dWidth / 2);
                                }
                                else if (axis.m_enumAlignment == AlignmentHorizontal.Right)
                                {
                                    rcAxis.X = (float)axisPosition;
                                    nibX = axisPosition;
                                }
                                rcAxis.Width = (float)axis.m_dAxisThickness;
                                rcAxis.Y = y0;
                                rcAxis.Height = height;

                                axis.m_rectAxis = rcAxis;

                                int paletteStepCount = 0;
                                if (axis.m_axisFill != null && axis.m_axisFill.m_palette != null && axis.m_axisFill.m_palette.m_listSteps != null)
                                {
                                    paletteStepCount = axis.m_axisFill.m_palette.m_listSteps.Count;
                                }
                                // The palette effect is loaded with the largest color count found
                                // across all axes; if it fails to load, the rest of this axis
                                // (body, ticks, nibs, titles, mini scale) is skipped for this
                                // pass.
                                bUsePalette = axis.m_bUsePalette && paletteStepCount > 0;
                                if (bUsePalette)
                                {
                                    m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.Palette, new int[] { maxPaletteColors }));
                                    if (!m_rd.CurrentEffectLoaded()) continue;
                                    m_rd.CurrentEffectSetTechnique(StringTable.Get(31317));
                                    SetPaletteEffectParameters(axis, axis.m_axisFill.m_palette);
                                    m_rd.CurrentEffectBegin();
                                    m_rd.CurrentEffectBeginPass(0);
                                }

                                m_rd.DrawRect(rcAxis, axis.m_axisColorRD);
                                // A highlighted axis gets an inner rectangle inset by one pixel,
                                // blended halfway toward white or toward the blink color; the
                                // blink variant also advances the blink counter.
                                if (axis.IsHighlighted())
                                {
                                    if (axis.m_mouseHighlight == Highlight.Simple)
                                    {
                                        m_rd.DrawRect(new RectangleRD(rcAxis.X + 1, rcAxis.Y + 1, rcAxis.Width - 2, rcAxis.Height - 2), axis.m_axisColorRD.CalculateGradient(ColorRD.White, 50));
                                    }
                                    else if (axis.m_mouseHighlight == Highlight.Blink)
                                    {
                                        m_iBlinkCounter++;
                                        m_rd.DrawRect(new RectangleRD(rcAxis.X + 1, rcAxis.Y + 1, rcAxis.Width - 2, rcAxis.Height - 2), axis.m_axisColorRD.CalculateGradient(m_blinkColor, 50));
                                    }
                                }
                                if (bUsePalette)
                                {
                                    m_rd.CurrentEffectEndPass();
                                    m_rd.CurrentEffectEnd();
                                }

                                // Minor tick lines are drawn only for non-custom ticks, and their
                                // draw data is built from clipped points only while the cached
                                // field is null.
                                if (axis.m_minorTickStyle != null && axis.m_minorTickPoints != null && axis.m_minorTickPoints.Length != 0 && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
                                {
                                    if (axis.m_minorTicksDrawData == null)
                                    {
                                        PointFloat[] minorTickPointsDraw = ClipTickPoints(axis.m_minorTickPoints, y0, y0 + height);
                                        m_rd.MakeLineDrawData(ref axis.m_minorTicksDrawData, minorTickPointsDraw, true, 1, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1,
                                            Arction.RenderingDefinitions.LineAntialias.Normal, axis.m_minorTickStyle.m_colorRD.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Normal, true, false);
                                    }
                                    m_rd.DrawWithDrawData(axis.m_minorTicksDrawData);
                                }

                                // Unlike the grid, the major tick draw data is passed to
                                // MakeLineDrawData by ref on every draw; for custom ticks the
                                // group indices are used instead of the tick style color.
                                if (axis.m_majorTickStyle != null && tickPoints != null && tickPointCount > 0 && axis.m_majorTickStyle.m_bVisible)
                                {
                                    if (axis.m_bCustomTicksEnabled)
                                    {
                                        m_rd.MakeLineDrawData(clippedTickPoints, true, 1, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1,
                                        Arction.RenderingDefinitions.LineAntialias.Normal, 0, Arction.RenderingDefinitions.LineJointMitering.Normal, true, false, customTickGroups, ref axis.m_majorTicksDrawData);
                                    }
                                    else
                                    {
                                        m_rd.MakeLineDrawData(ref axis.m_majorTicksDrawData, clippedTickPoints, true, 1, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1,
                                        Arction.RenderingDefinitions.LineAntialias.Normal, axis.m_majorTickStyle.m_colorRD.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Normal, true, false);
                                    }
                                    m_rd.DrawWithDrawData(axis.m_majorTicksDrawData);
                                }

                                // The two nibs are squares at the top and bottom of the segment;
                                // the top one is the maximum unless the axis is reversed, and each
                                // is filled in the nib color with a one pixel inset drawn halfway
                                // toward black, or toward white or the blink color while that nib
                                // is dragged or highlighted.
                                if (bScaleNibsVisible)
                                {
                                    RectangleRD rc;
                                    rc = new RectangleRD(nibX, y0, (float)axis.m_scaleNib.m_size.Width, (float)axis.m_scaleNib.m_size.Height);
                                    RectangleRD rc2 = new RectangleRD(nibX, (float)(y0 + height - axis.m_scaleNib.m_size.Height), (float)axis.m_scaleNib.m_size.Width, (float)axis.m_scaleNib.m_size.Height);
                                    if (axis.m_bReversed) axis.m_rectMaxScaleNib = rc2; else axis.m_rectMaxScaleNib = rc;
                                    m_rd.DrawRect(axis.m_rectMaxScaleNib, axis.m_scaleNib.m_colorRD);
                                    ColorRD cr = axis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.Black, 50);
                                    if (axis.m_draggedScaleNib == AxisXYBase.ScaleNibPart.Maximum || axis.m_highlightedScaleNib == AxisXYBase.ScaleNibHighlight.Maximum)
                                    {
                                        if (axis.m_mouseHighlight == Highlight.Simple)
                                        {
                                            cr = axis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50);
                                        }
                                        else if (axis.m_mouseHighlight == Highlight.Blink)
                                        {
                                            m_iBlinkCounter++;
                                            cr = axis.m_scaleNib.m_colorRD.CalculateGradient(m_blinkColor, 50);
                                        }
                                    }
                                    m_rd.DrawRect(new RectangleRD(axis.m_rectMaxScaleNib.X + 1, axis.m_rectMaxScaleNib.Y + 1, axis.m_rectMaxScaleNib.Width - 2, axis.m_rectMaxScaleNib.Height - 2), cr);
                                    if (axis.m_bReversed) axis.m_rectMinScaleNib = rc; else axis.m_rectMinScaleNib = rc2;
                                    m_rd.DrawRect(axis.m_rectMinScaleNib, axis.m_scaleNib.m_colorRD);
                                    cr = axis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.Black, 50);
                                    if (axis.m_draggedScaleNib == AxisXYBase.ScaleNibPart.Minimum || axis.m_highlightedScaleNib == AxisXYBase.ScaleNibHighlight.Minimum)
                                    {
                                        if (axis.m_mouseHighlight == Highlight.Simple)
                                        {
                                            cr = axis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50);
                                        }
                                        else if (axis.m_mouseHighlight == Highlight.Blink)
                                        {
                                            m_iBlinkCounter++;
                                            cr = axis.m_scaleNib.m_colorRD.CalculateGradient(m_blinkColor, 50);
                                        }
                                    }
                                    m_rd.DrawRect(new RectangleRD(axis.m_rectMinScaleNib.X + 1, axis.m_rectMinScaleNib.Y + 1, axis.m_rectMinScaleNib.Width - 2, axis.m_rectMinScaleNib.Height - 2), cr);
                                }

                                // Bounds are reset on every objects pass so a hidden title is left
                                // with empty bounds.
                                if (axis.m_title != null)
                                {
                                    axis.m_title.m_rectBounds = RectangleRD.Empty;
                                }
                                if (axis.m_title != null && axis.m_title.m_bVisible)
                                {
                                    int titleX = axisX;
                                    int savedXOffset = axis.m_title.m_iDistanceFromAxis;

                                    // With autoplacement the title moves past the ticks, gap and
                                    // labels on its aligned side, for example ticks 8, gap 3 and
                                    // labels 40 move a left-aligned title 51 pixels left; the
                                    // distance from the axis is zeroed only while the draw item is
                                    // created and restored right after.
                                    if (bYAxisTitleAutoplacement)
                                    {
                                        YAxisTitleAlignmentHorizontal horizAlign = axis.m_title.m_enumHorizAlign;
                                        int ticksLength = 0;
                                        if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
                                            ticksLength = axis.m_majorTickStyle.m_iLineLength;
                                        int customTicksLength = 0;
                                        // Custom ticks can be longer than the tick style length,
                                        // so the larger of the two sets the offset.
                                        if (axis.m_bCustomTicksEnabled)
                                        {
                                            customTicksLength = axis.GetMaxCustomTickLength();
                                            if (ticksLength < customTicksLength) ticksLength = customTicksLength;
                                        }
                                        int commonOffsetForTitle = (int)(ticksLength + axis.m_dLabelTickGap);
                                        if (axis.m_bLabelsVisible) commonOffsetForTitle += (int)axis.m_fLabelsWidth;

                                        if (horizAlign == YAxisTitleAlignmentHorizontal.Right)
                                            titleX += commonOffsetForTitle;
                                        else if (horizAlign == YAxisTitleAlignmentHorizontal.Left)
                                            titleX -= commonOffsetForTitle;
                                        axis.m_title.m_iDistanceFromAxis = 0; //whole thing is computed with offset 0
                                    }

                                    BatchTextDrawItem drawItem = CreateYAxisTitleDrawItem(axis, axis.m_title, titleX, y0, y0 + height, ref listTitles, ref listTitleItems);

                                    axis.m_title.m_iDistanceFromAxis = savedXOffset;

                                    // The title background and bounds are centered on the text
                                    // center point using the measured text size, which is measured
                                    // once and then kept in m_textSize; the bounds are truncated
                                    // to whole pixels before RefreshBounds.
                                    PointFloat point = GetTextCenterPoint(drawItem, m_textDimensionFunc);

                                    if (axis.m_title.m_textSize == RectangleRD.Empty)
                                    {
                                        axis.m_title.m_textSize = m_textDimensionFunc(axis.m_title.m_strTitleText, axis.m_title.m_fontRD);
                                    }

                                    RectangleRD rtBackground = new RectangleRD(point.X - axis.m_title.m_textSize.Width / 2,
                                        point.Y - axis.m_title.m_textSize.Height / 2, axis.m_title.m_textSize.Width,
                                        axis.m_title.m_textSize.Height);

                                    axis.m_title.m_rectBounds = new RectangleRD((int)rtBackground.Location.X,
                                        (int)rtBackground.Location.Y, (int)rtBackground.Size.Width,
                                        (int)rtBackground.Size.Height);
                                    axis.m_title.RefreshBounds();

                                    DrawTitleBackground(rtBackground, new PointFloat(.5f, .5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.m_title.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.m_borderColorRD, axis.m_title.m_border.m_shadowColorRD, false);
                                    // The highlight color is set on the draw item here, before
                                    // listTitles is drawn in a batch after the loop.
                                    if ((object)axis.m_title == m_viewXY.m_mouseInteraction.m_highlightedObject && axis.m_title.m_mouseHighlight != Highlight.None)
                                    {
                                        drawItem.m_color = GetHighlightColor(axis.m_title);
                                    }
                                }

                                if (axis.m_units != null)
                                {
                                    // Units follow the same steps as the title: bounds reset,
                                    // optional autoplacement with the distance temporarily zeroed,
                                    // background and bounds from the measured size, and highlight
                                    // recoloring.
                                    axis.m_units.m_rectBounds = RectangleRD.Empty;
                                }
                                if (axis.m_units != null && axis.m_units.m_bVisible)
                                {
                                    int unitsX = axisX;
                                    int savedXOffset = axis.m_units.m_iDistanceFromAxis;

                                    if (bYAxisTitleAutoplacement)
                                    {
                                        YAxisTitleAlignmentHorizontal horizAlign = axis.m_units.m_enumHorizAlign;
                                        int ticksLength = 0;
                                        if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
                                            ticksLength = axis.m_majorTickStyle.m_iLineLength;

                                        int commonOffsetForTitle = (int)(ticksLength + axis.m_dLabelTickGap);
                                        if (axis.m_bLabelsVisible) commonOffsetForTitle += (int)axis.m_fLabelsWidth;

                                        if (horizAlign == YAxisTitleAlignmentHorizontal.Left)
                                            unitsX -= commonOffsetForTitle;
                                        else if (horizAlign == YAxisTitleAlignmentHorizontal.Right)
                                            unitsX += commonOffsetForTitle;
                                        axis.m_units.m_iDistanceFromAxis = 0; //whole thing is computed with offset 0
                                    }

                                    BatchTextDrawItem drawItem = CreateYAxisTitleDrawItem(axis, axis.m_units, unitsX, y0, y0 + height, ref listTitles, ref listTitleItems);

                                    axis.m_units.m_iDistanceFromAxis = savedXOffset;
                                    if (axis.m_units.m_textSize == RectangleRD.Empty)
                                    {
                                        axis.m_units.m_textSize = m_textDimensionFunc(axis.m_units.m_strTitleText, axis.m_units.m_fontRD);
                                    }
                                    PointFloat point = GetTextCenterPoint(drawItem, m_textDimensionFunc);
                                    RectangleRD rtBackground = new RectangleRD(point.X - axis.m_units.m_textSize.Width / 2,
                                        point.Y - axis.m_units.m_textSize.Height / 2, axis.m_units.m_textSize.Width,
                                        axis.m_units.m_textSize.Height);

                                    axis.m_units.m_rectBounds = new RectangleRD((int)rtBackground.Location.X,
                                        (int)rtBackground.Location.Y, (int)rtBackground.Size.Width,
                                        (int)rtBackground.Size.Height);
                                    axis.m_units.RefreshBounds();

                                    DrawTitleBackground(rtBackground, new PointFloat(.5f, .5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.m_units.m_dAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_borderColorRD, axis.m_units.m_border.m_shadowColorRD, false);
                                    if ((object)axis.m_units == m_viewXY.m_mouseInteraction.m_highlightedObject && axis.m_units.m_mouseHighlight != Highlight.None)
                                    {
                                        drawItem.m_color = GetHighlightColor(axis.m_units);
                                    }
                                }
                            }

                            // Mini scales are drawn with clipping off; in the layered layout, axes
                            // whose mini scale has the same alignment share a spot, so this one is
                            // shifted by two preferred widths per index in the view's axis list,
                            // for example width 20, two other matching axes and index 1 give -40
                            // for Right alignment and 0 for Center.
                            if (axis.m_miniScale != null && drawObjects && axis.m_miniScale.m_bVisible)
                            {
                                RectangleRD rectClipPrev = m_rd.GetClipRect();
                                m_rd.SetClipRect(RectangleRD.Empty);
                                int numEqualAlignmentAxes = 0;
                                int thisAxisIndex = 0;
                                if (yAxesLayout == YAxesLayout.Layered)
                                {
                                    for (int count = (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0), q = 0; q < count; q++)
                                    {
                                        if (m_viewXY.m_listYAxes[q] != axis)
                                        {
                                            if (m_viewXY.m_listYAxes[q].m_miniScale.m_enumHorizAlign == axis.m_miniScale.m_enumHorizAlign && m_viewXY.m_listYAxes[q].m_miniScale.m_enumVertAlign == axis.m_miniScale.m_enumVertAlign)
                                            {
                                                numEqualAlignmentAxes++;
                                            }
                                        }
                                        else thisAxisIndex = q;
                                    }
                                }
                                int offsetX = 0, offsetY = 0;
                                if (numEqualAlignmentAxes > 0)
                                {
                                    if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                                    {
                                        offsetX = thisAxisIndex * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2;
                                    }
                                    else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                                    {
                                        offsetX = -(numEqualAlignmentAxes + 1) * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2 / 2 + thisAxisIndex * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2 + (int)axis.m_miniScale.m_preferredSize.m_dWidth;
                                    }
                                    else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                                    {
                                        offsetX = thisAxisIndex * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2 - numEqualAlignmentAxes * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2;
                                    }
                                }
                                DrawMiniScale(axis, y0, y0 + height, offsetX, offsetY, ref listMiniScale);
                                m_rd.SetClipRect(rectClipPrev);
                            }
                        }
                    }
                }//loop all axes
                // Tick labels of all axes are drawn in one batch under the current clip, and all
                // three text lists are registered with the auto label locator before mini scale
                // and title texts are drawn with clipping off.
                m_rd.DrawRotatedStringBatch(listLabels, false);
                m_viewXY.m_autoLabelLocator.RegisterLabels(listLabels);
                m_viewXY.m_autoLabelLocator.RegisterLabels(listMiniScale);
                m_viewXY.m_autoLabelLocator.RegisterLabels(listTitles);
                RectangleRD rectClip2 = m_rd.GetClipRect();
                m_rd.SetClipRect(RectangleRD.Empty);
                if (listMiniScale.Count > 0)
                {
                    m_rd.DrawRotatedStringBatch(listMiniScale, false);
                }

                // The view's title draw item list is refilled with this call's title items, and it
                // ends up empty when no titles were created.
                if (m_viewXY.m_listAxisTitleDrawItems != null)
                {
                    m_viewXY.m_listAxisTitleDrawItems.Clear();
                }
                if (listTitles.Count > 0)
                {
                    m_rd.DrawRotatedStringBatch(listTitles, false);
                }

                if (0 < listTitleItems.Count)//avoid allocations, if no items are in the list
                {
                    m_viewXY.m_listAxisTitleDrawItems.AddRange(listTitleItems);
                }
                m_rd.SetClipRect(rectClip2);
                // The four lists are handed back through ReleaseList and must not be used after
                // this point.
                ExtensionsClass.ReleaseList(listLabels);
                ExtensionsClass.ReleaseList(listTitles);
                ExtensionsClass.ReleaseList(listMiniScale);
                ExtensionsClass.ReleaseList(listTitleItems);
            }
            catch (Exception ex)
            {
                // An exception stops the drawing of any remaining axes in this call and is
                // reported as a warning through ReportChartMessage.
                ReportChartMessage(MessageSeverity.Warning, MessageType.Unknown, this, ex.ToString(), ex.StackTrace, false, ex);
            }
        }
    }
}
