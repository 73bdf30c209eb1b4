/*
 * Draws the intensity series of one X axis for one of two shading stages through the render device
 * m_rd, and provides the two helpers that write a series' additive and subtractive stencil areas.
 * The main method returns early unless a visible series exists. It then loads one CLUT effect
 * sized to the largest palette, takes the clip rectangle in force, and creates the shared
 * rectangle rdxqx once. For each series it resolves the axes and sets a clip and stencil. It
 * rebuilds vertex data when needed, picks a PixelRenderType from fill style and contour type, and
 * draws the fill passes, the highlight, wireframe, contour lines with label cut-outs, and start
 * points. Culling is switched off per drawn series and set back to counter-clockwise once the loop
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Automation.Peers;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using Arction.Wpf.ChartingMVVM.Maps;
using SharpDX.Mathematics.Interop;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region PrepareCoreRendering_IntensityGrids
        /// <summary>
        /// Renders one stage of every intensity series tied to axisXParent. iShadingStyleStage must
        /// be 0 or 1. dVisibleRangeXMin and dVisibleRangeXMax bound stencil and vertex creation.
        /// bTooGridsItRequireStencil forces each drawn series to invalidate its stencil and to
        /// rebuild its vertex data for this stage.
        /// </summary>
        void PrepareCoreRendering_IntensityGrids(AxisX axisXParent, double dVisibleRangeXMin, double dVisibleRangeXMax, int iShadingStyleStage, double dTimeStampRange, int iClipRectYoffset, bool bTooGridsItRequireStencil)
        {
            // Returns before any device or view access when _featureNumbers[8] is zero.
            if (_featureNumbers[8] == 0) return;
            // Both the render device and the XY view are used throughout without further checks,
            // so either being null ends the call.
            if (m_rd == null || m_viewXY == null) return;
            // The stage is used below as an index into per-series flags and selects which buffers
            // and draw data are used, so only 0 and 1 get through.
            if (iShadingStyleStage < 0 || 1 < iShadingStyleStage) return;

            // The view narrows its intensity series to those of axisXParent. The list is walked
            // three times: to find a visible series, to size the effect, and to draw.
            IList<IntensitySeriesBase> listIntsFiltered = m_viewXY.GetIntensitySeriesOfAxisX(axisXParent);

            // No series for this axis means there is nothing to draw and no device state to
            // change.
            if (listIntsFiltered.Count < 1) return;


            // Quick scan for at least one visible series. Without one, the call returns before it
            // loads an effect, reads the clip rectangle or touches culling.
            bool bFound = false;
            foreach (var intServi in listIntsFiltered)
            {
                if (intServi.m_bVisible == false) continue;

                bFound = true;
                break;
            }
            if (bFound == false) return;
            // Largest palette step count among visible series whose palette has steps. It stays 0
            // when none qualify, and then no value-coloured series can be found either.
            int iColorStepCountMax = 0;
            bool bAnyOfTheIntensityGridsHasFancyStencil = false;
            // Sizing pass. Hidden series and series with a null palette, null step list or empty
            // step list are skipped, so they neither raise the maximum nor get their palette
            // invalidated or their value colouring checked.
            foreach (IntensitySeriesBase isi in listIntsFiltered)
            {
                if (isi.m_bVisible == false) continue;
                if (isi.m_palette == null) continue;
                if (isi.m_palette.m_listSteps == null) continue;
                int iCount1 = isi.m_palette.m_listSteps.Count;
                // An empty palette is skipped here, so such a series can never ask for the CLUT
                // effect by itself.
                if (iCount1 < 1) continue;
                if (iCount1 > iColorStepCountMax) iColorStepCountMax = iCount1;
                if (isi != null)
                    isi.InvalidatePalette(m_viewXY);
                // A single value-coloured series is enough to load the CLUT effect, which is then
                // shared by all value-coloured series of this axis.
                if (isi.UsesValueColoring())
                {
                    bAnyOfTheIntensityGridsHasFancyStencil = true;
                }
            }

            // Prepare only when have intensity series.
            Object effect = null;
            // The CLUT effect is sized by the largest palette step count. Example: visible
            // palettes with 3 and 12 steps load it with 12. If no visible series colours by value,
            // effect stays null and nothing is loaded.
            if (bAnyOfTheIntensityGridsHasFancyStencil)
            {
                // The effect object is kept in a local and set as current for each value-coloured
                // series inside the loop.
                effect = m_rd.LoadEffect(EffectFlags.CLUT, new int[] { iColorStepCountMax });
            }
            // Get bool at once before loop
            bool hideEmbeddedSeries = false;

            // Clip rectangle in force on entry. Every series starts from it, and a series limited
            // to its Y segment is intersected with it, so no series clips outside it.
            RectangleRD rectFClipBefore = m_rd.GetClipRect();

            // Layered is assumed when the view has no axis layout. Only Stacked and Segmented
            // layouts narrow a series' clip to its Y segment.
            YAxesLayout yAxesLayout = YAxesLayout.Layered; // Default
            if (m_viewXY.m_axisLayout != null) yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            // Had to move this here.. This cannot be made on every render call!
            // Must know that work is done on separate thread...
            if (this.rdxqx == null)
                m_rd.MakeRectangle(m_viewXY.Zero, 0.0, ColorRD.White, ColorRD.White, ref this.rdxqx);

            #region foreach IntensitySeriesBase
            // Drawing loop. A series skipped by continue before its clip is set leaves the clip
            // and stencil as the previous series left them.
            foreach (IntensitySeriesBase isi in listIntsFiltered)
            {
                // Series flagged with m_intensityGridIsTooBig are skipped before any other check
                // or state change.
                if (isi.m_intensityGridIsTooBig) continue;

                // An out-of-range Y axis index is reset to 0 on the series itself. Example: with 2
                // Y axes and index 5, the index becomes 0. With no Y axes, any index of 0 or more
                // is reset to 0, and the lookup below then skips the series unless it already
                // caches a Y axis.
                int iYCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
                if (iYCount <= isi.m_iAssignYAxisIndex)
                    isi.m_iAssignYAxisIndex = 0;

                // Skip series that aren't assigned to an axis and axis X
                if (isi.m_iAssignYAxisIndex < 0) continue;
                if (isi.m_iAssignXAxisIndex < 0) continue;

                // hideEmbeddedSeries is declared once outside the loop and updated here by ref for
                // each series, before the visibility checks read it.
                isi.GetHideEmbeddedSeries(ref hideEmbeddedSeries);

                // Skip invisible and master/embedded series
                if (isi.m_bVisible == false) continue;
                if (hideEmbeddedSeries == true) continue;

                // This flag gates every effect call below, including technique, parameters,
                // Begin/End and passes. Those calls are made only for value-coloured series.
                bool bFastGridZoneRendering = false;

                // CLUT effect must be set even if it is not used because otherwise DrawWithDrawData fails after text drawing, if there is no data.
                if (isi.UsesValueColoring())
                {
                    // Only series that colour by value use the CLUT effect, and such a series is skipped
                    // entirely if the effect did not load. All other series run with no effect
                    // set.
                    bFastGridZoneRendering = true;
                    m_rd.CurrentEffectSet(effect);
                    // Setting the effect comes first so that its loaded state can be checked for
                    // this series.
                    if (m_rd.CurrentEffectLoaded() == false) continue;
                }
                else
                {
                    bFastGridZoneRendering = false;
                    // Clearing the current effect keeps a value-coloured series' CLUT effect from
                    // staying bound while a plain series draws.
                    m_rd.CurrentEffectSet(null);
                }

                // Might be needed later on by something else too
                if (isi.m_yAxis == null)
                {
                    // The Y axis is cached on the series from its index. If the index is still out
                    // of range, the series is skipped for this call.
                    if (isi.m_iAssignYAxisIndex >= 0 && iYCount > isi.m_iAssignYAxisIndex)
                        isi.m_yAxis = m_viewXY.m_listYAxes[isi.m_iAssignYAxisIndex];
                    else continue;
                }
                // Might be needed later on by something else too
                if (isi.m_xAxis == null)
                {
                    // Same caching for the X axis. A negative index, an index past the list, or a
                    // null X axis list skips the series.
                    if (isi.m_iAssignXAxisIndex < 0) continue;
                    if ( ((m_viewXY.m_listXAxes!=null) ? m_viewXY.m_listXAxes.Count : 0) <= isi.m_iAssignXAxisIndex) continue;
                    isi.m_xAxis = m_viewXY.m_listXAxes[isi.m_iAssignXAxisIndex];
                }

                // Only series whose cached X axis is axisXParent get a clip, stencil and any
                // drawing in this call.
                if (axisXParent == isi.m_xAxis)
                {
                    float rectFTop, rectFHeight;
                    // The Y axis gives the top and height of its graph segment. They feed the
                    // clip, the complete stencil data and the stencil creation.
                    isi.m_yAxis.GetGraphSegmentTopAndHeight(out rectFTop, out rectFHeight);
                    RectangleRD rectFClip = rectFClipBefore;
                    // With m_bLimitYToStackSegment in a Stacked or Segmented layout, the clip
                    // keeps the entry clip's horizontal extent, takes the segment's vertical
                    // extent, and is then intersected with the entry clip. Example: entry clip
                    // from 0 with height 400 and a segment at 200 with height 300 give a clip from
                    // 200 to 400.
                    if (isi.m_bLimitYToStackSegment)
                    {
                        if (yAxesLayout == YAxesLayout.Stacked ||
                            yAxesLayout == YAxesLayout.Segmented)
                        {
                            rectFClip = new RectangleRD(rectFClipBefore.Left, rectFTop, rectFClipBefore.Width, rectFHeight);
                            rectFClip.Intersect(rectFClipBefore);
                        }
                    }
                    // The clip is set per series, so each series draws within its own rectangle.
                    m_rd.SetClipRect(rectFClip);

                    // Reset all to power up after negative intensity values.
                    m_rd.ClearStencil(rdxmq, 0);


                    // Disable culling, so that direction of marking polygons onto stencil does not matter in stencil testing
                    m_rd.SetRenderState<Cull>(RenderState.CULLING_MODE, Cull.NONE);



                    // The stencil is invalidated when this stage's grid-changed flag is set or
                    // when the caller forces stencil use.
                    if (isi.m_bGridGizeChangedSincePreviousRendering[iShadingStyleStage] || bTooGridsItRequireStencil)
                    {
                        isi.InvalidateStencil();
                    }

                    // Becomes true once an additive area has written at least one non-empty shape.
                    // It then changes how subtractive shapes are applied and stops the filler
                    // rectangle from being drawn below.
                    bool bIgnoreViewHolesIfStencilIsRaised = false;

                    // Additive areas are applied before subtractive ones because the subtractive
                    // pass reads the additive result through this flag.
                    if (isi.m_intensitySeriesStencil != null &&
                         isi.m_intensitySeriesStencil.m_listAdditiveStencilData != null
                        && 0 < isi.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                    {
                        // ACTIVATE ADDITIVE STENCIL
                        bIgnoreViewHolesIfStencilIsRaised = ActivateAdditiveStencil(isi);
                    }

                    if (isi.m_intensitySeriesStencil != null &&
                        isi.m_intensitySeriesStencil.m_listSubtractiveStencilData != null
                        && 0 < isi.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                    {
                        // ACTIVATE SUBTRACTIVE STENCIL
                        ActivateSubtractiveStencil(isi, bIgnoreViewHolesIfStencilIsRaised);
                    }

                    // Separated stencil raising from rendering to make highlight rendering simpler. Otherwise, stencil must be raised for series again when rendering highlight.
                    // The changes are visible in CreateStencilForHighlightDrawData and PrepareCoreRendering too.





                    #region m_stencil != null
                    if (isi.m_stencil != null)
                    {
                        // Create complete DrawData that contains pixel data for the whole clip rectangle.
                        // This is necessary to fill out the whole stencil buffer with some filler color that is later replaced.
                        DrawData drawDataCompleteStencil = CreateCompleteStencilDrawData(isi, dVisibleRangeXMin, dVisibleRangeXMax, rectFTop, rectFHeight);

                        // Any data that was set as stencil before, must be ignored.
                        if (bIgnoreViewHolesIfStencilIsRaised == false)
                        {
                            // Draw stencil filler color.
                            m_rd.DrawDataAsStencil(rdxqx);
                        }

                        // Additive or Subtractive (or none) console viewports are ignored, so that everything will be drawn in the whole clip rectangle.
                        m_rd.ClearDataFromStencil(drawDataCompleteStencil);

                        // The complete stencil data is only needed for this clear, so it is
                        // released straight away.
                        DrawData.Dispose(drawDataCompleteStencil);
                    }
                    else
                    {
                        // A series without a stencil has its current-view draw data reference
                        // cleared.
                        isi.m_rectFCurrentViewDrawData = null;
                    }
                    #endregion

                    // Step 1 = Fill mode
                    // Step 2 = Outline mode

                    bool bHack = false;
                    // Forcing stencil also marks this stage's grid as changed on the series, so
                    // the vertex rebuild below runs for it.
                    if (bTooGridsItRequireStencil)
                    {
                        isi.m_bGridGizeChangedSincePreviousRendering[iShadingStyleStage] = true;
                    }

                    // Vertex data is rebuilt when the stage's changed flag is set or when the
                    // stage has no buffers. Stage 0 needs both m_vertexBufferDrawData and
                    // m_IndexBufferRiangleStrips to be null; stage 1 needs both
                    // m_vertexBufferLines and m_drawDataGridLineZoneStack to be null.
                    if (isi.m_bGridGizeChangedSincePreviousRendering[iShadingStyleStage] || // If had stencil/clipping, need to reupdate
                        (iShadingStyleStage == 0 &&
                            isi.m_vertexBufferDrawData == null &&
                            isi.m_IndexBufferRiangleStrips == null
                        || iShadingStyleStage == 1 &&
                            isi.m_vertexBufferLines == null &&
                            isi.m_drawDataGridLineZoneStack == null
                        ))
                    {
                        float rectFTop2 = 0, rectFHeight2 = 0;
                        // The segment is read again through m_listYAxes at the assigned index
                        // rather than through the cached m_yAxis.
                        m_viewXY.m_listYAxes[isi.m_iAssignYAxisIndex].GetGraphSegmentTopAndHeight(out rectFTop2, out rectFHeight2);
                        // Builds the stage's vertex data over the visible X range and this Y
                        // segment.
                        isi.CreateVertexBufferDrawData(dVisibleRangeXMin, dVisibleRangeXMax, iShadingStyleStage, rectFTop2, rectFHeight2);
                    }

                    bool isUsingNativeRendering = false;

                    IntensityGridSeries gridSeries = null;
                    // Only IntensityGridSeries can use native pixel rendering, taken from
                    // m_bPixelRendering. For other series gridSeries stays null and native
                    // rendering stays off.
                    if (isi is IntensityGridSeries)
                    {
                        gridSeries = (IntensityGridSeries)isi;

                        isUsingNativeRendering = gridSeries.m_bPixelRendering;
                    }

                    if (bFastGridZoneRendering)
                    {
                        // Value-coloured series set the ReducedVarianceFilter technique and shared
                        // shader inputs once per series: highlight mesh colour, contour line
                        // colour and half of m_dFastContourZoneRange. Example: a zone range of 10
                        // sends 5.
                        m_rd.CurrentEffectSetTechnique(Tags.TAG_Effect_Technique_ReducedVarianceFilter);
                        m_rd.CurrentEffectSetValue<RawColor4>(Tags.TAG_CurrentEffectParameter_clHighlightedMesh, isi.m_mesh3DcolorHighlight.ToRawColor4());
                        m_rd.CurrentEffectSetValue<RawColor4>(Tags.TAG_CurrentEffectParameter_clOutlines, isi.m_contourLineStyle.m_color.ToRawColor4());
                        m_rd.CurrentEffectSetValue<float>(Tags.TAG_CurrentEffectParameter_fQuadDeltaQuad, (float)(isi.m_dFastContourZoneRange / 2.0));
                    }


                    // Pass count: one normally, two with cross-triangulation. The pass index
                    // decides below between normal and XTRI types and palette values.
                    int iUse2PassesForTexturedMesh = 1;	// Default, use only normal mode.
                    if (isi.m_bUseCrossTriangulating) iUse2PassesForTexturedMesh++;	// Cross-triangulations requested. Add one additional iteration to render the same area another time with different triangulation.
                    if (isi is IntensityGridSeries)
                    {
                        // Native pixel rendering forces a single pass even when
                        // cross-triangulation is requested.
                        isUsingNativeRendering = gridSeries.m_bPixelRendering;
                        if (isUsingNativeRendering)
                        {
                            iUse2PassesForTexturedMesh = 1;	// Currently not implemented for native mode.
                        }
                    }
                    // Set by native Toned or FromSurfacePoints fills, or by a highlight in native
                    // mode. While it is true, pass 0 is not opened or closed around the main draw.
                    bool bWillCreateStencilForPixelRendering = false;
                    // Each pass picks a PixelRenderType and, unless bHack is set, draws the fill
                    // and any highlight. bHack and bWillCreateStencilForPixelRendering keep their
                    // values from one pass to the next.
                    for (int iPass = 0; iPass < iUse2PassesForTexturedMesh; iPass++)
                    {
                        if (bFastGridZoneRendering)
                        {
                            // Palette shader values are set per pass. The second argument is true
                            // only on the cross-triangulation pass.
                            SetPaletteEffectValues(isi.m_palette, iPass == 1);
                        }

                        // DEFAULT remains when no branch assigns a type, for example for native
                        // Toned, Simple or FromSurfacePoints fills.
                        PixelRenderType pix = PixelRenderType.DEFAULT;
                        if (isUsingNativeRendering)
                        {
                            // In native mode, Toned and FromSurfacePoints ask for a stencil,
                            // Simple sets bHack so no fill is drawn, and Paletted picks a native
                            // paletted type. Paletted or any other fill style keeps bFindGradient
                            // true.
                            bool bFindGradient = true;
                            if (isi.m_fillStyle == IntensityFillStyle.Toned)
                            {
                                bWillCreateStencilForPixelRendering = true;
                                bFindGradient = false;
                            }
                            else if (isi.m_fillStyle == IntensityFillStyle.Simple)
                            {
                                bHack = true;
                                bFindGradient = false;
                            }
                            else if (isi.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                            {
                                bWillCreateStencilForPixelRendering = true;
                                bFindGradient = false;
                            }
                            else if (isi.m_fillStyle == IntensityFillStyle.Paletted)
                            {
                                // A gradient palette uses PALETTED_NATIVE. Any other palette type
                                // uses CUSTOM_PALETTED_NATIVE.
                                if (isi.m_palette.m_type == PaletteType.Gradient)
                                {
                                    pix = PixelRenderType.PALETTED_NATIVE;
                                }
                                else
                                {
                                    pix = PixelRenderType.CUSTOM_PALETTED_NATIVE;
                                }
                            }

                            if (bFastGridZoneRendering)
                            {
                                // The grid's gradient and colour images are bound only when
                                // bFindGradient held, that is, for native fills other than Toned,
                                // Simple and FromSurfacePoints.
                                if (bFindGradient)
                                {
                                    m_rd.CurrentEffectSetValue(Tags.TAG_CurrentEffectParameter_tThicknessRamp, gridSeries.m_image_Gradient);
                                    m_rd.CurrentEffectSetValue(Tags.TAG_CurrentEffectParameter_tColors, gridSeries.m_image_Colors);
                                }
                            }
                        }
                        else if (isi.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                        {
                            // Non-native fills take a base type per fill style. FastColorZones
                            // moves it to the value-zone variant and FastPalettedZones to the
                            // palette-zone variant, while any other contour type keeps the base.
                            // FromSurfacePoints alone has XTRI variants for pass 1.
                            if (iPass == 0)
                            {
                                // NORMAL MODE
                                pix = PixelRenderType.FROM_SURFACE_POINTS;
                                if (isi.m_contourLineType == ContourLineTypeXY.FastColorZones) pix = PixelRenderType.FROM_SURFACE_POINTS_WITH_VALUE_ZONES;
                                else if (isi.m_contourLineType == ContourLineTypeXY.FastPalettedZones) pix = PixelRenderType.FROM_SURFACE_POINTS_WITH_PALETTE_ZONES;
                            }
                            else
                            {
                                // XTRI MODE
                                pix = PixelRenderType.FROM_SURFACE_POINTS_XTRI;
                                if (isi.m_contourLineType == ContourLineTypeXY.FastColorZones) pix = PixelRenderType.FROM_SURFACE_POINTS_WITH_VALUE_ZONES_XTRI;
                                else if (isi.m_contourLineType == ContourLineTypeXY.FastPalettedZones) pix = PixelRenderType.FROM_SURFACE_POINTS_WITH_PALETTE_ZONES_XTRI;
                            }
                        }
                        else if (isi.m_fillStyle == IntensityFillStyle.Paletted)
                        {
                            // Paletted fills choose the PALETTED or CUSTOM_PALETTED family by
                            // palette type, then refine by contour type. Example: a non-gradient
                            // palette with FastPalettedZones yields
                            // CUSTOM_PALETTED_WITH_PALETTE_ZONES.
                            if (isi.m_palette.m_type == PaletteType.Gradient)
                            {
                                pix = PixelRenderType.PALETTED;
                                if (isi.m_contourLineType == ContourLineTypeXY.FastColorZones) pix = PixelRenderType.PALETTED_WITH_VALUE_ZONES;
                                else if (isi.m_contourLineType == ContourLineTypeXY.FastPalettedZones) pix = PixelRenderType.PALETTED_WITH_PALETTE_ZONES;
                            }
                            else
                            {
                                pix = PixelRenderType.CUSTOM_PALETTED;
                                if (isi.m_contourLineType == ContourLineTypeXY.FastColorZones) pix = PixelRenderType.CUSTOM_PALETTED_WITH_VALUE_ZONES;
                                else if (isi.m_contourLineType == ContourLineTypeXY.FastPalettedZones) pix = PixelRenderType.CUSTOM_PALETTED_WITH_PALETTE_ZONES;
                            }
                        }
                        else if (isi.m_fillStyle == IntensityFillStyle.Toned)
                        {
                            // Toned has no XTRI variant, so a cross-triangulation pass reuses the
                            // same type as pass 0.
                            pix = PixelRenderType.TONED;
                            if (isi.m_contourLineType == ContourLineTypeXY.FastColorZones) pix = PixelRenderType.TONED_WITH_VALUE_ZONES;
                            else if (isi.m_contourLineType == ContourLineTypeXY.FastPalettedZones) pix = PixelRenderType.TONED_WITH_PALETTE_ZONES;
                        }
                        else if (isi.m_fillStyle == IntensityFillStyle.Simple)
                        {
                            // A Simple fill without zone contours sets bHack, which skips the fill
                            // and highlight draws for the pass. Either zone contour type clears
                            // bHack again so that the zone variant is drawn.
                            pix = PixelRenderType.SIMPLE;
                            bHack = true;
                            if (isi.m_contourLineType == ContourLineTypeXY.FastColorZones)
                            {
                                pix = PixelRenderType.SIMPLE_WITH_VALUE_ZONES;
                                bHack = false;
                            }
                            else if (isi.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                            {
                                pix = PixelRenderType.SIMPLE_WITH_PALETTE_ZONES;
                                bHack = false;
                            }
                        }

                        if (bFastGridZoneRendering)
                        {
                            // The chosen type goes to the shader as an int and is committed before
                            // the effect begins.
                            m_rd.CurrentEffectSetValue(Tags.TAG_CurrentEffectParameter_iRenderingType, (int)pix);
                            m_rd.CurrentEffectCommitChanges();
                        }

                        if (bHack == false)
                        {
                            // Whether the series is highlighted is recorded on it as
                            // m_bHighlightRenderingExecuted each time a fill pass runs.
                            bool bHighlightFramedOutsideRangeExists = isi.IsHighlighted();
                            isi.m_bHighlightRenderingExecuted = bHighlightFramedOutsideRangeExists;

                            // Mesh series draw their fill with anti-aliasing. It is switched off
                            // again after the effect ends.
                            if (isi is IntensityMeshSeries)
                            {
                                // For quads.
                                m_rd.EnableAntiAlias(true);
                            }
                            if (bHighlightFramedOutsideRangeExists && isUsingNativeRendering)
                            {
                                // Stencil is needed for highlight...
                                bWillCreateStencilForPixelRendering = true;
                            }

                            if (bFastGridZoneRendering)
                            {
                                // Begin here is paired with the End after the highlight. Pass 0 is
                                // opened and closed around the first draw only when no native
                                // stencil is pending.
                                m_rd.CurrentEffectBegin();
                                if (bWillCreateStencilForPixelRendering == false)
                                {
                                    m_rd.CurrentEffectBeginPass(0);
                                }
                            }
                            // First draw of the series' fill for this stage and pass.
                            PrepareCoreRendering_IntensityGridsSub(isi, iShadingStyleStage, iPass, isUsingNativeRendering);
                            if (bFastGridZoneRendering && bWillCreateStencilForPixelRendering == false)
                            {
                                m_rd.CurrentEffectEndPass();
                            }

                            #region Highlight
                            if (bHighlightFramedOutsideRangeExists)
                            {
                                // Highlight pass index: 1 for non-native rendering, 2 for native
                                // rendering with a gradient palette, 3 for native rendering with
                                // any other palette.
                                int iStepHighLight = 1;
                                if (isUsingNativeRendering)
                                {
                                    if (isi.m_palette.m_type == PaletteType.Gradient)
                                        iStepHighLight = 2;
                                    else
                                        iStepHighLight = 3;
                                }

                                // Blink redraws the fill with rdxjh as outline colour at strength
                                // 0.5 and increments rdxjz each time. Simple uses
                                // DefaultColors.HighlightPre instead and leaves the counter
                                // unchanged. Other highlight modes add no second draw.
                                if (isi.m_mouseHighlight == Highlight.Blink)
                                {
                                    ++this.rdxjz;



                                    if (bFastGridZoneRendering)
                                    {
                                        m_rd.CurrentEffectSetValue<RawColor4>(Tags.TAG_CurrentEffectParameter_clOutlines, this.rdxjh.ToRawColor4());
                                        m_rd.CurrentEffectSetValue<float>(Tags.TAG_CurrentEffectParameter_fStrengthFactor, 0.50f);
                                        m_rd.CurrentEffectCommitChanges();

                                        m_rd.CurrentEffectBeginPass(iStepHighLight);
                                    }
                                    // Second draw of the same geometry, under the highlight pass
                                    // when an effect is active.
                                    PrepareCoreRendering_IntensityGridsSub(isi, iShadingStyleStage, iPass, isUsingNativeRendering);
                                    if (bFastGridZoneRendering)
                                    {
                                        m_rd.CurrentEffectEndPass();
                                    }
                                }
                                else if (isi.m_mouseHighlight == Highlight.Simple)
                                {
                                    if (bFastGridZoneRendering)
                                    {
                                        m_rd.CurrentEffectSetValue<RawColor4>(Tags.TAG_CurrentEffectParameter_clOutlines, DefaultColors.HighlightPre.ToRawColor4());
                                        m_rd.CurrentEffectSetValue<float>(Tags.TAG_CurrentEffectParameter_fStrengthFactor, 0.50f);
                                        m_rd.CurrentEffectCommitChanges();

                                        m_rd.CurrentEffectBeginPass(iStepHighLight);
                                    }
                                    // Same geometry again, with the Simple highlight colour when
                                    // an effect is active.
                                    PrepareCoreRendering_IntensityGridsSub(isi, iShadingStyleStage, iPass, isUsingNativeRendering);
                                    if (bFastGridZoneRendering)
                                    {
                                        m_rd.CurrentEffectEndPass();
                                    }
                                }
                            }
                            #endregion

                            if (bFastGridZoneRendering)
                            {
                                // Closes the effect begun before the fill draw of this pass.
                                m_rd.CurrentEffectEnd();
                            }

                            // Anti-aliasing is turned off after every drawn pass, whether or not
                            // the mesh branch turned it on.
                            m_rd.EnableAntiAlias(false);
                        }
                    }


                    // Index of the contour set to draw. It is read from the series only in stage
                    // 0; the stage 1 branches below do not use it for lookups.
                    int iContMaxValIdx = 0;
                    if (iShadingStyleStage == 0)
                    {
                        iContMaxValIdx = isi.GetContourMaxSetIndex();
                    }
                    // Wireframe drawing: stage 0 draws the first draw data of the selected contour
                    // set and stage 1 draws m_drawDataGridLine. Plain and source-point-coloured
                    // wireframes draw the same data without changing the effect, and paletted ones
                    // wrap it in the effect when one is loaded.
                    if (isi.m_wireframeType == SurfaceWireframeType.Wireframe ||
                        isi.m_wireframeType == SurfaceWireframeType.Dots)
                    {
                        if (iShadingStyleStage == 0 && isi.m_listDrawDataXContourMaxValue != null &&
                                                             0 < isi.m_listDrawDataXContourMaxValue.Count)
                        {
                            if (0 < isi.m_listDrawDataXContourMaxValue[iContMaxValIdx].m_listDrawData.Count)
                            {
                                m_rd.DrawWithDrawData(isi.m_listDrawDataXContourMaxValue[iContMaxValIdx].m_listDrawData[0]);
                            }
                        }

                        if (iShadingStyleStage == 1 && isi.m_drawDataGridLine != null)
                        {
                            m_rd.DrawWithDrawData(isi.m_drawDataGridLine);
                        }
                    }
                    else
                    {
                        if (isi.m_wireframeType == SurfaceWireframeType.WireframeSourcePointColored ||
                            isi.m_wireframeType == SurfaceWireframeType.DotsSourcePointColored)
                        {

                            if (iShadingStyleStage == 0 && isi.m_listDrawDataXContourMaxValue != null &&
                                                                isi.m_listDrawDataXContourMaxValue != null && 0 < isi.m_listDrawDataXContourMaxValue.Count)
                            {
                                if (0 < isi.m_listDrawDataXContourMaxValue[iContMaxValIdx].m_listDrawData.Count)
                                {
                                    m_rd.DrawWithDrawData(isi.m_listDrawDataXContourMaxValue[iContMaxValIdx].m_listDrawData[0]);
                                }
                            }

                            if (iShadingStyleStage == 1 && isi.m_drawDataGridLine != null)
                            {
                                m_rd.DrawWithDrawData(isi.m_drawDataGridLine);
                            }
                        }
                        else
                        {
                            if (isi.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue ||
                                    isi.m_wireframeType == SurfaceWireframeType.DotsPaletted)
                            {
                                // Depends on the effect set for this series above. If it is not
                                // loaded, the same data is drawn without palette shading.
                                if (m_rd.CurrentEffectLoaded())
                                {
                                    m_rd.CurrentEffectSetTechnique(Tags.TAG_Effect_Technique_ReducedVarianceFilter);
                                    // Paletted wireframes use PALETTED for gradient palettes and
                                    // CUSTOM_PALETTED for others, with no zone variants.
                                    if (isi.m_palette.m_type == PaletteType.Gradient)
                                    {
                                        m_rd.CurrentEffectSetValue(Tags.TAG_CurrentEffectParameter_iRenderingType, (int)PixelRenderType.PALETTED);
                                    }
                                    else
                                    {
                                        m_rd.CurrentEffectSetValue(Tags.TAG_CurrentEffectParameter_iRenderingType, (int)PixelRenderType.CUSTOM_PALETTED);
                                    }

                                    // Wireframe palette values are set after the rendering type
                                    // and before Begin, so both are in place for pass 0.
                                    SetWireframePaletteEffectValues(isi);

                                    m_rd.CurrentEffectBegin();
                                    m_rd.CurrentEffectBeginPass(0);

                                    if (iShadingStyleStage == 0 && isi.m_listDrawDataXContourMaxValue != null &&
                                                                        isi.m_listDrawDataXContourMaxValue != null && 0 < isi.m_listDrawDataXContourMaxValue.Count)
                                    {
                                        if (0 < isi.m_listDrawDataXContourMaxValue[iContMaxValIdx].m_listDrawData.Count)
                                        {
                                            m_rd.DrawWithDrawData(isi.m_listDrawDataXContourMaxValue[iContMaxValIdx].m_listDrawData[0]);
                                        }
                                    }

                                    if (iShadingStyleStage == 1 && isi.m_drawDataGridLine != null)
                                    {
                                        m_rd.DrawWithDrawData(isi.m_drawDataGridLine);
                                    }

                                    m_rd.CurrentEffectEndPass();
                                    m_rd.CurrentEffectEnd();
                                }
                                else
                                {
                                    if (iShadingStyleStage == 0 && isi.m_listDrawDataXContourMaxValue != null &&
                                            isi.m_listDrawDataXContourMaxValue != null && 0 < isi.m_listDrawDataXContourMaxValue.Count)
                                    {
                                        if (0 < isi.m_listDrawDataXContourMaxValue[iContMaxValIdx].m_listDrawData.Count)
                                        {
                                            m_rd.DrawWithDrawData(isi.m_listDrawDataXContourMaxValue[iContMaxValIdx].m_listDrawData[0]);
                                        }
                                    }

                                    if (iShadingStyleStage == 1 && isi.m_drawDataGridLine != null)
                                    {
                                        m_rd.DrawWithDrawData(isi.m_drawDataGridLine);
                                    }
                                }
                            }
                        }
                    }

                    // Stage 0 draws contour rows and stage 1 draws contour columns in the same
                    // order: cut label rectangles out of the stencil, draw the lines, disable the
                    // stencil, then raise the stencil areas again for the labels.
                    if (iShadingStyleStage == 0)
                    {

                        #region STORE THESE ROWS TO TEMPPOINTS IF DOING CONTOUR ROLL
                        // The contour set index is read again here and is also used for the start
                        // points below.
                        iContMaxValIdx = isi.GetContourMaxSetIndex();
                        // Row contour lines and their labels are handled only when the row list
                        // has entries.
                        if (0 < isi.m_listDrawDataRowsSeparately.Count)
                        {
                            // Contour line anti-aliasing is on only for LineAntialias.Normal.
                            m_rd.EnableAntiAlias(isi.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                            DrawData drawDataStencil = null;
                            int iRotCount = 0;
                            // With visible labels and no additive or subtractive areas, the whole
                            // view is raised once with rdxqx and each label is then cleared from
                            // it, so lines break around labels. When areas exist, labels are
                            // cleared from the stencil already built for the series.
                            if (isi.m_contourLabelsOptions.m_bVisible && isi.m_listCntStringRotatedDisplays != null)
                            {
                                iRotCount = isi.m_listCntStringRotatedDisplays.Count;
                                // Fast mode
                                //  Just define once, because all rectangles are parallel and do not overlap.
                                if ((isi.m_intensitySeriesStencil == null ||
                                     isi.m_intensitySeriesStencil.m_listAdditiveStencilData == null
                                    || 0 >= isi.m_intensitySeriesStencil.m_listAdditiveStencilData.Count) &&
                                    (isi.m_intensitySeriesStencil == null ||
                                     isi.m_intensitySeriesStencil.m_listSubtractiveStencilData == null
                                    || 0 >= isi.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count))
                                {
                                    m_rd.DrawDataAsStencil(this.rdxqx);
                                }
                            }

                            for (int iRot = 0; iRot < iRotCount; ++iRot)
                            {
                                // Each label's measured rectangle, rotated by its angle, is
                                // cleared from the stencil, and its temporary draw data is
                                // disposed at once.
                                RectangleRD rectFTemp = isi.m_listCntStringRotatedDisplays[iRot].m_rectFTextMeasured;
                                drawDataStencil = m_rd.MakeRectangleRotatedDrawData(rectFTemp,
                                          isi.m_listCntStringRotatedDisplays[iRot].m_dAngle, ColorRD.White);
                                m_rd.ClearDataFromStencil(drawDataStencil);
                                DrawData.DisposeAndNull(ref drawDataStencil);
                            }

                            // Draws every line draw data of the selected contour set while the
                            // label cut-outs are in effect.
                            foreach (DrawData drawData in isi.m_listDrawDataRowsSeparately[iContMaxValIdx].m_listDrawData)
                            {
                                m_rd.DrawWithDrawData(drawData);
                            }

                            // The stencil is disabled before labels are drawn. The label batch is
                            // then stencilled only if an area is raised again below.
                            m_rd.DisableStencil();
                            if (isi.m_contourLabelsOptions.m_bVisible && isi.m_listCntStringRotatedDisplays != null)
                            {
                                // Separated stencil raising from drawing to make highlight rendering simpler.
                                // Otherwise, stencil must be raised for series again when rendering highlight.
                                // The changes are visible in CreateStencilForHighlightDrawData() and PrepareCoreRendering() too.
                                bool bWasStencilRaisedContours = false;
                                // The additive result is written back to
                                // bIgnoreViewHolesIfStencilIsRaised, so the subtractive pass right
                                // after it uses this fresh value.
                                if (isi.m_intensitySeriesStencil != null &&
                                     isi.m_intensitySeriesStencil.m_listAdditiveStencilData != null
                                    && 0 < isi.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                {
                                    // ACTIVATE ADDITIVE STENCIL
                                    // Any data that was set as stencil before, must be ignored.
                                    bIgnoreViewHolesIfStencilIsRaised = ActivateAdditiveStencil(isi);
                                    bWasStencilRaisedContours = true;
                                }

                                if (isi.m_intensitySeriesStencil != null &&
                                    isi.m_intensitySeriesStencil.m_listSubtractiveStencilData != null
                                    && 0 < isi.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                {
                                    // ACTIVATE SUBTRACTIVE STENCIL
                                    ActivateSubtractiveStencil(isi, bIgnoreViewHolesIfStencilIsRaised);

                                    bWasStencilRaisedContours = true;
                                }
                                // The boolean passed to the label batch tells whether any stencil
                                // area was raised for it.
                                if (bWasStencilRaisedContours)
                                {
                                    m_rd.DrawRotatedContourStringBatch(isi.m_listCntStringRotatedDisplays, true);
                                }
                                else
                                {
                                    m_rd.DrawRotatedContourStringBatch(isi.m_listCntStringRotatedDisplays, false);
                                }
                            }

                            // Anti-aliasing is reset after the row contours and labels.
                            m_rd.EnableAntiAlias(false);
                        }
                        #endregion
                    }
                    else if (1 == iShadingStyleStage)
                    {
                        #region STORE THESE ROWS TO LINESPOINTS IF DOING CONTOUR ROLL
                        // Line distances are updated...
                        if (isi.m_listDrawDataColsSeparately != null)
                        {
                            // Column contours follow the row logic but draw the whole
                            // m_listDrawDataColsSeparately list, with no contour set index.
                            m_rd.EnableAntiAlias(isi.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                            DrawData drawDataStencil = null;
                            int iRotCount = 0;
                            if (isi.m_contourLabelsOptions.m_bVisible && isi.m_listCntStringRotatedCols != null)
                            {
                                iRotCount = isi.m_listCntStringRotatedCols.Count;
                                if ((isi.m_intensitySeriesStencil == null ||
                                     isi.m_intensitySeriesStencil.m_listAdditiveStencilData == null
                                    || 0 >= isi.m_intensitySeriesStencil.m_listAdditiveStencilData.Count) &&
                                    (isi.m_intensitySeriesStencil == null ||
                                     isi.m_intensitySeriesStencil.m_listSubtractiveStencilData == null
                                    || 0 >= isi.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count))
                                {
                                    // Fast mode...
                                    //  Just define once, because all rectangles are parallel and do not overlap.
                                    m_rd.DrawDataAsStencil(this.rdxqx);
                                }
                            }


                            for (int iRot = 0; iRot < iRotCount; ++iRot)
                            {
                                // Column label cut-outs use only the middle half of the measured
                                // text rectangle. Example: Y 100 and height 20 become Y 105 and
                                // height 10.
                                RectangleRD rectFTemp = isi.m_listCntStringRotatedCols[iRot].m_rectFTextMeasured;
                                rectFTemp.Y += (rectFTemp.Height / 4f);
                                rectFTemp.Height /= 2f;
                                drawDataStencil = m_rd.MakeRectangleRotatedDrawData(rectFTemp,
                                          isi.m_listCntStringRotatedCols[iRot].m_dAngle, ColorRD.White);
                                m_rd.ClearDataFromStencil(drawDataStencil);
                                DrawData.Dispose(drawDataStencil);
                            }
                            DrawData.DisposeAndNull(ref drawDataStencil);
                            // Column lines are drawn while the label cut-outs are in effect.
                            foreach (DrawData drawData in isi.m_listDrawDataColsSeparately)
                            {
                                m_rd.DrawWithDrawData(drawData);
                            }

                            // The stencil is disabled before column labels, as for rows.
                            m_rd.DisableStencil();
                            if (isi.m_contourLabelsOptions.m_bVisible && isi.m_listCntStringRotatedCols != null)
                            {
                                // Separated stencil raising from drawing to make highlight rendering simpler.
                                // Otherwise, stencil must be raised for series again when rendering highlight.
                                // The changes are visible in CreateStencilForHighlightDrawData() and PrepareCoreRendering() too.
                                bool bWasStencilRaisedContours = false;
                                if (isi.m_intensitySeriesStencil != null &&
                                     isi.m_intensitySeriesStencil.m_listAdditiveStencilData != null
                                    && 0 < isi.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                {
                                    // ACTIVATE ADDITIVE STENCIL
                                    // Any data that was set as stencil before, must be ignored.
                                    bIgnoreViewHolesIfStencilIsRaised = ActivateAdditiveStencil(isi);
                                    bWasStencilRaisedContours = true;
                                }

                                if (isi.m_intensitySeriesStencil != null &&
                                    isi.m_intensitySeriesStencil.m_listSubtractiveStencilData != null
                                    && 0 < isi.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                {
                                    // ACTIVATE SUBTRACTIVE STENCIL
                                    ActivateSubtractiveStencil(isi, bIgnoreViewHolesIfStencilIsRaised);

                                    bWasStencilRaisedContours = true;
                                }
                                if (bWasStencilRaisedContours)
                                {
                                    m_rd.DrawRotatedContourStringBatch(isi.m_listCntStringRotatedCols, true);
                                }
                                else
                                {
                                    m_rd.DrawRotatedContourStringBatch(isi.m_listCntStringRotatedCols, false);
                                }
                            }
                            // Anti-aliasing is reset after the column contours and labels.
                            m_rd.EnableAntiAlias(false);
                        }
                        #endregion
                    }
                    #region START POINTS MARKING
                    // Start points: stage 0 draws the first draw data of the selected set in
                    // m_listDrawStartPoints, and stage 1 draws m_drawDataStartPoints.
                    // Anti-aliasing is on only for that call.
                    if (iShadingStyleStage == 0)
                    {
                        if (0 < isi.m_listDrawStartPoints[iContMaxValIdx].m_listDrawData.Count)
                        {
                            m_rd.EnableAntiAlias(true);
                            m_rd.DrawWithDrawData(isi.m_listDrawStartPoints[iContMaxValIdx].m_listDrawData[0]);
                            m_rd.EnableAntiAlias(false);
                        }
                    }
                    else
                    {
                        if (isi.m_drawDataStartPoints != null)
                        {
                            m_rd.EnableAntiAlias(true);
                            m_rd.DrawWithDrawData(isi.m_drawDataStartPoints);
                            m_rd.EnableAntiAlias(false);
                        }
                    }
                    #endregion

                    // Each drawn series ends with the stencil disabled, and the next drawn series
                    // clears the stencil again before using it.
                    m_rd.DisableStencil();
                }
            }
            #endregion
            // Culling is set back to counter-clockwise after the loop. The early returns before
            // the loop never changed it.
            this.m_rd.SetRenderState<Cull>(RenderState.CULLING_MODE, Cull.CCW);
        }
        #endregion


        #region ActivateAdditiveStencil
        /// <summary>
        /// Writes every additive stencil area of the series. With m_bIgnoreHoles every shape is
        /// raised; otherwise shapes flagged in m_listSourceIsHole are cleared and the rest raised
        /// in array order, so order decides which of overlapping shapes wins. Returns true if any
        /// non-empty shape array was processed, and false when every array is null or empty.
        /// </summary>
        private bool ActivateAdditiveStencil(IntensitySeriesBase isi)
        {
            bool bIgnoreViewHolesIfStencilIsRaised = false;
            IList<StencilArea> list = isi.m_intensitySeriesStencil.m_listAdditiveStencilData;
            int iAdd = list.Count;
            for (int ia = 0; ia < iAdd; ++ia)
            {
                if (list[ia].m_listDrawData != null)
                {
                    int iAddVar = list[ia].m_listDrawData.Count;
                    bool bIgnoreHoles = list[ia].m_bIgnoreHoles;
                    for (int iail = 0; iail < iAddVar; ++iail)
                    {
                        DrawData[] ddArr = list[ia].m_listDrawData[iail];
                        if (ddArr == null || ddArr.Length == 0) continue;
                        // Set by the first non-empty array and never reset within the call.
                        bIgnoreViewHolesIfStencilIsRaised = true;
                        // Hole flags line up with the draw data by index and are read only when
                        // holes are respected.
                        bool[] isHole = list[ia].m_listSourceIsHole[iail];

                        int iDataCount = ddArr.Length;
                        if (bIgnoreHoles)
                        {
                            for (int jd = 0; jd < iDataCount; ++jd)
                            {
                                m_rd.DrawDataAsStencil(ddArr[jd]);
                            }
                        }
                        else
                        {
                            for (int jd = 0; jd < iDataCount; ++jd)
                            {
                                if (isHole[jd])
                                {
                                    m_rd.ClearDataFromStencil(ddArr[jd]);
                                }
                                else
                                {
                                    m_rd.DrawDataAsStencil(ddArr[jd]);
                                }
                            }
                        }
                    }
                }
            }

            return bIgnoreViewHolesIfStencilIsRaised;
        }
        #endregion
        #region ActivateSubtractiveStencil
        /// <summary>
        /// Cuts the subtractive areas of the series out of the stencil. With m_bIgnoreHoles,
        /// non-hole shapes are cleared only when an additive area was raised. Without it, holes are
        /// raised and other shapes cleared when an additive area was raised, and otherwise only
        /// hole shapes are raised.
        /// </summary>
        private void ActivateSubtractiveStencil(IntensitySeriesBase isi, bool bIgnoreViewHolesIfStencilIsRaised)
        {
            IList<StencilArea> list = isi.m_intensitySeriesStencil.m_listSubtractiveStencilData;
            int iSub = list.Count;
            for (int ia = 0; ia < iSub; ++ia)
            {
                if (list[ia].m_listDrawData != null)
                {
                    int iSubVar = list[ia].m_listDrawData.Count;
                    bool bIgnoreHoles = list[ia].m_bIgnoreHoles;
                    for (int ib = 0; ib < iSubVar; ++ib)
                    {
                        DrawData[] ddArr = list[ia].m_listDrawData[ib];
                        // Null or empty shape arrays are skipped before their hole flags are read.
                        if (ddArr == null || ddArr.Length == 0) continue;
                        bool[] isHole = list[ia].m_listSourceIsHole[ib];
                        int iDataCount = ddArr.Length;
                        if (bIgnoreHoles)
                        {
                            // With m_bIgnoreHoles and no raised additive area, the whole area is
                            // passed over.
                            if (bIgnoreViewHolesIfStencilIsRaised)
                            {
                                for (int jd = 0; jd < iDataCount; ++jd)
                                {
                                    if (isHole[jd]) continue; // Ignores holes and not isHole...
                                    m_rd.ClearDataFromStencil(ddArr[jd]);
                                }
                            }
                        }
                        else
                        {

                            // When an additive area was raised, holes inside a subtractive shape
                            // are raised again so they stay drawable while the rest is cleared.
                            if (bIgnoreViewHolesIfStencilIsRaised)
                            {
                                for (int jd = 0; jd < iDataCount; ++jd)
                                {
                                    if (isHole[jd])
                                    {
                                        m_rd.DrawDataAsStencil(ddArr[jd]);
                                    }
                                    else
                                    {
                                        m_rd.ClearDataFromStencil(ddArr[jd]);
                                    }
                                }
                            }
                            else
                            {
                                // With no raised additive area, nothing is cleared here, and only
                                // the hole shapes of subtractive areas are raised.
                                for (int jd = 0; jd < iDataCount; ++jd)
                                {
                                    if (isHole[jd])
                                    {
                                        // Is Hole...
                                        m_rd.DrawDataAsStencil(ddArr[jd]);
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
