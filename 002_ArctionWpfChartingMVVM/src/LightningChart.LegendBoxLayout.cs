/*
 * Renders the legend boxes of the XY view and provides the geometry helpers they use.
 * RenderLegendBox looks up a box by index, passes its position, size and frame thickness to cslsi,
 * then builds two lists: listItems holds every entry to show, including title entries that carry
 * no series, and listSeries holds only the objects behind series entries. These lists are filled
 * by series type through CollectSeriesByType, by Y axis, or straight from xmiem.unjnn. It then
 * walks the box's grid of cells row by row or column by column, depending on the layout, and hands
 * each entry to cslrv, cslrl, cslrk or csmgp, all of which receive one shared textItems list that
 * is drawn once, clipped to GetLegendBoxInnerRect, and then disposed. TruncateToFit shortens a
 * string with a suffix until it fits a width, and ClipToLegendBox intersects a rectangle with the
 * same inner rectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Implementation


        /// <summary>
        /// Handles one legend box of m_viewXY and skips it at once when it is not visible. The same
        /// index both picks the box from m_listLegendBoxes and is compared with each series'
        /// m_iLegendBoxIndex in the series-type and Y-axis modes.
        /// </summary>
        void RenderLegendBox(int legendBoxIndex)
        {
            // An index outside m_listLegendBoxes makes the list indexer throw.
            var legendBox = m_viewXY.m_listLegendBoxes[legendBoxIndex];
            if (!legendBox.m_bVisible)
                return;
            // cslrf runs on every visible box before any of the position, size and layout values
            // in xmiem are read below.
            cslrf(legendBox);

            // The position is copied into local ints, so the offset added below changes only these
            // copies and not xmiem.
            int pos_x = legendBox.xmiem.unjmj;
            int pos_y = legendBox.xmiem.unjmk;
            // Add view offset if not AttachToViewInsideArea or AttachToViewOutSide -> it has it's own offset
            // if AttachtToPosition, the legend box pos_x and pos_y are set already. That's why we have to 
            // consider this here.
            if (!legendBox.xmiap && legendBox.m_offset != null)
            {
                pos_x += legendBox.m_offset.X;
                pos_y += legendBox.m_offset.Y;
            }

            // The frame thickness handed to cslsi, cslrv, cslri and cslrj is the border width plus
            // xmiem.unjmn; for example, a border of 2 and unjmn of 3 give 5.
            int legendBorderPixels = legendBox.m_iBorderWidth + legendBox.xmiem.unjmn;
            cslsi(legendBox, pos_x, pos_y, legendBox.xmiem.unjml, legendBox.xmiem.unjmm, legendBorderPixels, false);

            // Entries are laid out only when xmiem.unjnn or xmiem.unjno holds at least one
            // element, and a null list counts as empty; otherwise the method ends after the cslsi
            // call.
            if ((legendBox.xmiem.unjnn != null && legendBox.xmiem.unjnn.Count > 0) || (legendBox.xmiem.unjno != null && legendBox.xmiem.unjno.Count > 0))
            {
                //---------------------------------
                // Step 1 - Select Series to show
                //---------------------------------

                bool onlyIntensitySeries = true;
                // onlyIntensitySeries stays true unless unjnn holds a series that is not an
                // IntensitySeriesBase, is flagged m_bShowInLegendBox and belongs to this box. A
                // null unjnn leaves it true. Only the column-major path below reads it.
                if (legendBox.xmiem.unjnn != null)
                {
                    foreach (SeriesBaseXY series in legendBox.xmiem.unjnn)
                    {
                        if (!(series is IntensitySeriesBase) && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                        {
                            onlyIntensitySeries = false;
                            break;
                        }
                    }
                }

                // Series to display
                List<ryebv> listItems = new List<ryebv>();
                // listItems and listSeries are parallel but not equal in length. Title entries go
                // only into listItems, so the drawing loops keep a separate seriesIndex that
                // advances only for entries that consume a series.
                List<Object> listSeries = new List<Object>();
                string seriesTitle;

                if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
                {
                    // By Series Type
                    CollectSeriesByType(ref legendBox.xmiem, listItems, listSeries, legendBoxIndex);
                }
                else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
                {
                    // By YAxes
                    int i = 0;
                    // The counter i advances for every axis, including axes that add no entries,
                    // so it always equals the axis position in m_listYAxes and can be matched
                    // against m_iAssignYAxisIndex.
                    if (m_viewXY.m_listYAxes != null)
                    {
                        foreach (AxisY axis in m_viewXY.m_listYAxes)
                        {
                            // The axis title is added as a title entry at most once per axis, and
                            // only when unjnn has a series assigned to this axis that is shown in
                            // this box; an axis without such a series gets no heading.
                            if (legendBox.xmiem.unjnn != null)
                            foreach (SeriesBaseXY series in legendBox.xmiem.unjnn)
                            {
                                if (i == series.m_iAssignYAxisIndex && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                                {
                                    listItems.Add(new ryebv(axis.m_title.m_strTitleText, RectangleRD.Empty, true));
                                    break;
                                }
                            }

                            // Series from GetSeriesOfAxisY are still filtered by
                            // m_iAssignYAxisIndex == i and by box index. wwiko must also return
                            // true, and its out value becomes the entry text.
                            foreach (SeriesBaseXY series in m_viewXY.GetSeriesOfAxisY(axis))
                            {
                                if (series.wwiko(out seriesTitle) && series.m_iLegendBoxIndex == legendBoxIndex &&
                                    series.m_iAssignYAxisIndex == i)
                                {
                                    listItems.Add(new ryebv(seriesTitle, RectangleRD.Empty, false));
                                    listSeries.Add(series);
                                }
                            }

                            i++;
                        }
                    }

                    // Intensity layers are appended after all axes, and m_bShowTextInLegendBox
                    // alone decides; no axis or legend-box index is tested. xmigo is enumerated
                    // without a null test in every mode.
                    foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.xmigo)
                    {
                        if (layer is PersistentSeriesRenderingIntensityLayer)
                        {
                            PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;

                            if (intensityLayer.m_bShowTextInLegendBox)
                            {
                                listItems.Add(new ryebv(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
                                listSeries.Add(layer);
                            }
                        }
                    }


                }
                else
                {
                    // Default mode: every series in unjnn for which wwiko returns true, in unjnn
                    // order, with no legend-box index test here. A null unjnn leaves only the
                    // intensity layers below.
                    if (legendBox.xmiem.unjnn != null)
                    foreach (SeriesBaseXY series in legendBox.xmiem.unjnn)
                    {
                        if (series.wwiko(out seriesTitle))
                        {
                            listItems.Add(new ryebv(seriesTitle, RectangleRD.Empty, false));
                            listSeries.Add(series);
                        }
                    }

                    foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.xmigo)
                    {
                        if (layer is PersistentSeriesRenderingIntensityLayer)
                        {
                            PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;

                            if (intensityLayer.m_bShowTextInLegendBox)
                            {
                                listItems.Add(new ryebv(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
                                listSeries.Add(layer);
                            }
                        }
                    }
                }

                // itemIndex walks listItems and seriesIndex walks listSeries; both cursors are
                // shared by every cell of the loops below.
                int itemIndex = 0;
                int seriesIndex = 0;
                bool itemUsesSeries;

                // hasIntensityScales is true when xmiem.unjno has elements, and showIntensityScale
                // additionally requires m_legendBoxIntensityScale to be visible. For example,
                // unjno with two elements and a hidden scale gives true and false.
                bool hasIntensityScales = legendBox.xmiem.unjno != null && legendBox.xmiem.unjno.Count > 0;
                bool showIntensityScale = hasIntensityScales && legendBox.m_legendBoxIntensityScale.m_bVisible;

                //----------------------------
                // Step 2 - Organize Layout
                //----------------------------
                if (legendBox.m_layout == LegendBoxLayout.OnerowNcols || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll positions are truncated to whole pixels and are 0 when a scroll bar
                    // object is absent. They are passed to cslrv and cslri for every cell.
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;

                    List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();

                    // Row-major fill: with unjmo = 2 rows and unjmq = 3 columns, entries 0, 1 and
                    // 2 fill row 0, and entries 3, 4 and 5 fill row 1.
                    for (int row = 0; row < legendBox.xmiem.unjmo; row++)
                    {
                        for (int column = 0; column < legendBox.xmiem.unjmq; column++)
                        {
                            // Once either list is used up, this leaves the column loop, and every
                            // later row breaks at its first cell, so nothing more is placed.
                            if (itemIndex >= listItems.Count || seriesIndex >= listSeries.Count)
                                break;

                            // Entries flagged by lmaqg go to cslrv, which sets itemUsesSeries
                            // itself, so such an entry may or may not consume a listSeries
                            // element.
                            if (listItems[itemIndex].lmaqg)
                            {
                                cslrv(legendBox, pos_x, pos_y, column, row, legendBox.xmiem.unjmr, legendBox.xmiem.unjmp, scrollX, scrollY, legendBorderPixels, legendBox.xmiem.unjne, legendBox.xmiel, listItems, itemIndex, out itemUsesSeries, textItems);
                            }
                            else
                            {
                                // Every other entry always consumes the object at seriesIndex.
                                itemUsesSeries = true;

                                object seriesObject = listSeries[seriesIndex];

                                // Use this color if series doesn't have a color value
                                ColorRD titleColor = legendBox.xmick;

                                // With m_bUseSeriesTitlesColors set, the default xmick is replaced
                                // by wwikp for an XY series or by the layer title's xmhzk for an
                                // intensity layer. Other object kinds keep xmick.
                                if (legendBox.m_bUseSeriesTitlesColors)
                                {
                                    if (seriesObject is SeriesBaseXY)
                                    {
                                        titleColor = (seriesObject as SeriesBaseXY).wwikp();
                                    }
                                    else if (seriesObject is PersistentSeriesRenderingIntensityLayer)
                                    {
                                        titleColor = (seriesObject as PersistentSeriesRenderingIntensityLayer).m_titleItem.xmhzk;
                                    }
                                }

                                int itemX;
                                int itemY;
                                int markerX;
                                int markerY;
                                int textX;
                                int textY;
                                int paletteX;
                                int paletteY;
                              
                                // cslri returns all eight coordinates for this row and column
                                // through out parameters. It also receives xmiem.unjni by ref, so
                                // it can change that value for the cells that follow.
                                cslri(legendBox, pos_x, pos_y, legendBorderPixels, scrollX, scrollY, row, column, legendBox.xmiem.unjmp, legendBox.xmiem.unjmr, legendBox.xmiem.unjms, showIntensityScale, hasIntensityScales, out itemX, out itemY, out markerX, out markerY, out textX, out textY, out paletteX, out paletteY, ref legendBox.xmiem.unjni);

                                // Intensity grid and mesh series go to cslrl with their own
                                // visibility, legend flag, contour line width, xmiui, the value
                                // from IntensityMeshSeries.lxksy, title, palette and units text.
                                if (seriesObject is IntensityGridSeries || seriesObject is IntensityMeshSeries)
                                {
                                    IntensitySeriesBase intensitySeries = seriesObject as IntensitySeriesBase;
                                    cslrl(paletteX, paletteY, markerX, markerY, intensitySeries, legendBox.xmiem.unjnf, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.xmiui, IntensityMeshSeries.lxksy(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4, legendBox.xmiem.unjmt, ref legendBox.xmiem.unjni, ref legendBox.xmiem.unjnj, ref legendBox.xmiem.unjnk, listItems, textItems, legendBox);
                                }
                                else if (seriesObject is PersistentSeriesRenderingIntensityLayer)
                                {
                                    PersistentSeriesRenderingIntensityLayer intensityLayer = seriesObject as PersistentSeriesRenderingIntensityLayer;

                                    // A persistent intensity layer reuses cslrl with fixed values
                                    // where a series would pass its own settings: visible true,
                                    // contour width 0, ColorRD.White and PalettedByY.
                                    cslrl(paletteX, paletteY, markerX, markerY, intensityLayer, legendBox.xmiem.unjnf, true, intensityLayer.m_bShowTextInLegendBox, 0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.xmioj, intensityLayer.m_palette, intensityLayer.m_strUnitsText, 4, legendBox.xmiem.unjmt, ref legendBox.xmiem.unjni, ref legendBox.xmiem.unjnj, ref legendBox.xmiem.unjnk, listItems, textItems, legendBox);
                                }
                                else
                                {
                                    // All remaining objects are passed as SeriesBaseXY together
                                    // with the entry's lmaqe value. csmgp takes textItems by ref.
                                    csmgp(legendBox, seriesObject as SeriesBaseXY, listItems[itemIndex].lmaqe, titleColor, legendBox.xmiem.unjnf, markerX, markerY, legendBox.xmide, textX, textY, legendBox.xmicp, legendBox.xmicq, itemX, itemY, legendBox.m_bShowCheckboxes, ref textItems);
                                }
                            }

                            // seriesIndex moves only when a series was consumed, while itemIndex
                            // moves for every cell, which keeps each series entry paired with its
                            // object. Example: with items [title, A, B] and series [A, B], if
                            // cslrv reports false for the title, cell 0 leaves seriesIndex at 0,
                            // so cell 1 draws A.
                            if (itemUsesSeries)
                                seriesIndex++;
                            itemIndex++;
                        }
                    }

                    // Text is drawn in one batch, clipped to the inner rectangle without border
                    // and scroll bars. An empty rectangle skips drawing. The previous clip
                    // rectangle is restored so later drawing on m_rd is not limited to this box.
                    RectangleRD innerRect = GetLegendBoxInnerRect(legendBox, false);
                    if (innerRect.Height > 0 && innerRect.Width > 0)
                    {
                        RectangleRD oldClipRect = m_rd.GetClipRect();
                        m_rd.SetClipRect(innerRect);
                        m_rd.DrawRotatedStringBatch(textItems, false);
                        m_rd.SetClipRect(oldClipRect);
                    }

                    // The text items are disposed after drawing, including when the batch was
                    // skipped because the inner rectangle was empty.
                    foreach (BatchTextDrawItem textItem in textItems)
                    {
                        textItem.Dispose();
                    }
                }
                else
                {
                    // Column-major path, used for every layout value other than OnerowNcols and
                    // HorizontalRowSpan. Scroll values are taken the same way as in the row-major
                    // path.
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;

                    List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();

                    // Column-major fill: with 2 rows and 3 columns, entries 0 and 1 fill column 0,
                    // entries 2 and 3 fill column 1, and so on.
                    for (int column = 0; column < legendBox.xmiem.unjmq; column++)
                    {
                        for (int row = 0; row < legendBox.xmiem.unjmo; row++)
                        {
                            if (itemIndex >= listItems.Count || seriesIndex >= listSeries.Count)
                                break;

                            if (listItems[itemIndex].lmaqg)
                            {
                                cslrv(legendBox, pos_x, pos_y, column, row, legendBox.xmiem.unjmr, legendBox.xmiem.unjmp, scrollX, scrollY, legendBorderPixels, legendBox.xmiem.unjne, legendBox.xmiel, listItems, itemIndex, out itemUsesSeries, textItems);
                            }
                            else
                            {
                                object seriesObject = listSeries[seriesIndex];
                                itemUsesSeries = true;

                                // Use this color if series doesn't have a color value
                                ColorRD titleColor = legendBox.xmick;

                                // Unlike the row-major path, only SeriesBaseXY objects take their
                                // own title color here, and intensity layers keep xmick.
                                if (legendBox.m_bUseSeriesTitlesColors && seriesObject is SeriesBaseXY)
                                {
                                    titleColor = (seriesObject as SeriesBaseXY).wwikp();
                                }

                                int itemX;
                                int itemY;
                                int markerX;
                                int markerY;
                                int textX;
                                int textY;
                                int paletteX;
                                int paletteY;
 
                                // cslrj receives onlyIntensitySeries in the position where cslri
                                // receives hasIntensityScales.
                                cslrj(legendBox, pos_x, pos_y, legendBorderPixels, scrollX, scrollY, row, column, legendBox.xmiem.unjmp, legendBox.xmiem.unjmr, legendBox.xmiem.unjms, showIntensityScale, onlyIntensitySeries, out itemX, out itemY, out markerX, out markerY, out textX, out textY, out paletteX, out paletteY, ref legendBox.xmiem.unjni);

                                if (seriesObject is IntensityGridSeries || seriesObject is IntensityMeshSeries)
                                {
                                    IntensitySeriesBase intensitySeries = seriesObject as IntensitySeriesBase;
                                    // Intensity entries in this path go to cslrk, which also
                                    // receives xmiem.unjmv and a false flag that cslrl does not
                                    // take.
                                    cslrk(paletteX, paletteY, intensitySeries, legendBox.xmiem.unjnf, legendBox.xmiem.unjmv, false, markerX, markerY, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.xmiui, IntensityMeshSeries.lxksy(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4, legendBox.xmiem.unjmt, ref legendBox.xmiem.unjni, ref legendBox.xmiem.unjnj, ref legendBox.xmiem.unjnk, listItems, textItems, legendBox);
                                }
                                else if (seriesObject is PersistentSeriesRenderingIntensityLayer)
                                {
                                    PersistentSeriesRenderingIntensityLayer intensityLayer = seriesObject as PersistentSeriesRenderingIntensityLayer;

                                    // The layer again uses the fixed values true, 0, ColorRD.White
                                    // and PalettedByY in place of series settings.
                                    cslrk(paletteX, paletteY, intensityLayer, legendBox.xmiem.unjnf, legendBox.xmiem.unjmv, false, markerX, markerY, true, intensityLayer.m_bShowTextInLegendBox, 0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.xmioj, intensityLayer.m_palette, intensityLayer.m_strUnitsText, 4, legendBox.xmiem.unjmt, ref legendBox.xmiem.unjni, ref legendBox.xmiem.unjnj, ref legendBox.xmiem.unjnk, listItems, textItems, legendBox);
                                }
                                else
                                {
                                    csmgp(legendBox, seriesObject as SeriesBaseXY, listItems[itemIndex].lmaqe, titleColor, legendBox.xmiem.unjnf, markerX, markerY, legendBox.xmide, textX, textY, legendBox.xmicp, legendBox.xmicq, itemX, itemY, legendBox.m_bShowCheckboxes, ref textItems);
                                }
                            }

                            if (itemUsesSeries)
                                seriesIndex++;
                            itemIndex++;
                        }
                    }
                    // The same clipped batch draw and disposal as in the row-major path.
                    RectangleRD innerRect = GetLegendBoxInnerRect(legendBox, false);
                    if (innerRect.Height > 0 && innerRect.Width > 0)
                    {
                        RectangleRD oldClipRect = m_rd.GetClipRect();
                        m_rd.SetClipRect(innerRect);
                        m_rd.DrawRotatedStringBatch(textItems, false);
                        m_rd.SetClipRect(oldClipRect);
                    }

                    foreach (BatchTextDrawItem textItem in textItems)
                    {
                        textItem.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Shortens text in place until its measured width is no more than bounds.X + bounds.Width
        /// - margin, which is the right edge of bounds minus margin. The string from
        /// ryehn.relyo(902) is used as the suffix. A null text is left as it is, and longer text
        /// that already fits is left unchanged.
        /// </summary>
        void TruncateToFit(ref string text, SharedFont font, LightningChart.yvqdy measureText, ref RectangleRD bounds, int margin)
        {
            if (text != null)
            {
                // length starts one below the text length, so a string of zero or one character is
                // replaced by the suffix alone without being measured.
                int length = text.Length - 1;
                if (0 < length)
                {
                    string shortened = text;
                    RectangleRD textRect = measureText(shortened, font);
                    // Each pass drops one more character from the kept prefix and measures again.
                    // Example: for an 11-character title that is too wide, the first candidate is
                    // its first 9 characters plus the suffix, then 8, and so on.
                    while (bounds.Width + bounds.X - margin < textRect.Width && 0 < length)
                    {
                        length--;
                        if (0 < length)
                        {
                            // Subtract 1 character
                            shortened = text.Substring(0, length) + ryehn.relyo(902);
                            textRect = measureText(shortened, font);
                        }
                        else
                        {
                            // When no prefix character is left, the suffix alone is used, even if
                            // it is still too wide.
                            shortened = ryehn.relyo(902);
                            break;
                        }
                    }
                    text = shortened;
                }
                else
                    text = ryehn.relyo(902);
            }
        }

        /// <summary>
        /// Fills items and seriesList in a fixed order of series kinds for one legend box, adding a
        /// series only when m_bShowInLegendBox is set and its m_iLegendBoxIndex matches. Before
        /// each kind, a title entry with a string from ryehn.relyo is added when the matching
        /// layout flag (unjnp, unjnq and the others below) is set. That title is added even when no
        /// series of its kind follows. layout is only read here.
        /// </summary>
        void CollectSeriesByType(ref ryeck layout, List<ryebv> items, List<Object> seriesList, int legendBoxIndex)
        {
            if (layout.unjnp)
                items.Add(new ryebv(ryehn.relyo(898), RectangleRD.Empty, true));

            if (m_viewXY.m_listFreeformPointLineSeries != null)
            {
                foreach (FreeformPointLineSeries series in m_viewXY.m_listFreeformPointLineSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        seriesList.Add(series);
                    }
                }
            }

            if (layout.unjnq)
                items.Add(new ryebv(ryehn.relyo(915), RectangleRD.Empty, true));

            // m_listPointLineSeries, m_listConstantLineSeries, m_listAreaSeries,
            // m_listHighLowSeries, m_listIntensityMeshSeries and xmigo are enumerated without a
            // null test, so they must exist when this runs. The other lists may be null.
            foreach (PointLineSeries series in m_viewXY.m_listPointLineSeries)
            {
                if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                {
                    items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                    seriesList.Add(series);
                }
            }

            if (layout.unjnr)
                items.Add(new ryebv(ryehn.relyo(103), RectangleRD.Empty, true));
            if (m_viewXY.m_listSampleDataSeries != null)
            {
                foreach (SampleDataSeries series in m_viewXY.m_listSampleDataSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        seriesList.Add(series);
                    }
                }
            }

            if (layout.unjns)
                items.Add(new ryebv(ryehn.relyo(107), RectangleRD.Empty, true));
            if (m_viewXY.m_listSampleDataBlockSeries != null)
            {
                foreach (SampleDataBlockSeries series in m_viewXY.m_listSampleDataBlockSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        seriesList.Add(series);
                    }
                }
            }

            if (layout.unjnt)
                items.Add(new ryebv(ryehn.relyo(121), RectangleRD.Empty, true));
            foreach (ConstantLine series in m_viewXY.m_listConstantLineSeries)
            {
                if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                {
                    items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                    seriesList.Add(series);
                }
            }

            if (layout.unjnu)
                items.Add(new ryebv(ryehn.relyo(74), RectangleRD.Empty, true));
            if (m_viewXY.m_listBarSeries != null)
            {
                foreach (BarSeries series in m_viewXY.m_listBarSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        seriesList.Add(series);
                    }
                }
            }

            if (layout.unjnv)
                items.Add(new ryebv(ryehn.relyo(85), RectangleRD.Empty, true));
            if (m_viewXY.m_listBands != null)
            {
                foreach (Band band in m_viewXY.m_listBands)
                {
                    if (band.m_bShowInLegendBox && band.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new ryebv(band.m_title.m_strTitleText, RectangleRD.Empty, false));
                        seriesList.Add(band);
                    }
                }
            }

            if (layout.unjnw)
                items.Add(new ryebv(ryehn.relyo(95), RectangleRD.Empty, true));
            foreach (AreaSeries series in m_viewXY.m_listAreaSeries)
            {
                if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                {
                    items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                    seriesList.Add(series);
                }
            }

            if (layout.unjnx)
                items.Add(new ryebv(ryehn.relyo(89), RectangleRD.Empty, true));
            foreach (HighLowSeries series in m_viewXY.m_listHighLowSeries)
            {
                if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                {
                    items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                    seriesList.Add(series);
                }
            }

            if (layout.unjny)
                items.Add(new ryebv(ryehn.relyo(46), RectangleRD.Empty, true));
            if (m_viewXY.m_listIntensityGridSeries != null)
            {
                foreach (IntensityGridSeries series in m_viewXY.m_listIntensityGridSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        seriesList.Add(series);
                    }
                }
            }

            if (layout.unjnz)
                items.Add(new ryebv(ryehn.relyo(62), RectangleRD.Empty, true));
            foreach (IntensityMeshSeries series in m_viewXY.m_listIntensityMeshSeries)
            {
                if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                {
                    items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                    seriesList.Add(series);
                }
            }

            if (layout.unjoa)
                items.Add(new ryebv(ryehn.relyo(13), RectangleRD.Empty, true));
            if (m_viewXY.m_listPolygonSeries != null)
            {
                foreach (PolygonSeries series in m_viewXY.m_listPolygonSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        seriesList.Add(series);
                    }
                }
            }

            if (layout.unjob)
                items.Add(new ryebv(ryehn.relyo(20), RectangleRD.Empty, true));
            if (m_viewXY.m_listStockStickSeries != null)
            {
                foreach (StockSeries series in m_viewXY.m_listStockStickSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new ryebv(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        seriesList.Add(series);
                    }
                }
            }

            if (layout.unjoe)
                items.Add(new ryebv(ryehn.relyo(121), RectangleRD.Empty, true));

            if (m_viewXY.m_listLineCollections != null)
            {
                foreach (LineCollection collection in m_viewXY.m_listLineCollections)
                {
                    if (collection.m_bShowInLegendBox && collection.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        items.Add(new ryebv(collection.m_title.m_strTitleText, RectangleRD.Empty, false));
                        seriesList.Add(collection);
                    }
                }
            }


            if (layout.unjoc)
                items.Add(new ryebv(ryehn.relyo(30), RectangleRD.Empty, true));
            // Intensity layers are chosen by m_bShowTextInLegendBox alone; no legend-box index is
            // compared for them.
            foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.xmigo)
            {
                if (layer is PersistentSeriesRenderingIntensityLayer)
                {
                    PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;

                    if (intensityLayer.m_bShowTextInLegendBox)
                    {
                        items.Add(new ryebv(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
                        seriesList.Add(layer);
                    }
                }
            }
        }

        // Legend box helpers
        static bool ClipToLegendBox(LegendBoxBase legendBox, ref RectangleRD rect, bool ignoreScrollBars = false)
        {
            // Get the rect of legendbox outline relative to the chart itself
            RectangleRD innerRect = GetLegendBoxInnerRect(legendBox, ignoreScrollBars);

            // If series rect X is left of legendbox, region is cut from left

            if (rect.X < innerRect.X)
            {

                // A rect whose last pixel lies at or left of the inner left edge is rejected;
                // otherwise its left part is cut. Example: inner X = 10 and rect X = 0, Width = 30
                // give X = 10, Width = 20.
                if (rect.X + rect.Width - 1 <= innerRect.X)
                    return false;

                // Width shrinks by the overhang before X moves, because the subtraction needs the
                // old X. This keeps the rect's right edge where it was.
                rect.Width -= innerRect.X - rect.X;
                rect.X = innerRect.X;
            }

            // If series rect X is inside legendbox, region is cut from right.

            // Note: "rect.X+rect.Width-1" calculation requirements are:
            // Rect at X=100 with 100 width -> X 100 and width 100 -> Last pixel is at 199

            // If rect X1 is inside and X2 is right
            // Check is last pixel at X2 beyond x2. If so, cut.

            if (rect.X + rect.Width - 1 > innerRect.X + innerRect.Width - 1)
            {
                // First check, is the rect completely outside.
                if (rect.X >= innerRect.X + innerRect.Width - 1)
                    return false;

                // The rect is just outside.
                rect.Width = (innerRect.X + innerRect.Width) - rect.X;
            }

            // Top.
            if (rect.Y < innerRect.Y)
            {
                // Check first if region is completely outside.
                if (rect.Y + rect.Height - 1 <= innerRect.Y)
                    return false;

                // The top edge is trimmed the same way as the left. On the right and bottom, the
                // length is recomputed as the inner far edge minus the rect start instead. For
                // example, inner X 10, Width 100 and rect X 100, Width 30 give Width 10.
                rect.Height -= innerRect.Y - rect.Y;
                rect.Y = innerRect.Y;
            }

            // Bottom
            if (rect.Y + rect.Height - 1 > innerRect.Y + innerRect.Height - 1)
            {
                // First check, is the rect completely outside.
                if (rect.Y >= innerRect.Y + innerRect.Height - 1)
                    return false;

                // The bottom cut sets the height to the distance from rect.Y to the inner bottom
                // edge.
                rect.Height = innerRect.Y + innerRect.Height - rect.Y;
            }

            // A rect that arrives with zero or negative size and lies inside still fails here.
            // Because rect is changed in place, it may already be trimmed on some sides when false
            // is returned.
            if (rect.Height > 0 && rect.Width > 0)
                return true;

            return false;
        }

        // Returns the inner rect of legendbox
        static RectangleRD GetLegendBoxInnerRect(LegendBoxBase legendBox, bool ignoreScrollBars = false)
        {
            // Remove borders
            RectangleRD rect = legendBox.xmicn;
            // The border is removed on all four sides, so Width and Height each lose twice its
            // width. Example: xmicn (-5, 10, 100, 50) with border 2 becomes (-3, 12, 96, 46).
            rect.X += legendBox.m_iBorderWidth;
            rect.Y += legendBox.m_iBorderWidth;
            rect.Width -= legendBox.m_iBorderWidth * 2;
            rect.Height -= legendBox.m_iBorderWidth * 2;

            // Remove scroll bars
            if (!legendBox.m_bAutoSize && !ignoreScrollBars)
            {
                // Scroll bar room is taken only when the box is not auto-sized and the caller does
                // not ignore scroll bars. A horizontal bar costs its height plus both border
                // widths, and a vertical bar costs its width plus both border widths. The bar
                // objects are read without a null test, so they must exist whenever the visibility
                // setting includes them.
                if (legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both ||
                    legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal)
                {
                    rect.Height -= (float)(legendBox.m_horizontalScrollBar.m_size.Height + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                }
                if (legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both ||
                    legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Vertical)
                {
                    rect.Width -= (float)(legendBox.m_verticalScrollBar.m_size.Width + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                }
            }



            // A negative origin is clamped to 0, and the lost part is taken off the size, which is
            // kept from going below 0; the example above ends as (0, 12, 93, 46). Sizes made
            // negative by borders or scroll bars alone are not clamped, and callers such as
            // RenderLegendBox test that Width and Height are above 0 before use.
            if (rect.X < 0)
            {
                rect.Width -= -rect.X;
                if (rect.Width < 0)
                    rect.Width = 0;
                rect.X = 0;
            }

            if (rect.Y < 0)
            {
                rect.Height -= -rect.Y;
                if (rect.Height < 0)
                    rect.Height = 0;
                rect.Y = 0;
            }


            return rect;
        }




        #endregion
    }
}
