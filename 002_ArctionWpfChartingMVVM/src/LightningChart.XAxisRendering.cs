/*
 * Renders one horizontal X axis of the XY view for a single tick level. It lays out the axis bar,
 * the major and minor tick geometry, the value labels, the alternating grid strips, the grid lines
 * and the title and units texts. A per-call XAxisRenderContext carries the axis, the value range,
 * the pixel span and the label state from step to step. Labels, end-point labels and titles are
 * not drawn here; they are appended to the caller's batch text lists. Strips, grid lines, the axis
 * bar and tick lines are drawn at once through m_renderer. When an AxisSegment is passed, the
 * pixel span and clipping shrink to that segment's bounds, and a scale-break mark may be drawn for
 * it.
 */
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingDefinitions;


namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    [System.ComponentModel.Description("Chart control.")]
    [System.ComponentModel.DefaultProperty("ChartBackground")]
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// tickLevel 0 selects the primary tick set and any other value selects the secondary set.
        /// minimum and maximum give the visible value range, and drawAxis, drawGrid and drawTitles
        /// switch their stages on independently. labelItems and titleItems collect text items for
        /// the caller to batch-draw. A non-null segment limits the horizontal span and clip region
        /// to its bounds.
        /// </summary>
        private void RenderXAxis(Arction.Wpf.ChartingMVVM.Axes.AxisX axis, int tickLevel, int
unusedIndex, float graphTop, float graphHeight, int axisIndex, double minimum, double maximum, bool reservedFlag1, bool
reservedFlag2, bool drawAxis, bool drawGrid, bool drawTitles, ref System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>
labelItems, ref System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>
titleItems, ref System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>
extraItems, AxisSegment segment = null)
        {
            // A new context is built on every call, so the label position, bounds and width
            // estimates start from empty for each axis and tick level. Its AddEndPointLabel helper
            // reads the same context later in the method.
            LightningChart.XAxisRenderContext context = new LightningChart.XAxisRenderContext();
            context.Axis = axis;
            context.Minimum = minimum;
            context.Maximum = maximum;
            context.DrawAxis = drawAxis;
            // An invisible axis returns before any layout is written, so AxisArea, LabelMargin and
            // AxisLineRect keep the values from an earlier render.
            if (!context.Axis.m_bVisible)
            {
                return;
            }
            // Without an axis layout, placement counts as Off and the axis position percentage is
            // used.
            Arction.Wpf.ChartingMVVM.Views.ViewXY.AxisLayout layout = m_viewXY.m_axisLayout;
            XAxisAutoPlacement autoPlacement = XAxisAutoPlacement.Off;
            if (layout != null)
            {
                autoPlacement = layout.m_XAxisAutoPlacement;
            }
            // With auto placement off, the bar's reference Y is graphTop plus the axis position
            // percentage of graphHeight, truncated to an int. For example, top 20, height 400 and
            // 100 percent give 420. With any other placement mode the axis sits one pixel above
            // graphTop.
            float axisY = (int)((autoPlacement == XAxisAutoPlacement.Off) ? ((float)graphTop + (float)(context.Axis.m_dPositionInPercents
/ 100.0 * graphHeight)) : (graphTop - 1f));
            int majorTickLength = 0;
            int minorTickLength = 0;
            int labelTickGap = (int)context.Axis.m_dLabelTickGap;
            double[] tickValues = null;
            bool[] customTickFlags = null;
            double[] customTickLengths = null;
            int[] customTickColors = null;
            double customMajorTickLength = 0.0;
            // For custom ticks, GetCustomTickValues returns the tick values and fills the per-tick
            // flags, lengths and colours and the common major length through the ref arguments.
            // For automatic ticks, tickValues is filled later from the tick cache.
            if (context.Axis.m_bCustomTicksEnabled)
            {
                tickValues = context.Axis.GetCustomTickValues(context.Minimum, context.Maximum, ref customTickFlags, ref customTickLengths, ref customTickColors, drawGrid, context.DrawAxis, ref customMajorTickLength);
            }
            // The major tick length comes from the custom tick data or from the major tick style.
            // It stays 0 when the axis has no major tick style, which makes every tick a
            // zero-length line.
            if (context.Axis.m_majorTickStyle != null)
            {
                if (context.Axis.m_bCustomTicksEnabled)
                {
                    majorTickLength = (int)customMajorTickLength;
                }
                else
                {
                    majorTickLength = context.Axis.m_majorTickStyle.m_iLineLength;
                }
            }
            if (context.Axis.m_minorTickStyle != null)
            {
                minorTickLength = context.Axis.m_minorTickStyle.m_iLineLength;
            }
            // thicknessOffset moves the bar's top edge relative to axisY. Top alignment puts the
            // whole bar above axisY, Center puts half of it above, and Bottom leaves the offset at
            // 0. A thickness of 5 with Center gives -2, because -2.5 is truncated toward zero.
            int thicknessOffset = 0;
            if (context.Axis.m_enumAlignment == AlignmentVertical.Top)
            {
                thicknessOffset = (int)(-context.Axis.m_dAxisThickness);
            }
            else if (context.Axis.m_enumAlignment == AlignmentVertical.Center)
            {
                thicknessOffset = (int)(-context.Axis.m_dAxisThickness / 2.0);
            }
            // AxisArea covers the plot width between the margins.
            context.Axis.AxisArea.X = (float)this.m_marginLeft;
            context.Axis.AxisArea.Width = (float)(this.m_renderWidth - this.m_marginLeft - this.m_marginRight);
            // With labels, the height is the bar thickness plus a gap on each side of the labels
            // plus the label height; thickness 2, gap 3 and label height 12 give 20. Without
            // labels, only one gap is added.
            if (context.Axis.m_bLabelsVisible)
            {
                context.Axis.AxisArea.Height = (float)(int)(context.Axis.m_dAxisThickness + 2.0 * context.Axis.m_dLabelTickGap
+ (double)context.Axis.LabelsHeight);
            }
            else
            {
                context.Axis.AxisArea.Height = (float)(int)(context.Axis.m_dAxisThickness + context.Axis.m_dLabelTickGap);
            }
            // The area is never shorter than the longer of the major and minor ticks.
            context.Axis.AxisArea.Height = System.Math.Max(context.Axis.AxisArea.Height, majorTickLength);
            context.Axis.AxisArea.Height = System.Math.Max(context.Axis.AxisArea.Height, minorTickLength);
            // Far alignment, the default here, starts the tick at the bar's top edge and runs it
            // downward. Center centres the tick on the bar, and Near ends it at the bar's bottom
            // edge. For axisY 400, thickness 4, Bottom alignment and length 6: Far spans 400 to
            // 406, Center 399 to 405 and Near 398 to 404.
            float majorTickTop = axisY + (float)thicknessOffset;
            if (context.Axis.m_majorTickStyle != null)
            {
                if (context.Axis.m_majorTickStyle.m_enumAlignment == Arction.Wpf.ChartingMVVM.Alignment.Center)
                {
                    majorTickTop = axisY - (float)(majorTickLength / 2) + (float)thicknessOffset + (int)(context.Axis.m_dAxisThickness / 2.0);
                }
                else if (context.Axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    majorTickTop = axisY - (float)majorTickLength + (float)thicknessOffset + (int)context.Axis.m_dAxisThickness;
                }
            }
            else
            {
                // Without a major tick style, the zero-length tick is placed at the bar's top
                // edge.
                majorTickTop = axisY - (float)majorTickLength + (float)thicknessOffset;
            }
            // The half-pixel shift puts the tick endpoints on pixel centres, which suits the
            // 1-pixel lines drawn from them.
            majorTickTop += 0.5f;
            float majorTickBottom = majorTickTop + (float)majorTickLength;
            // Center keeps labels at axisY. Near moves them labelTickGap above the major tick top,
            // and Far moves them labelTickGap below the major tick bottom.
            context.LabelY = axisY;
            if (context.Axis.m_enumLabelsPos == Arction.Wpf.ChartingMVVM.Alignment.Near)
            {
                context.LabelY = majorTickTop - (float)labelTickGap;
            }
            if (context.Axis.m_enumLabelsPos == Alignment.Far)
            {
                context.LabelY = majorTickBottom + (float)labelTickGap;
            }
            // Minor ticks follow the same alignment rules as major ticks. Without a minor tick
            // style, they stay at the bar's top edge with length 0.
            float minorTickTop = axisY + (float)thicknessOffset;
            if (context.Axis.m_minorTickStyle != null)
            {
                if (context.Axis.m_minorTickStyle.m_enumAlignment == Arction.Wpf.ChartingMVVM.Alignment.Center)
                {
                    minorTickTop = axisY - (float)(minorTickLength / 2) + (float)thicknessOffset + (int)(context.Axis.m_dAxisThickness / 2.0);
                }
                else if (context.Axis.m_minorTickStyle.m_enumAlignment == Arction.Wpf.ChartingMVVM.Alignment.Near)
                {
                    minorTickTop = axisY - (float)minorTickLength + (float)thicknessOffset + (int)context.Axis.m_dAxisThickness;
                }
            }
            float minorTickBottom = minorTickTop + (float)minorTickLength;
            int pointIndex = 0;
            string formatString;
            TickLevelInfo levelInfo;
            // Level 0 uses the primary tick cache. Other levels use the secondary cache, which may
            // hold no tick sets; in that case tickValues stays null unless custom ticks are
            // enabled, and tickCount becomes 0.
            if (tickLevel == 0)
            {
                levelInfo = context.Axis.TickCache.PrimaryLevel;
                if (!context.Axis.m_bCustomTicksEnabled)
                {
                    tickValues = context.Axis.TickCache.PrimaryTickSets[context.Axis.PrimaryTickSetIndex].Values;
                }
            }
            else
            {
                levelInfo = context.Axis.TickCache.SecondaryLevel;
                if (!context.Axis.m_bCustomTicksEnabled && 0 < context.Axis.TickCache.SecondaryTickSets.Count)
                {
                    tickValues = context.Axis.TickCache.SecondaryTickSets[context.Axis.SecondaryTickSetIndex].Values;
                }
            }
            // The level's format string and value format drive both the label step measurement and
            // the text of each label.
            formatString = levelInfo.FormatString;
            context.ValueFormat = levelInfo.ValueFormat;
            // LabelMargin is refreshed on the axis before lastLabelEdge is derived from it below.
            context.Axis.LabelMargin = context.Axis.GetLabelMargin(false);
            bool logarithmic = context.Axis.m_scaleType == ScaleType.Logarithmic;
            context.PixelWidth = this.m_renderWidth - this.m_marginLeft - this.m_marginRight;
            context.LeftPixel = this.m_marginLeft;
            context.RightPixel = this.m_renderWidth - this.m_marginRight;
            // A segment narrows the span. The left edge becomes the segment's left edge. The right
            // edge stays at the plot's right edge when that lies left of the segment's right edge;
            // otherwise it becomes the segment's right edge plus 0.5, truncated. Plot right 800
            // and segment right 500 give 500.
            if (segment != null)
            {
                context.LeftPixel = (int)segment.Bounds.Left;
                context.RightPixel = (int)((context.RightPixel < segment.Bounds.Right) ? context.RightPixel : (segment.Bounds.Right + 0.5f));
                context.PixelWidth = (int)(context.RightPixel - context.LeftPixel);
            }
            int tickCount = 0;
            if (tickValues != null)
            {
                tickCount = tickValues.Length;
            }
            // Each tick gives two points, top then bottom, so the array can be drawn directly as a
            // line list and read in pairs by the strip code.
            Arction.RenderingDefinitions.PointFloat[] majorTickPoints = new Arction.RenderingDefinitions.PointFloat[tickCount
* 2];
            context.LabelPosition = default(Arction.RenderingDefinitions.PointFloat);
            // Labels use 90 percent of the axis label font size; a 10-point font is drawn at 9.
            context.LabelFont = new Arction.RenderingDefinitions.SharedFont(context.Axis.m_labelsFont, context.Axis.m_labelsFont.Size
* 0.9f);
            context.LabelColor = context.Axis.LabelsColor;
            context.LabelBounds = Arction.RenderingDefinitions.RectangleRD.Empty;
            context.MeasuredTextLength = 0;
            context.MeasuredTextWidth = 0;
            int labelCount = 0;
            // CalculateLabelStep returns how many ticks apart labels may be placed. Through the
            // ref arguments it also returns a measured sample's character count and pixel width,
            // which are used below to estimate each label's width from its length.
            int labelStep = this.CalculateLabelStep(context.Axis, context.Minimum, context.Maximum, formatString, context.ValueFormat, tickValues, tickCount, context.LabelFont, this.m_measureText,
ref context.MeasuredTextLength, ref context.MeasuredTextWidth);
            // lastLabelEdge holds the outer edge of the last shown label. In normal order labels
            // run left to right, so it starts half a label margin left of pixel 0. In reversed
            // order labels run right to left, so it starts half a margin beyond the right edge of
            // the segment or render area.
            int lastLabelEdge = -context.Axis.LabelMargin / 2;
            if (context.Axis.m_bReversed)
            {
                if (segment != null)
                {
                    lastLabelEdge = (int)(segment.Bounds.Right + (float)(context.Axis.LabelMargin / 2));
                }
                else
                {
                    lastLabelEdge = this.m_renderWidth + context.Axis.LabelMargin / 2;
                }
            }
            // Custom ticks with division reduction off show every in-range label without the
            // overlap test.
            bool showAllCustomLabels = context.Axis.m_bCustomTicksEnabled && !context.Axis.m_bDivisionReduction;
            // LabelGap is the minimum pixel clearance required between neighbouring labels.
            context.LabelGap = 4;
            context.ScaleRange = levelInfo.ScaleRange;
            double scaledMinimum = 0.0;
            double scaledMaximum = 0.0;
            // Only a logarithmic scale needs the scaled limits for ValueToCoord; a linear scale
            // passes zeros.
            if (context.Axis.m_scaleType == ScaleType.Logarithmic)
            {
                scaledMinimum = context.Axis.ToScaleValue(context.Minimum);
                scaledMaximum = context.Axis.ToScaleValue(context.Maximum);
            }
            bool endPointLabelsAllowed;
            Arction.RenderingDefinitions.PointFloat[] minorTickPoints;
            double[] minorTickValues;
            int majorTickPointCount;
            for (int tickIndex = 0; tickIndex < tickCount; tickIndex++)
            {
                double tickValue = tickValues[tickIndex];
                // The exact pixel position is kept, and the rounded integer X is used for both
                // tick points and the label.
                context.TickXExact = (float)context.Axis.ValueToCoord(context.Minimum, scaledMinimum, scaledMaximum, tickValue, context.ScaleRange, context.PixelWidth, context.LeftPixel, context.RightPixel);
                context.TickX = MathRoutines.RoundToInt(context.TickXExact);
                majorTickPoints[pointIndex].X = context.TickX;
                majorTickPoints[pointIndex].Y = majorTickTop;
                majorTickPoints[pointIndex + 1].X = context.TickX;
                // A custom tick length shortens the tick from the bottom while its top stays
                // fixed. Major length 8 and custom length 5 give a tick 5 pixels long.
                if (context.Axis.m_bCustomTicksEnabled && customTickLengths.Length != 0)
                {
                    majorTickPoints[pointIndex + 1].Y = majorTickBottom - ((float)majorTickLength - (float)customTickLengths[tickIndex]);
                }
                else
                {
                    majorTickPoints[pointIndex + 1].Y = majorTickBottom;
                }
                // Only ticks inside the value range can get labels, and only when the axis is
                // drawn with labels visible. labelCount counts these candidates, not the labels
                // actually shown.
                if (context.DrawAxis && context.Axis.m_bLabelsVisible && context.Minimum <= tickValue && tickValue <= context.Maximum)
                {
                    labelCount++;
                    // A custom label text for the value takes precedence; the formatted value is
                    // used only when that text is null or empty.
                    context.LabelText = context.Axis.GetCustomTickLabel(tickValue);
                    if (string.IsNullOrEmpty(context.LabelText))
                    {
                        context.LabelText = context.Axis.FormatAxisValue(tickValue, context.ValueFormat, formatString, true);
                    }
                    if (!string.IsNullOrEmpty(context.LabelText))
                    {
                        if (0 < context.MeasuredTextLength)
                        {
                            // The width is estimated from the measured sample: characters × sample
                            // width / sample length. A 5-character label with a sample of 8
                            // characters measuring 40 pixels gives 25. Without a measurement the
                            // width is 0 and the label is skipped.
                            context.LabelWidth = (int)((float)context.LabelText.Length * (float)context.MeasuredTextWidth / context.MeasuredTextLength);
                        }
                        else
                        {
                            context.LabelWidth = 0;
                        }
                        if (context.LabelWidth > 0)
                        {
                            int halfLabelWidth = context.LabelWidth / 2;
                            bool showLabel = false;
                            // With custom ticks, the first tick's label is always shown, or every
                            // label when showAllCustomLabels is set. Any other label is shown only
                            // if it clears the previous shown label by LabelGap, with one pixel of
                            // tolerance, on the side set by the reversed flag.
                            if (context.Axis.m_bCustomTicksEnabled)
                            {
                                if (showAllCustomLabels || tickIndex == 0)
                                {
                                    showLabel = true;
                                }
                                else if (context.Axis.m_bReversed)
                                {
                                    if ((float)(context.TickX + halfLabelWidth) + context.LabelGap < (float)(lastLabelEdge + 1))
                                    {
                                        showLabel = true;
                                    }
                                }
                                else if ((float)(lastLabelEdge - 1) < (float)(context.TickX - halfLabelWidth) - context.LabelGap)
                                {
                                    showLabel = true;
                                }
                                // A shown custom label moves lastLabelEdge to its own outer edge:
                                // the left edge when reversed, the right edge otherwise.
                                if (showLabel)
                                {
                                    if (context.Axis.m_bReversed)
                                    {
                                        lastLabelEdge = context.TickX - halfLabelWidth;
                                    }
                                    else
                                    {
                                        lastLabelEdge = context.TickX + halfLabelWidth;
                                    }
                                }
                            }
                            else if (showAllCustomLabels || tickIndex % labelStep == 0 || (tickIndex == tickCount - 1 && labelStep == 1))
                            {
                                if (showAllCustomLabels)
                                {
                                    showLabel = true;
                                    if (context.Axis.m_bReversed)
                                    {
                                        lastLabelEdge = context.TickX - halfLabelWidth;
                                    }
                                    else
                                    {
                                        lastLabelEdge = context.TickX + halfLabelWidth;
                                    }
                                }
                                else if (context.Axis.m_bReversed)
                                {
                                    // In reversed order, the label's right edge plus the gap must
                                    // lie left of the previous label's left edge. If it does, the
                                    // new left edge becomes the reference.
                                    if ((float)(context.TickX + halfLabelWidth) + context.LabelGap < (float)lastLabelEdge)
                                    {
                                        showLabel = true;
                                        lastLabelEdge = context.TickX - halfLabelWidth;
                                    }
                                }
                                else if ((float)lastLabelEdge < (float)(context.TickX - halfLabelWidth) - context.LabelGap)
                                {
                                    showLabel = true;
                                    lastLabelEdge = context.TickX + halfLabelWidth;
                                }
                            }
                            // A shown label is emitted only when its tick lies within one pixel of
                            // the span. It is centred horizontally on the tick, and its vertical
                            // alignment follows the axis label position.
                            if (showLabel && context.LeftPixel <= (float)(context.TickX + 1) && (float)(context.TickX - 1) <= context.RightPixel)
                            {
                                context.LabelPosition.X = context.TickX;
                                context.LabelPosition.Y = MathRoutines.RoundToInt(context.LabelY);
                                if (context.Axis.m_bLabelsVisible)
                                {
                                    labelItems.Add(new Arction.RenderingDefinitions.BatchTextDrawItem(context.Axis.m_majorTickStyle, context.Axis.m_title,
context.LabelText, context.LabelPosition, context.LabelFont, context.LabelColor, Arction.RenderingDefinitions.Alignment.Center, (Arction.RenderingDefinitions.Alignment)context.Axis.m_enumLabelsPos,
context.Axis.m_dLabelsAngle, ref context.LabelBounds));
                                }
                            }
                        }
                    }
                }
                // The point index advances by two on every tick, whether or not a label was shown,
                // so point pairs stay aligned with tickValues.
                pointIndex += 2;
            }
            // A threshold of -1 or below lifts the limit. Otherwise, end-point labels are allowed
            // only while fewer in-range labels than the threshold were counted.
            endPointLabelsAllowed = context.Axis.m_iEndPointMajorTickThreshold > -1 ? labelCount < context.Axis.m_iEndPointMajorTickThreshold : true;
            if ((context.DrawAxis && context.Axis.m_bLabelsVisible && context.Axis.m_bEndPointLabelsVisible) & endPointLabelsAllowed)
            {
                // The minimum gets an end-point label when no label was counted or when it lies
                // before the first tick. The first item already in labelItems is passed to
                // AddEndPointLabel, or index -1 and null when the list is empty. The list may also
                // hold items added by earlier calls.
                if (labelCount == 0 || context.Minimum < tickValues[0])
                {
                    int firstItemIndex = (labelItems.Count > 0) ? 0 : -1;
                    Arction.RenderingDefinitions.BatchTextDrawItem firstItem = (firstItemIndex >= 0) ? labelItems[firstItemIndex] : null;
                    context.AddEndPointLabel(context.Minimum, firstItem, firstItemIndex, context.MinimumEndLabelFilter, ref labelItems);
                }
                // The maximum is treated in the same way, compared against the last tick and the
                // last item in the list.
                if (labelCount == 0 || context.Maximum > tickValues[tickValues.Length - 1])
                {
                    int lastItemIndex = labelItems.Count - 1;
                    Arction.RenderingDefinitions.BatchTextDrawItem lastItem = (lastItemIndex >= 0) ? labelItems[lastItemIndex] : null;
                    context.AddEndPointLabel(context.Maximum, lastItem, lastItemIndex, context.MaximumEndLabelFilter,
ref labelItems);
                }
            }
            minorTickPoints = null;
            minorTickValues = null;
            // Minor tick points are computed only when a minor grid or minor ticks are visible and
            // there is at least one major tick; otherwise they stay null and later steps skip
            // them.
            if ((context.Axis.m_minorGrid != null && context.Axis.m_minorGrid.m_bVisible) || (
context.Axis.m_minorTickStyle != null && context.Axis.m_minorTickStyle.m_bVisible))
            {
                if (tickCount > 0)
                {
                    // On a log axis, minor ticks are derived from the major tick points using the
                    // log base, and their values are returned as well. Linear minor ticks come
                    // from the tick values and pixel span.
                    if (logarithmic)
                    {
                        minorTickPoints = this.CreateLogMinorTicks(majorTickPoints, tickValues, true, context.Axis.m_iMinorDivCount, (float)minorTickTop, (float)minorTickBottom,
context.LeftPixel, context.RightPixel, context.Axis.m_bReversed, context.Axis.m_dLogBase, context.Axis, out minorTickValues);
                    }
                    else
                    {
                        minorTickPoints = this.CreateMinorTicks(tickValues, context.Axis, context.Minimum, context.Maximum, context.ScaleRange, context.PixelWidth, (float)minorTickTop, (float)minorTickBottom,
context.LeftPixel, context.RightPixel);
                    }
                }
            }
            // On a log axis, minor ticks can also be labelled when the label list is no longer
            // than the end-point threshold and end-point labels are enabled. The label Y is set
            // first, because only X was written in the tick loop.
            if (context.DrawAxis & logarithmic && minorTickPoints != null && minorTickPoints.Length != 0 && labelItems.Count <= context.Axis.m_iEndPointMajorTickThreshold
&& context.Axis.m_bEndPointLabelsVisible)
            {
                context.LabelPosition.Y = context.LabelY;
                AddLogMinorTickLabels(context.ValueFormat, context.LabelPosition, context.LabelFont, context.LabelColor, context.LabelBounds, 2, majorTickPoints, minorTickPoints, minorTickValues, labelItems, context.Axis,
context.Axis.m_title, Arction.RenderingDefinitions.Alignment.Center, (Arction.RenderingDefinitions.Alignment)context.Axis.m_enumLabelsPos);
            }
            majorTickPointCount = majorTickPoints.Length;
            // Grid strips are drawn only for the axis whose index matches the layout's grid axis
            // index, only when the grid is drawn, and only when the strip mode includes X.
            if ((layout != null && axisIndex == layout.m_iXGridAxisIndex) & drawGrid)
            {
                if (layout.m_axisGridStrips == XYAxisGridStrips.Both || layout.m_axisGridStrips == XYAxisGridStrips.X)
                {
                    // With custom ticks, the ticks are paired in order (0-1, 2-3, ...) by the
                    // extra increment inside the loop; an odd last tick has no partner. A pair
                    // becomes a strip when at least one of its values is among tickValues. A
                    // missing end is replaced by the axis minimum or maximum.
                    if (context.Axis.m_bCustomTicksEnabled)
                    {
                        int customTickCount = context.Axis.CustomTicks.Count;
                        if (customTickCount > 1)
                        {
                            this.m_gridStripRects.Clear();
                            for (int customIndex = 0; customIndex < customTickCount; customIndex++)
                            {
                                Arction.Wpf.ChartingMVVM.Axes.CustomAxisTick startTick = context.Axis.CustomTicks[customIndex];
                                float startTickX = (float)MathRoutines.RoundToInt((float)context.Axis.ValueToCoord(context.Minimum,
context.Axis.ToScaleValue(context.Minimum), context.Axis.ToScaleValue(context.Maximum), startTick.m_dValue, context.ScaleRange, context.PixelWidth, context.LeftPixel, context.RightPixel));
                                customIndex++;
                                if (customIndex < customTickCount)
                                {
                                    Arction.Wpf.ChartingMVVM.Axes.CustomAxisTick endTick = context.Axis.CustomTicks[customIndex];
                                    float endTickX = (float)MathRoutines.RoundToInt((float)context.Axis.ValueToCoord(context.Minimum,
context.Axis.ToScaleValue(context.Minimum), context.Axis.ToScaleValue(context.Maximum), endTick.m_dValue, context.ScaleRange, context.PixelWidth, context.LeftPixel, context.RightPixel));
                                    float stripStartX = 0f;
                                    float stripEndX = 0f;
                                    bool addStrip = false;
                                    if (ExtensionsClass.ContainsValue(tickValues, startTick.m_dValue) && ExtensionsClass.ContainsValue(tickValues, endTick.m_dValue))
                                    {
                                        stripStartX = startTickX;
                                        stripEndX = endTickX;
                                        addStrip = true;
                                    }
                                    else if (ExtensionsClass.ContainsValue(tickValues, startTick.m_dValue) && !ExtensionsClass.ContainsValue(tickValues,
endTick.m_dValue))
                                    {
                                        stripStartX = startTickX;
                                        stripEndX = (float)MathRoutines.RoundToInt((float)context.Axis.ValueToCoord(context.Minimum,
context.Axis.ToScaleValue(context.Minimum), context.Axis.ToScaleValue(context.Maximum), context.Axis.m_dMaximum, context.ScaleRange, context.PixelWidth, context.LeftPixel, context.RightPixel));
                                        addStrip = true;
                                    }
                                    else if (!ExtensionsClass.ContainsValue(tickValues, startTick.m_dValue) && ExtensionsClass.ContainsValue(tickValues, endTick.m_dValue))
                                    {
                                        stripStartX = (float)MathRoutines.RoundToInt((float)context.Axis.ValueToCoord(context.Minimum,
context.Axis.ToScaleValue(context.Minimum), context.Axis.ToScaleValue(context.Maximum), context.Axis.m_dMinimum, context.ScaleRange, context.PixelWidth, context.LeftPixel, context.RightPixel));
                                        stripEndX = endTickX;
                                        addStrip = true;
                                    }
                                    if (addStrip)
                                    {
                                        // A strip rectangle spans the full plot height between the
                                        // top and bottom margins. Min and Abs keep its width
                                        // positive on a reversed axis.
                                        Arction.RenderingDefinitions.RectangleRD customStripRect;
                                        customStripRect = default(Arction.RenderingDefinitions.RectangleRD);
                                        customStripRect.Y = (float)this.m_marginTop;
                                        customStripRect.Height = (float)(this.m_renderHeight - this.m_marginBottom - this.m_marginTop);
                                        customStripRect.Width = System.Math.Abs(stripStartX - stripEndX);
                                        customStripRect.X = System.Math.Min(stripStartX, stripEndX);
                                        this.m_gridStripRects.Add(customStripRect);
                                    }
                                }
                            }
                        }
                    }
                    else if (2 < majorTickPointCount)
                    {
                        int searchIndex = 0;
                        int valueCount = tickValues.Length;
                        // StripReferenceValue is stored on the axis and persists between renders.
                        // When it is invalid or zero, it takes successive tick values until it
                        // finds one that is valid and non-zero, or the values run out.
                        while ((ChartTools.IsInvalidValue(context.Axis.StripReferenceValue) || context.Axis.StripReferenceValue == 0.0) && searchIndex < valueCount)
                        {
                            context.Axis.StripReferenceValue = tickValues[searchIndex++];
                        }
                        // Strips repeat every two tick intervals. If the first tick's phase within
                        // that period differs from the reference's phase by more than an eighth of
                        // the period, strips start at the second tick. For example, ticks 0, 10,
                        // 20 with reference 10 give period 20 and a phase difference of 10, which
                        // exceeds 2.5, so start index 2 is used. Either way, the reference becomes
                        // the tick the strip pattern is aligned to.
                        double stripPeriod = (tickValues[1] - tickValues[0]) * 2.0;
                        int startPointIndex = 0;
                        if (stripPeriod / 8.0 < System.Math.Abs(System.Math.Abs(tickValues[0] % stripPeriod) - System.Math.Abs(context.Axis.StripReferenceValue % stripPeriod)))
                        {
                            context.Axis.StripReferenceValue = tickValues[1];
                            startPointIndex = 2;
                        }
                        else
                        {
                            context.Axis.StripReferenceValue = tickValues[0];
                        }
                        Arction.RenderingDefinitions.RectangleRD stripRect;
                        stripRect = default(Arction.RenderingDefinitions.RectangleRD);
                        stripRect.Y = (float)this.m_marginTop;
                        stripRect.Height = (float)(this.m_renderHeight - this.m_marginBottom - this.m_marginTop);
                        int stripPointIndex = startPointIndex;
                        this.m_gridStripRects.Clear();
                        float leftLimit = (int)context.LeftPixel;
                        float rightLimit = (int)context.RightPixel;
                        int pointCount = majorTickPoints.Length;
                        // Strip X starts at the second tick. The spacing comes from the first two
                        // ticks, and the direction is negative on a reversed axis so extrapolated
                        // strips grow the right way.
                        stripRect.X = majorTickPoints[2].X;
                        float tickSpacing = System.Math.Abs(majorTickPoints[0].X - majorTickPoints[2].X);
                        float direction = context.Axis.m_bReversed ? (-1f) : 1f;
                        // Each pass fills the interval from the tick two points back to the
                        // current tick, then skips four points, which is two ticks, so every other
                        // interval gets a strip. Before index 2 the start is extrapolated one
                        // spacing back. Past the array the end is extrapolated from the previous
                        // strip. The loop ends once the strip leaves the span or the index passes
                        // the array length plus 2.
                        while (leftLimit <= stripRect.X + stripRect.Width && (rightLimit >= stripRect.X && stripPointIndex <= pointCount + 2))
                        {
                            float stripStart = 0f;
                            float stripEnd = 0f;
                            stripEnd = ((stripPointIndex < pointCount) ? majorTickPoints[stripPointIndex].X : (stripRect.X + (stripRect.Width + 2f * tickSpacing) * direction));
                            stripStart = ((stripPointIndex < 2 || stripPointIndex > pointCount) ? (stripEnd - tickSpacing * direction) : majorTickPoints[stripPointIndex - 2].X);
                            stripRect.Width = System.Math.Abs(stripEnd - stripStart);
                            stripRect.X = System.Math.Min(stripStart, stripEnd);
                            this.m_gridStripRects.Add(stripRect);
                            stripPointIndex += 4;
                        }
                    }
                    // Strips are drawn clipped to the segment or the plot area, and the previous
                    // clip is restored afterwards. The gradient uses the strip colour at both
                    // ends, which gives a flat fill. The render item is freed right after drawing.
                    if (0 < this.m_gridStripRects.Count)
                    {
                        Arction.RenderingDefinitions.RectangleRD previousClip = this.m_renderer.GetClipRect();
                        if (segment != null)
                        {
                            this.m_renderer.SetClipRect(segment.Bounds);
                        }
                        else
                        {
                            this.m_renderer.SetClipRect(new Arction.RenderingDefinitions.RectangleRD((float)this.m_marginLeft,
(float)this.m_marginTop, (float)context.PixelWidth, (float)(this.m_renderHeight - this.m_marginTop - this.m_marginBottom)));
                        }
                        RenderItem strips = this.m_renderer.CreateGradientRectangles(this.m_gridStripRects.ToArray(), context.Axis.StripColor, context.Axis.StripColor,
Arction.RenderingDefinitions.Direction.Vertical, 0.0f, context.Axis.StripColor);
                        this.m_renderer.Draw(strips, true);
                        this.m_renderer.SetClipRect(previousClip);
                        Arction.RenderingEngine.DrawData.Dispose(strips);
                    }
                }
            }
            if (drawGrid)
            {
                // The minor grid is skipped for custom ticks. Its lines come from the minor tick
                // points, clipped to the span and prepared by PrepareMinorGridPoints, and are
                // drawn 1 pixel wide in the minor grid colour without antialiasing.
                if (context.Axis.m_minorGrid != null && context.Axis.m_minorGrid.m_bVisible && !context.Axis.m_bCustomTicksEnabled)
                {
                    Arction.Wpf.ChartingMVVM.LineStyle minorGridStyle = new Arction.Wpf.ChartingMVVM.LineStyle((IChartNode)null);
                    minorGridStyle.m_enumAntiAliasing = Arction.Wpf.ChartingMVVM.LineAntialias.None;
                    minorGridStyle.RenderColor = context.Axis.m_minorGrid.RenderColor;
                    minorGridStyle.m_enumPattern = context.Axis.m_minorGrid.m_enumPattern;
                    minorGridStyle.m_iPatternScale = context.Axis.m_minorGrid.m_iPatternScale;
                    minorGridStyle.m_dWidth = 1.0;
                    Arction.RenderingDefinitions.PointFloat[] minorGridPoints = this.ClipPointsX(minorTickPoints, context.LeftPixel, context.RightPixel);
                    RenderItem minorGridLines = this.m_renderer.CreateLineList(this.PrepareMinorGridPoints(minorGridPoints, true, context.Axis.m_minorGrid), true, 1f,
(Arction.RenderingDefinitions.LinePattern)(-1), 1, Arction.RenderingDefinitions.LineAntialias.None, context.Axis.m_minorGrid.RenderColor.ToArgb(),
Arction.RenderingDefinitions.LineJointMitering.Sharp, true, false);
                    // For a segment, a stencil mask of its bounds limits the lines to it, and the
                    // stencil clip is switched off again after drawing.
                    if (segment != null)
                    {
                        RenderItem segmentMask = this.m_renderer.CreateRectangle(segment.Bounds, 0.0, Arction.RenderingDefinitions.ColorRD.White,
Arction.RenderingDefinitions.ColorRD.White, 0.0);
                        this.m_renderer.DrawStencilMask(segmentMask);
                        this.m_renderer.EnableStencilClip();
                        segmentMask.Dispose();
                    }
                    this.m_renderer.Draw(minorGridLines, true);
                    minorGridLines.Dispose();
                    minorGridStyle.Dispose();
                    if (segment != null)
                    {
                        this.m_renderer.DisableStencilClip();
                    }
                }
                if (context.Axis.m_majorGrid != null && context.Axis.m_majorGrid.m_bVisible)
                {
                    // The major grid is clipped with half a pixel of tolerance on each side, so
                    // lines on the span's edges are kept.
                    Arction.RenderingDefinitions.PointFloat[] majorGridPoints = this.ClipPointsX(majorTickPoints, (float)context.LeftPixel - 0.5f,
(float)context.RightPixel + 0.5f);
                    Arction.Wpf.ChartingMVVM.LineStyle majorGridStyle = new Arction.Wpf.ChartingMVVM.LineStyle((IChartNode)null);
                    majorGridStyle.m_enumAntiAliasing = Arction.Wpf.ChartingMVVM.LineAntialias.None;
                    majorGridStyle.RenderColor = context.Axis.m_majorGrid.RenderColor;
                    majorGridStyle.m_enumPattern = context.Axis.m_majorGrid.m_enumPattern;
                    majorGridStyle.m_iPatternScale = context.Axis.m_majorGrid.m_iPatternScale;
                    majorGridStyle.m_dWidth = 1.0;
                    RenderItem majorGridLines;
                    // Custom ticks draw each grid line in its own colour from GetCustomGridColors;
                    // otherwise one styled line list uses the grid's colour and pattern.
                    if (context.Axis.m_bCustomTicksEnabled)
                    {
                        int[] gridColors = context.Axis.GetCustomGridColors(majorTickPoints, customTickColors, customTickFlags, this.m_viewXY, this.m_renderHeight, this.m_renderWidth,
context.Axis.m_majorGrid);
                        majorGridLines = this.m_renderer.CreateStyledColoredLineList(this.PrepareMajorGridPoints(majorGridPoints, true), true, majorGridStyle, false, gridColors);
                    }
                    else
                    {
                        majorGridLines = this.m_renderer.CreateStyledLineList(this.PrepareMajorGridPoints(majorGridPoints, true), true, majorGridStyle, false);
                    }
                    if (segment != null)
                    {
                        RenderItem segmentMask = this.m_renderer.CreateRectangle(segment.Bounds, 0.0, Arction.RenderingDefinitions.ColorRD.White,
Arction.RenderingDefinitions.ColorRD.White, 0.0);
                        // A stencil pass is begun here, the segment rectangle is written as the
                        // mask, and clipping is enabled before the grid is drawn.
                        this.m_renderer.BeginStencil();
                        this.m_renderer.DrawStencilMask(segmentMask);
                        this.m_renderer.EnableStencilClip();
                        segmentMask.Dispose();
                    }
                    this.m_renderer.Draw(majorGridLines, true);
                    majorGridLines.Dispose();
                    if (segment != null)
                    {
                        this.m_renderer.DisableStencilClip();
                    }
                    majorGridStyle.Dispose();
                }
            }
            // TickX is set to the span's left edge once the tick loop is over.
            context.TickX = (int)context.LeftPixel;
            if (context.DrawAxis)
            {
                // The bar lies below, is centred on, or lies above axisY depending on its
                // alignment, which matches thicknessOffset used for the ticks. Thickness 4 at
                // axisY 400 gives 400 to 404 for Bottom, 398 to 402 for Center and 396 to 400 for
                // Top.
                Arction.RenderingDefinitions.RectangleRD axisRect;
                axisRect = default(Arction.RenderingDefinitions.RectangleRD);
                if (context.Axis.m_enumAlignment == AlignmentVertical.Bottom)
                {
                    axisRect.Y = axisY;
                }
                else if (context.Axis.m_enumAlignment == AlignmentVertical.Center)
                {
                    axisRect.Y = axisY - (float)context.Axis.m_dAxisThickness / 2f;
                }
                else if (context.Axis.m_enumAlignment == AlignmentVertical.Top)
                {
                    axisRect.Y = axisY - (float)context.Axis.m_dAxisThickness;
                }
                axisRect.Width = (float)context.PixelWidth;
                axisRect.Height = (float)context.Axis.m_dAxisThickness;
                // For a segment, the bar starts at the segment's left edge and is cut at
                // RightPixel. The stencil mask uses the segment's width but the full surface
                // height, so ticks are clipped only horizontally.
                if (segment != null)
                {
                    axisRect.X = segment.Bounds.Left;
                    if (context.RightPixel < axisRect.Right)
                    {
                        axisRect.Width = context.RightPixel - axisRect.Left;
                    }
                    Arction.RenderingDefinitions.RectangleRD maskRect = segment.Bounds;
                    maskRect.Y = 0f;
                    maskRect.Height = (float)this.m_surfaceHeight;
                    RenderItem segmentMask = this.m_renderer.CreateRectangle(maskRect, 0.0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White,
0.0);
                    this.m_renderer.DrawStencilMask(segmentMask);
                    this.m_renderer.EnableStencilClip();
                    segmentMask.Dispose();
                }
                else
                {
                    axisRect.X = (float)this.m_marginLeft;
                }
                // The bar rectangle is stored on the axis before the bar is filled in the axis
                // colour.
                context.Axis.AxisLineRect = axisRect;
                this.m_renderer.FillRectangle(axisRect, context.Axis.AxisColor);
                // Minor ticks are drawn only for automatic ticks, clipped to the plot margins;
                // with a segment, the stencil set above limits them further.
                if (minorTickPoints != null && minorTickPoints.Length != 0 && context.Axis.m_minorTickStyle != null && context.Axis.m_minorTickStyle.m_bVisible &&
!context.Axis.m_bCustomTicksEnabled)
                {
                    Arction.RenderingDefinitions.PointFloat[] minorTickLinePoints = this.ClipPointsX(minorTickPoints, this.m_marginLeft, this.m_renderWidth
- this.m_marginRight);
                    RenderItem minorTickLines = this.m_renderer.CreateLineList(minorTickLinePoints, true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1),
1, Arction.RenderingDefinitions.LineAntialias.None, context.Axis.m_minorTickStyle.RenderColor.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Sharp,
true, false);
                    this.m_renderer.Draw(minorTickLines, true);
                    minorTickLines.Dispose();
                }
                if (majorTickPoints != null && majorTickPoints.Length != 0 && context.Axis.m_majorTickStyle != null && context.Axis.m_majorTickStyle.m_bVisible)
                {
                    Arction.Wpf.ChartingMVVM.LineStyle majorTickStyle = new Arction.Wpf.ChartingMVVM.LineStyle((IChartNode)null);
                    majorTickStyle.m_enumAntiAliasing = Arction.Wpf.ChartingMVVM.LineAntialias.None;
                    majorTickStyle.RenderColor = context.Axis.m_majorTickStyle.RenderColor;
                    majorTickStyle.m_enumPattern = Arction.Wpf.ChartingMVVM.LinePattern.Solid;
                    majorTickStyle.m_iPatternScale = 1;
                    majorTickStyle.m_dWidth = 1.0;
                    RenderItem majorTickLines = null;
                    Arction.RenderingDefinitions.PointFloat[] majorTickLinePoints = this.ClipPointsX(majorTickPoints, this.m_marginLeft, this.m_renderWidth
- this.m_marginRight);
                    // Custom ticks colour each tick line separately, and the render item comes
                    // back through the ref argument. That is why it is checked for null before it
                    // is disposed.
                    if (context.Axis.m_bCustomTicksEnabled)
                    {
                        this.m_renderer.CreateColoredLineList(majorTickLinePoints, true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1),
1, Arction.RenderingDefinitions.LineAntialias.None, 0, Arction.RenderingDefinitions.LineJointMitering.Sharp, true, false, customTickColors, ref majorTickLines);
                    }
                    else
                    {
                        majorTickLines = this.m_renderer.CreateLineList(majorTickLinePoints, true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1),
1, Arction.RenderingDefinitions.LineAntialias.None, context.Axis.m_majorTickStyle.RenderColor.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Sharp,
true, false);
                    }
                    this.m_renderer.Draw(majorTickLines, true);
                    majorTickStyle.Dispose();
                    if (majorTickLines != null)
                    {
                        majorTickLines.Dispose();
                    }
                }
                // The stencil clip enabled for a segment is switched off only after the bar and
                // both tick kinds have been drawn.
                if (segment != null)
                {
                    this.m_renderer.DisableStencilClip();
                }
                // A scale-break mark is drawn only for a segment that has a non-negative scale
                // break index on an axis with break segments at this level, and only when that
                // break's style is not None.
                if (context.Axis.HasScaleBreakSegments(tickLevel) && segment != null && 0 <= segment.ScaleBreakIndex)
                {
                    Arction.Wpf.ChartingMVVM.Axes.ScaleBreak scaleBreak = context.Axis.ScaleBreaks[segment.ScaleBreakIndex];
                    if (scaleBreak.m_style != Arction.Wpf.ChartingMVVM.ScaleBreakStyle.None)
                    {
                        this.RenderXAxisScaleBreak(context.Axis, segment, scaleBreak);
                    }
                }
            }
            // tickExtent is how far the ticks reach below the bar top: the full length for Far,
            // half for Center and none for Near. The larger of the major and minor values is used.
            if (drawTitles)
            {
                float titleY = axisY;
                bool titleAutoPlacement = false;
                if (layout != null)
                {
                    titleAutoPlacement = layout.m_bXAxisTitleAutoplacement;
                }
                int tickExtent = 0;
                int majorTickExtent = 0;
                int minorTickExtent = 0;
                if (context.Axis.m_majorTickStyle != null && context.Axis.m_majorTickStyle.m_bVisible)
                {
                    if (context.Axis.m_majorTickStyle.Alignment == Arction.Wpf.ChartingMVVM.Alignment.Far)
                    {
                        majorTickExtent = context.Axis.m_majorTickStyle.m_iLineLength;
                    }
                    else if (context.Axis.m_majorTickStyle.Alignment == Arction.Wpf.ChartingMVVM.Alignment.Center)
                    {
                        majorTickExtent = context.Axis.m_majorTickStyle.m_iLineLength / 2;
                    }
                    else
                    {
                        majorTickExtent = 0;
                    }
                }
                if (context.Axis.m_minorTickStyle != null && context.Axis.m_minorTickStyle.m_bVisible)
                {
                    if (context.Axis.m_minorTickStyle.Alignment == Arction.Wpf.ChartingMVVM.Alignment.Far)
                    {
                        minorTickExtent = context.Axis.m_minorTickStyle.m_iLineLength;
                    }
                    else if (context.Axis.m_minorTickStyle.Alignment == Arction.Wpf.ChartingMVVM.Alignment.Center)
                    {
                        minorTickExtent = context.Axis.m_minorTickStyle.m_iLineLength / 2;
                    }
                    else
                    {
                        minorTickExtent = 0;
                    }
                }
                tickExtent = System.Math.Max(majorTickExtent, minorTickExtent);
                if (context.Axis.m_title != null && context.Axis.m_title.m_bVisible)
                {
                    int savedTitleDistance = context.Axis.m_title.m_iDistanceFromAxis;
                    // With auto placement, the offset is the larger of bar thickness and tick
                    // extent, plus the label gap and title distance, plus the label height when
                    // labels show. Thickness 2, extent 6, gap 3, distance 5 and label height 12
                    // give 26. Top alignment moves the title down by the offset less its measured
                    // height; Bottom moves it up by the offset.
                    if (titleAutoPlacement)
                    {
                        int titleOffset = (int)(System.Math.Max(context.Axis.m_dAxisThickness, tickExtent) + context.Axis.m_dLabelTickGap
+ context.Axis.TitleDistance);
                        if (context.Axis.m_bLabelsVisible)
                        {
                            titleOffset += (int)context.Axis.LabelsHeight;
                        }
                        if (context.Axis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            titleY += titleOffset - context.Axis.m_title.MeasuredHeight;
                        }
                        else if (context.Axis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            titleY -= titleOffset;
                        }
                        // The title's distance setting is zeroed while the item is built and
                        // restored right after, so the stored value is unchanged.
                        context.Axis.m_title.m_iDistanceFromAxis = 0;
                    }
                    Arction.RenderingDefinitions.BatchTextDrawItem titleItem = this.CreateXAxisTitleItem(context.Axis, context.Axis.m_title,
titleY, ref titleItems, false);
                    context.Axis.m_title.m_iDistanceFromAxis = savedTitleDistance;
                    // The background is sized from the title measured at 90 percent font size and
                    // centred on the item's draw position. MeasuredRect is swapped for that
                    // measurement only while the rectangle is built, then restored.
                    Arction.RenderingDefinitions.SharedFont titleFont = new Arction.RenderingDefinitions.SharedFont(context.Axis.m_title.RenderFont,
context.Axis.m_title.RenderFont.Size * 0.9f);
                    titleItem.m_rectFTextMeasured = this.m_measureText(context.Axis.m_title.m_strTitleText, titleFont);
                    Arction.RenderingDefinitions.PointFloat titleCenter = this.GetTextDrawPosition(titleItem, this.m_measureText);
                    Arction.RenderingDefinitions.RectangleRD savedTitleRect = context.Axis.m_title.MeasuredRect;
                    context.Axis.m_title.MeasuredRect = this.m_measureText(context.Axis.m_title.m_strTitleText, titleFont);
                    Arction.RenderingDefinitions.RectangleRD titleBackground = new Arction.RenderingDefinitions.RectangleRD(titleCenter.X
- context.Axis.m_title.MeasuredRect.Width / 2f, titleCenter.Y - context.Axis.m_title.MeasuredRect.Height / 2f, context.Axis.m_title.MeasuredRect.Width,
context.Axis.m_title.MeasuredRect.Height);
                    this.RenderTitleBackground(titleBackground, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), context.Axis.m_title.m_fill,
false, Arction.RenderingDefinitions.RectangleRD.Empty, context.Axis.m_title.m_dAngle, context.Axis.m_title.m_border.m_style,
(float)context.Axis.m_title.m_border.m_dWidth, context.Axis.m_title.m_border.PrimaryColorRD, context.Axis.m_title.m_border.SecondaryColorRD);
                    context.Axis.m_title.MeasuredRect = savedTitleRect;
                }
                // Units are positioned from axisY again, independently of the title. With Top
                // alignment the full offset is added without subtracting the measured height;
                // otherwise the same steps as for the title apply.
                if (context.Axis.m_units != null && context.Axis.m_units.m_bVisible)
                {
                    titleY = axisY;
                    int savedUnitsDistance = context.Axis.m_units.m_iDistanceFromAxis;
                    if (titleAutoPlacement)
                    {
                        int unitsOffset = (int)(System.Math.Max(context.Axis.m_dAxisThickness, tickExtent) + context.Axis.m_dLabelTickGap
+ context.Axis.UnitsDistance);
                        if (context.Axis.m_bLabelsVisible)
                        {
                            unitsOffset += (int)context.Axis.LabelsHeight;
                        }
                        if (context.Axis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            titleY += unitsOffset;
                        }
                        else if (context.Axis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            titleY -= unitsOffset;
                        }
                        context.Axis.m_units.m_iDistanceFromAxis = 0;
                    }
                    Arction.RenderingDefinitions.BatchTextDrawItem unitsItem = this.CreateXAxisTitleItem(context.Axis, context.Axis.m_units,
titleY, ref titleItems, true);
                    context.Axis.m_units.m_iDistanceFromAxis = savedUnitsDistance;
                    Arction.RenderingDefinitions.SharedFont unitsFont = new Arction.RenderingDefinitions.SharedFont(context.Axis.m_units.RenderFont,
context.Axis.m_units.RenderFont.Size * 0.9f);
                    unitsItem.m_rectFTextMeasured = this.m_measureText(context.Axis.m_units.m_strTitleText, unitsFont);
                    Arction.RenderingDefinitions.PointFloat unitsCenter = this.GetTextDrawPosition(unitsItem, this.m_measureText);
                    Arction.RenderingDefinitions.RectangleRD savedUnitsRect = context.Axis.m_units.MeasuredRect;
                    context.Axis.m_units.MeasuredRect = this.m_measureText(context.Axis.m_units.m_strTitleText, unitsFont);
                    Arction.RenderingDefinitions.RectangleRD unitsBackground = new Arction.RenderingDefinitions.RectangleRD(unitsCenter.X
- context.Axis.m_units.MeasuredRect.Width / 2f, unitsCenter.Y - context.Axis.m_units.MeasuredRect.Height / 2f, context.Axis.m_units.MeasuredRect.Width,
context.Axis.m_units.MeasuredRect.Height);
                    this.RenderTitleBackground(unitsBackground, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), context.Axis.m_units.m_fill,
false, Arction.RenderingDefinitions.RectangleRD.Empty, context.Axis.m_units.m_dAngle, context.Axis.m_units.m_border.m_style,
(float)context.Axis.m_units.m_border.m_dWidth, context.Axis.m_units.m_border.PrimaryColorRD, context.Axis.m_units.m_border.SecondaryColorRD);
                    context.Axis.m_units.MeasuredRect = savedUnitsRect;
                }
            }
        }
    }
}
