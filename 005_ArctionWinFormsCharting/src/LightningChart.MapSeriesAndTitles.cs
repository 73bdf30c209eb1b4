/*
 * Draws the XY view's content in layers: the first part of the map's qqgij range, then the series
 * for each X axis, then the rest of the map range, with auto-placed series titles and the chart
 * title drawn separately. DrawViewXYSeries sets dsvfk and returns early when the view, dsvhe, an
 * axis list or the map data is missing, and returns without drawing anything when the map type is
 * None. For each X axis, a rectangle goes to dsvhe.oawks before khscx and dsvhi goes back to it
 * afterwards. Some fields are overwritten for a step and then restored, so the save and restore
 * order matters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewSmith;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.ViewPie;
using Arction.WinForms.Charting.Views.ViewSurface;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.LegendBoxes;

using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.Markers;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// allAxes is passed unchanged to every khscx call.
        /// </summary>
        private void DrawViewXYSeries(bool allAxes)
        {
            if (m_viewXY == null)
            {
                dsvfk = true;
                return;
            }

            if (dsvhe == null || dsvhe.avlbe == null)
            {
                dsvfk = true;
                return;
            }

            if (m_viewXY.m_listXAxes == null)
            {
                dsvfk = true;
                return;
            }

            if (m_viewXY.m_listYAxes == null)
            {
                dsvfk = true;
                return;
            }

            Map m_map = m_viewXY.m_map;
            if (m_map == null)
            {
                dsvfk = true;
                return;
            }

            if (m_map.m_mapType == MapType.None)
            {
                return;
            }

            // Whichever branch runs, khrur is called exactly once before drawing: here when qqgij
            // is null, otherwise in the needToUpdateData == false branch further down.
            bool needToUpdateData = false;
            if (m_map.qqgij == null)
            {
                dsvfk = true;
                needToUpdateData = true;
                khrur();
            }

            // Checked again after the khrur call; if qqgij is still null the method stops.
            if (m_map.qqgij == null)
            {
                dsvfk = true;
                return;
            }

            if (m_map.qqfpx == null)
            {
                dsvfk = true;
                return;
            }

            if (m_map.qqfpy == null)
            {
                dsvfk = true;
                return;
            }

            if (needToUpdateData == false)
            {
                dsvfk = true;
                khrur();
            }

            // Entries 0 to index-1 of the map range go to khrzs before the series, and the rest
            // after them. Example: index 2 and qqgij.Length 5 give 0–1 first, then 2–4.
            int index = m_map.m_iRenderIntensitySeriesBeforeLayerIndex;
            bool renderMap = m_map.m_mapType != MapType.None && m_map.qqgij != null;
            if (renderMap)
            {
                dsvhe.oawks(m_viewXY.qqfll);
                khrzs(m_map, 0, index - 1);

                dsvhe.oawks(m_viewXY.qqfll);
                // dsuza and dsuyz are replaced by dsuzj and dsuzi for the khrur call, with dsuya
                // and dsuyb mirroring them. qqflk and qqflh are computed again after the restore,
                // so afterwards they match the restored sizes.
                int tempW = dsuza;
                int tempH = dsuyz;
                dsuza = dsuzj;
                dsuyz = dsuzi;
                dsuya = dsuza;
                dsuyb = dsuyz;
                m_viewXY.qqflk = m_viewXY.pjlfd();
                m_viewXY.qqflh = m_viewXY.GetGraphSegmentInfo();
                dsvfk = true;

                khrur();

                dsuza = tempW;
                dsuyz = tempH;
                dsuya = dsuza;
                dsuyb = dsuyz;
                m_viewXY.qqflk = m_viewXY.pjlfd();
                m_viewXY.qqflh = m_viewXY.GetGraphSegmentInfo();
            }

            if (m_viewXY.m_listXAxes != null)
            {
                foreach (Axes.AxisX axisX in m_viewXY.m_listXAxes ?? new Axes.AxisX[0])
                {
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        int selection = 1;

                        // Example: minimum 0, maximum 10 and gap 20 percent give visibleWindow 10
                        // and gapSize 2, so a scroll position of 9 (above 8) selects case 2.
                        double visibleWindow = axisX.m_dMaximum - axisX.m_dMinimum;
                        double gapSize = axisX.m_dSweepingGapPercents * visibleWindow / 100;

                        if (axisX.m_dScrollPos > axisX.m_dMaximum - gapSize)
                        {
                            selection = 2;
                        }

                        if (selection == 1)
                        {
                            // In case 1 the series are drawn once over the whole graph rectangle
                            // for the axis range.
                            axisX.qqgtj = m_viewXY.qqfll;
                            dsvhe.oawks(axisX.qqgtj);
                            khscx(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, selection, allAxes);
                            dsvhe.oawks(dsvhi);
                        }
                        else
                        {
                            // Continuing the example, 9 - 10 + 2 gives 1, so the first rectangle
                            // starts at the coordinate of value 1 and runs to one pixel short of
                            // the right margin.
                            double valToPositionRightCorner = axisX.m_dScrollPos - visibleWindow + gapSize;

                            axisX.qqgtj.X = (float)MathRoutines.RoundToInt(axisX.ValueToCoord(valToPositionRightCorner, true));
                            axisX.qqgtj.Y = m_viewXY.qqfll.Y;
                            axisX.qqgtj.Height = m_viewXY.qqfll.Height;
                            // Width is zero or negative when that coordinate lies at or past the
                            // right edge, and then this part is skipped.
                            axisX.qqgtj.Width = dsuza - m_viewXY.m_iMarginRight - axisX.qqgtj.X - 1;

                            if (axisX.qqgtj.Width > 0)
                            {
                                dsvhe.oawks(axisX.qqgtj);
                                khscx(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, valToPositionRightCorner, selection, allAxes);

                                // After drawing, qqgtj is widened to the full height from the top
                                // and out to dsuza, and it stays that way in the axis field.
                                axisX.qqgtj.Y = 0;
                                axisX.qqgtj.Height = dsuyz;
                                axisX.qqgtj.Width = dsuza - axisX.qqgtj.X;

                                dsvhe.oawks(dsvhi);
                            }

                            RectangleRD viewGraph = m_viewXY.qqfll;
                            axisX.qqgtk.X = viewGraph.X;
                            axisX.qqgtk.Y = viewGraph.Y;
                            axisX.qqgtk.Height = viewGraph.Height;

                            // corners is the pixel position of scrollPos minus one window; the gap
                            // in pixels is its percentage of the width between the margins.
                            // Example: dsuza 1000 with margins of 50 and a 20 percent gap gives
                            // 180.
                            int corners = MathRoutines.RoundToInt(axisX.ValueToCoord(axisX.m_dScrollPos - visibleWindow, true));
                            int lineSweepWidthPixels = MathRoutines.RoundToInt((dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100);

                            //  Check if sweep line will be located to the end of a chart.
                            if (corners + lineSweepWidthPixels > dsuza - m_viewXY.m_iMarginRight)
                            {
                                // If corners plus the gap passes the right plot edge, qqgtk's left
                                // edge moves right by the overflow. Example: corners 900, gap 180
                                // and edge 950 move it by 130.
                                axisX.qqgtk.X += corners + lineSweepWidthPixels - (dsuza - m_viewXY.m_iMarginRight);
                            }

                            // The second rectangle spans from its possibly shifted left edge to
                            // corners; a non-positive width skips it.
                            axisX.qqgtk.Width = corners - axisX.qqgtk.X;

                            if (axisX.qqgtk.Width > 0)
                            {
                                dsvhe.oawks(axisX.qqgtk);
                                // This part draws with the axis range shifted up by one visible
                                // window and with 1 as the fourth argument.
                                khscx(axisX, axisX.m_dMinimum + visibleWindow, axisX.m_dMaximum + visibleWindow, 1, axisX.m_dMinimum + visibleWindow, selection, allAxes);

                                axisX.qqgtk.Height = dsuyz;
                                dsvhe.oawks(dsvhi);
                            }
                        }
                    }
                    else
                    {
                        // Axes that are not sweeping draw once over the whole graph rectangle.
                        axisX.qqgtj = m_viewXY.qqfll;
                        dsvhe.oawks(axisX.qqgtj);
                        khscx(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, 1, allAxes);

                        dsvhe.oawks(dsvhi);
                    }
                }
            }

            if (renderMap)
            {
                dsvhe.oawks(m_viewXY.qqfll);
                dsvfk = true;

                // khrur runs again before the remaining map entries, from index to the last, are
                // drawn over the series.
                khrur();
                khrzs(m_map, index, m_map.qqgij.Length - 1);
            }
        }

        private void DrawAutoPlacedSeriesTitles()
        {
            // Nothing is drawn when auto placement is off or qqfjb is empty.
            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement
                && 0 < m_viewXY.m_autoLabelLocator.qqfjb.Count)
            {
                try
                {
                    // A failure in CalculateLocations is swallowed, and sqpwu still runs with
                    // whatever locations are already there.
                    m_viewXY.m_autoLabelLocator.CalculateLocations();
                }
                catch (Exception)
                {
                    //  Just in case if something would fail, 
                    //  because it's just auto label placement why to crash whole application
                }

                // The value read from oawkr is put back after sqpwu, so the qqfll rectangle
                // applies only to the title drawing.
                RectangleRD rectTemp = dsvhe.oawkr();
                dsvhe.oawks(m_viewXY.qqfll);
                m_viewXY.m_autoLabelLocator.sqpwu();
                dsvhe.oawks(rectTemp);
            }
        }

        private void DrawChartTitle(Views.ViewBase internalView)
        {
            if (m_title != null && m_title.m_bVisible)
            {
                dsvhe.oawks(dsvhi);

                // savedPosition copies dsvaa's three fields and replaces dsvaa at the end, so
                // changes made while drawing the title do not carry over.
                eexfn savedPosition = new eexfn();

                if (dsvaa == null)
                {
                    dsvaa = khscy(internalView);
                }

                savedPosition.bbcqr = new PointFloat(dsvaa.bbcqr.X, dsvaa.bbcqr.Y);
                savedPosition.bbcqq = dsvaa.bbcqq;
                savedPosition.bbcqp = dsvaa.bbcqp;

                List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();

                // The title is drawn at 90 percent of the qqfeg size, for example 20 becomes 18.
                SharedFont font = new SharedFont(m_title.qqfeg, m_title.qqfeg.Size * 0.9f);
                // qqfth is kept here, replaced by the measured text size in the smaller font,
                // passed by ref to the item, and restored after drawing.
                RectangleRD rectangle = m_title.qqfth;

                m_title.qqfth = dsvcm.Invoke(m_title.m_strTitleText, font);

                BatchTextDrawItem tmpItem = new BatchTextDrawItem(m_title, m_title, m_title.m_strTitleText, dsvaa.bbcqr, font,
                            m_title.qqfef, dsvaa.bbcqq, dsvaa.bbcqp, m_title.m_dAngle, ref m_title.qqfth);

                tmpItem.m_rectFTextMeasured = dsvcm.Invoke(m_title.m_strTitleText, font);

                // khroz returns the title's center point. Example: a center of (400, 30) and a
                // size of 120 by 24 give bounds starting at (340, 18).
                PointFloat currPos = khroz(tmpItem, dsvcm);

                RectangleRD gElementBounds = new RectangleRD(
                    currPos.X - m_title.qqfth.Width / 2,
                    currPos.Y - m_title.qqfth.Height / 2,
                    m_title.qqfth.Width,
                    m_title.qqfth.Height);

                khsbq(
                    gElementBounds, new PointFloat(0.5f, 0.5f),
                    m_title.m_fill, false, RectangleRD.Empty, m_title.m_dAngle,
                    m_title.m_border.m_style,
                    (float)m_title.m_border.m_dWidth, m_title.m_border.qqfdz, m_title.m_border.qqfea
                    );

                // Shadow items are added before the title item, so they come earlier in the list
                // handed to oawkq.
                textItems.AddRange(m_title.m_shadow.aqajm(tmpItem));
                textItems.Add(tmpItem);

                dsvhe.oawkq(textItems);

                m_title.qqfth = rectangle;

                dsvaa = savedPosition;
            }
        }
    }
}
