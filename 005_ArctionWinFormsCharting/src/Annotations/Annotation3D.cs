/*
 * Holds an annotation placed in a 3D view, whose target and label location can be given as axis
 * values or as screen points. Each axis binding picks the primary or secondary X, Y and Z axis of
 * the owning View3D, and those axes convert between axis values and 3D model coordinates.
 * Rendering code projects the resolved 3D points to 2D through the owner. Mouse dragging moves the
 * target by intersecting the mouse ray with a plane through it, and the wheel moves the target
 * along the mouse ray. The axis fields are resolved again in Init, in AcceptObject and in each
 * binding setter, so they stay null until an owner is known.
 */
using System;
using System.Linq;
using Arction.WinForms.Charting;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using SharpDX.Mathematics.Interop;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Annotations.Markers;
using System.Windows.Forms;
using Arction.WinForms.Charting.Views.ViewLegendBox;
using Arction.Licensing;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.ViewPolar;

namespace Arction.WinForms.Charting.Annotations {
	/// <summary>
	/// Annotation for 3D views.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter)), Description("Annotation for 3D views.")]
	public class Annotation3D : Annotation3DBase {
		#region declarations

		#region public related
		#region public delegate
		/// <summary>
		/// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
		public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUser3DEventArgs e);
		#endregion

		#region public events
		/// <summary>
		/// Location axis value coordinates have been changed by user.
		/// </summary>
		[field: NonSerialized]
		[Description("Location axis value coordinates have been changed by user.")]
		public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser = null;
		#endregion

		#region public properties
		/// <summary>
		/// Owner view.
		/// </summary>
		[Browsable(false), Description("Owner view.")]
		public Views.View3D.View3D OwnerView { get { return base.m_owner as Views.View3D.View3D; } }

		/// <summary>
		/// Created at (0, 0, 0) by InitLocationAxisValues and replaced only through
		/// SetLocationAxisValues. That method disposes the previous instance and hands the new one
		/// this annotation as owner.
		/// </summary>
		internal PointDoubleXYZ m_locationAxisValues = null;
		/// <summary>
		/// Location as axis values.
		/// </summary>
		[Description("Location as axis values.")]
		public PointDoubleXYZ LocationAxisValues { get { return this.m_locationAxisValues; } set { this.SetLocationAxisValues(value); this.Notify(this, this, 0u, ""); } }


