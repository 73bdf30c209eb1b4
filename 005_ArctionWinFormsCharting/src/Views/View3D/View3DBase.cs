/*
 * Holds the shared state and behaviour of a 3D chart view: the scene size, the camera, the lights
 * and the materials, plus mouse, wheel and key handling that moves the camera. Data values are
 * mapped into a box centred on the origin and sized by the view's dimensions. World points are
 * then projected to screen pixels through the camera's view-projection matrix, and rays are
 * unprojected back for picking and zoom-to-fit. A pan or zoom drag starts with CachePanZoomStart,
 * which snapshots the camera. Each later move is measured against that snapshot, and
 * ResetUserInteractiveDeviceActions ends the drag. Camera or dimension changes clear the draw-data
 * cache and mark axis sorting dirty in OnDirectPropertyChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using SharpDX;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.TypeConverters;
using Material = Arction.RenderingEngine.RenderingEngineBase.Material;

namespace Arction.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// 3D chart view.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3D view base class.")]
	public abstract class View3DBase : ViewBase
	{
		#region Consts

		/// <summary>
		/// Default scene size in world units, used by CreateDimensions. The lighting schemes and
		/// CreateDefaultLights also place lights at DimensionsY, whatever the current dimensions
		/// are.
		/// </summary>
		internal const double DimensionsX = 100;
		internal const double DimensionsY = 50;
		internal const double DimensionsZ = 100;

		#endregion

		#region Fields

		/// <summary>
		/// Scene box size. Every data-to-world conversion below maps each axis range onto [-size/2,
		/// +size/2] of the matching dimension.
		/// </summary>
		internal SizeDoubleXYZ m_dimensions;
		/// <summary>
		/// Camera that supplies m_vPosition, m_matView, m_matProjection and m_matViewProj to the
		/// projection, picking and zoom code.
		/// </summary>
		internal Camera3D m_camera;

		/// <summary>
		/// Number of lights the last predefined lighting scheme created: 2 for Default, 1 for
		/// DirectionalFromCamera, 3 for each Disco scheme, and 0 for any scheme not handled.
		/// </summary>
		[NonSerialized]
		internal int m_iDefaultLightsCount;

		//For data reload
		[NonSerialized]
		internal Arction.RenderingEngine.DrawData m_drawDataCache;

		/// <summary>
		/// Pointer pixel where the current pan/zoom started, or the last rotation move.
		/// CachePanZoomStart sets it. UserInteractiveDeviceMoved updates it only on the rotation
		/// path.
		/// </summary>
		[NonSerialized]
		internal PointInt m_deviceMoveLastPositionPx;

		/// <summary>
		/// Pan/zoom action in progress. None means no pan or zoom drag. Cleared by
		/// ResetUserInteractiveDeviceActions and after deserialization.
		/// </summary>
		[NonSerialized]
		internal UserInteractiveDeviceButtonAction3D m_panZoomAction;
		/// <summary>
		/// Action chosen at button press. Kept apart from m_panZoomAction, which the reset clears.
		/// </summary>
		[NonSerialized]
		internal UserInteractiveDeviceButtonAction3D m_panZoomActionOnMouseDown;

		/// <summary>
		/// Camera target at drag start. MoveCameraViaMouse adds the total drag delta to it, so the
		/// delta must be measured from the press point, not from the previous move.
		/// </summary>
		[NonSerialized]
		protected Vector3 m_vPanZoomStartCamTarget;
		[NonSerialized]
		protected Vector3 m_vPanZoomStartCamLocation;
		/// <summary>
		/// View and projection matrices frozen at drag start. Unprojecting both pan endpoints
		/// through the same matrices keeps the delta steady while the camera itself moves.
		/// </summary>
		[NonSerialized]
		internal Matrix m_matWorldOnPan;
		[NonSerialized]
		internal Matrix m_matProjectionOnPan;

		[NonSerialized]
		protected double m_dCamRotationXOnStart;
		[NonSerialized]
		protected double m_dCamRotationYOnStart;
		[NonSerialized]
		protected double m_dCamRotationZOnStart;

		/// <summary>
		/// True while a drag rotates the camera. It takes priority over pan/zoom in
		/// UserInteractiveDeviceMoved and blocks key actions in HandleKeyAction.
		/// </summary>
		[NonSerialized]
		internal bool m_bCameraRotationOnScreenMove;

		/// <summary>
		/// Current picking ray, passed to each interactive object in HandleDeviceMoveAction.
		/// </summary>
		[NonSerialized]
		internal Ray m_ray;

		[NonSerialized]
		internal Material m_matDefault;
		/// <summary>
		/// Material whose ambient and emissive colours are zero and whose diffuse and specular are
		/// opaque white. The constructor and OnDeserialized both build it the same way.
		/// </summary>
		[NonSerialized]
		internal Material m_matPicking;
		[NonSerialized]
		internal Material m_matWhite;

		/// <summary>
		/// Lights owned by this view. They are disposed when replaced through Lights, rebuilt by a
		/// lighting scheme, or disposed with the view.
		/// </summary>
		internal List<Light3D> m_listLights;

		/// <summary>
		/// Zoom and pan options of the concrete view. It may return null, in which case
		/// sensitivities default to 1.0 and zoom padding is empty.
		/// </summary>
		internal abstract ZoomPanOptions3DBase GetZoomOptions();

		/// <summary>
		/// Starts true, so axes are sorted on first use. Writing Sorting sets it and calls
		/// SortingDirty.
		/// </summary>
		[NonSerialized]
		private bool m_bAxisSorted = true;

		/// <summary>
		/// Starts true and is set again whenever the Lights list is replaced or the view is
		/// deserialized.
		/// </summary>
		[NonSerialized]
		internal bool m_bLightsChanged = true;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor with no owner chart.
		/// </summary>
		public View3DBase()
			: base()
		{
			// Both constructors share one initializer, so an owned and an ownerless view start in
			// the same state.
			InitializeConstructors();
		}

		/// <summary>
		/// Constructor with owner chart.
		/// </summary>
		/// <param name="owner">Owner</param>
		public View3DBase(LightningChart owner)
			: base(owner)
		{
			InitializeConstructors();
		}

		/// <summary>
		/// The order matters: dimensions must exist before the lighting scheme runs, because the
		/// Default scheme reads m_dimensions to place its directional light.
		/// </summary>
		private void InitializeConstructors()
		{
			// A default struct value zeroes every field before the picking colours are set.
			m_matPicking = default(Material);
			m_matPicking.m_ambientColor = ColorRD.FromArgb(0);
			m_matPicking.m_emissiveColor = ColorRD.FromArgb(0);
			m_matPicking.m_diffuseColor = ColorRD.FromArgb(255, 255, 255, 255);
			m_matPicking.m_specularColor = ColorRD.FromArgb(255, 255, 255, 255);
			m_matPicking.m_fSpecularPower = 1f;

			// m_matWhite starts at the struct default, so only its diffuse colour is non-zero.
			m_matWhite.m_diffuseColor = ColorRD.White;

			// Zero margins by default, so the scene uses the full view unless margins are set
			// later.
			Margins = new System.Windows.Forms.Padding(0);
			CreateDimensions();
			CreateCamera();
			CreateBorder();
			SetPredefinedLightingSchemeWithoutRefresh(LightingScheme.Default);
		}

		/// <summary>
		/// Disposes any existing border first, so calling this again replaces the border without
		/// leaking the old one.
		/// </summary>
		private void CreateBorder()
		{
			if (m_tbMarginBorder != null)
				m_tbMarginBorder.Dispose();

			m_tbMarginBorder = new ThinBorder(this, false);
		}

		#endregion

		/// <summary>
		/// Lets subclasses hook light-list changes. The base version forwards to the generic
		/// item-change handling.
		/// </summary>
		protected virtual void LightsListChanged(object sender, ListChangedEventArgs e)
		{
			ItemListChanged(sender, e);
		}

		protected virtual void CreateDimensions()
		{
			m_dimensions = new SizeDoubleXYZ(this, DimensionsX, DimensionsY, DimensionsZ);
		}

		/// <summary>
		/// Disposes any previous camera before creating a new one with the Default predefined
		/// values.
		/// </summary>
		protected virtual void CreateCamera()
		{
			if (m_camera != null)
				m_camera.Dispose();

			m_camera = new Camera3D(this);
			m_camera.SetPredefinedCameraValues(PredefinedCamera.Default);
		}

		#region IDisposable Pattern

		/// <summary>
		/// Release any unmanaged resources, set to null any managed resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only on an explicit Dispose. The references are cleared
			// on both paths.
			if (disposing)
			{
				if (m_dimensions != null)
					m_dimensions.Dispose();
				if (m_listLights != null)
					m_listLights.DisposeAndClearListOfDisposables();
				if (m_camera != null)
					m_camera.Dispose();
			}

			// Nulling the references keeps later calls from reaching disposed objects through this
			// view.
			m_dimensions = null;
			m_camera = null;
			m_listLights = null;

			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Assigning null recreates the default 100×50×100 box. Any assignment marks sorting dirty
		/// and asks for a view refresh.
		/// </summary>
		[Description("Dimensions (size) of the 3D chart view.")]
		public virtual SizeDoubleXYZ Dimensions
		{
			get { return m_dimensions; }
			set
			{
				xySetDimensions(value);

				OnDirectPropertyChange(this, this, LightningChart.ChangeFlagsRefreshViewRequired, "");
			}
		}

		/// <summary>
		/// Assigning null creates a fresh default camera. The change is announced with
		/// ChangeFlagsNone.
		/// </summary>
		[Description("Camera (point of view).")]
		public Camera3D Camera
		{
			get { return m_camera; }
			set
			{
				xySetCamera(value);
				OnDirectPropertyChange(this, this, LightningChart.ChangeFlagsNone, "");
			}
		}

		/// <summary>
		/// Replacing the list disposes every light in the old list unless the same list object is
		/// assigned again. Null becomes an empty list. New lights are re-parented to this view, and
		/// m_bLightsChanged is set.
		/// </summary>
		[Description("List of lights.")]
		public virtual List<Light3D> Lights
		{
			get
			{
				return m_listLights;
			}
			set
			{
				// Comparing references means reassigning the current list keeps its lights alive
				// and only re-parents them.
				if (m_listLights != null && m_listLights != value)
				{
					foreach (Light3D L in m_listLights)
						L.Dispose();
				}

				m_listLights = value;

				if (m_listLights != null)
				{
					foreach (Light3D L in m_listLights)
						L.ChartObjectChangedParent(this);
				}
				else
					m_listLights = new List<Light3D>();

				m_bLightsChanged = true;
				OnDirectPropertyChange(this, this, LightningChart.ChangeFlagsNone, "");
			}
		}

		/// <summary>
		/// Only a real change of value recomputes margins and asks for a view refresh. Assigning
		/// the same value still raises a change notification, with ChangeFlagsNone.
		/// </summary>
		[Description("Automatically size margins based on LegendBox position and size.")]
		[DefaultValue(false)]
		public bool AutoSizeMargins
		{
			get
			{
				return m_bAutoSizeMargins;
			}
			set
			{
				uint changeFlags = LightningChart.ChangeFlagsNone;
				if (value != m_bAutoSizeMargins)
				{
					m_bAutoSizeMargins = value;

					//call this after m_bAutoSizeMargins is set because information needed in the method
					HandleMarginsChanged();

					changeFlags = LightningChart.ChangeFlagsRefreshViewRequired;
				}

				OnDirectPropertyChange(this, this, changeFlags, "");
			}
		}

		/// <summary>
		/// Assigning null replaces the border with a new default ThinBorder through SetBorder.
		/// </summary>
		[Category("Chart")]
		[Description("Border")]
		public ThinBorder Border
		{
			get
			{
				return m_tbMarginBorder;
			}
			set
			{
				SetBorder(value);

				OnDirectPropertyChange(this, this, LightningChart.ChangeFlagsNone, "");
			}
		}

		/// <summary>
		/// Specifies if the axis need to be sorted.
		/// </summary>
		internal bool Sorting
		{
			// Setting the flag always calls SortingDirty, even when the value does not change, so
			// subclasses can react to every request.
			get { return m_bAxisSorted; }
			set
			{
				m_bAxisSorted = value;
				SortingDirty();
			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Sets m_dimensions as given, re-parents it, or makes a default box when given null. Then
		/// requests re-sorting, because axis order depends on the box.
		/// </summary>
		private void xySetDimensions(SizeDoubleXYZ sValue)
		{
			m_dimensions = sValue;

			if (m_dimensions != null)
				m_dimensions.ChartObjectChangedParent(this);
			else
				CreateDimensions();

			Sorting = true;
		}

		/// <summary>
		/// Disposes the old border only when a different object comes in, so reassigning the
		/// current border does not dispose it.
		/// </summary>
		internal void SetBorder(ThinBorder tbBorder)
		{
			//Clear previous only if not same ref
			if (m_tbMarginBorder != null && m_tbMarginBorder != tbBorder)
				m_tbMarginBorder.Dispose();

			m_tbMarginBorder = tbBorder;

			if (m_tbMarginBorder != null)
				m_tbMarginBorder.ChartObjectChangedParent(this);
			else
				CreateBorder();
		}

		/// <summary>
		/// Takes the camera as given and re-parents it, or builds a default one when given null.
		/// </summary>
		private void xySetCamera(Camera3D cValue)
		{
			m_camera = cValue;

			if (m_camera != null)
				m_camera.ChartObjectChangedParent(this);
			else
				CreateCamera();
		}

		/// <summary>
		/// Starts a rotation drag. Pixel angles are scaled to radians by RotationSensitivityFactor,
		/// and the flag routes later moves to rotation.
		/// </summary>
		internal void SetRotation(Double2 angles, uint pointerId)
		{
			if (m_camera != null)
				m_camera.SetTargetRotationPx(angles * RotationSensitivityFactor(), pointerId);

			m_bCameraRotationOnScreenMove = true;
		}

		protected virtual void SortingDirty()
		{
		}

		//set current width/height/aspect ratio into camera
		internal void UpdateCameraView()
		{
			// Runs only when the camera, the renderer and all three heights are positive, so no
			// ratio divides by zero. With no zoom options the padded rect has zero height, and the
			// camera is left unchanged.
			if (m_camera != null && m_rBaseClone != null && 0 < m_rBaseClone.ScreenHeight && 0f < m_rectView.Height && 0f < m_rectViewPadded.Height)
			{
				//three components of real aspect ratio
				float fDevice = 1f;
				if (m_rBaseClone != null && m_rBaseClone.ScreenHeight > 0)
					fDevice = (float)m_rBaseClone.ScreenWidth / m_rBaseClone.ScreenHeight;
				float fWindow = 1f;
				if (m_rectView.Height > 0f)
					fWindow = m_rectView.Width / m_rectView.Height;
				float fSource = 1f;
				if (m_rectViewPadded.Height > 0f)
					fSource = m_rectViewPadded.Width / m_rectViewPadded.Height;

				//write end result to the camera
				m_camera.SetRealAspectRatio(fDevice, fWindow, fSource);
			}
		}

		/// <summary>
		/// Returns whether wall is to be rendered in current context (camera attached to it)
		/// </summary>
		/// <param name="wall"></param>
		/// <returns></returns>
		internal bool WallVisible(WallBase wall)
		{
			// A wall counts as visible only when it exists, is enabled, and its face is not turned
			// away from the current camera position.
			return wall != null && m_camera != null && wall.m_bVisible && !wall.IsFacingAway(m_camera.m_vPosition);
		}

		/// <summary>
		/// The point must lie inside the full render surface, with edges inclusive. Margins are not
		/// excluded.
		/// </summary>
		protected override bool PositionOverGraph(CoordXY coord)
		{
			if (m_rLccBaseClone == null)
				return false;

			return 0.0 <= coord.X && coord.X <= m_rBaseClone.ScreenWidth && 0.0 <= coord.Y && coord.Y <= m_rBaseClone.ScreenHeight;
		}

		/// <summary>
		/// The base class gets the event first. The 3D zoom-to-fit runs only when the base did not
		/// ask for a redraw, the primary button was double-clicked, and the options select
		/// ZoomToDataAndLabelsArea.
		/// </summary>
		protected override bool DeviceButtonDoubleClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			if (chart == null)
				return false;

			bool bRedraw = base.DeviceButtonDoubleClicked(eventArguments, eventType, chart);
			if (!bRedraw)
			{
				if (eventArguments.MouseButton(UserInteractiveDeviceButton.Primary))
				{
					ZoomPanOptions3DBase zpo = GetZoomOptions();
					if (zpo != null)
					{
						if (zpo.LeftDoubleClickAction == DoubleClickAction3D.ZoomToDataAndLabelsArea)
						{
							ZoomToFit(ZoomArea3D.DataAndLabelsArea);
							bRedraw = true;
						}
					}
				}
			}

			return bRedraw;
		}

		/// <summary>
		/// The base handler always runs first. Rotation is checked before pan/zoom, so a rotation
		/// drag wins when both are active. The method returns true when the move was used for the
		/// camera or landed on the same pixel.
		/// </summary>
		protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);

			// The absolute pointer position in pixels is truncated to whole pixels for comparison
			// and caching.
			Double2 v = m_rBaseClone.m_v2MouseScreenPxAbsolute;
			int MouseX = (int)v.X;
			int MouseY = (int)v.Y;

			// A move event on the same pixel is reported as handled without doing anything.
			if (MoveOnSameCoordinate(MouseX, MouseY))
				return true;

			if (m_bCameraRotationOnScreenMove)
			{
				// Rotation is updated from the chart's absolute pointer position scaled to
				// radians, together with the pointer id, so each pointer keeps its own rotation.
				m_camera.UpdateTargetRotationPx(chart.m_v2MouseScreenPxAbsolute * RotationSensitivityFactor(), eventArguments.PointerId);

				//cache new position
				m_deviceMoveLastPositionPx.X = MouseX;
				m_deviceMoveLastPositionPx.Y = MouseY;

				return true;
			}
			else if (m_panZoomAction != UserInteractiveDeviceButtonAction3D.None)
			{
				// Marks the device as used by the camera before moving it.
				ToggleUserInteractiveDeviceMoveInUse(DeviceUseType.Camera);
				CameraPanAndZoom(MouseX, MouseY);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Turns the current pointer position into a camera change, measured against the press
		/// position and the matrices cached at drag start. Pan actions move the target, and zoom
		/// actions go to ZoomCameraViaMouse.
		/// </summary>
		internal void CameraPanAndZoom(int x, int y)
		{
			// The viewport used for unprojection is the render surface minus the margins. For
			// example, a width of 820 with 10 px margins on each side gives width 800 at left 10.
			float left = m_iMarginLeft;
			float top = m_iMarginTop;
			float width = m_rBaseClone.ScreenWidth - left - m_iMarginRight;
			float height = m_rBaseClone.ScreenHeight - top - m_iMarginBottom;

			if (m_camera.m_eProjection == ProjectionType.PerspectiveFixed || m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
			{
				// Both endpoints are unprojected at depth 0 through the drag-start
				// world×projection matrix, so they lie on the near plane in world space.
				Vector3 origStart = Vector3.Unproject(new Vector3(m_deviceMoveLastPositionPx.X, m_deviceMoveLastPositionPx.Y, 0), left, top, width, height, 0, 1, m_matWorldOnPan * m_matProjectionOnPan);
				Vector3 dest = Vector3.Unproject(new Vector3(x, y, 0), left, top, width, height, 0, 1, m_matWorldOnPan * m_matProjectionOnPan);

				if (m_panZoomAction == UserInteractiveDeviceButtonAction3D.Pan
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
				{
					// Start minus destination, so the target moves against the drag direction.
					Vector3 screenDelta = origStart - dest;

					MoveCameraViaMouse(screenDelta, x, y);
				}
				else if (m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomXY
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomYZ
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomXZ
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomX
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomY
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
				{
					ZoomCameraViaMouse(x, y);
				}
			}
			else if (m_camera.m_eProjection == ProjectionType.Perspective)
			{
				if (m_panZoomAction == UserInteractiveDeviceButtonAction3D.Pan
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
				{
					// Converts pixels to normalized device coordinates by hand, with y flipped.
					// For example, x = 600 with width 800 gives 2·600/800 − 1 = 0.5, and y = 150
					// with height 600 gives −2·150/600 + 1 = 0.5.
					float x0 = (2.0f * m_deviceMoveLastPositionPx.X) / width - 1;
					float y0 = (-2.0f * m_deviceMoveLastPositionPx.Y) / height + 1;

					Vector3 origStart = Vector3.Unproject(new Vector3(x0, y0, 0), m_deviceMoveLastPositionPx.X, m_deviceMoveLastPositionPx.Y, 1, 1, 0, 1, m_matWorldOnPan * m_matProjectionOnPan);

					float x2 = (2.0f * x) / width - 1;
					float y2 = (-2.0f * y) / height + 1;
					Vector3 dest = Vector3.Unproject(new Vector3(x2, y2, 0), x, y, 1, 1, 0, 1, m_matWorldOnPan * m_matProjectionOnPan);

					// In this projection the delta is destination minus start, scaled by the pan
					// sensitivity and halved.
					Vector3 screenDelta = (dest - origStart) * (float)GetPanSensitivity() / 2;

					MoveCameraViaMouse(screenDelta, x, y);
				}
				else if (m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomXY
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomYZ
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomXZ
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomX
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomY
					|| m_panZoomAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
				{
					ZoomCameraViaMouse(x, y);
				}
			}
			else
			{
				// Any other projection type throws a ChartException.
				throw new ChartException(this, MessageType.MissingImplementation, "This ProjectionType not implemented", true);
			}
		}

		private Vector3 GetMaxVector3(Vector3 v)
		{
			Vector3 ret;

			if (v.X > v.Y && v.X > v.Z)
				ret = Vector3.UnitX * v.X;
			else if (v.Y > v.X && v.Y > v.Z)
				ret = Vector3.UnitY * v.Y;
			else
				ret = Vector3.UnitZ * v.Z;

			return ret;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Key presses are ignored during a rotation drag. Only a press of Up (+1) or Down (−1)
		/// changes the selected annotation's target Z, and key releases do nothing.
		/// </summary>
		internal void HandleKeyAction(DeviceKey key, DeviceKeyState keyState, DeviceKeyModifiers modifiers)
		{
			if (m_bCameraRotationOnScreenMove)
				return;

			if (keyState == DeviceKeyState.Pressed)
			{
				if (key == DeviceKey.Up)
				{
					AdjustSelectedAnnotationTargetZ(1);
					return;
				}
				if (key == DeviceKey.Down)
					AdjustSelectedAnnotationTargetZ(-1);
			}
		}

		/// <summary>
		/// Change selected annotation z
		/// </summary>
		/// <param name="zChange"></param>
		protected void AdjustSelectedAnnotationTargetZ(int zChange)
		{
			// Runs only on a View3D whose interactive object is a 3D annotation. The annotation
			// must allow keyboard moves and be in the IdleOver or Selected state.
			if (m_interactIO != null && m_interactIO is Annotation3DBase && this is View3D)
			{
				var ann3D = m_interactIO as Annotation3DBase;
				if (ann3D.m_bEvenFromKeyboard)
				{
					if (ann3D.m_interactionState == UserInteractiveObject.InteractionState.IdleOver || ann3D.m_interactionState == UserInteractiveObject.InteractionState.Selected)
					{
						ann3D.AdjustSelectedAnnotationTargetZ(zChange);
						// Reports the change with the annotation as sender and source, so the
						// view's property-change path runs.
						OnDirectPropertyChange(ann3D, ann3D, LightningChart.ChangeFlagsNone, "");
					}
				}
			}
		}

		protected virtual void RaiseCameraViewChangedEvent()
		{
		}

		protected virtual void RaiseDimensionsChangedEvent()
		{
		}

		/// <summary>
		/// Hook a subclass can override to record that the device is in use. The base version does
		/// nothing.
		/// </summary>
		internal virtual void ToggleUserInteractiveDeviceMoveInUse(DeviceUseType useType = DeviceUseType.Camera)
		{
		}

		/// <summary>
		/// Converts 3D [x,y,z] value to world/graph coordinate.
		/// </summary>
		protected Vector3 Point3DToCoordW(double x, double y, double z, Axis3DBase xAxis, Axis3DBase yAxis, Axis3DBase zAxis)
		{
			Vector3 p = default(Vector3);
			double dX, dY, dZ;
			dX = 0.0;
			dY = 0.0;
			dZ = 0.0;
			if (xAxis.ScaleType == AxisScaleType.Linear)
			{
				// A zero-width axis range leaves the scale at 0, so every value maps to the near
				// edge, −size/2 (or +size/2 when reversed).
				if (xAxis.Maximum - xAxis.Minimum != 0.0)
				{
					dX = (double)m_dimensions.Width / (xAxis.Maximum - xAxis.Minimum);
				}

				if (xAxis.m_bReversed)
				{
					// Example: Width 100, axis 0..10, x = 2.5 gives dX = 10, so the normal result
					// is −50 + 25 = −25 and the reversed one is 50 − 25 = 25.
					p.X = (float)(m_dimensions.Width / 2.0 - (x - xAxis.Minimum) * dX);
				}
				else
				{
					p.X = (float)(-m_dimensions.Width / 2.0 + (x - xAxis.Minimum) * dX);
				}
			}
			else
			{
				p.X = xAxis.NumberToPosition(x, m_dimensions.Width);
			}

			if (yAxis.ScaleType == AxisScaleType.Linear)
			{
				if (yAxis.Maximum - yAxis.Minimum != 0.0)
				{
					dY = (double)m_dimensions.Height / (yAxis.Maximum - yAxis.Minimum);
				}

				if (yAxis.m_bReversed)
				{
					p.Y = (float)(m_dimensions.Height / 2.0 - (y - yAxis.Minimum) * dY);
				}
				else
				{
					p.Y = (float)(-m_dimensions.Height / 2.0 + (y - yAxis.Minimum) * dY);
				}
			}
			else
			{
				p.Y = yAxis.NumberToPosition(y, m_dimensions.Height);
			}

			if (zAxis.ScaleType == AxisScaleType.Linear)
			{
				if (zAxis.Maximum - zAxis.Minimum != 0.0)
				{
					dZ = (double)m_dimensions.Depth / (zAxis.Maximum - zAxis.Minimum);
				}

				if (zAxis.m_bReversed)
				{
					p.Z = (float)(m_dimensions.Depth / 2.0 - (z - zAxis.Minimum) * dZ);
				}
				else
				{
					p.Z = (float)(-m_dimensions.Depth / 2.0 + (z - zAxis.Minimum) * dZ);
				}
			}
			else
			{
				p.Z = zAxis.NumberToPosition(z, m_dimensions.Depth);
			}

			return p;
		}

		/// <summary>
		/// Converts an array of 3D coordinates [x,y,z].
		/// </summary>
		internal Vector3[] Point3DToCoordW(PointDouble3D[] p, Axis3DBase xAxis, Axis3DBase yAxis, Axis3DBase zAxis, int iArraySize)
		{
			int inputArraySize = p.Length;
			if (iArraySize < inputArraySize)
				inputArraySize = iArraySize;

			Vector3[] arr = new Vector3[inputArraySize];

			// Scale factors are computed once, outside the parallel loop. A zero range gives a
			// factor of 0, as in the single-point overload.
			double dX = 0.0;
			if (xAxis.Maximum - xAxis.Minimum != 0.0)
				dX = (double)m_dimensions.Width / (xAxis.Maximum - xAxis.Minimum);

			double dY = 0.0;
			if (yAxis.Maximum - yAxis.Minimum != 0.0)
				dY = (double)m_dimensions.Height / (yAxis.Maximum - yAxis.Minimum);

			double dZ = 0.0;
			if (zAxis.Maximum - zAxis.Minimum != 0.0)
				dZ = (double)m_dimensions.Depth / (zAxis.Maximum - zAxis.Minimum);

			// Each iteration writes only its own output slot and reads shared values only, so the
			// iterations do not depend on each other.
			Parallel.For(0, inputArraySize, ParallelHelper.Options, i =>
			{
				if (xAxis.ScaleType == AxisScaleType.Linear)
				{
					if (xAxis.m_bReversed)
						arr[i].X = (float)(m_dimensions.Width / 2.0 - (p[i].X - xAxis.Minimum) * dX);
					else
						arr[i].X = (float)(-m_dimensions.Width / 2.0 + (p[i].X - xAxis.Minimum) * dX);
				}
				else
				{
					arr[i].X = xAxis.NumberToPosition(p[i].X, m_dimensions.Width);
				}

				if (yAxis.ScaleType == AxisScaleType.Linear)
				{
					if (yAxis.m_bReversed)
						arr[i].Y = (float)(m_dimensions.Height / 2.0 - (p[i].Y - yAxis.Minimum) * dY);
					else
						arr[i].Y = (float)(-m_dimensions.Height / 2.0 + (p[i].Y - yAxis.Minimum) * dY);
				}
				else
				{
					arr[i].Y = yAxis.NumberToPosition(p[i].Y, m_dimensions.Height);
				}

				if (zAxis.ScaleType == AxisScaleType.Linear)
				{
					if (zAxis.m_bReversed)
						arr[i].Z = (float)(m_dimensions.Depth / 2.0 - (p[i].Z - zAxis.Minimum) * dZ);
					else
						arr[i].Z = (float)(-m_dimensions.Depth / 2.0 + (p[i].Z - zAxis.Minimum) * dZ);
				}
				else
				{
					arr[i].Z = zAxis.NumberToPosition(p[i].Z, m_dimensions.Depth);
				}
			}
			);

			return arr;
		}

		/// <summary>
		/// Maps a point-line series into world coordinates and records each output point's source
		/// index. With gaps, the gap points are removed and the array is shrunk. A closed line of
		/// at least 3 points gets one extra point equal to the first. Returns null for a null
		/// series or when no points were sampled.
		/// </summary>
		internal PointFloat3DWithIndex[] Point3DToCoordWAll(Series3D.PointLineSeries3D series)
		{
			//Converts an array of 3D coordinates [x,y,z].

			if (series == null)
				return null;

			var xAxis = series.m_xAxis;
			var yAxis = series.m_yAxis;
			var zAxis = series.m_zAxis;

			// Gap settings are read only when the series reports gaps. Otherwise every point is
			// converted.
			bool hasGaps = series.HasGaps();

			bool compareNaN = false;
			double gapValue = 0;
			if (hasGaps)
			{
				compareNaN = series.m_dataBreaking.m_bByNaN;
				gapValue = series.m_dataBreaking.m_dValue;
			}

			// Checked after reading the gap settings. A series with no sampled points yields null,
			// not an empty array.
			if (series.m_pointsCountSampled < 1)
				return null;

			double dX = 0.0;
			if (xAxis.Maximum - xAxis.Minimum != 0.0)
				dX = (double)m_dimensions.Width / (xAxis.Maximum - xAxis.Minimum);

			double dY = 0.0;
			if (yAxis.Maximum - yAxis.Minimum != 0.0)
				dY = (double)m_dimensions.Height / (yAxis.Maximum - yAxis.Minimum);

			double dZ = 0.0;
			if (zAxis.Maximum - zAxis.Minimum != 0.0)
				dZ = (double)m_dimensions.Depth / (zAxis.Maximum - zAxis.Minimum);

			int inputArraySize = series.m_pointsCountSampled;
			// Closing needs at least 3 points. For example, 5 sampled points with m_bClosedLine
			// give an array of 6, whose last slot repeats the first point.
			bool addFinalPoint = series.m_bClosedLine && 3 <= inputArraySize;

			int isFinalOpSum = addFinalPoint ? 1 : 0;

			var vArr = new PointFloat3DWithIndex[inputArraySize + isFinalOpSum];

			//WARN: calculate index because points might be skipped = mismatch colorbands range in euid!
			if (hasGaps)
			{
				// io is the next output slot. It advances only for non-gap points, so with 5
				// points where index 2 is a gap the output holds Index values 0, 1, 3, 4.
				int io = 0;
				for (int i = 0; i < inputArraySize; i++)
				{
					double tmpx = 0, tmpy = 0, tmpz = 0;
					switch (series.m_pointsType)
					{
						case PointsType3D.Points:
							// A missing or too-short source array leaves the coordinates at 0, and
							// they are then treated like any other read value.
							if (series.m_points != null && series.m_points.Length > i)
							{
								tmpx = series.m_points[i].X;
								tmpy = series.m_points[i].Y;
								tmpz = series.m_points[i].Z;
							}
							break;
						case PointsType3D.CompactPoints:
							if (series.m_pointsCompact != null && series.m_pointsCompact.Length > i)
							{
								tmpx = series.m_pointsCompact[i].X;
								tmpy = series.m_pointsCompact[i].Y;
								tmpz = series.m_pointsCompact[i].Z;
							}
							break;
						case PointsType3D.CompactPointsColor:
							if (series.m_pointsCompactColored != null && series.m_pointsCompactColored.Length > i)
							{
								tmpx = series.m_pointsCompactColored[i].X;
								tmpy = series.m_pointsCompactColored[i].Y;
								tmpz = series.m_pointsCompactColored[i].Z;
							}
							break;
					}

					// When breaking by NaN, a point is treated as a gap if any coordinate is
					// NaN. Otherwise a point is a gap if any coordinate
					// equals the gap value exactly. Gap points get no output slot, so io trails i.
					if ((compareNaN && (double.IsNaN(tmpx) || double.IsNaN(tmpy) || double.IsNaN(tmpz))) ||
						(!compareNaN && (tmpx == gapValue || tmpy == gapValue || tmpz == gapValue))
						)
					{
						//this point makes look like line break

						//Allow series to end prior actual last point
						if (0 < isFinalOpSum && (i == 0 || (i == inputArraySize - 1)))
						{
							//cancel end due to break
							isFinalOpSum = 0;
						}
					}
					else
					{
						if (xAxis.ScaleType == AxisScaleType.Linear)
						{
							if (xAxis.m_bReversed)
								vArr[io].X = (float)(m_dimensions.Width / 2.0 - (tmpx - xAxis.Minimum) * dX);
							else
								vArr[io].X = (float)(-m_dimensions.Width / 2.0 + (tmpx - xAxis.Minimum) * dX);
						}
						else
						{
							vArr[io].X = xAxis.NumberToPosition(tmpx, m_dimensions.Width);
						}

						if (yAxis.ScaleType == AxisScaleType.Linear)
						{
							if (yAxis.m_bReversed)
								vArr[io].Y = (float)(m_dimensions.Height / 2.0 - (tmpy - yAxis.Minimum) * dY);
							else
								vArr[io].Y = (float)(-m_dimensions.Height / 2.0 + (tmpy - yAxis.Minimum) * dY);
						}
						else
						{
							vArr[io].Y = yAxis.NumberToPosition(tmpy, m_dimensions.Height);
						}

						if (zAxis.ScaleType == AxisScaleType.Linear)
						{
							if (zAxis.m_bReversed)
								vArr[io].Z = (float)(m_dimensions.Depth / 2.0 - (tmpz - zAxis.Minimum) * dZ);
							else
								vArr[io].Z = (float)(-m_dimensions.Depth / 2.0 + (tmpz - zAxis.Minimum) * dZ);
						}
						else
						{
							vArr[io].Z = zAxis.NumberToPosition(tmpz, m_dimensions.Depth);
						}

						vArr[io].Index = i;

						io++;
					}
				}
				// With gaps, the closing point goes right after the last written point and copies
				// output slot 0. Its Index stays at the default 0.
				if (0 < isFinalOpSum)
				{
					//set last point to the first value of this series
					vArr[io].X = vArr[0].X;
					vArr[io].Y = vArr[0].Y;
					vArr[io].Z = vArr[0].Z;
					++io;
				}

				// Drops the slots left unused by gap points. For example, 6 slots with one gap and
				// a closing point leave io = 5, so the array is resized to 5.
				if (vArr.Length != io)
				{
					//Are breaks present? shrink
					Array.Resize(ref vArr, io);
				}

				return vArr;
			}

			{
				// Same per-point mapping as the gap path, but with output index equal to source
				// index, so each call touches only slot i.
				var ActivateParallel = new Action<int>(delegate(int i)
				{
					vArr[i].Index = i;

					double tmpx = 0, tmpy = 0, tmpz = 0;
					switch (series.m_pointsType)
					{
						case PointsType3D.Points:
							if (series.m_points != null && series.m_points.Length > i)
							{
								tmpx = series.m_points[i].X;
								tmpy = series.m_points[i].Y;
								tmpz = series.m_points[i].Z;
							}
							break;
						case PointsType3D.CompactPoints:
							if (series.m_pointsCompact != null && series.m_pointsCompact.Length > i)
							{
								tmpx = series.m_pointsCompact[i].X;
								tmpy = series.m_pointsCompact[i].Y;
								tmpz = series.m_pointsCompact[i].Z;
							}
							break;
						case PointsType3D.CompactPointsColor:
							if (series.m_pointsCompactColored != null && series.m_pointsCompactColored.Length > i)
							{
								tmpx = series.m_pointsCompactColored[i].X;
								tmpy = series.m_pointsCompactColored[i].Y;
								tmpz = series.m_pointsCompactColored[i].Z;
							}
							break;
					}

					if (xAxis.ScaleType == AxisScaleType.Linear)
					{
						if (xAxis.m_bReversed)
							vArr[i].X = (float)(m_dimensions.Width / 2.0 - (tmpx - xAxis.Minimum) * dX);
						else
							vArr[i].X = (float)(-m_dimensions.Width / 2.0 + (tmpx - xAxis.Minimum) * dX);
					}
					else
					{
						vArr[i].X = xAxis.NumberToPosition(tmpx, m_dimensions.Width);
					}

					if (yAxis.ScaleType == AxisScaleType.Linear)
					{
						if (yAxis.m_bReversed)
							vArr[i].Y = (float)(m_dimensions.Height / 2.0 - (tmpy - yAxis.Minimum) * dY);
						else
							vArr[i].Y = (float)(-m_dimensions.Height / 2.0 + (tmpy - yAxis.Minimum) * dY);
					}
					else
					{
						vArr[i].Y = yAxis.NumberToPosition(tmpy, m_dimensions.Height);
					}

					if (zAxis.ScaleType == AxisScaleType.Linear)
					{
						if (zAxis.m_bReversed)
							vArr[i].Z = (float)(m_dimensions.Depth / 2.0 - (tmpz - zAxis.Minimum) * dZ);
						else
							vArr[i].Z = (float)(-m_dimensions.Depth / 2.0 + (tmpz - zAxis.Minimum) * dZ);
					}
					else
					{
						vArr[i].Z = zAxis.NumberToPosition(tmpz, m_dimensions.Depth);
					}
				});
				// Parallel only above 100,000 points. Smaller series run in order, which avoids
				// scheduling overhead.
				if (100000 < inputArraySize)
				{
					Parallel.For(0, inputArraySize, ParallelHelper.Options, delegate(int i)
					{
						ActivateParallel(i);
					});
				}
				else
				{
					for (int i = 0; i < inputArraySize; i++)
						ActivateParallel(i);
				}
				// Without gaps the closing point is the extra final slot. Its Index stays at the
				// default 0.
				if (0 < isFinalOpSum)
				{
					//set last point to the first value of this series
					vArr[vArr.Length - 1].X = vArr[0].X;
					vArr[vArr.Length - 1].Y = vArr[0].Y;
					vArr[vArr.Length - 1].Z = vArr[0].Z;
				}
			}

			return vArr;
		}

		/// <summary>
		/// Returns "that much" away from a given 3D coordinate towards the camera.
		/// </summary>
		/// <param name="p">3D coordinate.</param>
		/// <param name="fDistance">Distance from 3D coordinate towards the camera.</param>
		internal Vector3 TranslateToWardsCamera(Vector3 p, float fDistance)
		{
			var toCamera = m_camera.m_vPosition - p;

			toCamera.Normalize();

			return p + toCamera * fDistance;
		}

		/// <summary>
		/// Same as the Vector3 overload, converting to and from PointFloat3D.
		/// </summary>
		internal PointFloat3D TranslateToWardsCamera(PointFloat3D p, float fDistance)
		{
			var toCamera = m_camera.m_vPosition - ExtensionsClass.ToVector3(p);

			toCamera.Normalize();

			return p + ExtensionsClass.ToPointFloat3D(toCamera * fDistance);
		}

		/// <summary>
		/// Returns "that much" away from a given 3D coordinates array towards the camera.
		/// </summary>
		/// <param name="p">3D coordinates.</param>
		/// <param name="fDistance">Distance from 3D coordinates towards the camera.</param>
		internal Vector3[] TranslateToWardsCamera(Vector3[] p, float fDistance)
		{
			int iArrCount = p.Length;
			var vArr = new Vector3[iArrCount];

			Vector3 toCamera;

			for (int i = 0; i < iArrCount; i++)
			{
				toCamera = m_camera.m_vPosition - p[i];

				toCamera.Normalize();

				vArr[i] = p[i] + toCamera * fDistance;
			}
			return vArr;
		}

		/// <summary>
		/// Returns world corner positions
		/// </summary>
		/// <returns></returns>
		internal RenderBox GetWCorners()
		{
			return new RenderBox()
			{
				vR1 = new Vector3((float)(-m_dimensions.Width / 2.0), (float)(m_dimensions.Height / 2.0), (float)(-m_dimensions.Depth / 2.0)),
				vR2 = new Vector3((float)(m_dimensions.Width / 2.0), (float)(m_dimensions.Height / 2.0), (float)(-m_dimensions.Depth / 2.0)),
				vR3 = new Vector3((float)(-m_dimensions.Width / 2.0), (float)(-m_dimensions.Height / 2.0), (float)(-m_dimensions.Depth / 2.0)),
				vR4 = new Vector3((float)(m_dimensions.Width / 2.0), -(float)(m_dimensions.Height / 2.0), (float)(-m_dimensions.Depth / 2.0)),
				vL1 = new Vector3((float)(-m_dimensions.Width / 2.0), (float)(m_dimensions.Height / 2.0), (float)(m_dimensions.Depth / 2.0)),
				vL2 = new Vector3((float)(m_dimensions.Width / 2.0), (float)(m_dimensions.Height / 2.0), (float)(m_dimensions.Depth / 2.0)),
				vL3 = new Vector3((float)(-m_dimensions.Width / 2.0), (float)(-m_dimensions.Height / 2.0), (float)(m_dimensions.Depth / 2.0)),
				vL4 = new Vector3((float)(m_dimensions.Width / 2.0), (float)(-m_dimensions.Height / 2.0), (float)(m_dimensions.Depth / 2.0))
			};
		}

		/// <summary>
		/// Gets where a 3d coordiante will be visible in viewport
		/// </summary>
		public PointInt Convert3DWorldCoordToScreenCoord(double x, double y, double z)
		{
			var pScreenPx = ConvertWorldCoordToScreenPx(new Vector3((float)x, (float)y, (float)z), true);

			return new PointInt(MathRoutines.RoundToInt(pScreenPx.X), MathRoutines.RoundToInt(pScreenPx.Y));
		}

		#endregion

		#region Calculations

		/// <summary>
		/// Converts world (graph/model space) Vector3 coordinate to pixel position in view (screen space).
		/// </summary>
		/// <param name="worldCoord">Coordinate that is to be converted.</param>
		internal Vector2 ConvertWorldCoordToScreenPx(Vector3 worldCoord, bool inPx = false)
		{
			float w = m_rBaseClone.ScreenWidth - m_iMarginLeft - m_iMarginRight;
			float h = m_rBaseClone.ScreenHeight - m_iMarginTop - m_iMarginBottom;
			float l = m_iMarginLeft;
			float t = m_iMarginTop;
			//to screen space
			Vector3 v = Vector3.TransformCoordinate(worldCoord, m_camera.m_matViewProj);

			float x = l + w / 2;
			float y = t + h / 2;

			var vScreenPx = new Vector2(x + w / 2 * v.X, y - v.Y * h / 2);

			// When inPx is set, both axes go through DpiHelper.PxToDip, matching the coordinate
			// space of pointer events.
			if (inPx)
			{
				//project back to mouse events coordinate system
				vScreenPx.X = DpiHelper.PxToDip(vScreenPx.X, true);
				vScreenPx.Y = DpiHelper.PxToDip(vScreenPx.Y, false);
			}

			return vScreenPx;
		}

		/// <summary>
		/// Converts world (graph/model space) Vector3 coordinate to pixel position in view (screen space).
		/// </summary>
		/// <param name="worldCoord">Coordinate that is to be converted.</param>
		internal Vector2 ConvertWorldCoordToScreenPxFast(Vector3 worldCoord, bool inPx = false)
		{
			Vector3 v;
			//to screen space
			Vector3.TransformCoordinate(ref worldCoord, ref m_camera.m_matViewProj, out v);

			float dw2 = m_rBaseClone.ScreenWidth / 2.0f;
			float dh2 = m_rBaseClone.ScreenHeight / 2.0f;

			var vScreenPx = new Vector2(dw2 + dw2 * v.X, dh2 - v.Y * dh2);

			if (inPx)
			{
				//project back to mouse events coordinate system
				vScreenPx.X = DpiHelper.PxToDip(vScreenPx.X, true);
				vScreenPx.Y = DpiHelper.PxToDip(vScreenPx.Y, false);
			}

			return vScreenPx;
		}

		#endregion

		#region Lights

		/// <summary>
		/// Disposes and removes every current light, then builds the lights of the chosen scheme. A
		/// scheme not listed here leaves the list empty. No refresh is requested.
		/// </summary>
		[Description("Set predefined lighting scheme without refresh.")]
		protected void SetPredefinedLightingSchemeWithoutRefresh(LightingScheme scheme)
		{
			if (m_listLights == null)
				m_listLights = new List<Light3D>();

			foreach (Light3D l in m_listLights)
				l.Dispose();
			m_listLights.Clear();

			// With no renderer yet, the call is treated as running on the render thread.
			bool isInSameThread = m_rBaseClone == null || m_rBaseClone.IsInSameThread;
			if (!isInSameThread && m_rBaseClone != null)
			{
				// Called from another thread: the external-update counter is raised under the
				// render lock while the lights are rebuilt, and lowered under the same lock at the
				// end.
				lock (m_rBaseClone.m_objRenderLock)
				{
					m_rBaseClone.m_iExternalUpdateCount++;
				}
			}

			if (scheme == LightingScheme.Default)
			{
				var light = new Light3D(this, isInSameThread);
				light.m_type = LightType.Directional;
				// With default dimensions of 100×50×100 this places the directional light at (−25,
				// 50, −200), aimed at the origin.
				light.m_location.SetValues(-m_dimensions.Width / 4, m_dimensions.Height, -m_dimensions.Depth * 2);
				light.m_target.SetValues(0, 0, 0);
				light.m_bEnabled = true;
				m_listLights.Add(light);

				var light2 = new Light3D(this, isInSameThread);
				light2.m_type = LightType.PointOfLight;

				// Uses the constant DimensionsY (50) rather than the current height, so this light
				// stays put when the dimensions change.
				light2.m_location.SetValues(0, DimensionsY, -60);
				light2.m_bLocationFromCamera = false;
				light2.m_bEnabled = true;
				light2.m_dAttn0 = 0.5;
				light2.m_dAttn1 = 0.001;
				light2.m_dAttn2 = 0.0003;
				m_listLights.Add(light2);
			}
			else if (scheme == LightingScheme.DarkPointOfLightAndDirectionalFromCamera)
			{
				var light = new Light3D(this, isInSameThread);
				light.m_type = LightType.Directional;
				light.m_location.SetValues(-m_dimensions.Width / 4, m_dimensions.Height, -m_dimensions.Depth * 2);
				light.m_target.SetValues(0, 0, 0);
				light.m_bEnabled = true;
				m_listLights.Add(light);

				var light2 = new Light3D(this, isInSameThread);
				light2.m_type = LightType.PointOfLight;

				light2.m_location.SetValues(0, DimensionsY, -60);
				// Ten times each of the light's default attenuation factors, whatever those
				// defaults are.
				light2.m_dAttn0 *= 10;
				light2.m_dAttn1 *= 10;
				light2.m_dAttn2 *= 10;
				light2.m_bLocationFromCamera = false;
				light2.m_bEnabled = true;
				m_listLights.Add(light2);
			}
			else if (scheme == LightingScheme.DirectionalFromCamera)
			{
				var light = new Light3D(this, isInSameThread);
				light.m_type = LightType.Directional;
				light.m_location.SetValues(-m_dimensions.Width / 4, m_dimensions.Height, -m_dimensions.Depth * 2);
				light.m_target.SetValues(0, 0, 0);
				light.m_diffuseColor = ColorRD.FromArgb(224, 224, 224);
				light.m_ambientColor = ColorRD.Black;
				light.m_bEnabled = true;
				m_listLights.Add(light);
			}
			else if (scheme == LightingScheme.DiscoCMY)
			{
				// All three coloured lights share these attenuation values. Specular colour copies
				// diffuse colour for each light.
				double dA0 = 0.01;
				double dA1 = 0.03;
				double dA2 = 0.0001;

				var light = new Light3D(this, isInSameThread);
				light.m_type = LightType.PointOfLight;
				light.m_location.SetValues(-30, DimensionsY, -30);
				light.m_bLocationFromCamera = false;
				light.m_bEnabled = true;

				light.m_diffuseColor = ColorRD.Cyan;
				light.m_specularColor = light.m_diffuseColor;

				light.m_dAttn0 = dA0;
				light.m_dAttn1 = dA1;
				light.m_dAttn2 = dA2;

				m_listLights.Add(light);

				var light2 = new Light3D(this, isInSameThread);
				light2.m_type = LightType.PointOfLight;
				light2.m_location.SetValues(30, DimensionsY, -30);
				light2.m_bLocationFromCamera = false;
				light2.m_bEnabled = true;

				light2.m_diffuseColor = ColorRD.Magenta;
				light2.m_specularColor = light2.m_diffuseColor;

				light2.m_dAttn0 = dA0;
				light2.m_dAttn1 = dA1;
				light2.m_dAttn2 = dA2;

				m_listLights.Add(light2);

				var light3 = new Light3D(this, isInSameThread);
				light3.m_type = LightType.PointOfLight;
				light3.m_location.SetValues(0, DimensionsY, 30);
				light3.m_bLocationFromCamera = false;
				light3.m_bEnabled = true;

				light3.m_diffuseColor = ColorRD.Yellow;
				light3.m_specularColor = light3.m_diffuseColor;

				light3.m_dAttn0 = dA0;
				light3.m_dAttn1 = dA1;
				light3.m_dAttn2 = dA2;

				m_listLights.Add(light3);
			}
			else if (scheme == LightingScheme.DiscoRGB)
			{
				double dA0 = 0.3;
				double dA1 = 0.005;
				double dA2 = 0.0001;

				var light = new Light3D(this, isInSameThread);
				light.m_type = LightType.PointOfLight;
				light.m_location.SetValues(-30, DimensionsY, -30);
				light.m_bLocationFromCamera = false;
				light.m_bEnabled = true;

				light.m_diffuseColor = ColorRD.Red;
				light.m_specularColor = light.m_diffuseColor;

				light.m_dAttn0 = dA0;
				light.m_dAttn1 = dA1;
				light.m_dAttn2 = dA2;

				m_listLights.Add(light);

				var light2 = new Light3D(this, isInSameThread);
				light2.m_type = LightType.PointOfLight;
				light2.m_location.SetValues(30, DimensionsY, -30);
				light2.m_bLocationFromCamera = false;
				light2.m_bEnabled = true;

				light2.m_diffuseColor = ColorRD.Green;
				light2.m_specularColor = light2.m_diffuseColor;

				light2.m_dAttn0 = dA0;
				light2.m_dAttn1 = dA1;
				light2.m_dAttn2 = dA2;

				m_listLights.Add(light2);

				var light3 = new Light3D(this, isInSameThread);
				light3.m_type = LightType.PointOfLight;
				light3.m_location.SetValues(0, DimensionsY, 30);
				light3.m_bLocationFromCamera = false;
				light3.m_bEnabled = true;

				light3.m_diffuseColor = ColorRD.Blue;
				light3.m_specularColor = light3.m_diffuseColor;

				light3.m_dAttn0 = dA0;
				light3.m_dAttn1 = dA1;
				light3.m_dAttn2 = dA2;

				m_listLights.Add(light3);
			}

			// Recorded after the scheme is built, so it counts exactly the lights this scheme
			// added.
			m_iDefaultLightsCount = m_listLights.Count;

			if (!isInSameThread && m_rBaseClone != null)
			{
				lock (m_rBaseClone.m_objRenderLock)
				{
					m_rBaseClone.m_iExternalUpdateCount--;
				}
			}
		}

		/// <summary>
		/// Public variant: after rebuilding, it nudges the renderer to redraw if one exists.
		/// </summary>
		public void SetPredefinedLightingScheme(LightingScheme scheme)
		{
			SetPredefinedLightingSchemeWithoutRefresh(scheme);

			if (m_rBaseClone == null)
				return;

			m_rBaseClone.NudgeRendererAndDoGUIUpdate();
		}

		/// <summary>
		/// Builds, without an owner view, the same two lights the Default scheme makes for default
		/// dimensions. The directional light is placed at (−25, 50, −200), and no target is set
		/// here.
		/// </summary>
		public static IEnumerable<Light3D> CreateDefaultLights()
		{
			var lights = new List<Light3D>(2);

			var light = new Light3D();
			light.m_type = LightType.Directional;
			light.m_location.m_dX = -25;
			light.m_location.m_dY = DimensionsY;
			light.m_location.m_dZ = -200;
			light.m_bEnabled = true;

			var light2 = new Light3D();
			light2.m_type = LightType.PointOfLight;
			light2.m_location.SetValues(0, DimensionsY, -60);
			light2.m_bLocationFromCamera = false;
			light2.m_bEnabled = true;
			light2.m_dAttn0 = 0.5;
			light2.m_dAttn1 = 0.001;
			light2.m_dAttn2 = 0.0003;

			lights.Add(light);
			lights.Add(light2);

			return lights;
		}

		#endregion

		#region UserInteractiveDevice

		#region WheelScrolled

		/// <summary>
		/// Called when the wheel of a pointing device(mouse) rotates.
		/// </summary>
		/// <param name="eventArguments">Device event arguments.</param>
		/// <param name="chart">Owner chart.</param>
		public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
		{
			if (m_rLccBaseClone == null)
				return false;

			bool bRedraw = false;

			bool isAllowZoom = false;
			double dZoomFactor = 1;
			if (this is View3D)
			{
				isAllowZoom = (this as View3D).m_zoomPanOptions.m_bAllowZoom;
				dZoomFactor = (this as View3D).m_zoomPanOptions.m_dZoomFactor;
			}
			else if (this is ViewPie3D.ViewPie3D)
			{
				isAllowZoom = (this as ViewPie3D.ViewPie3D).m_zoomPanOptions.m_bAllowZoom;
				dZoomFactor = (this as ViewPie3D.ViewPie3D).m_zoomPanOptions.m_dZoomFactor;
			}
			if (isAllowZoom)
			{
				ToggleUserInteractiveDeviceMoveInUse(DeviceUseType.Camera);

				// The wheel delta is truncated to int. Only its sign is used below.
				if (CameraMouseWheel(dZoomFactor, (int)eventArguments.Delta))
					bRedraw = true;
			}

			return bRedraw;
		}

		/// <summary>
		/// Legacy orthographic projection scales the scene. Every other projection changes the
		/// camera distance: a negative delta multiplies ViewDistance by the zoom factor and a
		/// positive one divides it. For example, 200 with factor 1.5 and a positive delta gives
		/// about 133.3.
		/// </summary>
		internal bool CameraMouseWheel(double dZoomFactor, int fDelta)
		{
			bool bCameraMoved = false;
			if (m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
				bCameraMoved = CameraMouseWheelOrtho(dZoomFactor, fDelta);
			else
			{
				if (fDelta < 0)
					m_camera.ViewDistance = m_camera.m_dViewDistance * dZoomFactor;
				else if (fDelta > 0)
					m_camera.ViewDistance = m_camera.m_dViewDistance / dZoomFactor;

				if (fDelta != 0)
					bCameraMoved = true;
			}

			return bCameraMoved;
		}

		/// <summary>
		/// Scales the scene rather than moving the camera: a positive delta multiplies width,
		/// height and depth by the factor, and a negative one divides them. On a View3D, the sizes
		/// of its 3D rectangles are scaled the same way and marked dirty. The camera-view event is
		/// raised even when delta is 0.
		/// </summary>
		private bool CameraMouseWheelOrtho(double dZoomFactor, int fDelta)
		{
			bool bCameraMoved = false;

			if (fDelta > 0)
			{
				if (this is View3D)
				{
					View3D scene3D = this as View3D;

					if (scene3D.m_listRectangles != null)
					{
						IList<Rectangle3D> lsBoxes = scene3D.m_listRectangles;

						foreach (var box in lsBoxes ?? new Rectangle3D[0])
						{
							box.m_size.SetValues(box.m_size.m_dWidth * dZoomFactor, box.m_size.m_dHeight * dZoomFactor);
							box.m_bDirty = true;
						}
					}
				}

				// Width and height are written to their fields directly, while Depth is assigned
				// through its property.
				m_dimensions.m_dWidth *= dZoomFactor;
				m_dimensions.m_dHeight *= dZoomFactor;
				m_dimensions.Depth *= dZoomFactor;
			}
			else if (fDelta < 0)
			{
				if (this is View3D)
				{
					View3D scene3D = this as View3D;

					if (scene3D.m_listRectangles != null)
					{
						IList<Rectangle3D> lsBoxes = scene3D.m_listRectangles;

						foreach (var box in lsBoxes ?? new Rectangle3D[0])
						{
							box.m_size.m_dWidth /= dZoomFactor;
							box.m_size.m_dHeight /= dZoomFactor;
							box.m_bDirty = true;
						}
					}
				}

				m_dimensions.m_dWidth /= dZoomFactor;
				m_dimensions.m_dHeight /= dZoomFactor;
				m_dimensions.Depth /= dZoomFactor;
			}

			RaiseCameraViewChangedEvent();

			if (fDelta != 0)
			{
				bCameraMoved = true;
			}

			return bCameraMoved;
		}

		#endregion

		/// <summary>
		/// Gets ray from camera to point in viewport.
		/// </summary>
		/// <param name="devicePosition"></param>
		/// <returns></returns>
		internal Ray GetRay(Vector2 devicePosition)
		{
			var vVP = m_rectView;

			Vector3 v0 = new Vector3(devicePosition.X, devicePosition.Y, 0f);
			Vector3 v1 = new Vector3(devicePosition.X, devicePosition.Y, 1f);

			Vector3 s0, s1;
			Vector3.Unproject(ref v0, vVP.Left, vVP.Top, vVP.Width, vVP.Height, 0f, 1f, ref m_camera.m_matViewProj, out s0);
			Vector3.Unproject(ref v1, vVP.Left, vVP.Top, vVP.Width, vVP.Height, 0f, 1f, ref m_camera.m_matViewProj, out s1);

			return new Ray(s0, s1 - s0);
		}

		#endregion

		#region ZoomToFit

		/// <summary>
		/// Zoom and center to the selected area.
		/// </summary>
		/// <param name="area">Area to zoom to.</param>
		public void ZoomToFit(ZoomArea3D area = ZoomArea3D.DataAndLabelsArea)
		{
			if (area == ZoomArea3D.DataAndLabelsArea)
			{
				ZoomToDataAndLabelsArea();
				return;
			}

			LCDebug.WriteWarning("ZoomToFit");
			ReportMessage(MessageSeverity.Warning, MessageType.MissingImplementation, "ZoomToFit", null, false, null, null);
		}

		/// <summary>
		/// Zoom and center to the data and labels area.
		/// </summary>
		private void ZoomToDataAndLabelsArea()
		{
			if (CheckIfInvalidRefAndComplain(m_camera))
				return;

			switch (m_camera.m_eProjection)
			{
				case ProjectionType.PerspectiveFixed:
				case ProjectionType.OrthographicLegacy:
					ZoomToDataAndLabelsAreaOrtho();
					return;
				case ProjectionType.Perspective:
					ZoomToDataAndLabelsAreaPerspective();
					return;
			}

			ReportMessage(MessageSeverity.Warning, MessageType.MissingImplementation, "ZoomToDataAndLabelsArea", null, false, null, null);
			LCDebug.WriteWarning("ZoomToDataAndLabelsArea");
		}

		/// <summary>
		/// Returns false with an empty array when the view supplies no fit points. Otherwise it
		/// gets one value per ray from MathRoutines.CoordinatesInMySpace.
		/// </summary>
		private bool TrySolveClosestPointsOnRayToRays(Vector3[] vRays, out float[] outputArray)
		{
			List<Vector3> pointsArr = GetZoomFitPoints();

			if (0 == pointsArr.Count)
			{
				outputArray = new float[0];
				return false;
			}

			//Solve closest points on ray to Axis3D
			outputArray = MathRoutines.CoordinatesInMySpace(vRays, pointsArr);

			return true;
		}

		/// <summary>
		/// Uses the camera's view-matrix columns as right, up and front. The fit points are
		/// measured along left, up, right and down, giving a width of left + right and a height of
		/// up + down. The target is centred on that box, and the camera is placed on the front axis
		/// at the distance that shows it.
		/// </summary>
		private void ZoomToDataAndLabelsAreaOrtho()
		{
			if (CheckIfInvalidRefAndComplain(m_camera))
				return;

			Matrix matView = m_camera.m_matView;
			Vector3 right = matView.Column1.GetVector3();
			Vector3 up = matView.Column2.GetVector3();
			Vector3 front = matView.Column3.GetVector3();

			Vector3[] vRays = new Vector3[] {
				-right,
				up,
				right,
				-up
			};

			Vector3 targetWorldPosition = m_camera.m_target.GetVect3();

			float[] result;
			bool isOK = TrySolveClosestPointsOnRayToRays(vRays, out result);
			if (!isOK)
			{
				ReportMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, "Unexpected error detected, cannot compute base rays.", null, false, null, null);
				return;
			}

			// Debug check that exactly one value came back per ray.
			LCDebug.AssertException_WriteIfDifferentNumber(result.Length, 4, "OrthoZoom bad number of rays to compute.");

			PointFloat pointMax = new PointFloat(result[0] + result[2], result[1] + result[3]);
			PointFloat pointAdjust = new PointFloat();
			var pad = GetZoomPadding();
			var f = pad.GetXAndY();
			// Zoom padding enlarges the fitted area by the ratio of view height to padded height.
			// For example, a view height of 600 and a padded height of 540 divide by 0.9, about
			// 1.111 times larger, and the growth is spread by the padding ratios.
			if (f.Y > 0 || f.X > 0)
			{
				PointFloat pointOriginal = pointMax;

				//Size absolute values
				pointMax /= ExtensionsClass.Height(m_rectViewPadded) / ExtensionsClass.Height(m_rectView);

				PointFloat marginLeftRight = new PointFloat((float)((f.X == 0) ? 0 : pad.Right / f.X), (float)((f.Y == 0) ? 0 : pad.Top / f.Y));
				pointAdjust = (pointMax - pointOriginal) * marginLeftRight;
			}

			// Offsets from the current target along right and up that move the centre of the
			// fitted box to the view centre.
			Vector3 targetOffset = right * (float)(result[2] - pointMax.X / 2 + pointAdjust.X);
			Vector3 heightOffset = up * (float)(result[1] - pointMax.Y / 2 + pointAdjust.Y);
			float desiredViewHeightFitAtFront = m_camera.OrthographicViewAreaToDistance(new SizeFloat(pointMax.X, pointMax.Y));
			Vector3 vNewTarget = targetOffset + heightOffset + ExtensionsClass.Calc(targetWorldPosition, front);
			Vector3 vNewPosition = vNewTarget + front * -desiredViewHeightFitAtFront;
			m_camera.SetRotationTargetPosition(vNewPosition, vNewTarget, Vector3.Zero);

			//Zoom
			if (m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
			{
				float detectedAspectRatio = ExtensionsClass.AspectRatio(m_rectView);
				PointFloat expectedOrthoViewInScreenCoords = new PointFloat(200, 200);

				MathRoutines.FixAspectRatio(ref expectedOrthoViewInScreenCoords, detectedAspectRatio);

				//Use both axis (X and Y) to calculate minimum needed zoom factor
				PointFloat zoomFactor = expectedOrthoViewInScreenCoords / pointMax;
				float dZoomLegacyFactor = Math.Min(zoomFactor.X, zoomFactor.Y);

				// A positive factor is applied as a positive wheel step, which multiplies the
				// dimensions. A factor of zero or below goes in as a negative step, which divides
				// them.
				if (dZoomLegacyFactor > 0)
				{
					CameraMouseWheelOrtho(dZoomLegacyFactor, 1);
				}
				else
				{
					CameraMouseWheelOrtho(dZoomLegacyFactor, -1);
				}
			}
		}

		/// <summary>
		/// Fits the data in a perspective view. Horizontal and vertical field-of-view angles are
		/// rebuilt from the projection matrix. The four directions of the frustum edges are
		/// measured against the fit points, and the camera is moved back along its view direction
		/// until both extents fit.
		/// </summary>
		private void ZoomToDataAndLabelsAreaPerspective()
		{
			if (CheckIfInvalidRefAndComplain(m_camera))
				return;

			// For a perspective matrix M11 = 1/tan(fov/2), so the angle is 2·atan(1/M11). For
			// example, M22 = 1 gives a vertical angle of 2·atan(1) = 90°.
			float xAngle = (float)(2.0 * Math.Atan((double)(1.0f / m_camera.m_matProjection.M11)));
			float yAngle = (float)(2.0 * Math.Atan((double)(1.0f / m_camera.m_matProjection.M22)));

			Vector3 vCameraDir = (Vector3)m_camera.m_matView.Column3;
			Vector3 vRom1 = (Vector3)m_camera.m_matView.Column2;
			Vector3 vRom2 = (Vector3)m_camera.m_matView.Column1;

			// Each quaternion turns the camera direction by half a field-of-view angle about one
			// view axis, which points it along a frustum edge.
			Quaternion up1 = Quaternion.RotationAxis(vRom1, (-xAngle) / 2.0f);
			Quaternion up2 = Quaternion.RotationAxis(vRom1, (xAngle) / 2.0f);
			Quaternion right1 = Quaternion.RotationAxis(vRom2, (-yAngle) / 2.0f);
			Quaternion right2 = Quaternion.RotationAxis(vRom2, (yAngle) / 2.0f);

			Vector3 v1 = Vector3.Cross((Vector3.Transform(vCameraDir, up1)).Normalized(), vRom1);
			Vector3 v2 = (Vector3.Transform(vCameraDir, up2)).Normalized();
			Vector3 v3 = Vector3.Cross(v2, -vRom1);

			Vector3 v33 = (Vector3.Transform(vCameraDir, right1)).Normalized();
			Vector3 v4 = Vector3.Cross(v33, vRom2);

			Vector3 v5 = Vector3.Cross((Vector3.Transform(vCameraDir, right2)).Normalized(), -vRom2);

			float[] fArr1;
			bool isok = TrySolveClosestPointsOnRayToRays(new Vector3[] { v1, v4, v3, v5 }, out fArr1);
			if (!isok)
			{
				ReportMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, "Cannot complete internal camera calculation; Axis3Ds detect calculation error.", null, false, null, null);
				return;
			}

			float leftCoord = fArr1[0];
			float topCoord = fArr1[1];
			float rightCoord = fArr1[2];
			float bottomCoord = fArr1[3];

			Vector3 v3TargetFinalCenter = m_camera.m_target.GetVect3();

			Vector3 pRight, pLeft, pTop, pBottom;
			var pad = GetZoomPadding();
			var f = pad.GetXAndY();
			// With zoom padding, each extreme point is pushed outward on screen by its padding
			// side and projected back onto its plane facing the camera.
			if (f.X > 0 || f.Y > 0)
			{
				pRight = IntersectScreenOffsetWithPlane(v3 * rightCoord, vCameraDir, new Vector2(pad.Right, 0f));
				pLeft = IntersectScreenOffsetWithPlane(v1 * leftCoord, vCameraDir, new Vector2(-pad.Left, 0f));
				pTop = IntersectScreenOffsetWithPlane(v4 * topCoord, vCameraDir, new Vector2(0f, -pad.Top));
				pBottom = IntersectScreenOffsetWithPlane(v5 * bottomCoord, vCameraDir, new Vector2(0f, pad.Bottom));
			}
			else
			{
				pRight = v3 * rightCoord;
				pLeft = v1 * leftCoord;
				pTop = v4 * topCoord;
				pBottom = v5 * bottomCoord;
			}

			float fHorizontal, fVertical;
			// Intersects the edge lines to find where the camera must stand so that the horizontal
			// extent, and separately the vertical extent, fills the view.
			Vector3 vHorizontal = MathRoutines.LineIntersection(-v2, pRight, v1, pLeft, out fHorizontal);
			Vector3 vVertical = MathRoutines.LineIntersection(-v33, pTop, v5, pBottom, out fVertical);

			Vector3 vShift, v3NewPosition;
			// The intersection with the larger squared length is kept, since it fits both
			// directions. The other result is used only to shift the camera sideways along the
			// remaining axis.
			if (vHorizontal.LengthSquared() > vVertical.LengthSquared())
			{
				vShift = Vector3.Dot(vVertical - vHorizontal, vRom1.Normalized()) * vRom1;
				v3NewPosition = vHorizontal + vShift;
			}
			else
			{
				vShift = Vector3.Dot(vHorizontal - vVertical, vRom2.Normalized()) * vRom2;
				v3NewPosition = vVertical + vShift;
			}

			float fTarget;
			// The new target comes from the line along the camera direction through the new
			// position and the line through the old target. Rotation is passed as zero.
			Vector3 v3NewTarget = MathRoutines.LineIntersection(vCameraDir, v3NewPosition, vCameraDir, v3TargetFinalCenter, out fTarget);

			m_camera.SetRotationTargetPosition(v3NewPosition, v3NewTarget, Vector3.Zero);
		}

		/// <summary>
		/// Moves a world point by a screen offset and projects it back to the plane through the point.
		/// </summary>
		private Vector3 IntersectScreenOffsetWithPlane(Vector3 point, Vector3 planeNormal, Vector2 offsetPx)
		{
			// The projection here uses pixels without DIP conversion, matching the coordinates
			// GetRay expects.
			Vector2 screenPos = ConvertWorldCoordToScreenPx(point, false) + offsetPx;
			Ray ray = GetRay(screenPos);
			Vector3 intersection;
			Plane plane = new Plane(point, planeNormal);
			ray.Intersects(ref plane, out intersection);
			return intersection;
		}

		#region Private

		/// <summary>
		/// Set new camera target.
		/// </summary>
		internal virtual void MoveCameraViaMouse(Vector3 v3Delta, int iX, int iY)
		{
			Vector3 vNewTarget = m_vPanZoomStartCamTarget + v3Delta;
			m_camera.m_target.m_dX = vNewTarget.X;
			m_camera.m_target.m_dY = vNewTarget.Y;
			m_camera.m_target.Z = vNewTarget.Z;
		}

		/// <summary>
		/// Zoom camera using mouse in X and Y directions.
		/// </summary>
		internal virtual void ZoomCameraViaMouse(int iX, int iY)
		{
		}

		#endregion

		#endregion

		/// <summary>
		/// Fields marked NonSerialized come back as defaults after deserialization, so the flags,
		/// drag state and materials are rebuilt here to match a freshly constructed view.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			m_bAxisSorted = true;
			m_bLightsChanged = true;

			m_deviceMoveLastPositionPx = default(PointInt);
			m_panZoomActionOnMouseDown = UserInteractiveDeviceButtonAction3D.None;
			m_panZoomAction = UserInteractiveDeviceButtonAction3D.None;

			m_matDefault = default(Material);
			m_matPicking = default(Material);
			m_matPicking.m_ambientColor = ColorRD.FromArgb(0);
			m_matPicking.m_emissiveColor = ColorRD.FromArgb(0);
			m_matPicking.m_diffuseColor = ColorRD.FromArgb(255, 255, 255, 255);
			m_matPicking.m_specularColor = ColorRD.FromArgb(255, 255, 255, 255);
			m_matPicking.m_fSpecularPower = 1f;

			m_matWhite = default(Material);
			m_matWhite.m_diffuseColor = ColorRD.White;
		}

		#region Interface

		/// <summary>
		/// Re-parents the lights, dimensions and camera to this view. The result is true if the
		/// base class or any child reports a change.
		/// </summary>
		internal override bool ChartObjectChangedParent(IChartNodeInt parent)
		{
			bool ret = base.ChartObjectChangedParent(parent);
			if (m_listLights != null)
			{
				foreach (Light3D L in m_listLights)
					ret |= L.ChartObjectChangedParent(this);
			}

			if (m_dimensions != null)
				ret |= m_dimensions.ChartObjectChangedParent(this);
			if (m_camera != null)
				ret |= m_camera.ChartObjectChangedParent(this);

			return ret;
		}

		/// <summary>
		/// Always forwards with this view as the sender. A Camera3D sender and a dimensions source
		/// each clear the draw-data cache, request re-sorting and raise their own event. Both can
		/// apply to one call.
		/// </summary>
		internal override void OnDirectPropertyChange(object sender, object source, uint changeFlags, string sPropertyName = "")
		{
			base.OnDirectPropertyChange(this, source, changeFlags, sPropertyName);
			if (sender is Camera3D)
			{
				m_drawDataCache = null;
				Sorting = true;//required only if dimensions or camera is changed

				//raise event
				RaiseCameraViewChangedEvent();
			}

			if (source == m_dimensions)
			{
				m_drawDataCache = null;
				Sorting = true;//required only if dimensions or camera is changed

				//raise event
				RaiseDimensionsChangedEvent();
			}
		}

		/// <summary>
		/// Snapshots the action, the press position, the camera target, the position and both
		/// matrices. CameraPanAndZoom and MoveCameraViaMouse measure every later move from these
		/// values.
		/// </summary>
		internal virtual void CachePanZoomStart(int x, int y, UserInteractiveDeviceButtonAction3D panZoomAction)
		{
			m_panZoomActionOnMouseDown = panZoomAction;
			m_panZoomAction = panZoomAction;
			m_deviceMoveLastPositionPx = new PointInt(x, y);

			// Copied into a new Vector3, so later target edits do not change the stored start
			// point.
			m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
			m_vPanZoomStartCamLocation = m_camera.m_vPosition;
			m_matWorldOnPan = m_camera.m_matView;
			m_matProjectionOnPan = m_camera.m_matProjection;
		}

		protected double GetRotationSensitivity()
		{
			ZoomPanOptions3DBase zoomOptions = GetZoomOptions();
			if (zoomOptions != null)
				return zoomOptions.m_dRotationSensitivity;

			return 1.0;
		}

		/// <summary>
		/// Converts pixels to radians so that dragging the full screen height turns 360° ×
		/// sensitivity. For example, a height of 600 gives 0.6° per pixel, about 0.01047 rad.
		/// Without a renderer a fixed factor is returned.
		/// </summary>
		private double RotationSensitivityFactor()
		{
			if (m_rBaseClone != null)
				return 360.0 / m_rBaseClone.ScreenHeight * GetRotationSensitivity() * Math.PI / 180.0;
			return 0.007853981633974483;
		}

		protected double GetPanSensitivity()
		{
			ZoomPanOptions3DBase zoomOptions = GetZoomOptions();
			if (zoomOptions != null)
				return zoomOptions.m_dPanSensitivity;

			return 1.0;
		}

		/// <summary>
		/// Hands the move to the matching 3D object type together with the current picking ray.
		/// Types not listed go to the base handler. The move counts as handled when the object is
		/// over, selected or being dragged, resized or rotated, or when the pointer is over it. The
		/// first object to handle it captures the device.
		/// </summary>
		internal virtual bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, UserInteractiveObject interactiveObject, DeviceMoveState moveState)
		{
			bool bHandled = false;
			if (interactiveObject is Axis3DBase)
				(interactiveObject as Axis3DBase).HandleDeviceMove(eventArguments, eventType, m_ray, moveState);
			else if (interactiveObject is WallBase)
				(interactiveObject as WallBase).HandleDeviceMove(eventArguments, eventType, m_ray, moveState);
			else if (interactiveObject is SeriesBase3D)
				(interactiveObject as SeriesBase3D).HandleDeviceMove(eventArguments, eventType, m_ray, moveState);
			else if (interactiveObject is MeshModel)
				(interactiveObject as MeshModel).HandleDeviceMove(eventArguments, eventType, m_ray, moveState);
			else if (interactiveObject is VolumeModel)
				(interactiveObject as VolumeModel).HandleDeviceMove(eventArguments, eventType, m_ray, moveState);
			else if (interactiveObject is Rectangle3D)
				(interactiveObject as Rectangle3D).HandleDeviceMove(eventArguments, eventType, m_ray, moveState);
			else if (interactiveObject is Polygon3D)
				(interactiveObject as Polygon3D).HandleDeviceMove(eventArguments, eventType, m_ray, moveState);
			else
				return base.HandleDeviceMoveAction(eventArguments, false, interactiveObject);

			var state = interactiveObject.m_interactionState;
			if (state == UserInteractiveObject.InteractionState.IdleOver
				|| state == UserInteractiveObject.InteractionState.Drag
				|| state == UserInteractiveObject.InteractionState.Resize
				|| state == UserInteractiveObject.InteractionState.Rotate
				|| state == UserInteractiveObject.InteractionState.Selecting
				|| state == UserInteractiveObject.InteractionState.ContextMenuSelecting
				|| state == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting
				|| state == UserInteractiveObject.InteractionState.Selected)
			{
				// Only drag, resize and rotate mark the object as moved by the user. Hover and
				// selection states do not.
				if (state == UserInteractiveObject.InteractionState.Drag
					|| state == UserInteractiveObject.InteractionState.Resize
					|| state == UserInteractiveObject.InteractionState.Rotate)
				{
					interactiveObject.m_bMovedByUser = true;
				}
				bHandled = true;
			}
			else if (interactiveObject.m_bPointerOver)
			{
				bHandled = true;
			}

			// An object already carrying the device keeps it. Only the first handler claims it.
			if (bHandled && m_deviceInteraction.m_objectWhoCarriesDevice == null)
				m_deviceInteraction.m_objectWhoCarriesDevice = interactiveObject;

			return bHandled;
		}

		/// <summary>
		/// Clears the pan/zoom action and the rotation flag, so IsUserInteractiveDeviceActionActive
		/// then returns false.
		/// </summary>
		internal override void ResetUserInteractiveDeviceActions()
		{
			base.ResetUserInteractiveDeviceActions();
			m_panZoomAction = UserInteractiveDeviceButtonAction3D.None;
			m_bCameraRotationOnScreenMove = false;
		}

		internal override bool IsUserInteractiveDeviceActionActive()
		{
			return m_panZoomAction != UserInteractiveDeviceButtonAction3D.None || m_bCameraRotationOnScreenMove;
		}

		/// <summary>
		/// Base views have no 3D series and return an empty list with capacity 10.
		/// </summary>
		internal virtual List<SeriesBase3D> GetSeries3D()
		{
			return new List<SeriesBase3D>(10);
		}

		/// <summary>
		/// Base views have no fit points, so both zoom-to-fit paths report that they cannot
		/// compute.
		/// </summary>
		internal virtual List<Vector3> GetZoomFitPoints()
		{
			return new List<Vector3>();
		}

		/// <summary>
		/// Rebuilds the padded view rectangle as margins plus zoom padding. For example, an 800×600
		/// view with 10 px margins and 20 px padding gives (30, 30, 740, 540). Without options it
		/// stays empty, with zero height.
		/// </summary>
		protected override void CalcMarginEffects()
		{
			base.CalcMarginEffects();
			m_rectViewPadded = default(RectangleRD);
			ZoomPanOptions3DBase zoomOptions = GetZoomOptions();
			if (zoomOptions != null)
			{
				System.Windows.Forms.Padding pad = zoomOptions.m_ppZoomPadding;
				m_rectViewPadded = new RectangleRD(
					(float)(m_margins.Left + pad.Left),
					(float)(m_margins.Top + pad.Top),
					(float)(m_viewSizePx.X - m_margins.Right - m_margins.Left - pad.Left - pad.Right),
					(float)(m_viewSizePx.Y - m_margins.Bottom - m_margins.Top - pad.Top - pad.Bottom));
			}
		}

		/// <summary>
		/// Returns empty padding when the view has no zoom options.
		/// </summary>
		protected override System.Windows.Forms.Padding GetZoomPadding()
		{
			ZoomPanOptions3DBase zoomOptions = GetZoomOptions();
			if (zoomOptions == null)
				return default(System.Windows.Forms.Padding);

			return zoomOptions.m_ppZoomPadding;
		}

		#endregion
	}
}
