/*
 * Draws the contents of one XY legend box and provides the geometry helpers that layout and
 * drawing share. _RenderLegendBoxContents positions the box and draws its background. It then
 * builds two parallel lists: display items, which may include category headers, and the series or
 * layers behind the non-header items. It walks the layout grid to draw each item's marker or
 * intensity strip and queues every text label into one batch. The batch is drawn once, clipped to
 * the cell area that _GetCellsRenderingRectangle computes, and _CalculateLegendBoxRow clips a
 * single cell rectangle against that same area.
 */
using System;
using System.Collections.Generic;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
	{

		#region Private Methods

		/// <summary>
		/// Renders one legend box, picked by its index in the view's legend box list. An invisible
		/// box draws nothing, not even its background. Item text, markers and strips are drawn only
		/// when the layout results hold at least one series or intensity series.
		/// </summary>
		private void _RenderLegendBoxContents(int iLegendBoxIndex)
		{
			LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[iLegendBoxIndex];

			if (!legendBox.m_bVisible)
				return;

			// This must run first, because it fills m_layoutResults, and every position, size,
			// count and list read below comes from those results.
			_CalculateLegendBoxRectangle(legendBox);
			int iPosX = legendBox.m_layoutResults.m_iPosX;
			int iPosY = legendBox.m_layoutResults.m_iPosY;

			// Add manual offset.
			if (!legendBox.m_bAutoPosition && legendBox.m_offset != null)
			{
				// The manual offset is added only when auto-positioning is off, so an
				// auto-positioned box ignores any offset that is set.
				iPosX += legendBox.m_offset.X;
				iPosY += legendBox.m_offset.Y;
			}

			// Calculate border thickness.
			int iBorderThickness = legendBox.m_iBorderWidth + legendBox.m_layoutResults.m_iPadding;

			// Draw background.
			_Draw_LegendBox_Background(legendBox, iPosX, iPosY, legendBox.m_layoutResults.m_iWidth, legendBox.m_layoutResults.m_iHeight, iBorderThickness, false);

			// Draw items.
			if ((legendBox.m_layoutResults.m_listSeries != null && legendBox.m_layoutResults.m_listSeries.Count > 0) || (legendBox.m_layoutResults.m_listIntensitySeries != null && legendBox.m_layoutResults.m_listIntensitySeries.Count > 0))
			{
				// Calculate whether to show text or not.
				bool bShowText = true;
				// bShowText stays true only when no non-intensity series in the layout list is
				// marked for this box. It is passed on only in the horizontal branch.
				if (legendBox.m_layoutResults.m_listSeries != null)
				{
					foreach (var s in legendBox.m_layoutResults.m_listSeries)
					{
						if (s is IntensitySeriesBase)
							continue;

						if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
						{
							bShowText = false;
							break;
						}
					}
				}

				// Items to draw.
				var listLegendBoxItems = new List<LegendBoxItem>();
				// This list holds only the series or layers behind non-category items, so it can
				// be shorter than listLegendBoxItems. Category headers have no entry here.
				var listLegendBoxSeriesReferences = new List<object>();

				string sText = "";
				if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
				{
					// Series-type grouping delegates to _CalculateLegendBoxItems, which fills both
					// lists in a fixed series-type order.
					_CalculateLegendBoxItems(ref legendBox.m_layoutResults, listLegendBoxItems, listLegendBoxSeriesReferences, iLegendBoxIndex);
				}
				else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
				{
					// Iterate through each Y axis.
					int iSeriesCounter = 0;

					if (m_viewXY.m_listYAxes != null)
					{
						foreach (var a in m_viewXY.m_listYAxes)
						{
							// Check if there are any series on the Y axis to be shown in legend box.
							// If so, also add category title.
							if (legendBox.m_layoutResults.m_listSeries != null)
							foreach (var s in legendBox.m_layoutResults.m_listSeries)
							{
								// A Y axis gets a header only if some layout series is assigned to
								// that axis index and is shown in this box. iSeriesCounter tracks
								// the axis index because the foreach has no index of its own.
								if (iSeriesCounter == s.m_iAssignYAxisIndex && s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
								{
									listLegendBoxItems.Add(new LegendBoxItem(a.m_title.m_strTitleText, RectangleRD.Empty, true));
									break;
								}
							}

							// Series of this category.
							foreach (var s in m_viewXY.GetSeriesOfAxisY(a))
							{
								// A series is listed under the current axis only if it yields
								// legend text, belongs to this box and is assigned to this axis
								// index.
								if (s.TryCreateLegendBoxText(out sText) && s.m_iLegendBoxIndex == iLegendBoxIndex && s.m_iAssignYAxisIndex == iSeriesCounter)
								{
									listLegendBoxItems.Add(new LegendBoxItem(sText, RectangleRD.Empty, false));
									listLegendBoxSeriesReferences.Add(s);
								}
							}

							// The counter advances once per axis whether or not the axis produced
							// items, so it stays equal to the axis's position in m_listYAxes.
							iSeriesCounter++;
						}
					}

                    // Persistent2DEngineLayers.
                    foreach (var l in m_viewXY.PersistentLayers)
					{
						// Persistent intensity layers are added after all axes, with no category
						// header. They are filtered only by their own legend text flag.
						if (l is PersistentSeriesRenderingIntensityLayer)
						{
							var layer = l as PersistentSeriesRenderingIntensityLayer;
							if (layer.m_bShowTextInLegendBox)
							{
								listLegendBoxItems.Add(new LegendBoxItem(layer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
								listLegendBoxSeriesReferences.Add(l);
							}
						}
					}
				}
				else
				{
					// Without categorization, every layout series that yields legend text is
					// listed in layout order, and no headers are added.
					if (legendBox.m_layoutResults.m_listSeries != null)
					foreach (var s in legendBox.m_layoutResults.m_listSeries)
					{
						if (s.TryCreateLegendBoxText(out sText))
						{
							listLegendBoxItems.Add(new LegendBoxItem(sText, RectangleRD.Empty, false));
							listLegendBoxSeriesReferences.Add(s);
						}
					}

					// Persistent2DEngineLayers.
					foreach (var l in m_viewXY.PersistentLayers)
					{
						if (l is PersistentSeriesRenderingIntensityLayer)
						{
							var layer = l as PersistentSeriesRenderingIntensityLayer;
							if (layer.m_bShowTextInLegendBox)
							{
								listLegendBoxItems.Add(new LegendBoxItem(layer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
								listLegendBoxSeriesReferences.Add(l);
							}
						}
					}
				}

				// Draw items.
				{
					// colItem indexes listLegendBoxItems and rowItem indexes
					// listLegendBoxSeriesReferences. rowItem skips category headers, which keeps
					// the two lists aligned. Example: items [header, "A", "B"] with references [A,
					// B]. At the header, colItem is 0 and rowItem stays 0. At "A", colItem is 1
					// and rowItem is 0, so it maps to series A.
					int colItem = 0;
					int rowItem = 0;

					bool bHasIntensitySeries = (legendBox.m_layoutResults.m_listIntensitySeries != null && legendBox.m_layoutResults.m_listIntensitySeries.Count > 0);
					// The intensity strip mode applies only when intensity series exist and the
					// box's intensity scale is visible.
					bool bIsIntensitySeriesStrip = (bHasIntensitySeries && legendBox.m_legendBoxIntensityScale.m_bVisible);

					if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
					{
						// Scroll positions are truncated to int and fall back to 0 when the scroll
						// bar object is absent.
						int iScrollBarValueX = (legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0);
						int iScrollBarValueY = (legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0);

						// Text labels are not drawn one by one. Each drawing call appends to this
						// list, and the whole batch is drawn after the loops.
						var listTextItems = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();

						// The vertical layouts fill column by column, with the outer loop over
						// columns and the inner loop over rows.
						for (int i = 0; i < legendBox.m_layoutResults.m_iColumnCount; i++)
						{
							for (int j = 0; j < legendBox.m_layoutResults.m_iRowCount; j++)
							{
								// Check if there is more items to show.
								if (colItem >= listLegendBoxItems.Count || rowItem >= listLegendBoxSeriesReferences.Count)
									break;

								bool bIncIndex;

								if (listLegendBoxItems[colItem].m_bIsCategory)
								{
									// The category drawer gets the row (j) and then the column
									// (i). It decides through bIncIndex whether rowItem advances.
									_DrawText_LegendBox_Category(legendBox, iPosX, iPosY, j, i, legendBox.m_layoutResults.m_iCellSizeX, legendBox.m_layoutResults.m_iCellSizeY, iScrollBarValueX, iScrollBarValueY, iBorderThickness, legendBox.m_layoutResults.m_CalculatedColumnWidths, legendBox.m_colorCategoryText, listLegendBoxItems, colItem, out bIncIndex, listTextItems);
								}
								else
								{
									bIncIndex = true;

									// For a non-category item, colItem and rowItem point at the
									// same logical entry, thanks to the header skipping described
									// above.
									object seriesItem = listLegendBoxSeriesReferences[rowItem];

									// Get color of current item.
									ColorRD colTextWithPossibleSeriesColors = legendBox.m_colorText;

									// Check whether to color text to legend box item color instead of legend box default color.
									if (legendBox.m_bUseSeriesTitlesColors)
									{
										if (seriesItem is SeriesBaseXY)
										{
											// With series title colors on, a series uses its title
											// text color and a persistent layer uses its title
											// item's color. Any other object keeps the box text
											// color.
											colTextWithPossibleSeriesColors = (seriesItem as SeriesBaseXY).GetUITitleTextColor();
										}
										else if (seriesItem is PersistentSeriesRenderingIntensityLayer)
										{
											colTextWithPossibleSeriesColors = (seriesItem as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_colorTitle;
										}
									}

									int iTextWidth, iTextHeight, iMarkerOffsetX, iMarkerOffsetY, iTextOffsetX, iTextOffsetY, iMarkerFinalCellWidth, iMarkerFinalCellHeight;
									// The vertical cell parameters take bHasIntensitySeries, and
									// the cell heights in the layout results are updated by
									// reference.
									_GetLegendBoxCellParameters(legendBox, iPosX, iPosY, iBorderThickness, iScrollBarValueX, iScrollBarValueY, i, j, legendBox.m_layoutResults.m_iCellSizeY, legendBox.m_layoutResults.m_iCellSizeX, legendBox.m_layoutResults.m_iColumnSpan, bIsIntensitySeriesStrip, bHasIntensitySeries, out iTextWidth, out iTextHeight, out iMarkerOffsetX, out iMarkerOffsetY, out iTextOffsetX, out iTextOffsetY, out iMarkerFinalCellWidth, out iMarkerFinalCellHeight, ref legendBox.m_layoutResults.m_cellHeights);

									// Draw.
									// If intensity series.
									if (seriesItem is IntensityGridSeries || seriesItem is IntensityMeshSeries)
									{
										var series = seriesItem as IntensitySeriesBase;
										// Grid and mesh series are both drawn as an intensity
										// strip from their own visibility, contour style, palette
										// and units. The strip index and count in the layout
										// results are shared by reference across every strip drawn
										// in this pass.
										_Draw_LegendBox_PointGrid(iMarkerFinalCellWidth, iMarkerFinalCellHeight, iMarkerOffsetX, iMarkerOffsetY, series, legendBox.m_layoutResults.m_iMarkerSize, series.m_bVisible, series.m_bShowInLegendBox, series.m_contourLineStyle.m_dWidth, series.ContourLineColor, IntensityMeshSeries.GetFillStyle(series), series.m_title, series.m_palette, series.m_strUnitsText, 4, legendBox.m_layoutResults.DisabledIntensitySeriesColor, ref legendBox.m_layoutResults.m_cellHeights, ref legendBox.m_layoutResults.m_iStripIndex, ref legendBox.m_layoutResults.m_iStripCount, listLegendBoxItems, listTextItems, legendBox);
									}
									// Persistent intensity layer.
									else if (seriesItem is PersistentSeriesRenderingIntensityLayer)
									{
										var personalSeriesLayer = seriesItem as PersistentSeriesRenderingIntensityLayer;
										// A persistent layer is drawn as an intensity strip with
										// fixed arguments: always visible, zero contour width,
										// white contour color and PalettedByY fill.
										_Draw_LegendBox_PointGrid(iMarkerFinalCellWidth, iMarkerFinalCellHeight, iMarkerOffsetX, iMarkerOffsetY, personalSeriesLayer, legendBox.m_layoutResults.m_iMarkerSize, true, personalSeriesLayer.m_bShowTextInLegendBox, 0.0, ColorRD.White, SurfaceFillStyle.PalettedByY, personalSeriesLayer.m_titleItem.SeriesTitle, personalSeriesLayer.m_palette, personalSeriesLayer.m_strUnitsText, 4, legendBox.m_layoutResults.DisabledIntensitySeriesColor, ref legendBox.m_layoutResults.m_cellHeights, ref legendBox.m_layoutResults.m_iStripIndex, ref legendBox.m_layoutResults.m_iStripCount, listLegendBoxItems, listTextItems, legendBox);
									}
									else
									{
										// Every other item is drawn as a marker plus text. The
										// text goes into listTextItems rather than straight to the
										// renderer.
										_Draw_LegendBox_Marker_And_Text(legendBox, seriesItem as SeriesBaseXY, listLegendBoxItems[colItem].m_text, colTextWithPossibleSeriesColors, legendBox.m_layoutResults.m_iMarkerSize, iMarkerOffsetX, iMarkerOffsetY, legendBox.m_fontTitle, iTextOffsetX, iTextOffsetY, legendBox.m_iHorizontalSpacing, legendBox.m_iVerticalSpacing, iTextWidth, iTextHeight, legendBox.m_bShowCheckboxes, ref listTextItems);
									}
								}

								// A normal item always consumes a series reference. A category
								// consumes one only if the category drawer set bIncIndex.
								if (bIncIndex)
									rowItem++;

								colItem++;
							}
						}

						// Draw titles.
						var textRectangle = _GetCellsRenderingRectangle(legendBox);
						// The batch is clipped to the cell area so labels cannot spill over the
						// border or scroll bars. The caller's clip rectangle is restored
						// afterwards.
						if (textRectangle.Height > 0 && textRectangle.Width > 0)
						{
							var clipRectBefore = m_rd.GetClipRect();
							m_rd.SetClipRect(textRectangle);
							m_rd.DrawRotatedStringBatch(listTextItems, false);
							m_rd.SetClipRect(clipRectBefore);
						}
						// The queued text items are disposed even when the cell area is empty and
						// nothing was drawn.
						foreach (var textRenderItem in listTextItems) textRenderItem.Dispose();
					}
					else
					{
						int iScrollBarValueX = (legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0);
						int iScrollBarValueY = (legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0);

						var listTextItems = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();

						// The horizontal layout fills row by row, with the outer loop over rows
						// and the inner loop over columns.
						for (int i = 0; i < legendBox.m_layoutResults.m_iRowCount; i++)
						{
							for (int j = 0; j < legendBox.m_layoutResults.m_iColumnCount; j++)
							{
								// Check if there is more to show.
								if (colItem >= listLegendBoxItems.Count || rowItem >= listLegendBoxSeriesReferences.Count)
									break;

								bool bIncIndex;

								if (listLegendBoxItems[colItem].m_bIsCategory)
								{
									// Here i is the row and j the column, so the call passes (row,
									// column) in the same order as the vertical branch.
									_DrawText_LegendBox_Category(legendBox, iPosX, iPosY, i, j, legendBox.m_layoutResults.m_iCellSizeX, legendBox.m_layoutResults.m_iCellSizeY, iScrollBarValueX, iScrollBarValueY, iBorderThickness, legendBox.m_layoutResults.m_CalculatedColumnWidths, legendBox.m_colorCategoryText, listLegendBoxItems, colItem, out bIncIndex, listTextItems);
								}
								else
								{
									object seriesItem = listLegendBoxSeriesReferences[rowItem];
									bIncIndex = true;

									// Get color of current item.
									ColorRD colTextWithPossibleSeriesColors = legendBox.m_colorText;

									// Check whether to color text to legend box item color instead of legend box default color.
									if (legendBox.m_bUseSeriesTitlesColors)
									{
										// Unlike the vertical branch, only SeriesBaseXY items take
										// their title color here, and persistent layers keep the
										// box text color.
										if (seriesItem is SeriesBaseXY)
										{
											colTextWithPossibleSeriesColors = (seriesItem as SeriesBaseXY).GetUITitleTextColor();
										}
									}

									int iTextWidth, iTextHeight, iMarkerOffsetX, iMarkerOffsetY, iTextOffsetX, iTextOffsetY, iMarkerFinalCellWidth, iMarkerFinalCellHeight;
									// The horizontal cell parameters take bShowText where the
									// vertical variant takes bHasIntensitySeries. The arguments
									// are passed as (column, row).
									_GetLegendBoxCellParametersHorizontal(legendBox, iPosX, iPosY, iBorderThickness, iScrollBarValueX, iScrollBarValueY, j, i, legendBox.m_layoutResults.m_iCellSizeY, legendBox.m_layoutResults.m_iCellSizeX, legendBox.m_layoutResults.m_iColumnSpan, bIsIntensitySeriesStrip, bShowText, out iTextWidth, out iTextHeight, out iMarkerOffsetX, out iMarkerOffsetY, out iTextOffsetX, out iTextOffsetY, out iMarkerFinalCellWidth, out iMarkerFinalCellHeight, ref legendBox.m_layoutResults.m_cellHeights);

									// Draw.
									// If intensity series.
									if (seriesItem is IntensityGridSeries || seriesItem is IntensityMeshSeries)
									{
										var series = seriesItem as IntensitySeriesBase;
										// The horizontal strip drawer also takes the layout's
										// strip size and a fixed false flag. Otherwise it gets the
										// same per-series arguments as the vertical variant.
										_Draw_LegendBox_PointGrid_Horizontal(iMarkerFinalCellWidth, iMarkerFinalCellHeight, series, legendBox.m_layoutResults.m_iMarkerSize, legendBox.m_layoutResults.m_iStripSize, false, iMarkerOffsetX, iMarkerOffsetY, series.m_bVisible, series.m_bShowInLegendBox, series.m_contourLineStyle.m_dWidth, series.ContourLineColor, IntensityMeshSeries.GetFillStyle(series), series.m_title, series.m_palette, series.m_strUnitsText, 4, legendBox.m_layoutResults.DisabledIntensitySeriesColor, ref legendBox.m_layoutResults.m_cellHeights, ref legendBox.m_layoutResults.m_iStripIndex, ref legendBox.m_layoutResults.m_iStripCount, listLegendBoxItems, listTextItems, legendBox);
									}
									// Persistent intensity layer.
									else if (seriesItem is PersistentSeriesRenderingIntensityLayer)
									{
										var personalSeriesLayer = seriesItem as PersistentSeriesRenderingIntensityLayer;
										_Draw_LegendBox_PointGrid_Horizontal(iMarkerFinalCellWidth, iMarkerFinalCellHeight, personalSeriesLayer, legendBox.m_layoutResults.m_iMarkerSize, legendBox.m_layoutResults.m_iStripSize, false, iMarkerOffsetX, iMarkerOffsetY, true, personalSeriesLayer.m_bShowTextInLegendBox, 0.0, ColorRD.White, SurfaceFillStyle.PalettedByY, personalSeriesLayer.m_titleItem.SeriesTitle, personalSeriesLayer.m_palette, personalSeriesLayer.m_strUnitsText, 4, legendBox.m_layoutResults.DisabledIntensitySeriesColor, ref legendBox.m_layoutResults.m_cellHeights, ref legendBox.m_layoutResults.m_iStripIndex, ref legendBox.m_layoutResults.m_iStripCount, listLegendBoxItems, listTextItems, legendBox);
									}
									else
									{
										_Draw_LegendBox_Marker_And_Text(legendBox, seriesItem as SeriesBaseXY, listLegendBoxItems[colItem].m_text, colTextWithPossibleSeriesColors, legendBox.m_layoutResults.m_iMarkerSize, iMarkerOffsetX, iMarkerOffsetY, legendBox.m_fontTitle, iTextOffsetX, iTextOffsetY, legendBox.m_iHorizontalSpacing, legendBox.m_iVerticalSpacing, iTextWidth, iTextHeight, legendBox.m_bShowCheckboxes, ref listTextItems);
									}
								}

								// This applies the same alignment rule as the vertical branch, so
								// category headers do not consume a series reference.
								if (bIncIndex)
									rowItem++;

								colItem++;
							}
						}

						// Draw titles.
						var textRectangle = _GetCellsRenderingRectangle(legendBox);
						if (textRectangle.Height > 0 && textRectangle.Width > 0)
						{
							var clipRectBefore = m_rd.GetClipRect();
							m_rd.SetClipRect(textRectangle);
							m_rd.DrawRotatedStringBatch(listTextItems, false);
							m_rd.SetClipRect(clipRectBefore);
						}
						foreach (var textRenderItem in listTextItems) textRenderItem.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Detect RectangleRD need zoom to fit LegendBox cell
		/// </summary>
		/// <param name="szText">Text to zoom out</param>
		/// <param name="fontTitle">Title font used</param>
		/// <param name="fpntTextMeasure">Measure text function</param>
		/// <param name="rectCell">Title cell to fit</param>
		private void _ZoomOutTextSize(ref string szText, SharedFont fontTitle, MeasureTitleText fpntTextMeasure, ref RectangleRD rectCell, int iOffset)
		{
			// A null text is left as is, with no measuring.
			if (szText == null)
				return;

			int length = szText.Length - 1;

			// A text of zero or one character becomes ".." at once, without being measured.
			if (0 >= length)
			{
				szText = "..";
				return;
			}
			string strMeasureText = szText;
			RectangleRD rectTextSize = fpntTextMeasure(strMeasureText, fontTitle);
			// The available width is the cell's right edge minus iOffset. Shortening stops as soon
			// as the measured text fits, so text that fits at first is returned unchanged.
			while ((rectCell.Width + rectCell.X - iOffset) < rectTextSize.Width && 0 < length)
			{
				length--;
				if (0 < length)
				{
					// The first candidate already drops two characters. Example: "Voltage" starts
					// at length 6, so if it is too wide it tries "Volta..", then "Volt..", and on
					// down to "V..".
					strMeasureText = szText.Substring(0, length) + "..";
					rectTextSize = fpntTextMeasure(strMeasureText, fontTitle);
				}
				else
				{
					// Once no characters are left, ".." is used without being measured again, so
					// it is returned even if it is still too wide.
					strMeasureText = "..";
					break;
				}
			}
			szText = strMeasureText;
		}

		/// <summary>
		/// Fills both lists in a fixed series-type order. For each type, a header is added when the
		/// matching results flag is set, followed by every series of that type that is shown in the
		/// box with this index. Headers go only into listLegendBoxItems, and series go into both
		/// lists. This order sets the order in which the items are drawn.
		/// </summary>
		private void _CalculateLegendBoxItems(ref LegendBoxLayoutResults results, List<LegendBoxItem> listLegendBoxItems, List<object> listLegendBoxSeriesReferences, int iLegendBoxIndex)
		{
			// Free-form point-line series.
			if (results.m_bShowTitle_FreeFormPointLineSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Free-form point-line", RectangleRD.Empty, true));
			// Null lists are skipped. A header may still be added for a type whose list is null,
			// because the header depends only on the results flag.
			if (m_viewXY.m_listFreeformPointLineSeries != null)
			{
				foreach (var s in m_viewXY.m_listFreeformPointLineSeries)
				{
					if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
						listLegendBoxSeriesReferences.Add(s);
					}
				}
			}

			// Point-line series.
			if (results.m_bShowTitle_PointLineSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Point-line", RectangleRD.Empty, true));
			foreach (var s in m_viewXY.m_listPointLineSeries)
			{
				if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
					listLegendBoxSeriesReferences.Add(s);
				}
			}

			// YT series.
			if (results.m_bShowTitle_SampleDataSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Y(t) series", RectangleRD.Empty, true));
			if (m_viewXY.m_listSampleDataSeries != null)
			{
				foreach (var s in m_viewXY.m_listSampleDataSeries)
				{
					if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
						listLegendBoxSeriesReferences.Add(s);
					}
				}
			}

			// YT Fifo series.
			if (results.m_bShowTitle_SampleDataBlockSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Y(t) Block series", RectangleRD.Empty, true));
			if (m_viewXY.m_listSampleDataBlockSeries != null)
			{
				foreach (var s in m_viewXY.m_listSampleDataBlockSeries)
				{
					if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
						listLegendBoxSeriesReferences.Add(s);
					}
				}
			}

			// Constants series.
			if (results.m_bShowTitle_ConstantLineSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Constant lines", RectangleRD.Empty, true));
			foreach (var s in m_viewXY.m_listConstantLineSeries)
			{
				if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
					listLegendBoxSeriesReferences.Add(s);
				}
			}

			// Bar series.
			if (results.m_bShowTitle_BarSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Bar series", RectangleRD.Empty, true));
			if (m_viewXY.m_listBarSeries != null)
			{
				foreach (var s in m_viewXY.m_listBarSeries)
				{
					if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
						listLegendBoxSeriesReferences.Add(s);
					}
				}
			}

			// Bands.
			if (results.m_bShowTitle_Bands)
				listLegendBoxItems.Add(new LegendBoxItem("Bands", RectangleRD.Empty, true));
			if (m_viewXY.m_listBands != null)
			{
				foreach (var s in m_viewXY.m_listBands)
				{
					if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
						listLegendBoxSeriesReferences.Add(s);
					}
				}
			}

			// Area series.
			if (results.m_bShowTitle_AreaSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Area", RectangleRD.Empty, true));
			foreach (var s in m_viewXY.m_listAreaSeries)
			{
				if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
					listLegendBoxSeriesReferences.Add(s);
				}
			}

			// High-low series
			if (results.m_bShowTitle_HighLowSeries)
				listLegendBoxItems.Add(new LegendBoxItem("High-Low", RectangleRD.Empty, true));
			foreach (var s in m_viewXY.m_listHighLowSeries)
			{
				if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
					listLegendBoxSeriesReferences.Add(s);
				}
			}

			// Intensity Grid series.
			if (results.m_bShowTitle_IntensityGridSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Intensity Grid", RectangleRD.Empty, true));
			if (m_viewXY.m_listIntensityGridSeries != null)
			{
				foreach (var s in m_viewXY.m_listIntensityGridSeries)
				{
					if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
						listLegendBoxSeriesReferences.Add(s);
					}
				}
			}

			// Intensity Mesh series.
			if (results.m_bShowTitle_IntensityMeshSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Intensity Mesh", RectangleRD.Empty, true));
			foreach (var s in m_viewXY.m_listIntensityMeshSeries)
			{
				if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
					listLegendBoxSeriesReferences.Add(s);
				}
			}

			// Polygon series.
			if (results.m_bShowTitle_PolygonSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Polygons", RectangleRD.Empty, true));
			if (m_viewXY.m_listPolygonSeries != null)
			{
				foreach (var s in m_viewXY.m_listPolygonSeries)
				{
					if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
						listLegendBoxSeriesReferences.Add(s);
					}
				}
			}

			// Stock stick.
			if (results.m_bShowTitle_StockSeries)
				listLegendBoxItems.Add(new LegendBoxItem("Stock", RectangleRD.Empty, true));
			if (m_viewXY.m_listStockStickSeries != null)
			{
				foreach (var s in m_viewXY.m_listStockStickSeries)
				{
					if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
						listLegendBoxSeriesReferences.Add(s);
					}
				}
			}

			// Line collection.
			if (results.m_bShowTitle_LineCollection)
				listLegendBoxItems.Add(new LegendBoxItem("Line collection", RectangleRD.Empty, true));
			if (m_viewXY.m_listLineCollections != null)
			{
				foreach (var s in m_viewXY.m_listLineCollections)
				{
					if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						listLegendBoxItems.Add(new LegendBoxItem(s.m_title.m_strTitleText, RectangleRD.Empty, false));
						listLegendBoxSeriesReferences.Add(s);
					}
				}
			}

			// Persistent layers come last. They are filtered only by their legend text flag, not
			// by legend box index.
			if (results.m_bShowTitle_PersistentSeriesRenderingIntensityLayer)
				listLegendBoxItems.Add(new LegendBoxItem("Persistent layers", RectangleRD.Empty, true));

			foreach (var l in m_viewXY.PersistentLayers)
			{
				if (l is PersistentSeriesRenderingIntensityLayer)
				{
					var layer = l as PersistentSeriesRenderingIntensityLayer;
					if (layer.m_bShowTextInLegendBox)
					{
						listLegendBoxItems.Add(new LegendBoxItem(layer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
						listLegendBoxSeriesReferences.Add(l);
					}
				}
			}
		}

		/// <summary>
		/// Clips rectangleNew in place to the cell area and returns false when nothing of it
		/// remains. Edges are treated as inclusive pixels, hence the -1.0f terms. Example: with the
		/// area at X=10 and Width=100 (last pixel 109), a cell at X=5 with Width=20 becomes X=10,
		/// Width=15, and a cell at X=100 with Width=20 becomes Width=10.
		/// </summary>
		private static bool _CalculateLegendBoxRow(LegendBoxBase legendBox, ref RectangleRD rectangleNew, bool bAutoSize = false)
		{
			var rectLegendBoxClamped = _GetCellsRenderingRectangle(legendBox, bAutoSize);

			if (rectangleNew.X < rectLegendBoxClamped.X)
			{
				if (rectangleNew.X + rectangleNew.Width - 1.0f <= rectLegendBoxClamped.X)
					return false;
				rectangleNew.Width -= rectLegendBoxClamped.X - rectangleNew.X;
				rectangleNew.X = rectLegendBoxClamped.X;
			}

			if (rectangleNew.X + rectangleNew.Width - 1.0f > rectLegendBoxClamped.X + rectLegendBoxClamped.Width - 1.0f)
			{
				if (rectangleNew.X >= rectLegendBoxClamped.X + rectLegendBoxClamped.Width - 1.0f)
					return false;
				// The width is cut so that the cell ends at the area's right edge, while its X
				// stays where it was.
				rectangleNew.Width = rectLegendBoxClamped.X + rectLegendBoxClamped.Width - rectangleNew.X;
			}

			if (rectangleNew.Y < rectLegendBoxClamped.Y)
			{
				if (rectangleNew.Y + rectangleNew.Height - 1.0f <= rectLegendBoxClamped.Y)
					return false;
				rectangleNew.Height -= rectLegendBoxClamped.Y - rectangleNew.Y;
				rectangleNew.Y = rectLegendBoxClamped.Y;
			}

			if (rectangleNew.Y + rectangleNew.Height - 1.0f > rectLegendBoxClamped.Y + rectLegendBoxClamped.Height - 1.0f)
			{
				if (rectangleNew.Y >= rectLegendBoxClamped.Y + rectLegendBoxClamped.Height - 1.0f)
					return false;
				rectangleNew.Height = rectLegendBoxClamped.Y + rectLegendBoxClamped.Height - rectangleNew.Y;
			}

			// A cell that survives the edge tests but has no positive size is still rejected.
			if (rectangleNew.Height <= 0 || rectangleNew.Width <= 0)
				return false;

			return true;
		}

		/// <summary>
		/// Starts from m_rectCells and insets it by the border width on every side. Example: with a
		/// border of 2, a cells rectangle of width 50 yields width 46.
		/// </summary>
		private static RectangleRD _GetCellsRenderingRectangle(LegendBoxBase legendBox, bool bAutoSize = false)
		{
			var cellsRect = legendBox.m_rectCells;
			cellsRect.X += legendBox.m_iBorderWidth;
			cellsRect.Y += legendBox.m_iBorderWidth;

			cellsRect.Width -= legendBox.m_iBorderWidth * 2;
			cellsRect.Height -= legendBox.m_iBorderWidth * 2;

			// Scroll bar space is reserved only when neither the box nor the caller asks for
			// auto-size. The visible scroll bar objects must exist then, because they are read
			// without a null check.
			if (!legendBox.m_bAutoSize && !bAutoSize)
			{
				if (legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both || legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal)
					cellsRect.Height -= (float)(legendBox.m_horizontalScrollBar.m_size.Height + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);

				if (legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both || legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Vertical)
					cellsRect.Width -= (float)(legendBox.m_verticalScrollBar.m_size.Width + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
			}

			// Keeps the area from starting left of zero by shrinking the width by the overhang,
			// floored at 0. Example: X=-3 with Width=46 becomes X=0 with Width=43.
			if (cellsRect.X < 0)
			{
				cellsRect.Width -= -cellsRect.X;
				if (cellsRect.Width < 0)
					cellsRect.Width = 0;
				cellsRect.X = 0;
			}

			// The same clamp applies vertically. Negative sizes are floored only here, not after
			// the scroll bar subtraction.
			if (cellsRect.Y < 0)
			{
				cellsRect.Height -= -cellsRect.Y;
				if (cellsRect.Height < 0)
					cellsRect.Height = 0;
				cellsRect.Y = 0;
			}

			return cellsRect;
		}

		#endregion
	}
}
