/*
 * Draws bar series for one X axis, one Y axis at a time. For each Y axis, csmin collects the
 * visible bar series bound to that X/Y pair and hands them to cslwy, cslwu and cslwt to build bar
 * rectangles. It then draws three passes in order: shadows, filled bars, and value labels. When
 * bar stacking is not Auto, labels anchored by Auto or BarBottom are queued in parallel lists and
 * drawn after every series' bars for that Y axis. Rectangle state is read from rdxsi.tdbqm and
 * handed back to tdbqn after each series. Fill colours and gradient directions changed for
 * highlighting are restored after drawing, so nothing carries into the next frame.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// When xRange is given, its cunxb and cunxc replace the axis minimum and maximum, but only
        /// for cslwy. The csmjc calls further down still receive xAxis.m_dMinimum and m_dMaximum.
        /// </summary>
        private void csmin(Axes.AxisX xAxis, RectangleRD graphRect, ryecr xRange = null)
        {
            // Filled by GetGraphSegmentTopAndHeight for each Y axis. They are then used for the
            // depth offset, segment rectangles and StackSegment label anchors of that axis.
            float segmentTop = 0;
            float segmentHeight = 0;
            var xminonly = xAxis.m_dMinimum;
            var xmaxonly = xAxis.m_dMaximum;
            if (xRange != null) {
                xminonly = xRange.cunxb;
                xmaxonly = xRange.cunxc;
            }
            // A null Y-axis list gives a count of 0, so the loop body never runs and nothing is
            // drawn.
            int countyaxes = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
            // bvisyaxis only decides whether tdbqn gets the segment or graph rectangle before or
            // after the tdbpt…tdbpu sequence. The same rectangle is passed either way.
            bool bvisyaxis = this.rdxsh.txfpf != ryeba.yfydq;

            // Each Y axis is handled on its own: series filtering, rectangle computation, shadows,
            // bars and labels all finish before the next axis starts.
            for (int iYAxis = 0; iYAxis < countyaxes; iYAxis++)
            {
                var y = this.m_viewXY.m_listYAxes[iYAxis];
                y.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                // Series are kept in bar-series list order, and every pass below walks lclist in
                // that order. A later series therefore paints over an earlier one.
                List<Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries> lclist = new List<SeriesXY.BarSeries>();
                // Largest m_aValues length among the kept series; for example, lengths 3, 5 and 4
                // give 5. It is passed to cslwy.
                int iMaxPointCount = 0;

                float zDepthOfTheAxisOffset = y.kwhvo(0, segmentTop, segmentHeight);
                bool skipSeries = false;
                int countseries = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;
                // The whole bar-series list is scanned again for every Y axis, so the checks and
                // possible exceptions below run once per Y axis.
                for (int si = 0; si < countseries; si++)
                {
                    var s = m_viewXY.m_listBarSeries[si];
                    if (s.m_bVisible)
                    {
                        // yspxo runs before either index check whenever eyyjs returns false for
                        // this view.
                        if (!s.eyyjs(this.m_viewXY))
                        {
                            s.yspxo(this.m_viewXY);
                        }
                        // This check applies to every visible series, whatever its X axis. The
                        // bkizq check below runs only for series whose xmiaq is this X axis.
                        if (!m_viewXY.bkizp(s))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(1168), false);
                        }
                        // Reference comparison: a series counts only when its xmiaq is this exact
                        // axis object.
                        if (s.xmiaq == xAxis )
                        {
                            if (!m_viewXY.bkizq(s))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(1365), false);
                            }
                            if (s.xmiar == y )
                            {
                                // skipSeries is passed by reference, and the series is kept only
                                // when it comes back false.
                                s.eyykb(ref skipSeries);
                                if (!skipSeries)
                                {
                                    lclist.Add(s);
                                    // Only kept series count toward the maximum, so skipped or
                                    // hidden series cannot enlarge it.
                                    int icnt = s.m_aValues.Length;
                                    if (icnt > iMaxPointCount)
                                        iMaxPointCount = icnt;
                                }
                            }
                        }
                    }
                }

                List<ryeca> rlist = new List<ryeca>();
                // cslwy fills rlist and returns maxw. maxw later decides whether rlist's first and
                // last entries are read.
                int maxw = this.cslwy(lclist, iMaxPointCount, ref rlist, xminonly, xmaxonly);
                // The Y axis keeps a reference to the same list object that cslwu and cslwt
                // receive next.
                y.xmjpy = rlist;

                // Order matters: cslwu needs maxw and rlist from cslwy, and cslwt needs its result
                // ifitres.
                var ifitres = this.cslwu(xAxis, maxw, rlist, xRange);
                this.cslwt( xAxis, segmentTop, segmentHeight, y, ifitres, maxw, zDepthOfTheAxisOffset, rlist);

                // Both are reset first, so they stay null whenever maxw is 0 or below.
                y.xmjoh = null;
                y.xmjoi = null;
                if (maxw > 0)
                {
                    y.xmjoh = rlist[0];
                    y.xmjoi = rlist[rlist.Count-1];
                }

                // These edges are used for shadow and label culling.
                float left = graphRect.Left;
                float right = graphRect.Right;
                float top = graphRect.Top;
                float bottom = graphRect.Bottom;

                // Built once per Y axis from graphRect. Every series in the shadow and bar passes
                // reuses it with tdbpq.
                ryehh clipData = rdxsi.tdbqj(graphRect, 0, ColorRD.White, ColorRD.White, 0);

                // Defaults to Layered when no axis layout exists. Only Stacked or Segmented
                // layouts, combined with m_bLimitYToStackSegment, narrow drawing to the axis
                // segment.
                YAxesLayout yax = YAxesLayout.Layered;
                if (this.m_viewXY.m_axisLayout != null)
                {
                    yax = this.m_viewXY.m_axisLayout.m_YAxesLayout;
                }

                //paint shadows
                for (int i = 0; i < lclist.Count; i++)
                {
                    var s = lclist[i];

                    ryehh drawData = null;
                    // drawData is only built for series with a non-null xmiym. It feeds the
                    // tdbpt…tdbpu sequence and is disposed at the end of this iteration.
                    bool hasClip = s.xmiym != null;
                    if (hasClip)
                    {
                        drawData = this.csmjc(s, xAxis.m_dMinimum, xAxis.m_dMaximum, segmentTop, segmentHeight);
                    }

                    if (s.m_shadow.m_bVisible )
                    {
                        RectangleRD oldClip = rdxsi.tdbqm();
                        // Same length as gcdkn, so shadow j belongs to bar rectangle j.
                        RectangleRD[] shadowRects = new RectangleRD[s.xmipi.gcdkn.Count];
                        for (int j = 0; j < s.xmipi.gcdkn.Count; j++)
                        {
                            var rect = s.xmipi.gcdkn[j];
                            // The shadow's reach is the union of the bar and its offset copy. For
                            // example, bar Right 5, offset X 3, graph left 10: Max(8, 5) = 8 < 10,
                            // so the shadow is skipped.
                            if (!(Math.Max(rect.Right + s.m_shadow.m_offset.m_iX, rect.Right) < left ||
                                right < Math.Min(rect.Left, rect.Left + s.m_shadow.m_offset.m_iX)||
                                Math.Max(rect.Bottom, rect.Bottom + s.m_shadow.m_offset.m_iY) < top ||
                                bottom < Math.Min(rect.Top, rect.Top + s.m_shadow.m_offset.m_iY)))
                            {
                                shadowRects[j].X = rect.X + s.m_shadow.m_offset.m_iX;
                                shadowRects[j].Y = rect.Y + s.m_shadow.m_offset.m_iY;
                                shadowRects[j].Width = rect.Width;
                                shadowRects[j].Height = rect.Height;
                            }
                            else
                            {
                                // Skipped entries keep their slot with Width 0, and their X and Y
                                // stay at default. This keeps indices aligned with gcdkn.
                                shadowRects[j].Width = 0;
                            }
                        }
                        // The shadow colour xmhzk fills all three colour arguments, with the
                        // default direction and angle 0.
                        var img = rdxsi.tdbqs(
                            shadowRects,
                            s.m_shadow.xmhzk,
                            s.m_shadow.xmhzk,
                            default(Direction),
                            0, //angle
                            s.m_shadow.xmhzk);
                        // Same segment or graph choice as the bar pass below, so shadows and bars
                        // share the limits.
                        if (s.m_bLimitYToStackSegment && (yax == YAxesLayout.Stacked || yax == YAxesLayout.Segmented))
                        {
                            // The segment band is cut to the graph area. For example, graph top 0
                            // and height 400 with segment top 350 and height 100 gives top 350 and
                            // height 50.
                            var segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(graphRect);
                            if (bvisyaxis)
                            {
                                rdxsi.tdbqn(segmentRect);
                            }
                            if (hasClip)
                            {
                                rdxsi.tdbpt();
                                rdxsi.tdbpq(clipData);
                                rdxsi.tdbpv(drawData);
                                rdxsi.tdbpu();
                            }
                            if (!bvisyaxis)
                            {
                                rdxsi.tdbqn(segmentRect);
                            }
                        }
                        else
                        {
                            if (bvisyaxis)
                            {
                                rdxsi.tdbqn(graphRect);
                            }
                            if (hasClip)
                            {
                                rdxsi.tdbpt();
                                rdxsi.tdbpq(clipData);
                                rdxsi.tdbpv(drawData);
                                rdxsi.tdbpu();
                            }
                            if (!bvisyaxis)
                            {
                                rdxsi.tdbqn(graphRect);
                            }
                        }

                        // The shadow image is drawn after the rectangle and optional clip data are
                        // applied.
                        rdxsi.tdbpz(img, true);
                        // oldClip was read before this series' shadow setup. Passing it back keeps
                        // the rectangle set here from carrying over.
                        rdxsi.tdbqn(oldClip);
                    }
                    else
                    {
                        // xmiph is cleared for series whose shadow is hidden.
                        s.xmiph = null;
                    }

                    if (hasClip)
                    {
                        // tdbpw pairs with the tdbpt…tdbpu sequence above and is called only when
                        // that sequence ran.
                        rdxsi.tdbpw();
                    }
                    if (drawData != null)
                    {
                        drawData.Dispose();
                    }
                }


                //paint bars
                var lclistall = new List<List<BatchTextDrawItem>>();
                // These four lists and lclistall grow together, one entry per deferred label.
                // Index j in each refers to the same label.
                var bvislist = new List<SeriesXY.BarSeries>();
                var recvlist = new List<RectangleRD>();
                var restorelist = new List<RectangleRD>();
                var visreslist = new List<bool>();

                for (int i = 0; i < lclist.Count; i++)
                {
                    var s = lclist[i];

                    ryehh drawData = null;
                    bool hasClip = s.xmiym != null;
                    if (hasClip)
                    {
                        drawData = this.csmjc(s, xAxis.m_dMinimum, xAxis.m_dMaximum, segmentTop, segmentHeight);
                    }

                    // j is the number of bar rectangles. When it is 0, fill drawing and the label
                    // loop are skipped, but the saved rectangle is still restored and FreeDrawData
                    // still runs.
                    int j = s.xmipi.gcdkn.Count;
                    // Passed back to tdbqn only after both the bars and all labels of this series
                    // are drawn.
                    var savedClip = rdxsi.tdbqm();
                    if (0 < j)
                    {
                        var highlighted = s.IsHighlighted();
                        var outlinevalues = s.xmiav;
                        if (highlighted)
                        {
                            outlinevalues.CalculateGradient(ColorRD.Black, (50));
                        }
                        // xmhzr stores whether this series is drawn highlighted in this pass.
                        s.xmhzr = highlighted;

                        // Pads the fill list to at least one fill per rectangle. For example, 3
                        // fills and 5 rectangles add 2 fills built from the series fill.
                        while (s.xmipi.gcdkp.Count < j)
                        {
                            s.xmipi.gcdkp.Add(Fill.yidqq(s.m_fill, true));
                        }

                        if (s.xmipi.gcdkp.Count > s.xmipi.gcdkn.Count)
                        {
                            // hfyka gets the rectangle count as start and the surplus as count; 5
                            // rectangles and 7 fills give (5, 2). The loop bound re-reads
                            // gcdkp.Count on every pass.
                            for (int ij = s.xmipi.gcdkn.Count; ij < s.xmipi.gcdkp.Count; ij++)
                            {
                                s.hfyka(s.xmipi.gcdkn.Count, s.xmipi.gcdkp.Count - s.xmipi.gcdkn.Count);
                            }
                        }

                        // icx is taken after padding, so the highlight loops cover every fill.
                        int icx = s.xmipi.gcdkp.Count;
                        // The series' own fill values are kept here so the highlight tint can be
                        // undone after drawing.
                        var color1 = s.m_fill.xmhzk;
                        var color2 = s.m_fill.xmhzo;
                        var color3 = s.m_fill.m_bitmapFill.xmhyy;
                        double idir = s.m_fill.m_dGradientDirection;
                        var igt = s.m_fill.m_enumGradientFillType;
                        if (highlighted)
                        {
                            // In Blink mode, each highlighted series drawn increments rdxjz. Every
                            // fill becomes the series colours mixed with rdxjh at 50.
                            if (s.m_mouseHighlight == Highlight.Blink)
                            {
                                this.rdxjz++;
                                for (int ii = 0; ii < icx; ii++)
                                {
                                    s.xmipi.gcdkp[ii].xmhzk = color1.CalculateGradient(this.rdxjh, 50);
                                    s.xmipi.gcdkp[ii].xmhzo = color2.CalculateGradient(this.rdxjh, 50);
                                    s.xmipi.gcdkp[ii].m_bitmapFill.xmhyy = color3.CalculateGradient(this.rdxjh, 50);
                                    s.xmipi.gcdkp[ii].m_enumGradientFillType = igt;
                                }
                            }
                            else if (s.m_mouseHighlight == Highlight.Simple)
                            {
                                // Simple mode mixes the same series colours with
                                // DefaultColors.srgim instead. Every bar therefore takes the
                                // series colours, not its own per-bar fill colours.
                                for (int ii = 0; ii < icx; ii++)
                                {
                                    s.xmipi.gcdkp[ii].xmhzk = color1.CalculateGradient(ExtensionsClass.jdoza(DefaultColors.srgim), 50);
                                    s.xmipi.gcdkp[ii].xmhzo = color2.CalculateGradient(ExtensionsClass.jdoza(DefaultColors.srgim), 50);
                                    s.xmipi.gcdkp[ii].m_bitmapFill.xmhyy = color3.CalculateGradient(ExtensionsClass.jdoza(DefaultColors.srgim), 50);
                                    s.xmipi.gcdkp[ii].m_enumGradientFillType = igt;
                                }
                            }
                        }

                        //flip gradient, so that it looks interlanced for negative values.
                        int fillCount = s.xmipi.gcdkp.Count;
                        List<double> gradientDirections = null;
                        if (0 < fillCount )
                        {
                            gradientDirections = new List<double>(fillCount);
                            for (int ik = 0; ik < fillCount; ik++)
                            {
                                gradientDirections.Add(s.xmipi.gcdkp[ik].m_dGradientDirection);
                            }
                            // Fills whose gcdko value is negative get 360 minus the series
                            // direction modulo 360. For example, 90 gives 270, 450 gives 270, and
                            // 0 gives 360. gcdko must hold at least fillCount entries.
                            for (int ik = 0; ik < fillCount; ik++)
                            {
                                if (s.xmipi.gcdko[ik] < 0)
                                {
                                    s.xmipi.gcdkp[ik].m_dGradientDirection = 360 - (idir % 360);
                                }
                            }
                        }

                        // Clip setup matches the shadow pass: the segment band for limited series
                        // in Stacked or Segmented layouts, otherwise the graph rectangle.
                        if (s.m_bLimitYToStackSegment && (yax == YAxesLayout.Stacked || yax == YAxesLayout.Segmented))
                        {
                            var segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(graphRect);
                            if (bvisyaxis)
                            {
                                rdxsi.tdbqn(segmentRect);
                            }
                            if (hasClip)
                            {
                                rdxsi.tdbpt();
                                rdxsi.tdbpq(clipData);
                                rdxsi.tdbpv(drawData);
                                rdxsi.tdbpu();
                            }
                            if (!bvisyaxis)
                            {
                                rdxsi.tdbqn(segmentRect);
                            }
                        }
                        else
                        {
                            if (bvisyaxis)
                            {
                                rdxsi.tdbqn(graphRect);
                            }
                            if (hasClip)
                            {
                                rdxsi.tdbpt();
                                rdxsi.tdbpq(clipData);
                                rdxsi.tdbpv(drawData);
                                rdxsi.tdbpu();
                            }
                            if (!bvisyaxis)
                            {
                                rdxsi.tdbqn(graphRect);
                            }
                        }

                        // Draws every rectangle with the fill at its own index, angle 0, the
                        // series border width, and xmiav as both border colours.
                        csmio(s.xmipi.gcdkn,
                            s.xmipi.gcdkp,
                            0, (float)s.m_dBorderWidth, s.xmiav,
                            false);

                        // The clip-data sequence ends right after the bars, before labels are laid
                        // out.
                        if (hasClip)
                        {
                            rdxsi.tdbpw();
                        }
                        //flip gradient back...
                        if (gradientDirections != null)
                        {
                            for (int ik = 0; ik < fillCount; ik++)
                            {
                                s.xmipi.gcdkp[ik].m_dGradientDirection = gradientDirections[ik];
                            }
                        }

                        // Restores the saved series colours. Every per-bar fill gets the series
                        // colours and bitmap colour, whatever it held before the highlight.
                        if (highlighted)
                        {
                            s.m_fill.xmhzk = color1;
                            s.m_fill.xmhzo = color2;
                            for (int ii = 0; ii < icx; ii++)
                            {
                                s.xmipi.gcdkp[ii].xmhzk = color1;
                                s.xmipi.gcdkp[ii].xmhzo = color2;
                                s.xmipi.gcdkp[ii].m_bitmapFill.xmhyy = color3;
                            }
                        }
                    }

                    // drawData is disposed after the bars; the label loop below does not use it.
                    if (drawData != null)
                    {
                        drawData.Dispose();
                    }

                    for (int k = 0; k < j; k++)
                    {
                        var rect = s.xmipi.gcdkn[k];

                        // gcdkq maps a rectangle to its value index. A negative entry falls back
                        // to the rectangle index k.
                        int valueIndex = s.xmipi.gcdkq[k];
                        if (valueIndex < 0)
                        {
                            valueIndex = k;
                        }

                        // A label is drawn only when the label style is visible and the value has
                        // non-empty text.
                        if (s.m_labelStyle.m_bVisible && s.m_aValues[valueIndex].Text != null && s.m_aValues[valueIndex].Text.Length > 0)
                        {
                            var labelFont = s.m_labelStyle.xmhzl;
                            // The measured text rectangle hgjbw is cached per value. It is
                            // measured again only when empty or when the cached font size hgjbx no
                            // longer matches.
                            if (s.m_aValues[valueIndex].hgjbw == RectangleRD.Empty || s.m_aValues[valueIndex].hgjbx != labelFont.Size)
                            {
                                s.m_aValues[valueIndex].hgjbw = this.rdxnq(s.m_aValues[valueIndex].Text, labelFont);
                                s.m_aValues[valueIndex].hgjbx = labelFont.Size;
                            }

                            var mrect = s.m_aValues[valueIndex].hgjbw;
                            // Angles that are multiples of 360, such as 720 or -360, leave the box
                            // as measured. Other angles replace it with the extents returned by
                            // RotateRect.
                            if (s.m_labelStyle.m_dAngle % 360 != 0)
                            {
                                float maxX, minX, maxY, minY;
                                float radians = SharpDX.MathUtil.DegreesToRadians((float)s.m_labelStyle.m_dAngle);
                                RenderingEngineBase.RotateRect(mrect.Width, mrect.Height, radians, out maxX, out minX, out maxY, out minY);
                                mrect.Width = maxX - minX;
                                mrect.Height = maxY - minY;
                            }
                            double aval = s.m_aValues[valueIndex].Value;

                            var halig = Alignment.Center;
                            var valig = Alignment.Center;
                            int ixalign = (int)(0);
                            // The vertical anchor is a float while the horizontal one is an int,
                            // so only horizontal offsets lose fractions.
                            float iyalign = (int)(0);
                            bool bovertsegment = false;
                            bool bovert = false;

                            // BarCenter centres the label vertically on the bar's middle row.
                            if (s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                iyalign = MathRoutines.RoundToInt(rect.Y + (rect.Height / 2));
                                valig = Alignment.Center;
                            }
                            else if (s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.Auto ||
                                s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
                                // balignrecttop selects the bar's top edge as anchor; otherwise
                                // the bottom edge is used.
                                bool balignrecttop = false;

                                int idist = s.m_labelStyle.m_iDistance;
                                float imdwidth = (float)s.m_labelStyle.m_border.m_dWidth;
                                // With Auto or Stack stacking, the edge depends on both value sign
                                // and axis reversal. For example, Auto on a non-reversed axis
                                // anchors a value of 5 at the top and -5 at the bottom.
                                if (this.m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Auto ||
                                            this.m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                                {
                                    //stacked
                                    balignrecttop =
                                        (s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.Auto &&
                                            !s.xmiar.m_bReversed && 0 <= aval)
                                        ||
                                        (s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.Auto &&
                                            s.xmiar.m_bReversed && aval < 0)
                                        ||
                                        (s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom &&
                                            s.xmiar.m_bReversed && 0 <= aval)
                                        ||
                                        (s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom &&
                                            !s.xmiar.m_bReversed && aval < 0);
                                }
                                else
                                {
                                    // Without stacking, sign is ignored: Auto on a non-reversed
                                    // axis, or BarBottom on a reversed one, anchors at the top.
                                    balignrecttop = (
                                        //(auto && non_reverseddir)
                                        (s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.Auto && !s.xmiar.m_bReversed) ||
                                        //(BarBottom && reverseddir)
                                        (s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && s.xmiar.m_bReversed))
                                        ;
                                }

                                // Labels are deferred to the pass after all bars when stacking is
                                // anything but Auto. This flag is set only in this alignment
                                // branch.
                                bovert = this.m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.Auto;

                                if (balignrecttop)
                                {
                                    iyalign = MathRoutines.RoundToInt(rect.Y);
                                }
                                else
                                {
                                    // Bottom anchor example: Y 100, Height 50, label height 12,
                                    // distance 4, inside, no outer border. 150 - 12 = 138, then
                                    // distance -4 gives 134.
                                    iyalign = MathRoutines.RoundToInt(rect.Y + rect.Height);
                                    if (!s.m_labelStyle.m_bOutside)
                                    {
                                        iyalign -= mrect.Height;
                                    }
                                    else
                                    {
                                        iyalign += mrect.Height;
                                    }

                                    // Distance and border width are negated so the shared steps
                                    // below push away from the bottom edge instead of the top.
                                    idist = -idist;
                                    imdwidth = -imdwidth;
                                }

                                // Outside labels use Near and step away from the anchor. Inside
                                // labels use Far and step inward. An Outer border adds its width
                                // to the step.
                                if (s.m_labelStyle.m_bOutside)
                                {
                                    valig = Alignment.Near;

                                    iyalign -= idist;
                                    if (s.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        iyalign -=  imdwidth;
                                    }
                                }
                                else
                                {
                                    valig = Alignment.Far;

                                    iyalign += idist;
                                    if (s.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        iyalign +=  imdwidth;
                                    }
                                }
                            }
                            else if (s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                bovertsegment = true;
                                // StackSegmentTop anchors at the segment's top, not the bar.
                                // bovertsegment makes the label use rdxsm and restore the previous
                                // rectangle afterwards.
                                iyalign = segmentTop;
                                if (s.m_labelStyle.m_bOutside)
                                {
                                    valig = Alignment.Near;

                                    iyalign -= s.m_labelStyle.m_iDistance;
                                    if (s.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        iyalign -= (float)s.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    valig = Alignment.Far;

                                    iyalign += s.m_labelStyle.m_iDistance;
                                    if (s.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        iyalign += (float)s.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (s.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                bovertsegment = true;
                                // StackSegmentBottom anchors at the segment's bottom edge. Outside
                                // labels move down, inside labels move up.
                                iyalign = segmentTop + segmentHeight;
                                if (s.m_labelStyle.m_bOutside)
                                {
                                    valig = Alignment.Far;

                                    iyalign += s.m_labelStyle.m_iDistance;
                                    if (s.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        iyalign += (float)s.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    valig = Alignment.Near;

                                    iyalign -= s.m_labelStyle.m_iDistance;
                                    if (s.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        iyalign -= (float)s.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }

                            // Horizontal anchors at the bar's left edge, centre or right edge.
                            // With no match, ixalign stays 0 and alignment stays Center. The
                            // border width is truncated to int here; for example, 1.5 becomes 1.
                            if (s.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
                            {
                                ixalign = MathRoutines.RoundToInt(rect.X);
                                if (s.m_labelStyle.m_bOutside)
                                {
                                    halig = Alignment.Near;

                                    ixalign -= s.m_labelStyle.m_iDistance;
                                    if (s.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        ixalign -= (int)s.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    halig = Alignment.Far;

                                    ixalign += s.m_labelStyle.m_iDistance;
                                    if (s.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        ixalign += (int)s.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (s.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                ixalign = MathRoutines.RoundToInt(rect.X + (rect.Width / 2));
                                halig = Alignment.Center;
                            }
                            else if (s.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
                            {
                                ixalign = MathRoutines.RoundToInt(rect.X + (rect.Width));
                                if (s.m_labelStyle.m_bOutside)
                                {
                                    halig = Alignment.Far;

                                    // BarRight outside labels move right by the distance; inside
                                    // labels move left.
                                    ixalign += s.m_labelStyle.m_iDistance;
                                    if (s.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        ixalign += (int)s.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    halig = Alignment.Near;

                                    ixalign -= s.m_labelStyle.m_iDistance;
                                    if (s.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        ixalign -= (int)s.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }

                            // The style's pixel offset is applied last, after all anchor and
                            // distance steps.
                            ixalign = ixalign + s.m_labelStyle.m_offset.m_iX;
                            iyalign = iyalign + s.m_labelStyle.m_offset.m_iY;

                            // rplbounds starts as rdxsm. Segment-anchored labels swap in the
                            // current rectangle state and apply rdxsm; other labels apply
                            // graphRect.
                            var rplbounds = this.rdxsm;

                            if (bovertsegment)
                            {
                                rplbounds = rdxsi.tdbqm();
                                rdxsi.tdbqn(this.rdxsm);
                            }
                            else
                            {
                                rdxsi.tdbqn(graphRect);
                            }

                            {
                                var list = new List<BatchTextDrawItem>();
                                var nrect = s.m_aValues[valueIndex].hgjbw;
                                // xmioi is replaced with a fresh measurement for the label item,
                                // which takes it by reference, and is set back at the end of this
                                // block.
                                var munmeasured = s.m_labelStyle.xmioi;

                                //NEEDED FOR SHADOWS AS WELL
                                s.m_labelStyle.xmioi = this.rdxnq(s.m_aValues[valueIndex].Text, labelFont);

                                var textItem = new BatchTextDrawItem(
                                    s,
                                    null,
                                    s.m_aValues[valueIndex].Text,
                                    new PointFloat(ixalign, iyalign),
                                    labelFont,
                                    s.m_labelStyle.xmhzk,
                                    halig, valig, s.m_labelStyle.m_dAngle, ref s.m_labelStyle.xmioi);
                                textItem.m_rectFTextMeasured = this.rdxnq(s.m_aValues[valueIndex].Text, labelFont);

                                // cslws turns the text item's anchor and alignment into the
                                // label's centre point, using rdxnq for measuring.
                                var labelCenter = cslws(textItem, rdxnq);

                                {
                                    // The label box is the cached, unrotated measurement centred
                                    // on labelCenter. For example, centre (200, 100) with a 40×12
                                    // box gives X 180, Y 94.
                                    var isdarks = new RectangleRD(
                                        labelCenter.X - (nrect.Width / 2),
                                        labelCenter.Y - (nrect.Height / 2),
                                        nrect.Width,
                                        nrect.Height);
                                    var unionn = isdarks;
                                    // Horizontal culling uses the graph edges; vertical culling
                                    // uses 0 and rdxkb.
                                    if (!(unionn.Right < left || right < unionn.Left || unionn.Bottom < 0 || rdxkb < unionn.Top))
                                    {
                                        //label rects
                                        if (bovert)
                                        {
                                            // Deferred entry: series, label box, rectangle to
                                            // restore and restore flag are recorded together.
                                            // lclistall receives the text list further down.
                                            bvislist.Add(s);
                                            recvlist.Add(unionn);
                                            restorelist.Add(rplbounds);
                                            visreslist.Add(bovertsegment);
                                        }
                                        else
                                        {
                                            // For immediate labels, the shape is limited to the
                                            // box, or to the box cut by the segment band for
                                            // limited series in Stacked or Segmented layouts.
                                            if (s.m_bLimitYToStackSegment && (yax == YAxesLayout.Stacked || yax == YAxesLayout.Segmented))
                                            {
                                                var segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                                segmentRect.Intersect(unionn);
                                                rdxsi.tdbqn(segmentRect);
                                            }
                                            else
                                            {
                                                rdxsi.tdbqn(unionn);
                                            }
                                            {
                                                //paint label shape
                                                csmjm(
                                                    unionn,
                                                    new PointFloat(0.5f, 0.5f),
                                                    s.m_labelStyle.m_fill,
                                                    !s.m_labelStyle.m_bOutside,
                                                    m_viewXY.xmigm,
                                                    s.m_labelStyle.m_dAngle,
                                                    s.m_labelStyle.m_border.m_style,
                                                    (float)s.m_labelStyle.m_border.m_dWidth,
                                                    s.m_labelStyle.m_border.xmhze,
                                                    s.m_labelStyle.m_border.xmhzf);
                                            }
                                        }


                                        // Shadow text items go into the list ahead of the text
                                        // item itself.
                                        if (s.m_labelStyle.m_shadow != null)
                                        {
                                            list.AddRange(s.m_labelStyle.m_shadow.iasig(textItem));
                                        }
                                        list.Add(textItem);

                                        if (bovert)
                                        {
                                            // Added only in the deferred case, keeping lclistall
                                            // index-aligned with the four lists filled above.
                                            lclistall.Add(list);//batch all by Axis Layout
                                        }
                                        else
                                        {
                                            // Immediate text is limited to the segment band for
                                            // limited series, to rdxsm for outside labels, and to
                                            // graphRect otherwise.
                                            if (s.m_bLimitYToStackSegment && (yax == YAxesLayout.Stacked || yax == YAxesLayout.Segmented))
                                            {
                                                var segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                                segmentRect.Intersect(graphRect);
                                                rdxsi.tdbqn(segmentRect);
                                            }
                                            else if (s.m_labelStyle.m_bOutside)
                                            {
                                                rdxsi.tdbqn(this.rdxsm);
                                            }
                                            else
                                            {
                                                rdxsi.tdbqn(graphRect);
                                            }
                                            {
                                                //paint labels
                                                rdxsi.tdbql(list);
                                            }
                                        }
                                    }
                                }
                                // Restores the label style's measured rectangle that was replaced
                                // above.
                                s.m_labelStyle.xmioi = munmeasured;

                                if (bovertsegment)
                                {
                                    // Only segment-anchored labels put back the rectangle read
                                    // before rdxsm was applied.
                                    rdxsi.tdbqn(rplbounds);
                                }
                            }
                        }
                    }

                    // Restores the rectangle saved before this series' bars. FreeDrawData(false)
                    // then runs for every series, including those with no rectangles.
                    rdxsi.tdbqn(savedClip);
                    s.FreeDrawData(false);
                }

                // Deferred labels are drawn once every series' bars and immediate labels for this
                // Y axis are done, so they sit above all bars.
                if (0 < recvlist.Count)
                {
                    // i holds the entry count and j walks the five parallel lists together.
                    for (int i = recvlist.Count, j = 0; j < i; j++)
                    {
                        var axS = bvislist[j];
                        var rect = recvlist[j];
                        var list = lclistall[j];
                        var restoreClip = visreslist[j];
                        var savedClip = restorelist[j];

                        ryehh drawData = null;
                        bool hasClip = axS.xmiym != null;
                        if (hasClip )
                        {
                            // Rebuilds clip data for the series but passes rdxsk to tdbpq, rather
                            // than the per-axis clipData used in the earlier passes.
                            drawData = this.csmjc(axS, xAxis.m_dMinimum, xAxis.m_dMaximum, segmentTop, segmentHeight);

                            rdxsi.tdbpt();
                            rdxsi.tdbpq( this.rdxsk);
                            rdxsi.tdbpv(drawData);
                            rdxsi.tdbpu();
                        }

                        // The shape is limited the same way as in the immediate path: the box, or
                        // the box cut by the segment band.
                        if (axS.m_bLimitYToStackSegment && (yax == YAxesLayout.Stacked || yax == YAxesLayout.Segmented))
                        {
                            var segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(rect);
                            rdxsi.tdbqn(segmentRect);
                        }
                        else
                        {
                            rdxsi.tdbqn(rect);
                        }


                        // drawData is released here, before the shape is drawn; the tdbpw at the
                        // end still closes the sequence. Null is passed when the series has no
                        // clip.
                        DrawData.Dispose(drawData);
                        {
                            //paint label shape
                            csmjm(
                                rect,
                                new PointFloat(0.5f, 0.5f),
                                axS.m_labelStyle.m_fill,
                                !axS.m_labelStyle.m_bOutside,
                                this.m_viewXY.xmigm,
                                axS.m_labelStyle.m_dAngle,
                                axS.m_labelStyle.m_border.m_style,
                                (float)axS.m_labelStyle.m_border.m_dWidth,
                                axS.m_labelStyle.m_border.xmhze,
                                axS.m_labelStyle.m_border.xmhzf);
                        }

                        // Text then uses the segment band or the whole graph rectangle, which is
                        // wider than the box used for the shape.
                        if (axS.m_bLimitYToStackSegment && (yax == YAxesLayout.Stacked || yax == YAxesLayout.Segmented))
                        {
                            var segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                            segmentRect.Intersect(graphRect);
                            rdxsi.tdbqn(segmentRect);
                        }
                        else
                        {
                            rdxsi.tdbqn(graphRect);
                        }

                        //paint labels
                        rdxsi.tdbql(list);


                        //CLEANING
                        if (restoreClip)
                        {
                            rdxsi.tdbqn(savedClip);
                        }
                        if (hasClip)
                        {
                            rdxsi.tdbpw();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Draws each rectangle with fills[i] and an Inner border of borderColor in both colour
        /// slots. fills must hold at least rects.Count entries. The rectangle state read from tdbqm
        /// at entry is passed to every csmjm call.
        /// </summary>
        private void csmio(List<RectangleRD> rects, List<Fill> fills, int angle, float borderWidth, ColorRD borderColor, bool innerFill)
        {
            int ilen = rects.Count;
            RectangleRD clip = this.rdxsi.tdbqm();
            PointFloat pt = new PointFloat(0.5f, 0.5f);

            for (int i = 0; i < ilen; i++)
            {
                var rect = rects[i];
                var borderfill = fills[i];
                csmjm(
                        rect,
                        pt,
                        borderfill,
                        innerFill,
                        clip,
                        angle,
                        BorderType.Inner,
                        borderWidth,
                        borderColor,
                        borderColor);
            }
        }

    }
}
