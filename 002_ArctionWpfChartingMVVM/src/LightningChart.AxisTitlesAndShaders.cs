	/*
	 * Builds draw items for X- and Y-axis titles, draws scale-break gaps on X axes, picks a label
	 * step for rotated X-axis labels, and loads palette steps into the renderer's current effect.
	 * Both title builders work out an anchor pixel from alignment settings. When free positioning
	 * is on, DrawBorderedFilledTextGetPosition replaces that anchor. The final pixel is then
	 * turned back into axis values in m_valuePos, and shadow items plus the title item are
	 * appended to the caller's lists. DrawAxisRange changes the renderer clip rectangle and
	 * restores it before returning. The shader methods write indexed effect values and a band
	 * count, then commit them.
	 */
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using Arction.Wpf.ChartingMVVM.SeriesXY;
	using Arction.RenderingDefinitions;
	using Arction.RenderingEngine;
	using Arction.Wpf.ChartingMVVM.Axes;
	using Arction.Wpf.ChartingMVVM.Titles;
	using SharpDX;

	namespace Arction.Wpf.ChartingMVVM
	{
		public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
		{
			#region Core

			#region DrawBorderedFilledText

			/// <summary>
			/// Builds the X-axis title item, appends its shadow items and then the item to list,
			/// and returns the item. When bForAxis is set, an Outer border's width pushes the title
			/// further out at the Bottom, Top, Left and Right alignments.
			/// </summary>
			private BatchTextDrawItem DrawBorderedFilledText(AxisX axisX, AxisXTitle titleXAxis, float yValue, ref List<BatchTextDrawItem> list, bool bForAxis = false)
			{
				float fVertAlign;
				int iHorizAlign;
				Alignment enumVertAlign;
				// Bottom places the title below yValue by the distance plus one pixel. For
				// example, yValue 300 and distance 5 give 306, and an Outer border 2 wide with
				// bForAxis gives 308.
				if (titleXAxis.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
				{
					fVertAlign = yValue + titleXAxis.m_iDistanceFromAxis + 1;
					enumVertAlign = Alignment.Far;
					if (bForAxis && (titleXAxis.m_border != null) && (titleXAxis.m_border.m_style == BorderType.Outer))
					{
						fVertAlign += (float)titleXAxis.m_border.m_dWidth;
					}
				}
				else if (titleXAxis.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
				{
					fVertAlign = yValue;
					enumVertAlign = Alignment.Center;
				}
				else //Top
				{
					// Top mirrors Bottom upward from yValue, with Near alignment so the text grows
					// away from the axis.
					fVertAlign = yValue - titleXAxis.m_iDistanceFromAxis - 1;
					enumVertAlign = Alignment.Near;

					if (bForAxis && (titleXAxis.m_border != null) && (titleXAxis.m_border.m_style == BorderType.Outer))
					{
						fVertAlign -= (float)titleXAxis.m_border.m_dWidth;
					}
				}

				Alignment enumHorizAlign;
				if (titleXAxis.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
				{
					// Left anchors one pixel inside the left margin, and the outer border width
					// moves it further right.
					iHorizAlign = m_viewXY.m_iMarginLeft + 1;
					enumHorizAlign = Alignment.Far;
					if (bForAxis && (titleXAxis.m_border != null) && (titleXAxis.m_border.m_style == BorderType.Outer))
					{
						iHorizAlign += (int)titleXAxis.m_border.m_dWidth;
					}
				}
				else if (titleXAxis.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
				{
					// Center takes the midpoint between m_iMarginLeft and rdxkc minus
					// m_iMarginRight. For example, margins 50 and 30 with rdxkc 800 give (50 + 800
					// - 30) / 2 = 410.
					iHorizAlign = (m_viewXY.m_iMarginLeft + rdxkc - m_viewXY.m_iMarginRight) / 2;
					enumHorizAlign = Alignment.Center;
				}
				else if (titleXAxis.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
				{
					iHorizAlign = rdxkc - m_viewXY.m_iMarginRight - 1;
					enumHorizAlign = Alignment.Near;
					if (bForAxis && (titleXAxis.m_border != null) && (titleXAxis.m_border.m_style == BorderType.Outer))
					{
						iHorizAlign -= (int)titleXAxis.m_border.m_dWidth;
					}
				}
				else
				{
					// Any other horizontal setting centers the title on the pixel of
					// m_dAlignToValue on axisX.
					iHorizAlign = (int)axisX.Value2Pixel(titleXAxis.m_dAlignToValue, false, null);
					enumHorizAlign = Alignment.Center;
				}

				// Only the vertical coordinate needs rounding, because the horizontal one is
				// already an integer.
				PointFloat pos = new PointFloat(iHorizAlign, (float)MathRoutines.RoundToInt(fVertAlign));

				AxisX axX;
				AxisY axY;

				// Free positioning discards the anchor computed above, and it may also rewrite
				// both alignments through the ref arguments.
				if (titleXAxis.m_bUseFreePositioning)
				{
					PointFloat pos2 = DrawBorderedFilledTextGetPosition(titleXAxis, ref enumVertAlign, ref enumHorizAlign);

					pos.X = pos2.X;
					pos.Y = pos2.Y;
				}

				axX = titleXAxis.userDefinedAxisX;
				axY = titleXAxis.userDefinedAxisY;

				// Without user-chosen axes, the first X and Y axes of the view are used for the
				// value conversion.
				if (axX == null)
				{
					if (m_viewXY.m_listXAxes != null)
						axX = m_viewXY.m_listXAxes[0];
				}

				if (axY == null)
				{
					if (m_viewXY.m_listYAxes != null)
						axY = m_viewXY.m_listYAxes[0];
				}

				// X is converted at the title's horizontal middle (pos.X plus half the measured
				// width). The stored m_valuePos is what DrawBorderedFilledTextGetPosition reads on
				// a later pass once its X is not NaN.
				axX.PixelToValue((int)(pos.X + (titleXAxis.m_measuredSize.Width / 2)), out double vx, false);
				axY.PixelToValue(pos.Y, out double vy);
				titleXAxis.m_valuePos = new PointDouble2D(vx, vy);

				BatchTextDrawItem items = new BatchTextDrawItem(titleXAxis, titleXAxis, titleXAxis.m_strTitleText, pos, titleXAxis.m_color, titleXAxis.m_backColor, enumHorizAlign, enumVertAlign,
					titleXAxis.m_dAngle, ref titleXAxis.m_sizeF);

				// The highlight color replaces the normal color only when this title is the one
				// under the mouse and highlighting is not None.
				if ((titleXAxis == m_viewXY.m_mouseMovementInfo.m_mouseOverTitleXAxis) && (titleXAxis.m_mouseHighlight != MouseOverHighlight.None))
				{
					items.m_color = GetMouseOverColor(titleXAxis);
				}

				// Shadow items go into the list before the title item, so they come first in list
				// order.
				list.AddRange(titleXAxis.m_shadow.GetShadowDrawItems(items));
				list.Add(items);

				return items;
			}

			#endregion

			/// <summary>
			/// Returns a free-position anchor and always sets alignV to Center. The start point is
			/// the stored position plus margin. If m_valuePos.X is not NaN, Y comes from the value
			/// via the Y axis, and X is classed as left margin, right margin or plot area. The
			/// margin fraction and flags are saved on the title.
			/// </summary>
			private PointFloat DrawBorderedFilledTextGetPosition(BorderedFilledTitle filledTitle, ref Alignment alignV, ref Alignment alignH)
			{
				alignV = Alignment.Center;

				PointFloat position = new PointFloat(filledTitle.m_fPositionX + filledTitle.m_fMarginX, filledTitle.m_fPositionY + filledTitle.m_fMarginY);

				//Custom value position.
				if (!ChartTools.IsAnyNaN(filledTitle.m_valuePos.X))
				{
					AxisX axX = filledTitle.userDefinedAxisX;
					AxisY axY = filledTitle.userDefinedAxisY;
					bool xyUsed = false;

					float xValueInPixels = filledTitle.m_fPositionX + filledTitle.m_fMarginX;
					float yValueInPixels = filledTitle.m_fPositionY + filledTitle.m_fMarginY;

					// A title owned by an XY series follows that series' axes instead of its own,
					// and xyUsed makes the plot-area case track the X value.
					if (filledTitle.Owner is SeriesBaseXY)
					{
						SeriesBaseXY series = (filledTitle.Owner as SeriesBaseXY);

						axX = series.userDefinedAxisX;
						axY = series.userDefinedAxisY;

						xyUsed = true;
					}

					if (axY != null)
						yValueInPixels = axY.Value2Pixel(filledTitle.m_valuePos.Y);

					// The Y pixel is stored as a fraction of rdxkb minus the bottom margin.
					filledTitle.titleMarginFracBottom = yValueInPixels / (rdxkb - m_viewXY.m_iMarginBottom);

					if (axX == null)
					{
						if (m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
							axX = m_viewXY.m_listXAxes[0];
					}

					filledTitle.titleMarginLeft = false;
					filledTitle.titleMarginRight = false;

					//Left margin.
					if (xValueInPixels < m_viewXY.m_iMarginLeft)
					{
						// In the left margin, the fraction is x over the margin width. For
						// example, x 20 in a 40-pixel margin gives 0.5, and the position becomes
						// 20 minus half the title width, so the title is centered on x.
						filledTitle.titleMarginFrac = xValueInPixels / m_viewXY.m_iMarginLeft;
						filledTitle.titleMarginLeft = true;
						position = new PointFloat(filledTitle.titleMarginFrac * m_viewXY.m_iMarginLeft - filledTitle.m_sizeF.Width / 2, yValueInPixels);
					}
					else if (rdxkc - m_viewXY.m_iMarginRight < xValueInPixels) //Right margin.
					{
						// In the right margin, the distance is measured from the margin's inner
						// edge. The position rebuilds the same x from the fraction and subtracts
						// half the title width.
						float distanceFromRightMarginBorder = xValueInPixels - rdxkc + m_viewXY.m_iMarginRight;
						filledTitle.titleMarginFrac = distanceFromRightMarginBorder / m_viewXY.m_iMarginRight;
						filledTitle.titleMarginRight = true;
						position = new PointFloat(rdxkc - m_viewXY.m_iMarginRight + filledTitle.titleMarginFrac * m_viewXY.m_iMarginRight - filledTitle.m_sizeF.Width / 2, yValueInPixels);
					}
					else //Actual title positioning (X position).
					{
						// Inside the plot area, series-owned titles follow the pixel of their X
						// value, and other titles keep the stored pixel; both are centered.
						if (xyUsed)
							position = new PointFloat(axX.Value2Pixel(filledTitle.m_valuePos.X, false, null) - filledTitle.m_sizeF.Width / 2, yValueInPixels);
						else
							position = new PointFloat(xValueInPixels - filledTitle.m_sizeF.Width / 2, yValueInPixels);
					}
				}

				//Rotated title.
				if (filledTitle.m_dAngle % 360 != 0)
				{
					// A rotated title (any angle not a multiple of 360, e.g. 90) shifts back by
					// half its width and uses Center alignment. An unrotated title uses Far.
					position.X += (float)(filledTitle.m_sizeF.Width / 2);
					alignH = Alignment.Center;
				}
				else
					alignH = Alignment.Far;

				// Advanced offsets are added last, after every positioning path.
				position.X += filledTitle.m_advOffsets.X;
				position.Y += filledTitle.m_advOffsets.Y;

				return position;
			}

			#region DrawBorderedFilledText (for YAxis)

			/// <summary>
			/// Builds a Y-axis title item between topValue and bottomValue at xValue. The item goes
			/// into listAxisLabels, and its shadow items followed by the item itself go into
			/// listStaticLabels.
			/// </summary>
			private BatchTextDrawItem DrawBorderedFilledText(AxisY axisY, AxisYTitle yAxisTitle, int xValue, float topValue, float bottomValue, ref List<BatchTextDrawItem> listStaticLabels, ref List<BatchTextDrawItem> listAxisLabels)
			{
				Alignment enumVertAlign;
				float fVertAlign;
				if (yAxisTitle.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
				{
					fVertAlign = topValue;
					enumVertAlign = Alignment.Far;
				}
				else if (yAxisTitle.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
				{
					// Center is the midpoint, so for example top 100 and bottom 500 give 300.
					fVertAlign = (topValue + bottomValue) / 2;
					enumVertAlign = Alignment.Center;
				}
				else if (yAxisTitle.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
				{
					fVertAlign = bottomValue;
					enumVertAlign = Alignment.Near;
				}
				else
				{
					// Any other vertical setting centers the title on the pixel of m_dAlignToValue
					// on axisY.
					fVertAlign = axisY.Value2Pixel(yAxisTitle.m_dAlignToValue);
					enumVertAlign = Alignment.Center;
				}

				int iHorizAlign;
				Alignment enumHorizAlign;
				if (yAxisTitle.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
				{
					// Left places the title the distance to the left of xValue, and Right places
					// it the same distance to the right.
					iHorizAlign = xValue - yAxisTitle.m_iDistanceFromAxis;
					enumHorizAlign = Alignment.Near;
				}
				else if (yAxisTitle.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
				{
					iHorizAlign = xValue;
					enumHorizAlign = Alignment.Center;
				}
				else //Right
				{
					iHorizAlign = xValue + yAxisTitle.m_iDistanceFromAxis;
					enumHorizAlign = Alignment.Far;
				}

				PointFloat pos = new PointFloat(iHorizAlign, (float)MathRoutines.RoundToInt(fVertAlign));

				AxisX axX;
				AxisY axY;

				if (yAxisTitle.m_bUseFreePositioning)
				{
					PointFloat pos2 = DrawBorderedFilledTextGetPosition(yAxisTitle, ref enumVertAlign, ref enumHorizAlign);

					pos.X = pos2.X;
					pos.Y = pos2.Y;
				}

				axX = yAxisTitle.userDefinedAxisX;
				// The title's own axis is used for Y, so the fallback to the first Y axis applies
				// only when axisY is null.
				axY = axisY;

				if (axX == null)
				{
					if (m_viewXY.m_listXAxes != null)
						axX = m_viewXY.m_listXAxes[0];
				}

				if (axY == null)
				{
					if (m_viewXY.m_listYAxes != null)
						axY = m_viewXY.m_listYAxes[0];
				}

				// Unlike the X-axis title, X is converted at pos.X itself with no half-width
				// offset.
				axX.PixelToValue((int)pos.X, out double vx, false);
				axY.PixelToValue(pos.Y, out double vy);
				yAxisTitle.m_valuePos = new PointDouble2D(vx, vy);

				BatchTextDrawItem items = new BatchTextDrawItem(axisY, yAxisTitle, yAxisTitle.m_strTitleText, pos, yAxisTitle.m_color, yAxisTitle.m_backColor, enumHorizAlign, enumVertAlign,
					yAxisTitle.m_dAngle, ref yAxisTitle.m_sizeF);

				listAxisLabels.Add(items);
				listStaticLabels.AddRange(yAxisTitle.m_shadow.GetShadowDrawItems(items));
				listStaticLabels.Add(items);

				return items;
			}

			#endregion

			#region DrawAxisRange

			/// <summary>
			/// Draws one scale-break gap of an X axis as a fill or as diagonal lines. A Line style
			/// draws nothing here, and other styles are logged. gapLeft holds the gap's left x and
			/// gapWidth its right x.
			/// </summary>
			private void DrawAxisRange(AxisX axisX, RotatedAxisInfo rotAxInfo, ScaleBreak scaleBreak)
			{
				float minorTickTopPos = m_viewXY.m_chartRectangle.Y;
				float minorTickBottomPos = m_viewXY.m_chartRectangle.Bottom;
				float gapLeft = 0;
				float gapWidth = 0;
				float gapSize = (float)scaleBreak.m_dGap;

				RectangleRD oldClippingArea = m_rd.GetClipRect();
				// Drawing is clipped to this area until the saved clip is restored at the end.
				RectangleRD newClippingArea = new RectangleRD(rdxkf, 0, rdxke - rdxkf - rdxkg - 2, (float)rdxkd);
				m_rd.SetClipRect(newClippingArea);

				if (rotAxInfo == null)
				{
					if (!axisX.m_bReversed)
					{
						// For a normal axis, the gap runs from the chart's left edge to the pixel
						// of the break end. For example, left 60 and end pixel 200 give size 140
						// and right edge 200.
						gapLeft = m_viewXY.m_chartRectangle.X;
						gapSize = (float)(axisX.Value2Pixel(scaleBreak.m_dEnd, false, null) - gapLeft);
						gapWidth = gapLeft + gapSize;
					}
					else
					{
						// For a reversed axis, the gap runs from the end pixel to one pixel inside
						// the chart's right edge.
						gapWidth = m_viewXY.m_chartRectangle.Right - 1;
						gapSize = (float)(gapWidth - axisX.Value2Pixel(scaleBreak.m_dEnd, false, null));
						gapLeft = gapWidth - gapSize;
					}
				}
				else if (axisX.m_bReversed)
				{
					// For a rotated axis, the gap is m_dGap pixels wide beside the rotated axis
					// rectangle. It lies left of the rectangle when reversed, and right of it, one
					// pixel narrower, otherwise.
					gapLeft = rotAxInfo.m_rectangle.Left - gapSize;
					gapWidth = rotAxInfo.m_rectangle.Left;
				}
				else
				{
					gapLeft = rotAxInfo.m_rectangle.Right;
					gapSize--;
					gapWidth = gapLeft + gapSize;
				}

				//Gap style Fill.
				if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
				{
					RectangleRD gapRect;
					gapRect = new RectangleRD();
					gapRect.X = gapLeft;
					gapRect.Width = gapSize;
					gapRect.Y = m_viewXY.m_chartRectangle.Y;
					gapRect.Height = m_viewXY.m_chartRectangle.Height - 1;

					// A fill is drawn only for a positive width.
					if (gapRect.Width > 0)
						DrawFill(gapRect, scaleBreak.m_fill, true, newClippingArea);
				}
				//Gap style DiagonalLineDown or DiagonalLineUp.
				else if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
				{
					float rasterSpacing = (float)scaleBreak.m_dDiagonalLineSpacing;
					// Lines start m_dGap above the chart top so the top corner is covered. For
					// example, top 10, gap 20, bottom 410 and spacing 10 give a start of -10 and
					// 43 segments, which is 86 points.
					float i = (float)(minorTickTopPos - scaleBreak.m_dGap);
					PointFloat[] points = new PointFloat[(int)((minorTickBottomPos - i) / rasterSpacing + 1f) * 2];

					if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
					{
						// Up lines start one gap size lower and rise by the gap size across the
						// gap, while Down lines fall.
						i += gapSize;
					}

					for (int j = 0; j < points.Length / 2; j++)
					{
						points[j * 2].X = gapLeft;
						points[j * 2].Y = i;
						points[j * 2 + 1].X = gapWidth;

						if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
							points[j * 2 + 1].Y = i + gapSize;
						else
							points[j * 2 + 1].Y = i - gapSize;

						i += rasterSpacing;
					}

					//Get line drawData.
					DrawData dd = m_rd.MakeLineDrawData(points, true, (float)scaleBreak.m_lineStyle.m_dWidth,
						scaleBreak.m_lineStyle.m_enumPattern, scaleBreak.m_lineStyle.m_iPatternScale,
						scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.userDefinedSharedLinePattern,
						scaleBreak.m_lineStyle.userDefinedBrush, false, false);

					// The drawing area is clamped to the chart rectangle, and the lines are drawn
					// clipped to it only when it still has positive width.
					if (m_viewXY.m_chartRectangle.Right < gapWidth) { gapWidth = m_viewXY.m_chartRectangle.Right; }
					if (gapLeft < m_viewXY.m_chartRectangle.Left) { gapLeft = m_viewXY.m_chartRectangle.Left; }

					if (gapLeft < gapWidth)
					{
						RectangleRD oldClipping = m_rd.GetClipRect();
						m_rd.SetClipRect(new RectangleRD(gapLeft, minorTickTopPos, gapWidth - gapLeft, minorTickBottomPos - minorTickTopPos - 1));
						m_rd.DrawWithDrawData(dd);
						m_rd.SetClipRect(oldClipping);
					}

					// The line draw data is disposed after its single use.
					DrawData.DisposeAndNull(ref dd);
				}
				else if (scaleBreak.m_style != AxisRangeGapStyle.Line)
				{
					SendLogMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format(Properties.Resources.MSG_NotImplemented, scaleBreak.m_style), "", false, null);
				}

				m_rd.SetClipRect(oldClippingArea);
			}

			#endregion

			#region SetAllLabelsRotated

			/// <summary>
			/// Formats min, max and each minor tick, and returns how many ticks apart labels must
			/// be so that they fit. The ref outputs end as the longest label text length and the
			/// tallest rotated label bounds height. The initial empty-text checks mean blank labels
			/// never count.
			/// </summary>
			private int SetAllLabelsRotated(AxisX axisX, double max, double min, string format, string countryCode, double[] minorTicks, int iMinorTicks,
				SharedFont font, MeasureStringDelegate measureStringDelegate, ref int labelStep_MaxLabelChars, ref int labelStep_labelMaxHeight)
			{
				int horizLabelStep_labelStep = 1;
				double labelValue;
				string labelText = axisX.FormatAxisValue(min, countryCode, format, true);
				bool wasSetLabelValue = false;
				bool horzLabelValueSettingAllowed = true;
				// The horizontal direction is passed so that heights are measured for labels
				// rotated by m_dLabelsAngle along a horizontal axis.
				Vector2 direction = new Vector2(1f, 0f);

				//Start.
				if (!string.IsNullOrEmpty(labelText))
				{
					labelStep_MaxLabelChars = labelText.Length;
					labelStep_labelMaxHeight = (int)Math.Ceiling(GeometryRoutines.RotatedRectangleBoundsHeight(measureStringDelegate(labelText, font), axisX.m_dLabelsAngle, direction)); //Calculation of Max height.

					wasSetLabelValue = true;
				}

				//End.
				labelText = axisX.FormatAxisValue(max, countryCode, format, true);

				if (!string.IsNullOrEmpty(labelText))
				{
					int tempHeight = Math.Max(labelStep_labelMaxHeight, (int)Math.Ceiling(GeometryRoutines.RotatedRectangleBoundsHeight(measureStringDelegate(labelText, font), axisX.m_dLabelsAngle, direction)));

					if (labelStep_labelMaxHeight < tempHeight)
						labelStep_labelMaxHeight = tempHeight;

					int labelLength = labelText.Length;

					if (labelStep_MaxLabelChars < labelLength)
					{
						labelStep_MaxLabelChars = labelLength;
					}

					wasSetLabelValue = true;
				}

				//Middle minor tick labels.
				for (int i = 0; i < iMinorTicks; i++)
				{
					labelValue = minorTicks[i];

					labelText = axisX.FormatAxisValue(labelValue, countryCode, format, true);

					if (!string.IsNullOrEmpty(labelText))
					{
						if (labelStep_MaxLabelChars < labelText.Length)
						{
							labelStep_MaxLabelChars = labelText.Length;
						}

						int tempLabelHeight = (int)Math.Ceiling(GeometryRoutines.RotatedRectangleBoundsHeight(measureStringDelegate(labelText, font), axisX.m_dLabelsAngle, direction));

						if (labelStep_labelMaxHeight < tempLabelHeight)
						{
							labelStep_labelMaxHeight = tempLabelHeight;
						}

						wasSetLabelValue = true;
					}
				}

				//Constrain label step count.
				if (wasSetLabelValue && horzLabelValueSettingAllowed)
				{
					//Try to find free space in axis for each axis label. Use height, because axis is horizontal.
					int workingAreaHeight = (rdxkc - rdxri - rdxrk + 2);

					// The label count is at least 1. For example, a working height of 200 and a
					// tallest label of 30 allow 6 labels, so 20 ticks give a step of 20 / 6 + 1 =
					// 4.
					int iPossibleVertLabels = workingAreaHeight / labelStep_labelMaxHeight;
					if (iPossibleVertLabels < 1)
						iPossibleVertLabels = 1;

					// The step stays 1 when every minor tick label fits.
					if (iPossibleVertLabels < iMinorTicks)
						horizLabelStep_labelStep = (iMinorTicks / iPossibleVertLabels) + 1;
				}

				return horizLabelStep_labelStep;
			}

			#endregion

			#region EnablePaletteRGBShader

			/// <summary>
			/// Loads each palette step's maximum value and color into indexed effect parameters,
			/// then sets the band count and commits. The shared steps are rebuilt first whenever
			/// their count differs from m_listSteps, where a null list counts as zero steps.
			/// </summary>
			private void EnablePaletteRGBShader(ValueRangePalette pp, bool applyOpacity)
			{
				int index = 0;

				//Synchronize shared steps with the palette steps.
				if (pp.userStepsShared.Count != (pp.m_listSteps == null ? 0 : pp.m_listSteps.Count))
				{
					pp.SetupSharedPalette();
				}

				for (int count = pp.userStepsShared.Count, i = 0; i < count; i++)
				{
					//Assign color.
					m_rd.CurrentEffectSetValue(EncodedStrings.Get(31382) + i.ToString() + EncodedStrings.Get(31593), (float)pp.userStepsShared[i].m_dMaxValue);
					ColorRD col = pp.userStepsShared[i].m_color;

					if (applyOpacity)
					{
						// With applyOpacity, alpha is halved using integer division, so for
						// example 255 becomes 127, while RGB stays unchanged.
						col = ColorRD.FromArgb((int)((col.A / 2)), ((int)col.R), ((int)col.G), ((int)col.B));
					}

					m_rd.CurrentEffectSetValue(EncodedStrings.Get(31607) + i.ToString() + EncodedStrings.Get(31593), col.toRawColor4());

					// index ends equal to the number of steps written, and it becomes the active
					// band count.
					index++;
				}

				//Set active bands.
				m_rd.CurrentEffectSetValue(EncodedStrings.Get(31565), index);

				//Apply new values to Mesh effect pass.
				m_rd.CurrentEffectCommitChanges();
			}

			#endregion

			#region EnablePalettedWireframeShader

			/// <summary>
			/// Loads wireframe palette bands only for WireframePalettedByValue and otherwise sets
			/// and commits nothing. Unlike EnablePaletteRGBShader, it does not resync the shared
			/// steps first.
			/// </summary>
			private void EnablePalettedWireframeShader(IntensitySeriesBase seriesSurface)
			{
				int index = 0;

				//Set palette for 'wireframe'.
				bool isPalettedByValue = false;

				if (seriesSurface.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue)
					isPalettedByValue = true;

				if (isPalettedByValue)
				{
					for (int count = seriesSurface.m_palette.userStepsShared.Count, i = 0; i < count; i++)
					{
						//Assign color.
						m_rd.CurrentEffectSetValue(EncodedStrings.Get(31524) + i.ToString() + EncodedStrings.Get(31495), (float)seriesSurface.m_palette.userStepsShared[i].m_dMaxValue);
						m_rd.CurrentEffectSetValue(EncodedStrings.Get(31493) + i.ToString() + EncodedStrings.Get(31495), seriesSurface.m_palette.userStepsShared[i].m_color.toRawColor4());

						index++;
					}

					//Set active bands.
					m_rd.CurrentEffectSetValue(EncodedStrings.Get(31515), index);

					//Apply new values to Mesh effect pass.
					m_rd.CurrentEffectCommitChanges();
				}
			}

			#endregion
		}

		#endregion
	}
