/*
 * Places a triangle mesh in a 3D chart view, scaled, rotated and positioned in axis values. The
 * mesh comes either from raw model bytes read from a file, a resource or a stream, or from vertex
 * arrays passed to the Create overloads. Loading and Create only store the source data and mark
 * the geometry expired. UpdateGeometry, which OnChanged runs on every change notification, then
 * builds the fill engine mesh through the view's rendering engine, clones a wireframe mesh from it
 * when wireframe is on, and raises GeometryConstructed when the placement changed. Hit testing
 * maps the pick ray into model space with the inverse of m_modelTransform, and the intersection it
 * leaves behind feeds both cursor tracking and the TriangleTraced event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.Serialization;

using Arction.Licensing;

using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;

using Arction.RenderingDefinitions;

using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.View2D;

using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Mesh model.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Mesh model.")]
    public class MeshModel : HighlightingItemBase, IDataCursor<PointDouble3D>
    {
        #region public fields

        #region internal designer properties

        /// <summary>
        /// Scaling factor.
        /// </summary>
        [Description("Scaling factor.")]
        public SizeDoubleXYZ Size
        {
            get
            {
                return m_size;
            }
            set
            {
                // Size_Set replaces a null value with a fresh 2, 2, 2 default, so after any
                // assignment the getter returns a usable object. OnChanged then rebuilds geometry.
                Size_Set(value);
            }
        }

        /// <summary>
        /// Rotating angles, in degrees.
        /// </summary>
        [Description("Rotating angles, in degrees.")]
        public PointDoubleXYZ Rotation
        {
            get
            {
                return m_rotation;
            }
            set
            {
                // As with Size, null installs the 0, 0, 0 default. Angles are in degrees and are
                // turned into yaw from Y, pitch from X and roll from Z wherever a transform is
                // built.
                Rotation_Set(value);
            }
        }
        /// <summary>
        /// Position (offset) in axis values.
        /// </summary>
        [Description("Position (offset) in axis values.")]
        public PointDoubleXYZ Position
        {
            get
            {
                return m_position;
            }
            set
            {
                // Null installs the 75, 25, 30 default. The values are in axis units and are
                // converted to world coordinates by the bound axes when the transform is built.
                Position_Set(value);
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
                // Switching binding re-resolves m_AxisXForLayout right away when the parent is a
                // View3D. Otherwise the axis is resolved later by UpdateAxisBindings.
                XAxisBinding_Set(value);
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
                YAxisBinding_Set(value);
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
                ZAxisBinding_Set(value);
            }
        }

        /// <summary>
        /// Model file name.
        /// </summary>
        [Description("Model file name.")]
        [DefaultValue("")]
        public string ModelFileName
        {
            get
            {
                return m_strModelFileName;
            }
            set
            {
                // The name is stored first. Only a non-empty name triggers loading, so assigning
                // null or empty clears the name but keeps any model bytes already loaded. Errors
                // from opening the file propagate out of this setter through LoadFromFile.
                ModelFileName_Set(value);
                if (!string.IsNullOrEmpty(m_strModelFileName))
                {
                    LoadFromFile(m_strModelFileName);
                }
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
                // Every assignment notifies, even when the value is unchanged, and OnChanged
                // rebuilds geometry. The flag is also read by cursor tracking, which returns an
                // empty point while the model is hidden.
                m_bVisible = value;
                OnChanged(this, 0, 0, "");
            }
        }
        /// <summary>
        /// Render as filled.
        /// </summary>
        [Description("Render as filled.")]
        [DefaultValue(true)]
        public bool Fill
        {
            get
            {
                return m_bRenderFill;
            }
            set
            {
                // Only decides whether stored fill vertex colors are pushed to the fill mesh in
                // UpdateGeometry. The fill mesh itself is built regardless, because the wireframe
                // mesh is cloned from it.
                m_bRenderFill = value;
                OnChanged(this, 0, 0, "");
            }
        }
        /// <summary>
        /// Render as wireframe.
        /// </summary>
        [Description("Render as wireframe.")]
        [DefaultValue(false)]
        public bool Wireframe
        {
            get
            {
                return m_bRenderWireframe;
            }
            set
            {
                // When true, UpdateGeometry calls DoWireframeModeProcess. That method clones the
                // fill mesh into a separate wireframe mesh on first use and applies wireframe
                // colors to it.
                m_bRenderWireframe = value;
                OnChanged(this, 0, 0, "");
            }
        }
        /// <summary>
        /// Wireframe color.
        /// </summary>
        [Description("Wireframe color.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color WireframeLineColor
        {
            get
            {
                return m_colorWireframeUI;
            }
            set
            {
                // The UI field and its rendering-side ColorRD counterpart are both passed by
                // reference. The rendering value is the one CreateWireframeColorsFromUIColor
                // paints onto the wireframe mesh.
                ChartTools.SetColorUI(ref m_colorWireframeUI, value, ref m_colorWireframeRD);

                // Setting a line color drops back from any per-vertex array given through
                // UpdateWireframeColors. The changed flag is needed because
                // CreateWireframeColorsFromUIColor returns early for an existing wireframe mesh
                // unless the flag is set.
                _wireframeModeColorsChanged = true;
                m_wireframeMode = WireframeMode.UseLineColor;
                CreateWireframeColorsFromUIColor();

                OnChanged(this, 0, 0, "");
            }
        }

        /// <summary>
        /// Face culling determines which faces are not rendered based on their winding order. If model show wrong faces, culling may be an issue.
        /// </summary>
        [Description("Face culling determines which faces are not rendered based on their winding order. If model show wrong faces, culling may be an issue.")]
        [DefaultValue(Cull.Clockwise)]
        public Cull Cull
        {
            get
            {
                return m_cull;
            }
            set
            {
                // Notifies only on a real change, unlike Visible, Fill and Wireframe, which notify
                // on every assignment.
                if (m_cull != value)
                {
                    m_cull = value;
                    OnChanged(this, 0, 0, "");
                }
            }
        }

        /// <summary>
        /// Enable sending events of model face tracking.
        /// </summary>
        [Description("Enable sending events of model face tracking.")]
        [DefaultValue(false)]
        public bool TrackTriangle
        {
            get
            {
                return m_bTrackMouseTriangle;
            }
            set
            {
                // Only stored, with no change notification. ProcessDeviceEvent reads it on mouse
                // moves to decide whether to build and fire TriangleTraced.
                m_bTrackMouseTriangle = value;
            }
        }

        /// <summary>
        /// Sets MeshModel's rendering order in relation to other series.
        /// </summary>
        [Description("Sets MeshModel's rendering order in relation to other series.")]
        [DefaultValue(MeshModelRenderingOrder.BeforeSeries)]
        public MeshModelRenderingOrder RenderingOrder
        {
            get
            {
                return m_meshModelRenderingOrder;
            }
            set
            {
                // Stored without raising OnChanged, so setting it does not rebuild geometry.
                m_meshModelRenderingOrder = value;
            }
        }

        /// <summary>
        /// MeshModel shading mode.
        /// </summary>
        [Description("MeshModel shading mode.")]
        [DefaultValue(ShadeMode.Gouraud)]
        public ShadeMode ShadeMode
        {
            get
            {
                return m_shadeMode;
            }
            set
            {
                // The same value is ignored, so reassigning the current mode causes no rebuild.
                if (value != m_shadeMode)
                {
                    m_shadeMode = value;
                    OnChanged(this, 0, 0, "");
                }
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
                // Passes this as the event source. If both this flag and user interaction are off,
                // HitTest returns false at once, so neither cursor tracking nor triangle tracing
                // can find a hit.
                m_bEnableCursorTracking = value;
                OnChanged(this, this, 0, "");
            }
        }

        #endregion

        #endregion

        #region internal fields

        /// <summary>
        /// Owned placement objects, created with this model as owner. Setters never leave them
        /// null, and only Dispose clears them.
        /// </summary>
        internal SizeDoubleXYZ m_size;
        internal PointDoubleXYZ m_rotation;
        internal PointDoubleXYZ m_position;
        /// <summary>
        /// Binding values that UpdateAxisBindings and the binding setters use to choose the primary
        /// or secondary axis of the owning View3D.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;

        /// <summary>
        /// Set by the ModelFileName setter, by LoadFromFile and by LoadFromResource. It is passed
        /// to the engine with the raw bytes and used to locate textures relative to the model.
        /// </summary>
        internal string m_strModelFileName = "";
        /// <summary>
        /// Defaults to true, so fill colors are applied unless the caller turns fill off.
        /// </summary>
        internal bool m_bRenderFill = true;
        internal bool m_bRenderWireframe;
        /// <summary>
        /// The serialized form of the wireframe color. OnDeserialized rebuilds the rendering copy
        /// from it.
        /// </summary>
        internal Color m_colorWireframeUI;

        /// <summary>
        /// Face culling value passed on for rendering. The setter notifies only on change.
        /// </summary>
        internal Cull m_cull = Cull.Clockwise;

        /// <summary>
        /// Backing field for TrackTriangle. False by default, so TriangleTraced is not built unless
        /// enabled.
        /// </summary>
        internal bool m_bTrackMouseTriangle;

        internal MeshModelRenderingOrder m_meshModelRenderingOrder;

        /// <summary>
        /// Gouraud by default.
        /// </summary>
        internal ShadeMode m_shadeMode = ShadeMode.Gouraud;

        #endregion

        #region protected fields

        /// <summary>
        /// Not serialized. OnDeserialized recreates it from m_colorWireframeUI, and the constructor
        /// derives the initial UI color from its black default.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorWireframeRD = ColorRD.Black;

        #endregion

        #region private fields

        /// <summary>
        /// Starts as UseLineColor, the enum's zero value. Selects whether wireframe vertex colors
        /// come from m_colorWireframeRD or from _vertexColorsWireframe.
        /// </summary>
        [NonSerialized]
        private WireframeMode m_wireframeMode;

        /// <summary>
        /// Raw model bytes from LoadFromStream. While present, UpdateGeometry builds the fill mesh
        /// from them in preference to the vertex arrays, and every Create overload clears them.
        /// </summary>
        [NonSerialized]
        internal byte[] m_byteModelData;

        /// <summary>
        /// Copy of the colors given to UpdateFillColors. Kept so UpdateGeometry can apply them
        /// again to a newly built fill mesh.
        /// </summary>
        [NonSerialized]
        private int[] _vertexColorsFill;

        /// <summary>
        /// Copy of the colors given to UpdateWireframeColors. Null or empty selects line-color
        /// mode.
        /// </summary>
        [NonSerialized]
        private int[] _vertexColorsWireframe;

        /// <summary>
        /// Vertex data from Create or CreateFromTriangles, already converted to SharpDX types.
        /// Apart from the positions, each array may be null, and each one that is not null has one
        /// entry per position.
        /// </summary>
        [NonSerialized]
        private SharpDX.Vector3[] m_modelPositions;
        [NonSerialized]
        private SharpDX.Vector3[] m_modelVerticeNormals;
        [NonSerialized]
        private SharpDX.Vector2[] m_modelUVCoordinates;
        [NonSerialized]
        private int[] m_modelIndices;
        /// <summary>
        /// Per-vertex ARGB fill colors, passed to the engine when the fill mesh is built from
        /// arrays. The first Create overload sets it to null.
        /// </summary>
        [NonSerialized]
        private int[] m_vertexColorArrayFill;

        /// <summary>
        /// Texture from Create. UpdateFillBitmap replaces it only with an image of equal size.
        /// </summary>
        [NonSerialized]
        internal IBitmapData m_modelBitmapData;

        /// <summary>
        /// Axes resolved from the bindings. They convert position values to world coordinates and
        /// convert intersection points back to axis values.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_AxisXForLayout;
        [NonSerialized]
        internal Axis3DBase m_AxisYForLayout;
        [NonSerialized]
        internal Axis3DBase m_AxisZForLayout;

        /// <summary>
        /// The fill mesh may be a chain linked through Next. The wireframe mesh is a clone of the
        /// fill mesh. The intersection result is set by HitTest and read by cursor tracking and by
        /// TriangleTraced.
        /// </summary>
        [NonSerialized]
        internal EngineMesh m_engineMeshFill;
        [NonSerialized]
        internal EngineMesh m_engineMeshWireframe;
        [NonSerialized]
        internal EngineMesh m_meshIntersectionResult;

        /// <summary>
        /// Filled by reference by the engine when it builds a mesh from raw bytes.
        /// </summary>
        [NonSerialized]
        internal RenderingEngineBase.Material[] m_engineMeshMaterial;
        /// <summary>
        /// Model data indices returned by that same byte-form CreateMesh call. UnloadGeometry
        /// releases every non-negative entry.
        /// </summary>
        [NonSerialized]
        internal int[] m_modelDataIndices;
        /// <summary>
        /// Scale, then rotation, then translation, computed in ConstructGeometry. HitTest inverts a
        /// copy of it to bring pick rays into model space.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_modelTransform;

        /// <summary>
        /// Placement last reported through GeometryConstructed. Starting at double.MinValue makes
        /// the first ArrangeGeometry that has a handler see a change.
        /// </summary>
        [NonSerialized]
        private double m_dPrevRotationX = double.MinValue;
        [NonSerialized]
        private double m_dPrevRotationY = double.MinValue;
        [NonSerialized]
        private double m_dPrevRotationZ = double.MinValue;
        [NonSerialized]
        private double m_dPrevPositionX = double.MinValue;
        [NonSerialized]
        private double m_dPrevPositionY = double.MinValue;
        [NonSerialized]
        private double m_dPrevPositionZ = double.MinValue;
        [NonSerialized]
        private double m_dPrevSizeX = double.MinValue;
        [NonSerialized]
        private double m_dPrevSizeY = double.MinValue;
        [NonSerialized]
        private double m_dPrevSizeZ = double.MinValue;

        //Controls if reset of vertice colors of the mesh is needed
        [NonSerialized]
        private bool _wireframeModeColorsChanged = true;

        //Controls if reset of vertice colors of the mesh is needed
        [NonSerialized]
        private bool _fillModeColorsChanged = true;

        /// <summary>
        /// Overwritten by every call to the first Create overload. OnDeserialized restores Border.
        /// </summary>
        [NonSerialized]
        internal TextureWrapMode m_textureWrapMode = TextureWrapMode.Border;

        /// <summary>
        /// Set whenever the source data, placement or highlight changes. Only UpdateGeometry clears
        /// it, and only when the model has a parent.
        /// </summary>
        [NonSerialized]
        internal bool _3DGeometryExpired = true;

        #endregion

        #region constructor, destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public MeshModel(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner)
        {
            // Bindings are stored before Construct, so UpdateAxisBindings picks the requested
            // axes. The UI wireframe color starts from the black rendering default.
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;
            m_colorWireframeUI = m_colorWireframeRD.ToColor();

            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MeshModel() : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MeshModel(View3D owner) : this(owner, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
        }

        /// <summary>
        /// Installs fresh default size, rotation and position objects owned by this model.
        /// Resolving the axes does nothing while there is no parent.
        /// </summary>
        protected void Construct()
        {
            _3DGeometryExpired = true;
            Size_SetDefault();
            Rotation_SetDefault();
            Position_SetDefault();
            UpdateAxisBindings();
        }

        /// <summary>
        /// When disposing, this releases both engine meshes and the three owned placement objects,
        /// then calls UnloadGeometry to release model data indices. The references are cleared
        /// whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_engineMeshFill != null)
                {
                    m_engineMeshFill.Dispose();
                }
                if (m_engineMeshWireframe != null)
                {
                    m_engineMeshWireframe.Dispose();
                }

                if (m_position != null)
                {
                    m_position.Dispose();
                }
                if (m_rotation != null)
                {
                    m_rotation.Dispose();
                }
                if (m_size != null)
                {
                    m_size.Dispose();
                }
                UnloadGeometry();
            }

            this.m_engineMeshFill = null;
            this.m_engineMeshWireframe = null;
            this.m_byteModelData = null;
            this.m_engineMeshMaterial = null;
            this.m_position = null;
            this.m_rotation = null;
            this.m_size = null;

            this.m_modelDataIndices = null;
            this.m_AxisXForLayout = null;
            this.m_AxisYForLayout = null;
            this.m_AxisZForLayout = null;

            this._3DGeometryExpired = true;

            _vertexColorsFill = null;
            _vertexColorsWireframe = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Drops the engine meshes and returns held model data indices to the view dimensions. It
        /// marks the geometry expired so that the next UpdateGeometry rebuilds the fill mesh from
        /// the stored source data.
        /// </summary>
        internal void UnloadGeometry()
        {
            if (m_engineMeshFill != null)
            {
                m_engineMeshFill.Dispose();
                m_engineMeshFill = null;
            }
            if (m_engineMeshWireframe != null)
            {
                m_engineMeshWireframe.Dispose();
                m_engineMeshWireframe = null;
            }

            if (m_modelDataIndices != null)
            {
                // Negative entries are not held and are skipped. ReleaseModelDataIndex takes the
                // index by reference, and the value it leaves is written back before the whole
                // array is dropped.
                for (int i = m_modelDataIndices.Length, j = 0; j < i; j++)
                {
                    int dataIndex = m_modelDataIndices[j];
                    if (0 <= dataIndex)
                    {
                        ExtensionsClass.ReleaseModelDataIndex(m_dimensions, ref dataIndex);
                    }
                    m_modelDataIndices[j] = dataIndex;
                }
                m_modelDataIndices = null;
            }

            _3DGeometryExpired = true;
        }

        /// <summary>
        /// Marks only. No engine resources are freed, so an existing fill mesh is kept.
        /// </summary>
        internal void Expire3DGeometry()
        {
            _3DGeometryExpired = true;
        }

        #endregion

        #region object specific

        #region events

        [NonSerialized]
        private GeometryConstructedEventHandler m_geometryConstructed = null;
        /// <summary>
        /// Geometry has been constructed.
        /// </summary>
        [Description("Geometry has been constructed.")]
        public event GeometryConstructedEventHandler GeometryConstructed
        {
            // Adds the handler without a lock. It reads the current delegate, combines it with
            // value, and retries with Interlocked.CompareExchange until no other thread has
            // replaced the field in between.
            add
            {
                GeometryConstructedEventHandler newEventHandler = null, comparand;
                do
                {
                    comparand = m_geometryConstructed;
                    newEventHandler = (GeometryConstructedEventHandler)Delegate.Combine(comparand, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_geometryConstructed, newEventHandler, comparand) != comparand);
            }
            // Same compare-and-retry loop as add, using Delegate.Remove.
            remove
            {
                GeometryConstructedEventHandler newEventHandler = null, comparand;
                do
                {
                    comparand = m_geometryConstructed;
                    newEventHandler = (GeometryConstructedEventHandler)Delegate.Remove(comparand, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_geometryConstructed, newEventHandler, comparand) != comparand);
            }
        }

        [NonSerialized]
        private TriangleTracedEventHandler m_triangleTraced = null;
        /// <summary>
        /// User has traced a triangle of mesh with user interactive device.
        /// </summary>
        [Description("User has traced a triangle of mesh with user interactive device.")]
        public event TriangleTracedEventHandler TriangleTraced
        {
            // Same lock-free combine loop as GeometryConstructed, so concurrent subscriptions are
            // not lost.
            add
            {
                TriangleTracedEventHandler newEventHandler = null, comparand;
                do
                {
                    comparand = m_triangleTraced;
                    newEventHandler = (TriangleTracedEventHandler)Delegate.Combine(comparand, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_triangleTraced, newEventHandler, comparand) != comparand);
            }
            // Lock-free removal, retried until the field was not changed by another thread in
            // between.
            remove
            {
                TriangleTracedEventHandler newEventHandler = null, comparand;
                do
                {
                    comparand = m_triangleTraced;
                    newEventHandler = (TriangleTracedEventHandler)Delegate.Remove(comparand, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_triangleTraced, newEventHandler, comparand) != comparand);
            }
        }

        /// <summary>
        /// The delegate to use for handlers that
        /// receive the GeometryConstructed event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the GeometryConstructed event.")]
        public delegate void GeometryConstructedEventHandler(object sender, GeometryConstructedEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that
        /// receive the TriangleTraced event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the TriangleTraced event.")]
        public delegate void TriangleTracedEventHandler(object sender, MeshModelTriangleTracedEventArgs e);

        #endregion

        #region types

        /// <summary>
        /// Return value of various Create() methods.
        /// </summary>
        [Description("Return value of various Create() methods.")]
        public enum CreateReturnCode : int
        {
            /// <summary>
            /// OK.
            /// </summary>
            [Description("OK.")]
            OK = 0,
            /// <summary>
            /// No vertexes.
            /// </summary>
            [Description("No vertexes.")]
            NoVertices = 1,
            /// <summary>
            /// Normal count does not match vertex count.
            /// </summary>
            [Description("Normal count does not match vertex count.")]
            NormalCountMismatchVertexCount = 2,
            /// <summary>
            /// Texture coordinate count does not match vertex count.
            /// </summary>
            [Description("Texture coordinate count does not match vertex count.")]
            TextureCoordinateCountMismatchVertexCount = 3,
            /// <summary>
            /// Color count does not match vertex count.
            /// </summary>
            [Description("Color count does not match vertex count.")]
            ColorCountMismatchVertexCount = 4,
            /// <summary>
            /// No colors.
            /// </summary>
            [Description("No colors.")]
            NoColors = 5,
            /// <summary>
            /// Normal and color count do not match.
            /// </summary>
            [Description("Normal and color count do not match.")]
            NormalCountMismatchColorCount = 6,
        }

        /// <summary>
        /// Chooses the source of wireframe vertex colors in DoWireframeModeProcess.
        /// </summary>
        internal enum WireframeMode : int
        {
            UseLineColor = 0,
            UseVertexColorArray = 1,
        }

        #endregion

        #region private helpers

        /// <summary>
        /// Null installs a new default object instead. A non-null value has Changed called with
        /// this model before OnChanged rebuilds geometry.
        /// </summary>
        private void Size_Set(SizeDoubleXYZ value)
        {
            m_size = value;
            if (m_size != null)
            {
                m_size.Changed(this);
            }
            else
            {
                Size_SetDefault();
            }
            this.OnChanged(this, this, 0, "");
        }

        /// <summary>
        /// Same pattern as Size_Set: null installs zero rotation, and otherwise the object's
        /// Changed is called with this model.
        /// </summary>
        private void Rotation_Set(PointDoubleXYZ value)
        {
            m_rotation = value;
            if (m_rotation != null)
            {
                m_rotation.Changed(this);
            }
            else
            {
                Rotation_SetDefault();
            }
            this.OnChanged(this, this, 0, "");
        }

        /// <summary>
        /// Same pattern: null installs the 75, 25, 30 default position.
        /// </summary>
        private void Position_Set(PointDoubleXYZ value)
        {
            m_position = value;
            if (m_position != null)
            {
                m_position.Changed(this);
            }
            else
            {
                Position_SetDefault();
            }
            this.OnChanged(this, this, 0, "");
        }

        private void XAxisBinding_Set(Axis3DBinding value)
        {
            // Any binding other than Primary selects the secondary axis.
            m_xAxisBinding = value;
            // Without a View3D parent the axis is left for UpdateAxisBindings to pick later.
            View3D owner = this.m_parent as View3D;
            if (owner != null && m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_AxisXForLayout = owner.m_XAxisPrimary3D;
            }
            else if (owner != null)
            {
                m_AxisXForLayout = owner.m_XAxisSecondary3D;
            }
            OnChanged(this, this, 96u, "");
        }

        private void YAxisBinding_Set(Axis3DBinding value)
        {
            // Same resolution as the X binding, against the view's Y axes. The change mask passed
            // on differs from the X and Z setters.
            m_yAxisBinding = value;
            View3D owner = this.m_parent as View3D;
            if (owner != null && m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_AxisYForLayout = owner.m_YAxisPrimary3D;
            }
            else if (owner != null)
            {
                m_AxisYForLayout = owner.m_YAxisSecondary3D;
            }
            OnChanged(this, this, 4192u, "");
        }

        private void ZAxisBinding_Set(Axis3DBinding value)
        {
            // Same resolution as the X binding, against the view's Z axes.
            m_zAxisBinding = value;
            View3D owner = this.m_parent as View3D;
            if (owner != null && m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_AxisZForLayout = owner.m_ZAxisPrimary3D;
            }
            else if (owner != null)
            {
                m_AxisZForLayout = owner.m_ZAxisSecondary3D;
            }
            OnChanged(this, this, 96u, "");
        }

        private void ModelFileName_Set(string value)
        {
            // Only stores the name. The property setter decides whether to load.
            m_strModelFileName = value;
        }

        #endregion

        #region public

        #region public size, pos and rotation

        /// <summary>
        /// Loads data from given file to MeshModel.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public void LoadFromFile(string fileName)
        {
            // Records the name, then reads the whole file into the model bytes. The file is opened
            // read-only, and the using block closes it even if reading throws.
            m_strModelFileName = fileName;
            using (FileStream tmpStream = new FileStream(fileName, FileMode.Open, System.IO.FileAccess.Read))
            {
                this.LoadFromStream(tmpStream);
            }
        }

        /// <summary>
        /// Loads data from an embedded resource assembly.
        /// </summary>
        /// <param name="resourceName">Resource name should be is form of: [DefaultNameSpace].[Folder in inside the Project tree].[Filename or resource reference name] Example: TestWaterFall.Resources.Mesh_Landscape1.obj</param>
        public void LoadFromResource(string resourceName)
        {
            // The assembly name is the text before the first dot, so for A.Resources.m.obj the
            // assembly A is loaded. If the resource is missing, the model data stays unchanged and
            // no error is raised, although the name has already been replaced.
            m_strModelFileName = resourceName;
            Assembly tmpAssembly = Assembly.Load(resourceName.Split('.')[0]);
            Stream tmpStream = tmpAssembly.GetManifestResourceStream(resourceName);
            if (tmpStream != null)
            {
                using (tmpStream)
                {
                    LoadFromStream(tmpStream);
                }
            }
        }

        /// <summary>
        /// Loads data from given data stream to MeshModel.
        /// </summary>
        /// <param name="objStream">Data stream containing model data.</param>
        public void LoadFromStream(Stream objStream)
        {
            // A null stream is ignored and leaves the current model data in place.
            if (objStream == null)
            {
                return;
            }

            // Stream.Length requires a stream that supports seeking. The bytes are read into a new
            // buffer sized to that length.
            int length = (int)objStream.Length;
            this.m_byteModelData = new byte[length];
            objStream.Read(this.m_byteModelData, 0, length);

            // The bytes are only stored here. OnChanged runs UpdateGeometry, which builds the fill
            // mesh from these bytes when no fill mesh exists yet.
            this._3DGeometryExpired = true;
            OnChanged(this, this, 1024u, "");
        }

        /// <summary>
        /// Create vertex buffer that is used for MeshModel rendering.
        /// </summary>
        /// <param name="positions">Vertex positions.</param>
        /// <param name="normals">Vertex normals, if null normals are not created (default).</param>
        /// <param name="bitmap">Texture bitmap, if any.</param>
        /// <param name="textureWrapMode">Texture wrap mode.</param>
        /// <param name="textureCoordinates">Texture coordinates, if any.</param>
        /// <param name="indices">Indices of vertices, can be null. One index per position. If null (default), non-indexed vertex buffer is created. Indexing can improve performance.</param>
        /// <returns>Create return code.</returns>
        public MeshModel.CreateReturnCode Create(PointFloat3D[] positions, PointFloat3D[] normals, PointFloat[] textureCoordinates, System.Drawing.Image bitmap, TextureWrapMode textureWrapMode, int[] indices = null)
        {
            // Raw bytes are cleared before validation, so even a rejected call drops a previously
            // loaded byte model. Checks run in order: fewer than 3 positions, then normal count,
            // then texture coordinate count. For example, 6 positions with 5 normals returns
            // NormalCountMismatchVertexCount.
            this.m_byteModelData = null;
            if (positions == null || positions.Length < 3)
            {
                return CreateReturnCode.NoVertices;
            }
            if (normals != null && normals.Length != positions.Length)
            {
                return CreateReturnCode.NormalCountMismatchVertexCount;
            }
            if (textureCoordinates != null && textureCoordinates.Length != positions.Length)
            {
                return CreateReturnCode.TextureCoordinateCountMismatchVertexCount;
            }

            if (positions != null && positions.Length > 0)
            {
                // Each position is converted to a SharpDX vector, giving one entry per input
                // position.
                this.m_modelPositions = new SharpDX.Vector3[positions.Length];
                for (int localDxcoordi = 0; localDxcoordi < positions.Length; localDxcoordi++)
                {
                    this.m_modelPositions[localDxcoordi] = positions[localDxcoordi].ConvertTo3DSharp();
                }
            }

            if (normals != null)
            {
                // Null normals clear any normals from an earlier call.
                this.m_modelVerticeNormals = new SharpDX.Vector3[normals.Length];
                for (int localDxdatacursori = 0; localDxdatacursori < normals.Length; localDxdatacursori++)
                {
                    this.m_modelVerticeNormals[localDxdatacursori] = normals[localDxdatacursori].ConvertTo3DSharp();
                }
            }
            else
            {
                this.m_modelVerticeNormals = null;
            }

            if (textureCoordinates != null)
            {
                // Copies X and Y into the SharpDX UV array, one pair per vertex.
                this.m_modelUVCoordinates = new SharpDX.Vector2[textureCoordinates.Length];
                for (int localDxdatacursori = 0; localDxdatacursori < textureCoordinates.Length; localDxdatacursori++)
                {
                    this.m_modelUVCoordinates[localDxdatacursori].X = textureCoordinates[localDxdatacursori].X;
                    this.m_modelUVCoordinates[localDxdatacursori].Y = textureCoordinates[localDxdatacursori].Y;
                }
            }
            else
            {
                this.m_modelUVCoordinates = null;
            }

            if (bitmap != null)
            {
                // The image is wrapped for the engine. Null removes any earlier texture.
                this.m_modelBitmapData = new Arction.RenderingEngine.BitmapDataWinForms(bitmap);
            }
            else
            {
                this.m_modelBitmapData = null;
            }
            this.m_textureWrapMode = textureWrapMode;

            if (indices != null)
            {
                // The indices are copied, so later changes to the caller's array do not reach the
                // model.
                this.m_modelIndices = new int[indices.Length];
                System.Array.Copy(indices, this.m_modelIndices, indices.Length);
            }
            else
            {
                this.m_modelIndices = null;
            }
            // Per-vertex fill colors are reset here. The color overload sets them after this call
            // returns.
            this.m_vertexColorArrayFill = null;

            // Only marks the geometry expired. No notification is raised, so the engine mesh is
            // not rebuilt until another update path runs.
            this._3DGeometryExpired = true;
            return CreateReturnCode.OK;
        }

        /// <summary>
        /// Create vertex buffer that is used for MeshModel rendering.
        /// </summary>
        /// <param name="positions">Vertex positions.</param>
        /// <param name="bitmap">Texture bitmap, if any.</param>
        /// <param name="textureWrapMode">Texture wrap mode.</param>
        /// <param name="textureCoordinates">Texture coordinates, if any.</param>
        /// <param name="indices">Indices of vertices, can be null. One index per position. If null (default), non-indexed vertex buffer is created. Indexing can improve performance.</param>
        /// <returns>Create return code.</returns>
        public MeshModel.CreateReturnCode Create(PointFloat3D[] positions, PointFloat[] textureCoordinates, System.Drawing.Image bitmap, TextureWrapMode textureWrapMode, int[] indices = null)
        {
            return Create(positions, null, textureCoordinates, bitmap, textureWrapMode, indices);
        }

        /// <summary>
        /// Create vertex buffer that is used for MeshModel rendering.
        /// </summary>
        /// <param name="positions">Vertex positions.</param>
        /// <param name="colors">Vertex colors, if null material is used for rendering color.</param>
        /// <param name="normals">Vertex normals, if null normals are not created (default).</param>
        /// <param name="indices">Indices of vertices, can be null. One index per position. If null (default), non-indexed vertex buffer is created. Indexing can improve performance.</param>
        /// <returns>Create return code.</returns>
        public MeshModel.CreateReturnCode Create(PointFloat3D[] positions, int[] colors, PointFloat3D[] normals, int[] indices = null)
        {
            // Colors are checked only after the inner Create has succeeded. On
            // ColorCountMismatchVertexCount, the new positions, normals and indices are already
            // stored and there is no fill color array.
            CreateReturnCode ret = Create(positions, normals, null, null, TextureWrapMode.Border, indices);
            if (ret != CreateReturnCode.OK)
            {
                return ret;
            }
            if (colors != null)
            {
                if (positions.Length != colors.Length)
                {
                    return CreateReturnCode.ColorCountMismatchVertexCount;
                }
                // The colors are copied as ARGB ints, one per vertex, into the array
                // UpdateGeometry passes to the engine.
                this.m_vertexColorArrayFill = new int[colors.Length];
                System.Array.Copy(colors, this.m_vertexColorArrayFill, colors.Length);
                return CreateReturnCode.OK;
            }
            this.m_vertexColorArrayFill = null;
            return CreateReturnCode.OK;
        }

        /// <summary>
        /// Create vertex buffer that is used for MeshModel rendering.
        /// </summary>
        /// <param name="positions">Vertex positions.</param>
        /// <param name="colors">Vertex colors, if null material is used for rendering color.</param>
        /// <returns>Create return code.</returns>
        public MeshModel.CreateReturnCode Create(PointFloat3D[] positions, int[] colors = null)
        {
            // Keeps no normals and no indices, so a non-indexed buffer is built.
            return Create(positions, colors, null, null);
        }

        /// <summary>
        /// Create vertex buffer that is used for MeshModel rendering.
        /// </summary>
        /// <param name="positions">Vertex positions. Count must equal colors.Length * 3.</param>
        /// <param name="colors">Vertex colors, one per triangle.</param>
        /// <param name="normals">Vertex normals, one per triangle. Can be null (default) if normals not used.</param>
        /// <returns>Create return code.</returns>
        public MeshModel.CreateReturnCode CreateFromTriangles(PointFloat3D[] positions, System.Drawing.Color[] colors, PointFloat3D[] normals = null)
        {
            // Triangle-list form: each color and optional normal covers three consecutive
            // positions. For example, 2 colors need exactly 6 positions and, if normals are given,
            // 2 normals. There is no lower bound, so empty positions with empty colors passes and
            // returns OK.
            if (positions == null)
            {
                return MeshModel.CreateReturnCode.NoVertices;
            }
            if (colors == null)
            {
                return MeshModel.CreateReturnCode.NoColors;
            }
            if (colors.Length * 3 != positions.Length)
            {
                return CreateReturnCode.ColorCountMismatchVertexCount;
            }
            if (normals != null && normals.Length != colors.Length)
            {
                return CreateReturnCode.NormalCountMismatchColorCount;
            }

            // Texture coordinates and indices are cleared because the triangle form carries none.
            // The bitmap field from an earlier Create stays as it is.
            this.m_byteModelData = null;
            this.m_modelUVCoordinates = null;
            this.m_modelIndices = null;

            // The length is a multiple of 3 here, guaranteed by the color count check, so the
            // stride-3 loop stays in range.
            this.m_modelPositions = new SharpDX.Vector3[positions.Length];
            if (normals != null)
            {
                this.m_modelVerticeNormals = new SharpDX.Vector3[this.m_modelPositions.Length];
            }
            else
            {
                this.m_modelVerticeNormals = null;
            }

            //Each triangle's color and normal is duplicated for all three of its vertices
            this.m_vertexColorArrayFill = new int[positions.Length];
            // For the second triangle, localDxi is 3, and colors[1] and normals[1] fill entries 3,
            // 4 and 5.
            for (int localDxi = 0; localDxi < positions.Length; localDxi += 3)
            {
                m_modelPositions[localDxi] = positions[localDxi].ConvertTo3DSharp();
                m_modelPositions[localDxi + 1] = positions[localDxi + 1].ConvertTo3DSharp();
                m_modelPositions[localDxi + 2] = positions[localDxi + 2].ConvertTo3DSharp();

                if (normals != null)
                {
                    // The triangle's normal is converted once and then copied to the other two
                    // vertices.
                    m_modelVerticeNormals[localDxi] = normals[localDxi / 3].ConvertTo3DSharp();
                    //Each vertice in triangle shares normal
                    m_modelVerticeNormals[localDxi + 1] = m_modelVerticeNormals[localDxi];
                    m_modelVerticeNormals[localDxi + 2] = m_modelVerticeNormals[localDxi];
                }

                // System.Drawing colors are packed with ToArgb into the int form the engine color
                // arrays use.
                m_vertexColorArrayFill[localDxi] = colors[localDxi / 3].ToArgb();
                //Each vertice in triangle shares vertex color
                m_vertexColorArrayFill[localDxi + 1] = m_vertexColorArrayFill[localDxi];
                m_vertexColorArrayFill[localDxi + 2] = m_vertexColorArrayFill[localDxi];
            }

            return CreateReturnCode.OK;
        }

        /// <summary>
        /// Create vertex buffer that is used for MeshModel rendering.
        /// </summary>
        /// <param name="positions">Vertex positions. Count must equal colors.Length * 3.</param>
        /// <param name="colors">Vertex colors in ARGB format, one per triangle.</param>
        /// <param name="normals">Vertex normals, one per triangle. Can be null (default) if normals not used.</param>
        /// <returns>Create return code.</returns>
        public MeshModel.CreateReturnCode CreateFromTriangles(PointFloat3D[] positions, int[] colors, PointFloat3D[] normals = null)
        {
            // Same checks and layout as the Color overload, except the colors are already packed
            // ARGB ints and are stored as given.
            if (positions == null)
            {
                return MeshModel.CreateReturnCode.NoVertices;
            }
            if (colors == null)
            {
                return MeshModel.CreateReturnCode.NoColors;
            }
            if (colors.Length * 3 != positions.Length)
            {
                return CreateReturnCode.ColorCountMismatchVertexCount;
            }
            if (normals != null && normals.Length != colors.Length)
            {
                return CreateReturnCode.NormalCountMismatchColorCount;
            }

            // The triangle form carries no texture coordinates and no indices, so both are cleared
            // along with any raw bytes.
            this.m_byteModelData = null;
            this.m_modelUVCoordinates = null;
            this.m_modelIndices = null;

            this.m_modelPositions = new SharpDX.Vector3[positions.Length];
            if (normals != null)
            {
                this.m_modelVerticeNormals = new SharpDX.Vector3[this.m_modelPositions.Length];
            }
            else
            {
                this.m_modelVerticeNormals = null;
            }

            //Each triangle's color and normal is duplicated for all three of its vertices
            this.m_vertexColorArrayFill = new int[positions.Length];
            // Same stride-3 expansion as the Color overload. Every vertex of triangle t gets
            // colors[t] and, when given, normals[t].
            for (int localDxi = 0; localDxi < positions.Length; localDxi += 3)
            {
                m_modelPositions[localDxi] = positions[localDxi].ConvertTo3DSharp();
                m_modelPositions[localDxi + 1] = positions[localDxi + 1].ConvertTo3DSharp();
                m_modelPositions[localDxi + 2] = positions[localDxi + 2].ConvertTo3DSharp();

                if (normals != null)
                {
                    m_modelVerticeNormals[localDxi] = normals[localDxi / 3].ConvertTo3DSharp();
                    //Each vertice in triangle shares normal
                    m_modelVerticeNormals[localDxi + 1] = m_modelVerticeNormals[localDxi];
                    m_modelVerticeNormals[localDxi + 2] = m_modelVerticeNormals[localDxi];
                }

                //Each vertice in triangle shares vertex color
                m_vertexColorArrayFill[localDxi + 2] = m_vertexColorArrayFill[localDxi + 1] = m_vertexColorArrayFill[localDxi] = colors[localDxi / 3];
            }

            return CreateReturnCode.OK;
        }
        #endregion

        #region interface IDataCursor<PointDouble3D> Members

        /// <summary>
        /// Builds a pick ray from the screen point through the scene transform and hit tests the
        /// fill mesh. On a hit, the point returned is the same screen point, and the squared
        /// distance is the squared ray hit distance, not a screen distance.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat point, DataCursor.DataCursor cursor, out PointFloat pointOut, out float distanceSquare)
        {
            // These out values stand when the model is hidden, cursor tracking is off or the ray
            // misses; in those cases the result is Empty.
            pointOut = PointFloat.NaN;
            distanceSquare = float.MaxValue;

            if (!m_bVisible || !m_bEnableCursorTracking)
            {
                return PointDouble3D.Empty;
            }

            SharpDX.Ray pickRay = m_dimensions.m_sceneTransform.CreatePickRay(ExtensionsClass.ConvertToSharp(point));

            float distance;
            if (HitTest((int)point.X, (int)point.Y, pickRay, out distance))
            {
                pointOut = point;
                distanceSquare = distance * distance;

                // Maps the model-space intersection to world space by scale, then yaw from
                // rotation Y, pitch from X and roll from Z, each converted from degrees (90
                // degrees gives pi/2), then translation to the position's world coordinates. The
                // bound axes then turn the world coordinates back into axis values.
                SharpDX.Matrix transformMatrix = SharpDX.Matrix.Scaling((float)m_size.m_dWidth,
                                                                        (float)m_size.m_dHeight,
                                                                        (float)m_size.m_dDepth) *
                                                 SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180),
                                                                                     (float)(Math.PI * m_rotation.m_dX / 180),
                                                                                     (float)(Math.PI * m_rotation.m_dZ / 180))
                                                 *
                                                 SharpDX.Matrix.Translation(m_AxisXForLayout.ValueTo3DWorldCoord(m_position.m_dX),
                                                                            m_AxisYForLayout.ValueTo3DWorldCoord(m_position.m_dY),
                                                                            m_AxisZForLayout.ValueTo3DWorldCoord(m_position.m_dZ));

                SharpDX.Vector4 vector4 = SharpDX.Vector3.Transform(this.m_meshIntersectionResult.IntersectionPoint, transformMatrix);

                return new PointDouble3D(m_AxisXForLayout.World3DCoordToValue(vector4.X),
                                       m_AxisYForLayout.World3DCoordToValue(vector4.Y),
                                       m_AxisZForLayout.World3DCoordToValue(vector4.Z));
            }

            return PointDouble3D.Empty;
        }
        #endregion

        #region user interactive object specific

        /// <summary>
        /// Last pick ray, stored by ProcessDeviceEvent and by HitTest. IsPositionOver has no ray
        /// parameter and reuses this one.
        /// </summary>
        [NonSerialized]
        private SharpDX.Ray m_spaceCoordinateMousePointerToRayCache;

        /// <summary>
        /// Caches the ray before calling the base class, so IsPositionOver has this event's ray for
        /// any hit test made during base processing.
        /// </summary>
        internal bool ProcessDeviceEvent(UserInteractiveDeviceEventArgs userInteractiveDeviceEventArgs, UserInteractiveDeviceEventType et, SharpDX.Ray spaceCoordinateMousePointerToRay, SceneManipulationMatrices manipulationMatrix)
        {
            m_spaceCoordinateMousePointerToRayCache = spaceCoordinateMousePointerToRay;
            bool bProcessed = base.ProcessDeviceEvent(userInteractiveDeviceEventArgs, et, manipulationMatrix, true, false, false);

            // Triangle tracing only happens on mouse moves, for an interactive model that the
            // pointer is over and that is idle-over or selected.
            if (et == UserInteractiveDeviceEventType.Moved)
            {
                if (this.m_bUserInteraction && this.mouseOver)
                {
                    if ((this.m_interactionState == UserInteractiveObject.InteractionState.IdleOver)
                        || (this.m_interactionState == UserInteractiveObject.InteractionState.Selected)
                        )
                    {
                        // Arguments are built only when tracing is enabled, a handler is attached
                        // and view dimensions are available. The triangle data come from the
                        // intersection result left by the latest HitTest.
                        if ((this.m_bTrackMouseTriangle) && (this.m_triangleTraced != null) && ExtensionsClass.GetViewDimensions(this.m_dimensions, false))
                        {
                            MeshModelTriangleTracedEventArgs e = new MeshModelTriangleTracedEventArgs();
                            e.MeshModel = this;
                            e.NearestCoordinateIndex = this.m_meshIntersectionResult.NearestTriangleCoordinateIndex;
                            e.ModelSpaceTriangleCoordinates = new PointFloat3D[3];
                            // Copies the three model-space corners of the nearest triangle out of
                            // the engine's SharpDX vectors.
                            e.ModelSpaceTriangleCoordinates[0] = new PointFloat3D(this.m_meshIntersectionResult.NearestTriangleCoordinates[0].X,
                                                                    this.m_meshIntersectionResult.NearestTriangleCoordinates[0].Y,
                                                                    this.m_meshIntersectionResult.NearestTriangleCoordinates[0].Z);
                            e.ModelSpaceTriangleCoordinates[1] = new PointFloat3D(this.m_meshIntersectionResult.NearestTriangleCoordinates[1].X,
                                                                    this.m_meshIntersectionResult.NearestTriangleCoordinates[1].Y,
                                                                    this.m_meshIntersectionResult.NearestTriangleCoordinates[1].Z);
                            e.ModelSpaceTriangleCoordinates[2] = new PointFloat3D(this.m_meshIntersectionResult.NearestTriangleCoordinates[2].X,
                                                                    this.m_meshIntersectionResult.NearestTriangleCoordinates[2].Y,
                                                                    this.m_meshIntersectionResult.NearestTriangleCoordinates[2].Z);


                            e.WorldSpaceTriangleCoordinates = new PointFloat3D[3];

                            // Uses the same scale, then rotation, then translation as cursor
                            // tracking, so world corners and axis values match
                            // GetNearestDataPoint.
                            SharpDX.Matrix transformMatrix = SharpDX.Matrix.Scaling((float)m_size.m_dWidth,
                                                         (float)m_size.m_dHeight,
                                                         (float)m_size.m_dDepth) *
                                    SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180),
                                                                        (float)(Math.PI * m_rotation.m_dX / 180),
                                                                        (float)(Math.PI * m_rotation.m_dZ / 180))
                                    *
                                    SharpDX.Matrix.Translation(m_AxisXForLayout.ValueTo3DWorldCoord(m_position.m_dX),
                                                               m_AxisYForLayout.ValueTo3DWorldCoord(m_position.m_dY),
                                                               m_AxisZForLayout.ValueTo3DWorldCoord(m_position.m_dZ));

                            // Each corner is transformed on its own. The W component of the
                            // Vector4 result is dropped.
                            SharpDX.Vector4 vector4 = SharpDX.Vector3.Transform(e.ModelSpaceTriangleCoordinates[0].ConvertTo3DSharp(), transformMatrix);
                            e.WorldSpaceTriangleCoordinates[0] = new PointFloat3D(vector4.X, vector4.Y, vector4.Z);
                            vector4 = SharpDX.Vector3.Transform(e.ModelSpaceTriangleCoordinates[1].ConvertTo3DSharp(), transformMatrix);
                            e.WorldSpaceTriangleCoordinates[1] = new PointFloat3D(vector4.X, vector4.Y, vector4.Z);
                            vector4 = SharpDX.Vector3.Transform(e.ModelSpaceTriangleCoordinates[2].ConvertTo3DSharp(), transformMatrix);
                            e.WorldSpaceTriangleCoordinates[2] = new PointFloat3D(vector4.X, vector4.Y, vector4.Z);

                            vector4 = SharpDX.Vector3.Transform(this.m_meshIntersectionResult.IntersectionPoint, transformMatrix);

                            // The intersection point is reported in axis values through the bound
                            // axes, like the cursor tracking result.
                            e.IntersectionPointAxisValues = new PointDouble3D(m_AxisXForLayout.World3DCoordToValue(vector4.X),
                                                                              m_AxisYForLayout.World3DCoordToValue(vector4.Y),
                                                                              m_AxisZForLayout.World3DCoordToValue(vector4.Z)
                                                                             );

                            // The event is raised through the view dimensions with this model and
                            // the arguments as parameters.
                            m_dimensions.FireEvent(m_triangleTraced, new object[] { this, e });
                        }
                    }
                }
            }
            return bProcessed;
        }

        /// <summary>
        /// Tests if the given mouse coordinates are over this MeshModel object. Use this if object level hit test is needed.
        /// </summary>
        /// <param name="x">Mouse pointer X coordinate.</param>
        /// <param name="y">Mouse pointer Y coordinate.</param>
        /// <param name="useDIP">Use DIP (Device independent points), Pixel size changes with different DPI settings, Device independent points are fixed size.</param>
        /// <returns>Returns True if the given mouse coordinates are over this MeshModel object, otherwise False</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Uses the cached ray from the last device event or hit test. DIP conversion changes
            // only x and y, which HitTest passes on to the engine together with that ray.
            SharpDX.Ray pickRay = m_spaceCoordinateMousePointerToRayCache;
            if (useDIP)
            {
                UserInteractiveObject.DipPositionToPixels(ref x, ref y);
            }
            float distance;
            // A hit counts here only for user-interactive models, even when cursor tracking alone
            // made HitTest succeed.
            return HitTest(x, y, pickRay, out distance) && this.m_bUserInteraction; // only user interactive series can be traced.
        }

        /// <summary>
        /// Stores the ray and clears the previous intersection result, so after a miss the result
        /// is null. It returns false with distance -1 when no fill mesh exists or when both user
        /// interaction and cursor tracking are off.
        /// </summary>
        internal bool HitTest(int x, int y, SharpDX.Ray pickRay, out float distance)
        {
            m_spaceCoordinateMousePointerToRayCache = pickRay;
            distance = -1f;
            m_meshIntersectionResult = null;
            if (m_engineMeshFill == null)
            {
                return false;
            }
            if (!m_bUserInteraction && !m_bEnableCursorTracking)
            {
                return false;
            }

            // bring the pick ray into model space
            SharpDX.Matrix inverseTransform = m_modelTransform;
            // Matrix is a struct, so Invert acts on the local copy and leaves m_modelTransform
            // unchanged.
            inverseTransform.Invert();
            SharpDX.Vector3 direction = new SharpDX.Vector3(pickRay.Direction.X, pickRay.Direction.Y, pickRay.Direction.Z);
            // The direction goes through TransformNormal, which ignores translation. The origin
            // goes through TransformCoordinate, which applies the translation as well.
            SharpDX.Vector3.TransformNormal(ref direction, ref inverseTransform, out direction);
            SharpDX.Vector3 origin = new SharpDX.Vector3(pickRay.Position.X, pickRay.Position.Y, pickRay.Position.Z);
            SharpDX.Vector3.TransformCoordinate(ref origin, ref inverseTransform, out origin);
            SharpDX.Ray modelRay = new SharpDX.Ray(origin, direction);

            float hitDistance = 0f;
            // The engine tests the mesh against the model-space ray and fills
            // m_meshIntersectionResult by reference for later readers.
            if (m_dimensions.m_rd.IsMouseOverEngineMesh(m_engineMeshFill, (float)x, (float)y, modelRay, out hitDistance, out m_meshIntersectionResult))
            {
                distance = hitDistance;
                // When mouse-over highlighting is enabled, a hit marks the geometry expired.
                if (m_mouseHighlight != MouseOverHighlight.None)
                {
                    _3DGeometryExpired = true;
                }
                return m_bUserInteraction || m_bEnableCursorTracking;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Update modelbitmap from a bitmap (Fill).
        /// </summary>
        /// <param name="bitmap">Updating bitmap.</param>
        public void UpdateFillBitmap(Image bitmap)
        {
            // The new bitmap is accepted only when a texture already exists and the new one has
            // the same width and height; otherwise the call does nothing, also for null. For
            // example, a 256 by 256 texture can be replaced only by another 256 by 256 image.
            IBitmapData bitmapData = null;
            if (bitmap != null)
            {
                bitmapData = new Arction.RenderingEngine.BitmapDataWinForms(bitmap);
            }

            // updating bitmap must be same dimension as original bitmap.
            if ((this.m_modelBitmapData != null) && (bitmapData != null) &&
                (bitmapData.GetSize().Height == this.m_modelBitmapData.GetSize().Height) && (bitmapData.GetSize().Width == this.m_modelBitmapData.GetSize().Width))
            {
                this.m_modelBitmapData = bitmapData;
            }
            else
            {
                return;
            }

            // update to engine
            if ((m_dimensions != null) && (this.m_dimensions.m_rd != null) && (m_engineMeshFill != null))
            {
                // Pushed to the engine at once when a fill mesh exists. Otherwise the stored
                // bitmap is used when the mesh is next built from arrays.
                this.m_dimensions.m_rd.UpdateMeshBitmap(m_engineMeshFill, this.m_modelBitmapData);
            }
            _3DGeometryExpired = true;
        }

        /// <summary>
        /// Updates color array.
        /// </summary>
        /// <param name="colors">Array of colors.</param>
        public void UpdateFillColors(int[] colors)
        {
            // With a fill mesh, the colors go to the engine immediately. Without one, the changed
            // flag makes UpdateGeometry apply the stored copy once the mesh is built.
            if (m_dimensions != null
                && m_dimensions.m_rd != null
                && m_engineMeshFill != null)
            {
                this.m_dimensions.m_rd.UpdateMeshColors(m_engineMeshFill, colors);
            }
            else
            {
                this._fillModeColorsChanged = true;
            }

            // A copy is kept either way, reusing the buffer when the length matches. A null or
            // empty array clears the stored colors.
            if (colors != null && colors.Length > 0)
            {
                if ((this._vertexColorsFill == null) || (this._vertexColorsFill.Length != colors.Length))
                {
                    this._vertexColorsFill = new int[colors.Length];
                }
                System.Array.Copy(colors, this._vertexColorsFill, colors.Length);
            }
            else
            {
                this._vertexColorsFill = null;
            }
            this._3DGeometryExpired = true;
        }

        /// <summary>
        /// Updates wireframe line colors.
        /// </summary>
        /// <param name="colors">Array of colors.</param>
        public void UpdateWireframeColors(int[] colors)
        {
            // Copies the colors and reuses the buffer when the length matches. Null or empty
            // clears them.
            if (colors != null && colors.Length > 0)
            {
                if ((this._vertexColorsWireframe == null) || (this._vertexColorsWireframe.Length != colors.Length))
                {
                    this._vertexColorsWireframe = new int[colors.Length];
                }
                System.Array.Copy(colors, this._vertexColorsWireframe, colors.Length);
            }
            else
            {
                this._vertexColorsWireframe = null;
            }
            // A non-empty array selects UseVertexColorArray. Otherwise the mode falls back to the
            // line color.
            this.m_wireframeMode = this._vertexColorsWireframe == null || this._vertexColorsWireframe.Length == 0 ? WireframeMode.UseLineColor : WireframeMode.UseVertexColorArray;
            this._wireframeModeColorsChanged = true;
            // Applied immediately when an engine is available. Otherwise the changed flag leaves
            // the work for a later DoWireframeModeProcess call.
            DoWireframeModeProcess();
            this._3DGeometryExpired = true;
        }

        #endregion

        #region internal

        /// <summary>
        /// Does nothing without a rendering engine. On first use it clones the fill mesh, and a
        /// fresh clone always gets colors applied. Colors are then applied in the current mode and
        /// the flag is cleared.
        /// </summary>
        internal void DoWireframeModeProcess()
        {
            if (this.m_dimensions == null || this.m_dimensions.m_rd == null)
            {
                return;
            }

            if (m_engineMeshWireframe == null)
            {
                m_engineMeshWireframe = (EngineMesh)this.m_dimensions.m_rd.CloneMesh(m_engineMeshFill);
                this._wireframeModeColorsChanged = true;
            }

            if (_wireframeModeColorsChanged)
            {
                if (this.m_wireframeMode == MeshModel.WireframeMode.UseVertexColorArray)
                {
                    this.m_dimensions.m_rd.UpdateMeshColors(m_engineMeshWireframe, this._vertexColorsWireframe);
                }
                else if (this.m_wireframeMode == MeshModel.WireframeMode.UseLineColor)
                {
                    // The changed flag is still set at this point, so
                    // CreateWireframeColorsFromUIColor does not return early.
                    CreateWireframeColorsFromUIColor();
                }
                this._wireframeModeColorsChanged = false;
            }
        }

        /// <summary>
        /// Returns early without an engine, or when a wireframe mesh exists and no change is
        /// flagged. Otherwise it clones the fill mesh if needed, sets its vertex colors to
        /// m_colorWireframeRD, and clears the flag.
        /// </summary>
        internal void CreateWireframeColorsFromUIColor()
        {
            if (this.m_dimensions == null || this.m_dimensions.m_rd == null)
            {
                return;
            }

            if (m_engineMeshWireframe != null && !_wireframeModeColorsChanged)
            {
                return; //nothing to do
            }

            if (m_engineMeshWireframe == null)
            {
                m_engineMeshWireframe = (EngineMesh)this.m_dimensions.m_rd.CloneMesh(m_engineMeshFill);
            }

            //now set the color
            this.m_dimensions.m_rd.ChangeVerticeColors3D(m_engineMeshWireframe, this.m_colorWireframeRD);
            _wireframeModeColorsChanged = false;
        }

        private void Size_SetDefault()
        {
            // Default scale of 2 on every axis, owned by this model.
            m_size = new SizeDoubleXYZ(this, 2, 2, 2);
        }
        private void Rotation_SetDefault()
        {
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
        }
        private void Position_SetDefault()
        {
            // Default position in axis values.
            m_position = new PointDoubleXYZ(this, 75, 25, 30);
        }

        #region aabb

        /// <summary>
        /// Retries axis resolution when any axis is missing. If placement objects, parent, axes,
        /// dimensions or engine are still missing, it returns and leaves m_modelTransform as it
        /// was. Otherwise the transform is scale, then rotation, then translation to positions
        /// converted by ValueToWorldLocation against the view's width, height and depth.
        /// </summary>
        private void ConstructGeometry()
        {
            if (m_AxisXForLayout == null || m_AxisYForLayout == null || m_AxisZForLayout == null)
            {
                UpdateAxisBindings();
            }

            if (m_rotation == null ||
                m_position == null ||
                m_parent == null ||
                m_AxisXForLayout == null ||
                m_AxisYForLayout == null ||
                m_AxisZForLayout == null ||
                m_dimensions == null ||
                this.m_dimensions.m_rd == null)
            {
                return;
            }

            SharpDX.Matrix rotateMatrix = SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180),
                                                                              (float)(Math.PI * m_rotation.m_dX / 180),
                                                                              (float)(Math.PI * m_rotation.m_dZ / 180));

            View3D view = this.m_parent as View3D;
            float locationX = m_AxisXForLayout.ValueToWorldLocation(m_position.X, view.m_dimensions.m_dWidth);
            float locationY = m_AxisYForLayout.ValueToWorldLocation(m_position.Y, view.m_dimensions.m_dHeight);
            float locationZ = m_AxisZForLayout.ValueToWorldLocation(m_position.Z, view.m_dimensions.m_dDepth);

            SharpDX.Matrix scaleMatrix = SharpDX.Matrix.Scaling((float)m_size.m_dWidth,
                                                                (float)m_size.m_dHeight,
                                                                (float)m_size.m_dDepth);

            m_modelTransform = scaleMatrix * rotateMatrix * SharpDX.Matrix.Translation(locationX, locationY, locationZ);
        }

        /// <summary>
        /// Without a parent nothing changes. A binding equal to Primary picks the view's primary
        /// axis, and any other value picks the secondary axis.
        /// </summary>
        private void UpdateAxisBindings()
        {
            if (m_parent == null)
            {
                return;
            }
            View3D owner = this.m_parent as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_AxisXForLayout = owner.m_XAxisPrimary3D;
            }
            else
            {
                m_AxisXForLayout = owner.m_XAxisSecondary3D;
            }
            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_AxisYForLayout = owner.m_YAxisPrimary3D;
            }
            else
            {
                m_AxisYForLayout = owner.m_YAxisSecondary3D;
            }
            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_AxisZForLayout = owner.m_ZAxisPrimary3D;
            }
            else
            {
                m_AxisZForLayout = owner.m_ZAxisSecondary3D;
            }
        }

        /// <summary>
        /// Appends to the given list and never clears it. For each mesh in the fill chain, every
        /// vertex is scaled and rotated, then offset by the position's world location. The matrix
        /// is recomputed for every mesh in the chain.
        /// </summary>
        internal void GetWorldVertices<TList>(ref TList vertices) where TList : IList<SharpDX.Vector3>
        {
            for (EngineMesh mesh = m_engineMeshFill; mesh != null; mesh = mesh.Next)
            {
                SharpDX.Matrix rotateMatrix = SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180),
                                                                                  (float)(Math.PI * m_rotation.m_dX / 180),
                                                                                  (float)(Math.PI * m_rotation.m_dZ / 180));

                View3D view = this.m_parent as View3D;
                SharpDX.Vector3 locationVector = new SharpDX.Vector3(m_AxisXForLayout.ValueToWorldLocation(m_position.m_dX, view.m_dimensions.m_dWidth),
                                                                     m_AxisYForLayout.ValueToWorldLocation(m_position.m_dY, view.m_dimensions.m_dHeight),
                                                                     m_AxisZForLayout.ValueToWorldLocation(m_position.m_dZ, view.m_dimensions.m_dDepth));

                SharpDX.Matrix transformMatrix = SharpDX.Matrix.Scaling((float)m_size.m_dWidth,
                                                                        (float)m_size.m_dHeight,
                                                                        (float)m_size.m_dDepth) *
                                                 rotateMatrix;

                for (int i = 0; i < mesh.Vertices.Count; i++)
                {
                    vertices.Add(SharpDX.Vector3.TransformCoordinate(mesh.Vertices[i], transformMatrix) + locationVector);
                }
            }
        }

        #endregion

        /// <summary>
        /// Updates geometry to engine.
        /// </summary>
        internal void UpdateGeometry()
        {
            // The transform is recomputed, and the expired flag cleared, only when there is a
            // parent. Mesh work below needs view dimensions and a rendering engine.
            if (m_parent != null)
            {
                ConstructGeometry();
                this._3DGeometryExpired = false;
            }

            if (ExtensionsClass.GetViewDimensions(this.m_dimensions, false) && (m_dimensions.m_rd != null))
            {
                IRenderingEngine renderingEngine = m_dimensions.m_rd;

                // Raw bytes take priority over the vertex arrays. With neither, the fill mesh
                // stays null and the steps below have nothing to work on.
                if (m_engineMeshFill == null)
                {
                    if (this.m_byteModelData != null)
                    {
                        // The engine receives the file name and fills the model data indices and
                        // materials by reference.
                        m_engineMeshFill = renderingEngine.CreateMesh(ref this.m_byteModelData, this.m_strModelFileName, ref this.m_modelDataIndices, ref this.m_engineMeshMaterial, false);
                    }
                    else if (this.m_modelPositions != null)
                    {
                        m_engineMeshFill = renderingEngine.CreateMesh(this.m_modelPositions, this.m_modelVerticeNormals, this.m_vertexColorArrayFill, this.m_modelIndices, this.m_modelUVCoordinates, this.m_modelBitmapData);
                    }

                    // A new mesh never has the stored fill colors yet, so the flag forces them to
                    // be applied below.
                    this._fillModeColorsChanged = true;
                }
                else if (m_engineMeshFill.DrawData == null)
                {
                    // An existing mesh without draw data gets its draw data refreshed in place for
                    // byte models. For array models, a new mesh is created from the arrays
                    // instead.
                    if (m_byteModelData != null)
                    {
                        renderingEngine.UpdateMeshDrawData(m_engineMeshFill);
                    }
                    else if (this.m_modelPositions != null)
                    {
                        m_engineMeshFill = renderingEngine.CreateMesh(this.m_modelPositions, this.m_modelVerticeNormals, this.m_vertexColorArrayFill, this.m_modelIndices, this.m_modelUVCoordinates, this.m_modelBitmapData);
                    }
                }

                // Stored fill colors are applied only while fill rendering is on and a change is
                // pending. The flag stays set while fill is off, so colors are applied once fill
                // is turned on again.
                if ((this.m_bRenderFill && this._fillModeColorsChanged) && this._vertexColorsFill != null && this._vertexColorsFill.Length > 0)
                {
                    if (this.m_dimensions != null && this.m_dimensions.m_rd != null)
                    {
                        this.m_dimensions.m_rd.UpdateMeshColors(m_engineMeshFill, this._vertexColorsFill);
                    }

                    this._fillModeColorsChanged = false;
                }

                if (this.m_bRenderWireframe)
                {
                    DoWireframeModeProcess();
                }

                // Runs on every UpdateGeometry that has an engine. The method itself decides
                // whether GeometryConstructed fires.
                ArrangeGeometry(renderingEngine);
            }
        }

        /// <summary>
        /// Arranges bitmapInfo filenames with path.
        /// </summary>
        private void arrangeBitmapInfo(EngineMesh mesh)
        {
            // Walks the mesh chain through Next and replaces each material's texture with the
            // image found from its BitmapInfo. A texture that cannot be found becomes null.
            while (mesh != null)
            {
                mesh.Material.texture = returnBitmapData(mesh.Material.BitmapInfo);
                mesh = mesh.Next;
            }
        }

        private IBitmapData returnBitmapData(BitmapInfo bitmapInfo)
        {
            // A null file name yields no texture. The texture name is rebuilt from the material
            // line's words after the first one, each followed by a space; for example, the words k
            // and a.png give "a.png ".
            string filename = bitmapInfo.Filename;
            string[] lineSet = bitmapInfo.LineSet;
            if (filename != null)
            {
                string bitmapFileName = "";

                for (int j = 1; j < lineSet.Length; j++)
                {
                    bitmapFileName = bitmapFileName + lineSet[j] + " ";
                }

                // A relative name is joined to the model file's directory. The model name is split
                // on ObjectFileDataBase.doubleBSlash, all parts except the last are joined with
                // backslashes, %20, %28 and %29 are removed, %23 becomes a backslash, and the
                // result passes through ObjectFileDataBase.RemoveSpaces.
                if (!Path.IsPathRooted(bitmapFileName))
                {
                    string[] workingFileNameTemp = filename.Split(ObjectFileDataBase.doubleBSlash);
                    string workingFileName = workingFileNameTemp[0] + @"\";
                    for (int j = 1; j < workingFileNameTemp.Length - 1; j++)
                    {
                        workingFileName = workingFileName + workingFileNameTemp[j] + @"\";
                    }
                    workingFileName = workingFileName.Replace("%20", "").Replace("%28", "").Replace("%29", "").Replace("%23", @"\");

                    bitmapFileName = ObjectFileDataBase.RemoveSpaces(workingFileName + bitmapFileName);
                }

                System.Drawing.Image compareBitmap = null;

                // File exists (good)
                if (File.Exists(bitmapFileName) == true)
                {
                    // A file that exists but fails to load yields null instead of an exception.
                    try
                    {
                        System.Drawing.Image tmp = System.Drawing.Image.FromFile(bitmapFileName);
                        compareBitmap = tmp;
                    }
                    catch (Exception)
                    {
                        compareBitmap = null;
                    }
                }
                // Cannot find the file, look for an embedded resource instead
                else
                {
                    // Fallback to an embedded resource. The assembly is the text before the first
                    // ObjectFileDataBase.dot in the model name, and the resource name is the
                    // assembly name, then Globals.NameSpace, then the line's last word, with
                    // spaces removed.
                    Assembly tmpAssembly = Assembly.Load(filename.Split(ObjectFileDataBase.dot)[0]);
                    string assemblyName = tmpAssembly.GetName().Name;
                    string embedded_bitmapFileName = assemblyName + Globals.NameSpace + lineSet[lineSet.Length - 1];

                    Stream tmpStream = tmpAssembly.GetManifestResourceStream(embedded_bitmapFileName.Replace(@" ", ""));
                    if (tmpStream != null)
                    {
                        compareBitmap = System.Drawing.Image.FromStream(tmpStream);
                    }

                }
                if (compareBitmap == null)
                {
                    return null;
                }

                // The loaded image is wrapped for the engine the same way Create wraps its bitmap.
                BitmapDataWinForms returnedBitmapInfo = new BitmapDataWinForms(compareBitmap);
                return returnedBitmapInfo;
            }
            else
            {
                return null;
            }
        }
        private void ArrangeGeometry(IRenderingEngine renderingEngine)
        {
            // True when any position, rotation or size component differs from the values last
            // reported. The double.MinValue start values make the first check true.
            bool changes = ((m_dPrevPositionX != m_position.m_dX) || (m_dPrevPositionY != m_position.m_dY) || (m_dPrevPositionZ != m_position.m_dZ) ||
                           (m_dPrevRotationX != m_rotation.m_dX) || (m_dPrevRotationY != m_rotation.m_dY) || (m_dPrevRotationZ != m_rotation.m_dZ) ||
                           (m_dPrevSizeX != m_size.m_dWidth) || (m_dPrevSizeY != m_size.m_dHeight) || (m_dPrevSizeZ != m_size.m_dDepth)
                          );


            // Fires only with resolved axes, a fill mesh and an attached handler. The previous
            // values update only after firing, so a handler subscribed later still receives the
            // current placement.
            if ((m_AxisXForLayout != null) &&
                (m_AxisYForLayout != null) &&
                (m_AxisZForLayout != null) &&
                (m_engineMeshFill != null) &&
                m_geometryConstructed != null &&
                changes)
            {
                // Provide the transformed mesh geometry to the event handlers
                GeometryConstructedEventArgs geoEvent = new GeometryConstructedEventArgs();
                geoEvent.Mesh = this;

                float[] xArray, yArray, zArray;
                // Same scale, then rotation, then translation as hit tracking, built from the
                // axes' ValueTo3DWorldCoord positions.
                SharpDX.Matrix transformMatrix = SharpDX.Matrix.Scaling((float)m_size.m_dWidth,
                                                                       (float)m_size.m_dHeight,
                                                                       (float)m_size.m_dDepth);

                SharpDX.Matrix rotateMatrix = SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180),
                                                                                  (float)(Math.PI * m_rotation.m_dX / 180),
                                                                                  (float)(Math.PI * m_rotation.m_dZ / 180));

                SharpDX.Matrix locationMatrix = SharpDX.Matrix.Translation(m_AxisXForLayout.ValueTo3DWorldCoord(m_position.m_dX), m_AxisYForLayout.ValueTo3DWorldCoord(m_position.m_dY), m_AxisZForLayout.ValueTo3DWorldCoord(m_position.m_dZ));

                if (this.m_engineMeshFill != null)
                {
                    // Every point of the fill mesh is transformed to world coordinates and
                    // returned as three parallel coordinate arrays.
                    RenderingEngineBase.GetEngineMeshPoints(m_engineMeshFill, transformMatrix * rotateMatrix * locationMatrix, out xArray, out yArray, out zArray);
                }
                else
                {
                    renderingEngine.GetMeshPoints(m_engineMeshFill, transformMatrix * rotateMatrix * locationMatrix, out xArray, out yArray, out zArray);
                }

                geoEvent.X = xArray;
                geoEvent.Y = yArray;
                geoEvent.Z = zArray;

                // The handler is invoked directly here, unlike TriangleTraced, which is raised
                // through the view dimensions.
                m_geometryConstructed(this, geoEvent);

                // Recorded after the handler returns, so an exception in a handler leaves the old
                // values and the event fires again on the next update.
                m_dPrevRotationX = m_rotation.m_dX;
                m_dPrevRotationY = m_rotation.m_dY;
                m_dPrevRotationZ = m_rotation.m_dZ;

                m_dPrevPositionX = m_position.m_dX;
                m_dPrevPositionY = m_position.m_dY;
                m_dPrevPositionZ = m_position.m_dZ;

                m_dPrevSizeX = m_size.m_dWidth;
                m_dPrevSizeY = m_size.m_dHeight;
                m_dPrevSizeZ = m_size.m_dDepth;
            }
        }
        #endregion

        #region other

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Binary deserialization runs no field initializers, so non-serialized fields come
            // back as zero, null or false. This restores the change flags, the placement
            // sentinels, the wrap mode, and the render color from the serialized UI color.
            m_wireframeMode = WireframeMode.UseLineColor;
            _3DGeometryExpired = true;
            m_dPrevRotationX = double.MinValue;
            m_dPrevRotationY = double.MinValue;
            m_dPrevRotationZ = double.MinValue;
            m_dPrevPositionX = double.MinValue;
            m_dPrevPositionY = double.MinValue;
            m_dPrevPositionZ = double.MinValue;
            m_dPrevSizeX = double.MinValue;
            m_dPrevSizeY = double.MinValue;
            m_dPrevSizeZ = double.MinValue;
            m_textureWrapMode = TextureWrapMode.Border;
            _wireframeModeColorsChanged = true;
            _fillModeColorsChanged = true;
            m_colorWireframeRD = ExtensionsClass.ToColorRD(m_colorWireframeUI);
        }

        /// <summary>
        /// To String, overidden.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            return "";
        }

        internal override void OnChanged(object sender, object eventSource, uint eventMask, string eventData)
        {
            // Every notification first rebuilds geometry and then forwards to the base with this
            // model as the sender, in place of the original sender.
            UpdateGeometry();
            base.OnChanged(this, eventSource, eventMask, eventData);
        }

        internal override bool Changed(IChartNodeInt sender)
        {
            // Any change the base reports marks the geometry expired. The axes are then
            // re-resolved, each placement object's Changed is called with this model, and all the
            // results are combined with OR.
            bool ret = base.Changed(sender);

            this._3DGeometryExpired |= ret;

            UpdateAxisBindings();

            if (m_size != null)
            {
                ret |= m_size.Changed(this);
            }
            if (m_rotation != null)
            {
                ret |= m_rotation.Changed(this);
            }
            if (m_position != null)
            {
                ret |= m_position.Changed(this);
            }
            return ret;
        }

        #endregion

        #endregion
    }
}
