/*
 * Renders one X axis of the XY view for one render pass. It works out the axis band's vertical
 * position, the tick geometry and the bounding rectangle, then maps each tick value to a rounded
 * screen X. It decides which tick labels fit without overlapping and appends them, and any
 * end-point or logarithmic minor labels, to the caller's ref lists; no text is drawn here. It then
 * draws alternating grid strips, minor and major grid lines, the axis band with its highlight,
 * minor and major tick lines, scale nibs and scale-break marks, and queues the title and units
 * items. Grid and tick line geometry is cached on the axis for each pass, and a non-null segment
 * limits drawing to the segment rectangle through clip limits and stencils.
 */
namespace Arction.WinForms.Charting;

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views;

public sealed partial class LightningChart
{
    /// <summary>
    /// renderPass 0 selects the first tick list, format and draw-data caches; any other value
    /// selects the second set. minimum and maximum are the visible value range. axisIndex picks
    /// this axis's slot in the per-axis tick caches and is matched against the layout's grid-strip
    /// axis index. The three ref lists only get items appended. segment, when given, narrows the
    /// left/right pixel limits and the drawing area to its rectangle.
    /// </summary>
    private void khrwg(AxisX axis, int renderPass, int positionIndex, float areaTop, float areaHeight, int axisIndex, double minimum, double maximum, bool highlightEnabled, bool drawScaleNibs, bool drawAxis, bool drawGrid, bool drawTitles, ref List<BatchTextDrawItem> labelItems, ref List<BatchTextDrawItem> titleLayoutItems, ref List<BatchTextDrawItem> titleItems, eexgc segment = null)
    {
        // The state object carries the axis, the range ends, the drawAxis flag and the working
        // values of the label loop. Its swkky method is called in the end-point label step, so
        // these fields must already be filled in when it runs.
        onybl state = new onybl();
        state.dpypi = axis;
        state.dpypj = minimum; 
        state.dpypk = maximum; 
        state.dpypq = drawAxis;
        // A hidden axis returns before any render state is set, so nothing is drawn, no text items
        // are queued, and the rectangles stored on the axis keep their earlier values.
        if (!state.dpypi.m_bVisible) 
        { 
            return; 
        }
        m_rd.SetRenderState(Arction.RenderingDefinitions.RenderState.Cull, Arction.RenderingDefinitions.Cull.CounterClockwise);
        ViewXY.AxisLayout axisLayout = m_viewXY.m_axisLayout;
        XAxisAutoPlacement xAxisAutoPlacement = XAxisAutoPlacement.Off;
        if (axisLayout != null)
        {
            xAxisAutoPlacement = axisLayout.m_XAxisAutoPlacement;
        }
        // With auto placement off, the band sits at areaTop plus the axis percentage of
        // areaHeight, truncated to whole pixels. For example, areaTop 50, areaHeight 400 and 100
        // percent give 450. With auto placement on, areaTop is used as it is.
        float axisPosition = (int)((xAxisAutoPlacement == XAxisAutoPlacement.Off) ? (areaTop + (float)(state.dpypi.m_dPositionInPercents / 100.0 * areaHeight)) : areaTop);
        int majorTickLength = 0;
        int minorTickLength = 0;
        int labelTickGap = (int)state.dpypi.m_dLabelTickGap;
        double[] tickValues = null;
        bool[] customTickFlags = null;
        double[] customTickLengths = null;
        int[] customTickColors = null;
        double customMajorTickLength = 0.0;
        // For custom ticks, mdksp runs first, and only while qqgqy is set. mhwqf then returns the
        // tick values for the visible range and fills the per-tick flags, lengths and colors, plus
        // the major tick length used below.
        if (state.dpypi.m_bCustomTicksEnabled && state.dpypi.qqgqy)
        {
            state.dpypi.mdksp();
        }
        if (state.dpypi.m_bCustomTicksEnabled)
        {
            tickValues = state.dpypi.mhwqf(state.dpypj, state.dpypk, ref customTickFlags, ref customTickLengths, ref customTickColors, drawGrid, state.dpypq, ref customMajorTickLength);
        }
        // The major tick length is the custom length from mhwqf truncated to int, or else the
        // style's line length. A hidden style gives 0, and a null style leaves it at 0, so the
        // ticks collapse to points.
        if (state.dpypi.m_majorTickStyle != null)
        {
            if (state.dpypi.m_bCustomTicksEnabled)
            {
                majorTickLength = (int)customMajorTickLength;
            }
            else
            {
                majorTickLength = state.dpypi.m_majorTickStyle.m_iLineLength;
            }
            if (!state.dpypi.m_majorTickStyle.m_bVisible)
            {
                majorTickLength = 0;
            }
        }
        if (state.dpypi.m_minorTickStyle != null && state.dpypi.m_minorTickStyle.m_bVisible)
        {
            minorTickLength = state.dpypi.m_minorTickStyle.m_iLineLength;
        }
        // The offset moves the band's top edge relative to axisPosition: Top gives minus the
        // thickness, Center gives minus half of it (truncated toward zero), and Bottom gives 0.
        // For example, thickness 7 gives -7 for Top and -3 for Center.
        int alignmentOffset = 0;
        if (state.dpypi.m_enumAlignment == AlignmentVertical.Top)
        {
            alignmentOffset = (int)(-state.dpypi.m_dAxisThickness);
        }
        else if (state.dpypi.m_enumAlignment == AlignmentVertical.Center)
        {
            alignmentOffset = (int)(-state.dpypi.m_dAxisThickness / 2.0);
        }
        // qqgud is the axis bounding box. It spans the graph width between the dsvge and dsvgg
        // margins. Its height is thickness plus twice the label gap plus qqgrc when labels show,
        // else thickness plus one gap, and it grows to at least the longest tick. For example,
        // thickness 5, gap 3 and qqgrc 12 give 23.
        state.dpypi.qqgud.X = (float)dsvge;
        state.dpypi.qqgud.Width = dsuza - dsvge - dsvgg;
        if (state.dpypi.m_bLabelsVisible)
        {
            state.dpypi.qqgud.Height = (int)(state.dpypi.m_dAxisThickness + 2.0 * state.dpypi.m_dLabelTickGap + state.dpypi.qqgrc);
        }
        else
        {
            state.dpypi.qqgud.Height = (int)(state.dpypi.m_dAxisThickness + state.dpypi.m_dLabelTickGap);
        }
        if (state.dpypi.qqgud.Height < majorTickLength)
        {
            state.dpypi.qqgud.Height = majorTickLength;
        }
        if (state.dpypi.qqgud.Height < minorTickLength)
        {
            state.dpypi.qqgud.Height = minorTickLength;
        }
        // The band runs from axisPosition+offset down by the thickness. Center-aligned ticks are
        // centered on the band. Near ticks end at the band's bottom edge and rise above it, so the
        // box is placed fully above axisPosition. Far ticks, the remaining case, start at the
        // band's top edge and hang down.
        float majorTickTop = axisPosition + alignmentOffset;
        if (state.dpypi.m_majorTickStyle != null)
        {
            if (state.dpypi.m_majorTickStyle.m_enumAlignment == Alignment.Center)
            {
                majorTickTop = axisPosition - majorTickLength / 2 + alignmentOffset + (int)(state.dpypi.m_dAxisThickness / 2.0);
                state.dpypi.qqgud.Y = (int)majorTickTop;
            }
            else if (state.dpypi.m_majorTickStyle.m_enumAlignment == Alignment.Near)
            {
                majorTickTop = axisPosition - majorTickLength + alignmentOffset + (int)state.dpypi.m_dAxisThickness;
                state.dpypi.qqgud.Y = (int)axisPosition - state.dpypi.qqgud.Height;
            }
            else
            {
                state.dpypi.qqgud.Y = (int)majorTickTop;
            }
        }
        else
        {
            state.dpypi.qqgud.Y = (int)majorTickTop;
            majorTickTop = axisPosition - majorTickLength + alignmentOffset;
        }
        float majorTickBottom = majorTickTop + majorTickLength;
        // dpypx is the label anchor Y. It is axisPosition for centered labels, one gap above the
        // tick top for Near, and one gap below the tick bottom for Far. For example, a Far tick
        // with top 100, length 6 and gap 3 gives 109.
        state.dpypx = axisPosition;
        if (state.dpypi.m_enumLabelsPos == Alignment.Near)
        {
            state.dpypx = majorTickTop - labelTickGap;
        }
        if (state.dpypi.m_enumLabelsPos == Alignment.Far)
        {
            state.dpypx = majorTickBottom + labelTickGap;
        }
        // Minor ticks use the same rules as major ticks, but leave the bounding box alone. Any
        // alignment other than Center or Near starts them at the band's top edge.
        float minorTickTop = axisPosition + alignmentOffset;
        if (state.dpypi.m_minorTickStyle != null)
        {
            if (state.dpypi.m_minorTickStyle.m_enumAlignment == Alignment.Center)
            {
                minorTickTop = axisPosition - minorTickLength / 2 + alignmentOffset + (int)(state.dpypi.m_dAxisThickness / 2.0);
            }
            else if (state.dpypi.m_minorTickStyle.m_enumAlignment == Alignment.Near)
            {
                minorTickTop = axisPosition - minorTickLength + alignmentOffset + (int)state.dpypi.m_dAxisThickness;
            }
        }
        float minorTickBottom = minorTickTop + minorTickLength;
        int pointIndex = 0;
        string valueFormat;
        eexgb formatInfo;
        // Pass 0 reads the olkpl list at index qqgtl with format olkpn. Other passes read olkpm at
        // qqgtm with format olkpo, and only when that list is not empty. Otherwise tickValues
        // stays null and no ticks or labels are produced. Custom ticks keep the values from mhwqf.
        if (renderPass == 0)
        {
            formatInfo = state.dpypi.qqgto.olkpn;
            if (!state.dpypi.m_bCustomTicksEnabled)
            {
                tickValues = state.dpypi.qqgto.olkpl[state.dpypi.qqgtl].acfon;
            }
        }
        else
        {
            formatInfo = state.dpypi.qqgto.olkpo;
            if (!state.dpypi.m_bCustomTicksEnabled && state.dpypi.qqgto.olkpm.Count > 0)
            {
                tickValues = state.dpypi.qqgto.olkpm[state.dpypi.qqgtm].acfon;
            }
        }
        valueFormat = formatInfo.grqcu;
        state.dpyps = formatInfo.grqcv;
        // The value from mhwpk(true) is stored in qqgql, and half of it sets where the first
        // overlap test starts.
        state.dpypi.qqgql = state.dpypi.mhwpk(true);
        bool isLogarithmic = state.dpypi.m_scaleType == ScaleType.Logarithmic;
        // dpypn and dpypo are the left and right pixel limits, and dpypm is the width between
        // them. With a segment, the left limit is the segment's left edge. The right limit is the
        // graph right edge when that is smaller than the segment's right edge, else the segment
        // right plus 0.5, truncated. For example, a graph right of 800 and a segment right of
        // 600.0 give 600.
        state.dpypm = dsuza - dsvge - dsvgg;
        state.dpypn = dsvge;
        state.dpypo = dsuza - dsvgg;
        if (segment != null)
        {
            state.dpypn = (int)segment.acfol.Left;
            state.dpypo = (int)(state.dpypo < segment.acfol.Right ? state.dpypo : segment.acfol.Right + 0.5f);
            state.dpypm = (int)(state.dpypo - state.dpypn);
        }
        int tickCount = 0;
        if (tickValues != null)
        {
            tickCount = tickValues.Length;
        }
        // Two points per tick, top then bottom, so the array can serve directly as a line list for
        // tick and grid drawing. pointIndex walks it in steps of two.
        PointFloat[] majorTickPoints = new PointFloat[tickCount * 2];
        state.dpypw = default(PointFloat);
        state.dpypy = state.dpypi.qqgro;
        state.dpypz = state.dpypi.qqgra;
        state.dpyqa = RectangleRD.Empty;
        state.dpypt = 0f;
        state.dpypv = 0f;
        int labelCount = 0;
        if (valueFormat != formatInfo.grqcu)
        {
            valueFormat = formatInfo.grqcu;
        }
        if (state.dpyps != formatInfo.grqcv)
        {
            state.dpyps = formatInfo.grqcv;
        }
        // khrwi returns the label step: without custom ticks, only ticks whose index is a multiple
        // of it get a label. It also fills dpypt and dpypv, and a label's pixel width is estimated
        // from them as characters times dpypv divided by dpypt. For example, 5 characters, dpypv
        // 40 and dpypt 8 give 25.
        int labelStep = this.khrwi(state.dpypi, (double)state.dpypj, (double)state.dpypk, valueFormat, state.dpyps, tickValues, tickCount, state.dpypy, dsvcm, ref state.dpypt, ref state.dpypv);
        // lastLabelEdge holds the far edge of the last accepted label in drawing order. It starts
        // half of qqgql left of 0, or, when the axis is reversed, half of it beyond the segment or
        // chart right edge, so the first label passes the overlap test.
        int lastLabelEdge = -state.dpypi.qqgql / 2;
        if (state.dpypi.m_bReversed)
        {
            if (segment != null)
            {
                lastLabelEdge = (int)(segment.acfol.Right + state.dpypi.qqgql / 2);
            }
            else
            {
                lastLabelEdge = dsuza + state.dpypi.qqgql / 2;
            }
        }
        // With custom ticks and division reduction off, every custom label is shown without any
        // overlap test.
        bool showAllCustomLabels = state.dpypi.m_bCustomTicksEnabled && !state.dpypi.m_bDivisionReduction;
        // dpypg is the minimum pixel gap that must stay between neighbouring labels.
        state.dpypg = 4;
        state.dpypl = formatInfo.grqcx;
        int maxLabelLength = -1;
        for (int i = 0; i < tickCount; i++)
        {
            double value = tickValues[i];
            // mhwps maps the value to a screen X from the range minimum, both range ends passed
            // through mdksj, dpypl, and the pixel width and limits. Rounding to whole pixels keeps
            // tick and grid lines sharp.
            state.dpyph = (float)state.dpypi.mhwps((double)state.dpypj, state.dpypi.mdksj((double)state.dpypj), state.dpypi.mdksj((double)state.dpypk), value, state.dpypl, state.dpypm, state.dpypn, state.dpypo);
            state.dpypp = MathRoutines.RoundToInt(state.dpyph);
            majorTickPoints[pointIndex].X = state.dpypp;
            majorTickPoints[pointIndex].Y = majorTickTop;
            majorTickPoints[pointIndex + 1].X = state.dpypp;
            // A custom tick length shortens the tick from its bottom end. For example, major
            // length 10, custom length 6 and bottom 110 put this tick's bottom at 106.
            if (state.dpypi.m_bCustomTicksEnabled && customTickLengths.Length != 0)
            {
                majorTickPoints[pointIndex + 1].Y = majorTickBottom - (majorTickLength - (float)customTickLengths[i]);
            }
            else
            {
                majorTickPoints[pointIndex + 1].Y = majorTickBottom;
            }
            // Only ticks inside the visible range get a label, and only when the axis is drawn and
            // labels are visible. labelCount counts these ticks even when the label is later
            // skipped for lack of room or for empty text.
            if (state.dpypq && state.dpypi.m_bLabelsVisible && state.dpypj <= value && value <= state.dpypk)
            {
                labelCount++;
                // Text from mdkst takes priority, and FormatAxisValue is the fallback when it
                // gives null or empty. An empty result after that leaves the tick without a label.
                state.dpypr = state.dpypi.mdkst(value);
                if (string.IsNullOrEmpty(state.dpypr))
                {
                    state.dpypr = state.dpypi.FormatAxisValue(value, state.dpyps, valueFormat, true);
                }
                if (!string.IsNullOrEmpty(state.dpypr))
                {
                    // When dpypt is not positive, the width is 0 and the label is skipped
                    // entirely.
                    if (0f < state.dpypt)
                    {
                        state.dpypu = (int)(state.dpypr.Length * state.dpypv / state.dpypt);
                    }
                    else
                    {
                        state.dpypu = 0;
                    }
                    if (state.dpypu > 0)
                    {
                        if (maxLabelLength < state.dpypr.Length)
                        {
                            maxLabelLength = state.dpypr.Length;
                        }
                        int halfLabelWidth = state.dpypu / 2;
                        bool showLabel = false;
                        // Custom ticks always label the first tick, or every tick when all are
                        // shown. Otherwise a label is accepted when its near edge, less the gap,
                        // clears the previous far edge, with one pixel of tolerance. For example,
                        // previous edge 120, center 140, half width 12 and gap 4: 124 > 119, so it
                        // is shown and the edge moves to 152. Reversed axes mirror this toward the
                        // left.
                        if (state.dpypi.m_bCustomTicksEnabled)
                        {
                            if (showAllCustomLabels || i == 0)
                            {
                                showLabel = true;
                            }
                            else if (state.dpypi.m_bReversed)
                            {
                                if (state.dpypp + halfLabelWidth + state.dpypg < lastLabelEdge + 1)
                                {
                                    showLabel = true;
                                }
                            }
                            else if (lastLabelEdge - 1 < state.dpypp - halfLabelWidth - state.dpypg)
                            {
                                showLabel = true;
                            }
                            if (showLabel)
                            {
                                if (state.dpypi.m_bReversed)
                                {
                                    lastLabelEdge = state.dpypp - halfLabelWidth;
                                }
                                else
                                {
                                    lastLabelEdge = state.dpypp + halfLabelWidth;
                                }
                            }
                        }
                        else if (showAllCustomLabels || i % labelStep == 0 || (i == tickCount - 1 && 1 == labelStep))
                        {
                            if (showAllCustomLabels)
                            {
                                showLabel = true;
                                if (state.dpypi.m_bReversed)
                                {
                                    lastLabelEdge = state.dpypp - halfLabelWidth;
                                }
                                else
                                {
                                    lastLabelEdge = state.dpypp + halfLabelWidth;
                                }
                            }
                            else if (state.dpypi.m_bReversed)
                            {
                                if (state.dpypp + halfLabelWidth + state.dpypg < lastLabelEdge)
                                {
                                    showLabel = true;
                                    lastLabelEdge = state.dpypp - halfLabelWidth;
                                }
                            }
                            else if (lastLabelEdge < state.dpypp - halfLabelWidth - state.dpypg)
                            {
                                showLabel = true;
                                lastLabelEdge = state.dpypp + halfLabelWidth;
                            }
                        }
                        // Accepted labels whose X lies within one pixel of the left/right limits
                        // are queued centered on the tick at the rounded anchor Y. Labels outside
                        // the segment stay out of the list, but they still advanced lastLabelEdge.
                        if (showLabel && state.dpypn <= state.dpypp + 1 && state.dpypp - 1 <= state.dpypo)
                        {
                            state.dpypw.X = state.dpypp;
                            state.dpypw.Y = MathRoutines.RoundToInt(state.dpypx);
                            if (state.dpypi.m_bLabelsVisible)
                            {
                                labelItems.Add(new BatchTextDrawItem(state.dpypi.m_majorTickStyle, state.dpypi.m_title, state.dpypr, state.dpypw, state.dpypy, state.dpypz, Arction.RenderingDefinitions.Alignment.Center, state.dpypi.m_enumLabelsPos, state.dpypi.m_dLabelsAngle, ref state.dpyqa));
                            }
                        }
                    }
                }
            }
            // pointIndex advances for every tick, labeled or not, so each tick keeps its own pair
            // of points.
            pointIndex += 2;
        }
        // A threshold of -1 or less always allows end-point labels. Otherwise they need fewer
        // labeled ticks than the threshold; for example, threshold 3 allows them with 2 labels but
        // not with 3.
        bool endPointLabelsAllowed;
        if (state.dpypi.m_iEndPointMajorTickThreshold > -1)
        {
            endPointLabelsAllowed = (labelCount < state.dpypi.m_iEndPointMajorTickThreshold);
        }
        else
        {
            endPointLabelsAllowed = true;
        }
        if (state.dpypq && state.dpypi.m_bLabelsVisible && state.dpypi.m_bEndPointLabelsVisible && endPointLabelsAllowed)
        {
            // A minimum-end label is requested when no tick was labeled or the range starts before
            // the first tick value. swkky gets the range minimum, swkkw, and the first queued item
            // with index 0, or null and -1 when the list is empty.
            if (labelCount == 0 || state.dpypj < tickValues[0])
            {
                int firstIndex = (0 < labelItems.Count) ? 0 : -1;
                BatchTextDrawItem firstItem;
                if (0 <= firstIndex)
                {
                    firstItem = labelItems[firstIndex];
                }
                else
                {
                    firstItem = null;
                }
                state.swkky(state.dpypj, firstItem, firstIndex, state.swkkw, ref labelItems);
            }
            // The maximum end works the same way, using the last queued item and its index, or
            // null and -1 when the list is empty.
            if (labelCount == 0 || state.dpypk > tickValues[tickValues.Length - 1])
            {
                int lastIndex = labelItems.Count - 1;
                BatchTextDrawItem lastItem;
                if (0 <= lastIndex)
                {
                    lastItem = labelItems[lastIndex];
                }
                else
                {
                    lastItem = null;
                }
                state.swkky(state.dpypk, lastItem, lastIndex, state.swkkx, ref labelItems);
            }
        }
        PointFloat[] minorTickPoints = null;
        double[] minorTickValues = null;
        // Minor ticks are computed only when the minor grid or minor ticks are visible and at
        // least one major tick exists. Logarithmic scales derive them in khryv from the major
        // points and the log base, which also returns their values. Linear scales use khryu on the
        // tick values.
        if ((state.dpypi.m_minorGrid != null && state.dpypi.m_minorGrid.m_bVisible) || (state.dpypi.m_minorTickStyle != null && state.dpypi.m_minorTickStyle.m_bVisible))
        {
            if (0 < tickCount)
            {
                if (isLogarithmic)
                {
                    minorTickPoints = this.khryv(majorTickPoints, tickValues, true, state.dpypi.m_iMinorDivCount, (float)minorTickTop, (float)minorTickBottom, state.dpypn, state.dpypo, state.dpypi.m_bReversed, state.dpypi.m_dLogBase, state.dpypi, out minorTickValues);
                }
                else
                {
                    minorTickPoints = this.khryu(tickValues, state.dpypi, state.dpypj, state.dpypk, state.dpypl, state.dpypm, minorTickTop, minorTickBottom, state.dpypn, state.dpypo);
                }
            }
        }
        // On logarithmic axes, khrwf adds labels from the minor ticks. This needs the queued label
        // count to be at or below the end-point threshold and end-point labels to be visible. The
        // anchor Y is set first because khrwf receives the shared label position.
        if (state.dpypq && isLogarithmic && minorTickPoints != null && minorTickPoints.Length != 0 && labelItems.Count <= state.dpypi.m_iEndPointMajorTickThreshold && state.dpypi.m_bEndPointLabelsVisible)
        {
            state.dpypw.Y = state.dpypx;
            this.khrwf(state.dpyps, state.dpypw, state.dpypy, state.dpypz, state.dpyqa, Arction.RenderingDefinitions.Alignment.Center, majorTickPoints, minorTickPoints, minorTickValues, labelItems, state.dpypi, state.dpypi.m_title, Arction.RenderingDefinitions.Alignment.Center, state.dpypi.m_enumLabelsPos);
        }
        int majorPointCount = majorTickPoints.Length;
        // Grid strips belong only to the axis whose index matches the layout's grid-strip axis.
        // They are drawn only when drawGrid is on and the strip mode is Both or X. Rectangles are
        // collected in the shared dsvfv list, which is cleared before each build.
        if (axisLayout != null && axisIndex == axisLayout.m_iXGridAxisIndex && drawGrid && (axisLayout.m_axisGridStrips == XYAxisGridStrips.Both || axisLayout.m_axisGridStrips == XYAxisGridStrips.X))
        {
            if (state.dpypi.m_bCustomTicksEnabled)
            {
                // Custom ticks are taken in pairs, because j is also advanced inside the loop, and
                // each pair spans one strip. An odd last tick gets no strip. When xcxel holds for
                // both values, the strip spans both tick X positions. When it holds for only one,
                // the other end becomes the X of the axis minimum or maximum. When it holds for
                // neither, the pair adds nothing.
                int customTickCount = state.dpypi.qqgqw.Count;
                if (1 < customTickCount)
                {
                    dsvfv.Clear();
                    for (int j = 0; j < customTickCount; j++)
                    {
                        CustomAxisTick startTick = state.dpypi.qqgqw[j];
                        float startX = MathRoutines.RoundToInt((float)state.dpypi.mhwps((double)state.dpypj, state.dpypi.mdksj((double)state.dpypj), state.dpypi.mdksj((double)state.dpypk), startTick.m_dValue, state.dpypl, state.dpypm, state.dpypn, state.dpypo));
                        j++;
                        if (j < customTickCount)
                        {
                            CustomAxisTick endTick = state.dpypi.qqgqw[j];
                            float endX = MathRoutines.RoundToInt((float)state.dpypi.mhwps((double)state.dpypj, state.dpypi.mdksj((double)state.dpypj), state.dpypi.mdksj((double)state.dpypk), endTick.m_dValue, state.dpypl, state.dpypm, state.dpypn, state.dpypo));
                            float stripStart = 0f;
                            float stripEnd = 0f;
                            bool addStrip = false;
                            if (tickValues.xcxel<double>(startTick.m_dValue) && tickValues.xcxel<double>(endTick.m_dValue))
                            {
                                stripStart = startX;
                                stripEnd = endX;
                                addStrip = true;
                            }
                            else if (tickValues.xcxel<double>(startTick.m_dValue) && !tickValues.xcxel<double>(endTick.m_dValue))
                            {
                                stripStart = startX;
                                stripEnd = MathRoutines.RoundToInt((float)state.dpypi.mhwps((double)state.dpypj, state.dpypi.mdksj((double)state.dpypj), state.dpypi.mdksj((double)state.dpypk), state.dpypi.m_dMaximum, state.dpypl, state.dpypm, state.dpypn, state.dpypo));
                                addStrip = true;
                            }
                            else if (!tickValues.xcxel<double>(startTick.m_dValue) && tickValues.xcxel<double>(endTick.m_dValue))
                            {
                                stripStart = MathRoutines.RoundToInt((float)state.dpypi.mhwps((double)state.dpypj, state.dpypi.mdksj((double)state.dpypj), state.dpypi.mdksj((double)state.dpypk), state.dpypi.m_dMinimum, state.dpypl, state.dpypm, state.dpypn, state.dpypo));
                                stripEnd = endX;
                                addStrip = true;
                            }
                            if (addStrip)
                            {
                                dsvfv.Add(new RectangleRD
                                {
                                    Y = dsvgf,
                                    Height = (dsuyz - dsvgh - dsvgf),
                                    Width = System.Math.Abs(stripStart - stripEnd),
                                    X = System.Math.Min(stripStart, stripEnd)
                                });
                            }
                        }
                    }
                }
            }
            else if (2 < majorPointCount)
            {
                // Standard strips need at least two ticks. The anchor stored in qqgum is replaced
                // by successive tick values while wxpmh holds for it or it is zero. Because it
                // persists on the axis, the strip phase can stay on the same values between
                // frames.
                int searchIndex = 0;
                int valueCount = tickValues.Length;
                while ((ChartTools.wxpmh(state.dpypi.qqgum) || state.dpypi.qqgum == 0.0) && searchIndex < valueCount)
                {
                    state.dpypi.qqgum = tickValues[searchIndex++];
                }
                // The strip period is two tick intervals. When the first tick's phase in that
                // period differs from the anchor's by more than an eighth of the period, strips
                // start from the second tick. For example, ticks 0, 10, 20 with anchor 10: period
                // 20 and |0-10| = 10 > 2.5, so the start index is 2 and the anchor becomes 10.
                double stripPeriod = (tickValues[1] - tickValues[0]) * 2.0;
                int startIndex = 0;
                if (stripPeriod / 8.0 < System.Math.Abs(System.Math.Abs(tickValues[0] % stripPeriod) - System.Math.Abs(state.dpypi.qqgum % stripPeriod)))
                {
                    state.dpypi.qqgum = tickValues[1];
                    startIndex = 2;
                }
                else
                {
                    state.dpypi.qqgum = tickValues[0];
                }
                // Each strip runs from the point two entries back to the current point, which are
                // neighbouring ticks. Stepping by four points fills every other interval. Before
                // the first tick or past the last, an edge is extrapolated by one tick spacing in
                // the drawing direction. The loop ends once a strip leaves the left/right limits
                // or the index passes the point count plus 2.
                RectangleRD stripRect = default(RectangleRD);
                stripRect.Y = dsvgf;
                stripRect.Height = (dsuyz - dsvgh - dsvgf);
                int stripIndex = startIndex;
                dsvfv.Clear();
                float leftEdge = (int)state.dpypn;
                float rightEdge = (int)state.dpypo;
                int pointCount = majorTickPoints.Length;
                stripRect.X = majorTickPoints[2].X;
                float tickSpacing = System.Math.Abs(majorTickPoints[0].X - majorTickPoints[2].X);
                float direction = state.dpypi.m_bReversed ? -1f : 1f;
                while (leftEdge <= stripRect.X + stripRect.Width && rightEdge >= stripRect.X && stripIndex <= pointCount + 2)
                {
                    float stripFrom = 0f;
                    float stripTo = 0f;
                    if (stripIndex < pointCount)
                    {
                        stripTo = majorTickPoints[stripIndex].X;
                    }
                    else
                    {
                        stripTo = stripRect.X + (stripRect.Width + 2f * tickSpacing) * direction;
                    }
                    if (stripIndex < 2 || stripIndex > pointCount)
                    {
                        stripFrom = stripTo - tickSpacing * direction;
                    }
                    else
                    {
                        stripFrom = majorTickPoints[stripIndex - 2].X;
                    }
                    stripRect.Width = System.Math.Abs(stripTo - stripFrom);
                    stripRect.X = System.Math.Min(stripFrom, stripTo);
                    dsvfv.Add(stripRect);
                    stripIndex += 4;
                }
            }
            // Strips are drawn clipped to the segment, or else to the graph area. The earlier clip
            // rectangle is restored before the draw data is disposed.
            if (0 < dsvfv.Count)
            {
                RectangleRD clipRect = m_rd.GetClipRect();
                if (segment != null)
                {
                    m_rd.SetClipRect(segment.acfol);
                }
                else
                {
                    m_rd.SetClipRect(new RectangleRD((float)dsvge, dsvgf, state.dpypm, (float)(dsuyz - dsvgf - dsvgh)));
                }
                Arction.RenderingEngine.DrawData drawData = m_rd.MakeRectListDrawData(dsvfv.ToArray(), state.dpypi.qqguo, state.dpypi.qqguo, Arction.RenderingDefinitions.Direction.Clockwise, 0f, state.dpypi.qqguo);
                m_rd.DrawWithDrawData(drawData);
                m_rd.SetClipRect(clipRect);
                Arction.RenderingEngine.DrawData.Dispose(drawData);
            }
        }
        // The minor grid is drawn only without custom ticks. Pass 0 rebuilds its cached line data
        // when mhwpo reports a change for the pass. Pass 1 builds its own cache only when it is
        // null. With a segment, pass 0 first draws the segment rectangle as a stencil so the lines
        // stay inside it.
        if (drawGrid)
        {
            if (state.dpypi.m_minorGrid != null && state.dpypi.m_minorGrid.m_bVisible && !state.dpypi.m_bCustomTicksEnabled)
            {
                PointFloat[] minorGridPoints = this.khrvy(minorTickPoints, state.dpypn, state.dpypo);
                if (renderPass == 0)
                {
                    if (state.dpypi.mhwpo(renderPass))
                    {
                        Arction.RenderingEngine.DrawData.DisposeAndNull(ref state.dpypi.qqgtd);
                    }
                    if (state.dpypi.qqgtd == null)
                    {
                        m_rd.MakeLineDrawData(ref state.dpypi.qqgtd, this.khryw(minorGridPoints, true, state.dpypi.m_minorGrid), true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1), 1, Arction.RenderingDefinitions.LineAntialias.None, state.dpypi.m_minorGrid.qqfef.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Regular, true, false);
                    }
                }
                else if (renderPass == 1 && state.dpypi.qqgtf == null)
                {
                    m_rd.MakeLineDrawData(ref state.dpypi.qqgtf, this.khryw(minorGridPoints, true, state.dpypi.m_minorGrid), true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1), 1, Arction.RenderingDefinitions.LineAntialias.None, state.dpypi.m_minorGrid.qqfef.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Regular, true, false);
                }
                if (renderPass == 0)
                {
                    if (segment != null)
                    {
                        Arction.RenderingEngine.DrawData minorStencil = m_rd.MakeRectangleRotatedDrawData(segment.acfol, 0.0, Arction.RenderingDefinitions.ColorRD.White);
                        m_rd.DrawDataAsStencil(minorStencil);
                        Arction.RenderingEngine.DrawData.DisposeAndNull(ref minorStencil);
                    }
                    m_rd.DrawWithDrawData(state.dpypi.qqgtd);
                }
                else
                {
                    m_rd.DrawWithDrawData(state.dpypi.qqgtf);
                }
                if (segment != null)
                {
                    m_rd.DisableStencil();
                }
            }
            // Major grid limits are widened by half a pixel on each side so lines at the very
            // edges are kept. Each pass builds its cached data only when it is null. For custom
            // ticks, mhwqg supplies per-line colors from the tick colors and flags, sized by the
            // segment width when there is one.
            if (state.dpypi.m_majorGrid != null && state.dpypi.m_majorGrid.m_bVisible)
            {
                PointFloat[] majorGridPoints = this.khrvy(majorTickPoints, state.dpypn - 0.5f, state.dpypo + 0.5f);
                if (renderPass == 0 && state.dpypi.qqgte == null)
                {
                    if (state.dpypi.m_bCustomTicksEnabled)
                    {
                        int[] gridColors;
                        if (segment != null)
                        {
                            gridColors = state.dpypi.mhwqg(majorGridPoints, customTickColors, customTickFlags, m_viewXY, dsuyz, (int)segment.acfol.Width, state.dpypi.m_majorGrid);
                        }
                        else
                        {
                            gridColors = state.dpypi.mhwqg(majorGridPoints, customTickColors, customTickFlags, m_viewXY, dsuyz, dsuza, state.dpypi.m_majorGrid);
                        }
                        m_rd.MakeLineDrawData(this.khryw(majorGridPoints, true, state.dpypi.m_majorGrid), true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1), 1, Arction.RenderingDefinitions.LineAntialias.None, 0, Arction.RenderingDefinitions.LineJointMitering.Regular, true, false, gridColors, ref state.dpypi.qqgte);
                    }
                    else
                    {
                        m_rd.MakeLineDrawData(ref state.dpypi.qqgte, this.khryw(majorGridPoints, true, state.dpypi.m_majorGrid), true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1), 1, Arction.RenderingDefinitions.LineAntialias.None, state.dpypi.m_majorGrid.qqfef.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Regular, true, false);
                    }
                }
                else if (renderPass == 1 && state.dpypi.qqgtg == null)
                {
                    m_rd.MakeLineDrawData(ref state.dpypi.qqgtg, this.khryw(majorGridPoints, true, state.dpypi.m_majorGrid), true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1), 1, Arction.RenderingDefinitions.LineAntialias.None, state.dpypi.m_majorGrid.qqfef.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Regular, true, false);
                }
                // Both passes stencil the major grid to the segment when one is given and disable
                // the stencil right after drawing.
                if (renderPass == 0)
                {
                    if (segment != null)
                    {
                        Arction.RenderingEngine.DrawData majorStencil = m_rd.MakeRectangleRotatedDrawData(segment.acfol, 0.0, Arction.RenderingDefinitions.ColorRD.White);
                        m_rd.DrawDataAsStencil(majorStencil);
                        Arction.RenderingEngine.DrawData.DisposeAndNull(ref majorStencil);
                    }
                    m_rd.DrawWithDrawData(state.dpypi.qqgte);
                    if (segment != null)
                    {
                        m_rd.DisableStencil();
                    }
                }
                else
                {
                    if (segment != null)
                    {
                        Arction.RenderingEngine.DrawData secondaryStencil = m_rd.MakeRectangleRotatedDrawData(segment.acfol, 0.0, Arction.RenderingDefinitions.ColorRD.White);
                        m_rd.DrawDataAsStencil(secondaryStencil);
                        Arction.RenderingEngine.DrawData.DisposeAndNull(ref secondaryStencil);
                    }
                    m_rd.DrawWithDrawData(state.dpypi.qqgtg);
                    if (segment != null)
                    {
                        m_rd.DisableStencil();
                    }
                }
            }
        }
        state.dpypp = (int)state.dpypn;
        if (state.dpypq)
        {
            // The band rectangle follows the axis alignment. Bottom starts at axisPosition, Center
            // is centered on it, and Top ends at it, and the scale nibs follow the same rule using
            // their own height. With a segment, the band starts at the segment's left edge, is
            // trimmed at the right limit, and a full-height stencil keeps the band and ticks
            // inside the segment until it is disabled after the tick lines.
            RectangleRD axisRect = default(RectangleRD);
            float nibY = 0f;
            if (state.dpypi.m_enumAlignment == AlignmentVertical.Bottom)
            {
                axisRect.Y = axisPosition;
                nibY = axisRect.Y;
            }
            else if (state.dpypi.m_enumAlignment == AlignmentVertical.Center)
            {
                axisRect.Y = (float)axisPosition - (float)state.dpypi.m_dAxisThickness / 2f;
                nibY = (float)axisPosition - (float)state.dpypi.m_scaleNib.m_size.Height / 2f;
            }
            else if (state.dpypi.m_enumAlignment == AlignmentVertical.Top)
            {
                axisRect.Y = (float)axisPosition - (float)state.dpypi.m_dAxisThickness;
                nibY = (float)axisPosition - (float)state.dpypi.m_scaleNib.m_size.Height;
            }
            axisRect.Width = (float)state.dpypm;
            axisRect.Height = (float)state.dpypi.m_dAxisThickness;
            if (segment != null)
            {
                axisRect.X = segment.acfol.Left;
                if (state.dpypo < axisRect.Right)
                {
                    axisRect.Width = state.dpypo - axisRect.Left;
                }
                RectangleRD stencilRect = segment.acfol;
                stencilRect.Y = 0f;
                stencilRect.Height = (float)dsuzb;
                Arction.RenderingEngine.DrawData axisStencil = m_rd.MakeRectangleRotatedDrawData(stencilRect, 0.0, Arction.RenderingDefinitions.ColorRD.White);
                m_rd.DrawDataAsStencil(axisStencil);
                Arction.RenderingEngine.DrawData.DisposeAndNull(ref axisStencil);
            }
            else
            {
                axisRect.X = (float)dsvge;
            }
            // The band rectangle is stored on the axis in qqgsj before drawing.
            state.dpypi.qqgsj = axisRect;
            m_rd.DrawRect(axisRect, state.dpypi.qqgqz);
            // The highlight draws a rectangle inset by one pixel. Simple mode blends the band
            // color halfway toward white. Blink mode blends toward dsuyf and increments dsuyx on
            // each such draw.
            if (((state.dpypi.qqgqk == AxisXYBase.mriqd.chpxv || state.dpypi.qqguc == AxisXYBase.mriqb.wuiut) && state.dpypi.m_bAllowMouseScrolling) && highlightEnabled)
            {
                if (state.dpypi.m_mouseHighlight == Highlight.Simple)
                {
                    m_rd.DrawRect(new RectangleRD(axisRect.X + 1f, axisRect.Y + 1f, axisRect.Width - 2f, axisRect.Height - 2f), state.dpypi.qqgqz.CalculateGradient(ColorRD.White, 50.0));
                }
                else if (state.dpypi.m_mouseHighlight == Highlight.Blink)
                {
                    dsuyx++;
                    m_rd.DrawRect(new RectangleRD(axisRect.X + 1f, axisRect.Y + 1f, axisRect.Width - 2f, axisRect.Height - 2f), state.dpypi.qqgqz.CalculateGradient(dsuyf, 50.0));
                }
            }
            // Minor tick line data is cached per axis index, with one list per pass. The list is
            // padded with nulls up to axisIndex. A slot is rebuilt when it is empty, and always
            // when a segment is given, disposing the old data first.
            if (minorTickPoints != null && minorTickPoints.Length != 0 && state.dpypi.m_minorTickStyle != null && state.dpypi.m_minorTickStyle.m_bVisible && !state.dpypi.m_bCustomTicksEnabled)
            {
                List<Arction.RenderingEngine.DrawData> minorTickCache;
                if (renderPass == 0)
                {
                    minorTickCache = state.dpypi.qqgsz;
                }
                else
                {
                    minorTickCache = state.dpypi.qqgtb;
                }
                while (minorTickCache.Count - 1 < axisIndex)
                {
                    minorTickCache.Add(null);
                }
                if (minorTickCache[axisIndex] == null || segment != null)
                {
                    PointFloat[] minorTickLines = this.khrvy(minorTickPoints, state.dpypn, state.dpypo);
                    if (minorTickCache[axisIndex] != null)
                    {
                        Arction.RenderingEngine.DrawData.Dispose(minorTickCache[axisIndex]);
                    }
                    minorTickCache[axisIndex] = m_rd.MakeLineDrawData(minorTickLines, true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1), 1, Arction.RenderingDefinitions.LineAntialias.None, state.dpypi.m_minorTickStyle.qqfef.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Regular, true, false);
                }
                m_rd.DrawWithDrawData(minorTickCache[axisIndex]);
            }
            // Major ticks use their own per-pass cache lists, padded the same way. Custom ticks
            // are built with per-tick colors into local draw data that is drawn and then released
            // with xcxec. Standard ticks use the cached slot, which is built only when that slot
            // is null.
            if (tickValues != null && tickValues.Length != 0 && state.dpypi.m_majorTickStyle != null && state.dpypi.m_majorTickStyle.m_bVisible)
            {
                List<Arction.RenderingEngine.DrawData> majorTickCache;
                Arction.RenderingEngine.DrawData customTickDrawData = null;
                if (renderPass == 0)
                {
                    majorTickCache = state.dpypi.qqgta;
                }
                else
                {
                    majorTickCache = state.dpypi.qqgtc;
                }
                while (majorTickCache.Count - 1 < axisIndex)
                {
                    majorTickCache.Add(null);
                }
                if (majorTickCache[axisIndex] == null)
                {
                    PointFloat[] majorTickLines = this.khrvy(majorTickPoints, state.dpypn, state.dpypo);
                    if (state.dpypi.m_bCustomTicksEnabled)
                    {
                        m_rd.MakeLineDrawData(majorTickLines, true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1), 1, Arction.RenderingDefinitions.LineAntialias.None, 0, Arction.RenderingDefinitions.LineJointMitering.Regular, true, false, customTickColors, ref customTickDrawData);
                    }
                    else
                    {
                        majorTickCache[axisIndex] = m_rd.MakeLineDrawData(majorTickLines, true, 1f, (Arction.RenderingDefinitions.LinePattern)(-1), 1, Arction.RenderingDefinitions.LineAntialias.None, state.dpypi.m_majorTickStyle.qqfef.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Regular, true, false);
                    }
                }
                if (state.dpypi.m_bCustomTicksEnabled)
                {
                    m_rd.DrawWithDrawData(customTickDrawData);
                    customTickDrawData.xcxec();
                }
                else
                {
                    m_rd.DrawWithDrawData(majorTickCache[axisIndex]);
                    Arction.RenderingEngine.DrawData.Dispose(majorTickCache);
                }
            }
            if (segment != null)
            {
                m_rd.DisableStencil();
            }
            // The visible minimum counts as at the axis minimum when it equals the axis minimum or
            // minimum plus range, and likewise for the maximum. Nibs are drawn only when
            // drawScaleNibs is set and one of these holds.
            double range = state.dpypi.m_dMaximum - state.dpypi.m_dMinimum;
            bool atMinimum = state.dpypj == state.dpypi.m_dMinimum || state.dpypj == state.dpypi.m_dMinimum + range;
            bool atMaximum = state.dpypk == state.dpypi.m_dMaximum || state.dpypk == state.dpypi.m_dMaximum + range;
            if (drawScaleNibs && (atMinimum || atMaximum))
            {
                // The near nib sits at the band's left end and the far nib at its right end. A
                // reversed axis puts the maximum nib at the near end. qqgsl stores the maximum nib
                // and qqgsk the minimum nib.
                RectangleRD nearNib = new RectangleRD(axisRect.X, nibY, (float)state.dpypi.m_scaleNib.m_size.Width, (float)state.dpypi.m_scaleNib.m_size.Height);
                RectangleRD farNib = new RectangleRD(axisRect.X + axisRect.Width - (float)state.dpypi.m_scaleNib.m_size.Width, nibY, (float)state.dpypi.m_scaleNib.m_size.Width, (float)state.dpypi.m_scaleNib.m_size.Height);
                if (state.dpypi.m_bReversed)
                {
                    if (atMaximum)
                    {
                        state.dpypi.qqgsl = nearNib;
                    }
                    if (atMinimum)
                    {
                        state.dpypi.qqgsk = farNib;
                    }
                }
                else
                {
                    if (atMaximum)
                    {
                        state.dpypi.qqgsl = farNib;
                    }
                    if (atMinimum)
                    {
                        state.dpypi.qqgsk = nearNib;
                    }
                }
                // Each nib is a full rectangle in the nib color with a one-pixel inset drawn on
                // top. The inset is the nib color blended halfway to black, or, when the matching
                // qqgqk/qqguc value is set, blended to white (Simple) or to dsuyf (Blink).
                ColorRD nibColor = state.dpypi.m_scaleNib.qqfef.CalculateGradient(ColorRD.Black, 50.0);
                if (atMaximum)
                {
                    m_rd.DrawRect(state.dpypi.qqgsl, state.dpypi.m_scaleNib.qqfef);
                    if (state.dpypi.qqgqk == AxisXYBase.mriqd.chpxx || state.dpypi.qqguc == AxisXYBase.mriqb.wuiuv)
                    {
                        if (state.dpypi.m_mouseHighlight == Highlight.Simple)
                        {
                            nibColor = state.dpypi.m_scaleNib.qqfef.CalculateGradient(ColorRD.White, 50.0);
                        }
                        else if (state.dpypi.m_mouseHighlight == Highlight.Blink)
                        {
                            dsuyx++;
                            nibColor = state.dpypi.m_scaleNib.qqfef.CalculateGradient(dsuyf, 50.0);
                        }
                    }
                    m_rd.DrawRect(new RectangleRD(state.dpypi.qqgsl.X + 1f, state.dpypi.qqgsl.Y + 1f, state.dpypi.qqgsl.Width - 2f, state.dpypi.qqgsl.Height - 2f), nibColor);
                }
                if (atMinimum)
                {
                    m_rd.DrawRect(state.dpypi.qqgsk, state.dpypi.m_scaleNib.qqfef);
                    if (state.dpypi.qqgqk == AxisXYBase.mriqd.chpxw || state.dpypi.qqguc == AxisXYBase.mriqb.wuiuu)
                    {
                        if (state.dpypi.m_mouseHighlight == Highlight.Simple)
                        {
                            nibColor = state.dpypi.m_scaleNib.qqfef.CalculateGradient(ColorRD.White, 50.0);
                        }
                        else if (state.dpypi.m_mouseHighlight == Highlight.Blink)
                        {
                            dsuyx++;
                            nibColor = state.dpypi.m_scaleNib.qqfef.CalculateGradient(dsuyf, 50.0);
                        }
                    }
                    m_rd.DrawRect(new RectangleRD(state.dpypi.qqgsk.X + 1f, state.dpypi.qqgsk.Y + 1f, state.dpypi.qqgsk.Width - 2f, state.dpypi.qqgsk.Height - 2f), nibColor);
                }
            }
            // Break marks for the segment's scale break are drawn only when mhwpo reports for this
            // pass and the segment has a break index of zero or more. Sharp breaks are skipped
            // here.
            if (state.dpypi.mhwpo(renderPass) && segment != null && 0 <= segment.acfok)
            {
                ScaleBreak scaleBreak = state.dpypi.qqgua[segment.acfok];
                if (scaleBreak.m_style != ScaleBreak.BreakStyle.Sharp)
                {
                    khrwh(state.dpypi, segment, scaleBreak);
                }
            }
        }
        if (drawTitles)
        {
            float titlePosition = axisPosition;
            bool titleAutoPlacement = false;
            if (axisLayout != null)
            {
                titleAutoPlacement = axisLayout.m_bXAxisTitleAutoplacement;
            }
            // tickExtent is how far ticks reach past the band's top edge. It is the full length
            // for Far, half for Center and 0 for Near, taking the larger of major and minor.
            int tickExtent = 0;
            int majorExtent = 0;
            int minorExtent = 0;
            if (state.dpypi.m_majorTickStyle != null && state.dpypi.m_majorTickStyle.m_bVisible)
            {
                if (state.dpypi.m_majorTickStyle.Alignment == Alignment.Far)
                {
                    majorExtent = state.dpypi.m_majorTickStyle.m_iLineLength;
                }
                else if (state.dpypi.m_majorTickStyle.Alignment == Alignment.Center)
                {
                    majorExtent = state.dpypi.m_majorTickStyle.m_iLineLength / 2;
                }
                else
                {
                    majorExtent = 0;
                }
            }
            if (state.dpypi.m_minorTickStyle != null && state.dpypi.m_minorTickStyle.m_bVisible)
            {
                if (state.dpypi.m_minorTickStyle.Alignment == Alignment.Far)
                {
                    minorExtent = state.dpypi.m_minorTickStyle.m_iLineLength;
                }
                else if (state.dpypi.m_minorTickStyle.Alignment == Alignment.Center)
                {
                    minorExtent = state.dpypi.m_minorTickStyle.m_iLineLength / 2;
                }
                else
                {
                    minorExtent = 0;
                }
            }
            tickExtent = System.Math.Max(majorExtent, minorExtent);
            // With auto placement, the title is moved by max(thickness, tickExtent) + label gap +
            // qqgtv, plus qqgrc when labels show. Top alignment moves it down by that offset less
            // qqftp, and Bottom moves it up. For example, 5, 8, 3, 2 and 12 give 25. The distance
            // from axis is set to 0 only while khrwj runs and is then restored.
            if (state.dpypi.m_title != null && state.dpypi.m_title.m_bVisible)
            {
                state.dpypi.m_title.qqftn = RectangleRD.Empty;
                int savedDistance = state.dpypi.m_title.m_iDistanceFromAxis;
                if (titleAutoPlacement)
                {
                    int titleOffset = (int)(System.Math.Max(state.dpypi.m_dAxisThickness, tickExtent) + state.dpypi.m_dLabelTickGap + state.dpypi.qqgtv);
                    if (state.dpypi.m_bLabelsVisible)
                    {
                        titleOffset += (int)state.dpypi.qqgrc;
                    }
                    if (state.dpypi.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                    {
                        titlePosition += titleOffset - state.dpypi.m_title.qqftp;
                    }
                    else if (state.dpypi.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                    {
                        titlePosition -= titleOffset;
                    }
                    state.dpypi.m_title.m_iDistanceFromAxis = 0;
                }
                // The title's text size is measured with dsvcm only while qqfth is empty, so that
                // value is reused until something clears it.
                if (state.dpypi.m_title.qqfth == RectangleRD.Empty)
                {
                    state.dpypi.m_title.qqfth = dsvcm(state.dpypi.m_title.m_strTitleText, state.dpypi.m_title.qqfeg);
                }
                // khrwj builds the item and may add layout entries. The item is queued for the
                // caller to draw with the other titles.
                BatchTextDrawItem titleItem = this.khrwj(state.dpypi, state.dpypi.m_title, titlePosition, ref titleLayoutItems, false);
                titleItems.Add(titleItem);
                state.dpypi.m_title.m_iDistanceFromAxis = savedDistance;
                // When the view's qqfiv.qftdl refers to this title and its highlight mode is not
                // zero, the item's color comes from khrvq.
                if (m_viewXY.qqfiv.qftdl == state.dpypi.m_title && state.dpypi.m_title.m_mouseHighlight != 0)
                {
                    titleItem.m_color = this.khrvq(state.dpypi.m_title);
                }
                // The rectangle is centered on the point from khroz using the measured size. qqftn
                // stores it truncated to whole pixels, and khrvm draws the fill and border at the
                // title angle.
                PointFloat titleCenter = this.khroz(titleItem, dsvcm);
                RectangleRD titleRect = new RectangleRD(titleCenter.X - state.dpypi.m_title.qqfth.Width / 2f, titleCenter.Y - state.dpypi.m_title.qqfth.Height / 2f, state.dpypi.m_title.qqfth.Width, state.dpypi.m_title.qqfth.Height);
                state.dpypi.m_title.qqftn = new RectangleRD((float)(int)titleRect.Left, (float)(int)titleRect.Top, (float)(int)titleRect.Width, (float)(int)titleRect.Height);
                this.khrvm(titleRect, new PointFloat(0.5f, 0.5f), state.dpypi.m_title.m_fill, false, RectangleRD.Empty, state.dpypi.m_title.m_dAngle, state.dpypi.m_title.m_border.m_style, (Single)state.dpypi.m_title.m_border.m_dWidth, state.dpypi.m_title.m_border.qqfdz, state.dpypi.m_title.m_border.qqfea, false);
            }
            // Units follow the title rules with qqgtw instead of qqgtv. The thickness is truncated
            // before the max, Top alignment adds the full offset without subtracting qqftp, and
            // khrwj is told this is the units item.
            if (state.dpypi.m_units != null && state.dpypi.m_units.m_bVisible)
            {
                state.dpypi.m_units.qqftn = RectangleRD.Empty;
                titlePosition = axisPosition;
                int savedUnitsDistance = state.dpypi.m_units.m_iDistanceFromAxis;
                if (titleAutoPlacement)
                {
                    int unitsOffset = (int)(System.Math.Max((int)state.dpypi.m_dAxisThickness, tickExtent) + state.dpypi.m_dLabelTickGap + state.dpypi.qqgtw);
                    if (state.dpypi.m_bLabelsVisible)
                    {
                        unitsOffset += (int)state.dpypi.qqgrc;
                    }
                    if (state.dpypi.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                    {
                        titlePosition += unitsOffset;
                    }
                    else if (state.dpypi.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                    {
                        titlePosition -= unitsOffset;
                    }
                    state.dpypi.m_units.m_iDistanceFromAxis = 0;
                }
                if (state.dpypi.m_units.qqfth == RectangleRD.Empty)
                {
                    state.dpypi.m_units.qqfth = dsvcm(state.dpypi.m_units.m_strTitleText, state.dpypi.m_units.qqfeg);
                }
                BatchTextDrawItem unitsItem = this.khrwj(state.dpypi, state.dpypi.m_units, titlePosition, ref titleLayoutItems, true);
                titleItems.Add(unitsItem);
                state.dpypi.m_units.m_iDistanceFromAxis = savedUnitsDistance;
                if (m_viewXY.qqfiv.qftdl == state.dpypi.m_units && state.dpypi.m_units.m_mouseHighlight != 0)
                {
                    unitsItem.m_color = this.khrvq(state.dpypi.m_units);
                }
                PointFloat unitsCenter = this.khroz(unitsItem, dsvcm);
                RectangleRD unitsRect = new RectangleRD(unitsCenter.X - state.dpypi.m_units.qqfth.Width / 2f, unitsCenter.Y - state.dpypi.m_units.qqfth.Height / 2f, state.dpypi.m_units.qqfth.Width, state.dpypi.m_units.qqfth.Height);
                state.dpypi.m_units.qqftn = new RectangleRD((float)(int)unitsRect.Left, (float)(int)unitsRect.Top, (float)(int)unitsRect.Width, (float)(int)unitsRect.Height);
                this.khrvm(unitsRect, new PointFloat(0.5f, 0.5f), state.dpypi.m_units.m_fill, false, RectangleRD.Empty, state.dpypi.m_units.m_dAngle, state.dpypi.m_units.m_border.m_style, (Single)state.dpypi.m_units.m_border.m_dWidth, state.dpypi.m_units.m_border.qqfdz, state.dpypi.m_units.m_border.qqfea, false);
            }
        }
    }
}
