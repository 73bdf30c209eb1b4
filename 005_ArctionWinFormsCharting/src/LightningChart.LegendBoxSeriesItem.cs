/*
 * Draws one legend-box entry for an XY series: an icon whose shape depends on the series type, the
 * title, and an optional visibility check box. Most icons reuse the series' own line or point
 * style. Those styles are overwritten with legend-sized values, a render item is built from them,
 * and the saved values are put back, so each change is undone before its branch ends. Fill-based
 * icons also swap m_viewXY.qqfll for the icon rectangle while the fill is drawn, then restore the
 * old rectangle. Each draw sits between reading a value with dsvhe.oawkr and passing that value
 * back to dsvhe.oawks. The title is not drawn here; it is added to the caller's list for later
 * batch drawing.
 */
namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart
        : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// All geometry is in pixels. The icon is iconWidth by iconHeight and centred vertically on
        /// iconCenterY. The item row runs from itemY to itemY + itemHeight, and the check box is an
        /// itemHeight square at checkBoxX. The series argument must not be null, since its type is
        /// tested and its fields are read without checks. textItems is only ever appended to.
        /// </summary>
        private void DrawLegendBoxSeriesItem(Views.LegendBoxBase legendBox, SeriesXY.SeriesBaseXY series, string title, RenderingDefinitions.ColorRD titleColor, RenderingDefinitions.SharedFont titleFont, int checkBoxX, int itemY, int itemHeight, int iconX, int iconCenterY, int iconWidth, int iconHeight, int titleX, int titleY, bool showCheckBox, ref System.Collections.Generic.List<RenderingDefinitions.BatchTextDrawItem> textItems)
        {
            // Both rectangles are set after the icon branch. measuredTitle keeps the untrimmed
            // size so it can be compared with titleRect after khryr has adjusted it.
            RenderingDefinitions.RectangleRD measuredTitle;
            RenderingDefinitions.RectangleRD titleRect;
            // When icons are hidden, the whole type dispatch is skipped, but the title and check
            // box below are still produced. A series that matches none of the type tests below
            // also gets no icon.
            if (legendBox.m_bShowIcons)
            {
                // AreaSeries and HighLowSeries are excluded here so they go on to the later type
                // tests. The order of these else-if tests decides which icon a series gets when it
                // fits several of the tested types.
                if (series is SeriesXY.PointLineSeriesBase && !(series is SeriesXY.AreaSeries) && !(series is SeriesXY.HighLowSeries))
                {
                    SeriesXY.PointLineSeriesBase pointLineSeries = series as SeriesXY.PointLineSeriesBase;
                    // The line icon is drawn only when the series line is visible. The point
                    // marker below is tested separately, so a series with both visible gets its
                    // marker drawn after, and centred on, the line.
                    if (pointLineSeries.m_bLineVisible)
                    {
                        // The series' own line style object is used here. qqfeq is saved, set to
                        // eexeg.nyjwf only while oawll builds the legend item, and restored
                        // straight after. If it were left set, the style would keep the legend
                        // value after this method returns.
                        eexeg savedLineMode = pointLineSeries.m_lineStyle.qqfeq;
                        pointLineSeries.m_lineStyle.qqfeq = eexeg.nyjwf;
                        // The icon line is one horizontal segment from iconX to iconX + iconWidth
                        // at iconCenterY, using the series' colour, width and pattern.
                        eexkt lineItem = dsvhe.oawll(iconWidth, new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)iconX, (float)iconCenterY), new RenderingDefinitions.PointFloat((float)(iconX + iconWidth), (float)iconCenterY)}, pointLineSeries.m_lineStyle);
                        pointLineSeries.m_lineStyle.qqfeq = savedLineMode;
                        // khrys is called with true here. The item is drawn only when the returned
                        // rectangle has positive width and height; a zero or negative size skips
                        // drawing silently.
                        RenderingDefinitions.RectangleRD iconClip = khrys(legendBox, true);
                        if (iconClip.Width > 0f && iconClip.Height > 0f)
                        {
                            // The value read by oawkr before oawks is passed back to oawks after
                            // drawing, so the setting in force for the rest of the legend is
                            // unchanged by this icon.
                            RenderingDefinitions.RectangleRD savedClip = dsvhe.oawkr();
                            dsvhe.oawks(iconClip);
                            dsvhe.oawke(lineItem, true);
                            dsvhe.oawks(savedClip);
                        }
                    }
                    if (pointLineSeries.m_bPointsVisible)
                    {
                        // Width, height and border width are all overwritten below to fit the
                        // icon, so all three are saved first and restored once the point item is
                        // built.
                        double savedWidth = pointLineSeries.m_pointStyle.m_dWidth;
                        double savedHeight = pointLineSeries.m_pointStyle.m_dHeight;
                        double savedBorderWidth = pointLineSeries.m_pointStyle.m_dBorderWidth;
                        // The aspect ratio keeps the marker's proportions while its larger side
                        // becomes half the icon size. Example: a 10 by 20 point in a 30 by 16 icon
                        // gives aspect 0.5, width 0.5*30*0.5 = 7.5 and height 8. A 20 by 10 point
                        // gives aspect 2, width 15 and height 0.5*16/2 = 4. A positive width over
                        // a zero height gives infinity, so the second branch runs and the height
                        // becomes 0.
                        float aspect = (float)(savedWidth / savedHeight);
                        if (aspect < 1f)
                        {
                            pointLineSeries.m_pointStyle.m_dWidth = 0.5 * iconWidth * aspect;
                            pointLineSeries.m_pointStyle.m_dHeight = 0.5 * iconHeight;
                        }
                        else
                        {
                            pointLineSeries.m_pointStyle.m_dWidth = 0.5 * iconWidth;
                            pointLineSeries.m_pointStyle.m_dHeight = 0.5 * iconHeight / aspect;
                        }
                        // A positive border is set to exactly 2 so a thick plot border fits the
                        // small marker. A zero or negative border width is left as it is.
                        if (0d < pointLineSeries.m_pointStyle.m_dBorderWidth)
                        {
                            pointLineSeries.m_pointStyle.m_dBorderWidth = 2d;
                        }
                        int pointX = iconX;
                        int pointY = iconCenterY;
                        eexkt pointItem;
                        RenderingDefinitions.RectangleRD pointClip;
                        // Flag shapes are moved by a quarter of the vector (0, iconHeight) rotated
                        // by the flag angle, truncated to int. Example: at angle 0 the vector is
                        // unchanged, so pointX stays the same and pointY grows by iconHeight/4,
                        // which is 4 for a 16-pixel icon.
                        if (pointLineSeries.m_pointStyle.m_enumShape == Shape.Flag || pointLineSeries.m_pointStyle.m_enumShape == Shape.FlagLightning)
                        {
                            float angle = (float)MathRoutines.DegreesAsRadians(pointLineSeries.m_pointStyle.m_dAngle);
                            SharpDX.Vector2 offset = new SharpDX.Vector2(0f, (float)iconHeight);
                            SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(offset, SharpDX.Matrix.RotationZ(angle));
                            offset.X = rotated.X / 4f;
                            offset.Y = rotated.Y / 4f;
                            pointX -= (int)offset.X;
                            pointY += (int)offset.Y;
                        }
                        // The marker is centred horizontally in the icon at pointX + iconWidth/2
                        // (integer division) and vertically at pointY. The series point style is
                        // restored on the next lines, before any drawing happens.
                        pointItem = dsvhe.oawkv(new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)(pointX + iconWidth / 2), (float)pointY)}, ExtensionsClass.xcxfj(pointLineSeries.m_pointStyle), default(RenderingDefinitions.PointColoringTarget), null);
                        pointLineSeries.m_pointStyle.m_dWidth = savedWidth;
                        pointLineSeries.m_pointStyle.m_dHeight = savedHeight;
                        pointLineSeries.m_pointStyle.m_dBorderWidth = savedBorderWidth;
                        pointClip = khrys(legendBox, true);
                        if (pointClip.Width > 0f && pointClip.Height > 0f)
                        {
                            RenderingDefinitions.RectangleRD savedClip = dsvhe.oawkr();
                            dsvhe.oawks(pointClip);
                            dsvhe.oawke(pointItem, true);
                            dsvhe.oawks(savedClip);
                        }
                        // The point item is disposed only after oawke has used it.
                        if (pointItem != null)
                        {
                            pointItem.Dispose();
                        }
                    }
                }
                else if (series is SeriesXY.BlockSeriesBase)
                {
                    SeriesXY.BlockSeriesBase blockSeries = series as SeriesXY.BlockSeriesBase;
                    // This branch tests the series-wide m_bVisible flag, unlike the point-line
                    // branch, which tests m_bLineVisible.
                    if (blockSeries.m_bVisible)
                    {
                        // Rather than borrowing and restoring a series style, this branch builds a
                        // fresh LineStyle from the block series' line width and qqfef colour, with
                        // a solid pattern. It is disposed together with the line item after
                        // drawing.
                        LineStyle iconLineStyle = new LineStyle(null);
                        iconLineStyle.Width = blockSeries.m_dLineWidth;
                        iconLineStyle.Pattern = LinePattern.Solid;
                        iconLineStyle.Color = (System.Drawing.Color)blockSeries.qqfef;
                        iconLineStyle.AntiAliasing = LineAntialias.Normal;
                        iconLineStyle.qqfeq = eexeg.nyjwf;
                        // The segment has the same geometry as the point-line icon: horizontal
                        // across the full icon width at iconCenterY.
                        eexkt lineItem = dsvhe.oawll(iconWidth, new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)iconX, (float)iconCenterY), new RenderingDefinitions.PointFloat((float)(iconX + iconWidth), (float)iconCenterY)}, iconLineStyle);
                        // khrys is called with false here, unlike the line branches that pass
                        // true.
                        RenderingDefinitions.RectangleRD iconClip = khrys(legendBox, false);
                        if (iconClip.Width > 0f && iconClip.Height > 0f)
                        {
                            RenderingDefinitions.RectangleRD savedClip = dsvhe.oawkr();
                            dsvhe.oawks(iconClip);
                            dsvhe.oawke(lineItem, true);
                            dsvhe.oawks(savedClip);
                        }
                        iconLineStyle.Dispose();
                        lineItem.Dispose();
                    }
                }
                else if (series is SeriesXY.LineCollection)
                {
                    SeriesXY.LineCollection lineCollection = series as SeriesXY.LineCollection;
                    // Here qqfeq is restored only after the draw call, not straight after oawll as
                    // in the point-line branch, so the series style stays modified while drawing.
                    eexeg savedLineMode = lineCollection.m_lineStyle.qqfeq;
                    lineCollection.m_lineStyle.qqfeq = eexeg.nyjwf;
                    eexkt lineItem = dsvhe.oawll(iconWidth, new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)iconX, (float)iconCenterY), new RenderingDefinitions.PointFloat((float)(iconX + iconWidth), (float)iconCenterY)}, lineCollection.m_lineStyle);
                    RenderingDefinitions.RectangleRD iconClip = khrys(legendBox, true);
                    if (iconClip.Width > 0f && iconClip.Height > 0f)
                    {
                        RenderingDefinitions.RectangleRD savedClip = dsvhe.oawkr();
                        dsvhe.oawks(iconClip);
                        dsvhe.oawke(lineItem, true);
                        dsvhe.oawks(savedClip);
                    }
                    lineCollection.m_lineStyle.qqfeq = savedLineMode;
                }
                else if (series is SeriesXY.ConstantLine)
                {
                    SeriesXY.ConstantLine constantLine = series as SeriesXY.ConstantLine;
                    eexeg savedLineMode = constantLine.m_lineStyle.qqfeq;
                    constantLine.m_lineStyle.qqfeq = eexeg.nyjwf;
                    // The original width is saved as a float and written back as a double. The
                    // icon line width is iconHeight/4 using integer division: a 16-pixel icon
                    // gives a 4-pixel line, and icons under 4 pixels tall give width 0.
                    float savedWidth = (float)constantLine.m_lineStyle.m_dWidth;
                    constantLine.m_lineStyle.m_dWidth = (double)(iconHeight / 4);
                    eexkt lineItem = dsvhe.oawll(iconWidth, new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)iconX, (float)iconCenterY), new RenderingDefinitions.PointFloat((float)(iconX + iconWidth), (float)iconCenterY)}, constantLine.m_lineStyle);
                    constantLine.m_lineStyle.qqfeq = savedLineMode;
                    constantLine.m_lineStyle.m_dWidth = (double)savedWidth;
                    RenderingDefinitions.RectangleRD iconClip = khrys(legendBox, true);
                    if (iconClip.Width > 0f && iconClip.Height > 0f)
                    {
                        RenderingDefinitions.RectangleRD savedClip = dsvhe.oawkr();
                        dsvhe.oawks(iconClip);
                        dsvhe.oawke(lineItem, true);
                        dsvhe.oawks(savedClip);
                    }
                }
                else if (series is SeriesXY.BarSeries)
                {
                    SeriesXY.BarSeries barSeries = series as SeriesXY.BarSeries;
                    // The legend fill is derived from m_fill through Fill.laajl and cached on the
                    // series. This method rebuilds it only while it is null, so later calls reuse
                    // the first result.
                    if (barSeries.m_fillLegendIcon == null)
                    {
                        barSeries.m_fillLegendIcon = Fill.laajl(barSeries.m_fill, true);
                        // Bitmap fills are switched to Stretch so the whole image fits the small
                        // icon rectangle.
                        if (barSeries.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            barSeries.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    // qqfll is copied here because it is replaced by the icon rectangle while
                    // khsbw draws the fill, and is written back at the end of the khryr block.
                    RenderingDefinitions.RectangleRD savedGraphArea = new RenderingDefinitions.RectangleRD(this.m_viewXY.qqfll.Location.X, this.m_viewXY.qqfll.Location.Y, this.m_viewXY.qqfll.Width, this.m_viewXY.qqfll.Height);
                    RenderingDefinitions.RectangleRD iconRect = new RenderingDefinitions.RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
                    // khryr takes the rectangle by ref and may adjust it; nothing is drawn when it
                    // returns false. The adjusted rectangle, truncated to whole pixels, becomes
                    // qqfll while the fill is drawn.
                    if (khryr(legendBox, ref iconRect, true))
                    {
                        this.m_viewXY.qqfll = new RenderingDefinitions.RectangleRD((float)((int)iconRect.X), (float)((int)iconRect.Y), (float)((int)iconRect.Width), (float)((int)iconRect.Height));
                        // The fill covers the full item row and is inset 3 pixels on each side
                        // horizontally. For example, a 30-pixel icon gets a 24-pixel-wide fill
                        // starting at iconX + 3.
                        khsbw(new RenderingDefinitions.RectangleRD((float)(iconX + 3), (float)itemY, (float)(iconWidth - 6), (float)itemHeight), barSeries.m_fillLegendIcon, true);
                        // A black 2-pixel baseline follows the bar orientation. For vertical bars
                        // it runs along the bottom of the item row across the full icon width, and
                        // khrys gets true.
                        if (this.m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            RenderingDefinitions.RectangleRD savedClip = dsvhe.oawkr();
                            RenderingDefinitions.RectangleRD iconClip = khrys(legendBox, true);
                            dsvhe.oawks(iconClip);
                            dsvhe.oawkt(new RenderingDefinitions.RectangleRD((float)iconX, (float)(itemY + itemHeight - 2), (float)iconWidth, 2f), RenderingDefinitions.ColorRD.Black);
                            dsvhe.oawks(savedClip);
                        }
                        else
                        {
                            // For horizontal bars the baseline is a vertical 2-pixel line at iconX
                            // + 1, iconWidth long and centred on the row. Example: with iconWidth
                            // 30 and itemHeight 16 it runs from itemY - 7 to itemY + 23, centred
                            // on itemY + 8. khrys gets false here.
                            RenderingDefinitions.RectangleRD savedClip = dsvhe.oawkr();
                            RenderingDefinitions.RectangleRD iconClip = khrys(legendBox, false);
                            dsvhe.oawks(iconClip);
                            dsvhe.oawkt(new RenderingDefinitions.RectangleRD((float)(iconX + 1), (float)(itemY - (iconWidth - itemHeight) / 2), 2f, (float)iconWidth), RenderingDefinitions.ColorRD.Black);
                            dsvhe.oawks(savedClip);
                        }
                        this.m_viewXY.qqfll = savedGraphArea;
                    }
                }
                else if (series is SeriesXY.Band)
                {
                    // The band icon follows the same cached-fill and qqfll swap steps as the bar
                    // icon, but draws no baseline. Here qqfll is saved only after khryr succeeds.
                    SeriesXY.Band band = series as SeriesXY.Band;
                    if (band.m_fillLegendIcon == null)
                    {
                        band.m_fillLegendIcon = Fill.laajl(band.m_fill, true);
                        if (band.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            band.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    RenderingDefinitions.RectangleRD iconRect = new RenderingDefinitions.RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
                    if (khryr(legendBox, ref iconRect, true))
                    {
                        RenderingDefinitions.RectangleRD savedGraphArea = new RenderingDefinitions.RectangleRD(this.m_viewXY.qqfll.Location.X, this.m_viewXY.qqfll.Location.Y, this.m_viewXY.qqfll.Width, this.m_viewXY.qqfll.Height);
                        this.m_viewXY.qqfll = new RenderingDefinitions.RectangleRD((float)((int)iconRect.X), (float)((int)iconRect.Y), (float)((int)iconRect.Width), (float)((int)iconRect.Height));
                        khsbw(new RenderingDefinitions.RectangleRD((float)(iconX + 3), (float)itemY, (float)(iconWidth - 6), (float)itemHeight), band.m_fillLegendIcon, true);
                        this.m_viewXY.qqfll = savedGraphArea;
                    }
                }
                else if (series is SeriesXY.StockSeries)
                {
                    SeriesXY.StockSeries stockSeries = series as SeriesXY.StockSeries;
                    // The up and down fills are cached separately in qqgdw and qqgdx. Each is
                    // built once from m_fillUp or m_fillDown, with bitmap fills stretched.
                    if (stockSeries.qqgdw == null)
                    {
                        stockSeries.qqgdw = Fill.laajl(stockSeries.m_fillUp, true);
                        if (stockSeries.qqgdw.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            stockSeries.qqgdw.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    if (stockSeries.qqgdx == null)
                    {
                        stockSeries.qqgdx = Fill.laajl(stockSeries.m_fillDown, true);
                        if (stockSeries.qqgdx.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            stockSeries.qqgdx.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    // The icon rectangle is built from the centre: its top is iconCenterY -
                    // iconHeight/2, and its size is the full icon.
                    RenderingDefinitions.RectangleRD iconRect = new RenderingDefinitions.RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
                    if (khryr(legendBox, ref iconRect, true))
                    {
                        RenderingDefinitions.RectangleRD savedGraphArea = new RenderingDefinitions.RectangleRD(this.m_viewXY.qqfll.Location.X, this.m_viewXY.qqfll.Location.Y, this.m_viewXY.qqfll.Width, this.m_viewXY.qqfll.Height);
                        this.m_viewXY.qqfll = new RenderingDefinitions.RectangleRD((float)((int)iconRect.X), (float)((int)iconRect.Y), (float)((int)iconRect.Width), (float)((int)iconRect.Height));
                        // halfWidth is the width of each of the two body fills. Example: iconWidth
                        // 30 gives (30 - 2)/2 = 14, so the left body starts at iconX and the right
                        // one at iconX + 15.
                        int halfWidth = (iconWidth - 2) / 2;
                        // Classic style draws two stick-and-body pairs. The first is a qqgds stick
                        // near the quarter point with the up fill on the left half. The second is
                        // a qqgdt stick near the three-quarter point with the down fill on the
                        // right half. Each stick is m_iStickWidth wide and starts 2 pixels above
                        // itemY. For iconWidth 30 and stick width 4, the first stick is at iconX +
                        // 7 - 2 - 1 = iconX + 4. Each body is 3*iconHeight/4 tall and starts
                        // iconHeight/3 + 1 above iconCenterY, so a 16-pixel icon gets 12 pixels
                        // starting 6 above the centre.
                        if (stockSeries.m_style == Charting.SeriesXY.StockStyle.Classic)
                        {
                            dsvhe.oawkt(new RenderingDefinitions.RectangleRD((float)(iconX + iconWidth / 4 - stockSeries.m_iStickWidth / 2 - 1), (float)(itemY - 2), (float)stockSeries.m_iStickWidth, (float)(iconHeight - 1)), stockSeries.qqgds);
                            khsbw(new RenderingDefinitions.RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 3 - 1), (float)halfWidth, (float)(3 * iconHeight / 4)), stockSeries.qqgdw, true);
                            dsvhe.oawkt(new RenderingDefinitions.RectangleRD((float)(iconX + iconWidth - iconWidth / 4 - stockSeries.m_iStickWidth / 2 - 1), (float)(itemY - 2), (float)stockSeries.m_iStickWidth, (float)(iconHeight - 1)), stockSeries.qqgdt);
                            khsbw(new RenderingDefinitions.RectangleRD((float)(iconX + iconWidth / 2), (float)(iconCenterY - iconHeight / 3 - 1), (float)halfWidth, (float)(3 * iconHeight / 4)), stockSeries.qqgdx, true);
                        }
                        else
                        {
                            // Otherwise, each half gets a 2-pixel stick and a four-point open
                            // polyline. The polyline forms a tick from stickX - 3 to stickX and
                            // another from stickX + 1 to stickX + 5, at different heights. In the
                            // left pair the left tick is near the bottom (itemY + iconHeight - 6)
                            // and the right one at itemY + 9. The right pair reverses this, using
                            // itemY + 3 and itemY + iconHeight - 6.
                            LineStyle tickLineStyle = new LineStyle(null);
                            tickLineStyle.qqfef = stockSeries.qqgds;
                            tickLineStyle.m_dWidth = 2d;
                            int stickX = iconX + iconWidth / 4 - 2;
                            dsvhe.oawkt(new RenderingDefinitions.RectangleRD((float)stickX, (float)(itemY - 2), 2f, (float)(iconHeight - 1)), stockSeries.qqgds);
                            // tickLineStyle is 2 pixels wide and carries qqgds, matching the stick
                            // drawn just before it.
                            eexkt tickItem = dsvhe.oawki(new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)(stickX - 3), (float)(itemY + iconHeight - 6)), new RenderingDefinitions.PointFloat((float)stickX, (float)(itemY + iconHeight - 6)), new RenderingDefinitions.PointFloat((float)(stickX + 1), (float)(itemY + 9)), new RenderingDefinitions.PointFloat((float)(stickX + 5), (float)(itemY + 9))}, true, tickLineStyle, false);
                            dsvhe.oawke(tickItem, true);
                            stickX = iconX + iconWidth - iconWidth / 4 - 2;
                            dsvhe.oawkt(new RenderingDefinitions.RectangleRD((float)stickX, (float)(itemY - 2), 2f, (float)(iconHeight - 1)), stockSeries.qqgdt);
                            // tickLineStyle is shared by both polylines, so its colour is switched
                            // to qqgdt before the second one is built.
                            tickLineStyle.qqfef = stockSeries.qqgdt;
                            tickItem = dsvhe.oawki(new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)(stickX - 3), (float)(itemY + 3)), new RenderingDefinitions.PointFloat((float)stickX, (float)(itemY + 3)), new RenderingDefinitions.PointFloat((float)(stickX + 1), (float)(itemY + iconHeight - 6)), new RenderingDefinitions.PointFloat((float)(stickX + 5), (float)(itemY + iconHeight - 6))}, true, tickLineStyle, false);
                            dsvhe.oawke(tickItem, true);
                            tickLineStyle.Dispose();
                        }
                        this.m_viewXY.qqfll = savedGraphArea;
                    }
                }
                else if (series is SeriesXY.HighLowSeriesBase)
                {
                    SeriesXY.HighLowSeriesBase highLowSeries = series as SeriesXY.HighLowSeriesBase;
                    // The icon grid: with iconX 0, iconWidth 30, iconCenterY 8 and iconHeight 16,
                    // left/middle/right are 0/15/30. top/upperQuarter/middleY/lowerQuarter/bottom
                    // are 0/4/8/12/16. The area, lines and points below are all placed on these
                    // coordinates.
                    int left = iconX;
                    int middle = left + iconWidth / 2;
                    int right = left + iconWidth;
                    int top = iconCenterY - iconHeight / 2;
                    int upperQuarter = top + iconHeight / 4;
                    int middleY = top + iconHeight / 2;
                    int bottom = top + iconHeight;
                    int lowerQuarter = bottom - iconHeight / 4;
                    // The rectangle tested by khryr is 2 pixels wider and taller than the icon.
                    // Its adjusted, truncated form replaces qqfll while this icon is drawn.
                    RenderingDefinitions.RectangleRD iconRect = new RenderingDefinitions.RectangleRD((float)left, (float)top, (float)(iconWidth + 2), (float)(iconHeight + 2));
                    if (khryr(legendBox, ref iconRect, true))
                    {
                        RenderingDefinitions.RectangleRD savedGraphArea = new RenderingDefinitions.RectangleRD(this.m_viewXY.qqfll.Location.X, this.m_viewXY.qqfll.Location.Y, this.m_viewXY.qqfll.Width, this.m_viewXY.qqfll.Height);
                        this.m_viewXY.qqfll = new RenderingDefinitions.RectangleRD((float)((int)iconRect.X), (float)((int)iconRect.Y), (float)((int)iconRect.Width), (float)((int)iconRect.Height));
                        // The twelve points, taken in threes, form four triangles. For
                        // HighLowSeries they cover the band between the high polyline
                        // (left,upperQuarter)-(middle,top)-(right,middleY) and the low polyline
                        // (left,bottom)-(middle,lowerQuarter)-(right,lowerQuarter), which are the
                        // paths the lines below trace. Other HighLowSeriesBase types fill from the
                        // high polyline down to the bottom edge instead.
                        RenderingDefinitions.PointFloat[] areaPoints = new RenderingDefinitions.PointFloat[0];
                        if (series is SeriesXY.HighLowSeries)
                        {
                            areaPoints = new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)left, (float)upperQuarter), new RenderingDefinitions.PointFloat((float)left, (float)bottom), new RenderingDefinitions.PointFloat((float)middle, (float)lowerQuarter), new RenderingDefinitions.PointFloat((float)left, (float)upperQuarter), new RenderingDefinitions.PointFloat((float)middle, (float)lowerQuarter), new RenderingDefinitions.PointFloat((float)middle, (float)top), new RenderingDefinitions.PointFloat((float)middle, (float)lowerQuarter), new RenderingDefinitions.PointFloat((float)right, (float)middleY), new RenderingDefinitions.PointFloat((float)middle, (float)top), new RenderingDefinitions.PointFloat((float)middle, (float)lowerQuarter), new RenderingDefinitions.PointFloat((float)right, (float)lowerQuarter), new RenderingDefinitions.PointFloat((float)right, (float)middleY)};
                        }
                        else
                        {
                            areaPoints = new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)left, (float)upperQuarter), new RenderingDefinitions.PointFloat((float)left, (float)bottom), new RenderingDefinitions.PointFloat((float)middle, (float)bottom), new RenderingDefinitions.PointFloat((float)left, (float)upperQuarter), new RenderingDefinitions.PointFloat((float)middle, (float)bottom), new RenderingDefinitions.PointFloat((float)middle, (float)top), new RenderingDefinitions.PointFloat((float)middle, (float)bottom), new RenderingDefinitions.PointFloat((float)right, (float)bottom), new RenderingDefinitions.PointFloat((float)middle, (float)top), new RenderingDefinitions.PointFloat((float)middle, (float)top), new RenderingDefinitions.PointFloat((float)right, (float)bottom), new RenderingDefinitions.PointFloat((float)right, (float)middleY)};
                        }
                        // The area is drawn in the fill's qqfef colour before the lines and
                        // points, so they are drawn over it. The item from oawlb is passed
                        // straight to oawke.
                        dsvhe.oawke(dsvhe.oawlb(areaPoints, highLowSeries.m_fill.qqfef, false), true);
                        float pointSize;
                        // The low line is drawn only for HighLowSeries, even when
                        // m_bLineVisibleLow is set on another HighLowSeriesBase type. Its width is
                        // capped at 2 and qqfeq is set to nyjwf only while the item is built; both
                        // are restored before drawing.
                        if (highLowSeries.m_bLineVisibleLow && series is SeriesXY.HighLowSeries)
                        {
                            eexeg savedLineMode = highLowSeries.m_lineStyleLow.qqfeq;
                            highLowSeries.m_lineStyleLow.qqfeq = eexeg.nyjwf;
                            float savedWidth = (float)highLowSeries.m_lineStyleLow.m_dWidth;
                            if (2f < savedWidth)
                            {
                                highLowSeries.m_lineStyleLow.m_dWidth = 2d;
                            }
                            eexkt lineItem = dsvhe.oawki(new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)left, (float)bottom), new RenderingDefinitions.PointFloat((float)middle, (float)lowerQuarter), new RenderingDefinitions.PointFloat((float)right, (float)lowerQuarter)}, false, highLowSeries.m_lineStyleLow, false);
                            highLowSeries.m_lineStyleLow.qqfeq = savedLineMode;
                            highLowSeries.m_lineStyleLow.m_dWidth = savedWidth;
                            dsvhe.oawke(lineItem, true);
                        }
                        // The high line follows the same cap-and-restore steps along the upper
                        // polyline.
                        if (highLowSeries.m_bLineVisible)
                        {
                            eexeg savedLineMode = highLowSeries.m_lineStyle.qqfeq;
                            float savedWidth = (float)highLowSeries.m_lineStyle.m_dWidth;
                            if (savedWidth > 2f)
                            {
                                highLowSeries.m_lineStyle.m_dWidth = 2d;
                            }
                            highLowSeries.m_lineStyle.qqfeq = eexeg.nyjwf;
                            eexkt lineItem = dsvhe.oawki(new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)left, (float)upperQuarter), new RenderingDefinitions.PointFloat((float)middle, (float)top), new RenderingDefinitions.PointFloat((float)right, (float)middleY)}, false, highLowSeries.m_lineStyle, false);
                            highLowSeries.m_lineStyle.qqfeq = savedLineMode;
                            highLowSeries.m_lineStyle.m_dWidth = savedWidth;
                            dsvhe.oawke(lineItem, true);
                        }
                        // pointSize is half the icon width, and the markers use half of that
                        // again, so with iconWidth 30 the larger marker side is 7.5. The aspect
                        // handling matches the point-line branch.
                        pointSize = iconWidth / 2f;
                        if (highLowSeries.m_bPointsVisibleLow)
                        {
                            double savedWidth = highLowSeries.m_pointStyleLow.m_dWidth;
                            double savedHeight = highLowSeries.m_pointStyleLow.m_dHeight;
                            double savedBorderWidth = highLowSeries.m_pointStyleLow.m_dBorderWidth;
                            float aspect = (float)(savedWidth / savedHeight);
                            if (aspect < 1f)
                            {
                                highLowSeries.m_pointStyleLow.m_dWidth = 0.5 * ((double)pointSize) * ((double)aspect);
                                highLowSeries.m_pointStyleLow.m_dHeight = 0.5 * ((double)pointSize);
                            }
                            else
                            {
                                highLowSeries.m_pointStyleLow.m_dWidth = 0.5 * ((double)pointSize);
                                highLowSeries.m_pointStyleLow.m_dHeight = 0.5 * ((double)pointSize) / ((double)aspect);
                            }
                            if (0d < savedBorderWidth)
                            {
                                highLowSeries.m_pointStyleLow.m_dBorderWidth = 2d;
                            }
                            // For flag markers, the low point gets the same rotated quarter-height
                            // offset as in the point-line branch, plus a further 4 pixels up. The
                            // high point below gets no extra shift.
                            int pointX = iconX;
                            int pointY = iconCenterY;
                            eexkt pointItem;
                            if (highLowSeries.m_pointStyleLow.m_enumShape == Shape.Flag || highLowSeries.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                            {
                                float angle = (float)MathRoutines.DegreesAsRadians(highLowSeries.m_pointStyleLow.m_dAngle);
                                SharpDX.Vector2 offset = new SharpDX.Vector2(0f, (float)iconHeight);
                                SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(offset, SharpDX.Matrix.RotationZ(angle));
                                offset.X = rotated.X / 4f;
                                offset.Y = rotated.Y / 4f;
                                pointX -= (int)offset.X;
                                pointY += (int)offset.Y - 4;
                            }
                            // The low marker sits at the icon's bottom edge, pointY +
                            // iconHeight/2: 8 + 8 = 16 on the example grid.
                            pointItem = dsvhe.oawkv(new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)(pointX + iconWidth / 2), (float)(pointY + iconHeight / 2))}, ExtensionsClass.xcxfj(highLowSeries.m_pointStyleLow), default(RenderingDefinitions.PointColoringTarget), null);
                            highLowSeries.m_pointStyleLow.m_dWidth = savedWidth;
                            highLowSeries.m_pointStyleLow.m_dHeight = savedHeight;
                            highLowSeries.m_pointStyleLow.m_dBorderWidth = savedBorderWidth;
                            dsvhe.oawke(pointItem, true);
                        }
                        if (highLowSeries.m_bPointsVisibleHigh)
                        {
                            double savedWidth = highLowSeries.m_pointStyleHigh.m_dWidth;
                            double savedHeight = highLowSeries.m_pointStyleHigh.m_dHeight;
                            double savedBorderWidth = highLowSeries.m_pointStyleHigh.m_dBorderWidth;
                            float aspect = (float)(savedWidth / savedHeight);
                            if (aspect < 1f)
                            {
                                highLowSeries.m_pointStyleHigh.m_dWidth = 0.5 * ((double)pointSize) * ((double)aspect);
                                highLowSeries.m_pointStyleHigh.m_dHeight = 0.5 * ((double)pointSize);
                            }
                            else
                            {
                                highLowSeries.m_pointStyleHigh.m_dWidth = 0.5 * ((double)pointSize);
                                highLowSeries.m_pointStyleHigh.m_dHeight = 0.5 * ((double)pointSize) / ((double)aspect);
                            }
                            if (0d < savedBorderWidth)
                            {
                                highLowSeries.m_pointStyleHigh.m_dBorderWidth = 2d;
                            }
                            int pointX = iconX;
                            int pointY = iconCenterY;
                            eexkt pointItem;
                            if (highLowSeries.m_pointStyleHigh.m_enumShape == Shape.Flag || highLowSeries.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                            {
                                float angle = (float)MathRoutines.DegreesAsRadians(highLowSeries.m_pointStyleHigh.m_dAngle);
                                SharpDX.Vector2 offset = new SharpDX.Vector2(0f, (float)iconHeight);
                                SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(offset, SharpDX.Matrix.RotationZ(angle));
                                offset.X = rotated.X / 4f;
                                offset.Y = rotated.Y / 4f;
                                pointX -= (int)offset.X;
                                pointY += (int)offset.Y;
                            }
                            // The high marker sits at the top edge, pointY - iconHeight/2, which
                            // is 0 on the example grid.
                            pointItem = dsvhe.oawkv(new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)(pointX + iconWidth / 2), (float)(pointY - iconHeight / 2))}, ExtensionsClass.xcxfj(highLowSeries.m_pointStyleHigh), default(RenderingDefinitions.PointColoringTarget), null);
                            highLowSeries.m_pointStyleHigh.m_dWidth = savedWidth;
                            highLowSeries.m_pointStyleHigh.m_dHeight = savedHeight;
                            highLowSeries.m_pointStyleHigh.m_dBorderWidth = savedBorderWidth;
                            dsvhe.oawke(pointItem, true);
                        }
                        // qqfll is restored only after both markers are drawn, since every draw in
                        // this block uses the swapped value.
                        this.m_viewXY.qqfll = savedGraphArea;
                    }
                }
                else if (series is SeriesXY.PolygonSeries)
                {
                    // The polygon icon uses the same coordinate grid and enlarged test rectangle
                    // as the high-low icon.
                    SeriesXY.PolygonSeries polygonSeries = series as SeriesXY.PolygonSeries;
                    int left = iconX;
                    int middle = left + iconWidth / 2;
                    int right = left + iconWidth;
                    int top = iconCenterY - iconHeight / 2;
                    int upperQuarter = top + iconHeight / 4;
                    int middleY = top + iconHeight / 2;
                    int bottom = top + iconHeight;
                    int lowerQuarter = bottom - iconHeight / 4;
                    RenderingDefinitions.RectangleRD iconRect = new RenderingDefinitions.RectangleRD((float)left, (float)top, (float)(iconWidth + 2), (float)(iconHeight + 2));
                    if (khryr(legendBox, ref iconRect, true))
                    {
                        RenderingDefinitions.RectangleRD savedGraphArea = new RenderingDefinitions.RectangleRD(this.m_viewXY.qqfll.Location.X, this.m_viewXY.qqfll.Location.Y, this.m_viewXY.qqfll.Width, this.m_viewXY.qqfll.Height);
                        this.m_viewXY.qqfll = new RenderingDefinitions.RectangleRD((float)((int)iconRect.X), (float)((int)iconRect.Y), (float)((int)iconRect.Width), (float)((int)iconRect.Height));
                        // The twelve points form four triangles filling the hexagon
                        // (left,bottom)-(left,upperQuarter)-(middle,top)-(right,middleY)-(right,lowerQuarter)-(middle,bottom).
                        // The border polyline below traces the same hexagon and closes it by
                        // repeating its first point.
                        RenderingDefinitions.PointFloat[] areaPoints = new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)left, (float)upperQuarter), new RenderingDefinitions.PointFloat((float)left, (float)bottom), new RenderingDefinitions.PointFloat((float)middle, (float)bottom), new RenderingDefinitions.PointFloat((float)left, (float)upperQuarter), new RenderingDefinitions.PointFloat((float)middle, (float)bottom), new RenderingDefinitions.PointFloat((float)middle, (float)top), new RenderingDefinitions.PointFloat((float)middle, (float)bottom), new RenderingDefinitions.PointFloat((float)right, (float)middleY), new RenderingDefinitions.PointFloat((float)middle, (float)top), new RenderingDefinitions.PointFloat((float)middle, (float)bottom), new RenderingDefinitions.PointFloat((float)right, (float)lowerQuarter), new RenderingDefinitions.PointFloat((float)right, (float)middleY)};
                        dsvhe.oawke(dsvhe.oawlb(areaPoints, polygonSeries.m_fill.qqfef, false), true);
                        // The border width is capped at 2 and qqfeq is set to nyjwf only while the
                        // border item is built; both are restored before it is drawn.
                        if (polygonSeries.m_bBorderVisible)
                        {
                            eexeg savedLineMode = polygonSeries.m_lineStyle.qqfeq;
                            polygonSeries.m_lineStyle.qqfeq = eexeg.nyjwf;
                            float savedWidth = (float)polygonSeries.m_lineStyle.m_dWidth;
                            if (savedWidth > 2f)
                            {
                                polygonSeries.m_lineStyle.m_dWidth = 2d;
                            }
                            eexkt borderItem = dsvhe.oawki(new RenderingDefinitions.PointFloat[]{new RenderingDefinitions.PointFloat((float)left, (float)bottom), new RenderingDefinitions.PointFloat((float)left, (float)upperQuarter), new RenderingDefinitions.PointFloat((float)middle, (float)top), new RenderingDefinitions.PointFloat((float)right, (float)middleY), new RenderingDefinitions.PointFloat((float)right, (float)lowerQuarter), new RenderingDefinitions.PointFloat((float)middle, (float)bottom), new RenderingDefinitions.PointFloat((float)left, (float)bottom)}, false, polygonSeries.m_lineStyle, false);
                            polygonSeries.m_lineStyle.qqfeq = savedLineMode;
                            polygonSeries.m_lineStyle.m_dWidth = savedWidth;
                            dsvhe.oawke(borderItem, true);
                        }
                        this.m_viewXY.qqfll = savedGraphArea;
                    }
                }
            }
            // The title is measured through the dsvcm delegate with the title font. The rectangle
            // starts at (titleX, titleY) and takes that measured size.
            measuredTitle = dsvcm.Invoke(title, titleFont);
            titleRect = new RenderingDefinitions.RectangleRD((float)titleX, (float)titleY, measuredTitle.Width, measuredTitle.Height);
            // khryr is given false for the title, unlike the icon and check box calls. If it
            // narrows the rectangle below the measured width, khryp receives the title by ref and
            // may replace it to fit titleRect. When khryr returns false, no text item is queued.
            if (khryr(legendBox, ref titleRect, false))
            {
                if (titleRect.Width < measuredTitle.Width)
                {
                    khryp(ref title, titleFont, new onyai(dsvcm.Invoke), ref titleRect, titleX);
                }
                RenderingDefinitions.RectangleRD emptyRect = RenderingDefinitions.RectangleRD.Empty;
                // The text item is anchored at the original titleX and titleY, not at the adjusted
                // rectangle. Its measured size is then recomputed from the possibly shortened
                // title, so later layout uses the text that will actually be drawn.
                RenderingDefinitions.BatchTextDrawItem textItem = new RenderingDefinitions.BatchTextDrawItem(legendBox, null, title, new RenderingDefinitions.PointFloat((float)titleX, (float)titleY), titleFont, titleColor, (RenderingDefinitions.Alignment)3, (RenderingDefinitions.Alignment)3, 0d, ref emptyRect);
                textItem.m_rectFTextMeasured = dsvcm.Invoke(title, titleFont);
                // The title is only queued here; the caller draws the items in textItems later.
                textItems.Add(textItem);
            }
            if (showCheckBox)
            {
                // The check box is an itemHeight square at (checkBoxX, itemY). Its ticked state
                // comes from series.m_bVisible and its colours from the legend box's qqfhg, qqfha
                // and qqfhb.
                RenderingDefinitions.RectangleRD checkBoxRect = new RenderingDefinitions.RectangleRD((float)checkBoxX, (float)itemY, (float)itemHeight, (float)itemHeight);
                if (khryr(legendBox, ref checkBoxRect, true))
                {
                    // The value from oawkr is passed back to oawks after oawld, so the check box
                    // setting does not carry over to later drawing.
                    RenderingDefinitions.RectangleRD savedClip = dsvhe.oawkr();
                    dsvhe.oawks(checkBoxRect);
                    dsvhe.oawld(checkBoxX, itemY, itemHeight, legendBox.qqfhg, series.m_bVisible, legendBox.qqfha, legendBox.qqfhb);
                    dsvhe.oawks(savedClip);
                    // The truncated check box rectangle is stored in series.qqfni.vkbur. When
                    // khryr rejects it, Empty is stored instead, so no rectangle from an earlier
                    // draw is left behind. When showCheckBox is false, the stored value is not
                    // touched.
                    series.qqfni.vkbur = new RenderingDefinitions.RectangleRD((float)((int)checkBoxRect.X), (float)((int)checkBoxRect.Y), (float)((int)checkBoxRect.Width), (float)((int)checkBoxRect.Height));
                }
                else
                {
                    series.qqfni.vkbur = RenderingDefinitions.RectangleRD.Empty;
                }
            }
        }
    }
}
