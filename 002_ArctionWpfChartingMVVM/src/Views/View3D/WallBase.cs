/*
 * Builds and maintains the render data for one slab-shaped wall of a 3D chart view: a solid box in
 * the material colour whose inner face is tiled with alternating colour strips, plus major and
 * minor grid lines for up to two crossing axes. CreateDrawData reads the view dimensions and the
 * neighbouring walls' visibility and thickness, places and stretches the slab, asks the
 * overridable CalculateGridPoints for line endpoints, and passes them through CreateWallDrawData,
 * GetStripPositions and the CreateStrips methods before building the line data. The m_bDirty flag
 * is raised by the property callbacks, material notifications, colour setters and deserialization,
 * and is cleared only when a build runs to its end. The bounding box written during the build is
 * what IsRayOver and AddBoundingBoxCorners read. IsHiddenByCamera uses the wall normal to decide
 * whether the camera sits on the wall's outer side, and CreateDrawData uses that answer to decide
 * whether a neighbour's thickness is added.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.Serialization;

using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    #region WallBase

    /// <summary>
    /// Wall base class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Wall base class.")]
    public class WallBase : UserInteractiveObject
    {
        #region vars

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal DrawData m_wallDrawData;
        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal DrawData m_majorGridDrawData1;
        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal DrawData m_minorGridDrawData1;
        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal DrawData m_majorGridDrawData2;
        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal DrawData m_minorGridDrawData2;
        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Vector3 m_position;
        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        internal PointDouble3D m_pnBoxSize;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        protected const float m_cfMajorGridShiftTowardsCamera = 0.5f;
        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        protected const float m_cfMinorGridShiftTowardsCamera = 0.25f;
        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal SharpDX.BoundingBox m_boundingBox;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal bool m_bShiftStrips1;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal bool m_bShiftStrips2;

        #region grids

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        private SharpDX.Ray m_lastRay;

        #endregion

        #region properties

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        internal WallType m_wallType;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        internal Material3D m_material;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        internal bool m_bFullTransparent;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        internal Color m_colorWallGridDim1UI;
        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        internal Color m_colorWallGridDim2UI;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal float m_fLastDistance = float.MaxValue;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal bool m_bDirty = true;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Vector3 m_wallNormal = new SharpDX.Vector3(0, 1, 0);

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        internal bool m_bAutoHide = true;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        internal double m_dThickness = 2;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        internal ryeat m_wallGridStrips = ryeat.cofnu;

        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorGridStrip1 = DefaultColors.srgju.jdoza();
        /// <summary>
        /// Data used internally by the library.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorGridStrip2 = DefaultColors.srgjv.jdoza();

        #endregion

        #endregion

        #region +++++ constructor +++++

        /// <summary>
        /// This constructor is called from derived types.
        /// </summary>
        public WallBase(IChartNode owner, WallType type)
            : base(owner)
        {
            // m_wallType selects the placement, outward normal, inner face and grid axes used
            // everywhere below; it is assigned only in this constructor and read back through
            // GetWallType.
            m_wallType = type;
        }
        /// <summary>
        /// Default parameterless constructor is only reserved for properly working serialization and object designers.
        /// </summary>
        public WallBase()
        {
            // This overload takes no owner and leaves m_wallType at the enum's default value; the
            // float.MaxValue sentinel matches the field initializer and the value OnDeserialized
            // restores.
            m_fLastDistance = float.MaxValue;
        }

        #endregion

        #region +++++ methods +++++

        #region xxx public functions

        /// <summary>
        /// Puts a new wall into its initial state. The default material is created first, so the
        /// MaterialProperty push inside CreateDefaultMaterial meets an m_material that already
        /// equals the new value and OnMaterialChanged returns at once. The UI strip colours are
        /// then derived from the render colours, the interaction flag is pushed to its dependency
        /// property, and the normal is refreshed last.
        /// </summary>
        protected virtual void Construct()
        {
            // A new wall starts opaque; OnFullTransparentChanged keeps this field in step with the
            // FullTransparent property afterwards.
            m_bFullTransparent = false;
            CreateDefaultMaterial();
            
            // The field is cleared before the dependency property is set, so the value pushed on
            // the next line is false.
            m_bUserInteraction = false;
            // The serialized UI colours are derived from the render-side strip colours through
            // jdozb; OnDeserialized rebuilds the render colours from them with jdoza.
            m_colorWallGridDim1UI = m_colorGridStrip1.jdozb();
            m_colorWallGridDim2UI = m_colorGridStrip2.jdozb();
            // SetCurrentValue changes the effective value without replacing a value source such as
            // a binding, so m_bUserInteraction and AllowUserInteractionProperty agree after
            // construction.
            SetCurrentValue(AllowUserInteractionProperty, m_bUserInteraction);

            // If xmhzh is still null at this point the normal keeps its initial (0, 1, 0) until a
            // later UpdateWallNormal call.
            UpdateWallNormal();
        }

        /// <summary>
        /// Refreshes m_wallNormal from m_wallType, but only once xmhzh is set; otherwise the
        /// current normal stays.
        /// </summary>
        private void UpdateWallNormal()
        {
            if (xmhzh != null)
            {
                // GetWallNormal gives the outward unit axis, e.g. Left maps to (-1, 0, 0), and
                // throws ArgumentException for a value outside the six cases.
                m_wallNormal = GetWallNormal(m_wallType);
            }
        }

        /// <summary>
        /// Assigning the field before SetCurrentValue matters: OnMaterialChanged compares the
        /// incoming value with m_material, finds the same object and returns, so SetMaterial is not
        /// re-entered and no second default material is made.
        /// </summary>
        private void CreateDefaultMaterial()
        {
            m_material = new Material3D(this);
            m_material.tjbvj(DefaultColors.srgjt);
            SetCurrentValue(MaterialProperty, m_material);
        }

        /// <summary>
        /// The material is disposed only on the disposing path, but the reference is dropped on
        /// both paths; the base Dispose runs last so the wall's own cleanup happens first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {       
            if (disposing)
            {       
                if (m_material != null)
                {
                    m_material.Dispose();
                }
            }
            m_material = null;
            
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Called after the instance has been deserialized. 
        /// </summary> 
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Fields marked NonSerialized come back with default values, so the distance sentinel,
            // the dirty flag and the initial normal are restored here; m_bDirty = true makes the
            // next CreateDrawData rebuild everything.
            m_fLastDistance = float.MaxValue;
            m_bDirty = true;
            m_wallNormal = new SharpDX.Vector3(0, 1, 0);

            // The render strip colours are NonSerialized while the UI colours are serialized, so
            // the render colours are recreated from the UI colours with jdoza.
            m_colorGridStrip1 = m_colorWallGridDim1UI.jdoza();
            m_colorGridStrip2 = m_colorWallGridDim2UI.jdoza();
            
            // Recomputed after the reset above, so a wall whose xmhzh is already set gets the
            // normal matching its stored m_wallType.
            UpdateWallNormal();
        }

        /// <summary>
        /// A non-null material is passed this wall through yspxo; null falls back to a fresh
        /// default material, so m_material is non-null when this returns, which the strip builders
        /// need because they dereference m_material.xmiig.
        /// </summary>
        private void SetMaterial(Material3D material)
        {
            m_material = material;

            if (m_material != null)
            {
                m_material.yspxo(this);
            }
            else
            {
                CreateDefaultMaterial();
            }
        }

        /// <summary>
        /// Returns the placement fixed at construction, the same value that drives the switch
        /// statements in CreateDrawData and IsHiddenByCamera.
        /// </summary>
        public WallType GetWallType()
        {
            return m_wallType;
        }

        #endregion

        /// <summary>
        /// Releases the five DrawData objects with jdpbv, drops the references and raises m_bDirty
        /// so the next CreateDrawData recreates them; CreateDrawData opens with the same release
        /// sequence.
        /// </summary>
        internal void ClearDrawData()
        {
            m_majorGridDrawData1.jdpbv();
            m_majorGridDrawData2.jdpbv();
            m_minorGridDrawData1.jdpbv();
            m_minorGridDrawData2.jdpbv();
            m_wallDrawData.jdpbv();

            m_majorGridDrawData1 = null;
            m_majorGridDrawData2 = null;
            m_minorGridDrawData1 = null;
            m_minorGridDrawData2 = null;
            m_wallDrawData = null;

            // Raising the flag after dropping the references marks the wall as needing a rebuild
            // even though nothing is drawn now.
            m_bDirty = true;
        }

        /// <summary>
        /// Rebuilds the slab, strip and grid-line data from scratch in a fixed order: release old
        /// data, stop when invisible or without xmhzi, size and place the slab, stretch it over
        /// visible neighbours, compute grid points, build the wall mesh from the unshifted points,
        /// then shift the points and build the line data. The strips depend on the grid points and
        /// the lines depend on the shift, so this order has to be kept.
        /// </summary>
        internal void CreateDrawData()
        {
            try
            {
                // An empty box makes IsRayOver report no hit until CreateWallDrawData writes the
                // real box, which is also the state left behind by the early return below.
                m_boundingBox = new SharpDX.BoundingBox();

                m_majorGridDrawData1.jdpbv();
                m_majorGridDrawData2.jdpbv();
                m_minorGridDrawData1.jdpbv();
                m_minorGridDrawData2.jdpbv();
                m_wallDrawData.jdpbv();

                m_majorGridDrawData1 = null;
                m_majorGridDrawData2 = null;
                m_minorGridDrawData1 = null;
                m_minorGridDrawData2 = null;
                m_wallDrawData = null;

                // With the wall invisible or xmhzi null nothing is rebuilt; the old data was
                // already released above, so nothing stale remains, and m_bDirty keeps its value
                // because the end of the try block is not reached.
                if (!m_bVisible || xmhzi == null)
                {
                    return;
                }

                // The cast result is dereferenced at once, so this path expects xmhzh to hold a
                // View3D.
                View3D view = xmhzh as View3D;
                float ViewWidth = (float)view.m_dimensions.m_dWidth;
                float ViewHeight = (float)view.m_dimensions.m_dHeight;
                float ViewDepth = (float)view.m_dimensions.m_dDepth;

                // These values of 1 stay in effect only when m_wallType matches none of the six
                // cases below.
                float width = 1;
                float height = 1;
                float thickness = 1;

                if (m_bVisible)
                {
                    #region wall related params

                    // Each case sizes the slab along X, Y and Z and centres it just outside the
                    // view box on its side. Example with a 100 x 50 x 80 view and thickness 2:
                    // Front becomes 100 x 50 x 2 at z = -40 - 1 = -41, Bottom 100 x 2 x 80 at y =
                    // -25 - 1 = -26, Left 2 x 50 x 80 at x = -50 - 1 = -51.
                    switch (m_wallType)
                    {
                        case WallType.Front:

                            width = ViewWidth;
                            height = ViewHeight;
                            thickness = (float)m_dThickness;
                            // The half-thickness offset puts the slab's inner face exactly on the
                            // view boundary at z = -depth / 2.
                            m_position = new SharpDX.Vector3(0, 0, -(ViewDepth / 2f) - (thickness / 2f));
                            break;

                        case WallType.Back:

                            width = ViewWidth;
                            height = ViewHeight;
                            thickness = (float)m_dThickness;
                            // Mirror of Front: the inner face lies on z = +depth / 2 and the slab
                            // grows outward toward +Z.
                            m_position = new SharpDX.Vector3(0, 0, (ViewDepth / 2f) + (thickness / 2f));
                            break;

                        case WallType.Left:

                            width = (float)m_dThickness;
                            height = ViewHeight;
                            // For side walls the wall thickness goes into width, and the depth of
                            // the view becomes the slab's Z extent.
                            thickness = ViewDepth;
                            m_position = new SharpDX.Vector3(-(ViewWidth / 2f) - (width / 2f), 0, 0);
                            break;

                        case WallType.Right:
                            width = (float)m_dThickness;
                            height = ViewHeight;
                            thickness = ViewDepth;
                            m_position = new SharpDX.Vector3((ViewWidth / 2f) + (width / 2f), 0, 0);
                            break;

                        case WallType.Top:

                            width = ViewWidth;
                            height = (float)m_dThickness;
                            thickness = ViewDepth;
                            // Top and Bottom put the thickness into height, so the slab spans the
                            // full view width and depth.
                            m_position = new SharpDX.Vector3(0, (ViewHeight / 2f) + (height / 2f), 0);
                            break;

                        case WallType.Bottom:

                            width = ViewWidth;
                            height = (float)m_dThickness;
                            thickness = ViewDepth;
                            m_position = new SharpDX.Vector3(0, -(ViewHeight / 2f) - (height / 2f), 0);
                            break;
                    }
                    #endregion

                    #region wall base

                    // Floor and ceiling slabs are stretched in Z over the front and back walls and
                    // in X over the left and right walls, but only over a neighbour that is
                    // visible and not hidden by the camera, so the box corners close. Example with
                    // depth 80, front thickness 2 shown and back hidden: fromZ = -40 - 2 = -42,
                    // toZ = 40, thickness 82, centre Z = -1.
                    if (m_wallType == WallType.Bottom
                        || m_wallType == WallType.Top)
                    {
                        float fromZ = -thickness / 2f;
                        float toZ = thickness / 2f;

                        float fromX = -width / 2f;
                        float toX = width / 2f;

                        // A neighbour counts only when it exists, is visible and IsHiddenByCamera
                        // reports it as not hidden for the camera position in view.m_camera.xmijf.
                        if (view.m_wallFront != null
                            && view.m_wallFront.m_bVisible                            
                            && !view.m_wallFront.IsHiddenByCamera(view.m_camera.xmijf))
                        {
                            fromZ -= (float)view.m_wallFront.m_dThickness;
                        }
                        if (view.m_wallBack != null
                            && view.m_wallBack.m_bVisible
                            && !view.m_wallBack.IsHiddenByCamera(view.m_camera.xmijf))
                        {
                            toZ += (float)view.m_wallBack.m_dThickness;
                        }

                        // Size and centre are recomputed from the stretched extents, so the slab's
                        // centre moves to (fromZ + toZ) / 2 when only one side was stretched.
                        thickness = toZ - fromZ;
                        m_position.Z = (toZ + fromZ) / 2f;

                        if (view.m_wallLeft != null
                            && view.m_wallLeft.m_bVisible
                            && !view.m_wallLeft.IsHiddenByCamera(view.m_camera.xmijf))
                        {
                            fromX -= (float)view.m_wallLeft.m_dThickness;
                        }
                        if (view.m_wallRight != null
                            && view.m_wallRight.m_bVisible
                            && !view.m_wallRight.IsHiddenByCamera(view.m_camera.xmijf))
                        {
                            toX += (float)view.m_wallRight.m_dThickness;
                        }

                        width = toX - fromX;
                        // Same re-centring in X; with left thickness 3 and right hidden on a width
                        // of 100 the slab spans -53 to 50, width 103, centre X = -1.5.
                        m_position.X = (toX + fromX) / 2f;
                    }
                    // Front and back slabs are stretched only in X, over visible left and right
                    // walls; left and right slabs are not stretched in this method, so they keep
                    // the bare view height and depth.
                    if (m_wallType == WallType.Front
                        || m_wallType == WallType.Back)
                    {
                        float fromX = -width / 2f;
                        float toX = width / 2f;

                        if (view.m_wallLeft != null
                            && view.m_wallLeft.m_bVisible
                            && !view.m_wallLeft.IsHiddenByCamera(view.m_camera.xmijf))
                        {
                            fromX -= (float)view.m_wallLeft.m_dThickness;
                        }
                        if (view.m_wallRight != null
                            && view.m_wallRight.m_bVisible
                            && !view.m_wallRight.IsHiddenByCamera(view.m_camera.xmijf))
                        {
                            toX += (float)view.m_wallRight.m_dThickness;
                        }

                        width = toX - fromX;
                        m_position.X = (toX + fromX) / 2f;
                    }

                    #endregion

                    #region generate wall

                    //store for hit testing etc to use
                    m_pnBoxSize = new PointDouble3D(width, height, thickness);

                    // CalculateGridPoints fills index arrays that map drawn custom ticks to their
                    // list positions, plus endpoint pairs for the major and minor lines of each
                    // direction; the base version returns all nulls, which yields no grid lines
                    // and a single undivided strip.
                    int[] aCatDimIndex1;
                    int[] aCatDimIndex2;

                    SharpDX.Vector3[] vecAxisMajorXYZ;
                    SharpDX.Vector3[] vecAxisMinorXYZ;
                    SharpDX.Vector3[] vecAxisMajorZYX;
                    SharpDX.Vector3[] vecAxisMinorZYX;

                    //XYZ dimensions for major and minor grid points
                    CalculateGridPoints(out aCatDimIndex1, out aCatDimIndex2, out vecAxisMajorXYZ, out vecAxisMinorXYZ, out vecAxisMajorZYX, out vecAxisMinorZYX);

                    // Built before the arrays are shifted below, so the strip boundaries use the
                    // unshifted grid positions; this call also writes m_boundingBox, which is why
                    // the box is valid only after this line.
                    m_wallDrawData = CreateWallDrawData(width, height, thickness, m_position, m_material.xmiig.m_diffuseColor, vecAxisMajorXYZ, vecAxisMajorZYX);

                    // Axis 1 goes with the XYZ arrays and aCatDimIndex1, axis 2 with the ZYX
                    // arrays and aCatDimIndex2; either may be null when the wall subtype or its
                    // grid axis setting selects no axis.
                    Axis3DBase axisCross1 = GetGridAxis1();
                    Axis3DBase axisCross2 = GetGridAxis2();

                    if (axisCross1 != null)
                    {
                        if (axisCross1.m_bVisible)
                        {
                            // Major lines need the axis visible, its major grid visible and point
                            // data present; a null point array from CalculateGridPoints silently
                            // skips the lines.
                            if (axisCross1.m_majorGrid != null
                                && axisCross1.m_majorGrid.m_bVisible
                                && vecAxisMajorXYZ != null)
                            {
                                //Shift grid points towards the camera (avoid overlydraping)
                                vecAxisMajorXYZ = view.krkfg(vecAxisMajorXYZ, m_cfMajorGridShiftTowardsCamera);

                                // With custom ticks only the endpoint pairs of grid-style ticks
                                // inside the axis range are drawn, each endpoint with its tick's
                                // own colour; the point filter and the colour list are built from
                                // separate calls and must yield the same count and order.
                                if (axisCross1.m_bCustomTicksEnabled)
                                {
                                    m_majorGridDrawData1 = xmhzi.m_rd.MakeLineDrawData3D(
                                        GetCustomTickGridPoints(
                                            axisCross1,
                                            vecAxisMajorXYZ, 
                                            aCatDimIndex1),                                                
                                        true,
                                        1,
                                        LineOptimization.None,
                                        axisCross1.m_majorGrid.m_enumPattern,
                                        axisCross1.m_majorGrid.m_iPatternScale,
                                        LineAntialias.FullSceneAntialias,
                                        GetCustomTickGridColors(axisCross1),
                                        LineJointMitering.Mitered);
                                }
                                else
                                {
                                    // Without custom ticks every pair is drawn in the single
                                    // colour xmhzk of the major grid.
                                    m_majorGridDrawData1 = xmhzi.m_rd.MakeLineDrawData3D(
                                        vecAxisMajorXYZ,
                                        true,
                                        1,
                                        LineOptimization.None,
                                        axisCross1.m_majorGrid.m_enumPattern,
                                        axisCross1.m_majorGrid.m_iPatternScale,
                                        LineAntialias.FullSceneAntialias,
                                        axisCross1.m_majorGrid.xmhzk,
                                        LineJointMitering.Mitered);
                                }
                                

                            }
                            // Minor lines are built only when the same axis's major grid is
                            // visible too, so hiding the major grid hides both; minor lines never
                            // use the custom-tick filter.
                            if (axisCross1.m_minorGrid != null
                                && axisCross1.m_minorGrid.m_bVisible
                                && axisCross1.m_majorGrid != null
                                && axisCross1.m_majorGrid.m_bVisible
                                && vecAxisMinorXYZ != null)
                            {
                                //Shift grid points towards the camera (avoid overlydraping)
                                vecAxisMinorXYZ = view.krkfg(vecAxisMinorXYZ, m_cfMinorGridShiftTowardsCamera);

                                m_minorGridDrawData1 = xmhzi.m_rd.MakeLineDrawData3D(
                                    vecAxisMinorXYZ,
                                    true,
                                    1,
                                    LineOptimization.None,
                                    axisCross1.m_minorGrid.m_enumPattern,
                                    axisCross1.m_minorGrid.m_iPatternScale,
                                    LineAntialias.FullSceneAntialias,
                                    axisCross1.m_minorGrid.xmhzk,
                                    LineJointMitering.Mitered);
                            }
                        }
                    }

                    // Same construction for the second direction, using the ZYX arrays and
                    // aCatDimIndex2.
                    if (axisCross2 != null)
                    {
                        if (axisCross2.m_bVisible)
                        {
                            if (axisCross2.m_majorGrid != null
                                && axisCross2.m_majorGrid.m_bVisible
                                && vecAxisMajorZYX != null)
                            {
                                //Shift grid points towards the camera (avoid overlydraping)
                                vecAxisMajorZYX = view.krkfg(vecAxisMajorZYX, m_cfMajorGridShiftTowardsCamera);

                                if (axisCross2.m_bCustomTicksEnabled)
                                {
                                    m_majorGridDrawData2 = xmhzi.m_rd.MakeLineDrawData3D(
                                        GetCustomTickGridPoints(
                                            axisCross2,
                                            vecAxisMajorZYX, 
                                            aCatDimIndex2),
                                        true,
                                        1,
                                        LineOptimization.None,
                                        axisCross2.m_majorGrid.m_enumPattern,
                                        axisCross2.m_majorGrid.m_iPatternScale,
                                        LineAntialias.FullSceneAntialias,
                                        GetCustomTickGridColors(axisCross2),
                                        LineJointMitering.Mitered);
                                }
                                else
                                {
                                    m_majorGridDrawData2 = xmhzi.m_rd.MakeLineDrawData3D(
                                        vecAxisMajorZYX, 
                                        true,
                                        1,
                                        LineOptimization.None,
                                        axisCross2.m_majorGrid.m_enumPattern,
                                        axisCross2.m_majorGrid.m_iPatternScale,
                                        LineAntialias.FullSceneAntialias,
                                        axisCross2.m_majorGrid.xmhzk,
                                        LineJointMitering.Mitered);
                                }

                            }
                            if (axisCross2.m_minorGrid != null
                                && axisCross2.m_minorGrid.m_bVisible
                                && axisCross2.m_majorGrid != null
                                && axisCross2.m_majorGrid.m_bVisible
                                && vecAxisMinorZYX != null)
                            {
                                //Shift grid points towards the camera (avoid overlydraping)
                                vecAxisMinorZYX = view.krkfg(vecAxisMinorZYX, m_cfMinorGridShiftTowardsCamera);

                                m_minorGridDrawData2 = xmhzi.m_rd.MakeLineDrawData3D(
                                    vecAxisMinorZYX,
                                    true,
                                    1,
                                    LineOptimization.None,
                                    axisCross2.m_minorGrid.m_enumPattern,
                                    axisCross2.m_minorGrid.m_iPatternScale,
                                    LineAntialias.FullSceneAntialias,
                                    axisCross2.m_minorGrid.xmhzk,
                                    LineJointMitering.Mitered);
                            }
                        }
                    }

                    #endregion
                }                

                // Reached only when the build runs to the end, so a skipped or failed build leaves
                // the wall marked for another attempt.
                m_bDirty = false;
            }
            catch (Exception exp)
            {
                // Any exception stops the build here without reaching the caller; fields assigned
                // before the failure keep their new values and m_bDirty is not cleared.
                var msg = exp.Message;
            }
        }

        /// <summary>
        /// Appends the eight corners of the current bounding box to the caller's list; passing the
        /// list by ref with a generic constraint means a struct implementing IList is updated in
        /// the caller's variable rather than in a copy.
        /// </summary>
        internal void AddBoundingBoxCorners<TList>(ref TList x) where TList : IList<SharpDX.Vector3>
        {
            // After an early return from CreateDrawData all eight corners are the same point of
            // the empty box.
            var ar = m_boundingBox.GetCorners();
            foreach (SharpDX.Vector3 p in ar)
            {
                x.Add(p);
            }
        }

        /// <summary>
        /// Update and return the related array by the given axis custom ticks list.
        /// </summary>
        internal SharpDX.Vector3[] GetCustomTickGridPoints(
            Axis3DBase axis, 
            SharpDX.Vector3[] aGridDrawIndex, 
            int[] aCatDimIndex)
        {           
            // Returns the endpoint pairs of the custom ticks that draw a grid line. aCatDimIndex
            // lists, one entry per candidate line, the index of its tick in xmjlw, and
            // aGridDrawIndex holds two points per line in the same order; cursor i reads input
            // points while cursor k writes kept ones.
            if (axis.m_bCustomTicksEnabled)
            {                
                var list = axis.xmjlw;
                if (list.Count != axis.xmjlw.Count)
                {
                    axis.dcffa();
                    list = axis.xmjlw;
                }

                // An empty tick list yields an empty point array.
                if (list.Count < 1)
                {
                    return new SharpDX.Vector3[0];
                }

                // Capacity is two points for each indexed tick; the array is trimmed at the end
                // once the kept count is known.
                int j = aCatDimIndex.Length;
                SharpDX.Vector3[] aNew = new SharpDX.Vector3[j * 2];

                int k = 0;
                int i = 0;
                for (int x = 0; x < j; x++)
                {
                    int y = aCatDimIndex[x];

                    // A hidden tick is passed over without moving i. A visible tick of style None
                    // or Grid inside [m_dMinimum, m_dMaximum] copies its pair and moves i by 2; a
                    // visible tick of any other style moves i by 2 without copying.
                    if (list[y].m_bVisible)
                    {
                        if (list[y].m_style == CustomTickStyle.None 
                            || list[y].m_style == CustomTickStyle.Grid)
                        {
                            double dValue = list[y].m_dValue;
                            // Both limits are inclusive, so a tick exactly on the axis minimum or
                            // maximum still draws its line.
                            if (axis.m_dMinimum <= dValue && dValue <= axis.m_dMaximum)
                            {
                                aNew[k++] = aGridDrawIndex[i];
                                i++;
                                aNew[k++] = aGridDrawIndex[i];
                                i++;
                            }
                        }
                        else
                        {
                            // Skipping two input points keeps i aligned with the next tick's pair
                            // even though nothing is copied.
                            i += 2;
                        }
                    }
                }

                // Example: three indexed ticks (Grid in range, a label-only style, Grid in range)
                // move i through 0, 2, 4, 6 and copy points 0, 1 and 4, 5, so k = 4 trims the
                // six-slot array to four.
                if (k != j * 2)
                {
                    Array.Resize(ref aNew, k);
                }

                return aNew;
            }

            return new SharpDX.Vector3[0];
        }

        /// <summary>
        /// Produces one colour per line endpoint, in the order GetCustomTickGridPoints keeps, by
        /// writing each qualifying tick's xmhzk twice. A tick qualifies when it is visible, has
        /// style None or Grid, and its value lies inside the axis range. Example: ticks A (Grid, in
        /// range), B (hidden), C (None, in range) give [A, A, C, C].
        /// </summary>
        internal ColorRD[] GetCustomTickGridColors(Axis3DBase axis)
        {
            IList<CustomAxisTick> axisLstSorted = axis.m_listSortedCustomGrids;
            int i = axisLstSorted.Count;
            // Sized for the worst case of two colours per tick in m_listSortedCustomGrids.
            ColorRD[] aNew = new ColorRD[i * 2];

            // When custom ticks are off the array is returned at its full 2 x count length with
            // default entries.
            if (axis.m_bCustomTicksEnabled)
            {
                int k = 0;
                
                for (int j = 0; j < i; j++)
                {
                    if (axisLstSorted[j].m_bVisible)
                    {
                        double dValue = axisLstSorted[j].m_dValue;
                        if ((axisLstSorted[j].m_style == CustomTickStyle.None
                            || axisLstSorted[j].m_style == CustomTickStyle.Grid)
                            && axis.m_dMinimum <= dValue && dValue <= axis.m_dMaximum)
                        {
                            aNew[k++] = axisLstSorted[j].xmhzk;
                            // The second endpoint repeats the first colour, so each line is drawn
                            // in one colour along its whole length.
                            aNew[k] = aNew[k - 1];
                            k++;
                        }
                    }
                }
                // Trimmed to the written count so its length equals the number of endpoints kept.
                if (k != (i * 2))
                {
                    Array.Resize(ref aNew, k);
                }
            }

            return aNew;
        }

        /// <summary>
        /// Selects the axis for the first grid direction: the X axis for WallXY and WallXZ, the Y
        /// axis for WallYZ, taking the primary or secondary instance from the wall's grid axis
        /// setting. A missing View3D, another subtype or any other setting returns null, and
        /// callers then build no lines or strip boundaries for that direction.
        /// </summary>
        internal Axis3DBase GetGridAxis1()
        {
            View3D view = xmhzh as View3D;
            if (view == null)
            {
                return null;
            }

            if (this is WallXY)
            {
                WallXY wallXY = this as WallXY;
                // Primary and Secondary are the only settings that return an axis; every other
                // value falls through to null.
                if (wallXY.m_xGridAxis == GridAxis.Primary)
                {
                    return view.m_XAxisPrimary3D;
                }
                else if (wallXY.m_xGridAxis == GridAxis.Secondary)
                {
                    return view.m_XAxisSecondary3D;
                }
            }
            else if (this is WallXZ)
            {
                if (this is WallXZ)
                {
                    WallXZ wallXZ = this as WallXZ;
                    if (wallXZ.m_xGridAxis == GridAxis.Primary)
                    {
                        return view.m_XAxisPrimary3D;
                    }
                    else if (wallXZ.m_xGridAxis == GridAxis.Secondary)
                    {
                        return view.m_XAxisSecondary3D;
                    }
                }
            }
            else if (this is WallYZ)
            {
                // WallYZ has no X direction, so its first grid direction is the Y axis.
                WallYZ wallYZ = this as WallYZ;
                if (wallYZ.m_yGridAxis == GridAxis.Primary)
                {
                    return view.m_YAxisPrimary3D;
                }
                else if (wallYZ.m_yGridAxis == GridAxis.Secondary)
                {
                    return view.m_YAxisSecondary3D;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects the axis for the second grid direction: Y for WallXY, Z for WallXZ and WallYZ,
        /// again primary or secondary from the wall's setting, with null for a missing View3D or
        /// any other case.
        /// </summary>
        internal Axis3DBase GetGridAxis2()
        {
            View3D view = xmhzh as View3D;
            if (view == null)
            {
                return null;
            }

            if (this is WallXY)
            {
                WallXY wallXY = this as WallXY;
                if (wallXY.m_yGridAxis == GridAxis.Primary)
                {
                    return view.m_YAxisPrimary3D;
                }
                else if (wallXY.m_yGridAxis == GridAxis.Secondary)
                {
                    return view.m_YAxisSecondary3D;
                }
            }
            else if (this is WallXZ)
            {
                if (this is WallXZ)
                {
                    WallXZ wallXZ = this as WallXZ;
                    if (wallXZ.m_zGridAxis == GridAxis.Primary)
                    {
                        return view.m_ZAxisPrimary3D;
                    }
                    else if (wallXZ.m_zGridAxis == GridAxis.Secondary)
                    {
                        return view.m_ZAxisSecondary3D;
                    }
                }
            }
            else if (this is WallYZ)
            {
                WallYZ wallYZ = this as WallYZ;
                if (wallYZ.m_zGridAxis == GridAxis.Primary)
                {
                    return view.m_ZAxisPrimary3D;
                }
                else if (wallYZ.m_zGridAxis == GridAxis.Secondary)
                {
                    return view.m_ZAxisSecondary3D;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns endpoint pairs into one coordinate per grid line by reading the first point of
        /// each pair (indices 0, 2, 4, ...) on the component the axis runs along: X for AxisX3D, Y
        /// for AxisY3D, Z for AxisZ3D. X values stay in pair order unless the axis is reversed; Y
        /// and Z values are reversed unless the axis is reversed. Example: Y pairs starting at 10,
        /// 20, 30 on a non-reversed AxisY3D give {30, 20, 10}.
        /// </summary>
        private float[] GetStripPositions(SharpDX.Vector3[] pnPoints, Axis3DBase axisAlongWall)
        {            
            // Null points, from a wall without grid data, stay null so CreateWallDrawData falls
            // back to one strip in that direction.
            if (pnPoints == null)
            {
                return null;
            }

            // Integer division ignores an odd trailing point; an axis of none of the three types,
            // including null, leaves the array as that many zeros.
            int j = pnPoints.Length / 2;
            float[] aValue = new float[j];

            if (axisAlongWall is AxisX3D)
            {
                // A reversed X axis yields its pair positions from last to first, so the result
                // runs in the opposite order to the stored pairs.
                if (axisAlongWall.m_bReversed)
                {
                    int l = 0;
                    for (int k = j - 1; k >= 0; k--)
                    {
                        aValue[l++] = pnPoints[k * 2].X;
                    }
                }
                else
                {
                    for (int k = 0; k < j; k++)
                    {
                        aValue[k] = pnPoints[k * 2].X;
                    }
                }
            }
            else if (axisAlongWall is AxisY3D)
            {                
                // For Y the reversed axis keeps pair order and the normal axis is flipped, the
                // opposite of the X rule above.
                if (axisAlongWall.m_bReversed)
                {
                    for (int k = 0; k < j; k++)
                    {
                        aValue[k] = pnPoints[k * 2].Y;
                    }
                }
                else
                {
                    int l = 0;
                    for (int k = j - 1; k >= 0; k--)
                    {
                        aValue[l++] = pnPoints[k * 2].Y;
                    }
                }
            }
            else if (axisAlongWall is AxisZ3D)
            {                
                // Z follows the same rule as Y: pair order when reversed, flipped order otherwise.
                if (axisAlongWall.m_bReversed)
                {
                    for (int k = 0; k < j; k++)
                    {
                        aValue[k] = pnPoints[k * 2].Z;
                    }
                }
                else
                {
                    int l = 0;
                    for (int k = j - 1; k >= 0; k--)
                    {
                        aValue[l++] = pnPoints[k * 2].Z;
                    }
                }
            }            
            return aValue;
        }

        /// <summary>
        /// Calculate wall draw data based on grid strips calculations
        /// </summary>
        private DrawData CreateWallDrawData(float fWidth, float fHeight, float fThickness, SharpDX.Vector3 vecPos, ColorRD cColor, SharpDX.Vector3 [] vecXYZList, SharpDX.Vector3[] vecZYXList)
        {
            // Builds a closed six-faced box: five faces become solid triangles in the material
            // colour, and the face pointing into the chart, chosen by m_wallType, is replaced by
            // the strip mesh from one CreateStrips method. With m_wallType one of the six values
            // exactly one flag below is true, so exactly one else branch assigns pnVerticesStrips
            // and five if branches fill the 30 triangle slots.
            bool bBack = this.m_wallType == WallType.Back;
            bool bFront = this.m_wallType == WallType.Front;
            bool bRight = this.m_wallType == WallType.Right;
            bool bLeft = this.m_wallType == WallType.Left;
            bool bBottom = this.m_wallType == WallType.Bottom;
            bool bTop = this.m_wallType == WallType.Top;

            var axisCat1 = GetGridAxis1();
            var axisCat2 = GetGridAxis2();

            #region positions

            // A direction contributes strip boundaries only when m_wallGridStrips is cofnu or the
            // mode for that direction (cofns for direction 1, cofnt for direction 2); otherwise
            // its count stays 0 and that direction becomes a single strip across the whole face.
            int dCat1MajorGridPointsCount = 0;
            int dCat2MajorGridPointsCount = 0;

            float[] aValuesCat1PntList = GetStripPositions(vecXYZList, axisCat1);
            float[] aValuesCat2PntList = GetStripPositions(vecZYXList, axisCat2);
            if (aValuesCat1PntList != null)
            {
                if (m_wallGridStrips == ryeat.cofnu
                    || m_wallGridStrips == ryeat.cofns)
                {
                    dCat1MajorGridPointsCount = aValuesCat1PntList.Length;
                }
            }
            if (aValuesCat2PntList != null)
            {
                if (m_wallGridStrips == ryeat.cofnu
                    || m_wallGridStrips == ryeat.cofnt)
                {
                    dCat2MajorGridPointsCount = aValuesCat2PntList.Length;
                }
            }

            // n boundaries cut an edge into n + 1 strips: nGridPointCat2plus1 is the strip count
            // along direction 1 (dCat1 + 1) and nGridPointCat1plus1 the count along direction 2.
            int nGridPointCat2plus1 = dCat1MajorGridPointsCount + 1;
            int nGridPointCat1plus1 = dCat2MajorGridPointsCount + 1;

            WallUtilityStruct[] pnCat1MajorGridStripsPoints = new WallUtilityStruct[nGridPointCat2plus1];
            WallUtilityStruct[] pnCat2MajorGridStripsPoints = new WallUtilityStruct[nGridPointCat1plus1];

            // 5 solid faces x 2 triangles x 3 vertices = 30 slots; the sixth face is never written
            // into this array.
            PointFloat3DNormal[] pnVerticesTriangles = new PointFloat3DNormal[5 * 2 * 3];
            //
            //Will be calculated below
            PointFloat3DNormal[] pnVerticesStrips = null;

            // The eight corners are named by left/right (X - w/2 or X + w/2), top/bottom (Y + h/2
            // or Y - h/2) and near/_Back (Z - t/2 or Z + t/2) around vecPos.
            SharpDX.Vector3 pnLT = new SharpDX.Vector3(vecPos.X - fWidth / 2, vecPos.Y + fHeight / 2, vecPos.Z - fThickness / 2);
            SharpDX.Vector3 pnRT = new SharpDX.Vector3(vecPos.X + fWidth / 2, vecPos.Y + fHeight / 2, vecPos.Z - fThickness / 2);
            SharpDX.Vector3 pnRB = new SharpDX.Vector3(vecPos.X + fWidth / 2, vecPos.Y - fHeight / 2, vecPos.Z - fThickness / 2);
            SharpDX.Vector3 pnLB = new SharpDX.Vector3(vecPos.X - fWidth / 2, vecPos.Y - fHeight / 2, vecPos.Z - fThickness / 2);

            SharpDX.Vector3 pnLT_Back = new SharpDX.Vector3(vecPos.X - fWidth / 2, vecPos.Y + fHeight / 2, vecPos.Z + fThickness / 2);
            SharpDX.Vector3 pnRT_Back = new SharpDX.Vector3(vecPos.X + fWidth / 2, vecPos.Y + fHeight / 2, vecPos.Z + fThickness / 2);
            SharpDX.Vector3 pnRB_Back = new SharpDX.Vector3(vecPos.X + fWidth / 2, vecPos.Y - fHeight / 2, vecPos.Z + fThickness / 2);
            SharpDX.Vector3 pnLB_Back = new SharpDX.Vector3(vecPos.X - fWidth / 2, vecPos.Y - fHeight / 2, vecPos.Z + fThickness / 2);

            SharpDX.Vector3 pnLeft;
            SharpDX.Vector3 pnRight;
            SharpDX.Vector3 pnTop;
            SharpDX.Vector3 pnBottom;

            // The box spans exactly the slab, including any stretch over neighbours from
            // CreateDrawData, so the hit test matches the drawn size.
            m_boundingBox = new SharpDX.BoundingBox(   
                new SharpDX.Vector3(vecPos.X - fWidth / 2, vecPos.Y - fHeight / 2, vecPos.Z - fThickness / 2),
                new SharpDX.Vector3(vecPos.X + fWidth / 2, vecPos.Y + fHeight / 2, vecPos.Z + fThickness / 2)
            );
            #endregion

            #region Generate the 6 sides of the wall

            int p = 0;

            // Every solid face uses the material diffuse colour as one packed ARGB int.
            int i = cColor.ToArgb();

            // The face at Z - t/2 is solid unless this is the Back wall; the Back slab sits at +Z,
            // so that face is its inner face and becomes strips instead.
            if (!bBack)
            {
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLT.X;
                pnVerticesTriangles[p].Y = pnLT.Y;
                pnVerticesTriangles[p++].Z = pnLT.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRT.X;
                pnVerticesTriangles[p].Y = pnRT.Y;
                pnVerticesTriangles[p++].Z = pnRT.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLB.X;
                pnVerticesTriangles[p].Y = pnLB.Y;
                pnVerticesTriangles[p++].Z = pnLB.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRT.X;
                pnVerticesTriangles[p].Y = pnRT.Y;
                pnVerticesTriangles[p++].Z = pnRT.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRB.X;
                pnVerticesTriangles[p].Y = pnRB.Y;
                pnVerticesTriangles[p++].Z = pnRB.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLB.X;
                pnVerticesTriangles[p].Y = pnLB.Y;
                pnVerticesTriangles[p++].Z = pnLB.Z;
            }
            else
            {
                // The corner roles are relabelled for this face: direction 1 walks X from
                // pnBottom.X = -w/2 to pnTop.X = +w/2, and direction 2 walks Y from pnBottom.Y =
                // +h/2 down to pnLeft.Y = -h/2, matching the top-down order GetStripPositions
                // gives Y values.
                pnBottom = pnLT;
                pnRight = pnRT;
                pnTop = pnRB;
                pnLeft = pnLB;            

                pnCat1MajorGridStripsPoints[0].Begin = pnBottom.X;
                // Example with X edges -50 and 50 and boundaries {10, 20}: three strips [-50, 10],
                // [10, 20], [20, 50]. With no boundaries the single slot is written twice and ends
                // as [-50, 50].
                pnCat1MajorGridStripsPoints[0].End = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[0] : pnRight.X;
                // Interior strips run between consecutive boundaries, strip j covering values j -
                // 1 to j.
                for (int j = 1; j < nGridPointCat2plus1 - 1; j++)
                {
                    pnCat1MajorGridStripsPoints[j].Begin = aValuesCat1PntList[j - 1];
                    pnCat1MajorGridStripsPoints[j].End = aValuesCat1PntList[j];                        
                }
                //
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].Begin = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[dCat1MajorGridPointsCount - 1] : pnBottom.X;
                // The last strip always ends on the far edge, whatever the boundary count.
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].End = pnTop.X;
                //
                pnCat2MajorGridStripsPoints[0].Begin = pnBottom.Y;
                pnCat2MajorGridStripsPoints[0].End = dCat2MajorGridPointsCount > 0 ? aValuesCat2PntList[0] : pnLeft.Y;
                for (int j = 1; j < nGridPointCat1plus1 - 1; j++)
                {
                    pnCat2MajorGridStripsPoints[j].Begin = aValuesCat2PntList[j - 1];
                    pnCat2MajorGridStripsPoints[j].End = aValuesCat2PntList[j];                 
                }
                //
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].Begin = dCat2MajorGridPointsCount > 0 ? aValuesCat2PntList[dCat2MajorGridPointsCount - 1] : pnBottom.Y;
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].End = pnLeft.Y;

                // The Back wall's strips lie in the plane z = pnBottom.Z = Z - t/2 and request no
                // colour reversal in either direction.
                pnVerticesStrips = CreateStripsXY(pnCat1MajorGridStripsPoints, pnCat2MajorGridStripsPoints, pnBottom.Z, false, false);
            }

            // The face at Z + t/2 is solid unless this is the Front wall, whose slab sits at -Z so
            // that its inner face is on this side.
            if (!bFront)
            {
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRT_Back.X;
                pnVerticesTriangles[p].Y = pnRT_Back.Y;
                pnVerticesTriangles[p++].Z = pnRT_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLT_Back.X;
                pnVerticesTriangles[p].Y = pnLT_Back.Y;
                pnVerticesTriangles[p++].Z = pnLT_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRB_Back.X;
                pnVerticesTriangles[p].Y = pnRB_Back.Y;
                pnVerticesTriangles[p++].Z = pnRB_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLT_Back.X;
                pnVerticesTriangles[p].Y = pnLT_Back.Y;
                pnVerticesTriangles[p++].Z = pnLT_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLB_Back.X;
                pnVerticesTriangles[p].Y = pnLB_Back.Y;
                pnVerticesTriangles[p++].Z = pnLB_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRB_Back.X;
                pnVerticesTriangles[p].Y = pnRB_Back.Y;
                pnVerticesTriangles[p++].Z = pnRB_Back.Z;
            }
            else
            {
                // For the Front wall direction 1 walks X from -w/2 to +w/2 and direction 2 walks Y
                // from pnBottom.Y = -h/2 up to pnLeft.Y = +h/2.
                pnTop = pnRT_Back;
                pnLeft = pnLT_Back;
                pnRight = pnRB_Back;
                pnBottom = pnLB_Back;

                pnCat1MajorGridStripsPoints[0].Begin = pnBottom.X;
                pnCat1MajorGridStripsPoints[0].End = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[0] : pnRight.X;
                for (int j = 1; j < nGridPointCat2plus1 - 1; j++)
                {
                    pnCat1MajorGridStripsPoints[j].Begin = aValuesCat1PntList[j - 1];
                    pnCat1MajorGridStripsPoints[j].End = aValuesCat1PntList[j];
                }
                //
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].Begin = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[dCat1MajorGridPointsCount - 1] : pnBottom.X;
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].End = pnTop.X;

                // Direction-2 values arrive top-down from GetStripPositions while this face walks
                // Y upward, so they are reversed first. Example with height 50: {10, 0, -10}
                // becomes {-10, 0, 10}, giving strips [-25, -10], [-10, 0], [0, 10], [10, 25].
                float[] aValuesCrossMajorGridPointsY2 = new float[dCat2MajorGridPointsCount];
                int k = 0;
                for (int j = dCat2MajorGridPointsCount - 1; j >= 0; j--)
                {
                    aValuesCrossMajorGridPointsY2[k++] = aValuesCat2PntList[j];
                }

                pnCat2MajorGridStripsPoints[0].Begin = pnBottom.Y;
                pnCat2MajorGridStripsPoints[0].End = dCat2MajorGridPointsCount > 0 ? aValuesCrossMajorGridPointsY2[0] : pnLeft.Y;
                for (int j = 1; j < nGridPointCat1plus1 - 1; j++)
                {
                    pnCat2MajorGridStripsPoints[j].Begin = aValuesCrossMajorGridPointsY2[j - 1];
                    pnCat2MajorGridStripsPoints[j].End = aValuesCrossMajorGridPointsY2[j];
                }
                //
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].Begin = dCat2MajorGridPointsCount > 0 ? aValuesCrossMajorGridPointsY2[dCat2MajorGridPointsCount - 1] : pnBottom.Y;
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].End = pnLeft.Y;

                // The Front wall passes true for direction 2, which flips the colour parity along
                // Y in GetStripColor when there is more than one strip.
                pnVerticesStrips = CreateStripsXY(pnCat1MajorGridStripsPoints, pnCat2MajorGridStripsPoints, pnBottom.Z, false, true);
            }

            //Right
            if (!bRight)
            {
                // This face lies at X - w/2 and is solid unless this is the Right wall, whose slab
                // sits at +X so that its inner face is on this side.
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLT_Back.X;
                pnVerticesTriangles[p].Y = pnLT_Back.Y;
                pnVerticesTriangles[p++].Z = pnLT_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLT.X;
                pnVerticesTriangles[p].Y = pnLT.Y;
                pnVerticesTriangles[p++].Z = pnLT.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLB_Back.X;
                pnVerticesTriangles[p].Y = pnLB_Back.Y;
                pnVerticesTriangles[p++].Z = pnLB_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLT.X;
                pnVerticesTriangles[p].Y = pnLT.Y;
                pnVerticesTriangles[p++].Z = pnLT.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLB.X;
                pnVerticesTriangles[p].Y = pnLB.Y;
                pnVerticesTriangles[p++].Z = pnLB.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLB_Back.X;
                pnVerticesTriangles[p].Y = pnLB_Back.Y;
                pnVerticesTriangles[p++].Z = pnLB_Back.Z;
            }
            else
            {
                // For the Right wall direction 1 walks Y from pnBottom.Y = +h/2 down to pnTop.Y =
                // -h/2, and direction 2 walks Z from pnBottom.Z = Z - t/2 to pnRight.Z = Z + t/2
                // after its values are reversed.
                pnBottom = pnLT;
                pnRight = pnLT_Back;
                pnLeft = pnLB;
                pnTop = pnLB_Back;

                pnCat1MajorGridStripsPoints[0].Begin = pnBottom.Y;
                pnCat1MajorGridStripsPoints[0].End = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[0] : pnRight.Y;                                        
                for (int j = 1; j < nGridPointCat2plus1 - 1; j++)
                {
                    pnCat1MajorGridStripsPoints[j].Begin = aValuesCat1PntList[j - 1];
                    pnCat1MajorGridStripsPoints[j].End = aValuesCat1PntList[j];
                }
                //
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].Begin = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[dCat1MajorGridPointsCount - 1] : pnBottom.Y;
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].End = pnTop.Y;

                // Z values come from GetStripPositions in flipped order for a non-reversed axis,
                // and reversing them here makes them ascend with the near-to-far walk of this
                // face.
                float[] aValueCatsPoints2 = new float[dCat2MajorGridPointsCount];
                int k = 0;
                for (int j = dCat2MajorGridPointsCount - 1; j >= 0; j--)
                {
                    aValueCatsPoints2[k++] = aValuesCat2PntList[j];
                }

                pnCat2MajorGridStripsPoints[0].Begin = pnBottom.Z;
                pnCat2MajorGridStripsPoints[0].End = dCat2MajorGridPointsCount > 0 ? aValueCatsPoints2[0] : pnRight.Z;
                for (int j = 1; j < nGridPointCat1plus1 - 1; j++)
                {
                    pnCat2MajorGridStripsPoints[j].Begin = aValueCatsPoints2[j - 1];
                    pnCat2MajorGridStripsPoints[j].End = aValueCatsPoints2[j];
                }
                //
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].Begin = dCat2MajorGridPointsCount > 0 ? aValueCatsPoints2[dCat2MajorGridPointsCount - 1] : pnBottom.Z;
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].End = pnRight.Z;

                // Strips lie in the plane x = pnBottom.X = X - w/2; the Right wall requests
                // reversed parity for direction 2, the Left wall below does not.
                pnVerticesStrips = CreateStripsYZ(pnCat1MajorGridStripsPoints, pnCat2MajorGridStripsPoints, pnBottom.X, false, true);
            }

            //Left
            if (!bLeft)
            {
                // The face at X + w/2 is solid unless this is the Left wall, whose slab sits at -X
                // so that its inner face is on this side.
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRT.X;
                pnVerticesTriangles[p].Y = pnRT.Y;
                pnVerticesTriangles[p++].Z = pnRT.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRT_Back.X;
                pnVerticesTriangles[p].Y = pnRT_Back.Y;
                pnVerticesTriangles[p++].Z = pnRT_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRB.X;
                pnVerticesTriangles[p].Y = pnRB.Y;
                pnVerticesTriangles[p++].Z = pnRB.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRT_Back.X;
                pnVerticesTriangles[p].Y = pnRT_Back.Y;
                pnVerticesTriangles[p++].Z = pnRT_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRB_Back.X;
                pnVerticesTriangles[p].Y = pnRB_Back.Y;
                pnVerticesTriangles[p++].Z = pnRB_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRB.X;
                pnVerticesTriangles[p].Y = pnRB.Y;
                pnVerticesTriangles[p++].Z = pnRB.Z;
            }
            else
            {
                // For the Left wall direction 1 walks Y from pnLeft.Y = +h/2 down to pnBottom.Y =
                // -h/2, and direction 2 walks Z from pnBottom.Z = Z + t/2 to pnTop.Z = Z - t/2,
                // using the Z values without reversing them.
                pnTop = pnRT;
                pnLeft = pnRT_Back;
                pnRight = pnRB;
                pnBottom = pnRB_Back;

                pnCat1MajorGridStripsPoints[0].Begin = pnLeft.Y;
                pnCat1MajorGridStripsPoints[0].End = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[0] : pnBottom.Y;
                for (int j = 1; j < nGridPointCat2plus1 - 1; j++)
                {
                    pnCat1MajorGridStripsPoints[j].Begin = aValuesCat1PntList[j - 1];
                    pnCat1MajorGridStripsPoints[j].End = aValuesCat1PntList[j];
                }
                //
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].Begin = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[dCat1MajorGridPointsCount - 1] : pnLeft.Y;
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].End = pnBottom.Y;

                pnCat2MajorGridStripsPoints[0].Begin = pnBottom.Z;
                pnCat2MajorGridStripsPoints[0].End = dCat2MajorGridPointsCount > 0 ? aValuesCat2PntList[0] : pnTop.Z;
                for (int j = 1; j < nGridPointCat1plus1 - 1; j++)
                {
                    pnCat2MajorGridStripsPoints[j].Begin = aValuesCat2PntList[j - 1];
                    pnCat2MajorGridStripsPoints[j].End = aValuesCat2PntList[j];
                }
                //
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].Begin = dCat2MajorGridPointsCount > 0 ? aValuesCat2PntList[dCat2MajorGridPointsCount - 1] : pnBottom.Z;
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].End = pnTop.Z;

                // Strips lie in the plane x = X + w/2 and request no parity reversal.
                pnVerticesStrips = CreateStripsYZ(pnCat1MajorGridStripsPoints, pnCat2MajorGridStripsPoints, pnBottom.X, false, false);
            }

            //Bottom
            if (!bBottom)
            {
                // The face at Y + h/2 is solid unless this is the Bottom wall; the Bottom slab
                // sits below the view, so its top face is the inner one.
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLT_Back.X;
                pnVerticesTriangles[p].Y = pnLT_Back.Y;
                pnVerticesTriangles[p++].Z = pnLT_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRT_Back.X;
                pnVerticesTriangles[p].Y = pnRT_Back.Y;
                pnVerticesTriangles[p++].Z = pnRT_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLT.X;
                pnVerticesTriangles[p].Y = pnLT.Y;
                pnVerticesTriangles[p++].Z = pnLT.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRT_Back.X;
                pnVerticesTriangles[p].Y = pnRT_Back.Y;
                pnVerticesTriangles[p++].Z = pnRT_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRT.X;
                pnVerticesTriangles[p].Y = pnRT.Y;
                pnVerticesTriangles[p++].Z = pnRT.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLT.X;
                pnVerticesTriangles[p].Y = pnLT.Y;
                pnVerticesTriangles[p++].Z = pnLT.Z;
            }
            else
            {
                // For the Bottom wall direction 1 walks X from -w/2 to +w/2 and direction 2 walks
                // Z from pnBottom.Z = Z + t/2 to pnLeft.Z = Z - t/2, with the Z values used in the
                // order received.
                pnBottom = pnLT_Back;
                pnRight = pnRT_Back;
                pnTop = pnRT;            
                pnLeft = pnLT;

                pnCat1MajorGridStripsPoints[0].Begin = pnBottom.X;
                pnCat1MajorGridStripsPoints[0].End = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[0] : pnTop.X;
                for (int j = 1; j < nGridPointCat2plus1 - 1; j++)
                {
                    pnCat1MajorGridStripsPoints[j].Begin = aValuesCat1PntList[j - 1];
                    pnCat1MajorGridStripsPoints[j].End = aValuesCat1PntList[j];
                }
                //
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].Begin = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[dCat1MajorGridPointsCount - 1] : pnBottom.X;
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].End = pnTop.X;

                pnCat2MajorGridStripsPoints[0].Begin = pnBottom.Z;
                pnCat2MajorGridStripsPoints[0].End = dCat2MajorGridPointsCount > 0 ? aValuesCat2PntList[0] : pnLeft.Z;

                for (int j = 1; j < nGridPointCat1plus1 - 1; j++)
                {
                    pnCat2MajorGridStripsPoints[j].Begin = aValuesCat2PntList[j - 1];
                    pnCat2MajorGridStripsPoints[j].End = aValuesCat2PntList[j];
                }
                //
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].Begin = dCat2MajorGridPointsCount > 0 ? aValuesCat2PntList[dCat2MajorGridPointsCount - 1] : pnBottom.Z;
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].End = pnLeft.Z;

                // Strips lie in the plane y = pnBottom.Y = Y + h/2 and request no parity reversal.
                pnVerticesStrips = CreateStripsXZ(pnCat1MajorGridStripsPoints, pnCat2MajorGridStripsPoints, pnBottom.Y, false, false);
            }

            //Top
            if (!bTop)
            {
                // The face at Y - h/2 is solid unless this is the Top wall, whose slab sits above
                // the view so that its underside is the inner face.
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLB.X;
                pnVerticesTriangles[p].Y = pnLB.Y;
                pnVerticesTriangles[p++].Z = pnLB.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRB.X;
                pnVerticesTriangles[p].Y = pnRB.Y;
                pnVerticesTriangles[p++].Z = pnRB.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLB_Back.X;
                pnVerticesTriangles[p].Y = pnLB_Back.Y;
                pnVerticesTriangles[p++].Z = pnLB_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRB.X;
                pnVerticesTriangles[p].Y = pnRB.Y;
                pnVerticesTriangles[p++].Z = pnRB.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnRB_Back.X;
                pnVerticesTriangles[p].Y = pnRB_Back.Y;
                pnVerticesTriangles[p++].Z = pnRB_Back.Z;
                //
                pnVerticesTriangles[p].Color = i;
                pnVerticesTriangles[p].X = pnLB_Back.X;
                pnVerticesTriangles[p].Y = pnLB_Back.Y;
                pnVerticesTriangles[p++].Z = pnLB_Back.Z;
            }
            else
            {
                // For the Top wall direction 1 walks X from pnRight.X = -w/2 to pnBottom.X = +w/2,
                // and direction 2 walks Z from pnRight.Z = Z - t/2 to pnTop.Z = Z + t/2 after
                // reversing the values.
                pnRight = pnLB;
                pnBottom = pnRB;
                pnTop = pnRB_Back;
                pnLeft = pnLB_Back;

                pnCat1MajorGridStripsPoints[0].Begin = pnRight.X;
                pnCat1MajorGridStripsPoints[0].End = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[0] : pnBottom.X;
                for (int j = 1; j < nGridPointCat2plus1 - 1; j++)
                {
                    pnCat1MajorGridStripsPoints[j].Begin = aValuesCat1PntList[j - 1];
                    pnCat1MajorGridStripsPoints[j].End = aValuesCat1PntList[j];
                }
                //
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].Begin = dCat1MajorGridPointsCount > 0 ? aValuesCat1PntList[dCat1MajorGridPointsCount - 1] : pnRight.X;
                pnCat1MajorGridStripsPoints[nGridPointCat2plus1 - 1].End = pnBottom.X;

                float[] aValueCatsPoints2 = new float[dCat2MajorGridPointsCount];
                int k = 0;
                for (int j = dCat2MajorGridPointsCount - 1; j >= 0; j--)
                {
                    aValueCatsPoints2[k++] = aValuesCat2PntList[j];
                }

                pnCat2MajorGridStripsPoints[0].Begin = pnRight.Z;
                pnCat2MajorGridStripsPoints[0].End = dCat2MajorGridPointsCount > 0 ? aValueCatsPoints2[0] : pnTop.Z;
                for (int j = 1; j < nGridPointCat1plus1 - 1; j++)
                {
                    pnCat2MajorGridStripsPoints[j].Begin = aValueCatsPoints2[j - 1];
                    pnCat2MajorGridStripsPoints[j].End = aValueCatsPoints2[j];
                }
                //
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].Begin = dCat2MajorGridPointsCount > 0 ? aValueCatsPoints2[dCat2MajorGridPointsCount - 1] : pnRight.Z;
                pnCat2MajorGridStripsPoints[nGridPointCat1plus1 - 1].End = pnTop.Z;

                // Strips lie in the plane y = Y - h/2; the Top wall requests reversed parity along
                // Z.
                pnVerticesStrips = CreateStripsXZ(pnCat1MajorGridStripsPoints, pnCat2MajorGridStripsPoints, pnBottom.Y, false, true);
            }

            #endregion

            // The solid triangles and the strip vertices are handed to the renderer together; when
            // both counts are 0 the strip array holds one cell covering the whole inner face.
            return xmhzi.m_rd.MakeWallDrawDataFromTriangleList(pnVerticesTriangles, pnVerticesStrips);
        }

        /// <summary>
        /// Tiles a face in a constant-Z plane: the first array argument gives X extents and the
        /// second Y extents, and every pair of intervals becomes one cell of two triangles (LT, RT,
        /// LB) and (RT, RB, LB), six vertices of one colour. Example: 3 X strips by 4 Y strips give
        /// 12 cells and 72 vertices.
        /// </summary>
        private PointFloat3DNormal[] CreateStripsXY(WallUtilityStruct[] pnCat2MajorGridStripsPoints, WallUtilityStruct[] pnCat1MajorGridStripsPoints, float fPosition, bool bReversedCross1Axis, bool bReversedCross2Axis)
        {
            int nGridPointCat2plus1 = pnCat2MajorGridStripsPoints.Length;
            int nGridPointCat1plus1 = pnCat1MajorGridStripsPoints.Length;

            // Four candidate colours: the material diffuse colour, the two strip colours, and
            // CalculateGradient from strip colour 1 toward strip colour 2 with argument 50;
            // GetStripColor picks one per cell.
            int color_back_int = m_material.xmiig.m_diffuseColor.ToArgb();
            int colorFront_int = this.m_colorGridStrip1.ToArgb();
            int colorBack_int = this.m_colorGridStrip2.ToArgb();
            int colorGradient_int = this.m_colorGridStrip1.CalculateGradient(this.m_colorGridStrip2, 50).ToArgb();
            int colorTri = 0;

            //Final result
            PointFloat3DNormal[] pnVerticesStrips =
             new PointFloat3DNormal[nGridPointCat2plus1 * nGridPointCat1plus1 * 6];

            //Point appending
            int a = 0;

            //Calculate which axes will be reversed
            int axis_cat2_reversed, tempReversed1Axis = (bReversedCross1Axis && nGridPointCat2plus1 > 1) ? 1 : 0;
            // A reversal value becomes 1 only when requested and the direction has more than one
            // strip, so a single strip is never recoloured by it.
            int axis_cat1_reversed, tempReversed2Axis = (bReversedCross2Axis && nGridPointCat1plus1 > 1) ? 1 : 0;

            SharpDX.Vector3 leftTopVect;
            SharpDX.Vector3 rightTopVect;
            SharpDX.Vector3 leftBottomVect;
            SharpDX.Vector3 rightBottomVect;
            
            // The normal is the Z unit vector signed toward the view centre: +1 for the Front wall
            // at negative Z and -1 for the only other caller, the Back wall.
            var backSign = -1;
            if (m_wallType == WallType.Front)
            {
                backSign = 1;
            }

            #region 2 Loops to generate stripes (4 vertices per stripe)

            // The reversal values are not changed inside the loops, so a cell's colour depends
            // only on j, k and these two constants.
            axis_cat2_reversed = tempReversed1Axis;
            for (int j = 0; j < nGridPointCat2plus1; j++)
            {
                axis_cat1_reversed = tempReversed2Axis;
                for (int k = 0; k < nGridPointCat1plus1; k++)
                {
                    colorTri = GetStripColor(color_back_int, colorFront_int, colorBack_int, colorGradient_int, axis_cat2_reversed, axis_cat1_reversed, j, k);                            

                    // Begin/End of the first array give the left and right X of the cell, and
                    // Begin/End of the second give its first and second Y.
                    leftTopVect = new SharpDX.Vector3(pnCat2MajorGridStripsPoints[j].Begin, pnCat1MajorGridStripsPoints[k].Begin, fPosition);
                    rightTopVect = new SharpDX.Vector3(pnCat2MajorGridStripsPoints[j].End, pnCat1MajorGridStripsPoints[k].Begin, fPosition);
                    leftBottomVect = new SharpDX.Vector3(pnCat2MajorGridStripsPoints[j].Begin, pnCat1MajorGridStripsPoints[k].End, fPosition);
                    rightBottomVect = new SharpDX.Vector3(pnCat2MajorGridStripsPoints[j].End, pnCat1MajorGridStripsPoints[k].End, fPosition);

                    #region fill vertices

                    // Only NZ is written for the normal; the X and Y normal components are left as
                    // allocated.
                    pnVerticesStrips[a].X = leftTopVect.X;
                    pnVerticesStrips[a].Y = leftTopVect.Y;
                    pnVerticesStrips[a].Z = leftTopVect.Z;
                    pnVerticesStrips[a].NZ = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = rightTopVect.X;
                    pnVerticesStrips[a].Y = rightTopVect.Y;
                    pnVerticesStrips[a].Z = rightTopVect.Z;
                    pnVerticesStrips[a].NZ = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = leftBottomVect.X;
                    pnVerticesStrips[a].Y = leftBottomVect.Y;
                    pnVerticesStrips[a].Z = leftBottomVect.Z;
                    pnVerticesStrips[a].NZ = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = rightTopVect.X;
                    pnVerticesStrips[a].Y = rightTopVect.Y;
                    pnVerticesStrips[a].Z = rightTopVect.Z;
                    pnVerticesStrips[a].NZ = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = rightBottomVect.X;
                    pnVerticesStrips[a].Y = rightBottomVect.Y;
                    pnVerticesStrips[a].Z = rightBottomVect.Z;
                    pnVerticesStrips[a].NZ = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = leftBottomVect.X;
                    pnVerticesStrips[a].Y = leftBottomVect.Y;
                    pnVerticesStrips[a].Z = leftBottomVect.Z;
                    pnVerticesStrips[a].NZ = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    #endregion
                }
            }
            #endregion

            return pnVerticesStrips;
        }

        /// <summary>
        /// Same tiling as CreateStripsXY in a constant-X plane: the first array gives Y extents,
        /// the second Z extents, and only NX carries the normal.
        /// </summary>
        private PointFloat3DNormal[] CreateStripsYZ(WallUtilityStruct[] pnCat2MajorGridStripsPoints, WallUtilityStruct[] pnCat1MajorGridStripsPoints, float fPosition, bool bReversedXAxis, bool bReversedZAxis)
        {
            int nGridPointCat2plus1 = pnCat2MajorGridStripsPoints.Length;
            int nGridPointCat1plus1 = pnCat1MajorGridStripsPoints.Length;

            // Colours are gathered the same way as in CreateStripsXY, so strips on side walls use
            // the same palette as the back wall.
            int color_back_int = m_material.xmiig.m_diffuseColor.ToArgb();
            int colorFront_int = this.m_colorGridStrip1.ToArgb();
            int colorBack_int = this.m_colorGridStrip2.ToArgb();
            int colorGradient_int = this.m_colorGridStrip1.CalculateGradient(this.m_colorGridStrip2, 50).ToArgb();
            int colorTri = 0;

            //Final result
            PointFloat3DNormal[] pnVerticesStrips =
             new PointFloat3DNormal[nGridPointCat2plus1 * nGridPointCat1plus1 * 6];

            //Point appending
            int a = 0;

            //Calculate which axes will be reversed
            int axis_cat2_reversed, tempReversed1Axis = (bReversedXAxis && nGridPointCat2plus1 > 1) ? 1 : 0;
            // Only the Right wall passes true here, for direction 2, so its Z parity flips when it
            // has more than one strip.
            int axis_cat1_reversed, tempReversed2Axis = (bReversedZAxis && nGridPointCat1plus1 > 1) ? 1 : 0;

            SharpDX.Vector3 leftTopVect;
            SharpDX.Vector3 rightTopVect;
            SharpDX.Vector3 leftBottomVect;
            SharpDX.Vector3 rightBottomVect;
            
            // Only the Left wall flips the normal to +X. All other walls that use this method get
            // -X.
            var backSign = -1;
            if (this.m_wallType == WallType.Left)
            {
                backSign = 1;
            }

            #region 2 Loops to generate stripes (4 vertices per stripe)

            axis_cat2_reversed = tempReversed1Axis;
            for (int j = 0; j < nGridPointCat2plus1; j++)
            {
                axis_cat1_reversed = tempReversed2Axis;
                for (int k = 0; k < nGridPointCat1plus1; k++)
                {
                    colorTri = GetStripColor(color_back_int, colorFront_int, colorBack_int, colorGradient_int, axis_cat2_reversed, axis_cat1_reversed, j, k);                            

                    // The fixed X plane comes first in each vector and the two interval arrays
                    // fill Y and Z.
                    leftTopVect = new SharpDX.Vector3(fPosition, pnCat2MajorGridStripsPoints[j].Begin, pnCat1MajorGridStripsPoints[k].Begin);
                    rightTopVect = new SharpDX.Vector3(fPosition, pnCat2MajorGridStripsPoints[j].End, pnCat1MajorGridStripsPoints[k].Begin);
                    leftBottomVect = new SharpDX.Vector3(fPosition, pnCat2MajorGridStripsPoints[j].Begin, pnCat1MajorGridStripsPoints[k].End);
                    rightBottomVect = new SharpDX.Vector3(fPosition, pnCat2MajorGridStripsPoints[j].End, pnCat1MajorGridStripsPoints[k].End);

                    #region fill vertices

                    pnVerticesStrips[a].X = leftTopVect.X;
                    pnVerticesStrips[a].Y = leftTopVect.Y;
                    pnVerticesStrips[a].Z = leftTopVect.Z;
                    pnVerticesStrips[a].NX = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = rightTopVect.X;
                    pnVerticesStrips[a].Y = rightTopVect.Y;
                    pnVerticesStrips[a].Z = rightTopVect.Z;
                    pnVerticesStrips[a].NX = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = leftBottomVect.X;
                    pnVerticesStrips[a].Y = leftBottomVect.Y;
                    pnVerticesStrips[a].Z = leftBottomVect.Z;
                    pnVerticesStrips[a].NX = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = rightTopVect.X;
                    pnVerticesStrips[a].Y = rightTopVect.Y;
                    pnVerticesStrips[a].Z = rightTopVect.Z;
                    pnVerticesStrips[a].NX = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = rightBottomVect.X;
                    pnVerticesStrips[a].Y = rightBottomVect.Y;
                    pnVerticesStrips[a].Z = rightBottomVect.Z;
                    pnVerticesStrips[a].NX = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = leftBottomVect.X;
                    pnVerticesStrips[a].Y = leftBottomVect.Y;
                    pnVerticesStrips[a].Z = leftBottomVect.Z;
                    pnVerticesStrips[a].NX = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    #endregion
                }
            }
            #endregion

            return pnVerticesStrips;
        }

        /// <summary>
        /// Same tiling in a constant-Y plane for floor and ceiling: the first array gives X
        /// extents, the second Z extents, and only NY carries the normal.
        /// </summary>
        private PointFloat3DNormal[] CreateStripsXZ(WallUtilityStruct[] pnCat2MajorGridStripsPoints, WallUtilityStruct[] pnCat1MajorGridStripsPoints, float fPosition, bool bReversedXAxis, bool bReversedZAxis)
        {
            int nGridPointCat2plus1 = pnCat2MajorGridStripsPoints.Length;
            int nGridPointCat1plus1 = pnCat1MajorGridStripsPoints.Length;

            int color_back_int = m_material.xmiig.m_diffuseColor.ToArgb();
            int colorFront_int = this.m_colorGridStrip1.ToArgb();
            int colorBack_int = this.m_colorGridStrip2.ToArgb();
            int colorGradient_int = this.m_colorGridStrip1.CalculateGradient(this.m_colorGridStrip2, 50).ToArgb();
            int colorTri = 0;

            //Final result
            PointFloat3DNormal[] pnVerticesStrips =
             new PointFloat3DNormal[nGridPointCat2plus1 * nGridPointCat1plus1 * 6];

            //Point appending
            int a = 0;

            //Calculate which axes will be reversed
            int axis_cat2_reversed, tempReversed1Axis = (bReversedXAxis && nGridPointCat2plus1 > 1) ? 1 : 0;
            int axis_cat1_reversed, tempReversed2Axis = (bReversedZAxis && nGridPointCat1plus1 > 1) ? 1 : 0;

            SharpDX.Vector3 leftTopVect;
            SharpDX.Vector3 rightTopVect;
            SharpDX.Vector3 leftBottomVect;
            SharpDX.Vector3 rightBottomVect;
            
            // +1 points up for the Bottom wall and -1 points down for the Top wall, so the normal
            // again faces into the view.
            var backSign = 1;
            if (this.m_wallType == WallType.Top)
            {
                backSign = -1;
            }

            #region 2 Loops to generate stripes (4 vertices per stripe)

            axis_cat2_reversed = tempReversed1Axis;
            for (int j = 0; j < nGridPointCat2plus1; j++)
            {
                axis_cat1_reversed = tempReversed2Axis;
                for (int k = 0; k < nGridPointCat1plus1; k++)
                {
                    colorTri = GetStripColor(color_back_int, colorFront_int, colorBack_int, colorGradient_int, axis_cat2_reversed, axis_cat1_reversed, j, k);
                    
                    // The fixed Y plane sits in the middle of each vector, between the X interval
                    // and the Z interval.
                    leftTopVect = new SharpDX.Vector3(pnCat2MajorGridStripsPoints[j].Begin, fPosition, pnCat1MajorGridStripsPoints[k].Begin);
                    rightTopVect = new SharpDX.Vector3(pnCat2MajorGridStripsPoints[j].End, fPosition, pnCat1MajorGridStripsPoints[k].Begin);
                    leftBottomVect = new SharpDX.Vector3(pnCat2MajorGridStripsPoints[j].Begin, fPosition, pnCat1MajorGridStripsPoints[k].End);
                    rightBottomVect = new SharpDX.Vector3(pnCat2MajorGridStripsPoints[j].End, fPosition, pnCat1MajorGridStripsPoints[k].End);

                    #region fill vertices
                    pnVerticesStrips[a].X = leftTopVect.X;
                    pnVerticesStrips[a].Y = leftTopVect.Y;
                    pnVerticesStrips[a].Z = leftTopVect.Z;
                    pnVerticesStrips[a].NY = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = rightTopVect.X;
                    pnVerticesStrips[a].Y = rightTopVect.Y;
                    pnVerticesStrips[a].Z = rightTopVect.Z;
                    pnVerticesStrips[a].NY = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = leftBottomVect.X;
                    pnVerticesStrips[a].Y = leftBottomVect.Y;
                    pnVerticesStrips[a].Z = leftBottomVect.Z;
                    pnVerticesStrips[a].NY = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = rightTopVect.X;
                    pnVerticesStrips[a].Y = rightTopVect.Y;
                    pnVerticesStrips[a].Z = rightTopVect.Z;
                    pnVerticesStrips[a].NY = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = rightBottomVect.X;
                    pnVerticesStrips[a].Y = rightBottomVect.Y;
                    pnVerticesStrips[a].Z = rightBottomVect.Z;
                    pnVerticesStrips[a].NY = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    //
                    pnVerticesStrips[a].X = leftBottomVect.X;
                    pnVerticesStrips[a].Y = leftBottomVect.Y;
                    pnVerticesStrips[a].Z = leftBottomVect.Z;
                    pnVerticesStrips[a].NY = backSign;
                    pnVerticesStrips[a++].Color = colorTri;

                    #endregion
                }
            }
            #endregion

            return pnVerticesStrips;
        }

        /// <summary>
        /// Function calculates stripe color based on dimension indexes and adjacent computation of strips.
        /// </summary>
        private int GetStripColor(int j_back_int, int j_front_int, int j_back2_int, int j_gradient_int, int cross1_axis_reversed, int cross2_axis_reversed, int i1, int i2)
        {
            // Builds a checkerboard from two parities: along direction 1 a cell is on when its
            // index, plus 1 if m_bShiftStrips1 is set, has a parity different from
            // cross1_axis_reversed, and direction 2 works the same way. Both on gives the gradient
            // colour, only direction 1 the first strip colour, only direction 2 the second,
            // neither the material colour.
            int result = 0;

            // Only direction 1 shifted: the pattern moves one cell along direction 1, so with no
            // reversal cell (0, 0) gets the first strip colour instead of the material colour.
            if (m_bShiftStrips1 && !m_bShiftStrips2)
            {
                if ((i1 + 1) % 2 != cross1_axis_reversed &&
                   (i2) % 2 != cross2_axis_reversed)
                {
                    result = j_gradient_int;
                }
                else if ((i1 + 1) % 2 != cross1_axis_reversed)
                {
                    result = j_front_int;
                }
                else if ((i2) % 2 != cross2_axis_reversed)
                {
                    result = j_back2_int;
                }
                else
                {
                    result = j_back_int;
                }
            }
            else if (!m_bShiftStrips1 && m_bShiftStrips2)
            {
                // Only direction 2 shifted: cell (0, 0) now gets the second strip colour because
                // (0 + 1) % 2 differs from 0.
                if ((i1) % 2 != cross1_axis_reversed &&
                   (i2 + 1) % 2 != cross2_axis_reversed)
                {
                    result = j_gradient_int;
                }
                else if ((i1) % 2 != cross1_axis_reversed)
                {
                    result = j_front_int;
                }
                else if ((i2 + 1) % 2 != cross2_axis_reversed)
                {
                    result = j_back2_int;
                }
                else
                {
                    result = j_back_int;
                }
            }
            else if (m_bShiftStrips1 && m_bShiftStrips2)
            {
                // Both shifted: cell (0, 0) becomes the gradient colour and (1, 1) the material
                // colour.
                if ((i1 + 1) % 2 != cross1_axis_reversed &&
                   (i2 + 1) % 2 != cross2_axis_reversed)
                {
                    result = j_gradient_int;
                }
                else if ((i1 + 1) % 2 != cross1_axis_reversed)
                {
                    result = j_front_int;
                }
                else if ((i2 + 1) % 2 != cross2_axis_reversed)
                {
                    result = j_back2_int;
                }
                else
                {
                    result = j_back_int;
                }
            }
            else
            {
                // No shift: with no reversal cells (0, 0), (1, 0), (0, 1), (1, 1) get the material
                // colour, strip colour 1, strip colour 2 and the gradient colour.
                if ((i1) % 2 != cross1_axis_reversed &&
                   (i2) % 2 != cross2_axis_reversed)
                {
                    result = j_gradient_int;
                }
                else if ((i1) % 2 != cross1_axis_reversed)
                {
                    result = j_front_int;
                }
                else if ((i2) % 2 != cross2_axis_reversed)
                {
                    result = j_back2_int;
                }
                else
                {
                    result = j_back_int;
                }
            }

            return result;
        }

        /// <summary>
        /// Does grid or custom labelling style in to fit to strip geometries.
        /// </summary>
        internal bool CalculateStripShift(Axis3DBase axis, int nGridsCount, ryeat wallGridStrip)
        {
            // Decides whether an axis's strip pattern must start one strip later, by folding the
            // first grid value into a period of two steps and testing how far it lies from the
            // period boundary. The decision is returned and also stored on the axis in xmjky; in
            // the multi-line path the measured step is cached in xmjkz.
            bool result = false;
            double tempAxisStep = 0;
            
            // With no grid lines the previously stored xmjky is returned unchanged and nothing is
            // recomputed.
            if (nGridsCount < 1)
            {
                return axis.xmjky;
            }

            //Ignore adjacent calculations
            if (nGridsCount < 2)
            {                
                // With one line there is no neighbour to measure a step from, so the step cached
                // by an earlier call in xmjkz is reused and the line's value comes from the first
                // custom tick or xmjls.
                tempAxisStep = axis.xmjkz;
                
                double initMaj = 0;
                if (axis.m_bCustomTicksEnabled)
                {
                    initMaj = axis.xmjlw[0].m_dValue;
                }
                else
                {
                    initMaj = axis.xmjls[0];
                }

                // The value is folded into one two-step period and measured from the nearer end.
                // Linear example, step 10, value 15: period 20, 15 % 20 = 15, the distance to 20
                // is 5, not above 10, so 15 stays; 2.5 < 15 gives true. Value 20: 20 % 20 = 0,
                // replaced by 20 since 20 - 0 > 10, then 20 - 20 < 1 snaps it to 0, giving false.
                double wallStrStep_DOUBLE = tempAxisStep * 2;
                // Math.Abs keeps the fold positive for negative values, since the C# remainder
                // takes the sign of the dividend.
                double tempAxisStrPos = Math.Abs(initMaj % wallStrStep_DOUBLE);
                if (tempAxisStep < Math.Abs(wallStrStep_DOUBLE - tempAxisStrPos))
                {
                    tempAxisStrPos = Math.Abs(wallStrStep_DOUBLE - tempAxisStrPos);
                }
                // Linear scales snap within a tenth of a step and need more than a quarter step to
                // shift; other scales use the looser half-step snap and half-step threshold.
                if (axis.m_scaleType == AxisScaleType.Linear)
                {
                    if (Math.Abs(wallStrStep_DOUBLE - tempAxisStrPos) < tempAxisStep / 10d)
                    {
                        tempAxisStrPos = 0;
                    }
                    if (tempAxisStep / 4d < tempAxisStrPos)
                    {
                        result = true;
                    }
                }
                else
                {
                    if (Math.Abs(wallStrStep_DOUBLE - tempAxisStrPos) < tempAxisStep / 2d)
                    {
                        tempAxisStrPos = 0;
                    }
                    if (tempAxisStep / 2d < tempAxisStrPos)
                    {
                        result = true;
                    }
                }

                // This path stores the result itself in xmjky, while the multi-line path below
                // stores its negation.
                axis.xmjky = result;

                return result;
            }

            //Adjacent strip calculations
            if (m_wallGridStrips == ryeat.cofnu || m_wallGridStrips == wallGridStrip)
            {
                //Resolve axisPrimary and use that to first range to avoid adjacent behavior flickering!
                double[] tempAxisRange = null;
                // Custom ticks are reduced to their distinct values, so range[1] - range[0] below
                // compares two different tick values; plain axes use xmjls as it is.
                if (axis.m_bCustomTicksEnabled)
                {
                    tempAxisRange = GetDistinctCustomTickValues(axis.m_listSortedCustomGrids);                        
                }
                else
                {
                    tempAxisRange = axis.xmjls;                        
                }

                bool bEmptyStrip = false;
                double tempAxisStart = 0;
                bool bReversed = axis.m_bReversed;
                bool bIsXAxis = (axis is AxisX3D);

                // The start comes from one end of the range: for X the first value, or the last
                // when reversed; for other axes the last value, or the first when reversed. A
                // start of exactly 0 is replaced by its neighbour and flagged with bEmptyStrip.
                if (axis.m_scaleType == AxisScaleType.Linear)
                {
                    //Use first overlay single not matching the wall end points (points are already reversed)
                    if (bIsXAxis)
                    {
                        if (bReversed)
                        {
                            tempAxisStart = tempAxisRange[nGridsCount - 1];
                            if (tempAxisStart == 0)
                            {
                                tempAxisStart = tempAxisRange[nGridsCount - 2];
                                bEmptyStrip = true;
                            }
                        }
                        else
                        {
                            tempAxisStart = tempAxisRange[0];
                            if (tempAxisStart == 0)
                            {
                                tempAxisStart = tempAxisRange[1];
                                bEmptyStrip = true;
                            }
                        }
                    }
                    else
                    {
                        if (bReversed)
                        {
                            tempAxisStart = tempAxisRange[0];
                            if (tempAxisStart == 0)
                            {
                                tempAxisStart = tempAxisRange[1];
                                bEmptyStrip = true;
                            }
                        }
                        else
                        {
                            tempAxisStart = tempAxisRange[nGridsCount - 1];
                            if (tempAxisStart == 0)
                            {
                                tempAxisStart = tempAxisRange[nGridsCount - 2];
                                bEmptyStrip = true;
                            }
                        }
                    }


                    // Example: range {0, 10, 20, 30}, X axis not reversed: start 0 is replaced by
                    // 10 with bEmptyStrip set; step 10, period 20, 10 % 20 = 10, distance 10 is
                    // not above 10, no snap, 2.5 < 10, so result = !bEmptyStrip = false.
                    tempAxisStep = tempAxisRange[1] - tempAxisRange[0];
                    double tempAxisStr2_DOUBLE = tempAxisStep * 2d;
                    double tempAxisStrPos = Math.Abs(tempAxisStart % tempAxisStr2_DOUBLE);

                    if (tempAxisStep < Math.Abs(tempAxisStr2_DOUBLE - tempAxisStrPos))
                    {
                        tempAxisStrPos = Math.Abs(tempAxisStr2_DOUBLE - tempAxisStrPos);
                    }

                    if (Math.Abs(tempAxisStr2_DOUBLE - tempAxisStrPos) < tempAxisStep / 10d)
                    {
                        tempAxisStrPos = 0;
                    }
                    if (tempAxisStep / 4d < tempAxisStrPos)
                    {
                        // A start that had to be replaced suppresses the shift even when the
                        // offset test passes.
                        result = !bEmptyStrip;
                    }
                }
                //logarithmic
                else
                {
                    // Logarithmic axes measure the step between the logs of two neighbouring
                    // values at the end chosen like the linear case; the returns above guarantee
                    // nGridsCount is at least 2 here.
                    double valueLog1_DOUBLE = 0;
                    double valueLog2_DOUBLE = 0;

                    //Use first overlay single not matching the wall end points (points are already reversed)
                    if (bIsXAxis)
                    {
                        if (bReversed)
                        {
                            valueLog1_DOUBLE = tempAxisRange[nGridsCount - 2];
                            valueLog2_DOUBLE = tempAxisRange[nGridsCount - 1];
                        }
                        else
                        {
                            valueLog1_DOUBLE = tempAxisRange[0];
                            valueLog2_DOUBLE = tempAxisRange[1];
                        }
                    }
                    else
                    {
                        if (bReversed)
                        {
                            valueLog1_DOUBLE = tempAxisRange[0];
                            valueLog2_DOUBLE = tempAxisRange[1];
                        }
                        else
                        {
                            valueLog1_DOUBLE = tempAxisRange[nGridsCount - 2];
                            valueLog2_DOUBLE = tempAxisRange[nGridsCount - 1];
                        }
                    }

                    // Example, base 10, values 10 and 100: logs 1 and 2, step 1, period 2, 1 % 2 =
                    // 1, no fold or snap since 2 - 1 is not below 0.5, and 0.5 < 1 gives true.
                    valueLog2_DOUBLE = Math.Log(valueLog2_DOUBLE, axis.m_dLogBase);
                    valueLog1_DOUBLE = Math.Log(valueLog1_DOUBLE, axis.m_dLogBase);

                    tempAxisStart = valueLog1_DOUBLE;
                    tempAxisStep = valueLog2_DOUBLE - valueLog1_DOUBLE;

                    double tempAxisStrLog2_DOUBLE = tempAxisStep * 2;
                    double tempAxisStrPos = Math.Abs(tempAxisStart % tempAxisStrLog2_DOUBLE);

                    if (tempAxisStep < Math.Abs(tempAxisStrLog2_DOUBLE - tempAxisStrPos))
                    {
                        tempAxisStrPos = Math.Abs(tempAxisStrLog2_DOUBLE - tempAxisStrPos);
                    }

                    if (Math.Abs(tempAxisStrLog2_DOUBLE - tempAxisStrPos) < tempAxisStep / 2d)
                    {
                        tempAxisStrPos = 0;
                    }
                    if (tempAxisStep / 2d < tempAxisStrPos)
                    {
                        result = true;
                    }
                }
            }

            // The stored flag is the inverse of the returned decision, and the step is cached for
            // the single-line path to reuse; when the strip mode skipped the calculation the axis
            // receives xmjky = true and xmjkz = 0.
            axis.xmjky = !result;
            axis.xmjkz = tempAxisStep;                        

            return result;
        }

        #region mouse move

        /// <summary>
        /// Keeps the ray so that IsPositionOver tests against it, then hands the event to the base
        /// handler with enBestHit.
        /// </summary>
        internal bool HandleDeviceEvent(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eTypeDeviceEvent, SharpDX.Ray device, ryeax enBestHit)
        {
            m_lastRay = device;

            return base.yspxp(e, eTypeDeviceEvent, enBestHit, true, false, false);
        }

        /// <summary>
        /// Returns false without a View3D in xmhzh or without xmhzi and its renderer; with useDIP
        /// the coordinates are first converted by ssbrd, and the result comes from the last stored
        /// ray against the bounding box.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (!(xmhzh is View3D) || xmhzi == null || xmhzi.m_rd == null)
            {
                return false;
            }

            float fDistance = 0;

            if (useDIP)
            {
                ssbrd(ref x, ref y);
            }

            return IsRayOver(x, y, m_lastRay, out fDistance);
        }

        /// <summary>
        /// A box of zero extent, as left by a skipped or unfinished CreateDrawData, never hits.
        /// Otherwise SharpDX's ray and box test decides, and fDistance is the distance from the ray
        /// origin to the returned point, meaningful only when the method returns true.
        /// </summary>
        internal bool IsRayOver(int x, int y, SharpDX.Ray device, out float fDistance)
        {
            fDistance = float.MaxValue;
            if ((m_boundingBox.Maximum - m_boundingBox.Minimum).LengthSquared() == 0)
            {
                return false;
            }
            SharpDX.Vector3 posTest = new SharpDX.Vector3();
            bool bHit = device.Intersects(ref m_boundingBox, out posTest);
            fDistance = SharpDX.Vector3.Distance(device.Position, posTest);            
            return bHit;
        }
        #endregion

        /// <summary>
        /// The base version produces no grid data and derived walls can override it; with all six
        /// outputs null, CreateDrawData builds neither grid lines nor strip boundaries.
        /// </summary>
        internal virtual void CalculateGridPoints(
            out int[] aCatDimIndex1,
            out int[] aCatDimIndex2,
            out SharpDX.Vector3[] vecAxisMajorXYZ,
            out SharpDX.Vector3[]  vecAxisMinorXYZ,
            out SharpDX.Vector3[]  vecAxisMajorZYX,
            out SharpDX.Vector3[]  vecAxisMinorZYX)
        {
            aCatDimIndex1 = null;
            aCatDimIndex2 = null;
            vecAxisMajorXYZ = null;
            vecAxisMinorXYZ = null;
            vecAxisMajorZYX = null;
            vecAxisMinorZYX = null;
        }

        /// <summary>
        /// Appends to aCatDimIndex the list index of the first visible tick whose value equals
        /// value exactly, advancing catIndex; nothing is written when no tick matches or the array
        /// is full. Example: ticks [5 hidden, 5 visible, 7] with value 5 record index 1.
        /// </summary>
        protected void UpdateCustomTickIndex(int[] aCatDimIndex, ref int catIndex, double value, IList<CustomAxisTick> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                CustomAxisTick tick = list[i];

                if (tick.m_bVisible
                    && tick.m_dValue == value 
                    && catIndex < aCatDimIndex.Length)
                {
                    aCatDimIndex[catIndex++] = i;
                    break;
                }
            }
        }

        /// <summary>
        /// With AutoHide off the wall is never hidden. Otherwise the wall counts as hidden when the
        /// vector from its centre to the camera position has a positive dot product with its
        /// outward normal, which means the camera is on the wall's outer side.
        /// </summary>
        internal bool IsHiddenByCamera(SharpDX.Vector3 posLook)
        {
            if (!m_bAutoHide)
            {
                return false;
            }

            SharpDX.Vector3 posVisualCenter = new SharpDX.Vector3();
            SharpDX.Vector3 wallNormal = m_wallNormal;
            SharpDX.Vector3 camToWall = new SharpDX.Vector3();
            bool bHiding = false;
            
            // Without xmhzh the method returns false, so a wall not yet placed in a view is never
            // hidden.
            if (xmhzh != null)
            {
                View3D view = xmhzh as View3D;
                var fWidth = (float)view.m_dimensions.m_dWidth;
                var fHeight = (float)view.m_dimensions.m_dHeight;
                var fDepth = (float)view.m_dimensions.m_dDepth;

                if (view.Camera.m_eProjection == ProjectionType.Perspective)
                {
                    switch (m_wallType)
                    {
                        case WallType.Front:

                            // In perspective the wall centre lies on the view boundary itself, not
                            // at the slab centre, so thickness does not affect the test.
                            posVisualCenter = new SharpDX.Vector3(0, 0, -(fDepth / 2f));
                            break;

                        case WallType.Back:

                            posVisualCenter = new SharpDX.Vector3(0, 0, fDepth / 2f);
                            break;

                        case WallType.Left:

                            posVisualCenter = new SharpDX.Vector3(-(fWidth / 2f), 0, 0);
                            break;

                        case WallType.Right:

                            posVisualCenter = new SharpDX.Vector3(fWidth / 2f, 0, 0);
                            break;

                        case WallType.Top:

                            posVisualCenter = new SharpDX.Vector3(0, fHeight / 2f, 0);
                            break;

                        case WallType.Bottom:

                            posVisualCenter = new SharpDX.Vector3(0, -(fHeight / 2f), 0);
                            break;
                    }

                    // Example, depth 80: Front centre (0, 0, -40), normal (0, 0, -1); a camera at
                    // (0, 0, -100) gives (0, 0, -60) and dot 60 > 0, so hidden; at (0, 0, 100) the
                    // dot is -140 and the wall is shown.
                    camToWall = posLook - posVisualCenter;

                }
                else if (view.Camera.m_eProjection == ProjectionType.Orthographic
                    || view.Camera.m_eProjection == ProjectionType.OrthographicLegacy)
                {
                    // Orthographic views use the fixed direction (0, 0, -1) and transform the
                    // normal as a direction by view.m_camera.xmijd, so the answer depends only on
                    // the wall's orientation, not on camera distance.
                    camToWall = new SharpDX.Vector3(0, 0, -1);
                    wallNormal = SharpDX.Vector3.TransformNormal(wallNormal, view.m_camera.xmijd);
                }
                else
                {                    
                    // Any other projection type throws a ChartException instead of returning a
                    // value.
                    throw new ChartException(this, MessageType.MissingImplementation, ryehn.relyo(52741), true);
                }

                bHiding = SharpDX.Vector3.Dot(camToWall, wallNormal) > 0;
            }

            return bHiding;
        }

        /// <summary>
        /// Maps each of the six types to the outward unit axis on the side where CreateDrawData
        /// places the slab, e.g. Bottom gives (0, -1, 0); any other value throws ArgumentException.
        /// </summary>
        private static SharpDX.Vector3 GetWallNormal(WallType m_wallType)
        {
            SharpDX.Vector3 posWallNormal;

            switch (m_wallType)
            {
                case WallType.Front:

                    posWallNormal = new SharpDX.Vector3(0, 0, -1);
                    break;

                case WallType.Back:

                    posWallNormal = new SharpDX.Vector3(0, 0, 1);
                    break;

                case WallType.Left:

                    posWallNormal = new SharpDX.Vector3(-1, 0, 0);
                    break;

                case WallType.Right:

                    posWallNormal = new SharpDX.Vector3(1, 0, 0);
                    break;

                case WallType.Top:

                    posWallNormal = new SharpDX.Vector3(0, 1, 0);
                    break;

                case WallType.Bottom:

                    posWallNormal = new SharpDX.Vector3(0, -1, 0);
                    break;

                default:
                    throw new ArgumentException(ryehn.relyo(52978));
            }

            return posWallNormal;
        }
        
        #region IChartManagerObject Members

        /// <summary>
        /// A notification whose e is the wall's own material marks the wall dirty before
        /// forwarding; the wall passes itself as the sender to the base.
        /// </summary>
        internal override void yspxn(object sender, object e, uint uPropChangeFlags, string propertyName)
        {
            if (e == m_material)
            {
                m_bDirty = true;
            }

            base.yspxn(this, e, uPropChangeFlags, propertyName);
        }

        internal override bool yspxo(IChartNodeInt owner)
        {
            var ret = base.yspxo(owner);

            // The base result feeds m_bDirty, but the material's result only joins the return
            // value.
            m_bDirty |= ret;

            if (m_material != null)
            {
                ret |= m_material.yspxo(this);
            }

            return ret;
        }

        #endregion

        #region internal grid calculations

        /// <summary>
        /// Returns an empty string rather than a type name or description.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Keeps the first occurrence of each value in its original order, comparing doubles
        /// exactly; Contains makes the loop quadratic in the value count. Example: {0, 10, 10, 20}
        /// gives {0, 10, 20}.
        /// </summary>
        internal double[] GetDistinctMajorValues(Axis3DBase axis)
        {
            List<double> range_list = new List<double>();

            double[] ranges = axis.xmjls;
            foreach (double d in ranges)
            {
                if (!range_list.Contains(d))
                {
                    range_list.Add(d);
                }
            }

            return range_list.ToArray();
        }

        /// <summary>
        /// Same first-occurrence filtering over the ticks' m_dValue, regardless of tick visibility
        /// or style.
        /// </summary>
        internal double[] GetDistinctCustomTickValues(IList<CustomAxisTick> customTicks)
        {
            List<double> range_list = new List<double>();

            foreach (CustomAxisTick tick in customTicks)
            {
                if (!range_list.Contains(tick.m_dValue))
                {
                    range_list.Add(tick.m_dValue);
                }
            }

            return range_list.ToArray();
        }

        #endregion
        #region x_ property setters

        /// <summary>
        /// Converts the render-side colour back to a WPF Color through jdozb, so the value reflects
        /// the last SetGridStripColor1 or deserialization.
        /// </summary>
        public Color GetGridStripColor1()
        {
            ColorRD temp = this.m_colorGridStrip1;
            return temp.jdozb();
        }

        public Color GetGridStripColor2()
        {
            ColorRD temp = this.m_colorGridStrip2;
            return temp.jdozb();
        }

        /// <summary>
        /// Keeps the UI and render colours in step, mirrors the colour into the subclass property
        /// for the first grid direction (X for WallXY and WallXZ, Y for WallYZ), then marks the
        /// wall dirty and raises a notification with an empty property name.
        /// </summary>
        public void SetGridStripColor1(Color color)
        {
            m_colorWallGridDim1UI = color;
            m_colorGridStrip1 = m_colorWallGridDim1UI.jdoza();

            if (this is WallXY)
            {
                (this as WallXY).SetCurrentValue(WallXY.GridStripColorXProperty, color);
            }
            else if (this is WallXZ)
            {
                (this as WallXZ).SetCurrentValue(WallXZ.GridStripColorXProperty, color);
            }
            else if (this is WallYZ)
            {
                (this as WallYZ).SetCurrentValue(WallYZ.GridStripColorYProperty, color);
            }
            m_bDirty = true;
            yspxn(this, this, 0, "");
        }

        /// <summary>
        /// Same as SetGridStripColor1 for the second direction: Y for WallXY, Z for WallXZ and
        /// WallYZ.
        /// </summary>
        public void SetGridStripColor2(Color color)
        {
            m_colorWallGridDim2UI = color;
            m_colorGridStrip2 = m_colorWallGridDim2UI.jdoza();

            if (this is WallXY)
            {
                (this as WallXY).SetCurrentValue(WallXY.GridStripColorYProperty, color);
            }
            else if (this is WallXZ)
            {
                (this as WallXZ).SetCurrentValue(WallXZ.GridStripColorZProperty, color);
            }
            else if (this is WallYZ)
            {
                (this as WallYZ).SetCurrentValue(WallYZ.GridStripColorZProperty, color);
            }
            m_bDirty = true;
            yspxn(this, this, 0, "");
        }

        /// <summary>
        /// Every property callback below follows one pattern: ignore an unchanged value, copy the
        /// new value into its backing field, then call ckvgs(0, null); transparency and thickness
        /// also raise m_bDirty.
        /// </summary>
        internal static void OnFullTransparentChanged(DependencyObject x, DependencyPropertyChangedEventArgs e)
        {
            WallBase t = (WallBase)x;
            var newValue = (bool)e.NewValue;
            if (t.m_bFullTransparent == newValue)
            {
                return;
            }
            t.m_bFullTransparent = newValue;
            t.m_bDirty = true;
            t.ckvgs(0, null);
        }

        internal static void OnVisibleChanged(DependencyObject x, DependencyPropertyChangedEventArgs e)
        {
            WallBase t = (WallBase)x;
            var newValue = (bool)e.NewValue;
            if (t.m_bVisible == newValue)
            {
                return;
            }
            // CreateDrawData reads m_bVisible, so this field decides whether the next build
            // produces any geometry.
            t.m_bVisible = newValue;
            t.ckvgs(0, null);
        }

        internal static void OnAutoHideChanged(DependencyObject x, DependencyPropertyChangedEventArgs e)
        {
            WallBase t = (WallBase)x;
            var newValue = (bool)e.NewValue;
            if (t.m_bAutoHide == newValue)
            {
                return;
            }
            // IsHiddenByCamera reads this field, and CreateDrawData asks that method whether to
            // extend over a neighbour.
            t.m_bAutoHide = newValue;
            t.ckvgs(0, null);
        }

        internal static void OnThicknessChanged(DependencyObject x, DependencyPropertyChangedEventArgs e)
        {
            WallBase t = (WallBase)x;
            var newValue = (double)e.NewValue;
            if (t.m_dThickness == newValue)
            {
                return;
            }
            // The new thickness sizes this slab and the stretch of neighbouring slabs on the next
            // build.
            t.m_dThickness = newValue;
            t.m_bDirty = true;
            t.ckvgs(0, null);
        }

        internal static void OnMaterialChanged(DependencyObject x, DependencyPropertyChangedEventArgs e)
        {
            WallBase t = (WallBase)x;
            var newValue = (Material3D)e.NewValue;
            if (t.m_material == newValue)
            {
                return;
            }
            // SetMaterial substitutes a default material for null, so after this callback
            // m_material is non-null.
            t.SetMaterial(newValue);
            t.ckvgs(0, null);
        }

        /// <summary>
        /// Negative thicknesses clamp to 0, e.g. -3 becomes 0; a zero-thick wall then adds no
        /// stretch to its neighbours because its thickness is what they add.
        /// </summary>
        internal static object CoerceThickness(DependencyObject x, object o)
        {
            var newValue = (double)o;
            if (newValue < 0)
            {
                newValue = 0;
            }
            return newValue;
        }        

        #endregion

        #region x_ properties

        [Description("Gets or sets if the wall is FullTransparent or not. This is a dependency property.")]
        [DefaultValue(false)]
        public bool FullTransparent
        {
            // The getter reads the dependency property; the backing field m_bFullTransparent is
            // updated by OnFullTransparentChanged.
            get { return (bool)GetValue(FullTransparentProperty); }
            set { SetValue(FullTransparentProperty, value); }
        }

        [Description("Gets or sets if the wall is visible or not. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            // Setting this routes through OnVisibleChanged into m_bVisible, the field that
            // CreateDrawData checks.
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        [Description("Gets or sets if hides the wall if it gets between the camera and chart contents. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AutoHide
        {
            // Setting this routes through OnAutoHideChanged into m_bAutoHide, which
            // IsHiddenByCamera reads.
            get { return (bool)GetValue(AutoHideProperty); }
            set { SetValue(AutoHideProperty, value); }
        }

        [Description("Gets or sets thickness of the wall. This is a dependency property.")]
        [DefaultValue(typeof(double), "2")]
        public double Thickness
        {
            // Values pass through CoerceThickness before OnThicknessChanged stores them, so the
            // backing field is never negative.
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        [Description("Gets or sets wall material. This is a dependency property.")]
        public Material3D Material
        {
            // A null value set here is replaced by a default material inside SetMaterial.
            get { return (Material3D)GetValue(MaterialProperty); }
            set { SetValue(MaterialProperty, value); }
        }

        #endregion

        #endregion

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // WPF Freezable cloning creates the new object through this override; the
            // parameterless constructor leaves m_wallType at its default until copied state
            // replaces it.
            return new WallBase();
        }

        #region dp

        /// <summary>
        /// The DependencyProperty for <see cref="WallBase.Visible"/> Property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            ryehn.relyo(52929), typeof(bool), typeof(WallBase), new PropertyMetadata(true, OnVisibleChanged));

        /// <summary>
        /// The DependencyProperty for <see cref="WallBase.FullTransparent"/> Property.
        /// </summary>
        public static readonly DependencyProperty FullTransparentProperty = DependencyProperty.Register(
            ryehn.relyo(52937), typeof(bool), typeof(WallBase), new PropertyMetadata(false, OnFullTransparentChanged));

        /// <summary>
        /// The DependencyProperty for <see cref="WallBase.AutoHide"/> Property.
        /// </summary>
        public static readonly DependencyProperty AutoHideProperty = DependencyProperty.Register(
            ryehn.relyo(52953), typeof(bool), typeof(WallBase), new PropertyMetadata(true, OnAutoHideChanged));

        /// <summary>
        /// The DependencyProperty for <see cref="WallBase.Thickness"/> Property.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty = ChartNode.ckvgk<double, WallBase>(
            ryehn.relyo(52896), 2.0, new PropertyChangedCallback(OnThicknessChanged), new ChartNode.mowsf(CoerceThickness), null);

        /// <summary>
        /// The DependencyProperty for <see cref="WallBase.Material"/> Property.
        /// </summary>
        public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register(
            ryehn.relyo(52918), typeof(Material3D), typeof(WallBase),
                new PropertyMetadata(null, OnMaterialChanged));

        #endregion

        /// <summary>
        /// One interval along a face edge, from Begin to End in world units on whichever axis the
        /// caller fills; arrays of these describe consecutive strips, and the CreateStrips methods
        /// combine two such arrays into grid cells.
        /// </summary>
        private struct WallUtilityStruct
        {
            [Description("Begin data.")]
            public float Begin;
            [Description("End data.")]
            public float End;
        }
    }
    #endregion
}
