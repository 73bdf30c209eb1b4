/*
 * Draws one frame of the chart's 3D view and its overlays through the renderer m_rd.
 * perfRenderPipeline checks that the view, camera, axes and options exist, then sets up the
 * camera, viewport and shader effect. It then runs the drawing passes in a fixed order: opaque
 * series, transparent back, walls and volume, axes, translucent surfaces, zoom rectangle,
 * orientation arrows and series text. Finally it stores this frame's text batches and rectangles
 * in the dsv* fields and runs mouse picking. perfDraw3DOrientationArrow and
 * perfDraw3DZoomPanRectXY each change transforms and render states and put them back when done.
 */
namespace Arction.WinForms.Charting
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using SharpDX;
    using SharpDX.Mathematics.Interop;

    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;

    #region --- Type redefinitions ---

    using ESurfaceBase1D = Series3D.SurfaceSeries3DBase;
    using EPointsType3D = PointsType3D;

    #endregion

    public sealed partial class LightningChart
        : UserControl
        , IChartNode
        , IChartNodeInt
    {
        // << INTERNAL INSTANCE METHOD (3D) >>
        /// <summary>
        /// Renders the 3D view.
        /// </summary>
        private void perfRenderPipeline()
        {
            // The text batches kept from the previous frame are cleared first, so they are emptied
            // even when the guard below returns early.
            if (dsvfa != null)
            {
                dsvfa.Clear();
            }
            if (dsvfb != null)
            {
                dsvfb.Clear();
            }

            // Every object the pipeline dereferences later is checked here; if any is missing the
            // frame is skipped and nothing is drawn.
            if (m_rd == null || m_view3D == null || m_view3D.m_dimensions == null || m_view3D.m_camera == null || m_view3D.m_zoomPanOptions == null || m_view3D.m_orientationArrowsOptions == null
                || m_view3D.XAxisPrimary3D == null || m_view3D.YAxisPrimary3D == null || m_view3D.ZAxisPrimary3D == null || _featureNumbers == null)
            {
                return;
            }

            m_rd.InitializeXYDraw();
            PrepareRendering3D();

            // The renderer, view and camera are checked again after preparation, so the camera
            // update below never runs on a null.
            if (m_rd == null || m_view3D == null || m_view3D.m_camera == null)
            {
                return;
            }

            m_view3D.UpdateCamera(this);

            // DefaultSize runs once for each size change; clearing the flag afterwards keeps later
            // frames from running it again until the size changes.
            if (((m_view3D.m_renderingPassStateMask) & (EViewXYRenderingPassStateMask.SizeChanged)) != 0)
            {
                m_view3D.DefaultSize();
                m_view3D.m_renderingPassStateMask &= ~EViewXYRenderingPassStateMask.SizeChanged;
            }

            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);
            m_rd.SetRenderState(RenderState.ShadeMode, ExtensionsClass.ToRenderingShadeMode(ShadeMode.Gouraud));

            // The empty rectangle is used here only to reset clipping; the variable is reused
            // below to hold the viewport that SetViewPort returns.
            RectangleRD savedClipRect = RectangleRD.Empty;
            m_rd.SetClipRect(savedClipRect);

            UpdateView3DLayout();
            View3DRenderState renderState = m_view3D.CreateRenderState(dsvbr, dsvcm);

            // Set margins.
            m_rd.SetMargins(m_view3D.m_iMarginLeft, m_view3D.m_iMarginTop, m_view3D.m_iMarginRight, m_view3D.m_iMarginBottom);

            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);

            RectangleRD rectForXYDraw = m_view3D.m_rectForXYDraw;
            // SetViewPort returns the viewport it replaces; that value is kept in savedClipRect
            // and restored before the orientation arrows and again at the end.
            savedClipRect = m_rd.SetViewPort(rectForXYDraw);
            m_rd.SetClipRect(rectForXYDraw);
            m_view3D.UpdateViewMatrices();

            m_rd.PrepareFor3D(m_view3D.m_bUseFlatShading);

            // Set view transformations.
            m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_matViewProj3D);

            m_rd.EnableAntiAlias(true);

            int numberOfSurfaceGridEffects = m_view3D.m_listSurfaceGridSeries3D != null ? m_view3D.m_listSurfaceGridSeries3D.Count : 0;
            int numberOfSurfaceMeshEffects = m_view3D.m_listSurfaceMeshSeries3D != null ? m_view3D.m_listSurfaceMeshSeries3D.Count : 0;
            int numberOfWaterfallEffects = m_view3D.m_listWaterfallSeries3D != null ? m_view3D.m_listWaterfallSeries3D.Count : 0;
            // The shader effect is loaded only when this flag is set. The loop below can also set
            // it for point-line series with CompactPointsColor points.
            bool surfaceGridORSurfaceMeshORWaterfallEffectFound = (numberOfSurfaceGridEffects > 0 || numberOfSurfaceMeshEffects > 0 || numberOfWaterfallEffects > 0) ? true : false;

            List<BatchTextDrawItem> batchTextsTransparentBack;
            List<BatchTextDrawItem> batchTextsVolume;

            // Check NLP colors
            if (m_view3D.m_listPointLineSeries3D != null && 0 < m_view3D.m_listPointLineSeries3D.Count)
            {
                foreach (Series3D.PointLineSeries3D series in m_view3D.m_listPointLineSeries3D)
                {
                    // Gradient coordinates are built only while either gradient array is still
                    // null, so they are computed once and not on every frame.
                    if (series.m_gradientPolyX3d == null || series.m_gradientPolyZ3d == null)
                    {
                        // 3D Update gradient coordinates for series.
                        series.UpdateGradientColorLines(m_view3D);
                    }
                    if (series.m_pointsType == EPointsType3D.CompactPointsColor)
                    {
                        surfaceGridORSurfaceMeshORWaterfallEffectFound = true;
                    }
                }
            }

            // Get palette count
            int ssPaletteCount = 0;
            List<ESurfaceBase1D> list = m_view3D.GetAll3DSurfaceSeries();
            foreach (ESurfaceBase1D series in list)
            {
                // The palette size is the step count plus one, and 1 when there are no steps. For
                // example, surfaces with 4 steps and with null steps give 5 and 1, so
                // ssPaletteCount becomes the largest, 5.
                int paletteCount = series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count + 1 : 1;
                if (paletteCount > ssPaletteCount)
                {
                    ssPaletteCount = paletteCount;
                }
            }

            // Get light count
            int directionalLightCount = 0;
            int spotLightCount = 0;
            int pointLightCount = 0;
            if (m_view3D.m_listLights != null)
            {
                foreach (Views.View3D.Light3D light in m_view3D.m_listLights ?? System.Linq.Enumerable.Empty<Views.View3D.Light3D>())
                {
                    // Only enabled lights are updated and counted, so disabled lights add nothing
                    // to the counts passed to the effect and the data cursor.
                    if (light.m_bEnabled)
                    {
                        // Update light.
                        light?.UpdateLight(m_view3D);

                        if (light.m_type == LightType.DirectionalLight)
                        {
                            ++directionalLightCount;
                        }
                        else if (light.m_type == LightType.PointOfLight)
                        {
                            ++pointLightCount;
                        }
                    }
                }
            }

            dsvex = m_view3D.m_bClipDrawingOnAxesRange;
            {
                // Check & update 3D zoom pan auto-fit range.
                PointDouble3D rangeMin;
                PointDouble3D rangeMax;
                // Auto-fit overwrites all three primary axis ranges, but only when GetAutoFitRange
                // reports success; otherwise the axes keep their current ranges.
                if (m_view3D.m_zoomPanOptions.m_bAutoFit && m_view3D.m_zoomPanOptions.GetAutoFitRange(out rangeMin, out rangeMax))
                {
                    m_view3D.XAxisPrimary3D.SetRange(rangeMin.X, rangeMax.X);
                    m_view3D.YAxisPrimary3D.SetRange(rangeMin.Y, rangeMax.Y);
                    m_view3D.ZAxisPrimary3D.SetRange(rangeMin.Z, rangeMax.Z);
                }
                if (surfaceGridORSurfaceMeshORWaterfallEffectFound)
                {
                    // The effect is chosen by the UseAlpha flag plus the array {palette count,
                    // directional, point, spot light counts}, in that order.
                    m_rd.CurrentEffectSet(
                        m_rd.LoadEffect(
                            EffectFlags.UseAlpha,
                            new int[] { ssPaletteCount, directionalLightCount, pointLightCount, spotLightCount }));

                    // Update effect values: Only do these if effect is loaded:
                    if (m_rd.CurrentEffectLoaded())
                    {
                        m_rd.CurrentEffectSetTechnique(StringTable.Get(49018));
                        m_rd.CurrentEffectSetValue(StringTable.Get(49014), m_view3D.m_camera.m_matViewProj3D);
                        m_rd.CurrentEffectSetValue(StringTable.Get(48794), m_view3D.m_camera.m_cameraPositionD3D);
                        m_rd.CurrentEffectSetValue(StringTable.Get(48790), 0);
                        // The offsets are minus half of each view dimension. For example, a width
                        // of 200 gives -100, which places the view box around the origin.
                        m_rd.CurrentEffectSetValue(StringTable.Get(48770), (float)(-m_view3D.m_dimensions.m_dWidth / 2.0));
                        m_rd.CurrentEffectSetValue(StringTable.Get(48775), (float)(-m_view3D.m_dimensions.m_dHeight / 2.0));
                        m_rd.CurrentEffectSetValue(StringTable.Get(48828), (float)(-m_view3D.m_dimensions.m_dDepth / 2.0));
                        m_rd.CurrentEffectSetValue(StringTable.Get(48817), dsvex ? 1 : 0);
                        m_rd.CurrentEffectCommitChanges();

                        // Clip-range values are set only after the commit above and only while the
                        // effect is loaded.
                        InitClipRangeShaderValues(m_view3D);
                    }
                }

                // One/Zero blending writes source colors over the target unchanged for the opaque
                // passes. The switch to SourceAlpha/InverseSourceAlpha below turns on normal alpha
                // blending for everything drawn after it.
                m_rd.SetRenderState(RenderState.SourceBlend, BlendOption.One);
                m_rd.SetRenderState(RenderState.DestinationBlend, BlendOption.Zero);

                perfDraw3DOpaqueSeries();
                perfDraw3DGraphTransparentBack(out batchTextsTransparentBack);

                m_rd.SetRenderState(RenderState.SourceBlend, BlendOption.SourceAlpha);
                m_rd.SetRenderState(RenderState.DestinationBlend, BlendOption.InverseSourceAlpha);

                // Create WallVertices and check mouse for surface boundbox collision.
                if (m_view3D.commitForBoundingBoxCollisionIsRequired)
                {
                    // Init boundingbox min-distance to equal 'infinity'
                    m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = Single.MaxValue;
                    float currPositionDistance = Single.MaxValue;
                    Vector3[] positions = perfGetSurfaceBoundsSquarePositions();
                    int length = positions.Length;
                    for (int i = 0; i < length; i++)
                    {
                        currPositionDistance = (float)Vector3.DistanceSquared(positions[i], m_view3D.m_camera.m_cameraPositionD3D);
                        if (currPositionDistance < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                        {
                            m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = currPositionDistance;
                        }
                    }

                    // Visible walls are updated and collected in the order back, front, bottom,
                    // top, left, right. Vertices are rebuilt after UpdateWall, only when a wall
                    // has m_bRefreshGraphics set.
                    List<Views.View3D.WallBase> V = new List<Views.View3D.WallBase>();
                    if (m_view3D.m_wallBack != null && m_view3D.m_wallBack.m_bVisible)
                    {
                        m_view3D.m_wallBack.UpdateWall(m_view3D);
                        V.Add(m_view3D.m_wallBack);
                        if (m_view3D.m_wallBack.m_bRefreshGraphics)
                        {
                            m_view3D.m_wallBack.CreateWallVertices();
                        }
                    }
                    if (m_view3D.m_wallFront != null && m_view3D.m_wallFront.m_bVisible)
                    {
                        m_view3D.m_wallFront.UpdateWall(m_view3D);
                        V.Add(m_view3D.m_wallFront);
                        if (m_view3D.m_wallFront.m_bRefreshGraphics)
                        {
                            m_view3D.m_wallFront.CreateWallVertices();
                        }
                    }
                    if (m_view3D.m_wallBottom != null && m_view3D.m_wallBottom.m_bVisible)
                    {
                        m_view3D.m_wallBottom.UpdateWall(m_view3D);
                        V.Add(m_view3D.m_wallBottom);
                        if (m_view3D.m_wallBottom.m_bRefreshGraphics)
                        {
                            m_view3D.m_wallBottom.CreateWallVertices();
                        }
                    }
                    if (m_view3D.m_wallTop != null && m_view3D.m_wallTop.m_bVisible)
                    {
                        m_view3D.m_wallTop.UpdateWall(m_view3D);
                        V.Add(m_view3D.m_wallTop);
                        if (m_view3D.m_wallTop.m_bRefreshGraphics)
                        {
                            m_view3D.m_wallTop.CreateWallVertices();
                        }
                    }
                    if (m_view3D.m_wallLeft != null && m_view3D.m_wallLeft.m_bVisible)
                    {
                        m_view3D.m_wallLeft.UpdateWall(m_view3D);
                        V.Add(m_view3D.m_wallLeft);
                        if (m_view3D.m_wallLeft.m_bRefreshGraphics)
                        {
                            m_view3D.m_wallLeft.CreateWallVertices();
                        }
                    }
                    if (m_view3D.m_wallRight != null && m_view3D.m_wallRight.m_bVisible)
                    {
                        m_view3D.m_wallRight.UpdateWall(m_view3D);
                        V.Add(m_view3D.m_wallRight);
                        if (m_view3D.m_wallRight.m_bRefreshGraphics)
                        {
                            m_view3D.m_wallRight.CreateWallVertices();
                        }
                    }
                    m_view3D.m_pickBoundingBoxSides = FindClosestBox(V, m_view3D.m_fSeriesBoundingBoxClosestDistanceSq);

                    // The flag is cleared, so this collision work runs only on frames where it has
                    // been requested again.
                    m_view3D.commitForBoundingBoxCollisionIsRequired = false;
                }

                m_rd.SetRenderState(RenderState.Lighting, true);

                // Render surface grid & surface mesh & waterfall & polyline.
                perfDraw3DSurfaceSeriesTransluscent(false);

                if (dsvex)
                {
                    // Each plane keeps points where ax+by+cz+d >= 0. The X pair keeps -w/2 <= x <=
                    // w/2, so a width of 200 clips to -100..100; Z and Y use depth and height the
                    // same way.
                    m_rd.SetClipPlane(0, new RawVector4(-1f, 0f, 0f, (float)(m_view3D.m_dimensions.m_dWidth / 2.0)));
                    m_rd.SetClipPlane(1, new RawVector4(1f, 0f, 0f, (float)(m_view3D.m_dimensions.m_dWidth / 2.0)));
                    m_rd.SetClipPlane(2, new RawVector4(0f, 0f, -1f, (float)(m_view3D.m_dimensions.m_dDepth / 2.0)));
                    m_rd.SetClipPlane(3, new RawVector4(0f, 0f, 1f, (float)(m_view3D.m_dimensions.m_dDepth / 2.0)));
                    m_rd.SetClipPlane(4, new RawVector4(0f, -1f, 0f, (float)(m_view3D.m_dimensions.m_dHeight / 2.0)));
                    m_rd.SetClipPlane(5, new RawVector4(0f, 1f, 0f, (float)(m_view3D.m_dimensions.m_dHeight / 2.0)));
                    // 63 sets bits 0 to 5, which enables the six planes set above.
                    int clipPlaneBits = 63;
                    m_rd.SetRenderState(RenderState.ClipPlaneEnable, clipPlaneBits);
                }
                else
                {
                    m_rd.SetRenderState(RenderState.ClipPlaneEnable, 0);
                }

                // batchTextsVolume stays null unless the feature branch below runs, and that null
                // is what is stored into dsvfa.
                batchTextsVolume = null;
                m_rd.SetRenderState(RenderState.Lighting, true);
                if (_featureNumbers[3] > 0)
                {
                    perfRenderNonTransparentWallsTransparent(MeshModelRenderingOrder.BeforeSeries);

                    batchTextsVolume = new List<BatchTextDrawItem>();

                    // Non transparent box series rendering.
                    perfDraw3DVolumeNonTransparent(out batchTextsVolume, ssPaletteCount, directionalLightCount, pointLightCount);

                    perfRenderNonTransparentWallsTransparent(MeshModelRenderingOrder.AfterSeries);
                    m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                }

                // Update effect values: Only do these if effect is loaded:
                if (m_rd.CurrentEffectLoaded())
                {
                    // Set range control to default values.
                    m_rd.CurrentEffectSetValue(StringTable.Get(48812), new RawColor4(1f, 1f, 1f, 1f));
                    m_rd.CurrentEffectSetValue(StringTable.Get(48857), new RawColor4(0f, 0f, 0f, 1f));
                    m_rd.CurrentEffectSetValue(StringTable.Get(48855), new RawColor4(1f, 1f, 1f, 1f));
                    m_rd.CurrentEffectCommitChanges();
                }

                // Draw axis and other line graphics.
                m_rd.SetViewPort(rectForXYDraw);
                m_rd.SetClipRect(rectForXYDraw);
                m_view3D.UpdateViewMatrices();
                m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_matViewProj3D);

                if (_featureNumbers[3] > 0)
                {
                    m_rd.SetRenderState(RenderState.Lighting, true);

                    perfDrawAxisTitlesCachedBitmap();

                    perfDrawAxisWithLabels();
                }

                // Clip planes are switched off before the second translucent pass so that it is
                // not clipped to the axis range.
                if (dsvex)
                {
                    m_rd.SetRenderState(RenderState.ClipPlaneEnable, 0);
                }

                m_rd.SetRenderState(RenderState.Lighting, true);
                perfDraw3DSurfaceSeriesTransluscent(true);

                if (_featureNumbers[3] > 0)
                {
                    perfDraw3DZoomPanRectXY();
                }

                // The orientation arrows are drawn without the Z buffer, in the viewport saved
                // earlier, with no clip rectangle, so the view's plot rectangle does not limit
                // them.
                m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);
                m_rd.SetViewPort(savedClipRect);
                m_rd.SetClipRect(RectangleRD.Empty);

                // Orientation arrows.
                if (m_view3D.m_orientationArrowsOptions.m_bArrowVisible)
                {
                    perfDraw3DOrientationArrow();
                }

                // The plot viewport, matrices and counter-clockwise culling are restored before
                // series text is rotated.
                m_rd.SetViewPort(rectForXYDraw);
                m_rd.SetClipRect(rectForXYDraw);
                m_view3D.UpdateViewMatrices();
                m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
                if (_featureNumbers[16] > 0)
                {
                    // Rotate text for every series in the 3D graph.
                    perfRotateSeriesUnitsAndAppearanceController3D();
                }

                //Back to the original viewport.
                m_rd.SetViewPort(savedClipRect);

                // This frame's rectangles, text batches and render state are stored in fields. The
                // two text lists are cleared at the start of the next call.
                dsvey = rectForXYDraw;
                dsvez = savedClipRect;
                dsvfa = batchTextsVolume;
                dsvfb = batchTextsTransparentBack;
                dsvfc = renderState;

                m_rd.InitializeXYDraw();
                if (!dsuyy)
                {
                    ResetObjectCollection();
                }

                // Mouse Click Pick:
                if (m_rd != null && m_rd.IsValidDevice() && m_view3D != null && dsves)
                {
                    PointFloat mousePosD3D = new PointFloat((float)dsvax.X, (float)dsvax.Y);
                    m_view3D.m_dataCursor.SetLightCounts(0, directionalLightCount, pointLightCount);
                    UpdateDataCursorPick(m_view3D.m_dataCursor, mousePosD3D, false);
                }

                // The matrices are refreshed before FinishRender, which ends the frame.
                m_view3D.UpdateViewMatrices();
                m_view3D.FinishRender();
            }
        }

        // << INTERNAL INSTANCE METHOD >>
        /// <summary>
        /// Draws the orientation arrows of the 3D view.
        /// </summary>
        private void perfDraw3DOrientationArrow()
        {
            // View
            m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_matView3D);

            // Projection
            Matrix oldProjection = m_view3D.m_camera.m_matProj3D;
            // The arrows use their own projection. The view-projection matrix is swapped for the
            // arrow one and both are restored at the end of the method.
            m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_matProjOrientationArrow3D);

            Matrix oldMatrix = m_view3D.m_camera.m_matViewProj3D;
            m_view3D.m_camera.m_matViewProj3D = m_view3D.m_camera.m_matViewProjOrientationArrow3D;

            float len = (float)m_view3D.m_orientationArrowsOptions.m_dArrowLength;
            float arrowheadLength = 10f;

            //All coordinates are explicitly set on Y / Height (of this control in screencoordinates).
            Vector2 v2Position = new Vector2(len + arrowheadLength + m_view3D.m_iMarginLeft, dsuyz - len - arrowheadLength - m_view3D.m_iMarginBottom);

            Vector3 v3Position = new Vector3(v2Position.X, v2Position.Y, 0);
            Vector3 v3Farspot = new Vector3(v2Position.X, v2Position.Y, 1);

            // Unprojecting the anchor at depth 0 and depth 1 gives a near point and a far point on
            // the ray through that pixel. Their normalized difference is the ray's direction.
            Vector3 v3SourcePosition = Vector3.Unproject(v3Position, 0, 0, (float)dsuza, (float)dsuyz, 0, 1, m_view3D.m_camera.m_matViewProj3D);
            Vector3 v3SourceFarSpot = Vector3.Unproject(v3Farspot, 0, 0, (float)dsuza, (float)dsuyz, 0, 1, m_view3D.m_camera.m_matViewProj3D) - v3SourcePosition;
            v3SourceFarSpot.Normalize();

            // The arrow origin is placed 100 units along that ray, so it stays under the same
            // screen pixel for any camera rotation.
            Vector3 v3SourceEnd = v3SourcePosition + v3SourceFarSpot * 100;

            List<Light3D> list = GetLights(dsuxv);
            m_rd.SetLighting(list, dsuxv.m_camera.m_cameraPositionD3D);
            SetCurrentEffectNotSet(false);
            m_rd.SetRenderState(RenderState.ZEnable, true);

            // For each axis, a 10-unit segment centered on the origin is projected to screen
            // coordinates. The squared screen lengths below are then compared to find the axis
            // that looks longest.
            Vector2 xp = dsuxv.GetScreenCoordsWithoutZoomRectSwitch(new Vector3(v3SourceEnd.X - arrowheadLength / 2, v3SourceEnd.Y, v3SourceEnd.Z), false);
            Vector2 xm = dsuxv.GetScreenCoordsWithoutZoomRectSwitch(new Vector3(v3SourceEnd.X + arrowheadLength / 2, v3SourceEnd.Y, v3SourceEnd.Z), false);

            Vector2 yp = dsuxv.GetScreenCoordsWithoutZoomRectSwitch(new Vector3(v3SourceEnd.X, v3SourceEnd.Y - arrowheadLength / 2, v3SourceEnd.Z), false);
            Vector2 ym = dsuxv.GetScreenCoordsWithoutZoomRectSwitch(new Vector3(v3SourceEnd.X, v3SourceEnd.Y + arrowheadLength / 2, v3SourceEnd.Z), false);

            Vector2 zp = dsuxv.GetScreenCoordsWithoutZoomRectSwitch(new Vector3(v3SourceEnd.X, v3SourceEnd.Y, v3SourceEnd.Z - arrowheadLength / 2), false);
            Vector2 zm = dsuxv.GetScreenCoordsWithoutZoomRectSwitch(new Vector3(v3SourceEnd.X, v3SourceEnd.Y, v3SourceEnd.Z + arrowheadLength / 2), false);

            double xSq = (xm.X - xp.X) * (xm.X - xp.X) + (xm.Y - xp.Y) * (xm.Y - xp.Y);
            double ySq = (ym.X - yp.X) * (ym.X - yp.X) + (ym.Y - yp.Y) * (ym.Y - yp.Y);
            double zSq = (zm.X - zp.X) * (zm.X - zp.X) + (zm.Y - zp.Y) * (zm.Y - zp.Y);

            double arrowheadLongestAxisScreenSpaceLength;
            // The largest of xSq, ySq and zSq is picked. On ties the later axis wins; for example,
            // equal xSq and ySq leads to comparing ySq with zSq.
            if (xSq > ySq)
            {
                if (xSq > zSq)
                {
                    arrowheadLongestAxisScreenSpaceLength = System.Math.Sqrt(xSq);
                }
                else
                {
                    arrowheadLongestAxisScreenSpaceLength = System.Math.Sqrt(zSq);
                }
            }
            else if (ySq > zSq)
            {
                arrowheadLongestAxisScreenSpaceLength = System.Math.Sqrt(ySq);
            }
            else
            {
                arrowheadLongestAxisScreenSpaceLength = System.Math.Sqrt(zSq);
            }

            // Scaling by 10 / longest screen length makes the most visible axis about len pixels
            // long. For example, len 50 with a 20-pixel arrowhead length gives lenArrow = 50*10/20
            // = 25 world units.
            float lenArrow = len * arrowheadLength / (float)arrowheadLongestAxisScreenSpaceLength;
            float thickness = (float)m_view3D.m_orientationArrowsOptions.m_dArrowWidth * arrowheadLength / (float)arrowheadLongestAxisScreenSpaceLength;

            // Each shaft runs from the common origin along one positive world axis, so the arrows
            // show the current axis directions.
            Vector3[] positionsX = new Vector3[2] { v3SourceEnd, v3SourceEnd + new Vector3(lenArrow, 0, 0) };
            Vector3[] positionsY = new Vector3[2] { v3SourceEnd, v3SourceEnd + new Vector3(0, lenArrow, 0) };
            Vector3[] positionsZ = new Vector3[2] { v3SourceEnd, v3SourceEnd + new Vector3(0, 0, lenArrow) };

            DrawData drawDataX = m_rd.MakeLineDrawData3D(positionsX, true, thickness, Arction.RenderingDefinitions.LineOptimization.Hairline, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1, Arction.RenderingDefinitions.LineAntialias.NoAA, m_view3D.m_orientationArrowsOptions.m_axisColorX, Arction.RenderingDefinitions.LineJointMitering.JointsWithRoundDots);
            DrawData drawDataY = m_rd.MakeLineDrawData3D(positionsY, true, thickness, Arction.RenderingDefinitions.LineOptimization.Hairline, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1, Arction.RenderingDefinitions.LineAntialias.NoAA, m_view3D.m_orientationArrowsOptions.m_axisColorY, Arction.RenderingDefinitions.LineJointMitering.JointsWithRoundDots);
            DrawData drawDataZ = m_rd.MakeLineDrawData3D(positionsZ, true, thickness, Arction.RenderingDefinitions.LineOptimization.Hairline, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1, Arction.RenderingDefinitions.LineAntialias.NoAA, m_view3D.m_orientationArrowsOptions.m_axisColorZ, Arction.RenderingDefinitions.LineJointMitering.JointsWithRoundDots);

            // RotationZ(-pi/2) turns +Y into +X and RotationX(pi/2) turns +Y into +Z. The Y cone
            // needs only a translation, so all three cones point along their axes and sit at the
            // shaft tips.
            Matrix rotX = Matrix.RotationZ(-(float)Math.PI / 2) * Matrix.Translation(positionsX[1]);
            // The cone size comes from thickness and lenArrow, so the heads scale together with
            // the shafts.
            DrawData drawDataArrowX = m_rd.MakeConeDrawData3D(thickness * 3f, lenArrow / 5f, 20, rotX, m_view3D.m_orientationArrowsOptions.m_axisColorX);

            Matrix rotY = Matrix.Translation(positionsY[1]);
            DrawData drawDataArrowY = m_rd.MakeConeDrawData3D(thickness * 3f, lenArrow / 5f, 20, rotY, m_view3D.m_orientationArrowsOptions.m_axisColorY);

            Matrix rotZ = Matrix.RotationX((float)Math.PI / 2) * Matrix.Translation(positionsZ[1]);
            DrawData drawDataArrowZ = m_rd.MakeConeDrawData3D(thickness * 3f, lenArrow / 5f, 20, rotZ, m_view3D.m_orientationArrowsOptions.m_axisColorZ);

            m_rd.DrawWith3DDrawData(drawDataX);
            m_rd.DrawWith3DDrawData(drawDataY);
            m_rd.DrawWith3DDrawData(drawDataZ);
            m_rd.DrawWith3DDrawData(drawDataArrowX);
            m_rd.DrawWith3DDrawData(drawDataArrowY);
            m_rd.DrawWith3DDrawData(drawDataArrowZ);

            // All six draw-data objects are built and disposed within each call; none is cached
            // between frames.
            DrawData.DisposeAndNull(ref drawDataX);
            DrawData.DisposeAndNull(ref drawDataY);
            DrawData.DisposeAndNull(ref drawDataZ);
            DrawData.DisposeAndNull(ref drawDataArrowX);
            DrawData.DisposeAndNull(ref drawDataArrowY);
            DrawData.DisposeAndNull(ref drawDataArrowZ);

            // Lights are disabled, the projection and view-projection matrices are put back, and
            // the Z buffer is switched off, leaving the state the pipeline expects next.
            m_rd.DisableLights();

            // Projection
            m_rd.SetTransform(TransformState.Projection, oldProjection);
            m_view3D.m_camera.m_matViewProj3D = oldMatrix;

            m_rd.SetRenderState(RenderState.ZEnable, false);
        }

        // << INTERNAL INSTANCE METHOD (3D) >>
        /// <summary>
        /// Draws the zoomPanRectXY.
        /// </summary>
        private void perfDraw3DZoomPanRectXY()
        {
            // Nothing is drawn when the zoom box is disabled or when there is no cached rectangle
            // data.
            if (m_view3D == null || m_view3D.m_zoomBoxStyle == Arction.RenderingDefinitions.ZoomBoxStyle.Disabled)
            {
                return;
            }

            if (m_view3D.m_CachedDrawDataForZoomPanRectXY != null)
            {
                List<Light3D> lights = GetLights(m_view3D);
                m_rd.SetLighting(lights, m_view3D.m_camera.m_cameraPositionD3D);

                m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_matView3D);
                m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_matProj3D);
                m_rd.SetTransform(TransformState.World, Matrix.Identity);

                m_rd.SetRenderState(RenderState.SpecularEnable, true);
                // Culling is switched off so the rectangle is drawn from both sides, whichever way
                // the camera faces.
                m_rd.SetRenderState(RenderState.CullMode, Cull.None);

                RenderingEngineBase.Material material = default(RenderingEngineBase.Material);
                material.m_diffuseColor = m_view3D.m_zoomPanOptions.m_zoomPanRectangleColor;

                m_rd.SetMaterial(material);

                // If the rectangle color is not fully transparent.
                if (0 < m_view3D.m_zoomPanOptions.m_zoomPanRectangleColor.A)
                {
                    m_rd.DrawWith3DDrawData(m_view3D.m_CachedDrawDataForZoomPanRectXY);
                }
                m_rd.DrawWith3DDrawData(m_view3D.m_CachedDrawDataForZoomPanXYAxisLines);

                //revert stuff (to whatever it was before we messed it)
                m_rd.SetRenderState(RenderState.SpecularEnable, false);
                ColorRD ambientColor = ColorRD.Black;
                m_rd.SetRenderState(RenderState.Ambient, ambientColor.ToArgb());
                m_rd.SetMaterial(m_view3D.m_initialMaterial);
                m_rd.DisableLights();
                m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
            }
        }

        // << INTERNAL INSTANCE METHOD (3D) >>
        /// <summary>
        /// Draws a line from the origin to the given direction, half the view width long.
        /// </summary>
        /// <param name="color">Line color.</param>
        /// <param name="direction">Line direction.</param>
        private void perfDrawAxisLine3D(ColorRD color, Vector3 direction)
        {
            // The segment runs from the origin to direction times half the view width. For a unit
            // direction along X with width 200, it ends at (100, 0, 0).
            float halfWidth = (float)(m_view3D.m_dimensions.m_dWidth / 2.0);
            // The six positions form three identical origin-to-end pairs.
            Vector3[] positions = new Vector3[6];
            positions[0] = default(Vector3);
            positions[1] = direction * halfWidth;
            positions[2] = default(Vector3);
            positions[3] = direction * halfWidth;
            positions[4] = default(Vector3);
            positions[5] = direction * halfWidth;
            // The draw data is built, drawn once and disposed within the same call.
            DrawData drawData = m_rd.MakeLineDrawData3D(positions, true, 1f, Arction.RenderingDefinitions.LineOptimization.Normal, unchecked((Arction.RenderingDefinitions.LinePattern)(-1)), 1, Arction.RenderingDefinitions.LineAntialias.NoAA, color, Arction.RenderingDefinitions.LineJointMitering.JointsWithRoundDots);
            m_rd.DrawWithDrawData(drawData);
            DrawData.Dispose(drawData);
        }
    }
}
