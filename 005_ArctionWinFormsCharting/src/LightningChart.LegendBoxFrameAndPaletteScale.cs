/*
 * Draws the legend boxes of the XY view and the palette scales inside them. khsbz takes one legend
 * box, finds its position and margin, and passes the box rectangle to khrkx. It then builds a list
 * of display texts and a list of the entries behind them, according to the box's categorization.
 * Next it walks a row-by-row or column-by-column grid that places headers, series items and
 * intensity scales, and draws all gathered text in one batch clipped to khrys. khsca draws a
 * framed rectangle with an optional shadow, and khscb draws a palette scale band by band with
 * separators, step labels and a border. All three save and restore the view's qqfll rectangle and
 * the dsvhe clip around their drawing, and khscb uses the shared texts list to check new labels
 * for overlap.
 */
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Renders the legend box at legendBoxIndex in m_viewXY.m_listLegendBoxes; an invisible box
        /// returns at once, so nothing is drawn and no text is queued.
        /// </summary>
        private void khsbz (int legendBoxIndex)
        {
            LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes [legendBoxIndex];
            if (!legendBox.m_bVisible)
                return;

            // khrju runs on the box before any qqfjk field is read below, so the position, size
            // and item lists used here are whatever it leaves in qqfjk.
            khrju (legendBox);

            // The base corner comes from qqfjk.qardg and qqfjk.qardh; every cell, header and scale
            // position below is computed from left and top.
            int left = legendBox.qqfjk.qardg;
            int top = legendBox.qqfjk.qardh;

            // The user offset is added only when qqffk is false, and a null m_offset leaves the
            // position unchanged; for example qardg 100 with offset X 10 gives left 110.
            if (!legendBox.qqffk)
            {
                if (legendBox.m_offset != null)
                {
                    left += legendBox.m_offset.X;
                    top += legendBox.m_offset.Y;
                }
            }
            // Margin insets every cell from the box edge and is also passed to the frame; a border
            // of 1 and a qardk of 4 give a margin of 5.
            int margin = legendBox.m_iBorderWidth + legendBox.qqfjk.qardk;

            // The frame is handled before any item, so items and text queued later are drawn over
            // it.
            khrkx (legendBox, left, top, legendBox.qqfjk.qardi, legendBox.qqfjk.qardj, margin, true);

            // Items are laid out only when qarek or qarel holds at least one element; otherwise
            // the box shows its frame alone.
            if (legendBox.qqfjk.qarek != null && legendBox.qqfjk.qarek.Count > 0 ||
               legendBox.qqfjk.qarel != null && legendBox.qqfjk.qarel.Count > 0)
            {
                // Stays true unless qarek contains a non-intensity series that is shown in a
                // legend box and assigned to this box index; only the column-first layout passes
                // it on, to khrjy.
                bool onlyIntensityItems = true;
                if (legendBox.qqfjk.qarek != null)
                {
                    foreach (SeriesBaseXY series in legendBox.qqfjk.qarek)
                    {
                        if (series is IntensitySeriesBase)
                            continue;
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                        {
                            onlyIntensityItems = false;
                            break;
                        }
                    }
                }

                // texts holds one record per grid cell, headers included, while entries holds only
                // the objects behind non-header cells; the third constructor argument marks a
                // header (hendf), and a header does not use up an entry.
                List<ExtendedTextOrSeriesInfo> texts = new List<ExtendedTextOrSeriesInfo>();
                List<object> entries = new List<object>();
                string title = "";
                // For series-type categorization the lists are filled by khryq, which also
                // receives qqfjk by ref.
                if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
                {
                    khryq (ref legendBox.qqfjk, texts, entries, legendBoxIndex);
                }
                else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
                {
                    // yAxisIndex counts axes in list order, so it matches a series'
                    // m_iAssignYAxisIndex only if that index refers to the same position in
                    // m_listYAxes.
                    int yAxisIndex = 0;
                    if (m_viewXY.m_listYAxes != null)
                    {
                        foreach (var axis in m_viewXY.m_listYAxes)
                        {
                            // An axis title is added as a header at most once (break), and only
                            // when some series in qarek uses this axis, is shown in a legend box
                            // and targets this box.
                            if (legendBox.qqfjk.qarek != null)
                            foreach (SeriesBaseXY series in legendBox.qqfjk.qarek)
                            {
                                if (yAxisIndex == series.m_iAssignYAxisIndex && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
                                {
                                    texts.Add(new ExtendedTextOrSeriesInfo(axis.m_title.m_strTitleText, RectangleRD.Empty, true));
                                    break;
                                }
                            }
                            // The axis's items come from GetSeriesOfAxisY, not from qarek; a
                            // series is listed when uxrwr returns true with its title and both its
                            // box index and axis index match.
                            foreach (SeriesBaseXY series in m_viewXY.GetSeriesOfAxisY(axis))
                            {
                                if (series.uxrwr(out title))
                                {
                                    if (series.m_iLegendBoxIndex == legendBoxIndex && series.m_iAssignYAxisIndex == yAxisIndex)
                                    {
                                        texts.Add(new ExtendedTextOrSeriesInfo(title, RectangleRD.Empty, false));
                                        entries.Add(series);
                                    }
                                }
                            }
                            yAxisIndex++;
                        }
                    }

                    // Intensity layers that show text in a legend box are appended after all axes,
                    // with no header of their own.
                    foreach (var layer in m_viewXY.qqfln)
                    {
                        if (layer is PersistentSeriesRenderingIntensityLayer)
                        {
                            PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
                            if (intensityLayer.m_bShowTextInLegendBox)
                            {
                                texts.Add(new ExtendedTextOrSeriesInfo(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
                                entries.Add(layer);
                            }
                        }
                    }
                }
                else
                {
                    // Any other categorization gives a flat list: each qarek series for which
                    // uxrwr returns true, with no box-index check here, followed by the qualifying
                    // intensity layers.
                    if (legendBox.qqfjk.qarek != null)
                    foreach (SeriesBaseXY series in legendBox.qqfjk.qarek)
                    {
                        if (series.uxrwr(out title))
                        {
                            texts.Add(new ExtendedTextOrSeriesInfo(title, RectangleRD.Empty, false));
                            entries.Add(series);
                        }
                    }
                    foreach (var layer in m_viewXY.qqfln)
                    {
                        if (layer is PersistentSeriesRenderingIntensityLayer)
                        {
                            PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
                            if (intensityLayer.m_bShowTextInLegendBox)
                            {
                                texts.Add(new ExtendedTextOrSeriesInfo(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
                                entries.Add(layer);
                            }
                        }
                    }
                }

                // itemIndex advances on every cell, while entryIndex advances only when a cell
                // used an entry (advanceEntry), which keeps the two lists aligned when headers are
                // mixed in.
                int itemIndex = 0;
                int entryIndex = 0;
                bool advanceEntry;

                // An intensity scale is requested only when qarel has items and the box's
                // intensity scale is visible; hasIntensityItems alone is passed to khrjx.
                bool hasIntensityItems = (legendBox.qqfjk.qarel != null && legendBox.qqfjk.qarel.Count > 0);
                bool showIntensityScale = hasIntensityItems && legendBox.m_legendBoxIntensityScale.m_bVisible;

                // Both horizontal layouts fill the grid row by row (the outer loop runs over
                // rows); every other layout, handled in the else branch, fills column by column.
                if (legendBox.m_layout == LegendBoxLayout.HorizontalColumnSpan ||
                    legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll offsets are the scroll bar values truncated to int, or 0 when a bar
                    // is absent; they are subtracted from cell positions.
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;

                    List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();

                    // qardl is the row count and qardn the column count; the break below leaves
                    // only the inner loop, but once the lists run out every later inner pass
                    // breaks at its first cell.
                    for (int row = 0; row < legendBox.qqfjk.qardl; row++)
                    {
                        for (int column = 0; column < legendBox.qqfjk.qardn; column++)
                        {
                            if (itemIndex >= texts.Count || entryIndex >= entries.Count)
                                break;

                            // Header cells go to khrkk, which sets advanceEntry through its out
                            // parameter and may add text to textItems.
                            if (texts [itemIndex].hendf)
                            {
                                khrkk (legendBox, left, top, column, row, legendBox.qqfjk.qardo, legendBox.qqfjk.qardm, scrollX, scrollY, margin,
                                       legendBox.qqfjk.qareb, legendBox.qqfjj, texts, itemIndex, out advanceEntry, textItems);
                            }
                            else
                            {
                                advanceEntry = true;
                                object entry = entries [entryIndex];

                                // The default title colour is qqfhc; with m_bUseSeriesTitlesColors
                                // a series uses uxrws() and an intensity layer uses its title
                                // item's qqfef.
                                ColorRD titleColor = legendBox.qqfhc;
                                if (legendBox.m_bUseSeriesTitlesColors)
                                {
                                    if (entry is SeriesBaseXY)
                                    {
                                        titleColor = ((SeriesBaseXY)entry).uxrws ();
                                    }
                                    else if (entry is PersistentSeriesRenderingIntensityLayer)
                                    {
                                        titleColor = ((PersistentSeriesRenderingIntensityLayer)entry).m_titleItem.qqfef;
                                    }
                                }

                                int checkX, checkY, symbolX, symbolY, textX, textY, scaleX, scaleY;
                                // khrjx computes this cell's checkbox, symbol, text and scale
                                // coordinates from its row, column and the qardm, qardo and qardp
                                // sizes, and can update qaref by ref.
                                khrjx (legendBox, left, top, margin, scrollX, scrollY, row, column, legendBox.qqfjk.qardm,
                                       legendBox.qqfjk.qardo, legendBox.qqfjk.qardp, showIntensityScale, hasIntensityItems,
                                       out checkX, out checkY, out symbolX, out symbolY, out textX, out textY, out scaleX, out scaleY, ref legendBox.qqfjk.qaref);

                                // Intensity grid and mesh series, and persistent intensity layers,
                                // are drawn by khsck with their palette and value format; a layer
                                // passes fixed values (visible true, width 0.0, white,
                                // PalettedByY).
                                if (entry is IntensityGridSeries || entry is IntensityMeshSeries)
                                {
                                    IntensitySeriesBase intensitySeries = (IntensitySeriesBase)entry;
                                    khsck (scaleX, scaleY, symbolX, symbolY, intensitySeries, legendBox.qqfjk.qarec, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox,
                                           intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.qqfzg, IntensityMeshSeries.qgubp (intensitySeries),
                                           intensitySeries.m_title, intensitySeries.m_palette,
                                           intensitySeries.m_strLegendBoxValuesFormat, intensitySeries.m_strUnitsText, 4,
                                           legendBox.qqfjk.qardq, ref legendBox.qqfjk.qaref, ref legendBox.qqfjk.qareg, ref legendBox.qqfjk.qareh, texts, textItems, legendBox);
                                }
                                else if (entry is PersistentSeriesRenderingIntensityLayer)
                                {
                                    PersistentSeriesRenderingIntensityLayer intensityLayer = entry as PersistentSeriesRenderingIntensityLayer;
                                    khsck (scaleX, scaleY, symbolX, symbolY, intensityLayer, legendBox.qqfjk.qarec, true, intensityLayer.m_bShowTextInLegendBox, 0.0,
                                           ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.qqfti, intensityLayer.m_palette, intensityLayer.m_strLegendBoxValuesFormat, intensityLayer.m_strUnitsText, 4,
                                           legendBox.qqfjk.qardq, ref legendBox.qqfjk.qaref, ref legendBox.qqfjk.qareg, ref legendBox.qqfjk.qareh, texts, textItems, legendBox);
                                }
                                else
                                {
                                    // All other entries are drawn as ordinary series items by
                                    // khscv, with the text of the current cell and the checkbox
                                    // position.
                                    khscv (legendBox, entry as SeriesBaseXY, texts [itemIndex].hendd, titleColor, legendBox.qqfjk.qarec,
                                           symbolX, symbolY, legendBox.qqfhw, textX, textY, legendBox.qqfhh, legendBox.qqfhi,
                                           checkX, checkY, legendBox.m_bShowCheckboxes, ref textItems);
                                }
                            }
                            // Only an entry cell moves to the next entry, so a header never uses
                            // up a series.
                            if (advanceEntry)
                                entryIndex++;
                            itemIndex++;
                        }
                    }

                    // All queued text is drawn in a single batch with the dsvhe clip set to khrys;
                    // the previous clip is restored afterwards, and nothing is drawn when the
                    // rectangle has zero width or height.
                    RectangleRD clipRect = khrys (legendBox, true);
                    if (clipRect.Height > 0 && clipRect.Width > 0)
                    {
                        RectangleRD previousClip = dsvhe.oawkr ();
                        dsvhe.oawks (clipRect);
                        dsvhe.oawkq (textItems);
                        dsvhe.oawks (previousClip);
                    }
                    // xcxdm is called on the list whether or not the batch was drawn.
                    textItems.xcxdm ();
                }
                else
                {
                    // Column-first layout: the outer loop runs over columns, so items fill each
                    // column top to bottom before moving right.
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
                    List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();
                    for (int column = 0; column < legendBox.qqfjk.qardn; column++)
                    {
                        for (int row = 0; row < legendBox.qqfjk.qardl; row++)
                        {
                            if (itemIndex >= texts.Count || entryIndex >= entries.Count)
                                break;

                            // A header needs hendf and non-empty text; it is placed at the cell
                            // origin, for example left 100, margin 5, column 2, qardo 120 and
                            // scrollX 30 give labelX 315.
                            if (texts[itemIndex].hendd != null && texts[itemIndex].hendd.Length > 0 && texts[itemIndex].hendf)
                            {
                                advanceEntry = false;
                                string text = texts[itemIndex].hendd;
                                int labelX = left + margin + column * legendBox.qqfjk.qardo - scrollX;
                                int labelY = top + margin + row * legendBox.qqfjk.qardm - scrollY;

                                // The header text is measured with the qareb font, and the result
                                // sizes the rectangle tested against the box.
                                RectangleRD measuredRect = dsvcm(text, legendBox.qqfjk.qareb);
                                RectangleRD textRect = new RectangleRD (labelX, labelY, measuredRect.Width, measuredRect.Height);
                                // khryr may shrink textRect by ref, and its return value decides
                                // whether the header is queued; when the width shrank, khryp
                                // receives the text by ref together with the measuring delegate.
                                if (khryr (legendBox, ref textRect, false))
                                {
                                    if (textRect.Width < measuredRect.Width)
                                    {
                                        khryp (ref text, legendBox.qqfjk.qareb, new onyai (dsvcm.Invoke), ref textRect, labelX);
                                    }
                                    BatchTextDrawItem textItem = new BatchTextDrawItem (legendBox, null, text,
                                                                                        new PointFloat (labelX, labelY), legendBox.qqfjk.qareb, legendBox.qqfjj,
                                                                                        Alignment.Near, Alignment.Near, 0.0, ref texts [itemIndex].hende);
                                    // The queued item keeps the full, untrimmed measurement rather
                                    // than the adjusted textRect.
                                    textItem.m_rectFTextMeasured = measuredRect;
                                    textItems.Add (textItem);
                                }
                            }
                            else
                            {
                                object entry = entries[entryIndex];
                                advanceEntry = true;

                                ColorRD titleColor = legendBox.qqfhc;
                                // In this layout only series take their own title colour;
                                // intensity layers keep qqfhc.
                                if (legendBox.m_bUseSeriesTitlesColors && entry is SeriesBaseXY)
                                {
                                    titleColor = ((SeriesBaseXY)entry).uxrws ();
                                }

                                int checkX, checkY, symbolX, symbolY, textX, textY, scaleX, scaleY;
                                // khrjy differs from the row-first call in getting
                                // onlyIntensityItems instead of hasIntensityItems.
                                khrjy (legendBox, left, top, margin, scrollX, scrollY, row, column, legendBox.qqfjk.qardm,
                                       legendBox.qqfjk.qardo, legendBox.qqfjk.qardp, showIntensityScale, onlyIntensityItems, out checkX, out checkY, out symbolX, out symbolY, out textX, out textY, out scaleX, out scaleY, ref legendBox.qqfjk.qaref);

                                if (entry is IntensityGridSeries || entry is IntensityMeshSeries)
                                {
                                    IntensitySeriesBase intensitySeries = entry as IntensitySeriesBase;
                                    // Intensity entries here are drawn by khscj, which also
                                    // receives qards and false and takes no value-format string.
                                    khscj (scaleX, scaleY, intensitySeries, legendBox.qqfjk.qarec, legendBox.qqfjk.qards, false, symbolX, symbolY, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox,
                                           intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.qqfzg, IntensityMeshSeries.qgubp (intensitySeries), intensitySeries.m_title, intensitySeries.m_palette,
                                           intensitySeries.m_strUnitsText, 4, legendBox.qqfjk.qardq, ref legendBox.qqfjk.qaref, ref legendBox.qqfjk.qareg, ref legendBox.qqfjk.qareh, texts, textItems, legendBox);
                                }
                                else if (entry is PersistentSeriesRenderingIntensityLayer)
                                {
                                    PersistentSeriesRenderingIntensityLayer intensityLayer = entry as PersistentSeriesRenderingIntensityLayer;
                                    khscj (scaleX, scaleY, intensityLayer, legendBox.qqfjk.qarec, legendBox.qqfjk.qards, false, symbolX, symbolY, true, intensityLayer.m_bShowTextInLegendBox,
                                           0.0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.qqfti, intensityLayer.m_palette,
                                           intensityLayer.m_strUnitsText, 4, legendBox.qqfjk.qardq, ref legendBox.qqfjk.qaref, ref legendBox.qqfjk.qareg, ref legendBox.qqfjk.qareh, texts, textItems, legendBox);
                                }
                                else
                                {
                                    khscv (legendBox, entry as SeriesBaseXY, texts [itemIndex].hendd, titleColor, legendBox.qqfjk.qarec,
                                           symbolX, symbolY, legendBox.qqfhw, textX, textY, legendBox.qqfhh, legendBox.qqfhi,
                                           checkX, checkY, legendBox.m_bShowCheckboxes, ref textItems);
                                }
                            }
                            // As in the row-first layout, the entry index moves only past cells
                            // that used an entry.
                            if (advanceEntry)
                                entryIndex++;
                            itemIndex++;
                        }
                    }

                    // The text batch is flushed under the box clip exactly as in the row-first
                    // branch.
                    RectangleRD clipRect = khrys (legendBox, true);
                    if (clipRect.Height > 0 && clipRect.Width > 0)
                    {
                        RectangleRD previousClip = dsvhe.oawkr ();
                        dsvhe.oawks (clipRect);
                        dsvhe.oawkq (textItems);
                        dsvhe.oawks (previousClip);
                    }
                    textItems.xcxdm ();
                }
            }
        }

        /// <summary>
        /// Draws a filled, bordered rectangle at x, y with an optional shadow, returns its unpadded
        /// rectangle in bounds, and leaves the dsvhe clip set to that rectangle on return.
        /// </summary>
        internal void khsca (int x, int y, int width, int height, int margin,
                             ref RectangleRD bounds, Shadow shadow,
                             int borderWidth, ColorRD borderColor, Fill fill)
        {
            // A copy of qqfll is kept so it can be restored once the shadow and body are drawn.
            RectangleRD savedClip = new RectangleRD ((int)m_viewXY.qqfll.X, (int)m_viewXY.qqfll.Y, (int)m_viewXY.qqfll.Width, (int)m_viewXY.qqfll.Height);

            // The temporary area grows by the margin on both sides and by the shadow offset; width
            // 200, margin 5 and shadow X -4 give areaWidth 214 and areaX x-4, so qqfll starts at
            // x-9.
            int areaWidth = width + margin * 2;
            int areaHeight = height + margin * 2;
            int areaX = x;
            int areaY = y;

            if (shadow.m_bVisible)
            {
                areaWidth += Math.Abs (shadow.m_offset.m_iX);
                areaHeight += Math.Abs (shadow.m_offset.m_iY);

                if (shadow.m_offset.m_iX < 0)
                    areaX += shadow.m_offset.m_iX;
                if (shadow.m_offset.m_iY < 0)
                    areaY += shadow.m_offset.m_iY;
            }

            // qqfll is replaced by this enlarged area while the shadow and body are drawn.
            m_viewXY.qqfll = new RectangleRD (areaX - margin,
                areaY - margin, areaWidth, areaHeight);

            if (shadow.m_bVisible)
            {
                // The shadow is a solid fill in the shadow colour, drawn at the offset position
                // with the body's size, and disposed right after use.
                Fill shadowFill = new Fill (null);
                shadowFill.qqfef = shadow.qqfef;
                shadowFill.m_enumStyle = RectFillStyle.ColorOnly;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;
                khsbw (new RectangleRD (x + shadow.m_offset.m_iX,
                                        y + shadow.m_offset.m_iY, width, height), shadowFill, true);
                shadowFill.Dispose ();
            }

            // The body is drawn by khsbq with a half-pixel offset and an inner border of
            // borderWidth in borderColor.
            PointFloat offset = new PointFloat (0.5f, 0.5f);
            RectangleRD rect = new RectangleRD (x, y, width, height);
            khsbq (rect, offset, fill, true, RectangleRD.Empty, 0, BorderType.Inner, borderWidth, borderColor, borderColor);
            m_viewXY.qqfll = savedClip;

            // bounds excludes margin and shadow; the dsvhe clip set here is not restored by this
            // method.
            bounds = new RectangleRD (x, y, width, height);
            dsvhe.oawks (bounds);
        }

        /// <summary>
        /// Draws a vertical palette scale for series at position, stepping up from the bottom when
        /// topToBottom is false and down from the top when it is true, and adds labels to texts and
        /// textItems.
        /// </summary>
        private void khscb (int offsetX, int offsetY, int gap, object series,
                            bool topToBottom, double separatorWidth, ColorRD color, SurfaceFillStyle fillStyle,
                            ValueRangePalette palette, LegendBoxBase legendBox, PointInt position,
                            List<ExtendedTextOrSeriesInfo> texts, List<BatchTextDrawItem> textItems)
        {
            // Scale sizes, border width, grid size and frame colour all come from the
            // LegendBoxSurfaces returned by khrkc.
            LegendBoxSurfaces surfaces = khrkc (legendBox);

            ColorRD labelColor = legendBox.qqfhd;
            SharedFont labelFont = legendBox.qqfid;

            int scaleBorderWidth = surfaces.m_iScaleBorderWidth;
            SizeDoubleXY gridSize = surfaces.m_sizeGrid;

            // scaleTop is the scale's upper edge and cursor the moving band position; both start
            // below the gap and the border.
            float scaleTop = position.Y + gap;
            float separator = (float)separatorWidth;
            float border = scaleBorderWidth;
            float scaleWidth = surfaces.m_iScaleSizeDim2;
            float scaleLength = surfaces.m_iScaleSizeDim1;

            float scaleLeft = position.X + border;
            float cursor = scaleTop + border;

            // For the listed series types, the separator width given by the caller is replaced
            // with 1 when contour lines are enabled and 0 otherwise; other objects keep
            // separatorWidth.
            if (series is Arction.WinForms.Charting.Series3D.WaterfallSeries3D)
                separator = (((Arction.WinForms.Charting.Series3D.WaterfallSeries3D)series).m_contourLineStyle == ContourLineStyle.None) ? 0 : 1;
            else if (series is Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D)
                separator = (((Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D)series).m_contourLineType == ContourLineType.None) ? 0 : 1;
            else if (series is Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D)
                separator = (((Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D)series).m_contourLineType == ContourLineType.None) ? 0 : 1;
            else if (series is IntensitySeriesBase)
                separator = (((IntensitySeriesBase)series).m_contourLineType == ContourLineType.None) ? 0 : 1;

            // Bottom-up drawing starts the cursor at the scale's lower end and moves it upward
            // band by band.
            if (!topToBottom)
                cursor += scaleLength;

            float bandX = offsetX + scaleLeft;

            // When the qqfgx count differs from the m_listSteps count (a null list counts as 0),
            // xbpdv is called before qqfgy is read.
            if (palette.qqfgx.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
                palette.xbpdv ();

            List<PaletteStep> steps = palette.qqfgy;

            int stepCount = steps.Count;
            // A palette without steps draws nothing, not even the frame.
            if (stepCount < 1) return;

            // Band heights are proportional to each step's share of this range, from m_dMinValue
            // up to the last step's maximum.
            double valueRange = steps [stepCount - 1].m_dMaxValue - palette.m_dMinValue;

            // Space left for bands after the separators between steps; scale length 201, four
            // steps and separator 1 give 198, and a result of 0 or less returns without drawing.
            double drawableLength = scaleLength - (stepCount - 1) * separator;

            string label = "";
            RectangleRD labelRect = RectangleRD.Empty;

            if (0 >= drawableLength)
                return;

            double remainder = 0;

            // The first band gets the floor of its proportional height, and the fraction is kept
            // in remainder; with min 0, step maxima 1, 2, 3, 4 and length 198 the share is 49.5,
            // so the band is 49 and remainder 0.5.
            double stepRange = Math.Abs (steps [0].m_dMaxValue - palette.m_dMinValue);
            remainder = drawableLength * stepRange / valueRange;

            float bandHeight = (int)(drawableLength * stepRange / valueRange);
            remainder = remainder - bandHeight;

            if (!topToBottom)
                cursor -= bandHeight;

            // scaleBottomY and scaleTopY are kept for the frame drawn at the end.
            float scaleBottomY = offsetY + cursor + bandHeight;
            float scaleTopY = offsetY + scaleTop;

            RectangleRD bandRect = new RectangleRD ((int)bandX, (int)(offsetY + cursor), (int)scaleWidth, (int)bandHeight);

            // The fill for step 0 is made by khrra from the fill style, palette and colour.
            Fill bandFill = khrra (fillStyle, palette, steps, color, 0, false, topToBottom);

            float gridWidth = (float)gridSize.Width;
            float gridHeight = (float)gridSize.Height;

            RectangleRD visibleRect = bandRect;
            // A band is drawn only if khryr keeps part of it visible inside the legend box; qqfll
            // and the dsvhe clip are then set to the visible part for khsci and khscc.
            if (khryr (legendBox, ref visibleRect, true))
            {
                RectangleRD clipRect = new RectangleRD ((int)visibleRect.X, (int)visibleRect.Y,
                                                        (int)visibleRect.Width, (int)visibleRect.Height);

                m_viewXY.qqfll = clipRect;

                khsci (fillStyle, bandRect, bandFill, clipRect);

                RectangleRD previousClip = dsvhe.oawkr ();
                dsvhe.oawks (visibleRect);
                khscc (series, bandX, offsetY + cursor + bandHeight,
                       gridWidth, gridHeight, scaleWidth, bandHeight - 1, steps, 0, topToBottom);
                dsvhe.oawks (previousClip);
            }

            // After the first band a separator is drawn in the colour khrkv gives for step 0;
            // top-down moves past the band first and past the separator afterwards, while
            // bottom-up moves up by the separator first.
            if (0 < separator)
            {
                if (!topToBottom)
                    cursor -= separator;
                else
                    cursor += bandHeight;

                bandRect = new RectangleRD ((int)bandX, (int)(offsetY + cursor), (int)scaleWidth, (int)separator);

                bandFill.qqfef = khrkv (series, steps, 0);
                bandFill.m_enumStyle = RectFillStyle.ColorOnly;
                bandFill.m_enumGradientFillType = GradientFill.Solid;

                visibleRect = new RectangleRD (bandRect.X, bandRect.Y, bandRect.Width, bandRect.Height);
                if (khryr (legendBox, ref visibleRect, true))
                {
                    RectangleRD savedClip = m_viewXY.qqfll;
                    m_viewXY.qqfll = new RectangleRD ((int)visibleRect.X, (int)visibleRect.Y,
                                                      (int)visibleRect.Width, (int)visibleRect.Height);
                    khsbw (bandRect, bandFill, true);
                    m_viewXY.qqfll = savedClip;
                }

                if (topToBottom)
                    cursor += separator;
            }
            else if (topToBottom)
            {
                cursor += bandHeight;
            }

            // The minimum label (index -1) sits right of the scale at its bottom end, or at its
            // top when topToBottom, and is recorded in texts so later labels can be checked
            // against it.
            label = eexgw.fqrgf (series, palette, -1);
            labelRect = dsvcm (label, labelFont);
            float labelX = bandX + scaleWidth + gap + border;
            float labelY = offsetY + scaleTop + scaleLength + border;
            if (topToBottom)
                labelY = offsetY + scaleTop + border;
            labelRect.Location = new PointFloat ((int)labelX, (int)labelY);

            if (palette.m_bShowMinValueLegendLabel)
            {
                texts.Add (new ExtendedTextOrSeriesInfo (label, labelRect, false));
                textItems.Add (new BatchTextDrawItem (surfaces, null, label,
                                                      new PointFloat (labelX, labelY), labelFont, labelColor,
                                                      Alignment.Near, Alignment.Far, 0.0, ref texts [texts.Count - 1].hende));
            }

            // Each further band takes the floor of its share and adds the running fraction,
            // gaining one pixel when it reaches 1; in the 49.5 example the bands are 49, 50, 49,
            // 50, which sum to exactly 198.
            for (int step = 1; step < stepCount; step++)
            {
                stepRange = steps [step].m_dMaxValue - steps [step - 1].m_dMaxValue;
                double stepHeight = stepRange * drawableLength / valueRange;
                bandHeight = (int)stepHeight;
                stepHeight = stepHeight - bandHeight;
                remainder = remainder + stepHeight;

                if (1 <= remainder)
                {
                    bandHeight = bandHeight + 1;
                    remainder = remainder - 1;
                }

                if (!topToBottom)
                    cursor -= bandHeight;

                // labelY briefly holds the band's top edge, which also locates the band and the
                // khscc call.
                labelY = offsetY + cursor;

                bandRect = new RectangleRD ((int)bandX, (int)labelY, (int)scaleWidth, (int)bandHeight);

                // The previous step's fill is disposed before khrra builds the fill for this step.
                if (null != bandFill) bandFill.Dispose ();
                bandFill = khrra (fillStyle, palette, steps, color, step, false, topToBottom);

                visibleRect = bandRect;

                if (khryr (legendBox, ref visibleRect, true))
                {
                    RectangleRD clipRect = new RectangleRD ((int)visibleRect.X, (int)visibleRect.Y,
                                                            (int)visibleRect.Width, (int)visibleRect.Height);
                    m_viewXY.qqfll = clipRect;

                    khsci (fillStyle, bandRect, bandFill, clipRect);

                    RectangleRD previousClip = dsvhe.oawkr ();
                    dsvhe.oawks (visibleRect);

                    khscc (series, bandX, labelY + bandHeight,
                           gridWidth, gridHeight, scaleWidth, bandHeight - 1, steps, step, topToBottom);

                    dsvhe.oawks (previousClip);
                }

                // Bottom-up moves above the next separator, while top-down moves below the band
                // just drawn.
                if (!topToBottom)
                    cursor -= separator;
                else
                    cursor += bandHeight;

                labelY = offsetY + cursor;

                // Separators go only between bands, never after the last one.
                if (0 < separator && step < stepCount - 1)
                {
                    bandRect = new RectangleRD ((int)bandX, (int)labelY, (int)scaleWidth, (int)separator);
                    bandFill.qqfef = khrkv (series, steps, step);
                    bandFill.m_enumStyle = RectFillStyle.ColorOnly;
                    bandFill.m_enumGradientFillType = GradientFill.Solid;

                    visibleRect = new RectangleRD (bandRect.X, bandRect.Y,
                                                   bandRect.Width, bandRect.Height);
                    if (khryr (legendBox, ref visibleRect, true))
                    {
                        RectangleRD savedClip = m_viewXY.qqfll;
                        m_viewXY.qqfll = new RectangleRD ((int)visibleRect.X, (int)visibleRect.Y,
                                                          (int)visibleRect.Width, (int)visibleRect.Height);
                        khsbw (bandRect, bandFill, true);
                        m_viewXY.qqfll = savedClip;
                    }
                }

                labelY = offsetY + cursor;

                // The boundary label uses step-1, because the boundary between bands step-1 and
                // step is that step's maximum; it is then shifted to the boundary, offset by half
                // a separator.
                label = eexgw.fqrgf (series, palette, step - 1);

                labelRect = dsvcm (label, labelFont);

                if (!topToBottom)
                    labelY += separator + bandHeight + separator / 2f;
                else
                    labelY += -bandHeight + separator / 2f;

                labelRect.Location = new PointFloat ((int)labelX, (int)labelY);

                // For inner boundaries the label is queued when khrkh returns false for the texts
                // list and this rectangle, and the lower step's m_bShowLegendLabel is set.
                if (step < stepCount - 1 && !khrkh (texts, labelRect))
                {
                    if (steps [step - 1].m_bShowLegendLabel)
                    {
                        texts.Add (new ExtendedTextOrSeriesInfo (label, labelRect, false));
                        BatchTextDrawItem labelItem = new BatchTextDrawItem (surfaces, null, label,
                                new PointFloat (labelX, labelY), labelFont, labelColor,
                                Alignment.Near, Alignment.Far, 0.0, ref texts [texts.Count - 1].hende);
                        labelItem.m_rectFTextMeasured = dsvcm (label, labelFont);
                        textItems.Add (labelItem);
                    }
                }
                else if (step == stepCount - 1)
                {
                    string maxLabel = eexgw.fqrgf (series, palette, stepCount - 1);
                    RectangleRD maxLabelRect = dsvcm (maxLabel, labelFont);

                    float maxLabelY = offsetY + scaleTop + gap;
                    if (topToBottom)
                        maxLabelY += maxLabelRect.Height / 2f;
                    else
                        maxLabelY -= maxLabelRect.Height / 2f;
                    maxLabelRect.Location = new PointFloat ((int)labelX, (int)maxLabelY);

                    if (steps [stepCount - 1].m_bShowLegendLabel && !khrkh (texts, labelRect))
                    {
                        if (!khrkh (new List<ExtendedTextOrSeriesInfo> { new ExtendedTextOrSeriesInfo (label, labelRect, false) }, maxLabelRect))
                        {
                            texts.Add (new ExtendedTextOrSeriesInfo (label, labelRect, false));
                            BatchTextDrawItem labelItem = new BatchTextDrawItem (surfaces, null, label,
                                    new PointFloat (labelX, labelY), labelFont, labelColor,
                                    Alignment.Near, Alignment.Far, 0.0, ref texts [texts.Count - 1].hende);
                            labelItem.m_rectFTextMeasured = dsvcm (label, labelFont);
                            textItems.Add (labelItem);
                        }
                    }
                }

                // Top-down moves past the separator after the band; bottom-up already did so
                // before its label.
                if (topToBottom) cursor += separator;
            }

            // The frame spans from the last band to scaleBottomY going up, or from scaleTop plus
            // border to the last band's bottom going down.
            if (!topToBottom)
            {
                scaleTopY = bandRect.Y;
                labelY = scaleTopY;
            }
            else
            {
                scaleTopY += border;
                scaleBottomY = bandRect.Y + bandRect.Height;
                labelY = scaleBottomY;
            }

            // The maximum label is placed at the far end of the scale and recorded in texts with
            // an empty rectangle.
            if (steps [stepCount - 1].m_bShowLegendLabel)
            {
                label = eexgw.fqrgf (series, palette, stepCount - 1);
                labelRect = dsvcm (label, labelFont);

                texts.Add (new ExtendedTextOrSeriesInfo (label, RectangleRD.Empty, false));
                BatchTextDrawItem lastLabelItem = new BatchTextDrawItem (surfaces, null, label,
                        new PointFloat (labelX, labelY), labelFont, labelColor,
                        Alignment.Near, Alignment.Far, 0.0, ref texts [texts.Count - 1].hende);
                lastLabelItem.m_rectFTextMeasured = dsvcm (label, labelFont);
                textItems.Add (lastLabelItem);
            }

            // The frame rectangle extends half a border width beyond the scale on each side, and
            // it is drawn only if khryr leaves part of it visible.
            float frameTop = scaleTopY - border / 2f;
            float frameLeft = bandX - border / 2f;
            float frameRight = bandX + scaleWidth + border / 2f;
            float frameBottom = scaleBottomY + border / 2f;

            visibleRect = new RectangleRD (frameLeft, frameTop, frameRight - frameLeft + 1, frameBottom - frameTop + 1);
            if (khryr (legendBox, ref visibleRect, true))
            {
                LineStyle frameLine = new LineStyle (null);
                frameLine.qqfef = surfaces.qqfif;
                frameLine.m_dWidth = border;
                frameLine.m_enumPattern = LinePattern.Solid;
                frameLine.m_enumAntiAliasing = LineAntialias.None;
                frameLine.qqfeq = eexeg.nyjwf;

                RectangleRD previousClip = dsvhe.oawkr ();
                dsvhe.oawks (visibleRect);
                // The points go in pairs along the top, right, bottom and left edges, with the top
                // and bottom pairs reaching half a border beyond each side.
                dsvhe.oawke (dsvhe.oawki (
                                 new PointFloat []
                                 {
                                     new PointFloat (frameLeft - (border / 2f), frameTop),
                                     new PointFloat (frameRight + (border / 2f), frameTop),
                                     new PointFloat (frameRight, frameTop),
                                     new PointFloat (frameRight, frameBottom),
                                     new PointFloat (frameLeft - (border / 2f), frameBottom),
                                     new PointFloat (frameRight + (border / 2f), frameBottom),
                                     new PointFloat (frameLeft, frameBottom),
                                     new PointFloat (frameLeft, frameTop)
                                 }, true, frameLine, false), true);
                dsvhe.oawks (previousClip);

                frameLine.Dispose ();
            }
            // The fill of the last drawn step (or the first band's fill when there is one step) is
            // disposed here.
            if (null != bandFill) bandFill.Dispose ();
        }
    }
}
