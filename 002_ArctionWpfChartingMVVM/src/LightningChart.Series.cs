/*
 * Draws one legend entry for an XY series: an icon whose geometry depends on the series type, the
 * series name, and an optional visibility checkbox. Most icon branches briefly overwrite fields of
 * the series' own line and point styles, such as line join, width and point size, to build a small
 * primitive, then write the saved values back. Any new branch must keep these save/restore pairs,
 * or the series itself would render with the icon settings. Drawing is clipped to the legend by
 * CreateScissorsRectangle. Several branches also swap m_viewXY.m_rectView for the icon rectangle
 * around their drawing. The name is not drawn here but queued for batched text drawing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Arction.RenderingDefinitions;
using System.Windows.Controls;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using MediaColor = System.Windows.Media.Color;
using static Arction.Wpf.ChartingMVVM.LightningChartBase;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Legend Handling
        /// <summary>
        /// Renders one series row of a legend box. The iRectIcon* arguments describe the checkbox
        /// square by its top-left corner and side length. The iSeriesRectIcon* arguments describe
        /// the series icon, where iSeriesRectIconYPix is the vertical centre: the rectangles below
        /// start at Y minus half the height. The text item is appended to itemsTextDrawInside_TEMP
        /// rather than drawn. bDrawIcon controls only the checkbox and its stored hit bounds.
        /// </summary>
        void RenderLegendBox(Views.LegendBoxBase legend, SeriesBaseXY series, string text,
            ColorRD textColor, SharedFont font, int iRectIconXPix, int iRectIconYPix, int iRectIconSize, int iSeriesRectIconXPix, int iSeriesRectIconYPix, int iSeriesRectIconWidth, int iSeriesRectIconHeight, int iTextXPix, int iTextYPix, bool bDrawIcon,
            ref List<BatchTextDrawItem> itemsTextDrawInside_TEMP)
        {
            //
            //Series icon
            //

            if (legend.m_bShowIcons)
            {
                // The type tests run in order and the first match wins. AreaSeries and
                // HighLowSeries are excluded here. HighLowSeries is therefore handled by the
                // HighLowSeriesBase branch further down, which tests for it explicitly.
                if (series is PointLineSeriesBase && !(series is AreaSeries) && !(series is HighLowSeries))
                {
                    #region Line drawn inside PointAndLine series legend area.
                    var pls = series as PointLineSeriesBase;

                    // The line part of the icon is a single horizontal segment across the icon
                    // width at its vertical centre.
                    if (pls.m_bLineVisible)
                    {
                        //Fake the line style for the icon line.
                        #region Fake line style

                        var lsSolid = pls.m_lineStyle.m_lineJoin;
                        // The join is cleared only while the two-point polyline is built. It is
                        // put back at once, so the series' own line style is left as it was before
                        // the call.
                        pls.m_lineStyle.m_lineJoin = LineJoin.NotSet;
                        var pslLine = PrimitiveGraphics.Polyline(iSeriesRectIconWidth, new PointFloat[] {
                        new PointFloat(iSeriesRectIconXPix, iSeriesRectIconYPix),
                        new PointFloat(iSeriesRectIconXPix + iSeriesRectIconWidth, iSeriesRectIconYPix)}, pls.m_lineStyle);
                        pls.m_lineStyle.m_lineJoin = lsSolid;
                        #endregion

                        // Drawing happens only when the legend clip rectangle has a positive area.
                        // A legend scrolled fully out of view produces no draw.
                        var rectChart = CreateScissorsRectangle(legend, true);
                        if (rectChart.Width > 0 && rectChart.Height > 0)
                        {
                            // The previous scissors rectangle is saved and restored around the
                            // draw so that later chart drawing is not clipped to this legend.
                            var rectPrev = PrimitiveGraphics.GetScissorsRectangle();
                            PrimitiveGraphics.SetScissorsRectangle(rectChart);

                            PrimitiveGraphics.Draw(pslLine, true);

                            PrimitiveGraphics.SetScissorsRectangle(rectPrev);
                        }
                    }

                    if (pls.m_bPointsVisible)
                    {
                        // Width, height and border width are saved so they can be written back
                        // after the point primitive is created below.
                        var W = pls.m_pointStyle.m_dWidth;
                        var H = pls.m_pointStyle.m_dHeight;
                        var FE = pls.m_pointStyle.m_dBorderWidth;

                        // The marker is scaled to fit half the icon while keeping its aspect
                        // ratio. Example with a 30x16 icon: W=10, H=20 gives a ratio of 0.5, so
                        // the width is 0.5*30*0.5=7.5 and the height is 8. W=20, H=10 gives a
                        // ratio of 2, so the width is 15 and the height is 0.5*16/2=4. If H is 0
                        // the double division gives infinity, or NaN when W is also 0, and the
                        // else branch is taken.
                        var scaleFactor = (float)(W / H);
                        if (scaleFactor < 1)
                        {
                            pls.m_pointStyle.m_dWidth = 0.5 * iSeriesRectIconWidth * scaleFactor;
                            pls.m_pointStyle.m_dHeight = 0.5 * iSeriesRectIconHeight;
                        }
                        else
                        {
                            pls.m_pointStyle.m_dWidth = 0.5 * iSeriesRectIconWidth;
                            pls.m_pointStyle.m_dHeight = 0.5 * iSeriesRectIconHeight / scaleFactor;
                        }

                        // Any positive border is set to 2 px for the icon. A zero border stays
                        // zero, so borderless markers stay borderless.
                        if (0 < pls.m_pointStyle.m_dBorderWidth)
                        {
                            pls.m_pointStyle.m_dBorderWidth = 2;
                        }

                        var iCX = iSeriesRectIconXPix;
                        var iCY = iSeriesRectIconYPix;
                        // Flag markers get their anchor shifted by a quarter of the icon height,
                        // rotated by the marker angle. At angle 0 the rotation leaves (0, height)
                        // unchanged, so X stays the same and Y moves by height/4. For a 16 px icon
                        // that is 4 px.
                        if (pls.m_pointStyle.m_enumShape == Shape.Flag || pls.m_pointStyle.m_enumShape == Shape.FlagLightning)
                        {
                            var rot = (float)MathRoutines.DegreesAsRadians(pls.m_pointStyle.m_dAngle);
                            var ex = new SharpDX.Vector2(0, iSeriesRectIconHeight);
                            SharpDX.Vector4 v = SharpDX.Vector2.Transform(ex, SharpDX.Matrix.RotationZ(rot));
                            ex.X = v.X / 4;
                            ex.Y = v.Y / 4;
                            iCX -= (int)ex.X;
                            iCY += (int)ex.Y;
                        }

                        // The marker sits at the horizontal middle of the icon. With X=50 and
                        // width 30, its X is 65, using integer division.
                        PointFloat[] point = new PointFloat[] { new PointFloat(iCX + iSeriesRectIconWidth / 2, iCY) };
                        var pslPoint = PrimitiveGraphics.PointGroup(point, pls.m_pointStyle.ToPointGSD(), PointColoringTarget.Point, null);

                        // The real sizes are restored only after PointGroup has read them through
                        // ToPointGSD. Moving these lines above the PointGroup call would draw the
                        // marker at full series size.
                        pls.m_pointStyle.m_dWidth = W;
                        pls.m_pointStyle.m_dHeight = H;
                        pls.m_pointStyle.m_dBorderWidth = FE;

                        var rectChart = CreateScissorsRectangle(legend, true);
                        if (rectChart.Width > 0 && rectChart.Height > 0)
                        {
                            var rectPrev = PrimitiveGraphics.GetScissorsRectangle();
                            PrimitiveGraphics.SetScissorsRectangle(rectChart);

                            PrimitiveGraphics.Draw(pslPoint, true);

                            PrimitiveGraphics.SetScissorsRectangle(rectPrev);
                        }

                        // The null-conditional Dispose releases the point primitive after it has
                        // been drawn.
                        pslPoint?.Dispose();
                    }
                    #endregion Line drawn inside PointAndLine series legend area.
                }
                else if (series is BlockSeriesBase)
                {
                    #region Block drawn inside legend area.
                    // Block series have no LineStyle of their own to borrow. A temporary style is
                    // built from the series line width and colour and disposed at the end of the
                    // block, together with the polyline.
                    var pls = series as BlockSeriesBase;
                    if (pls.m_bVisible)
                    {
                        var lsPLS = new LineStyle(null);
                        lsPLS.Width = pls.m_dLineWidth;
                        lsPLS.Pattern = LinePattern.Solid;
                        lsPLS.Color = (MediaColor)pls.m_colorLine;
                        lsPLS.AntiAliasing = LineAntialias.Normal;
                        lsPLS.m_lineJoin = LineJoin.NotSet;

                        var pslPLS = PrimitiveGraphics.Polyline(iSeriesRectIconWidth,
                            new PointFloat[] { new PointFloat(iSeriesRectIconXPix, iSeriesRectIconYPix), new PointFloat(iSeriesRectIconXPix + iSeriesRectIconWidth, iSeriesRectIconYPix) }, lsPLS);

                        // This branch passes false to CreateScissorsRectangle, unlike the line
                        // branches above, which pass true.
                        var rectChart = CreateScissorsRectangle(legend, false);
                        if (rectChart.Width > 0 && rectChart.Height > 0)
                        {
                            var rectPrev = PrimitiveGraphics.GetScissorsRectangle();
                            PrimitiveGraphics.SetScissorsRectangle(rectChart);

                            PrimitiveGraphics.Draw(pslPLS, true);

                            PrimitiveGraphics.SetScissorsRectangle(rectPrev);
                        }

                        lsPLS.Dispose();
                        pslPLS.Dispose();
                    }
                    #endregion Block drawn inside legend area.
                }
                else if (series is LineCollection)
                {
                    #region
                    // Line collections are drawn without checking a visibility flag. The line join
                    // is restored only after the draw, so the modified style is in effect for the
                    // whole block.
                    var l = series as LineCollection;

                    var lsSolid = l.m_lineStyle.m_lineJoin;
                    l.m_lineStyle.m_lineJoin = LineJoin.NotSet;
                    var pslLine = PrimitiveGraphics.Polyline(iSeriesRectIconWidth, new PointFloat[] {
                        new PointFloat(iSeriesRectIconXPix, iSeriesRectIconYPix),
                        new PointFloat(iSeriesRectIconXPix + iSeriesRectIconWidth, iSeriesRectIconYPix)}, l.m_lineStyle);

                    var rectChart = CreateScissorsRectangle(legend, true);
                    if (rectChart.Width > 0 && rectChart.Height > 0)
                    {
                        var rectPrev = PrimitiveGraphics.GetScissorsRectangle();
                        PrimitiveGraphics.SetScissorsRectangle(rectChart);

                        PrimitiveGraphics.Draw(pslLine, true);

                        PrimitiveGraphics.SetScissorsRectangle(rectPrev);
                    }
                    l.m_lineStyle.m_lineJoin = lsSolid;
                    #endregion
                }
                else if (series is ConstantLine)
                {
                    #region
                    var l = series as ConstantLine;
                    var lsSolid = l.m_lineStyle.m_lineJoin;
                    l.m_lineStyle.m_lineJoin = LineJoin.NotSet;
                    // The constant line width is temporarily set to a quarter of the icon height,
                    // using integer division. A 16 px icon gives 4, and a 3 px icon gives 0. Both
                    // width and join are restored right after the polyline is built.
                    var w = (float)l.m_lineStyle.m_dWidth;
                    l.m_lineStyle.m_dWidth = iSeriesRectIconHeight / 4;
                    var pslLine = PrimitiveGraphics.Polyline(iSeriesRectIconWidth, new PointFloat[] {
                        new PointFloat(iSeriesRectIconXPix, iSeriesRectIconYPix),
                        new PointFloat(iSeriesRectIconXPix + iSeriesRectIconWidth, iSeriesRectIconYPix)}, l.m_lineStyle);
                    l.m_lineStyle.m_lineJoin = lsSolid;
                    l.m_lineStyle.m_dWidth = w;

                    var rectChart = CreateScissorsRectangle(legend, true);
                    if (rectChart.Width > 0 && rectChart.Height > 0)
                    {
                        var rectPrev = PrimitiveGraphics.GetScissorsRectangle();
                        PrimitiveGraphics.SetScissorsRectangle(rectChart);

                        PrimitiveGraphics.Draw(pslLine, true);

                        PrimitiveGraphics.SetScissorsRectangle(rectPrev);
                    }
                    #endregion
                }
                else if (series is BarSeries)
                {
                    #region Bar series legend area drawing.
                    // The icon fill is cloned from the series fill on first use and cached in
                    // m_fillLegendIcon. Later calls reuse it while the field is non-null. A bitmap
                    // fill is switched to Stretch so the whole image fits the small icon.
                    var BarSeries = series as BarSeries;
                    if (BarSeries.m_fillLegendIcon == null)
                    {
                        BarSeries.m_fillLegendIcon = Fill.Clone(BarSeries.m_fill, true);
                        if (BarSeries.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            BarSeries.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    // The current view rectangle is saved before the visibility test. It is
                    // written back after the icon and marker strip are drawn.
                    var rectTmp = new RectangleRD(m_viewXY.m_rectView.X, m_viewXY.m_rectView.Y, m_viewXY.m_rectView.Width, m_viewXY.m_rectView.Height);
                    // The icon rectangle is centred vertically on iSeriesRectIconYPix. For Y=100
                    // and height 16, its top is at 92.
                    var r = new RectangleRD(iSeriesRectIconXPix, iSeriesRectIconYPix - iSeriesRectIconHeight / 2, iSeriesRectIconWidth, iSeriesRectIconHeight);
                    // CreateScissorsRectangle returns whether any part of r is visible in the
                    // legend. It can also narrow r; the text code below relies on this when it
                    // compares the clipped width.
                    if (CreateScissorsRectangle(legend, ref r, true))
                    {
                        //Good. Even small part of legendbox is visible in screen.
                        m_viewXY.m_rectView = new RectangleRD((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);

                        // The bar icon is inset by 3 px on each side, so its width is reduced by
                        // 6. It uses the checkbox row's top and size for its vertical extent.
                        RenderBarSeriesLegendBox(new RectangleRD(iSeriesRectIconXPix + 3, iRectIconYPix, iSeriesRectIconWidth - 6, iRectIconSize), BarSeries.m_fillLegendIcon, true);

                        //Mark the legend box as this BarSeries legend.
                        if (m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            var rectPrev = PrimitiveGraphics.GetScissorsRectangle();
                            var rectChart = CreateScissorsRectangle(legend, true);
                            PrimitiveGraphics.SetScissorsRectangle(rectChart);
                            PrimitiveGraphics.DrawFilledRectangle(new RectangleRD(iSeriesRectIconXPix, iRectIconYPix + iRectIconSize - 2, iSeriesRectIconWidth, 2), ColorRD.Black);
                            PrimitiveGraphics.SetScissorsRectangle(rectPrev);
                        }
                        else
                        {
                            var rectPrev = PrimitiveGraphics.GetScissorsRectangle();
                            var rectChart = CreateScissorsRectangle(legend, false);
                            PrimitiveGraphics.SetScissorsRectangle(rectChart);
                            // The strip is centred on the checkbox row. With icon width 30 and
                            // checkbox size 14, it starts 8 px above the row top and is 30 px
                            // tall, so its middle is at top+7, which is half the checkbox size.
                            PrimitiveGraphics.DrawFilledRectangle(new RectangleRD(iSeriesRectIconXPix + 1, iRectIconYPix - (iSeriesRectIconWidth - iRectIconSize) / 2,
                                2, iSeriesRectIconWidth), ColorRD.Black);
                            PrimitiveGraphics.SetScissorsRectangle(rectPrev);
                        }

                        //Restore
                        m_viewXY.m_rectView = rectTmp;
                    }
                    #endregion
                }
                else if (series is Band)
                {
                    #region Band series legend area drawing.
                    // Band icons use the same cached-fill pattern as bars but have no orientation
                    // strip. Here the view rectangle is saved inside the visibility test rather
                    // than before it.
                    var BandSeries = series as Band;
                    if (BandSeries.m_fillLegendIcon == null)
                    {
                        BandSeries.m_fillLegendIcon = Fill.Clone(BandSeries.m_fill, true);
                        if (BandSeries.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            BandSeries.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    var r = new RectangleRD(iSeriesRectIconXPix, iSeriesRectIconYPix - iSeriesRectIconHeight / 2, iSeriesRectIconWidth, iSeriesRectIconHeight);
                    if (CreateScissorsRectangle(legend, ref r, true))
                    {
                        //Good. Even small part of legendbox is visible in screen.

                        var rectTmp = new RectangleRD(m_viewXY.m_rectView.X, m_viewXY.m_rectView.Y, m_viewXY.m_rectView.Width, m_viewXY.m_rectView.Height);
                        m_viewXY.m_rectView = new RectangleRD((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);

                        RenderBarSeriesLegendBox(new RectangleRD(iSeriesRectIconXPix + 3, iRectIconYPix, iSeriesRectIconWidth - 6, iRectIconSize), BandSeries.m_fillLegendIcon, true);

                        //Restore
                        m_viewXY.m_rectView = rectTmp;
                    }
                    #endregion
                }
                else if (series is StockSeries)
                {
                    #region StockSeries legend area drawing.
                    // Stock series keep separate cached icon fills for rising and falling values.
                    // Each fill is cloned once from m_fillUp or m_fillDown.
                    var ss = series as StockSeries;
                    if (ss.m_fillLegendIconUp == null)
                    {
                        ss.m_fillLegendIconUp = Fill.Clone(ss.m_fillUp, true);
                        if (ss.m_fillLegendIconUp.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            ss.m_fillLegendIconUp.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    if (ss.m_fillLegendIconDown == null)
                    {
                        ss.m_fillLegendIconDown = Fill.Clone(ss.m_fillDown, true);
                        if (ss.m_fillLegendIconDown.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            ss.m_fillLegendIconDown.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    var r = new RectangleRD(iSeriesRectIconXPix, iSeriesRectIconYPix - iSeriesRectIconHeight / 2, iSeriesRectIconWidth, iSeriesRectIconHeight);
                    if (CreateScissorsRectangle(legend, ref r, true))
                    {
                        //Good. Even small part of legendbox is visible in screen.

                        var rectTmp = new RectangleRD(m_viewXY.m_rectView.X, m_viewXY.m_rectView.Y, m_viewXY.m_rectView.Width, m_viewXY.m_rectView.Height);
                        m_viewXY.m_rectView = new RectangleRD((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);

                        // Each of the two candle bodies is half of the icon width minus 2 px. A 30
                        // px icon gives 14 px bodies.
                        var iXLBLW = (iSeriesRectIconWidth - 2) / 2;
                        // The Bars style draws a stick and body pair for "up" at the left and for
                        // "down" at the right. Example with icon width 30, height 16 and stick
                        // width 2: the left stick is at X+5. The up body starts at X, is 6 px
                        // above the centre (16/3+1), and is 12 px tall. The down body starts at
                        // X+15.
                        if (ss.m_style == StockStyle.Bars)
                        {
                            //Draw a bar up and a bar down, one bar has higher value.
                            //UpLeftLeg
                            PrimitiveGraphics.DrawFilledRectangle(new RectangleRD(
                                    iSeriesRectIconXPix + iSeriesRectIconWidth / 4 - ss.m_iStickWidth / 2 - 1, iRectIconYPix - 2,
                                    ss.m_iStickWidth, iSeriesRectIconHeight - 1),
                                    ss.m_colorStickUp);
                            //UpBar
                            RenderBarSeriesLegendBox(new RectangleRD(
                                iSeriesRectIconXPix, iSeriesRectIconYPix - iSeriesRectIconHeight / 3 - 1, iXLBLW, 3 * iSeriesRectIconHeight / 4),
                                ss.m_fillLegendIconUp, true);
                            //UpRightLeg
                            PrimitiveGraphics.DrawFilledRectangle(new RectangleRD(
                                    iSeriesRectIconXPix + iSeriesRectIconWidth - iSeriesRectIconWidth / 4 - ss.m_iStickWidth / 2 - 1, iRectIconYPix - 2,
                                    ss.m_iStickWidth, iSeriesRectIconHeight - 1),
                                    ss.m_colorStickDown);
                            //DownBar
                            RenderBarSeriesLegendBox(new RectangleRD(
                                iSeriesRectIconXPix + iSeriesRectIconWidth / 2, iSeriesRectIconYPix - iSeriesRectIconHeight / 3 - 1, iXLBLW, 3 * iSeriesRectIconHeight / 4),
                                ss.m_fillLegendIconDown, true);
                        }
                        else
                        {
                            //Draw vertical line up and vertical line down, one line has higher value.

                            //Left line
                            //Line need to be with small vertical margins in order to distinguish line up/down.

                            var lineLeft = new LineStyle(null);
                            // A single temporary LineStyle, 2 px wide, serves both tick marks. Its
                            // colour is switched to the "down" stick colour before the second
                            // mark, and it is disposed once at the end.
                            lineLeft.m_color = ss.m_colorStickUp;
                            lineLeft.m_dWidth = 2;
                            int hmargin = 3;
                            // The left stick is a 2 px filled rectangle a quarter of the way
                            // across the icon. The right stick is mirrored at three quarters.
                            int lx = iSeriesRectIconXPix + iSeriesRectIconWidth / 4 - 2;
                            PrimitiveGraphics.DrawFilledRectangle(
                                new RectangleRD(lx, iRectIconYPix - 2, 2, iSeriesRectIconHeight - 1), ss.m_colorStickUp);
                            // The four points form a small open-then-close shape around the stick.
                            // The left tick starts hmargin px left of the stick and the right tick
                            // ends hmargin+2 px right of it. The left mark starts near the lower
                            // row offset and ends near row+9. The right mark reverses this, so the
                            // two marks read as opposite directions.
                            PointFloat A = new PointFloat(lx - hmargin, iRectIconYPix + iSeriesRectIconHeight - 6);
                            PointFloat B = new PointFloat(lx, iRectIconYPix + iSeriesRectIconHeight - 6);
                            PointFloat C = new PointFloat(lx + 1, iRectIconYPix + 9);
                            PointFloat D = new PointFloat(lx + 2 + hmargin, iRectIconYPix + 9);
                            var pslLeftLine1 = PrimitiveGraphics.PolycurveClosed(new PointFloat[] { A, B, C, D }, true, lineLeft, false);
                            PrimitiveGraphics.Draw(pslLeftLine1, true);

                            int lx2 = iSeriesRectIconXPix + iSeriesRectIconWidth - iSeriesRectIconWidth / 4 - 2;
                            PrimitiveGraphics.DrawFilledRectangle(new RectangleRD(lx2, iRectIconYPix - 2, 2, iSeriesRectIconHeight - 1), ss.m_colorStickDown);
                            lineLeft.m_color = ss.m_colorStickDown;
                            A = new PointFloat(lx2 - hmargin, iRectIconYPix + 3);
                            B = new PointFloat(lx2, iRectIconYPix + 3);
                            C = new PointFloat(lx2 + 1, iRectIconYPix + iSeriesRectIconHeight - 6);
                            D = new PointFloat(lx2 + 2 + hmargin, iRectIconYPix + iSeriesRectIconHeight - 6);
                            var pslLeftLine2 = PrimitiveGraphics.PolycurveClosed(new PointFloat[] { A, B, C, D }, true, lineLeft, false);
                            PrimitiveGraphics.Draw(pslLeftLine2, true);

                            lineLeft.Dispose();
                        }

                        //Restore
                        m_viewXY.m_rectView = rectTmp;
                    }
                    #endregion
                }
                else if (series is HighLowSeriesBase)
                {
                    #region High Low drawing
                    // High/low icons are drawn on a grid derived from the icon box. For X=50,
                    // W=30, Y=100, H=16 the columns are 50, 65 and 80. The rows are 92 (bottom),
                    // 96 (bottom mid), 100 (mid), 104 (top mid) and 108 (top).
                    var hl = series as HighLowSeriesBase;

                    //Draw line inside of legend box
                    var iXLeft = iSeriesRectIconXPix;
                    var iXMid = iXLeft + iSeriesRectIconWidth / 2;
                    var iXRight = iXLeft + iSeriesRectIconWidth;
                    var iYBottom = iSeriesRectIconYPix - iSeriesRectIconHeight / 2;
                    var iYBottomMid = iYBottom + iSeriesRectIconHeight / 4;
                    var iYMid = iYBottom + iSeriesRectIconHeight / 2;
                    var iYTop = iYBottom + iSeriesRectIconHeight;
                    var iYTopMid = iYTop - iSeriesRectIconHeight / 4;

                    // The clip test rectangle is 2 px larger than the icon in each direction, so
                    // lines on the right and top edges are not cut off.
                    var r = new RectangleRD(iXLeft, iYBottom, iSeriesRectIconWidth + 2, iSeriesRectIconHeight + 2);
                    if (CreateScissorsRectangle(legend, ref r, true))
                    {
                        var rectTmp = new RectangleRD(m_viewXY.m_rectView.X, m_viewXY.m_rectView.Y, m_viewXY.m_rectView.Width, m_viewXY.m_rectView.Height);
                        m_viewXY.m_rectView = new RectangleRD((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);

                        //Good. Even small part of legendbox is visible in screen.
                        var arArea = new PointFloat[0];
                        // Both vertex lists are four triangles, given as 12 vertices. For
                        // HighLowSeries the filled area lies between the high path (left
                        // bottom-mid, mid bottom, right mid) and the low path (left top, mid
                        // top-mid, right top-mid), matching the two lines drawn below. Other
                        // high/low types use a flat edge along the top row.
                        if (series is HighLowSeries)
                        {
                            arArea = new PointFloat[]
                            {
                        new PointFloat(iXLeft, iYBottomMid),//BL
                        new PointFloat(iXLeft, iYTop),//TL
                        new PointFloat(iXMid, iYTopMid),//TM

                        new PointFloat(iXLeft, iYBottomMid),//BL
                        new PointFloat(iXMid, iYTopMid),//TM
                        new PointFloat(iXMid, iYBottom),//BM

                        new PointFloat(iXMid, iYTopMid),//TM
                        new PointFloat(iXRight, iYMid),//R
                        new PointFloat(iXMid, iYBottom),//BM

                        new PointFloat(iXMid, iYTopMid),//TM
                        new PointFloat(iXRight, iYTopMid),//TR
                        new PointFloat(iXRight, iYMid),//R
                            };
                        }
                        else
                        {
                            arArea = new PointFloat[]
                            {
                        new PointFloat(iXLeft, iYBottomMid),//BL
                        new PointFloat(iXLeft, iYTop),//TL
                        new PointFloat(iXMid, iYTop),//TM

                        new PointFloat(iXLeft, iYBottomMid),//BL
                        new PointFloat(iXMid, iYTop),//TM
                        new PointFloat(iXMid, iYBottom),//BM

                        new PointFloat(iXMid, iYTop),//TM
                        new PointFloat(iXRight, iYTop),//TR
                        new PointFloat(iXMid, iYBottom),//BM

                        new PointFloat(iXMid, iYBottom),//BM
                        new PointFloat(iXRight, iYTop),//TR
                        new PointFloat(iXRight, iYMid),//R
                            };
                        }

                        // The band is filled with the fill's start colour alone, as a flat colour.
                        var plgBand = PrimitiveGraphics.CreatePolygon(arArea, hl.m_fill.m_colorStart, false);
                        PrimitiveGraphics.Draw(plgBand, true);

                        // Only HighLowSeries gets the low line. Its width is capped at 2 px and
                        // its join is cleared for the icon. Both are restored immediately after
                        // the primitive is created and before it is drawn.
                        if (hl.m_bLineVisibleLow && series is HighLowSeries)
                        {
                            var ls = hl.m_lineStyleLow.m_lineJoin;
                            hl.m_lineStyleLow.m_lineJoin = LineJoin.NotSet;
                            var w = (float)hl.m_lineStyleLow.m_dWidth;
                            if (2 < w)
                            {
                                hl.m_lineStyleLow.m_dWidth = 2;
                            }

                            var pslLineLow = PrimitiveGraphics.PolycurveClosed(new PointFloat[] {
                            new PointFloat(iXLeft, iYTop), new PointFloat(iXMid, iYTopMid), new PointFloat(iXRight, iYTopMid)},
                            false, hl.m_lineStyleLow, false);
                            hl.m_lineStyleLow.m_lineJoin = ls;
                            hl.m_lineStyleLow.m_dWidth = w;
                            PrimitiveGraphics.Draw(pslLineLow, true);

                        }

                        // The high line is drawn for every high/low type when visible, with the
                        // same 2 px cap and restore as the low line.
                        if (hl.m_bLineVisible)
                        {
                            var ls = hl.m_lineStyle.m_lineJoin;
                            var w = (float)hl.m_lineStyle.m_dWidth;
                            if (w > 2)
                            {
                                hl.m_lineStyle.m_dWidth = 2;
                            }
                            hl.m_lineStyle.m_lineJoin = LineJoin.NotSet;
                            var pslLineHigh = PrimitiveGraphics.PolycurveClosed(new PointFloat[] {
                            new PointFloat(iXLeft, iYBottomMid), new PointFloat(iXMid, iYBottom), new PointFloat(iXRight, iYMid)},
                            false, hl.m_lineStyle, false);
                            hl.m_lineStyle.m_lineJoin = ls;
                            hl.m_lineStyle.m_dWidth = w;
                            PrimitiveGraphics.Draw(pslLineHigh, true);

                        }

                        //Points

                        float points = iSeriesRectIconWidth / 2f;

                        if (hl.m_bPointsVisibleLow)
                        {
                            var W = hl.m_pointStyleLow.m_dWidth;
                            var H = hl.m_pointStyleLow.m_dHeight;
                            // The border width saved, clamped and restored in this block is that
                            // of m_pointStyle, while the width and height come from
                            // m_pointStyleLow.
                            var FE = hl.m_pointStyle.m_dBorderWidth;

                            var scaleFactor = (float)(W / H);
                            if (scaleFactor < 1)
                            {
                                hl.m_pointStyleLow.m_dWidth = 0.5 * points * scaleFactor;
                                hl.m_pointStyleLow.m_dHeight = 0.5 * points;
                            }
                            else
                            {
                                hl.m_pointStyleLow.m_dWidth = 0.5 * points;
                                hl.m_pointStyleLow.m_dHeight = 0.5 * points / scaleFactor;
                            }

                            if (0 < FE)
                            {
                                hl.m_pointStyle.m_dBorderWidth = 2;
                            }

                            int iCXLow = iSeriesRectIconXPix;
                            int iCYLow = iSeriesRectIconYPix;
                            if (hl.m_pointStyleLow.m_enumShape == Shape.Flag || hl.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                            {
                                var rot = (float)MathRoutines.DegreesAsRadians(hl.m_pointStyleLow.m_dAngle);
                                var ex = new SharpDX.Vector2(0, iSeriesRectIconHeight);
                                SharpDX.Vector4 v = SharpDX.Vector2.Transform(ex, SharpDX.Matrix.RotationZ(rot));
                                ex.X = v.X / 4;
                                ex.Y = v.Y / 4;
                                iCXLow -= (int)ex.X;
                                // The low flag gets an extra 4 px upward shift on top of the
                                // rotated quarter-height offset used elsewhere.
                                iCYLow += (int)ex.Y - 4;
                            }

                            // The low marker is centred at the middle column on the top row
                            // (iCYLow + H/2). In the grid example that is (65, 108).
                            var pslPointLow = PrimitiveGraphics.PointGroup(
                               new PointFloat[] { new PointFloat(iCXLow + iSeriesRectIconWidth / 2, iCYLow + iSeriesRectIconHeight / 2) },
                               hl.m_pointStyleLow.ToPointGSD(), PointColoringTarget.Point, null);
                            hl.m_pointStyleLow.m_dWidth = W;
                            hl.m_pointStyleLow.m_dHeight = H;
                            hl.m_pointStyle.m_dBorderWidth = FE;

                            PrimitiveGraphics.Draw(pslPointLow, true);
                        }

                        if (hl.m_bPointsVisibleHigh)
                        {
                            var W = hl.m_pointStyleHigh.m_dWidth;
                            var H = hl.m_pointStyleHigh.m_dHeight;
                            var FE = hl.m_pointStyleHigh.m_dBorderWidth;

                            var scaleFactor = (float)(W / H);
                            if (scaleFactor < 1)
                            {
                                hl.m_pointStyleHigh.m_dWidth = 0.5 * points * scaleFactor;
                                hl.m_pointStyleHigh.m_dHeight = 0.5 * points;
                            }
                            else
                            {
                                hl.m_pointStyleHigh.m_dWidth = 0.5 * points;
                                hl.m_pointStyleHigh.m_dHeight = 0.5 * points / scaleFactor;
                            }

                            if (0 < FE)
                            {
                                hl.m_pointStyleHigh.m_dBorderWidth = 2;
                            }

                            int iCXHigh = iSeriesRectIconXPix;
                            int iCYHigh = iSeriesRectIconYPix;
                            if (hl.m_pointStyleHigh.m_enumShape == Shape.Flag || hl.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                            {
                                var rot = (float)MathRoutines.DegreesAsRadians(hl.m_pointStyleHigh.m_dAngle);
                                var ex = new SharpDX.Vector2(0, iSeriesRectIconHeight);
                                SharpDX.Vector4 v = SharpDX.Vector2.Transform(ex, SharpDX.Matrix.RotationZ(rot));
                                ex.X = v.X / 4;
                                ex.Y = v.Y / 4;
                                iCXHigh -= (int)ex.X;
                                iCYHigh += (int)ex.Y;
                            }

                            // The high marker is centred at the middle column on the bottom row
                            // (iCYHigh - H/2). In the grid example that is (65, 92), the middle
                            // vertex of the high line.
                            var pslPointHigh = PrimitiveGraphics.PointGroup(
                                new PointFloat[] { new PointFloat(iCXHigh + iSeriesRectIconWidth / 2, iCYHigh - iSeriesRectIconHeight / 2) },
                                hl.m_pointStyleHigh.ToPointGSD(), PointColoringTarget.Point, null);
                            hl.m_pointStyleHigh.m_dWidth = W;
                            hl.m_pointStyleHigh.m_dHeight = H;
                            hl.m_pointStyleHigh.m_dBorderWidth = FE;

                            PrimitiveGraphics.Draw(pslPointHigh, true);
                        }

                        //Restore
                        m_viewXY.m_rectView = rectTmp;
                    }
                    #endregion
                }
                else if (series is PolygonSeries)
                {
                    // Polygon icons reuse the high/low grid. They draw a single four-triangle area
                    // plus an optional border.
                    var s = series as PolygonSeries;

                    //Draw line inside of legend box
                    var iXLeft = iSeriesRectIconXPix;
                    var iXMid = iXLeft + iSeriesRectIconWidth / 2;
                    var iXRight = iXLeft + iSeriesRectIconWidth;
                    var iYBottom = iSeriesRectIconYPix - iSeriesRectIconHeight / 2;
                    var iYBottomMid = iYBottom + iSeriesRectIconHeight / 4;
                    var iYMid = iYBottom + iSeriesRectIconHeight / 2;
                    var iYTop = iYBottom + iSeriesRectIconHeight;
                    var iYTopMid = iYTop - iSeriesRectIconHeight / 4;

                    var r = new RectangleRD(iXLeft, iYBottom, iSeriesRectIconWidth + 2, iSeriesRectIconHeight + 2);
                    if (CreateScissorsRectangle(legend, ref r, true))
                    {
                        var rectTmp = new RectangleRD(m_viewXY.m_rectView.X, m_viewXY.m_rectView.Y, m_viewXY.m_rectView.Width, m_viewXY.m_rectView.Height);
                        m_viewXY.m_rectView = new RectangleRD((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);

                        //Good. Even small part of legendbox is visible in screen.
                        var arArea = new PointFloat[]
                        {
                        new PointFloat(iXLeft, iYBottomMid),//BL
                        new PointFloat(iXLeft, iYTop),//TL
                        new PointFloat(iXMid, iYTop),//TM

                        new PointFloat(iXLeft, iYBottomMid),//BL
                        new PointFloat(iXMid, iYTop),//TM
                        new PointFloat(iXMid, iYBottom),//BM

                        new PointFloat(iXMid, iYTop),//TM
                        new PointFloat(iXRight, iYMid),//R
                        new PointFloat(iXMid, iYBottom),//BM

                        new PointFloat(iXMid, iYTop),//TM
                        new PointFloat(iXRight, iYTopMid),//TR
                        new PointFloat(iXRight, iYMid),//R
                        };

                        var plgBand = PrimitiveGraphics.CreatePolygon(arArea, s.m_fill.m_colorStart, false);
                        PrimitiveGraphics.Draw(plgBand, true);

                        if (s.m_bBorderVisible)
                        {
                            var ls = s.m_lineStyle.m_lineJoin;
                            s.m_lineStyle.m_lineJoin = LineJoin.NotSet;
                            var w = (float)s.m_lineStyle.m_dWidth;
                            if (w > 2)
                            {
                                s.m_lineStyle.m_dWidth = 2;
                            }

                            // The border is built as an open polycurve whose last point repeats
                            // the first. This closes the outline around all six grid points
                            // without relying on the closed flag.
                            var pslLineLow = PrimitiveGraphics.PolycurveClosed(new PointFloat[] {
                            new PointFloat(iXLeft, iYTop),
                            new PointFloat(iXLeft, iYBottomMid),
                            new PointFloat(iXMid, iYBottom),
                            new PointFloat(iXRight, iYMid),
                            new PointFloat(iXRight, iYTopMid),
                            new PointFloat(iXMid, iYTop),
                            new PointFloat(iXLeft, iYTop)},
                            false, s.m_lineStyle, false);
                            s.m_lineStyle.m_lineJoin = ls;
                            s.m_lineStyle.m_dWidth = w;
                            PrimitiveGraphics.Draw(pslLineLow, true);
                        }

                        m_viewXY.m_rectView = rectTmp;
                    }
                }
            }

            //
            //Series name
            //
            var rectTextBounds = m_fontCache.Invoke(text, font);
            var rectDynamic = new RectangleRD(iTextXPix, iTextYPix, rectTextBounds.Width, rectTextBounds.Height);
            if (CreateScissorsRectangle(legend, ref rectDynamic, false))
            {
                // Shortening happens only when clipping made the visible width smaller than the
                // measured text. The clipped rectangle and the original X are passed to
                // Cut_One_Char_If_Too_Long, which may change text through its ref parameter.
                if (rectDynamic.Width < rectTextBounds.Width)
                {
                    Cut_One_Char_If_Too_Long(ref text, font, m_fontCache, ref rectDynamic, iTextXPix);
                }

                var rectNull = RectangleRD.Empty;
                var brTmp = new BatchTextDrawItem(legend, null, text, new PointFloat(iTextXPix, iTextYPix),
                    font, textColor, Alignment.Near, Alignment.Near, 0, ref rectNull);
                // The text is measured again because it may have been shortened above. This keeps
                // the stored measurement consistent with the queued string.
                brTmp.m_rectFTextMeasured = m_fontCache.Invoke(text, font);

                // The item is only queued here. The caller of this method owns the list and
                // performs the actual text drawing.
                itemsTextDrawInside_TEMP.Add(brTmp);
            }

            //Mark the legend box as this series legend.
            if (bDrawIcon)
            {
                // The checkbox is a square of iRectIconSize at the checkbox coordinates. Its
                // checked state mirrors the series' m_bVisible.
                var rect = new RectangleRD(iRectIconXPix, iRectIconYPix, iRectIconSize, iRectIconSize);
                if (CreateScissorsRectangle(legend, ref rect, true))
                {
                    //Good. Even small part of legendbox is visible in screen.

                    var rectPrev = PrimitiveGraphics.GetScissorsRectangle();
                    // The scissors rectangle is set to the clipped checkbox rectangle itself, so a
                    // partly hidden checkbox is cut at the legend edge.
                    PrimitiveGraphics.SetScissorsRectangle(rect);
                    PrimitiveGraphics.DrawCheckBox(iRectIconXPix, iRectIconYPix, iRectIconSize, legend.m_checkBoxColor, series.m_bVisible, legend.m_checkMarkColor, legend.m_checkBoxBackColor);
                    PrimitiveGraphics.SetScissorsRectangle(rectPrev);
                    // The stored bounds are the clipped, visible part of the checkbox, truncated
                    // to integers. The early return skips the reset to Empty below.
                    series.m_guibjBounds.m_rectBounds = new RectangleRD((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
                    return;
                }

                // When no part of the checkbox is visible, its bounds are cleared to Empty. When
                // bDrawIcon is false, the stored bounds are not touched at all.
                series.m_guibjBounds.m_rectBounds = RectangleRD.Empty;
            }
        }
        #endregion
    }
}
