/*
 * Turns mouse-wheel, hover and pan input on an XY view into axis range changes, cursor choices and
 * redraw requests. WheelScrolled first tries per-axis wheel panning or zooming over the axes, then
 * falls back to zooming the whole chart around the mouse, with the Mouse_Wheel_Action_* helpers
 * computing the new ranges. UserInteractiveDevice and MouseMapItemCheck hit-test X axes and map
 * items, and record the hit in m_overUserInteractiveObject.m_pointedSeries for the rest of the
 * view. Pan and PanByTouch drag the axes collected by Capture_Axes_OriginalRange, stepping
 * m_updateLevel through a fixed order and ending at a whole-scene update.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using Arction.Wpf;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY : Arction.Wpf.ChartingMVVM.Views.View2D
	{
		#region Methods (private)
		/// <summary>
		/// Runs interaction detection on the X axes and sets the cursor for a series being dragged
		/// over them. Returns true when any axis reports an active interaction, so the caller knows
		/// a redraw is needed.
		/// </summary>
		private bool UserInteractiveDevice(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool checkChartToolsForInteraction)
		//---------------------------------------------------------------------------------------------------------------------------------------------------------
		{
			if (m_rdFacRD == null)
				return false;

			bool invalidate = false;
			// axes
			bool bSeriesDragDropStateX = false;
			// Set by nothing in this method, so only the X-axis drag-drop state can change the
			// cursor here.
			bool bSeriesDragDropStateY = false;
			bool bDisableSeriesDragDrop = false;
			// The axis in axisNavigator is skipped unless it is already in an interaction, so
			// hovering over it alone does not start detection.
			foreach (AxisX axis in m_listXAxes ?? Enumerable<AxisX>.Empty)
			{
				if (axisNavigator != axis || axis.m_interactionState != UserInteractiveObject.InteractionState.None)
				{
					axis.DetectInteraction(eventArguments, eventType, DetectionScope.Full, true, checkChartToolsForInteraction, false);

					// DetectInteraction may have updated the pointed object, so this test is made
					// after each axis's detection and not once before the loop.
					if (m_overUserInteractiveObject.m_pointedSeries is SeriesBaseXY)
					{
						SeriesBaseXY series = (SeriesBaseXY)m_overUserInteractiveObject.m_pointedSeries;
						if (series.m_interactionState == UserInteractiveObject.InteractionState.Drag)
						{
							// A dragged series can only be dropped on another primary X axis that
							// allows drag-drop. In every other case the drop is marked as
							// disabled, even when some other axis allows it.
							if (axis.m_bAllowSeriesDragDrop && axis.m_type == Axes.AxisXYBase.AxisType.primary && axis != series.m_axisX)
								bSeriesDragDropStateX = true;
							else
								bDisableSeriesDragDrop = true;
						}
					}

					if (axis.m_interactionState != UserInteractiveObject.InteractionState.None)
					{
						// An axis in interaction takes over as the pointed object and replaces any
						// series set above.
						m_overUserInteractiveObject.m_pointedSeries = axis;
						invalidate = true;

						// An axis drag or a drag mode also asks the map, if there is one, to
						// refresh its facts, because moving the axis moves the map.
						if (axis.m_dragMode != AxisDragMode.None || axis.m_interactionState == Arction.Wpf.ChartingMVVM.UserInteractiveObject.InteractionState.Drag) // maps drag
						{
							if (m_map != null)
								this.m_map.m_updateFacts = true;
						}
					}
				}
			}

			// A valid drop target takes priority and shows the hand cursor. The disabled branch is
			// only used when no axis accepted the drop.
			if (bSeriesDragDropStateX)
			{
				SetChartCursor(MouseCursors.Hand);
				invalidate = true; // mouse over something -> need to redraw
			}
			else if (bDisableSeriesDragDrop)
			{
				// The stored mouse position is truncated to whole pixels for the position tests
				// below.
				RenderingDefinitions.Double2 position = this.m_rdFacRD.m_rdMousePosition;
				int x = (int)position.X;
				int y = (int)position.Y;
				// Constant lines and bands keep their own drag cursors as long as the mouse is
				// still over the chart.
				if (m_overUserInteractiveObject.m_pointedSeries is SeriesXY.ConstantLine)
				{
					if (m_rdFacRD.IsPositionOver(x, y))
						SetChartCursor(MouseCursors.HSplit);
				}
				else if (m_overUserInteractiveObject.m_pointedSeries is SeriesXY.Band)
				{
					if (m_rdFacRD.IsPositionOver(x, y))
						((SeriesXY.Band)m_overUserInteractiveObject.m_pointedSeries).SetProperCursor();
				}
				else
				{
					UserInteractiveObject target = m_overUserInteractiveObject.m_pointedSeries as UserInteractiveObject;
					// Other dragged objects show the "No" cursor. A series only does so when its
					// dragging is disabled.
					if ((target != null) && (target.m_interactionState == Arction.Wpf.ChartingMVVM.UserInteractiveObject.InteractionState.Drag))
					{
						if (target is SeriesBaseXY)
						{
							if (((SeriesBaseXY)target).m_bDisableDragging == true)
							{
								SetChartCursor(MouseCursors.No);
							}
						}
						else
						{
							SetChartCursor(MouseCursors.No);
						}
					}
				}
			}
			return invalidate;
		}

		/// <summary>
		/// Mouse wheel scrolled.
		/// </summary>
		/// <param name="eventArguments">Parameter gives access to the mouse event argument data.</param>
		/// <returns>Return true if chart re-drawing needed. Base class (AChartView) will always return false. Override to change behavior.</returns>
		public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
		//------------------------------------------------------------------------------------------------------------
		{
			// Without rendering facts or zoom/pan options there is nothing to measure or change,
			// so no redraw is requested.
			if (m_rdFacRD == null || m_zoomPanOptions == null)
				return false;

			// The mouse position is rounded to whole pixels and written back, so that later hit
			// tests and the chart-level zoom centre use the same point.
			PointInt position = ExtensionsClass.ToPointInt(this.m_rdFacRD.GetMousePosition(eventArguments, false), PointRounding.Round);
			this.m_rdFacRD.m_rdMousePosition = new RenderingDefinitions.Double2((double)position.X, (double)position.Y);

			// 2011-06-14: Check if over axis.
			// 2010-02-01: Wheel actions.
			if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
			{
				Boolean bIsPan,
						bIsZoom,
						bIsPanEvent,
						bIsZoomEvent;
				Int32 iMouseX,
					  iMouseY;
				Boolean bWheelUp,
						bIsOverYAxes,
						bIsOverXAxes;

				// Pan and Zoom change only the one axis under the mouse. PanAll and ZoomAll change
				// every eligible axis of an orientation once the mouse is over any axis of that
				// orientation.
				bIsPan = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan;
				bIsZoom = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom;
				bIsPanEvent = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan ||
											m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll;
				bIsZoomEvent = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom ||
											 m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll;
				iMouseX = position.X;
				iMouseY = position.Y;
				// Any positive delta counts as wheel up. A zero or negative delta is treated as
				// wheel down by the axis helpers.
				bWheelUp = eventArguments.Delta > 0.0;

				// To be able to eliminate some rows from future check.
				// Check y axis.
				bIsOverYAxes = false;
				// This first pass only finds out whether the mouse is over any interactive Y axis,
				// which the PanAll and ZoomAll cases need before the second pass changes anything.
				foreach (AxisY axis in m_listYAxes ?? Enumerable<AxisY>.Empty)
				{
					if (axis.m_bVisible && axis.m_bUserInteraction && axis.IsPositionOverAxis(iMouseX, iMouseY))
					{
						bIsOverYAxes = true;
						break;
					}
				}

				foreach (AxisY axis in m_listYAxes ?? Enumerable<AxisY>.Empty)
				{
					if (axis.m_bVisible && axis.m_bUserInteraction)
					{
						// Panning is tested first, so an axis with panning enabled never reaches
						// the zoom branch during a pan event.
						if (bIsPanEvent && axis.m_bPanningEnabled)
						{
							if ((bIsPan && axis.IsPositionOverAxis(iMouseX, iMouseY)) || (bIsPan == false && bIsOverYAxes))
							{
								Mouse_Wheel_Action_Pan(bWheelUp, axis);
								m_overUserInteractiveObject.m_pointedSeries = axis;

								// In single-axis mode the first axis under the mouse is the only
								// one changed. PanAll and ZoomAll carry on through every axis and
								// then on to the X axes.
								if (bIsPan)
									return true;	// return because we had mouse over axis and its the only axis we want to change now.
							}
						}
						else if (bIsZoomEvent && axis.m_bZoomingEnabled)
						{
							if ((bIsZoom && axis.IsPositionOverAxis(iMouseX, iMouseY)) || (bIsZoom == false && bIsOverYAxes))
							{
								float fY,
									  fHeight;

								// The zoom centre is the data value at the mouse row, taken from
								// this axis's own graph segment so that stacked Y segments zoom
								// around the right point.
								axis.GetGraphSegmentTopAndHeight(out fY, out fHeight);

								double fMouseValue;
								fMouseValue = axis.CoordToValue((float)iMouseY, fY, fHeight);

								Mouse_Wheel_Action_Zoom(bWheelUp, axis, iMouseY, fMouseValue, fY, fHeight);
								m_overUserInteractiveObject.m_pointedSeries = axis;

								if (bIsZoom)
									return true; // return because we had mouse over axis and its the only axis we want to change now.
							}
						}
					}
				}

				// Check x axis.
				bIsOverXAxes = false;
				// Same two-pass check for the X axes, used when no Y axis ended the method early.
				foreach (AxisX axis in m_listXAxes ?? Enumerable<AxisX>.Empty)
				{
					if (axis.m_bVisible && axis.m_bUserInteraction && axis.IsPositionOverAxis(iMouseX, iMouseY))
					{
						bIsOverXAxes = true;
						break;
					}
				}

				foreach (AxisX axis in m_listXAxes ?? Enumerable<AxisX>.Empty)
				{
					if (axis.m_bVisible && axis.m_bUserInteraction)
					{
						if (bIsPanEvent && axis.m_bPanningEnabled)
						{
							if ((bIsPan && axis.IsPositionOverAxis(iMouseX, iMouseY)) || (bIsPan == false && bIsOverXAxes))
							{
								Mouse_Wheel_Action_Pan(bWheelUp, axis);
								m_overUserInteractiveObject.m_pointedSeries = axis;

								if (bIsPan)
									return true; // return because we had mouse over axis and its the only axis we want to change now.
							}
						}
						else if (bIsZoomEvent && axis.m_bZoomingEnabled)
						{
							if ((bIsZoom && axis.IsPositionOverAxis(iMouseX, iMouseY)) || (bIsZoom == false && bIsOverXAxes))
							{
								// X axes find the mouse value themselves from the pixel column. Y
								// axes are given the value computed by the caller.
								Mouse_Wheel_Action_Zoom(bWheelUp, axis, iMouseX);
								m_overUserInteractiveObject.m_pointedSeries = axis;

								if (bIsZoom)
									return true;	// return because we had mouse over axis and its the only axis we want to change now.
							}
						}
					}
				}
			}

			// When no single-axis wheel action returned above, the base handling runs and the
			// chart-wide wheel zoom below is considered.
			base.WheelScrolled(eventArguments, chart);

			InputDeviceState keysDown = this.m_rdFacRD.GetUserInteractiveDeviceInputState();

			this.UpdateEventFlags(keysDown);

			// Check for aspect ratio.
			Boolean bAspectRatioEnabled = (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != AspectRatio.ScaledGraph) ? true : false;

			// Each modifier only counts when it is enabled in the options and its key is held.
			Boolean bShiftEnabled = m_zoomPanOptions.m_bShiftEnabled && (this.m_rdFacRD.GetUserInteractiveDeviceInputState() & InputDeviceState.shiftKeyDown) != 0;
			Boolean bCtrlEnabled = m_zoomPanOptions.m_bCtrlEnabled && (this.m_rdFacRD.GetUserInteractiveDeviceInputState() & InputDeviceState.controlKeyDown) != 0;

			// Chart-wide zoom is skipped while some interactive object has focus, and also for a
			// zero delta.
			if (m_zoomPanOptions.m_mouseWheelZooming != WheelZooming.None && this.m_rdFacRD.m_focusedUIO == null &&
					eventArguments.Delta != 0.0)
			{
				Boolean zoomHorizontally = !bAspectRatioEnabled && (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Horizontal || m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical);

				// Ctrl on its own limits zooming to vertical, and Shift on its own limits it to
				// horizontal. Both keys together, or neither, leave the configured directions as
				// they are.
				if (bCtrlEnabled && !bShiftEnabled)
					zoomHorizontally = false;

				Boolean zoomVertically = !bAspectRatioEnabled && (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Vertical || m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical);

				if (!bCtrlEnabled && bShiftEnabled)
					zoomVertically = false;

				PointInt centerPosition = ExtensionsClass.ToPointInt(this.m_rdFacRD.m_rdMousePosition, PointRounding.Round);

				// With an aspect ratio kept, both directions are always zoomed together, whatever
				// the modifiers and wheel-zoom setting.
				if (bAspectRatioEnabled)
				{
					zoomHorizontally = true;
					zoomVertically = true;
				}

				// If no axis allows zooming, nothing is zoomed and the method returns false.
				if (this.ZoomInteractionSupported())
				{
					if (eventArguments.Delta > 0.0)
					{
						// Example: factor 2 and delta 120 give 1 + 2*120/1000 = 1.24. The factor
						// is capped at 8 so that one large delta cannot zoom too far.
						double zoom = (1 + m_zoomPanOptions.m_dZoomFactor * eventArguments.Delta / 1000);
						if (zoom > 8)
							zoom = 8;
						Zoom_XY_ViewChart(centerPosition, zoom, zoomHorizontally, zoomVertically, false, true);
						m_updateLevel = Updates.WholeScene;
						return xmigg;
					}
					else if (eventArguments.Delta < 0.0)
					{
						// Example: factor 2 and delta -120 give 1 - 0.24 = 0.76. The floor of
						// 0.125 keeps the factor positive for large deltas.
						double zoom = (1 - m_zoomPanOptions.m_dZoomFactor * (-eventArguments.Delta) / 1000);
						if (zoom < 0.125)
							zoom = 0.125;
						Zoom_XY_ViewChart(centerPosition, zoom, zoomHorizontally, zoomVertically, false, true);
						m_updateLevel = Updates.WholeScene;
						return xmigg;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true as soon as any X or Y axis allows zooming, and false when both lists are
		/// empty or null.
		/// </summary>
		private Boolean ZoomInteractionSupported()
		{
			foreach (AxisX axis in m_listXAxes ?? Enumerable<AxisX>.Empty)
			{
				if (axis.m_bZoomingEnabled)
					return true;
			}

			foreach (AxisY axis in m_listYAxes ?? Enumerable<AxisY>.Empty)
			{
				if (axis.m_bZoomingEnabled)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Shifts an axis range by one wheel step. Continuous axes move by 1% of the range or of
		/// the plot width, and logarithmic axes are multiplied by the log base squared.
		/// </summary>
		private void Mouse_Wheel_Action_Pan(bool wheelUp, AxisBase axis)
		{
			// Wheel up gives -1 and so moves toward smaller values. A reversed axis flips the sign
			// so the view moves the same way on screen.
			int iDelta = wheelUp ? -1 : 1;

			if (axis is AxisXYBase && ((AxisXYBase)axis).m_bReversed)
			{
				// Reverse delta since axis is reversed.
				iDelta = -iDelta;
			}


			if (axis.m_scaleType == ScaleType.Continuous)
			{
				double fRange = (double)(axis.m_dMaximum - axis.m_dMinimum);
				double fMinimumOld = axis.m_dMinimum;
				double fMaximumOld = axis.m_dMaximum;
				double fMinimum,
					   fMaximum;

				AxisX xAxis = axis as AxisX;
				// 2011-06-30: Implement wheel scrolling with 3rd party axes for x axis.
				if ((xAxis != null) && (xAxis.IsUsing3rdPartyAxis() == true))
				{
					// For these axes the step is 1% of the plot width in pixels, using integer
					// division. Example: width 1000 with margins of 50 and 50 gives
					// (1000-100-2)/100 = 8 pixels, and both edges are moved by that many pixels
					// and converted back to values.
					int iScrollOffset = (iDelta * (this.m_rdFacRD.m_iChartWidth - m_iMarginLeft - m_iMarginRight - 2)) / 100;
					fMinimum = xAxis.CoordToValue(m_iMarginLeft + iScrollOffset);
					fMaximum = xAxis.CoordToValue(this.m_rdFacRD.m_iChartWidth - m_iMarginRight + iScrollOffset);
				}
				else
				{
					// Example: range 0..100 with wheel up gives a minimum of -1 and a maximum of
					// 99. The width of the range stays the same.
					fMinimum = axis.m_dMinimum + (iDelta * (double)fRange / 100);
					fMaximum = fMinimum + (double)fRange;
				}
				axis.SetRange(fMinimum, fMaximum);
				// Scale-break handlers get the range from before the change.
				axis.NotifyScaleBreakChangeHandlerAboutRangeChange(fMinimumOld, fMaximumOld);
			}
			else
			{
				// Example: base 10 with wheel down (delta 1) multiplies both ends by 10^2, so
				// 1..1000 becomes 100..100000.
				double logBase = Math.Pow(axis.m_dLogBase, (iDelta * 2));
				double minimum = axis.m_dMinimum * logBase;
				double maximum = axis.m_dMaximum * logBase;

				// If the new minimum would fall below the zero clamp, only the minimum is set to
				// the clamp. The maximum is left unchanged and no handler is notified.
				if (minimum < axis.m_dZeroLogClamp)
				{
					axis.m_dMinimum = axis.m_dZeroLogClamp;
					return;
				}

				// A step that overflows to infinity is ignored, and the range stays as it was.
				if (double.IsInfinity(minimum) || double.IsInfinity(maximum))
					return;

				double fMinimumOld = axis.m_dMinimum;
				double fMaximumOld = axis.m_dMaximum;
				axis.SetRange(minimum, maximum);
				axis.NotifyScaleBreakChangeHandlerAboutRangeChange(fMinimumOld, fMaximumOld);
			}
		}

		/// <summary>
		/// Zooms an X axis around the value under the mouse column, so that value stays at the same
		/// pixel. Wheel up shrinks the visible range by the zoom factor and wheel down grows it.
		/// </summary>
		private void Mouse_Wheel_Action_Zoom(bool wheelUp, AxisX axis, int mousePositionX)
		{
			double zoomFactor = m_zoomPanOptions.m_dZoomFactor;

			double fMouseValue = 0;
			// A NaN result, for example when the pixel cannot be mapped, skips the zoom entirely.
			axis.CoordToValue(mousePositionX, out fMouseValue, true, false);

			if (axis.m_scaleType == ScaleType.Continuous)
			{
				if (!double.IsNaN(fMouseValue))
				{
					int iChartWidth = (int)this.m_rdFacRD.m_iChartWidth - (int)m_iMarginRight - (int)m_iMarginLeft;

					// Pixel distances from the mouse to the left and right plot edges set how the
					// new window is split around the mouse value.
					int pixelsToLeft = (int)(mousePositionX - m_iMarginLeft);
					int pixelsToRight = (int)(m_rdFacRD.m_iChartWidth - m_iMarginRight - mousePositionX);

					// Check if PartyXAxis.
					if (axis.Is3rdPartyAxis(0) == true)
					{
						// For these axes the new window is worked out in pixels, and its edges are
						// converted back to values. The two values are sorted before SetRange, so
						// the range always comes out ascending.
						double fChartMouseWidth = wheelUp ? ((1.0 / zoomFactor) * iChartWidth) : (zoomFactor * iChartWidth);

						int iRangeMininum = (int)(mousePositionX - ((fChartMouseWidth * (pixelsToLeft) / iChartWidth)));
						int iRangeMaximum = (int)(mousePositionX + ((fChartMouseWidth * (pixelsToRight) / iChartWidth)));
						double fMouseValueOld1,
							   fMouseValueOld2;
						axis.CoordToValue(iRangeMininum, out fMouseValueOld1, true, false);
						axis.CoordToValue(iRangeMaximum, out fMouseValueOld2, true, false);

						if (!double.IsNaN(fMouseValueOld1) && !double.IsNaN(fMouseValueOld2))
						{
							if (fMouseValueOld1 < fMouseValueOld2)
							{
								axis.SetRange(fMouseValueOld1, fMouseValueOld2);
							}
							else
							{
								axis.SetRange(fMouseValueOld2, fMouseValueOld1);
							}
						}
					}
					else
					{
						double fRange = (double)(axis.m_dMaximum - axis.m_dMinimum);
						// Example: range 0..100, factor 2, wheel up gives a window of 50. With the
						// mouse at value 25, 200 px on the left and 600 px on the right of an 800
						// px plot, the new range is 12.5..62.5.
						double fWindowRange = wheelUp ? ((1.0 / zoomFactor) * fRange) : (zoomFactor * fRange);

						// 2011-09-09: Fix to not allow NaN values from CoordToValue.
						// Crashes appears with chart tools.
						// Problem was mainly with axis._reversed, some logic needed revising.
						if (!axis.m_bReversed)
						{
							// When the axis is reversed, the left and right pixel shares are
							// swapped, because larger values lie on the left.
							axis.SetRange((fMouseValue - ((fWindowRange * pixelsToLeft) / iChartWidth)),
								(fMouseValue + ((fWindowRange * pixelsToRight) / iChartWidth)));
						}
						else
						{
							axis.SetRange((fMouseValue - ((fWindowRange * pixelsToRight) / iChartWidth)),
								(fMouseValue + ((fWindowRange * pixelsToLeft) / iChartWidth)));
						}
					}
				}
			}
			else
			{
				if (!double.IsNaN(fMouseValue))
				{
					// On a logarithmic axis the pixel distances are scaled first and the new edges
					// are read back as values, so the zoom is even on screen and not in data
					// units.
					int pixelsToLeft = (int)(mousePositionX - m_iMarginLeft);
					int pixelsToRight = (int)(m_rdFacRD.m_iChartWidth - m_iMarginRight - mousePositionX);
					double relZoomFactor = wheelUp ? (1.0 / zoomFactor) : zoomFactor;
					double deltaPixels = (relZoomFactor * pixelsToLeft);
					double deltaPixels2 = (relZoomFactor * pixelsToRight);

					double min = 0.0;
					axis.CoordToValue(mousePositionX - (int)deltaPixels, out min, false, false);

					double max = 0.0;
					axis.CoordToValue(mousePositionX + (int)deltaPixels2, out max, false, false);

					// Reversed axes give the larger value at the left edge, so the two ends are
					// swapped to keep SetRange ascending.
					if (!axis.m_bReversed)
						axis.SetRange(min, max);
					else
						axis.SetRange(max, min);
				}
			}
		}

		/// <summary>
		/// Y-axis version of the wheel zoom. The mouse value comes from the caller and the geometry
		/// from the axis's graph segment (top fY, height fHeight), so the value under the mouse row
		/// stays fixed.
		/// </summary>
		private void Mouse_Wheel_Action_Zoom(bool wheelUp, AxisY axis, float iMouseY, double fMouseValue, float fY, float fHeight)
		{
			double zoomFactor = m_zoomPanOptions.m_dZoomFactor;

			double fMaxValue, fRange, fWindowRange, relZoomFactor;
			float fBorderToMouse, fMouseToBorder;

			// Distance from the segment top down to the mouse, and from the mouse down to the
			// segment bottom. Screen Y grows downward while values grow upward on a non-reversed
			// axis.
			fBorderToMouse = iMouseY - fY;
			fMouseToBorder = fY + fHeight - iMouseY;

			if (axis.m_scaleType == ScaleType.Continuous)
			{
				fMaxValue = axis.m_dMaximum;

				fRange = fMaxValue - axis.m_dMinimum;
				fWindowRange = wheelUp ? ((1.0 / zoomFactor) * fRange) : (zoomFactor * fRange);

				if (!axis.m_bReversed)
				{
					// The bottom share sets how far the minimum lies below the mouse value.
					// Example: window 50, mouse value 40, 100 px above and 300 px below in a 400
					// px segment gives 2.5..52.5.
					axis.SetRange((fMouseValue - ((fWindowRange * fMouseToBorder) / fHeight)),
						(fMouseValue + ((fWindowRange * fBorderToMouse) / fHeight)));
				}
				else
				{
					axis.SetRange((fMouseValue - ((fWindowRange * fBorderToMouse) / fHeight)),
						(fMouseValue + ((fWindowRange * fMouseToBorder) / fHeight)));
				}
			}
			else
			{
				relZoomFactor = wheelUp ? (1.0 / zoomFactor) : zoomFactor;
				double deltaPixels1 = (relZoomFactor * fBorderToMouse);
				double deltaPixels2 = (relZoomFactor * fMouseToBorder);

				// The point above the mouse maps to the larger value on a non-reversed axis, which
				// is why max and min are passed in swapped order below.
				double min = axis.CoordToValue((float)(iMouseY - deltaPixels1), fY, fHeight);
				double max = axis.CoordToValue((float)(iMouseY + deltaPixels2), fY, fHeight);

				if (!axis.m_bReversed)
					axis.SetRange(max, min);
				else
					axis.SetRange(min, max);
			}
		}

		/// <summary>
		/// Hit-tests the mouse against the map's line and region items, layer by layer. It records
		/// the first hit, along with the fill and line flags of its layer. It returns true when an
		/// item is hit or when the hovered item changed since the last call.
		/// </summary>
		private bool MouseMapItemCheck(Arction.Wpf.ChartingMVVM.UserInteractiveDeviceEventArgs eventArguments)
		//-----------------------------------------------------
		{
			if (m_rdFacRD == null)
				return false;
			if (m_map == null)
				return false;

			MapItem lastOver = m_map.m_overMap;
			// The hovered item is cleared before any early exit, so when interaction is off or the
			// mouse is outside the plot the hover state ends up empty.
			m_map.m_overMap = null;

			// Get facts of mouse over the chart.
			RenderingDefinitions.Double2 position = this.m_rdFacRD.m_rdMousePosition;
			int x = (int)position.X;
			int y = (int)position.Y;

			if (m_map.m_bMouseInteraction == false)
				return false;

			// check if mouse outside chart and skip interaction logic
			if ((x < m_iMarginLeft || x > m_rdFacRD.m_iChartWidth - m_iMarginRight || // x
				 y < m_iMarginTop || y > m_rdFacRD.m_iChartHeight - m_iMarginBottom))
				return false;

			// Schematic maps are never hit-tested here. They only report a change when an earlier
			// hover is cleared.
			if (this.m_map.m_mapType != Map.MapType.Schematic)
			{
				if (this.xmigv != null)
				{
					// Loop each map layer.
					float fX = x;
					float fY = y;
					// Layers are walked in index order, and within each layer lines are checked
					// before regions, so a line beats a region in the same layer and lower layers
					// beat higher ones.
					for (int layerCounter = 0; layerCounter < this.xmigv.Length; layerCounter++)
					{
						MapItem[] regions = this.xmigv[layerCounter];
						Line[] lines = xmigw[layerCounter];
						// xmigv and xmigw are read with the same index, so both arrays must have
						// at least as many entries as there are layers.
						if (regions != null || lines != null)
						{
							// check lines first
							if (lines != null)
							{
								int lineCount = lines.Length;
								for (int lineCounter = 0; lineCounter < lineCount; lineCounter++)
								{
									Line line = lines[lineCounter];
									if (line == null)
										continue;
									if (line.m_records != null)
									{
										int linePartsCount = line.m_records.Length;
										if (linePartsCount > 0)
										{
											for (int linePartCounter = 0; linePartCounter < linePartsCount; linePartCounter++)
											{
												RenderingDefinitions.PolygonRD polyRD = line.m_records[linePartCounter];
												if (m_rdFacRD.m_rd.IsMouseOverDrawData(polyRD, fX, fY) == true)
												{
													// A hit on a layer with no entry in m_layers is
													// passed over, and the search goes on with the next
													// part.
													if (m_map.m_layers[layerCounter] != null)
													{
														m_map.m_overMap = line;
														m_map.m_iMouseOverMapItemLayer = (int)layerCounter;
														m_map.SetCurrentValue(Map.UserInteractiveDeviceOverMapItemLayerProperty, (int)layerCounter);
														m_map.m_overMapLayer = m_map.m_layers[layerCounter];
														bool bFillVisible = false;
														bool bShowLine = false;
														// The layer type picks which option set gives the
														// fill and line flags. River and road layers have no
														// fill, and show a line unless their draw style is
														// Joined.
														switch (m_map.m_overMapLayer.m_layerType)
														{
															case MapLayer.LayerType.Lake:
																bFillVisible = m_map.m_lakeOptions.m_bFillVisible;
																bShowLine = m_map.m_lakeOptions.m_bShowLine;
																break;
															case MapLayer.LayerType.Land:
																bFillVisible = m_map.m_landOptions.m_bFillVisible;
																bShowLine = m_map.m_landOptions.m_bShowLine;
																break;
															case MapLayer.LayerType.River:
																bShowLine = ((LineLayer)m_map.m_overMapLayer).m_lineDrawStyle != Map.DrawStyle.Joined;
																break;
															case MapLayer.LayerType.Road:
																bShowLine = ((LineLayer)m_map.m_overMapLayer).m_lineDrawStyle != Map.DrawStyle.Joined;
																break;
															case MapLayer.LayerType.Other:
																bFillVisible = m_map.m_otherOptions.m_bFillVisible;
																bShowLine = m_map.m_otherOptions.m_bShowLine;
																break;
														}

														// Individual draw style always forces the item line
														// to show, whatever the option set says.
														if (m_map.m_overMapLayer is RegionLayer)
														{
															if (((RegionLayer)m_map.m_overMapLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
															{
																bShowLine = true;
															}
														}
														else if (m_map.m_overMapLayer is LineLayer && ((LineLayer)m_map.m_overMapLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
														{
															bShowLine = true;
														}

														m_map.bFillVisible = bFillVisible;
														m_map.bShowLine = bShowLine;
														m_overUserInteractiveObject.m_pointedSeries = line;
														return true;
													}
												}
											}
										}
									}
								}
							}

							// check regions now
							if (regions != null)
							{
								int regionsCount = regions.Length;
								for (int regionCounter = 0; regionCounter < regionsCount; regionCounter++)
								{
									Region region = regions[regionCounter] as Region;
									if (region != null)
									{
										// Regions are narrowed down in three steps: first the
										// region's overall draw bounds, then each part's bounding
										// rectangle, and only then the exact outline test, which
										// is the costly one.
										if (region.DrawMinX <= fX && fX <= region.DrawMaxX &&
											region.DrawMinY <= fY && fY <= region.DrawMaxY)
										{
											if (region.m_records != null)
											{
												int regionPartsCount = region.m_records.Length;
												for (int regionPartCounter = 0; regionPartCounter < regionPartsCount; regionPartCounter++)
												{
													RenderingDefinitions.RectangleRD rect = region.m_records[regionPartCounter];
													if (rect.Left <= fX && fX <= rect.Right &&
														rect.Top <= fY && fY <= rect.Bottom)
													{
														if (m_rdFacRD.m_rd.IsMouseOverDrawData(region.m_poutRecord, fX, fY) == true)
														{
															if (m_map.m_layers[layerCounter] != null)
															{
																m_map.m_overMap = region;
																m_map.m_iMouseOverMapItemLayer = (int)layerCounter;
																m_map.SetCurrentValue(Map.UserInteractiveDeviceOverMapItemLayerProperty, (int)layerCounter);
																m_map.m_overMapLayer = m_map.m_layers[layerCounter];
																bool bFillVisible = false;
																bool bShowLine = false;
																// This switch has no river or road cases. Regions on
																// those layers keep both flags false unless the
																// Individual draw style sets the line flag.
																switch (m_map.m_overMapLayer.m_layerType)
																{
																	case MapLayer.LayerType.Lake:
																		bFillVisible = m_map.m_lakeOptions.m_bFillVisible;
																		bShowLine = m_map.m_lakeOptions.m_bShowLine;
																		break;
																	case MapLayer.LayerType.Land:
																		bFillVisible = m_map.m_landOptions.m_bFillVisible;
																		bShowLine = m_map.m_landOptions.m_bShowLine;
																		break;
																	case MapLayer.LayerType.Other:
																		bFillVisible = m_map.m_otherOptions.m_bFillVisible;
																		bShowLine = m_map.m_otherOptions.m_bShowLine;
																		break;
																}

																if (m_map.m_overMapLayer is RegionLayer)
																{
																	if (((RegionLayer)m_map.m_overMapLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
																	{
																		bShowLine = true;
																	}
																}
																else if (m_map.m_overMapLayer is LineLayer && ((LineLayer)m_map.m_overMapLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
																{
																	bShowLine = true;
																}

																m_map.bFillVisible = bFillVisible;
																m_map.bShowLine = bShowLine;
																m_overUserInteractiveObject.m_pointedSeries = region;
																return true;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Reached when nothing was hit. Leaving an item still returns true, so the view can
			// redraw without the old highlight.
			if (lastOver != m_map.m_overMap)
			{
				this.m_overUserInteractiveObject.m_pointedSeries = m_map.m_overMap;
				return true;
			}

			return false;
		}
		#endregion
		#region Methods (protected, virtual, helping routines)

		#region Events
		internal override bool IsUpdateNeeded()
		//------------------------------
		{
			// Any update level other than None means a redraw is still pending.
			return m_updateLevel != Updates.None;
		}

		/// <summary>
		/// Pan the view.
		/// </summary>
		[Description("Pan the view.")]
		public void Pan(int deltaX, int deltaY)
		//----
		{
			// A zero move is ignored, so the update level is left untouched.
			if (deltaX == 0 && deltaY == 0)
				return;		// No change...

			List<AxisX> axesX = new List<AxisX>(1);
			List<AxisY> axesY = new List<AxisY>(1);

			// With byIndices false, this only collects axes and records no original ranges.
			this.Capture_Axes_OriginalRange(axesX, axesY, false, 0, 0);

			// The update level is raised step by step around each stage. Axes are normalized
			// before the drag and restored right after it, so Mouse_DragAxis works on normalized
			// angles.
			m_updateLevel = Updates.AxesRangeCalcAndScaleReGeneration;
			this.Normalize_Axes_Angles();

			m_updateLevel = Updates.AxisRange;
			this.Mouse_DragAxis(deltaX, deltaY, axesX, axesY, false);
			this.Restore_Axes_Angles();

			// Range-change notifications and chart-tool range updates only run when xmigh is
			// false. The update level always ends at WholeScene.
			if (!xmigh)
			{
				this.Axes_RangeChange_Notification(new List<AxisX>(axesX), new List<AxisY>(axesY));
				m_updateLevel = Updates.ChartToolsAxesFactsUpdate;
				this.Chart_Tools_Update_Axes_Current_Range();
			}
			m_updateLevel = Updates.WholeScene;
		}

		/// <summary>
		/// Pan the view by touch.
		/// </summary>
		[Description("Pan the view by touch.")]
		internal void PanByTouch(int x, int y, int deltaX, int deltaY, bool byIndices, List<AxisX> axesX, List<AxisY> axesY)
		//----
		{
			if (deltaX == 0 && deltaY == 0)
				return;		// No change...

			// The touch point is divided by m_dImCurScale before the graph-area test, and panning
			// only happens when the touch starts inside the plot.
			if (!IsPositionOverGraphArea((int)(x / m_rdFacRD.m_dImCurScale), (int)(y / m_rdFacRD.m_dImCurScale)))
				return;

			m_updateLevel = Updates.AxesRangeCalcAndScaleReGeneration;
			m_updateLevel = Updates.AxisRange;
			// Unlike Pan, no axes are collected and nothing is normalized here. The caller passes
			// the axis lists, and the true flag asks Mouse_DragAxis to work from stored original
			// ranges.
			this.Mouse_DragAxis(deltaX, deltaY, axesX, axesY, true);
			this.Restore_Axes_Angles();

			if (!xmigh)
			{
				this.Axes_RangeChange_Notification(new List<AxisX>(axesX), new List<AxisY>(axesY));
				m_updateLevel = Updates.ChartToolsAxesFactsUpdate;
				this.Chart_Tools_Update_Axes_Current_Range();
			}
			m_updateLevel = Updates.WholeScene;
		}

		/// <summary>
		/// Fills the given lists with the axes a pan should move. With byIndices set, it also
		/// records each axis's current range and the start point (x, y) so that later drags can be
		/// measured from them.
		/// </summary>
		internal void Capture_Axes_OriginalRange(List<AxisX> axesX, List<AxisY> axesY, bool byIndices = false, int x = 0, int y = 0)
		//------------------
		{
			if (byIndices)
				Capture_3rd_Party_Axes_OriginalRange(x, y, byIndices);

			// When xmifs or xmifr is set, only those axes are collected, with no panning-enabled
			// check. Otherwise every axis is visited and only those with panning enabled are
			// added.
			if (xmifs != null || xmifr != null)
			{
				if (xmifs != null)
				{
					if (byIndices)
					{
						xmifs.m_dOriginalMinimum = xmifs.m_dMinimum;
						xmifs.m_dOriginalMaximum = xmifs.m_dMaximum;
						xmifs.m_beginModificationX = x;
						xmifs.m_beginModificationY = y;
					}
					axesX.Add(xmifs);
				}

				if (xmifr != null)
				{
					if (byIndices)
					{
						xmifr.m_dOriginalMinimum = xmifr.m_dMinimum;
						xmifr.m_dOriginalMaximum = xmifr.m_dMaximum;
						xmifr.m_beginModificationX = x;
						xmifr.m_beginModificationY = y;
					}
					axesY.Add(xmifr);
				}
			}
			else
			{
				foreach (AxisX axis in m_listXAxes ?? Enumerable<AxisX>.Empty)
				{
					if (byIndices)
					{
						// The original range is recorded for every axis, even ones left out of the
						// list because panning is disabled.
						axis.m_dOriginalMinimum = axis.m_dMinimum;
						axis.m_dOriginalMaximum = axis.m_dMaximum;
						axis.m_dMinimumRelatedToDataDistribution = axis.m_dMinimum;
						axis.m_dMaximumRelatedToDataDistribution = axis.m_dMaximum;
						axis.m_beginModificationX = x;
						axis.m_beginModificationY = y;
					}

					if (axis.m_bPanningEnabled)
						axesX.Add(axis);
				}


				foreach (AxisY axis in m_listYAxes ?? Enumerable<AxisY>.Empty)
				{
					if (byIndices)
					{
						axis.m_dOriginalMinimum = axis.m_dMinimum;
						axis.m_dOriginalMaximum = axis.m_dMaximum;
						axis.m_dMinimumRelatedToDataDistribution = axis.m_dMinimum;
						axis.m_dMaximumRelatedToDataDistribution = axis.m_dMaximum;
						axis.m_beginModificationX = x;
						axis.m_beginModificationY = y;
					}
					if (axis.m_bPanningEnabled)
						axesY.Add(axis);
				}
			}
		}
		#endregion

		#endregion
	}
}
