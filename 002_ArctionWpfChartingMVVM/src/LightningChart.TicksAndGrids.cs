/*
 * Axis rendering helpers for the chart. They compute Y-axis tick segments, filter point arrays to
 * a coordinate range, and pick a label step so that measured labels fit the available length. They
 * also draw a Y axis's mini scale, the custom X-axis ticks and the static X-axis grids. All
 * drawing goes through the shared renderer `m_rd` and reads margins from `m_viewXY`. Mini-scale
 * labels are not drawn directly: they are appended to the caller's text list, each label's shadow
 * items first. The static grids build their line draw data once and keep it on the axis's
 * triggering options for reuse on later calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using SharpDX;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control for WPF.
	/// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods

        /// <summary>
        /// Writes one horizontal tick segment into `points[pointIndex]` and `points[pointIndex +
        /// 1]`, so the array must hold at least `pointIndex + 2` entries. `tickLengths[tickIndex]`
        /// is read only when custom ticks are enabled.
        /// </summary>
        private static void SetAxisYTickLine(int xLeft, int xRight, double[] tickLengths, AxisY axisY, float yTop, float yBottom, PointFloat[] points, int pointIndex, double value, int tickIndex)
        {
            // The Y coordinate is the result of `axisY.kwhvo` for the value between `yTop` and
            // `yBottom`, rounded to an integer; the second point copies it at the end.
            points[pointIndex].Y = MathRoutines.RoundToInt(axisY.kwhvo(value, yTop, yBottom));
            // With custom ticks, the major tick style's alignment decides where a tick of the
            // given length sits between `xLeft` and `xRight`. Without them, the tick spans the
            // whole width.
            if (axisY.m_bCustomTicksEnabled)
            {
                if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    points[pointIndex].X = xRight - (float)tickLengths[tickIndex];
                    points[pointIndex + 1].X = xRight;
                }
                else if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    // Center alignment puts the tick's midpoint halfway between the edges: `xLeft`
                    // 10, `xRight` 30 and length 8 give offset 20 and a tick from 16 to 24.
                    float offset = (xRight + xLeft) / 2f;
                    points[pointIndex].X = offset - (float)tickLengths[tickIndex] / 2;
                    points[pointIndex + 1].X = offset + (float)tickLengths[tickIndex] / 2;
                }
                else   // else on Far side
                {
                    // Far, or any other alignment value, anchors the tick at `xLeft` and extends
                    // it rightwards by its length.
                    points[pointIndex].X = xLeft;
                    points[pointIndex + 1].X = xLeft + (float)tickLengths[tickIndex];
                }
            }
            else
            {
                // Non-custom ticks ignore the tick lengths and run edge to edge.
                points[pointIndex].X = xLeft;
                points[pointIndex + 1].X = xRight;
            }
            // Both endpoints share one Y, so the segment is always horizontal.
            points[pointIndex + 1].Y = points[pointIndex].Y;
        }


        /// <summary>
        /// Returns a new array holding, in their original order, the points whose Y lies in the
        /// closed range between `min` and `max`. An empty input gives an empty array, and the input
        /// array is not modified.
        /// </summary>
        private PointFloat[] FilterPointsByY(PointFloat[] points, float min, float max)
        {
            // Bounds may arrive in either order; for example, `min` 100 and `max` 20 are swapped
            // to a 20..100 range before testing.
            if (min > max)
            {
                // Switch.
                float temp = max;
                max = min;
                min = temp;
            }
            // The result is sized for the worst case, where every point passes, and is then shrunk
            // to the real count.
            PointFloat[] arrResult = new PointFloat[points.Length];
            int iCount = points.Length;
            int iResCount = 0;
            for (int p = 0; p < iCount; p++)
            {
                // Both bounds are inclusive, so a point lying exactly on a bound is kept.
                if (min <= points[p].Y && points[p].Y <= max)
                    arrResult[iResCount++] = points[p];
            }
            // Trim the space.
            Array.Resize<PointFloat>(ref arrResult, iResCount);
            return arrResult;
        }


        /// <summary>
        /// Same filtering as the Y version, but it tests each point's X against the closed range,
        /// swapping reversed bounds first.
        /// </summary>
        private PointFloat[] FilterPointsByX(PointFloat[] points, float min, float max)
        {
            if (min > max)
            {
                // Switch.
                float temp = max;
                max = min;
                min = temp;
            }
            PointFloat[] arrResult = new PointFloat[points.Length];
            int iCount = points.Length;
            int iResCount = 0;
            for (int p = 0; p < iCount; p++)
            {
                if (min <= points[p].X && points[p].X <= max)
                    arrResult[iResCount++] = points[p];
            }
            // Trim the space.
            Array.Resize<PointFloat>(ref arrResult, iResCount);
            return arrResult;
        }


        /// <summary>
        /// Measures the labels for the maximum, the minimum and every tick value to find the
        /// longest label text and the largest rotated label extent. Both are returned through the
        /// `ref` arguments. It then returns the step between shown labels: 1 keeps every label, and
        /// a step of n shows every n-th one.
        /// </summary>
        private int CalculateLabelStep(AxisBase axis, double minimum, double maximum, string customFormat, string labelFormat, double[] tickValues, int tickCount, SharedFont font, yvqdy measureText, float availableLength, ref int maxLabelLength, ref int maxLabelSize)
        {
            int offset = 1;
            double user;
            // The maximum's label sets both `ref` outputs outright. If it formats to an empty
            // string, the caller's incoming values stay in place as the starting point.
            string formatted = axis.FormatAxisValue(maximum, labelFormat, customFormat, true);
            bool repLabels = true;

            // The measured size and the labels' angle are combined by `ryedc.rhdlm` along this (0,
            // 1) direction to give one extent per label.
            Vector2 direction = new Vector2(0f, 1f);
            if (!string.IsNullOrEmpty(formatted))
            {
                maxLabelLength = formatted.Length;
                maxLabelSize = (int)Math.Ceiling(ryedc.rhdlm(rdxnq(formatted, font), axis.m_dLabelsAngle, direction));
            }

            // Get first
            formatted = axis.FormatAxisValue(minimum, labelFormat, customFormat, true);
            if (!string.IsNullOrEmpty(formatted))
            {
                // The minimum's label can only raise the running maximum size and length, never
                // lower them.
                int dims = Math.Max(maxLabelSize, (int)Math.Ceiling(ryedc.rhdlm(rdxnq(formatted, font), axis.m_dLabelsAngle, direction)));
                if (maxLabelSize < dims) maxLabelSize = dims;

                int len = formatted.Length;
                if (maxLabelLength < len) maxLabelLength = len;
            }

            // Tick labels are measured with the `measureText` delegate, while the maximum and
            // minimum labels above use `rdxnq`. Empty labels are skipped.
            for (int g = 0; g < tickCount; g++)
            {
                user = tickValues[g];
                formatted = axis.FormatAxisValue(user, labelFormat, customFormat, true);
                if (!string.IsNullOrEmpty(formatted))
                {
                    // Find maxWidth by checking all labels 
                    if (maxLabelLength < formatted.Length) maxLabelLength = formatted.Length;

                    // Find maxHeight by checking all labels 
                    int dims = (int)Math.Ceiling(ryedc.rhdlm(measureText(formatted, font), axis.m_dLabelsAngle, direction));
                    if (maxLabelSize < dims) maxLabelSize = dims;
                }
            }

            // Should we remove some labels?
            if (repLabels)
            {
                // This is how many labels of the largest size fit in the length. For example,
                // length 198 and size 20 give (198 + 2) / 20 = 10 labels, and 25 ticks then give a
                // step of 25 / 10 + 1 = 3, so every third label is shown.
                int maxLabelsAmount = ((int)availableLength + 2) / maxLabelSize;
                if (maxLabelsAmount < 1) maxLabelsAmount = 1;   // Label are too big to fit, force at least 1 label to be seen.

                // When every tick label fits, the step stays 1.
                if (maxLabelsAmount < tickCount)
                    offset = tickCount / maxLabelsAmount + 1;
            }

            return offset;
        }


        /// <summary>
        /// Draws the mini scale of a Y axis: a vertical bar for the Y unit and a horizontal bar for
        /// the first X axis's unit, each with end caps and an optional label. Positions follow the
        /// scale's alignment and offsets plus the extra `offsetX` and `offsetY`. Label items,
        /// preceded by their shadows, are appended to `textItems`.
        /// </summary>
        private void DrawMiniScale(AxisY axisY, float top, float bottom, int offsetX, int offsetY, ref List<BatchTextDrawItem> textItems)
        {
            // Nothing is drawn without at least one X axis, because the X side always uses the
            // first X axis.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count == 0)
                return;
            AxisX axisX = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
            // The raw ranges come from `m_viewXY.bkiyv` for the X axis over the preferred width
            // and for the Y axis over the preferred height. The Y result is made non-negative.
            axisY.m_miniScale.xmiev = m_viewXY.bkiyv(axisX, (int)axisY.m_miniScale.m_preferredSize.m_dWidth, 0, -1, -1);
            axisY.m_miniScale.xmiew = m_viewXY.bkiyv(axisY, 0, (int)axisY.m_miniScale.m_preferredSize.m_dHeight, -1, -1);
            if (axisY.m_miniScale.xmiew < 0)
                axisY.m_miniScale.xmiew = -axisY.m_miniScale.xmiew;



            // Each raw range is turned into a user-friendly range, and the out argument receives
            // the format string used later when the label text is built.
            axisY.m_miniScale.xmiex = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.xmiev, out axisY.m_miniScale.xmiez, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.MajorsAndMinors);
            axisY.m_miniScale.xmiey = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.xmiew, out axisY.m_miniScale.xmifa, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.MajorsAndMinors);
            
            

            // The preferred pixel size is scaled by the ratio of the friendly range to the raw
            // range. For example, a preferred width of 100 px covering 47 units, rounded to 50
            // units, gives a width of round(50 / 47 * 100) = 106 px.
            int iWidth = (int)Math.Round(axisY.m_miniScale.xmiex / axisY.m_miniScale.xmiev * axisY.m_miniScale.m_preferredSize.m_dWidth);
            int iHeight = (int)Math.Round(axisY.m_miniScale.xmiey / axisY.m_miniScale.xmiew * axisY.m_miniScale.m_preferredSize.m_dHeight);

            if (iWidth < 0)
                iWidth = -iWidth;
            if (iHeight < 0)
                iHeight = -iHeight;

            int iX = 0;
            float dY = 0f;
            // Horizontal placement is measured against the left and right margins, with `rdxkc`
            // used for the right edge. Centered and right-aligned scales are shifted back by their
            // own width or half of it.
            if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                iX = m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.m_iX;
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                iX = (m_viewXY.m_iMarginLeft + rdxkc - m_viewXY.m_iMarginRight) / 2 + axisY.m_miniScale.m_offset.m_iX - iWidth / 2;
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                iX = rdxkc - m_viewXY.m_iMarginRight + axisY.m_miniScale.m_offset.m_iX - iWidth;

            // Vertical placement is relative to the `top` and `bottom` arguments, not the margins.
            if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
                dY = top + axisY.m_miniScale.m_offset.m_iY;
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
                dY = (top + bottom) / 2 + axisY.m_miniScale.m_offset.m_iY - iHeight / 2;
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
                dY = bottom + axisY.m_miniScale.m_offset.m_iY - iHeight;
            iX += offsetX;

            dY += offsetY;

            axisX.fpfky(iX, out axisY.m_miniScale.xmifb, false);
            axisY.kwhvm(dY, out axisY.m_miniScale.xmifc);

            // The end caps are 1 px thick. A full cap overhangs the bar by 2 px on each side, so a
            // bar of thickness 4 gets caps 8 px long.
            int iTiny = 1;
            int iTick = 2;
            int iFullTick = axisY.m_miniScale.m_iThickness + 2 * iTick;


            if (axisY.m_miniScale.m_bShowY)
            {
                // A logarithmic Y axis gets no Y bar; an information message is posted instead.
                if (axisY.m_scaleType == ScaleType.Logarithmic)
                {
                    this.cslvn(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, ryehn.relyo(31270), "", false, null);
                }
                else
                {
                    // The bar starts 1 px below the top cap and loses 1 px for it. It loses one
                    // more pixel when the direction is `Center`.
                    int yHeight = iHeight - iTiny;
                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
                        yHeight -= iTiny;

                    // The vertical bar lies at `iX`, one thickness wide.
                    m_rd.DrawRect(new RectangleRD(iX, dY + iTiny, axisY.m_miniScale.m_iThickness, yHeight), axisY.m_miniScale.xmhzk);

                    // Top.
                    m_rd.DrawRect(new RectangleRD(iX - iFullTick / 2 + axisY.m_miniScale.m_iThickness / 2, dY, iFullTick, iTiny), axisY.m_miniScale.xmhzk);

                    // The bottom cap starts at the same X as the top cap. With thickness 4 it
                    // spans `iX - 2` to `iX + 6` when full, but only `iX - 2` to `iX` at the 2 px
                    // default. The short form is used when the X bar is shown and the direction is
                    // not `Center`.
                    int iBottom = iTick;
                    // Should bottom be made?
                    if (!axisY.m_miniScale.m_bShowX || axisY.m_miniScale.Direction == VerticalDirection.Center)
                        iBottom = iFullTick;

                    m_rd.DrawRect(new RectangleRD(iX - iFullTick / 2 + axisY.m_miniScale.m_iThickness / 2, dY + iHeight - iTiny, iBottom, iTiny), axisY.m_miniScale.xmhzk);

                    if (axisY.m_miniScale.m_labelY.m_bVisible)
                    {
                        // The label joins the friendly Y range, formatted with its format string,
                        // a fixed separator from `ryehn.relyo` and the Y axis units title.
                        string strLabel = axisY.m_miniScale.xmiey.ToString(axisY.m_miniScale.xmifa) + ryehn.relyo(31462) + axisY.m_units.m_strTitleText;

                        Alignment enumAlignH = Alignment.Center;
                        Alignment enumAlignV = Alignment.Near;
                        int iYX = iX - axisY.m_miniScale.m_labelY.m_iDistance;

                        // The label sits left of the bar by its distance. Near puts it at the top
                        // with Far horizontal alignment, Center puts it at the bar's middle, and
                        // Far puts it at the bottom with Near horizontal alignment.
                        float dYY = 0;
                        // Place the label accordingly.
                        if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
                        {
                            enumAlignH = Alignment.Far;
                            dYY = dY;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
                        {
                            enumAlignH = Alignment.Center;
                            dYY = dY + iHeight / 2;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
                        {
                            enumAlignH = Alignment.Near;
                            dYY = dY + iHeight;
                        }

                        SharedFont sf = axisY.m_miniScale.m_labelY.xmhzl;

                        BatchTextDrawItem dI = new BatchTextDrawItem(axisY.m_miniScale.m_labelY, null, strLabel, new PointFloat(iYX, dYY), sf, axisY.m_miniScale.m_labelY.xmhzk, enumAlignV, enumAlignH, axisY.m_miniScale.m_labelY.m_dAngle, ref axisY.m_miniScale.m_labelY.xmioi);

                        // Shadow items are added to the list before the label they belong to.
                        textItems.AddRange(axisY.m_miniScale.m_labelY.m_shadow.iasig(dI));
                        textItems.Add(dI);


                        // The measured text size is stored on the label after the draw item has
                        // been created. That stored size, together with the point returned by
                        // `cslws`, gives the rectangle used for the label's fill and border.
                        axisY.m_miniScale.m_labelY.xmioi = rdxnq(strLabel, sf);

                        // Now get text dimensions as rectangle.
                        PointFloat mid = cslws(dI, rdxnq);
                        // The rectangle is centered on the point from `cslws` and has the measured
                        // text size. `csmdi` then receives it, rotated by the label's angle about
                        // its center.
                        RectangleRD rect = new RectangleRD(mid.X - axisY.m_miniScale.m_labelY.xmioi.Width / 2, mid.Y - axisY.m_miniScale.m_labelY.xmioi.Height / 2, axisY.m_miniScale.m_labelY.xmioi.Width, axisY.m_miniScale.m_labelY.xmioi.Height);

                        // Issue shape for the Text.
                        csmdi(rect, new PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelY.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelY.m_dAngle, axisY.m_miniScale.m_labelY.m_border.m_style, (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth, axisY.m_miniScale.m_labelY.m_border.xmhze, axisY.m_miniScale.m_labelY.m_border.xmhzf, false);
                    }
                }
            }

            if (axisY.m_miniScale.m_bShowX)
            {
                // A logarithmic X axis gets no X bar; an information message is posted instead.
                if (axisX.m_scaleType == ScaleType.Logarithmic)
                {
                    this.cslvn(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, ryehn.relyo(31460), "", false, null);
                }
                else
                {
                    // positioning, if center + left, adjust for tick diff.
                    float dFlatTop = dY;
                    // The X bar lies along the top by default. It moves to the bottom for `Up`,
                    // and to the middle for `Center` when the Y bar is shown, in which case the
                    // left tick is dropped.
                    bool bMakeTopLeft = true;

                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center && axisY.m_miniScale.m_bShowY)
                    {
                        dFlatTop = dY + iHeight / 2 - axisY.m_miniScale.m_iThickness / 2;
                        bMakeTopLeft = false;
                    }
                    else if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Up)
                    {
                        dFlatTop = dY + iHeight - axisY.m_miniScale.m_iThickness;
                    }
                    // With the Y bar shown, the X bar starts right after the Y bar's thickness and
                    // ends 1 px before the right cap.
                    int iXWidth = iWidth - axisY.m_miniScale.m_iThickness - iTiny;
                    int iXX = iX + axisY.m_miniScale.m_iThickness;
                    float dTickY = dY + iHeight;

                    // Without the Y bar, the X bar spans the width less 1 px on each side, and the
                    // left tick becomes a full cap centered on the bar.
                    int iTickHeight = iTick;
                    if (!axisY.m_miniScale.m_bShowY)
                    {
                        // Max width.
                        iXX = iX + iTiny;
                        iXWidth = iWidth - 2 * iTiny;
                        dTickY = dFlatTop - iFullTick / 2 + axisY.m_miniScale.m_iThickness / 2;
                        iTickHeight = iFullTick;
                    }

                    m_rd.DrawRect(new RectangleRD(iXX, dFlatTop, iXWidth, axisY.m_miniScale.m_iThickness), axisY.m_miniScale.xmhzk);

                    // By default the left tick is a 2 px stub starting at the scale's bottom edge.
                    if (bMakeTopLeft)
                    {
                        m_rd.DrawRect(new RectangleRD(iX, dTickY, iTiny, iTickHeight), axisY.m_miniScale.xmhzk);
                    }

                    // The right cap is always full length and centered on the bar's thickness.
                    m_rd.DrawRect(new RectangleRD(iX + iWidth - iTiny, dFlatTop - iFullTick / 2 + axisY.m_miniScale.m_iThickness / 2, iTiny, iFullTick), axisY.m_miniScale.xmhzk);

                    // Draw Label?
                    if (axisY.m_miniScale.m_labelX.m_bVisible)
                    {
                        // The X label text is built like the Y one but uses the X range, its
                        // format string and the X axis units title.
                        string strLabel = axisY.m_miniScale.xmiex.ToString(axisY.m_miniScale.xmiez) + ryehn.relyo(31462) + axisX.m_units.m_strTitleText;

                        Alignment enumAlignH = axisY.m_miniScale.m_labelX.m_enumAlign;
                        Alignment enumAlignV = Alignment.Center;

                        // The label is centered horizontally over the scale. Near places it above
                        // the bar by its distance, Center on the bar's middle, and Far below the
                        // bar by its distance.
                        int iYX = iX + iWidth / 2;
                        float dYY = 0;
                        // Place the label accordingly.
                        if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
                        {
                            dYY = dFlatTop - axisY.m_miniScale.m_labelX.m_iDistance;
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
                        {
                            dYY = dFlatTop + axisY.m_miniScale.m_iThickness / 2;
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
                        {
                            dYY = dFlatTop + axisY.m_miniScale.m_iThickness + axisY.m_miniScale.m_labelX.m_iDistance;
                        }

                        SharedFont sf = axisY.m_miniScale.m_labelX.xmhzl;
                        BatchTextDrawItem dI = new BatchTextDrawItem(axisY.m_miniScale.m_labelX, null, strLabel, new PointFloat(iYX, dYY), sf, axisY.m_miniScale.m_labelX.xmhzk, enumAlignV, enumAlignH, axisY.m_miniScale.m_labelX.m_dAngle, ref axisY.m_miniScale.m_labelX.xmioi);

                        textItems.AddRange(axisY.m_miniScale.m_labelX.m_shadow.iasig(dI));
                        textItems.Add(dI);

                        axisY.m_miniScale.m_labelX.xmioi = rdxnq(strLabel, sf);

                        // Get text dimensions as rectangle.
                        PointFloat pti = cslws(dI, rdxnq);
                        RectangleRD rect = new RectangleRD(pti.X - axisY.m_miniScale.m_labelX.xmioi.Width / 2, pti.Y - axisY.m_miniScale.m_labelX.xmioi.Height / 2, axisY.m_miniScale.m_labelX.xmioi.Width, axisY.m_miniScale.m_labelX.xmioi.Height);

                        // Issue shape for the Text.
                        csmdi(rect, new PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelX.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style, (float)axisY.m_miniScale.m_labelX.m_border.m_dWidth, axisY.m_miniScale.m_labelX.m_border.xmhze, axisY.m_miniScale.m_labelX.m_border.xmhzf, false);

                    }
                }
            }


        }


        /// <summary>
        /// Draws an X axis's ticks and labels through `csmec`, using the plot's top margin and the
        /// height of `m_viewXY.xmigl`. Nothing is drawn while the major grid is missing or hidden.
        /// </summary>
        private void DrawAxisXCustomTicks(AxisX axis, int left, int right, double minimum, double maximum, int index, ryecr area)
        {
            if (axis.m_majorGrid == null || !axis.m_majorGrid.m_bVisible) return;

            bool bGetLabelMetricsIf = false;
            bool bFirstLabelTicks = true;
            List<BatchTextDrawItem> listShadows = null;
            List<BatchTextDrawItem> listLabels = null;
            List<BatchTextDrawItem> listTicks = null;


            // Anti-aliasing is switched on and then straight back off, so it is off when `csmec`
            // runs.
            m_rd.EnableAntiAlias(true);
            m_rd.EnableAntiAlias(false);
            // The three item lists start out null and are passed by reference, so `csmec` may
            // create or fill them.
            csmec(axis, left, right, m_viewXY.m_iMarginTop, m_viewXY.xmigl.Height, index, minimum, maximum, false, false, bGetLabelMetricsIf, bFirstLabelTicks, false, ref listShadows, ref listLabels, ref listTicks, area);

            // When an area with a non-negative `cunxf` is supplied, the axis's cached draw data in
            // `xmjoe` and `xmjog` is disposed and set to null.
            if (area != null && 0 <= area.cunxf)
            {
                if (axis.xmjoe != null) DrawData.DisposeAndNull(ref axis.xmjoe);
                if (axis.xmjog != null) DrawData.DisposeAndNull(ref axis.xmjog);
            }
        }

        /// <summary>
        /// Draws the static X minor grid as evenly spaced vertical lines across the plot width,
        /// clipped to the stencil when stencil areas exist.
        /// </summary>
        private void DrawStaticXMinorGrid(AxisX axis)
        {
            bool bStencil;

            // The line draw data is built only while `xmiby` is null; after that, each call just
            // redraws it.
            if (axis.m_triggering.xmiby == null)
            {
                // The line count is the major divisions times the minor divisions, plus one. If
                // either count is 0, only one line results and the method returns before drawing
                // anything.
                int iDivs = (int)(axis.m_triggering.m_staticXGridMajorOptions.m_uiDivCount * axis.m_triggering.m_staticXGridMinorOptions.m_uiDivCount) + 1;

                // Can we make grid now?
                if (iDivs < 2)
                    return;

                // Each line takes two points that share one X; only X is set here before the array
                // goes through `csmgs` with the minor options.
                int iSegs = iDivs * 2;
                PointFloat[] linesGrid = new PointFloat[iSegs];

                // Draw X as vertical lines.
                float curx = m_viewXY.m_iMarginLeft;
                float lastx;

                // The spacing spreads the lines from the left margin to the right edge. For
                // example, 4 major times 5 minor divisions give 21 lines, and a 400 px width gives
                // 20 px between them.
                float dx = (rdxkc - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(iDivs - 1);
                for (int i = 0, isize = iSegs; i < isize; i += 2)
                {
                    // Because `i` steps by 2, `i * dx / 2` is the line index times the spacing.
                    lastx = curx + i * dx / 2;

                    linesGrid[i].X = lastx;
                    linesGrid[(i) + 1].X = lastx;
                }


                // The line data is stored in `xmiby` by reference and uses the minor options'
                // color, a 1 px solid pattern and no anti-aliasing.
                m_rd.MakeLineDrawData(ref axis.m_triggering.xmiby, csmgs(linesGrid, true, axis.m_triggering.m_staticXGridMinorOptions), true, 1.0f, LinePattern.Solid, 1, LineAntialias.None, axis.m_triggering.m_staticXGridMinorOptions.xmhzk.ToArgb(), LineJointMitering.EXTENDED, true, false);
            }

            bStencil = false;
            // Each rectangle in `xmjoo.ywtpk` is drawn into the stencil in white and its draw data
            // disposed straight away. The grid is then drawn with the stencil active.
            if (axis.xmjoo.ywtpk != null && 0 < axis.xmjoo.ywtpk.Count)
            {
                bStencil = true;
                foreach (ryecr elem in axis.xmjoo.ywtpk)
                {
                    DrawData rds2 = this.m_rd.MakeRectangleRotatedDrawData(elem.cunxg, 0, ColorRD.White);
                    this.m_rd.DrawDataAsStencil(rds2);
                    DrawData.DisposeAndNull(ref rds2);
                }
            }

            // The cached grid is drawn whether it was just built or reused.
            m_rd.DrawWithDrawData(axis.m_triggering.xmiby);

            // The stencil is turned off only if this method enabled it.
            if (bStencil)
                this.m_rd.DisableStencil();
        }

        /// <summary>
        /// Draws the static X major grid like the minor one, but with major divisions only, caching
        /// the data in `xmibz`. No stencil is applied.
        /// </summary>
        private void DrawStaticXMajorGrid(AxisX axis)
        {
            if (axis.m_triggering.xmibz == null)
            {
                // Major divisions plus one gives the line count. A count of 0 divisions gives one
                // line, and the method returns without drawing.
                int iDivs = (int)(axis.m_triggering.m_staticXGridMajorOptions.m_uiDivCount) + 1;

                // Can we make grid now?
                if (iDivs < 2)
                {
                    return;
                }
                int iSegs = iDivs * 2;
                PointFloat[] linesGrid = new PointFloat[iSegs];

                // Draw X as vertical lines.
                float curx = m_viewXY.m_iMarginLeft;
                float lastx;

                float dx = (rdxkc - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(iDivs - 1);
                for (int i = 0, isize = iSegs; i < isize; i += 2)
                {
                    lastx = curx + i * dx / 2;

                    linesGrid[i].X = lastx;
                    linesGrid[(i) + 1].X = lastx;
                }
                m_rd.MakeLineDrawData(ref axis.m_triggering.xmibz, csmgs(linesGrid, true, axis.m_triggering.m_staticXGridMajorOptions), true, 1.0f, LinePattern.Solid, 1, LineAntialias.None, axis.m_triggering.m_staticXGridMajorOptions.xmhzk.ToArgb(), LineJointMitering.EXTENDED, true, false);
            }
            // The cached major grid is drawn on every call once it exists.
            m_rd.DrawWithDrawData(axis.m_triggering.xmibz);
        }


        #endregion Methods 

    }; // End of class.
	
} // end of NS.
