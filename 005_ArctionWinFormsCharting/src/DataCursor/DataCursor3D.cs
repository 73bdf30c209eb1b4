/*
 * Finds the data point nearest the mouse across the visible, tracking-enabled 3D series, polygons
 * and mesh models of a 3D view, and builds the draw data that shows it: a tracking sphere, dotted
 * alignment lines from the point to the box edges, and small triangles marking the value on each
 * axis. vqkyg is the per-move entry point. It picks the nearest candidate and stores that node and
 * its data-space point in m_drawData, then formats labels, builds the indicators and result texts,
 * and draws the hair-cross and tracking point. GetAxes, vqkyl, vqkym and AxisPointCache all read
 * that stored node and point later, so vqkyg has to run before the draw passes vqkyk, vqkyn and
 * vqkyo. Each draw pass is wrapped in SetupView and ReleaseView. AxisPointCache keeps 19
 * transformed points for the current source point and recomputes them lazily after SetSourcePoint
 * marks them invalid.
 */
namespace Arction.WinForms.Charting.DataCursor
{
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.Rendering;
    using Arction.WinForms.Charting.Series3D;
    using Arction.WinForms.Charting.TypeConverters;
    using Arction.WinForms.Charting.Views.View3D;
    using SharpDX;
    using SharpDX.Mathematics.Interop;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;

