/// \file View3D.Interactivity.cs
/// \brief Contains mouse input handling code for 3D view.

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.TypeConverters;
using SharpDX;
using System.Runtime.Serialization;
using Plane3D = Arction.RenderingDefinitions.Plane3D;
using Arction.WinForms.Charting.Series3D;

namespace Arction.WinForms.Charting.Views.View3D
{
	public partial class View3D
	{
		/// <summary>
		/// Handles mouse zoom and pan for the 3D view and keeps its child objects initialized. At
		/// mouse down the primary axis ranges are recorded; each mouse move then either shifts the
		/// camera target or rebuilds axis ranges from those recorded ranges and the point where
		/// m_ray1 meets a wall plane. At mouse up the dragged region becomes a zoom box between
		/// m_v3Z0 and m_v3Z1. ZoomAxis rescales a single axis by the zoom factor around a client
		/// position. OnInitialize and CheckObjectCountsChanged share stored object counts, and
		/// OnDeserialized rebuilds runtime fields after deserialization.
		/// </summary>
		private void ZoomAxis(bool bZoomIn, Arction.WinForms.Charting.Axes.Axis3DBase axis, double positionClient)
		{
			// Axes with user interaction or mouse scaling turned off are left exactly as they are.
			if(!axis.m_bUserInteraction || !axis.m_bAllowMouseScaling)
				return;

			double zoomFactor = m_zoomPanOptions.m_dZoomFactor;

			// The client extent used to convert coordinates is the view dimension that matches the
			// axis: width for X, height for Y, and depth for any other dimension.
			double dimensionWidth = 0;
			if(axis.m_dimension == AxisDimension3D.X)
				dimensionWidth = m_dimensions.m_dWidth;
			else if(axis.m_dimension == AxisDimension3D.Y)
				dimensionWidth = m_dimensions.m_dHeight;
			else	//axis.m_dimension == AxisDimension3D.Z
				dimensionWidth = m_dimensions.m_dDepth;
			double halfWidth = dimensionWidth / 2.0;

			double newMinimum = 0;
			double newMaximum = 0;

			if(axis.m_scaleType == AxisScaleType3D.Linear)
			{
				// The percentage sets how the new range is split around the value under the
				// cursor. For example, with dimensionWidth 200 and positionClient 50, it is (100 -
				// 50) / 200 = 0.25.
				double percentage = (halfWidth - positionClient) / dimensionWidth;

				double range = axis.m_dMaximum - axis.m_dMinimum;
				// Zooming in divides the range by the factor and zooming out multiplies it. For
				// example, a range of 100 with factor 2 becomes 50 when zooming in and 200 when
				// zooming out.
				double zoomRange = bZoomIn ? range / zoomFactor : range * zoomFactor;
				double valueAtPosition = axis.CoordToValue(positionClient, dimensionWidth);
				// With range 50 and percentage 0.25 the new range runs from v - 37.5 to v + 12.5,
				// where v is valueAtPosition. On a reversed axis the signs flip, so minimum and
				// maximum trade sides around v.
				if(axis.m_bReversed)
				{
					newMinimum = valueAtPosition + zoomRange * (1.0 - percentage);
					newMaximum = valueAtPosition - zoomRange * percentage;
				}
				else
				{
					newMinimum = valueAtPosition - zoomRange * (1.0 - percentage);
					newMaximum = valueAtPosition + zoomRange * percentage;
				}

				// The device counter is raised under the device lock only while SetRange runs and
				// is lowered right after it. Code that reads it therefore sees it raised just for
				// this range change, so the increment and decrement must stay paired.
				lock(device.m_lockObject)
					++device.m_iLockAutoMinMaxScaleChanged;

				axis.SetRange(newMinimum, newMaximum);

				lock(device.m_lockObject)
					--device.m_iLockAutoMinMaxScaleChanged;
			}
			else
			{
				// On a non-linear scale the window is built in coordinate space and then converted
				// to values. For example, with width 200, position 0 and factor 2 zooming in,
				// zoomRange is 100, percentage is 0.5, and the coordinates run from -50 to 50.
				double percentage = (halfWidth - positionClient) / dimensionWidth;
				double scale = bZoomIn ? 1.0 / zoomFactor : zoomFactor;
				double zoomRange = dimensionWidth * scale;
				double coordMin = positionClient - (1.0 - percentage) * zoomRange;
				double coordMax = coordMin + zoomRange;

				newMinimum = axis.CoordToValue(coordMin, dimensionWidth);
				newMaximum = axis.CoordToValue(coordMax, dimensionWidth);

				lock(device.m_lockObject)
					++device.m_iLockAutoMinMaxScaleChanged;

				// On a reversed axis the converted values come out in swapped order, so they are
				// passed to SetRange the other way round.
				if(!axis.m_bReversed)
				{
					axis.SetRange(newMinimum, newMaximum);
				}
				else
				{
					axis.SetRange(newMaximum, newMinimum);
				}

				lock(device.m_lockObject)
					--device.m_iLockAutoMinMaxScaleChanged;

			}
		}
		#region ISerializable Members
		/// <summary>
		/// Called after deserialization.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Rebuilds runtime state from scratch: empty lists, no zoom box, zero box corners and
			// a fresh button handler. m_listWalls is left empty here.
			m_listWalls = new List<WallBase>();
			m_listWallsWithSoloAxis = new List<WallBase>();

