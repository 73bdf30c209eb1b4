/*
 * Draws the 3D scene objects of a 3D view and sets up its lights. Rectangles and polygons are
 * split into opaque and transparent lists, so opaque ones are drawn first and transparent ones are
 * blended over them. Transparent rectangles are first sorted far to near with khrqj, which
 * measures each object's distance from the camera's qqfod point. Each batch gets the lights
 * collected by khrqg, the camera's view and projection matrices and sampler state. Each object is
 * then drawn with its own material or a highlight copy, and shared render state is put back
 * afterwards. Walls are drawn in a near or far group split on a squared distance, khrqk writes
 * enabled lights into effect parameters, and khrqr batches 3D annotation text after optional
 * target crosshairs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Prepares DrawData for 3D rectangles and draws them to screen.
        /// </summary>
        private void khrqf()
        {
            // Counts visible rectangles only; the count decides whether any render state is
            // touched at all.
            int iTmpRectCount = 0;
            // Both lists are sized to the full rectangle count, or zero when the view has no list,
            // so adding never reallocates.
            List<Views.View3D.Rectangle3D> listRectanglesTransparent = new List<Views.View3D.Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count : 0);
            List<Views.View3D.Rectangle3D> listRectanglesSolid = new List<Views.View3D.Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count : 0);
            if (m_view3D.m_listRectangles != null)
            {
                foreach (Views.View3D.Rectangle3D rect in m_view3D.m_listRectangles)
                {
                    if (rect.m_bVisible)
                    {
                        // A rectangle counts as transparent if either its material's diffuse alpha
                        // or its image alpha is below 255. For example, diffuse alpha 255 with
                        // image alpha 128 goes to the transparent list.
                        if (rect.m_rectangleFill.m_material.DiffuseColor.A < 255 || rect.m_rectangleFill.m_iImageAlpha < 255)
                            listRectanglesTransparent.Add(rect);
                        else
                            listRectanglesSolid.Add(rect);

                        // When qqfqg is set, the rectangle runs ylogk with the view and then jxagx
                        // before it is drawn.
                        if (rect.qqfqg)
                        {
                            rect?.ylogk(m_view3D);
                            rect.jxagx();
                        }

                        //Add to count
                        iTmpRectCount++;
                    }
                }
            }

            // With nothing visible the method returns before setting any state, so there is
            // nothing to restore.
            if (iTmpRectCount == 0)
                return;

            // Lights and camera matrices are set once for the whole batch, not per rectangle.
            List<Arction.RenderingDefinitions.Light3D> lights = khrqg(m_view3D);
            m_rd.SetLighting(lights, m_view3D.m_camera.qqfod);
            m_rd.SetTransform(RenderingDefinitions.TransformState.View, m_view3D.m_camera.qqfob);
            m_rd.SetTransform(RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.qqfoe);
            m_rd.SetRenderState(RenderingDefinitions.RenderState.Ambient_Enable, true);
            // Culling is off so a rectangle is drawn whichever side faces the camera.
            m_rd.SetRenderState(RenderingDefinitions.RenderState.CullMode, RenderingDefinitions.Cull.None);
            // Wrap addressing on all three axes makes texture coordinates outside 0..1 repeat the
            // image.
            m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressW, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MinFilter, RenderingDefinitions.TextureFilter.Linear);
            m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MagFilter, RenderingDefinitions.TextureFilter.Linear);
            m_rd.EnableAntiAlias(true);

            // khrqj returns 1 when the first rectangle is nearer, so nearer ones sort later. With
            // distances 3 and 7 the order becomes 7 then 3, drawing back to front.
            Comparison<Views.View3D.Rectangle3D> Z3DAxisComparison = new Comparison<Views.View3D.Rectangle3D>(khrqj);
            listRectanglesTransparent.Sort(Z3DAxisComparison);
            // Appending the sorted transparent list after the solid ones makes all opaque
            // rectangles draw before any blended one.
            listRectanglesSolid.AddRange(listRectanglesTransparent);

            foreach (Views.View3D.Rectangle3D rect in listRectanglesSolid)
            {
                // jxagy runs with the view before qqfqf is read as this rectangle's world
                // transform.
                rect.jxagy(m_view3D);
                m_rd.SetTransform(RenderingDefinitions.TransformState.World, rect.qqfqf);
                Views.View3D.RectangleFill RectFill = rect.m_rectangleFill;
                // 255 means fully opaque; only an image fill lowers it, and the material step
                // below reads it.
                int i_alpha = 255;


                //rectangle fill
                if (RectFill.m_bUseImage)
                {
                    // Standard alpha blending: source times its alpha plus destination times one
                    // minus that alpha.
                    m_rd.SetRenderState(RenderingDefinitions.RenderState.AlphaBlend_Enable, true);
                    m_rd.SetRenderState(RenderingDefinitions.RenderState.BlendSRC_Mode, RenderingDefinitions.BlendOption.SourceAlpha);
                    m_rd.SetRenderState(RenderingDefinitions.RenderState.BlendDST_Mode, RenderingDefinitions.BlendOption.InverseSourceAlpha);
                    m_rd.SetRenderState(RenderingDefinitions.RenderState.BlendOp_Mode, RenderingDefinitions.BlendOperation.Add);
                    m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MinFilter, RenderingDefinitions.TextureFilter.Linear);
                    m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MagFilter, RenderingDefinitions.TextureFilter.Linear);
                    if (RectFill.m_image != null)
                    {
                        // The texture is rebuilt from qqfdy and the image alpha when its handle is
                        // negative or the stored handle has been disposed, and the new handle is
                        // kept in qqfdx for later frames.
                        if (RectFill.qqfdx < 0 || m_rd.IsTextureDisposed(RectFill.qqfdx))
                        {
                            RectFill.qqfdx = m_rd.CreateTexture(RectFill.qqfdy, RectFill.m_iImageAlpha);
                        }
                    }

                    m_rd.SetTexture(0, RectFill.qqfdx);
                    // The image alpha is carried into the material step so the diffuse colour gets
                    // the same transparency.
                    i_alpha = RectFill.m_iImageAlpha;
                }
                else
                    m_rd.SetTexture(0, -1);

                //material
                if (rect.IsHighlighted())
                {
                    // Highlighting builds a new material, so the rectangle's stored material is
                    // not changed by the highlight.
                    RenderingEngine.RenderingEngineBase.Material matOrig = RectFill.m_material.qqfne;
                    ColorRD col = matOrig.m_emissiveColor;
                    if (rect.m_mouseHighlight == Highlight.Blink)
                    {
                        // dsuyx is advanced once for each blinking object drawn, and the blink
                        // colour is taken from dsuyf.
                        dsuyx++;
                        col = dsuyf;
                    }
                    else
                    if (rect.m_mouseHighlight == Highlight.Simple)
                        col = ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);

                    RenderingEngine.RenderingEngineBase.Material matHighlight = new RenderingEngine.RenderingEngineBase.Material();
                    matHighlight.m_ambientColor = matOrig.m_ambientColor;
                    matHighlight.m_diffuseColor = matOrig.m_diffuseColor;
                    // The emissive colour starts from the new material's own emissive value, moved
                    // toward col with CalculateGradient and 50f. If neither blink nor simple
                    // highlight applies, col is the original emissive colour.
                    matHighlight.m_emissiveColor = matHighlight.m_emissiveColor.CalculateGradient(col, 50f);
                    matHighlight.m_fSpecularPower = matOrig.m_fSpecularPower;
                    matHighlight.m_specularColor = matOrig.m_specularColor;
                    // Only image fills can make i_alpha below 255. For example, i_alpha 128 turns
                    // a diffuse ARGB of (255,200,0,0) into (128,200,0,0).
                    if (i_alpha < 255)
                        matHighlight.m_diffuseColor = ColorRD.FromArgb(i_alpha, matHighlight.m_diffuseColor);
                    m_rd.SetMaterial(matHighlight);
                }
                else
                {
                    // The diffuse colour is saved, changed only for SetMaterial, and put back
                    // right after. This leaves the stored material with its own value once this
                    // rectangle is done.
                    ColorRD col = RectFill.m_material.qqfne.m_diffuseColor;
                    if (i_alpha < 255)
                        RectFill.m_material.qqfne.m_diffuseColor = ColorRD.FromArgb(i_alpha, RectFill.m_material.qqfne.m_diffuseColor);
                    m_rd.SetMaterial(RectFill.m_material.qqfne);
                    RectFill.m_material.qqfne.m_diffuseColor = col;
                }


                // The rectangle's prepared draw data in qqfjq is drawn with the world transform
                // and material set above.
                m_rd.DrawWith3DDrawData(rect.qqfjq);


                //rectangle fill
                if (RectFill.m_bUseImage)
                {
                    // After a textured rectangle the filters are set to None. The next image
                    // rectangle sets them back to Linear before it binds its texture.
                    m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MinFilter, RenderingDefinitions.TextureFilter.None);
                    m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MagFilter, RenderingDefinitions.TextureFilter.None);
                }
            }


            //restore stuffs;
            m_rd.SetTexture(0, -1);

            // Shared state is put back for later drawing: identity world matrix, ambient off and
            // black, the view's qqfsh material, lights off and counter-clockwise culling.
            m_rd.SetTransform(RenderingDefinitions.TransformState.World, m_mtxIdentity);
            m_rd.SetRenderState(RenderingDefinitions.RenderState.Ambient_Enable, false);
            m_rd.SetRenderState(RenderingDefinitions.RenderState.Ambient, RenderingDefinitions.ColorRD.Black.ToArgb());
            m_rd.SetMaterial(m_view3D.qqfsh);
            m_rd.DisableLights();
            m_rd.SetRenderState(RenderingDefinitions.RenderState.CullMode, RenderingDefinitions.Cull.CounterClockwise);
        }

        /// <summary>
        /// Collects the enabled lights of the given 3D view for the rendering engine.
        /// </summary>
        internal static List<Arction.RenderingDefinitions.Light3D> khrqg(Views.View3D.View3DBase view)
        {
            // Returns a new list on each call. It is empty when the view has no light list, and
            // disabled lights are left out, so it can be shorter than the view's list.
            List<Arction.RenderingDefinitions.Light3D> lights = new List<Arction.RenderingDefinitions.Light3D>(view.m_listLights != null ? view.m_listLights.Count : 0);
            if (view.m_listLights != null)
            {
                foreach (Views.View3D.Light3D light in view.m_listLights)
                {
                    if (light.m_bEnabled)
                    {
                        // Copies each light's fields into the rendering-definitions light and
                        // turns its target and location into PointDouble3D values.
                        lights.Add(new Arction.RenderingDefinitions.Light3D(light.m_bEnabled, light.m_type, light.qqfox, light.qqfoy, light.qqfoz,
                            new Arction.RenderingDefinitions.PointDouble3D(light.m_target.X, light.m_target.Y, light.m_target.Z),
                            light.m_bLocationFromCamera,
                            new Arction.RenderingDefinitions.PointDouble3D(light.m_location.X, light.m_location.Y, light.m_location.Z),
                            light.m_dSpotlightDistribution, light.m_dSpotlightConeAngle,
                            light.m_dAttn0, light.m_dAttn1, light.m_dAttn2));
                    }
                }
            }
            // The caller gets this list to pass to SetLighting.
            return lights;
        }

        /// <summary>
        /// Prepares DrawData for 3D polygons and draws them to screen.
        /// </summary>
        private void khrqh()
        {
            // Polygons are classed as transparent only by the diffuse alpha of their material;
            // they have no image alpha to check.
            List<Views.View3D.Polygon3D> listPolygonsTransparent = new List<Views.View3D.Polygon3D>();
            List<Views.View3D.Polygon3D> listPolygonsSolid = new List<Views.View3D.Polygon3D>();
            if (m_view3D.m_listPolygons != null)
            {
                foreach (Views.View3D.Polygon3D poly in m_view3D.m_listPolygons)
                {
                    if (poly.m_bVisible)
                    {
                        if (poly.m_material.qqfne.m_diffuseColor.A < 255)
                            listPolygonsTransparent.Add(poly);
                        else
                            listPolygonsSolid.Add(poly);
                    }
                }
            }
            // Returns before setting any state when no polygon is visible.
            if (listPolygonsTransparent.Count + listPolygonsSolid.Count < 1)
                return;

            List<Arction.RenderingDefinitions.Light3D> lights = khrqg(m_view3D);
            m_rd.SetLighting(lights, m_view3D.m_camera.qqfod);
            m_rd.SetTransform(RenderingDefinitions.TransformState.View, m_view3D.m_camera.qqfob);
            m_rd.SetTransform(RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.qqfoe);
            m_rd.SetRenderState(RenderingDefinitions.RenderState.Ambient_Enable, true);
            m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressW, RenderingDefinitions.TextureAddress.Wrap);
            m_rd.EnableAntiAlias(true);
            // The texture stage is unbound, so polygons draw without a texture.
            m_rd.SetTexture(0, -1);
            // Pass 0 draws the solid list and pass 1 the transparent list, so blended polygons
            // land over finished opaque ones.
            for (int i = 0; i < 2; i++)
            {
                List<Views.View3D.Polygon3D> listItems;
                //Render solid polygons first
                if (i == 0)
                    listItems = listPolygonsSolid;
                else
                    listItems = listPolygonsTransparent;

                foreach (Views.View3D.Polygon3D poly in listItems)
                {
                    // When qqfqg is set, jlidm runs before the draw data is checked.
                    if (poly.qqfqg)
                        poly.jlidm();
                    // A polygon with no qqfjq draw data is skipped entirely, including its qqfqn
                    // data.
                    if (poly.qqfjq != null)
                    {
                        // jlidp runs with the view before qqfqf is read as the world transform.
                        poly.jlidp(m_view3D);
                        m_rd.SetTransform(RenderingDefinitions.TransformState.World, poly.qqfqf);

                        // The highlight material is built like the rectangle one, but without the
                        // image-alpha step, because polygons have no image fill.
                        if (poly.IsHighlighted())
                        {
                            RenderingEngine.RenderingEngineBase.Material matOrig = poly.m_material.qqfne;
                            ColorRD col = matOrig.m_emissiveColor;
                            if (poly.m_mouseHighlight == Highlight.Blink)
                            {
                                dsuyx++;
                                col = dsuyf;
                            }
                            else
                                if (poly.m_mouseHighlight == Highlight.Simple)
                                col = ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);

                            RenderingEngine.RenderingEngineBase.Material matHighlight = new RenderingEngine.RenderingEngineBase.Material();
                            matHighlight.m_ambientColor = matOrig.m_ambientColor;
                            matHighlight.m_diffuseColor = matOrig.m_diffuseColor;
                            matHighlight.m_emissiveColor = matHighlight.m_emissiveColor.CalculateGradient(col, 50f);
                            matHighlight.m_fSpecularPower = matOrig.m_fSpecularPower;
                            matHighlight.m_specularColor = matOrig.m_specularColor;
                            m_rd.SetMaterial(matHighlight);
                        }
                        else
                            m_rd.SetMaterial(poly.m_material.qqfne);

                        //renderBackFaces
                        if (poly.qqfqn != null)
                        {
                            // qqfqn is drawn with clockwise culling and qqfjq with
                            // counter-clockwise culling. Each draw keeps only triangles of the
                            // opposite winding.
                            m_rd.SetRenderState(RenderingDefinitions.RenderState.CullMode, RenderingDefinitions.Cull.Clockwise);
                            m_rd.DrawWith3DDrawData(poly.qqfqn);
                        }

                        if (poly.qqfjq != null)
                        {
                            m_rd.SetRenderState(RenderingDefinitions.RenderState.CullMode, RenderingDefinitions.Cull.CounterClockwise);
                            m_rd.DrawWith3DDrawData(poly.qqfjq);
                        }
                    }
                }
            }


            //restore stuffs;
            m_rd.SetTransform(RenderingDefinitions.TransformState.World, m_mtxIdentity);
            // Restores ambient, material and lights; the cull mode is left as the last draw set
            // it.
            m_rd.SetRenderState(RenderingDefinitions.RenderState.Ambient_Enable, false);
            m_rd.SetRenderState(RenderingDefinitions.RenderState.Ambient, RenderingDefinitions.ColorRD.Black.ToArgb());
            m_rd.SetMaterial(m_view3D.qqfsh);
            m_rd.DisableLights();
        }

        /// <summary>
        /// Depth comparer for polygons. Each qqfqr point is mapped through its qqfpx, qqfpy and
        /// qqfpz cqjet calls with the view's width, height and depth, then measured against the
        /// camera's qqfod point. The nearer polygon compares greater, so a sort puts farther ones
        /// first.
        /// </summary>
        private int khrqi(Views.View3D.Polygon3D first, Views.View3D.Polygon3D second)
        {
            float f1 = 0;
            float f2 = 0;
            float x1 = first.qqfpx.cqjet(first.qqfqr.X, m_view3D.m_dimensions.m_dWidth);
            float y1 = first.qqfpy.cqjet(first.qqfqr.Y, m_view3D.m_dimensions.m_dHeight);
            float z1 = first.qqfpz.cqjet(first.qqfqr.Z, m_view3D.m_dimensions.m_dDepth);
            float x2 = second.qqfpx.cqjet(second.qqfqr.X, m_view3D.m_dimensions.m_dWidth);
            float y2 = second.qqfpy.cqjet(second.qqfqr.Y, m_view3D.m_dimensions.m_dHeight);
            float z2 = second.qqfpz.cqjet(second.qqfqr.Z, m_view3D.m_dimensions.m_dDepth);
            SharpDX.Vector3 point1 = new SharpDX.Vector3(x1, y1, z1);
            SharpDX.Vector3 point2 = new SharpDX.Vector3(x2, y2, z2);
            f1 = SharpDX.Vector3.Distance(m_view3D.m_camera.qqfod, point1);
            f2 = SharpDX.Vector3.Distance(m_view3D.m_camera.qqfod, point2);
            // For example, f1 = 2 and f2 = 5 returns 1, placing the first item after the second.
            // Equal float distances return 0.
            if (f1 < f2)
                return 1;
            else if (f1 == f2)
                return 0;
            return -1;
        }

        private int khrqj(Views.View3D.Rectangle3D first, Views.View3D.Rectangle3D second)
        {
            float f1 = 0;
            float f2 = 0;
            float x1 = first.qqfpx.cqjet(first.m_center.X, m_view3D.m_dimensions.m_dWidth);
            float y1 = first.qqfpy.cqjet(first.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            float z1 = first.qqfpz.cqjet(first.m_center.Z, m_view3D.m_dimensions.m_dDepth);
            float x2 = second.qqfpx.cqjet(second.m_center.X, m_view3D.m_dimensions.m_dWidth);
            float y2 = second.qqfpy.cqjet(second.m_center.Y, m_view3D.m_dimensions.m_dHeight);
            float z2 = second.qqfpz.cqjet(second.m_center.Z, m_view3D.m_dimensions.m_dDepth);
            SharpDX.Vector3 point1 = new SharpDX.Vector3(x1, y1, z1);
            SharpDX.Vector3 point2 = new SharpDX.Vector3(x2, y2, z2);
            f1 = SharpDX.Vector3.Distance(m_view3D.m_camera.qqfod, point1);
            f2 = SharpDX.Vector3.Distance(m_view3D.m_camera.qqfod, point2);
            if (f1 < f2)
                return 1;
            else if (f1 == f2)
                return 0;
            return -1;
        }

        /// <summary>
        /// Writes each enabled light into the current effect: directional lights go to lights[n]
        /// and point lights to pLights[n]. Each type has its own counter, so both arrays fill from
        /// index 0 without gaps. The counts are also stored in the two count fields.
        /// </summary>
        internal void khrqk(Views.View3D.View3DBase view)
        {
            int enabledDirectionalLights = 0;
            int enabledPointLights = 0;
            // The count fields are zeroed first and set only after all values are written and
            // committed.
            m_iEnabledDirectionalLightCount = 0;
            m_iEnabledPointLightCount = 0;

            if (view.m_listLights != null)
            {
                foreach (Views.View3D.Light3D light in view.m_listLights)
                {
                    if (light.m_bEnabled)
                    {
                        if (light.m_type == LightType.DirectionalLight)
                        {
                            //Calculate directional vector.
                            SharpDX.Vector3 location = new SharpDX.Vector3((float)light.m_location.X, (float)light.m_location.Y, (float)light.m_location.Z);
                            // With m_bLocationFromCamera, the light's own location is replaced by
                            // the camera's qqfod point.
                            if (light.m_bLocationFromCamera)
                                location = view.m_camera.qqfod;

                            // The direction is target minus location, normalized. For example,
                            // location (0,0,10) and target (0,0,0) give (0,0,-10), which becomes
                            // (0,0,-1).
                            SharpDX.Vector3 dir = new SharpDX.Vector3((float)light.m_target.X - location.X, (float)light.m_target.Y - location.Y, (float)light.m_target.Z - location.Z);
                            dir.Normalize();

                            // The parameter name uses the running directional counter, so the
                            // second enabled directional light writes lights[1].dir.
                            m_rd.CurrentEffectSetValue("lights[" + enabledDirectionalLights.ToString() + "].dir", dir);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("lights[" + enabledDirectionalLights.ToString() + "].diff", ExtensionsClass.xcxgq(light.qqfoy));
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("lights[" + enabledDirectionalLights.ToString() + "].spec", ExtensionsClass.xcxgq(light.qqfoz));

                            enabledDirectionalLights++;
                        }
                        // A separate if, not else; a light of any other type writes nothing and
                        // does not move either counter.
                        if (light.m_type == LightType.PointOfLight)
                        {
                            SharpDX.Vector3 location = new SharpDX.Vector3((float)light.m_location.m_dX, (float)light.m_location.m_dY, (float)light.m_location.m_dZ);
                            if (light.m_bLocationFromCamera)
                                location = view.m_camera.qqfod;


                            m_rd.CurrentEffectSetValue("pLights[" + enabledPointLights.ToString() + "].pos",  location);
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("pLights[" + enabledPointLights.ToString() + "].diff", ExtensionsClass.xcxgq(light.qqfoy));
                            m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("pLights[" + enabledPointLights.ToString() + "].spec", ExtensionsClass.xcxgq(light.qqfoz));
                            // The three attenuation values are packed into one vector as x, y and
                            // z.
                            m_rd.CurrentEffectSetValue("pLights[" + enabledPointLights.ToString() + "].attn", new SharpDX.Vector3((float)light.m_dAttn0, (float)light.m_dAttn1, (float)light.m_dAttn2));

                            enabledPointLights++;
                        }
                    }
                }
            }

            // The counts tell the effect how many array entries were filled this call.
            m_rd.CurrentEffectSetValue("enabledLights", enabledDirectionalLights);
            m_rd.CurrentEffectSetValue("enabledPointLights", enabledPointLights);
            // Commit runs once after every value has been set.
            m_rd.CurrentEffectCommitChanges();

            m_iEnabledDirectionalLightCount = enabledDirectionalLights;
            m_iEnabledPointLightCount = enabledPointLights;
        }

        /// <summary>
        /// Sets the effect's antiAliasEnabled flag to the opposite of the argument. It does nothing
        /// if m_rd is null or no effect is loaded.
        /// </summary>
        internal void khrql(bool disableAntiAlias)
        {
            if (m_rd != null && m_rd.CurrentEffectLoaded())
                m_rd.CurrentEffectSetValue("antiAliasEnabled", !disableAntiAlias);
        }

        /// <summary>
        /// Returns the 8 corners of a box centred on the origin with dsuxv's half-dimensions.
        /// Corners 0-3 are at -depth/2 and 4-7 at +depth/2, each going (-x,+y), (+x,+y), (+x,-y),
        /// (-x,-y). With width 100, height 50 and depth 20, the first corner is (-50,25,-10).
        /// </summary>
        internal SharpDX.Vector3[] khrqm()
        {
            return new SharpDX.Vector3[]{
                new SharpDX.Vector3((float)(-dsuxv.m_dimensions.m_dWidth / 2d), (float)( dsuxv.m_dimensions.m_dHeight / 2d), (float)(-dsuxv.m_dimensions.m_dDepth / 2d)),
                new SharpDX.Vector3((float)(+dsuxv.m_dimensions.m_dWidth / 2d), (float)( dsuxv.m_dimensions.m_dHeight / 2d), (float)(-dsuxv.m_dimensions.m_dDepth / 2d)),
                new SharpDX.Vector3((float)( dsuxv.m_dimensions.m_dWidth / 2d), (float)(-dsuxv.m_dimensions.m_dHeight / 2d), (float)(-dsuxv.m_dimensions.m_dDepth / 2d)),
                new SharpDX.Vector3((float)(-dsuxv.m_dimensions.m_dWidth / 2d), (float)(-dsuxv.m_dimensions.m_dHeight / 2d), (float)(-dsuxv.m_dimensions.m_dDepth / 2d)),
                new SharpDX.Vector3((float)(-dsuxv.m_dimensions.m_dWidth / 2d), (float)( dsuxv.m_dimensions.m_dHeight / 2d), (float)( dsuxv.m_dimensions.m_dDepth / 2d)),
                new SharpDX.Vector3((float)(+dsuxv.m_dimensions.m_dWidth / 2d), (float)( dsuxv.m_dimensions.m_dHeight / 2d), (float)( dsuxv.m_dimensions.m_dDepth / 2d)),
                new SharpDX.Vector3((float)( dsuxv.m_dimensions.m_dWidth / 2d), (float)(-dsuxv.m_dimensions.m_dHeight / 2d), (float)( dsuxv.m_dimensions.m_dDepth / 2d)),
                new SharpDX.Vector3((float)(-dsuxv.m_dimensions.m_dWidth / 2d), (float)(-dsuxv.m_dimensions.m_dHeight / 2d), (float)( dsuxv.m_dimensions.m_dDepth / 2d)),
            };
        }

        /// <summary>
        /// Calls to this method are kept only when the DRAW_DEBUG_OBJECTS symbol is defined, and
        /// its body is empty.
        /// </summary>
        [Conditional("DRAW_DEBUG_OBJECTS")]
        private void khrqn()
        {
        }

        /// <summary>
        /// Draws a box at the camera target of the active 3D view.
        /// </summary>
        private void khrqo()
        {
            // The red 2x2x2 box is built once and cached in qqfsa. Its position is the camera
            // target at that moment, and it does not follow the target until qqfsa is cleared.
            if (dsuxv.qqfsa == null)
            {
                dsuxv.qqfsa = m_rd.MakeBoxDrawData3D(2f, 2f, 2f, new SharpDX.Vector3((float)dsuxv.m_camera.m_target.m_dX, (float)dsuxv.m_camera.m_target.m_dY, (float)dsuxv.m_camera.m_target.m_dZ), Arction.RenderingDefinitions.ColorRD.Red); 
            }
            
            // Uses the lights and camera of dsuxv, not m_view3D.
            List<Arction.RenderingDefinitions.Light3D> lights = khrqg(dsuxv);
            m_rd.SetLighting(lights, dsuxv.m_camera.qqfod);
            m_rd.SetTransform(RenderingDefinitions.TransformState.View, dsuxv.m_camera.qqfob);
            m_rd.SetTransform(RenderingDefinitions.TransformState.Projection, dsuxv.m_camera.qqfoe);
            m_rd.DrawWith3DDrawData(dsuxv.qqfsa);
            m_rd.DisableLights();
        }

        /// <summary>
        /// Calls 3D view to prepare polygons and rectangles.
        /// </summary>
        private void khrqp()
        {
            // Does nothing when there is no 3D view; otherwise jlulr on the view does the work.
            if (m_view3D != null)
                m_view3D.jlulr();
        }

        /// <summary>
        /// Prepares DrawData for 3D walls and draws them to screen.
        /// </summary>
        private void khrqq(bool drawNearWalls)
        {
            // Returns before any light or render state is set when there are no walls.
            if (m_view3D.qqfqw == null || m_view3D.qqfqw.Count < 1)
                return;

            List<Arction.RenderingDefinitions.Light3D> lights = khrqg(m_view3D);
            m_rd.SetLighting(lights, m_view3D.m_camera.qqfod);
            m_rd.SetRenderState(RenderingDefinitions.RenderState.Ambient_Enable, true);

            foreach (Views.View3D.WallBase wall in m_view3D.qqfqw)
            {
                // A wall whose qqfss is below m_fSeriesBoundingBoxClosestDistanceSq belongs to the
                // near call and all others to the far call. Calling once with each flag covers
                // every wall exactly once. For example, qqfss 4 with threshold 9 is drawn only in
                // the near pass.
                if (drawNearWalls)
                {
                    // Fully transparent walls are skipped here in khrrh, but the second loop still
                    // passes them to khrri.
                    if (wall.qqfss < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq && !wall.m_bFullTransparent)
                        khrrh(wall);
                }
                else
                {
                    if (wall.qqfss >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq && !wall.m_bFullTransparent)
                        khrrh(wall);
                }
            }

            // Before the khrri loop the material is reset to qqfsh and ambient light is turned
            // off.
            m_rd.SetMaterial(m_view3D.qqfsh);
            m_rd.SetRenderState(RenderingDefinitions.RenderState.Ambient_Enable, false);
            m_rd.SetRenderState(RenderingDefinitions.RenderState.Ambient, RenderingDefinitions.ColorRD.Black.ToArgb());
            foreach (Views.View3D.WallBase wall in m_view3D.qqfqw)
            {
                if (drawNearWalls)
                {
                    if (wall.qqfss < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                        khrri(wall);
                }
                else
                {
                    if (wall.qqfss >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                        khrri(wall);
                }
            }

            //restore states
            m_rd.DisableLights();
        }

        /// <summary>
        /// Will draw 3D annotation texts.
        /// 
        /// </summary>
        private void khrqr(Arction.RenderingDefinitions.RectangleRD viewport)
        {
            //Get all 3D annotations and it's DrawData before drawing any annotations
            List<Annotations.Annotation3DBase> listAnn = new List<Annotations.Annotation3DBase>();
            // Annotations come from whichever view is dsuxv, and m_view3D is checked first. Any
            // other value logs a warning through khrnr and draws nothing.
            if (dsuxv == m_view3D)
            {
                //Make sure DrawData is made for all annotations.
                for (int i = 0; i < (m_view3D.m_listAnnotations != null ? m_view3D.m_listAnnotations.Count : 0); i++)
                {
                    // ylogk is run for every annotation before visibility is checked, so draw data
                    // exists even for hidden ones.
                    m_view3D.m_listAnnotations[i]?.ylogk(m_view3D);
                    if (m_view3D.m_listAnnotations[i].m_bVisible)
                        listAnn.Add(m_view3D.m_listAnnotations[i]);
                }
            }
            else if (dsuxv == m_viewPie3D)
            {
                //Make sure DrawData is made for all annotations.
                for (int i = 0; i < (m_viewPie3D.m_listAnnotations != null ? m_viewPie3D.m_listAnnotations.Count : 0); i++)
                {
                    m_viewPie3D.m_listAnnotations[i]?.ylogk(m_viewPie3D);
                    if (m_viewPie3D.m_listAnnotations[i].m_bVisible)
                        listAnn.Add(m_viewPie3D.m_listAnnotations[i]);
                }
            }
            else
            {
                khrnr(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, viewport, "Failed to get 3D annotation for drawing.");
                return;
            }

            // The same view chosen above supplies the camera and viewport for the crosshair
            // drawing.
            Views.View3D.View3DBase viewActive = (dsuxv == m_view3D ? m_view3D : m_viewPie3D);

            List<Arction.RenderingDefinitions.BatchTextDrawItem> strings = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();
            foreach (Annotations.Annotation3DBase ann in listAnn)
            {
                ann?.ylogk(viewActive);

                // Clearing qqgvz while selected or with the crosshair always on forces oartn to
                // rebuild it further down.
                if (ann.qqfer == UserInteractiveObject.InteractionState.Selected || ann.m_eTargetCrosshair == TargetCrossHair.On)
                    ann.qqgvz = null;

                // gfqqz runs whenever the first qqgxc flag is set.
                if (ann.qqgxc[0])
                    ann.gfqqz();

                // The clip rectangle is cleared before each annotation.
                m_rd.SetClipRect(Arction.RenderingDefinitions.RectangleRD.Empty);

                //Target point representation            
                if (ann.m_eTargetCrosshair != TargetCrossHair.Off && ann.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
                {
                    if (ann.qqgvz == null)
                        ann.oartn();

                    // The crosshair draws always when On. With Auto it draws during Drag, Selected
                    // or Release, or in IdleOver when qqfeu is set.
                    if (ann.m_eTargetCrosshair == TargetCrossHair.On || (ann.m_eTargetCrosshair == TargetCrossHair.Auto && ((ann.qqfeu && ann.qqfer == UserInteractiveObject.InteractionState.IdleOver) || ann.qqfer == UserInteractiveObject.InteractionState.Drag || (ann.qqfer == UserInteractiveObject.InteractionState.Selected || ann.qqfer == UserInteractiveObject.InteractionState.Release))))
                    {
                        // The view's viewport is read before lqesi runs, and this captured value
                        // is used for the draw.
                        Arction.RenderingDefinitions.RectangleRD rectVp = viewActive.qqfiq;

                        // lqesi runs before and after the crosshair draw, and qqfol is set as the
                        // view-projection matrix each time. The viewport is then set back to the
                        // argument and InitializeXYDraw returns to 2D drawing.
                        viewActive.lqesi();

                        m_rd.PrepareFor3D(false);
                        m_rd.SetViewAndProjectionMatrix(viewActive.m_camera.qqfol);
                        m_rd.SetTransform(RenderingDefinitions.TransformState.World, SharpDX.Matrix.Identity);
                        m_rd.SetRenderState(RenderingDefinitions.RenderState.ZEnable, true);
                        m_rd.SetViewPort(rectVp);

                        m_rd.DrawWithDrawData(ann.qqgvz);

                        m_rd.SetViewPort(viewport);

                        viewActive.lqesi();
                        m_rd.SetViewAndProjectionMatrix(viewActive.m_camera.qqfol);
                        m_rd.InitializeXYDraw();
                    }
                }

                // khrlu adds this annotation's text to the shared list, so all strings are drawn
                // in one batch.
                khrlu(ann, strings);
            }

            //Draw all annotation strings
            m_rd.DrawRotatedStringBatch(strings, false);
            // xcxdm runs on the list only after the batch draw has used it.
            strings.xcxdm();
            m_rd.SetRenderState(RenderingDefinitions.RenderState.ZEnable, false);
        }
    }
}
