/*
 * Lays out and draws axis decorations for the XY view: tick endpoints, point arrays clipped to a
 * coordinate band, the stride for thinning axis labels, a mini scale bar for a Y axis, the X-axis
 * major grid and the triggering grids. Drawing goes straight to the renderer m_rd, while
 * mini-scale labels are appended to a caller-owned list of BatchTextDrawItem, shadows first.
 * Positions come from the view margins in m_viewXY and from dsuza. The triggering grid line data
 * is built only while its cached field on axisX.m_triggering is null, and later calls reuse it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Writes one horizontal tick as two points, pointIndex and pointIndex + 1, so points must
        /// have room for both and tickLengths must have an entry at tickIndex. Y is the axis
        /// position from egjfg, rounded to a whole pixel. With custom ticks, Near puts the tick
        /// against right, Center puts it about the midpoint and any other alignment starts it at
        /// left. Example: left 10, right 30, length 8, Center gives iHalf 20 and X from 16 to 24.
        /// </summary>
        static void SetHorizontalTickPoints(int left, int right, double[] tickLengths, AxisY axisY, float coordStart, float coordEnd, Arction.RenderingDefinitions.PointFloat[] points, int pointIndex, double value, int tickIndex)
        {
            // Y has to be like this. Must not be rounded with floating point.
            points[pointIndex].Y = MathRoutines.RoundToInt(axisY.egjfg(value, coordStart, coordEnd));

            // Without custom ticks, the tick spans the full left-to-right width and tickLengths is
            // not read.
            if (axisY.m_bCustomTicksEnabled)
            {
                if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    points[pointIndex].X = right - (float)tickLengths[tickIndex];
                    points[pointIndex + 1].X = right;
                }
                else if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    float iHalf = (right + left) / 2f;

                    points[pointIndex].X = iHalf - (float)tickLengths[tickIndex] / 2;
                    points[pointIndex + 1].X = iHalf + (float)tickLengths[tickIndex] / 2;
                }
                else
                {
                    points[pointIndex].X = left;
                    points[pointIndex + 1].X = left + (float)tickLengths[tickIndex];
                }
            }
            else
            {
                points[pointIndex].X = left;
                points[pointIndex + 1].X = right;
            }

            // Copied last so that both ends share the same rounded Y, which keeps the tick exactly
            // horizontal.
            points[pointIndex + 1].Y = points[pointIndex].Y;
        }

        /// <summary>
        /// Returns a new array holding the points whose Y lies in the inclusive band, in their
        /// original order; the input array is not changed. Bounds may come in either order.
        /// Example: Y values 5, 15 and 25 with minY 20 and maxY 10 are swapped to 10..20 and only
        /// the 15 point is kept. An empty input, or no point in the band, yields a zero-length
        /// array.
        /// </summary>
        Arction.RenderingDefinitions.PointFloat[] FilterPointsByY(Arction.RenderingDefinitions.PointFloat[] points, float minY, float maxY)
        {
            // Filter points of line to draw to only ones that are inside area.

            if (minY > maxY)
            {
                float qco = maxY;
                maxY = minY;
                minY = qco;
            }

            // Sized for the worst case, where every point passes, so that the loop needs no bounds
            // checks or growth.
            Arction.RenderingDefinitions.PointFloat[] lineFilteredVert = new Arction.RenderingDefinitions.PointFloat[points.Length]; // Size fits all points
            int iPointsCount = points.Length;
            int filteredPointsCount = 0;

            for (int i = 0; i < iPointsCount; i++)
            {
                if (minY <= points[i].Y && points[i].Y <= maxY) // Is point inside visible area?
                {
                    lineFilteredVert[filteredPointsCount++] = points[i];
                }
            }
            // Array.Resize allocates an array of exactly filteredPointsCount and copies the kept
            // points into it.
            Array.Resize(ref lineFilteredVert, filteredPointsCount); // Decrease the length of array to contain only filtered points

            return lineFilteredVert;
        }

        /// <summary>
        /// Same filtering as FilterPointsByY, but it tests X against an inclusive band whose bounds
        /// are swapped when given in reverse. Example: X values 0, 50 and 120 with the band 100..40
        /// keep only the 50 point.
        /// </summary>
        Arction.RenderingDefinitions.PointFloat[] FilterPointsByX(Arction.RenderingDefinitions.PointFloat[] points, float minX, float maxX)
        {
            // Filter points of line to draw to only ones that are inside area.

            if (minX > maxX)
            {
                float qco = maxX;
                maxX = minX;
                minX = qco;
            }

            Arction.RenderingDefinitions.PointFloat[] lineFilteredVert = new Arction.RenderingDefinitions.PointFloat[points.Length]; // Size fits all points
            int iPointsCount = points.Length;
            int filteredPointsCount = 0;

            for (int i = 0; i < iPointsCount; i++)
            {
                if (minX <= points[i].X && points[i].X <= maxX) // Is point inside visible area?
                {
                    lineFilteredVert[filteredPointsCount++] = points[i];
                }
            }
            Array.Resize(ref lineFilteredVert, filteredPointsCount); // Decrease the length of array to contain only filtered points

            return lineFilteredVert;
        }

        /// <summary>
        /// Returns the stride k, meaning every k-th tick label is drawn, so that labels fit along
        /// axisLength. Each label's size is its measured text size projected by eexgn.ympcy onto
        /// the vertical vector at the label angle. The maximum, the minimum and the first tickCount
        /// tick values are each formatted. maxLabelSize and maxLabelLength are returned by ref to
        /// the caller.
        /// </summary>
        int CalculateLabelDrawInterval(AxisBase axis, double minimum, double maximum, string customFormat, string valueFormat, double[] tickValues, int tickCount, Arction.RenderingDefinitions.SharedFont font, MeasureString24c measureString, float axisLength, ref int maxLabelLength, ref int maxLabelSize)
        {
            int drawEvery = 1;
            double axisTickValue;
            // The label of the maximum is formatted first. When it is non-empty it overwrites both
            // ref outputs, so values the caller passed in are replaced, not compared.
            string str = axis.FormatAxisValue(maximum, valueFormat, customFormat, true);
            bool isVertical = true; 
            SharpDX.Vector2 vAxis = new SharpDX.Vector2(0, 1); // Vertical

            if (!string.IsNullOrEmpty(str))
            {
                maxLabelLength = str.Length;
                maxLabelSize = (int)Math.Ceiling(eexgn.ympcy(dsvcm(str, font), axis.m_dLabelsAngle, vAxis));
            }

            str = axis.FormatAxisValue(minimum, valueFormat, customFormat, true);
            if (!string.IsNullOrEmpty(str))
            {
                // From the minimum label onward, the outputs only grow. Empty formatted strings
                // are skipped and leave the outputs unchanged.
                int i = Math.Max(maxLabelSize, (int)Math.Ceiling(eexgn.ympcy(dsvcm(str, font), axis.m_dLabelsAngle, vAxis)));
                if (maxLabelSize < i)
                {
                    maxLabelSize = i;
                }

                int l = str.Length;
                if (maxLabelLength < l)
                {
                    maxLabelLength = l;
                }
            }

            // Only tickValues[0..tickCount-1] are read. Tick labels are measured with the
            // measureString delegate passed in, while the maximum and minimum were measured with
            // dsvcm.
            for (int j = 0; j < tickCount; j++)
            {
                axisTickValue = tickValues[j];
                str = axis.FormatAxisValue(axisTickValue, valueFormat, customFormat, true);
                if (!string.IsNullOrEmpty(str))
                {
                    if (maxLabelLength < str.Length)
                    {
                        maxLabelLength = str.Length;
                    }
                    int stringWidth = (int)Math.Ceiling(eexgn.ympcy(measureString(str, font), axis.m_dLabelsAngle, vAxis));
                    if (maxLabelSize < stringWidth)
                    {
                        maxLabelSize = stringWidth;
                    }
                }
            }

            if (isVertical)
            {
                // Counts how many labels of the largest size fit along the axis, with two pixels
                // of slack. Example: axisLength 98 and maxLabelSize 20 give 100 / 20 = 5.
                int iMaxLabelsToDraw = ((int)axisLength + 2) / maxLabelSize;
                
                // At least one label is always allowed, even when the axis is shorter than a
                // single label.
                if (iMaxLabelsToDraw < 1)
                {
                    iMaxLabelsToDraw = 1;
                }

                if (iMaxLabelsToDraw < tickCount)
                {
                    // The +1 keeps the drawn count within the limit after integer division.
                    // Example: 12 ticks with room for 5 gives 12 / 5 + 1 = 3, so ticks 0, 3, 6 and
                    // 9 are labelled, four labels in all. When every tick fits, the stride stays
                    // 1.
                    drawEvery = tickCount / iMaxLabelsToDraw + 1;
                }
            }

            return drawEvery;
        }

        /// <summary>
        /// Draws a small scale bar for axisY, with an X part and a Y part, each showing a rounded
        /// data length and its unit title. The bar uses the first X axis and does nothing if the
        /// view has no X axes. The value spans for the preferred pixel size are rounded by
        /// CalculateUserFriendlyScaleRange, and the pixel size is scaled by the same ratio.
        /// Rectangles are drawn at once, while label text is appended to textItems. Results are
        /// stored on axisY.m_miniScale.
        /// </summary>
        void DrawMiniScale(AxisY axisY, float graphTop, float graphBottom, int offsetX, int offsetY, ref List<BatchTextDrawItem> textItems)
        {
            if (this.m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count == 0)
            {
                return;
            }

            AxisX axisX = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;

            // qqfju and qqfjv receive what lfmyo returns for the preferred width on the X axis and
            // the preferred height on the Y axis.
            axisY.m_miniScale.qqfju = this.m_viewXY.lfmyo(axisX, (int)axisY.m_miniScale.m_preferredSize.m_dWidth, 0, -1, -1);
            axisY.m_miniScale.qqfjv = this.m_viewXY.lfmyo(axisY, 0, (int)axisY.m_miniScale.m_preferredSize.m_dHeight, -1, -1);
            // A negative Y span is made positive so that the scaled height and the label value
            // come out positive.
            if (axisY.m_miniScale.qqfjv < 0)
            {
                axisY.m_miniScale.qqfjv = -axisY.m_miniScale.qqfjv;
            }

            // The spans are rounded to the nearest whole-number-friendly values. The out
            // parameters qqfjy and qqfjz receive the format strings later used in ToString for the
            // labels.
            axisY.m_miniScale.qqfjw = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.qqfju, out axisY.m_miniScale.qqfjy, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.WholeNumbers);
            axisY.m_miniScale.qqfjx = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.qqfjv, out axisY.m_miniScale.qqfjz, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.WholeNumbers);

            // The preferred pixel size is scaled by rounded / raw. Example: preferred width 100,
            // raw span 37, rounded 40 gives round(40 / 37 * 100) = 108 pixels.
            int scaleWidth = (int)Math.Round(axisY.m_miniScale.qqfjw / axisY.m_miniScale.qqfju * axisY.m_miniScale.m_preferredSize.m_dWidth);
            int scaleHeight = (int)Math.Round(axisY.m_miniScale.qqfjx / axisY.m_miniScale.qqfjv * axisY.m_miniScale.m_preferredSize.m_dHeight);

            if (scaleWidth < 0)
            {
                scaleWidth = -scaleWidth;
            }
            if (scaleHeight < 0)
            {
                scaleHeight = -scaleHeight;
            }

            int scaleLeft = 0;
            float scaleTop = 0;
            // iTick is the 1-pixel depth of the tip marks. scaleThickness is the bar thickness
            // widened by iFuzzyPixel on each side, and it sets the length of the crosswise tips.
            const int iTick = 1;
            int iFuzzyPixel = 2;

            // Calculate here also scale main + second thickness.
            int scaleThickness = axisY.m_miniScale.m_iThickness + 2 * iFuzzyPixel;
            
            // Horizontal placement is measured between the left margin and dsuza minus the right
            // margin, and then shifted by the configured offset. Right and Center subtract the
            // whole or half scale width so that the bar ends or centers at that point.
            if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                scaleLeft = m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.m_iX;
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                scaleLeft = (m_viewXY.m_iMarginLeft + dsuza - m_viewXY.m_iMarginRight) / 2 + axisY.m_miniScale.m_offset.m_iX - scaleWidth / 2;
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                scaleLeft = this.dsuza - m_viewXY.m_iMarginRight + axisY.m_miniScale.m_offset.m_iX - scaleWidth;

            // Vertical placement uses the graph band from graphTop to graphBottom in the same way
            // as the horizontal placement.
            if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
                scaleTop = graphTop + axisY.m_miniScale.m_offset.m_iY;
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
                scaleTop = (graphTop + graphBottom) / 2 + axisY.m_miniScale.m_offset.m_iY - scaleHeight / 2;
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
                scaleTop = graphBottom + axisY.m_miniScale.m_offset.m_iY - scaleHeight;

            // The caller's offsets are applied after alignment, so they move the whole scale,
            // including the position stored below.
            scaleLeft += offsetX;
            scaleTop += offsetY;

            // The final top-left pixel position is passed to mhwpu and egjfe, and their outputs
            // are kept in qqfka and qqfkb.
            axisX.mhwpu(scaleLeft, out axisY.m_miniScale.qqfka, false);
            axisY.egjfe(scaleTop, out axisY.m_miniScale.qqfkb);

            if (axisY.m_miniScale.m_bShowY)
            {
                // On a logarithmic axis the Y part is not drawn; only an information message is
                // reported.
                if (axisY.m_scaleType == ScaleType.Logarithmic)
                {
                    khrnr(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, "Mini scale auto fitting failed, invalid logarithmic axis operation", "", false, null);
                }
                else
                {
                    // The vertical bar starts one tick below scaleTop, so it is one tick shorter;
                    // the Center direction removes one more pixel, as the existing note says.
                    int vPos = scaleHeight - iTick;

                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
                    {
                        vPos -= iTick; // Center scale is drawn iTick pixels upwards than it should be (flooring).
                    }

                    m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(scaleLeft, scaleTop + iTick, axisY.m_miniScale.m_iThickness, vPos), axisY.m_miniScale.qqfef);

                    // Y scale tip end
                    m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(scaleLeft - scaleThickness / 2 + axisY.m_miniScale.m_iThickness / 2, scaleTop, scaleThickness, iTick), axisY.m_miniScale.qqfef);

                    // The bottom tip is only iFuzzyPixel wide when the X part is also shown and
                    // not centered, since the X bar then continues from that corner.
                    int extension = iFuzzyPixel;

                    // Smaller currently if both x + y visible and the drawing direction is not centered.
                    if (!(axisY.m_miniScale.m_bShowX && (axisY.m_miniScale.Direction != VerticalDirection.Center)))
                        extension = scaleThickness;

                    m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(scaleLeft - scaleThickness / 2 + axisY.m_miniScale.m_iThickness / 2, scaleTop + scaleHeight - iTick, extension, iTick), axisY.m_miniScale.qqfef);

                    // Scale text
                    if (axisY.m_miniScale.m_labelY.m_bVisible)
                    {
                        // Example label: rounded value 40 with unit title "ms" gives "40 ms",
                        // formatted with qqfjz.
                        string strText = axisY.m_miniScale.qqfjx.ToString(axisY.m_miniScale.qqfjz) + " " + axisY.m_units.m_strTitleText;
                        Alignment valign = Alignment.Center;
                        Alignment halign = Alignment.Near;
                        int x = scaleLeft - axisY.m_miniScale.m_labelY.m_iDistance;
                        float y = 0;

                        // The label sits m_iDistance pixels left of the bar and is right-aligned
                        // there through Near. The vertical mapping is reversed: Near anchors the
                        // text at the top with Far alignment, and Far anchors it at the bottom
                        // with Near alignment.
                        if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
                        {
                            valign = Alignment.Far;
                            y = scaleTop;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
                        {
                            valign = Alignment.Center;
                            y = scaleTop + scaleHeight / 2;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
                        {
                            valign = Alignment.Near;
                            y = scaleTop + scaleHeight;
                        }

                        Arction.RenderingDefinitions.SharedFont textFont = axisY.m_miniScale.m_labelY.qqfeg;

                        BatchTextDrawItem bti = new BatchTextDrawItem(axisY.m_miniScale.m_labelY, null, strText, new Arction.RenderingDefinitions.PointFloat(x, y), textFont, axisY.m_miniScale.m_labelY.qqfef, halign, valign, axisY.m_miniScale.m_labelY.m_dAngle, ref axisY.m_miniScale.m_labelY.qqfth);

                        // Text shadow before so is drawn behind the text itself.
                        textItems.AddRange(axisY.m_miniScale.m_labelY.m_shadow.aqajm(bti));
                        // Actual textline.
                        textItems.Add(bti);

                        // qqfth is replaced with the freshly measured text size after the item is
                        // built, and that size sets the bounds below.
                        axisY.m_miniScale.m_labelY.qqfth = dsvcm(strText, textFont);

                        Arction.RenderingDefinitions.PointFloat positionCenter = khroz(bti, dsvcm);

                        // The bounds are a rectangle of the text size centered on the point that
                        // khroz returns for the item.
                        Arction.RenderingDefinitions.RectangleRD bounds = new Arction.RenderingDefinitions.RectangleRD(positionCenter.X - axisY.m_miniScale.m_labelY.qqfth.Width / 2, positionCenter.Y - axisY.m_miniScale.m_labelY.qqfth.Height / 2, axisY.m_miniScale.m_labelY.qqfth.Width, axisY.m_miniScale.m_labelY.qqfth.Height);

                        // The bounds are passed to khrvm with the label's fill, angle and border
                        // settings, at a center of 0.5, 0.5.
                        khrvm(bounds, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelY.m_fill, false, Arction.RenderingDefinitions.RectangleRD.Empty, axisY.m_miniScale.m_labelY.m_dAngle, axisY.m_miniScale.m_labelY.m_border.m_style, (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth, axisY.m_miniScale.m_labelY.m_border.qqfdz, axisY.m_miniScale.m_labelY.m_border.qqfea, false);
                    }
                }
            }

            if (axisY.m_miniScale.m_bShowX)
            {
                // The X part checks the X axis scale type and, like the Y part, only reports a
                // message on a logarithmic axis.
                if (axisX.m_scaleType == ScaleType.Logarithmic)
                {
                    khrnr(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, "Mini scale auto fitting failed, invalid logarithmic axis operation", "", false, null);
                }
                else
                {
                    float xPos = scaleTop;
                    bool bDrawStartEnd = true;

                    // When centered with a Y bar present, the X bar crosses the middle of the Y
                    // bar, and its start tip is skipped because the Y bar already covers it.
                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center && axisY.m_miniScale.m_bShowY)
                    {
                        xPos = scaleTop + scaleHeight / 2 - axisY.m_miniScale.m_iThickness / 2;
                        bDrawStartEnd = false; // Y scale draws that part already.
                    }
                    else if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Right)
                    {
                        // The Right direction puts the X bar at the bottom edge of the scale box;
                        // other cases keep it at scaleTop.
                        xPos = scaleTop + scaleHeight - axisY.m_miniScale.m_iThickness;
                    }
                    // With a Y bar, the X bar starts after the Y bar's thickness and stops one
                    // tick before the end tip.
                    int hPos = scaleWidth - axisY.m_miniScale.m_iThickness - iTick;
                    int hStart = scaleLeft + axisY.m_miniScale.m_iThickness;

                    float yEnd = scaleTop + scaleHeight;
                    int extension = iFuzzyPixel;

                    // Without a Y bar, the X bar runs between two tips, each one tick wide. The
                    // start tip is then full scaleThickness long and centered on the bar, like the
                    // end tip.
                    if (!axisY.m_miniScale.m_bShowY)
                    {
                        hStart = scaleLeft + iTick;
                        hPos = scaleWidth - 2 * iTick;
                        yEnd = xPos - scaleThickness / 2 + axisY.m_miniScale.m_iThickness / 2;
                        extension = scaleThickness;
                    }

                    m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD((float)hStart, xPos, hPos, axisY.m_miniScale.m_iThickness), axisY.m_miniScale.qqfef); // X scale line

                    if (bDrawStartEnd)
                    {
                        m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(scaleLeft, yEnd, iTick, extension), axisY.m_miniScale.qqfef); // X scale tip start
                    }
                    m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(scaleLeft + scaleWidth - iTick, xPos - scaleThickness / 2 + axisY.m_miniScale.m_iThickness / 2, iTick, scaleThickness), axisY.m_miniScale.qqfef); // X scale tip end

                    // Draw scale text
                    if (axisY.m_miniScale.m_labelX.m_bVisible)
                    {
                        string label = axisY.m_miniScale.qqfjw.ToString(axisY.m_miniScale.qqfjy) + " " + axisX.m_units.m_strTitleText;
                        // The label's own alignment is used directly as its vertical text
                        // alignment. The text is horizontally centered on the bar.
                        Alignment valign = axisY.m_miniScale.m_labelX.m_enumAlign;
                        Alignment halign = Alignment.Center;
                        int x = scaleLeft + scaleWidth / 2;
                        float y = 0;

                        // Near places the label m_iDistance above the bar, Center places it on the
                        // bar's midline, and Far places it m_iDistance below the bar.
                        if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
                        {
                            y = xPos - axisY.m_miniScale.m_labelX.m_iDistance;
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
                        {
                            y = xPos + axisY.m_miniScale.m_iThickness / 2;
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
                        {
                            y = xPos + axisY.m_miniScale.m_iThickness + axisY.m_miniScale.m_labelX.m_iDistance;
                        }

                        Arction.RenderingDefinitions.SharedFont textFont = axisY.m_miniScale.m_labelX.qqfeg;

                        BatchTextDrawItem bti = new BatchTextDrawItem(axisY.m_miniScale.m_labelX, null, label, new Arction.RenderingDefinitions.PointFloat(x, y), textFont, axisY.m_miniScale.m_labelX.qqfef, halign, valign, axisY.m_miniScale.m_labelX.m_dAngle, ref axisY.m_miniScale.m_labelX.qqfth);

                        // Text shadow before so is drawn behind the text itself.
                        textItems.AddRange(axisY.m_miniScale.m_labelX.m_shadow.aqajm(bti));
                        // Actual textline
                        textItems.Add(bti);

                        axisY.m_miniScale.m_labelX.qqfth = dsvcm(label, textFont);

                        Arction.RenderingDefinitions.PointFloat positionCenter = khroz(bti, dsvcm);

                        Arction.RenderingDefinitions.RectangleRD bounds = new Arction.RenderingDefinitions.RectangleRD(positionCenter.X - axisY.m_miniScale.m_labelX.qqfth.Width / 2, positionCenter.Y - axisY.m_miniScale.m_labelX.qqfth.Height / 2, axisY.m_miniScale.m_labelX.qqfth.Width, axisY.m_miniScale.m_labelX.qqfth.Height);

                        khrvm(bounds, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelX.m_fill, false, Arction.RenderingDefinitions.RectangleRD.Empty, axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style, (float)axisY.m_miniScale.m_labelX.m_border.m_dWidth, axisY.m_miniScale.m_labelX.m_border.qqfdz, axisY.m_miniScale.m_labelX.m_border.qqfea, false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once when the X axis has no major grid or it is hidden. Otherwise khrwg is
        /// called with the view's top margin and qqflk height, annotations off and minor ticks on,
        /// and the three batch lists passed as null by ref.
        /// </summary>
        void DrawXAxisGrid(AxisX axisX, int left, int right, double minimum, double maximum, int drawIndex, eexgc label)
        {
            if (axisX.m_majorGrid == null || !axisX.m_majorGrid.m_bVisible)
            {
                return;
            }

            bool drawAnnotation = false;
            bool m_bDrawMinorTicks = true;

            List<BatchTextDrawItem> listMajorTickBatch = null;
            List<BatchTextDrawItem> listLabelBatch = null;
            List<BatchTextDrawItem> listMinorTickBatch = null;

            // The net effect of the two calls is that antialiasing is left off for the grid
            // drawing.
            m_rd.EnableAntiAlias(true);
            m_rd.EnableAntiAlias(false);

            khrwg(axisX, left, right, m_viewXY.m_iMarginTop, m_viewXY.qqflk.Height, drawIndex, minimum, maximum, false, false, drawAnnotation, m_bDrawMinorTicks, false, ref listMajorTickBatch, ref listLabelBatch, ref listMinorTickBatch, label);

            // When a label is given and its acfok is zero or more, the axis's cached qqgte and
            // qqgtg draw data are disposed and set to null.
            if (label != null && label.acfok >= 0)
            {
                if (axisX.qqgte != null)
                {
                    Arction.RenderingEngine.DrawData.DisposeAndNull(ref axisX.qqgte);
                }

                if (axisX.qqgtg != null)
                {
                    Arction.RenderingEngine.DrawData.DisposeAndNull(ref axisX.qqgtg);
                }
            }
        }

        /// <summary>
        /// Draws the minor triggering grid. Its line data is built once into m_triggering.qqfgt and
        /// reused while that field is non-null. The line count is major divisions times minor
        /// divisions plus one, spread evenly from the left margin to dsuza minus the right margin.
        /// Example: 10 × 5 + 1 = 51 lines over 500 pixels gives a 10-pixel spacing. When fewer than
        /// 2 lines result, it returns without caching anything, so the build is tried again on the
        /// next call.
        /// </summary>
        void DrawTriggeringMinorGrid(AxisX axisX)
        {
            bool bMouseOn3DLine;

            if (axisX.m_triggering.qqfgt == null)
            {
                // The two division counts are multiplied as unsigned values and then cast to int.
                int minorGridsCount = (int)(axisX.m_triggering.m_staticXGridMajorOptions.m_uiDivCount * axisX.m_triggering.m_staticXGridMinorOptions.m_uiDivCount) + 1;

                if (minorGridsCount < 2)
                {
                    return;
                }

                int pointsCount = minorGridsCount * 2;
                Arction.RenderingDefinitions.PointFloat[] points = new Arction.RenderingDefinitions.PointFloat[pointsCount];

                float iDivX_start = m_viewXY.m_iMarginLeft;
                float ax;
                float iDivX = (float)(this.dsuza - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (minorGridsCount - 1);

                // i steps over point pairs, so i * iDivX / 2 equals line index times spacing. Only
                // X is set here; the points are passed through khryw with the minor grid options
                // before the line data is made.
                for (int i = 0; i < pointsCount; i += 2)
                {
                    ax = iDivX_start + i * iDivX / 2;
                    points[i].X = ax;
                    points[i + 1].X = ax;
                }

                m_rd.MakeLineDrawData(ref axisX.m_triggering.qqfgt, khryw(points, true, axisX.m_triggering.m_staticXGridMinorOptions), true, 1, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1, Arction.RenderingDefinitions.LineAntialias.Off, axisX.m_triggering.m_staticXGridMinorOptions.qqfef.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Off, true, false);
            }

            bMouseOn3DLine = false;
            // When qqgto.olkpl holds labels, each label's rotated rectangle acfol is drawn into
            // the stencil before the grid. Each rectangle's draw data is disposed right after use,
            // and the stencil is disabled after drawing only in this case.
            if (axisX.qqgto.olkpl != null && axisX.qqgto.olkpl.Count > 0)
            {
                bMouseOn3DLine = true;

                foreach (eexgc lbl in axisX.qqgto.olkpl)
                {
                    Arction.RenderingEngine.DrawData rectDrawData = m_rd.MakeRectangleRotatedDrawData(lbl.acfol, 0, ColorRD.White);
                    m_rd.DrawDataAsStencil(rectDrawData);
                    Arction.RenderingEngine.DrawData.DisposeAndNull(ref rectDrawData);
                }
            }

            m_rd.DrawWithDrawData(axisX.m_triggering.qqfgt);

            if (bMouseOn3DLine)
            {
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// Same as the minor grid, but with major divisions plus one lines, cached in qqfgu.
        /// Example: 4 divisions over 400 pixels give 5 lines, 100 pixels apart. It returns uncached
        /// when fewer than 2 lines result, and it uses no stencil.
        /// </summary>
        void DrawTriggeringMajorGrid(AxisX axisX)
        {
            if (axisX.m_triggering.qqfgu == null)
            {
                int gridLinesCount = (int)axisX.m_triggering.m_staticXGridMajorOptions.m_uiDivCount + 1;

                if (gridLinesCount < 2)
                {
                    return;
                }

                int pointsCount = gridLinesCount * 2;
                Arction.RenderingDefinitions.PointFloat[] points = new Arction.RenderingDefinitions.PointFloat[pointsCount];

                float iDivX_start = m_viewXY.m_iMarginLeft;
                float ax;
                float iDivX = (float)(this.dsuza - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (gridLinesCount - 1);

                for (int i = 0; i < pointsCount; i += 2)
                {
                    ax = iDivX_start + i * iDivX / 2;
                    points[i].X = ax;
                    points[i + 1].X = ax;
                }

                m_rd.MakeLineDrawData(ref axisX.m_triggering.qqfgu, khryw(points, true, axisX.m_triggering.m_staticXGridMajorOptions), true, 1, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1, Arction.RenderingDefinitions.LineAntialias.Off, axisX.m_triggering.m_staticXGridMajorOptions.qqfef.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.Off, true, false);
            }

            m_rd.DrawWithDrawData(axisX.m_triggering.qqfgu);
        }
    }
}
