/*
 * Renders the chart's 3D scene content for the LightningChart control through the renderer held in
 * m_rd: textured or coloured rectangles, polygons, walls with their frames, global annotations
 * with target crosshairs, and an optional debug cube. Each draw routine first copies the view's
 * enabled lights into the renderer, then sets the view and projection transforms from the view's
 * camera and turns fog on. It then draws opaque items before translucent ones. Finally it resets
 * the world transform, fog, material and lights so later passes start from a known state.
 * SetLightingImpl writes the same light list into the loaded effect's variables by name, and also
 * records how many directional and point lights are enabled.
 */
namespace Arction.Wpf.ChartingMVVM
{
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;
    using Arction.Wpf.ChartingMVVM;
    using Arction.Wpf.ChartingMVVM.Annotations;
    using Arction.Wpf.ChartingMVVM.Views.View3D;
    using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;
    using SharpDX;
    using System.Collections;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener
    {
        /// <summary>
        /// Draws the visible rectangles of m_view3D. Opaque ones are drawn first, then translucent
        /// ones sorted farthest-first, so blending sees what lies behind. If no rectangle is
        /// visible, no render state is touched.
        /// </summary>
        void Render3DImplementation()
        {
            // Counts visible rectangles, so the method can return before changing any renderer
            // state when there is nothing to draw.
            int iCount = 0;
            // Both lists are sized to the full rectangle count, so neither has to grow during the
            // split.
            List<Rectangle3D> listTranslucent = new List<Rectangle3D>((null != m_view3D.m_listRectangles) ? m_view3D.m_listRectangles.Count : 0);
            List<Rectangle3D> listOpaque = new List<Rectangle3D>((null != m_view3D.m_listRectangles) ? m_view3D.m_listRectangles.Count : 0);

            if (null != m_view3D.m_listRectangles)
            {
                foreach (Arction.Wpf.ChartingMVVM.Views.View3D.Rectangle3D r3D in m_view3D.m_listRectangles)
                {
                    if (r3D.m_bVisible)
                    {
                        // A rectangle is translucent if its material colour's alpha is below 255
                        // or its image alpha is below 255; either one makes it go through the
                        // sorted second pass.
                        if (r3D.m_rectangleFill.m_material.DiffuseColor.A < 255
                            || (r3D.m_rectangleFill.m_iImageAlpha < 255))
                            listTranslucent.Add(r3D);
                        else
                            listOpaque.Add(r3D);

                        // Size and draw data are rebuilt here, before sorting, so the distance
                        // comparer and the draw loop both use the current geometry.
                        if (r3D.m_bAutoCalculateSize)
                        {
                            r3D.RecalculateSize(m_view3D);
                            r3D.PrecalculateDrawData();
                        }

                        ++iCount;
                    }
                }
            }

            if (0 == iCount)
                return;

            List<Arction.RenderingDefinitions.Light3D> lstLight3D = CreateLight3DList(m_view3D);
            m_rd.SetLighting(lstLight3D, m_view3D.m_camera.m_vecCamera);
            m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_mtxView);
            m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_mtxProjection);

