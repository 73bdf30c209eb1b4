/*
 * Renders the high/low area series that belong to one X axis of the XY view, and hands bar series
 * to a painter chosen by bar orientation. khsak runs once per X axis. For each series it builds
 * shape lists from lgyav columns and lgyax points, picks a clip from the X axis, the stacked Y
 * segment or the current scale break, and draws in a fixed order: fills, reverse fills, shadow,
 * lines, low and high points, then khsaj. When the two-layer path with qqfyg or qqfyh is active,
 * the shapes go through khsan between oawjy and oawjz, and khsal then paints the graph area with
 * the series fill, limits and highlight. khsap forwards only to the horizontal or vertical bar
 * painter.
 */
using Arction.RenderingDefinitions;
using System;
using System.Collections.Generic;

namespace Arction.WinForms.Charting
{
    using Arction.WinForms.Charting.SeriesXY;
    using Arction.WinForms.Charting.Views.ViewXY;
    using Arction.WinForms.Charting.Axes;

    public sealed partial class LightningChart : System.Windows.Forms.UserControl, Arction.WinForms.Charting.IChartNode, Arction.WinForms.Charting.IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Paints the high/low series that use the given X axis.
        /// </summary>
        private void khsak(AxisX axisX, double minX, double maxX, int clipIndex, double shift, int index, bool drawHidden)
        {
            // Every later step calls into dsvhe, so without it the method draws nothing and leaves
            // the clip untouched.
            if (this.dsvhe == null) return;

            IList<HighLowSeriesBase> listHighLowSeries = this.m_viewXY.GetHighLowSeriesOfAxisX(axisX);

            //Check if there is high/low series present which are using this X axis.
            if (listHighLowSeries.Count <= 0) return;

            // A clipIndex of 0 selects qqgtj and any other value selects qqgtk. The scale-break
            // clip further down is tried only when clipIndex is 0.
            RectangleRD rectClip;
            if (clipIndex == 0)
                rectClip = axisX.qqgtj;
            else
                rectClip = axisX.qqgtk;
            
            //Y axes layout
            YAxesLayout yLayout = YAxesLayout.Layered;
            // With no axis layout object the default stays Layered, which later forces yIndex to
            // 0.
            if (this.m_viewXY.m_axisLayout != null)
                yLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;

            for (int i = 0; i < listHighLowSeries.Count; i++)
            {
                HighLowSeriesBase series = listHighLowSeries[i];

                // ylogk runs here before the visibility check, so series skipped by the next lines
                // have still had it called.
                if (series != null) series.ylogk(this.m_viewXY);

                // drawHidden lets invisible series through. A missing qqffm or a set qqgby skips
                // the series in every case.
                if (!series.m_bVisible && !drawHidden) continue;

                if (series.qqffm == null)
                    continue;
                if (series.qqgby)
                    continue;
                // When qqhfh reports false, ylogk is called a second time for this series in the
                // same pass.
                if (!series.qqhfh(this.m_viewXY))
                    series.ylogk(this.m_viewXY);


                // Both axis checks throw instead of skipping, so one series with a bad axis index
                // stops painting of all remaining series on this X axis.
                if (!this.m_viewXY.lfmzi(series))
                    throw new ChartException(this,
                        Arction.WinForms.Charting.MessageType.InvalidAxisIndexForSeries,
                        "Y Axis index for series is not found from axes list (e.g. Axes.AxesY or Views.ViewXZ.AxesY collections).",
                        false);
                if (!this.m_viewXY.lfmzj(series))
                    throw new ChartException(this,
                        Arction.WinForms.Charting.MessageType.InvalidAxisIndexForSeries,
                        "X Axis index for series is not found from axes list (e.g. Axes.AxesX or Views.ViewXZ.AxesX collections).",
                        false);

                //Calculate Y axis SEGMENT top and height.
                int yIndex = -1;
                // yIndex stays -1 when m_listYAxes is null or does not contain qqffm, and the
                // series is then not drawn. Layered layout overrides this to 0.
                if (this.m_viewXY.m_listYAxes != null)
                    yIndex = this.m_viewXY.m_listYAxes.IndexOf(series.qqffm);
                if (yLayout == YAxesLayout.Layered)
                    yIndex = 0;

                if (yIndex >= 0)
                {
                    // The reversed flag comes from qqffl and is only used for building area
                    // shapes. The fill choice in khsal reads qqffm instead.
                    bool reversed = series.qqffl.m_bReversed;

                    //Fill columns.
                    //Make separate list for layers: background, shadows and grid.
                    List<eexkt> listBackground = new List<eexkt>();
                    // Shapes from all columns are gathered first, so each layer is drawn once per
                    // series and later layers end up above earlier ones.
                    List<eexkt> listBackgroundReverse = new List<eexkt>();
                    List<eexkt> listLines = new List<eexkt>();
                    List<eexkt> listLinesLow = new List<eexkt>();
                    List<eexkt> listPoints = new List<eexkt>();
                    List<eexkt> listPointsLow = new List<eexkt>();

                    float maxStackHeight, maxYAxisHeight;

                    // lgyav splits the visible X range into columns. A column whose tbvwo is null
                    // adds no fills or lines, but its points are still gathered.
                    List<HighLowSeriesBase.gedwu> columns = series.lgyav(minX, maxX, this.dsuza, this.m_viewXY.m_iMarginLeft,
                        this.m_viewXY.m_iMarginRight, 0, shift, 1, 0);
                    for (int ii = 0; ii < columns.Count; ii++)
                    {
                        DrawColumnForArea[] data = columns[ii].tbvwo;
                        if (data != null)
                        {
                            List<eexkt> areaReverse = null;
                            // oawkz returns the forward fill shapes and sends the reverse fill
                            // shapes out through areaReverse. The two anti-aliasing flags are
                            // passed as one combined bool.
                            List<eexkt> area = this.dsvhe.oawkz(data, series.qqfyb, series.qqfya,
                                reversed, series.qqfyg || series.qqfyh, series.m_fill.qqfef, series.m_fillReverse.qqfef, out areaReverse);
                            listBackground.AddRange(area);
                            listBackgroundReverse.AddRange(areaReverse);

                            if (series.m_bLineVisible || series.m_bLineVisibleLow)
                            {
                                bool lineVisible = series.m_bLineVisible;
                                bool lineVisibleLow = series.m_bLineVisibleLow;
                                // oawlc gets the low flag and style before the high ones. Its
                                // result index 0 goes to listLines and index 1 to listLinesLow,
                                // and null entries are dropped.
                                List<eexkt> lines = this.dsvhe.oawlc(data, lineVisibleLow, lineVisible, series.m_lineStyleLow, series.m_lineStyle);
                                if (lines[0] != null) listLines.Add(lines[0]);
                                if (lines[1] != null) listLinesLow.Add(lines[1]);
                            }
                        }

                        //Draw points
                        if (series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow)
                        {
                            if (series.m_pointStyleHigh != null || series.m_pointStyleLow != null)
                            {
                                PointFloat[] pointsLow = null;
                                int[] valuePointIndices = null;
                                PointFloat[] points = series.lgyax(minX, maxX, this.dsuza, this.m_viewXY.m_iMarginLeft,
                                    this.m_viewXY.m_iMarginRight, 0, shift, 1, out pointsLow, 0,
                                    out valuePointIndices);
                                
                                if (points != null)
                                {
                                    // An AreaSeries never gets low points, even with
                                    // m_bPointsVisibleLow set. A side whose visibility flag is off
                                    // gets a null style and adds no shapes.
                                    PointShapeStyle pointStyleLow = series.m_bPointsVisibleLow ?
                                        ((series is AreaSeries) ? null : series.m_pointStyleLow) : null;
                                    PointShapeStyle pointStyleHigh = series.m_bPointsVisibleHigh ? series.m_pointStyleHigh : null;

                                    // Series that do not implement IPerPointColoredSeries pass the
                                    // enum default as coloring target.
                                    PointColoringTarget coloringTarget = series is IPerPointColoredSeries ?
                                        ((IPerPointColoredSeries)series).PointColoringTaget : default(PointColoringTarget);

                                    if (pointStyleLow != null)
                                        listPointsLow.Add(this.dsvhe.oawkv(pointsLow, pointStyleLow.xcxfj(), coloringTarget, valuePointIndices));
                                    if (pointStyleHigh != null)
                                        listPoints.Add(this.dsvhe.oawkv(points, pointStyleHigh.xcxfj(), coloringTarget, valuePointIndices));
                                }
                            }
                        }
                    }

                    // Segment top and height are read after the column loop. They feed both the
                    // stacked-segment clip and the shadow built by khsbg.
                    series.qqffm.GetGraphSegmentTopAndHeight(out maxStackHeight, out maxYAxisHeight);

                    RectangleRD clip = rectClip;

                    // Apply vertical clip.
                    if (series.m_bLimitYToStackSegment)
                    {
                        // Only Stacked and Segmented layouts narrow the clip. For example,
                        // rectClip top 0, height 400 and a segment at 200 with height 100 clip to
                        // 200 to 300. The intersection keeps the clip inside rectClip.
                        if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                        {
                            RectangleRD segmentClip = new RectangleRD(
                                rectClip.Left,
                                maxStackHeight,
                                rectClip.Width,
                                maxYAxisHeight);

                            segmentClip.Intersect(rectClip);

                            clip = segmentClip;
                        }
                    }

                    // Apply horizontal clip for X axis SCALE BREAKS.
                    if (clipIndex == 0 && axisX.mhwpo(clipIndex) && axisX.qqgtl >= 0 &&
                        axisX.qqgtl < axisX.qqgto.olkpl.Count)
                    {

                        eexgc scaleBreakArea = axisX.qqgto.olkpl[axisX.qqgtl];
                        RectangleRD breakClip = scaleBreakArea.acfol;
                        // Granularity fix for smaller databases for continuous X scale breaks:
                        // - add some extra space in clip to avoid harsh cut that produces no gap.
                        if (series.m_bContinuousOverScaleBreak)
                        {
                            if (scaleBreakArea.acfok >= 0)
                            {
                                // With continuous drawing the break clip widens by the gap. For
                                // example, width 100 and gap 8 give 108, and on a reversed axis X
                                // also moves left by 8 so the extra space lies on the other side.
                                float gap = (float)axisX.qqgua[scaleBreakArea.acfok].m_dGap;
                                breakClip.Width += gap;
                                if (axisX.m_bReversed)
                                    breakClip.X -= gap;
                            }
                        }
                        // Intersecting with rectClip keeps the widened break clip inside the axis
                        // clip area.
                        breakClip.Intersect(rectClip);
                        clip = breakClip;
                    }

                    eexkt shadow = null;
                    // A shadow is built only when qqgdk is set. It is used both to clip
                    // dual-colored fills and as its own layer later.
                    if (series.qqgdk != null)
                    {
                        shadow = khsbg(series, minX, maxX, maxStackHeight, maxYAxisHeight);
                    }

                    //Check if the fill layer is drawn through the two layer design.
                    bool experimentalAntiAliasing = false;
                    // These are the same two flags passed to oawkz, so the shape building and the
                    // drawing path agree.
                    if (series.qqfyh || series.qqfyg)
                        experimentalAntiAliasing = true;
                    // usingDirectHE is false only when dsvhd.fvyjy equals eexem.ovuwo. It decides
                    // whether khsal paints the fill and where the clip is set.
                    bool usingDirectHE = !(this.dsvhd.fvyjy == eexem.ovuwo);

                    if (0 < listBackground.Count)
                    {
                        // Single-layer path: set the clip, then draw the shapes with the brushes
                        // oawkz gave them.
                        if (!experimentalAntiAliasing)
                        {
                            this.dsvhe.oawks(clip);

                            this.dsvhe.oawjs(listBackground);
                        }
                        else
                        {
                            // Two-layer path: the shapes and the optional shadow go through khsan
                            // and oawka between oawjy and oawjz. Then khsal fills the graph area,
                            // or the shapes are redrawn in one solid color. The clip is set before
                            // the bracket in the first case and after it in the second.
                            if (usingDirectHE)
                                this.dsvhe.oawks(clip);

                            this.dsvhe.oawjy();
                            khsan(listBackground);

                            //Clipping for dual colored.
                            if (shadow != null)
                                this.dsvhe.oawka(shadow);

                            this.dsvhe.oawjz();

                            if (usingDirectHE)
                                khsal(series, false);
                            else
                            {
                                this.dsvhe.oawks(clip);
                                //Bg fill with single color.
                                foreach (eexkt shape in listBackground)
                                {
                                    // This overwrites the brush each shape got from oawkz, so
                                    // every forward shape is drawn in the m_fill color only.
                                    shape.bywal = new System.Drawing.SolidBrush
                                        (series.m_fill.qqfef.ToWinFormsColor());
                                }

                                this.dsvhe.oawjs(listBackground);
                            }
                        }
                    }

                    // oawkb follows each fill block whenever the two-layer flags are set, even
                    // when that block's list was empty.
                    if (experimentalAntiAliasing)
                        this.dsvhe.oawkb();


                    //Fill reverse columns.
                    if (0 < listBackgroundReverse.Count)
                    {
                        // Reverse fills mirror the forward block, but khsal gets reverse true and
                        // the solid color comes from m_fillReverse.
                        if (!experimentalAntiAliasing)
                        {
                            this.dsvhe.oawks(clip);

                            this.dsvhe.oawjs(listBackgroundReverse);
                        }
                        else
                        {
                            if (usingDirectHE)
                                this.dsvhe.oawks(clip);

                            this.dsvhe.oawjy();
                            khsan(listBackgroundReverse);

                            //Clipping for dual colored.
                            if (shadow != null)
                                this.dsvhe.oawka(shadow);

                            this.dsvhe.oawjz();

                            if (usingDirectHE)
                                khsal(series, true);
                            else
                            {
                                this.dsvhe.oawks(clip);

                                //Bg fill with single color.
                                foreach (eexkt shape in listBackgroundReverse)
                                {
                                    shape.bywal = new System.Drawing.SolidBrush
                                        (series.m_fillReverse.qqfef.ToWinFormsColor());
                                }

                                this.dsvhe.oawjs(listBackgroundReverse);
                            }
                        }
                    }

                    if (experimentalAntiAliasing)
                        this.dsvhe.oawkb();


                    // In the direct path the clip is set before the shadow, otherwise after it.
                    // Either way, lines and points below are drawn under clip.
                    if (usingDirectHE)
                        this.dsvhe.oawks(clip);

                    //Draw shadows.
                    if (shadow != null)
                    {
                        //Shadow fill covering full background.
                        eexkt backSolid = this.dsvhe.oawko(new RectangleRD(0, 0, this.dsuza, this.dsuyz),
                            0, ColorRD.White, ColorRD.White, 0);

                        this.dsvhe.oawjy();
                        this.dsvhe.oawjx(backSolid);
                        this.dsvhe.oawka(shadow);
                        this.dsvhe.oawjz();
                    }

                    if (!usingDirectHE)
                        this.dsvhe.oawks(clip);

                    //Draw grid.
                    if (0 < listLines.Count)
                        this.dsvhe.oawjs(listLines);
                    if (0 < listLinesLow.Count)
                        this.dsvhe.oawjs(listLinesLow);

                    //Draw low/high points.
                    if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                    {
                        if (0 < listPointsLow.Count)
                            this.dsvhe.oawjs(listPointsLow);
                        if (0 < listPoints.Count)
                            this.dsvhe.oawjs(listPoints);
                    }

                    // khsaj runs with layer 0 after every layer of this series has been drawn.
                    khsaj(minX, maxX, series, 0);
                }

            }

            // After all series, one more oawkb, and the clip is reset to the full 0,0 to dsuza by
            // dsuyz rectangle so later painting is not clipped.
            this.dsvhe.oawkb();

            //Restore whole graph clipping.
            this.dsvhe.oawks(new RectangleRD(0, 0, this.dsuza, this.dsuyz));
        }

