/*
 * Draws several parts of an XY chart view for one X axis: the marks at scale breaks, the X axis
 * titles, polygon series with their titles, and line collections. Polygon points can also be
 * trimmed to the margin rectangle and turned into a filled shape. khsbf and khsbi walk the view's
 * series lists. They skip series that belong to another axis, layer or pass, and throw
 * ChartException when a series fails the axis checks. Both build a stencil shape with khsbg when a
 * series has clip areas. Titles are not drawn where they are placed: khsbe and khsbf turn them
 * into BatchTextDrawItem entries in a caller list, in m_viewXY.qqfla, or in the auto label
 * locator, and khsbh renders one such polygon title item with its background and shadows. Clipping
 * is set through dsvhe.oawks.
 */
using Arction.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws the mark for one scale break of an X axis. With no segment, the break spans from
        /// the view's left edge (or right edge when reversed) to the pixel of the break's m_dEnd.
        /// With a segment, the break starts at the segment's right edge (or ends at its left edge
        /// when reversed) and is m_dGap pixels wide. Fill draws a rectangle, the two diagonal
        /// styles draw clipped slanted lines, PaintBackground draws nothing here, and any other
        /// style posts an informational message.
        /// </summary>
        void khsbd(Axes.AxisX axis, eexgc segment, Axes.ScaleBreak scaleBreak)
        {
            // The diagonal lines are laid out over the full height of the qqflk rectangle, from
            // its top to its bottom.
            float ySegmentTop = (float)m_viewXY.qqflk.Y;
            float ySegmentBottom = (float)m_viewXY.qqflk.Bottom;
            float dBreakLeftPixel = 0;
            float dBreakRightPixel = 0;
            // This is the starting width. It is replaced when there is no segment, and trimmed by
            // one pixel in the non-reversed segment case.
            float dGapWidth = (float)scaleBreak.m_dGap;
            if (segment == null)
            {
                if (axis.m_bReversed)
                {
                    // Reversed case, for example: qqflk.Right 500 and m_dEnd mapping to pixel 420
                    // give right 499, width 79 and left 420.
                    dBreakRightPixel = m_viewXY.qqflk.Right - 1;
                    dGapWidth = (float)(dBreakRightPixel - axis.mhwpr(scaleBreak.m_dEnd, false, null));
                    dBreakLeftPixel = dBreakRightPixel - dGapWidth;
                }
                else
                {
                    // Non-reversed case, for example: qqflk.X 50 and m_dEnd mapping to pixel 130
                    // give left 50, width 80 and right 130.
                    dBreakLeftPixel = m_viewXY.qqflk.X;
                    dGapWidth = (float)(axis.mhwpr(scaleBreak.m_dEnd, false, null) - dBreakLeftPixel);
                    dBreakRightPixel = dBreakLeftPixel + dGapWidth;
                }
            }
            else
            {
                if (axis.m_bReversed)
                {
                    // When the axis is reversed, the break sits just left of the segment and keeps
                    // the full m_dGap width.
                    dBreakLeftPixel = segment.acfol.Left - dGapWidth;
                    dBreakRightPixel = segment.acfol.Left;
                }
                else
                {
                    dBreakLeftPixel = segment.acfol.Right;
                    // Only the non-reversed case loses a pixel. For example, m_dGap 10 at segment
                    // right edge 300 gives a span from 300 to 309.
                    --dGapWidth;
                    dBreakRightPixel = dBreakLeftPixel + dGapWidth;
                }
            }

            // The rectangle spans the break width and the qqflk height minus one.
            if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
            {
                // filled area
                RectangleRD rdGapRectanglePx = new RectangleRD();
                rdGapRectanglePx.X = dBreakLeftPixel;
                rdGapRectanglePx.Width = dGapWidth;
                rdGapRectanglePx.Y = m_viewXY.qqflk.Y;
                rdGapRectanglePx.Height = m_viewXY.qqflk.Height - 1;
                // Nothing is drawn when the width is zero or negative, for example when m_dEnd
                // maps to a pixel at or left of the view's left edge.
                if (0 < rdGapRectanglePx.Width)
                {
                    khsbw(rdGapRectanglePx, scaleBreak.m_fill, true);
                }
            }
            else if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
            {
                // Draw diagonal lines
                float dDLinesSpacing = (float)scaleBreak.m_dDiagonalLineSpacing;
                // Line starts begin m_dGap pixels above the segment top, so the slanted lines
                // already cover the band's top corner. The count truncates. For example, top 50,
                // bottom 350, gap 10 (dY 40) and spacing 20 give (310/20 + 1) = 16.5, so 16 lines
                // and 32 points.
                float dY = (float)(ySegmentTop - scaleBreak.m_dGap);
                PointFloat[] ppfLines = new PointFloat[(int)((ySegmentBottom - dY) / dDLinesSpacing + 1f) * 2];
                // For upward lines, each start point moves down by the gap width so that the line
                // rises across the break. For example, dY 40 with width 9 gives a first line from
                // (left, 49) to (right, 40).
                if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
                    dY += dGapWidth;
                // Points are stored in pairs: an even index is the left end and the following odd
                // index is the right end of the same line, offset vertically by the gap width.
                for (int i = 0; i < ppfLines.Length / 2; i++)
                {
                    ppfLines[i * 2].X = dBreakLeftPixel;
                    ppfLines[i * 2].Y = dY;
                    ppfLines[i * 2 + 1].X = dBreakRightPixel;
                    if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
                        ppfLines[i * 2 + 1].Y = dY + dGapWidth;
                    else
                        ppfLines[i * 2 + 1].Y = dY - dGapWidth;
                    dY += dDLinesSpacing;
                }
                // One line graph holds all pairs and uses the break's m_lineStyle width, pattern,
                // pattern scale and anti-aliasing.
                eexkt graph = dsvhe.oawkj(ppfLines, true, (float)scaleBreak.m_lineStyle.m_dWidth,
                    scaleBreak.m_lineStyle.m_enumPattern, scaleBreak.m_lineStyle.m_iPatternScale, scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.qqfep, scaleBreak.m_lineStyle.qqfeq, false, false);
                // The span is clamped to the view rectangle before it becomes the clip, so a break
                // near an edge cannot clip outside the view. If nothing remains, the lines are not
                // drawn.
                if (m_viewXY.qqflk.Right < dBreakRightPixel)
                    dBreakRightPixel = m_viewXY.qqflk.Right;
                if (dBreakLeftPixel < m_viewXY.qqflk.Left)
                    dBreakLeftPixel = m_viewXY.qqflk.Left;

                if (dBreakLeftPixel < dBreakRightPixel)
                {
                    // The previous clip is saved and restored after drawing, so later drawing is
                    // not limited to the break band.
                    RectangleRD rdPrevClipRect = dsvhe.oawkr();
                    dsvhe.oawks(new RectangleRD(dBreakLeftPixel, ySegmentTop, dBreakRightPixel - dBreakLeftPixel, ySegmentBottom - ySegmentTop - 1));
                    dsvhe.oawke(graph, true);
                    graph.Dispose();
                    dsvhe.oawks(rdPrevClipRect);
                }

            }
            else if (scaleBreak.m_style != AxisRangeGapStyle.PaintBackground)
            {
                // Styles other than Fill, the two diagonals and PaintBackground are reported with
                // the style name formatted into a message text from eexkz.snhnm. Nothing is drawn.
                khrnr(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format(eexkz.snhnm(55148), scaleBreak.m_style), "", false, null);
            }
        }
        /// <summary>
        /// Builds the text item for an X axis title, appends the title's shadow items and then the
        /// item to listTextItems, and returns the item. Vertical placement is relative to
        /// fAxisPosition: Bottom lies m_iDistanceFromAxis+1 pixels past it with Far alignment,
        /// Center sits on it, and any other value lies the same distance before it with Near
        /// alignment. With applyBorderOffset and an Outer border, the anchor moves a further border
        /// width away from the axis, or inward from the margin edge for Left and Right.
        /// </summary>
        BatchTextDrawItem khsbe(Axes.AxisX axis, Titles.AxisXTitle title, float fAxisPosition, ref List<BatchTextDrawItem> listTextItems, bool applyBorderOffset = false)
        {
            // Horizontal
            int iRef1;
            Alignment enumAlignVerticalOfText = Alignment.Center;
            Alignment enumAlignHorizontalOfText = Alignment.Center;
            // Vertical
            float iTitleVerticalPlacementFromGraphIRef;
            if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
                iTitleVerticalPlacementFromGraphIRef = fAxisPosition + title.m_iDistanceFromAxis + 1;
                enumAlignVerticalOfText = Alignment.Far;
                if (applyBorderOffset && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    iTitleVerticalPlacementFromGraphIRef += (float)title.m_border.m_dWidth;
            }
            else if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
            {
                iTitleVerticalPlacementFromGraphIRef = fAxisPosition;
                enumAlignVerticalOfText = Alignment.Center;
            }
            else
            {
                iTitleVerticalPlacementFromGraphIRef = fAxisPosition - title.m_iDistanceFromAxis - 1;
                enumAlignVerticalOfText = Alignment.Near;
                if (applyBorderOffset && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    iTitleVerticalPlacementFromGraphIRef -= (float)title.m_border.m_dWidth;
            }

            // Horizontal
            if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
            {
                iRef1 = m_viewXY.m_iMarginLeft + 1;
                enumAlignHorizontalOfText = Alignment.Far;
                if (applyBorderOffset && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    iRef1 += (int)title.m_border.m_dWidth;
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
            {
                // The midpoint between the left margin and the control width minus the right
                // margin, using integer division. For example, margins 60 and 40 with dsuza 800
                // give (60 + 800 - 40) / 2 = 410.
                iRef1 = (m_viewXY.m_iMarginLeft + dsuza - m_viewXY.m_iMarginRight) / 2;
                enumAlignHorizontalOfText = Alignment.Center;
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
            {
                // Right and Left alignment stay one pixel inside the margin edges, and the text is
                // aligned away from that edge.
                iRef1 = dsuza - m_viewXY.m_iMarginRight - 1;
                enumAlignHorizontalOfText = Alignment.Near;
                if (applyBorderOffset && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    iRef1 -= (int)title.m_border.m_dWidth;
            }
            else
            {
                // title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.AlignToAxisValue
                iRef1 = (int)axis.ValueToCoord(title.m_dAlignToValue, true);
                enumAlignHorizontalOfText = Alignment.Center;
            }
            // X keeps the integer anchor. Y is rounded by adding 0.5 and truncating, so 412.6
            // becomes 413.
            PointFloat pfTextealignpos = new PointFloat(iRef1, (int)(iTitleVerticalPlacementFromGraphIRef + 0.5f));
            
            // When qqffk is set, khsbn supplies the position and may change both alignments,
            // replacing everything computed above.
            if(title.qqffk)
            {
                pfTextealignpos = khsbn(title, ref enumAlignVerticalOfText, ref enumAlignHorizontalOfText);
            }

            BatchTextDrawItem bDraw = new BatchTextDrawItem(title, title, title.m_strTitleText, pfTextealignpos, title.qqfeg,
                title.qqfef, enumAlignHorizontalOfText, enumAlignVerticalOfText, title.m_dAngle, ref title.qqfth);

            // Only the title held in m_viewXY.qqfiv.qftdl, and only when its mouse highlight is
            // not None, gets the color from khrvq instead of its own.
            if (title == m_viewXY.qqfiv.qftdl && title.m_mouseHighlight != Highlight.None)
                bDraw.m_color = khrvq(title);

            // The measured text rectangle uses the title's own font qqfeg.
            bDraw.m_rectFTextMeasured = dsvcm(title.m_strTitleText, title.qqfeg);

            // The shadow items are appended ahead of the title item, so they come before it in the
            // list.
            listTextItems.AddRange(title.m_shadow.aqajm(bDraw));
            listTextItems.Add(bDraw);   // Store Title for deferred rendering
            return bDraw;
        }
        /// <summary>
        /// Draws the polygon series bound to this X axis for one layer and queues their titles.
        /// Series with m_bBehind are handled only when layer is eexei.ovtwj, and all others only
        /// for any other layer. m_viewXY.qqfla is cleared only on the ovtwj call, so the titles
        /// queued by both layer calls build up until the next ovtwj call.
        /// </summary>
        void khsbf(Axes.AxisX axis, eexei layer, double dMinX, double dMaxX, int iPass, RectangleRD rdGraphArea)
        {
            if (layer == eexei.ovtwj)
            {
                m_viewXY.qqfla.Clear();
            }

            // A null series list counts as empty. The method then returns after the clear, having
            // drawn nothing.
            int iPolygonSeries = m_viewXY.m_listPolygonSeries != null ? m_viewXY.m_listPolygonSeries.Count : 0;
            if (iPolygonSeries < 1)
            {
                return;
            }

            RectangleRD rdSegmentAxisY = new RectangleRD(rdGraphArea.Location, rdGraphArea.Size);
            // The layout defaults to Layered when the view has no axis layout, which turns off
            // segment limiting below.
            YAxesLayout e_axesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                e_axesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            
            for (int i = 0; i < iPolygonSeries; i++)
            {
                // Only series whose X and Y assign indices are both zero or more are processed.
                // Others are passed over without any call to the label locator.
                Arction.WinForms.Charting.SeriesXY.PolygonSeries polySerie = m_viewXY.m_listPolygonSeries[i];

                // Automatic assignment to X and Y axis (default values are -1, -1)
                if((polySerie.m_iAssignXAxisIndex >= 0) && (polySerie.m_iAssignYAxisIndex >= 0))
                {
                    // If qqhfh reports false, ylogk is called with the view first. The two axis
                    // checks that follow then throw ChartException, which stops the loop for all
                    // later series as well.
                    if (!polySerie.qqhfh(m_viewXY))
                    {
                        polySerie.ylogk(m_viewXY);
                    }
                    if (!m_viewXY.lfmzi(polySerie))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(54970), false);
                    }
                    if (!m_viewXY.lfmzj(polySerie))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(55036), false);
                    }

                    // A series whose qqffl or qqffm is still null after this is skipped.
                    if (polySerie.qqffl == null || polySerie.qqffm == null)
                    {
                        continue;
                    }
                    if ((layer == eexei.ovtwj && !polySerie.m_bBehind) || (layer != eexei.ovtwj && polySerie.m_bBehind))
                    {
                        continue;
                    }
                    if (!polySerie.m_bVisible)
                    {
                        // A hidden series passes its title to m_autoLabelLocator.sqpwv. Every path
                        // that does not queue a title ends with this same call.
                        m_viewXY.m_autoLabelLocator.sqpwv(polySerie.m_title);
                        continue;
                    }
                    // Check if XAxis is reversed. If so then reverse the data...
                    bool isXAxisReversed = false;
                    // qqhfq fills isXAxisReversed. When it is true, the series is drawn even when
                    // its X axis is not the axis passed in.
                    polySerie.qqhfq(ref isXAxisReversed);

                    // Get ranges
                    if ((polySerie.qqffl == axis) || isXAxisReversed)
                    {

                        // Get a y axis
                        Axes.AxisY axisY = polySerie.qqffm;

                        // The clip defaults to the whole graph area. With m_bLimitYToStackSegment
                        // in a Stacked or Segmented layout, it narrows to the Y axis's segment
                        // band, truncated to whole pixels. For example, segment top 240.7 and
                        // height 200.2 give a band from 240 of height 200, which is then
                        // intersected with the graph area.
                        RectangleRD rdGraph = rdSegmentAxisY;
                        float ySegmentTop, ySegmentHeight;
                        axisY.GetGraphSegmentTopAndHeight(out ySegmentTop, out ySegmentHeight);
                        #region m_bLimitYToStackSegment
                        if (polySerie.m_bLimitYToStackSegment)
                        {
                            if (e_axesLayout == YAxesLayout.Stacked || e_axesLayout == YAxesLayout.Segmented)
                            {
                                rdGraph = new RectangleRD(rdSegmentAxisY.Left, (int)ySegmentTop, rdSegmentAxisY.Width,
                                    (int)ySegmentHeight);
                                rdGraph.Intersect(rdSegmentAxisY);
                            }
                        }
                        #endregion

                        // Draw series
                        polySerie.mbxue(ySegmentTop, ySegmentHeight, dMinX, dMaxX, 0, m_viewXY.qqfll);
                        polySerie.qqfet = true;

                        // The returned index selects the qqgde rectangle used to place the title,
                        // so it must be a valid index whenever the title is visible.
                        int iTriangleToShowTitle = polySerie.mbxum();
                        // When qqgdg is false, nothing is drawn and only the title goes to the
                        // locator.
                        if (polySerie.qqgdg)
                        {
                            // The two stencil cases differ only in whether the rdGraph clip is set
                            // before or after the stencil block.
                            bool supportsStencil = dsvhd.fvyjy != eexem.ovuwo;
                            if (supportsStencil)
                            {
                                // Set current clipping
                                dsvhe.oawks(rdGraph);
                            }

                            eexkt drawnArea = null;

                            #region Create fill area stencil
                            // With clip areas, khsbg builds their shape. A rectangle graph
                            // covering the whole control (dsuza by dsuyz) is made. The calls then
                            // go in this order: oawjy, oawjx with the full rectangle, oawka with
                            // the clip shape, and oawjz. oawjy is called again after the fill.
                            if (polySerie.qqgdk != null)
                            {
                                drawnArea = khsbg(polySerie, dMinX, dMaxX, ySegmentTop, ySegmentHeight);
                                eexkt eexGraph = dsvhe.oawko(new RectangleRD(0, 0, dsuza, dsuyz), 0, ColorRD.White, ColorRD.White, 0);
                                dsvhe.oawjy();
                                dsvhe.oawjx(eexGraph);
                                dsvhe.oawka(drawnArea);
                                dsvhe.oawjz();
                            }
                            #endregion

                            if (!supportsStencil)
                            {
                                // Set current clipping.
                                dsvhe.oawks(rdGraph);
                            }

                            // Draw triangulated series (fill)...
                            if (polySerie.qqgdj != null && polySerie.qqgdj.Length > 0)
                            {
                                // The fill uses the triangulated points qqgdj with a solid brush
                                // of m_fill.qqfef. The border, if visible, uses the same points
                                // with m_lineStyle. Both graphs are disposed right after drawing.
                                eexkt eexGraph = new eexkt(eexkt.gquub.ywqyk);
                                eexGraph.ihopb(polySerie.qqgdj);
                                eexGraph.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(polySerie.m_fill.qqfef));
                                dsvhe.oawke(eexGraph, true);

                                // Set border to the poly area...
                                if (polySerie.m_bBorderVisible)
                                {
                                    eexkt eexGraph2 = dsvhe.oawki(polySerie.qqgdj, false, polySerie.m_lineStyle, true);
                                    dsvhe.oawke(eexGraph2, true);
                                    eexGraph2.Dispose();
                                }
                                eexGraph.Dispose();
                            }


                            if (polySerie.qqgdk != null)
                            {
                                // After drawing series
                                dsvhe.oawjy();
                            }


                            // Draw series title
                            if (polySerie.m_title.m_bVisible)
                            {
                                // Title
                                bool autoPlaceMe = polySerie.m_title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
                                // The title anchor comes from the qqgde rectangle at the chosen
                                // index, or from the point qqgdh for CenterOfGravity. Both text
                                // alignments stay Center in every branch.
                                Titles.PolygonSeriesTitle polyTitle = polySerie.m_title;

                                // Horizontal
                                Alignment enumAlignVerticalOfText = Alignment.Center;
                                Alignment enumAlignHorizontalOfText = Alignment.Center;
                                PointFloat pfTextLocationRef = new PointFloat(0, 0);

                                bool isBorderOuterStyle = polyTitle.m_border.m_style == BorderType.Outer;
                                float dBorderOuterWidth = (float)polyTitle.m_border.m_dWidth;

                                #region Horizontal
                                float polyTitlePositionAtGraphX = 0;
                                float polyTitlePositionAtGraphY = 0;
                                if (polySerie.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                                {
                                    // For edge alignments with an Outer border, the anchor moves
                                    // inward by the border width. For example, Left 100, width 60,
                                    // Right alignment and border width 2 give X 158. An offset of
                                    // 5 then gives 163.
                                    polyTitlePositionAtGraphX = polySerie.qqgde[iTriangleToShowTitle].Left;
                                    if (isBorderOuterStyle)
                                        polyTitlePositionAtGraphX += dBorderOuterWidth;
                                }
                                else if (polySerie.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                                {
                                    polyTitlePositionAtGraphX = polySerie.qqgde[iTriangleToShowTitle].Left + polySerie.qqgde[iTriangleToShowTitle].Width;
                                    if (isBorderOuterStyle)
                                        polyTitlePositionAtGraphX -= dBorderOuterWidth;
                                }
                                else if (polySerie.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                                {
                                    polyTitlePositionAtGraphX = polySerie.qqgde[iTriangleToShowTitle].Left + (polySerie.qqgde[iTriangleToShowTitle].Width) / 2;
                                    enumAlignHorizontalOfText = Alignment.Center;
                                }
                                else if (polySerie.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                                {
                                    polyTitlePositionAtGraphX = polySerie.qqgdh.X;
                                    enumAlignHorizontalOfText = Alignment.Center;
                                }
                                #endregion
                                #region Vertical
                                if (polySerie.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                                {
                                    polyTitlePositionAtGraphY = polySerie.qqgde[iTriangleToShowTitle].Top;
                                    if (isBorderOuterStyle)
                                        polyTitlePositionAtGraphY += dBorderOuterWidth;
                                }
                                else if (polySerie.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                                {
                                    polyTitlePositionAtGraphY = polySerie.qqgde[iTriangleToShowTitle].Top + polySerie.qqgde[iTriangleToShowTitle].Height;
                                    if (isBorderOuterStyle)
                                        polyTitlePositionAtGraphY -= dBorderOuterWidth;
                                }
                                else if (polySerie.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                                {
                                    polyTitlePositionAtGraphY = polySerie.qqgde[iTriangleToShowTitle].Top + (polySerie.qqgde[iTriangleToShowTitle].Height) / 2;
                                    enumAlignVerticalOfText = Alignment.Center;
                                }
                                else if (polySerie.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                                {
                                    polyTitlePositionAtGraphY = polySerie.qqgdh.Y;
                                    enumAlignVerticalOfText = Alignment.Center;
                                }
                                #endregion
                                // The title offset applies in all alignment cases. A later khsbn
                                // result replaces the sum.
                                polyTitlePositionAtGraphX += polyTitle.m_offset.m_iX;
                                polyTitlePositionAtGraphY += polyTitle.m_offset.m_iY;


                                pfTextLocationRef = new PointFloat(polyTitlePositionAtGraphX, polyTitlePositionAtGraphY);


                                SharedFont fontInUse = polyTitle.qqfeg;
                                // The rectangle qqfth is measured only when empty. It is measured
                                // again below with the smaller font.
                                if(polyTitle.qqfth == RectangleRD.Empty)
                                {
                                    polyTitle.qqfth = dsvcm(polyTitle.m_strTitleText, fontInUse);
                                }

                                if (polyTitle.qqffk)
                                {
                                    pfTextLocationRef = khsbn(polyTitle, ref enumAlignVerticalOfText, ref enumAlignHorizontalOfText);
                                }

                                // Set new font that axis title uses.
                                SharedFont fontSetTo = new SharedFont(fontInUse, fontInUse.Size * 0.9f);
                                
                                // Calculate area used
                                polyTitle.qqftj = fontSetTo;
                                polyTitle.qqfth = dsvcm(polyTitle.m_strTitleText, fontSetTo);


                                BatchTextDrawItem titleDrawData = new BatchTextDrawItem(polySerie, polyTitle, polyTitle.m_strTitleText, pfTextLocationRef, fontSetTo,
                                    polyTitle.qqfef, enumAlignHorizontalOfText, enumAlignVerticalOfText, polyTitle.m_dAngle, ref polyTitle.qqfth);

                                titleDrawData.m_rectFTextMeasured = dsvcm(polyTitle.m_strTitleText, fontSetTo);

                                // khroz gives the item's graph position. qqftn is the measured
                                // rectangle centered there, truncated to integers. For example,
                                // position (200, 150) and size 41x13 give (179, 143, 41, 13).
                                PointFloat graphPosition = khroz(titleDrawData, dsvcm);

                                RectangleRD rectTitlePositionInGraph = new RectangleRD(
                                    graphPosition.X - polyTitle.qqfth.Width / 2,
                                    graphPosition.Y - polyTitle.qqfth.Height / 2,
                                    polyTitle.qqfth.Width, polyTitle.qqfth.Height);

                                polyTitle.qqftn = new RectangleRD(
                                    (int)rectTitlePositionInGraph.Left,
                                    (int)rectTitlePositionInGraph.Top,
                                    (int)rectTitlePositionInGraph.Width,
                                    (int)rectTitlePositionInGraph.Height);


                                // Only titles with both their own and the locator's auto placement
                                // enabled, and without qqffk, go to the locator, wrapped in eexhe.
                                // All others are added straight to m_viewXY.qqfla.
                                if (autoPlaceMe && !polyTitle.qqffk)
                                    m_viewXY.m_autoLabelLocator.sqpvb(new eexhe(titleDrawData));
                                else
                                    m_viewXY.qqfla.Add(titleDrawData);
                            }
                            else
                            {
                                m_viewXY.m_autoLabelLocator.sqpwv(polySerie.m_title);
                            }
                        }
                        else
                        {
                            m_viewXY.m_autoLabelLocator.sqpwv(polySerie.m_title);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the stencil shape for a series' clip areas as a point list with a white brush. It
        /// returns null when the series has no clip areas, an empty array, or no assigned axes.
        /// Each kept X area becomes a band over the full view height, and each kept Y area becomes
        /// a band over the full view width. Each band is stored as two points, its first and
        /// opposite corners, with both corners one pixel beyond the view edges.
        /// </summary>
        eexkt khsbg(Arction.WinForms.Charting.SeriesXY.SeriesBaseXY series, double dMinX, double dMaxX, float fSegmentTop, float fSegmentHeight)
        {
            ClipArea[] clipAreas = series.qqgdk;
            if(clipAreas == null || series.qqffl == null || series.qqffm == null)
            {
                return null;
            }
            int iClipAreaCount = clipAreas.Length;
            if(iClipAreaCount == 0)
            {
                return null;
            }
            Axes.AxisX axisX = series.qqffl;
            Axes.AxisY axisY = series.qqffm;
            // Y areas are tested against the Y axis's own minimum and maximum, while X areas are
            // tested against the dMinX and dMaxX passed in.
            double dMinY = axisY.m_dMinimum;
            double dMaxY = axisY.m_dMaximum;

            eexkt graph = new eexkt(eexkt.gquub.ywqyj);

            double[] xValues = new double[iClipAreaCount * 2];
            double[] yValues = new double[iClipAreaCount * 2];
            int iXCount = 0;
            int iYCount = 0;
            float fTop = m_viewXY.qqflk.Top - 1f;
            float fBottom = m_viewXY.qqflk.Bottom + 1f;
            float fLeft = m_viewXY.qqflk.Left - 1f;
            float fRight = m_viewXY.qqflk.Right + 1f;
            for(int i = 0; i < iClipAreaCount; i++)
            {
                double dVal0 = clipAreas[i].Begin;
                double dVal1 = clipAreas[i].End;
                ClipDirection direction = clipAreas[i].ClipDirection;
                if(direction == ClipDirection.X)
                {
                    // An area is dropped only when both ends lie below the minimum or both lie
                    // above the maximum. With range 0..100: (-20, -5) is dropped, (-20, 30) is
                    // kept, (110, 150) is dropped, and (-10, 200) is kept.
                    if((!(dVal0 < dMinX) || !(dVal1 < dMinX)) && (!(dVal0 > dMaxX) || !(dVal1 > dMaxX)))
                    {
                        xValues[iXCount++] = dVal0;
                        xValues[iXCount++] = dVal1;
                    }
                }
                else if(direction == ClipDirection.Y)
                {
                    if((!(dVal0 < dMinY) || !(dVal1 < dMinY)) && (!(dVal0 > dMaxY) || !(dVal1 > dMaxY)))
                    {
                        yValues[iYCount++] = dVal0;
                        yValues[iYCount++] = dVal1;
                    }
                }
            }
            float[] xCoords = null;
            float[] yCoords = null;
            int iIndex;
            // Both counts are always even, so this size equals their sum and holds two points per
            // kept area.
            PointFloat[] points = new PointFloat[(iXCount + iYCount) / 2 * 2];
            int iPoint = 0;

            if(iXCount > 0)
            {
                float val;
                float val2;

                // The value arrays are trimmed to the entries actually filled, so only kept values
                // are converted to pixels.
                if(iXCount != iClipAreaCount * 2)
                {
                    Array.Resize<double>(ref xValues, iXCount);
                }
                // X values are converted with the current X range, and Y values below with the
                // series' segment top and height.
                xCoords = axisX.mhwpv(xValues, dMinX, dMaxX);
                iIndex = 0;
                while(iIndex < iXCount)
                {
                    // Pixel ends can arrive in either order, for example on a reversed axis. Each
                    // pair is sorted, so 300 and 120 become 120 and 300, before khrue adjusts the
                    // pair.
                    if(xCoords[iIndex] < xCoords[iIndex + 1])
                    {
                        val = xCoords[iIndex];
                        val2 = xCoords[iIndex + 1];
                    }
                    else
                    {
                        val = xCoords[iIndex + 1];
                        val2 = xCoords[iIndex];
                    }
                    PointFloat pointFloat = new PointFloat();
                    PointFloat pointFloat2 = new PointFloat();

                    khrue(ref val, ref val2);
                    pointFloat.X = val;
                    // An X band runs from one pixel above the view to one pixel below it.
                    pointFloat.Y = fTop;
                    pointFloat2.X = val2;
                    pointFloat2.Y = fBottom;

                    points[iPoint++] = pointFloat;
                    points[iPoint++] = pointFloat2;
                    iIndex += 2;
                }
            }
            if(iYCount > 0)
            {
                float dValue;
                float dValue2;
                if(iYCount != iClipAreaCount * 2)
                {
                    Array.Resize<double>(ref yValues, iYCount);
                }
                yCoords = axisY.egjfh(yValues, fSegmentTop, fSegmentHeight, false);
                iIndex = 0;
                while(iIndex < iYCount)
                {
                    if(yCoords[iIndex] < yCoords[iIndex + 1])
                    {
                        dValue = yCoords[iIndex];
                        dValue2 = yCoords[iIndex + 1];
                    }
                    else
                    {
                        dValue = yCoords[iIndex + 1];
                        dValue2 = yCoords[iIndex];
                    }
                    PointFloat pointFloat = new PointFloat();
                    PointFloat pointFloat2 = new PointFloat();

                    khrue(ref dValue, ref dValue2);
                    // A Y band runs from one pixel left of the view to one pixel right of it.
                    pointFloat.X = fLeft;
                    pointFloat.Y = dValue;
                    pointFloat2.X = fRight;
                    pointFloat2.Y = dValue2;

                    points[iPoint++] = pointFloat;
                    points[iPoint++] = pointFloat2;
                    iIndex += 2;
                }
            }
            graph.bywag = new List<PointFloat>(points);
            graph.bywal = new SolidBrush(System.Drawing.Color.White);
            return graph;
        }
        
        
        /// <summary>
        /// Renders one polygon title item queued by khsbf. Font, rectangle, fill, border and shadow
        /// come from the series' PolygonSeriesTitle, read through the item's m_objectRelated. The
        /// background is drawn first, then every shadow item and the title item go into one list
        /// drawn by a single oawkq call, with the title last. The capacity of 9 fits eight outline
        /// copies plus the title.
        /// </summary>
        void khsbh(RectangleRD rdClip, BatchTextDrawItem titleItem)
        {
            List<BatchTextDrawItem> list = new List<BatchTextDrawItem>(9);

            SeriesXY.PolygonSeries polySeries = titleItem.m_objectRelated as SeriesXY.PolygonSeries;

            PointFloat pointFloat = titleItem.m_pnLocation;
            Titles.PolygonSeriesTitle polyInstanceRef = polySeries.m_title;
            Alignment enumAlignVerticalOfText = titleItem.m_enumVerticalAlign;
            Alignment enumAlignHorizontalOfText = titleItem.m_enumHorizontalAlign;
            // qqftn and qqftj are the rectangle and the 90% font that khsbf stored for this title.
            RectangleRD titleRect = polyInstanceRef.qqftn;
            float dX = pointFloat.X;
            float dY = pointFloat.Y;
            SharedFont fontInUse = polyInstanceRef.qqftj;


            // Draw title blackground
            {
                // Draw background only alike in other places
                PointFloat pfBgAlign = new PointFloat((float)0.5, (float)0.5);

                // The background is drawn with khsbq in the title's rectangle, centered (0.5,
                // 0.5), and rotated by the title angle, using the border style, width and colors.
                khsbq(titleRect, pfBgAlign, polyInstanceRef.m_fill, false, rdClip, polyInstanceRef.m_dAngle, polyInstanceRef.m_border.m_style, (float)polyInstanceRef.m_border.m_dWidth, polyInstanceRef.m_border.qqfdz, polyInstanceRef.m_border.qqfea);
            }

            // Draw drop shadow
            if (polyInstanceRef.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                // A drop shadow is one copy moved by the shadow offset. For example, location
                // (200, 150) with offset (2, 3) gives (202, 153).
                PointFloat ref4 = new PointFloat((float)(dX + polyInstanceRef.m_shadow.m_offset.m_iX), (float)(dY + polyInstanceRef.m_shadow.m_offset.m_iY));

                if (polyInstanceRef.qqffk)
                {
                    ref4 = new PointFloat(pointFloat.X + polyInstanceRef.m_shadow.m_offset.m_iX, pointFloat.Y + polyInstanceRef.m_shadow.m_offset.m_iY);
                    
                }

                RectangleRD ref5 = RectangleRD.Empty;
                BatchTextDrawItem value = new BatchTextDrawItem(polySeries, polyInstanceRef, polyInstanceRef.m_strTitleText, ref4, fontInUse, polyInstanceRef.qqfef,
                    enumAlignHorizontalOfText, enumAlignVerticalOfText, polyInstanceRef.m_dAngle, ref ref5);

                // Shadow items use the stored 90% font for measuring and drawing, so they match
                // the title text.
                value.m_rectFTextMeasured = dsvcm(polyInstanceRef.m_strTitleText, fontInUse);
                
                list.Add(value);
            }
            else if (polyInstanceRef.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                RectangleRD ref6 = new RectangleRD();


                if (polyInstanceRef.qqffk)
                {
                    dX = pointFloat.X;
                    dY = pointFloat.Y;
                }

                // Taken in pairs with the next array, these give the offsets (1,-1), (1,0), (1,1),
                // (0,1), (-1,1), (-1,0), (-1,-1), (0,-1), the eight neighbours of the location.
                // Each copy is drawn in the shadow color qqfgr.
                int[] numArray = new int[]
                {
                            1,
                            1,
                            1,
                            0,
                            -1,
                            -1,
                            -1,
                            0
                };
                int[] numArray2 = new int[]
                {
                            -1,
                            0,
                            1,
                            1,
                            1,
                            0,
                            -1,
                            -1
                };
                for (int i = 0; i < 8; i++)
                {
                    PointFloat resPos = new PointFloat((float)((float)dX + numArray[i]), (float)((float)dY + numArray2[i]));
                    BatchTextDrawItem textDrawData2 = new BatchTextDrawItem(polySeries, polyInstanceRef, polyInstanceRef.m_strTitleText,
                        resPos, fontInUse, polyInstanceRef.m_shadow.qqfgr, enumAlignHorizontalOfText, enumAlignVerticalOfText,
                        polyInstanceRef.m_dAngle, ref ref6);

                    textDrawData2.m_rectFTextMeasured = dsvcm(polyInstanceRef.m_strTitleText, fontInUse);
                    list.Add(textDrawData2);
                }
            }

            // Draw text itself

            list.Add(titleItem);
            dsvhe.oawkq(list);
            // Clearing qqfth after drawing makes khsbf measure the title again next time.
            polyInstanceRef.qqfth = RectangleRD.Empty;
        }

        /// <summary>
        /// Draws the line collections bound to this X axis whose m_bBehind matches bBehind, using
        /// the geometry prepared for pass 0 or pass 1. The clip is set to dsvhi first. Visible
        /// series with non-negative assign indices are culled by their visible data range and then
        /// drawn inside their segment clip and optional clip-area stencil. A failed axis check
        /// throws ChartException and stops the loop.
        /// </summary>
        void khsbi(Axes.AxisX axis, double dMinX, double dMaxX, int iPass, RectangleRD rdGraphArea, bool bBehind, bool bExtra)
        {
            int iLineCollections = m_viewXY.m_listLineCollections != null ? m_viewXY.m_listLineCollections.Count : 0;
            if (iLineCollections < 1)
            {
                return;
            }

            RectangleRD rdSegmentAxisY = new RectangleRD(rdGraphArea.Location, rdGraphArea.Size);
            YAxesLayout e_axesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                e_axesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            bool supportsStencil = dsvhd.fvyjy != eexem.ovuwo;

            dsvhe.oawks(dsvhi);

            for (int i = 0; i < iLineCollections; i++)
            {
                Arction.WinForms.Charting.SeriesXY.LineCollection lineSerie = m_viewXY.m_listLineCollections[i];
                if(lineSerie != null)
                    lineSerie.ylogk(m_viewXY);
                
                if(lineSerie.m_bBehind != bBehind)
                {
                    continue;
                }

                // These axis checks run for every series with a matching m_bBehind, even hidden
                // ones, before the visibility test.
                if (!m_viewXY.lfmzi(lineSerie))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(54846), false);
                }
                if (!m_viewXY.lfmzj(lineSerie))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(54897), false);
                }

                // Auto assigned to X and Y axis (default values are -1, -1)
                if ((lineSerie.m_bVisible == true) && (lineSerie.m_iAssignXAxisIndex >= 0) && (lineSerie.m_iAssignYAxisIndex >= 0))
                {
                    // Auto assign to default axes before rendering!
                    if (lineSerie.qqffl == null || lineSerie.qqffm == null)
                        lineSerie.ylogk(m_viewXY);

                    // isXAxisReversed stays false here, so only series whose qqffl is this axis
                    // are drawn.
                    bool isXAxisReversed = false;

                    if ((lineSerie.qqffl == axis) || isXAxisReversed)
                    {
                        Axes.AxisY axisY = lineSerie.qqffm;


                        // Get a y axis
                        if (axisY != null)
                        {
                            // The clip narrows to the Y segment band only with
                            // m_bLimitYToStackSegment in a Stacked or Segmented layout. Here the
                            // band is not truncated to integers.
                            RectangleRD rdGraph = rdSegmentAxisY;
                            float ySegmentTop, ySegmentHeight;
                            axisY.GetGraphSegmentTopAndHeight(out ySegmentTop, out ySegmentHeight);
                            #region m_bLimitYToStackSegment
                            if (lineSerie.m_bLimitYToStackSegment)
                            {
                                if (e_axesLayout == YAxesLayout.Stacked || e_axesLayout == YAxesLayout.Segmented)
                                {
                                    rdGraph = new RectangleRD(rdSegmentAxisY.Left, ySegmentTop, rdSegmentAxisY.Width, ySegmentHeight);
                                    rdGraph.Intersect(rdSegmentAxisY);
                                }
                            }
                            #endregion

                            // A series highlighted with Blink calls qpckk for this pass, and dsuyx
                            // is incremented once for each such series.
                            if (lineSerie.IsHighlighted() && lineSerie.m_mouseHighlight == Highlight.Blink)
                            {
                                lineSerie.qpckk(iPass, false);
                                ++dsuyx;
                            }
                            // qpckj is called with the X range and the pass number only for passes
                            // 0 and 1. Other pass values also find no geometry below, so nothing
                            // is drawn.
                            if (iPass == 0)
                            {
                                lineSerie.qpckj(dMinX, dMaxX, 0);
                            }
                            else if (iPass == 1)
                            {
                                lineSerie.qpckj(dMinX, dMaxX, 1);
                            }


                            bool bOutsideView = false;
                            // With valid statistics, a series is skipped when its visible data
                            // lies wholly outside the X range or the Y axis range. For example,
                            // VisibleXMax 5 with dMinX 10 skips it. Without valid statistics, the
                            // series is always drawn.
                            if (lineSerie.m_stat.StatDataValid)
                            {
                                if (lineSerie.m_stat.VisibleXMax < dMinX || lineSerie.m_stat.VisibleXMin > dMaxX || lineSerie.m_stat.VisibleYMax < axisY.m_dMinimum || lineSerie.m_stat.VisibleYMin > axisY.m_dMaximum)
                                {
                                    bOutsideView = true;
                                }
                            }
                            if (!bOutsideView)
                            {
                                eexkt eexGraph = null;
                                // Pass 0 draws qqgaq and pass 1 draws qqgar. A null graph for the
                                // pass draws nothing.
                                if (iPass == 0 && lineSerie.qqgaq != null)
                                {
                                    eexGraph = lineSerie.qqgaq;
                                }
                                else if (iPass == 1 && lineSerie.qqgar != null)
                                {
                                    eexGraph = lineSerie.qqgar;
                                }
                                if (eexGraph != null)
                                {
                                    #region Stencil
                                    if (supportsStencil)
                                    {
                                        // Set current clipping
                                        dsvhe.oawks(rdGraph);
                                    }

                                    // The stencil is built with the Y axis's own segment and is
                                    // applied with oawka followed by oawjz. oawkb is called after
                                    // the series is drawn. The full-control rectangle used for
                                    // polygons is not used here.
                                    if (lineSerie.qqgdk != null)
                                    {
                                        float yTop, yHigh;
                                        lineSerie.qqffm.GetGraphSegmentTopAndHeight(out yTop, out yHigh);
                                        
                                        eexkt lineGeometryGP = khsbg(lineSerie, dMinX, dMaxX, yTop, yHigh);
                                        
                                        dsvhe.oawka(lineGeometryGP);
                                        dsvhe.oawjz();

                                    }
                                    #endregion

                                    if (!supportsStencil)
                                    {
                                        // Set current clipping.
                                        dsvhe.oawks(rdGraph);
                                    }



                                    dsvhe.oawke(eexGraph, true);


                                    #region Stencil
                                    if (lineSerie.qqgdk != null)
                                    {
                                        dsvhe.oawkb();
                                    }
                                    #endregion
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a filled shape for the points, trimmed by khsbk to the margin rectangle, with a
        /// solid brush of fill.qqfef. Null or empty input returns null, which also keeps khsbk from
        /// ever getting an empty array.
        /// </summary>
        eexkt khsbj(PointFloat[] points, Fill fill)
        {
            if (points == null || points.Length < 1)
            {
                return null;
            }
            eexkt graph = new eexkt(eexkt.gquub.ywqyk);
            PointFloat[] clippedPoints = khsbk(points);
            graph.ihopb(clippedPoints);
            graph.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(fill.qqfef));
            return graph;
        }

        /// <summary>
        /// Trims a polygon to the margin rectangle, from the left margin to dsuza minus the right
        /// margin and from the top margin to dsuyz minus the bottom margin. Inside points are kept.
        /// Each outside point is tested against the left, top, right and bottom edges in that
        /// order. In a run of consecutive points beyond the same edge, the run's first and last
        /// points are kept and the points between them are dropped. A single point gives an empty
        /// result, because the loop never runs.
        /// </summary>
        PointFloat[] khsbk(PointFloat[] points)
        {
            // Saturate Polygon to visible rect...
            int num = points.Length - 1;
            // Only indices below num are examined as the current point, so the last point in the
            // array takes part only as a following point.
            PointFloat pnFViewflast = points[num];
            List<PointFloat> list = new List<PointFloat>(num + 1);
            int iadd = 0;

            int px_Left = m_viewXY.m_iMarginLeft;
            int px_Top = m_viewXY.m_iMarginTop;
            int px_Right = dsuza - m_viewXY.m_iMarginRight;
            int px_Bottom = dsuyz - m_viewXY.m_iMarginBottom;

            bool bFirstLoop = true;

            for (int i = 0; i < num; i++)
            {
                bool exceeding = false;
                PointFloat cpres_ = points[i];
                int nextI = i + 1;
                PointFloat d3Rec2 = points[nextI];

                if (cpres_.X < px_Left)
                {
                    exceeding = false;
                    // The run is extended while the following points lie beyond the same edge,
                    // stopping at the first point that is not or at index num.
                    while (d3Rec2.X < px_Left && nextI < num)
                    {
                        ++nextI;
                        d3Rec2 = points[nextI];
                        exceeding = true;
                    }
                    // If the first point examined lies beyond an edge, the loop bound is first
                    // pulled back past trailing points beyond that edge, then raised by three and
                    // capped at the last index. For example, 10 points with the last three left of
                    // the margin move num from 9 to 5, and then to 8.
                    if (bFirstLoop)
                    {
                        Boolean corrected = false;
                        while (pnFViewflast.X < px_Left && 0 < num)
                        {
                            pnFViewflast = points[num--];
                            corrected = true;
                        }
                        if (corrected)
                        {
                            num += 3;
                        }

                        if (points.Length <= num)
                        {
                            num = points.Length - 1;
                        }

                        bFirstLoop = false;

                    }
                }
                else if (cpres_.Y < px_Top)
                {
                    exceeding = false;
                    while (d3Rec2.Y < px_Top && nextI < num)
                    {
                        ++nextI;
                        d3Rec2 = points[nextI];
                        exceeding = true;
                    }
                    if (bFirstLoop)
                    {
                        Boolean corrected = false;
                        while (pnFViewflast.Y < px_Top && 0 < num)
                        {
                            pnFViewflast = points[num--];
                            corrected = true;
                        }
                        if (corrected)
                        {
                            num += 3;
                        }

                        if (points.Length <= num)
                        {
                            num = points.Length - 1;
                        }

                        bFirstLoop = false;

                    }
                }
                else if (px_Right < cpres_.X)
                {
                    exceeding = false;
                    while (px_Right < d3Rec2.X && nextI < num)
                    {
                        ++nextI;
                        d3Rec2 = points[nextI];
                        exceeding = true;
                    }
                    if (bFirstLoop)
                    {
                        Boolean corrected = false;
                        while (px_Right < pnFViewflast.X && 0 < num)
                        {
                            pnFViewflast = points[num--];
                            corrected = true;
                        }
                        if (corrected)
                        {
                            num += 3;
                        }
                        if (points.Length <= num)
                        {
                            num = points.Length - 1;
                        }

                        bFirstLoop = false;

                    }
                }
                else if (px_Bottom < cpres_.Y)
                {
                    exceeding = false;
                    while (px_Bottom < d3Rec2.Y && nextI < num)
                    {
                        ++nextI;
                        d3Rec2 = points[nextI];
                        exceeding = true;
                    }
                    if (bFirstLoop)
                    {
                        Boolean corrected = false;
                        while ((float)px_Bottom < pnFViewflast.Y && 0 < num)
                        {
                            pnFViewflast = points[num--];
                            corrected = true;
                        }
                        if (corrected)
                        {
                            num = num + 3;
                        }

                        if (points.Length <= num)
                        {
                            num = points.Length - 1;
                        }

                        bFirstLoop = false;
                    }
                }
                else
                {
                    if (iadd == 0 || (0 < iadd && (list[iadd - 1].X != cpres_.X || list[iadd - 1].Y != cpres_.Y)))
                        list.Add(cpres_);

                    bFirstLoop = false;
                    continue;
                }

                // After a longer run, nextI steps back from the first point that is not beyond the
                // edge to the run's last outside point. For example, points 2, 3 and 4 beyond the
                // left edge and point 5 inside give nextI 4.
                if (exceeding)
                    --nextI;

                // The current point is kept, and the loop resumes at nextI. In the example, point
                // 2 is kept, point 3 is skipped, and point 4 is then handled as a single outside
                // point and also kept.
                if (i != nextI)
                {
                    // Shortcutted...
                    if (iadd == 0 || (0 < iadd && (list[iadd - 1].X != cpres_.X || list[iadd - 1].Y != cpres_.Y)))
                        list.Add(cpres_);

                    if (0 < iadd && (list[iadd - 1].X != points[nextI].X || list[iadd - 1].Y != points[nextI].Y))
                    {
                        list.Add(points[nextI]);
                    }
                    // Setting i to nextI - 1 lets the loop's increment land exactly on nextI.
                    i = nextI - 1;
                }
            }

            return list.ToArray();
        }
    }
}
