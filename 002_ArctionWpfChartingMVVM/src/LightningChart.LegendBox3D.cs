/*
 * Builds the legend box for the 3D view. It first decides which 3D series get a legend entry. With
 * SeriesType categorization the entries are grouped by series type under optional category header
 * rows; otherwise they follow the order of all 3D series. It then walks the visible grid of cells,
 * filling either column by column or row by row, and places a header or a series item in each
 * cell. Title texts are collected into one batch and drawn once under the legend clip rectangle.
 * The two static helpers grow running maximum sizes through ref parameters, so a caller can size
 * every item by the largest one. CreateFillForLegendBox3D chooses the fill for one palette segment
 * from the surface fill style. DrawSeriesItem3DForLegendBox draws the icon, title and checkbox of
 * a point-line or bar series and stores their rectangles in m_RectLegendItem on the series.
 */
using Arction.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// These two cast constants fix the joint mitering passed when building legend line icons,
		/// and the alignment used on both axes for item title text.
		/// </summary>
		private const LineJointMitering LegendIconLineJointMitering = (LineJointMitering)1;
		private const Alignment LegendItemTextAlignment = (Alignment)3;

		/// <summary>
		/// Does nothing when m_rd is null, the 3D legend box is null, or the box is hidden. Any
		/// other call turns anti-aliasing off, may switch the shade mode, and clears the clip
		/// rectangle, and it puts those settings back at the end even when there are no series. The
		/// scroll offsets, grid size and item metrics all come from legendBoxDrawParameters. Its
		/// iDropCircleSize and drop rectangle fields are passed by ref, so a change made while
		/// drawing one item is seen by the items after it.
		/// </summary>
		void CreateDrawDataForLegendBox3D(LegendBoxDrawParameters legendBoxDrawParameters)
		{
			if (m_rd == null || m_view3D.m_legendBox3D == null || !m_view3D.m_legendBox3D.m_bVisible)
				return;

			// Anti-aliasing stays off for the whole legend pass and is switched back on
			// unconditionally at the end of the method.
			m_rd.EnableAntiAlias(false);

			// When the view uses flat shading, Gouraud is set for the legend pass and Flat is
			// restored after it. These two calls must stay paired, or the flat-shaded 3D scene
			// would be drawn with Gouraud afterwards.
			if (m_view3D.m_bUseFlatShading)
				m_rd.SetRenderState(RenderState.SHADEMODE, ExtensionsClass.ToRenderingShadeMode(ShadeMode.Gouraud));
			// The surface list only feeds hasSurfaceSeries, which goes to the column layout
			// calculation. The full list decides whether anything is built at all and gives the
			// order used when entries are not categorized.
			List<SurfaceSeries3DBase> list3DSurface = m_view3D.GetAll3DSurfaceSeries();
			List<SeriesBase3D> list3DAll = m_view3D.GetAll3DSeries();

			LegendBox3D legendBox = m_view3D.m_legendBox3D;
			if (legendBox != null)
				legendBox.UpdatedUsedLegendBoxValues(m_view3D);

			bool hasSurfaceSeries = list3DSurface.Count > 0;
			// With no 3D series, no items are built or drawn, but the render state below is still
			// restored.
			if (list3DAll.Count > 0)
			{
				CreateDrawDataForLegendBox3D_GetDrawParameters(legendBox, legendBoxDrawParameters.iWidthOfEachColumn, legendBoxDrawParameters.iHeightOfEachRow, legendBoxDrawParameters.iColumnCount, legendBoxDrawParameters.iRowCount, legendBoxDrawParameters.iLegendBoxIconHeight, false);

				// Two lists run in parallel. legendBoxDrawItem3DList holds headers and items in
				// display order, and listOfSeries3DLegendBoxVisible holds only the series, one for
				// each non-header item. legendBoxDrawItemsCount indexes the first list and
				// legendBoxVisibleSeriesDrawn indexes the second. For example, the items
				// [point-line header, A, bar header, B] give the series list [A, B], and when item
				// 3 (B) is reached the series index is 1.
				int legendBoxVisibleSeriesDrawn = 0;
				List<LegendBoxDrawItem3D> legendBoxDrawItem3DList = new List<LegendBoxDrawItem3D>();
				List<SeriesBase3D> listOfSeries3DLegendBoxVisible = new List<SeriesBase3D>();

				// Category order is fixed: point-line, bar, waterfall, surface grid, then surface
				// mesh. A category header is added only when its bShow flag in the parameters is
				// set, and it is added even if none of that group's series end up in the legend.
				if (legendBox.m_enumCategorization == LegendBox3DCategorization.SeriesType)
				{
					if (legendBoxDrawParameters.bShowPointLineSeries)
						legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(legendBox.m_strPointLineSeriesCategoryTitle, RectangleRD.Empty, true));

					if (m_view3D.m_listPointLineSeries3D != null && m_view3D.m_listPointLineSeries3D.Count > 0)
					{
						if (m_view3D.m_listPointLineSeries3D != null)
							foreach (PointLineSeries3D pointLineSeries3D in m_view3D.m_listPointLineSeries3D)
							{
								// Only series with m_bShowInLegendBox get an entry. The entry's
								// label is the series title text, and the series is appended so
								// that it lines up with its entry.
								if (pointLineSeries3D.m_bShowInLegendBox)
								{
									legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(pointLineSeries3D.m_title.m_strTitleText, RectangleRD.Empty, false));
									listOfSeries3DLegendBoxVisible.Add(pointLineSeries3D);
								}
							}
					}

						if (legendBoxDrawParameters.bShowColumnSeries)
							legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(legendBox.m_strBarSeriesCategoryTitle, RectangleRD.Empty, true));

						if (m_view3D.m_listBarSeries3D != null)
							foreach (BarSeries3D barSeries3D in m_view3D.m_listBarSeries3D)
							{
								if (barSeries3D.m_bShowInLegendBox)
								{
									legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(barSeries3D.m_title.m_strTitleText, RectangleRD.Empty, false));
									listOfSeries3DLegendBoxVisible.Add(barSeries3D);
								}
							}

						if (legendBoxDrawParameters.bShowWaterfallSeries)
							legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(legendBox.m_strWaterfallSeriesCategoryTitle, RectangleRD.Empty, true));

						foreach (WaterfallSeries3D waterfallSeries3D in m_view3D.m_listWaterfallSeries3D)
						{
							if (waterfallSeries3D.m_bShowInLegendBox)
							{
								legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(waterfallSeries3D.m_title.m_strTitleText, RectangleRD.Empty, false));
								listOfSeries3DLegendBoxVisible.Add(waterfallSeries3D);
							}
						}

						if (legendBoxDrawParameters.bShowSurfaceGridSeries)
							legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(legendBox.m_strSurfaceGridSeriesCategoryTitle, RectangleRD.Empty, true));

						foreach (SurfaceGridSeries3D surfaceGridSeries3D in m_view3D.m_listSurfaceGridSeries3D)
						{
							if (surfaceGridSeries3D.m_bShowInLegendBox)
							{
								legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(surfaceGridSeries3D.m_title.m_strTitleText, RectangleRD.Empty, false));
								listOfSeries3DLegendBoxVisible.Add(surfaceGridSeries3D);
							}
						}

						if (legendBoxDrawParameters.bShowSurfaceMeshSeries)
							legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(legendBox.m_strSurfaceMeshSeriesCategoryTitle, RectangleRD.Empty, true));

						foreach (SurfaceMeshSeries3D surfaceMeshSeries3D in m_view3D.m_listSurfaceMeshSeries3D)
						{
							if (surfaceMeshSeries3D.m_bShowInLegendBox)
							{
								legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(surfaceMeshSeries3D.m_title.m_strTitleText, RectangleRD.Empty, false));
								listOfSeries3DLegendBoxVisible.Add(surfaceMeshSeries3D);
							}
						}
				}
				else
				{
					// Without categorization there are no header rows, and the entries keep the
					// order in which the view returns all of its 3D series.
					foreach (SeriesBase3D series3D in list3DAll)
					{
						SeriesTitle3DBase seriesTitle3D = null;
						// The title object comes from the m_title field of the surface, bar or
						// point-line type. These are checked in that order, because m_title is
						// read through the concrete type.
						if (series3D is SurfaceSeries3DBase)
							seriesTitle3D = (series3D as SurfaceSeries3DBase).m_title;
						else if (series3D is BarSeries3D)
							seriesTitle3D = (series3D as BarSeries3D).m_title;
						else if (series3D is PointLineSeries3D)
							seriesTitle3D = (series3D as PointLineSeries3D).m_title;

						if (series3D.m_bShowInLegendBox)
						{
							legendBoxDrawItem3DList.Add(new LegendBoxDrawItem3D(seriesTitle3D.m_strTitleText, RectangleRD.Empty, false));
							listOfSeries3DLegendBoxVisible.Add(series3D);
						}
					}
				}

				// Headers and items only add their text to this list. All of it is drawn in one
				// batch after the loop, under the legend clip rectangle.
				List<BatchTextDrawItem> legendBoxBatchTextDrawItemList = new List<BatchTextDrawItem>();
				int legendBoxDrawItemsCount = 0;
				// VerticalRowSpan and HorizontalRowSpan count as column layout here, matching
				// bColumnLayout in the sizing helper. The outer loop runs over columns, so entries
				// fill down a column before moving to the next one. The else branch loops over
				// rows first and fills across.
				if (legendBox.m_layout == LegendBoxLayout.VerticalRowSpan || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// When a scroll bar is missing, its offset defaults to 0 for the horizontal
					// one and -2 for the vertical one. The same defaults are used in both layout
					// branches.
					int iHorScrollBarValue = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
					int iVertScrollBarValue = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : -2;

					for (int columnIndex = 0; columnIndex < legendBoxDrawParameters.columnsVisible; columnIndex++)
						for (int rowIndex = 0; rowIndex < legendBoxDrawParameters.rowsVisible; rowIndex++)
						{
							// Stops when every entry or every series has been used, so a trailing
							// header with no series after it is never placed. The break only
							// leaves the inner loop; each remaining outer pass breaks again at
							// once and does nothing.
							if (legendBoxDrawItemsCount >= legendBoxDrawItem3DList.Count || legendBoxVisibleSeriesDrawn >= listOfSeries3DLegendBoxVisible.Count)
								break;

							bool bDrawColumn = false;

							// A header consumes an entry but no series.
							// CreateDrawData_ForLegendBoxHeader sets bDrawColumn through its out
							// parameter, and that value decides whether the series index advances
							// below.
							if (legendBoxDrawItem3DList[legendBoxDrawItemsCount].bHeader)
								CreateDrawData_ForLegendBoxHeader(legendBox, legendBoxDrawParameters.iWidthOfEachColumn, legendBoxDrawParameters.iHeightOfEachRow, rowIndex, columnIndex, legendBoxDrawParameters.iHeightOfSingleHeaderRow, legendBoxDrawParameters.iColumnHeader_IconTextPadding, iHorScrollBarValue, iVertScrollBarValue, legendBoxDrawParameters.iLegendBoxIconHeight, legendBoxDrawParameters.iCategoryHeaderHeight, legendBox.m_fontCategoryTitle, legendBoxDrawItem3DList, legendBoxDrawItemsCount, out bDrawColumn, legendBoxBatchTextDrawItemList);
							else
							{
								// A series item always advances the series index, which keeps the
								// two lists aligned.
								bDrawColumn = true;
								object sr = listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn];
								ColorRD legendItemTextColor = legendBox.m_colorSeriesTitle;
								// With m_bUseSeriesTitlesColors set, the text color comes from the
								// series through GetTitleColor. Otherwise it is the box-wide
								// m_colorSeriesTitle.
								if (legendBox.m_bUseSeriesTitlesColors && sr is SeriesBase3D)
									legendItemTextColor = (sr as SeriesBase3D).GetTitleColor();

								int iTextX;
								int iTextY;
								int iCheckBoxX;
								int iCheckBoxY;
								int iIconX;
								int iIconY;
								int iBaseItemX;
								int iBaseItemY;
								// Computes the positions of the text, checkbox, icon and item base
								// for this cell from its column and row, the scroll offsets and
								// the row heights.
								CreateDrawData_ForLegendBoxItem_ColumnLayout(legendBox, legendBoxDrawParameters.iWidthOfEachColumn, legendBoxDrawParameters.iHeightOfEachRow, legendBoxDrawParameters.iLegendBoxIconHeight, iHorScrollBarValue, iVertScrollBarValue, columnIndex, rowIndex, legendBoxDrawParameters.iColumnHeader_IconTextPadding, legendBoxDrawParameters.iHeightOfSingleHeaderRow, legendBoxDrawParameters.iHeightOfDoubleHeaderRow, legendBoxDrawParameters.bShow3DColumProxy, hasSurfaceSeries, out iTextX, out iTextY, out iCheckBoxX, out iCheckBoxY, out iIconX, out iIconY, out iBaseItemX, out iBaseItemY, ref legendBoxDrawParameters.iDropCircleSize);

								// Point-line and bar series are drawn by
								// DrawSeriesItem3DForLegendBox. The computed text position is
								// passed as the base item position, which places the title.
								if (listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn] is PointLineSeries3D || listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn] is BarSeries3D)
									DrawSeriesItem3DForLegendBox(legendBox, listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn], legendBoxDrawItem3DList[legendBoxDrawItemsCount].strTitle, legendItemTextColor, legendBoxDrawParameters.fontItemText, iCheckBoxX, iCheckBoxY, legendBox.m_iCheckBoxSize, iIconX, iIconY, legendBoxDrawParameters.iLogoWidth, legendBoxDrawParameters.iLogoHeight, iTextX, iTextY, legendBox.m_bShowCheckboxes, ref legendBoxBatchTextDrawItemList);
								else
								{
									// In column layout, any series that is neither point-line nor
									// bar is handled as a surface series. Its units text is passed
									// only when the color bar source has units; otherwise null is
									// passed.
									var surfaceSeries3DBase = listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn] as SurfaceSeries3DBase;

									CreateDrawData_ForLegendBoxSurfaceSeriesItem_ColumnLayout(iBaseItemX, iBaseItemY, iCheckBoxX, iCheckBoxY, surfaceSeries3DBase, legendBoxDrawParameters.fontItemText, surfaceSeries3DBase.m_bVisible, surfaceSeries3DBase.m_bShowInLegendBox, surfaceSeries3DBase.m_dContourLineWidth, surfaceSeries3DBase.m_highlight, surfaceSeries3DBase.m_fillStyle, surfaceSeries3DBase.m_title, surfaceSeries3DBase.m_palette, (surfaceSeries3DBase.m_surfaceWithColorbarSource.m_units != null) ? surfaceSeries3DBase.m_surfaceWithColorbarSource.m_units.m_strTitleText : null, 4, legendBoxDrawParameters.iReservedWidth, ref legendBoxDrawParameters.iDropCircleSize, ref legendBoxDrawParameters.iDropRectangleRoundedRadius, ref legendBoxDrawParameters.iDropRectangleFrameThickness, legendBoxDrawItem3DList, legendBoxBatchTextDrawItemList, legendBox);
								}
							}

							if (bDrawColumn)
								legendBoxVisibleSeriesDrawn++;
							// The entry index advances for every cell that is used, whether it
							// held a header or an item.
							legendBoxDrawItemsCount++;
						}

					// The batched text is drawn only when the legend clip rectangle has a positive
					// width and height. The previous clip rectangle is saved and restored around
					// that draw.
					RectangleRD rectClipLegendBox = GetLegendBoxClippingRectangle(legendBox, false);
					if (rectClipLegendBox.Height > 0 && rectClipLegendBox.Width > 0)
					{
						RectangleRD rectOld = m_rd.GetClipRect();
						m_rd.SetClipRect(rectClipLegendBox);
						m_rd.DrawRotatedStringBatch(legendBoxBatchTextDrawItemList, false);
						m_rd.SetClipRect(rectOld);
					}
				}
				else
				{
					int iHorScrollBarValue = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
					int iVertScrollBarValue = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : -2;

					// In row layout the loops are swapped: each row's columns are filled before
					// the next row starts.
					for (int rowIndex = 0; rowIndex < legendBoxDrawParameters.rowsVisible; rowIndex++)
						for (int columnIndex = 0; columnIndex < legendBoxDrawParameters.columnsVisible; columnIndex++)
						{
							if (legendBoxDrawItemsCount >= legendBoxDrawItem3DList.Count || legendBoxVisibleSeriesDrawn >= listOfSeries3DLegendBoxVisible.Count)
								break;

							bool bDrawRow = false;

							if (legendBoxDrawItem3DList[legendBoxDrawItemsCount].bHeader)
								CreateDrawData_ForLegendBoxHeader(legendBox, legendBoxDrawParameters.iWidthOfEachColumn, legendBoxDrawParameters.iHeightOfEachRow, rowIndex, columnIndex, legendBoxDrawParameters.iHeightOfSingleHeaderRow, legendBoxDrawParameters.iColumnHeader_IconTextPadding, iHorScrollBarValue, iVertScrollBarValue, legendBoxDrawParameters.iLegendBoxIconHeight, legendBoxDrawParameters.iCategoryHeaderHeight, legendBox.m_fontCategoryTitle, legendBoxDrawItem3DList, legendBoxDrawItemsCount, out bDrawRow, legendBoxBatchTextDrawItemList);
							else
							{
								bDrawRow = true;

								var legendItemTextColor = legendBox.m_colorSeriesTitle;

								int iTextX;
								int iTextY;
								int iCheckBoxX;
								int iCheckBoxY;
								int iIconX;
								int iIconY;
								int iBaseItemX;
								int iBaseItemY;

								// In row layout, title colors are read directly from
								// m_title.m_color, and only for point-line and bar series. Every
								// other series keeps the box's m_colorSeriesTitle.
								if (legendBox.m_bUseSeriesTitlesColors)
								{
									var pointLineSeries = listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn] as PointLineSeries3D;
									var barSeries = listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn] as BarSeries3D;

									if (pointLineSeries != null)
										legendItemTextColor = pointLineSeries.m_title.m_color;
									else if (barSeries != null)
										legendItemTextColor = barSeries.m_title.m_color;
								}

								CreateDrawData_ForLegendBoxItem_RowLayout(legendBox, legendBoxDrawParameters.iWidthOfEachColumn, legendBoxDrawParameters.iHeightOfEachRow, legendBoxDrawParameters.iLegendBoxIconHeight, iHorScrollBarValue, iVertScrollBarValue, columnIndex, rowIndex, legendBoxDrawParameters.iColumnHeader_IconTextPadding, legendBoxDrawParameters.iHeightOfSingleHeaderRow, legendBoxDrawParameters.iHeightOfDoubleHeaderRow, legendBoxDrawParameters.bShow3DColumProxy, legendBoxDrawParameters.bHasSurfaceSeries, out iTextX, out iTextY, out iCheckBoxX, out iCheckBoxY, out iIconX, out iIconY, out iBaseItemX, out iBaseItemY, ref legendBoxDrawParameters.iDropCircleSize);

								if (listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn] is PointLineSeries3D || listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn] is BarSeries3D)
									DrawSeriesItem3DForLegendBox(legendBox, listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn], legendBoxDrawItem3DList[legendBoxDrawItemsCount].strTitle, legendItemTextColor, legendBoxDrawParameters.fontItemText, iCheckBoxX, iCheckBoxY, legendBox.m_iCheckBoxSize, iIconX, iIconY, legendBoxDrawParameters.iLogoWidth, legendBoxDrawParameters.iLogoHeight, iTextX, iTextY, legendBox.m_bShowCheckboxes, ref legendBoxBatchTextDrawItemList);
								else if (listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn].m_surfaceWithColorbarSource != null)
								{
									var surfaceSeries3DBase = listOfSeries3DLegendBoxVisible[legendBoxVisibleSeriesDrawn] as SurfaceSeries3DBase;
									CreateDrawData_ForLegendBoxSurfaceSeriesItem_RowLayout(iBaseItemX, iBaseItemY, surfaceSeries3DBase, legendBoxDrawParameters.fontItemText, legendBoxDrawParameters.iSurfaceScaleLength, surfaceSeries3DBase.m_surfaceWithColorbarSource.m_bReversed, iCheckBoxX, iCheckBoxY, surfaceSeries3DBase.m_bVisible, surfaceSeries3DBase.m_bShowInLegendBox, surfaceSeries3DBase.m_dContourLineWidth, surfaceSeries3DBase.m_highlight, surfaceSeries3DBase.m_fillStyle, surfaceSeries3DBase.m_title, surfaceSeries3DBase.m_palette, (surfaceSeries3DBase.m_surfaceWithColorbarSource.m_units != null) ? surfaceSeries3DBase.m_surfaceWithColorbarSource.m_units.m_strTitleText : null, 4, legendBoxDrawParameters.iReservedWidth, ref legendBoxDrawParameters.iDropCircleSize, ref legendBoxDrawParameters.iDropRectangleRoundedRadius, ref legendBoxDrawParameters.iDropRectangleFrameThickness, legendBoxDrawItem3DList, legendBoxBatchTextDrawItemList, legendBox);
								}
							}

							if (bDrawRow)
								legendBoxVisibleSeriesDrawn++;
							legendBoxDrawItemsCount++;
						}

					RectangleRD rectClipLegendBox = GetLegendBoxClippingRectangle(legendBox, false);
					if (rectClipLegendBox.Height > 0 && rectClipLegendBox.Width > 0)
					{
						RectangleRD rectOld = m_rd.GetClipRect();
						m_rd.SetClipRect(rectClipLegendBox);
						m_rd.DrawRotatedStringBatch(legendBoxBatchTextDrawItemList, false);
						m_rd.SetClipRect(rectOld);
					}
				}
			}

			// Restores flat shading, matching the switch to Gouraud at the start of the method.
			if (m_view3D.m_bUseFlatShading)
				m_rd.SetRenderState(RenderState.SHADEMODE, ExtensionsClass.ToRenderingShadeMode(ShadeMode.Flat));

			// The clip rectangle is cleared to empty, not restored to the value it had before the
			// call.
			m_rd.SetClipRect(RectangleRD.Empty);
			m_rd.EnableAntiAlias(true);
		}

		/// <summary>
		/// Updates the running maximum sizes for one legend group, given by series3DHeader and its
		/// header text rectangle rectGroupHeader. The caller is expected to pass the same ref
		/// variables for each series. Widths and title sizes only grow, but for non-surface groups
		/// iMaxItemHeight is overwritten with the header height instead of being compared. For
		/// surface groups with a visible surface scale, UpdateSurfaceScaleItemSize sets the width
		/// and may change rectGroupHeader, and the item height is built from the title, the scale
		/// and the palette text.
		/// </summary>
		internal static void LegendBoxItemDimensionUpdateCalculateMaxWidthHeight(LegendBox3D legendBox, LightningChart.TextRectangleGetter textWidthHeightGetter, bool bObtainScaleLegendBoxMinWidthMinHeightOnly, ref float fMaxItemWidth, ref int iMaxItemHeight, ref int iMaxTitleWidth, ref int iMaxTitleHeight, ref int iMaxLowerValueTextWidth, ref int iMaxUpperValueTextWidth, ref int iMaxStepValueTextWidth, ref int iMaxHeightForPaletteSegment, SeriesBase3D series3DHeader, ref RectangleRD rectGroupHeader)
		{
			// The minimum item width starts at 4 and adds the checkbox size plus 4, the icon size
			// plus 4, and the widest title. For example, a checkbox of 12, an icon of 16 and a
			// title of 80 give 4 + 16 + 20 + 80 = 120.
			int iMinWidth = 4;
			bool bColumnLayout = legendBox.m_layout == LegendBoxLayout.VerticalRowSpan || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan;

			SeriesTitle3DBase seriesTitle3D = null;
			bool bShowIconOnThisGroup = true;
			LegendBoxSurfaces legendBoxSurfaces = null;
			ValueRangePalette surfaceChartPalette = null;
			string strScaleUnits = "";

			if (series3DHeader is PointLineSeries3D)
				seriesTitle3D = (series3DHeader as PointLineSeries3D).m_title;
			else if (series3DHeader is BarSeries3D)
				seriesTitle3D = (series3DHeader as BarSeries3D).m_title;
			else if (series3DHeader is SurfaceSeries3DBase)
			{
				SurfaceSeries3DBase surfaceSeries3D = series3DHeader as SurfaceSeries3DBase;

				seriesTitle3D = surfaceSeries3D.m_title;

				// legendBoxSurfaces is set only when the surface scale is visible. It is the
				// switch for all the surface-specific sizing below. bShowIconOnThisGroup comes
				// from the palette and decides whether the palette text height is added.
				if (legendBox.m_legendBoxSurfaceScale.m_bVisible)
					legendBoxSurfaces = legendBox.m_legendBoxSurfaceScale;
				surfaceChartPalette = surfaceSeries3D.m_palette;
				bShowIconOnThisGroup = LegendBoxSurfaceHelpers.DetectIfShowIconOnThisGroup(surfaceChartPalette);
			}

			if (seriesTitle3D != null)
			{
				if (legendBoxSurfaces != null)
				{
					// When the surface scale title is positioned on top, the header width and
					// height count as they are. For any other position they are swapped, so the
					// header's width is compared with the title height and its height with the
					// title width.
					if (legendBox.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
					{
						if (iMaxTitleWidth < rectGroupHeader.Width)
							iMaxTitleWidth = (int)rectGroupHeader.Width;
						if (iMaxTitleHeight < rectGroupHeader.Height)
							iMaxTitleHeight = (int)rectGroupHeader.Height;
					}
					else
					{
						if (iMaxTitleWidth < rectGroupHeader.Height)
							iMaxTitleWidth = (int)rectGroupHeader.Height;
						if (iMaxTitleHeight < rectGroupHeader.Width)
							iMaxTitleHeight = (int)rectGroupHeader.Width;
					}
				}
				else
				{
					if (iMaxTitleWidth < rectGroupHeader.Width)
						iMaxTitleWidth = (int)rectGroupHeader.Width;
					if (iMaxTitleHeight < rectGroupHeader.Height)
						iMaxTitleHeight = (int)rectGroupHeader.Height;
				}
			}

			// Palette value text sizes are updated for every group. The helper does nothing when
			// there is no palette or the palette has no steps.
			LightningChart.LegendBoxItemDimensionUpdateCalculateMaxWidthHeight_Helper(surfaceChartPalette, series3DHeader, textWidthHeightGetter, legendBox.m_fontValueText, ref iMaxLowerValueTextWidth, ref iMaxUpperValueTextWidth, ref iMaxStepValueTextWidth, ref iMaxHeightForPaletteSegment);

			if (bColumnLayout)
			{
				if (legendBoxSurfaces != null)
				{
					LegendBoxSurfaceHelpers.UpdateSurfaceScaleItemSize(legendBox, legendBoxSurfaces, bObtainScaleLegendBoxMinWidthMinHeightOnly, 4, textWidthHeightGetter, ref fMaxItemWidth, series3DHeader, surfaceChartPalette, strScaleUnits, ref rectGroupHeader);
				}
				else
				{
					if (legendBox.m_bShowCheckboxes)
						iMinWidth += legendBox.m_iCheckBoxSize + 4;

					if (legendBox.m_bShowIcons)
						iMinWidth += legendBox.m_iIconSize + 4;

					iMinWidth += iMaxTitleWidth;

					if (fMaxItemWidth < iMinWidth)
						fMaxItemWidth = iMinWidth;

					// This is a direct assignment, not a maximum, so for non-surface groups the
					// last group sized sets the height. Surface groups may still raise it below.
					iMaxItemHeight = (int)rectGroupHeader.Height;
				}
			}
			else
			{
				if (legendBoxSurfaces != null)
				{
					LegendBoxSurfaceHelpers.UpdateSurfaceScaleItemSize(legendBox, legendBoxSurfaces, bObtainScaleLegendBoxMinWidthMinHeightOnly, 4, textWidthHeightGetter, ref fMaxItemWidth, series3DHeader, surfaceChartPalette, strScaleUnits, ref rectGroupHeader);
				}
				else
				{
					if (legendBox.m_bShowCheckboxes)
						iMinWidth += legendBox.m_iCheckBoxSize + 4;

					// Unlike the column layout, the row layout leaves out the icon width when only
					// the minimum scale size is requested.
					if (legendBox.m_bShowIcons && !bObtainScaleLegendBoxMinWidthMinHeightOnly)
						iMinWidth += legendBox.m_iIconSize + 4;

					iMinWidth += iMaxTitleWidth;

					if (fMaxItemWidth < iMinWidth)
						fMaxItemWidth = iMinWidth;
					iMaxItemHeight = (int)rectGroupHeader.Height;
				}
			}

			if (legendBoxSurfaces != null)
			{
				// With the title on top, the height is 4 + title height + 4 + scale size + 4, plus
				// the palette text height when icons are shown. The scale size is m_iScaleSizeDim2
				// in column layout and m_iScaleSizeDim1 in row layout. For example, a title of 14,
				// a scale size of 40 and a segment height of 12 give 4 + 18 + 44 + 12 = 78.
				int legendBoxingSurfacesHeight = 4;//left over from padding

				if (legendBox.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
				{
					legendBoxingSurfacesHeight += iMaxTitleHeight + 4;
					if (legendBox.m_legendBoxSurfaceScale.m_bVisible)
					{
						if (bColumnLayout)
							legendBoxingSurfacesHeight += legendBoxSurfaces.m_iScaleSizeDim2 + 4;
						else
							legendBoxingSurfacesHeight += legendBoxSurfaces.m_iScaleSizeDim1 + 4;

						if (bShowIconOnThisGroup)
							legendBoxingSurfacesHeight += iMaxHeightForPaletteSegment;
					}
				}
				else
				{
					// With the title beside the scale, the height is 4, plus the segment height
					// and 4 when icons are shown, plus the larger of the scale size and the header
					// width, plus 4. For example, a segment of 12, a scale size of 60 and a header
					// width of 90 give 4 + 16 + 94 = 114.
					int sizeMostImportantScaleDim = 0;
					if (legendBox.m_legendBoxSurfaceScale.m_bVisible)
					{
						if (bColumnLayout)
							sizeMostImportantScaleDim = legendBoxSurfaces.m_iScaleSizeDim2;
						else
							sizeMostImportantScaleDim = legendBoxSurfaces.m_iScaleSizeDim1;

						if (bShowIconOnThisGroup)
							legendBoxingSurfacesHeight += iMaxHeightForPaletteSegment + 4;
					}

					if (sizeMostImportantScaleDim < rectGroupHeader.Width)
						legendBoxingSurfacesHeight += (int)rectGroupHeader.Width + 4;
					else
						legendBoxingSurfacesHeight += sizeMostImportantScaleDim + 4;
				}

				// The height never drops below the checkbox size plus 8, so the checkbox always
				// fits. For example, a checkbox of 12 gives a floor of 20.
				if (legendBoxingSurfacesHeight < legendBox.m_iCheckBoxSize + 4 + 4)
					legendBoxingSurfacesHeight = legendBox.m_iCheckBoxSize + 4 + 4;

				if (iMaxItemHeight < legendBoxingSurfacesHeight)
					iMaxItemHeight = legendBoxingSurfacesHeight;
			}
		}

		/// <summary>
		/// Measures palette value texts with the given measuring delegate: the lower range text
		/// (index -1), the text for the last step, and then the text for every step. Widths are
		/// tracked separately for lower, upper and step texts, while a single height maximum is
		/// shared by all of them. For example, 3 steps take five measurements: -1, 2, 0, 1 and 2.
		/// </summary>
		static void LegendBoxItemDimensionUpdateCalculateMaxWidthHeight_Helper(ValueRangePalette surfaceChartPalette, object seriesBase3D, LightningChart.TextRectangleGetter textWidthHeightGetter, SharedFont fontValueText, ref int iMaxLowerValueTextWidth, ref int iMaxUpperValueTextWidth, ref int iMaxStepValueTextWidth, ref int iMaxHeightForPaletteSegment)
		{
			if (surfaceChartPalette != null && surfaceChartPalette.m_listSteps.Count > 0)
			{
				string strValueText = LegendBoxSurfaceHelpers.GetScaleValueTextString(seriesBase3D, surfaceChartPalette, -1);//-1 for the lower range

				RectangleRD rect = textWidthHeightGetter.Invoke(strValueText, fontValueText);

				if (iMaxLowerValueTextWidth < rect.Width)
					iMaxLowerValueTextWidth = (int)rect.Width;
				if (iMaxHeightForPaletteSegment < rect.Height)
					iMaxHeightForPaletteSegment = (int)rect.Height;

				int legendBoxIconShapeCount = surfaceChartPalette.m_listSteps.Count;
				if (0 < legendBoxIconShapeCount)
				{//upper range
					strValueText = LegendBoxSurfaceHelpers.GetScaleValueTextString(seriesBase3D, surfaceChartPalette, legendBoxIconShapeCount - 1);
					rect = textWidthHeightGetter.Invoke(strValueText, fontValueText);

					if (iMaxUpperValueTextWidth < rect.Width)
						iMaxUpperValueTextWidth = (int)rect.Width;
					if (iMaxHeightForPaletteSegment < rect.Height)
						iMaxHeightForPaletteSegment = (int)rect.Height;

					for (int i = 0; i < legendBoxIconShapeCount; i++)
					{
						strValueText = LegendBoxSurfaceHelpers.GetScaleValueTextString(seriesBase3D, surfaceChartPalette, i);
						rect = textWidthHeightGetter.Invoke(strValueText, fontValueText);
						if (iMaxStepValueTextWidth < rect.Width)
							iMaxStepValueTextWidth = (int)rect.Width;
						if (iMaxHeightForPaletteSegment < rect.Height)
							iMaxHeightForPaletteSegment = (int)rect.Height;
					}
				}
			}
		}

		/// <summary>
		/// Returns a new Fill for one legend segment. With paletted styles, an empty or null step
		/// list gives a transparent solid fill. A discrete palette, a single step, or segment 0
		/// gives a solid fill with that step's color. Any other segment is a linear gradient from
		/// the previous step's color to this one. segmentIndex must be a valid index into the step
		/// list, and legendBoxUsedSharedPalette must not be null whenever that list has steps. Fill
		/// styles not handled below return the default Fill.
		/// </summary>
		static Fill CreateFillForLegendBox3D(SurfaceFillStyle fillStyle, ValueRangePalette legendBoxUsedSharedPalette, List<PaletteStep> listLegendBoxItemsUsedCompletePalette, ColorRD sectionColor, int segmentIndex, bool bColumnLayout, bool bReversed)
		{
			Fill fillLegendBox3D = new Fill((IChartNode)null);
			if (fillStyle == SurfaceFillStyle.PalettedByY || fillStyle == SurfaceFillStyle.PalettedByValue)
			{
				if (listLegendBoxItemsUsedCompletePalette == null || listLegendBoxItemsUsedCompletePalette.Count < 1)//this can be if the series uses a shared palette that has zero steps
				{
					fillLegendBox3D.m_color = ColorRD.Transparent;
					fillLegendBox3D.m_colorGradient = fillLegendBox3D.m_color;
					fillLegendBox3D.m_enumGradientFillType = GradientFill.Solid;
				}
				else if (legendBoxUsedSharedPalette.m_type == ValueRangePalette.Type.Discrete || listLegendBoxItemsUsedCompletePalette.Count < 2 || segmentIndex == 0)
				{
					fillLegendBox3D.m_color = listLegendBoxItemsUsedCompletePalette[segmentIndex].m_color;
					fillLegendBox3D.m_colorGradient = listLegendBoxItemsUsedCompletePalette[segmentIndex].m_color;
					fillLegendBox3D.m_enumGradientFillType = GradientFill.Solid;
				}
				else
				{
					// For example, with steps [blue, green, red] on a continuous palette, segment
					// 2 becomes a gradient from green to red. Its direction is 0 in column layout,
					// and 90, or 270 when reversed, in row layout.
					fillLegendBox3D.m_color = listLegendBoxItemsUsedCompletePalette[segmentIndex - 1].m_color;
					fillLegendBox3D.m_colorGradient = listLegendBoxItemsUsedCompletePalette[segmentIndex].m_color;

					if (bColumnLayout)
						fillLegendBox3D.m_dGradientDirection = 0;
					else
						fillLegendBox3D.m_dGradientDirection = ((bReversed) ? 270 : 90);

					fillLegendBox3D.m_enumGradientFillType = GradientFill.Linear;
				}

				fillLegendBox3D.m_enumStyle = RectFillStyle.ColorOnly;
			}
			else if (fillStyle == SurfaceFillStyle.Toned)
			{
				fillLegendBox3D.m_color = sectionColor;
				fillLegendBox3D.m_colorGradient = sectionColor;
				fillLegendBox3D.m_enumStyle = RectFillStyle.ColorOnly;
				fillLegendBox3D.m_enumGradientFillType = GradientFill.Solid;
			}
			else if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
			{
				// FromSurfacePoints gets a fixed red-to-violet gradient. Its direction is 90 in
				// column layout and 0 in row layout, the reverse of the paletted case.
				fillLegendBox3D.m_color = ColorRD.Red;
				fillLegendBox3D.m_colorGradient = ColorRD.Violet;

				if (bColumnLayout)
					fillLegendBox3D.m_dGradientDirection = 90;
				else
					fillLegendBox3D.m_dGradientDirection = 0;

				fillLegendBox3D.m_enumGradientFillType = GradientFill.Linear;
			}
			else if (fillStyle == SurfaceFillStyle.None)
			{
				fillLegendBox3D.m_enumStyle = RectFillStyle.None;
			}

			return fillLegendBox3D;
		}

		/// <summary>
		/// Draws one legend entry for a point-line or bar series. The icon and the checkbox are
		/// drawn right away under their own clip rectangles, while the title is only added to
		/// batchTextDrawItems. The title and checkbox rectangles are stored on the series, or set
		/// to Empty when clipping hides them. iBaseItemX and iBaseItemY give the title position,
		/// and the cast at the end requires a SeriesBase3D.
		/// </summary>
		void DrawSeriesItem3DForLegendBox(LegendBoxBase legendBoxBase, object series3D, string strTitle, ColorRD textColorLegendBox, SharedFont fontText, int iCheckBoxX, int iCheckBoxY, int iCheckBoxSize, int iLogoX, int iLogoY, int iLogoWidth, int iLogoHeight, int iBaseItemX, int iBaseItemY, bool bDrawCheckBox, ref List<BatchTextDrawItem> batchTextDrawItems)
		{
			if (legendBoxBase.m_bShowIcons)
			{
				bool bDrawIcon = false;
				// Icon draw data is cached on the series, and its position is fixed when the data
				// is made. It is rebuilt when it is missing, when m_bIconsChanged is set, and
				// every time either scroll bar is not hidden.
				if (legendBoxBase.m_horizontalScrollBar != null && legendBoxBase.m_horizontalScrollBar.m_visibility != SeriesScrollBarBase.ScrollBarVisibility.Hidden)
					bDrawIcon = true;

				if (legendBoxBase.m_verticalScrollBar != null && legendBoxBase.m_verticalScrollBar.m_visibility != SeriesScrollBarBase.ScrollBarVisibility.Hidden)
					bDrawIcon = true;

				if (series3D is SeriesBase3D)
				{
					SeriesBase3D seriesBase3D = series3D as SeriesBase3D;

					if (series3D is BarSeries3D)
					{
						if ((seriesBase3D.m_barShapeDrawData == null || legendBoxBase.m_bIconsChanged) || bDrawIcon)
						{
							// The old draw data is disposed before the new one is assigned, so
							// each series holds only one live bar icon at a time.
							DrawData.Dispose(seriesBase3D.m_barShapeDrawData);
							seriesBase3D.m_barShapeDrawData = m_rd.Make3DBarShape2DDrawData(new PointFloat(iLogoX + iLogoWidth / 2f, iLogoY), new SizeFloat(iLogoWidth, iLogoHeight), (series3D as BarSeries3D).m_shape, seriesBase3D.m_material.m_colors.m_diffuseColor);
						}

						RectangleRD rectangleLegendItem = new RectangleRD(iLogoX, iLogoY - iLogoWidth / 2, iLogoWidth, iLogoHeight);

						// CreateDrawData_GetClippingRectangle returns false when nothing of the
						// rectangle is visible, and in that case the icon is skipped. The ref
						// rectangle it returns is the one used as the clip while drawing.
						if (CreateDrawData_GetClippingRectangle(legendBoxBase, ref rectangleLegendItem, false))
						{
							RectangleRD rectOld = m_rd.GetClipRect();

							m_rd.SetClipRect(rectangleLegendItem);
							m_rd.DrawWithDrawData(seriesBase3D.m_barShapeDrawData);

							m_rd.SetClipRect(rectOld);
						}
					}
					else if (series3D is PointLineSeries3D)
					{
						PointLineSeries3D pointLineSeries3D = series3D as PointLineSeries3D;

						if (pointLineSeries3D.m_bPointsVisible)
						{
							// Point and line icons are independent: a series showing both points
							// and lines gets both drawn over the same icon area.
							if ((pointLineSeries3D.m_pointShapeDrawData == null || legendBoxBase.m_bIconsChanged) || bDrawIcon)
							{
								DrawData.Dispose(pointLineSeries3D.m_pointShapeDrawData);
								pointLineSeries3D.m_pointShapeDrawData = m_rd.MakeShapeDrawData(new PointFloat(iLogoX + iLogoWidth / 2, iLogoY), iLogoWidth, iLogoHeight, pointLineSeries3D.m_pointStyle.m_shape, pointLineSeries3D.m_material.m_colors.m_diffuseColor);
							}

							RectangleRD rectangleLegendItem = new RectangleRD(iLogoX, iLogoY - iLogoWidth / 2, iLogoWidth, iLogoHeight);

							if (CreateDrawData_GetClippingRectangle(legendBoxBase, ref rectangleLegendItem, false))
							{
								RectangleRD rectOld = m_rd.GetClipRect();

								m_rd.SetClipRect(rectangleLegendItem);
								m_rd.DrawWithDrawData(pointLineSeries3D.m_pointShapeDrawData);

								m_rd.SetClipRect(rectOld);
							}
						}

						if (pointLineSeries3D.m_bLineVisible)
						{
							if ((pointLineSeries3D.m_legendLineDrawData == null || legendBoxBase.m_bIconsChanged) || bDrawIcon)
							{
								DrawData.DisposeAndNull(ref pointLineSeries3D.m_legendLineDrawData);
								pointLineSeries3D.m_legendLineDrawData = m_rd.MakeLegendIconLineDrawData(iLogoWidth, new PointFloat[] { new PointFloat(iLogoX, iLogoY), new PointFloat(iLogoX + iLogoWidth, iLogoY) }, false, (float)pointLineSeries3D.m_lineStyle.m_dWidth, pointLineSeries3D.m_lineStyle.m_enumPattern, pointLineSeries3D.m_lineStyle.m_enumAntiAliasing, pointLineSeries3D.m_lineStyle.m_color, LegendIconLineJointMitering, true, false);
							}

							RectangleRD rectangleLegendItem = new RectangleRD(iLogoX, iLogoY - iLogoWidth / 2, iLogoWidth, iLogoHeight);

							if (CreateDrawData_GetClippingRectangle(legendBoxBase, ref rectangleLegendItem, false))
							{
								RectangleRD rectOld = m_rd.GetClipRect();

								m_rd.SetClipRect(rectangleLegendItem);
								m_rd.DrawWithDrawData(pointLineSeries3D.m_legendLineDrawData);

								m_rd.SetClipRect(rectOld);
							}
						}
					}
				}
			}

			SeriesBase3D seriesBase3DUpdate = series3D as SeriesBase3D;

			// The title size is measured only while the stored rectangle is Empty. After that,
			// only its X and Y are moved to the new base position.
			if (seriesBase3DUpdate.m_RectLegendItem.Title == RectangleRD.Empty)
				seriesBase3DUpdate.m_RectLegendItem.Title = rdxnq.Invoke(strTitle, fontText);

			seriesBase3DUpdate.m_RectLegendItem.Title.X = iBaseItemX;
			seriesBase3DUpdate.m_RectLegendItem.Title.Y = iBaseItemY;

			RectangleRD titleTextRect = RectangleRD.Empty;

			// The highlight color is used while the series is highlighted, or while the mouse is
			// over it if m_bHighlightSeriesWhenMouseOverTitle is set.
			if ((seriesBase3DUpdate.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBoxBase.m_bHighlightSeriesWhenMouseOverTitle) || seriesBase3DUpdate.IsHighlighted())
				textColorLegendBox = legendBoxBase.m_colorHighlightedTitle;

			//needs to be calculated again
			RectangleRD sizetextPrint = rdxnq.Invoke(strTitle, fontText);
			// This is the full text size at the base position. It is compared with the clipped
			// width below.
			var rect = new RectangleRD(iBaseItemX, iBaseItemY, sizetextPrint.Width, sizetextPrint.Height);

			if (CreateDrawData_GetClippingRectangle(legendBoxBase, ref rect, false))
			{
				// When clipping leaves less width than the text needs,
				// RoundAndCutIfTookTooMuchSpace shortens strTitle so that what is batched fits.
				if (rect.Width < sizetextPrint.Width)
					RoundAndCutIfTookTooMuchSpace(ref strTitle, fontText, rdxnq, ref rect, iBaseItemX);

				batchTextDrawItems.Add(new BatchTextDrawItem(legendBoxBase, null, strTitle, new PointFloat(iBaseItemX, iBaseItemY), fontText, textColorLegendBox, LegendItemTextAlignment, LegendItemTextAlignment, 0, ref titleTextRect));
				// The stored title rectangle is cut to whole pixels by the int casts; for example,
				// a width of 10.7 becomes 10.
				seriesBase3DUpdate.m_RectLegendItem.Title = new RectangleRD((float)(int)rect.X, (float)(int)rect.Y, (float)(int)rect.Width, (float)(int)rect.Height);

			}
			else
			{
				// A fully clipped title gets an Empty rectangle, so no rectangle from an earlier
				// pass is left behind.
				seriesBase3DUpdate.m_RectLegendItem.Title = RectangleRD.Empty;
			}

			if (bDrawCheckBox)
			{
				// The checkbox shows as checked only when the series is visible. It stays
				// unchecked if the object is not a SeriesBase3D.
				bool activeStatus = false;
				SeriesBase3D seriesForCheckBox = series3D as SeriesBase3D;

				RectangleRD rect2D = new RectangleRD(iCheckBoxX, iCheckBoxY, iCheckBoxSize, iCheckBoxSize);

				if (CreateDrawData_GetClippingRectangle(legendBoxBase, ref rect2D, false))
				{
					if (seriesForCheckBox != null)
					{
						activeStatus = seriesForCheckBox.m_bVisible;
						seriesForCheckBox.m_RectLegendItem.CheckBox = new RectangleRD((float)(int)rect2D.X, (float)(int)rect2D.Y, (float)(int)rect2D.Width, (float)(int)rect2D.Height);
					}

					RectangleRD rectOld = m_rd.GetClipRect();
					m_rd.SetClipRect(rect2D);
					// The border color comes from legendBoxBase, while the fill and check mark
					// colors are always read from the view's 3D legend box.
					m_rd.DrawCheckBox(iCheckBoxX, iCheckBoxY, iCheckBoxSize, legendBoxBase.m_colorCheckBox, activeStatus, m_view3D.m_legendBox3D.m_colorCheckBoxFill, m_view3D.m_legendBox3D.m_colorCheckMark);
					m_rd.SetClipRect(rectOld);
				}
				else
				{
					// A checkbox that is fully clipped gets an Empty rectangle, so its position
					// from an earlier pass is not kept.
					if (seriesForCheckBox != null)
						seriesForCheckBox.m_RectLegendItem.CheckBox = RectangleRD.Empty;
				}
			}
		}
	}
}
