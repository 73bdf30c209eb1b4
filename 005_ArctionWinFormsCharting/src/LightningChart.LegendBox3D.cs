/*
 * Draws the legend box of the 3D view and measures its entries. khrqx collects one entry per
 * series shown in the legend and walks a grid of cells. When the legend is categorized by series
 * type, header entries are placed between the series groups. Each cell goes to a header,
 * point-line/bar or surface drawing helper, and all texts are gathered into one batch that is
 * drawn clipped to the legend area. khrqy and khrqz grow running maxima passed by ref so that
 * column widths and heights can be sized before drawing, khrra builds a Fill for one palette step,
 * and khrrb draws a point-line or bar entry while caching icon draw data and hit rectangles on the
 * series. All drawing goes through the shared m_rd device, which this code leaves with
 * anti-aliasing on and the clip rectangle cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RD = Arction.RenderingDefinitions;

using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views;


namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode
    {
        #region 3D rendering
        /// <summary>
        /// Draws every legend entry from the precomputed layout in legendLayout. The layout's
        /// fields supply box geometry, grid counts, cell sizes, fonts and the flags that decide
        /// which group headers appear.
        /// </summary>
        private void khrqx(eexfw legendLayout)
        {
            // This return comes before any render state changes, so nothing needs restoring on
            // this path.
            if (m_rd == null || m_view3D.m_legendBox3D == null || !m_view3D.m_legendBox3D.m_bVisible)
                return;
            // Anti-aliasing stays off while the legend is drawn and is switched back on at the
            // very end.
            m_rd.EnableAntiAlias(false);
            // With flat shading the legend is drawn in Gouraud mode, and the matching step after
            // drawing sets Flat back.
            if(m_view3D.m_bUseFlatShading)
                m_rd.SetRenderState<RD.ShadeMode>(RD.RenderState.ShadeMode, ExtensionsClass.xcxgr(ShadeMode.Gouraud));
            // lss is used only to set bSurfaceLegendBoxes, which is passed to khrjx in the
            // Normal/HorizontalRowSpan path.
            List<SurfaceSeries3DBase> lss = m_view3D.GetAll3DSurfaceSeries();
            List<SeriesBase3D> lsss = m_view3D.GetAll3DSeries();
            Arction.WinForms.Charting.Views.View3D.LegendBox3D legendBox3D = m_view3D.m_legendBox3D;
            // ylogk is called with the view before any entry is collected or placed.
            legendBox3D?.ylogk(m_view3D);
            bool bSurfaceLegendBoxes = lss.Count > 0;
            // Without any 3D series no entry is collected, and only the final render-state reset
            // runs.
            if (0 < lsss.Count)
            {
                #region Draw Legend Box
                // khrkx is called once with the box values from the layout before any cell is
                // placed.
                khrkx(legendBox3D, legendLayout.qardg, legendLayout.qardh, legendLayout.qardi, legendLayout.qardj, legendLayout.qardk, false);
                // iSeriesIdx indexes lsb, which holds series only, while iLegendItemIdx indexes
                // ls, which holds headers and series. The two diverge by one each time a header
                // entry is passed.
                int iSeriesIdx = 0;
              // ls holds entries in display order; the third constructor argument is true only for
              // group header entries.
              List<eexfg> ls = new List<eexfg>();
              // lsb holds the same series as ls in the same order, but without headers, so the
              // n-th non-header entry of ls matches lsb[n].
              List<SeriesBase3D> lsb = new List<SeriesBase3D>();
              List<System.Tuple<eexfg, object>> ls2 = new List<System.Tuple<eexfg, object>>();
                #region Collect legend items
                // SeriesType order: point-line, bar, waterfall, surface grid, surface mesh. Each
                // group is preceded by a header only when its layout flag is set.
                if (legendBox3D.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                {
                    if (legendLayout.qarfc)
                    {
                        // Header entry for the point-line group. It has no series in lsb, so
                        // drawing it must not advance iSeriesIdx.
                        ls.Add(new eexfg(legendBox3D.qqfou, RD.RectangleRD.Empty, true));
                    }
                    if (m_view3D.m_listPointLineSeries3D != null && 0 < m_view3D.m_listPointLineSeries3D.Count)
                    {
                        if (m_view3D.m_listPointLineSeries3D != null)
                        {
                            foreach (var ser in m_view3D.m_listPointLineSeries3D ?? System.Linq.Enumerable.Empty<PointLineSeries3D>())
                            {
                                // Series hidden from the legend get neither an entry nor an lsb
                                // slot, which keeps ls and lsb aligned.
                                if (ser.m_bShowInLegendBox)
                                {
                                    ls.Add(new eexfg(ser.m_title.m_strTitleText, RD.RectangleRD.Empty, false));
                                    lsb.Add(ser);
                                    ls2.Add(new System.Tuple<eexfg, object>(new eexfg(ser.m_title.m_strTitleText, RD.RectangleRD.Empty, false), ser));
                                }
                            }
                        }
                    }

                        // Bar group header, added whenever the layout flag is set, even if no bar
                        // series follows.
                        if (legendLayout.qarer)
                        {
                            ls.Add(new eexfg(legendBox3D.qqfot, RD.RectangleRD.Empty, true));
                        }
                        if (m_view3D.m_listBarSeries3D != null)
                        {
                            foreach (var ser in m_view3D.m_listBarSeries3D ?? System.Linq.Enumerable.Empty<BarSeries3D>())
                            {
                                if (ser.m_bShowInLegendBox)
                                {
                                    ls.Add(new eexfg(ser.m_title.m_strTitleText, RD.RectangleRD.Empty, false));
                                    lsb.Add(ser);
                                }
                            }
                        }

                        // Waterfall group header, controlled by its own layout flag.
                        if (legendLayout.qarfd)
                        {
                            ls.Add(new eexfg(legendBox3D.qqfos, RD.RectangleRD.Empty, true));
                        }
                        foreach (var ser in m_view3D.m_listWaterfallSeries3D)
                        {
                            if (ser.m_bShowInLegendBox)
                            {
                                ls.Add(new eexfg(ser.m_title.m_strTitleText, RD.RectangleRD.Empty, false));
                                lsb.Add(ser);
                            }
                        }

                        // Surface grid group header.
                        if (legendLayout.qarfe)
                        {
                            ls.Add(new eexfg(legendBox3D.qqfov, RD.RectangleRD.Empty, true));
                        }
                        foreach (var ser in m_view3D.m_listSurfaceGridSeries3D)
                        {
                            if (ser.m_bShowInLegendBox)
                            {
                                ls.Add(new eexfg(ser.m_title.m_strTitleText, RD.RectangleRD.Empty, false));
                                lsb.Add(ser);
                            }
                        }

                        // Surface mesh group header. It is added last, so nothing after it can
                        // consume a series.
                        if (legendLayout.qarff)
                        {
                            ls.Add(new eexfg(legendBox3D.qqfow, RD.RectangleRD.Empty, true));
                        }
                        foreach (var ser in m_view3D.m_listSurfaceMeshSeries3D)
                        {
                            if (ser.m_bShowInLegendBox)
                            {
                                ls.Add(new eexfg(ser.m_title.m_strTitleText, RD.RectangleRD.Empty, false));
                                lsb.Add(ser);
                            }
                        }
                }
                else //use series only
                {
                    // Without categorization, entries follow GetAll3DSeries order with no headers,
                    // so ls and lsb have equal length.
                    foreach (var ser in lsss)
                    {
                        Arction.WinForms.Charting.Titles.SeriesTitle3DBase title = null;
                        // The title is taken from the concrete series type, because each of these
                        // types exposes its own m_title field.
                        if (ser is SurfaceSeries3DBase)
                        {
                            title = (ser as SurfaceSeries3DBase).m_title;
                        }
                        else if (ser is BarSeries3D)
                        {
                            title = (ser as BarSeries3D).m_title;
                        }
                        else if (ser is PointLineSeries3D)
                        {
                            title = (ser as PointLineSeries3D).m_title;
                        }

                        if (ser.m_bShowInLegendBox)
                        {
                            ls.Add(new eexfg(title.m_strTitleText, RD.RectangleRD.Empty, false));
                            lsb.Add(ser);
                        }
                    }
                }
                #endregion

                // Text items from all cells are gathered here and drawn in one batch after the
                // loops, clipped to the legend. As a result, texts end up over icons and
                // checkboxes.
                List<RD.BatchTextDrawItem> llitemsDone = new List<RD.BatchTextDrawItem>();
                int iLegendItemIdx = 0;
                // Normal and HorizontalRowSpan fill the qardn dimension first. With qardl=2,
                // qardn=3 and five entries, the cells visited as (dim2,dim1) are
                // (0,0),(0,1),(0,2),(1,0),(1,1).
                if (legendBox3D.m_layout == LegendBoxLayout.Normal || legendBox3D.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll positions shift cell coordinates. A missing horizontal bar gives 0
                    // and a missing vertical bar gives -2.
                    int iXScrollBarCurPos = legendBox3D.m_horizontalScrollBar != null ? (int)legendBox3D.m_horizontalScrollBar.Value : 0;
                    int iYScrollBarCurPos = legendBox3D.m_verticalScrollBar != null ? (int)legendBox3D.m_verticalScrollBar.Value : -2;
                    for (int iDimLegendBox2 = 0; iDimLegendBox2 < legendLayout.qardl; iDimLegendBox2++)
                    {
                        for (int iDimLegendBox1 = 0; iDimLegendBox1 < legendLayout.qardn; iDimLegendBox1++)
                        {
                            // This break leaves only the inner loop, but every later inner loop
                            // breaks at once. The loop also stops when lsb is used up, so a header
                            // with no shown series after it (for example the last group with all
                            // series hidden) is never drawn.
                            if (iLegendItemIdx >= ls.Count || iSeriesIdx >= lsb.Count)
                                break;
                            bool bUpdateIdx;
                            // hendf is the header flag given as the third constructor argument
                            // when the entry was added.
                            if (ls[iLegendItemIdx].hendf)
                            {
                                //...in case of series categorization, draw only series type titles
                                khrkk(legendBox3D, legendLayout.qardg, legendLayout.qardh, iDimLegendBox1, iDimLegendBox2, legendLayout.qardo, legendLayout.qardm, iXScrollBarCurPos, iYScrollBarCurPos, legendLayout.qardk, legendLayout.qareb, legendBox3D.qqfjj, ls, iLegendItemIdx, out bUpdateIdx, llitemsDone);
                            }
                            else
                            {
                                // A series cell always consumes exactly one lsb slot.
                                bUpdateIdx = true;
                                // Title color defaults to qqfhc. With m_bUseSeriesTitlesColors it
                                // comes from the series through uxrws.
                                RD.ColorRD contourColor = legendBox3D.qqfhc;
                                object ser = lsb[iSeriesIdx];
                                if (legendBox3D.m_bUseSeriesTitlesColors && ser is SeriesBase3D)
                                {
                                    contourColor = (ser as SeriesBase3D).uxrws();
                                }
                                // khrjx turns the cell indices and scroll positions into text,
                                // checkbox, icon and element positions, and may update qaref by
                                // ref.
                                khrjx(legendBox3D, legendLayout.qardg, legendLayout.qardh, legendLayout.qardk, iXScrollBarCurPos, iYScrollBarCurPos, iDimLegendBox2, iDimLegendBox1, legendLayout.qardm, legendLayout.qardo, legendLayout.qardp, legendLayout.qarfg, bSurfaceLegendBoxes, out var iTextX, out var iTextY, out var iCheckBoxX, out var iCheckBoxY, out var iIconX, out var iIconY, out var iElemX, out var iElemY, ref legendLayout.qaref);
                                // Point-line and bar entries go to khrrb. Any other entry is
                                // handled as a SurfaceSeries3DBase by khrka, which also gets the
                                // palette and the units title of qqfpy when it has units.
                                if (lsb[iSeriesIdx] is Arction.WinForms.Charting.Series3D.PointLineSeries3D || lsb[iSeriesIdx] is BarSeries3D)
                                {
                                    khrrb(legendBox3D, lsb[iSeriesIdx], ls[iLegendItemIdx].hendd, contourColor, legendLayout.qarec, iCheckBoxX, iCheckBoxY, legendBox3D.qqfhw, iIconX, iIconY, legendLayout.qarei, legendLayout.qarej, iTextX, iTextY, legendBox3D.m_bShowCheckboxes, ref llitemsDone);
                                }
                                else
                                {
                                    SurfaceSeries3DBase ser2 = lsb[iSeriesIdx] as SurfaceSeries3DBase;
                                    khrka(iElemX, iElemY, iCheckBoxX, iCheckBoxY, ser2, legendLayout.qarec, ser2.m_bVisible, ser2.m_bShowInLegendBox, ser2.m_dContourLineWidth, ser2.qqfzg, ser2.m_fillStyle, ser2.m_title, ser2.m_palette, ser2.qqfpy.m_units != null ? ser2.qqfpy.m_units.m_strTitleText : null, 4, legendLayout.qardq, ref legendLayout.qaref, ref legendLayout.qareg, ref legendLayout.qareh, ls, llitemsDone, legendBox3D);
                                }
                            }
                            // Each visited cell advances iLegendItemIdx, while iSeriesIdx advances
                            // only when the cell used a series.
                            if (bUpdateIdx)
                                iSeriesIdx++;
                            iLegendItemIdx++;
                        }
                    }
                    // Texts are drawn only when khrys returns a clip rectangle with positive area,
                    // and the previous clip rectangle is restored afterwards.
                    RD.RectangleRD rcClipLegend = khrys(legendBox3D, false);
                    if (rcClipLegend.Height > 0 && rcClipLegend.Width > 0)
                    {
                        RD.RectangleRD rcClipOrig = m_rd.GetClipRect();
                        m_rd.SetClipRect(rcClipLegend);
                        m_rd.DrawRotatedStringBatch(llitemsDone, false);
                        m_rd.SetClipRect(rcClipOrig);
                    }
                }
                else
                {
                    // For other layouts the two grid loops are swapped, so the qardl dimension
                    // fills first, and positions come from khrjy, which receives qarfa instead of
                    // bSurfaceLegendBoxes.
                    int iXScrollBarCurPos = legendBox3D.m_horizontalScrollBar != null ? (int)legendBox3D.m_horizontalScrollBar.Value : 0;
                    int iYScrollBarCurPos = legendBox3D.m_verticalScrollBar != null ? (int)legendBox3D.m_verticalScrollBar.Value : -2;
                    // With qardn=2, qardl=3 and four entries, the cells visited as (dim1,dim2) are
                    // (0,0),(0,1),(0,2),(1,0).
                    for (int iDimLegendBox1 = 0; iDimLegendBox1 < legendLayout.qardn; iDimLegendBox1++)
                    {
                        for (int iDimLegendBox2 = 0; iDimLegendBox2 < legendLayout.qardl; iDimLegendBox2++)
                        {
                            if (iLegendItemIdx >= ls.Count || iSeriesIdx >= lsb.Count)
                                break;
                            bool bUpdateIdx;
                            if (ls[iLegendItemIdx].hendf)
                            {
                                //...in case of series categorization, draw only series type titles
                                khrkk(legendBox3D, legendLayout.qardg, legendLayout.qardh, iDimLegendBox1, iDimLegendBox2, legendLayout.qardo, legendLayout.qardm, iXScrollBarCurPos, iYScrollBarCurPos, legendLayout.qardk, legendLayout.qareb, legendBox3D.qqfjj, ls, iLegendItemIdx, out bUpdateIdx, llitemsDone);
                            }
                            else
                            {
                                bUpdateIdx = true;
                                RD.ColorRD contourColor = legendBox3D.qqfhc;
                                // Here the series color is read from m_title.qqfef only for
                                // point-line and bar series, so surface entries keep qqfhc.
                                if (legendBox3D.m_bUseSeriesTitlesColors)
                                {
                                    var serLine = lsb[iSeriesIdx] as PointLineSeries3D;
                                    var serBar = lsb[iSeriesIdx] as BarSeries3D;
                                    if (serLine != null)
                                    {
                                        contourColor = serLine.m_title.qqfef;
                                    }
                                    else if (serBar != null)
                                    {
                                        contourColor = serBar.m_title.qqfef;
                                    }
                                }

                                khrjy(legendBox3D, legendLayout.qardg, legendLayout.qardh, legendLayout.qardk, iXScrollBarCurPos, iYScrollBarCurPos, iDimLegendBox2, iDimLegendBox1, legendLayout.qardm, legendLayout.qardo, legendLayout.qardp, legendLayout.qarfg, legendLayout.qarfa, out var iTextX, out var iTextY, out var iCheckBoxX, out var iCheckBoxY, out var iIconX, out var iIconY, out var iElemX, out var iElemY, ref legendLayout.qaref);
                                if (lsb[iSeriesIdx] is PointLineSeries3D || lsb[iSeriesIdx] is BarSeries3D)
                                {
                                    khrrb(legendBox3D, lsb[iSeriesIdx], ls[iLegendItemIdx].hendd, contourColor, legendLayout.qarec, iCheckBoxX, iCheckBoxY, legendBox3D.qqfhw, iIconX, iIconY, legendLayout.qarei, legendLayout.qarej, iTextX, iTextY, legendBox3D.m_bShowCheckboxes, ref llitemsDone);
                                }
                                else
                                {
                                    // A surface series with null qqfpy is not drawn, but it still
                                    // uses up its cell and advances both indexes.
                                    if (lsb[iSeriesIdx].qqfpy != null)
                                    {
                                        SurfaceSeries3DBase ser = lsb[iSeriesIdx] as SurfaceSeries3DBase;
                                        // khrjz also receives qards and whether qqfpy is reversed.
                                        khrjz(iElemX, iElemY, ser, legendLayout.qarec, legendLayout.qards, ser.qqfpy.m_bReversed, iCheckBoxX, iCheckBoxY, ser.m_bVisible, ser.m_bShowInLegendBox, ser.m_dContourLineWidth, ser.qqfzg, ser.m_fillStyle, ser.m_title, ser.m_palette, ser.qqfpy.m_units != null ? ser.qqfpy.m_units.m_strTitleText : null, 4, legendLayout.qardq, ref legendLayout.qaref, ref legendLayout.qareg, ref legendLayout.qareh, ls, llitemsDone, legendBox3D);
                                    }
                                }
                            }
                            if (bUpdateIdx)
                            {
                                iSeriesIdx++;
                            }
                            iLegendItemIdx++;
                        }
                    }
                    //3D: Draw text
                    RD.RectangleRD rcClipLegend = khrys(legendBox3D, false);
                    if (rcClipLegend.Height > 0 && rcClipLegend.Width > 0)
                    {
                        RD.RectangleRD rcClipOrig = m_rd.GetClipRect();
                        m_rd.SetClipRect(rcClipLegend);
                        m_rd.DrawRotatedStringBatch(llitemsDone, false);
                        m_rd.SetClipRect(rcClipOrig);
                    }
                }
                #endregion
            }
            // Sets Flat back after the Gouraud switch made before drawing.
            if(m_view3D.m_bUseFlatShading)
                m_rd.SetRenderState<RD.ShadeMode>(RD.RenderState.ShadeMode, ExtensionsClass.xcxgr(ShadeMode.Flat));

            //Turn off scissor test
            m_rd.SetClipRect(RD.RectangleRD.Empty);

            // Anti-aliasing is turned on here whatever its state was before the call.
            m_rd.EnableAntiAlias(true);
        }

        /// <summary>
        /// Measures one series for legend layout and grows the running maxima passed by ref.
        /// Callers can call it once per series with the same variables to size a column.
        /// rcTitleExtent is the title extent supplied by the caller, and fqrgc may change it. For
        /// entries without a surface scale, iMaxElemHeightCurCol is set to the title height instead
        /// of being compared.
        /// </summary>
        internal static void khrqy(Arction.WinForms.Charting.Views.View3D.LegendBox3D legendBox3D, LightningChart.onyai MeasureTextExtent, bool bCheckSkip, ref float fMaxElemWidthCurCol, ref int iMaxElemHeightCurCol, ref int iMaxTitleExtentDim1, ref int iMaxTitleExtentDim2, ref int iMaxFirstLabelWidth, ref int iMaxLastLabelWidth, ref int iMaxLabelWidth, ref int iMaxLabelHeight, SeriesBase3D ser, ref RD.RectangleRD rcTitleExtent)
        {
            // Element width starts at 4 and gains checkbox size + 4, icon size + 4 and the widest
            // title. For example, qqfhw=12, qqfhh=16 and a title width of 60 give 4+16+20+60=100.
            int iElemExtraOffsH = 4;
            // Uses the same vertical-layout test as khrqx, so measuring and drawing agree on which
            // dimension is which.
            bool bVerticalLayout = legendBox3D.m_layout == LegendBoxLayout.Normal || legendBox3D.m_layout == LegendBoxLayout.HorizontalRowSpan;
            Arction.WinForms.Charting.Titles.SeriesTitle3DBase title = null;
            bool bLegendBoxPaletteSolid = true;
            Arction.WinForms.Charting.Views.LegendBoxSurfaces legendBoxSurfacePalette = null;
            ValueRangePalette palette = null;
            string strValuePointResFormat = "";
            
            if (ser is PointLineSeries3D)
            {
                title = (ser as PointLineSeries3D).m_title;
            }
            else if(ser is BarSeries3D)
            {
                title = (ser as BarSeries3D).m_title;
            }
            else if(ser is SurfaceSeries3DBase) 
            {
                SurfaceSeries3DBase ser2 = ser as SurfaceSeries3DBase;
                title = ser2.m_title;
                // A surface series gets palette-scale sizing only when the shared
                // m_legendBoxSurfaceScale is visible, and legendBoxSurfacePalette then stays
                // non-null.
                if(legendBox3D.m_legendBoxSurfaceScale.m_bVisible) 
                {
                    legendBoxSurfacePalette = legendBox3D.m_legendBoxSurfaceScale;
                }
                
                palette = ser2.m_palette;
                // The fqrge result decides below whether label height is added to the element
                // height.
                bLegendBoxPaletteSolid = eexgw.fqrge(palette);
            }
            #region Determine [Maximum Width of those Texts those are placed beside checkbox and/or icon] 
            // For series types not matched above, title stays null and the title maxima are left
            // unchanged.
            if (title != null)
            {
                if(legendBoxSurfacePalette != null)
                {
                    // With the scale title at Top, width counts along dim1 and height along dim2.
                    // For other positions the two are swapped.
                    if (legendBox3D.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                    {
                        if (iMaxTitleExtentDim1 < rcTitleExtent.Width)
                        {
                            iMaxTitleExtentDim1 = (int)rcTitleExtent.Width;
                        } 
                        if (iMaxTitleExtentDim2 < rcTitleExtent.Height)
                        {
                            iMaxTitleExtentDim2 = (int)rcTitleExtent.Height;
                        } 
                    }
                    else 
                    {
                        if (iMaxTitleExtentDim1 < rcTitleExtent.Height)
                        {
                            iMaxTitleExtentDim1 = (int)rcTitleExtent.Height;
                        }
                        if (iMaxTitleExtentDim2 < rcTitleExtent.Width)
                        {
                            iMaxTitleExtentDim2 = (int)rcTitleExtent.Width;
                        } 
                    }
                }
                else 
                {
                    if (iMaxTitleExtentDim1 < rcTitleExtent.Width)
                    {
                        iMaxTitleExtentDim1 = (int)rcTitleExtent.Width;
                    }
                    if (iMaxTitleExtentDim2 < rcTitleExtent.Height)
                    {
                        iMaxTitleExtentDim2 = (int)rcTitleExtent.Height;
                    } 
                }
            }
            #endregion

            // Palette labels are measured for every series, and with a null palette khrqz changes
            // nothing.
            khrqz(palette, ser, MeasureTextExtent, legendBox3D.qqfid, ref iMaxFirstLabelWidth, ref iMaxLastLabelWidth, ref iMaxLabelWidth, ref iMaxLabelHeight);

            #region Determine [Maximum Size of Legend Box Element]
            #region Finalize maximum element width
            if (bVerticalLayout)
            {
                if (legendBoxSurfacePalette != null) 
                {
                    // With a surface scale, fqrgc computes the element width itself, starting from
                    // the initial offset of 4.
                    eexgw.fqrgc(legendBox3D, legendBoxSurfacePalette, bCheckSkip, iElemExtraOffsH, MeasureTextExtent, ref fMaxElemWidthCurCol, ser, palette, strValuePointResFormat, ref rcTitleExtent);
                }
                else 
                {
                    if (legendBox3D.m_bShowCheckboxes)
                    {
                        iElemExtraOffsH += legendBox3D.qqfhw + 4;
                    }
                    if (legendBox3D.m_bShowIcons)
                    {
                        iElemExtraOffsH += legendBox3D.qqfhh + 4;
                    }
                    iElemExtraOffsH += iMaxTitleExtentDim1;

                    if (fMaxElemWidthCurCol < iElemExtraOffsH)
                    {
                        fMaxElemWidthCurCol = iElemExtraOffsH;
                    }

                    // The current column height follows the last measured title instead of the
                    // tallest one.
                    iMaxElemHeightCurCol = (int)rcTitleExtent.Height;

                }
            }
            else 
            {
                if(legendBoxSurfacePalette != null) 
                {
                    eexgw.fqrgc(legendBox3D, legendBoxSurfacePalette, bCheckSkip, iElemExtraOffsH, MeasureTextExtent, ref fMaxElemWidthCurCol, ser, palette, strValuePointResFormat, ref rcTitleExtent);
                }
                else 
                {
                    if (legendBox3D.m_bShowCheckboxes)
                    {
                        iElemExtraOffsH += legendBox3D.qqfhw + 4;
                    }
                    // Unlike the vertical branch, the horizontal branch leaves icon width out when
                    // bCheckSkip is set.
                    if (legendBox3D.m_bShowIcons && !bCheckSkip)
                    {
                        iElemExtraOffsH += legendBox3D.qqfhh + 4;
                    }
                    iElemExtraOffsH += iMaxTitleExtentDim1;
                    if (fMaxElemWidthCurCol < iElemExtraOffsH)
                    {
                        fMaxElemWidthCurCol = iElemExtraOffsH;
                    }
                    iMaxElemHeightCurCol = (int)rcTitleExtent.Height;
                } 
            }
            #endregion Finalize maximum element width
            
            // Surface-scale height with the title at Top is 4 + title dim2 + 4 + scale size + 4,
            // plus label height when the palette is solid. A title of 14, scale 20 and labels 12
            // give 4+18+24+12=58.
            if(legendBoxSurfacePalette != null)
            {
                int iMaxElemHeight_ = 4;
                if(legendBox3D.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top) 
                {
                    iMaxElemHeight_ += iMaxTitleExtentDim2+4;
                    if (legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
                    {
                        if (bVerticalLayout)
                        {
                            iMaxElemHeight_ += legendBoxSurfacePalette.m_iScaleSizeDim2+4;
                        }
                        else
                        {
                            iMaxElemHeight_ += legendBoxSurfacePalette.m_iScaleSizeDim1+4;
                        }
                        if (bLegendBoxPaletteSolid)
                        {
                            iMaxElemHeight_ += iMaxLabelHeight;
                        }
                    }
                }
                else 
                {
                    // For other title positions, the larger of title width and scale size is used.
                    // A title width of 50, scale 20 and solid labels of 12 give 4+16+54=74.
                    int plusAxisComponents = 0;
                    if (legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
                    {
                        if (bVerticalLayout)
                        {
                            plusAxisComponents = legendBoxSurfacePalette.m_iScaleSizeDim2;
                        }
                        else
                        {
                            plusAxisComponents = legendBoxSurfacePalette.m_iScaleSizeDim1;
                        }
                        if (bLegendBoxPaletteSolid)
                        {
                            iMaxElemHeight_ += iMaxLabelHeight + 4;
                        }
                    }
                    // The scale size comes from m_iScaleSizeDim2 in vertical layout and from
                    // m_iScaleSizeDim1 otherwise, and it is 0 when the scale is hidden.
                    if (plusAxisComponents < rcTitleExtent.Width)
                    {
                        iMaxElemHeight_ += (int)rcTitleExtent.Width+4;
                    }
                    else
                    {
                        iMaxElemHeight_ += plusAxisComponents+4;
                    }
                }
                // Unlike the plain-title case, a surface-scale height can only raise the column
                // height.
                if(iMaxElemHeightCurCol < iMaxElemHeight_) 
                {
                    iMaxElemHeightCurCol = iMaxElemHeight_;
                }
            }
            #endregion
        }

        /// <summary>
        /// Measures palette labels with the given font. The first label (formatted by fqrgf with
        /// index -1) sets plusCompsMax1, the last (index count-1) sets plusCompsMax2, and the
        /// widest of all indexes sets plusCompsMax3. iMaxAxisLabelHeightW takes the tallest of
        /// them. Each maximum only grows, and a null or empty qqfgy leaves all four unchanged.
        /// </summary>
        private static void khrqz(ValueRangePalette palette, object ser, LightningChart.onyai MeasureTextExtent, Arction.RenderingDefinitions.SharedFont font, ref int plusCompsMax1, ref int plusCompsMax2, ref int plusCompsMax3, ref int iMaxAxisLabelHeightW)
        {
            // The count of qqfgy decides how many labels exist.
            if (palette != null && palette.qqfgy.Count > 0)
            {
                string strLabelInfo = eexgw.fqrgf(ser, palette, -1);
                RD.RectangleRD r = MeasureTextExtent(strLabelInfo, font);

                //Check in case of first label 
                if (plusCompsMax1 < r.Width)
                {
                    plusCompsMax1 = (int)r.Width;
                }
                if (iMaxAxisLabelHeightW < r.Height)
                {
                    iMaxAxisLabelHeightW = (int)r.Height;
                } 

                //Check in case of last label 
                int numOfLabels = palette.qqfgy.Count;
                if (0 < numOfLabels)
                {
                    // With three entries in qqfgy, the last label is formatted with index 2.
                    strLabelInfo = eexgw.fqrgf(ser, palette, numOfLabels-1);
                    r = MeasureTextExtent(strLabelInfo, font);
                    if (plusCompsMax2 < r.Width)
                    {
                        plusCompsMax2 = (int)r.Width;
                    }
                    if (iMaxAxisLabelHeightW < r.Height)
                    {
                        iMaxAxisLabelHeightW = (int)r.Height;
                    }

                    //Determine length for max components
                    for (int i = 0; i < numOfLabels; i++)
                    {
                        strLabelInfo = eexgw.fqrgf(ser, palette, i);
                        r = MeasureTextExtent(strLabelInfo, font);
                        if (plusCompsMax3 < r.Width)
                        {
                            plusCompsMax3 = (int)r.Width;
                        }
                        if (iMaxAxisLabelHeightW < r.Height)
                        {
                            iMaxAxisLabelHeightW = (int)r.Height; //Needed at least for verticalLayout
                        }
                    }
                }
            }
        }

#pragma warning disable IDE0051
        /// <summary>
        /// Builds a Fill with no parent node for one palette step. Paletted styles with no steps
        /// give solid transparent. A Steps palette, a single step or the first step give the solid
        /// step color. Any other step gives a linear gradient from the previous step's color to its
        /// own. For example, with steps blue, green and red, iStepIndex 2 and a vertical
        /// non-reversed gradient, the fill runs green to red at 90.
        /// </summary>
        private static Fill khrra(SurfaceFillStyle fillStyle, ValueRangePalette palette, System.Collections.Generic.List<PaletteStep> steps, RD.ColorRD toneColor, int iStepIndex, bool bHorizontal, bool bReversed)
        {
            Fill fill = new Fill((IChartNode)null);
            switch (fillStyle)
            {
                case SurfaceFillStyle.None:
                    fill.m_enumStyle = RectFillStyle.None;
                    break;
                case SurfaceFillStyle.PalettedByY:
                case SurfaceFillStyle.PalettedByValue:
                    // With paletted styles, iStepIndex must lie inside steps whenever steps is
                    // non-empty.
                    if (steps == null || steps.Count < 1)
                    {
                        fill.qqfef = RD.ColorRD.Transparent;
                        fill.qqfej = fill.qqfef;
                        fill.m_enumGradientFillType = GradientFill.Solid;
                    }
                    else if (palette.m_type == ValuePaletteType.Steps || steps.Count < 2 || iStepIndex == 0)
                    {
                        fill.qqfef = steps[iStepIndex].qqfef;
                        fill.qqfej = steps[iStepIndex].qqfef;
                        fill.m_enumGradientFillType = GradientFill.Solid;
                    }
                    else
                    {
                        fill.qqfef = steps[iStepIndex - 1].qqfef;
                        fill.qqfej = steps[iStepIndex].qqfef;
                        if (bHorizontal)
                        {
                            fill.m_dGradientDirection = 0.0;
                        }
                        else
                        {
                            // A vertical gradient runs at 90, or at 270 when reversed, and a
                            // horizontal one at 0.
                            fill.m_dGradientDirection = bReversed ? 270.0 : 90.0;
                        }
                        fill.m_enumGradientFillType = GradientFill.Linear;
                    }
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    break;
                // Toned uses the single tone color as both fill colors.
                case SurfaceFillStyle.Toned:
                    fill.qqfef = toneColor;
                    fill.qqfej = toneColor;
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    break;
                // FromSurfacePoints uses a fixed red-to-violet gradient at 90 when horizontal and
                // 0 otherwise, which is the reverse of the paletted case. m_enumStyle keeps its
                // constructor value here.
                case SurfaceFillStyle.FromSurfacePoints:
                    fill.qqfef = RD.ColorRD.Red;
                    fill.qqfej = RD.ColorRD.Violet;
                    if (bHorizontal)
                    {
                        fill.m_dGradientDirection = 90.0;
                    }
                    else
                    {
                        fill.m_dGradientDirection = 0.0;
                    }
                    fill.m_enumGradientFillType = GradientFill.Linear;
                    break;
                default:
                    break;
            }
            return fill;
        }
#pragma warning restore IDE0051
        /// <summary>
        /// Draws one point-line or bar legend entry: the icon when icons are shown, the title
        /// queued into textItems, and the checkbox when bShowCheckBox is set. The title hit
        /// rectangle is stored in qqfni.vkbus and the checkbox one in vkbur, each Empty when
        /// clipped away.
        /// </summary>
        private void khrrb(Arction.WinForms.Charting.Views.LegendBoxBase legendBox, object seriesObject, string strTitle, RD.ColorRD titleColor, Arction.RenderingDefinitions.SharedFont titleFont, int iCheckBoxX, int iCheckBoxY, int iCheckBoxSize, int iIconX, int iIconY, int iIconWidth, int iIconHeight, int iTextX, int iTextY, bool bShowCheckBox, ref List<RD.BatchTextDrawItem> textItems)
        {
            if (legendBox.m_bShowIcons)
            {
                bool bCheckSkip = false;
                // bCheckSkip is set when any present scroll bar is not in Enabled mode. It forces
                // icon draw data to be rebuilt on every call.
                if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.qqffz != ScrollBarVisibilityMode.Enabled)
                    bCheckSkip = true;
                if (legendBox.m_verticalScrollBar != null && legendBox.m_verticalScrollBar.qqffz != ScrollBarVisibilityMode.Enabled)
                    bCheckSkip = true;

                //Draw 2D icon
                if (seriesObject is SeriesBase3D)
                {
                    SeriesBase3D ser = seriesObject as SeriesBase3D;

                    if (seriesObject is BarSeries3D)
                    {
                        //Draw icon
                        if (ser.qqfnj == null || legendBox.qqffk | bCheckSkip)
                        {
                            // The previous draw data is disposed before being replaced, so render
                            // resources are not held twice.
                            Arction.RenderingEngine.DrawData.Dispose(ser.qqfnj);
                            // The bar icon is centered at iIconX plus half the icon width. With
                            // iIconX=100 and width 16, the center x is 108.
                            ser.qqfnj = m_rd.Make3DBarShape2DDrawData(new RD.PointFloat(iIconX + ((float)iIconWidth * 0.5f), iIconY), new RD.SizeFloat(iIconWidth, iIconHeight), ((BarSeries3D)seriesObject).m_shape, ser.m_material.qqfne.m_diffuseColor);
                        }
                        // The icon rectangle starts half the icon width above iIconY. khryr clips
                        // it to the legend and returns whether any part remains, and drawing is
                        // scissored to it before the previous clip is restored.
                        RD.RectangleRD r = new RD.RectangleRD((float)iIconX, (float)(iIconY - iIconWidth / 2), (float)iIconWidth, (float)iIconHeight);
                        if (khryr(legendBox, ref r, false))
                        {
                            RD.RectangleRD rcClipOrigLb = m_rd.GetClipRect();
                            m_rd.SetClipRect(r);
                            m_rd.DrawWithDrawData(ser.qqfnj);
                            m_rd.SetClipRect(rcClipOrigLb);
                        }
                    }
                    else if (seriesObject is PointLineSeries3D)
                    {
                        PointLineSeries3D series = seriesObject as PointLineSeries3D;
                        // Point and line icons are built and drawn independently, so a series
                        // showing both gets them overlaid in the same rectangle.
                        if (series.m_bPointsVisible)
                        {
                            //Draw icon
                            if (series.qqgcf == null || legendBox.qqffk | bCheckSkip)
                            {
                                Arction.RenderingEngine.DrawData.Dispose(series.qqgcf);
                                // Here the center offset is cut to an int, so an icon width of 15
                                // gives an offset of 7.
                                series.qqgcf = m_rd.MakeShapeDrawData(new RD.PointFloat(iIconX + (int)(((float)iIconWidth) * 0.5f), iIconY), iIconWidth, iIconHeight, series.m_pointStyle.m_shape, series.m_material.qqfne.m_diffuseColor);
                            }
                            RD.RectangleRD r = new RD.RectangleRD((float)iIconX, (float)(iIconY - iIconWidth / 2), (float)iIconWidth, (float)iIconHeight);
                            if (khryr(legendBox, ref r, false))
                            {
                                RD.RectangleRD rcClipOrigLb = m_rd.GetClipRect();
                                m_rd.SetClipRect(r);
                                m_rd.DrawWithDrawData(series.qqgcf);
                                m_rd.SetClipRect(rcClipOrigLb);
                            }
                        }
                        if (series.m_bLineVisible)
                        {
                            //Draw icon
                            if (series.qqfwe == null || legendBox.qqffk | bCheckSkip)
                            {
                                // DisposeAndNull also clears the field before it is reassigned.
                                Arction.RenderingEngine.DrawData.DisposeAndNull(ref series.qqfwe);
                                // The line icon is a horizontal segment from iIconX to
                                // iIconX+iIconWidth at iIconY, drawn with the series line width,
                                // pattern and anti-aliasing.
                                series.qqfwe = m_rd.MakeLegendIconLineDrawData(
                                    (int)iIconWidth,
                                    new RD.PointFloat[] {
                                        new RD.PointFloat(iIconX,iIconY),
                                        new RD.PointFloat(iIconX+ iIconWidth,iIconY)
                                    },
                                    false,
                                    (float)series.m_lineStyle.m_dWidth,
                                    series.m_lineStyle.m_enumPattern,
                                    series.m_lineStyle.m_enumAntiAliasing,
                                    series.m_lineStyle.qqfep,
                                    RD.LineJointMitering.Round, true, false
                                    );
                            }
                            RD.RectangleRD r = new RD.RectangleRD((float)iIconX, (float)(iIconY - iIconWidth / 2), (float)iIconWidth, (float)iIconHeight);
                            if (khryr(legendBox, ref r, false))
                            {
                                RD.RectangleRD rcClipOrigLb = m_rd.GetClipRect();
                                m_rd.SetClipRect(r);
                                m_rd.DrawWithDrawData(series.qqfwe);
                                m_rd.SetClipRect(rcClipOrigLb);
                            }
                        }
                    }
                }
            }

            //Draw text
            SeriesBase3D seriesBase = seriesObject as SeriesBase3D;
            // The title extent is measured once when still Empty, and is then only moved to the
            // current text position.
            if (seriesBase.qqfni.vkbus == RD.RectangleRD.Empty)
            {
                seriesBase.qqfni.vkbus = dsvcm(strTitle, titleFont);
            }
            seriesBase.qqfni.vkbus.X = iTextX;
            seriesBase.qqfni.vkbus.Y = iTextY;

            RD.RectangleRD rcDrawnText = RD.RectangleRD.Empty;

            // The highlight color qqfgz replaces the title color while the mouse is over the
            // series with highlighting enabled, or while the series is highlighted.
            if ((seriesBase.qqfer == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || seriesBase.IsHighlighted())
            {
                titleColor = legendBox.qqfgz;
            }

            // Measuring again gives the full text size, so the rectangle can be compared with its
            // clipped width.
            var psr = dsvcm(strTitle, titleFont); 

            RD.RectangleRD rcSeriesTitleExt = new RD.RectangleRD(iTextX, iTextY, psr.Width, psr.Height);

            // When clipping narrows the title, khryp shortens strTitle to fit. The text is only
            // queued here, and the stored hit rectangle uses the clipped, int-truncated bounds.
            if (khryr(legendBox, ref rcSeriesTitleExt, false))
            {
                if (rcSeriesTitleExt.Width < psr.Width)
                {
                    khryp(ref strTitle, titleFont, dsvcm, ref rcSeriesTitleExt, iTextX);
                }
                textItems.Add(new RD.BatchTextDrawItem(legendBox, null, strTitle, new RD.PointFloat(iTextX, iTextY), titleFont, titleColor, RD.Alignment.Near, RD.Alignment.Near, 0.0, ref rcDrawnText));
                seriesBase.qqfni.vkbus = new RD.RectangleRD((int)rcSeriesTitleExt.X, (int)rcSeriesTitleExt.Y, (int)rcSeriesTitleExt.Width, (int)rcSeriesTitleExt.Height);
            }
            else
            {
                // A title fully outside the legend gets an Empty hit rectangle, so it no longer
                // matches hit tests.
                seriesBase.qqfni.vkbus = RD.RectangleRD.Empty;
            }

            if (bShowCheckBox)
            {
                #region Check box
                bool bChecked = false;

                RD.RectangleRD rcElem = new RD.RectangleRD((float)iCheckBoxX, (float)iCheckBoxY, (float)iCheckBoxSize, (float)iCheckBoxSize);
                // The checkbox is drawn only if part of it is inside the legend, and its checked
                // state mirrors the series m_bVisible.
                if (khryr(legendBox, ref rcElem, false))
                {
                    var checkSeries = seriesObject as SeriesBase3D;
                    if (checkSeries != null)
                    {
                        bChecked = checkSeries.m_bVisible;
                        checkSeries.qqfni.vkbur = new RD.RectangleRD((int)rcElem.X, (int)rcElem.Y, (int)rcElem.Width, (int)rcElem.Height);
                    }

                    var scissorPrev = m_rd.GetClipRect();
                    m_rd.SetClipRect(rcElem);

                    // Checkbox colors come from the view's 3D legend box, while qqfhg comes from
                    // the legendBox argument.
                    m_rd.DrawCheckBox(iCheckBoxX, iCheckBoxY, iCheckBoxSize, legendBox.qqfhg, bChecked, m_view3D.m_legendBox3D.qqfha, m_view3D.m_legendBox3D.qqfhb);

                    m_rd.SetClipRect(scissorPrev);
                }
                else
                {
                    // A clipped-away checkbox still reads m_bVisible, but its hit rectangle is
                    // cleared.
                    var checkSeries = seriesObject as SeriesBase3D;
                    if (checkSeries != null)
                    {
                        bChecked = checkSeries.m_bVisible;
                        checkSeries.qqfni.vkbur = RD.RectangleRD.Empty;
                    }
                }
                #endregion
            }

        }
        #endregion
    }
}
