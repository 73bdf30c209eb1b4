/*
 * Finds the data point of a progressive line series nearest to a screen X coordinate, for data
 * cursors and for callers that want the point's top and bottom Y coordinates. SolveYCoordAtXCoord
 * first decides which cached cursor resolver data to search: the original-dimension list when the
 * axis reports that dimension, otherwise the nearest transformed data set.
 * SolveYCoordAtXCoordFromData then runs a binary search over the chosen points in
 * SolveYCoordAtXCoordFromCoordinateData, helped by GetPartition to step over empty and NaN points.
 * Both phases lock m_lockCursorResolverData while they read the resolver lists. The data cursor
 * entry point converts the chosen coordinates back into axis values.
 */
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Arction.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Base class for single line series which are progressive by X-value by their nature - increasing X value, such as <see cref="PointLineSeries"/> and <see cref="SampleDataSeries" />.
    /// </summary>
    [Serializable]
    [Description( "Base class for single line series which are progressive by X-value." )]
    public abstract class ProgressiveSingleLineSeriesBase : PointLineSeriesBase, ISingleLineSeriesSolveResultReturningSeries, IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// Solve Y value at given X value.
        /// </summary>
        public abstract LineSeriesValueSolveResult SolveYValueAtXValue( double x );

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProgressiveSingleLineSeriesBase() : base() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProgressiveSingleLineSeriesBase( ViewXY owner ) : base( owner ) { }

        /// <summary>
        /// Solve Y coordinate at given X coordinate. Returns LineSeriesCoordinateSolveResult.
        /// </summary>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord( float x, bool useDIP = false )
        {
            // By default, data set to search is undetermined
            int iDataForSearchIndex = -1;

            // Bad pointer - nothing possible to be done
            if ( m_axisX == null )
            {
                // Without an X axis, screen coordinates cannot be matched to data dimensions, so
                // the result is an empty NoPointsFound.
                return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }

            // Use DIP
            if ( useDIP )
            {
                // The resolver data is compared against this same x below, so a DIP input is
                // converted to pixels first.
                x = DpiHelper.DipToPx( x, true );
            }

            // Determine dimension index
            int iDimensionIndex = -1;

            // LOCK
            lock ( m_lockCursorResolverData )
            {
                // Determine which dataset should be used - in original or transformed dimension
                int dimIndex = m_axisX.IsPointInOriginalAxisDimension( x );

                // No match - should not happen
                if ( dimIndex < 0 )
                {
                    // A negative dimension index matches neither dimension, so no data set is
                    // searched.
                    LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();
                    res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                    return res;
                }

                // By default, search for transformed data (INDEX = 0) - now we already know which dataset to search for
                // -1 = Undetermined yet, 0 = From transformed cursor data, 1 = From original cursor data
                if ( dimIndex == 1 )
                {
                    // Axis in ORIGINAL dimension - search has to be done indifferent way for transformed data sets and original data sets
                    foreach ( CursorResolverData<PointLineDataPoint> data in m_dataForCursorResolver )
                    {
                        // Should this data set be searched for?
                        if ( data != null && data.m_Min <= x && x <= data.m_Max )
                        {
                            // In the original dimension it is enough that some set spans x.
                            // iDimensionIndex stays -1, so the next phase scans every original set
                            // for the best match.
                            iDataForSearchIndex = 1;
                            break;
                        }
                    }
                }

                // The transformed data is searched only when the axis reports dimension 0. If it
                // reported 1 and no original set spans x, the index stays -1 and the call ends
                // with NoPointsFound.
                if ( iDataForSearchIndex == -1 && dimIndex == 0 )
                {
                    // The log-hybrid check is made once for dimension 0, outside the loop, because
                    // it decides for every transformed set whether pixel ends or stored min/max
                    // bounds are used.
                    bool bIsAxisScaleLogHybrid = m_axisX.IsScaleLogHybridApplied( 0 );

                    // By default maximum distance is the largest possible
                    float fMaxDistance = float.MaxValue;

                    // Test all transformed datas
                    for ( int i = 0; i < m_dataForCursorResolverTransformed.Count; i++ )
                    {
                        // Get cursor resolver data at given index
                        var data = m_dataForCursorResolverTransformed[ i ];

                        // INDEX = 0 corresponds with TRANSFORMED data
                        if ( data != null && data.m_arrData.Length > 0 )
                        {
                            // Determine left and right coordinate
                            float fMinLeft = data.m_arrData[ 0 ].X;
                            // The first and last points are the default span for the containment
                            // and distance tests below.
                            float fMaxRight = data.m_arrData[ data.m_arrData.Length - 1 ].X;

                            // Is scale log hybrid -> Must use X values before transformation
                            if ( bIsAxisScaleLogHybrid )
                            {
                                // Exact before-transform coordinate values
                                fMinLeft = data.m_Min;
                                // Under log-hybrid scaling, the stored m_Min and m_Max replace the
                                // array ends for both the containment test and the distance
                                // ranking.
                                fMaxRight = data.m_Max;

                                // Check if point belongs directly to this data
                                if ( data.m_Min <= x && x <= data.m_Max )
                                {
                                    iDataForSearchIndex = 0;
                                    iDimensionIndex = i;
                                    break;
                                }
                            }
                            else
                            {
                                // Determine left and right coordinate, skipping NaN values
                                int ij = 0;
                                // Leading NaN X values are skipped. The scan stops at the last
                                // index even if that point is NaN too.
                                fMinLeft = data.m_arrData[ ij ].X;
                                while ( ChartTools.IsNaN( fMinLeft ) && ij < data.m_arrData.Length - 1 )
                                {
                                    ij++;
                                    fMinLeft = data.m_arrData[ ij ].X;
                                }
                                // If the leading scan reached the last index, fMaxRight becomes
                                // NaN. The containment test then fails, and the set competes only
                                // by its distance to fMinLeft. When fMinLeft is also NaN, the
                                // distance is NaN and the set never wins.
                                if ( ij < data.m_arrData.Length - 1 )
                                {
                                    ij = data.m_arrData.Length - 1;
                                    fMaxRight = data.m_arrData[ ij ].X;
                                    // Trailing NaN X values are skipped by walking back from the
                                    // end.
                                    while ( ChartTools.IsNaN( fMaxRight ) && 0 < ij )
                                    {
                                        ij--;
                                        fMaxRight = data.m_arrData[ ij ].X;
                                    }
                                }
                                else
                                {
                                    fMaxRight = float.NaN;
                                }

                                // Check if point belongs directly to this data
                                if ( fMinLeft <= x && x <= fMaxRight )
                                {
                                    // A set that directly contains x is taken at once, without
                                    // ranking the remaining sets.
                                    iDataForSearchIndex = 0;
                                    iDimensionIndex = i;
                                    break;
                                }
                            }

                            // Calculate which data is closest
                            float fDistanceToLeft = Math.Abs( fMinLeft - x );
                            // The set's distance is the smaller of the distances to its two ends.
                            // A NaN right distance fails the comparison below, so the left
                            // distance is kept.
                            float fDistanceToRight = Math.Abs( fMaxRight - x );

                            if ( fDistanceToRight < fDistanceToLeft )
                            {
                                fDistanceToLeft = fDistanceToRight;
                            }

                            // Because the comparison is strict, ties keep the earlier set. For
                            // example, sets spanning 0..100 and 200..300 with x = 140 give
                            // distances 40 and 60, so set 0 is chosen.
                            if ( fDistanceToLeft < fMaxDistance )
                            {
                                fMaxDistance = fDistanceToLeft;
                                iDataForSearchIndex = 0;
                                iDimensionIndex = i;
                            }
                        }
                    }
                }
            }
            // UNLOCK

            // No data found
            if ( iDataForSearchIndex == -1 )
            {
                // Neither dimension produced a candidate set.
                return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }

            // Solve coordinate from data
            return SolveYCoordAtXCoordFromData( x, iDataForSearchIndex, iDimensionIndex );
        }

        /// <summary>
        /// iDataForSearch 1 selects the original resolver list and any other value the transformed
        /// list. A negative iDataForSearchDimension searches every set in that list, while a valid
        /// index searches only that set. The method locks the resolver data again, so it can also
        /// be called on its own.
        /// </summary>
        internal LineSeriesCoordinateSolveResult SolveYCoordAtXCoordFromData( float xParam, int iDataForSearch, int iDataForSearchDimension = -1 )
        {
            PointLineSeriesBase s = this;

            LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();

            // Default
            res.CoordTop = 0;
            // These zeroed fields and NoPointsFound are returned whenever no set yields a point.
            res.CoordBottom = 0;
            res.NearestX = 0;
            res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            // A series with no data sets cannot have resolver points.
            if ( m_uiDataSetCount < 1 )
            {
                return res;
            }

            // LOCK
            lock ( m_lockCursorResolverData )
            {
                List<CursorResolverData<PointLineDataPoint>> liDataForSearch = null;
                if ( iDataForSearch == 1 )
                {
                    liDataForSearch = m_dataForCursorResolver;
                }
                else
                {
                    // Any value other than 1, including -1, falls through to the transformed data.
                    liDataForSearch = m_dataForCursorResolverTransformed;
                }
                if ( liDataForSearch != null )
                {
                    // State info
                    LineSeriesCoordinateSolveResult res2 = new LineSeriesCoordinateSolveResult();

                    // int.MaxValue acts as the "nothing found yet" marker. The final check returns
                    // res2 only after a candidate has lowered it.
                    float fMaxDistance = int.MaxValue;

                    // In the scan below, a set is tested only if its m_Min..m_Max range covers
                    // xParam. The test uses negated comparisons, so NaN bounds do not exclude a
                    // set.
                    if ( iDataForSearchDimension < 0 )
                    {
                        // Determine if series points should be handled as values or coordinates
                        PointLineSeries lineSeries = s as PointLineSeries;
                        SampleDataSeries sampleDataSeries = null;
                        // The concrete series type decides how a point index is mapped back to an
                        // original X value for the scale-break test. For any other type, that test
                        // is skipped.
                        if ( lineSeries is null )
                        {
                            sampleDataSeries = s as SampleDataSeries;
                        }

                        // Search the best cursor resolver data
                        foreach ( CursorResolverData<PointLineDataPoint> data in liDataForSearch )
                        {
                            // Test that point is inside of this data range X-axis-wise - basically no need to handle BEGIN/END within one dataset!
                            // Comparing min and max range of dataset is faster than comparing points one-by-one.
                            if ( data != null && !( xParam < data.m_Min ) && !( data.m_Max < xParam ) )
                            {
                                // Solve result from this data
                                LineSeriesCoordinateSolveResult resFromData = SolveYCoordAtXCoordFromCoordinateData( xParam, data.m_arrData );

                                // Found solution from data
                                // Check if the nearest is coordinate is closer than the one obtained already
                                if ( resFromData.SolveStatus == LineSeriesSolveStatus.OK )
                                {
                                    // A candidate replaces the current best only when its nearest
                                    // X is strictly closer to xParam.
                                    if ( Math.Abs( xParam - resFromData.NearestX ) < fMaxDistance )
                                    {
                                        // Should check with scale breaks?
                                        if ( m_axisX.IsScaleLogHybridApplied( iDataForSearch ) )
                                        {
                                            // Get approximate sample coordinate
                                            double dOrigCoord = double.MinValue;
                                            // dOrigCoord keeps double.MinValue only when the
                                            // series is neither type, and the scale-break loop is
                                            // skipped in that case.
                                            if ( lineSeries != null )
                                            {
                                                if ( lineSeries.m_pointsType == PointLineSeries.PointsType.Fast )
                                                {
                                                    // MinIndex is the first original point aggregated
                                                    // into the resolver point, so it indexes the series'
                                                    // point arrays directly.
                                                    dOrigCoord = lineSeries.m_points[ resFromData.MinIndex ].X;
                                                }
                                                else
                                                {
                                                    dOrigCoord = lineSeries.m_pointsWithErrors[ resFromData.MinIndex ].X;
                                                }
                                            }
                                            else if ( sampleDataSeries != null )
                                            {
                                                // For example, a first time stamp of 10, a sampling
                                                // frequency of 100 and MinIndex 200 give 10 + 2 =
                                                // 12.
                                                dOrigCoord = sampleDataSeries.m_dFirstSampleTimeStamp + ( resFromData.MinIndex / sampleDataSeries.m_dSamplingFrequency );
                                            }

                                            // Check if lies withing scale break
                                            bool bIsInScaleBreakInverted = false;
                                            if ( lineSeries != null || sampleDataSeries != null )
                                            {
                                                foreach ( ScaleBreak sc in m_axisX.m_scaleBreaks )
                                                {
                                                    // Only values strictly inside a break are rejected.
                                                    // A point exactly at m_dBegin or m_dEnd is still
                                                    // accepted.
                                                    if ( sc.m_dBegin < dOrigCoord && dOrigCoord < sc.m_dEnd )
                                                    {
                                                        bIsInScaleBreakInverted = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            // Can't use?
                                            if ( bIsInScaleBreakInverted )
                                            {
                                                // A candidate inside a scale break is dropped
                                                // without touching res2 or fMaxDistance, and the
                                                // scan moves on to the next set.
                                                continue;
                                            }
                                        }

                                        // Use
                                        res2 = resFromData;
                                        // The accepted candidate's distance becomes the bar that
                                        // later sets must beat.
                                        fMaxDistance = Math.Abs( xParam - resFromData.NearestX );
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Solve result from this data
                        LineSeriesCoordinateSolveResult resFromData = SolveYCoordAtXCoordFromCoordinateData( xParam, liDataForSearch[ iDataForSearchDimension ].m_arrData );

                        // Found solution from data
                        // Check if the nearest is coordinate is closer than the one obtained already
                        if ( resFromData.SolveStatus == LineSeriesSolveStatus.OK )
                        {
                            // With a single chosen set, no scale-break filtering is applied, and
                            // any OK result lowers the marker.
                            if ( Math.Abs( xParam - resFromData.NearestX ) < fMaxDistance )
                            {
                                res2 = resFromData;
                                fMaxDistance = Math.Abs( xParam - resFromData.NearestX );
                            }
                        }
                    }

                    // Check if really found a point
                    if ( fMaxDistance < int.MaxValue )
                    {
                        // Found
                        return res2;
                    }
                }
            }
            // UNLOCK

            return res;
        }

        /// <summary>
        /// Solve nearest point coordinates at given X coordinate from coordinate data.
        /// </summary>
        private LineSeriesCoordinateSolveResult SolveYCoordAtXCoordFromCoordinateData( float x, PointLineDataPoint[] arrDataParam )
        {
            // The status changes to OK only on the return paths below. Leaving the search loop
            // through break returns NoPointsFound.
            LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();
            res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            PointLineDataPoint[] arrData = arrDataParam;

            // Check input
            if ( arrData is null || arrData.Length < 1 || m_axisX is null )
            {
                return res;
            }

            // Only one point in data
            if ( arrData.Length == 1 )
            {
                // A single point is the answer whatever its distance from x.
                PointLineDataPoint point = arrData[ 0 ];
                res.NearestX = point.X;
                res.CoordTop = point.Top;
                res.CoordBottom = point.Bottom;
                res.MinIndex = point.AggregateFirstPointIndex;
                res.PointCount = point.AggregateCount;
                res.SolveStatus = LineSeriesSolveStatus.OK;
                return res;
            }

            // Two points in data
            if ( arrData.Length == 2 )
            {
                PointLineDataPoint condSeg = arrData[ 0 ];
                PointLineDataPoint condSeg2 = arrData[ 1 ];
                // With two points, a tie goes to the first one.
                if ( Math.Abs( condSeg.X - x ) <= Math.Abs( condSeg2.X - x ) )
                {
                    res.NearestX = condSeg.X;
                    res.CoordTop = condSeg.Top;
                    res.CoordBottom = condSeg.Bottom;
                    res.MinIndex = condSeg.AggregateFirstPointIndex;
                    res.PointCount = condSeg.AggregateCount;
                }
                else
                {
                    res.NearestX = condSeg2.X;
                    res.CoordTop = condSeg2.Top;
                    res.CoordBottom = condSeg2.Bottom;
                    res.MinIndex = condSeg2.AggregateFirstPointIndex;
                    res.PointCount = condSeg2.AggregateCount;
                }
                res.SolveStatus = LineSeriesSolveStatus.OK;
                return res;
            }

            // These float variables hold int.MaxValue so that the first real distance is always
            // smaller.
            float dDistanceCurrent = int.MaxValue;
            float fBestDistance = int.MaxValue;

            // Binary search - middle points using bisector / partitioner
            int uiMin = 0;
            // uiMin and uiMax bound an inclusive range. The searched points are assumed to be
            // ordered along X, matching the axis direction.
            int uiMax = arrData.Length - 1;
            while ( true )
            {
                // Integer division rounds the midpoint down. For example, X = 0,10,20,30,40 and x
                // = 27 give index 2 (20 < 27, so uiMin = 2), then index 3 (30 > 27, so uiMax = 3,
                // best = 30), then index 2 == uiMin. The final pair check keeps 30.
                int uiCurrent = ( uiMin + uiMax ) / 2;
                PointLineDataPoint uiCurrentPoint = arrData[ uiCurrent ];
                if ( ChartTools.IsNaN( uiCurrentPoint.X ) )
                {
                    // A NaN midpoint cannot steer the search, so the range is narrowed past empty
                    // or NaN points, and the loop retries with a new midpoint.
                    if ( GetPartition( x, arrData, ref uiMin, ref uiMax, m_axisX.m_bReversed ) )
                    {
                        continue;
                    }

                    // If partitioning failed, the midpoint is moved to uiMin, which forces the
                    // final pair comparison below and ends the search.
                    if ( uiCurrent != uiMin )
                    {
                        uiCurrent = uiMin;
                        uiCurrentPoint = arrData[ uiCurrent ];
                    }
                }

                // Search range narrowed down to its limits
                if ( uiCurrent == uiMin )
                {
                    // Find closest from two candidates - current and max

                    // Current
                    if ( Math.Abs( uiCurrentPoint.X - x ) < Math.Abs( res.NearestX - x ) )
                    {
                        // The midpoint equals uiMin once uiMin and uiMax are adjacent or equal.
                        // The current point replaces the recorded one only if strictly closer.
                        // NearestX still holds its default 0 if no earlier step recorded a point.
                        res.NearestX = uiCurrentPoint.X;
                        res.CoordTop = uiCurrentPoint.Top;
                        res.CoordBottom = uiCurrentPoint.Bottom;
                        res.MinIndex = uiCurrentPoint.AggregateFirstPointIndex;
                        res.PointCount = uiCurrentPoint.AggregateCount;
                    }

                    // Max
                    if ( Math.Abs( arrData[ uiMax ].X - x ) < Math.Abs( res.NearestX - x ) )
                    {
                        // The upper bound is then compared the same way, so on equal distance the
                        // lower point is kept.
                        uiCurrentPoint = arrData[ uiMax ];
                        res.NearestX = uiCurrentPoint.X;
                        res.CoordTop = uiCurrentPoint.Top;
                        res.CoordBottom = uiCurrentPoint.Bottom;
                        res.MinIndex = uiCurrentPoint.AggregateFirstPointIndex;
                        res.PointCount = uiCurrentPoint.AggregateCount;
                    }

                    // This pair comparison is the normal end of the search and always reports OK.
                    res.SolveStatus = LineSeriesSolveStatus.OK;
                    return res;
                }
                else if ( uiCurrentPoint.AggregateCount > 0 )
                {
                    // The half holding x is kept. On a reversed axis X falls with index, so the
                    // bound to move is swapped.
                    if ( uiCurrentPoint.X < x )
                    {
                        dDistanceCurrent = x - uiCurrentPoint.X;
                        if ( m_axisX.m_bReversed )
                        {
                            uiMax = uiCurrent;
                        }
                        else
                        {
                            uiMin = uiCurrent;
                        }
                    }
                    else if ( x < uiCurrentPoint.X )
                    {
                        dDistanceCurrent = uiCurrentPoint.X - x;
                        if ( m_axisX.m_bReversed )
                        {
                            uiMin = uiCurrent;
                        }
                        else
                        {
                            uiMax = uiCurrent;
                        }
                    }
                    else
                    {
                        // An exact X match ends the search at once.
                        res.NearestX = uiCurrentPoint.X;
                        res.CoordTop = uiCurrentPoint.Top;
                        res.CoordBottom = uiCurrentPoint.Bottom;
                        res.MinIndex = uiCurrentPoint.AggregateFirstPointIndex;
                        res.PointCount = uiCurrentPoint.AggregateCount;
                        res.SolveStatus = LineSeriesSolveStatus.OK;
                        return res;
                    }

                    // Is better?
                    if ( dDistanceCurrent < fBestDistance )
                    {
                        // Every visited non-empty midpoint is a candidate, so the closest one seen
                        // so far survives into the pair check.
                        fBestDistance = dDistanceCurrent;
                        res.NearestX = uiCurrentPoint.X;
                        res.CoordTop = uiCurrentPoint.Top;
                        res.CoordBottom = uiCurrentPoint.Bottom;
                        res.MinIndex = uiCurrentPoint.AggregateFirstPointIndex;
                        res.PointCount = uiCurrentPoint.AggregateCount;
                    }
                }
                else
                {
                    // Do partitioning
                    if ( !GetPartition( x, arrData, ref uiMin, ref uiMax, m_axisX.m_bReversed ) )
                    {
                        // An empty midpoint with nothing left to skip leaves the search without a
                        // result, and the NoPointsFound status is returned.
                        break;
                    }
                }
            }

            // One of the points
            return res;
        }

        /// <summary>
        /// Narrow the search range by skipping empty and NaN points. Returns false if the range can't be narrowed.
        /// </summary>
        private static bool GetPartition( float x, PointLineDataPoint[] arrData, ref int uiMin, ref int uiMax, bool bReverse )
        {
            // The lower bound is tried first. It moves forward to the next point after the current
            // one that is non-empty and not NaN. For example, X = 5, NaN, NaN, 12, 30 with x = 20
            // moves uiMin from 0 to 3.
            int uiInitMin = uiMin;

            // Partitioner
            while ( uiMin < uiMax )
            {
                // Empty (zero aggregate count) and NaN points are passed over without stopping.
                if ( arrData[ uiMin ].AggregateCount == 0 || ChartTools.IsNaN( arrData[ uiMin ].X ) )
                {
                    uiMin++;
                }
                else
                {
                    // The starting point itself is always stepped over, so the bound advances past
                    // at least one point.
                    if ( uiMin != uiInitMin )
                    {
                        break;
                    }

                    uiMin++;
                }
            }

            // Out of bounds?
            if ( ChartTools.IsNaN( arrData[ uiMin ].X ) || ( arrData[ uiMin ].X < x && bReverse ) || ( x < arrData[ uiMin ].X && !bReverse ) )
            {
                // The lower bound is restored if it lands on NaN or beyond x in the search
                // direction, so x always stays inside the range.
                uiMin = uiInitMin;
            }

            // Partitioned from the minimum side
            if ( uiMin != uiInitMin )
            {
                // Only one side is narrowed per call, and the caller picks a new midpoint before
                // narrowing again.
                return true;
            }

            // The upper bound is tried only when the lower bound could not move. It walks down
            // under the same rules.
            int uiInitMax = uiMax;
            while ( uiMin < uiMax )
            {
                // The walk stops at uiMin at the latest, so uiMax never drops below uiMin.
                if ( arrData[ uiMax ].AggregateCount == 0 || ChartTools.IsNaN( arrData[ uiMax ].X ) )
                {
                    uiMax--;
                }
                else
                {
                    if ( uiMax != uiInitMax )
                    {
                        break;
                    }

                    uiMax--;
                }
            }

            // Out of bounds?
            if ( ChartTools.IsNaN( arrData[ uiMax ].X ) || ( x < arrData[ uiMax ].X && bReverse ) || ( arrData[ uiMax ].X < x && !bReverse ) )
            {
                // As on the lower side, a bound that would land on NaN or on the wrong side of x
                // is restored.
                uiMax = uiInitMax;
            }

            // Can't partition any more - no possible solutions
            return ( uiMin != uiInitMin ) || ( uiMax != uiInitMax );
        }

        /// <summary>
        /// Data cursor hook that returns the nearest point in axis values, plus its screen
        /// coordinates through ptSeriesCoordTo. A NaN point means there is no match.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint( PointFloat ptClientPx, Arction.WinForms.Charting.DataCursor.DataCursor dataCursorOwner, out PointFloat ptSeriesCoordTo, out float fDistanceTo )
        {
            // fDistanceTo keeps float.MaxValue on every path in this method.
            fDistanceTo = float.MaxValue;
            // The recorded index is cleared first, so it stays -1 unless a point segment is found
            // below.
            m_cursorModeToSeriesLastUsed = -1;
            ptSeriesCoordTo = new PointFloat( float.NaN, float.NaN );

            // A disabled, invisible or empty series reports no point.
            if ( !m_bEnableCursorTracking || !m_bVisible || m_uiDataSetCount < 1 )
            {
                return new PointDouble2D( double.NaN, double.NaN );
            }

            // Find closest to certain mouse coords - convert to DIP
            if ( dataCursorOwner.m_bSnapToNearestDataPoint )
            {
                // Snapping mode hands the pointer to the DIP-based nearest-point search, truncated
                // to whole DIP units.
                var x = (int)DpiHelper.PxToDip( ptClientPx.X, true );
                var y = (int)DpiHelper.PxToDip( ptClientPx.Y, false );
                return GetNearestDataPoint( x, y, out ptSeriesCoordTo );
            }

            // Should use segments?
            if ( m_annotationPointSegmentPool != null )
            {
                // When a segment pool exists, the segment-based search replaces the X-coordinate
                // search below.
                return GetNearestDataPoint_Segments( ptClientPx, dataCursorOwner, out ptSeriesCoordTo );
            }

            // Find point close to X-coord position
            var nearestCoords = SolveYCoordAtXCoord( ptClientPx.X, false );
            // Without an OK solve result, the NaN point at the end is returned.
            if ( nearestCoords.SolveStatus == LineSeriesSolveStatus.OK )
            {
                double dValueX;
                double dValueY;
                // nearestXCoord starts at the pointer X and may be moved by the line solver
                // through the ref argument.
                float nearestXCoord = ptClientPx.X;

                // The dimension is picked from the pointer X, as SolveYCoordAtXCoord did for the
                // same coordinate.
                int dimIndex = m_axisX.IsPointInOriginalAxisDimension( nearestXCoord );

                // Coordinates are truncated to integers for the segment lookup.
                PointSegment seg = m_axisX.GetPointSegment( (int)nearestXCoord, (int)ptClientPx.Y, dimIndex, true );

                if ( seg != null )
                {
                    // The first aggregated point index of the match is kept for later use by the
                    // series.
                    m_cursorModeToSeriesLastUsed = nearestCoords.MinIndex;
                    if ( m_bLineVisible )
                    {
                        // With the line visible, the Y value comes from the drawn line at this X,
                        // using the segment's up and down line coordinates, rather than from the
                        // stored top and bottom coordinates.
                        int y = GetYCoordAtXCoordFor_ProgressiveSingleLineSeriesBase( ref nearestXCoord, false, nearestCoords, default( DigitalLineSeriesCoordinateSolveResult ), true, seg.UpLineYCoord, seg.DownLineYCoord, seg );

                        // The answer is accepted only if the solved X is within 2 pixels of the
                        // pointer and y is neither int.MinValue nor int.MaxValue. Otherwise the
                        // NaN point is returned.
                        if ( Math.Abs( nearestXCoord - ptClientPx.X ) <= 2 && int.MinValue < y && y < int.MaxValue )
                        {
                            ptSeriesCoordTo = new PointFloat( nearestXCoord, (float)y );
                            m_axisX.CoordToValue( (int)nearestXCoord, out dValueX, false );
                            m_axisY.CoordToValue( y, out dValueY );
                            PointDouble2D result = new PointDouble2D( dValueX, dValueY );
                            // The stored value is the Y axis value of the result, not a screen
                            // coordinate.
                            m_cursorModeToSeriesResult_ResultFound_CoordY = result.Y;
                            return result;
                        }
                    }
                    else
                    {
                        // Without a line, the top or bottom coordinate nearer to the pointer Y is
                        // used, and a tie picks the bottom one.
                        float fCoordY = Math.Abs( ptClientPx.Y - nearestCoords.CoordTop ) < Math.Abs( ptClientPx.Y - nearestCoords.CoordBottom ) ? nearestCoords.CoordTop : nearestCoords.CoordBottom;
                        ptSeriesCoordTo = new PointFloat( nearestCoords.NearestX, fCoordY );
                        // Here the X value comes from the matched point's X, not from the pointer.
                        m_axisX.CoordToValue( (int)nearestCoords.NearestX, out dValueX, false );
                        m_axisY.CoordToValue( fCoordY, out dValueY );
                        PointDouble2D result2 = new PointDouble2D( dValueX, dValueY );
                        m_cursorModeToSeriesResult_ResultFound_CoordY = result2.Y;
                        return result2;
                    }
                }
            }

            // This NaN point is also the result when no point segment exists at the pointer.
            return new PointDouble2D( double.NaN, double.NaN );
        }
    }
}
