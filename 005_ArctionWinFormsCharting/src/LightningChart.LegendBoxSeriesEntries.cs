/*
 * Draws one XY legend box entry: an icon chosen by the series' runtime type, the series label and,
 * optionally, a visibility checkbox drawn on top of the icon. Line and point icons are cached as
 * draw data on the series and rebuilt when missing, when the legend box asks for a full update, or
 * when either legend scrollbar has a non-empty range. Most drawing goes through m_rd with the same
 * pattern: save the current clip, set a clip from GetLegendBoxItemClip, draw, then restore the
 * saved clip. The label is not drawn here but appended to textBatch for later drawing. The clipped
 * text and checkbox rectangles are recorded in series.m_legendEntryBounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Color = System.Drawing.Color;
using System.ComponentModel.Composition;                           // Import
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Axes;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using SharpDX;
using System.Drawing.Drawing2D;
using SharpDX.DXGI;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region legend box draws

        /// <summary>
        /// itemX, itemY and itemSize describe the square used for the checkbox and the row that bar
        /// fills span. iconY is the vertical centre line of the icon: line icons are drawn at iconY
        /// and fill rectangles start at iconY - iconH / 2. x and y are the top-left of the label.
        /// fontColor is a local copy that may be replaced by the highlight colour. Although
        /// textBatch is passed by ref, the method only calls Add on it.
        /// </summary>
        private void DrawLegendBoxEntry(Views.LegendBoxBase legendBox, SeriesXY.SeriesBaseXY series, string seriesLabel, ColorRD fontColor, SharedFont font, int itemX, int itemY, int itemSize, int iconX, int iconY, int iconW, int iconH, int x, int y, bool bShowVisibilityIcon, ref List<BatchTextDrawItem> textBatch)
        {
            // When icons are turned off, the whole type dispatch below is skipped. The label and
            // checkbox are still handled, and their bounds are still recorded.
            if (legendBox.m_bShowIcons)
            {
                // The flag is true when either scrollbar exists and its MaxLimit differs from its
                // MinLimit, so limits of 0 and 0 leave it false. Branches that test it rebuild
                // their cached line and point icons on every call while the box can scroll. The
                // Bar, Band, Stock and polygon-border branches do not test it.
                bool bHasToUpdateLinesWithClip = false;
                // If clipping -> must update line list to renew cut lines.
                if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.MaxLimit != legendBox.m_horizontalScrollBar.MinLimit)
                    bHasToUpdateLinesWithClip = true;
                // Either scrollbar alone is enough to set the flag; the vertical check never
                // clears a value set by the horizontal one.
                if (legendBox.m_verticalScrollBar != null && legendBox.m_verticalScrollBar.MaxLimit != legendBox.m_verticalScrollBar.MinLimit)
                    bHasToUpdateLinesWithClip = true;
                //
                if (series is SeriesXY.PointLineSeriesBase && !(series is AreaSeries) && !(series is HighLowSeries))
                {
                    // Branch order matters because the first matching "is" test wins. AreaSeries
                    // and HighLowSeries are excluded here, and a HighLowSeries is handled by the
                    // HighLowSeriesBase branch further down.
                    SeriesXY.PointLineSeriesBase seriesPL = series as SeriesXY.PointLineSeriesBase;

                    // When the line is hidden, no line icon is drawn and any cached icon is left
                    // untouched for a later call.
                    if (seriesPL.m_bLineVisible)
                    {
                        // Update line legend icon.
                        if (seriesPL.m_LineLegendIcon == null || legendBox.m_bUpdateLegendEntriesFull || bHasToUpdateLinesWithClip)
                        {
                            // NOTICE! Legend icon must never be in Loop mode.
                            LineAntialias originalAA = seriesPL.m_lineStyle.m_enumAntiAliasing;
                            // The icon is built from the style as changed here, and the original
                            // anti-alias setting is written back right after the builder returns.
                            // The series keeps its own setting; only the cached icon gets None.
                            seriesPL.m_lineStyle.m_enumAntiAliasing = LineAntialias.None;

                            // The old draw data is disposed and the field set to null before a new
                            // icon is stored, so the previous one is released rather than
                            // overwritten.
                            DrawData.DisposeAndNull(ref seriesPL.m_LineLegendIcon);
                            // The icon is a horizontal two-point segment on the centre line, with
                            // iconW also passed as the first argument. For example, iconX 10,
                            // iconW 20 and iconY 50 give the segment (10,50)-(30,50).
                            seriesPL.m_LineLegendIcon =
                                m_rd.MakeLegendIconLineDrawData(
                                iconW,
                                new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconW, iconY) },
                                false,
                                (float)seriesPL.m_lineStyle.m_dWidth, seriesPL.m_lineStyle.m_enumPattern, seriesPL.m_lineStyle.m_enumAntiAliasing,
                                seriesPL.m_lineStyle.m_color.ToArgb(), seriesPL.m_lineStyle.m_enumJointMitering, true);

                            seriesPL.m_lineStyle.m_enumAntiAliasing = originalAA;
                        }
                        // A clip with zero width or height means the entry lies outside the
                        // visible legend area. In that case nothing is drawn, but the icon built
                        // above stays cached.
                        RectangleRD legendIconLineClip = GetLegendBoxItemClip(legendBox, false);
                        if (legendIconLineClip.Width > 0 && legendIconLineClip.Height > 0)
                        {
                            // The caller's clip is saved and restored around the draw so that
                            // following entries and the label are not drawn with this icon's clip.
                            RectangleRD prevClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(legendIconLineClip);
                            m_rd.DrawWithDrawData(seriesPL.m_LineLegendIcon);
                            m_rd.SetClipRect(prevClip);
                        }
                    }
                    if (seriesPL.m_bPointsVisible)
                    {
                        // Bitmap point shapes need a renderer texture before CreateShapeDataItems
                        // can describe them.
                        if (seriesPL.m_pointStyle.m_enumShape == Shape.Bitmap)
                        {
                            // A texture is created when the stored index is negative, meaning none
                            // exists yet, or when the renderer reports the existing one as
                            // disposed. The new index is kept on the point style for reuse.
                            if (seriesPL.m_pointStyle.m_iTextureObject < 0 || m_rd.IsTextureDisposed(seriesPL.m_pointStyle.m_iTextureObject))
                                seriesPL.m_pointStyle.m_iTextureObject = m_rd.CreateTexture(seriesPL.m_pointStyle.m_bmp, seriesPL.m_pointStyle.m_iBitmapAlphaLevel);
                        }

                        // Update point legend icon.
                        if (seriesPL.m_PointLegendIcon == null || legendBox.m_bUpdateLegendEntriesFull || bHasToUpdateLinesWithClip)
                        {
                            // The real point sizes are saved because the style is temporarily
                            // resized to fit the icon. They are restored once the shape draw data
                            // is built.
                            float originalWidth = (float)seriesPL.m_pointStyle.m_dWidth;
                            float originalHeight = (float)seriesPL.m_pointStyle.m_dHeight;
                            float originalBorderWidth = (float)seriesPL.m_pointStyle.m_dBorderWidth;

                            // Set point width and height to look natural in legendbox.
                            float ratio = originalWidth / originalHeight;
                            // The longer side of the point is fitted to half of the icon and the
                            // aspect ratio is kept. For example, a 10x20 point has ratio 0.5, so
                            // with iconW 20 and iconH 12 the width becomes 5 and the height 6. A
                            // 20x10 point has ratio 2 and becomes 10 wide and 3 high.
                            if (ratio < 1)
                            {
                                seriesPL.m_pointStyle.m_dWidth = 0.5f * iconW * ratio;
                                seriesPL.m_pointStyle.m_dHeight = 0.5f * iconH;
                            }
                            else
                            {
                                seriesPL.m_pointStyle.m_dWidth = 0.5f * iconW;
                                seriesPL.m_pointStyle.m_dHeight = 0.5f * iconH / ratio;
                            }
                            // Any positive border width is set to exactly 2 while the icon is
                            // built, whether it was 1 or 5. A zero border stays zero.
                            if (0 < seriesPL.m_pointStyle.m_dBorderWidth)
                                seriesPL.m_pointStyle.m_dBorderWidth = 2; // Maximize borderwidth to 2 for legend icon.


                            // These start as the icon's left edge and centre line. Only flag
                            // shapes move them.
                            int pointIconX = iconX;
                            int pointIconY = iconY;

                            // Flag shapes are drawn from their tip, so the anchor is shifted by a
                            // quarter of iconH along the rotated flag direction. At angle 0 the
                            // vector (0, iconH) is unchanged, so with iconH 12 the anchor moves
                            // down by 3 and does not move horizontally.
                            if (seriesPL.m_pointStyle.m_enumShape == Shape.Flag || seriesPL.m_pointStyle.m_enumShape == Shape.FlagLightning)
                            {
                                float angleRad = (float)MathRoutines.DegreesAsRadians(seriesPL.m_pointStyle.m_dAngle);

                                SharpDX.Vector2 moveVector = new SharpDX.Vector2(0, iconH);
                                // In SharpDX, Vector2.Transform with a Matrix returns a Vector4;
                                // only its X and Y are used.
                                SharpDX.Vector4 movedVector = SharpDX.Vector2.Transform(moveVector, SharpDX.Matrix.RotationZ(angleRad));     // Angle is in radians.

                                moveVector.X = movedVector.X/4; // Move flag to optimal x position
                                moveVector.Y = movedVector.Y/4; // Move flag to optimal y position
                                
                                // The int casts truncate toward zero, so offsets smaller than one
                                // pixel are dropped.
                                pointIconX -= (int)moveVector.X;
                                pointIconY += (int)moveVector.Y;
                            }

                            // Texture creation is checked again just before the shape items are
                            // created.
                            if (seriesPL.m_pointStyle.m_enumShape == Shape.Bitmap && seriesPL.m_pointStyle.m_iTextureObject < 0)
                                seriesPL.m_pointStyle.m_iTextureObject = m_rd.CreateTexture(seriesPL.m_pointStyle.m_bmp, seriesPL.m_pointStyle.m_iBitmapAlphaLevel);

                            // MakeShapeListDrawData receives the icon field by ref and stores its
                            // result there. It places one shape at the horizontal middle of the
                            // icon (pointIconX + iconW / 2) on the possibly shifted centre line.
                            m_rd.MakeShapeListDrawData(
                                ref seriesPL.m_PointLegendIcon,
                                new PointFloat[] { new PointFloat(pointIconX + iconW / 2, pointIconY) },
                                seriesPL.m_pointStyle.CreateShapeDataItems(),
                                true,
                                false,
                                null,
                                0);
                            
                            // The series' own point sizes and border width are put back, so only
                            // the cached icon uses the legend-sized values.
                            seriesPL.m_pointStyle.m_dWidth = originalWidth;
                            seriesPL.m_pointStyle.m_dHeight = originalHeight;
                            seriesPL.m_pointStyle.m_dBorderWidth = originalBorderWidth;
                        }
                        // The clip is fetched again for the point icon, so lines and points are
                        // each tested and drawn on their own.
                        RectangleRD legendIconPointsClip = GetLegendBoxItemClip(legendBox, false);
                        if (legendIconPointsClip.Width > 0 && legendIconPointsClip.Height > 0)
                        {
                            // Both the clip and the renderer's anti-alias state are saved here,
                            // because points are always drawn with anti-aliasing in the legend.
                            RectangleRD prevClip = m_rd.GetClipRect();
                            bool prevAA = m_rd.AntiAliasActive();
                            m_rd.EnableAntiAlias(true);
                            m_rd.SetClipRect(legendIconPointsClip);
                            m_rd.DrawWithDrawData(seriesPL.m_PointLegendIcon);
                            m_rd.SetClipRect(prevClip);
                            // Restoring the anti-alias state last returns the renderer to the
                            // caller's state, whichever line style the series uses.
                            m_rd.EnableAntiAlias(prevAA);
                        }
                    }
                }
                else if (series is SeriesXY.BlockSeriesBase)
                {
                    // Block series use their series-level visibility flag and their own line
                    // colour and width. Pattern, anti-alias and joint mitering are fixed values,
                    // so no style is changed and restored here.
                    SeriesXY.BlockSeriesBase blockSeries = series as SeriesXY.BlockSeriesBase;

                    if (blockSeries.m_bVisible)
                    {
                        // Update line legend icon.
                        if (blockSeries.m_LineLegendIcon == null || legendBox.m_bUpdateLegendEntriesFull || bHasToUpdateLinesWithClip)
                        {
                            // The cached icon is released and the field nulled before it is
                            // rebuilt.
                            DrawData.DisposeAndNull(ref blockSeries.m_LineLegendIcon);
                            blockSeries.m_LineLegendIcon =
                                m_rd.MakeLegendIconLineDrawData(
                                    iconW,
                                    new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconW, iconY) },
                                    false,
                                    (float)blockSeries.m_dLineWidth, LinePattern.Solid, LineAntialias.FastRough,
                                    blockSeries.m_colorLine.ToArgb(), LineJointMitering.Mitered, true);
                        }
                        // Drawing uses the same save, set, draw and restore clip pattern as the
                        // point-line branch.
                        RectangleRD legendIconLineClip = GetLegendBoxItemClip(legendBox, false);
                        if (legendIconLineClip.Width > 0 && legendIconLineClip.Height > 0)
                        {
                            RectangleRD prevClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(legendIconLineClip);
                            m_rd.DrawWithDrawData(blockSeries.m_LineLegendIcon);
                            m_rd.SetClipRect(prevClip);
                        }
                    }
                }
                else if (series is SeriesXY.LineCollection)
                {
                    // A LineCollection icon is drawn without any visibility check. It reuses the
                    // point-line method of building the icon from a temporarily changed anti-alias
                    // setting.
                    SeriesXY.LineCollection collection = series as SeriesXY.LineCollection;

                    // Update line legend icon.
                    if (collection.m_LineLegendIcon == null || legendBox.m_bUpdateLegendEntriesFull || bHasToUpdateLinesWithClip)
                    {
                        // NOTICE! Legend icon must never be in Loop mode.
                        LineAntialias originalAA = collection.m_lineStyle.m_enumAntiAliasing;
                        // The anti-alias setting is forced to None only for the duration of the
                        // build below.
                        collection.m_lineStyle.m_enumAntiAliasing = LineAntialias.None;

                        // The previous icon is disposed before the field is overwritten on the
                        // next line.
                        DrawData.Dispose(collection.m_LineLegendIcon);
                        collection.m_LineLegendIcon =
                            m_rd.MakeLegendIconLineDrawData(
                            iconW,
                            new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconW, iconY) },
                            false,
                            (float)collection.m_lineStyle.m_dWidth, collection.m_lineStyle.m_enumPattern, collection.m_lineStyle.m_enumAntiAliasing,
                            collection.m_lineStyle.m_color.ToArgb(), collection.m_lineStyle.m_enumJointMitering, true);

                        // The collection's original anti-alias setting is written back.
                        collection.m_lineStyle.m_enumAntiAliasing = originalAA;
                    }
                    RectangleRD legendIconLineClip = GetLegendBoxItemClip(legendBox, false);
                    if (legendIconLineClip.Width > 0 && legendIconLineClip.Height > 0)
                    {
                        RectangleRD prevClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(legendIconLineClip);
                        m_rd.DrawWithDrawData(collection.m_LineLegendIcon);
                        m_rd.SetClipRect(prevClip);
                    }
                }
                else if (series is SeriesXY.ConstantLine)
                {
                    // Constant line icons are built at a thickness derived from the icon height
                    // instead of the series' real line width.
                    SeriesXY.ConstantLine cl = series as SeriesXY.ConstantLine;

                    // Update line legend icon.
                    if (cl.m_LineLegendIcon == null || legendBox.m_bUpdateLegendEntriesFull || bHasToUpdateLinesWithClip)
                    {
                        // NOTICE! Legend icon must never be in Loop mode.
                        LineAntialias originalAA = cl.m_lineStyle.m_enumAntiAliasing;
                        // The real width is saved so it can be written back after the icon is
                        // built.
                        float lineWidth = (float)cl.m_lineStyle.m_dWidth;
                        // The thickness uses integer division: iconH 12 gives 3 and iconH 10 gives
                        // 2. The result is assigned to the double field m_dWidth.
                        cl.m_lineStyle.m_dWidth = iconH / 4;
                        cl.m_lineStyle.m_enumAntiAliasing = LineAntialias.None;

                        // The old icon is disposed and the field nulled before rebuilding.
                        DrawData.DisposeAndNull(ref cl.m_LineLegendIcon);
                        cl.m_LineLegendIcon =
                            m_rd.MakeLegendIconLineDrawData(
                            iconW,
                            new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconW, iconY) },
                            false,
                            (float)cl.m_lineStyle.m_dWidth, cl.m_lineStyle.m_enumPattern, cl.m_lineStyle.m_enumAntiAliasing,
                            cl.m_lineStyle.m_color.ToArgb(), cl.m_lineStyle.m_enumJointMitering, true);

                        // Both the anti-alias setting and the width go back to the series' own
                        // values.
                        cl.m_lineStyle.m_enumAntiAliasing = originalAA;
                        cl.m_lineStyle.m_dWidth = lineWidth;
                    }
                    RectangleRD legendIconLineClip = GetLegendBoxItemClip(legendBox, false);
                    if (legendIconLineClip.Width > 0 && legendIconLineClip.Height > 0)
                    {
                        RectangleRD prevClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(legendIconLineClip);
                        m_rd.DrawWithDrawData(cl.m_LineLegendIcon);
                        m_rd.SetClipRect(prevClip);
                    }
                }
                else if (series is SeriesXY.BarSeries)
                {
                    // For bars, the icon fill is rebuilt only when it is missing or a full update
                    // is requested; the scroll flag is not tested here.
                    SeriesXY.BarSeries bar = series as SeriesXY.BarSeries;

                    // Update fill legend icon.
                    if (bar.m_fillLegendIcon == null || legendBox.m_bUpdateLegendEntriesFull)
                    {
                        // The previous icon fill is disposed before a new one replaces it.
                        if (bar.m_fillLegendIcon != null)
                            bar.m_fillLegendIcon.Dispose();

                        // The new Fill is built with the bar as its argument. Its properties are
                        // then copied field by field from the bar's own fill.
                        bar.m_fillLegendIcon = new Fill(bar);
                        
                        // Any bitmap fill the new Fill already holds is disposed before it is
                        // replaced by the copy on the next line.
                        if (bar.m_fillLegendIcon.m_bitmapFill != null)
                            bar.m_fillLegendIcon.m_bitmapFill.Dispose();

                        // The icon gets its own bitmap-fill object made from the bar's fill, so
                        // the Stretch layout set below does not alter the bar's fill.
                        bar.m_fillLegendIcon.m_bitmapFill = SeriesXY.BitmapFill.FromCopyAndModifications(bar.m_fill.m_bitmapFill, true); // Make a copy with IsModified set to true.

                        // The smoothing filter, both colours, the gradient direction and type, and
                        // the fill style are copied so the icon looks like the bar.
                        bar.m_fillLegendIcon.m_bitmapSmoothingFilter = bar.m_fill.m_bitmapSmoothingFilter;
                        bar.m_fillLegendIcon.m_colorA = bar.m_fill.m_colorA;
                        bar.m_fillLegendIcon.m_colorB = bar.m_fill.m_colorB;
                        bar.m_fillLegendIcon.m_dGradientDirection = bar.m_fill.m_dGradientDirection;
                        bar.m_fillLegendIcon.m_enumGradientFillType = bar.m_fill.m_enumGradientFillType;
                        bar.m_fillLegendIcon.m_enumStyle = bar.m_fill.m_enumStyle;

                        // A bitmap fill is stretched so the whole image fits the small icon.
                        if (bar.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                            bar.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }

                    // The icon rectangle is centred vertically on iconY: iconY 50 and iconH 12
                    // give a top of 44 and a height of 12. The icon is drawn only when
                    // GetLegendBoxItemClip returns true, and the rectangle it returns by ref is
                    // passed to DrawFill as its clip.
                    RectangleRD legendIcon = new RectangleRD(iconX, iconY - iconH / 2, iconW, iconH);
                    if (GetLegendBoxItemClip(legendBox, ref legendIcon, false))
                    {
                        // The fill is inset 3 px on each side and spans the item row vertically.
                        // For example, iconW 20 gives a width of 14 starting at iconX + 3.
                        RectangleRD barArea = new RectangleRD(iconX + 3, itemY, iconW - 6, itemSize);
                        DrawFill(barArea, bar.m_fillLegendIcon, true, legendIcon);

                        // Draw a tick indicating icon is related to vertical or horizontal bar
                        if (m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            // For vertical bars, a black band 2 px high is drawn along the bottom
                            // of the item row, from itemY + itemSize - 2.
                            RectangleRD legendBoxItemClip = m_rd.GetClipRect();
                            RectangleRD clip = GetLegendBoxItemClip(legendBox, false);
                            m_rd.SetClipRect(clip);
                            m_rd.DrawRect(new RectangleRD(iconX, (itemY + itemSize - 2), iconW, 2), ColorRD.Black);
                            m_rd.SetClipRect(legendBoxItemClip);
                        }
                        else
                        {
                            // For other orientations, a black band 2 px wide and iconW high is
                            // drawn at iconX + 1. It is centred on the row: iconW 20 and itemSize
                            // 12 give a top at itemY - 4 and a centre at itemY + 6.
                            RectangleRD legendBoxItemClip = m_rd.GetClipRect();
                            RectangleRD clip = GetLegendBoxItemClip(legendBox, false);
                            m_rd.SetClipRect(clip);
                            m_rd.DrawRect(new RectangleRD((iconX + 1), (itemY - (iconW - itemSize) / 2), 2, iconW), ColorRD.Black);
                            // The clip saved before the tick is restored, so the tick's clip does
                            // not carry over to the label.
                            m_rd.SetClipRect(legendBoxItemClip);
                        }
                    }
                }
                else if (series is SeriesXY.Band)
                {
                    // A band's icon fill is created only while the field is null. Neither the
                    // full-update flag nor the scroll flag is tested here.
                    SeriesXY.Band band = series as SeriesXY.Band;
	
                    // Update fill legend icon.
                    if (band.m_fillLegendIcon == null)
                    {
                        // FromCopyAndModifications is given the band's fill, so the Stretch layout
                        // below is applied to the copy held in the icon field.
                        band.m_fillLegendIcon = Fill.FromCopyAndModifications(band.m_fill, true);

                        if (band.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                            band.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }

                    // Same layout as the bar icon: the rectangle is centred on iconY, and the fill
                    // is inset 3 px and spans the item row.
                    RectangleRD legendIcon = new RectangleRD(iconX, iconY - iconH / 2, iconW, iconH);
                    if (GetLegendBoxItemClip(legendBox, ref legendIcon, false))
                    {
                        RectangleRD barArea = new RectangleRD(iconX + 3, itemY, iconW - 6, itemSize);
                        DrawFill(barArea, band.m_fillLegendIcon, true, legendIcon);
                    }
                }
                else if (series is SeriesXY.StockSeries)
                {
                    // Stock series keep two icon fills, one from the up fill and one from the down
                    // fill, each created once while its field is null.
                    SeriesXY.StockSeries stock = series as SeriesXY.StockSeries;

                    // Update fill legend icon.
                    if (stock.m_fillUp_LegendBoxIcon == null)
                    {
                        stock.m_fillUp_LegendBoxIcon = Fill.FromCopyAndModifications(stock.m_fillUp, true);

                        if (stock.m_fillUp_LegendBoxIcon.m_enumStyle == RectFillStyle.Bitmap)
                            stock.m_fillUp_LegendBoxIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                    if (stock.m_fillDown_LegendBoxIcon == null)
                    {
                        stock.m_fillDown_LegendBoxIcon = Fill.FromCopyAndModifications(stock.m_fillDown, true);

                        if (stock.m_fillDown_LegendBoxIcon.m_enumStyle == RectFillStyle.Bitmap)
                            stock.m_fillDown_LegendBoxIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }

                    // Everything below is drawn only when some part of the icon rectangle is
                    // visible. That rectangle then serves as the clip for the fills and tick
                    // lines.
                    RectangleRD legendIcon = new RectangleRD(iconX, iconY - iconH / 2, iconW, iconH);
                    if (GetLegendBoxItemClip(legendBox, ref legendIcon, false))
                    {
                        // Base values for cross draw
                        const int crossMargin = 2;
                        // Each half gets the icon width less the margin, halved. For example,
                        // iconW 20 gives 9 px.
                        int openTickWidth = (iconW - crossMargin) / 2;

                        // The up fill starts at the icon's left edge; the down fill starts at the
                        // horizontal middle.
                        int startX = iconX;

                        // Open
                        if (stock.m_style == StockStyle.CandleStick || stock.m_style == StockStyle.OptimizedCandleStick)
                        {
                            // The open wick is centred near one quarter of the icon width. For
                            // example, iconW 20 and a stick width of 3 give x = iconX + 5 - 1 - 1
                            // = iconX + 3. It is drawn only where its own clipped rectangle is
                            // non-empty.
                            RectangleRD openCandle = new RectangleRD(iconX + iconW / 4 - stock.m_iStickWidth / 2 - 1, itemY - 2, stock.m_iStickWidth, iconH - 1);
                            if (GetLegendBoxItemClip(legendBox, ref openCandle, false))
                                m_rd.DrawRect(openCandle, stock.m_colorWick);
                            // The up fill takes the left half at three quarters of the icon
                            // height, starting a third of iconH above the centre line less one
                            // pixel.
                            DrawFill(new RectangleRD(startX, iconY - iconH / 3 - 1, openTickWidth, 3 * iconH / 4), stock.m_fillUp_LegendBoxIcon, true, legendIcon);
                        }
                        else
                        {
                            // OHLC-style ticks sit 2 px left of the quarter point. For example,
                            // iconW 20 gives tickX = iconX + 3.
                            int tickX = iconX + iconW / 4 - 2;

                            // The vertical open bar is 2 px wide and runs from itemY - 2 for iconH
                            // - 1 pixels. It is drawn only when its clipped rectangle is
                            // non-empty.
                            RectangleRD open = new RectangleRD(tickX, itemY - 2, 2, iconH - 1);
                            if (GetLegendBoxItemClip(legendBox, ref open, false))
                                m_rd.DrawRect(open, stock.m_colorWick);

                            // A four-point line through the stick gives a short horizontal stub at
                            // itemY + iconH - 6, a rise to itemY + 9 and a stub to the right. The
                            // close tick mirrors this from itemY + 3 down to itemY + iconH - 6.
                            // This draw data is built on every call and is not cached.
                            DrawData DrawData = m_rd.MakeLineDrawData(
                                new PointFloat[] 
                                { 
                                    new PointFloat((int)(tickX - 3), (int)(itemY + iconH - 6)), 
                                    new PointFloat((int)(tickX), (int)(itemY + iconH - 6)), 
                                    new PointFloat((int)(tickX + 1), (int)(itemY + 9)), 
                                    new PointFloat((int)(tickX + 5), (int)(itemY + 9)), 
                                },
                                true,
                                2.0F, LinePattern.Solid, 1, LineAntialias.None,
                                stock.m_colorWick.ToArgb(), LineJointMitering.None, false);

                            RectangleRD legendBoxItemClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(legendIcon);
                            m_rd.DrawWithDrawData(DrawData);
                            // The temporary draw data is disposed right after drawing because
                            // nothing keeps a reference to it.
                            DrawData.Dispose(DrawData);
                            m_rd.SetClipRect(legendBoxItemClip);
                        }

                        // Close
                        if (stock.m_style == StockStyle.CandleStick || stock.m_style == StockStyle.OptimizedCandleStick)
                        {
                            // The close wick mirrors the open wick around the three-quarter point
                            // and uses the close colour.
                            RectangleRD closeCandle = new RectangleRD(iconX + iconW - iconW / 4 - stock.m_iStickWidth / 2 - 1, itemY - 2, stock.m_iStickWidth, iconH - 1);
                            if (GetLegendBoxItemClip(legendBox, ref closeCandle, false))
                                m_rd.DrawRect(closeCandle, stock.m_colorClose);
                            // The down fill takes the right half of the icon, starting at iconX +
                            // iconW / 2.
                            DrawFill(new RectangleRD(iconX + iconW / 2, iconY - iconH / 3 - 1, openTickWidth, 3 * iconH / 4), stock.m_fillDown_LegendBoxIcon, true, legendIcon);
                        }
                        else
                        {
                            // The close tick sits 2 px left of the three-quarter point. For
                            // example, iconW 20 gives iconX + 13.
                            int tickX = iconX + iconW - iconW / 4 - 2;

                            RectangleRD close = new RectangleRD(tickX, itemY - 2, 2, iconH - 1);
                            if (GetLegendBoxItemClip(legendBox, ref close, false))
                                m_rd.DrawRect(close, stock.m_colorClose);
                            
                            DrawData DrawData = m_rd.MakeLineDrawData(
                                new PointFloat[] 
                                { 
                                    new PointFloat((int)(tickX - 3), (int)(itemY + 3)), 
                                    new PointFloat((int)(tickX), (int)(itemY + 3)), 
                                    new PointFloat((int)(tickX + 1), (int)(itemY + iconH - 6)), 
                                    new PointFloat((int)(tickX + 5), (int)(itemY + iconH - 6)), 
                                },
                                true,
                                2.0F, LinePattern.Solid, 1, LineAntialias.None,
                                stock.m_colorClose.ToArgb(), LineJointMitering.None, false);

                            RectangleRD legendBoxItemClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(legendIcon);
                            m_rd.DrawWithDrawData(DrawData);
                            // This second temporary line is disposed as well, before the saved
                            // clip is restored.
                            DrawData.Dispose(DrawData);
                            m_rd.SetClipRect(legendBoxItemClip);
                        }
                    }
                }
                else if (series is SeriesXY.HighLowSeriesBase)
                {
                    // The icon geometry is derived from the icon box. For example, iconX 10, iconW
                    // 20, iconY 50 and iconH 16 give baseX 10, highX 20, lowX 30, markerY 42, topY
                    // 46, middleY 50, bottomY 58 and lowChangeY 54.
                    SeriesXY.HighLowSeriesBase highLow = series as SeriesXY.HighLowSeriesBase;

                    int baseX = iconX;
                    int highX = baseX + iconW / 2;
                    int lowX = baseX + iconW;
                    int markerY = iconY - iconH / 2;

                    int topY = markerY + iconH / 4;
                    int middleY = markerY + iconH / 2;
                    int bottomY = markerY + iconH;
                    int lowChangeY = bottomY - iconH / 4;

                    // The clip rectangle is 2 px wider and taller than the icon, so vertices at
                    // lowX and bottomY, which lie exactly on the icon's right and bottom edges,
                    // stay inside it.
                    RectangleRD legendIcon = new RectangleRD(baseX, markerY, iconW + 2, iconH + 2);
                    if (GetLegendBoxItemClip(legendBox, ref legendIcon, false))
                    {
                        // The caller's clip and anti-alias state are restored together at the end
                        // of this block, after all fills, lines and points are drawn.
                        RectangleRD legendBoxItemClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(legendIcon);

                        // The empty array is only a starting value; both branches below replace
                        // it.
                        PointFloat[] points = new PointFloat[] { };

                        // High
                        if (highLow is SeriesXY.HighLowSeries)
                        {
                            // The twelve points form four triangles in groups of three. For
                            // HighLowSeries, the lower edge steps up from bottomY to lowChangeY,
                            // matching the low line drawn later.
                            points = new PointFloat[] 
                            { 
                                new PointFloat(baseX, topY), 
                                new PointFloat(baseX, bottomY), 
                                new PointFloat(highX, lowChangeY), 

                                new PointFloat(baseX, topY), 
                                new PointFloat(highX, lowChangeY), 
                                new PointFloat(highX, markerY), 

                                new PointFloat(highX, lowChangeY), 
                                new PointFloat(lowX, middleY), 
                                new PointFloat(highX, markerY), 

                                new PointFloat(highX, lowChangeY), 
                                new PointFloat(lowX, lowChangeY), 
                                new PointFloat(lowX, middleY), 
                            };
                        }
                        // High drawn also in Low
                        else
                        {
                            // For other high-low series the shape has a flat bottom along bottomY,
                            // and there is no low line.
                            points = new PointFloat[] 
                            { 
                                new PointFloat(baseX, topY), 
                                new PointFloat(baseX, bottomY), 
                                new PointFloat(highX, bottomY), 

                                new PointFloat(baseX, topY), 
                                new PointFloat(highX, bottomY), 
                                new PointFloat(highX, markerY), 

                                new PointFloat(highX, bottomY), 
                                new PointFloat(lowX, bottomY), 
                                new PointFloat(highX, markerY), 

                                new PointFloat(highX, markerY), 
                                new PointFloat(lowX, bottomY), 
                                new PointFloat(lowX, middleY), 
                            };
                        }

                        // Each vertex gets a gradient percentage from its height in the icon. With
                        // iconH 16, bottomY gives 0, lowChangeY 25, middleY 50, topY 75 and
                        // markerY 100. That value is passed to CalculateGradient between fill
                        // colours A and B.
                        int pointsLength = points.Length;
                        ColorRD[] colors = new Arction.RenderingDefinitions.ColorRD[pointsLength];
                        for (int i = 0; i < pointsLength; i++)
                        {
                            double y0to100 = 100f * ((bottomY - points[i].Y) / iconH);
                            colors[i] = highLow.m_fill.m_colorA.CalculateGradient(highLow.m_fill.m_colorB, y0to100);
                        }
                        
                        // Anti-aliasing is forced on for the filled body and everything else drawn
                        // in this branch.
                        bool bAAEnabled = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);

                        // The triangle draw data is built from a null reference on every call and
                        // disposed straight after drawing; it is not cached on the series.
                        DrawData candleBodyDrawData = null;

                        m_rd.MakeTriangleDrawData(
                            ref candleBodyDrawData,
                            points,
                            colors,
                            false);
                        m_rd.DrawWithDrawData(candleBodyDrawData);
                        DrawData.Dispose(candleBodyDrawData);

                        // The low line exists only for HighLowSeries and follows the stepped lower
                        // edge of the filled body.
                        if (highLow.m_bLineVisibleLow && highLow is SeriesXY.HighLowSeries)
                        {
                            if (highLow.m_LowLineLegendIcon == null || legendBox.m_bUpdateLegendEntriesFull || bHasToUpdateLinesWithClip)
                            {
                                // NOTICE! Legend icon must never be in Loop mode.
                                LineAntialias originalAA = highLow.m_lineStyleLow.m_enumAntiAliasing;
                                highLow.m_lineStyleLow.m_enumAntiAliasing = LineAntialias.None;

                                // Line width is capped at 2 for the icon; for example, 5 becomes 2
                                // and 1.5 stays 1.5. The real width is written back after the
                                // build.
                                float lineWidth = (float)highLow.m_lineStyleLow.m_dWidth;
                                if (lineWidth > 2)
                                    highLow.m_lineStyleLow.m_dWidth = 2;

                                DrawData.Dispose(highLow.m_LowLineLegendIcon);
                                // The low line runs from (baseX, bottomY) to (highX, lowChangeY)
                                // and then to (lowX, lowChangeY). Unlike the legend-icon builder
                                // used for point-line series, this call also passes the pattern
                                // scale.
                                highLow.m_LowLineLegendIcon = m_rd.MakeLineDrawData(
                                    new PointFloat[] { new PointFloat(baseX, bottomY), new PointFloat(highX, lowChangeY), new PointFloat(lowX, lowChangeY) },
                                    false,
                                    (float)highLow.m_lineStyleLow.m_dWidth, highLow.m_lineStyleLow.m_enumPattern, highLow.m_lineStyleLow.m_iPatternScale, highLow.m_lineStyleLow.m_enumAntiAliasing,
                                    highLow.m_lineStyleLow.m_color.ToArgb(), highLow.m_lineStyleLow.m_enumJointMitering, true);

                                highLow.m_lineStyleLow.m_enumAntiAliasing = originalAA;
                                highLow.m_lineStyleLow.m_dWidth = lineWidth;
                            }
                            // No separate visibility test is made here. The clip set from
                            // legendIcon at the start of this block still applies.
                            m_rd.DrawWithDrawData(highLow.m_LowLineLegendIcon);
                        }
                        // The high line follows the top edge of the body: topY, then markerY at
                        // highX, then middleY at lowX.
                        if (highLow.m_bLineVisible)
                        {
                            // Update line legend icon.
                            if (highLow.m_LineLegendIcon == null || legendBox.m_bUpdateLegendEntriesFull || bHasToUpdateLinesWithClip)
                            {
                                // NOTICE! Legend icon must never be in Loop mode.
                                LineAntialias originalAA = highLow.m_lineStyle.m_enumAntiAliasing;
                                // Width is capped at 2 and anti-aliasing set to None while
                                // building. Both are restored after the draw data is created.
                                float lineWidth = (float)highLow.m_lineStyle.m_dWidth;
                                if (2 < lineWidth)
                                    highLow.m_lineStyle.m_dWidth = 2;
                                highLow.m_lineStyle.m_enumAntiAliasing = LineAntialias.None;

                                DrawData.Dispose(highLow.m_LineLegendIcon);
                                highLow.m_LineLegendIcon =
                                    m_rd.MakeLineDrawData(
                                    new PointFloat[] { new PointFloat(baseX, topY), new PointFloat(highX, markerY), new PointFloat(lowX, middleY) },
                                    false,
                                    (float)highLow.m_lineStyle.m_dWidth, highLow.m_lineStyle.m_enumPattern, highLow.m_lineStyle.m_iPatternScale, highLow.m_lineStyle.m_enumAntiAliasing,
                                    highLow.m_lineStyle.m_color.ToArgb(), highLow.m_lineStyle.m_enumJointMitering, true);

                                highLow.m_lineStyle.m_enumAntiAliasing = originalAA;
                                highLow.m_lineStyle.m_dWidth = lineWidth;
                            }
                            m_rd.DrawWithDrawData(highLow.m_LineLegendIcon);
                        }

                        // Point sizes in this branch come only from the icon width: half of iconW
                        // here and half again below. For example, iconW 20 gives 10, so a point
                        // with ratio of at least 1 becomes 5 wide.
                        float iconWOnPointsXHalfF = (float)iconW * 0.5F;

                        if (highLow.m_bPointsVisibleLow)
                        {
                            // Create a shape texture if needed
                            if (highLow.m_pointStyleLow.m_enumShape == Shape.Bitmap)
                            {
                                // A bitmap texture for the low points is created when its index is
                                // negative or the renderer reports it disposed.
                                if (highLow.m_pointStyleLow.m_iTextureObject < 0 || m_rd.IsTextureDisposed(highLow.m_pointStyleLow.m_iTextureObject))
                                    highLow.m_pointStyleLow.m_iTextureObject = m_rd.CreateTexture(highLow.m_pointStyleLow.m_bmp, highLow.m_pointStyleLow.m_iBitmapAlphaLevel);
                            }

                            if (highLow.m_PointLegendIconLow == null || legendBox.m_bUpdateLegendEntriesFull || bHasToUpdateLinesWithClip)
                            {
                                // The low point style's sizes and border width are saved and
                                // restored after the shape data is made.
                                float originalWidth = (float)highLow.m_pointStyleLow.m_dWidth;
                                float originalHeight = (float)highLow.m_pointStyleLow.m_dHeight;
                                float originalBorderWidth = (float)highLow.m_pointStyleLow.m_dBorderWidth;

                                // Set point width and height to look natural in legendbox.
                                float ratio = originalWidth / originalHeight;
                                // The longer side becomes a quarter of iconW and the aspect ratio
                                // is kept. For example, with iconW 20 a ratio of 0.5 gives a width
                                // of 2.5 and a height of 5.
                                if (ratio < 1)
                                {
                                    highLow.m_pointStyleLow.m_dWidth = 0.5f * iconWOnPointsXHalfF * ratio;
                                    highLow.m_pointStyleLow.m_dHeight = 0.5f * iconWOnPointsXHalfF;
                                }
                                else
                                {
                                    highLow.m_pointStyleLow.m_dWidth = 0.5f * iconWOnPointsXHalfF;
                                    highLow.m_pointStyleLow.m_dHeight = 0.5f * iconWOnPointsXHalfF / ratio;
                                }
                                // Any positive border becomes exactly 2 while the icon is built.
                                if (0 < highLow.m_pointStyleLow.m_dBorderWidth)
                                    highLow.m_pointStyleLow.m_dBorderWidth = 2; // Maximize borderwidth to 2 for legend icon.

                                int pointIconX = iconX;
                                int pointIconY = iconY;

                                if (highLow.m_pointStyleLow.m_enumShape == Shape.Flag || highLow.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                                {
                                    float angleRad = (float)MathRoutines.DegreesAsRadians(highLow.m_pointStyleLow.m_dAngle);

                                    SharpDX.Vector2 moveVector = new SharpDX.Vector2(0, iconH);
                                    SharpDX.Vector4 movedVector = SharpDX.Vector2.Transform(moveVector, SharpDX.Matrix.RotationZ(angleRad));     // Angle is in radians.

                                    moveVector.X = movedVector.X/4; // Move flag to optimal x position
                                    moveVector.Y = movedVector.Y/4; // Move flag to optimal y position

                                    pointIconX -= (int)moveVector.X;
                                    // At angle 0 with iconH 16, the quarter offset of 4 is
                                    // cancelled by the extra -4, so the low flag stays on the
                                    // centre line before the iconH / 2 shift below.
                                    pointIconY += (int)moveVector.Y - 4; // -4 to make flag lightning point at correct location in low state

                                }

                                if ( highLow.m_pointStyleLow.m_enumShape == Shape.Bitmap && highLow.m_pointStyleLow.m_iTextureObject < 0)
                                    highLow.m_pointStyleLow.m_iTextureObject = m_rd.CreateTexture(highLow.m_pointStyleLow.m_bmp, highLow.m_pointStyleLow.m_iBitmapAlphaLevel);

                                // Low points are centred at the bottom of the icon (pointIconY +
                                // iconH / 2), and high points at the top (pointIconY - iconH / 2).
                                // For example, iconY 50 and iconH 16 give 58 and 42, which match
                                // bottomY and markerY.
                                m_rd.MakeShapeListDrawData(
                                    ref highLow.m_PointLegendIconLow,
                                    new PointFloat[] { new PointFloat(pointIconX + iconW / 2, pointIconY + iconH / 2) },
                                    highLow.m_pointStyleLow.CreateShapeDataItems(),
                                    true,
                                    false,
                                    null,
                                    0);

                                highLow.m_pointStyleLow.m_dWidth = originalWidth;
                                highLow.m_pointStyleLow.m_dHeight = originalHeight;
                                highLow.m_pointStyleLow.m_dBorderWidth = originalBorderWidth;
                            }
                            // The cached low-point icon is drawn inside the clip and anti-alias
                            // state set at the start of this branch.
                            m_rd.DrawWithDrawData(highLow.m_PointLegendIconLow);
                        }
                        // The high points mirror the low-point steps but are stored in
                        // m_PointLegendIcon and have no extra vertical adjustment for flags.
                        if (highLow.m_bPointsVisibleHigh)
                        {
                            // Create a shape texture if needed
                            if (highLow.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
                            {
                                // The high point style gets its own texture check, separate from
                                // the low style's.
                                if (highLow.m_pointStyleHigh.m_iTextureObject < 0 || m_rd.IsTextureDisposed(highLow.m_pointStyleHigh.m_iTextureObject))
                                    highLow.m_pointStyleHigh.m_iTextureObject = m_rd.CreateTexture(highLow.m_pointStyleHigh.m_bmp, highLow.m_pointStyleHigh.m_iBitmapAlphaLevel);
                            }
                            
                            if (highLow.m_PointLegendIcon == null || legendBox.m_bUpdateLegendEntriesFull || bHasToUpdateLinesWithClip)
                            {
                                // The high style's sizes are saved and later restored in the same
                                // way as the low style's.
                                float originalWidth = (float)highLow.m_pointStyleHigh.m_dWidth;
                                float originalHeight = (float)highLow.m_pointStyleHigh.m_dHeight;
                                float originalBorderWidth = (float)highLow.m_pointStyleHigh.m_dBorderWidth;

                                // Set point width and height to look natural in legendbox.
                                float ratio = originalWidth / originalHeight;
                                // Sizing matches the low points: the longer side is a quarter of
                                // iconW.
                                if (ratio < 1)
                                {
                                    highLow.m_pointStyleHigh.m_dWidth = 0.5f * iconWOnPointsXHalfF * ratio;
                                    highLow.m_pointStyleHigh.m_dHeight = 0.5f * iconWOnPointsXHalfF;
                                }
                                else
                                {
                                    highLow.m_pointStyleHigh.m_dWidth = 0.5f * iconWOnPointsXHalfF;
                                    highLow.m_pointStyleHigh.m_dHeight = 0.5f * iconWOnPointsXHalfF / ratio;
                                }
                                if (0 < highLow.m_pointStyleHigh.m_dBorderWidth)
                                    highLow.m_pointStyleHigh.m_dBorderWidth = 2; // Maximize borderwidth to 2 for legend icon.

                                int pointIconX = iconX;
                                int pointIconY = iconY;

                                if (highLow.m_pointStyleHigh.m_enumShape == Shape.Flag || highLow.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                                {
                                    float angleRad = (float)MathRoutines.DegreesAsRadians(highLow.m_pointStyleHigh.m_dAngle);

                                    SharpDX.Vector2 moveVector = new SharpDX.Vector2(0, iconH);
                                    SharpDX.Vector4 movedVector = SharpDX.Vector2.Transform(moveVector, SharpDX.Matrix.RotationZ(angleRad));     // Angle is in radians.

                                    moveVector.X = movedVector.X/4; // Move flag to optimal x position
                                    moveVector.Y = movedVector.Y/4; // Move flag to optimal y position

                                    pointIconX -= (int)moveVector.X;
                                    // At angle 0 the high flag moves down by iconH / 4, before the
                                    // -iconH / 2 shift applied when the shape is placed.
                                    pointIconY += (int)moveVector.Y;

                                }

                                if ( highLow.m_pointStyleHigh.m_enumShape == Shape.Bitmap && highLow.m_pointStyleHigh.m_iTextureObject < 0)
                                    highLow.m_pointStyleHigh.m_iTextureObject = m_rd.CreateTexture(highLow.m_pointStyleHigh.m_bmp, highLow.m_pointStyleHigh.m_iBitmapAlphaLevel);

                                // The shape draw data is written directly into the cached field
                                // through the ref argument.
                                m_rd.MakeShapeListDrawData(
                                    ref highLow.m_PointLegendIcon,
                                    new PointFloat[] { new PointFloat(pointIconX + iconW / 2, pointIconY - iconH / 2) },
                                    highLow.m_pointStyleHigh.CreateShapeDataItems(),
                                    true,
                                    false,
                                    null,
                                    0);
                                
                                highLow.m_pointStyleHigh.m_dWidth = originalWidth;
                                highLow.m_pointStyleHigh.m_dHeight = originalHeight;
                                highLow.m_pointStyleHigh.m_dBorderWidth = originalBorderWidth;
                            }
                            m_rd.DrawWithDrawData(highLow.m_PointLegendIcon);   
                        }

                        // The anti-alias state and clip saved at the start of this branch are
                        // restored here, in that order.
                        m_rd.EnableAntiAlias(bAAEnabled);
                        m_rd.SetClipRect(legendBoxItemClip);
                    }
                }
                else if (series is SeriesXY.PolygonSeries)
                {
                    // Polygon series reuse the high-low icon geometry, with the same coordinate
                    // derivation and a clip enlarged by 2 px.
                    SeriesXY.PolygonSeries polygon = series as SeriesXY.PolygonSeries;

                    int baseX = iconX;
                    int highX = baseX + iconW / 2;
                    int lowX = baseX + iconW;
                    int markerY = iconY - iconH / 2;

                    int topY = markerY + iconH / 4;
                    int middleY = markerY + iconH / 2;
                    int bottomY = markerY + iconH;
                    int lowChangeY = bottomY - iconH / 4;

                    RectangleRD legendIcon = new RectangleRD(baseX, markerY, iconW + 2, iconH + 2);
                    if (GetLegendBoxItemClip(legendBox, ref legendIcon, false))
                    {
                        RectangleRD legendBoxItemClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(legendIcon);

                        // The four triangles cover a flat bottom, a peak at markerY and a right
                        // edge stepping from middleY to lowChangeY. The border below outlines the
                        // same shape.
                        PointFloat[] points = new PointFloat[]
                        {
                            new PointFloat(baseX, topY),
                            new PointFloat(baseX, bottomY),
                            new PointFloat(highX, bottomY),

                            new PointFloat(baseX, topY),
                            new PointFloat(highX, bottomY),
                            new PointFloat(highX, markerY),

                            new PointFloat(highX, bottomY),
                            new PointFloat(lowX, middleY),
                            new PointFloat(highX, markerY),

                            new PointFloat(highX, bottomY),
                            new PointFloat(lowX, lowChangeY),
                            new PointFloat(lowX, middleY),
                        };
                        

                        // Vertex colours use the same 0 to 100 height percentage as the high-low
                        // body, blending between the polygon fill's two colours.
                        int pointsLength = points.Length;
                        ColorRD[] colors = new ColorRD[pointsLength];
                        for (int i = 0; i < pointsLength; i++)
                        {
                            double y0to100 = 100f * ((bottomY - points[i].Y) / iconH);
                            colors[i] = polygon.m_fill.m_colorA.CalculateGradient(polygon.m_fill.m_colorB, y0to100);
                        }

                        bool bAAEnabled = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);

                        // The polygon's triangle draw data is temporary and is disposed right
                        // after drawing.
                        DrawData candleBodyDrawData = null;

                        m_rd.MakeTriangleDrawData(
                            ref candleBodyDrawData,
                            points,
                            colors,
                            false);
                        m_rd.DrawWithDrawData(candleBodyDrawData);
                        DrawData.Dispose(candleBodyDrawData);

                        // Update line legend icon.
                        if (polygon.m_bBorderVisible)
                        {
                            // The border icon is rebuilt only when it is missing or a full update
                            // is requested; the scroll flag is not tested here.
                            if (polygon.m_LineLegendIcon == null || legendBox.m_bUpdateLegendEntriesFull)
                            {
                                DrawData.Dispose(polygon.m_LineLegendIcon);

                                // The border's anti-alias setting is set to None and its width
                                // capped at 2 only while the icon is built.
                                LineAntialias originalAA = polygon.m_lineStyle.m_enumAntiAliasing;
                                polygon.m_lineStyle.m_enumAntiAliasing = LineAntialias.None;

                                float originalWidth = (float)polygon.m_lineStyle.m_dWidth;
                                if (originalWidth > 2)
                                    polygon.m_lineStyle.m_dWidth = 2;

                                // The seven points form a closed outline: they start and end at
                                // (baseX, bottomY) and pass along the left edge, the peak and the
                                // stepped right edge.
                                polygon.m_LineLegendIcon =
                                    m_rd.MakeLineDrawData(
                                        new PointFloat[] 
                                        { 
                                            new PointFloat(baseX, bottomY), 
                                            new PointFloat(baseX, topY), 
                                            new PointFloat(highX, markerY), 
                                            new PointFloat(lowX, middleY), 
                                            new PointFloat(lowX, lowChangeY), 
                                            new PointFloat(highX, bottomY), 
                                            new PointFloat(baseX, bottomY) 
                                        },
                                        false,
                                        (float)polygon.m_lineStyle.m_dWidth, polygon.m_lineStyle.m_enumPattern, polygon.m_lineStyle.m_iPatternScale, polygon.m_lineStyle.m_enumAntiAliasing,
                                        polygon.m_lineStyle.m_color.ToArgb(), polygon.m_lineStyle.m_enumJointMitering, true);

                                polygon.m_lineStyle.m_enumAntiAliasing = originalAA;
                                polygon.m_lineStyle.m_dWidth = originalWidth;
                            }
                            if (polygon.m_lineStyle.m_enumAntiAliasing == LineAntialias.None)
                                m_rd.DrawWithDrawData(polygon.m_LineLegendIcon);
                            else
                            {
                                // When controlling Series antialias yourself, you must enable AA to make AA effective.
                                m_rd.EnableAntiAlias(true);
                                m_rd.DrawWithDrawData(polygon.m_LineLegendIcon);
                            }
                        }

                        // The state saved before the fill is restored. This also undoes the
                        // anti-alias enabling done for the border.
                        m_rd.EnableAntiAlias(bAAEnabled);
                        m_rd.SetClipRect(legendBoxItemClip);
                    }
                }
            }

            // ----
            // Text
            // ----

            RectangleRD textClip = RectangleRD.Empty;

            // The legend box is read as a LegendBoxXY for the highlight flag and colour. Because
            // && binds tighter than ||, the colour is used either when the entry is hovered
            // (IdleOver) and hover highlighting is on, or whenever the series reports itself
            // highlighted.
            LegendBoxXY xy = (legendBox as LegendBoxXY);
            if (series.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && xy.m_bHighlightSeriesWhenMouseOverTitle || series.IsHighlighted())
                fontColor = xy.m_colorInteractionHighlightText;

            // Collect data for later GDI draw.
            RectangleRD meas = measTextDelegate(seriesLabel, font);
            // The label rectangle starts at the text position with the measured size, before any
            // clipping.
            RectangleRD rect = new RectangleRD(x, y, meas.Width, meas.Height);
            // The label is queued only when GetLegendBoxItemClip returns true. The rectangle
            // passed by ref may come back narrower than measured, and MakeTextEllipsis then
            // shortens both the label and the rectangle, so the shortened label is what gets
            // queued.
            if (GetLegendBoxItemClip(legendBox, ref rect, false))
            {
                // Width can be increased by the delegate function, so restrict that here
                if (rect.Width < meas.Width)
                    MakeTextEllipsis(ref seriesLabel, font, measTextDelegate, ref rect, x);

                // Each queued item uses top-left alignment at the unclipped (x, y) position, with
                // an empty clip rectangle passed by ref.
                textBatch.Add(new BatchTextDrawItem(legendBox, null, seriesLabel, new PointFloat(x, y), font, fontColor, Alignment.TopLeft, Alignment.TopLeft, 0, ref textClip));
                // The visible label area is stored on the series as a rectangle with integer
                // coordinates. It is reset to Empty when the label is fully clipped, so the bounds
                // from an earlier draw do not remain.
                series.m_legendEntryBounds.m_textRect = new RectangleRD((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
            }
            else
                series.m_legendEntryBounds.m_textRect = RectangleRD.Empty;

            // Show the visibility icon on top of its defined icon.
            // Clipping icon from LegendBox clip.
            if (bShowVisibilityIcon == true)
            {
                // The checkbox uses the item square. Its checked state comes from
                // series.m_bVisible, and its colours come from the legend box style.
                RectangleRD vr = new RectangleRD(itemX, itemY, itemSize, itemSize);
                if (GetLegendBoxItemClip(legendBox, ref vr, false))
                {
                    // The legend box clip is saved and then narrowed to the checkbox square, so
                    // the box cannot draw outside its visible part.
                    RectangleRD LegendBoxClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(vr);
                    m_rd.DrawCheckBox(
                        itemX,
                        itemY,
                        itemSize,
                        legendBox.m_style.m_colorInteractiveFrame,
                        series.m_bVisible,
                        legendBox.m_style.m_colorBackgroundAlternate,
                        legendBox.m_style.m_colorInteractiveText
                    );
                    m_rd.SetClipRect(LegendBoxClip);

                    // The visible checkbox area is recorded on the series, or Empty when it is
                    // clipped away. When the visibility icon is not shown, the stored value is not
                    // changed.
                    series.m_legendEntryBounds.m_checkBoxRect = new RectangleRD((int)vr.X, (int)vr.Y, (int)vr.Width, (int)vr.Height);
                }
                else
                    series.m_legendEntryBounds.m_checkBoxRect = RectangleRD.Empty;

            }
        }
        #endregion
    }
}
