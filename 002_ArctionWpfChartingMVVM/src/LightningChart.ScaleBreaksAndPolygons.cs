/*
 * Draws X-axis scale-break gaps, builds X-axis title text items, renders polygon series and line
 * collections with their optional clip areas, and turns point lists into filled regions trimmed
 * against the view margins. csmjb runs once per draw pass for an X axis. It fits each polygon
 * series, fills and borders it, and queues its title either with m_viewXY.m_autoLabelLocator or in
 * m_viewXY.xmigb, where csmjd later draws it with its shadow copies. csmje does the same layering
 * for line collections, and both use csmjc to turn ClipArea values into a rectangle region. All
 * methods share m_viewXY (graph rectangle xmigl, margins) and call rdxsi for drawing, including
 * its tdbqn rectangle, which they set before they draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Elements;
using Arction.Wpf.ChartingMVVM.Helpers;
using Arction.Wpf.ChartingMVVM.MarkerTools;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    #region LightningChart
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Works out the pixel extent of one scale-break gap and paints it in the break's style.
        /// The first break (previousGapArea null) reaches from the graph edge to the coordinate of
        /// m_dEnd. A later break sits next to the previous gap's rectangle cunxg and keeps its
        /// width from m_dGap. For example, when the axis is not reversed, xmigl.X is 50 and
        /// fpfkv(m_dEnd) is 120, the gap runs from left 50 to right 120 with width 70.
        /// </summary>
        private void csmiz(Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, ryecr previousGapArea, Arction.Wpf.ChartingMVVM.Axes.ScaleBreak scaleBreak)
        {
            float top = m_viewXY.xmigl.Y;
            float bottom = m_viewXY.xmigl.Bottom;
            float left = 0f;
            float right = 0f;
            float gapWidth = (float)scaleBreak.m_dGap;
            if (previousGapArea == null)
            {
                if (axisX.m_bReversed)
                {
                    right = m_viewXY.xmigl.Right - 1f;
                    // On a reversed axis the first gap is measured leftward from one pixel inside
                    // the right edge: Right 500 and an end coordinate of 430 give right 499, width
                    // 69, left 430.
                    gapWidth = (float)(right - axisX.fpfkv(scaleBreak.m_dEnd, false, null));
                    left = right - gapWidth;
                }
                else
                {
                    left = m_viewXY.xmigl.X;
                    gapWidth = (float)(axisX.fpfkv(scaleBreak.m_dEnd, false, null) - left);
                    right = left + gapWidth;
                }
            }
            else if (axisX.m_bReversed)
            {
                // On a reversed axis each later gap lies directly left of the previous one, so its
                // right edge is the previous gap's left edge.
                left = previousGapArea.cunxg.Left - gapWidth;
                right = previousGapArea.cunxg.Left;
            }
            else
            {
                left = previousGapArea.cunxg.Right;
                // On a normal axis each later gap starts at the previous gap's right edge and is
                // one pixel narrower than m_dGap: m_dGap 10 and a previous right of 200 give left
                // 200, width 9, right 209.
                gapWidth -= 1f;
                right = left + gapWidth;
            }
            if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
            {
                RectangleRD fillRect = default(RectangleRD);
                fillRect.X = left;
                fillRect.Width = gapWidth;
                fillRect.Y = m_viewXY.xmigl.Y;
                fillRect.Height = m_viewXY.xmigl.Height - 1f;
                // The fill is drawn only for a positive width. A zero or negative width draws
                // nothing, because the style checks form one else-if chain.
                if (0f < fillRect.Width)
                {
                    csmjs(fillRect, scaleBreak.m_fill, true);
                    return;
                }
            }
            else if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
            {
                float lineSpacing = (float)scaleBreak.m_dDiagonalLineSpacing;
                // The first diagonal starts m_dGap above the graph top. Anything drawn outside the
                // gap is cut off later by the rectangle passed to tdbqn.
                float lineY = (float)((double)top - scaleBreak.m_dGap);
                // One segment per spacing step down to the bottom, plus one, with two points each.
                // For example, top 20, bottom 220, m_dGap 10 and spacing 5 give lineY 10, so (210
                // / 5 + 1) = 43 segments and 86 points.
                PointFloat[] linePoints = new PointFloat[(int)((bottom - lineY) / lineSpacing + 1f) * 2];
                if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
                {
                    // An upward line ends gapWidth higher than it starts, so its start is shifted
                    // down by gapWidth to cover the same vertical band as the downward style.
                    lineY += gapWidth;
                }
                ryehh lineRegion;
                // Each pair runs from the gap's left edge to its right edge and drops (down) or
                // rises (up) by gapWidth, which gives a 45-degree slant whatever the gap width.
                for (int i = 0; i < linePoints.Length / 2; i++)
                {
                    linePoints[i * 2].X = left;
                    linePoints[i * 2].Y = lineY;
                    linePoints[i * 2 + 1].X = right;
                    if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
                    {
                        linePoints[i * 2 + 1].Y = lineY + gapWidth;
                    }
                    else
                    {
                        linePoints[i * 2 + 1].Y = lineY - gapWidth;
                    }
                    lineY += lineSpacing;
                }
                // The point pairs go to rdxsi.tdbqe with bVertices set, together with the break's
                // line width, pattern, pattern scale, anti-aliasing and the two colour fields. The
                // returned region is built before the extent is clamped below.
                lineRegion = rdxsi.tdbqe(linePoints, bVertices: true, (float)scaleBreak.m_lineStyle.m_dWidth, scaleBreak.m_lineStyle.m_enumPattern, scaleBreak.m_lineStyle.m_iPatternScale, scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.xmhzu, scaleBreak.m_lineStyle.xmhzv, bSecondaryPatternColor: false, bOutputClosedVectorCounterStat: false);
                // The horizontal extent is clamped to the graph rectangle so the hatch is not
                // drawn over the axis area. If clamping leaves no width, nothing is drawn.
                if (m_viewXY.xmigl.Right < right)
                {
                    right = m_viewXY.xmigl.Right;
                }
                if (left < m_viewXY.xmigl.Left)
                {
                    left = m_viewXY.xmigl.Left;
                }
                if (left < right)
                {
                    // The rectangle returned by tdbqm is kept and passed back to tdbqn after
                    // drawing, so the gap-sized rectangle set here does not remain in effect for
                    // later drawing. The height excludes the bottom pixel row.
                    RectangleRD previousBounds = rdxsi.tdbqm();
                    rdxsi.tdbqn(new RectangleRD(left, top, right - left, bottom - top - 1f));
                    rdxsi.tdbpz(lineRegion, onlyBorder: true);
                    lineRegion.Dispose();
                    rdxsi.tdbqn(previousBounds);
                }
            }
            else if (scaleBreak.m_style != AxisRangeGapStyle.None)
            {
                // Any style other than Fill, the two diagonal styles or None is reported through
                // cslvn with Information severity and the style name formatted into the message.
                // No exception is thrown, so rendering carries on without the gap.
                cslvn(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format(ryehn.relyo(2624), scaleBreak.m_style), "", false, null);
            }
        }
        /// <summary>
        /// Places one X-axis title relative to the axis line at axisPosition and to the view
        /// margins, then wraps it in a BatchTextDrawItem. The title's shadow items are appended to
        /// drawItems before the title item itself, and the title item is returned. With
        /// offsetByBorder, an outer border pushes the title further out by the border width.
        /// </summary>
        private BatchTextDrawItem csmja(AxisX axisX, Titles.AxisXTitle title, float axisPosition, ref List<BatchTextDrawItem> drawItems, bool offsetByBorder = false)
        {
            float titleY;
            int titleX;
            Alignment verticalAlignment;
            if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
                // Bottom alignment places the title below the axis by the distance plus one pixel:
                // axisPosition 300 and distance 5 give 306.
                titleY = axisPosition + (float)title.m_iDistanceFromAxis + 1f;
                verticalAlignment = Alignment.Far;
                if (offsetByBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    titleY += (float)title.m_border.m_dWidth;
                }
            }
            else if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
            {
                titleY = axisPosition;
                verticalAlignment = Alignment.Center;
            }
            else
            {
                // Top alignment mirrors the bottom case upward, so 300 and 5 give 294. Center
                // alignment ignores the distance and any border.
                titleY = axisPosition - (float)title.m_iDistanceFromAxis - 1f;
                verticalAlignment = Alignment.Near;
                if (offsetByBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    titleY -= (float)title.m_border.m_dWidth;
                }
            }
            Alignment horizontalAlignment;
            if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
            {
                // Left alignment anchors one pixel inside the left margin and uses the Far
                // alignment value.
                titleX = m_viewXY.m_iMarginLeft + 1;
                horizontalAlignment = Alignment.Far;
                if (offsetByBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    titleX += (int)title.m_border.m_dWidth;
                }
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
            {
                // Center alignment uses the midpoint between the left margin and rdxkc minus the
                // right margin: margins 40 and 20 with rdxkc 800 give (40 + 780) / 2 = 410.
                titleX = (m_viewXY.m_iMarginLeft + rdxkc - m_viewXY.m_iMarginRight) / 2;
                horizontalAlignment = Alignment.Center;
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
            {
                titleX = rdxkc - m_viewXY.m_iMarginRight - 1;
                horizontalAlignment = Alignment.Near;
                if (offsetByBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    titleX -= (int)title.m_border.m_dWidth;
                }
            }
            else
            {
                // Any other horizontal mode follows m_dAlignToValue, converted by ValueToCoord and
                // clamped inside the plotting range, so a value off-scale stays at the nearer end.
                titleX = (int)axisX.ValueToCoord(title.m_dAlignToValue, bClampInsidePlottingRange: true);
                horizontalAlignment = Alignment.Center;
            }
            // Y is rounded by adding 0.5 before truncation: 306.6 becomes 307.
            PointFloat pnLocation = new PointFloat(titleX, (int)(titleY + 0.5f));
            // When xmiap is set, csmjj supplies the location and may change both alignments
            // through its ref parameters, overriding everything computed above.
            if (title.xmiap)
            {
                pnLocation = csmjj(title, ref verticalAlignment, ref horizontalAlignment);
            }
            BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(title, title, title.m_strTitleText, pnLocation, title.xmhzl, title.xmhzk, horizontalAlignment, verticalAlignment, title.m_dAngle, ref title.xmioi);
            // The highlight colour from csmdm is used only when this exact title object is
            // m_viewXY.xmidx.hqqbf and its highlight setting is not zero.
            if ((object)title == m_viewXY.xmidx.hqqbf && title.m_mouseHighlight != 0)
            {
                batchTextDrawItem.m_color = csmdm(title);
            }
            batchTextDrawItem.m_rectFTextMeasured = rdxnq(title.m_strTitleText, title.xmhzl);
            drawItems.AddRange(title.m_shadow.iasig(batchTextDrawItem));
            drawItems.Add(batchTextDrawItem);
            return batchTextDrawItem;
        }
        /// <summary>
        /// Renders every polygon series bound to axisX for one draw pass, with its fill, border,
        /// clip areas and title. A series with m_bBehind is drawn only in pass 0, and other series
        /// are drawn in every pass except hxqrs. Titles are not drawn here: they are queued for
        /// auto placement or added to m_viewXY.xmigb for csmjd.
        /// </summary>
        private void csmjb(Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, ryeaw drawPass, double xMin, double xMax, int renderIndex, Arction.RenderingDefinitions.RectangleRD clipRect)
        {
            if (drawPass == ryeaw.hxqrs)
            {
                // The queued-title list is cleared only in pass hxqrs, so titles added in other
                // passes collect there until the next such pass.
                m_viewXY.xmigb.Clear();
            }
            int seriesCount = ((m_viewXY.m_listPolygonSeries != null) ? m_viewXY.m_listPolygonSeries.Count : 0);
            if (seriesCount < 1)
            {
                return;
            }
            RectangleRD baseRectangle = new RectangleRD(clipRect.Location, clipRect.Size);
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            for (int i = 0; i < seriesCount; i++)
            {
                PolygonSeries polygonSeries = m_viewXY.m_listPolygonSeries[i];
                // A series with a negative axis index is skipped silently, before any axis
                // validation.
                if (polygonSeries.m_iAssignXAxisIndex < 0 || polygonSeries.m_iAssignYAxisIndex < 0)
                {
                    continue;
                }
                // When eyyjs reports false, yspxo is called with the view first. The two axis
                // checks that follow then throw ChartException instead of drawing a series bound
                // to an invalid axis.
                if (!polygonSeries.eyyjs(m_viewXY))
                {
                    polygonSeries.yspxo(m_viewXY);
                }
                if (!m_viewXY.bkizp(polygonSeries))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(2610), false);
                }
                if (!m_viewXY.bkizq(polygonSeries))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(2800), false);
                }
                // A series without a resolved X axis (xmiaq) or Y axis (xmiar) is skipped, as is
                // one that does not belong to this pass.
                if (polygonSeries.xmiaq == null || polygonSeries.xmiar == null || (polygonSeries.m_bBehind && drawPass != 0) || (!polygonSeries.m_bBehind && drawPass == ryeaw.hxqrs))
                {
                    continue;
                }
                // An invisible series still has its title passed to gwrvu on the auto label
                // locator. The same call is made wherever a title ends up not being drawn.
                if (!polygonSeries.m_bVisible)
                {
                    m_viewXY.m_autoLabelLocator.gwrvu(polygonSeries.m_title);
                    continue;
                }
                bool drawStackedBase = false;
                // eyykb sets drawStackedBase by reference; when it comes back true, the series is
                // not drawn here.
                polygonSeries.eyykb(ref drawStackedBase);
                if (!(polygonSeries.xmiaq != axisX) && !drawStackedBase)
                {
                    AxisY axisY = polygonSeries.xmiar;
                    // clipRect is reset for each series because the previous series may have
                    // narrowed it to its own segment.
                    clipRect = baseRectangle;
                    axisY.GetGraphSegmentTopAndHeight(out var top, out var height);
                    if (polygonSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                    {
                        // In Stacked or Segmented layout, a series limited to its segment is
                        // clipped to that segment's rows, truncated to whole pixels and
                        // intersected with the base rectangle. For example, segment top 120.7 and
                        // height 99.9 give top 120 and height 99.
                        clipRect = new RectangleRD(baseRectangle.Left, (float)(int)top, baseRectangle.Width, (float)(int)height);
                        clipRect.Intersect(baseRectangle);
                    }
                    // The series is given the segment top and height, the X range, 0 and xmigm.
                    // The index returned by iiqbn then selects the entry of xmiyg used for title
                    // placement below.
                    polygonSeries.iiqbf(top, height, xMin, xMax, 0, m_viewXY.xmigm);
                    polygonSeries.xmhzy = true;
                    int boundsIndex = polygonSeries.iiqbn();
                    if (polygonSeries.xmiyi)
                    {
                        // When rdxsh.txfpf is not yfydq, the clip rectangle is set before the
                        // clip-area region is applied; otherwise it is set afterwards. In both
                        // cases it is set before the fill is drawn.
                        bool clipBeforeDrawing = !(rdxsh.txfpf == ryeba.yfydq);
                        if (clipBeforeDrawing)
                        {
                            rdxsi.tdbqn(clipRect);
                        }
                        // With clip areas, the region from csmjc and a white full-size rectangle
                        // region from tdbqj are passed in the order tdbpt, tdbps, tdbpv, tdbpu.
                        // tdbpt is called again after the fill and border.
                        if (polygonSeries.xmiym != null)
                        {
                            ryehh drawingRegion = csmjc(polygonSeries, xMin, xMax, top, height);
                            ryehh modifierRegion = rdxsi.tdbqj(new RectangleRD(0f, 0f, rdxkc, rdxkb), 0.0, ColorRD.White, ColorRD.White, 0.0);
                            rdxsi.tdbpt();
                            rdxsi.tdbps(modifierRegion);
                            rdxsi.tdbpv(drawingRegion);
                            rdxsi.tdbpu();
                        }
                        if (!clipBeforeDrawing)
                        {
                            rdxsi.tdbqn(clipRect);
                        }
                        // The polygon is filled from the screen points xmiyl with a solid brush of
                        // the fill colour. The border is optional and drawn as an open line with
                        // loopShapeAtShortDistance set, and each region is disposed after drawing.
                        if (polygonSeries.xmiyl != null && polygonSeries.xmiyl.Length != 0)
                        {
                            ryehh item = new ryehh(ryehh.rtnby.ftjnp);
                            item.hxshq(polygonSeries.xmiyl);
                            item.kgsky = new System.Drawing.SolidBrush(ExtensionsClass.ToWinFormsColor(polygonSeries.m_fill.xmhzk));
                            rdxsi.tdbpz(item, onlyBorder: true);
                            if (polygonSeries.m_bBorderVisible)
                            {
                                ryehh item2 = rdxsi.tdbqd(polygonSeries.xmiyl, closed: false, polygonSeries.m_lineStyle, loopShapeAtShortDistance: true);
                                rdxsi.tdbpz(item2, onlyBorder: true);
                                item2.Dispose();
                            }
                            item.Dispose();
                        }
                        if (polygonSeries.xmiym != null)
                        {
                            rdxsi.tdbpt();
                        }
                        if (polygonSeries.m_title.m_bVisible)
                        {
                            // The title goes to the auto label locator only when both the title
                            // and the locator allow auto placement and xmiap is not set. Otherwise
                            // it is queued in xmigb.
                            bool bTitleHandled = polygonSeries.m_title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
                            PolygonSeriesTitle polygonSeriesTitle = polygonSeries.m_title;
                            Alignment verticalAlignment = Alignment.Center;
                            Alignment horizontalAlignment = Alignment.Center;
                            PointFloat drawingLocation = new PointFloat(0f, 0f);
                            bool hasOuterBorder = polygonSeriesTitle.m_border.m_style == BorderType.Outer;
                            float borderWidth = (float)polygonSeriesTitle.m_border.m_dWidth;
                            float titleX = 0f;
                            float titleY = 0f;
                            // Horizontal placement uses the series bounds xmiyg[boundsIndex]. Left
                            // and Right are moved inward by an outer border's width, and both
                            // alignments stay Center in every branch. If no mode matches, X stays
                            // 0 before the offset.
                            if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                            {
                                titleX = polygonSeries.xmiyg[boundsIndex].Left;
                                if (hasOuterBorder)
                                {
                                    titleX += borderWidth;
                                }
                            }
                            else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                            {
                                titleX = polygonSeries.xmiyg[boundsIndex].Left + polygonSeries.xmiyg[boundsIndex].Width;
                                if (hasOuterBorder)
                                {
                                    titleX -= borderWidth;
                                }
                            }
                            else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                            {
                                // Center takes the middle of the bounds: Left 100 and Width 60
                                // give 130. CenterOfGravity uses the X of the point xmiyj.
                                titleX = polygonSeries.xmiyg[boundsIndex].Left + polygonSeries.xmiyg[boundsIndex].Width / 2f;
                                horizontalAlignment = Alignment.Center;
                            }
                            else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                            {
                                titleX = polygonSeries.xmiyj.X;
                                horizontalAlignment = Alignment.Center;
                            }
                            // Vertical placement follows the same scheme with Top and Height: Top
                            // and Bottom are moved inward by an outer border, and Center takes the
                            // middle, so Top 50 and Height 40 give 70.
                            if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                            {
                                titleY = polygonSeries.xmiyg[boundsIndex].Top;
                                if (hasOuterBorder)
                                {
                                    titleY += borderWidth;
                                }
                            }
                            else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                            {
                                titleY = polygonSeries.xmiyg[boundsIndex].Top + polygonSeries.xmiyg[boundsIndex].Height;
                                if (hasOuterBorder)
                                {
                                    titleY -= borderWidth;
                                }
                            }
                            else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                            {
                                titleY = polygonSeries.xmiyg[boundsIndex].Top + polygonSeries.xmiyg[boundsIndex].Height / 2f;
                                verticalAlignment = Alignment.Center;
                            }
                            else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                            {
                                titleY = polygonSeries.xmiyj.Y;
                                verticalAlignment = Alignment.Center;
                            }
                            // The user offset is added after alignment, so it shifts the title in
                            // every alignment mode.
                            titleX += (float)polygonSeriesTitle.m_offset.m_iX;
                            titleY += (float)polygonSeriesTitle.m_offset.m_iY;
                            drawingLocation = new PointFloat(titleX, titleY);
                            SharedFont xmhzl = polygonSeriesTitle.xmhzl;
                            // xmioi is measured with the full-size font only when it is empty,
                            // which it is after csmjd resets it. csmjj below may use that
                            // measurement before it is replaced.
                            if (polygonSeriesTitle.xmioi == RectangleRD.Empty)
                            {
                                polygonSeriesTitle.xmioi = rdxnq(polygonSeriesTitle.m_strTitleText, xmhzl);
                            }
                            if (polygonSeriesTitle.xmiap)
                            {
                                drawingLocation = csmjj(polygonSeriesTitle, ref verticalAlignment, ref horizontalAlignment);
                            }
                            // The title is drawn with a font at 90% of the configured size, so a
                            // size of 10 becomes 9. It is stored in xmiok because csmjd reads it
                            // when drawing the shadow copies.
                            SharedFont sharedFont = new SharedFont(xmhzl, xmhzl.Size * 0.9f);
                            polygonSeriesTitle.xmiok = sharedFont;
                            polygonSeriesTitle.xmioi = rdxnq(polygonSeriesTitle.m_strTitleText, sharedFont);
                            BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(polygonSeries, polygonSeriesTitle, polygonSeriesTitle.m_strTitleText, drawingLocation, sharedFont, polygonSeriesTitle.xmhzk, horizontalAlignment, verticalAlignment, polygonSeriesTitle.m_dAngle, ref polygonSeriesTitle.xmioi);
                            batchTextDrawItem.m_rectFTextMeasured = rdxnq(polygonSeriesTitle.m_strTitleText, sharedFont);
                            // The point from cslws is treated as the text centre. With point (200,
                            // 150) and a measured size of 60 x 20, the box is (170, 140, 60, 20).
                            // xmioo keeps it truncated to whole pixels for csmjd's background and
                            // border.
                            PointFloat pointFloat = cslws(batchTextDrawItem, rdxnq);
                            RectangleRD xmioo = new RectangleRD(pointFloat.X - polygonSeriesTitle.xmioi.Width / 2f, pointFloat.Y - polygonSeriesTitle.xmioi.Height / 2f, polygonSeriesTitle.xmioi.Width, polygonSeriesTitle.xmioi.Height);
                            polygonSeriesTitle.xmioo = new RectangleRD((int)xmioo.Left, (int)xmioo.Top, (int)xmioo.Width, (int)xmioo.Height);
                            if (bTitleHandled && !polygonSeriesTitle.xmiap)
                            {
                                m_viewXY.m_autoLabelLocator.gwrua(new ryeds(batchTextDrawItem));
                            }
                            else
                            {
                                m_viewXY.xmigb.Add(batchTextDrawItem);
                            }
                        }
                        else
                        {
                            m_viewXY.m_autoLabelLocator.gwrvu(polygonSeries.m_title);
                        }
                    }
                    else
                    {
                        m_viewXY.m_autoLabelLocator.gwrvu(polygonSeries.m_title);
                    }
                }
            }
        }
        /// <summary>
        /// Builds one region holding a rectangle for each clip area of the series that touches the
        /// visible range. X areas span the whole graph height and Y areas the whole graph width,
        /// each given as two corners (low/top, high/bottom). It returns null when the series has no
        /// clip-area array or no resolved axes, or when the array is empty. If every area is out of
        /// range, the region has an empty point list.
        /// </summary>
        private ryehh csmjc(SeriesBaseXY series, double xMin, double xMax, float segmentTop, float segmentHeight)
        {
            ClipArea[] clipAreas = series.xmiym;
            if (clipAreas == null || series.xmiaq == null || series.xmiar == null)
            {
                return null;
            }
            int count = clipAreas.Length;
            if (count == 0)
            {
                return null;
            }
            // The Y range test uses the Y axis minimum and maximum; the X test uses the xMin and
            // xMax passed in.
            double min = series.xmiar.m_dMinimum;
            double max = series.xmiar.m_dMaximum;
            ryehh region = new ryehh(ryehh.rtnby.ftjno);
            double[] xValues = new double[count * 2];
            double[] yValues = new double[count * 2];
            int xCount = 0;
            int yCount = 0;
            // The bounds lie one pixel outside the graph rectangle on every side, so a clip
            // rectangle fully covers the graph edges.
            float graphTop = m_viewXY.xmigl.Top - 1f;
            float graphBottom = m_viewXY.xmigl.Bottom + 1f;
            float graphLeft = m_viewXY.xmigl.Left - 1f;
            float graphRight = m_viewXY.xmigl.Right + 1f;
            for (int i = 0; i < count; i++)
            {
                double begin = clipAreas[i].Begin;
                double end = clipAreas[i].End;
                ClipDirection clipDirection = clipAreas[i].ClipDirection;
                if (clipDirection == ClipDirection.X)
                {
                    // An area is dropped only when both ends lie on the same side beyond the
                    // range. With xMin 0 and xMax 10, (-5, -1) is dropped but (-5, 3) is kept
                    // because it straddles the edge.
                    if (!(begin < xMin && end < xMin) && !(begin > xMax && end > xMax))
                    {
                        xValues[xCount] = begin;
                        xCount++;
                        xValues[xCount] = end;
                        xCount++;
                    }
                }
                else if (clipDirection == ClipDirection.Y && !(begin < min && end < min) && !(begin > max && end > max))
                {
                    yValues[yCount] = begin;
                    yCount++;
                    yValues[yCount] = end;
                    yCount++;
                }
            }
            float[] xCoords = null;
            float[] yCoords = null;
            // Each kept area adds two values and two corners, so the corner count equals xCount
            // plus yCount.
            PointFloat[] corners = new PointFloat[(xCount + yCount) / 2 * 2];
            int cornerIndex = 0;
            if (xCount > 0)
            {
                // The value array is trimmed when some areas were dropped, so the batch converter
                // sees only kept values.
                if (xCount != count * 2)
                {
                    Array.Resize(ref xValues, xCount);
                }
                // fpfkz converts all kept X values in one call. Each pair is then ordered so low
                // is the smaller coordinate, because a reversed axis can map Begin to the larger
                // pixel, and both go through csmca by reference.
                xCoords = series.xmiaq.fpfkz(xValues, xMin, xMax);
                for (int j = 0; j < xCount; j += 2)
                {
                    float low;
                    float high;
                    if (xCoords[j] < xCoords[j + 1])
                    {
                        low = xCoords[j];
                        high = xCoords[j + 1];
                    }
                    else
                    {
                        low = xCoords[j + 1];
                        high = xCoords[j];
                    }
                    csmca(ref low, ref high);
                    corners[cornerIndex].X = low;
                    corners[cornerIndex++].Y = graphTop;
                    corners[cornerIndex].X = high;
                    corners[cornerIndex++].Y = graphBottom;
                }
            }
            if (yCount > 0)
            {
                if (yCount != count * 2)
                {
                    Array.Resize(ref yValues, yCount);
                }
                // Y values are converted within the segment top and height passed in, so a stacked
                // axis maps them into its own segment rather than the whole graph.
                yCoords = series.xmiar.kwhvp(yValues, segmentTop, segmentHeight, false);
                for (int k = 0; k < yCount; k += 2)
                {
                    float low;
                    float high;
                    if (yCoords[k] < yCoords[k + 1])
                    {
                        low = yCoords[k];
                        high = yCoords[k + 1];
                    }
                    else
                    {
                        low = yCoords[k + 1];
                        high = yCoords[k];
                    }
                    csmca(ref low, ref high);
                    // A Y clip area gives a full-width band whose corners are the two converted Y
                    // values.
                    corners[cornerIndex].X = graphLeft;
                    corners[cornerIndex++].Y = low;
                    corners[cornerIndex].X = graphRight;
                    corners[cornerIndex++].Y = high;
                }
            }
            region.kgskt = new List<PointFloat>(corners);
            region.kgsky = new System.Drawing.SolidBrush(System.Drawing.Color.White);
            return region;
        }
        /// <summary>
        /// Draws one title queued by csmjb. It draws the background and border at xmioo, then sends
        /// any shadow copies and the title itself to rdxsi.tdbql as one batch. It relies on xmioo
        /// and xmiok set by csmjb and on m_objectRelated being a PolygonSeries. Clearing xmioi
        /// afterwards makes the next csmjb pass measure the title again.
        /// </summary>
        private void csmjd(RectangleRD clipRect, BatchTextDrawItem titleItem)
        {
            // Capacity 9 fits the largest case: eight high-contrast copies plus the title.
            List<BatchTextDrawItem> drawItems = new List<BatchTextDrawItem>(9);
            PolygonSeries polygonSeries = titleItem.m_objectRelated as PolygonSeries;
            PointFloat pnLocation = titleItem.m_pnLocation;
            PolygonSeriesTitle polygonSeriesTitle = polygonSeries.m_title;
            Alignment verticalAlignment = titleItem.m_enumVerticalAlign;
            Alignment horizontalAlignment = titleItem.m_enumHorizontalAlign;
            RectangleRD xmioo = polygonSeriesTitle.xmioo;
            float x = pnLocation.X;
            float y = pnLocation.Y;
            SharedFont xmiok = polygonSeriesTitle.xmiok;
            csmjm(xmioo, new PointFloat(0.5f, 0.5f), polygonSeriesTitle.m_fill, fillInsteadOfBorder: false, clipRect, polygonSeriesTitle.m_dAngle, polygonSeriesTitle.m_border.m_style, (float)polygonSeriesTitle.m_border.m_dWidth, polygonSeriesTitle.m_border.xmhze, polygonSeriesTitle.m_border.xmhzf);
            if (polygonSeriesTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                // A drop shadow is a single copy moved by the shadow offset and drawn with the
                // title's own colour field xmhzk.
                PointFloat pnLocation2 = new PointFloat(x + polygonSeriesTitle.m_shadow.m_offset.m_iX, y + polygonSeriesTitle.m_shadow.m_offset.m_iY);
                if (polygonSeriesTitle.xmiap)
                {
                    pnLocation2 = new PointFloat(pnLocation.X + polygonSeriesTitle.m_shadow.m_offset.m_iX, pnLocation.Y + polygonSeriesTitle.m_shadow.m_offset.m_iY);
                }
                RectangleRD antiCollisionBounds = RectangleRD.Empty;
                BatchTextDrawItem item = new BatchTextDrawItem(polygonSeries, polygonSeriesTitle, polygonSeriesTitle.m_strTitleText, pnLocation2, xmiok, polygonSeriesTitle.xmhzk, horizontalAlignment, verticalAlignment, polygonSeriesTitle.m_dAngle, ref antiCollisionBounds);
                item.m_rectFTextMeasured = rdxnq(polygonSeriesTitle.m_strTitleText, xmiok);
                drawItems.Add(item);
            }
            else if (polygonSeriesTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                RectangleRD antiCollisionBounds2 = default(RectangleRD);
                if (polygonSeriesTitle.xmiap)
                {
                    x = pnLocation.X;
                    y = pnLocation.Y;
                }
                // High contrast draws eight copies in the shadow colour xmibw, one at each of the
                // eight pixels around the location. Together they form a one-pixel outline around
                // the glyphs.
                int[] offsetsX = new int[8] { 1, 1, 1, 0, -1, -1, -1, 0 };
                int[] offsetsY = new int[8] { -1, 0, 1, 1, 1, 0, -1, -1 };
                for (int i = 0; i < 8; i++)
                {
                    PointFloat pnLocation3 = new PointFloat(x + (float)offsetsX[i], y + (float)offsetsY[i]);
                    BatchTextDrawItem item2 = new BatchTextDrawItem(polygonSeries, polygonSeriesTitle, polygonSeriesTitle.m_strTitleText, pnLocation3, xmiok, polygonSeriesTitle.m_shadow.xmibw, horizontalAlignment, verticalAlignment, polygonSeriesTitle.m_dAngle, ref antiCollisionBounds2);
                    item2.m_rectFTextMeasured = rdxnq(polygonSeriesTitle.m_strTitleText, xmiok);
                    drawItems.Add(item2);
                }
            }
            // The title item is added after its shadow copies in the batch.
            drawItems.Add(titleItem);
            rdxsi.tdbql(drawItems);
            polygonSeriesTitle.xmioi = RectangleRD.Empty;
        }
        /// <summary>
        /// Renders the line collections bound to axisX whose m_bBehind equals behind. renderIndex 0
        /// or 1 selects which prepared region (xmivs or xmivt) is drawn and which index is passed
        /// to mvjia. Collections whose visible data lie wholly outside the X range or the Y axis
        /// range are skipped. An invalid axis assignment throws ChartException, as in csmjb.
        /// </summary>
        private void csmje(Axes.AxisX axisX, double xMin, double xMax, int renderIndex, RectangleRD clipRect, bool behind, bool reserved)
        {
            int count = ((m_viewXY.m_listLineCollections != null) ? m_viewXY.m_listLineCollections.Count : 0);
            if (count < 1)
            {
                return;
            }
            bool handled = false;
            RectangleRD baseRectangle = new RectangleRD(clipRect.Location, clipRect.Size);
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // The same rdxsh.txfpf test as in csmjb decides whether the clip rectangle is set
            // before or after the clip-area region.
            bool clipBeforeDrawing = !(rdxsh.txfpf == ryeba.yfydq);
            // rdxsm is set through tdbqn before the loop.
            rdxsi.tdbqn(rdxsm);
            for (int i = 0; i < count; i++)
            {
                LineCollection lineCollection = m_viewXY.m_listLineCollections[i];
                if (lineCollection != null)
                {
                    // yspxo runs on every collection before the behind filter. It is called again
                    // below only when an axis is still unresolved.
                    lineCollection.yspxo(m_viewXY);
                }
                if (lineCollection.m_bBehind != behind)
                {
                    continue;
                }
                if (!m_viewXY.bkizp(lineCollection))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(2750), false);
                }
                if (!m_viewXY.bkizq(lineCollection))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(2939), false);
                }
                if (!lineCollection.m_bVisible || lineCollection.m_iAssignXAxisIndex < 0 || lineCollection.m_iAssignYAxisIndex < 0)
                {
                    continue;
                }
                if (lineCollection.xmiaq == null || lineCollection.xmiar == null)
                {
                    lineCollection.yspxo(m_viewXY);
                }
                if (!(lineCollection.xmiaq != axisX) && !handled)
                {
                    AxisY axisY = lineCollection.xmiar;
                    if (axisY != null)
                    {
                        clipRect = baseRectangle;
                        axisY.GetGraphSegmentTopAndHeight(out var top, out var height);
                        // In Stacked or Segmented layout with m_bLimitYToStackSegment, clipping
                        // narrows to the Y axis segment. Unlike csmjb, the float top and height
                        // are not truncated here.
                        if (lineCollection.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            clipRect = new RectangleRD(baseRectangle.Left, top, baseRectangle.Width, height);
                            clipRect.Intersect(baseRectangle);
                        }
                        // A collection highlighted with Blink calls mvjib with the render index,
                        // and rdxjz is incremented once per such collection.
                        if (lineCollection.IsHighlighted() && lineCollection.m_mouseHighlight == Highlight.Blink)
                        {
                            lineCollection.mvjib(renderIndex, false);
                            rdxjz++;
                        }
                        if (renderIndex == 0)
                        {
                            lineCollection.mvjia(xMin, xMax, 0);
                        }
                        else if (renderIndex == 1)
                        {
                            lineCollection.mvjia(xMin, xMax, 1);
                        }
                        bool outOfView = false;
                        // The out-of-view test runs only when the statistics are valid. With xMin
                        // 0 and xMax 10, a VisibleXMin of 12 skips the collection; with invalid
                        // statistics, the collection is always drawn.
                        if (lineCollection.m_stat.StatDataValid && (lineCollection.m_stat.VisibleXMax < xMin || lineCollection.m_stat.VisibleXMin > xMax || lineCollection.m_stat.VisibleYMax < axisY.m_dMinimum || lineCollection.m_stat.VisibleYMin > axisY.m_dMaximum))
                        {
                            outOfView = true;
                        }
                        if (outOfView)
                        {
                            continue;
                        }
                        ryehh region = null;
                        if (renderIndex == 0 && lineCollection.xmivs != null)
                        {
                            region = lineCollection.xmivs;
                        }
                        else if (renderIndex == 1 && lineCollection.xmivt != null)
                        {
                            region = lineCollection.xmivt;
                        }
                        // Nothing is drawn when the region for the chosen render index has not
                        // been prepared.
                        if (region != null)
                        {
                            if (clipBeforeDrawing)
                            {
                                rdxsi.tdbqn(clipRect);
                            }
                            // Clip areas are measured against this collection's own Y axis
                            // segment. The call order is tdbpv then tdbpu before drawing and tdbpw
                            // afterwards, unlike the polygon sequence in csmjb.
                            if (lineCollection.xmiym != null)
                            {
                                lineCollection.xmiar.GetGraphSegmentTopAndHeight(out var top2, out var height2);
                                ryehh region2 = csmjc(lineCollection, xMin, xMax, top2, height2);
                                rdxsi.tdbpv(region2);
                                rdxsi.tdbpu();
                            }
                            if (!clipBeforeDrawing)
                            {
                                rdxsi.tdbqn(clipRect);
                            }
                            rdxsi.tdbpz(region, onlyBorder: true);
                            if (lineCollection.xmiym != null)
                            {
                                rdxsi.tdbpw();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a filled polygon region from points after csmjg has cut out runs lying beyond the
        /// margins, using a solid brush of the fill colour. A null or empty array gives null.
        /// </summary>
        private ryehh csmjf(PointFloat[] points, Fill fill)
        {
            if (points == null || points.Length < 1)
            {
                return null;
            }
            ryehh region = new ryehh(ryehh.rtnby.ftjnp);
            PointFloat[] clippedPoints = csmjg(points);
            region.hxshq(clippedPoints);
            region.kgsky = new System.Drawing.SolidBrush(ExtensionsClass.ToWinFormsColor(fill.xmhzk));
            return region;
        }
        /// <summary>
        /// Walks the points against a rectangle bounded by the left and top margins, rdxkc minus
        /// the right margin and rdxkb minus the bottom margin. A point inside is added. For a point
        /// beyond one edge, the following points beyond the same edge are skipped, and the walk
        /// resumes at the last of them, so only the first and last points of a run remain. For
        /// example, with a left margin of 40 and X values 50, 30, 20, 10, 45, the kept points are
        /// 50, 30 and 10.
        /// </summary>
        private PointFloat[] csmjg(PointFloat[] points)
        {
            int lastIndex = points.Length - 1;
            PointFloat lastPoint = points[lastIndex];
            List<PointFloat> result = new List<PointFloat>(lastIndex + 1);
            int resultCount = 0;
            int marginLeft = m_viewXY.m_iMarginLeft;
            int marginTop = m_viewXY.m_iMarginTop;
            int marginRight = rdxkc - m_viewXY.m_iMarginRight;
            int marginBottom = rdxkb - m_viewXY.m_iMarginBottom;
            bool firstOutside = true;
            // The loop stops before lastIndex, so the point at lastIndex is only ever reached as
            // the next point of an outside run.
            for (int i = 0; i < lastIndex; i++)
            {
                bool skipped = false;
                PointFloat current = points[i];
                int nextIndex = i + 1;
                PointFloat next = points[nextIndex];
                // Edges are tested in the order left, top, right, bottom. A point beyond two edges
                // is handled only by the first one it fails.
                if (current.X < (float)marginLeft)
                {
                    skipped = false;
                    while (next.X < (float)marginLeft && nextIndex < lastIndex)
                    {
                        nextIndex++;
                        next = points[nextIndex];
                        skipped = true;
                    }
                    // Only when the walk meets an outside point before any inside point, lastIndex
                    // is moved back over trailing points beyond the same edge. It is then moved
                    // forward by three and capped at the final index, which shortens the range the
                    // loop visits.
                    if (firstOutside)
                    {
                        bool movedBack = false;
                        while (lastPoint.X < (float)marginLeft && 0 < lastIndex)
                        {
                            lastPoint = points[lastIndex--];
                            movedBack = true;
                        }
                        if (movedBack)
                        {
                            lastIndex += 3;
                        }
                        if (points.Length <= lastIndex)
                        {
                            lastIndex = points.Length - 1;
                        }
                        firstOutside = false;
                    }
                }
                else if (current.Y < (float)marginTop)
                {
                    skipped = false;
                    while (next.Y < (float)marginTop && nextIndex < lastIndex)
                    {
                        nextIndex++;
                        next = points[nextIndex];
                        skipped = true;
                    }
                    if (firstOutside)
                    {
                        bool movedBack = false;
                        while (lastPoint.Y < (float)marginTop && 0 < lastIndex)
                        {
                            lastPoint = points[lastIndex--];
                            movedBack = true;
                        }
                        if (movedBack)
                        {
                            lastIndex += 3;
                        }
                        if (points.Length <= lastIndex)
                        {
                            lastIndex = points.Length - 1;
                        }
                        firstOutside = false;
                    }
                }
                else if ((float)marginRight < current.X)
                {
                    skipped = false;
                    while ((float)marginRight < next.X && nextIndex < lastIndex)
                    {
                        nextIndex++;
                        next = points[nextIndex];
                        skipped = true;
                    }
                    if (firstOutside)
                    {
                        bool movedBack = false;
                        while ((float)marginRight < lastPoint.X && 0 < lastIndex)
                        {
                            lastPoint = points[lastIndex--];
                            movedBack = true;
                        }
                        if (movedBack)
                        {
                            lastIndex += 3;
                        }
                        if (points.Length <= lastIndex)
                        {
                            lastIndex = points.Length - 1;
                        }
                        firstOutside = false;
                    }
                }
                else if ((float)marginBottom < current.Y)
                {
                    skipped = false;
                    while ((float)marginBottom < next.Y && nextIndex < lastIndex)
                    {
                        nextIndex++;
                        next = points[nextIndex];
                        skipped = true;
                    }
                    if (firstOutside)
                    {
                        bool movedBack = false;
                        while ((float)marginBottom < lastPoint.Y && 0 < lastIndex)
                        {
                            lastPoint = points[lastIndex--];
                            movedBack = true;
                        }
                        if (movedBack)
                        {
                            lastIndex += 3;
                        }
                        if (points.Length <= lastIndex)
                        {
                            lastIndex = points.Length - 1;
                        }
                        firstOutside = false;
                    }
                }
                else
                {
                    // Adding an inside point also clears firstOutside, so the trailing-point
                    // adjustment can only happen before the first inside point.
                    if (resultCount == 0 || (resultCount > 0 && (result[resultCount - 1].X != current.X || result[resultCount - 1].Y != current.Y)))
                    {
                        result.Add(current);
                    }
                    firstOutside = false;
                    continue;
                }
                // The skip loop stops on the first point not beyond the edge, so stepping back one
                // leaves nextIndex on the last point of the run.
                if (skipped)
                {
                    nextIndex--;
                }
                if (i != nextIndex)
                {
                    if (resultCount == 0 || (resultCount > 0 && (result[resultCount - 1].X != current.X || result[resultCount - 1].Y != current.Y)))
                    {
                        result.Add(current);
                    }
                    if (resultCount > 0 && (result[resultCount - 1].X != points[nextIndex].X || result[resultCount - 1].Y != points[nextIndex].Y))
                    {
                        result.Add(points[nextIndex]);
                    }
                    // Setting i to nextIndex minus one makes the next iteration start at the run's
                    // last point, which is then added as the run's end.
                    i = nextIndex - 1;
                }
            }
            return result.ToArray();
        }
    }
    #endregion
}
