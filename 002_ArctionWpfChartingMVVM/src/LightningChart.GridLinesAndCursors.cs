/*
 * Computes minor tick and minor grid line geometry for XY axes, splits grid lines into dash
 * segments, and draws line series cursors with their tracking points. CalculateMinorTickLines and
 * CalculateMinorGridLines each fill a pre-sized array with two PointFloat vertices per line. They
 * do this first for values between neighbouring major values, then for values before the first and
 * after the last major value, and finally trim the array to the filled length.
 * ApplyGridLinePattern turns each line's vertex pair into many dash vertex pairs across the plot
 * area between the margins, using rdxkc and rdxkb as the right and bottom extents. DrawCursors
 * walks the view's cursor list, resolves each cursor's X coordinate, optionally solves series Y
 * coordinates to draw hair crosses and collect tracking points, draws the cursor line, and
 * rebuilds the cursor's point hit rectangles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Processors;
using Arction.Wpf.ChartingMVVM.Views;
using Point = System.Windows.Point;
using System.Windows.Threading;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows.Controls.Primitives;

namespace Arction.Wpf.ChartingMVVM {
    /// <summary>
    /// Chart control.
    /// </summary>
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable {

		/// <summary>
		/// A method for converting double array of coordinates to points on the chart.
		/// </summary>
		PointFloat[] CalculateMinorTickLines(double[] majorValues, AxisXYBase axis, 
			double offset, double reserved, double minimum, double maximum, float lineFrom, float lineTo, float axisStart, float axisEnd) {
			// The branches below test only axisX; any axis that is not an AxisX is used through
			// axisY.
			AxisX axisX = axis as AxisX;
			AxisY axisY = axis as AxisY;

			// begin2 and end2 keep the original order for the coordinate conversion, while
			// axisStart and axisEnd are swapped on a reversed axis so the bounds tests below
			// compare against the swapped ends.
			bool reversed = axis.m_bReversed;
			float begin2 = axisStart;
			float end2 = axisEnd;
			if (reversed) {
				float temp = axisStart;
				axisStart = axisEnd;
				axisEnd = temp;
			}
			int minor = axis.m_iMinorDivCount;
			int cnt = majorValues.Length;
			if (cnt == 0)
				return null;
			// Capacity reserves minor lines per slot. At most minor-1 lines are written per
			// interior division and per outer side. For cnt=4 and minor=5 this gives 3*5+10=25
			// lines (50 vertices), while at most 5*4=20 are filled.
			int minorSegmentCount = (cnt - 1) * minor + 2 * minor;
			PointFloat[] points = new PointFloat[minorSegmentCount * 2];
			int ni = 0;
			double t = majorValues[0];
			// With a single major value there is no second value, so the step width comes from the
			// axis major division magnitude.
			double t2 = t + axis.m_dMajorDivMagnitude;
			if (1 < cnt) {
				t2 = majorValues[1];
			}
			double diff = (t2 - t) / minor;
			double v;
			//Middle of each major division
			for (int i = 0; i < cnt - 1; i++) {
				t = majorValues[i];
				t2 = majorValues[i + 1];
				diff = (t2 - t) / minor;
				// j runs from 1 to minor-1, so the major positions themselves are skipped. For
				// major values 0 and 10 with minor=5, diff=2 and values 2, 4, 6, 8 are produced.
				for (int j = 1; j < minor; j++) {
					v = t + diff * j;
					if (axisX != null) {
						// The X-axis conversion result is rounded to a whole pixel. Both vertices
						// share that X and span lineFrom to lineTo.
						float vpx = MathRoutines.RoundToInt((float)axisX.fpfkw(offset, 0, 0, v, minimum, maximum, begin2, end2));
						points[ni].X = vpx;           
						points[ni].Y = lineFrom;          
						points[ni + 1].X = vpx;
						points[ni + 1].Y = lineTo;
					} else {
						// Y axis: a horizontal line at the rounded Y coordinate, spanning lineFrom
						// to lineTo in X.
						float vpy = MathRoutines.RoundToInt(axisY.kwhvt(v));
						points[ni].X = lineFrom;
						points[ni].Y = vpy;
						points[ni + 1].X = lineTo;
						points[ni + 1].Y = vpy;
					}
					ni += 2;
				}
			}
			//Minor segments outside
			t = majorValues[0];
			// The outer step uses the width of the first division. The same diff is reused for the
			// segments after the last major value.
			t2 = t + axis.m_dMajorDivMagnitude;
			if (1 < cnt) {
				t2 = majorValues[1];
			}
			diff = (t2 - t) / minor;
			for (int i = 1; i < minor; i++) {
				// Walks backwards from the first major value: t-diff, t-2*diff, and so on. A line
				// is written only when its coordinate passes the bound test, so ni may grow by
				// less than the loop count.
				double t3 = t - diff * i;
				if (axisX != null) {
					float vpx = MathRoutines.RoundToInt((float)axisX.fpfkw(offset, 0, 0, t3, minimum, maximum, begin2, end2));
					// For X, the line must lie at or beyond axisStart, with the comparison flipped
					// on a reversed axis. For Y, the test uses axisEnd here and axisStart after
					// the last major value.
					if ((axisStart <= vpx && !reversed) || (vpx <= axisStart && reversed)) {
						points[ni].X = vpx;
						points[ni].Y = lineFrom;
						points[ni + 1].X = vpx;
						points[ni + 1].Y = lineTo;
						ni += 2;
					}
				} else {
					float vpy = MathRoutines.RoundToInt(axisY.kwhvt(t3));
					if ((vpy <= axisEnd && !reversed) || (vpy >= axisEnd && reversed)) {
						points[ni].X = lineFrom;
						points[ni].Y = vpy;
						points[ni + 1].X = lineTo;
						points[ni + 1].Y = vpy;
						ni += 2;
					}
				}
			}
			// Forward steps from the last major value with the first division's diff. For last
			// major 40, diff 2 and minor 5, values 42, 44, 46 and 48 are tested.
			t = majorValues[cnt - 1];
			for (int i = 1; i < minor; i++) {
				double t3 = t + diff * i;
				if (axisX != null) {
					float vpx = MathRoutines.RoundToInt((float)axisX.fpfkw(offset, 0, 0, t3, minimum, maximum, begin2, end2));
					if ((vpx <= axisEnd && !reversed) || (axisEnd <= vpx && reversed)) {
						points[ni].X = vpx;
						points[ni].Y = lineFrom;
						points[ni + 1].X = vpx;
						points[ni + 1].Y = lineTo;
						ni += 2;
					}
				} else {
					float vpy = MathRoutines.RoundToInt(axisY.kwhvt(t3));
					if ((vpy >= axisStart && !reversed) || (vpy <= axisStart && reversed)) {
						points[ni].X = lineFrom;
						points[ni].Y = vpy;
						points[ni + 1].X = lineTo;
						points[ni + 1].Y = vpy;
						ni += 2;
					}
				}
			}
			// ni is always even, so trimming to ni keeps whole vertex pairs.
			if (ni < minorSegmentCount * 2) {
				Array.Resize(ref points, ni);
			}
			return points;
		}
		/// <summary>
		/// A method that calculates the coordinates of minor grid lines.
		/// </summary>
		PointFloat[] CalculateMinorGridLines(PointFloat[] majorPoints, double[] majorValues, 
			bool isXAxis, int minorCount, float lineStart, float lineEnd, float rangeStart, float rangeEnd, bool reserved, double extensionFactor, AxisBase axis, out double[] minorValues) {
			// majorPoints holds two vertices per major line, so cnt is the number of major lines.
			// majorValues is read up to index cnt-1 and needs at least cnt entries.
			int cnt = majorPoints.Length / 2;
			if (cnt == 0) {
				minorValues = null;
				return null;
			}
			// Here the interior loop emits up to minorCount lines per division, starting at the
			// major value itself, and each outer side emits up to minorCount. The capacity
			// therefore equals the maximum number of lines.
			int minorSegmentCount = (cnt - 1) * minorCount + 2 * minorCount;
			PointFloat[] points = new PointFloat[minorSegmentCount * 2];
			// minorValues[k] holds the data value of line k (vertex index ni/2), so the two arrays
			// stay aligned.
			minorValues = new double[minorSegmentCount];
			int ni = 0;
			float coord;
			double diff, t;
			AxisX xax = null;
			AxisY yax = null;
			// Only the axis matching isXAxis is cast. The other stays null and is reached only
			// through the branch that uses it.
			if (isXAxis)
				xax = axis as AxisX;
			else
				yax = axis as AxisY;
			//Middle of each major division
			for (int i = 0; i < cnt - 1; i++) {
				// j starts at 0, so each division emits its starting major value. For majors 0 and
				// 10 with minorCount 5, the values are 0, 2, 4, 6 and 8.
				diff = (majorValues[i + 1] - majorValues[i]) / minorCount;
				t = majorValues[i];
				if (isXAxis) {
					for (int j = 0; j < minorCount; j++) {
						// A coordinate outside [rangeStart, rangeEnd] is dropped without advancing
						// ni, but t still advances, so later values keep their spacing.
						coord = xax.fpfkv(t, false, null);
						if (rangeStart <= coord && coord <= rangeEnd) {
							points[ni].X = coord;
							points[ni].Y = lineStart;
							points[ni + 1].X = coord;
							points[ni + 1].Y = lineEnd;
							minorValues[ni / 2] = t;
							ni += 2;
						}
						t += diff;
					}
				} else {
				for (int j = 0; j < minorCount; j++) {
					// The Y conversion receives the range start and the range length (rangeEnd -
					// rangeStart).
					coord = yax.kwhvo(t, rangeStart, rangeEnd - rangeStart);
					if (rangeStart <= coord && coord <= rangeEnd) {
						points[ni].X = lineStart;
						points[ni].Y = coord;
						points[ni + 1].X = lineEnd;
						points[ni + 1].Y = coord;
						minorValues[ni / 2] = t;
						ni += 2;
					}
					t += diff;
				}
			}
			}
			// Before the first major value, steps go down from that value itself with diff = (v0 -
			// v0/extensionFactor)/minorCount. For v0=10, factor 2 and minorCount 5, diff=1 and
			// values 10, 9, 8, 7 and 6 are tested.
			t = majorValues[0];
			diff = (majorValues[0] - majorValues[0] / extensionFactor) / minorCount;
			for (int i = 0; i < minorCount; i++) {
				if (isXAxis) {
					coord = xax.fpfkv(t, false, null);
					if (rangeStart <= coord && coord <= rangeEnd) {
						points[ni].X = coord;
						points[ni].Y = lineStart;
						points[ni + 1].X = coord;
						points[ni + 1].Y = lineEnd;
						minorValues[ni / 2] = t;
						ni += 2;
					}
				} else {
					coord = yax.kwhvo(t, rangeStart, rangeEnd - rangeStart);
					if (rangeStart <= coord && coord <= rangeEnd) {
						points[ni].X = lineStart;
						points[ni].Y = coord;
						points[ni + 1].X = lineEnd;
						points[ni + 1].Y = coord;
						minorValues[ni / 2] = t;
						ni += 2;
					}
				}
				t -= diff;
			}
			t = majorValues[cnt - 1];
			// After the last major value, diff = (vn*extensionFactor - vn)/minorCount. For vn=100,
			// factor 2 and minorCount 5, diff=20 and values 100, 120, 140, 160 and 180 are tested.
			diff = (majorValues[cnt - 1] * extensionFactor - majorValues[cnt - 1]) / minorCount;
			for (int i = 0; i < minorCount; i++) {
				if (isXAxis) {
					coord = xax.fpfkv(t, false, null);
					if (rangeStart <= coord && coord <= rangeEnd) {
						points[ni].X = coord;
						points[ni].Y = lineStart;
						points[ni + 1].X = coord;
						points[ni + 1].Y = lineEnd;
						minorValues[ni / 2] = t;
						ni += 2;
					}
				} else {
					coord = yax.kwhvo(t, rangeStart, rangeEnd - rangeStart);
					if (rangeStart <= coord && coord <= rangeEnd) {
						points[ni].X = lineStart;
						points[ni].Y = coord;
						points[ni + 1].X = lineEnd;
						points[ni + 1].Y = coord;
						minorValues[ni / 2] = t;
						ni += 2;
					}
				}
				t += diff;
			}
			// Both arrays are trimmed together, so minorValues.Length equals points.Length/2 on
			// return.
			if (ni < minorSegmentCount * 2) {
				Array.Resize(ref points, ni);
				Array.Resize(ref minorValues, ni / 2);
			}
			return points;
		}

		/// <summary>
		/// A method for processing some Grid options.
		/// </summary>
		PointFloat[] ApplyGridLinePattern(PointFloat[] points, bool vertical, GridOptions gridOptions) {
			//Process Grid options.
			if (points == null || rdxkc <= 0 || rdxkb <= 0)
				return null;
			int numVertices = points.Length;

			// Vertical lines are dashed along Y between the top and bottom margins, and horizontal
			// lines along X between the left and right margins.
			float axisBegin = 0;
			float axisEnd = 0;
			if (vertical) {
				axisBegin = m_viewXY.m_iMarginTop;
				axisEnd = rdxkb - m_viewXY.m_iMarginBottom;
			} else {
				axisBegin = m_viewXY.m_iMarginLeft;
				axisEnd = rdxkc - m_viewXY.m_iMarginRight;
			}
			// dashNumbering is the pixel length of one pattern period and dashCount is how many
			// periods cover the span, rounded up. dashes holds start and end offsets within a
			// period, one pair per dash.
			int numDashes = 1;
			int dashNumbering = 5;
			int dashCount = 1;
			float[] dashes;
			// Dash uses a period of 5*scale with one dash over the first half. For scale 2 and a
			// span of 300, the period is 10, dashCount is 30, and each dash runs from 0 to 5.
			if (gridOptions.m_enumPattern == LinePattern.Dash) {
				numDashes = 1;
				dashNumbering *= gridOptions.m_iPatternScale;
				dashCount = (int)Math.Ceiling((axisEnd - axisBegin) / dashNumbering);
				dashes = new float[numDashes * 2];
				dashes[0] = 0;
				dashes[1] = 0.5f * dashNumbering;
			} else if (gridOptions.m_enumPattern == LinePattern.Dot) {
				numDashes = 1;
				dashNumbering = 4;
				dashNumbering *= gridOptions.m_iPatternScale;
				dashCount = (int)Math.Ceiling((axisEnd - axisBegin) / dashNumbering);
				dashes = new float[numDashes * 2];
				dashes[0] = 0;
				dashes[1] = 0.2f * dashNumbering;
			} else if (gridOptions.m_enumPattern == LinePattern.DashDot) {
				// DashDot uses two dashes per 5*scale period, one from 0 to 0.4 of the period and
				// one from 0.65 to 0.75.
				numDashes = 2;
				dashNumbering *= gridOptions.m_iPatternScale;
				dashCount = (int)Math.Ceiling((axisEnd - axisBegin) / dashNumbering);
				dashes = new float[numDashes * 2];
				dashes[0] = 0;
				dashes[1] = 0.4f * dashNumbering;
				dashes[2] = 0.65f * dashNumbering;
				dashes[3] = 0.75f * dashNumbering;
			} else if (gridOptions.m_enumPattern == LinePattern.SmallDot) {
				// SmallDot uses a period of 2*scale with one dash over the first half.
				numDashes = 1;
				dashNumbering = 2;
				dashNumbering *= gridOptions.m_iPatternScale;
				dashCount = (int)Math.Ceiling((axisEnd - axisBegin) / dashNumbering);
				dashes = new float[numDashes * 2];
				dashes[0] = 0;
				dashes[1] = 0.5f * dashNumbering;
			} else {
				// Any other pattern produces a single dash covering the whole span.
				numDashes = 1;
				dashCount = 1;
				dashes = new float[numDashes * 2];
				dashes[0] = 0;
				dashes[1] = axisEnd - axisBegin;
			}
			int totalDashCount = dashCount * numDashes;
			int totalPoints = numVertices / 2;
			PointFloat[] dashedPoints = null;
			// If the vertex count is zero or the product is not positive, nothing is allocated and
			// null is returned. A negative span gives a non-positive dashCount.
			if (totalPoints != 0 && totalPoints * totalDashCount * 2 > 0) {
				dashedPoints = new PointFloat[totalPoints * totalDashCount * 2];
				int j = 0;
				for (int i = 0; i < numVertices; i += 2) {
					for (int d = 0; d < dashCount; d++) {
						// Each offset is rounded with interval 1 and placed at axisBegin +
						// d*period. The fixed coordinate is copied from the line's first vertex,
						// so the line's own endpoints along the dash direction are ignored. For a
						// vertical line with axisBegin 20, period 10 and d=3, the dash runs from
						// 50 to 55.
						for (int t = 0; t < numDashes * 2; t++) {
							if (vertical) {
								dashedPoints[j].X = points[i].X;
								dashedPoints[j++].Y = axisBegin + d * dashNumbering + (float)ChartTools.RoundToNearestInterval(dashes[t], 1);
							} else {
								dashedPoints[j].X = axisBegin + d * dashNumbering + (float)ChartTools.RoundToNearestInterval(dashes[t], 1);
								dashedPoints[j++].Y = points[i].Y;
							}
						}
					}
				}
			}
			return dashedPoints;
		}

		/// <summary>
		/// A method for checking if a value is outside the left and right margins.
		/// </summary>
		bool IsOutsideHorizontalMargins(float coordinate) {
			// Both margin bounds count as inside, so only strictly smaller or strictly larger
			// coordinates return true.
			return coordinate < m_viewXY.m_iMarginLeft || coordinate > rdxkc - m_viewXY.m_iMarginRight;
		}

		/// <summary>
		/// A method for drawing cursors. (Not part of legend)
		/// This is used both for drawing cursors behind and in front of series.
		/// </summary>
		void DrawCursors(AxisX xAxis, double minimum, double maximum, bool behindSeries, int segmentIndex) {
			// A null or empty cursor list returns before any renderer state is changed.
			int numCursors = m_viewXY.m_listCursors != null ? m_viewXY.m_listCursors.Count : 0;
			if (numCursors < 1)
				return;
			// Anti-aliasing is turned off for the whole pass. Point-shape drawing below switches
			// it to the point style's setting and restores it.
			m_rd.EnableAntiAlias(false);

			//Go through in reversed order so cursors (that are created first) are on the top. - Do not change z-order.
			for (int i = numCursors - 1; i >= 0; i--) {
				LineSeriesCursor cursor = m_viewXY.m_listCursors[i];
				// A cursor is skipped when its X value is outside [minimum, maximum], or when its
				// behind flag does not match this pass. Skipped cursors keep their previous hit
				// regions.
				if (cursor.m_dXValue < minimum || maximum < cursor.m_dXValue || cursor.m_bBehind != behindSeries)
					continue;
				if (cursor != null) {
					cursor.UpdateAllocatedWithAuxilarySeriesList(m_viewXY);
				}
				// When no axis is assigned yet, the X axis at m_iAssignXAxisIndex is taken if that
				// index is within the view's X axis list. Otherwise it stays null and fails the
				// xAxis match below.
				if (cursor.xmiaq == null) {
					if (cursor.m_iAssignXAxisIndex >= 0) {
						if (cursor.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0)) {
							cursor.xmiaq = m_viewXY.m_listXAxes[cursor.m_iAssignXAxisIndex];
						}
					}
				}
				// ints collects tracking points in whole pixels for point drawing and for the hit
				// regions built at the end. It is recreated for each cursor.
				List<PointInt> ints = new List<PointInt>();
				RectangleRD region;
				// Visible cursors on this xAxis are drawn. The others still reach the hit-region
				// code with an empty ints list, which clears their regions.
				if (cursor.Visible == true && cursor.xmiaq == xAxis) {
					float ex = 0.0f;

					float coord = 0f;
					// xmiap chooses between converting with the cursor's own axis and with the
					// passed xAxis. ex keeps this raw coordinate for series solving even if coord
					// is moved below.
					if (cursor.xmiap) {
						coord = cursor.xmiaq.fpfkx(cursor.m_dXValue, minimum, maximum);
					} else {
						coord = xAxis.fpfkx(cursor.m_dXValue, minimum, maximum);
					}
					ex = coord;
					// When xjarz holds for coord and fpfks(segmentIndex) holds, coord is replaced
					// by the scale break end nearer the cursor value. For a break 10–20 and X 12,
					// it becomes the coordinate of 10. If xjarz still holds afterwards, the cursor
					// is skipped.
					if (ChartTools.xjarz(coord))
					{
						if (cursor.xmiaq.fpfks(segmentIndex))
						{
							ScaleBreak scaleBreak = cursor.xmiaq.fpflt(cursor.m_dXValue);
							if (scaleBreak != null)
							{
								if (Math.Abs(scaleBreak.m_dBegin - cursor.m_dXValue) < Math.Abs(scaleBreak.m_dEnd - cursor.m_dXValue))
									coord = cursor.xmiaq.fpfkv(scaleBreak.m_dBegin, false, null);
								else
									coord = cursor.xmiaq.fpfkv(scaleBreak.m_dEnd, false, null);
							}
						}
					}
					if (ChartTools.xjarz(coord))
						continue;

					// Series tracking runs for the two tracking styles, and also for any style
					// when snapping to points is on.
					if (cursor.m_enumStyle == CursorStyle.HairCrossTracking || cursor.m_enumStyle == CursorStyle.PointTracking || cursor.m_bSnapToPoints) {
						// If Cross Curve Tracking is used, find y-coordinates of all series
						IList<PointLineSeriesBase> a1 = m_viewXY.GetAllLineSeries();
						//Set Axes' clip region to avoid drawing output to outside of Axes' region
						RectangleRD clipRect = m_rd.GetClipRect();
						// The saved clip rectangle is restored on both exits of this block.
						m_rd.SetClipRect(m_viewXY.xmigl);
						bool b1 = false;
						//Stuff that is shared between iterations:
						double largestNearestX = 0d;
						double cursorAllocationXValue = cursor.m_dXValue;
						double prevLargestNearestX = 0d;
						bool wasFound = false;

						//Declare some variables outside the loop for faster code.
						float seriesPositionAlongXAxisCoordinate;
						LineSeriesCoordinateSolveResult solveResult;
						DigitalLineSeriesCoordinateSolveResult stepXsolveResult;
						LineSeriesCoordinateSolveResult lscsr;

						foreach (PointLineSeriesBase loopVariablePointLineSeriesB in a1) {
							if (loopVariablePointLineSeriesB.m_bVisible == true && loopVariablePointLineSeriesB.m_bEnableCursorTracking == true && loopVariablePointLineSeriesB.xmiaq == xAxis)

							{
								// The TrackLineSeries callback can exclude a series. Without a
								// callback, every matching series is tracked.
								if (cursor.TrackLineSeries?.Invoke(loopVariablePointLineSeriesB as ITrackable) ?? true) {
									seriesPositionAlongXAxisCoordinate = coord;
									solveResult = new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
									// A SolveYValue callback result takes precedence, and on
									// success its NearestX becomes the series position. Without a
									// callback, FreeformPointLineSeries keeps NoPointsFound, while
									// high-low and progressive single-line series are solved at
									// the raw coordinate ex.
									var customSolveResult = cursor.SolveYValue?.Invoke(loopVariablePointLineSeriesB as ITrackable);
									if (customSolveResult != null) {
										solveResult = customSolveResult.GetValueOrDefault();
										if (solveResult.SolveStatus == LineSeriesSolveStatus.Success) {
											seriesPositionAlongXAxisCoordinate = solveResult.NearestX;
										}
									}
                                    else {
										if (loopVariablePointLineSeriesB is FreeformPointLineSeries) { }
										else if (loopVariablePointLineSeriesB is HighLowSeriesBase) {
											solveResult = ((ISingleLineSeriesSolveResultReturningSeries)(loopVariablePointLineSeriesB as HighLowSeriesBase)).SolveYCoordAtXCoord(ex,
												reportLocationAsNearestX: false);
										} else if (loopVariablePointLineSeriesB is ProgressiveSingleLineSeriesBase) {
											solveResult = ((ISingleLineSeriesSolveResultReturningSeries)(loopVariablePointLineSeriesB as ProgressiveSingleLineSeriesBase)).SolveYCoordAtXCoord(ex,
												reportLocationAsNearestX: false);
										}
									}
									// Only positions inside the horizontal margins are passed to
									// csmgw. b1 records that at least one series got this far, and
									// stepXsolveResult is reset for each series.
									if (!IsOutsideHorizontalMargins(seriesPositionAlongXAxisCoordinate)) {
										b1 = true;
										stepXsolveResult = new DigitalLineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
										csmgw(xAxis, minimum, maximum, cursor,
											ints, ref wasFound, ref largestNearestX, cursorAllocationXValue, ref prevLargestNearestX, loopVariablePointLineSeriesB, loopVariablePointLineSeriesB.m_lineStyle.xmhzk, ref seriesPositionAlongXAxisCoordinate, ref solveResult, ref stepXsolveResult, true);
									}
								}
							}
						}
						// Sample data block, lite line and digital line series are gathered into
						// one list and go through csmgv with the same shared ref state.
						DynamicSeriesList dynamicSeriesList = new DynamicSeriesList(m_viewXY.m_listSampleDataBlockSeries);
						dynamicSeriesList.AddRange(m_viewXY.m_listLiteLineSeries);
						dynamicSeriesList.AddRange(m_viewXY.m_listDigitalLineSeries);
						foreach (BlockSeriesBase loopVariableBlockSeriesBase in dynamicSeriesList) {
							csmgv(xAxis, minimum, maximum, cursor,
								ints, coord, ref wasFound, ref largestNearestX, cursorAllocationXValue, ref prevLargestNearestX, loopVariableBlockSeriesBase, true);
						}

						//Save the face value of the cursor if it was changed.
						if (wasFound && largestNearestX != cursorAllocationXValue) {
							// The new X value is also passed to ibvmk under a lock on rdxko when
							// rdxko exists.
							cursor.Idm_dXValue(largestNearestX);
							if (rdxko != null) {
								lock (rdxko) {
									cursor.ibvmk(rdxko, largestNearestX);
								}
							}
						}
						//Cursor Tracking for HighLowSeries
						foreach (HighLowSeriesBase hlsb in m_viewXY.GetAllHighLowSeries()) {
							if (hlsb.m_bVisible == true && hlsb.m_bEnableCursorTracking == true && hlsb.xmiaq == xAxis) {
								ISingleLineSeriesSolveResultReturningSeries cSrrs = hlsb;
								//Get y-coordinates based on various cursor functions:
								seriesPositionAlongXAxisCoordinate = coord;
								lscsr = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
								// As above, a callback result takes precedence over the series'
								// own SolveYCoordAtXCoord at ex.
								var customSolveResult = cursor.SolveYValue?.Invoke(hlsb);

								if (customSolveResult != null) {
									lscsr = customSolveResult.GetValueOrDefault();
									if (lscsr.SolveStatus == LineSeriesSolveStatus.Success) {
										seriesPositionAlongXAxisCoordinate = lscsr.NearestX;
									}
								} else
									lscsr = cSrrs.SolveYCoordAtXCoord(ex, reportLocationAsNearestX: false);
								if (lscsr.SolveStatus == LineSeriesSolveStatus.Success) {
									bool isOnlyOnSinglePoint = false;
									// With snapping, the position moves to NearestX. Otherwise a
									// solve that found a single point makes the code below use the
									// high and low values from velcl instead of CoordTop and
									// CoordBottom.
									if (cursor.m_bSnapToPoints) {
										seriesPositionAlongXAxisCoordinate = (float)lscsr.NearestX;
									} else if (lscsr.PointCount == 1) {
										isOnlyOnSinglePoint = true;
									}
									if (!IsOutsideHorizontalMargins(seriesPositionAlongXAxisCoordinate)) {
										b1 = true;
										float highSolvedYValue = 0;  //Made float for interpolation.
										float lowSolvedYValue = 0;  //Made float for interpolation.
										// velcl fills highSolvedYValue and lowSolvedYValue and
										// receives the position by ref, so it may change it before
										// drawing.
										hlsb.velcl(ref seriesPositionAlongXAxisCoordinate, lscsr, isOnlyOnSinglePoint, ref highSolvedYValue, ref lowSolvedYValue, minimum, maximum);
										//Line and point tracking
										if (cursor.m_enumStyle == CursorStyle.HairCrossTracking) {
											//Width of the haircrossing lines.
											float hairWidth = 1;
											//Calculate final coordinate for the line.
											float shapePosY = 0;
											// A thick hair uses the cursor line width and is
											// centred by subtracting half of it. For width 3 and
											// CoordTop 100, the bar starts at 98.5 and is 3 high.
											if (cursor.m_bThinHairCross) {
												hairWidth = 1;
											} else {
												hairWidth = (float)cursor.m_lineStyle.m_dWidth;
											}
											ColorRD usedColor;
											if (cursor.m_bHairCrossColorMixing) {
												// Colour mixing blends the cursor colour toward the
												// series colour with weight 40.
												usedColor = cursor.m_lineStyle.xmhzk.CalculateGradient(hlsb.m_lineStyle.xmhzk, 40);
											} else {
												usedColor = cursor.m_lineStyle.xmhzk;
											}
											// AreaSeries gets one horizontal bar at the top, or at
											// the low value for a single point. Other high-low
											// series get a second bar at the bottom or high value.
											// Each bar spans the width between the left and right
											// margins.
											if (hlsb is AreaSeries) {
												if (isOnlyOnSinglePoint) {
													if (cursor.m_bThinHairCross) {
														shapePosY = lowSolvedYValue;
													} else {
														shapePosY = lowSolvedYValue - hairWidth / 2;

													}
												} else {
													if (cursor.m_bThinHairCross) {
														shapePosY = lscsr.CoordTop;
													} else {
														shapePosY = lscsr.CoordTop - hairWidth / 2;
													}
												}
												RectangleRD areaSeriesDimensionsUpper = new RectangleRD(m_viewXY.m_iMarginLeft, shapePosY, rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, hairWidth);
												m_rd.DrawRect(areaSeriesDimensionsUpper, usedColor);
											} else {
												if (isOnlyOnSinglePoint) {
													if (cursor.m_bThinHairCross) {
														shapePosY = lowSolvedYValue;
													} else {
														shapePosY = lowSolvedYValue - hairWidth / 2;
													}
												} else {
													if (cursor.m_bThinHairCross) {
														shapePosY = lscsr.CoordTop;
													} else {
														shapePosY = lscsr.CoordTop - hairWidth / 2;
													}
												}
												RectangleRD hairXStickingInside = new RectangleRD(m_viewXY.m_iMarginLeft, shapePosY, rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, hairWidth);
												m_rd.DrawRect(hairXStickingInside, usedColor);

												if (isOnlyOnSinglePoint) {
													if (cursor.m_bThinHairCross) {
														shapePosY = highSolvedYValue;
													} else {
														shapePosY = highSolvedYValue - hairWidth / 2;
													}
												} else {
													if (cursor.m_bThinHairCross) {
														shapePosY = lscsr.CoordBottom;
													} else {
														shapePosY = lscsr.CoordBottom - hairWidth / 2;
													}
												}
												// The same rectangle is reused, with only its Y
												// changed for the second bar.
												hairXStickingInside.Y = shapePosY;
												m_rd.DrawRect(hairXStickingInside, usedColor);
											}
										} else if (cursor.m_enumStyle == CursorStyle.PointTracking) {
											// PointTracking: HighLowSeries first adds the bottom
											// point, or the high point for a single point. Every
											// high-low series then adds the top or low point.
											// Coordinates are truncated to int.
											float coordAdd = lscsr.CoordBottom;
											if (hlsb is HighLowSeries) {
												if (isOnlyOnSinglePoint) {
													coordAdd = highSolvedYValue;
												}
												ints.Add(new PointInt((int)seriesPositionAlongXAxisCoordinate, (int)coordAdd));
											}
											if (isOnlyOnSinglePoint) {
												coordAdd = lowSolvedYValue;
											} else {
												coordAdd = lscsr.CoordTop;
											}
											ints.Add(new PointInt((int)seriesPositionAlongXAxisCoordinate, (int)coordAdd));
										}
									}
								}
							}
						}
						// With no series inside the margins and the cursor itself outside them,
						// the clip is restored and the cursor line is not drawn.
						if (b1 == false && IsOutsideHorizontalMargins(coord)) {
							m_rd.SetClipRect(clipRect);
							continue;
						}
						m_rd.SetClipRect(clipRect);
					}
					// Full height spans from 0 with height rdxkb. Otherwise it starts at the top
					// margin and uses xmigl.Height as its height, which is the fourth RectangleRD
					// argument.
					int ltop = 0;
					int lbot = rdxkb;
					if (cursor.m_bFullHeight == false) {
						ltop = m_viewXY.m_iMarginTop;
						lbot = (int)m_viewXY.xmigl.Height;
					}
					// The left edge is rounded so the line is centred on coord. For coord 100.3
					// and width 3, 100.3-1.5+0.5=99.3 rounds to 99, and the line is drawn at
					// x=100.5.
					float vl = MathRoutines.RoundToInt(coord - cursor.m_lineStyle.m_dWidth / 2.0 + 0.5);
					cursor.xmies = new RectangleRD(vl, ltop, (float)cursor.m_lineStyle.m_dWidth, (float)lbot);
					//Create new Bitmap for Point (if point style is bitmap).
					if (cursor.m_pointStyle.m_enumShape == Shape.Bitmap) {
						// The bitmap texture handle is cached in xmhzc and recreated only when it
						// is negative or the renderer reports it disposed.
						if (cursor.m_pointStyle.xmhzc < 0 || m_rd.IsTextureDisposed(cursor.m_pointStyle.xmhzc))
							cursor.m_pointStyle.xmhzc = m_rd.CreateTexture(cursor.m_pointStyle.xmhzd, cursor.m_pointStyle.m_iBitmapAlphaLevel);
					}
					if (cursor.IsHighlighted()) {
						ColorRD drawColor = cursor.m_lineStyle.xmhzk;
						// Simple highlight blends 50 toward white while keeping alpha. Blink
						// advances the rdxjz counter and blends toward rdxjh. Any other highlight
						// keeps the base colour.
						if (cursor.m_mouseHighlight == Highlight.Simple) {
							drawColor = cursor.m_lineStyle.xmhzk.CalculateGradient(ColorRD.FromArgb(cursor.m_lineStyle.xmhzk.A, ColorRD.White), 50);
						} else if (cursor.m_mouseHighlight == Highlight.Blink) {
							rdxjz++;
							drawColor = cursor.m_lineStyle.xmhzk.CalculateGradient(rdxjh, 50);
						}
						float x = (float)(cursor.xmies.Left + cursor.m_lineStyle.m_dWidth / 2);
                        // xmier is passed by ref and stored on the cursor, so its draw data is
                        // rebuilt in place on each draw.
                        m_rd.MakeLineDrawData(ref cursor.xmier, new PointFloat[] { new PointFloat(x, cursor.xmies.Top), new PointFloat(x, cursor.xmies.Bottom) }, true, (float)cursor.m_lineStyle.m_dWidth, cursor.m_lineStyle.m_enumPattern, cursor.m_lineStyle.m_iPatternScale, cursor.m_lineStyle.m_enumAntiAliasing, drawColor.ToArgb(), cursor.m_lineStyle.xmhzv, false, false);
                        m_rd.DrawWithDrawData(cursor.xmier);
						//Point tracking, if cursor style is point tracking.
						if (cursor.m_enumStyle == CursorStyle.PointTracking) {
							RectangleRD clipRect = m_rd.GetClipRect();
							m_rd.SetClipRect(m_viewXY.xmigl);

							// The point style colours are saved, lightened toward white, with
							// xmiax set to gray, used for drawing, and restored afterwards, so the
							// highlight never stays in the style.
							ColorRD tempColor2 = cursor.m_pointStyle.xmhze;
							ColorRD tempColor3 = cursor.m_pointStyle.xmhzf;
							ColorRD tempColor4 = cursor.m_pointStyle.xmiaw;
							ColorRD tempColor5 = cursor.m_pointStyle.xmiav;
							ColorRD tempColor6 = cursor.m_pointStyle.xmiax;
							cursor.m_pointStyle.xmhze = cursor.m_pointStyle.xmhze.CalculateGradient(ColorRD.FromArgb(cursor.m_pointStyle.xmhze.A, ColorRD.White), 50);
							cursor.m_pointStyle.xmhzf = cursor.m_pointStyle.xmhzf.CalculateGradient(ColorRD.FromArgb(cursor.m_pointStyle.xmhzf.A, ColorRD.White), 50);
							cursor.m_pointStyle.xmiaw = cursor.m_pointStyle.xmiaw.CalculateGradient(ColorRD.FromArgb(cursor.m_pointStyle.xmiaw.A, ColorRD.White), 50);
							cursor.m_pointStyle.xmiav = cursor.m_pointStyle.xmiav.CalculateGradient(ColorRD.FromArgb(cursor.m_pointStyle.xmiav.A, ColorRD.White), 50);
							cursor.m_pointStyle.xmiax = ColorRD.Gray;
							// Anti-aliasing is switched only when the point style's setting
							// differs from the active state, and it is switched back after the
							// points.
							bool highlightPointShapeEnabled = m_rd.AntiAliasActive();
							if (highlightPointShapeEnabled != cursor.m_pointStyle.m_bAntialiasing)
								m_rd.EnableAntiAlias(cursor.m_pointStyle.m_bAntialiasing);
							Arction.RenderingEngine.DrawData drawData = null;
							PointShapeData psd = ExtensionsClass.jdpdl(cursor.m_pointStyle);
							// The first point builds the full draw data. Later points set
							// OnlyPositionChanged so only the position is updated.
							foreach (PointInt point in ints) {
								m_rd.UpdatePointShapeDrawData(ref drawData, point.X, point.Y, psd);
								m_rd.DrawWithDrawData(drawData);
								psd.OnlyPositionChanged = true;
								psd.position2D.X = point.X;
								psd.position2D.Y = point.Y;
							}
							Arction.RenderingEngine.DrawData.Dispose(drawData);
							if (highlightPointShapeEnabled != cursor.m_pointStyle.m_bAntialiasing)
								m_rd.EnableAntiAlias(highlightPointShapeEnabled);
							cursor.m_pointStyle.xmhze = tempColor2;
							cursor.m_pointStyle.xmhzf = tempColor3;
							cursor.m_pointStyle.xmiaw = tempColor4;
							cursor.m_pointStyle.xmiav = tempColor5;
							cursor.m_pointStyle.xmiax = tempColor6;
							m_rd.SetClipRect(clipRect);
						}
					} else {
						// The unhighlighted path draws the line in the base colour and the
						// tracking points with the point style unchanged.
						float x = (float)(cursor.xmies.Left + cursor.m_lineStyle.m_dWidth / 2);
						m_rd.MakeLineDrawData(ref cursor.xmier, new PointFloat[] { new PointFloat(x, cursor.xmies.Top), new PointFloat(x, cursor.xmies.Bottom) }, true, (float)cursor.m_lineStyle.m_dWidth, cursor.m_lineStyle.m_enumPattern, cursor.m_lineStyle.m_iPatternScale, cursor.m_lineStyle.m_enumAntiAliasing, cursor.m_lineStyle.xmhzk.ToArgb(), cursor.m_lineStyle.xmhzv, false, false);
						m_rd.DrawWithDrawData(cursor.xmier);
						//Point tracking, if cursor style is point tracking.
						if (cursor.m_enumStyle == CursorStyle.PointTracking) {
							RectangleRD clipRect = m_rd.GetClipRect();
							m_rd.SetClipRect(m_viewXY.xmigl);
							bool highlightPointShapeEnabled = m_rd.AntiAliasActive();
							if (highlightPointShapeEnabled != cursor.m_pointStyle.m_bAntialiasing)
								m_rd.EnableAntiAlias(cursor.m_pointStyle.m_bAntialiasing);
							Arction.RenderingEngine.DrawData drawData = null;
							PointShapeData psd = ExtensionsClass.jdpdl(cursor.m_pointStyle);
							foreach (PointInt point in ints) {
								m_rd.UpdatePointShapeDrawData(ref drawData, point.X, point.Y, psd);
								m_rd.DrawWithDrawData(drawData);
								psd.OnlyPositionChanged = true;
								psd.position2D.X = point.X;
								psd.position2D.Y = point.Y;
							}
							Arction.RenderingEngine.DrawData.Dispose(drawData);
							if (highlightPointShapeEnabled != cursor.m_pointStyle.m_bAntialiasing)
								m_rd.EnableAntiAlias(highlightPointShapeEnabled);
							m_rd.SetClipRect(clipRect);
						}
					}
				}
				//Calculate mouse hit regions for point shapes.
				cursor.xmiet.Clear();
				// Each region is the point shape's width and height, grown by the border width on
				// every side and centred on the point.
				float border = (float)cursor.m_pointStyle.m_dBorderWidth;
				foreach (PointInt point in ints) {
					if (cursor.m_pointStyle.m_enumShape == Shape.Flag || cursor.m_pointStyle.m_enumShape == Shape.FlagLightning) {
						float xRender;
						float yRender;
						// Flag shapes shift the region right by half the width plus half the body
						// thickness, and up by half the height. For width 10, height 20, body 2
						// and border 1 at (50,50), the region is at (50,29) with size 12x22.
						xRender = (float)-(cursor.m_pointStyle.m_dHeight / 2);
						yRender = (float)(cursor.m_pointStyle.m_dWidth / 2 + cursor.m_pointStyle.m_dBodyThickness / 2);
						region = new RectangleRD((float)(point.X - cursor.m_pointStyle.m_dWidth / 2 - border + yRender),
							(float)(point.Y - cursor.m_pointStyle.m_dHeight / 2 - border + xRender),
							(float)(cursor.m_pointStyle.m_dWidth + 2 * border),
							(float)(cursor.m_pointStyle.m_dHeight + 2 * border));
					} else {
						region = new RectangleRD((float)(point.X - cursor.m_pointStyle.m_dWidth / 2 - border),
							(float)(point.Y - cursor.m_pointStyle.m_dHeight / 2 - border),
							(float)(cursor.m_pointStyle.m_dWidth + 2 * border),
							(float)(cursor.m_pointStyle.m_dHeight + 2 * border));
					}
					cursor.xmiet.Add(region);
				}
			}
		}
	}
}