    /// <summary>
    /// Cursor for 3D series. Enables the user to interact/hover with charts and retrieve the values.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursor3D : DataCursor
    {
        // Properties.
        /// <summary>
        /// Indicator width.
        /// </summary>
        internal double m_dAxisIndicatorWidth = 2.5;

        /// <summary>
        /// Indicator length.
        /// </summary>
        internal double m_dAxisIndicatorLength = 5;

        /// <summary>
        /// Indicate whether label indicators should be rendered inside or outside.
        /// </summary>
        internal bool m_bLabelIndicatorInside = true;

        /// <summary>
        /// Style of the marker drawn at the tracked point. Initialize makes it a sphere of size 2
        /// on every axis with detail level 20. vqkym takes the point color from its material's
        /// diffuse UI color, and vqkyo binds its material's qqfne as the render material.
        /// </summary>
        internal PointStyleBasic3D m_trackingPointStyle;
        /// <summary>
        /// Style of the alignment lines built in vqkyl; Initialize sets it to a dotted pattern.
        /// When xvryd reports this object as the changed style, the cached line draw data qqgmq is
        /// released so it is rebuilt with the new settings.
        /// </summary>
        internal LineStyle m_lineStyle;

        // For internal use only.
        [NonSerialized]
        internal eexgj m_drawData;

        /// <summary>
        /// Factor passed to m_view3D.lqesm for every indicator vertex and for every AxisPointCache
        /// point, so the axis triangles and the alignment lines go through the same transform.
        /// </summary>
        [NonSerialized]
        private float m_fTransformFactor = 0.55f;

        /// <summary>
        /// Format strings kept between calls, one per axis. FormatAxisLabel writes the chosen
        /// format back here and falls back to the stored one when the axis major division gives 0,
        /// NaN or infinity.
        /// </summary>
        [NonSerialized]
        private string m_strFormatX = "";
        [NonSerialized]
        private string m_strFormatY = "";
        [NonSerialized]
        private string m_strFormatZ = "";

        /// <summary>
        /// View that owns this cursor, taken from qqfec in ylogk. It stays null until ylogk has
        /// run, and most methods here dereference it without a check, so ylogk has to come first.
        /// </summary>
        [NonSerialized]
        private View3D m_view3D;

        /// <summary>
        /// Three integers stored by SetShaderParameters. SetupShaderEffect passes them as the first
        /// three entries of a four-int array to LoadEffect, with a trailing 0, and only when no
        /// effect is loaded yet.
        /// </summary>
        [NonSerialized]
        private int m_iShaderParamA;
        [NonSerialized]
        private int m_iShaderParamB;
        [NonSerialized]
        private int m_iShaderParamC;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DataCursor3D() : this(null) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DataCursor3D(IChartNode owner) : base(owner)
        {
            // Initialize internal data.
            Initialize();
        }

        /// <summary>
        /// Lazily filled cache of the projected points used for the alignment lines. vqkyl
        /// refreshes it and resets it for each tracked point.
        /// </summary>
        [NonSerialized]
        internal AxisPointCache m_axisPoints;

        // Methods.

        /// <summary>
        /// Initialize.
        /// </summary>
        private void Initialize()
        {
            // Created here and again in vqkyg if vqkyh has freed it, so the tracking code can
            // assume the draw data exists.
            m_drawData = new eexgj();
            m_axisPoints = new AxisPointCache(this);
            m_lineStyle = new LineStyle(this);
            // Alignment lines are dotted unless the user replaces or edits LineStyle.
            m_lineStyle.m_enumPattern = LinePattern.Dot;
            m_trackingPointStyle = new PointStyleBasic3D(this);
            m_trackingPointStyle.m_shape = PointShape3D.Sphere;
            m_trackingPointStyle.m_iDetailLevel = 20;
            // The marker gets the same size, 2, on X, Y and Z, so the sphere is not stretched.
            double dd = 2;
            m_trackingPointStyle.m_size = new SizeDoubleXYZ(dd, dd, dd);
            InitializeDefaults();
        }

        /// <summary>
        /// Calls the base first, then caches the view from qqfec and forwards the call to the
        /// result holder, the point style and the axis point cache. The return value is the OR of
        /// all these calls, so it is true if any of them returned true.
        /// </summary>
        internal override bool ylogk(IChartNodeInt parent)
        {
            var output = base.ylogk(parent);

            // The as-cast gives null when the parent is not a View3D, and every later use of
            // m_view3D would then fail.
            m_view3D = qqfec as View3D;

            if (m_results != null)
            {
                output |= m_results.ylogk(this);
            }

            if (m_trackingPointStyle != null)
            {
                output |= m_trackingPointStyle.ylogk(this);
            }

            if (m_axisPoints != null)
            {
                output |= m_axisPoints.ylogk(this);
            }

            return output;
        }

        private void InitializeDefaults()
        {
        }

        /// <summary>
        /// Frees the draw data's resources only when disposing, but always drops the reference.
        /// vqkyg creates a fresh instance on its next call.
        /// </summary>
        internal override void vqkyh(bool bDisposing)
        {
            if (bDisposing && m_drawData != null)
            {
                m_drawData.asdio();
            }
            m_drawData = null;
        }

        internal override void FreeDrawData(eexep context)
        {
            base.FreeDrawData(context);

            // Only the mpmeg context releases this cursor's own draw data; other contexts only
            // reach the base cleanup.
            if (context == eexep.mpmeg)
            {
                vqkyh(true);
            }
        }

        /// <summary>
        /// Picks the fill color for the axis indicator triangles. Series give uxrwv, and polygons
        /// give their material's diffuse UI color converted by xcxbf. A mesh gives its first
        /// material's diffuse color, or qqfpa when it has no materials but renders as wireframe.
        /// Anything else, including a mesh that has no materials and no wireframe, stays white.
        /// </summary>
        internal override ColorRD vqkyi(ChartNode trackingBase)
        {
            var output = ColorRD.White;

            // Series.
            var series = trackingBase as SeriesBase3D;
            if (series != null)
            {
                output = series.uxrwv();
            }

            // PolygonModel.
            else if (trackingBase is Polygon3D polygon)
            {
                output = ExtensionsClass.xcxbf(polygon.m_material.m_diffuseColorUI);
            }

            // MeshModel.
            else if (trackingBase is MeshModel mesh)
            {
                if ((mesh.qqfqd != null) && (mesh.qqfqd.Length > 0))
                {
                    output = mesh.qqfqd[0].m_diffuseColor;
                }
                else if (mesh.m_bRenderWireframe)
                {
                    output = mesh.qqfpa;
                }
            }

            return output;
        }

        /// <summary>
        /// Color from the tracked node: uxrws for 3D series, otherwise the base implementation. The
        /// default black is always overwritten by one of the branches.
        /// </summary>
        internal override ColorRD vqkyj(ChartNode trackingBase)
        {
            var output = ColorRD.Black;

            // Series.
            var series = trackingBase as SeriesBase3D;
            if (series != null)
            {
                output = series.uxrws();
            }
            else if (trackingBase is BarSeries3D barSeries)
            {
                output = barSeries.uxrws();
            }
            else
            {
                output = base.vqkyj(trackingBase);
            }
            return output;
        }

        /// <summary>
        /// Builds one-point 3D draw data in qqgmr for the tracking marker at the stored data point
        /// chsvz, using the axes of the stored node chsvk. Both values come from the last vqkyg
        /// call.
        /// </summary>
        internal override void vqkym(IRenderingEngine engine, PointFloat mouseLocation)
        {
            if (m_bShowTrackingPoint == false)
            {
                return;
            }

            // Calculate point location.
            GetAxes(m_drawData.chsvk, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ);

            // Get draw point & style.
            var drawPoint = m_view3D.jlukl(axisX, axisY, axisZ, m_drawData.chsvz);

            // The basic point style is converted first, then its color is replaced with the marker
            // material's diffuse UI color as ARGB, so the material, not the converted style,
            // decides the color.
            var pointStyle = ExtensionsClass.xcxft(m_trackingPointStyle);
            pointStyle.color1 = m_trackingPointStyle.m_material.m_diffuseColorUI.ToArgb();

            // Passes one position, one matching color, no per-point extra data and a unit scale
            // vector (1, 1, 1), so the marker keeps the size set in its style.
            engine.MakePointDrawData3D(
            ref qqgmr,
            new[] { drawPoint },
            new int[] { pointStyle.color1 },
            null,
            new[] { new Vector3(1.0f, 1.0f, 1.0f) },
            pointStyle,
            false);
        }

        /// <summary>
        /// Prepares the engine for a 3D pass over this view. It sets margins, enables the Z buffer
        /// and single-sided rendering, then uses the view's rectangle as both viewport and clip
        /// rectangle. It calls lqesi before the projection is set, then applies the camera matrix
        /// qqfol and turns culling off. Only vqkyo passes true: that turns on lighting and the
        /// custom shader for the shaded marker. vqkyk and vqkyn pass false to draw flat indicators
        /// and lines.
        /// </summary>
        internal void SetupView(IRenderingEngine gr, bool bForHatchcross)
        {
            // Init 3D.
            gr.SetMargins(m_view3D.m_iMarginLeft, m_view3D.m_iMarginTop, m_view3D.m_iMarginRight, m_view3D.m_iMarginBottom);
            // Z testing lets scene geometry hide the cursor parts that lie behind it.
            gr.SetRenderState(RenderState.ZBufferMode, ZBufferType.Enable);
            gr.SetRenderState(RenderState.RenderSingleSided, true);

            var viewPort = m_view3D.qqfiq;
            gr.SetViewPort(viewPort);
            gr.SetClipRect(viewPort);
            m_view3D.lqesi();

            gr.PrepareFor3D(m_view3D.m_bUseFlatShading);
            gr.SetViewAndProjectionMatrix(m_view3D.m_camera.qqfol);

            gr.EnableAntiAlias(true);

            // Culling off means the flat indicator triangles show whichever way their winding
            // faces the camera.
            gr.SetRenderState(RenderState.BackFace, Cull.None);

            // Setup lighting.
            if (bForHatchcross)
            {
                // Lights are taken from the view and given the camera's qqfod, and only on the
                // shaded marker pass.
                var lights = LightningChart.khrqg(m_view3D);
                gr.SetLighting(lights, m_view3D.m_camera.qqfod);
            }

            // Receives the opposite of the flag, so it gets true for the flat passes and false for
            // the marker pass.
            qqfed.khrql(!bForHatchcross);

            gr.SetRenderState(RenderState.EnableCustomShader, bForHatchcross);

            // Set custom shader properties.
            gr.SetRenderState(RenderState.CustomProperty00, ColorRD.Black.Color);

            // The flag is also forwarded as a shader property, alongside the fixed black set just
            // above.
            gr.SetRenderState(RenderState.CustomProperty01, bForHatchcross);
        }

        /// <summary>
        /// Must follow every SetupView so that later 2D drawing starts from the engine's XY state
        /// rather than the 3D state set up here.
        /// </summary>
        internal void ReleaseView(IRenderingEngine gr)
        {
            gr.InitializeXYDraw();
        }

        /// <summary>
        /// Builds a name for the tracked node and sends one result entry per axis. Series use
        /// uxrwu. Polygons try the Tag text, then ToString, then "Polygon n" with the node's index
        /// in the view list; for example, the fourth polygon with no Tag and an empty ToString
        /// becomes "Polygon 3". Meshes try the model file name without its extension, then Tag,
        /// then "Model n". A node of any other type keeps a null name but still gets its three
        /// entries.
        /// </summary>
        internal void UpdateResultTexts(ChartNode trackingBase)
        {
            if (trackingBase == null)
            {
                return;
            }

            // Series.
            string textObject = null;
            var series = trackingBase as SeriesBase3D;
            if (series != null)
            {
                textObject = series.uxrwu();
            }
            // PolygonModel.
            else if (trackingBase is Polygon3D polygon)
            {
                if (polygon.Tag != null)
                {
                    textObject = polygon.Tag.ToString();
                }
                if (string.IsNullOrEmpty(textObject))
                {
                    textObject = polygon.ToString();
                    if (string.IsNullOrEmpty(textObject))
                    {
                        // IndexOf returns -1 when the polygon is not in the view's list, which
                        // gives "Polygon -1".
                        textObject = string.Format("Polygon {0}", m_view3D.m_listPolygons.IndexOf(polygon));
                    }
                }
            }
            // MeshModel.
            else if (trackingBase is MeshModel model)
            {
                textObject = Path.GetFileNameWithoutExtension(model.m_strModelFileName);
                if (string.IsNullOrEmpty(textObject))
                {
                    if (model.Tag != null)
                    {
                        textObject = model.Tag.ToString();
                    }
                    if (string.IsNullOrEmpty(textObject))
                    {
                        textObject = string.Format("Model {0}", m_view3D.m_listMeshModels.IndexOf(model));
                    }
                }
            }

            // Each list holds the label text that UpdateLabels computed for that axis, so
            // UpdateLabels has to run before this method. The one list is cleared and refilled for
            // each axis, in the order X, Y, Z.
            var texts = new List<string>();

            // X.
            texts.Add(m_drawData.chsvl);
            fyfau(trackingBase, textObject, "X Axis", texts);

            // Y.
            texts.Clear();
            texts.Add(m_drawData.chsvm);
            fyfau(trackingBase, textObject, "Y Axis", texts);

            // Z.
            texts.Clear();
            texts.Add(m_drawData.chswa);
            fyfau(trackingBase, textObject, "Z Axis", texts);
        }

        /// <summary>
        /// Sets custom shader parameters.
        /// </summary>
        internal void SetShaderParameters(int iA, int iB, int iC)
        {
            // The stored values only reach the GPU the next time an effect is loaded.
            // SetupShaderEffect loads one only when none is current, so a change after the first
            // load is not applied by this code.
            m_iShaderParamA = iA;
            m_iShaderParamB = iB;
            m_iShaderParamC = iC;
        }

        /// <summary>
        /// Loads the effect once, then sets every uniform the marker pass needs. These are the
        /// technique, the camera matrices qqfol and qqfod, the marker color, the half-dimensions of
        /// the view box, a reverse-Z flag and a texel size. It commits the changes and finally
        /// calls khrqk. If loading fails, no values are set and the caller still begins the effect.
        /// </summary>
        private void SetupShaderEffect(IRenderingEngine gr, ColorRD color)
        {
            if (!gr.CurrentEffectLoaded())
            {
                gr.CurrentEffectSet(gr.LoadEffect(EffectFlags.FromMemory, new[] { m_iShaderParamA, m_iShaderParamB, m_iShaderParamC, 0 }));
            }

            // Checked again because the load just above may have failed and left no current
            // effect.
            if (gr.CurrentEffectLoaded())
            {
                //Set technique
                gr.CurrentEffectSetTechnique("Technique1");

                // Set matrices.
                gr.CurrentEffectSetValue("matWorldViewProj", m_view3D.m_camera.qqfol);
                gr.CurrentEffectSetValue("mWorldViewIT", m_view3D.m_camera.qqfod);

                //Set custom properties: custom properties goes as effect shader uniforms. 
                gr.CurrentEffectSetValue("CustomProperty00", 0);
                gr.CurrentEffectSetValue("CustomProperty01", 0);
                gr.CurrentEffectSetValue<RawColor4>("VEcvEcbfgmlBCbqmdekgl", ExtensionsClass.xcxgq(color));

                //set dimensions
                gr.CurrentEffectSetValue("gf_DimensionWidth_zacfazzwzcadt", (float)(-m_view3D.m_dimensions.m_dWidth / 2.0));
                gr.CurrentEffectSetValue("gf_DimensionHeight_zacfazzwzcadt", (float)(-m_view3D.m_dimensions.m_dHeight / 2.0));
                gr.CurrentEffectSetValue("gf_DimensionDepth_zacfazzwzcadt", (float)(-m_view3D.m_dimensions.m_dDepth / 2.0));

                // The reverse-Z state is sent as an integer, 1 or 0, rather than a bool.
                gr.CurrentEffectSetValue("g_ReverseZ_zacfazzwzcadt", qqfed.dsvex ? 1 : 0);
                // The size is the reciprocal of qqfed's two sizes; for example, 1024 by 768 gives
                // about (0.000977, 0.001302).
                gr.CurrentEffectSetValue("gf_TexelSize_zacfazzwzcadt", new Vector2(1f / qqfed.dsuza, 1f / qqfed.dsuyz));
                gr.CurrentEffectSetValue("EabhbwbGhPoiBwkpmgm", new RawColor4(0f, 0f, 0f, 0f));
                gr.CurrentEffectCommitChanges();
                qqfed.khrqk(m_view3D);
            }
        }

        /// <summary>
        /// Draws the tracking marker built in vqkym with lighting and the custom shader on. The
        /// effect is set up and begun only when the engine reports DirectX 9, and the pass and
        /// effect are then ended in reverse order before the view is released.
        /// </summary>
        internal override void vqkyo(IRenderingEngine gr)
        {
            // Setup view.
            SetupView(gr, true);

            //Set material.
            var material = m_trackingPointStyle.m_material.qqfne;

            // Adjust based upon DirectX version.
            var dxVersion = gr.GetDirectX();

            // Effect begin and pass begin must both come before the draw, and they need the
            // matching ends further down.
            if (dxVersion == 9)
            {
                SetupShaderEffect(gr, material.m_specularColor);
                gr.CurrentEffectBegin();
                gr.CurrentEffectBeginPass(0);
            }

            // The material must be set before drawing so the lit sphere uses the marker's material
            // rather than whatever material was set last.
            gr.SetMaterial(material);
            gr.DrawWithDrawData(qqgmr);

            //Restore state.
            if (dxVersion == 9)
            {
                gr.CurrentEffectEndPass();
                gr.CurrentEffectEnd();
            }

            ReleaseView(gr);
        }

        /// <summary>
        /// Runs on each pointer update. It lists the tracking candidates, picks the nearest data
        /// point, stores it in m_drawData, rebuilds labels, indicators and result texts, and draws
        /// the hair-cross and marker. It returns the screen position of the chosen point, or a NaN
        /// point when nothing qualifies.
        /// </summary>
        internal override PointFloat vqkyg(IRenderingEngine RenderingEngine, PointFloat pt, bool bNodesMoved)
        {
            // vqkyh may have dropped the draw data during cleanup, so a new instance is created
            // before anything is written to it.
            if (m_drawData == null)
            {
                m_drawData = new eexgj();
            }

            // Create a ray from screenspace to the scene.
            var ray = m_view3D.lqesu(new Vector2(pt.X, pt.Y));

            // Initialize user interactive data.
            var evArgs = new UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton.None, UserInteractiveDeviceButtonState.Pressed, new CoordXY(pt.X, pt.Y), 0, UserInteractiveDeviceEventType.Moved);

            // Get the intersected objects.
            var allSeries = m_view3D.GetAll3DSeries();
            // The list is filled by jlulf from the ray; the nearest-point search below does not
            // read it.
            var intersecteds = new List<eexfp>();
            // The mouse coordinates are truncated to whole pixels for this call, while the ray and
            // the event args use the float values.
            m_view3D.jlulf(allSeries, intersecteds, (int)pt.X, (int)pt.Y, ray, evArgs);

            // Get the cursor & trackable 3D series and surfaces.
            var cursors = new List<IDataCursor<PointDouble3D>>();
            // Series count as candidates only if they implement IDataCursor<PointDouble3D>, have
            // cursor tracking enabled and are visible. Polygons and mesh models are checked the
            // same way, with a null check, and are added after the series. That order matters when
            // candidates are equally near.
            foreach (var series in allSeries)
            {
                var cursor = series as IDataCursor<PointDouble3D>;
                if ((cursor != null) && (series.m_bEnableCursorTracking) && (series.m_bVisible))
                {
                    cursors.Add(cursor);
                }
            }
            // Polygon3D and MeshModel entries are added directly, so both types must implement
            // IDataCursor<PointDouble3D>.
            foreach (var polygon in m_view3D.m_listPolygons)
            {
                if ((polygon != null) && (polygon.m_bEnableCursorTracking) && (polygon.m_bVisible))
                {
                    cursors.Add(polygon);
                }
            }

            foreach (var polygon in m_view3D.m_listMeshModels)
            {
                if ((polygon != null) && (polygon.m_bEnableCursorTracking) && (polygon.m_bVisible))
                {
                    cursors.Add(polygon);
                }
            }

            // Get the closest cursor.
            float dNearestDistance = float.MaxValue; // Screenspace
            // Stays NaN if no candidate is accepted, which makes the drawing block below skip and
            // the method return NaN.
            var pointfNearest = PointFloat.NaN;
            // Cleared first so a move that finds no candidate leaves no stale target for labels,
            // texts or axes.
            m_drawData.chsvk = null;
            // The starting value is only compared with in the duplicate test below, and is
            // overwritten when the first candidate is accepted.
            var pointSource = PointDouble3D.wbyvs;

            // Collects candidates that report exactly the same data point at exactly the current
            // screen distance; each of them later gets result texts as well.
            var equalTrackingCandidates = new List<IDataCursor<PointDouble3D>>(10);
            float dClosestDist3d = float.MaxValue;
            var v3 = m_view3D.m_camera.qqfod;
            // The selection proceeds as follows. The first valid candidate is always taken. A
            // later one at a smaller or equal screen distance replaces it outright if it is more
            // than 10 px closer; otherwise it replaces it only when its sdaxw value against v3 is
            // lower. For example, with candidates at 30, 25, 12 and 40 px: 30 is taken, and 25
            // replaces it only if its sdaxw value is lower. 12 replaces whichever is current
            // because it is 13 px closer. 40 is ignored.
            foreach (var trackable in cursors)
            {
                var pointSource2 = trackable.GetNearestDataPoint(pt, this, out var nearestPointScreenSpace, out float distHorizScreenSpace);

                // Current value calculated from XZ point is NAN - check for it.
                if (double.IsNaN(pointSource2.Y))
                {
                    continue;
                }

                //We need to find the nearest point in linear 3d space.
                //Note: distance is in screen space
                if (distHorizScreenSpace <= dNearestDistance)
                {
                    // Exact float equality is used for both the distance and the X, Y and Z of the
                    // point, so only identical results are treated as duplicates.
                    if (distHorizScreenSpace == dNearestDistance && pointSource2.X == pointSource.X && pointSource2.Y == pointSource.Y && pointSource2.Z == pointSource.Z) //same point as current one
                    {
                        equalTrackingCandidates.Add(trackable);
                    }
                    else
                    {
                        // Get axes.
                        GetAxes(trackable as ChartNode, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ);

                        var point3DPos = m_view3D.jlukl(axisX, axisY, axisZ, pointSource2);

                        // This threshold means that moving 10 px or less toward another candidate
                        // does not switch to it on screen distance alone.
                        const float AllowEqualValueDistance = 10f;
                        if (dClosestDist3d == float.MaxValue || AllowEqualValueDistance < (dNearestDistance - distHorizScreenSpace)) //User can move cursor towards another series by at least 10 pixels. Then it will jump to this new one.
                        {
                            pointfNearest = nearestPointScreenSpace;
                            dNearestDistance = distHorizScreenSpace;
                            pointSource = pointSource2;
                            m_drawData.chsvk = trackable as ChartNode;
                            m_drawData.chsvz = pointSource;
                            // The sdaxw value of the winner is kept as the reference that
                            // closer-than-10 px candidates must beat.
                            dClosestDist3d = MathRoutines.sdaxw(point3DPos, v3);
                        }
                        else
                        {
                            //Calc tracking distance in 3d. XYZ. Keep the nearest one.
                            var dist = MathRoutines.sdaxw(point3DPos, v3);
                            if (dist < dClosestDist3d)
                            {
                                // A new winner from the 3D comparison clears the duplicates
                                // collected for the previous winner.
                                equalTrackingCandidates.Clear();
                                pointfNearest = nearestPointScreenSpace;
                                dNearestDistance = distHorizScreenSpace;
                                pointSource = pointSource2;
                                m_drawData.chsvk = trackable as ChartNode;
                                m_drawData.chsvz = pointSource;
                                dClosestDist3d = dist;
                            }
                        }
                    }
                }
            }


            // Update labels before drawing for measurement purposes.
            UpdateLabels(RenderingEngine, pointfNearest, pointSource, m_drawData.chsvk);

            // Update results texts for cursor.
            UpdateResultTexts(m_drawData.chsvk);

            //also for all other equal candidates
            foreach (var nearest in equalTrackingCandidates)
            {
                // Duplicates receive the same label strings as the chosen node, because
                // UpdateLabels ran only for the chosen one.
                UpdateResultTexts(nearest as ChartNode);
            }

            // A NaN X means no candidate passed, so no hair-cross, marker or tracking marks are
            // built for this move.
            if (!float.IsNaN(pointfNearest.X))
            {
                if (m_bShowHaircross)
                {
                    // vqkyl makes the same m_bShowHaircross check itself, so it returns at once if
                    // called elsewhere with the option off.
                    vqkyl(RenderingEngine, pointfNearest);
                }

                //Optional: draw data point
                if (m_bShowTrackingPoint)
                {
                    // vqkym also returns at once when m_bShowTrackingPoint is off.
                    vqkym(RenderingEngine, pointfNearest);
                }

                // Mark all tracking points (for all live 3d series).
                fyfbh(RenderingEngine, pointfNearest);
            }
            // This screen point comes from the winning candidate's GetNearestDataPoint, not from
            // the mouse position.
            return pointfNearest;
        }

