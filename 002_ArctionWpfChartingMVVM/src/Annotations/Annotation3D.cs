/*
 * Places an annotation in a 3D chart view, either at axis values or at screen coordinates, and
 * turns its positions into screen points for drawing. It picks one X, Y and Z axis from the owner
 * view through three bindings. It uses those axes to convert between axis values and world
 * positions, and projects world positions onto the screen. Mouse drags and wheel steps move the
 * target by casting a pick ray from the view, then converting the hit point back to axis values.
 * Dependency property change callbacks keep the private fields in step with the public properties.
 * The cached crosshair draw data is rebuilt after being discarded.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using SharpDX;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
    /// <summary>
    /// Annotation for 3D views.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("Annotation for 3D views.")]
    public class Annotation3D : Annotation3DBase
    {
        #region Variables

        #region dependencies

        /// <summary>
        /// Location in axis values. The annotation owns this point: it is disposed when replaced by
        /// a different instance or when the annotation is disposed. If it is set to null, a new
        /// point at (0, 0, 0) takes its place.
        /// </summary>
        internal PointDoubleXYZ m_locationAxisValues;
        /// <summary>
        /// Field copies of the dependency property values. The change callbacks compare new values
        /// against these fields, so a value equal to the field causes no axis lookup.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;

        #endregion

        /// <summary>
        /// X axis resolved from the owner view according to m_xAxisBinding. It stays unset until an
        /// owner is known, and every axis value to world conversion for X goes through it.
        /// </summary>
        [NonSerialized]
        internal AxisX3D xmikz;

        [NonSerialized]
        internal AxisY3D xmila;

        [NonSerialized]
        internal AxisZ3D xmilb;

        /// <summary>
        /// Pick ray direction, taken from the pointer position during a drag or wheel step.
        /// </summary>
        [NonSerialized]
        Vector3 m_dragDirection;

        /// <summary>
        /// Plane through the target point whose normal points from the camera to the target. The
        /// drag ray is intersected with it.
        /// </summary>
        [NonSerialized]
        Plane m_dragPlane;

        #endregion

        #region Events


        /// <summary>
        /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUser3DEventArgs e);

        /// <summary>
        /// The event is stored as a plain delegate field so it can be marked NonSerialized.
        /// Subscribers therefore do not travel with a serialized annotation. Delegate.Combine and
        /// Delegate.Remove accept a null field.
        /// </summary>
        [NonSerialized]
        LocationAxisValuesChangedByUserEventHandler m_locationAxisValuesChangedByUser;
        /// <summary>
        /// Location axis value coordinates have been changed by user.
        /// </summary>
        [Description("Location axis value coordinates have been changed by user.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser
        {
            add { m_locationAxisValuesChangedByUser = (LocationAxisValuesChangedByUserEventHandler)System.Delegate.Combine(m_locationAxisValuesChangedByUser, value); }
            remove { m_locationAxisValuesChangedByUser = (LocationAxisValuesChangedByUserEventHandler)System.Delegate.Remove(m_locationAxisValuesChangedByUser, value); }
        }


        #endregion


        #region constructor


        /// <summary>
        /// Creates a new instance of <see cref="Annotation3D"/>.
        /// </summary>
        public Annotation3D()
        {
            // All three bindings default to Primary, the same as the dependency property defaults.
            // No SetCurrentValue calls are needed here.
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;

            Init_Annotation3D();
        }


        /// <summary>
        /// Creates a new instance of <see cref="Annotation3D"/>.
        /// </summary>
        /// <param name="owner">Owner view</param>
        /// <param name="xAxis">X axis binding.</param>
        /// <param name="yAxis">Y axis binding.</param>
        /// <param name="zAxis">Z axis binding.</param>
        public Annotation3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;

            // SetCurrentValue updates the properties without replacing any binding set on them.
            // The fields already hold these values, so the change callbacks return at their
            // equality checks.
            SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

            // The location point is created first, then the axes are looked up from the owner
            // passed to the base constructor.
            Init_Annotation3D();
        }

        void Init_Annotation3D()
        {
            // UpdateAxesFromOwner returns early when there is no owner yet. In that case the axes
            // are resolved later, when yspxo attaches the annotation.
            Init();
            UpdateAxesFromOwner();
        }


        #endregion


        #region dispose


        /// <inheritdoc />
        protected override void Dispose(Boolean disposing)
        {
            // Only managed disposal releases the crosshair draw data and the location point. The
            // fields are cleared on both paths.
            if (disposing)
            {
                RenderingEngine.DrawData.DisposeAndNull(ref xmjqz);
                if (m_locationAxisValues != null)
                {
                    m_locationAxisValues.Dispose();
                }
            }

            xmjqz = null;
            m_locationAxisValues = null;

            base.Dispose(disposing);
        }


        void Init()
        {
            m_locationAxisValues = new PointDoubleXYZ(this, 0, 0, 0);
            // This triggers tqvet, which returns at once because the field already refers to the
            // same instance.
            SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
        }


        /// <summary>
        /// A different instance replaces the old point, which is disposed first; passing the
        /// current instance again keeps it alive. The new point is linked to this annotation
        /// through yspxo. A null argument falls back to Init, so the location property is set again
        /// to a fresh point at (0, 0, 0).
        /// </summary>
        void InitLocationAxisvalues(PointDoubleXYZ locationAxisValues)
        {

            if (m_locationAxisValues != null && m_locationAxisValues != locationAxisValues)
            {
                m_locationAxisValues.Dispose();
            }

            m_locationAxisValues = locationAxisValues;

            if (m_locationAxisValues != null)
            {
                m_locationAxisValues.yspxo(this);
            }
            else
            {
                Init();
            }
        }


        #endregion


        #region Properties


        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false), Description("Owner view.")]
        public View3D OwnerView
        {
            get
            {
                // Returns null when the owner is not a View3D.
                return xmhzh as View3D;
            }
        }


        #endregion


        #region methods


        /// <summary>
        /// Any binding other than Primary selects the secondary axis of that dimension. This runs
        /// from the constructors and again from yspxo each time the annotation is attached.
        /// </summary>
        protected virtual void UpdateAxesFromOwner()
        {
            if (xmhzh == null)
            {
                return;
            }
            View3D view = xmhzh as View3D;

            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                xmikz = view.m_XAxisPrimary3D;
            }
            else
            {
                xmikz = view.m_XAxisSecondary3D;
            }

            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                xmila = view.m_YAxisPrimary3D;
            }
            else
            {
                xmila = view.m_YAxisSecondary3D;
            }

            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                xmilb = view.m_ZAxisPrimary3D;
            }
            else
            {
                xmilb = view.m_ZAxisSecondary3D;
            }
        }



        /// <summary>
        /// In axis value mode, the target is dragged across a plane through its current world
        /// position that faces the camera. This keeps its distance along the view direction. For
        /// example, with the camera at (0, 0, 100) and the target at the origin, the plane is z =
        /// 0. The pointer ray's hit point gives new X and Y values while Z stays 0. If the ray and
        /// plane do not intersect, the target stays where it is.
        /// </summary>
        protected override void MoveTargetLocationByUser(Single x, Single y, PointFloat vDownLocationFromTargetRenderCenter)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                View3D owner = xmhzh as View3D;

                if (CheckIfInvalidRefAndComplain(owner))
                {
                    return;
                }

                // The current target is converted to world coordinates, using the view width,
                // height and depth for X, Y and Z.
                Single xInPixels = xmikz.mkkew(m_pnTargetAxisValues.m_dX, owner.m_dimensions.m_dWidth);
                Single yInPixels = xmila.mkkew(m_pnTargetAxisValues.m_dY, owner.m_dimensions.m_dHeight);
                Single zInPixels = xmilb.mkkew(m_pnTargetAxisValues.m_dZ, owner.m_dimensions.m_dDepth);

                Vector3 originalWorldPos = new Vector3(xInPixels, yInPixels, zInPixels);

                owner.krkfa();
                // krkfm returns the ray through screen point (x, y), used both for the drag
                // direction and for the plane intersection.
                Ray p = owner.krkfm(new Vector2(x, y));


                #region resize code block

                owner.krkfa();
                // The direction is scaled to 1.5 times the camera to target distance. A distance
                // of 200 gives a vector of length 300.
                m_dragDirection = new Vector3(p.Direction.X, p.Direction.Y, p.Direction.Z);
                Single distance = Vector3.Distance(originalWorldPos, owner.m_camera.xmijf);
                m_dragDirection.Normalize();
                m_dragDirection.X *= distance * 1.5f;
                m_dragDirection.Y *= distance * 1.5f;
                m_dragDirection.Z *= distance * 1.5f;

                Vector3 a = originalWorldPos - owner.m_camera.xmijf;
                m_dragPlane = new Plane(originalWorldPos, a);

                Vector3 intersection;

                if (m_dragPlane.Intersects(ref p, out intersection))
                {
                    // The hit point is converted back to axis values with the same axes and view
                    // dimensions that produced the world position.
                    m_pnTargetAxisValues.m_dX = xmikz.mkkeu(intersection.X, owner.m_dimensions.m_dWidth);
                    m_pnTargetAxisValues.m_dY = xmila.mkkeu(intersection.Y, owner.m_dimensions.m_dHeight);
                    m_pnTargetAxisValues.m_dZ = xmilb.mkkeu(intersection.Z, owner.m_dimensions.m_dDepth);
                    m_pnTargetAxisValues.bspfl();
                    return;
                }
                #endregion


            }
            else
            {
                // In screen coordinate mode, the pointer position becomes the target directly.
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
                m_targetScreenCoord.xllxp();
            }
        }


        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();

            // After the base handling, the axis value location is copied into xmjra component by
            // component, then bspfl runs once all three are written.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                xmjra.m_dX = m_locationAxisValues.m_dX;
                xmjra.m_dY = m_locationAxisValues.m_dY;
                xmjra.m_dZ = m_locationAxisValues.m_dZ;
                xmjra.bspfl();
            }
        }


        /// <summary>
        /// Only WheelScrolled events are handled. Just the sign of change is used: a change of -120
        /// gives a step of -m_dWheelChangeStep, and any positive change gives +m_dWheelChangeStep.
        /// </summary>
        protected override void HandleWheelStateChanged(Int32 change, UserInteractiveDeviceEventType eventType)
        {
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                // Prepare for the wheel state change
                xmjqy = change < 0 ? -m_dWheelChangeStep : m_dWheelChangeStep;
                ApplyWheelChangeOnTarget();
            }
        }


        /// <summary>
        /// Moves the target along the pick ray under the mouse by xmjqy world units, then converts
        /// the result back to axis values. With a step of 10 and a unit ray direction of (0, 0,
        /// -1), the target's world Z drops by 10.
        /// </summary>
        protected override void ApplyWheelChangeOnTarget()
        {
            m_dragDirection.Normalize();

            View3D owner = xmhzh as View3D;

            if (CheckIfInvalidRefAndComplain(owner))
            {
                return;
            }

            Single xInPixels = xmikz.mkkew(m_pnTargetAxisValues.m_dX, owner.m_dimensions.m_dWidth);
            Single yInPixels = xmila.mkkew(m_pnTargetAxisValues.m_dY, owner.m_dimensions.m_dHeight);
            Single zInPixels = xmilb.mkkew(m_pnTargetAxisValues.m_dZ, owner.m_dimensions.m_dDepth);

            // The ray comes from the last stored mouse position, not from a parameter.
            Ray p = owner.krkfm(new Vector2(m_iMouseX, m_iMouseY));
            m_dragDirection = new Vector3(p.Direction.X, p.Direction.Y, p.Direction.Z);
            m_dragDirection.Normalize();

            Single vX = (Single)(m_dragDirection.X * xmjqy);
            Single vY = (Single)(m_dragDirection.Y * xmjqy);
            Single vZ = (Single)(m_dragDirection.Z * xmjqy);

            m_pnTargetAxisValues.m_dX = xmikz.mkkeu(xInPixels + vX, owner.m_dimensions.m_dWidth);
            m_pnTargetAxisValues.m_dY = xmila.mkkeu(yInPixels + vY, owner.m_dimensions.m_dHeight);
            m_pnTargetAxisValues.m_dZ = xmilb.mkkeu(zInPixels + vZ, owner.m_dimensions.m_dDepth);
            m_pnTargetAxisValues.bspfl();

            // The move is reported through yspxn, with this annotation as both sender and
            // argument.
            yspxn(this, this, 0u, "");
        }


        /// <summary>
        /// A user move of the location is not written back to axis values. The location switches to
        /// screen coordinates instead, and keeps the pixel position cached by vpnhw.
        /// </summary>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
            SetCurrentValue(LocationCoordinateSystemProperty, m_locationCoordSystem);
        }


        /// <summary>
        /// Clears the wheel step so a later ApplyWheelChangeOnTarget adds no offset.
        /// </summary>
        protected override void ResetWheelState()
        {
            xmjqy = 0;
        }


        #endregion


        #region internals


        /// <summary>
        /// Builds the target crosshair as three world space segments through the target, one per
        /// axis, each spanning that axis from its minimum to its maximum. Any earlier draw data is
        /// disposed before it is replaced.
        /// </summary>
        internal override void tqvez()
        {
            View3D view = xmhzh as View3D;
            Single x = xmikz.mkkew(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
            Single y = xmila.mkkew(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
            Single z = xmilb.mkkew(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);

            Single xMin = xmikz.mkkew(xmikz.m_dMinimum, view.m_dimensions.m_dWidth);
            Single xMax = xmikz.mkkew(xmikz.m_dMaximum, view.m_dimensions.m_dWidth);
            Single yMin = xmila.mkkew(xmila.m_dMinimum, view.m_dimensions.m_dHeight);
            Single yMax = xmila.mkkew(xmila.m_dMaximum, view.m_dimensions.m_dHeight);
            Single zMin = xmilb.mkkew(xmilb.m_dMinimum, view.m_dimensions.m_dDepth);
            Single zMax = xmilb.mkkew(xmilb.m_dMaximum, view.m_dimensions.m_dDepth);

            // Entries 0-1 form the X segment, 2-3 the Y segment and 4-5 the Z segment. All three
            // cross at the target's world position.
            Vector3[] contour = new Vector3[6];
            contour[0] = new Vector3(xMin, y, z);
            contour[1] = new Vector3(xMax, y, z);
            contour[2] = new Vector3(x, yMin, z);
            contour[3] = new Vector3(x, yMax, z);
            contour[4] = new Vector3(x, y, zMin);
            contour[5] = new Vector3(x, y, zMax);

            if (xmjqz != null)
            {
                DrawData.DisposeAndNull(ref xmjqz);
            }

            // Width, pattern, pattern scale and anti-aliasing all come from the crosshair line
            // style. yspxn discards this data whenever that style changes.
            xmjqz = view.xmhzi.m_rd.MakeLineDrawData3D(contour, true, (Single)m_lineStyleTargetCrosshair.m_dWidth,
                Arction.RenderingDefinitions.LineOptimization.None, m_lineStyleTargetCrosshair.m_enumPattern,
                m_lineStyleTargetCrosshair.m_iPatternScale, m_lineStyleTargetCrosshair.m_enumAntiAliasing,
                m_lineStyleTargetCrosshair.xmhzk, m_lineStyleTargetCrosshair.xmhzv);
        }

        /// <summary>
        /// Returns the target's screen position. In axis value mode, the target is converted to
        /// world coordinates and projected with krkfi. Without an owner the result is (0, 0). In
        /// screen mode, the stored coordinates are returned as they are.
        /// </summary>
        internal override PointFloat vpnhv(Double x, Double y, Int32 sweepPage = 0)
        {

            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (xmhzh == null)
                {
                    return new PointFloat(0, 0);
                }

                View3D view = xmhzh as View3D;

                Single xInPixels = xmikz.mkkew(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
                Single yInPixels = xmila.mkkew(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
                Single zInPixels = xmilb.mkkew(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);

                Vector2 screenPoint = view.krkfi(new Vector3(xInPixels, yInPixels, zInPixels), false);

                return new PointFloat((Single)screenPoint.X, (Single)screenPoint.Y);

            }
            else
            {
                return new PointFloat((Single)m_targetScreenCoord.m_dX, (Single)m_targetScreenCoord.m_dY);
            }
        }


        /// <summary>
        /// Returns the location's screen position for the current coordinate system. The result is
        /// (0, 0) without an owner, or in axis value mode when the owner is not a View3DBase.
        /// </summary>
        internal override PointFloat vpnhw(Double x, Double y, Int32 sweepPage = 0)
        {
            PointFloat pn = new PointFloat();

            pn.X = 0;
            pn.Y = 0;

            if (xmhzh == null)
            {
                return new PointFloat();
            }

            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                if (xmhzh is View3DBase)
                {
                    View3DBase view = xmhzh as View3DBase;

                    Single xInPixels = xmikz.mkkew(m_locationAxisValues.X, view.m_dimensions.m_dWidth);
                    Single yInPixels = xmila.mkkew(m_locationAxisValues.Y, view.m_dimensions.m_dHeight);
                    Single zInPixels = xmilb.mkkew(m_locationAxisValues.Z, view.m_dimensions.m_dDepth);

                    Vector2 screenPoint = view.krkfi(new Vector3(xInPixels, yInPixels, zInPixels), false);

                    // The projected point is cached in screen coordinates, so a switch to
                    // ScreenCoordinates keeps the annotation where it was last drawn.
                    m_pnLocationScreenCoords.m_dX = (Single)screenPoint.X;
                    m_pnLocationScreenCoords.m_dY = (Single)screenPoint.Y;

                    return new PointFloat((Single)screenPoint.X, (Single)screenPoint.Y);
                }
            }
            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                pn.X = (Single)m_pnLocationScreenCoords.m_dX;
                pn.Y = (Single)m_pnLocationScreenCoords.m_dY;
            }
            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // A relative location is the target's screen point plus an offset. A target at
                // (300, 200) with an offset of (20, -15) gives (320, 185).
                pn = vpnhv(-1, -1, 0);
                pn.X += (Single)m_pnLocationRelativeOffset.X;
                pn.Y += (Single)m_pnLocationRelativeOffset.Y;
            }

            return pn;
        }


        internal override void vpnhx(ref bool render)
        {
            #region location

            // Raised only when there are subscribers. A handler may change CancelRendering, and
            // that value is written back to the caller's render flag.
            if (m_locationAxisValuesChangedByUser != null)
            {
                LocationAxisValuesChangedByUser3DEventArgs e = new LocationAxisValuesChangedByUser3DEventArgs();
                e.Annotation = this;
                e.CancelRendering = render;
                e.XValue = m_locationAxisValues.X;
                e.YValue = m_locationAxisValues.Y;
                e.ZValue = m_locationAxisValues.Z;
                m_locationAxisValuesChangedByUser(this, e);
                render = e.CancelRendering;
            }

            #endregion

        }


        /// <summary>
        /// Frees draw data.
        /// </summary>
        internal override void FreeDrawData(ryebd flags = ryebd.qjsoh)
        {
            // The crosshair draw data is released before the base frees its own data with the same
            // flags.
            if (xmjqz != null)
            {
                DrawData.DisposeAndNull(ref xmjqz);
            }

            base.FreeDrawData(flags);
        }


        internal override void yspxn(object sender, object arg, uint defChangeArg, string message)
        {
            // A change to the crosshair style makes the cached crosshair stale. It is dropped
            // here, and tqvez builds it again.
            if (sender == m_lineStyleTargetCrosshair)
            {
                // If this changes then Annotation3D.DrawData has to be cleared
                DrawData.DisposeAndNull(ref xmjqz);
            }

            // The notification is forwarded with this annotation as the sender, whatever the
            // original sender was.
            base.yspxn(this, arg, defChangeArg, message);
        }


        /// <summary>
        /// After the base attach succeeds, flag 0 of xmjsc is set, or a new two-flag array is
        /// created if none exists. The axes are refreshed whatever the base returns, so a new
        /// owner's axes take effect.
        /// </summary>
        internal override Boolean yspxo(IChartNodeInt sender)
        {
            Boolean retVal = base.yspxo(sender);
            if (retVal == true)
            {
                if (xmjsc != null)
                {
                    xmjsc[0] = true;
                }
                else
                {
                    xmjsc = new Boolean[2];
                }
            }
            UpdateAxesFromOwner();
            return retVal;
        }


        /// <summary>
        /// Runs when LocationAxisValues changes. A different point replaces the owned one through
        /// InitLocationAxisvalues, then ckvgs reports the change.
        /// </summary>
        internal static void tqvet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D cs = d as Annotation3D;
            PointDoubleXYZ newValue = e.NewValue as PointDoubleXYZ;
            if (cs.m_locationAxisValues == newValue)
            {
                // Design issue: When there is binding to LocationAxisValues then this property changed event will be called multiple times
                // 1) When View is added, location axis value is being set for annotation center by the View.
                // 2) When dependency property is bound then binding value is set for annotation location axis value.
                // 3) When binding is read sync then location axis value bound target property change event is fired. (Targeted to annotation)
                // This prevents rendering to happen too many times and slowing down the application.
                return;
            }
            cs.InitLocationAxisvalues(newValue);
            cs.ckvgs(0u, null);
        }

        /// <summary>
        /// Runs when XAxisBinding changes. The X axis is taken from the owner only if the owner is
        /// a View3D. Otherwise it is picked up later by UpdateAxesFromOwner when the annotation is
        /// attached.
        /// </summary>
        internal static void tqveu(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D cs = d as Annotation3D;
            Axis3DBinding binding = (Axis3DBinding)e.NewValue;
            if (cs.m_xAxisBinding == binding)
            {
                return;
            }
            cs.m_xAxisBinding = binding;
            View3D view = cs.xmhzh as View3D;
            if (view != null)
            {
                if (cs.m_xAxisBinding == Axis3DBinding.Primary)
                {
                    cs.xmikz = view.m_XAxisPrimary3D;
                }
                else
                {
                    cs.xmikz = view.m_XAxisSecondary3D;
                }
            }

            cs.ckvgs(96u, null);
        }

        /// <summary>
        /// Does the same for the Y binding, with a change to xmila and the same ckvgs notification.
        /// </summary>
        internal static void tqvev(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D cs = d as Annotation3D;
            Axis3DBinding binding = (Axis3DBinding)e.NewValue;
            if (cs.m_yAxisBinding == binding)
            {
                return;
            }
            cs.m_yAxisBinding = binding;
            View3D view = cs.xmhzh as View3D;
            if (view != null)
            {
                if (cs.m_yAxisBinding == Axis3DBinding.Primary)
                {
                    cs.xmila = view.m_YAxisPrimary3D;
                }
                else
                {
                    cs.xmila = view.m_YAxisSecondary3D;
                }
            }

            cs.ckvgs(96u, null);
        }

        /// <summary>
        /// Does the same for the Z binding, with a change to xmilb and the same ckvgs notification.
        /// </summary>
        internal static void tqvew(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D cs = d as Annotation3D;
            Axis3DBinding binding = (Axis3DBinding)e.NewValue;
            if (cs.m_zAxisBinding == binding)
            {
                return;
            }
            cs.m_zAxisBinding = binding;
            View3D view = cs.xmhzh as View3D;
            if (view != null)
            {
                if (cs.m_zAxisBinding == Axis3DBinding.Primary)
                {
                    cs.xmilb = view.m_ZAxisPrimary3D;
                }
                else
                {
                    cs.xmilb = view.m_ZAxisSecondary3D;
                }
            }

            cs.ckvgs(96u, null);
        }


        #endregion


        #region properties


        /// <summary>
        /// Setting null does not leave the property null: the change callback creates a new point
        /// at (0, 0, 0) and stores it back.
        /// </summary>
        [Description("Gets and sets location as axis values. This is a dependency property.")]
        public PointDoubleXYZ LocationAxisValues
        {
            get
            {
                return (PointDoubleXYZ)GetValue(LocationAxisValuesProperty);
            }
            set
            {
                SetValue(LocationAxisValuesProperty, value);
            }
        }


        /// <summary>
        /// The DefaultValue here matches the registered Primary default, so the default state is
        /// not serialized.
        /// </summary>
        [Description("Gets and sets X-axis binding. This is a dependency property."), DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding
        {
            get
            {
                return (Axis3DBinding)GetValue(XAxisBindingProperty);
            }
            set
            {
                SetValue(XAxisBindingProperty, value);
            }
        }

        [Description("Gets and sets Y-axis binding. This is a dependency property."), DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding
        {
            get
            {
                return (Axis3DBinding)GetValue(YAxisBindingProperty);
            }
            set
            {
                SetValue(YAxisBindingProperty, value);
            }
        }

        [Description("Gets and sets Z-axis binding. This is a dependency property."), DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding
        {
            get
            {
                return (Axis3DBinding)GetValue(ZAxisBindingProperty);
            }
            set
            {
                SetValue(ZAxisBindingProperty, value);
            }
        }

        #endregion

        #region dependency properties

        /// <summary>Defines the <see cref="LocationAxisValues"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty LocationAxisValuesProperty = System.Windows.DependencyProperty.Register(
    ryehn.relyo(88036), typeof(Arction.Wpf.ChartingMVVM.PointDoubleXYZ), typeof(Arction.Wpf.ChartingMVVM.Annotations.Annotation3D), new System.Windows.PropertyMetadata(null, tqvet));
        /// <summary>Defines the <see cref="XAxisBinding"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty XAxisBindingProperty = System.Windows.DependencyProperty.Register(
    ryehn.relyo(88049), typeof(Arction.Wpf.ChartingMVVM.Axis3DBinding), typeof(Arction.Wpf.ChartingMVVM.Annotations.Annotation3D), new System.Windows.PropertyMetadata(Arction.Wpf.ChartingMVVM.Axis3DBinding.Primary, tqveu));
        /// <summary>Defines the <see cref="YAxisBinding"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty YAxisBindingProperty = System.Windows.DependencyProperty.Register(
    ryehn.relyo(88004), typeof(Arction.Wpf.ChartingMVVM.Axis3DBinding), typeof(Arction.Wpf.ChartingMVVM.Annotations.Annotation3D), new System.Windows.PropertyMetadata(Arction.Wpf.ChartingMVVM.Axis3DBinding.Primary, tqvev));
        /// <summary>Defines the <see cref="ZAxisBinding"/> dependency property.</summary>
        public static readonly System.Windows.DependencyProperty ZAxisBindingProperty = System.Windows.DependencyProperty.Register(
    ryehn.relyo(88023), typeof(Arction.Wpf.ChartingMVVM.Axis3DBinding), typeof(Arction.Wpf.ChartingMVVM.Annotations.Annotation3D), new System.Windows.PropertyMetadata(Arction.Wpf.ChartingMVVM.Axis3DBinding.Primary, tqvew));

        #endregion

    }
}
