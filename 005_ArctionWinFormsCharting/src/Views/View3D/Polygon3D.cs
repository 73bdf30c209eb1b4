/*
 * Draws a solid 3D prism in a 3D view: the outline given by the points' X and Z values is extruded
 * vertically between the Y axis positions of YMin and YMax. Setting Points removes consecutive
 * duplicates, updates the point count and discards any built draw data. UpdateUI then converts the
 * outline to world coordinates centred on its bounding box, triangulates it, and builds top and
 * bottom caps plus side walls as one triangle list for the rendering device.
 * CalculateMatrixRotation turns Rotation and the stored centre into a world matrix and refreshes
 * the picking points. IsPositionOver uses those picking points for hit testing, and both mouse
 * interaction and the data cursor rely on it.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.Maps;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Polygon in 3D.
    /// </summary>
	[Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Polygon in 3D.")]
	public class Polygon3D : HighlightingItemBase, IDataCursor<PointDouble3D>
	{
        #region fields

        /// <summary>
        /// Rotation angles in degrees, owned and disposed by this polygon; CalculateMatrixRotation
        /// uses Y as yaw, X as pitch and Z as roll.
        /// </summary>
        internal PointDoubleXYZ m_rotation;
        /// <summary>
        /// The three binding fields choose primary or secondary axes; the chosen axes are stored in
        /// m_primaryAxisX/Y/Z once a View3D parent is known.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;
        /// <summary>
        /// Owned material; the setter disposes a replaced instance and creates a default one for
        /// null, so the field is non-null after construction or assignment.
        /// </summary>
        internal Material3D m_material;
        /// <summary>
        /// World matrix built by CalculateMatrixRotation. It is not serialized, and OnDeserialized
        /// resets it to identity.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_matrixRotation = Matrix.Identity;
        /// <summary>
        /// Set to true by ResetUI, SetDefaultParent and OnDeserialized, and cleared at the end of a
        /// successful UpdateUI.
        /// </summary>
        [NonSerialized]
        internal bool m_bCalculateMatrixRotation = true;
        /// <summary>
        /// Outline in world coordinates with X and Z relative to the bounding-box centre, written
        /// by CalculateInternalModel; Y is not filled.
        /// </summary>
        [NonSerialized]
        internal Polygon3DPoint[] m_internal3DPoints;
        /// <summary>
        /// Axis values of the prism's bottom and top faces, defaulting to 0 and 50.
        /// </summary>
        internal double m_dYMin = 0;
        internal double m_dYMax = 50;
        /// <summary>
        /// User points after consecutive duplicates have been removed; only X and Z shape the
        /// outline.
        /// </summary>
        internal Polygon3DPoint[] m_aPoints;
        [NonSerialized]
        internal Axis3DBase m_primaryAxisX;
        [NonSerialized]
        internal Axis3DBase m_primaryAxisY;
        [NonSerialized]
        internal Axis3DBase m_primaryAxisZ;
        [NonSerialized]
        internal DrawData m_rdDrawData_Triangles;
        [NonSerialized]
        internal DrawData m_rdDrawData_Lines;
        [NonSerialized]
        internal int m_iPointCount = 0;
        internal object m_lockDataPoints = new object();
        [NonSerialized]
        internal Polygon3DPoint[] m_internal3DPointsTriangles;
        [NonSerialized]
        internal List<PointDouble2D> m_tempResult2DPoints = new List<PointDouble2D>();
        [NonSerialized]
        private View3D m_ownerView;
        [NonSerialized]
        private Vector3 m_cameraPos;
        [NonSerialized]
        internal PointFloatXYZ m_internal3DPoint = new PointFloatXYZ();
        [NonSerialized]
        private Vector3[] m_internal3DTranslatedPoints = new Vector3[0];
        [NonSerialized]
        private Vector3[] m_internal3DRotatedPoints = new Vector3[0];
        #endregion

        #region properties
        /// <summary>
        /// Rotation of polygon.
        /// </summary>
        [Description("Rotation of polygon.")]
        public PointDoubleXYZ Rotation
		{
			get
			{
				return m_rotation;
			}
			set
			{
                // SetRotation disposes the previous rotation only when a different instance is
                // assigned, and falls back to a zero rotation for null.
                SetRotation(value);
				XYZPropertyChanged(this, this, 0u);
			}
		}

        /// <summary>
        /// X axis binding.
        /// </summary>
        [Description("X axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding
		{
			get
			{
				return m_xAxisBinding;
			}
			set
			{
                // The axis object is updated at once only when the parent is a View3D; otherwise
                // the binding is stored and resolved later by UpdateAxisBindings.
                SetXAxisBinding(value);
				XYZPropertyChanged(this, this, 96u);
			}
		}

        /// <summary>
        /// Y axis binding.
        /// </summary>
        [Description("Y axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding YAxisBinding
		{
			get
			{
				return m_yAxisBinding;
			}
			set
			{
                SetYAxisBinding(value);
				XYZPropertyChanged(this, this, 4192u);
			}
		}

        /// <summary>
        /// Z axis binding.
        /// </summary>
        [Description("Z axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding
		{
			get
			{
				return m_zAxisBinding;
			}
			set
			{
                SetZAxisBinding(value);
				XYZPropertyChanged(this, this, 96u);
			}
		}

        /// <summary>
        /// Material.
        /// </summary>
        [Description("Material.")]
        public Material3D Material
        {
            get
            {
                return m_material;
            }
            set
            {
                SetMaterial(value);
                XYZPropertyChanged(this, this, 0u);
            }
        }

        /// <summary>
        /// Series points.
        /// </summary>
        [Description("Series points.")]
        public Polygon3DPoint[] Points
        {
            get
            {
                return m_aPoints;
            }
            set
            {
                // SetPoints deduplicates and invalidates the draw data, so the next UpdateUI
                // rebuilds the geometry.
                SetPoints(value);
                XYZPropertyChanged(this, this, 32u);
            }
        }

        /// <summary>
        /// YMin.
        /// </summary>
        [Description("YMin.")]
        [DefaultValue(typeof(double), "0")]
        public double YMin
        {
            get
            {
                return m_dYMin;
            }
            set
            {
                // Changing the extent discards the draw data, so caps and walls are rebuilt at the
                // new heights on the next UpdateUI.
                m_dYMin = value;
                ResetUI();
                XYZPropertyChanged(this, this, 0u);
            }
        }

        /// <summary>
        /// YMax.
        /// </summary>
        [Description("YMax.")]
        [DefaultValue(typeof(double), "50")]
        public double YMax
        {
            get
            {
                return m_dYMax;
            }
            set
            {
                m_dYMax = value;
                ResetUI();
                XYZPropertyChanged(this, this, 0u);
            }
        }

        /// <summary>
        /// Cursor tracking enabled.
        /// </summary>
        [Description("Cursor tracking enabled.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get
            {
                return m_bEnableCursorTracking;
            }
            set
            {
                // Tracking also lets the internal IsPositionOver hit-test when user interaction is
                // off, and it gates GetNearestDataPoint.
                m_bEnableCursorTracking = value;
                XYZPropertyChanged(this, this, 0u);
            }
        }

        /// <summary>
        /// Visible.
        /// </summary>
        [Description("Visible.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                // Among the members shown here, only GetNearestDataPoint checks this flag.
                m_bVisible = value;
                XYZPropertyChanged(this, this, 0u);
            }
        }
        #endregion

        #region constructors

        /// <summary>
        /// Default constructor as required by Serializable.
        /// </summary>
		public Polygon3D()
		{
            // With no parent, UpdateAxisBindings returns early; the axes are resolved later
            // through SetDefaultParent or UpdateUI.
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;
            Initialize();
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
		public Polygon3D(View3D owner)
            : base(owner)
		{
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;
            Initialize();
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="xAxis"></param>
        /// <param name="yAxis"></param>
        /// <param name="zAxis"></param>
        public Polygon3D(View3D owner, Axis3DBinding xAxis,
            Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;
            Initialize();
        }

        /// <summary>
        /// Material and rotation are created with this polygon as their parent before the axes are
        /// bound from the parent view.
        /// </summary>
        private void Initialize()
        {
            CreateDefaultMaterial();
            CreateDefaultRotation();
            UpdateAxisBindings();
        }

        /// <summary>
        /// Dispose of resources.
        /// </summary>
		protected override void Dispose( bool disposing )
		{
            // Owned child objects are disposed only on an explicit dispose, but the references are
            // cleared in both cases.
            if (disposing)
            {
                if (m_rotation != null) m_rotation.Dispose();
                if (m_material != null) m_material.Dispose();
                if (m_internal3DPoint != null) m_internal3DPoint.Dispose();
            }
            m_rotation = null;
            m_material = null;
            m_internal3DPoint = null;
            base.Dispose(disposing);
        }
        #endregion

        #region internal methods
        void CreateDefaultMaterial()
        {
            m_material = new Material3D(this);
        }

        void CreateDefaultRotation()
        {
            // Default rotation of zero about all three axes, so the prism sits unrotated at its
            // centre.
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
        }

        // property sets...
        void SetRotation(PointDoubleXYZ value)
        {
            // Skipping disposal when the same instance is reassigned keeps a live object from
            // being disposed and then stored.
            if (m_rotation != null && m_rotation != value)
            {
                m_rotation.Dispose();
            }
            m_rotation = value;
            if (m_rotation != null)
            {
                // Reparenting routes the rotation's change notifications to this polygon.
                m_rotation.SetDefaultParent(this);
            }
            else
            {
                CreateDefaultRotation();
            }
        }

        void SetXAxisBinding(Axis3DBinding value)
        {
            m_xAxisBinding = value;
            // The binding is kept even without a View3D parent, so a later UpdateAxisBindings can
            // apply it.
            View3D view3D = this.m_parent as View3D;
            if (view3D == null) return;
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_primaryAxisX = view3D.m_XAxisPrimary3D;
            }
            else
            {
                m_primaryAxisX = view3D.m_XAxisSecondary3D;
            }
        }

        void SetYAxisBinding(Axis3DBinding value)
        {
            m_yAxisBinding = value;
            View3D view3D = this.m_parent as View3D;
            if (view3D == null) return;
            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_primaryAxisY = view3D.m_YAxisPrimary3D;
            }
            else
            {
                m_primaryAxisY = view3D.m_YAxisSecondary3D;
            }

        }

        void SetZAxisBinding(Axis3DBinding value)
        {
            m_zAxisBinding = value;
            View3D view3D = this.m_parent as View3D;
            if (view3D == null) return;
            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_primaryAxisZ = view3D.m_ZAxisPrimary3D;
            }
            else
            {
                m_primaryAxisZ = view3D.m_ZAxisSecondary3D;
            }
        }


        void SetMaterial(Material3D value)
        {
            if (m_material != null && m_material != value)
            {
                m_material.Dispose();
            }
            m_material = value;
            if (m_material != null)
            {
                m_material.SetDefaultParent(this);
            }
            else
            {
                CreateDefaultMaterial();
            }
        }

        void SetPoints(Polygon3DPoint[] value)
        {
            // The array swap, the deduplication, the count and the invalidation happen together
            // under the lock, so m_iPointCount matches m_aPoints.
            lock (m_lockDataPoints)
            {
                m_aPoints = value;
                // Deduplication stores a new array, so the Points getter returns a different
                // instance from the one the caller assigned.
                RemoveConsecutiveDuplicates();
                if (m_aPoints != null)
                {
                    m_iPointCount = m_aPoints.Length;
                }
                else
                {
                    m_iPointCount = 0;
                }
                ResetUI();
            }
        }

        /// <summary>
        /// Clear all data.
        /// </summary>
        public void Clear()
        {
            // An empty array gives a count of 0. UpdateUI then disposes the triangles and returns,
            // because fewer than three points are present.
            SetPoints(new Polygon3DPoint[0]);
        }

        /// <summary>
        /// Removes repeats of the previous kept point by comparing X and Z only. For example,
        /// (0,0),(0,0),(1,0),(0,0) becomes (0,0),(1,0),(0,0). Repeats that are not adjacent, such
        /// as a first point equal to the last, are kept; UpdateUI uses that case to skip the
        /// closing wall.
        /// </summary>
        void RemoveConsecutiveDuplicates()
        {
            if (m_aPoints != null && m_aPoints.Length != 0)
            {
                int pointCount = m_aPoints.Length;
                List<Polygon3DPoint> tempPoints = new List<Polygon3DPoint>(pointCount);

                tempPoints.Add(m_aPoints[0]);
                double x = m_aPoints[0].X;
                double z = m_aPoints[0].Z;
                for (int i = 1; i < pointCount; i++)
                {
                    if (x != m_aPoints[i].X || z != m_aPoints[i].Z)
                    {
                        x = m_aPoints[i].X;
                        z = m_aPoints[i].Z;
                        tempPoints.Add(m_aPoints[i]);
                    }
                }
                m_aPoints = tempPoints.ToArray();
            }
        }

        internal void ResetUI()
        {
            // Dropping both draw data sets and the triangulation forces a complete rebuild, and
            // the flag requests a new rotation matrix.
            DrawData.DisposeAndNull(ref m_rdDrawData_Triangles);
            DrawData.DisposeAndNull(ref m_rdDrawData_Lines);
            m_bCalculateMatrixRotation = true;
            m_internal3DPointsTriangles = null;
        }

        /// <summary>
        /// Builds the vertex list as top-cap and bottom-cap triangles followed by two wall
        /// triangles per edge, then hands it with the material to the rendering device. This
        /// replaces both draw data sets.
        /// </summary>
        internal void UpdateUI()
        {
            View3D view3D = this.m_parent as View3D;
            // Without a chart rendering device no draw data can be made, so the old data is kept
            // as it is.
            if (view3D == null || view3D.m_chart == null || view3D.m_chart.m_rd == null) return;


            if (m_primaryAxisX == null || m_primaryAxisY == null || m_primaryAxisZ == null)
            {
                UpdateAxisBindings();
            }

            // The old triangles are disposed before the point check, so an outline with fewer than
            // three points ends up with no triangle draw data.
            DrawData.DisposeAndNull(ref m_rdDrawData_Triangles);

            if (m_aPoints == null || m_aPoints.Length < 3) return;
            CalculateInternalModel(view3D);

            // Fills m_internal3DPointsTriangles, which holds two entries per cap vertex below, and
            // reports the outline's winding, which sets the wall vertex order.
            bool is_clockwise = Triangulate();

            int index = 0;
            // Capacity is two cap copies of every triangulated vertex plus six wall vertices for
            // each of up to m_iPointCount edges. For example, 6 triangulated vertices and 4 points
            // give 12 + 24 = 36 entries.
            Arction.RenderingDefinitions.PointDouble3D[] points = new Arction.RenderingDefinitions.PointDouble3D[m_internal3DPointsTriangles.Length * 2 + m_iPointCount * 6];
            int size = m_internal3DPointsTriangles.Length / 3;
            // Heights are taken relative to the centre Y because the world matrix adds that Y
            // back. If YMin maps to 100 px and YMax to 300 px, the centre is 200, so height_min is
            // -100 and height_max is +100.
            float pos_compensated = m_internal3DPoint.m_fY;
            float height_min = m_primaryAxisY.GetPixelPositionFromValue(m_dYMin, view3D.m_dimensions.m_dHeight) - pos_compensated;
            float height_max = m_primaryAxisY.GetPixelPositionFromValue(m_dYMax, view3D.m_dimensions.m_dHeight) - pos_compensated;
            // The top cap takes the triangle's vertices in order 0,2,1 and the bottom cap in order
            // 0,1,2. The reversed order gives the two caps opposite windings.
            for (int i = 0; i < size; i++)
            {
                points[index].X = m_internal3DPointsTriangles[i * 3].X;
                points[index].Y = height_max;
                points[index].Z = m_internal3DPointsTriangles[i * 3].Z;
                index++;

                points[index].X = m_internal3DPointsTriangles[i * 3 + 2].X;
                points[index].Y = height_max;
                points[index].Z = m_internal3DPointsTriangles[i * 3 + 2].Z;
                index++;

                points[index].X = m_internal3DPointsTriangles[i * 3 + 1].X;
                points[index].Y = height_max;
                points[index].Z = m_internal3DPointsTriangles[i * 3 + 1].Z;
                index++;

                points[index].X = m_internal3DPointsTriangles[i * 3].X;
                points[index].Y = height_min;
                points[index].Z = m_internal3DPointsTriangles[i * 3].Z;
                index++;

                points[index].X = m_internal3DPointsTriangles[i * 3 + 1].X;
                points[index].Y = height_min;
                points[index].Z = m_internal3DPointsTriangles[i * 3 + 1].Z;
                index++;

                points[index].X = m_internal3DPointsTriangles[i * 3 + 2].X;
                points[index].Y = height_min;
                points[index].Z = m_internal3DPointsTriangles[i * 3 + 2].Z;
                index++;
            }

            // Each edge i to i+1 becomes two triangles covering the wall quad. When the outline is
            // not clockwise, the second and third vertices of each triangle are swapped, which
            // reverses the winding to match the outline's orientation.
            for (int i = 0; i < m_iPointCount - 1; i++)
            {
                points[index].X = m_internal3DPoints[i].X;
                points[index].Y = height_min;
                points[index].Z = m_internal3DPoints[i].Z;
                index++;
                if (is_clockwise)
                {
                    points[index].X = m_internal3DPoints[i].X;
                    points[index].Y = height_max;
                    points[index].Z = m_internal3DPoints[i].Z;
                    index++;
                    points[index].X = m_internal3DPoints[i + 1].X;
                    points[index].Y = height_min;
                    points[index].Z = m_internal3DPoints[i + 1].Z;
                    index++;
                }
                else
                {
                    points[index].X = m_internal3DPoints[i + 1].X;
                    points[index].Y = height_min;
                    points[index].Z = m_internal3DPoints[i + 1].Z;
                    index++;
                    points[index].X = m_internal3DPoints[i].X;
                    points[index].Y = height_max;
                    points[index].Z = m_internal3DPoints[i].Z;
                    index++;
                }

                points[index].X = m_internal3DPoints[i].X;
                points[index].Y = height_max;
                points[index].Z = m_internal3DPoints[i].Z;
                index++;

                if (is_clockwise)
                {
                    points[index].X = m_internal3DPoints[i + 1].X;
                    points[index].Y = height_max;
                    points[index].Z = m_internal3DPoints[i + 1].Z;
                    index++;
                    points[index].X = m_internal3DPoints[i + 1].X;
                    points[index].Y = height_min;
                    points[index].Z = m_internal3DPoints[i + 1].Z;
                    index++;
                }
                else
                {
                    points[index].X = m_internal3DPoints[i + 1].X;
                    points[index].Y = height_min;
                    points[index].Z = m_internal3DPoints[i + 1].Z;
                    index++;
                    points[index].X = m_internal3DPoints[i + 1].X;
                    points[index].Y = height_max;
                    points[index].Z = m_internal3DPoints[i + 1].Z;
                    index++;
                }
            }

            // The closing wall from the last point to the first is added only when they differ in
            // X or Z. An already closed outline would otherwise produce a zero-width wall.
            if (m_aPoints[0].X != m_aPoints[m_iPointCount - 1].X ||
                m_aPoints[0].Z != m_aPoints[m_iPointCount - 1].Z )
            {
                int last = m_iPointCount - 1;
                points[index].X = m_internal3DPoints[last].X;
                points[index].Y = height_min;
                points[index].Z = m_internal3DPoints[last].Z;
                index++;
                if (is_clockwise)
                {
                    points[index].X = m_internal3DPoints[last].X;
                    points[index].Y = height_max;
                    points[index].Z = m_internal3DPoints[last].Z;
                    index++;
                    points[index].X = m_internal3DPoints[0].X;
                    points[index].Y = height_min;
                    points[index].Z = m_internal3DPoints[0].Z;
                    index++;
                }
                else
                {
                    points[index].X = m_internal3DPoints[0].X;
                    points[index].Y = height_min;
                    points[index].Z = m_internal3DPoints[0].Z;
                    index++;
                    points[index].X = m_internal3DPoints[last].X;
                    points[index].Y = height_max;
                    points[index].Z = m_internal3DPoints[last].Z;
                    index++;
                }

                points[index].X = m_internal3DPoints[last].X;
                points[index].Y = height_max;
                points[index].Z = m_internal3DPoints[last].Z;
                index++;
                if (is_clockwise)
                {
                    points[index].X = m_internal3DPoints[0].X;
                    points[index].Y = height_max;
                    points[index].Z = m_internal3DPoints[0].Z;
                    index++;
                    points[index].X = m_internal3DPoints[0].X;
                    points[index].Y = height_min;
                    points[index].Z = m_internal3DPoints[0].Z;
                    index++;
                }
                else
                {
                    points[index].X = m_internal3DPoints[0].X;
                    points[index].Y = height_min;
                    points[index].Z = m_internal3DPoints[0].Z;
                    index++;
                    points[index].X = m_internal3DPoints[0].X;
                    points[index].Y = height_max;
                    points[index].Z = m_internal3DPoints[0].Z;
                    index++;
                }
            }

            // The buffer is trimmed when the closing wall was skipped or the triangulation
            // produced fewer vertices, so only written entries reach the renderer.
            if (index != points.Length)
            {
                Array.Resize(ref points, index);
            }

            if (m_ownerView == null)
            {
                m_ownerView = m_parent as View3D;
            }

            if (m_ownerView != null && m_ownerView.m_camera != null)
            {
                m_cameraPos = m_ownerView.m_camera.m_camViewPosition;
            }

            // The diffuse colour is passed as an ARGB integer next to the full material, whose
            // colours and specular power are copied from the rendering material.
            int iColorDiffuse = m_material.m_renderingMaterial.m_diffuseColor.ToArgb();
            RenderingEngineBase.Material material = default(RenderingEngineBase.Material);
            material.m_ambientColor = m_material.m_renderingMaterial.m_ambientColor;
            material.m_diffuseColor = m_material.m_renderingMaterial.m_diffuseColor;
            material.m_emissiveColor = m_material.m_renderingMaterial.m_emissiveColor;
            material.m_specularColor = m_material.m_renderingMaterial.m_specularColor;
            material.m_fSpecularPower = (float)m_material.SpecularPower;
            // Returns the triangle draw data and fills the line draw data through the out
            // parameter.
            m_rdDrawData_Triangles = m_chart.m_rd.MakePolygon3DDrawData(points, iColorDiffuse, material, out m_rdDrawData_Lines);
            m_bCalculateMatrixRotation = false;
        }

        // Calculate internal 3DModel.
        void CalculateInternalModel(View3DBase view3D)
        {
            // At least one point is needed. The rPoints Y values stay at their default, because
            // only X and Z define the outline.
            int iPointCount = m_aPoints != null ? m_aPoints.Length : 0;
            if (view3D == null || iPointCount < 1) return;

            // Convert 3DModel points to GL coordinates.
            PointDouble3D[] rPoints = new PointDouble3D[iPointCount];
            for (int i = 0; i < iPointCount; i++)
            {
                rPoints[i].X = m_aPoints[i].X;
                rPoints[i].Z = m_aPoints[i].Z;
            }

            // Converts the axis values to world coordinates using the bound axes.
            Vector3[] _rPoints = view3D.GraphicsToOpenGL(rPoints, m_primaryAxisX, m_primaryAxisY, m_primaryAxisZ, iPointCount);

            // The bounding box starts inverted, so the first point sets both extremes.
            float x_min = float.MaxValue;
            float z_min = float.MaxValue;
            float x_max = float.MinValue;
            float z_max = float.MinValue;
            for (int i = 0; i < iPointCount; i++)
            {
                if (_rPoints[i].X < x_min)
                    x_min = _rPoints[i].X;
                if (x_max < _rPoints[i].X)
                    x_max = _rPoints[i].X;
                if (_rPoints[i].Z < z_min)
                    z_min = _rPoints[i].Z;
                if (z_max < _rPoints[i].Z)
                    z_max = _rPoints[i].Z;
            }
            // The centre is the bounding-box midpoint, not the mean of the points. For X spanning
            // -2 to 4, the centre is 1 and the stored X values run from -3 to 3.
            float center_x = (x_min + x_max) / 2;
            float center_z = (z_min + z_max) / 2;

            m_internal3DPoints = new Polygon3DPoint[iPointCount];
            for (int i = 0; i < iPointCount; i++)
            {
                m_internal3DPoints[i].X = _rPoints[i].X - center_x;
                m_internal3DPoints[i].Z = _rPoints[i].Z - center_z;
            }
            float pos_center_y = m_primaryAxisY.GetPixelPositionFromValue((m_dYMin + m_dYMax) / 2, view3D.m_dimensions.m_dHeight);
            // pos_center_y ends up as the average of the pixel positions of YMin and YMax. With
            // heights measured from it in UpdateUI, the prism spans exactly those two positions.
            pos_center_y = (m_primaryAxisY.GetPixelPositionFromValue(m_dYMin, view3D.m_dimensions.m_dHeight) + m_primaryAxisY.GetPixelPositionFromValue(m_dYMax, view3D.m_dimensions.m_dHeight)) / 2;
            // The old centre is disposed before a new one parented to this polygon replaces it.
            if (m_internal3DPoint != null) m_internal3DPoint.Dispose();
            m_internal3DPoint = new PointFloatXYZ(this, center_x, pos_center_y, center_z);
        }

        /// <summary>
        /// Recomputes the model and appends two vertices per outline point, top then bottom, in
        /// world coordinates with the centre added back. Point i lands at indices 2i and 2i+1.
        /// Rotation is not applied here.
        /// </summary>
        internal void CalculateInternal3DPoints<T>(ref T points) where T : System.Collections.Generic.IList<Vector3>
        {
            View3D view3D = this.m_parent as View3D;
            if (view3D != null)
            {
                CalculateInternalModel(view3D);
                if (m_internal3DPoints != null)
                {
                    // These heights are absolute, unlike those in UpdateUI, because these points
                    // are not moved by the world matrix that would add the centre Y.
                    float height_min = m_primaryAxisY.GetPixelPositionFromValue(m_dYMin, view3D.m_dimensions.m_dHeight);
                    float height_max = m_primaryAxisY.GetPixelPositionFromValue(m_dYMax, view3D.m_dimensions.m_dHeight);
                    for (int i = 0; i < m_internal3DPoints.Length; i++)
                    {
                        points.Add(new Vector3((float)(m_internal3DPoints[i].X + m_internal3DPoint.X), height_max, (float)(m_internal3DPoints[i].Z + m_internal3DPoint.Z)));
                        points.Add(new Vector3((float)(m_internal3DPoints[i].X + m_internal3DPoint.X), height_min, (float)(m_internal3DPoints[i].Z + m_internal3DPoint.Z)));
                    }
                }
            }
        }

        /// <summary>
        /// Updates the matrix rotation of the object. This method should be called before the object is about to be drawn and not at random events since it could potentially slow down the performance of the chart by redundant repetitions.
        /// </summary>
        internal void CalculateMatrixRotation(View3D view)
        {
            // Angles are converted from degrees to radians, and scaling is identity. The product
            // applies rotation about the local origin first and then translates to the centre; for
            // example, Rotation (0,90,0) turns the prism 90° about the vertical axis through its
            // centre.
            if (m_internal3DPoint != null)
            {
                Matrix mR = Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180.0), (float)(Math.PI * m_rotation.m_dX / 180.0), (float)(Math.PI * m_rotation.m_dZ / 180.0));
                Matrix mS = Matrix.Scaling(1, 1, 1);
                m_matrixRotation = mS * mR * Matrix.Translation(m_internal3DPoint.m_fX, m_internal3DPoint.m_fY, m_internal3DPoint.m_fZ);
            }
            // Picking points are refreshed even when no centre exists; ResetMousePointsRotation
            // returns early if no triangle draw data exists yet.
            ResetMousePointsRotation();
        }

        /// <summary>
        /// Maps the outline's X/Z into 2D X/Y, lets MapConverter produce a flat triangle-vertex
        /// list and the winding, and then copies the result back with 2D Y as Z. It relies on
        /// m_internal3DPoints holding m_iPointCount entries from CalculateInternalModel.
        /// </summary>
        bool Triangulate()
        {
            PointDouble2D[] points = new PointDouble2D[m_iPointCount];
            for (int i = 0; i < m_iPointCount; i++)
            {
                points[i].X = m_internal3DPoints[i].X;
                points[i].Y = m_internal3DPoints[i].Z;
            }

            m_tempResult2DPoints.Clear();
            bool is_clockwise = false;
            MapConverter converter = new MapConverter(true);
            converter.ProcessRenderedPolygon(points, m_tempResult2DPoints, out is_clockwise);

            int iPointCount = m_tempResult2DPoints.Count;

            m_internal3DPointsTriangles = new Polygon3DPoint[iPointCount];
            for (int i = 0; i < iPointCount; i++)
            {
                m_internal3DPointsTriangles[i].X = m_tempResult2DPoints[i].X;
                m_internal3DPointsTriangles[i].Z = m_tempResult2DPoints[i].Y;
            }
            m_tempResult2DPoints.Clear();
            return is_clockwise;
        }

        /// <summary>
        /// Resolves all three axes from the bindings against the parent's primary or secondary
        /// axes. Without a parent, the previous axes are kept.
        /// </summary>
        void UpdateAxisBindings()
        {
            if (m_parent == null) return;

            View3D view3D = this.m_parent as View3D;

            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_primaryAxisX = view3D.m_XAxisPrimary3D;
            }
            else
            {
                m_primaryAxisX = view3D.m_XAxisSecondary3D;
            }

            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_primaryAxisY = view3D.m_YAxisPrimary3D;
            }
            else
            {
                m_primaryAxisY = view3D.m_YAxisSecondary3D;
            }

            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_primaryAxisZ = view3D.m_ZAxisPrimary3D;
            }
            else
            {
                m_primaryAxisZ = view3D.m_ZAxisSecondary3D;
            }
        }

        /// <summary>
        /// Recreates the state that is not serialized. The draw data stays null, so UpdateUI
        /// rebuilds it, and the point count is recalculated from the restored points.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext sc)
        {
            m_matrixRotation = Matrix.Identity;
            m_bCalculateMatrixRotation = true;
            m_tempResult2DPoints = new List<PointDouble2D>();
            m_internal3DTranslatedPoints = new Vector3[0];
            m_internal3DRotatedPoints = new Vector3[0];
            m_internal3DPoint = new PointFloatXYZ();
            m_iPointCount = m_aPoints != null ? m_aPoints.Length : 0;
        }

        /// <summary>
        /// Sends the current matrix to the rendering device, which refills the translated and
        /// rotated point arrays used for hit testing. It needs built triangle draw data.
        /// </summary>
        internal void ResetMousePointsRotation()
        {
            if (m_rdDrawData_Triangles == null || m_chart == null || m_chart.m_rd == null) return;

            m_chart.m_rd.UpdatePolygon3DMousePoints(m_rdDrawData_Triangles, ref m_matrixRotation, ref m_internal3DTranslatedPoints, ref m_internal3DRotatedPoints);
        }

        #endregion

        /// <summary>
        /// The material is baked into the draw data, so a change coming from the material discards
        /// the data. The notification is then forwarded with this polygon as sender.
        /// </summary>
        internal override void XYZPropertyChanged(object sender, object obj, uint propertyID, string propertyName = "")
        {
            if (sender is Material3D)
            {
                ResetUI();
            }
            base.XYZPropertyChanged(this, obj, propertyID, propertyName);
        }

        /// <summary>
        /// The rotation is reparented along with this polygon, and any parent change marks the
        /// matrix for recalculation. The axes are re-resolved every time because the new parent may
        /// hold different axis objects.
        /// </summary>
        internal override bool SetDefaultParent(IChartNodeInt newParent)
        {
            bool retVal = base.SetDefaultParent(newParent);
            if (m_rotation != null)
            {
                retVal |= m_rotation.SetDefaultParent(this);
            }
            if (retVal)
            {
                m_bCalculateMatrixRotation = true;
            }
            UpdateAxisBindings();
            return retVal;
        }

        /// <summary>
        /// Check if the specified point overlaps draw data
        /// </summary>
        /// <param name="x">The X position in the chart view.</param>
        /// <param name="y">The Y position in the chart view.</param>
        /// <param name="useDIP">If true the specified position will be multiplied by the DPI scaling factor in use.</param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The public check needs user interaction enabled and a 3D view. It converts DIP
            // coordinates when asked and casts a world ray from the screen position.
            if (m_chart == null || !m_bUserInteraction || m_chart.View3D == null) return false;

            if (useDIP)
                UserInteractiveObject.PositionFromDIP(ref x, ref y);
            Ray ray = m_chart.View3D.GetRayFromScreensPosition(new Vector2(x, y));
            float distance = 0;
            Vector3 result;
            return IsPositionOver(x, y, ray, out distance, out result);
        }

        internal bool IsPositionOver(int iMouseX, int iMouseY, Ray ray, out float minDistance, out Vector3 result)
        {
            // Outputs are set to MaxValue and NaN first, so callers read those values whenever the
            // method returns false.
            minDistance = float.MaxValue;
            result = new Vector3(float.NaN, float.NaN, float.NaN);
            // no draw data to check
            if (m_rdDrawData_Triangles == null)
                return false;
            // A hit test runs when either user interaction or cursor tracking is enabled.
            if (!m_bUserInteraction && !m_bEnableCursorTracking)
                return false;

            return ExtensionsClass.RequireEngine3D(m_chart, false) && m_chart.m_rd != null && m_chart.m_rd.IsPositionOverDrawData(m_rdDrawData_Triangles,
                iMouseX, iMouseY, ray, m_internal3DTranslatedPoints, m_internal3DRotatedPoints, out minDistance, out result, false);
        }

        /// <summary>
        /// Hit-tests the ray under the mouse. On a hit it reports the mouse location itself,
        /// squares the hit distance, and converts the world hit point back to axis values through
        /// the bound axes.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat mouselocation, DataCursor.DataCursor dataCursor,
            out PointFloat pointPxFloatReturned, out float distanceSquared)
        {
            pointPxFloatReturned = PointFloat.NaN;
            distanceSquared = float.MaxValue;
            // No points, a hidden polygon or disabled tracking give a NaN point with an infinite
            // distance.
            if (m_iPointCount < 1 || !m_bVisible || !m_bEnableCursorTracking)
                return PointDouble3D.NaN;
            View3D view3D = m_parent as View3D;
            // compute world ray
            Ray ray = m_chart.View3D.GetRayFromScreensPosition(ExtensionsClass.ToSharpDXVector2(mouselocation));
            float _distanceSquared;
            Vector3 result;
            if (IsPositionOver((int)mouselocation.X, (int)mouselocation.Y, ray, out _distanceSquared, out result))
            {
                pointPxFloatReturned = mouselocation;
                distanceSquared = _distanceSquared * _distanceSquared;
                // convert OpenGL value to graphics
                return view3D.OpenGLToAxisGraphics(m_primaryAxisX as AxisX3D, m_primaryAxisY as AxisY3D, m_primaryAxisZ as AxisZ3D, result);
            }
            return new PointDouble3D(double.NaN, double.NaN, double.NaN);
        }
        #region rd data update
        struct TempPoints
        {
            public Vector3 array2DPointsTranslated;
            public Vector3 array2DPointsRotated;
            public int iCoordinateIndex;
        }
        #endregion


        /// <summary>
        /// Records the event, updates the mouse positions, decides the over status (forced or by
        /// hit test), and lets HandleOver or HandleNotOver move the interaction state. It returns
        /// true only when that state changed.
        /// </summary>
        internal virtual bool UpdateInteraction(UserInteractiveDeviceEventArgs oArgs, UserInteractiveDeviceEventType evtType, Ray ray, InteractionCheck interactionCheck)
        {
            // With interaction disabled, the state is forced to Idle and no change is reported.
            if (!m_bUserInteraction)
            {
                m_internalInteractionState = InteractionState.Idle;
                return false;
            }
            if (m_parent == null || m_chart == null || m_chart.m_rd == null) return false;

            // Store recent interaction arguments.
            m_evtInteraction = oArgs;
            m_userInteractiveDeviceEventType = evtType;

            Double2 mouseLocation = m_chart.m_v3MouseLocation;
            int x = (int)mouseLocation.X;
            int y = (int)mouseLocation.Y;

            m_bStateChanged = false;

            // Compute latest mouse state
            if (evtType == UserInteractiveDeviceEventType.MouseDown)
            {
                // On mouse down the last and current positions are set equal, so a drag starts
                // with a zero delta.
                this.m_iLastMouseX = x;
                this.m_iLastMouseY = y;
            }
            else
            {
                this.m_iLastMouseX = this.m_iMouseX;
                this.m_iLastMouseY = this.m_iMouseY;
            }

            this.m_iMouseX = x;
            this.m_iMouseY = y;

            m_oldInteractionState = m_internalInteractionState;

            switch (interactionCheck)
            {
                // The forced cases skip the ray hit test, so a caller can decide over status for
                // several objects at once.
                case InteractionCheck.ForceOver:
                    m_bOverStatus = true;
                    break;
                case InteractionCheck.ForceNotOver:
                    m_bOverStatus = false;
                    break;
                case InteractionCheck.CheckPosition:
                    float minDistance = 0.0f;
                    Vector3 result;
                    m_bOverStatus = IsPositionOver(m_iMouseX, m_iMouseY, ray, out minDistance, out result);
                    break;
                default:
                    break;
            } // switch

            if (m_bOverStatus)                           // user interaction is appropriate for the object
            {
                HandleOver();
            }
            else
            {
                HandleNotOver();
            }

            // The changed flag was reset above, so here it records whether this call changed the
            // interaction state.
            m_bStateChanged |= !(m_oldInteractionState == m_internalInteractionState);
            return (!(m_oldInteractionState == m_internalInteractionState));       // return true if state changed
        }
        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns>An empty string.</returns>
        public override string ToString()
        {
            return "";
        }
    }
}
