/*
 * Draws the XY chart's constant lines, axis-bound bands and annotations through the rdxsi
 * renderer, for one X axis and one draw pass at a time. DrawConstantLinesGL and DrawBandsGL draw
 * only items whose m_bIsBehind flag matches the pass value, so each line or band is drawn in
 * exactly one of the two passes, goeyz or gofgw. Both methods clip to scale-break segments and
 * chain edges between calls through each item's xmipb and xmipc fields. DrawAnnotationGL resolves
 * axis references and draws shadow, shape, border and text. It relies on PushAnnotationTransform,
 * PopAnnotationTransform and DrawAnnotationBorder to open and close the tdbpu/tdbpw blocks.
 * DrawBandsGL and DrawAnnotationGL read the renderer's rectangle with tdbqm at the start and hand
 * it back to tdbqn before returning.
 */
namespace Arction.Wpf.ChartingMVVM
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using Arction.RenderingDefinitions;
    using Arction.Wpf.ChartingMVVM.Annotations;
    using Arction.Wpf.ChartingMVVM.Axes;
    using Arction.Wpf.ChartingMVVM.SeriesXY;

    #endregion

    public sealed partial class LightningChart : ContentControl,
                                         IWeakEventListener,
                                         IChartNode,
                                         IChartNodeInt, IDisposable
    {
        //------------------
        #region -- Private Functions --
        //------------------

        /// <summary>
        /// Draws constant lines.
        /// </summary>
        private void DrawConstantLinesGL(AxisX pAxisX, ryeaw pELineDrawPass, int pIAxisYIndex, RectangleRD pRectRefToDrawingRect) {
            // With no constant lines there is nothing to draw, so the method returns before it
            // reads the axis layout or touches the renderer.
            if (null == m_viewXY.m_listConstantLineSeries || m_viewXY.m_listConstantLineSeries.Count < 1) {
                return;
            }

            // The segment values are filled per line from its own Y axis; they stay outside the
            // loop because the stacked-segment clip further down reads them again after the Y
            // position is computed.
            float yAxisSegmentTop = 0f, yAxisSegmentHeight = 0f, yValue;
            // Passed by ref to eyykb for each line, which decides whether that line is skipped; it
            // is declared once, before the loop.
            bool bSkipByDataView = false;

            // Layered is the default when the view has no axis layout object; only Stacked and
            // Segmented later narrow the clip to the Y-axis segment.
            var yAxesLayout = YAxesLayout.Layered;

            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // A line is drawn only when both its X and Y axis indices are non-negative and it is
            // visible; every other line is passed over silently.
            foreach (ConstantLine cLine in m_viewXY.m_listConstantLineSeries) {
                //CLine is visible.
                if (cLine.m_iAssignXAxisIndex >= 0 && cLine.m_iAssignYAxisIndex >= 0 && cLine.m_bVisible)
                {
                    //Axis references not yet set.
                    if (!cLine.eyyjs(m_viewXY)) {
                        // Resolves the line's axis references from the view, so xmiaq and xmiar
                        // can be compared and used below.
                        cLine.yspxo(m_viewXY);
                    }

                    //Check index.
                    if (!m_viewXY.bkizp(cLine)) {
                        // This index check runs for every visible line, even one that belongs to
                        // another X axis, so a bad index throws on any X axis's call rather than
                        // only on its own.
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(1290), false);
                    }

                    // Only lines whose resolved X axis is the axis being drawn go further; the
                    // second index check and all drawing happen per matching axis.
                    if (cLine.xmiaq == pAxisX) {
                        //Check index.
                        if (!m_viewXY.bkizq(cLine)) {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(1484), false);
                        }

                        // Behind lines are drawn only on the goeyz pass and front lines only on
                        // the gofgw pass, so calling this method once per pass draws each line
                        // exactly once.
                        if (    (cLine.m_bIsBehind && pELineDrawPass == ryeaw.goeyz)
                             || (!cLine.m_bIsBehind && pELineDrawPass == ryeaw.gofgw)) {
                            AxisY yAxisObj = cLine.xmiar;

                            //Get yAxisObj vertical parameters.
                            yAxisObj.GetGraphSegmentTopAndHeight(out yAxisSegmentTop, out yAxisSegmentHeight);

                            // eyykb may set the flag, and a set flag skips this line's geometry
                            // and drawing entirely.
                            cLine.eyykb(ref bSkipByDataView);

                            if (!bSkipByDataView) {
                                // Stays at -1 when the X axis has no xmjos entry or its cunxf
                                // index is negative, so the clip edges below then use no gap from
                                // xmjpa.
                                float iToClipGraphWithGap = -1f;
                                bool bReversedX = pAxisX.m_bReversed;

                                //Scale acquire gap for this and next/previous scale.
                                if (null != pAxisX.xmjos && 0 <= pAxisX.xmjos.cunxf)
                                    iToClipGraphWithGap = (float)pAxisX.xmjpa[pAxisX.xmjos.cunxf].m_dGap;

                                //Left and right coordinates for clipping
                                //------------------------------
                                float iLeft;
                                // pIAxisYIndex 0 takes the clip edges from xmjoj; any other index
                                // takes them from xmjok, the same split used for bands and
                                // annotations.
                                if (pIAxisYIndex == 0) {
                                    iLeft = cLine.xmiaq.xmjoj.Left;
                                }
                                else {
                                    iLeft = cLine.xmiaq.xmjok.Left;
                                }

                                float iRight;
                                if (pIAxisYIndex == 0) {
                                    iRight = cLine.xmiaq.xmjoj.Right;
                                }
                                else {
                                    iRight = cLine.xmiaq.xmjok.Right;
                                }

                                // fpfks decides, for this Y index, whether the X axis gap rules
                                // apply; only then are the edges replaced by the xmjos segment
                                // edges below.
                                bool bXAxisGapAssign = pAxisX.fpfks(pIAxisYIndex);

                                // kwhvo maps the line's value into a pixel Y inside the axis
                                // segment given by top and height; this Y is used for the
                                // rectangle and for both end points.
                                yValue = yAxisObj.kwhvo(cLine.m_dValue, yAxisSegmentTop, yAxisSegmentHeight);

                                //Clip left and right sides per closest x gap.
                                if (null != pAxisX.xmjos && bXAxisGapAssign) {
                                    // On a reversed axis the edges swap roles. Unless xmipb is
                                    // set, the right edge continues from xmipc saved by the
                                    // previous call for this line, and the new left edge, the
                                    // segment left minus the gap, is saved for the next.
                                    if (bReversedX) {
                                        if (!cLine.xmipb)
                                            iRight = cLine.xmipc;

                                        iLeft = (int)(pAxisX.xmjos.cunxg.Left - iToClipGraphWithGap);
                                        cLine.xmipc = iLeft;
                                    }
                                    else {
                                        // Non-reversed case: unless xmipb is set, the left edge
                                        // resumes at xmipc, and the right edge becomes the segment
                                        // right plus the gap. For example, segment right 300 with
                                        // gap 5 gives 305, stored as an int for the next call's
                                        // left edge.
                                        if (!cLine.xmipb)
                                            iLeft = cLine.xmipc;

                                        iRight = pAxisX.xmjos.cunxg.Right + iToClipGraphWithGap;
                                        cLine.xmipc = (int)iRight;
                                    }
                                }

                                //Prepare data
                                //------------
                                if (pIAxisYIndex == 0) {
                                    //CLine location
                                    cLine.xmioo = new RectangleRD(rdxkf, (int)(yValue - cLine.m_lineStyle.m_dWidth / 2), rdxke - rdxkf - rdxkg, (int)cLine.m_lineStyle.m_dWidth);
                                }
                                else {
                                    //CLine location
                                    cLine.xmioo = new RectangleRD(rdxkf, (int)(yValue - cLine.m_lineStyle.m_dWidth / 2), rdxke - rdxkf - rdxkg, (int)cLine.m_lineStyle.m_dWidth);
                                }

                                // Built in one of the two branches below and disposed after
                                // drawing, so every path that reaches the draw call has to assign
                                // it.
                                ryehh rdLine;

                                // Highlighted lines are drawn 2 pixels wider with a color blended
                                // from the line color toward the highlight color. For example, a
                                // 3-pixel line is drawn 5 pixels wide.
                                if (cLine.IsHighlighted()) {
                                    ColorRD highlightColorRD = ExtensionsClass.jdoza(DefaultColors.srgim);
                                    float iExtraPixels = 0f;

                                    // Blink uses rdxjh as the blend color and increments rdxjz
                                    // each time such a line is drawn; both highlight modes set
                                    // xmhzr to true.
                                    if (cLine.m_mouseHighlight == Highlight.Blink) {
                                        cLine.xmhzr = true;
                                        highlightColorRD = rdxjh;

                                        rdxjz++;
                                        iExtraPixels = 2;
                                    }
                                    else {
                                        cLine.xmhzr = true;
                                        highlightColorRD = ExtensionsClass.jdoza(DefaultColors.srgim);

                                        iExtraPixels = 2;
                                    }

                                    // The end points span from rdxri to rdxkc minus rdxrk at the
                                    // same Y, so the line is horizontal; the clip rectangle, not
                                    // these points, limits where it shows.
                                    var points = new[]{
                                        new PointFloat(rdxri, yValue),
                                        new PointFloat(rdxkc - rdxrk, yValue),
                                    };

                                    rdLine = rdxsi.tdbqe(
                                        points,
                                        false,
                                        (float)(cLine.m_lineStyle.m_dWidth + iExtraPixels),
                                        cLine.m_lineStyle.m_enumPattern,
                                        cLine.m_lineStyle.m_iPatternScale,
                                        cLine.m_lineStyle.m_enumAntiAliasing,
                                        cLine.m_lineStyle.xmhzk.CalculateGradient(highlightColorRD, 50.0).ToArgb(),
                                        cLine.m_lineStyle.xmhzv,
                                        true, false);
                                }
                                else {
                                    // xmhzr is cleared for a line that is drawn without highlight,
                                    // so the flag follows the latest draw.
                                    cLine.xmhzr = false;

                                    var points = new[]{
                                        new PointFloat(rdxri, yValue),
                                        new PointFloat(rdxkc - rdxrk, yValue),
                                    };

                                    rdLine = rdxsi.tdbqe(
                                        points,
                                        false,
                                        (float)(cLine.m_lineStyle.m_dWidth),
                                        cLine.m_lineStyle.m_enumPattern,
                                        cLine.m_lineStyle.m_iPatternScale,
                                        cLine.m_lineStyle.m_enumAntiAliasing,
                                        cLine.m_lineStyle.xmhzk.ToArgb(),
                                        cLine.m_lineStyle.xmhzv,
                                        true, false);
                                }

                                // The drawing rectangle keeps its vertical extent, but its X and
                                // Width are replaced by the computed edges. For example, iLeft 40
                                // and iRight 305 give X 40 and Width 265.
                                RectangleRD rectGraphAreaToDrawLine = pRectRefToDrawingRect;
                                rectGraphAreaToDrawLine.X = iLeft; rectGraphAreaToDrawLine.Width = iRight - iLeft;

                                // Cleared after each drawn line, so later calls chain from xmipc
                                // instead of the axis edge.
                                cLine.xmipb = false;

                                //Limit the clip area to the Y-axis segment in stacked and segmented layouts.
                                RectangleRD rectClip;
                                // With m_bLimitYToStackSegment in a Stacked or Segmented layout,
                                // the clip is also cut to the axis segment. For example, segment
                                // top 100 and height 80 inside a drawing rect from 50 to 450 clips
                                // Y to 100–180.
                                if (cLine.m_bLimitYToStackSegment
                                    && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)) {
                                    var segmentRect = new RectangleRD(rectGraphAreaToDrawLine.Left, yAxisSegmentTop, rectGraphAreaToDrawLine.Width, yAxisSegmentHeight);
                                    segmentRect.Intersect(pRectRefToDrawingRect);
                                    rectClip = segmentRect;
                                }
                                else {
                                    rectClip = rectGraphAreaToDrawLine;
                                }

                                // When xmiym is set, the line is drawn inside a gradient block.
                                // The block's setup ends with tdbpu, the gradient data is disposed
                                // right after the setup, and the block is closed with tdbpw after
                                // the line is drawn.
                                if (cLine.xmiym != null)
                                {
                                    rdxsi.tdbpt();
                                    rdxsi.tdbpr(rectGraphAreaToDrawLine);
                                    ryehh gradient = csmjc(cLine, pAxisX.m_dMinimum, pAxisX.m_dMaximum, yAxisSegmentTop, yAxisSegmentHeight);
                                    rdxsi.tdbpv(gradient);
                                    rdxsi.tdbpu();
                                    Arction.RenderingEngine.DrawData.Dispose(gradient);
                                }

                                // The clip chosen above is applied just before the draw call, so
                                // only the part of the horizontal line inside it shows.
                                rdxsi.tdbqn(rectClip);
                                rdxsi.tdbpz(rdLine, true);

                                // Closes the gradient block opened above; the condition matches
                                // the opening one, so the tdbpt/tdbpw calls stay paired.
                                if (cLine.xmiym != null)
                                {
                                    rdxsi.tdbpw();
                                }

                                // The line data is built anew on each call and disposed right
                                // after drawing; cLine.xmirp is also disposed and set to null
                                // here.
                                rdLine.Dispose();
                                Arction.RenderingEngine.DrawData.DisposeAndNull(ref cLine.xmirp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws bands.
        /// </summary>
        private void DrawBandsGL(AxisX pAxisX, ryeaw pELineDrawPass, double pdWMin, double pdWMax, int pIAxisYIndex, RectangleRD pRectRefToDrawingRect, int pIAxisIndex = -1) {
            float yAxisSegmentTop, yAxisSegmentHeight;

            // The renderer rectangle read here is handed back to tdbqn at the end of the method,
            // after per-band calls have changed it.
            var rectTemp = rdxsi.tdbqm();

            ryecr p = null;

            // p stays null when pIAxisIndex keeps its default of -1. Otherwise it is taken from
            // the xmjoo list for the Y index, ywtpk for index 0 and ywtpl for others, and it
            // drives the segment clipping below.
            if (0 <= pIAxisIndex) {
                if (pIAxisYIndex == 0) {
                    p = pAxisX.xmjoo.ywtpk[pIAxisIndex];
                }
                else {
                    p = pAxisX.xmjoo.ywtpl[pIAxisIndex];
                }
            }

            var yAxesLayout = YAxesLayout.Layered;

            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            if (m_viewXY.m_listBands != null) {
                foreach (Band cdBand in m_viewXY.m_listBands) {
                    if (cdBand.m_bVisible) {
                        // Axis references are resolved only when the reference for the band's own
                        // binding is still null.
                        if (cdBand.xmiaq == null && cdBand.m_enumBinding == AxisBinding.XAxis || cdBand.xmiar == null && cdBand.m_enumBinding == AxisBinding.YAxis) {
                            cdBand.yspxo(m_viewXY);
                        }

                        //Check index.
                        if (cdBand.m_enumBinding == AxisBinding.XAxis && !m_viewXY.bkizp(cdBand)) {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(1422), false);
                        }

                        double dWMin = cdBand.m_dValueBegin;
                        double dWMax = cdBand.m_dValueEnd;

                        // Begin and end may be given in either order; the pair is sorted so that
                        // dWMin ≤ dWMax. For example, begin 10 and end 5 give dWMin 5 and dWMax
                        // 10.
                        if (cdBand.m_dValueEnd < cdBand.m_dValueBegin) {
                            dWMin = cdBand.m_dValueEnd;
                            dWMax = cdBand.m_dValueBegin;
                        }
                        //Check if axis is in the visible range.
                        if (cdBand.m_enumBinding == AxisBinding.XAxis && (cdBand.xmiaq != pAxisX || pdWMax < dWMin || dWMax < pdWMin)) {
                            continue;
                        }

                        //Check index.
                        if (cdBand.m_enumBinding == AxisBinding.YAxis && !m_viewXY.bkizq(cdBand)) {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(2671), false);
                        }

                        AxisY yAxisObj = cdBand.xmiar;

                        //Check that Y-axis is in the visible range.
                        if (cdBand.m_enumBinding == AxisBinding.YAxis) {
                            // The same overlap test runs against the Y axis's minimum and maximum;
                            // a band that only touches the range at an end point is still drawn.
                            if (yAxisObj.m_dMaximum < dWMin || dWMax < yAxisObj.m_dMinimum) {
                                continue;
                            }
                        }

                        bool bSkipByDataView = false;
                        cdBand.eyykb(ref bSkipByDataView);

                        if (bSkipByDataView) {
                            continue;
                        }

                        RectangleRD rectXYToDrawBand;

                        // X-bound bands use the caller's drawing rectangle as their base area;
                        // Y-bound bands use xmigm.
                        if (cdBand.m_enumBinding == AxisBinding.XAxis) {
                            rectXYToDrawBand = pRectRefToDrawingRect;
                        }
                        else {
                            rectXYToDrawBand = m_viewXY.xmigm;
                        }

                        RectangleRD rectMargine;

                        // In Stacked and Segmented layouts, with m_bLimitYToStackSegment set, the
                        // area is the Y-axis segment cut to the base area. Otherwise it is the
                        // base area unchanged.
                        if (yAxisObj != null && cdBand.m_bLimitYToStackSegment) {
                            float axisTop;
                            float axisHeight;

                            yAxisObj.GetGraphSegmentTopAndHeight(out axisTop, out axisHeight);

                            if (yAxesLayout == YAxesLayout.Stacked ||
                                yAxesLayout == YAxesLayout.Segmented) {

                                var startStopPoints = new RectangleRD(
                                    m_viewXY.xmigm.Left,
                                    axisTop, m_viewXY.xmigm.Width,
                                    axisHeight);

                                startStopPoints.Intersect(rectXYToDrawBand);
                                rectMargine = startStopPoints;
                            } else {
                                rectMargine = rectXYToDrawBand;
                            }
                        } else {
                            rectMargine = rectXYToDrawBand;
                        }

                        //Store fill colors to be restored later.
                        var clrShadowFillColorRD = cdBand.m_fill.xmhzk;
                        var clrShadowFillGradientColorRD = cdBand.m_fill.xmhzo;
                        var clrShadowFillBitmapColorRD = cdBand.m_fill.m_bitmapFill.xmhyy;

                        // The flag moves where rectMargine is passed to tdbqn. When it is true,
                        // that call comes before the gradient setup; otherwise it comes after the
                        // setup, just before the fill is drawn.
                        bool bIsLayoutUsingShadowHack = !(rdxsh.txfpf == ryeba.yfydq);

                        // Each band starts with an empty rectangle given to tdbqn; later calls in
                        // each branch set the real clip.
                        rdxsi.tdbqn(RectangleRD.Empty);

                        //Separate bitmaps per y-axis mode.
                        if (cdBand.m_enumBinding == AxisBinding.YAxis) {
                            bool bAssignYAxis = false;

                            // Same pass rule as for constant lines: behind bands are drawn on
                            // goeyz, front bands on gofgw, and any other combination draws nothing
                            // for this band.
                            if (cdBand.m_bIsBehind && pELineDrawPass == ryeaw.goeyz) {
                                bAssignYAxis = true;
                            }
                            else if (!cdBand.m_bIsBehind && pELineDrawPass == ryeaw.gofgw) {
                                bAssignYAxis = true;
                            }

                            if (bAssignYAxis) {
                                float yBarPos1, yBarPos2_noLimit_toScaleRect, yTop, yBottom;

                                //Get yAxisObj vertical parameters.
                                cdBand.xmiar.GetGraphSegmentTopAndHeight(out yAxisSegmentTop, out yAxisSegmentHeight);

                                yBarPos1 = yAxisObj.kwhvo(cdBand.m_dValueBegin, yAxisSegmentTop, yAxisSegmentHeight);

                                yBarPos2_noLimit_toScaleRect = yAxisObj.kwhvo(cdBand.m_dValueEnd, yAxisSegmentTop, yAxisSegmentHeight);

                                // The two positions are sorted into top and bottom, since a higher
                                // value can map to a smaller pixel Y; both are then rounded to
                                // whole pixels.
                                if (yBarPos1 > yBarPos2_noLimit_toScaleRect) {
                                    yBottom = yBarPos1;
                                    yTop = yBarPos2_noLimit_toScaleRect;

                                }
                                else {
                                    yTop = yBarPos1;
                                    yBottom = yBarPos2_noLimit_toScaleRect;
                                }

                                //Round Y-coordinates
                                yTop = MathRoutines.RoundToInt(yTop);
                                yBottom = MathRoutines.RoundToInt(yBottom);

                                float iXAxisLeft, iXAxisRight;

                                iXAxisLeft = pIAxisYIndex == 0 ? pAxisX.xmjoj.Left : pAxisX.xmjok.Left;
                                iXAxisRight = pIAxisYIndex == 0 ? pAxisX.xmjoj.Right : pAxisX.xmjok.Right;

                                bool bReversed = pAxisX.m_bReversed;
                                // Border width is truncated and one pixel is added. For example, a
                                // border of 2.7 gives a counter gap of 3, used only when p is
                                // null.
                                float iCounterGap = (int)cdBand.m_dBorderWidth + 1f;
                                float iClipWithGap = -1f;
                                if (null != p) {
                                    if (0 <= p.cunxf) {
                                        iClipWithGap = (float)pAxisX.xmjpa[p.cunxf].m_dGap;
                                    }

                                    // With a segment p, the X edges chain through xmipc in the
                                    // same way as for constant lines. The reversed case has an
                                    // extra half-pixel taken off the left edge.
                                    if (bReversed) {
                                        if (!cdBand.xmipb) {
                                            iXAxisRight = cdBand.xmipc;
                                        }

                                        iXAxisLeft = pAxisX.xmjos.cunxg.Left - iClipWithGap - 0.5f;
                                        cdBand.xmipc = (int)iXAxisLeft;
                                    } else {
                                        if (!cdBand.xmipb) {
                                            iXAxisLeft = cdBand.xmipc;
                                        }
                                        iXAxisRight = pAxisX.xmjos.cunxg.Right + iClipWithGap;
                                        cdBand.xmipc = (int)iXAxisRight;
                                    }
                                } else {
                                    iXAxisLeft = rdxkf - iCounterGap;
                                    iXAxisRight = rdxke - rdxkg - rdxkf + 2 * iCounterGap;
                                }
                                // Cleared for every Y-bound band drawn in this pass, so later
                                // calls resume from xmipc.
                                cdBand.xmipb = false;

                                // The band rectangle starts one pixel inside rdxkf and spans the
                                // rows from yTop to yBottom inclusive. For example, yTop 40 and
                                // yBottom 60 give height 21.
                                cdBand.xmiov = new RectangleRD(rdxkf + 1, yTop, rdxke - rdxkg - rdxkf - 2, yBottom - yTop + 1);

                                //Title placement.
                                if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && cdBand.m_title.m_bAutoPlacement) {
                                    cdBand.xmiov.Intersect(m_viewXY.xmigm);
                                }

                                RectangleRD rectTitleAreaOutsideMargins = new RectangleRD {
                                    X = cdBand.xmiov.X,
                                    Y = yTop,
                                    Width = cdBand.xmiov.Width,
                                    Height = yBottom - yTop + 1
                                };

                                rectTitleAreaOutsideMargins.Intersect(m_viewXY.xmigm);

                                // csmio takes parallel lists of rectangles and fills; each list
                                // here has exactly one entry, the band's area and its fill.
                                List<RectangleRD> listRects = new List<RectangleRD> { rectTitleAreaOutsideMargins };

                                List<Fill> listFills = new List<Fill> { cdBand.m_fill };

                                if (bIsLayoutUsingShadowHack) {
                                    rdxsi.tdbqn(rectMargine);
                                }

                                // When xmiym is set, the gradient block opens before the fill and
                                // stays open until after the title. The gradient and the full-size
                                // white legendPlot are disposed right after the setup sequence.
                                bool bUsedSpectralGradient = cdBand.xmiym != null;

                                // The gradient is started before the fill, and the block is ended
                                // with tdbpw after the title when this flag is set.
                                if (bUsedSpectralGradient) {
                                    ryehh gradient = csmjc(cdBand, pdWMin, pdWMax, yAxisSegmentTop, yAxisSegmentHeight);
                                    var legendPlot = rdxsi.tdbqj(
                                        new RectangleRD(0, 0, rdxkc, rdxkb), 0.0, ColorRD.White, ColorRD.White, 0.0);

                                    rdxsi.tdbpt();
                                    rdxsi.tdbps(legendPlot);
                                    rdxsi.tdbpv(gradient);
                                    rdxsi.tdbpu();
                                    Arction.RenderingEngine.DrawData.Dispose(gradient);
                                    Arction.RenderingEngine.DrawData.Dispose(legendPlot);
                                }

                                if (!bIsLayoutUsingShadowHack) {
                                    rdxsi.tdbqn(rectMargine);
                                }

                                // Draws the band fill with its border width and xmiav; the clip
                                // set just before limits it to rectMargine.
                                csmio(listRects, listFills, 0, (float)cdBand.m_dBorderWidth, cdBand.xmiav, false);

                                // A visible title is drawn with csmiw; a hidden one calls gwrvu,
                                // which the code's own comment describes as removing the band
                                // label position.
                                if (cdBand.m_title.m_bVisible) {
                                    csmiw(cdBand, pRectRefToDrawingRect);
                                }
                                else {
                                    m_viewXY.m_autoLabelLocator.gwrvu(cdBand.m_title);
                                }

                                // Closes the gradient block opened before the fill, so the title
                                // was drawn inside it as well.
                                if (bUsedSpectralGradient) {
                                    rdxsi.tdbpw();
                                }

                                // The caller's drawing rectangle is passed to tdbqn after a
                                // Y-bound band is drawn.
                                rdxsi.tdbqn(pRectRefToDrawingRect);
                            }
                        }

                        //X-dependent.
                        else if (cdBand.m_enumBinding == AxisBinding.XAxis) {
                            bool bAssignYAxis = false;

                            if (cdBand.m_bIsBehind && pELineDrawPass == ryeaw.goeyz) {
                                bAssignYAxis = true;
                            }
                            else if (!cdBand.m_bIsBehind && pELineDrawPass == ryeaw.gofgw) {
                                bAssignYAxis = true;
                            }

                            if (bAssignYAxis) {
                                //Helper to get the axis reference for the required index.
                                ryecq refCoordsY;
                                // Y index 0 takes its reference coordinates from ywtpm and other
                                // indices from ywtpn; only uelrp is read, as the log minimum
                                // passed to fpfkw.
                                if (pIAxisYIndex == 0) {
                                    refCoordsY = pAxisX.xmjoo.ywtpm;
                                }
                                else {
                                    refCoordsY = pAxisX.xmjoo.ywtpn;
                                }

                                double refYLogMin = refCoordsY.uelrp;

                                // Without a segment, the pixel span runs from rdxri to rdxkc minus
                                // rdxrk.
                                int maximumDrawingAxisIndex = rdxkc - rdxri - rdxrk;
                                float leftAxisPos = rdxri;
                                float rightAxisPos = rdxkc - rdxrk;

                                // With a segment, the left edge is the segment's left. The right
                                // edge keeps its value when it is smaller than the segment's
                                // right; otherwise it becomes the segment's right plus 0.5,
                                // truncated. For example, 500 against a right of 300 gives 300.
                                if (p != null) {
                                    leftAxisPos = (int)p.cunxg.Left;
                                    rightAxisPos = (int)(rightAxisPos < p.cunxg.Right ? rightAxisPos : p.cunxg.Right + 0.5f);
                                    maximumDrawingAxisIndex = (int)(rightAxisPos - leftAxisPos);
                                }

                                //Calculate positions of band start and stop.
                                float calcPos1, calcPos2;
                                // Both band ends are mapped into pixels by fpfkw, using the
                                // visible minimum and the dcfeu values of the visible minimum and
                                // maximum, within the span computed above.
                                calcPos1 = (float)pAxisX.fpfkw(pdWMin, pAxisX.dcfeu(pdWMin), pAxisX.dcfeu(pdWMax), cdBand.m_dValueBegin, refYLogMin, maximumDrawingAxisIndex, leftAxisPos, rightAxisPos);
                                calcPos2 = (float)pAxisX.fpfkw(pdWMin, pAxisX.dcfeu(pdWMin), pAxisX.dcfeu(pdWMax), cdBand.m_dValueEnd, refYLogMin, maximumDrawingAxisIndex, leftAxisPos, rightAxisPos);

                                //Round to avoid AA.
                                calcPos1 = MathRoutines.RoundToInt(calcPos1);
                                calcPos2 = MathRoutines.RoundToInt(calcPos2);

                                //Normalize X-coordinates.
                                float iXPosStart, iXPosEnd;
                                // Sorted so that start ≤ end, as on a reversed axis the begin
                                // value can map to the larger X.
                                if (calcPos2 > calcPos1) {
                                    iXPosEnd = calcPos2;
                                    iXPosStart = calcPos1;
                                }
                                else {
                                    iXPosStart = calcPos2;
                                    iXPosEnd = calcPos1;
                                }

                                // A band lying wholly left of the left margin or right of the
                                // right margin is not drawn. Its label position is removed and its
                                // saved fills are written back before the next band.
                                if (iXPosEnd < m_viewXY.m_iMarginLeft || rdxkc - m_viewXY.m_iMarginRight < iXPosStart) {
                                    //Remove band label position.
                                    m_viewXY.m_autoLabelLocator.gwrvu(cdBand.m_title);

                                    //Restore fills
                                    cdBand.m_fill.xmhzk = clrShadowFillColorRD;
                                    cdBand.m_fill.xmhzo = clrShadowFillGradientColorRD;
                                    cdBand.m_fill.m_bitmapFill.xmhyy = clrShadowFillBitmapColorRD;

                                    continue;
                                }

                                float iBorderWidth = (float)cdBand.m_dBorderWidth;

                                // The bar covers xmigm's full height, extended by the border on
                                // both sides, and gets an extra half pixel of width. For example,
                                // top 50, height 400 and border 2 give Y 48 and height 404.
                                RectangleRD bandBarRect = 
                                    new RectangleRD(iXPosStart, m_viewXY.xmigm.Top - iBorderWidth, iXPosEnd - iXPosStart + 0.5f, m_viewXY.xmigm.Height + iBorderWidth * 2);

                                //Title placement.
                                if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && cdBand.m_title.m_bAutoPlacement) {
                                    bandBarRect.Intersect(pRectRefToDrawingRect);
                                }

                                //Check valid coordinates.
                                if (bandBarRect.Width <= 0f || bandBarRect.Height <= 0f) {
                                    m_viewXY.m_autoLabelLocator.gwrvu(cdBand.m_title);

                                    //Restore fills
                                    cdBand.m_fill.xmhzk = clrShadowFillColorRD;
                                    cdBand.m_fill.xmhzo = clrShadowFillGradientColorRD;
                                    cdBand.m_fill.m_bitmapFill.xmhyy = clrShadowFillBitmapColorRD;

                                    continue;
                                }

                                // Rebuilt without the intersection, so the fill uses the full bar;
                                // the intersection above only served the size check.
                                bandBarRect = 
                                    new RectangleRD(iXPosStart, m_viewXY.xmigm.Top - iBorderWidth, iXPosEnd - iXPosStart + 0.5f, m_viewXY.xmigm.Height + iBorderWidth * 2);

                                List<RectangleRD> listRects = new List<RectangleRD> { bandBarRect };
                                List<Fill> listFills = new List<Fill> { cdBand.m_fill };

                                if (bIsLayoutUsingShadowHack) {
                                    rdxsi.tdbqn(rectMargine);
                                }

                                bool bUsedSpectralGradient = cdBand.xmiym != null;

                                // Same gradient block as for Y-bound bands, but the gradient spans
                                // xmigm's top and height instead of the Y-axis segment.
                                if (bUsedSpectralGradient) {
                                    ryehh gradient = csmjc(cdBand, pdWMin, pdWMax, m_viewXY.xmigm.Top, m_viewXY.xmigm.Height);
                                    var legendPlot = rdxsi.tdbqj(
                                        new RectangleRD(0, 0, rdxkc, rdxkb), 0.0, ColorRD.White, ColorRD.White, 0.0);

                                    rdxsi.tdbpt();
                                    rdxsi.tdbps(legendPlot);
                                    rdxsi.tdbpv(gradient);
                                    rdxsi.tdbpu();
                                    Arction.RenderingEngine.DrawData.Dispose(gradient);
                                    Arction.RenderingEngine.DrawData.Dispose(legendPlot);
                                }

                                if (!bIsLayoutUsingShadowHack) {
                                    rdxsi.tdbqn(rectMargine);
                                }

                                csmio(listRects, listFills, 0, (float)(cdBand.m_dBorderWidth), cdBand.xmiav, false);

                                // Only the part of the bar inside the drawing rectangle is stored,
                                // in xmiot for Y index 0 and in xmiou otherwise.
                                bandBarRect.Intersect(pRectRefToDrawingRect);

                                if (pIAxisYIndex == 0) {
                                    cdBand.xmiot.Add(bandBarRect);
                                }
                                else {
                                    cdBand.xmiou.Add(bandBarRect);
                                }

                                if (cdBand.m_title.m_bVisible) {
                                    csmiw(cdBand, pRectRefToDrawingRect);
                                }
                                else {
                                    m_viewXY.m_autoLabelLocator.gwrvu(cdBand.m_title);
                                }

                                // Closes the gradient block after the title, matching the
                                // condition that opened it.
                                if (bUsedSpectralGradient) {
                                    rdxsi.tdbpw();
                                }
                            }
                        }

                        // Bands in the Drag state get their saved fill colors written back after
                        // drawing, as do bands that took an early exit.
                        if (cdBand.xmhzw == UserInteractiveObject.InteractionState.Drag) {
                            cdBand.m_fill.xmhzk = clrShadowFillColorRD;
                            cdBand.m_fill.xmhzo = clrShadowFillGradientColorRD;
                            cdBand.m_fill.m_bitmapFill.xmhyy = clrShadowFillBitmapColorRD;
                        }
                    }
                }
            }

            // Hands back the rectangle read at the start, so the caller sees the value it had
            // before the call.
            rdxsi.tdbqn(rectTemp);
        }

        /// <summary>
        /// Draws an annotation.
        /// </summary>
        private RectangleRD DrawAnnotationGL(double pdWMin, double pdWMax, int pIAxisIndex, int pIAxisYIndex, RectangleRD pRectRefToDrawingRect, AnnotationXY pAnnotationObj, ryecr pAxisX = null) {
            //Resolve axis object references.
            if (!pAnnotationObj.edmnh(m_viewXY)) {
                // Resolves the annotation's axis references when edmnh reports they are not set;
                // the text style is then linked to the annotation.
                pAnnotationObj.yspxo(m_viewXY);
            }

            if (pAnnotationObj.m_textStyle != null)
                pAnnotationObj.m_textStyle.yspxo(pAnnotationObj);

            // Any X or Y axis reference still null is assigned from the annotation's own assigned
            // index.
            if (pAnnotationObj.xmiaq == null) {
                pAnnotationObj.vpngw(pAnnotationObj.m_iAssignXAxisIndex);
            }

            if (pAnnotationObj.xmiar == null) {
                pAnnotationObj.vpngv(pAnnotationObj.m_iAssignYAxisIndex);
            }

            //Check index.
            if (!pAnnotationObj.vpnhb(pIAxisIndex, pIAxisYIndex, pAxisX))
                return RectangleRD.Empty;

            // AxisValuesBoundaries sizing is recomputed from the segment object through vpnhc.
            // Other sizings use the segment's cunxb and cunxc values, or the caller's visible
            // range when no segment is given.
            if (pAxisX != null) {
                if (pAnnotationObj.m_sizing == AnnotationXYSizing.AxisValuesBoundaries) {
                    pAnnotationObj.vpnhc(pAxisX, pIAxisIndex, true);
                }
                else {
                    pAnnotationObj.edmnv(pAxisX.cunxb, pAxisX.cunxc, pIAxisIndex);
                }
            }
            else {
                pAnnotationObj.edmnv(pdWMin, pdWMax, pIAxisIndex);
            }

            // Flags this axis index in xmjsc for the annotation.
            pAnnotationObj.xmjsc[pIAxisIndex] = true;

            AxisX xAxisObj = null;
            bool doClip = false;
            XAxisScrollMode mode = XAxisScrollMode.None;
            if (null != pAnnotationObj.xmiaq) {
                xAxisObj = pAnnotationObj.xmiaq;
                mode = xAxisObj.m_enumScrollMode;
                // Clipping applies only when all four conditions hold: fpfks is true for this
                // index, m_bClipOnScaleBreak is set, the index is 0 and the X axis scroll mode is
                // None.
                doClip = xAxisObj.fpfks(pIAxisIndex)
                    && pAnnotationObj.m_bClipOnScaleBreak && pIAxisIndex == 0 && pAnnotationObj.xmiaq.m_enumScrollMode == XAxisScrollMode.None;
            }
            
            // The default area is the full rdxke by rdxkd rectangle, and the extra area starts as
            // a copy of it.
            RectangleRD rdGraphArea = new RectangleRD(0.0f, 0.0f, this.rdxke, this.rdxkd);
            var rdGraphArea_extra = rdGraphArea;
            Arction.RenderingEngine.DrawData newViewportTransform = null;

            // The simple case, with an X axis, scroll mode None or Scrolling, no clipping and
            // m_bLimitInsideGraphMargins set, uses xmjoj with no transform. Otherwise csmfw builds
            // a viewport transform and can adjust both areas through ref.
            if (xAxisObj != null
                && (mode == XAxisScrollMode.None || mode == XAxisScrollMode.Scrolling)
                && doClip == false && pAnnotationObj.m_bLimitInsideGraphMargins) {
                rdGraphArea = xAxisObj.xmjoj;
                rdGraphArea_extra = rdGraphArea;
            } else {
                newViewportTransform = 
                    csmfw(pIAxisIndex, pIAxisYIndex, pAnnotationObj, pAxisX, doClip,
                        ref rdGraphArea, ref rdGraphArea_extra, false);
            }

            //Prepare.
            PointFloat locOfROne, locOfBadgeText, locOfBadgeImage;
            SizeFloat thingOfROneToRTwo;
            // Index 0 reads the first set of cached position, size and badge fields; any other
            // index reads the second set.
            if (pIAxisIndex == 0) {
                locOfROne           = pAnnotationObj.xmjtd;
                thingOfROneToRTwo   = pAnnotationObj.xmjtf;
                locOfBadgeText      = pAnnotationObj.xmjss;
                locOfBadgeImage     = pAnnotationObj.xmjsu;
            }
            else {
                locOfROne = pAnnotationObj.xmjte;
                thingOfROneToRTwo = pAnnotationObj.xmjtg;
                locOfBadgeText = pAnnotationObj.xmjst;
                locOfBadgeImage = pAnnotationObj.xmjsv;
            }

            // Kept so that the renderer rectangle can be handed back to tdbqn before returning.
            RectangleRD originalClipRect = rdxsi.tdbqm();

            //Shadow (optional).
            //Draw before rectangle.
            if (pAnnotationObj.m_style != AnnotationStyle.Arrow && pAnnotationObj.m_shadow.m_bVisible && null != pAnnotationObj.xmjsa) {   
                RectangleRD aoRectOffseted = new RectangleRD(
                    locOfROne.X - thingOfROneToRTwo.Width / 2 + pAnnotationObj.m_shadow.m_offset.m_iX,
                    locOfROne.Y - thingOfROneToRTwo.Height / 2 + pAnnotationObj.m_shadow.m_offset.m_iY,
                    thingOfROneToRTwo.Width,
                    thingOfROneToRTwo.Height);

                rdxsi.tdbqn(rdGraphArea);
                rdxsi.tdbpt();
                csmik(pAnnotationObj.xmjsa);
                rdxsi.tdbrm(newViewportTransform);
                rdxsi.tdbpu();

                // A temporary Fill with no parent holds the shadow color; it is disposed once the
                // shadow is drawn.
                Fill shd = new Fill((IChartNode)null);
                shd.xmhzk = pAnnotationObj.m_shadow.xmhzk;
                shd.m_enumGradientFillType = GradientFill.Solid;

                csmjm(aoRectOffseted, pAnnotationObj.xmjth, shd, false, RectangleRD.Empty, pAnnotationObj.m_dAngle, BorderType.None, 0.0f, ColorRD.Transparent, ColorRD.Transparent);

                rdxsi.tdbpw();

                shd.Dispose();
            }

            // xmjrv, then xmjrw and xmjrx when present, are drawn in this order inside one
            // transform block, clipped to the extra area.
            if (pAnnotationObj.xmjrv != null) { 
                rdxsi.tdbqn(rdGraphArea_extra);

                // When edmnp holds and xmjrz is set, the transform block is built here with both
                // xmjrz and the viewport transform. Otherwise PushAnnotationTransform builds it
                // with the viewport transform alone.
                if (pAnnotationObj.edmnp() && pAnnotationObj.xmjrz != null) {
                    rdxsi.tdbrl(rdxmq);
                    
                    if (pAnnotationObj.m_bLimitInsideGraphMargins) {
                        rdxsi.tdbpq(rdxsk);
                    }
                    else {
                        rdxsi.tdbpq(rdxsl);
                    }
                    
                    rdxsi.tdbrm(pAnnotationObj.xmjrz);
                    rdxsi.tdbrm(newViewportTransform);

                    rdxsi.tdbpu();
                }
                else {
                    PushAnnotationTransform(pAnnotationObj, newViewportTransform);
                }

                rdxsi.tdbpn(pAnnotationObj.xmjrv);

                if (pAnnotationObj.xmjrw != null) {
                    rdxsi.tdbpn(pAnnotationObj.xmjrw);
                }

                if (pAnnotationObj.xmjrx != null) {
                    rdxsi.tdbpn(pAnnotationObj.xmjrx);
                }

                // PopAnnotationTransform closes the block when either argument is non-null.
                PopAnnotationTransform(pAnnotationObj.xmjrz, newViewportTransform);
            }

            //Clip rectangle.
            rdxsi.tdbqn(rdGraphArea);

            //Rendering.
            if (!doClip || pAnnotationObj.xmjuf)
            {
                //Shape
                if (null != pAnnotationObj.xmjrz && pAnnotationObj.m_fill.m_enumStyle != FillStyle.None && pAnnotationObj.edmnp())
                {
                    rdxsi.tdbpt();
                    csmik(pAnnotationObj.xmjrz);
                    rdxsi.tdbrm(newViewportTransform);
                    rdxsi.tdbpu();

                    //Create Fill and Border.
                    RectangleRD thingFrameArea = 
                        new RectangleRD(locOfROne.X - thingOfROneToRTwo.Width / 2, locOfROne.Y - thingOfROneToRTwo.Height / 2, thingOfROneToRTwo.Width, thingOfROneToRTwo.Height);

                    csmjm(thingFrameArea, pAnnotationObj.xmjth, pAnnotationObj.m_fill, false, rdGraphArea, pAnnotationObj.m_dAngle, BorderType.None, 0.0f, ColorRD.Transparent, ColorRD.Transparent);

                    rdxsi.tdbpw();
                }

                // Arrow-style annotations get no border here, and one is drawn only when the
                // border is visible and xmjry exists.
                if (pAnnotationObj.m_bBorderVisible && pAnnotationObj.m_style != AnnotationStyle.Arrow && pAnnotationObj.xmjry != null)
                {
                    DrawAnnotationBorder(pIAxisIndex, pAnnotationObj, pAnnotationObj.xmjry, newViewportTransform);
                }

                if (pAnnotationObj.m_textStyle.m_bVisible)
                {   
                    // Text is drawn inside the viewport transform when there is one; the block is
                    // closed only if it was opened.
                    bool bTextToTransform = PushAnnotationTransform(pAnnotationObj, newViewportTransform);

                    csmiv(pAnnotationObj, locOfBadgeText, locOfBadgeImage);

                    if (bTextToTransform) {
                        rdxsi.tdbpw();
                    }
                }
            }

            // xmioi is reset to empty on every call that passes the index check.
            pAnnotationObj.xmioi = RectangleRD.Empty;

            // The transform from csmfw is created on each call and disposed here; in the simple
            // case it is null.
            if (null != newViewportTransform) {
                newViewportTransform.Dispose();
            }

            // Hands back the rectangle read before drawing.
            rdxsi.tdbqn(originalClipRect);
        
            // Returns the caller's drawing rectangle unchanged.
            return pRectRefToDrawingRect;
        }


        /// <summary>
        /// Draws the annotation border.
        /// </summary>
        private void DrawAnnotationBorder(int pIAxisIndex, AnnotationXY pAnnotationObj, ryehh pPlAnnotationBorderRD, Arction.RenderingEngine.DrawData pPlViewportTransform) {
            // A fully opaque border color (A of 255) draws the border data as a line. Any lower
            // alpha, for example 128, fills the cached border rectangle instead.
            if (pAnnotationObj.m_lineStyleBorder.xmhzk.A == 255) {
                // The transform block wraps the line only when a viewport transform exists; the
                // later tdbpw is guarded by the same test, so the two stay paired.
                if (pPlViewportTransform != null)  {
                    rdxsi.tdbrl(rdxmq);
                    rdxsi.tdbpq(pPlAnnotationBorderRD);
                    rdxsi.tdbrm(pPlViewportTransform);
                    rdxsi.tdbpu();
                }

                rdxsi.tdbpz(pPlAnnotationBorderRD, true);

                if (pPlViewportTransform != null) {
                    rdxsi.tdbpw();
                }
            }
            else {
                // The translucent path always opens a block with the border data and adds the
                // viewport transform only when one is given; it is closed after the fill.
                rdxsi.tdbrl(rdxmq);
                rdxsi.tdbpq(pPlAnnotationBorderRD);

                if (pPlViewportTransform != null) {
                    rdxsi.tdbrm(pPlViewportTransform);
                }

                rdxsi.tdbpu();

                RectangleRD rdRect;
                // Index 0 uses the border rectangle cached in xmjsy and other indices the one in
                // xmjsz.
                if (pIAxisIndex == 0) {
                    rdRect = pAnnotationObj.xmjsy;
                }
                else {
                    rdRect = pAnnotationObj.xmjsz;
                }

                // The border color is copied into m_fillBorder, so it changes that fill object on
                // each call before the rectangle is filled with it.
                pAnnotationObj.m_fillBorder.xmhzk = pAnnotationObj.m_lineStyleBorder.xmhzk;
                csmjm(rdRect, new PointFloat(0.5f, 0.5f), pAnnotationObj.m_fillBorder, false, RectangleRD.Empty, 0.0, BorderType.None, 0.0f, ColorRD.Transparent, ColorRD.Transparent);
                rdxsi.tdbpw();
            }
        }

        /// <summary>
        /// Ends the transform started for an annotation, if any.
        /// </summary>
        private void PopAnnotationTransform(Arction.RenderingEngine.DrawData pPlAnnotationInAxisSpaceAreaA, Arction.RenderingEngine.DrawData pPlAnnotationInAxisSpaceAreaB) {
            // Closes exactly one block when either argument is non-null; callers must have opened
            // one in that case, or the renderer's block pairing breaks.
            if (pPlAnnotationInAxisSpaceAreaA != null || pPlAnnotationInAxisSpaceAreaB != null) {
                rdxsi.tdbpw();
            }
        }


        /// <summary>
        /// Starts the viewport transform for an annotation. Returns true when a transform was started.
        /// </summary>
        private bool PushAnnotationTransform(AnnotationXY pAnnotationObj, Arction.RenderingEngine.DrawData pPlViewportTransform) {
            // Opens a block only when a viewport transform exists. m_bLimitInsideGraphMargins
            // picks rdxsk over rdxsl, and a true result tells the caller to close the block with
            // tdbpw.
            if (pPlViewportTransform != null) {        
                rdxsi.tdbrl(rdxmq);

                if (pAnnotationObj.m_bLimitInsideGraphMargins) {
                    rdxsi.tdbpq(rdxsk);
                }
                else {
                    rdxsi.tdbpq(rdxsl);
                }

                rdxsi.tdbrm(pPlViewportTransform);
        
                rdxsi.tdbpu();

                return true;
            }

            // With no transform nothing is opened, and the caller must not call tdbpw for this
            // annotation.
            return false;
        }

        #endregion
    }
}
