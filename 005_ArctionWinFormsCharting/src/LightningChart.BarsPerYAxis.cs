/*
 * Draws every bar series bound to the given X axis, working through the view's Y axes one at a
 * time. For each Y axis it collects the visible series bound to both axes. It then builds value
 * groups with khrpe and lays out bar rectangles through khrpd and khrpc into each series'
 * qqfug.elxsl list. After that it draws in three passes: shadows, then fills with unstacked
 * labels, then the labels of stacked bars, so those labels sit above every bar. Each pass saves
 * the current clip on dsvhe with oawkr and restores it with oawks afterwards, because all passes
 * share that clip state.
 */
using System;
using System.Collections.Generic;

using Arction.RenderingDefinitions;

using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : IChartNode, IChartNodeInt
	{
		/// <summary>
		/// graphRect bounds culling and clipping for bars, shadows and labels; viewport, when
		/// given, replaces the left margin and the dsuza right edge as the horizontal limits for
		/// labels.
		/// </summary>
		private void khsaq( AxisX xAxis, RectangleRD graphRect, eexgc viewport = null )
		{
			float segmentTop;
			float segmentHeight;

			// Layered is the default when the view has no axis layout object; only Stacked and
			// Segmented layouts enable segment clipping below.
			YAxesLayout layout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
				layout = m_viewXY.m_axisLayout.m_YAxesLayout;

			dsvhe.oawko(new RectangleRD(0f, 0f, dsuza, dsuyz), 0d, ColorRD.White, ColorRD.White, 0d);

			int yAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
			// Decides whether a series clip rectangle is set before or after its transform is
			// applied; the shadow pass and the fill pass both follow this same rule.
			bool clipBeforeTransform = dsvhd.fvyjy != eexem.ovuwo;

			for (int axisIndex = 0; axisIndex < yAxisCount; axisIndex++)
			{
				AxisY yAxis = m_viewXY.m_listYAxes[axisIndex];
				List<BarSeries> seriesList = new List<BarSeries>();
				// This axis' segment top and height; the label pass uses them to place
				// StackSegmentTop and StackSegmentBottom labels.
				yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

				int maxValueCount = 0;
				// Pixel coordinate of value 0 on the X axis, handed to khrpc for the bar layout.
				float zeroCoord = xAxis.ValueToCoord(0d, true);
				bool skipSeries = false;

				// collect the visible bar series bound to this axis pair
				int barSeriesCount = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;
				for (int seriesIndex = 0; seriesIndex < barSeriesCount; seriesIndex++)
				{
					BarSeries series = m_viewXY.m_listBarSeries[seriesIndex];
					// Invisible series are skipped before the axis checks, so an invalid axis
					// index on a hidden series never throws.
					if (!series.m_bVisible)
						continue;

					if (series != null)
						series.ylogk(m_viewXY);

					// A visible series with an invalid X axis index throws here on the first Y
					// axis pass, even if the series belongs to another X axis.
					if (!m_viewXY.lfmzi(series))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(53456), false);

					if (!ReferenceEquals(series.qqffl, xAxis))
						continue;

					// The Y axis index is only validated for series already matched to this X
					// axis.
					if (!m_viewXY.lfmzj(series))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(53278), false);

					if (!ReferenceEquals(series.qqffm, yAxis))
						continue;

					series.qqhfq(ref skipSeries);
					if (!skipSeries)
					{
						// Clears the previous frame's bar rectangles so the layout calls below can
						// fill them again; maxValueCount ends as the longest value array, so
						// series with 3 and 5 values give 5.
						series.qqfug.elxsl.Clear();
						seriesList.Add(series);
						int valueCount = series.m_aValues.Length;
						if (valueCount > maxValueCount)
							maxValueCount = valueCount;
					}
				}

				List<eexfl> groups = new List<eexfl>();
				// khrpe fills groups and returns their count; the list is kept on the Y axis as
				// qqguy.
				int groupCount = khrpe(seriesList, maxValueCount, ref groups);
				yAxis.qqguy = groups;

				// Bottom of the plot in pixels; for example, a height of 600 with a bottom margin
				// of 40 gives 560.
				int bottomCoord = dsuyz - m_viewXY.m_iMarginBottom;
				int layoutOffset = khrpd(yAxis, groupCount, groups, bottomCoord);
				khrpc(xAxis, yAxis, groupCount, zeroCoord, groups, layoutOffset, viewport);

				// Both are reset first so that a Y axis with no groups leaves them null instead of
				// holding groups from an earlier axis.
				xAxis.qqgth = null;
				xAxis.qqgti = null;
				if (groups.Count > 0)
				{
					xAxis.qqgth = groups[0];
					xAxis.qqgti = groups[groups.Count - 1];
				}

				float clipLeft = graphRect.Left;
				float clipRight = graphRect.Right;
				float clipTop = graphRect.Top;
				float clipBottom = graphRect.Bottom;

				int seriesCount = seriesList.Count;

				// shadows
				for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
				{
					BarSeries series = seriesList[seriesIndex];
					int barCount = series.qqfug.elxsl.Count;
					series.qqffm.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

					eexkt transform = null;
					if (series.qqgdk != null)
						transform = khsbg(series, xAxis.m_dMinimum, xAxis.m_dMaximum, segmentTop, segmentHeight);

					// Without a visible shadow, qqfuf is cleared and the transform is disposed
					// before skipping, because nothing is drawn for this series.
					if (!series.m_shadow.m_bVisible)
					{
						series.qqfuf = null;
						if (transform != null)
							transform.Dispose();
						continue;
					}

					RectangleRD previousClip = dsvhe.oawkr();
					RectangleRD[] shadowRects = new RectangleRD[barCount];
					var shadowOffset = series.m_shadow.m_offset;

					for (int barIndex = 0; barIndex < barCount; barIndex++)
					{
						RectangleRD bar = series.qqfug.elxsl[barIndex];

						// The culling test widens each bar by its shadow offset; a bar with Right
						// at 95, an X offset of 5 and clipLeft at 98 gives max(100, 95) = 100,
						// which is not below 98, so the shadow is kept.
						bool outsideClip = Math.Max(bar.Right + shadowOffset.m_iX, bar.Right) < clipLeft
							|| clipRight < Math.Min(bar.Left, bar.Left + shadowOffset.m_iX)
							|| Math.Max(bar.Bottom, bar.Bottom + shadowOffset.m_iY) < clipTop
							|| clipBottom < Math.Min(bar.Top, bar.Top + shadowOffset.m_iY);

						if (!outsideClip)
						{
							shadowRects[barIndex].X = bar.X + shadowOffset.m_iX;
							shadowRects[barIndex].Y = bar.Y + shadowOffset.m_iY;
							shadowRects[barIndex].Width = bar.Width;
							shadowRects[barIndex].Height = bar.Height;
						}
						else
						{
							// A culled shadow keeps its array slot with zero width, so indices
							// stay aligned with the bars.
							shadowRects[barIndex].Width = 0f;
						}
					}

					ColorRD shadowColor = series.m_shadow.qqfef;
					eexkt shadowShape = dsvhe.oawkx(shadowRects, shadowColor, shadowColor, default(Arction.RenderingDefinitions.Direction), 0f, shadowColor);

					RectangleRD shadowClip;
					// Shadows are limited to the segment only in Stacked layout, while fills and
					// labels also accept Segmented.
					if (series.m_bLimitYToStackSegment && layout == YAxesLayout.Stacked)
					{
						RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
						segmentRect.Intersect(graphRect);
						shadowClip = segmentRect;
					}
					else
					{
						shadowClip = graphRect;
					}

					if (clipBeforeTransform)
						dsvhe.oawks(shadowClip);

					if (transform != null)
					{
						dsvhe.oawka(transform);
						dsvhe.oawjz();
					}

					if (!clipBeforeTransform)
						dsvhe.oawks(shadowClip);

					dsvhe.oawke(shadowShape, true);
					// Restores the clip that was current before this series' shadow.
					dsvhe.oawks(previousClip);
					if (transform != null)
						transform.Dispose();
				}

				// fills and labels
				List<List<BatchTextDrawItem>> deferredTexts = new List<List<BatchTextDrawItem>>();
				// These four lists run parallel to deferredTexts; each deferred label adds exactly
				// one entry to each list.
				List<BarSeries> deferredSeries = new List<BarSeries>();
				List<RectangleRD> deferredLabelRects = new List<RectangleRD>();
				List<RectangleRD> deferredRestoreClips = new List<RectangleRD>();
				List<bool> deferredRestore = new List<bool>();

				for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
				{
					BarSeries series = seriesList[seriesIndex];
					float seriesSegmentTop;
					series.qqffm.GetGraphSegmentTopAndHeight(out seriesSegmentTop, out segmentHeight);

					eexkt transform = null;
					if (series.qqgdk != null)
						transform = khsbg(series, xAxis.m_dMinimum, xAxis.m_dMaximum, seriesSegmentTop, segmentHeight);

					RectangleRD previousClip = dsvhe.oawkr();
					bool highlighted = series.IsHighlighted();
					if (highlighted)
						series.qqffq.CalculateGradient(ColorRD.Black, 50d);
					// The highlight flag is stored on the series, and the border gradient is
					// darkened by 50 towards black.
					series.qqfem = highlighted;

					bool limitToSegment = series.m_bLimitYToStackSegment
						&& (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented);
					RectangleRD segmentArea = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);

					int barCount = series.qqfug.elxsl.Count;
					if (0 < barCount)
					{
						// Ensures there is one per-bar fill for each bar rectangle; missing fills
						// are created from the series fill through Fill.laajl.
						while (series.qqfug.elxsn.Count < barCount)
							series.qqfug.elxsn.Add(Fill.laajl(series.m_fill, true));

						if (series.qqfug.elxsn.Count > series.qqfug.elxsl.Count)
						{
							for (int extra = series.qqfug.elxsl.Count; extra < series.qqfug.elxsn.Count; extra++)
								series.timqf(series.qqfug.elxsl.Count, series.qqfug.elxsn.Count - series.qqfug.elxsl.Count);
						}

						int fillCount = series.qqfug.elxsn.Count;
						// The series fill colors are captured so the per-bar fills can be restored
						// after a highlighted draw.
						ColorRD fillColor = series.m_fill.qqfef;
						ColorRD gradientColor = series.m_fill.qqfej;
						ColorRD bitmapTint = series.m_fill.m_bitmapFill.qqfdt;
						GradientFill gradientType = series.m_fill.m_enumGradientFillType;

						if (highlighted)
						{
							if (series.m_mouseHighlight == Highlight.Blink)
							{
								// dsuyx advances once per highlighted draw in Blink mode, and each
								// per-bar fill is blended 50 percent towards dsuyf.
								dsuyx++;
								for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
								{
									series.qqfug.elxsn[fillIndex].qqfef = fillColor.CalculateGradient(dsuyf, 50d);
									series.qqfug.elxsn[fillIndex].qqfej = gradientColor.CalculateGradient(dsuyf, 50d);
									series.qqfug.elxsn[fillIndex].m_bitmapFill.qqfdt = bitmapTint.CalculateGradient(dsuyf, 50d);
									series.qqfug.elxsn[fillIndex].m_enumGradientFillType = gradientType;
								}
							}
							else if (series.m_mouseHighlight == Highlight.Simple)
							{
								for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
								{
									// Simple highlight blends each per-bar fill color 50 percent
									// towards the default simple highlight gradient color.
									series.qqfug.elxsn[fillIndex].qqfef = fillColor.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient), 50d);
									series.qqfug.elxsn[fillIndex].qqfej = gradientColor.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient), 50d);
									series.qqfug.elxsn[fillIndex].m_bitmapFill.qqfdt = bitmapTint.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient), 50d);
									series.qqfug.elxsn[fillIndex].m_enumGradientFillType = gradientType;
								}
							}
						}

						RectangleRD fillClip;
						if (limitToSegment)
						{
							fillClip = segmentArea;
							fillClip.Intersect(graphRect);
						}
						else
						{
							fillClip = graphRect;
						}

						if (clipBeforeTransform)
							dsvhe.oawks(fillClip);

						if (transform != null)
						{
							dsvhe.oawka(transform);
							dsvhe.oawjz();
						}

						if (!clipBeforeTransform)
							dsvhe.oawks(fillClip);

						// Draws every bar rectangle with its matching per-bar fill, using the
						// series border width and border fill.
						khsas(series.qqfug.elxsl, series.qqfug.elxsn, 0, (float)series.m_dBorderWidth, series.qqffq, false);

						// Writes the captured colors back after drawing, so the highlight tint
						// does not build up over later frames.
						if (highlighted)
						{
							series.m_fill.qqfef = fillColor;
							series.m_fill.qqfej = gradientColor;
							for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
							{
								series.qqfug.elxsn[fillIndex].qqfef = fillColor;
								series.qqfug.elxsn[fillIndex].qqfej = gradientColor;
								series.qqfug.elxsn[fillIndex].m_bitmapFill.qqfdt = bitmapTint;
							}
						}
					}
					// The transform is released before the labels, so labels are positioned
					// without it.
					if (transform != null)
						transform.Dispose();

					for (int barIndex = 0; barIndex < barCount; barIndex++)
					{
						RectangleRD bar = series.qqfug.elxsl[barIndex];
						// Bars narrower than one pixel get no label.
						if (bar.Width < 1f)
							continue;

						// elxso maps a bar to its value index; a negative entry means the bar
						// index is used directly.
						int valueIndex = series.qqfug.elxso[barIndex];
						if (valueIndex < 0)
							valueIndex = barIndex;

						var labels = series.m_labelStyle;
						string text = series.m_aValues[valueIndex].Text;
						// A label needs a visible label style and non-empty value text.
						if (!labels.m_bVisible || text == null || text.Length <= 0)
							continue;

						double value = series.m_aValues[valueIndex].Value;
						Alignment horizontalAlignment = Alignment.Center;
						Alignment verticalAlignment = Alignment.Center;
						int labelX = 0;
						float labelY = 0f;
						bool clipToSegment = false;

						bool outerBorder = labels.m_border.m_style == BorderType.Outer;
						// An Outer border pushes the label further away by the border width, as a
						// float vertically and as an int horizontally.
						float borderY = outerBorder ? (float)labels.m_border.m_dWidth : 0f;
						int borderX = outerBorder ? (int)labels.m_border.m_dWidth : 0;

						// vertical position
						bool alignToEdge = true;
						bool topEdge = false;
						if (labels.m_enumVertAlign == BarsTitleVerticalAlign.BarTop)
						{
							labelY = MathRoutines.RoundToInt(bar.Y);
							topEdge = true;
						}
						else if (labels.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
						{
							labelY = MathRoutines.RoundToInt(bar.Y + bar.Height / 2f);
							verticalAlignment = Alignment.Center;
							alignToEdge = false;
						}
						else if (labels.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
						{
							labelY = MathRoutines.RoundToInt(bar.Y + bar.Height);
						}
						else if (labels.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
						{
							clipToSegment = true;
							labelY = segmentTop;
							topEdge = true;
						}
						else if (labels.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
						{
							clipToSegment = true;
							labelY = segmentTop + segmentHeight;
						}
						else
						{
							alignToEdge = false;
						}

						if (alignToEdge)
						{
							// When the anchored edge matches the outside setting, the label is
							// Near and moves up; for example, with BarTop outside, bar.Y of 120, a
							// distance of 4 and a border of 1, labelY becomes 115.
							if (topEdge == labels.m_bOutside)
							{
								verticalAlignment = Alignment.Near;
								labelY = labelY - labels.m_iDistance - borderY;
							}
							else
							{
								verticalAlignment = Alignment.Far;
								labelY = labelY + labels.m_iDistance + borderY;
							}
						}

						// horizontal position
						bool deferLabel = false;
						if (labels.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
						{
							labelX = MathRoutines.RoundToInt(bar.X + bar.Width / 2f);
							horizontalAlignment = Alignment.Center;
						}
						else
						{
							bool alignLeft = labels.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft;
							bool alignRight = labels.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight;
							bool reversed = series.qqffl.m_bReversed;
							bool leftEdge;

							// Without stacking, the anchored edge also depends on the value sign
							// and axis reversal; BarLeft on an axis that isn't reversed uses the
							// left edge for 0 or more and the right edge for negative values.
							if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
							{
								leftEdge = (alignLeft && !reversed && 0d <= value)
									|| (alignLeft && reversed && value < 0d)
									|| (alignRight && reversed && 0d <= value)
									|| (alignRight && !reversed && value < 0d);
							}
							else
							{
								// With stacking, the sign is ignored and the label is deferred to
								// the final pass, so later series' bars cannot cover it.
								leftEdge = (alignLeft && !reversed) || (alignRight && reversed);
								deferLabel = true;
							}

							labelX = leftEdge
								? MathRoutines.RoundToInt(bar.X)
								: MathRoutines.RoundToInt(bar.X + bar.Width);

							// Same rule as the vertical one: when the chosen edge matches the
							// outside setting, the label becomes Near and moves left by distance
							// plus border.
							if (leftEdge == labels.m_bOutside)
							{
								horizontalAlignment = Alignment.Near;
								labelX = labelX - labels.m_iDistance - borderX;
							}
							else
							{
								horizontalAlignment = Alignment.Far;
								labelX = labelX + labels.m_iDistance + borderX;
							}
						}

						labelX += labels.m_offset.m_iX;
						labelY += labels.m_offset.m_iY;

						// The clip to restore after the label defaults to dsvhi; only
						// segment-aligned labels save the current clip instead.
						RectangleRD restoreClip = dsvhi;
						if (clipToSegment)
							restoreClip = dsvhe.oawkr();

						List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();
						// Labels are drawn at 90 percent of the label style font size.
						SharedFont font = new SharedFont(labels.qqfeg, labels.qqfeg.Size * 0.9f);
						// qqfth is temporarily replaced by the measured text rectangle and
						// restored only when the label was not culled.
						RectangleRD savedTextRect = labels.qqfth;
						labels.qqfth = dsvcm.Invoke(text, font);

						BatchTextDrawItem textItem = new BatchTextDrawItem(series, null, text, new PointFloat(labelX, labelY), font, labels.qqfef, horizontalAlignment, verticalAlignment, labels.m_dAngle, ref labels.qqfth);
						textItem.m_rectFTextMeasured = dsvcm.Invoke(text, font);

						PointFloat labelCenter = khroz(textItem, dsvcm);
						// Rectangle of the label's measured size, centered on the point that khroz
						// computes for the text item.
						RectangleRD labelRect = new RectangleRD(labelCenter.X - labels.qqfth.Width / 2f,
																labelCenter.Y - labels.qqfth.Height / 2f,
																labels.qqfth.Width,
																labels.qqfth.Height);

						float rightLimit = dsuza;
						float leftLimit = m_viewXY.m_iMarginLeft;
						if (viewport != null)
						{
							leftLimit = viewport.acfol.Left;
							rightLimit = viewport.acfol.Right;
						}

						// Culls labels that lie past the horizontal limits or fully above or below
						// graphRect.
						bool outsideView = labelRect.Right < 0f
							|| rightLimit < labelRect.Left
							|| labelRect.Left < leftLimit
							|| labelRect.Bottom < clipTop
							|| clipBottom < labelRect.Top;

						if (!outsideView)
						{
							if (deferLabel)
							{
								deferredSeries.Add(series);
								deferredLabelRects.Add(labelRect);
								deferredRestoreClips.Add(restoreClip);
								deferredRestore.Add(clipToSegment);
							}
							else
							{
								if (limitToSegment)
								{
									RectangleRD labelClip = segmentArea;
									labelClip.Intersect(labelRect);
									dsvhe.oawks(labelClip);
								}
								else
								{
									dsvhe.oawks(labelRect);
								}

								// Draws the label background, centered at (0.5, 0.5) of labelRect,
								// with the label fill, angle and border.
								khsbq(labelRect, new PointFloat(0.5f, 0.5f), labels.m_fill, !labels.m_bOutside, m_viewXY.qqfll, labels.m_dAngle, labels.m_border.m_style, (float)labels.m_border.m_dWidth, labels.m_border.qqfdz, labels.m_border.qqfea);
							}

							// Shadow text items are added before the text, so the text is drawn
							// over its shadow.
							if (labels.m_shadow != null)
								textItems.AddRange(labels.m_shadow.aqajm(textItem));
							textItems.Add(textItem);

							if (deferLabel)
							{
								deferredTexts.Add(textItems);
							}
							else
							{
								if (limitToSegment)
								{
									RectangleRD textClip = segmentArea;
									textClip.Intersect(graphRect);
									dsvhe.oawks(textClip);
								}
								else
								{
									dsvhe.oawks(graphRect);
								}

								dsvhe.oawkq(textItems);
							}

							labels.qqfth = savedTextRect;
						}

						if (clipToSegment)
							dsvhe.oawks(restoreClip);
					}

					dsvhe.oawks(previousClip);
					// Releases draw data only after this series' fills and labels have been drawn.
					series.FreeDrawData(false);
				}

				// labels of stacked bars are drawn on top of all bars
				if (0 < deferredSeries.Count)
				{
					int deferredCount = deferredSeries.Count;
					for (int deferredIndex = 0; deferredIndex < deferredCount; deferredIndex++)
					{
						BarSeries series = deferredSeries[deferredIndex];
						// Resolves the Y axis again if it is missing; if it stays null, segmentTop
						// and segmentHeight keep their previous values.
						if (series.qqffm == null)
							series.ylogk(m_viewXY);
						if (series.qqffm != null)
							series.qqffm.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

						RectangleRD labelRect = deferredLabelRects[deferredIndex];
						List<BatchTextDrawItem> textItems = deferredTexts[deferredIndex];
						bool restore = deferredRestore[deferredIndex];
						RectangleRD restoreClip = deferredRestoreClips[deferredIndex];
						var labels = series.m_labelStyle;

						// Applies the same segment clipping rule as immediate labels, and the
						// background and text are drawn in the same order.
						bool limitToSegment = series.m_bLimitYToStackSegment
							&& (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented);

						if (limitToSegment)
						{
							RectangleRD labelClip = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
							labelClip.Intersect(labelRect);
							dsvhe.oawks(labelClip);
						}
						else
						{
							dsvhe.oawks(labelRect);
						}

						khsbq(labelRect, new PointFloat(0.5f, 0.5f), labels.m_fill, !labels.m_bOutside, m_viewXY.qqfll, labels.m_dAngle, labels.m_border.m_style, (float)labels.m_border.m_dWidth, labels.m_border.qqfdz, labels.m_border.qqfea);

						if (limitToSegment)
						{
							RectangleRD textClip = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
							textClip.Intersect(graphRect);
							dsvhe.oawks(textClip);
						}
						else
						{
							dsvhe.oawks(graphRect);
						}

						dsvhe.oawkq(textItems);

						// Restores the clip saved for a segment-aligned label once its deferred
						// text has been drawn.
						if (restore)
							dsvhe.oawks(restoreClip);
					}
				}
			}
		}
	}
}
