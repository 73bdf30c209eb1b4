/*
 * Turns mouse drags and pixel deltas into new axis ranges for the XY view, for panning and for
 * rectangle zooming. Panning writes a proposed range into qqgrf/qqgrg on each pannable axis;
 * INTERNAL_BeforePanning reports those ranges with the current ones in a cancelable event, and
 * INTERNAL_Panned later reports the ranges in effect. Zooming writes target ranges into
 * qqgrd/qqgre, runs INTERNAL_MakeZoomBounds, and, unless qqfle is set, commits them through
 * INTERNAL_ZoomBoundsApply before rebuilding axis layouts and refreshing. INTERNAL_Pan and
 * INTERNAL_MouseZoom raise the counter qqfed.dsvco under the qqfed.dsvbf lock while they work and
 * lower it again at the end.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;

using Arction.DirectX;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Colormaps;
using Arction.WinForms.Charting.Maps;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		/// <summary>
		/// Pan the view.
		/// </summary>
		[Description("Pan the view.")]
		internal void INTERNAL_Pan(int deltaX, int deltaY, List<AxisX> xAxes, List<AxisY> yAxes, bool useAccumulatedOffset = false)
		{
			// Without qqfed there are no offsets or render sizes to read, so panning does nothing;
			// the return comes before the counter is raised, which keeps the increment and
			// decrement balanced.
			if (qqfed == null)
			{
				return;
			}

			// This increment pairs with the decrement at the end of the method, so an early return
			// added between the two would leave the counter raised.
			lock (qqfed.dsvbf)
			{
				qqfed.dsvco++;
			}

			// Both enables panning on X and Y, Horizontal enables only X, and Vertical enables
			// only Y.
			bool panEnabledX = m_zoomPanOptions.m_panDirection == PanDirection.Both
							|| m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
			bool panEnabledY = m_zoomPanOptions.m_panDirection == PanDirection.Both
							|| m_zoomPanOptions.m_panDirection == PanDirection.Vertical;

			// A zero deltaX falls to the else-if, which resets every X axis's proposed range to
			// its current range; a non-zero deltaX with X panning off changes nothing.
			if (panEnabledX && deltaX != 0)
			{
				foreach (AxisX axisX in xAxes)
				{
					if (axisX.m_bPanningEnabled)
					{
						// qqgrk is cleared at each pan step and is set again only by the
						// logarithmic clamp branch below.
						axisX.qqgrk = false;
						double min, max;
						min = axisX.m_dMinimum;
						max = axisX.m_dMaximum;

						double range = max - min;
						if (axisX.m_scaleType == AxisScaleType.Linear)
						{
							#region Linear axis

							// With an accumulated offset, the running offset lives in qqfed.dsvcz
							// and qqfed.dsvdb is passed for both size arguments; otherwise the
							// offset is the X part of qqfed.dsvaw and the sizes come from
							// qqfed.dsvax.
							if (useAccumulatedOffset)
							{
								int offsetX = (int)qqfed.dsvcz;
								axisX.qtbcl(this, deltaX, ref offsetX, (int)qqfed.dsvdb, (int)qqfed.dsvdb, ref min, ref max, range);
								// qtbcl updates offsetX by reference, and writing it back carries
								// the offset into the next pan call.
								qqfed.dsvcz = offsetX;
							}
							else
							{
								Double2 vdwPanStartOfs = qqfed.dsvaw;
								int offsetX = (int)vdwPanStartOfs.X;

								Double2 vdwRenderSize = qqfed.dsvax;
								int width = (int)vdwRenderSize.X;
								int height = (int)vdwRenderSize.Y;

								axisX.qtbcl(this, deltaX, ref offsetX, width, height, ref min, ref max, range);
								// Only the X part of the stored start offset is replaced; its Y
								// part is kept as it was.
								qqfed.dsvaw = new Double2(offsetX, vdwPanStartOfs.Y);
							}

							#endregion Linear axis
						}
						else
						{
							#region Logarithmic axis

							// qqgui and qqguj are converted to pixel coordinates, and both are
							// shifted by the same deltaX and converted back, so the range keeps
							// its pixel width while its values move along the log scale.
							float coordS = axisX.ValueToCoord(axisX.qqgui, true);
							float coordF = axisX.ValueToCoord(axisX.qqguj, true);
							min = 0;
							max = 0;
							axisX.CoordToValue((int)coordS + deltaX, out min, false, true);
							axisX.CoordToValue((int)coordF + deltaX, out max, false, true);

							// If either shifted end maps to infinity, the conversion is retried
							// with the last good delta stored in qqgun; if that also gives
							// infinity, the previous proposed range qqgrf/qqgrg is kept. A finite
							// result stores deltaX in qqgun for later retries.
							if (double.IsInfinity(max) || double.IsInfinity(min))
							{
								axisX.CoordToValue((int)coordS + axisX.qqgun, out min, false, true);
								axisX.CoordToValue((int)coordF + axisX.qqgun, out max, false, true);

								if (double.IsInfinity(min) || double.IsInfinity(max))
								{
									min = axisX.qqgrf;
									max = axisX.qqgrg;
								}
							}
							else
								axisX.qqgun = deltaX;

							// A minimum below m_dZeroLogClamp is pinned to it, and max becomes the
							// value one plot width past the clamp's coordinate, where the width is
							// qqfed.dsuza minus the left and right margins. Example: 800 wide with
							// margins 40 and 20 gives 740 pixels.
							if (min < axisX.m_dZeroLogClamp)
							{
								min = axisX.m_dZeroLogClamp;
								float yzClampCoord = axisX.ValueToCoord(min, true);
								int graphWidth = qqfed.dsuza - m_iMarginRight - m_iMarginLeft;

								axisX.CoordToValue((int)(yzClampCoord + graphWidth), out max, false, true);

								// qqgrk is set only when the axis's current minimum is already at
								// or below the clamp.
								if (axisX.m_dMinimum <= axisX.m_dZeroLogClamp)
								{
									axisX.qqgrk = true;
								}
							}

							#endregion Logarithmic axis
						}


						// Both scale types end here, and INTERNAL_BeforePanning later reports
						// these values as NewMin and NewMax.
						axisX.qqgrf = min;
						axisX.qqgrg = max;
					}
				}
			}
			else if (deltaX == 0)
			{
				// With no horizontal movement, the proposed range equals the current range, so
				// this step does not shift the X axes.
				foreach (AxisX axisX in xAxes)
				{
					axisX.qqgrf = axisX.m_dMinimum;
					axisX.qqgrg = axisX.m_dMaximum;
				}
			}
			if (panEnabledY && deltaY != 0)
			{
				// A null yAxes is treated as an empty list, while xAxes above is iterated
				// directly, so callers must pass a non-null X list.
				foreach (AxisY axisY in yAxes ?? new List<AxisY>())
				{
					if (axisY.m_bPanningEnabled)
					{
						axisY.qqgrc = 0f;
						axisY.qqgrk = false;

						if (axisY.m_scaleType == AxisScaleType.Linear)
						{
							// lfmyo's result is added as a value offset to qqgui, and the axis's
							// current span is kept. Example: qqgui 10, offset 2.5 and span 20 give
							// 12.5 to 32.5.
							double yMinmax = lfmyo(axisY, 0, deltaY, -1, -1d);

							double settingYMin = axisY.qqgui;
							double actualRange = axisY.m_dMaximum - axisY.m_dMinimum;

							var viewYMin = settingYMin + (yMinmax);
							var viewYMax = settingYMin + (yMinmax) + (actualRange);

							axisY.qqgrf = viewYMin;
							axisY.qqgrg = viewYMax;
						}
						else
						{
							// This branch mirrors the X log branch but uses segment-relative
							// coordinates from GetGraphSegmentTopAndHeight and subtracts deltaY
							// instead of adding it.
							float segmentTop, segmentHeight;
							axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

							float coordS = axisY.egjfg(axisY.qqgui, segmentTop, segmentHeight);
							float coordF = axisY.egjfg(axisY.qqguj, segmentTop, segmentHeight);
							double min = axisY.egjfm(coordS - deltaY, segmentTop, segmentHeight);
							double max = axisY.egjfm(coordF - deltaY, segmentTop, segmentHeight);

							// The retry uses the stored qqgun delta, and unlike the X branch there
							// is no further fallback to the previous range.
							if (double.IsInfinity(max) || double.IsInfinity(min))
							{
								min = axisY.egjfm((int)coordS - (float)axisY.qqgun, segmentTop, segmentHeight);
								max = axisY.egjfm((int)coordF - (float)axisY.qqgun, segmentTop, segmentHeight);
							}
							else
								axisY.qqgun = deltaY;

							// After pinning min to the clamp, max is placed one plot height
							// (qqfed.dsuyz minus the bottom and top margins) from the clamp's
							// coordinate, added when the axis is reversed and subtracted
							// otherwise.
							if (min < axisY.m_dZeroLogClamp)
							{
								min = axisY.m_dZeroLogClamp;
								float coord = axisY.egjfl(min);
								int graphHeight = qqfed.dsuyz - m_iMarginBottom - m_iMarginTop;
								if (axisY.m_bReversed)
								{
									max = axisY.egjfm(coord + graphHeight, segmentTop, segmentHeight);
								}
								else
								{
									max = axisY.egjfm(coord - graphHeight, segmentTop, segmentHeight);
								}

								if (axisY.m_dMinimum <= axisY.m_dZeroLogClamp)
								{
									axisY.qqgrk = true;
								}
							}

							// When the clamp has set qqgrk, the proposed range is left as it was,
							// whereas the X branch writes it in either case.
							if (!axisY.qqgrk)
							{
								axisY.qqgrf = min;
								axisY.qqgrg = max;
							}
						}
					}
				}
			}
			else if (deltaY == 0)
			{
				foreach (AxisY axisY in yAxes ?? new List<AxisY>())
				{
					axisY.qqgrf = axisY.m_dMinimum;
					axisY.qqgrg = axisY.m_dMaximum;
				}
			}

			// The label locator is rerun with m_bUseSeriesTitleLocationsFromForm turned off for
			// the call, and the caller's value is restored afterwards.
			INTERNAL_MakeYAxesLayout(false);

			if (m_autoLabelLocator != null)
			{
				var prev = m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm;
				m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = false;
				m_autoLabelLocator.sqpux();
				m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = prev;
			}

			lock (qqfed.dsvbf)
			{
				qqfed.dsvco--;
			}
		}

		private void INTERNAL_BeforePanning()
		{
			// Builds an old/new range pair for each pannable axis, using the current range as old
			// and qqgrf/qqgrg as new; axes with panning disabled are left out of the lists.
			int xAxesCount = m_listXAxes != null ? m_listXAxes.Count : 0;
			int yAxesCount = m_listYAxes != null ? m_listYAxes.Count : 0;
			var xranges = new List<RangeChangeInfo>(xAxesCount);
			var yranges = new List<RangeChangeInfo>(yAxesCount);
			for (var i = 0; i < xAxesCount; i++)
			{
				var xAxis = m_listXAxes[i];
				if (xAxis.m_bPanningEnabled)
				{
					var range = new RangeChangeInfo();
					range.Axis = xAxis;
					range.OldMin = xAxis.m_dMinimum;
					range.OldMax = xAxis.m_dMaximum;
					range.NewMin = xAxis.qqgrf;
					range.NewMax = xAxis.qqgrg;
					xranges.Add(range);
				}
			}

			for (var i = 0; i < yAxesCount; i++)
			{
				var yAxis = m_listYAxes[i];
				if (yAxis.m_bPanningEnabled)
				{
					var range = new RangeChangeInfo();
					range.Axis = yAxis;
					range.OldMin = yAxis.m_dMinimum;
					range.OldMax = yAxis.m_dMaximum;
					range.NewMin = yAxis.qqgrf;
					range.NewMax = yAxis.qqgrg;
					yranges.Add(range);
				}
			}

			// qqflg is cleared before the event is raised, so it reads false when no qqfly handler
			// is attached; otherwise it takes the handler's Cancel value.
			qqflg = false;
			if (qqfly != null)
			{
				var args = new BeforePanningXYEventArgs();
				args.Cancel = qqflg;
				args.XRanges = xranges;
				args.YRanges = yranges;
				qqfly(this, args);
				qqflg = args.Cancel;
			}
		}

		private void INTERNAL_Panned()
		{
			// The range lists are built only when a qqfma handler is attached, and they carry the
			// ranges currently set on the pannable axes.
			var xAxesCount = m_listXAxes != null ? m_listXAxes.Count : 0;
			var yAxesCount = m_listYAxes != null ? m_listYAxes.Count : 0;

			if (qqfma != null)
			{
				var xranges = new List<RangeInfo>(xAxesCount);
				var yranges = new List<RangeInfo>(yAxesCount);

				for (var i = 0; i < xAxesCount; i++)
				{
					var axisX = m_listXAxes[i];
					if (axisX.m_bPanningEnabled)
					{
						var range = new RangeInfo();
						range.Axis = axisX;
						range.CurrentMin = axisX.m_dMinimum;
						range.CurrentMax = axisX.m_dMaximum;
						xranges.Add(range);
					}
				}

				for (var i = 0; i < yAxesCount; i++)
				{
					var axisY = m_listYAxes[i];
					if (axisY.m_bPanningEnabled)
					{
						var range = new RangeInfo();
						range.Axis = axisY;
						range.CurrentMin = axisY.m_dMinimum;
						range.CurrentMax = axisY.m_dMaximum;
						yranges.Add(range);
					}
				}

				qqfma(this, new PannedXYEventArgs() { XRanges = xranges, YRanges = yranges });
			}
		}

		internal void INTERNAL_MouseZoom(int startX, int startY, int stopX, int stopY, bool freeLeft, bool freeRight, bool freeTop, bool freeBottom)
		{
			lock (qqfed.dsvbf)
			{
				qqfed.dsvco++;
			}

			// The keyboard state is queried at call time, so holding Escape when the drag ends
			// skips the zoom while the counter is still raised and lowered.
			if (!System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Escape))
			{
				INTERNAL_Zoom(startX, startY, stopX, stopY, freeLeft, freeRight, freeTop, freeBottom);
			}

			lock (qqfed.dsvbf)
			{
				qqfed.dsvco--;
			}
		}

		/// <summary>
		/// Zoom the chart in or out.
		/// The input parameters in screen coordinates (pixels).
		/// </summary>
		[Description("Zoom the chart in or out. The input parameters in screen coordinates (pixels).")]
		public void Zoom(int startX, int startY, int stopX, int stopY)
		{
			// Passing false for every free flag makes all four rectangle edges define the new
			// ranges.
			INTERNAL_Zoom(startX, startY, stopX, stopY, false, false, false, false);
		}

		/// <summary>
		/// Clear zoom stack.
		/// </summary>
		[Description("Clear zoom stack.")]
		public void ClearZoomStack()
		{
			if (qqfli != null)
			{
				qqfli.Clear();
			}
		}

		internal void INTERNAL_Zoom(int startX, int startY, int stopX, int stopY, bool freeLeft, bool freeRight, bool freeTop, bool freeBottom)
		{
			// Zoom drawing data is freed first, even when the method then returns early.
			FreeZoomDrawData();
			if (qqfed == null || m_zoomPanOptions == null || m_zoomPanOptions.m_rectangleZoomingThreshold == null)
			{
				return;
			}

			bool mouseOnOutsideLeft = stopX == this.m_iMarginLeft + 1 || stopX == qqfed.dsuza - m_iMarginRight - 1;
			// After lfmwr, the rectangle is read from qqfkz.rdicx, rdicy, rdicz and rdida and the
			// mode from qqfkz.rdidf, not from the parameters.
			lfmwr(startX, startY, stopX, stopY);

			// In the nkcnf.mfujk mode, m_rightToLeftZoomAction chooses the action. RectangleZoomIn
			// switches the mode to nkcnf.mfujj and falls through to the rectangle zoom below,
			// while every other action returns at the end of this block.
			if (qqfkz.rdidf == nkcnf.mfujk && m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.Disabled)
			{
				if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack)
				{
					ZoomOutPopFromStack();
					return;
				}
				else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomToFit)
				{
					ZoomToFit();
					return;
				}
				else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RectangleZoomIn)
				{
					qqfkz.rdidf = nkcnf.mfujj;
				}
				else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomOut)
				{
					bool zoomX = false;
					bool zoomY = false;
					// Shift alone zooms X, Ctrl alone zooms Y, and both or neither zoom both; a
					// modifier counts only if the options enable it.
					bool shiftDown = m_zoomPanOptions.m_bShiftEnabled && (qqfed.khroj() & ModifierKeysAccurate.Shift) != 0;
					bool ctrlDown = m_zoomPanOptions.m_bCtrlEnabled && (qqfed.khroj() & ModifierKeysAccurate.Control) != 0;
					if (!shiftDown && !ctrlDown)
					{
						zoomX = true;
						zoomY = true;
					}

					if (shiftDown)
						zoomX = true;

					if (ctrlDown)
						zoomY = true;

					qqfed.khrir();
					// The reciprocal of the zoom factor is passed around the mouse-down point; for
					// example, a factor of 2 becomes 0.5.
					INTERNAL_ApplyMouseWheelZoom(m_pnMouseDownCoord, 1.0 / m_zoomPanOptions.m_dZoomFactor, zoomX, zoomY, false, false);
					ramsh = View2D.ikwcy.mphmw;

					RefreshGraphFromData_NowYouCanFindFreeMemory();
				}
				else if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RevertAxisRanges)
				{
					AxisX axisX;
					List<AxisX> xAxes = new List<AxisX>();

					var xx = m_listXAxes;
					for (int i = 0; xx != null && i < xx.Count; i++)
					{
						axisX = xx[i];
						if (axisX.m_bZoomingEnabled && axisX.m_bRevertEnabled)
						{
							xAxes.Add(axisX);

							// Revert bounds are stored in ascending order whichever way they were
							// set; when they are equal, neither branch runs and qqgrd/qqgre keep
							// their earlier values.
							if (axisX.m_dRangeRevertMinimum > axisX.m_dRangeRevertMaximum)
							{
								axisX.qqgrd = axisX.m_dRangeRevertMaximum;
								axisX.qqgre = axisX.m_dRangeRevertMinimum;
							}
							else if (axisX.m_dRangeRevertMaximum > axisX.m_dRangeRevertMinimum)
							{
								axisX.qqgrd = axisX.m_dRangeRevertMinimum;
								axisX.qqgre = axisX.m_dRangeRevertMaximum;
							}
						}
					}

					AxisY axisY;
					List<AxisY> yAxes = new List<AxisY>();

					var yy = m_listYAxes;
					for (int i = 0; yy != null && i < yy.Count; i++)
					{
						axisY = yy[i];
						if (axisY.m_bZoomingEnabled && axisY.m_bRevertEnabled)
						{
							yAxes.Add(axisY);

							if (axisY.m_dRangeRevertMinimum > axisY.m_dRangeRevertMaximum)
							{
								axisY.qqgrd = axisY.m_dRangeRevertMaximum;
								axisY.qqgre = axisY.m_dRangeRevertMinimum;
							}
							else if (axisY.m_dRangeRevertMaximum > axisY.m_dRangeRevertMinimum)
							{
								axisY.qqgrd = axisY.m_dRangeRevertMinimum;
								axisY.qqgre = axisY.m_dRangeRevertMaximum;
							}
						}
					}

					qqfed.khrir();
					// The target ranges are processed by INTERNAL_MakeZoomBounds, and when qqfle
					// is set afterwards they are not applied.
					INTERNAL_MakeZoomBounds(xAxes, yAxes, true, false);
					if (!qqfle)
					{
						INTERNAL_ZoomBoundsApply(xAxes, yAxes);
						RefreshGraphFromData_RefreshAxes();
					}

					RefreshGraphFromData_NowYouCanFindFreeMemory();
				}

				if (qqfkz.rdidf != nkcnf.mfujj)
					return;
			}

			if (qqfkz.rdidf == nkcnf.mfujj)
			{
				RectangleZoomMode zoomType = m_zoomPanOptions.m_rectangleZoomMode;
				int xStart = qqfkz.rdicx;
				int yStart = qqfkz.rdicy;
				int xStop = qqfkz.rdicz;
				int yStop = qqfkz.rdida;

				// A drag smaller than the threshold on either axis is ignored; for example, with
				// m_iX set to 4, a 3-pixel-wide rectangle returns without zooming.
				if (Math.Abs(xStart - xStop) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX ||
					Math.Abs(yStart - yStop) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
				{
					return;
				}

				YAxesLayout yAxesLayoutType = m_axisLayout.m_YAxesLayout;

				// With the aspect ratio off, each dimension is zoomed separately according to the
				// rectangle zoom mode; otherwise only the two configured axes are zoomed together.
				if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == AspectRatio.Off)
				{
					bool changedX = false, changedY = false;
					if (zoomType == RectangleZoomMode.Horizontal ||
						zoomType == RectangleZoomMode.HorizontalAndVertical ||
						zoomType == RectangleZoomMode.AboutXYZoomOrigin ||
						zoomType == RectangleZoomMode.AboutXAxisZoomOrigin ||
						zoomType == RectangleZoomMode.AboutYAxisZoomOrigin)
					{
						AxisX axisX;
						var xx = m_listXAxes;
						for (int i = 0; xx != null && i < xx.Count; i++)
						{
							axisX = xx[i];
							// run1 and run2 start at the current range, so a zoom-disabled axis
							// and any free edge keep their current bound.
							double run1 = axisX.m_dMinimum;
							double run2 = axisX.m_dMaximum;
							if (axisX.m_bZoomingEnabled)
							{
								// On a reversed axis the left and right free flags swap roles,
								// because the left edge then maps to the maximum.
								var freeMin = freeLeft && !axisX.m_bReversed || freeRight && axisX.m_bReversed;
								var freeMax = freeRight && !axisX.m_bReversed || freeLeft && axisX.m_bReversed;

								changedX = true;

								// On a reversed axis the larger pixel X gives the minimum; on a
								// normal axis the smaller one does.
								if (axisX.m_bReversed)
								{
									if (!freeMin) axisX.mhwpu(Math.Max(xStart, xStop), out run1, false);
									if (!freeMax) axisX.mhwpu(Math.Min(xStart, xStop), out run2, false);
								}
								else
								{
									if (!freeMin) axisX.mhwpu(Math.Min(xStart, xStop), out run1, false);
									if (!freeMax) axisX.mhwpu(Math.Max(xStart, xStop), out run2, false);
								}

								// When a conversion yields NaN, the axis is skipped and its
								// qqgrd/qqgre keep their earlier values.
								if (double.IsNaN(run1) || double.IsNaN(run2))
									continue;
							}
							ChartTools.wxpmv<double>(
								run1, run2,
								out axisX.qqgrd, out axisX.qqgre);
						}
					}

					// In the layered layout, every zoom-enabled Y axis takes its new range from
					// the rectangle's vertical span.
					if (yAxesLayoutType == YAxesLayout.Layered)
					{
						if (zoomType == RectangleZoomMode.Vertical ||
						zoomType == RectangleZoomMode.HorizontalAndVertical ||
						zoomType == RectangleZoomMode.AboutXYZoomOrigin ||
						zoomType == RectangleZoomMode.AboutXAxisZoomOrigin ||
						zoomType == RectangleZoomMode.AboutYAxisZoomOrigin)
						{
							AxisY axisY;

							var yy = m_listYAxes;
							for (int i = 0; yy != null && i < yy.Count; i++)
							{
								axisY = yy[i];
								double run1 = axisY.m_dMinimum;
								double run2 = axisY.m_dMaximum;
								if (axisY.m_bZoomingEnabled)
								{
									changedY = true;

									var freeInner = freeBottom && !axisY.m_bReversed || freeTop && axisY.m_bReversed;
									var freeOuter = freeTop && !axisY.m_bReversed || freeBottom && axisY.m_bReversed;

									if (axisY.m_bReversed)
									{
										if (!freeInner) axisY.egjfe(Math.Min(yStart, yStop), out run1);
										if (!freeOuter) axisY.egjfe(Math.Max(yStart, yStop), out run2);
									}
									else
									{
										// On a normal Y axis the larger pixel Y supplies the
										// minimum and the smaller one the maximum; reversed axes
										// swap these.
										if (!freeInner) axisY.egjfe(Math.Max(yStart, yStop), out run1);
										if (!freeOuter) axisY.egjfe(Math.Min(yStart, yStop), out run2);
									}
								}
								ChartTools.wxpmv<double>(
									run1, run2,
									out axisY.qqgrd, out axisY.qqgre);
							}
						}
					}
					else if (zoomType == RectangleZoomMode.Vertical ||
				zoomType == RectangleZoomMode.HorizontalAndVertical ||
				zoomType == RectangleZoomMode.AboutXYZoomOrigin ||
				zoomType == RectangleZoomMode.AboutXAxisZoomOrigin ||
				zoomType == RectangleZoomMode.AboutYAxisZoomOrigin)
					{
						// In other layouts the axis hit by the drag, qqfkz.rdidd, sets the range
						// and segment; if no axis was hit, the values stay NaN and searchSegment
						// stays 0.
						double yStartZoomFrom = double.NaN;
						double yStopZoomTo = double.NaN;
						string findUnitLinkTitle = null;
						int searchSegment = 0;
						AxisY axisYHit = qqfkz.rdidd;
						if (axisYHit != null)
						{
							searchSegment = axisYHit.m_iSegmentIndex;
							yStartZoomFrom = axisYHit.m_dMinimum;
							yStopZoomTo = axisYHit.m_dMaximum;

							bool freeInner = freeBottom && !axisYHit.m_bReversed || freeTop && axisYHit.m_bReversed;
							bool freeOuter = freeTop && !axisYHit.m_bReversed || freeBottom && axisYHit.m_bReversed;

							if (axisYHit.m_bReversed)
							{
								if (!freeInner) axisYHit.CoordToValue(Math.Min(yStart, yStop), out yStartZoomFrom, false);
								if (!freeOuter) axisYHit.CoordToValue(Math.Max(yStart, yStop), out yStopZoomTo, false);
							}
							else
							{
								if (!freeInner) axisYHit.CoordToValue(Math.Max(yStart, yStop), out yStartZoomFrom, false);
								if (!freeOuter) axisYHit.CoordToValue(Math.Min(yStart, yStop), out yStopZoomTo, false);
							}
							// The ends are swapped when needed so the range is always ascending
							// before it is stored.
							if (yStopZoomTo < yStartZoomFrom)
							{
								double vptStt = yStopZoomTo;
								yStopZoomTo = yStartZoomFrom;
								yStartZoomFrom = vptStt;
							}

							// With unit linking on, the hit axis's units title becomes the key for
							// finding linked axes.
							if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes)
							{
								findUnitLinkTitle = axisYHit.m_units.m_strTitleText;
							}

							axisYHit.qqgrd = yStartZoomFrom;
							axisYHit.qqgre = yStopZoomTo;

							changedY = true;
						}

						// With unit linking or the HorizontalAndVertical mode, zoom-enabled axes
						// whose units title matches take the hit axis's range exactly, and the
						// rest are set per segment by the helper.
						if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes ||
							zoomType == RectangleZoomMode.HorizontalAndVertical)
						{
							AxisY yAxis;
							var yy = m_listYAxes;
							for (int i = 0; yy != null && i < yy.Count; i++)
							{
								yAxis = yy[i];

								// The hit axis has already been set above and is skipped here.
								if (yAxis == axisYHit)
									continue;

								if (yAxis.m_bZoomingEnabled)
								{
									if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes && yAxis.m_units.m_strTitleText == findUnitLinkTitle)
									{
										changedY = true;
										yAxis.qqgrd = yStartZoomFrom;
										yAxis.qqgre = yStopZoomTo;
									}
									else
									{
										#region Set rest of the axises in same segment
										INTERNAL_Zoom_SetAxisYstartToStop(yAxesLayoutType, freeTop, freeBottom, yStart, yStop, searchSegment, yAxis);
										#endregion Set rest of the axises in same segment
									}
								}
							}
						}
						else
						{
							// Here the helper runs for each other axis whatever its
							// m_bZoomingEnabled value; INTERNAL_ZoomBoundApply later ignores axes
							// that have zooming disabled.
							AxisY yAxis;
							var yy = m_listYAxes;
							for (int i = 0; yy != null && i < yy.Count; i++)
							{
								yAxis = yy[i];
								if (yAxis == axisYHit)
									continue;
								#region Set rest of the axises in same segment
								INTERNAL_Zoom_SetAxisYstartToStop(yAxesLayoutType, freeTop, freeBottom, yStart, yStop, searchSegment, yAxis);
								#endregion Set rest of the axises in same segment
							}
						}
					}

					// qqfed.khrir and qqfed.khris(true) bracket the commit. Only the lists of the
					// dimension that changed are applied, and they are passed as copies of the
					// axis lists.
					if (changedX || changedY)
					{
						qqfed.khrir();
						INTERNAL_MakeZoomBounds(m_listXAxes, m_listYAxes, true, false);
						if (!qqfle)
						{
							if (changedX & changedY)
							{
								INTERNAL_ZoomBoundsApply(
									m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null,
									m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null
									);
							}
							else if (changedX && !changedY)
							{
								INTERNAL_ZoomBoundsApply(
									m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null,
									null
									);
							}
							else if (!changedX && changedY)
							{
								INTERNAL_ZoomBoundsApply(
									null,
									m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null
									);
							}

							// Layouts are rebuilt after the ranges are applied, because they
							// depend on the new minimum and maximum values.
							INTERNAL_MakeYAxesLayout(false);
							INTERNAL_MakeXAxisLayout();

							if (m_autoLabelLocator != null)
								m_autoLabelLocator.sqpux();

							RefreshGraphFromData_RefreshAxes();
						}
						qqfed.khris(true);
						return;
					}
				}
				else
				{
					// The aspect-ratio path zooms only the X and Y axes at the configured indices.
					var axisX = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
					var axisY = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

					if (axisX.m_bZoomingEnabled)
					{
						double x0;
						double x1;

						// x1 comes from the drag start and x0 from the drag stop.
						axisX.mhwpu(xStart, out x1, false);
						axisX.mhwpu(xStop, out x0, false);

						if (x1 < x0)
						{
							axisX.qqgrd = x1;
							axisX.qqgre = x0;
						}
						else
						{
							axisX.qqgrd = x0;
							axisX.qqgre = x1;
						}

						// Zooming about the origin runs the range from the start value to its
						// mirror across m_dZoomOrigin; for example, origin 0 and start −3 give −3
						// to 3. Otherwise the two ends are sorted ascending.
						if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							axisX.qqgrd = x1;
							axisX.qqgre = axisX.m_dZoomOrigin + (axisX.m_dZoomOrigin - x1);
						}
						else
						{
							axisX.qqgrd = Math.Min(x0, x1);
							axisX.qqgre = Math.Max(x0, x1);
						}
					}
					else
					{
						axisX.qqgrd = axisX.m_dMinimum;
						axisX.qqgre = axisX.m_dMaximum;
					}

					if (axisY.m_bZoomingEnabled)
					{
						double y0;
						double y1;
						// Here y0 is the drag start and y1 the drag stop, which is the opposite of
						// the X naming; the origin mirror uses the start value y0.
						axisY.egjfe(yStart, out y0);
						axisY.egjfe(yStop, out y1);

						if (y0 < y1)
						{
							axisY.qqgrd = y0;
							axisY.qqgre = y1;
						}
						else
						{
							axisY.qqgrd = y1;
							axisY.qqgre = y0;
						}

						if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							axisY.qqgrd = y0;
							axisY.qqgre = axisY.m_dZoomOrigin + (axisY.m_dZoomOrigin - y0);
						}
						else
						{
							axisY.qqgrd = Math.Min(y0, y1);
							axisY.qqgre = Math.Max(y0, y1);
						}
					}
					else
					{
						axisY.qqgrd = axisY.m_dMinimum;
						axisY.qqgre = axisY.m_dMaximum;
					}

					// Other zoom-enabled axes get their current range as the target, so
					// INTERNAL_ZoomBoundApply sees no change and leaves them as they are.
					var xx = m_listXAxes;
					for (int i = 0; xx != null && i < xx.Count; i++)
					{
						var otherAxisX = xx[i];
						if (otherAxisX != axisX && otherAxisX.m_bZoomingEnabled)
						{
							otherAxisX.qqgrd = otherAxisX.m_dMinimum;
							otherAxisX.qqgre = otherAxisX.m_dMaximum;
						}
					}

					var yy = m_listYAxes;
					for (int i = 0; yy != null && i < yy.Count; i++)
					{
						var otherAxisY = yy[i];
						if (otherAxisY != axisY && otherAxisY.m_bZoomingEnabled)
						{
							otherAxisY.qqgrd = otherAxisY.m_dMinimum;
							otherAxisY.qqgre = otherAxisY.m_dMaximum;
						}
					}

					qqfed.khrir();
					INTERNAL_MakeZoomBounds(m_listXAxes, m_listYAxes, true, false);
					if (!qqfle)
					{
						INTERNAL_ZoomBoundsApply(m_listXAxes, m_listYAxes);
						INTERNAL_MakeYAxesLayout(false);
						INTERNAL_MakeXAxisLayout();

						if (m_autoLabelLocator != null)
							m_autoLabelLocator.sqpux();

						RefreshGraphFromData_RefreshAxes();
					}
					qqfed.khris(true);
				}
			}
		}

		/// <summary>
		/// Sets the target range of a Y axis that is not the hit axis. In the Stacked layout, or
		/// when the axis is outside searchSegment, the axis keeps its current range; axes inside
		/// the segment take the rectangle's vertical span, with free edges and reversal handled as
		/// for the hit axis and the ends sorted ascending.
		/// </summary>
		static void INTERNAL_Zoom_SetAxisYstartToStop(
			YAxesLayout yAxesLayoutType,
			bool freeTop,
			bool freeBottom,
			int yStart,
			int yStop,
			int searchSegment,
			AxisY axisY)
		{
			if (yAxesLayoutType == YAxesLayout.Stacked)
			{
				axisY.qqgrd = axisY.m_dMinimum;
				axisY.qqgre = axisY.m_dMaximum;
			}
			else
			{
				if (axisY.m_iSegmentIndex != searchSegment)
				{
					axisY.qqgrd = axisY.m_dMinimum;
					axisY.qqgre = axisY.m_dMaximum;
				}
				else
				{
					double y0b = axisY.m_dMinimum;
					double y1b = axisY.m_dMaximum;
					bool freeInner2 = freeBottom && !axisY.m_bReversed || freeTop && axisY.m_bReversed;
					bool freeOuter2 = freeTop && !axisY.m_bReversed || freeBottom && axisY.m_bReversed;

					if (axisY.m_bReversed)
					{
						if (!freeInner2) axisY.CoordToValue(Math.Min(yStart, yStop), out y0b, false);
						if (!freeOuter2) axisY.CoordToValue(Math.Max(yStart, yStop), out y1b, false);
					}
					else
					{
						if (!freeInner2) axisY.CoordToValue(Math.Max(yStart, yStop), out y0b, false);
						if (!freeOuter2) axisY.CoordToValue(Math.Min(yStart, yStop), out y1b, false);
					}
					if (y1b < y0b)
					{
						double t1b = y1b;
						y1b = y0b;
						y0b = t1b;
					}
					axisY.qqgrd = y0b;
					axisY.qqgre = y1b;
				}
			}
		}

		/// <summary>
		/// Call after the zoom limit values are solved (qqgrd,qqgre -> clampedRange),
		/// use this method to update axis min and max and if necessary, call layout change function
		/// </summary>
		void INTERNAL_ZoomBoundsApply(IList<AxisX> xAxes, IList<AxisY> yAxes)
		{
			// A null list is skipped, which lets callers apply only the X axes or only the Y axes.
			if (xAxes != null)
			{
				foreach (AxisX axisX in xAxes)
				{
					INTERNAL_ZoomBoundApply(axisX);
				}
			}
			if (yAxes != null)
			{
				foreach (AxisY axisY in yAxes)
				{
					INTERNAL_ZoomBoundApply(axisY);
				}
			}
		}

		/// <summary>
		/// Call after the zoom limit values are solved (qqgrd,qqgre -> clampedRange),
		/// use this method to update axis min and max and if necessary, call layout change function
		/// </summary>
		private void INTERNAL_ZoomBoundApply(AxisXYBase axis)
		{
			// Axes with zooming disabled are skipped, and so is any axis whose target range
			// exactly equals its current minimum and maximum, which avoids freeing draw data and
			// rerunning the hooks.
			if (axis.m_bZoomingEnabled)
			{
				if (axis.m_dMinimum == axis.qqgrd && axis.m_dMaximum == axis.qqgre)
				{
					// value did not change
					return;
				}

				axis.FreeDrawData();

				if (axis is AxisY)
				{
					lfmyu(axis as AxisY);
				}
				else if (axis is AxisX)
				{
					lfmyv(axis as AxisX, false);
				}

				// When the axis is one of the map's two axes, qqfpx or qqfpy, the map's qqgis flag
				// is set.
				if (m_map != null)
				{
					if (m_map.qqfpx == axis || m_map.qqfpy == axis)
					{
						m_map.qqgis = true;
					}
				}

				// SetRange runs last, after the draw data is freed and the axis-specific hooks
				// have run.
				axis.SetRange(axis.qqgrd, axis.qqgre);
			}
		}

		/// <summary>
		/// Runs grid strip setup for every X axis and then every Y axis; a null list is skipped.
		/// </summary>
		private void INTERNAL_InitAllAxesGridStrips()
		{
			var axes = m_listXAxes;
			for (int i = 0; axes != null && i < axes.Count; i++)
			{
				var axis = axes[i];
				INTERNAL_InitAxisGridStrips(axis);
			}

			var yaxes = m_listYAxes;
			for (int i = 0; yaxes != null && i < yaxes.Count; i++)
			{
				var axis = yaxes[i];
				INTERNAL_InitAxisGridStrips(axis);
			}
		}

		private void INTERNAL_InitAxesGridStrips(List<AxisX> xAxes, List<AxisY> yAxes)
		{
			// xAxes is iterated directly, so it must be non-null, while a null yAxes is skipped.
			foreach (AxisX axisX in xAxes)
			{
				INTERNAL_InitAxisGridStrips(axisX);
			}

			var yaxes = yAxes;
			for (int i = 0; yaxes != null && i < yaxes.Count; i++)
			{
				var axis = yaxes[i];
				INTERNAL_InitAxisGridStrips(axis);
			}
		}
	}
}
