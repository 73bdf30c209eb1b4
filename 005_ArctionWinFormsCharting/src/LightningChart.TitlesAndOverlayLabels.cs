/*
 * Draws chart-level text through the renderer m_rd: the chart title of a view, the auto-placed
 * series titles of the XY view, and overlay labels. DrawViewTitle gets the title's anchor point
 * and alignment from GetMarginsOfView, keeps the result in dsvaa, and measures text with dsvcm. It
 * then fills the title background, queues shadow and text items into one batch and, for XY views,
 * stores the title position in axis values. GetMarginsOfView works out the vertical position from
 * margins, X axes and legend boxes, then the horizontal position from the alignment, border and
 * offset. The draw methods save the renderer's clip rectangle before changing it and put it back
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.OverlayElements;
using Arction.WinForms.Charting.Views.ViewXY;
namespace Arction.WinForms.Charting {
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable {
		/// <summary>
		/// Draws only when the view, the renderer and a visible title all exist. The order is:
		/// measure, place, fill the background, queue shadow items, queue the text item, then draw
		/// the whole batch with clipping turned off.
		/// </summary>
		private void DrawViewTitle(Arction.WinForms.Charting.Views.ViewBase view) {
			if(view != null) {
				if(m_rd != null) {
					if(m_title != null && m_title.m_bVisible) {
						if(m_title != null) m_title.UpdateSharedFont(this);
						// Kept so the clip can be restored after the batch is drawn, since
						// clipping is cleared for the whole title pass.
						RectangleRD clip = m_rd.GetClipRect();
						// Disable clipping
						m_rd.SetClipRect(RectangleRD.Empty);
						// Reset mouse over rect
						m_title.m_bounds = RectangleRD.Empty;
						// Calculate title default location
						if(view.m_boundsMarginCoord == null) view.UpdateBounds();
						// The placement in dsvaa is reused across calls. It is recomputed only
						// when there is none yet, or when the view's m_titleFilled is this title.
						if(dsvaa == null || (view != null && m_title == view.m_boundsMarginCoord.m_titleFilled)) {
							dsvaa = GetMarginsOfView(view, dsvcm);
						}
						List<BatchTextDrawItem> listText = new List<BatchTextDrawItem>();
						SharedFont titleSharedFont = m_title.m_sharedFont;
						// The measured size is cached in m_bounds_size and is measured again only
						// while that cached rectangle is empty.
						if(m_title.m_bounds_size == RectangleRD.Empty) {
							// Measure now
							m_title.m_bounds_size = dsvcm(m_title.m_strTitleText, titleSharedFont);
						}
						// m_bounds_size is passed by ref, so the batch item works on the title's
						// own cached size rather than a copy of it.
						BatchTextDrawItem titleBatchItem = new BatchTextDrawItem(m_title, m_title, m_title.m_strTitleText, dsvaa.m_location, titleSharedFont, m_title.m_textColor, dsvaa.m_alignH, dsvaa.m_alignV, m_title.m_dAngle, ref m_title.m_bounds_size);
						PointFloat position = TranslateTitlePositionFromAlignment(titleBatchItem, dsvcm);
						// The rectangle is centred on the translated position. For example, a
						// position of (200, 30) with a size of 120x20 gives the rectangle (140,
						// 20, 120, 20).
						RectangleRD ToRectangle = new RectangleRD(position.X - m_title.m_bounds_size.Width / 2, position.Y - m_title.m_bounds_size.Height / 2, m_title.m_bounds_size.Width, m_title.m_bounds_size.Height);
						// Coordinates are truncated to whole pixels, so 140.7 becomes 140.
						m_title.m_bounds = new RectangleRD(
							(int)ToRectangle.Location.X,
							(int)ToRectangle.Location.Y,
							(int)ToRectangle.Size.Width,
							(int)ToRectangle.Size.Height);
						// Paint fill rect
                        this.FillRect(
							ToRectangle,
							new PointFloat(.5f, .5f),
							m_title.m_fill,
							false,
							RectangleRD.Empty,
							m_title.m_dAngle,
							m_title.m_border.m_style,
							(float)m_title.m_border.m_dWidth,
							m_title.m_border.m_dashStyle,
							m_title.m_border.m_color,
							false);
						// Paint text shadow
						listText.AddRange(m_title.m_shadow.ApplyShadowEffect(titleBatchItem));
						// Highlight effect
						if (view != null && m_title == view.m_boundsMarginCoord.m_titleFilled) {
							// Recolouring runs only when the view's m_titleFilled is this title
							// and a highlight mode is set. It changes only titleBatchItem's
							// colour, after the shadow items were already added.
							if (m_title.m_mouseHighlight != Highlight.None) {
								titleBatchItem.m_color = getHighlightStyle(m_title);
							}
						}
						// Coordinate system
						if (view != null && view is Arction.WinForms.Charting.Views.ViewXY.ViewXY) {
							var vxy = view as Arction.WinForms.Charting.Views.ViewXY.ViewXY;
							double x, y;
							AxisX xAxis = m_title.m_xAxis;
							AxisY yAxis = m_title.m_yAxis;
							// When the title has no axes of its own, the view's first X and Y axes
							// are used instead. With no axes at all, m_coordinate keeps its
							// previous value.
							if (xAxis == null && vxy.m_listXAxes != null && vxy.m_listXAxes.Count > 0) xAxis = vxy.m_listXAxes[0];
							if (yAxis == null && vxy.m_listYAxes != null && vxy.m_listYAxes.Count > 0) yAxis = vxy.m_listYAxes[0];
							if(xAxis != null && yAxis != null) {
								// Converts the point half the title width right of and half its
								// height below dsvaa.m_location into axis values. The X pixel is
								// cast to int first.
								xAxis.PixelsToValue((int)(dsvaa.m_location.X + m_title.m_bounds.Width / 2), out x, false);
								yAxis.PixelsToValue(dsvaa.m_location.Y + m_title.m_bounds.Height / 2, out y);
								m_title.m_coordinate = new PointDouble2D(x, y);
							}
						}
						// Draw
						listText.Add(titleBatchItem);
						// Disable clipping when rendering
						m_rd.SetClipRect(RectangleRD.Empty);
						// The list holds the shadow items first and the title text last. After the
						// batch call every item is disposed, shadows included, and then the saved
						// clip is restored.
						m_rd.DrawRotatedStringBatch(listText, false);
						foreach(var item in listText) {
							item.Dispose();
						}
						// Enable default clip rect
						m_rd.SetClipRect(clip);
                    }
                }
			}
		}


		/// <summary>
		/// Picks the text colour for a highlighted title in one of three ways: Blink, a near-grey
		/// text colour, or any other colour.
		/// </summary>
		internal ColorRD getHighlightStyle(Titles.BorderedFilledTitle title) {
			int r = (title.m_textColor.R);
			int g = (title.m_textColor.G);
			int b = (title.m_textColor.B);

			/* Blink */
			if(title.m_mouseHighlight == Highlight.Blink) {
				dsuyx++;
				return title.m_textColor.CalculateGradient(dsuyf, 50d);
			} else if(Math.Abs(r-g) < 5 && Math.Abs(r-b) < 5 && Math.Abs(r-128) < 10) {
				return ColorRD.White;
			} else {
				// Inverts each RGB channel and keeps alpha. For example, (200,30,30) becomes
				// (55,225,225).
				return ColorRD.FromArgb((int)title.m_textColor.A,
					(255 - r),
					(255 - g),
					(255 - b));
			}
		}

		/// <summary>
		/// Runs only when series title auto placement is on and at least one series is registered.
		/// Locations are calculated first, then the titles are painted clipped to the graph area.
		/// </summary>
		private void DrawViewLimitedTitles(Boolean scrollingByTimerXY) {
			if(m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement) {
				if(0 < m_viewXY.m_autoLabelLocator.m_listSeries.Count) {
					// dsuyn is set to RenderDestination.Helpers only while CalculateLocations
					// runs, and is restored before painting.
					RenderDestination old = dsuyn;
					dsuyn = RenderDestination.Helpers;
					m_viewXY.m_autoLabelLocator.m_bXAxisScrolling = scrollingByTimerXY;
					m_viewXY.m_autoLabelLocator.CalculateLocations();
					dsuyn = old;

					RectangleRD clip = m_rd.GetClipRect();
					m_rd.SetClipRect(m_viewXY.m_boundsGraphArea);
					m_viewXY.m_autoLabelLocator.Paint();
					m_rd.SetClipRect(clip);
				}
			}
		}


		/// <summary>
		/// The label size comes from its text or, when the text is empty, from its fill bitmap. The
		/// label draws an optional shadow rectangle, then the filled and bordered body, then its
		/// text, which can have a drop or high-contrast shadow.
		/// </summary>
		private void DrawOverlayLabel(OverlayLabel label) {
			if(label.m_bVisible) {
				RectangleRD m_bounds_size;
				// An empty string switches to the fill bitmap's pixel size, so a 32x16 bitmap
				// gives a 32x16 label.
				if(label.m_strText != "") {
					m_bounds_size = dsvcm(label.m_strText, label.m_textStyle.m_sharedFont);
				} else {
					m_bounds_size = new RectangleRD(0, 0, (float)label.m_fill.Bitmap.m_iWidth, (float)label.m_fill.Bitmap.m_iHeight);
				}

				label.m_size.Width = m_bounds_size.Width;
				float width = (float)label.m_size.Width;
				label.m_size.Height = m_bounds_size.Height;
				float height = (float)label.m_size.Height;
				RectangleRD clippingRect = m_rd.GetClipRect();
				// If clipping
				RectangleRD clippingSide = new RectangleRD(0, 0, (float)dsuza, (float)dsuyz);
				if(m_viewXY != null) {
					clippingSide = m_viewXY.m_boundsInsideMargins;
				}
				// The renderer clip is narrowed to clippingSide only when the label is limited to
				// the graph margins.
				if(label.m_bLimitInsideGraphMargins) {
					clippingRect = m_rd.GetClipRect();
					m_rd.SetClipRect(clippingSide);
				}
				// Anchor point
				PointFloat anchorRect = new PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);
				// Draw shadow
				if(label.m_shadow.m_bVisible) {
					// The shadow is a solid rectangle in the shadow colour, the same size as the
					// label, shifted by the shadow offset. For example, location (100,50), size
					// 40x20 and offset (3,3) give (83,43,40,20). The temporary Fill is disposed
					// right after painting.
					Fill fill = new Fill((IChartNode)null);
					fill.m_color = label.m_shadow.m_color;
					fill.m_enumGradientFillType = GradientFill.Solid;
					RectangleRD ToRectangle = new RectangleRD((float)(label.m_pnLocation.X - width / 2 + label.m_shadow.m_offset.m_iX), (float)(label.m_pnLocation.Y - height / 2 + label.m_shadow.m_offset.m_iY), width, height);
                    this.PaintRect(ToRectangle, anchorRect, label.m_dAngle, fill, true, true);
					fill.Dispose();
				}
				// dsvaq holds the label rectangle centred on m_pnLocation. It is drawn by
				// FillRect, which is also given the margin limit flag and clippingSide.
				this.dsvaq = new RectangleRD((float)(label.m_pnLocation.m_dX - width / 2), (float)(label.m_pnLocation.m_dY - height / 2), width, height);
                FillRect(
					this.dsvaq,
					anchorRect,
					label.m_fill,
					label.m_bLimitInsideGraphMargins,
					clippingSide,
					label.m_dAngle,
					label.m_border.m_style,
					(float)label.m_border.m_dWidth,
					label.m_border.m_dashStyle,
					label.m_border.m_color,
					false);
				// Text drawing
				PointFloat origin = new PointFloat();
				PointFloat pointNew = new PointFloat();
				// Works out, from the label size, location, anchor, both text alignments, the
				// label angle and the text distance, the text origin and the point that the text
				// drawing calls below rotate around.
				TextRenderingHelper.GetDrawTextAlignmentForCenterOrigin(new SizeFloat((float)label.m_size.m_dWidth, (float)(label.m_size.m_dHeight)), new PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY), anchorRect, label.m_textStyle.m_enumHorizAlign, label.m_textStyle.m_enumVertAlign, label.m_dAngle, label.m_textStyle.m_iDistance, out origin, out pointNew);
				PointFloat point = new PointFloat(pointNew.X, pointNew.Y);
				// Clip text to label bounds
				bool compareFixesBounds = label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90 == 0;
				if(label.m_textStyle.m_bVisible) {
					if(compareFixesBounds) {
						// The clip becomes the bounding rectangle of the rotated label. When the
						// margin limit is also on, it is intersected with the margin clip already
						// set.
						RectangleRD labelBounds = m_rd.CalcRotatedRectBoundsRect(new SizeFloat(width, height), label.m_dAngle, new PointFloat(anchorRect.X, anchorRect.Y), new PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY));
						if(label.m_bLimitInsideGraphMargins) {
							m_rd.SetClipRect(RectangleRD.Intersect(m_rd.GetClipRect(), labelBounds));
						} else {
							m_rd.SetClipRect(labelBounds);
						}
					}

					RectangleRD outRect = new RectangleRD();
					#region Draw using shadow effect or not
					SharedFont sharedFont = label.m_textStyle.m_sharedFont;
					// Drop shadow draws the text once more, moved by the text offset plus the
					// shadow offset and in the shadow colour, before the main text.
					if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow) {
						PointFloat dropShadow = new PointFloat(origin.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX, origin.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY);
						m_rd.DrawRotatedString(label.m_strText, dropShadow, point, sharedFont, label.m_textStyle.m_shadow.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref outRect);
					} else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast) {
						// The sx/sy pairs (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1),
						// (0,-1) are the eight one-pixel neighbours of the origin. Drawing the
						// text at each of them in the high-contrast colour outlines the main text.
						int[] sx = {1, 1, 1, 0, -1, -1, -1, 0};
						int[] sy = {-1, 0, 1, 1, 1, 0, -1, -1};
						for (int i = 0; i < 8; i++) {
							PointFloat hcShadow = new PointFloat(
								origin.X + label.m_textStyle.m_offset.m_iX + sx[i],
								origin.Y + label.m_textStyle.m_offset.m_iY + sy[i]);
							m_rd.DrawRotatedString(label.m_strText, hcShadow, point, sharedFont, label.m_textStyle.m_shadow.m_highContrastColor,
								label.m_textStyle.m_dAngle + label.m_dAngle, ref outRect);
						}
					}
					#endregion
					// The main text is drawn last. Its rotation is the text style angle plus the
					// label angle, so 10 and 30 give 40.
					m_rd.DrawRotatedString(label.m_strText, new PointFloat(origin.X + label.m_textStyle.m_offset.m_iX, origin.Y + label.m_textStyle.m_offset.m_iY), point, sharedFont, label.m_textStyle.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref outRect);
				}
				// The clip saved at the start is restored whenever it was changed above.
				if(label.m_bLimitInsideGraphMargins | compareFixesBounds) {
					m_rd.SetClipRect(clippingRect);
				}
			}
		}

		#region Draw Title
		/// <summary>
		/// Returns a default GraphMargins when the view or the title is null. Otherwise the
		/// vertical position comes first (top group, bottom group or centred), then the switch sets
		/// X and the horizontal alignment, then Y is clamped, both values are rounded, and a zoomed
		/// title overrides the result.
		/// </summary>
		private GraphMargins GetMarginsOfView(Arction.WinForms.Charting.Views.ViewBase view, MeasureTextDelegate func) {
			GraphMargins gm = new GraphMargins();
			if(view == null || m_title == null) return gm;
			gm.m_alignV = Alignment.Center;
			float tMargin = 0;
			float bMargin = 0;
			float lMargin = 0;
			float rMargin = 0;
			Boolean useMargin = false;
			// Only ViewXY and ViewPolarBase supply margins. For any other view useMargin stays
			// false, so top and bottom titles are placed from their own height. For ViewXY the top
			// margin is reduced by dsvgt.
			if(view is Arction.WinForms.Charting.Views.ViewXY.ViewXY) {
				Arction.WinForms.Charting.Views.ViewXY.ViewXY vxy = view as Arction.WinForms.Charting.Views.ViewXY.ViewXY;
				useMargin = true;
				tMargin = vxy.m_iMarginTop;
				bMargin = vxy.m_iMarginBottom;
				lMargin = vxy.m_iMarginLeft;
				rMargin = vxy.m_iMarginRight;
				tMargin -= dsvgt;
			} else if(view is Arction.WinForms.Charting.Views.ViewPolar.ViewPolarBase) {
				Arction.WinForms.Charting.Views.ViewPolar.ViewPolarBase vp = view as Arction.WinForms.Charting.Views.ViewPolar.ViewPolarBase;
				useMargin = true;
				tMargin = vp.m_iMarginTop;
				bMargin = vp.m_iMarginBottom;
				lMargin = vp.m_iMarginLeft;
				rMargin = vp.m_iMarginRight;
			}
			// Fix gap
			float yFix = 0;
			int innerYSum = 0;
			int xFix = 0;
			float titleHeight = 0;
			// Measure text title
			SharedFont titleSharedFont = m_title.m_sharedFont;
			// Measures again when the cached size is empty or has zero height.
			if(m_title.m_bounds_size == RectangleRD.Empty || m_title.m_bounds_size.Height == 0) {
				m_title.m_bounds_size = func(m_title.m_strTitleText, titleSharedFont);
			}
			// Half of the truncated height: 21.6 becomes 21, then 10.5. This value is used by the
			// clamping below.
			titleHeight = (int)m_title.m_bounds_size.Height / 2f;
			// Top positions
			if(m_title.m_enumAlign >= ChartTitleAlignment.TopLeft && m_title.m_enumAlign <= ChartTitleAlignment.TopRight) {
				if(useMargin) {
					if(view is Arction.WinForms.Charting.Views.ViewXY.ViewXY) {
						Arction.WinForms.Charting.Views.ViewXY.ViewXY vxy = view as Arction.WinForms.Charting.Views.ViewXY.ViewXY;
						// Top axis
						if(vxy.m_listXAxes != null) {
							// Only the first visible axis at 0 percent counts, because every path
							// leaves the loop. Its thickness is added, plus the tick length when
							// ticks are Near or Center, plus the gap and one "Wj" line height when
							// labels are Near. For example, 2 + 5 + 4 + 14 = 25.
							foreach(AxisX xa in (vxy.m_listXAxes ?? (IList<AxisX>)new AxisX[0])) {
								if(xa.m_bVisible && xa.m_dPositionInPercents == 0) {
									RectangleRD TextSize = func("Wj", xa.m_tickSharedFont);
									int amountOfOneTicksText = (int)TextSize.Height;
									innerYSum += (int)xa.m_dAxisThickness;
									if(xa.m_majorTickStyle != null && xa.m_majorTickStyle.m_bVisible) {
										if(xa.m_majorTickStyle.m_bVisible && xa.m_majorTickStyle.m_enumAlignment == Alignment.Near) {
											innerYSum += xa.m_majorTickStyle.m_iLineLength;
										} else if(xa.m_majorTickStyle.m_bVisible && xa.m_majorTickStyle.m_enumAlignment == Alignment.Center) {
											innerYSum += xa.m_majorTickStyle.m_iLineLength;
										}
									}
									xFix = innerYSum;
									if(xa.m_enumLabelsPos == Alignment.Near) {
										innerYSum += (int)xa.m_dLabelTickGap + amountOfOneTicksText;
										break;
									} else if(xa.m_enumLabelsPos == Alignment.Center && xa.m_iPixelsOnTicksElongation / 2 > xFix) {
										innerYSum += (int)amountOfOneTicksText / 2 - xFix;
										break;
									}
									break;
								}
							}
						}

						// LegendBox top
						if(vxy.m_listLegendBoxes != null && 0 < vxy.m_listLegendBoxes.Count) {
							Boolean lastFlag = false;
							// Check illegenbox/title gaps
							if(vxy.m_listLegendBoxes != null) {
								foreach(LegendBoxXY b in (vxy.m_listLegendBoxes ?? (IList<LegendBoxXY>)new LegendBoxXY[0])) {
									// The first visible top legend box sets yFix to half of
									// m_legendBoxTextHeight and ignores innerYSum. Without one,
									// yFix is tMargin/2 - innerYSum, so 60 and 25 give 5.
									if(b.m_bVisible && b.m_position >= LegendBox.Position.TopLeft && b.m_position <= LegendBox.Position.TopRight) {
										yFix = m_title.m_legendBoxTextHeight / 2f;
										lastFlag = true;
										break;
									}
								}
							}
							if(!lastFlag) {
								yFix = tMargin / 2 - innerYSum;
							}
						} else {
							yFix = tMargin / 2 - innerYSum;
						}
					} else {
						// Not ViewXY
						yFix = tMargin / 2 - innerYSum;
					}
				} else {
					// Not margins
					yFix = m_title.m_bounds_size.Height / 2f;
				}
			}
			// Bottom
			else if(m_title.m_enumAlign >= ChartTitleAlignment.BottomLeft && m_title.m_enumAlign <= ChartTitleAlignment.BottomRight) {
				// Mirrors the top case, measured up from dsuyz. It uses the X axis at 100 percent,
				// Far ticks and labels, and bottom legend boxes, and innerYSum is added. For
				// example, dsuyz 400, bMargin 60 and innerYSum 25 give 395.
				if(useMargin) {
					if(view is Arction.WinForms.Charting.Views.ViewXY.ViewXY) {
						Arction.WinForms.Charting.Views.ViewXY.ViewXY vxy = view as Arction.WinForms.Charting.Views.ViewXY.ViewXY;
						// Bottom axis
						if(vxy.m_listXAxes != null) {
							foreach(AxisX xa in (vxy.m_listXAxes ?? (IList<AxisX>)new AxisX[0])) {
								if(xa.m_bVisible && xa.m_dPositionInPercents == 100) {
									RectangleRD TextSize = func("Wj", xa.m_tickSharedFont);
									int amountOfOneTicksText = (int)TextSize.Height;
									innerYSum += (int)xa.m_dAxisThickness;
									if(xa.m_majorTickStyle != null && xa.m_majorTickStyle.m_bVisible) {
										if(xa.m_majorTickStyle.m_bVisible && xa.m_majorTickStyle.m_enumAlignment == Alignment.Far) {
											innerYSum += xa.m_majorTickStyle.m_iLineLength;
										} else if(xa.m_majorTickStyle.m_bVisible && xa.m_majorTickStyle.m_enumAlignment == Alignment.Center) {
											innerYSum += xa.m_majorTickStyle.m_iLineLength;
										}
									}
									xFix = innerYSum;
									if(xa.m_enumLabelsPos == Alignment.Far) {
										innerYSum += (int)xa.m_dLabelTickGap + amountOfOneTicksText;
										break;
									} else if(xa.m_enumLabelsPos == Alignment.Center && xa.m_iPixelsOnTicksElongation / 2 > xFix) {
										innerYSum += (int)amountOfOneTicksText / 2 - xFix;
										break;
									}
									break;
								}
							}
						}

						// LegendBoxXY bottom
						if(vxy.m_listLegendBoxes != null && 0 < vxy.m_listLegendBoxes.Count) {
							Boolean lastFlag = false;
							// Check illegenbox/title gaps
							if(vxy.m_listLegendBoxes != null) {
								foreach(LegendBoxXY b in (vxy.m_listLegendBoxes ?? (IList<LegendBoxXY>)new LegendBoxXY[0])) {
									if(b.m_bVisible && b.m_position >= LegendBox.Position.BottomLeft && b.m_position <= LegendBox.Position.BottomRight) {
										yFix = (dsuyz) - m_title.m_legendBoxTextHeight / 2f;
										lastFlag = true;
										break;
									}
								}
							}
							if(!lastFlag) {
								yFix = dsuyz - bMargin / 2 + innerYSum;
							}
						} else {
							yFix = dsuyz - bMargin / 2 + innerYSum;
						}
					} else {
						// Not ViewXY
						yFix = (dsuyz) - bMargin / 2 + innerYSum;
					}
				} else {
					// Not margins
					yFix = (dsuyz) - m_title.m_bounds_size.Height / 2f;
				}
			} else {
                // Alignments in neither range are centred vertically at half of dsuyz.
                yFix = (dsuyz) / (float)2;
			}
			// Apply fix
			gm.m_location.Y = yFix;
			// Border fix X
			float borderThickness = 0;
			BorderType _ButType = m_title.m_border.m_style;
			// The border width counts only when a border style is set. The Outer style adds it
			// once more on X and Y.
			if(_ButType != BorderType.None) {
				borderThickness = (float)m_title.m_border.m_dWidth;
			}
			// Position
			switch(m_title.m_enumAlign) {
				#region TopLeft
				// Top cases add the border width to Y, and add it again for Outer. Bottom cases
				// subtract it only for Outer. Left cases use Far, centre cases Center and right
				// cases Near, matching TranslateTitleAlignment, where Far maps to 0 and Near to 1.
				case ChartTitleAlignment.TopLeft:
					gm.m_location.X = (float)m_title.m_offset.m_iX + (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_location.Y += borderThickness + (float)m_title.m_offset.m_iY + (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_alignH = Alignment.Far;
					break;
				#endregion
				#region BottomLeft
				case ChartTitleAlignment.BottomLeft:
					gm.m_location.X = (float)m_title.m_offset.m_iX + (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_location.Y += (float)m_title.m_offset.m_iY - (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_alignH = Alignment.Far;
					break;
				#endregion
				#region TopLeftMargin
				// The margin variants start X at lMargin instead of 0.
				case ChartTitleAlignment.TopLeftMargin:
					gm.m_location.X = lMargin + (float)m_title.m_offset.m_iX + (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_location.Y += borderThickness + (float)m_title.m_offset.m_iY + (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_alignH = Alignment.Far;
					break;
				#endregion
				#region BottomLeftMargin
				case ChartTitleAlignment.BottomLeftMargin:
					gm.m_location.X = lMargin + (float)m_title.m_offset.m_iX + (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_location.Y += (float)m_title.m_offset.m_iY - (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_alignH = Alignment.Far;
					break;
				#endregion
				#region TopCenter
				case ChartTitleAlignment.TopCenter:
					gm.m_location.X = dsuza / 2f + (float)m_title.m_offset.m_iX;
					gm.m_location.Y += borderThickness + (float)m_title.m_offset.m_iY + (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_alignH = Alignment.Center;
					break;
				#endregion
				#region BottomCenter
				case ChartTitleAlignment.BottomCenter:
					gm.m_location.X = dsuza / 2f + (float)m_title.m_offset.m_iX;
					gm.m_location.Y += (float)m_title.m_offset.m_iY - (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_alignH = Alignment.Center;
					break;
				#endregion
				#region TopRightMargin
				// Right margin variants measure X back from dsuza by rMargin.
				case ChartTitleAlignment.TopRightMargin:
					gm.m_location.X = dsuza - rMargin + (float)m_title.m_offset.m_iX - (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_location.Y += borderThickness + (float)m_title.m_offset.m_iY + (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_alignH = Alignment.Near;
					break;
				#endregion
				#region BottomRightMargin
				case ChartTitleAlignment.BottomRightMargin:
					gm.m_location.X = dsuza - rMargin + (float)m_title.m_offset.m_iX - (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_location.Y += (float)m_title.m_offset.m_iY - (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_alignH = Alignment.Near;
					break;
				#endregion
				#region TopRight
				case ChartTitleAlignment.TopRight:
					gm.m_location.X = dsuza + (float)m_title.m_offset.m_iX - (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_location.Y += borderThickness + (float)m_title.m_offset.m_iY + (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_alignH = Alignment.Near;
					break;
				#endregion
				#region BottomRight
				case ChartTitleAlignment.BottomRight:
					gm.m_location.X = dsuza + (float)m_title.m_offset.m_iX - (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_location.Y += (float)m_title.m_offset.m_iY - (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_alignH = Alignment.Near;
					break;
				#endregion
				#region Left
				// The side-centred cases apply only the Y offset to the centred yFix, with no
				// border adjustment on Y.
				case ChartTitleAlignment.LeftCenter:
					gm.m_location.X = (float)m_title.m_offset.m_iX + (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_location.Y += (float)m_title.m_offset.m_iY;
					gm.m_alignH = Alignment.Far;
					break;
				#endregion
				#region Right
				case ChartTitleAlignment.RightCenter:
					gm.m_location.X = dsuza + (float)m_title.m_offset.m_iX - (_ButType == BorderType.Outer ? borderThickness : 0);
					gm.m_location.Y += (float)m_title.m_offset.m_iY;
					gm.m_alignH = Alignment.Near;
					break;
					#endregion
			}
			// Test if fits inside chart vertically, adjust if not
			if(gm.m_location.Y < titleHeight) {
				gm.m_location.Y = titleHeight;
			}
			if(dsuyz - titleHeight < gm.m_location.Y) {
				gm.m_location.Y = dsuyz - titleHeight;
			}
			// Round to whole pixels
			gm.m_location.X = (int)gm.m_location.X;
			// Casting truncates toward zero, so 12.9 becomes 12 and -0.5 becomes 0.
			gm.m_location.Y = (int)gm.m_location.Y;

			/* If chart has zoomed do localization of the title */
			if(m_title.m_bZoomedTitle) {
				// For a zoomed title the returned point and both alignments replace the values
				// above, so clamping and rounding do not apply to them.
				PointFloat p = TranslateLocalizedTitlePositionFromAlignment(m_title, ref gm.m_alignV, ref gm.m_alignH);
				gm.m_location.X = p.X;
				gm.m_location.Y = p.Y;
			}
			return gm;
		}

		/// <summary>
		/// Maps each alignment to a fraction on its own axis: Near to 1, Far to 0, and anything
		/// else to 0.5.
		/// </summary>
		private PointFloat TranslateTitleAlignment(Alignment h, Alignment v) {
			PointFloat ret;
			ret = new PointFloat();
			if(h == Alignment.Near) {
				ret.X = 1.0f;
			} else {
				if(h == Alignment.Far) {
					ret.X = 0.0f;
				} else {
					ret.X = 0.5f;
				}
			}
			if(v == Alignment.Near) {
				ret.Y = 1.0f;
			} else {
				if(v == Alignment.Far) {
					ret.Y = 0.0f;
				} else {
					ret.Y = 0.5f;
				}
			}
			return ret;
		}
		#endregion
	}
}
