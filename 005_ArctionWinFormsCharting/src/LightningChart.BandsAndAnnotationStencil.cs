/*
 * Draws the chart's bands for one X axis and one layer, and sets up and tears down stencils around
 * annotations. RenderBands walks m_viewXY.m_listBands and keeps only bands whose qqffl is the
 * given X axis. Y-bound bands become horizontal strips and X-bound bands become vertical strips
 * limited to minX..maxX. Each band can be drawn immediately through m_rd or recorded through
 * dsvhe. For each drawn band the method tints the fill when highlighted, sets the clip, optionally
 * stencils, draws fill and title, then undoes the stencil and the tint. BeginAnnotationStencil
 * enables a stencil only when clip data is given, and EndAnnotationStencil disables it when either
 * clip argument is non-null.
 */
namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// A negative segmentIndex means no segment. areaIndex 0 selects the olkpl, qqgtj, olkpn
		/// and qqftr members, and any other value selects olkpm, qqgtk, olkpo and qqfts. Bands with
		/// m_bIsBehind draw only when layer is default(eexei); the others draw only when it is
		/// eexei.tilln.
		/// </summary>
		private void RenderBands(bool immediate, Arction.WinForms.Charting.Axes.AxisX axisX, eexei layer, double minX, double maxX, int areaIndex, Arction.RenderingDefinitions.RectangleRD clipRect, int segmentIndex = -1)
		{
			float segmentTop;
			float segmentHeight;
			float bottom;
			float top;
			float right;
			float left;
			bool skipBand = false;
			int savedWidth;
			int savedMarginLeft;
			int savedMarginRight;
			// dsuza, dsvge and dsvgg are restored from these copies at the end and before both
			// throws, and m_viewXY's margins are reset to match them.
			savedWidth = dsuza;
			savedMarginLeft = dsvge;
			savedMarginRight = dsvgg;
			eexgc segment = null;
			// With no segment, Y strips keep the full area extents and X strips map across the
			// whole margin span.
			if (0 <= segmentIndex)
			{
				if (areaIndex == 0)
				{
					segment = axisX.qqgto.olkpl[segmentIndex];
				}
				else
				{
					segment = axisX.qqgto.olkpm[segmentIndex];
				}
			}
			// Layered is the default when no axis layout exists; only Stacked and Segmented narrow
			// the band clip further down.
			YAxesLayout yLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			// Only in recorded mode with a dsvhd whose fvyjy is not ovuwo is the band clip set
			// before the stencil is built; otherwise it is set after.
			bool clipBeforeStencil = !immediate && dsvhd != null && !(dsvhd.fvyjy == eexem.ovuwo);
			if (m_viewXY.m_listBands != null)
			{
				System.Collections.Generic.IList<Arction.WinForms.Charting.SeriesXY.Band> bands = m_viewXY.m_listBands;
				foreach (Arction.WinForms.Charting.SeriesXY.Band band in bands ?? eexec<Arction.WinForms.Charting.SeriesXY.Band>.nrgys)
				{
					if (band.m_bVisible)
					{
						// A band missing the axis its binding needs gets ylogk first, so the axis
						// comparison below sees the resolved axis.
						if ((band.qqffl == null && band.m_enumBinding == AxisBinding.XAxis) || (band.qqffm == null && band.m_enumBinding == AxisBinding.YAxis))
						{
							band.ylogk(m_viewXY);
						}
						// This test applies to Y-bound bands too, so a Y band is drawn only on the
						// pass for the X axis held in its qqffl.
						if (object.ReferenceEquals(band.qqffl, axisX))
						{
							if (band.m_enumBinding == AxisBinding.XAxis && !m_viewXY.lfmzi(band))
							{
								dsuza = savedWidth;
								dsvge = savedMarginLeft;
								dsvgg = savedMarginRight;
								m_viewXY.m_iMarginLeft = dsvge;
								m_viewXY.m_iMarginRight = dsvgg;
								throw new Arction.WinForms.Charting.ChartException(this, Arction.WinForms.Charting.MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(43044), false);
							}
							double valueMin = band.m_dValueBegin;
							double valueMax = band.m_dValueEnd;
							// Begin and end are ordered for the overlap test. For example, begin 8
							// and end 3 give 3..8, which overlaps minX 5..maxX 10; a band at
							// 12..15 fails because maxX < valueMin.
							if (band.m_dValueEnd < band.m_dValueBegin)
							{
								valueMin = band.m_dValueEnd;
								valueMax = band.m_dValueBegin;
							}
							if (band.m_enumBinding != AxisBinding.XAxis || (object.ReferenceEquals(band.qqffl, axisX) && !(maxX < valueMin) && !(valueMax < minX)))
							{
								if (band.m_enumBinding == AxisBinding.YAxis && !m_viewXY.lfmzj(band))
								{
									dsuza = savedWidth;
									dsvge = savedMarginLeft;
									dsvgg = savedMarginRight;
									m_viewXY.m_iMarginLeft = dsvge;
									m_viewXY.m_iMarginRight = dsvgg;
									throw new Arction.WinForms.Charting.ChartException(this, Arction.WinForms.Charting.MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(43075), false);
								}
								Arction.WinForms.Charting.Axes.AxisY axisY = band.qqffm;
								// qqhfq takes skipBand by reference; when it holds true, the
								// drawing below and the color restore at its end are both skipped.
								band.qqhfq(ref skipBand);
								if (!skipBand)
								{
									Arction.RenderingDefinitions.RectangleRD baseClip;
									// X bands start from the caller's clipRect and Y bands from
									// m_viewXY.qqfll.
									if (band.m_enumBinding == AxisBinding.XAxis)
									{
										baseClip = clipRect;
									}
									else
									{
										baseClip = m_viewXY.qqfll;
									}
									Arction.RenderingDefinitions.RectangleRD bandClip;
									// Under Stacked or Segmented layouts a stack-limited band is
									// clipped to its Y axis segment, spanning qqfll's width and
									// intersected with the base clip.
									if (axisY != null && band.m_bLimitYToStackSegment)
									{
										float stackTop;
										axisY.GetGraphSegmentTopAndHeight(out stackTop, out segmentHeight);
										if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
										{
											Arction.RenderingDefinitions.RectangleRD stackRect = new Arction.RenderingDefinitions.RectangleRD(m_viewXY.qqfll.Left, stackTop, m_viewXY.qqfll.Width, segmentHeight);
											stackRect.Intersect(baseClip);
											bandClip = stackRect;
										}
										else
										{
											bandClip = baseClip;
										}
									}
									else
									{
										bandClip = baseClip;
									}
									// The three fill colors are saved so the highlight tint below
									// can be undone after drawing and on every early continue.
									Arction.RenderingDefinitions.ColorRD savedColor = band.m_fill.qqfef;
									Arction.RenderingDefinitions.ColorRD savedGradientColor = band.m_fill.qqfej;
									Arction.RenderingDefinitions.ColorRD savedBitmapColor = band.m_fill.m_bitmapFill.qqfdt;
									// Blink highlighting tints toward dsuyf and increments dsuyx.
									// Other highlighting tints toward SimpleHighlightGradient.
									// qqfem records whether the band was drawn highlighted.
									if (band.IsHighlighted())
									{
										if (band.m_mouseHighlight == Highlight.Blink)
										{
											band.qqfem = true;
											band.m_fill.qqfef = band.m_fill.qqfef.CalculateGradient(dsuyf, 40.0);
											band.m_fill.qqfej = band.m_fill.qqfej.CalculateGradient(dsuyf, 40.0);
											band.m_fill.m_bitmapFill.qqfdt = band.m_fill.m_bitmapFill.qqfdt.CalculateGradient(dsuyf, 40.0);
											dsuyx++;
										}
										else
										{
											band.qqfem = true;
											band.m_fill.qqfef = band.m_fill.qqfef.CalculateGradient(Arction.WinForms.Charting.ExtensionsClass.xcxbf(Arction.WinForms.Charting.DefaultColors.SimpleHighlightGradient), 40.0);
											band.m_fill.qqfej = band.m_fill.qqfej.CalculateGradient(Arction.WinForms.Charting.ExtensionsClass.xcxbf(Arction.WinForms.Charting.DefaultColors.SimpleHighlightGradient), 40.0);
											band.m_fill.m_bitmapFill.qqfdt = band.m_fill.m_bitmapFill.qqfdt.CalculateGradient(Arction.WinForms.Charting.ExtensionsClass.xcxbf(Arction.WinForms.Charting.DefaultColors.SimpleHighlightGradient), 40.0);
										}
									}
									else
									{
										band.qqfem = false;
									}
									if (!immediate)
									{
										// Recorded mode resets the clip to Empty before each
										// band's own clip is applied.
										dsvhe.oawks(Arction.RenderingDefinitions.RectangleRD.Empty);
									}
									if (band.m_enumBinding == AxisBinding.YAxis)
									{
										bool drawInLayer = false;
										if (band.m_bIsBehind && layer == default(eexei))
										{
											drawInLayer = true;
										}
										else if (!band.m_bIsBehind && layer == eexei.tilln)
										{
											drawInLayer = true;
										}
										if (drawInLayer)
										{
											// egjfg maps the begin and end values into the axis
											// segment, and the larger pixel value becomes bottom.
											band.qqffm.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
											float yBegin = axisY.egjfg(band.m_dValueBegin, segmentTop, segmentHeight);
											float yEnd = axisY.egjfg(band.m_dValueEnd, segmentTop, segmentHeight);
											if (yBegin > yEnd)
											{
												bottom = yBegin;
												top = yEnd;
											}
											else
											{
												top = yBegin;
												bottom = yEnd;
											}
											// Stack-limited strips are clamped into the segment,
											// and the others are rounded to whole pixels. For
											// example, segmentTop 100, height 50, top 80 and
											// bottom 170 clamp to 100..150, giving height 51
											// because the +1 counts both edge rows.
											if (band.m_bLimitYToStackSegment)
											{
												if (top < segmentTop)
												{
													top = segmentTop;
												}
												if (segmentTop + segmentHeight < bottom)
												{
													bottom = segmentTop + segmentHeight;
												}
											}
											else
											{
												top = Arction.WinForms.Charting.MathRoutines.RoundToInt(top);
												bottom = Arction.WinForms.Charting.MathRoutines.RoundToInt(bottom);
											}
											float height = bottom - top + 1f;
											float xLeft = areaIndex == 0 ? axisX.qqgtj.Left : axisX.qqgtk.Left;
											float xRight = areaIndex == 0 ? axisX.qqgtj.Right : axisX.qqgtk.Right;
											bool reversed = axisX.m_bReversed;
											Arction.RenderingDefinitions.RectangleRD bandRect;
											// With segments, when qqftz is false the strip runs
											// from the edge stored in qqfua by the previous
											// segment to qqgts; otherwise it spans this segment,
											// widened by its gap. The new far edge is then stored
											// back into qqfua.
											if (segment != (eexgc)null)
											{
												float gap = 0f;
												bool hasSegments = axisX.mhwpo(areaIndex);
												if (0 <= segment.acfok)
												{
													gap = (float)axisX.qqgua[segment.acfok].m_dGap;
												}
												if (!band.qqftz & hasSegments)
												{
													if (reversed)
													{
														xLeft = axisX.qqgts.acfol.Left - gap - 0.5f;
														xRight = band.qqfua;
													}
													else
													{
														xLeft = band.qqfua;
														xRight = axisX.qqgts.acfol.Right + gap;
													}
												}
												else if (hasSegments)
												{
													if (reversed)
													{
														xLeft = segment.acfol.Left - gap - 0.5f;
														xRight = segment.acfol.Right;
													}
													else
													{
														xLeft = segment.acfol.Left;
														xRight = segment.acfol.Right + gap;
													}
												}
												else if (areaIndex == 0)
												{
													xLeft = axisX.qqgtj.Left;
													xRight = axisX.qqgtj.Right;
												}
												else
												{
													xLeft = axisX.qqgtk.Left;
													xRight = axisX.qqgtk.Right;
												}
												if (reversed)
												{
													band.qqfua = (int)xLeft;
												}
												else
												{
													band.qqfua = (int)xRight;
												}
											}
											band.qqftz = false;
											// qqftt is inset one pixel on each side of the
											// dsuzd..dsuzc-dsuze span. For example, dsuzd 50,
											// dsuzc 800 and dsuze 30 give X 51 and width 718.
											band.qqftt = new Arction.RenderingDefinitions.RectangleRD((float)(dsuzd + 1), top, (float)(dsuzc - dsuze - dsuzd - 2), height);
											if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
											{
												band.qqftt.Intersect(m_viewXY.qqfll);
											}
											bandRect = default(Arction.RenderingDefinitions.RectangleRD);
											bandRect.X = band.qqftt.X;
											bandRect.Y = top;
											bandRect.Width = band.qqftt.Width;
											bandRect.Height = height;
											// The drawn rectangle always lies within qqfll, while
											// qqftt is clipped only when title auto-placement is
											// on.
											bandRect.Intersect(m_viewXY.qqfll);
											System.Collections.Generic.List<Arction.RenderingDefinitions.RectangleRD> rects = new System.Collections.Generic.List<Arction.RenderingDefinitions.RectangleRD>();
											rects.Add(bandRect);
											System.Collections.Generic.List<Fill> fills = new System.Collections.Generic.List<Fill>();
											fills.Add(band.m_fill);
											if (clipBeforeStencil)
											{
												dsvhe.oawks(bandClip);
											}
											// A non-null qqgdk switches on stenciling. Immediate
											// mode fills the stencil with the band rectangle and
											// removes khrud's shape from it. Recorded mode records
											// khsbg's shape between oawjy/oawjx and oawjz. Each
											// temporary DrawData is disposed right after use.
											bool useStencil = band.qqgdk != null;
											if (useStencil)
											{
												if (immediate)
												{
													m_rd.ClearStencil(dsvbm, 0);
													Arction.RenderingEngine.DrawData stencilData = m_rd.MakeRectListDrawData(rects.ToArray(), Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, default(Arction.RenderingDefinitions.Direction), 0f, Arction.RenderingDefinitions.ColorRD.White);
													m_rd.DrawDataAsStencil(stencilData);
													Arction.RenderingEngine.DrawData.Dispose((object)stencilData);
													Arction.RenderingEngine.DrawData clearData = khrud(band, minX, maxX, segmentTop, segmentHeight);
													m_rd.ClearDataFromStencil(clearData);
													Arction.RenderingEngine.DrawData.Dispose((object)clearData);
												}
												else
												{
													eexkt stencilShape = khsbg(band, minX, maxX, segmentTop, segmentHeight);
													dsvhe.oawjy();
													dsvhe.oawjx(dsvhg);
													dsvhe.oawka(stencilShape);
													dsvhe.oawjz();
													Arction.RenderingEngine.DrawData.Dispose((object)stencilShape);
												}
											}
											else
											{
												band.qqgdl = null;
											}
											if (!immediate && !clipBeforeStencil)
											{
												dsvhe.oawks(bandClip);
											}
											if (immediate)
											{
												// Only the immediate path passes the stencil flag to
												// the fill call; the recorded path always passes
												// false.
												khryc(rects, fills, 0.0, (float)band.m_dBorderWidth, band.qqffq, useStencil);
											}
											else
											{
												khsas(rects, fills, 0, (float)band.m_dBorderWidth, band.qqffq, false);
											}
											// A hidden title is handed to the label locator's
											// sqpwv instead of being drawn.
											if (band.m_title.m_bVisible)
											{
												if (immediate)
												{
													khryd(band, areaIndex, clipRect);
												}
												else
												{
													khsba(band, clipRect);
												}
											}
											else
											{
												m_viewXY.m_autoLabelLocator.sqpwv(band.m_title);
											}
											// The stencil is released only after the fill and
											// title are drawn, then the clip returns to clipRect
											// for the next band.
											if (useStencil)
											{
												if (immediate)
												{
													m_rd.ClearStencil(dsvbm, 0);
													m_rd.DisableStencil();
												}
												else
												{
													dsvhe.oawjy();
													dsvhe.oawkb();
												}
											}
											if (immediate)
											{
												m_rd.SetClipRect(clipRect);
											}
											else
											{
												dsvhe.oawks(clipRect);
											}
										}
									}
									else if (band.m_enumBinding == AxisBinding.XAxis)
									{
										bool drawInLayerX = false;
										if (band.m_bIsBehind && layer == default(eexei))
										{
											drawInLayerX = true;
										}
										else if (!band.m_bIsBehind && layer == eexei.tilln)
										{
											drawInLayerX = true;
										}
										if (drawInLayerX)
										{
											// The area's scale supplies grqcx, which mhwps uses to
											// map values to pixels.
											eexgb scale;
											if (areaIndex == 0)
											{
												scale = axisX.qqgto.olkpn;
											}
											else
											{
												scale = axisX.qqgto.olkpo;
											}
											double scaleValue = scale.grqcx;
											// The pixel span runs from dsvge to dsuza - dsvgg. A
											// segment replaces the left edge and caps the right
											// one. For example, with pixelRight 770 and a segment
											// right edge of 400, the right edge becomes 400.5 and
											// is truncated to 400; a segment right edge of 800
											// keeps 770.
											int pixelWidth = dsuza - dsvge - dsvgg;
											float pixelLeft = dsvge;
											float pixelRight = dsuza - dsvgg;
											if (segment != (eexgc)null)
											{
												pixelLeft = (int)segment.acfol.Left;
												pixelRight = (int)(pixelRight < segment.acfol.Right ? pixelRight : segment.acfol.Right + 0.5f);
												pixelWidth = (int)(pixelRight - pixelLeft);
											}
											// Both ends map through mdksj of minX and maxX and are
											// rounded, then ordered so left <= right.
											float xBegin = (float)axisX.mhwps(minX, axisX.mdksj(minX), axisX.mdksj(maxX), band.m_dValueBegin, scaleValue, pixelWidth, pixelLeft, pixelRight);
											float xEnd = (float)axisX.mhwps(minX, axisX.mdksj(minX), axisX.mdksj(maxX), band.m_dValueEnd, scaleValue, pixelWidth, pixelLeft, pixelRight);
											xBegin = Arction.WinForms.Charting.MathRoutines.RoundToInt(xBegin);
											xEnd = Arction.WinForms.Charting.MathRoutines.RoundToInt(xEnd);
											if (xEnd > xBegin)
											{
												right = xEnd;
												left = xBegin;
											}
											else
											{
												left = xEnd;
												right = xBegin;
											}
											// A strip entirely outside m_viewXY's margins is
											// skipped. Its colors are restored here because
											// continue bypasses the restore at the end of the
											// band.
											if (right < m_viewXY.m_iMarginLeft || dsuza - m_viewXY.m_iMarginRight < left)
											{
												m_viewXY.m_autoLabelLocator.sqpwv(band.m_title);
												band.m_fill.qqfef = savedColor;
												band.m_fill.qqfej = savedGradientColor;
												band.m_fill.m_bitmapFill.qqfdt = savedBitmapColor;
												continue;
											}
											float borderWidth = (float)band.m_dBorderWidth;
											// The strip covers qqfll's full height plus one border
											// width above and below. For example, top 40, height
											// 300 and border 2 give Y 38 and height 304.
											Arction.RenderingDefinitions.RectangleRD bandRectX = new Arction.RenderingDefinitions.RectangleRD(left, m_viewXY.qqfll.Top - borderWidth, right - left + 1f, m_viewXY.qqfll.Height + borderWidth * 2f);
											if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
											{
												bandRectX.Intersect(clipRect);
											}
											// A strip left empty by the auto-placement
											// intersection is skipped the same way.
											if (bandRectX.Width <= 0f || bandRectX.Height <= 0f)
											{
												m_viewXY.m_autoLabelLocator.sqpwv(band.m_title);
												band.m_fill.qqfef = savedColor;
												band.m_fill.qqfej = savedGradientColor;
												band.m_fill.m_bitmapFill.qqfdt = savedBitmapColor;
												continue;
											}
											// The rectangle is rebuilt unclipped, so the
											// intersection above only decides whether the band is
											// drawn.
											bandRectX = new Arction.RenderingDefinitions.RectangleRD(left, m_viewXY.qqfll.Top - borderWidth, right - left + 1f, m_viewXY.qqfll.Height + borderWidth * 2f);
											System.Collections.Generic.List<Arction.RenderingDefinitions.RectangleRD> rectsX = new System.Collections.Generic.List<Arction.RenderingDefinitions.RectangleRD>();
											rectsX.Add(bandRectX);
											System.Collections.Generic.List<Fill> fillsX = new System.Collections.Generic.List<Fill>();
											fillsX.Add(band.m_fill);
											if (clipBeforeStencil)
											{
												dsvhe.oawks(bandClip);
											}
											bool useStencilX = band.qqgdk != null;
											if (useStencilX)
											{
												if (immediate)
												{
													m_rd.ClearStencil(dsvbm, 0);
													Arction.RenderingEngine.DrawData stencilDataX = m_rd.MakeRectListDrawData(rectsX.ToArray(), Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, default(Arction.RenderingDefinitions.Direction), 0f, Arction.RenderingDefinitions.ColorRD.White);
													m_rd.DrawDataAsStencil(stencilDataX);
													Arction.RenderingEngine.DrawData.Dispose((object)stencilDataX);
													// X strips build their stencil shape over qqfll's
													// top and height instead of an axis segment.
													Arction.RenderingEngine.DrawData clearDataX = khrud(band, minX, maxX, m_viewXY.qqfll.Top, m_viewXY.qqfll.Height);
													m_rd.ClearDataFromStencil(clearDataX);
													Arction.RenderingEngine.DrawData.Dispose((object)clearDataX);
												}
												else
												{
													eexkt stencilShapeX = khsbg(band, minX, maxX, m_viewXY.qqfll.Top, m_viewXY.qqfll.Height);
													dsvhe.oawjy();
													dsvhe.oawjx(dsvhg);
													dsvhe.oawka(stencilShapeX);
													dsvhe.oawjz();
													Arction.RenderingEngine.DrawData.Dispose((object)stencilShapeX);
												}
											}
											else
											{
												band.qqgdl = null;
											}
											if (!immediate && !clipBeforeStencil)
											{
												dsvhe.oawks(bandClip);
											}
											if (immediate)
											{
												khryc(rectsX, fillsX, 0.0, (float)band.m_dBorderWidth, band.qqffq, useStencilX);
											}
											else
											{
												khsas(rectsX, fillsX, 0, (float)band.m_dBorderWidth, band.qqffq, false);
											}
											// After drawing, the rectangle is clipped to clipRect
											// and appended to the area's list: qqftr for area 0,
											// qqfts otherwise.
											bandRectX.Intersect(clipRect);
											if (areaIndex == 0)
											{
												band.qqftr.Add(bandRectX);
											}
											else
											{
												band.qqfts.Add(bandRectX);
											}
											if (band.m_title.m_bVisible)
											{
												if (immediate)
												{
													khryd(band, areaIndex, clipRect);
												}
												else
												{
													khsba(band, clipRect);
												}
											}
											else
											{
												m_viewXY.m_autoLabelLocator.sqpwv(band.m_title);
											}
											if (useStencilX)
											{
												if (immediate)
												{
													m_rd.ClearStencil(dsvbm, 0);
													m_rd.DisableStencil();
												}
												else
												{
													dsvhe.oawjy();
													dsvhe.oawkb();
												}
											}
										}
									}
									// The tint is undone so the band's stored fill keeps its own
									// colors between renders.
									band.m_fill.qqfef = savedColor;
									band.m_fill.qqfej = savedGradientColor;
									band.m_fill.m_bitmapFill.qqfdt = savedBitmapColor;
								}
							}
						}
					}
				}
			}
			// The final restore mirrors the one done before each throw.
			dsuza = savedWidth;
			dsvge = savedMarginLeft;
			dsvgg = savedMarginRight;
			m_viewXY.m_iMarginLeft = dsvge;
			m_viewXY.m_iMarginRight = dsvgg;
		}

		/// <summary>
		/// With null clipData nothing changes and false is returned. Otherwise the stencil is
		/// cleared with dsvbm and filled from dsvft when the annotation is limited inside graph
		/// margins, or from dsvfu when it is not. clipData's shape is then removed from the
		/// stencil, and true is returned.
		/// </summary>
		private bool BeginAnnotationStencil(Arction.WinForms.Charting.Annotations.AnnotationXY annotation, Arction.RenderingEngine.DrawData clipData)
		{
			if (clipData != null)
			{
				m_rd.ClearStencil(dsvbm, 0);
				if (annotation.m_bLimitInsideGraphMargins)
				{
					m_rd.DrawDataAsStencil(dsvft);
				}
				else
				{
					m_rd.DrawDataAsStencil(dsvfu);
				}
				m_rd.ClearDataFromStencil(clipData);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Disables the stencil when either argument is non-null; with both null it does nothing.
		/// </summary>
		private void EndAnnotationStencil(Arction.RenderingEngine.DrawData firstClipData, Arction.RenderingEngine.DrawData secondClipData)
		{
			if (firstClipData != null || secondClipData != null)
			{
				m_rd.DisableStencil();
			}
		}
	}
}
