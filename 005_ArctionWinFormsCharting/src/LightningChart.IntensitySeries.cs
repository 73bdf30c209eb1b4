/*
 * Draws the intensity series bound to one X axis during one of two render passes, using the
 * renderer's stencil to limit each series to its data area and to any stencil areas attached to
 * it. DrawIntensitySeries first drops cases with nothing to draw. It then scans the visible series
 * to size a shader effect by the largest palette step count. For each series it resolves the X and
 * Y axes, builds the stencil mask, rebuilds the pass geometry when it is stale, picks an effect
 * style, and draws fill, highlight, wireframe, contour lines and labels. ApplyAdditiveStencil and
 * ApplySubtractiveStencil write a series' stencil areas, and the subtractive one changes behaviour
 * depending on whether the additive one drew anything. Culling is switched off while series are
 * drawn and set to counterclockwise once the series loop finishes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Charting component.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region Draw Intensity Series

        /// <summary>
        /// Draws every intensity series whose resolved X axis is the same instance as axisX, for
        /// render pass iRenderPass. dMinX and dMaxX are the visible X range passed to the cut-out
        /// builder and the geometry rebuild. bForceUpdate forces stencil invalidation and a
        /// geometry rebuild for this pass. dReserved and iReserved are not read in this method.
        /// Each early return below happens before any render state is changed, so nothing has to be
        /// restored on those paths.
        /// </summary>
        private void DrawIntensitySeries(Axes.AxisX axisX, double dMinX, double dMaxX, int iRenderPass, double dReserved, int iReserved, bool bForceUpdate)
        {
            // When entry 1 of _featureNumbers is zero, nothing is drawn and no other check runs.
            if (_featureNumbers[1] == 0)
            {
                return;
            }

            // Everything below calls the renderer m_rd and reads axes and series from m_viewXY, so
            // both must exist.
            if (m_rd == null || m_viewXY == null)
            {
                return;
            }
            // The pass index picks a slot in per-pass arrays such as qqfwg and chooses between the
            // pass-0 and pass-1 caches, so only 0 and 1 are accepted.
            if (iRenderPass < 0 || iRenderPass > 1)
            {
                return;
            }

            // Only the series attached to this X axis are considered. An empty list means there is
            // nothing to draw for this axis.
            var allIntensitySeriesXAxis = this.m_viewXY.GetIntensitySeriesOfAxisX(axisX);
            if (allIntensitySeriesXAxis.Count < 1)
            {
                return;
            }

            // Returns before loading an effect or touching render state when none of the series is
            // visible. Only m_bVisible is checked here; the too-big flag is checked later, per
            // series.
            bool bQuickExit = true;
            foreach (var intensitySeriesXAxis in allIntensitySeriesXAxis)
            {
                if (intensitySeriesXAxis.m_bVisible)
                {
                    bQuickExit = false;
                    break;
                }
            }
            if (bQuickExit)
            {
                return;
            }

            // Detect max palette steps count from all visible and atached series. -> SHADER PARAMETER
            int nMaxPaletteSteps = 0;
            // Only visible series with a non-null palette holding at least one step count toward
            // the shader size and the effect decision. Example: visible series with 5 and 12 steps
            // give nMaxPaletteSteps 12. A series with a null palette or zero steps contributes
            // nothing, and ylogk is not called for it.
            bool bHasFastPaletted3DZones = false;
            foreach (var intensitySeriesXAxis in allIntensitySeriesXAxis)
            {
                if (intensitySeriesXAxis.m_bVisible)
                {
                    if (intensitySeriesXAxis.m_palette != null)
                    {
                        if (intensitySeriesXAxis.m_palette.m_listSteps != null)
                        {
                            int nCountSteps = intensitySeriesXAxis.m_palette.m_listSteps.Count;
                            if (nCountSteps >= 1)
                            {
                                if (nCountSteps > nMaxPaletteSteps)
                                {
                                    nMaxPaletteSteps = nCountSteps;
                                }

                                // ylogk receives the view and runs before eqtdf is read for the
                                // same series. That call order is kept in the per-series loop
                                // below as well.
                                intensitySeriesXAxis?.ylogk(this.m_viewXY);

                                if (intensitySeriesXAxis.eqtdf())
                                {
                                    bHasFastPaletted3DZones = true;
                                }
                            }
                        }
                    }
                }
            }

            // The effect is loaded once per call, sized by the largest palette step count, and
            // only when at least one qualifying series reported eqtdf true. Otherwise the handle
            // stays null and is never made current.
            object effectHandle = bHasFastPaletted3DZones ? this.m_rd.LoadEffect(EffectFlags.IntensityGridSeries, nMaxPaletteSteps) : null;

            // bRendered is passed by reference to qqhfq for each series, and the series is drawn
            // only when it comes back false. It is declared outside the loop, so the value left by
            // one series is what qqhfq receives for the next.
            bool bRendered = false;

            // The full clip rectangle is kept so that each series can start from it and so that
            // segment rectangles can be intersected with it.
            var rectClient = this.m_rd.GetClipRect();

            // Layered is used when the view has no axis layout. Only Stacked and Segmented narrow
            // the clip rectangle below.
            YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // dsvft is built once, from m_viewXY.qqfll in white, and reused on later calls. It is
            // drawn into the stencil as the default mask when a series has no additive stencil
            // areas.
            if (dsvft == null)
            {
                m_rd.MakeRectangle(m_viewXY.qqfll, 0d, ColorRD.White, ColorRD.White, ref dsvft);
            }

            // The loop walks every series of the axis, including invisible ones, because the index
            // repair and qqhfq below run before the visibility check.
            foreach (Charting.SeriesXY.IntensitySeriesBase intensitySeriesXAxis in allIntensitySeriesXAxis)
            {
                // Series flagged as too big are skipped entirely: no index repair, no qqhfq call,
                // no drawing.
                if (intensitySeriesXAxis.m_intensityGridIsTooBig)
                {
                    continue;
                }

                // A missing Y axis list counts as zero axes, so no index can be valid and the
                // series is skipped further down.
                int nYAxes = 0;
                if (m_viewXY.m_listYAxes != null)
                {
                    nYAxes = m_viewXY.m_listYAxes.Count;
                }

                // An index beyond the Y axis list is reset to 0, and the reset is stored on the
                // series. Example: 2 Y axes and index 3 gives index 0. With zero Y axes the index
                // still becomes 0, but the lookup below then skips the series.
                if (nYAxes <= intensitySeriesXAxis.m_iAssignYAxisIndex)
                {
                    intensitySeriesXAxis.m_iAssignYAxisIndex = 0;
                }

                // Negative axis indices mean the series is not assigned, so it is skipped before
                // qqhfq runs.
                if (intensitySeriesXAxis.m_iAssignYAxisIndex < 0)
                {
                    continue;
                }
                if (intensitySeriesXAxis.m_iAssignXAxisIndex < 0)
                {
                    continue;
                }
                // qqhfq runs for every series that passes the index checks, visible or not, and
                // may set bRendered.
                intensitySeriesXAxis.qqhfq(ref bRendered);
                if (intensitySeriesXAxis.m_bVisible)
                {
                    if (!bRendered)
                    {
                        // The effect choice is made per series and overwrites
                        // bHasFastPaletted3DZones. From here on the flag describes the current
                        // series only. A series that needs the effect is skipped when it is not
                        // loaded; any other series runs with no current effect, so every shader
                        // call below is bypassed for it.
                        if (intensitySeriesXAxis.eqtdf())
                        {
                            bHasFastPaletted3DZones = true;
                            m_rd.CurrentEffectSet(effectHandle);
                            if (!m_rd.CurrentEffectLoaded())
                            {
                                continue;
                            }
                        }
                        else
                        {
                            bHasFastPaletted3DZones = false;
                            m_rd.CurrentEffectSet(null);
                        }

                        //Set AxisY
                        if (intensitySeriesXAxis.qqffm == null)
                        {
                            // qqffm caches the Y axis and is looked up from the index only while
                            // it is null. Once it is set, a later change of m_iAssignYAxisIndex
                            // does not rebind it in this method.
                            if (intensitySeriesXAxis.m_iAssignYAxisIndex < 0)
                            {
                                continue;
                            }
                            if (nYAxes <= intensitySeriesXAxis.m_iAssignYAxisIndex)
                            {
                                continue;
                            }

                            intensitySeriesXAxis.qqffm = m_viewXY.m_listYAxes[intensitySeriesXAxis.m_iAssignYAxisIndex];
                        }

                        //Set AxisX
                        if (intensitySeriesXAxis.qqffl == null)
                        {
                            // qqffl caches the X axis in the same way, resolved only while it is
                            // null. A missing X axis list counts as zero axes, which skips the
                            // series.
                            if (intensitySeriesXAxis.m_iAssignXAxisIndex < 0)
                            {
                                continue;
                            }
                            int nXAxes = 0;
                            if (m_viewXY.m_listXAxes != null)
                            {
                                nXAxes = m_viewXY.m_listXAxes.Count;
                            }
                            if (nXAxes <= intensitySeriesXAxis.m_iAssignXAxisIndex)
                            {
                                continue;
                            }
                            intensitySeriesXAxis.qqffl = m_viewXY.m_listXAxes[intensitySeriesXAxis.m_iAssignXAxisIndex];
                        }

                        // Series resolved to another X axis were prepared above but are drawn in
                        // that axis's own call. The reference comparison means only the same axis
                        // instance matches.
                        if (axisX == intensitySeriesXAxis.qqffl)
                        {
                            // The segment top and height of the series' Y axis feed both the clip
                            // rectangle and the data cut-out built by khrud.
                            intensitySeriesXAxis.qqffm.GetGraphSegmentTopAndHeight(
                                out var fGraphTopY,
                                out var fGraphHeight);

                            var rectClipRectForYAx = rectClient;
                            // Example: a client rectangle from y 0 with height 600 and a segment
                            // top of 300 with height 200 give a clip from y 300 with height 200.
                            // The intersection keeps the result inside the client area. In Layered
                            // layout the full client clip is kept.
                            if (intensitySeriesXAxis.m_bLimitYToStackSegment)
                            {
                                if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
                                {
                                    // Define clip rectangle. Default is ok in single segment. Need limitation in stacked segment.
                                    rectClipRectForYAx = new RectangleRD(rectClient.Left, fGraphTopY, rectClient.Width, fGraphHeight);

                                    rectClipRectForYAx.Intersect(rectClient);
                                }
                            }

                            // The clip is set and the stencil cleared before this series builds
                            // its own mask, so masks from earlier series do not carry over.
                            // Culling is turned off so triangles of either winding are drawn.
                            m_rd.SetClipRect(rectClipRectForYAx);
                            m_rd.ClearStencil(dsvbm, 0);

                            m_rd.SetRenderState(RenderState.CullMode, Cull.None);

                            //Draw IntensityData to Stencil - Draw Intensity series data as stencil. Z-value of the data points is value.
                            if (intensitySeriesXAxis.qqfwg[iRenderPass] || bForceUpdate)
                            {
                                // The stencil is invalidated when this pass is flagged for update
                                // or the caller forces an update.
                                intensitySeriesXAxis.InvalidateStencil();
                            }

                            // bAnyStencilAtached becomes true only when ApplyAdditiveStencil finds
                            // at least one non-empty draw data group. It decides whether dsvft is
                            // written as the default mask and how the subtractive areas are
                            // applied.
                            bool bAnyStencilAtached = false;

                            if (intensitySeriesXAxis.m_intensitySeriesStencil != null)
                            {
                                if (intensitySeriesXAxis.m_intensitySeriesStencil.m_listAdditiveStencilData != null)
                                {
                                    if (0 < intensitySeriesXAxis.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                    {
                                        bAnyStencilAtached = ApplyAdditiveStencil(intensitySeriesXAxis);
                                    }
                                }
                            }

                            // Subtractive areas are applied after the additive ones and receive
                            // their result, because their handling differs when no additive mask
                            // exists.
                            if (intensitySeriesXAxis.m_intensitySeriesStencil != null)
                            {
                                if (intensitySeriesXAxis.m_intensitySeriesStencil.m_listSubtractiveStencilData != null)
                                {
                                    if (0 < intensitySeriesXAxis.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                    {
                                        ApplySubtractiveStencil(intensitySeriesXAxis, bAnyStencilAtached);
                                    }
                                }
                            }

                            // When qqgdk is set, khrud builds a cut-out from the series, the X
                            // range and the segment. Without an additive mask, dsvft is written
                            // first so there is something to cut from. The cut-out is then cleared
                            // from the stencil and disposed at once, so it is rebuilt on every
                            // call.
                            if (intensitySeriesXAxis.qqgdk != null)
                            {
                                var drawDataCutOut = khrud(intensitySeriesXAxis, dMinX, dMaxX, fGraphTopY, fGraphHeight);

                                if (!bAnyStencilAtached)
                                {
                                    m_rd.DrawDataAsStencil(dsvft);
                                }

                                // CUT-OUT surface generated from series IntensityData
                                m_rd.ClearDataFromStencil(drawDataCutOut);
                                DrawData.Dispose(drawDataCutOut);
                            }
                            else
                            {
                                // Without qqgdk no cut-out is made, and qqgdl is set to null.
                                intensitySeriesXAxis.qqgdl = null;
                            }

                            // A forced update sets the pass flag so that the condition below
                            // rebuilds this pass's geometry.
                            if (bForceUpdate)
                            {
                                intensitySeriesXAxis.qqfwg[iRenderPass] = true;
                            }

                            // Geometry is rebuilt when the pass flag is set, or when both cached
                            // members of the current pass are null: qqfzr and qqfzh for pass 0,
                            // qqfzs and qqfzi for pass 1.
                            if (intensitySeriesXAxis.qqfwg[iRenderPass] ||
                                (iRenderPass == 0 && intensitySeriesXAxis.qqfzr == null && intensitySeriesXAxis.qqfzh == null) ||
                                (iRenderPass == 1 && intensitySeriesXAxis.qqfzs == null && intensitySeriesXAxis.qqfzi == null))
                            {
                                // The segment top and height are read again, from the Y axis at
                                // the assigned index in the view's list. They are passed to ukhll
                                // as offset and range, together with the X range and the pass
                                // index.
                                float fRange = 0;
                                float fMinOffset = 0;
                                m_viewXY.m_listYAxes[intensitySeriesXAxis.m_iAssignYAxisIndex].GetGraphSegmentTopAndHeight(
                                    out fMinOffset, out fRange);

                                intensitySeriesXAxis.ukhll(dMinX, dMaxX, iRenderPass, fMinOffset, fRange);
                            }

                            // Pixel mapping applies only to IntensityGridSeries with
                            // m_bPixelRendering set. Every other series type keeps false.
                            bool bPixelMappingRequired = false;
                            Charting.SeriesXY.IntensityGridSeries intensityGridSeries = null;

                            if (intensitySeriesXAxis is Charting.SeriesXY.IntensityGridSeries)
                            {
                                intensityGridSeries = (Charting.SeriesXY.IntensityGridSeries)intensitySeriesXAxis;
                                bPixelMappingRequired = intensityGridSeries.m_bPixelRendering;
                            }

                            // These shader values are set once per series, before the invalidation
                            // passes. The fast contour range is halved before it is sent; for
                            // example, an m_dFastContourZoneRange of 10 sends 5.0f.
                            if (bHasFastPaletted3DZones)
                            {
                                m_rd.CurrentEffectSetTechnique("LightningChart");
                                m_rd.CurrentEffectSetValue("gradientPaletteColors",
                                    ExtensionsClass.xcxgq(intensitySeriesXAxis.qqfzg));
                                m_rd.CurrentEffectSetValue("contourColor",
                                    ExtensionsClass.xcxgq(intensitySeriesXAxis.m_contourLineStyle.qqfef));
                                m_rd.CurrentEffectSetValue("fastContourRange",
                                    (float)(intensitySeriesXAxis.m_dFastContourZoneRange / 2d));
                            }

                            // There is one pass normally and two with cross triangulation, but a
                            // pixel-rendered grid always uses one. Example: a grid series with
                            // cross triangulation and pixel rendering ends with 1 pass.
                            int nInvalidationPasses = 1;
                            if (intensitySeriesXAxis.m_bUseCrossTriangulating)
                            {
                                nInvalidationPasses++;
                            }
                            if (intensitySeriesXAxis is Charting.SeriesXY.IntensityGridSeries)
                            {
                                bPixelMappingRequired = intensityGridSeries.m_bPixelRendering;
                                if (bPixelMappingRequired)
                                {
                                    nInvalidationPasses = 1;
                                }
                            }

                            // When bRenderDataToBitmap is true, the fill block is skipped for that
                            // pass. When bEffectTechniqueRenderDataToBitmap is true, the effect is
                            // begun without opening pass 0 around the fill draw. Both are declared
                            // outside the pass loop, so once set they stay set for the remaining
                            // passes of this series.
                            bool bRenderDataToBitmap = false;
                            bool bEffectTechniqueRenderDataToBitmap = false;
                            for (int iinv = 0; iinv < nInvalidationPasses; iinv++)
                            {
                                // khrwm receives the series palette on every pass, with true on
                                // the second pass only (iinv 1).
                                if (bHasFastPaletted3DZones)
                                {
                                    khrwm(intensitySeriesXAxis.m_palette, iinv == 1);
                                }

                                // SurfaceColoured is kept when no branch below picks a style, for
                                // example a pixel-rendered grid with Toned, Solid or
                                // FromSurfacePoints fill.
                                IntensityGridEffectStyle effectIntensityGridEffectStyle = IntensityGridEffectStyle.SurfaceColoured;

                                if (bPixelMappingRequired)
                                {
                                    // With pixel rendering, Toned and FromSurfacePoints set the
                                    // technique flag, and Solid sets bRenderDataToBitmap so no
                                    // fill is drawn. Paletted chooses pixelated or smooth by
                                    // palette type. Only a fill not handled by the first three
                                    // branches keeps the flag true, which binds the grid's qqfyp
                                    // and qqfyq maps to the effect.
                                    bool bEffectContractParametersChange2 = true;
                                    if (intensitySeriesXAxis.m_fillStyle == IntensityFillStyle.Toned)
                                    {
                                        bEffectTechniqueRenderDataToBitmap = true;
                                        bEffectContractParametersChange2 = false;
                                    }
                                    else if (intensitySeriesXAxis.m_fillStyle == IntensityFillStyle.Solid)
                                    {
                                        bRenderDataToBitmap = true;
                                        bEffectContractParametersChange2 = false;
                                    }
                                    else if (intensitySeriesXAxis.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                                    {
                                        bEffectTechniqueRenderDataToBitmap = true;
                                        bEffectContractParametersChange2 = false;
                                    }
                                    else if (intensitySeriesXAxis.m_fillStyle == IntensityFillStyle.Paletted)
                                    {
                                        if (intensitySeriesXAxis.m_palette.m_type == PaletteType.Steps)
                                        {
                                            effectIntensityGridEffectStyle = IntensityGridEffectStyle.PixelRenderingPixelated;
                                        }
                                        else
                                        {
                                            effectIntensityGridEffectStyle = IntensityGridEffectStyle.PixelRenderingSmooth;
                                        }
                                    }

                                    if (bHasFastPaletted3DZones)
                                    {
                                        if (bEffectContractParametersChange2)
                                        {
                                            // intensityGridSeries is non-null here, because pixel
                                            // mapping can only be true for a grid series.
                                            m_rd.CurrentEffectSetValue("heightmap", intensityGridSeries.qqfyp);
                                            m_rd.CurrentEffectSetValue("intensitymap", intensityGridSeries.qqfyq);
                                        }
                                    }
                                }
                                else if (intensitySeriesXAxis.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                                {
                                    // Without pixel rendering, FromSurfacePoints uses the mask
                                    // variant on pass 0 and the plain variant on pass 1, and the
                                    // contour type adds a coloured or paletted line variant.
                                    // Example: cross triangulation with FastColorZones gives
                                    // ThreeDimSurfaceComputedColorsMaskColoredLines, then
                                    // ThreeDimSurfaceComputedColorsColoredLines.
                                    if (iinv == 0)
                                    {
                                        effectIntensityGridEffectStyle = IntensityGridEffectStyle.ThreeDimSurfaceComputedColorsMask;
                                        if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                        {
                                            effectIntensityGridEffectStyle = IntensityGridEffectStyle.ThreeDimSurfaceComputedColorsMaskColoredLines;
                                        }
                                        else if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                        {
                                            effectIntensityGridEffectStyle = IntensityGridEffectStyle.ThreeDimSurfaceComputedColorsMaskPalettedLines;
                                        }
                                    }
                                    else
                                    {
                                        effectIntensityGridEffectStyle = IntensityGridEffectStyle.ThreeDimSurfaceComputedColors;
                                        if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                        {
                                            effectIntensityGridEffectStyle = IntensityGridEffectStyle.ThreeDimSurfaceComputedColorsColoredLines;
                                        }
                                        else if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                        {
                                            effectIntensityGridEffectStyle = IntensityGridEffectStyle.ThreeDimSurfaceComputedColorsPalettedLines;
                                        }
                                    }
                                }
                                else if (intensitySeriesXAxis.m_fillStyle == IntensityFillStyle.Paletted)
                                {
                                    // Paletted fill picks gradient styles only for a Gradient
                                    // palette; any other palette type gets the step styles. Each
                                    // has contour-line variants for FastColorZones and
                                    // FastPalettedZones.
                                    if (intensitySeriesXAxis.m_palette.m_type == PaletteType.Gradient)
                                    {
                                        effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Palette_Gradient;
                                        if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                        {
                                            effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Palette_Gradient_Contour_Lines;
                                        }
                                        else if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                        {
                                            effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Palette_Gradient_Contour_PalettedLines;
                                        }
                                    }
                                    else
                                    {
                                        effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Palette_Steps;
                                        if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                        {
                                            effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Palette_Steps_Contour_Lines;
                                        }
                                        else if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                        {
                                            effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Palette_Steps_Contour_PalettedLines;
                                        }
                                    }
                                }
                                else if (intensitySeriesXAxis.m_fillStyle == IntensityFillStyle.Toned)
                                {
                                    // Toned fill uses one base style regardless of palette type,
                                    // with the same two fast contour variants.
                                    effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Palette_Toned;
                                    if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                    {
                                        effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Palette_Toned_Contour_Lines;
                                    }
                                    else if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                    {
                                        effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Palette_Toned_Contour_PalettedLines;
                                    }
                                }
                                else if (intensitySeriesXAxis.m_fillStyle == IntensityFillStyle.Solid)
                                {
                                    // Solid fill skips the fill draw unless a fast contour type is
                                    // chosen. In that case the contour style is drawn through the
                                    // fill path.
                                    effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Color;
                                    bRenderDataToBitmap = true;
                                    if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                    {
                                        effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Color_Contour_Lines;
                                        bRenderDataToBitmap = false;
                                    }
                                    else if (intensitySeriesXAxis.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                    {
                                        effectIntensityGridEffectStyle = IntensityGridEffectStyle.MainDraw_Clipped_Color_Contour_PalettedLines;
                                        bRenderDataToBitmap = false;
                                    }
                                }

                                // The chosen style is sent as its integer value and committed
                                // before any draw call of this pass.
                                if (bHasFastPaletted3DZones)
                                {
                                    m_rd.CurrentEffectSetValue("effectStyle", (int)effectIntensityGridEffectStyle);

                                    // Verify technique in GPU side
                                    m_rd.CurrentEffectCommitChanges();
                                }

                                // Everything from here to the end of the block is the fill draw,
                                // which also performs the highlight redraws.
                                if (!bRenderDataToBitmap)
                                {
                                    // The highlight state is stored on the series in qqfem on
                                    // every pass.
                                    bool bHighlighted = intensitySeriesXAxis.IsHighlighted();
                                    intensitySeriesXAxis.qqfem = bHighlighted;

                                    // Only mesh series get anti-aliasing for the fill. It is
                                    // switched off again after the effect ends.
                                    if (intensitySeriesXAxis is Charting.SeriesXY.IntensityMeshSeries)
                                    {
                                        m_rd.EnableAntiAlias(true);
                                    }

                                    // A highlighted pixel-rendered series does not open pass 0
                                    // around its normal draw; its highlight redraw below opens
                                    // technique pass 2 or 3 instead.
                                    if (bHighlighted && bPixelMappingRequired)
                                    {
                                        bEffectTechniqueRenderDataToBitmap = true;
                                    }

                                    // Begin and end must stay paired: CurrentEffectEnd below is
                                    // called under the same flag, and pass 0 is ended under the
                                    // same technique-flag test that opened it.
                                    if (bHasFastPaletted3DZones)
                                    {
                                        m_rd.CurrentEffectBegin();
                                        if (!bEffectTechniqueRenderDataToBitmap)
                                        {
                                            m_rd.CurrentEffectBeginPass(0);
                                        }
                                    }

                                    //Draw IntensityData
                                    khrwr(intensitySeriesXAxis, iRenderPass, iinv, bPixelMappingRequired);
                                    if (bHasFastPaletted3DZones)
                                    {
                                        if (!bEffectTechniqueRenderDataToBitmap)
                                        {
                                            m_rd.CurrentEffectEndPass();
                                        }
                                    }

                                    // The highlight redraw uses technique pass 1 by default, 2 for
                                    // a pixel-rendered grid with a gradient palette, and 3 for any
                                    // other palette type. Highlight modes other than Blink and
                                    // Simple draw nothing extra.
                                    if (bHighlighted)
                                    {
                                        int techniqueHighlightBlink = 1;
                                        if (bPixelMappingRequired)
                                        {
                                            if (intensitySeriesXAxis.m_palette.m_type == PaletteType.Gradient)
                                            {
                                                techniqueHighlightBlink = 2;
                                            }
                                            else
                                            {
                                                techniqueHighlightBlink = 3;
                                            }
                                        }

                                        if (intensitySeriesXAxis.m_mouseHighlight == Highlight.Blink)
                                        {
                                            // dsuyx counts blink redraws. It increases once per
                                            // pass of every blinking highlighted series drawn.
                                            dsuyx++;

                                            // Blink swaps in the colours from dsuyf and sets the
                                            // contour line colour to 0.5 before redrawing with the
                                            // highlight technique pass.
                                            if (bHasFastPaletted3DZones)
                                            {
                                                m_rd.CurrentEffectSetValue("gradientPaletteColors", ExtensionsClass.xcxgq(dsuyf));
                                                m_rd.CurrentEffectSetValue("contourLinesColor", .5f);
                                                m_rd.CurrentEffectCommitChanges();
                                                m_rd.CurrentEffectBeginPass(techniqueHighlightBlink);
                                            }

                                            khrwr(intensitySeriesXAxis, iRenderPass, iinv, bPixelMappingRequired);
                                            if (bHasFastPaletted3DZones)
                                            {
                                                m_rd.CurrentEffectEndPass();
                                            }
                                        }
                                        else if (intensitySeriesXAxis.m_mouseHighlight == Highlight.Simple)
                                        {
                                            // Simple highlight redraws with the default
                                            // simple-highlight gradient converted to the effect's
                                            // colour format, and also uses a contour line colour
                                            // of 0.5.
                                            if (bHasFastPaletted3DZones)
                                            {
                                                m_rd.CurrentEffectSetValue("gradientPaletteColors",
                                                    ExtensionsClass.xcxgq(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient)));
                                                m_rd.CurrentEffectSetValue("contourLinesColor", .5f);
                                                m_rd.CurrentEffectCommitChanges();
                                                m_rd.CurrentEffectBeginPass(techniqueHighlightBlink);
                                            }
                                            khrwr(intensitySeriesXAxis, iRenderPass, iinv, bPixelMappingRequired);
                                            if (bHasFastPaletted3DZones)
                                            {
                                                m_rd.CurrentEffectEndPass();
                                            }
                                        }
                                    }
                                    if (bHasFastPaletted3DZones)
                                    {
                                        m_rd.CurrentEffectEnd();
                                    }

                                    m_rd.EnableAntiAlias(false);
                                }
                            }

                            #region Draw contour lines of intensity data
                            // For pass 0, eqtcx chooses which entry of the qqfzl, qqfzn and qqfzp
                            // lists is drawn. For pass 1 the slot stays 0 and the single cached
                            // draw data qqfzm, qqfzo and qqfzq are used instead.
                            int iArraySlot = 0;
                            if (iRenderPass == 0)
                            {
                                iArraySlot = intensitySeriesXAxis.eqtcx();
                            }

                            // Plain and source-point-coloured wireframes or dots take the same
                            // path here: the first draw data of the slot on pass 0, or qqfzm on
                            // pass 1. The checks on list count and slot contents avoid indexing
                            // empty collections.
                            if (intensitySeriesXAxis.m_wireframeType == SurfaceWireframeType.Wireframe ||
                                intensitySeriesXAxis.m_wireframeType == SurfaceWireframeType.Dots)
                            {
                                if (iRenderPass == 0)
                                {
                                    if (intensitySeriesXAxis.qqfzl != null)
                                    {
                                        if (0 < intensitySeriesXAxis.qqfzl.Count)
                                        {
                                            if (0 < intensitySeriesXAxis.qqfzl[iArraySlot].ocxvy.Count)
                                            {
                                                m_rd.DrawWithDrawData(
                                                    intensitySeriesXAxis.qqfzl[iArraySlot].ocxvy[0]);
                                            }
                                        }
                                    }
                                }
                                else if (iRenderPass == 1)
                                {
                                    if (intensitySeriesXAxis.qqfzm != null)
                                    {
                                        m_rd.DrawWithDrawData(intensitySeriesXAxis.qqfzm);
                                    }
                                }
                            }
                            else if (intensitySeriesXAxis.m_wireframeType == SurfaceWireframeType.WireframeSourcePointColored ||
                                intensitySeriesXAxis.m_wireframeType == SurfaceWireframeType.DotsSourcePointColored)
                            {
                                if (iRenderPass == 0)
                                {
                                    if (intensitySeriesXAxis.qqfzl != null)
                                    {
                                        if (0 < intensitySeriesXAxis.qqfzl.Count)
                                        {
                                            if (0 < intensitySeriesXAxis.qqfzl[iArraySlot].ocxvy.Count)
                                            {
                                                m_rd.DrawWithDrawData(
                                                    intensitySeriesXAxis.qqfzl[iArraySlot].ocxvy[0]);
                                            }
                                        }
                                    }
                                }
                                else if (iRenderPass == 1)
                                {
                                    if (intensitySeriesXAxis.qqfzm != null)
                                    {
                                        m_rd.DrawWithDrawData(intensitySeriesXAxis.qqfzm);
                                    }
                                }
                            }
                            else if (intensitySeriesXAxis.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue ||
                                intensitySeriesXAxis.m_wireframeType == SurfaceWireframeType.DotsPaletted)
                            {
                                // Paletted wireframes use whatever effect is current from the fill
                                // step. If it is loaded, the style is the WM_GETTEXTLENGTH
                                // constant for a Steps palette and 16 otherwise, khrwn is called,
                                // and drawing happens inside pass 0. Without a loaded effect the
                                // same draw data is drawn directly.
                                if (m_rd.CurrentEffectLoaded())
                                {
                                    m_rd.CurrentEffectSetTechnique("LightningChart");
                                    if (intensitySeriesXAxis.m_palette.m_type == PaletteType.Steps)
                                    {
                                        m_rd.CurrentEffectSetValue("effectStyle", WM_GETTEXTLENGTH);
                                    }
                                    else
                                    {
                                        m_rd.CurrentEffectSetValue("effectStyle", 16);
                                    }
                                    khrwn(intensitySeriesXAxis);
                                    m_rd.CurrentEffectBegin();
                                    m_rd.CurrentEffectBeginPass(0);
                                    if (iRenderPass == 0)
                                    {
                                        // The null and count checks come first so the slot is only
                                        // indexed when the list has entries.
                                        if (intensitySeriesXAxis.qqfzl != null && 0 < intensitySeriesXAxis.qqfzl.Count && 0 < intensitySeriesXAxis.qqfzl[iArraySlot].ocxvy.Count)
                                        {
                                            m_rd.DrawWithDrawData(intensitySeriesXAxis.qqfzl[iArraySlot].ocxvy[0]);
                                        }
                                    }
                                    else if (iRenderPass == 1)
                                    {
                                        if (intensitySeriesXAxis.qqfzm != null)
                                        {
                                            m_rd.DrawWithDrawData(intensitySeriesXAxis.qqfzm);
                                        }
                                    }
                                    m_rd.CurrentEffectEndPass();
                                    m_rd.CurrentEffectEnd();
                                }
                                else
                                {
                                    if (iRenderPass == 0)
                                    {
                                        if (intensitySeriesXAxis.qqfzl != null && 0 < intensitySeriesXAxis.qqfzl.Count && 0 < intensitySeriesXAxis.qqfzl[iArraySlot].ocxvy.Count)
                                        {
                                            m_rd.DrawWithDrawData(intensitySeriesXAxis.qqfzl[iArraySlot].ocxvy[0]);
                                        }
                                    }
                                    else if (iRenderPass == 1)
                                    {
                                        if (intensitySeriesXAxis.qqfzm != null)
                                        {
                                            m_rd.DrawWithDrawData(intensitySeriesXAxis.qqfzm);
                                        }
                                    }
                                }
                            }
                            #endregion

                            // RENDER CONTOUR LINES //
                            if (iRenderPass == 0)
                            {
                                // The slot is read from eqtcx again before the contour lines and
                                // the pass-0 wireframe below use it.
                                iArraySlot = intensitySeriesXAxis.eqtcx();

                                #region Draw contour line strings
                                // Contour lines for pass 0 are drawn only when qqfzn has entries.
                                // Anti-aliasing follows the contour line style and is turned off
                                // when the block ends.
                                if (0 < intensitySeriesXAxis.qqfzn.Count)
                                {
                                    m_rd.EnableAntiAlias(intensitySeriesXAxis.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                                    DrawData drCutLabelsStencil = null;
                                    int nLabelsCount = 0;
                                    // Labels need a stencil to cut holes from. When the series has
                                    // neither additive nor subtractive areas, dsvft is written as
                                    // the full mask. Otherwise the mask built earlier for the fill
                                    // remains in place.
                                    if (intensitySeriesXAxis.m_contourLabelsOptions.m_bVisible)
                                    {
                                        if (intensitySeriesXAxis.qqgag != null)
                                        {
                                            nLabelsCount = intensitySeriesXAxis.qqgag.Count;

                                            if (intensitySeriesXAxis.m_intensitySeriesStencil == null
                                                || intensitySeriesXAxis.m_intensitySeriesStencil.m_listAdditiveStencilData == null
                                                || intensitySeriesXAxis.m_intensitySeriesStencil.m_listAdditiveStencilData.Count < 1)
                                            {
                                                if (intensitySeriesXAxis.m_intensitySeriesStencil == null
                                                    || intensitySeriesXAxis.m_intensitySeriesStencil.m_listSubtractiveStencilData == null
                                                    || intensitySeriesXAxis.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count < 1)
                                                {
                                                    m_rd.DrawDataAsStencil(dsvft);
                                                }
                                            }
                                        }
                                    }

                                    // Each label's measured rectangle, rotated by the label's
                                    // angle, is cleared from the stencil so the contour lines
                                    // drawn next leave a gap around the text. The draw data is
                                    // disposed right after use.
                                    for (int ila = 0; ila < nLabelsCount; ila++)
                                    {
                                        Arction.RenderingDefinitions.RectangleRD rectLabelMask = intensitySeriesXAxis.qqgag[ila].m_rectFTextMeasured;

                                        drCutLabelsStencil = m_rd.MakeRectangleRotatedDrawData(rectLabelMask, intensitySeriesXAxis.qqgag[ila].m_dAngle, ColorRD.White);
                                        m_rd.ClearDataFromStencil(drCutLabelsStencil);
                                        DrawData.DisposeAndNull(ref drCutLabelsStencil);
                                    }

                                    // Every draw data in the chosen slot of qqfzn is drawn, after
                                    // all label holes have been cut.
                                    foreach (DrawData drawdata in intensitySeriesXAxis.qqfzn[iArraySlot].ocxvy)
                                    {
                                        m_rd.DrawWithDrawData(drawdata);
                                    }

                                    // The stencil is switched off after the lines so that it no
                                    // longer limits drawing while the label step below runs.
                                    m_rd.DisableStencil();

                                    //For Palette's subtractive and additive stencil
                                    if (intensitySeriesXAxis.m_contourLabelsOptions.m_bVisible)
                                    {
                                        // The stencil areas are written again before the label
                                        // text. The last argument of DrawRotatedContourStringBatch
                                        // is true when either area list has entries, even if
                                        // ApplyAdditiveStencil found no non-empty group.
                                        // bAnyStencilAtached is overwritten here by the additive
                                        // result.
                                        if (intensitySeriesXAxis.qqgag != null)
                                        {
                                            bool bAnyStencilAtachedAdditive = false;

                                            if (intensitySeriesXAxis.m_intensitySeriesStencil != null)
                                            {
                                                if (intensitySeriesXAxis.m_intensitySeriesStencil.m_listAdditiveStencilData != null)
                                                {
                                                    if (0 < intensitySeriesXAxis.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                                    {
                                                        bAnyStencilAtached = ApplyAdditiveStencil(intensitySeriesXAxis);
                                                        bAnyStencilAtachedAdditive = true;
                                                    }
                                                }
                                            }

                                            if (intensitySeriesXAxis.m_intensitySeriesStencil != null)
                                            {
                                                if (intensitySeriesXAxis.m_intensitySeriesStencil.m_listSubtractiveStencilData != null)
                                                {
                                                    if (0 < intensitySeriesXAxis.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                                    {
                                                        ApplySubtractiveStencil(intensitySeriesXAxis, bAnyStencilAtached);
                                                        bAnyStencilAtachedAdditive = true;
                                                    }
                                                }
                                            }
                                            if (bAnyStencilAtachedAdditive)
                                            {
                                                m_rd.DrawRotatedContourStringBatch(intensitySeriesXAxis.qqgag, true);
                                            }
                                            else
                                            {
                                                m_rd.DrawRotatedContourStringBatch(intensitySeriesXAxis.qqgag, false);
                                            }
                                        }
                                    }

                                    m_rd.EnableAntiAlias(false);
                                }
                                #endregion
                            }
                            else
                            {
                                #region Draw contour line strings
                                // Pass 1 draws contour lines from the single list qqfzo, skipping
                                // the block when it is null, and otherwise follows the same order
                                // as pass 0: mask, label holes, lines, stencil off, labels.
                                if (intensitySeriesXAxis.qqfzo != null)
                                {
                                    m_rd.EnableAntiAlias(intensitySeriesXAxis.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                                    DrawData drCutLabelsStencil = null;
                                    int nLabelsCount = 0;

                                    if (intensitySeriesXAxis.m_contourLabelsOptions.m_bVisible)
                                    {
                                        if (intensitySeriesXAxis.qqgah != null)
                                        {
                                            nLabelsCount = intensitySeriesXAxis.qqgah.Count;
                                            if (intensitySeriesXAxis.m_intensitySeriesStencil == null
                                                || intensitySeriesXAxis.m_intensitySeriesStencil.m_listAdditiveStencilData == null
                                                || intensitySeriesXAxis.m_intensitySeriesStencil.m_listAdditiveStencilData.Count < 1)
                                            {
                                                if (intensitySeriesXAxis.m_intensitySeriesStencil == null
                                                    || intensitySeriesXAxis.m_intensitySeriesStencil.m_listSubtractiveStencilData == null
                                                    || intensitySeriesXAxis.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count < 1)
                                                {
                                                    m_rd.DrawDataAsStencil(dsvft);
                                                }
                                            }
                                        }
                                    }

                                    for (int ila = 0; ila < nLabelsCount; ila++)
                                    {
                                        Arction.RenderingDefinitions.RectangleRD rectLabelMask = intensitySeriesXAxis.qqgah[ila].m_rectFTextMeasured;
                                        // Only the middle half of the label's height is cut from
                                        // the lines. Example: Y 100 with height 20 becomes Y 105
                                        // with height 10.
                                        rectLabelMask.Y += rectLabelMask.Height / 4f;
                                        rectLabelMask.Height = rectLabelMask.Height / 2f;

                                        drCutLabelsStencil = m_rd.MakeRectangleRotatedDrawData(rectLabelMask, intensitySeriesXAxis.qqgah[ila].m_dAngle, ColorRD.White);
                                        m_rd.ClearDataFromStencil(drCutLabelsStencil);
                                        DrawData.Dispose(drCutLabelsStencil);
                                    }
                                    // Clearing the reference after the loop leaves no live handle
                                    // behind, including when there were no labels.
                                    DrawData.DisposeAndNull(ref drCutLabelsStencil);

                                    // All of qqfzo is drawn; pass 1 has no slot selection.
                                    foreach (var drawdata in intensitySeriesXAxis.qqfzo)
                                    {
                                        m_rd.DrawWithDrawData(drawdata);
                                    }

                                    m_rd.DisableStencil();

                                    //For Palette's subtractive and additive stencil
                                    if (intensitySeriesXAxis.m_contourLabelsOptions.m_bVisible)
                                    {
                                        if (intensitySeriesXAxis.qqgah != null)
                                        {
                                            bool bAnyStencilAtachedAdditive = false;

                                            if (intensitySeriesXAxis.m_intensitySeriesStencil != null)
                                            {
                                                if (intensitySeriesXAxis.m_intensitySeriesStencil.m_listAdditiveStencilData != null)
                                                {
                                                    if (0 < intensitySeriesXAxis.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                                    {
                                                        bAnyStencilAtached = ApplyAdditiveStencil(intensitySeriesXAxis);
                                                        bAnyStencilAtachedAdditive = true;
                                                    }
                                                }
                                            }

                                            if (intensitySeriesXAxis.m_intensitySeriesStencil != null)
                                            {
                                                if (intensitySeriesXAxis.m_intensitySeriesStencil.m_listSubtractiveStencilData != null)
                                                {
                                                    if (0 < intensitySeriesXAxis.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                                    {
                                                        ApplySubtractiveStencil(intensitySeriesXAxis, bAnyStencilAtached);
                                                        bAnyStencilAtachedAdditive = true;
                                                    }
                                                }
                                            }
                                            if (bAnyStencilAtachedAdditive)
                                            {
                                                m_rd.DrawRotatedContourStringBatch(intensitySeriesXAxis.qqgah, true);
                                            }
                                            else
                                            {
                                                m_rd.DrawRotatedContourStringBatch(intensitySeriesXAxis.qqgah, false);
                                            }
                                        }
                                    }

                                    m_rd.EnableAntiAlias(false);
                                }
                                #endregion
                            }

                            #region Wire frame
                            // The wireframe in qqfzp for the pass-0 slot, or qqfzq for pass 1, is
                            // drawn with anti-aliasing enabled only for that call.
                            if (iRenderPass == 0)
                            {
                                if (0 < intensitySeriesXAxis.qqfzp[iArraySlot].ocxvy.Count)
                                {
                                    m_rd.EnableAntiAlias(true);
                                    m_rd.DrawWithDrawData(intensitySeriesXAxis.qqfzp[iArraySlot].ocxvy[0]);
                                    m_rd.EnableAntiAlias(false);
                                }
                            }
                            else
                            {
                                if (intensitySeriesXAxis.qqfzq != null)
                                {
                                    m_rd.EnableAntiAlias(true);
                                    m_rd.DrawWithDrawData(intensitySeriesXAxis.qqfzq);
                                    m_rd.EnableAntiAlias(false);
                                }
                            }
                            #endregion

                            // The stencil is switched off at the end of each drawn series; the
                            // next series clears and rebuilds its own mask.
                            m_rd.DisableStencil();
                        }
                    }
                }
            }
            // Runs after the loop on every path that reached it, including when every series was
            // skipped. It sets culling back to counterclockwise after it was switched off per
            // series.
            m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
        }

        /// <summary>
        /// Writes the series' additive stencil areas into the stencil and returns true when at
        /// least one draw data group is non-null and non-empty. Each area holds groups of draw data
        /// in qqgkg, with a parallel flag array per group in qqgkh. The caller must ensure
        /// m_intensitySeriesStencil and its additive list are non-null.
        /// </summary>
        private bool ApplyAdditiveStencil(Charting.SeriesXY.IntensitySeriesBase series)
        {
            bool rslt = false;

            IList<Maps.StencilArea> listAdditive = series.m_intensitySeriesStencil.m_listAdditiveStencilData;
            int iStencilAreasCount = listAdditive.Count;
            for (int iStencilAreas = 0; iStencilAreas < iStencilAreasCount; iStencilAreas++)
            {
                if (listAdditive[iStencilAreas].qqgkg != null)
                {
                    int nDrawDataGroups = listAdditive[iStencilAreas].qqgkg.Count;
                    bool bIgnoreHoles = listAdditive[iStencilAreas].m_bIgnoreHoles;
                    for (int iGroup = 0; iGroup < nDrawDataGroups; iGroup++)
                    {
                        var drawDatas = listAdditive[iStencilAreas].qqgkg[iGroup];
                        // Null or empty groups are skipped and do not make the result true, so an
                        // area whose groups are all empty leaves the result false.
                        if (drawDatas == null || drawDatas.Length == 0)
                        {
                            continue;
                        }

                        rslt = true;

                        // qqgkh must have an entry for every group, and when holes are not ignored
                        // each flag array must be at least as long as its draw data array, since
                        // both are read by the same index.
                        bool[] vals = listAdditive[iStencilAreas].qqgkh[iGroup];
                        int nDrawableCount = drawDatas.Length;

                        // With m_bIgnoreHoles every drawable is written and the flags are not
                        // read. Otherwise a true flag clears its drawable and a false flag writes
                        // it. Example: flags false, true, false write the first and third and
                        // clear the second.
                        if (bIgnoreHoles)
                        {
                            // Ignore holes from mask
                            for (int iDrawables = 0; iDrawables < nDrawableCount; iDrawables++)
                            {
                                m_rd.DrawDataAsStencil(drawDatas[iDrawables]);
                            }
                        }
                        else
                        {
                            // Add or subtract values from mask
                            for (int iDrawables = 0; iDrawables < nDrawableCount; iDrawables++)
                            {
                                if (vals[iDrawables])
                                {
                                    m_rd.ClearDataFromStencil(drawDatas[iDrawables]);
                                }
                                else
                                {
                                    m_rd.DrawDataAsStencil(drawDatas[iDrawables]);
                                }
                            }
                        }
                    }
                }
            }

            return rslt;
        }

        /// <summary>
        /// Applies the series' subtractive stencil areas, using the same group and flag layout as
        /// the additive ones. Its effect depends on bAdditiveApplied, which the caller takes from
        /// ApplyAdditiveStencil. The caller must ensure the subtractive list is non-null.
        /// </summary>
        private void ApplySubtractiveStencil(Charting.SeriesXY.IntensitySeriesBase series, bool bAdditiveApplied)
        {
            var listSubtractive = series.m_intensitySeriesStencil.m_listSubtractiveStencilData;
            int nStencilAreasCount = listSubtractive.Count;
            for (int iStencilAreas = 0; iStencilAreas < nStencilAreasCount; iStencilAreas++)
            {
                if (listSubtractive[iStencilAreas].qqgkg != null)
                {
                    int nDrawDataGroups = listSubtractive[iStencilAreas].qqgkg.Count;
                    bool bIgnoreHoles = listSubtractive[iStencilAreas].m_bIgnoreHoles;
                    for (int iGroup = 0; iGroup < nDrawDataGroups; iGroup++)
                    {
                        DrawData[] drawDatas = listSubtractive[iStencilAreas].qqgkg[iGroup];
                        // Null or empty groups are skipped, as in the additive pass.
                        if (drawDatas == null || drawDatas.Length == 0)
                        {
                            continue;
                        }
                        bool[] vals = listSubtractive[iStencilAreas].qqgkh[iGroup];
                        int nDrawableCount = drawDatas.Length;
                        // Ignoring holes without an additive mask does nothing. With one, only
                        // drawables flagged false are cleared.
                        if (bIgnoreHoles)
                        {
                            // Ignore holes from mask
                            if (bAdditiveApplied)
                            {
                                for (int iDrawables = 0; iDrawables < nDrawableCount; iDrawables++)
                                {
                                    if (!vals[iDrawables])
                                    {
                                        m_rd.ClearDataFromStencil(drawDatas[iDrawables]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Add or subtract values from mask
                            if (bAdditiveApplied)
                            {
                                for (int iDrawables = 0; iDrawables < nDrawableCount; iDrawables++)
                                {
                                    if (vals[iDrawables])
                                    {
                                        m_rd.DrawDataAsStencil(drawDatas[iDrawables]);
                                    }
                                    else
                                    {
                                        m_rd.ClearDataFromStencil(drawDatas[iDrawables]);
                                    }
                                }
                            }
                            else
                            {
                                for (int iDrawables = 0; iDrawables < nDrawableCount; iDrawables++)
                                {
                                    if (vals[iDrawables])
                                    {
                                        m_rd.DrawDataAsStencil(drawDatas[iDrawables]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
