/*
 * Renders legend boxes and round-view decorations for the chart control. For the polar view,
 * DoDrawing turns the view's series and sectors into an ordered list of heading and entry rows and
 * lays them out row by row or column by column. For each entry it either draws a palette scale or
 * calls DrawLegendEntryText, which draws the icon, highlight colour, clipped text and checkbox,
 * and records their rectangles on the series or sector. Entry texts and axis titles from
 * TryDrawLabel are collected into BatchTextDrawItem lists for batch drawing. The other helpers
 * fill the round graph area, clipped to its circle by a stencil when needed, and draw the zoom
 * rubber bands, all through m_rd.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.SeriesRound;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region View Polar

        /// <summary>
        /// Draws the polar legend described by legend: the box first, then every row that fits in
        /// legend.m_iRows by legend.m_iColumns cells, then the batched texts. It returns without
        /// drawing when there is no renderer, no legend box or the box is hidden. Anti-aliasing is
        /// switched off for the whole legend; DrawLegendEntryText turns it on only around point
        /// symbols and off again.
        /// </summary>
        private void DoDrawing(LegendRenderInfo legend)
        {
            if (m_rd == null || m_viewPolar.m_legendBox == null || !m_viewPolar.m_legendBox.m_bVisible)
                return;

            m_rd.EnableAntiAlias(false);

            LegendBoxPolar legendBox = m_viewPolar.m_legendBox as LegendBoxPolar;

            // Base checkbox size is scaled by rdxmv and truncated to whole pixels, e.g. base 12
            // with rdxmv 1.25 gives 15.
            legendBox.m_iLegendBoxCheckBoxSize = (int)(legendBox.m_iLegendBoxCheckBoxSizeBase * rdxmv);

            if (legendBox != null)
                legendBox.PrepareCategorization(m_viewPolar);

            // Fixed vertical padding in pixels, passed to the box, heading and entry layout calls
            // so they all use the same value.
            int iVerticalPadding = 5;

            // Series in the user's order; the default categorization lists them, and the check
            // below uses them to decide whether there is anything to show.
            List<SeriesBasePolar> listSeries = m_viewPolar.GetUserOrderedSeriesList();

            DrawBox(legendBox, legend.m_iX, legend.m_iY, legend.m_iWidth, legend.m_iHeight, iVerticalPadding, false);

            // Draw series.
            if (listSeries.Count > 0 || (m_viewPolar.m_listSectors != null && m_viewPolar.m_listSectors.Count > 0)) // Don't draw if legend box has no items.
            {
                //Build the final list to be drawn.
                List<RowData> _finalList = new List<RowData>();
                // Two parallel lists: _finalList holds every row in display order, headings
                // included, while _finalListObjects holds only the series or sector of each
                // non-heading row. The n-th non-heading row of _finalList belongs to
                // _finalListObjects[n], which the drawing loops rely on through iEntryCounter.
                List<object> _finalListObjects = new List<object>();

                // SeriesType grouping: area series, then line series, then sectors, each group
                // preceded by its heading row only when the matching legend flag is set. Only
                // items with m_bShowInLegendBox become rows.
                if (legendBox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
                {
                    if (legend.m_bDrawAreaSeriesLabel)
                        _finalList.Add(new RowData(legendBox.m_strAreaSeriesLabel, RectangleRD.Empty, true));

                    foreach (AreaSeriesPolar series in m_viewPolar.m_listAreaSeriesPolar)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            _finalList.Add(new RowData(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                            _finalListObjects.Add(series);
                        }
                    }

                    if (legend.m_bDrawLineSeriesLabel)
                        _finalList.Add(new RowData(legendBox.m_strLineSeriesLabel, RectangleRD.Empty, true));

                    foreach (PointLineSeriesPolar series in m_viewPolar.m_listPolarLineSeries)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            _finalList.Add(new RowData(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                            _finalListObjects.Add(series);
                        }
                    }

                    if (legend.m_bDrawSectorLabel)
                        _finalList.Add(new RowData(legendBox.m_strSectorLabel, RectangleRD.Empty, true));

                    // The sector list may be null, so it is checked before each loop over it.
                    if (m_viewPolar.m_listSectors != null)
                    {
                        foreach (Sector series in m_viewPolar.m_listSectors)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                _finalList.Add(new RowData(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                _finalListObjects.Add(series);
                            }
                        }
                    }
                }
                else if (legendBox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                {
                    // Axes grouping: one heading row per polar axis carrying its title, followed
                    // by the series linked to it as Y axis and the sectors whose m_axisY is that
                    // axis. An axis with no listed items still gets its heading row.
                    foreach (AxisPolar axis in m_viewPolar.m_listAxesPolar)
                    {
                        // Add the label title.
                        _finalList.Add(new RowData(axis.m_title.m_strTitleText, RectangleRD.Empty, true));

                        // Loop all series and add those with the label.
                        foreach (SeriesBasePolar series in m_viewPolar.GetSeriesLinkedWithYAxis(axis))
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                _finalList.Add(new RowData(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                _finalListObjects.Add(series);
                            }
                        }

                        // Loop all sectors and add those with the label.
                        if (m_viewPolar.m_listSectors != null)
                        {
                            foreach (Sector series in m_viewPolar.m_listSectors)
                            {
                                if (series.m_axisY == axis && series.m_bShowInLegendBox)
                                {
                                    _finalList.Add(new RowData(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                    _finalListObjects.Add(series);
                                }
                            }
                        }
                    }
                }
                else
                {
                    //Series.
                    foreach (SeriesBasePolar series in listSeries)
                    {
                        // Default grouping: no heading rows, just the user-ordered series followed
                        // by the sectors.
                        if (series.m_bShowInLegendBox)
                        {
                            _finalList.Add(new RowData(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                            _finalListObjects.Add(series);
                        }
                    }

                    //Sectors.
                    if (m_viewPolar.m_listSectors != null)
                    {
                        foreach (Sector series in m_viewPolar.m_listSectors)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                _finalList.Add(new RowData(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                                _finalListObjects.Add(series);
                            }
                        }
                    }
                }

                // iEntryCounter indexes _finalListObjects and advances only on entry rows;
                // iLegendEntriesCount indexes _finalList and advances on every filled cell.
                int iEntryCounter = 0;
                int iLegendEntriesCount = 0;

                // Auto and HorizontalRowSpan fill cells row by row: with 2 columns, list rows 0
                // and 1 go to grid row 0, and list rows 2 and 3 to grid row 1.
                if (legendBox.m_layout == LegendBoxLayout.Auto ||
                  legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    //RowSpan && Auto.
                    int iHorizontalScrollBarValue = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    // Scroll bar positions shift each cell's position; a missing scroll bar counts
                    // as 0.
                    int iVerticalScrollBarValue = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;

                    // Texts are collected here rather than drawn per entry, then drawn together
                    // after the loops.
                    List<BatchTextDrawItem> listTexts = new List<BatchTextDrawItem>();

                    // Set by DrawLabel through its out parameter for heading rows and to true for
                    // entry rows; it decides whether iEntryCounter advances. Here it is declared
                    // outside the loops, unlike in the column-major branch.
                    bool isSeries = false;

                    for (int r = 0; r < legend.m_iRows; r++)
                    {
                        for (int c = 0; c < legend.m_iColumns; c++)
                        {
                            // All rows are placed. This leaves only the inner loop, so each
                            // remaining pass of the outer loop breaks at once. Rows beyond m_iRows
                            // times m_iColumns are never drawn.
                            if (iLegendEntriesCount >= _finalList.Count)
                                break;

                            if ((_finalList[iLegendEntriesCount]).m_bLabel)
                            {
                                DrawLabel(legendBox, legend.m_iX, legend.m_iY,
                                  c, r,
                                  legend.m_iColumnWidth,
                                  legend.m_iRowHeight,
                                  iHorizontalScrollBarValue, iVerticalScrollBarValue,
                                  iVerticalPadding,
                                  legend.m_iLabelOffset,
                                  legendBox.m_iLabelPadding,
                                  _finalList,
                                  iLegendEntriesCount,
                                  out isSeries,
                                  listTexts);
                            }
                            else
                            {
                                isSeries = true;

                                // Text colour for the entry: the legend box border colour by
                                // default, or the title colour of the series or sector when
                                // m_bUseSeriesTitlesColors is set. It is passed to
                                // DrawLegendEntryText as fontColor.
                                ColorRD border = legendBox.m_borderColor;
                                object entry = _finalListObjects[iEntryCounter];

                                if (legendBox.m_bUseSeriesTitlesColors)
                                {
                                  SeriesBasePolar seriesPolar = entry as SeriesBasePolar;
                                  if (seriesPolar != null)
                                  {
                                     border = seriesPolar.m_title.m_titleColor;
                                  }
                                  else
                                  {
                                     Sector sector = entry as Sector;
                                     if (sector != null)
                                     {
                                         border = sector.m_title.m_titleColor;
                                     }
                                  }
                                }

                                // A point-line series coloured from a non-empty palette with any
                                // style other than Solid is shown as a spectrum scale instead of
                                // an icon and text.
                                PointLineSeriesPolar plsp = entry as PointLineSeriesPolar;
                                bool hasPlspPalette = plsp != null && plsp.m_ColorStyle != PointColoringStyle.Solid && plsp.m_palette != null && 0 < plsp.m_palette.m_listItems.Count;

                            int iTextX, iTextY, iCheckBoxX, iCheckBoxY, iSymbolX, iSymbolY, iScaleX, iScaleY;
                                // Computes the text, checkbox, symbol and scale positions for cell
                                // (r, c), with vertical centring off in this layout;
                                // legend.m_iSpectrumScaleMinHeight is passed by ref and may be
                                // changed.
                                DrawLegendEntry(legendBox, legend.m_iX, legend.m_iY, iVerticalPadding, iHorizontalScrollBarValue, iVerticalScrollBarValue, r, c, legend.m_iRowHeight, legend.m_iColumnWidth, legend.m_iLeftRightPadding, legend.m_iTopBottomPadding, false, out iTextX, out iTextY, out iCheckBoxX, out iCheckBoxY, out iSymbolX, out iSymbolY, out iScaleX, out iScaleY, ref legend.m_iSpectrumScaleMinHeight);

                                if (hasPlspPalette)
                                {
                                    // The scale is drawn from the series' palette, title and units
                                    // text, and it adds its texts to listTexts. The min-height and
                                    // min and max X fields of legend are passed by ref and may be
                                    // updated by the call.
                                    DrawSpectrumScale(iScaleX, iScaleY, iCheckBoxX, iCheckBoxY, plsp, legend.m_font, plsp.m_bVisible, plsp.m_bShowInLegendBox, 0, ColorRD.Transparent, SurfaceFillStyle.PalettedByValue, plsp.m_title, plsp.m_palette, plsp.m_strUnitsText, 4, legend.m_iSpectrumTextPadding, ref legend.m_iSpectrumScaleMinHeight, ref legend.m_iSpectrumScaleMinX, ref legend.m_iSpectrumScaleMaxX, _finalList, listTexts, legendBox);
                                }
                                else
                                    DrawLegendEntryText(m_viewPolar.m_legendBox, _finalListObjects[iEntryCounter], _finalList[iLegendEntriesCount].m_strText, border, legend.m_font, iCheckBoxX, iCheckBoxY, legendBox.m_iLegendBoxCheckBoxSize, iSymbolX, iSymbolY, legendBox.m_iSymbolWidth, legendBox.m_iSymbolHeight, iTextX, iTextY, legendBox.m_bShowCheckboxes, ref listTexts);
                            }

                            // Heading rows have no object, so only entry rows move the object
                            // index forward.
                            if (isSeries)
                                iEntryCounter++;

                            iLegendEntriesCount++;
                        }
                    }

                    // All collected texts are drawn clipped to the legend's scroll panel and
                    // skipped when that area is empty. The renderer's previous clip rectangle is
                    // restored afterwards.
                    RectangleRD clipGroupRect = GetClipRect_LegendScrollPanel(legendBox, false);

                    if (clipGroupRect.Height > 0 && clipGroupRect.Width > 0)
                    {
                        RectangleRD clipRectangle = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipGroupRect);
                        m_rd.DrawRotatedStringBatch(listTexts, false);
                        m_rd.SetClipRect(clipRectangle);
                    }
                }
                //Vertical -> column span.
                else if (legendBox.m_layout == LegendBoxLayout.Vertical ||
                  legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // Vertical and VerticalColumnSpan fill cells column by column: with 3 rows,
                    // list rows 0 to 2 go down column 0 and rows 3 to 5 down column 1.
                    int iHorizontalScrollBarValue = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int iVerticalScrollBarValue = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;

                    List<BatchTextDrawItem> listTexts = new List<BatchTextDrawItem>();

                    for (int c = 0; c < legend.m_iColumns; c++)
                    {
                        for (int r = 0; r < legend.m_iRows; r++)
                        {
                            if (iLegendEntriesCount >= _finalList.Count)
                                break;

                            // Reset for every cell, so a heading row's result does not carry over
                            // into the next cell.
                            bool isSeries = false;

                            if ((_finalList[iLegendEntriesCount]).m_bLabel)
                            {
                                DrawLabel(legendBox, legend.m_iX, legend.m_iY,
                                  c, r,
                                  legend.m_iColumnWidth,
                                  legend.m_iRowHeight,
                                  iHorizontalScrollBarValue, iVerticalScrollBarValue,
                                  iVerticalPadding,
                                  legend.m_iLabelOffset,
                                  legendBox.m_iLabelPadding,
                                  _finalList,
                                  iLegendEntriesCount,
                                  out isSeries,
                                  listTexts);
                            }
                            else
                            {
                                isSeries = true;

                                ColorRD border = legendBox.m_borderColor;
                                object entry = _finalListObjects[iEntryCounter];

                                if (legendBox.m_bUseSeriesTitlesColors)
                                {
                                  SeriesBasePolar seriesPolar = entry as SeriesBasePolar;
                                  if (seriesPolar != null)
                                  {
                                     border = seriesPolar.m_title.m_titleColor;
                                  }
                                  else
                                  {
                                     Sector sector = entry as Sector;
                                     if (sector != null)
                                     {
                                         border = sector.m_title.m_titleColor;
                                     }
                                  }
                                }

                                PointLineSeriesPolar plsp = entry as PointLineSeriesPolar;
                                bool hasPlspPalette = plsp != null && plsp.m_ColorStyle != PointColoringStyle.Solid && plsp.m_palette != null && 0 < plsp.m_palette.m_listItems.Count;

                            int iTextX, iTextY, iCheckBoxX, iCheckBoxY, iSymbolX, iSymbolY, iScaleX, iScaleY;
                                // Same role as in the row-major branch, but this vertical variant
                                // receives legend.m_bCenterContentY for vertical centring.
                                DrawLegendEntryVertical(legendBox, legend.m_iX, legend.m_iY, iVerticalPadding, iHorizontalScrollBarValue, iVerticalScrollBarValue, r, c, legend.m_iRowHeight, legend.m_iColumnWidth, legend.m_iLeftRightPadding, legend.m_iTopBottomPadding, legend.m_bCenterContentY, out iTextX, out iTextY, out iCheckBoxX, out iCheckBoxY, out iSymbolX, out iSymbolY, out iScaleX, out iScaleY, ref legend.m_iSpectrumScaleMinHeight);

                                if (hasPlspPalette)
                                {
                                    // Vertical form of the spectrum scale; it also receives
                                    // legend.m_iColoringWidth and updates the same by-ref legend
                                    // fields.
                                    DrawSpectrumScaleVertical(iScaleX, iScaleY, plsp, legend.m_font, legend.m_iColoringWidth, false, iCheckBoxX, iCheckBoxY, plsp.m_bVisible, plsp.m_bShowInLegendBox, 0, ColorRD.Transparent, SurfaceFillStyle.PalettedByValue, plsp.m_title, plsp.m_palette, plsp.m_strUnitsText, 4, legend.m_iSpectrumTextPadding, ref legend.m_iSpectrumScaleMinHeight, ref legend.m_iSpectrumScaleMinX, ref legend.m_iSpectrumScaleMaxX, _finalList, listTexts, legendBox);
                                }
                                else
                                    DrawLegendEntryText(m_viewPolar.m_legendBox, _finalListObjects[iEntryCounter], _finalList[iLegendEntriesCount].m_strText, border, legend.m_font, iCheckBoxX, iCheckBoxY, legendBox.m_iLegendBoxCheckBoxSize, iSymbolX, iSymbolY, legendBox.m_iSymbolWidth, legendBox.m_iSymbolHeight, iTextX, iTextY, legendBox.m_bShowCheckboxes, ref listTexts);
                            }

                            if (isSeries)
                                iEntryCounter++;

                            iLegendEntriesCount++;
                        }
                    }

                    // Same batched, clipped text drawing as in the row-major branch.
                    RectangleRD clipGroupRect = GetClipRect_LegendScrollPanel(legendBox, false);

                    if (clipGroupRect.Height > 0 && clipGroupRect.Width > 0)
                    {
                        RectangleRD clipRectangle = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipGroupRect);
                        m_rd.DrawRotatedStringBatch(listTexts, false);
                        m_rd.SetClipRect(clipRectangle);
                    }
                }
            }

            // Restore clip rectangle.
            m_rd.SetClipRect(RectangleRD.Empty);
        }
        #endregion

        #region Rendering

        /// <summary>
        /// Draws the zoom rubber bands of a round view, and only in the ZoomingRectangle
        /// interactivity mode. The zoom-in band is drawn when its rectangle is set: optional fill
        /// first, then the handle draw data on top. With a right-to-left zoom action configured and
        /// a zoom-out rectangle set, the zoom-out fill is drawn, followed by both handle draw data
        /// objects.
        /// </summary>
        private void DrawInteractiveROIHandles(ViewRoundBase view)
        {
            if (view.m_eAxisInteractivityMode == Views.View2D.AxisInteractivityMode.ZoomingRectangle)
            {
                ZoomPanOptionsRound zoomPanOptions = view.GetZoomPanOptions();

                // Draw rubber band.
                if (view.m_rectInteractiveROIHandle != RectangleRD.Empty)
                {
                    if (zoomPanOptions.m_zoomRectFill.m_enumStyle != RectFillStyle.None)
                        DrawFillRectangle(view.m_rectInteractiveROIHandle, zoomPanOptions.m_zoomRectFill, false, RectangleRD.Empty);

                    m_rd.DrawWithDrawData(view.m_drawInteractiveROIHandle);
                }

                if (zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomAction.None)
                {
                    if (view.m_rectInteractiveROIHandleZoomOut != RectangleRD.Empty)
                    {
                        if (zoomPanOptions.m_zoomOutRectFill.m_enumStyle != RectFillStyle.None)
                            DrawFillRectangle(view.m_rectInteractiveROIHandleZoomOut, zoomPanOptions.m_zoomOutRectFill, false, RectangleRD.Empty);

                        m_rd.DrawWithDrawData(view.m_drawInteractiveROIHandle);
                        m_rd.DrawWithDrawData(view.m_drawInteractiveROIHandleZoomOut);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the round graph area with view.m_fillGraph; nothing is drawn when that fill is
        /// null or its style is None.
        /// </summary>
        private void FillGraph(ViewRoundBase view)
        {
            if (view.m_fillGraph == null || view.m_fillGraph.m_enumStyle == RectFillStyle.None)
                return;

            PointFloat center = view.GraphCenter;
            float sizePixels = view.GraphSize;
            // Without a stencil, the corners of the bounding-square fill would be drawn outside
            // the circle. The stencil is skipped only when the rectangle from (0, 0) to (rdxkc,
            // rdxkb) already lies inside the graph circle.
            bool needsStencil = !MathRoutines.IsRectangleInsideEllipse(new PointFloat[] { new PointFloat(0, 0), new PointFloat(rdxkc, 0), new PointFloat(rdxkc, rdxkb), new PointFloat(0, rdxkb) }, center, sizePixels / 2.0f);

            if (needsStencil)
                EnableCircleStencil(new PointFloat(center.X, center.Y), sizePixels / 2.0f, 0, Math.PI * 2);

            // Square bounding the circle: e.g. centre (300, 200) and size 400 give a 400 by 400
            // rectangle starting at (100, 0).
            RectangleRD graphRect = new RectangleRD(center.X - sizePixels / 2.0f, center.Y - sizePixels / 2.0f, sizePixels, sizePixels);

            DrawFillRectangle(graphRect, view.m_fillGraph, false, view.m_bitmapFillClippingRect);

            // The stencil is switched off again so that later drawing is not limited to the
            // circle.
            if (needsStencil)
                m_rd.DisableStencil();
        }

        /// <summary>
        /// Builds the batch text item for an axis title of a round view. It appends the shadow
        /// items and then the item itself to batchBuffer, and returns the item for hit testing. The
        /// title is placed on a ray from center at axisAngle (radians) beyond the major tick marks,
        /// and rotated to follow the axis while staying upright.
        /// </summary>
        private BatchTextDrawItem TryDrawLabel(ViewRoundBase pieView, AxisRoundBase axis, RoundAxisTitle labelObject, PointFloat center, double sizePixels, double axisAngle, double majorMarkLength, ref List<BatchTextDrawItem> batchBuffer)
        {
            Alignment ALIGN = Alignment.Center;
            Alignment VALIGN = Alignment.Center;

            //Initial position.
            float labelPosX = center.X;
            float labelPosY = center.Y;

            //Adjust Y-position so that the text starts right next to the chart.
            int halfLabelsLineHeight = 0;
            //Adjust position based on the requested text alignment.
            switch (labelObject.m_enumVertAlign)
            {
                // Top moves the title up by m_iDistanceFromAxis and Bottom moves it down; other
                // values leave it on the ray. halfLabelsLineHeight is 0, so only the distance
                // counts.
                case AlignmentVertical.Top:
                    labelPosY -= halfLabelsLineHeight + labelObject.m_iDistanceFromAxis;
                    break;
                case AlignmentVertical.Bottom:
                    labelPosY += halfLabelsLineHeight + labelObject.m_iDistanceFromAxis;
                    break;
                default: break;
            }

            // Adjust position by given offset.
            int ticksLength = (int)(majorMarkLength * sizePixels / 200.0);
            // majorMarkLength is treated as a percentage of the radius: ticksLength =
            // majorMarkLength * sizePixels / 200. With sizePixels 400 and majorMarkLength 10, the
            // ticks take 20 px, leaving 180 px of the 200 px radius.
            int remainingGraphSize = (int)(sizePixels / 2.0 - ticksLength);

            // Offset beyond the tick ends, using integer division: 50 percent of 180 px plus 5 px
            // gives 95, so the title sits 20 + 95 = 115 px from the centre before rotation.
            int offset = labelObject.m_iRadialOffsetPercentage * remainingGraphSize / 100 + labelObject.m_iRadialOffsetPixels;

            labelPosX += ticksLength + offset;

            double labelAngle = axisAngle;

            PointFloat position = new PointFloat(labelPosX, labelPosY);

            // The point, which so far lies to the right of center along +X, is rotated about
            // center by axisAngle.
            AxisRoundBase.RotatePointArroundOrigo(center, ref position, axisAngle);
            //Convert back to degrees.
            labelAngle = MathRoutines.RadiansAsDegrees(labelAngle);
            // A reversed axis subtracts the title's own m_dAngle instead of adding it.
            if (axis.m_bReversed)
                labelAngle -= labelObject.m_dAngle;
            else
                labelAngle += labelObject.m_dAngle;

            // Adding 1800 (five full turns) keeps the modulo result non-negative for angles down
            // to -1800 degrees, giving a value in [0, 360).
            labelAngle = (labelAngle + 1800) % 360;

            // Angles strictly between 90 and 270 would draw the text upside down, so they are
            // turned by 180: an axis at 180 degrees gives 0, and one at 120 gives 300.
            if (labelAngle > 90 && labelAngle < 270)
                labelAngle = (labelAngle + 180) % 360;

            // The rotated position is truncated to whole pixels.
            labelPosX = (int)position.X;
            labelPosY = (int)position.Y;

            PointFloat axisLabelPos = new PointFloat(labelPosX, labelPosY);
            // A position override replaces the computed point but keeps the computed angle.
            if (labelObject.m_bUseTextPositionOverride)
            {
                axisLabelPos = axis.GetTitlePixelPos(labelObject);
            }

            BatchTextDrawItem drawItem = new BatchTextDrawItem(labelObject, labelObject, labelObject.m_strTitleText, axisLabelPos, labelObject.m_titleFont, labelObject.m_titleColor, VALIGN, ALIGN, labelAngle, ref labelObject.m_drawText);

            // The mouse highlight colour applies only while this title is the view's interactive
            // object and highlighting is enabled for it.
            if (pieView.m_interactiveROI.m_object == (object)labelObject && labelObject.m_mouseHighlight != ObjectMouseHighlightMode.None)
            {
                drawItem.m_color = ChartObjectMouseHighlight(labelObject);
            }

            // Add label shadow text first.
            batchBuffer.AddRange(labelObject.m_shadow.GetBatchShadowListRotated(drawItem));
            // Add label text.
            batchBuffer.Add(drawItem);

            // Provide draw data for hit test.
            return drawItem;
        }

        /// <summary>
        /// Draws one legend entry of a round view: the icon (area rectangle, line, point symbol or
        /// sector fill), the text with highlight colour and ellipsis, and the checkbox, each
        /// clipped to the legend scroll panel. It records the resulting text and checkbox
        /// rectangles on the series or sector in m_autolaidLegendLine. Texts are appended to
        /// batchBuffer and not drawn here. x, y, width and height describe the symbol cell, with y
        /// as its vertical centre.
        /// </summary>
        private void DrawLegendEntryText(LegendBoxBase legendBox,
                                      object seriesPts,
                                      string text,
                                      ColorRD fontColor,
                                      SharedFont font,
                                      int iXCheckbox,
                                      int iYCheckbox,
                                      int iLegendBoxCheckBoxSize,
                                      int x,
                                      int y,
                                      int width,
                                      int height,
                                      int iXText,
                                      int iYText,
                                      bool checkboxVisible,
                                      ref List<BatchTextDrawItem> batchBuffer)
        {
            ViewRoundBase view = null;
            // Nothing is drawn unless rdxiy is a ViewRoundBase; the icon and checkbox settings are
            // read from that view's legend box.
            if (!(rdxiy is ViewRoundBase))
                return;
            view = rdxiy as ViewRoundBase;

            // Draw icon(line/point/area series).
            if (view.m_legendBox.m_bShowIcons)
            {
                // When either scroll bar exists and is not disabled, icon draw data is rebuilt on
                // every call instead of reusing the cached data.
                bool hasClipRectFromScrolling = false;

                if (legendBox.m_horizontalScrollBar != null &&
                    legendBox.m_horizontalScrollBar.m_eState != ScrollBarState.Disabled)
                    hasClipRectFromScrolling = true;

                if (legendBox.m_verticalScrollBar != null &&
                    legendBox.m_verticalScrollBar.m_eState != ScrollBarState.Disabled)
                    hasClipRectFromScrolling = true;

                if (seriesPts is SeriesBaseRound)
                {
                    SeriesBaseRound series = seriesPts as SeriesBaseRound;

                    if (seriesPts is AreaSeriesPolar)
                    {
                        // Area icon draw data is cached on the series in m_drawLegendBoxArea and
                        // rebuilt when it is missing, when m_bUseRectangleCutMethod is on, or when
                        // scrolling is active.
                        if ((series.m_drawLegendBoxArea == null || view.m_legendBox.m_bUseRectangleCutMethod) | hasClipRectFromScrolling)
                            m_rd.MakeRectangle(new PointFloat(.5f, .5f), //.Offset is .5, because when rects are snapped to pixelgrid, lines have issues.
                                new PointFloat(x + width / 2, y), width, height,
                                (float)0, (seriesPts as AreaSeriesPolar).boxFill, (seriesPts as AreaSeriesPolar).boxFill, ref series.m_drawLegendBoxArea);

                        // Symbol cell spans x to x + width and is centred on y; e.g. x 10, y 50,
                        // width 20, height 12 gives (10, 44, 20, 12). It is passed by ref to
                        // GetClipRect_LegendScrollPanel, and drawing happens only when that
                        // returns true, using the returned rect as the clip.
                        RectangleRD rect = new RectangleRD((float)(x), (float)(y - height / 2), (float)width, (float)height);


                        if (GetClipRect_LegendScrollPanel(legendBox, ref rect, false))
                        {
                            RectangleRD clipRectangle = m_rd.GetClipRect();

                            m_rd.SetClipRect(rect);
                            m_rd.DrawWithDrawData(series.m_drawLegendBoxArea);
                            m_rd.SetClipRect(clipRectangle);
                        }
                    }

                    // The line icon is a horizontal segment across the symbol width at y, drawn in
                    // the series' line style; the old draw data is disposed before a new one
                    // replaces it.
                    if (series.m_bLineVisible)
                    {
                        if ((series.m_drawLine == null || view.m_legendBox.m_bUseRectangleCutMethod) | hasClipRectFromScrolling)
                        {
                            Arction.RenderingEngine.DrawData.DisposeAndNull(ref series.m_drawLine);
                            series.m_drawLine = m_rd.MakeLineDrawData(new PointFloat[] { new PointFloat(x, y), new PointFloat(x + width, y) }, false, (float)series.m_lineStyle.m_dWidth, series.m_lineStyle.m_enumPattern, series.m_lineStyle.m_iPatternScale, series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.m_color.ToArgb(), LineJointMitering.Round, true, false);
                        }
                        RectangleRD rect = new RectangleRD((float)(x), (float)(y - height / 2), (float)width, (float)height);

                        if (GetClipRect_LegendScrollPanel(legendBox, ref rect, false))
                        {
                            RectangleRD clipRectangle = m_rd.GetClipRect();

                            m_rd.SetClipRect(rect);
                            m_rd.DrawWithDrawData(series.m_drawLine);
                            m_rd.SetClipRect(clipRectangle);
                        }
                    }

                    if (series.m_bPointsVisible)
                    {
                        // A bitmap point shape needs a texture, which is created when no ID is set
                        // yet or the renderer reports the old one as disposed.
                        if (series.m_pointStyle.m_enumShape == Shape.Bitmap)
                        {
                            if (series.m_pointStyle.m_iDrawTextureID < 0 || m_rd.IsTextureDisposed(series.m_pointStyle.m_iDrawTextureID))
                                series.m_pointStyle.m_iDrawTextureID = m_rd.CreateTexture(series.m_pointStyle.m_bitmapFill, series.m_pointStyle.m_iBitmapAlphaLevel);
                        }

                        if ((series.m_drawPoints == null || view.m_legendBox.m_bUseRectangleCutMethod) | hasClipRectFromScrolling)
                        {
                            // The point style size is set to two thirds of the symbol cell only
                            // while the icon is built, then restored so the series' own points
                            // keep their size: a 30 by 12 cell gives a 20 by 8 symbol.
                            float w = (float)series.m_pointStyle.m_dWidth;
                            float h = (float)series.m_pointStyle.m_dHeight;
                            series.m_pointStyle.m_dWidth = 2.0 * width / 3.0;
                            series.m_pointStyle.m_dHeight = 2.0 * height / 3.0;
                            m_rd.MakeShapeListDrawData(ref series.m_drawPoints, new PointFloat[] { new PointFloat(x + width / 2, y) }, series.m_pointStyle.ConvertToShapeStyle(), !series.m_bUserInteraction, false, null, PointColoringTarget.All);
                            series.m_pointStyle.m_dWidth = w; series.m_pointStyle.m_dHeight = h;
                        }

                        RectangleRD rect = new RectangleRD((float)(x), (float)(y - height / 2), (float)width, (float)height);

                        if (GetClipRect_LegendScrollPanel(legendBox, ref rect, false))
                        {
                            RectangleRD clipRectangle = m_rd.GetClipRect();
                            // Anti-aliasing is on only while the point symbol is drawn and is
                            // turned off again, matching the state DoDrawing sets for the legend.
                            m_rd.SetClipRect(rect);

                            // Ensure smooth shape.
                            m_rd.EnableAntiAlias(true);
                            m_rd.DrawWithDrawData(series.m_drawPoints);
                            m_rd.EnableAntiAlias(false);

                            m_rd.SetClipRect(clipRectangle);
                        }
                    }
                }
                //Use colored rectangle-icon for Sectors.
                else if (seriesPts is Sector)
                {
                    Sector sector = seriesPts as Sector;
                    // The sector icon uses a copy of the sector's fill, rebuilt under the same
                    // conditions as the series icons; the previous copy is disposed first.
                    if ((sector.m_fillLegendIcon == null || view.m_legendBox.m_bUseRectangleCutMethod) | hasClipRectFromScrolling)
                    {
                        if (sector.m_fillLegendIcon != null)
                            sector.m_fillLegendIcon.Dispose();

                        //Copy fillstyle.
                        sector.m_fillLegendIcon = Fill.Copy(sector.m_fill, true);

                        // Bitmap fills are set to Stretch so the whole image fits the small icon
                        // rectangle.
                        if (sector.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                            sector.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }

                    RectangleRD symbolRect = new RectangleRD((float)(x), (float)(y - height / 2), (float)width, (float)height);

                    // The fill is inset 3 px on each side horizontally, e.g. width 20 gives a 14
                    // px wide rectangle, and it is clipped to the visible part of the symbol cell.
                    if (GetClipRect_LegendScrollPanel(legendBox, ref symbolRect, false))
                        DrawFillRectangle(new RectangleRD((float)(x + 3), (int)symbolRect.Y, (float)(width - 6), (float)height), sector.m_fillLegendIcon, true, symbolRect);
                }//End using colored rectangle-icon for Sectors.

            }

            if (seriesPts is SeriesBaseRound)
            {
                SeriesBaseRound _sbr = seriesPts as SeriesBaseRound;
                // The highlight colour applies when the mouse is over the item and
                // m_bHighlightSeriesWhenMouseOverTitle is set, or whenever the item reports itself
                // highlighted; && binds before ||.
                if (_sbr.m_eMouseState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle ||
                  _sbr.IsHighlighted())
                    fontColor = legendBox.m_colorLegendHL;
            }
            else if (seriesPts is Sector)
            {
                Sector _sbr = seriesPts as Sector;
                if (_sbr.m_eMouseState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle ||
                  _sbr.IsHighlighted())
                    fontColor = legendBox.m_colorLegendHL;
            }

            // Get text dimensions.
            RectangleRD textSize = rdxnq(text, font);
            // The text rectangle is sized by measuring the text with rdxnq in the given font.
            RectangleRD textRect = new RectangleRD((float)iXText, (float)iYText, (float)textSize.Width, (float)textSize.Height);
            if (GetClipRect_LegendScrollPanel(legendBox, ref textRect, false))
            {
                // If clipping made the rectangle narrower than the text, the text is shortened
                // with an ellipsis to fit. The entry rectangle stored next is the clipped one,
                // truncated to integers.
                if (textRect.Width < textSize.Width)
                    CombineStringWithEllipsis(ref text, font, rdxnq, ref textRect, iXText);

                // Link current entry rectangle to item.
                if (seriesPts is SeriesBaseRound)
                    (seriesPts as SeriesBaseRound).m_autolaidLegendLine.m_rectLegendBoxEntry = new RectangleRD((int)textRect.X, (int)textRect.Y, (int)textRect.Width, (int)textRect.Height);
                else if (seriesPts is Sector)
                    (seriesPts as Sector).m_autolaidLegendLine.m_rectLegendBoxEntry = new RectangleRD((int)textRect.X, (int)textRect.Y, (int)textRect.Width, (int)textRect.Height);

                // The batch item has no associated object, near alignment on both axes and no
                // rotation.
                batchBuffer.Add(new BatchTextDrawItem(legendBox, null, // No object associated with dummy batch draw item.
                  text,
                  new PointFloat((float)iXText, (float)iYText), // x, y
                  font,
                  fontColor,
                  Alignment.Near, Alignment.Near,
                  0,
                  ref textRect));
            }
            // Link current entry rectangle to item.
            else
            {
                // An entry scrolled fully out of view gets an empty rectangle, so a position from
                // an earlier draw does not remain.
                if (seriesPts is SeriesBaseRound)
                    (seriesPts as SeriesBaseRound).m_autolaidLegendLine.m_rectLegendBoxEntry = RectangleRD.Empty;
                else if (seriesPts is Sector)
                    (seriesPts as Sector).m_autolaidLegendLine.m_rectLegendBoxEntry = RectangleRD.Empty;
            }

            // The checkbox rectangle is stored on the series or sector unclipped, even when the
            // checkbox is scrolled out of view. The box is drawn checked when the item's
            // m_bVisible is true.
            if (checkboxVisible)
            {
                bool visible = false;

                // Draw checkbox.
                if (seriesPts is SeriesBaseRound)
                {
                    visible = (seriesPts as SeriesBaseRound).m_bVisible;
                    (seriesPts as SeriesBaseRound).m_autolaidLegendLine.m_rectLegendBoxEntryCheckbox = new RectangleRD((int)iXCheckbox, (int)iYCheckbox, (int)iLegendBoxCheckBoxSize, (int)iLegendBoxCheckBoxSize);
                }
                else if (seriesPts is Sector)
                {
                    visible = (seriesPts as Sector).m_bVisible;
                    (seriesPts as Sector).m_autolaidLegendLine.m_rectLegendBoxEntryCheckbox = new RectangleRD((int)iXCheckbox, (int)iYCheckbox, (int)iLegendBoxCheckBoxSize, (int)iLegendBoxCheckBoxSize);
                }

                RectangleRD rect = new RectangleRD((float)iXCheckbox, (float)iYCheckbox, (float)iLegendBoxCheckBoxSize, (float)iLegendBoxCheckBoxSize);

                // The clip is narrowed to the visible part of the checkbox while it is drawn, then
                // the previous clip is restored.
                if (GetClipRect_LegendScrollPanel(legendBox, ref rect, false))
                {
                    RectangleRD clipRectangle = m_rd.GetClipRect();
                    m_rd.SetClipRect(rect);
                    m_rd.DrawCheckBox(iXCheckbox, iYCheckbox, iLegendBoxCheckBoxSize, legendBox.m_gradientLegendCheckBox, visible,
                      view.m_legendBox.m_iCheckBoxMarkWidth, view.m_legendBox.m_iCheckBoxMarkLength);
                    m_rd.SetClipRect(clipRectangle);
                }
            }
        }
        #endregion
    }
}
