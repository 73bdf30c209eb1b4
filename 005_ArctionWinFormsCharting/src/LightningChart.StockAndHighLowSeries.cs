/*
 * Draws stock series and high-low series that belong to one X axis in the XY view. khrxc resolves
 * a stock series' X axis from its assigned index and returns early if the series is hidden, bound
 * to another axis, has a zero qqgdv, or is flagged by qqgby. After validating the axis bindings it
 * hands the drawing to khrxt. khrxd loads one palette effect sized for the largest palette in the
 * list, then for each series picks a clip rectangle, draws the two fill parts through the stencil,
 * and draws low and high lines and points. Pass 0 reads per-data-index cached lists and applies
 * scrolling shifts, other passes read flat lists, and khryk runs last for every series that was
 * drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Markers;
using Arction.WinForms.Charting.Tools;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.View2D;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.View3D.AxisPrimitives;
using Arction.WinForms.Charting.Views.View3D.InternalPrimitives;
using Arction.WinForms.Charting.Views.View3D.Series;
using Arction.WinForms.Charting.Views.ViewPie;
using Arction.WinForms.Charting.Views.ViewPie.InternalPrimitives;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Views.ViewXY.Axes;
using Arction.WinForms.Charting.Views.ViewXY.Series;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.LowLevel;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Legends;
using Arction.WinForms.Charting.Palettes;
using Arction.WinForms.Charting.Drawing;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Animations;

namespace Arction.WinForms.Charting
{
    #region LightningChart

    /**
    * <summary>
    * <para>
    *   Chart control.
    * </para>
    * </summary>
    */
    public sealed partial class LightningChart 
        : System.Windows.Forms.UserControl, IDisposable, IChartNode, IChartNodeInt
    {
        #region Render to part

        /// <summary>
        /// Draws a single stock series for the given axis and pass; the drawing itself is done by
        /// khrxt, which is the only callee here that receives xOffset.
        /// </summary>
        private void khrxc(StockSeries stockSeries, int pass, AxisX axisX, double xMin, double xMax, double xOffset, int pageCount)
        {
            // When qqhfh reports false for this view, ylogk runs with the same view before any
            // axis lookup, so the checks below see state tied to m_viewXY.
            if (!stockSeries.qqhfh(this.m_viewXY))
            {
                stockSeries.ylogk(this.m_viewXY);
            }
            // The X axis is resolved only while qqffl is null and m_iAssignXAxisIndex lies inside
            // m_listXAxes; with three axes, index 2 resolves and index 3 or -1 does not. An
            // unresolved qqffl stays null and fails the identity test below.
            if (stockSeries.qqffl == null)
            {
                if (stockSeries.m_iAssignXAxisIndex >= 0)
                {
                    if (stockSeries.m_iAssignXAxisIndex < (this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes.Count : 0))
                    {
                        stockSeries.qqffl = this.m_viewXY.m_listXAxes[stockSeries.m_iAssignXAxisIndex];
                    }
                }
            }
            // Compares references through object casts, so a series attached to a different X
            // axis, or with none resolved, is skipped on this call; each per-axis call draws only
            // its own series.
            if (!stockSeries.m_bVisible || (object)stockSeries.qqffl != (object)axisX)
            {
                return;
            }
            // A zero qqgdv ends the call before the axis validations, so such a series never
            // raises the exceptions below.
            if (stockSeries.qqgdv == 0)
            {
                return ;
            }
            // lfmzi and lfmzj are separate checks, each throwing ChartException with
            // InvalidAxisIndexForSeries and its own message; the throw ends rendering of this
            // series instead of drawing against a mismatched axis.
            if (!m_viewXY.lfmzi(stockSeries))
            {
                throw new ChartException((object)this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(43827), false);
            }
            if (!m_viewXY.lfmzj(stockSeries))
            {
                throw new ChartException((object)this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(43893), false);
            }
            // The index is -1 when the Y axis list is null or qqffm is not in it. Layered is the
            // default when m_axisLayout is null, and in Layered mode the index is forced to 0, so
            // only the other layouts can reject the series here.
            int yAxisIndex = ((this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.IndexOf(stockSeries.qqffm) : (-1));
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            if (yAxesLayout == YAxesLayout.Layered)
                yAxisIndex = 0;
            if (yAxisIndex < 0)
                return;
            // A set qqgby skips the series; the same flag is checked in khrxd.
            if (!stockSeries.m_bVisible || stockSeries.qqffm == null || stockSeries.qqgby)
                return;
            stockSeries.qqgby = false;
            // qqhfq receives the flag by reference and can set it, and the value it leaves decides
            // whether later calls skip this series at the check above.
            stockSeries.qqhfq(ref stockSeries.qqgby);

            khrxt(stockSeries, xMin, xMax, pass, xOffset);
        }

        /// <summary>
        /// Draws every series in seriesList for one X axis and pass. renderToTarget lets hidden
        /// series draw, and it switches the stencil paths to an auxiliary depth-stencil surface
        /// when m_rd asks for one.
        /// </summary>
        private void khrxd(IList<HighLowSeriesBase> seriesList, int pass, AxisX axisX, double xMin, double xMax, bool renderToTarget, int pageCount)
        {
            // Each series and part sets antialiasing on its own, so the incoming state is saved
            // here and restored after the loop.
            bool previousAntiAlias = m_rd.AntiAliasActive();
            RectangleRD axisRect;
            // Pass 0 takes its rectangle from qqgtj and other passes from qqgtk; it is the default
            // clip for each series and is reapplied at the end.
            if (pass == 0)
                axisRect = axisX.qqgtj;
            else
                axisRect = axisX.qqgtk;
            // A first sweep over all series sizes one effect shared by the whole list.
            // maxPaletteSteps ends as the largest qqgfx count, taken from every series, whether or
            // not it uses its palette.
            int maxPaletteSteps = 0;
            bool anyPalette = false;
            foreach (HighLowSeriesBase paletteSeries in seriesList)
            {
                int stepCount = (paletteSeries.m_palette.m_listSteps != null ? paletteSeries.m_palette.m_listSteps.Count : 0);
                // qqgfx is rebuilt by xbpdv when it is missing or its count differs from the
                // m_listSteps count; a palette with 4 steps and a cached count of 3 is rebuilt
                // before its count is read.
                if (paletteSeries.m_palette.qqfgx == null || stepCount != paletteSeries.m_palette.qqfgx.Count)
                {
                    paletteSeries.m_palette.xbpdv();
                }
                if (maxPaletteSteps < paletteSeries.m_palette.qqfgx.Count)
                    maxPaletteSteps = paletteSeries.m_palette.qqfgx.Count;
                // anyPalette becomes true once any series has m_bUsePalette set, a non-null
                // palette and at least one step; otherwise no effect is loaded.
                anyPalette |= (((paletteSeries.m_bUsePalette && paletteSeries.m_palette != null) && stepCount > 0)) ? true : false;
            }
            if (anyPalette)
            {
                // The effect is parameterised with maxPaletteSteps, so one loaded effect fits
                // every palette in the list; if it fails to load, the method returns at once and
                // no series in the list is drawn.
                m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.PointLineCandleSeriesIntensity, new int[] { maxPaletteSteps }));
                if (!m_rd.CurrentEffectLoaded())
                {
                    return;
                }
                m_rd.CurrentEffectSetTechnique(eexkz.snhnm(43703));
            }
            // The layout is read once for the loop and defaults to Layered when m_axisLayout is
            // null, the same rule khrxc uses.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (HighLowSeriesBase series in seriesList)
            {
                if (series != null)
                {
                    // ylogk runs for every non-null series before the skip checks; it runs again
                    // below only if qqhfh still reports false.
                    series.ylogk(this.m_viewXY);
                }
                // A hidden series is skipped unless renderToTarget is set. A series with no qqffm
                // Y axis, or with qqgby set, is always skipped.
                if (series.m_bVisible == false && renderToTarget == false)
                    continue;
                if (series.qqffm == null)
                    continue;
                if (series.qqgby)
                    continue;
                if (!series.qqhfh(this.m_viewXY))
                {
                    series.ylogk(this.m_viewXY);
                }
                // Same validations as khrxc, with their own messages; a throw here ends drawing of
                // the whole list, so later series in it are not drawn either.
                if (!m_viewXY.lfmzi(series))
                {
                    throw new ChartException((object)this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(43686), false);
                }
                if (!m_viewXY.lfmzj(series))
                {
                    throw new ChartException((object)this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(43746), false);
                }
                // Same rule as in khrxc: -1 when the axis is not listed, forced to 0 in Layered
                // mode, and a negative index skips the series.
                int yAxisIndex = ((this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.IndexOf(series.qqffm) : (-1));
                if (yAxesLayout == YAxesLayout.Layered)
                    yAxisIndex = 0;

                if (yAxisIndex < 0)
                    continue;

                // Three antialias settings are used below: m_bAntialias for the fills, m_lineStyle
                // for the high line, and m_lineStyleLow for the low line, which is false when
                // m_lineStyleLow is null.
                bool seriesAntialias = series.m_bAntialias;
                bool highLineAntialias = (series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                bool lowLineAntialias = false;
                if (series.m_lineStyleLow != null)
                {
                    lowLineAntialias = (series.m_lineStyleLow.m_enumAntiAliasing == LineAntialias.Normal);
                }

                // The flag array is indexed by pass, so only this pass's slot is cleared.
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[pass] = false;

                // In Scrolling mode, shiftData decides between ShiftDataX and CombineDrawData for
                // the fills, lines and points of pass 0.
                bool shiftData = series.qqfyc;

                float segmentTop, segmentHeight;
                // The segment top and height feed both the Y clip band below and khrud when it
                // builds the clip stencil.
                series.qqffm.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                RectangleRD clipRect = axisRect;

                // Only in Stacked or Segmented layout is the clip narrowed to the Y axis segment
                // band, intersected with the axis rectangle. An axis rectangle spanning Y 0 to 400
                // and a segment at top 200 with height 300 give a band from 200 to 400.
                if (series.m_bLimitYToStackSegment)
                {
                    if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                    {
                        RectangleRD segmentRect = new RectangleRD(axisRect.Left, segmentTop, axisRect.Width, segmentHeight);
                        segmentRect.Intersect(axisRect);
                        clipRect = segmentRect;
                    }
                }
                // On pass 0, when mhwpo(pass) holds and qqgtl indexes into qqgto.olkpl, the clip
                // is taken from that entry's acfol rectangle. This replaces the Y segment clip
                // chosen above.
                if (pass == 0 && axisX.mhwpo(pass) && 0 <= axisX.qqgtl && axisX.qqgtl < axisX.qqgto.olkpl.Count)
                {
                    eexgc scaleBreakSegment = axisX.qqgto.olkpl[axisX.qqgtl];
                    RectangleRD segmentClip = scaleBreakSegment.acfol;
                    // With m_bContinuousOverScaleBreak set and a non-negative acfok, the clip
                    // widens by that entry's m_dGap so drawing runs into the gap. On a reversed
                    // axis it also moves left by the gap: X 100 and width 200 with gap 10 become X
                    // 90 and width 210.
                    if (series.m_bContinuousOverScaleBreak && 0 <= scaleBreakSegment.acfok)
                    {
                        float gap = (float)axisX.qqgua[scaleBreakSegment.acfok].m_dGap;
                        segmentClip.Width += gap;
                        if (axisX.m_bReversed)
                        {
                            segmentClip.X -= gap;
                        }
                    }
                    else if (axisX.m_bReversed)
                    {
                        segmentClip.Width -= 0.5f;//Offset clipping by half pixel to right so that Black bar (= data exactly at axis min) isn't cut from view
                    }

                    // The intersection keeps the widened rectangle inside the axis rectangle
                    // before the width test.
                    segmentClip.Intersect(axisRect);
                    // A clip narrower than one pixel shows nothing. This series is skipped, and
                    // series later in the list are still drawn.
                    if (segmentClip.Width < 1)
                    {
                        continue;
                    }
                    clipRect = segmentClip;
                }
                // The clip is applied before the palette effect starts, so the fills, lines and
                // points of this series are all cut by it.
                m_rd.SetClipRect(clipRect);

                if (series.m_bUsePalette && series.m_palette != null)
                {
                    if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
                    {
                        // khrxa receives the series' Y axis and palette before the effect begins.
                        // The effect covers only the two fill parts and is ended before any lines
                        // or points are drawn, in both branches.
                        khrxa(series.qqffm, series.m_palette);
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                    }
                }

                // Pass 0 reads lists indexed by dataIndex from lgybh. Each entry's ocxvy list is
                // combined into one DrawData, and iuqir stores that result back into the entry.
                if (pass == 0)
                {
                    DrawData drawData = null;

                    int dataIndex = series.lgybh();

                    // In Scrolling mode the fill is shifted or combined using qqfyd, and it is
                    // combined even when the list is empty. Other modes combine only a non-empty
                    // list, passing false.
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                    {
                        if (shiftData)
                        {
                            drawData = m_rd.ShiftDataX(series.qqfxm[dataIndex].ocxvy, series.qqfyd);
                        }
                        else
                        {
                            drawData = m_rd.CombineDrawData(series.qqfxm[dataIndex].ocxvy, series.qqfyd, true);
                        }
                    }
                    else
                    {
                        if (series.qqfxm[dataIndex].ocxvy.Count > 0)
                        {
                            drawData = m_rd.CombineDrawData(series.qqfxm[dataIndex].ocxvy, false, true);
                        }
                    }

                    DrawData clipStencil = null;

                    // khrud builds the clip stencil from the segment geometry when qqgdk is set,
                    // otherwise qqgdl is cleared. The stencil is disposed at the end of this
                    // branch.
                    if (series.qqgdk != null)
                    {
                        // Create clip region tag from stroke
                        clipStencil = this.khrud(series, xMin, xMax, segmentTop, segmentHeight);
                    }
                    else
                        series.qqgdl = null;

                    // useStencil, set by qqfyh or qqfyg, chooses between drawing the fill directly
                    // and filling through the stencil with khrzd.
                    bool useStencil = series.qqfyh || series.qqfyg;
                    if (drawData != null)
                    {
                        series.qqfxm[dataIndex].iuqir(drawData);
                          
                        m_rd.EnableAntiAlias(seriesAntialias);
                        object depthStencilSurface = null;
                        // With the stencil, the shape is written after a clear, the clip-stencil
                        // area is removed from it, and khrzd(series, false) then paints only the
                        // remaining area. Without it, the combined data is drawn as-is.
                        if (!useStencil)
                        {
                            m_rd.DrawWithDrawData(drawData);
                        }
                        else
                        {
                            // When rendering to a target that needs its own depth-stencil surface,
                            // the current surface is saved and an auxiliary one enabled. After
                            // khrzd the saved surface is set back and then disposed, and it must
                            // be set back before it is disposed.
                            if (renderToTarget && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                            {
                                depthStencilSurface = m_rd.GetDepthStencilSurface();
                                m_rd.EnableAuxDepthStencilSurface();
                            }

                            // Render to stencil
                            m_rd.ClearStencil(dsvbm, 0);
                            m_rd.DrawDataAsStencil(drawData);

                            if (clipStencil != null)
                                m_rd.ClearDataFromStencil(clipStencil);

                            khrzd(series, false);


                            if (renderToTarget && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                            {
                                m_rd.SetDepthStencilSurface(depthStencilSurface);
                            }
                            if (depthStencilSurface != null)
                            {
                                m_rd.DisposeSurface(depthStencilSurface);
                            }
                        }
                        drawData = null;
                    }
                    if (useStencil)
                    {
                        m_rd.DisableStencil();
                    }



                    // The second fill part, qqfxo, follows the same sequence but passes true to
                    // khrzd. In Scrolling mode with an empty qqfxo, the else branch tests the
                    // count again and draws nothing.
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling && 0 < series.qqfxo.Count)
                    {
                        drawData = m_rd.CombineDrawData(series.qqfxo[dataIndex].ocxvy, series.qqfyd, true);
                    }
                    else
                    {
                        if (series.qqfxo.Count > 0)
                        {
                            drawData = m_rd.CombineDrawData(series.qqfxo[dataIndex].ocxvy, false, true);
                        }
                    }

                    if (drawData != null)
                    {
                        series.qqfxo[dataIndex].iuqir(drawData);

                        m_rd.EnableAntiAlias(seriesAntialias);
                        object depthStencilSurface = null;
                        if (!useStencil)
                        {
                            m_rd.DrawWithDrawData(drawData);
                        }
                        else
                        {
                            if (renderToTarget && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                            {
                                depthStencilSurface = m_rd.GetDepthStencilSurface();
                                m_rd.EnableAuxDepthStencilSurface();
                            }

                            // Render to stencil
                            m_rd.ClearStencil(dsvbm, 0);
                            m_rd.DrawDataAsStencil(drawData);

                            if (clipStencil != null)
                                m_rd.ClearDataFromStencil(clipStencil);


                            khrzd(series, true);

                            if (renderToTarget && m_rd.StencilTestOnRenderTargetTextureNeedsDepthStencilSurface())
                            {
                                m_rd.SetDepthStencilSurface(depthStencilSurface);
                            }
                            if (depthStencilSurface != null)
                            {
                                m_rd.DisposeSurface(depthStencilSurface);
                            }
                        }
                        drawData = null;
                    }

                    // The palette effect begun before the fills ends here, after both fill parts,
                    // matching the begin condition exactly.
                    if (series.m_bUsePalette && series.m_palette != null)
                    {
                        if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
                        {
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                    }

                    if (useStencil)
                    {
                        m_rd.DisableStencil();
                    }

                    // Lines are drawn when a visible line has a non-empty entry at dataIndex. The
                    // low line (qqfxi) is drawn before the high line (qqfxk), each with its own
                    // antialias setting.
                    if ((series.m_bLineVisible && 0 < series.qqfxk.Count && 0 < series.qqfxk[dataIndex].ocxvy.Count)
                        || (series.m_bLineVisibleLow && 0 < series.qqfxi.Count && 0 < series.qqfxi[dataIndex].ocxvy.Count))
                    {
                        if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (0 < series.qqfxi.Count)
                            {

                                if (shiftData)
                                {
                                    drawData = m_rd.ShiftDataX(series.qqfxi[dataIndex].ocxvy, series.qqfyd);
                                }
                                else
                                {
                                    drawData = m_rd.CombineDrawData(series.qqfxi[dataIndex].ocxvy, series.qqfyd, true);
                                }

                                // For the lines, dsvft is drawn into a cleared stencil and the
                                // khrud region is then removed from it, so the lines draw only
                                // outside that region; the stencil is disabled after both lines.
                                if (clipStencil != null)
                                {
                                    m_rd.ClearStencil(dsvbm, 0);
                                    m_rd.DrawDataAsStencil(dsvft);
                                    m_rd.ClearDataFromStencil(clipStencil);
                                }


                                if (drawData != null)
                                {
                                    series.qqfxi[dataIndex].iuqir(drawData);
                                    m_rd.EnableAntiAlias(lowLineAntialias);
                                    m_rd.DrawWithDrawData(drawData);
                                    drawData = null;
                                }
                            }
                            if (0 < series.qqfxk.Count)
                            {
                                if (shiftData)
                                {
                                    drawData = m_rd.ShiftDataX(series.qqfxk[dataIndex].ocxvy, series.qqfyd);
                                }
                                else
                                {
                                    drawData = m_rd.CombineDrawData(series.qqfxk[dataIndex].ocxvy, series.qqfyd, true);
                                }
                                if (drawData != null)
                                {
                                    series.qqfxk[dataIndex].iuqir(drawData);
                                    m_rd.EnableAntiAlias(highLineAntialias);
                                    m_rd.DrawWithDrawData(drawData);
                                }
                            }
                            if (clipStencil != null)
                            {
                                m_rd.DisableStencil();
                            }
                        }
                        else
                        {
                            // Outside Scrolling mode the low line uses a cached vertex buffer only
                            // for a Solid pattern in Sweeping mode with more than one page. Only
                            // the first ocxvy element is drawn, not the combined DrawData.
                            bool useVertexBuffer = series.m_lineStyle.m_enumPattern == LinePattern.Solid && (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && pageCount > 1);
                            DrawData lineData = null;

                            if (series.qqfxi != null && 0 < series.qqfxi.Count && 0 < series.qqfxi[dataIndex].ocxvy.Count)
                            {
                                drawData = m_rd.CombineDrawData(series.qqfxi[dataIndex].ocxvy, false, true);
                                if (drawData != null)
                                {
                                    series.qqfxi[dataIndex].iuqir(drawData);
                                }
                                lineData = series.qqfxi[dataIndex].ocxvy[0];
                            }
                            if (useVertexBuffer && lineData != null)
                            {
                                // Data too big for a vertex buffer makes the low line fall back to
                                // direct drawing, and the cached qqfxq buffer is disposed and
                                // cleared.
                                if (m_rd.IsDrawDataTooBigForVertexBuffer(lineData))
                                {
                                    useVertexBuffer = false;
                                    if (series.qqfxq != null)
                                    {
                                        m_rd.DisposeVertexBuffer(ref series.qqfxq);
                                        series.qqfxq = null;
                                    }
                                }
                                if (0 < series.qqfxi[dataIndex].ocxvy.Count)
                                {
                                    // StoreVertexBufferDataFromVertices refreshes qqfxq and writes
                                    // qqfzy; if no buffer comes back, the line is drawn directly
                                    // instead.
                                    series.qqfxq = m_rd.StoreVertexBufferDataFromVertices(series.qqfxq, lineData, true, out series.qqfzy);
                                    useVertexBuffer = series.qqfxq != null;
                                }
                            }
                            if (clipStencil != null)
                            {
                                m_rd.ClearStencil(dsvbm, 0);
                                m_rd.DrawDataAsStencil(dsvft);
                                m_rd.ClearDataFromStencil(clipStencil);
                            }
                            if (lineData != null)
                            {
                                m_rd.EnableAntiAlias(lowLineAntialias);
                                if (useVertexBuffer)
                                {
                                    m_rd.DrawWithVertexBufferData(series.qqfxq, lineData, series.qqfzy);
                                }
                                else
                                {
                                    m_rd.DrawWithDrawData(lineData);
                                }
                            }


                            drawData = null;
                            lineData = null;
                            if (dataIndex < series.qqfxk.Count && 0 < series.qqfxk[dataIndex].ocxvy.Count)
                            {
                                drawData = m_rd.CombineDrawData(series.qqfxk[dataIndex].ocxvy, false, true);
                                if (drawData != null)
                                {
                                    series.qqfxk[dataIndex].iuqir(drawData);
                                }
                            }
                            if (dataIndex < series.qqfxk.Count && 0 < series.qqfxk[dataIndex].ocxvy.Count)
                            {
                                lineData = series.qqfxk[dataIndex].ocxvy[0];
                            }
                            // The high line tries a vertex buffer whatever the pattern or scroll
                            // mode, caching it in qqfxr. It shares the qqfzy output with the low
                            // line, and that value is used right after each store.
                            useVertexBuffer = true;
                            if (m_rd.IsDrawDataTooBigForVertexBuffer(lineData))
                            {
                                useVertexBuffer = false;
                                if (series.qqfxr != null)
                                {
                                    m_rd.DisposeVertexBuffer(ref series.qqfxr);
                                    series.qqfxr = null;
                                }
                            }
                            if (dataIndex < series.qqfxk.Count && 0 < series.qqfxk[dataIndex].ocxvy.Count)
                            {
                                series.qqfxr = m_rd.StoreVertexBufferDataFromVertices(series.qqfxr, lineData, true, out series.qqfzy);
                                useVertexBuffer = series.qqfxr != null;
                            }
                            if (lineData != null)
                            {
                                m_rd.EnableAntiAlias(highLineAntialias);
                                if (useVertexBuffer)
                                {
                                    m_rd.DrawWithVertexBufferData(series.qqfxr, lineData, series.qqfzy);
                                }
                                else
                                {
                                    m_rd.DrawWithDrawData(lineData);
                                }
                            }
                            if (clipStencil != null)
                            {
                                m_rd.DisableStencil();
                            }
                        }

                    }
                    // Points draw low before high. The low points use m_pointStyleLow for
                    // antialiasing, and the high points use m_pointStyleHigh or fall back to
                    // m_pointStyle. In Scrolling mode points use qqfye, not the qqfyd used by the
                    // fills and lines.
                    if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                    {
                        DrawData lowPoints = null, highPoints = null;

                        if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (shiftData)
                            {
                                if (series.m_bPointsVisibleLow && 0 < series.qqfxu.Count)
                                {
                                    lowPoints = m_rd.ShiftDataX(series.qqfxu[dataIndex].ocxvy, series.qqfye);
                                }
                                if (series.m_bPointsVisibleHigh && 0 < series.qqfxw.Count)
                                {
                                    highPoints = m_rd.ShiftDataX(series.qqfxw[dataIndex].ocxvy, series.qqfye);
                                }
                            }
                            else
                            {
                                if (series.m_bPointsVisibleLow && 0 < series.qqfxu.Count)
                                {
                                    lowPoints = m_rd.CombineDrawData(series.qqfxu[dataIndex].ocxvy, series.qqfye, true);
                                }
                                if (series.m_bPointsVisibleHigh && 0 < series.qqfxw.Count)
                                {
                                    highPoints = m_rd.CombineDrawData(series.qqfxw[dataIndex].ocxvy, series.qqfye, true);
                                }
                            }
                        }
                        else
                        {
                            if (series.m_bPointsVisibleLow && 0 < series.qqfxu.Count)
                            {
                                lowPoints = m_rd.CombineDrawData(series.qqfxu[dataIndex].ocxvy, false, true);
                            }
                            if (series.m_bPointsVisibleHigh && 0 < series.qqfxw.Count)
                            {
                                highPoints = m_rd.CombineDrawData(series.qqfxw[dataIndex].ocxvy, false, true);
                            }
                        }
                        if (series.m_pointStyleLow != null)
                        {
                            m_rd.EnableAntiAlias(series.m_pointStyleLow.m_bAntialiasing);
                        }

                        // The points use the same dsvft stencil and khrud region as the lines, and
                        // the stencil is disabled after the high points.
                        if (clipStencil != null)
                        {
                            m_rd.ClearStencil(dsvbm, 0);
                            m_rd.DrawDataAsStencil(dsvft);
                            m_rd.ClearDataFromStencil(clipStencil);
                        }


                        if (lowPoints != null)
                        {
                            series.qqfxu[dataIndex].iuqir(lowPoints);
                            m_rd.DrawWithDrawData(lowPoints);
                        }
                        if (series.m_pointStyleHigh != null)
                        {
                            m_rd.EnableAntiAlias(series.m_pointStyleHigh.m_bAntialiasing);
                        }
                        else
                        {
                            if (series.m_pointStyle != null)
                            {
                                m_rd.EnableAntiAlias(series.m_pointStyle.m_bAntialiasing);
                            }
                        }
                        if (highPoints != null)
                        {
                            series.qqfxw[dataIndex].iuqir(highPoints);
                            m_rd.DrawWithDrawData(highPoints);
                        }
                        if (clipStencil != null)
                        {
                            m_rd.DisableStencil();
                        }
                    }
                    // The clip stencil made by khrud for this series is released here, after all
                    // its parts are drawn.
                    DrawData.Dispose(clipStencil);
                }
                else
                {
                    // Other passes read the flat lists qqfxn, qqfxp, qqfxj, qqfxl, qqfxv and
                    // qqfxx. Each combined result is appended to the list it came from, and the
                    // fills always go through the stencil, whatever qqfyh and qqfyg say.
                    DrawData clipStencil = null;

                    if (series.qqgdk != null)
                    {
                        // Create clip region tag from stroke
                        clipStencil = this.khrud(series, xMin, xMax, segmentTop, segmentHeight);
                    }
                    else
                        series.qqgdl = null;

                    DrawData drawData = null;
                    drawData = m_rd.CombineDrawData(series.qqfxn, false, true);
                    if (drawData != null)
                    {
                        // The upper fill is drawn through the stencil with khrzd(series, false),
                        // after the khrud region has been removed from it.
                        series.qqfxn.Add(drawData);
                        m_rd.EnableAntiAlias(seriesAntialias);

                        m_rd.ClearStencil(dsvbm, 0);
                        m_rd.DrawDataAsStencil(drawData);
                        if (clipStencil != null)
                            m_rd.ClearDataFromStencil(clipStencil);

                        // Draw top part with intensity palette colors
                        khrzd(series, false);
                    }

                    // The lower fill repeats the stencil sequence from qqfxp and calls khrzd with
                    // true.
                    drawData = m_rd.CombineDrawData(series.qqfxp, false, true);
                    if (drawData != null)
                    {
                        series.qqfxp.Add(drawData);
                        m_rd.EnableAntiAlias(seriesAntialias);
                        m_rd.ClearStencil(dsvbm, 0);
                        m_rd.DrawDataAsStencil(drawData);
                        if (clipStencil != null)
                            m_rd.ClearDataFromStencil(clipStencil);

                        // Draw bottom part with intensity palette colors
                        khrzd(series, true);
                    }

                    if (series.m_bUsePalette && series.m_palette != null)
                    {
                        if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
                        {
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                    }
                    // The stencil is disabled after the two fills, whether or not either was
                    // drawn, before the lines and points.
                    m_rd.DisableStencil();

                    // The low line (qqfxj) is combined and drawn before the high line (qqfxl), and
                    // both are clipped by the khrud region when one exists.
                    if ((series.m_bLineVisible && 0 < series.qqfxl.Count)
                        || (series.m_bLineVisibleLow && 0 < series.qqfxj.Count))
                    {

                        drawData = m_rd.CombineDrawData(series.qqfxj, false, true);
                        if (clipStencil != null)
                        {
                            m_rd.ClearStencil(dsvbm, 0);
                            m_rd.DrawDataAsStencil(dsvft);
                            m_rd.ClearDataFromStencil(clipStencil);
                        }
                        if (drawData != null)
                        {
                            series.qqfxj.Add(drawData);
                            m_rd.EnableAntiAlias(lowLineAntialias);
                            m_rd.DrawWithDrawData(drawData);
                        }

                        drawData = m_rd.CombineDrawData(series.qqfxl, false, true);
                        if (drawData != null)
                        {
                            series.qqfxl.Add(drawData);
                            m_rd.EnableAntiAlias(highLineAntialias);
                            m_rd.DrawWithDrawData(drawData);
                        }
                        if (clipStencil != null)
                        {
                            m_rd.DisableStencil();
                        }
                    }
                    // The low points (qqfxv) are drawn before the high points (qqfxx), using the
                    // antialias flags of m_pointStyleLow and m_pointStyleHigh.
                    if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                    {
                        if (clipStencil != null)
                        {
                            m_rd.ClearStencil(dsvbm, 0);
                            m_rd.DrawDataAsStencil(dsvft);
                            m_rd.ClearDataFromStencil(clipStencil);
                        }
                        drawData = m_rd.CombineDrawData(series.qqfxv, false, true);
                        if (drawData != null)
                        {
                            series.qqfxv.Add(drawData);
                            m_rd.EnableAntiAlias(series.m_pointStyleLow.m_bAntialiasing);
                            m_rd.DrawWithDrawData(drawData);
                        }
                        DrawData highPointData = m_rd.CombineDrawData(series.qqfxx, false, true);
                        if (highPointData != null)
                        {
                            series.qqfxx.Add(highPointData);
                            m_rd.EnableAntiAlias(series.m_pointStyleHigh.m_bAntialiasing);
                            m_rd.DrawWithDrawData(highPointData);
                        }
                        if (clipStencil != null)
                        {
                            m_rd.DisableStencil();
                        }
                    }
                    DrawData.Dispose(clipStencil);
                }
                // khryk runs after every series that reached drawing, with the same pass and
                // pageCount; a series skipped by continue, including one with a clip narrower than
                // a pixel, never reaches it.
                khryk(xMin, xMax, series, pass, pageCount);

            }
            // Restoring the saved antialiasing and the axis rectangle clip keeps later drawing
            // from inheriting the last series' segment or break clip.
            m_rd.EnableAntiAlias(previousAntiAlias);
            m_rd.SetClipRect(axisRect);
        }

        #endregion
    }

    #endregion
}
