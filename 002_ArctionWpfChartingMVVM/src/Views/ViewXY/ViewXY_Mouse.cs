/*
 * Handles mouse panning and rectangle zooming for the XY view. Both work in two stages: candidate
 * ranges are first written into per-axis fields, then applied. Panning (bkixt) fills xmjmf/xmjmg
 * from a pixel offset and redraws through mtqmq. bkixu reports old and candidate ranges to a
 * handler that can cancel the pan, and bkixv reports the resulting ranges. Zooming (bkixw, Zoom,
 * bkixx) fills xmjmd/xmjme, and bkixz/bkiya then push any changed pair into the axis with
 * SetRange. Both bkixt and bkixw raise xmhzi.rdxns under the lock on xmhzi.rdxmj for as long as
 * they run.
 */
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	#region --- ViewXY ---

	/// <summary>
	/// XY graph view.
	/// </summary>
	public partial class ViewXY : View2D
	{
		#region Mouse

		#region Pan

        /// <summary>
        /// Pan the view.
        /// </summary>
        /// 
        /// <param name="panOffsetX"></param>
        /// <param name="panOffsetY"></param>
        /// <param name="xAxes"></param>
        /// <param name="yAxes"></param>
        /// <param name="bIgnoreShiftKey"></param>
        /// 
        [Description("Pan the view.")]
		internal void bkixt(int panOffsetX, int panOffsetY, List<AxisX> xAxes, List<AxisY> yAxes, bool bIgnoreShiftKey = false)
		{
			// Returns before the counter is raised, so rdxns is only touched when xmhzi exists;
			// everything below dereferences xmhzi.
			if(xmhzi == null) return;

			// The matching decrement is at the end of the method and uses the same lock object, so
			// the counter stays balanced on every path that gets past the null check.
			lock(xmhzi.rdxmj)
			{
				xmhzi.rdxns++;
			}

			bool devicechart;

			// devicechart allows horizontal panning and bHVert allows vertical panning;
			// PanDirection.Both sets both of them.
			devicechart = ((m_zoomPanOptions.m_panDirection == PanDirection.Both) || (m_zoomPanOptions.m_panDirection == PanDirection.Horizontal));
			var bHVert = ((m_zoomPanOptions.m_panDirection == PanDirection.Both) || (m_zoomPanOptions.m_panDirection == PanDirection.Vertical));


			// When horizontal panning is disallowed and the offset is nonzero, neither branch runs
			// and the X axes keep their previous xmjmf/xmjmg values.
			if((devicechart) && (panOffsetX != 0))
			{
				foreach(var axisX in xAxes)
				{
					if(axisX.m_bPanningEnabled)
					{
						// Cleared on every pan; only the log branch below sets it again, when the
						// minimum is clamped.
						axisX.xmjmk = false;
						{
							double min_Coord = axisX.m_dMinimum;
							double max_Coord = axisX.m_dMaximum;

							// dx is the current span passed to kqjxk, e.g. 10..30 gives 20.
							double dx = max_Coord - min_Coord;

							if(axisX.m_scaleType == AxisScaleType.Linear)
							{
                                // With bIgnoreShiftKey, xmhzi.rdxod is the in/out step and rdxof
                                // fills both of the next two arguments. Otherwise the X of rdxma
                                // is the in/out step, rdxmb supplies the other two, and the
                                // updated step is written back into rdxma with its Y kept.
                                if(bIgnoreShiftKey)
                                {
                                    int val = (int)xmhzi.rdxod;
                                    axisX.kqjxk(this, panOffsetX, ref val, (int)xmhzi.rdxof,
                                                (int)xmhzi.rdxof, ref min_Coord, ref max_Coord, dx);
                                    xmhzi.rdxod = val;
                                }
                                else
                                {
                                    var i = xmhzi.rdxma;
                                    int step = (int)i.X;
                                    var j = xmhzi.rdxmb;
                                    int secondImageStep = (int)j.X;
                                    int offsetY = (int)j.Y;

                                    axisX.kqjxk(this, panOffsetX, ref step, secondImageStep, offsetY, ref min_Coord, ref max_Coord, dx);

                                    xmhzi.rdxma = new Double2(step, i.Y);
                                }
                            }
							else
							{
								//////////
								// panning w/ log scale is true

								float minCoord = axisX.ValueToCoord(axisX.xmjpi, true);
								// On a log axis the candidate range xmjpi..xmjpj is converted to
								// pixels, shifted by panOffsetX and converted back. An equal pixel
								// shift moves both ends by the same ratio rather than the same
								// difference.
								float maxCoord = axisX.ValueToCoord(axisX.xmjpj, true);

								min_Coord = max_Coord = 0;

								axisX.CoordToValue((int)minCoord + panOffsetX, out min_Coord, false, true);
								axisX.CoordToValue((int)maxCoord + panOffsetX, out max_Coord, false, true);

								// If either converted end is infinite, the conversion is retried
								// with xmjpn, the last offset that gave finite ends. If that also
								// fails, the previous candidate range is kept. On success the
								// current offset is stored in xmjpn.
								if(double.IsInfinity(max_Coord) || double.IsInfinity(min_Coord))
								{
									axisX.CoordToValue((int)minCoord + axisX.xmjpn, out min_Coord, false, true);
									axisX.CoordToValue((int)maxCoord + axisX.xmjpn, out max_Coord, false, true);

									if(double.IsInfinity(min_Coord) || double.IsInfinity(max_Coord))
									{
										min_Coord = axisX.xmjmf;
										max_Coord = axisX.xmjmg;
									}
								}
								else
								{
									axisX.xmjpn = panOffsetX;
								}

								// coord 0 is max streched
								if(min_Coord < axisX.m_dZeroLogClamp)
								{
									// restrict panning painting beginning from min_Coord 
									min_Coord = axisX.m_dZeroLogClamp;
									// get the int-position
									float m_iZeroLogClamp = axisX.ValueToCoord(min_Coord, true);

									// get the rightest coord
									int restrictedWidth = xmhzi.rdxkc - m_iMarginRight - m_iMarginLeft;
									// After clamping the minimum to m_dZeroLogClamp, the maximum
									// is read at the pixel lying rdxkc minus the left and right
									// margins beyond the clamp's coordinate.
									axisX.CoordToValue((int)(m_iZeroLogClamp + restrictedWidth), out max_Coord, false, true);

									// xmjmk is set only when the axis minimum already sits at or
									// below the clamp value.
									if(axisX.m_dMinimum <= axisX.m_dZeroLogClamp)
									{
										axisX.xmjmk = true;
									}
								}
								//////////
							}

							// Only the candidate fields change here; m_dMinimum and m_dMaximum are
							// left as they were.
							axisX.xmjmf = min_Coord;
							axisX.xmjmg = max_Coord;
						}
					}
				}
			}
			else if(panOffsetX == 0)
			{
				// no panning, no resizing => return range values to their original
				foreach(var axisX in xAxes)
				{
					// With a zero offset every X axis gets its current range back as the
					// candidate, whatever its m_bPanningEnabled setting.
					axisX.xmjmf = axisX.m_dMinimum;
					axisX.xmjmg = axisX.m_dMaximum;
				}
			}

			System.Collections.Generic.IList<AxisY> axisYTemp;
			// A null yAxes is tolerated through Array.Empty in both Y branches.
			if(bHVert && panOffsetY != 0)
			{
				axisYTemp = yAxes;
				
				foreach(var axisY in axisYTemp ?? Array.Empty<AxisY>())
				{
					if (axisY.m_bPanningEnabled)
					{
						// xmjmc and xmjmk are reset for every pannable Y axis before its new range
						// is computed.
						axisY.xmjmc = 0;
						axisY.xmjmk = false;
						if (axisY.m_scaleType == AxisScaleType.Linear)
						{
							//////////
							// pan linear
							double offset = bkiyv(axisY, 0, panOffsetY, -1, -1d);
							
							// bkiyv turns the pixel offset into a value offset. The new range
							// starts at xmjpi plus that offset and keeps the width of
							// m_dMinimum..m_dMaximum; e.g. xmjpi 0, width 50 and offset 5 give
							// 5..55.
							double currentMin = axisY.xmjpi;
							double range = (axisY.m_dMaximum - axisY.m_dMinimum);

							axisY.xmjmf = currentMin + offset;
							axisY.xmjmg = currentMin + offset + range;
						}
						else
						{
							//////////
							// pan logarithmic

							axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
							// Log Y works like log X, except that panOffsetY is subtracted from
							// the segment coordinates instead of added.
							float minCoord = axisY.kwhvo(axisY.xmjpi, segmentTop, segmentHeight);
							float maxCoord = axisY.kwhvo(axisY.xmjpj, segmentTop, segmentHeight);

							// pan 
							var min_Coord = axisY.kwhvu(minCoord - panOffsetY, segmentTop, segmentHeight);
							var max_Coord = axisY.kwhvu(maxCoord - panOffsetY, segmentTop, segmentHeight);

							// As on X, an infinite end triggers a retry with the stored xmjpn.
							// Unlike X, there is no final fallback to the previous candidate.
							if(double.IsInfinity(max_Coord) || double.IsInfinity(min_Coord))
							{
								min_Coord = axisY.kwhvu((int)minCoord - axisY.xmjpn, segmentTop, segmentHeight);
								max_Coord = axisY.kwhvu((int)maxCoord - axisY.xmjpn, segmentTop, segmentHeight);
							}
							else
							{
								axisY.xmjpn = panOffsetY;
							}

							// coord 0 is max streched
							if(min_Coord < axisY.m_dZeroLogClamp)
							{
								// restrict panning painting beginning from min_Coord 
								min_Coord = axisY.m_dZeroLogClamp;
								// get the int-position
								float coordMin = axisY.kwhvt(min_Coord);

								// get the rightest coord
								int restrictedWidth = xmhzi.rdxkb - m_iMarginBottom - m_iMarginTop;

								// The maximum is taken rdxkb minus the top and bottom margins away
								// from the clamp's coordinate, and m_bReversed chooses the sign of
								// that distance.
								if (axisY.m_bReversed)
								{
									max_Coord = axisY.kwhvu(coordMin + restrictedWidth, segmentTop, segmentHeight);
								}
								else
								{
									max_Coord = axisY.kwhvu(coordMin - restrictedWidth, segmentTop, segmentHeight);
								}

								if(axisY.m_dMinimum <= axisY.m_dZeroLogClamp)
								{
									axisY.xmjmk = true;
								}
							}

							// Unlike X, a Y axis whose minimum is already at or below the clamp
							// keeps its previous candidate range.
							if (!axisY.xmjmk)
							{
								axisY.xmjmf = min_Coord;
								axisY.xmjmg = max_Coord;
							}
							//////////
						}
					}
				}
			}
			else if(panOffsetY == 0)
			{
				// no panning, no resizing => return range values to their original
				axisYTemp = yAxes;
                
				foreach(var axisY in axisYTemp ?? Array.Empty<AxisY>())
				{
					// With a zero vertical offset, every Y axis gets its current range back as the
					// candidate.
					axisY.xmjmf = axisY.m_dMinimum;
					axisY.xmjmg = axisY.m_dMaximum;
				}
			}

			//////////
			// update the window
			mtqmq(false);
			//////////

			if(m_autoLabelLocator != null)
			{
				// m_bUseSeriesTitleLocationsFromForm is turned off only while gwrtw runs, then its
				// previous value is restored.
				bool old = m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm;
				m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = false;
				m_autoLabelLocator.gwrtw();
				m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = old;
			}

			lock(xmhzi.rdxmj)
			{
				// Matches the increment at the start of the method.
				xmhzi.rdxns--;
			}
		}

		#endregion

		#region PanEvents

        /// <summary>
        /// Executes just before panning action and lets the handler cancel it.
        /// </summary>
        /// 
        private void bkixu()
		{
			// A null axis list counts as zero axes, so no list is indexed.
			var count = m_listXAxes != null ? m_listXAxes.Count : 0;
			var count2 = m_listYAxes != null ? m_listYAxes.Count : 0;

			var xRanges = new List<RangeChangeInfo>(count);
			var yRanges = new List<RangeChangeInfo>(count2);

			for (int i = 0; i < count; i++)
			{ 
				AxisX axis = m_listXAxes[i];
				if (axis.m_bPanningEnabled)
				{
					// Only panning-enabled axes are reported. Old values come from
					// m_dMinimum/m_dMaximum and new values from xmjmf/xmjmg, so the new values
					// mean something only after bkixt has filled them.
					RangeChangeInfo info = default;
					info.Axis = axis;
					info.OldMin = axis.m_dMinimum;
					info.OldMax = axis.m_dMaximum;
					info.NewMin = axis.xmjmf;
					info.NewMax = axis.xmjmg;
					xRanges.Add(info);
				}
			}
			for (int i = 0; i < count2; i++)
			{ 
				AxisY axis = m_listYAxes[i];
				if (axis.m_bPanningEnabled)
				{
					RangeChangeInfo info = default;
					info.Axis = axis;
					info.OldMin = axis.m_dMinimum;
					info.OldMax = axis.m_dMaximum;
					info.NewMin = axis.xmjmf;
					info.NewMax = axis.xmjmg;
					yRanges.Add(info);
				}
			}

			// Reset on every call so an earlier cancel does not carry over; with no handler
			// attached it stays false.
			xmigh = false;

			if (xmigz != null)
			{
				BeforePanningXYEventArgs e = new BeforePanningXYEventArgs();
				// Cancel starts as false; whatever the handler leaves in it is copied back into
				// xmigh.
				e.Cancel = xmigh;
				e.XRanges = xRanges;
				e.YRanges = yRanges;
				xmigz(this, e);
				xmigh = e.Cancel;
			}
		}

        /// <summary>
        /// Executes after panning action.
        /// </summary>
        /// 
        private void bkixv()
		{
			// The range lists are built only when a handler is attached. They report
			// m_dMinimum/m_dMaximum, which hold the ranges as they stand after the pan.
			if(xmihb != null)
			{
				var count = m_listXAxes != null ? m_listXAxes.Count : 0;
				var count2 = m_listYAxes != null ? m_listYAxes.Count : 0;

				var xRanges = new List<RangeInfo>(count);
				var yRanges = new List<RangeInfo>(count2);

				for (int i = 0; i < count; i++)
				{ 
					AxisX axis = m_listXAxes[i];
					if (axis.m_bPanningEnabled)
					{
						RangeInfo info = default;
						info.Axis = axis;
						info.CurrentMin = axis.m_dMinimum;
						info.CurrentMax = axis.m_dMaximum;
						xRanges.Add(info);
					}
				}
				for (int i = 0; i < count2; i++)
				{ 
					AxisY axis = m_listYAxes[i];
					if (axis.m_bPanningEnabled)
					{
						RangeInfo info = default;
						info.Axis = axis;
						info.CurrentMin = axis.m_dMinimum;
						info.CurrentMax = axis.m_dMaximum;
						yRanges.Add(info);
					}
				}
				xmihb(this, new PannedXYEventArgs { XRanges = xRanges, YRanges = yRanges });
			}
		}

		#endregion

		#region Zoom

		internal void bkixw(int startX, int startY, int stopX, int stopY, bool zoomInX, bool zoomOutX, bool zoomInY, bool zoomOutY)
		{
			// Same counter bracket as in bkixt, raised around the whole zoom.
			lock(xmhzi.rdxmj)
			{
				xmhzi.rdxns++;
			}

			// Holding Escape at this moment skips the zoom entirely, while the counter is still
			// raised and lowered.
			if(!Keyboard.IsKeyDown(Key.Escape))
			{
				bkixx(startX, startY, stopX, stopY, zoomInX, zoomOutX, zoomInY, zoomOutY);
			}

			lock(xmhzi.rdxmj)
			{
				xmhzi.rdxns--;
			}
		}

		#region ZoomMethod

		/// <summary>
		/// Zoom the chart in or out.
		/// The input parameters in screen coordinates (pixels).
		/// </summary>
		[Description("Zoom the chart in or out. The input parameters in screen coordinates (pixels).")]
		public void Zoom(int startX, int startY, int stopX, int stopY)
		{
			// With all four in/out flags false, both ends of each axis are taken from the
			// rectangle.
			bkixx(startX, startY, stopX, stopY, false, false, false, false);
		}

		/// <summary>
		/// Clear zoom stack.
		/// </summary>
		[Description("Clear zoom stack.")]
		public void ClearZoomStack()
		{
			// Does nothing when there is no zoom stack.
			if(xmigj != null)
			{
				 xmigj.Clear();
			}
		}

		#endregion

		#region ZoomVariants

		internal void bkixx(int startX, int startY, int stopX, int stopY, bool zoomInX, bool zoomOutX, bool zoomInY, bool zoomOutY)
		{
			// Zoom draw data is freed first, even on the early-return paths below.
			FreeZoomDrawData();
			if(xmhzi == null || m_zoomPanOptions == null || m_zoomPanOptions.m_rectangleZoomingThreshold == null) return;

			// The rest of the method reads xmiga.xeggx to choose the action, and
			// xmiga.xeggp..xeggs as the rectangle's start and end coordinates.
			bkiwy(startX, startY, stopX, stopY);


			//////////
			// data and reaction check
			bool bZoomX, bZoomY;

			#region check for right-to-left zooming
			// m_rightToLeftZoomAction decides what happens here. PopFromZoomStack and ZoomToFit
			// return at once, and RectangleZoomIn switches xeggx to grtxx so the rectangle zoom
			// below runs. ZoomOut zooms about the mouse-down point, and RevertAxisRanges restores
			// the stored revert ranges.
			if(xmiga.xeggx == rebiw.grtxy)
			{
				if(m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.None)
				{
					if(m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack)
					{
						ZoomOutPopFromStack();

						return;
					}
					else if(m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomToFit)
					{
						ZoomToFit();

						return;
					}
					else if(m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RectangleZoomIn)
					{
						xmiga.xeggx = rebiw.grtxx;
					}
					else if(m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomOut)
					{
						bZoomX = false;
						bZoomY = false;

						// If neither flag is set, both axes zoom; the first flag limits the zoom
						// to X and the second to Y, and both together zoom both.
						bool bControlKeyDown = ((m_zoomPanOptions.m_bShiftEnabled) && ((xmhzi.cslwc() & ryeay.rwglx) != 0));
						bool bShiftKeyDown = ((m_zoomPanOptions.m_bCtrlEnabled) && ((xmhzi.cslwc() & ryeay.rwglw) != 0));

						if(!bControlKeyDown && !bShiftKeyDown)
						{
							bZoomX = true;
							bZoomY = true;
						}
						if(bControlKeyDown)
						{
							bZoomX = true;
						}
						if(bShiftKeyDown)
						{
							bZoomY = true;
						}

						xmhzi.cslqa();

						// The reciprocal factor gives a zoom out, e.g. m_dZoomFactor 2 scales by
						// 0.5 about m_pnMouseDownCoord.
						bkiyo(m_pnMouseDownCoord, 1.0 / m_zoomPanOptions.m_dZoomFactor, bZoomX, bZoomY, false, false);

						svtcy = View2D.upnbc.sxstg;

						bkiye(); // applies the changes and copies the bmpPanXY image to chart

						return;
					}
					else if(m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RevertAxisRanges)
					{
						// Each zoomable, revertable axis gets its revert pair in ascending order,
						// e.g. minimum 50 and maximum 10 give 10..50. If the two are equal,
						// neither branch runs and the candidate keeps its earlier value.
						List<AxisX> axisXTemp = new List<AxisX>();
						List<AxisY> axisYTemp = new List<AxisY>();

						#region Revert ALL axes

						foreach(var axisX in m_listXAxes ?? Array.Empty<AxisX>())
						{
							if(axisX.m_bZoomingEnabled && axisX.m_bRevertEnabled)
							{
								axisXTemp.Add(axisX);

								if(axisX.m_dRangeRevertMinimum > axisX.m_dRangeRevertMaximum)
								{
									axisX.xmjmd = axisX.m_dRangeRevertMaximum;
									axisX.xmjme = axisX.m_dRangeRevertMinimum;
								}
								else if(axisX.m_dRangeRevertMaximum > axisX.m_dRangeRevertMinimum)
								{
									axisX.xmjmd = axisX.m_dRangeRevertMinimum;
									axisX.xmjme = axisX.m_dRangeRevertMaximum;
								}
							}
						}
						foreach(var axisY in m_listYAxes ?? Array.Empty<AxisY>())
						{
							if(axisY.m_bZoomingEnabled && axisY.m_bRevertEnabled)
							{
								axisYTemp.Add(axisY);

								if(axisY.m_dRangeRevertMinimum > axisY.m_dRangeRevertMaximum)
								{
									axisY.xmjmd = axisY.m_dRangeRevertMaximum;
									axisY.xmjme = axisY.m_dRangeRevertMinimum;
								}
								else if(axisY.m_dRangeRevertMaximum > axisY.m_dRangeRevertMinimum)
								{
									axisY.xmjmd = axisY.m_dRangeRevertMinimum;
									axisY.xmjme = axisY.m_dRangeRevertMaximum;
								}
							}
						}

						xmhzi.cslqa();

						// xmigf is checked after bkiyl; when it is set, the reverted ranges are
						// not applied and bkiym is skipped.
						bkiyl(axisXTemp, axisYTemp, true, false);

						if (!xmigf)
						{
							bkixz(axisXTemp, axisYTemp);
							bkiym();
						}

						bkiye();

						#endregion
					}
					// Only RectangleZoomIn has set xeggx to grtxx, so every other action ends
					// here.
					if(xmiga.xeggx != rebiw.grtxx) return;
				}
			}
			#endregion

			#region zoom in with area
			if(xmiga.xeggx == rebiw.grtxx)
			{
				RectangleZoomMode mode = m_zoomPanOptions.m_rectangleZoomMode;

				int zoomSXCoord = xmiga.xeggp;
				int zoomSYCoord = xmiga.xeggq;

				int zoomEXCoord = xmiga.xeggr;
				int zoomEYCoord = xmiga.xeggs;

				// Rectangles below the pixel threshold are ignored, e.g. with threshold 10×10 a
				// drag of 120×6 does nothing.
				if(Math.Abs(zoomSXCoord - zoomEXCoord) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX ||
					Math.Abs(zoomSYCoord - zoomEYCoord) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
				{
					return;
				}

				YAxesLayout runtimeLayoutYAxes = m_axisLayout.m_YAxesLayout;

				// Under Auto, every zoom-enabled axis takes the rectangle. Otherwise only the X
				// and Y axes chosen by m_aspectRatio are zoomed and the rest are held.
				if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == AspectRatio.Auto)
				{
					bool bXChanged = false, bYChanged = false;

					// Every listed mode zooms X; Vertical is the only mode that leaves X alone.
					if(mode == RectangleZoomMode.Horizontal ||
						mode == RectangleZoomMode.HorizontalAndVertical ||
						mode == RectangleZoomMode.AboutXYZoomOrigin ||
						mode == RectangleZoomMode.AboutXAxisZoomOrigin ||
						mode == RectangleZoomMode.AboutYAxisZoomOrigin)
					{
						#region Zoom On X
						foreach(var axisX in m_listXAxes ?? Array.Empty<AxisX>())
						{
							// current value before
							double CoordMin = axisX.m_dMinimum;
							double CoordMax = axisX.m_dMaximum;

							if(axisX.m_bZoomingEnabled)
							{
								// With zoomInX on a normal axis, the minimum is kept and only the
								// maximum comes from the rectangle; zoomOutX keeps the maximum. On
								// a reversed axis the roles swap. E.g. axis 0..100 and a rectangle
								// spanning 20..60 with zoomInX gives 0..60.
								bool plusMinusX = ((zoomInX && !axisX.m_bReversed) || (zoomOutX && axisX.m_bReversed));
								bool minusPlusX = ((zoomOutX && !axisX.m_bReversed) || (zoomInX && axisX.m_bReversed));

								// Set for any zoom-enabled axis, even one skipped below for a NaN
								// conversion.
								bXChanged = true;

								// values between 0 ... chartWidth
								if(axisX.m_bReversed)
								{
									if(!plusMinusX)
									{
										axisX.fpfky(Math.Max(zoomSXCoord, zoomEXCoord), out CoordMin, false);
									}
									if(!minusPlusX)
									{
										axisX.fpfky(Math.Min(zoomSXCoord, zoomEXCoord), out CoordMax, false);
									}
								}
								else
								{
									if(!plusMinusX)
									{
										axisX.fpfky(Math.Min(zoomSXCoord, zoomEXCoord), out CoordMin, false);
									}
									if(!minusPlusX)
									{
										axisX.fpfky(Math.Max(zoomSXCoord, zoomEXCoord), out CoordMax, false);
									}
								}
								// A NaN from fpfky skips the axis and leaves its xmjmd/xmjme
								// unchanged.
								if(double.IsNaN(CoordMin) || double.IsNaN(CoordMax)) continue;
							}
							// Axes with zooming disabled get their current range here, so bkiya
							// later sees no change for them.
							ChartTools.xjasl<double>(CoordMin, CoordMax, out axisX.xmjmd, out axisX.xmjme);
						}
						#endregion
					}

					#region Zoom On Y
					// In Layered layout every Y axis takes the rectangle. In any other layout the
					// axis in xmiga.xeggv leads and the others go through bkixy.
					if(runtimeLayoutYAxes == YAxesLayout.Layered)
					{
						if(mode == RectangleZoomMode.Vertical ||
							mode == RectangleZoomMode.HorizontalAndVertical ||
							mode == RectangleZoomMode.AboutXYZoomOrigin ||
							mode == RectangleZoomMode.AboutXAxisZoomOrigin ||
							mode == RectangleZoomMode.AboutYAxisZoomOrigin)
						{
							foreach(var axisY in m_listYAxes ?? Array.Empty<AxisY>())
							{
								// current value before
								double CoordMin = axisY.m_dMinimum;
								double CoordMax = axisY.m_dMaximum;

								if(axisY.m_bZoomingEnabled)
								{
									bYChanged = true;

									// For a non-reversed axis the minimum comes from the larger
									// pixel Y and the maximum from the smaller; reversed axes swap
									// this.
									bool minusPlusY = ((zoomOutY && !axisY.m_bReversed) || (zoomInY && axisY.m_bReversed));
									bool plusMinusY = ((zoomInY && !axisY.m_bReversed) || (zoomOutY && axisY.m_bReversed));

									if(axisY.m_bReversed)
									{
										if(!minusPlusY) axisY.kwhvm(Math.Min(zoomSYCoord, zoomEYCoord), out CoordMin);
										if(!plusMinusY) axisY.kwhvm(Math.Max(zoomSYCoord, zoomEYCoord), out CoordMax);
									}
									else
									{
										if(!minusPlusY) axisY.kwhvm(Math.Max(zoomSYCoord, zoomEYCoord), out CoordMin);
										if(!plusMinusY) axisY.kwhvm(Math.Min(zoomSYCoord, zoomEYCoord), out CoordMax);
									}
								}
								ChartTools.xjasl<double>(CoordMin, CoordMax, out axisY.xmjmd, out axisY.xmjme);
							}
						}
					}
					else
					{
						if(mode == RectangleZoomMode.Vertical ||
							mode == RectangleZoomMode.HorizontalAndVertical ||
							mode == RectangleZoomMode.AboutXYZoomOrigin ||
							mode == RectangleZoomMode.AboutXAxisZoomOrigin ||
							mode == RectangleZoomMode.AboutYAxisZoomOrigin)
						{
							// zoom y
							double CoordMin = double.NaN, CoordMax = double.NaN;
							string signalSeriesName = null;
							int segmentIndex = 0;

							// If xeggv is null, CoordMin and CoordMax stay NaN and no leading axis
							// is zoomed.
							var maxMinAffectingAxisY = xmiga.xeggv;
							if(maxMinAffectingAxisY != null)
							{
								segmentIndex = maxMinAffectingAxisY.m_iSegmentIndex;

								// zoom with its current max and min
								CoordMin = maxMinAffectingAxisY.m_dMinimum;
								CoordMax = maxMinAffectingAxisY.m_dMaximum;
								
								bool minusPlusY2 = ((zoomOutY && !maxMinAffectingAxisY.m_bReversed) || (zoomInY && maxMinAffectingAxisY.m_bReversed));
								bool plusMinusY2 = ((zoomInY && !maxMinAffectingAxisY.m_bReversed) || (zoomOutY && maxMinAffectingAxisY.m_bReversed));

								if(maxMinAffectingAxisY.m_bReversed)
								{
									if(!minusPlusY2) maxMinAffectingAxisY.CoordToValue(Math.Min(zoomSYCoord, zoomEYCoord), out CoordMin, false);
									if(!plusMinusY2) maxMinAffectingAxisY.CoordToValue(Math.Max(zoomSYCoord, zoomEYCoord), out CoordMax, false);
								}
								else
								{
									if(!minusPlusY2) maxMinAffectingAxisY.CoordToValue(Math.Max(zoomSYCoord, zoomEYCoord), out CoordMin, false);
									if(!plusMinusY2) maxMinAffectingAxisY.CoordToValue(Math.Min(zoomSYCoord, zoomEYCoord), out CoordMax, false);
								}

								// gives the maximum and minimum logical restrictions for value
								if(CoordMax < CoordMin)
								{
									double Swap = CoordMax;
									CoordMax = CoordMin;
									CoordMin = Swap;
								}

								// The units title text is the key used to link axes.
								if(m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes)
								{
									// affect also axises with the same units
									signalSeriesName = maxMinAffectingAxisY.m_units.m_strTitleText;
								}

								maxMinAffectingAxisY.xmjmd = CoordMin;
								maxMinAffectingAxisY.xmjme = CoordMax;

								bYChanged = true;
							}

							// When units linking is on, axes whose units title matches get exactly
							// the leading axis's range. All other zoom-enabled axes, including
							// every one in HorizontalAndVertical mode without linking, go through
							// bkixy.
							if((m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes) || (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical))
							{
								#region ZoomWithLinkedUnits
								foreach(var axisY in m_listYAxes ?? Array.Empty<AxisY>())
								{
									// dont zoom oneself twice
									if(maxMinAffectingAxisY != axisY)
									{
										if(axisY.m_bZoomingEnabled)
										{
											// If linked, axes with the same units get the same range.
											if(m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes && axisY.m_units.m_strTitleText == signalSeriesName)
											{
												bYChanged = true;

												axisY.xmjmd = CoordMin;
												axisY.xmjme = CoordMax;
											}
											else
											{
												bkixy(runtimeLayoutYAxes, zoomInY, zoomOutY, zoomSYCoord, zoomEYCoord, segmentIndex, axisY);
											}
										}
									}
								}
								#endregion
							}
							else
							{
								#region ZoomWithoutLinkedUnits
								foreach(var axisY in m_listYAxes ?? Array.Empty<AxisY>())
								{
									// dont zoom oneself twice
									if(maxMinAffectingAxisY != axisY)
									{
										// Here bkixy runs for each other axis whether or not its
										// zooming is enabled.
										bkixy(runtimeLayoutYAxes, zoomInY, zoomOutY, zoomSYCoord, zoomEYCoord, segmentIndex, axisY);
									}
								}
								#endregion
							}
						}
					}
					#endregion

					if(bXChanged || bYChanged)
					{
						// cslqa before the ranges are applied is paired with cslqb(true) after
						// them.
						xmhzi.cslqa();

						bkiyl(m_listXAxes, m_listYAxes, true, false);

						if (!xmigf)
						{
							if(bXChanged && bYChanged)
							{
								// The lists are copied before being passed on, and only the
								// dimensions that changed are passed.
								bkixz(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
							}
							else if(bXChanged && !bYChanged)
							{
								bkixz(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, null);
							}
							else if(!bXChanged && bYChanged)
							{
								bkixz(null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
							}

							//////////
							// update the window
							mtqmq(false);
							qnhma();
							//////////

							if(m_autoLabelLocator != null) m_autoLabelLocator.gwrtw();

							bkiym();
						}

						// Runs even when xmigf stopped the ranges from being applied, so it stays
						// paired with cslqa.
						xmhzi.cslqb(true);
					}
				}
				else
				{
					#region aspect ratio force [AspectRatio.Automatic disabled]
					
					// if trying to force aspect ratios then only one X axis and one Y axis can be zoomed
					// => apply this correction zoom to the two affecting axes and then reset all other axes
					// to be exactly as they are before this zooming

					double val1, val2, CoordSMax, CoordSMin;

					// Both indices must be valid for their lists, or indexing throws before any
					// range changes.
					AxisX affectingX = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
					AxisY affectingY = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

					#region Zoom on specified X
					if(affectingX.m_bZoomingEnabled)
					{
						// val2 is the value at the start X and val1 the value at the end X.
						affectingX.fpfky(zoomSXCoord, out val2, false);
						affectingX.fpfky(zoomEXCoord, out val1, false);

						if(val2 < val1)
						{
							affectingX.xmjmd = val2;
							affectingX.xmjme = val1;
						}
						else
						{
							affectingX.xmjmd = val1;
							affectingX.xmjme = val2;
						}

						// The values set here are the final ones. About the origin, the range runs
						// from the start value to its mirror across m_dZoomOrigin, e.g. origin 50
						// and start 30 give 30..70.
						if(m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							affectingX.xmjmd = val2;
							affectingX.xmjme = affectingX.m_dZoomOrigin + (affectingX.m_dZoomOrigin - val2);
						}
						else
						{
							affectingX.xmjmd = Math.Min(val1, val2);
							affectingX.xmjme = Math.Max(val1, val2);
						}
					}
					else
					{
						affectingX.xmjmd = affectingX.m_dMinimum;
						affectingX.xmjme = affectingX.m_dMaximum;
					}
					#endregion

					#region Zoom on specified Y
					if(affectingY.m_bZoomingEnabled)
					{
						// CoordSMin is the value at the start Y and CoordSMax the value at the end
						// Y, whichever is larger.
						affectingY.kwhvm(zoomSYCoord, out CoordSMin);
						affectingY.kwhvm(zoomEYCoord, out CoordSMax);

						if(CoordSMin < CoordSMax)
						{
							affectingY.xmjmd = CoordSMin;
							affectingY.xmjme = CoordSMax;
						}
						else
						{
							affectingY.xmjmd = CoordSMax;
							affectingY.xmjme = CoordSMin;
						}

						// The same origin mirroring as on X, based on the value at the start Y.
						if(m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
						{
							affectingY.xmjmd = CoordSMin;
							affectingY.xmjme = affectingY.m_dZoomOrigin + (affectingY.m_dZoomOrigin - CoordSMin);
						}
						else
						{
							affectingY.xmjmd = Math.Min(CoordSMin, CoordSMax);
							affectingY.xmjme = Math.Max(CoordSMin, CoordSMax);
						}
					}
					else
					{
						affectingY.xmjmd = affectingY.m_dMinimum;
						affectingY.xmjme = affectingY.m_dMaximum;
					}
					#endregion

					#region Not Affecting X
					// The other zoom-enabled axes get their current range back, so the equality
					// check in bkiya skips them.
					foreach(var axisX in m_listXAxes ?? Array.Empty<AxisX>())
					{
						if(affectingX != axisX)
						{
							if(axisX.m_bZoomingEnabled)
							{
								axisX.xmjmd = axisX.m_dMinimum;
								axisX.xmjme = axisX.m_dMaximum;
							}
						}
					}
					#endregion // axisX

					#region Not Affecting Y
					foreach(var axisY in m_listYAxes ?? Array.Empty<AxisY>())
					{
						if(affectingY != axisY)
						{
							if(axisY.m_bZoomingEnabled)
							{
								axisY.xmjmd = axisY.m_dMinimum;
								axisY.xmjme = axisY.m_dMaximum;
							}
						}
					}
					#endregion // axisY

					xmhzi.cslqa();

					bkiyl(m_listXAxes, m_listYAxes, true, false);

					if (!xmigf)
					{
						bkixz(m_listXAxes, m_listYAxes);

						//////////
						// update the window
						mtqmq(false);
						qnhma();
						//////////

						if(m_autoLabelLocator != null) m_autoLabelLocator.gwrtw();

						bkiym();
					}

					xmhzi.cslqb(true);
					#endregion
				}
			}
			#endregion
		}

		#region zoomRectangle

		/// <summary>
		/// In Stacked layout the axis keeps its current range. Otherwise only an axis in segment
		/// m_iSegmentIndex takes the rectangle, using the same in/out flag rules as the Layered
		/// branch, and any other axis keeps its current range.
		/// </summary>
		private static void bkixy(YAxesLayout layoutYAxes, bool zoomInY, bool zoomOutY, int zoomSYCoord, int zoomEYCoord, int m_iSegmentIndex, AxisY axisY)
		{
			if(layoutYAxes == YAxesLayout.Stacked)
			{
				// simple
				axisY.xmjmd = axisY.m_dMinimum;
				axisY.xmjme = axisY.m_dMaximum;

				return;
			}

			// y axes are in Layered mode
			if(axisY.m_iSegmentIndex != m_iSegmentIndex)
			{
				// only the mouse down affecting axisY is stretched, others are just reverted back
				axisY.xmjmd = axisY.m_dMinimum;
				axisY.xmjme = axisY.m_dMaximum;

				return;
			}
				
			double CoordMin = axisY.m_dMinimum;
			double CoordMax = axisY.m_dMaximum;

			bool minusPlusY = ((zoomOutY && !axisY.m_bReversed) || (zoomInY && axisY.m_bReversed));
			bool plusMinusY = ((zoomInY && !axisY.m_bReversed) || (zoomOutY && axisY.m_bReversed));

			if(axisY.m_bReversed)
			{
				if(!minusPlusY) axisY.CoordToValue(Math.Min(zoomSYCoord, zoomEYCoord), out CoordMin, false);
				if(!plusMinusY) axisY.CoordToValue(Math.Max(zoomSYCoord, zoomEYCoord), out CoordMax, false);
			}
			else
			{
				if(!minusPlusY) axisY.CoordToValue(Math.Max(zoomSYCoord, zoomEYCoord), out CoordMin, false);
				if(!plusMinusY) axisY.CoordToValue(Math.Min(zoomSYCoord, zoomEYCoord), out CoordMax, false);
			}

			// The ends are swapped so the candidate is ascending before it is stored.
			if(CoordMax < CoordMin)
			{
				double CoordSwap = CoordMax;
				CoordMax = CoordMin;
				CoordMin = CoordSwap;
			}
			axisY.xmjmd = CoordMin;
			axisY.xmjme = CoordMax;
		}

		#endregion

		#region zoomX / zoomY First

		/// <summary>
		/// Either list may be null; each axis in the non-null lists is passed to bkiya.
		/// </summary>
		private void bkixz(System.Collections.Generic.IList<AxisX> axesX, System.Collections.Generic.IList<AxisY> axesY)
		{
			if(axesX != null)
			{
				foreach(var cAxisX in axesX)
				{
					bkiya(cAxisX);
				}
			}
			if(axesY != null)
			{
				foreach(var cAxisY in axesY ?? Array.Empty<AxisY>())
				{
					bkiya(cAxisY);
				}
			}
		}

		/// <summary>
		/// Skips axes with zooming disabled and axes whose candidate equals their current range.
		/// Otherwise it frees the axis draw data, runs bkizb for a Y axis or bkizc for an X axis,
		/// and marks the map with xmjdu when it uses this axis as xmikz or xmila. SetRange applies
		/// the candidate last of all.
		/// </summary>
		private void bkiya(AxisXYBase ax_pRangeParentData)
		{
			if(ax_pRangeParentData.m_bZoomingEnabled)
			{
				if(ax_pRangeParentData.m_dMinimum == ax_pRangeParentData.xmjmd && ax_pRangeParentData.m_dMaximum == ax_pRangeParentData.xmjme) return;
				
				// free axis draw data
				ax_pRangeParentData.FreeDrawData();

				if(ax_pRangeParentData is AxisY axisY)
				{
					bkizb(axisY);
				}
				else if(ax_pRangeParentData is AxisX axisX)
				{
					bkizc(axisX, false);
				}

				// if it is a map => worldMap needs to be changed.
				if(m_map != null)
				{
					if(m_map.xmikz == ax_pRangeParentData || m_map.xmila == ax_pRangeParentData)
					{
						m_map.xmjdu = true;
					}
				}

				ax_pRangeParentData.SetRange(ax_pRangeParentData.xmjmd, ax_pRangeParentData.xmjme);
			}
		}

		#endregion

		#endregion

		#endregion

		#endregion
	}

	#endregion
}
