/*
 * Tracks line-series cursors against block-based and high/low series on one X axis and draws what
 * they hit. TrackBlockSeriesCursor first solves the data point at the cursor's X value. If that is
 * skipped or fails, it solves from the snapped pixel instead, then hands both result structs to
 * DrawSeriesCursorTracking. That method optionally snaps to a data point and updates by-ref state
 * shared across calls, which keeps the snapped X value nearest nXValueForPixel; it then draws a
 * horizontal hair-cross band or appends a tracked point. The high/low methods collect series on an
 * axis and pass them to khrwx or khrxd, DrawHighLowSeriesFill paints one series' fill, limit bands
 * and highlight overlay, and IsPositionOver tests a point against dsuza and dsuyz.
 */
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;

namespace Arction.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// Handles one block series for one cursor; a series that is hidden, has cursor tracking
		/// disabled, or whose qqffl is not this axis returns without touching any ref argument. Two
		/// result structs exist because digital series use their own result type, and from here on
		/// only the one matching the series kind is read.
		/// </summary>
		private void TrackBlockSeriesCursor(
			Arction.WinForms.Charting.Axes.AxisX axis,
			double xCoordParamA,
			double xCoordParamB,
			LineSeriesCursor lineSeriesCursor,
			List<PointInt> listCursorTrackingTrackedPoints,
			float xSnapped,
			ref bool bFirstSnappedSet,
			ref double xValueFirstSnapped,
			double nXValueForPixel,
			ref double minDiffBetweenSeriesX,
			Arction.WinForms.Charting.SeriesXY.BlockSeriesBase serie,
			bool bEmulateHairCrossBasedOnAntialiasingState = true)
		{
			if (serie.m_bVisible && serie.m_bEnableCursorTracking)
			{
				if (serie.qqffl == axis)
				{
					// Local copy handed by ref to the draw step, so that step can move the snapped
					// pixel freely.
					float xSnap = xSnapped;

					// Both results start as NoPointsFound, so if the value-based solve below is
					// skipped or fails, the pixel-based fallback runs.
					LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult()
					{
						SolveStatus = LineSeriesSolveStatus.NoPointsFound,
					};
					DigitalLineSeriesCoordinateSolveResult digitalLineSeriesSolveResult = new DigitalLineSeriesCoordinateSolveResult()
					{
						SolveStatus = LineSeriesSolveStatus.NoPointsFound,
					};

					// The value-based solve is skipped only when qqfwk is already non-negative and
					// snapping to points is on; that case goes straight to the pixel-based
					// fallback.
					if (!(0 <= serie.qqfwk && lineSeriesCursor.m_bSnapToPoints))
					{
						if (serie is DigitalLineSeries)
						{
							DigitalLineSeries digitalLineSeries = serie as DigitalLineSeries;
							// NearestDataPointIndex can lie on either side of the cursor, so the
							// branches below decide which index becomes MinIndex.
							DigitalLineSeriesValueSolveResult digitalLineSeriesValueSolveResult = digitalLineSeries.SolveYValueAtXValue(lineSeriesCursor.m_dXValue);
							if (digitalLineSeriesValueSolveResult.SolveStatus == DigitalLineSeriesSolveStatus.OK)
							{
								digitalLineSeries.ujsfm = digitalLineSeriesValueSolveResult.NearestDataPointIndex;

								if (lineSeriesCursor.m_bSnapToPoints)
								{
									digitalLineSeriesSolveResult.MinIndex = digitalLineSeriesValueSolveResult.NearestDataPointIndex;
								}
								else
								{
									// Without snapping, a cursor left of the nearest point steps
									// back one index, so MinIndex is the point at or before the
									// cursor, clamped at 0. Example: nearest index 5 at X 10.0 and
									// cursor at 9.6 give MinIndex 4; nearest index 0 stays 0.
									if (lineSeriesCursor.m_dXValue < digitalLineSeriesValueSolveResult.NearestX)
									{
										digitalLineSeriesSolveResult.MinIndex = (0 < digitalLineSeriesValueSolveResult.NearestDataPointIndex) ? (digitalLineSeriesValueSolveResult.NearestDataPointIndex - 1) : 0;
									}
									else
									{
										digitalLineSeriesSolveResult.MinIndex = digitalLineSeriesValueSolveResult.NearestDataPointIndex;
									}
								}
								digitalLineSeriesSolveResult.PointCount = 1;

								PointDouble2D pt = new PointDouble2D();

								// Segment and waveform indices are seeded from qqfuk and qqfwc and
								// passed by ref to ibbkg, which may move them while locating the
								// point.
								int nNearestSegmentIndex = digitalLineSeries.qqfuk;
								int nNearestWaveformIndex = digitalLineSeries.qqfwc[nNearestSegmentIndex];

								// Segment limiting applies when either m_eLimitYToSegment is not
								// None or m_bLimitYToStackSegment is set.
								bool bYLimitedToSegment = false;

								//Get coordinates
								if (digitalLineSeries.m_eLimitYToSegment != LimitYToSegment.None || digitalLineSeries.m_bLimitYToStackSegment)
								{
									bYLimitedToSegment = true;
								}

								// When no step-back happened, the Y pixel comes from the solved
								// YMin; otherwise it comes from the point fetched at MinIndex. In
								// both cases m_dOffset is added before conversion, and the X pixel
								// comes from axis.mhwpt with the two coordinate parameters.
								if (digitalLineSeriesSolveResult.MinIndex == digitalLineSeriesValueSolveResult.NearestDataPointIndex)
								{
									if (digitalLineSeries.ibbkg(digitalLineSeriesSolveResult.MinIndex, ref nNearestSegmentIndex, ref nNearestWaveformIndex, out pt, bYLimitedToSegment))
									{
										digitalLineSeriesSolveResult.CoordTop = digitalLineSeriesSolveResult.CoordBottom = digitalLineSeries.qqffm.egjfl(digitalLineSeriesValueSolveResult.YMin + digitalLineSeries.m_dOffset);
										digitalLineSeriesSolveResult.NearestX = (float)axis.mhwpt(pt.X, xCoordParamA, xCoordParamB);
									}
								}
								else
								{
									//Seek for another value index. This happens only when user drags cursor outside of series.
									PointDouble2D pt2;
									if (digitalLineSeries.ibbkg(digitalLineSeriesSolveResult.MinIndex, ref nNearestSegmentIndex, ref nNearestWaveformIndex, out pt2, bYLimitedToSegment))
									{
										digitalLineSeriesSolveResult.CoordTop = digitalLineSeriesSolveResult.CoordBottom = digitalLineSeries.qqffm.egjfl(pt2.Y + digitalLineSeries.m_dOffset);
										digitalLineSeriesSolveResult.NearestX = (float)axis.mhwpt(pt2.X, xCoordParamA, xCoordParamB);
									}
								}

								digitalLineSeriesSolveResult.SolveStatus = LineSeriesSolveStatus.OK;
							}
						}
						else
						{
							// Non-digital path mirroring the digital one, except that the
							// step-back rule applies whether or not snapping is on.
							LineSeriesValueSolveResult valueSolveResult = serie.SolveYValueAtXValue(lineSeriesCursor.m_dXValue);
							if (valueSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
							{
								// The nearest index is kept in qqfwk, which the check at the top
								// of this block reads on later calls.
								serie.qqfwk = valueSolveResult.NearestDataPointIndex;

								if (lineSeriesCursor.m_dXValue < valueSolveResult.NearestX)
								{
									solveResult.MinIndex = (0 < valueSolveResult.NearestDataPointIndex) ? (valueSolveResult.NearestDataPointIndex - 1) : 0;
								}
								else
								{
									solveResult.MinIndex = valueSolveResult.NearestDataPointIndex;
								}
								solveResult.PointCount = 1;

								if (solveResult.MinIndex == valueSolveResult.NearestDataPointIndex)
								{
									serie.uiqhu(solveResult.MinIndex, out PointDouble2D pt);
									solveResult.CoordTop = solveResult.CoordBottom = serie.qqffm.egjfl(valueSolveResult.YMin + serie.m_dOffset);
									solveResult.NearestX = (float)axis.mhwpt(pt.X, xCoordParamA, xCoordParamB);
								}
								else
								{
									//Seek for another value index. This happens only when user drags cursor outside of series.
									serie.uiqhu(solveResult.MinIndex, out PointDouble2D ptTemp);
									solveResult.CoordTop = solveResult.CoordBottom = serie.qqffm.egjfl(ptTemp.Y + serie.m_dOffset);
									solveResult.NearestX = (float)axis.mhwpt(ptTemp.X, xCoordParamA, xCoordParamB);
								}

								solveResult.SolveStatus = LineSeriesSolveStatus.OK;
							}
						}
					}
					// Fallback when the matching result is still not OK: solve from the snapped
					// pixel xSnapped, through ibbko for digital series and njhhg for the rest.
					if (!(serie is DigitalLineSeries ? digitalLineSeriesSolveResult.SolveStatus == LineSeriesSolveStatus.OK : solveResult.SolveStatus == LineSeriesSolveStatus.OK))
					{
						if (serie is DigitalLineSeries)
						{
							digitalLineSeriesSolveResult = (serie as DigitalLineSeries).ibbko(xSnapped);
						}
						else
						{
							//Most probably the cursor is outside of series. Do linear search.
							solveResult = serie.njhhg(xSnapped);
						}
					}

					// Always called; DrawSeriesCursorTracking itself returns early when the
					// matching result is not OK. serie.qqfef is the colour used later for
					// hair-cross colour mixing.
					DrawSeriesCursorTracking(axis, xCoordParamA, xCoordParamB, lineSeriesCursor, listCursorTrackingTrackedPoints, ref bFirstSnappedSet, ref xValueFirstSnapped, nXValueForPixel, ref minDiffBetweenSeriesX, serie, serie.qqfef, ref xSnap, ref solveResult, ref digitalLineSeriesSolveResult, bEmulateHairCrossBasedOnAntialiasingState);
				}
			}
		}

		/// <summary>
		/// Reads only the result that matches the series kind. With snapping, it refines MinIndex,
		/// NearestX, CoordTop and CoordBottom per series type and updates bFirstSnappedSet,
		/// xValueFirstSnapped and minDiffBetweenSeriesX; the first series to snap always sets them,
		/// and later ones replace them only when strictly closer to nXValueForPixel. It then draws
		/// a hair-cross band or records a tracked point.
		/// </summary>
		private void DrawSeriesCursorTracking(
			Arction.WinForms.Charting.Axes.AxisX axis,
			double xCoordParamA,
			double xCoordParamB,
			LineSeriesCursor lineSeriesCursor,
			List<PointInt> listCursorTrackingTrackedPoints,
			ref bool bFirstSnappedSet,
			ref double xValueFirstSnapped,
			double nXValueForPixel,
			ref double minDiffBetweenSeriesX,
			Arction.WinForms.Charting.SeriesXY.SeriesBaseXY serie,
			Arction.RenderingDefinitions.ColorRD lineColor,
			ref float xSnap,
			ref LineSeriesCoordinateSolveResult solveResult,
			ref DigitalLineSeriesCoordinateSolveResult digitalLineSeriesSolveResult,
			bool bEmulateHairCrossBasedOnAntialiasingState = true)
		{
			bool isDigitalLineSeries = serie is DigitalLineSeries;
			if (isDigitalLineSeries)
			{
				if (digitalLineSeriesSolveResult.SolveStatus != LineSeriesSolveStatus.OK)
					return;
			}
			else
			{
				if (solveResult.SolveStatus != LineSeriesSolveStatus.OK)
					return;
			}

			if (lineSeriesCursor.m_bSnapToPoints)
			{
				if (serie is PointLineSeries)
				{
					PointLineSeries pointLineSeries = serie as PointLineSeries;

					// PointLineSeries snapping scans forward from the solved index while the X
					// distance to the cursor strictly shrinks, stopping at the first
					// non-improvement or an exact hit. Example: cursor X 3.2 with points at X 1,
					// 2, 3, 4 from index 0 gives distances 2.2, 1.2, 0.2 and 0.8, so it stops at
					// index 2.
					int nOldIndex = solveResult.MinIndex;
					int minIndex = nOldIndex;

					// m_points is read when m_pointsType is NextValueIndexToIndex and
					// m_pointsWithErrors otherwise; every access below repeats that choice.
					double minDiff = pointLineSeries.m_pointsType == PointLineSeries.PointsType.NextValueIndexToIndex ? System.Math.Abs(pointLineSeries.m_points[nOldIndex].X - lineSeriesCursor.m_dXValue) : System.Math.Abs(pointLineSeries.m_pointsWithErrors[nOldIndex].X - lineSeriesCursor.m_dXValue);
					//Seek the nearest index
					if (0 < minDiff)
					{
						for (int i = solveResult.MinIndex + 1; i < pointLineSeries.qqfqo; i++)
						{
							double newDiff = pointLineSeries.m_pointsType == PointLineSeries.PointsType.NextValueIndexToIndex ? System.Math.Abs(pointLineSeries.m_points[i].X - lineSeriesCursor.m_dXValue) : System.Math.Abs(pointLineSeries.m_pointsWithErrors[i].X - lineSeriesCursor.m_dXValue);

							if (!(newDiff < minDiff))
								break;

							minDiff = newDiff;
							minIndex = i;

							if (newDiff == 0)
								break;
						}
					}

					// Y comes from qqffm.egjfl and the X pixel from qqffl.mhwpr, truncated to int.
					float newCoordTop = solveResult.CoordTop;
					float newCoordBottom = solveResult.CoordBottom;

					solveResult.MinIndex = minIndex;
					if (pointLineSeries.m_pointsType == PointLineSeries.PointsType.NextValueIndexToIndex)
					{
						newCoordBottom = newCoordTop = pointLineSeries.qqffm.egjfl(pointLineSeries.m_points[minIndex].Y);
						solveResult.NearestX = (int)pointLineSeries.qqffl.mhwpr(pointLineSeries.m_points[minIndex].X, false);
					}
					else
					{
						newCoordBottom = newCoordTop = pointLineSeries.qqffm.egjfl(pointLineSeries.m_pointsWithErrors[minIndex].Y);
						solveResult.NearestX = (int)pointLineSeries.qqffl.mhwpr(pointLineSeries.m_pointsWithErrors[minIndex].X, false);
					}

					// Coordinates are overwritten only when the scan moved the index; otherwise
					// the earlier solved CoordTop and CoordBottom stay.
					if (nOldIndex != solveResult.MinIndex)
					{
						solveResult.CoordTop = newCoordTop;
						solveResult.CoordBottom = newCoordBottom;
						solveResult.PointCount = 1;
					}

					// Example for the cross-series comparison: a stored minimum of 0.5 is replaced
					// when this series' snapped X lies 0.3 from nXValueForPixel.
					double newX = pointLineSeries.m_pointsType == PointLineSeries.PointsType.NextValueIndexToIndex ? pointLineSeries.m_points[solveResult.MinIndex].X : pointLineSeries.m_pointsWithErrors[solveResult.MinIndex].X;
					double newDiffX = System.Math.Abs(nXValueForPixel - newX);
					if (!bFirstSnappedSet || newDiffX < minDiffBetweenSeriesX)
					{
						bFirstSnappedSet = true;
						xValueFirstSnapped = newX;
						minDiffBetweenSeriesX = newDiffX;
					}
				}
				else if (serie is SampleDataSeries)
				{
					SampleDataSeries sampleDataSeries = serie as SampleDataSeries;
					// Rounds to the nearest sample by adding 0.5 before truncation. Example: first
					// timestamp 0, frequency 100 and cursor X 0.127 give 12.7 + 0.5 = 13.2, so
					// index 13. This branch does not touch the shared snapped-X state.
					int nIndexExpectedSnap = (int)((lineSeriesCursor.m_dXValue - sampleDataSeries.m_dFirstSampleTimeStamp) * sampleDataSeries.m_dSamplingFrequency + 0.5);
					// Applied only when the index differs from MinIndex and lies within [0,
					// qqfqo).
					if (solveResult.MinIndex != nIndexExpectedSnap && 0 <= nIndexExpectedSnap && nIndexExpectedSnap < sampleDataSeries.qqfqo)
					{
						solveResult.NearestX = (float)System.Math.Round(axis.mhwpt(nIndexExpectedSnap / sampleDataSeries.m_dSamplingFrequency + sampleDataSeries.m_dFirstSampleTimeStamp, xCoordParamA, xCoordParamB));
						solveResult.MinIndex = nIndexExpectedSnap;

						//Calculate CoordTop
						if (sampleDataSeries.m_enumSampleFormat == SampleFormat.DoubleFloat)
						{
							// The sample array is chosen by m_enumSampleFormat: the double array
							// for DoubleFloat, the single array otherwise.
							solveResult.CoordTop = solveResult.CoordBottom = sampleDataSeries.qqffm.ValueToCoord(sampleDataSeries.m_aSamplesDouble[nIndexExpectedSnap], false);
						}
						else
						{
							solveResult.CoordTop = solveResult.CoordBottom = sampleDataSeries.qqffm.ValueToCoord(sampleDataSeries.m_aSamplesSingle[nIndexExpectedSnap], false);
						}
						solveResult.PointCount = 1;
					}
				}
				else if (isDigitalLineSeries)
				{
					DigitalLineSeries digitalLineSeries = serie as DigitalLineSeries;

					// Truncation picks the sample at or left of the cursor, and then the nearer
					// pixel decides between it and the next one. Example: frequency 10, first
					// timestamp 0 and X 0.47 give nIndex 4; pixels for 0.4 and 0.5 are compared
					// with the earlier NearestX.
					long nIndex = (long)((lineSeriesCursor.m_dXValue - digitalLineSeries.m_dFirstSampleTimeStamp) * digitalLineSeries.m_dSamplingFrequency);
					if (nIndex >= 0 && nIndex < digitalLineSeries.ujsex)
					{
						float xPixelSnappedLeft = (float)System.Math.Round(axis.mhwpt(nIndex / digitalLineSeries.m_dSamplingFrequency + digitalLineSeries.m_dFirstSampleTimeStamp, xCoordParamA, xCoordParamB));
						float xPixelSnappedRight = (float)System.Math.Round(axis.mhwpt((nIndex + 1) / digitalLineSeries.m_dSamplingFrequency + digitalLineSeries.m_dFirstSampleTimeStamp, xCoordParamA, xCoordParamB));

						//Tune: if right side pixel is closer to previous calculated value then use right side simple index instead of left
						if (System.Math.Abs(xPixelSnappedLeft - digitalLineSeriesSolveResult.NearestX) < System.Math.Abs(xPixelSnappedRight - digitalLineSeriesSolveResult.NearestX))
						{
							digitalLineSeriesSolveResult.MinIndex = nIndex;
						}
						else
						{
							digitalLineSeriesSolveResult.MinIndex = nIndex + 1;
						}

						// The X value is rebuilt from the chosen index, and Y comes from ycggk
						// plus m_dOffset. NearestX is not updated here, so xSnap keeps the earlier
						// solved pixel.
						double xValueSnapped = digitalLineSeriesSolveResult.MinIndex / digitalLineSeries.m_dSamplingFrequency + digitalLineSeries.m_dFirstSampleTimeStamp;
						double yValueSnapped = digitalLineSeries.ycggk(digitalLineSeriesSolveResult.MinIndex).Y;
						digitalLineSeriesSolveResult.CoordTop = digitalLineSeriesSolveResult.CoordBottom = digitalLineSeries.qqffm.ValueToCoord(yValueSnapped + digitalLineSeries.m_dOffset, false);
						digitalLineSeriesSolveResult.PointCount = 1;

						double newDiffX = System.Math.Abs(nXValueForPixel - xValueSnapped);
						if (!bFirstSnappedSet || newDiffX < minDiffBetweenSeriesX)
						{
							bFirstSnappedSet = true;
							xValueFirstSnapped = xValueSnapped;
							minDiffBetweenSeriesX = newDiffX;
						}
					}
				}
				else if (serie is SampleDataBlockSeries)
				{
					// Same left/right scheme as the digital branch, bounded by qqfqo, with Y read
					// through njhgt.
					SampleDataBlockSeries sampleDataSeries = serie as SampleDataBlockSeries;
					int nIndex = (int)((lineSeriesCursor.m_dXValue - sampleDataSeries.m_dFirstSampleTimeStamp) * sampleDataSeries.m_dSamplingFrequency);
					if (nIndex >= 0 && nIndex < sampleDataSeries.qqfqo)
					{
						float xPixelSnappedLeft = (float)System.Math.Round(axis.mhwpt(nIndex / sampleDataSeries.m_dSamplingFrequency + sampleDataSeries.m_dFirstSampleTimeStamp, xCoordParamA, xCoordParamB));
						float xPixelSnappedRight = (float)System.Math.Round(axis.mhwpt((nIndex + 1) / sampleDataSeries.m_dSamplingFrequency + sampleDataSeries.m_dFirstSampleTimeStamp, xCoordParamA, xCoordParamB));

						//Tune: if right side pixel is closer to previous calculated value then use right side simple index instead of left
						if (System.Math.Abs(xPixelSnappedLeft - solveResult.NearestX) < System.Math.Abs(xPixelSnappedRight - solveResult.NearestX))
						{
							solveResult.MinIndex = nIndex;
						}
						else
						{
							solveResult.MinIndex = nIndex + 1;
						}

						double xValueSnapped = solveResult.MinIndex / sampleDataSeries.m_dSamplingFrequency + sampleDataSeries.m_dFirstSampleTimeStamp;
						double yValueSnapped;
						sampleDataSeries.njhgt(solveResult.MinIndex, out yValueSnapped);
						solveResult.CoordTop = solveResult.CoordBottom = sampleDataSeries.qqffm.ValueToCoord(yValueSnapped + sampleDataSeries.m_dOffset, false);
						solveResult.PointCount = 1;

						double newDiffX = System.Math.Abs(nXValueForPixel - xValueSnapped);
						if (!bFirstSnappedSet || newDiffX < minDiffBetweenSeriesX)
						{
							bFirstSnappedSet = true;
							xValueFirstSnapped = xValueSnapped;
							minDiffBetweenSeriesX = newDiffX;
						}
					}
				}
				else if (serie is LiteLineSeries)
				{
					// For LiteLineSeries the point is fetched with uiqhu at MinIndex when the
					// solve was OK; otherwise uiqif locates the index from the cursor's X value.
					// ptFirst starts as NaN and is filled by uiqhu in either path.
					LiteLineSeries liteLineSeries = serie as LiteLineSeries;

					int nIndex;
					PointDouble2D ptFirst = new PointDouble2D(Double.NaN, Double.NaN);
					int nNearestSegmentIndex;
					int nNearestWaveformIndex;
					if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
					{
						nNearestSegmentIndex = liteLineSeries.qqfuk;
						nNearestWaveformIndex = liteLineSeries.qqfwc[nNearestSegmentIndex];

						nIndex = solveResult.MinIndex;
						liteLineSeries.uiqhu(nIndex, ref nNearestSegmentIndex, ref nNearestWaveformIndex, out ptFirst);
					}
					else
					{
						int nNearestDataPointIndex;
						nIndex = liteLineSeries.uiqif(lineSeriesCursor.m_dXValue, out nNearestSegmentIndex, out nNearestDataPointIndex);
					}
					// The waveform index is re-read from the segment index that either path
					// produced.
					nNearestWaveformIndex = liteLineSeries.qqfwc[nNearestSegmentIndex];

					if (0 <= nIndex && nIndex < liteLineSeries.qqfqo)
					{
						if (solveResult.SolveStatus != LineSeriesSolveStatus.OK)
						{
							liteLineSeries.uiqhu(nIndex, ref nNearestSegmentIndex, ref nNearestWaveformIndex, out ptFirst);
						}

						solveResult.CoordTop = solveResult.CoordBottom = liteLineSeries.qqffm.ValueToCoord(ptFirst.Y + liteLineSeries.m_dOffset, false);
						solveResult.PointCount = 1;

						double newDiffX = ptFirst.X;

						double newXDiffFromCursor = System.Math.Abs(nXValueForPixel - newDiffX);
						if (!bFirstSnappedSet || newXDiffFromCursor < minDiffBetweenSeriesX)
						{
							bFirstSnappedSet = true;
							xValueFirstSnapped = newDiffX;
							minDiffBetweenSeriesX = newXDiffFromCursor;
						}
					}
				}

				// xSnap takes NearestX from the matching result; ycggo below receives it by ref
				// and may change it.
				if (isDigitalLineSeries)
				{
					xSnap = digitalLineSeriesSolveResult.NearestX;
				}
				else
				{
					xSnap = solveResult.NearestX;
				}

				float coordTop;
				float coordBottom;
				if (isDigitalLineSeries)
				{
					coordTop = digitalLineSeriesSolveResult.CoordTop;
					coordBottom = digitalLineSeriesSolveResult.CoordBottom;
				}
				else
				{
					coordTop = solveResult.CoordTop;
					coordBottom = solveResult.CoordBottom;
				}

				// This call passes false where the non-snapping branch passes true; its return
				// value is the Y pixel used for point tracking.
				int yHairLine = serie.ycggo(ref xSnap, isDigitalLineSeries, solveResult, digitalLineSeriesSolveResult, false, xCoordParamA, xCoordParamB);

				// Band height: with m_bIndicateTrackYRange it spans CoordTop to CoordBottom, at
				// least 1 pixel; a thin hair-cross is 1 pixel at the midpoint; otherwise it is the
				// line width centred on CoordTop. Example: width 3 and CoordTop 100 give y1 98.5
				// and height 3.
				if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking)
				{
					float lineDiameter = 1;
					//Hair cross
					float y1 = (coordTop + coordBottom) / 2.0f;
					if (lineSeriesCursor.m_bIndicateTrackYRange)
					{
						lineDiameter = coordBottom - coordTop;
						y1 = coordTop;

						if (lineDiameter < 1)
							lineDiameter = 1;
					}
					else if (lineSeriesCursor.m_bThinHairCross)
					{
						lineDiameter = 1;
					}
					else
					{
						lineDiameter = (float)lineSeriesCursor.m_lineStyle.m_dWidth;
						y1 = coordTop - lineDiameter / 2.0f;
					}

					// Horizontally the band runs from the left margin to dsuza less the right
					// margin.
					RectangleRD rectangle = new RectangleRD(m_viewXY.m_iMarginLeft, y1, dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, lineDiameter);

					Arction.RenderingDefinitions.ColorRD lineColorToUse;
					// With colour mixing, the cursor colour is blended with the series colour
					// through CalculateGradient with 40; otherwise the cursor colour is used
					// unchanged.
					if (lineSeriesCursor.m_bHairCrossColorMixing)
					{
						lineColorToUse = lineSeriesCursor.m_lineStyle.qqfef.CalculateGradient(lineColor, 40);
					}
					else
					{
						lineColorToUse = lineSeriesCursor.m_lineStyle.qqfef;
					}

					// The flag picks m_rd.DrawRect or dsvhe.oawkt. Both paths return, so a
					// hair-cross never adds a tracked point.
					if (bEmulateHairCrossBasedOnAntialiasingState)
					{
						m_rd.DrawRect(rectangle, lineColorToUse);
						return;
					}
					dsvhe.oawkt(rectangle, lineColorToUse);
					return;
				}
				else if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
				{
					// Point tracking records xSnap truncated to int together with yHairLine;
					// styles other than these two draw nothing.
					listCursorTrackingTrackedPoints.Add(new PointInt((int)xSnap, yHairLine));
				}
			}
			else
			{
				// Without snapping, ycggo supplies the Y pixel directly, and int.MinValue means
				// there is nothing to draw.
				int yHairLine = serie.ycggo(ref xSnap, isDigitalLineSeries, solveResult, digitalLineSeriesSolveResult, true, xCoordParamA, xCoordParamB);
				if (yHairLine == int.MinValue)
					return;

				if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking)
				{
					float lineDiameter = 1;
					//Hair cross
					float y1 = yHairLine;
					if (lineSeriesCursor.m_bIndicateTrackYRange)
					{
						// Digital series read the digital result, as the snapping branch does.
						lineDiameter = isDigitalLineSeries ? digitalLineSeriesSolveResult.CoordBottom - digitalLineSeriesSolveResult.CoordTop : solveResult.CoordBottom - solveResult.CoordTop;
						y1 = isDigitalLineSeries ? digitalLineSeriesSolveResult.CoordTop : solveResult.CoordTop;

						if (lineDiameter < 1)
							lineDiameter = 1;
					}
					else if (lineSeriesCursor.m_bThinHairCross)
					{
						lineDiameter = 1;
					}
					else
					{
						lineDiameter = (float)lineSeriesCursor.m_lineStyle.m_dWidth;
						y1 = yHairLine - lineDiameter / 2.0f;
					}

					RectangleRD rectangle = new RectangleRD(m_viewXY.m_iMarginLeft, y1, dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, lineDiameter);

					Arction.RenderingDefinitions.ColorRD lineColorToUse;
					if (lineSeriesCursor.m_bHairCrossColorMixing)
					{
						lineColorToUse = lineSeriesCursor.m_lineStyle.qqfef.CalculateGradient(lineColor, 40);
					}
					else
					{
						lineColorToUse = lineSeriesCursor.m_lineStyle.qqfef;
					}

					if (bEmulateHairCrossBasedOnAntialiasingState)
					{
						m_rd.DrawRect(rectangle, lineColorToUse);
						return;
					}
					dsvhe.oawkt(rectangle, lineColorToUse);
					return;
				}
				else if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
				{
					listCursorTrackingTrackedPoints.Add(new PointInt((int)xSnap, yHairLine));
				}
			}
		}

		/// <summary>
		/// Returns when m_rd is null or nHighLowDataPointShowing is outside 0..1. Otherwise it
		/// gathers visible HighLowSeries and then visible AreaSeries whose qqffl is this axis, in
		/// list order, and passes them to khrwx only if at least one was found.
		/// </summary>
		private void TrackHighLowSeriesOfAxis(Arction.WinForms.Charting.Axes.AxisX axis, double xCoordParamA, double xCoordParamB, int nHighLowDataPointShowing, double recordTrackingX, int xPos)
		{
			if (m_rd == null)
				return;

			if (nHighLowDataPointShowing < 0 || nHighLowDataPointShowing > 1)
				return;

			#region Get series
			//Collect all highLow type series assigned to this axis
			System.Collections.Generic.IList<Arction.WinForms.Charting.SeriesXY.HighLowSeriesBase> listSeries = new System.Collections.Generic.List<Arction.WinForms.Charting.SeriesXY.HighLowSeriesBase>();
			{
				int nSize = m_viewXY.m_listHighLowSeries.Count;
				for (int i = 0; i < nSize; i++)
				{
					Arction.WinForms.Charting.SeriesXY.HighLowSeries serie = m_viewXY.m_listHighLowSeries[i];
					if (serie.qqffl == axis && serie.m_bVisible)
					{
						listSeries.Add(serie);
					}
				}
			}
			{
				int nSize = m_viewXY.m_listAreaSeries.Count;
				for (int i = 0; i < nSize; i++)
				{
					Arction.WinForms.Charting.SeriesXY.AreaSeries serie = m_viewXY.m_listAreaSeries[i];
					if (serie.qqffl == axis && serie.m_bVisible)
					{
						listSeries.Add(serie);
					}
				}
			}
			#endregion

			if (0 < listSeries.Count)
			{
				khrwx(
					listSeries,
					xPos, recordTrackingX, nHighLowDataPointShowing, xCoordParamA, xCoordParamB);
			}
		}

		/// <summary>
		/// Same guards as TrackHighLowSeriesOfAxis, but the series list comes from
		/// m_viewXY.GetHighLowSeriesOfAxisX and goes to khrxd with false and the axis.
		/// </summary>
		private void DrawHighLowSeriesTrackingOfAxis(Arction.WinForms.Charting.Axes.AxisX axis, double xCoordParamA, double xCoordParamB, int nHighLowDataPointShowing, double recordTrackingX, int xPos)
		{
			if (m_rd == null)
				return;

			if (nHighLowDataPointShowing < 0 || nHighLowDataPointShowing > 1)
				return;

			#region Get series
			//Collect all highLow type series assigned to this axis
			System.Collections.Generic.IList<Arction.WinForms.Charting.SeriesXY.HighLowSeriesBase> listSeries = m_viewXY.GetHighLowSeriesOfAxisX(axis);
			#endregion

			if (0 < listSeries.Count)
			{
				khrxd(
					listSeries,
					nHighLowDataPointShowing,
					axis, xCoordParamA, xCoordParamB, false, xPos);
			}
		}

		/// <summary>
		/// Bounds come from qqflk truncated to int, and qqfyb and qqfya give the band edges.
		/// m_fillReverse is used when exactly one of the Y axis being reversed and
		/// bDifferentMouseCursors holds (XOR); when both or neither hold, m_fill is used.
		/// </summary>
		private void DrawHighLowSeriesFill(Arction.WinForms.Charting.SeriesXY.HighLowSeriesBase serie, bool bDifferentMouseCursors)
		{
			float nTop = serie.qqfyb;
			float nBottom = serie.qqfya;

			int l = (int)m_viewXY.qqflk.Left;
			int t = (int)m_viewXY.qqflk.Top;
			int r = (int)m_viewXY.qqflk.Right;
			int b = (int)m_viewXY.qqflk.Bottom;

			//Check if is highlighted
			Arction.RenderingDefinitions.ColorRD mouseHighlightColor = serie.qqfxd;

			// A blinking highlight increments dsuyx and takes dsuyg as its colour; any other
			// highlight mode uses qqfxd. The highlight state is then stored in qqfem.
			bool bIsHighLighted = serie.IsHighlighted();
			if (bIsHighLighted)
			{
				if (serie.m_mouseHighlight == Highlight.Blink)
				{
					dsuyx++;
					mouseHighlightColor = dsuyg;
				}
				else
				{
					mouseHighlightColor = serie.qqfxd;
				}
			}

			serie.qqfem = bIsHighLighted;

			// The band starts at the smaller edge with an absolute height, so the edge order does
			// not matter. Example: top 80 and bottom 120 give y 80 and height 40.
			float nMin = nTop < nBottom ? nTop : nBottom;

			float nHeightAbs = System.Math.Abs(nTop - nBottom);
			if (serie.m_bUseLimits)
			{
				//Fill rectangle between axes
				Arction.RenderingDefinitions.RectangleRD rectAbs = new Arction.RenderingDefinitions.RectangleRD(l, nMin, r - l, nHeightAbs);

				if (serie.qqffm.m_bReversed ^ bDifferentMouseCursors)
				{
					khrvl(rectAbs, serie.m_fillReverse, false, m_viewXY.qqfll);
				}
				else
				{
					khrvl(rectAbs, serie.m_fill, false, m_viewXY.qqfll);
				}

				if (bIsHighLighted)
				{
					// A temporary solid, colour-only Fill with no parent is built for the overlay
					// and disposed right after it is drawn.
					Fill fill = new Fill((IChartNode)null);
					fill.qqfef = mouseHighlightColor;
					fill.m_enumStyle = RectFillStyle.ColorOnly;
					fill.m_enumGradientFillType = GradientFill.Solid;

					khrvl(m_viewXY.qqflk, fill, false, Arction.RenderingDefinitions.RectangleRD.Empty);
					fill.Dispose();
				}

				//HighLow limits - line parts
				if (serie.qqffm.m_bReversed)
				{
					// The two limit bands fill the area outside the high/low range, using qqfxe
					// and qqfxf. Which plot edge each one touches depends on whether the Y axis is
					// reversed.
					m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(l, nBottom, r - l, b - nBottom + 1), serie.qqfxe);
					m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(l, t, r - l, nTop - t + 0.5f), serie.qqfxf);
				}
				else
				{
					m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(l, t, r - l, nBottom - t), serie.qqfxe);
					m_rd.DrawRect(new Arction.RenderingDefinitions.RectangleRD(l, nTop, r - l, b - nTop + 1), serie.qqfxf);
				}
			}
			else
			{
				// Without limits, the fill covers the whole rectangle from qqflk.
				Arction.RenderingDefinitions.RectangleRD rectAbs = new Arction.RenderingDefinitions.RectangleRD(l, t, r - l, b - t);
				if (serie.qqffm.m_bReversed ^ bDifferentMouseCursors)
				{
					khrvl(rectAbs, serie.m_fillReverse, false, m_viewXY.qqfll);
				}
				else
				{
					khrvl(rectAbs, serie.m_fill, false, m_viewXY.qqfll);
				}
			}
			if (bIsHighLighted)
			{
				Fill fill = new Fill((IChartNode)null);
				fill.qqfef = mouseHighlightColor;
				fill.m_enumStyle = RectFillStyle.ColorOnly;
				fill.m_enumGradientFillType = GradientFill.Solid;

				khrvl(m_viewXY.qqflk, fill, false, m_viewXY.qqfll);
				fill.Dispose();
			}
		}

		/// <summary>
		/// Returns true, if mouse coordinates are over this control. Coordinates relative to the control.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public bool IsPositionOver(int x, int y)
		{
			// Both bounds are inclusive: x in [0, dsuza] and y in [0, dsuyz] count as over the
			// control.
			if (x < 0 || x > dsuza || y < 0 || y > dsuyz)
				return false;
			else
				return true;
		}
	}
}
