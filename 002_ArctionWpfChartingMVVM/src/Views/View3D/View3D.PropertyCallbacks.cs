/*
 * Builds the 3D view's legend-box layout and reacts to changes of the view's dependency
 * properties. ixlrw goes through the view's 3D series in three steps. It first passes each shown
 * surface series, with its title, palette and units, to the ryedj helpers for the surface scale.
 * It then measures each shown series title and turns the summed width or height into row and
 * column counts for the legend's LegendBoxLayout, and finally hands those counts to ryedj.tatwr,
 * whose results go into the returned ryecl. The data cursor members create, replace, return and
 * refresh the single m_dataCursor, while the static callbacks compare each incoming value with the
 * stored one, hand it on or swap collection ownership, and then mostly call ckvgs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Titles;
namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Returns a new ryecl made for m_legendBox3D at the given scale. Each layout value is
        /// either left as that constructor sets it or written below, mostly through ref and out
        /// arguments, so this one object carries all results between the ryedj, ViewBase and
        /// LightningChart helper calls.
        /// </summary>
        internal ryecl ixlrw(float scale, LightningChart.yvqdy context)
        {

            ryecl legendLayout = new ryecl(m_legendBox3D, context, scale);
            // When xmhzh is not a LightningChart, the layout is returned as constructed with
            // nothing measured, because the wrapping limits later come from the chart's rdxkc and
            // rdxkb.
            LightningChart chart = this.xmhzh as LightningChart;
            if (chart == null)
            {
                return legendLayout;
            }


            // The same list feeds the non-surface check and both measuring passes below, so all
            // three see one set of series.
            List<SeriesBase3D> listSeriesOK = this.GetAll3DSeries();

            //
            //Check if all visible series are surface series.
            //
            foreach (SeriesBase3D series in listSeriesOK)
            {
                // unjod is cleared as soon as one shown series is not a surface series. Hidden
                // series and surface series leave it untouched, and the break stops at the first
                // match because later series cannot change the outcome.
                if (series as SurfaceSeries3DBase == null)
                {
                    if (series.m_bShowInLegendBox)
                    {
                        legendLayout.unjod = false;
                        break;
                    }
                }
            }


            //
            //Update LegendBox size.
            //
            LegendBox3D legend = this.m_legendBox3D;
            {
                //SurfaceScale.
                int iLeftSpanW = 0;
                // These span sums start at zero. tatwk grows them through ref for each surface
                // series and tatwl reads them; the measuring passes later hand some of them to
                // cslyu as well.
                int iRightSpanW = 0;
                int iTopSpanH = 0;
                int iBottomSpanH = 0;
                int iMiddleSpanW = 0;
                int iMiddleSpanH = 0;
                {
                    // The scale border width is doubled into one value that both tatwk and tatwl
                    // receive; a width of 3 gives 6.
                    int iSurfaceScaleBorderOutside = this.m_legendBox3D.m_legendBoxSurfaceScale.m_iScaleBorderWidth * 2;

                    {
                        // Each measured palette is checked with tatwp and the results are OR-ed
                        // together, so this ends true if any one palette gives true. tatwl
                        // receives it once after the loop.
                        bool bRightAlignedMaximumSeriesTitle = false;
                        {
                            // Series reach tatwk in the order this list returns them, with one
                            // call per shown series.
                            List<SurfaceSeries3DBase> listSurfaceSorted = this.GetAll3DSurfaceSeries();

                            // unjoj is true only when at least one surface series exists and the
                            // legend's surface scale is visible. An empty list makes it false, so
                            // neither tatwk nor tatwl runs.
                            legendLayout.unjoj = listSurfaceSorted.Count > 0 && legend.m_legendBoxSurfaceScale.m_bVisible;
                            foreach (SurfaceSeries3DBase series in listSurfaceSorted)
                            {
                                // A surface series is skipped when it is hidden from the legend or
                                // its xmila is null, since the units title below is read through
                                // xmila.
                                if (series.m_bShowInLegendBox && series.xmila != null)
                                {
                                    //
                                    //Get series title text and color palette.
                                    //
                                    BorderedFilledTitle seriesTitle = null;
                                    ValueRangePalette palette = null;
                                    string strUnits = "";

                                    // The three known surface kinds read title, palette and units
                                    // the same way. A surface series of any other kind keeps a
                                    // null title and palette and an empty units string.
                                    if (series as WaterfallSeries3D != null)
                                    {
                                        WaterfallSeries3D s = series as WaterfallSeries3D;

                                        seriesTitle = s.m_title;
                                        palette = s.m_palette;
                                        // Units stay an empty string when xmila has no m_units.
                                        if (s.xmila.m_units != null)
                                        {
                                            strUnits = s.xmila.m_units.m_strTitleText;
                                        }
                                    }
                                    else if (series as SurfaceGridSeries3D != null)
                                    {
                                        SurfaceGridSeries3D s = series as SurfaceGridSeries3D;

                                        seriesTitle = s.m_title;
                                        palette = s.m_palette;
                                        if (s.xmila.m_units != null)
                                        {
                                            strUnits = s.xmila.m_units.m_strTitleText;
                                        }
                                    }
                                    else if (series as SurfaceMeshSeries3D != null)
                                    {
                                        SurfaceMeshSeries3D s = series as SurfaceMeshSeries3D;

                                        seriesTitle = s.m_title;
                                        palette = s.m_palette;
                                        if (s.xmila.m_units != null)
                                        {
                                            strUnits = s.xmila.m_units.m_strTitleText;
                                        }
                                    }

                                    // unjoj does not change inside the loop, so either every shown
                                    // series goes through tatwk or only title line counts are
                                    // taken.
                                    if (legendLayout.unjoj)
                                    {
                                        // tatwk measures this series' scale entry and widens the
                                        // running maxima, span sums and unjmt through its ref
                                        // arguments; the fixed 4 is passed unchanged for every
                                        // series.
                                        ryedj.tatwk(legend, legend.m_legendBoxSurfaceScale, legendLayout.unjod, legend.m_layout, 4, legendLayout.unjnf, legendLayout.unjng, legendLayout.unjnh, iSurfaceScaleBorderOutside, series, palette, seriesTitle, strUnits, context, ref legendLayout.unjmu, ref legendLayout.unjmv, ref legendLayout.unjmw, ref legendLayout.unjmx, ref iLeftSpanW, ref iRightSpanW, ref iTopSpanH, ref iBottomSpanH, ref iMiddleSpanW, ref iMiddleSpanH, ref legendLayout.unjna, ref legendLayout.unjnb, ref legendLayout.unjmt);
                                        bRightAlignedMaximumSeriesTitle |= ryedj.tatwp(palette);
                                    }
                                    else
                                    {
                                        // Without a visible scale only the title's line count
                                        // matters. unjmt keeps the largest count of '\n'-separated
                                        // lines, so a title "Level\nmm" raises it to 2 if it was
                                        // lower.
                                        string[] lines = seriesTitle.m_strTitleText.Split('\n');
                                        if (legendLayout.unjmt < lines.Length)
                                        {
                                            legendLayout.unjmt = lines.Length;
                                        }
                                    }
                                }
                            }


                            // tatwl runs once, after every series has been accumulated, and turns
                            // the collected maxima and span sums into unjni, unjnj and unjnk.
                            if (legendLayout.unjoj)
                            {
                                ryedj.tatwl(legend, legend.m_legendBoxSurfaceScale, legendLayout.unjmu, legendLayout.unjmv, legendLayout.unjmw, legendLayout.unjmx, iLeftSpanW, iRightSpanW, iTopSpanH, iBottomSpanH, iMiddleSpanW, iMiddleSpanH, legendLayout.unjna, legendLayout.unjnb, bRightAlignedMaximumSeriesTitle, legendLayout.unjng, iSurfaceScaleBorderOutside, context, ref legendLayout.unjni, ref legendLayout.unjnj, ref legendLayout.unjnk);
                            }
                        }
                    }
                }

                {
                    //Series.
                    if (listSeriesOK.Count > 0)
                    {
                        // When ixlrq returns true, hvgew and then wxqfn run before any series
                        // title is measured.
                        if (this.ixlrq())
                        {
                            this.hvgew();
                            this.wxqfn();
                        }


                        // The row count starts at 1, and the row height is raised to at least
                        // unjnm plus twice unjmn and to at least unjnb. With unjmp 16, unjnm 14
                        // and unjmn 2 it becomes 18, then unjnb 20 lifts it to 20.
                        legendLayout.unjmo = 1;
                        legendLayout.unjmp = Math.Max(legendLayout.unjmp, legendLayout.unjnm + legendLayout.unjmn * 2);
                        legendLayout.unjmp = Math.Max(legendLayout.unjmp, legendLayout.unjnb);
                        // The column width and fMaxTextWidth both start from the float unjna, with
                        // the column width truncated to int.
                        legendLayout.unjmr = (int)legendLayout.unjna;
                        float fMaxTextWidth = legendLayout.unjna;
                        // cslyu fills lvAx0, lvAx1 and lvAy1 through ref; the vertical branch
                        // treats lvAx0 as the height of the series just measured.
                        int lvAx0 = 0;
                        int iSurfaceScaleRequiredWidth = 0;
                        int lvAx1 = 0;
                        int lvAy1 = 0;

                        //Series order.
                        int iTotalShownSeries = 0;
                        // With SeriesType categorization each series kind gets at most one hvgem
                        // call, made for the first series of that kind shown in the legend. The
                        // call gets that kind's legend member and may update the kind's flag and
                        // iTotalShownSeries through ref.
                        if (legend.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                        {
                            // Only the point-line and bar lists are checked for null here; the
                            // waterfall, surface grid and surface mesh lists are iterated
                            // directly.
                            if (this.m_listPointLineSeries3D != null)
                            {
                                foreach (PointLineSeries3D series in this.m_listPointLineSeries3D)
                                {
                                    if (series.m_bShowInLegendBox)
                                    {
                                        ViewBase.hvgem(context, legend.xmijw, legendLayout, ref legendLayout.unjof, ref iTotalShownSeries);
                                        break;
                                    }
                                }
                            }
                            if (this.m_listBarSeries3D != null)
                            {
                                foreach (BarSeries3D series in this.m_listBarSeries3D)
                                {
                                    if (series.m_bShowInLegendBox)
                                    {
                                        ViewBase.hvgem(context, legend.xmijv, legendLayout, ref legendLayout.unjnu, ref iTotalShownSeries);
                                        break;
                                    }
                                }
                            }
                            foreach (WaterfallSeries3D series in this.m_listWaterfallSeries3D)
                            {
                                if (series.m_bShowInLegendBox)
                                {
                                    ViewBase.hvgem(context, legend.xmiju, legendLayout, ref legendLayout.unjog, ref iTotalShownSeries);
                                    break;
                                }
                            }
                            foreach (SurfaceGridSeries3D series in this.m_listSurfaceGridSeries3D)
                            {
                                if (series.m_bShowInLegendBox)
                                {
                                    ViewBase.hvgem(context, legend.xmijx, legendLayout, ref legendLayout.unjoh, ref iTotalShownSeries);
                                    break;
                                }
                            }
                            foreach (SurfaceMeshSeries3D series in this.m_listSurfaceMeshSeries3D)
                            {
                                if (series.m_bShowInLegendBox)
                                {
                                    ViewBase.hvgem(context, legend.xmijy, legendLayout, ref legendLayout.unjoi, ref iTotalShownSeries);
                                    break;
                                }
                            }


                            if (0 < iSurfaceScaleRequiredWidth)
                            {
                                iSurfaceScaleRequiredWidth += 8;
                            }
                        }



                        // In both horizontal layouts the needed width is the column width times
                        // the number of shown entries. Only HorizontalRowSpan wraps into several
                        // rows when that product exceeds chart.rdxkc.
                        if (legend.m_layout == LegendBoxLayout.Horizontal || legend.m_layout == LegendBoxLayout.HorizontalRowSpan)
                        {

                            foreach (SeriesBase3D series in listSeriesOK)
                            {
                                SeriesTitle3DBase seriesTitle = null;
                                // Surface series are matched through their common base, so
                                // waterfall, grid and mesh series all read m_title here.
                                if (series as SurfaceSeries3DBase != null)
                                {
                                    seriesTitle = (series as SurfaceSeries3DBase).m_title;
                                }
                                else if (series as BarSeries3D != null)
                                {
                                    seriesTitle = (series as BarSeries3D).m_title;
                                }
                                else if (series as PointLineSeries3D != null)
                                {
                                    seriesTitle = (series as PointLineSeries3D).m_title;
                                }

                                if (series.m_bShowInLegendBox)
                                {
                                    // Hidden series are neither counted nor measured.
                                    // iTotalShownSeries may already hold one count per category
                                    // from the hvgem pass, so category entries share the row with
                                    // series entries.
                                    iTotalShownSeries++;

                                    //
                                    //Get series text size.
                                    //
                                    RectangleRD textRect = ViewBase.hvgel(context, legend, legendLayout, seriesTitle.m_strTitleText);
                                    // fMaxTextWidth is reset to unjna before each cslyu call,
                                    // which can widen it through ref from the measured textRect.
                                    fMaxTextWidth = (int)legendLayout.unjna;

                                    // cslyu updates the width, the lvA values, the span sums and
                                    // textRect for this series through ref.
                                    LightningChart.cslyu(legend, context, legendLayout.unjod, ref fMaxTextWidth, ref lvAx0, ref lvAx1, ref lvAy1, ref iTopSpanH, ref iBottomSpanH, ref iMiddleSpanW, ref iRightSpanW, series, ref textRect);
                                }
                            }

                            // The column width is the larger of fMaxTextWidth and
                            // iSurfaceScaleRequiredWidth. unjmq starts as the number of shown
                            // entries, all placed in one row.
                            legendLayout.unjmr = Math.Max((int)fMaxTextWidth, iSurfaceScaleRequiredWidth);
                            legendLayout.unjmq = iTotalShownSeries;
                            legendLayout.unjmo = 1;
                            // With unjmr 120, 10 shown entries and rdxkc 500 the needed 1200
                            // exceeds 500, so unjmo becomes ceil(1200 / 500) = 3.
                            if (legendLayout.unjmr * iTotalShownSeries > chart.rdxkc && (legend.m_layout == LegendBoxLayout.HorizontalRowSpan))
                            {
                                //We have to put legend texts into more than a single row.
                                legendLayout.unjmo = (int)Math.Ceiling(legendLayout.unjmr * iTotalShownSeries / (float)chart.rdxkc);
                                // unjmo is capped at the entry count, because more rows than
                                // entries would leave rows empty.
                                if (legendLayout.unjmo > iTotalShownSeries)
                                {
                                    legendLayout.unjmo = iTotalShownSeries;
                                }
                                // unjmq is the per-row count rounded down; continuing the example,
                                // floor(10 / 3) = 3.
                                legendLayout.unjmq = (int)Math.Floor(iTotalShownSeries / (float)legendLayout.unjmo);

                                // The zero check keeps the loop from running forever, since a zero
                                // unjmq never lets the product reach the entry count. In the
                                // example, 3 × 3 = 9 < 10 raises unjmo to 4, giving 12 slots for
                                // 10 entries.
                                if (0 < legendLayout.unjmq)
                                {
                                    while (legendLayout.unjmq * legendLayout.unjmo < iTotalShownSeries)
                                    {
                                        legendLayout.unjmo++;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Vertical layouts stack entries, so the summed height rather than the
                            // width decides how many columns are needed.
                            int iHeightSum = 0;
                            foreach (SeriesBase3D series in listSeriesOK)
                            {
                                SeriesTitle3DBase seriesTitle = null;
                                if (series as SurfaceSeries3DBase != null)
                                {
                                    seriesTitle = (series as SurfaceSeries3DBase).m_title;
                                }
                                else if (series as BarSeries3D != null)
                                {
                                    seriesTitle = (series as BarSeries3D).m_title;
                                }
                                else if (series as PointLineSeries3D != null)
                                {
                                    seriesTitle = (series as PointLineSeries3D).m_title;
                                }

                                if (series.m_bShowInLegendBox)
                                {
                                    //
                                    //Get series text size.
                                    //
                                    RectangleRD textRect = ViewBase.hvgel(context, legend, legendLayout, seriesTitle.m_strTitleText);
                                    fMaxTextWidth = (int)legendLayout.unjna;
                                    LightningChart.cslyu(legend, context, legendLayout.unjod, ref fMaxTextWidth, ref lvAx0, ref lvAx1, ref lvAy1, ref iTopSpanH, ref iBottomSpanH, ref iMiddleSpanW, ref iMiddleSpanW, series, ref textRect);

                                    // Each shown series adds at least one row height. With unjmp
                                    // 20, a series whose lvAx0 is 34 adds 34, and one whose lvAx0
                                    // is 12 adds 20.
                                    if (lvAx0 < legendLayout.unjmp)
                                    {
                                        iHeightSum += legendLayout.unjmp;
                                    }
                                    else
                                    {
                                        iHeightSum += lvAx0;
                                    }
                                }
                            }


                            //
                            //Tag and lightning.
                            //
                            int iTagAndLightning = 0;
                            // Each category entry adds one row height, but only when its list is
                            // non-empty and its flag from the hvgem pass is set. Under other
                            // categorizations the flags are not read and this stays 0.
                            if (legend.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                            {
                                if (this.m_listPointLineSeries3D != null && this.m_listPointLineSeries3D.Count > 0 && legendLayout.unjof)
                                {
                                    iTagAndLightning += legendLayout.unjmp;
                                }
                                if (this.m_listBarSeries3D != null && this.m_listBarSeries3D.Count > 0 && legendLayout.unjnu)
                                {
                                    iTagAndLightning += legendLayout.unjmp;
                                }
                                if (this.m_listWaterfallSeries3D.Count > 0 && legendLayout.unjog)
                                {
                                    iTagAndLightning += legendLayout.unjmp;
                                }
                                if (this.m_listSurfaceGridSeries3D.Count > 0 && legendLayout.unjoh)
                                {
                                    iTagAndLightning += legendLayout.unjmp;
                                }
                                if (this.m_listSurfaceMeshSeries3D.Count > 0 && legendLayout.unjoi)
                                {
                                    iTagAndLightning += legendLayout.unjmp;
                                }
                            }

                            {
                                //
                                //column count and row count.
                                //
                                int iTotalHeight = iHeightSum + iTagAndLightning;
                                // The row count is the total height over the row height,
                                // truncated; 200 over 25 gives 8.
                                legendLayout.unjmr = Math.Max((int)fMaxTextWidth, iSurfaceScaleRequiredWidth);
                                legendLayout.unjmo = (int)(iTotalHeight / (float)legendLayout.unjmp);
                                // Only VerticalColumnSpan spreads entries over several columns,
                                // and only when the total height exceeds chart.rdxkb. With
                                // iTotalHeight 950, unjmp 40 and rdxkb 300, unjmq = ceil(950 /
                                // 300) = 4.
                                if (iTotalHeight > chart.rdxkb && legend.m_layout == LegendBoxLayout.VerticalColumnSpan)
                                {
                                    //We have to put legends into more than one column.
                                    legendLayout.unjmq = (int)Math.Ceiling(iTotalHeight / (float)chart.rdxkb);
                                    // Rows per column are the height per column over the row
                                    // height, truncated: 950 / 4 / 40 = 5.94 gives 5.
                                    legendLayout.unjmo = (int)(iTotalHeight / ((float)legendLayout.unjmq) / legendLayout.unjmp);

                                    // With zero rows the product could never grow, so the loop is
                                    // skipped. Otherwise columns are added until they hold the
                                    // rows: 4 × 5 = 20 < 950 / 40 = 23 in integer division raises
                                    // unjmq to 5, where 25 stops it.
                                    if (0 < legendLayout.unjmo)
                                    {
                                        while (legendLayout.unjmq * legendLayout.unjmo < iTotalHeight / legendLayout.unjmp)
                                        {
                                            legendLayout.unjmq++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                // tatwr gets the final unjmq, unjmr, unjmo and unjmp plus unjmn and writes unjmj,
                // unjmk, unjml and unjmm. It also runs when no series exists, using the counts the
                // layout already holds.
                ryedj.tatwr(chart as LightningChart, legend, legendLayout.unjmq, legendLayout.unjmr, legendLayout.unjmo, legendLayout.unjmp, out legendLayout.unjmj, out legendLayout.unjmk, out legendLayout.unjml, out legendLayout.unjmm, legendLayout.unjmn);
            }


            return legendLayout;
        }


        /// <summary>
        /// Returns the text that ryehn.relyo gives for a fixed key, so the result does not depend
        /// on the view's current state.
        /// </summary>
        public override string ToString()
        {
            return ryehn.relyo(51012);
        }


        /// <summary>
        /// Assigns a new DataCursor3D bound to this view directly to m_dataCursor; ixlrx is the
        /// path that disposes a replaced cursor.
        /// </summary>
        internal override void qnhmb()
        {
            this.m_dataCursor = new DataCursor3D(this);
        }
        /// <summary>
        /// Passing the current instance again keeps it. A different previous cursor is disposed
        /// before the swap, a null argument clears the field after that disposal, and a non-null
        /// cursor is then bound to the view through yspxo.
        /// </summary>
        internal void ixlrx(DataCursor3D dataCursor)
        {
            if (this.m_dataCursor != null && this.m_dataCursor != dataCursor)
            {
                this.m_dataCursor.Dispose();
            }
            this.m_dataCursor = dataCursor;
            if (this.m_dataCursor != null)
            {
                this.m_dataCursor.yspxo(this);
            }
        }
        /// <summary>
        /// Returns the current cursor, which is null after ixlrx(null).
        /// </summary>
        internal override DataCursor.DataCursor qnhmc()
        {
            return this.m_dataCursor;
        }


        /// <summary>
        /// Forwards the flag to the cursor's xcnvw and does nothing when no cursor is set.
        /// </summary>
        private void ixlry(bool recalculateGridminandmax)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.xcnvw(recalculateGridminandmax);
            }
        }


        /// <summary>
        /// The axis callbacks share one shape. The incoming axis is compared by reference with the
        /// stored one, and an unchanged axis returns before either the setter or ckvgs runs. The
        /// cast throws if NewValue is another type, while null passes the cast and reaches the
        /// setter unless the stored axis is also null.
        /// </summary>
        private static void ixlrz(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var oldValue = (AxisX3D)args.NewValue;
            if (view.m_XAxisPrimary3D == oldValue) return;
            view.ixlpf(oldValue);
            view.ckvgs();
        }
        private static void ixlsa(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var oldValue = (AxisX3D)args.NewValue;
            if (view.m_XAxisSecondary3D == oldValue) return;
            view.ixlpg(oldValue);
            view.ckvgs();
        }
        private static void ixlsb(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var oldValue = (AxisY3D)args.NewValue;
            if (view.m_YAxisPrimary3D == oldValue) return;
            view.ixlph(oldValue);
            view.ckvgs();
        }
        private static void ixlsc(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var oldValue = (AxisY3D)args.NewValue;
            if (view.m_YAxisSecondary3D == oldValue) return;
            view.ixlpi(oldValue);
            view.ckvgs();
        }
        private static void ixlsd(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var oldValue = (AxisZ3D)args.NewValue;
            if (view.m_ZAxisPrimary3D == oldValue) return;
            view.ixlpj(oldValue);
            view.ckvgs();
        }
        private static void ixlse(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var oldValue = (AxisZ3D)args.NewValue;
            if (view.m_ZAxisSecondary3D == oldValue) return;
            view.ixlpk(oldValue);
            view.ckvgs();

        }
        /// <summary>
        /// Unlike the axis callbacks, the early return here also needs a non-null value, so
        /// assigning null always reaches ixlpm and ckvgs, even when the stored wall is already
        /// null.
        /// </summary>
        private static void ixlsf(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (WallYZ)args.NewValue;
            if (view.m_wallLeft == newValue && newValue != null) return;
            view.ixlpm(newValue);
            view.ckvgs();
        }
        private static void ixlsg(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (WallYZ)args.NewValue;
            if (view.m_wallRight == newValue && newValue != null) return;
            view.ixlpn(newValue);
            view.ckvgs();
        }
        private static void ixlsh(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (WallXY)args.NewValue;
            if (view.m_wallBack == newValue && newValue != null) return;
            view.ixlpo(newValue);
            view.ckvgs();
        }
        private static void ixlsi(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (WallXY)args.NewValue;
            if (view.m_wallFront == newValue && newValue != null) return;
            view.ixlpp(newValue);
            view.ckvgs();
        }
        private static void ixlsj(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (WallXZ)args.NewValue;
            if (view.m_wallTop == newValue && newValue != null) return;
            view.ixlpq(newValue);
            view.ckvgs();
        }
        private static void ixlsk(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (WallXZ)args.NewValue;
            if (view.m_wallBottom == newValue && newValue != null) return;
            view.ixlpr(newValue);
            view.ckvgs();
        }
        /// <summary>
        /// Stores the clip flag itself and then calls ixlqj before ckvgs; setting the same value
        /// returns before either call.
        /// </summary>
        private static void ixlsl(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            bool boolNewValue = (bool)args.NewValue;
            if (view.m_bClipDrawingOnAxesRange == boolNewValue) return;
            view.m_bClipDrawingOnAxesRange = boolNewValue;
            view.ixlqj();
            view.ckvgs();
        }
        /// <summary>
        /// Only wnvmk is replaced; unlike the other callbacks, no ckvgs call follows.
        /// </summary>
        private static void ixlsm(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (FrameBox)args.NewValue;
            if (view.wnvmk == newValue) return;
            view.wnvmk = newValue;
        }

        /// <summary>
        /// The collection callbacks move ownership. The view field is pointed at the new collection
        /// first; the old collection's rqbmu target is then cleared and ufogd called on it. The new
        /// collection gets the view as rqbmu target, ufogc is called, and each item already in it
        /// is bound through yspxo. ckvgs runs once at the end, and nothing runs when both values
        /// are the same instance.
        /// </summary>
        private static void ixlsn(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = obj as View3D;
            SurfaceMeshSeries3DCollection newCollection = args.NewValue as SurfaceMeshSeries3DCollection;
            SurfaceMeshSeries3DCollection oldCollection = args.OldValue as SurfaceMeshSeries3DCollection;
            if (oldCollection != newCollection)
            {
                view.m_listSurfaceMeshSeries3D = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.rqbmu.Target = null;
                    oldCollection.ufogd();
                }
                if (newCollection != null)
                {
                    newCollection.rqbmu.Target = view;
                    newCollection.ufogc();
                    foreach (SurfaceMeshSeries3D series in newCollection)
                    {
                        series.yspxo(view);
                    }
                }
                view.ckvgs();
            }
        }
        private static void ixlso(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = obj as View3D;
            SurfaceGridSeries3DCollection newCollection = args.NewValue as SurfaceGridSeries3DCollection;
            SurfaceGridSeries3DCollection oldCollection = args.OldValue as SurfaceGridSeries3DCollection;
            if (oldCollection != newCollection)
            {
                view.m_listSurfaceGridSeries3D = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.rqbmu.Target = null;
                    oldCollection.ufogd();
                }
                if (newCollection != null)
                {
                    newCollection.rqbmu.Target = view;
                    newCollection.ufogc();
                    foreach (SurfaceGridSeries3D series in newCollection)
                    {
                        series.yspxo(view);
                    }
                }
                view.ckvgs();
            }
        }
        private static void ixlsp(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = obj as View3D;
            WaterfallSeries3DCollection newCollection = args.NewValue as WaterfallSeries3DCollection;
            WaterfallSeries3DCollection oldCollection = args.OldValue as WaterfallSeries3DCollection;
            if (oldCollection != newCollection)
            {
                view.m_listWaterfallSeries3D = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.rqbmu.Target = null;
                    oldCollection.ufogd();
                }
                if (newCollection != null)
                {
                    newCollection.rqbmu.Target = view;
                    newCollection.ufogc();
                    foreach (WaterfallSeries3D series in newCollection)
                    {
                        series.yspxo(view);
                    }
                }
                view.ckvgs();
            }
        }
        private static void ixlsq(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = obj as View3D;
            PointLineSeries3DCollection newCollection = args.NewValue as PointLineSeries3DCollection;
            PointLineSeries3DCollection oldCollection = args.OldValue as PointLineSeries3DCollection;
            // Only this collection callback also requires the owner to be a View3D before touching
            // it.
            if (oldCollection != newCollection && view != null)
            {
                view.m_listPointLineSeries3D = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.rqbmu.Target = null;
                    oldCollection.ufogd();
                }
                if (newCollection != null)
                {
                    newCollection.rqbmu.Target = view;
                    newCollection.ufogc();
                    foreach (PointLineSeries3D series in newCollection)
                    {
                        series.yspxo(view);
                    }
                }
                view.ckvgs();
            }
        }
        private static void ixlsr(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = obj as View3D;
            BarSeries3DCollection newCollection = args.NewValue as BarSeries3DCollection;
            BarSeries3DCollection oldCollection = args.OldValue as BarSeries3DCollection;
            if (oldCollection != newCollection)
            {
                view.m_listBarSeries3D = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.rqbmu.Target = null;
                    oldCollection.ufogd();
                }
                if (newCollection != null)
                {
                    newCollection.rqbmu.Target = view;
                    newCollection.ufogc();
                    foreach (BarSeries3D series in newCollection)
                    {
                        series.yspxo(view);
                    }
                }
                view.ckvgs();
            }
        }
        private static void ixlss(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = obj as View3D;
            MeshModelCollection newCollection = args.NewValue as MeshModelCollection;
            MeshModelCollection oldCollection = args.OldValue as MeshModelCollection;
            if (oldCollection != newCollection)
            {
                view.m_listMeshModels = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.rqbmu.Target = null;
                    oldCollection.ufogd();
                }
                if (newCollection != null)
                {
                    newCollection.rqbmu.Target = view;
                    newCollection.ufogc();
                    foreach (MeshModel mesh in newCollection)
                    {
                        mesh.yspxo(view);
                    }
                }
                view.ckvgs();
            }
        }
        private static void ixlst(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = obj as View3D;
            Rectangle3DCollection newCollection = args.NewValue as Rectangle3DCollection;
            Rectangle3DCollection oldCollection = args.OldValue as Rectangle3DCollection;
            if (oldCollection != newCollection)
            {
                view.m_listRectangles = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.rqbmu.Target = null;
                    oldCollection.ufogd();
                }
                if (newCollection != null)
                {
                    newCollection.rqbmu.Target = view;
                    newCollection.ufogc();
                    foreach (Rectangle3D rect in newCollection)
                    {
                        rect.yspxo(view);
                    }
                }
                view.ckvgs();
            }
        }
        private static void ixlsu(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = obj as View3D;
            Annotation3DCollection newCollection = args.NewValue as Annotation3DCollection;
            Annotation3DCollection oldCollection = args.OldValue as Annotation3DCollection;
            if (oldCollection != newCollection)
            {
                view.m_listAnnotations = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.rqbmu.Target = null;
                    oldCollection.ufogd();
                }
                if (newCollection != null)
                {
                    newCollection.rqbmu.Target = view;
                    newCollection.ufogc();
                    foreach (Arction.Wpf.ChartingMVVM.Annotations.Annotation3D annotation in newCollection)
                    {
                        annotation.yspxo(view);
                    }
                }
                view.ckvgs();
            }
        }
        private static void ixlsv(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = obj as View3D;
            Polygon3DCollection newCollection = args.NewValue as Polygon3DCollection;
            Polygon3DCollection oldCollection = args.OldValue as Polygon3DCollection;
            if (oldCollection != newCollection)
            {
                view.m_listPolygons = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.rqbmu.Target = null;
                    oldCollection.ufogd();
                }
                if (newCollection != null)
                {
                    newCollection.rqbmu.Target = view;
                    newCollection.ufogc();
                    foreach (Polygon3D poly in newCollection)
                    {
                        poly.yspxo(view);
                    }
                }
                view.ckvgs();
            }
        }
        /// <summary>
        /// Beyond the shared ownership swap, a new light collection also sets xmina to true before
        /// ckvgs; this callback is internal rather than private.
        /// </summary>
        internal static void ixlsw(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = obj as View3D;
            Light3DCollection newCollection = args.NewValue as Light3DCollection;
            Light3DCollection oldCollection = args.OldValue as Light3DCollection;
            if (oldCollection != newCollection)
            {
                view.m_listLights = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.rqbmu.Target = null;
                    oldCollection.ufogd();
                }
                if (newCollection != null)
                {
                    newCollection.rqbmu.Target = view;
                    newCollection.ufogc();
                    foreach (Light3D light in newCollection)
                    {
                        light.yspxo(view);
                    }
                }
                view.xmina = true;
                view.ckvgs();
            }
        }
        /// <summary>
        /// mtqmq(false) is called between the setter and ckvgs; passing the same options object
        /// returns before all three calls.
        /// </summary>
        private static void ixlsx(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (BarViewOptions3D)args.NewValue;
            if (view.m_barViewOptions == newValue) return;
            view.ixlps(newValue);
            view.mtqmq(false);
            view.ckvgs();
        }
        private static void ixlsy(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (OrientationArrowsOptions3D)args.NewValue;
            if (view.m_orientationArrowsOptions == newValue) return;
            view.ixlpt(newValue);
            view.mtqmq(false);
            view.ckvgs();
        }

        /// <summary>
        /// As with the walls, a null legend box always passes through to ixlpu; ixlrw builds its
        /// layout from m_legendBox3D.
        /// </summary>
        private static void ixlsz(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (LegendBox3D)args.NewValue;
            if (view.m_legendBox3D == newValue && newValue != null) return;
            view.ixlpu(newValue);
            view.ckvgs();
        }
        /// <summary>
        /// Only a repeated non-null ZoomPanOptions3D object is ignored, so null always reaches
        /// ixlpv; like ixlsw, this callback is internal.
        /// </summary>
        internal static void ixlta(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            View3D view = (View3D)obj;
            var newValue = (ZoomPanOptions3D)args.NewValue;
            if (view.m_zoomPanOptions == newValue && newValue != null) return;
            view.ixlpv(newValue);
            view.ckvgs();
        }

    }
}
