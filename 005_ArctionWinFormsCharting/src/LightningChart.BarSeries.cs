/*
 * Draws the bar series that belong to one X axis. For each Y axis it gathers the visible series
 * bound to that X/Y pair, lays out their rectangles through khrpe, khrpd and khrpc, and then
 * renders in passes through m_rd: shadows for all collected series, then each series' fills and
 * value labels, then a last pass for labels queued in non side-by-side stacking. Every pass
 * changes m_rd's clip rectangle and, when a series has qqgdk set, its stencil, and puts them back
 * afterwards. An optional viewArea replaces the X range given to khrud and the horizontal bounds
 * used to drop labels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Linq;
using System.Xml.Linq;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting
{
public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
{
	#region KHRYI

	/// <summary>
	/// The Y axes in m_viewXY.m_listYAxes are processed one at a time. The series list is rescanned
	/// for each Y axis, so a series is drawn only in the iteration of the Y axis it is bound to.
	/// </summary>
	private void khryi(AxisX xAxis, RectangleRD gc_rectangleAsClip, bool bRedrawGrid, eexgc viewArea = null)
	{
		// dMin and dMax start as the axis range. A non-null viewArea overrides them. They are only
		// passed on to khrud when a series builds its oldclip.
		double dMin = xAxis.m_dMinimum;
		double dMax = xAxis.m_dMaximum;
		if (viewArea != null)
		{
			dMin = viewArea.acfog;
			dMax = viewArea.acfoh;
		}

		// Layered is the default when no axis layout object exists. Only the Stacked and Segmented
		// layouts turn on the per-segment clipping used below.
		YAxesLayout eYAxesLayout = YAxesLayout.Layered;
		if (m_viewXY.m_axisLayout != null)
		{
			eYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
		}

		// A null Y-axis list counts as zero axes, so nothing is drawn.
		int yAxesCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
		for (int yi = 0; yi < yAxesCount; yi++)
		{
			AxisY y = m_viewXY.m_listYAxes[yi];

			// Series are added in m_listBarSeries order, and that order is also the drawing order
			// of shadows, fills and labels.
			List<BarSeries> bars = new List<BarSeries>();

			float gsTop;
			float gsHeight;
			// gsTop and gsHeight describe this Y axis' graph segment. The shadow pass reassigns
			// them per series, but every collected series has this same Y axis, so the values stay
			// the same.
			y.GetGraphSegmentTopAndHeight(out gsTop, out gsHeight);

			int nMaxPoints = 0;
			float axis0 = xAxis.mhwpr(0, false, null);
			// The flag is passed by reference to qqhfq for each series of this Y axis and is not
			// reset between them. Its value after one series therefore carries into the next
			// series' check.
			bool bTextOutOfBounds = false;


			int barSeriesCount = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;
			for (int bi = 0; bi < barSeriesCount; bi++)
			{
				BarSeries b = m_viewXY.m_listBarSeries[bi];

				if (b.m_bVisible)
				{
					if (b != null)  b.ylogk(m_viewXY);

					// The X-axis lookup is checked for every visible series, including series
					// bound to other X axes. A failure throws a ChartException.
					if (!m_viewXY.lfmzi(b)) throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Axis X is not found for the BarSeries. Make sure that the Axis X is added to the view through the ViewXY.XAxes -collection and index of the Axis X is set correctly.", false);
					// Only series whose qqffl is this xAxis continue. The Y-axis check below runs
					// only for those series.
					if (b.qqffl == xAxis)
					{
						if (!m_viewXY.lfmzj(b)) throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Axis Y is not found for the BarSeries. Make sure that the Axis Y is added to the view through the ViewXY.YAxes -collection and index of the Axis Y is set correctly.", false);

						if (b.qqffm == y)
						{
							// A series with null m_aValues is skipped entirely. It gets no
							// rectangles and no labels.
							if (b.m_aValues != null)
							{
								b.qqhfq(ref bTextOutOfBounds);
								if (!bTextOutOfBounds)
								{
									bars.Add(b);

									// When the grid is redrawn, timqe runs and the series'
									// rectangle list elxsl and value-index list elxso are emptied
									// before layout.
									if (bRedrawGrid)
									{
										b.timqe(gc_rectangleAsClip);
										if (b.qqfug != null)
										{
											b.qqfug.elxsl.Clear();
											b.qqfug.elxso.Clear();
										}
									}
									// nMaxPoints becomes the largest value count among the
									// collected series. For example, series with 5 and 8 values
									// give 8.
									int cnt2 = b.m_aValues.Length;
									if (cnt2 > nMaxPoints) nMaxPoints = cnt2;
								}
							}
						}
					}
				}
			}

			//Layout
			List<eexfl> listAllBarRectangles = new List<eexfl>();
			// khrpe receives the collected series and nMaxPoints, fills listAllBarRectangles by
			// reference and returns nStackCountInSegment. khrpd and khrpc then use both results.
			int nStackCountInSegment = khrpe(bars, nMaxPoints, ref listAllBarRectangles);

			// The rectangle list is stored on the Y axis, so it stays reachable after this method
			// returns.
			y.qqguy = listAllBarRectangles;

			// axisStart is dsuyz minus the view's bottom margin.
			int axisStart = dsuyz - m_viewXY.m_iMarginBottom;
			int stackSegment = khrpd(y, nStackCountInSegment, listAllBarRectangles, axisStart);

			khrpc(xAxis, y, nStackCountInSegment, axis0, listAllBarRectangles, stackSegment, viewArea);

			// Both fields are reset on every Y-axis iteration. The values left after the loop
			// therefore come from the last Y axis processed, and an empty list leaves both null.
			xAxis.qqgth = null;
			xAxis.qqgti = null;
			if (listAllBarRectangles.Count > 0)
			{
				xAxis.qqgth = listAllBarRectangles[0];
				xAxis.qqgti = listAllBarRectangles[listAllBarRectangles.Count - 1];
			}

			if (bars.Count > 0)
			{
				// These five lists are parallel, one entry per deferred label. The same index bi
				// must address all of them, so entries are only ever appended together.
				List<List<BatchTextDrawItem>> bars_labels = new List<List<BatchTextDrawItem>>();
				List<BarSeries> label_bars = new List<BarSeries>();
				List<RectangleRD> label_background_rectangles = new List<RectangleRD>();
				List<RectangleRD> label_clip_rectangles = new List<RectangleRD>();
				List<bool> limit_close_to_stack_segment_rectangles = new List<bool>();

				float gc_left = gc_rectangleAsClip.Left;
				float gc_right = gc_rectangleAsClip.Right;
				float gc_top = gc_rectangleAsClip.Top;
				float gc_bottom = gc_rectangleAsClip.Bottom;

				float barsSeriesCount = bars.Count;
				for (int bi = 0; bi < barsSeriesCount; bi++)
				{
					BarSeries b = bars[bi];
					// timqe is called again with the clip rectangle before the series' rectangle
					// list qqfug is read.
					b.timqe(gc_rectangleAsClip);
					if (b.qqfug == null)
					{
						// A null qqfug returns from the whole method. The remaining series and all
						// later Y axes are not drawn in this call.
						return;
					}
					int currentPointCount3 = b.qqfug.elxsl.Count;

					//Datapoint rectangles
					b.qqffm.GetGraphSegmentTopAndHeight(out gsTop, out gsHeight);
					DrawData oldclip = null;
					// drawOutside is true when qqgdk is set. In that case khrud builds oldclip
					// from the X range and the segment. Otherwise qqgdl is cleared.
					bool drawOutside = b.qqgdk != null;
					if (drawOutside)
					{
						oldclip = khrud(b, dMin, dMax, gsTop, gsHeight);
					}
					else
					{
						b.qqgdl = null;
					}

					//Shadow
					if (b.m_shadow.m_bVisible)
					{
						// The current clip is saved and restored after the shadow is drawn, so the
						// fill pass starts from the same clip state.
						RectangleRD oldClip = m_rd.GetClipRect();
						m_rd.SetClipRect(gc_rectangleAsClip);

						RectangleRD[] shadowBrs = new RectangleRD[currentPointCount3];

						for (int dpi = 0; dpi < currentPointCount3; dpi++)
						{
							RectangleRD r = b.qqfug.elxsl[dpi];
							// The test checks the union of the bar and its offset shadow against
							// the clip bounds. For example, a bar spanning X 100–120 with X offset
							// 4 covers 100–124. With gc_left 130, that shadow is skipped.
							if (!(Math.Max(r.Right + b.m_shadow.m_offset.m_iX, r.Right) < gc_left ||
									gc_right < Math.Min(r.Left, r.Left + b.m_shadow.m_offset.m_iX) ||
									Math.Max(r.Bottom, r.Bottom + b.m_shadow.m_offset.m_iY) < gc_top ||
									gc_bottom < Math.Min(r.Top, r.Top + b.m_shadow.m_offset.m_iY)))
							{

								shadowBrs[dpi].X = r.X + b.m_shadow.m_offset.m_iX;
								shadowBrs[dpi].Y = r.Y + b.m_shadow.m_offset.m_iY;
								shadowBrs[dpi].Width = r.Width;
								shadowBrs[dpi].Height = r.Height;
							}
							else
							{
								// A zero width marks a skipped shadow. The entry stays in the
								// array, so indices still match elxsl.
								shadowBrs[dpi].Width = 0;
							}
						}

						// The previous shadow draw data is disposed before being replaced. The new
						// data stays on qqfuf until the next draw.
						DrawData.Dispose(b.qqfuf);
						b.qqfuf = m_rd.MakeRectListDrawData(shadowBrs, b.m_shadow.qqfef, b.m_shadow.qqfef, 0, 0, b.m_shadow.qqfef);
						// With Stacked or Segmented layout and m_bLimitYToStackSegment set, the
						// clip spans the full plot width but only the segment's height,
						// intersected with the plot area.
						if (b.m_bLimitYToStackSegment && (eYAxesLayout == YAxesLayout.Stacked || eYAxesLayout == YAxesLayout.Segmented))
						{
							RectangleRD r = new RectangleRD(gc_left, gsTop, gc_rectangleAsClip.Width, gsHeight);
							r.Intersect(gc_rectangleAsClip);
							m_rd.SetClipRect(r);

							if (drawOutside)
							{
								// The stencil is filled with the clip area and then has oldclip's
								// shape cleared from it before the shadow is drawn.
								DrawData oneClrWhite = m_rd.MakeRectListDrawData(new RectangleRD[] { r }, ColorRD.White, ColorRD.White, 0, 0, ColorRD.White);
								m_rd.DrawDataAsStencil(oneClrWhite);
								m_rd.ClearDataFromStencil(oldclip);
								DrawData.Dispose(oneClrWhite);
							}
						}
						else
						{
							m_rd.SetClipRect(gc_rectangleAsClip);
							if (drawOutside)
							{
								DrawData oneClrWhite = m_rd.MakeRectListDrawData(new RectangleRD[] { gc_rectangleAsClip }, ColorRD.White, ColorRD.White, 0, 0, ColorRD.White);
								m_rd.DrawDataAsStencil(oneClrWhite);
								m_rd.ClearDataFromStencil(oldclip);
								DrawData.Dispose(oneClrWhite);
							}
						}

						m_rd.DrawWithDrawData(b.qqfuf);
						m_rd.SetClipRect(oldClip);
					}
					else
					{
						b.qqfuf = null;
					}
					// The stencil is disabled and oldclip disposed for each series, because each
					// series builds its own oldclip.
					if (drawOutside) m_rd.DisableStencil();
					DrawData.Dispose(oldclip);
				}

				for (int bi = 0; bi < barsSeriesCount; bi++)
				{
					BarSeries b = bars[bi];

					//Datapoint rectangles
					float yTop, yHeight;
					b.qqffm.GetGraphSegmentTopAndHeight(out yTop, out yHeight);
					DrawData oldclip = null;
					bool drawOutside = b.qqgdk != null;
					if (drawOutside)
					{
						oldclip = khrud(b, dMin, dMax, yTop, yHeight);
					}
					else
					{
						b.qqgdl = null;
					}

					RectangleRD origClip = m_rd.GetClipRect();

					bool highlight = b.IsHighlighted();
					if (highlight)
					{
						b.qqffq.CalculateGradient(ColorRD.Black, 50);
					}

					// qqfem records whether the series was drawn highlighted in this pass.
					b.qqfem = highlight;
					int currentPointCount3 = b.qqfug.elxsl.Count;
					if (0 < currentPointCount3)
					{
						ColorRD textureFillColor = ColorRD.White;
						// For the bitmap fill styles, a texture index below zero or a disposed
						// texture causes the texture to be recreated from qqfdy with the image
						// alpha.
						if ((b.m_fill.m_enumStyle == RectFillStyle.Bitmap || b.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) && b.m_fill.m_bitmapFill != null)
						{
							textureFillColor = b.m_fill.m_bitmapFill.qqfdt;
							if (b.m_fill.m_bitmapFill.m_image != null && (b.m_fill.m_bitmapFill.qqfdx < 0 || m_rd.IsTextureDisposed(b.m_fill.m_bitmapFill.qqfdx)))
							{
								//recreate texture
								b.m_fill.m_bitmapFill.qqfdx = m_rd.CreateTexture(b.m_fill.m_bitmapFill.qqfdy, b.m_fill.m_bitmapFill.m_iImageAlpha);
							}
						}
						while (b.qqfug.elxsn.Count < currentPointCount3) b.qqfug.elxsn.Add(Fill.laajl(b.m_fill, true));

						// When fills outnumber rectangles, timqf is called with the rectangle
						// count as the start and the surplus as the count.
						if (b.qqfug.elxsn.Count > b.qqfug.elxsl.Count)
						{
							for (int fi = b.qqfug.elxsl.Count; fi < b.qqfug.elxsn.Count; fi++)
								b.timqf(b.qqfug.elxsl.Count, b.qqfug.elxsn.Count - b.qqfug.elxsl.Count);
						}

						int fillCount = b.qqfug.elxsn.Count;

						// The series' own fill colors are saved here. The per-rectangle fills are
						// tinted for highlighting and then reset to these values.
						ColorRD originalGradientColor1 = b.m_fill.qqfef;
						ColorRD originalGradientColor2 = b.m_fill.qqfej;
						GradientFill oriTyp = b.m_fill.m_enumGradientFillType;

						if (highlight)
						{
							if (b.m_mouseHighlight == Highlight.Blink)
							{
								// dsuyx is incremented on each blinking draw, and the fill colors
								// are blended 50 with dsuyf.
								dsuyx++;

								for (int fi = 0; fi < fillCount; fi++)
								{
									b.qqfug.elxsn[fi].qqfef = originalGradientColor1.CalculateGradient(dsuyf, 50);
									b.qqfug.elxsn[fi].qqfej = originalGradientColor2.CalculateGradient(dsuyf, 50);
									if (b.m_fill.m_enumStyle == RectFillStyle.Bitmap || b.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
										b.qqfug.elxsn[fi].m_bitmapFill.qqfdt = textureFillColor.CalculateGradient(dsuyf, 50);
									b.qqfug.elxsn[fi].m_enumGradientFillType = oriTyp;
								}
							}
							else if (b.m_mouseHighlight == Highlight.Simple)
							{
								for (int fi = 0; fi < fillCount; fi++)
								{
									// Simple highlight blends the fill colors with the fixed
									// SimpleHighlightGradient color.
									b.qqfug.elxsn[fi].qqfef = originalGradientColor1.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient), 50);
									b.qqfug.elxsn[fi].qqfej = originalGradientColor2.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient), 50);
									if (b.m_fill.m_enumStyle == RectFillStyle.Bitmap || b.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
										b.qqfug.elxsn[fi].m_bitmapFill.qqfdt = textureFillColor.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient), 50);
									b.qqfug.elxsn[fi].m_enumGradientFillType = oriTyp;
								}
							}
						}

						m_rd.SetClipRect(gc_rectangleAsClip);
						if (b.m_bLimitYToStackSegment && (eYAxesLayout == YAxesLayout.Stacked || eYAxesLayout == YAxesLayout.Segmented))
						{
							RectangleRD r = new RectangleRD(gc_left, yTop, gc_rectangleAsClip.Width, yHeight);
							r.Intersect(gc_rectangleAsClip);
							m_rd.SetClipRect(r);

							if (drawOutside)
							{
								// The stencil is cleared with dsvbm, filled with the bar
								// rectangles widened by the border width, and then has oldclip
								// cleared from it.
								m_rd.ClearStencil(dsvbm, 0);
								DrawData rdOneW = m_rd.MakeRectListDrawData(b.qqfug.elxsl.ToArray(), ColorRD.White, ColorRD.White, 0, (float)b.m_dBorderWidth, ColorRD.White);
								m_rd.DrawDataAsStencil(rdOneW);
								m_rd.ClearDataFromStencil(oldclip);
								DrawData.Dispose(rdOneW);
							}
						}
						else
						{
							m_rd.SetClipRect(gc_rectangleAsClip);
							if (drawOutside)
							{
								m_rd.ClearStencil(dsvbm, 0);
								DrawData rdOneW = m_rd.MakeRectListDrawData(b.qqfug.elxsl.ToArray(), ColorRD.White, ColorRD.White, 0, (float)b.m_dBorderWidth, ColorRD.White);
								m_rd.DrawDataAsStencil(rdOneW);
								m_rd.ClearDataFromStencil(oldclip);
								DrawData.Dispose(rdOneW);
							}
						}

						// khryc draws the rectangles with their per-rectangle fills, the border
						// width and qqffq. drawOutside is passed through.
						khryc(b.qqfug.elxsl, b.qqfug.elxsn, 0, (float)(b.m_dBorderWidth), b.qqffq, drawOutside);
						if (drawOutside) m_rd.DisableStencil();

						//Restore
						if (highlight)
						{
							// The saved colors are written back to the series fill and to every
							// per-rectangle fill, so the highlight tint never persists into the
							// next draw.
							b.m_fill.qqfef = originalGradientColor1;
							b.m_fill.qqfej = originalGradientColor2;
							for (int fi = 0; fi < fillCount; fi++)
							{
								b.qqfug.elxsn[fi].qqfef = originalGradientColor1;
								b.qqfug.elxsn[fi].qqfej = originalGradientColor2;
								b.qqfug.elxsn[fi].m_bitmapFill.qqfdt = textureFillColor;
							}
						}
					}

					//Texts
					DrawData.Dispose(oldclip);
					for (int pi = 0; pi < currentPointCount3; pi++)
					{
						RectangleRD rect = b.qqfug.elxsl[pi];
						// elxso maps a rectangle to its value index. A negative entry means the
						// same index, so elxso[2] = -1 reads value 2.
						int valInd = b.qqfug.elxso[pi];
						if (valInd < 0) valInd = pi;

						// A label is drawn only when the label style is visible and the value's
						// Text is non-empty.
						if (b.m_labelStyle.m_bVisible && b.m_aValues[valInd].Text != null && b.m_aValues[valInd].Text.Length > 0)
						{
							double val2 = b.m_aValues[valInd].Value;

							Alignment horzAlign = Alignment.Center;
							Alignment vertAlign = Alignment.Center;
							int topX = 0;
							float topY = 0;

							bool stuckToStackTop = false;

							// The anchor is the bar's top edge. Outside labels sit above it and
							// inside labels sit below it. For example, rect.Y 100, distance 5 and
							// an outer border of 2 give topY 93 when outside.
							if (b.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop)
							{
								topY = MathRoutines.RoundToInt(rect.Y);
								if (b.m_labelStyle.m_bOutside)
								{
									vertAlign = Alignment.Near;
									topY -= b.m_labelStyle.m_iDistance;
									if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
										topY -= (float)b.m_labelStyle.m_border.m_dWidth;
								}
								else
								{
									vertAlign = Alignment.Far;
									topY += b.m_labelStyle.m_iDistance;
									if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
										topY += (float)b.m_labelStyle.m_border.m_dWidth;
								}
							}
							else if (b.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
							{
								topY = MathRoutines.RoundToInt(rect.Y + rect.Height / 2);
								vertAlign = Alignment.Center;
							}
							else if (b.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
							{
								// The anchor is the bottom edge, mirrored from BarTop. Outside
								// labels hang below and inside labels sit above.
								topY = MathRoutines.RoundToInt(rect.Y + rect.Height);
								if (b.m_labelStyle.m_bOutside)
								{
									vertAlign = Alignment.Far;
									topY += b.m_labelStyle.m_iDistance;
									if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
										topY += (float)b.m_labelStyle.m_border.m_dWidth;
								}
								else
								{
									vertAlign = Alignment.Near;
									topY -= b.m_labelStyle.m_iDistance;
									if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
										topY -= (float)b.m_labelStyle.m_border.m_dWidth;
								}
							}
							else if (b.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
							{
								// The anchor is the segment top rather than the bar.
								// stuckToStackTop later clears the clip to Empty so such labels
								// can extend beyond the segment.
								stuckToStackTop = true;
								topY = gsTop;

								if (b.m_labelStyle.m_bOutside)
								{
									vertAlign = Alignment.Near;
									topY -= b.m_labelStyle.m_iDistance;
									if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
										topY -= (float)b.m_labelStyle.m_border.m_dWidth;
								}
								else
								{
									vertAlign = Alignment.Far;
									topY += b.m_labelStyle.m_iDistance;
									if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
										topY += (float)b.m_labelStyle.m_border.m_dWidth;
								}
							}
							else if (b.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
							{
								stuckToStackTop = true;
								topY = gsTop+gsHeight;

								if (b.m_labelStyle.m_bOutside)
								{
									vertAlign = Alignment.Far;
									topY += b.m_labelStyle.m_iDistance;
									if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
										topY += (float)b.m_labelStyle.m_border.m_dWidth;
								}
								else
								{
									vertAlign = Alignment.Near;
									topY -= b.m_labelStyle.m_iDistance;
									if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
										topY -= (float)b.m_labelStyle.m_border.m_dWidth;
								}
							}

							bool xIgnored = false;

							if (b.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
							{
								topX = MathRoutines.RoundToInt(rect.X + rect.Width / 2);
								horzAlign = Alignment.Center;
							}
							else
							{
								bool left;
								// When bars stand side by side, the side is chosen from the
								// alignment, the axis reversal and the value's sign. For example,
								// BarRight on a non-reversed axis with value -3 puts the label on
								// the left.
								if (m_viewXY.m_barViewOptions.m_enumStacking == StackingArrangement.OneBesideAnother)
								{
									left = false;
									if (b.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !b.qqffl.m_bReversed && 0 <= val2 ||
											b.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && b.qqffl.m_bReversed && val2 < 0 ||
											b.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && b.qqffl.m_bReversed && 0 <= val2 ||
											b.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && !b.qqffl.m_bReversed && val2 < 0)
									{
										left = true;
									}
								}
								else
								{
									// In other stacking modes the value's sign is ignored.
									// xIgnored defers these labels to the final pass.
									left = b.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !b.qqffl.m_bReversed || b.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && b.qqffl.m_bReversed;

									xIgnored = true;
								}

								if (left)
								{
									topX = MathRoutines.RoundToInt(rect.X);
									if (b.m_labelStyle.m_bOutside)
									{
										horzAlign = Alignment.Near;
										topX -= b.m_labelStyle.m_iDistance;
										if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
											topX -= (int)((float)b.m_labelStyle.m_border.m_dWidth);
									}
									else
									{
										horzAlign = Alignment.Far;
										topX += b.m_labelStyle.m_iDistance;
										if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
											topX += (int)((float)b.m_labelStyle.m_border.m_dWidth);
									}
								}
								else
								{
									topX = MathRoutines.RoundToInt(rect.X + rect.Width);
									if (b.m_labelStyle.m_bOutside)
									{
										horzAlign = Alignment.Far;
										topX += b.m_labelStyle.m_iDistance;
										if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
											topX += (int)((float)b.m_labelStyle.m_border.m_dWidth);
									}
									else
									{
										horzAlign = Alignment.Near;
										topX -= b.m_labelStyle.m_iDistance;
										if (b.m_labelStyle.m_border.m_style == BorderType.Outer)
											topX -= (int)((float)b.m_labelStyle.m_border.m_dWidth);
									}
								}
							}
							// The style offset is added after alignment, so it shifts the label
							// from its computed anchor.
							topX += b.m_labelStyle.m_offset.m_iX;
							topY += b.m_labelStyle.m_offset.m_iY;

							RectangleRD temporarilyRestoreClipRect = RectangleRD.Empty;
							if (stuckToStackTop)
							{
								temporarilyRestoreClipRect = m_rd.GetClipRect();
								m_rd.SetClipRect(RectangleRD.Empty);
							}
							else
							{
								m_rd.SetClipRect(gc_rectangleAsClip);
							}

							List<BatchTextDrawItem> textBgDrs_LabelShadows = new List<BatchTextDrawItem>();
							string text = b.m_aValues[valInd].Text;
							SharedFont fontbs = b.m_labelStyle.qqfeg;

							// The measured text rectangle is cached on the value together with the
							// font size. It is measured again only when the cache is empty or the
							// font size has changed.
							if (b.m_aValues[valInd].ucbbm == RectangleRD.Empty || b.m_aValues[valInd].ucbbn != fontbs.Size)
							{
								//measure string here
								b.m_aValues[valInd].ucbbm = dsvcm(text, fontbs);
								b.m_aValues[valInd].ucbbn = fontbs.Size;
							}
							RectangleRD textbgDr = b.m_aValues[valInd].ucbbm;

							BatchTextDrawItem textDrData = new BatchTextDrawItem(b, null, text, new PointFloat(topX, topY), fontbs, b.m_labelStyle.qqfef, horzAlign, vertAlign, b.m_labelStyle.m_dAngle, ref textbgDr);

							// khroz returns a point from the draw item. The label background
							// rectangle is centered on that point with the measured size.
							PointFloat hello = khroz(textDrData, dsvcm);
							RectangleRD bgDrNoOffset = new RectangleRD(hello.X - textbgDr.Width / 2, hello.Y - textbgDr.Height / 2, textbgDr.Width, textbgDr.Height);

							// The horizontal drop bounds are the left margin and dsuza, or
							// viewArea.acfol's edges when a viewArea is given.
							float outOfBoundsR = dsuza;
							float outOfBoundsL = m_viewXY.m_iMarginLeft;

							if (viewArea != null)
							{
								outOfBoundsL = viewArea.acfol.Left;
								outOfBoundsR = viewArea.acfol.Right;
							}

							bool outOfBounds = false;
							// On a reversed X axis, a label is dropped only when it lies wholly
							// left of the left bound. Otherwise it is dropped once its left edge
							// passes that bound. With left bound 50 and a label spanning 45–80,
							// the label is kept only when reversed.
							if (xAxis.m_bReversed)
							{
								outOfBounds = (bgDrNoOffset.Right < 0 || outOfBoundsR < bgDrNoOffset.Left || bgDrNoOffset.Right < outOfBoundsL || bgDrNoOffset.Bottom < gc_top || gc_bottom < bgDrNoOffset.Top);
							}
							else
							{
								outOfBounds = (bgDrNoOffset.Right < 0 || outOfBoundsR < bgDrNoOffset.Left || bgDrNoOffset.Left < outOfBoundsL || bgDrNoOffset.Bottom < gc_top || gc_bottom < bgDrNoOffset.Top);
							}


							if (!outOfBounds)
							{
								// Deferred labels store their series, background, saved clip and
								// flag at the same index for the final pass.
								if (xIgnored)
								{
									label_bars.Add(b);
									label_background_rectangles.Add(bgDrNoOffset);
									label_clip_rectangles.Add(temporarilyRestoreClipRect);
									limit_close_to_stack_segment_rectangles.Add(stuckToStackTop);
								}
								else
								{
									// Immediate labels get their background drawn by khrvm,
									// clipped to the segment intersected with the label rectangle,
									// or to the plot area.
									if (b.m_bLimitYToStackSegment && (eYAxesLayout == YAxesLayout.Stacked || eYAxesLayout == YAxesLayout.Segmented))
									{
										RectangleRD r = new RectangleRD(gc_left, gsTop, gc_rectangleAsClip.Width, gsHeight);
										r.Intersect(bgDrNoOffset);
										m_rd.SetClipRect(r);
									}
									else
									{
										m_rd.SetClipRect(gc_rectangleAsClip);
									}
									khrvm(bgDrNoOffset, new PointFloat(.5f, .5f), b.m_labelStyle.m_fill, !b.m_labelStyle.m_bOutside, m_viewXY.qqfll, b.m_labelStyle.m_dAngle, b.m_labelStyle.m_border.m_style, (float)b.m_labelStyle.m_border.m_dWidth, b.m_labelStyle.m_border.qqfdz, b.m_labelStyle.m_border.qqfea, false);
								}

								if (b.m_labelStyle.m_shadow != null)
								{
									// Shadow items are added before the text item so they are
									// drawn beneath it in the batch.
									textBgDrs_LabelShadows.AddRange(b.m_labelStyle.m_shadow.aqajm(textDrData));
								}
								textBgDrs_LabelShadows.Add(textDrData);

								if (xIgnored)
								{
									bars_labels.Add(textBgDrs_LabelShadows);
								}
								else
								{
									if (b.m_bLimitYToStackSegment && (eYAxesLayout == YAxesLayout.Stacked || eYAxesLayout == YAxesLayout.Segmented))
									{
										RectangleRD r = new RectangleRD(gc_left, gsTop, gc_rectangleAsClip.Width, gsHeight);
										r.Intersect(gc_rectangleAsClip);
										m_rd.SetClipRect(r);
									}
									else
									{
										m_rd.SetClipRect(gc_rectangleAsClip);
									}
									m_rd.DrawRotatedStringBatch(textBgDrs_LabelShadows, false);
								}
							}

							//RESTORE the clip here too!
							if (stuckToStackTop)
							{
								// The clip saved before clearing it to Empty is put back, so the
								// next label starts from the series clip.
								m_rd.SetClipRect(temporarilyRestoreClipRect);
							}
						}
					}

					// The clip saved before this series' fills is restored before the next series.
					m_rd.SetClipRect(origClip);
				}

				// Deferred labels are drawn after every series of this Y axis has been filled, so
				// they end up over all of those bar fills.
				if (0 < label_bars.Count)
				{
					int LAYOUTYi = label_bars.Count;
					for (int bi = 0; bi < LAYOUTYi; bi++)
					{
						BarSeries b = label_bars[bi];
						RectangleRD bgDrNoOffset = label_background_rectangles[bi];
						List<BatchTextDrawItem> textBgDrs_LabelShadows = bars_labels[bi];

						bool needSetBackToReal = limit_close_to_stack_segment_rectangles[bi];
						RectangleRD temporarilyRestoreClipRect =label_clip_rectangles[bi];
						if (b.m_bLimitYToStackSegment && (eYAxesLayout == YAxesLayout.Stacked || eYAxesLayout == YAxesLayout.Segmented))
						{
							RectangleRD r = new RectangleRD(gc_left, gsTop, gc_rectangleAsClip.Width, gsHeight);
							r.Intersect(bgDrNoOffset);
							m_rd.SetClipRect(r);
						}
						else
						{
							// Without segment limiting, the background is clipped to the label
							// rectangle itself.
							m_rd.SetClipRect(bgDrNoOffset);
						}
						khrvm(bgDrNoOffset, new PointFloat(.5f, .5f), b.m_labelStyle.m_fill, !b.m_labelStyle.m_bOutside, m_viewXY.qqfll, b.m_labelStyle.m_dAngle, b.m_labelStyle.m_border.m_style, (float)b.m_labelStyle.m_border.m_dWidth, b.m_labelStyle.m_border.qqfdz, b.m_labelStyle.m_border.qqfea, false);

						if (b.m_bLimitYToStackSegment && (eYAxesLayout == YAxesLayout.Stacked || eYAxesLayout == YAxesLayout.Segmented))
						{
							RectangleRD r = new RectangleRD(gc_left, gsTop, gc_rectangleAsClip.Width, gsHeight);
							r.Intersect(gc_rectangleAsClip);
							m_rd.SetClipRect(r);
						}
						else
						{
							m_rd.SetClipRect(gc_rectangleAsClip);
						}
						m_rd.DrawRotatedStringBatch(textBgDrs_LabelShadows, false);

						//RESTORE the clip here too!
						if (needSetBackToReal)
						{
							// This restores the clip that was saved when the label was queued, for
							// labels anchored to the stack segment.
							m_rd.SetClipRect(temporarilyRestoreClipRect);
						}
					}
				}


			}
		}


	}

	#endregion
}
}