		/// <summary>
		/// Only selects which axis of the owner is used; the axis object itself is held in m_XAxis.
		/// </summary>
		internal Axis3DBinding m_xAxisBinding = Axis3DBinding.Primary;
		/// <summary>
		/// X-axis binding.
		/// </summary>
		[Description("X-axis binding."), DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding XAxisBinding {
			get {
				return m_xAxisBinding;
			}
			set {
				// The binding is stored first, so the branch below reads the new value. With no
				// View3D owner, only the enum changes and UpdateAxesFromOwner resolves the axis
				// later.
				this.m_xAxisBinding = value;
				Views.View3D.View3D owner = (this.m_owner as Views.View3D.View3D);
				if (owner != null) {
					if (m_xAxisBinding == Axis3DBinding.Primary) this.m_XAxis = owner.m_XAxisPrimary3D;
					else this.m_XAxis = owner.m_XAxisSecondary3D;
				}
				this.Notify(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Same role as the X binding, for m_YAxis.
		/// </summary>
		internal Axis3DBinding m_yAxisBinding = Axis3DBinding.Primary;
		/// <summary>
		/// Y-axis binding.
		/// </summary>
		[Description("Y-axis binding."), DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding YAxisBinding {
			get {
				return m_yAxisBinding;
			}
			set {
				// Stored before the lookup so the primary/secondary choice below uses the new
				// value.
				this.m_yAxisBinding = value;
				Views.View3D.View3D owner = (this.m_owner as Views.View3D.View3D);
				if (owner != null) {
					if (m_yAxisBinding == Axis3DBinding.Primary) this.m_YAxis = owner.m_YAxisPrimary3D;
					else this.m_YAxis = owner.m_YAxisSecondary3D;
				}
				// The flag value passed here differs from the one the X and Z setters pass; it is
				// forwarded unchanged to the base Notify.
				this.Notify(this, this, 4192u, "");
			}
		}

		/// <summary>
		/// Same role as the X binding, for m_ZAxis.
		/// </summary>
		internal Axis3DBinding m_zAxisBinding = Axis3DBinding.Primary;
		/// <summary>
		/// Z-axis binding.
		/// </summary>
		[Description("Z-axis binding."), DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding ZAxisBinding {
			get {
				return m_zAxisBinding;
			}
			set {
				// Stored before the lookup so the primary/secondary choice below uses the new
				// value.
				this.m_zAxisBinding = value;
				Views.View3D.View3D owner = (this.m_owner as Views.View3D.View3D);
				if (owner != null) {
					if (m_zAxisBinding == Axis3DBinding.Primary) this.m_ZAxis = owner.m_ZAxisPrimary3D;
					else this.m_ZAxis = owner.m_ZAxisSecondary3D;
				}
				this.Notify(this, this, 96u, "");
			}
		}
		#endregion
		#endregion

		#region internal related

		#region instance variables
		/// <summary>
		/// X-axis the annotation is bound to.
		/// </summary>
		[NonSerialized()]
        internal AxisX3D m_XAxis = null;
		/// <summary>
		/// Y-axis the annotation is bound to.
		/// </summary>
		[NonSerialized()]
		internal AxisY3D m_YAxis = null;
		/// <summary>
		/// Z-axis the annotation is bound to.
		/// </summary>
		[NonSerialized()]
        internal AxisZ3D m_ZAxis = null;
        /// <summary>
        /// Mouse ray direction used when moving the target.
        /// </summary>
        [NonSerialized()]
        private SharpDX.Vector3 m_v3ScreenCoord = new SharpDX.Vector3(0.0f,0.0f,0.0f);
        /// <summary>
        /// Plane through the target, used for the mouse ray intersection.
        /// </summary>
        [NonSerialized()]
        private SharpDX.Plane m_plane;
        #endregion
		#endregion
		#endregion

		#region constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public Annotation3D()
			: base() {
            // Without an owner these defaults cannot be resolved to axes yet; Init leaves m_XAxis,
            // m_YAxis and m_ZAxis null until AcceptObject supplies an owner.
            this.m_xAxisBinding = Axis3DBinding.Primary;
            this.m_yAxisBinding = Axis3DBinding.Primary;
            this.m_zAxisBinding = Axis3DBinding.Primary;
			Init();
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner view.</param>
		/// <param name="xAxis">X-axis binding.</param>
		/// <param name="yAxis">Y-axis binding.</param>
		/// <param name="zAxis">Z-axis binding.</param>
		public Annotation3D(Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
			: base(owner) {
            // The bindings must be set before Init, because UpdateAxesFromOwner inside Init reads
            // them to pick each axis from the owner.
            this.m_xAxisBinding = xAxis;
            this.m_yAxisBinding = yAxis;
            this.m_zAxisBinding = zAxis;
			this.Init();
		}
		#endregion

		#region private methods
		private void Init() {
			// The location point is created before the axes are looked up, so LocationAxisValues
			// is non-null as soon as construction ends.
			this.InitLocationAxisValues();
			this.UpdateAxesFromOwner();
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Disposes the resources of this annotation.
		/// </summary>
		/// <param name="disposing">Sent to true if class is expected to dispose allocated resources.</param>
		protected override void Dispose(bool disposing) {
			// Managed resources are disposed only when called with disposing true, but both fields
			// are nulled in either case before base cleanup runs.
			if (disposing) {
				DrawData.DisposeAndNull(ref this.m_ddTargetCrosshairLines);
				if (this.m_locationAxisValues != null) {
					this.m_locationAxisValues.Dispose();
				}
			}
			this.m_ddTargetCrosshairLines = null;
			this.m_locationAxisValues = null;
			base.Dispose(disposing);
		}
		/// <summary>
		/// Gives the annotation a fresh location point at the origin that it owns.
		/// </summary>
		private void InitLocationAxisValues() {
			this.m_locationAxisValues = new PointDoubleXYZ(this, 0, 0, 0);
		}
		private void SetLocationAxisValues(PointDoubleXYZ newValue) {
			// The old point is disposed only when a different instance replaces it. Assigning the
			// same instance again keeps it alive and just reattaches its owner.
			if (this.m_locationAxisValues != null && this.m_locationAxisValues != newValue) {
				this.m_locationAxisValues.Dispose();
			}
			this.m_locationAxisValues = newValue;
			// A null assignment is replaced by a new (0, 0, 0) point, so the property never stays
			// null after a set.
			if (this.m_locationAxisValues != null) {
				this.m_locationAxisValues.SetOwner(this);
			} else this.InitLocationAxisValues();
		}

		/// <summary>
		/// Updates the axis references from the owner view according to the axis bindings.
		/// </summary>
		protected virtual void UpdateAxesFromOwner()
		{
			// Without an owner the axis fields keep their current values, which are null for an
			// annotation not yet attached.
			if (this.m_owner == null) return;
            Views.View3D.View3D owner=this.m_owner as Views.View3D.View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary) {
				this.m_XAxis = owner.m_XAxisPrimary3D;
			} else this.m_XAxis = owner.m_XAxisSecondary3D;

			if (m_yAxisBinding == Axis3DBinding.Primary) {
				this.m_YAxis = owner.m_YAxisPrimary3D;
			} else this.m_YAxis = owner.m_YAxisSecondary3D;

			if (m_zAxisBinding == Axis3DBinding.Primary) {
				this.m_ZAxis = owner.m_ZAxisPrimary3D;
			} else this.m_ZAxis = owner.m_ZAxisSecondary3D;
		}
		#region internal methods
		/// <summary>
		/// Handles user dragging of target.
		/// </summary>
		/// <param name="x">Current move location x.</param>
		/// <param name="y">Current move location y.</param>
		/// <param name="vDownLocationFromTargetRenderCenter">Location offsets from render center. Convenience. Use only for getting.</param>
		protected override void MoveTargetLocationByUser(float x, float y, PointFloat vDownLocationFromTargetRenderCenter) {
			// In axis-value mode the target is moved in 3D. Its current world position is
			// recovered, and the mouse ray is intersected with a plane through that position whose
			// normal is the camera-to-target direction. The hit point is scaled back to axis
			// values, so the target slides in a plane facing the camera.
			if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues) {
				Views.View3D.View3D owner = (this.m_owner as Views.View3D.View3D);

                // Ends the move early when the owner or axis references are not usable for the
                // calculation.
                if (CheckIfInvalidRefAndComplain(owner) == true) return;


                //Create initial target point

                float initX = m_XAxis.UnscaleCoordinate(this.m_pnTargetAxisValues.m_dX, owner.m_dimensions.m_dWidth);
                float initY = m_YAxis.UnscaleCoordinate(this.m_pnTargetAxisValues.m_dY, owner.m_dimensions.m_dHeight);
                float initZ = m_ZAxis.UnscaleCoordinate(this.m_pnTargetAxisValues.m_dZ, owner.m_dimensions.m_dDepth);

                // Current target in 3D model coordinates, the point the drag plane passes through.
                SharpDX.Vector3 target = new SharpDX.Vector3(initX, initY, initZ);

                //Calculate plane

                owner.UpdateCameraUnitVectors();
                // Ray from the camera through the mouse pixel (x, y).
                SharpDX.Ray ray = owner.GetMouseRay(new SharpDX.Vector2(x, y));

                owner.UpdateCameraUnitVectors();

                //Create initial ray to use as reference

                m_v3ScreenCoord = new SharpDX.Vector3(ray.Direction.X, ray.Direction.Y, ray.Direction.Z);
                // The stored ray direction is normalized and then multiplied by 1.5 times the
                // camera-to-target distance. For example, a distance of 10 makes it a vector of
                // length 15.
                float distance = SharpDX.Vector3.Distance(target, owner.m_camera.Position);
                m_v3ScreenCoord.Normalize();
                m_v3ScreenCoord.X *= distance * 1.5f;
                m_v3ScreenCoord.Y *= distance * 1.5f;
                m_v3ScreenCoord.Z *= distance * 1.5f;

                // Using the camera-to-target vector as the plane normal makes the drag plane face
                // the camera at the target.
                SharpDX.Vector3 cameraDir = target - owner.m_camera.Position;
                m_plane = new SharpDX.Plane(target, cameraDir);


                SharpDX.Vector3 intersectPoint;
                // If the ray is parallel to the plane there is no hit, and the target keeps its
                // previous axis values.
                if (m_plane.Intersects(ref ray, out intersectPoint) == true)
                {
                    //Apply result

                    m_pnTargetAxisValues.m_dX = m_XAxis.ScaleCoordinate(intersectPoint.X, owner.m_dimensions.m_dWidth);
                    m_pnTargetAxisValues.m_dY = m_YAxis.ScaleCoordinate(intersectPoint.Y, owner.m_dimensions.m_dHeight);
                    m_pnTargetAxisValues.m_dZ = m_ZAxis.ScaleCoordinate(intersectPoint.Z, owner.m_dimensions.m_dDepth);
                }     
                
            }
            else
            {
                // In screen-coordinate mode the target follows the mouse pixel directly, with no
                // 3D projection.
                this.m_targetScreenCoord.m_dX = (double)x;
                this.m_targetScreenCoord.m_dY = (double)y;
            }
		}
		/// <summary>
		/// Handles user dragging of target resize nib.
		/// </summary>
		protected override void HandleUserOverResizeNib() {
			// After the base handling, axis-value locations are mirrored into
			// m_pnLocationAxisValue so that copy matches LocationAxisValues.
			base.HandleUserOverResizeNib();
			if (this.m_locationCoordSystem == CoordinateSystem.AxisValues) {
				this.m_pnLocationAxisValue.m_dX = this.m_locationAxisValues.X;
				this.m_pnLocationAxisValue.m_dY = this.m_locationAxisValues.Y;
				this.m_pnLocationAxisValue.m_dZ = this.m_locationAxisValues.Z;
			}
		}

		/// <summary>
		/// Handles mouse wheel and alikes device state change.
		/// <remarks>
		/// Note: Used only on desktop.
		/// </remarks>
		/// </summary>
		/// <param name="change">State change</param>
		/// <param name="eventType">Type for the interactive event.</param>
		protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType) {
			// Only wheel scroll events are handled. Any negative change gives a step of minus
			// m_dWheelChangeStep, and zero or positive gives plus the step, so the size of the
			// scroll amount is ignored.
			if (eventType == UserInteractiveDeviceEventType.WheelScrolled) {
				m_wheelState = (change < 0 ? -this.m_dWheelChangeStep : this.m_dWheelChangeStep);
				this.ApplyWheelChangeOnTarget();
			}
		}
		/// <summary>
		/// Applies device state change.
		/// Sub-classes may override this to define new target behaviour.
		/// <remarks>
		/// Note: Used only on desktop.
		/// </remarks>
		/// </summary>
		protected override void ApplyWheelChangeOnTarget() {

            // The wheel moves the target along the current mouse ray. The target's axis values are
            // turned into model coordinates, offset by the normalized ray direction times
            // m_wheelState, and scaled back to axis values.
            m_v3ScreenCoord.Normalize();

            Views.View3D.View3D owner = (this.m_owner as Views.View3D.View3D);

            // Returns before any axis is used when the owner or axis references are not usable.
            if (CheckIfInvalidRefAndComplain(owner) == true) return;

            float initX = m_XAxis.UnscaleCoordinate(this.m_pnTargetAxisValues.m_dX, owner.m_dimensions.m_dWidth);
            float initY = m_YAxis.UnscaleCoordinate(this.m_pnTargetAxisValues.m_dY, owner.m_dimensions.m_dHeight);
            float initZ = m_ZAxis.UnscaleCoordinate(this.m_pnTargetAxisValues.m_dZ, owner.m_dimensions.m_dDepth);

            // The ray is built from the last stored mouse position, not from the wheel event.
            SharpDX.Ray ray = owner.GetMouseRay(new SharpDX.Vector2(m_iMouseX, m_iMouseY));

            // This replaces the value stored during dragging with the current mouse ray direction.
            m_v3ScreenCoord = new SharpDX.Vector3(ray.Direction.X, ray.Direction.Y, ray.Direction.Z);
           
            m_v3ScreenCoord.Normalize();
            // Each component is the normalized direction times the step. With m_wheelState = -2
            // and direction (0, 0.6, 0.8), the increments are 0, -1.2 and -1.6 model units.
            float cInc = ((float)(m_v3ScreenCoord.X * this.m_wheelState));
            float iInc = ((float)(m_v3ScreenCoord.Y * this.m_wheelState));
            float yInc = ((float)(m_v3ScreenCoord.Z * this.m_wheelState));

            // The increments are added in model coordinates and then converted back, so one wheel
            // step is a fixed model-space distance whatever each axis range is.
            this.m_pnTargetAxisValues.m_dX = m_XAxis.ScaleCoordinate(initX + cInc, owner.m_dimensions.m_dWidth);
			this.m_pnTargetAxisValues.m_dY = m_YAxis.ScaleCoordinate(initY + iInc, owner.m_dimensions.m_dHeight);
			this.m_pnTargetAxisValues.m_dZ = m_ZAxis.ScaleCoordinate(initZ + yInc, owner.m_dimensions.m_dDepth);

			// Raises a change notification so the moved target is redrawn.
			this.Notify(this, this, 0u, "");
		}
		/// <summary>
		/// Switches the location coordinate system to screen coordinates after the user has moved the location.
		/// </summary>
		/// <param name="sweepPageIndex">The sweep page index.</param>
		protected override void AdjustLocationAxisValueByUser(int sweepPageIndex) {
			// The sweep page index is not used. Switching to screen coordinates keeps the label
			// where it was on screen, because GR_GetLocationEndPoint stored the projected position
			// in m_pnLocationScreenCoords while in axis-value mode.
			base.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
		}
		/// <summary>
		/// Reset of device state for next round.
		/// </summary>
		protected override void ResetWheelState() {
            // Clears the step so the next wheel event starts from zero.
            m_wheelState = 0.0;
		}
		/// <summary>
		/// Rebuilds the crosshair through the target as three line segments in model space. Each
		/// segment spans from an axis minimum to its maximum along one axis, with the other two
		/// coordinates fixed at the target.
		/// </summary>
		internal override void Create_AnnotationTargetCrosshairLines() {
			Views.View3D.View3D owner = (this.m_owner as Views.View3D.View3D);

            // Axis values are cast to float before conversion, so very large or very precise
            // values lose precision here.
            float initX = m_XAxis.UnscaleCoordinate((float)this.m_pnTargetAxisValues.m_dX, owner.m_dimensions.m_dWidth);
            float initY = m_YAxis.UnscaleCoordinate((float)this.m_pnTargetAxisValues.m_dY, owner.m_dimensions.m_dHeight);
            float initZ = m_ZAxis.UnscaleCoordinate((float)this.m_pnTargetAxisValues.m_dZ, owner.m_dimensions.m_dDepth);

            float minX = m_XAxis.UnscaleCoordinate((float)m_XAxis.Minimum, owner.m_dimensions.m_dWidth);
            float maxX = m_XAxis.UnscaleCoordinate((float)m_XAxis.Maximum, owner.m_dimensions.m_dWidth);

            float minY = m_YAxis.UnscaleCoordinate((float)m_YAxis.Minimum, owner.m_dimensions.m_dHeight);
            float maxY = m_YAxis.UnscaleCoordinate((float)m_YAxis.Maximum, owner.m_dimensions.m_dHeight);

            float minZ = m_ZAxis.UnscaleCoordinate((float)m_ZAxis.Minimum, owner.m_dimensions.m_dDepth);
            float maxZ = m_ZAxis.UnscaleCoordinate((float)m_ZAxis.Maximum, owner.m_dimensions.m_dDepth);


            // The six vertices form consecutive pairs, one pair for each of the X, Y and Z
            // crosshair lines.
            SharpDX.Vector3[] Vertices = new SharpDX.Vector3[] { 

                new SharpDX.Vector3(minX,	initY,	initZ),
                new SharpDX.Vector3(maxX,	initY,	initZ),

                new SharpDX.Vector3(initX,	minY,	initZ),	
                new SharpDX.Vector3(initX,	maxY,	initZ),

                new SharpDX.Vector3(initX,	initY,	minZ),	
                new SharpDX.Vector3(initX,	initY,	maxZ)	
		    };

            // Existing draw data is disposed before it is replaced, so the old render resources
            // are released.
            if (this.m_ddTargetCrosshairLines != null) DrawData.DisposeAndNull(ref this.m_ddTargetCrosshairLines);
            // Width, pattern, anti-aliasing and colour all come from the crosshair line style.
            this.m_ddTargetCrosshairLines = this.m_owner.m_rd.MakeLineDrawData3D(Vertices, true, (float)this.m_lineStyleTargetCrosshair.Width, LineOptimization.None, this.m_lineStyleTargetCrosshair.Pattern, this.m_lineStyleTargetCrosshair.PatternScale, this.m_lineStyleTargetCrosshair.AntiAliasing, this.m_lineStyleTargetCrosshair.m_rawstyleBeingMirrored, this.m_lineStyleTargetCrosshair.ColorCalc);
        }
		/// <summary>
		/// Gets annotation locations target start point.
		/// </summary>
		internal override PointFloat GR_GetTargetStartPoint(double recalcMinX, double recalcMaxX, int triangleListIndex = 0) {
			// In axis-value mode the target's model-space point is projected to a screen pixel
			// through the owner view.
			if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues) {
				// With no owner there is nothing to project, so the origin is returned.
				if (this.m_owner == null) return (new PointFloat(0f, 0f));
				Views.View3D.View3D owner = (this.m_owner as Views.View3D.View3D);

                float initX = m_XAxis.UnscaleCoordinate(this.m_pnTargetAxisValues.m_dX, owner.m_dimensions.m_dWidth);
                float initY = m_YAxis.UnscaleCoordinate(this.m_pnTargetAxisValues.m_dY, owner.m_dimensions.m_dHeight);
                float initZ = m_ZAxis.UnscaleCoordinate(this.m_pnTargetAxisValues.m_dZ, owner.m_dimensions.m_dDepth);

                SharpDX.Vector2 pntTargetFinal = owner.Project(new SharpDX.Vector3((float)initX, (float)initY, (float)initZ), false);

                // In screen-coordinate mode the stored target pixel is returned as it is.
                return (new PointFloat(pntTargetFinal.X, pntTargetFinal.Y));
			} else return (new PointFloat((float)this.m_targetScreenCoord.m_dX, (float)this.m_targetScreenCoord.m_dY));
		}

        /// <summary>
        /// Gets annotation locations target end point.
		/// </summary>
		internal override PointFloat GR_GetLocationEndPoint(double recalcMinX, double recalcMaxX, int triangleListIndex = 0) {
			// Resolves the location, where the label sits, to a screen point according to
			// m_locationCoordSystem. With no owner, the result is the origin.
			if (this.m_owner == null) return (new PointFloat(0f, 0f));
			PointFloat ptTargetTest = new PointFloat(0f, 0f);
			// In axis-value mode the location is projected from model space. If the owner is not a
			// View3DBase, the result stays (0, 0).
			if (m_locationCoordSystem == CoordinateSystem.AxisValues) {
				if (this.m_owner is Views.View3D.View3DBase) {
					Views.View3D.View3DBase owner = (this.m_owner as Views.View3D.View3DBase);

                    float initX = m_XAxis.UnscaleCoordinate(this.m_locationAxisValues.X, owner.m_dimensions.m_dWidth);
                    float initY = m_YAxis.UnscaleCoordinate(this.m_locationAxisValues.Y, owner.m_dimensions.m_dHeight);
                    float initZ = m_ZAxis.UnscaleCoordinate(this.m_locationAxisValues.Z, owner.m_dimensions.m_dDepth);

                    SharpDX.Vector2 pntTargetFinal = owner.Project(new SharpDX.Vector3(initX, initY, initZ), false);

					// Caches the projected pixel in m_pnLocationScreenCoords so a later switch to
					// screen coordinates keeps the same position.
					ptTargetTest.X = (float)(m_pnLocationScreenCoords.m_dX = pntTargetFinal.X);
					ptTargetTest.Y = (float)(m_pnLocationScreenCoords.m_dY = pntTargetFinal.Y);

                    return (new PointFloat(pntTargetFinal.X, pntTargetFinal.Y));
				}
			} else if (this.m_locationCoordSystem == CoordinateSystem.ScreenCoordinates) {
				// In screen-coordinate mode the stored pixel is used directly.
				ptTargetTest.X = (float)this.m_pnLocationScreenCoords.m_dX;
				ptTargetTest.Y = (float)this.m_pnLocationScreenCoords.m_dY;
			} else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget) {
				// In relative mode the location is the target's screen point plus an offset. For
				// example, a target at (100, 50) with offset (20, -10) gives (120, 40).
				ptTargetTest = this.GR_GetTargetStartPoint(-1, -1, 0);
				ptTargetTest.X += (float)this.m_pnLocationRelativeOffset.X;
				ptTargetTest.Y += (float)this.m_pnLocationRelativeOffset.Y;
			}
			// Any coordinate system not matched above also yields (0, 0).
			return ptTargetTest;
		}

		/// <summary>
		/// Reports the user-changed location to subscribers. A handler can set CancelRendering, and
		/// that value is written back through cancelRedraw to the caller.
		/// </summary>
		internal override void Notify_LocationCoordSystemBoundsChangedByUser(ref bool cancelRedraw) {
			// Without subscribers, cancelRedraw is left unchanged.
			if(this.LocationAxisValuesChangedByUser != null) {
                LocationAxisValuesChangedByUser3DEventArgs args = new LocationAxisValuesChangedByUser3DEventArgs();
				args.Annotation = this;
				args.CancelRendering = cancelRedraw;
                args.XValue = this.m_locationAxisValues.X;
                args.YValue = this.m_locationAxisValues.Y;
                args.ZValue = this.m_locationAxisValues.Z;
				this.LocationAxisValuesChangedByUser(this, args);
				cancelRedraw = args.CancelRendering;
			}
		}

        /// <summary>
        /// Crosshair draw data is released here before the base frees its own data.
        /// </summary>
        internal override void FreeDrawData(DrawDataFreeMode mode = DrawDataFreeMode.Automatic) {
			if (this.m_ddTargetCrosshairLines != null) {
				DrawData.DisposeAndNull(ref this.m_ddTargetCrosshairLines);
			}
			base.FreeDrawData(mode);
		}

		internal override void Notify(object sender, object source, uint modifyFlags, string propertyName) {
			// A change in the crosshair line style throws away the cached crosshair geometry so it
			// is rebuilt with the new style.
			if (sender == this.m_lineStyleTargetCrosshair) {
				DrawData.DisposeAndNull(ref this.m_ddTargetCrosshairLines);
			}
			// The notification is forwarded with this annotation as sender, whoever the original
			// sender was.
			base.Notify(this, source, modifyFlags, propertyName);
		}
		internal override bool AcceptObject(IChartNodeInt obj) {
			// When the base accepts the object, dirty flag 0 is set. If the flag array does not
			// exist yet, a new two-element array is allocated instead and left all false.
			bool ret=base.AcceptObject(obj);
			if (ret) {
				if (this.m_dirtyFlags != null) {
					m_dirtyFlags[0] = true;
				} else m_dirtyFlags = new bool[2];
			}
			// Runs whether or not the object was accepted, so the axis references follow the
			// current owner and bindings.
			this.UpdateAxesFromOwner();
			
			return ret;
		}
		#endregion

		#endregion
	}
}
