/*
 * Draws the bar series that belong to one X axis, working through the view's Y axes one at a time.
 * For each Y axis it gathers the visible, non-empty bar series bound to both axes.
 * GetDrawLabelsData, GetBaseCoord and CalculateBarRectangles then lay out their bars. Drawing
 * happens in passes: shadows for every series, then each series' bars and value labels, then a
 * final pass for labels queued under non-Regular stacking with left or right alignment. Those
 * queued labels are painted after all of that axis's bars. The clip rectangle on rdxsi is narrowed
 * around each draw and restored afterwards.
 */
namespace Arction.Wpf.ChartingMVVM {
	using System.IO;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows;
	using System.Drawing.Drawing2D;
	using System.Drawing;
	using System.Collections.Generic;
	using System.Security.Permissions;
	using System;
	using Arction.RenderingDefinitions;
	using Arction.RenderingEngine;
	using Arction.DirectX;
	using Point = System.Windows.Point;
	using Rectangle = System.Windows.Shapes.Rectangle;
	using Size = System.Windows.Size;
	using Path = System.Windows.Shapes.Path;
	using GradientBrush = System.Windows.Media.GradientBrush;

	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable {
		/// <summary>
		/// Bars drawing.
		/// </summary>
		/// <param name="axisX">X Axis.</param>
		/// <param name="graphRect">Graph rectangle.</param>
		/// <param name="pointDb">Bars grouping dimensions.</param>
		void DrawBars(Axes.AxisX axisX, RectangleRD graphRect, BarGroupingDimensions pointDb = null) {
			// Both values are overwritten by GetGraphSegmentTopAndHeight before they are read, so
			// this starting value does not matter.
			float fTopMost = (float)graphRect.Left;
			float fHeight;
			// Layered is the default when the view has no axis layout object. The layout decides
			// whether bar, shadow and label clipping narrows to a Y axis's own segment.
			YAxesLayout layout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null) {
				layout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			// With no Y axis list the loop does not run, so nothing is drawn and axisX's first and
			// last stack rectangles are left as they were.
			int iYAxisCount = (m_viewXY.m_listYAxes != null) ? (m_viewXY.m_listYAxes.Count) : (0);
			// This is true for every engine except GDI. It decides whether the clip rectangle is
			// set before or after the pixel-graphics hand-off (PrepareForeignDrawing and
			// EndPixelDrawing).
			bool bFillZero = (rdxsh.EngineType != RenderingEngine.RenderingEngineType.GDI);
			for (int iYAxis = 0; iYAxis < iYAxisCount; iYAxis++) {
				Axes.AxisY axisY = m_viewXY.m_listYAxes[iYAxis];
				axisY.GetGraphSegmentTopAndHeight(out fTopMost, out fHeight);
				List<SeriesXY.BarSeries> barSet = new List<SeriesXY.BarSeries>();
				int iBarCount = 0;
				// This is the X coordinate of value 0 on axisX, which CalculateBarRectangles uses
				// as the bar base.
				float fBase = axisX.ValueToCoord(0.0, true);
				// This is passed by reference to CheckForEmpty, and a series joins barSet only
				// when it comes back false.
				bool failed = false;
				if (m_viewXY.m_listBarSeries != null) {
					int iSCount = m_viewXY.m_listBarSeries.Count;
					for (int iSeries = 0; iSeries < iSCount; iSeries++) {
						SeriesXY.BarSeries series = m_viewXY.m_listBarSeries[iSeries];
						if (series.m_bVisible) {
							if (series != null) {
								// InitializeData runs for every visible series, before the axis
								// index checks and whichever axes the series uses.
								series.InitializeData(m_viewXY);
							}
							// A series with an out-of-range Y axis index throws and ends the whole
							// draw, even when it belongs to another X axis. The X axis index is
							// checked only for series on this X axis.
							if (!(m_viewXY.IsYAxisInRange(series))) {
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Strings.Strings.GetString("exInvalidYAxisIndexForSeries"), false);
							} else if (series.m_xAxis == axisX) {
								if (!(m_viewXY.IsXAxisInRange(series))) {
									throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Strings.Strings.GetString("exInvalidXAxisIndexForSeries"), false);
								} else if (series.m_yAxis == axisY) {
									series.CheckForEmpty(ref failed);
									if (!failed) {
										// Clearing the rectangle list means the layout calls below
										// start from an empty list for this series rather than
										// last frame's bars.
										series.m_graphData.m_areaGraphRectangles.Clear();
										barSet.Add(series);
										int values = series.m_aValues.Length;
										// iBarCount ends up as the longest value array in barSet.
										// For example, series with 5 and 8 values give 8.
										if (values > iBarCount) {
											iBarCount = values;
										}
									}
								}
							}
						}
					}
				}
				List<StackRectangle> stackRectangles = new List<StackRectangle>();
				// GetDrawLabelsData fills stackRectangles and returns the minimum bar width, and
				// both feed the base and rectangle calculations below. The list is also kept on
				// axisY.
				int iMinBarWidth = GetDrawLabelsData(barSet, iBarCount, ref stackRectangles);
				axisY.m_stackRectangles = stackRectangles;
				int l = rdxkb - m_viewXY.m_iMarginBottom;
				// The base coordinate comes from the minimum bar width, the stack rectangles and l
				// (rdxkb less the view's bottom margin).
				int baseCoord = GetBaseCoord(axisY, iMinBarWidth, stackRectangles, l);
				// After this call the drawing loops read each series' m_areaGraphRectangles,
				// cleared above, together with m_ValueIndexes.
				CalculateBarRectangles(axisX, axisY, iMinBarWidth, fBase, stackRectangles, baseCoord, pointDb);
				// These are reset on every Y axis pass, so after the loop they reflect the last Y
				// axis. If that axis has no stack rectangles, both end up null.
				axisX.m_firstStackRectangle = null;
				axisX.m_lastStackRectangle = null;
				if (stackRectangles.Count > 0) {
					axisX.m_firstStackRectangle = stackRectangles[0];
					axisX.m_lastStackRectangle = stackRectangles[stackRectangles.Count - 1];
				}
				// The graph edges are cached for the visibility tests on shadows and labels.
				float l2 = graphRect.Left;
				float r = graphRect.Right;
				float t = graphRect.Top;
				float b = graphRect.Bottom;
				int iSCount2 = barSet.Count;
				for (int iSeries = 0; iSeries < iSCount2; iSeries++) {
					SeriesXY.BarSeries series = barSet[iSeries];
					int iDataCount = series.m_graphData.m_areaGraphRectangles.Count;
					// The series' own Y segment is used here, which equals axisY because barSet
					// keeps only series with m_yAxis == axisY.
					series.m_yAxis.GetGraphSegmentTopAndHeight(out fTopMost, out fHeight);
					PixelGraphics pxlGraph = null;
					if (series.m_pixelGraphics != null) {
						// Pixel graphics are fetched only when the series has them; they are then
						// handed to rdxsi before that series draws.
						pxlGraph = GetPixelGraphics(series, axisX.m_dMinimum, axisX.m_dMaximum, fTopMost, fHeight);
					}
					#region Shadows.
					if (series.m_shadow.m_bVisible) {
						RectangleRD originalClipRect = rdxsi.GetClipRectF();
						// Shadow rectangles map one-to-one to the bar rectangles, because the
						// shadow bitmap is built from the whole array.
						RectangleRD[] shadowRects = new RectangleRD[iDataCount];
						for (int iRectangle = 0; iRectangle < iDataCount; iRectangle++) {
							RectangleRD rectangle = series.m_graphData.m_areaGraphRectangles[iRectangle];
							// The test uses the bounding box of the bar and its offset shadow,
							// since the offset may be negative. For a bar spanning 100..120 with
							// offset X -5, the box spans 95..120, and it is kept if that box
							// overlaps graphRect on both axes.
							float maxRight = Math.Max(rectangle.Right + series.m_shadow.m_offset.m_iX, rectangle.Right);
							float maxBottom = Math.Max(rectangle.Bottom, rectangle.Bottom + series.m_shadow.m_offset.m_iY);
							if (maxRight >= l2 && r >= Math.Min(rectangle.Left, rectangle.Left + series.m_shadow.m_offset.m_iX) && maxBottom >= t && b >= Math.Min(rectangle.Top, rectangle.Top + series.m_shadow.m_offset.m_iY)) {
								shadowRects[iRectangle].X = rectangle.X + series.m_shadow.m_offset.m_iX;
								shadowRects[iRectangle].Y = rectangle.Y + series.m_shadow.m_offset.m_iY;
								shadowRects[iRectangle].Width = rectangle.Width;
								shadowRects[iRectangle].Height = rectangle.Height;
							} else {
								// A zero width marks a shadow that lies wholly outside the graph.
								// Its other fields stay zero because the array is freshly
								// allocated.
								shadowRects[iRectangle].Width = 0.0f;
							}
						}
						// Every shadow rectangle of the series goes into a single bitmap filled
						// with the shadow colour.
						PixelGraphics shadowGraphics = rdxsi.CreateShadowBitmap(shadowRects, series.m_shadow.m_color, series.m_shadow.m_color, default(Direction), 0.0f, series.m_shadow.m_color);
						RectangleRD clipRectangle;
						// For shadows, only the Stacked layout narrows the clip to the segment.
						// Bars and labels below also narrow it for Segmented.
						if (series.m_bLimitYToStackSegment && layout == YAxesLayout.Stacked) { //If drawing on Stacked Y Axes, the clipping should be set only for stacked segment.
							RectangleRD clippable = new RectangleRD(graphRect.Left, fTopMost, graphRect.Width, fHeight);
							// The intersection keeps the clip inside graphRect when the axis
							// segment extends past it.
							clippable.Intersect(graphRect);
							clipRectangle = clippable;
						} else {
							clipRectangle = graphRect;
						}
						// On non-GDI engines the clip is set before the pixel graphics are handed
						// over; on GDI it is set afterwards.
						if (bFillZero) {
							rdxsi.SetClipRectF(clipRectangle);
						}
						if (pxlGraph != null) {
							rdxsi.PrepareForeignDrawing(pxlGraph);
							rdxsi.EndPixelDrawing();
						}
						if (!bFillZero) {
							rdxsi.SetClipRectF(clipRectangle);
						}

						rdxsi.DrawBitmap(shadowGraphics, true);
						// Restoring the clip keeps the shadow clip from affecting later drawing.
						rdxsi.SetClipRectF(originalClipRect);
					} else {
						// When the shadow is hidden, the series' stored shadow bitmap is dropped.
						series.m_shadowBitmap = null;
					}

					#endregion Shadows..
				}
				//Then values and labels.
				List<List<BatchTextDrawItem>> allBatchTextDrawItemsChInvts = new List<List<BatchTextDrawItem>>();
				// These four lists run in parallel with allBatchTextDrawItemsChInvts. Entry i of
				// each list belongs to the same queued label.
				List<SeriesXY.BarSeries> barseriesChangingInverted = new List<SeriesXY.BarSeries>();
				List<RectangleRD> changingInvertedRects = new List<RectangleRD>();
				List<RectangleRD> changingInvertedClipRects = new List<RectangleRD>();
				List<bool> stackClip = new List<bool>();
				for (int iSeries = 0; iSeries < iSCount2; iSeries++) {
					SeriesXY.BarSeries series = barSet[iSeries];
					float fb;
					// fb is the top of the series' Y segment. It drives the segment clip and the
					// StackSegment label anchors.
					series.m_yAxis.GetGraphSegmentTopAndHeight(out fb, out fHeight);
					PixelGraphics pxlGraph = null;
					if (series.m_pixelGraphics != null) {
						pxlGraph = GetPixelGraphics(series, axisX.m_dMinimum, axisX.m_dMaximum, fb, fHeight);
					}
					//Save original clip rect.
					RectangleRD orgininalClipRect = rdxsi.GetClipRectF();
					//Draw bars.
					bool bHighlight = series.IsHighlighted();
					// The highlight state is stored on the series for this frame.
					series.m_bHighlighted = bHighlight;
					int iCount = series.m_graphData.m_areaGraphRectangles.Count;
					if (0 < iCount) {
						// The fill list is padded so each bar rectangle has a fill, copied from
						// the series fill. For example, 3 fills and 5 rectangles add 2 copies.
						while (series.m_graphData.m_areaGraphFills.Count < iCount) {
							series.m_graphData.m_areaGraphFills.Add(Fill.Copy(series.m_fill, true));
						}
						// When fills outnumber rectangles, SetDefaultFill receives the rectangle
						// count as the start and the surplus as the count.
						if (series.m_graphData.m_areaGraphFills.Count > series.m_graphData.m_areaGraphRectangles.Count) {
							for (int i = series.m_graphData.m_areaGraphRectangles.Count; i < series.m_graphData.m_areaGraphFills.Count; i++) {
								series.SetDefaultFill(series.m_graphData.m_areaGraphRectangles.Count, series.m_graphData.m_areaGraphFills.Count - series.m_graphData.m_areaGraphRectangles.Count);
							}
						}
						int iNewCount = series.m_graphData.m_areaGraphFills.Count;
						//Default fills.
						ColorRD BarColor = series.m_fill.m_color;
						ColorRD BarColor2 = series.m_fill.m_color2;
						ColorRD BarColor3 = series.m_fill.m_bitmapFill.m_color;
						GradientFill GradientType = series.m_fill.m_enumGradientFillType;
						if (bHighlight) {
							if (series.m_mouseHighlight == Highlight.Blink) {
								// rdxjz goes up once per blinking series per draw, and each fill
								// colour is blended 50 toward rdxjh.
								rdxjz++;
								for (int iRect = 0; iRect < iNewCount; iRect++) {
									series.m_graphData.m_areaGraphFills[iRect].m_color = BarColor.CalculateGradient(rdxjh, 50);
									series.m_graphData.m_areaGraphFills[iRect].m_color2 = BarColor2.CalculateGradient(rdxjh, 50);
									series.m_graphData.m_areaGraphFills[iRect].m_bitmapFill.m_color = BarColor3.CalculateGradient(rdxjh, 50);
									series.m_graphData.m_areaGraphFills[iRect].m_enumGradientFillType = GradientType;
								}
							} else if (series.m_mouseHighlight == Highlight.Simple) {
								for (int iRect = 0; iRect < iNewCount; iRect++) {
									// Simple highlighting blends each fill colour 50 toward the
									// default graph background.
									series.m_graphData.m_areaGraphFills[iRect].m_color = BarColor.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.GraphBack), 50);
									series.m_graphData.m_areaGraphFills[iRect].m_color2 = BarColor2.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.GraphBack), 50);
									series.m_graphData.m_areaGraphFills[iRect].m_bitmapFill.m_color = BarColor3.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.GraphBack), 50);
									series.m_graphData.m_areaGraphFills[iRect].m_enumGradientFillType = GradientType;
								}
							}
						}
						RectangleRD clipRectangle;
						if (series.m_bLimitYToStackSegment) {
							// Bar clipping narrows to the series' segment only for Stacked or
							// Segmented layouts when m_bLimitYToStackSegment is set.
							if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented) {//If drawing on Stacked Y Axes, draw the bars for clipped screen real estate only.
								RectangleRD clippable = new RectangleRD(graphRect.Left, fb, graphRect.Width, fHeight);
								clippable.Intersect(graphRect);
								clipRectangle = clippable;
							} else {
								clipRectangle = graphRect;
							}
						} else {
							clipRectangle = graphRect;
						}
						if (bFillZero) {
							rdxsi.SetClipRectF(clipRectangle);
						}
						if (pxlGraph != null) {
							rdxsi.PrepareForeignDrawing(pxlGraph);
							rdxsi.EndPixelDrawing();
						}
						if (!bFillZero) {
							rdxsi.SetClipRectF(clipRectangle);
						}
						// DrawRectangles pairs each rectangle with the fill at the same index,
						// which is why the fill list was padded above.
						DrawRectangles(series.m_graphData.m_areaGraphRectangles, series.m_graphData.m_areaGraphFills, 0, (float)series.m_dBorderWidth, series.m_borderColor, false);
						// The saved colours are written back to the series fill and to every
						// per-bar fill, so the highlight tint does not carry into the next frame.
						if (bHighlight) {
							series.m_fill.m_color = BarColor;
							series.m_fill.m_color2 = BarColor2;
							for (int iIndex = 0; iIndex < iNewCount; iIndex++) {
								series.m_graphData.m_areaGraphFills[iIndex].m_color = BarColor;
								series.m_graphData.m_areaGraphFills[iIndex].m_color2 = BarColor2;
								series.m_graphData.m_areaGraphFills[iIndex].m_bitmapFill.m_color = BarColor3;
							}
						}
					}
					#region Values and labels.
					for (int iIndex = 0; iIndex < iCount; iIndex++) {
						RectangleRD rect = series.m_graphData.m_areaGraphRectangles[iIndex];
						//Don't draw too narrow bars
						if (rect.Width < 1) {
							// Bars narrower than one pixel get no label.
							continue;
						}
						// This maps a rectangle to its value. A negative entry means the
						// rectangle's own index is used.
						int iValueIndex = series.m_graphData.m_ValueIndexes[iIndex];
						if (iValueIndex < 0) {
							iValueIndex = iIndex;
						}
						if (series.m_labelStyle.m_bVisible) {
							//Draw values, text.
							if (series.m_aValues[iValueIndex].Text != null && series.m_aValues[iValueIndex].Text.Length > 0) {
								double fValue = series.m_aValues[iValueIndex].Value;
								Alignment textHorizAlign = Alignment.Center;
								Alignment textVertAlign = Alignment.Center;
								int XValue = 0;
								float YValue = 0;
								bool fb1 = false;
								//Label vertical alignment.
								if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop) {
									// With an outside label, the anchor moves away from the bar by
									// m_iDistance plus any outer border width; inside, it moves
									// inward. For rect.Y 200, distance 5 and an outer border of 2,
									// outside gives 193 and inside gives 207.
									YValue = MathRoutines.RoundToInt(rect.Y);
									if (series.m_labelStyle.m_bOutside) {
										textVertAlign = Alignment.Near;
										YValue -= series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
											YValue -= (float)series.m_labelStyle.m_border.m_dWidth;
										}
									} else {
										textVertAlign = Alignment.Far;
										YValue += series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
											YValue += (float)series.m_labelStyle.m_border.m_dWidth;
										}
									}
								} else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter) {
									YValue = MathRoutines.RoundToInt(rect.Y + rect.Height / 2);
									textVertAlign = Alignment.Center;
								} else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom) {
									YValue = MathRoutines.RoundToInt(rect.Y + rect.Height);
									if (series.m_labelStyle.m_bOutside) {
										textVertAlign = Alignment.Far;
										YValue += series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
											YValue += (float)series.m_labelStyle.m_border.m_dWidth;
										}
									} else {
										textVertAlign = Alignment.Near;
										YValue -= series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
											YValue -= (float)series.m_labelStyle.m_border.m_dWidth;
										}
									}
								} else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop) {
									// fb1 marks segment-relative anchors. The current clip is then
									// saved and restored around the label.
									fb1 = true;
									YValue = fb;
									if (series.m_labelStyle.m_bOutside) {
										textVertAlign = Alignment.Near;
										YValue -= series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
											YValue -= (float)series.m_labelStyle.m_border.m_dWidth;
										}
									} else {
										textVertAlign = Alignment.Far;
										YValue += series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
											YValue += (float)series.m_labelStyle.m_border.m_dWidth;
										}
									}
								} else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom) {
									fb1 = true;
									// The bottom of the Y segment is its top plus its height.
									YValue = (fb + fHeight);
									if (series.m_labelStyle.m_bOutside) {
										textVertAlign = Alignment.Far;
										YValue += series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
											YValue += (float)series.m_labelStyle.m_border.m_dWidth;
										}
									} else {
										textVertAlign = Alignment.Near;
										YValue -= series.m_labelStyle.m_iDistance;
										if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
											YValue -= (float)series.m_labelStyle.m_border.m_dWidth;
										}
									}
								}
								// This is set only under non-Regular stacking with left or right
								// alignment, which queues the label for the final pass.
								bool bChangeInverted = false;
								//Label horizontal alignment.
								if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter) {
									XValue = MathRoutines.RoundToInt(rect.X + rect.Width / 2);
									textHorizAlign = Alignment.Center;
								} else {
									bool bBarDirectionsSame = false;
									if (m_viewXY.m_barViewOptions.m_enumStacking == BarStacking.Regular) {
										// Under Regular stacking the anchor is the bar's left edge
										// when BarLeft meets a non-negative value on a normal axis
										// or a negative value on a reversed one. BarRight mirrors
										// this. For example, BarLeft on a normal axis with value
										// -3 sets no flag, so the anchor goes to the right edge.
										byte ia = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.m_xAxis.m_bReversed && (0.0 <= fValue)) ? (byte)1 : (byte)0;
										byte ib = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && series.m_xAxis.m_bReversed && (fValue < 0.0)) ? (byte)1 : (byte)0;
										byte ic = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.m_xAxis.m_bReversed && (0.0 <= fValue)) ? (byte)1 : (byte)0;
										byte id = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && !series.m_xAxis.m_bReversed && (fValue < 0.0)) ? (byte)1 : (byte)0;
										bBarDirectionsSame = (ia | ib | ic | id) != 0;
									} else {
										// Other stacking modes ignore the value's sign and look
										// only at the alignment and whether the axis is reversed.
										bBarDirectionsSame = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.m_xAxis.m_bReversed) || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.m_xAxis.m_bReversed);
										bChangeInverted = true;
									}
									if (bBarDirectionsSame) {
										// With an outside label, the anchor moves left of the
										// bar's left edge; inside, it moves right. The border
										// width is truncated to an int here.
										XValue = MathRoutines.RoundToInt(rect.X);
										if (series.m_labelStyle.m_bOutside) {
											textHorizAlign = Alignment.Near;
											XValue -= series.m_labelStyle.m_iDistance;
											if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
												XValue -= (int)series.m_labelStyle.m_border.m_dWidth;
											}
										} else {
											textHorizAlign = Alignment.Far;
											XValue += series.m_labelStyle.m_iDistance;
											if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
												XValue += (int)series.m_labelStyle.m_border.m_dWidth;
											}
										}
									} else {
										XValue = MathRoutines.RoundToInt(rect.X + rect.Width);
										if (series.m_labelStyle.m_bOutside) {
											textHorizAlign = Alignment.Far;
											XValue += series.m_labelStyle.m_iDistance;
											if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
												XValue += (int)series.m_labelStyle.m_border.m_dWidth;
											}
										} else {
											textHorizAlign = Alignment.Near;
											XValue -= series.m_labelStyle.m_iDistance;
											if (series.m_labelStyle.m_border.m_style == BorderType.Outer) {
												XValue -= (int)series.m_labelStyle.m_border.m_dWidth;
											}
										}
									}
								}
								// The style's offset is applied last, after alignment, distance
								// and border.
								XValue += series.m_labelStyle.m_offset.m_iX;
								YValue += series.m_labelStyle.m_offset.m_iY;
								
								// rectSave starts as rdxsm and is replaced by the current clip
								// only for segment-relative anchors.
								RectangleRD rectSave = rdxsm;
								if (fb1) {
									rectSave = rdxsi.GetClipRectF();
								}
								//And draw value&label.
								List<BatchTextDrawItem> batchTextDrawItems = new List<BatchTextDrawItem>();
								// Labels use the style's font size.
								SharedFont font = new SharedFont(series.m_labelStyle.m_font, series.m_labelStyle.m_font.Size);
								PointFloat markerSize;
								// The style's last measured size is saved here and restored once
								// the label passes the visibility test.
								RectangleRD restRect = series.m_labelStyle.m_rectLastMeasuredSize;
								// The measured text size sets the label box's width and height
								// below.
								series.m_labelStyle.m_rectLastMeasuredSize = rdxnq(series.m_aValues[iValueIndex].Text, font);
								BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem((object)series, null,
									series.m_aValues[iValueIndex].Text,
									new PointFloat(XValue, YValue),
									font,
									series.m_labelStyle.m_color,
									textHorizAlign, textVertAlign, series.m_labelStyle.m_dAngle, ref series.m_labelStyle.m_rectLastMeasuredSize);
								batchTextDrawItem.m_rectFTextMeasured = rdxnq(series.m_aValues[iValueIndex].Text, font);
								// The point returned here is used as the centre of the label box.
								markerSize = SetTextItemGlobalCoordinates(batchTextDrawItem, rdxnq);

								// The box is centred on that point. For a point (150, 80) and a
								// size of 40×16, the box is (130, 72, 40, 16).
								RectangleRD drawnRect = new RectangleRD((float)(markerSize.X - series.m_labelStyle.m_rectLastMeasuredSize.Width / 2), (float)(markerSize.Y - series.m_labelStyle.m_rectLastMeasuredSize.Height / 2), (float)series.m_labelStyle.m_rectLastMeasuredSize.Width, (float)series.m_labelStyle.m_rectLastMeasuredSize.Height);
								//Ignore labels that fully go out of view.
								float right = rdxkc;
								float left = m_viewXY.m_iMarginLeft;
								if (pointDb != null) {
									left = pointDb.m_rectGroup.Left;
									right = pointDb.m_rectGroup.Right;
								}
								// A label is dropped if its left edge lies left of the left bound,
								// even when partly visible. On the other sides it is dropped only
								// when wholly outside.
								if (!(drawnRect.Right < 0.0f || right < drawnRect.Left || drawnRect.Left < left || drawnRect.Bottom < t || b < drawnRect.Top)) {
									if (bChangeInverted) {
										// The label's series, box, saved clip and segment flag are
										// queued, and its fill and text are drawn in the final
										// pass.
										barseriesChangingInverted.Add(series);
										changingInvertedRects.Add(drawnRect);
										changingInvertedClipRects.Add(rectSave);
										stackClip.Add(fb1);
									} else {
										// The fill is clipped to the label box, narrowed to the Y
										// segment for Stacked or Segmented layouts.
										if (series.m_bLimitYToStackSegment) {
											if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented) {//If drawing on Stacked Y Axes, draw text limited for series project to Y axis.
												RectangleRD clippable = new RectangleRD(graphRect.Left, fb, graphRect.Width, fHeight);
												clippable.Intersect(drawnRect);
												rdxsi.SetClipRectF(clippable);
											} else {
												rdxsi.SetClipRectF(drawnRect);
											}
										} else {
											rdxsi.SetClipRectF(drawnRect);
										}
										// DrawFill paints the label background and border before
										// the text is drawn.
										DrawFill(drawnRect, new PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.m_dMinSegmentSizeRD, series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.m_color1, series.m_labelStyle.m_border.m_color2);
									}
									if (series.m_labelStyle.m_shadow != null) {
										// Shadow items are placed ahead of the main text item in
										// the batch.
										batchTextDrawItems.AddRange(series.m_labelStyle.m_shadow.GetShadowItems(batchTextDrawItem));
									}
									batchTextDrawItems.Add(batchTextDrawItem);
									if (bChangeInverted) {
										allBatchTextDrawItemsChInvts.Add(batchTextDrawItems);
									} else {
										// Text is clipped to the graph, or to its Y segment, which
										// is wider than the fill clip used above.
										if (series.m_bLimitYToStackSegment) {
											if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented) {//If drawing on Stacked Y Axes, draw text limited for series project to Y axis.
												RectangleRD clippable = new RectangleRD(graphRect.Left, fb, graphRect.Width, fHeight);
												clippable.Intersect(graphRect);
												rdxsi.SetClipRectF(clippable);
											} else {
												rdxsi.SetClipRectF(graphRect);
											}
										} else {
											rdxsi.SetClipRectF(graphRect);
										}
										rdxsi.DrawBatchText(batchTextDrawItems);
									}
									series.m_labelStyle.m_rectLastMeasuredSize = restRect;
								}
								if (fb1) {
									// The clip saved for segment-relative labels is restored.
									rdxsi.SetClipRectF(rectSave);
								}
							}
						}
					}
					//Restore clip rect.
					rdxsi.SetClipRectF(orgininalClipRect);
					// FreeDrawData runs after all of the series' labels, and the queued labels
					// already hold their box and text items.
					series.FreeDrawData(false);
					#endregion
				}
				// The final pass runs after every series on this Y axis has drawn its bars, so
				// these labels are painted over all of them.
				if (0 < barseriesChangingInverted.Count) {
					int iBCICCount = barseriesChangingInverted.Count;
					for (int biciIndex = 0; biciIndex < iBCICCount; biciIndex++) {
						SeriesXY.BarSeries series = barseriesChangingInverted[biciIndex];
						if (series.m_yAxis == null) {
							// A series with no Y axis is initialised again, and the segment top
							// and height are looked up only when the axis exists.
							series.InitializeData(m_viewXY);
						}
						if(series.m_yAxis != null) {
							series.m_yAxis.GetGraphSegmentTopAndHeight(out fTopMost, out fHeight);
						}

						RectangleRD drawnRect = changingInvertedRects[biciIndex];
						List<BatchTextDrawItem> batchTextDrawItems = allBatchTextDrawItemsChInvts[biciIndex];
						bool fb1 = stackClip[biciIndex];
						// This is the clip saved when the label was queued. It is restored only
						// for segment-relative labels.
						RectangleRD restRect = changingInvertedClipRects[biciIndex];
						if (series.m_bLimitYToStackSegment ) {
							if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented) {//If drawing on Stacked Y Axes, draw text limited for series project to Y axis.
								RectangleRD clippable = new RectangleRD(graphRect.Left, fTopMost, graphRect.Width, fHeight);
								clippable.Intersect(drawnRect);
								rdxsi.SetClipRectF(clippable);
							} else {
								rdxsi.SetClipRectF(drawnRect);
							}
						} else {
							rdxsi.SetClipRectF(drawnRect);
						}
						// The queued label's background is drawn with the same clipping rules as
						// in the main loop.
						DrawFill(drawnRect, new PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.m_dMinSegmentSizeRD, series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.m_color1, series.m_labelStyle.m_border.m_color2);
						if (series.m_bLimitYToStackSegment) {
							if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented) {//If drawing on Stacked Y Axes, draw text limited for series project to Y axis.
								RectangleRD clippable = new RectangleRD(graphRect.Left, fTopMost, graphRect.Width, fHeight);
								clippable.Intersect(graphRect);
								rdxsi.SetClipRectF(clippable);
							} else {
								rdxsi.SetClipRectF(graphRect);
							}
						} else {
							rdxsi.SetClipRectF(graphRect);
						}
						// The text is drawn under the graph or segment clip set just above.
						rdxsi.DrawBatchText(batchTextDrawItems);
						if (fb1) {
							rdxsi.SetClipRectF(restRect);
						}
					}
				}
			}
		}
	}
}
