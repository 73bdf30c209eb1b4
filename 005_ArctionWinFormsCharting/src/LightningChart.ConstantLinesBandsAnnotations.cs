/*
 * Draws the XY view's constant lines, bands and annotations onto dsvhe, the object that receives
 * every geometry, mask and clipping call here. khsat handles constant lines and khsau handles
 * bands; both go through m_viewXY's lists for one X axis, one layer pass and one page. Each
 * resolves axes lazily through ylogk, validates indices with lfmzi/lfmzj (throwing ChartException
 * on failure), converts values to pixels through the axes, and clips the result. khsav draws a
 * single annotation's shadow, arrow, fill, border and text, using khsaw, khsax and khsay to open
 * and close masks. Page index 0 selects one field of each paired per-page field; any other page
 * index selects the other.
 */
using System;
using System.Collections.Generic;

using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Annotations;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : IChartNode
	{
		/// <summary>
		/// Draws, for the given X axis, the visible constant lines that belong to the current layer
		/// pass, each as a horizontal segment at its Y value clipped to a computed rectangle. A
		/// line with m_bIsBehind true is drawn only when layer equals default(eexei); one with
		/// m_bIsBehind false is drawn only when layer equals eexei.tilln.
		/// </summary>
		private void khsat(Arction.WinForms.Charting.Axes.AxisX xAxis, eexei layer, int pageIndex, RectangleRD clipRect)
		{
			// A null or empty list leaves nothing to draw, so the method returns before any axis
			// or layout lookup.
			if ((m_viewXY.m_listConstantLineSeries == null) || (m_viewXY.m_listConstantLineSeries.Count < 1))
			{
				return;
			}

			// These locals are declared outside the loop, so their values carry from one line to
			// the next and are only overwritten for lines that reach the drawing step.
			float segmentTop = 0.0f;
			float segmentHeight = 0.0f;
			float lineY;
			Boolean skipDrawing = false;

			// Layered is the fallback when the view has no axis layout object; only Stacked and
			// Segmented later turn on clipping to the Y axis segment.
			YAxesLayout yLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}

			foreach (ConstantLine line in m_viewXY.m_listConstantLineSeries)
			{
				// Lines with a negative X or Y axis index, or that are hidden, are skipped without
				// any error.
				if (line.m_iAssignXAxisIndex >= 0 && line.m_iAssignYAxisIndex >= 0 && line.m_bVisible == true)
				{
					// When qqhfq reports false for this view, ylogk is called with the view before
					// the axis references are checked.
					if (line.qqhfh(m_viewXY) == false)
					{
						line.ylogk(m_viewXY);
					}

					// An X axis index that fails validation throws, which stops the whole drawing
					// pass instead of skipping only this line.
					if (m_viewXY.lfmzi(line) == false)
					{
						throw (new ChartException(this, MessageType.InvalidAxisIndexForSeries, "ConstantLine", false));
					}

					// Only lines bound to the axis being drawn are handled in this call; the Y
					// axis check runs only after this match.
					if (line.qqffl == xAxis)
					{
						if (m_viewXY.lfmzj(line) == false)
						{
							throw (new ChartException(this, MessageType.InvalidAxisIndexForSeries, "ConstantLine/YAxis", false));
						}

						Boolean drawInThisLayer;
						if (line.m_bIsBehind == true && layer == default(eexei))
						{
							drawInThisLayer = true;
						}
						else if ((line.m_bIsBehind == false) && (layer == eexei.tilln))
						{
							drawInThisLayer = true;
						}
						else
						{
							drawInThisLayer = false;
						}

						if (drawInThisLayer)
						{
							Axes.AxisY yAxis = line.qqffm;

							// The segment top and height of the line's own Y axis are used both to
							// convert the value to a pixel Y and, for stacked layouts, to clip
							// vertically.
							yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
							// qqhfq may set skipDrawing to true, which suppresses drawing and all
							// rectangle updates for this line.
							line.qqhfq(ref skipDrawing);

							if (skipDrawing == false)
							{
								// A gap of -1 remains when the axis has no qqgts or its acfok
								// index is negative; gap is only read later when qqgts is
								// non-null.
								float gap = -1;

								Boolean reversed = xAxis.m_bReversed;
								if (xAxis.qqgts != null && 0 <= xAxis.qqgts.acfok)
								{
									gap = (float)xAxis.qqgua[xAxis.qqgts.acfok].m_dGap;
								}

								// The horizontal extent comes from qqgtj for page 0 and from qqgtk
								// for any other page.
								float left;
								if (pageIndex == 0)
								{
									left = line.qqffl.qqgtj.Left;
								}
								else
								{
									left = line.qqffl.qqgtk.Left;
								}

								float right;
								if (pageIndex == 0)
								{
									right = line.qqffl.qqgtj.Right;
								}
								else
								{
									right = line.qqffl.qqgtk.Right;
								}

								// mhwpo(pageIndex) decides whether the scale-break adjustment
								// below is applied for this page.
								Boolean scaleBreaks = xAxis.mhwpo(pageIndex);
								eexkt lineData = null;

								lineY = yAxis.egjfg(line.m_dValue, segmentTop, segmentHeight);

								// With scale breaks the line is drawn piece by piece, and qqfua
								// carries the edge from one piece to the next. Non-reversed
								// example: acfol.Right = 300 and gap = 5 give right = 305 and
								// qqfua = 305, so the next call, if qqftz is false, starts at left
								// = 305. The reversed axis mirrors this using acfol.Left - gap.
								if (xAxis.qqgts != null && scaleBreaks)
								{
									if (reversed)
									{
										if (line.qqftz == false)
										{
											right = line.qqfua;
										}
										// The cast truncates the fractional part before the value
										// is stored in qqfua.
										left = (int)(xAxis.qqgts.acfol.Left - gap);
										line.qqfua = left;
									}
									else
									{
										if (line.qqftz == false)
										{
											left = line.qqfua;
										}
										right = xAxis.qqgts.acfol.Right + gap;
										line.qqfua = (int)right;
									}
								}

								// qqftn holds the line's rectangle: it starts at dsuzd, spans
								// dsuzc - dsuzd - dsuze, and is centred on lineY with the line
								// width as height. Example: lineY = 100, width 3 gives top
								// (int)98.5 = 98 and height 3.
								if (pageIndex == 0)
								{
									line.qqftn = new RectangleRD(dsuzd, (int)(lineY - (line.m_lineStyle.m_dWidth / 2.0)), dsuzc - dsuzd - dsuze, (int)(line.m_lineStyle.m_dWidth));
								}
								else
								{
									line.qqftn = new RectangleRD(dsuzd, (int)(lineY - (line.m_lineStyle.m_dWidth / 2.0)), dsuzc - dsuzd - dsuze, (int)(line.m_lineStyle.m_dWidth));
								}

								RectangleRD highLightClipping_Paint;
								RectangleRD plottingClipping;
								// A highlighted line is drawn 2 px wider, in a colour from
								// CalculateGradient between the line colour and the highlight
								// colour at 50. Blink mode takes the colour from dsuyf and
								// increments dsuyx; qqfem records whether the highlight path ran.
								if (line.IsHighlighted())
								{
									ColorRD tempColor = ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);
									float temp = 0;
									if (line.m_mouseHighlight == Highlight.Blink)
									{
										line.qqfem = true;
										tempColor = dsuyf;
										++dsuyx;

										temp = 2f;
									}
									else
									{
										line.qqfem = true;
										tempColor = ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);
										temp = 2f;
									}
									ColorRD colorRD = line.m_lineStyle.qqfef.CalculateGradient(tempColor, 50.0);
									// The segment runs from dsvge to dsuza - dsvgg at lineY; how
									// much of it shows is decided by the clipping set later, not
									// by these end points.
									lineData = dsvhe.oawkj(new PointFloat[] 
									{
										new PointFloat(dsvge, lineY), 
										new PointFloat(dsuza - dsvgg, lineY)
									}, false, (float)(line.m_lineStyle.m_dWidth + temp), line.m_lineStyle.m_enumPattern, line.m_lineStyle.m_iPatternScale, line.m_lineStyle.m_enumAntiAliasing, colorRD.ToArgb(), line.m_lineStyle.qqfeq, true, false);
								}
								else
								{
									line.qqfem = false;
									lineData = dsvhe.oawkj(new PointFloat[] 
									{
										new PointFloat(dsvge, lineY), 
										new PointFloat(dsuza - dsvgg, lineY)
									}, false, (float)line.m_lineStyle.m_dWidth, line.m_lineStyle.m_enumPattern, line.m_lineStyle.m_iPatternScale, line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.qqfef.ToArgb(), line.m_lineStyle.qqfeq, true, false);
								}

								// The paint clip keeps clipRect's vertical extent and replaces its
								// horizontal extent with left..right. qqftz is cleared after each
								// draw, so the next call's starting edge comes from qqfua again.
								highLightClipping_Paint = clipRect;
								highLightClipping_Paint.X = left;
								highLightClipping_Paint.Width = right - left;
								line.qqftz = false;

								// In stacked or segmented layouts this limits the line to its Y
								// segment. Example: segmentTop = 200 and height 150 clip to y
								// 200..350, intersected with clipRect.
								if (line.m_bLimitYToStackSegment && (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented))
								{
									RectangleRD tempRect = new RectangleRD(highLightClipping_Paint.Left, segmentTop, highLightClipping_Paint.Width, segmentHeight);
									tempRect.Intersect(clipRect);
									plottingClipping = tempRect;
								}
								else
								{
									plottingClipping = highLightClipping_Paint;
								}

								// With a custom mask (qqgdk), khsbg builds mask geometry over the
								// X axis range and is drawn between oawjy and oawjz under the
								// paint clip; oawkb is called after the line is drawn.
								if (line.qqgdk != null)
								{
									dsvhe.oawjy();
									dsvhe.oawjw(highLightClipping_Paint);

									eexkt maskData = this.khsbg(line, xAxis.m_dMinimum, xAxis.m_dMaximum, segmentTop, segmentHeight);
									dsvhe.oawka(maskData);

									dsvhe.oawjz();
									DrawData.Dispose(maskData);
								}

								dsvhe.oawks(plottingClipping);
								dsvhe.oawke(lineData, true);
								if (line.qqgdk != null)
								{
									dsvhe.oawkb();
								}
								
								// The line geometry is rebuilt on every pass, so it is disposed
								// here; DisposeAndNull also releases qqfwn and sets it to null.
								lineData.Dispose();

								DrawData.DisposeAndNull(ref line.qqfwn);
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Draws the visible bands for one X axis, layer pass, X value range and page. A negative
        /// segmentIndex, the default, means no segment; otherwise the segment comes from olkpl on
        /// page 0 or olkpm on other pages. The clipping read at the start is restored at the end,
        /// so callers see no clipping change.
        /// </summary>
        private void khsau(Arction.WinForms.Charting.Axes.AxisX xAxis, eexei layer, double minimum, double maximum, Int32 pageIndex, RectangleRD clipRect, Int32 segmentIndex = -1)
        {
            float segmentTop;
            float segmentHeight;
            float bottom;
            float top;
            float rightX;
            float leftX;
            RectangleRD previousClipping = dsvhe.oawkr();
            eexgc segment = null;

            if (0 <= segmentIndex)
            {
                if (pageIndex == 0)
                {
                    segment = xAxis.qqgto.olkpl[segmentIndex];
                }
                else
                {
                    segment = xAxis.qqgto.olkpm[segmentIndex];
                }
            }

            YAxesLayout yLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // A null band list skips straight to restoring the saved clipping.
            if (m_viewXY.m_listBands != null)
            {
                foreach (Band band in m_viewXY.m_listBands)
                {
                    if (band.m_bVisible == true)
                    {
                        // && binds tighter than ||, so this reads (X-bound and qqffl null) or
                        // (Y-bound and qqffm null); only then is ylogk called.
                        if (band.qqffl == null && band.m_enumBinding == AxisBinding.XAxis || band.qqffm == null && band.m_enumBinding == AxisBinding.YAxis)
                        {
                            band.ylogk(m_viewXY);
                        }

                        if (band.m_enumBinding == AxisBinding.XAxis)
                        {
                            if (m_viewXY.lfmzi(band) == false)
                            {
                                throw (new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Band", false));
                            }
                        }

                        double range0;
                        double range1;
                        // The range is ordered so range0 <= range1 whatever order the band was
                        // given in. Example: Begin = 10, End = 4 gives range0 = 4, range1 = 10.
                        if (band.m_dValueEnd < band.m_dValueBegin)
                        {
                            range0 = band.m_dValueEnd;
                            range1 = band.m_dValueBegin;
                        }
                        else
                        {
                            range0 = band.m_dValueBegin;
                            range1 = band.m_dValueEnd;
                        }

                        // Bands not bound to X always pass this test. X-bound bands must belong to
                        // this axis and overlap [minimum, maximum]. Example: minimum 0, maximum
                        // 100 and a band of 120..150 gives maximum < range0, so the band is
                        // skipped.
                        if (band.m_enumBinding != AxisBinding.XAxis || band.qqffl == xAxis && !(maximum < range0) && !(range1 < minimum))
                        {
                            if (band.m_enumBinding == AxisBinding.YAxis)
                            {
                                if (m_viewXY.lfmzj(band) == false)
                                {
                                    throw (new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Band(YAxis)", false));
                                }
                            }

                            Arction.WinForms.Charting.Axes.AxisY yAxis = band.qqffm;
                            // A Y-bound band whose range lies wholly outside the Y axis
                            // minimum..maximum is skipped before any drawing state changes.
                            if (band.m_enumBinding == AxisBinding.YAxis && (band.qqffm != yAxis || yAxis.m_dMaximum < range0 || range1 < yAxis.m_dMinimum))
                            {
                                continue;
                            }

                            Boolean skipDrawing = false;
                            band.qqhfq(ref skipDrawing);

                            if (skipDrawing == false)
                            {
                                RectangleRD plottingClipping;
                                // X-bound bands clip to the caller's clipRect; Y-bound bands clip
                                // to the view's qqfll rectangle.
                                if (band.m_enumBinding == AxisBinding.XAxis)
                                {
                                    plottingClipping = clipRect;
                                }
                                else
                                {
                                    plottingClipping = m_viewXY.qqfll;
                                }

                                RectangleRD bandClipping;
                                // With m_bLimitYToStackSegment in a stacked or segmented layout,
                                // the clip is narrowed to the Y axis segment's vertical span
                                // across qqfll's full width. This applies to X-bound bands as
                                // well, whenever their Y axis reference is set.
                                if (yAxis != null && band.m_bLimitYToStackSegment)
                                {
                                    float stackTop;
                                    yAxis.GetGraphSegmentTopAndHeight(out stackTop, out segmentHeight);

                                    if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                                    {
                                        RectangleRD tempRect = new RectangleRD(m_viewXY.qqfll.Left, stackTop, m_viewXY.qqfll.Width, segmentHeight);
                                        tempRect.Intersect(plottingClipping);
                                        bandClipping = tempRect;
                                    }
                                    else
                                    {
                                        bandClipping = plottingClipping;
                                    }
                                }
                                else
                                {
                                    bandClipping = plottingClipping;
                                }

                                // The fill colours are saved so they can be written back on the
                                // early-skip paths below and after drawing while the band is being
                                // dragged.
                                ColorRD savedColor = band.m_fill.qqfef;
                                ColorRD savedGradientColor = band.m_fill.qqfej;
                                ColorRD savedBitmapColor = band.m_fill.m_bitmapFill.qqfdt;

                                // This flag decides whether bandClipping is applied before the
                                // custom mask is built or after it.
                                Boolean attachColorTransFilter = dsvhd.fvyjy != eexem.ovuwo;

                                // Clipping is set to an empty rectangle before either branch sets
                                // its own clip.
                                dsvhe.oawks(RectangleRD.Empty);

                                if (band.m_enumBinding == AxisBinding.YAxis)
                                {
                                    Boolean behindState = false;
                                    if (band.m_bIsBehind == true && layer == default(eexei))
                                    {
                                        behindState = true;
                                    }
                                    else if ((band.m_bIsBehind == false) && (layer == eexei.tilln))
                                    {
                                        behindState = true;
                                    }

                                    // Begin and end are converted to pixel Y and ordered into top
                                    // and bottom, then rounded. Example: y1 = 240, y2 = 180 gives
                                    // top 180, bottom 240.
                                    if (behindState)
                                    {
                                        band.qqffm.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                                        float y1 = yAxis.egjfg(band.m_dValueBegin, segmentTop, segmentHeight);
                                        float y2 = yAxis.egjfg(band.m_dValueEnd, segmentTop, segmentHeight);
                                        if (y1 > y2)
                                        {
                                            bottom = y1;
                                            top = y2;
                                        }
                                        else
                                        {
                                            top = y1;
                                            bottom = y2;
                                        }

                                        top = MathRoutines.RoundToInt(top);
                                        bottom = MathRoutines.RoundToInt(bottom);

                                        // With a segment, qqfua receives the scale-break edge from
                                        // xAxis.qqgts.acfol, offset by the gap: left minus gap
                                        // minus 0.5 on a reversed axis, right plus gap otherwise.
                                        if (segment != null)
                                        {
                                            float gap = -1;
                                            if (0 <= segment.acfok)
                                            {
                                                gap = (float)xAxis.qqgua[segment.acfok].m_dGap;
                                            }

                                            if (xAxis.m_bReversed == true)
                                            {
                                                band.qqfua = (int)(xAxis.qqgts.acfol.Left - gap - 0.5f);
                                            }
                                            else
                                            {
                                                band.qqfua = (int)(xAxis.qqgts.acfol.Right + gap);
                                            }
                                        }

                                        band.qqftz = false;

                                        // qqftt is inset 1 px from each horizontal edge of
                                        // dsuzd..dsuzc - dsuze, and its height counts both ends.
                                        // Example: top 180, bottom 240 gives height 61.
                                        band.qqftt = new RectangleRD(dsuzd + 1, top, dsuzc - dsuze - dsuzd - 2, bottom - top + 1);
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement == true)
                                        {
                                            band.qqftt.Intersect(m_viewXY.qqfll);
                                        }

                                        // The fill rectangle takes its X extent from qqftt and its
                                        // Y extent from top..bottom, then is cut to qqfll; khsas
                                        // receives it as a one-element list together with the band
                                        // fill.
                                        RectangleRD seriesArea_Clipping;
                                        seriesArea_Clipping = new RectangleRD();
                                        seriesArea_Clipping.X = band.qqftt.X;
                                        seriesArea_Clipping.Y = top;
                                        seriesArea_Clipping.Width = band.qqftt.Width;
                                        seriesArea_Clipping.Height = bottom - top + 1;
                                        seriesArea_Clipping.Intersect(m_viewXY.qqfll);

                                        List<RectangleRD> singleEntry_Array = new List<RectangleRD>();
                                        singleEntry_Array.Add(seriesArea_Clipping);

                                        List<Fill> fillList = new List<Fill>();
                                        fillList.Add(band.m_fill);

                                        if (attachColorTransFilter)
                                        {
                                            dsvhe.oawks(bandClipping);
                                        }

                                        // With a custom mask, a white colour-transform filter
                                        // covering 0,0,dsuza,dsuyz and the khsbg mask are drawn
                                        // between oawjy and oawjz, and both are disposed at once.
                                        Boolean customMask = band.qqgdk != null;
                                        if (customMask)
                                        {
                                            eexkt maskData = this.khsbg(band, minimum, maximum, segmentTop, segmentHeight);
                                            eexkt colorTransFilter = dsvhe.oawko(
                                                new RectangleRD(
                                                    0f, 0f, dsuza, dsuyz), 0, ColorRD.White, ColorRD.White, 0);
                                            dsvhe.oawjy();
                                            dsvhe.oawjx(colorTransFilter);
                                            dsvhe.oawka(maskData);
                                            dsvhe.oawjz();
                                            DrawData.Dispose(maskData);
                                            DrawData.Dispose(colorTransFilter);
                                        }

                                        if (!attachColorTransFilter)
                                        {
                                            dsvhe.oawks(bandClipping);
                                        }

                                        khsas(singleEntry_Array, fillList, 0, (float)band.m_dBorderWidth, band.qqffq, false);
                                        // A hidden title is still passed to the auto label
                                        // locator's sqpwv with the title, as on the other paths
                                        // that do not draw the band's title.
                                        if (band.m_title.m_bVisible)
                                        {
                                            khsba(band, clipRect);
                                        }
                                        else
                                        {
                                            m_viewXY.m_autoLabelLocator.sqpwv(band.m_title);
                                        }

                                        if (customMask)
                                        {
                                            dsvhe.oawjy();
                                        }

                                        // The Y branch sets clipping back to clipRect; the
                                        // method-level restore still happens after the loop.
                                        dsvhe.oawks(clipRect);
                                    }
                                }
                                else if (band.m_enumBinding == AxisBinding.XAxis)
                                {
                                    Boolean behindState = false;
                                    if (band.m_bIsBehind == true && layer == default(eexei))
                                    {
                                        behindState = true;
                                    }
                                    else if ((band.m_bIsBehind == false) && (layer == eexei.tilln))
                                    {
                                        behindState = true;
                                    }

                                    if (behindState)
                                    {
                                        // The scale object is olkpn for page 0 and olkpo
                                        // otherwise; its grqcx value is passed to mhwps for the
                                        // pixel conversion.
                                        eexgb scale;
                                        if (pageIndex == 0)
                                        {
                                            scale = xAxis.qqgto.olkpn;
                                        }
                                        else
                                        {
                                            scale = xAxis.qqgto.olkpo;
                                        }

                                        double scaleValue = scale.grqcx;
                                        // The pixel area defaults to dsvge..dsuza - dsvgg. With a
                                        // segment it is the segment's span; by operator precedence
                                        // the 0.5 is added only to the segment's right edge.
                                        // Example: areaRight 800 and segment right 500 give
                                        // (int)500.5 = 500.
                                        Int32 areaWidth = dsuza - dsvge - dsvgg;
                                        float areaLeft = dsvge;
                                        float areaRight = dsuza - dsvgg;
                                        if (segment != null)
                                        {
                                            areaLeft = (int)(segment.acfol.Left);
                                            areaRight = (int)((areaRight < segment.acfol.Right) ? areaRight : segment.acfol.Right + 0.5f);
                                            areaWidth = (Int32)(areaRight - areaLeft);
                                        }

                                        // Both band ends are mapped to pixels with the same range
                                        // and area, so their order follows the axis direction and
                                        // is sorted below.
                                        float x1 = (float)xAxis.mhwps(minimum, xAxis.mdksj(minimum), xAxis.mdksj(maximum), band.m_dValueBegin, scaleValue, areaWidth, areaLeft, areaRight);
                                        float x2 = (float)xAxis.mhwps(minimum, xAxis.mdksj(minimum), xAxis.mdksj(maximum), band.m_dValueEnd, scaleValue, areaWidth, areaLeft, areaRight);
                                        x1 = MathRoutines.RoundToInt(x1);
                                        x2 = MathRoutines.RoundToInt(x2);

                                        if (x2 > x1)
                                        {
                                            rightX = x2;
                                            leftX = x1;
                                        }
                                        else
                                        {
                                            leftX = x2;
                                            rightX = x1;
                                        }

                                        // A band lying wholly left of the left margin or right of
                                        // dsuza minus the right margin is dropped: its title goes
                                        // to sqpwv, its colours are restored and the loop
                                        // continues.
                                        if (rightX < m_viewXY.m_iMarginLeft || dsuza - m_viewXY.m_iMarginRight < leftX)
                                        {
                                            m_viewXY.m_autoLabelLocator.sqpwv(band.m_title);

                                            band.m_fill.qqfef = savedColor;
                                            band.m_fill.qqfej = savedGradientColor;
                                            band.m_fill.m_bitmapFill.qqfdt = savedBitmapColor;

                                            continue;
                                        }

                                        Single borderWidth = (Single)band.m_dBorderWidth;

                                        // The rectangle extends borderWidth above and below qqfll
                                        // so the border lies outside the plot area. Example: leftX
                                        // 100, rightX 200, border 2, Top 50, Height 300 give (100,
                                        // 48, 100.5, 304).
                                        RectangleRD rect = new RectangleRD(leftX, m_viewXY.qqfll.Top - borderWidth, rightX - leftX + 0.5f, m_viewXY.qqfll.Height + (borderWidth * 2));

                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement == true)
                                        {
                                            rect.Intersect(clipRect);
                                        }

                                        // An intersection with no area drops the band the same way
                                        // as the off-margin case.
                                        if ((rect.Width <= 0) || (rect.Height <= 0))
                                        {
                                            m_viewXY.m_autoLabelLocator.sqpwv(band.m_title);

                                            band.m_fill.qqfef = savedColor;
                                            band.m_fill.qqfej = savedGradientColor;
                                            band.m_fill.m_bitmapFill.qqfdt = savedBitmapColor;

                                            continue;
                                        }

                                        // The rectangle is rebuilt without the intersection, so
                                        // the intersection above only decides whether to skip; the
                                        // clipping set on dsvhe limits what is drawn.
                                        rect = new RectangleRD(leftX, m_viewXY.qqfll.Top - borderWidth, rightX - leftX + 0.5f, m_viewXY.qqfll.Height + (borderWidth * 2));

                                        List<RectangleRD> singleEntry_Array = new List<RectangleRD>();
                                        singleEntry_Array.Add(rect);

                                        List<Fill> fillList = new List<Fill>();
                                        fillList.Add(band.m_fill);

                                        if (attachColorTransFilter)
                                        {
                                            dsvhe.oawks(bandClipping);
                                        }

                                        Boolean customMask = band.qqgdk != null;
                                        if (customMask)
                                        {
                                            // For X-bound bands the mask spans the plot area's top
                                            // and height instead of a Y segment.
                                            eexkt maskData = this.khsbg(band, minimum, maximum, m_viewXY.qqfll.Top, m_viewXY.qqfll.Height);
                                            eexkt colorTransFilter = dsvhe.oawko(
                                                new RectangleRD(
                                                    0f, 0f, dsuza, dsuyz
                                                ), 0, ColorRD.White, ColorRD.White, 0);
                                            dsvhe.oawjy();
                                            dsvhe.oawjx(colorTransFilter);
                                            dsvhe.oawka(maskData);
                                            dsvhe.oawjz();
                                            DrawData.Dispose(maskData);
                                            DrawData.Dispose(colorTransFilter);
                                        }

                                        if (!attachColorTransFilter)
                                        {
                                            dsvhe.oawks(bandClipping);
                                        }

                                        khsas(singleEntry_Array, fillList, 0, (float)band.m_dBorderWidth, band.qqffq, false);

                                        // The drawn rectangle, cut to clipRect, is added to qqftr
                                        // on page 0 or qqfts on other pages, so those lists grow
                                        // by one entry per drawn pass.
                                        rect.Intersect(clipRect);
                                        if (pageIndex == 0)
                                        {
                                            band.qqftr.Add(rect);
                                        }
                                        else
                                        {
                                            band.qqfts.Add(rect);
                                        }

                                        if (band.m_title.m_bVisible)
                                        {
                                            khsba(band, clipRect);
                                        }
                                        else
                                        {
                                            m_viewXY.m_autoLabelLocator.sqpwv(band.m_title);
                                        }

                                        if (customMask)
                                        {
                                            dsvhe.oawjy();
                                        }
                                    }
                                }

                                // While the band is in the Drag state its fill colours are written
                                // back to the values saved before drawing.
                                if (band.qqfer == UserInteractiveObject.InteractionState.Drag)
                                {
                                    band.m_fill.qqfef = savedColor;
                                    band.m_fill.qqfej = savedGradientColor;
                                    band.m_fill.m_bitmapFill.qqfdt = savedBitmapColor;
                                }
                            }
                        }
                    }
                }
            }

            // The clipping read at the start is restored, so later drawing is unaffected by the
            // per-band clips.
            dsvhe.oawks(previousClipping);
        }

        /// <exclude/>
        private RectangleRD khsav(Double minimum, Double maximum, Int32 pageIndex, Int32 drawIndex, RectangleRD bounds, AnnotationXY annotation, eexgc segment = null)
        {
            // Draws one annotation for a page and draw index, optionally within one X axis
            // segment. It returns the bounds argument unchanged, or RectangleRD.Empty when oxbmy
            // rejects this page, draw index and segment. When lnjum reports false for the view,
            // ylogk is called with it, and missing axis references are resolved from the assigned
            // indices.
            if (annotation.lnjum(m_viewXY) == false)
            {
                annotation.ylogk(m_viewXY);
            }

            if (annotation.m_textStyle != null)
            {
                annotation.m_textStyle.ylogk(annotation);
            }

            if (annotation.qqffl == null)
            {
                annotation.oxbmt(annotation.m_iAssignXAxisIndex);
            }

            if (annotation.qqffm == null)
            {
                annotation.oxbms(annotation.m_iAssignYAxisIndex);
            }

            if (annotation.oxbmy(pageIndex, drawIndex, segment) == false)
            {
                return RectangleRD.Empty;
            }

            // Position data is computed per page: with a segment, AxisValuesBoundaries sizing uses
            // oxbmz and other sizings use lnjva over the segment's acfog..acfoh; without a segment
            // lnjva uses minimum..maximum.
            if (segment != null)
            {
                if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                {
                    annotation.oxbmz(segment, pageIndex, true);
                }
                else
                {
                    annotation.lnjva(segment.acfog, segment.acfoh, pageIndex);
                }
            }
            else
            {
                annotation.lnjva(minimum, maximum, pageIndex);
            }

            // qqgxc is marked for this page once positions have been computed.
            annotation.qqgxc[pageIndex] = true;

            Axes.AxisX xaxisCached = null;
            Boolean breaks = false;

            XAxisScrollMode scrollMode = XAxisScrollMode.None;

            if (annotation.qqffl != null)
            {
                xaxisCached = annotation.qqffl;
                scrollMode = xaxisCached.m_enumScrollMode;
                // Scale-break clipping applies only on page 0, with the axis reporting breaks,
                // m_bClipOnScaleBreak set and no scroll mode.
                breaks = (xaxisCached.mhwpo(pageIndex) && annotation.m_bClipOnScaleBreak && pageIndex == 0 && annotation.qqffl.m_enumScrollMode == XAxisScrollMode.None);
            }

            // The default clip is the whole 0,0,dsuzc,dsuzb area, replaced below by the axis area
            // or by khrya.
            RectangleRD rect = new RectangleRD(0, 0, dsuzc, dsuzb);

            RectangleRD insideGraphMargins = rect;
            DrawData clipData = null;
            // In the plain case (no scrolling or Scrolling, no breaks, limited to graph margins)
            // the axis qqgtj rectangle is the clip and no clip geometry is built; otherwise khrya
            // returns clip data and updates both rectangles by reference.
            if (xaxisCached != null
                && (scrollMode == XAxisScrollMode.None || scrollMode == XAxisScrollMode.Scrolling)
                && breaks == false && annotation.m_bLimitInsideGraphMargins)
            {
                rect = xaxisCached.qqgtj;
                insideGraphMargins = rect;
            }
            else
            {
                clipData = khrya(pageIndex, drawIndex, annotation, segment, breaks, ref rect, ref insideGraphMargins, false);
            }

            PointFloat base_CoordPx;
            SizeFloat size;
            PointFloat initialOffsetsPx;
            PointFloat offset;
            RectangleRD lastClipping = dsvhe.oawkr();
            // Base coordinate, size and offsets come from the page-0 fields or the other-page
            // fields; all are read once here.
            if (pageIndex == 0)
            {
                base_CoordPx = annotation.qqgyd;
                size = annotation.qqgyf;
                initialOffsetsPx = annotation.qqgxs;
                offset = annotation.qqgxu;
            }
            else
            {
                base_CoordPx = annotation.qqgye;
                size = annotation.qqgyg;
                initialOffsetsPx = annotation.qqgxt;
                offset = annotation.qqgxv;
            }

            #region Shadow.
            // The shadow is the body rectangle moved by the shadow offset. Example: base (100,
            // 50), size 40x20, offset (3, 3) give (83, 43, 40, 20). It is filled with a temporary
            // solid Fill through khsbq under a mask of qqgxa and clipData, then oawkb ends the
            // mask.
            if (annotation.m_style != AnnotationStyle.Arrow && annotation.m_shadow.m_bVisible == true && annotation.qqgxa != null)
            {
                RectangleRD shadowBase = new RectangleRD(base_CoordPx.X - (size.Width / 2) + annotation.m_shadow.m_offset.m_iX, base_CoordPx.Y - (size.Height / 2) + annotation.m_shadow.m_offset.m_iY, size.Width, size.Height);

                dsvhe.oawks(rect);
                dsvhe.oawjy();
                this.khsao(annotation.qqgxa);
                dsvhe.oawlr(clipData);
                dsvhe.oawjz();
                Fill tempFill = new Fill((IChartNode)null);
                tempFill.qqfef = annotation.m_shadow.qqfef;
                tempFill.m_enumGradientFillType = GradientFill.Solid;
                this.khsbq(shadowBase, annotation.qqgyh, tempFill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent);
                dsvhe.oawkb();
                tempFill.Dispose();
            }
            #endregion

            #region Arrow
            // The arrow is drawn under insideGraphMargins. Its mask comes from qqgwz and clipData
            // with dsvhg or dsvhh chosen by m_bLimitInsideGraphMargins, or from khsay when that
            // path does not apply; khsax then ends the mask.
            if (annotation.qqgwv != null)
            {
                dsvhe.oawks(insideGraphMargins);

                if (annotation.lnjuu() && annotation.qqgwz != null)
                {
                    dsvhe.oawlq(dsvbm);
                    if (annotation.m_bLimitInsideGraphMargins)
                    {
                        dsvhe.oawjv(dsvhg);
                    }
                    else
                    {
                        dsvhe.oawjv(dsvhh);
                    }
                    dsvhe.oawlr(annotation.qqgwz);
                    dsvhe.oawlr(clipData);
                    dsvhe.oawjz();
                }
                else
                {
                    this.khsay(annotation, clipData);
                }

                dsvhe.oawjs(annotation.qqgwv);
                if (annotation.qqgww != null)
                {
                    dsvhe.oawjs(annotation.qqgww);
                }
                if (annotation.qqgwx != null)
                {
                    dsvhe.oawjs(annotation.qqgwx);
                }

                this.khsax(annotation.qqgwz, clipData);
            }
            #endregion

            // Body parts are clipped to rect, which may differ from insideGraphMargins used for
            // the arrow.
            dsvhe.oawks(rect);

            // With scale-break clipping active, the fill, border and text are drawn only when
            // qqgzf is set.
            if (breaks == false || annotation.qqgzf)
            {
                // The fill rectangle is centred on the base coordinate and drawn by khsbq at the
                // annotation angle, masked by qqgwz and clipData.
                if (annotation.qqgwz != null && annotation.m_fill.m_enumStyle != FillStyle.None && annotation.lnjuu())
                {
                    dsvhe.oawjy();
                    this.khsao(annotation.qqgwz);
                    dsvhe.oawlr(clipData);
                    dsvhe.oawjz();

                    RectangleRD fillRect = new RectangleRD(base_CoordPx.X - (size.Width / 2), base_CoordPx.Y - (size.Height / 2), size.Width, size.Height);
                    khsbq(fillRect, annotation.qqgyh, annotation.m_fill, false, rect, annotation.m_dAngle, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent);

                    dsvhe.oawkb();
                }

                if (annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow && annotation.qqgwy != null)
                {
                    khsaw(pageIndex, annotation, annotation.qqgwy, clipData);
                }

                // oawkb is called only when khsay reports that it opened a mask, which it does
                // only when clipData is non-null.
                if (annotation.m_textStyle.m_bVisible == true)
                {
                    Boolean hadFilter = khsay(annotation, clipData);
                    khsaz(annotation, initialOffsetsPx, offset);

                    if (hadFilter)
                    {
                        dsvhe.oawkb();
                    }
                }
            }

            // qqfth is cleared, the clip geometry is disposed and the clipping from before this
            // method is restored.
            annotation.qqfth = RectangleRD.Empty;
            if (clipData != null) clipData.Dispose();
            dsvhe.oawks(lastClipping);

            return bounds;
        }

        /// <exclude/>
        private void khsaw(Int32 pageIndex, AnnotationXY annotation, eexkt borderData, DrawData clipData)
        {
            // Draws an annotation border. An opaque colour (alpha 255) draws the border geometry
            // directly, masked by clipData when present. Otherwise the border geometry becomes a
            // mask and the page's plotting rectangle (qqgxy or qqgxz) is filled through khsbq with
            // m_fillBorder, whose colour is first set to the border colour.
            if (annotation.m_lineStyleBorder.qqfef.A == 255)
            {
                if (clipData != null)
                {
                    dsvhe.oawlq(dsvbm);
                    dsvhe.oawjv(borderData);
                    dsvhe.oawlr(clipData);
                    dsvhe.oawjz();
                }
                dsvhe.oawke(borderData, true);
                if (clipData != null)
                {
                    dsvhe.oawkb();
                }
            }
            else
            {
                dsvhe.oawlq(dsvbm);
                dsvhe.oawjv(borderData);
                if (clipData != null)
                {
                    dsvhe.oawlr(clipData);
                }
                dsvhe.oawjz();

                RectangleRD plottingRect;
                if (pageIndex == 0)
                {
                    plottingRect = annotation.qqgxy;
                }
                else
                {
                    plottingRect = annotation.qqgxz;
                }
                annotation.m_fillBorder.qqfef = annotation.m_lineStyleBorder.qqfef;
                khsbq(plottingRect, new PointFloat(0.5f, 0.5f), annotation.m_fillBorder, false, RectangleRD.Empty, 0, BorderType.None, 0, ColorRD.Transparent, ColorRD.Transparent);

                dsvhe.oawkb();
            }
        }

        /// <exclude/>
        private void khsax(DrawData fillMask, DrawData clipData)
        {
            // Calls oawkb when either argument is non-null, to end a mask begun by the
            // annotation's arrow drawing.
            if (fillMask != null || clipData != null)
            {
                dsvhe.oawkb();
            }
        }

        /// <exclude/>
        private Boolean khsay(AnnotationXY annotation, DrawData clipData)
        {
            // Opens a mask built from dsvbm, dsvhg or dsvhh by m_bLimitInsideGraphMargins, and
            // clipData, but only when clipData is non-null. The return value tells the caller
            // whether it must call oawkb afterwards.
            if (clipData != null)
            {
                dsvhe.oawlq(dsvbm);
                if (annotation.m_bLimitInsideGraphMargins == true)
                {
                    dsvhe.oawjv(dsvhg);
                }
                else
                {
                    dsvhe.oawjv(dsvhh);
                }
                dsvhe.oawlr(clipData);
                dsvhe.oawjz();
                return true;
            }
            return false;
        }
	}
}
