/*
 * Places a flat rectangle inside a 3D chart view, positioned by a center in axis values, turned by
 * rotation angles in degrees, sized by width and height, and painted with a fill. Each dependency
 * property change handler mirrors the new value into an m_ field and invalidates the chart, and
 * the rendering code reads only those fields. Set attaches the rectangle and its child objects to
 * an owner and resolves the three axes. DoLayoutOK then builds the GPU draw data, and
 * UpdateTransformMatrix places it in the world and refreshes the vertex arrays used for mouse
 * picking. Ray picking against those arrays drives IsPositionOver and DoUserInteractionOK, so the
 * draw data must exist before picking can hit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using SharpDX;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using DrawData = Arction.RenderingEngine.DrawData;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using Arction.Wpf.ChartingMVVM.Axes;


namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// Typed child collection of Polygon3D items, with no members of its own.
    /// </summary>
    public class Polygon3DCollection : ChildObjectCollection<Polygon3D> { }

    [Description("Rectangle in 3D.")]
    [Serializable()]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    public class Rectangle3D : HighlightingItemBase
    {
        /// <summary>
        /// These fields mirror the dependency property values, so change handlers can compare
        /// against them and rendering code can read them without calling GetValue.
        /// </summary>
        internal PointDoubleXYZ m_center;
        internal PointDoubleXYZ m_rotation;
        internal RectangleFill m_rectangleFill;
        internal SizeDoubleXY m_size;
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;

        #region DependencyProperty members

        /// <summary>Center of rectangle.</summary>
        [Description("Center of rectangle.")]
        public PointDoubleXYZ Center { get { return (PointDoubleXYZ)GetValue(CenterProperty); } set { SetValue(CenterProperty, value); } }
        /// <summary>
        /// The registered default is null, but Construct replaces it at once with a default child
        /// object through SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(PointDoubleXYZ), typeof(Rectangle3D), new PropertyMetadata(null, CenterChanged));
        internal static void CenterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D _this = (Rectangle3D)d;
            PointDoubleXYZ val_new = (PointDoubleXYZ)e.NewValue;
            // This guard also ends re-entry: when a null value reaches Set_Center, CreateCenter
            // assigns m_center and calls SetCurrentValue, which fires this handler again with a
            // value equal to m_center, so it returns here.
            if (_this.m_center == val_new) return;
            _this.Set_Center(val_new);
            _this.Invalidate();
        }

        /// <summary>Rotation of rectangle.</summary>
        [Description("Rotation of rectangle.")]
        public PointDoubleXYZ Rotation { get { return (PointDoubleXYZ)GetValue(RotationProperty); } set { SetValue(RotationProperty, value); } }
        /// <summary>
        /// Rotation angles are in degrees, and UpdateTransformMatrix converts them to radians.
        /// </summary>
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(PointDoubleXYZ), typeof(Rectangle3D), new PropertyMetadata(null, RotationChanged));
        internal static void RotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D _this = (Rectangle3D)d;
            PointDoubleXYZ val_new = (PointDoubleXYZ)e.NewValue;
            if (_this.m_rotation == val_new) return;
            _this.Set_Rotation(val_new);
            _this.Invalidate();
        }

        /// <summary>Rectangle fill.</summary>
        [Description("Rectangle fill.")]
        public RectangleFill Fill { get { return (RectangleFill)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
        /// <summary>
        /// A null Fill is replaced with a new RectangleFill owned by this rectangle, the same way
        /// Center is handled.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(RectangleFill), typeof(Rectangle3D), new PropertyMetadata(null, FillChanged));
        internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D _this = (Rectangle3D)d;
            RectangleFill val_new = (RectangleFill)e.NewValue;
            if (_this.m_rectangleFill == val_new) return;
            _this.Set_RectangleFill(val_new);
            _this.Invalidate();
        }

        /// <summary>Rectangle size.</summary>
        [Description("Rectangle size.")]
        public SizeDoubleXY Size { get { return (SizeDoubleXY)GetValue(SizeProperty); } set { SetValue(SizeProperty, value); } }
        /// <summary>
        /// A size change also marks the vertex and UV arrays for rebuild, inside Set_Size.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(SizeDoubleXY), typeof(Rectangle3D), new PropertyMetadata(null, SizeChanged));
        internal static void SizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D _this = (Rectangle3D)d;
            SizeDoubleXY val_new = (SizeDoubleXY)e.NewValue;
            if (_this.m_size == val_new) return;
            _this.Set_Size(val_new);
            _this.Invalidate();
        }

        /// <summary>X axis binding.</summary>
        [Description("X axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding { get { return (Axis3DBinding)GetValue(XAxisBindingProperty); } set { SetValue(XAxisBindingProperty, value); } }
        public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register("XAxisBinding", typeof(Axis3DBinding), typeof(Rectangle3D), new PropertyMetadata(Axis3DBinding.Primary, XAxisBindingChanged));
        internal static void XAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D _this = (Rectangle3D)d;
            Axis3DBinding val_new = (Axis3DBinding)e.NewValue;
            if (_this.m_xAxisBinding == val_new) return;
            _this.Set_XAxisBinding(val_new);
            // X and Z binding changes request only an axis layout pass, while a Y binding change
            // also requests series and fitting processing.
            _this.Invalidate(RenderingPhase.AxisLayout);
        }

        /// <summary>Y axis binding.</summary>
        [Description("Y axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding { get { return (Axis3DBinding)GetValue(YAxisBindingProperty); } set { SetValue(YAxisBindingProperty, value); } }
        public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register("YAxisBinding", typeof(Axis3DBinding), typeof(Rectangle3D), new PropertyMetadata(Axis3DBinding.Primary, YAxisBindingChanged));
        internal static void YAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D _this = (Rectangle3D)d;
            Axis3DBinding val_new = (Axis3DBinding)e.NewValue;
            if (_this.m_yAxisBinding == val_new) return;
            _this.Set_YAxisBinding(val_new);
            _this.Invalidate(RenderingPhase.SeriesAndFittingProcessing | RenderingPhase.AxisLayout);
        }

        /// <summary>Z axis binding.</summary>
        [Description("Z axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding { get { return (Axis3DBinding)GetValue(ZAxisBindingProperty); } set { SetValue(ZAxisBindingProperty, value); } }
        public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register("ZAxisBinding", typeof(Axis3DBinding), typeof(Rectangle3D), new PropertyMetadata(Axis3DBinding.Primary, ZAxisBindingChanged));
        internal static void ZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D _this = (Rectangle3D)d;
            Axis3DBinding val_new = (Axis3DBinding)e.NewValue;
            if (_this.m_zAxisBinding == val_new) return;
            _this.Set_ZAxisBinding(val_new);
            _this.Invalidate(RenderingPhase.AxisLayout);
        }

        /// <summary>Visible.</summary>
        [Description("Visible.")]
        [DefaultValue(true)]
        public bool Visible { get { return (bool)GetValue(VisibleProperty); } set { SetValue(VisibleProperty, value); } }
        /// <summary>
        /// The value is stored in the inherited m_bVisible field, not in a field of this class.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(Rectangle3D), new PropertyMetadata(true, VisibleChanged));
        internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D _this = (Rectangle3D)d;
            bool val_new = (bool)e.NewValue;
            // Visibility needs no child object, so the value is written directly and no Set_
            // helper is involved.
            if (_this.m_bVisible == val_new) return;
            _this.m_bVisible = val_new;
            _this.Invalidate();
        }

        #endregion DependencyProperty members

        /// <summary>
        /// Axis references are resolved from the owning View3D and are not serialized; FetchAxes
        /// restores them after Set or before layout.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_xAxis, m_yAxis, m_zAxis;

        /// <summary>
        /// GPU-side draw data built by DoLayoutOK and released by FreeDrawData; it is never
        /// serialized.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawData;

        #region ..ctor..

        /// <summary>
        /// Parameterless constructor used by CreateInstanceCore; with no owner, the axis fields
        /// stay null until Set or FetchAxes runs.
        /// </summary>
        public Rectangle3D()
        {
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;

            this.Construct();
        }

        /// <summary>
        /// All three axes default to Primary, matching the registered dependency property defaults.
        /// </summary>
        public Rectangle3D(View3D owner)
            : base(owner)
        {
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;

            this.Construct();
        }

        /// <summary>
        /// Fields are assigned before SetCurrentValue, so each change handler finds the field
        /// already equal and returns early. For example, with xAxis = Secondary,
        /// XAxisBindingChanged receives Secondary, matches m_xAxisBinding and calls neither
        /// Set_XAxisBinding nor Invalidate.
        /// </summary>
        public Rectangle3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;

            this.SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            this.SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            this.SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

            Construct();
        }

        /// <summary>
        /// Creates the default center (0,0,0), rotation (0,0,0), fill and a 10 by 10 size, each
        /// pushed into its dependency property.
        /// </summary>
        protected virtual void Construct()
        {
            CreateCenter();
            CreateRotation();
            CreateRectangleFill();
            CreateSize();
        }

        #endregion ..ctor..

        #region Serialize
        /// <summary>
        /// Binary deserialization runs no constructors or field initializers, so the non-serialized
        /// picking arrays and transform are reset here, and the flag forces a rebuild on the next
        /// layout.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            polygon3DvertexArray = new Vector3[0];
            polygon3DuvArray = new Vector3[0];
            m_FillTransformMatrix = SharpDX.Matrix.Identity;
            m_bUpdateUVVertexArray = true;
        }
        #endregion Serialize

        #region Dispose

        /// <summary>
        /// Child objects are disposed only on explicit disposal; the references are cleared in both
        /// paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_rotation != null) { m_rotation.Dispose(); }
                if (m_center != null) { m_center.Dispose(); };
                if (m_size != null) { m_size.Dispose(); }
                if (m_rectangleFill != null) { m_rectangleFill.Dispose(); }
            }

            m_rotation = null;
            m_center = null;
            m_size = null;

            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Create and Set - Center

        /// <summary>
        /// The new point is created with this rectangle as its owner, so its changes notify this
        /// rectangle.
        /// </summary>
        void CreateCenter()
        {
            m_center = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(CenterProperty, m_center);
        }

        /// <summary>
        /// A non-null value is adopted and re-parented to this rectangle, and a null is replaced by
        /// a fresh default, so m_center is not left null after a property change.
        /// </summary>
        void Set_Center(PointDoubleXYZ val)
        {
            m_center = val;
            if (m_center != null) { m_center.Set(this); }
            else { CreateCenter(); }
        }

        #endregion Create and Set - Center

        #region Create and Set - Rotation

        /// <summary>
        /// Same pattern as CreateCenter, with all three rotation angles starting at zero degrees.
        /// </summary>
        void CreateRotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(RotationProperty, m_rotation);
        }

        /// <summary>
        /// A null rotation falls back to zero angles through CreateRotation.
        /// </summary>
        void Set_Rotation(PointDoubleXYZ val)
        {
            m_rotation = val;
            if (m_rotation != null) { m_rotation.Set(this); }
            else { CreateRotation(); }
        }

        #endregion Create and Set - Rotation

        #region Create and Set - RectangleFill
        /// <summary>
        /// The fill is owned by this rectangle, and DoLayoutOK reads its image, tiling, alpha and
        /// material settings.
        /// </summary>
        void CreateRectangleFill()
        {
            m_rectangleFill = new RectangleFill(this);
            SetCurrentValue(FillProperty, m_rectangleFill);
        }

        /// <summary>
        /// A null fill is replaced by a new default fill, not left empty.
        /// </summary>
        void Set_RectangleFill(RectangleFill val)
        {
            m_rectangleFill = val;
            if (m_rectangleFill != null) { m_rectangleFill.Set(this); }
            else { CreateRectangleFill(); }
        }
        #endregion Create and Set - RectangleFill

        #region Create and Set - Size

        /// <summary>
        /// The default size is 10 by 10, in the same units UpdateTransformMatrix places the
        /// rectangle in.
        /// </summary>
        void CreateSize()
        {
            m_size = new SizeDoubleXY(this, 10, 10);
            SetCurrentValue(SizeProperty, m_size);
        }
        /// <summary>
        /// Vertex and UV arrays depend on width and height, so the rebuild flag is set after either
        /// path.
        /// </summary>
        void Set_Size(SizeDoubleXY val)
        {
            m_size = val;
            if (m_size != null) { m_size.Set(this); }
            else { CreateSize(); }

            m_bUpdateUVVertexArray = true;
        }

        #endregion Create and Set - Size

        /// <summary>
        /// Without a View3D owner only the binding is recorded, and FetchAxes resolves the axis
        /// later. Any value other than Primary selects the secondary axis.
        /// </summary>
        void Set_XAxisBinding(Axis3DBinding bind)
        {
            m_xAxisBinding = bind;
            View3D view = Owner as View3D;
            if (view == null) return;
            if (m_xAxisBinding == Axis3DBinding.Primary) { m_xAxis = view.m_XAxisPrimary3D; }
            else { m_xAxis = view.m_XAxisSecondary3D; }
        }

        /// <summary>
        /// Same selection as Set_XAxisBinding, for the Y axis.
        /// </summary>
        void Set_YAxisBinding(Axis3DBinding bind)
        {
            m_yAxisBinding = bind;
            View3D view = Owner as View3D;
            if (view == null) return;
            if (m_yAxisBinding == Axis3DBinding.Primary) { m_yAxis = view.m_YAxisPrimary3D; }
            else { m_yAxis = view.m_YAxisSecondary3D; }
        }

        /// <summary>
        /// Same selection as Set_XAxisBinding, for the Z axis.
        /// </summary>
        void Set_ZAxisBinding(Axis3DBinding bind)
        {
            m_zAxisBinding = bind;
            View3D view = Owner as View3D;
            if (view == null) return;
            if (m_zAxisBinding == Axis3DBinding.Primary) { m_zAxis = view.m_ZAxisPrimary3D; }
            else { m_zAxis = view.m_ZAxisSecondary3D; }
        }

        #region Draw and Layout

        /// <summary>
        /// Removes draw data from GPU and frees up CPU memory.
        /// </summary>
        public virtual void FreeDrawData()
        {
            // Does nothing until a renderer exists. Otherwise it disposes the draw data, flags a
            // rebuild and releases the reserved bitmap slot when its id is non-negative, passing
            // the id by reference so the call can update it.
            var view = Owner as View3D;
            if (view == null || view.m_chartControlAttachment == null || view.m_chartControlAttachment.m_rd == null) return;

            DrawData.DisposeAndNull(ref m_drawData);
            m_bUpdateUVVertexArray = true;
            if (0 <= m_rectangleFill.m_bitmapId) { m_chartControlAttachment.RemoveBitmapFromReservedId(ref m_rectangleFill.m_bitmapId); }
        }

        /// <summary>
        /// Rebuilds the GPU draw data from the current size and fill. Stretch maps to texture
        /// layout and any other layout maps to tiling. The bitmap id and the draw data are passed
        /// by reference so the renderer can reserve a slot and store the new object.
        /// </summary>
        internal void DoLayoutOK()
        {
            View3D view = Owner as View3D;
            if (view == null || view.m_chartControlAttachment == null || view.m_chartControlAttachment.m_rd == null) return;

            // Axes must be resolved here because UpdateTransformMatrix, which runs after layout,
            // dereferences all three.
            if (m_xAxis == null || m_yAxis == null || m_zAxis == null) FetchAxes();
            // The previous draw data is released first so the new build does not leave the old GPU
            // object alive.
            DrawData.DisposeAndNull(ref m_drawData);
            view.m_chartControlAttachment.m_rd.MakeRectangleDrawData3D(
                m_size.m_dWidth,
                m_size.m_dHeight,
                m_rectangleFill.m_iImageAlpha,
                m_rectangleFill.m_bUseImage,
                m_rectangleFill.m_enumLayout == RectangleImageLayout.Stretch ? BitmapFillLayout.Texture : BitmapFillLayout.Tile,
                m_rectangleFill.m_image,
                m_rectangleFill.m_imageData,
                m_rectangleFill.m_bUpdateBitmap,
                m_rectangleFill.m_iTileCountWidth,
                m_rectangleFill.m_iTileCountHeight,
                m_rectangleFill.m_material.myMaterialId,
                view.m_camera.m_ProjectionWorldViewMatrix,
                ref m_rectangleFill.m_bitmapId,
                ref m_drawData);

            m_bUpdateUVVertexArray = false;
        }

        /// <summary>
        /// Builds the world matrix as scale, then rotation, then translation, so the rectangle
        /// turns about its own center before moving there. Yaw comes from the Y angle, pitch from X
        /// and roll from Z; for example, a rotation of (90, 0, 0) gives a pitch of pi/2 with no yaw
        /// or roll.
        /// </summary>
        internal void UpdateTransformMatrix(View3D viewXYZ)
        {
            SharpDX.Matrix matXYRotation = SharpDX.Matrix.RotationYawPitchRoll(
                        (float)((System.Math.PI * m_rotation.m_dY / 180.0)),
                            (float)(System.Math.PI * m_rotation.m_dX / 180.0),
                            (float)(System.Math.PI * m_rotation.m_dZ / 180.0)
                            );
            // Each center coordinate is mapped by its bound axis onto the matching view dimension:
            // width for X, height for Y, depth for Z.
            float x = m_xAxis.GetChartPosition(m_center.m_dX, viewXYZ.m_dimensions.m_dWidth);
            float y = m_yAxis.GetChartPosition(m_center.m_dY, viewXYZ.m_dimensions.m_dHeight);
            float z = m_zAxis.GetChartPosition(m_center.m_dZ, viewXYZ.m_dimensions.m_dDepth);

            // Scaling by one is an identity, so the size comes only from the draw data built from
            // m_size.
            SharpDX.Matrix matPositioning = SharpDX.Matrix.Scaling(1f, 1f, 1f);
            m_FillTransformMatrix = matPositioning * matXYRotation * SharpDX.Matrix.Translation(x, y, z);
            // Picking vertices follow the new transform at once, so hit tests match what is drawn.
            DoUpdatePolygon3DMousePoints();
        }

        #endregion Draw and Layout

        /// <summary>
        /// Resolves all three axes from the owner's bindings, using the same Primary or secondary
        /// choice as the Set_ axis binding helpers. It returns early only when there is no owner.
        /// </summary>
        void FetchAxes()
        {
            if (Owner == null) return;
            View3D view = Owner as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary) m_xAxis = view.m_XAxisPrimary3D;
            else m_xAxis = view.m_XAxisSecondary3D;
            if (m_yAxisBinding == Axis3DBinding.Primary) m_yAxis = view.m_YAxisPrimary3D;
            else m_yAxis = view.m_YAxisSecondary3D;
            if (m_zAxisBinding == Axis3DBinding.Primary) m_zAxis = view.m_ZAxisPrimary3D;
            else m_zAxis = view.m_ZAxisSecondary3D;
        }

        /// <summary>
        /// Identity until UpdateTransformMatrix runs, and passed by reference to the renderer when
        /// picking points are updated.
        /// </summary>
        [NonSerialized]
        internal Matrix m_FillTransformMatrix = SharpDX.Matrix.Identity;
        /// <summary>
        /// World-space vertices and UV coordinates for picking, filled by the renderer by reference
        /// and starting empty.
        /// </summary>
        [NonSerialized]
        private Vector3[] polygon3DvertexArray = new Vector3[0];
        [NonSerialized]
        private Vector3[] polygon3DuvArray = new Vector3[0];

        /// <summary>
        /// Set by size, owner, deserialization and FreeDrawData changes, and cleared only after
        /// DoLayoutOK has rebuilt the draw data.
        /// </summary>
        [NonSerialized]
        internal bool m_bUpdateUVVertexArray = true;

        /// <summary>
        /// Without draw data or a renderer the arrays keep their previous contents, so picking
        /// reflects the last transform applied after a successful layout.
        /// </summary>
        internal void DoUpdatePolygon3DMousePoints()
        {
            if ((m_drawData == null) ||
                (m_chartControlAttachment == null) ||
                (m_chartControlAttachment.m_rd == null)) return;
            m_chartControlAttachment.m_rd.UpdatePolygon3DMousePoints(m_drawData, ref m_FillTransformMatrix, ref polygon3DvertexArray, ref polygon3DuvArray);
        }

        #region IHighlight
        /// <summary>
        /// Property changes raised by the size child flag a vertex and UV rebuild; all
        /// notifications still reach the base handler.
        /// </summary>
        internal override void OnPropertyChanged(object sender, object d, uint renderingPhase, string propertyName)
        {
            if (d == m_size) m_bUpdateUVVertexArray = true;
            base.OnPropertyChanged(sender, d, renderingPhase, propertyName);
        }

        /// <summary>
        /// The result is true if the base owner changed or any child's Set reported a change. Only
        /// a base change sets the rebuild flag here. Axes are refetched every time because a new
        /// owner has its own axis instances.
        /// </summary>
        internal override bool Set(IChartNodeInt owner)
        {
            bool v = base.Set(owner);
            if (v) m_bUpdateUVVertexArray = true;

            if (m_center != null) v |= (m_center).Set(this);
            if (m_rotation != null) v |= (m_rotation).Set(this);
            if (m_rectangleFill != null) v |= (m_rectangleFill).Set(this);
            if (m_size != null) v |= (m_size).Set(this);
            FetchAxes();

            return v;
        }
        #endregion IHighlight

        #region UserInteractiveObject

        /// <summary>
        /// Returns false when there is no chart attachment or event source, or when user
        /// interaction is off. With useDIP, the point is converted to device pixels before a pick
        /// ray is cast from that screen position.
        /// </summary>
        public override bool IsPositionOver(Int32 x, Int32 y, bool useDIP = false)
        {
            if (m_chartControlAttachment == null || !m_bUserInteraction || m_chartControlAttachment.m_chartEvents == null) return false;
            if (useDIP) UserInteractiveObject.ConvertDIPPointArgToDevicePoint(ref x, ref y);

            Ray pickRay = m_chartControlAttachment.m_chartEvents.GetRayFromScreenPos(new Vector2(x, y));
            float dist_unused;
            return IsPositionOver_RayPicking(x, y, pickRay, out dist_unused);
        }

        /// <summary>
        /// The distance starts at float.MaxValue, so a miss ranks as the farthest hit for callers
        /// comparing distances. The checks short-circuit, so the renderer test runs only when
        /// picking information is available and a renderer exists.
        /// </summary>
        internal bool IsPositionOver_RayPicking(int x, int y, Ray pickRay, out float dist)
        {
            dist = float.MaxValue;

            if (m_drawData == null) return false;

            if (!m_bUserInteraction) return false;

            Vector3 pickedWorldIntersectPoint;
            return
                (m_chartControlAttachment.DoFetchRayPickRighInfo(false))
                && (m_chartControlAttachment.m_rd != null)
                && (m_chartControlAttachment.m_rd.IsPositionOverDrawData(m_drawData, x, y, pickRay, polygon3DvertexArray, polygon3DuvArray, out dist, out pickedWorldIntersectPoint, true));
        }

        /// <summary>
        /// Updates mouse tracking and hover state for one device event and returns true only when
        /// the interaction state changed during this call.
        /// </summary>
        internal virtual bool DoUserInteractionOK(UserInteractiveDeviceEventArgs intA, UserInteractiveDeviceEventType type, Ray pickRay, RayPickInfo rayPickInfo)
        {
            // With interaction disabled, the state is forced to Idle so no hover or drag state
            // persists.
            if (!m_bUserInteraction)
            {
                m_interactionState = UserInteractiveObject.InteractionState.Idle;
                return false;
            }

            bool result;

            if (Owner == null || m_chartControlAttachment == null) return false;

            if (m_chartControlAttachment.m_rd == null) return false;

            m_chartEventArgs = intA;
            m_userInteractiveDeviceEventType = type;
            Double2 pos = m_chartControlAttachment.m_lastMousePos;
            int x = (int)pos.X;
            int y = (int)pos.Y;
            m_bInteractionStateChanged = false;

            // On device down the last position equals the current one, so movement deltas start at
            // zero. Other events keep the previous position as the last one.
            if (type == UserInteractiveDeviceEventType.DeviceDown)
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

            //saving the last value before processing
            m_interactionStateLast = m_interactionState;

            // DoNotCalculate treats the pointer as over the object, NoRayPicking treats it as not
            // over, and Calculate runs the ray test against the picking arrays.
            if (rayPickInfo == UserInteractiveObject.RayPickInfo.DoNotCalculate)
            {
                m_bIsOver = true;
            }
            if (rayPickInfo == UserInteractiveObject.RayPickInfo.NoRayPicking)
            {
                m_bIsOver = false;
            }
            if (rayPickInfo == UserInteractiveObject.RayPickInfo.Calculate)
            {
                float dist_unused = 0;
                m_bIsOver = IsPositionOver_RayPicking(m_iMouseX, m_iMouseY, pickRay, out dist_unused);
            }

            {
                if (m_bIsOver)
                {
                    HandleOver();
                }
                else
                {
                    HandleNotOver();

                }
            }

            // This accumulates with any change already recorded by HandleOver or HandleNotOver
            // during this call.
            m_bInteractionStateChanged |= !(m_interactionStateLast == m_interactionState);

            result = !(m_interactionStateLast == m_interactionState);

            return result;
        }

        #endregion UserInteractiveObject

        /// <summary>
        /// Appends the four world-space corners in the order top-left, top-right, bottom-right,
        /// bottom-left, without clearing the list, and only when the owner is a View3D. Before
        /// rotation the rectangle lies in the XZ plane at y = 0. For example, a 10 by 10 size with
        /// no rotation and a center mapped to (x, y, z) gives (x-5, y, z+5), (x+5, y, z+5), (x+5,
        /// y, z-5) and (x-5, y, z-5).
        /// </summary>
        internal void GetStraightLineIntersectWorldSpace<T>(ref T worldIntersectPoints) where T : IList<Vector3>
        {
            if (Owner is View3D)
            {
                float hw = (float)(m_size.Width * 0.50);
                float hh = (float)(m_size.Height * 0.50);
                Vector3 topLeft = new Vector3(-hw, 0f, hh);
                Vector3 topRight = new Vector3(hw, 0f, hh);
                Vector3 bottomRight = new Vector3(hw, 0f, -hh);
                Vector3 bottomLeft = new Vector3(-hw, 0f, -hh);

                // Uses the same degree-to-radian conversion and yaw, pitch and roll order as
                // UpdateTransformMatrix, so the corners match the drawn rectangle.
                SharpDX.Matrix matXYRotation = SharpDX.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0), (float)(System.Math.PI * m_rotation.m_dX / 180.0), (float)(System.Math.PI * m_rotation.m_dZ / 180.0));
                topLeft = Vector3.TransformCoordinate(topLeft, matXYRotation);
                topRight = Vector3.TransformCoordinate(topRight, matXYRotation);
                bottomRight = Vector3.TransformCoordinate(bottomRight, matXYRotation);
                bottomLeft = Vector3.TransformCoordinate(bottomLeft, matXYRotation);

                View3D view = Owner as View3D;
                // The center is placed with the same per-axis mapping as UpdateTransformMatrix and
                // added to each rotated corner instead of a translation matrix.
                Vector3 worldPos = new Vector3(m_xAxis.GetChartPosition(m_center.m_dX, view.m_dimensions.m_dWidth), m_yAxis.GetChartPosition(m_center.m_dY, view.m_dimensions.m_dHeight), m_zAxis.GetChartPosition(m_center.m_dZ, view.m_dimensions.m_dDepth));
                worldIntersectPoints.Add(topLeft + worldPos);
                worldIntersectPoints.Add(topRight + worldPos);
                worldIntersectPoints.Add(bottomRight + worldPos);
                worldIntersectPoints.Add(bottomLeft + worldPos);
            }
        }

        #region Property Browser
        /// <summary>
        /// Property browsers show an empty label for this item.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion Property Browser

        #region Freezable Overrides

        /// <summary>
        /// Freezable cloning starts from a parameterless instance, so it has no owner or axes until
        /// it is attached with Set.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new Rectangle3D();
        }
        #endregion Freezable Overrides
    }
    #region Rectangle Collection
    /// <summary>
    /// Typed child collection of Rectangle3D items, with no members of its own.
    /// </summary>
    public class Rectangle3DCollection : ChildObjectCollection<Rectangle3D> { }
    #endregion Rectangle Collection
}
