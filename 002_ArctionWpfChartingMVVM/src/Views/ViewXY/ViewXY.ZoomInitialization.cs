using Arction.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		#region INTERNAL

		// called after x and y axes are added
		private void InitAtAxisEventRange()
		{
			// event x and y axes
			if (m_listXAxes != null)
			{
				foreach (Axes.AxisX axis in m_listXAxes)
					AtEventRangeInitAxis(axis);
			}

			if (m_listYAxes != null)
			{
				foreach (Axes.AxisY axis in m_listYAxes)
					AtEventRangeInitAxis(axis);
			}
			return;
		}


		private void AtEventRangeInit(List<Axes.AxisX> axesX, List<Axes.AxisY> axesY)
		{
			// event x and y axes
			foreach (Axes.AxisX axis in axesX)
				AtEventRangeInitAxis(axis);

			if (axesY != null)
			{
				foreach (Axes.AxisY axis in axesY)
					AtEventRangeInitAxis(axis);
			}
			return;
		}

		private void AtEventRangeInitAxis(Axes.AxisXYBase axis)
		{
			// Axes with panning disabled keep their current range.
			if (!axis.m_bPanningEnabled)
				return;

			// SetRange is skipped when the event range already equals the current range.
			if (axis.m_dMinimum == axis.m_dEventRangeMinimum && axis.m_dMaximum == axis.m_dEventRangeMaximum)
				return;

			axis.SetRange(axis.m_dEventRangeMinimum, axis.m_dEventRangeMaximum);
			return;
		}

		private void InitAtEvent()
		{
			// When the collector must resume, this either ends all rendering jobs atomically or
			// just drops one job count and moves an Ending state to Ended.
			if (m_lightningChartBase.IfValidXEventCollectorMustResumeRendering(false))
			{
				if (xmigg)
					m_lightningChartBase.AtomicAllRenderingJobsEnded(true);
				else
				{
					m_lightningChartBase.m_iRenderingJobCount--;

					if (m_lightningChartBase.m_renderingJobState == LightningChart.RenderingJobState.Ending)
						m_lightningChartBase.m_renderingJobState = LightningChart.RenderingJobState.Ended;
				}
			}
		}

		/// <summary>
		/// Zooms the axes by a multi-touch pinch between two points.
		/// </summary>
		/// <param name="start"></param>
		/// <param name="end"></param>
		/// <param name="railAngle"></param>
		internal void CheckMouseOverRectangleZoomPosition(PointFloat start, PointFloat end, double railAngle)
		{
			if (!m_zoomPanOptions.m_bMultiTouchZoomEnabled)
				return;

			// multi-touch zooming (not the default X and Y axes yet)
			if (!xmift && !xmifu)
				GetAxesFromMultiTouchPositions(start, end, out xmifr, out xmifs);

			// create the list of X axes for zooming
			List<Axes.AxisX> lzaxesX = new List<Axes.AxisX>(m_listXAxes != null ? m_listXAxes.Count : 0);

			// create the list of Y axes for zooming
			List<Axes.AxisY> lzaxesY;


			MultiTouchZoomDirection defaultZoomDirection;
			// An explicitly hit X axis is zoomed alone. If only a Y axis was hit, the X list stays
			// empty.
			if (xmifs != null)
				lzaxesX.Add(xmifs);
			else if (xmifr == null)
			{
				// no axis has been specified, use all zoomable X axes
				if (m_listXAxes != null)
				{
					foreach (Axes.AxisX axisX in m_listXAxes)
					{
						if (axisX.m_bZoomingEnabled)
							lzaxesX.Add(axisX);
					}
				}
			}

			// get the axes for zooming and initialize their temporary zoom information
			lzaxesY = new List<Axes.AxisY>(m_listYAxes != null ? m_listYAxes.Count : 0);


			// The same rule applies to Y: an axis hit by the pinch is zoomed alone, otherwise all
			// zoomable Y axes are used unless an X axis was hit.
			if (xmifr != null)
				lzaxesY.Add(xmifr);
			else if (xmifs == null)
			{
				// no axis has been specified, use all zoomable Y axes
				if (m_listYAxes != null)
				{
					foreach (Axes.AxisY axisY in m_listYAxes)
					{
						if (axisY.m_bZoomingEnabled)
							lzaxesY.Add(axisY);
					}
				}
			}

			// if no axis was found, return
			if (xmifs == null && xmifr == null)
			{
				// check inside graph
				bool bInside = IsPositionOverGraphArea((int)(start.X / m_lightningChartBase.m_fScreenXMultiplier), (int)(start.Y / m_lightningChartBase.m_fScreenYMultiplier))
					&& IsPositionOverGraphArea((int)(end.X / m_lightningChartBase.m_fScreenXMultiplier), (int)(end.Y / m_lightningChartBase.m_fScreenYMultiplier));

				// zoom &amp; pan doesn't have explicit axes or not both points inside graph
				if (!bInside)
				{
					return;
				}
			}

			// With no axis to zoom, return before the rendering job count is touched.
			if (lzaxesX.Count < 1 && lzaxesY.Count < 1)
				return;

			// initialize the temporary zoom information to default
			InitAxisTemporaryZoomInfos(lzaxesX, lzaxesY);

			defaultZoomDirection = m_zoomPanOptions.m_multiTouchZoomDirection;


			// This increment is paired with the decrement at the end of the method under the same
			// lock. Any return added between them would leave the rendering job count raised.
			lock (m_lightningChartBase.m_renderingLock)
			{
				m_lightningChartBase.m_iRenderingJobCount++;
			}

			// Both flags are set before any range is computed. InitAtEventRanges may set xmigf
			// from the BeforeZooming handler's Cancel, and the check after it relies on that value
			// coming only from this pinch.
			xmigf = false;
			xmigg = true;

			// handle zoom around specified axis
			if (defaultZoomDirection == MultiTouchZoomDirection.XAxis)
			{
				// xmift stays true for the rest of the gesture, so the initial pinch points are
				// stored only on the first call. Later calls zoom relative to those points until
				// ResetMultiTouchZoom clears the flag.
				if (!xmift)
					InitTemporalZoomValues(ref start, ref end, lzaxesX);

				// X-direction: get the actual zoomed area on X-axes
				foreach (Axes.AxisX axisX in lzaxesX)
					axisX.SetRangesByMousePositions(xmifn, xmifo, start, end);
			}
			else if (defaultZoomDirection == MultiTouchZoomDirection.YAxis)
			{
				// Same as for X: xmifu keeps the first Y pinch points until ResetMultiTouchZoom.
				if (!xmifu)
					InitTemporalZoomValues(ref start, ref end, lzaxesY);

				// Y-direction: get the actual zoomed area on Y-axes
				foreach (Axes.AxisY axisY in lzaxesY)
					axisY.UpdateRangesByMousePositions(xmifp, xmifq, start, end);
			}
			else if (defaultZoomDirection == MultiTouchZoomDirection.Free)
			{
				// free zoom in X-axis only or with multilayered Y-axes:
				if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
				{
					if (!xmift)
						InitTemporalZoomValues(ref start, ref end, lzaxesX);

					foreach (Axes.AxisX axisX in lzaxesX)
						axisX.SetRangesByMousePositions(xmifn, xmifo, start, end);

					if (!xmifu)
						InitTemporalZoomValues(ref start, ref end, lzaxesY);

					// update only those Y-axis which is in the same segment with the pinch
					float yStart = start.Y;
					// This walks the whole Y axis list rather than lzaxesY. Axes outside the
					// pinched segment get their temporary range reset to the current range, so
					// they report no change afterwards.
					foreach (Axes.AxisY axisY in m_listYAxes ?? new List<Axes.AxisY>())
					{
						if (!axisY.m_bZoomingEnabled)
							continue;

						float yTop, yHeight;
						axisY.GetGraphSegmentTopAndHeight(out yTop, out yHeight);
						// The bounds are inclusive, so a pinch exactly on the border of two
						// segments updates the Y axes of both.
						if (yTop <= yStart && yStart <= (yTop + yHeight))
						{
							// pinch Y coordinate corresponds to this axis so update its range
							axisY.UpdateRangesByMousePositions(xmifp, xmifq, start, end);
						}
						else
						{
							//otherwise don't update it
							axisY.m_dTempMinimum = axisY.m_dMinimum;
							axisY.m_dTempMaximum = axisY.m_dMaximum;
						}
					}
				}
				else
				{
					// free zoom with a single graph segment
					// initalize the temporal zooming ranges for the X and Y axes
					if (!xmift)
						InitTemporalZoomValues(ref start, ref end, lzaxesX);
					if (!xmifu)
						InitTemporalZoomValues(ref start, ref end, lzaxesY);

					// update the X axis
					foreach (Axes.AxisX axisX in lzaxesX)
						axisX.SetRangesByMousePositions(xmifn, xmifo, start, end);
					// update the Y axis
					foreach (Axes.AxisY axisY in lzaxesY)
						axisY.UpdateRangesByMousePositions(xmifp, xmifq, start, end);
				}
			}
			else
			{
				// make sure that the railAngle is in range [0,360.0)
				railAngle %= 360.0;
				// The C# % operator keeps the sign of the dividend, so -30 % 360 is still -30.
				// Adding 360 turns it into 330, which keeps the angle comparisons below in [0,
				// 360).
				if (railAngle < 0.0)
					railAngle += 360.0;

				// The rail half tolerance is the configured rail angle folded into [0, 360). With
				// a setting of 10, a pinch at 355 degrees is within 10 of 360 and zooms X only,
				// one at 85 degrees is within 10 of 90 and zooms Y only, and one at 45 degrees
				// falls through to the free zoom branch.
				double railHalfTolerance = Math.Abs(m_zoomPanOptions.m_dRailAngle % 360.0);	// use the actual rail angle
				if (Math.Abs(railAngle) < railHalfTolerance || Math.Abs(railAngle - 180.0) < railHalfTolerance || Math.Abs(railAngle - 360.0) < railHalfTolerance)
				{
					// zoomed along the X axes
					if (!xmift)
						InitTemporalZoomValues(ref start, ref end, lzaxesX);

					foreach (Axes.AxisX axisX in lzaxesX)
						axisX.SetRangesByMousePositions(xmifn, xmifo, start, end);
				}
				else if (Math.Abs(railAngle - 90.0) < railHalfTolerance || Math.Abs(railAngle - 270.0) < railHalfTolerance)
				{
					// zoomed along the Y axes

					// layered graph segments -> update all Y-axes
					if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
					{
						// update all Y-axes
						if (!xmifu)
							InitTemporalZoomValues(ref start, ref end, lzaxesY);
						foreach (Axes.AxisY axisY in lzaxesY)
							axisY.UpdateRangesByMousePositions(xmifp, xmifq, start, end);
					}
					else
					{
						// update only the Y-axes whose segment contains the pinch
						if (!xmifu)
							InitTemporalZoomValues(ref start, ref end, lzaxesY);

						float yStart = start.Y;
						foreach (Axes.AxisY axisY in m_listYAxes ?? new List<Axes.AxisY>())
						{
							if (!axisY.m_bZoomingEnabled)
								continue;

							float yTop, yHeight;
							axisY.GetGraphSegmentTopAndHeight(out yTop, out yHeight);
							if (yTop <= yStart && yStart <= (yTop + yHeight))
							{
								// pinch Y coordinate corresponds to this axis so update its range
								axisY.UpdateRangesByMousePositions(xmifp, xmifq, start, end);
							}
							else
							{
								//otherwise don't update it
								axisY.m_dTempMinimum = axisY.m_dMinimum;
								axisY.m_dTempMaximum = axisY.m_dMaximum;
							}
						}
					}
				}
				else
				{
					// zoom in free direction
					if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
					{
						if (!xmift)
							InitTemporalZoomValues(ref start, ref end, lzaxesX);

						foreach (Axes.AxisX axisX in lzaxesX)
							axisX.SetRangesByMousePositions(xmifn, xmifo, start, end);

						// update only those Y-axis which is in the same segment with the pinch
						if (!xmifu)
							InitTemporalZoomValues(ref start, ref end, lzaxesY);

						float yStart = start.Y;
						foreach (Axes.AxisY axisY in m_listYAxes ?? new List<Axes.AxisY>())
						{
							if (!axisY.m_bZoomingEnabled)
								continue;

							float yTop, yHeight;
							axisY.GetGraphSegmentTopAndHeight(out yTop, out yHeight);
							if (yTop <= yStart && yStart <= (yTop + yHeight))
							{
								// pinch Y coordinate corresponds to this axis so update its range
								axisY.UpdateRangesByMousePositions(xmifp, xmifq, start, end);
							}
							else
							{
								//otherwise don't update it
								axisY.m_dTempMinimum = axisY.m_dMinimum;
								axisY.m_dTempMaximum = axisY.m_dMaximum;
							}
						}
					}
					else
					{
						// free zoom with a single graph segment
						// initalize the temporal zooming ranges for the X and Y axes
						if (!xmift)
							InitTemporalZoomValues(ref start, ref end, lzaxesX);
						if (!xmifu)
							InitTemporalZoomValues(ref start, ref end, lzaxesY);

						// update the X axis
						foreach (Axes.AxisX axisX in lzaxesX)
							axisX.SetRangesByMousePositions(xmifn, xmifo, start, end);
						// update the Y axis
						foreach (Axes.AxisY axisY in lzaxesY)
							axisY.UpdateRangesByMousePositions(xmifp, xmifq, start, end);
					}
				}
			}

			// All axes are passed, not only the zoomed ones, as new list copies. Axes whose
			// temporary range equals their current range produce no entry. With toBeRedrawn false
			// nothing is pushed to the zoom stack.
			InitAtEventRanges(m_listXAxes != null ? new List<Axes.AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<Axes.AxisY>(m_listYAxes) : null, false, false);

			// When a BeforeZooming handler cancelled, the draw and the Zoomed event are both
			// skipped.
			if (!xmigf)
			{
				OnAfterDraw(lzaxesX, lzaxesY);
				RaiseZoomedEvent();
			}

			lock (m_lightningChartBase.m_renderingLock)
			{
				m_lightningChartBase.m_iRenderingJobCount--;
			}
		}

		/// <summary>
		/// Gets the axes from the multi-touch positions given.
		/// </summary>
		private void GetAxesFromMultiTouchPositions(PointFloat start, PointFloat end, out Axes.AxisY axisY, out Axes.AxisX axisX)
		{
			axisX = null;
			axisY = null;

			int iStartX = (int)start.X;
			int iStartY = (int)start.Y;
			int iEndX = (int)end.X;
			int iEndY = (int)end.Y;


			// find an X axis over both points
			foreach (Axes.AxisX axis in m_listXAxes ?? Enumerable.Empty<Axes.AxisX>())
			{
				// The first X axis found under both points wins, and later matches are ignored.
				if (axisX == null && axis.IsPositionOverAxis(iStartX, iStartY) && axis.IsPositionOverAxis(iEndX, iEndY))
					axisX = axis;
			}

			// find an Y axis over both points
			foreach (Axes.AxisY axis in m_listYAxes ?? Enumerable.Empty<Axes.AxisY>())
			{
				// The same first-match rule applies to Y axes.
				if (axisY == null && axis.IsPositionOverAxis(iStartX, iStartY) && axis.IsPositionOverAxis(iEndX, iEndY))
					axisY = axis;
			}
		}


		/// <summary>
		/// Stores the initial pinch points for the X axes.
		/// </summary>
		/// <param name="start">The start point.</param>
		/// <param name="end">The end point.</param>
		/// <param name="lzaxesX">The list of the axes which have been zoomed.</param>
		private void InitTemporalZoomValues(ref PointFloat start, ref PointFloat end, List<Axes.AxisX> lzaxesX)
		{
			xmift = true;

			xmifn = start;
			xmifo = end;

			// set the initial pinch positions
			foreach (Axes.AxisX axisX in lzaxesX)
				axisX.SetInitialPinchXValue(start, end);

			return;
		}
		/// <summary>
		/// Stores the initial pinch points for the Y axes.
		/// </summary>
		/// <param name="start">The start point.</param>
		/// <param name="end">The end point.</param>
		/// <param name="lzaxisY">The list of the axes which have been zoomed.</param>
		private void InitTemporalZoomValues(ref PointFloat start, ref PointFloat end, List<Axes.AxisY> lzaxisY)
		{
			xmifu = true;
			
			xmifp = start;
			xmifq = end;

			// set the initial pinch positions
			foreach (Axes.AxisY axisY in lzaxisY ?? Enumerable.Empty<Axes.AxisY>())
				axisY.AssignInitialPinchValues(start, end);

			return;
		}

		/// <summary>
		/// Clears the initial pinch values of all axes.
		/// </summary>
		internal void ResetMultiTouchZoom()
		{
			foreach (Axes.AxisX axisX in m_listXAxes ?? Enumerable.Empty<Axes.AxisX>())
				axisX.ClearInitialPinchValues();

			foreach (Axes.AxisY axisY in m_listYAxes ?? Enumerable.Empty<Axes.AxisY>())
				axisY.ClearInitialPinchValues();

			// Clearing both flags makes the next pinch store fresh initial points.
			xmift = false;
			xmifu = false;
		}

		/// <summary>
		/// Initializes the temporary zoom information to default.
		/// </summary>
		/// <param name="lzaxesX">The list of zoomed axes.</param>
		/// <param name="lzaxesY">The list of zoomed axes.</param>
		private static void InitAxisTemporaryZoomInfos(List<Axes.AxisX> lzaxesX, List<Axes.AxisY> lzaxesY)
		{
			// Temporary ranges start at the current range so an axis the pinch leaves untouched
			// reports no change.
			foreach (Axes.AxisX axisX in lzaxesX)
			{
				if (axisX.m_bZoomingEnabled)
				{
					axisX.m_dTempMinimum = axisX.m_dMinimum;
					axisX.m_dTempMaximum = axisX.m_dMaximum;
				}
			}

			if (lzaxesY != null)
			{
				foreach (Axes.AxisY axisY in lzaxesY)
				{
					if (axisY.m_bZoomingEnabled)
					{
						axisY.m_dTempMinimum = axisY.m_dMinimum;
						axisY.m_dTempMaximum = axisY.m_dMaximum;
					}
				}
			}
		}



		/// <summary>
		/// Collects the range changes of the zoomed axes and raises the BeforeZooming event.
		/// </summary>
		/// <param name="lzaxesX">The list of zoomed axes.</param>
		/// <param name="lzaxesY">The list of zoomed axes.</param>
		/// <param name="toBeRedrawn">true pushes the range changes to the zoom stack</param>
		/// <param name="byWheel">true if zoomed by mouse wheel</param>
		private void InitAtEventRanges(List<Axes.AxisX> lzaxesX, List<Axes.AxisY> lzaxesY, bool toBeRedrawn, bool byWheel)
		{
			int countX = lzaxesX != null ? lzaxesX.Count : 0;
			// The only caller in this file passes null when an axis list is missing, and a null
			// list counts as empty.
			int countY = lzaxesY != null ? lzaxesY.Count : 0;
			List<RangeChangeInfo> listRangeBoundsX = new List<RangeChangeInfo>(countX);
			List<RangeChangeInfo> listRangeBoundsY = new List<RangeChangeInfo>(countY);

			for (int i = 0; i < countX; i++)
			{
				var axis = lzaxesX[i];
				if (!axis.m_bZoomingEnabled)
					continue;
				// Only axes whose temporary range differs from the current one are reported, so an
				// unchanged axis never reaches BeforeZooming or the stack.
				if (axis.m_dTempMinimum != axis.m_dMinimum || axis.m_dTempMaximum != axis.m_dMaximum)
				{
					RangeChangeInfo rangeInfo = new RangeChangeInfo();
					rangeInfo.Axis = axis;
					rangeInfo.NewMin = (axis).m_dTempMinimum;
					rangeInfo.NewMax = (axis).m_dTempMaximum;
					rangeInfo.OldMin = axis.m_dMinimum;
					rangeInfo.OldMax = axis.m_dMaximum;
					listRangeBoundsX.Add(rangeInfo);
				}
			}

			for (int i = 0; i < countY; i++)
			{
				var axis = lzaxesY[i];
				if (!axis.m_bZoomingEnabled)
					continue;
				if (axis.m_dTempMinimum != axis.m_dMinimum || axis.m_dTempMaximum != axis.m_dMaximum)
				{
					RangeChangeInfo rangeInfo = new RangeChangeInfo();
					rangeInfo.Axis = axis;
					rangeInfo.NewMin = (axis).m_dTempMinimum;
					rangeInfo.NewMax = (axis).m_dTempMaximum;
					rangeInfo.OldMin = axis.m_dMinimum;
					rangeInfo.OldMax = axis.m_dMaximum;
					listRangeBoundsY.Add(rangeInfo);
				}
			}

			// Both operands are bool, so the non-short-circuit & gives the same result as &&.
			// Range changes are pushed only in pop-from-zoom-stack mode and only when toBeRedrawn
			// is true.
			if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack & toBeRedrawn)
			{
				List<RangeChangeInfo> theList = new List<RangeChangeInfo>(listRangeBoundsX.Count + listRangeBoundsY.Count);
				theList.AddRange(listRangeBoundsX);
				theList.AddRange(listRangeBoundsY);
				xmigj.Push(theList);
			}

			xmigg = true;
			xmigf = false;

			// call BeforeZooming event
			if (xmigy != null)
			{
				BeforeZoomingXYEventArgs e = new BeforeZoomingXYEventArgs();
				e.ByWheel = byWheel;
				// xmigf was just set to false, so handlers always start with Cancel false and
				// their answer is read back.
				e.Cancel = xmigf;
				e.XRanges = listRangeBoundsX;
				e.YRanges = listRangeBoundsY;

				xmigy(this, e);
				xmigf = e.Cancel;
			}
		}

		private void RaiseZoomedEvent()
		{
			xmigg = true;

			// call Zoomed event
			if (xmiha != null)
			{
				int xAxesCount = m_listXAxes != null ? m_listXAxes.Count : 0;
				int yAxesCount = m_listYAxes != null ? m_listYAxes.Count : 0;

				List<RangeInfo> xRanges = new List<RangeInfo>(xAxesCount);
				List<RangeInfo> yRanges = new List<RangeInfo>(yAxesCount);

				for (int i = 0; i < xAxesCount; i++)
				{
					Arction.Wpf.ChartingMVVM.Axes.AxisX axis = m_listXAxes[i];
					if (!axis.m_bZoomingEnabled)
						continue;

					RangeInfo rangeInfo = new RangeInfo();
					rangeInfo.Axis = axis;
					rangeInfo.CurrentMin = axis.m_dMinimum;
					rangeInfo.CurrentMax = axis.m_dMaximum;
					xRanges.Add(rangeInfo);
				}

				for (int i = 0; i < yAxesCount; i++)
				{
					Arction.Wpf.ChartingMVVM.Axes.AxisY axis = m_listYAxes[i];
					if (!axis.m_bZoomingEnabled)
						continue;

					RangeInfo rangeInfo = new RangeInfo();
					rangeInfo.Axis = axis;
					rangeInfo.CurrentMin = axis.m_dMinimum;
					rangeInfo.CurrentMax = axis.m_dMaximum;
					yRanges.Add(rangeInfo);
				}

				ZoomedXYEventArgs e = new ZoomedXYEventArgs();
				e.XRanges = xRanges;
				e.YRanges = yRanges;
				xmiha(this, e);
				// A Zoomed handler can suppress rendering by setting CancelRendering.
				xmigg = !e.CancelRendering;
			}
		}


		/// <summary>
		/// Conversion from pixel coordinate.
		/// Converts two coordinates of the interactive zoom operation from pixel values to axis values,
		/// fitting the zoomed area to the aspect ratio of the graph area.
		/// </summary>
		/// <param name="pixelStartX">Start X pixel coordinate of the zooming operation</param>
		/// <param name="pixelStartY">Start Y pixel coordinate of the zooming operation</param>
		/// <param name="pixelEndX">End X pixel coordinate of the zooming operation</param>
		/// <param name="pixelEndY">End Y pixel coordinate of the zooming operation</param>
		/// <param name="startZoomY">Zoomed area start in the Y axis</param>
		/// <param name="zoomedHeight">Zoomed area end in the Y axis</param>
		/// <param name="startZoomX">Zoomed area start in the X axis</param>
		/// <param name="zoomedWidth">Zoomed area end in the X axis</param>
		/// <param name="takeIntoAccountAspectRatio"></param>
		/// <param name="axisX"></param>
		/// <param name="axisY"></param>
		private void ConvertPixelCoordinatesToZoomedRange(int pixelStartX, int pixelStartY, int pixelEndX, int pixelEndY,
			out double startZoomY, out double zoomedHeight, out double startZoomX, out double zoomedWidth, bool takeIntoAccountAspectRatio,
			out Axes.AxisX axisX, out Axes.AxisY axisY)
		{
			#region Validation and checks
			// The indexes come from the aspect ratio options and must be valid for the axis lists,
			// otherwise the indexer throws.
			axisX = m_listXAxes != null ? m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex] : null;
			axisY = m_listYAxes != null ? m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex] : null;

			if (axisX == null || axisY == null)
			{
				startZoomX = 0;
				startZoomY = 0;
				zoomedWidth = 0;
				zoomedHeight = 0;
				return;
			}
			// prevent division by zero in rounding issues.
			if (pixelEndX - 1 <= pixelStartX)
				pixelEndX = pixelStartX + 2;
			// Forcing the end at least two pixels past the start keeps w and h at 2 or more, so
			// the aspect ratio fitting below never divides by zero.
			if (pixelEndY - 1 <= pixelStartY)
				pixelEndY = pixelStartY + 2;
			#endregion Validation and checks

			#region Step 1: Calculate rectangle that fits aspect ratio

			GetRectangleZoomRectangle();

			RectangleZoomMode zoomMode = m_zoomPanOptions.m_rectangleZoomMode;
			bool limitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
			double graphWidth = m_lightningChartBase.m_iWidth - m_iMarginLeft - m_iMarginRight - 2;
			double graphHeight = m_lightningChartBase.m_iHeight - m_iMarginTop - m_iMarginBottom - 2;
			// Example: an 800 by 400 graph gives a ratio of 2. A 100 by 80 drag has w below 80 *
			// 2, so w is widened to 160 and h stays 80.
			double aspectRatio = graphWidth / graphHeight;
			double w = pixelEndX - pixelStartX;
			double h = pixelEndY - pixelStartY;

			if (m_zoomPanOptions.IsRectangleZoomAboutOrigin())
			{
				if (zoomMode != RectangleZoomMode.AboutYAxisZoomOrigin)
				{
					// The origin is converted to a pixel coordinate so it can be compared with the
					// drag end point.
					float originX = axisX.ValueToCoordInternal(axisX.m_dZoomOrigin, false, null);
					if (originX < xmiga.m_endPoint.X)
						pixelEndX = (int)xmiga.m_endPoint.X;
					else
						pixelEndX = (int)originX;

					// The rectangle is mirrored about the zoom origin. With the origin at 300 and
					// the drag end at 340, halfWidth is 40, the end becomes 340 and the start 260.
					int halfWidth = (int)(originX - xmiga.m_endPoint.X);
					if (halfWidth < 0)
						halfWidth = -halfWidth;

					pixelStartX = pixelEndX - 2 * halfWidth;
					w = pixelEndX - pixelStartX;
				}
				if (zoomMode != RectangleZoomMode.AboutXAxisZoomOrigin)
				{
					float originY = axisY.ValueToCoordInternal(axisY.m_dZoomOrigin);
					if (originY < xmiga.m_endPoint.Y)
						pixelEndY = (int)xmiga.m_endPoint.Y;
					else
						pixelEndY = (int)originY;

					// The same mirroring about the Y origin, taking the absolute value because the
					// drag may end above or below the origin.
					int halfHeight = (int)(xmiga.m_endPoint.Y - originY);
					if (halfHeight < 0)
						halfHeight = -halfHeight;

					pixelStartY = pixelEndY - 2 * halfHeight;
					h = pixelEndY - pixelStartY;
				}
			}

			// extend the rectangle to the aspect ratio of the graph area
			if (w < h * aspectRatio)
				w = h * aspectRatio;
			else
				h = w / aspectRatio;

			// Check that the required size doesn't exceed the graph area
			if (limitInsideGraph)
			{
				// Shrinking keeps the aspect ratio. Example: a graph width of 600 and w of 900
				// give a scale of 2/3, so h of 450 becomes 300.
				if (graphWidth < w)
				{
					double control2rectangle = graphWidth / w;
					w = graphWidth;
					h *= control2rectangle;
				}
				if (graphHeight < h)
				{
					double control2rectangle = graphHeight / h;
					h = graphHeight;
					w *= control2rectangle;
				}
			}
			#endregion Step 1: Calculate rectangle that fits aspect ratio

			switch (zoomMode)
			{
				case RectangleZoomMode.Horizontal:
				case RectangleZoomMode.Vertical:
				case RectangleZoomMode.HorizontalAndVertical:
					// Ok, normal rectangle zoom
					if (xmiga.m_startPoint.X < xmiga.m_endPoint.X)
					{
						// Start at left
						pixelStartX = (int)xmiga.m_startPoint.X;
						pixelEndX = pixelStartX + (int)w;
					}
					else
					{
						// Start at right
						pixelEndX = (int)xmiga.m_startPoint.X;
						pixelStartX = pixelEndX - (int)w;
					}

					if (xmiga.m_startPoint.Y < xmiga.m_endPoint.Y)
					{
						// Start at top
						pixelStartY = (int)xmiga.m_startPoint.Y;
						pixelEndY = pixelStartY + (int)h;
					}
					else
					{
						// Start at bottom
						pixelEndY = (int)xmiga.m_startPoint.Y;
						pixelStartY = pixelEndY - (int)h;
					}
					break;
				case RectangleZoomMode.AboutXAxisZoomOrigin:
					// In the origin modes the rectangle is centered on the axis zoom origin
					// instead of the drag start point.
					pixelStartX = (int)(axisX.ValueToCoordInternal(axisX.m_dZoomOrigin, false, null) - w / 2);
					pixelEndX = pixelStartX + (int)w;

					if (xmiga.m_endPoint.Y < xmiga.m_startPoint.Y)
					{
						// Y start at bottom
						pixelEndY = (int)xmiga.m_startPoint.Y;
						pixelStartY = pixelEndY - (int)h;
					}
					else
					{
						// Y start at top
						pixelStartY = (int)xmiga.m_startPoint.Y;
						pixelEndY = pixelStartY + (int)h;
					}
					break;
				case RectangleZoomMode.AboutYAxisZoomOrigin:
					pixelStartY = (int)(axisY.ValueToCoordInternal(axisY.m_dZoomOrigin) - h / 2);
					pixelEndY = pixelStartY + (int)h;

					if (xmiga.m_endPoint.X < xmiga.m_startPoint.X)
					{
						// X start at right
						pixelEndX = (int)xmiga.m_startPoint.X;
						pixelStartX = pixelEndX - (int)w;
					}
					else
					{
						// X start at left
						pixelStartX = (int)xmiga.m_startPoint.X;
						pixelEndX = pixelStartX + (int)w;
					}
					break;
				case RectangleZoomMode.AboutXYZoomOrigin:
					pixelStartX = (int)(axisX.ValueToCoordInternal(axisX.m_dZoomOrigin, false, null) - w / 2);
					pixelEndX = pixelStartX + (int)w;
					pixelStartY = (int)(axisY.ValueToCoordInternal(axisY.m_dZoomOrigin) - h / 2);
					pixelEndY = pixelStartY + (int)h;
					break;
			}

			// Check that the zoom rectangle doesn't exceed the limits
			if (limitInsideGraph)
			{
				// When clamping, the rectangle is moved back inside the margins while its width
				// and height are kept. Only one edge is pinned per axis.
				if (pixelStartX < m_iMarginLeft - 1)
				{
					pixelStartX = m_iMarginLeft - 1;
					pixelEndX = pixelStartX + (int)w;
				}
				if (pixelStartY < m_iMarginTop + 1)
				{
					pixelStartY = m_iMarginTop + 1;
					pixelEndY = pixelStartY + (int)h;
				}
				if (m_lightningChartBase.m_iWidth - m_iMarginRight - 1 < pixelEndX)
				{
					pixelEndX = m_lightningChartBase.m_iWidth - m_iMarginRight - 1;
					pixelStartX = pixelEndX - (int)w;
				}
				if (m_lightningChartBase.m_iHeight - m_iMarginBottom - 1 < pixelEndY)
				{
					pixelEndY = m_lightningChartBase.m_iHeight - m_iMarginBottom - 1;
					pixelStartY = pixelEndY - (int)h;
				}
			}


			// All four outputs are axis values of the rectangle edges, so the two "zoomed" outputs
			// hold end values, not sizes.
			axisX.CoordToValueInternal(pixelStartX, out startZoomX, false);
			axisY.CoordToValueInternal(pixelStartY, out startZoomY);
			axisX.CoordToValueInternal(pixelEndX, out zoomedWidth, false);
			axisY.CoordToValueInternal(pixelEndY, out zoomedHeight);
		}

		/// <summary>
		/// Called when margins have changed.
		/// </summary>
		protected override void HandleMarginsChanged()
		{
			base.HandleMarginsChanged();

			// update the cached graph segment information and the rectangle
			xmigi = GetGraphSegmentInfo();
			// Margins move the graph area, so the cached segment info and zoom rectangle are
			// recomputed after the base class update.
			xmigl = GetRectangleZoomRectangle();
		}

		#endregion

		#region Zoom

		/// <summary>
		/// Zooms by factor.
		/// </summary>
		/// <param name="zoomCenterCoord">Zoom center coordinate in client area pixels.</param>
		/// <param name="zoomFactor">Zoom factor.</param>
		/// <param name="zoomX">Sets whether zoomX by factor is allowed.</param>
		/// <param name="zoomY">Sets whether zoomY by factor is allowed.</param>
		/// <param name="UseDIP">Use DIP coords instead of pixels.</param>
		[Description("Zooms in by factor.")]
		public void ZoomByFactor(PointInt zoomCenterCoord, double zoomFactor, bool zoomX, bool zoomY, bool UseDIP = true)
		{
			if (m_lightningChartBase.IfValidXEventCollectorMustResumeRendering(false))
				m_lightningChartBase.ForceStopXEventCollection();

			if (UseDIP)
			{
				// DIP input is scaled by the screen multipliers to pixels before the internal
				// overload is called.
				zoomCenterCoord.X = (int)(zoomCenterCoord.X * m_lightningChartBase.m_fScreenXMultiplier);
				zoomCenterCoord.Y = (int)(zoomCenterCoord.Y * m_lightningChartBase.m_fScreenYMultiplier);
			}

			ZoomByFactor(zoomCenterCoord, zoomFactor, zoomX, zoomY, false, false);
			// The interaction state is cleared before InitAtEvent so no leftover drag state
			// outlives the programmatic zoom.
			m_userInteractionState = UserInteractionState.None;
		
			// zoom done, reset state.
			InitAtEvent();
		}
		#endregion
	}
}