        /// <summary>
        /// Builds the dotted alignment lines for the stored point into qqgmq. Each axis adds four
        /// cache indices, read as two pairs. The first pair runs from the source point to a point
        /// on a box face. The second runs from that point to the axis edge chosen by the axis
        /// location. For X at BottomBack the indices are 0→2→14: the point drops to yMin, then runs
        /// to zMax with a Z offset of minus the indicator offset.
        /// </summary>
        internal override void vqkyl(IRenderingEngine gr, PointFloat pt)
        {
            if (!this.m_bShowHaircross)
            {
                return;
            }

            // Calculate point location.
            var polSourcePoint = m_drawData.chsvz;

            // load data
            m_axisPoints.ylogk(this);
            // Setting the source point marks all 19 cache entries invalid, so no point from the
            // previous tracked position is reused.
            m_axisPoints.SetSourcePoint(polSourcePoint, m_dAxisIndicatorLength, m_dAxisIndicatorWidth);

            //Get all axis
            GetAxes(m_drawData.chsvk, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ);

            // Capacity 12 is three axes times four indices.
            var iPoints = new List<int>(12);

            // X.
            switch (axisX.m_location)
            {
                case AxisXLocation3D.BottomBack:
                    {
                        iPoints.Add(0); iPoints.Add(2); iPoints.Add(2); iPoints.Add(14);
                        break;
                    }
                case AxisXLocation3D.TopBack:
                    {
                        iPoints.Add(0); iPoints.Add(1); iPoints.Add(1); iPoints.Add(13);
                        break;
                    }
                case AxisXLocation3D.TopFront:
                    {
                        iPoints.Add(0); iPoints.Add(1); iPoints.Add(1); iPoints.Add(9);
                        break;
                    }
                case AxisXLocation3D.BottomFront:
                default:
                    {
                        iPoints.Add(0); iPoints.Add(2); iPoints.Add(2); iPoints.Add(10);
                        break;
                    }
            }

            // Y.
            switch (axisY.m_location)
            {
                // Y lines run sideways to the X face the axis sits on; for example, FrontRight
                // gives 0→6→8, from the source to xMax and then to the zMin edge.
                case AxisYLocation3D.FrontRight:
                    {
                        iPoints.Add(0); iPoints.Add(6); iPoints.Add(6); iPoints.Add(8);
                        break;
                    }
                case AxisYLocation3D.BackLeft:
                    {
                        iPoints.Add(0); iPoints.Add(5); iPoints.Add(5); iPoints.Add(11);
                        break;
                    }
                case AxisYLocation3D.BackRight:
                    {
                        iPoints.Add(0); iPoints.Add(6); iPoints.Add(6); iPoints.Add(12);
                        break;
                    }
                case AxisYLocation3D.FrontLeft:
                default:
                    {
                        iPoints.Add(0); iPoints.Add(5); iPoints.Add(5); iPoints.Add(7);
                        break;
                    }
            }

            // Z.
            switch (axisZ.m_location)
            {
                // Z lines first drop or rise to the Y face and then go to the X edge; for example,
                // BottomLeft gives 0→2→17, ending at xMin and yMin.
                case AxisZLocation3D.BottomLeft:
                    {
                        iPoints.Add(0); iPoints.Add(2); iPoints.Add(2); iPoints.Add(17);
                        break;
                    }
                case AxisZLocation3D.TopLeft:
                    {
                        iPoints.Add(0); iPoints.Add(1); iPoints.Add(1); iPoints.Add(15);
                        break;
                    }
                case AxisZLocation3D.TopRight:
                    {
                        iPoints.Add(0); iPoints.Add(1); iPoints.Add(1); iPoints.Add(16);
                        break;
                    }
                case AxisZLocation3D.BottomRight:
                default:
                    {
                        iPoints.Add(0); iPoints.Add(2); iPoints.Add(2); iPoints.Add(18);
                        break;
                    }
            }

            //Create alignment lines.
            var aData = new Vector3[iPoints.Count];
            // Indices 0, 1 and 2 appear several times. CalculatePoint computes each index only
            // once per source point, and GetPoint then reads the cached value.
            for (int i = 0; i < iPoints.Count; i++)
            {
                m_axisPoints.CalculatePoint(iPoints[i]);
                aData[i] = m_axisPoints.GetPoint(iPoints[i]);
            }

            // The width, pattern, pattern scale, anti-aliasing and color all come from
            // m_lineStyle, and the result replaces qqgmq in place.
            gr.UpdateLineDrawData3D(ref qqgmq, aData, true, (float)this.m_lineStyle.m_dWidth, LineOptimization.None, this.m_lineStyle.m_enumPattern, this.m_lineStyle.m_iPatternScale, this.m_lineStyle.m_enumAntiAliasing, (ColorRD)this.m_lineStyle.qqfep, LineJointMitering.Round);
        }

