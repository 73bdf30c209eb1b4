/*
 * Builds the screen-space point arrays used to draw axis grid lines, and draws the line-series
 * cursors of an XY view, as part of the chart control class. Two builders turn axis division
 * values into minor grid segments. One works from major division values; the other works from a
 * divisor-based set of values and also returns a parallel array of the data values it placed. A
 * third builder expands those segments into dash, dot or dash-dot pieces along the plot span
 * between the margins. The cursor pass converts each cursor's X value to a screen coordinate, asks
 * the tracked series for Y positions, and draws the vertical line, hair-cross bars and tracking
 * points through m_rd, saving and restoring its clip rectangle and antialias state around each
 * part. In every returned array, each two consecutive points form one line segment.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting;
using System.ComponentModel.Design;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart: UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region Cursor tracking


        /// <summary>Returns grid lines using cached access.</summary>
        private PointFloat[] GetGridLinesArrayCached(double[] majorDivisions, AxisXYBase axis, double aLengthDiv, double aLengthMag, double aStartPos, double aEndPos, float dim1, float dim2, float cache1, float cache2)
        {
            // Only one of the two casts is used below: a non-null AxisX selects the vertical-line
            // branch, and otherwise the AxisY branch runs.
            AxisX axis_x = axis as AxisX;
            AxisY axis_y = axis as AxisY;
            bool reversed = axis.m_bReversed;
            // The unswapped bounds are kept for the coordinate conversion. On a reversed axis,
            // cache1 and cache2 are swapped so the edge filters below compare against the correct
            // side.
            float cacheSwap = cache1;
            float cacheSwap2 = cache2;
            if (reversed)
            {
                float swapTemp = cache1;
                cache1 = cache2;
                cache2 = swapTemp;
            }

            // divCount is the number of minor steps per major interval. An empty list of major
            // values returns null before anything is allocated.
            int divCount = axis.m_iMinorDivCount;
            int mainDivCount = majorDivisions.Length;
            if (mainDivCount == 0)
            {
                return null;
            }
            // This is an upper bound on the line count: divCount slots for each interval between
            // majors, plus divCount on each outer side. With 5 majors and 4 minor divisions it is
            // 4*4 + 8 = 24 lines, or 48 points. The loops fill at most 4*3 + 3 + 3 = 18 lines, so
            // the array cannot overflow and is trimmed at the end.
            int capacity = (mainDivCount - 1) * divCount + 2 * divCount;

            PointFloat[] array = new PointFloat[2 * capacity];
            int nextArrayIndex = 0;
            double dPrev, dCurr, dDelta;

            dPrev = majorDivisions[0];
            dCurr = dPrev + axis.m_dMajorDivMagnitude;
            if (1 < mainDivCount)
            {
                dCurr = majorDivisions[1];
            }
            dDelta = (dCurr - dPrev) / divCount;

            // Interior minor lines: each interval between neighbouring majors is split into
            // divCount equal steps, and only the inner divCount-1 points are emitted, so the
            // majors themselves are skipped. For majors 0, 10, 20 with divCount 5, dDelta is 2 and
            // the lines land at 2, 4, 6, 8 and 12, 14, 16, 18. None of them is filtered.
            for (int iMain = 0; iMain < (mainDivCount - 1); iMain++)
            {
                dPrev = majorDivisions[iMain];
                dCurr = majorDivisions[iMain + 1];
                dDelta = (dCurr - dPrev) / divCount;

                for (int iDiv = 1; iDiv < divCount; iDiv++)
                {
                    double dLinear = dPrev + (dDelta * iDiv);
                    if (axis_x != null)
                    {
                        // X lines are vertical: the same rounded screen X is paired with dim1 and
                        // dim2 as the two Y ends of the segment.
                        float xx = MathRoutines.RoundToInt((float)axis_x.CoordToLogScreen(aLengthDiv, 0, 0, dLinear, aStartPos, aEndPos, cacheSwap, cacheSwap2));
                        array[nextArrayIndex].X = xx;
                        array[nextArrayIndex].Y = dim1;

                        array[nextArrayIndex + 1].X = xx;
                        array[nextArrayIndex + 1].Y = dim2;
                    }
                    else
                    {
                        // Y lines are horizontal: dim1 and dim2 become the X ends and the rounded
                        // screen Y is shared.
                        float yy = MathRoutines.RoundToInt(axis_y.CoordToScreen(dLinear));
                        array[nextArrayIndex].X = dim1;
                        array[nextArrayIndex].Y = yy;

                        array[nextArrayIndex + 1].X = dim2;
                        array[nextArrayIndex + 1].Y = yy;
                    }
                    // Each emitted line advances the index by two, so segment k always occupies
                    // points 2k and 2k+1.
                    nextArrayIndex += 2;
                }
            }

            //Before first main division.
            dPrev = majorDivisions[0];
            // Spacing for the outer minors comes from the first interval. When there is only one
            // major value, it falls back to the axis major division magnitude, because no second
            // value exists to measure from.
            dCurr = dPrev + axis.m_dMajorDivMagnitude;
            if (1 < mainDivCount)
            {
                dCurr = majorDivisions[1];
            }
            dDelta = (dCurr - dPrev) / divCount;
            // Minor lines below the first major step backwards from it; with majors 0, 10 and
            // divCount 5 they are at -2, -4, -6, -8. Each one is kept only if its screen position
            // passes the bound test, so lines beyond the start side are dropped rather than
            // stored.
            for (int x = 1; x < divCount; x++)
            {
                double dLinear = dPrev - (dDelta * x);

                if (axis_x != null)
                {
                    float xx = MathRoutines.RoundToInt((float)axis_x.CoordToLogScreen(aLengthDiv, 0, 0, dLinear, aStartPos, aEndPos, cacheSwap, cacheSwap2));
                    // On a normal X axis a kept line must be at or past cache1 in the increasing
                    // direction; on a reversed axis the comparison flips.
                    if ((xx >= cache1 && !reversed) || (xx <= cache1 && reversed))
                    {
                        array[nextArrayIndex].X = xx;
                        array[nextArrayIndex].Y = dim1;

                        array[nextArrayIndex + 1].X = xx;
                        array[nextArrayIndex + 1].Y = dim2;

                        nextArrayIndex += 2;
                    }
                }
                else
                {
                    float yy = MathRoutines.RoundToInt(axis_y.CoordToScreen(dLinear));
                    // The Y branch mirrors the X test but compares against cache2 instead of
                    // cache1.
                    if ((yy <= cache2 && !reversed) || (yy >= cache2 && reversed))
                    {
                        array[nextArrayIndex].X = dim1;
                        array[nextArrayIndex].Y = yy;

                        array[nextArrayIndex + 1].X = dim2;
                        array[nextArrayIndex + 1].Y = yy;

                        nextArrayIndex += 2;
                    }
                }
            }
            //After last divisions
            double lastDiv = majorDivisions[mainDivCount - 1];
            // Minor lines past the last major reuse dDelta from the first interval, not the last
            // one. With majors 0, 10, 20 and divCount 5 they are at 22, 24, 26, 28. They are
            // filtered against the far bound (cache2 for X, cache1 for Y) in the same mirrored
            // way.
            for (int x = 1; x < divCount; x++)
            {
                double dLinear = lastDiv + (dDelta * x);
                if (axis_x != null)
                {
                    float xx = MathRoutines.RoundToInt((float)axis_x.CoordToLogScreen(aLengthDiv, 0, 0, dLinear, aStartPos, aEndPos, cacheSwap, cacheSwap2));
                    if ((xx <= cache2 && !reversed) || (xx >= cache2 && reversed))
                    {
                        array[nextArrayIndex].X = xx;
                        array[nextArrayIndex].Y = dim1;

                        array[nextArrayIndex + 1].X = xx;
                        array[nextArrayIndex + 1].Y = dim2;

                        nextArrayIndex += 2;
                    }
                }
                else
                {
                    float yy = MathRoutines.RoundToInt(axis_y.CoordToScreen(dLinear));
                    if ((yy >= cache1 && !reversed) || (yy <= cache1 && reversed))
                    {
                        array[nextArrayIndex].X = dim1;
                        array[nextArrayIndex].Y = yy;

                        array[nextArrayIndex + 1].X = dim2;
                        array[nextArrayIndex + 1].Y = yy;

                        nextArrayIndex += 2;
                    }
                }
            }

            // When outer lines were filtered out, the array is trimmed to the filled length so
            // every element belongs to a segment pair.
            if (nextArrayIndex < capacity * 2)
            {
                Array.Resize(ref array, nextArrayIndex); //downsize
            }
            return array;
        }

        /// <summary>
        /// Builds minor grid segments from minorDivisions, including each division value itself.
        /// Through minorGridPositions it returns the data value of each emitted segment at that
        /// segment's index. The interval count is taken from mainDivisions, which holds two points
        /// per major line, so minorDivisions must hold at least that many values.
        /// </summary>
        private PointFloat[] GetMajorGridLinesArrayCached(PointFloat[] mainDivisions, double[] minorDivisions, bool isXaxis, int iMinorDivCount, float cache1, float cache2, float dimStart, float dimEnd, bool axisReversed, double scaleBreakDivisor, AxisBase axis, out double[] minorGridPositions)
        {
            // With no major lines, both outputs are null.
            int mainDivCount = mainDivisions.Length / 2;
            if (mainDivCount == 0)
            {
                minorGridPositions = null;
                return null;
            }
            // This is the same bound as in GetGridLinesArrayCached, but here every slot can be
            // filled. With 5 majors and 4 minor divisions, the interior loop emits up to 4*4 = 16
            // lines and each outer loop 4 more, for 24 in total.
            int capacity = (mainDivCount - 1) * iMinorDivCount + 2 * iMinorDivCount;

            PointFloat[] array = new PointFloat[2 * capacity];
            minorGridPositions = new double[capacity];
            int nextArrayIndex = 0;

            float dim;
            double dPrev, dCurr, dDelta, dLinear;

            AxisX axisX = null;
            AxisY axisY = null;
            if (isXaxis)
            {
                axisX = axis as AxisX;
            }
            else
            {
                axisY = axis as AxisY;
            }

            // Each interval starts at the division value itself (iDiv 0) and walks up in equal
            // steps. A line whose screen position falls outside dimStart..dimEnd is skipped, so
            // only on-screen lines reach the array.
            for (int iMain = 0; iMain < (mainDivCount - 1); iMain++)
            {
                dPrev = minorDivisions[iMain];
                dCurr = minorDivisions[iMain + 1];
                dDelta = (dCurr - dPrev) / iMinorDivCount;
                dLinear = minorDivisions[iMain];


                if (isXaxis)
                {
                    for (int iDiv = 0; iDiv < iMinorDivCount; iDiv++)
                    {
                        // X axis lines are vertical, spanning cache1 to cache2 in Y.
                        dim = axisX.CoordToScreen(dLinear, false, null);
                        if (dimStart <= dim && dim <= dimEnd)
                        {
                            array[nextArrayIndex].X = dim;
                            array[nextArrayIndex].Y = cache1;

                            array[nextArrayIndex + 1].X = dim;
                            array[nextArrayIndex + 1].Y = cache2;
                            // nextArrayIndex / 2 is the segment number, which keeps
                            // minorGridPositions aligned with the point pairs.
                            minorGridPositions[nextArrayIndex / 2] = dLinear;

                            nextArrayIndex += 2;
                        }
                        dLinear += dDelta;
                    }
                }
                else
                {
                    for (int iDiv = 0; iDiv < iMinorDivCount; iDiv++)
                    {
                        // The Y conversion maps into the span that starts at dimStart with length
                        // dimEnd minus dimStart; the line spans cache1 to cache2 in X.
                        dim = axisY.CoordToScreen(dLinear, dimStart, (dimEnd - dimStart));
                        if (dimStart <= dim && dim <= dimEnd)
                        {
                            array[nextArrayIndex].X = cache1;
                            array[nextArrayIndex].Y = dim;

                            array[nextArrayIndex + 1].X = cache2;
                            array[nextArrayIndex + 1].Y = dim;

                            minorGridPositions[nextArrayIndex / 2] = dLinear;

                            nextArrayIndex += 2;
                        }
                        dLinear += dDelta;
                    }
                }
            }
            // Before the first division, values step downward by a spacing derived from
            // scaleBreakDivisor. With a first value of 10, divisor 2 and 4 minor divisions, dDelta
            // is (10 - 5) / 4 = 1.25, giving 10, 8.75, 7.5 and 6.25. The lines reach toward the
            // first value divided by the divisor, stopping one step short of it.
            dLinear = minorDivisions[0];
            dDelta = (minorDivisions[0] - minorDivisions[0] / scaleBreakDivisor) / iMinorDivCount;
            for (int x = 0; x < iMinorDivCount; x++)
            {
                if (isXaxis)
                {
                    dim = axisX.CoordToScreen(dLinear, false, null);
                    if (dimStart <= dim && dim <= dimEnd)
                    {
                        array[nextArrayIndex].X = dim;
                        array[nextArrayIndex].Y = cache1;

                        array[nextArrayIndex + 1].X = dim;
                        array[nextArrayIndex + 1].Y = cache2;
                        minorGridPositions[nextArrayIndex / 2] = dLinear;

                        nextArrayIndex += 2;
                    }
                }
                else
                {
                    dim = axisY.CoordToScreen(dLinear, dimStart, (dimEnd - dimStart));
                    if (dimStart <= dim && dim <= dimEnd)
                    {
                        array[nextArrayIndex].X = cache1;
                        array[nextArrayIndex].Y = dim;

                        array[nextArrayIndex + 1].X = cache2;
                        array[nextArrayIndex + 1].Y = dim;

                        minorGridPositions[nextArrayIndex / 2] = dLinear;

                        nextArrayIndex += 2;
                    }
                }
                dLinear -= dDelta;
            }
            //after last division
            dLinear = minorDivisions[mainDivCount - 1];
            // After the last division, the spacing is the gap from the last value up to the last
            // value times the divisor, split into iMinorDivCount steps. With a last value of 100,
            // divisor 2 and 4 divisions, dDelta is 25 and the lines are at 100, 125, 150 and 175.
            dDelta = (minorDivisions[mainDivCount - 1] * scaleBreakDivisor - minorDivisions[mainDivCount - 1]) / iMinorDivCount;

            for (int x = 0; x < iMinorDivCount; x++)
            {
                if (isXaxis)
                {
                    dim = axisX.CoordToScreen(dLinear, false, null);
                    if (dimStart <= dim && dim <= dimEnd)
                    {
                        array[nextArrayIndex].X = dim;
                        array[nextArrayIndex].Y = cache1;

                        array[nextArrayIndex + 1].X = dim;
                        array[nextArrayIndex + 1].Y = cache2;
                        minorGridPositions[nextArrayIndex / 2] = dLinear;

                        nextArrayIndex += 2;
                    }
                }
                else
                {
                    dim = axisY.CoordToScreen(dLinear, dimStart, (dimEnd - dimStart));
                    if (dimStart <= dim && dim <= dimEnd)
                    {
                        array[nextArrayIndex].X = cache1;
                        array[nextArrayIndex].Y = dim;

                        array[nextArrayIndex + 1].X = cache2;
                        array[nextArrayIndex + 1].Y = dim;

                        minorGridPositions[nextArrayIndex / 2] = dLinear;

                        nextArrayIndex += 2;
                    }
                }
                dLinear += dDelta;
            }

            // Both arrays are trimmed together when lines were skipped, so minorGridPositions
            // keeps exactly one entry per segment pair.
            if (nextArrayIndex < capacity * 2)
            {
                Array.Resize(ref array, nextArrayIndex); //downsize
                Array.Resize(ref minorGridPositions, nextArrayIndex / 2); //downsize
            }

            return array;
        }

        /// <summary>
        /// Expands each grid segment of src into dashes or dots laid along the plot span between
        /// the margins. Only the even-indexed point of each src pair is read, since both ends of a
        /// grid line share the coordinate that is copied. The output is again a flat list in which
        /// points 2k and 2k+1 bound one piece.
        /// </summary>
        private PointFloat[] GetDashDotGridLinesCached(PointFloat[] src, bool Xaxis, GridOptions radGrid)
        {
            // Returns null when there is no source or when dsuza or dsuyz is not positive.
            if (src == null || (dsuza <= 0) || (dsuyz <= 0))
            {
                return null;
            }

            int n = src.Length;

            float topMain = 0;
            float bottomMain = 0;
            // For X grid lines, which are vertical, the span runs from the top margin to dsuyz
            // minus the bottom margin. For Y grid lines it runs from the left margin to dsuza
            // minus the right margin.
            if (Xaxis)
            {
                topMain = m_viewXY.m_iMarginTop;
                bottomMain = dsuyz - m_viewXY.m_iMarginBottom;
            }
            else
            {
                topMain = m_viewXY.m_iMarginLeft;
                bottomMain = dsuza - m_viewXY.m_iMarginRight;
            }

            // steps is the repeat length of one pattern, and pattern holds the start and end
            // offsets of each visible piece within it; patternLength counts pieces per repeat.
            int patternLength = 1;
            int steps = 5;
            int patternsPerLine = 1;
            float[] pattern;
            // Dash: the repeat is 5 times the pattern scale, with one piece over its first half.
            // For a span of 200 and scale 2, steps is 10 and patternsPerLine is 20, and the pieces
            // cover 0-5, 10-15, up to 190-195 from the span start.
            if (radGrid.m_enumPattern == LinePattern.Dash)
            {
                patternLength = 1;
                steps = steps * radGrid.m_iPatternScale;
                // Ceiling makes the repeats cover the whole span, so the last repeat can begin
                // inside the span and end past it.
                patternsPerLine = (int)Math.Ceiling((double)((bottomMain - topMain) / steps));
                pattern = new float[patternLength * 2];
                pattern[0] = 0f;
                pattern[1] = 0.5f * steps;
            }
            else if (radGrid.m_enumPattern == LinePattern.Dot)
            {
                patternLength = 1;
                steps = 4;
                steps = steps * radGrid.m_iPatternScale;
                patternsPerLine = (int)Math.Ceiling((double)((bottomMain - topMain) / steps));
                pattern = new float[patternLength * 2];
                pattern[0] = 0f;
                pattern[1] = 0.2f * steps;
            }
            else if (radGrid.m_enumPattern == LinePattern.DashDot)
            {
                patternLength = 2;
                steps = steps * radGrid.m_iPatternScale;
                patternsPerLine = (int)Math.Ceiling((double)((bottomMain - topMain) / steps));
                pattern = new float[patternLength * 2];
                pattern[0] = 0f;
                pattern[1] = 0.4f * steps;
                pattern[2] = 0.65f * steps;
                pattern[3] = 0.75f * steps;
            }
            else if (radGrid.m_enumPattern == LinePattern.SmallDot)
            {
                patternLength = 1;
                steps = 2;
                steps = steps * radGrid.m_iPatternScale;
                patternsPerLine = (int)Math.Ceiling((double)((bottomMain - topMain) / steps));
                pattern = new float[patternLength * 2];
                pattern[0] = 0f;
                pattern[1] = 0.5f * steps;
            }
            else
            {
                patternLength = 1;
                patternsPerLine = 1;
                pattern = new float[patternLength * 2];
                pattern[0] = 0f;
                pattern[1] = (bottomMain - topMain);
            }

            // This is the piece count per grid line. In the DashDot case, a span of 200 and scale
            // 1 gives steps 5, 40 repeats and capacity 80, so each line needs 160 points.
            int capacity = patternsPerLine * patternLength;

            //capacity * 2_points. _points can be interpreted as dash or dot.
            int divCount = n / 2;
            PointFloat[] dashDotArray = null;
            // The product test skips allocation when the span yields zero or negative repeats, and
            // the method then returns null rather than an empty array.
            if (divCount != 0 && divCount * capacity * 2 > 0)
            {
                dashDotArray = new PointFloat[divCount * capacity * 2];

                int nextArrayIndex = 0;
                for (int i = 0; i < n; i += 2)
                {
                    for (int PatternIndex = 0; PatternIndex < patternsPerLine; PatternIndex++)
                    {
                        for (int x = 0; x < patternLength * 2; x++)
                        {
                            if (Xaxis)
                            {
                                dashDotArray[nextArrayIndex].X = src[i].X;
                                // Each offset goes through ChartTools.RoundToNearestInterval with
                                // interval 1 and is then added to the repeat start, which is
                                // topMain plus PatternIndex times steps. The other coordinate is
                                // copied from the source line.
                                dashDotArray[nextArrayIndex++].Y = topMain + PatternIndex * steps + (float)ChartTools.RoundToNearestInterval(pattern[x], 1d);
                            }
                            else
                            {
                                dashDotArray[nextArrayIndex].X = topMain + PatternIndex * steps + (float)ChartTools.RoundToNearestInterval(pattern[x], 1d);
                                dashDotArray[nextArrayIndex++].Y = src[i].Y;
                            }
                        }
                    }
                }
            }
            return dashDotArray;
        }

        /// <summary>
        /// Returns true when an X screen coordinate lies left of the left margin or right of dsuza
        /// minus the right margin. Cursor tracking uses it to ignore series hits, and to skip whole
        /// cursors, that fall outside that horizontal extent.
        /// </summary>
        private bool MouseCoordinatePreviousCursorTrack(float testXCoord)
        {
            return (testXCoord < m_viewXY.m_iMarginLeft) || (testXCoord > (dsuza - m_viewXY.m_iMarginRight));
        }
        
        /// <summary>Draws the cursors assigned to the given X axis.</summary>
        private void DrawCursorsForAxis(AxisX axisX, double aLogScaleNormMin, double aLogScaleNormMax,
            bool cursorsBehindSeries, int iDepthScaleLevel)
        {
            // A null cursor list counts as empty and returns before any render state is changed.
            int curSize = (m_viewXY.m_listCursors == null) ? 0 : m_viewXY.m_listCursors.Count;
            if (curSize < 1)
            {
                return;
            }

            // Antialiasing is switched off for the whole cursor pass. Point markers switch it to
            // their own setting temporarily and restore it afterwards.
            m_rd.EnableAntiAlias(false);

            // Cursors are processed from the last in the list to the first, and each one collects
            // its own tracking vertices.
            for (int iCursor = (curSize - 1); iCursor >= 0; iCursor--)
            {
                // A cursor is skipped when its X value lies outside
                // aLogScaleNormMin..aLogScaleNormMax, or when its behind flag does not match
                // cursorsBehindSeries. Calls for behind and in-front cursors therefore draw
                // disjoint sets.
                LineSeriesCursor cursor = m_viewXY.m_listCursors[iCursor];

                //Cursor is out of x axis range or should be drawn behind series?
                if (cursor.m_dXValue < aLogScaleNormMin || (aLogScaleNormMax < cursor.m_dXValue) ||
                    cursor.m_bBehind != cursorsBehindSeries)
                {
                    continue;
                }

                if (cursor != null)
                {
                    cursor.ResetX(m_viewXY);
                }

                // The axis reference is resolved from m_iAssignXAxisIndex only when it is not
                // cached yet, and only for an index within the X axis list. An out-of-range index
                // leaves it null, so the axis match below fails for that cursor.
                if (cursor.m_pCacheXAxis == null)
                {
                    if (cursor.m_iAssignXAxisIndex >= 0)
                    {
                        if (cursor.m_iAssignXAxisIndex < ((m_viewXY.m_listXAxes == null) ? 0 : m_viewXY.m_listXAxes.Count))
                        {
                            cursor.m_pCacheXAxis = m_viewXY.m_listXAxes[cursor.m_iAssignXAxisIndex];
                        }
                    }
                }

                List<PointInt> vertices = new List<PointInt>();

                // Only visible cursors attached to the axis being drawn are rendered in this call;
                // any other cursor keeps an empty vertices list.
                if (cursor.Visible && cursor.m_pCacheXAxis == axisX)
                {
                    float dim = 0;
                    float cursorCoordinate = 0;
                    if (cursor.m_bStackedXCoord)
                    {
                        cursorCoordinate = cursor.m_pCacheXAxis.CoordToScreen(cursor.m_dXValue, aLogScaleNormMin, aLogScaleNormMax);
                    }
                    else
                    {
                        cursorCoordinate = axisX.CoordToScreen(cursor.m_dXValue, aLogScaleNormMin, aLogScaleNormMax);
                    }
                    // dim keeps the converted coordinate from before any scale break adjustment.
                    // The default series solvers below receive dim, while the line is drawn at
                    // cursorCoordinate.
                    dim = cursorCoordinate;

                    //Get cursor coordinate from the series located near scale break
                    {
                        // When the conversion gives NaN or infinity and the value lies inside a
                        // scale break, the cursor is placed at the nearer edge of the break. For a
                        // break from 100 to 200, a value of 130 uses 100, 170 uses 200, and a tie
                        // at 150 also uses 200.
                        if (ChartTools.IsNanOrInfinity(cursorCoordinate))
                        {
                            if (cursor.m_pCacheXAxis.IsCoordInScaleBreakRange(cursor.m_dXValue))
                            {
                                ScaleBreak sbreak = cursor.m_pCacheXAxis.FindScaleBreak(cursor.m_dXValue);
                                if (sbreak != null)
                                {
                                    if (Math.Abs(sbreak.m_dBegin - cursor.m_dXValue) < Math.Abs(sbreak.m_dEnd - cursor.m_dXValue))
                                    {
                                        cursorCoordinate = cursor.m_pCacheXAxis.CoordToScreen(sbreak.m_dBegin, false, null);
                                    }
                                    else
                                    {
                                        cursorCoordinate = cursor.m_pCacheXAxis.CoordToScreen(sbreak.m_dEnd, false, null);
                                    }
                                }
                            }
                        }
                    }
                    // If the coordinate is still not finite, the cursor is skipped entirely,
                    // including the marker rebuild at the end of the loop body.
                    if (ChartTools.IsNanOrInfinity(cursorCoordinate))
                    {
                        continue;
                    }

                    // Y tracking runs for the two tracking styles, and for any style when point
                    // snapping is on.
                    if (cursor.m_enumStyle == CursorStyle.HairCrossTracking || cursor.m_enumStyle == CursorStyle.PointTracking ||
                        cursor.m_bSnapToPoints)
                    {
                        //Find Y values and draw hair cross and tracking points...
                        IList<PointLineSeriesBase> lineSeriesList = m_viewXY.GetAllLineSeries();

                        // The clip is narrowed to the main margin rectangle while series are
                        // solved and hair-crosses drawn. It is restored on both exits of this
                        // block.
                        RectangleRD cacheRectMain = m_rd.GetClipRect();
                        m_rd.SetClipRect(m_viewXY.m_rdMainMarginRect);

                        // This state is shared by reference through the series helpers: drawnOnce,
                        // snapValueX and lastSnappedValueX let later series see what earlier ones
                        // snapped to. anyPointFound records whether any series hit lay inside the
                        // plot.
                        bool drawnOnce = false;
                        double snapValueX = 0;
                        double actualXValue = cursor.m_dXValue;
                        double lastSnappedValueX = 0;
                        bool anyPointFound = false;

                        //PointLineSeries
                        foreach (PointLineSeriesBase series in lineSeriesList)
                        {
                            if (series.m_bVisible && series.m_bEnableCursorTracking &&
                                series.m_pCacheXAxis == axisX)
                            {
                                // A null TrackLineSeries delegate yields null, which is not false,
                                // so a series is tracked unless the delegate returns false for it.
                                if (cursor.TrackLineSeries?.Invoke(series as Arction.WinForms.Charting.SeriesXY.ITrackable) != false)
                                {
                                    float correctCursorCoordinate = cursorCoordinate;

                                    LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult()
                                    {
                                        SolveStatus = LineSeriesSolveStatus.NoPointsFound
                                    };
                                    {
                                        // A SolveYValue delegate takes precedence; the series-type
                                        // default applies only when the delegate is null or
                                        // returns null. Freeform point-line series get no default
                                        // and stay at NoPointsFound. The first matching type test
                                        // picks the solver, checking HighLowSeriesBase before
                                        // ProgressiveSingleLineSeriesBase.
                                        LineSeriesCoordinateSolveResult? solveResult2 = cursor.SolveYValue?.Invoke(series as Arction.WinForms.Charting.SeriesXY.ITrackable);
                                        if (solveResult2.HasValue)
                                        {
                                            solveResult = solveResult2.Value;
                                            // A successful delegate solve moves the tracked
                                            // coordinate to the nearest X it reports.
                                            if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                            {
                                                correctCursorCoordinate = solveResult.NearestX;
                                            }
                                        }
                                        else if (series is FreeformPointLineSeries)
                                        {
                                            //Never default...
                                        }
                                        else if (series is HighLowSeriesBase)
                                        {
                                            solveResult = ((ISingleLineSeriesSolveResultReturningSeries)(series as HighLowSeriesBase)).SolveYCoordAtXCoord(dim, false);
                                        }

                                        else if (series is ProgressiveSingleLineSeriesBase)
                                        {
                                            solveResult = ((ISingleLineSeriesSolveResultReturningSeries)(series as ProgressiveSingleLineSeriesBase)).SolveYCoordAtXCoord(dim, false);
                                        }
                                    }

                                    // A series contributes only when its tracked coordinate is
                                    // inside the horizontal plot extent.
                                    // CheckCursorDrawing_SingleLineSeries receives the solve
                                    // result whatever its status, together with a fresh digital
                                    // result set to NoPointsFound.
                                    if (!MouseCoordinatePreviousCursorTrack(correctCursorCoordinate))
                                    {
                                        anyPointFound = true;
                                        DigitalLineSeriesCoordinateSolveResult digitalSolveResult = new DigitalLineSeriesCoordinateSolveResult()
                                        {
                                            SolveStatus = LineSeriesSolveStatus.NoPointsFound
                                        };

                                        CheckCursorDrawing_SingleLineSeries(axisX, aLogScaleNormMin, aLogScaleNormMax, cursor, vertices, 
                                            ref drawnOnce, ref snapValueX, actualXValue, ref lastSnappedValueX, series, series.m_lineStyle.m_colorPoint, 
                                            ref correctCursorCoordinate, ref solveResult, ref digitalSolveResult, true);
                                    }
                                }
                            }
                        }

                        //SampleDataSeries, DigitalLineSeries, LiteLineSeries
                        {
                            // Sample data, lite line and digital line series are enumerated
                            // together. Each goes to CheckCursorDrawing_BlockSeries with the
                            // adjusted cursorCoordinate, sharing the same snap state as the line
                            // series.
                            EnumBlockSeries enumBlockSeries = new EnumBlockSeries(m_viewXY.m_listSampleDataBlockSeries);
                            enumBlockSeries.AddRange(m_viewXY.m_listLiteLineSeries);
                            enumBlockSeries.AddRange(m_viewXY.m_listDigitalLineSeries);
                            foreach (BlockSeriesBase series in enumBlockSeries)
                            {
                                CheckCursorDrawing_BlockSeries(axisX, aLogScaleNormMin, aLogScaleNormMax, cursor, vertices, 
                                    cursorCoordinate, ref drawnOnce, ref snapValueX, actualXValue, ref lastSnappedValueX, series, true);
                            }
                        }

                        // When tracking snapped the cursor to an X other than its own value, the
                        // cursor is given the snapped value. If dsuzm exists, an entry is also
                        // added to it while holding a lock on it. High-low series are processed
                        // after this check and do not change snapValueX.
                        if (drawnOnce)
                        {
                            if (snapValueX != actualXValue)
                            {
                                cursor.SnappedToXValue(snapValueX);
                                if (dsuzm != null)
                                {
                                    lock (dsuzm)
                                    {
                                        cursor.AddCursorToSnappedXChangedEventList(dsuzm, snapValueX);
                                    }
                                }
                            }
                        }

                        //HighLowSeries
                        foreach (HighLowSeriesBase series in m_viewXY.GetAllHighLowSeries())
                        {
                            // High-low series are handled inline. Each is solved with the
                            // delegate, or else with SolveYCoordAtXCoord at dim, and is used only
                            // when the status is OK.
                            if (series.m_bVisible && series.m_bEnableCursorTracking &&
                                series.m_pCacheXAxis == axisX)
                            {
                                float correctCursorCoordinate = cursorCoordinate;

                                ISingleLineSeriesSolveResultReturningSeries singleLine = series as ISingleLineSeriesSolveResultReturningSeries;
                                LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult()
                                {
                                    SolveStatus = LineSeriesSolveStatus.NoPointsFound
                                };
                                {
                                    LineSeriesCoordinateSolveResult? solveResult2 = cursor.SolveYValue?.Invoke(series as Arction.WinForms.Charting.SeriesXY.ITrackable);
                                    if (solveResult2.HasValue)
                                    {
                                        solveResult = solveResult2.Value;
                                        if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                        {
                                            correctCursorCoordinate = solveResult.NearestX;
                                        }
                                    }
                                    else
                                    {
                                        solveResult = singleLine.SolveYCoordAtXCoord(dim, false);
                                    }
                                }
                                if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                {
                                    bool isNearestCoordinate = false;

                                    // Snapping moves the coordinate to the nearest data X. Without
                                    // snapping, a result with exactly one point selects the
                                    // nearest-coordinate case: the highLow and highHigh values
                                    // filled by PrepareHighLowSeriesPointTrack then replace
                                    // CoordTop and CoordBottom.
                                    if (cursor.m_bSnapToPoints)
                                    {
                                        correctCursorCoordinate = (float)solveResult.NearestX;
                                    }
                                    else if (solveResult.PointCount == 1)
                                    {
                                        //If values are very close to each other
                                        //they are clustered to same x coordinate
                                        isNearestCoordinate = true;
                                    }

                                    if (!MouseCoordinatePreviousCursorTrack(correctCursorCoordinate))
                                    {
                                        anyPointFound = true;

                                        float highHigh = 0;
                                        float highLow = 0;
                                        series.PrepareHighLowSeriesPointTrack(ref correctCursorCoordinate, solveResult, isNearestCoordinate, ref highHigh, ref highLow, aLogScaleNormMin, aLogScaleNormMax);
                                        if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                                        {
                                            // A thin hair-cross is 1 pixel tall with its top at
                                            // the Y value. Otherwise the bar height is the cursor
                                            // line width and its top moves up by half, centring
                                            // it: width 3 at Y 100 gives a bar from 98.5 to 101.5.
                                            float lSize = 1.0f;
                                            float now_coord_y = 0.0f;

                                            if (cursor.m_bThinHairCross)
                                            {
                                                lSize = 1.0f;
                                            }
                                            else
                                            {
                                                lSize = (float)cursor.m_lineStyle.m_dWidth;
                                            }

                                            ColorRD col42;
                                            // Colour mixing blends the cursor colour with the
                                            // series colour through CalculateGradient with weight
                                            // 40.
                                            if (cursor.m_bHairCrossColorMixing)
                                            {
                                                col42 = cursor.m_lineStyle.m_colorPoint.CalculateGradient(series.m_lineStyle.m_colorPoint, 40);
                                            }
                                            else
                                            {
                                                col42 = cursor.m_lineStyle.m_colorPoint;
                                            }

                                            // An area series gets one horizontal bar across the
                                            // plot width, from the left margin to dsuza minus the
                                            // right margin. Other high-low series get a second bar
                                            // at the high or bottom value, reusing the rectangle
                                            // with only its Y changed.
                                            if (series is AreaSeries)
                                            {
                                                if (isNearestCoordinate)
                                                {
                                                    if (cursor.m_bThinHairCross)
                                                    {
                                                        now_coord_y = highLow;
                                                    }
                                                    else
                                                    {
                                                        now_coord_y = highLow - lSize / 2;
                                                    }
                                                }
                                                else
                                                {
                                                    if (cursor.m_bThinHairCross)
                                                    {
                                                        now_coord_y = solveResult.CoordTop;
                                                    }
                                                    else
                                                    {
                                                        now_coord_y = solveResult.CoordTop - lSize / 2;
                                                    }
                                                }

                                                RectangleRD AreaSeriesTmpHairCrossRect = new RectangleRD((float)m_viewXY.m_iMarginLeft, now_coord_y, (float)(dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), lSize);
                                                m_rd.DrawRect(AreaSeriesTmpHairCrossRect, col42);
                                            }
                                            else
                                            {
                                                if (isNearestCoordinate)
                                                {
                                                    if (cursor.m_bThinHairCross)
                                                    {
                                                        now_coord_y = highLow;
                                                    }
                                                    else
                                                    {
                                                        now_coord_y = highLow - lSize / 2;
                                                    }
                                                }
                                                else
                                                {
                                                    if (cursor.m_bThinHairCross)
                                                    {
                                                        now_coord_y = solveResult.CoordTop;
                                                    }
                                                    else
                                                    {
                                                        now_coord_y = solveResult.CoordTop - lSize / 2;
                                                    }
                                                }
                                                RectangleRD tmpHairCrossRect1 = new RectangleRD((float)m_viewXY.m_iMarginLeft, now_coord_y, (float)(dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight), lSize);

                                                m_rd.DrawRect(tmpHairCrossRect1, col42);

                                                if (isNearestCoordinate)
                                                {
                                                    if (cursor.m_bThinHairCross)
                                                    {
                                                        now_coord_y = highHigh;
                                                    }
                                                    else
                                                    {
                                                        now_coord_y = highHigh - lSize / 2;
                                                    }
                                                }
                                                else
                                                {
                                                    if (cursor.m_bThinHairCross)
                                                    {
                                                        now_coord_y = solveResult.CoordBottom;
                                                    }
                                                    else
                                                    {
                                                        now_coord_y = solveResult.CoordBottom - lSize / 2;
                                                    }
                                                }
                                                tmpHairCrossRect1.Y = now_coord_y;

                                                m_rd.DrawRect(tmpHairCrossRect1, col42);

                                            }
                                        }
                                        else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                                        {
                                            // Point tracking collects vertices instead of drawing.
                                            // A HighLowSeries also gets a point at CoordBottom, or
                                            // at highHigh in the nearest case. Every series gets
                                            // one at CoordTop, or at highLow. Coordinates are
                                            // truncated to int.
                                            float now_coord_y = solveResult.CoordBottom;
                                            if (series is HighLowSeries)
                                            {
                                                if (isNearestCoordinate)
                                                {
                                                    now_coord_y = highHigh;
                                                }
                                                vertices.Add(new PointInt((int)correctCursorCoordinate, (int)now_coord_y));
                                            }
                                            if (isNearestCoordinate)
                                            {
                                                now_coord_y = highLow;
                                            }
                                            else
                                            {
                                                now_coord_y = solveResult.CoordTop;
                                            }
                                            vertices.Add(new PointInt((int)correctCursorCoordinate, (int)now_coord_y));
                                        }
                                    }
                                }
                            }//found series
                        }

                        // When no series produced a hit and the cursor itself lies outside the
                        // plot horizontally, the clip is restored and the cursor is skipped
                        // without drawing its line.
                        if (!anyPointFound)
                        {
                            if (MouseCoordinatePreviousCursorTrack(cursorCoordinate))
                            {
                                m_rd.SetClipRect(cacheRectMain);
                                continue;
                            }
                        }
                        m_rd.SetClipRect(cacheRectMain);
                    }

                    // The vertical line spans 0 to dsuyz, unless m_bFullHeight is off. In that
                    // case it starts at the top margin and uses the main margin rectangle's
                    // height.
                    int HairCrossTop = 0;
                    int HairCrossBottom = dsuyz;

                    if (!cursor.m_bFullHeight)
                    {
                        HairCrossTop = m_viewXY.m_iMarginTop;
                        HairCrossBottom = (int)m_viewXY.m_rdMainMarginRect.Height;
                    }

                    // The outline's left edge is the coordinate minus half the line width plus
                    // 0.5, rounded, and the line is then drawn at the rectangle's centre. For
                    // coordinate 100 and width 3, the edge is 99 and the line is drawn at 100.5.
                    float x = (float)MathRoutines.RoundToInt((float)cursorCoordinate - cursor.m_lineStyle.m_dWidth / 2.0 + 0.5);
                    cursor.m_rectOutline = new RectangleRD(x, HairCrossTop, (float)cursor.m_lineStyle.m_dWidth,
                        HairCrossBottom);

                    #region Shape Bitmap

                    // Bitmap point shapes need a texture. One is created when the index is
                    // negative or the previous texture was disposed, and the new index stays on
                    // the point style for later draws.
                    if (cursor.m_pointStyle.m_enumShape == Shape.Bitmap)
                    {
                        if (cursor.m_pointStyle.m_pointShapeBitmapTextureIndex < 0 || m_rd.IsTextureDisposed(cursor.m_pointStyle.m_pointShapeBitmapTextureIndex))
                        {
                            cursor.m_pointStyle.m_pointShapeBitmapTextureIndex = m_rd.CreateTexture(cursor.m_pointStyle.m_pointShapeBitmap, cursor.m_pointStyle.m_iBitmapAlphaLevel);
                        }
                    }

                    #endregion

                    // A highlighted cursor uses a lighter line colour. Simple mixes 50 toward
                    // white at the same alpha; Blink increments dsuyx and mixes 50 toward dsuyf.
                    if (cursor.IsHighlighted())
                    { 
                        ColorRD lowMouseColor = cursor.m_lineStyle.m_colorPoint;

                        if (cursor.m_mouseHighlight == Highlight.Simple)
                        {
                            lowMouseColor = cursor.m_lineStyle.m_colorPoint.CalculateGradient(ColorRD.FromArgb((int)cursor.m_lineStyle.m_colorPoint.A, ColorRD.White), 50);
                        }
                        else if (cursor.m_mouseHighlight == Highlight.Blink)
                        {
                            dsuyx++;
                            lowMouseColor = cursor.m_lineStyle.m_colorPoint.CalculateGradient(dsuyf, 50);
                        }

                        float lFinalX = (float)(cursor.m_rectOutline.Left + (cursor.m_lineStyle.m_dWidth / 2));
                        // The line draw data is passed by reference and stored on the cursor in
                        // m_pdataOutline, then drawn from there.
                        m_rd.MakeLineDrawData(ref cursor.m_pdataOutline,
                            new PointFloat[2] {new PointFloat(lFinalX, cursor.m_rectOutline.Top),
                              new PointFloat(lFinalX, cursor.m_rectOutline.Bottom) },
                            true, (float)cursor.m_lineStyle.m_dWidth, cursor.m_lineStyle.m_enumPattern, cursor.m_lineStyle.m_iPatternScale,
                            cursor.m_lineStyle.m_enumAntiAliasing, lowMouseColor.ToArgb(), cursor.m_lineStyle.m_iPatternOffset, false, false);
                        m_rd.DrawWithDrawData(cursor.m_pdataOutline);
                        // In highlighted point tracking, the marker colours on the cursor's point
                        // style are lightened and the fill is set to gray for this draw only. The
                        // saved values are written back afterwards, so later readers of the style
                        // see the originals.
                        if (cursor.m_enumStyle == CursorStyle.PointTracking)
                        {
                            RectangleRD cacheMainRect = m_rd.GetClipRect();
                            m_rd.SetClipRect(m_viewXY.m_rdMainMarginRect);

                            ColorRD tmpPointColor = cursor.m_pointStyle.m_colorPoint;
                            ColorRD tmpPointBorderColor = cursor.m_pointStyle.m_colorBorder;
                            ColorRD tmpPointHighLowColorHigh = cursor.m_pointStyle.m_colorHighLowHigh;
                            ColorRD tmpPointHighLowColorLow = cursor.m_pointStyle.m_colorHighLowLow;
                            ColorRD tmpPointFillColor = cursor.m_pointStyle.m_colorFill;

                            cursor.m_pointStyle.m_colorPoint = cursor.m_pointStyle.m_colorPoint.CalculateGradient(ColorRD.FromArgb((int)cursor.m_pointStyle.m_colorPoint.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_colorBorder = cursor.m_pointStyle.m_colorBorder.CalculateGradient(ColorRD.FromArgb((int)cursor.m_pointStyle.m_colorBorder.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_colorHighLowHigh = cursor.m_pointStyle.m_colorHighLowHigh.CalculateGradient(ColorRD.FromArgb((int)cursor.m_pointStyle.m_colorHighLowHigh.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_colorHighLowLow = cursor.m_pointStyle.m_colorHighLowLow.CalculateGradient(ColorRD.FromArgb((int)cursor.m_pointStyle.m_colorHighLowLow.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_colorFill = ColorRD.Gray;

                            // Antialiasing is switched to the point style's setting only when it
                            // differs, and switched back after the markers.
                            bool cacheAA = m_rd.AntiAliasActive();
                            if (cacheAA != cursor.m_pointStyle.m_bAntialiasing)
                            {
                                m_rd.EnableAntiAlias(cursor.m_pointStyle.m_bAntialiasing);
                            }

                            DrawData updateDrawData = null;
                            PointShapeData pointShapeData = cursor.m_pointStyle.GetPointShapeData();

                            // After each draw, the shape data is flagged OnlyPositionChanged and
                            // given the drawn position before the next UpdatePointShapeDrawData
                            // call. The draw data is disposed once, after the loop.
                            foreach (PointInt vertice in vertices)
                            {
                                m_rd.UpdatePointShapeDrawData(ref updateDrawData, vertice.X, vertice.Y, pointShapeData);
                                m_rd.DrawWithDrawData(updateDrawData);
                                pointShapeData.OnlyPositionChanged = true;
                                pointShapeData.position2D.X = (int)vertice.X;
                                pointShapeData.position2D.Y = (int)vertice.Y;
                            }
                            DrawData.Dispose(updateDrawData);

                            if (cacheAA != cursor.m_pointStyle.m_bAntialiasing)
                            {
                                m_rd.EnableAntiAlias(cacheAA);
                            }

                            cursor.m_pointStyle.m_colorPoint = tmpPointColor;
                            cursor.m_pointStyle.m_colorBorder = tmpPointBorderColor;
                            cursor.m_pointStyle.m_colorHighLowHigh = tmpPointHighLowColorHigh;
                            cursor.m_pointStyle.m_colorHighLowLow = tmpPointHighLowColorLow;
                            cursor.m_pointStyle.m_colorFill = tmpPointFillColor;

                            m_rd.SetClipRect(cacheMainRect);
                        }
                    }
                    else
                    {
                        // Non-highlighted path: the same line in the cursor's own colour, then,
                        // for point tracking, markers drawn with the point style unchanged.
                        float lFinalX = (float)(cursor.m_rectOutline.Left + (cursor.m_lineStyle.m_dWidth / 2));
                        m_rd.MakeLineDrawData(ref cursor.m_pdataOutline,
                            new PointFloat[2] {new PointFloat(lFinalX, cursor.m_rectOutline.Top),
                              new PointFloat(lFinalX, cursor.m_rectOutline.Bottom) },
                            true, (float)cursor.m_lineStyle.m_dWidth, cursor.m_lineStyle.m_enumPattern, cursor.m_lineStyle.m_iPatternScale,
                            cursor.m_lineStyle.m_enumAntiAliasing, cursor.m_lineStyle.m_colorPoint.ToArgb(), cursor.m_lineStyle.m_iPatternOffset, false, false);
                        m_rd.DrawWithDrawData(cursor.m_pdataOutline);

                        if (cursor.m_enumStyle == CursorStyle.PointTracking)
                        {
                            RectangleRD cacheMainRect = m_rd.GetClipRect();
                            m_rd.SetClipRect(m_viewXY.m_rdMainMarginRect);

                            bool cacheAA = m_rd.AntiAliasActive();
                            if (cacheAA != cursor.m_pointStyle.m_bAntialiasing)
                            {
                                m_rd.EnableAntiAlias(cursor.m_pointStyle.m_bAntialiasing);
                            }

                            DrawData updateDrawData = null;
                            PointShapeData pointShapeData = cursor.m_pointStyle.GetPointShapeData();

                            foreach (PointInt vertice in vertices)
                            {
                                m_rd.UpdatePointShapeDrawData(ref updateDrawData, vertice.X, vertice.Y, pointShapeData);
                                m_rd.DrawWithDrawData(updateDrawData);
                                pointShapeData.OnlyPositionChanged = true;
                                pointShapeData.position2D.X = (int)vertice.X;
                                pointShapeData.position2D.Y = (int)vertice.Y;
                            }
                            DrawData.Dispose(updateDrawData);

                            if (cacheAA != cursor.m_pointStyle.m_bAntialiasing)
                            {
                                m_rd.EnableAntiAlias(cacheAA);
                            }

                            m_rd.SetClipRect(cacheMainRect);
                        }
                    }
                }

                //Cursor point markers...
                cursor.m_arraylistOutlinePointingMarkers.Clear();
                // Marker outline rectangles are rebuilt from the collected vertices, so the list
                // ends up empty when nothing was tracked. Each rectangle is the point size plus
                // the border width on every side, centred on the vertex: width 10, height 8 and
                // border 1 at (50, 40) give (44, 35, 12, 10).
                float border = (float)cursor.m_pointStyle.m_dBorderWidth;

                RectangleRD arectPrev;

                foreach (PointInt pt in vertices)
                {
                    // Flag shapes are shifted right by half the width plus half the body
                    // thickness, and up by half the height. With body thickness 2, the same point
                    // gives (50, 31, 12, 10).
                    if (cursor.m_pointStyle.m_enumShape == Shape.Flag || cursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
                    {
                        float extraHeight = (float)(-(cursor.m_pointStyle.m_dHeight / 2));
                        float extraWidth = (float)(cursor.m_pointStyle.m_dWidth / 2 + cursor.m_pointStyle.m_dBodyThickness / 2);

                        arectPrev = new RectangleRD((float)(pt.X - cursor.m_pointStyle.m_dWidth / 2 - border + extraWidth), 
                            (float)(pt.Y - cursor.m_pointStyle.m_dHeight / 2 - border + extraHeight), (float)(cursor.m_pointStyle.m_dWidth + 2 * border), 
                            (float)(cursor.m_pointStyle.m_dHeight + 2 * border));
                    }
                    else
                    {
                        arectPrev = new RectangleRD((float)(pt.X - cursor.m_pointStyle.m_dWidth / 2 - border), (float)(pt.Y - cursor.m_pointStyle.m_dHeight / 2 - border),
                            (float)(cursor.m_pointStyle.m_dWidth + 2 * border), (float)(cursor.m_pointStyle.m_dHeight + 2 * border));
                    }
                    cursor.m_arraylistOutlinePointingMarkers.Add(arectPrev);
                }
            }
        }
        #endregion
    }
}
