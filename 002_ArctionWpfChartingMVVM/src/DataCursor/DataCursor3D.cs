/*
 * Tracks the data point nearest the mouse in a 3D chart view and builds the geometry that marks
 * it. GetCurrentDragPositionOrTrackingPoint asks every visible, cursor-tracking 3D series, polygon
 * and mesh model of the owning View3D for its nearest point. It picks one by screen distance, with
 * a depth tie-break, and stores the node and point in the shared DataCursorDataCache. From that
 * cache it formats per-axis label texts and builds a small triangle on each axis edge, the dotted
 * haircross lines through the nested AxisLabelIndicator, and the tracking point marker.
 * RenderData, RenderHaircrossOnly and RenderCursorTrackingPoint then draw the cached draw data
 * between PrepareForUserBasedDraw and DoUserBasedDraw, so they show whatever the last pick
 * produced.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using SharpDX;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;


using System.Windows;

namespace Arction.Wpf.ChartingMVVM.DataCursor
{
        /// <summary>DataCursor shows information about the closest data value to the mouse cursor.</summary>
        [Serializable]
        [TypeConverter(typeof(GeneralTypeConverter))]
        [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
        public class DataCursor3D : DataCursor
        {
                /// <summary>
                /// Passed as the second argument to every TransformWorldHCoordinateToScreen call in
                /// this class, both for the axis value triangles and, through
                /// AxisLabelIndicator.SetPoint, for the haircross points. Both kinds of geometry
                /// are therefore projected with the same setting.
                /// </summary>
                [NonSerialized]
                float _cursorValueTextRelativePosition = 0.55f;
                /// <summary>
                /// Owning View3D, resolved from m_owner in InvalidateProperties and null when the
                /// owner is not a View3D. Picking, projection, viewport setup and the polygon and
                /// mesh lists all go through it, so InvalidateProperties must have run with a
                /// View3D owner before the cursor is used.
                /// </summary>
                [NonSerialized]
                View3D m_view;
                /// <summary>
                /// Serialized style of the marker at the tracked data point. Its shape, size,
                /// detail level and material feed RenderCursorTrackingPointMarker and
                /// RenderCursorTrackingPoint. TrackingPointStyle_PropertyChanged replaces it when
                /// the dependency property changes.
                /// </summary>
                internal PointStyleBasic3D m_trackingPointStyle;
                /// <summary>
                /// Haircross line style. Its width, pattern, pattern scale, anti-aliasing and color
                /// are read when RenderHaircross rebuilds HaircrossDrawData. Dispose disposes it,
                /// and its disposal frees HaircrossDrawData through OnChildNodeDisposing.
                /// </summary>
                internal LineStyle m_lineStyle;
                /// <summary>
                /// Holds everything derived from the current cursor position: the picked node and
                /// its data point, the formatted axis texts and their measured rectangles, and the
                /// three triangle vertex arrays with their draw data. FreeDataCache sets it to
                /// null, and GetCurrentDragPositionOrTrackingPoint creates a new one when needed.
                /// </summary>
                [NonSerialized]
                internal DataCursorDataCache m_dcDataCache;
                /// <summary>
                /// Memoizing point table for the haircross. It is created in Init with this cursor
                /// as owner and reset for each new data point in RenderHaircross.
                /// </summary>
                [NonSerialized]
                internal AxisLabelIndicator m_haircrossAxisIndicator;
                /// <summary>
                /// Color factors for the DirectX 9 specular effect, stored by SetLightingProperties
                /// and passed as the first three of four integers to LoadEffect. They stay 0 until
                /// that method is called.
                /// </summary>
                [NonSerialized]
                int _nEffectColorRedFactor;
                [NonSerialized]
                int _nEffectColorGreenFactor;
                [NonSerialized]
                int _nEffectColorBlueFactor;
                /// <summary>
                /// Indicator width in world units; each axis value triangle spreads half of it to
                /// each side of its apex. The default of 2.5 matches IndicatorWidthProperty.
                /// </summary>
                internal double m_dAxisIndicatorWidth = 2.5;
                /// <summary>
                /// Indicator length. It is a world-unit depth for the axis value triangles and a
                /// screen-space offset for the haircross edge points. The default of 5 matches
                /// IndicatorLengthProperty.
                /// </summary>
                internal double m_dAxisIndicatorLength = 5;
                /// <summary>
                /// Chooses the sign of the length offsets in DefineAxisValueGeometryX, Y and Z.
                /// Together with m_bShowLabels, it also decides whether AxisLabelIndicator applies
                /// an edge offset at all.
                /// </summary>
                internal bool m_bLabelIndicatorInside = true;
                /// <summary>
                /// Holds the last label format string chosen for the X axis, not the value text
                /// itself. AppendAxisLabelValueText falls back to it when the axis major division
                /// magnitude gives a zero, NaN or infinite step.
                /// </summary>
                [NonSerialized]
                string _strCursorTextValueX = "";
                /// <summary>
                /// Last label format string for the Y axis, kept across calls in the same way as
                /// the X field.
                /// </summary>
                [NonSerialized]
                string _strCursorTextValueY = "";
                /// <summary>
                /// Last label format string for the Z axis, kept across calls in the same way as
                /// the X field.
                /// </summary>
                [NonSerialized]
                string _strCursorTextValueZ = "";


                /// <summary>
                /// Creates a cursor with no owner. m_view stays null until InvalidateProperties is
                /// called with a View3D owner, and the indicator built in Init starts without a
                /// view.
                /// </summary>
                public DataCursor3D()
                    : this((IChartNode)null)
                {

                }



                /// <summary>
                /// Creates the cursor under the given owner, then builds its default sub-objects in
                /// Init. Init relies on the base constructor having set m_owner first.
                /// </summary>
                public DataCursor3D(IChartNode owner)
                    : base(owner)
                {
                        Init();
                }

                /// <summary>
                /// Builds the per-cursor objects in a fixed order. The cache and the haircross
                /// indicator come first, then a dotted line style and a sphere tracking point two
                /// units wide on each axis with detail level 20. ApplyDefaultSettings runs last
                /// because it needs both styles to exist.
                /// </summary>
                void Init()
                {
                        m_dcDataCache = new DataCursorDataCache();
                        // AxisLabelIndicator reads its View3D through this cursor's owner, so the
                        // view is set here only when an owner was given and it is a View3D.
                        // Otherwise the view is filled in by the indicator's InvalidateProperties.
                        m_haircrossAxisIndicator = new AxisLabelIndicator(this);

                        // The dot pattern is assigned directly to the field. ApplyDefaultSettings
                        // later hands this same object to LineStyleProperty.
                        m_lineStyle = new LineStyle(this)
                        {
                            m_enumPattern = LinePattern.Dot
                        };

                        // Shape, detail level and size are written to the fields here and copied
                        // into the matching dependency properties by ApplyDefaultSettings, so the
                        // two stay in step.
                        m_trackingPointStyle = new PointStyleBasic3D(this);
                        m_trackingPointStyle.m_shape = PointShape3D.Sphere;
                        m_trackingPointStyle.m_iDetailLevel = 20;

                        double pointSize = 2;
                        m_trackingPointStyle.m_size = new SizeDoubleXYZ(pointSize, pointSize, pointSize);

                        // Must come last because it reads the field values assigned above.
                        ApplyDefaultSettings();
                }



                /// <summary>
                /// Re-resolves m_view from the owner and cascades invalidation to the result node,
                /// the tracking point style and the haircross indicator. Each child's return value
                /// is OR-ed into the base result, so a change anywhere is reported to the caller.
                /// </summary>
                internal override bool InvalidateProperties(IChartNodeInt sender)
                {
                        bool result = base.InvalidateProperties(sender);

                        // Recomputed on every invalidation so that a cursor moved to another owner
                        // picks up the new view. It yields null if the owner is not a View3D.
                        m_view = m_owner as View3D;
                        if (m_results != null)
                        {
                                result |= m_results.InvalidateProperties(this);
                        }
                        if (m_trackingPointStyle != null)
                        {
                                result |= m_trackingPointStyle.InvalidateProperties(this);
                        }
                        if (m_haircrossAxisIndicator != null)
                        {
                                result |= m_haircrossAxisIndicator.InvalidateProperties(this);
                        }

                        return result;
                }

                /// <summary>
                /// Pushes the field values set in Init into their dependency properties with
                /// SetCurrentValue, which changes the effective value without replacing a local
                /// value or binding. Setting TrackingPointStyleProperty and LineStyleProperty from
                /// their null defaults runs their change callbacks, which receive the same objects
                /// the fields already hold.
                /// </summary>
                private void ApplyDefaultSettings()
                {
                        m_lineStyle.ApplyDefaultSettings();

                        m_trackingPointStyle.SetCurrentValue(PointStyleBasic3D.ShapeProperty, m_trackingPointStyle.m_shape);
                        m_trackingPointStyle.SetCurrentValue(PointStyleBasic3D.SizeProperty, m_trackingPointStyle.m_size);
                        m_trackingPointStyle.SetCurrentValue(PointStyleBasic3D.DetailLevelProperty, m_trackingPointStyle.m_iDetailLevel);
                        this.SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);
                        this.SetCurrentValue(LineStyleProperty, m_lineStyle);
                }




                /// <summary>
                /// Frees the cache's resources only when disposing, but drops the reference in
                /// every case; the next GetCurrentDragPositionOrTrackingPoint call then allocates a
                /// fresh cache. The cast to object makes the null test a plain reference comparison
                /// that bypasses any overloaded operator.
                /// </summary>
                internal override void FreeDataCache(bool disposing)
                {
                        if (disposing && (object)m_dcDataCache != null)
                        {
                                m_dcDataCache.FreeResources();
                        }
                        m_dcDataCache = null;
                }

                /// <summary>
                /// Forwards every category to the base class. For the Dispose category only, it
                /// also releases the data cache; other categories keep the cached texts and
                /// triangle data.
                /// </summary>
                internal override void FreeDrawData(DrawDataCategoryD category)
                {
                        base.FreeDrawData(category);

                        if (category == DrawDataCategoryD.Dispose)
                        {
                                FreeDataCache(true);
                        }
                }




                /// <summary>
                /// Returns the color for the axis value triangles, checked by node type in this
                /// order. A 3D series gives its actual position point color and a polygon its
                /// material diffuse color. A mesh model gives its first mesh's diffuse color, or
                /// its wireframe color when it has no meshes but renders a wireframe. Any other
                /// node, a null node, or a mesh with neither yields white.
                /// </summary>
                internal override ColorRD GetPositionPointColor(ChartNode chartNode)
                {
                        ColorRD colorRD = ColorRD.White;

                        SeriesBase3D series3D = chartNode as SeriesBase3D;
                        if (series3D != null)
                        {
                                colorRD = series3D.GetActualPositionPointColor();
                        }
                        else if (chartNode is Polygon3D)
                        {
                                Polygon3D polygon = (Polygon3D)chartNode;
                                colorRD = polygon.m_material.m_diffuseColorUI.ConvertToColorRD();
                        }
                        else if (chartNode is MeshModel)
                        {
                                MeshModel meshModel = (MeshModel)chartNode;

                                // Only the first mesh is consulted, so a model whose meshes have
                                // different colors shows the first mesh's color.
                                if (meshModel.m_meshes != null && meshModel.m_meshes.Length > 0)
                                {
                                        colorRD = meshModel.m_meshes[0].m_diffuseColor;
                                }
                                else if (meshModel.m_bRenderWireframe)
                                {
                                        colorRD = meshModel.m_wireframeColor;
                                }
                        }

                        return colorRD;
                }

                /// <summary>
                /// Returns the zero indicator color by node type. A 3D series or a BarSeries3D
                /// supplies its own; anything else, including null, goes to the base class. Every
                /// branch assigns colorRD, so the Black initializer is never returned.
                /// </summary>
                internal override ColorRD GetZeroIndicatorColor(ChartNode chartNode)
                {
                        ColorRD colorRD = ColorRD.Black;

                        SeriesBase3D series3D = chartNode as SeriesBase3D;
                        if (series3D != null)
                        {
                                colorRD = series3D.GetActualZeroIndicatorColor();
                        }
                        else if (chartNode is BarSeries3D)
                        {
                                BarSeries3D barSeries3D = (BarSeries3D)chartNode;
                                colorRD = barSeries3D.GetActualZeroIndicatorColor();
                        }
                        else
                        {
                                colorRD = base.GetZeroIndicatorColor(chartNode);
                        }

                        return colorRD;
                }



                /// <summary>
                /// Positions the marker from the data point cached in m_dcDataCache, converted to
                /// world units with the picked node's axes. A single point with the style's shape
                /// data, diffuse color and a unit scale is written into TrackingPointDrawData for
                /// RenderCursorTrackingPoint to draw. Nothing is rebuilt while the tracking point
                /// is hidden.
                /// </summary>
                internal override void RenderCursorTrackingPointMarker(IRenderingEngine renderEngine, PointFloat point)
                {
                        if (!m_bShowTrackingPoint)
                        {
                                return;
                        }

                        AxisX3D xAxis;
                        AxisY3D yAxis;
                        AxisZ3D zAxis;
                        // Axes come from the node picked in GetCurrentDragPositionOrTrackingPoint,
                        // so that method must have set m_chartNodeUnderCursor and
                        // m_vectorDataPointUnits first.
                        GetAxes(m_dcDataCache.m_chartNodeUnderCursor, out xAxis, out yAxis, out zAxis);

                        Vector3 vectorPoint = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, m_dcDataCache.m_vectorDataPointUnits);
                        PointShapeData pointShapeData = m_trackingPointStyle.ToPointShapeData();
                        // color1 is overwritten with the material diffuse color so that the marker
                        // color follows the material. The same value is also passed as the
                        // per-point color array.
                        pointShapeData.color1 = m_trackingPointStyle.m_material.m_diffuseColorUI.ConvertToRGBA();
                        renderEngine.MakePointDrawData3D(ref TrackingPointDrawData, new Vector3[] { vectorPoint }, new int[] { pointShapeData.color1 }, null, new Vector3[] { new Vector3(1.0f, 1.0f, 1.0f) }, pointShapeData, false);
                }

                /// <summary>
                /// Sets up the render engine for drawing in the view's 3D space, in this order:
                /// margins, Z-buffering, viewport and clip rectangle from the view, and camera
                /// zoom. Then come 3D preparation with the view's flat-shading flag, the camera's
                /// combined view-projection matrix, anti-aliasing and no face culling. bEnable3D
                /// true turns on lights, blending and lighting for the lit tracking marker; false,
                /// used for the indicators and haircross, leaves them off.
                /// </summary>
                internal void PrepareForUserBasedDraw(IRenderingEngine renderEngine, bool bEnable3D)
                {
                        renderEngine.SetMargins(m_view.m_iMarginLeft, m_view.m_iMarginTop, m_view.m_iMarginRight, m_view.m_iMarginBottom);
                        renderEngine.SetRenderState(RenderState.ZBUFFERTYPE, ZBufferType.Z);
                        renderEngine.SetRenderState(RenderState.ZENABLE, true);

                        RectangleRD viewport = m_view.GetViewportRect;
                        renderEngine.SetViewPort(viewport);
                        renderEngine.SetClipRect(viewport);

                        // Runs before the camera matrix is read a few lines below, so the matrix
                        // handed to the engine is read after zoom has been applied.
                        m_view.ApplyCameraZoom();

                        renderEngine.PrepareFor3D(m_view.m_bUseFlatShading);
                        renderEngine.SetViewAndProjectionMatrix(m_view.m_camera.m_viewAndProjectionMatrix);
                        renderEngine.EnableAntiAlias(true);
                        // With culling off, both faces of the flat indicator triangles and of the
                        // marker are drawn, whatever their vertex winding.
                        renderEngine.SetRenderState(RenderState.CULLMODE, Cull.None);

                        if (bEnable3D)
                        {
                                // Lights are fetched from the view on each call and passed with
                                // the current camera view direction.
                                System.Collections.Generic.List<Light3D> lights = LightningChart.GetLights(m_view);
                                renderEngine.SetLighting(lights, m_view.m_camera.m_viewDirection);
                        }


                        // The polygon drawing limit is turned on for unlit drawing and off for lit
                        // drawing; the flag goes straight through to the chart.
                        m_chart.LimitPolygonDrawingArea(!bEnable3D);

                        renderEngine.SetRenderState(RenderState.ENABLEBLENDING, bEnable3D);
                        renderEngine.SetRenderState(RenderState.BACKCOLOR, ColorRD.Black.Color);
                        renderEngine.SetRenderState(RenderState.USELIGHTING, bEnable3D);

                }


                /// <summary>
                /// Ends each draw that PrepareForUserBasedDraw started by calling InitializeXYDraw.
                /// RenderData, RenderHaircrossOnly and RenderCursorTrackingPoint each pair the two
                /// calls.
                /// </summary>
                internal void DoUserBasedDraw(IRenderingEngine renderEngine)
                {
                        renderEngine.InitializeXYDraw();
                }


                /// <summary>
                /// Adds three tooltip entries for a picked node, one per axis, under a label chosen
                /// by node type. A 3D series supplies its own tooltip text. A polygon uses its Tag
                /// text, then its ToString, then "Polygon n" with its index in the view's polygon
                /// list. A mesh model uses its model file name without extension, then its Tag
                /// text, then "Mesh n"; a model file models/pump.obj gives the label pump. A null
                /// node adds nothing.
                /// </summary>
                internal void AppendTooltipText(ChartNode chartNode)
                {
                        if (chartNode == null)
                        {
                                return;
                        }

                        SeriesBase3D series3D = chartNode as SeriesBase3D;
                        Polygon3D polygon3D = chartNode as Polygon3D;
                        MeshModel meshModel = chartNode as MeshModel;

                        string strLabel = null;
                        if (series3D != null)
                        {
                                strLabel = series3D.GetActualTooltipText();
                        }
                        else if (polygon3D != null)
                        {
                                if (polygon3D.Tag != null)
                                {
                                        strLabel = polygon3D.Tag.ToString();
                                }
                                if (string.IsNullOrEmpty(strLabel))
                                {
                                        strLabel = polygon3D.ToString();
                                        if (string.IsNullOrEmpty(strLabel))
                                        {
                                                // IndexOf gives -1 for a polygon that is not in the
                                                // view's list, producing the label "Polygon -1".
                                                strLabel = string.Format("Polygon {0}", m_view.m_listPolygons.IndexOf(polygon3D));
                                        }
                                }
                        }
                        else if (meshModel != null)
                        {
                                // Path.GetFileNameWithoutExtension returns null for a null file
                                // name, which sends the label on to the Tag and index fallbacks.
                                strLabel = Path.GetFileNameWithoutExtension(meshModel.m_strModelFileName);
                                if (string.IsNullOrEmpty(strLabel))
                                {
                                        if (meshModel.Tag != null)
                                        {
                                                strLabel = meshModel.Tag.ToString();
                                        }
                                        if (string.IsNullOrEmpty(strLabel))
                                        {
                                                strLabel = string.Format("Mesh {0}", m_view.m_listMeshModels.IndexOf(meshModel));
                                        }
                                }
                        }

                        // The axis value texts come from the cache and are refreshed only by
                        // AppendCursorValuesText. That method returns early when labels are hidden
                        // or an axis is missing, so the texts may belong to an earlier position.
                        // For a node of another type the label stays null and is passed on as
                        // null. The same list is cleared and refilled so each call receives just
                        // its own axis text.
                        var tooltipTexts = new List<string>();
                        tooltipTexts.Add(m_dcDataCache.m_strCursorTextValueX);
                        AppendTooltipText(chartNode, strLabel, Localization.TraceX, tooltipTexts);

                        tooltipTexts.Clear();
                        tooltipTexts.Add(m_dcDataCache.m_strCursorTextValueY);
                        AppendTooltipText(chartNode, strLabel, Localization.TraceY, tooltipTexts);

                        tooltipTexts.Clear();
                        tooltipTexts.Add(m_dcDataCache.m_strCursorTextValueZ);
                        AppendTooltipText(chartNode, strLabel, Localization.TraceZ, tooltipTexts);
                }

                /// <summary>
                /// Stores the three integer factors used when the DirectX 9 specular effect is
                /// loaded. LoadSpecularLightingEffect loads only while no effect is current, so
                /// values set after loading do not reach the effect.
                /// </summary>
                internal void SetLightingProperties(int iLightingEffectColorRedFactor, int iLightingEffectColorGreenFactor, int iLightingEffectColorBlueFactor)
                {
                        _nEffectColorRedFactor = iLightingEffectColorRedFactor;
                        _nEffectColorGreenFactor = iLightingEffectColorGreenFactor;
                        _nEffectColorBlueFactor = iLightingEffectColorBlueFactor;
                }

                /// <summary>
                /// Loads the specular effect once and then, on every call, sets its technique and
                /// shader parameters for the current camera and material. The second
                /// CurrentEffectLoaded check skips all parameter setting when loading did not
                /// produce an effect.
                /// </summary>
                void LoadSpecularLightingEffect(IRenderingEngine renderEngine, ColorRD materialSpecularColor)
                {
                        if (!renderEngine.CurrentEffectLoaded())
                        {
                                // The fourth factor is fixed at 0. The first three are red, green
                                // and blue, in the order set by SetLightingProperties.
                                renderEngine.CurrentEffectSet(renderEngine.LoadEffect(EffectFlags.Specular, new int[] { _nEffectColorRedFactor, _nEffectColorGreenFactor, _nEffectColorBlueFactor, 0 }));
                        }
                        if (renderEngine.CurrentEffectLoaded())
                        {
                                renderEngine.CurrentEffectSetTechnique("DirectionalLight");

                                renderEngine.CurrentEffectSetValue("g_mWorldViewProjection", m_view.m_camera.m_viewAndProjectionMatrix);
                                renderEngine.CurrentEffectSetValue("g_vViewDirection", m_view.m_camera.m_viewDirection);
                                // The ambient and diffuse flags are set to 0, and only the
                                // specular material color is supplied on the next line.
                                renderEngine.CurrentEffectSetValue("g_bAmbientLightUsed", 0);
                                renderEngine.CurrentEffectSetValue("g_bDiffuseLightUsed", 0);
                                renderEngine.CurrentEffectSetValue<RawColor4>("g_vMaterialSpecular", materialSpecularColor.ToRawColor4());
                                // The half extents of the view's box are passed negated; for a
                                // view 100 units wide, g_fPolyHalfWidth gets -50.
                                renderEngine.CurrentEffectSetValue("g_fPolyHalfWidth", (float)(-m_view.m_dimensions.m_dWidth / 2));
                                renderEngine.CurrentEffectSetValue("g_fPolyHalfHeight", (float)(-m_view.m_dimensions.m_dHeight / 2));
                                renderEngine.CurrentEffectSetValue("g_fPolyHalfDepth", (float)(-m_view.m_dimensions.m_dDepth / 2));
                                renderEngine.CurrentEffectSetValue("g_bSpecularRectMembershipTestUsed", m_chart.SpecularRectMembershipTestUsed ? 1 : 0);
                                // Reciprocals of the specular rectangle texture size; a 256 by 128
                                // texture gives 1/256 = 0.00390625 and 1/128 = 0.0078125.
                                renderEngine.CurrentEffectSetValue("g_vSpecularRectInvDimensions", new Vector2(1.0f / m_chart.SpecularRectTextureWidth, 1.0f / m_chart.SpecularRectTextureHeight));
                                renderEngine.CurrentEffectSetValue("g_vSurfaceFogSpecularStripProperties", new RawColor4(0, 0, 0, 0));

                                // Parameters are committed before the chart binds its specular
                                // rectangle and texture for this view.
                                renderEngine.CurrentEffectCommitChanges();

                                m_chart.SetSpecularRectAndTexture(m_view);
                        }
                }

                /// <summary>
                /// Draws the marker that RenderCursorTrackingPointMarker built into
                /// TrackingPointDrawData, with lighting enabled. On DirectX 9 the draw is wrapped
                /// in the specular effect's single pass 0. Its Begin and BeginPass calls and its
                /// EndPass and End calls must stay balanced around DrawWithDrawData. Other DirectX
                /// versions draw with only the material set.
                /// </summary>
                internal override void RenderCursorTrackingPoint(IRenderingEngine renderEngine)
                {
                        PrepareForUserBasedDraw(renderEngine, true);

                        // The render material is read once and used both for the effect's specular
                        // color and for SetMaterial.
                        RenderingEngineBase.Material material = m_trackingPointStyle.m_material.RenderMaterial;
                        bool bIsDirectX9 = renderEngine.GetDirectX() == 9;
                        if (bIsDirectX9)
                        {
                                LoadSpecularLightingEffect(renderEngine, material.m_specularColor);

                                renderEngine.CurrentEffectBegin();
                                renderEngine.CurrentEffectBeginPass(0);
                        }

                        renderEngine.SetMaterial(material);
                        renderEngine.DrawWithDrawData(TrackingPointDrawData);
                        if (bIsDirectX9)
                        {
                                renderEngine.CurrentEffectEndPass();
                                renderEngine.CurrentEffectEnd();
                        }

                        DoUserBasedDraw(renderEngine);

                }



                /// <summary>
                /// Picks the data point nearest the mouse and returns its screen position, or
                /// PointFloat.NaN when no candidate yields a point. Candidates are the visible,
                /// cursor-tracking 3D series that implement IDataCursor&lt;PointDouble3D&gt;, plus
                /// all such polygons and mesh models of the view. The winning node and point go
                /// into the cache, which drives the axis texts, triangles and tooltips. When a
                /// point was found, it also drives the haircross, marker and tracking marker
                /// geometry.
                /// </summary>
                internal override PointFloat GetCurrentDragPositionOrTrackingPoint(IRenderingEngine renderEngine, PointFloat point, bool requireDpiScaling)
                {
                        // The cache is recreated here after FreeDataCache has dropped it, so this
                        // method restores it before the render methods read it again.
                        if (m_dcDataCache == null)
                        {
                                m_dcDataCache = new DataCursorDataCache();
                        }

                        // The mouse ray and a synthetic move event with no button are built for
                        // the view's own closest-point detection by line.
                        Ray ray = m_view.TransformMousePositionTo3DViewRay(new Vector2(point.X, point.Y));

                        UserInteractiveDeviceEventArgs eventArgs = new UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton.None
                                                    , UserInteractiveDeviceButtonState.Pressed
                                                    , new CoordXY(point.X, point.Y)
                                                    , 0
                                                    , UserInteractiveDeviceEventType.Moved);

                        System.Collections.Generic.List<SeriesBase3D> allSeries = m_view.GetAll3DSeries();
                        List<SeriesPoint3D> seriesPointList = new List<SeriesPoint3D>();
                        m_view.DetectClosestSeriesPointByLine(allSeries, seriesPointList, (int)point.X, (int)point.Y, ray, eventArgs);

                        List<IDataCursor<PointDouble3D>> positionPointChartNodeList = new List<IDataCursor<PointDouble3D>>();
                        // A series must implement IDataCursor<PointDouble3D> to take part. Others
                        // are skipped whatever their tracking and visibility flags.
                        foreach (var series in allSeries)
                        {
                                IDataCursor<PointDouble3D> positionPointChartNode = series as IDataCursor<PointDouble3D>;
                                if (positionPointChartNode != null && series.m_bEnableCursorTracking && series.m_bVisible)
                                {
                                        positionPointChartNodeList.Add(positionPointChartNode);
                                }
                        }

                        // Null entries in the view's polygon and mesh lists are skipped, along
                        // with hidden or non-tracking ones.
                        foreach (Polygon3D polygon3D in m_view.m_listPolygons)
                        {
                                if (polygon3D == null || !polygon3D.m_bEnableCursorTracking || !polygon3D.m_bVisible)
                                {
                                        continue;
                                }
                                positionPointChartNodeList.Add(polygon3D);
                        }

                        foreach (MeshModel meshModel in m_view.m_listMeshModels)
                        {
                                if (meshModel == null || !meshModel.m_bEnableCursorTracking || !meshModel.m_bVisible)
                                {
                                        continue;
                                }
                                positionPointChartNodeList.Add(meshModel);
                        }

                        // nearestDist and minDepth start at float.MaxValue, so the first candidate
                        // that passes the NaN and distance checks is accepted. minDepth equal to
                        // float.MaxValue marks that nothing has been accepted yet. Clearing the
                        // node under the cursor means a position with no hit leaves it null.
                        float nearestDist = float.MaxValue;
                        PointFloat nearestPoint = PointFloat.NaN;
                        m_dcDataCache.m_chartNodeUnderCursor = null;
                        PointDouble3D nearestDataPoint = PointDouble3D.NaN;

                        // Lists nodes whose nearest point matches the current winner's data point
                        // and distance exactly. Each of them gets its own tooltip entries after
                        // the winner's.
                        List<IDataCursor<PointDouble3D>> aliasingPositionPointChartNodeList = new List<IDataCursor<PointDouble3D>>(10);
                        float minDepth = float.MaxValue;
                        Vector3 direction = m_view.m_camera.m_viewDirection;
                        foreach (var positionPointChartNode in positionPointChartNodeList)
                        {
                                PointFloat pointOnScreen;
                                float dist;
                                // Each candidate reports its nearest data point, that point's
                                // screen position, and its distance to the mouse in whatever units
                                // GetNearestDataPoint uses. A NaN Y means the candidate has no
                                // usable point.
                                PointDouble3D pointDouble3D = positionPointChartNode.GetNearestDataPoint(point, this, out pointOnScreen, out dist);
                                if (double.IsNaN(pointDouble3D.Y))
                                {
                                        continue;
                                }

                                if (dist > nearestDist)
                                {
                                        continue;
                                }

                                // Exact ties in distance and in all three data coordinates count
                                // as the same point drawn by several nodes: the earlier node keeps
                                // the win and the others are listed for tooltips only. Before
                                // anything is accepted, nearestDataPoint is NaN, so this test
                                // cannot match.
                                if (dist == nearestDist && pointDouble3D.X == nearestDataPoint.X && pointDouble3D.Y == nearestDataPoint.Y && pointDouble3D.Z == nearestDataPoint.Z)
                                {
                                        //Point aliasing.
                                        aliasingPositionPointChartNodeList.Add(positionPointChartNode);
                                        continue;
                                }

                                AxisX3D xAxis;
                                AxisY3D yAxis;
                                AxisZ3D zAxis;
                                GetAxes(positionPointChartNode as ChartNode, out xAxis, out yAxis, out zAxis);
                                Vector3 vectorPoint = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, pointDouble3D);

                                // A candidate wins outright when it is the first accepted or is
                                // more than 10 closer than the current best. Within 10, including
                                // an equal distance with a different point, the smaller projection
                                // onto the camera view direction wins. Example: the best is at
                                // distance 30 with depth 5. A candidate at 25 is only 5 closer, so
                                // it needs a depth below 5, while one at 15 is 15 closer and wins
                                // whatever its depth.
                                if (minDepth == float.MaxValue || 10 < nearestDist - dist)
                                {
                                        nearestPoint = pointOnScreen;
                                        nearestDist = dist;
                                        nearestDataPoint = pointDouble3D;
                                        m_dcDataCache.m_chartNodeUnderCursor = positionPointChartNode as ChartNode;
                                        m_dcDataCache.m_vectorDataPointUnits = nearestDataPoint;
                                        // Depth is the dot product of the world-unit point with
                                        // the camera view direction, recorded for later
                                        // tie-breaks.
                                        minDepth = Vector3.Dot(vectorPoint, direction);
                                }
                                else
                                {
                                        float depth = Vector3.Dot(vectorPoint, direction);
                                        if (depth < minDepth)
                                        {
                                                // The aliases of the replaced winner shared its
                                                // point, not this one's, so they are dropped.
                                                aliasingPositionPointChartNodeList.Clear();
                                                nearestPoint = pointOnScreen;
                                                nearestDist = dist;
                                                nearestDataPoint = pointDouble3D;
                                                m_dcDataCache.m_chartNodeUnderCursor = positionPointChartNode as ChartNode;
                                                m_dcDataCache.m_vectorDataPointUnits = nearestDataPoint;
                                                minDepth = depth;
                                        }

                                }
                        }

                        // Runs even when nothing was picked; AppendCursorValuesText and
                        // AppendTooltipText then do nothing because the node is null.
                        AppendCursorValuesText(renderEngine, nearestPoint, nearestDataPoint, m_dcDataCache.m_chartNodeUnderCursor);
                        AppendTooltipText(m_dcDataCache.m_chartNodeUnderCursor);

                        foreach (var positionPointChartNode in aliasingPositionPointChartNodeList)
                        {
                                AppendTooltipText(positionPointChartNode as ChartNode);
                        }

                        // The haircross and markers are rebuilt only for a found point, so after a
                        // miss the draw data of the previous position stays as it was.
                        // RenderHaircross and RenderCursorTrackingPointMarker repeat their
                        // visibility checks inside.
                        if (!float.IsNaN(nearestPoint.X))
                        {
                                if (m_bShowHaircross)
                                {
                                        RenderHaircross(renderEngine, nearestPoint);
                                }
                                if (m_bShowTrackingPoint)
                                {
                                        RenderCursorTrackingPointMarker(renderEngine, nearestPoint);
                                }
                                // RenderCursorTrackingMarker is inherited and runs whenever a
                                // point was found, independent of both flags above.
                                RenderCursorTrackingMarker(renderEngine, nearestPoint);
                        }


                        // Screen position of the chosen point as its node returned it, or NaN when
                        // no candidate had one.
                        return nearestPoint;
                }



                /// <summary>
                /// Rebuilds HaircrossDrawData as lines from the cached data point to the axes. For
                /// each of X, Y and Z it lists four point indices forming two segments. The first
                /// runs from the data point to its projection on the top, bottom, left or right
                /// face of the box, the second from that projection to the edge where the axis
                /// lies. The three switches always add 12 indices in total.
                /// </summary>
                internal override void RenderHaircross(IRenderingEngine renderEngine, PointFloat point)
                {
                        if (!m_bShowHaircross) return;

                        PointDouble3D vectorDataPointUnits = m_dcDataCache.m_vectorDataPointUnits;
                        // Refreshes the indicator's view before it projects points, since the view
                        // can still be null from construction.
                        m_haircrossAxisIndicator.InvalidateProperties(this);



                        // Resets the memoized points and stores the position and length for this
                        // rebuild, so nothing from the previous cursor position is reused.
                        m_haircrossAxisIndicator.DefineIndicatorAxesAndIndicatorsBasedOnPosition(vectorDataPointUnits, m_dAxisIndicatorLength, m_dAxisIndicatorWidth);

                        AxisX3D xAxis;
                        AxisY3D yAxis;
                        AxisZ3D zAxis;
                        GetAxes(m_dcDataCache.m_chartNodeUnderCursor, out xAxis, out yAxis, out zAxis);

                        List<int> lines = new List<int>(12);
                        // The X axis location picks the face and the edge. BottomFront, and any
                        // location not listed, runs through the bottom face to the bottom front
                        // edge.
                        switch (xAxis.m_location)
                        {
                                case AxisXLocation3D.BottomBack:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnBottom);
                                        lines.Add(AxisLabelIndicator.PointOnBottom); lines.Add(AxisLabelIndicator.BottomBackEdge); break;
                                case AxisXLocation3D.TopBack:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnTop);
                                        lines.Add(AxisLabelIndicator.PointOnTop); lines.Add(AxisLabelIndicator.TopBackEdge); break;
                                case AxisXLocation3D.TopFront:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnTop);
                                        lines.Add(AxisLabelIndicator.PointOnTop); lines.Add(AxisLabelIndicator.TopFrontEdge); break;
                                case AxisXLocation3D.BottomFront:
                                default:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnBottom);
                                        lines.Add(AxisLabelIndicator.PointOnBottom); lines.Add(AxisLabelIndicator.BottomFrontEdge); break;
                        }

                        // Y axis lines run sideways to the left or right face, then to the
                        // vertical edge named by the location. FrontLeft is also the default.
                        switch (yAxis.m_location)
                        {
                                case AxisYLocation3D.FrontRight:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnRight);
                                        lines.Add(AxisLabelIndicator.PointOnRight); lines.Add(AxisLabelIndicator.FrontRightEdge); break;
                                case AxisYLocation3D.BackLeft:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnLeft);
                                        lines.Add(AxisLabelIndicator.PointOnLeft); lines.Add(AxisLabelIndicator.BackLeftEdge); break;
                                case AxisYLocation3D.BackRight:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnRight);
                                        lines.Add(AxisLabelIndicator.PointOnRight); lines.Add(AxisLabelIndicator.BackRightEdge); break;
                                case AxisYLocation3D.FrontLeft:
                                default:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnLeft);
                                        lines.Add(AxisLabelIndicator.PointOnLeft); lines.Add(AxisLabelIndicator.FrontLeftEdge); break;
                        }

                        // Z axis lines drop to the top or bottom face, then to the left or right
                        // depth edge. BottomRight is also the default.
                        switch (zAxis.m_location)
                        {
                                case AxisZLocation3D.BottomLeft:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnBottom);
                                        lines.Add(AxisLabelIndicator.PointOnBottom); lines.Add(AxisLabelIndicator.BottomLeftEdge); break;
                                case AxisZLocation3D.TopLeft:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnTop);
                                        lines.Add(AxisLabelIndicator.PointOnTop); lines.Add(AxisLabelIndicator.TopLeftEdge); break;
                                case AxisZLocation3D.TopRight:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnTop);
                                        lines.Add(AxisLabelIndicator.PointOnTop); lines.Add(AxisLabelIndicator.TopRightEdge); break;
                                case AxisZLocation3D.BottomRight:
                                default:
                                        lines.Add(AxisLabelIndicator.DataPoint); lines.Add(AxisLabelIndicator.PointOnBottom);
                                        lines.Add(AxisLabelIndicator.PointOnBottom); lines.Add(AxisLabelIndicator.BottomRightEdge); break;
                        }

                        // DataPoint and each face projection occur more than once in the list.
                        // IndicatorPrimitive2 computes each index only once per reset, so shared
                        // points are projected a single time.
                        Vector3[] values = new Vector3[lines.Count];
                        for (var i = 0; i < lines.Count; i++)
                        {
                                m_haircrossAxisIndicator.IndicatorPrimitive2(lines[i]);
                                values[i] = m_haircrossAxisIndicator.IndicatorPrimitiveData2(lines[i]);
                        }

                        // The values are outputs of TransformWorldHCoordinateToScreen taken from
                        // AxisLabelIndicator. The line style supplies width, pattern, pattern
                        // scale, anti-aliasing and color, while POINT_TO_POINT and LEFT mitering
                        // are fixed here.
                        renderEngine.UpdateLineDrawData3D(ref HaircrossDrawData, values, true, (float)m_lineStyle.m_dWidth, LineOptimization.POINT_TO_POINT, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_colorRD, LineJointMitering.LEFT);
                }


                /// <summary>
                /// Builds a three-vertex triangle marking the data point's X value on the X axis
                /// edge. The apex sits at that X value, with Y and Z at the ends chosen by the axis
                /// location. The other two vertices are offset in world units by half the indicator
                /// width along X on each side and by the indicator length along Z. All three are
                /// then projected to screen. Example with width 2.5, length 5, X at BottomFront and
                /// labels inside: apex (x, yPos, zPos), base vertices at x + 1.25 and x - 1.25,
                /// both at z + 5.
                /// </summary>
                void DefineAxisValueGeometryX(IRenderingEngine renderEngine, PointDouble3D vectorPoint, ChartNode chartNode, ColorRD axisIndicatorColor)
                {
                        AxisX3D xAxis;
                        AxisY3D yAxis;
                        AxisZ3D zAxis;
                        GetAxes(chartNode, out xAxis, out yAxis, out zAxis);

                        // The vertex array is allocated once and reused; each call overwrites its
                        // three entries.
                        if (m_dcDataCache.m__ptTriangleStripXAxisIndicator == null)
                        {
                                m_dcDataCache.m__ptTriangleStripXAxisIndicator = new PointFloat3D[3];
                        }

                        // yPos is the Y minimum, or the maximum when the axis is reversed, and
                        // yPos2 is the other end; the Z pair works the same way. Combined with the
                        // location, they select the box edge on which the axis is drawn.
                        double yPos = yAxis.m_bReversed ? yAxis.m_dMaximum : yAxis.m_dMinimum;
                        double yPos2 = yAxis.m_bReversed ? yAxis.m_dMinimum : yAxis.m_dMaximum;
                        double zPos = zAxis.m_bReversed ? zAxis.m_dMaximum : zAxis.m_dMinimum;
                        double zPos2 = zAxis.m_bReversed ? zAxis.m_dMinimum : zAxis.m_dMaximum;

                        // Front locations offset along +Z when the indicator is inside, back
                        // locations along -Z. In both cases the sign flips when
                        // m_bLabelIndicatorInside is false. A location not listed here leaves the
                        // vertex array as it was.
                        switch (xAxis.m_location)
                        {
                                case AxisXLocation3D.BottomFront:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, vectorPoint.X, yPos, zPos);
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                                                vectorPointind.X += (float)(m_dAxisIndicatorWidth / 2);
                                                vectorPointind.Z += lineIndLength;
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                // Moving by the full width from +half width lands at
                                                // -half width, giving the second base vertex on the
                                                // other side of the apex.
                                                vectorPointind.X -= (float)(m_dAxisIndicatorWidth);
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[2] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                        }
                                        break;
                                case AxisXLocation3D.TopFront:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, vectorPoint.X, yPos2, zPos);
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                                                vectorPointind.X += (float)(m_dAxisIndicatorWidth / 2);
                                                vectorPointind.Z += lineIndLength;
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                vectorPointind.X -= (float)(m_dAxisIndicatorWidth);
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[2] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                        }
                                        break;
                                case AxisXLocation3D.BottomBack:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, vectorPoint.X, yPos, zPos2);
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                                                vectorPointind.X += (float)(m_dAxisIndicatorWidth / 2);
                                                vectorPointind.Z += lineIndLength;
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                vectorPointind.X -= (float)(m_dAxisIndicatorWidth);
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[2] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                        }
                                        break;
                                case AxisXLocation3D.TopBack:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, vectorPoint.X, yPos2, zPos2);
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                                                vectorPointind.X += (float)(m_dAxisIndicatorWidth / 2);
                                                vectorPointind.Z += lineIndLength;
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                vectorPointind.X -= (float)(m_dAxisIndicatorWidth);
                                                m_dcDataCache.m__ptTriangleStripXAxisIndicator[2] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                        }
                                        break;
                        }

                        // Rebuilds the triangle strip draw data in the node's position point
                        // color; RenderData draws it later.
                        renderEngine.MakeTriangleStripDrawData(ref m_dcDataCache.m_drawDataTriangleStripXAxisIndicator, m_dcDataCache.m__ptTriangleStripXAxisIndicator, axisIndicatorColor.Color);
                }

                /// <summary>
                /// Builds the Y value triangle on the vertical axis edge chosen by the Y location.
                /// The apex is at (edge X, data Y, edge Z), and the second vertex moves up by half
                /// the width and along Z by the indicator length in world units. The third vertex
                /// is set directly in screen coordinates: the apex's screen X, the apex's screen Y
                /// minus half the width, and the second vertex's depth. With width 2.5 and an apex
                /// at screen (200, 150), the third vertex is (200, 148.75).
                /// </summary>
                void DefineAxisValueGeometryY(IRenderingEngine renderEngine, PointDouble3D vectorPoint, ChartNode chartNode, ColorRD axisIndicatorColor)
                {
                        AxisX3D xAxis;
                        AxisY3D yAxis;
                        AxisZ3D zAxis;
                        GetAxes(chartNode, out xAxis, out yAxis, out zAxis);


                        if (m_dcDataCache.m__ptTriangleStripYAxisIndicator == null)
                        {
                                m_dcDataCache.m__ptTriangleStripYAxisIndicator = new PointFloat3D[3];
                        }

                        // The X and Z edge values follow the same reversed-axis rule as in
                        // DefineAxisValueGeometryX.
                        double xPos = xAxis.m_bReversed ? xAxis.m_dMaximum : xAxis.m_dMinimum;
                        double xPos2 = xAxis.m_bReversed ? xAxis.m_dMinimum : xAxis.m_dMaximum;
                        double zPos = zAxis.m_bReversed ? zAxis.m_dMaximum : zAxis.m_dMinimum;
                        double zPos2 = zAxis.m_bReversed ? zAxis.m_dMinimum : zAxis.m_dMaximum;



                        // Front locations offset along +Z when inside, back locations along -Z.
                        // FrontLeft also covers any unlisted location, so the array is always
                        // filled.
                        switch (yAxis.m_location)
                        {
                                case AxisYLocation3D.FrontRight:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, xPos2, vectorPoint.Y, zPos);
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                                                vectorPointind.Y += (float)(m_dAxisIndicatorWidth / 2);
                                                vectorPointind.Z += lineIndLength;
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                // The third vertex is assembled field by field
                                                // because it is derived from the two projected
                                                // vertices, not from a world position.
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].X = m_dcDataCache.m__ptTriangleStripYAxisIndicator[0].X;
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].Y = m_dcDataCache.m__ptTriangleStripYAxisIndicator[0].Y - (float)(m_dAxisIndicatorWidth / 2);
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].Z = m_dcDataCache.m__ptTriangleStripYAxisIndicator[1].Z;
                                        }
                                        break;
                                case AxisYLocation3D.BackLeft:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, xPos, vectorPoint.Y, zPos2);
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                                                vectorPointind.Y += (float)(m_dAxisIndicatorWidth / 2);
                                                vectorPointind.Z += lineIndLength;
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].X = m_dcDataCache.m__ptTriangleStripYAxisIndicator[0].X;
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].Y = m_dcDataCache.m__ptTriangleStripYAxisIndicator[0].Y - (float)(m_dAxisIndicatorWidth / 2);
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].Z = m_dcDataCache.m__ptTriangleStripYAxisIndicator[1].Z;
                                        }
                                        break;
                                case AxisYLocation3D.BackRight:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, xPos2, vectorPoint.Y, zPos2);
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                                                vectorPointind.Y += (float)(m_dAxisIndicatorWidth / 2);
                                                vectorPointind.Z += lineIndLength;
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].X = m_dcDataCache.m__ptTriangleStripYAxisIndicator[0].X;
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].Y = m_dcDataCache.m__ptTriangleStripYAxisIndicator[0].Y - (float)(m_dAxisIndicatorWidth / 2);
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].Z = m_dcDataCache.m__ptTriangleStripYAxisIndicator[1].Z;
                                        }
                                        break;
                                case AxisYLocation3D.FrontLeft:
                                default:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, xPos, vectorPoint.Y, zPos);
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                                                vectorPointind.Y += (float)(m_dAxisIndicatorWidth / 2);
                                                vectorPointind.Z += lineIndLength;
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].X = m_dcDataCache.m__ptTriangleStripYAxisIndicator[0].X;
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].Y = m_dcDataCache.m__ptTriangleStripYAxisIndicator[0].Y - (float)(m_dAxisIndicatorWidth / 2);
                                                m_dcDataCache.m__ptTriangleStripYAxisIndicator[2].Z = m_dcDataCache.m__ptTriangleStripYAxisIndicator[1].Z;

                                        }
                                        break;
                        }

                        // Rebuilds the Y triangle draw data in the same color that the X and Z
                        // triangles get.
                        renderEngine.MakeTriangleStripDrawData(ref m_dcDataCache.m_drawDataTriangleStripYAxisIndicator, m_dcDataCache.m__ptTriangleStripYAxisIndicator, axisIndicatorColor.Color);
                }

                /// <summary>
                /// Builds the Z value triangle on the depth edge chosen by the Z location. The apex
                /// is at (edge X, edge Y, data Z). The base vertices are offset in world units by
                /// the indicator length along X and by half the width to each side along Z. Example
                /// with width 2.5, length 5, BottomLeft and labels inside: base vertices at x + 5,
                /// with z - 1.25 and z + 1.25.
                /// </summary>
                void DefineAxisValueGeometryZ(IRenderingEngine renderEngine, PointDouble3D vectorPoint, ChartNode chartNode, ColorRD axisIndicatorColor)
                {
                        AxisX3D xAxis;
                        AxisY3D yAxis;
                        AxisZ3D zAxis;
                        GetAxes(chartNode, out xAxis, out yAxis, out zAxis);

                        if (m_dcDataCache.m__ptTriangleStripZAxisIndicator == null)
                        {
                                m_dcDataCache.m__ptTriangleStripZAxisIndicator = new PointFloat3D[3];
                        }

                        double xPos = xAxis.m_bReversed ? xAxis.m_dMaximum : xAxis.m_dMinimum;
                        double xPos2 = xAxis.m_bReversed ? xAxis.m_dMinimum : xAxis.m_dMaximum;
                        double yPos = yAxis.m_bReversed ? yAxis.m_dMaximum : yAxis.m_dMinimum;
                        double yPos2 = yAxis.m_bReversed ? yAxis.m_dMinimum : yAxis.m_dMaximum;

                        // Left locations offset along +X when inside, right locations along -X.
                        // BottomRight also covers unlisted locations.
                        switch (zAxis.m_location)
                        {
                                case AxisZLocation3D.BottomLeft:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, xPos, yPos, vectorPoint.Z);
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                                                vectorPointind.X += lineIndLength;
                                                // The first base vertex starts half a width below
                                                // the data Z; adding the full width on the next step
                                                // places the second half a width above it.
                                                vectorPointind.Z -= ((float)m_dAxisIndicatorWidth / 2);
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                vectorPointind.Z += (float)m_dAxisIndicatorWidth;
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[2] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                        }
                                        break;
                                case AxisZLocation3D.TopLeft:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, xPos, yPos2, vectorPoint.Z);
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                                                vectorPointind.X += lineIndLength;
                                                vectorPointind.Z -= ((float)m_dAxisIndicatorWidth / 2);
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                vectorPointind.Z += (float)m_dAxisIndicatorWidth;
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[2] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                        }
                                        break;
                                case AxisZLocation3D.TopRight:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, xPos2, yPos2, vectorPoint.Z);
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                                                vectorPointind.X += lineIndLength;
                                                vectorPointind.Z -= ((float)m_dAxisIndicatorWidth / 2);
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                vectorPointind.Z += (float)m_dAxisIndicatorWidth;
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[2] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                        }
                                        break;
                                case AxisZLocation3D.BottomRight:
                                default:
                                        {
                                                Vector3 vectorPointind = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, xPos2, yPos, vectorPoint.Z);
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[0] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                float lineIndLength = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                                                vectorPointind.X += lineIndLength;
                                                vectorPointind.Z -= ((float)m_dAxisIndicatorWidth / 2);
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[1] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                                vectorPointind.Z += (float)m_dAxisIndicatorWidth;
                                                m_dcDataCache.m__ptTriangleStripZAxisIndicator[2] = m_view.TransformWorldHCoordinateToScreen(vectorPointind, _cursorValueTextRelativePosition).ToPointFloat3D();
                                        }
                                        break;
                        }

                        // Rebuilds the Z triangle draw data, which RenderData draws together with
                        // the X and Y triangles.
                        renderEngine.MakeTriangleStripDrawData(ref m_dcDataCache.m_drawDataTriangleStripZAxisIndicator, m_dcDataCache.m__ptTriangleStripZAxisIndicator, axisIndicatorColor.Color);
                }

                /// <summary>
                /// Returns the X, Y and Z axes of a 3D series, polygon or mesh model, checked in
                /// that order. All three are null for a null node or any other type. Each is null
                /// on its own if the node's axis is not of the expected 3D type, because the casts
                /// use as.
                /// </summary>
                private void GetAxes(ChartNode chartNode, out AxisX3D xAxis, out AxisY3D yAxis, out AxisZ3D zAxis)
                {
                        xAxis = null;
                        yAxis = null;
                        zAxis = null;

                        SeriesBase3D series3D = chartNode as SeriesBase3D;
                        if (series3D != null)
                        {
                                xAxis = series3D.m_axisX as AxisX3D;
                                yAxis = series3D.m_axisY as AxisY3D;
                                zAxis = series3D.m_axisZ as AxisZ3D;
                        }
                        else
                        {
                                Polygon3D polygon3D = chartNode as Polygon3D;
                                if (polygon3D != null)
                                {
                                        xAxis = polygon3D.m_axisX as AxisX3D;
                                        yAxis = polygon3D.m_axisY as AxisY3D;
                                        zAxis = polygon3D.m_axisZ as AxisZ3D;
                                }
                                else
                                {
                                        MeshModel meshModel = chartNode as MeshModel;
                                        if (meshModel != null)
                                        {
                                                xAxis = meshModel.m_axisX as AxisX3D;
                                                yAxis = meshModel.m_axisY as AxisY3D;
                                                zAxis = meshModel.m_axisZ as AxisZ3D;
                                        }
                                }
                        }
                }

                /// <summary>
                /// Formats one axis value for the cursor label and measures it with the cursor
                /// font. The format starts from m_labelCount. With automatic label formatting, the
                /// axis derives a format from a step of one hundredth of its major division
                /// magnitude, so 10 gives 0.1. A zero, NaN or infinite step reuses the format kept
                /// from the previous call. Without automatic formatting, the axis's own label
                /// format is used, and the chosen format is written back for the next call.
                /// </summary>
                private void AppendAxisLabelValueText(IRenderingEngine renderEngine, float posX, Axis3DBase axis, double value, ref string strPrevValueFormat, ref string strNewValueText, ref RectangleRD textRectangle)
                {
                        string strCursorText = m_labelCount;
                        double dLabelStep = axis.m_dMajorDivMagnitude / 100;

                        if (axis.m_bAutoFormatLabels)
                        {
                                if (dLabelStep == 0 || double.IsNaN(dLabelStep) || double.IsInfinity(dLabelStep))
                                {
                                        //Keep previous value
                                        strCursorText = strPrevValueFormat;
                                }
                                else
                                {
                                        double dummyStep = 0;
                                        // Only the format string is kept from GetLabelFormat; the
                                        // step it returns is discarded.
                                        axis.GetLabelFormat(dLabelStep, ref strCursorText, ref dummyStep, axis.m_dMinimum);
                                }
                        }
                        else
                        {
                                strCursorText = axis.m_strLabelsFormat;
                        }

                        strPrevValueFormat = strCursorText;
                        // The same format is passed as both format arguments of FormatAxisValue.
                        strNewValueText = axis.FormatAxisValue(value, strCursorText, strCursorText, true);

                        textRectangle = renderEngine.MeasureString(strNewValueText, m_font);
                }
                /// <summary>
                /// Refreshes the per-axis label texts and text rectangles, then rebuilds the three
                /// axis value triangles in the node's position point color. Nothing changes when
                /// labels are hidden, the node is not a 3D series, polygon or mesh model, or any of
                /// its three axes is missing. In those cases the cached texts and triangles from an
                /// earlier position remain.
                /// </summary>
                private void AppendCursorValuesText(IRenderingEngine renderEngine, PointFloat point, PointDouble3D vectorPointOnChart, ChartNode chartNode)
                {
                        SeriesBase3D series3D = chartNode as SeriesBase3D;
                        Polygon3D polygon3D = chartNode as Polygon3D;
                        MeshModel meshModel = chartNode as MeshModel;

                        // && binds tighter than ||, so this returns when labels are hidden or when
                        // the node is none of the three types, including null.
                        if (!m_bShowLabels || series3D == null && polygon3D == null && meshModel == null)
                        {
                                return;
                        }

                        AxisX3D xAxis;
                        AxisY3D yAxis;
                        AxisZ3D zAxis;
                        GetAxes(chartNode, out xAxis, out yAxis, out zAxis);

                        if (xAxis == null || yAxis == null || zAxis == null)
                        {
                                return;
                        }

                        // Each axis keeps its own previous-format field and its own cache text and
                        // rectangle. The screen X coordinate is passed for all three axes.
                        AppendAxisLabelValueText(renderEngine, point.X, xAxis, vectorPointOnChart.X, ref _strCursorTextValueX, ref m_dcDataCache.m_strCursorTextValueX, ref m_dcDataCache.m_rectTextValueRectX);
                        AppendAxisLabelValueText(renderEngine, point.X, yAxis, vectorPointOnChart.Y, ref _strCursorTextValueY, ref m_dcDataCache.m_strCursorTextValueY, ref m_dcDataCache.m_rectTextValueRectY);
                        AppendAxisLabelValueText(renderEngine, point.X, zAxis, vectorPointOnChart.Z, ref _strCursorTextValueZ, ref m_dcDataCache.m_strCursorTextValueZ, ref m_dcDataCache.m_rectTextValueRectZ);



                        //Calculate 3D indicator values (X, Y, Z)
                        ColorRD axisIndicatorColor = GetPositionPointColor(chartNode);
                        // Each Define method resolves the axes again from the same node, and all
                        // three build from the same data point.
                        DefineAxisValueGeometryX(renderEngine, vectorPointOnChart, chartNode, axisIndicatorColor);
                        DefineAxisValueGeometryY(renderEngine, vectorPointOnChart, chartNode, axisIndicatorColor);
                        DefineAxisValueGeometryZ(renderEngine, vectorPointOnChart, chartNode, axisIndicatorColor);
                }

                /// <summary>
                /// Draws the three cached axis value triangles without lighting or blending. Their
                /// draw data is rebuilt only by AppendCursorValuesText, so this shows the most
                /// recent position for which labels were produced.
                /// </summary>
                internal override void RenderData(IRenderingEngine renderEngine)
                {
                        PrepareForUserBasedDraw(renderEngine, false);

                        renderEngine.DrawWithDrawData(m_dcDataCache.m_drawDataTriangleStripXAxisIndicator);
                        renderEngine.DrawWithDrawData(m_dcDataCache.m_drawDataTriangleStripYAxisIndicator);
                        renderEngine.DrawWithDrawData(m_dcDataCache.m_drawDataTriangleStripZAxisIndicator);

                        DoUserBasedDraw(renderEngine);
                }



                /// <summary>
                /// Draws the haircross lines last built by RenderHaircross with the unlit 3D setup,
                /// without rebuilding them.
                /// </summary>
                internal override void RenderHaircrossOnly(IRenderingEngine renderEngine)
                {

                        PrepareForUserBasedDraw(renderEngine, false);

                        renderEngine.DrawWithDrawData(HaircrossDrawData);

                        DoUserBasedDraw(renderEngine);
                }

                /// <summary>
                /// Disposes the line style only when disposing, clears the field in every case,
                /// then lets the base class finish.
                /// </summary>
                protected override void Dispose(bool disposing)
                {
                        if (disposing && m_lineStyle != null) m_lineStyle.Dispose();
                        m_lineStyle = null;
                        base.Dispose(disposing);

                }

                /// <summary>
                /// Disposing the line style makes the haircross lines built from it stale, so their
                /// draw data is freed and nulled. The null reference is what UpdateLineDrawData3D
                /// receives on the next RenderHaircross. The notification then continues to the
                /// base class with this cursor as sender.
                /// </summary>
                internal override void OnChildNodeDisposing(object sender, object e, uint descendantLevel, string descendantNodePath)
                {
                        if (e == m_lineStyle)
                        {
                                ExtensionsClass.FreeDrawData(HaircrossDrawData);
                                HaircrossDrawData = null;
                        }

                        base.OnChildNodeDisposing(this, e, descendantLevel, descendantNodePath);
                }


				/// <summary>
				/// Returns an empty string, so the cursor contributes no text wherever its string
				/// form is used.
				/// </summary>
				public override string ToString()
				{
					return "";
				}



                #region Dependency Properties

                /// <summary>Axis value indicator length. This is a dependency property.</summary>
                [Description("Axis value indicator length. This is a dependency property.")]
                public double IndicatorLength
                {
                        // Backed by IndicatorLengthProperty; the change callback copies the value
                        // into m_dAxisIndicatorLength.
                        get { return (double)GetValue(IndicatorLengthProperty); }
                        set { SetValue(IndicatorLengthProperty, value); }
                }

                /// <summary>Axis value indicator width. This is a dependency property.</summary>
                [Description("Axis value indicator width. This is a dependency property.")]
                public double IndicatorWidth
                {
                        // Backed by IndicatorWidthProperty; the change callback copies the value
                        // into m_dAxisIndicatorWidth.
                        get { return (double)GetValue(IndicatorWidthProperty); }
                        set { SetValue(IndicatorWidthProperty, value); }
                }

                /// <summary>Track series following its line. Applicable to LineSeries. This is a dependency property.</summary>
                [Description("Track series following its line. Applicable to LineSeries. This is a dependency property.")]
                public bool TrackSeries
                {
                        // Stored in m_bTrackSeries through TrackSeries_PropertyChanged.
                        get { return (bool)GetValue(TrackSeriesProperty); }
                        set { SetValue(TrackSeriesProperty, value); }
                }

                /// <summary>Pixel tolerance for series line tracking. This is a dependency property.</summary>
                [Description("Pixel tolerance for series line tracking. This is a dependency property.")]
                public double TrackSeriesPixelTolerance
                {
                        // Stored in m_dPixelToleranceForTracking through its change callback; the
                        // registered default is 20.
                        get { return (double)GetValue(TrackSeriesPixelToleranceProperty); }
                        set { SetValue(TrackSeriesPixelToleranceProperty, value); }
                }

                /// <summary>
                /// Copies the new length into the field and raises NodePropertyChanged only when
                /// SetMemberValue reports a change.
                /// </summary>
                internal static void IndicatorLength_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                        DataCursor3D dataCursor3D = (DataCursor3D)d;
                        if (SetMemberValue(ref dataCursor3D.m_dAxisIndicatorLength, (double)e.NewValue))
                        {
                                dataCursor3D.NodePropertyChanged(0u, null);
                        }
                }
                /// <summary>
                /// Same pattern for the width: the field is updated and a notification is raised
                /// only on a change.
                /// </summary>
                internal static void IndicatorWidth_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                        DataCursor3D dataCursor3D = (DataCursor3D)d;
                        if (SetMemberValue(ref dataCursor3D.m_dAxisIndicatorWidth, (double)e.NewValue))
                        {
                                dataCursor3D.NodePropertyChanged(0u, null);
                        }
                }
                /// <summary>
                /// Same pattern for the tracking flag, which is held in a field of the base cursor.
                /// </summary>
                internal static void TrackSeries_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                        DataCursor3D dataCursor3D = (DataCursor3D)d;
                        if (SetMemberValue(ref dataCursor3D.m_bTrackSeries, (bool)e.NewValue))
                        {
                                dataCursor3D.NodePropertyChanged(0u, null);
                        }
                }
                /// <summary>
                /// Same pattern for the pixel tolerance, also held in a field of the base cursor.
                /// </summary>
                internal static void TrackSeriesPixelTolerance_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                        DataCursor3D dataCursor3D = (DataCursor3D)d;
                        if (SetMemberValue(ref dataCursor3D.m_dPixelToleranceForTracking, (double)e.NewValue))
                        {
                                dataCursor3D.NodePropertyChanged(0u, null);
                        }
                }


                /// <summary>
                /// Stores the new style object, which may be null, and notifies only on a change.
                /// When ApplyDefaultSettings sets it, the callback receives the object already in
                /// the field.
                /// </summary>
                internal static void TrackingPointStyle_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                        DataCursor3D dataCursor3D = (DataCursor3D)d;
                        if (SetMemberValue(ref dataCursor3D.m_trackingPointStyle, (PointStyleBasic3D)e.NewValue))
                        {
                                dataCursor3D.NodePropertyChanged(0u, null);
                        }
                }


                /// <summary>Gets and sets line style. This is a dependency property.</summary>
                [Description("Gets and sets line style. This is a dependency property.")]
                public LineStyle LineStyle
                {
                        // Backed by LineStyleProperty; LineStyle_PropertyChanged keeps m_lineStyle
                        // in step with it.
                        get { return (LineStyle)GetValue(LineStyleProperty); }
                        set { SetValue(LineStyleProperty, value); }
                }

                /// <summary>
                /// Assigns the new line style unless it is the same instance already held. A null
                /// new value is stored too; because the early return needs a non-null current
                /// style, changing from null to null still notifies.
                /// </summary>
                internal static void LineStyle_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                        DataCursor3D cursor = (DataCursor3D)d;

                        LineStyle lineStyle = (LineStyle)e.NewValue;
                        if (cursor.m_lineStyle != null && cursor.m_lineStyle == lineStyle)
                        {
                                return;
                        }

                        cursor.m_lineStyle = lineStyle;

                        cursor.NodePropertyChanged(0u, null);
                }

                #region DependencyProperty Declarations

                /// <summary>Axis value indicator length. This is a dependency property.</summary>
                public static readonly DependencyProperty IndicatorLengthProperty = NodeProperty<double, DataCursor3D>("IndicatorLength", 5.0, IndicatorLength_PropertyChanged);
                /// <summary>Axis value indicator width. This is a dependency property.</summary>
                public static readonly DependencyProperty IndicatorWidthProperty = NodeProperty<double, DataCursor3D>("IndicatorWidth", 2.5, IndicatorWidth_PropertyChanged);
                /// <summary>Track series following its line. Applicable to LineSeries. This is a dependency property.</summary>
                public static readonly DependencyProperty TrackSeriesProperty = NodeProperty<bool, DataCursor3D>("TrackSeries", true, TrackSeries_PropertyChanged);
                /// <summary>Pixel tolerance for series line tracking. This is a dependency property.</summary>
                public static readonly DependencyProperty TrackSeriesPixelToleranceProperty = NodeProperty<double, DataCursor3D>("TrackSeriesPixelTolerance", 20.0, TrackSeriesPixelTolerance_PropertyChanged);
                /// <summary>
                /// Default null; Init supplies the sphere style through ApplyDefaultSettings.
                /// </summary>
                public static readonly DependencyProperty TrackingPointStyleProperty = NodeProperty<PointStyleBasic3D, DataCursor3D>("TrackingPointStyle", null, TrackingPointStyle_PropertyChanged);
                /// <summary>
                /// Default null; Init supplies the dotted style through ApplyDefaultSettings.
                /// </summary>
                public static readonly DependencyProperty LineStyleProperty = NodeProperty<LineStyle, DataCursor>("LineStyle", null, LineStyle_PropertyChanged);

                #endregion

                #endregion

                /// <summary>
                /// Table of 19 indexed screen points for the haircross: the data point, its
                /// projections onto the six faces of the axis box, and points on twelve box edges.
                /// Each point is computed on its first request after
                /// DefineIndicatorAxesAndIndicatorsBasedOnPosition and then served from m_points
                /// until the next reset.
                /// </summary>
                internal class AxisLabelIndicator : ChartNode
                {
                        /// <summary>
                        /// The constants index m_points and m_pointDefined. Their values run from 0
                        /// to 18 with no gaps, matching the array size of 19 set in the
                        /// constructor.
                        /// </summary>
                        internal const int DataPoint = 0;
                        internal const int PointOnTop = 1;
                        internal const int PointOnBottom = 2;
                        internal const int PointOnFront = 3;
                        internal const int PointOnBack = 4;
                        internal const int PointOnLeft = 5;
                        internal const int PointOnRight = 6;
                        internal const int FrontLeftEdge = 7;
                        internal const int FrontRightEdge = 8;
                        internal const int TopFrontEdge = 9;
                        internal const int BottomFrontEdge = 10;
                        internal const int BackLeftEdge = 11;
                        internal const int BackRightEdge = 12;
                        internal const int TopBackEdge = 13;
                        internal const int BottomBackEdge = 14;
                        internal const int TopLeftEdge = 15;
                        internal const int TopRightEdge = 16;
                        internal const int BottomLeftEdge = 17;
                        internal const int BottomRightEdge = 18;

                        /// <summary>
                        /// Memoized screen points, valid only where m_pointDefined is true.
                        /// </summary>
                        [NonSerialized]
                        internal Vector3[] m_points;
                        /// <summary>
                        /// Per-index flags, all cleared by
                        /// DefineIndicatorAxesAndIndicatorsBasedOnPosition and set by SetPoint.
                        /// </summary>
                        [NonSerialized]
                        internal bool[] m_pointDefined;
                        /// <summary>
                        /// View used to project points, taken from the owning cursor's owner and
                        /// refreshed on every InvalidateProperties.
                        /// </summary>
                        [NonSerialized]
                        private View3D m_view;
                        /// <summary>
                        /// Data point the haircross is built for, in axis values.
                        /// </summary>
                        [NonSerialized]
                        private PointDouble3D m_position;
                        [NonSerialized]
                        private double m_dWidth;
                        /// <summary>
                        /// Length used as the screen-space edge offset in IndicatorPrimitive2.
                        /// </summary>
                        [NonSerialized]
                        private double m_dLength;

                        /// <summary>
                        /// The owner must be a DataCursor3D, because the cast result is
                        /// dereferenced directly. The view can still be null here when the cursor
                        /// itself has no View3D owner yet.
                        /// </summary>
                        public AxisLabelIndicator(IChartNode owner)
                            : base(owner)
                        {
                                m_view = (m_owner as DataCursor3D).m_owner as View3D;
                                int pointCount = 19;
                                m_points = new Vector3[pointCount];
                                m_pointDefined = new bool[pointCount];
                        }

                        internal override bool InvalidateProperties(IChartNodeInt sender)
                        {
                                bool result = base.InvalidateProperties(sender);
                                // Re-reads the view through the owning cursor so that a cursor
                                // attached to a view after construction gets a usable projection.
                                SetView((m_owner as DataCursor3D).m_owner as View3D);
                                return result;
                        }

                        private void SetView(View3D view)
                        {
                                m_view = view;
                        }

                        internal void DefineIndicatorAxesAndIndicatorsBasedOnPosition(PointDouble3D position, double length, double width)
                        {
                                m_position = position;
                                m_dLength = length;
                                m_dWidth = width;
                                for (int i = 0; i < m_pointDefined.Length; i++)
                                {
                                        m_pointDefined[i] = false;
                                }
                        }

                        /// <summary>
                        /// Computes the screen point for one index if it is not already defined.
                        /// Face points replace one coordinate of the data point with an axis range
                        /// end; edge points replace two. An edge point then gets an offset equal to
                        /// the indicator length, but only when labels are shown and the indicator
                        /// is inside; otherwise the offset is 0. The offset is added in screen
                        /// space, along Z for front and back edges and along X for the depth edges.
                        /// </summary>
                        internal void IndicatorPrimitive2(int index)
                        {
                                if (m_pointDefined[index])
                                {
                                        return;
                                }

                                DataCursor3D cursor = m_owner as DataCursor3D;
                                // Example with length 5, indicator inside and labels shown:
                                // FrontLeftEdge gets screen Z + 5, BackLeftEdge Z - 5, TopLeftEdge
                                // X + 5 and TopRightEdge X - 5.
                                double offset = cursor.m_bLabelIndicatorInside && cursor.m_bShowLabels ? m_dLength : 0;

                                AxisX3D xAxis;
                                AxisY3D yAxis;
                                AxisZ3D zAxis;
                                cursor.GetAxes(cursor.m_dcDataCache.m_chartNodeUnderCursor, out xAxis, out yAxis, out zAxis);

                                // Range ends follow the reversed-axis rule of the triangle
                                // builders: the first of each pair is the minimum, or the maximum
                                // on a reversed axis.
                                double xPos = xAxis.m_bReversed ? xAxis.m_dMaximum : xAxis.m_dMinimum;
                                double xPos2 = xAxis.m_bReversed ? xAxis.m_dMinimum : xAxis.m_dMaximum;
                                double yPos = yAxis.m_bReversed ? yAxis.m_dMaximum : yAxis.m_dMinimum;
                                double yPos2 = yAxis.m_bReversed ? yAxis.m_dMinimum : yAxis.m_dMaximum;
                                double zPos = zAxis.m_bReversed ? zAxis.m_dMaximum : zAxis.m_dMinimum;
                                double zPos2 = zAxis.m_bReversed ? zAxis.m_dMinimum : zAxis.m_dMaximum;

                                // Every index from 0 to 18 has a case, so any valid index ends
                                // with a defined point. An index outside that range fails on the
                                // array access above.
                                switch (index)
                                {
                                        case DataPoint:
                                                SetPointFromPosition(index, m_position);
                                                break;
                                        case PointOnTop:
                                                SetPoint(index, m_position.X, yPos2, m_position.Z);
                                                break;
                                        case PointOnBottom:
                                                SetPoint(index, m_position.X, yPos, m_position.Z);
                                                break;
                                        case PointOnFront:
                                                SetPoint(index, m_position.X, m_position.Y, zPos);
                                                break;
                                        case PointOnBack:
                                                SetPoint(index, m_position.X, m_position.Y, zPos2);
                                                break;
                                        case PointOnLeft:
                                                SetPoint(index, xPos, m_position.Y, m_position.Z);
                                                break;
                                        case PointOnRight:
                                                SetPoint(index, xPos2, m_position.Y, m_position.Z);
                                                break;
                                        case FrontLeftEdge:
                                                SetPoint(index, xPos, m_position.Y, zPos, 0, 0, offset);
                                                break;
                                        case FrontRightEdge:
                                                SetPoint(index, xPos2, m_position.Y, zPos, 0, 0, offset);
                                                break;
                                        case TopFrontEdge:
                                                SetPoint(index, m_position.X, yPos2, zPos, 0, 0, offset);
                                                break;
                                        case BottomFrontEdge:
                                                SetPoint(index, m_position.X, yPos, zPos, 0, 0, offset);
                                                break;
                                        case BackLeftEdge:
                                                SetPoint(index, xPos, m_position.Y, zPos2, 0, 0, -offset);
                                                break;
                                        case BackRightEdge:
                                                SetPoint(index, xPos2, m_position.Y, zPos2, 0, 0, -offset);
                                                break;
                                        case TopBackEdge:
                                                SetPoint(index, m_position.X, yPos2, zPos2, 0, 0, -offset);
                                                break;
                                        case BottomBackEdge:
                                                SetPoint(index, m_position.X, yPos, zPos2, 0, 0, -offset);
                                                break;
                                        case TopLeftEdge:
                                                SetPoint(index, xPos, yPos2, m_position.Z, offset, 0, 0);
                                                break;
                                        case TopRightEdge:
                                                SetPoint(index, xPos2, yPos2, m_position.Z, -offset, 0, 0);
                                                break;
                                        case BottomLeftEdge:
                                                SetPoint(index, xPos, yPos, m_position.Z, offset, 0, 0);
                                                break;
                                        case BottomRightEdge:
                                                SetPoint(index, xPos2, yPos, m_position.Z, -offset, 0, 0);
                                                break;
                                }
                        }

                        /// <summary>
                        /// Converts axis values to world units with the picked node's axes and
                        /// projects them to screen. It then adds the offsets in screen coordinates
                        /// and marks the index defined. The axes are looked up again for every
                        /// point.
                        /// </summary>
                        private void SetPoint(int index, double x, double y, double z, double offsetX = 0, double offsetY = 0, double offsetZ = 0)
                        {
                                DataCursor3D cursor = m_owner as DataCursor3D;

                                AxisX3D xAxis;
                                AxisY3D yAxis;
                                AxisZ3D zAxis;
                                cursor.GetAxes(cursor.m_dcDataCache.m_chartNodeUnderCursor, out xAxis, out yAxis, out zAxis);

                                Vector3 point = m_view.UnitsVectorByValues(xAxis, yAxis, zAxis, x, y, z);
                                point = m_view.TransformWorldHCoordinateToScreen(point, cursor._cursorValueTextRelativePosition);
                                point.X += (float)offsetX;
                                point.Y += (float)offsetY;
                                point.Z += (float)offsetZ;
                                m_points[index] = point;
                                m_pointDefined[index] = true;
                        }

                        /// <summary>
                        /// Shorthand for the data point itself with no offset.
                        /// </summary>
                        private void SetPointFromPosition(int index, PointDouble3D position)
                        {
                                SetPoint(index, position.X, position.Y, position.Z, 0, 0, 0);
                        }

                        /// <summary>
                        /// Returns the stored point without checking m_pointDefined.
                        /// IndicatorPrimitive2 must therefore run first for the same index after
                        /// each reset, as it does in RenderHaircross.
                        /// </summary>
                        internal Vector3 IndicatorPrimitiveData2(int index)
                        {
                                return m_points[index];
                        }

                        /// <summary>
                        /// Reports whether the index has been computed since the last reset.
                        /// </summary>
                        internal bool IsPointDefined(int index)
                        {
                                return m_pointDefined[index];
                        }
                }
        }
}