        /// <summary>
        /// Builds the X-axis value marker as a three-vertex triangle strip. The tip is at the
        /// tracked X on the box edge picked by the axis location. The other two vertices are moved
        /// by the indicator length in Z and spread by the indicator width in X before lqesm is
        /// applied. For example, at BottomFront with inside labels, length 5 and width 2.5, the
        /// vertices are the tip, the tip plus (1.25, 0, 5) and the tip plus (-1.25, 0, 5).
        /// </summary>
        private void CreateXAxisIndicator(IRenderingEngine gr, PointDouble3D pt, ChartNode trackingBase, ColorRD clrBackground)
        {
            //Calc point location.
            GetAxes(trackingBase, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ);

            //Get draw point.       
            if (m_drawData.chsvv == null)
            {
                // The vertex array is allocated once and then overwritten on every update.
                m_drawData.chsvv = new PointFloat3D[3];
            }

            // A reversed axis swaps the ends; for example, a range of 0..10 reversed gives yMin 10
            // and yMax 0, and each location case below uses these swapped values.
            var yMin = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
            var yMax = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;
            var zMin = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
            var zMax = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

            //Place the indicator next to the axis.
            switch (axisX.m_location)
            {
                case AxisXLocation3D.BottomFront:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, pt.X, yMin, zMin);

                        //Apply 3D transform.
                        m_drawData.chsvv[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        float dClose = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : (-1 * (float)m_dAxisIndicatorLength);
                        drawPoint.X += (float)m_dAxisIndicatorWidth / 2.0f;
                        drawPoint.Z += dClose;

                        //Apply 3D transform.
                        m_drawData.chsvv[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        drawPoint.X -= (float)m_dAxisIndicatorWidth;

                        //Apply 3D transform.
                        m_drawData.chsvv[2] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));
                        break;
                    }
                case AxisXLocation3D.TopFront:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, pt.X, yMax, zMin);

                        //Apply 3D transform.
                        m_drawData.chsvv[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        float dClose = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : (-1 * (float)m_dAxisIndicatorLength);
                        drawPoint.X += (float)m_dAxisIndicatorWidth / 2.0f;
                        drawPoint.Z += dClose;

                        //Apply 3D transform.
                        m_drawData.chsvv[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        drawPoint.X -= (float)m_dAxisIndicatorWidth;

                        //Apply 3D transform.
                        m_drawData.chsvv[2] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));
                        break;
                    }
                case AxisXLocation3D.BottomBack:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, pt.X, yMin, zMax);

                        //Apply 3D transform.
                        m_drawData.chsvv[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        // For back edges, the inside setting subtracts the length in Z, the
                        // opposite sign to the front edges, so that both settings move front and
                        // back markers in opposite Z directions.
                        float dClose = m_bLabelIndicatorInside ? (float)-1 * (float)m_dAxisIndicatorLength : (float)m_dAxisIndicatorLength;
                        drawPoint.X += (float)m_dAxisIndicatorWidth / 2.0f;
                        drawPoint.Z += dClose;

                        //Apply 3D transform.
                        m_drawData.chsvv[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        drawPoint.X -= (float)m_dAxisIndicatorWidth;

                        //Apply 3D transform.
                        m_drawData.chsvv[2] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));
                        break;
                    }
                case AxisXLocation3D.TopBack:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, pt.X, yMax, zMax);

                        //Apply 3D transform.
                        m_drawData.chsvv[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        float dClose = m_bLabelIndicatorInside ? (float)(-1 * m_dAxisIndicatorLength) : (float)m_dAxisIndicatorLength;
                        drawPoint.X += (float)m_dAxisIndicatorWidth / 2.0f;
                        drawPoint.Z += dClose;

                        //Apply 3D transform.
                        m_drawData.chsvv[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        drawPoint.X -= (float)m_dAxisIndicatorWidth;

                        //Apply 3D transform.
                        m_drawData.chsvv[2] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));
                        break;
                    }
            }

            //Init. data.
            gr.MakeTriangleStripDrawData(ref m_drawData.chsvo, m_drawData.chsvv, clrBackground.Color);
        }

        /// <summary>
        /// Builds the Y-axis value marker at the tracked Y on the vertical edge picked by the axis
        /// location. The second vertex is offset by half the width in Y and by the length in Z
        /// before lqesm. The third vertex is built from the already transformed points: it takes
        /// the tip's X, the tip's Y minus half the width, and the second vertex's Z. With width 2.5
        /// it lies 1.25 below the tip.
        /// </summary>
        private void CreateYAxisIndicator(IRenderingEngine gr, PointDouble3D pt, ChartNode trackingBase, ColorRD clrBackground)
        {
            //Calc point location.
            GetAxes(trackingBase, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ);

            //Get draw point.       
            if (m_drawData.chsvw == null)
            {
                m_drawData.chsvw = new PointFloat3D[3];
            }

            var xMin = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
            var xMax = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;
            var zMin = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
            var zMax = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

            //Place the indicator next to the axis.
            switch (axisY.m_location)
            {
                case AxisYLocation3D.FrontRight:
                    {
                        // This uses the reversal-adjusted xMax, so a reversed X axis keeps this
                        // indicator on the edge where the axis is drawn.
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, xMax, pt.Y, zMin);

                        //Apply 3D transform.
                        m_drawData.chsvw[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        float dClose = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : (-1 * (float)m_dAxisIndicatorLength);
                        drawPoint.Y += (float)m_dAxisIndicatorWidth / 2.0f;
                        drawPoint.Z += dClose;

                        //Apply 3D transform.
                        m_drawData.chsvw[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        // These three assignments work on transformed coordinates, unlike the
                        // second vertex, which was offset before lqesm.
                        m_drawData.chsvw[2].X = m_drawData.chsvw[0].X;
                        m_drawData.chsvw[2].Y = m_drawData.chsvw[0].Y - (((float)m_dAxisIndicatorWidth / 2.0f));
                        m_drawData.chsvw[2].Z = m_drawData.chsvw[1].Z;
                        break;
                    }
                case AxisYLocation3D.BackLeft:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, xMin, pt.Y, zMax);

                        //Apply 3D transform.
                        m_drawData.chsvw[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        // Back edges (zMax) use the negative length for inside, and front edges
                        // use the positive length.
                        float dClose = m_bLabelIndicatorInside ? (float)(-1 * m_dAxisIndicatorLength) : (float)m_dAxisIndicatorLength;
                        drawPoint.Y += (float)m_dAxisIndicatorWidth / 2.0f;
                        drawPoint.Z += dClose;

                        //Apply 3D transform.
                        m_drawData.chsvw[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        m_drawData.chsvw[2].X = m_drawData.chsvw[0].X;
                        m_drawData.chsvw[2].Y = m_drawData.chsvw[0].Y - (((float)m_dAxisIndicatorWidth / 2.0f));
                        m_drawData.chsvw[2].Z = m_drawData.chsvw[1].Z;
                        break;
                    }
                case AxisYLocation3D.BackRight:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, xMax, pt.Y, zMax);

                        //Apply 3D transform.
                        m_drawData.chsvw[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        float dClose = m_bLabelIndicatorInside ? (float)(-1 * m_dAxisIndicatorLength) : (float)m_dAxisIndicatorLength;
                        drawPoint.Y += (float)m_dAxisIndicatorWidth / 2.0f;
                        drawPoint.Z += dClose;

                        //Apply 3D transform.
                        m_drawData.chsvw[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        m_drawData.chsvw[2].X = m_drawData.chsvw[0].X;
                        m_drawData.chsvw[2].Y = m_drawData.chsvw[0].Y - (((float)m_dAxisIndicatorWidth / 2.0f));
                        m_drawData.chsvw[2].Z = m_drawData.chsvw[1].Z;
                        break;
                    }
                case AxisYLocation3D.FrontLeft:
                default:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, xMin, pt.Y, zMin);

                        //Apply 3D transform.
                        m_drawData.chsvw[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        float dClose = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : (-1 * (float)m_dAxisIndicatorLength);
                        drawPoint.Y += (float)m_dAxisIndicatorWidth / 2.0f;
                        drawPoint.Z += dClose;

                        //Apply 3D transform.
                        m_drawData.chsvw[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        m_drawData.chsvw[2].X = m_drawData.chsvw[0].X;
                        m_drawData.chsvw[2].Y = m_drawData.chsvw[0].Y - (((float)m_dAxisIndicatorWidth / 2.0f));
                        m_drawData.chsvw[2].Z = m_drawData.chsvw[1].Z;
                        break;
                    }
            }

            //Init. data.
            gr.MakeTriangleStripDrawData(ref m_drawData.chsvp, m_drawData.chsvw, clrBackground.Color);
        }

        /// <summary>
        /// Builds the Z-axis value marker at the tracked Z on the edge picked by the axis location.
        /// Both base vertices are moved by the length in X. The first is moved back by half the
        /// width in Z and the second forward by the full width, so they straddle the tip. For
        /// example, with width 2.5 they end at Z-1.25 and Z+1.25 relative to the tip.
        /// </summary>
        private void CreateZAxisIndicator(IRenderingEngine gr, PointDouble3D pt, ChartNode trackingBase, ColorRD clrBackground)
        {
            //Calc point location.
            GetAxes(trackingBase, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ);

            //Get draw point.       
            if (m_drawData.chswe == null)
            {
                m_drawData.chswe = new PointFloat3D[3];
            }

            var xMin = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
            var xMax = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;
            var yMin = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
            var yMax = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;

            //Place the indicator next to the axis.
            switch (axisZ.m_location)
            {
                case AxisZLocation3D.BottomLeft:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, xMin, yMin, pt.Z);

                        //Apply 3D transform.
                        m_drawData.chswe[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        float dClose = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : (-1 * (float)m_dAxisIndicatorLength);
                        drawPoint.X += dClose;
                        drawPoint.Z -= (float)m_dAxisIndicatorWidth / 2.0f;

                        //Apply 3D transform.
                        m_drawData.chswe[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        drawPoint.Z += ((float)m_dAxisIndicatorWidth);

                        //Apply 3D transform.
                        m_drawData.chswe[2] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));
                        break;
                    }
                case AxisZLocation3D.TopLeft:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, xMin, yMax, pt.Z);

                        //Apply 3D transform.
                        m_drawData.chswe[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        float dClose = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : (-1 * (float)m_dAxisIndicatorLength);
                        drawPoint.X += dClose;
                        drawPoint.Z -= (float)m_dAxisIndicatorWidth / 2.0f;

                        //Apply 3D transform.
                        m_drawData.chswe[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        drawPoint.Z += ((float)m_dAxisIndicatorWidth);
                        //Apply 3D transform.
                        m_drawData.chswe[2] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));
                        break;
                    }
                case AxisZLocation3D.TopRight:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, xMax, yMax, pt.Z);

                        //Apply 3D transform.
                        m_drawData.chswe[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        // Right edges (xMax) use the negative length for inside, and left edges
                        // (xMin) use the positive length.
                        float dClose = m_bLabelIndicatorInside ? (float)(-1 * m_dAxisIndicatorLength) : (float)m_dAxisIndicatorLength;
                        drawPoint.X += dClose;
                        drawPoint.Z -= (float)m_dAxisIndicatorWidth / 2.0f;

                        //Apply 3D transform.
                        m_drawData.chswe[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        drawPoint.Z += ((float)m_dAxisIndicatorWidth);
                        //Apply 3D transform.
                        m_drawData.chswe[2] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));
                        break;
                    }
                case AxisZLocation3D.BottomRight:
                default:
                    {
                        var drawPoint = m_view3D.jlukk(axisX, axisY, axisZ, xMax, yMin, pt.Z);

                        //Apply 3D transform.
                        m_drawData.chswe[0] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));

                        float dClose = m_bLabelIndicatorInside ? (float)(-1 * m_dAxisIndicatorLength) : (float)m_dAxisIndicatorLength;
                        drawPoint.X += dClose;
                        drawPoint.Z -= ((float)m_dAxisIndicatorWidth / 2.0f);

                        //Apply 3D transform.
                        m_drawData.chswe[1] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));


                        drawPoint.Z += ((float)m_dAxisIndicatorWidth);
                        m_drawData.chswe[2] = ExtensionsClass.xcxgx(m_view3D.lqesm(drawPoint, this.m_fTransformFactor));
                        break;
                    }
            }

            //Init. data.
            gr.MakeTriangleStripDrawData(ref m_drawData.chswb, m_drawData.chswe, clrBackground.Color);
        }

        /// <summary>
        /// Reads the three axes of a 3D series, polygon or mesh model. Any other node, including
        /// null, gives three nulls, and an axis that is not of the expected 3D type also comes back
        /// null. UpdateLabels checks for nulls; the indicator builders, vqkyl, vqkym and the cache
        /// use the axes without a check.
        /// </summary>
        private void GetAxes(ChartNode series, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ)
        {
            axisX = null;
            axisY = null;
            axisZ = null;

            // Series.
            if (series is SeriesBase3D seriesBase)
            {
                axisX = seriesBase.qqfpx as AxisX3D;
                axisY = seriesBase.qqfpy as AxisY3D;
                axisZ = seriesBase.qqfpz as AxisZ3D;
            }

            // PolygonModel.
            else if (series is Polygon3D polygon)
            {
                axisX = polygon.qqfpx as AxisX3D;
                axisY = polygon.qqfpy as AxisY3D;
                axisZ = polygon.qqfpz as AxisZ3D;
            }

            // MeshModel.
            else if (series is MeshModel model)
            {
                axisX = model.qqfpx as AxisX3D;
                axisY = model.qqfpy as AxisY3D;
                axisZ = model.qqfpz as AxisZ3D;
            }
        }

        /// <summary>
        /// Chooses a label format for one axis, formats the value with it and measures the text
        /// with the font qqgmp. With auto formatting, the format comes from mdksl using one
        /// hundredth of the major division magnitude and the axis minimum; if that fraction is 0,
        /// NaN or infinite, the stored format is reused. Without auto formatting, the axis's qqgri
        /// is used. The chosen format is written back through calculatedFormat.
        /// </summary>
        private void FormatAxisLabel(IRenderingEngine RenderingEngine, float fPositionAtAxis, Axis3DBase axis, double dValue, ref string calculatedFormat, ref string text, ref RectangleRD r)
        {
            // Create default coordinate formatting.
            string scrap = "";
            // For example, a major division magnitude of 5 gives 0.05, which is passed to mdksl.
            double axisMajorDiv = axis.m_dMajorDivMagnitude / 100;
            if (axis.m_bAutoFormatLabels)
            {
                if ((axisMajorDiv == 0) || (double.IsNaN(axisMajorDiv)) || (double.IsInfinity(axisMajorDiv)))
                {
                    scrap = calculatedFormat;
                }
                else
                {
                    double tmp = 0;
                    axis.mdksl(axisMajorDiv, ref scrap, ref tmp, axis.m_dMinimum);
                }
            }
            else
            {
                scrap = axis.qqgri;
            }
            calculatedFormat = scrap;
            text = axis.FormatAxisValue(dValue, scrap, scrap, true);

            r = RenderingEngine.MeasureString(text, qqgmp);
        }

        /// <summary>
        /// Refreshes the label texts, label sizes and indicator triangles for the chosen node. It
        /// exits without changes when labels are off, when the node is not a 3D series, polygon or
        /// mesh, or when any axis is missing. In those cases the previously built triangles remain
        /// in m_drawData.
        /// </summary>
        private void UpdateLabels(IRenderingEngine RenderingEngine, PointFloat ptScreenPos, PointDouble3D ptAxisSource, ChartNode trackingBase)
        {
            var trackableSeries = trackingBase as SeriesBase3D;
            var trackablePoly = trackingBase as Polygon3D;
            var trackableMesh = trackingBase as MeshModel;
            if (!m_bShowLabels || (trackableSeries == null && trackablePoly == null && trackableMesh == null))
            {
                return;
            }

            // Get axes.
            GetAxes(trackingBase, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ);
            if (axisX == null || axisY == null || axisZ == null)
            {
                return;
            }

            // X.
            float fPositionAtAxis = ptScreenPos.X;
            // Each axis writes to its own text, rectangle and format fields, so the formats do not
            // affect each other.
            FormatAxisLabel(RenderingEngine, fPositionAtAxis, axisX, ptAxisSource.X, ref m_strFormatX, ref m_drawData.chsvl, ref m_drawData.chsvs);

            // Y.
            fPositionAtAxis = ptScreenPos.X;
            FormatAxisLabel(RenderingEngine, fPositionAtAxis, axisY, ptAxisSource.Y, ref m_strFormatY, ref m_drawData.chsvm, ref m_drawData.chsvt);

            // Z.
            fPositionAtAxis = ptScreenPos.X;
            FormatAxisLabel(RenderingEngine, fPositionAtAxis, axisZ, ptAxisSource.Z, ref m_strFormatZ, ref m_drawData.chswa, ref m_drawData.chswd);

            // Indicator color.
            var clrBackground = vqkyi(trackingBase);

            // X axis cross.
            CreateXAxisIndicator(RenderingEngine, ptAxisSource, trackingBase, clrBackground);

            // Y axis cross.
            CreateYAxisIndicator(RenderingEngine, ptAxisSource, trackingBase, clrBackground);

            // Z axis cross.
            CreateZAxisIndicator(RenderingEngine, ptAxisSource, trackingBase, clrBackground);
        }

        /// <summary>
        /// Draws the three indicator triangle strips with lighting and the custom shader off. These
        /// strips are built in UpdateLabels.
        /// </summary>
        internal override void vqkyk(IRenderingEngine gr)
        {
            // Setup view.
            SetupView(gr, false);

            // Draw.
            gr.DrawWithDrawData(m_drawData.chsvo);
            gr.DrawWithDrawData(m_drawData.chsvp);
            gr.DrawWithDrawData(m_drawData.chswb);

            // Release view.
            ReleaseView(gr);
        }

        /// <summary>
        /// Draws the dotted alignment lines that vqkyl built, with the same flat setup as the
        /// indicators.
        /// </summary>
        internal override void vqkyn(IRenderingEngine gr)
        {
            // Setup view.
            SetupView(gr, false);

            // Draw.
            gr.DrawWithDrawData(qqgmq);

            // Release view.
            ReleaseView(gr);
        }

        /// <summary>
        /// The line style is disposed only on an explicit dispose, but it is dropped in both cases,
        /// before the base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// When the changed style is the line style, the cached line draw data is released and set
        /// to null, and vqkyl rebuilds it on its next run. The change is then passed to the base
        /// with this cursor as the owner, whatever owner came in.
        /// </summary>
        internal override void xvryd(object styleOwner, object style, uint dirtyFlags, string keyName)
        {
            if (style == m_lineStyle)
            {
                ExtensionsClass.xcxec(qqgmq);
                qqgmq = null;
            }

            base.xvryd(this, style, dirtyFlags, keyName);
        }

        /// <summary>
        /// Overridden version of toString().
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #region --- Property pages visibility ---
        /// <summary>
        /// Axis value indicator length.
        /// </summary>
        [Description("Axis value indicator length.")]
        public double IndicatorLength
        {
            get
            {
                return this.m_dAxisIndicatorLength;
            }
            set
            {
                // pmbvf receives the field by ref, and only when it returns true is xvryd raised,
                // with this cursor as both owner and style. The other properties below follow the
                // same pattern.
                if (ChartNode.pmbvf(ref this.m_dAxisIndicatorLength, value))
                    this.xvryd(this, this, 0, "");
            }
        }

        [Description("Axis value indicator width.")]
        public double IndicatorWidth
        {
            get
            {
                return this.m_dAxisIndicatorWidth;
            }
            set
            {
                if (ChartNode.pmbvf(ref this.m_dAxisIndicatorWidth, value))
                    this.xvryd(this, this, 0, "");
            }
        }

        [Description("Indicates whether label indicators should be rendered inside or outside.")]
        public bool LabelIndicatorInside
        {
            get
            {
                return this.m_bLabelIndicatorInside;
            }
            set
            {
                if (ChartNode.pmbvf(ref this.m_bLabelIndicatorInside, value))
                    this.xvryd(this, this, 0, "");
            }
        }

        [Description("When enabled, tracks series by following its line. Applicable to LineSeries.")]
        public bool TrackSeries
        {
            get
            {
                return this.m_bTrackSeries;
            }
            set
            {
                // The field is inherited from DataCursor; this property only exposes it on the 3D
                // cursor.
                if (ChartNode.pmbvf(ref this.m_bTrackSeries, value))
                    this.xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Pixel tolerance for series tracking.
        /// </summary>
        [Description("Pixel tolerance for tracking.")]
        public double TrackSeriesPixelTolerance
        {
            get
            {
                return this.m_dPixelToleranceForTracking;
            }
            set
            {
                if (ChartNode.pmbvf(ref this.m_dPixelToleranceForTracking, value))
                    this.xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Tracking point style.
        /// </summary>
        [Description("Tracking point style.")]
        public Arction.WinForms.Charting.Views.View3D.PointStyleBasic3D TrackingPointStyle
        {
            get
            {
                return this.m_trackingPointStyle;
            }
            set
            {
                if (ChartNode.pmbvf(ref this.m_trackingPointStyle, value))
                    this.xvryd(this, this, 0, "");
            }
        }

        [Description("Line style.")]
        [DefaultValue(BorderType.Inner)]
        public LineStyle LineStyle
        {
            get
            {
                return this.m_lineStyle;
            }
            set
            {
                if (ChartNode.pmbvf(ref this.m_lineStyle, value))
                    this.xvryd(this, this, 0, "");
            }
        }
        #endregion

        #region --- GeneralAxis ---
        /// <summary>
        /// Caches 19 points derived from the tracked source point, one for each index constant.
        /// Index 0 is the source itself. Indices 1 to 6 move one coordinate to an axis extreme.
        /// Indices 7 to 18 move two coordinates to extremes and add the indicator offset, in Z for
        /// 7 to 14 and in X for 15 to 18. Each entry is computed on first request and stays valid
        /// until SetSourcePoint.
        /// </summary>
        internal class AxisPointCache : ChartNode
        {

            internal const int IndexSource = 0;
            internal const int IndexYMax = 1;
            internal const int IndexYMin = 2;
            internal const int IndexZMin = 3;
            internal const int IndexZMax = 4;
            internal const int IndexXMin = 5;
            internal const int IndexXMax = 6;
            internal const int IndexXMinZMin = 7;
            internal const int IndexXMaxZMin = 8;
            internal const int IndexYMaxZMin = 9;
            internal const int IndexYMinZMin = 10;
            internal const int IndexXMinZMax = 11;
            internal const int IndexXMaxZMax = 12;
            internal const int IndexYMaxZMax = 13;
            internal const int IndexYMinZMax = 14;
            internal const int IndexXMinYMax = 15;
            internal const int IndexXMaxYMax = 16;
            internal const int IndexXMinYMin = 17;
            internal const int IndexXMaxYMin = 18;

            public AxisPointCache(IChartNode owner) : base(owner)
            {
                // The view is read through the owning cursor's parent; ylogk reads it again the
                // same way.
                m_view = (qqfec as DataCursor3D).qqfec as View3D;
                // This gives one slot for each index constant from 0 to 18.
                int numPoints = 19;
                m_points = new Vector3[numPoints];
                m_valid = new bool[numPoints];
            }

            internal override bool ylogk(IChartNodeInt parent)
            {
                var output = base.ylogk(parent);
                SetView((qqfec as DataCursor3D).qqfec as View3D);
                return output;
            }

            [NonSerialized]
            internal Vector3[] m_points;

            [NonSerialized]
            internal bool[] m_valid;

            [NonSerialized]
            private View3D m_view;
            private void SetView(View3D owner)
            {
                m_view = owner;
            }

            [NonSerialized]
            private PointDouble3D m_sourcePoint;

            [NonSerialized]
            private double m_dIndicatorWidth;

            [NonSerialized]
            private double m_dIndicatorLength;

            /// <summary>
            /// Stores the point and the indicator sizes, then invalidates every entry, because all
            /// 19 points depend on the source point.
            /// </summary>
            internal void SetSourcePoint(PointDouble3D pt, double dIndicatorLength, double dIndicatorWidth)
            {
                m_sourcePoint = pt;
                m_dIndicatorLength = dIndicatorLength;
                m_dIndicatorWidth = dIndicatorWidth;

                //make sure all cached data is invalid. Each time it has to be recalculated for another point.
                for (int i = 0; i < m_valid.Length; i++)
                {
                    m_valid[i] = false;
                }
            }

            /// <summary>
            /// Computes one entry if it is not yet valid. The axis ends come from the cursor's
            /// stored node, with reversed axes swapped. The offset equals the indicator length only
            /// when labels are shown and drawn inside; otherwise it is 0. For example, with length
            /// 5, inside and labels on, index 11 gets Z-5 and index 15 gets X+5. With labels off,
            /// both get no offset.
            /// </summary>
            internal void CalculatePoint(int iPointIndex)
            {
                if (!m_valid[iPointIndex])
                {
                    var cursor = qqfec as DataCursor3D;
                    // The sign is applied per case: zMin-edge points get +offset in Z and
                    // zMax-edge points get -offset; xMin-side points get +offset in X and
                    // xMax-side points get -offset.
                    double dAxisIndicatorOffset = cursor.m_bLabelIndicatorInside && cursor.m_bShowLabels ? m_dIndicatorLength : 0;

                    // Get axes.
                    cursor.GetAxes(cursor.m_drawData.chsvk, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ);

                    var xMin = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
                    var xMax = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;
                    var yMin = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
                    var yMax = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;
                    var zMin = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
                    var zMax = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

                    switch (iPointIndex)
                    {
                        case 0:
                            CalculatePointAtSource(iPointIndex, m_sourcePoint);
                            break;

                        case 1:
                            CalculatePointAt(iPointIndex, m_sourcePoint.X, yMax, m_sourcePoint.Z);
                            break;

                        case 2:
                            CalculatePointAt(iPointIndex, m_sourcePoint.X, yMin, m_sourcePoint.Z);
                            break;

                        case 3:
                            CalculatePointAt(iPointIndex, m_sourcePoint.X, m_sourcePoint.Y, zMin);
                            break;

                        case 4:
                            CalculatePointAt(iPointIndex, m_sourcePoint.X, m_sourcePoint.Y, zMax);
                            break;

                        case 5:
                            CalculatePointAt(iPointIndex, xMin, m_sourcePoint.Y, m_sourcePoint.Z);
                            break;

                        case 6:
                            CalculatePointAt(iPointIndex, xMax, m_sourcePoint.Y, m_sourcePoint.Z);
                            break;

                        case 7:
                            CalculatePointAt(iPointIndex, xMin, m_sourcePoint.Y, zMin, 0, 0, dAxisIndicatorOffset);
                            break;

                        case 8:
                            CalculatePointAt(iPointIndex, xMax, m_sourcePoint.Y, zMin, 0, 0, dAxisIndicatorOffset);
                            break;

                        case 9:
                            CalculatePointAt(iPointIndex, m_sourcePoint.X, yMax, zMin, 0, 0, dAxisIndicatorOffset);
                            break;

                        case 10:
                            CalculatePointAt(iPointIndex, m_sourcePoint.X, yMin, zMin, 0, 0, dAxisIndicatorOffset);
                            break;

                        case 11:
                            CalculatePointAt(iPointIndex, xMin, m_sourcePoint.Y, zMax, 0, 0, -dAxisIndicatorOffset);
                            break;

                        case 12:
                            CalculatePointAt(iPointIndex, xMax, m_sourcePoint.Y, zMax, 0, 0, -dAxisIndicatorOffset);
                            break;

                        case 13:
                            CalculatePointAt(iPointIndex, m_sourcePoint.X, yMax, zMax, 0, 0, -dAxisIndicatorOffset);
                            break;

                        case 14:
                            CalculatePointAt(iPointIndex, m_sourcePoint.X, yMin, zMax, 0, 0, -dAxisIndicatorOffset);
                            break;

                        case 15:
                            CalculatePointAt(iPointIndex, xMin, yMax, m_sourcePoint.Z, dAxisIndicatorOffset, 0, 0);
                            break;

                        case 16:
                            CalculatePointAt(iPointIndex, xMax, yMax, m_sourcePoint.Z, -dAxisIndicatorOffset, 0, 0);
                            break;

                        case 17:
                            CalculatePointAt(iPointIndex, xMin, yMin, m_sourcePoint.Z, dAxisIndicatorOffset, 0, 0);
                            break;

                        case 18:
                            CalculatePointAt(iPointIndex, xMax, yMin, m_sourcePoint.Z, -dAxisIndicatorOffset, 0, 0);
                            break;
                    }
                }
            }

            /// <summary>
            /// Maps the data coordinates through jlukk using the cursor's current axes, applies
            /// lqesm with the cursor's transform factor, and then adds the offsets. Because the
            /// offsets are added after the transform, they are in transformed units. This differs
            /// from the indicator builders, which add their offsets before lqesm.
            /// </summary>
            private void CalculatePointAt(int iPointIndex, double dXPos, double dYPos, double dZPos, double xOffset = 0d, double yOffset = 0d, double zOffset = 0d)
            {
                var cursor = qqfec as DataCursor3D;
                cursor.GetAxes(cursor.m_drawData.chsvk, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ);
                var output = m_view.jlukk(axisX, axisY, axisZ, dXPos, dYPos, dZPos);

                //Apply 3D transform.
                output = m_view.lqesm(output, cursor.m_fTransformFactor);
                output.X += (float)xOffset;
                output.Y += (float)yOffset;
                output.Z += (float)zOffset;

                m_points[iPointIndex] = output;
                m_valid[iPointIndex] = true;
            }

            private void CalculatePointAtSource(int iPointIndex, PointDouble3D pt)
            {
                CalculatePointAt(iPointIndex, pt.X, pt.Y, pt.Z);
            }

            /// <summary>
            /// Returns the stored vector whether or not it is valid; vqkyl always calls
            /// CalculatePoint for the same index first.
            /// </summary>
            internal Vector3 GetPoint(int iPointIndex)
            {
                return m_points[iPointIndex];
            }
            internal bool IsPointValid(int iPointIndex)
            {
                return m_valid[iPointIndex];
            }
        }
        #endregion
    }
}
