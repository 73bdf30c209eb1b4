/*
 * Models a flat rectangle placed in a View3D, with a center given in axis values, a rotation in
 * degrees, a size, and a fill made of a material and an optional image. Geometry is built lazily.
 * Size changes, fill changes, parsing and deserialization set the m_updateDrawData flag, and
 * RefreshDrawData2 asks the renderer for new draw data and clears it. RecalcTransformationMatrix
 * turns the center into pixels through the bound axes, composes rotation then translation, and
 * refreshes the points that the ray hit test in IsPositionOver and StateChanged uses. Parse
 * re-parents the child nodes and resolves the axis objects. The transform and vertex methods need
 * those axes, so Parse, RefreshDrawData2 or a binding setter must have resolved them first.
 * RectangleFill pushes its own dirty flag into its owning Rectangle3D whenever it reports a
 * change.
 */
namespace Arction.WinForms.Charting.Views.View3D
{
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;
    using Arction.WinForms.Charting;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.TypeConverters;
    using Arction.WinForms.Charting.Views.ViewLogarithmic;
    using Arction.WinForms.Charting.Views.ViewPie;
    using Arction.WinForms.Charting.Views.ViewPolar;
    using Arction.WinForms.Charting.Views.ViewSmith;
    using Arction.WinForms.Charting.Views.ViewXY;
    using SharpDX;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Rectangle in 3D.
    /// </summary>
    [Serializable]
    [DescriptionAttribute("Rectangle in 3D.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class Rectangle3D : HighlightingItemBase
    {
        /// <summary>
        /// Center in axis value units, not pixels; it is converted per axis with AxisValueToPixel
        /// against the view's width, height or depth.
        /// </summary>
        internal PointDoubleXYZ m_center;
        /// <summary>
        /// Angles in degrees: X is passed as pitch, Y as yaw and Z as roll to RotationYawPitchRoll
        /// after conversion to radians.
        /// </summary>
        internal PointDoubleXYZ m_rotation;
        /// <summary>
        /// Fill settings feed RefreshDrawData2; changes made inside the fill reach this object's
        /// m_updateDrawData through RectangleFill.NodePropertyChanged.
        /// </summary>
        internal RectangleFill m_rectangleFill;
        /// <summary>
        /// Width lies along the local X axis and height along the local Z axis of the rectangle,
        /// which sits in the local Y = 0 plane, as GetVertices shows.
        /// </summary>
        internal SizeDoubleXY m_size;

        /// <summary>
        /// Bindings are serialized, but the axis objects below are not; UpdateAxisReference
        /// rebuilds the objects from these values during Parse.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;

        /// <summary>
        /// Resolved axis objects stay null until a binding setter or UpdateAxisReference runs with
        /// a View3D parent.
        /// </summary>
        [NonSerialized()]
        internal Axis3DBase m_xAxis;
        [NonSerialized()]
        internal Axis3DBase m_yAxis;
        [NonSerialized()]
        internal Axis3DBase m_zAxis;

        /// <summary>
        /// Renderer geometry for the rectangle; it is disposed before every rebuild and in
        /// FreeDrawData.
        /// </summary>
        [NonSerialized()]
        internal DrawData m_drawData;

        /// <summary>
        /// World transform, identity until RecalcTransformationMatrix first runs and again after
        /// deserialization.
        /// </summary>
        [NonSerialized()]
        internal Matrix m_transformationMatrix = Matrix.Identity;

        /// <summary>
        /// True means the draw data must be rebuilt; only RefreshDrawData2 sets it back to false.
        /// </summary>
        [NonSerialized()]
        internal bool m_updateDrawData = true;

        /// <summary>
        /// Local and world points filled by the renderer in PrepareMousePointsData and read by the
        /// ray hit test; empty until draw data exists and the matrix is recalculated.
        /// </summary>
        [NonSerialized()]
        private Vector3[] pointsLocal = new Vector3[0];

        [NonSerialized()]
        private Vector3[] pointsWorld = new Vector3[0];

        /// <summary>
        /// Create rectangle.
        /// </summary>
        public Rectangle3D() : base()
        {
            // Without an owner the bindings are stored but no axis objects can be resolved yet;
            // Parse resolves them once a parent is set.
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;

            this.Construct();
        }

        /// <summary>
        /// Create rectangle.
        /// </summary>
        public Rectangle3D(View3D owner) : base(owner)
        {
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;

            this.Construct();
        }

        /// <summary>
        /// Create rectangle.
        /// </summary>
        public Rectangle3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner)
        {
            // Plain field assignments, unlike the binding property setters, so the axis objects
            // are still unresolved after construction.
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;

            this.Construct();
        }

        /// <summary>
        /// Perform basic object construction steps.
        /// </summary>
        protected virtual void Construct()
        {
            // Defaults: center and rotation at (0, 0, 0), size 10 by 10, and a new fill with its
            // own material.
            this.m_center_construct();
            this.m_rotation_construct();
            this.m_rectangleFill_construct();
            this.m_size_construct();
        }

        /// <summary>
        /// Release all resources used by this rectangle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //Call specific Dispose method, if called manually.
            if (disposing)
            {
                //Dispose internal properties.
                if (m_rotation != null)
                {
                    // Child nodes are disposed only when disposing is true.
                    m_rotation.Dispose();
                }

                if (m_center != null)
                {
                    m_center.Dispose();
                }

                if (m_size != null)
                {
                    m_size.Dispose();
                }

                if (m_rectangleFill != null)
                {
                    m_rectangleFill.Dispose();
                }
            }

            //Set references to null values.
            m_rotation = null;
            // These references are cleared on both dispose paths, so the Center and Size getters
            // return null afterwards until a setter builds new defaults.
            m_center = null;
            m_size = null;

            //Call first class for Dispose.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each child is created with this rectangle as its owner.
        /// </summary>
        private void m_center_construct()
        {
            m_center = new PointDoubleXYZ(this, 0, 0, 0);
        }

        private void m_rotation_construct()
        {
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
        }

        private void m_rectangleFill_construct()
        {
            m_rectangleFill = new RectangleFill(this);
        }

        private void m_size_construct()
        {
            m_size = new SizeDoubleXY(this, 10, 10);
        }

        /// <summary>
        /// Assigning null never leaves the field null; a default object is built instead, and a
        /// non-null value is re-parented to this rectangle through Parse.
        /// </summary>
        private void m_center_set(PointDoubleXYZ value)
        {
            m_center = value;

            if (m_center != null)
            {
                m_center.Parse(this);
            }
            else
            {
                this.m_center_construct();
            }
        }

        private void m_rotation_set(PointDoubleXYZ value)
        {
            m_rotation = value;

            if (m_rotation != null)
            {
                m_rotation.Parse(this);
            }
            else
            {
                this.m_rotation_construct();
            }
        }

        private void m_rectangleFill_set(RectangleFill value)
        {
            m_rectangleFill = value;

            if (m_rectangleFill != null)
            {
                m_rectangleFill.Parse(this);
            }
            else
            {
                this.m_rectangleFill_construct();
            }
        }

        /// <summary>
        /// Size is the only one of these setters that marks draw data dirty, because
        /// RefreshDrawData2 builds geometry from size and fill while center and rotation only enter
        /// the transformation matrix.
        /// </summary>
        private void m_size_set(SizeDoubleXY value)
        {
            m_size = value;

            if (m_size != null)
            {
                m_size.Parse(this);
            }
            else
            {
                this.m_size_construct();
            }

            m_updateDrawData = true;
        }

        /// <summary>
        /// The axis object is resolved at once only when the parent is a View3D; otherwise just the
        /// binding is kept and UpdateAxisReference resolves it later.
        /// </summary>
        private void m_xAxisBinding_set(Axis3DBinding value)
        {
            m_xAxisBinding = value;

            View3D view = this.m_parentChartNode as View3D;

            if (view == null)
                return;

            // Any binding value other than Primary selects the secondary axis.
            switch (m_xAxisBinding)
            {
                case Axis3DBinding.Primary:
                    m_xAxis = view.m_XAxisPrimary3D;
                    break;
                default:
                    m_xAxis = view.m_XAxisSecondary3D;
                    break;
            }
        }

        private void m_yAxisBinding_set(Axis3DBinding value)
        {
            m_yAxisBinding = value;

            View3D view = this.m_parentChartNode as View3D;

            if (view == null)
                return;

            switch (m_yAxisBinding)
            {
                case Axis3DBinding.Primary:
                    m_yAxis = view.m_YAxisPrimary3D;
                    break;
                default:
                    m_yAxis = view.m_YAxisSecondary3D;
                    break;
            }
        }

        private void m_zAxisBinding_set(Axis3DBinding value)
        {
            m_zAxisBinding = value;

            View3D view = this.m_parentChartNode as View3D;

            if (view == null)
                return;

            switch (m_zAxisBinding)
            {
                case Axis3DBinding.Primary:
                    m_zAxis = view.m_ZAxisPrimary3D;
                    break;
                default:
                    m_zAxis = view.m_ZAxisSecondary3D;
                    break;
            }
        }

        /// <summary>
        /// Free draw data used.
        /// </summary>
        public virtual void FreeDrawData()
        {
            // With no View3D parent, chart or renderer, nothing is freed and the existing draw
            // data and flag are left as they are.
            View3D chart = this.m_parentChartNode as View3D;

            if (chart == null ||
                chart.m_chart == null ||
                chart.m_chart.m_rd == null)
            {
                return;
            }

            // Disposing the draw data and setting the flag makes the next RefreshDrawData2 build
            // it again.
            DrawData.DisposeAndNull(ref m_drawData);
            m_updateDrawData = true;

            // An id of -1 means no image is registered with the renderer; zero or more is removed,
            // and the call receives the id by reference.
            if (0 <= m_rectangleFill.m_imageAssemblyInfoId)
            {
                ExtensionsClass.ImageAssemblyInfoRemove(this.m_chart, ref m_rectangleFill.m_imageAssemblyInfoId);
            }
        }

        /// <summary>
        /// Rebuilds renderer geometry from size and fill; it returns early when the view has no
        /// chart or renderer, leaving the flag set.
        /// </summary>
        internal void RefreshDrawData2()
        {
            View3D view = this.m_parentChartNode as View3D;

            if (view == null ||
                view.m_chart == null ||
                view.m_chart.m_rd == null)
            {
                return;
            }

            // Axis objects are resolved lazily here, which also covers an item that was never
            // parsed after construction.
            if (m_xAxis == null ||
                m_yAxis == null ||
                m_zAxis == null)
            {
                this.UpdateAxisReference();
            }

            //Dispose old draw data, if any.
            DrawData.DisposeAndNull(ref m_drawData);

            // Fill layout maps Stretch to Stretch and any other FillLayout value to Tile. The
            // image id goes by reference, so the renderer can store the id of a registered image
            // in the fill, where FreeDrawData and the fill setters later remove it.
            view.m_chart.m_rd.MakeRectangleDrawData3D(
                m_size.m_dWidth,
                m_size.m_dHeight,
                m_rectangleFill.m_iImageAlpha,
                m_rectangleFill.m_bUseImage,
                m_rectangleFill.m_enumLayout == FillLayout.Stretch ? BitmapFillLayout.Stretch : BitmapFillLayout.Tile,
                m_rectangleFill.m_imageWidth,
                m_rectangleFill.m_imageHeight,
                m_rectangleFill.m_imageData,
                m_rectangleFill.m_iTileCountWidth,
                m_rectangleFill.m_iTileCountHeight,
                m_rectangleFill.m_material.m_color,
                view.m_camera.m_imageCache,
                ref m_rectangleFill.m_imageAssemblyInfoId,
                ref m_drawData);

            m_updateDrawData = false;
        }

        /// <summary>
        /// Composes the world transform from rotation and center; it dereferences all three axis
        /// objects, so they must already be resolved.
        /// </summary>
        internal void RecalcTransformationMatrix(View3D view)
        {
            // Degrees become radians; for example, a Y rotation of 90 gives a yaw of PI * 90 /
            // 180, about 1.5708.
            Matrix matrix_rotation = Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180.0), (float)(Math.PI * m_rotation.m_dX / 180.0), (float)(Math.PI * m_rotation.m_dZ / 180.0));

            // Center in axis values becomes pixel coordinates along each view dimension, so the
            // rectangle follows axis range changes whenever this method runs again.
            float x_position = m_xAxis.AxisValueToPixel(m_center.m_dX, view.m_dimensions.m_dWidth);
            float y_position = m_yAxis.AxisValueToPixel(m_center.m_dY, view.m_dimensions.m_dHeight);
            float z_position = m_zAxis.AxisValueToPixel(m_center.m_dZ, view.m_dimensions.m_dDepth);

            // Scaling is identity, so the size lives only in the draw data and not in the matrix.
            Matrix matrix_scaling = Matrix.Scaling(1, 1, 1);

            // SharpDX multiplies row vectors, so vertices are rotated about the rectangle's own
            // center first and then moved to the pixel position.
            m_transformationMatrix = matrix_scaling * matrix_rotation * Matrix.Translation(x_position, y_position, z_position);

            // Mouse hit-test points depend on the matrix and are refreshed every time it changes.
            PrepareMousePointsData();
        }

