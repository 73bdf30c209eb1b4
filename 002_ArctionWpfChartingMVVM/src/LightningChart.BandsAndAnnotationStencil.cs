/*
 * Draws the chart's bands, in two ways: straight through the renderer (m_rd) or by building scene
 * commands (rdxsi). It also wraps annotation drawing in stencil masks. csmfs is called per X axis,
 * axis part, optional segment and layer. It loops over the view's bands, maps each band's value
 * range to pixels, applies clipping and an optional stencil cutout, then draws the fill and title.
 * The band's fill colors and the chart's width and margin fields are restored before it returns.
 * csmft and csmfu are meant as a pair: csmft sets up a stencil that masks out an annotation's
 * target area, and csmfu turns the stencil off again.
 */
using Arction.Licensing;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using SWC = System.Windows.Controls;

namespace Arction.Wpf.ChartingMVVM
{
	partial class LightningChart
	{

		#region Drawing

		/// <summary>
		/// Draws every visible band bound to axisX whose layer matches layer (behind or front).
		/// renderDirect chooses immediate drawing through m_rd over scene building through rdxsi.
		/// minimum and maximum give the visible X range. axisPart 0 reads the first set of axis
		/// fields (xmjoj, ywtpk, ywtpm) and any other value reads the second set. A segmentIndex of
		/// 0 or more limits drawing to one axis segment; the default -1 means no segment.
		/// </summary>
		private void csmfs(bool renderDirect, Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, ryeaw layer, double minimum, double maximum, int axisPart, Arction.RenderingDefinitions.RectangleRD clipRect, int segmentIndex = -1)
		{
			float bottomY, segmentTop, segmentHeight, topY, leftX, rightX;
			bool skip = false;
			// These three fields are saved so they can be written back, with the view's margins,
			// on the normal exit and just before each exception.
			int savedWidth = rdxkc;
			int savedMarginLeft = rdxri;
			int savedMarginRight = rdxrk;
			ryecr segment = null;
			// With a non-negative index, the segment is read from the list that matches axisPart,
			// so the index must be valid for that list.
			if (0 <= segmentIndex)
			{
				if (axisPart == 0)
				{
					segment = axisX.xmjoo.ywtpk[segmentIndex];
				}
				else
				{
					segment = axisX.xmjoo.ywtpl[segmentIndex];
				}
			}
			// When the view has no axis layout object, Layered is used, and then the stack-segment
			// clip below is never applied.
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (this.m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			// The scene clip is pushed before the cutout only when scene building is active and
			// rdxsh exists with txfpf other than yfydq. Otherwise it is pushed after the cutout.
			bool useSceneClip = !renderDirect && this.rdxsh != null && this.rdxsh.txfpf != ryeba.yfydq;
			if (this.m_viewXY.m_listBands != null)
			{
				var bands = this.m_viewXY.m_listBands;
				foreach (Arction.Wpf.ChartingMVVM.SeriesXY.Band band in bands ?? ryeaq<Arction.Wpf.ChartingMVVM.SeriesXY.Band>.mkitd)
				{
					if (band.m_bVisible)
					{
						// A band bound to an axis type whose axis reference is still null gets its
						// axes assigned through yspxo before the ownership test below.
						if ((band.xmiaq == null && band.m_enumBinding == Arction.RenderingDefinitions.AxisBinding.XAxis) || (band.xmiar == null && band.m_enumBinding == AxisBinding.YAxis))
						{
							band.yspxo(this.m_viewXY);
						}
						// Only bands whose X axis is this exact axisX object are handled here.
						// Every other band is left for the call made for its own axis.
						if (band.xmiaq == axisX)
						{
							if (band.m_enumBinding == Arction.RenderingDefinitions.AxisBinding.XAxis)
							{
								// An X-bound band that bkizp rejects stops drawing with a
								// ChartException. The saved fields are restored first, so the
								// caller sees them as they were on entry.
								if (!this.m_viewXY.bkizp(band))
								{
									this.rdxkc = savedWidth;
									this.rdxri = savedMarginLeft;
									this.rdxrk = savedMarginRight;
									this.m_viewXY.m_iMarginLeft = this.rdxri;
									this.m_viewXY.m_iMarginRight = this.rdxrk;
									throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(31880), false);
								}
							}
							// Begin and end may be given in either order. Here they are put in
							// order just for the overlap test, for example begin 8 and end 3 gives
							// the range 3..8.
							double valueMin = band.m_dValueBegin;
							double valueMax = band.m_dValueEnd;
							if (band.m_dValueEnd < band.m_dValueBegin)
							{
								valueMin = band.m_dValueEnd;
								valueMax = band.m_dValueBegin;
							}
							// Y-bound bands always pass this test. X-bound bands pass only if
							// their range overlaps [minimum, maximum], edges included: with a
							// range of 0..10, a band at 10..15 is drawn and one at 11..15 is not.
							if (band.m_enumBinding != AxisBinding.XAxis || (band.xmiaq == axisX && !(maximum < valueMin || valueMax < minimum)))
							{
								if (band.m_enumBinding == AxisBinding.YAxis && !this.m_viewXY.bkizq(band))
								{
									this.rdxkc = savedWidth;
									this.rdxri = savedMarginLeft;
									this.rdxrk = savedMarginRight;
									this.m_viewXY.m_iMarginLeft = this.rdxri;
									this.m_viewXY.m_iMarginRight = this.rdxrk;
									throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(32105), false);
								}
								Arction.Wpf.ChartingMVVM.Axes.AxisY axisY = band.xmiar;
								// eyykb can set skip, which leaves the band out of this pass
								// without an error. Because skip is never reset to false, every
								// later band in the loop is skipped too.
								band.eyykb(ref skip);
								if (!skip)
								{
									// X-bound bands clip to the caller's clipRect. Y-bound bands
									// clip to the view's xmigm rectangle.
									Arction.RenderingDefinitions.RectangleRD clip;
									if (band.m_enumBinding == Arction.RenderingDefinitions.AxisBinding.XAxis)
									{
										clip = clipRect;
									}
									else
									{
										clip = this.m_viewXY.xmigm;
									}
									// In a Stacked or Segmented layout, a band limited to its
									// stack segment has its clip cut down to that Y axis segment's
									// vertical strip within xmigm.
									if (axisY != null && band.m_bLimitYToStackSegment)
									{
										float stackTop, stackHeight;
										axisY.GetGraphSegmentTopAndHeight(out stackTop, out stackHeight);
										if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
										{
											Arction.RenderingDefinitions.RectangleRD stackRect = new Arction.RenderingDefinitions.RectangleRD(this.m_viewXY.xmigm.Left, stackTop, this.m_viewXY.xmigm.Width, stackHeight);
											stackRect.Intersect(clip);
											clip = stackRect;
										}
									}
									// Highlighting below overwrites the three fill colors in
									// place, so they are saved here and restored after drawing and
									// on each early continue.
									Arction.RenderingDefinitions.ColorRD savedFillColor = band.m_fill.xmhzk;
									Arction.RenderingDefinitions.ColorRD savedGradientColor = band.m_fill.xmhzo;
									Arction.RenderingDefinitions.ColorRD savedBitmapColor = band.m_fill.m_bitmapFill.xmhyy;
									// A blinking highlight blends toward rdxjh and increments the
									// rdxjz counter. Any other highlight blends toward a fixed
									// default color. Both use CalculateGradient with 40.
									if (band.IsHighlighted())
									{
										if (band.m_mouseHighlight == Highlight.Blink)
										{
											band.xmhzr = true;
											band.m_fill.xmhzk = band.m_fill.xmhzk.CalculateGradient(this.rdxjh, 40);
											band.m_fill.xmhzo = band.m_fill.xmhzo.CalculateGradient(this.rdxjh, 40);
											band.m_fill.m_bitmapFill.xmhyy = band.m_fill.m_bitmapFill.xmhyy.CalculateGradient(this.rdxjh, 40);
											rdxjz++;
										}
										else
										{
											band.xmhzr = true;
											band.m_fill.xmhzk = band.m_fill.xmhzk.CalculateGradient(Arction.Wpf.ChartingMVVM.ExtensionsClass.jdoza(DefaultColors.srgim), 40);
											band.m_fill.xmhzo = band.m_fill.xmhzo.CalculateGradient(Arction.Wpf.ChartingMVVM.ExtensionsClass.jdoza(DefaultColors.srgim), 40);
											band.m_fill.m_bitmapFill.xmhyy = band.m_fill.m_bitmapFill.xmhyy.CalculateGradient(Arction.Wpf.ChartingMVVM.ExtensionsClass.jdoza(DefaultColors.srgim), 40);
										}
									}
									else
									{
										band.xmhzr = false;
									}
									// In scene mode the clip is reset to Empty first, so the
									// cutout steps below do not inherit a clip from an earlier
									// band.
									if (!renderDirect)
									{
										this.rdxsi.tdbqn(Arction.RenderingDefinitions.RectangleRD.Empty);
									}
									if (band.m_enumBinding == AxisBinding.YAxis)
									{
										bool drawBand = false;
										// Behind bands are drawn only on layer zuahm and the
										// others only on layer gofgw, so each band is drawn once
										// when the method is called once per layer.
										if (band.m_bIsBehind && layer == ryeaw.zuahm)
										{
											drawBand = true;
										}
										else if (!band.m_bIsBehind && layer == ryeaw.gofgw)
										{
											drawBand = true;
										}
										if (drawBand)
										{
											// The band's values are converted to pixel Y inside
											// its Y axis segment. The two ends are put in order
											// because the larger value can map to the smaller
											// pixel.
											band.xmiar.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
											float yBegin = axisY.kwhvo(band.m_dValueBegin, segmentTop, segmentHeight);
											float yEnd = axisY.kwhvo(band.m_dValueEnd, segmentTop, segmentHeight);
											if (yBegin > yEnd)
											{
												bottomY = yBegin;
												topY = yEnd;
											}
											else
											{
												topY = yBegin;
												bottomY = yEnd;
											}
											// A band limited to its segment is clamped to the
											// segment's pixel span. Otherwise its edges are
											// rounded to whole pixels. Height includes both edge
											// rows: top 20 and bottom 29 give 10.
											if (band.m_bLimitYToStackSegment)
											{
												if (topY < segmentTop)
												{
													topY = segmentTop;
												}
												if (segmentTop + segmentHeight < bottomY)
												{
													bottomY = segmentTop + segmentHeight;
												}
											}
											else
											{
												topY = MathRoutines.RoundToInt(topY);
												bottomY = MathRoutines.RoundToInt(bottomY);
											}
											float height = bottomY - topY + 1;
											float left = (axisPart == 0 ? (axisX.xmjoj.Left) : (axisX.xmjok.Left));
											float right = (axisPart == 0 ? (axisX.xmjoj.Right) : (axisX.xmjok.Right));
											bool reversed = axisX.m_bReversed;
											float borderMargin = (int)band.m_dBorderWidth + 1f;
											// For a segmented X axis, left and right track the
											// segment span, and the result is kept in xmipc. When
											// xmipb is false and segments are enabled, the span
											// starts from the xmipc edge stored by an earlier
											// segment. Reversed axes mirror this and store the
											// left edge instead of the right.
											if (segment != null)
											{
												float gap = 0;
												bool segmentsEnabled = axisX.fpfks(axisPart);
												if (0 <= segment.cunxf)
												{
													gap = (float)axisX.xmjpa[segment.cunxf].m_dGap;
												}
												if (!band.xmipb & segmentsEnabled)
												{
													if (reversed)
													{
														left = axisX.xmjos.cunxg.Left - gap - 0.5f;
														right = band.xmipc;
													}
													else
													{
														left = band.xmipc;
														right = axisX.xmjos.cunxg.Right + gap;
													}
												}
												else if (segmentsEnabled)
												{
													if (reversed)
													{
														left = segment.cunxg.Left - gap - 0.5f;
														right = segment.cunxg.Right;
													}
													else
													{
														left = segment.cunxg.Left;
														right = segment.cunxg.Right + gap;
													}
												}
												else if (axisPart == 0)
												{
													left = axisX.xmjoj.Left;
													right = axisX.xmjoj.Right;
												}
												else
												{
													left = axisX.xmjok.Left;
													right = axisX.xmjok.Right;
												}
												if (reversed)
												{
													band.xmipc = (int)left;
												}
												else
												{
													band.xmipc = (int)right;
												}
											}
											else
											{
												// With no segment, the span covers the area from
												// rdxkf to rdxke minus rdxkg, widened by the border
												// width plus one pixel (borderMargin).
												left = this.rdxkf - borderMargin;
												right = this.rdxke - this.rdxkg - this.rdxkf + 2 * borderMargin;
											}
											// xmipb is cleared after the first segment pass. Later
											// calls for this band then continue from the stored
											// xmipc edge.
											band.xmipb = false;
											// The horizontal extent of xmiov is one pixel inside
											// rdxkf on each side. For example, rdxkf 50, rdxke 800
											// and rdxkg 30 give X 51 and width 718.
											band.xmiov = new Arction.RenderingDefinitions.RectangleRD(this.rdxkf + 1, topY, this.rdxke - this.rdxkg - this.rdxkf - 2, height);

											// When auto title placement is on for both the view
											// and the band, xmiov is cut to the graph area.
											if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
											{
												band.xmiov.Intersect(this.m_viewXY.xmigm);
											}
											// The rectangle that is drawn uses xmiov's horizontal
											// extent and the computed top and height, always cut
											// to the graph area.
											Arction.RenderingDefinitions.RectangleRD bandRect = new Arction.RenderingDefinitions.RectangleRD();
											bandRect.X = band.xmiov.X;
											bandRect.Y = topY;
											bandRect.Width = band.xmiov.Width;
											bandRect.Height = height;
											bandRect.Intersect(this.m_viewXY.xmigm);
											List<Arction.RenderingDefinitions.RectangleRD> rects = new List<Arction.RenderingDefinitions.RectangleRD>();
											rects.Add(bandRect);
											List<Fill> fills = new List<Fill>();
											fills.Add(band.m_fill);
											if (useSceneClip)
											{
												this.rdxsi.tdbqn(clip);
											}
											// A band with a cutout (xmiym) gets a stencil. The
											// band rectangle is drawn into the stencil and the
											// cutout shape is cleared from it, so the fill that
											// follows leaves the cutout empty. Without a cutout,
											// xmiyn is set to null.
											bool hasCutout = band.xmiym != null;
											if (hasCutout)
											{
												if (renderDirect)
												{
													this.m_rd.ClearStencil(this.rdxmq, 0);
													Arction.RenderingEngine.DrawData stencilData = this.m_rd.MakeRectListDrawData(rects.ToArray(), Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.Direction.TopDown, 0, Arction.RenderingDefinitions.ColorRD.White);
													this.m_rd.DrawDataAsStencil(stencilData);
													Arction.RenderingEngine.DrawData.Dispose(stencilData);
													Arction.RenderingEngine.DrawData cutoutData = this.csmbz(band, minimum, maximum, segmentTop, segmentHeight);
													this.m_rd.ClearDataFromStencil(cutoutData);
													Arction.RenderingEngine.DrawData.Dispose(cutoutData);
												}
												else
												{
													// Scene mode records the same masking as commands:
													// tdbpt, then tdbps with rdxsk, then the cutout
													// scene through tdbpv, closed with tdbpu.
													ryehh cutoutScene = this.csmjc(band, minimum, maximum, segmentTop, segmentHeight);
													this.rdxsi.tdbpt();
													this.rdxsi.tdbps(this.rdxsk);
													this.rdxsi.tdbpv(cutoutScene);
													this.rdxsi.tdbpu();
													Arction.RenderingEngine.DrawData.Dispose(cutoutScene);
												}
											}
											else
											{
												band.xmiyn = null;
											}
											// Without the early scene clip, the band clip is
											// pushed here, so it covers the fill but not the
											// cutout commands recorded above.
											if (!renderDirect && !useSceneClip)
											{
												this.rdxsi.tdbqn(clip);
											}
											// The fill is drawn with csmfy in direct mode, which
											// is told about the cutout, or recorded with csmio in
											// scene mode.
											if (renderDirect)
											{
												this.csmfy(rects, fills, 0.0, (float)band.m_dBorderWidth, band.xmiav, hasCutout);
											}
											else
											{
												this.csmio(rects, fills, 0, (float)band.m_dBorderWidth, band.xmiav, false);
											}
											// A hidden title is passed to the auto label locator's
											// gwrvu instead of being drawn.
											if (band.m_title.m_bVisible)
											{
												if (renderDirect)
												{
													this.csmfz(band, axisPart, clipRect);
												}
												else
												{
													this.csmiw(band, clipRect);
												}
											}
											else
											{
												this.m_viewXY.m_autoLabelLocator.gwrvu(band.m_title);
											}
											// Stencil state set up for the cutout is torn down
											// after the title, so the title is drawn under the
											// same mask as the fill.
											if (hasCutout)
											{
												if (renderDirect)
												{
													this.m_rd.ClearStencil(this.rdxmq, 0);
													this.m_rd.DisableStencil();
												}
												else
												{
													this.rdxsi.tdbpt();
													this.rdxsi.tdbpw();
												}
											}
											// The caller's clipRect is put back, so the next band
											// or the caller's later drawing does not keep this
											// band's clip.
											if (renderDirect)
											{
												this.m_rd.SetClipRect(clipRect);
											}
											else
											{
												this.rdxsi.tdbqn(clipRect);
											}
										}
									}
									else if (band.m_enumBinding == AxisBinding.XAxis)
									{
										bool drawBand = false;
										if (band.m_bIsBehind && layer == ryeaw.zuahm)
										{
											drawBand = true;
										}
										else if (!band.m_bIsBehind && layer == ryeaw.gofgw)
										{
											drawBand = true;
										}
										if (drawBand)
										{
											//From band(strt,end) to pixelpos corresponding to graph margins
											ryecq scale;
											if (axisPart == 0)
											{
												scale = axisX.xmjoo.ywtpm;
											}
											else
											{
												scale = axisX.xmjoo.ywtpn;
											}
											// By default the pixel span runs from the left margin
											// to the width minus the right margin. For example,
											// rdxkc 1000, rdxri 60 and rdxrk 40 give 60..960 and
											// 900 pixels.
											double scaleValue = scale.uelrp;
											int widthPx = rdxkc - rdxri - rdxrk;
											float pixelLeft = rdxri;
											float pixelRight = rdxkc - rdxrk;
											// Inside a segment the span is cut to that segment.
											// The right end is the smaller of the margin edge and
											// the segment's right edge plus 0.5, truncated to
											// whole pixels.
											if (segment != null)
											{
												pixelLeft = (int)segment.cunxg.Left;
												pixelRight = (int)((pixelRight < segment.cunxg.Right) ? (pixelRight) : ((float)(segment.cunxg.Right + 0.5)));
												widthPx = (int)(pixelRight - pixelLeft);

											}
											// fpfkw maps each band value to a pixel X using the
											// scale value and the transformed range ends. The
											// results are rounded and put in order.
											float xBegin = (float)axisX.fpfkw(minimum, axisX.dcfeu(minimum), axisX.dcfeu(maximum), band.m_dValueBegin, scaleValue, widthPx, pixelLeft, pixelRight);
											float xEnd = (float)axisX.fpfkw(minimum, axisX.dcfeu(minimum), axisX.dcfeu(maximum), band.m_dValueEnd, scaleValue, widthPx, pixelLeft, pixelRight);
											xBegin = MathRoutines.RoundToInt(xBegin);
											xEnd = MathRoutines.RoundToInt(xEnd);
											if (xEnd > xBegin)
											{
												rightX = xEnd;
												leftX = xBegin;
											}
											else
											{
												leftX = xEnd;
												rightX = xBegin;
											}
											// A band lying wholly outside the view margins is
											// skipped. Its title goes to gwrvu and its colors are
											// restored before continue.
											if (rightX < this.m_viewXY.m_iMarginLeft || this.rdxkc - this.m_viewXY.m_iMarginRight < leftX)
											{
												this.m_viewXY.m_autoLabelLocator.gwrvu(band.m_title);
												band.m_fill.xmhzk = savedFillColor;
												band.m_fill.xmhzo = savedGradientColor;
												band.m_fill.m_bitmapFill.xmhyy = savedBitmapColor;
												continue;
											}
											float borderWidth = (float)band.m_dBorderWidth;
											// The rectangle spans the graph height plus the border
											// width above and below, with both edge columns
											// included: leftX 100 and rightX 199 give width 100.
											Arction.RenderingDefinitions.RectangleRD bandRect = new Arction.RenderingDefinitions.RectangleRD(leftX, this.m_viewXY.xmigm.Top - borderWidth, rightX - leftX + 1, this.m_viewXY.xmigm.Height + borderWidth * 2);
											if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
											{
												bandRect.Intersect(clipRect);
											}
											// The clipRect intersection applied above only decides
											// whether the band is skipped as empty. The rectangle
											// is then rebuilt without it, so the full band is
											// drawn under the clip.
											if (bandRect.Width <= 0 || bandRect.Height <= 0)
											{
												this.m_viewXY.m_autoLabelLocator.gwrvu(band.m_title);
												band.m_fill.xmhzk = savedFillColor;
												band.m_fill.xmhzo = savedGradientColor;
												band.m_fill.m_bitmapFill.xmhyy = savedBitmapColor;
												continue;
											}
											// Rebuilt at full size, so the clipRect intersection
											// made for the emptiness test does not shrink the
											// drawn band.
											bandRect = new Arction.RenderingDefinitions.RectangleRD(leftX, this.m_viewXY.xmigm.Top - borderWidth, rightX - leftX + 1, this.m_viewXY.xmigm.Height + borderWidth * 2);
											List<Arction.RenderingDefinitions.RectangleRD> rects = new List<Arction.RenderingDefinitions.RectangleRD>();
											rects.Add(bandRect);
											List<Fill> fills = new List<Fill>();
											fills.Add(band.m_fill);
											if (useSceneClip)
											{
												this.rdxsi.tdbqn(clip);
											}
											bool hasCutout = band.xmiym != null;
											if (hasCutout)
											{
												if (renderDirect)
												{
													this.m_rd.ClearStencil(this.rdxmq, 0);
													Arction.RenderingEngine.DrawData stencilData = this.m_rd.MakeRectListDrawData(rects.ToArray(), Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.Direction.TopDown, 0, Arction.RenderingDefinitions.ColorRD.White);
													this.m_rd.DrawDataAsStencil(stencilData);
													Arction.RenderingEngine.DrawData.Dispose(stencilData);
													// The cutout for an X-bound band is built over the
													// full graph height from xmigm, not over a Y axis
													// segment.
													Arction.RenderingEngine.DrawData cutoutData = this.csmbz(band, minimum, maximum, this.m_viewXY.xmigm.Top, this.m_viewXY.xmigm.Height);
													this.m_rd.ClearDataFromStencil(cutoutData);
													Arction.RenderingEngine.DrawData.Dispose(cutoutData);
												}
												else
												{
													ryehh cutoutScene = this.csmjc(band, minimum, maximum, this.m_viewXY.xmigm.Top, this.m_viewXY.xmigm.Height);
													this.rdxsi.tdbpt();
													this.rdxsi.tdbps(this.rdxsk);
													this.rdxsi.tdbpv(cutoutScene);
													this.rdxsi.tdbpu();
													Arction.RenderingEngine.DrawData.Dispose(cutoutScene);
												}
											}
											else
											{
												band.xmiyn = null;
											}
											if (!renderDirect && !useSceneClip)
											{
												this.rdxsi.tdbqn(clip);
											}
											if (renderDirect)
											{
												this.csmfy(rects, fills, 0.0, (float)band.m_dBorderWidth, band.xmiav, hasCutout);
											}
											else
											{
												this.csmio(rects, fills, 0, (float)band.m_dBorderWidth, band.xmiav, false);
											}
											// After drawing, the visible part of the rectangle is
											// added to xmiot for axis part 0 or to xmiou for any
											// other part. This collects one rectangle per drawn
											// pass.
											bandRect.Intersect(clipRect);
											if (axisPart == 0)
											{
												band.xmiot.Add(bandRect);
											}
											else
											{
												band.xmiou.Add(bandRect);
											}
											if (band.m_title.m_bVisible)
											{
												if (renderDirect)
												{
													this.csmfz(band, axisPart, clipRect);
												}
												else
												{
													this.csmiw(band, clipRect);
												}
											}
											else
											{
												this.m_viewXY.m_autoLabelLocator.gwrvu(band.m_title);
											}
											if (hasCutout)
											{
												if (renderDirect)
												{
													this.m_rd.ClearStencil(this.rdxmq, 0);
													this.m_rd.DisableStencil();
												}
												else
												{
													this.rdxsi.tdbpt();
													this.rdxsi.tdbpw();
												}
											}
										}
									}
									// Runs for every band that was not skipped, including Y-bound
									// bands on the wrong layer, so highlight colors never carry
									// over to the next frame.
									band.m_fill.xmhzk = savedFillColor;
									band.m_fill.xmhzo = savedGradientColor;
									band.m_fill.m_bitmapFill.xmhyy = savedBitmapColor;
								}
							}
						}
					}
				}
			}
			// On the normal exit the saved width and margins are restored and copied into the
			// view's margins, the same as on the error paths.
			this.rdxkc = savedWidth;
			this.rdxri = savedMarginLeft;
			this.rdxrk = savedMarginRight;
			this.m_viewXY.m_iMarginLeft = this.rdxri;
			this.m_viewXY.m_iMarginRight = this.rdxrk;
		} // csmfs
		/// <summary>
		/// When targetData is non-null, fills the stencil with a base area and clears targetData's
		/// shape from it, then returns true. The base area is rdxqx if the annotation is limited to
		/// the graph margins and rdxqy otherwise. With null it changes nothing and returns false.
		/// </summary>
		private bool csmft(Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY annotation, Arction.RenderingEngine.DrawData targetData)
		{
			if (targetData != null)
			{
				// The stencil is cleared first so masks left by earlier drawing do not add to this
				// one.
				this.m_rd.ClearStencil(this.rdxmq, 0);
				if (annotation.m_bLimitInsideGraphMargins)
				{
					this.m_rd.DrawDataAsStencil(this.rdxqx);
				}
				else
				{
					this.m_rd.DrawDataAsStencil(this.rdxqy);
				}
				this.m_rd.ClearDataFromStencil(targetData);
				return true;
			}
			return false;
		} // csmft
		/// <summary>
		/// Ends stencil masking by disabling the stencil when either draw data is non-null. If both
		/// are null it does nothing, matching csmft, which enables no stencil for null data.
		/// </summary>
		private void csmfu(Arction.RenderingEngine.DrawData firstData, Arction.RenderingEngine.DrawData secondData)
		{
			if (firstData != null || secondData != null)
			{
				this.m_rd.DisableStencil();
			}
		} // csmfu
		#endregion
	} // LightningChart
} // Arction.Wpf.ChartingMVVM