        /// <summary>
        /// Fills the graph area of a high/low series.
        /// </summary>
        private void khsal(HighLowSeriesBase series, bool reverse)
        {
            // qqfyb and qqfya are the two Y pixel positions bounding the limited band. The graph
            // rectangle qqflk is truncated to ints for the outer rectangles.
            float yp = series.qqfyb;
            float yb = series.qqfya;

            int l = (int)m_viewXY.qqflk.Left;
            int t = (int)m_viewXY.qqflk.Top;
            int r = (int)m_viewXY.qqflk.Right;
            int b = (int)m_viewXY.qqflk.Bottom;

            //[HIGHLIGHT_BLINK]
            ColorRD highlightColor = series.qqfxd;
            // Blink highlighting increments dsuyx on every call and takes dsuyg as the color. Any
            // other highlight mode uses qqfxd.
            bool hl = series.IsHighlighted();
            if (hl)
            {
                if (series.m_mouseHighlight == Highlight.Blink)
                {
                    this.dsuyx++;
                    highlightColor = this.dsuyg;
                }
                else
                    highlightColor = series.qqfxd;
            }


            // The band works in either order. For example, yp 120 and yb 80 give yTop 80 and
            // yHeight 40.
            float yTop = (yp < yb) ? yp : yb;
            float yHeight = (float)Math.Abs((double)(yp - yb));

           
            // With limits, the band between the two Y positions gets the series fill. The strips
            // from it up to the graph top and down to the bottom get qqfxe and qqfxf.
            if (series.m_bUseLimits)
            {
                // Limit low high series to given palette range.
                RectangleRD rect = new RectangleRD(l, (int)yTop, r - l, (int)yHeight);

                // XOR: the reverse fill is used when exactly one of axis reversal and the reverse
                // argument is true. A reversed axis drawing the reverse layer therefore uses
                // m_fill.
                if (series.qqffm.m_bReversed ^ reverse)
                    this.khsbw(rect, series.m_fillReverse, false);
                else
                    this.khsbw(rect, series.m_fill, false);
                //[HIGHLIGHT_BLINK]
                if (hl)
                {
                    // A temporary solid Fill in the highlight color covers the whole graph
                    // rectangle over the band and is disposed right after drawing.
                    Fill fillBlink = new Fill(null);
                    fillBlink.qqfef = highlightColor;
                    fillBlink.m_enumStyle = Arction.WinForms.Charting.RectFillStyle.ColorOnly;
                    fillBlink.m_enumGradientFillType = Arction.WinForms.Charting.GradientFill.Solid;
                    this.khsbw(this.m_viewXY.qqflk, fillBlink, false);
                    fillBlink.Dispose();
                }

                
                if (series.qqffm.m_bReversed)
                {
                    // On a reversed axis the qqfxe strip runs from yb down to the bottom and the
                    // qqfxf strip from the top to yp, each overlapping the band by half a pixel.
                    this.dsvhe.oawkt(new RectangleRD(l, yb - 0.5f, r - l, b - yb + 1), series.qqfxe);
                    this.dsvhe.oawkt(new RectangleRD(l, t, r - l, yp - t + 0.5f), series.qqfxf);
                }
                else
                {
                    // For example, with t 10, yb 80, yp 120 and b 300, the top strip is 70.5 high
                    // and the bottom one starts at 119.5 with height 181, reaching 300.5.
                    this.dsvhe.oawkt(new RectangleRD(l, t, r - l, yb - t + 0.5f), series.qqfxe);
                    this.dsvhe.oawkt(new RectangleRD(l, yp - 0.5f, r - l, b - yp + 1), series.qqfxf);
                }
            }
            else
            {
                // Without limits the whole graph rectangle qqflk gets the fill chosen by the same
                // XOR rule.
                RectangleRD rect = new RectangleRD(l, t, r - l, b - t);

                if (series.qqffm.m_bReversed ^ reverse)
                    this.khsbw(rect, series.m_fillReverse, false);
                else
                    this.khsbw(rect, series.m_fill, false);
            }
        }


        private void khsam(RectangleRD clipRect)
        {
            // Forwards the rectangle to oawjt unchanged.
            this.dsvhe.oawjt(clipRect);
        }

        private void khsan(List<eexkt> shapes)
        {
            // Forwards the whole list to oawju. khsak calls it inside the oawjy/oawjz bracket for
            // the two-layer fills.
            this.dsvhe.oawju(shapes);
        }

        private void khsao(eexkt shape)
        {
            // Forwards a single shape to oawjx.
            this.dsvhe.oawjx(shape);
        }

        /// <summary>
        /// Paints the bar series according to the bar orientation.
        /// </summary>
        private void khsap(AxisX axisX, RectangleRD clipRect, eexgc scaleBreakArea = null)
        {
            // Returns early when the bar list is null or empty, so neither bar painter is reached.
            if (this.m_viewXY.m_listBarSeries == null || this.m_viewXY.m_listBarSeries.Count < 1) return;

            // Horizontal goes to khsaq and Vertical to khsar, with clipRect and scaleBreakArea
            // passed through unchanged. Any other orientation draws nothing.
            if (this.m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
                khsaq(axisX, clipRect, scaleBreakArea);
            else if (this.m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
                khsar(axisX, clipRect, scaleBreakArea);
        }
    }
}
