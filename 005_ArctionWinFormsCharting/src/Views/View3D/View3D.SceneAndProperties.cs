/*
 * Holds the scene, property and legend work of the 3D view, as one part of the partial View3D
 * class. The axis, wall, clip and series-list properties store new values through helper calls or
 * direct assignment; each public property setter then ends with xvryd, and the list setters first
 * attach every non-null item to this view through ylogk. DrawGlScene sets a fixed blend and raster
 * state on the rendering engine held by qqfed, then hands drawing to qqfru, which also receives
 * the frame box and sorting notices. MeasureLegendBox fills an eexfw object with the legend's
 * surface-scale sizes and its item grid. The rest handles releasing fill bitmaps, picking a side
 * wall for rays, and creating, swapping and adjusting the 3D data cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.ExtensionMethods;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.SeriesData;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using SharpDX;
using SdxPlane = SharpDX.Plane;
using SdxRay = SharpDX.Ray;
using SdxVector3 = SharpDX.Vector3;
// ReSharper disable RedundantExplicitArraySize

namespace Arction.WinForms.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Intersects the ray with whichever of the two YZ side walls the test selects, and writes
        /// the hit point to point. The test uses qqfrl.Direction, not the direction of the ray
        /// passed in.
        /// </summary>
        bool IntersectSideWall(ref SdxRay ray, out SdxVector3 point)
        {
            // The left wall plane passes through x = -width/2 and has normal -X, so only the x
            // term of the anchor point fixes the plane. For example, a width of 200 puts it at x =
            // -100, and the depth term has no effect.
            SdxPlane pln = new SdxPlane(new SdxVector3((float)(-m_dimensions.m_dWidth / 2f), 0, (float)(-m_dimensions.m_dDepth / 2f)), new SdxVector3(-1, 0, 0));
            // The value is computed from the negated view-ray direction and the left wall's
            // normal. The next test compares it with π/2.
            double dotProductToFarPlane = eexgn.ympda(-qqfrl.Direction, pln.Normal);
            if (Math.PI / 2 < dotProductToFarPlane) //Obtuse angle between -line and N;
            {
                // Swaps to the right wall: the plane at x = +width/2 with normal +X, which mirrors
                // the left wall across the YZ plane.
                pln = new SdxPlane(new SdxVector3((float)(m_dimensions.m_dWidth / 2f), 0, (float)(-m_dimensions.m_dDepth / 2f)), new SdxVector3(1, 0, 0));
            }
            // SharpDX returns false and no usable point when the ray does not meet the chosen
            // plane, for example when the ray runs parallel to it.
            return pln.Intersects(ref ray, out point);
        }

        /// <summary>
        /// Drops the bitmap and texture references held by axis-title fills, annotation fills,
        /// rectangle fills, surface bitmap fills and mesh-model draw data. Each list and fill is
        /// null-checked before use, so the method can run while parts of the view are still unset.
        /// </summary>
        internal void ReleaseFillBitmaps()
        {
            //remove references to bitmaps that should not be any more in use.
            List<Axis3DBase> axisList = new List<Axis3DBase>();
            // All six axis slots go into the list, even null ones. The loop below skips the null
            // entries, so an unassigned secondary axis causes no error.
            axisList.Add(m_XAxisPrimary3D);
            axisList.Add(m_XAxisSecondary3D);
            axisList.Add(m_YAxisPrimary3D);
            axisList.Add(m_YAxisSecondary3D);
            axisList.Add(m_ZAxisPrimary3D);
            axisList.Add(m_ZAxisSecondary3D);
            foreach (Axis3DBase axis in axisList)
            {
                if (axis != null)
                {
                    if (axis.m_title != null)
                    {
                        if (axis.m_title.m_fill != null)
                        {
                            if (axis.m_title.m_fill.m_bitmapFill != null)
                            {
                                // The bitmap-fill object is released first, and then laajj runs on
                                // its owning fill. The same order is used for annotations below.
                                axis.m_title.m_fill.m_bitmapFill.skukk();
                            }
                            axis.m_title.m_fill.laajj();
                        }
                    }
                }
            }
            if (m_listAnnotations != null)
            {
                foreach (Annotation3D uno in m_listAnnotations)
                {
                    if (uno.m_fill != null)
                    {
                        if (uno.m_fill.m_bitmapFill != null)
                        {
                            uno.m_fill.m_bitmapFill.skukk();
                        }
                        uno.m_fill.laajj();
                    }
                }
            }
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D uno in m_listRectangles)
                {
                    if (uno.m_rectangleFill != null)
                    {
                        // Rectangle fills go through appco on the fill itself, not through a
                        // separate bitmap-fill object as in the title and annotation cases.
                        uno.m_rectangleFill.appco();
                    }
                }
            }
            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D ko in m_listSurfaceGridSeries3D)
                {
                    if (ko.m_bitmapFill != null)
                    {
                        // Surface grid series, and surface mesh series below, keep their bitmap
                        // fill directly on the series and release it with rythw.
                        ko.m_bitmapFill.rythw();
                    }
                }
            }
            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D ko in m_listSurfaceMeshSeries3D)
                {
                    if (ko.m_bitmapFill != null)
                    {
                        ko.m_bitmapFill.rythw();
                    }
                }
            }
            // Mesh-model textures are disposed only when ExtensionsClass.xcxeb(qqfed, false)
            // returns true and the mesh list exists.
            if (ExtensionsClass.xcxeb(qqfed, false) && m_listMeshModels != null)
            {
                foreach (MeshModel uno in m_listMeshModels)
                {
                    if (uno.qqfqa != null)
                    {
                        // Only models whose qqfqa is set have draw data, so models without it are
                        // left alone.
                        uno.qqfqa.DrawData.DisposeTextures();
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the render state and delegates drawing to qqfru. A missing qqfed or rendering
        /// engine makes it return quietly, but a missing qqfru throws.
        /// </summary>
        internal void DrawGlScene()
        {
            if (qqfed == null)
            {
                return;
            }
            if (qqfru == null)
            {
                throw new Exception("Null m_gl_draw_scene.");
            }
            IRenderingEngine m_rd = qqfed.m_rd;
            if (m_rd == null)
            {
                return;
            }
            // Lighting is switched off both here and through the LIGHTING_ENABLED state below, so
            // material colours are drawn unlit.
            m_rd.DisableLights();
            m_rd.SetRenderState(RenderState.CULLING, Cull.CCW);
            // The material qqfsh is applied before drawing, so every primitive qqfru draws in this
            // pass starts from it.
            m_rd.SetMaterial(qqfsh);
            m_rd.EnableAntiAlias(true);
            // Colour and alpha are both blended as src*srcAlpha + dst*(1 - srcAlpha). For example,
            // a source with alpha 0.25 over the background gives 25% source plus 75% background.
            m_rd.SetRenderState(RenderState.BLEND_OPERATION_ALPHA, BlendOperation.ADD);
            m_rd.SetRenderState(RenderState.BLEND_OPERATION_COLOR, BlendOperation.ADD);
            m_rd.SetRenderState(RenderState.BLEND_FUNC_SOURCE_ALPHA, BlendOption.SOURCE_ALPHA);
            m_rd.SetRenderState(RenderState.BLEND_FUNC_SOURCE_COLOR, BlendOption.SOURCE_ALPHA);
            m_rd.SetRenderState(RenderState.BLEND_FUNC_DESTINATION_ALPHA, BlendOption.INV_SRC_ALPHA);
            m_rd.SetRenderState(RenderState.BLEND_FUNC_DESTINATION_COLOR, BlendOption.INV_SRC_ALPHA);
            m_rd.SetRenderState(RenderState.LIGHTING_ENABLED, false);
            // COLOR_BUFFER is set false as the last state before drawing begins.
            m_rd.SetRenderState(RenderState.COLOR_BUFFER, false);
            // khrql(true) and khrql(false) bracket the draw call, so the flag is raised only while
            // wowtj runs. An exception thrown inside wowtj leaves it raised.
            qqfed.khrql(true);
            qqfru.wowtj(m_rd);
            qqfed.khrql(false);
        }

        /// <summary>
        /// Size-change handler. The base view handles the new width and height first, and then five
        /// view-specific steps run in a fixed order. Later steps may depend on state that earlier
        /// ones set, so the order should be kept.
        /// </summary>
        internal override void okttz(int width, int height)
        {
            base.okttz(width, height);
            lqesi();
            okttu(false);
            jlula();
            okttt();
            jlukd();
        }

        #region Properties

        /// <summary>
        /// The frame box used internally. Its private setter keeps m_frameBoxInt and qqfru.mjfkt
        /// pointing at the same object.
        /// </summary>
        internal FrameBox FrameBoxInternal
        {
            get
            {
                return m_frameBoxInt;
            }
            private set
            {
                // Assigning the current reference again is a no-op, so qqfru is not touched.
                if (value == m_frameBoxInt)
                {
                    return;
                }
                m_frameBoxInt = value;
                qqfru.mjfkt = value;
            }
        }
        /// <summary>
        /// X-Axis for 3D, primary.
        /// </summary>
        [Category("Axes 3D")]
        [Description("X-Axis for 3D, primary.")]
        public virtual AxisX3D XAxisPrimary3D
        {
            get
            {
                return m_XAxisPrimary3D;
            }
            set
            {
                // The change is applied through jlujb and not by assigning m_XAxisPrimary3D
                // directly. xvryd then runs with this view as both sender and source. Every axis
                // and wall setter below follows this two-step pattern with its own helper.
                jlujb(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// X-Axis for 3D, secondary.
        /// </summary>
        [Category("Axes 3D")]
        [Description("X-Axis for 3D, secondary.")]
        public virtual AxisX3D XAxisSecondary3D
        {
            get
            {
                return m_XAxisSecondary3D;
            }
            set
            {
                // jlujc applies the secondary X axis in the same way that jlujb applies the
                // primary one.
                jlujc(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Y-Axis for 3D, primary.
        /// </summary>
        [Category("Axes 3D")]
        [Description("Y-Axis for 3D, primary.")]
        public virtual AxisY3D YAxisPrimary3D
        {
            get
            {
                return m_YAxisPrimary3D;
            }
            set
            {
                // jlujd applies the primary Y axis before the change notice.
                jlujd(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Y-Axis for 3D, secondary.
        /// </summary>
        [Category("Axes 3D")]
        [Description("Y-Axis for 3D, secondary.")]
        public virtual AxisY3D YAxisSecondary3D
        {
            get
            {
                return m_YAxisSecondary3D;
            }
            set
            {
                // jluje applies the secondary Y axis before the change notice.
                jluje(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Z-Axis for 3D, primary.
        /// </summary>
        [Category("Axes 3D")]
        [Description("Z-Axis for 3D, primary.")]
        public virtual AxisZ3D ZAxisPrimary3D
        {
            get
            {
                return m_ZAxisPrimary3D;
            }
            set
            {
                // jlujf applies the primary Z axis before the change notice.
                jlujf(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Z-Axis for 3D, secondary.
        /// </summary>
        [Category("Axes 3D")]
        [Description("Z-Axis for 3D, secondary.")]
        public virtual AxisZ3D ZAxisSecondary3D
        {
            get
            {
                return m_ZAxisSecondary3D;
            }
            set
            {
                // jlujg applies the secondary Z axis before the change notice.
                jlujg(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Left wall on 3D view.
        /// </summary>
        [Category("Walls")]
        [Description("Left wall on 3D view.")]
        public WallYZ WallOnLeft
        {
            get
            {
                return m_wallLeft;
            }
            set
            {
                // The left and right walls share the WallYZ type but go through separate helpers
                // (jluji, jlujj), so each slot keeps its own instance.
                jluji(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Right wall on 3D view.
        /// </summary>
        [Category("Walls")]
        [Description("Right wall on 3D view.")]
        public WallYZ WallOnRight
        {
            get
            {
                return m_wallRight;
            }
            set
            {
                // jlujj applies the right wall before the change notice.
                jlujj(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Back wall on 3D view.
        /// </summary>
        [Category("Walls")]
        [Description("Back wall on 3D view.")]
        public WallXY WallOnBack
        {
            get
            {
                return m_wallBack;
            }
            set
            {
                // The back and front walls are WallXY and are applied through jlujk and jlujl.
                jlujk(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Front wall on 3D view.
        /// </summary>
        [Category("Walls")]
        [Description("Front wall on 3D view.")]
        public WallXY WallOnFront
        {
            get
            {
                return m_wallFront;
            }
            set
            {
                // jlujl applies the front wall before the change notice.
                jlujl(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Top wall (ceiling) on 3D view.
        /// </summary>
        [Category("Walls")]
        [Description("Top wall (ceiling) on 3D view.")]
        public WallXZ WallOnTop
        {
            get
            {
                return m_wallTop;
            }
            set
            {
                // The top and bottom walls are WallXZ and are applied through jlujm and jlujn.
                jlujm(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Bottom wall (floor) on 3D view.
        /// </summary>
        [Category("Walls")]
        [Description("Bottom wall (floor) on 3D view.")]
        public WallXZ WallOnBottom
        {
            get
            {
                return m_wallBottom;
            }
            set
            {
                // jlujn applies the floor wall before the change notice.
                jlujn(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Clip series and Mesh model inside space limited axis ranges.
        /// </summary>
        [Description("Clip series and Mesh model inside space limited axis ranges.")]
        [DefaultValue(false)]
        public bool ClipContents
        {
            get
            {
                return m_bClipDrawingOnAxesRange;
            }
            set
            {
                // The flag is stored before jlukf runs, so jlukf reads the new value. xvryd then
                // signals the change.
                m_bClipDrawingOnAxesRange = value;
                jlukf();
                xvryd(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Surface mesh series list.
        /// </summary>
        [Category("ChartSeries3D")]
        [Description("Surface mesh series list.")]
        public List<SurfaceMeshSeries3D> SurfaceMeshSeries3D
        {
            get
            {
                return m_listSurfaceMeshSeries3D;
            }
            set
            {
                // The new list replaces the old one as given, so the caller and the view share the
                // same list object. Later edits made through the caller's reference are not
                // attached through ylogk.
                m_listSurfaceMeshSeries3D = value;
                if (m_listSurfaceMeshSeries3D != null)
                {
                    foreach (SurfaceMeshSeries3D surfaceSeries in m_listSurfaceMeshSeries3D)
                    {
                        if (surfaceSeries != null)
                        {
                            // ylogk(this) links each non-null series to this view. Null entries
                            // stay in the list but are skipped here.
                            surfaceSeries.ylogk(this);
                        }
                    }
                }
                else
                {
                    // A null assignment is replaced by an empty list, so the getter returns
                    // non-null after any set. For example, setting null and then reading Count
                    // gives 0.
                    m_listSurfaceMeshSeries3D = new List<SurfaceMeshSeries3D>();
                }
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Surface grid series list.
        /// </summary>
        [Category("ChartSeries3D")]
        [Description("Surface grid series list.")]
        public List<SurfaceGridSeries3D> SurfaceGridSeries3D
        {
            get
            {
                return m_listSurfaceGridSeries3D;
            }
            set
            {
                // Same handling as the mesh list: the list is kept as given, its non-null entries
                // are attached, and null becomes an empty list.
                m_listSurfaceGridSeries3D = value;
                if (m_listSurfaceGridSeries3D != null)
                {
                    foreach (SurfaceGridSeries3D surfaceSeries in m_listSurfaceGridSeries3D)
                    {
                        if (surfaceSeries != null)
                        {
                            surfaceSeries.ylogk(this);
                        }
                    }
                }
                else
                {
                    m_listSurfaceGridSeries3D = new List<SurfaceGridSeries3D>();
                }
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Waterfall series list.
        /// </summary>
        [Category("ChartSeries3D")]
        [Description("Waterfall series list.")]
        public List<WaterfallSeries3D> WaterfallSeries3D
        {
            get
            {
                return m_listWaterfallSeries3D;
            }
            set
            {
                // Waterfall series are attached through the same ylogk(this) call as the surface
                // series.
                m_listWaterfallSeries3D = value;
                if (m_listWaterfallSeries3D != null)
                {
                    foreach (WaterfallSeries3D waterfallSeries in m_listWaterfallSeries3D)
                    {
                        if (waterfallSeries != null)
                        {
                            waterfallSeries.ylogk(this);
                        }
                    }
                }
                else
                {
                    m_listWaterfallSeries3D = new List<WaterfallSeries3D>();
                }
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// 3D point line series list.
        /// </summary>
        [Category("ChartSeries3D")]
        [Description("3D point line series list.")]
        public List<PointLineSeries3D> PointLineSeries3D
        {
            get
            {
                return m_listPointLineSeries3D;
            }
            set
            {
                // The loop variable is named waterfallSeries, but it iterates point line series.
                m_listPointLineSeries3D = value;
                if (m_listPointLineSeries3D != null)
                {
                    foreach (PointLineSeries3D waterfallSeries in m_listPointLineSeries3D)
                    {
                        if (waterfallSeries != null)
                        {
                            waterfallSeries.ylogk(this);
                        }
                    }
                }
                else
                {
                    m_listPointLineSeries3D = new List<PointLineSeries3D>();
                }
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// 3D bar series list.
        /// </summary>
        [Category("ChartSeries3D")]
        [Description("3D bar series list.")]
        public List<BarSeries3D> BarSeries3D
        {
            get
            {
                return m_listBarSeries3D;
            }
            set
            {
                // Bar series follow the same store, attach and replace-null steps.
                m_listBarSeries3D = value;
                if (m_listBarSeries3D != null)
                {
                    foreach (BarSeries3D barSeries in m_listBarSeries3D)
                    {
                        if (barSeries != null)
                        {
                            barSeries.ylogk(this);
                        }
                    }
                }
                else
                {
                    m_listBarSeries3D = new List<BarSeries3D>();
                }
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Mesh model list.
        /// </summary>
        [Category("ChartSeries3D")]
        [Description("Mesh model list.")]
        public List<MeshModel> MeshModels
        {
            get
            {
                return m_listMeshModels;
            }
            set
            {
                // Mesh models are attached through ylogk in the same way as series.
                // ReleaseFillBitmaps later reads this list for texture disposal.
                m_listMeshModels = value;
                if (m_listMeshModels != null)
                {
                    foreach (MeshModel mesh_model in m_listMeshModels)
                    {
                        if (mesh_model != null)
                        {
                            mesh_model.ylogk(this);
                        }
                    }
                }
                else
                {
                    m_listMeshModels = new List<MeshModel>();
                }
                xvryd(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Rectangle3D list.
        /// </summary>
        [Category("ChartSeries3D")]
        [Description("Rectangle3D list.")]
        public List<Rectangle3D> Rectangles
        {
            get
            {
                return m_listRectangles;
            }
            set
            {
                // Rectangles get the same treatment, which ReleaseFillBitmaps relies on when it
                // walks their fills.
                m_listRectangles = value;
                if (m_listRectangles != null)
                {
                    foreach (Rectangle3D uno in m_listRectangles)
                    {
                        if (uno != null)
                        {
                            uno.ylogk(this);
                        }
                    }
                }
                else
                {
                    m_listRectangles = new List<Rectangle3D>();
                }
                xvryd(this, this, 0u, "");
            }
        }
        /// <summary>
        /// List of 3D annotations.
        /// </summary>
        [Description("List of 3D annotations.")]
        public List<Annotation3D> Annotations
        {
            get
            {
                return m_listAnnotations;
            }
            set
            {
                // Unlike the other list setters, this one passes 0 rather than this as the second
                // argument of xvryd.
                m_listAnnotations = value;
                if (m_listAnnotations != null)
                {
                    foreach (Annotation3D uno in m_listAnnotations)
                    {
                        if (uno != null)
                        {
                            uno.ylogk(this);
                        }
                    }
                }
                else
                {
                    m_listAnnotations = new List<Annotation3D>();
                }
                xvryd(this, 0, 0u, "");
            }
        }
        #endregion

        #region MakeBoxBordersDrawData
        /// <summary>
        /// Create static drawing data which displays (multiple) lines.
        /// </summary>
        public DrawData MakeBoxBordersDrawData(RectFloat3D rect, int color)
        {
            // The int is read as packed ARGB, so the alpha in the top byte carries into the line
            // colour.
            ColorRD colorThis = ColorRD.FromArgb(color);
            // The copy into the fixed array of eight assumes Corners yields at most eight points.
            // Corners i and i+4 must sit opposite each other, and 0..3 and 4..7 must each run
            // around one face in order.
            PointFloat3D[] corners = rect.Corners;
            SdxVector3[] ar = new SdxVector3[8];
            for (int i = 0; i < corners.Length; i++)
            {
                PointFloat3D e = corners[i];
                ar[i] = new SdxVector3(e.X, e.Y, e.Z);
            }
            // Twelve edges as 24 endpoints: 0-1-2-3-0 closes one face, 4-5-6-7-4 closes the
            // opposite face, and pairs (0,4), (1,5), (2,6), (3,7) join them. For a unit cube this
            // gives all 12 edges, each drawn once.
            SdxVector3[] ar2 = new SdxVector3[24]
            {
                ar[0], ar[1],  ar[1], ar[2],  ar[2], ar[3],  ar[3], ar[0],
                ar[4], ar[5],  ar[5], ar[6],  ar[6], ar[7],  ar[7], ar[4],
                ar[0], ar[4],  ar[1], ar[5],  ar[2], ar[6],  ar[3], ar[7]
            };
            // Builds one line draw object for the whole outline with width 1, high optimisation,
            // antialiasing off and normal mitering, using the renderer owned by qqfed.
            return qqfed.m_rd.MakeLineDrawData3D(ar2, true, 1, LineOptimization.HIGH, (LinePattern)(-1), 1, LineAntialias.OFF, colorThis, LineJointMitering.Normal);
        }
        #endregion

        /// <summary>
        /// Passes the sorting-dirty signal to qqfru through nugdp when the scene drawer exists.
        /// With no drawer, the signal is dropped.
        /// </summary>
        protected override void SortingDirty()
        {
            if (qqfru != null)
            {
                qqfru.nugdp();
            }
        }
        /// <summary>
        /// Measures the 3D legend box in two stages: first the surface colour scales, then the
        /// series item grid. Sizes accumulate into fields of msb through ref arguments. The result
        /// is always returned, and is left unmeasured when the owner is not a LightningChart.
        /// </summary>
        internal eexfw MeasureLegendBox(float sizeFactor, LightningChart.onyai renderContext)
        {
            eexfw msb = new eexfw(m_legendBox3D, renderContext, sizeFactor);
            LightningChart legendBoxOwner = qqfec as LightningChart;
            if (legendBoxOwner == null)
            {
                return msb;
            }
            // GetAll3DSeries is read once and reused, both for the qarfa check and for the item
            // loops below.
            var allSeries = GetAll3DSeries();
            foreach (SeriesBase3D series3D in allSeries)
            {
                // qarfa is cleared as soon as any non-surface series is shown in the legend. If
                // only surface series are shown, it keeps the value the eexfw constructor gave it.
                if (!(series3D is SurfaceSeries3DBase) && series3D.m_bShowInLegendBox)
                {
                    msb.qarfa = false;
                    break;
                }
            }
            LegendBox3D theLegend = m_legendBox3D;
            int surfaceColumns = 0;
            int maxRowTitles = 0;
            int titleWidth = 0;
            int titleHeight = 0;
            int categoryRowsCount = 0;
            int scaleRows = 0;
            {
                int surfaceBorders = m_legendBox3D.m_legendBoxSurfaceScale.m_iScaleBorderWidth * 2;
                {
                    bool colorBitmapPresent = false;
                    {
                        var allSurfaceSeries = GetAll3DSurfaceSeries();
                        // Surface scales are measured only when at least one surface series exists
                        // and the scale is visible. For example, two surfaces with a hidden scale
                        // leave qarfg false.
                        msb.qarfg = (0 < allSurfaceSeries.Count && theLegend.m_legendBoxSurfaceScale.m_bVisible) ? true : false;
                        foreach (SurfaceSeries3DBase surface in allSurfaceSeries)
                        {
                            // Only surfaces shown in the legend with qqfpy set take part. qqfpy
                            // also supplies the units title text read below.
                            if (surface.m_bShowInLegendBox && surface.qqfpy != null)
                            {
                                BorderedFilledTitle title = null;
                                ValueRangePalette colorPalette = null;
                                string strUnits = "";
                                // The three surface types hold their own title and palette fields,
                                // so each is read through its concrete type. Units stay empty when
                                // the type has no units title.
                                if (surface is WaterfallSeries3D)
                                {
                                    WaterfallSeries3D data = surface as WaterfallSeries3D;
                                    title = data.m_title;
                                    colorPalette = data.m_palette;
                                    if (data.qqfpy.m_units != null)
                                    {
                                        strUnits = data.qqfpy.m_units.m_strTitleText;
                                    }
                                }
                                else if (surface is SurfaceGridSeries3D)
                                {
                                    SurfaceGridSeries3D data = surface as SurfaceGridSeries3D;
                                    title = data.m_title;
                                    colorPalette = data.m_palette;
                                    if (data.qqfpy.m_units != null)
                                    {
                                        strUnits = data.qqfpy.m_units.m_strTitleText;
                                    }
                                }
                                else if (surface is SurfaceMeshSeries3D)
                                {
                                    SurfaceMeshSeries3D data = surface as SurfaceMeshSeries3D;
                                    title = data.m_title;
                                    colorPalette = data.m_palette;
                                    if (data.qqfpy.m_units != null)
                                    {
                                        strUnits = data.qqfpy.m_units.m_strTitleText;
                                    }
                                }
                                if (msb.qarfg)
                                {
                                    // eexgw.fqrfz adds this surface's scale to the running totals.
                                    // The ref integers carry column counts, title sizes and row
                                    // counts from one surface to the next. The literal 4 is passed
                                    // through unchanged.
                                    eexgw.fqrfz(theLegend, theLegend.m_legendBoxSurfaceScale, msb.qarfa, theLegend.m_layout, 4,
                                        msb.qarec, msb.qared, msb.qaree, surfaceBorders, surface,
                                        colorPalette, title, strUnits, renderContext,
                                        ref msb.qardr, ref msb.qards, ref msb.qardt, ref msb.qardu,
                                        ref surfaceColumns, ref maxRowTitles, ref titleWidth, ref titleHeight, ref categoryRowsCount, ref scaleRows,
                                        ref msb.qardx, ref msb.qardy, ref msb.qardq
                                        );
                                    // Once any palette makes fqrge return true, the OR keeps
                                    // colorBitmapPresent true for the rest of the loop.
                                    colorBitmapPresent |= eexgw.fqrge(colorPalette);
                                }
                                else
                                {
                                    // Without a visible scale, only the tallest title's line count
                                    // is tracked. For example, "Temp\nK" splits into 2 lines and
                                    // raises qardq to 2 if it was lower.
                                    string[] array = title.m_strTitleText.Split('\n');
                                    if (msb.qardq < array.Length)
                                    {
                                        msb.qardq = array.Length;
                                    }
                                }
                            }
                        }
                        if (msb.qarfg) //[surfaces]
                        {
                            // After all surfaces are measured, eexgw.fqrga turns the accumulated
                            // totals into the final scale sizes written to qaref, qareg and qareh.
                            eexgw.fqrga(theLegend, theLegend.m_legendBoxSurfaceScale, msb.qardr, msb.qards, msb.qardt, msb.qardu,
                                surfaceColumns, maxRowTitles, titleWidth, titleHeight, categoryRowsCount, scaleRows,
                                msb.qardx, msb.qardy, colorBitmapPresent, msb.qared, surfaceBorders, renderContext,
                                ref msb.qaref, ref msb.qareg, ref msb.qareh);
                        }
                        if (allSeries.Count > 0) //[series]
                        {
                            // okttw and okttx run before item measurement, and only when jlulm
                            // returns true.
                            if (jlulm())
                            {
                                okttw();
                                okttx();
                            }
                            msb.qardl = 1;
                            // The item row height becomes the largest of its current value, qarej
                            // plus twice qardk, and qardy. For example, qarej 14 and qardk 3 give
                            // at least 20.
                            msb.qardm = Math.Max(msb.qardm, msb.qarej + (msb.qardk * 2));
                            msb.qardm = Math.Max(msb.qardm, msb.qardy);
                            msb.qardo = (int)msb.qardx;
                            float itemWidth = msb.qardx;
                            int itemHeight = 0;
                            int categoryWidth = 0;
                            int markerWidth = 0;
                            int markerHeight = 0;
                            int iTitleRow = 0;
                            // In series-type mode, each of the five series kinds adds one category
                            // header through okttp. The first series of that kind shown in the
                            // legend triggers it, and the break stops further headers. The ref
                            // flag records that the header exists, and iTitleRow can advance.
                            if (theLegend.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                            {
                                if (m_listPointLineSeries3D != null)
                                {
                                    foreach (PointLineSeries3D series in m_listPointLineSeries3D)
                                    {
                                        if (series.m_bShowInLegendBox)
                                        {
                                            ViewBase.okttp(renderContext, theLegend.qqfou, msb, ref msb.qarfc, ref iTitleRow);
                                            break;
                                        }
                                    }
                                }
                                if (m_listBarSeries3D != null)
                                {
                                    foreach (BarSeries3D series in m_listBarSeries3D)
                                    {
                                        if (series.m_bShowInLegendBox)
                                        {
                                            ViewBase.okttp(renderContext, theLegend.qqfot, msb, ref msb.qarer, ref iTitleRow);
                                            break;
                                        }
                                    }
                                }
                                foreach (WaterfallSeries3D series in m_listWaterfallSeries3D)
                                {
                                    if (series.m_bShowInLegendBox)
                                    {
                                        ViewBase.okttp(renderContext, theLegend.qqfos, msb, ref msb.qarfd, ref iTitleRow);
                                        break;
                                    }
                                }
                                foreach (SurfaceGridSeries3D series in m_listSurfaceGridSeries3D)
                                {
                                    if (series.m_bShowInLegendBox)
                                    {
                                        ViewBase.okttp(renderContext, theLegend.qqfov, msb, ref msb.qarfe, ref iTitleRow);
                                        break;
                                    }
                                }
                                foreach (SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D)
                                {
                                    if (series.m_bShowInLegendBox)
                                    {
                                        ViewBase.okttp(renderContext, theLegend.qqfow, msb, ref msb.qarff, ref iTitleRow);
                                        break;
                                    }
                                }
                                // categoryWidth is declared 0 above and is not raised in between,
                                // so the 8-pixel padding applies only if that changes.
                                if (0 < categoryWidth)
                                {
                                    categoryWidth += 8;
                                }
                            }
                            // Row-based layouts count shown items in iTitleRow and measure each
                            // item's width and height through oktto and khrqy.
                            if (theLegend.m_layout == LegendBoxLayout.Vertical || theLegend.m_layout == LegendBoxLayout.HorizontalRowSpan)
                            {
                                foreach (SeriesBase3D series3D in allSeries)
                                {
                                    SeriesTitle3DBase title = null;
                                    if (series3D is SurfaceSeries3DBase)
                                    {
                                        title = (series3D as SurfaceSeries3DBase).m_title;
                                    }
                                    else if (series3D is BarSeries3D)
                                    {
                                        title = (series3D as BarSeries3D).m_title;
                                    }
                                    else if (series3D is PointLineSeries3D)
                                    {
                                        title = (series3D as PointLineSeries3D).m_title;
                                    }
                                    if (series3D.m_bShowInLegendBox)
                                    {
                                        // Each shown series adds one row to the count that okttp
                                        // may already have advanced.
                                        iTitleRow++;
                                        RectangleRD mrect = ViewBase.oktto(renderContext, theLegend, msb, title.m_strTitleText);
                                        // itemWidth is reset to qardx before each khrqy call, so
                                        // after the loop it reflects the last shown item.
                                        itemWidth = (int)msb.qardx;
                                        LightningChart.khrqy(theLegend, renderContext, msb.qarfa, ref itemWidth, ref itemHeight, ref markerWidth, ref markerHeight, ref titleWidth, ref titleHeight, ref categoryRowsCount, ref maxRowTitles, series3D, ref mrect);
                                    }
                                }
                                msb.qardo = Math.Max((int)itemWidth, categoryWidth);
                                msb.qardn = iTitleRow;
                                msb.qardl = 1;
                                // Rows wrap only in HorizontalRowSpan, and only when all items
                                // side by side are wider than dsuza. For example, 7 items of width
                                // 100 against 300 give ceil(700/300) = 3 for qardl.
                                if (msb.qardo * iTitleRow > legendBoxOwner.dsuza && theLegend.m_layout == LegendBoxLayout.HorizontalRowSpan)
                                {
                                    msb.qardl = (int)Math.Ceiling(msb.qardo * iTitleRow / (float)legendBoxOwner.dsuza);
                                    if (msb.qardl > iTitleRow)
                                    {
                                        msb.qardl = iTitleRow;
                                    }
                                    // Continuing the example: qardn becomes floor(7/3) = 2. Since
                                    // 2*3 = 6 < 7, the loop raises qardl to 4, giving 8 slots for
                                    // the 7 items.
                                    msb.qardn = (int)Math.Floor((double)(iTitleRow / (float)msb.qardl));
                                    if (0 < msb.qardn)
                                    {
                                        while ((msb.qardn * msb.qardl) < iTitleRow)
                                        {
                                            msb.qardl++;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Column-based layouts add up item heights instead. Each shown
                                // item takes at least the row height qardm.
                                int newLegendHeightCategory = 0;
                                foreach (SeriesBase3D series3D in allSeries)
                                {
                                    SeriesTitle3DBase title = null;
                                    if (series3D is SurfaceSeries3DBase)
                                    {
                                        title = (series3D as SurfaceSeries3DBase).m_title;
                                    }
                                    else if (series3D is BarSeries3D)
                                    {
                                        title = (series3D as BarSeries3D).m_title;
                                    }
                                    else if (series3D is PointLineSeries3D)
                                    {
                                        title = (series3D as PointLineSeries3D).m_title;
                                    }
                                    if (series3D.m_bShowInLegendBox)
                                    {
                                        RectangleRD mrect = ViewBase.oktto(renderContext, theLegend, msb, title.m_strTitleText);
                                        itemWidth = (int)msb.qardx;
                                        // In this call, categoryRowsCount also fills the argument
                                        // slot that the row-span branch gives maxRowTitles.
                                        LightningChart.khrqy(theLegend, renderContext, msb.qarfa, ref itemWidth, ref itemHeight, ref markerWidth, ref markerHeight, ref titleWidth, ref titleHeight, ref categoryRowsCount, ref categoryRowsCount, series3D, ref mrect);
                                        if (itemHeight < msb.qardm)
                                        {
                                            newLegendHeightCategory += msb.qardm;
                                        }
                                        else
                                        {
                                            newLegendHeightCategory += itemHeight;
                                        }
                                    }
                                }
                                int newLegendHeightSurfaces = 0;
                                // In series-type mode, each kind with a header created above adds
                                // one row height for that header. Point line and bar lists are
                                // null-checked here, while the three surface lists are used
                                // directly.
                                if (theLegend.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                                {
                                    if (m_listPointLineSeries3D != null && m_listPointLineSeries3D.Count > 0 && msb.qarfc)
                                    {
                                        newLegendHeightSurfaces += msb.qardm;
                                    }
                                    if (m_listBarSeries3D != null && m_listBarSeries3D.Count > 0 && msb.qarer)
                                    {
                                        newLegendHeightSurfaces += msb.qardm;
                                    }
                                    if (m_listWaterfallSeries3D.Count > 0 && msb.qarfd)
                                    {
                                        newLegendHeightSurfaces += msb.qardm;
                                    }
                                    if (m_listSurfaceGridSeries3D.Count > 0 && msb.qarfe)
                                    {
                                        newLegendHeightSurfaces += msb.qardm;
                                    }
                                    if (m_listSurfaceMeshSeries3D.Count > 0 && msb.qarff)
                                    {
                                        newLegendHeightSurfaces += msb.qardm;
                                    }
                                }
                                int newLegendHeight = newLegendHeightCategory + newLegendHeightSurfaces;
                                msb.qardo = Math.Max((int)itemWidth, categoryWidth);
                                // With no column wrap, qardl is the number of whole row heights in
                                // the total. For example, 500 / 20 gives 25.
                                msb.qardl = (int)(newLegendHeight / (float)msb.qardm);
                                // Columns wrap only in VerticalColumnSpan, and only when the total
                                // height exceeds dsuyz. For example, 500 against 200 gives
                                // ceil(2.5) = 3 columns for qardn.
                                if (newLegendHeight > legendBoxOwner.dsuyz && theLegend.m_layout == LegendBoxLayout.VerticalColumnSpan)
                                {
                                    msb.qardn = (int)Math.Ceiling(newLegendHeight / (float)legendBoxOwner.dsuyz);
                                    // Continuing the example: qardl = (int)(500 / 3 / 20) = 8.
                                    // Since 3*8 = 24 < 25, the loop raises qardn to 4, giving 32
                                    // slots for the 25 rows.
                                    msb.qardl = (int)(newLegendHeight / (float)msb.qardn / msb.qardm);
                                    if (0 < msb.qardl)
                                    {
                                        while (((msb.qardn * msb.qardl) < newLegendHeight / msb.qardm))
                                        {
                                            msb.qardn++;
                                        }
                                    }
                                }
                            }
                        }
                        // eexgw.fqrgg turns the column count, item width, row count and row
                        // height, together with qardk, into the final legend sizes written to
                        // qardg through qardj.
                        eexgw.fqrgg(legendBoxOwner, theLegend, msb.qardn, msb.qardo, msb.qardl, msb.qardm, out msb.qardg, out msb.qardh, out msb.qardi, out msb.qardj, msb.qardk);
                        return msb;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a fixed type string whatever the view state is.
        /// </summary>
        public override string ToString()
        {
            return "ArctionGl.Views.View3D.View3D";
        }

        /// <summary>
        /// Creates a fresh DataCursor3D bound to this view. The instance it replaces is not
        /// disposed here.
        /// </summary>
        internal override void okttv()
        {
            m_dataCursor = new DataCursor3D(this);
        }

        /// <summary>
        /// Swaps in a new data cursor. The old one is disposed only when it is a different
        /// instance, so passing the current cursor again keeps it alive and just re-runs ylogk.
        /// </summary>
        internal void SetDataCursor(DataCursor3D dataCursor3D)
        {
            if (m_dataCursor != null && m_dataCursor != dataCursor3D)
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = dataCursor3D;
            // Passing null is allowed. It leaves the view with no cursor after disposing the
            // previous one.
            if (m_dataCursor != null)
            {
                m_dataCursor.ylogk(this);
            }
        }

        /// <summary>
        /// Returns the stored cursor as the base DataCursor type, which may be null after
        /// SetDataCursor(null).
        /// </summary>
        internal override Arction.WinForms.Charting.DataCursor.DataCursor oktua()
        {
            return m_dataCursor;
        }

        /// <summary>
        /// Passes the adjust flag to the cursor's vqkyh. When no cursor is set, nothing happens.
        /// </summary>
        void AdjustDataCursor(bool bAdjust)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.vqkyh(bAdjust);
            }
        }
    }
}
