/*
 * Draws high-low series for one X axis: fills between the high and low edges, reverse fills, high
 * and low lines, and high and low points. For each visible series, csmig builds item lists from
 * the column sets that velcp returns. It then picks a clip rectangle from the graph, the stacked Y
 * segment or a scale-break segment, and draws the fills through rdxsi in a fixed order. That order
 * runs fills, reverse fills, the clip shape, lines, points, and finally csmif. When limits are
 * active, fills pass through a tdbpt/tdbpu bracket, and either csmih paints limit bands or the
 * items are redrawn in solid colors. Small wrappers forward to rdxsi, and csmil routes bar drawing
 * by bar orientation.
 */
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
		private void csmig(Axes.AxisX axisX, double minValue, double maxValue, int graphIndex, double sampling, int layer, bool renderHidden)
		{
			if (rdxsi == null) return;
			// Returns at once when the axis has no high-low series, so the final clip reset at the
			// end runs only after at least one series was walked.
			System.Collections.Generic.IList<SeriesXY.HighLowSeriesBase> seriesList = m_viewXY.GetHighLowSeriesOfAxisX(axisX);
			if (seriesList.Count <= 0) return;
			RectangleRD graphRect;
			// Graph index 0 uses xmjoj as the base clip area; any other index uses xmjok.
			if (graphIndex == 0) graphRect = axisX.xmjoj;
			else graphRect = axisX.xmjok;
			YAxesLayout yLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null) yLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			foreach (SeriesXY.HighLowSeriesBase series in seriesList)
			{
				if (series != null)
					series.yspxo(m_viewXY);
				if (series.m_bVisible || renderHidden)
				{
					if (series.xmiar != null && !series.xmixa)
					{
						if (!series.eyyjs(m_viewXY))
							series.yspxo(m_viewXY);
						if (!m_viewXY.bkizp(series))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(1948), false);
						if (!m_viewXY.bkizq(series))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(1116), false);
						int yAxisIndex = -1;
						if (m_viewXY.m_listYAxes != null)
							yAxisIndex = m_viewXY.m_listYAxes.IndexOf(series.xmiar);
						// In the Layered layout the index is forced to 0, so the skip below can
						// only happen in stacked or segmented layouts, when the series' Y axis is
						// missing from m_listYAxes or that list is null.
						if (yLayout == YAxesLayout.Layered)
							yAxisIndex = 0;
						if (yAxisIndex < 0) continue;
						bool xReversed = series.xmiaq.m_bReversed;
						System.Collections.Generic.List<ryehh> fillItems = new System.Collections.Generic.List<ryehh>();
						System.Collections.Generic.List<ryehh> reverseFillItems = new System.Collections.Generic.List<ryehh>();
						System.Collections.Generic.List<ryehh> lowLineItems = new System.Collections.Generic.List<ryehh>();
						System.Collections.Generic.List<ryehh> highLineItems = new System.Collections.Generic.List<ryehh>();
						System.Collections.Generic.List<ryehh> lowPointItems = new System.Collections.Generic.List<ryehh>();
						System.Collections.Generic.List<ryehh> highPointItems = new System.Collections.Generic.List<ryehh>();
						float segmentTop, segmentHeight;
						// Every column set adds to the same six lists, so all sets of one series
						// are drawn together in the passes below.
						System.Collections.Generic.List<SeriesXY.HighLowSeriesBase.skfdu> columnSets = series.velcp(minValue, maxValue, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, sampling, 1, 0);
						for (int setIndex = 0; setIndex < columnSets.Count; setIndex++)
						{
							DrawColumnForArea[] columns = columnSets[setIndex].geeji;
							if (columns != null)
							{
								System.Collections.Generic.List<ryehh> reverseItems;
								// tdbqu splits the columns into normal fill items (returned) and
								// reverse fill items (out), using the limits xmitd and xmitc, the
								// X reversal and the two limit flags.
								System.Collections.Generic.List<ryehh> items = rdxsi.tdbqu(columns, series.xmitd, series.xmitc, xReversed, series.xmiti || series.xmitj, series.m_fill.xmhzk, series.m_fillReverse.xmhzk, out reverseItems);
								fillItems.AddRange(items);
								reverseFillItems.AddRange(reverseItems);
								if (series.m_bLineVisible || series.m_bLineVisibleLow)
								{
									bool highLineVisible = series.m_bLineVisible;
									bool lowLineVisible = series.m_bLineVisibleLow;
									System.Collections.Generic.List<ryehh> lineItems = rdxsi.tdbqx(columns, lowLineVisible, highLineVisible, series.m_lineStyleLow, series.m_lineStyle);
									// Slot 0 of tdbqx's result goes to the low-line list and slot
									// 1 to the high-line list; a null slot adds nothing.
									if (lineItems[0] != null) lowLineItems.Add(lineItems[0]);
									if (lineItems[1] != null) highLineItems.Add(lineItems[1]);
								}
							}
							if (series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow)
							{
								if (series.m_pointStyleHigh != null || series.m_pointStyleLow != null)
								{
									PointFloat[] lowPoints = null;
									int[] pointIndices = null;
									PointFloat[] highPoints = series.velcr(minValue, maxValue, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, minValue, 1, out lowPoints, 0, out pointIndices);
									if (highPoints != null)
									{
										PointShapeStyle lowStyle = null;
										if (series.m_bPointsVisibleLow)
										{
											lowStyle = series.m_pointStyleLow;
											// An AreaSeries never gets low points, even when
											// m_bPointsVisibleLow is set.
											if (series is SeriesXY.AreaSeries) lowStyle = null;
										}
										PointShapeStyle highStyle = null;
										if (series.m_bPointsVisibleHigh) highStyle = series.m_pointStyleHigh;
										PointColoringTarget coloringTarget = (series is SeriesXY.IPerPointColoredSeries ? (series as SeriesXY.IPerPointColoredSeries).PointColoringTaget : default(PointColoringTarget));
										if (lowStyle != null) lowPointItems.Add(rdxsi.tdbqq(lowPoints, ExtensionsClass.jdpdb(lowStyle), coloringTarget, pointIndices));
										if (highStyle != null) highPointItems.Add(rdxsi.tdbqq(highPoints, ExtensionsClass.jdpdb(highStyle), coloringTarget, pointIndices));
									}
								}
							}
						}
						series.xmiar.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
						RectangleRD clipRect = graphRect;
						if (series.m_bLimitYToStackSegment)
						{
							if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
							{
								// When the series is limited to its stack segment in a Stacked or
								// Segmented layout, it is clipped to its Y segment band, cut to
								// the graph rectangle.
								RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
								segmentRect.Intersect(graphRect);
								clipRect = segmentRect;
							}
						}
						// A valid scale-break segment on graph 0 replaces any earlier clip
						// rectangle, including the segment clip.
						if (graphIndex == 0)
							if (axisX.fpfks(graphIndex))
								if (0 <= axisX.xmjol)
									if (axisX.xmjol < axisX.xmjoo.ywtpk.Count)
									{
										ryecr scaleBreakSegment = axisX.xmjoo.ywtpk[axisX.xmjol];
										RectangleRD breakRect = scaleBreakSegment.cunxg;
										if (series.m_bContinuousOverScaleBreak && 0 <= scaleBreakSegment.cunxf)
										{
											float gap = (float)(axisX.xmjpa[scaleBreakSegment.cunxf].m_dGap);
											// With continuous drawing over breaks, the segment
											// grows by the break gap. For example, width 100 and
											// gap 10 give 110, and on a reversed X axis X also
											// moves left by 10 so that the gap falls on the other
											// side.
											breakRect.Width += gap;
											if (axisX.m_bReversed) breakRect.X -= gap;
										}
										breakRect.Intersect(graphRect);
										clipRect = breakRect;
									}
						ryehh clipShape = null;
						if (series.xmiym != null) clipShape = csmjc(series, minValue, maxValue, segmentTop, segmentHeight);
						bool useLimits = (series.xmitj || series.xmiti);
						// stencilMode is true unless rdxsh.txfpf equals ryeba.yfydq; it chooses
						// how limited fills are finished below.
						bool stencilMode = !(rdxsh.txfpf == ryeba.yfydq);
						if (0 < fillItems.Count)
						{
							if (!useLimits)
							{
								rdxsi.tdbqn(clipRect);
								rdxsi.tdbpn(fillItems);
							}
							else
							{
								// Limited fills are written between tdbpt and tdbpu, together with
								// the optional clip shape. In stencilMode, csmih then paints the
								// limit bands through them. Otherwise the items are recolored to
								// the plain fill color and drawn again.
								if (stencilMode)
									rdxsi.tdbqn(clipRect);
								rdxsi.tdbpt();
								csmij(fillItems);
								if (clipShape != null) rdxsi.tdbpv(clipShape);
								rdxsi.tdbpu();
								if (stencilMode)
									csmih(series, false);
								else
								{
									rdxsi.tdbqn(clipRect);
									foreach (ryehh item in fillItems) item.kgsky = new System.Drawing.SolidBrush(series.m_fill.xmhzk.ToWinFormsColor());
									rdxsi.tdbpn(fillItems);
								}
							}
						}
						// tdbpw runs after each limited pass, so the reverse-fill pass does not
						// inherit the state left by the normal fills.
						if (useLimits)
							rdxsi.tdbpw();
						if (0 < reverseFillItems.Count)
						{
							if (!useLimits)
							{
								rdxsi.tdbqn(clipRect);
								rdxsi.tdbpn(reverseFillItems);
							}
							else
							{
								if (stencilMode)
									rdxsi.tdbqn(clipRect);
								rdxsi.tdbpt();
								csmij(reverseFillItems);
								if (clipShape != null) rdxsi.tdbpv(clipShape);
								rdxsi.tdbpu();
								// The reverse flag true makes csmih choose the opposite fill from
								// the normal pass.
								if (stencilMode)
									csmih(series, true);
								else
								{
									rdxsi.tdbqn(clipRect);
									foreach (ryehh item in reverseFillItems) item.kgsky = new System.Drawing.SolidBrush(series.m_fillReverse.xmhzk.ToWinFormsColor());
									rdxsi.tdbpn(reverseFillItems);
								}
							}
						}
						if (useLimits)
							rdxsi.tdbpw();
						if (stencilMode)
							rdxsi.tdbqn(clipRect);
						if (clipShape != null)
						{
							// The clip shape is applied against a rectangle covering the whole
							// rdxkc by rdxkb area, within its own tdbpt/tdbpu bracket, before the
							// lines and points are drawn.
							ryehh fullArea = rdxsi.tdbqj(new RectangleRD(0, 0, rdxkc, rdxkb), 0, ColorRD.White, ColorRD.White, 0);
							rdxsi.tdbpt();
							rdxsi.tdbps(fullArea);
							rdxsi.tdbpv(clipShape);
							rdxsi.tdbpu();
						}
						// The clip rectangle is set before the lines in both modes: in stencilMode
						// it was already set before the clip-shape step, and otherwise it is set
						// here, after that step.
						if (!stencilMode)
							rdxsi.tdbqn(clipRect);
						if (0 < lowLineItems.Count)
							rdxsi.tdbpn(lowLineItems);
						if (0 < highLineItems.Count)
							rdxsi.tdbpn(highLineItems);
						if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
						{
							if (0 < lowPointItems.Count)
								rdxsi.tdbpn(lowPointItems);
							if (0 < highPointItems.Count)
								rdxsi.tdbpn(highPointItems);
						}
						// csmif runs once per drawn series, after its lines and points.
						csmif(minValue, maxValue, series, 0);
					}
				}
			}
			// After all series are drawn, tdbpw is called and the clip is reset to the full rdxkc
			// by rdxkb area, so later drawing is not limited to the last series' clip.
			rdxsi.tdbpw();
			rdxsi.tdbqn(new RectangleRD(0, 0, rdxkc, rdxkb));
		}

		/// <summary>
		/// Paints the fill band between the series limits inside m_viewXY.xmigl, plus the two outer
		/// areas above and below the band in xmisg and xmish. The band starts at the smaller limit
		/// and its height is the absolute difference: limitLow 200 and limitHigh 80 give top 80 and
		/// height 120. The fill is chosen by the Y axis reversal XOR reverse: a reversed axis with
		/// reverse true uses m_fill. In Blink highlight mode, each call increments rdxjz and
		/// overlays rdxji across the whole graph. The outer rectangles overlap the limits by half a
		/// pixel. Without m_bUseLimits, the whole graph area gets the chosen fill.
		/// </summary>
		private void csmih(SeriesXY.HighLowSeriesBase series, bool reverse)
		{
			float limitLow = series.xmitd;
			float limitHigh = series.xmitc;
			int left = (int)m_viewXY.xmigl.Left;
			int top = (int)m_viewXY.xmigl.Top;
			int right = (int)m_viewXY.xmigl.Right;
			int bottom = (int)m_viewXY.xmigl.Bottom;
			ColorRD highlightColor = series.xmisf;
			bool highlighted = series.IsHighlighted();
			if (highlighted)
			{
				if (series.m_mouseHighlight == Highlight.Blink)
				{
					rdxjz++;
					highlightColor = rdxji;
				}
				else
				{
					highlightColor = series.xmisf;
				}
			}
			float bandTop = limitLow < limitHigh ? limitLow : limitHigh;
			float bandHeight = System.Math.Abs(limitLow - limitHigh);
			if (series.m_bUseLimits)
			{
				RectangleRD bandRect = new RectangleRD(left, (int)bandTop, right - left, (int)bandHeight);
				if (series.xmiar.m_bReversed ^ reverse)
				{
					csmjs(bandRect, series.m_fillReverse, false);
				}
				else
				{
					csmjs(bandRect, series.m_fill, false);
				}
				if (highlighted)
				{
					Fill highlightFill = new Fill((IChartNode)null);
					highlightFill.xmhzk = highlightColor;
					highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
					highlightFill.m_enumGradientFillType = GradientFill.Solid;
					csmjs(m_viewXY.xmigl, highlightFill, false);
					highlightFill.Dispose();
				}
				if (series.xmiar.m_bReversed)
				{
					rdxsi.tdbqo(new RectangleRD(left, limitHigh - 0.5f, right - left, bottom - limitHigh + 1.0f), series.xmisg);
					rdxsi.tdbqo(new RectangleRD(left, top, right - left, limitLow - top + 0.5f), series.xmish);
				}
				else
				{
					rdxsi.tdbqo(new RectangleRD(left, top, right - left, limitHigh - top + 0.5f), series.xmisg);
					rdxsi.tdbqo(new RectangleRD(left, limitLow - 0.5f, right - left, bottom - limitLow + 1.0f), series.xmish);
				}
			}
			else
			{
				RectangleRD fullRect = new RectangleRD(left, top, right - left, bottom - top);
				if (series.xmiar.m_bReversed ^ reverse)
				{
					csmjs(fullRect, series.m_fillReverse, false);
				}
				else
				{
					csmjs(fullRect, series.m_fill, false);
				}
			}
		}

		private void csmii(RectangleRD rect)
		{
			rdxsi.tdbpo(rect);
		}

		/// <summary>
		/// Passes the fill items to rdxsi.tdbpp; csmig calls it between tdbpt and tdbpu when limits
		/// are in use.
		/// </summary>
		private void csmij(System.Collections.Generic.List<ryehh> items)
		{
			rdxsi.tdbpp(items);
		}

		private void csmik(ryehh item)
		{
			rdxsi.tdbps(item);
		}

		/// <summary>
		/// Returns when there are no bar series; otherwise it hands off to csmim for horizontal
		/// bars or csmin for vertical bars, and any other orientation draws nothing.
		/// </summary>
		private void csmil(Axes.AxisX axisX, RectangleRD rect, ryecr scaleBreakSegment = null)
		{
			if (m_viewXY.m_listBarSeries == null || m_viewXY.m_listBarSeries.Count < 1) return;
			if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal) { csmim(axisX, rect, scaleBreakSegment); return; }
			if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical) { csmin(axisX, rect, scaleBreakSegment); return; }
		}
	}
}
