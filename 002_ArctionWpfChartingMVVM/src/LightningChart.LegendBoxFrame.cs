using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>LightningChart class. Includes 2D XY charting capabilities.</summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Legend box

		private void csmjv(int iLegendBoxIndex)
		{
			LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[iLegendBoxIndex];

			if (!legendBox.m_bVisible)
			{
				return;
			}

			//Begin.
			cslrf(legendBox);

			//Get sizes:
			//Offset relative to viewXY.

			int iNew_offsetX = legendBox.xmiem.unjmj;
			int iNew_offsetY = legendBox.xmiem.unjmk;
			// The user offset is applied only when xmiap is false and an offset object exists.
			// Otherwise the box keeps the position computed in xmiem.
			if (!legendBox.xmiap && legendBox.m_offset != null)
			{
				iNew_offsetX += legendBox.m_offset.X;
				iNew_offsetY += legendBox.m_offset.Y;
			}
			//Inner padding between border and content.
			int iInnerPadding = legendBox.m_iBorderWidth + legendBox.xmiem.unjmn;

			//Draw legend box.
			cslsi(legendBox,
				iNew_offsetX, iNew_offsetY,
				legendBox.xmiem.unjml, legendBox.xmiem.unjmm,
				iInnerPadding, true);

			// With no entries in either list, only the frame is drawn.
			bool bLegendBoxHasSeries = (legendBox.xmiem.unjnn != null &&
															legendBox.xmiem.unjnn.Count > 0) ||
															(legendBox.xmiem.unjno != null &&
															legendBox.xmiem.unjno.Count > 0);


			//Draw series indicators, series title and checkbox.
			if (bLegendBoxHasSeries)
			{
				//Categorize.
				//All visible normal (non-intensity) series without categories.
				bool bShowCategoryTitles = true;
				// The flag stays true only when this box shows no non-intensity series. Only the
				// horizontal layout passes it on; the vertical layout passes bIntensityTitles
				// instead.
				if (legendBox.xmiem.unjnn != null)
				{
					foreach (SeriesBaseXY ser in legendBox.xmiem.unjnn)
					{
						if (! (ser is IntensitySeriesBase) && ser.m_bShowInLegendBox && ser.m_iLegendBoxIndex == iLegendBoxIndex)
						{
							//Found at least one.
							bShowCategoryTitles = false;
							break;
						}
					}
				}

				var aTitles = new System.Collections.Generic.List<TextBoxRowData>();
				var aGeneric = new System.Collections.Generic.List<object>();//Series or TitleItem.

				//Append sub-categories based on categorization.
				string strTitle = "";
				if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
				{
					this.csmgm(ref legendBox.xmiem, aTitles, aGeneric, iLegendBoxIndex);
				}
				else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
				{
					//Use Category titles for Y axes (Left1, Right2, ...).
					int iAxisYIndex = 0;
					if (m_viewXY.m_listYAxes != null)
					{
						var aYAxes = m_viewXY.m_listYAxes;
						foreach (AxisY axisY in (aYAxes ?? Array.Empty<AxisY>()))
						{
							// At most one category title is added per axis, and only when at least
							// one series in this box is assigned to that axis.
							if (legendBox.xmiem.unjnn != null)
							foreach (SeriesBaseXY ser in legendBox.xmiem.unjnn)
							{
								if (iAxisYIndex == ser.m_iAssignYAxisIndex && ser.m_bShowInLegendBox && ser.m_iLegendBoxIndex == iLegendBoxIndex)
								{
									//Visible series has this axis index and has its legend box index.
									//Title with a Y axis default title also.
									aTitles.Add(new TextBoxRowData(axisY.m_title.m_strTitleText, RectangleRD.Empty, true));
									break;
								}
							}

							//Add series which have their legend box index and assigned Y axis index.
							foreach (SeriesBaseXY ser in m_viewXY.GetSeriesOfAxisY(axisY))
							{
								// iAxisYIndex is the axis position in m_listYAxes, compared with
								// each series' assigned Y axis index.
								if (ser.wwiko(out strTitle) && ser.m_iLegendBoxIndex == iLegendBoxIndex && ser.m_iAssignYAxisIndex == iAxisYIndex)
								{
									aTitles.Add(new TextBoxRowData(strTitle, RectangleRD.Empty, false));
									aGeneric.Add(ser);
								}
							}

							// The index advances for every axis, including axes with no series, so
							// it keeps matching the list position.
							iAxisYIndex++;
						}
					}

					//Add titles from persistent intensity layers which have m_bShowTextInLegendBox == true.
					foreach (PersistentSeriesRenderingLayerBase persistentSerie in m_viewXY.xmigo)
					{
						// Persistent intensity layers are appended after all axis groups, so they
						// always come last and get no category title.
						if (persistentSerie is PersistentSeriesRenderingIntensityLayer)
						{
							var layer = persistentSerie as PersistentSeriesRenderingIntensityLayer;
							if (layer.m_bShowTextInLegendBox)
							{
								//Add category title.
								aTitles.Add(new TextBoxRowData(layer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
								aGeneric.Add(persistentSerie);
							}
						}
					}
				}
				else
				{
					//Single
					//Add series titles.
					if (legendBox.xmiem.unjnn != null)
					foreach (SeriesBaseXY ser in legendBox.xmiem.unjnn)
					{
						if (ser.wwiko(out strTitle))
						{
							aTitles.Add(new TextBoxRowData(strTitle, RectangleRD.Empty, false));
							aGeneric.Add(ser);
						}
					}

					//Add titles from persistent intensity layers which have m_bShowTextInLegendBox == true.
					foreach (PersistentSeriesRenderingLayerBase persistentSerie in m_viewXY.xmigo)
					{
						if (persistentSerie is PersistentSeriesRenderingIntensityLayer)
						{
							var layer = persistentSerie as PersistentSeriesRenderingIntensityLayer;
							if (layer.m_bShowTextInLegendBox)
							{
								//Add category title.
								aTitles.Add(new TextBoxRowData(layer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
								aGeneric.Add(persistentSerie);
							}
						}
					}
				}

				//Draw series titles.
				int iTitleIndex = 0;//ArrayList index for Series or PersistentSeriesRenderingIntensityLayer.
				// iTitleIndex advances for every cell, but iSeriesIndex advances only for entries
				// that are not category titles, because aGeneric holds no item for a category.
				// Example: titles [Left1*, A, B, Right1*, C] (* = category) give aGeneric [A, B,
				// C]; at title index 4 the series index is 2.
				int iSeriesIndex = 0;//Series.
				bool bIntensityTitles = (legendBox.xmiem.unjno != null && legendBox.xmiem.unjno.Count > 0);
				// Palettes are drawn only when intensity entries exist and the intensity scale is
				// visible.
				bool bIntensityPalettes = (bIntensityTitles && legendBox.m_legendBoxIntensityScale.m_bVisible);

				//All textures with respect to offsetX, offsetY.
				if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					//Use scrolling.
					int iHorzScroll = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
					int iVertScroll = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;

					//Gather all text items for batch drawing.
					var vCopyTextItems = new List<BatchTextDrawItem>();

					//Draw indicator title for each Series object.
					for (int iRow = 0; iRow < legendBox.xmiem.unjmo; iRow++)
					{
						// Cells are filled row by row. Each row holds unjmq columns and there are
						// unjmo rows.
						for (int iColumn = 0; iColumn < legendBox.xmiem.unjmq; iColumn++)
						{
							//Check indexes.
							if (iTitleIndex >= aTitles.Count || iSeriesIndex >= aGeneric.Count)
							{
								// This break leaves only the column loop. Later rows stop at the
								// same check at once, because the indexes no longer change.
								break;
							}

							// In the category branch cslrv decides whether this cell also consumes
							// an aGeneric entry.
							bool bCountSeries;

							//Check series text or category text.
							if (aTitles[iTitleIndex].lmaqg)
							{
								//Category.
								this.cslrv(legendBox, iNew_offsetX, iNew_offsetY,
									iColumn, iRow,
									legendBox.xmiem.unjmr, legendBox.xmiem.unjmp,
									iHorzScroll, iVertScroll,
									iInnerPadding, legendBox.xmiem.unjne, legendBox.xmiel,
									aTitles, iTitleIndex,
									out bCountSeries, vCopyTextItems);

							} //End category.
							else
							{
								bCountSeries = true;

								//Series or IntensitySeriesBase or PersistentSeriesRenderingIntensityLayer.
								object gen = aGeneric[iSeriesIndex];

								//Series color.
								ColorRD colorLine = legendBox.xmick;//Default color if no series.
								// Without m_bUseSeriesTitlesColors, every entry uses the box
								// default colour xmick.
								if (legendBox.m_bUseSeriesTitlesColors)
								{
									if (gen is SeriesBaseXY)
									{
										colorLine = (gen as SeriesBaseXY).wwikp();
									}
									else if (gen is PersistentSeriesRenderingIntensityLayer)
									{
										colorLine = (gen as PersistentSeriesRenderingIntensityLayer).m_titleItem.xmhzk;
									}
								}

								//Begin rectangles:

								//Indicator.
								this.cslri(
									legendBox,
									iNew_offsetX, iNew_offsetY,
									iInnerPadding,
									iHorzScroll, iVertScroll,
									iRow, iColumn,
									legendBox.xmiem.unjmp,
									legendBox.xmiem.unjmr,
									legendBox.xmiem.unjms,
									bIntensityPalettes, bIntensityTitles,
									out int iCheckboxX,
									out int iCheckboxY,
									out int iIndicatorX,
									out int iIndicatorY,
									out int iTitleX,
									out int iTitleY,
									out int iPaletteX,
									out int iPaletteY, ref legendBox.xmiem.unjni);


								// Only these two concrete types take the palette path. Any other
								// object falls through to the series branch as SeriesBaseXY.
								if (gen is IntensityGridSeries || gen is IntensityMeshSeries)
								{
									//Intensity series.
									var intenser = gen as IntensitySeriesBase;
									this.csmkg(iPaletteX, iPaletteY,
										iIndicatorX, iIndicatorY,
										intenser,
										legendBox.xmiem.unjnf,
										intenser.m_bVisible, intenser.m_bShowInLegendBox, intenser.m_contourLineStyle.m_dWidth, intenser.xmiui,
										IntensityMeshSeries.lxksy(intenser),
										intenser.m_title, intenser.m_palette,
										intenser.m_strLegendBoxValuesFormat, intenser.m_strUnitsText,
										4,
										legendBox.xmiem.unjmt,
										ref legendBox.xmiem.unjni, ref legendBox.xmiem.unjnj, ref legendBox.xmiem.unjnk,
										aTitles, vCopyTextItems, legendBox);



								}//End intensity series.
								else if (gen is PersistentSeriesRenderingIntensityLayer)
								{
									//Intensity layer.
									var layer = gen as PersistentSeriesRenderingIntensityLayer;
									// Layers have no visibility flag, contour or fill style of
									// their own, so fixed values are passed: visible, width 0,
									// white and PalettedByY.
									this.csmkg(iPaletteX, iPaletteY,
										iIndicatorX, iIndicatorY,
										layer,
										legendBox.xmiem.unjnf,
										true, layer.m_bShowTextInLegendBox, 0, ColorRD.White,

										SurfaceFillStyle.PalettedByY, layer.m_titleItem.xmioj, layer.m_palette,
										layer.m_strLegendBoxValuesFormat, layer.m_strUnitsText,
										4,
										legendBox.xmiem.unjmt,
										ref legendBox.xmiem.unjni, ref legendBox.xmiem.unjnj, ref legendBox.xmiem.unjnk,

										aTitles, vCopyTextItems, legendBox);

								}//End persistent intensity layer.
								else
								{
									//Series.
									var ser = gen as SeriesBaseXY;
									this.csmkr(
										legendBox,
										ser,
										aTitles[iTitleIndex].lmaqe,
										colorLine,

										legendBox.xmiem.unjnf,
										iIndicatorX, iIndicatorY,
										legendBox.xmide,
										iTitleX, iTitleY,
										legendBox.xmicp,
										legendBox.xmicq,
										iCheckboxX, iCheckboxY,

										legendBox.m_bShowCheckboxes,
										ref vCopyTextItems);

								}

								//End texts.

							}//End series.

							if (bCountSeries)
							{
								iSeriesIndex++;
							}

							iTitleIndex++;

						}//End all columns.

					}//End all rows.

					//Clear background under texts to avoid blur.
					RectangleRD rectCopyRedraw = this.csmgo(legendBox, true);
					// Text is copied only when the redraw region has a positive size.
					if (rectCopyRedraw.Height > 0 && rectCopyRedraw.Width > 0)
					{
						//Custom clear texture.
						RectangleRD rectScissorSet = rdxsi.tdbqm();

						// The scissor is narrowed to the redraw region for the copy, then set back
						// to the saved one. Keep this order so later drawing is not clipped.
						rdxsi.tdbqn(rectCopyRedraw);

						//Copy texts from persistent texture.
						rdxsi.tdbql(vCopyTextItems);

						//Restore scissor test.
						rdxsi.tdbqn(rectScissorSet);

					}

					// This runs after the copy on every path, including when nothing was copied.
					ExtensionsClass.jdpbf(vCopyTextItems);

				}
				else
				{
					//Horizontal layout.
					//Use scrolling.
					int iHorzScroll = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
					int iVertScroll = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;

					//Gather all text items for batch drawing.
					var vCopyTextItems = new List<BatchTextDrawItem>();

					// In this layout the outer counter moves along X in steps of unjmr and the
					// inner one along Y in steps of unjmp. Items therefore fill down each column
					// before moving right, and the bounds are swapped compared with the vertical
					// layout.
					for (int iRow = 0; iRow < legendBox.xmiem.unjmq; iRow++)
					{
						for (int iColumn = 0; iColumn < legendBox.xmiem.unjmo; iColumn++)
						{
							//Check indexes.
							if (iTitleIndex >= aTitles.Count || iSeriesIndex >= aGeneric.Count)
							{
								break;
							}

							bool bCountSeries;

							//Check series text or category text.
							if (aTitles[iTitleIndex].lmaqe != null && aTitles[iTitleIndex].lmaqe.Length > 0 && aTitles[iTitleIndex].lmaqg)
							{
								//Category.
								bCountSeries = false;

								var strContent = "";
								if (aTitles[iTitleIndex].lmaqe != null)
								{
									strContent = aTitles[iTitleIndex].lmaqe ?? "";
								}

								//Decide coordinates with respect to scrolling.
								int iX = iNew_offsetX + iInnerPadding
										+ iRow * legendBox.xmiem.unjmr - iHorzScroll;
								// The position is taken from the cell, minus the scroll offsets,
								// so scrolled-out items get coordinates outside the box.
								int iY = iNew_offsetY + iInnerPadding
										+ iColumn * legendBox.xmiem.unjmp - iVertScroll;

								var textSize = this.rdxnq(strContent, legendBox.xmiem.unjne);

								var rectIndicator = new RectangleRD(iX, iY,
									textSize.Width, textSize.Height);

								//Is text area in view?
								if (this.csmgn(legendBox, ref rectIndicator, false))
								{
									//In view.

									//Check if text needs to be trimmed.
									if (rectIndicator.Width < textSize.Width)
									{
										//Text is trimmed lengthwise because it is not
										// completely visible.
										this.csmgl(ref strContent,
											legendBox.xmiem.unjne,
											this.rdxnq, ref rectIndicator, iX);
									}

									//Store redraw.
									var textItem = new BatchTextDrawItem(legendBox,
										null,
										strContent,
										new PointFloat((float)iX, (float)iY), legendBox.xmiem.unjne, legendBox.xmiel,
										Alignment.LeftTop, Alignment.LeftTop, 0,
										ref aTitles[iTitleIndex].lmaqf);
									// The measurement from above is reused so the text is not
									// measured again.
									textItem.m_rectFTextMeasured = textSize;//Previously measured.
									vCopyTextItems.Add(textItem);
								}


							} //End category.
							else
							{
								//Series or IntensitySeriesBase or PersistentSeriesRenderingIntensityLayer.
								object gen = aGeneric[iSeriesIndex];
								bCountSeries = true;

								//Series color.
								ColorRD colorLine = legendBox.xmick;//Default color if no series.
								// Unlike the vertical layout, intensity layers keep the default
								// colour here.
								if (legendBox.m_bUseSeriesTitlesColors)
								{
									if (gen is SeriesBaseXY)
									{
										colorLine = (gen as SeriesBaseXY).wwikp();
									}
								}

								//Begin rectangles:

								//Indicator.
								this.cslrj(
									legendBox,
									iNew_offsetX, iNew_offsetY,
									iInnerPadding,
									iHorzScroll, iVertScroll,
									iColumn, iRow,
									legendBox.xmiem.unjmp,
									legendBox.xmiem.unjmr,
									legendBox.xmiem.unjms,
									bIntensityPalettes, bShowCategoryTitles,
									out int iCheckboxX,
									out int iCheckboxY,
									out int iIndicatorX,
									out int iIndicatorY,
									out int iTitleX,
									out int iTitleY,
									out int iPaletteX,
									out int iPaletteY, ref legendBox.xmiem.unjni);

								if (gen is IntensityGridSeries || gen is IntensityMeshSeries)
								{
									//Intensity series.
									var intenser = gen as IntensitySeriesBase;
									this.csmkf(
										iPaletteX,
										iPaletteY,

										intenser,
										legendBox.xmiem.unjnf,//textureFont
										legendBox.xmiem.unjmv,

										false,

										iIndicatorX, iIndicatorY,
										intenser.m_bVisible, intenser.m_bShowInLegendBox,
										intenser.m_contourLineStyle.m_dWidth, intenser.xmiui,
										IntensityMeshSeries.lxksy(intenser),

										intenser.m_title, intenser.m_palette, intenser.m_strUnitsText, 4,
										legendBox.xmiem.unjmt,
										ref legendBox.xmiem.unjni, ref legendBox.xmiem.unjnj, ref legendBox.xmiem.unjnk,
										aTitles, vCopyTextItems, legendBox);

								}//End intensity series.
								else if (gen is PersistentSeriesRenderingIntensityLayer)
								{
									//Intensity layer.
									var layer = gen as PersistentSeriesRenderingIntensityLayer;
									this.csmkf(
										iPaletteX,
										iPaletteY,

										layer,
										legendBox.xmiem.unjnf,//textureFont
										legendBox.xmiem.unjmv,

										false,

										iIndicatorX, iIndicatorY,

										true, layer.m_bShowTextInLegendBox,
										0, ColorRD.White,
										SurfaceFillStyle.PalettedByY,

										layer.m_titleItem.xmioj, layer.m_palette,
										layer.m_strUnitsText, 4,
										legendBox.xmiem.unjmt,
										ref legendBox.xmiem.unjni, ref legendBox.xmiem.unjnj, ref legendBox.xmiem.unjnk,

										aTitles, vCopyTextItems, legendBox);

								}//End persistent intensity layer.
								else
								{
									//Series.
									var ser = gen as SeriesBaseXY;
									this.csmkr(
										legendBox,
										ser,
										aTitles[iTitleIndex].lmaqe,
										colorLine,

										legendBox.xmiem.unjnf,
										iIndicatorX, iIndicatorY,
										legendBox.xmide,
										iTitleX, iTitleY,
										legendBox.xmicp,
										legendBox.xmicq,
										iCheckboxX, iCheckboxY,

										legendBox.m_bShowCheckboxes,
										ref vCopyTextItems);
								}

								//End texts.

							}//End series.

							if (bCountSeries)
							{
								iSeriesIndex++;
							}

							iTitleIndex++;

						}//End all columns.

					}//End all rows.

					//Clear background under texts to avoid blur.
					RectangleRD rectCopyRedraw = this.csmgo(legendBox, true);
					if (rectCopyRedraw.Height > 0 && rectCopyRedraw.Width > 0)
					{
						//Custom clear texture.
						RectangleRD rectScissorSet = rdxsi.tdbqm();

						rdxsi.tdbqn(rectCopyRedraw);

						//Copy texts from persistent texture.
						rdxsi.tdbql(vCopyTextItems);

						//Restore scissor test.
						rdxsi.tdbqn(rectScissorSet);

					}

					ExtensionsClass.jdpbf(vCopyTextItems);

				}


			}//End if series.
		}

		/// <summary>
		/// Draws the legend frame: an optional shadow, then fill and border. The scissor is widened
		/// while drawing. rectRedraw returns the box area and is also applied as the render
		/// target's clip.
		/// </summary>
		internal void csmjw(int iLeft, int iTop, int iBoxWidth, int iBoxHeight,
				int iMargin,  //~border margin
				//[OUT]
				ref RectangleRD rectRedraw,
				Shadow shadow, int iBorderWidth, ColorRD colorBorder, Fill fill)
		{

			// Keep the current scissor so it can be restored. Its coordinates are truncated to
			// whole pixels.
			RectangleRD rectScissorSet = new RectangleRD(
					(float)(int)this.m_viewXY.xmigm.X,
					(float)(int)this.m_viewXY.xmigm.Y,
					(float)(int)this.m_viewXY.xmigm.Width,
					(float)(int)this.m_viewXY.xmigm.Height);

			//Update scissor test to prevent drawing outside content area.
			int iWidth = iBoxWidth + (iMargin * 2);
			// The scissor area covers the box plus the margin on both sides, widened by the shadow
			// offset. Example: box 100x40, margin 5, shadow (-3, 4) gives width 113, height 54 and
			// x = left - 3. The scissor becomes (left - 8, top - 5, 113, 54).
			int iHeight = iBoxHeight + (iMargin * 2);

			int x = iLeft;
			int y = iTop;

			//Expand scissor test area to fit shadow.
			if (shadow.m_bVisible)
			{
				iWidth += Math.Abs(shadow.m_offset.m_iX);
				iHeight += Math.Abs(shadow.m_offset.m_iY);

				// A negative offset places the shadow left of or above the box, so the scissor
				// origin moves with it. A positive offset only needs the extra width or height.
				if (shadow.m_offset.m_iX < 0)
				{
					x += shadow.m_offset.m_iX;
				}
				if (shadow.m_offset.m_iY < 0)
				{
					y += shadow.m_offset.m_iY;
				}
			}

			// The widened scissor must be set before the shadow and border are drawn, or they are
			// clipped to the previous area. It is restored from rectScissorSet before returning.
			this.m_viewXY.xmigm = new RectangleRD(x - iMargin, y - iMargin, iWidth, iHeight);

			//Set shadow.
			if (shadow.m_bVisible)
			{
				// The shadow is a solid colour fill, released as soon as it has been drawn.
				var shadowFill = new Fill(null);

				shadowFill.xmhzk = shadow.xmhzk;
				shadowFill.m_enumStyle = RectFillStyle.ColorOnly;
				shadowFill.m_enumGradientFillType = GradientFill.Solid;

				this.csmjs(
						new RectangleRD(
						iLeft + shadow.m_offset.m_iX,
						iTop + shadow.m_offset.m_iY,
						iBoxWidth,
						iBoxHeight),
						shadowFill,
						true);

				shadowFill.Dispose();
			}

			//Set border.
			var borderOrientation = new PointFloat(0.5f, 0.5f);//Center.
			// The border rect is the box without the margin; the 0.5 orientation centres the
			// border on it.
			var borderRect = new RectangleRD((float)iLeft, (float)iTop, (float)iBoxWidth, (float)iBoxHeight);

			this.csmjm(borderRect, borderOrientation, fill, true, RectangleRD.Empty,
			0,
			BorderType.Inner,
			iBorderWidth, colorBorder, colorBorder);

			//Restore scissor test.
			this.m_viewXY.xmigm = rectScissorSet;

			//Delivered for clearing background under the new legend box (blur prevention).
			rectRedraw = new RectangleRD(iLeft, iTop, iBoxWidth, iBoxHeight);//Redraw rect.
			// The redraw rect is the box itself, without the margin or the shadow.
			this.rdxsi.tdbqn(rectRedraw);

		}
		#endregion
	}
}
