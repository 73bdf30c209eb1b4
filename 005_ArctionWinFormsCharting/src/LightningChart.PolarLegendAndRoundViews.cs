/*
 * Renders the polar view's legend box plus shared pieces of round views: the zoom rectangles, the
 * circular diagram fill, rotated round-axis titles and single legend entries. RenderLegendBoxPolar
 * builds a flat list of legend rows for the chosen categorization, walks a grid of visible lines
 * and columns, and hands each row to a header handler, a pseudo-color drawer or
 * LegendBoxDrawSeriesTitle. Titles are queued in a batch list and drawn in one call under the
 * legend clip rect. Icon draw data is cached on each series or sector and rebuilt when the cache
 * is null, the layout changed or a scroll bar is visible. Each clipped draw saves and restores the
 * renderer's previous clip rect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Linq;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesPolar;
using Arction.WinForms.Charting.SeriesRound;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.View2D;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewRound;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		#region Private methods

		/// <summary>
		/// Draws the polar legend from layout figures already worked out in data: visible line
		/// count, column count, row heights and column width. The fields
		/// data.budgetAutoMarginRight, data.boundsCache and data.highestLine are passed by ref, so
		/// the item drawers can update them as they go.
		/// </summary>
		private void RenderLegendBoxPolar(DataForRenderLegendBoxPolar data)
		{
			// Returns at once when there is no renderer, no legend box, or the legend is hidden.
			// In that case the clip reset at the end of the method is skipped too.
			if (m_rd == null || m_viewPolar.m_legendBox == null || m_viewPolar.m_legendBox.m_bVisible == false)
				return;

			// Legend drawing runs without anti-aliasing. LegendBoxDrawSeriesTitle turns it on only
			// around point icons and then turns it off again.
			m_rd.EnableAntiAlias(false);

			LegendBoxPolar lbox = m_viewPolar.m_legendBox as LegendBoxPolar;

			//Scale.
			lbox.CheckBoxSize = (int)(lbox.m_iLegendBoxCheckBoxSizeBase * dsvbr);

			if (lbox != null)
				lbox.CalculateAutoCheckBoxSize(m_viewPolar);


			//Spacing between legendboxitems.
			int iSpacing = 5;

			// This list feeds only the emptiness test below and the default categorization branch.
			// The other branches read the view's typed lists directly.
			List<SeriesBasePolar> series = m_viewPolar.GetAllSeries();

			//Attach scroll bars if needed.
			this.LegendBoxUpdateScrollBars(lbox, data.totalWidth, data.totalHeight, data.estimatedWidth, data.estimatedHeight, iSpacing, false);

			// When there are no series and no sectors, only the scroll bars are updated. Series
			// hidden from the legend still count toward this test.
			if (series.Count > 0 || (m_viewPolar.m_listSectors != null && m_viewPolar.m_listSectors.Count > 0))
			{
				// itemList holds every legend row, with the final true argument marking a group
				// header. objectList holds only the series or sector behind each non-header row.
				List<DataStructureLegendBoxItem> itemList = new List<DataStructureLegendBoxItem>();


				IList<object> objectList = new List<object>();

				// SeriesType groups rows under area, point-line and sector headers. The data flags
				// decide whether a header appears, not the list contents. For example, two area
				// series, one hidden, with bAreaSeries true give two rows: the area header and the
				// visible series title.
				if (lbox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
				{
					if (data.bAreaSeries)
					{
						itemList.Add(new DataStructureLegendBoxItem(lbox.m_strTitleAreaSeries, Arction.RenderingDefinitions.RectangleRD.Empty, true));
					}
					foreach (AreaSeriesPolar polarSeries in m_viewPolar.m_listAreaSeriesPolar)
					{
						if (polarSeries.m_bShowInLegendBox == false)
							continue;
						itemList.Add(new DataStructureLegendBoxItem(polarSeries.m_title.m_strTitleText, Arction.RenderingDefinitions.RectangleRD.Empty, false));
						objectList.Add(polarSeries);
					}

					if (data.bPointLineSeries)
					{
						itemList.Add(new DataStructureLegendBoxItem(lbox.m_strTitlePointLineSeries, Arction.RenderingDefinitions.RectangleRD.Empty, true));
					}
					foreach (PointLineSeriesPolar polarSeries in m_viewPolar.m_listPolarLineSeries)
					{
						if (polarSeries.m_bShowInLegendBox == false)
							continue;
						itemList.Add(new DataStructureLegendBoxItem(polarSeries.m_title.m_strTitleText, Arction.RenderingDefinitions.RectangleRD.Empty, false));
						objectList.Add(polarSeries);
					}

					if (data.bSector)
					{
						itemList.Add(new DataStructureLegendBoxItem(lbox.m_strTitleSectors, Arction.RenderingDefinitions.RectangleRD.Empty, true));
					}
					if (m_viewPolar.m_listSectors != null)
					{
						foreach (Sector sectorPolar in m_viewPolar.m_listSectors)
						{
							if (sectorPolar.m_bShowInLegendBox == false)
								continue;
							itemList.Add(new DataStructureLegendBoxItem(sectorPolar.m_title.m_strTitleText, Arction.RenderingDefinitions.RectangleRD.Empty, false));
							objectList.Add(sectorPolar);
						}
					}
				}
				else if (lbox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
				{
					// Each axis always gets a header row, even when none of its series or sectors
					// is shown. Its series from GetSeriesOfAxis follow, then the sectors whose
					// m_axis is that axis.
					foreach (AxisPolar axisPolar in m_viewPolar.m_listAxesPolar)
					{
						DataStructureLegendBoxItem lbi = new DataStructureLegendBoxItem(axisPolar.m_title.m_strTitleText, Arction.RenderingDefinitions.RectangleRD.Empty, true);
						itemList.Add(lbi);

						foreach (SeriesBasePolar polarSeries in m_viewPolar.GetSeriesOfAxis(axisPolar))
						{
							if (polarSeries.m_bShowInLegendBox == false)
								continue;
							lbi = new DataStructureLegendBoxItem(polarSeries.m_title.m_strTitleText, Arction.RenderingDefinitions.RectangleRD.Empty, false);
							itemList.Add(lbi);
							objectList.Add(polarSeries);
						}

						if (m_viewPolar.m_listSectors != null)
						{
							foreach (Sector sectorPolar in m_viewPolar.m_listSectors)
							{
								if (sectorPolar.m_axis != axisPolar || sectorPolar.m_bShowInLegendBox == false)
									continue;
								lbi = new DataStructureLegendBoxItem(sectorPolar.m_title.m_strTitleText, Arction.RenderingDefinitions.RectangleRD.Empty, false);
								itemList.Add(lbi);
								objectList.Add(sectorPolar);
							}
						}
					}
				}
				else
				{
					// In the remaining categorization there are no headers: the visible series
					// come in GetAllSeries order, followed by the visible sectors.
					foreach (SeriesBasePolar polarSeries in series)
					{
						if (polarSeries.m_bShowInLegendBox == false)
							continue;
						DataStructureLegendBoxItem lbi = new DataStructureLegendBoxItem(polarSeries.m_title.m_strTitleText, Arction.RenderingDefinitions.RectangleRD.Empty, false);
						itemList.Add(lbi);
						objectList.Add(polarSeries);
					}
					if (m_viewPolar.m_listSectors != null)
					{
						foreach (Sector sectorPolar in m_viewPolar.m_listSectors)
						{
							if (sectorPolar.m_bShowInLegendBox == false)
								continue;
							DataStructureLegendBoxItem lbi = new DataStructureLegendBoxItem(sectorPolar.m_title.m_strTitleText, Arction.RenderingDefinitions.RectangleRD.Empty, false);
							itemList.Add(lbi);
							objectList.Add(sectorPolar);
						}
					}
				}

				//Latest item index and active series index.
				int iIndex = 0;
				// iSelectedSeries indexes itemList and advances for every grid cell that is
				// visited. iIndex indexes objectList and advances only when bItemDrawn is true.
				int iSelectedSeries = 0;

				if (lbox.m_layout == LegendBoxLayout.Horizontal || lbox.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// Scroll bar values shift every item position. With no scroll bar the offset
					// is zero.
					int horzOffset = lbox.m_horizontalScrollBar != null ? (int)lbox.m_horizontalScrollBar.Value : 0;
					int vertOffset = lbox.m_verticalScrollBar != null ? (int)lbox.m_verticalScrollBar.Value : 0;

					// Title texts are only collected inside the loop. They are drawn together
					// after it, under a single clip rect.
					List<BatchTextDrawItem> titleBatchDrawItems = new List<BatchTextDrawItem>();

					for (int iLineIndex = 0; iLineIndex < data.iVisibleLines; iLineIndex++)
					{
						for (int iColIndex = 0; iColIndex < data.columnCount; iColIndex++)
						{
							// The break leaves only the column loop. Every later line breaks on
							// its first cell, so no further items are read.
							if (iSelectedSeries >= itemList.Count)
								break;

							// The start value is overwritten in both branches: by the out
							// parameter for headers, or set true for series.
							bool bItemDrawn = true;
							if (itemList[iSelectedSeries].bIsDiagramTitle)
							{
								//Diagram title case.
								this.LegendBoxProcessDiagramTitleItem(lbox, data.totalWidth, data.totalHeight, iColIndex, iLineIndex, data.yHeightRow, data.columnWidth, horzOffset, vertOffset,
									iSpacing, data.yHeight, lbox.LayoutRectMaxWidth, itemList, iSelectedSeries, out bItemDrawn, titleBatchDrawItems);
							}
							else
							{
								//Series case.
								bItemDrawn = true;
								// The legend's title color is the default. It is replaced by the
								// series or sector title color when m_bUseSeriesTitlesColors is
								// set.
								ColorRD titleColorOverride = lbox.TitleColor;

								// This index is valid only while iIndex stays in step with the
								// non-header rows of itemList.
								object activeObj = objectList[iIndex];
								PointLineSeriesPolar activeSeries2 = activeObj as PointLineSeriesPolar;
								if (lbox.m_bUseSeriesTitlesColors)
								{
									SeriesBasePolar tmp = activeObj as SeriesBasePolar;
									if (tmp != null)
									{
										titleColorOverride = tmp.m_title.m_color;
									}
									else
									{
										Sector tmp2 = activeObj as Sector;
										if (tmp2 != null)
										{
											titleColorOverride = tmp2.m_title.m_color;
										}
									}
								}

								// Only a point-line series that has a pseudo-color style and a
								// palette with at least one color gets a palette entry. Area
								// series, sectors and plain point-line series get an icon and a
								// title instead.
								bool bPseudoColored = activeSeries2 != null && activeSeries2.m_ColorStyle != PseudoColorStyle.None && activeSeries2.m_palette != null && activeSeries2.m_palette.m_listColors.Count > 0;

								//Get data required for drawing and title offset calculation.
								this.LegendBoxGetItemColorDrawingRects(lbox, data.totalWidth, data.totalHeight, iSpacing, horzOffset, vertOffset, iLineIndex, iColIndex, data.columnWidth, data.yHeightRow, data.yHeightRow_LegendBoxCheckBoxSize, data.bLayoutRectHasLimitedWidth, false,
									out int iTextLeft, out int iTextTop, out int iCheckBoxLeft, out int iCheckBoxTop, out int iIconLeft, out int iIconTop, out int iPaletteLeft, out int iPaletteTop, ref data.budgetAutoMarginRight);

								//Draw color for series.
								//Pseudo-color specific handling.
								if (bPseudoColored)
								{
									this.LegendBoxDrawPseudoColorItem(iPaletteLeft, iPaletteTop, iCheckBoxLeft, iCheckBoxTop, activeSeries2, data.localFontCache, activeSeries2.m_bVisible, activeSeries2.m_bShowInLegendBox, 0.0,
										ColorRD.Transparent, SurfaceFillStyle.PalettedByValue, activeSeries2.m_title,
										activeSeries2.m_palette, activeSeries2.m_strUnitsText, 4, data.dFontScaleSeries, ref data.budgetAutoMarginRight, ref data.boundsCache,
										ref data.highestLine, itemList, titleBatchDrawItems, lbox);
								}
								else
								{
									//Non-pseudocolor handling.
									this.LegendBoxDrawSeriesTitle(m_viewPolar.m_legendBox, objectList[iIndex], itemList[iSelectedSeries].strTitle, titleColorOverride, data.localFontCache,
										iCheckBoxLeft, iCheckBoxTop, lbox.CheckBoxSize, iIconLeft, iIconTop, lbox.IconWidth, lbox.IconHeight,
										iTextLeft, iTextTop, lbox.m_bShowCheckboxes, ref titleBatchDrawItems);
								}
							}
							// Advancing iIndex only for drawn items keeps the objectList cursor
							// from moving on cells that produced nothing.
							if (bItemDrawn)
							{
								iIndex++;
							}
							iSelectedSeries++;
						}
					}

					//Clipping rect for titles & pseudocolors.
					Arction.RenderingDefinitions.RectangleRD clipRect = this.LegendBoxGetClipRect(lbox, false);

					// When the legend clip rect has zero width or height, the queued titles are
					// not drawn at all.
					if (clipRect.Height > 0 && clipRect.Width > 0)
					{
						// The current clip is saved so the batch draw does not leave the legend
						// clip in place for later rendering.
						RectangleRD clipRectLast = m_rd.GetClipRect();
						m_rd.SetClipRect(clipRect);
						m_rd.DrawRotatedStringBatch(titleBatchDrawItems, false);
						m_rd.SetClipRect(clipRectLast);
					}


				}
				else if (lbox.m_layout == LegendBoxLayout.Vertical || lbox.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					int horzOffset = lbox.m_horizontalScrollBar != null ? (int)lbox.m_horizontalScrollBar.Value : 0;
					int vertOffset = lbox.m_verticalScrollBar != null ? (int)lbox.m_verticalScrollBar.Value : 0;

					List<BatchTextDrawItem> titleBatchDrawItems = new List<BatchTextDrawItem>();

					// Vertical layouts fill column by column. With 3 visible lines, items 0 to 2
					// go in column 0 and item 3 starts column 1.
					for (int iColIndex = 0; iColIndex < data.columnCount; iColIndex++)
					{
						for (int iLineIndex = 0; iLineIndex < data.iVisibleLines; iLineIndex++)
						{
							if (iSelectedSeries >= itemList.Count)
								break;

							// As in the horizontal branch, both paths below assign this flag
							// before it is read.
							bool bItemDrawn = false;
							if (itemList[iSelectedSeries].bIsDiagramTitle)
							{
								//Diagram title case.
								this.LegendBoxProcessDiagramTitleItem(lbox, data.totalWidth, data.totalHeight, iColIndex, iLineIndex, data.yHeightRow, data.columnWidth, horzOffset, vertOffset,
									iSpacing, data.yHeight, lbox.LayoutRectMaxWidth, itemList, iSelectedSeries, out bItemDrawn, titleBatchDrawItems);
							}
							else
							{
								//Series case.
								bItemDrawn = true;
								ColorRD titleColorOverride = lbox.TitleColor;

								object activeObj = objectList[iIndex];
								PointLineSeriesPolar activeSeries2 = activeObj as PointLineSeriesPolar;
								if (lbox.m_bUseSeriesTitlesColors)
								{
									SeriesBasePolar tmp = activeObj as SeriesBasePolar;
									if (tmp != null)
									{
										titleColorOverride = tmp.m_title.m_color;
									}
									else
									{
										Sector tmp2 = activeObj as Sector;
										if (tmp2 != null)
										{
											titleColorOverride = tmp2.m_title.m_color;
										}
									}
								}

								bool bPseudoColored = activeSeries2 != null && activeSeries2.m_ColorStyle != PseudoColorStyle.None && activeSeries2.m_palette != null && activeSeries2.m_palette.m_listColors.Count > 0;

								//Get data required for drawing and title offset calculation.
								this.LegendBoxGetItemColorDrawingRectsVert(lbox, data.totalWidth, data.totalHeight, iSpacing, horzOffset, vertOffset, iLineIndex, iColIndex,
									data.columnWidth, data.yHeightRow, data.yHeightRow_LegendBoxCheckBoxSize, data.bLayoutRectHasLimitedWidth, data.bVerticalColumnSpan,
									out int iTextLeft, out int iTextTop, out int iCheckBoxLeft, out int iCheckBoxTop, out int iIconLeft, out int iIconTop, out int iPaletteLeft, out int iPaletteTop, ref data.budgetAutoMarginRight);

								//Draw color for series.
								//Pseudo-color specific handling.
								if (bPseudoColored)
								{
									// The vertical pseudo-color drawer also takes
									// data.bConstrainColorRowsToAvailableWidth, so palette rows
									// can be limited to the width available.
									this.LegendBoxDrawPseudoColorItemVert(iPaletteLeft, iPaletteTop, activeSeries2, data.localFontCache, data.bConstrainColorRowsToAvailableWidth, false, iCheckBoxLeft,
										iCheckBoxTop, activeSeries2.m_bVisible, activeSeries2.m_bShowInLegendBox, 0.0,
										ColorRD.Transparent, SurfaceFillStyle.PalettedByValue, activeSeries2.m_title,
										activeSeries2.m_palette, activeSeries2.m_strUnitsText, 4, data.dFontScaleSeries, ref data.budgetAutoMarginRight, ref data.boundsCache,
										ref data.highestLine, itemList, titleBatchDrawItems, lbox);
								}
								else
								{
									//Non-pseudocolor handling.
									this.LegendBoxDrawSeriesTitle(m_viewPolar.m_legendBox, objectList[iIndex], itemList[iSelectedSeries].strTitle, titleColorOverride, data.localFontCache,
										iCheckBoxLeft, iCheckBoxTop, lbox.CheckBoxSize, iIconLeft, iIconTop, lbox.IconWidth, lbox.IconHeight,
										iTextLeft, iTextTop, lbox.m_bShowCheckboxes, ref titleBatchDrawItems);
								}
							}
							if (bItemDrawn)
							{
								iIndex++;
							}
							iSelectedSeries++;
						}
					}


					//Clipping rect for titles & pseudocolors.
					Arction.RenderingDefinitions.RectangleRD clipRect = this.LegendBoxGetClipRect(lbox, false);

					// When the clip rect has zero width or height, the queued titles are skipped
					// here as well.
					if (clipRect.Height > 0 && clipRect.Width > 0)
					{
						RectangleRD clipRectLast = m_rd.GetClipRect();
						m_rd.SetClipRect(clipRect);
						m_rd.DrawRotatedStringBatch(titleBatchDrawItems, false);
						m_rd.SetClipRect(clipRectLast);
					}


				}
			}
			// The clip rect is reset to Empty whenever the first guard passed, even when no rows
			// were drawn.
			m_rd.SetClipRect(Arction.RenderingDefinitions.RectangleRD.Empty);
		}

		/// <summary>
		/// Draws nothing unless the view's cached mouse action is ZoomingRound. An Empty rectangle
		/// means that rectangle is not being dragged.
		/// </summary>
		private void DrawZoomRectangle(ViewRoundBase viewRound)
		{
			if (viewRound.m_chartMouseActionsCache == ChartMouseActionsCache.ZoomingRound)
			{
				//'Round' view specific calculations.
				ZoomPanOptionsRound zoom = viewRound.GetZoomPanOptionsRound();

				//Zoom rectangle.
				if (viewRound.m_rectZoom != Arction.RenderingDefinitions.RectangleRD.Empty)
				{
					//Fill rect.
					if (zoom.m_zoomRectFill.m_enumStyle != RectFillStyle.None)
					{
						// The fill is drawn first, with an Empty clip, so the outline drawn next
						// stays on top of it.
						this.FillDrawRect(viewRound.m_rectZoom, zoom.m_zoomRectFill, false, Arction.RenderingDefinitions.RectangleRD.Empty);
					}
					//Outline rect.
					m_rd.DrawWithDrawData(viewRound.m_drawDataZoomRect);
				}
				//Zoom Out rectangle.
				if (zoom.m_rightToLeftZoomAction != RightToLeftZoomActions.None && viewRound.m_rectZoomOut != Arction.RenderingDefinitions.RectangleRD.Empty)
				{
					//Fill rect.
					if (zoom.m_zoomOutRectFill.m_enumStyle != RectFillStyle.None)
					{
						this.FillDrawRect(viewRound.m_rectZoomOut, zoom.m_zoomOutRectFill, false, Arction.RenderingDefinitions.RectangleRD.Empty);
					}
					//Outline rect.
					m_rd.DrawWithDrawData(viewRound.m_drawDataZoomRect);
					// The zoom-out outline is drawn only while a right-to-left zoom action is
					// configured and its rectangle is non-empty.
					m_rd.DrawWithDrawData(viewRound.m_drawDataZoomOutRect);
				}
			}
		}

		/// <summary>
		/// Fills the round diagram area with the view's fill. Nothing happens when there is no fill
		/// or its style is None.
		/// </summary>
		private void RenderDiagramFill(ViewRoundBase viewRound)
		{
			if (viewRound.m_fillGraph == null || viewRound.m_fillGraph.m_enumStyle == RectFillStyle.None)
				return;

			Arction.RenderingDefinitions.PointFloat center = viewRound.m_center;
			float diameter = viewRound.m_iDiameter;

			// Tests the circle of radius diameter / 2 around center against the rectangle with
			// corners (0,0) and (dsuza, dsuyz).
			bool bIsCircleCompletelyInside = !MathRoutines.PolygonHasPointsOutside(new Arction.RenderingDefinitions.PointFloat[] {
						new Arction.RenderingDefinitions.PointFloat(0f, 0f),
						new Arction.RenderingDefinitions.PointFloat(dsuza, 0f),
						new Arction.RenderingDefinitions.PointFloat(dsuza, dsuyz),
						new Arction.RenderingDefinitions.PointFloat(0f, dsuyz)
				},
				center,
				diameter / 2);

			// When the circle lies inside that rectangle, a stencil limits the square fill below
			// to the circle. Otherwise only m_rectFillClip clips it.
			if (bIsCircleCompletelyInside)
			{
				//Clip to circle.
				this.EnableStencilCircle(new Arction.RenderingDefinitions.PointFloat(center.X, center.Y), diameter / 2, 0, 2 * Math.PI);
			}

			// The square fill rect encloses the circle. For example, center (150,120) with
			// diameter 200 gives the rect (50, 20, 200, 200).
			Arction.RenderingDefinitions.RectangleRD fillRect = new Arction.RenderingDefinitions.RectangleRD(center.X - diameter / 2, center.Y - diameter / 2, diameter, diameter);
			FillDrawRect(fillRect, viewRound.m_fillGraph, false, viewRound.m_rectFillClip);

			if (bIsCircleCompletelyInside)
			{
				// The stencil is disabled only when it was enabled above, keeping the two calls
				// paired.
				m_rd.DisableStencil();
			}
		}

		/// <summary>
		/// Works out the position and rotation of a round-axis title. It appends any shadow items
		/// and then the title to batchDrawItems, and returns the title item; it does not draw
		/// anything itself.
		/// </summary>
		private BatchTextDrawItem CalcAndDrawTitle(ViewRoundBase viewRound, AxisRoundBase axisRound, RoundAxisTitle roundAxisTitle, Arction.RenderingDefinitions.PointFloat axisPoint,
			double minPixelDistanceToContent, double axisAngleRad, double axisShape, ref List<BatchTextDrawItem> batchDrawItems)
		{
			Alignment horzAlign = Alignment.Center;
			Alignment vertAlign = Alignment.Center;

			float x = axisPoint.X;
			float y = axisPoint.Y;

			int titleWidthPixels = 0;
			// Top or Bottom alignment moves the point up or down by m_iDistanceFromAxis before
			// rotation, since titleWidthPixels is zero here.
			switch (roundAxisTitle.m_enumVertAlign)
			{
				case AlignmentVertical.Top:
					y -= titleWidthPixels + roundAxisTitle.m_iDistanceFromAxis;
					break;
				case AlignmentVertical.Bottom:
					y += titleWidthPixels + roundAxisTitle.m_iDistanceFromAxis;
					break;
			}

			//Radial offset.
			int maxOffset = (int)(axisShape * minPixelDistanceToContent / 200);
			int offsetMaximum = (int)(minPixelDistanceToContent / 2 - maxOffset);
			int iRadialOffsetPixels = roundAxisTitle.m_iRadialOffsetPercentage * offsetMaximum / 100 + roundAxisTitle.m_iRadialOffsetPixels;

			x += iRadialOffsetPixels + maxOffset;

			double textDirection = axisAngleRad;
			Arction.RenderingDefinitions.PointFloat targetPoint = new Arction.RenderingDefinitions.PointFloat(x, y);
			// The point is rotated about axisPoint by the axis angle, so the offset added along x
			// follows the axis direction.
			AxisRoundBase.RotatePoint(axisPoint, ref targetPoint, textDirection);
			// The angle becomes degrees only after the rotation, because RotatePoint is given the
			// value in radians.
			textDirection = MathRoutines.RadiansAsDegrees(textDirection);

			//Apply title constant angle, include inversion.
			if (axisRound.m_bReversed)
			{
				// On a reversed axis the title's constant angle is subtracted instead of added, so
				// the title tilts the other way.
				textDirection -= roundAxisTitle.m_dAngle;
			}
			else
			{
				textDirection += roundAxisTitle.m_dAngle;
			}
			// Adding 1800, which is five full turns, keeps the result non-negative for angles down
			// to -1800, because C# % keeps the sign of the dividend. For example, -30 + 1800 =
			// 1770, and 1770 % 360 = 330.
			textDirection += 1800;
			textDirection %= 360;

			//Upside-down revert (keep text always readable by revert if needed)
			if (textDirection > 90 && textDirection < 270)
			{
				// Angles strictly between 90 and 270 are turned by 180 so the text never reads
				// upside down; for example, 120 becomes 300. Exactly 90 and 270 are left as they
				// are.
				textDirection += 180;
				textDirection %= 360;
			}

			// The rotated point is truncated to whole pixels before the text is placed.
			x = (int)targetPoint.X;
			y = (int)targetPoint.Y;

			//Fix bad centering in textTitles.
			Arction.RenderingDefinitions.PointFloat shiftedPoint = new Arction.RenderingDefinitions.PointFloat(x, y);
			// With m_bAlignTowardsAxis set, the point computed above is replaced by the one
			// FixRoundAxisTitleCentering returns.
			if (roundAxisTitle.m_bAlignTowardsAxis == true)
				shiftedPoint = axisRound.FixRoundAxisTitleCentering(roundAxisTitle);


			// m_rectTitleBounds is passed by ref together with the title item.
			BatchTextDrawItem title = new BatchTextDrawItem(roundAxisTitle, roundAxisTitle, roundAxisTitle.m_strTitleText, shiftedPoint, roundAxisTitle.m_fontTitleRound,
				roundAxisTitle.m_color, vertAlign, horzAlign, textDirection, ref roundAxisTitle.m_rectTitleBounds);


			// The highlight color applies only while this title is the view's current m_ist object
			// and mouse-over emphasis is enabled.
			if (viewRound.m_ist.m_object == roundAxisTitle && roundAxisTitle.m_mouseHighlight != MouseOverEmphasis.None)
			{
				title.m_color = this.GetTickColorOverride(roundAxisTitle);
			}
			// Shadow items come before the title in the batch list.
			batchDrawItems.AddRange(roundAxisTitle.m_shadow.GenerateAndAddDropShadowObjects(title));
			batchDrawItems.Add(title);
			return title;
		}

		/// <summary>
		/// Draws a legend entry's icons at once, queues its title text and draws its checkbox.
		/// cmarkCenterX and cmarkCenterY are used as the checkbox rect's top-left corner. recTop is
		/// the icon's vertical middle, because each icon rect starts at recTop - iRectHeight / 2.
		/// Title and checkbox rects are stored on the series or sector.
		/// </summary>
		private void LegendBoxDrawSeriesTitle(LegendBoxBase legend, object seriesOrSector, string itemLabel, ColorRD titleColor, SharedFont titleFont, int cmarkCenterX, int cmarkCenterY, int iCheckBoxSize, int recLeft,
			int recTop, int iSymbolSize, int iRectHeight, int iRectLeft, int iRectTop, bool bDrawCheckBox, ref List<BatchTextDrawItem> legendBoxBatchDrawItems)
		{
			// Nothing is drawn, title included, when dsuxw is not a ViewRoundBase.
			ViewBase viewTmp = dsuxw as ViewBase;
			ViewRoundBase viewRound = null;
			if (viewTmp is ViewRoundBase)
			{
				viewRound = viewTmp as ViewRoundBase;
			}
			else
				return;

			// Icons depend on m_bShowIcons, but the title and checkbox below are handled either
			// way.
			if (viewRound.m_legendBox.m_bShowIcons)
			{
				//Data structure holds bounds calculated "theoretically"
				//Actual styles include margins etc. so actual colors might be placed to wrong bounds
				//Fix here.
				bool bScrollBarsPresent = false;
				// A visible scroll bar forces the icon draw data to be rebuilt on every call,
				// because item positions move with scrolling.
				if (legend.m_horizontalScrollBar != null && legend.m_horizontalScrollBar.m_enumScrollBarState != ScrollBarView.ScrollBarState.Invisible)
				{
					bScrollBarsPresent = true;
				}
				if (legend.m_verticalScrollBar != null && legend.m_verticalScrollBar.m_enumScrollBarState != ScrollBarView.ScrollBarState.Invisible)
				{
					bScrollBarsPresent = true;
				}

				// A round series can stack an area, a line and a point icon in the same rect. The
				// area icon is drawn only for AreaSeriesPolar.
				if (seriesOrSector is SeriesBaseRound)
				{
					SeriesBaseRound seriesRound = seriesOrSector as SeriesBaseRound;

					//As area icon.
					if (seriesOrSector is AreaSeriesPolar)
					{
						//Regenerate drawdata if needed.
						if (seriesRound.m_drawDataLegendArea == null || viewRound.m_legendBox.m_bLayoutChanged || bScrollBarsPresent)
						{
							// The rectangle's reference point is the icon's horizontal middle. For
							// example, recLeft 100 and iSymbolSize 30 give x = 115.
							m_rd.MakeRectangle(
								new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f),
								new Arction.RenderingDefinitions.PointFloat(recLeft + iSymbolSize / 2, recTop),
								iSymbolSize, iRectHeight, 0,
								(seriesOrSector as AreaSeriesPolar).m_colorArea, (seriesOrSector as AreaSeriesPolar).m_colorArea,
								ref seriesRound.m_drawDataLegendArea);
						}

						//Clip rect.
						Arction.RenderingDefinitions.RectangleRD checkBounds = new Arction.RenderingDefinitions.RectangleRD(recLeft, recTop - iRectHeight / 2, iSymbolSize, iRectHeight);
						// checkBounds is passed by ref. Drawing happens only when the call returns
						// true, under a clip set to the returned bounds.
						if (this.IsWithinReasonableScreenBounds(legend, ref checkBounds, false))
						{
							//Draw.
							Arction.RenderingDefinitions.RectangleRD clipRect = m_rd.GetClipRect();
							m_rd.SetClipRect(checkBounds);
							m_rd.DrawWithDrawData(seriesRound.m_drawDataLegendArea);
							m_rd.SetClipRect(clipRect);
						}
					}
					//As line-icon.
					if (seriesRound.m_bLineVisible)
					{
						//Regenerate drawdata if needed.
						if (seriesRound.m_drawDataLegendLine == null || viewRound.m_legendBox.m_bLayoutChanged || bScrollBarsPresent)
						{
							//Dispose old and create new.
							Arction.RenderingEngine.DrawData.DisposeAndNull(ref seriesRound.m_drawDataLegendLine);
							// The legend line is a horizontal segment iSymbolSize wide at recTop.
							// It uses the series' line width, pattern, anti-aliasing and color.
							seriesRound.m_drawDataLegendLine = m_rd.MakeLineDrawData(new Arction.RenderingDefinitions.PointFloat[]
								{
									new Arction.RenderingDefinitions.PointFloat(recLeft, recTop),
									new Arction.RenderingDefinitions.PointFloat(recLeft + iSymbolSize, recTop)
								}, false,
							(float)seriesRound.m_lineStyle.m_dWidth, seriesRound.m_lineStyle.m_enumPattern, seriesRound.m_lineStyle.m_iPatternScale, seriesRound.m_lineStyle.m_enumAntiAliasing, seriesRound.m_lineStyle.m_color.ToArgb(), LineJointMitering.Round, true, false);
						}

						//Clip rect.
						Arction.RenderingDefinitions.RectangleRD checkBounds = new Arction.RenderingDefinitions.RectangleRD(recLeft, recTop - iRectHeight / 2, iSymbolSize, iRectHeight);
						if (this.IsWithinReasonableScreenBounds(legend, ref checkBounds, false))
						{
							//Draw.
							Arction.RenderingDefinitions.RectangleRD clipRect = m_rd.GetClipRect();
							m_rd.SetClipRect(checkBounds);
							m_rd.DrawWithDrawData(seriesRound.m_drawDataLegendLine);
							m_rd.SetClipRect(clipRect);
						}
					}
					//As point.
					if (seriesRound.m_bPointsVisible)
					{
						if (seriesRound.m_pointStyle.m_enumShape == Shape.Bitmap)
						{
							// The bitmap texture is created on demand when it has no index yet or
							// its texture was disposed.
							if (seriesRound.m_pointStyle.m_iTextureIndex < 0 || m_rd.IsTextureDisposed(seriesRound.m_pointStyle.m_iTextureIndex))
							{
								seriesRound.m_pointStyle.m_iTextureIndex = m_rd.CreateTexture(seriesRound.m_pointStyle.m_bitmap, seriesRound.m_pointStyle.m_iBitmapAlphaLevel);
							}
						}

						//Regenerate drawdata if needed.
						if (seriesRound.m_drawDataLegendPoint == null || viewRound.m_legendBox.m_bLayoutChanged || bScrollBarsPresent)
						{
							// The marker size is set to two thirds of the icon rect only while the
							// draw data is built, then restored. For example, a 30 x 18 icon gives
							// a 20 x 12 marker. ToPointMarkerParameters must run between the set
							// and the restore.
							float dWidthTmp = (float)seriesRound.m_pointStyle.m_dWidth;
							float dHeightTmp = (float)seriesRound.m_pointStyle.m_dHeight;
							seriesRound.m_pointStyle.m_dWidth = 2.0 * iSymbolSize / 3.0;
							seriesRound.m_pointStyle.m_dHeight = 2.0 * iRectHeight / 3.0;

							//Generate drawdata.
							m_rd.MakeShapeListDrawData(ref seriesRound.m_drawDataLegendPoint,
									new Arction.RenderingDefinitions.PointFloat[]
									{
										new Arction.RenderingDefinitions.PointFloat(recLeft + iSymbolSize / 2, recTop)
									},
									seriesRound.m_pointStyle.ToPointMarkerParameters(),
									!seriesRound.m_bUserInteraction, false, null, PointColoringTarget.Fill);

							seriesRound.m_pointStyle.m_dWidth = dWidthTmp;
							seriesRound.m_pointStyle.m_dHeight = dHeightTmp;
						}

						//Clip rect.
						Arction.RenderingDefinitions.RectangleRD checkBounds = new Arction.RenderingDefinitions.RectangleRD(recLeft, recTop - iRectHeight / 2, iSymbolSize, iRectHeight);
						if (this.IsWithinReasonableScreenBounds(legend, ref checkBounds, false))
						{
							//Draw.
							Arction.RenderingDefinitions.RectangleRD clipRect = m_rd.GetClipRect();
							m_rd.SetClipRect(checkBounds);
							// Anti-aliasing is on only for the point draw and then returned to the
							// legend's off state.
							m_rd.EnableAntiAlias(true);
							m_rd.DrawWithDrawData(seriesRound.m_drawDataLegendPoint);
							m_rd.EnableAntiAlias(false);
							m_rd.SetClipRect(clipRect);
						}
					}
				}
				else if (seriesOrSector is Sector)
				{
					// A sector's icon uses its own copy of the sector fill. The previous copy is
					// disposed before it is replaced.
					Sector sectorRound = seriesOrSector as Sector;

					//As area icon.
					//Regenerate drawdata if needed.
					if (sectorRound.m_fillLegendIcon == null || viewRound.m_legendBox.m_bLayoutChanged || bScrollBarsPresent)
					{
						if (sectorRound.m_fillLegendIcon != null)
							sectorRound.m_fillLegendIcon.Dispose();

						sectorRound.m_fillLegendIcon = Fill.CreateCopy(sectorRound.m_fill, true);
						if (sectorRound.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
						{
							// Bitmap fills are stretched so the whole image fits into the small
							// icon.
							sectorRound.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
						}
					}

					//Clip rect.
					Arction.RenderingDefinitions.RectangleRD checkBounds = new Arction.RenderingDefinitions.RectangleRD(recLeft, recTop - iRectHeight / 2, iSymbolSize, iRectHeight);
					if (this.IsWithinReasonableScreenBounds(legend, ref checkBounds, false))
					{
						//Draw.
						this.FillDrawRect(new Arction.RenderingDefinitions.RectangleRD(recLeft + 3, (int)checkBounds.Y, iSymbolSize - 6, iRectHeight),
							sectorRound.m_fillLegendIcon, true, checkBounds);
					}
				}
			}

			//Override title color.
			if (seriesOrSector is SeriesBaseRound)
			{
				SeriesBaseRound series = seriesOrSector as SeriesBaseRound;
				// The title gets the emphasis color while the mouse is over the entry and
				// m_bHighlightSeriesWhenMouseOverTitle is set, or whenever the series reports
				// itself highlighted.
				if ((series.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle) || series.IsHighlighted() == true)
				{
					titleColor = legend.m_colorMouseOverEmphasis;
				}
			}
			else if (seriesOrSector is Sector)
			{
				Sector sectorRound = seriesOrSector as Sector;
				if ((sectorRound.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle) || sectorRound.IsHighlighted() == true)
				{
					titleColor = legend.m_colorMouseOverEmphasis;
				}
			}

			//Check title size.
			Arction.RenderingDefinitions.RectangleRD tmpMeasureBounds = this.dsvcm(itemLabel, titleFont);
			// The text rect starts at the text position and takes the measured width and height.
			Arction.RenderingDefinitions.RectangleRD txtBounds = new Arction.RenderingDefinitions.RectangleRD(iRectLeft, iRectTop, tmpMeasureBounds.Width, tmpMeasureBounds.Height);

			if (this.IsWithinReasonableScreenBounds(legend, ref txtBounds, false))
			{
				//Shrink title if needed.
				if (txtBounds.Width < tmpMeasureBounds.Width)
				{
					this.ellipseTextsAsRequired(ref itemLabel, titleFont, dsvcm, ref txtBounds, iRectLeft);
				}

				//Bounds for interactivity.
				if (seriesOrSector is SeriesBaseRound)
				{
					(seriesOrSector as SeriesBaseRound).m_legendBoxBounds.TitleRect = new Arction.RenderingDefinitions.RectangleRD((int)txtBounds.X, (int)txtBounds.Y, (int)txtBounds.Width, (int)txtBounds.Height);
				}
				else if (seriesOrSector is Sector)
				{
					(seriesOrSector as Sector).m_legendBoxBounds.TitleRect = new Arction.RenderingDefinitions.RectangleRD((int)txtBounds.X, (int)txtBounds.Y, (int)txtBounds.Width, (int)txtBounds.Height);
				}

				// The title is only queued with Near alignment and zero rotation. The caller draws
				// the batch later under the legend clip.
				legendBoxBatchDrawItems.Add(new BatchTextDrawItem(legend, null, itemLabel, new Arction.RenderingDefinitions.PointFloat(iRectLeft, iRectTop),
					titleFont, titleColor, Alignment.Near, Alignment.Near, 0.0, ref txtBounds));
			}
			else
			{

				// A title outside the accepted bounds gets an Empty rect, so it cannot be hit
				// through a stale rect.
				if (seriesOrSector is SeriesBaseRound)
				{
					(seriesOrSector as SeriesBaseRound).m_legendBoxBounds.TitleRect = Arction.RenderingDefinitions.RectangleRD.Empty;
				}
				else if (seriesOrSector is Sector)
				{
					(seriesOrSector as Sector).m_legendBoxBounds.TitleRect = Arction.RenderingDefinitions.RectangleRD.Empty;
				}
			}

			//Draw checkbox too.
			if (bDrawCheckBox)
			{
				// The checkbox shows the object's m_bVisible. Its rect is stored even when the box
				// ends up not drawn.
				bool bIsVisible = false;
				if (seriesOrSector is SeriesBaseRound)
				{
					bIsVisible = (seriesOrSector as SeriesBaseRound).m_bVisible;
					//Store bounds.
					(seriesOrSector as SeriesBaseRound).m_legendBoxBounds.CheckBoxRect = new Arction.RenderingDefinitions.RectangleRD(cmarkCenterX, cmarkCenterY, iCheckBoxSize, iCheckBoxSize);
				}
				else if (seriesOrSector is Sector)
				{
					bIsVisible = (seriesOrSector as Sector).m_bVisible;
					//Store bounds.
					(seriesOrSector as Sector).m_legendBoxBounds.CheckBoxRect = new Arction.RenderingDefinitions.RectangleRD(cmarkCenterX, cmarkCenterY, iCheckBoxSize, iCheckBoxSize);
				}

				//Clip rect.
				Arction.RenderingDefinitions.RectangleRD checkBounds = new Arction.RenderingDefinitions.RectangleRD(cmarkCenterX, cmarkCenterY, iCheckBoxSize, iCheckBoxSize);
				if (this.IsWithinReasonableScreenBounds(legend, ref checkBounds, false))
				{
					//Draw.
					Arction.RenderingDefinitions.RectangleRD clipRect = m_rd.GetClipRect();
					m_rd.SetClipRect(checkBounds);
					m_rd.DrawCheckBox(cmarkCenterX, cmarkCenterY, iCheckBoxSize, legend.CheckBoxBorderColor, bIsVisible, viewRound.m_legendBox.ControlCheckMarkThickness, viewRound.m_legendBox.ControlCheckMarkLength);
					m_rd.SetClipRect(clipRect);
				}
			}
		}

		#endregion
	}
}