        /// <summary>
        /// Same binding-to-axis mapping as the three binding setters, applied to all axes at once;
        /// it does nothing without a parent and expects that parent to be a View3D.
        /// </summary>
        private void UpdateAxisReference()
        {
            if (m_parentChartNode == null) return;

            View3D view = this.m_parentChartNode as View3D;

            switch (m_xAxisBinding)
            {
                case Axis3DBinding.Primary:
                    m_xAxis = view.m_XAxisPrimary3D;
                    break;
                default:
                    m_xAxis = view.m_XAxisSecondary3D;
                    break;
            }

            switch (m_yAxisBinding)
            {
                case Axis3DBinding.Primary:
                    m_yAxis = view.m_YAxisPrimary3D;
                    break;
                default:
                    m_yAxis = view.m_YAxisSecondary3D;
                    break;
            }

            switch (m_zAxisBinding)
            {
                case Axis3DBinding.Primary:
                    m_zAxis = view.m_ZAxisPrimary3D;
                    break;
                default:
                    m_zAxis = view.m_ZAxisSecondary3D;
                    break;
            }
        }

        /// <summary>
        /// The serializer does not restore non-serialized fields, so the point arrays, matrix and
        /// flag are reset here. Axis objects and draw data stay null until Parse and
        /// RefreshDrawData2 run.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            this.pointsLocal = new Vector3[0];
            this.pointsWorld = new Vector3[0];

