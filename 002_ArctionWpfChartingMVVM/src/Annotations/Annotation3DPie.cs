/*
 * Places a 3D annotation in a pie chart view and lets the user drag or wheel its target point. The
 * target is either a 3D point in axis values, projected to the screen through the owner view, or a
 * plain screen point. The label location is either absolute screen coordinates or an offset from
 * the target's screen position, chosen by a dependency property whose callback keeps this class's
 * and the base class's coordinate fields matched. Dragging snaps the target to a pie slice under
 * the mouse, or else moves it on a plane through the old target; the wheel pushes it along the
 * mouse ray.
 */
using System;
using System.Windows;
using System.ComponentModel;

using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.TypeConverters;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

using SharpDX;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
	/// <summary>
	/// Represents 3D annotation in 3DPie view.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Annotation for 3DPie view.")]
	public class Annotation3DPie : Annotation3DBase
	{
		#region public properties

		/// <summary>
		/// Gets owner view.
		/// </summary>
		[Browsable(false)]
		[Description("Gets owner view.")]
		public ViewPie3D OwnerView { get { return m_targetView as ViewPie3D; } }

		/// <summary>
		/// Gets or sets location coordinate system. This is a dependency property.
		/// </summary>
		[Description("Gets or sets location coordinate system. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(CoordinateSystem3DPie.ScreenCoordinates)]
		public CoordinateSystem3DPie LocationCoordinateSystem
		{
			// The effective value lives in the dependency property; the callback copies it into
			// m_locationCoordSystem, which the screen-coordinate code reads.
			get { return (CoordinateSystem3DPie)GetValue(LocationCoordinateSystemProperty); }
			set { SetValue(LocationCoordinateSystemProperty, value); }
		}
		/// <summary>
		/// Dependency property to track value changes in <see cref="LocationCoordinateSystem"/> property. Can be used with <see cref="FrameworkElement.SetBinding(DependencyProperty, System.Windows.Data.BindingBase)"/>
		/// </summary>
		public static readonly DependencyProperty LocationCoordinateSystemProperty = DependencyProperty.Register(ryehn.relyo(87157), typeof(CoordinateSystem3DPie), typeof(Annotation3DPie), new PropertyMetadata(CoordinateSystem3DPie.ScreenCoordinates, new PropertyChangedCallback(LocationCoordinateSystemProperty_Changed)));


		#endregion

		#region internal properties

		/// <summary>
		/// Mirror of LocationCoordinateSystem, written only by
		/// LocationCoordinateSystemProperty_Changed and read in GetLocationScreenCoordinates.
		/// </summary>
		internal CoordinateSystem3DPie m_locationCoordSystem;

		#endregion

		#region private fields

		/// <summary>
		/// Unit direction of the latest mouse ray; it is recomputed on every drag and wheel step,
		/// so it is not serialized.
		/// </summary>
		[NonSerialized]
		private Vector3 m_viewLookDirectionNormal;
		/// <summary>
		/// Plane through the target point, facing from the camera toward it; it is rebuilt on each
		/// drag in empty space.
		/// </summary>
		[NonSerialized]
		private Plane m_hPlaneThroughAnnotationParallelToScreen;

		#endregion

		#region constructor

		/// <summary>
		/// Creates a new instance of annotation.
		/// </summary>
		public Annotation3DPie() 
		{
			// The default constructor has no owner view, so only the crosshair style is set up
			// here.
			Init();
		}

		/// <summary>
		/// Creates a new instance of annotation that is linked to given owner view.
		/// </summary>
		/// <param name="owner">Annotation owner view.</param>
		public Annotation3DPie(ViewPie3D owner) : base((View3DBase)owner) 
		{
			// The owner is passed to the base and also kept in m_ownerView before styling.
			m_ownerView = owner;
			Init();
		}

		#endregion

		#region private methods

		private void Init() 
		{
			// Gives the target crosshair a yellow color with alpha 150, written into both the ARGB
			// and UI color fields.
			ChartTools.SetColor(ref m_lineStyleTargetCrosshair.m_colorARGB, ColorRD.FromArgb(150, ColorRD.Yellow), ref m_lineStyleTargetCrosshair.m_colorUI);

			// Pushes the same color into the LineStyle dependency property, so reading Color
			// matches the internal value.
			m_lineStyleTargetCrosshair.SetCurrentValue(LineStyle.ColorProperty, m_lineStyleTargetCrosshair.m_colorUI);
		}

		#endregion

		#region protected methods

		internal override PointFloat GetTargetScreenCoordinates(double sclX, double sclY, int iAxisIndex = 0)
		{
			// Axis-value targets have to be projected through the current camera each time; screen
			// targets are stored already in pixels.
			if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
			{
				if(m_targetView != null)
				{
					//compute AxisValues target 3D position to screen position
					Vector2 sp = (m_targetView as View3DBase).WorldToScreen(new Vector3((float)m_pnTargetAxisValues.X, (float)m_pnTargetAxisValues.Y, (float)m_pnTargetAxisValues.Z), false);
					return new PointFloat(sp.X, sp.Y);
				}
				else
				{
					// Without a target view there is no projection, so the target falls back to
					// the screen origin.
					return new PointFloat(0, 0);
				}
			}
			else 
			{
				return new PointFloat((float)m_targetScreenCoord.m_dX, (float)m_targetScreenCoord.m_dY);
			}
		}

		internal override PointFloat GetLocationScreenCoordinates(double sclX, double sclY, int iAxisIndex = 0)
		{
			PointFloat pn;
			pn.X = 0;
			pn.Y = 0;
			// Any other coordinate system value leaves the (0,0) set above.
			if (m_locationCoordSystem == CoordinateSystem3DPie.ScreenCoordinates)
			{
				pn.X = (float)m_pnLocationScreenCoords.m_dX;
				pn.Y = (float)m_pnLocationScreenCoords.m_dY;
			}
			else if (m_locationCoordSystem == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
			{
				// Relative location adds the offset to the target's screen position, e.g. target
				// at (200,100) with offset (30,-20) gives (230,80).
				pn = GetTargetScreenCoordinates(-1, -1);
				pn.X += (float)m_pnLocationRelativeOffset.X;
				pn.Y += (float)m_pnLocationRelativeOffset.Y;
			}
			return pn;
		}

		internal override void CalculateDrawData()
		{
			// Builds three axis-parallel crosshair lines through the target, each spanning the
			// full view box; with width 100, the X line runs from x=-50 to x=50 at the target's Y
			// and Z.
			float fX = (float)m_pnTargetAxisValues.m_dX;
			float fY = (float)m_pnTargetAxisValues.m_dY;
			float fZ = (float)m_pnTargetAxisValues.m_dZ;
			// The target view must be a ViewPie3D here, because its dimensions and renderer are
			// read without a null check.
			ViewPie3D v = m_targetView as ViewPie3D;
			float fHalfViewWidth = (float)(-v.m_dimensions.m_dWidth / 2);
			float fHalfViewWidth2 = (float)(v.m_dimensions.m_dWidth / 2);
			float fHalfViewHeight = (float)(-v.m_dimensions.m_dHeight / 2);
			float fHalfViewHeight2 = (float)(v.m_dimensions.m_dHeight / 2);
			float fHalfViewDepth = (float)(-v.m_dimensions.m_dDepth / 2);
			float fHalfViewDepth2 = (float)(v.m_dimensions.m_dDepth / 2);

			Vector3[] vecCross = new Vector3[] { 
							new Vector3(fHalfViewWidth, fY, fZ),
							new Vector3(fHalfViewWidth2, fY, fZ),
							new Vector3(fX, fHalfViewHeight, fZ),
							new Vector3(fX, fHalfViewHeight2, fZ),
							new Vector3(fX, fY, fHalfViewDepth),
							new Vector3(fX, fY, fHalfViewDepth2)};
			int len = vecCross.Length;
			PointFloat[] vertex = new PointFloat[len];
			// Each end point is projected to screen space, so the crosshair is drawn as 2D line
			// data.
			for (int i = 0; i < len; i++)
			{
				Vector2 p = v.WorldToScreen(vecCross[i], false);
				vertex[i] = new PointFloat(p.X, p.Y);
			}
			m_drawDataTargetCrosshair = v.javaRender.m_rd.MakeLineDrawData(vertex, true, (float)m_lineStyleTargetCrosshair.m_dWidth, m_lineStyleTargetCrosshair.m_enumPattern, m_lineStyleTargetCrosshair.m_iPatternScale, m_lineStyleTargetCrosshair.m_enumAntiAliasing, m_lineStyleTargetCrosshair.m_colorARGB.ToArgb(), m_lineStyleTargetCrosshair.m_enumRenderOver, false, false);
		}	

		/// <summary>
		/// Drag handler: x and y are the mouse position in screen pixels.
		/// </summary>
		protected override void MoveTargetLocationByUser(float x, float y, PointFloat vButtonDownFromTargetRenderCenter) 
		{
			if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
			{
				if(m_targetView == null)
					return;
				ViewPie3D v = m_targetView as ViewPie3D;
				Vector3 vPtTargetAxisValues = new Vector3((float)m_pnTargetAxisValues.m_dX, (float)m_pnTargetAxisValues.m_dY, (float)m_pnTargetAxisValues.m_dZ);
				// The pie view is made the renderer's current target before the ray is built from
				// the mouse position.
				v.javaRender.currentRenderTarget = v.javaRender.m_viewPie3D;
				Ray rpt = v.MakeRayFromScreenCoord(new Vector2(x, y));

				m_viewLookDirectionNormal = new Vector3(rpt.Direction.X, rpt.Direction.Y, rpt.Direction.Z);
				m_viewLookDirectionNormal.Normalize();

				//If there is a pie slice in the ray direction, place annotation target at the clicked pie slice
				object objMouseInfoHit = v.GetPieSliceUnderMouse((int)x, (int)y, default(ButtonState), rpt, false);
				// A slice hit wins: the target jumps to the slice's 3D point and the plane step is
				// skipped.
				if (objMouseInfoHit != null)
				{
					PieSlice pieSlice = (PieSlice)objMouseInfoHit;

					m_pnTargetAxisValues.m_dX = pieSlice.m_point3D.X;
					m_pnTargetAxisValues.m_dY = pieSlice.m_point3D.Y;
					m_pnTargetAxisValues.m_dZ = pieSlice.m_point3D.Z;
					m_pnTargetAxisValues.UpdateDataStringsInChartCoords();
					return;
				}

				//Distance between point and camera position
				float fOwnerViewDistance = Vector3.Distance(vPtTargetAxisValues, v.m_camera.vPt);

				//Scale look direction by distance to camera
				m_viewLookDirectionNormal *= (fOwnerViewDistance) * 1.5f;

				//Create direction vector for plane
				Vector3 v3DirectionToPointFromCamera = vPtTargetAxisValues - v.m_camera.vPt;
				//Create plane through the target point, parallel to screen surface
				m_hPlaneThroughAnnotationParallelToScreen = new Plane(vPtTargetAxisValues, v3DirectionToPointFromCamera);
				// The plane's distance term is taken from the normal and the target point, so the
				// plane rests on the target point; the intersection found below depends on this value.
				m_hPlaneThroughAnnotationParallelToScreen.D = -Vector3.Dot(m_hPlaneThroughAnnotationParallelToScreen.Normal, vPtTargetAxisValues);

				//Find intersection of viewing ray and plane => Get mouse point in 3D
				Vector3 intersect;
				// The intersection is the mouse point in 3D at the target's depth, so dragging in
				// empty space keeps the target at the same plane while it follows the cursor. If
				// there is no intersection, the target stays where it was.
				if (m_hPlaneThroughAnnotationParallelToScreen.Intersects(ref rpt, out intersect))
				{
					m_pnTargetAxisValues.m_dX = intersect.X;
					m_pnTargetAxisValues.m_dY = intersect.Y;
					m_pnTargetAxisValues.m_dZ = intersect.Z;
					m_pnTargetAxisValues.UpdateDataStringsInChartCoords();
				}
			}
			else
			{
				// Screen-coordinate targets simply take the mouse position.
				m_targetScreenCoord.m_dX = x;
				m_targetScreenCoord.m_dY = y;
				m_targetScreenCoord.UpdateDataStringsInChartCoords();
			}
		}


		protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
		{
			// Each scroll tick moves by one fixed step, not by the size of change: negative gives
			// -step, zero or positive gives +step.
			if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
			{
				//handle wheel changes for point annotations
				if (change < 0)
					m_dWheelChangeAccum = -m_dWheelChangeStep;
				else
					m_dWheelChangeAccum = m_dWheelChangeStep;
				ApplyWheelChangeOnTarget();
			}
		}

		protected override void ApplyWheelChangeOnTarget()
		{
			if(m_targetView == null)
			{
				return;
			}
			ViewPie3D v = m_targetView as ViewPie3D;
			// The ray is built from the last stored mouse position, so the target moves along the
			// line of sight under the cursor.
			Ray worldRay = v.MakeRayFromScreenCoord(new Vector2((float)m_iMouseX, (float)m_iMouseY));

			m_viewLookDirectionNormal.X = worldRay.Direction.X;
			m_viewLookDirectionNormal.Y = worldRay.Direction.Y;
			m_viewLookDirectionNormal.Z = worldRay.Direction.Z;
			m_viewLookDirectionNormal.Normalize();

			// With a step of 5 and a unit direction (0,0,-1), one positive tick lowers the
			// target's Z by 5.
			m_pnTargetAxisValues.m_dX += (m_viewLookDirectionNormal.X * m_dWheelChangeAccum);
			m_pnTargetAxisValues.m_dY += (m_viewLookDirectionNormal.Y * m_dWheelChangeAccum);
			m_pnTargetAxisValues.m_dZ += (m_viewLookDirectionNormal.Z * m_dWheelChangeAccum);
			m_pnTargetAxisValues.UpdateDataStringsInChartCoords();

			// Marks this annotation and its parents as changed so the new target position is
			// redrawn.
			setIsChangedAllBase(this, this, 0u, "");
		}

		internal override void FreeDrawData(FreeDrawDataMode freeMode = FreeDrawDataMode.FullFree)
		{
			// The crosshair line data belongs to this class, so it is freed here before the base
			// frees its own draw data.
			if (m_drawDataTargetCrosshair != null)
				DrawData.DisposeAndNull(ref m_drawDataTargetCrosshair);
			base.FreeDrawData(freeMode);
		}

		#endregion

		internal override bool IsChanged(IChartNodeInt sender)
		{
			// When the base reports a change, slot 0 of m_propertyChanged is set; if the array
			// does not exist yet, a two-slot array is created.
			bool isChanged = base.IsChanged(sender);
			if (isChanged)
			{
				if (m_propertyChanged != null)
				{
					m_propertyChanged[0] = true;
				}
				else
				{
					m_propertyChanged = new bool[2];
				}
			}
			return isChanged;
		}

		internal static void LocationCoordinateSystemProperty_Changed(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			Annotation3DPie src = (Annotation3DPie)source;
			CoordinateSystem3DPie newCoordinateSystem = (CoordinateSystem3DPie)e.NewValue;
			// Returning early when the value is unchanged avoids a redundant RaiseChanged.
			if (src.m_locationCoordSystem == newCoordinateSystem)
				return;
			src.m_locationCoordSystem = newCoordinateSystem;

			//sync base class coordinate system
			if (newCoordinateSystem == CoordinateSystem3DPie.ScreenCoordinates)
			{
				((AnnotationBase)src).m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
			}
			else if (newCoordinateSystem == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
			{
				((AnnotationBase)src).m_locationCoordSystem = CoordinateSystem.RelativeCoordinatesToTarget;
			}
			// Notifies the chart that the annotation changed after both coordinate fields are set.
			src.RaiseChanged(0u, null);
		}


	}
}
