/*
 * Draws a list of high-low series against one X axis into one of two draw targets, chosen by
 * drawTarget. A first pass over the series refreshes each palette's xmicd list where needed. If
 * any series uses a non-empty palette, that pass also loads a single point-palette effect sized to
 * the largest palette, or returns early when it cannot be loaded. The main pass handles each
 * visible or forced series that has a usable Y axis. For such a series it sets a clip rectangle
 * from the target bounds, the stack segment and the scale-break segment, then draws the high fill,
 * the low fill, the high and low limit lines and the points, using stencil operations for XY
 * trimming. Target 0 reads per-series cached draw data picked by veldb() and shifted or combined
 * by scroll mode, while the other target combines whole lists and appends the result back to them.
 * Each drawn series ends with a call to csmgg, and the antialias state and clip rectangle are
 * restored after the loop.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// rangeMin and rangeMax are passed on to csmbz to build trim data and to csmgg after each
        /// series. forceDraw makes hidden series draw too and, with stencil drawing, can swap in an
        /// auxiliary depth-stencil surface. pageCount above 1 is one of the conditions that lets
        /// the low limit line use a vertex buffer in non-scrolling modes.
        /// </summary>
        private void csmez(IList<HighLowSeriesBase> seriesList, int drawTarget, AxisX xAxis, double rangeMin, double rangeMax, bool forceDraw, int pageCount)
        {
            // The steps below switch antialiasing per fill, line and point style, so the caller's
            // setting is captured here and put back at the end.
            bool antiAliasWasActive = m_rd.AntiAliasActive();
            RectangleRD bounds;
            // Target 0 takes its bounds from xAxis.xmjoj and any other target from xAxis.xmjok.
            // That rectangle is the default clip for every series and is also the clip restored
            // after the loop.
            if (drawTarget == 0)
            {
                bounds = xAxis.xmjoj; // Bounds.
            }
            else
            {
                bounds = xAxis.xmjok; // Bounds.
            }

            // Holds the largest xmicd count over all series, including series that do not use
            // their palette, so one loaded effect can serve every palette series. For example,
            // palettes with 3 and 7 entries give 7.
            int maxPaletteSteps = 0;
            bool anyPalette = false;
            foreach (var series in seriesList)
            {
                // A palette whose m_listSteps is null counts as having zero steps here and in the
                // later palette checks.
                int stepCount = (series.m_palette.m_listSteps != null) ? series.m_palette.m_listSteps.Count : 0;
                // xmicd is rebuilt by kjwon when it does not exist yet or when its count no longer
                // matches the step count, for example after steps were added to the palette.
                if (series.m_palette.xmicd == null || stepCount != series.m_palette.xmicd.Count)
                {
                    series.m_palette.kjwon();
                }
                if (maxPaletteSteps < series.m_palette.xmicd.Count)
                {
                    maxPaletteSteps = series.m_palette.xmicd.Count;
                }
                // Only a series that has m_bUsePalette set, a non-null palette and at least one
                // step turns the palette effect on.
                anyPalette |= series.m_bUsePalette && series.m_palette != null && stepCount > 0;
            }
            // The effect is loaded once, before the series loop. Per-series palette values are
            // applied later through csmew, just before each palette series' fills.
            if (anyPalette)
            {
                // Load effect.
                m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.PointPalette, new int[] { maxPaletteSteps }));
                // When the effect fails to load, nothing is drawn at all. The antialias and clip
                // restore at the end of the method is skipped as well.
                if (!m_rd.CurrentEffectLoaded())
                {
                    return;
                }
                // The technique name is produced by ryehn.relyo from a fixed argument.
                m_rd.CurrentEffectSetTechnique(ryehn.relyo(32261));
            }

            // Layered is the fallback when the view has no axis layout object. This layout matters
            // below, both for choosing the Y axis index and for the segment clipping.
            var yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // The main pass is a sequence of steps per series: clip, palette begin, fills, palette
            // end, lines, points, trim disposal and then csmgg.
            foreach (var series in seriesList)
            {
                if (series != null)
                {
                    // yspxo runs for every non-null series, even one that will be skipped as
                    // hidden.
                    series.yspxo(m_viewXY);
                }

                // forceDraw draws series whose m_bVisible is false.
                if (series.m_bVisible || forceDraw)
                {
                    // A series is handled only when xmiar is set and xmixa is false. Other series
                    // get no drawing and no csmgg call.
                    if (series.xmiar != null && !series.xmixa) // YAxis defined
                    {
                        // When eyyjs reports false for the view, yspxo is run again before the
                        // axis checks.
                        if (!series.eyyjs(m_viewXY))
                        {
                            series.yspxo(m_viewXY);
                        }

                        // Exceptions: either axis is invalid
                        if (!m_viewXY.bkizp(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(32278), false);
                        }
                        if (!m_viewXY.bkizq(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(32458), false);
                        }

                        // The result is -1 when the view has no Y axis list or when xmiar is not
                        // in that list.
                        int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.xmiar) : -1;
                        // In the Layered layout the index is forced to 0, so a series is drawn
                        // even if IndexOf returned -1. In Stacked or Segmented layout a -1 skips
                        // the series.
                        if (yAxesLayout == YAxesLayout.Layered) // Series can only use first Y Axis
                        {
                            yAxisIndex = 0;
                        }

                        if (yAxisIndex >= 0)
                        {
                            // The fill uses the series' m_bAntialias flag. Each limit line
                            // antialiases only when its style is LineAntialias.Normal, and the low
                            // line counts as not antialiased when m_lineStyleLow is null.
                            bool fillAntialias = series.m_bAntialias;
                            bool lineAntialias = series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                            bool lowLineAntialias = false;
                            if (series.m_lineStyleLow != null)
                            {
                                lowLineAntialias = series.m_lineStyleLow.m_enumAntiAliasing == LineAntialias.Normal;
                            }

                            // The changed-points flag is cleared only for the target being drawn
                            // now, so the other target's flag is left as it was.
                            series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawTarget] = false;

                            // Check if series is normally scrolling.
                            bool scrollingNormally = series.xmite;

                            // Prepare clipping rectangle for series.
                            float segmentTop, segmentHeight;
                            // segmentTop and segmentHeight serve two uses: the stack-segment clip
                            // here and the trim data built by csmbz.
                            series.xmiar.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            var clipRect = bounds;
                            // Limiting to the segment only has an effect in Stacked or Segmented
                            // layout. The segment rectangle is intersected with the bounds so the
                            // clip never grows past them.
                            if (series.m_bLimitYToStackSegment)
                            {
                                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                {
                                    var segmentRect = new RectangleRD(bounds.Left, segmentTop, bounds.Width, segmentHeight);
                                    segmentRect.Intersect(bounds);
                                    clipRect = segmentRect;
                                }
                            }
                            // This applies only to target 0, when fpfks is true for the target and
                            // xmjol is a valid index into xmjoo.ywtpk. The clip then becomes that
                            // entry's cunxg rectangle and replaces any stack-segment clip chosen
                            // above.
                            if (drawTarget == 0 && xAxis.fpfks(drawTarget) && 0 <= xAxis.xmjol && xAxis.xmjol < xAxis.xmjoo.ywtpk.Count)
                            {
                                var scaleBreakSegment = xAxis.xmjoo.ywtpk[xAxis.xmjol];
                                var segmentBounds = scaleBreakSegment.cunxg;
                                // A continuous series reaches into the following gap. For example,
                                // a segment with X 100 and Width 200 and a gap of 10 becomes Width
                                // 210, and on a reversed axis X moves to 90, so the extra width
                                // lies on the left.
                                if (series.m_bContinuousOverScaleBreak && 0 <= scaleBreakSegment.cunxf)
                                {
                                    float gap = (float)xAxis.xmjpa[scaleBreakSegment.cunxf].m_dGap;

                                    segmentBounds.Width += gap;
                                    if (xAxis.m_bReversed)
                                    {
                                        segmentBounds.X -= gap;
                                    }
                                }
                                else if (xAxis.m_bReversed)
                                {//Skip  the bottom line
                                    // On a reversed axis without continuation, half a pixel is
                                    // taken off the width.
                                    segmentBounds.Width -= 0.5f;
                                }
                                // After the intersection, a segment narrower than one pixel, for
                                // example 0.6, skips the series. The skip happens before the
                                // palette effect is begun, so the effect is not left open, and
                                // csmgg is not called for that series.
                                segmentBounds.Intersect(bounds);
                                // Only this series is skipped; the series after it in the list
                                // are still drawn.
                                if (segmentBounds.Width < 1.0f)
                                {
                                    // Nothing visible
                                    continue;
                                }
                                clipRect = segmentBounds;
                            }
                            // The renderer's clip is set per series. The last series leaves its
                            // clip in place until the restore after the loop.
                            m_rd.SetClipRect(clipRect);

                            // Select palette
                            if (series.m_bUsePalette && series.m_palette != null)
                            {
                                // The palette effect begins before the split between draw targets
                                // and is ended after the two fills in both branches. The limit
                                // lines and points are therefore drawn outside the effect pass.
                                if (((series.m_palette.m_listSteps != null) ? series.m_palette.m_listSteps.Count : 0) > 0)
                                {
                                    // csmew receives the series' Y axis together with its palette.
                                    csmew(series.xmiar, series.m_palette);
                                    m_rd.CurrentEffectBegin();
                                    m_rd.CurrentEffectBeginPass(0);
                                }
                            }

                            // Target 0 draws from per-series lists of cached draw data, indexed by
                            // dataIndex.
                            if (drawTarget == 0)
                            {
                                DrawData drawData = null;
                                
                                // dataIndex selects the entry in xmiso, xmisq, xmisk, xmism, xmisw
                                // and xmisy that is drawn this time.
                                int dataIndex = series.veldb();

                                // In Scrolling mode the high fill is always produced, either
                                // shifted by xmitf or combined with xmitf. In other modes it is
                                // combined only if the entry has data, and otherwise drawData
                                // stays null and the fill is skipped.
                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                {
                                    if (scrollingNormally)
                                    {
                                        drawData = m_rd.ShiftDataX(series.xmiso[dataIndex].qbhsz, series.xmitf);
                                    }
                                    else
                                    {
                                        drawData = m_rd.CombineDrawData(series.xmiso[dataIndex].qbhsz, series.xmitf, true);
                                    }
                                }
                                else if (series.xmiso[dataIndex].qbhsz.Count > 0)
                                {
                                    drawData = m_rd.CombineDrawData(series.xmiso[dataIndex].qbhsz, false, true);
                                }

                                DrawData trimData = null;
                                // Trim data exists only when xmiym is set. Otherwise xmiyn is
                                // cleared, which turns off every trim stencil step below for this
                                // series.
                                if (series.xmiym != null)
                                {
                                    trimData = csmbz(series, rangeMin, rangeMax, segmentTop, segmentHeight);
                                }
                                else
                                {
                                    series.xmiyn = null;
                                }

                                // useStencil covers both xmitj and xmiti. When neither is set,
                                // fills are drawn directly and the trim data is not applied to
                                // them.
                                bool useStencil = series.xmitj || series.xmiti;

                                // Fill series.
                                if (drawData != null)
                                {
                                    // axnrw writes the newly combined data back into the cached
                                    // entry, so the next frame starts from it.
                                    series.xmiso[dataIndex].axnrw(drawData);//Store current data in the memory

                                    m_rd.EnableAntiAlias(fillAntialias);
                                    object depthStencilSurface = null;
                                    // With stencil, the fill shape is first written to the
                                    // stencil, the trim area is then removed from it, and csmgz
                                    // draws the high fill (false) through what remains.
                                    if (!useStencil)
                                    {
                                        // Plot data without XY Trim over ruler stating
                                        m_rd.DrawWithDrawData(drawData);
                                    }
                                    else
                                    {
                                        // Plot data with angular/stepwise XY trim over ruler stating
                                        if (forceDraw && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            // When forceDraw is set and the renderer needs a
                                            // depth-stencil surface for render-target textures,
                                            // the current surface is saved and an auxiliary one is
                                            // enabled. The saved surface is put back after csmgz
                                            // and then disposed.
                                            depthStencilSurface = m_rd.GetDepthStencilSurface();
                                            m_rd.EnableAuxDepthStencilSurface();
                                        }
                                        // The stencil is cleared before each shape is written into
                                        // it, so fills of earlier series or passes do not leak
                                        // into this one.
                                        m_rd.ClearStencil(rdxmq, 0);
                                        m_rd.DrawDataAsStencil(drawData);
                                        if (trimData != null)
                                        {
                                            m_rd.ClearDataFromStencil(trimData);
                                        }
                                        // The false argument selects the high fill here. The
                                        // low-fill block below passes true.
                                        csmgz(series, false);
                                        if (forceDraw && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            m_rd.SetDepthStencilSurface(depthStencilSurface);
                                        }
                                        if (depthStencilSurface != null) { m_rd.DisposeSurface(depthStencilSurface); }
                                    }

                                    drawData = null;
                                }
                                // The stencil is turned off between the high and low fills. The
                                // low fill then rebuilds it from its own shape.
                                if (useStencil)
                                {
                                    m_rd.DisableStencil();
                                }

                                // Fill series - low
                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && 0 < series.xmisq.Count)
                                {
                                    // In Scrolling mode the low fill is always combined with xmitf
                                    // and never shifted, unlike the high fill. Both branches check
                                    // only that xmisq is non-empty before indexing with dataIndex.
                                    drawData = m_rd.CombineDrawData(series.xmisq[dataIndex].qbhsz, series.xmitf, true);
                                }
                                else if (series.xmisq.Count > 0)
                                {
                                    drawData = m_rd.CombineDrawData(series.xmisq[dataIndex].qbhsz, false, true);
                                }
                                if (drawData != null)
                                {
                                    // The combined low-fill data replaces the cached entry, the
                                    // same way as for the high fill.
                                    series.xmisq[dataIndex].axnrw(drawData);//Store current data in the memory

                                    m_rd.EnableAntiAlias(fillAntialias);
                                    object depthStencilSurface = null;
                                    // The stencil sequence matches the high fill's, with csmgz
                                    // given true for the low fill. The depth-stencil surface is
                                    // swapped and restored under the same forceDraw condition.
                                    if (!useStencil)
                                    {
                                        // Plot data without XY Trim over ruler stating
                                        m_rd.DrawWithDrawData(drawData);
                                    }
                                    else
                                    {
                                        // Plot data with angular/stepwise XY trim over ruler stating
                                        if (forceDraw && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            depthStencilSurface = m_rd.GetDepthStencilSurface();
                                            m_rd.EnableAuxDepthStencilSurface();
                                        }
                                        m_rd.ClearStencil(rdxmq, 0);
                                        m_rd.DrawDataAsStencil(drawData);
                                        if (trimData != null)
                                        {
                                            m_rd.ClearDataFromStencil(trimData);
                                        }
                                        csmgz(series, true);
                                        if (forceDraw && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                                        {
                                            m_rd.SetDepthStencilSurface(depthStencilSurface);
                                        }
                                        if (depthStencilSurface != null) { m_rd.DisposeSurface(depthStencilSurface); }
                                    }

                                    drawData = null;
                                }

                                // Unselect palette
                                if (series.m_bUsePalette && series.m_palette != null)
                                {
                                    // The same palette condition used at the begin step decides
                                    // the end, so a begun effect pass is always ended here.
                                    if (((series.m_palette.m_listSteps != null) ? series.m_palette.m_listSteps.Count : 0) > 0)
                                    {
                                        m_rd.CurrentEffectEndPass();
                                        m_rd.CurrentEffectEnd();
                                    }
                                }

                                // Limits lines
                                if (useStencil)
                                {
                                    m_rd.DisableStencil();
                                }
                                // Limit lines are drawn when the high line is visible and its
                                // entry has data, or when the low line is visible and its entry
                                // has data.
                                if ((series.m_bLineVisible && 0 < series.xmism.Count && 0 < series.xmism[dataIndex].qbhsz.Count) ||
                                    (series.m_bLineVisibleLow && 0 < series.xmisk.Count && 0 < series.xmisk[dataIndex].qbhsz.Count))
                                {
                                    // In Scrolling mode the low line is drawn first and then the
                                    // high line. The trim stencil built before the low line stays
                                    // active for both.
                                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                    {
                                        // Scrolling - low
                                        if (0 < series.xmisk.Count)
                                        {
                                            if (scrollingNormally)
                                            {
                                                // Normal scrolling shifts the cached low line by
                                                // xmitf. Otherwise the low line is combined with
                                                // xmitf.
                                                drawData = m_rd.ShiftDataX(series.xmisk[dataIndex].qbhsz, series.xmitf);//Shifting direction
                                            }
                                            else
                                            {
                                                drawData = m_rd.CombineDrawData(series.xmisk[dataIndex].qbhsz, series.xmitf, true);
                                            }
                                            // For trimming, the stencil is rebuilt from rdxqx and
                                            // then the trim area is removed from it. The stencil
                                            // is disabled only after the high line.
                                            if (trimData != null)
                                            {
                                                // XY Trim
                                                m_rd.ClearStencil(rdxmq, 0);
                                                m_rd.DrawDataAsStencil(rdxqx);
                                                m_rd.ClearDataFromStencil(trimData);
                                            }
                                            if (drawData != null)
                                            {
                                                // The cached entry is updated before drawing, so
                                                // later frames shift from the newest data.
                                                series.xmisk[dataIndex].axnrw(drawData);//Store current data in the memory

                                                // The low line uses the antialias setting from
                                                // m_lineStyleLow, which is false when that style is
                                                // null.
                                                m_rd.EnableAntiAlias(lowLineAntialias);
                                                m_rd.DrawWithDrawData(drawData);
                                                drawData = null;
                                            }
                                        }

                                        // Scrolling - high
                                        if (0 < series.xmism.Count)
                                        {
                                            if (scrollingNormally)
                                            {
                                                // The high line follows the same shift-or-combine
                                                // choice as the low line, also using xmitf.
                                                drawData = m_rd.ShiftDataX(series.xmism[dataIndex].qbhsz, series.xmitf);//Shifting direction
                                            }
                                            else
                                            {
                                                drawData = m_rd.CombineDrawData(series.xmism[dataIndex].qbhsz, series.xmitf, true);
                                            }
                                            if (drawData != null)
                                            {
                                                series.xmism[dataIndex].axnrw(drawData);//Store current data in the memory

                                                // The high line uses the antialias setting of the
                                                // main line style.
                                                m_rd.EnableAntiAlias(lineAntialias);
                                                m_rd.DrawWithDrawData(drawData);
                                            }
                                        }

                                        // End
                                        if (trimData != null)
                                        {
                                            m_rd.DisableStencil();
                                        }
                                    }
                                    else
                                    {
                                        // Non-scrolling
                                        bool useVertexBuffer = (series.m_lineStyle.m_enumPattern == LinePattern.Solid && xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping && pageCount > 1);
                                        // For many points series, vertex buffer is used.
                                        // Low line
                                        DrawData lineData = null;//Used for vertex buffers

                                        // The combined data is stored back with axnrw. The value
                                        // actually drawn, lineData, is the first entry of qbhsz
                                        // after that store.
                                        if (series.xmisk != null && 0 < series.xmisk.Count && 0 < series.xmisk[dataIndex].qbhsz.Count)
                                        {
                                            drawData = m_rd.CombineDrawData(series.xmisk[dataIndex].qbhsz, false, true);
                                            if (drawData != null)
                                            {
                                                series.xmisk[dataIndex].axnrw(drawData);//Store current data in the memory
                                            }
                                            lineData = series.xmisk[dataIndex].qbhsz[0];
                                        }

                                        // A line too big for a vertex buffer releases any existing
                                        // xmiss buffer.
                                        if (useVertexBuffer && lineData != null)
                                        {
                                            // Check the buffer is not outside bounds
                                            if (m_rd.IsDrawDataTooBigForVertexBuffer(lineData))
                                            {
                                                useVertexBuffer = false; // Not in use.

                                                if (series.xmiss != null)
                                                {
                                                    // Not used anymore.
                                                    m_rd.DisposeVertexBuffer(ref series.xmiss);
                                                    series.xmiss = null;
                                                }
                                            }

                                            // When the entry has data,
                                            // StoreVertexBufferDataFromVertices is called with
                                            // xmiss for reuse. useVertexBuffer then simply follows
                                            // whether a buffer came back, and xmiva is written as
                                            // an out value.
                                            if (0 < series.xmisk[dataIndex].qbhsz.Count)
                                            {
                                                series.xmiss = m_rd.StoreVertexBufferDataFromVertices(series.xmiss, lineData, true, out series.xmiva);
                                                useVertexBuffer = series.xmiss != null;
                                            }
                                        }

                                        // The trim stencil is built once here and stays active for
                                        // both the low and high lines, until it is disabled at the
                                        // end of this branch.
                                        if (trimData != null)
                                        {
                                            // XY Trim
                                            m_rd.ClearStencil(rdxmq, 0);
                                            m_rd.DrawDataAsStencil(rdxqx);
                                            m_rd.ClearDataFromStencil(trimData);
                                        }
                                        // With a buffer, the low line is drawn from xmiss using
                                        // xmiva. Otherwise it is drawn straight from lineData.
                                        if (lineData != null)
                                        {
                                            m_rd.EnableAntiAlias(lowLineAntialias);
                                            if (useVertexBuffer)
                                            {
                                                m_rd.DrawWithVertexBufferData(series.xmiss, lineData, series.xmiva);
                                            }
                                            else
                                            {
                                                m_rd.DrawWithDrawData(lineData);
                                            }
                                        }

                                        // Both locals are cleared so that the high line cannot
                                        // draw the low line's data when its own entry is empty.
                                        drawData = null;
                                        lineData = null;
                                        // Unlike the low line, the high line checks dataIndex
                                        // against the list count before indexing.
                                        if (dataIndex < series.xmism.Count && 0 < series.xmism[dataIndex].qbhsz.Count)
                                        {
                                            // High line
                                            drawData = m_rd.CombineDrawData(series.xmism[dataIndex].qbhsz, false, true);
                                            if (drawData != null)
                                            {
                                                series.xmism[dataIndex].axnrw(drawData);//Store current data in the memory
                                            }
                                        }
                                        if (dataIndex < series.xmism.Count && 0 < series.xmism[dataIndex].qbhsz.Count)
                                        {
                                            lineData = series.xmism[dataIndex].qbhsz[0];
                                        }
                                        // The high line starts out wanting a vertex buffer
                                        // whatever the scroll mode, pattern or pageCount. The
                                        // too-big check that follows can release xmist.
                                        useVertexBuffer = true;
                                        if (m_rd.IsDrawDataTooBigForVertexBuffer(lineData))
                                        {
                                            useVertexBuffer = false; // Not in use.

                                            if (series.xmist != null)
                                            {
                                                // Not used anymore.
                                                m_rd.DisposeVertexBuffer(ref series.xmist);
                                                series.xmist = null;
                                            }
                                        }
                                        if (dataIndex < series.xmism.Count && 0 < series.xmism[dataIndex].qbhsz.Count)
                                        {
                                            // xmiva is also written by the low line's call, so
                                            // after this call it holds the high line's value.
                                            series.xmist = m_rd.StoreVertexBufferDataFromVertices(series.xmist, lineData, true, out series.xmiva);
                                            useVertexBuffer = series.xmist != null;
                                        }
                                        // Drawing goes through xmist when a buffer exists and
                                        // falls back to plain draw data otherwise.
                                        if (lineData != null)
                                        {
                                            m_rd.EnableAntiAlias(lineAntialias);
                                            if (useVertexBuffer)
                                            {
                                                m_rd.DrawWithVertexBufferData(series.xmist, lineData, series.xmiva);
                                            }
                                            else
                                            {
                                                m_rd.DrawWithDrawData(lineData);
                                            }
                                        }

                                        // End
                                        if (trimData != null)
                                        {
                                            // This ends the trim stencil that was built before the
                                            // low line in the non-scrolling branch.
                                            m_rd.DisableStencil();
                                        }
                                    }
                                }

                                // Plot points.
                                if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                                {
                                    // Points have their own cached lists: xmisw holds low points
                                    // and xmisy holds high points. In Scrolling mode they shift or
                                    // combine with xmitg rather than the xmitf used by the fills
                                    // and lines.
                                    DrawData lowPoints = null;
                                    DrawData highPoints = null;
                                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                    {
                                        if (scrollingNormally)
                                        {
                                            if (series.m_bPointsVisibleLow && 0 < series.xmisw.Count)
                                            {
                                                lowPoints = m_rd.ShiftDataX(series.xmisw[dataIndex].qbhsz, series.xmitg);
                                            }
                                            if (series.m_bPointsVisibleHigh && 0 < series.xmisy.Count)
                                            {
                                                highPoints = m_rd.ShiftDataX(series.xmisy[dataIndex].qbhsz, series.xmitg);
                                            }
                                        }
                                        else
                                        {
                                            if (series.m_bPointsVisibleLow && 0 < series.xmisw.Count)
                                            {
                                                lowPoints = m_rd.CombineDrawData(series.xmisw[dataIndex].qbhsz, series.xmitg, true);
                                            }
                                            if (series.m_bPointsVisibleHigh && 0 < series.xmisy.Count)
                                            {
                                                highPoints = m_rd.CombineDrawData(series.xmisy[dataIndex].qbhsz, series.xmitg, true);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Outside Scrolling mode, each point list is combined only
                                        // when its side is visible and the list has entries.
                                        // Otherwise it stays null and is not drawn.
                                        if (series.m_bPointsVisibleLow && 0 < series.xmisw.Count)
                                        {
                                            lowPoints = m_rd.CombineDrawData(series.xmisw[dataIndex].qbhsz, false, true);
                                        }
                                        if (series.m_bPointsVisibleHigh && 0 < series.xmisy.Count)
                                        {
                                            highPoints = m_rd.CombineDrawData(series.xmisy[dataIndex].qbhsz, false, true);
                                        }
                                    }

                                    // Low points
                                    if (series.m_pointStyleLow != null)
                                    {
                                        // When m_pointStyleLow is null, the antialias state left
                                        // by the previous step carries over to the low points.
                                        m_rd.EnableAntiAlias(series.m_pointStyleLow.m_bAntialiasing);
                                    }
                                    // The trim stencil is rebuilt here and stays active for both
                                    // point sets until it is disabled at the end of this block.
                                    if (trimData != null)
                                    {
                                        // XY Trim
                                        m_rd.ClearStencil(rdxmq, 0);
                                        m_rd.DrawDataAsStencil(rdxqx);
                                        m_rd.ClearDataFromStencil(trimData);
                                    }
                                    if (lowPoints != null)
                                    {
                                        // The combined low points replace the cached entry before
                                        // drawing.
                                        series.xmisw[dataIndex].axnrw(lowPoints); // Keep data in memory

                                        m_rd.DrawWithDrawData(lowPoints);
                                    }

                                    // High points
                                    if (series.m_pointStyleHigh != null)
                                    {
                                        // High points take antialiasing from m_pointStyleHigh.
                                        // When that style is null they fall back to m_pointStyle,
                                        // and when both are null the previous setting stays.
                                        m_rd.EnableAntiAlias(series.m_pointStyleHigh.m_bAntialiasing);
                                    }
                                    else if (series.m_pointStyle != null)
                                    {
                                        m_rd.EnableAntiAlias(series.m_pointStyle.m_bAntialiasing);
                                    }
                                    if (highPoints != null)
                                    {
                                        // The combined high points replace the cached entry before
                                        // drawing.
                                        series.xmisy[dataIndex].axnrw(highPoints); // Keep data in memory

                                        m_rd.DrawWithDrawData(highPoints);
                                    }

                                    // End
                                    if (trimData != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                } // of plot points

                                // The trim data built for this series is released after its last
                                // use in target 0.
                                DrawData.Dispose(trimData);
                            } // of drawTarget==0
                            else
                            {
                                // The other target builds trim data in the same way, from the same
                                // range and segment values.
                                DrawData trimData = null;
                                if (series.xmiym != null)
                                {
                                    trimData = csmbz(series, rangeMin, rangeMax, segmentTop, segmentHeight);
                                }
                                else
                                {
                                    series.xmiyn = null;
                                }
                                
                                // Here whole lists are combined, without dataIndex or scroll
                                // handling, and each result is appended to its source list. The
                                // fills always go through the stencil, with no depth-stencil
                                // surface swap.
                                DrawData drawData = null;

                                // Fill series.
                                drawData = m_rd.CombineDrawData(series.xmisp, false, true);
                                if (drawData != null)
                                {
                                    series.xmisp.Add(drawData);
                                    m_rd.EnableAntiAlias(fillAntialias);
                                    m_rd.ClearStencil(rdxmq, 0);
                                    m_rd.DrawDataAsStencil(drawData);
                                    if (trimData != null)
                                    {
                                        m_rd.ClearDataFromStencil(trimData);
                                    }
                                    csmgz(series, false);
                                }

                                // Fill series - low
                                drawData = m_rd.CombineDrawData(series.xmisr, false, true);
                                // The low fill comes from xmisr and is drawn by csmgz with true,
                                // after the high fill from xmisp.
                                if (drawData != null)
                                {
                                    series.xmisr.Add(drawData);
                                    m_rd.EnableAntiAlias(fillAntialias);
                                    m_rd.ClearStencil(rdxmq, 0);
                                    m_rd.DrawDataAsStencil(drawData);
                                    if (trimData != null)
                                    {
                                        m_rd.ClearDataFromStencil(trimData);
                                    }
                                    csmgz(series, true);
                                }

                                // Unselect palette
                                if (series.m_bUsePalette && series.m_palette != null)
                                {
                                    // This ends the palette effect pass begun before the split
                                    // between draw targets.
                                    if (((series.m_palette.m_listSteps != null) ? series.m_palette.m_listSteps.Count : 0) > 0)
                                    {
                                        m_rd.CurrentEffectEndPass();
                                        m_rd.CurrentEffectEnd();
                                    }
                                }


                                // Limits lines
                                m_rd.DisableStencil();
                                // The block runs when either line is visible with a non-empty
                                // list. Inside it, the low list xmisl is drawn first, then the
                                // high list xmisn, and each combined result is appended to its
                                // list.
                                if ((series.m_bLineVisible && 0 < series.xmisn.Count) ||
                                    (series.m_bLineVisibleLow && 0 < series.xmisl.Count))
                                {
                                    // Low and High polylines
                                    // Create polyline
                                    drawData = m_rd.CombineDrawData(series.xmisl, false, true);
                                    // The trim stencil is built from rdxqx minus the trim data and
                                    // covers both lines until it is disabled below.
                                    if (trimData != null)
                                    {
                                        // XY Trim
                                        m_rd.ClearStencil(rdxmq, 0);
                                        m_rd.DrawDataAsStencil(rdxqx);
                                        m_rd.ClearDataFromStencil(trimData);
                                    }
                                    if (drawData != null)
                                    {
                                        series.xmisl.Add(drawData);
                                        // The low polyline uses the low line style's antialias
                                        // flag, and the high polyline that follows uses the main
                                        // style's flag.
                                        m_rd.EnableAntiAlias(lowLineAntialias);
                                        m_rd.DrawWithDrawData(drawData);
                                    }
                                    // Create polyline
                                    drawData = m_rd.CombineDrawData(series.xmisn, false, true);
                                    if (drawData != null)
                                    {
                                        series.xmisn.Add(drawData);
                                        m_rd.EnableAntiAlias(lineAntialias);
                                        m_rd.DrawWithDrawData(drawData);
                                    }
                                    if (trimData != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }

                                // Plot points.
                                if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                                {
                                    // The points share one trim stencil, which is disabled after
                                    // the high points.
                                    if (trimData != null)
                                    {
                                        // XY Trim
                                        m_rd.ClearStencil(rdxmq, 0);
                                        m_rd.DrawDataAsStencil(rdxqx);
                                        m_rd.ClearDataFromStencil(trimData);
                                    }
                                    // Low points
                                    drawData = m_rd.CombineDrawData(series.xmisx, false, true);
                                    if (drawData != null)
                                    {
                                        // Low points come from xmisx and high points from xmisz.
                                        // Each combined result is appended to its list and drawn
                                        // with its own point style's antialias flag.
                                        series.xmisx.Add(drawData);
                                        m_rd.EnableAntiAlias(series.m_pointStyleLow.m_bAntialiasing);
                                        m_rd.DrawWithDrawData(drawData);
                                    }
                                    // High points
                                    DrawData highPointData = m_rd.CombineDrawData(series.xmisz, false, true);
                                    if (highPointData != null)
                                    {
                                        series.xmisz.Add(highPointData);
                                        m_rd.EnableAntiAlias(series.m_pointStyleHigh.m_bAntialiasing);
                                        m_rd.DrawWithDrawData(highPointData);
                                    }
                                    if (trimData != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                } // of plot points

                                // The trim data for this target is released once both points and
                                // lines have used it.
                                DrawData.Dispose(trimData);
                            } // of drawTarget!=0

                            // csmgg runs after either target's drawing and receives the range,
                            // series, target and page count. It is reached only by series that
                            // passed the axis index test and were not skipped by the scale-break
                            // width check.
                            csmgg(rangeMin, rangeMax, series, drawTarget, pageCount);
                        }
                    }
                }
            } // Series loop.

            // Restore default AA settings.
            m_rd.EnableAntiAlias(antiAliasWasActive);
            // Restore clipping rectangle.
            m_rd.SetClipRect(bounds);
        }
    }
}
