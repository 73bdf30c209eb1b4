/*
 * Draws the X axes of the XY view and the vertical line series cursors, including the points and
 * lines that cursors place on tracked series. DrawXAxes walks the pooled axes in rdxrm, draws each
 * through DrawXAxis under clip rectangles set on rdxsi, and flushes the batched text. Sweeping
 * axes are split into a left piece and a right piece around a gap; normal axes are drawn whole or
 * one scale-break section at a time. Custom label items collected on the way are kept in
 * m_viewXY.m_mapActiveDrawLineGroups. DrawLineSeriesCursors draws the cursors bound to one X axis,
 * solves where each one meets the visible series, and stores the resulting point rectangles on the
 * cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.SeriesXY;


namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// Draws every pooled X axis and restores the clip rectangle of rdxsi on exit. Unit texts
		/// from all axes are collected into one list and drawn once, after the loop.
		/// </summary>
		private void DrawXAxes()
		{
			// These three layout flags are fixed for every DrawXAxis call below.
			bool XAxisLayout_bTitleAndZoomingBarSwapped = true;
			bool XAxisLayout_bZoomingBarDrawn = false;
			bool XAxisLayout_bUnitsDrawn = true;

			// Cleared on each pass, so the label groups held afterwards come only from this draw.
			this.m_viewXY.m_mapActiveDrawLineGroups.Clear();

			List<BatchTextDrawItem> listDrawItemsXAxesAnim = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> listDrawItemsUnitsAnim = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> listDrawItemsLabelsAnim = new List<BatchTextDrawItem>();

			// Saved here so the clip can be restored after the per-axis clipping changes.
			RectangleRD oldGraphicsSavedClipRect = this.rdxsi.GetClipRectangle();

			// rdxru is the loop bound; rdxrm and rdxrv are read with the same index, so both must
			// hold at least rdxru entries.
			for (int iPoolAxisIndex = 0; iPoolAxisIndex < this.rdxru; iPoolAxisIndex++)
			{
				AxisX axis = this.rdxrm[iPoolAxisIndex];

				float fPos = this.rdxrv[iPoolAxisIndex];
				// Emptied for each axis, so only this axis's label items are appended to
				// m_mapActiveDrawLineGroups.
				listDrawItemsLabelsAnim.Clear();

				if (axis != null)
				{
					axis.UpdateOwnerChartCalculatedDrawValues(this.m_viewXY);
				}

				bool bEnableMinorTicks = axis.AreMinorIntervalsViable(this.m_viewXY);

				//------------ Axis is of sweeping type ------------
				if (axis.m_enumScrollMode == XAxisScrollMode.Sweeping)
				{
					// Phase 1 draws the axis in one piece. Phase 2 is used once the scroll
					// position comes within the sweeping gap of the maximum. Example: min 0, max
					// 100, gap 10% gives a range of 100 and a gap of 10 units, so a scroll
					// position of 95 is above 90 and selects phase 2.
					int iSweepingPhase = 1;

					double dAutoRange = axis.m_dMaximum - axis.m_dMinimum;
					double dSweepingGapInUnits = axis.m_dSweepingGapPercents * dAutoRange / 100.0;

					if (axis.m_dScrollPos > axis.m_dMaximum - dSweepingGapInUnits)
					{
						iSweepingPhase = 2;
					}

					if (iSweepingPhase == 1)
					{
						// Phase 1 clips to rdxsm and draws over the axis's own minimum to maximum.
						this.rdxsi.SetClipRectangle(this.rdxsm);

						List<BatchTextDrawItem> listDrawItemsXAxesAnim1 = new List<BatchTextDrawItem>();
						this.DrawXAxis(axis, 0, iSweepingPhase, fPos, m_viewXY.m_rgAxisArea.Height, 0, axis.m_dMinimum, axis.m_dMaximum, XAxisLayout_bUnitsDrawn, bEnableMinorTicks, true, XAxisLayout_bZoomingBarDrawn, XAxisLayout_bTitleAndZoomingBarSwapped, ref listDrawItemsXAxesAnim1, ref listDrawItemsUnitsAnim, ref listDrawItemsLabelsAnim, null);
						if (listDrawItemsXAxesAnim1.Count > 0)
						{
							this.rdxsi.DrawBatchText(listDrawItemsXAxesAnim1);
						}

						//store the animated custom labels [row index, etc.]
						if (0 < listDrawItemsLabelsAnim.Count)
						{
							// Label items are appended rather than replaced, so the groups from
							// every axis accumulate during this pass.
							m_viewXY.m_mapActiveDrawLineGroups.AddRange(listDrawItemsLabelsAnim);
						}

						ExtensionsClass.ClearItems(listDrawItemsXAxesAnim1);
					}
					else
					{
						// Axis value at the start of the gap. With scroll 95, range 100 and gap 10
						// this gives 95 - 100 + 10 = 5.
						double dMaxInVisibleRange = axis.m_dScrollPos - dAutoRange + dSweepingGapInUnits;
						// The gap as a fraction of the width between the margins. Example: width
						// 1000 with margins of 50 and 50 leaves 900 px, and 10% of that is 90 px.
						int iSweepingGapInPixels = MathRoutines.RoundToInt((this.rdxkc - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100.0);
						RectangleRD rectXAxisArea = this.m_viewXY.m_rgAxisArea;
						// In a reversed axis the piece runs from the left of the axis area up to
						// the gap start. Otherwise it runs from the gap start to the right edge
						// inside the margin.
						if (axis.m_bReversed == true)
						{
							axis.m_viewSweepingAbsRectOnLeftSide.X = rectXAxisArea.X - 1;
							axis.m_viewSweepingAbsRectOnLeftSide.Width = MathRoutines.RoundToInt(axis.CalcAbsPixelLocationOfAxisValue(dMaxInVisibleRange, false, null) - this.m_viewXY.m_iMarginLeft);
						}
						else
						{
							axis.m_viewSweepingAbsRectOnLeftSide.X = MathRoutines.RoundToInt(axis.CalcAbsPixelLocationOfAxisValue(dMaxInVisibleRange, false, null));
							axis.m_viewSweepingAbsRectOnLeftSide.Width = this.rdxkc - this.m_viewXY.m_iMarginRight - axis.m_viewSweepingAbsRectOnLeftSide.X + 1;
						}

						//Draw the main screen chunk..
						if (axis.m_viewSweepingAbsRectOnLeftSide.Width > 0)
						{
							// The piece spans the full rdxkb height so that text above or below
							// the plot is not clipped vertically.
							axis.m_viewSweepingAbsRectOnLeftSide.Y = 0;
							axis.m_viewSweepingAbsRectOnLeftSide.Height = this.rdxkb;
							List<BatchTextDrawItem> listDrawItemsXAxesAnim2 = new List<BatchTextDrawItem>();

							this.rdxsi.SetClipRectangle(axis.m_viewSweepingAbsRectOnLeftSide);
							// Same value range as phase 1. The clip rectangle alone limits the
							// drawing to the piece left of or right of the gap.
							DrawXAxis(axis, 0, iSweepingPhase, fPos, m_viewXY.m_rgAxisArea.Height, 0, axis.m_dMinimum, axis.m_dMaximum, XAxisLayout_bUnitsDrawn, bEnableMinorTicks, true, XAxisLayout_bZoomingBarDrawn, XAxisLayout_bTitleAndZoomingBarSwapped, ref listDrawItemsXAxesAnim2, ref listDrawItemsUnitsAnim, ref listDrawItemsXAxesAnim, null);
							if (listDrawItemsXAxesAnim2.Count > 0)
							{
								//Save clip..
								int iClipAxisLayoutAreaWidth = (int)axis.m_viewSweepingAbsRectOnLeftSide.Width;
								int iClipAxisLayoutAreaX = (int)axis.m_viewSweepingAbsRectOnLeftSide.X;

								if (axis.m_bReversed == true)
								{
									//Do full layout..
									axis.m_viewSweepingAbsRectOnLeftSide.Width = this.m_viewXY.m_iMarginLeft + iClipAxisLayoutAreaWidth;
									// For a reversed axis the clip is widened to start at x 0 and
									// include the left margin.
									axis.m_viewSweepingAbsRectOnLeftSide.X = 0;
								}
								else
								{
									//Do full layout..
									axis.m_viewSweepingAbsRectOnLeftSide.Width = this.rdxkc - iClipAxisLayoutAreaX;
								}

								//Set clip...
								this.rdxsi.SetClipRectangle(axis.m_viewSweepingAbsRectOnLeftSide);
								// The texts are drawn under the widened clip. The piece rectangle
								// is then put back, so the stored value stays the narrow piece.
								this.rdxsi.DrawBatchText(listDrawItemsXAxesAnim2);

								axis.m_viewSweepingAbsRectOnLeftSide.X = (float)iClipAxisLayoutAreaX;
								axis.m_viewSweepingAbsRectOnLeftSide.Width = (float)iClipAxisLayoutAreaWidth;

							}
							// The clip is set to RectangleRD.Empty before the list is cleared and
							// the next piece is drawn.
							this.rdxsi.SetClipRectangle(RectangleRD.Empty);
							ExtensionsClass.ClearItems(listDrawItemsXAxesAnim2);
						}

						//Draw the rest..
						bool bOverlappingRun = false;
						if (axis.m_bReversed == true)
						{
							// This is the pixel of the value one full range behind the scroll
							// position. If that pixel minus the gap falls past the left edge of
							// the axis area, the piece is limited to the area width minus the gap
							// and flagged as overlapping.
							int iPos1 = MathRoutines.RoundToInt(axis.CalcAbsPixelLocationOfAxisValue(axis.m_dScrollPos - dAutoRange, false, null));
							axis.m_viewSweepingAbsRectOnRightSide.X = iPos1;
							if (iPos1 - iSweepingGapInPixels < rectXAxisArea.Left)
							{
								axis.m_viewSweepingAbsRectOnRightSide.Width = rectXAxisArea.Right - rectXAxisArea.Left - iSweepingGapInPixels;
								bOverlappingRun = true;
							}
							else
							{
								axis.m_viewSweepingAbsRectOnRightSide.Width = rectXAxisArea.Right - iPos1;
							}
						}
						else
						{
							// In the non-reversed case the overlap test adds the gap to the pixel
							// and compares the sum with the right edge inside the margin. When
							// there is no overlap, the piece runs from just left of the axis area
							// up to that pixel.
							int iAbsLocFixed = MathRoutines.RoundToInt(axis.CalcAbsPixelLocationOfAxisValue(axis.m_dScrollPos - dAutoRange, false, null));
							int iPos22 = iSweepingGapInPixels + iAbsLocFixed;
							if (iPos22 > this.rdxkc - m_viewXY.m_iMarginRight)
							{
								axis.m_viewSweepingAbsRectOnRightSide.Width = this.rdxkc - iSweepingGapInPixels - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight;
								bOverlappingRun = true;
							}
							else
							{
								axis.m_viewSweepingAbsRectOnRightSide.X = rectXAxisArea.X - 1;
								axis.m_viewSweepingAbsRectOnRightSide.Width = iAbsLocFixed - axis.m_viewSweepingAbsRectOnRightSide.X;
							}
						}

						//Draw the right side piece..
						if (axis.m_viewSweepingAbsRectOnRightSide.Width > 0)
						{
							// The right piece is drawn over the range shifted up by one full
							// range. Example: min 0 and max 100 become 100 to 200, which gives the
							// labels of the next sweep.
							List<BatchTextDrawItem> listDrawItemsXAxesAnim2 = new List<BatchTextDrawItem>();

							axis.m_viewSweepingAbsRectOnRightSide.Y = 0;
							axis.m_viewSweepingAbsRectOnRightSide.Height = this.rdxkb;
							this.rdxsi.SetClipRectangle(axis.m_viewSweepingAbsRectOnRightSide);

							DrawXAxis(
								axis, 1, iSweepingPhase,
								fPos, m_viewXY.m_rgAxisArea.Height,
								0,
								axis.m_dMinimum + dAutoRange, axis.m_dMaximum + dAutoRange,
								XAxisLayout_bUnitsDrawn, bEnableMinorTicks, true, XAxisLayout_bZoomingBarDrawn, XAxisLayout_bTitleAndZoomingBarSwapped,
								ref listDrawItemsXAxesAnim2, ref listDrawItemsUnitsAnim, ref listDrawItemsLabelsAnim, null
								);

							// When the run does not overlap, the clip is widened into the margin
							// for text in the same way as the left piece. An overlapping run keeps
							// its narrower clip.
							if (listDrawItemsXAxesAnim2.Count > 0)
							{
								//Save clip..
								int iClipAxisLayoutAreaWidth = (int)axis.m_viewSweepingAbsRectOnRightSide.Width;
								int iClipAxisLayoutAreaX = (int)axis.m_viewSweepingAbsRectOnRightSide.X;

								if (axis.m_bReversed == true)
								{
									if (bOverlappingRun == false)
									{
										//Do full layout..
										axis.m_viewSweepingAbsRectOnRightSide.Width = this.rdxkc - iClipAxisLayoutAreaX;
									}

								}
								else
								{
									//Clip only up to this X position
									if (bOverlappingRun == false)
									{
										//Do full layout..
										axis.m_viewSweepingAbsRectOnRightSide.X = 0;
										axis.m_viewSweepingAbsRectOnRightSide.Width = this.m_viewXY.m_iMarginLeft + iClipAxisLayoutAreaWidth;
									}
								}

								//Set clip...
								this.rdxsi.SetClipRectangle(axis.m_viewSweepingAbsRectOnRightSide);
								this.rdxsi.DrawBatchText(listDrawItemsXAxesAnim2);
								// The narrow piece rectangle is restored after drawing, so
								// m_viewSweepingAbsRectOnRightSide keeps the piece bounds.
								axis.m_viewSweepingAbsRectOnRightSide.X = (float)iClipAxisLayoutAreaX;
								axis.m_viewSweepingAbsRectOnRightSide.Width = iClipAxisLayoutAreaWidth;
							}
							this.rdxsi.SetClipRectangle(RectangleRD.Empty);
							ExtensionsClass.ClearItems(listDrawItemsXAxesAnim2);
						}
					}
				}
				//------------ Axis is of normal type (not Sweeping) ------------
				else
				{
					// Non-sweeping axes store the whole graph area as their left-side piece.
					axis.m_viewSweepingAbsRectOnLeftSide = this.m_viewXY.m_rgGraphArea;
					List<BatchTextDrawItem> listDrawItemsXAxesAnim1 = new List<BatchTextDrawItem>();

					this.rdxsi.SetClipRectangle(RectangleRD.Empty);

					//Draw Broken axis..
					if (axis.scaleBreaks.m_listSections != null && 0 < axis.scaleBreaks.m_listSections.Count)
					{
						// Each scale-break section is drawn as its own range, and the same item
						// lists are shared across sections. m_iBreaks is set to the section index
						// before each call.
						for (int Ii = 0; Ii < axis.scaleBreaks.m_listSections.Count; Ii++)
						{
							AxisSection axisSection = axis.scaleBreaks.m_listSections[Ii];
							axis.m_iBreaks = Ii;
							DrawXAxis(
								axis, 0, 1,
								fPos, m_viewXY.m_rgAxisArea.Height,
								0,
								axisSection.m_dMin, axisSection.m_dMax,
								XAxisLayout_bUnitsDrawn, bEnableMinorTicks, true, XAxisLayout_bZoomingBarDrawn, XAxisLayout_bTitleAndZoomingBarSwapped,
								ref listDrawItemsXAxesAnim1, ref listDrawItemsUnitsAnim, ref listDrawItemsLabelsAnim,
								axisSection
								);
						}

						//Get broken axes decimals..
						float brdecstart = 0f;
						float brdecend = 0f;
						ScaleBreak firstBreak = null;
						ScaleBreak lastBreak = null;
						// Returns the first and last scale break of the zoomed range, together
						// with offsets. Only firstBreak is used here.
						axis.GetZoomedBrokenAxisOffset(ref firstBreak, ref lastBreak, ref brdecstart, ref brdecend);

						//And draw them, but only if they contain axis items, such as tick marks, (level markers, custom ticks) and custom labels..
						if (firstBreak != null && firstBreak.m_style != EnumMajorTicksStyle.None)
						{
							// The break marker is drawn only when the first break has a major tick
							// style other than None.
							this.DrawScaleBreak(axis, null, firstBreak);
						}
					}
					else
					{
						DrawXAxis(
							axis, 0, 1,
							fPos, m_viewXY.m_rgAxisArea.Height,
							0,
							axis.m_dMinimum, axis.m_dMaximum,
							XAxisLayout_bUnitsDrawn, bEnableMinorTicks, true, XAxisLayout_bZoomingBarDrawn, XAxisLayout_bTitleAndZoomingBarSwapped,
							ref listDrawItemsXAxesAnim1, ref listDrawItemsUnitsAnim, ref listDrawItemsLabelsAnim,
							null);
					}

					// Axis texts gathered for all sections are drawn in one batch after the
					// sections are done.
					this.rdxsi.SetClipRectangle(RectangleRD.Empty);
					if (listDrawItemsXAxesAnim1.Count > 0)
					{
						this.rdxsi.DrawBatchText(listDrawItemsXAxesAnim1);
					}

					//store the animated custom labels [row index, etc.]
					if (0 < listDrawItemsLabelsAnim.Count)
					{
						m_viewXY.m_mapActiveDrawLineGroups.AddRange(listDrawItemsLabelsAnim);
					}

					ExtensionsClass.ClearItems(listDrawItemsXAxesAnim1);
				}

				//Restore y-old values for nicer UI.
				if (this.rdxrw)
				{
					// When rdxrw is set, alignments and label positions are written back from the
					// lists at this axis's pool index. Title, units and tick lists are skipped
					// when empty. rdxro and rdxrr are indexed unconditionally, so they need an
					// entry for each axis.
					if (this.rdxrp.Count != 0 && axis.m_title != null)
						axis.m_title.m_enumVertAlign = this.rdxrp[iPoolAxisIndex];

					if (this.rdxrq.Count != 0 && axis.m_units != null)
						axis.m_units.m_enumVertAlign = this.rdxrq[iPoolAxisIndex];

					axis.m_enumLabelsPos = this.rdxro[iPoolAxisIndex];
					axis.m_enumAlignment = this.rdxrr[iPoolAxisIndex];

					if (this.rdxrs.Count != 0 && axis.m_majorTickStyle != null)
						axis.m_majorTickStyle.m_enumAlignment = this.rdxrs[iPoolAxisIndex];

					if (this.rdxrt.Count != 0 && axis.m_minorTickStyle != null)
						axis.m_minorTickStyle.m_enumAlignment = this.rdxrt[iPoolAxisIndex];

				}

				// Per-axis draw data is released after each axis.
				axis.FreeDrawData();
			}

			// Units from all axes are drawn together under the rdxsm clip. After that the clip
			// saved on entry is restored.
			this.rdxsi.SetClipRectangle(this.rdxsm);
			if (listDrawItemsUnitsAnim.Count > 0)
			{
				this.rdxsi.DrawBatchText(listDrawItemsUnitsAnim);
			}

			ExtensionsClass.ClearItems(listDrawItemsUnitsAnim);

			//Recover..
			this.rdxsi.SetClipRectangle(oldGraphicsSavedClipRect);
		}

		/// <summary>
		/// Draws the cursors whose m_bBehind equals bBehind and that are assigned to xAxis, using
		/// dAxisMin and dAxisMax as the pixel mapping range. iCoord is used only for the
		/// scale-break hit test. Cursors are visited from the last to the first, so index 0 is
		/// drawn last.
		/// </summary>
		private void DrawLineSeriesCursors(AxisX xAxis, double dAxisMin, double dAxisMax, bool bBehind, int iCoord)
		{
			// A null cursor list counts as zero cursors, and the method returns at once.
			int iCursorCount = (this.m_viewXY.m_listCursors != null) ? this.m_viewXY.m_listCursors.Count : 0;
			if (iCursorCount < 1)
			{
				return;
			}
			for (int iCursorIndex = iCursorCount - 1; iCursorIndex >= 0; iCursorIndex--)
			{
				LineSeriesCursor lineSeriesCursor = this.m_viewXY.m_listCursors[iCursorIndex];
				if (lineSeriesCursor.m_bBehind == bBehind)
				{
					if (lineSeriesCursor != null)
					{
						lineSeriesCursor.UpdateOwnerChartCalculatedDrawValues(this.m_viewXY);
					}
					// The assigned axis is resolved from m_iAssignXAxisIndex only when no axis is
					// set and the index is within the X axis list. An index out of range leaves
					// the axis unset.
					if (lineSeriesCursor.m_assignedXAxis == null && lineSeriesCursor.m_iAssignXAxisIndex >= 0)
					{
						if (lineSeriesCursor.m_iAssignXAxisIndex < ((this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes.Count : 0))
						{
							lineSeriesCursor.m_assignedXAxis = this.m_viewXY.m_listXAxes[lineSeriesCursor.m_iAssignXAxisIndex];
						}
					}
					// A new list per cursor. It collects the pixel points where this cursor meets
					// the tracked series.
					List<PointInt> listTrackPoints = new List<PointInt>();
					if (lineSeriesCursor.Visible && lineSeriesCursor.m_assignedXAxis == xAxis)
					{
						float fCursorCoord = 0f;
						float fCursorLineCoord = 0f;
						if (lineSeriesCursor.m_bUseAssignedXAxis)
						{
							fCursorLineCoord = lineSeriesCursor.m_assignedXAxis.CalcAbsPixelLocationOfAxisValue(lineSeriesCursor.m_dXValue, dAxisMin, dAxisMax);
						}
						else
						{
							fCursorLineCoord = xAxis.CalcAbsPixelLocationOfAxisValue(lineSeriesCursor.m_dXValue, dAxisMin, dAxisMax);
						}
						fCursorCoord = fCursorLineCoord;
						// A NaN pixel means the X value did not map to a pixel. If iCoord lies in
						// a scale break, the cursor moves to the nearer edge of the break.
						// Example: break 10 to 20 with X 12 gives distances 2 and 8, so it snaps
						// to 10.
						if (ChartTools.IsNan(fCursorLineCoord))
						{
							if (lineSeriesCursor.m_assignedXAxis.IsCoordHitInScaleBreak(iCoord))
							{
								ScaleBreak scaleBreak = lineSeriesCursor.m_assignedXAxis.DoesCoordHitScaleBreak(lineSeriesCursor.m_dXValue);
								if (scaleBreak != null)
								{
									if (Math.Abs(scaleBreak.m_dBegin - lineSeriesCursor.m_dXValue) < Math.Abs(scaleBreak.m_dEnd - lineSeriesCursor.m_dXValue))
									{
										fCursorLineCoord = lineSeriesCursor.m_assignedXAxis.CalcAbsPixelLocationOfAxisValue(scaleBreak.m_dBegin, false, null);
									}
									else
									{
										fCursorLineCoord = lineSeriesCursor.m_assignedXAxis.CalcAbsPixelLocationOfAxisValue(scaleBreak.m_dEnd, false, null);
									}
								}
							}
						}
						if (!ChartTools.IsNan(fCursorLineCoord))
						{
							// Series tracking runs only for the two tracking styles or when
							// snapping to points is on. Plain cursors skip straight to drawing the
							// line.
							if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking || lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking || lineSeriesCursor.m_bSnapToPoints)
							{
								IList<PointLineSeriesBase> allLineSeries = this.m_viewXY.GetAllLineSeries();
								RectangleRD clipRectangle = this.rdxsi.GetClipRectangle();
								// The clip is narrowed to the axis area while tracking draws. The
								// previous clip is restored at either exit below.
								this.rdxsi.SetClipRectangle(this.m_viewXY.m_rgAxisArea);
								bool bTracked = false;
								double dRangeNorm = 0.0;
								double dCursorXValue = lineSeriesCursor.m_dXValue;
								double dRangeNorm2 = 0.0;
								bool bAnySeriesTracked = false;
								foreach (PointLineSeriesBase lineSeries in allLineSeries)
								{
									if (lineSeries.m_bVisible && lineSeries.m_bEnableCursorTracking && lineSeries.m_assignedXAxis == xAxis)
									{
										// If TrackLineSeries is null, the series is tracked.
										// Otherwise the delegate decides for each series.
										if (lineSeriesCursor.TrackLineSeries?.Invoke(lineSeries as ITrackable) ?? true)
										{
											float fTrackCoord = fCursorLineCoord;
											LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult
											{
												SolveStatus = LineSeriesSolveStatus.NoPointsFound
											};
											// A custom SolveYValue result replaces the built-in
											// solve. When it reports OK, its NearestX becomes the
											// track coordinate.
											LineSeriesCoordinateSolveResult? customSolveResult = lineSeriesCursor.SolveYValue?.Invoke(lineSeries as ITrackable);
											if (customSolveResult != null)
											{
												solveResult = customSolveResult.GetValueOrDefault();
												if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
												{
													fTrackCoord = (float)solveResult.NearestX;
												}
											}
											else if (!(lineSeries is FreeformPointLineSeries))
											{
												// Built-in solving happens only for high-low and
												// progressive single-line series. Freeform series
												// keep the NoPointsFound result and are still passed
												// on to TrackPointLineSeries.
												if (lineSeries is HighLowSeriesBase)
												{
													solveResult = ((ISingleLineSeriesSolveResultReturningSeries)(lineSeries as HighLowSeriesBase)).SolveYCoordAtXCoord(fCursorCoord, false);
												}
												else if (lineSeries is ProgressiveSingleLineSeriesBase)
												{
													solveResult = ((ISingleLineSeriesSolveResultReturningSeries)(lineSeries as ProgressiveSingleLineSeriesBase)).SolveYCoordAtXCoord(fCursorCoord, false);
												}
											}
											// Series whose track coordinate lies outside the axis
											// area are skipped and do not count as tracked.
											if (!this.IsCoordOutsideAxisArea(fTrackCoord))
											{
												bAnySeriesTracked = true;
												DigitalLineSeriesCoordinateSolveResult digitalSolveResult = new DigitalLineSeriesCoordinateSolveResult
												{
													SolveStatus = LineSeriesSolveStatus.NoPointsFound
												};
												this.TrackPointLineSeries(xAxis, dAxisMin, dAxisMax, lineSeriesCursor, listTrackPoints, ref bTracked, ref dRangeNorm, dCursorXValue, ref dRangeNorm2, lineSeries, lineSeries.m_lineStyle.m_stroke, ref fTrackCoord, ref solveResult, ref digitalSolveResult, true);
											}
										}
									}
								}
								// Sample-data, lite and digital line series are pooled and tracked
								// through TrackBlockSeries with the same shared range and tracking
								// state.
								LseriesPool seriesPool = new LseriesPool(this.m_viewXY.m_listSampleDataBlockSeries);
								seriesPool.AddList(this.m_viewXY.m_listLiteLineSeries);
								seriesPool.AddList(this.m_viewXY.m_listDigitalLineSeries);
								foreach (BlockSeriesBase blockSeriesBase in seriesPool)
								{
									this.TrackBlockSeries(xAxis, dAxisMin, dAxisMax, lineSeriesCursor, listTrackPoints, fCursorLineCoord, ref bTracked, ref dRangeNorm, dCursorXValue, ref dRangeNorm2, blockSeriesBase, false);
								}
								foreach (HighLowSeriesBase highLowSeriesBase in this.m_viewXY.GetAllHighLowSeries())
								{
									if (highLowSeriesBase.m_bVisible && highLowSeriesBase.m_bEnableCursorTracking && highLowSeriesBase.m_assignedXAxis == xAxis)
									{
										float fHighLowCoord = fCursorLineCoord;
										ISingleLineSeriesSolveResultReturningSeries solvingSeries = highLowSeriesBase;
										LineSeriesCoordinateSolveResult highLowSolveResult = new LineSeriesCoordinateSolveResult
										{
											SolveStatus = LineSeriesSolveStatus.NoPointsFound
										};
										LineSeriesCoordinateSolveResult? customSolveResult = lineSeriesCursor.SolveYValue?.Invoke(highLowSeriesBase);
										if (customSolveResult != null)
										{
											highLowSolveResult = customSolveResult.GetValueOrDefault();
											if (highLowSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
											{
												fHighLowCoord = (float)highLowSolveResult.NearestX;
											}
										}
										else
										{
											highLowSolveResult = solvingSeries.SolveYCoordAtXCoord(fCursorCoord, false);
										}
										// Only a solve with status OK produces hair lines or
										// points. With snapping, the X moves to the nearest data
										// point. Without snapping, a solve over one point is
										// handled as a single point, which uses the low and high
										// coordinates computed below.
										if (highLowSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
										{
											bool bSinglePoint = false;
											if (lineSeriesCursor.m_bSnapToPoints)
											{
												fHighLowCoord = (float)highLowSolveResult.NearestX;
											}
											else if (highLowSolveResult.PointCount == 1)
											{
												bSinglePoint = true;
											}
											if (!this.IsCoordOutsideAxisArea(fHighLowCoord))
											{
												bAnySeriesTracked = true;
												float fLowCoord = 0f;
												float fHighCoord = 0f;
												highLowSeriesBase.CalcHighLowSeriesAbsPointLocationAndColor(ref fHighLowCoord, highLowSolveResult, bSinglePoint, ref fLowCoord, ref fHighCoord, dAxisMin, dAxisMax);
												// Hair-cross lines are filled rectangles spanning
												// the plot width between the margins. A thick line
												// is centred on its Y by subtracting half the
												// thickness.
												if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking)
												{
													float fLineThickness;
													float fLineY;
													if (lineSeriesCursor.m_bThinHairCross)
													{
														fLineThickness = 1f;
														fLineY = 0f;
													}
													else
													{
														fLineThickness = (float)lineSeriesCursor.m_lineStyle.m_dWidth;
														fLineY = 0f;
													}
													ColorRD colorRD;
													if (lineSeriesCursor.m_bHairCrossColorMixing)
													{
														// With color mixing, the cursor stroke is blended
														// with the series stroke through CalculateGradient
														// at 40.
														colorRD = lineSeriesCursor.m_lineStyle.m_stroke.CalculateGradient(highLowSeriesBase.m_lineStyle.m_stroke, 40.0);
													}
													else
													{
														colorRD = lineSeriesCursor.m_lineStyle.m_stroke;
													}
													// Area series get only a top line, raised by 0.5 px.
													// A single point uses the low coordinate instead.
													if (highLowSeriesBase is AreaSeries)
													{
														if (lineSeriesCursor.m_bThinHairCross)
														{
															fLineY = highLowSolveResult.CoordTop - 0.5f;	// add a small bias in case HighLow areaseries goes on top of AreaSeries..
														}
														else
														{
															fLineY = highLowSolveResult.CoordTop - 0.5f - fLineThickness / 2f;	// add a small bias in case HighLow areaseries goes on top of AreaSeries..
														}
														if (bSinglePoint)
														{
															fLineY = fLowCoord - 0.5f;
														}
														RectangleRD rectangleRD = new RectangleRD((float)this.m_viewXY.m_iMarginLeft, fLineY, (float)(this.rdxkc - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight), fLineThickness);
														this.rdxsi.FillRectangle(rectangleRD, colorRD);
													}
													else
													{
														// Other high-low series get two lines: one at the
														// top or high coordinate, then one at the bottom or
														// low coordinate, reusing the same rectangle with a
														// new Y.
														if (bSinglePoint)
														{
															if (lineSeriesCursor.m_bThinHairCross)
															{
																fLineY = fHighCoord;
															}
															else
															{
																fLineY = fHighCoord - fLineThickness / 2f;
															}
														}
														else if (lineSeriesCursor.m_bThinHairCross)
														{
															fLineY = highLowSolveResult.CoordTop;
														}
														else
														{
															fLineY = highLowSolveResult.CoordTop - fLineThickness / 2f;
														}
														RectangleRD rectangleRD2 = new RectangleRD((float)this.m_viewXY.m_iMarginLeft, fLineY, (float)(this.rdxkc - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight), fLineThickness);
														this.rdxsi.FillRectangle(rectangleRD2, colorRD);
														if (bSinglePoint)
														{
															if (lineSeriesCursor.m_bThinHairCross)
															{
																fLineY = fLowCoord;
															}
															else
															{
																fLineY = fLowCoord - fLineThickness / 2f;
															}
														}
														else if (lineSeriesCursor.m_bThinHairCross)
														{
															fLineY = highLowSolveResult.CoordBottom;
														}
														else
														{
															fLineY = highLowSolveResult.CoordBottom - fLineThickness / 2f;
														}
														rectangleRD2.Y = fLineY;
														this.rdxsi.FillRectangle(rectangleRD2, colorRD);
													}
												}
												else if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
												{
													// A HighLowSeries adds a bottom or low point and
													// then a top or high point. Other high-low series
													// add only the top or high point.
													float fPointY = highLowSolveResult.CoordBottom;
													if (highLowSeriesBase is HighLowSeries)
													{
														if (bSinglePoint)
														{
															fPointY = fLowCoord;
														}
														listTrackPoints.Add(new PointInt((int)fHighLowCoord, (int)fPointY));
													}
													if (bSinglePoint)
													{
														fPointY = fHighCoord;
													}
													else
													{
														fPointY = highLowSolveResult.CoordTop;
													}
													listTrackPoints.Add(new PointInt((int)fHighLowCoord, (int)fPointY));
												}
											}
										}
									}
								}
								// If no series was tracked and the cursor itself lies outside the
								// axis area, the cursor is not drawn. The clip is restored before
								// continue because continue skips the restore that follows.
								if (!bAnySeriesTracked && this.IsCoordOutsideAxisArea(fCursorLineCoord))
								{
									this.rdxsi.SetClipRectangle(clipRectangle);
									continue;
								}
								this.rdxsi.SetClipRectangle(clipRectangle);
							}
							// A full-height cursor spans all of rdxkb. Otherwise it starts at the
							// top margin and spans the axis area height.
							int absRectY = 0;
							int absRectHeight = this.rdxkb;
							if (!lineSeriesCursor.m_bFullHeight)
							{
								absRectY = this.m_viewXY.m_iMarginTop;
								absRectHeight = (int)this.m_viewXY.m_rgAxisArea.Height;
							}
							// The left edge is rounded so the line lands on whole pixels. Example:
							// coordinate 100.3 with width 3 gives 100.3 - 1.5 + 0.5 = 99.3, which
							// rounds to 99, and the line centre becomes 99 + 1.5 = 100.5.
							float fLineLeft = (float)MathRoutines.RoundToInt(fCursorLineCoord - lineSeriesCursor.m_lineStyle.m_dWidth / 2.0 + 0.5);
							lineSeriesCursor.m_absRect = new RectangleRD(fLineLeft, (float)absRectY, (float)lineSeriesCursor.m_lineStyle.m_dWidth, (float)absRectHeight);
							if (lineSeriesCursor.IsHighlighted())
							{
								ColorRD stroke = lineSeriesCursor.m_lineStyle.m_stroke;
								if (lineSeriesCursor.m_mouseHighlight == Highlight.Simple)
								{
									// Simple highlight blends the stroke with white at the
									// stroke's own alpha, using 50. Blink blends it with rdxjh at
									// 50 and increments rdxjz on each draw.
									stroke = lineSeriesCursor.m_lineStyle.m_stroke.CalculateGradient(ColorRD.FromArgb((int)lineSeriesCursor.m_lineStyle.m_stroke.A, ColorRD.White), 50.0);
								}
								else if (lineSeriesCursor.m_mouseHighlight == Highlight.Blink)
								{
									this.rdxjz++;
									stroke = lineSeriesCursor.m_lineStyle.m_stroke.CalculateGradient(this.rdxjh, 50.0);
								}
								// A temporary copy of the cursor line style carries the highlight
								// stroke. It is disposed after drawing, so the cursor's own style
								// is not changed.
								LineStyle lineStyle = new LineStyle(null);
								lineStyle.m_stroke = stroke;
								lineStyle.m_enumAntiAliasing = lineSeriesCursor.m_lineStyle.m_enumAntiAliasing;
								lineStyle.m_strokeDashArray = lineSeriesCursor.m_lineStyle.m_strokeDashArray;
								lineStyle.m_enumPattern = lineSeriesCursor.m_lineStyle.m_enumPattern;
								lineStyle.m_dWidth = lineSeriesCursor.m_lineStyle.m_dWidth;
								lineStyle.m_iPatternScale = lineSeriesCursor.m_lineStyle.m_iPatternScale;
								float fLineX = (float)(lineSeriesCursor.m_absRect.Left + lineSeriesCursor.m_lineStyle.m_dWidth / 2.0);
								PointFloat[] pointsCpuScreen = new PointFloat[]
								{
									new PointFloat(fLineX, lineSeriesCursor.m_absRect.Top),
									new PointFloat(fLineX, lineSeriesCursor.m_absRect.Bottom)
								};
								ILightningScreenPolyline lightningScreenPolyline = this.rdxsi.NewScreenPolyline(pointsCpuScreen, true, lineStyle, false);
								this.rdxsi.DrawScreenPolyline(lightningScreenPolyline, true);
								lineStyle.Dispose();
								if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
								{
									RectangleRD clipRectangle2 = this.rdxsi.GetClipRectangle();
									this.rdxsi.SetClipRectangle(this.m_viewXY.m_rgAxisArea);
									ColorRD fillColorStartNegative = lineSeriesCursor.m_pointStyle.m_fillColorStartNegative;
									ColorRD fillColorEndNegative = lineSeriesCursor.m_pointStyle.m_fillColorEndNegative;
									ColorRD fillOutlineColorStartNegative = lineSeriesCursor.m_pointStyle.m_fillOutlineColorStartNegative;
									ColorRD fillOutlineColorEndNegative = lineSeriesCursor.m_pointStyle.m_fillOutlineColorEndNegative;
									ColorRD border = lineSeriesCursor.m_pointStyle.m_border;
									// While highlighted, track points are drawn with fills
									// lightened toward white and a gray border. The saved values
									// are written back afterwards, so the highlight does not
									// persist in m_pointStyle.
									lineSeriesCursor.m_pointStyle.m_fillColorStartNegative = lineSeriesCursor.m_pointStyle.m_fillColorStartNegative.CalculateGradient(ColorRD.FromArgb((int)lineSeriesCursor.m_pointStyle.m_fillColorStartNegative.A, ColorRD.White), 50.0);
									lineSeriesCursor.m_pointStyle.m_fillColorEndNegative = lineSeriesCursor.m_pointStyle.m_fillColorEndNegative.CalculateGradient(ColorRD.FromArgb((int)lineSeriesCursor.m_pointStyle.m_fillColorEndNegative.A, ColorRD.White), 50.0);
									lineSeriesCursor.m_pointStyle.m_fillOutlineColorStartNegative = lineSeriesCursor.m_pointStyle.m_fillOutlineColorStartNegative.CalculateGradient(ColorRD.FromArgb((int)lineSeriesCursor.m_pointStyle.m_fillOutlineColorStartNegative.A, ColorRD.White), 50.0);
									lineSeriesCursor.m_pointStyle.m_fillOutlineColorEndNegative = lineSeriesCursor.m_pointStyle.m_fillOutlineColorEndNegative.CalculateGradient(ColorRD.FromArgb((int)lineSeriesCursor.m_pointStyle.m_fillOutlineColorEndNegative.A, ColorRD.White), 50.0);
									lineSeriesCursor.m_pointStyle.m_border = ColorRD.Gray;
									foreach (PointInt trackPoint in listTrackPoints)
									{
										this.rdxsi.DrawPointShapeWithScaling(ExtensionsClass.ToRenderingPointStyle(lineSeriesCursor.m_pointStyle), trackPoint.X, trackPoint.Y);
									}
									lineSeriesCursor.m_pointStyle.m_fillColorStartNegative = fillColorStartNegative;
									lineSeriesCursor.m_pointStyle.m_fillColorEndNegative = fillColorEndNegative;
									lineSeriesCursor.m_pointStyle.m_fillOutlineColorStartNegative = fillOutlineColorStartNegative;
									lineSeriesCursor.m_pointStyle.m_fillOutlineColorEndNegative = fillOutlineColorEndNegative;
									lineSeriesCursor.m_pointStyle.m_border = border;
									this.rdxsi.SetClipRectangle(clipRectangle2);
								}
							}
							else
							{
								float fLineX = (float)(lineSeriesCursor.m_absRect.Left + lineSeriesCursor.m_lineStyle.m_dWidth / 2.0);

								PointFloat[] pointsCpuScreen2 = new PointFloat[]
								{
									new PointFloat(fLineX, lineSeriesCursor.m_absRect.Top),
									new PointFloat(fLineX, lineSeriesCursor.m_absRect.Bottom)
								};

								ILightningScreenPolyline lightningScreenPolyline2 = this.rdxsi.NewScreenPolyline(pointsCpuScreen2, true, lineSeriesCursor.m_lineStyle, false);
								this.rdxsi.DrawScreenPolyline(lightningScreenPolyline2, true);
								if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
								{
									RectangleRD clipRectangle3 = this.rdxsi.GetClipRectangle();
									this.rdxsi.SetClipRectangle(this.m_viewXY.m_rgAxisArea);
									foreach (PointInt trackPoint in listTrackPoints)
									{
										this.rdxsi.DrawPointShapeWithScaling(ExtensionsClass.ToRenderingPointStyle(lineSeriesCursor.m_pointStyle), trackPoint.X, trackPoint.Y);
									}
									this.rdxsi.SetClipRectangle(clipRectangle3);
								}
							}
						}
						// Rebuilt on every draw of a visible, assigned cursor: one rectangle per
						// track point, sized to the point plus its border on each side. Example: a
						// 9 by 9 point at (100, 50) with border 1 gives a rectangle at (94.5,
						// 44.5) of size 11 by 11.
						lineSeriesCursor.m_listPointRects.Clear();
						float fBorderWidth = (float)lineSeriesCursor.m_pointStyle.m_dBorderWidth;
						foreach (PointInt trackPoint in listTrackPoints)
						{
							RectangleRD rectPoint;
							if (lineSeriesCursor.m_pointStyle.m_enumShape == Shape.Flag || lineSeriesCursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
							{
								// Flag shapes are offset up by half the height, and right by half
								// the width plus half the body thickness, so the rectangle matches
								// the drawn flag.
								float fFlagOffsetY = (float)(-(float)(lineSeriesCursor.m_pointStyle.m_dHeight / 2.0));
								float fFlagOffsetX = (float)(lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 + lineSeriesCursor.m_pointStyle.m_dBodyThickness / 2.0);
								rectPoint = new RectangleRD((float)(trackPoint.X - lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 - (double)fBorderWidth + (double)fFlagOffsetX), (float)(trackPoint.Y - lineSeriesCursor.m_pointStyle.m_dHeight / 2.0 - (double)fBorderWidth + (double)fFlagOffsetY), (float)(lineSeriesCursor.m_pointStyle.m_dWidth + 2.0 * (double)fBorderWidth), (float)(lineSeriesCursor.m_pointStyle.m_dHeight + 2.0 * (double)fBorderWidth));
							}
							else
							{
								rectPoint = new RectangleRD((float)(trackPoint.X - lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 - (double)fBorderWidth), (float)(trackPoint.Y - lineSeriesCursor.m_pointStyle.m_dHeight / 2.0 - (double)fBorderWidth), (float)(lineSeriesCursor.m_pointStyle.m_dWidth + 2.0 * (double)fBorderWidth), (float)(lineSeriesCursor.m_pointStyle.m_dHeight + 2.0 * (double)fBorderWidth));
							}
							lineSeriesCursor.m_listPointRects.Add(rectPoint);
						}
					}
				}
			}
		}
	}
}
