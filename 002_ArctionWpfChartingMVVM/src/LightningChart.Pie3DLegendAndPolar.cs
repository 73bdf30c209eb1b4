/*
 * Draws the legend box of the 3D pie view and the whole polar view for the chart, using the shared
 * render device m_rd. csmaf lays visible pie slices out in a grid and calls csmag for each cell;
 * csmag draws checkboxes and icons at once but only queues title text, which csmaf then draws in
 * one clipped batch. csmah runs the polar frame: it prepares the view, sets margins, draws axes
 * whose grid sits behind the series, runs the series-drawing steps, then the remaining axes, axis
 * decorations from csmal, and the data cursor. Anti-aliasing and the clip rectangle are
 * device-wide state, so each method sets them before drawing and resets them afterwards. csmaj
 * keeps a cached circle-sector draw object and rebuilds it only when its geometry changes.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Extensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region RenderLegendBoxPie3D

        /// <summary>
        /// Returns early when there is no render device or the pie legend box is missing or hidden.
        /// Cells are filled until every slice marked for the legend has been placed; the entries
        /// take their text color from the box, or from each slice's title when
        /// m_bUseSeriesTitlesColors is set.
        /// </summary>
        private void csmaf(ryecm layout)
        {
            if (m_rd == null
             || m_viewPie3D.m_legendBox3DPie == null
             || !m_viewPie3D.m_legendBox3DPie.m_bVisible)
                return;

            // Legend drawing runs without anti-aliasing. The end of the method turns it back on
            // unconditionally and does not restore whatever level was set before.
            m_rd.EnableAntiAlias(false);

            Views.LegendBoxBase box = m_viewPie3D.m_legendBox3DPie;
            if (box != null)
                box.yspxo(m_viewPie3D);
            cslsi(box, layout.unjmj, layout.unjmk, layout.unjml, layout.unjmm, layout.unjmn, false);

            int seriesCount = (m_viewPie3D.m_listPieItems != null) ? m_viewPie3D.m_listPieItems.Count : 0;
            for (int nSeries = 0; nSeries < seriesCount; nSeries++)
            {
                _ = m_viewPie3D.m_listPieItems[nSeries];

                int n = 0;
                // listSeriesILTTemp and listPies get one entry per slice with m_bShowInLegendBox,
                // added in the same order, so the running index n addresses both lists. Slices
                // that are hidden from the legend take no cell.
                List<ryebv> listSeriesILTTemp = new List<ryebv>();
                List<Views.ViewPie3D.PieSlice> listPies = new List<Views.ViewPie3D.PieSlice>();
                int nRowCounter = 0;
                if (m_viewPie3D.m_listPieItems != null)
                {
                    foreach (Views.ViewPie3D.PieSlice pieItem in m_viewPie3D.m_listPieItems)
                    {
                        Titles.SeriesTitle3DBase pieSlicesTitle = pieItem.m_title;
                        if (pieItem.m_bShowInLegendBox)
                        {
                            listSeriesILTTemp.Add(new ryebv(pieSlicesTitle.m_strTitleText, RectangleRD.Empty, false));
                            listPies.Add(pieItem);
                        }
                    }
                }

                List<BatchTextDrawItem> listBatches = new List<BatchTextDrawItem>();
                PointInt offset = new PointInt(0, 0);
                // Horizontal layouts fill the grid row by row, and vertical layouts (below) fill
                // it column by column. Example: 5 entries, layout.unjmo = 2 and layout.unjmq = 3.
                // Horizontal places row 0 at columns 0–2, then row 1 at columns 0–1, and breaks at
                // column 2.
                if (box.m_layout == LegendBoxLayout.Horizontal
                 || box.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll values are truncated to int and are 0 when the box has no scroll bar.
                    int nHorizontalScrollValue = (box.m_horizontalScrollBar != null) ? (int)box.m_horizontalScrollBar.Value : 0;
                    int nVerticalScrollValue = (box.m_verticalScrollBar != null) ? (int)box.m_verticalScrollBar.Value : 0;

                    for (int nRow = 0; nRow < layout.unjmo; nRow++)
                    {
                        for (int nCol = 0; nCol < layout.unjmq; nCol++)
                        {
                            // This break only leaves the inner loop. After the last entry is
                            // placed, each later outer pass breaks on its first cell, so no index
                            // past listPies is read.
                            if (nRowCounter >= listSeriesILTTemp.Count)
                                break;

                            var defaultTextColor = box.xmick;
                            if (box.m_bUseSeriesTitlesColors)
                                defaultTextColor = listPies[n].m_title.xmhzk;

                            // cslri returns the cell's text, icon and checkbox positions through
                            // the out parameters. offset is passed by ref, so any change cslri
                            // makes carries over to the next cell.
                            cslri(box, layout.unjmj, layout.unjmk, layout.unjmn, nHorizontalScrollValue, nVerticalScrollValue,
                                 nRow, nCol, layout.unjmp, layout.unjmr, layout.unjms, false, false,
                                out int outPosX, out int outPosY, out int outTextMaxWidth, out int outTextMaxHeight, out int outRectX, out int outRectY, out int outRectWidth, out int outRectHeight, ref offset);

                            // csmag adds this slice's title to listBatches, which is drawn only
                            // after the grid loop finishes.
                            csmag(listPies[n], outRectX, outRectY, layout.unjnl, layout.unjnm, outTextMaxWidth, outTextMaxHeight, box.xmide, box.m_fontSeriesTitle, outPosX, outPosY, defaultTextColor, ref listBatches);

                            n++;
                            nRowCounter++;
                        }
                    }

                    // All queued titles are drawn in one call, clipped to the rectangle from
                    // csmgo. Nothing is drawn when that rectangle has zero width or height. The
                    // previous clip is put back right after.
                    RectangleRD clipRect = csmgo(box, false);
                    if ((clipRect.Height > 0) && (clipRect.Width > 0))
                    {
                        RectangleRD oldClipRect = m_rd.GetClipRect();

                        m_rd.SetClipRect(clipRect);
                        m_rd.DrawRotatedStringBatch(listBatches, false);
                        m_rd.SetClipRect(oldClipRect);
                    }
                }
                else if (box.m_layout == LegendBoxLayout.Vertical
                      || box.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // Same scroll handling as the horizontal branch. Only the loop nesting and the
                    // cslrj position call differ.
                    int nHorizontalScrollValue = (box.m_horizontalScrollBar != null) ? (int)box.m_horizontalScrollBar.Value : 0;
                    int nVerticalScrollValue = (box.m_verticalScrollBar != null) ? (int)box.m_verticalScrollBar.Value : 0;

                    for (int nCol = 0; nCol < layout.unjmq; nCol++)
                    {
                        for (int nRow = 0; nRow < layout.unjmo; nRow++)
                        {
                            if (nRowCounter >= listSeriesILTTemp.Count)
                                break;

                            var defaultTextColor = box.xmick;
                            if (box.m_bUseSeriesTitlesColors)
                                defaultTextColor = listPies[n].m_title.xmhzk;

                            cslrj(box, layout.unjmj, layout.unjmk, layout.unjmn, nHorizontalScrollValue, nVerticalScrollValue,
                                 nRow, nCol, layout.unjmp, layout.unjmr, layout.unjms, false, false,
                                out int outPosX, out int outPosY, out int outTextMaxWidth, out int outTextMaxHeight, out int outRectX, out int outRectY, out int outRectWidth, out int outRectHeight, ref offset);

                            csmag(listPies[n], outRectX, outRectY, layout.unjnl, layout.unjnm, outTextMaxWidth, outTextMaxHeight, box.xmide, box.m_fontSeriesTitle, outPosX, outPosY, defaultTextColor, ref listBatches);

                            n++;
                            nRowCounter++;
                        }
                    }

                    RectangleRD clipRect = csmgo(box, false);
                    if ((clipRect.Height > 0) && (clipRect.Width > 0))
                    {
                        RectangleRD oldClipRect = m_rd.GetClipRect();

                        m_rd.SetClipRect(clipRect);
                        m_rd.DrawRotatedStringBatch(listBatches, false);
                        m_rd.SetClipRect(oldClipRect);
                    }
                }


            }

            // Clears the clip so that later drawing in the frame is not confined to the legend
            // area.
            m_rd.SetClipRect(RectangleRD.Empty);
            m_rd.EnableAntiAlias(true);
        }

        /// <summary>
        /// Draws one legend entry. Each part is first passed by ref to csmgn, which can shrink it
        /// to the visible area. The resulting rectangles are stored on pieSlice.xmiik: uasif for
        /// the checkbox and uasig for the title. A part that is not visible stores
        /// RectangleRD.Empty.
        /// </summary>
        private void csmag(Views.ViewPie3D.PieSlice pieSlice, int iconX, int iconY, int iconWidth, int iconHeight, int checkBoxX, int checkBoxY, int checkBoxSize,
            SharedFont font, int textX, int textY, ColorRD textColor, ref List<BatchTextDrawItem> batches)
        {
            // Checkbox.
            if (m_viewPie3D.m_legendBox3DPie.m_bShowCheckboxes)
            {
                // The checkbox is a square of checkBoxSize placed at its top-left corner. Its
                // checked state comes from pieSlice.m_bExplode, and drawing is clipped to the
                // rectangle csmgn returned.
                RectangleRD rectCheckBox = new RectangleRD((float)checkBoxX, (float)checkBoxY, (float)checkBoxSize, (float)checkBoxSize);
                if (csmgn(m_viewPie3D.m_legendBox3DPie, ref rectCheckBox, false))
                {
                    pieSlice.xmiik.uasif = rectCheckBox;
                    RectangleRD rectClipOld = m_rd.GetClipRect();
                    m_rd.SetClipRect(rectCheckBox);
                    m_rd.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize,
                        m_viewPie3D.m_legendBox3DPie.xmico, pieSlice.m_bExplode, m_viewPie3D.m_legendBox3DPie.xmici, m_viewPie3D.m_legendBox3DPie.xmicj);
                    m_rd.SetClipRect(rectClipOld);
                }
                else
                    pieSlice.xmiik.uasif = RectangleRD.Empty;
            }

            // Icon.
            if (m_viewPie3D.m_legendBox3DPie.m_bShowIcons)
            {
                // The icon draw data is built only when the slice has none cached in xmiil, and
                // the cached data is reused on later calls. It is anchored at the middle of its
                // width (iconX + iconWidth / 2) and at iconY.
                if (pieSlice.xmiil == null
                 && m_viewPie3D.m_legendBox3DPie.m_bShowIcons)
                {
                    m_rd.MakeRectangle(new PointFloat(0.5f, 0.5f), new PointFloat(iconX + iconWidth / 2, iconY), iconWidth, iconHeight, 0f, pieSlice.xmiih, pieSlice.xmiih, ref pieSlice.xmiil);
                }

                // The visibility rectangle is centred vertically on iconY. Example: iconY = 40 and
                // iconHeight = 10 give a top of 35.
                RectangleRD rectIcon = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                if (csmgn(m_viewPie3D.m_legendBox3DPie, ref rectIcon, false))
                    m_rd.DrawWithDrawData(pieSlice.xmiil);
            }

            // Title.
            RectangleRD rectTextBounds = RectangleRD.Empty;
            // && binds tighter than ||. The highlight text color is used either when the mouse is
            // over the slice and the box allows hover highlighting, or when the slice itself
            // reports it is highlighted.
            if (pieSlice.xmhzw == UserInteractiveObject.InteractionState.IdleOver && m_viewPie3D.m_legendBox3DPie.m_bHighlightSeriesWhenMouseOverTitle
             || pieSlice.IsHighlighted())
                textColor = m_viewPie3D.m_legendBox3DPie.xmich;
            String titleText = pieSlice.m_title.m_strTitleText;
            RectangleRD titleSize = rdxnq(titleText, font);
            RectangleRD rectTitle = new RectangleRD(textX, textY, titleSize.Width, titleSize.Height);
            // If csmgn narrowed the title rectangle below the measured text width, csmgl shortens
            // titleText to fit before it is queued. The text is anchored at (textX, textY) and
            // centred vertically.
            if (csmgn(m_viewPie3D.m_legendBox3DPie, ref rectTitle, false))
            {
                if (rectTitle.Width < titleSize.Width)
                    csmgl(ref titleText, font, rdxnq, ref rectTitle, textX);
                batches.Add(new BatchTextDrawItem(pieSlice.m_title, pieSlice.m_title, titleText,
                    new PointFloat(textX, textY), font, textColor, Alignment.CenterY, Alignment.CenterY, 0f, ref rectTextBounds));
                pieSlice.xmiik.uasig = rectTitle;
            }
            else
                pieSlice.xmiik.uasig = RectangleRD.Empty;
        }
        #endregion


        #region RenderViewPolar

        /// <summary>
        /// Renders one frame of the polar view. The XY draw setup runs before the null check, so it
        /// happens even when there is no polar view. Any exception thrown inside the try block is
        /// reported through cslvn as a warning. After that, anti-aliasing is switched off and hvgec
        /// runs on the view.
        /// </summary>
        private void csmah()
        {
            m_rd.InitializeXYDraw();

            if (m_viewPolar == null)
                return;

            m_viewPolar.yspxo(this);

            m_viewPolar.jwocj();

            // wxqfn runs only when the view's xmidv flags include ryebc.dlyti.
            if (m_viewPolar.xmidv.HasFlag(ryebc.dlyti))
                m_viewPolar.wxqfn();

            // Anti-aliasing is on only for levels above 1. Example: a level of 1 leaves it off,
            // and 4 turns it on.
            m_rd.EnableAntiAlias(1 < m_renderOptions.m_uiAntiAliasLevel);
            if (m_viewPolar.wxqfo())
                m_viewPolar.hvgew();

            try
            {
                m_viewPolar.xmihv.Clear();

                cslte();

                // kuitv receives the two members rdxmv and rdxnq; rdxnq is also used in this file
                // to measure text. Its result is held until csmas near the end of the frame.
                ryecn divPolarSets = m_viewPolar.kuitv(rdxmv, rdxnq);

                // Margins must be on the device before csmai and the drawing steps that follow.
                m_rd.SetMargins(m_viewPolar.m_iMarginLeft, m_viewPolar.m_iMarginTop, m_viewPolar.m_iMarginRight, m_viewPolar.m_iMarginBottom);

                csmai();

                // The viewport clip returned here is handed back to jwocq once the series and axis
                // steps have finished.
                RectangleRD rectClipViewport = m_viewPolar.jwocp();

                csmau(m_viewPolar);
                // Axes whose grid is drawn behind the series come first. csmak switches
                // anti-aliasing to each axis's own setting, so the frame's level is set again
                // right after.
                csmak(/*bBehind*/true);
                m_rd.EnableAntiAlias(1 < m_renderOptions.m_uiAntiAliasLevel);

                // csmao runs twice, with true and then false, and csmam and csmat run between
                // those calls. The series steps are bracketed by the two csmak calls, behind and
                // in front.
                csmao(/*bPrimary*/true);
                csmam();
                csmat(m_viewPolar);
                csmao(/*bPrimary*/false);

                csmak(/*bBehind*/false);
                csmal();

                csmap();

                m_viewPolar.jwocq(rectClipViewport);

                m_viewPolar.hvgef();

                csmar();

                csmas(divPolarSets);

                // Data cursors.
                if (m_rd != null && m_rd.IsValidDevice()
                 && m_viewPolar != null
                 && m_viewPolar.m_dataCursor != null
                 && m_viewPolar.m_dataCursor.m_bVisible
                 && rdxpv)
                {
                    PointFloat ptMouse = new PointFloat((float)rdxmb.X, (float)rdxmb.Y);
                    m_viewPolar.m_dataCursor.yspxo(m_viewPolar);
                    cslxr(m_viewPolar.m_dataCursor, ptMouse, false);
                }

                m_viewPolar.jwode();
            }
            catch (Exception e)
            {
                cslvn(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, e.ToString(), e.StackTrace, false, e);
            }

            m_rd.EnableAntiAlias(false);
            m_viewPolar.hvgec();
        }

        /// <summary>
        /// Copies the polar view's admsw into rdxqh, but only when rdxiy is a round view; otherwise
        /// the field is left as it was.
        /// </summary>
        private void csmai()
        {
            if (!(rdxiy is Views.ViewRound.ViewRoundBase))
                return;

            rdxqh = m_viewPolar.admsw;
        }
        #endregion


        #region PolarStencil

        /// <summary>
        /// Fills the stencil with a circle sector. The sector draw data is cached in rdxqi together
        /// with the centre, radius and angles it was built from (rdxqj to rdxqm). It is rebuilt
        /// when no cache exists or any one of them differs; exact equality is used, so any change
        /// in a float rebuilds it. Each call clears the stencil with rdxmq before drawing the
        /// sector into it.
        /// </summary>
        private void csmaj(PointFloat center, float radius, double startAngle, double endAngle)
        {
            if (rdxqi == null
             || rdxqj != center || rdxqk != radius || rdxql != startAngle || rdxqm != endAngle)
            {
                PointFloat[] ptsOut = null;
                RectangleRD rectRd = new RectangleRD();
                m_rd.MakeCircleSectorDrawData(center, startAngle, endAngle, 0.0, 0.0, radius, ColorRD.White, ColorRD.White, radius, ref ptsOut, ref rectRd, ref rdxqi);
                rdxqj = center;
                rdxqk = radius;
                rdxql = startAngle;
                rdxqm = endAngle;
            }

            if (rdxqi != null)
            {
                m_rd.ClearStencil(rdxmq, 0);
                m_rd.DrawDataAsStencil(rdxqi);
            }
        }
        #endregion


        #region RenderAxes

        /// <summary>
        /// Draws each visible polar axis's grid lines, circles and labels for one depth pass. Axes
        /// are drawn in list order, and the angular labels go last so they sit over the lines.
        /// </summary>
        private void csmak(bool behind)
        {
            if (m_viewPolar == null
             || m_viewPolar.m_listAxesPolar == null)
                return;

            int axCount = m_viewPolar.m_listAxesPolar.Count;
            for (int axIndex = 0; axIndex < axCount; axIndex++)
            {
                Axes.AxisPolar axisPolar = m_viewPolar.m_listAxesPolar[axIndex];
                if (!axisPolar.m_bVisible)
                    continue;

                // This parses as (GridVisibilityOrder == FrontOfSeries) == behind. With behind =
                // true, front-of-series axes are skipped; with behind = false, all other axes are
                // skipped. Every visible axis is therefore drawn in exactly one of the two passes.
                if (axisPolar.GridVisibilityOrder == GridVisibilityOrder.FrontOfSeries == behind)
                    continue;

                if (axisPolar.xmjna)
                    axisPolar.nhboe();

                // qfnsq runs with false for the labels-at-grid option named in the inline comment.
                axisPolar.qfnsq(/*bLabelsAtGridIfPossibleAndNotSet*/false);

                // Each axis sets its own anti-aliasing, and the setting is left on the device
                // after the loop.
                m_rd.EnableAntiAlias(axisPolar.m_bAntialiasing);

                if (axisPolar.m_gridOptionsAngular != null)
                {
                    // Draw angular axis grid lines.
                    if (axisPolar.m_gridOptionsAngular.m_bVisible
                     && axisPolar.xmjnc != null)
                    {
                        m_rd.DrawWithDrawData(axisPolar.xmjnc);
                    }
                }

                // Draw circle around the angular axis.
                if (axisPolar.m_bAngularAxisCircleVisible
                 && axisPolar.xmjne != null)
                {
                    m_rd.DrawWithDrawData(axisPolar.xmjne);
                }

                // Draw amplitude axis grid lines.
                if (axisPolar.xmibz != null)
                {
                    foreach (DrawData drawData in axisPolar.xmibz)
                        m_rd.DrawWithDrawData(drawData);
                }

                // Draw amplitude axis labels.
                if (axisPolar.xmiby != null)
                {
                    foreach (DrawData drawData in axisPolar.xmiby)
                        m_rd.DrawWithDrawData(drawData);
                }

                // Draw amplitude axis inner and outer circles.
                if (axisPolar.xmjnd != null)
                    m_rd.DrawWithDrawData(axisPolar.xmjnd);

                // Draw angular axis labels.
                if (axisPolar.xmjnh != null)
                    m_rd.DrawRotatedStringBatch(axisPolar.xmjnh, false);
            }
        }

        /// <summary>
        /// Draws each visible polar axis's title, units, diameter axis line and scale nibs, along
        /// with the text batches they create. vpRef.xmihu is cleared first and collects the text
        /// batches made for titles and units. Returns early when the view has no axes.
        /// </summary>
        private void csmal()
        {
            if (m_viewPolar.m_listAxesPolar == null
             || (m_viewPolar.m_listAxesPolar.Count < 1))
                return;

            Views.ViewPolar.ViewPolar vpRef = m_viewPolar;
            PointFloat ptAxXScreen = vpRef.admsv;

            vpRef.xmihu.Clear();
            int nAxIndexCounter = 0;
            foreach (Axes.AxisPolar axisPolar in vpRef.m_listAxesPolar)
            {
                nAxIndexCounter++;
                if (!axisPolar.m_bVisible)
                    continue;

                // Compute properties of shared fonts.
                if (axisPolar != null)
                    axisPolar.yspxo(vpRef);

                List<BatchTextDrawItem> batches = new List<BatchTextDrawItem>();

                double dAmplitudeAngleRad = axisPolar.m_dAmplitudeAxisRenderedAngleRad;
                double dAngularAngleRad = axisPolar.m_dAngularAxisRenderedAngleRad;

                // Angular axis title.
                if (axisPolar.m_title != null
                 && axisPolar.m_title.m_bVisible)
                {
                    // The title size is measured once and cached in xmioi. It is measured again
                    // only while the cache is still RectangleRD.Empty.
                    if (axisPolar.m_title.xmioi == RectangleRD.Empty)
                        axisPolar.m_title.xmioi = rdxnq(axisPolar.m_title.m_strTitleText, axisPolar.m_title.xmhzl);

                    // csmav places the title by using the amplitude-axis angle. cslws then turns
                    // the returned batch item into a centre point, and the title rectangle is
                    // centred on that point. Example: a centre of (100, 50) and a size of 40×12
                    // give a rectangle of (80, 44, 40, 12).
                    BatchTextDrawItem response = csmav(vpRef, axisPolar, axisPolar.m_title, ptAxXScreen, axisPolar.xmjng, dAmplitudeAngleRad, axisPolar.m_innerCircleRadiusPercentage, ref batches);
                    vpRef.xmihu.AddRange(batches);

                    PointFloat posPlot = cslws(response, rdxnq);
                    RectangleRD rectPlot = new RectangleRD(posPlot.X - axisPolar.m_title.xmioi.Width / 2, posPlot.Y - axisPolar.m_title.xmioi.Height / 2, axisPolar.m_title.xmioi.Width, axisPolar.m_title.xmioi.Height);

                    // The stored rectangle is truncated to whole pixels.
                    axisPolar.m_title.xmioo = new RectangleRD((int)rectPlot.Left, (int)rectPlot.Top, (int)rectPlot.Width, (int)rectPlot.Height);
                    axisPolar.m_title.hvljx();

                    // A reversed axis negates the title angle. The frame is then rotated by that
                    // angle plus the amplitude-axis angle in degrees. Example: a title angle of 10
                    // on a reversed axis with an axis angle of π/2 gives −10 + 90 = 80 degrees.
                    double dTextAngle = axisPolar.m_title.m_dAngle;
                    if (axisPolar.m_bReversed)
                        dTextAngle = -axisPolar.m_title.m_dAngle;

                    // csmdi gets the title rectangle centred on (0.5, 0.5), along with the title's
                    // fill, border style, width and the two border colors.
                    csmdi(rectPlot, new PointFloat(0.5f, 0.5f), axisPolar.m_title.m_fill, false, RectangleRD.Empty, dTextAngle + dAmplitudeAngleRad.RadToDeg(), axisPolar.m_title.m_border.m_style, (float)axisPolar.m_title.m_border.m_dWidth, axisPolar.m_title.m_border.xmhze, axisPolar.m_title.m_border.xmhzf, false);
                    axisPolar.m_title.m_dDrawAngle = dTextAngle;
                }

                // Angular axis units.
                if (axisPolar.m_units != null
                 && axisPolar.m_units.m_bVisible)
                {
                    if (axisPolar.m_units.xmioi == RectangleRD.Empty)
                        axisPolar.m_units.xmioi = rdxnq(axisPolar.m_units.m_strTitleText, axisPolar.m_units.xmhzl);

                    // Units follow the same steps as the title, but they are placed and rotated
                    // with the angular-axis angle instead of the amplitude-axis angle.
                    BatchTextDrawItem response = csmav(vpRef, axisPolar, axisPolar.m_units, ptAxXScreen, axisPolar.xmjng, dAngularAngleRad, axisPolar.m_innerCircleRadiusPercentage, ref batches);
                    vpRef.xmihu.AddRange(batches);

                    PointFloat posPlot = cslws(response, rdxnq);
                    RectangleRD rectPlot = new RectangleRD(posPlot.X - axisPolar.m_units.xmioi.Width / 2, posPlot.Y - axisPolar.m_units.xmioi.Height / 2, axisPolar.m_units.xmioi.Width, axisPolar.m_units.xmioi.Height);

                    axisPolar.m_units.xmioo = new RectangleRD((int)rectPlot.Left, (int)rectPlot.Top, (int)rectPlot.Width, (int)rectPlot.Height);
                    axisPolar.m_units.hvljx();

                    double dTextAngle = axisPolar.m_units.m_dAngle;
                    if (axisPolar.m_bReversed)
                        dTextAngle = -axisPolar.m_units.m_dAngle;

                    csmdi(rectPlot, new PointFloat(0.5f, 0.5f), axisPolar.m_units.m_fill, false, RectangleRD.Empty, dTextAngle + dAngularAngleRad.RadToDeg(), axisPolar.m_units.m_border.m_style, (float)axisPolar.m_units.m_border.m_dWidth, axisPolar.m_units.m_border.xmhze, axisPolar.m_units.m_border.xmhzf, false);
                    axisPolar.m_units.m_dDrawAngle = dTextAngle;
                }

                // vkllo runs when xmjmz is set or mouse scaling is allowed.
                if (axisPolar.xmjmz
                 || axisPolar.m_bAllowMouseScaling)
                {
                    axisPolar.vkllo();
                }

                // The diameter axis line and its scale nibs are drawn only when
                // m_bDiamAxisLineVisible is set. The three cached draw objects are drawn when
                // present, followed by the rotated bar at xmjni.
                if (axisPolar.m_bDiamAxisLineVisible)
                {
                    m_rd.EnableAntiAlias(axisPolar.m_bAntialiasing);

                    if (axisPolar.xmjmq != null)
                        m_rd.DrawWithDrawData(axisPolar.xmjmq);

                    if (axisPolar.xmjmp != null)
                        m_rd.DrawWithDrawData(axisPolar.xmjmp);

                    if (axisPolar.xmjnf != null)
                        m_rd.DrawWithDrawData(axisPolar.xmjnf);

                    PointFloat ptCorner1 = new PointFloat(0.5f, 0.5f);

                    PointFloat ptCorner2 = new PointFloat(axisPolar.xmjni.X, axisPolar.xmjni.Y);
                    SizeFloat size = new SizeFloat(axisPolar.xmjni.Width, axisPolar.xmjni.Height);

                    ColorRD colorTemp;
                    // The bar is lit only when user interaction is on, highlighting is not Off,
                    // and xmjmw is bmfqj or the scrolling hover state holds. Simple highlighting
                    // blends xmjlz with white at 50. Any other mode increments rdxjz and blends
                    // with rdxjh. When the bar is not lit, it blends with black.
                    if (axisPolar.m_bUserInteraction
                     && axisPolar.m_mouseHighlight != Highlight.Off
                     && (axisPolar.xmjmw == Axes.AxisRoundBase.ouomg.bmfqj
                      || axisPolar.m_mouseOverState == Axes.AxisRoundBase.ouomh.febra && axisPolar.xmjmw == Axes.AxisRoundBase.ouomg.bmfqc && axisPolar.m_bAllowMouseScrolling))
                    {
                        if (axisPolar.m_mouseHighlight == Highlight.Simple)
                        {
                            colorTemp = axisPolar.xmjlz.CalculateGradient(ColorRD.White, 50);
                        }
                        else
                        {
                            rdxjz++;
                            colorTemp = axisPolar.xmjlz.CalculateGradient(rdxjh, 50);
                        }
                    }
                    else
                        colorTemp = axisPolar.xmjlz.CalculateGradient(ColorRD.Black, 50);

                    // The bar is rotated by the rendered amplitude-axis angle and uses xmjlz as
                    // both border colors.
                    m_rd.DrawRotatedRectBordered(ptCorner1, ptCorner2, size, colorTemp, colorTemp, Direction.UpAndRight, axisPolar.AmplitudeAxisRenderedAngle, BorderType.Inner, 0.0f, axisPolar.xmjlz, axisPolar.xmjlz);

                    // Scale nibs.
                    if (axisPolar.m_bAllowMouseScaling)
                    {
                        // When mouse scaling is allowed, two nibs are drawn at xmjnj and xmjnk.
                        // Each one is lightened only when its own hover or drag state matches.
                        // Both are rotated by m_dAngleScaleNib with a 1-pixel border.
                        ptCorner1 = new PointFloat(0.5f, 0.5f);

                        ptCorner2 = new PointFloat(axisPolar.xmjnj.Left, axisPolar.xmjnj.Top);
                        size = new SizeFloat(axisPolar.xmjnj.Size.Width, axisPolar.xmjnj.Size.Height);
                        if (axisPolar.m_bUserInteraction
                        && (axisPolar.xmjmw == Axes.AxisRoundBase.ouomg.bmfql
                         || axisPolar.m_mouseOverState == Axes.AxisRoundBase.ouomh.febrc && axisPolar.xmjmw == Axes.AxisRoundBase.ouomg.bmfqc))
                        {
                            colorTemp = axisPolar.m_scaleNib.xmhzk.CalculateGradient(ColorRD.White, 50);
                        }
                        else
                            colorTemp = axisPolar.m_scaleNib.xmhzk.CalculateGradient(ColorRD.Black, 50);

                        m_rd.DrawRotatedRectBordered(ptCorner1, ptCorner2, size, colorTemp, colorTemp, Direction.UpAndRight, axisPolar.m_dAngleScaleNib, BorderType.Inner, 1.0f, axisPolar.m_scaleNib.xmhzk, axisPolar.m_scaleNib.xmhzk);

                        // ptCorner1 still holds (0.5, 0.5) from the first nib; only the position,
                        // color and size change here.
                        ptCorner2 = new PointFloat(axisPolar.xmjnk.Left, axisPolar.xmjnk.Top);

                        if (axisPolar.m_bUserInteraction
                        && (axisPolar.xmjmw == Axes.AxisRoundBase.ouomg.bmfqm
                         || axisPolar.m_mouseOverState == Axes.AxisRoundBase.ouomh.febrd && axisPolar.xmjmw == Axes.AxisRoundBase.ouomg.bmfqc))
                        {
                            colorTemp = axisPolar.m_scaleNib.xmhzk.CalculateGradient(ColorRD.White, 50);
                        }
                        else
                            colorTemp = axisPolar.m_scaleNib.xmhzk.CalculateGradient(ColorRD.Black, 50);

                        size = new SizeFloat(axisPolar.xmjnk.Size.Width, axisPolar.xmjnk.Size.Height);
                        m_rd.DrawRotatedRectBordered(ptCorner1, ptCorner2, size, colorTemp, colorTemp, Direction.UpAndRight, axisPolar.m_dAngleScaleNib, BorderType.Inner, 1.0f, axisPolar.m_scaleNib.xmhzk, axisPolar.m_scaleNib.xmhzk);
                    }
                }


                // The axis's own text batch xmjmr is drawn only when it has items.
                if (axisPolar.xmjmr != null
                && 0 < axisPolar.xmjmr.Count)
                {
                    m_rd.DrawRotatedStringBatch(axisPolar.xmjmr, false);
                }

                // The title and units text queued by csmav goes out last, after the diameter line
                // and the nibs.
                if (0 < batches.Count)
                    m_rd.DrawRotatedStringBatch(batches, false);
            }
        }
        #endregion
    }
}
