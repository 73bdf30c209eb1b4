using System;
using System.ComponentModel;
using System.Linq;
using SharpDX;
using Arction.WinForms.Charting.Annotations;
using System.Drawing;
using Arction.WinForms.Charting.GUIEditors;
using Arction.WinForms.Charting.Extensions;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.ImplementationBase;
using System.Diagnostics;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.AxisSpecific;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Camera in 3D view.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Camera in 3D view.")]
    public class Camera3D : ChartNode
    {
        /// <summary>
        /// World to view space matrix.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_matView3D;

        /// <summary>
        /// User interface direction towards up on screen, ie. positive Y axis direction.
        /// </summary>
        [NonSerialized]
        SharpDX.Vector3 m_vectUIUp ;

        /// <summary>
        /// Camera location in 3D world coordinates.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Vector3 m_vectEyeLocation;

        /// <summary>
        /// A squared length of 0.5 corresponds to a length of about 0.71 for a unit-length column.
        /// </summary>
        [NonSerialized]
        static readonly float m_fClosenessThresholdForZeroSquared = 0.5f;

        /// <summary>
        /// Default orientation mode.
        /// </summary>
        const OrientationModes m_eDefaultOrientationMode = OrientationModes.ZXY_Extrinsic;

        /// <summary>
        /// Change type flag added to every change notification of the camera.
        /// </summary>
        const uint RefinementChangeFlag = 2097152u;

        /// <summary>
        /// View to projection space matrix.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_matProj3D;

        /// <summary>
        /// View to orthographic normalized space matrix.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_matOrthoProj3D;

        /// <summary>
        /// World to orthographic normalized space matrix.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_matWorldToOrtho;

        /// <summary>
        /// Flag to suspend view matrix updates while several angles are set.
        /// </summary>
        [NonSerialized]
        bool m_bSuspendUpdate;

        /// <summary>
        /// Aspect ratio X.
        /// </summary>
        [NonSerialized]
        float m_fAspectRatioX;
        /// <summary>
        /// Aspect ratio, width per 1 height.
        /// </summary>
        [NonSerialized]
        float m_fAspectRatioWidthPer1;
        /// <summary>
        /// Aspect ratio to height per 1.
        /// </summary>
        [NonSerialized]
        float m_fAspectRatioToHeightPer1;

        /// <summary>
        /// Combined view and projection matrix.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_matWVP3D;

        /// <summary>
        /// Flag if already warned about camera being problematic.
        /// </summary>
        [NonSerialized]
        bool m_bWarnedAboutProblematicCamera;

        /// <summary>
        /// Pointer location where rotating started.
        /// </summary>
        [NonSerialized]
        Double2 m_initialClickPoint;
        /// <summary>
        /// Last pointer location while rotating.
        /// </summary>
        [NonSerialized]
        Double2 m_lastMousePos;
        /// <summary>
        /// Used to check if context changed.
        /// </summary>
        [NonSerialized]
        uint m_lastContextID;

        /// <summary>
        /// Rotation around X axis, (Pitch, Elevation).
        /// </summary>
        internal double m_dRotationX ;
        /// <summary>
        /// Camera up direction - rotation around Z axis, (Roll, Bank).
        /// </summary>
        internal double m_dRotationZ ;
        /// <summary>
        /// Rotation around Y axis.
        /// </summary>
        internal double m_dRotationY ;

        /// <summary>
        /// These spans also give the default limits of ±720 degrees, that is, two full turns either
        /// way.
        /// </summary>
        const double MaxRotationXSpan = 720;
        const double MaxRotationZSpan = 720;
        const double MaxRotationYSpan = 720;

        /// <summary>
        /// Minimum of the rotation angle span.
        /// </summary>
        internal const double MinRotationXSpan = 0.1;
        /// <summary>
        /// Minimum of the rotation angle span.
        /// </summary>
        internal const double MinRotationZSpan = 0.1;
        /// <summary>
        /// Minimum of the rotation angle span.
        /// </summary>
        internal const double MinRotationYSpan = 0.1;

        /// <summary>
        /// Abritary, but large initial value. RotationXMinimum can't be greater than RotationXMaximum - value, where value is defined in MinRotationXSpan constant.
        /// </summary>
        internal double m_dRotationXMinimum = -MaxRotationXSpan;
        /// <summary>
        /// Abritary, but large initial value. RotationXMaximum can't be lesser than RotationXMinimum + value, where value is defined in MinRotationXSpan constant.
        /// </summary>
        internal double m_dRotationXMaximum = MaxRotationXSpan;

        /// <summary>
        /// Abritary, but large initial value. RotationZMinimum can't be greater than RotationZMaximum - value, where value is defined in MinRotationZSpan constant.
        /// </summary>
        internal double m_dRotationZMinimum = -MaxRotationZSpan;
        /// <summary>
        /// Abritary, but large initial value. RotationZMaximum can't be lesser than RotationZMinimum + value, where value is defined in MinRotationZSpan constant.
        /// </summary>
        internal double m_dRotationZMaximum = MaxRotationZSpan;

        /// <summary>
        /// Abritary, but large initial value. RotationYMinimum can't be greater than RotationYMaximum - value, where value is defined in MinRotationYSpan constant.
        /// </summary>
        internal double m_dRotationYMinimum = -MaxRotationYSpan;
        /// <summary>
        /// Abritary, but large initial value. RotationYMaximum can't be lesser than RotationYMinimum + value, where value is defined in MinRotationYSpan constant.
        /// </summary>
        internal double m_dRotationYMaximum = MaxRotationYSpan;

        /// <summary>
        /// 3D world coordinate. Camera is looking at this coordinate.
        /// </summary>
        internal PointDoubleXYZ m_target;

        /// <summary>
        /// Minimum view distance.
        /// </summary>
        internal double m_dMinViewDist = 50;
        /// <summary>
        /// View distance.
        /// </summary>
        internal double m_dViewDistance = 200;
        /// <summary>
        /// Type of field of view.
        /// </summary>
        internal ProjectionType m_eProjection = ProjectionType.Perspective;

        /// <summary>
        /// Type of orientation angle definition used in camera orientation.
        /// </summary>
        internal OrientationModes m_eOrientationMode = m_eDefaultOrientationMode;

        /// <summary>
        /// Field of view, that is, perspective angle.
        /// </summary>
        double m_dFovAngle = 45;

        /// <summary>
        /// Near clipping distance. From the point of view of the virtual camera, everything closer than this is clipped away.
        /// </summary>
        float m_fNearClipDist = 0.5f;

        /// <summary>
        /// Far clipping distance. From the point of view of the virtual camera, everything further away than this is clipped away.
        /// </summary>
        float m_fFarClipDist = 20000f;

        /// <summary>
        /// Additional axis or plane options and restrictions for rotating.
        /// </summary>
        internal UserInteractionRotateSnappingOptions m_SnapOptions;

        [NonSerialized]
        static readonly float m_flDefaultOrthoHeight = 200;

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner. This is usually one of the 3D view object.</param>
        public Camera3D(View3DBase owner): base(owner)
        {
            SetDefaults();
        }

        /// <summary>
        /// Constructor for default serialization.
        /// </summary>
        public Camera3D()
        {
            SetDefaults();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_target != null)
                    m_target.Dispose();
                if (m_SnapOptions != null)
                    m_SnapOptions.Dispose();
            }

            // The references are cleared even when called from a finalizer, when the owned objects
            // are not disposed here.
            m_target = null;
            m_SnapOptions = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up default.
        /// </summary>
        void SetDefaults()
        {
            // Matrices, aspect ratios and screen-up are reset first, and the target is created
            // next. UpdateViewMatrix reads the target, so it must exist before the view matrix is
            // built.
            ResetMatrices();

            CreateDefaultTarget();

            SetSnapOptions(null);

            UpdateViewMatrix();

            UpdateProjectionMatrix();
        }

        /// <summary>
        /// Initializes target object.
        /// </summary>
        void CreateDefaultTarget()
        {
			m_target = new PointDoubleXYZ(this, 0, 0, 0);
        }

        /// <summary>
        /// Set rotation angle around the X, Y, Z axes.
        /// </summary>
        /// <param name="X">X axis angle in degrees.</param>
        /// <param name="Y">Y axis angle in degrees.</param>
        /// <param name="Z">Z axis angle in degrees.</param>
        public void SetEulerAngles(double X, double Y, double Z)
        {
            // While the flag is set, UpdateViewMatrix returns at once, so setting X and Y does not
            // rebuild the view matrix. Z is set last, after the flag is cleared, so the single
            // rebuild sees all three new angles. Calling the setters in another order, or leaving
            // the flag set, would leave the matrix built from a mix of old and new angles.
            m_bSuspendUpdate = true;
            SetRotationX(X);
            SetRotationY(Y);
            m_bSuspendUpdate = false;
            
            SetRotationZ(Z);
        }

        /// <summary>
        /// Camera X angle / rotation around X axis. Also known as pitch or elevation.
        /// </summary>
        void SetRotationX(double value)
        {
            m_dRotationX = value;

            if (m_dRotationX > m_dRotationXMaximum)
                m_dRotationX = m_dRotationXMaximum;

            if (m_dRotationX < m_dRotationXMinimum)
                m_dRotationX = m_dRotationXMinimum;

            UpdateRotation();
        }
        /// <summary>
        /// Minimum allowed value to rotate X angle to. By default, unrestricted.
        /// </summary>
        void SetRotationXMinimum(double value)
        {
            m_dRotationXMinimum = value;
			// The minimum is kept at least MinRotationXSpan (0.1) below the maximum. The current
			// angle is then pulled up into range if needed.
			if (m_dRotationXMinimum > m_dRotationXMaximum - MinRotationXSpan)
				m_dRotationXMinimum = m_dRotationXMaximum - MinRotationXSpan;

			if (m_dRotationX < m_dRotationXMinimum)
            {
                m_dRotationX = m_dRotationXMinimum;
                UpdateRotation();
            }
        }
        /// <summary>
        /// Maximum allowed value to rotate X angle to. By default, unrestricted.
        /// </summary>
        void SetRotationXMaximum(double value)
        {
            m_dRotationXMaximum = value;
            // The maximum is kept at least MinRotationXSpan (0.1) above the minimum. The current
            // angle is then pulled down into range if needed.
            if (m_dRotationXMaximum < m_dRotationXMinimum + MinRotationXSpan)
                m_dRotationXMaximum = m_dRotationXMinimum + MinRotationXSpan;

            if (m_dRotationX > m_dRotationXMaximum)
            {
                m_dRotationX = m_dRotationXMaximum;
                UpdateRotation();
            }
        }

        /// <summary>
        /// Camera Z angle / rotation around Z axis. Known also as roll (aviation) or bank (motorcycling) angle.
        /// </summary>
        void SetRotationZ(double value)
        {
            m_dRotationZ = value;

            if (m_dRotationZ > m_dRotationZMaximum)
                m_dRotationZ = m_dRotationZMaximum;

            if (m_dRotationZ < m_dRotationZMinimum)
                m_dRotationZ = m_dRotationZMinimum;

            UpdateRotation();
        }
        /// <summary>
        /// Minimum allowed value to rotate Z angle to. By default, unrestricted.
        /// </summary>
        void SetRotationZMinimum(double value)
        {
            m_dRotationZMinimum = value;
			if (m_dRotationZMinimum > m_dRotationZMaximum - MinRotationZSpan)
				m_dRotationZMinimum = m_dRotationZMaximum - MinRotationZSpan;

			if (m_dRotationZ < m_dRotationZMinimum)
            {
                m_dRotationZ = m_dRotationZMinimum;
                UpdateRotation();
            }
        }
        /// <summary>
        /// Maximum allowed value to rotate Z angle to. By default, unrestricted.
        /// </summary>
        void SetRotationZMaximum(double value)
        {
            m_dRotationZMaximum = value;
            if (m_dRotationZMaximum < m_dRotationZMinimum + MinRotationZSpan)
                m_dRotationZMaximum = m_dRotationZMinimum + MinRotationZSpan;

            if (m_dRotationZ > m_dRotationZMaximum)
            {
                m_dRotationZ = m_dRotationZMaximum;
                UpdateRotation();
            }
        }

        /// <summary>
        /// Camera Y angle / rotation around Y axis.
        /// </summary>
        void SetRotationY(double value)
        {
            m_dRotationY = value;

            if (m_dRotationY > m_dRotationYMaximum)
                m_dRotationY = m_dRotationYMaximum;

            if (m_dRotationY < m_dRotationYMinimum)
                m_dRotationY = m_dRotationYMinimum;

            UpdateRotation();
        }
        /// <summary>
        /// Minimum allowed value to rotate Y angle to. By default, unrestricted.
        /// </summary>
        void SetRotationYMinimum(double value)
        {
            m_dRotationYMinimum = value;
			if (m_dRotationYMinimum > m_dRotationYMaximum - MinRotationYSpan)
				m_dRotationYMinimum = m_dRotationYMaximum - MinRotationYSpan;

			if (m_dRotationY < m_dRotationYMinimum)
            {
                m_dRotationY = m_dRotationYMinimum;
                UpdateRotation();
            }
        }
        /// <summary>
        /// Maximum allowed value to rotate Y angle to. By default, unrestricted.
        /// </summary>
        void SetRotationYMaximum(double value)
        {
            m_dRotationYMaximum = value;
            if (m_dRotationYMaximum < m_dRotationYMinimum + MinRotationYSpan)
                m_dRotationYMaximum = m_dRotationYMinimum + MinRotationYSpan;

            if (m_dRotationY > m_dRotationYMaximum)
            {
                m_dRotationY = m_dRotationYMaximum;
                UpdateRotation();
            }
        }

        /// <summary>
        /// Target.
        /// </summary>
        void SetTarget(PointDoubleXYZ value)
        {
			// The previous target is disposed unless the same instance is set again.
			if (m_target != null && (object)m_target != (object)value)
				m_target.Dispose();

            m_target = value;

			if (value != null && (double.IsNaN(value.X) || double.IsNaN(value.Y) || double.IsNaN(value.Z)))
				throw new ArgumentException("Target can't be NaN.");

			// A null target is replaced by a new target at the origin, so m_target is never left
			// null after this call.
			if (m_target != null)
				m_target.ylogk(this);
			else
				CreateDefaultTarget();

			UpdateViewMatrix();
        }

        /// <summary>
        /// Additional axis or plane options and restrictions for rotating.
        /// </summary>
        void SetSnapOptions(UserInteractionRotateSnappingOptions value)
        {
            // The previous options are disposed unless the same instance is set again. Null is
            // replaced by a fresh default instance.
            if (m_SnapOptions != null && (object)m_SnapOptions != (object)value)
                m_SnapOptions.Dispose();

            m_SnapOptions = value;

            if (m_SnapOptions != null)
                m_SnapOptions.ylogk(this);
            else
                m_SnapOptions = new UserInteractionRotateSnappingOptions();        
        }

        /// <summary>
        /// Sets projection.
        /// </summary>
        void SetProjection(ProjectionType value)
        {
            m_eProjection = value;
            UpdateProjectionMatrix();
            xvryd(this, this, 0, "");
        }

        /// <summary>
        /// Sets minimum view distance. The view distance is raised to it if lesser.
        /// </summary>
        void SetMinimumViewDistance(double value)
        {
            // When the new minimum exceeds the current distance, the distance is raised through
            // the ViewDistance property, which does the notification. The return avoids notifying
            // twice.
            m_dMinViewDist = value;
            if (m_dMinViewDist > m_dViewDistance)
            {
                ViewDistance = m_dMinViewDist;
                return;
            }
        
            xvryd(this, this, 0, "");
        }
        /// <summary>
        /// Sets camera view distance. The view distance should be always greater than MinimumViewDistance.
        /// </summary>
        void SetViewDistance(double value)
        {
			// Distances below the minimum are raised to it with an information message. The upper
			// limit of 10000 is applied only by the ViewDistance property.
			if (value < m_dMinViewDist)
			{
                value = m_dMinViewDist;
				pmbuz(MessageSeverity.Information, MessageType.CameraPositioningFailed, "ViewDistance exeeds limits [{0}, {1}]. ViewDistance limited to {0}.", null, false, null, null);
			}

			m_dViewDistance = value;

			// Both matrices are rebuilt, because the eye location and the orthographic size depend
			// on the distance.
			UpdateMatrices();
            xvryd(this, this, 0, "");
		}

		/// <summary>
		/// Camera FOV. Field of view, ie. perspective angle.
		/// </summary>
		void SetFieldOfViewAngle(double value)
        {
            // The field of view is limited to 1..90 degrees. This keeps tan(fov/2) well above zero
            // and far from its pole.
            if (value < 1.0) value = 1.0;
            if (value > 90.0) value = 90.0;
            m_dFovAngle = value;
            UpdateProjectionMatrix();
            xvryd(this, this, 0, "");
        }
		#region Orientation mode change handling

		/// <summary>
		/// Changes orientation mode affecting euler angles.
		/// </summary>
		/// <param name="value"></param>
		internal void SetOrientationMode(OrientationModes value)
		{
			// Setting the same mode returns early without any notification.
			if (m_eOrientationMode == value)
				return;

			m_eOrientationMode = value;
            // The drag axis is derived differently per mode, so it is re-locked after the view
            // matrix is rebuilt, which the ZXY_Extrinsic drag axis is read from.
			UpdateViewMatrix();
            LockPointerDeviceHorizRotationAxis();

			xvryd(this, this, 0, "");
		}

        #endregion //Orientation mode change handling

        /// <summary>
        /// Sets the view matrix. Only for internal use. Use SetDirection, or SetCameraPosition, or other methods to indirectly affect view matrix.
        /// </summary>
        [Conditional("DEBUG_CAM_LOCATION")]
        internal void SetViewMatrix(object matrix)
        {
            var m = (SharpDX.Matrix)matrix;

            m_matView3D = m;
            // Only compiled into call sites when DEBUG_CAM_LOCATION is defined. The angles are not
            // updated to match the given matrix.
            m_matWVP3D = m_matView3D * m_matProj3D;

            xvryd(this, this, 0, "");
        }

        /// <summary>
        /// Sets prearranged camera orientation, distance, target and projection.
        /// </summary>
        public void SetPredefinedCamera(PredefinedCamera predefinedCamera)
        {
            ApplyPredefinedCamera(predefinedCamera);
            xvryd(this, this, 0, "");
        }

        #region Projection matrix stuff

        /// <summary>
        /// Informs that viewport aspect ratio has changed and that projection matrix need to be recalculated.
        /// </summary>
        internal void SetAspectRatio(float aspectRatioX, float aspectRatioWidthPer1, float aspectRatioToHeightPer1)
        {
            // Exact float comparison is used, so only a real change triggers the rebuild.
            if (aspectRatioX != m_fAspectRatioX ||
                aspectRatioWidthPer1 != m_fAspectRatioWidthPer1 ||
                aspectRatioToHeightPer1 != m_fAspectRatioToHeightPer1)
            {
                m_fAspectRatioX = aspectRatioX;
                m_fAspectRatioWidthPer1 = aspectRatioWidthPer1;
                m_fAspectRatioToHeightPer1 = aspectRatioToHeightPer1;
                UpdateMatrices();
            }
        }
        
        /// <summary>
        /// Sets prearranged camera orientation, distance, target and projection.
        /// </summary>
        internal void ApplyPredefinedCamera(PredefinedCamera value)
        {
            // Presets write the fields directly. They bypass the rotation limits, the minimum view
            // distance and the setters' notifications; SetPredefinedCamera sends one notification
            // after the whole preset is applied.
            m_eOrientationMode = m_eDefaultOrientationMode;
            switch (value)
            {
                case PredefinedCamera.TopOrthographicXZ:
                    m_dRotationX = 90; m_dRotationY = 0; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.TopOrthographicZX:
                    m_dRotationX = 90; m_dRotationY = 0; m_dRotationZ = 90; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.UnderOrthographicXZ:
                    m_dRotationX = -90; m_dRotationY = 0; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.UnderOrthographicZX:
                    m_dRotationX = -90; m_dRotationY = 0; m_dRotationZ = 90; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;  
                case PredefinedCamera.FrontOrthographic:
                    m_dRotationX = 0; m_dRotationY = 0; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.BackOrthographic:
                    m_dRotationX = 0; m_dRotationY = 180; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.LeftOrthographic:
                    m_dRotationX = 0; m_dRotationY = 90; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.RightOrthographic:
                    m_dRotationX = 0; m_dRotationY = 270; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.TopPerspectiveXZ:
                    m_dRotationX = 90; m_dRotationY = 0; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.TopPerspectiveZX:
                    m_dRotationX = 90; m_dRotationY = 0; m_dRotationZ = 90; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.UnderPerspectiveXZ:
                    m_dRotationX = -90; m_dRotationY = 0; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.UnderPerspectiveZX:
                    m_dRotationX = -90; m_dRotationY = 0; m_dRotationZ = 90; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.FrontPerspective:
                    m_dRotationX = 0; m_dRotationY = 0; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.BackPerspective:
                    m_dRotationX = 0; m_dRotationY = 180; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.LeftPerspective:
                    m_dRotationX = 0; m_dRotationY = 90; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.RightPerspective:
                    m_dRotationX = 0; m_dRotationY = 270; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                // The pie preset looks down more steeply, from farther away, with the target
                // lowered by 20.
                case PredefinedCamera.PiePerspective:
                    m_dRotationX = 60; m_dRotationY = 0; m_dRotationZ = 0; m_dViewDistance = 300;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = -20;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                default:
                    // Unlisted values fall back to a default oblique view.
                    m_dRotationX = 20; m_dRotationY = -25; m_dRotationZ = 0; m_dViewDistance = 180;
                    m_target.m_dX = 0; m_target.m_dZ = 0; m_target.m_dY = -10;
                    m_eProjection = ProjectionType.Perspective;
                    break;
            }

            // The projection is rebuilt before the view, so the final products use the preset's
            // projection. The drag axis is re-locked after the view matrix, which the
            // ZXY_Extrinsic drag axis is read from.
            UpdateProjectionMatrix();
            UpdateViewMatrix();
            LockPointerDeviceHorizRotationAxis();
        }
        /// <summary>
        /// Updates camera rotation caused by some change that affects angles.
        /// </summary>
        void UpdateRotation()
        {
            // The view matrix is rebuilt first, because the ZXY_Extrinsic drag axis is read from
            // it.
            UpdateViewMatrix();
            LockPointerDeviceHorizRotationAxis();

            xvryd(this, this, RefinementChangeFlag, "");
        }

      
        /// <summary>
        /// Locks the pointer device horizontal rotation axis to the current camera orientation.
        /// </summary>
        public void LockPointerDeviceHorizRotationAxis()
        {
            // The view matrix itself is read here. Its columns give the camera axes in world
            // space.
            SharpDX.Matrix camInverse = GetViewMatrix();
            switch (m_eOrientationMode)
            {
                case OrientationModes.XYZ_Mixed:
                    // XYZ_Mixed derives the drag axis from the Euler angles.
                    MathRoutines.sdazf(OrientationModes.XYZ_Mixed, new double[]{Extensions.Extensions.DegToRad(m_dRotationX), Extensions.Extensions.DegToRad(m_dRotationY), Extensions.Extensions.DegToRad(m_dRotationZ)}, out SharpDX.Vector3 orientation, out SharpDX.Vector3 horizAxisDirection);
                    m_vectUIUp = horizAxisDirection;
                    break;
                case OrientationModes.ZXY_Extrinsic:
                    // ZXY_Extrinsic derives the drag axis from the current view matrix up column.
                    SharpDX.Vector3 pointerDeviceRotationDirection = MathRoutines.sdaze(ExtensionsClass.xcxdw(camInverse.Column2));
                    m_vectUIUp = pointerDeviceRotationDirection;
                    break;
                default:
                    eexgs.vycgs("Unknown m_eOrientationMode");
                    break;
            }
        }
        #endregion //Projection matrix stuff
        SharpDX.Matrix GetViewMatrix()
        {
            return m_matView3D;
        }

        internal void BeginRotate(Double2 initialClickPoint, uint contextID)
        {
            eexgt.mbsxw("Clicked {0,F3}, {1,F3}.", new object[] { initialClickPoint.X, initialClickPoint.Y });
            m_lastMousePos = initialClickPoint;
            m_initialClickPoint = initialClickPoint;
            m_lastContextID = contextID;

            // The horizontal drag axis is flipped when it points more than 110 degrees away from
            // the camera up column. This keeps left/right drags intuitive with the camera upside
            // down. The flip lasts only until LockPointerDeviceHorizRotationAxis runs again, which
            // UpdateRotation does on every angle change.
            double angleToCameraUp = ExtensionsClass.xcxdx(GetUIUpDirection(), (SharpDX.Vector3)GetViewMatrix().Column2);
            //Invert up direction for easier mouse control if camera is upside down.
            if (angleToCameraUp > 110)
            {
                m_vectUIUp *= -1;
            }
        }

        internal void EndRotate()
        {

        }

        internal bool Rotate(Double2 currentSetDataAreaRenderedScreenLocation, uint contextID)
        {
            // A drag from a different context than the one that began rotating is ignored and
            // reported as success, so no problematic-camera handling follows.
            if (contextID != m_lastContextID)
            {
                return true;
            }

            //Shortcuts.
            SharpDX.Matrix camInverse = GetViewMatrix();

            //Calculate mouse offset amount.
            Double2 deltaMouse = currentSetDataAreaRenderedScreenLocation - m_lastMousePos;
            // The last position is stored before any early return below, so each call rotates by
            // the movement since the previous call only.
            m_lastMousePos = currentSetDataAreaRenderedScreenLocation;
            float deltaMouseX = (float)deltaMouse.X;
            float deltaMouseY = (float)deltaMouse.Y;

            //Up direction on screen.
            SharpDX.Vector3 upDir = GetUIUpDirection();

            //Camera axes.
            SharpDX.Vector3 rx = (SharpDX.Vector3)camInverse.Column1;
            // The view direction is scaled by the view distance before rotating. It is normalized
            // again after the transform, so only its direction is used.
            SharpDX.Vector3 rz = ExtensionsClass.xcxdw(camInverse.Column3) * (float)m_dViewDistance;
            SharpDX.Vector3 upDirCam = (SharpDX.Vector3)camInverse.Column2;

            //Rotation quaternions.
            SharpDX.Quaternion qRotationY = SharpDX.Quaternion.RotationAxis(rx, deltaMouseY);
            // The pointer deltas go straight into RotationAxis as radians, so the scale of the
            // caller's coordinates sets the rotation speed. The vertical delta turns around the
            // camera's horizontal axis, and the horizontal delta turns around the locked screen-up
            // axis.
            SharpDX.Quaternion qRotation = SharpDX.Quaternion.RotationAxis(upDir, deltaMouseX) * qRotationY;

            //Transform to rotated vectors.
            SharpDX.Vector3 vectViewDir = ExtensionsClass.xcxdu(SharpDX.Vector3.Transform(rz, qRotation));
            SharpDX.Vector3 newUpDirCam = SharpDX.Vector3.Transform(upDirCam, qRotation);

            switch (m_eOrientationMode)
            {
                case OrientationModes.XYZ_Mixed:
                    double upDirectionCamAngleToWorldUp = ExtensionsClass.xcxdx(newUpDirCam, upDir);
                    // In XYZ_Mixed mode, the up vector is snapped back to the locked screen-up
                    // axis and flipped when it is more than 90 degrees away. This keeps the
                    // rotation free of roll. If the snapped up becomes parallel to the view
                    // direction, no orientation can be built, and the drag is rejected.
                    newUpDirCam = upDir * (upDirectionCamAngleToWorldUp > 90 ? -1 : 1);
                    if (ExtensionsClass.xcxdz(newUpDirCam, vectViewDir))
                    {
                        WarnProblematicCamera("Can't allow view and up vectors to be equal, so up vector unchanged.");
                        return false;
                    }
                    break;
                case OrientationModes.ZXY_Extrinsic:
                    break;
                default:
                    throw new ChartException(this, MessageType.InvalidPropertySetting, "XYZ or ZXYExtrinsic only supported mouse orientation definitions.", true);
            }

            //Update camera.
            return SetDirection(vectViewDir, newUpDirCam);
        }

        [DebuggerStepThrough]
        SharpDX.Vector3 GetUIUpDirection()
        {
            return m_vectUIUp;
        }

        internal void SetLocation(SharpDX.Vector3 eyeCoordinate, SharpDX.Vector3 target, SharpDX.Vector3 up = default(SharpDX.Vector3))
        {
            //Value is set by user, so overrides system calculations.
            m_target.SetValues(target.X, target.Y, target.Z);
            // dir points from the eye to the target. Its length becomes the view distance.
            SharpDX.Vector3 dir = -(eyeCoordinate - target);
            float length = dir.Length();
            // If the eye is closer than the minimum distance, the eye is kept, and the target is
            // moved out along the same direction to exactly the minimum distance.
            if (length < m_dMinViewDist)
            {
				pmbuz(MessageSeverity.Information, MessageType.CameraPositioningFailed, String.Format("ViewDistance exeeds limits [{0}, {1}]. ViewDistance limited to {0}.", m_dMinViewDist, length), null, false, null, null);
                length = (float)m_dMinViewDist;

                target = eyeCoordinate + ExtensionsClass.xcxdu(dir) * length;
                m_target.SetValues(target.X, target.Y, target.Z);
            }
            // The view distance is assigned directly, so the 10000 limit of the ViewDistance
            // property does not apply here.
            m_dViewDistance = length;

            SetDirection(dir, up);
        }

        internal bool SetDirection(SharpDX.Vector3 direction, SharpDX.Vector3 up = default(SharpDX.Vector3))
        {
            // A zero up vector means "keep the current up". In the enum's default mode the locked
            // screen-up is used; otherwise the up column of the current view matrix is used.
            if (up.IsZero)
            {
                if (m_eOrientationMode == default(OrientationModes))
                    up = m_vectUIUp;
                else
                    up = ExtensionsClass.xcxdw(m_matView3D.Column2);
            }

            // The angles come back in radians in X, Y, Z order. They are clamped to the rotation
            // limits after conversion, so the resulting view may differ from the requested
            // direction.
            double[] rotationAngles = MathRoutines.sdazg(m_eOrientationMode, direction, up);
            m_dRotationX = Extensions.Extensions.RadToDeg(rotationAngles[0]);//X
            m_dRotationY = Extensions.Extensions.RadToDeg(rotationAngles[1]);//Y
            m_dRotationZ = Extensions.Extensions.RadToDeg(rotationAngles[2]);//Z
            if (m_dRotationX > m_dRotationXMaximum)
                m_dRotationX = m_dRotationXMaximum;

            if (m_dRotationX < m_dRotationXMinimum)
                m_dRotationX = m_dRotationXMinimum;

            if (m_dRotationY > m_dRotationYMaximum)
                m_dRotationY = m_dRotationYMaximum;

            if (m_dRotationY < m_dRotationYMinimum)
                m_dRotationY = m_dRotationYMinimum;

            if (m_dRotationZ > m_dRotationZMaximum)
                m_dRotationZ = m_dRotationZMaximum;

            if (m_dRotationZ < m_dRotationZMinimum)
                m_dRotationZ = m_dRotationZMinimum;

			bool updated = UpdateViewMatrix();

			// Orthographic sizing depends on the view distance, which SetLocation may have
			// changed. A perspective matrix does not depend on it.
			if (m_eProjection != ProjectionType.Perspective)
                UpdateProjectionMatrix();

            xvryd(this, this, 0, "");

            // The return value is false when the view matrix had to fall back to a substitute up
            // vector.
            return updated;
        }

        /// <summary>
        /// Updates camera location, view matrix and the matrices derived from it.
        /// </summary>
        bool UpdateViewMatrix()
        {
            // While updates are suspended, false is returned with no change. Callers see this the
            // same as a degenerate orientation.
            if (m_bSuspendUpdate) return false;
            bool rotateMouseSuccess = false;
            var yRad = Extensions.Extensions.DegToRad(m_dRotationY);
            var xRad = Extensions.Extensions.DegToRad(m_dRotationX);
            var zRad = Extensions.Extensions.DegToRad(m_dRotationZ);
            // The eye is placed at view distance behind the target, against the computed
            // direction. Target and angles together fully determine the location.
            SharpDX.Vector3 targetLocation = ExtensionsClass.xcxfm(m_target);

            //Get direction and up vectors.
            SharpDX.Vector3 cameraUpAxis, cameraDir;
            MathRoutines.sdazf(m_eOrientationMode, new double[]{xRad, yRad, zRad}, out cameraDir, out cameraUpAxis);
            SharpDX.Vector3 camDir = -cameraDir * (float)m_dViewDistance;

            //Calculate camera location.
            m_vectEyeLocation = camDir + targetLocation;

            SharpDX.Matrix view = SharpDX.Matrix.LookAtLH(m_vectEyeLocation, targetLocation, cameraUpAxis);

            //If direction and up vector are collinear, use a calculated up vector instead.
            if (view.Column2.LengthSquared() < m_fClosenessThresholdForZeroSquared || view.Column1.LengthSquared() < m_fClosenessThresholdForZeroSquared)
            {
                // The substitute up vector is the cross product of ±UnitZ and the view direction,
                // normalized. The sign flips once the Y angle, brought into the first full circle,
                // passes pi. For example, Y = 270° gives 4.71 rad > 3.14, so -UnitZ is used. This
                // keeps the substitute up from turning upside down on the far half of the Y
                // rotation.
                SharpDX.Vector3 newUp = ExtensionsClass.xcxdu(SharpDX.Vector3.Cross((MathRoutines.AngleRadInFirstFullCircle(yRad) > Math.PI ? -1 : 1) * SharpDX.Vector3.UnitZ, cameraDir));

                view = SharpDX.Matrix.LookAtLH(m_vectEyeLocation, targetLocation, newUp);

                WarnProblematicCamera("Camera normal aligned in same plane as view normal, using calculated direction axis instead.");
                rotateMouseSuccess = false;
            }
            else
            {
                // The warning flag is cleared once a valid matrix is built, so the next degenerate
                // orientation warns again.
                m_bWarnedAboutProblematicCamera = false;
                rotateMouseSuccess = true;
            }

            m_matView3D = view;

            //Group the two to avoid calculations in shaders.
            m_matWVP3D = m_matView3D * m_matProj3D;

            //World to orthographic space.
            m_matWorldToOrtho = m_matView3D * m_matOrthoProj3D;

            return rotateMouseSuccess;
        }

        void WarnProblematicCamera(string reasonLog)
        {
            // At most one warning is reported per run of degenerate orientations, and only when a
            // message receiver is attached.
            if (!m_bWarnedAboutProblematicCamera && qqfed != null)
            {
                string viewMode = m_eOrientationMode != default(OrientationModes) ? "[Mixed-XYZ]" : "";
                string parameters = String.Format("Orientation X {0} Y {1} Z {2} VM={3}. Reset because {4}", m_dRotationX, m_dRotationY, m_dRotationZ, viewMode, reasonLog);
                qqfed.khrnr(MessageSeverity.Warning, MessageType.ProblematicCameraOrientation, this, parameters, null, false, null);
                    
                m_bWarnedAboutProblematicCamera = true;
            }
        }

		#region Camera zooming in relation to orthographic view area
		/// <summary>Returns the size which the camera can see at given distance.</summary>
		/// <param name="distance">Must be in world coordinates.</param>
		/// <returns>Size, which the camera can see at given distance.</returns>
		public SizeFloat DistanceToOrthographicViewArea(double distance)
        {
            return ViewAreaAtDistance(distance, m_fAspectRatioWidthPer1, Extensions.Extensions.DegToRad(m_dFovAngle));
        }

		/// <summary>Returns the distance that is needed to fill the view with given view area (view area = (visible x axis range) x (visible y axis range)).
		/// </summary>
		/// <param name="ViewArea"></param>
		/// <returns>Distance in relation to the given 3D "view area"(visible x and y axis ranges).</returns>
		public float OrthographicViewAreaToDistance(SizeFloat ViewArea)
		{
            return OrthographicViewAreaToDistance(ViewArea, (double)m_fAspectRatioWidthPer1, Extensions.Extensions.DegToRad(m_dFovAngle));
        }

        /// <summary>Calculates camera x/y view size as "2 * ViewDistance * tan(vFieldOfViewInRad / 2)", widened by the aspect ratio.</summary>
        /// <param name="vViewDistance">View distance.</param>
        /// <param name="vAspectRatio1">Aspect ratio used.</param>
        /// <param name="vFieldOfViewInRad">FOV angle in RAD units.</param>
        /// <returns>Calculated x and y view size at given distance.</returns>
        internal static SizeFloat ViewAreaAtDistance(double vViewDistance, double vAspectRatio1, double vFieldOfViewInRad)
        {
            // Width of the view at the given distance is 2·d·tan(fov/2). The longer screen side is
            // then widened by the aspect ratio. Example: d = 200 and fov = 45° give tan(22.5°) ≈
            // 0.4142, so x = y ≈ 165.7. With aspect 2, x ≈ 331.4 and y stays 165.7. With aspect
            // 0.5, x stays 165.7 and y ≈ 331.4.
            double x = 2 * vViewDistance * Math.Tan(vFieldOfViewInRad / 2);
            double y = x;
            if (vAspectRatio1 < 1)
                y /= vAspectRatio1;
            else
                x *= vAspectRatio1;

            return new SizeFloat((float)x, (float)y);
        }

		/// <summary>Returns the distance that is needed to fill the view with given view area (view area = (visible x axis range) x (visible y axis range)) on orthographic camera.
		/// </summary>
		public static float OrthographicViewAreaToDistance(SizeFloat viewArea, double aspectRatio, double fov)
        {
            //Aspect ratio must be known to calculate view dims correctly.
            double area = viewArea.Width / viewArea.Height;
            // If the area is relatively taller than the viewport, the height limits the fit;
            // otherwise the width does. A zero height makes the ratio infinite or NaN, and the
            // result follows from that.
            double visibleAxisRange = (area < aspectRatio ? viewArea.Height : viewArea.Width);
            // The range is scaled down only when the limiting side is the one the aspect ratio
            // widened. In the other case that side already equals the base size.
            if ((area < aspectRatio) == (aspectRatio < 1))
            {
                visibleAxisRange *= aspectRatio < 1 ? aspectRatio : 1 / aspectRatio;
            }

            // This is the inverse of ViewAreaAtDistance. The constrained side of the view area is
            // brought back to the base side and divided by 2·tan(fov/2). Example: an area of 331.4
            // × 165.7 with aspect 2 gives a ratio of 2, so the width 331.4 is taken and halved to
            // 165.7. Then 165.7 / 2 / 0.4142 ≈ 200.
            return (float)(visibleAxisRange / 2 / Math.Tan(fov / 2));
        }
		#endregion //Camera zooming in relation to orthographic view area

		/// <summary>
		/// Updates projection matrices and the matrices derived from them.
		/// </summary>
		void UpdateProjectionMatrix()
        {
            // A zero width-per-height ratio would cause divisions by zero below. The update is
            // abandoned, and every matrix keeps its previous value.
            if (m_fAspectRatioWidthPer1 == 0)
            {
                eexgs.vycgs("AspectRatioIsWidthPer1 is zero and can't be. Projection matrix can't be calculated.");
                pmbuz(MessageSeverity.RecoverableError, MessageType.DrawingOfImageFailed, "AspectRatioIsWidthPer1 is 0, projection matrix calculation failed.", null, false, null, null);
                return;
            }

            if (m_eProjection == ProjectionType.Orthographic)
            {
                double vViewDistance = m_dViewDistance;
                float aspectRatio1 = m_fAspectRatioWidthPer1;
                SizeFloat orthoOverviewSize = ViewAreaAtDistance(vViewDistance, aspectRatio1, Extensions.Extensions.DegToRad(m_dFovAngle));

                // The orthographic box is sized to what the perspective camera would see at the
                // current view distance. Switching between the two projections therefore keeps the
                // visible area, and zooming by ViewDistance also works in orthographic mode.
                m_matProj3D = SharpDX.Matrix.OrthoLH(orthoOverviewSize.Width, orthoOverviewSize.Height, m_fNearClipDist, m_fFarClipDist);
            }
            else if (m_eProjection == ProjectionType.OrthographicLegacy)
            {
                // Legacy orthographic uses a fixed base height of 200 world units and ignores the
                // view distance and the field of view.
                if (m_fAspectRatioWidthPer1 < 1)
                    m_matProj3D = SharpDX.Matrix.OrthoLH(m_flDefaultOrthoHeight, m_flDefaultOrthoHeight / m_fAspectRatioWidthPer1, m_fNearClipDist, m_fFarClipDist);
                else
                    m_matProj3D = SharpDX.Matrix.OrthoLH(m_flDefaultOrthoHeight * m_fAspectRatioWidthPer1, m_flDefaultOrthoHeight, m_fNearClipDist, m_fFarClipDist);
            }
            else if (m_eProjection == ProjectionType.Perspective)
            {
                //Calculate the frustum based on FOV and keeping aspect ratio.
                float viewAngleInRad = (float)MathRoutines.DegreesAsRadians(m_dFovAngle);//Field of view angle.

                float flFrustumAxis1Scale, flFrustumAxis2Scale;
                // For a tall viewport (width per height below 1), the field of view is kept
                // horizontal and the vertical extent grows. Otherwise the field of view is kept
                // vertical and the horizontal extent grows. This mirrors ViewAreaAtDistance, so
                // the orthographic and perspective views cover the same area at the target.
                if (m_fAspectRatioWidthPer1 < 1f)
                {
                    flFrustumAxis1Scale = (float)(1 / Math.Tan(viewAngleInRad * 0.5));
                    flFrustumAxis2Scale = flFrustumAxis1Scale * m_fAspectRatioWidthPer1;
                }
                else
                {
                    flFrustumAxis2Scale = (float)(1 / Math.Tan(viewAngleInRad * 0.5));
                    flFrustumAxis1Scale = flFrustumAxis2Scale / m_fAspectRatioWidthPer1;
                }

                // These are the half-extents of the frustum at the near plane. They are derived
                // from the cotangent scales, so they shrink or grow together with m_fNearClipDist.
                float xScale = m_fNearClipDist / flFrustumAxis1Scale;
                float yScale = m_fNearClipDist / flFrustumAxis2Scale; 
                float left = -1f * xScale;
                // The call receives -yScale followed by +yScale, so the frustum is symmetric
                // around the view axis.
                float bottom = yScale; 
                float right = 1 * xScale;
                float top = -1f * yScale;

                //Off-center perspective projection.
                m_matProj3D = SharpDX.Matrix.PerspectiveOffCenterLH(left, right, top, bottom, m_fNearClipDist, m_fFarClipDist);
            }
            else
                throw new ChartException(this, MessageType.MissingImplementation, "Unknown projection type", true);

            //Combined view and projection matrix.
            m_matWVP3D = m_matView3D * m_matProj3D;

            //Calculate orthographic matrix. 200 is matrix calculation specific base value.
            float matrixCalcBase = m_flDefaultOrthoHeight;
            // The auxiliary orthographic matrix always uses the fixed base height of 200, whatever
            // projection is active. m_matWorldToOrtho therefore maps with a constant scale that
            // does not depend on distance.
            if (m_fAspectRatioWidthPer1 < 1)
                m_matOrthoProj3D = SharpDX.Matrix.OrthoLH(matrixCalcBase, matrixCalcBase / m_fAspectRatioWidthPer1, m_fNearClipDist, m_fFarClipDist);
            else
                m_matOrthoProj3D = SharpDX.Matrix.OrthoLH(matrixCalcBase * m_fAspectRatioWidthPer1, matrixCalcBase, m_fNearClipDist, m_fFarClipDist);

			m_matWorldToOrtho = m_matView3D * m_matOrthoProj3D;
		}

		/// <summary>
		/// Updates view and projection matrices and derivates.
		/// </summary>
		/// <returns>False if camera rotation failed at singularity point.</returns>
		internal bool UpdateMatrices()
        {
            // The view matrix is rebuilt before the projection, so the projection step forms its
            // products with the current view.
            bool success = UpdateViewMatrix();
            UpdateProjectionMatrix();
            return success;
        }

        /// <summary>
        /// Camera location in 3D world coordinate.
        /// </summary>
        /// <returns>3D world coordinate at the point of camera.</returns>
        public PointDouble3D GetLocationAs3DWorldCoord()
        {
            return new PointDouble3D(m_vectEyeLocation.X, m_vectEyeLocation.Y, m_vectEyeLocation.Z);
        }

        #region Serialization
        /// <summary>
        /// Handles the serialization completion event.
        /// </summary>
        /// <param name="context">The streaming context</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The matrices, aspect ratios and screen-up are not serialized. They are reset before
            // rebuilding, so the projection step does not meet a zero aspect ratio.
            ResetMatrices();
            UpdateViewMatrix();
            UpdateProjectionMatrix();
        }

        void ResetMatrices()
        {
            m_matView3D = new SharpDX.Matrix();
            m_matProj3D = new SharpDX.Matrix();
            m_matOrthoProj3D = new SharpDX.Matrix();
            m_matWorldToOrtho = new SharpDX.Matrix();
            m_vectUIUp = SharpDX.Vector3.UnitY;
            // A ratio of 1 is a neutral placeholder until SetAspectRatio supplies the viewport's
            // real ratio.
            m_fAspectRatioToHeightPer1 = m_fAspectRatioWidthPer1 = m_fAspectRatioX = 1;
        }
        #endregion Serialization

        internal override void xvryd(object sourceSerialized, object subSourceSerialized, uint changeType, string extraInfo)
        {
            // A change notification coming from the target itself rebuilds the view matrix, since
            // the eye location depends on the target.
            if (subSourceSerialized == (object)m_target)
                UpdateViewMatrix();
            // Every notification leaving the camera carries this flag, whatever type the caller
            // passed.
            changeType |= RefinementChangeFlag;
            base.xvryd(this, subSourceSerialized, changeType, extraInfo);
        }

        internal override bool ylogk(IChartNodeInt owner)
        {
            // The target is reattached to this camera as well, and success is true if either
            // attachment succeeded.
            bool success = base.ylogk(owner);
            if (m_target != null)
                success |= m_target.ylogk(this);
            return success;
        }

        public override string ToString()
        {
            return "";
        }

        #region Class extra options
        /// <summary>
        /// Sets near clipping distance. From the point of view of the virtual camera, everything closer than this is clipped away.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void SetNearClipDistance(float nearClipDist)
        {
            // The value is not checked. For example, a near distance of zero makes the perspective
            // frustum extents zero.
            m_fNearClipDist = nearClipDist;
            UpdateProjectionMatrix();
            base.xvryd(this, this, 0, null);
        }
        /// <summary>
        /// Gets near clipping distance. From the point of view of the virtual camera, everything closer than this is clipped away.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public float GetNearClipDistance()
        {
            return m_fNearClipDist;
        }

        /// <summary>
        /// Sets far clipping distance. From point of view of the virtual camera, 
        /// everything further away than this is clipped away.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void SetFarClipDistance(float farClipDist)
        {
            m_fFarClipDist = farClipDist;
            UpdateProjectionMatrix();
            base.xvryd(this, this, 0, null);
        }
        /// <summary>
        /// Gets far clipping distance. From point of view of the virtual camera, everything further away than this is clipped away.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public float GetFarClipDistance()
        {
            return m_fFarClipDist;
        }
        #endregion
        #region Public properties
        /// <summary>
        /// Camera X angle / rotation around X axis. Also known as pitch or elevation.
        /// </summary>
        [Description("Rotation around X axis, (Pitch, Elevation).")]
        [DefaultValue(0.0)]
        public double RotationX
        {
            get
            {
                return m_dRotationX;
            }
            set
            {
                SetRotationX(value);
            }
        }
        /// <summary>
        /// Minimum allowed value to rotate X angle to. By default, unrestricted.
        /// </summary>
        [Description("Minimum allowed value of RotationX property.")]
        [DefaultValue(-720.0)]
        public double RotationXMinimum
        {
            get
            {
                return m_dRotationXMinimum;
            }
            set
            {
                SetRotationXMinimum(value);
            }
        }
        /// <summary>
        /// Maximum allowed value to rotate X angle to. By default, unrestricted.
        /// </summary>
        [Description("Maximum allowed value of RotationX property.")]
        [DefaultValue(720.0)]
        public double RotationXMaximum
        {
            get
            {
                return m_dRotationXMaximum;
            }
            set
            {
                SetRotationXMaximum(value);
            }
        }
        /// <summary>
        /// Camera Z angle / rotation around Z axis. Known also as roll (aviation) or bank (motorcycling) angle.
        /// </summary>
        [Description("Camera up direction - rotation around Z axis, (Roll, Bank).")]
        [DefaultValue(0.0)]
        public double RotationZ
        {
            get
            {
                return m_dRotationZ;
            }
            set
            {
                SetRotationZ(value);
            }
        }

        /// <summary>
        /// Minimum allowed value to rotate Z angle to. By default, unrestricted.
        /// </summary>
        [Description("Minimum allowed value of RotationZ property.")]
        [DefaultValue(-720.0)]
        public double RotationZMinimum
        {
            get
            {
                return m_dRotationZMinimum;
            }
            set
            {
                SetRotationZMinimum(value);
            }
        }
        /// <summary>
        /// Maximum allowed value to rotate Z angle to. By default, unrestricted.
        /// </summary>
        [Description("Maximum allowed value of RotationZ property.")]
        [DefaultValue(720.0)]
        public double RotationZMaximum
        {
            get
            {
                return m_dRotationZMaximum;
            }
            set
            {
                SetRotationZMaximum(value);
            }
        }
        /// <summary>
        /// Camera Y angle / rotation around Y axis.
        /// </summary>
        [Description("Rotation around X axis, (Pitch, Elevation).")]
        [DefaultValue(0.0)]
        public double RotationY
        {
            get
            {
                return m_dRotationY;
            }
            set
            {
                SetRotationY(value);
            }
        }
        /// <summary>
        /// Minimum allowed value to rotate Y angle to. By default, unrestricted.
        /// </summary>
        [Description("Minimum allowed value of RotationY property.")]
        [DefaultValue(-720.0)]
        public double RotationYMinimum
        {
            get
            {
                return m_dRotationYMinimum;
            }
            set
            {
                SetRotationYMinimum(value);
            }
        }
        /// <summary>
        /// Maximum allowed value to rotate Y angle to. By default, unrestricted.
        /// </summary>
        [Description("Maximum allowed value of RotationY property.")]
        [DefaultValue(720.0)]
        public double RotationYMaximum
        {
            get
            {
                return m_dRotationYMaximum;
            }
            set
            {
                SetRotationYMaximum(value);
            }
        }
        /// <summary>
        /// Minimum view distance.
        /// </summary>
        [Description("Minimum view distance.")]
        [DefaultValue(50.0)]
        public double MinimumViewDistance
        {
            get { return m_dMinViewDist; }
            set
            {
                // A minimum below 1 is raised to 1.
                if (value < 1) value = 1;
                SetMinimumViewDistance(value);
            }
        }

        const double MaximumViewDistance = 10000.0;
        /// <summary>
        /// View distance.
        /// </summary>
        [Description("View distance.")]
        [DefaultValue(200.0)]
        public double ViewDistance
        {
            get { return m_dViewDistance; }
            set
            {
                // Values above 10000 are clamped here, before the minimum-distance check.
                if (value > MaximumViewDistance) value = MaximumViewDistance;
                SetViewDistance(value);
            }
        }
        /// <summary>
        /// Field of view, that is, perspective angle.
        /// </summary>
        [Description("Field of view, that is, perspective angle.")]
        [DefaultValue(45.0)]
        public double FieldOfViewAngle
        {
            get
            {
                return m_dFovAngle;
            }
            set
            {
                SetFieldOfViewAngle(value);
            }
        }
        /// <summary>
        /// Target 3D world coordinate. Camera is targeted towards this coordinate.
        /// </summary>
        [Description("Target 3D world coordinate. Camera is targeted towards this coordinate.")]
        public PointDoubleXYZ Target
        {
            get
            {
                return m_target;
            }
            set
            {
                SetTarget(value);
                // SetTarget only rebuilds the view matrix; the notification is sent here.
                xvryd(this, this, 0, "");
            }
        }
        /// <summary>
        /// Projection type.
        /// </summary>
        [Description("Gets or sets camera projection type.")]
        [DefaultValue(ProjectionType.Perspective)]
        public ProjectionType Projection
        {
            get { return m_eProjection; }
            set
            {
                SetProjection(value);
            }
        }
        /// <summary>
        /// Type of orientation angle definition used in camera orientation.
        /// </summary>
        [Description("Type of orientation angle definition used in camera orientation.")]
        [DefaultValue(m_eDefaultOrientationMode)]
        public OrientationModes OrientationMode
        {
            get { return m_eOrientationMode; }
            set
            {
                SetOrientationMode(value);
            }
        }
        #endregion
    }
}
