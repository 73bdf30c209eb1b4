/*
 * Draws one series' entry in a chart legend box: an icon that mimics the series' look, its title
 * text and an optional visibility checkbox. The icon branch is chosen by the series' runtime type,
 * and most branches build renderer draw data once, cache it on the series, and rebuild it only
 * when the legend has a graphics update pending or a scroll bar is visible. Each draw saves the
 * renderer's clip rectangle, and sometimes its anti-alias state, then clips to the legend content
 * area, draws, and restores both. Style values borrowed for the icon are changed only for the
 * moment the draw data is built and are then put back. The title text is not drawn here but queued
 * on the shared batch list. The on-screen rectangles of the text and checkbox are stored in the
 * series' legend hover zone, or set to empty when clipped away.
 */
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Styles;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Axis;
using Arction.Wpf.ChartingMVVM.Axis.AxisXY;
using Arction.Wpf.ChartingMVVM.Themes.Arction.Resources;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;

using Rect = System.Windows.Rect;

using RD = Arction.RenderingDefinitions;
using RE = Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM
{
    //---------------------------------------------------------------------------------------------

    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private methods

        //-----------------------------------------------------------------------------------------

        private void CreateLegendBoxContent_Series(	LegendBoxBase legend, SeriesBaseXY series, string text, RD.ColorRD textColor, 
			RD.SharedFont font, int iBoxX, int iBoxY, int iBoxHeight, int iIconX, int iIconY, int iIconWidth, int iIconHeight, 
            int iTextX, int iTextY, bool bHasCheckBox, ref List<RD.BatchTextDrawItem> textDrawList)
        {
            // The icon.
            if (legend.m_bShowIcons)
            {
                // A visible scroll bar means the legend content can shift, and cached icon draw
                // data holds absolute pixel coordinates, so every cache test below also rebuilds
                // when this flag is set.
                bool bHasScrollBars = false;
                if (legend.m_horizontalScrollBar != null && legend.m_horizontalScrollBar.m_bVisible)
                {
                    bHasScrollBars = true;
                }
                if (legend.m_verticalScrollBar != null && legend.m_verticalScrollBar.m_bVisible)
                {
                    bHasScrollBars = true;
                }

                // AreaSeries and HighLowSeries are PointLineSeriesBase too, but they are excluded
                // here so they fall through to the later else-if tests (HighLowSeries is handled
                // by the HighLowSeriesBase branch). The order of the type tests matters wherever
                // one tested type derives from another.
                if (series is PointLineSeriesBase && !(series is AreaSeries) && !(series is HighLowSeries))
                {
                    PointLineSeriesBase series_ = (series as PointLineSeriesBase);
                    if (series_.m_bLineVisible)
                    {
                        // The cached icon line is rebuilt when missing, when the legend flags
                        // pending graphics, or when scrolling can move it; otherwise the draw data
                        // from an earlier frame is reused as it is.
                        if (series_.m_drawDataLegendIconLine == null || legend.m_bUpdateGraphicsPending || bHasScrollBars)
                        {
                            // Create legend icon line draw data.
                            JointMitering mitering = series_.m_lineStyle.m_jointMitering;
                            // Mitering is switched off only while the draw data is built, so the
                            // short two-point icon line gets plain ends; the series' own setting
                            // is restored right after.
                            series_.m_lineStyle.m_jointMitering = JointMitering.None;						     
                            // The previous draw data is released and nulled before it is replaced,
                            // so renderer resources held by the old icon are not left behind.
                            RE.DrawData.DisposeAndNull(ref series_.m_drawDataLegendIconLine);
                            // The icon line is a horizontal segment iIconWidth long at the icon's
                            // vertical centre iIconY, e.g. iIconX=10, iIconY=20, iIconWidth=16
                            // gives (10,20) to (26,20), drawn with the series' width, pattern,
                            // anti-aliasing and colour.
                            series_.m_drawDataLegendIconLine = m_rd.MakeLegendIconLineDrawData(
                                                        iIconWidth,
                                                        new RD.PointFloat[] { new RD.PointFloat(iIconX, iIconY), new RD.PointFloat(iIconX + iIconWidth, iIconY) },
                                                        false,
                                                        (float)series_.m_lineStyle.m_dWidth,
                                                        series_.m_lineStyle.m_enumPattern,
                                                        series_.m_lineStyle.m_enumAntiAliasing,
                                                        series_.m_lineStyle.m_color.ToArgb(),
                                                        series_.m_lineStyle.m_jointMitering,
                                                        true,
                                                        false);
                            // Puts the series' real mitering back so the chart plot itself is
                            // unaffected by the legend icon.
                            series_.m_lineStyle.m_jointMitering = mitering;
                        }

                        // Clip y direction 1 pixel top and bottom to make square like box.
                        RD.RectangleRD legendIconClipRect = this.GetClipRectLegendContent(legend, false);
						// A clip with zero width or height means the entry's area is scrolled out
						// or collapsed; drawing is skipped, but the cached draw data stays for
						// later frames.
						if (legendIconClipRect.Width > 0 && legendIconClipRect.Height > 0)
						{
							// Draw the legend icon.
							RD.RectangleRD legendOriginalClipRect = m_rd.GetClipRect();
							// The current clip is replaced only for this draw and restored
							// immediately after, so later legend drawing sees the original clip.
							m_rd.SetClipRect(legendIconClipRect);
							m_rd.DrawWithDrawData(series_.m_drawDataLegendIconLine);
							m_rd.SetClipRect(legendOriginalClipRect);
						}
                    }
                    if (series_.m_bPointsVisible)
                    {
                        // A bitmap point shape needs a live texture; one is created when the index
                        // is unset (negative) or when the renderer reports that texture as
                        // disposed.
                        if (series_.m_pointStyle.m_enumShape == Shape.Bitmap)
                        {
                            if (series_.m_pointStyle.m_iBitmapTextureIndex < 0 ||
								m_rd.IsTextureDisposed(series_.m_pointStyle.m_iBitmapTextureIndex))
                            {
                                series_.m_pointStyle.m_iBitmapTextureIndex = m_rd.CreateTexture(series_.m_pointStyle.m_bitmap, series_.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                        }

                        // Point icons follow the same cache rule as the line icon: rebuild when
                        // missing, when an update is pending, or when a scroll bar is visible.
                        if (series_.m_drawDataLegendIconPoint == null || legend.m_bUpdateGraphicsPending || bHasScrollBars)
                        {
                            // Scale shape to legend icon size.
                            float pointW = (float)series_.m_pointStyle.m_dWidth;
                            float pointH = (float)series_.m_pointStyle.m_dHeight;
                            float pointBW = (float)series_.m_pointStyle.m_dBorderWidth;
                            // The shape is fitted into half the icon box while keeping its aspect
                            // ratio. E.g. a 10x20 point (aspect 0.5) in a 16x16 icon becomes
                            // 0.5*16*0.5 = 4 wide and 0.5*16 = 8 high; a 20x10 point (aspect 2)
                            // becomes 8 wide and 4 high.
                            float aspect = pointW / pointH;
                            if (aspect < 1)
                            {
                                series_.m_pointStyle.m_dWidth = 0.5f * iIconWidth * aspect;
                                series_.m_pointStyle.m_dHeight = 0.5f * iIconHeight;
                            }
                            else
                            {
                                series_.m_pointStyle.m_dWidth = 0.5f * iIconWidth;
                                series_.m_pointStyle.m_dHeight = 0.5f * iIconHeight / aspect;
                            }
         
                            // Leave border, but make it small.
                            if (0 < series_.m_pointStyle.m_dBorderWidth)
                            {
                                // Any nonzero border is forced to 2 pixels so a thick series
                                // border does not swamp the small icon; a zero border stays zero.
                                series_.m_pointStyle.m_dBorderWidth = 2;
                            }

                            // Move flag, flag with lightning little upwards to make flag 
                            // bottom left corner over the Icon.
                            int legendIconPointX = iIconX;
                            // Starts at the icon's left edge and vertical centre; the point is
                            // later placed at legendIconPointX + iIconWidth/2, i.e. horizontally
                            // centred in the icon.
                            int legendIconPointY = iIconY;

                            if (series_.m_pointStyle.m_enumShape == Shape.Flag ||
                                series_.m_pointStyle.m_enumShape == Shape.FlagLightning)
                            {
                                // Take rotated shape points into consideration when calculating the displace vector.
                                float fA = (float)MathRoutines.DegreesAsRadians(series_.m_pointStyle.m_dAngle);
                                SharpDX.Vector2 displaceVect = new SharpDX.Vector2(0, iIconHeight);
                                // The offset (0, iIconHeight) is turned by the shape's angle and a
                                // quarter of it is used. At angle 0 with iIconHeight=16 it stays
                                // (0,16), giving (0,4): X is unchanged and Y grows by 4.
                                SharpDX.Vector4 displaceVectRot = SharpDX.Vector2.Transform(displaceVect, SharpDX.Matrix.RotationZ(fA));
                                displaceVect.X = displaceVectRot.X / 4;
                                displaceVect.Y = displaceVectRot.Y / 4;

                                // The rotated X is subtracted and Y added, so the shift follows
                                // the flag's rotation rather than always pointing straight along
                                // Y.
                                legendIconPointX -= (int)displaceVect.X;
                                legendIconPointY += (int)displaceVect.Y;
                            }

						    // have to generate the bitmap texture because this is executed in batch that has no effect until the next frame
						    if (series_.m_pointStyle.m_enumShape == Shape.Bitmap && series_.m_pointStyle.m_iBitmapTextureIndex < 0) {
								series_.m_pointStyle.m_iBitmapTextureIndex = m_rd.CreateTexture(series_.m_pointStyle.m_bitmap, series_.m_pointStyle.m_iBitmapAlphaLevel);
						    }
							
                            // Create legend icon shape draw data.
                            m_rd.MakeShapeListDrawData(ref series_.m_drawDataLegendIconPoint,
                                new RD.PointFloat[] { new RD.PointFloat(legendIconPointX + (iIconWidth / 2), legendIconPointY) },
                                series_.m_pointStyle.GetPointStyleRD(),
                                true, false, null, RD.PointColoringTarget.Fill);

                            // The point style's real width, height and border are restored after
                            // the draw data is built, so the scaling above affects only the legend
                            // icon.
                            series_.m_pointStyle.m_dWidth = pointW;
                            series_.m_pointStyle.m_dHeight = pointH;
                            series_.m_pointStyle.m_dBorderWidth = pointBW;
                        }

                        RD.RectangleRD legendIconClipRect = this.GetClipRectLegendContent(legend, false);
						if (legendIconClipRect.Width > 0 && legendIconClipRect.Height > 0)
						{
							RD.RectangleRD legendOriginalClipRect = m_rd.GetClipRect();
							// Point icons are always drawn with anti-aliasing on; the previous
							// renderer setting is captured so it can be restored after the draw.
							bool legendOriginalAntiAlias = m_rd.AntiAliasActive();
							m_rd.EnableAntiAlias(true);
							m_rd.SetClipRect(legendIconClipRect);
							m_rd.DrawWithDrawData(series_.m_drawDataLegendIconPoint);
							m_rd.SetClipRect(legendOriginalClipRect);
							// Restores anti-aliasing after the clip, in reverse order of the
							// changes made above.
							m_rd.EnableAntiAlias(legendOriginalAntiAlias);
						}
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    BlockSeriesBase series_ = series as BlockSeriesBase;
                    // The block series icon is drawn only while the series itself is visible.
                    if (series_.m_bVisible)
                    {
                        if (series_.m_drawDataLegendIconLine == null || legend.m_bUpdateGraphicsPending || bHasScrollBars)
                        {
                            // Create legend icon line draw data.
                            RE.DrawData.DisposeAndNull(ref series_.m_drawDataLegendIconLine);
                            // Block series have no line style object, so the icon uses the series'
                            // line width and colour with a solid, normally anti-aliased, normally
                            // mitered line.
                            series_.m_drawDataLegendIconLine = m_rd.MakeLegendIconLineDrawData(
                                iIconWidth,
                                new RD.PointFloat[] { new RD.PointFloat(iIconX, iIconY), new RD.PointFloat(iIconX + iIconWidth, iIconY) },
                                false,
                                (float)series_.m_dLineWidth,
                                RD.LinePattern.Solid,
                                RD.LineAntialias.Normal,
                                series_.m_color.ToArgb(),
                                RD.LineJointMitering.Normal,
                                true,
                                false);
                        }

                        RD.RectangleRD legendIconClipRect = this.GetClipRectLegendContent(legend, false);
						if (legendIconClipRect.Width > 0 && legendIconClipRect.Height > 0)
						{
							// Draw the legend icon.
							RD.RectangleRD legendOriginalClipRect = m_rd.GetClipRect();
							m_rd.SetClipRect(legendIconClipRect);
							m_rd.DrawWithDrawData(series_.m_drawDataLegendIconLine);
							m_rd.SetClipRect(legendOriginalClipRect);
						}
                    }
                }
                else if (series is LineCollection)
                {
                    LineCollection series_ = series as LineCollection;

                    // Line collections draw their icon regardless of any visibility flag; only the
                    // cache rule decides whether the draw data is rebuilt.
                    if (series_.m_drawDataLegendIconLine == null || legend.m_bUpdateGraphicsPending || bHasScrollBars)
                    {
                        // Create legend icon line draw data.
                        JointMitering mitering = series_.m_lineStyle.m_jointMitering;
                        series_.m_lineStyle.m_jointMitering = JointMitering.None;							
						// Releases the old cached draw data before a new one is assigned to the
						// same field.
						RE.DrawData.Dispose(series_.m_drawDataLegendIconLine);
                        series_.m_drawDataLegendIconLine = m_rd.MakeLegendIconLineDrawData(
                                                    iIconWidth,
                                                    new RD.PointFloat[] { new RD.PointFloat(iIconX, iIconY), new RD.PointFloat(iIconX + iIconWidth, iIconY) },
                                                    false,
                                                    (float)series_.m_lineStyle.m_dWidth,
                                                    series_.m_lineStyle.m_enumPattern,
                                                    series_.m_lineStyle.m_enumAntiAliasing,
                                                    series_.m_lineStyle.m_color.ToArgb(),
                                                    series_.m_lineStyle.m_jointMitering,
                                                    true,
                                                    false);
                        series_.m_lineStyle.m_jointMitering = mitering;
                    }
                    RD.RectangleRD legendIconClipRect = this.GetClipRectLegendContent(legend, false);
					if (legendIconClipRect.Width > 0 && legendIconClipRect.Height > 0)
					{
						// Draw the legend icon.
						RD.RectangleRD legendOriginalClipRect = m_rd.GetClipRect();
						m_rd.SetClipRect(legendIconClipRect);
						m_rd.DrawWithDrawData(series_.m_drawDataLegendIconLine);
						m_rd.SetClipRect(legendOriginalClipRect);
					}
                }
                else if (series is ConstantLine)
                {
                    // Constant lines get a line icon whose thickness depends on the icon height
                    // rather than on the series' own width.
                    ConstantLine series_ = series as ConstantLine;
                    if (series_.m_drawDataLegendIconLine == null || legend.m_bUpdateGraphicsPending || bHasScrollBars)
                    {
                        // Create legend icon line draw data.
                        JointMitering mitering = series_.m_lineStyle.m_jointMitering;
                        float origLineWidth = (float)series_.m_lineStyle.m_dWidth;
                        // The width is set to a quarter of the icon height using integer division,
                        // e.g. iIconHeight=16 gives 4 and iIconHeight=15 gives 3.
                        series_.m_lineStyle.m_dWidth = iIconHeight / 4;
                        series_.m_lineStyle.m_jointMitering = JointMitering.None;
                        RE.DrawData.DisposeAndNull(ref series_.m_drawDataLegendIconLine);
                        series_.m_drawDataLegendIconLine = m_rd.MakeLegendIconLineDrawData(
                                                    iIconWidth,
                                                    new RD.PointFloat[] { new RD.PointFloat(iIconX, iIconY), new RD.PointFloat(iIconX + iIconWidth, iIconY) },
                                                    false,
                                                    (float)series_.m_lineStyle.m_dWidth,
                                                    series_.m_lineStyle.m_enumPattern,
                                                    series_.m_lineStyle.m_enumAntiAliasing,
                                                    series_.m_lineStyle.m_color.ToArgb(),
                                                    series_.m_lineStyle.m_jointMitering,
                                                    true,
                                                    false);
                        series_.m_lineStyle.m_jointMitering = mitering;
                        // Both temporarily changed values, width and mitering, are restored so the
                        // plotted constant line keeps its own style.
                        series_.m_lineStyle.m_dWidth = origLineWidth;
                    }
                    
                    RD.RectangleRD legendIconClipRect = this.GetClipRectLegendContent(legend, false);
					if (legendIconClipRect.Width > 0 && legendIconClipRect.Height > 0)
					{
						RD.RectangleRD legendOriginalClipRect = m_rd.GetClipRect();
						m_rd.SetClipRect(legendIconClipRect);
						m_rd.DrawWithDrawData(series_.m_drawDataLegendIconLine);
						m_rd.SetClipRect(legendOriginalClipRect);
					}
                }
                else if (series is BarSeries)
                {
                    // Bar series show a filled fragment instead of a line, so a separate Fill copy
                    // is kept for the icon.
                    BarSeries series_ = series as BarSeries;

                    // Create a copy of the Fill so that we can smooth filter it on the legend icon.
                    if (series_.m_fillLegendIcon == null || legend.m_bUpdateGraphicsPending)
                    {
                        // Unlike the line icons, this cached fill is rebuilt only when missing or
                        // when the legend flags pending graphics; the scroll-bar state is not
                        // checked here.
                        if (series_.m_fillLegendIcon != null)
                        {
                            series_.m_fillLegendIcon.Dispose();
                        }
                        // The old icon fill is disposed before a fresh Fill is made for this
                        // series, and any bitmap that new fill starts with is disposed before
                        // being replaced by a clone.
                        series_.m_fillLegendIcon = new Fill(series_);
                        if (series_.m_fillLegendIcon.m_bitmapFill != null)
                        {
                            series_.m_fillLegendIcon.m_bitmapFill.Dispose();
                        }
                        // Copies the bitmap and each fill setting from the series' fill into the
                        // icon fill, so the icon looks like the bars while the series' own fill
                        // object is left as it is.
                        series_.m_fillLegendIcon.m_bitmapFill = BitmapFill.Clone(series_.m_fill.m_bitmapFill, true);
                        series_.m_fillLegendIcon.m_bitmapSmoothingFilter = series_.m_fill.m_bitmapSmoothingFilter;
                        series_.m_fillLegendIcon.m_colorBegin = series_.m_fill.m_colorBegin;
                        series_.m_fillLegendIcon.m_colorEnd = series_.m_fill.m_colorEnd;
                        series_.m_fillLegendIcon.m_dGradientDirection = series_.m_fill.m_dGradientDirection;
                        series_.m_fillLegendIcon.m_enumGradientFillType = series_.m_fill.m_enumGradientFillType;
                        series_.m_fillLegendIcon.m_enumStyle = series_.m_fill.m_enumStyle;

                        // The bitmap in legend should always display whole.
                        if (series_.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            // Stretch layout makes the whole bitmap fit the small icon area
                            // instead of showing a tiled or cropped part.
                            series_.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    // The icon clip is the icon box centred on iIconY, e.g. iIconY=20,
                    // iIconHeight=16 gives top 12 and bottom 28; the call narrows it to the legend
                    // content and returns false when nothing remains visible.
                    RD.RectangleRD legendIconClipRect = new RD.RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth, iIconHeight);
                    // The fragment is drawn 3 pixels in from each side of the icon and spans the
                    // box height, clipped to the narrowed icon rectangle.
                    if (this.GetClipRectLegendContent_ByPriority(legend, ref legendIconClipRect, false))
                    {
                        // Draw legend fragment from legend.
                        this.DrawFragment(new RD.RectangleRD(iIconX + 3, iBoxY, iIconWidth - 6, iBoxHeight), series_.m_fillLegendIcon, true, legendIconClipRect);

                        // For bar series draw vertical or horizontal line in legend according to BarsOrientation.
                        if (m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            // Clip with content to make legend box like square.
                            RD.RectangleRD legendOriginalClipRect = m_rd.GetClipRect();
                            // The orientation marker is clipped to the whole legend content area,
                            // not to the icon rectangle, so it may reach outside the icon box.
                            RD.RectangleRD legendContentClip = this.GetClipRectLegendContent(legend, false);
                            m_rd.SetClipRect(legendContentClip);

                            // Vertical is top line of.
                            m_rd.DrawRect(new RD.RectangleRD(iIconX, iBoxY + iBoxHeight - 2, iIconWidth, 2), RD.ColorRD.Black);

                            // Restore clip rect.
                            m_rd.SetClipRect(legendOriginalClipRect);
                        }
                        else
                        {
                            // Clip with content to make legend box like square.
                            RD.RectangleRD legendOriginalClipRect = m_rd.GetClipRect();
                            // In horizontal bar orientation the 2-pixel black marker stands at the
                            // left of the fragment, iIconWidth tall and centred on the box. E.g.
                            // iIconWidth=20 and iBoxHeight=16 put its top at iBoxY - 2, so it
                            // spans iBoxY-2 to iBoxY+18 around the box centre iBoxY+8.
                            RD.RectangleRD legendContentClip = this.GetClipRectLegendContent(legend, false);
                            m_rd.SetClipRect(legendContentClip);

                            // Horizontal is left line of fragment.
                            m_rd.DrawRect(new RD.RectangleRD(iIconX + 1, (iBoxY - (iIconWidth - iBoxHeight) / 2), 2, iIconWidth), RD.ColorRD.Black);

                            // Restore clip rect.
                            m_rd.SetClipRect(legendOriginalClipRect);
                        }
                    }
                }
                else if (series is Band)
                {
                    // Band icons use a fill copy made once, when the cached fill is null; later
                    // calls reuse it even if the series' fill changes.
                    Band series_ = series as Band;

                    // Create a copy of the Fill so that we can smooth filter it on the legend icon.
                    if (series_.m_fillLegendIcon == null)
                    {
                        // The clone is built from the fill's effective property values, and bitmap
                        // fills are then stretched so the whole image shows in the icon.
                        series_.m_fillLegendIcon = Fill.EffectivePropertyClone(series_.m_fill, true);
                        if (series_.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            series_.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    RD.RectangleRD legendIconClipRect = new RD.RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth, iIconHeight);
                    if (this.GetClipRectLegendContent_ByPriority(legend, ref legendIconClipRect, false))
                    {
                        // Draw legend fragment from legend.
                        this.DrawFragment(new RD.RectangleRD(iIconX + 3, iBoxY, iIconWidth - 6, iBoxHeight), series_.m_fillLegendIcon, true, legendIconClipRect);
                    }

                } // if (series is Band)
                else if (series is StockSeries)
                {
                    // Stock icons need two fill copies, one for rising and one for falling values,
                    // each created once when null and reused afterwards.
                    StockSeries series_ = series as StockSeries;

                    // Create a copy of the Fill so that we can smooth filter it on the legend icon.
                    if (series_.m_fillLegendIconUp == null)
                    {
                        series_.m_fillLegendIconUp = Fill.EffectivePropertyClone(series_.m_fillUp, true);
                        if (series_.m_fillLegendIconUp.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            series_.m_fillLegendIconUp.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    if (series_.m_fillLegendIconDown == null)
                    {
                        series_.m_fillLegendIconDown = Fill.EffectivePropertyClone(series_.m_fillDown, true);
                        if (series_.m_fillLegendIconDown.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            series_.m_fillLegendIconDown.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    // Clip y direction 1 pixel top and bottom to make square like box.
                    RD.RectangleRD legendIconClipRect = new RD.RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth, iIconHeight);
                    // Nothing for the stock icon is drawn when the icon rectangle lies outside the
                    // legend content.
                    if (this.GetClipRectLegendContent_ByPriority(legend, ref legendIconClipRect, false))
                    {
                        // Each of the two candle bodies takes half of the icon width minus a
                        // 2-pixel gap, e.g. iIconWidth=20 gives (20-2)/2 = 9 pixels.
                        int barWidth = (iIconWidth - 2) / 2;

                        // Draw legend rectangles from legend. One rectangle is michanical point and other is wick!!
                        if (series_.m_style == StockStyle.CandleStick || series_.m_style == StockStyle.OptimizedCandleStick)
                        {
                            // Line inside
                            RD.RectangleRD stickLineRectInside = new RD.RectangleRD(iIconX + iIconWidth / 4 - series_.m_iStickWidth / 2 - 1, iBoxY - 2, series_.m_iStickWidth, iIconHeight - 1);
                            // The wick of the rising candle is centred at a quarter of the icon
                            // width and shifted one pixel left; it is drawn only if its own
                            // rectangle survives clipping to the legend content.
                            if (this.GetClipRectLegendContent_ByPriority(legend, ref stickLineRectInside, false))
                            {
                                m_rd.DrawRect(stickLineRectInside, series_.m_colorUp);
                            }
                            // The rising body starts at the icon's left edge and is three quarters
                            // of the icon height tall, drawn over the wick.
                            this.DrawFragment(new RD.RectangleRD(iIconX,
                                iIconY - iIconHeight / 3 - 1, barWidth, 3 * iIconHeight / 4), series_.m_fillLegendIconUp, true, legendIconClipRect);

                            // Line inside
                            stickLineRectInside = new RD.RectangleRD(iIconX + iIconWidth - iIconWidth / 4 - series_.m_iStickWidth / 2 - 1, iBoxY - 2, series_.m_iStickWidth, iIconHeight - 1);
                            // The falling candle mirrors the rising one around the icon centre:
                            // its wick sits at three quarters of the icon width and its body
                            // starts at the midpoint.
                            if (this.GetClipRectLegendContent_ByPriority(legend, ref stickLineRectInside, false))
                            {
                                m_rd.DrawRect(stickLineRectInside, series_.m_colorDown);
                            }
                            this.DrawFragment(new RD.RectangleRD(iIconX + iIconWidth / 2,
                                iIconY - iIconHeight / 3 - 1, barWidth, 3 * iIconHeight / 4), series_.m_fillLegendIconDown, true, legendIconClipRect);
                        }
                        else
                        {
                            // Start and end line
                            int lineHorizontalOffset = iIconX + iIconWidth / 4 - 2;
                            // For the non-candle stock styles each half shows a 2-pixel vertical
                            // stick, two pixels left of its quarter position.
                            RD.RectangleRD stickLineRectInside = new RD.RectangleRD(lineHorizontalOffset, iBoxY - 2, 2, iIconHeight - 1);
                            if (this.GetClipRectLegendContent_ByPriority(legend, ref stickLineRectInside, false))
                            {
                                m_rd.DrawRect(stickLineRectInside, series_.m_colorUp);
                            }

                            // This four-point polyline draws a short tick left of the stick near
                            // the bottom and a tick right of it near the top, drawn in the rising
                            // colour.
                            RE.DrawData drawData = m_rd.MakeLineDrawData(new RD.PointFloat[] {
                                new RD.PointFloat(lineHorizontalOffset - 3, iBoxY + iIconHeight - 6),
                                new RD.PointFloat(lineHorizontalOffset, iBoxY + iIconHeight - 6),
                                new RD.PointFloat(lineHorizontalOffset + 1, iBoxY + 9),
                                new RD.PointFloat(lineHorizontalOffset + 5, iBoxY + 9)
                                },
                                true,
                                2f,
                                RD.LinePattern.Solid,
                                1,
                                RD.LineAntialias.None,
                                series_.m_colorUp.ToArgb(),
                                RD.LineJointMitering.None,
                                false,
                                false);
                            // This draw data is temporary: it is drawn under the icon clip and
                            // disposed at once rather than cached on the series.
                            RD.RectangleRD originalClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(legendIconClipRect);
                            m_rd.DrawWithDrawData(drawData);
                            RE.DrawData.Dispose(drawData);
                            m_rd.SetClipRect(originalClip);

                            // Start and end line
                            lineHorizontalOffset = iIconX + iIconWidth - iIconWidth / 4 - 2;
                            stickLineRectInside = new RD.RectangleRD(lineHorizontalOffset, iBoxY - 2, 2, iIconHeight - 1);
                            if (this.GetClipRectLegendContent_ByPriority(legend, ref stickLineRectInside, false))
                            {
                                m_rd.DrawRect(stickLineRectInside, series_.m_colorDown);
                            }

                            // The falling half reverses the ticks: the left tick is near the top
                            // and the right one near the bottom, drawn in the falling colour.
                            drawData = m_rd.MakeLineDrawData(new RD.PointFloat[] {
                                new RD.PointFloat(lineHorizontalOffset - 3, iBoxY + 3),
                                new RD.PointFloat(lineHorizontalOffset, iBoxY + 3),
                                new RD.PointFloat(lineHorizontalOffset + 1, iBoxY + iIconHeight - 6),
                                new RD.PointFloat(lineHorizontalOffset + 5, iBoxY + iIconHeight - 6)
                                },
                                true,
                                2f,
                                RD.LinePattern.Solid,
                                1,
                                RD.LineAntialias.None,
                                series_.m_colorDown.ToArgb(),
                                RD.LineJointMitering.None,
                                false,
                                false);
                            originalClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(legendIconClipRect);
                            m_rd.DrawWithDrawData(drawData);
                            RE.DrawData.Dispose(drawData);
                            m_rd.SetClipRect(originalClip);
                        }
                    }
                }
                else if (series is HighLowSeriesBase)
                {
                    // The offsets split the icon into halves horizontally and quarters vertically.
                    // E.g. iIconY=20, iIconHeight=16: vOffset=12, vOffset2=16, vOffset25=20,
                    // vOffset4=28, vOffset_4=24.
                    HighLowSeriesBase series_ = series as HighLowSeriesBase;

                    // Horizontal offset.
                    int hOffset = iIconX;

                    // Horizontal offset in middle of legend.
                    int hOffset2 = hOffset + iIconWidth / 2;

                    // Horizontal offset legend width.
                    int hOffsetW = hOffset + iIconWidth;

                    // Vertical offset.
                    int vOffset = iIconY - iIconHeight / 2;

                    // Vertical offset quarter of the height
                    int vOffset2 = vOffset + iIconHeight / 4;

                    // Vertical offset quarter of the height half way
                    int vOffset25 = vOffset + iIconHeight / 2;

                    // Vertical offset end.
                    int vOffset4 = vOffset + iIconHeight;

                    // Vertical offset end minus quarter of the height
                    int vOffset_4 = vOffset4 - iIconHeight / 4;

                    // Clip y direction 1 pixel top and bottom to make square like box.
                    RD.RectangleRD legendIconClipRect = new RD.RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth + 2, iIconHeight + 2);
                    // This clip is 2 pixels wider and taller than the icon so lines and points at
                    // the right and bottom edges are not cut off.
                    if (this.GetClipRectLegendContent_ByPriority(legend, ref legendIconClipRect, false))
                    {
                        // Clip with content to make legend box like square.
                        RD.RectangleRD legendOriginalClipRect = m_rd.GetClipRect();
                        m_rd.SetClipRect(legendIconClipRect);

                        // Create fill for high low serie.
                        RD.PointFloat[] highLowPoints = new RD.PointFloat[0];
                        // Twelve points form four triangles shaped like an area chart; a
                        // HighLowSeries gets a band whose lower edge rises to vOffset_4, while the
                        // other case fills down to the bottom vOffset4.
                        if (series_ is HighLowSeries)
                        {
                            highLowPoints = new RD.PointFloat[] {
                                new RD.PointFloat(hOffset,  vOffset2),  new RD.PointFloat(hOffset,  vOffset4), new RD.PointFloat(hOffset2, vOffset_4),
                                new RD.PointFloat(hOffset,  vOffset2),  new RD.PointFloat(hOffset2, vOffset_4), new RD.PointFloat(hOffset2, vOffset),
                                new RD.PointFloat(hOffset2, vOffset_4), new RD.PointFloat(hOffsetW, vOffset25), new RD.PointFloat(hOffset2, vOffset),
                                new RD.PointFloat(hOffset2, vOffset_4), new RD.PointFloat(hOffsetW, vOffset_4), new RD.PointFloat(hOffsetW, vOffset25)
                            };
                        }
                        else
                        { // CandleStick
                            highLowPoints = new RD.PointFloat[] {
                                new RD.PointFloat(hOffset,  vOffset2),  new RD.PointFloat(hOffset,  vOffset4), new RD.PointFloat(hOffset2, vOffset4),
                                new RD.PointFloat(hOffset,  vOffset2),  new RD.PointFloat(hOffset2, vOffset4), new RD.PointFloat(hOffset2, vOffset),
                                new RD.PointFloat(hOffset2, vOffset4),  new RD.PointFloat(hOffsetW, vOffset4), new RD.PointFloat(hOffset2, vOffset),
                                new RD.PointFloat(hOffset2, vOffset),   new RD.PointFloat(hOffsetW, vOffset4), new RD.PointFloat(hOffsetW, vOffset25)
                            };
                        }

                        // Each vertex is coloured by its height in the icon. With vOffset4=28 and
                        // iIconHeight=16, a vertex at Y=12 gives 100*(28-12)/16 = 100 and one at
                        // Y=28 gives 0; CalculateGradient then blends the fill's begin and end
                        // colours by that value.
                        int countPoints = highLowPoints.Length;
                        RD.ColorRD[] highlowColors = new RD.ColorRD[countPoints];
                        for (int index = 0; index < countPoints; index++)
                        {
                            double percentage = 100 * ((vOffset4 - highLowPoints[index].Y) / iIconHeight);
                            highlowColors[index] = series_.m_fill.m_colorBegin.CalculateGradient(series_.m_fill.m_colorEnd, percentage);
                        }

                        // Draw.
                        bool legendIconOriginalAntiAlias = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);
                        // The filled triangles are built into temporary draw data, drawn with
                        // anti-aliasing on and disposed at once.
                        RE.DrawData drawData = null;
                        m_rd.MakeTriangleDrawData(ref drawData, highLowPoints, highlowColors, false);
                        m_rd.DrawWithDrawData(drawData);
                        RE.DrawData.Dispose(drawData);

                        // HighLow has low line too.
                        if (series_.m_bLineVisibleLow && series_ is HighLowSeries)
                        {
                            if (series_.m_drawDataLineLowLegendIcon == null || legend.m_bUpdateGraphicsPending || bHasScrollBars)
                            {
                                JointMitering mitering = series_.m_lineStyleLow.m_jointMitering;
                                series_.m_lineStyleLow.m_jointMitering = JointMitering.None;

                                // The low line width is capped at 2 pixels while its draw data is
                                // built, then restored with the mitering afterwards.
                                float currentLineWidth = (float)series_.m_lineStyleLow.m_dWidth;
                                if (currentLineWidth > 2f)
                                {
                                    series_.m_lineStyleLow.m_dWidth = 2;
                                }

                                RE.DrawData.Dispose(series_.m_drawDataLineLowLegendIcon);
                                // The low line runs from (hOffset, vOffset4) to the middle at
                                // vOffset_4 and flat to the right edge, matching the lower edge of
                                // the filled shape.
                                series_.m_drawDataLineLowLegendIcon = m_rd.MakeLineDrawData(
                                                            new RD.PointFloat[] { new RD.PointFloat(hOffset, vOffset4), new RD.PointFloat(hOffset2, vOffset_4), new RD.PointFloat(hOffsetW, vOffset_4) },
                                                            false,
                                                            (float)series_.m_lineStyleLow.m_dWidth,
                                                            series_.m_lineStyleLow.m_enumPattern,
                                                            series_.m_lineStyleLow.m_iPatternScale,
                                                            series_.m_lineStyleLow.m_enumAntiAliasing,
                                                            series_.m_lineStyleLow.m_color.ToArgb(),
                                                            series_.m_lineStyleLow.m_jointMitering,
                                                            true,
                                                            false);
                                series_.m_lineStyleLow.m_jointMitering = mitering;
                                series_.m_lineStyleLow.m_dWidth = currentLineWidth;
                            }

                            // Draw the legend icon line.
                            m_rd.DrawWithDrawData(series_.m_drawDataLineLowLegendIcon);
                        }

                        // Both Highlow and Candlestick have High line too.
                        if (series_.m_bLineVisible)
                        {
                            // The high line follows the upper edge of the fill: from the left at
                            // vOffset2 up to the top middle and down to the right centre, also
                            // capped at 2 pixels wide.
                            if (series_.m_drawDataLegendIconLine == null || legend.m_bUpdateGraphicsPending || bHasScrollBars)
                            {
                                // Create legend icon line draw data.
                                JointMitering mitering = series_.m_lineStyle.m_jointMitering;
                                float originalLineWidth = (float)series_.m_lineStyle.m_dWidth;
                                if (2f < originalLineWidth)
                                {
                                    series_.m_lineStyle.m_dWidth = 2;
                                }
                                series_.m_lineStyle.m_jointMitering = JointMitering.None;
                                RE.DrawData.Dispose(series_.m_drawDataLegendIconLine);
                                series_.m_drawDataLegendIconLine = m_rd.MakeLineDrawData(
                                                            new RD.PointFloat[] { new RD.PointFloat(hOffset, vOffset2), new RD.PointFloat(hOffset2, vOffset), new RD.PointFloat(hOffsetW, vOffset25) },
                                                            false,
                                                            (float)series_.m_lineStyle.m_dWidth,
                                                            series_.m_lineStyle.m_enumPattern,
                                                            series_.m_lineStyle.m_iPatternScale,
                                                            series_.m_lineStyle.m_enumAntiAliasing,
                                                            series_.m_lineStyle.m_color.ToArgb(),
                                                            series_.m_lineStyle.m_jointMitering,
                                                            true,
                                                            false);
                                series_.m_lineStyle.m_jointMitering = mitering;
                                series_.m_lineStyle.m_dWidth = originalLineWidth;
                            }

                            // Draw the legend icon line.
                            m_rd.DrawWithDrawData(series_.m_drawDataLegendIconLine);
                        }

                        // HighLow has low and high points.
                        // Both Highlow and Candlestick have only high point (high points).
                        float pointRectSizePX = iIconWidth / 2f;

                        // Low points
                        if (series_.m_bPointsVisibleLow)
                        {
                            // A bitmap point texture is created when missing or disposed before
                            // the draw data that refers to it is built.
                            if (series_.m_pointStyleLow.m_enumShape == Shape.Bitmap)
                            {
                                if (series_.m_pointStyleLow.m_iBitmapTextureIndex < 0 || m_rd.IsTextureDisposed(series_.m_pointStyleLow.m_iBitmapTextureIndex))
                                {
                                    series_.m_pointStyleLow.m_iBitmapTextureIndex = m_rd.CreateTexture(series_.m_pointStyleLow.m_bitmap, series_.m_pointStyleLow.m_iBitmapAlphaLevel);
                                }
                            }
                            if (series_.m_drawDataLegendIconPointLow == null || legend.m_bUpdateGraphicsPending || bHasScrollBars)
                            {
                                // Scale shape to legend icon size.
                                float pointW = (float)series_.m_pointStyleLow.m_dWidth;
                                float pointH = (float)series_.m_pointStyleLow.m_dHeight;
                                float pointBW = (float)series_.m_pointStyleLow.m_dBorderWidth;
                                float aspect = pointW / pointH;
                                if (aspect < 1f)
                                {
                                    // Same aspect-preserving fit as for line series, but within
                                    // pointRectSizePX. E.g. iIconWidth=16 gives pointRectSizePX=8,
                                    // so a 10x20 point becomes 2 wide and 4 high.
                                    series_.m_pointStyleLow.m_dWidth = 0.5f * pointRectSizePX * aspect;
                                    series_.m_pointStyleLow.m_dHeight = 0.5f * pointRectSizePX;
                                }
                                else
                                {
                                    series_.m_pointStyleLow.m_dWidth = 0.5f * pointRectSizePX;
                                    series_.m_pointStyleLow.m_dHeight = 0.5f * pointRectSizePX / aspect;
                                }

                                // Leave border.
                                if (0f < pointBW)
                                {
                                    series_.m_pointStyleLow.m_dBorderWidth = 2;
                                }

                                // Move flag, flag with lightning little upwards to make flag 
                                // bottom left corner over the Icon.
                                int legendIconPointX = iIconX;
                                int legendIconPointY = iIconY;
                                if (series_.m_pointStyleLow.m_enumShape == Shape.Flag ||
                                    series_.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                                {
                                    // Take rotated shape points into consideration when calculating the displace vector.
                                    float fA = (float)MathRoutines.DegreesAsRadians(series_.m_pointStyleLow.m_dAngle);
                                    SharpDX.Vector2 displaceVect = new SharpDX.Vector2(0, iIconHeight);
                                    SharpDX.Vector4 displaceVectRot = SharpDX.Vector2.Transform(displaceVect, SharpDX.Matrix.RotationZ(fA));
                                    displaceVect.X = displaceVectRot.X / 4;
                                    displaceVect.Y = displaceVectRot.Y / 4;

                                    legendIconPointX -= (int)displaceVect.X;
                                    // For low points the flag offset is applied as for line
                                    // series, then lifted a further 4 pixels.
                                    legendIconPointY += (int)displaceVect.Y - 4;
                                }

								// have to generate the bitmap texture because this is executed in batch that has no effect until the next frame
								if (series_.m_pointStyleLow.m_enumShape == Shape.Bitmap && series_.m_pointStyleLow.m_iBitmapTextureIndex < 0) {
									series_.m_pointStyleLow.m_iBitmapTextureIndex = m_rd.CreateTexture(series_.m_pointStyleLow.m_bitmap, series_.m_pointStyleLow.m_iBitmapAlphaLevel);
								}

                                // Create legend icon shape draw data.
                                m_rd.MakeShapeListDrawData(ref series_.m_drawDataLegendIconPointLow,
                                    new RD.PointFloat[] { new RD.PointFloat(legendIconPointX + (iIconWidth / 2), legendIconPointY + (iIconHeight / 2)) },
                                    series_.m_pointStyleLow.GetPointStyleRD(),
                                    true, false, null, RD.PointColoringTarget.Fill);
                                // The low point style's own size and border are restored after the
                                // icon draw data is built.
                                series_.m_pointStyleLow.m_dWidth = pointW;
                                series_.m_pointStyleLow.m_dHeight = pointH;
                                series_.m_pointStyleLow.m_dBorderWidth = pointBW;
                            }

                            // Draw the legend icon.
                            m_rd.DrawWithDrawData(series_.m_drawDataLegendIconPointLow);
                        }

                        // High points
                        if (series_.m_bPointsVisibleHigh)
                        {
                            if (series_.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
                            {
                                if (series_.m_pointStyleHigh.m_iBitmapTextureIndex < 0 || m_rd.IsTextureDisposed(series_.m_pointStyleHigh.m_iBitmapTextureIndex))
                                {
                                    series_.m_pointStyleHigh.m_iBitmapTextureIndex = m_rd.CreateTexture(series_.m_pointStyleHigh.m_bitmap, series_.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                }
                            }
                            // High points share the m_drawDataLegendIconPoint cache field and are
                            // rebuilt under the same rule as the other icons.
                            if (series_.m_drawDataLegendIconPoint == null || legend.m_bUpdateGraphicsPending || bHasScrollBars)
                            {
                                // Scale shape to legend icon size.
                                float pointW = (float)series_.m_pointStyleHigh.m_dWidth;
                                float pointH = (float)series_.m_pointStyleHigh.m_dHeight;
                                float pointBW = (float)series_.m_pointStyleHigh.m_dBorderWidth;
                                float aspect = pointW / pointH;
                                if (aspect < 1f)
                                {
                                    series_.m_pointStyleHigh.m_dWidth = 0.5f * pointRectSizePX * aspect;
                                    series_.m_pointStyleHigh.m_dHeight = 0.5f * pointRectSizePX;
                                }
                                else
                                {
                                    series_.m_pointStyleHigh.m_dWidth = 0.5f * pointRectSizePX;
                                    series_.m_pointStyleHigh.m_dHeight = 0.5f * pointRectSizePX / aspect;
                                }

                                // Leave border.
                                if (0f < pointBW)
                                {
                                    series_.m_pointStyleHigh.m_dBorderWidth = 2;
                                }

                                // Move flag, flag with lightning little upwards to make flag 
                                // bottom left corner over the Icon.
                                int legendIconPointX = iIconX;
                                int legendIconPointY = iIconY;
                                if (series_.m_pointStyleHigh.m_enumShape == Shape.Flag ||
                                    series_.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                                {
                                    // Take rotated shape points into consideration when calculating the displace vector.
                                    float fA = (float)MathRoutines.DegreesAsRadians(series_.m_pointStyleHigh.m_dAngle);
                                    SharpDX.Vector2 displaceVect = new SharpDX.Vector2(0, iIconHeight);
                                    SharpDX.Vector4 displaceVectRot = SharpDX.Vector2.Transform(displaceVect, SharpDX.Matrix.RotationZ(fA));
                                    displaceVect.X = displaceVectRot.X / 4;
                                    displaceVect.Y = displaceVectRot.Y / 4;

                                    legendIconPointX -= (int)displaceVect.X;
                                    legendIconPointY += (int)displaceVect.Y;
                                }

								// have to generate the bitmap texture because this is executed in batch that has no effect until the next frame
								if (series_.m_pointStyleHigh.m_enumShape == Shape.Bitmap && series_.m_pointStyleHigh.m_iBitmapTextureIndex < 0) {
									series_.m_pointStyleHigh.m_iBitmapTextureIndex = m_rd.CreateTexture(series_.m_pointStyleHigh.m_bitmap, series_.m_pointStyleHigh.m_iBitmapAlphaLevel);
								}

                                // Create legend icon shape draw data.
                                m_rd.MakeShapeListDrawData(ref series_.m_drawDataLegendIconPoint,
                                    new RD.PointFloat[] { new RD.PointFloat(legendIconPointX + (iIconWidth / 2), legendIconPointY - (iIconHeight / 2)) },
                                    series_.m_pointStyleHigh.GetPointStyleRD(),
                                    true, false, null, RD.PointColoringTarget.Fill);
                                series_.m_pointStyleHigh.m_dWidth = pointW;
                                series_.m_pointStyleHigh.m_dHeight = pointH;
                                series_.m_pointStyleHigh.m_dBorderWidth = pointBW;
                            }

                            // Draw the legend icon.
                            m_rd.DrawWithDrawData(series_.m_drawDataLegendIconPoint);
                        }

                        // Store antialias clip rect.
                        m_rd.EnableAntiAlias(legendIconOriginalAntiAlias);
                        m_rd.SetClipRect(legendOriginalClipRect);

                    } // if (this.GetClipRectLegendContent_ByPriority( 
                } // else if (series is HighLowSeriesBase) {
                else if (series is PolygonSeries)
                {
                    // Polygon icons reuse the same half and quarter grid as the high-low icon, so
                    // the offsets carry the same example values.
                    PolygonSeries series_ = series as PolygonSeries;

                    // Horizontal offset.
                    int hOffset = iIconX;

                    // Horizontal offset in middle of legend.
                    int hOffset2 = hOffset + iIconWidth / 2;

                    // Horizontal offset legend width.
                    int hOffsetW = hOffset + iIconWidth;

                    // Vertical offset.
                    int vOffset = iIconY - iIconHeight / 2;

                    // Vertical offset quarter of the height
                    int vOffset2 = vOffset + iIconHeight / 4;

                    // Vertical offset quarter of the height half way
                    int vOffset25 = vOffset + iIconHeight / 2;

                    // Vertical offset end.
                    int vOffset4 = vOffset + iIconHeight;

                    // Vertical offset end minus quarter of the height
                    int vOffset_4 = vOffset4 - iIconHeight / 4;

                    // Clip y direction 1 pixel top and bottom to make square like box.
                    RD.RectangleRD legendIconClipRect = new RD.RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth + 2, iIconHeight + 2);
                    if (this.GetClipRectLegendContent_ByPriority(legend, ref legendIconClipRect, false))
                    {
                        // Clip with content to make legend box like square.
                        RD.RectangleRD legendOriginalClipRect = m_rd.GetClipRect();
                        m_rd.SetClipRect(legendIconClipRect);

                        // Create fill for polygon series.
                        RD.PointFloat[] polygonPoints = new RD.PointFloat[] {
                            new RD.PointFloat(hOffset,  vOffset2),  new RD.PointFloat(hOffset,  vOffset4), new RD.PointFloat(hOffset2, vOffset4),
                            new RD.PointFloat(hOffset,  vOffset2),  new RD.PointFloat(hOffset2, vOffset4), new RD.PointFloat(hOffset2, vOffset),
                            new RD.PointFloat(hOffset2, vOffset4),  new RD.PointFloat(hOffsetW, vOffset25), new RD.PointFloat(hOffset2, vOffset),
                            new RD.PointFloat(hOffset2, vOffset4),  new RD.PointFloat(hOffsetW, vOffset_4), new RD.PointFloat(hOffsetW, vOffset25)
                        };

                        int countPoints = polygonPoints.Length;
                        RD.ColorRD[] polygonColor = new RD.ColorRD[countPoints];
                        for (int index = 0; index < countPoints; index++)
                        {
                            // Vertex colours use the same height-based gradient as the high-low
                            // fill, from 0 at the bottom edge to 100 at the top.
                            double percentage = 100 * ((vOffset4 - polygonPoints[index].Y) / iIconHeight);
                            polygonColor[index] = series_.m_fill.m_colorBegin.CalculateGradient(series_.m_fill.m_colorEnd, percentage);
                        }

                        // Draw.
                        bool legendIconOriginalAntiAlias = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);
                        RE.DrawData drawData = null;
                        m_rd.MakeTriangleDrawData(ref drawData, polygonPoints, polygonColor, false);
                        m_rd.DrawWithDrawData(drawData);
                        RE.DrawData.Dispose(drawData);

                        // Border
                        if (series_.m_bBorderVisible)
                        {
                            // The border's cached draw data is rebuilt only when missing or when
                            // an update is pending; the scroll-bar state is not part of this test.
                            if (series_.m_drawDataLineLegendIcon == null || legend.m_bUpdateGraphicsPending)
                            {
                                // Create legend icon line draw data.
                                RE.DrawData.Dispose(series_.m_drawDataLineLegendIcon);

                                JointMitering mitering = series_.m_lineStyle.m_jointMitering;
                                series_.m_lineStyle.m_jointMitering = JointMitering.None;
                                float originalLineWidth = (float)series_.m_lineStyle.m_dWidth;
                                if (originalLineWidth > 2f)
                                {
                                    series_.m_lineStyle.m_dWidth = 2;
                                }
                                // The seven border points trace the fill outline and end at the
                                // starting corner, giving a closed loop; width is capped at 2
                                // pixels while building.
                                series_.m_drawDataLineLegendIcon = m_rd.MakeLineDrawData(
                                     new RD.PointFloat[] { new RD.PointFloat(hOffset, vOffset4), new RD.PointFloat(hOffset, vOffset2), new RD.PointFloat(hOffset2, vOffset), 
                                         new RD.PointFloat(hOffsetW, vOffset25), new RD.PointFloat(hOffsetW, vOffset_4), new RD.PointFloat(hOffset2, vOffset4), new RD.PointFloat(hOffset, vOffset4) },
                                     false,
                                     (float)series_.m_lineStyle.m_dWidth,
                                     series_.m_lineStyle.m_enumPattern,
                                     series_.m_lineStyle.m_iPatternScale,
                                     series_.m_lineStyle.m_enumAntiAliasing,
                                     series_.m_lineStyle.m_color.ToArgb(),
                                     series_.m_lineStyle.m_jointMitering,
                                     true,
                                     false);
                                series_.m_lineStyle.m_jointMitering = mitering;
                                series_.m_lineStyle.m_dWidth = originalLineWidth;
                            }

                            // Draw the legend icon line.
                            if (series_.m_lineStyle.m_enumAntiAliasing == RD.LineAntialias.None)
                            {
                                // With line anti-aliasing off the border is drawn under the state
                                // in effect after the fill, which left renderer anti-aliasing on;
                                // otherwise it is switched on explicitly.
                                m_rd.DrawWithDrawData(series_.m_drawDataLineLegendIcon);
                            }
                            else
                            {
                                m_rd.EnableAntiAlias(true);
                                m_rd.DrawWithDrawData(series_.m_drawDataLineLegendIcon);
                            }
                        }

                        // Store antialias clip rect.
                        m_rd.EnableAntiAlias(legendIconOriginalAntiAlias);
                        // Restores the renderer's anti-alias state and clip rectangle that were
                        // saved before the polygon icon was drawn.
                        m_rd.SetClipRect(legendOriginalClipRect);

                    } 
                } 

            } // if (legend.m_bShowIcons)

            // The text.
			RD.RectangleRD legendHoverRect = RD.RectangleRD.Empty;

            // Highlight legend box when mouse over.
            LegendBoxXY legendBoxXY_ = legend as LegendBoxXY;
            // The title is shown in the legend's highlight colour when the mouse is over the
            // series and the legend highlights on mouse-over, or when the series reports itself
            // highlighted; textColor is a value parameter, so only this entry is affected.
            if ((series.m_eMouseOverState == UserInteractiveObject.InteractionState.IdleOver && legendBoxXY_.m_bHighlightSeriesWhenMouseOverTitle) || series.IsHighlighted())
            {
                textColor = legendBoxXY_.m_colorHighlight;
            }

            // The text's measured size gives the full title rectangle at (iTextX, iTextY), which
            // is then narrowed to the visible legend content.
            RD.RectangleRD textBounds = m_getTextBounds.Invoke(text, font);
            RD.RectangleRD textClipRect = new RD.RectangleRD(iTextX, iTextY, textBounds.Width, textBounds.Height);
            if (GetClipRectLegendContent_ByPriority(legend, ref textClipRect, false))
            {                
                // When clipping has made the visible width smaller than the text, the text and the
                // clip rectangle are passed by reference to
                // CreateLegendBoxContent_Series_ResizeText so it can adjust both to fit.
                if (textClipRect.Width < textBounds.Width)
                {
                    CreateLegendBoxContent_Series_ResizeText(ref text, font, m_getTextBounds, ref textClipRect, iTextX);
                }

                // The title is not drawn here; it is added to textDrawList and drawn with the rest
                // of the batch, centre-left aligned at the text origin.
                textDrawList.Add(new RD.BatchTextDrawItem(legend, null, text, 
					new RD.PointFloat(iTextX, iTextY), font, textColor, 
					RD.Alignment.CenterLeft, RD.Alignment.CenterLeft, 0, ref legendHoverRect));

                // The visible title rectangle, truncated to whole pixels, is stored in the series'
                // hover zone so it matches what is on screen.
                series.m_legendHoverZone.m_titleRect = new RD.RectangleRD((int)textClipRect.X,(int)textClipRect.Y,(int)textClipRect.Width, (int)textClipRect.Height);
            }
            else
            {
                // When the title is fully clipped away its hover rectangle is cleared, so no stale
                // area remains from an earlier layout.
                series.m_legendHoverZone.m_titleRect = RD.RectangleRD.Empty;
            }

            // Checkbox.
            if (bHasCheckBox)
            {
                // The checkbox is a square iBoxHeight on each side at the box origin, e.g.
                // iBoxHeight=16 gives a 16x16 box at (iBoxX, iBoxY).
                RD.RectangleRD checkBoxClipRect = new RD.RectangleRD(iBoxX, iBoxY, iBoxHeight, iBoxHeight);
                if (this.GetClipRectLegendContent_ByPriority(legend, ref checkBoxClipRect, false))
                {
                    RD.RectangleRD legendOriginalClipRect = m_rd.GetClipRect();
                    m_rd.SetClipRect(checkBoxClipRect);
					// The check mark reflects series.m_bVisible, drawn with the legend's colours
					// and black-mark option under a clip limited to the visible checkbox area.
					m_rd.DrawCheckBox(iBoxX, iBoxY, iBoxHeight, legend.m_bBlackCheckMarkOnBoxEnabled, series.m_bVisible, legend.m_checkBoxSelectColor, legend.m_checkBoxFrameColor);
                    m_rd.SetClipRect(legendOriginalClipRect);

                    // As for the title, the visible checkbox rectangle is stored in the hover
                    // zone, or cleared below when nothing of it is visible.
                    series.m_legendHoverZone.m_checkBoxRect = new RD.RectangleRD((int)checkBoxClipRect.X, (int)checkBoxClipRect.Y, (int)checkBoxClipRect.Width, (int)checkBoxClipRect.Height);
                }
                else
                {
                    series.m_legendHoverZone.m_checkBoxRect = RD.RectangleRD.Empty;
                }
            }
        }
        #endregion
    }

    //---------------------------------------------------------------------------------------------
}
