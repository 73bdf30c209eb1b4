/*
 * Models a vertical prism for a 3D chart view: a polygon given by X and Z points is extruded along
 * Y between YMin and YMax and drawn as top and bottom faces plus side walls. Property callbacks
 * copy each new value into a mirror field and mark the object dirty; new points lose consecutive
 * duplicates and discard cached geometry. CalculateDataDrawData centers the points in world space
 * around m_pointOffset, triangulates them and builds draw data. UpdateMatrix rotates and places
 * that local geometry and refreshes hit-test buffers, which the IsPositionOver overloads and the
 * data cursor then use.
 */
using System.Runtime.CompilerServices;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using RE = Arction.RenderingEngine;
using RD = Arction.RenderingDefinitions;


using SharpDX;
using System.Collections;



namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>Polygon in 3D.</summary>
    [Description("Polygon in 3D.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    public class Polygon3D
        : HighlightingItemBase, IDataCursor<PointDouble3D>
    {
        #region Fields (public)

        /// <summary><para>Gets or sets rotation of polygon.</para><para>This is a dependency property.</para></summary>
        [Description("Gets or sets rotation of polygon. This is a dependency property.")]
        public PointDoubleXYZ Rotation
        {
            // Angles are in degrees about the X, Y and Z axes; UpdateMatrix converts them to
            // radians, using Y as yaw, X as pitch and Z as roll. Assigning null makes the change
            // callback install a fresh zero rotation owned by this polygon.
            get
            {
                return (PointDoubleXYZ)GetValue(RotationProperty);
            }

            set
            {
                SetValue(RotationProperty, value);
            }
        }

        /// <summary><para>Gets or sets X axis binding.</para><para>This is a dependency property.</para></summary>
        [Description("Gets or sets X axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding
        {
            // Primary selects the owner view's primary X axis and any other value selects the
            // secondary one, both in SetAxes and in SetXAxisBindingWithoutUpdate; that axis maps X
            // data values to world positions.
            get
            {
                return (Axis3DBinding)GetValue(XAxisBindingProperty);
            }

            set
            {
                SetValue(XAxisBindingProperty, value);
            }
        }


        /// <summary><para>Gets or sets Y axis binding.</para><para>This is a dependency property.</para></summary>
        [Description("Gets or sets Y axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding
        {
            // Chooses the Y axis that maps YMin and YMax to world heights; values other than
            // Primary pick the secondary axis.
            get
            {
                return (Axis3DBinding)GetValue(YAxisBindingProperty);
            }

            set
            {
                SetValue(YAxisBindingProperty, value);
            }
        }


        /// <summary><para>Gets or sets Z axis binding.</para><para>This is a dependency property.</para></summary>
        [Description("Gets or sets Z axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding
        {
            // Chooses the Z axis used when mapping the Z of each point to world space; values
            // other than Primary pick the secondary axis.
            get
            {
                return (Axis3DBinding)GetValue(ZAxisBindingProperty);
            }

            set
            {
                SetValue(ZAxisBindingProperty, value);
            }
        }

        /// <summary><para>Gets or sets material.</para><para>This is a dependency property.</para></summary>
        [Description("Gets or sets material. This is a dependency property.")]
        public Material3D Material
        {
            // Colors and specular power are copied into the draw data when geometry is built, so a
            // change to the material's own properties discards that data. Assigning null installs
            // a new default Material3D instead.
            get
            {
                return (Material3D)GetValue(MaterialProperty);
            }

            set
            {
                SetValue(MaterialProperty, value);
            }
        }

        /// <summary><para>Gets or sets series points.</para><para>This is a dependency property.</para></summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public Polygon3DPoint[] Points
        {
            // Returns the stored array after consecutive points sharing both X and Z were dropped,
            // which can be a different instance from the one assigned. Only X and Z of each point
            // are read here, and fewer than three remaining points draw nothing.
            get
            {
                return (Polygon3DPoint[])GetValue(PointsProperty);
            }

            set
            {
                SetValue(PointsProperty, value);
            }
        }

        /// <summary><para>Gets or sets YMin.</para><para>This is a dependency property.</para></summary>
        [Description("Gets or sets YMin. This is a dependency property.")]
        [DefaultValue(0.0d)]
        public double YMin
        {
            // Lower bound, in Y axis units, of the walls; mapped through the bound Y axis to the
            // bottom face height. Changing it rebuilds geometry because heights are baked into the
            // draw data.
            get
            {
                return (double)GetValue(YMinProperty);
            }

            set
            {
                SetValue(YMinProperty, value);
            }
        }

        /// <summary><para>Gets or sets YMax.</para><para>This is a dependency property.</para></summary>
        [Description("Gets or sets YMax. This is a dependency property.")]
        [DefaultValue(50.0d)]
        public double YMax
        {
            // Upper bound of the walls, mapped to the top face height. The vertical center used as
            // the translation Y is the midpoint of the mapped YMin and YMax positions.
            get
            {
                return (double)GetValue(YMaxProperty);
            }

            set
            {
                SetValue(YMaxProperty, value);
            }
        }


        /// <summary><para>Gets or sets if polygon is visible.</para><para>This is a dependency property.</para></summary>
        [Description("Gets or sets if polygon is visible. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            // GetNearestDataPoint returns the default point while this is false; changing it marks
            // the object dirty but keeps the cached geometry.
            get
            {
                return (bool)GetValue(VisibleProperty);
            }

            set
            {
                SetValue(VisibleProperty, value);
            }
        }

        /// <summary><para>Cursor tracking enabled</para><para>This is a dependency property.</para></summary>
        [Description("Cursor tracking enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            // Its change callback is the shared one in UserInteractiveObject; the hit tests in
            // this class read m_bEnableCursorTracking rather than this property.
            get
            {
                return (bool)GetValue(CursorTrackEnabledProperty);
            }

            set
            {
                SetValue(CursorTrackEnabledProperty, value);
            }
        }


        #endregion Fields (public)


        #region Fields (internal)


        // dependency properties
        internal PointDoubleXYZ m_rotation = null;
        /// <summary>
        /// Mirrors of the binding properties; the change callbacks compare against them to skip
        /// repeated values, and SetAxes reads them to pick axes.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding = Axis3DBinding.Primary;
        internal Axis3DBinding m_yAxisBinding = Axis3DBinding.Primary;
        internal Axis3DBinding m_zAxisBinding = Axis3DBinding.Primary;
        /// <summary>
        /// Owned by this polygon: disposed when a different material replaces it or when the
        /// polygon is disposed.
        /// </summary>
        internal Material3D m_material = null;
        /// <summary>
        /// Cached draw data for faces and walls, plus the grid variant returned with it;
        /// SetDataInvalidated disposes and nulls both, CalculateDataDrawData rebuilds them. This
        /// and the other renderer and derived state are not serialized.
        /// </summary>
        [NonSerialized]
        internal RE.DrawData m_dataDrawData = null;
        [NonSerialized]
        internal RE.DrawData m_dataDrawDataGrid = null;
        /// <summary>
        /// Point count after duplicate removal; it matches the lengths of m_aPoints and
        /// m_cleanedPoints and bounds the wall loops.
        /// </summary>
        [NonSerialized]
        internal int m_iNumberOfDataPoints2D = 0;
        /// <summary>
        /// World center of the polygon: X and Z are the middle of the converted points' bounding
        /// box, Y is the middle of the mapped YMin and YMax. Geometry is built relative to it and
        /// it is the translation in m_matrix.
        /// </summary>
        [NonSerialized]
        internal PointFloatXYZ m_pointOffset = new PointFloatXYZ();
        /// <summary>
        /// Local-to-world transform built by UpdateMatrix and handed to the renderer when the
        /// hit-test buffers are updated.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_matrix = SharpDX.Matrix.Identity;
        /// <summary>
        /// True until CalculateDataDrawData finishes a full build; SetDataInvalidated and an owner
        /// change set it again.
        /// </summary>
        [NonSerialized]
        internal bool m_bDataPointsDirty = true;
        /// <summary>
        /// Guards assignment, duplicate removal and counting of m_aPoints in
        /// SetPointsWithoutUpdate.
        /// </summary>
        internal object m_lockDataPoints = new object();
        /// <summary>
        /// World X and Z of every point minus the center offset, in the same order and count as
        /// m_aPoints, so the wall loops can index both with one counter.
        /// </summary>
        [NonSerialized]
        internal Polygon3DPoint[] m_cleanedPoints; // converted points
        /// <summary>
        /// Triangle list from the map converter, three consecutive entries per triangle, in the
        /// same centered X and Z space as m_cleanedPoints.
        /// </summary>
        [NonSerialized]
        internal Polygon3DPoint[] m_pointsAfterLODMapConversion;
        /// <summary>
        /// Mirror values of YMin and YMax; the initializers 0 and 50 match the registered property
        /// defaults.
        /// </summary>
        internal double m_dYMin = 0d;
        internal double m_dYMax = 50d;
        /// <summary>
        /// Current points after duplicate removal; null until points are assigned.
        /// </summary>
        internal Polygon3DPoint[] m_aPoints = null;
        /// <summary>
        /// Hit-test buffers filled by the renderer in CalculateDataMousePoints; they start as empty
        /// arrays so the hit test has arrays before the first update.
        /// </summary>
        [NonSerialized]
        private SharpDX.Vector3[] m_pointsDrawMouseBefore = new SharpDX.Vector3[0];
        [NonSerialized]
        private SharpDX.Vector3[] m_pointsDrawMouseAfter = new SharpDX.Vector3[0];
        /// <summary>
        /// Owner view cached on the first geometry build and used to copy the camera location into
        /// m_localCameraRef.
        /// </summary>
        [NonSerialized]
        private View3D m_tempViewRef;
        [NonSerialized]
        private SharpDX.Vector3 m_localCameraRef;
        /// <summary>
        /// Axes resolved from the owner's primary or secondary axes according to the bindings; null
        /// until an owning View3D is known.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_xAxis = null;
        [NonSerialized]
        internal Axis3DBase m_yAxis = null;
        [NonSerialized]
        internal Axis3DBase m_zAxis = null;


        // List for converting points with LODMapconverter.
        // This is a member variable to avoid placing it on stack at every update.
        [NonSerialized]
        internal List<PointDouble2D> m_listDataPointsConvertedTemp = new List<PointDouble2D>();


        #endregion Fields (internal)


        #region Constructors (public)

        /// <summary>
        /// Base constructor.
        /// </summary>
        public Polygon3D()
            : base()
        {
            // Default
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;

            // If no owner is set, SetAxes in Init returns at once and the axes stay null until
            // SetOwnerInternal or CalculateDataDrawData resolves them.
            Init();
        }

        /// <summary>
        /// Constructor with owner.
        /// </summary>
        /// <param name="owner"></param>
        public Polygon3D(View3D owner)
            : base(owner)
        {
            // Default
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;

            // Pushing the bindings into the properties fires their callbacks, which find the
            // fields already equal and return without SetDirty; the axes are then resolved once by
            // SetAxes in Init.
            SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

            Init();
        }

        /// <summary>
        /// Constructor with owner and explicit axis bindings.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="xAxis"></param>
        /// <param name="yAxis"></param>
        /// <param name="zAxis"></param>
        public Polygon3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            // Fields are written before SetCurrentValue so the callbacks see equal values and
            // return early instead of resolving axes twice.
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;

            SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

            Init();
        }

        #endregion Constructors (public)


        #region Methods (internal)


        /// <summary>
        /// Initializes this object.
        /// </summary>
        private void Init()
        {
            // Material and rotation come first; SetCurrentValue inside each helper fires the
            // change callback, which finds the same instance already stored and returns without
            // disposing it.
            CreateMaterialWithoutUpdate();
            CreateRotationWithoutUpdate();
            SetAxes();
        }

        /// <summary>
        /// Owned children are disposed only on the disposing path, but the references are cleared
        /// on both paths before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_rotation != null)
                {
                    m_rotation.Dispose();
                }
                if (m_material != null)
                {
                    m_material.Dispose();
                }
                if (m_pointOffset != null)
                {
                    m_pointOffset.Dispose();
                }
            }
            m_rotation = null;
            m_material = null;
            m_pointOffset = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and assigns material without update.
        /// </summary>
        private void CreateMaterialWithoutUpdate()
        {
            // The new material receives this polygon; MaterialPropertyChanged then sees the same
            // instance in m_material and returns, so nothing is disposed or marked dirty.
            m_material = new Material3D(this);
            SetCurrentValue(MaterialProperty, m_material);
        }

        /// <summary>
        /// Creates and assigns rotation without update.
        /// </summary>
        private void CreateRotationWithoutUpdate()
        {
            // Zero angles produce an identity rotation in UpdateMatrix.
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(RotationProperty, m_rotation);
        }

        /// <summary>
        /// Assigns rotation without update.
        /// </summary>
        private void SetRotationWithoutUpdate(PointDoubleXYZ rotation)
        {
            // The previous rotation is disposed only when a different instance replaces it, so
            // reassigning the same object keeps it usable.
            if (m_rotation != null && m_rotation != rotation)
            {
                m_rotation.Dispose();
            }
            m_rotation = rotation;
            if (m_rotation != null)
            {
                m_rotation.SetOwnerInternal(this);
            }
            else
            {
                // Null is replaced by a new zero rotation; its SetCurrentValue re-enters
                // RotationPropertyChanged, which returns because m_rotation already holds it, so
                // the property does not stay null.
                CreateRotationWithoutUpdate();
            }
        }

        /// <summary>
        /// Assigns X axis binding without update.
        /// </summary>
        private void SetXAxisBindingWithoutUpdate(Axis3DBinding xAxisBinding)
        {
            // The binding is stored even without a View3D owner; the axis reference is only
            // changed when the owner is a View3D, otherwise the previous m_xAxis remains.
            m_xAxisBinding = xAxisBinding;
            View3D view = m_owner as View3D;
            if (view == null)
            {
                return;
            }
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_xAxis = view.m_XAxisPrimary3D;
            }
            else
            {
                m_xAxis = view.m_XAxisSecondary3D;
            }
        }

        /// <summary>
        /// Assigns Y axis binding without update.
        /// </summary>
        /// <param name="yAxisBinding"></param>
        private void SetYAxisBindingWithoutUpdate(Axis3DBinding yAxisBinding)
        {
            // Same as for X: the binding is always stored, the axis reference only when the owner
            // is a View3D.
            m_yAxisBinding = yAxisBinding;
            View3D view = m_owner as View3D;
            if (view == null)
            {
                return;
            }
            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_yAxis = view.m_YAxisPrimary3D;
            }
            else
            {
                m_yAxis = view.m_YAxisSecondary3D;
            }
        }

        /// <summary>
        /// Assigns Z axis binding without update.
        /// </summary>
        /// <param name="zAxisBinding"></param>
        private void SetZAxisBindingWithoutUpdate(Axis3DBinding zAxisBinding)
        {
            // Same as for X and Y, applied to the Z axis reference.
            m_zAxisBinding = zAxisBinding;
            View3D view = m_owner as View3D;
            if (view == null)
            {
                return;
            }
            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_zAxis = view.m_ZAxisPrimary3D;
            }
            else
            {
                m_zAxis = view.m_ZAxisSecondary3D;
            }
        }

        /// <summary>
        /// Assigns Material without update.
        /// </summary>
        private void SetMaterialWithoutUpdate(Material3D material)
        {
            // The old material is disposed only when a different instance replaces it.
            if (m_material != null && m_material != material)
            {
                m_material.Dispose();
            }
            m_material = material;
            if (m_material != null)
            {
                m_material.SetOwnerInternal(this);
            }
            else
            {
                // Null is replaced by a new default material; the nested property callback finds
                // it already stored and returns.
                CreateMaterialWithoutUpdate();
            }
        }


        /// <summary>
        /// Method for setting points without updating polygon.
        /// </summary>
        /// <param name="value"></param>
        private void SetPointsWithoutUpdate(Polygon3DPoint[] value)
        {
            // Assignment, duplicate removal and the count update happen under one lock, so code
            // that also locks m_lockDataPoints sees a count matching m_aPoints.
            lock (m_lockDataPoints)
            {
                m_aPoints = value;
                // OnPoints may swap in a shorter array, so the count is taken afterwards. Example:
                // five points where the second repeats the first in X and Z leave a count of 4.
                OnPoints();
                if (m_aPoints != null)
                {
                    m_iNumberOfDataPoints2D = m_aPoints.Length;
                }
                else
                {
                    m_iNumberOfDataPoints2D = 0;
                }
                // Discards cached geometry so the next CalculateDataDrawData rebuilds from the new
                // points.
                SetDataInvalidated();
            }
        }

        /// <summary>
        /// Clears polygon points.
        /// </summary>
        public void Clear()
        {
            // An empty array passes OnPoints unchanged and sets the count to 0; SetCurrentValue
            // then stores that same instance, so PointsPropertyChanged returns early and the
            // points are not processed twice.
            SetPointsWithoutUpdate(new Polygon3DPoint[] { });
            SetCurrentValue(PointsProperty, m_aPoints);
        }


        /// <summary>
        /// Removes duplicate points
        /// </summary>
        private void OnPoints()
        {
            // Null and empty arrays are kept as they are.
            if (m_aPoints == null || m_aPoints.Length == 0)
            {
                return;
            }

            int iNumberOfPoints = m_aPoints.Length;
            List<Polygon3DPoint> listPoints = new List<Polygon3DPoint>(iNumberOfPoints);
            //// Add point
            listPoints.Add(m_aPoints[0]);
            // The first point is always kept; each later point is compared only with the last kept
            // one, so only consecutive repeats are removed. Example: X,Z points
            // (0,0),(0,0),(1,0),(0,0) become (0,0),(1,0),(0,0); the last point equal to the first
            // remains, and CalculateDataDrawData then skips its closing wall.
            double prevXValue = m_aPoints[0].X;
            double prevZValue = m_aPoints[0].Z;

            for (int i = 1; i < iNumberOfPoints; ++i)
            {
                // Exact floating-point equality on X and Z; Y plays no part.
                if (prevXValue != m_aPoints[i].X || prevZValue != m_aPoints[i].Z)
                {
                    prevXValue = m_aPoints[i].X;
                    prevZValue = m_aPoints[i].Z;

                    // Add point
                    listPoints.Add(m_aPoints[i]);
                }
            }
            m_aPoints = listPoints.ToArray();
            // Publishes the cleaned array to the property; the callback finds it already in
            // m_aPoints and returns, so this does not recurse.
            SetCurrentValue(PointsProperty, m_aPoints);
        }


        /// <summary>
        /// Data must be set to redraw.
        /// </summary>
        internal void SetDataInvalidated()
        {
            // Both buffers are released and the triangle list dropped so the next build starts
            // again from the points; the dirty flag records that a rebuild is pending.
            RE.DrawData.DisposeAndNull(ref m_dataDrawData);
            RE.DrawData.DisposeAndNull(ref m_dataDrawDataGrid);

            m_bDataPointsDirty = true;
            m_pointsAfterLODMapConversion = null;
        }

        /// <summary>
        /// Calculates DrawData for data and possibly grid.
        /// </summary>
        internal void CalculateDataDrawData()
        {
            // Nothing is built until the owner is a View3D with a renderer; axes are resolved here
            // if the owner arrived after they were last set.
            View3D view = m_owner as View3D;
            if (view == null || view.m_view3dbaseInternal == null || view.m_view3dbaseInternal.m_rd == null)
            {
                // Not initialized yet
                return;
            }
            else if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
            {
                SetAxes();
            }

            // Old data is released before the point check, so with fewer than three points there
            // is no data draw data, the hit tests return false and the dirty flag stays set.
            RE.DrawData.DisposeAndNull(ref m_dataDrawData);

            if (m_aPoints == null || m_aPoints.Length < 3)
            {
                // Not enough points
                return;
            }
            
            // Must run before the triangulation: it fills m_cleanedPoints and sets m_pointOffset,
            // both read below.
            ConvertPoints(view);

            // Triangulate points. The result tells the polygon surface orientation.
            bool m_bIsPolysurfaceFacingTop = ConvertDataPoints();

            // Create "walls" for polygon. 6 points are required for a quad.
            RD.PointDouble3D[] aPointsWalls = new RD.PointDouble3D[m_pointsAfterLODMapConversion.Length * 2 + m_iNumberOfDataPoints2D * 6];
        

            // Data for drawing

            // 3 points for triangle
            // Draw "walls" for point.
            int iIndex = 0;
            // Array capacity: the two faces need 2 vertices per triangle-list entry and each
            // polygon edge needs 6 (two triangles), closing edge included. Example: if a 4-point
            // square comes back as 2 triangles (6 entries), that gives 12 face vertices plus 24
            // wall vertices, 36 in all. Integer division drops a trailing partial triangle.
            int iTriangles = m_pointsAfterLODMapConversion.Length / 3;

            // Convert to world coordinates.
            float fWorldOffsetY = m_pointOffset.m_fY;
            // Heights are taken relative to the Y center that ConvertPoints stored in
            // m_pointOffset, so top and bottom are symmetric around 0 locally. Example: if the
            // axis maps YMin to 2 and YMax to 6, the offset Y is 4 and the local heights are -2
            // and 2.
            float fPointYMin = m_yAxis.GetPositionAbsoluteInternal(m_dYMin, view.m_dimensions.m_dHeight) - fWorldOffsetY;
            float fPointYMax = m_yAxis.GetPositionAbsoluteInternal(m_dYMax, view.m_dimensions.m_dHeight) - fWorldOffsetY;
            // Each triangle is written twice: at the top height in vertex order 0,2,1 and at the
            // bottom in order 0,1,2, so the two copies have opposite winding and face opposite
            // ways.
            for (int i = 0; i < iTriangles; ++i)
            {
                // Triangle
                aPointsWalls[iIndex].X = m_pointsAfterLODMapConversion[i * 3].X;
                aPointsWalls[iIndex].Y = fPointYMax;
                aPointsWalls[iIndex].Z = m_pointsAfterLODMapConversion[i * 3].Z;
                ++iIndex;

                aPointsWalls[iIndex].X = m_pointsAfterLODMapConversion[i * 3 + 2].X;
                aPointsWalls[iIndex].Y = fPointYMax;
                aPointsWalls[iIndex].Z = m_pointsAfterLODMapConversion[i * 3 + 2].Z;
                ++iIndex;

                aPointsWalls[iIndex].X = m_pointsAfterLODMapConversion[i * 3 + 1].X;
                aPointsWalls[iIndex].Y = fPointYMax;
                aPointsWalls[iIndex].Z = m_pointsAfterLODMapConversion[i * 3 + 1].Z;
                ++iIndex;

                aPointsWalls[iIndex].X = m_pointsAfterLODMapConversion[i * 3].X;
                aPointsWalls[iIndex].Y = fPointYMin;
                aPointsWalls[iIndex].Z = m_pointsAfterLODMapConversion[i * 3].Z;
                ++iIndex;

                aPointsWalls[iIndex].X = m_pointsAfterLODMapConversion[i * 3 + 1].X;
                aPointsWalls[iIndex].Y = fPointYMin;
                aPointsWalls[iIndex].Z = m_pointsAfterLODMapConversion[i * 3 + 1].Z;
                ++iIndex;

                aPointsWalls[iIndex].X = m_pointsAfterLODMapConversion[i * 3 + 2].X;
                aPointsWalls[iIndex].Y = fPointYMin;
                aPointsWalls[iIndex].Z = m_pointsAfterLODMapConversion[i * 3 + 2].Z;
                ++iIndex;

            }

            // Draw walls around polygon            
            for (int i = 0; i < m_iNumberOfDataPoints2D - 1; ++i)
            {
                // One quad per edge from point i to i+1, as two triangles: (i bottom, i top, i+1
                // bottom) and (i top, i+1 top, i+1 bottom). When the converter's flag is false the
                // second and third vertex of each triangle swap, reversing the winding to follow
                // the orientation reported by ConvertDataPoints.
                aPointsWalls[iIndex].X = m_cleanedPoints[i].X;
                aPointsWalls[iIndex].Y = fPointYMin;
                aPointsWalls[iIndex].Z = m_cleanedPoints[i].Z;
                ++iIndex;
                if (m_bIsPolysurfaceFacingTop)
                {
                    aPointsWalls[iIndex].X = m_cleanedPoints[i].X;
                    aPointsWalls[iIndex].Y = fPointYMax;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[i].Z;
                    ++iIndex;
                    aPointsWalls[iIndex].X = m_cleanedPoints[i + 1].X;
                    aPointsWalls[iIndex].Y = fPointYMin;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[i + 1].Z;
                    ++iIndex;
                }
                else
                {
                    aPointsWalls[iIndex].X = m_cleanedPoints[i + 1].X;
                    aPointsWalls[iIndex].Y = fPointYMin;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[i + 1].Z;
                    ++iIndex;
                    aPointsWalls[iIndex].X = m_cleanedPoints[i].X;
                    aPointsWalls[iIndex].Y = fPointYMax;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[i].Z;
                    ++iIndex;
                }


                aPointsWalls[iIndex].X = m_cleanedPoints[i].X;
                aPointsWalls[iIndex].Y = fPointYMax;
                aPointsWalls[iIndex].Z = m_cleanedPoints[i].Z;
                ++iIndex;
                if (m_bIsPolysurfaceFacingTop)
                {
                    aPointsWalls[iIndex].X = m_cleanedPoints[i + 1].X;
                    aPointsWalls[iIndex].Y = fPointYMax;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[i + 1].Z;
                    ++iIndex;
                    aPointsWalls[iIndex].X = m_cleanedPoints[i + 1].X;
                    aPointsWalls[iIndex].Y = fPointYMin;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[i + 1].Z;
                    ++iIndex;
                }
                else
                {
                    aPointsWalls[iIndex].X = m_cleanedPoints[i + 1].X;
                    aPointsWalls[iIndex].Y = fPointYMin;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[i + 1].Z;
                    ++iIndex;
                    aPointsWalls[iIndex].X = m_cleanedPoints[i + 1].X;
                    aPointsWalls[iIndex].Y = fPointYMax;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[i + 1].Z;
                    ++iIndex;
                }
            }
            // The closing edge from the last point back to the first is added only when they
            // differ in X or Z; a polygon given already closed gets that edge from the loop above,
            // and the 6 unused slots are trimmed below.
            if (m_aPoints[0].X != m_aPoints[m_iNumberOfDataPoints2D - 1].X ||
                m_aPoints[0].Z != m_aPoints[m_iNumberOfDataPoints2D - 1].Z)
            {
                // Close polygon
                int iIndexEnd = m_iNumberOfDataPoints2D - 1;
                aPointsWalls[iIndex].X = m_cleanedPoints[iIndexEnd].X;
                aPointsWalls[iIndex].Y = fPointYMin;
                aPointsWalls[iIndex].Z = m_cleanedPoints[iIndexEnd].Z;
                ++iIndex;
                if (m_bIsPolysurfaceFacingTop)
                {
                    aPointsWalls[iIndex].X = m_cleanedPoints[iIndexEnd].X;
                    aPointsWalls[iIndex].Y = fPointYMax;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[iIndexEnd].Z;
                    ++iIndex;
                    aPointsWalls[iIndex].X = m_cleanedPoints[0].X;
                    aPointsWalls[iIndex].Y = fPointYMin;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[0].Z;
                    ++iIndex;
                }
                else
                {
                    aPointsWalls[iIndex].X = m_cleanedPoints[0].X;
                    aPointsWalls[iIndex].Y = fPointYMin;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[0].Z;
                    ++iIndex;
                    aPointsWalls[iIndex].X = m_cleanedPoints[iIndexEnd].X;
                    aPointsWalls[iIndex].Y = fPointYMax;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[iIndexEnd].Z;
                    ++iIndex;
                }


                aPointsWalls[iIndex].X = m_cleanedPoints[iIndexEnd].X;
                aPointsWalls[iIndex].Y = fPointYMax;
                aPointsWalls[iIndex].Z = m_cleanedPoints[iIndexEnd].Z;
                ++iIndex;
                if (m_bIsPolysurfaceFacingTop)
                {
                    aPointsWalls[iIndex].X = m_cleanedPoints[0].X;
                    aPointsWalls[iIndex].Y = fPointYMax;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[0].Z;
                    ++iIndex;
                    aPointsWalls[iIndex].X = m_cleanedPoints[0].X;
                    aPointsWalls[iIndex].Y = fPointYMin;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[0].Z;
                    ++iIndex;
                }
                else
                {
                    aPointsWalls[iIndex].X = m_cleanedPoints[0].X;
                    aPointsWalls[iIndex].Y = fPointYMin;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[0].Z;
                    ++iIndex;
                    aPointsWalls[iIndex].X = m_cleanedPoints[0].X;
                    aPointsWalls[iIndex].Y = fPointYMax;
                    aPointsWalls[iIndex].Z = m_cleanedPoints[0].Z;
                    ++iIndex;
                }
            }

            // Trims the unused tail, such as the 6 slots of an explicitly closed polygon or the
            // remainder when the triangle list length is not a multiple of 3.
            if (iIndex != aPointsWalls.Length)
            {
                System.Array.Resize<RD.PointDouble3D>(ref aPointsWalls, iIndex);
            }

            // Data
            if (m_tempViewRef == null)
            {
                // The owner is cached once, while the camera location is copied on every build.
                m_tempViewRef = m_owner as View3D;
            }
            if (m_tempViewRef != null && m_tempViewRef.m_camera != null)
            {
                m_localCameraRef = m_tempViewRef.m_camera.m_cameraLocationInternal;
            }


            // Diffuse color goes to the renderer separately as an ARGB integer, next to a renderer
            // material holding all four colors and the specular power; the renderer returns the
            // data buffer and, through out, the grid buffer.
            int iRgbColor = m_material.m_material.m_diffuseColor.ToArgb();
            RE.RenderingEngineBase.Material mtr = new RE.RenderingEngineBase.Material();
            mtr.m_ambientColor = m_material.m_material.m_ambientColor;
            mtr.m_diffuseColor = m_material.m_material.m_diffuseColor;
            mtr.m_emissiveColor = m_material.m_material.m_emissiveColor;
            mtr.m_specularColor = m_material.m_material.m_specularColor;
            mtr.m_fSpecularPower = (float)m_material.SpecularPower;
            m_dataDrawData = m_view3dbaseInternal.m_rd.MakePolygon3DDrawData(aPointsWalls, iRgbColor, mtr, out m_dataDrawDataGrid);

            // Cleared only after a full build; the early returns above leave the flag set.
            m_bDataPointsDirty = false;
        }


        /// <summary>
        /// Converts points to world coordinates, centered around the point offset.
        /// </summary>
        /// <param name="view"></param>
        private void ConvertPoints(View3DBase view)
        {
            // Only X and Z are copied into the PointDouble3D array, leaving Y at 0, and the view
            // maps them to world space with the bound axes; no points means nothing is changed.
            int iPointCount = m_aPoints != null ? m_aPoints.Length : 0;
            if (view == null || iPointCount < 1)
            {
                return;
            }

            PointDouble3D[] realPoints = new PointDouble3D[iPointCount];
            for (int i = 0; i < iPointCount; ++i)
            {
                realPoints[i].X = m_aPoints[i].X;
                realPoints[i].Z = m_aPoints[i].Z;
            }

            // Evaluate world points
            SharpDX.Vector3[] worldPoints = view.GetWorldPointsFromRealPoints(realPoints, m_xAxis, m_yAxis, m_zAxis, iPointCount);

            // position of first
            float fXMin = float.MaxValue, fZMin = float.MaxValue;
            // Bounding box over world X and Z; starting at float.MaxValue and float.MinValue lets
            // the first point set both ends.
            float fXMax = float.MinValue, fZMax = float.MinValue;
            for (int i = 0; i < iPointCount; ++i)
            {
                if (worldPoints[i].X < fXMin) fXMin = worldPoints[i].X;
                if (worldPoints[i].X > fXMax) fXMax = worldPoints[i].X;
                if (worldPoints[i].Z < fZMin) fZMin = worldPoints[i].Z;
                if (worldPoints[i].Z > fZMax) fZMax = worldPoints[i].Z;
            }

            // offset as middle
            float fXMid = (fXMin + fXMax) / 2;
            // Example: world X from -4 to 2 gives a middle of -1, so a point at X 2 is stored as
            // 3. Centering lets the rotation in m_matrix turn the polygon about its own middle.
            float fZMid = (fZMin + fZMax) / 2;

            // refresh to m_cleanedPoints
            m_cleanedPoints = new Polygon3DPoint[iPointCount];
            // remove offset
            for (int i = 0; i < iPointCount; ++i)
            {
                m_cleanedPoints[i].X = worldPoints[i].X - fXMid;
                m_cleanedPoints[i].Z = worldPoints[i].Z - fZMid;
            }

            // The Y center comes from the mapped YMin and YMax rather than from the points, since
            // only their X and Z are used.
            float fYMiddle = (m_yAxis.GetPositionAbsoluteInternal(m_dYMin, view.m_dimensions.m_dHeight) + m_yAxis.GetPositionAbsoluteInternal(m_dYMax, view.m_dimensions.m_dHeight)) * 0.5f;

            // The previous offset is disposed and replaced rather than updated in place.
            if (m_pointOffset != null)
            {
                m_pointOffset.Dispose();
            }
            m_pointOffset = new PointFloatXYZ(this, fXMid, fYMiddle, fZMid);
        }


        /// <summary>
        /// Adds top and bottom corner points of the polygon walls in world coordinates.
        /// </summary>
        /// <param name="points"></param>
        internal void AddCornerPoints<T>(ref T points) where T : IList<SharpDX.Vector3>
        {
            // Runs ConvertPoints again, which replaces m_cleanedPoints and m_pointOffset with
            // values from the current points and axes.
            View3D view = m_owner as View3D;
            if (view == null)
            {
                return;
            }
            ConvertPoints(view);
            if (m_cleanedPoints != null)
            {
                // Unlike CalculateDataDrawData, these heights stay absolute and the offset is
                // added back to X and Z, giving world positions without rotation. Each point adds
                // two vectors, top then bottom, so N points add 2N entries.
                float fPointYMin = m_yAxis.GetPositionAbsoluteInternal(m_dYMin, view.m_dimensions.m_dHeight);
                float fPointYMax = m_yAxis.GetPositionAbsoluteInternal(m_dYMax, view.m_dimensions.m_dHeight);
                for (int i = 0; i < m_cleanedPoints.Length; ++i)
                {
                    points.Add(new SharpDX.Vector3((float)(m_cleanedPoints[i].X + m_pointOffset.X), fPointYMax, (float)(m_cleanedPoints[i].Z + m_pointOffset.Z)));
                    points.Add(new SharpDX.Vector3((float)(m_cleanedPoints[i].X + m_pointOffset.X), fPointYMin, (float)(m_cleanedPoints[i].Z + m_pointOffset.Z)));
                }
            }
        }


        /// <summary>
        /// Updates matrix.
        /// </summary>
        internal void UpdateMatrix(View3D owner)
        {
                // Without a built offset the matrix keeps its previous value; the hit-test buffers
                // are refreshed afterwards in either case.
                if (m_pointOffset != null)
                {
                    // Degrees become radians through PI/180; example: a Y rotation of 90 gives a
                    // yaw of PI/2.
                    SharpDX.Matrix m_rotate = SharpDX.Matrix.RotationYawPitchRoll((float)((Math.PI * m_rotation.m_dY) / 180d),
                                                                  (float)((Math.PI * m_rotation.m_dX) / 180d),
                                                                  (float)((Math.PI * m_rotation.m_dZ) / 180d));
                    // Scaling by 1 leaves the product unchanged.
                    SharpDX.Matrix m_cubescale = SharpDX.Matrix.Scaling(1f, 1f, 1f);

                    // SharpDX multiplies row vectors, so points are scaled, then rotated about the
                    // local origin (the polygon center), then translated to m_pointOffset.
                    m_matrix = m_cubescale * m_rotate * SharpDX.Matrix.Translation(m_pointOffset.m_fX,
                                                                           m_pointOffset.m_fY,
                                                                           m_pointOffset.m_fZ);
                }

            // Update DrawData
            CalculateDataMousePoints();
        }
       

        /// <summary>
        /// Converts the user given data points to generate walls around polygon.
        /// 
        /// The resulting point(s) might greatly gain in point count, 
        /// depending on amount of detail in the said points.
        /// </summary>
        /// <returns>Returns the orientation flag given by the map converter.</returns>
        private bool ConvertDataPoints()
        {
            // Centered points are copied into 2D with world Z as the 2D Y, because the converter
            // works in a plane.
            PointDouble2D[] polygonPoints = new PointDouble2D[m_iNumberOfDataPoints2D];
            for (int i = 0; i < m_iNumberOfDataPoints2D; ++i)
            {
                polygonPoints[i].X = m_cleanedPoints[i].X;
                polygonPoints[i].Y = m_cleanedPoints[i].Z;

            }
            // The member list is reused between builds; it is cleared before filling and again
            // after copying out.
            m_listDataPointsConvertedTemp.Clear();

            //// Handle LODMapConverter point returning here.
            bool bLast = false;

            // The converter fills the list with triangle points and reports through bLast the flag
            // that CalculateDataDrawData uses as polygon orientation when choosing wall winding.
            MapConverter converter = new MapConverter(true);
            converter.Add(polygonPoints, m_listDataPointsConvertedTemp, out bLast);

            int iConvertedPoints = m_listDataPointsConvertedTemp.Count;
            m_pointsAfterLODMapConversion = new Polygon3DPoint[iConvertedPoints];

            for (int i = 0; i < iConvertedPoints; ++i)
            {
                // The 2D Y maps back to Z.
                m_pointsAfterLODMapConversion[i].X = m_listDataPointsConvertedTemp[i].X;
                m_pointsAfterLODMapConversion[i].Z = m_listDataPointsConvertedTemp[i].Y;
            }

            m_listDataPointsConvertedTemp.Clear();

            return bLast;
        }
        
        void SetAxes()
        {
            // Without an owner the axes keep their previous values; otherwise each binding other
            // than Primary selects that dimension's secondary axis.
            if (m_owner == null)
            {
                return;
            }
            View3D view = m_owner as View3D;
            // Set axes according to user selections.
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_xAxis = view.m_XAxisPrimary3D;
            }
            else
            {
                m_xAxis = view.m_XAxisSecondary3D;
            }

            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_yAxis = view.m_YAxisPrimary3D;
            }
            else
            {
                m_yAxis = view.m_YAxisSecondary3D;
            }

            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_zAxis = view.m_ZAxisPrimary3D;
            }
            else
            {
                m_zAxis = view.m_ZAxisSecondary3D;
            }
        }


        /// <summary>
        /// Updates the points used for mouse hit testing.
        /// </summary>
        internal void CalculateDataMousePoints()
        {
            // Needs built draw data and a renderer; the renderer applies m_matrix to the draw data
            // and writes the two hit-test buffers, which it may replace through ref.
            if (m_dataDrawData == null || m_view3dbaseInternal == null || m_view3dbaseInternal.m_rd == null)
            {
                return;
            }
            m_view3dbaseInternal.m_rd.UpdatePolygon3DMousePoints(m_dataDrawData, ref m_matrix, ref m_pointsDrawMouseBefore, ref m_pointsDrawMouseAfter);
        }

        internal override void OnChildPropertyChanged(object sender, object data, uint flags, string propertyName)
        {
            // Material colors are baked into the draw data, so material changes discard it; other
            // children such as the rotation only forward the notification, with this polygon as
            // sender.
            if (sender is Material3D)
            {
                SetDataInvalidated();
            }
            base.OnChildPropertyChanged(this, data, flags, propertyName);
        }

        internal override bool SetOwnerInternal(IChartNodeInt owner)
        {
            // A new owner also re-owns the rotation, marks data dirty when anything changed, and
            // always re-resolves the axes from the owner.
            bool bChanged = base.SetOwnerInternal(owner);
            if (m_rotation != null)
            {
                bChanged |= m_rotation.SetOwnerInternal(this);
            }
            if (bChanged)
            {
                m_bDataPointsDirty = true;
            }
            SetAxes();
            return bChanged;
        }
        #endregion Methods (internal)
                
        #region Methods (private)

        internal static void RotationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each callback below follows one pattern: compare with the mirror field, return on no
            // change, apply through a WithoutUpdate helper or the field, then call SetDirty with
            // its own flags.
            Polygon3D s = (Polygon3D)d;



            PointDoubleXYZ rotation = (PointDoubleXYZ)e.NewValue;
            if (s.m_rotation == rotation)
            {
                return;
            }
            // Rotation only affects m_matrix, so cached geometry is kept.
            s.SetRotationWithoutUpdate(rotation);
            s.SetDirty(0, null);
        }

        internal static void XAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D s = (Polygon3D)d;

            Axis3DBinding xAxisBinding = (Axis3DBinding)e.NewValue;
            if (s.m_xAxisBinding == xAxisBinding)
            {
                return;
            }
            // Re-resolves the X axis reference from the owner.
            s.SetXAxisBindingWithoutUpdate(xAxisBinding);
            s.SetDirty(96u, null);
        }

        internal static void YAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D s = (Polygon3D)d;
            Axis3DBinding yAxisBinding = (Axis3DBinding)e.NewValue;
            if (s.m_yAxisBinding == yAxisBinding)
            {
                return;
            }
            // Re-resolves the Y axis reference; the wall heights depend on it.
            s.SetYAxisBindingWithoutUpdate(yAxisBinding);
            s.SetDirty(4192u, null);
        }

        internal static void ZAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D s = (Polygon3D)d;

            Axis3DBinding zAxisBinding = (Axis3DBinding)e.NewValue;
            if (s.m_zAxisBinding == zAxisBinding)
            {
                return;
            }
            // Re-resolves the Z axis reference.
            s.SetZAxisBindingWithoutUpdate(zAxisBinding);
            s.SetDirty(96u, null);
        }
        internal static void MaterialPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D s = (Polygon3D)d;

            Material3D material = (Material3D)e.NewValue;
            if (s.m_material == material)
            {
                return;
            }
            // Disposes the previous material unless it is the same instance, and substitutes a
            // default one for null.
            s.SetMaterialWithoutUpdate(material);
            s.SetDirty(0, null);
        }

        internal static void PointsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D s = (Polygon3D)d;

            Polygon3DPoint[] points = (Polygon3DPoint[])e.NewValue;
            if (s.m_aPoints == points)
            {
                return;
            }
                      
            // Runs duplicate removal and invalidates geometry; the check above compares
            // references, so editing elements of the same array in place does not reach here.
            s.SetPointsWithoutUpdate(points);
           
            s.SetDirty(32u, null);
        }

        internal static void YMinPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D s = (Polygon3D)d;

            double value = (double)e.NewValue;
            if (s.m_dYMin == value)
            {
                return;
            }
            // Wall heights are baked into the draw data, so it is discarded before SetDirty.
            s.m_dYMin = value;
            s.SetDataInvalidated();
            s.SetDirty(0, null);
        }

        internal static void YMaxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D s = (Polygon3D)d;

            double value = (double)e.NewValue;
            if (s.m_dYMax == value)
            {
                return;
            }
            // Same as YMin: the top height changes, so cached geometry is discarded.
            s.m_dYMax = value;
            s.SetDataInvalidated();
            s.SetDirty(0, null);
        }

        internal static void VisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Polygon3D s = (Polygon3D)d;

            bool value = (bool)e.NewValue;
            if (s.m_bVisible == value)
            {
                return;
            }
            // Visibility does not touch geometry.
            s.m_bVisible = value;
            s.SetDirty(0, null);
        }
        #endregion Methods (private)
        
        #region Properties (public)
        
        /// <summary><para>Dependency property identifier for property <see cref="Rotation" /></para></summary>
        public static readonly DependencyProperty RotationProperty
            = DependencyProperty.Register(StringResources.GetString(49426), typeof(PointDoubleXYZ),
                typeof(Polygon3D), new PropertyMetadata((PointDoubleXYZ)null, RotationPropertyChanged));

        /// <summary><para>Dependency property identifier for property <see cref="XAxisBinding" /></para></summary>
        public static readonly DependencyProperty XAxisBindingProperty
            = DependencyProperty.Register(StringResources.GetString(49433), typeof(Axis3DBinding), typeof(Polygon3D), new PropertyMetadata(Axis3DBinding.Primary, XAxisBindingPropertyChanged));

        /// <summary><para>Dependency property identifier for property <see cref="YAxisBinding" /></para></summary>
        public static readonly DependencyProperty YAxisBindingProperty
            = DependencyProperty.Register(StringResources.GetString(49644), typeof(Axis3DBinding), typeof(Polygon3D), new PropertyMetadata(Axis3DBinding.Primary, YAxisBindingPropertyChanged));

        /// <summary><para>Dependency property identifier for property <see cref="ZAxisBinding" /></para></summary>
        public static readonly DependencyProperty ZAxisBindingProperty
            = DependencyProperty.Register(StringResources.GetString(49663), typeof(Axis3DBinding), typeof(Polygon3D), new PropertyMetadata(Axis3DBinding.Primary, ZAxisBindingPropertyChanged));

        /// <summary><para>Dependency property identifier for property <see cref="Material" /></para></summary>
        public static readonly DependencyProperty MaterialProperty
            = DependencyProperty.Register(StringResources.GetString(49602), typeof(Material3D), typeof(Polygon3D), new PropertyMetadata((Material3D)null, MaterialPropertyChanged));

        /// <summary><para>Dependency property identifier for property <see cref="Points" /></para></summary>
        public static readonly DependencyProperty PointsProperty
            = DependencyProperty.Register(StringResources.GetString(49609), typeof(Polygon3DPoint[]), 
                typeof(Polygon3D), new PropertyMetadata(null, PointsPropertyChanged));

        /// <summary><para>Dependency property identifier for property <see cref="YMin" /></para></summary>
        public static readonly DependencyProperty YMinProperty
            = DependencyProperty.Register(StringResources.GetString(49618), typeof(double), 
                typeof(Polygon3D), new PropertyMetadata(0.0d, YMinPropertyChanged));

        /// <summary><para>Dependency property identifier for property <see cref="YMax" /></para></summary>
        public static readonly DependencyProperty YMaxProperty
            = DependencyProperty.Register(StringResources.GetString(49629), typeof(double),
                typeof(Polygon3D), new PropertyMetadata(50.0d, YMaxPropertyChanged));

        /// <summary><para>Dependency property identifier for property <see cref="Visible" /></para></summary>
        public static readonly DependencyProperty VisibleProperty
            = DependencyProperty.Register(StringResources.GetString(49624), typeof(bool), typeof(Polygon3D), new PropertyMetadata(true, VisiblePropertyChanged));

        /// <summary><para>Dependency property identifier for property <see cref="CursorTrackEnabled" /></para></summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty =
            ChartNode.RegisterDependencyProperty<bool, Polygon3D>(StringResources.GetString(49568), true, UserInteractiveObject.CursorTrackEnabledPropertyChanged);



        #endregion Properties (public)

        #region Methods (override, public)

        /// <summary> Returns true whether mouse is over this shape. </summary>
        /// <returns>Returns true if mouse/finger is over this shape (axis, series, point, ...), otherwise false.</returns>
        /// <param name="x">X mouse point in device independed pixels</param>
        /// <param name="y">Y mouse point in device independed pixels</param>
        /// <param name="useDIP">If True x and y are in DIP otherwise device pixels</param>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // False when there is no view, user interaction is off, or the view lacks a picking
            // helper; the internal overload below also accepts cursor tracking alone.
            if (m_view3dbaseInternal == null || !m_bUserInteraction || m_view3dbaseInternal.m_pickingHelper == null)
            {
                return false;
            }

            // Conversion comes before building the ray because the picking helper is given device
            // pixels.
            if (useDIP)
            {
                //from device independed to device pixels before calculation
                UserInteractiveObject.ConvertDipToDevicePixels(ref x, ref y);
            }

            // Turn point to 3D ray
            SharpDX.Ray ray = m_view3dbaseInternal.m_pickingHelper.GetSpaceCoordinates(new SharpDX.Vector2(x, y));

            // Get world position and normal using ray vs mesh triangle intersection tests.

            float fDistance = 0f;
            // Distance and intersection are discarded; only the hit result is returned.
            SharpDX.Vector3 intersectionPoint;
            return IsPositionOver(x, y, ray, out fDistance, out intersectionPoint);
        }

        /// <summary>
        /// Checks if user mouse position is over the source object.
        /// </summary>
        /// <param name="xDevicePixels">X in device pixel coords</param>
        /// <param name="yDevicePixels">Y in device pixel coords</param>
        /// <returns></returns>
        internal bool IsPositionOver(int xDevicePixels, int yDevicePixels, SharpDX.Ray ray, out float distance, out SharpDX.Vector3 intersectionPoint)
        {
            // Outputs are set first so every false return leaves distance at float.MaxValue and
            // the point as NaN.
            distance = float.MaxValue;
            intersectionPoint = new SharpDX.Vector3(float.NaN, float.NaN, float.NaN);
            if (m_dataDrawData == null)
            {
                return false;
            }

            // Passes when either user interaction or cursor tracking is on, so the data cursor can
            // hit-test a polygon that ignores the mouse; the renderer then tests the ray against
            // the draw data using the buffers from CalculateDataMousePoints.
            if (!m_bUserInteraction && !m_bEnableCursorTracking)
            {
                return false;
            }

            // get intersection and distance
            return ExtensionsClass.IsVertexCalculationRenderingReady(m_view3dbaseInternal, false)
                && m_view3dbaseInternal.m_rd != null
                && m_view3dbaseInternal.m_rd.IsPositionOverDrawData(m_dataDrawData, xDevicePixels, yDevicePixels, ray, m_pointsDrawMouseBefore, m_pointsDrawMouseAfter, out distance, out intersectionPoint, false);
        }


        /// <summary>
        /// Method for supporting built in features.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="interactionType"></param>
        /// <param name="ray"></param>
        /// <param name="over"></param>
        /// <returns></returns>
        internal virtual bool UserInteractionPositionAllow(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType interactionType, SharpDX.Ray ray, OverType over)
        {

            // With interaction off the state is forced to Idle and no change is reported.
            if (!m_bUserInteraction)
            {
                m_InteractionState = InteractionState.Idle;
                return false;
            }

            // View can be null when user has detached the view from series (when series is moved to another view for example)
            if (m_owner == null || m_view3dbaseInternal == null || m_view3dbaseInternal.m_rd == null)
            {
                return false;
            }

            // Event data and type are stored on the object before the over handlers run.
            m_args = args;
            m_userInteractiveDeviceEventType = interactionType;

            RD.Double2 mousePoint = m_view3dbaseInternal.m_mousePointBuffer;

            // Position comes from the view's mouse buffer, truncated to int, not from args.
            int x = (int)mousePoint.X;
            int y = (int)mousePoint.Y;

            m_initialMouseDirty = false;

            // On MouseDown the last position equals the current one, so movement starts at zero;
            // otherwise the previous position becomes the last. Example: previous 10,20 and now
            // 15,20 gives last 10,20 and current 15,20.
            if (interactionType == UserInteractiveDeviceEventType.MouseDown)
            {
                m_iLastMouseX = x;
                m_iLastMouseY = y;
            }
            else
            {
                m_iLastMouseX = m_iMouseX;
                m_iLastMouseY = m_iMouseY;
            }

            m_iMouseX = x;
            m_iMouseY = y;

            m_userInteractiveLastState = m_InteractionState;


            // Yes1 and No force the over state, Determine hit-tests the stored mouse position, and
            // any other value keeps the previous m_bIsOver.
            if (over == OverType.Yes1)
            {
                m_bIsOver = true;
            }
            if (over == OverType.No)
            {
                m_bIsOver = false;
            }

            if (over == OverType.Determine)
            {
                // This overtype determines if mouse is over shape.
                // Get world position and normal using ray vs mesh triangle intersection tests.
                float fDistance = 0f;
                SharpDX.Vector3 intersectionPoint;
                m_bIsOver = IsPositionOver(m_iMouseX, m_iMouseY, ray, out fDistance, out intersectionPoint);
            }

            if (m_bIsOver)
            {
                // Over detection
                HandleOver();
            }
            else
            {
                // over detection
                HandleNotOver();
            }

            // m_initialMouseDirty was cleared above, so it ends equal to the return value: true
            // only when the handlers changed m_InteractionState.
            m_initialMouseDirty |= (m_userInteractiveLastState != m_InteractionState);

            return ((m_userInteractiveLastState != m_InteractionState));
        }
        #endregion Methods (override, public)

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        #region Methods (protected, override)

        protected override Freezable CreateInstanceCore()
        {
            // WPF calls this when cloning the Freezable; the copy starts from the parameterless
            // constructor.
            return new Polygon3D();
        }

        #endregion Methods (protected, override)

        #region IDataCursor Members
        PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(RD.PointFloat pointWindowPixels, DataCursor.DataCursor dataPointer, out RD.PointFloat nearestPointPixels, out float fNearestPointDistancePixelsSquared)
        {
            // Defaults mean no hit: NaN pixels and maximum distance.
            nearestPointPixels = RD.PointFloat.NaN;
            fNearestPointDistancePixelsSquared = float.MaxValue;

            // An empty, hidden or untracked polygon returns PointDouble3D.Default, whereas a miss
            // below returns a NaN point.
            if (m_iNumberOfDataPoints2D < 1 || !m_bVisible || !m_bEnableCursorTracking)
            {
                return PointDouble3D.Default;
            }

            View3D view = m_owner as View3D;
            // The query pixel becomes a ray; on a hit the query pixel itself is reported as
            // nearest, and the squared distance is the hit distance squared, so 3 becomes 9.
            SharpDX.Ray ray = m_view3dbaseInternal.m_pickingHelper.GetSpaceCoordinates(pointWindowPixels.ToVector2());
            float fDistance;
            SharpDX.Vector3 positionIntersection;
            if (IsPositionOver((int)pointWindowPixels.X, (int)pointWindowPixels.Y, ray, out fDistance, out positionIntersection))
            {
                nearestPointPixels = pointWindowPixels;

                fNearestPointDistancePixelsSquared = (fDistance * fDistance);

                // The world intersection is mapped back to data values through the bound axes cast
                // to their X, Y and Z axis types.
                return view.GetRealPointFromWorldPoints(m_xAxis as AxisX3D, m_yAxis as AxisY3D, m_zAxis as AxisZ3D, positionIntersection);
            }

            return new PointDouble3D(double.NaN, double.NaN, double.NaN);
        }

        #endregion

        /// <summary>
        /// Bundles a ray hit's position, direction and index into one value.
        /// </summary>
        private struct RayHit
        {
            public SharpDX.Vector3 Position;
            public SharpDX.Vector3 Direction;
            public int Index;
        }
    }
}