            //Make sure transformation is recreated and drawing finalized on first draw coll.
            this.m_transformationMatrix = Matrix.Identity;
            this.m_updateDrawData = true;
        }

        /// <summary>
        /// Does nothing without draw data or renderer; the arrays go by reference so the renderer
        /// can replace them with new ones.
        /// </summary>
        internal void PrepareMousePointsData()
        {
            if (this.m_drawData == null ||
                m_chart == null ||
                m_chart.m_rd == null)
                return;

            m_chart.m_rd.UpdatePolygon3DMousePoints(this.m_drawData, ref this.m_transformationMatrix, ref this.pointsLocal, ref this.pointsWorld);
        }

        /// <summary>
        /// Only a change reported by the size node marks geometry dirty here; the property setters
        /// pass this object as the node, so they do not reach this branch.
        /// </summary>
        internal override void NodePropertyChanged(object sender, object node, uint propertyId, string propertyName)
        {
            if (node == m_size)
            {
                this.m_updateDrawData = true;
            }

            base.NodePropertyChanged(sender, node, propertyId, propertyName);
        }

        /// <summary>
        /// Re-parents this item and its children and resolves the axis objects, after which
        /// transforms and vertices can be computed.
        /// </summary>
        internal override bool Parse(IChartNodeInt parent)
        {
            //Set parent reference + parse XML attributes.
            bool allparsed = base.Parse(parent);

            // The dirty flag is set only when the base parse returns true.
            if (allparsed)
            {
                //Make sure that layout fill is regenerated after parse.
                this.m_updateDrawData = true;
            }

            //Parse sub-properties.
            if (m_center != null)
                allparsed |= m_center.Parse(this);

            // Results are combined with OR, so the method returns true if the base or any child
            // parse returned true.
            if (m_rotation != null)
                allparsed |= m_rotation.Parse(this);

            if (m_rectangleFill != null)
                allparsed |= m_rectangleFill.Parse(this);

            if (m_size != null)
                allparsed |= m_size.Parse(this);

            // Axes are resolved last, once the parent reference is in place.
            this.UpdateAxisReference();

            return allparsed;
        }

        /// <summary>
        /// Check if mouse pointer is over rectangle.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Returns false when there is no chart, interaction is off, or there is no mouse ray
            // caster.
            if (m_chart == null || !m_bUserInteraction || m_chart.m_rayCastMouse == null)
                return false;

            // A point in device-independent units is converted in place to render target pixels
            // before the ray is built.
            if (useDIP)
                UserInteractiveObject.ConvertPointToRenderTargetDIP(ref x, ref y);

            // The ray runs from the camera through the pixel and is tested against this rectangle;
            // the distance from the overload is discarded.
            var mouseRay = m_chart.m_rayCastMouse.Get(new SharpDX.Vector2(x, y));

            //Check hit on user point.
            float distanceFromCamera = 0;

            return this.IsPositionOver(x, y, mouseRay, out distanceFromCamera);
        }

        /// <summary>
        /// Check if pixel position is over rectangle.
        /// </summary>
        internal bool IsPositionOver(int x, int y, Ray rayPointer, out float distanceFromCamera)
        {
            // The distance stays at float.MaxValue whenever no hit test is performed.
            distanceFromCamera = float.MaxValue;

            if (this.m_drawData == null)
                return false;

            if (!this.m_bUserInteraction)
                return false;

            Vector3 intersectionPoint;
            // The hit test runs only with real-time graphics on and a renderer present, using the
            // points prepared in PrepareMousePointsData.
            if (ExtensionsClass.RealTimeGraphicsOn(m_chart, false) && m_chart.m_rd != null)
            {
                return m_chart.m_rd.IsPositionOverDrawData(this.m_drawData, x, y, rayPointer, pointsLocal, pointsWorld, out distanceFromCamera, out intersectionPoint, true);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Override some states to custom rectangle states with special x,y,z axis binding.
        /// </summary>
        internal virtual bool StateChanged(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType userInteractiveDeviceEventType, Ray rayPointer, UserInteractionMode2 eumode)
        {
            // With interaction off, the state is forced to Idle and false is returned, even if the
            // previous state was not Idle.
            if (!m_bUserInteraction)
            {
                m_eInteractionState = UserInteractiveObject.InteractionState.Idle;
                return false;
            }

            if (m_parentChartNode == null || m_chart == null || m_chart.m_rd == null)
                return false;

            m_frameworkEventArgs = e;
            m_userInteractiveDeviceEventType = userInteractiveDeviceEventType;

            // Mouse position comes from the chart's pixel position and is truncated to int, not
            // taken from the event arguments.
            Double2 point = m_chart.m_mousePositionPixels;

            int iMouseX = (int)point.X;
            int iMouseY = (int)point.Y;

            //Get states (pointer position list).
            m_bHandleStateChanged = false;
            // On MouseDown the last position equals the current one, so any drag delta starts at
            // zero. Otherwise the previous position is carried over; for example, a move from
            // (100, 50) to (104, 52) leaves last at (100, 50).
            if (userInteractiveDeviceEventType == UserInteractiveDeviceEventType.MouseDown)
            {
                m_iLastMouseX = iMouseX;
                m_iLastMouseY = iMouseY;
            }
            else
            {
                m_iLastMouseX = m_iMouseX;
                m_iLastMouseY = m_iMouseY;
            }
            m_iMouseX = iMouseX;
            m_iMouseY = iMouseY;

            m_eInteractionStateOld = m_eInteractionState;

            // MouseMove forces the over-flag true and MouseDown forces it false. ModifyState sets
            // it from the ray hit test, and any other mode keeps the value from the previous call.
            if (eumode == UserInteractionMode2.MouseMove)
            {
                m_bHandleOver = true;
            }

            if (eumode == UserInteractionMode2.MouseDown)
            {
                m_bHandleOver = false;
            }

            //Hit test for pointer data.
            if (eumode == UserInteractionMode2.ModifyState)
            {
                float fDistanceFromCamera = 0;

                if (IsPositionOver(m_iMouseX, m_iMouseY, rayPointer, out fDistanceFromCamera))
                {
                    m_bHandleOver = true;
                }
                else
                {
                    m_bHandleOver = false;
                }
            }

            //Handle states.
            if (m_bHandleOver)
            {
                this.HandleOver();
            }
            else
            {
                this.HandleNotOver();
            }

            // The flag was cleared at the start, and OR keeps any true value set by HandleOver or
            // HandleNotOver while also recording a state change.
            m_bHandleStateChanged |= (m_eInteractionStateOld != m_eInteractionState);

            return (m_eInteractionStateOld != m_eInteractionState);
        }

        /// <summary>
        /// Appends four corners to the list without clearing it, and does nothing when the parent
        /// is not a View3D. For a 10 by 10 size the local corners are (-5, 0, 5), (5, 0, 5), (5, 0,
        /// -5) and (-5, 0, -5), in order around the edge. They are rotated like the transformation
        /// matrix and then offset by the center in pixels.
        /// </summary>
        internal void GetVertices<T>(ref T points) where T : IList<Vector3>
        {
            View3D view = this.m_parentChartNode as View3D;

            if (view is View3D)
            {
                float halfWidthF = (float)(m_size.Width / 2);
                float halfHeightF = (float)(m_size.Height / 2);

                var v1 = new Vector3(-halfWidthF, 0, halfHeightF);
                var v2 = new Vector3(halfWidthF, 0, halfHeightF);
                var v3 = new Vector3(halfWidthF, 0, -halfHeightF);
                var v4 = new Vector3(-halfWidthF, 0, -halfHeightF);

                var _rotation = SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180.0), (float)(Math.PI * m_rotation.m_dX / 180.0), (float)(Math.PI * m_rotation.m_dZ / 180.0));

                v1 = (Vector3)Vector3.TransformCoordinate(v1, _rotation);
                v2 = (Vector3)Vector3.TransformCoordinate(v2, _rotation);
                v3 = (Vector3)Vector3.TransformCoordinate(v3, _rotation);
                v4 = (Vector3)Vector3.TransformCoordinate(v4, _rotation);

                // Computed from the current center and axes rather than from
                // m_transformationMatrix, so the result does not wait for
                // RecalcTransformationMatrix; the axis objects must still be resolved.
                Vector3 center = new Vector3(m_xAxis.AxisValueToPixel(m_center.m_dX, view.m_dimensions.m_dWidth), m_yAxis.AxisValueToPixel(m_center.m_dY, view.m_dimensions.m_dHeight), m_zAxis.AxisValueToPixel(m_center.m_dZ, view.m_dimensions.m_dDepth));

                points.Add(v1 + center);
                points.Add(v2 + center);
                points.Add(v3 + center);
                points.Add(v4 + center);
            }
        }

        public override string ToString()
        {
            return "";
        }

        #region properties

        #region Center (category: Data)

        /// <summary>
        /// Center of rectangle.
        /// </summary>
        [DescriptionAttribute("Center of rectangle.")]
        public PointDoubleXYZ Center
        {
            get
            {
                return m_center;
            }

            set
            {
                // Each property setter raises NodePropertyChanged with this object as the node, so
                // the override above does not mark draw data dirty; for Size, m_size_set already
                // sets the flag.
                this.m_center_set(value);
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region Rotation (category: Data)

        /// <summary>
        /// Rotation of rectangle.
        /// </summary>
        [DescriptionAttribute("Rotation of rectangle.")]
        public PointDoubleXYZ Rotation
        {
            get
            {
                return m_rotation;
            }

            set
            {
                this.m_rotation_set(value);
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region Fill (category: Data)

        /// <summary>
        /// Rectangle fill.
        /// </summary>
        [DescriptionAttribute("Rectangle fill.")]
        public RectangleFill Fill
        {
            get
            {
                return m_rectangleFill;
            }

            set
            {
                this.m_rectangleFill_set(value);
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region Size (category: Layout)

        /// <summary>
        /// Rectangle size.
        /// </summary>
        [DescriptionAttribute("Rectangle size.")]
        public SizeDoubleXY Size
        {
            get
            {
                return m_size;
            }

            set
            {
                this.m_size_set(value);
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region XAxisBinding (category: Data)

        /// <summary>
        /// X axis binding.
        /// </summary>
        [DescriptionAttribute("X axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding
        {
            get
            {
                return m_xAxisBinding;
            }

            set
            {
                // The axis object is resolved before notifying, so listeners see the new axis.
                this.m_xAxisBinding_set(value);
                this.NodePropertyChanged(this, this, 96u, "");
            }
        }

        #endregion

        #region YAxisBinding (category: Data)

        /// <summary>
        /// Y axis binding.
        /// </summary>
        [DescriptionAttribute("Y axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding
        {
            get
            {
                return m_yAxisBinding;
            }

            set
            {
                this.m_yAxisBinding_set(value);
                this.NodePropertyChanged(this, this, 4192u, "");
            }
        }

        #endregion

        #region ZAxisBinding (category: Data)

        /// <summary>
        /// Z axis binding.
        /// </summary>
        [DescriptionAttribute("Z axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding
        {
            get
            {
                return m_zAxisBinding;
            }

            set
            {
                this.m_zAxisBinding_set(value);
                this.NodePropertyChanged(this, this, 96u, "");
            }
        }

        #endregion

        #region Visible (category: Data)

        /// <summary>
        /// Visible.
        /// </summary>
        [DescriptionAttribute("Visible.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }

            set
            {
                // Visibility is only stored and notified; draw data and the flag are not touched.
                m_bVisible = value;
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #endregion
    }

    #region class RectangleFill

    /// <summary>
    /// Rectangle visual properties.
    /// </summary>
    [Serializable]
    [DescriptionAttribute("Rectangle visual properties.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RectangleFill : ChartNode
    {
        /// <summary>
        /// Image size, renderer id and bitmap data are not serialized; they are set from m_image in
        /// m_image_set. An id of -1 means no image is registered with the renderer.
        /// </summary>
        [NonSerialized()]
        internal int m_imageWidth;
        [NonSerialized()]
        internal int m_imageHeight;
        [NonSerialized()]
        internal int m_imageAssemblyInfoId = -1;
        [NonSerialized()]
        internal IBitmapData m_imageData;
        /// <summary>
        /// The fill's own dirty flag, pushed into the owner's flag and cleared in
        /// NodePropertyChanged.
        /// </summary>
        [NonSerialized()]
        internal bool m_updateDrawData = true;

        internal Material3D m_material;
        internal FillLayout m_enumLayout;
        internal bool m_bUseImage;
        /// <summary>
        /// Defaults are alpha 255 (opaque) and 10 tiles in each direction.
        /// </summary>
        internal int m_iImageAlpha = 255;
        internal System.Drawing.Image m_image;
        internal int m_iTileCountHeight = 10;
        internal int m_iTileCountWidth = 10;

        /// <summary>
        /// Create rectangle fill.
        /// </summary>
        public RectangleFill() : base()
        {
            // Both constructors build a default material.
            this.Construct();
        }

        /// <summary>
        /// Create rectangle fill.
        /// </summary>
        public RectangleFill(Rectangle3D owner) : base(owner)
        {
            this.Construct();
        }

        /// <summary>
        /// Release all resources used by this fill.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //Call specific Dispose method, if called manually.
            if (disposing)
            {
                //Dispose internal properties.
                if (0 <= m_imageAssemblyInfoId)
                {
                    // A registered renderer image is removed only when disposing is true; the id
                    // is reset to -1 on both paths.
                    ExtensionsClass.ImageAssemblyInfoRemove(this.m_chart, ref m_imageAssemblyInfoId);
                }

                if (m_material != null)
                {
                    m_material.Dispose();
                }
            }

            //Set references to null values.
            m_image = null;
            m_imageAssemblyInfoId = -1;
            m_material = null;

            //Call first class for Dispose.
            base.Dispose(disposing);
        }

        private void Construct()
        {
            this.CreateMaterial();
        }

        protected virtual void CreateMaterial()
        {
            m_material = new Material3D(this);
        }

        /// <summary>
        /// Renderer registration does not survive serialization, so the id returns to -1 and the
        /// flag forces a rebuild.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_imageAssemblyInfoId = -1;
            m_updateDrawData = true;
        }

        /// <summary>
        /// The old material is disposed only when a different instance is assigned, so assigning
        /// the current one again keeps it alive; null creates a new default material.
        /// </summary>
        private void m_material_set(Material3D value)
        {
            //Dispose old one.
            if (m_material != null && m_material != value)
            {
                m_material.Dispose();
            }

            m_material = value;

            if (m_material != null)
            {
                m_material.Parse(this);
            }
            else
            {
                this.CreateMaterial();
            }
        }

        /// <summary>
        /// Any image already registered with the renderer is removed first, so the next rebuild
        /// registers the new one.
        /// </summary>
        private void m_image_set(System.Drawing.Image value)
        {
            m_image = value;

            //Delete old image loaded to renderer, if any.
            if (0 <= m_imageAssemblyInfoId)
            {
                ExtensionsClass.ImageAssemblyInfoRemove(this.m_chart, ref m_imageAssemblyInfoId);
            }

            if (m_image != null)
            {
                // Images not in 32bpp ARGB format are first converted to it, and the converted
                // copy is disposed after wrapping.
                if (m_image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                {
                    System.Drawing.Image converted_image = ChartTools.ConvertImageToFormat32bppArgb(m_image);

                    this.m_imageData = new BitmapDataWinForms(converted_image);

                    converted_image.Dispose();
                }
                else
                {
                    this.m_imageData = new BitmapDataWinForms(m_image);
                }

                m_imageWidth = m_image.Width;
                m_imageHeight = m_image.Height;
            }

            // Marked dirty whether or not the new image is null.
            this.m_updateDrawData = true;
        }

        /// <summary>
        /// Setting the current value does nothing and raises no notification. A new value removes
        /// the registered image, so the next RefreshDrawData2 registers it again with the new
        /// alpha; the notification is raised here, so the ImageAlpha setter calls no other
        /// notification.
        /// </summary>
        private void m_imageAlpha_set(int value)
        {
            if (value != m_iImageAlpha)
            {
                m_iImageAlpha = value;

                //Delete old image loaded to renderer, if any.
                if (0 <= m_imageAssemblyInfoId)
                {
                    ExtensionsClass.ImageAssemblyInfoRemove(this.m_chart, ref m_imageAssemblyInfoId);
                }
                //Update.
                this.m_updateDrawData = true;
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Removes the registered image only when a chart is attached; the alpha value itself is
        /// not changed here.
        /// </summary>
        internal void m_imageAlpha_resetToDefault()
        {
            if (this.m_chart != null)
            {
                if (0 <= m_imageAssemblyInfoId)
                {
                    ExtensionsClass.ImageAssemblyInfoRemove(this.m_chart, ref m_imageAssemblyInfoId);
                }
            }
        }

        /// <summary>
        /// User should not call this directly.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// When there is no parent, the dirty flag stays set and is forwarded with the first change
        /// after the fill is attached. Otherwise it is ORed into the owner's flag, the change is
        /// forwarded with this fill as sender, and the flag is cleared. For example, setting Layout
        /// raises the fill flag, then the owner flag, then the fill flag drops to false.
        /// </summary>
        internal override void NodePropertyChanged(object sender, object node, uint propertyId, string propertyName)
        {
            if (m_parentChartNode != null)
            {
                (m_parentChartNode as Rectangle3D).m_updateDrawData |= this.m_updateDrawData;
                base.NodePropertyChanged(this, node, propertyId, propertyName);
                this.m_updateDrawData = false;
            }
        }

        #region properties

        #region Material (category: Appearance)

        /// <summary>
        /// Series material.
        /// </summary>
        [DescriptionAttribute("Series material.")]
        public Material3D Material
        {
            get
            {
                return m_material;
            }

            set
            {
                this.m_material_set(value);
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region Image (category: Appearance)

        /// <summary>
        /// Image object.
        /// </summary>
        [DescriptionAttribute("Image object.")]
        [DefaultValue(null)]
        public System.Drawing.Image Image
        {
            get
            {
                return m_image;
            }

            set
            {
                this.m_image_set(value);
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region ImageAlpha (category: Appearance)

        /// <summary>
        /// Image alpha. 0 is transparent, 255 fully visible (opaque).
        /// </summary>
        [DescriptionAttribute("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
        [DefaultValue(typeof(int), "255")]
        public int ImageAlpha
        {
            get
            {
                return m_iImageAlpha;
            }

            set
            {
                this.m_imageAlpha_set(value);
            }
        }

        #endregion

        #region Layout (category: Layout)

        /// <summary>
        /// Fill layout.
        /// </summary>
        [DescriptionAttribute("Fill layout.")]
        [DefaultValue(FillLayout.Stretch)]
        public FillLayout Layout
        {
            get
            {
                return m_enumLayout;
            }

            set
            {
                // Layout, tile counts and UseImage each set the dirty flag before notifying, so
                // the owner rebuilds its geometry on the next refresh.
                m_enumLayout = value;
                this.m_updateDrawData = true;
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region TileCountHeight (category: Layout)

        /// <summary>
        /// Tile count on height dimension.
        /// </summary>
        [DescriptionAttribute("Tile count on height dimension.")]
        [DefaultValue(10)]
        public int TileCountHeight
        {
            get
            {
                return m_iTileCountHeight;
            }

            set
            {
                m_iTileCountHeight = value;
                this.m_updateDrawData = true;
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region TileCountWidth (category: Layout)

        /// <summary>
        /// Tile count on width dimension.
        /// </summary>
        [DescriptionAttribute("Tile count on width dimension.")]
        [DefaultValue(10)]
        public int TileCountWidth
        {
            get
            {
                return m_iTileCountWidth;
            }

            set
            {
                m_iTileCountWidth = value;
                this.m_updateDrawData = true;
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region UseImage (category: Appearance)

        /// <summary>
        /// Use Image when drawing.
        /// </summary>
        [DescriptionAttribute("Use Image when drawing.")]
        [DefaultValue(false)]
        public bool UseImage
        {
            get
            {
                return m_bUseImage;
            }

            set
            {
                m_bUseImage = value;
                this.m_updateDrawData = true;
                this.NodePropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #endregion
    }

    #endregion
}
