/*
 * Works out the pixel margins of the XY view's graph area from its visible X and Y axes, chart
 * title, legend space and scroll bars, and records where each axis is drawn. The method first
 * works vertically. It measures every visible X axis, reserves space above and below the graph
 * according to the layout's X-axis placement mode, forces matching label, tick and title
 * alignments, and fills rdxrv with one vertical position per axis. It then works horizontally. It
 * collects the visible Y axes, grouped by segment index when segmented, measures their widths, and
 * derives the left and right space and an offset per axis, written into rdxsb. The fields rdxri,
 * rdxrj, rdxrk and rdxrl carry the left, top, right and bottom margins from one call to the next.
 * The method returns true, after calling mtqmq(false), only when one of them changed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataSources;
using Arction.Wpf.ChartingMVVM.Indicators;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.Series;
using Arction.Wpf.ChartingMVVM.Tools;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Repeaters;
using System.ComponentModel.Composition;

using System.Windows.Interop;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Licensing;

namespace Arction.Wpf.ChartingMVVM
{
    #region LightningChart

    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Recalculates the four graph margins and the axis positions, and reports whether any
        /// margin differs from its value on entry. The yAxesLayout argument picks the Y pass:
        /// Segmented groups axes by segment, Stacked lets them share one column, and any other
        /// value stacks them outward from the graph edges. It returns false without touching the
        /// margins when the view or either axis list is missing or empty.
        /// </summary>
        private bool csmcb(YAxesLayout yAxesLayout)
        {
            if (m_viewXY == null)
                return false;
            // Both axis lists must hold at least one axis. Otherwise nothing is laid out and the
            // caller is told that the margins did not change.
            if ( m_viewXY.m_listXAxes == null ||  m_viewXY.m_listYAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes.Count < 1)
                return false;

            int oldLeft, oldRight, oldTop, oldBottom;
            int left, top, right, bottom;

            // Snapshot of the margins on entry. The end of the method compares the final values
            // with these to decide whether to return true. The end of the method also shows which
            // field is which side: rdxri is left, rdxrj top, rdxrk right and rdxrl bottom.
            oldLeft = rdxri;
            oldRight = rdxrk;
            oldTop = rdxrj;
            oldBottom = rdxrl;

            // Working copies start from the previous margins and are raised or replaced by the
            // steps below.
            left = rdxri;
            top = rdxrj;
            right = rdxrk;
            bottom = rdxrl;

            // The integer margins are reset from the configured margins on each call, before the
            // automatic steps overwrite them. The cast truncates, so a configured 10.7 becomes 10.
            m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
            m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
            m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
            m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;

            Arction.Wpf.ChartingMVVM.Views.ViewXY.AxisLayout layout = m_viewXY.m_axisLayout;

            if ( layout != null)
            {
                layout.yspxo(m_viewXY);
            }
            // Defaults when the view has no axis layout: a 5-pixel gap between neighbouring X
            // axes, and margins that are not auto-adjusted.
            float axisGap = 5;
            bool autoAdjustMargins = false;

            if ( layout != null)
            {
                axisGap = (float)layout.m_dAutoAdjustAxisGap;
                autoAdjustMargins = layout.m_bAutoAdjustMargins;
            }

            // These lists are rebuilt on every call. rdxrm holds the visible X axes and rdxrn
            // their measured space, index for index. The other lists record alignment settings and
            // can be shorter than rdxrm, because null titles, units or tick styles are skipped, so
            // they must not be indexed in step with it.
            rdxrm.Clear();
            rdxrn.Clear();
            rdxro.Clear();
            rdxrp.Clear();
            rdxrq.Clear();
            rdxrr.Clear();
            rdxrs.Clear();
            rdxrt.Clear();

            int xAxisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
            for (int i = 0; i < xAxisCount; i++)
            {
                Axes.AxisX xaxis = m_viewXY.m_listXAxes[i];

                if (xaxis.m_bVisible)
                {
                    rdxrm.Add(xaxis);
                    // fpfle gets the axis index in the full axis list, not among the visible axes.
                    // The width passed is rdxkc minus the previous left and right margins. The
                    // value it returns is used below as the vertical space the axis needs. The
                    // later label pass calls it again with true as the last argument.
                    rdxrn.Add(xaxis.fpfle(layout, i, xaxis.m_dMinimum, xaxis.m_dMaximum, rdxnq, rdxkc - rdxri - rdxrk, false));
                    rdxro.Add(xaxis.m_enumLabelsPos);
                    if (xaxis.m_title != null)
                        rdxrp.Add(xaxis.m_title.m_enumVertAlign);
                    if (xaxis.m_units != null)
                        rdxrq.Add(xaxis.m_units.m_enumVertAlign);
                    rdxrr.Add(xaxis.m_enumAlignment);
                    if (xaxis.m_majorTickStyle != null)
                        rdxrs.Add(xaxis.m_majorTickStyle.m_enumAlignment);
                    if (xaxis.m_minorTickStyle != null)
                        rdxrt.Add(xaxis.m_minorTickStyle.m_enumAlignment);
                }
            }
            // rdxru is the number of visible X axes. rdxrv gets one vertical position per visible
            // axis, which is filled by the second placement switch further down.
            rdxru = rdxrm.Count;
            rdxrv=new float[rdxru];

            float topEdge, bottomEdge, topEdgeStart, bottomEdgeStart, axisPosition, bottomAxesSpace;

            // Provisional top edge and bottom line of the graph. The bottom line is rdxkb minus
            // the previous bottom margin minus one pixel.
            topEdge = (float)m_viewXY.m_iMarginTop;
            bottomEdge = (float)(rdxkb - bottom - 1);

            // check also actual element size
            if (layout != null && autoAdjustMargins && m_title != null && m_title.m_bVisible && m_title.xmiap == false)
            {
                // xmiop caches the measured title height, and a negative value means it has not
                // been measured yet. The later check in the margin step treats zero as unmeasured
                // too.
                if (m_title.xmiop < 0f)
                {
                    m_title.xmiop = Arction.Wpf.ChartingMVVM.Axes.AxisBase.dcffj(m_title.m_strTitleText, m_title.xmhzl, m_title.m_dAngle, rdxnq).Height;
                }
                // This relies on the enum order: values from TopLeft to TopRight count as top
                // titles, and values from BottomLeft to BottomRight as bottom titles. Four pixels
                // of padding are added, so a 20-pixel title moves the top edge to 24.
                if ((int)m_title.m_enumAlign >= (int)ChartTitleAlignment.TopLeft && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight)
                    topEdge = m_title.xmiop + 4;
                else if ((int)m_title.m_enumAlign >= (int)ChartTitleAlignment.BottomLeft && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight)
                    bottomEdge = rdxkb - m_title.xmiop - 4;
            }

            topEdgeStart = topEdge;
            bottomEdgeStart = bottomEdge;

            // rdxrx accumulates the space needed by X axes above the graph, and bottomAxesSpace
            // the space needed below it.
            axisPosition = 0;
            rdxrx = 0;
            bottomAxesSpace = 0;

            bool xAxisTitleAutoPlacement = false;
            XAxisAutoPlacement xAxisPlacement = XAxisAutoPlacement.Off;

            // With a layout, rdxrw is set true. The Off mode then overrides it with the title
            // auto-placement flag.
            if ( layout != null)
            {
                rdxrw = true;
                xAxisPlacement = layout.m_XAxisAutoPlacement;
                xAxisTitleAutoPlacement = layout.m_bXAxisTitleAutoplacement;
            }

            // First pass, which sizes the space and forces alignments per mode. Axes moved above
            // the graph get Top alignment, Near labels and ticks, and titles aligned Bottom. Axes
            // below get Far labels and titles aligned Top. The title and units changes happen only
            // when title auto-placement is on.
            switch (xAxisPlacement)
            {
                case XAxisAutoPlacement.Off:

                    rdxrw = xAxisTitleAutoPlacement;

                    for (int i = 0; i < rdxru; i++)
                    {
                        Axes.AxisX axis = rdxrm[i];

                        // Title and units go on the side facing away from the axis: a Top-aligned
                        // axis gets them at the bottom, and any other alignment gets them at the
                        // top.
                        if (xAxisTitleAutoPlacement)
                        {
                            XAxisTitleAlignmentVertical tit;
                            if (axis.m_enumAlignment == AlignmentVertical.Top)
                                tit = XAxisTitleAlignmentVertical.Bottom;
                            else
                                tit = XAxisTitleAlignmentVertical.Top;

                            if (axis.m_title != null)
                                axis.m_title.m_enumVertAlign = tit;
                            if (axis.m_units != null)
                                axis.m_units.m_enumVertAlign = tit;
                        }

                        // Off mode keeps the largest axis space, reduced by the part of the view
                        // height xmids that lies below the axis Position percentage. The ternary
                        // binds before the -=, so only a positive amount is subtracted. For
                        // example, a height of 400 and a Position of 75 subtract 100.
                        bottomAxesSpace = Math.Max(bottomAxesSpace, rdxrn[i]);
                        bottomAxesSpace -= m_viewXY.xmids.Height - (float)axis.Position / 100.0f *
                            m_viewXY.xmids.Height > 0 ? m_viewXY.xmids.Height - (float)axis.Position / 100.0f *
                            m_viewXY.xmids.Height : 0;
                    }

                    // n axes need n-1 gaps, so three 30-pixel axes with a gap of 5 need 100
                    // pixels. With no visible axis the sum drops to minus one gap, and the xmihf
                    // floor then applies.
                    bottomAxesSpace += (rdxru - 1) * axisGap;
                    if (bottomAxesSpace < m_viewXY.xmihf)
                        bottomAxesSpace = m_viewXY.xmihf;

                    break;

                // AllBottom stacks every axis below the graph: their spaces are summed and every
                // label is set to Far.
                case XAxisAutoPlacement.AllBottom:

                    for (int i = 0; i < rdxru; i++)
                    {
                        bottomAxesSpace += rdxrn[i];
                        if (xAxisTitleAutoPlacement)
                        {
                            if (rdxrm[i].m_title != null)
                                rdxrm[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                            if (rdxrm[i].m_units != null)
                                rdxrm[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                        }
                        rdxrm[i].m_enumLabelsPos = Alignment.Far;
                    }

                    bottomAxesSpace += (rdxru - 1) * axisGap;
                    if (bottomAxesSpace < m_viewXY.xmihf)
                        bottomAxesSpace = m_viewXY.xmihf;

                    break;

                // AllTop stacks every axis above the graph, summed into rdxrx, and forces Top
                // alignment with Near labels and ticks.
                case XAxisAutoPlacement.AllTop:

                    for (int i = 0; i < rdxru; i++)
                    {
                        rdxrx += rdxrn[i];

                        Axes.AxisX xaxis = rdxrm[i];

                        if (xAxisTitleAutoPlacement)
                        {
                            if (xaxis.m_title != null)
                                xaxis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                            if (xaxis.m_units != null)
                                xaxis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                        }
                        xaxis.m_enumLabelsPos = Alignment.Near;

                        xaxis.m_enumAlignment = AlignmentVertical.Top;

                        if (xaxis.m_majorTickStyle != null)
                            xaxis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                        if (xaxis.m_minorTickStyle != null)
                            xaxis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                    }

                    rdxrx += (rdxru - 1) * axisGap;
                    if (rdxrx < m_viewXY.xmihf)
                        rdxrx = m_viewXY.xmihf;

                    break;

                // BottomThenTop sends even indices (0, 2, ...) below the graph and odd indices
                // above it. The counters start at -1, so afterwards each holds that side's axis
                // count minus one, which is its gap count. For 5 axes, the bottom gets 0, 2 and 4
                // (counter 2, two gaps) and the top gets 1 and 3 (counter 1, one gap).
                case XAxisAutoPlacement.BottomThenTop:
                    {
                        bool even = true;
                        float y1 = bottomEdgeStart;
                        float y2 = topEdgeStart + 1;

                        int nCountAxesResizedTop = -1;
                        int nCountAxesResizedBottom =- 1;
                        for (int i = 0; i < rdxru; i++)
                        {
                            if (even)
                            {
                                nCountAxesResizedBottom++;
                                y1 += rdxrn[i];
                                bottomAxesSpace += rdxrn[i];

                                if (xAxisTitleAutoPlacement)
                                {
                                    if (rdxrm[i].m_title != null)
                                        rdxrm[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    if (rdxrm[i].m_units != null)
                                        rdxrm[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                }
                                rdxrm[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                nCountAxesResizedTop++;
                                y2 -= rdxrn[i];
                                rdxrx += rdxrn[i];

                                Axes.AxisX xaxis = rdxrm[i];

                                if (xAxisTitleAutoPlacement)
                                {
                                    if (xaxis.m_title != null)
                                        xaxis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    if (xaxis.m_units != null)
                                        xaxis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                }
                                xaxis.m_enumLabelsPos = Alignment.Near;

                                xaxis.m_enumAlignment = AlignmentVertical.Top;

                                if (xaxis.m_majorTickStyle != null)
                                    xaxis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (xaxis.m_minorTickStyle != null)
                                    xaxis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                            }
                            even = !even;
                        }

                        if(nCountAxesResizedBottom > 0)
                            bottomAxesSpace += nCountAxesResizedBottom * axisGap; 
                        if ( nCountAxesResizedTop > 0)
                            rdxrx += nCountAxesResizedTop * axisGap;

                        // The xmihf floor is applied only to a side that received at least one
                        // axis, so an empty side keeps zero space.
                        if (nCountAxesResizedBottom >= 0)
                            if (bottomAxesSpace < m_viewXY.xmihf)
                                bottomAxesSpace = m_viewXY.xmihf;
                        if (nCountAxesResizedTop >= 0)
                            if (rdxrx < m_viewXY.xmihf)
                                rdxrx = m_viewXY.xmihf;

                        break;
                    }

                case XAxisAutoPlacement.TopThenBottom:
                    {
                        // Same as BottomThenTop, except that even starts false, so index 0 goes
                        // above the graph, index 1 below, and so on.
                        bool even = false;
                        float y1 = bottomEdgeStart;
                        float y2 = topEdgeStart;

                        int nCountAxesResizedTop = -1;
                        int nCountAxesResizedBottom = -1;
                        for (int i = 0; i < rdxru; i++)
                        {
                            if (even)
                            {
                                nCountAxesResizedBottom++;
                                y1 += rdxrn[i];
                                bottomAxesSpace += rdxrn[i];

                                if (xAxisTitleAutoPlacement)
                                {
                                    if (rdxrm[i].m_title != null)
                                        rdxrm[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    if (rdxrm[i].m_units != null)
                                        rdxrm[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                }
                                rdxrm[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                nCountAxesResizedTop++;
                                y2 -= rdxrn[i];
                                rdxrx += rdxrn[i];

                                Axes.AxisX xaxis = rdxrm[i];

                                if (xAxisTitleAutoPlacement)
                                {
                                    if (xaxis.m_title != null)
                                        xaxis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    if (xaxis.m_units != null)
                                        xaxis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                }
                                xaxis.m_enumLabelsPos = Alignment.Near;

                                xaxis.m_enumAlignment = AlignmentVertical.Top;

                                if (xaxis.m_majorTickStyle != null)
                                    xaxis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (xaxis.m_minorTickStyle != null)
                                    xaxis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                            }
                            even = !even;
                        }

                        if (nCountAxesResizedBottom > 0)
                            bottomAxesSpace += nCountAxesResizedBottom * axisGap;
                        if (nCountAxesResizedTop > 0)
                            rdxrx += nCountAxesResizedTop * axisGap;

                        if (nCountAxesResizedBottom >= 0)
                            if (bottomAxesSpace < m_viewXY.xmihf)
                                bottomAxesSpace = m_viewXY.xmihf;
                        if (nCountAxesResizedTop >= 0)
                            if (rdxrx < m_viewXY.xmihf) 
                                rdxrx = m_viewXY.xmihf;

                        break;
                    }

                // Explicit uses each axis's own side setting. Any value other than Bottom places
                // the axis above the graph.
                case XAxisAutoPlacement.Explicit:
                    {
                        float y1 = bottomEdgeStart;
                        float y2 = topEdgeStart + 1;

                        int nCountAxesResizedTop = -1;
                        int nCountAxesResizedBottom = -1;
                        for (int i = 0; i < rdxru; i++)
                        {
                            if (rdxrm[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
                            {
                                nCountAxesResizedBottom++;
                                y1 += rdxrn[i];
                                bottomAxesSpace += rdxrn[i];

                                if (xAxisTitleAutoPlacement)
                                {
                                    if (rdxrm[i].m_title != null)
                                        rdxrm[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    if (rdxrm[i].m_units != null)
                                        rdxrm[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                }

                                rdxrm[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                nCountAxesResizedTop++;
                                y2 -= rdxrn[i];
                                rdxrx += rdxrn[i];

                                Axes.AxisX xaxis = rdxrm[i];

                                if (xAxisTitleAutoPlacement)
                                {
                                    if (xaxis.m_title != null)
                                        xaxis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    if (xaxis.m_units != null)
                                        xaxis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                }

                                xaxis.m_enumLabelsPos = Alignment.Near;

                                xaxis.m_enumAlignment = AlignmentVertical.Top;

                                if (xaxis.m_majorTickStyle != null)
                                    xaxis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (xaxis.m_minorTickStyle != null)
                                    xaxis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                            }
                        }

                        if (nCountAxesResizedBottom > 0)
                            bottomAxesSpace += nCountAxesResizedBottom * axisGap;
                        if (nCountAxesResizedTop > 0)
                            rdxrx += nCountAxesResizedTop * axisGap;

                        if (nCountAxesResizedBottom >= 0)
                            if (bottomAxesSpace < m_viewXY.xmihf)
                                bottomAxesSpace = m_viewXY.xmihf;
                        if (nCountAxesResizedTop >= 0)
                            if (rdxrx < m_viewXY.xmihf)
                                rdxrx = m_viewXY.xmihf;

                        break;
                    }
                default:
                    break;

            }

            // Auto-adjusted top and bottom margins. These come from the title, the X axes above
            // the graph, the legend space, half the height of the Y-axis end labels, the scroll
            // bars and the X axes below the graph. layout is non-null here, because
            // autoAdjustMargins can only be true when a layout exists.
            if ( autoAdjustMargins)
            {
                float topSpace = 0;
                float titleHeight = 0;
                if (m_title != null && m_title.m_bVisible && m_title.xmiap == false)
                {
                    if (m_title.xmiop <= 0f)
                    {
                        m_title.xmiop = Arction.Wpf.ChartingMVVM.Axes.AxisBase.dcffj(m_title.m_strTitleText, m_title.xmhzl, m_title.m_dAngle, rdxnq).Height;
                    }
                    titleHeight = m_title.xmiop;
                    // The title adds to the top space only when it is top-aligned and has text.
                    // titleHeight keeps the measured value for other alignments as well, because
                    // the legend and bottom-title steps below use it.
                    if ((int)m_title.m_enumAlign >= (int)ChartTitleAlignment.TopLeft &&
                    (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight
                    && m_title.m_strTitleText.Length > 0
                    )
                        topSpace = titleHeight + 4;
                }

                // Adds the space of the axes above the graph. AllTop uses rdxrx, which includes
                // gaps and the floor. The alternating and Explicit modes sum the raw spaces of the
                // axes that the first pass sent to the top, without gaps. Off and AllBottom add
                // nothing here.
                if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop)
                {
                    topSpace += rdxrx;
                }
                else
                if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom)
                {
                    for (int i = 0; i < rdxru; i++)
                    {
                        Arction.Wpf.ChartingMVVM.Axes.AxisX axis = rdxrm[i];
                        if (i % 2 == 0)
                            topSpace += rdxrn[i];
                    }
                }
                else
                if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop)
                {
                    for (int i = 0; i < rdxru; i++)
                    {
                        Arction.Wpf.ChartingMVVM.Axes.AxisX axis = rdxrm[i];
                        if (i % 2 == 1)
                            topSpace += rdxrn[i];
                    }
                }
                else
                if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.Explicit)
                {
                    for (int i = 0; i < rdxru; i++)
                    {
                        Arction.Wpf.ChartingMVVM.Axes.AxisX axis = rdxrm[i];
                        if (axis.m_eExplicitAutoPlacementSide != XAxisExplicitAutoPlacementSide.Bottom)
                            topSpace += rdxrn[i];
                    }
                }

                // When the title alignment's numeric value is between 0 and 4, rdxpf.bhexc plus
                // rdxrx plus titleHeight becomes the minimum top space. Otherwise the title height
                // is left out of that minimum.
                if (m_title != null && 0 <= (int)m_title.m_enumAlign && (int)m_title.m_enumAlign <= 4)
                {
                    if (m_viewXY.m_bAutoSpaceLegendBoxes)
                    {
                        if ( rdxpf != null && topSpace < rdxpf.bhexc + rdxrx + titleHeight)
                            topSpace = rdxpf.bhexc + rdxrx + titleHeight;
                    }
                }
                else
                {
                    if (m_viewXY.m_bAutoSpaceLegendBoxes)
                    {
                        if (rdxpf != null && topSpace <  rdxpf.bhexc + rdxrx)
                            topSpace = rdxpf.bhexc + rdxrx;
                    }
                }

                // Whatever else was added, the top margin is never smaller than the space of the
                // axes above the graph.
                if (topSpace < rdxrx)
                    topSpace = rdxrx;
                top = (int)topSpace;

                // A Y-axis label at the end of the range is centred on the graph edge, so half its
                // height sticks out. The top and bottom margins are raised to half the tallest end
                // label, so a 14-pixel label needs 7 pixels.
                float maxTopLabelHeight = 0;
                float maxBottomLabelHeight = 0;
                int yAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
                for (int i = 0; i < yAxisCount; i++)
                {
                    Arction.Wpf.ChartingMVVM.Axes.AxisY yAxis = m_viewXY.m_listYAxes[i];
                    if (yAxis.m_bVisible)
                    {
                        // dcffe supplies custom text for a value. When it returns nothing, the
                        // value is formatted instead: with a format derived by dcfez from the axis
                        // range when auto-formatting is on, or with the axis time format
                        // otherwise.
                        string maxText = yAxis.dcffe(yAxis.m_dMaximum);
                        if (maxText == null || maxText.Length == 0)
                        {
                            if (yAxis.m_bAutoFormatLabels)
                            {
                                string format = Arction.Wpf.ChartingMVVM.Axes.AxisBase.dcfez(yAxis.m_dMaximum - yAxis.m_dMinimum);
                                maxText = yAxis.FormatAxisValue(yAxis.m_dMaximum, format, yAxis.m_strLabelsNumberFormat, true);
                            }
                            else
                                maxText = yAxis.FormatAxisValue(yAxis.m_dMaximum, yAxis.m_strLabelsTimeFormat, yAxis.m_strLabelsNumberFormat, true);
                        }

                        string minText = yAxis.dcffe(yAxis.m_dMinimum);
                        if (minText == null || minText.Length == 0)
                        {
                            if (yAxis.m_bAutoFormatLabels)
                            {
                                string format = Arction.Wpf.ChartingMVVM.Axes.AxisBase.dcfez(yAxis.m_dMaximum - yAxis.m_dMinimum);
                                minText = yAxis.FormatAxisValue(yAxis.m_dMinimum, format, yAxis.m_strLabelsNumberFormat, true);
                            }
                            else
                                minText = yAxis.FormatAxisValue(yAxis.m_dMinimum, yAxis.m_strLabelsTimeFormat, yAxis.m_strLabelsNumberFormat, true);
                        }
                        SharedFont labelsFont = yAxis.m_labelsFont;

                        // On a reversed axis the minimum is drawn at the top, so the texts for the
                        // two ends swap.
                        if (yAxis.m_bReversed)
                        {
                            maxTopLabelHeight = Math.Max(maxTopLabelHeight, Arction.Wpf.ChartingMVVM.Axes.AxisBase.dcffj(minText, labelsFont, yAxis.m_dLabelsAngle, rdxnq).Height);
                            maxBottomLabelHeight = Math.Max(maxBottomLabelHeight, Arction.Wpf.ChartingMVVM.Axes.AxisBase.dcffj(maxText, labelsFont, yAxis.m_dLabelsAngle, rdxnq).Height);
                        }
                        else
                        {
                            maxTopLabelHeight = Math.Max(maxTopLabelHeight, Arction.Wpf.ChartingMVVM.Axes.AxisBase.dcffj(maxText, labelsFont, yAxis.m_dLabelsAngle, rdxnq).Height);
                            maxBottomLabelHeight = Math.Max(maxBottomLabelHeight, Arction.Wpf.ChartingMVVM.Axes.AxisBase.dcffj(minText, labelsFont, yAxis.m_dLabelsAngle, rdxnq).Height);
                        }
                    }
                }
                top = Math.Max( top, (int)(maxTopLabelHeight / 2));

                // The bottom margin is replaced rather than raised: it becomes the larger of the
                // bottom axes' space and half the tallest bottom label.
                bottom = (int)Math.Max(bottomAxesSpace, maxBottomLabelHeight / 2);

                // horizontal bar.
                if (m_listHorizontalScrollBars != null)
                {
                    foreach ( var scrollBar in m_listHorizontalScrollBars)
                    {
                        if (scrollBar.m_alignment == HorizontalScrollBarAlignment.BelowGraph)
                        {
                            // A bar below the graph needs its Y offset plus its height plus a
                            // border on both sides. A bar above the graph negates the offset, so
                            // offset -10, height 16 and border 1 need 28 pixels.
                            int requiredSize = (int)(scrollBar.m_offset.Y + scrollBar.m_size.Height + scrollBar.m_border.m_dWidth*2);
                            if (bottom < requiredSize)
                                bottom = requiredSize;
                        }
                        else if (scrollBar.m_alignment == HorizontalScrollBarAlignment.AboveGraph)
                        {
                            int requiredSize = (int)(-scrollBar.m_offset.Y + scrollBar.m_size.Height + scrollBar.m_border.m_dWidth*2);
                            if (top < requiredSize)
                                top = requiredSize;
                        }
                    }
                }

                // rdxpf.bhexe is added on top of the bottom axes' space, and the sum becomes a
                // minimum for the bottom margin.
                if (m_viewXY.m_bAutoSpaceLegendBoxes)
                {
                    if (rdxpf != null && bottom < rdxpf.bhexe + bottomAxesSpace)
                        bottom = (int)(rdxpf.bhexe + bottomAxesSpace);
                }

                // A bottom title adds its full height to the bottom margin, without the 4-pixel
                // padding used for top titles.
                if (m_title != null && m_title.m_bVisible && ((int)m_title.m_enumAlign >= (int)ChartTitleAlignment.BottomLeft
                && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight))
                    bottom += (int)titleHeight;

                // topEdge, the reference for placing the axes above the graph, uses the top space
                // and the full top label height. It ignores the scroll-bar adjustment made to top.
                topEdge = Math.Max(topSpace, maxTopLabelHeight);
            }
            else
            {
                // Fixed margins: the configured top and bottom are used, raised only to the legend
                // values in rdxpf when auto spacing is on.
                top = m_viewXY.m_iMarginTop;

                bottom = m_viewXY.m_iMarginBottom;
                topEdge = top;
                if (m_viewXY.m_bAutoSpaceLegendBoxes && rdxpf != null)
                {
                    if (top < rdxpf.bhexc)
                        top = (int)rdxpf.bhexc;
                    if (bottom < rdxpf.bhexe)
                        bottom = (int)rdxpf.bhexe;
                }
            }

            // The graph's bottom line is recomputed from the final bottom margin. The second pass
            // stacks the bottom axes from this line.
            bottomEdge = rdxkb - bottom;

            // Second pass: the vertical position of each visible axis in rdxrv, with every side's
            // stack growing away from the graph independently.
            switch (xAxisPlacement)
            {
                case XAxisAutoPlacement.Off:
                    // Off mode gives every axis the same value, one pixel below the top edge.
                    float x1x_Off = topEdge + 1;
                    for (int i = 0; i < rdxru; i++)
                    {
                        rdxrv[i] = x1x_Off;
                    }
                    break;

                case XAxisAutoPlacement.AllBottom:
                    {
                        // The first axis sits on the graph's bottom line, and each next one sits
                        // further down by the previous axis's space plus the gap. With a bottom
                        // line of 500, spaces of 30 and a gap of 5, the positions are 500 and 535.
                        axisPosition = bottomEdge;
                        for (int i = 0; i < rdxru; i++)
                        {
                            rdxrv[i] = axisPosition;
                            axisPosition += rdxrn[i] + axisGap;
                        }
                        break;
                    }

                case XAxisAutoPlacement.AllTop:
                    {
                        // Mirror of AllBottom: positions decrease from the top edge, so later axes
                        // sit higher.
                        axisPosition = topEdge;
                        for (int i = 0; i < rdxru; i++)
                        {
                            rdxrv[i] = axisPosition;
                            axisPosition -= rdxrn[i] + axisGap;
                        }
                        break;
                    }

                case XAxisAutoPlacement.BottomThenTop:
                    {
                        // y1 stacks downward from the bottom line and y2 upward from the top edge.
                        // The even flag sends each index to the same side the first pass chose.
                        bool even = true;
                        float y1 = bottomEdge;
                        float y2 = topEdge;
                        for (int i = 0; i < rdxru; i++)
                        {
                            if (even)
                            {
                                rdxrv[i] = y1;
                                y1 += rdxrn[i] + axisGap;
                            }
                            else
                            {
                                rdxrv[i] = y2;
                                y2 -= rdxrn[i] + axisGap;
                            }
                            even = !even;
                        }
                        break;
                    }

                case XAxisAutoPlacement.TopThenBottom:
                    {
                        bool even = false;
                        float y1 = bottomEdge;
                        float y2 = topEdge;
                        for (int i = 0; i < rdxru; i++)
                        {
                            if (even)
                            {
                                rdxrv[i] = y1;
                                y1 += rdxrn[i] + axisGap;
                            }
                            else
                            {
                                rdxrv[i] = y2;
                                y2 -= rdxrn[i] + axisGap;
                            }
                            even = !even;
                        }
                        break;
                    }

                case XAxisAutoPlacement.Explicit:
                    {
                        float y1 = bottomEdge;
                        float y2 = topEdge;
                        for (int i = 0; i < rdxru; i++)
                        {
                            if (rdxrm[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
                            {
                                rdxrv[i] = y1;
                                y1 += rdxrn[i] + axisGap;
                            }
                            else
                            {
                                rdxrv[i] = y2;
                                y2 -= rdxrn[i] + axisGap;
                            }
                        }
                        break;
                    }

                default:
                    break;

            }


            // Top and bottom are stored before the Y pass. When m_viewXY.bkizt() is true,
            // mtqmq(false) is called right away with them.
            rdxrj = top;
            rdxrl = bottom;
            m_viewXY.m_iMarginTop = top;
            m_viewXY.m_iMarginBottom = bottom;
            if (m_viewXY.bkizt())
            {
                m_viewXY.mtqmq(false);
            }

            bool bUpdated = false;

            YAxisAutoPlacement yAxisPlacement = YAxisAutoPlacement.Off;

            if (layout != null)
                yAxisPlacement = layout.m_YAxisAutoPlacement;

            // Y pass: rdxry collects the visible Y axes and rdxrz their widths. Both are rebuilt
            // on every call.
            rdxry.Clear();
            rdxrz.Clear();

            rdxsd = 0f;


            float rightMarginSpace = 0;

            if (m_viewXY != null && m_viewXY.m_listYAxes != null)
            {
                int xcount = m_viewXY.m_listYAxes.Count;
                for (int i = 0; i < xcount; i++)
                    if (m_viewXY.m_listYAxes[i].m_bVisible)
                        rdxry.Add(m_viewXY.m_listYAxes[i]);
            }

            rdxsa = rdxry.Count;


            double leftSpace = 0;
            double rightSpace = 0;

            rdxrg.Clear();

            // kwhwf is called on every visible Y axis before any of them is placed or measured.
            foreach (Axes.AxisY yaxis in rdxry)
                yaxis.kwhwf();

            Dictionary<int, List<int>>.KeyCollection keys = null;

            // Segmented: indices of visible axes are grouped by m_iSegmentIndex in rdxrg. When the
            // layout has no segments, the dictionary stays empty, bUpdated stays false and no axis
            // is placed here. The keys are enumerated in dictionary order.
            if (yAxesLayout == Views.YAxesLayout.Segmented)
            {
                bUpdated = layout.m_listYAxisSegments != null && 0 < layout.m_listYAxisSegments.Count;
                if (bUpdated)
                {
                    int visibleCount = (int)rdxsa;

                    for (int i = 0; i < visibleCount; i++)
                    {
                        int segmentIndex = rdxry[i].m_iSegmentIndex;

                        if (!rdxrg.ContainsKey(segmentIndex))
                            rdxrg.Add(segmentIndex, new List<int>());
                        rdxrg[segmentIndex].Add(i);
                    }
                }
                keys = rdxrg.Keys;

                foreach (int key in keys)
                {
                    List<int> list;
                    rdxrg.TryGetValue(key, out list);

                    int count = list.Count;
                    for (int i = 0; i < count; i++)
                    {
                        int axisIndex = list[i];

                        Axes.AxisY yaxis = rdxry[axisIndex];

                        // side true means the right side. Here i counts within one segment, so the
                        // alternation restarts in every segment. Under LeftThenRight, a segment's
                        // three axes go left, right and left.
                        bool side = yAxisPlacement == YAxisAutoPlacement.AllRight ||
                            (yAxisPlacement == YAxisAutoPlacement.LeftThenRight && i % 2 == 1) ||
                            (yAxisPlacement == YAxisAutoPlacement.RightThenLeft && i % 2 == 0) ||
                            (yAxisPlacement == YAxisAutoPlacement.Explicit && yaxis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right);

                        csmcc(yaxis, layout, side);
                    }
                }
            }
            else
            {
                int count = (int)rdxsa;

                for (int i = 0; i < count; i++)
                {
                    Axes.AxisY yaxis = rdxry[i];

                    // Outside segmented mode, i counts over all visible axes, so LeftThenRight
                    // alternates across the whole chart.
                    bool side = yAxisPlacement == YAxisAutoPlacement.AllRight ||
                        (yAxisPlacement == YAxisAutoPlacement.LeftThenRight && i % 2 == 1) ||
                        (yAxisPlacement == YAxisAutoPlacement.RightThenLeft && i % 2 == 0) ||
                        (yAxisPlacement == YAxisAutoPlacement.Explicit && yaxis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right);

                    csmcc(yaxis, layout, side);

                }

            }

            rdxsc = true;
            // Parallel lists: x1s holds the position factor, y1s the width and ppos the position
            // as a fraction of the width. Entries 0 and 1 are zero-width sentinels at fractions 0
            // and 1. Visible Y axis k therefore sits at index k+2.
            List<double> x1s = new List<double>();
            List<double> y1s = new List<double>();
            List<double> ppos = new List<double>();

            x1s.Add(0.0);
            y1s.Add(0.0);
            ppos.Add(0.0);
            x1s.Add(1.0);
            y1s.Add(0.0);
            ppos.Add(1.0);

            if (m_viewXY.m_bAutoSpaceLegendBoxes)
            {
                // initial values given for the axis adjustment step
                if (left < rdxpf.bhexf)
                    left = (int)rdxpf.bhexf;
                if (right < rdxpf.bhexd)
                    right = (int)rdxpf.bhexd;
            }

            foreach (var yaxis in rdxry)
            {
                yaxis.xmjln = yaxis.kwhvk(true);

                double positionFactor = 0;
                // kwhvw returns the axis width and a factor through its out argument. The formulas
                // below treat factor × width as the part on the left of the axis position and the
                // rest as the part on the right.
                float axisWidth = yaxis.kwhvw(layout, rdxnq, out positionFactor);
                x1s.Add(positionFactor);
                y1s.Add(axisWidth);
                ppos.Add(yaxis.m_dPositionInPercents / 100.0);

                rdxrz.Add(axisWidth);
            }


            double scale = 0;
            // Off: every axis is placed at its own percentage of the graph width. The loop looks
            // at each entry's left and right edges and keeps the entry that reaches furthest left
            // and the one that reaches furthest right. scale is then the graph width, chosen so
            // that leftSpace + scale + rightSpace equals chartWidth.
            if (yAxisPlacement == Views.YAxisAutoPlacement.Off)
            {
                double chartWidth = rdxkc;
                double extent = 0;
                double minExtent = Double.MaxValue;
                int minIndex = -1;

                double maxExtent = Double.MinValue;
                int maxIndex = -1;


                for (int i = 0; i < x1s.Count * 2; i++)
                {

                    int index = i / 2;

                    bool isLeft = i % 2 == 0;

                    double position = ppos[index];
                    double width = y1s[index];
                    double factor = x1s[index];

                    double sign = -1;
                    if (isLeft == false)
                    {
                        factor = 1 - factor;
                        sign = 1;
                    }

                    extent = chartWidth * position + factor * width * sign;

                    if (isLeft)
                    {
                        if (Math.Min(extent, 0) < minExtent)
                        {
                            minExtent = extent;
                            minIndex = index;
                        }
                    }
                    else if(Math.Max(extent , 0) > maxExtent)
                    {
                        maxExtent = extent;
                        maxIndex = index;
                    }
                }

                // With only the sentinels, scale equals the chart width and both spaces are zero.
                // An extra axis at 0% with width 40 and factor 1 gives a scale of the width minus
                // 40, a leftSpace of 40 and a rightSpace of 0.
                scale = (chartWidth - x1s[minIndex] * y1s[minIndex] - (1 - x1s[maxIndex]) * y1s[maxIndex]) / (-ppos[minIndex] + ppos[maxIndex]);

                leftSpace = -ppos[minIndex] * scale + x1s[minIndex] * y1s[minIndex];
                rightSpace = -(1 - ppos[maxIndex]) * scale + (1 - x1s[maxIndex]) * y1s[maxIndex];
            }

            // The position array is reallocated only when the number of visible Y axes changes,
            // and is reused otherwise.
            if (rdxsb == null || rdxsb.Length != rdxsa)
                rdxsb = new float[rdxsa];

            double[] axisOffsets = new double[rdxry.Count];

            // Segmented with segments. In each segment, the left axes (position below 0.4) and the
            // right axes are ranked 0, 1, ... outward. The widest near and far parts are kept per
            // rank across all segments, so the axes of the same rank in different segments share
            // one column.
            if (bUpdated)
            {
                double[] leftNearMax = new double[rdxry.Count];
                double[] leftFarMax = new double[rdxry.Count];
                double[] rightNearMax = new double[rdxry.Count];
                double[] rightFarMax = new double[rdxry.Count];

                double[] rightOffsets = new double[rdxry.Count];
                double[] leftOffsets = new double[rdxry.Count];


                foreach (var key in keys)
                {
                    // When placement is Off, no maxima are collected, every offset stays zero and
                    // the totals keep the spaces from the Off computation.
                    if (yAxisPlacement != YAxisAutoPlacement.Off)
                    {
                        List<int> list;
                        rdxrg.TryGetValue(key, out list);

                        double nearPart = 0;
                        double farPart = 0;

                        int n1 = 0;
                        int n2 = 0;
                        foreach (int index in list)
                        {
                            int itemIndex = index + 2;

                            nearPart = y1s[itemIndex] * x1s[itemIndex];
                            farPart = y1s[itemIndex] - nearPart;

                            if (ppos[itemIndex] < 0.4)
                            {
                                if (nearPart > leftNearMax[n1])
                                    leftNearMax[n1] = nearPart;
                                if (farPart > leftFarMax[n1])
                                    leftFarMax[n1] = farPart;
                                n1++;
                            }
                            else
                            {
                                if (nearPart > rightNearMax[n2])
                                    rightNearMax[n2] = nearPart;
                                if (farPart > rightFarMax[n2])
                                    rightFarMax[n2] = farPart;
                                n2++;
                            }
                        }
                    }
                }

                double leftTotal = leftSpace;
                double rightTotal = rightSpace;
                if (yAxisPlacement != YAxisAutoPlacement.Off)
                {
                    int n1 = 0;
                    int n2 = 0;

                    for (int i = 0; i < rightNearMax.Length; i++)
                    {
                        // Column offsets build outward. A column's offset is the total so far plus
                        // its far part, which is skipped while the total is zero. The total then
                        // adds the near part. With columns of near 30 and far 10, then near 20 and
                        // far 5, the offsets are 0 and 35 and the total is 55. The right side
                        // swaps near and far.
                        leftOffsets[n2] = leftTotal + (leftTotal == 0 ? 0 : leftFarMax[i]);
                        leftTotal = leftOffsets[n2++] + leftNearMax[i];

                        rightOffsets[n1] = rightTotal + (rightTotal == 0 ? 0 : rightNearMax[i]);
                        rightTotal = rightOffsets[n1++] + rightFarMax[i];
                    }

                    foreach (int key in keys)
                    {
                        List<int> list;
                        rdxrg.TryGetValue(key, out list);

                        n1 = n2 = 0;

                        foreach (int index in list)
                        {
                            // Each axis takes the offset of its rank on its side. The same 0.4
                            // threshold decides left or right when the positions are written.
                            axisOffsets[index] = ppos[index + 2] < 0.4 ? leftOffsets[n1++] : rightOffsets[n2++];
                        }
                    }
                }


                leftSpace = leftTotal;
                rightSpace = rightTotal;
            }
            else if (yAxisPlacement != YAxisAutoPlacement.Off)
            {

                // Non-segmented automatic placement. Each width part is weighted by (1 - position)
                // for the left and by the position for the right, so an axis at 0 counts only on
                // the left and one at 1 only on the right.
                rightSpace = leftSpace = 0;

                for (int i = 2; i < y1s.Count; i++)
                {
                    if (yAxesLayout == Views.YAxesLayout.Stacked)
                    {
                        // Stacked: all axes share one column, so each side's space is just the
                        // largest weighted part.
                        leftSpace = Math.Max(leftSpace, (1 - ppos[i]) * y1s[i] * x1s[i]);
                        rightSpace = Math.Max(rightSpace, ppos[i] * y1s[i] * (1 - x1s[i]));
                    }
                    else
                    {
                        // Otherwise axes stack outward. The first axis on a side adds only its
                        // outer part, and each later one adds its full width. Two left axes at
                        // position 0 with factor 1 and widths 40 and 30 get offsets 0 and 40, and
                        // the left space becomes 70.
                        axisOffsets[i - 2] = leftSpace * (1 - ppos[i]) + rightSpace * ppos[i] + (rightSpace == 0 ? 0 : y1s[i] * x1s[i] * ppos[i]) + (leftSpace == 0 ? 0 : y1s[i] * (1 - x1s[i]) * (1 - ppos[i]));
                        leftSpace += (1 - ppos[i]) * y1s[i] * (leftSpace == 0 ? (double)x1s[i] : 1.0);
                        rightSpace += ppos[i] * y1s[i] * (rightSpace == 0 ? (double)(1 - x1s[i]) : 1.0);
                    }
                }
            }


            // rdxsd and rightMarginSpace take the computed Y-axis space, floored at xmihg only
            // when it is positive, so a side without axes stays at zero.
            rdxsd = (float)leftSpace;
            if (0 < leftSpace && rdxsd < m_viewXY.xmihg)
                rdxsd = m_viewXY.xmihg;
            rightMarginSpace = (float)rightSpace;
            if (0 < rightSpace && rightMarginSpace < m_viewXY.xmihg)
                rightMarginSpace = m_viewXY.xmihg;

            // Auto-adjusted left and right margins, starting from the Y-axis space. They are
            // widened for half of each X axis's end labels, a side title, vertical scroll bars and
            // the legend values.
            if (layout != null && autoAdjustMargins)
            {

                float leftMargin = rdxsd;
                float rightMargin = rightMarginSpace;

                float maxFirstLabel = 0;
                float maxLastLabel = 0;

                // set max of labels on x-axis
                for (int i = 0; i < rdxru; i++)
                {
                    AxisX axis = rdxrm[i];

                    if (axis.m_bLabelsVisible == false)
                        continue;

                    axis.xmjoo.ywtpm.uelro = double.MinValue;
                    axis.xmjoo.ywtpn.uelro = double.MinValue;

                    // The axis is measured again with true as the last argument, over the width
                    // left between the provisional margins. Afterwards the first and last entries
                    // of xmjoy are used as the sizes of the labels at the two ends.
                    axis.fpfle(layout, i, axis.m_dMinimum, axis.m_dMaximum, rdxnq, (int)(rdxkc - leftMargin - rightMargin), true);
                    float firstLabel = 0;
                    float lastLabel = 0;
                    if (0 < axis.xmjoy.Count)
                    {
                        firstLabel = axis.xmjoy[0];
                        lastLabel = axis.xmjoy[axis.xmjoy.Count - 1];
                    }
                    // On a reversed axis the first label appears at the right end, so the two
                    // values swap.
                    if (axis.m_bReversed)
                    {
                        maxLastLabel = Math.Max(maxLastLabel, firstLabel);
                        maxFirstLabel = Math.Max(maxFirstLabel, lastLabel);
                    }
                    else
                    {
                        maxLastLabel = Math.Max(maxLastLabel, lastLabel);
                        maxFirstLabel = Math.Max(maxFirstLabel, firstLabel);
                    }
                }

                // Each margin becomes the larger of the Y-axis space and half the widest end
                // label, truncated. A left margin of 12 with a first label of 40 becomes 20.
                if (leftMargin < maxFirstLabel / 2)
                    left = (int)(maxFirstLabel / 2);
                else
                    left = (int)leftMargin;
                if (rightMargin < maxLastLabel / 2)
                    right = (int)(maxLastLabel / 2);
                else
                    right = (int)rightMargin;
                // give space for main title if left or right
                if ((autoAdjustMargins && m_title != null && m_title.m_bVisible && m_title.m_enumAlign == ChartTitleAlignment.LeftCenter)
                    || (autoAdjustMargins && m_title != null && m_title.m_bVisible && m_title.m_enumAlign == ChartTitleAlignment.RightCenter))
                {
                    float titleWidth = 0f;
                    if (m_title != null && m_title.m_bVisible)
                    {
                        // When xmiap is false, xmiop is refreshed from fpflf. Its value is then
                        // added to the margin on the title's side.
                        if (m_title.xmiap == false)
                        {
                            m_title.xmiop = Axes.AxisX.fpflf(m_title.m_strTitleText, m_title.xmhzl, m_title.m_dAngle, rdxnq);
                        }
                    }

                    titleWidth = m_title.xmiop;
                    if (m_title.m_enumAlign == ChartTitleAlignment.LeftCenter)
                        left += (int)titleWidth;
                    else
                        right += (int)titleWidth;
                }

                // vertical bar.
                if (m_listVerticalScrollBars != null)
                {
                    foreach (var scrollBar in m_listVerticalScrollBars)
                    {
                        if (scrollBar.m_alignment == VerticalScrollBarAlignment.LeftToGraph)
                        {
                            // The space for a vertical bar is its X offset plus its width plus a
                            // border on both sides. The same formula is used for the left and the
                            // right.
                            int requiredSize = (int)(scrollBar.m_offset.X + scrollBar.m_size.Width + scrollBar.m_border.m_dWidth * 2);
                            if (requiredSize > left)
                                left = requiredSize;
                        }
                        else if (scrollBar.m_alignment == VerticalScrollBarAlignment.RightToGraph)
                        {
                            int requiredSize = (int)(scrollBar.m_offset.X + scrollBar.m_size.Width + scrollBar.m_border.m_dWidth * 2);
                            if (requiredSize > right)
                                right = requiredSize;
                        }
                    }
                }

                // In auto mode the legend's left and right values are added to the margins. In
                // fixed mode below they only act as minimums.
                if (m_viewXY.m_bAutoSpaceLegendBoxes)
                {
                    left += (int)rdxpf.bhexf;
                    right += (int)rdxpf.bhexd;
                }
            }
            else
            {

                // Fixed margins: the configured left and right are used. The Y-axis space computed
                // above does not widen them.
                left = (int)m_viewXY.m_margins.Left;
                right = (int)m_viewXY.m_margins.Right;

                // check that doesnt overlap
                if (m_viewXY.m_bAutoSpaceLegendBoxes)
                {
                    if (left < (int)rdxpf.bhexf)
                        left = (int)rdxpf.bhexf;
                    if (right < (int)rdxpf.bhexd)
                        right = (int)rdxpf.bhexd;
                }


                // kwhwg is called on every visible Y axis, and rdxsc is cleared when there is at
                // least one.
                for (int i = 0; i < rdxry.Count; i++)
                {
                    rdxry[i].kwhwg();
                    rdxsc = false;
                }
            }

            double rightEdge = rdxkc - right;
            for (int i = 0; i < rdxry.Count; i++)
            {
                double d2 = axisOffsets[i];

                // Left axes are placed at the left margin minus their offset, and right axes at
                // the right edge plus their offset. A left margin of 70 and an offset of 40 give
                // 30.
                rdxsb[i] = (float)(ppos[i + 2] < 0.4 ? left - d2 : rightEdge + d2);
            }

            // The final margins are written to this object's fields, which the next call reads as
            // its starting values, and to the view.
            rdxri = left;
            rdxrj = top;
            rdxrk = right;
            rdxrl = bottom;

            m_viewXY.m_iMarginLeft = left;
            m_viewXY.m_iMarginTop = top;
            m_viewXY.m_iMarginBottom = bottom;
            m_viewXY.m_iMarginRight = right;


            // Only a real change triggers mtqmq(false) and a true result, so a repeated call with
            // unchanged inputs returns false.
            if (left != oldLeft ||
                right != oldRight ||
                top != oldTop ||
                bottom != oldBottom
                )
            {
                m_viewXY.mtqmq(false);
                return true;
            }
            return false;

        }
    }
    #endregion LightningChart
}
