/*
 * Draws one 3D surface series per call and returns the text items for its title. If the series'
 * built data is missing or marked dirty, it is rebuilt first. Material, highlight, lighting and
 * effect parameters are then set. The fill is drawn in the way its fill style selects, followed by
 * at most one wireframe variant and then the contour geometry. Nearly every draw goes through the
 * shared renderer m_rd and reads m_view3D's camera and dimensions. The order of calls matters:
 * effect values are set, then committed, then Begin and BeginPass wrap each draw, and render state
 * changed for one stage is restored before the next stage or at the end.
 */
namespace Arction.Wpf.ChartingMVVM
{
    using Arction.Wpf.ChartingMVVM.Series3D;
    using Arction.RenderingDefinitions;

    using global::System;
    using global::System.Collections.Generic;
    using global::System.Windows;
    using global::System.Windows.Controls;

    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Renders a 3D surface series and collects the text items of its title.
        /// </summary>
        private void RenderSurfaceSeries3D(SurfaceSeries3DBase series, out List<BatchTextDrawItem> textItems)
        {
            // The out list is created before anything else, so a hidden series still returns an
            // empty list rather than leaving the parameter unset.
            textItems = new List<BatchTextDrawItem>();

            // The effect-loaded flag is read once and reused by every branch below. Each branch
            // that sets shader values is guarded by it. Without an effect, most fill and wireframe
            // branches still draw the same buffers, just without shader parameters.
            bool bEffectLoaded = m_rd.CurrentEffectLoaded();

            // A hidden series skips all drawing and the title. The m_BoolOptions reset and the
            // depth-buffer re-enable after this block still run.
            if (series.m_bVisible)
            {
                // A null xmikz, xmila or xmilb forces xmili to true, so the rebuild below runs in
                // this same call. xmila must be set afterwards, because its minimum and maximum
                // are read to compute dScale1to1.
                if (series.xmikz == null || series.xmila == null || series.xmilb == null)
                {
                    // Setting xmili here ties the null check to the rebuild condition on the next
                    // statement. Without it, missing data would be drawn as it stands.
                    series.xmili = true;
                }

                // A rebuild happens when xmili is set, or when xmjcc is null while a fill is
                // requested. With NoFill, a null xmjcc alone does not trigger a rebuild.
                if (series.xmili || ((series.xmjcc == null) && (series.m_fillStyle != SurfaceFillStyle.NoFill)))
                {
                    // Calculate polygons for drawing. OR update colors after palette changed.
                    if (series != null)
                    {
                        // The view is passed to yspxo, so the rebuilt data can take in the current
                        // view state. tyqkh runs after it in the same rebuild.
                        series.yspxo(m_view3D);
                    }
                    series.tyqkh();
                    // Clearing the cached title rectangle forces the title block at the end to
                    // measure the title text again after any rebuild.
                    series.m_title.xmioi = RectangleRD.Empty;
                }
                // The light list is computed once per call. It is used for the main lighting setup
                // and again in the cslzw thin-wireframe branch.
                List<Light3D> lightList = cslyc(m_view3D);

                // These material colors are what the effect receives below, after the highlight
                // step may have blended the emissive color.
                Arction.RenderingEngine.RenderingEngineBase.Material material = series.m_material.xmiig;
                // While highlighted, xmhzr is set, and the emissive color is moved toward a bright
                // color with a gradient argument of 50. Blink mode takes rdxjh as that color and
                // increments rdxjz once per rendered call. Other highlight modes use a fixed
                // default color.
                if (series.IsHighlighted())
                {
                    ColorRD bright;
                    if (series.m_mouseHighlight == Highlight.Blink)
                    {
                        series.xmhzr = true;
                        rdxjz++;
                        bright = rdxjh;
                    }
                    else
                    {
                        series.xmhzr = true;
                        bright = ExtensionsClass.jdoza(DefaultColors.srgim);
                    }
                    // The result is written back into material.m_emissiveColor, so the new value
                    // is the one sent as m.s_emissiveColor when an effect is loaded.
                    material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(bright, 50);
                }
                else
                {
                    // xmhzr is cleared on every non-highlighted render, so it reflects only the
                    // state of the latest call.
                    series.xmhzr = false;
                }
                // The view's default material xminj is applied here. Only the bitmap fill branch
                // switches to the series material, and that branch restores xminj after drawing.
                m_rd.SetMaterial(m_view3D.xminj);

                // Material, translation and mode values are sent only when an effect is loaded.
                // CurrentEffectCommitChanges at the end of the block pushes them before any pass
                // begins.
                if (bEffectLoaded)
                {
                    // Each ColorRD is converted by jdpel into the RawColor4 type that this generic
                    // setter is called with.
                    m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("m.s_diffuseColor", ExtensionsClass.jdpel(material.m_diffuseColor));
                    m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("m.s_emissiveColor", ExtensionsClass.jdpel(material.m_emissiveColor));
                    m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("m.s_specularColor", ExtensionsClass.jdpel(material.m_specularColor));
                    m_rd.CurrentEffectSetValue("m.s_fSpecularPower", material.m_fSpecularPower);

                    // Each translation is minus half of the matching view dimension. For example,
                    // width 200, height 100 and depth 50 give TranslationX -100, TranslationY -50
                    // and TranslationZ -25.
                    m_rd.CurrentEffectSetValue("TranslationX", (float)(-m_view3D.m_dimensions.m_dWidth / 2));
                    m_rd.CurrentEffectSetValue("TranslationY", (float)(-m_view3D.m_dimensions.m_dHeight / 2));
                    m_rd.CurrentEffectSetValue("TranslationZ", (float)(-m_view3D.m_dimensions.m_dDepth / 2));

                    // rdxqb is sent as the integer 1 or 0, not as a bool. FuncType is set to 0 in
                    // every call.
                    m_rd.CurrentEffectSetValue("m_bSphereTransform", ((rdxqb == true) ? 1 : 0));
                    m_rd.CurrentEffectSetValue("FuncType", 0);
                    m_rd.CurrentEffectCommitChanges();
                }

                bool bIsDrawingWithDrawData, bUsingPaletteColoring, bIsInterpolate;
                double dScale1to1;
                bool bDrawingWithTransparency;

                // These three flags come from the series and are evaluated once. They select the
                // iStep variant in each fill branch and decide whether the contour block runs.
                bIsDrawingWithDrawData = series.tcyyn();
                bUsingPaletteColoring = series.tcyyo();
                bIsInterpolate = series.tcyyq();
                // dScale1to1 equals view height times m_dFastContourZoneRange, divided by the
                // xmila range. For example, height 100, range 10 and xmila 0..50 give 100*10/50 =
                // 20. Each fill branch then sends half of that, 10, as FrequencyScale.
                dScale1to1 = m_view3D.m_dimensions.m_dHeight * series.m_dFastContourZoneRange / (series.xmila.m_dMaximum - series.xmila.m_dMinimum);

                cslzs(series);

                // With m_bSuppressLighting set, SetLighting receives null instead of the light
                // list. The camera's xmijf is passed either way.
                if (!series.m_bSuppressLighting)
                {
                    m_rd.SetLighting(lightList, m_view3D.m_camera.xmijf);
                }
                else
                {
                    m_rd.SetLighting(null, m_view3D.m_camera.xmijf);
                }
                // This blend state is enabled before the fill and enabled again before the
                // wireframe, so both stages start from the same blend setting.
                m_rd.SetRenderState(RenderState.BlendOneMinusSourceAlpha_r29, true);


                // Only ShaderApproximation sets bDrawingWithTransparency. That flag later triggers
                // RestoreFromBlendOITRendering after the fill, after the wireframe and after the
                // contour stage.
                bDrawingWithTransparency = false;
                switch (series.m_transparencyRenderMode)
                {
                    case TransparencyRenderMode.ShaderApproximation:
                        {
                            bDrawingWithTransparency = true;
                            break;
                        }

                    case TransparencyRenderMode.OrderingTriangles:
                        {
                            // In OrderingTriangles mode, xmjcc is reordered for the camera only
                            // while xmjbw is set. Clearing the flag keeps that ordering for later
                            // calls until xmjbw is set again.
                            if (series.xmjbw)
                            {
                                m_rd.Order3DTriangles(series.xmjcc, m_view3D.m_camera.xmijf);
                                series.xmjbw = false;
                            }
                            break;
                        }

                    case TransparencyRenderMode.Unordered:
                        {
                            break;
                        }
                }
                // The fill block also runs for NoFill when drawing with draw data. That is the
                // only way the NoFill branch at the end of this chain can be reached.
                if (bIsDrawingWithDrawData || (series.m_fillStyle != SurfaceFillStyle.NoFill))
                {
                    if (series.m_fillStyle == SurfaceFillStyle.Bitmap)
                    {
                        // A bitmap fill needs the bitmap object, its image and a loaded effect. If
                        // any is missing, no fill is drawn, and unlike the other styles there is
                        // no effect-less draw.
                        if ((series.m_bitmapFill != null) && (series.m_bitmapFill.m_image != null) && bEffectLoaded)
                        {
                            m_rd.CurrentEffectSetTechnique("HeightMapDefault");

                            cslzf(series.m_palette);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("TexColorOnFault", ExtensionsClass.jdpel(series.xmjcy));
                            m_rd.CurrentEffectSetValue("FrequencyScale", (float)(dScale1to1 / 2));

                            // iStep is chosen from the draw-data and interpolation flags: 16
                            // without draw data, 17 with draw data and no interpolation, and 0
                            // with draw data and interpolation.
                            if (!bIsDrawingWithDrawData)
                            {
                                m_rd.CurrentEffectSetValue("iStep", 16);   // bitmap texture for surface
                            }
                            else if (bIsDrawingWithDrawData && !bIsInterpolate)
                            {
                                m_rd.CurrentEffectSetValue("iStep", 17);   // bitmap texture for surface when drawing with drawdata
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("iStep", 0);
                            }

                            // The effect's m_fSpecularPower is forced to 1 for the bitmap pass.
                            // SaturationFactor is m_dColorSaturation divided by 100, so a
                            // saturation of 75 is sent as 0.75.
                            m_rd.CurrentEffectSetValue("m_fSpecularPower", 1);
                            m_rd.CurrentEffectSetValue("SaturationFactor", (float)(series.m_dColorSaturation / 100.0));

                            Views.View3D.BitmapFill3D bitmapFill = series.m_bitmapFill;
                            // The texture handle xmhzc is rebuilt from xmhzd and m_iImageAlpha
                            // only when it is negative or the renderer reports it as disposed.
                            // Otherwise the existing texture is reused from frame to frame.
                            if (bitmapFill.xmhzc < 0 || m_rd.IsTextureDisposed(bitmapFill.xmhzc))
                            {
                                bitmapFill.xmhzc = m_rd.CreateTexture(bitmapFill.xmhzd, bitmapFill.m_iImageAlpha);
                            }
                            // The texture must be bound before CurrentEffectCommitChanges so that
                            // the committed state includes it for the pass below.
                            m_rd.CurrentEffectSetTexture("Texture", bitmapFill.xmhzc);
                            m_rd.CurrentEffectCommitChanges();

                            // The series material is used only for this bitmap pass. The view
                            // material xminj is set back once the pass ends.
                            m_rd.SetMaterial(material);
                            // Clamping all three address axes of sampler 0 stops the image from
                            // repeating past its edges.
                            m_rd.SetSamplerState(0, SamplerState.AddressUWrap_1, TextureAddress.Clamp_2);
                            m_rd.SetSamplerState(0, SamplerState.AddressVWrap_2, TextureAddress.Clamp_2);
                            m_rd.SetSamplerState(0, SamplerState.AddressWWrap_3, TextureAddress.Clamp_2);

                            // Apply manually the filter state to the texture sampler
                            if (bitmapFill.m_bAntialias)
                            {
                                m_rd.SetSamplerState(0, SamplerState.MinFilter_6, TextureFilter.Linear_2);
                                m_rd.SetSamplerState(0, SamplerState.MagFilter_5, TextureFilter.Linear_2);
                            }
                            else
                            {
                                m_rd.SetSamplerState(0, SamplerState.MinFilter_6, TextureFilter.Point_0);
                                m_rd.SetSamplerState(0, SamplerState.MagFilter_5, TextureFilter.Point_0);
                            }

                            // Begin and BeginPass(0) follow the commit and wrap the draw. In every
                            // branch, cslzj(series) runs immediately before the geometry is
                            // submitted.
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            cslzj(series);
                            // The indexed vertex-buffer draw is tried first. If it returns false,
                            // the same xmjcc is drawn through DrawWith3DDrawData. Every fill
                            // branch uses this same fallback.
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                            // The texture is unbound from both the effect and slot 0, so later
                            // wireframe and contour draws do not sample it.
                            m_rd.CurrentEffectSetTexture("Texture", -1);
                            m_rd.SetTexture(0, -1);
                            m_rd.SetMaterial(m_view3D.xminj);
                        }
                    }
                    else if (series.m_fillStyle == SurfaceFillStyle.Toned)
                    {
                        if (bEffectLoaded)
                        {
                            m_rd.CurrentEffectSetTechnique("HeightMapDefault");

                            // TexColor from xmiui is set only for the Toned style. The other
                            // styles send only TexColorOnFault and the palette set up by cslzf.
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("TexColor", ExtensionsClass.jdpel(series.xmiui));
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("TexColorOnFault", ExtensionsClass.jdpel(series.xmjcy));
                            m_rd.CurrentEffectSetValue("FrequencyScale", (float)(dScale1to1 / 2));

                            cslzf(series.m_palette);
                            m_rd.CurrentEffectSetValue("SaturationFactor", (float)(series.m_dColorSaturation / 100.0));

                            // In the Toned style, draw data with a non-empty xmicd list selects 8
                            // without interpolation and 9 with it. Any other case, including draw
                            // data with an empty xmicd, selects 7.
                            if (bIsDrawingWithDrawData && (series.m_palette.xmicd.Count > 0))
                            {
                                // Hardware - Toned with DrawData which is already colored.
                                if (!bIsInterpolate)
                                {
                                    m_rd.CurrentEffectSetValue("iStep", 8);   // Hardware drawdata, no iRef tex
                                }
                                else
                                {
                                    m_rd.CurrentEffectSetValue("iStep", 9);
                                }
                            }
                            else
                            {
                                // Hardware - Toned version.
                                m_rd.CurrentEffectSetValue("iStep", 7);
                            }

                            // All Toned values, including iStep, must be committed before Begin,
                            // or the pass would use the previous values.
                            m_rd.CurrentEffectCommitChanges();

                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);

                            cslzj(series);

                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            // Without an effect, the Toned geometry is drawn with whatever fixed
                            // render state is current and no shader parameters.
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                        }
                    }
                    else if (series.m_fillStyle == SurfaceFillStyle.FromSurfacePoints)
                    {
                        if (bEffectLoaded)
                        {
                            m_rd.CurrentEffectSetTechnique("HeightMapDefault");

                            cslzf(series.m_palette);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("TexColorOnFault", ExtensionsClass.jdpel(series.xmjcy));
                            m_rd.CurrentEffectSetValue("FrequencyScale", (float)(dScale1to1 / 2));

                            // FromSurfacePoints picks iStep 4 without draw data. With draw data it
                            // picks 5 without interpolation and 6 with it.
                            if (bIsDrawingWithDrawData)
                            {
                                if (!bIsInterpolate)
                                {
                                    m_rd.CurrentEffectSetValue("iStep", 5);   // Hardware palette when drawing with drawdata. No TextureMap(1D) or non-interpolated.
                                }
                                else
                                {
                                    m_rd.CurrentEffectSetValue("iStep", 6);
                                }
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("iStep", 4);       // Hardware palette, no drawdata, no TextureMap(1D). 
                            }

                            m_rd.CurrentEffectSetValue("SaturationFactor", (float)(series.m_dColorSaturation / 100.0));

                            m_rd.CurrentEffectCommitChanges();

                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            cslzj(series);
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            // This is the effect-less path for FromSurfacePoints: the same buffer
                            // draw with the same fallback.
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                        }
                    }
                    else if (series.m_fillStyle == SurfaceFillStyle.PalettedByY)
                    {
                        if (bEffectLoaded)
                        {
                            m_rd.CurrentEffectSetTechnique("HeightMapDefault");

                            cslzf(series.m_palette);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("TexColorOnFault", ExtensionsClass.jdpel(series.xmjcy));
                            m_rd.CurrentEffectSetValue("FrequencyScale", (float)(dScale1to1 / 2));

                            // PalettedByY picks iStep 1 when xmicd is empty, whatever the
                            // draw-data flags. A topology palette picks 10, 11 or 12, and any
                            // other palette picks 13, 14 or 15. Within each group, no draw data
                            // gives the first value, draw data without interpolation the second,
                            // and draw data with interpolation the third.
                            if (series.m_palette.xmicd.Count <= 0)
                            {
                                m_rd.CurrentEffectSetValue("iStep", 1);   // Hardware color ramp. No palette.
                            }
                            else
                            {
                                // Example: a topology palette with draw data and interpolation on
                                // fails both earlier tests and gets iStep 12.
                                if (series.m_palette.m_type == PaletteType.TopologyPalette)
                                {
                                    if (!bIsDrawingWithDrawData)
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 10);   // Hardware topology.
                                    }
                                    else if (bIsDrawingWithDrawData && !bIsInterpolate)
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 11);   // Hardware topology drawdata. No TextureMap.
                                    }
                                    else
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 12);   // Hardware topology drawdata. No TextureMap.
                                    }
                                }
                                else
                                {
                                    if (!bIsDrawingWithDrawData)
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 13);   // Hardware palette with drawdata.
                                    }
                                    else if (bIsDrawingWithDrawData && !bIsInterpolate)
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 14);   // Hardware palette with drawdata. No TextureMap..
                                    }
                                    else
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 15);   // Hardware palette with drawdata. No TextureMap..
                                    }
                                }
                            }

                            // SaturationFactor is set after iStep and before the commit, with the
                            // same /100 scaling as the other branches.
                            m_rd.CurrentEffectSetValue("SaturationFactor", (float)(series.m_dColorSaturation / 100.0));

                            m_rd.CurrentEffectCommitChanges();

                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);

                            cslzj(series);

                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                        }
                    }
                    else if (series.m_fillStyle == SurfaceFillStyle.PalettedByValue)
                    {
                        if (bEffectLoaded)
                        {
                            // This is paletted by activevalue.
                            m_rd.CurrentEffectSetTechnique("HeightMapDefault");

                            cslzf(series.m_palette);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("TexColorOnFault", ExtensionsClass.jdpel(series.xmjcy));
                            m_rd.CurrentEffectSetValue("FrequencyScale", (float)(dScale1to1 / 2));
                            // PalettedByValue uses the same iStep choice as PalettedByY. It
                            // additionally sends m_iColorStyle 3, which is the only difference
                            // between the two branches.
                            m_rd.CurrentEffectSetValue("m_iColorStyle", 3);

                            // An empty xmicd falls back to iStep 1 here too, whether or not draw
                            // data is used.
                            if (series.m_palette.xmicd.Count <= 0)
                            {
                                m_rd.CurrentEffectSetValue("iStep", 1);   // Hardware ramp.
                            }
                            else
                            {
                                if (series.m_palette.m_type == PaletteType.TopologyPalette)
                                {
                                    if (!bIsDrawingWithDrawData)
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 10);   // Hardware topology.
                                    }
                                    else if (bIsDrawingWithDrawData && !bIsInterpolate)
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 11);   // Hardware topology drawdata. No TextureMap.
                                    }
                                    else
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 12);   // Hardware topology drawdata. No TextureMap.
                                    }
                                }
                                else
                                {
                                    if (!bIsDrawingWithDrawData)
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 13);   // Hardware palette with drawdata.
                                    }
                                    else if (bIsDrawingWithDrawData && !bIsInterpolate)
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 14);   // Hardware palette with drawdata. No TextureMap..
                                    }
                                    else
                                    {
                                        m_rd.CurrentEffectSetValue("iStep", 15);   // Hardware palette with drawdata. No TextureMap..
                                    }
                                }
                            }

                            m_rd.CurrentEffectSetValue("SaturationFactor", (float)(series.m_dColorSaturation / 100.0));

                            m_rd.CurrentEffectCommitChanges();

                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);

                            cslzj(series);

                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            // The effect-less PalettedByValue path draws the same geometry as
                            // PalettedByY, without any of the color-style values.
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                        }
                    }
                    else if (series.m_fillStyle == SurfaceFillStyle.NoFill)
                    {
                        // Height is visible but no FILL...
                        if (bEffectLoaded)
                        {
                            // This branch is entered only when bIsDrawingWithDrawData is true,
                            // because of the enclosing condition. iStep therefore resolves to 2
                            // without interpolation or 3 with it.
                            m_rd.CurrentEffectSetTechnique("HeightMapDefault");

                            cslzf(series.m_palette);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("TexColorOnFault", ExtensionsClass.jdpel(series.xmjcy));
                            m_rd.CurrentEffectSetValue("FrequencyScale", (float)(dScale1to1 / 2));

                            if (!bIsDrawingWithDrawData)
                            {
                                m_rd.CurrentEffectSetValue("iStep", 1);   // rgba ramp.
                            }
                            else if (bIsDrawingWithDrawData && !bIsInterpolate)
                            {
                                m_rd.CurrentEffectSetValue("iStep", 2);   // Hardware ramp with drawdata.
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("iStep", 3);   // Hardware with drawdata.
                            }


                            // Saturation still applies in the no-fill draw-data path, because the
                            // geometry is colored by the shader.
                            m_rd.CurrentEffectSetValue("SaturationFactor", (float)(series.m_dColorSaturation / 100.0));

                            m_rd.CurrentEffectCommitChanges();

                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);

                            cslzj(series);

                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.xmjcc))
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcc);
                            }
                        }
                    }
                }

                // After the fill, the ShaderApproximation mode calls RestoreFromBlendOITRendering
                // before the wireframe is drawn.
                if (bDrawingWithTransparency)
                {
                    m_rd.RestoreFromBlendOITRendering();
                }

                // The blend state is set again so the wireframe starts from the same blend setting
                // as the fill.
                m_rd.SetRenderState(RenderState.BlendOneMinusSourceAlpha_r29, true);
                // cslzv, cslzw, cslzx and cslzy are tested in that order, and the first one that
                // is true picks the wireframe variant, so at most one is drawn. In each variant, a
                // width above 1 with tcyym() true uses the shader thick-line mode. In the cslzv
                // and cslzw variants that mode draws only when an effect is loaded.
                if (cslzv(series))
                {
                    if ((series.m_lineStyleWireframe.m_dWidth > 1) && series.tcyym())
                    {
                        if (bEffectLoaded)
                        {
                            m_rd.CurrentEffectSetTechnique("HeightMapDefault");
                            // The thick cslzv lines use m_iColorStyle 19 and m_BoolOptions 2.
                            // LineThickness is the wireframe width, and the single color comes
                            // from the line style's xmhzk.
                            m_rd.CurrentEffectSetValue("m_iColorStyle", 19);
                            m_rd.CurrentEffectSetValue("m_BoolOptions", 2);
                            m_rd.CurrentEffectSetValue("LineThickness", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("SolidColorLines", ExtensionsClass.jdpel(series.m_lineStyleWireframe.xmhzk));
                            // View and projection are set from the camera before every wireframe
                            // draw, because the fill passes do not set them here.
                            m_rd.SetTransform(TransformState.View_2, m_view3D.m_camera.xmijd);
                            m_rd.SetTransform(TransformState.Projection_3, m_view3D.m_camera.xmijg);
                            m_rd.CurrentEffectCommitChanges();

                            // When xmjcq is set, depth testing is turned off for the wireframe
                            // draw only. It is switched back to UseZBuffer right after, so fill
                            // order and later stages are not affected.
                            if (series.xmjcq)
                            {
                                m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.DepthBufferDisable_0);
                            }
                            // csmab receives true only for the NormalWithShading line
                            // optimization. csmab(true) after the wireframe chain resets it
                            // whichever variant ran.
                            csmab(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            cslzj(series);
                            // A non-null xmjco selects the vertex-buffer draw of xmjcd with xmjcp.
                            // Otherwise xmjcd goes through DrawWith3DDrawData.
                            if (series.xmjco != null)
                            {
                                m_rd.DrawWithVertexBufferData3D(series.xmjcd, series.xmjcp);
                            }
                            else
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcd);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                            if (series.xmjcq)
                            {
                                m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.UseZBuffer_1);
                            }
                        }
                    }
                    else
                    {
                        // Thin cslzv lines skip the effect Begin and Pass entirely and are drawn
                        // with just the camera transforms and depth setting.
                        m_rd.SetTransform(TransformState.View_2, m_view3D.m_camera.xmijd);
                        m_rd.SetTransform(TransformState.Projection_3, m_view3D.m_camera.xmijg);

                        if (series.xmjcq)
                        {
                            m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.DepthBufferDisable_0);
                        }
                        csmab(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        cslzj(series);
                        if (series.xmjco != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.xmjcd, series.xmjcp);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.xmjcd);
                        }
                        if (series.xmjcq)
                        {
                            m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.UseZBuffer_1);
                        }
                    }
                }
                else if (cslzw(series))
                {
                    if ((series.m_lineStyleWireframe.m_dWidth > 1) && series.tcyym())
                    {
                        if (bEffectLoaded)
                        {
                            m_rd.CurrentEffectSetTechnique("HeightMapDefault");
                            // Thick cslzw lines use m_iColorStyle 20 and, unlike cslzv, send no
                            // SolidColorLines value.
                            m_rd.CurrentEffectSetValue("m_iColorStyle", 20);
                            m_rd.CurrentEffectSetValue("m_BoolOptions", 2);
                            m_rd.CurrentEffectSetValue("LineThickness", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.SetTransform(TransformState.View_2, m_view3D.m_camera.xmijd);
                            m_rd.SetTransform(TransformState.Projection_3, m_view3D.m_camera.xmijg);
                            m_rd.CurrentEffectCommitChanges();

                            if (series.xmjcq)
                            {
                                m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.DepthBufferDisable_0);
                            }
                            csmab(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            cslzj(series);
                            if (series.xmjco != null)
                            {
                                m_rd.DrawWithVertexBufferData3D(series.xmjcd, series.xmjcp);
                            }
                            else
                            {
                                m_rd.DrawWith3DDrawData(series.xmjcd);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                            if (series.xmjcq)
                            {
                                m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.UseZBuffer_1);
                            }
                        }
                    }
                    else
                    {
                        // Thin cslzw lines apply the light list again unless lighting is
                        // suppressed. Lights left on by the thin cslzv and cslzw paths are turned
                        // off after the contour stage.
                        if (!series.m_bSuppressLighting)
                        {
                            m_rd.SetLighting(lightList, m_view3D.m_camera.xmijf);
                        }

                        m_rd.SetTransform(TransformState.View_2, m_view3D.m_camera.xmijd);
                        m_rd.SetTransform(TransformState.Projection_3, m_view3D.m_camera.xmijg);

                        if (series.xmjcq)
                        {
                            m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.DepthBufferDisable_0);
                        }
                        csmab(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        cslzj(series);
                        if (series.xmjco != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.xmjcd, series.xmjcp);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.xmjcd);
                        }
                        if (series.xmjcq)
                        {
                            m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.UseZBuffer_1);
                        }
                    }
                }
                else if (cslzx(series))
                {
                    if (bEffectLoaded)
                    {
                        m_rd.CurrentEffectSetTechnique("HeightMapDefault");

                        // In the cslzx variant, thick lines get m_iColorStyle 24 for a topology
                        // palette or 22 otherwise, with m_BoolOptions 2. Thin lines get
                        // saturation, m_BoolOptions 0, and m_iColorStyle 10 for topology or 13
                        // otherwise.
                        if ((series.m_lineStyleWireframe.m_dWidth > 1) && series.tcyym())
                        {
                            if (series.m_palette.m_type == PaletteType.TopologyPalette)
                            {
                                m_rd.CurrentEffectSetValue("m_iColorStyle", 24);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("m_iColorStyle", 22);
                            }
                            m_rd.CurrentEffectSetValue("m_BoolOptions", 2);
                            m_rd.CurrentEffectSetValue("LineThickness", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("SolidColorLines", ExtensionsClass.jdpel(series.m_lineStyleWireframe.xmhzk));
                        }
                        else
                        {
                            m_rd.CurrentEffectSetValue("SaturationFactor", (float)(series.m_dColorSaturation / 100.0));
                            m_rd.CurrentEffectSetValue("m_BoolOptions", 0);
                            if (series.m_palette.m_type == PaletteType.TopologyPalette)
                            {
                                m_rd.CurrentEffectSetValue("m_iColorStyle", 10);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("m_iColorStyle", 13);
                            }
                        }

                        // cslzg runs after the color style is chosen and before the commit, in
                        // both the cslzx and cslzy variants.
                        cslzg(series);

                        m_rd.SetTransform(TransformState.View_2, m_view3D.m_camera.xmijd);
                        m_rd.SetTransform(TransformState.Projection_3, m_view3D.m_camera.xmijg);

                        if (series.xmjcq)
                        {
                            m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.DepthBufferDisable_0);
                        }
                        csmab(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        // Here the commit comes after the transforms and the depth setting,
                        // immediately before Begin.
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                        cslzj(series);
                        if (series.xmjco != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.xmjcd, series.xmjcp);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.xmjcd);
                        }
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                        if (series.xmjcq)
                        {
                            m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.UseZBuffer_1);
                        }
                    }
                    else
                    {
                        // Without an effect, cslzx draws the same line geometry without calling
                        // csmab or setting transforms.
                        cslzj(series);
                        if (series.xmjco != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.xmjcd, series.xmjcp);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.xmjcd);
                        }
                    }
                }
                else if (cslzy(series))
                {
                    if (bEffectLoaded)
                    {
                        m_rd.CurrentEffectSetTechnique("HeightMapDefault");

                        if ((series.m_lineStyleWireframe.m_dWidth > 1) && series.tcyym())
                        {
                            if (series.m_palette.m_type == PaletteType.TopologyPalette)
                            {
                                m_rd.CurrentEffectSetValue("m_iColorStyle", 24);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("m_iColorStyle", 22);
                            }
                            m_rd.CurrentEffectSetValue("m_BoolOptions", 4);
                            m_rd.CurrentEffectSetValue("LineThickness", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("SolidColorLines", ExtensionsClass.jdpel(series.m_lineStyleWireframe.xmhzk));
                        }
                        else
                        {
                            m_rd.CurrentEffectSetValue("SaturationFactor", (float)(series.m_dColorSaturation / 100.0));

                            if (series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.BeginEnd)
                            {
                                m_rd.CurrentEffectSetValue("m_BoolOptions", 5);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("m_BoolOptions", 3);
                            }

                            if (series.m_palette.m_type == PaletteType.TopologyPalette)
                            {
                                m_rd.CurrentEffectSetValue("m_iColorStyle", 10);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("m_iColorStyle", 13);
                            }
                        }

                        cslzg(series);

                        m_rd.SetTransform(TransformState.View_2, m_view3D.m_camera.xmijd);
                        m_rd.SetTransform(TransformState.Projection_3, m_view3D.m_camera.xmijg);

                        if (series.xmjcq)
                        {
                            m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.DepthBufferDisable_0);
                        }
                        csmab(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                        cslzj(series);
                        if (series.xmjco != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.xmjcd, series.xmjcp);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.xmjcd);
                        }
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                        if (series.xmjcq)
                        {
                            m_rd.SetRenderState(RenderState.ZBuffer_7, ZBufferType.UseZBuffer_1);
                        }
                    }
                    else
                    {
                        // The effect-less cslzy path still calls csmab with the line optimization,
                        // unlike the effect-less cslzx path.
                        csmab(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        cslzj(series);
                        if (series.xmjco != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.xmjcd, series.xmjcp);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.xmjcd);
                        }
                    }
                }
                // Setting csmab back to true after the wireframe chain undoes a false value any
                // variant may have passed.
                csmab(true);

                // The OIT restore is called again once the wireframe is done, when transparency
                // mode is ShaderApproximation.
                if (bDrawingWithTransparency)
                {
                    m_rd.RestoreFromBlendOITRendering();
                }

                // The contour stage runs only when xmjce exists and at least one of the three
                // flags is true. Using | instead of || gives the same result here, because all
                // three operands are plain bools.
                if ((series.xmjce != null) && (bIsDrawingWithDrawData | bUsingPaletteColoring | bIsInterpolate))
                {
                    // Add contour lines when DrawWithDrawData is active.
                    m_rd.SetTransform(TransformState.View_2, m_view3D.m_camera.xmijd);
                    m_rd.SetTransform(TransformState.Projection_3, m_view3D.m_camera.xmijg);

                    // csmab(false) is set before the contour geometry, so these lines are not
                    // drawn with that shaded option.
                    csmab(false);

                    cslzj(series);

                    // Every xmjce entry is drawn as draw data first. The mesh xmjcf is then drawn
                    // once per matrix for each entry.
                    for (int i = 0; i < series.xmjce.Length; i++)
                    {
                        var drawData = series.xmjce[i];
                        m_rd.DrawWith3DDrawData(drawData);
                    }

                    var mesh = series.xmjcf;

                    // The mesh color is set once to xmjcy unless interpolation and palette
                    // coloring are both on. In that case it is recolored inside the loop from
                    // palette step i.
                    if (!(bIsInterpolate && bUsingPaletteColoring))
                    {
                        m_rd.ChangeVerticeColors3D(mesh, series.xmjcy);
                    }

                    // The same index i reads xmjce, xmjcg and m_palette.m_listSteps. Wherever
                    // xmjcg and the palette steps are used, they must have at least as many
                    // entries as xmjce.
                    for (int i = 0; i < series.xmjce.Length; i++)
                    {
                        if (series.xmjcg != null)
                        {
                            var matrices = series.xmjcg[i];
                            if ((matrices != null) && (matrices.Length != 0))
                            {
                                if (bIsInterpolate && bUsingPaletteColoring)
                                {
                                    var step = series.m_palette.m_listSteps[i];
                                    m_rd.ChangeVerticeColors3D(mesh, step.xmhzk);
                                }

                                for (int j = 0; j < matrices.Length; j++)
                                {
                                    // Each matrix is set as the WorldBillBoardQuad transform
                                    // before the mesh is drawn. The transform is reset to identity
                                    // after each group so later draws are not moved.
                                    m_rd.SetTransform(TransformState.WorldBillBoardQuad_256, matrices[j]);
                                    m_rd.DrawMesh(mesh);
                                }
                                m_rd.SetTransform(TransformState.WorldBillBoardQuad_256, SharpDX.Matrix.Identity);
                            }
                        }
                    }
                }

                // A third RestoreFromBlendOITRendering follows the contour stage under the same
                // transparency flag.
                if (bDrawingWithTransparency)
                {
                    m_rd.RestoreFromBlendOITRendering();
                }

                // The lights are disabled only after the thin cslzv and cslzw wireframes. The
                // condition negates the thick-line test used in those branches.
                if (cslzv(series) || cslzw(series))
                {
                    if (!((series.m_lineStyleWireframe.m_dWidth > 1) && series.tcyym()))
                    {
                        m_rd.DisableLights();
                    }
                }

                // krkfi projects the title's world offset to a 2D point. Its coordinates are
                // truncated to integers, so 120.8 becomes 120.
                if (series.m_title.m_bVisible)
                {
                    // Draw Title.
                    SharpDX.Vector2 vector = m_view3D.krkfi(new SharpDX.Vector3((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z), false);
                    PointInt titlePos = new PointInt((int)(vector.X), (int)(vector.Y));

                    // The text size is measured with rdxnq only when the cached rectangle is
                    // empty, which is the first draw or after a rebuild cleared it.
                    if(series.m_title.xmioi.IsEmpty)
                    {
                        series.m_title.xmioi = rdxnq(series.m_title.m_strTitleText, series.m_title.xmhzl);
                    }

                    // The cached rectangle is passed by ref into the text item. Shadow items from
                    // iasig are added to the list before the main text item.
                    var msg = new BatchTextDrawItem(series.m_title, series.m_title, series.m_title.m_strTitleText, new PointFloat(titlePos.X, titlePos.Y), series.m_title.xmhzl, series.m_title.xmhzk, Alignment.Center_2, Alignment.Center_2, series.m_title.m_dAngle, ref series.m_title.xmioi);
                    textItems.AddRange(series.m_title.m_shadow.iasig(msg));
                    textItems.Add(msg);

                    // Fill title.
                    var rect = new RectangleRD(titlePos.X - series.m_title.xmioi.Width / 2f, titlePos.Y - series.m_title.xmioi.Height / 2f, series.m_title.xmioi.Width, series.m_title.xmioi.Height);
                    // The fill rectangle is centered on the title position. For example, position
                    // (200,100) and text size 80x20 give a rectangle at (160,90) of size 80x20. It
                    // is drawn with a (0.5,0.5) pivot, the title angle and the border settings.
                    csmdi(rect, new PointFloat(0.5f, 0.5f), series.m_title.m_fill, false, RectangleRD.Empty, series.m_title.m_dAngle, series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth, series.m_title.m_border.xmhze, series.m_title.m_border.xmhzf, false);



                }
            }

            // This reset runs for hidden and visible series alike. m_BoolOptions returns to 0, so
            // line modes set above do not carry into other draws.
            if (m_rd != null)
            {
                if (bEffectLoaded)
                {
                    m_rd.CurrentEffectSetValue("m_BoolOptions", 0);
                    m_rd.CurrentEffectCommitChanges();
                }
            }

            // Depth testing and depth writes are both enabled at the end on every path, whatever a
            // wireframe variant or earlier stage changed.
            m_rd.SetRenderState(RenderState.ZBuffer_7, true);
            m_rd.SetRenderState(RenderState.ZBufferWrite_14, true);
        }
    }
}