			m_zoomBoxStyle = ZoomBoxStyle.None;
			m_v3Z0 = new Vector3(0);
			m_v3Z1 = new Vector3(0);

			m_rotateAndZoomXAxis = UserInteractiveDeviceButtonAction3D.None;
			// The mouse-down axis coordinate starts at double.MinValue in every component.
			m_p3dMouseDownAxisCoordinate = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);

			m_lPointDouble3dBeginDrag = new PointDouble3D();
			m_lPointDouble3dEndDrag = new PointDouble3D();

			// The button handler is built with m_frameBoxInt, so that field has to be deserialized
			// before this runs.
			m_buttonEvent = new ButtonEvents(this, m_frameBoxInt);

			// All six walls are registered and then initialized with no null checks, so every wall
			// field must be present after deserialization. The front and back walls need a cast to
			// WallBase.
			m_listWallsWithSoloAxis.Add(m_wallBottom);
			m_listWallsWithSoloAxis.Add(m_wallTop);
			m_listWallsWithSoloAxis.Add(m_wallLeft);
			m_listWallsWithSoloAxis.Add(m_wallRight);
			m_listWallsWithSoloAxis.Add((WallBase)m_wallBack);
			m_listWallsWithSoloAxis.Add((WallBase)m_wallFront);


			m_wallBottom.OnInitialize(this);
			m_wallTop.OnInitialize(this);
			m_wallLeft.OnInitialize(this);
			m_wallRight.OnInitialize(this);
			m_wallFront.OnInitialize(this);
			m_wallBack.OnInitialize(this);

		}
		#endregion
		/// <summary>
		/// Cascades initialization to every child and ORs each child's result into bChanged. The
		/// result is true if any child reports a change or if the number of mesh models, volume
		/// models or rectangles differs from the stored count.
		/// </summary>
		internal override bool OnInitialize(IChartNodeInt parent)
		{
			//Cascade to children
			bool bChanged = base.OnInitialize(parent);
			// Null children are skipped, so a partly built view can still be initialized.
			if(m_zoomPanOptions != null)
				bChanged |= m_zoomPanOptions.OnInitialize(this);

			if(m_XAxisPrimary3D != null)
				bChanged |= m_XAxisPrimary3D.OnInitialize(this);

			if(m_XAxisSecondary3D != null)
				bChanged |= m_XAxisSecondary3D.OnInitialize(this);

			if(m_YAxisPrimary3D != null)
				bChanged |= m_YAxisPrimary3D.OnInitialize(this);

			if(m_YAxisSecondary3D != null)
				bChanged |= m_YAxisSecondary3D.OnInitialize(this);

			if(m_ZAxisPrimary3D != null)
				bChanged |= m_ZAxisPrimary3D.OnInitialize(this);

			if(m_ZAxisSecondary3D != null)
				bChanged |= m_ZAxisSecondary3D.OnInitialize(this);

			if(m_wallBottom != null)
				bChanged |= m_wallBottom.OnInitialize(this);

			if(m_wallTop != null)
				bChanged |= m_wallTop.OnInitialize(this);

			if(m_wallLeft != null)
				bChanged |= m_wallLeft.OnInitialize(this);

			if(m_wallRight != null)
				bChanged |= m_wallRight.OnInitialize(this);

			if(m_wallFront != null)
				bChanged |= m_wallFront.OnInitialize(this);

			if(m_wallBack != null)
				bChanged |= m_wallBack.OnInitialize(this);

			if(m_buttonEvent != null)
				bChanged |= m_buttonEvent.OnInitialize(this);

			//Need for check if series are added or removed
			List<SeriesBase3D> listAllSeries3D = GetAll3DSeries();

			// Series are collected fresh on every call, so series added or removed since the last
			// call are initialized here as well.
			foreach(SeriesBase3D series3D in listAllSeries3D)
				bChanged |= series3D.OnInitialize(this);

			// A null list counts as zero. These stored counts are also updated by
			// CheckObjectCountsChanged, so whichever of the two methods runs first after a change
			// records it, and the other one then sees no difference.
			int iMeshModelCount = (m_listMeshModels != null) ? (m_listMeshModels.Count) : 0;
			if(m_iMeshModelCount != iMeshModelCount)
			{
				bChanged = true;
				m_iMeshModelCount = iMeshModelCount;
			}
			if(m_listMeshModels != null)
			{
				foreach(MeshModel mesh in m_listMeshModels)
					if(mesh != null)
						bChanged |= mesh.OnInitialize(this);
			}

			int iVolumeModelCount = (m_listVolumeModels != null) ? (m_listVolumeModels.Count) : 0;
			if(m_iVolumeModelCount != iVolumeModelCount)
			{
				bChanged = true;
				m_iVolumeModelCount = iVolumeModelCount;
			}
			if(m_listVolumeModels != null)
			{
				foreach(VolumeModel volume in m_listVolumeModels)
					if(volume != null)
						bChanged |= volume.OnInitialize(this);
			}

			int rectangleCount = (m_listRectangles != null) ? (m_listRectangles.Count) : 0;
			if(m_iRectangleCount != rectangleCount)
			{
				bChanged = true;
				m_iRectangleCount = rectangleCount;
			}
			if(m_listRectangles != null)
			{
				foreach(Rectangle3D rectangle in m_listRectangles)
					if(rectangle != null)
						bChanged |= rectangle.OnInitialize(this);
			}

			// Annotations and polygons are initialized, but their counts do not change bChanged in
			// this method.
			if(m_listAnnotations != null)
			{
				foreach(Annotation3D annotation in m_listAnnotations)
					if(annotation != null)
						bChanged |= annotation.OnInitialize(this);
			}

			if(m_listPolygons != null)
			{
				foreach(Polygon3D polygon in m_listPolygons)
					if(polygon != null)
						bChanged |= polygon.OnInitialize(this);
			}

			if(m_legendBox3D != null)
				bChanged |= m_legendBox3D.OnInitialize(this);


			int seriesCount = listAllSeries3D.Count;
			// A change in series count does not set bChanged by itself. It re-lays out a visible
			// legend box and refits the graph, because the legend position affects the graph
			// bounds.
			if(seriesCount != m_listPreviousSeriesCount)
			{
				//Need to re-layout legend box
				if(m_legendBox3D != null && m_legendBox3D.m_bVisible)
				{
					DoLegendBoxLayout();
					UpdateLegendBoxPosition();
				}

				//Need to recalculate graph bounds and resize, since legend box position has changed.
				PerformAutoFit(false);

				// The new count is stored, so the layout and refit happen once for each change
				// rather than on every call.
				m_listPreviousSeriesCount = seriesCount;
            }

            return bChanged;
        }
		
		/// <summary>
		/// Compares the current size of each object list with its stored count and stores the new
		/// size. A null list counts as 0. Any difference makes the result true, and an immediate
		/// second call returns false because the stored counts already match.
		/// </summary>
		internal bool CheckObjectCountsChanged()
		{
			bool bChanged = false;

			if(m_iPreviousBarSeries3DCount != (m_listBarSeries3D != null ? m_listBarSeries3D.Count : 0))
			{
				bChanged = true;
				m_iPreviousBarSeries3DCount = m_listBarSeries3D != null ? m_listBarSeries3D.Count : 0;
			}

			int pointLineSeriesCount = m_listPointLineSeries3D != null ? m_listPointLineSeries3D.Count : 0;
			if(m_iPreviousPointLineSerie3DCount != pointLineSeriesCount)
			{
				bChanged = true;
				m_iPreviousPointLineSerie3DCount = pointLineSeriesCount;
			}

			int iSurfaceGridSerie3DCount = 
				(m_listSurfaceGridSeries3D == null) ? 0 : m_listSurfaceGridSeries3D.Count;
			if(m_iPreviousSurfaceGridSerie3DCount != iSurfaceGridSerie3DCount)
			{
				bChanged = true;
				m_iPreviousSurfaceGridSerie3DCount = iSurfaceGridSerie3DCount;
			}

			// The surface-grid variable is reused here to hold the surface mesh count, and below
			// it holds the waterfall count.
			iSurfaceGridSerie3DCount = 
				(m_listSurfaceMeshSeries3D == null) ? 0 : m_listSurfaceMeshSeries3D.Count;
			if(m_iPreviousSurfaceMeshSerie3DCount != iSurfaceGridSerie3DCount)
			{
				bChanged = true;
				m_iPreviousSurfaceMeshSerie3DCount = iSurfaceGridSerie3DCount;
			}
			
			iSurfaceGridSerie3DCount = 
				(m_listWaterfallSeries3D == null) ? 0 : m_listWaterfallSeries3D.Count;

			if(m_iPreviousWaterfallSerie3DCount != iSurfaceGridSerie3DCount)
			{
				bChanged = true;
				m_iPreviousWaterfallSerie3DCount = iSurfaceGridSerie3DCount;
			}

			int annotationCount = (m_listAnnotations == null) ? 0 : m_listAnnotations.Count;
				if(m_iPreviousAnnotation3DCount != annotationCount)
			{
				bChanged = true;
				m_iPreviousAnnotation3DCount = annotationCount;
			}

			int iMeshModelCount = (m_listMeshModels != null) ? (m_listMeshModels.Count) : 0;
			if(m_iMeshModelCount != iMeshModelCount)
			{
				bChanged = true;
				m_iMeshModelCount = iMeshModelCount;
			}

			int volumeModelCount = (m_listVolumeModels != null) ? (m_listVolumeModels.Count) : 0;
			if(m_iVolumeModelCount != volumeModelCount)
			{
				bChanged = true;
				m_iVolumeModelCount = volumeModelCount;
			}

			int rectangleCount = (m_listRectangles != null) ? (m_listRectangles.Count) : 0;
			if(m_iRectangleCount != rectangleCount)
			{
				bChanged = true;
				m_iRectangleCount = rectangleCount;
			}

			// Lights are tracked here, but OnInitialize does not track them.
			int iLightCount = (m_listLights != null) ? (m_listLights.Count) : 0;
			if(m_iLightCount != iLightCount)
			{
				bChanged = true;
				m_iLightCount = iLightCount;
			}

			return bChanged;
		}
		/// <summary>
		/// Records the start ranges that the pan branches of ApplyInputActionsAtMouseMove shift
		/// from. Range A is X for Pan, PanPrimaryXZ and PanPrimaryXY, and Y for PanPrimaryYZ. Range
		/// B is Z, except for PanPrimaryXY where it is Y.
		/// </summary>
		internal override void SetInputActionsAtMouseDown(int x, int y, UserInteractiveDeviceButtonAction3D mapCoordinate)
		{
			base.SetInputActionsAtMouseDown(x, y, mapCoordinate);

			switch(m_mouseChartAction)
			{
				// Actions that are not pans record nothing, so the start ranges keep values from
				// an earlier drag.
				default:
					break;
					case UserInteractiveDeviceButtonAction3D.Pan:
					case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
					m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
					m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
					m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
					m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
					break;
					case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
					m_rangePanOrZoomStartAMin = m_XAxisPrimary3D.m_dMinimum;
					m_rangePanOrZoomStartAMax = m_XAxisPrimary3D.m_dMaximum;
					m_rangePanOrZoomStartBMin = m_YAxisPrimary3D.m_dMinimum;
					m_rangePanOrZoomStartBMax = m_YAxisPrimary3D.m_dMaximum;
					break;
					case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
					m_rangePanOrZoomStartAMin = m_YAxisPrimary3D.m_dMinimum;
					m_rangePanOrZoomStartAMax = m_YAxisPrimary3D.m_dMaximum;
					m_rangePanOrZoomStartBMin = m_ZAxisPrimary3D.m_dMinimum;
					m_rangePanOrZoomStartBMax = m_ZAxisPrimary3D.m_dMaximum;
					break;
			}
		}

		/// <summary>
		/// Runs on each mouse move. Every pan is worked out from the state recorded at mouse down,
		/// not from the previous move, so small errors do not add up over a drag.
		/// </summary>
		internal override void ApplyInputActionsAtMouseMove(Vector3 v3axMouseOffset, int x, int y)
		{
			// A drag that pans never shows a zoom box.
			m_zoomBoxStyle = ZoomBoxStyle.None;
			Vector3 v3p0;
			switch(m_mouseChartAction)
			{
				default:
					return;
				case UserInteractiveDeviceButtonAction3D.Pan:
					// A plain Pan moves the camera target by the axis-space mouse offset and
					// leaves all axis ranges unchanged.
					v3p0 = m_vPanZoomStartCamTarget + v3axMouseOffset;
					m_camera.m_target.SetValues(v3p0.X, v3p0.Y, v3p0.Z);
					return;
				case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
					{
						// If m_ray1 misses the wall plane, no axis is changed for this move.
						if(!IntersectXZPlane(ref m_ray1, out Vector3 intersection))
							break;

						// On a linear axis the offset is the value at the start point minus the
						// value under the cursor. For example, with a start range of 0 to 100, a
						// start value of 40 and a current value of 50, the offset is -10, giving a
						// new range of -10 to 90.
						if(m_XAxisPrimary3D.m_scaleType == AxisScaleType3D.Linear)
						{
							double startValue = m_XAxisPrimary3D.CoordToValue(m_p3axZoomStart1.X, m_dimensions.m_dWidth);
							double currentValue = m_XAxisPrimary3D.CoordToValue(intersection.X, m_dimensions.m_dWidth);
							double offset = startValue - currentValue;

							m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + offset,
								m_rangePanOrZoomStartAMax + offset);
						}
						else
						{	
							// On a non-linear axis both start limits are shifted in coordinate
							// space by the mouse offset and then converted back to values. The
							// result is kept within m_dZeroLogClamp at the low end and
							// double.MaxValue at the high end.
							double iWidth = m_dimensions.m_dWidth;
							double newMin = m_XAxisPrimary3D.CoordToValue(m_XAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMin, iWidth) + v3axMouseOffset.X, iWidth);
							double newMax = m_XAxisPrimary3D.CoordToValue(m_XAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMax, iWidth) + v3axMouseOffset.X, iWidth);
							// A minimum that is infinite or below m_dZeroLogClamp is set to the
							// clamp, and an infinite maximum is set to double.MaxValue.
							if(double.IsInfinity(newMin) || newMin < m_XAxisPrimary3D.m_dZeroLogClamp)
								newMin = m_XAxisPrimary3D.m_dZeroLogClamp;
							if(double.IsInfinity(newMax))
								newMax = double.MaxValue;
							m_XAxisPrimary3D.SetRange(newMin, newMax);
						}

						// Z uses range B, as recorded for this mode at mouse down.
						if(m_ZAxisPrimary3D.m_scaleType == AxisScaleType3D.Linear)
						{
							double startValue = m_ZAxisPrimary3D.CoordToValue(m_p3axZoomStart1.Z, m_dimensions.m_dDepth);
							double currentValue = m_ZAxisPrimary3D.CoordToValue(intersection.Z, m_dimensions.m_dDepth);
							double offset = startValue - currentValue;

							m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + offset,
								m_rangePanOrZoomStartBMax + offset);
						}
						else
						{	
							double idepth = m_dimensions.m_dDepth;
							double newMin = m_ZAxisPrimary3D.CoordToValue(m_ZAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMin, idepth) + v3axMouseOffset.Z, idepth);
							double newMax = m_ZAxisPrimary3D.CoordToValue(m_ZAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMax, idepth) + v3axMouseOffset.Z, idepth);
							if(double.IsInfinity(newMin) || newMin < m_ZAxisPrimary3D.m_dZeroLogClamp)
								newMin = m_ZAxisPrimary3D.m_dZeroLogClamp;
							if(double.IsInfinity(newMax))
								newMax = double.MaxValue;
							m_ZAxisPrimary3D.SetRange(newMin, newMax);
						}
						break;
					}
				case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
					{
						Vector3 intersection;
						// The XY case works like the XZ case, but the second axis is Y, taken from
						// the height and from range B.
						if(!IntersectXYPlane(ref m_ray1, out intersection))
							break;

						if(m_XAxisPrimary3D.m_scaleType == AxisScaleType3D.Linear)
						{
							double startValue = m_XAxisPrimary3D.CoordToValue(m_p3axZoomStart1.X, m_dimensions.m_dWidth);
							double currentValue = m_XAxisPrimary3D.CoordToValue(intersection.X, m_dimensions.m_dWidth);
							double offset = startValue - currentValue;
							m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + offset,
								m_rangePanOrZoomStartAMax + offset);
						}
						else
						{	
							double iWidth = m_dimensions.m_dWidth;
							double newMin = m_XAxisPrimary3D.CoordToValue(m_XAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMin, iWidth) + v3axMouseOffset.X, iWidth);
							double newMax = m_XAxisPrimary3D.CoordToValue(m_XAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMax, iWidth) + v3axMouseOffset.X, iWidth);
							if(double.IsInfinity(newMin) || newMin < m_XAxisPrimary3D.m_dZeroLogClamp)
								newMin = m_XAxisPrimary3D.m_dZeroLogClamp;
							if(double.IsInfinity(newMax))
								newMax = double.MaxValue;
							m_XAxisPrimary3D.SetRange(newMin, newMax);
						}

						if(m_YAxisPrimary3D.m_scaleType == AxisScaleType3D.Linear)
						{
							double startValue = m_YAxisPrimary3D.CoordToValue(m_p3axZoomStart1.Y, m_dimensions.m_dHeight);
							double currentValue = m_YAxisPrimary3D.CoordToValue(intersection.Y, m_dimensions.m_dHeight);
							double offset = startValue - currentValue;

							m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + offset,
								m_rangePanOrZoomStartBMax + offset);
						}
						else
						{	
							double iHeight = m_dimensions.m_dHeight;
							double newMin = m_YAxisPrimary3D.CoordToValue(m_YAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMin, iHeight) + v3axMouseOffset.Y, iHeight);
							double newMax = m_YAxisPrimary3D.CoordToValue(m_YAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMax, iHeight) + v3axMouseOffset.Y, iHeight);
							if(double.IsInfinity(newMin) || newMin < m_YAxisPrimary3D.m_dZeroLogClamp)
								newMin = m_YAxisPrimary3D.m_dZeroLogClamp;
							if(double.IsInfinity(newMax))
								newMax = double.MaxValue;
							m_YAxisPrimary3D.SetRange(newMin, newMax);
						}
						break;
					}
				case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
					// For YZ, range A holds the Y axis and range B holds the Z axis, matching what
					// SetInputActionsAtMouseDown recorded.
					if(IntersectYZPlane(ref m_ray1, out Vector3 intersectionYZ))
					{
						if(m_YAxisPrimary3D.m_scaleType == AxisScaleType3D.Linear)
						{
							double startValue = m_YAxisPrimary3D.CoordToValue(m_p3axZoomStart1.Y, m_dimensions.m_dHeight);
							double currentValue = m_YAxisPrimary3D.CoordToValue(intersectionYZ.Y, m_dimensions.m_dHeight);
							double offset = startValue - currentValue;
							m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + offset,
								m_rangePanOrZoomStartAMax + offset);
						}
						else
						{	
							double iHeight = m_dimensions.m_dHeight;
							double newMin = m_YAxisPrimary3D.CoordToValue(m_YAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMin, iHeight) + v3axMouseOffset.Y, iHeight);
							double newMax = m_YAxisPrimary3D.CoordToValue(m_YAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartAMax, iHeight) + v3axMouseOffset.Y, iHeight);
							if(double.IsInfinity(newMin) || newMin < m_YAxisPrimary3D.m_dZeroLogClamp)
								newMin = m_YAxisPrimary3D.m_dZeroLogClamp;
							if(double.IsInfinity(newMax))
								newMax = double.MaxValue;
							m_YAxisPrimary3D.SetRange(newMin, newMax);
						}

						if(m_ZAxisPrimary3D.m_scaleType == AxisScaleType3D.Linear)
						{
							double startValue = m_ZAxisPrimary3D.CoordToValue(m_p3axZoomStart1.Z, m_dimensions.m_dDepth);
							double currentValue = m_ZAxisPrimary3D.CoordToValue(intersectionYZ.Z, m_dimensions.m_dDepth);
							double offset = startValue - currentValue;

							m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + offset,
								m_rangePanOrZoomStartBMax + offset);
						}
						else
						{	
							double idepth = m_dimensions.m_dDepth;
							double newMin = m_ZAxisPrimary3D.CoordToValue(m_ZAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMin, idepth) + v3axMouseOffset.Z, idepth);
							double newMax = m_ZAxisPrimary3D.CoordToValue(m_ZAxisPrimary3D.ValueToCoord(m_rangePanOrZoomStartBMax, idepth) + v3axMouseOffset.Z, idepth);
							if(double.IsInfinity(newMin) || newMin < m_ZAxisPrimary3D.m_dZeroLogClamp)
								newMin = m_ZAxisPrimary3D.m_dZeroLogClamp;
							if(double.IsInfinity(newMax))
								newMax = double.MaxValue;
							m_ZAxisPrimary3D.SetRange(newMin, newMax);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Builds the zoom box geometry into m_vertices3D and m_indices16bit for the region dragged
		/// from m_p3axZoomStart1 to where m_ray1 hits a wall plane. On each early return the box
		/// style stays None, so no box is shown.
		/// </summary>
		internal override void SetInputActionsAtMouseUp(int x, int y)
		{
			m_zoomBoxStyle = ZoomBoxStyle.None;

			// With RectangleZoomOut, a drag that ends left of where it began builds no box.
			if(x < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.RectangleZoomOut)
				return;

			float halfWidth = (float)(m_dimensions.m_dWidth / 2.0);
			float halfHeight = (float)(m_dimensions.m_dHeight / 2.0);
			float halfDepth = (float)(m_dimensions.m_dDepth / 2.0);
			Plane3D plane3D = Plane3D.XY;

			//Zoom threshold check
			if(m_zoomPanOptions != null && m_zoomPanOptions.m_rectangleZoomingThreshold != null)
			{
				// Both drag sides are measured in client pixels and must reach the threshold. For
				// example, with a threshold of (10, 10), a drag of 30 by 5 builds no box.
				int dragWidth = System.Math.Abs(m_pnMouseDownCoord.X - x);
				int dragHeight = System.Math.Abs(m_pnMouseDownCoord.Y - y);

				if(dragWidth < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX || dragHeight < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
					return;
			}


			if(m_mouseChartAction == UserInteractiveDeviceButtonAction3D.ZoomXY)
            {
				//Plane Z.
				if(!IntersectXYPlane(ref m_ray1, out Vector3 point))
					return;

				// For an XY zoom the box spans the full depth. Its X and Y come from the dragged
				// points.
				m_v3Z0.Z = -halfDepth;
				m_v3Z1.Z = halfDepth;

				// When zooming is limited to the graph, the hit point is clamped to the
				// half-extents around the origin.
				if(m_zoomPanOptions.m_bLimitZoomInsideGraph)
				{
					if(point.X < -halfWidth)
						point.X = -halfWidth;
					if(halfWidth < point.X)
						point.X = halfWidth;

					if(point.Y < -halfHeight)
						point.Y = -halfHeight;
					if(halfHeight < point.Y)
						point.Y = halfHeight;
                }


				// The corners are ordered by X alone and each Y stays with its own point, so
				// m_v3Z0.Y can be larger than m_v3Z1.Y.
				if(m_p3axZoomStart1.X < point.X)
				{	
					m_v3Z0.X = m_p3axZoomStart1.X;
					m_v3Z0.Y = m_p3axZoomStart1.Y;
					m_v3Z1.X = point.X;
					m_v3Z1.Y = point.Y;
				}
				else
				{									
					m_v3Z0.X = point.X;
					m_v3Z0.Y = point.Y;
						m_v3Z1.X = m_p3axZoomStart1.X;
					m_v3Z1.Y = m_p3axZoomStart1.Y;
				}
			}
			else if(m_mouseChartAction == UserInteractiveDeviceButtonAction3D.ZoomXZ)
            {
				plane3D = Plane3D.XZ;

				if(!IntersectXZPlane(ref m_ray1, out Vector3 point))
					return;

				if(m_zoomPanOptions.m_bLimitZoomInsideGraph)
				{
					if(point.X < -halfWidth)
						point.X = -halfWidth;
					if(halfWidth < point.X)
						point.X = halfWidth;

					if(point.Z < -halfDepth)
						point.Z = -halfDepth;
					if(halfDepth < point.Z)
						point.Z = halfDepth;
                }


				// For an XZ zoom the box spans the full height, with m_v3Z0 at the top and m_v3Z1
				// at the bottom. The corners are ordered by X.
				m_v3Z0.Y = halfHeight;
				m_v3Z1.Y = -halfHeight;

				if(m_p3axZoomStart1.X < point.X)
				{	
					m_v3Z0.X = m_p3axZoomStart1.X;
					m_v3Z0.Z = m_p3axZoomStart1.Z;
					m_v3Z1.X = point.X;
					m_v3Z1.Z = point.Z;
				}
				else
				{							
					m_v3Z0.X = point.X;
					m_v3Z0.Z = point.Z;
					m_v3Z1.X = m_p3axZoomStart1.X;
					m_v3Z1.Z = m_p3axZoomStart1.Z;
				}
			}
			else if(m_mouseChartAction == UserInteractiveDeviceButtonAction3D.ZoomYZ)
			{
				plane3D = Plane3D.YZ;

				if(!IntersectYZPlane(ref m_ray1, out Vector3 point))
					return;

				if(m_zoomPanOptions.m_bLimitZoomInsideGraph)
				{
					if(point.Y < -halfHeight)
						point.Y = -halfHeight;
					if(halfHeight < point.Y)
						point.Y = halfHeight;

					if(point.Z < -halfDepth)
						point.Z = -halfDepth;
					if(halfDepth < point.Z)
						point.Z = halfDepth;
				}


				// For a YZ zoom the box spans the full width. The corners are ordered by Y, and
				// the point with the larger Y goes into m_v3Z0.
				m_v3Z0.X = -halfWidth;
				m_v3Z1.X = halfWidth;

				if(m_p3axZoomStart1.Y < point.Y)
				{	
					m_v3Z0.Y = point.Y;
					m_v3Z0.Z = point.Z;
					m_v3Z1.Y = m_p3axZoomStart1.Y;
					m_v3Z1.Z = m_p3axZoomStart1.Z;
				}
				else
				{						
					m_v3Z0.Y = m_p3axZoomStart1.Y;
					m_v3Z0.Z = m_p3axZoomStart1.Z;
					m_v3Z1.Y = point.Y;
					m_v3Z1.Z = point.Z;
				}
			}
			else if(m_mouseChartAction == UserInteractiveDeviceButtonAction3D.ZoomX)
			{
				//Plane about X dimension.

				//Get dimension X from plane of particular axis.
				Vector3 point;
				// A single-axis zoom finds its hit point on the plane named by
				// m_rotateAndZoomXAxis. Any other plane value returns without building a box.
				if(m_rotateAndZoomXAxis == UserInteractiveDeviceButtonAction3D.ZoomXZ)
				{
					plane3D = Plane3D.XZ;
					if(!IntersectXZPlane(ref m_ray1, out point))
						return;
				}
				else if(m_rotateAndZoomXAxis == UserInteractiveDeviceButtonAction3D.ZoomXY)
                {
					plane3D = Plane3D.XY;
					if(!IntersectXYPlane(ref m_ray1, out point))
						return;
				}
				else
					return;

				if(m_zoomPanOptions.m_bLimitZoomInsideGraph)
				{
					if(point.X < -halfWidth)
						point.X = -halfWidth;
					if(halfWidth < point.X)
						point.X = halfWidth;
				}

				if(m_p3axZoomStart1.X < point.X)
				{			
					m_v3Z0.X = m_p3axZoomStart1.X;
					m_v3Z1.X = point.X;
				}
                else
                {
					m_v3Z0.X = point.X;
					m_v3Z1.X = m_p3axZoomStart1.X;
				}

				// Y and Z span the whole graph, so only the X extent comes from the drag.
				m_v3Z0.Y = halfHeight;
				m_v3Z0.Z = -halfDepth;
				m_v3Z1.Y = -halfHeight;
				m_v3Z1.Z = halfDepth;
			}
			else if(m_mouseChartAction == UserInteractiveDeviceButtonAction3D.ZoomY)
			{
				Vector3 point;
				if(m_rotateAndZoomXAxis == UserInteractiveDeviceButtonAction3D.ZoomXY)
				{
					plane3D = Plane3D.XY;
					if(!IntersectXYPlane(ref m_ray1, out point))
						return;
				}
				else if(m_rotateAndZoomXAxis == UserInteractiveDeviceButtonAction3D.ZoomYZ)
				{
					plane3D = Plane3D.YZ;
					if(!IntersectYZPlane(ref m_ray1, out point))
						return;
				}
				else
					return;


				if(m_zoomPanOptions.m_bLimitZoomInsideGraph)
				{
					if(point.Y < -halfHeight)
						point.Y = -halfHeight;
					if(halfHeight < point.Y)
						point.Y = halfHeight;
				}

				if(m_p3axZoomStart1.Y < point.Y)
				{								
					m_v3Z0.Y = m_p3axZoomStart1.Y;
					m_v3Z1.Y = point.Y;
				}
				else
				{									
					m_v3Z0.Y = point.Y;
					m_v3Z1.Y = m_p3axZoomStart1.Y;
				}

				// X and Z span the whole graph, so only the Y extent comes from the drag.
				m_v3Z0.X = -halfWidth;
				m_v3Z0.Z = -halfDepth;
				m_v3Z1.X = halfWidth;
				m_v3Z1.Z = halfDepth;
            }
			else if(m_mouseChartAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
			{
				//Plane about Z dimension.

				//Get dimension Z from plane of particular axis.
				Vector3 point;
				if(m_rotateAndZoomXAxis == UserInteractiveDeviceButtonAction3D.ZoomXZ)
				{
					plane3D = Plane3D.XZ;
					if(!IntersectXZPlane(ref m_ray1, out point))
						return;
				}
				else if(m_rotateAndZoomXAxis == UserInteractiveDeviceButtonAction3D.ZoomYZ)
            {
					plane3D = Plane3D.YZ;
					if(!IntersectYZPlane(ref m_ray1, out point))
						return;
				}
				else
					return;


				if(m_zoomPanOptions.m_bLimitZoomInsideGraph)
					{
					if(point.Z < -halfDepth)
						point.Z = -halfDepth;
					if(halfDepth < point.Z)
						point.Z = halfDepth;
                }

				if(m_p3axZoomStart1.Z < point.Z)
                {					
					m_v3Z0.Z = m_p3axZoomStart1.Z;
					m_v3Z1.Z = point.Z;
				}
				else
				{				
					m_v3Z0.Z = point.Z;
					m_v3Z1.Z = m_p3axZoomStart1.Z;
				}

				// X and Y span the whole graph, so only the Z extent comes from the drag.
				m_v3Z0.X = -halfWidth;
				m_v3Z0.Y = -halfHeight;
				m_v3Z1.X = halfWidth;
				m_v3Z1.Y = halfHeight;
			}

			// Any other action leaves m_v3Z0 and m_v3Z1 as they were and still builds a box from
			// them. With ZoomOut, a right-to-left drag draws the reduced box using the zoom-out
			// line style. Otherwise the full box is drawn with the zoom-in style.
			if(x < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.ZoomOut)
				m_zoomBoxStyle = ZoomBoxStyle.ReducedResizing;
			else
				m_zoomBoxStyle = ZoomBoxStyle.Full;


			if(m_zoomBoxStyle == ZoomBoxStyle.Full)
				device.m_rd.Create3DBoxTube(ref m_vertices3D, ref m_indices16bit, 
					m_zoomBoxStyle,
					m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, 
					m_v3Z0, m_v3Z1,
					m_zoomPanOptions.m_colorZoomIn.ToArgb(),
					m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumPattern,
					m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_iPatternScale,
					m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumAntiAliasing,
					m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_fThickness,
					plane3D);
			else
				device.m_rd.Create3DBoxTube(ref m_vertices3D, 
					ref m_indices16bit,
					m_zoomBoxStyle,
					m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut,
					m_v3Z0, m_v3Z1,
					m_zoomPanOptions.m_colorZoomIn.ToArgb(),
					m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumPattern,
					m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_iPatternScale,
					m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumAntiAliasing,
					m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_fThickness,
					plane3D );
		}


		/// <summary>
		/// Intersects the ray with the Z wall that faces the camera. It starts from the plane at z
		/// = -depth/2 with normal -Z. If the angle between that normal and the reversed m_ray0
		/// direction is over 90 degrees, it uses the opposite plane at z = +depth/2 instead. Only
		/// m_ray0 decides which wall is used; the ray that is passed in is the one intersected.
		/// </summary>
		private bool IntersectXYPlane(ref Ray ray, out Vector3 intersectionPoint)
		{
			Plane plane = new Plane(new Vector3(0.0f, 0.0f, (float)(-m_dimensions.m_dDepth / 2.0)), new Vector3(0, 0, -1));
            double angle = VectorMath.AngleBetween(-m_ray0.Direction, plane.Normal);
            if(Math.PI / 2.0 < angle)	//Angle between vectors is over 90 degrees
			{
                plane = new Plane(new Vector3(0.0f, 0.0f, (float)(m_dimensions.m_dDepth / 2.0)), new Vector3(0, 0, 1));
			}
			
			return plane.Intersects(ref ray, out intersectionPoint);
		}
		/// <summary>
		/// Uses the same facing test for the Y walls. It starts from the plane at y = +height/2
		/// with normal +Y and switches to y = -height/2 with normal -Y when that first normal
		/// points away from the camera.
		/// </summary>
		private bool IntersectXZPlane(ref Ray ray, out Vector3 intersectionPoint)
		{
			Plane plane = new Plane(new Vector3(0.0f, (float)(m_dimensions.m_dHeight / 2.0), 0.0f), new Vector3(0, 1, 0));

			double angle = VectorMath.AngleBetween(-m_ray0.Direction, plane.Normal);
            if(Math.PI / 2.0 < angle)	//Angle between vectors is over 90 degrees
			{
				plane = new Plane(new Vector3(0.0f, (float)(-m_dimensions.m_dHeight / 2.0), 0.0f), new Vector3(0, -1, 0));
			}

			return plane.Intersects(ref ray, out intersectionPoint);
		}
	}
}
