/*
 * Draws the gap of an X-axis scale break, measures X-axis labels to choose a label interval,
 * builds batched text items for X and Y axis titles, and loads palette steps into the current
 * rendering effect. Both title builders work out a position from the title's alignment settings
 * and may replace it through GetTitleManualPosition. They then convert the final point back to
 * axis values stored in title.qqffj and append the title's shadow items, then the title item, to
 * the shared list. The palette setters write a max value and a color per step into effect
 * parameters, then the step count, and end with CurrentEffectCommitChanges.
 */
namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Draws the band between the previous axis segment and the next, either as a filled
        /// rectangle or as diagonal lines clipped to the band. The Clean style draws nothing, and
        /// the clip rectangle in effect on entry is restored at the end in every branch.
        /// </summary>
        private void DrawScaleBreakGap(Arction.WinForms.Charting.Axes.AxisX axis, eexgc previousSegment, Arction.WinForms.Charting.Axes.ScaleBreak scaleBreak)
        {
            float graphTop = m_viewXY.qqflk.Y;
            float graphBottom = m_viewXY.qqflk.Bottom;
            float gapLeft = 0f;
            float gapRight = 0f;
            float gapWidth = (float)scaleBreak.m_dGap;
            Arction.RenderingDefinitions.RectangleRD oldClip = m_rd.GetClipRect();
            Arction.RenderingDefinitions.RectangleRD chartClip = new Arction.RenderingDefinitions.RectangleRD((float)dsuzd, 0f, (float)(dsuzc - dsuzd - dsuze - 2), (float)dsuzb);
            m_rd.SetClipRect(chartClip);
            // With no previous segment the gap runs from the graph edge to the coordinate
            // axis.mhwpr returns for the break end, so its width is derived rather than taken from
            // m_dGap; for example, unreversed with graph X 50 and the break end at 80, the gap
            // spans 50 to 80, width 30.
            if (previousSegment == null)
            {
                if (axis.m_bReversed)
                {
                    // On a reversed axis the gap is anchored one pixel inside the graph's right
                    // edge and extends left to the break end.
                    gapRight = m_viewXY.qqflk.Right - 1f;
                    gapWidth = (float)(gapRight - axis.mhwpr(scaleBreak.m_dEnd));
                    gapLeft = gapRight - gapWidth;
                }
                else
                {
                    gapLeft = m_viewXY.qqflk.X;
                    gapWidth = (float)(axis.mhwpr(scaleBreak.m_dEnd) - gapLeft);
                    gapRight = gapLeft + gapWidth;
                }
            }
            else if (axis.m_bReversed)
            {
                // After a previous segment the gap touches that segment's acfol rectangle: on its
                // left for a reversed axis, on its right otherwise.
                gapLeft = previousSegment.acfol.Left - gapWidth;
                gapRight = previousSegment.acfol.Left;
            }
            else
            {
                gapLeft = previousSegment.acfol.Right;
                // Only the unreversed case shrinks the m_dGap width by one pixel; a gap of 10
                // starting at 200 ends at 209.
                gapWidth--;
                gapRight = gapLeft + gapWidth;
            }

            if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
            {
                // The fill covers the full graph height minus one pixel, the same height the
                // diagonal lines are clipped to.
                Arction.RenderingDefinitions.RectangleRD fillRect = new Arction.RenderingDefinitions.RectangleRD()
                {
                    X = gapLeft,
                    Width = gapWidth,
                    Y = m_viewXY.qqflk.Y,
                    Height = m_viewXY.qqflk.Height - 1
                };
                // A zero or negative width, as when the break end lies at or before the graph
                // edge, draws no fill.
                if (0f < fillRect.Width)
                    khrvl(fillRect, scaleBreak.m_fill, true, chartClip);
            }
            else if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
            {
                float lineSpacing = (float)scaleBreak.m_dDiagonalLineSpacing;
                // Lines start m_dGap above the graph top so the slanted lines also cover the top
                // corner of the gap; each line takes a start and an end point. With top 10, gap
                // 20, bottom 110 and spacing 10, lineY starts at -10 and (110 + 10) / 10 + 1 = 13
                // lines give 26 points.
                float lineY = (float)(graphTop - scaleBreak.m_dGap);
                Arction.RenderingDefinitions.PointFloat[] linePoints = new Arction.RenderingDefinitions.PointFloat[(int)((graphBottom - lineY) / lineSpacing + 1) * 2];
                // For up-slanting lines the start is shifted down by the gap width and the end
                // rises by it, so both styles make segments whose rise equals the horizontal span
                // gapRight minus gapLeft.
                if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
                    lineY += gapWidth;
                for (int index = 0; index < linePoints.Length / 2; ++index)
                {
                    linePoints[index * 2].X = gapLeft;
                    linePoints[index * 2].Y = lineY;
                    linePoints[index * 2 + 1].X = gapRight;
                    if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
                        linePoints[index * 2 + 1].Y = lineY + gapWidth;
                    else
                        linePoints[index * 2 + 1].Y = lineY - gapWidth;
                    lineY += lineSpacing;
                }
                // The draw data is built from the unclamped gap, so line ends keep their full
                // slope even where the gap is cut back below.
                Arction.RenderingEngine.DrawData drawData = m_rd.MakeLineDrawData(linePoints, true, (float)scaleBreak.m_lineStyle.m_dWidth, scaleBreak.m_lineStyle.m_enumPattern, scaleBreak.m_lineStyle.m_iPatternScale, scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.qqfep, scaleBreak.m_lineStyle.qqfeq, false, false);

                // The gap is clamped to the graph rectangle horizontally only for the clip, so
                // just the visible part of the lines is drawn.
                if (m_viewXY.qqflk.Right < gapRight)
                    gapRight = m_viewXY.qqflk.Right;
                if (gapLeft < m_viewXY.qqflk.Left)
                    gapLeft = m_viewXY.qqflk.Left;

                // When the clamped gap is empty nothing is drawn, but the draw data is still
                // released below.
                if (gapLeft < gapRight)
                {
                    Arction.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(new Arction.RenderingDefinitions.RectangleRD(gapLeft, graphTop, gapRight - gapLeft, graphBottom - graphTop - 1));
                    m_rd.DrawWithDrawData(drawData);
                    m_rd.SetClipRect(previousClip);
                }
                Arction.RenderingEngine.DrawData.DisposeAndNull(ref drawData);
            }
            else if (scaleBreak.m_style != AxisRangeGapStyle.Clean)
            {
                // Any other style is reported as an Information message built from a format string
                // and the style value, and nothing is drawn.
                khrnr(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format(eexkz.snhnm(42504), scaleBreak.m_style), "", false);
            }
            m_rd.SetClipRect(oldClip);
        }

        /// <summary>
        /// Formats the maximum, the minimum and the first valueCount values to find the longest
        /// label in characters and the widest in pixels, the width being what eexgn.ympcy returns
        /// for the measured size, the label angle and a horizontal vector. Both maxima are returned
        /// through the ref parameters, and the result is the step between labels shown.
        /// </summary>
        private int CalculateXAxisLabelInterval(Arction.WinForms.Charting.Axes.AxisX axis, double minimum, double maximum, string formatString, string customFormat, double[] values, int valueCount, Arction.RenderingDefinitions.SharedFont font, LightningChart.onyai measureText, ref int maxLabelLength, ref int maxLabelWidth)
        {
            int labelInterval = 1;
            double value;
            string text = axis.FormatAxisValue(maximum, customFormat, formatString, true);
            bool hasLabels = false;
            bool checkOverlap = true;
            SharpDX.Vector2 direction = new SharpDX.Vector2(1f, 0f);
            if (!string.IsNullOrEmpty(text))
            {
                // A non-empty maximum label sets both ref values outright, so the caller's
                // incoming values only survive when it formats to an empty string.
                maxLabelLength = text.Length;
                maxLabelWidth = (int)System.Math.Ceiling((double)eexgn.ympcy(measureText(text, font), axis.m_dLabelsAngle, direction));
                hasLabels = true;
            }
            text = axis.FormatAxisValue(minimum, customFormat, formatString, true);
            if (!string.IsNullOrEmpty(text))
            {
                int width = System.Math.Max(maxLabelWidth, (int)System.Math.Ceiling((double)eexgn.ympcy(measureText(text, font), axis.m_dLabelsAngle, direction)));
                if (maxLabelWidth < width)
                    maxLabelWidth = width;
                int length = text.Length;
                if (maxLabelLength < length)
                    maxLabelLength = length;
                hasLabels = true;
            }
            // Values that format to an empty string are skipped and do not count as labels.
            for (int index = 0; index < valueCount; ++index)
            {
                value = values[index];
                text = axis.FormatAxisValue(value, customFormat, formatString, true);
                if (!string.IsNullOrEmpty(text))
                {
                    if (maxLabelLength < text.Length)
                        maxLabelLength = text.Length;
                    int labelWidth = (int)System.Math.Ceiling((double)eexgn.ympcy(measureText(text, font), axis.m_dLabelsAngle, direction));
                    if (maxLabelWidth < labelWidth)
                        maxLabelWidth = labelWidth;
                    hasLabels = true;
                }
            }
            // With no non-empty label the interval stays 1.
            if (checkOverlap & hasLabels)
            {
                // With a space of 602 pixels and widest label 50, 12 labels fit; for 30 values the
                // interval is 30 / 12 + 1 = 3. The added one means 24 values also give 3, not 2.
                int fittingCount = (dsuza - dsvge - dsvgg + 2) / maxLabelWidth;
                if (fittingCount < 1)
                    fittingCount = 1;
                if (fittingCount < valueCount)
                    labelInterval = valueCount / fittingCount + 1;
            }
            return labelInterval;
        }

        /// <summary>
        /// Places an X-axis title vertically from axisPosition and horizontally from the margins or
        /// an axis value. With includeBorder, an Outer border's width moves the title further from
        /// the axis and further inside the margin edges.
        /// </summary>
        private Arction.RenderingDefinitions.BatchTextDrawItem CreateXAxisTitleItem(Arction.WinForms.Charting.Axes.AxisX axis, Arction.WinForms.Charting.Titles.AxisXTitle title, float axisPosition, ref System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> items, bool includeBorder = false)
        {
            float y;
            int x;
            Alignment vertAlignment;
            if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
                // Bottom places the title one pixel plus m_iDistanceFromAxis beyond the axis with
                // Far alignment; any other value than Bottom or Center goes the same distance the
                // other way with Near.
                y = axisPosition + title.m_iDistanceFromAxis + 1;
                vertAlignment = Alignment.Far;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    y += (float)title.m_border.m_dWidth;
            }
            else if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
            {
                y = axisPosition;
                vertAlignment = Alignment.Center;
            }
            else
            {
                y = axisPosition - title.m_iDistanceFromAxis - 1f;
                vertAlignment = Alignment.Near;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    y -= (float)title.m_border.m_dWidth;
            }
            Alignment horizAlignment;
            if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
            {
                // Left and Right anchor one pixel inside the plot margins, Center uses the
                // midpoint between them, and any other value maps m_dAlignToValue through
                // axis.mhwpr.
                x = m_viewXY.m_iMarginLeft + 1;
                horizAlignment = Alignment.Far;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    x += (int)title.m_border.m_dWidth;
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
            {
                x = (m_viewXY.m_iMarginLeft + dsuza - m_viewXY.m_iMarginRight) / 2;
                horizAlignment = Alignment.Center;
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
            {
                x = dsuza - m_viewXY.m_iMarginRight - 1;
                horizAlignment = Alignment.Near;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    x -= (int)title.m_border.m_dWidth;
            }
            else
            {
                x = (int)axis.mhwpr(title.m_dAlignToValue);
                horizAlignment = Alignment.Center;
            }
            // Y is rounded to a whole pixel; X is already an integer.
            Arction.RenderingDefinitions.PointFloat position = new Arction.RenderingDefinitions.PointFloat(x, (float)MathRoutines.RoundToInt(y));
            // When qqffk is set the computed position and both alignments are replaced by
            // GetTitleManualPosition.
            if (title.qqffk)
            {
                Arction.RenderingDefinitions.PointFloat manualPosition = GetTitleManualPosition(title, ref vertAlignment, ref horizAlignment);
                position.X = manualPosition.X;
                position.Y = manualPosition.Y;
            }
            double valueX, valueY;
            // The title's own axes are used to convert the point back to values, falling back to
            // the first axes in the view's lists; X is taken at position.X plus half of
            // qqftn.Width.
            Arction.WinForms.Charting.Axes.AxisX xAxis = title.qqffl;
            Arction.WinForms.Charting.Axes.AxisY yAxis = title.qqffm;
            if (xAxis == null)
                xAxis = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[0] : null;
            if (yAxis == null)
                yAxis = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes[0] : null;
            xAxis.mhwpu((int)(position.X + title.qqftn.Width / 2f), out valueX);
            yAxis.egjfe(position.Y, out valueY);
            title.qqffj = new PointDouble2D(valueX, valueY);
            Arction.RenderingDefinitions.BatchTextDrawItem item = new Arction.RenderingDefinitions.BatchTextDrawItem(title, title, title.m_strTitleText, position, title.qqfeg, title.qqfef, horizAlignment, vertAlignment, title.m_dAngle, ref title.qqfth);
            // The highlight color is used only when this title is m_viewXY.qqfiv.qftdl and
            // highlighting is not None.
            if (title == m_viewXY.qqfiv.qftdl && title.m_mouseHighlight != MouseOverHighlight.None)
                item.m_color = khrvq(title);
            // Shadow items go into the list ahead of the title item.
            items.AddRange(title.m_shadow.aqajm(item));
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Places a Y-axis title between top and bottom and beside axisPosition, and also appends
        /// the item to titleItems. Unlike the X version there is no border offset, X is converted
        /// at position.X without a half-width shift, the Y conversion uses the given axis, and the
        /// item's first owner is the axis.
        /// </summary>
        private Arction.RenderingDefinitions.BatchTextDrawItem CreateYAxisTitleItem(Arction.WinForms.Charting.Axes.AxisY axis, Arction.WinForms.Charting.Titles.AxisYTitle title, int axisPosition, float top, float bottom, ref System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> items, ref System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> titleItems)
        {
            float y;
            int x;
            Alignment vertAlignment;
            if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
            {
                // Top uses top with Far alignment, Bottom uses bottom with Near, and any value
                // other than Top, Center or Bottom maps m_dAlignToValue through axis.egjfl.
                y = top;
                vertAlignment = Alignment.Far;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
            {
                // With top 40 and bottom 300 the title is centred at 170.
                y = (top + bottom) / 2;
                vertAlignment = Alignment.Center;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
            {
                y = bottom;
                vertAlignment = Alignment.Near;
            }
            else
            {
                y = axis.egjfl(title.m_dAlignToValue);
                vertAlignment = Alignment.Center;
            }

            Alignment horizAlignment;
            if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
            {
                // Left subtracts m_iDistanceFromAxis from the axis position, Right (the fallback)
                // adds it, and Center sits on the axis.
                x = axisPosition - title.m_iDistanceFromAxis;
                horizAlignment = Alignment.Near;
            }
            else if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
            {
                x = axisPosition;
                horizAlignment = Alignment.Center;
            }
            else
            {
                x = axisPosition + title.m_iDistanceFromAxis;
                horizAlignment = Alignment.Far;
            }
            Arction.RenderingDefinitions.PointFloat position = new Arction.RenderingDefinitions.PointFloat(x, (float)MathRoutines.RoundToInt(y));
            if (title.qqffk)
            {
                Arction.RenderingDefinitions.PointFloat manualPosition = GetTitleManualPosition(title, ref vertAlignment, ref horizAlignment);
                position.X = manualPosition.X;
                position.Y = manualPosition.Y;
            }
            double valueX, valueY;
            Arction.WinForms.Charting.Axes.AxisX xAxis = title.qqffl;
            Arction.WinForms.Charting.Axes.AxisY yAxis = axis;
            if (xAxis == null)
                xAxis = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[0] : null;
            if (yAxis == null)
                yAxis = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes[0] : null;
            xAxis.mhwpu((int)position.X, out valueX);
            yAxis.egjfe(position.Y, out valueY);
            title.qqffj = new PointDouble2D(valueX, valueY);
            Arction.RenderingDefinitions.BatchTextDrawItem item = new Arction.RenderingDefinitions.BatchTextDrawItem(axis, title, title.m_strTitleText, position, title.qqfeg, title.qqfef, horizAlignment, vertAlignment, title.m_dAngle, ref title.qqfth);
            titleItems.Add(item);
            items.AddRange(title.m_shadow.aqajm(item));
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Starts from qqfey plus qqffa and qqfez plus qqffb and always forces vertical Center
        /// alignment. Unless ChartTools.wxpmh holds for qqffj.X, the position is rebuilt from the
        /// stored values in qqffj: Y through the Y axis, X from where the raw X falls relative to
        /// the plot margins.
        /// </summary>
        private Arction.RenderingDefinitions.PointFloat GetTitleManualPosition(Arction.WinForms.Charting.Titles.BorderedFilledTitle title, ref Alignment vertAlignment, ref Alignment horizAlignment)
        {
            vertAlignment = Alignment.Center;
            Arction.RenderingDefinitions.PointFloat position = new Arction.RenderingDefinitions.PointFloat(title.qqfey + title.qqffa, title.qqfez + title.qqffb);
            if (!ChartTools.wxpmh(title.qqffj.X))
            {
                Arction.WinForms.Charting.Axes.AxisX xAxis = title.qqffl;
                Arction.WinForms.Charting.Axes.AxisY yAxis = title.qqffm;
                bool assignedToSeries = false;
                float x = title.qqfey + title.qqffa;
                float y = title.qqfez + title.qqffb;
                // A title whose qqfec is an XY series takes that series's axes, and inside the
                // plot its X then comes from the series X axis.
                if (title.qqfec is Arction.WinForms.Charting.SeriesXY.SeriesBaseXY)
                {
                    Arction.WinForms.Charting.SeriesXY.SeriesBaseXY series = title.qqfec as Arction.WinForms.Charting.SeriesXY.SeriesBaseXY;
                    xAxis = series.qqffl;
                    yAxis = series.qqffm;
                    assignedToSeries = true;
                }
                if (yAxis != null)
                    y = yAxis.egjfl(title.qqffj.Y);
                // qqffg stores Y as a fraction of dsuyz less the bottom margin; y 150 with dsuyz
                // 400 and margin 100 gives 0.5.
                title.qqffg = y / (dsuyz - m_viewXY.m_iMarginBottom);
                if (xAxis == null && m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
                    xAxis = m_viewXY.m_listXAxes[0];
                // Both margin flags are cleared first so at most one is set per call.
                title.qqffd = false;
                title.qqffe = false;
                if (x < m_viewXY.m_iMarginLeft)
                {
                    // In the left margin qqffc is the fraction across it; x 30 in a 60 pixel
                    // margin gives 0.5, and the title is centred there by subtracting half of
                    // qqfth.Width.
                    title.qqffc = x / m_viewXY.m_iMarginLeft;
                    title.qqffd = true;
                    position = new Arction.RenderingDefinitions.PointFloat(title.qqffc * m_viewXY.m_iMarginLeft - title.qqfth.Width / 2f, y);
                }
                else if (dsuza - m_viewXY.m_iMarginRight < x)
                {
                    // In the right margin qqffc is the fraction into it; with dsuza 800, margin
                    // 100 and x 750, overRight is 50 and qqffc 0.5.
                    float overRight = x - dsuza + m_viewXY.m_iMarginRight;
                    title.qqffc = overRight / m_viewXY.m_iMarginRight;
                    title.qqffe = true;
                    position = new Arction.RenderingDefinitions.PointFloat(dsuza - m_viewXY.m_iMarginRight + title.qqffc * m_viewXY.m_iMarginRight - title.qqfth.Width / 2f, y);
                }
                else if (assignedToSeries)
                {
                    position = new Arction.RenderingDefinitions.PointFloat((float)xAxis.mhwpr(title.qqffj.X) - title.qqfth.Width / 2f, y);
                }
                else
                {
                    position = new Arction.RenderingDefinitions.PointFloat(x - title.qqfth.Width / 2f, y);
                }
            }
            // A rotated title gets its half-width back and Center alignment; angles that are
            // multiples of 360, such as 0 or 360, use Far. The qqfte and qqftf offsets are added
            // in both cases.
            if (title.m_dAngle % 360 != 0)
            {
                position.X += title.qqfth.Width / 2f;
                horizAlignment = Alignment.Center;
            }
            else
                horizAlignment = Alignment.Far;
            position.X += title.qqfte;
            position.Y += title.qqftf;
            return position;
        }

        /// <summary>
        /// Rebuilds qqfgx through xbpdv when its count differs from m_listSteps, a null list
        /// counting as zero. Each step's max value and color go into parameters named from a
        /// prefix, the index and a suffix. halfTransparent halves alpha by integer division, so 255
        /// becomes 127.
        /// </summary>
        private void SetPaletteEffectValues(ValueRangePalette palette, bool halfTransparent)
        {
            int stepCount = 0;
            if (palette.qqfgx.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
                palette.xbpdv();
            for (int count = palette.qqfgx.Count, index = 0; index < count; ++index)
            {
                m_rd.CurrentEffectSetValue(eexkz.snhnm(42534) + index.ToString() + eexkz.snhnm(42563), (float)palette.qqfgx[index].m_dMaxValue);
                Arction.RenderingDefinitions.ColorRD color = palette.qqfgx[index].qqfef;
                if (halfTransparent)
                    color = Arction.RenderingDefinitions.ColorRD.FromArgb(color.A / 2, color.R, color.G, color.B);
                m_rd.CurrentEffectSetValue(eexkz.snhnm(42565) + index.ToString() + eexkz.snhnm(42563), color.xcxgq());
                ++stepCount;
            }
            // The count is written after the steps, and the commit comes last.
            m_rd.CurrentEffectSetValue(eexkz.snhnm(42607), stepCount);
            m_rd.CurrentEffectCommitChanges();
        }

        /// <summary>
        /// Only WireframePalettedByValue writes values and commits; any other wireframe type leaves
        /// the effect untouched. These parameter names differ from the fill palette's, qqfgx is not
        /// rebuilt here, and alpha is never halved.
        /// </summary>
        private void SetWireframePaletteEffectValues(Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase series)
        {
            int stepCount = 0;
            bool palettedWireframe = false;
            if (series.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue)
                palettedWireframe = true;
            if (palettedWireframe)
            {
                for (int count = series.m_palette.qqfgx.Count, index = 0; index < count; ++index)
                {
                    m_rd.CurrentEffectSetValue(eexkz.snhnm(42376) + index.ToString() + eexkz.snhnm(42421), (float)series.m_palette.qqfgx[index].m_dMaxValue);
                    m_rd.CurrentEffectSetValue(eexkz.snhnm(42423) + index.ToString() + eexkz.snhnm(42421), series.m_palette.qqfgx[index].qqfef.xcxgq());
                    ++stepCount;
                }
                m_rd.CurrentEffectSetValue(eexkz.snhnm(42449), stepCount);
                m_rd.CurrentEffectCommitChanges();
            }
        }
    }
}
