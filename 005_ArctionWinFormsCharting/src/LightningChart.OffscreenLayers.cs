/*
 * Builds GPU draw data for a high-low XY series and prepares the offscreen textures that
 * persistent rendering layers draw into. khrxe checks the series' axis assignment and decides
 * whether the main segment (pass 0) or the appended data (any other pass) must be rebuilt. It then
 * turns the series' column blocks and point arrays into stencil fill, line and point-shape draw
 * data through m_rd, and stores them per segment on pass 0 or appends them to lists otherwise.
 * When nothing is rebuilt on an axis with qqgtn set, it records only a pixel shift. khrxf saves
 * and clears the clip rect, then hands a layer to khrxg or khrxh, which make sure the layer's
 * textures exist, store the current render target in qqfki, bind the layer texture and clear or
 * repaint it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
        /// <summary>
        /// The pass argument picks where results go: 0 replaces the data of the current segment,
        /// any other value appends to the series' append lists. xMin and xMax are the visible x
        /// range and are passed with xLimit to lgyav and lgyax. Any early return skips the updates
        /// at the end of the method, so VisibleXMin, qqfyc, qqfyd and qqfye keep their previous
        /// values.
        /// </summary>
        private void khrxe(SeriesXY.HighLowSeriesBase series, int pass, double xMin, double xMax, double xLimit, int unusedIndex)
        {
            // When qqhfh reports false for this view, ylogk is run on the view first, so that the
            // two axis checks below test the series after it.
            if (!series.qqhfh(this.m_viewXY))
            {
                series.ylogk(this.m_viewXY);
            }
            // Each of the two checks throws ChartException with InvalidAxisIndexForSeries and its
            // own message, so a series that fails either one stops the update before any draw data
            // is touched.
            if (!this.m_viewXY.lfmzi(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(43565), false);
            }
            if (!this.m_viewXY.lfmzj(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(43618), false);
            }
            // The index is -1 when the view has no y-axis list or when qqffm is not in it.
            int yAxisIndex = (((this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.IndexOf(series.qqffm) : -1));
            // Layered is the default when the view has no m_axisLayout.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // In Layered layout the index is forced to 0, so a y axis missing from the list does
            // not stop the method here. In any other layout, -1 returns at the next check; a null
            // qqffm still returns a few lines below.
            if (yAxesLayout == YAxesLayout.Layered)
            {
                yAxisIndex = 0;
            }
            if (yAxisIndex < 0)
            {
                return;
            }
            // The cached x axis is used when set. Otherwise the axis at m_iAssignXAxisIndex is
            // looked up, but only when that index is below the list count, which is 0 for a null
            // list, and the result is cached back into qqffl.
            Axes.AxisX axisX = series.qqffl;
            if (axisX == null)
            {
                if (series.m_iAssignXAxisIndex < ((this.m_viewXY.m_listXAxes == null) ? 0 : this.m_viewXY.m_listXAxes.Count))
                {
                    axisX = (series.qqffl = this.m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex]);
                }
            }
            if (axisX == null || series.qqffm == null)
            {
                return;
            }
            // The flag is reset before qqhfq may set it through the ref. When it comes back true
            // the method returns before building anything.
            series.qqgby = false;
            series.qqhfq(ref series.qqgby);
            if (series.qqgby)
            {
                return;
            }
            bool rebuildMain = false;
            bool rebuildAppended = false;
            bool forceRebuild = false;
            // Read from qqffl, which at this point is the same object as axisX because of the
            // caching above.
            bool xReversed = series.qqffl.m_bReversed;
            // On pass 0, when mhwpo holds for the pass, qqgua has entries and qqgtl is not
            // negative, the changed flag for pass 0 is forced on, so the main segment gets rebuilt
            // even if no points changed.
            if (axisX.mhwpo(pass) && axisX.qqgua != null && 0 < axisX.qqgua.Count && pass == 0 && 0 <= axisX.qqgtl)
            {
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[pass] = true;
            }
            // The per-pass changed flag sets rebuildMain on pass 0 and rebuildAppended on any
            // other pass. The flag is only read here and is not reset.
            if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[pass])
            {
                if (pass == 0)
                {
                    rebuildMain = true;
                }
                else
                {
                    rebuildAppended = true;
                }
            }
            // Because && binds tighter than ||, both conditions require qqgtn on the axis. The
            // main data is forced to rebuild when qqfwb is below qqfqo - 1 or qqgbp differs from
            // xMax. forceRebuild also makes the column loop regenerate draw data when the count
            // did not change.
            if (series.qqfwb < series.qqfqo - 1 && axisX.qqgtn || series.qqgbp != xMax && axisX.qqgtn)
            {
                rebuildMain = (forceRebuild = true);
            }
            // These defaults reach qqfyd, qqfye and qqfyc at the end unless a branch below changes
            // them; shiftOnly becomes true only in the branch where nothing is rebuilt.
            float pixelShift = 0f;
            bool shiftOnly = false;
            float sampleStep = series.qqgcj;
            bool shiftComputed = false;
            if (rebuildMain || rebuildAppended)
            {
                // segmentIndex selects the slot in every per-segment container used on pass 0
                // (qqfxm, qqfxo, qqfxi, qqfxk, qqfxu, qqfxw).
                int segmentIndex = series.lgybh();
                // sampleMode ends as 1 on pass 0 and becomes 2 only on another pass when qqfxn is
                // still empty.
                int sampleMode = 1;
                if (pass == 0 && series.qqfxm[segmentIndex].ocxvy.Count == 0 && !series.m_bContinuousOverScaleBreak)
                {
                    sampleMode = 1;
                }
                else if (pass == 1 && series.qqfxn.Count == 0)
                {
                    sampleMode = 2;
                }
                // These values are read before lgyav runs. countChanged can then tell whether the
                // call changed qqfwb, and the old x can be turned into a pixel shift.
                double previousX = series.qqgch;
                float previousPixelX = series.qqfwj;
                int previousCount = series.qqfwb;
                bool countChanged = false;
                // lgyav returns the column blocks for the visible range, using dsuza and the
                // view's left and right margins. A null or empty result builds no fill, lines or
                // points, but the method still reaches the state updates at its end.
                List<SeriesXY.HighLowSeriesBase.gedwu> columnBlocks = series.lgyav(xMin, xMax, this.dsuza, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, pass, xLimit, sampleMode, sampleStep);
                countChanged = previousCount != series.qqfwb;
                // fullRefresh is passed to every MakeLineDrawData call and, together with qqgcv,
                // forces draw data to be regenerated.
                bool fullRefresh = series.hlsxx();
                // The shift is where previousX maps on the axis now, minus the pixel it had
                // before. For example, a value drawn at 300 px that now maps to 280 px gives -20.
                // khrxo may round it, and shiftComputed stops the point code from computing it
                // again.
                if (axisX.qqgtn && previousX != double.MinValue)
                {
                    pixelShift = (float)axisX.mhwpr(previousX, false, null) - previousPixelX;
                    if (series.m_bScrollModeShiftPixelRounding)
                    {
                        pixelShift = this.khrxo(series, pixelShift);
                    }
                    shiftComputed = true;
                }
                if (columnBlocks != null && 0 < columnBlocks.Count)
                {
                    for (int i = 0; i < columnBlocks.Count; i++)
                    {
                        Arction.RenderingDefinitions.DrawColumnForArea[] columns = columnBlocks[i].tbvwo;
                        // startOffset goes to MakeLineDrawData. It is 0 for a block whose tbvwp is
                        // set; otherwise it is 1 once qqfwb is at least 1 and mhwpo is false for
                        // this pass.
                        int startOffset = 0;
                        if (columnBlocks[i].tbvwp)
                        {
                            startOffset = 0;
                        }
                        else
                        {
                            if (1 <= series.qqfwb && !axisX.mhwpo(pass))
                            {
                                startOffset = 1;
                            }
                        }
                        // Draw data for a block is regenerated only when the column count changed,
                        // a rebuild was forced, or fullRefresh and qqgcv are both set. Otherwise,
                        // with qqgtn on the axis, qqfwj is restored to the value it had before
                        // lgyav and the block is skipped.
                        if (countChanged || forceRebuild || (fullRefresh && series.qqgcv))
                        {
                            if (columns != null)
                            {
                                // The stencil call fills qqfxz and qqfxy through ref, using the
                                // high and low fill colors and the reversed-axis flag.
                                this.m_rd.MakeHighLowAreaStencilDrawData(ref series.qqfxz, columns, series.qqfyb, series.qqfya, xReversed, series.qqfyg || series.qqfyh, series.m_fill.qqfef, series.m_fillReverse.qqfef, ref series.qqfxy);
                                // On pass 0 the results replace the contents of the segment slot
                                // through iuqir. On other passes they are appended, and null
                                // results are skipped.
                                if (pass == 0)
                                {
                                    series.qqfxm[segmentIndex].iuqir(series.qqfxz);
                                    series.qqfxo[segmentIndex].iuqir(series.qqfxy);
                                }
                                else
                                {
                                    if (series.qqfxz != null)
                                    {
                                        series.qqfxn.Add(series.qqfxz);
                                    }
                                    if (series.qqfxy != null)
                                    {
                                        series.qqfxp.Add(series.qqfxy);
                                    }
                                }
                                // Both fields are reset so that the next block's stencil call
                                // starts with null references and does not write into data already
                                // stored above.
                                series.qqfxz = null;
                                series.qqfxy = null;
                                // Line draw data is built only when the high line or the low line
                                // is visible. The two flags are copied so that the same values go
                                // to every call below.
                                if (series.m_bLineVisible || series.m_bLineVisibleLow)
                                {
                                    bool m_bLineVisible = series.m_bLineVisible;
                                    bool m_bLineVisibleLow = series.m_bLineVisibleLow;
                                    // For a highlighted series, temporary line styles are made 2
                                    // px wider than the real ones, with colors blended 50 toward
                                    // the highlight color. Blink mode blends toward dsuyf and
                                    // increments dsuyx on each build; otherwise
                                    // SimpleHighlightGradient is used.
                                    if (series.IsHighlighted())
                                    {
                                        series.qqfem = true;
                                        LineStyle lineStyle = new LineStyle(null);
                                        lineStyle.m_dWidth = series.m_lineStyle.m_dWidth + 2.0;
                                        lineStyle.m_enumPattern = series.m_lineStyle.m_enumPattern;
                                        lineStyle.m_iPatternScale = series.m_lineStyle.m_iPatternScale;
                                        lineStyle.qqfeq = series.m_lineStyle.qqfeq;
                                        lineStyle.m_enumAntiAliasing = series.m_lineStyle.m_enumAntiAliasing;
                                        LineStyle lineStyle2 = null;
                                        if (series.m_lineStyleLow != null)
                                        {
                                            lineStyle2 = new LineStyle(null);
                                            lineStyle2.m_dWidth = series.m_lineStyleLow.m_dWidth + 2.0;
                                            lineStyle2.m_enumPattern = series.m_lineStyleLow.m_enumPattern;
                                            lineStyle2.m_iPatternScale = series.m_lineStyleLow.m_iPatternScale;
                                            lineStyle2.qqfeq = series.m_lineStyleLow.qqfeq;
                                            lineStyle2.m_enumAntiAliasing = series.m_lineStyleLow.m_enumAntiAliasing;
                                        }
                                        if (series.m_mouseHighlight == Highlight.Blink)
                                        {
                                            this.dsuyx++;
                                            lineStyle.qqfef = series.m_lineStyle.qqfef.CalculateGradient(this.dsuyf, 50.0);
                                            if (lineStyle2 != null)
                                            {
                                                lineStyle2.qqfef = series.m_lineStyleLow.qqfef.CalculateGradient(this.dsuyf, 50.0);
                                            }
                                        }
                                        else
                                        {
                                            lineStyle.qqfef = series.m_lineStyle.qqfef.CalculateGradient(DefaultColors.SimpleHighlightGradient.xcxbf(), 50.0);
                                            if (lineStyle2 != null)
                                            {
                                                lineStyle2.qqfef = series.m_lineStyleLow.qqfef.CalculateGradient(DefaultColors.SimpleHighlightGradient.xcxbf(), 50.0);
                                            }
                                        }
                                        List<RenderingEngine.DrawData> highlightDrawData = null;
                                        // With no low style, the low-line flag is passed as false
                                        // and the low-line arguments are fixed values (width 1,
                                        // pattern -1, color 0). The result is read at indexes 0
                                        // and 1, so MakeLineDrawData must return at least two
                                        // entries.
                                        highlightDrawData = ((lineStyle2 != null) ? this.m_rd.MakeLineDrawData(columns, m_bLineVisibleLow, m_bLineVisible, fullRefresh, (float)lineStyle2.m_dWidth, lineStyle2.m_enumPattern, lineStyle2.m_iPatternScale, lineStyle2.m_enumAntiAliasing, lineStyle2.qqfeq, lineStyle2.qqfef.ToArgb(), (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale, lineStyle.m_enumAntiAliasing, lineStyle.qqfeq, lineStyle.qqfef.ToArgb(), startOffset) : this.m_rd.MakeLineDrawData(columns, false, m_bLineVisible, fullRefresh, 1f, (Arction.RenderingDefinitions.LinePattern)(-1), 1, (Arction.RenderingDefinitions.LineAntialias)0, (Arction.RenderingDefinitions.LineJointMitering)1, 0, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale, lineStyle.m_enumAntiAliasing, lineStyle.qqfeq, lineStyle.qqfef.ToArgb(), startOffset));
                                        // The temporary styles are only read for their values
                                        // above, so they are disposed right after the draw data is
                                        // built.
                                        if (lineStyle != null)
                                        {
                                            lineStyle.Dispose();
                                        }
                                        if (lineStyle2 != null)
                                        {
                                            lineStyle2.Dispose();
                                        }
                                        // Entry 0 goes to qqfxi and entry 1 to qqfxk on pass 0; on
                                        // other passes they are appended to qqfxj and qqfxl. Null
                                        // entries are skipped.
                                        if (pass == 0)
                                        {
                                            if (highlightDrawData[0] != null)
                                            {
                                                series.qqfxi[segmentIndex].iuqir(highlightDrawData[0]);
                                            }
                                            if (highlightDrawData[1] != null)
                                            {
                                                series.qqfxk[segmentIndex].iuqir(highlightDrawData[1]);
                                            }
                                        }
                                        else
                                        {
                                            if (highlightDrawData[0] != null)
                                            {
                                                series.qqfxj.Add(highlightDrawData[0]);
                                            }
                                            if (highlightDrawData[1] != null)
                                            {
                                                series.qqfxl.Add(highlightDrawData[1]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // qqfem records whether the draw data just built used the
                                        // highlight styles.
                                        series.qqfem = false;
                                        List<RenderingEngine.DrawData> lineDrawData = null;
                                        // The same argument layout as the highlight case, but
                                        // built from the series' own styles without widening or
                                        // color blending.
                                        lineDrawData = ((series.m_lineStyleLow == null) ? this.m_rd.MakeLineDrawData(columns, false, m_bLineVisible, fullRefresh, 1f, (Arction.RenderingDefinitions.LinePattern)(-1), 1, (Arction.RenderingDefinitions.LineAntialias)0, (Arction.RenderingDefinitions.LineJointMitering)1, 0, (float)series.m_lineStyle.m_dWidth, series.m_lineStyle.m_enumPattern, series.m_lineStyle.m_iPatternScale, series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.qqfeq, series.m_lineStyle.qqfef.ToArgb(), startOffset) : this.m_rd.MakeLineDrawData(columns, m_bLineVisibleLow, m_bLineVisible, fullRefresh, (float)series.m_lineStyleLow.m_dWidth, series.m_lineStyleLow.m_enumPattern, series.m_lineStyleLow.m_iPatternScale, series.m_lineStyleLow.m_enumAntiAliasing, series.m_lineStyleLow.qqfeq, series.m_lineStyleLow.qqfef.ToArgb(), (float)series.m_lineStyle.m_dWidth, series.m_lineStyle.m_enumPattern, series.m_lineStyle.m_iPatternScale, series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.qqfeq, series.m_lineStyle.qqfef.ToArgb(), startOffset));
                                        if (pass == 0)
                                        {
                                            if (lineDrawData[0] != null)
                                            {
                                                series.qqfxi[segmentIndex].iuqir(lineDrawData[0]);
                                            }
                                            if (lineDrawData[1] != null)
                                            {
                                                series.qqfxk[segmentIndex].iuqir(lineDrawData[1]);
                                            }
                                        }
                                        else
                                        {
                                            if (lineDrawData[0] != null)
                                            {
                                                series.qqfxj.Add(lineDrawData[0]);
                                            }
                                            if (lineDrawData[1] != null)
                                            {
                                                series.qqfxl.Add(lineDrawData[1]);
                                            }
                                        }
                                    }
                                }
                                continue;
                            }
                        }
                        else if (axisX.qqgtn)
                        {
                            series.qqfwj = previousPixelX;
                            continue;
                        }
                        continue;
                    }
                    // Points are built once, after all column blocks. This happens only when at
                    // least one point set is visible and at least one point style exists, and only
                    // inside the non-empty-blocks branch.
                    if ((series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow) && (series.m_pointStyleHigh != null || series.m_pointStyleLow != null))
                    {
                        // The previous point values are read before lgyax so that a change in
                        // qqgbr and the point-based shift can be detected.
                        double previousPointX = series.qqgbo;
                        float previousPointPixelX = series.qqgci;
                        int previousPointCount = series.qqgbr;
                        // pointMode is 0 on pass 0 and becomes 1 only on another pass when qqgce
                        // is empty.
                        int pointMode = 0;
                        if (pass == 0)
                        {
                            if (0 < series.qqgcd.Count && series.qqgcd[segmentIndex].ocxvy.Count == 0)
                            {
                                pointMode = 0;
                            }
                        }
                        else
                        {
                            if (series.qqgce.Count == 0)
                            {
                                pointMode = 1;
                            }
                        }
                        Arction.RenderingDefinitions.PointFloat[] lowPoints = null;
                        int[] pointColors;
                        // lgyax returns the high points and fills lowPoints and pointColors
                        // through out parameters.
                        Arction.RenderingDefinitions.PointFloat[] highPoints = series.lgyax(xMin, xMax, this.dsuza, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, pass, xLimit, pointMode, out lowPoints, sampleStep, out pointColors);
                        bool pointCountChanged = series.qqgbr != previousPointCount;
                        if (pointCountChanged || series.qqgcv)
                        {
                            // The shift is taken from the point positions only when the column
                            // code did not compute one, the axis is in Scrolling mode and
                            // previousX from the columns is not MinValue.
                            if (axisX.qqgtn && previousX != double.MinValue && !shiftComputed && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                            {
                                pixelShift = (float)axisX.mhwpr(previousPointX, false, null) - previousPointPixelX;
                                if (series.m_bScrollModeShiftPixelRounding)
                                {
                                    pixelShift = this.khrxo(series, pixelShift);
                                }
                            }
                            if (highPoints != null)
                            {
                                // A bitmap point texture is created when its handle is negative or
                                // already disposed, and the new handle is stored back in qqfdx for
                                // later builds.
                                if (series.m_bPointsVisibleHigh && series.m_pointStyleHigh != null && series.m_pointStyleHigh.m_enumShape == Shape.Bitmap && (series.m_pointStyleHigh.qqfdx < 0 || this.m_rd.IsTextureDisposed(series.m_pointStyleHigh.qqfdx)))
                                {
                                    series.m_pointStyleHigh.qqfdx = this.m_rd.CreateTexture(series.m_pointStyleHigh.qqfdy, series.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                }
                                if (series.m_bPointsVisibleLow && series.m_pointStyleLow != null && series.m_pointStyleLow.m_enumShape == Shape.Bitmap && (series.m_pointStyleLow.qqfdx < 0 || this.m_rd.IsTextureDisposed(series.m_pointStyleLow.qqfdx)))
                                {
                                    series.m_pointStyleLow.qqfdx = this.m_rd.CreateTexture(series.m_pointStyleLow.qqfdy, series.m_pointStyleLow.m_iBitmapAlphaLevel);
                                }
                                // A coloring target of 0 leaves the per-point colors out of the
                                // highlight blending below.
                                Arction.RenderingDefinitions.PointColoringTarget pointColoringTarget = 0;
                                if (series != null)
                                {
                                    pointColoringTarget = ((SeriesXY.IPerPointColoredSeries)series).PointColoringTaget;
                                }
                                // Low points are drawn only when they are visible and the series
                                // is not an AreaSeries. High points are drawn only when they are
                                // visible.
                                PointShapeStyle pointShapeStyle = series.m_bPointsVisibleLow ? ((series is SeriesXY.AreaSeries) ? null : series.m_pointStyleLow) : null;
                                PointShapeStyle pointShapeStyle2 = series.m_bPointsVisibleHigh ? series.m_pointStyleHigh : null;
                                if (series.IsHighlighted())
                                {
                                    series.qqfem = true;
                                    // Blink mode takes the color from dsuyf and increments dsuyx;
                                    // otherwise SimpleHighlightGradient is used.
                                    int highlightColor = DefaultColors.SimpleHighlightGradient.ToArgb();
                                    if (series.m_mouseHighlight == Highlight.Blink)
                                    {
                                        this.dsuyx++;
                                        highlightColor = this.dsuyf.ToArgb();
                                    }
                                    PointShapeStyle pointShapeStyle3 = null;
                                    int[] colorsHigh = null;
                                    int[] colorsLow = null;
                                    PointShapeStyle pointShapeStyle4;
                                    if (pointShapeStyle2 != null)
                                    {
                                        // The highlight style copies the high style with its three
                                        // colors blended 50 toward highlightColor and its width
                                        // and height grown by 2. The bitmap, the texture handle
                                        // qqfdx and related fields are then copied from the
                                        // source, so both styles refer to the same texture.
                                        pointShapeStyle3 = new PointShapeStyle(null, pointShapeStyle2.m_enumShape, pointShapeStyle2.qqfdz.CalculateGradient((Arction.RenderingDefinitions.ColorRD)highlightColor, 50.0).xcxbi(), pointShapeStyle2.qqfea.CalculateGradient((Arction.RenderingDefinitions.ColorRD)highlightColor, 50.0).xcxbi(), pointShapeStyle2.qqffr.CalculateGradient((Arction.RenderingDefinitions.ColorRD)highlightColor, 50.0).xcxbi(), pointShapeStyle2.BorderColor, pointShapeStyle2.m_dWidth + 2.0, pointShapeStyle2.m_dHeight + 2.0, pointShapeStyle2.m_dBorderWidth, pointShapeStyle2.m_dAngle, pointShapeStyle2.m_dBodyThickness, pointShapeStyle2.m_enumGradientFill, pointShapeStyle2.m_enumLinearGradientDirection, null);
                                        // colorsHigh and colorsLow both refer to the pointColors
                                        // array, so the blending below writes into that array in
                                        // place.
                                        colorsHigh = pointColors;
                                        if (pointColoringTarget != 0)
                                        {
                                            // Above 100000 entries the blend runs through
                                            // Parallel.For with eexgo.kdxmq as options. Each
                                            // iteration writes only its own index.
                                            if (100000 < pointColors.Length)
                                            {
                                                Parallel.For(0, pointColors.Length, eexgo.kdxmq, index => colorsHigh[index] = colorsHigh[index].xcxbc(highlightColor, 50.0));
                                            }
                                            else
                                            {
                                                for (int i = 0; i < pointColors.Length; i++)
                                                {
                                                    colorsHigh[i] = colorsHigh[i].xcxbc(highlightColor, 50.0);
                                                }
                                            }
                                        }
                                        pointShapeStyle3.qqffv = false;
                                        pointShapeStyle3.m_bitmapImage = pointShapeStyle2.m_bitmapImage;
                                        pointShapeStyle3.qqfft = pointShapeStyle2.qqfft;
                                        pointShapeStyle3.qqffu = pointShapeStyle2.qqffu;
                                        pointShapeStyle3.qqfdx = pointShapeStyle2.qqfdx;
                                        pointShapeStyle3.qqffs = pointShapeStyle2.qqffs.CalculateGradient((Arction.RenderingDefinitions.ColorRD)highlightColor, 50.0);
                                    }
                                    // colorsLow is assigned even when there is no high style, so
                                    // the low shape list gets the same color array as in the
                                    // branch above.
                                    colorsLow = pointColors;
                                    pointShapeStyle4 = null;
                                    if (pointShapeStyle != null)
                                    {
                                        pointShapeStyle4 = new PointShapeStyle(null, pointShapeStyle.m_enumShape, pointShapeStyle.qqfdz.CalculateGradient((Arction.RenderingDefinitions.ColorRD)highlightColor, 50.0).xcxbi(), pointShapeStyle.qqfea.CalculateGradient((Arction.RenderingDefinitions.ColorRD)highlightColor, 50.0).xcxbi(), pointShapeStyle.qqffr.CalculateGradient((Arction.RenderingDefinitions.ColorRD)highlightColor, 50.0).xcxbi(), pointShapeStyle.BorderColor, (float)(pointShapeStyle.m_dWidth + 2.0), (float)(pointShapeStyle.m_dHeight + 2.0), (float)pointShapeStyle.m_dBorderWidth, (float)pointShapeStyle.m_dAngle, (float)pointShapeStyle.m_dBodyThickness, pointShapeStyle.m_enumGradientFill, pointShapeStyle.m_enumLinearGradientDirection, null);
                                        if (pointColoringTarget != 0)
                                        {
                                            if (100000 < pointColors.Length)
                                            {
                                                Parallel.For(0, pointColors.Length, eexgo.kdxmq, index => colorsLow[index] = colorsLow[index].xcxbc(highlightColor, 50.0));
                                            }
                                            else
                                            {
                                                for (int j = 0; j < pointColors.Length; j++)
                                                {
                                                    colorsLow[j] = colorsLow[j].xcxbc(highlightColor, 50.0);
                                                }
                                            }
                                        }
                                        pointShapeStyle4.qqffv = false;
                                        pointShapeStyle4.m_bitmapImage = pointShapeStyle.m_bitmapImage;
                                        pointShapeStyle4.qqfft = pointShapeStyle.qqfft;
                                        pointShapeStyle4.qqffu = pointShapeStyle.qqffu;
                                        pointShapeStyle4.qqfdx = pointShapeStyle.qqfdx;
                                        pointShapeStyle4.qqffs = pointShapeStyle.qqffs.CalculateGradient((Arction.RenderingDefinitions.ColorRD)highlightColor, 50.0);
                                    }
                                    // Low shapes use lowPoints and go to qqfxu on pass 0 or are
                                    // appended to qqfxv; high shapes use highPoints and go to
                                    // qqfxw or qqfxx. The negated m_bUserInteraction flag is
                                    // passed to every call.
                                    if (pass == 0)
                                    {
                                        if (pointShapeStyle4 != null)
                                        {
                                            RenderingEngine.DrawData lowDrawData = null;
                                            this.m_rd.MakeShapeListDrawData(ref lowDrawData, lowPoints, pointShapeStyle4.xcxfr(), !series.m_bUserInteraction, false, colorsLow, pointColoringTarget);
                                            series.qqfxu[segmentIndex].iuqir(lowDrawData);
                                        }
                                        if (pointShapeStyle3 != null)
                                        {
                                            RenderingEngine.DrawData highDrawData = null;
                                            this.m_rd.MakeShapeListDrawData(ref highDrawData, highPoints, pointShapeStyle3.xcxfr(), !series.m_bUserInteraction, false, colorsHigh, pointColoringTarget);
                                            series.qqfxw[segmentIndex].iuqir(highDrawData);
                                        }
                                    }
                                    else
                                    {
                                        if (pointShapeStyle4 != null)
                                        {
                                            RenderingEngine.DrawData lowDrawData = null;
                                            this.m_rd.MakeShapeListDrawData(ref lowDrawData, lowPoints, pointShapeStyle4.xcxfr(), !series.m_bUserInteraction, false, colorsLow, pointColoringTarget);
                                            series.qqfxv.Add(lowDrawData);
                                        }
                                        if (pointShapeStyle3 != null)
                                        {
                                            RenderingEngine.DrawData highDrawData = null;
                                            this.m_rd.MakeShapeListDrawData(ref highDrawData, highPoints, pointShapeStyle3.xcxfr(), !series.m_bUserInteraction, false, colorsHigh, pointColoringTarget);
                                            series.qqfxx.Add(highDrawData);
                                        }
                                    }
                                    // The temporary highlight styles are disposed only after
                                    // MakeShapeListDrawData has read them.
                                    if (pointShapeStyle4 != null)
                                    {
                                        pointShapeStyle4.Dispose();
                                    }
                                    if (pointShapeStyle3 != null)
                                    {
                                        pointShapeStyle3.Dispose();
                                    }
                                }
                                else
                                {
                                    // Without highlighting, the series' own styles and the
                                    // unblended pointColors are used directly.
                                    series.qqfem = false;
                                    if (pass == 0)
                                    {
                                        if (pointShapeStyle != null)
                                        {
                                            RenderingEngine.DrawData lowDrawData = null;
                                            this.m_rd.MakeShapeListDrawData(ref lowDrawData, lowPoints, pointShapeStyle.xcxfr(), !series.m_bUserInteraction, false, pointColors, pointColoringTarget);
                                            series.qqfxu[segmentIndex].iuqir(lowDrawData);
                                        }
                                        if (pointShapeStyle2 != null)
                                        {
                                            RenderingEngine.DrawData highDrawData = null;
                                            this.m_rd.MakeShapeListDrawData(ref highDrawData, highPoints, pointShapeStyle2.xcxfr(), !series.m_bUserInteraction, false, pointColors, pointColoringTarget);
                                            series.qqfxw[segmentIndex].iuqir(highDrawData);
                                        }
                                    }
                                    else
                                    {
                                        if (pointShapeStyle != null)
                                        {
                                            RenderingEngine.DrawData lowDrawData = null;
                                            this.m_rd.MakeShapeListDrawData(ref lowDrawData, lowPoints, pointShapeStyle.xcxfr(), !series.m_bUserInteraction, false, pointColors, pointColoringTarget);
                                            series.qqfxv.Add(lowDrawData);
                                        }
                                        if (pointShapeStyle2 != null)
                                        {
                                            RenderingEngine.DrawData highDrawData = null;
                                            this.m_rd.MakeShapeListDrawData(ref highDrawData, highPoints, pointShapeStyle2.xcxfr(), !series.m_bUserInteraction, false, pointColors, pointColoringTarget);
                                            series.qqfxx.Add(highDrawData);
                                        }
                                    }
                                }
                            }
                        }
                        else if (axisX.qqgtn)
                        {
                            // When the point count did not change, qqgci is restored to the value
                            // it had before lgyax.
                            series.qqgci = previousPointPixelX;
                        }
                    }
                }
            }
            else if (axisX.qqgtn)
            {
                // Nothing is rebuilt here. In Scrolling mode the shift is the pixel of the
                // previous VisibleXMin minus the pixel of the new xMin; for example, 100 px
                // against 130 px gives -30. It is added to qqfwj before khrxo rounds it. shiftOnly
                // is set whenever qqgtn holds, whatever the scroll mode.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    pixelShift = (float)axisX.mhwpr(series.m_stat.VisibleXMin, false, null) - (float)axisX.mhwpr(xMin, false, null);
                    series.qqfwj += pixelShift;
                    if (series.m_bScrollModeShiftPixelRounding)
                    {
                        pixelShift = this.khrxo(series, pixelShift);
                    }
                }
                shiftOnly = true;
            }
            // VisibleXMin is saved so that the next call can measure the scroll distance from it
            // in the branch above. qqfyd and qqfye receive the same shift.
            series.m_stat.VisibleXMin = xMin;
            series.qqfyc = shiftOnly;
            series.qqfyd = pixelShift;
            series.qqfye = pixelShift;
        }

        /// <summary>
        /// Does anything only when m_rd exists and dsvbl equals onyan.uodud. On DirectX 11 a
        /// drawing frame is started with true. The current clip rect is saved in dsvhc and clipping
        /// is set to Empty before the layer is prepared. Layer types other than the two checked are
        /// ignored.
        /// </summary>
        internal void khrxf(Views.ViewXY.PersistentSeriesRenderingLayerBase layer)
        {
            if (this.m_rd != null && this.dsvbl == onyan.uodud)
            {
                if (this.m_rd.GetDirectX() == 11)
                {
                    this.m_rd.StartDrawingFrame(true);
                }
                this.dsvhc = this.m_rd.GetClipRect();
                this.m_rd.SetClipRect(Arction.RenderingDefinitions.RectangleRD.Empty);
                if (layer is Views.ViewXY.PersistentSeriesRenderingLayer)
                {
                    this.khrxg((Views.ViewXY.PersistentSeriesRenderingLayer)(object)layer);
                }
                else
                {
                    if (layer is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                    {
                        this.khrxh((Views.ViewXY.PersistentSeriesRenderingIntensityLayer)(object)layer);
                    }
                }
            }
        }

        /// <summary>
        /// The layer texture is recreated through jiwjn when its handle is negative or disposed,
        /// and the method gives up if the device is not valid. The current render target is stored
        /// in qqfki only when qqfki has no live texture, so one already stored is kept. With dsvch
        /// equal to 9 a drawing frame is started after binding.
        /// </summary>
        internal void khrxg(Views.ViewXY.PersistentSeriesRenderingLayer layer)
        {
            if (layer.qqfdx < 0 || this.m_rd.IsTextureDisposed(layer.qqfdx))
            {
                layer.jiwjn();
            }
            if (!this.m_rd.IsValidDevice())
            {
                return;
            }
            if (layer.qqfki < 0 || this.m_rd.IsTextureDisposed(layer.qqfki))
            {
                layer.qqfki = this.m_rd.GetRenderTarget();
            }
            this.m_rd.SetRenderTarget(0, ref layer.qqfdx, false);
            if (this.dsvch == 9)
            {
                this.m_rd.StartDrawingFrame(false);
            }
            bool cleared = false;
            // A pending clear fills the texture with qqfkh. cleared stops the branches below from
            // clearing a second time.
            if (layer.m_bClearPending)
            {
                this.m_rd.Clear(layer.qqfkh, 0f, 0);
                layer.m_bClearPending = false;
                cleared = true;
            }
            // A pending alpha multiply repaints m_oldTexture through an effect loaded with flags
            // 8, passing m_fAlphaFactor. If the effect fails to load, the method returns with the
            // flag still set, so the step is tried again on the next call.
            if (layer.m_bAlphaMultiplyPending)
            {
                if (!cleared)
                {
                    this.m_rd.Clear(layer.qqfkh, 0f, 0);
                }
                int m_iWidth = layer.m_iWidth;
                int m_iHeight = layer.m_iHeight;
                // This copy is always true inside this branch; it decides whether the effect pass
                // is opened and then closed around the texture draw.
                bool m_bAlphaMultiplyPending = layer.m_bAlphaMultiplyPending;
                if (m_bAlphaMultiplyPending)
                {
                    this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect((Arction.RenderingDefinitions.EffectFlags)8, null));
                    if (!this.m_rd.CurrentEffectLoaded())
                    {
                        return;
                    }
                    this.m_rd.CurrentEffectSetTechnique(eexkz.snhnm(43431));
                    this.m_rd.CurrentEffectBegin();
                    this.m_rd.CurrentEffectSetValue(eexkz.snhnm(43477), layer.m_fAlphaFactor);
                    this.m_rd.CurrentEffectCommitChanges();
                    this.m_rd.CurrentEffectBeginPass(0);
                }
                // Render state 27 is turned off only for the texture copy and turned back on
                // afterwards.
                this.m_rd.SetRenderState((Arction.RenderingDefinitions.RenderState)27, false);
                // With dsvch equal to 9 the copy goes to width - 1 and height - 1; for example, an
                // 800 by 600 layer draws to 799, 599 instead of 800, 600.
                if (this.dsvch == 9)
                {
                    this.m_rd.DrawTexture(layer.m_oldTexture, 0, 0, m_iWidth - 1, m_iHeight - 1);
                }
                else
                {
                    this.m_rd.DrawTexture(layer.m_oldTexture, 0, 0, m_iWidth, m_iHeight);
                }
                this.m_rd.SetRenderState((Arction.RenderingDefinitions.RenderState)27, true);
                if (m_bAlphaMultiplyPending)
                {
                    this.m_rd.CurrentEffectEndPass();
                    this.m_rd.CurrentEffectEnd();
                }
                layer.m_bAlphaMultiplyPending = false;
            }
            else if (layer.m_bTextureRecreatingCloneFromOldTexture)
            {
                if (!cleared)
                {
                    this.m_rd.Clear(layer.qqfkh, 0f, 0);
                }
                this.m_rd.SetRenderState((Arction.RenderingDefinitions.RenderState)27, false);
                int m_iWidth2 = layer.m_iWidth;
                int m_iHeight2 = layer.m_iHeight;
                if (this.dsvch == 9)
                {
                    this.m_rd.DrawTexture(layer.m_oldTexture, 0, 0, m_iWidth2 - 1, m_iHeight2 - 1);
                }
                else
                {
                    this.m_rd.DrawTexture(layer.m_oldTexture, 0, 0, m_iWidth2, m_iHeight2);
                }
                this.m_rd.SetRenderState((Arction.RenderingDefinitions.RenderState)27, true);
                layer.m_bTextureRecreatingCloneFromOldTexture = false;
            }
            else
            {
                if (!cleared)
                {
                    this.m_rd.ClearStencil(Arction.RenderingDefinitions.ColorRD.Transparent, 0);
                }
            }
        }

        /// <summary>
        /// When the main texture qqfdx is missing or disposed, the layer is cleared with qqfke
        /// switched off around the call and set back to true afterwards.
        /// </summary>
        internal void khrxh(Views.ViewXY.PersistentSeriesRenderingIntensityLayer layer)
        {
            if (layer.qqfdx < 0 || this.m_rd.IsTextureDisposed(layer.qqfdx))
            {
                layer.qqfke = false;
                layer.Clear();
                layer.qqfke = true;
            }
            // A live qqfkc whose size no longer matches dsuza by dsuyz is released through xcxem,
            // and the next check recreates it at the current size.
            if (0 <= layer.qqfkc && !this.m_rd.IsTextureDisposed(layer.qqfkc) && !this.m_rd.TextureSizeMatch(layer.qqfkc, this.dsuza, this.dsuyz))
            {
                this.xcxem(ref layer.qqfkc);
            }
            if (layer.qqfkc == -1 || this.m_rd.IsTextureDisposed(layer.qqfkc))
            {
                layer.qqfkc = this.m_rd.CreateRenderTargetTexture(this.dsuza, this.dsuyz);
            }
            // The current render target is stored in qqfki only when qqfki is -1 or disposed.
            if (layer.qqfki == -1 || this.m_rd.IsTextureDisposed(layer.qqfki))
            {
                layer.qqfki = this.m_rd.GetRenderTarget();
            }
            this.m_rd.SetRenderTarget(0, ref layer.qqfkc, false);
            // Records whether a drawing frame is started here, which happens only when dsvch is 9.
            layer.m_bUseBeginSceneEndScene = this.dsvch == 9;
            if (layer.m_bUseBeginSceneEndScene)
            {
                this.m_rd.StartDrawingFrame(false);
            }
            // Unlike khrxg, this layer's render target is cleared with qqfkh on every call.
            this.m_rd.Clear(layer.qqfkh, 0f, 0);
        }
    }
}
