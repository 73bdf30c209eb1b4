/*
 * Finds, for a pixel X coordinate, the nearest plotted record of a line series that is progressive
 * in X, and turns it into a data-cursor value. The public solver picks a coordinate list (refine
 * or rough) and a cluster in it that covers or lies nearest to x. The internal overload solves
 * inside that cluster, or inside every covering cluster, and drops hits whose data X falls inside
 * a visible scale break. A private binary search finds the nearest record within one cluster, with
 * a helper that steps the bounds past NaN or empty records. The cursor interface method chains
 * these steps, and all reads of the filtered search arrays happen under m_lockCursorResolverData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System.Linq;
using Arction.Wpf.ChartingMVVM.LEDMarkers;
using Arction.Wpf.ChartingMVVM.SeriesXY.SummarySeries;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.DataCursor;
using System.Windows.Controls;
using System.Windows;
using Brushes = System.Windows.Media.Brushes;
using Arction.Wpf.ChartingMVVM.Linqer;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.RenderingEngine;
using Arction.Wpf.ChartingMVVM.PointMarkers2;
using Arction.Wpf.ChartingMVVM.Indicators;
using Arction.Wpf.ChartingMVVM.Unions;
using Arction.WpfSeriesXY.ExtensionMethods;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Base class for single line series which are progressive by X-value.
    /// </summary>
    [Serializable]
    [Description("Base class for single line series which are progressive by X-value.")]
    public abstract class ProgressiveSingleLineSeriesBase : PointLineSeriesBase, ISingleLineSeriesSolveResultReturningSeries, IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// Gets value at x axis coordinate.
        /// </summary>
        /// <param name="x">x axis coordinate (SeriesCoordinates).</param>
        /// <returns>Value at x axis coordinate of series.</returns>
        public abstract LineSeriesValueSolveResult SolveYValueAtXValue(double x);

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProgressiveSingleLineSeriesBase()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner view.</param>
        public ProgressiveSingleLineSeriesBase(Views.ViewXY.ViewXY owner)
            : base(owner)
        {
        }

        //Progressive functions
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            // Two-stage lookup: first decide which filtered list and cluster cover x, then hand
            // off to the internal overload. iYCoordVectorCount holds the chosen list (1 refine, 0
            // rough, -1 none) and index holds the rough cluster position; a refine hit leaves
            // index at -1, so every refine cluster is scanned later.
            int iYCoordVectorCount = -1;

            // Without an X mapping there are no coordinate vectors to search.
            if (m_xMappingCalculation == null)
            {
                return new LineSeriesCoordinateSolveResult()
                {
                    SolveStatus = LineSeriesSolveStatus.NoPointsFound
                };
            }

            if (useDIP)
            {
                // The filtered arrays are compared in pixels, so a DIP input is converted before
                // any comparison.
                x = DpiHelper.DipToPx(x, true);
            }

            int index = -1;

            // Reads of the filtered search arrays are serialized on this lock; it is released
            // before the final solve, which takes it again itself.
            lock (m_lockCursorResolverData)
            {
                //Get data series search type.
                int type;
                // A negative value means x maps to no coordinate vector. Only 1 (refine) and 0
                // (rough) are acted on below. If the value is 1 and no refine cluster spans x, the
                // rough search is not tried and the method returns NoPointsFound.
                if ((type = m_xMappingCalculation.GetYCoordVectorIndex(x)) < 0)
                {
                    //There are no matching points in this series.
                    return new LineSeriesCoordinateSolveResult()
                    {
                        SolveStatus = LineSeriesSolveStatus.NoPointsFound
                    };
                }

                //Get series search type data.
                if (type == 1)
                {
                    //Preferred refine search.
                    foreach (ArrayCoordDataBufferCluster<CoordDataBufferRecord> c in m_setFilteredRefineSearchXArray)
                    {
                        if (c != null)
                        {
                            if (c.m_iArrayBeginX <= x && x <= c.m_iArrayEndX)
                            {
                                iYCoordVectorCount = 1;
                                break;
                            }
                        }
                    }
                }
                // The rough search first looks for a cluster whose range contains x and stops
                // there. Otherwise it keeps the cluster whose nearer end is closest to x, so a
                // cursor in a gap still lands on a neighbouring cluster.
                if (iYCoordVectorCount == -1 && type == 0)
                {
                    //Rough search.
                    bool isScaleBreakVisible = m_xMappingCalculation.IsVisibleScaleBreaks(0);
                    // Smallest end-to-x distance seen so far; any cluster with a finite end
                    // distance becomes a candidate.
                    float distance = float.MaxValue;

                    for (int i = 0; i < m_setFilteredRoughSearchXArray.Count; i++)
                    {
                        ArrayCoordDataBufferCluster<CoordDataBufferRecord> c = m_setFilteredRoughSearchXArray[i];
                        // Empty arrays are skipped because the range scan below reads element 0.
                        if (c != null && c.m_coordDataArray.Length>0)
                        {
                            //Case #75300: Solve cursor results problem.
                            float rangeLowest;
                            float rangeHighest;

                            // With visible scale breaks, containment and distance use the
                            // cluster's stored begin/end coordinates instead of its first and last
                            // valid record X values.
                            if (isScaleBreakVisible)
                            {
                                //With scale breaks, use the coordinate range of this chunk
                                rangeLowest = c.m_iArrayBeginX;
                                rangeHighest = c.m_iArrayEndX;

                                if (c.m_iArrayBeginX <= x && x <= c.m_iArrayEndX)
                                {
                                    iYCoordVectorCount = 0;
                                    index = i;
                                    break;
                                }
                            }
                            else
                            {
                                //Get the beginning and ending value of this chunk
                                int cnt = 0;
                                // The first non-NaN X from the start is the cluster's low end; if
                                // every entry is NaN, the scan stops at the last element and
                                // rangeLowest stays NaN.
                                rangeLowest = c.m_coordDataArray[cnt].m_fXValue;
                                while (Tools.ChartTools.IsNAN(rangeLowest) && cnt < c.m_coordDataArray.Length - 1)
                                {
                                    cnt++;
                                    rangeLowest = c.m_coordDataArray[cnt].m_fXValue;
                                }

                                // The high end is scanned backwards only when the low scan stopped
                                // before the last element. A one-record cluster, or one whose only
                                // non-NaN X is its last, gets a NaN high end. Example: X values
                                // [NaN, 10, 20, NaN] give rangeLowest 10 and rangeHighest 20.
                                if (cnt < c.m_coordDataArray.Length - 1)
                                {
                                    cnt = c.m_coordDataArray.Length - 1;
                                    rangeHighest = c.m_coordDataArray[cnt].m_fXValue;
                                    while (Tools.ChartTools.IsNAN(rangeHighest) && cnt > 0)
                                    {
                                        cnt--;
                                        rangeHighest = c.m_coordDataArray[cnt].m_fXValue;
                                    }
                                }
                                else
                                {
                                    rangeHighest = float.NaN;
                                }

                                // Comparisons with NaN are false, so a cluster with a NaN end
                                // never matches here and is reached only through the distance
                                // fallback.
                                if (rangeLowest <= x && x <= rangeHighest)
                                {
                                    iYCoordVectorCount = 0;
                                    index = i;
                                    break;
                                }
                            }

                            // Distance to the nearer end of the cluster. A NaN end gives a NaN
                            // distance, which loses every comparison, so only finite ends count.
                            // Example: range [10, 20] and x = 25 give 15 and 5, so the cluster
                            // scores 5.
                            float distanceTemp = Math.Abs(rangeLowest - x);

                            float distanceTemp2 = Math.Abs(rangeHighest - x);
                            if (distanceTemp2 < distanceTemp)
                            {
                                distanceTemp = distanceTemp2;
                            }
                            if (distanceTemp < distance)
                            {
                                distance = distanceTemp;
                                iYCoordVectorCount = 0;
                                index = i;
                            }
                        }
                    }
                }
            }

            // Neither search picked a cluster.
            if (iYCoordVectorCount == -1)
            {
                return new LineSeriesCoordinateSolveResult()
                {
                    SolveStatus = LineSeriesSolveStatus.NoPointsFound
                };
            }

            //Solve the y coordinate...
            return SolveYCoordAtXCoord(x, iYCoordVectorCount, index);
        }
        //***
        internal LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float xValueFromLowToHigh, int arrayIndex, int scanIndex = -1)
        {
            // Solves within the list chosen by arrayIndex (1 refine, otherwise rough). With
            // scanIndex below 0, every cluster whose range contains the x value is solved and the
            // result with the smallest distance between the x value and NearestX wins; otherwise
            // only the cluster at scanIndex is solved. The result stays NoPointsFound unless some
            // cluster solve succeeds.
            PointLineSeriesBase thiss = this;


            // Default failure result, returned when the series is empty or no cluster yields a
            // result.
            LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult { CoordTop = 0, CoordBottom = 0, NearestX = 0, SolveStatus = LineSeriesSolveStatus.NoPointsFound };

            if (m_iLength < 1)
            {
                return result;
            }

            lock (m_lockCursorResolverData)
            {
                //Use refine or rough search X coordinate vector.
                List<ArrayCoordDataBufferCluster<CoordDataBufferRecord>> searchCoordinateVector = null;
                if (arrayIndex == 1)
                {
                    //Use refine search
                    searchCoordinateVector = m_setFilteredRefineSearchXArray;
                }
                else
                {
                    //Use rough search
                    searchCoordinateVector = m_setFilteredRoughSearchXArray;
                }

                if (searchCoordinateVector != null)
                {
                    LineSeriesCoordinateSolveResult resultTemp = new LineSeriesCoordinateSolveResult();

                    // int.MaxValue marks "nothing found"; the final check returns resultTemp only
                    // if some solve lowered it.
                    float closestDistance = int.MaxValue;

                    // The rough path from the public overload passes the cluster it already
                    // picked; the refine path passes -1 and scans all clusters.
                    if (scanIndex < 0)
                    {
                        //Scann all vectors
                        PointLineSeries series = thiss as PointLineSeries;
                        // The concrete series type is resolved once, so the scale-break check can
                        // map a record's MinIndex back to a data X value.
                        SampleDataSeries series2 = null;
                        if (series == null)
                        {
                            series2 = thiss as SampleDataSeries;
                        }

                        foreach (ArrayCoordDataBufferCluster<CoordDataBufferRecord> rangeCheck in searchCoordinateVector)
                        {
                            // Only clusters whose stored pixel range contains the x value are
                            // solved; overlapping clusters compete on distance.
                            if (rangeCheck != null && rangeCheck.m_iArrayBeginX <= xValueFromLowToHigh && xValueFromLowToHigh <= rangeCheck.m_iArrayEndX)
                            {
                                //Solve
                                LineSeriesCoordinateSolveResult resultTemp2 =
                                    SolveYCoordAtXCoord(xValueFromLowToHigh, rangeCheck.m_coordDataArray);

                                if (resultTemp2.SolveStatus == LineSeriesSolveStatus.OK)
                                {
                                    // A candidate replaces the current best only if it is strictly
                                    // closer; on a tie, the earlier cluster is kept.
                                    if (Math.Abs(xValueFromLowToHigh - resultTemp2.NearestX) < closestDistance)
                                    {
                                        //Closest to targeted x-value.
                                        if (m_xMappingCalculation.IsVisibleScaleBreaks(arrayIndex))
                                        {
                                            //Check if sample is inside scalebreak
                                            double xVal = double.MinValue;
                                            //Solve actual xVal from minindex property
                                            if (series != null)
                                            {
                                                // For PointLineSeries, the data X is read at
                                                // MinIndex from whichever point array m_pointsType
                                                // selects.
                                                if (series.m_pointsType == PointsType.Double)
                                                {
                                                    xVal = series.m_points[resultTemp2.MinIndex].X;
                                                }
                                                else
                                                {
                                                    xVal = series.m_pointsWithErrors[resultTemp2.MinIndex].X;
                                                }
                                            }
                                            else if (series2 != null)
                                            {
                                                // For SampleDataSeries, the data X is derived from
                                                // the first timestamp and the sampling frequency.
                                                // Example: timestamp 2.0, MinIndex 50 and frequency
                                                // 100 give 2.0 + 50/100 = 2.5.
                                                xVal = series2.m_dFirstSampleTimeStamp + (resultTemp2.MinIndex / series2.m_dSamplingFrequency);
                                            }
                                            bool sbrk = false;
                                            // Other series types keep xVal at double.MinValue and
                                            // skip the break test, so their candidates are
                                            // accepted.
                                            if (series != null || series2 != null)
                                            {
                                                foreach (ScaleBreak sb in m_xMappingCalculation.ScaleBreaksList)
                                                {
                                                    // Break bounds are exclusive: a data X equal to a
                                                    // break's begin or end is not treated as inside it.
                                                    if (sb.m_dBegin < xVal && xVal < sb.m_dEnd)
                                                    {
                                                        sbrk = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (sbrk)
                                            {
                                                // A candidate inside a break is dropped, and the
                                                // search moves on to the next cluster.
                                                continue;
                                            }
                                        }

                                        resultTemp = resultTemp2;
                                        closestDistance = Math.Abs(xValueFromLowToHigh - resultTemp2.NearestX);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        //use index to locate correct vector for target
                        LineSeriesCoordinateSolveResult res =
                            SolveYCoordAtXCoord(xValueFromLowToHigh, searchCoordinateVector[scanIndex].m_coordDataArray);

                        // The indexed cluster is solved without checking that its range contains
                        // the x value, since the rough search may have picked it only as the
                        // nearest cluster.
                        if (res.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            if (Math.Abs(xValueFromLowToHigh - res.NearestX) < closestDistance)
                            {
                                //Closest to targeted x-value.
                                resultTemp = res;
                                closestDistance = Math.Abs(xValueFromLowToHigh - res.NearestX);
                            }
                        }
                    }

                    if (closestDistance < int.MaxValue)
                    {
                        return resultTemp;
                    }
                }
            }


            return result;
        }
        //***
        private LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float xValueFromLowToHigh, CoordDataBufferRecord[] coordinateVector)
        {
            // Nearest-record search inside one cluster, relying on records ordered by X
            // coordinate: ascending, or descending when the mapping is reversed. Arrays of one or
            // two records are answered directly. Longer arrays use a binary search in which the
            // bounds move onto the midpoint rather than past it, and the search ends when the
            // midpoint equals lowIndex.
            LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };

            if (coordinateVector == null || coordinateVector.Length < 1 || m_xMappingCalculation == null)
            {
                return result;
            }

            float distanceTemp;

            // Stop condition 
            if (coordinateVector.Length == 1)
            {
                // only one point
                CoordDataBufferRecord item = coordinateVector[0];

                result.NearestX = item.m_fXValue;
                result.CoordTop = item.m_fYCoordTop;
                result.CoordBottom = item.m_fYCoordBottom;
                result.MinIndex = item.m_minIndex;
                result.PointCount = item.m_ySampleCount;
                result.SolveStatus = LineSeriesSolveStatus.OK;
                return result;
            }

            // Two records are compared directly; on equal distance, the first wins.
            if (coordinateVector.Length == 2)
            {
                // Two items only, no real tree here
                CoordDataBufferRecord item1 = coordinateVector[0];
                CoordDataBufferRecord item2 = coordinateVector[1];
                if (Math.Abs(item1.m_fXValue - xValueFromLowToHigh) <= Math.Abs(item2.m_fXValue - xValueFromLowToHigh))
                {
                    result.NearestX = item1.m_fXValue;
                    result.CoordTop = item1.m_fYCoordTop;
                    result.CoordBottom = item1.m_fYCoordBottom;
                    result.MinIndex = item1.m_minIndex;
                    result.PointCount = item1.m_ySampleCount;
                }
                else
                {
                    result.NearestX = item2.m_fXValue;
                    result.CoordTop = item2.m_fYCoordTop;
                    result.CoordBottom = item2.m_fYCoordBottom;
                    result.MinIndex = item2.m_minIndex;
                    result.PointCount = item2.m_ySampleCount;
                }

                result.SolveStatus = LineSeriesSolveStatus.OK;
                return result;
            }

            // Smallest distance among the midpoints visited on non-matching branches; result holds
            // the record that produced it.
            float notMatchDistance = int.MaxValue;

            int lowIndex = 0;
            int highIndex = coordinateVector.Length - 1;
            while (true)
            {
                //Begin of binary search.
                int midIndex = (lowIndex + highIndex) / 2;
                // Example: five ascending records with the x value between records 2 and 3. Mid 2
                // moves lowIndex to 2, mid 3 moves highIndex to 3, then mid (2+3)/2 = 2 equals
                // lowIndex and records 2 and 3 are compared.
                CoordDataBufferRecord mid = coordinateVector[midIndex];

                //Get valid non-null record.
                if (Tools.ChartTools.IsNAN(mid.m_fXValue))
                {
                    // A NaN midpoint cannot be compared, so the helper tries to move a bound onto
                    // a valid record and, on success, the loop restarts with a new midpoint. If it
                    // cannot narrow, the search falls back to the record at lowIndex.
                    if (RequestValidCoordData(xValueFromLowToHigh, coordinateVector, ref lowIndex, ref highIndex, m_xMappingCalculation.m_bReversed))
                    {
                        continue;
                    }
                    if (midIndex != lowIndex)
                    {
                        midIndex = lowIndex;
                        mid = coordinateVector[midIndex];
                    }
                }

                // The bounds are adjacent or equal. Each of the low and high records replaces
                // result's values only if it is closer to the x value than the NearestX already
                // held there, which is 0 if no midpoint has been recorded yet.
                if (midIndex == lowIndex)
                {
                    if (Math.Abs(mid.m_fXValue - xValueFromLowToHigh) < Math.Abs(result.NearestX - xValueFromLowToHigh))
                    {
                        result.NearestX = mid.m_fXValue;
                        result.CoordTop = mid.m_fYCoordTop;
                        result.CoordBottom = mid.m_fYCoordBottom;
                        result.MinIndex = mid.m_minIndex;
                        result.PointCount = mid.m_ySampleCount;
                    }
                    if (Math.Abs(coordinateVector[highIndex].m_fXValue - xValueFromLowToHigh) <
                        Math.Abs(result.NearestX - xValueFromLowToHigh))
                    {
                        mid = coordinateVector[highIndex];
                        result.NearestX = mid.m_fXValue;
                        result.CoordTop = mid.m_fYCoordTop;
                        result.CoordBottom = mid.m_fYCoordBottom;
                        result.MinIndex = mid.m_minIndex;
                        result.PointCount = mid.m_ySampleCount;
                    }

                    // The status is set to OK here even when neither bound replaced the values
                    // already in result.
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    return result;
                }

                // Records with no samples carry no usable coordinates, so they go to the helper
                // instead of steering the search.
                if (mid.m_ySampleCount > 0)
                {
                    if (mid.m_fXValue < xValueFromLowToHigh)
                    {
                        distanceTemp = xValueFromLowToHigh - mid.m_fXValue;
                        // In reversed mapping, X decreases with index, so the bound that moves is
                        // swapped.
                        if (m_xMappingCalculation.m_bReversed)
                        {
                            highIndex = midIndex;
                        }
                        else
                        {
                            lowIndex = midIndex;
                        }
                    }
                    else if (xValueFromLowToHigh < mid.m_fXValue)
                    {
                        distanceTemp = mid.m_fXValue - xValueFromLowToHigh;
                        if (m_xMappingCalculation.m_bReversed)
                        {
                            lowIndex = midIndex;
                        }
                        else
                        {
                            highIndex = midIndex;
                        }
                    }
                    else
                    {
                        //Search found exact matching X-coordinate.
                        result.NearestX = mid.m_fXValue;
                        // An exact X match ends the search at once.
                        result.CoordTop = mid.m_fYCoordTop;
                        result.CoordBottom = mid.m_fYCoordBottom;
                        result.MinIndex = mid.m_minIndex;
                        result.PointCount = mid.m_ySampleCount;
                        result.SolveStatus = LineSeriesSolveStatus.OK;
                        return result;
                    }

                    // The closest midpoint seen is kept in result, so the final bound comparison
                    // is measured against it.
                    if (distanceTemp < notMatchDistance)
                    {
                        notMatchDistance = distanceTemp;
                        result.NearestX = mid.m_fXValue;
                        result.CoordTop = mid.m_fYCoordTop;
                        result.CoordBottom = mid.m_fYCoordBottom;
                        result.MinIndex = mid.m_minIndex;
                        result.PointCount = mid.m_ySampleCount;
                    }
                }
                else
                {
                    // When the helper cannot move either bound, the loop exits and result is
                    // returned with its status still NoPointsFound.
                    if (!RequestValidCoordData(xValueFromLowToHigh, coordinateVector, ref lowIndex, ref highIndex, m_xMappingCalculation.m_bReversed))
                    {
                        //No valid coords, exit
                        break;
                    }
                }
            }

            return result;
        }
        //***
        private static bool RequestValidCoordData(
            float xValueFromLowToHigh,
            CoordDataBufferRecord[] coordinateVector,
            ref int lowIndex,
            ref int highIndex,
            bool reverse)
        {
            // Narrows the search window past records with zero samples or a NaN X. It first tries
            // to advance lowIndex to the first valid record after its current position, keeping
            // the move only if that record's X is still at or before the x value in scan order.
            // Failing that, it tries the mirror move from highIndex. It returns true when either
            // bound moved and false when neither could.
            int loIndexorig = lowIndex;

            //Find first valid scan index
            while (lowIndex < highIndex)
            {
                CoordDataBufferRecord cl = coordinateVector[lowIndex];

                if (cl.m_ySampleCount == 0 || Tools.ChartTools.IsNAN(cl.m_fXValue))
                {
                    lowIndex++;
                    continue;
                }
                // The record at the starting low bound is passed over too, because the goal is a
                // new, tighter bound.
                if (lowIndex == loIndexorig)
                {
                    //low value is valid
                    lowIndex++;
                    continue;
                }
                break;
            }


            // The move is undone if the loop stopped on a NaN record or on one beyond the x value
            // (greater when ascending, smaller when reversed). Example: ascending X [1, NaN, 4,
            // 9], low 0, high 3 and x 5: index 1 is skipped, the scan stops at 2 (X 4 ≤ 5), and
            // lowIndex becomes 2.
            if (Tools.ChartTools.IsNAN(coordinateVector[lowIndex].m_fXValue) ||
                (coordinateVector[lowIndex].m_fXValue < xValueFromLowToHigh && reverse) ||
                (xValueFromLowToHigh < coordinateVector[lowIndex].m_fXValue && !reverse))
            {
                lowIndex = loIndexorig;
            }



            //Find last valid scan index

            if (lowIndex != loIndexorig)
            {
                //low value is greater
                return true;
            }


            // The high bound is tried only when lowIndex could not move. It steps down to the last
            // valid record before the original highIndex and keeps it only if its X is at or
            // beyond the x value in scan order.
            int hiIndexorig = highIndex;

            while (lowIndex < highIndex)
            {
                CoordDataBufferRecord cl = coordinateVector[highIndex];

                if (cl.m_ySampleCount == 0 || Tools.ChartTools.IsNAN(cl.m_fXValue))
                {
                    highIndex--;
                    continue;
                }
                if (highIndex == hiIndexorig)
                {
                    //high value is valid
                    highIndex--;
                    continue;
                }
                break;
            }

            if (Tools.ChartTools.IsNAN(coordinateVector[highIndex].m_fXValue) ||
                (xValueFromLowToHigh < coordinateVector[highIndex].m_fXValue && reverse) ||
                (coordinateVector[highIndex].m_fXValue < xValueFromLowToHigh && !reverse))
            {
                highIndex = hiIndexorig;
            }


            if (highIndex != hiIndexorig)
            {
                //bad Highvalue
                return true;
            }

            //no valid scan points ...
            return false;
        }
        #region IDataCursor

        /// <summary>
        /// Data-cursor lookup that returns the data value nearest the hit position in pixels, with
        /// that point's pixel position, or NaN values when nothing qualifies. Snap mode and digital
        /// scan mode delegate to other methods. Otherwise the X solver picks the record, and either
        /// the line's step shape or the record's top/bottom pixel gives the Y.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat pHitTestPositionPx, DataCursor.DataCursor owner, out PointFloat nearestDataPointPx, out float fDistancePx)
        {
            // fDistancePx gets float.MaxValue here and is not assigned again on any path in this
            // method.
            fDistancePx = float.MaxValue;

            // Reset before any lookup, so a return that finds no record leaves no earlier hit
            // behind.
            m_iResultArrayItemIndex = -1;
            nearestDataPointPx = new PointFloat(float.NaN, float.NaN);

            if (!m_bEnableCursorTracking || !m_bVisible || m_iLength < 1)
            {
                return new PointDouble2D(double.NaN, double.NaN);
            }

            // Snapping converts the hit position from pixels to whole DIPs and delegates to the
            // overload taking integer coordinates.
            if (owner.m_bSnapToNearestDataPoint)
            {
                //Compute nearest point using simple slow method.
                int iX = (int)DpiHelper.PxToDip(pHitTestPositionPx.X, true);
                int iY = (int)DpiHelper.PxToDip(pHitTestPositionPx.Y, false);
                return GetNearestDataPoint(iX, iY, out nearestDataPointPx);
            }
            // A non-null digital scan reference array switches to the history-based lookup.
            if (m_arrayDigitalModeScanCoordReferences != null)
            {
                return DgtlLnSeriesGetNrstDtPntFromHistory(pHitTestPositionPx, owner, out nearestDataPointPx);
            }


            // The hit X is already in pixels, so useDIP stays false.
            LineSeriesCoordinateSolveResult solveResult = SolveYCoordAtXCoord(pHitTestPositionPx.X);
            if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
            {
                float fCursorx = pHitTestPositionPx.X;
                int iXVecIndex = m_xMappingCalculation.GetYCoordVectorIndex(fCursorx);

                // A second, X-and-Y based record lookup confirms that a record exists and, for a
                // visible line, seeds the step calculation with its pixel position.
                FloatPoint record = m_xMappingCalculation.GetNearestCoordRecord((int)fCursorx, (int)pHitTestPositionPx.Y, iXVecIndex, true);
                if (record != null)
                {
                    // MinIndex from the X solve, not the record, is published as the cursor's data
                    // index.
                    m_iResultArrayItemIndex = solveResult.MinIndex;

                    if (m_bLineVisible)
                    {
                        float fStepCursorX = fCursorx;
                        // StepGetY may shift the cursor X onto the line's step shape; a copy is
                        // passed by ref so the hit position itself stays intact.
                        int iStepY = StepGetY(
                            ref fStepCursorX,
                            false,
                            solveResult,
                            default(DigitalLineSeriesCoordinateSolveResult),
                            true,
                            record.x,
                            record.y,
                            record);
                        // The stepped point is used only if it moved at most 2 pixels horizontally
                        // and its Y is strictly between int.MinValue and int.MaxValue. Otherwise
                        // the method falls through to the NaN return, with m_iResultArrayItemIndex
                        // still set.
                        if (Math.Abs(fStepCursorX - pHitTestPositionPx.X) <= 2)
                        {
                            if (int.MinValue < iStepY && iStepY < int.MaxValue)
                            {
                                nearestDataPointPx = new PointFloat(fStepCursorX, iStepY);

                                double fX;
                                double fY;

                                //Convert to value
                                m_xMappingCalculation.ConvertToValue((int)fStepCursorX, out fX, false);
                                // Pixel positions are converted back to values: X through the X
                                // mapping and Y through the series' Y axis.
                                m_yAxis.ConvertToValue(iStepY, out fY);

                                var res = new PointDouble2D(fX, fY);

                                // The Y value is cached in m_dLastSeriesCursorData before
                                // returning.
                                m_dLastSeriesCursorData = res.Y;

                                return res;
                            }
                        }
                    }
                    else
                    {
                        // With the line hidden, the record's top or bottom pixel, whichever is
                        // nearer the hit Y, is used; a tie picks the bottom. Example: hit Y 100,
                        // top 90 and bottom 105 give distances 10 and 5, so 105 is chosen.
                        float fCoordY = Math.Abs(pHitTestPositionPx.Y - solveResult.CoordTop) < Math.Abs(pHitTestPositionPx.Y - solveResult.CoordBottom) ?
                                            solveResult.CoordTop : solveResult.CoordBottom;
                        nearestDataPointPx = new PointFloat(solveResult.NearestX, fCoordY);

                        double fX;
                        double fY;

                        //Convert to value
                        m_xMappingCalculation.ConvertToValue((int)solveResult.NearestX, out fX, false);
                        m_yAxis.ConvertToValue(fCoordY, out fY);

                        var res = new PointDouble2D(fX, fY);
                        m_dLastSeriesCursorData = res.Y;

                        return res;
                    }
                }
            }
            // Reached when the solve fails, no record is found, or the stepped point is rejected.
            return new PointDouble2D(double.NaN, double.NaN);
        }
        #endregion



    }
}