            //Enable fog
            m_rd.SetRenderState(RenderState.FogEnable, true);
            // Culling is off for the whole rectangle pass, so both faces of each rectangle are
            // visible; the trailing reset sets it back to CounterClockwise.
            m_rd.SetRenderState(RenderState.CullMode, Cull.None);
            m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Clamp);
            m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Clamp);
            m_rd.SetSamplerState(0, SamplerState.AddressW, TextureAddress.Clamp);
            m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
            m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);

            m_rd.EnableAntiAlias(true);
            // CalculateCube3DDistance returns 1 when the first rectangle is nearer the camera, so
            // Sort places nearer rectangles later. Because of that, the farthest translucent
            // rectangle is drawn first.
            Comparison<Rectangle3D> comparer = new Comparison<Rectangle3D>(CalculateCube3DDistance);
            listTranslucent.Sort(comparer);
            // Appending the sorted translucent list after the opaque ones gives a single draw
            // order: all opaque rectangles, then translucent ones from back to front.
            listOpaque.AddRange(listTranslucent);

            foreach (Arction.Wpf.ChartingMVVM.Views.View3D.Rectangle3D r3D in listOpaque)
            {
                // The world matrix is rebuilt per rectangle from the view, then loaded as the
                // World transform, and only then is its draw data issued.
                r3D.RecalculateWorldMatrix(m_view3D);
                m_rd.SetTransform(TransformState.World, r3D.m_mtxWorld);
                Arction.Wpf.ChartingMVVM.Views.View3D.RectangleFill fill = r3D.m_rectangleFill;
                int iImageAlpha = 255;

                // Image fills turn on standard source-alpha blending, so the texture's alpha mixes
                // with what is already drawn. iImageAlpha then carries the image alpha into the
                // material set-up below.
                if (fill.m_bUseImage)
                {
                    
                    m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
                    m_rd.SetRenderState(RenderState.SourceBlend, BlendOption.SourceAlpha);
                    m_rd.SetRenderState(RenderState.DestinationBlend, BlendOption.InverseSourceAlpha);
                    m_rd.SetRenderState(RenderState.BlendOperation, BlendOperation.Add);
                    m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
                    m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);

                    if (null != fill.m_image)
                    {
                        // The texture is cached in fill.m_iImageHandle. It is created from the
                        // bitmap only when no handle exists yet (negative) or the renderer has
                        // disposed it, so an unchanged image is uploaded once.
                        if (fill.m_iImageHandle < 0 || m_rd.IsTextureDisposed(fill.m_iImageHandle))
                            fill.m_iImageHandle = m_rd.CreateTexture(fill.m_bitmap, fill.m_iImageAlpha);
                    }

                    m_rd.SetTexture(0, fill.m_iImageHandle);

                    iImageAlpha = fill.m_iImageAlpha;
                }
                else
                {
                    // A handle of -1 unbinds stage 0, so a texture from an earlier image rectangle
                    // does not carry over to a plain one.
                    m_rd.SetTexture(0, -1);
                }

                // Highlighted rectangles are drawn with a new material built from the emissive
                // material's colours, so the stored material stays unchanged. Blink takes its
                // colour from rdxjh and increments rdxjz; Simple uses opaque orange; any other
                // mode keeps the material's own emissive colour.
                if (true == r3D.IsHighlighted())
                {
                    RenderingEngineBase.Material matHighlight = fill.m_material.m_emissiveMaterial;
                    ColorRD colorHighlight = matHighlight.m_emissiveColor;

                    if (Highlight.Blink == r3D.m_mouseHighlight)
                    {
                        ++rdxjz;
                        colorHighlight = rdxjh;
                    }
                    else
                    if (Highlight.Simple == r3D.m_mouseHighlight)
                        colorHighlight = DefaultColors.SeriesOrange.GetOpaque();

                    RenderingEngineBase.Material m = new RenderingEngineBase.Material();
                    m.m_ambientColor = matHighlight.m_ambientColor;
                    m.m_diffuseColor = matHighlight.m_diffuseColor;
                    //Calculate gradient between (current) emissive color and Highlight color
                    m.m_emissiveColor = m.m_emissiveColor.CalculateGradient(colorHighlight, 50);                    
                    m.m_fSpecularPower = matHighlight.m_fSpecularPower;
                    m.m_specularColor = matHighlight.m_specularColor;

                    // When the image alpha is below 255 it replaces the diffuse alpha. For
                    // example, an image alpha of 128 gives the highlight material a diffuse colour
                    // at alpha 128.
                    if (255 > iImageAlpha)
                        m.m_diffuseColor = ColorRD.FromArgb(iImageAlpha, m.m_diffuseColor);

                    m_rd.SetMaterial(m);
                }
                else
                {
                    // The original diffuse colour is saved and then restored after SetMaterial, so
                    // lowering the alpha for an image fill does not build up across frames.
                    ColorRD colorDiffuseOrg = fill.m_material.m_emissiveMaterial.m_diffuseColor;
                    if (255 > iImageAlpha)
                        fill.m_material.m_emissiveMaterial.m_diffuseColor = ColorRD.FromArgb(iImageAlpha, fill.m_material.m_emissiveMaterial.m_diffuseColor);
                    m_rd.SetMaterial(fill.m_material.m_emissiveMaterial);
                    fill.m_material.m_emissiveMaterial.m_diffuseColor = colorDiffuseOrg;
                }

                DrawData3D drW = r3D.m_drawdataInside;
                m_rd.DrawWith3DDrawData(drW);

                // After an image rectangle, both filters drop to None; the next image rectangle
                // sets them back to Linear before it binds its texture.
                if (fill.m_bUseImage)
                {
                    m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
                    m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
                }
            }

            // Unbinds the texture, resets the world matrix, turns fog off with a black fog colour,
            // sets the invisible material, disables lights and restores CounterClockwise culling
            // for the passes that follow.
            m_rd.SetTexture(0, -1);
            m_rd.SetTransform(TransformState.World, m_mtxIdentity);

            //Disable fog
            m_rd.SetRenderState(RenderState.FogEnable, false);
            m_rd.SetRenderState(RenderState.FogColor, Arction.RenderingDefinitions.ColorRD.Black.ToArgb());
            m_rd.SetMaterial(m_view3D.m_matInvisible);
            m_rd.DisableLights();
            m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);
        }

        /// <summary>
        /// Converts the view's enabled lights into the renderer's Light3D type, copying colours,
        /// target, location, spotlight values and the three attenuation terms. Disabled lights are
        /// left out. A null light list gives an empty list, which is then passed to SetLighting.
        /// </summary>
        internal static List<Arction.RenderingDefinitions.Light3D> CreateLight3DList(Arction.Wpf.ChartingMVVM.Views.View3D.View3DBase view)
        {
            int size = (null != view.m_listLights) ? view.m_listLights.Count : 0;
            List<Arction.RenderingDefinitions.Light3D> listLight3D = new List<Arction.RenderingDefinitions.Light3D>(size);

            if (null != view.m_listLights)
                foreach (Arction.Wpf.ChartingMVVM.Views.View3D.Light3D l in view.m_listLights)
                    if(l.m_bEnabled)
                        listLight3D.Add(new Arction.RenderingDefinitions.Light3D(
                        l.m_bEnabled,
                        l.m_type,
                        l.m_ambient,
                        l.m_diffuseLight,
                        l.m_specularLight,
                        new Arction.RenderingDefinitions.PointDouble3D(l.m_target.X, l.m_target.Y, l.m_target.Z),
                        l.m_bLocationFromCamera,
                        new Arction.RenderingDefinitions.PointDouble3D(l.m_location.X, l.m_location.Y, l.m_location.Z), l.m_dSpotlightDistribution, l.m_dSpotlightConeAngle,
                        l.m_dAttn0, l.m_dAttn1, l.m_dAttn2));
            return listLight3D;
        }

        /// <summary>
        /// Draws the visible polygons of m_view3D in two passes: opaque first, then translucent in
        /// list order. Here alpha comes only from the emissive material's diffuse colour, and no
        /// texture is used.
        /// </summary>
        void Render3DImplementationPolygon()
        {
            List<Polygon3D> listTranslucent = new List<Polygon3D>();
            List<Polygon3D> listOpaque = new List<Polygon3D>();

            if (null != m_view3D.m_listPolygons)
            {
                foreach (Arction.Wpf.ChartingMVVM.Views.View3D.Polygon3D p3d in m_view3D.m_listPolygons)
                {
                    if (p3d.m_bVisible)
                    {
                        if (p3d.m_material.m_emissiveMaterial.m_diffuseColor.A < 255)
                            listTranslucent.Add(p3d);
                        else
                            listOpaque.Add(p3d);
                    }
                }
            }

            // Returns before any state change when no polygon is visible.
            if (listTranslucent.Count + listOpaque.Count < 1)
                return;

            List<Arction.RenderingDefinitions.Light3D> lstLight3D = CreateLight3DList(m_view3D);
            m_rd.SetLighting(lstLight3D, m_view3D.m_camera.m_vecCamera);
            m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_mtxView);
            m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_mtxProjection);

            // Enable fog
            m_rd.SetRenderState(RenderState.FogEnable, true);
            m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Clamp);
            m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Clamp);
            m_rd.SetSamplerState(0, SamplerState.AddressW, TextureAddress.Clamp);

            m_rd.EnableAntiAlias(true);

            // Polygons are untextured, so stage 0 is unbound once for the whole pass.
            m_rd.SetTexture(0, -1);

            // Pass 0 draws the opaque list and pass 1 the translucent list, so translucent
            // polygons blend over the finished opaque geometry.
            for (int i = 0;i < 2;i++)
            {
                IList<Polygon3D> list;

                if (0 == i)
                    list = listOpaque;
                else
                    list = listTranslucent;

                foreach (Arction.Wpf.ChartingMVVM.Views.View3D.Polygon3D p3D in list)
                {
                    // Polygons with automatic sizing are resized just before drawing, and a
                    // polygon without inside draw data is skipped entirely.
                    if (true == p3D.m_bAutoCalculateSize)
                        p3D.RecalculateSize();

                    if (null != p3D.m_drawdataInside)
                    {
                        p3D.RecalculateWorldMatrix(m_view3D);
                        m_rd.SetTransform(TransformState.World, p3D.m_mtxWorld);

                        // Builds the highlight material the same way as for rectangles, from the
                        // polygon's own emissive material, without the image-alpha step.
                        if (true == p3D.IsHighlighted())
                        {
                            RenderingEngineBase.Material matHighlight = p3D.m_material.m_emissiveMaterial;
                            ColorRD colorHighlight = matHighlight.m_emissiveColor;

                            if (Highlight.Blink == p3D.m_mouseHighlight)
                            {
                                ++rdxjz;
                                colorHighlight = rdxjh;
                            }
                            else
                            if (Highlight.Simple == p3D.m_mouseHighlight)
                                colorHighlight = DefaultColors.SeriesOrange.GetOpaque();

                            RenderingEngineBase.Material m = new RenderingEngineBase.Material();
                            m.m_ambientColor = matHighlight.m_ambientColor;
                            m.m_diffuseColor = matHighlight.m_diffuseColor;
                            //Calculate gradient between (current) emissive color and Highlight color
                            m.m_emissiveColor = m.m_emissiveColor.CalculateGradient(colorHighlight, 50);                            
                            m.m_fSpecularPower = matHighlight.m_fSpecularPower;
                            m.m_specularColor = matHighlight.m_specularColor;

                            m_rd.SetMaterial(m);
                        }
                        else
                        {
                            m_rd.SetMaterial(p3D.m_material.m_emissiveMaterial);
                        }

                        //Back faces
                        if (null != p3D.m_drawdataOutside)
                        {
                            m_rd.SetRenderState(RenderState.CullMode, Cull.Clockwise);
                            m_rd.DrawWith3DDrawData(p3D.m_drawdataOutside);
                        }

                        //Front faces
                        if (null != p3D.m_drawdataInside)
                        {
                            m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);
                            m_rd.DrawWith3DDrawData(p3D.m_drawdataInside);
                        }
                    }
                }

            }

            // Polygon state reset: world transform, fog off with a black fog colour, invisible
            // material and lights off. Culling is already left at CounterClockwise by the
            // front-face draw.
            m_rd.SetTransform(TransformState.World, m_mtxIdentity);
            m_rd.SetRenderState(RenderState.FogEnable, false);
            m_rd.SetRenderState(RenderState.FogColor, Arction.RenderingDefinitions.ColorRD.Black.ToArgb());
            m_rd.SetMaterial(m_view3D.m_matInvisible);
            m_rd.DisableLights();
        }

        
        /// <summary>
        /// Compares two polygons by the distance from the camera to their centres, each centre
        /// taken relative to the view's width, height and depth. It returns 1 when the first is
        /// nearer, 0 when both are equal and -1 otherwise, so a sort with it puts the farthest
        /// polygon first.
        /// </summary>
        int CalculateSurface3DPolygonDistance(
            Polygon3D p3D1, Polygon3D p3D2)
        {
            float dist1, dist2;

            float x1 = p3D1.m_vectorPositionX.GetValueRelative(p3D1.m_center.X, m_view3D.m_dimensions.m_dWidth);
            float y1 = p3D1.m_vectorPositionY.GetValueRelative(p3D1.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            float z1 = p3D1.m_vectorPositionZ.GetValueRelative(p3D1.m_center.Z, m_view3D.m_dimensions.m_dDepth);

            float x2 = p3D2.m_vectorPositionX.GetValueRelative(p3D2.m_center.X, m_view3D.m_dimensions.m_dWidth);
            float y2 = p3D2.m_vectorPositionY.GetValueRelative(p3D2.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            float z2 = p3D2.m_vectorPositionZ.GetValueRelative(p3D2.m_center.Z, m_view3D.m_dimensions.m_dDepth);

            SharpDX.Vector3 vecCenter1 = new SharpDX.Vector3(x1, y1, z1);
            SharpDX.Vector3 vecCenter2 = new SharpDX.Vector3(x2, y2, z2);
            
            dist1 = Vector3.Distance(m_view3D.m_camera.m_vecCamera, vecCenter1);
            dist2 = Vector3.Distance(m_view3D.m_camera.m_vecCamera, vecCenter2);

            if (dist1 < dist2)
                return 1;
            else if (dist1 == dist2)
                return 0;
            return -1;
        }

        /// <summary>
        /// Comparison used to sort translucent rectangles. Each centre is mapped through the
        /// rectangle's position vectors relative to the view dimensions, then measured from the
        /// camera. For example, distances 3 and 5 return 1, so the rectangle at distance 5 sorts
        /// ahead and is drawn first.
        /// </summary>
        int CalculateCube3DDistance(
            Rectangle3D r3D, Rectangle3D r3D2)
        {
            float distance1 = r3D.m_vectorPositionX.GetValueRelative(r3D.m_center.X, m_view3D.m_dimensions.m_dWidth);
            float distance2 = r3D.m_vectorPositionY.GetValueRelative(r3D.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            float distance3 = r3D.m_vectorPositionZ.GetValueRelative(r3D.m_center.Z, m_view3D.m_dimensions.m_dDepth);

            float distance1_2 = r3D2.m_vectorPositionX.GetValueRelative(r3D2.m_center.X, m_view3D.m_dimensions.m_dWidth);
            float distance2_2 = r3D2.m_vectorPositionY.GetValueRelative(r3D2.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            float distance3_2 = r3D2.m_vectorPositionZ.GetValueRelative(r3D2.m_center.Z, m_view3D.m_dimensions.m_dDepth);

            Vector3 vecCenter = new SharpDX.Vector3((float)distance1, (float)distance2, (float)distance3);
            Vector3 vecCenter2 = new Vector3((float)distance1_2, (float)distance2_2, (float)distance3_2);

            float d = Vector3.Distance(m_view3D.m_camera.m_vecCamera, vecCenter);
            float d2 = Vector3.Distance(m_view3D.m_camera.m_vecCamera, vecCenter2);

            if (d < d2)
                return 1;
            else if(d == d2)
                return 0;
            return -1;
        }


        /// <summary>
        /// Loads the enabled lights into the current effect's light arrays, with separate running
        /// indices for directional and point lights. For example, the second enabled directional
        /// light goes to lights.directional[1]. Light types other than directional and point are
        /// left out of both counts.
        /// </summary>
        internal void SetLightingImpl(View3DBase view3)
        {
            // m_iEnabledDirectionalLightCount and m_iEnabledPointLightCount are zeroed first and
            // set only after the effect commit, so they hold the counts that were actually written
            // to the effect.
            int iDirectional = 0, iPoint = 0;

            m_iEnabledDirectionalLightCount = 0;
            m_iEnabledPointLightCount = 0;

            if (null != view3.m_listLights)
            {
                foreach (Arction.Wpf.ChartingMVVM.Views.View3D.Light3D l3ds in view3.m_listLights)
                {
                    if (l3ds.m_bEnabled)
                    {
                        if (LightType.DirectionalLight == l3ds.m_type)
                        {
                            SharpDX.Vector3 vecLocation = new SharpDX.Vector3((float)l3ds.m_location.X, (float)l3ds.m_location.Y, (float)l3ds.m_location.Z);
                            // With m_bLocationFromCamera set, the light follows the camera and its
                            // stored location is ignored.
                            if (l3ds.m_bLocationFromCamera)
                                vecLocation = view3.m_camera.m_vecCamera;

                            // Direction is target minus location, normalised to unit length. For
                            // example, location (0,10,0) and target (0,0,0) give (0,-10,0), which
                            // becomes (0,-1,0).
                            SharpDX.Vector3 vecDirection = new SharpDX.Vector3(
                                (float)l3ds.m_target.X - vecLocation.X,
                                (float)l3ds.m_target.Y - vecLocation.Y,
                                (float)l3ds.m_target.Z - vecLocation.Z);

                            vecDirection.Normalize();

                            m_rd.CurrentEffectSetValue("lights.directional["+iDirectional.ToString()+"].direction", vecDirection);
                            m_rd.CurrentEffectSetValue("lights.directional[" + iDirectional.ToString() + "].diffuse", l3ds.m_diffuseLight.GetColorRawOpaque());
                            m_rd.CurrentEffectSetValue("lights.directional[" + iDirectional.ToString() + "].specular", l3ds.m_specularLight.GetColorRawOpaque());

                            ++iDirectional;
                        }

                        if (LightType.PointOfLight == l3ds.m_type)
                        {
                            SharpDX.Vector3 vecLocation = new SharpDX.Vector3((float)l3ds.m_location.m_dX, (float)l3ds.m_location.m_dY, (float)l3ds.m_location.m_dZ);
                            if (l3ds.m_bLocationFromCamera)
                                vecLocation = view3.m_camera.m_vecCamera;

                            m_rd.CurrentEffectSetValue("lights.point[" + iPoint.ToString() + "].position", vecLocation);
                            m_rd.CurrentEffectSetValue("lights.point[" + iPoint.ToString() + "].diffuse", l3ds.m_diffuseLight.GetColorRawOpaque());
                            m_rd.CurrentEffectSetValue("lights.point[" + iPoint.ToString() + "].specular", l3ds.m_specularLight.GetColorRawOpaque());
                            // The three attenuation terms are passed together as one vector, in
                            // the order m_dAttn0, m_dAttn1, m_dAttn2.
                            m_rd.CurrentEffectSetValue("lights.point[" + iPoint.ToString() + "].attenuation", new SharpDX.Vector3((float)l3ds.m_dAttn0, (float)l3ds.m_dAttn1, (float)l3ds.m_dAttn2));
                            
                            ++iPoint;
                        }
                    }
                }
            }

            // The counts tell the effect how many array entries are valid, and the commit pushes
            // all values set above in one step.
            m_rd.CurrentEffectSetValue("lights.directionalCount", iDirectional);
            m_rd.CurrentEffectSetValue("lights.pointCount", iPoint);
            m_rd.CurrentEffectCommitChanges();

            m_iEnabledDirectionalLightCount = iDirectional;
            m_iEnabledPointLightCount = iPoint;
        }

        /// <summary>
        /// Writes the negation of bFiltering to the effect's filteringMode value. It does nothing
        /// when there is no renderer or no effect is loaded.
        /// </summary>
        internal void SetHighlightFlashStateImplFilteringMode(bool bFiltering)
        {
            if (null == m_rd || !m_rd.CurrentEffectLoaded())
                return;

            m_rd.CurrentEffectSetValue("filteringMode", !bFiltering);
        }

        /// <summary>
        /// Returns the eight corners of a box centred at the origin with rdxix's width, height and
        /// depth, using half of each dimension. For example, a width of 100 gives X values of -50
        /// and 50. Indices 0 to 3 are the front face at -depth/2 and indices 4 to 7 the back face.
        /// </summary>
        internal Vector3[] GetSkyBoxTranslationVectors()
        {
            return new Vector3[] {
                new Vector3((float)(-rdxix.m_dimensions.m_dWidth / 2.0f), (float)(rdxix.m_dimensions.m_dHeight / 2.0f), (float)(-rdxix.m_dimensions.m_dDepth / 2.0f)), //left,top,front  0
                new Vector3((float)(rdxix.m_dimensions.m_dWidth / 2.0f), (float)(rdxix.m_dimensions.m_dHeight / 2.0f), (float)(-rdxix.m_dimensions.m_dDepth / 2.0f)), //right, top, front 1
                new Vector3((float)(rdxix.m_dimensions.m_dWidth / 2.0f), (float)(-rdxix.m_dimensions.m_dHeight / 2.0f), (float)(-rdxix.m_dimensions.m_dDepth / 2.0f)), //right, bottom, front  2
                new Vector3((float)(-rdxix.m_dimensions.m_dWidth / 2.0f), (float)(-rdxix.m_dimensions.m_dHeight / 2.0f), (float)(-rdxix.m_dimensions.m_dDepth / 2.0f)), //left, bottom, front 3

                new Vector3((float)(-rdxix.m_dimensions.m_dWidth / 2.0f), (float)(rdxix.m_dimensions.m_dHeight / 2.0f), (float)(rdxix.m_dimensions.m_dDepth / 2.0f)), //left, top, back  4
                new Vector3((float)(rdxix.m_dimensions.m_dWidth / 2.0f), (float)(rdxix.m_dimensions.m_dHeight / 2.0f), (float)(rdxix.m_dimensions.m_dDepth / 2.0f)), //right, top, back 5
                new Vector3((float)(rdxix.m_dimensions.m_dWidth / 2.0f), (float)(-rdxix.m_dimensions.m_dHeight / 2.0f), (float)(rdxix.m_dimensions.m_dDepth / 2.0f)), //right, bottom, back  6
                new Vector3((float)(-rdxix.m_dimensions.m_dWidth / 2.0f), (float)(-rdxix.m_dimensions.m_dHeight / 2.0f), (float)(rdxix.m_dimensions.m_dDepth / 2.0f))}; //left, bottom, back 7

        }

        [Conditional("DRAW_DEBUG_OBJECTS")]
        void RenderDebugObjectsXYImpl()
        {
        }

        //draw 2x2x2 red cube at the camera target. This is for debug purposes only.
        void RenderDebugObjectsImpl()
        {
            // The cube is built only once, at the camera target of that moment, and reused
            // afterwards, so a later change of target does not move it.
            if (null == rdxix.m_debugCube)
                rdxix.m_debugCube = m_rd.MakeBoxDrawData3D(2, 2, 2, new Vector3((float)rdxix.m_camera.m_target.X, (float)rdxix.m_camera.m_target.Y, (float)rdxix.m_camera.m_target.Z), ColorRD.Red);

            // Uses rdxix's lights and camera, not m_view3D's, and turns lights off again after the
            // cube is drawn.
            List<Arction.RenderingDefinitions.Light3D> lstLight3D = CreateLight3DList(rdxix);
            m_rd.SetLighting(lstLight3D, rdxix.m_camera.m_vecCamera);
            m_rd.SetTransform(TransformState.View, rdxix.m_camera.m_mtxView);
            m_rd.SetTransform(TransformState.Projection, rdxix.m_camera.m_mtxProjection);
            m_rd.DrawWith3DDrawData(rdxix.m_debugCube);
            m_rd.DisableLights();
        }

        void Render3DSetFogStateView()
        {
            if (null != m_view3D)
                m_view3D.SetFogState();
        }

        /// <summary>
        /// Draws wall fills and then wall frames, choosing walls by their squared distance against
        /// the series bounding box's closest squared distance. True selects walls nearer than that
        /// threshold; false selects walls at or beyond it, so a call with each value covers every
        /// wall once.
        /// </summary>
        void Render3DWalls(bool bXZWallsOnly)
        {
            // A null or empty wall list returns before lights or fog are set.
            if(null == m_view3D.m_listWalls || 0 == m_view3D.m_listWalls.Count)
                return;

            List<Arction.RenderingDefinitions.Light3D> lstLight3D = CreateLight3DList(m_view3D);
            m_rd.SetLighting(lstLight3D, m_view3D.m_camera.m_vecCamera);
            m_rd.SetRenderState(RenderState.FogEnable, true);

            foreach(WallBase wb in m_view3D.m_listWalls)
            {
                if(true == bXZWallsOnly)
                {
                    // Fully transparent walls get no fill, but the frame loop below still draws
                    // their frames.
                    if(wb.m_distanceSquare < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq 
                        && false == wb.m_bFullTransparent)
                        RenderWall(wb);
                }
                else
                if(wb.m_distanceSquare >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq
                    && false == wb.m_bFullTransparent)
                    RenderWall(wb);
            }
            
            // Frames are drawn after all fills, with the invisible material set and fog turned
            // off.
            m_rd.SetMaterial(m_view3D.m_matInvisible);
            m_rd.SetRenderState(RenderState.FogEnable, false);
            m_rd.SetRenderState(RenderState.FogColor, Arction.RenderingDefinitions.ColorRD.Black.ToArgb());

            foreach (WallBase wb in m_view3D.m_listWalls)
            {
                if (true == bXZWallsOnly)
                {
                    if (wb.m_distanceSquare < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                        RenderWallFrame(wb);
                }
                else
                if (wb.m_distanceSquare >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                    RenderWallFrame(wb);
            }

            m_rd.DisableLights();
        }

        /// <summary>
        /// Draws the global annotations of whichever view rdxix is, either m_view3D or m_viewPie3D.
        /// For each annotation it first draws any target crosshair, then collects its text, and
        /// finally draws all collected text in one batch. Any other view logs a warning and draws
        /// nothing.
        /// </summary>
        void RenderGlobalAnnotations(RectangleRD recAbsoluteScreenRectangle)
        {
            List<Annotation3DBase> lstSortedAnnotations = new List<Annotation3DBase>();
            View3DBase view;

            if (rdxix == m_view3D)
            {
                int iSize = (null != m_view3D.m_listAnnotations) ? m_view3D.m_listAnnotations.Count : 0;

                // Each annotation's draw data is recalculated here, and only those marked visible
                // go on to the drawing list, in list order.
                for (int i = 0;i < iSize; ++i)
                {
                    if (null != m_view3D.m_listAnnotations[i])
                        m_view3D.m_listAnnotations[i].PrecalculateDrawData(m_view3D);

                    if (m_view3D.m_listAnnotations[i].m_bVisible)
                        lstSortedAnnotations.Add(m_view3D.m_listAnnotations[i]);
                }
            }
            else
            if(rdxix == m_viewPie3D)
            {   int iSize = (null != m_viewPie3D.m_listAnnotations) ? m_viewPie3D.m_listAnnotations.Count : 0;

                for (int i = 0;i < iSize; ++i)
                {
                    if (null != m_viewPie3D.m_listAnnotations[i])
                        m_viewPie3D.m_listAnnotations[i].PrecalculateDrawData(m_viewPie3D);

                    if (m_viewPie3D.m_listAnnotations[i].m_bVisible)
                        lstSortedAnnotations.Add(m_viewPie3D.m_listAnnotations[i]);
                }
            }
            else
            {
                HandleMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, recAbsoluteScreenRectangle, "RenderGlobalAnnotations, unknown view type!");
                return;
            }

            // view is the pie view whenever rdxix is not m_view3D; the earlier branches have
            // already made sure it is one of the two.
            view = (rdxix != m_view3D) ? (View3DBase)m_viewPie3D : (View3DBase)m_view3D;

            //batched text drawing for Annotation drawn in global area. Local Annotations don't get here
            List<BatchTextDrawItem> lstbatchTextItems = new List<BatchTextDrawItem>();
            foreach(Annotation3DBase a in lstSortedAnnotations)
            {
                if (null != a)
                    a.PrecalculateDrawData(view);
                // Clearing m_last_xydata_pointlist for a selected annotation, or one whose
                // crosshair is On, makes the crosshair block below recalculate its data this
                // frame. That recalculation happens only for axis-value targets with a crosshair
                // that is not Off.
                if (a.m_interactionState == UserInteractiveObject.InteractionState.Selected || a.m_eTargetCrosshair == TargetCrossHair.On)
                    a.m_last_xydata_pointlist = null;
                if (a.m_lstAnnotationResetFlags[(int)AnnotationResetType.Stacking])
                    a.ResetValueLimits();
                //Will draw crosshair before actual annotation box
              
                m_rd.SetClipRect(RectangleRD.Empty);
                if (TargetCrossHair.Off != a.m_eTargetCrosshair && AnnotationTargetCoordinates.AxisValues == a.m_targetCoordSystem)
                {
                    if (null == a.m_last_xydata_pointlist)
                        a.CalculateCrossHairData();
               
                    // The crosshair is drawn when it is On, or when it is Auto and the annotation
                    // is being dragged, selected or released, or is hovered while
                    // m_bTargetCrossHairVisible is true.
                    if (TargetCrossHair.On == a.m_eTargetCrosshair || (TargetCrossHair.Auto == a.m_eTargetCrosshair && ((true == a.m_bTargetCrossHairVisible && a.m_interactionState == UserInteractiveObject.InteractionState.IdleOver) || a.m_interactionState == UserInteractiveObject.InteractionState.Drag || a.m_interactionState == UserInteractiveObject.InteractionState.Selected || a.m_interactionState == UserInteractiveObject.InteractionState.Release)))
                    {
                        // The crosshair is drawn in 3D with the view's own projection, with
                        // scissor on and the viewport set to the view's last render rectangle. The
                        // viewport and projection are then set back to the screen rectangle, and
                        // XY drawing is re-initialised for the annotation itself.
                        RectangleRD recAbsoluteScreenLimits = view.m_recLastRender;
                        view.SetProjectionMatrix();
                        m_rd.PrepareFor3D(false);
                        m_rd.SetViewAndProjectionMatrix(view.m_camera.m_mtxViewProjection);
                        m_rd.SetTransform(TransformState.World, SharpDX.Matrix.Identity);
                        m_rd.SetRenderState(RenderState.Scissor, true);

                        //clip to chart area
                        m_rd.SetViewPort(recAbsoluteScreenLimits);
                        m_rd.DrawWithDrawData(a.m_last_xydata_pointlist);

                        //clip to screen rectangle
                        m_rd.SetViewPort(recAbsoluteScreenRectangle);
                        view.SetProjectionMatrix();
                        m_rd.SetViewAndProjectionMatrix(view.m_camera.m_mtxViewProjection);

                        m_rd.InitializeXYDraw();
                    }
                }

                // Only gathers this annotation's text into the batch; nothing is drawn until the
                // loop ends.
                GatherGlobalAnnotationTextInfo(a, lstbatchTextItems);
            }

            // All annotation text is drawn in one batched call, then the list is cleared and
            // scissor is turned off again.
            m_rd.DrawRotatedStringBatch(lstbatchTextItems, false);
            lstbatchTextItems.ResetList();

            m_rd.SetRenderState(RenderState.Scissor, false);
        }
    }
}
