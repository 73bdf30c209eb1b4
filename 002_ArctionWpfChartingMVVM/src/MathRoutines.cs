/*
 * Static geometry and numeric helpers used by the charting code. They cover rounding and angle
 * conversion, curve point generation, least-squares fitting, 2D intersection and distance tests
 * among segments, polylines, rectangles and circles, and 3D ray, projection and orientation math
 * on SharpDX vectors and quaternions. Every method is static, and the only writable shared state
 * is three static format strings that the radian-to-string converters read. Many of the
 * higher-level tests call SegmentIntersection once per edge, sometimes followed by
 * IsPointWithinSegmentBounds. The angle helpers wrap angles through AngleIn1stFull, and several
 * distance helpers return NaN instead of throwing when a projection falls outside the segment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Extensions;
using SharpDX;
using RD = Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Holds only static members; the public constructor creates an instance that carries no state
    /// of its own.
    /// </summary>
    [Description("Math routines")]
    public class MathRoutines
    {
        /// <summary>
        /// Float and double approximations of pi/2. The angle-of-line functions return them,
        /// positive or negative, when the two points share an X coordinate.
        /// </summary>
        private const float HalfPi = 1.5707964f;
        private const double HalfPiDouble = 1.5707963267948966;

        public MathRoutines()
        {
        }

        //-------------------------------------------------------------------

        /// <summary>
        /// Convert double value to nearest integer. The fast way.
        /// </summary>
        [Description("Convert double value to nearest integer. The fast way.")]
        public static int RoundToInt(Double x)
        {
            // Inputs beyond the Int32 range are clamped first, so the cast below never receives an
            // out-of-range value. For example, 3e9 returns Int32.MaxValue.
            if (x > Int32.MaxValue)
                return Int32.MaxValue;
            if (x < Int32.MinValue)
                return Int32.MinValue;

            // Adding or subtracting 0.5 before the truncating cast rounds halves away from zero:
            // 2.5 gives 3, -2.5 gives -3, and 2.4 gives 2.
            if (x < 0.0)
                return (int)(x - 0.5);
            else
                return (int)(x + 0.5);
        }

        /// <summary>
        /// Convert float value to nearest integer. The fast way.
        /// </summary>
        [Description("Convert float value to nearest integer. The fast way.")]
        public static int RoundToInt(float x)
        {
            // Same clamp-then-round scheme as the double overload, done in float arithmetic.
            if (x > Int32.MaxValue)
                return Int32.MaxValue;
            if (x < Int32.MinValue)
                return Int32.MinValue;

            // A negative input subtracts 0.5 and a positive one adds it, because the int cast
            // truncates toward zero. For example, -1.6f becomes -2.1f and then -2.
            if (x < 0.0f)
                return (int)(x - 0.5f);
            else
                return (int)(x + 0.5f);
        }

        /// <summary>
        /// Turn NaN values into <see langword="value"/>.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="value"></param>
        public static void ReplaceNaNs(Double[] array, Double value)
        {
            // Replaces values in place in the caller's array. A null array fails on the Length
            // access, and an empty array is left unchanged.
            int arrayLength = array.Length;
            for (int i = 0; i < arrayLength; i++)
                if (Double.IsNaN(array[i])) array[i] = value;
        }

        /// <summary>
        /// Turn NaN values into <see langword="value"/>.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="value"></param>
        public static void ReplaceNaNs(float[] array, float value)
        {
            // Float counterpart of the double overload, with the same in-place replacement.
            int arrayLength = array.Length;
            for (int i = 0; i < arrayLength; i++)
                if (float.IsNaN(array[i])) array[i] = value;
        }

        /// <summary>
        /// Convert degree to radian.
        /// </summary>
        [Description("Convert degree to radian.")]
        public static double DegreesAsRadians(double value)
        {
            // For example, 180 degrees gives Math.PI and 90 degrees gives pi/2.
            return Math.PI * value / 180.0;
        }

        //-------------------------------------------------------------------

        /// <summary>
        /// Convert grads to radian.
        /// </summary>
        public static double GradsAsRadians(double value)
        {
            // A full circle is 400 grads, so 200 grads gives Math.PI.
            return Math.PI * value / 200;
        }

        /// <summary>
        /// Convert radian to degree.
        /// </summary>
        public static double RadiansAsDegrees(double value)
        {
            // Inverse of DegreesAsRadians: Math.PI returns 180.
            return value * 180.0 / Math.PI;
        }

        /// <summary>
        /// Convert radian to grads.
        /// </summary>
        public static double RadiansAsGrads(double value)
        {
            // Inverse of GradsAsRadians: Math.PI returns 200.
            return value * 200 / Math.PI;
        }

        internal static bool ArePointsInsideCircle(RD.PointFloat[] points, RD.PointFloat center, float radius)
        {
            // The radius is squared once so each point can be compared against the value from
            // DistanceCbSquareTo without a square root. An empty array returns true. A point whose
            // value equals radiusSq does not fail the test.
            double radiusSq = radius * radius;

            foreach (RD.PointFloat point in points)
            {
                // Returns at the first point beyond the squared radius, so later points are not
                // examined.
                if (center.DistanceCbSquareTo(point) > radiusSq)
                    return false;
            }
            return true;
        }

        internal static bool ArePointsOutsideCircle(RD.PointFloat[] points, RD.PointFloat center, float radius)
        {
            // Mirror of ArePointsInsideCircle: it fails on the first point closer than the radius.
            // An empty array also returns true, and points exactly on the circle pass both checks.
            double radiusSq = radius * radius;

            foreach (RD.PointFloat point in points)
            {
                if (center.DistanceCbSquareTo(point) < radiusSq)
                    return false;
            }
            return true;
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Convert radian to degree as a string.
        /// </summary>
        public static string RadiansAsDegreesString(double value)
        {
            // Converts to degrees and then formats with the shared static m_RoundFormat string, so
            // changing that field changes the output of every caller.
            return (180.0 * value / Math.PI).ToString(m_RoundFormat);
        }

        /// <summary>
        /// Convert radian to grads as a string.
        /// </summary>
        public static string RadiansAsGradsString(double value)
        {
            // Grads use their own shared format string, m_GradsRoundFormat, which is separate from
            // the degree format.
            return (200.0 * value / Math.PI).ToString(m_GradsRoundFormat);
        }

        public static string RadiansAsString(double value)
        {
            // Applies no unit conversion; the value is only formatted with m_PreciseDoubleFormat.
            return value.ToString(m_PreciseDoubleFormat);
        }

        //-------------------------------------------------------------------

        /// <summary>
        /// Generating hypotrochoid shape points.
        /// </summary>
        /// <param name="counter"></param>
        /// <param name="iStep"></param>
        /// <param name="points"></param>
        /// <param name="_xMax"></param>
        /// <param name="_yMax"></param>
        /// <param name="_yMin"></param>
        /// <param name="_xMin"></param>
        /// <param name="_iDeliveredPoints"></param>
        public static void Hypotrochoid(int counter, double iStep, double[,] points, double _xMax, double _yMax,
                                        double _yMin,
                                        double _xMin, int _iDeliveredPoints)
        {
            // Thin public entry point that passes every argument through unchanged to the private
            // generator.
            Hypotrochoid1(counter, iStep, points, _xMax, _yMax, _yMin, _xMin, _iDeliveredPoints);
        }

        private static void Hypotrochoid1(int counter, double iStep, double[,] points, double _xMax, double _yMax, double _yMin,
                                         double _xMin, int _iDeliveredPoints)
        {
            // A tenth of each axis range is the scale unit. For example, xMin 0 and xMax 10 give
            // scaleRatioX = 1 and halfWidth = 15.
            double scaleRatioX = (_xMax - _xMin) / 10;
            double scaleRatioY = (_yMax - _yMin) / 10;
            double halfWidth = 15 * scaleRatioX;
            double halfHeight = 5 * scaleRatioY;
            // The fixed radii and pen offset set the curve's shape. Because bigRad is smaller than
            // littleRad, the first cosine and sine terms have a factor of -2.
            double bigRad = 5;
            double littleRad = 7;
            double lineOffset = 2.2;
            // Writes rows 0 to counter-1, so points needs at least counter rows and two columns (X
            // in column 0, Y in column 1).
            for (int cnt = 0; cnt < counter; cnt++)
            {
                // Adding _iDeliveredPoints to the loop index continues the curve's phase from
                // where the previous batch stopped, so successive calls extend one curve instead
                // of restarting it. The extra factor 7 speeds up the sweep per point.
                double theta = Math.PI * 2.0 * (cnt + _iDeliveredPoints) * iStep * 7;
                // At theta = 0 this gives x = (5-7)*1 + 2.2*1 = 0.2 and y = 0, before scaling. The
                // second harmonic turns at (5/7 - 1) = -2/7 of theta.
                points[cnt, 0] =
                    ((bigRad - littleRad) * Math.Cos(theta)) + lineOffset * Math.Cos((bigRad / littleRad - 1) * theta);
                points[cnt, 1] =
                    ((bigRad - littleRad) * Math.Sin(theta)) - lineOffset * Math.Sin((bigRad / littleRad - 1) * theta);

                // The raw curve is scaled first and then shifted, so the offsets halfWidth and
                // halfHeight are in scaled units. The order matters: shifting first would scale
                // the offset too.
                points[cnt, 0] *= scaleRatioX;
                points[cnt, 1] *= scaleRatioY;
                points[cnt, 0] += halfWidth;
                points[cnt, 1] += halfHeight;
            }
        }

        /// <summary>
        /// Generating Mystery shape points.
        /// </summary>
        /// <param name="counter"></param>
        /// <param name="iStep"></param>
        /// <param name="points"></param>
        /// <param name="_xMax"></param>
        /// <param name="_yMax"></param>
        /// <param name="_yMin"></param>
        /// <param name="_xMin"></param>
        /// <param name="_iDeliveredPoints"></param>
        public static void MysteryCurve(int counter, double iStep, double[,] points, double _xMax, double _yMax,
                                        double _yMin, double _xMin, int _iDeliveredPoints)
        {
            // Thin public wrapper that forwards every argument to the private generator.
            MysteryCurve1(counter, iStep, points, _xMax, _yMax, _yMin, _xMin, _iDeliveredPoints);
        }

        private static void MysteryCurve1(int counter, double iStep, double[,] points, double _xMax, double _yMax, double _yMin,
                                          double _xMin, int _iDeliveredPoints)
        {
            // A quarter of each axis range is the scale unit, and the offset is two units. For
            // example, xMin 0 and xMax 4 give a scale of 1 and an offset of 2.
            double scaleRatioX = (_xMax - _xMin) / 4;
            double scaleRatioY = (_yMax - _yMin) / 4;
            double halfWidth = 2 * scaleRatioX;
            double halfHeight = 2 * scaleRatioY;
            for (int cnt = 0; cnt < counter; cnt++)
            {
                // As in the hypotrochoid, _iDeliveredPoints continues the phase across calls. Here
                // there is no extra speed factor.
                double theta = Math.PI * 2.0 * (cnt + _iDeliveredPoints) * iStep;
                // Sums three harmonics at 1, 6 and 14 times theta. At theta = 0 with a scale of 1
                // and an offset of 2, x = (1 + 0.5 + 0) + 2 = 3.5 and y = (0 + 0 + 1/3) + 2, about
                // 2.33.
                points[cnt, 0] = (Math.Cos(theta) + Math.Cos(6 * theta) / 2 + Math.Sin(14 * theta) / 3) * scaleRatioX +
                                 halfWidth;
                points[cnt, 1] = (Math.Sin(theta) + Math.Sin(6 * theta) / 2 + Math.Cos(14 * theta) / 3) * scaleRatioY +
                                 halfHeight;
            }
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// min angle difference in degrees
        /// </summary>
        /// <param name="angleDeg1"></param>
        /// <param name="angleDeg2"></param>
        /// <returns></returns>
        public static double AngleDiffDeg(double angleDeg1, double angleDeg2)
        {
            // Result lies in [0, 180]. For example, 10 and 350 degrees give 20, not 340.
            return AngleDiff1(360, angleDeg1, angleDeg2);
        }

        /// <summary>
        /// min angle difference in rad
        /// </summary>
        /// <param name="angleRad1"></param>
        /// <param name="angleRad2"></param>
        /// <returns></returns>
        public static double AngleDiffRad(double angleRad1, double angleRad2)
        {
            // Same as AngleDiffDeg with a full circle of 2*pi, so the result lies in [0, pi].
            return AngleDiff1(2 * Math.PI, angleRad1, angleRad2);
        }

        internal static double AngleDiff1(double fullCircleAngle, double angle1, double angle2)
        {
            // Wraps the signed difference into [0, full) and then takes the shorter way round. For
            // 10 and 350: 10 - 350 = -340 wraps to 20, and min(20, 340) = 20.
            double diff = AngleIn1stFull(fullCircleAngle, angle1 - angle2);
            return Math.Min(diff, fullCircleAngle - diff);
        }

        //-------------------------------------------------------------------
        /// <summary>
        /// Linear Regression - solves factors of linear regression line
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="gradient">The gradient.</param>
        /// <param name="coefficient">The coefficient.</param>
        /// <returns></returns>
        public static bool LinearFitSolveFactors(double[] x, double[] y, out double gradient, out double coefficient)
        {
            // Both outputs are zeroed first, so every false return leaves them at 0.0.
            gradient = 0.0;
            coefficient = 0.0;
            if (x == null || y == null)
                return false;

            // n is stored as a double so the determinant and the averaging below use
            // floating-point arithmetic. Fewer than two points, or arrays of different length,
            // cannot define a line, so the method returns false.
            double n = x.Length;
            if (n < 2 || x.Length != y.Length)
                return false;

            double x1;
            double y1;

            double Sx = 0.0;
            double Sy = 0.0;
            double Sxy = 0.0;
            double Sxx = 0.0;

            // A single pass gathers the four sums that the closed-form least-squares solution
            // needs.
            for (int kk = 0; kk < n; kk++)
            {
                x1 = x[kk];
                y1 = y[kk];

                Sx += x1;
                Sy += y1;
                Sxy += x1 * y1;
                Sxx += x1 * x1;
            } /* Next kk */

            // det is n times the sum of squared deviations of x from their mean. It is zero when
            // every x value is equal, which is a vertical line with no finite slope, so the method
            // returns false.
            double det = n * Sxx - Sx * Sx;

            if (det == 0)
                return false;

            // Slope first, then the intercept from the means. For x = {0,1,2} and y = {1,3,5}: Sx
            // = 3, Sy = 9, Sxy = 13, Sxx = 5, det = 6, gradient = (39 - 27)/6 = 2, and coefficient
            // = (9 - 6)/3 = 1.
            double ad = ((n * Sxy) - (Sx * Sy)) / det;
            double bd = (Sy - ad * Sx) / n;

            gradient = ad;
            coefficient = bd;
            return true;
        }

        /// <summary>
        /// Solves linear regression factors with selected X values.
        /// </summary>
        /// <param name="xInFactorization"></param>
        /// <param name="yInFactorization"></param>
        /// <param name="xValuesToFit"></param>
        /// <returns>Fitted line values array with <see langword="xValuesToFit"/> length.</returns>
        public static double[] LinearRegression(double[] xInFactorization, double[] yInFactorization,
                                                double[] xValuesToFit)
        {
            double gradient;
            double coefficient;
            // Returns null when the fit cannot be solved (null input, fewer than two points,
            // different lengths, or all x equal) or when there are no x values to evaluate.
            if (!LinearFitSolveFactors(xInFactorization, yInFactorization, out gradient, out coefficient))
                return null;
            if (xValuesToFit == null)
                return null;

            int valuesLength = xValuesToFit.Length;
            // The output has one fitted y per requested x, and it may differ in length from the
            // factorization arrays.
            double[] fittedValues = new double[valuesLength];
            for (int i = 0; i < valuesLength; i++)
                fittedValues[i] = gradient * xValuesToFit[i] + coefficient;

            return fittedValues;
        }

        /// <summary>
        /// Computes polynomial regression factors and uses them to build new array of Y values,
        /// where each <paramref name="xValuesToFit"/> corresponds to computed Y value.
        /// </summary>
        /// <param name="xInFactorization"></param>
        /// <param name="yInFactorization"></param>
        /// <param name="xValuesToFit"></param>
        /// <param name="order">Order of regression polynomial (i.e. polynomial coeff count -1)</param>
        /// <returns></returns>
        public static double[] PolynomialRegression(double[] xInFactorization, double[] yInFactorization,
                                                    double[] xValuesToFit, int order)
        {
            // Orders below 1 return null before any fitting work is done; order 1 is a straight
            // line.
            if (order < 1)
                return null;

            // All fitting and evaluation is done by PolynomialFit. This method only guards the
            // order and passes the inputs on.
            PolynomialFit poly = new PolynomialFit(xInFactorization, yInFactorization, order);

            return poly.GetFittedPolynomialValues(xValuesToFit);
        }

        public static double[] PolynomialRegression(double[] xInFactorization, double[] yInFactorization,
                                                    double[] xValuesToFit, int order, out double[] factors)
        {
            // factors is null on the early return and otherwise takes PolynomialCoefficients from
            // the same fit that produced the returned values.
            factors = null;
            if (order < 1)
                return null;

            PolynomialFit poly = new PolynomialFit(xInFactorization, yInFactorization, order);
            factors = poly.PolynomialCoefficients;
            return poly.GetFittedPolynomialValues(xValuesToFit);
        }

        /// <summary>
        /// Determines STD of provides double values array.
        /// </summary>
        public static double StandardDeviation(double[] values)
        {
            // Null or empty input returns 0 rather than throwing or producing NaN.
            if (values == null || values.Length == 0)
                return 0;

            int valLength = values.Length;
            double avgValue = 0;

            for (int i = 0; i < valLength; i++)
            {
                avgValue += values[i];
            }
            // Divides by the count, giving the arithmetic mean that the second pass needs.
            avgValue /= valLength;

            double deviationSum = 0;
            for (int i = 0; i < valLength; i++)
                deviationSum += (values[i] - avgValue) * (values[i] - avgValue);

            // Population standard deviation: it divides by n, not n-1. For {2,4,4,4,5,5,7,9}, the
            // mean is 5, the squared deviations sum to 32, 32/8 = 4, and the result is 2.
            return Math.Sqrt(deviationSum / valLength);
        }

        //-------------------------------------------------------------------

        /// <summary>
        /// Intersection of a line with a closed 4-point polygon
        /// </summary>
        /// <param name="polyline"></param>
        /// <param name="pA1"></param>
        /// <param name="pA2"></param>
        /// <param name="intersection"></param>
        /// <param name="segmentIndices"></param>
        /// <returns></returns>
        internal static bool LineIntersectsQuad(RD.PointFloat[] polyline, RD.PointFloat pA1, RD.PointFloat pA2, out RD.PointFloat intersection,
                                                out int[] segmentIndices)
        {
            // Accepts exactly four points and throws otherwise. It then tests the polygon as
            // closed, so the edge from point 3 back to point 0 is included.
            if (polyline.Length != 4)
                throw new ArgumentException("For perfomance reasons accepts only 4 points");

            return LineIntersectsPolyline(polyline, pA1, pA2, out intersection, out segmentIndices, true);
        }

        /// <summary>
        /// Finds the first polyline segment intersected by the line
        /// </summary>
        /// <param name="polyline"></param>
        /// <param name="pA1"></param>
        /// <param name="pA2"></param>
        /// <param name="intersection"></param>
        /// <param name="segmentIndices"></param>
        /// <param name="closed"></param>
        /// <returns></returns>
        internal static bool LineIntersectsPolyline(RD.PointFloat[] polyline, RD.PointFloat pA1, RD.PointFloat pA2, out RD.PointFloat intersection,
                                                    out int[] segmentIndices,
                                                    bool closed = false)
        {
            int pointCount = polyline.Length;
            // Starts as NaN, but each SegmentIntersection call in the loop overwrites this out
            // value.
            intersection = new RD.PointFloat(Single.NaN, Single.NaN);
            if (pointCount < 2)
                throw new ArgumentException("Polyline contains less than 2 points");

            // An open polyline has pointCount-1 segments. A closed one adds the closing segment,
            // so the loop runs pointCount times.
            int loopLength = closed ? pointCount : pointCount - 1;

            for (int i = 0; i < loopLength; i++)
            {
                // Only the last index wraps to 0, which creates the closing segment when closed is
                // true.
                int iNext = i == pointCount - 1 ? 0 : i + 1;
                if (SegmentIntersection(polyline[i], polyline[iNext], pA1, pA2, out intersection))
                {
                    // Reports the first hit in point order along with the indices of the two
                    // points bounding that segment. Later segments are not tested.
                    segmentIndices = new int[] {i, iNext};
                    return true;
                }
            }
            // On a miss the index array is empty, not null, so callers can read its Length.
            segmentIndices = new int[0];
            return false;
        }

        #region Rectangle intersections

        internal static List<RD.PointFloat> RectangleLineIntersections(RectangleRD rect, RD.PointFloat pointL1, RD.PointFloat pointL2)
        {
            // Uses the corner list that ExtensionsClass.CornerPoints returns with the true flag,
            // then treats it as a polyline.
            RD.PointFloat[] points = ExtensionsClass.CornerPoints(rect, true);
            return SegmentPolylineIntersections(pointL1, pointL2, points);
        }

        internal static List<RD.PointFloat> SegmentPolylineIntersections(RD.PointFloat pointL1, RD.PointFloat pointL2, RD.PointFloat[] points)
        {
            // Open-polyline loop: segment i joins points i and i+1, so an array of k points gives
            // k-1 segments. An empty or single-point array gives no iterations.
            int pointCount = points.Length - 1;
            List<RD.PointFloat> intersectionPoints = new List<RD.PointFloat>();
            for (int i = 0; i < pointCount; i++)
            {
                // A point is kept only if the segments intersect, the point passes the 1-unit
                // bounds tolerance, and the list does not already contain it. The last check
                // avoids a duplicate where two edges meet at a shared corner.
                if (SegmentIntersection(pointL1, pointL2, points[i], points[i + 1], out var intersectionPoint) &&
                    IsPointWithinSegmentBounds(pointL1, pointL2, points[i], points[i + 1], intersectionPoint) &&
                    !intersectionPoints.Contains(intersectionPoint))
                    intersectionPoints.Add(intersectionPoint);
            }

            return intersectionPoints;
        }

        /// <summary>
        /// Calculates intersections with rect
        /// </summary>
        internal static List<RD.PointFloat> RectangleSegmentIntersections(RectangleRD rect, RD.PointFloat p1, RD.PointFloat p2)
        {
            // Capacity 2 fits the usual case of a segment crossing a rectangle's boundary at most
            // twice.
            List<RD.PointFloat> intersectionPoints = new List<RD.PointFloat>(2);
            // Quick rejection: if both endpoints are beyond the same side, such as both left of X
            // or both below Bottom, no edge can be crossed.
            bool pointsOutside = p1.X < rect.X && p2.X < rect.X ||
                                 p1.Y < rect.Y && p2.Y < rect.Y ||
                                 rect.Right < p1.X && rect.Right < p2.X ||
                                 rect.Bottom < p1.Y && rect.Bottom < p2.Y;

            // A segment with both ends inside the edges also crosses no edge, so an empty list is
            // returned without running edge tests.
            if (pointsOutside || rect.IsPointInsideEdges(p1) && rect.IsPointInsideEdges(p2))
            {
                return intersectionPoints;
            }

            RD.PointFloat tempPoint;
            // The two edge endpoints are reused and mutated field by field. They start as the top
            // edge from (X, Y) to (Right, Y).
            var lineP1 = new RD.PointFloat(rect.X, rect.Y);
            var lineP2 = new RD.PointFloat(rect.Right, rect.Y);
            bool added = false;
            if (SegmentIntersection(p1, p2, lineP1, lineP2, out tempPoint))
            {
                intersectionPoints.Add(tempPoint);
                added = true;
            }

            // Changing only the Y values moves the edge to the bottom, from (X, Bottom) to (Right,
            // Bottom).
            lineP1.Y = rect.Bottom;
            lineP2.Y = rect.Bottom;
            if (SegmentIntersection(p1, p2, lineP1, lineP2, out tempPoint))
            {
                intersectionPoints.Add(tempPoint);
                added = true;
            }

            // After these two assignments the edge runs from (X, Y) to (X, Bottom), the left edge.
            // This depends on the order of the earlier mutations.
            lineP1.Y = rect.Y;
            lineP2.X = rect.X;

            if (SegmentIntersection(p1, p2, lineP1, lineP2, out tempPoint))
            {
                // A hit on a side edge may be the same corner point already found on the top or
                // bottom edge, so it is added only if no point was added yet or the list does not
                // contain it.
                if (!added || !intersectionPoints.Contains(tempPoint))
                {
                    intersectionPoints.Add(tempPoint);
                    added = true;
                }
            }

            // Both X values set to Right give the right edge from (Right, Y) to (Right, Bottom).
            lineP1.X = rect.Right;
            lineP2.X = rect.Right;
            if (SegmentIntersection(p1, p2, lineP1, lineP2, out tempPoint))
            {
                if (!added || !intersectionPoints.Contains(tempPoint))
                {
                    intersectionPoints.Add(tempPoint);
                }
            }

            return intersectionPoints;
        }

        #endregion

        #region Circle intersections

        internal static List<RD.PointFloat> CircleArcRectangleIntersections(RD.PointFloat pointFloat, double r, RectangleRD rect,
                                                                           double startAngle,
                                                                           double sweepAngle)
        {
            // Finds every crossing with the full circle first, then keeps only those on the arc.
            var intersectionPoints = CircleRectangleIntersections(pointFloat, r, rect);
            List<RD.PointFloat> list = new List<RD.PointFloat>();
            foreach (var intersectionPoint in intersectionPoints)
            {
                // Converts the angle from center to point with Extensions.RadToDeg and subtracts
                // it from 360 to get the angle compared against the arc limits.
                double toggleCoeff = 360 - Extensions.Extensions.RadToDeg(pointFloat.AngleToPoint(intersectionPoint, true));
                // Both comparisons are strict, so points at exactly startAngle or at the upper
                // limit are dropped. The upper limit is the sweepAngle value itself.
                if (startAngle < toggleCoeff && toggleCoeff < sweepAngle)
                    list.Add(intersectionPoint);
            }

            return list;
        }

        internal static List<RD.PointFloat> CircleRectangleIntersections(RD.PointFloat pointFloat, double r, RectangleRD rect)
        {
            List<RD.PointFloat> intersectionPoints = new List<RD.PointFloat>(2);
            // Uses the four corners from CornerPoints with the false flag. Index (i + 1) % 4
            // closes the loop, so all four edges are tested.
            var points = ExtensionsClass.CornerPoints(rect, false);

            for (int i = 0; i < 4; i++)
                CircleEdgeIntersections(ref intersectionPoints, pointFloat, r,
                                        points[i],
                                        points[(i + 1) % 4]);

            return intersectionPoints;
        }

        private static void CircleEdgeIntersections(ref List<RD.PointFloat> intersections, RD.PointFloat center, double r,
                                                    RD.PointFloat p1, RD.PointFloat p2)
        {
            // One routine handles both edge orientations by renaming roles. maxIsY_Y is the center
            // coordinate along the edge, maxIsY_X and maxIsY_varY give the offset across the edge,
            // and minMaxVar and minMaxOther bound the edge span. An edge that is neither vertical
            // nor horizontal throws ArgumentException.
            double maxIsY_X = 0;
            double maxIsY_Y = 0;
            double maxIsY_varY = 0;
            double minMaxVar;
            double minMaxOther;
            bool isVarX = false;
            // Vertical edge at x = p1.X: the across-offset is center.X minus the edge X, and
            // candidate hits vary in Y around center.Y.
            if (p1.X == p2.X)
            {
                isVarX = true;
                maxIsY_Y = center.Y;
                maxIsY_X = center.X;
                maxIsY_varY = p1.X;
                minMaxVar = Math.Min(p1.Y, p2.Y);
                minMaxOther = Math.Max(p1.Y, p2.Y);
            }
            else if (p1.Y == p2.Y)
            {
                // Horizontal edge at y = p1.Y: the roles swap, the across-offset is p1.Y minus
                // center.Y, and candidate hits vary in X around center.X.
                maxIsY_Y = center.X;
                maxIsY_X = p1.Y;
                maxIsY_varY = center.Y;
                minMaxVar = Math.Min(p1.X, p2.X);
                minMaxOther = Math.Max(p1.X, p2.X);
            }
            else
                throw new ArgumentException();

            // After the sign flip, px is the signed distance from the edge line to the center.
            // Only its magnitude matters below.
            double px = maxIsY_varY - maxIsY_X;
            px *= -1;
            // The strict less-than test drops a tangent edge (|px| == r), which adds no point.
            if (Math.Abs(px) < r)
            {
                // sqrt(r^2 - px^2) is the half-chord length, also for px = 0.
                // Example: r = 5 and px = 3 give shift = 4.
                double shift = Math.Sqrt(r * r - px * px);

                // The two crossings lie one half-chord on each side of the center's projection
                // onto the edge line.
                double y1 = maxIsY_Y - shift;

                double y2 = maxIsY_Y + shift;

                // The strict bounds drop a crossing that falls exactly on an edge endpoint, that
                // is, on a rectangle corner.
                if (minMaxVar < y1 && y1 < minMaxOther)
                {
                    if (isVarX)
                    {
                        // A vertical edge fixes X at the edge and takes Y from the solution; the
                        // horizontal branch below does the reverse.
                        intersections.Add(new RD.PointFloat(p1.X, (float) y1));
                    }
                    else
                    {
                        intersections.Add(new RD.PointFloat((float) y1, p1.Y));
                    }
                }

                if (minMaxVar < y2 && y2 < minMaxOther)
                {
                    if (isVarX)
                    {
                        intersections.Add(new RD.PointFloat(p1.X, (float) y2));
                    }
                    else
                    {
                        intersections.Add(new RD.PointFloat((float) y2, p1.Y));
                    }
                }
            }
        }

        #endregion

        public static bool CalcTwoLinesIntersection(PointFloat a1, PointFloat a2, PointFloat b1, PointFloat b2,
                                                    out PointFloat intersection)
        {
            // float.MinValue in both coordinates is the output when the method returns false
            // early. These are infinite lines, not segments.
            intersection = new PointFloat(float.MinValue, float.MinValue);

            try
            {
                // Two vertical lines are parallel or coincident, so no single point exists.
                if (a2.X - a1.X == 0 && b2.X - b1.X == 0)
                {
                    return (false);
                }
                else if (a2.X - a1.X == 0)
                {
                    // Line a is vertical, so the intersection X is a's X, and Y comes from line
                    // b's slope-intercept form evaluated there.
                    intersection.X = a2.X;
                    float b = (b2.Y - b1.Y) / (b2.X - b1.X);
                    intersection.Y = b * (intersection.X - b1.X) + b1.Y;
                }
                else if (b2.X - b1.X == 0)
                {
                    // Mirror case: line b is vertical, so X is b's X and Y comes from line a.
                    intersection.X = b2.X;
                    float a = (a2.Y - a1.Y) / (a2.X - a1.X);
                    intersection.Y = a * (intersection.X - a1.X) + a1.Y;
                }
                else
                {
                    // Both lines have finite slopes. Equal slopes mean parallel or coincident
                    // lines, which return false.
                    float a = (a2.Y - a1.Y) / (a2.X - a1.X);
                    float b = (b2.Y - b1.Y) / (b2.X - b1.X);
                    if (a == b)
                    {
                        return (false);
                    }
                    // Solves a*(x - a1.X) + a1.Y = b*(x - b1.X) + b1.Y for x. For example, slopes
                    // 1 and -1 through (0,0) and (0,2) give x = (2 - 0 + 0 - 0)/2 = 1 and y = 1.
                    intersection.X = (b1.Y - (b * b1.X) + (a * a1.X) - a1.Y) / (a - b);
                    intersection.Y = a * (intersection.X - a1.X) + a1.Y;
                }
            }
            catch
            {
                // Any exception raised in the calculation is reported as no intersection.
                return (false);
            }

            return true;
        }

        public static bool CalcTwoLinesIntersection(PointDouble2D a1, PointDouble2D a2, PointDouble2D b1,
                                                    PointDouble2D b2,
                                                    out PointDouble2D intersection)
        {
            RD.PointDouble2D lineIntersection;
            // Converts to the rendering types and delegates to SegmentIntersectionDouble, so a
            // point is reported only where it lies within both segments, not on their infinite
            // extensions.
            bool success =
                SegmentIntersectionDouble(ExtensionsClass.ToRD(a1), ExtensionsClass.ToRD(a2), ExtensionsClass.ToRD(b1),
                                          ExtensionsClass.ToRD(b2), out lineIntersection);
            // Copied back even on failure, when it holds the default point set by
            // SegmentIntersectionDouble.
            intersection = new PointDouble2D(lineIntersection.X, lineIntersection.Y);
            return success;
        }

        public static int CalcTwoCirclesIntersections(RD.PointFloat center0, float radius0, RD.PointFloat center1,
                                                      float radius1,
                                                      out RD.PointFloat intersection1, out RD.PointFloat intersection2)
        {
            float dx = center0.X - center1.X;
            float dy = center0.Y - center1.Y;
            // The distance between centers decides which of the cases below applies.
            double distance = Math.Sqrt((dx * dx) + (dy * dy));
            int INTERSECTIONPOINTSCOUNT = 0;

            // Centers farther apart than the sum of the radii mean separate circles with no common
            // point. Both outputs are NaN and the count is 0.
            if (distance > radius0 + radius1)
            {
                intersection1 = new RD.PointFloat(Single.NaN, Single.NaN);
                intersection2 = new RD.PointFloat(Single.NaN, Single.NaN);

                INTERSECTIONPOINTSCOUNT = 0;
            }
            else if (distance < Math.Abs(radius0 - radius1))
            {
                // One circle lies wholly inside the other. This also covers concentric circles
                // with different radii.
                intersection1 = new RD.PointFloat(Single.NaN, Single.NaN);
                intersection2 = new RD.PointFloat(Single.NaN, Single.NaN);

                INTERSECTIONPOINTSCOUNT = 0;
            }
            else if ((distance == 0) && (radius0 == radius1))
            {
                // Identical circles share infinitely many points, which the method reports as 0
                // with NaN outputs.
                intersection1 = new RD.PointFloat(Single.NaN, Single.NaN);
                intersection2 = new RD.PointFloat(Single.NaN, Single.NaN);

                INTERSECTIONPOINTSCOUNT = 0;
            }
            else
            {
                // a is the distance from center0, along the center line, to the chord joining the
                // crossings. For centers (0,0) and (8,0) with both radii 5: a = (25 - 25 + 64)/16
                // = 4.
                double a = (radius0 * radius0 - radius1 * radius1 + distance * distance) / (2d * distance);
                double h;
                // The count is 1 only when the distance equals the sum of the radii exactly. Then
                // h is 0 and both outputs are the same point.
                if (distance == radius0 + radius1)
                {
                    h = 0;
                    INTERSECTIONPOINTSCOUNT = 1;
                }
                else
                {
                    // h is the half-chord. In the example, h = sqrt(25 - 16) = 3.
                    h = Math.Sqrt(radius0 * radius0 - a * a);
                    INTERSECTIONPOINTSCOUNT = 2;
                }

                // (x2, y2) is the chord midpoint: a step of length a from center0 toward center1.
                // In the example it is (4, 0).
                double x2 = center0.X + a * (center1.X - center0.X) / distance;
                double y2 = center0.Y + a * (center1.Y - center0.Y) / distance;

                // Moves the midpoint by h perpendicular to the center line, in opposite directions
                // for the two outputs. The example gives (4, -3) and (4, 3).
                float x3 = (float) (x2 + h * (center1.Y - center0.Y) / distance);
                float y3 = (float) (y2 - h * (center1.X - center0.X) / distance);
                intersection1 = new RD.PointFloat(x3, y3);

                float x4 = (float) (x2 - h * (center1.Y - center0.Y) / distance);
                float y4 = (float) (y2 + h * (center1.X - center0.X) / distance);
                intersection2 = new RD.PointFloat(x4, y4);
            }

            return INTERSECTIONPOINTSCOUNT;
        }

        public static bool LineIntersection(PointFloat a1, PointFloat a2, PointFloat b1, PointFloat b2,
                                            out PointFloat intersection)
        {
            RD.PointFloat lineIntersection;
            // Despite the name, this tests segments. It delegates to SegmentIntersection in float
            // and converts the result back with ExtensionsClass.ToR.
            var success = SegmentIntersection(ExtensionsClass.ToRD(a1), ExtensionsClass.ToRD(a2), ExtensionsClass.ToRD(b1),
                                              ExtensionsClass.ToRD(b2), out lineIntersection);
            intersection = ExtensionsClass.ToR(lineIntersection);
            return success;
        }

        public static bool LineIntersection(PointDouble2D a1, PointDouble2D a2, PointDouble2D b1, PointDouble2D b2,
                                            out PointDouble2D intersection)
        {
            RD.PointDouble2D lineIntersection;
            // Double-precision version of the same segment test, returning the default point on
            // failure.
            var success =
                SegmentIntersectionDouble(ExtensionsClass.ToRD(a1), ExtensionsClass.ToRD(a2), ExtensionsClass.ToRD(b1),
                                          ExtensionsClass.ToRD(b2), out lineIntersection);
            intersection = ExtensionsClass.ToR(lineIntersection);
            return (success);
        }

        internal static bool SegmentIntersectionDouble(RD.PointDouble2D a1, RD.PointDouble2D a2, RD.PointDouble2D b1,
                                                       RD.PointDouble2D b2,
                                                       out RD.PointDouble2D p)
        {
            // The default point is the output whenever the method returns false.
            p = new RD.PointDouble2D();

            //https://stackoverflow.com/questions/563198/how-do-you-detect-where-two-line-segments-intersect
            double div = (b2.Y - b1.Y) * (a2.X - a1.X) - (b2.X - b1.X) * (a2.Y - a1.Y);
            // A zero denominator means the segments are parallel or collinear. No single point
            // exists, so even overlapping collinear segments return false.
            if (div == 0)
            {
                return false;
            }

            // ua and ub are the parameters along a and b at the crossing of the two infinite
            // lines. A value in [0, 1] means the crossing lies on that segment.
            double t1 = (b2.X - b1.X) * (a1.Y - b1.Y) -
                        (b2.Y - b1.Y) * (a1.X - b1.X);
            double t2 = (a2.X - a1.X) * (a1.Y - b1.Y) -
                        (a2.Y - a1.Y) * (a1.X - b1.X);
            double ua = t1 / div;
            double ub = t2 / div;

            // Endpoints are included, so segments that touch at an end count as intersecting.
            if (0 <= ua && ua <= 1 && 0 <= ub && ub <= 1)
            {
                // The point is interpolated along segment a. Interpolating along b with ub would
                // give the same point.
                p = new RD.PointDouble2D(a1.X + (ua * (a2.X - a1.X)),
                                         a1.Y + (ua * (a2.Y - a1.Y)));
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Intersection of two line segments
        /// http://www.gamedev.net/reference/articles/article1026.asp
        /// </summary>
        internal static bool SegmentIntersection(RD.PointFloat a1, RD.PointFloat a2, RD.PointFloat b1, RD.PointFloat b2,
                                                 out RD.PointFloat p)
        {
            // Default point returned on every false path.
            p = new RD.PointFloat();

            //https://stackoverflow.com/questions/563198/how-do-you-detect-where-two-line-segments-intersect
            float div = (b2.Y - b1.Y) * (a2.X - a1.X) - (b2.X - b1.X) * (a2.Y - a1.Y);
            // Parallel and collinear pairs return false here before any division.
            if (div == 0)
            {
                return false;
            }

            // div2 and div3 are the numerators of ua and ub.
            float div2 = (b2.X - b1.X) * (a1.Y - b1.Y) - (b2.Y - b1.Y) * (a1.X - b1.X);
            float div3 = (a2.X - a1.X) * (a1.Y - b1.Y) - (a2.Y - a1.Y) * (a1.X - b1.X);

            // Rejects pairs where a numerator and div have opposite signs, because then ua or ub
            // would be negative. This happens before any division.
            if ((div < 0 && div2 > 0) ||
                (div2 < 0 && div > 0) ||
                (div < 0 && div3 > 0) ||
                (div3 < 0 && div > 0))
                return false;

            float ua = div2 / div;
            float ub = div3 / div;


            // For a = (0,0)-(2,2) and b = (0,2)-(2,0): div = -8 and div2 = div3 = -4, so ua = ub =
            // 0.5 and the point is (1, 1).
            if (0 <= ua && ua <= 1 && 0 <= ub && ub <= 1)
            {
                p = new RD.PointFloat(a1.X + (ua * (a2.X - a1.X)),
                                      a1.Y + (ua * (a2.Y - a1.Y)));
                return true;
            }

            return false;
        }


        /// <summary>
        /// squared distance
        /// </summary>
        internal static float SquaredDistance(PointDouble3D p1, PointDouble3D p2)
        {
            // The sum is computed in double and narrowed to float only at the end.
            return (float) ((p2.X - p1.X) * (p2.X - p1.X)
                            + (p2.Y - p1.Y) * (p2.Y - p1.Y)
                            + (p2.Z - p1.Z) * (p2.Z - p1.Z));
        }

        /// <summary>
        /// squared distance
        /// </summary>
        internal static float SquaredDistance(Vector3 p1, Vector3 p2)
        {
            // SharpDX Vector3 components are already float, so the arithmetic is done in float.
            return (float) ((p2.X - p1.X) * (p2.X - p1.X)
                            + (p2.Y - p1.Y) * (p2.Y - p1.Y)
                            + (p2.Z - p1.Z) * (p2.Z - p1.Z));
        }

        internal static float Distance(PointDouble3D point1, PointDouble3D point2)
        {
            // Euclidean 3D distance in double, narrowed to float.
            return (float) Math.Sqrt((point2.X - point1.X) * (point2.X - point1.X) +
                                     (point2.Y - point1.Y) * (point2.Y - point1.Y) +
                                     (point2.Z - point1.Z) * (point2.Z - point1.Z));
        }

        internal static float Distance(RD.PointFloat3D point1, RD.PointFloat3D point2)
        {
            return (float) Math.Sqrt((point2.X - point1.X) * (point2.X - point1.X) +
                                     (point2.Y - point1.Y) * (point2.Y - point1.Y) +
                                     (point2.Z - point1.Z) * (point2.Z - point1.Z));
        }

        internal static float Distance(RD.PointFloat point1, RD.PointFloat point2)
        {
            // Euclidean 2D distance, narrowed to float.
            return (float) Math.Sqrt((point2.X - point1.X) * (point2.X - point1.X) +
                                     (point2.Y - point1.Y) * (point2.Y - point1.Y));
        }

        /// <summary>
        /// squared distance
        /// </summary>
        internal static float SquaredDistance(RD.PointFloat point1, RD.PointFloat point2)
        {
            // Float arithmetic with no square root, for comparisons where only ordering matters.
            return ((point2.X - point1.X) * (point2.X - point1.X) +
                    (point2.Y - point1.Y) * (point2.Y - point1.Y));
        }

        /// <summary>
        /// Distance between two points
        /// </summary>
        public static float DistanceOfPoints(PointFloat point1, PointFloat point2)
        {
            // Same result as the internal Distance overload, for the public PointFloat type.
            return (float) Math.Sqrt((point2.X - point1.X) * (point2.X - point1.X) +
                                     (point2.Y - point1.Y) * (point2.Y - point1.Y));
        }

        // this is basically a squared distance
        public static float RelativeDistanceOfPoints(PointFloat point1, PointFloat point2)
        {
            float dx = point2.X - point1.X;
            float dy = point2.Y - point1.Y;

            // Returns the squared distance: for (0,0) to (3,4) it is 25, not 5.
            return (float) (dx * dx) + (dy * dy);
        }

        /// <summary>
        /// Calculate the distance between
        /// point p0 and the line through p1 and p2.
        /// </summary>
        public static float PointDistanceFromLine(PointFloat p1, PointFloat p2, PointFloat p0)
        {
            // Perpendicular distance to the infinite line through p1 and p2: |cross product| / |p2
            // - p1|. For p1 (0,0), p2 (10,0) and p0 (4,3): |10*(0-3) - (0-4)*0| / 10 = 3. If p1
            // equals p2 the division is 0/0.
            return (float) (Math.Abs((p2.X - p1.X) * (p1.Y - p0.Y) - (p1.X - p0.X) * (p2.Y - p1.Y)) /
                            Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y)));
        }

        /// <summary>
        /// Calculate the distance between
        /// point p0 and the segment p1->p2.
        /// </summary>
        /// <returns>distance from line to a point</returns>
        public static float PointDistanceFromLineSegment(PointFloat p1, PointFloat p2, PointFloat p0)
        {
            // A and B give p0 relative to p1; C and D give the segment direction.
            float A = p0.X - p1.X;
            float B = p0.Y - p1.Y;
            float C = p2.X - p1.X;
            float D = p2.Y - p1.Y;

            float dot = A * C + B * D;
            float len_sq = C * C + D * D;
            float param = -1f;
            // For a zero-length segment param stays -1, so the clamp below picks p1 and the result
            // is the distance from p0 to p1.
            if (len_sq != 0)
            {
                param = dot / len_sq;
            }

            float xx;
            float yy;

            // Clamping the projection parameter to [0, 1] picks the nearest endpoint when the
            // perpendicular foot falls outside the segment.
            if (param < 0)
            {
                xx = p1.X;
                yy = p1.Y;
            }
            else if (param > 1)
            {
                xx = p2.X;
                yy = p2.Y;
            }
            else
            {
                xx = p1.X + param * C;
                yy = p1.Y + param * D;
            }

            float dx = p0.X - xx;
            float dy = p0.Y - yy;
            // For segment (0,0)-(10,0) and p0 (12,3): param = 120/100 = 1.2, which clamps to p2
            // (10,0), so the result is sqrt(4 + 9), about 3.61.
            return (float) Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// finds the closes point on a given vector and spits out the closest point on a line relative
        /// to the given point.
        /// </summary>
        /// <param name="lineP1">point from start of line.</param>
        /// <param name="lineP2">point from end of line.</param>
        /// <param name="p0">point that we want to find nearest point on line.</param>
        /// <param name="pointOnLine">nearest point on line.</param>
        /// <returns>squared distance</returns>
        internal static float ClosestPointOnSegment(PointFloat lineP1, PointFloat lineP2, PointFloat p0, out PointFloat pointOnLine)
        {
            // Same clamped projection as PointDistanceFromLineSegment, but it also returns the
            // nearest point and gives the distance squared.
            float A = p0.X - lineP1.X;
            float B = p0.Y - lineP1.Y;
            float C = lineP2.X - lineP1.X;
            float D = lineP2.Y - lineP1.Y;

            float dot = A * C + B * D;
            float len_sq = C * C + D * D;
            float param = -1f;
            if (len_sq != 0)
            {
                param = dot / len_sq;
            }

            float xx;
            float yy;

            if (param < 0)
            {
                xx = lineP1.X;
                yy = lineP1.Y;
            }
            else if (param > 1)
            {
                xx = lineP2.X;
                yy = lineP2.Y;
            }
            else
            {
                xx = lineP1.X + param * C;
                yy = lineP1.Y + param * D;
            }

            float dx = p0.X - xx;
            float dy = p0.Y - yy;
            pointOnLine = new PointFloat(xx, yy);

            // Returns the squared distance, so callers must take the square root for a true
            // length.
            return (dx * dx + dy * dy);
        }


        public static float PointDistanceFromLine(PointFloat p1, PointFloat p2, PointFloat p3,
                                                  out PointFloat linePoint,
                                                  out float coeff)
        {
            // Takes the square root of SquaredDistanceFromLineSegment, so a NaN from that method
            // (short segment or foot outside) is returned as NaN.
            return (float) Math.Sqrt(SquaredDistanceFromLineSegment(p1, p2, p3, out linePoint, out coeff));
        }

        /// <summary>
        /// squared distance
        /// </summary>
        internal static float SquaredDistanceFromLineSegment(PointFloat p1, PointFloat p2, PointFloat p, out PointFloat pIntersection,
                                                             out float coeff)
        {
            pIntersection = new PointFloat();
            coeff = Single.NaN;
            float A = p2.X - p1.X;
            float B = p2.Y - p1.Y;
            // dl is the segment length. Segments of length 0.1 or less are treated as degenerate
            // and return NaN, leaving pIntersection at its default and coeff at NaN.
            float dl = (float) Math.Sqrt(A * A + B * B);

            if (dl <= 0.1f)
            {
                return Single.NaN;
            }

            // u is the projection parameter of p onto the segment, with 0 at p1 and 1 at p2.
            float u = ((p.X - p1.X) * (p2.X - p1.X) + (p.Y - p1.Y) * (p2.Y - p1.Y)) / (dl * dl);

            // Unlike the clamping helpers, a foot outside the segment returns NaN instead of
            // measuring to an endpoint.
            if (u < 0 || 1 < u)
            {
                return Single.NaN;
            }

            // For p1 (0,0), p2 (10,0) and p (4,3): u = 40/100 = 0.4, the foot is (4,0), coeff is
            // 0.4, and the return is 9.
            pIntersection.X = p1.X + u * A;
            pIntersection.Y = p1.Y + u * B;
            coeff = u;
            A = p.X - pIntersection.X;
            B = p.Y - pIntersection.Y;

            return A * A + B * B;
        }

        /// <summary>
        /// squared distance
        /// </summary>
        internal static float SquaredDistanceFromSegment(RD.PointFloat p1, RD.PointFloat p2, RD.PointFloat p, out RD.PointFloat pIntersection,
                                                         out float coeff)
        {
            pIntersection = new RD.PointFloat();
            coeff = Single.NaN;
            var diffX = p2.X - p1.X;
            var diffY = p2.Y - p1.Y;
            // Vertical segments take a shortcut: if p's Y is within the segment span, the foot
            // shares p's Y and the result is the squared horizontal gap. coeff stays NaN on this
            // path.
            if (diffX == 0)
            {
                if (p1.Y <= p.Y && p.Y <= p2.Y || p2.Y <= p.Y && p.Y <= p1.Y)
                {
                    pIntersection.X = p1.X;
                    pIntersection.Y = p.Y;
                    float distVarX = p1.X - p.X;
                    return distVarX * distVarX;
                }

                return Single.NaN;
            }

            // Horizontal shortcut, mirrored: p's X must lie within the span, and the result is the
            // squared vertical gap. coeff again stays NaN.
            if (diffY == 0)
            {
                if (p1.X <= p.X && p.X <= p2.X || p2.X <= p.X && p.X <= p1.X)
                {
                    pIntersection.X = p.X;
                    pIntersection.Y = p1.Y;
                    float distVarY = p1.Y - p.Y;
                    return distVarY * distVarY;
                }

                return Single.NaN;
            }

            float lineLength = (float) Math.Sqrt(diffX * diffX + diffY * diffY);

            // The 0.1 length limit applies only to slanted segments; the axis-aligned shortcuts
            // above bypass it.
            if (lineLength <= 0.1f)
            {
                return Single.NaN;
            }

            // Same projection, with the same rejection outside [0, 1], as
            // SquaredDistanceFromLineSegment.
            float u = ((p.X - p1.X) * (p2.X - p1.X) + (p.Y - p1.Y) * (p2.Y - p1.Y)) / (lineLength * lineLength);

            if (u < 0 || 1 < u)
            {
                return Single.NaN;
            }

            pIntersection.X = p1.X + u * diffX;
            pIntersection.Y = p1.Y + u * diffY;
            coeff = u;
            diffX = p.X - pIntersection.X;
            diffY = p.Y - pIntersection.Y;

            return diffX * diffX + diffY * diffY;
        }

        /// <summary>
        /// "intersection" of a ray with a 3d point
        /// Returns squared distance
        /// </summary>
        /// <returns></returns>
        internal static float RayPointSquaredDistance(Ray r, RD.PointFloat3D p, out RD.PointFloat3D pIntersection)
        {
            // ab is the reversed ray direction and ap the vector from p to the ray origin. Both
            // feed the formula for squared distance from a point to a line.
            Vector3 ab = -r.Direction;
            Vector3 ap = r.Position - ExtensionsClass.ToV(p);
            float dot;

            float lSqap = ap.Length();
            lSqap *= lSqap;

            float lSqab = ab.Length();
            lSqab *= lSqab;

            Vector3.Dot(ref ap, ref ab, out dot);
            float lSqDotSq = dot * dot;

            // By Lagrange's identity, (|ap|²|ab|² - (ap·ab)²) / |ab|² equals |ap|² -
            // (ap·ab)²/|ab|², the squared perpendicular distance from p to the ray's infinite
            // line.
            float denominator = (lSqap * lSqab) - lSqDotSq;
            float distanceSq = denominator / lSqab;

            // Because ab is the negated direction, position - u*ab equals position + u*direction
            // with u = (p - position)·direction/|direction|², which is the foot of the
            // perpendicular.
            float u = Vector3.Dot(ap, ab) / lSqab;

            // u is not clamped, so the reported point may lie behind the ray origin.
            pIntersection = ExtensionsClass.ToR(r.Position - (u * ab));
            return distanceSq;
        }

        /// <summary>
        /// "intersection" of a ray with a 3d line segment
        /// Returns distance.
        /// </summary>
        /// <param name="r">Ray</param>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <param name="pIntersection">result</param>
        /// <returns></returns>
        internal static float RaySegmentDistance(Ray r, RD.PointFloat3D s1, RD.PointFloat3D s2, out RD.PointFloat3D pIntersection)
        {
            Vector3 r_Dir = r.Direction;
            Vector3 s_Direction = ExtensionsClass.ToV(s2 - s1);

            // n is perpendicular to both the ray and the segment. It is zero when they are
            // parallel.
            Vector3.Cross(ref r_Dir, ref s_Direction, out var n);

            // Parallel or zero-length directions give no unique closest approach, so the method
            // returns float.MaxValue with a NaN point.
            if (n == Vector3.Zero)
            {
                pIntersection = RD.PointFloat3D.NaN;
                return float.MaxValue;
            }

            Vector3 rayPosition = r.Position;
            Vector3 segmentStart = ExtensionsClass.ToV(s1);
            Vector3 offset = rayPosition - segmentStart;
            Vector3.Dot(ref n, ref offset, out var numerator);
            // Projecting the origin offset onto the unit common normal gives the distance between
            // the two infinite lines.
            var distance = (float) (Math.Abs(numerator) / n.Length());

            Vector3.Cross(ref r_Dir, ref n, out var test);
            // u is the parameter along s1-to-s2 of the segment line's point closest to the ray's
            // line. The scalar triple product over n·n is the usual closed form for the closest
            // approach between two lines.
            var u = Vector3.Dot(test, segmentStart - rayPosition) / Vector3.Dot(n, n);

            // Only the segment parameter is range-checked. A closest approach beyond either end
            // returns float.MaxValue, while one behind the ray origin is still accepted.
            if (u < 0 || 1 < u)
            {
                pIntersection = RD.PointFloat3D.NaN;
                return float.MaxValue;
            }

            // The reported point lies on the segment, interpolated by u from s1.
            pIntersection = s1 + (u * (s2 - s1));
            return distance;
        }

        public static bool PointInsidePolygon(PointFloat point, PointFloat[] polygon)
        {
            int count = polygon.Length;
            double targetY = point.Y;
            double targetX = point.X;
            bool pointIsInside = false;

            // Even-odd ray casting: a horizontal ray from the point toward +X toggles the state at
            // each edge it crosses. i2 starts at the last vertex so the first edge closes the
            // polygon.
            int i2 = count - 1;
            for (int i1 = 0;
                 i1 < count;
                 i1++)
            {
                // The straddle test makes the edge's Y values differ, so the division below never
                // has a zero denominator. The second part checks that the crossing lies to the
                // right of the point.
                if ((polygon[i1].Y > targetY) != (polygon[i2].Y > targetY) &&
                    ((targetX < (polygon[i2].X - polygon[i1].X) * (targetY - polygon[i1].Y) /
                      (polygon[i2].Y - polygon[i1].Y) + polygon[i1].X)))
                {
                    // For the square (0,0),(2,0),(2,2),(0,2) and point (1,1), only the edge at x =
                    // 2 passes both tests, so the result is one toggle: inside. An empty polygon
                    // returns false.
                    pointIsInside ^= true;
                }

                i2 = i1;
            }

            return (pointIsInside);
        }

        internal static bool IsPointInsidePolygon(RD.PointFloat p, RD.PointFloat[] poly)
        {
            int n = poly.Length;
            double y = p.Y;
            double x = p.X;
            bool inside = false;
            int i2 = n - 1;

            // Same algorithm as PointInsidePolygon. The i2 = i1++ increment moves i2 to the
            // previous vertex each step.
            for (int i1 = 0; i1 < n; i2 = i1++)
            {
                if ((poly[i1].Y > y) != (poly[i2].Y > y) &&
                    (x < (poly[i2].X - poly[i1].X) * (y - poly[i1].Y) / (poly[i2].Y - poly[i1].Y) + poly[i1].X)
                   )
                    inside ^= true;
            }

            return (inside);
        }

        internal static float[] ProjectionMaxima(Vector3[] axes, IList<Vector3> points)
        {
            // The DebugCheck calls state the preconditions: exactly four axes and a non-null,
            // non-empty point list.
            DebugCheck.AreEqual(4L, axes.Length, "Only designed to project 4 axis");
            DebugCheck.IsTrue(points != null, "points argument is null");
            DebugCheck.IsTrue(points.Count > 0, "No points to calculate projections from");
            var axis0 = axes[0];
            var axis1 = axes[1];
            var axis2 = axes[2];
            var axis3 = axes[3];
            float revaxis, revother, varAxis, otherAxis;

            // Starting at negative infinity means any finite projection replaces it. If every
            // point has a NaN component, all four maxima remain negative infinity.
            float max0 = float.NegativeInfinity;
            float max1 = float.NegativeInfinity;
            float max2 = float.NegativeInfinity;
            float max3 = float.NegativeInfinity;

            foreach (var point in points)
            {
                // Points with a NaN in any coordinate are skipped so they cannot corrupt the
                // maxima.
                if (float.IsNaN(point.X) || float.IsNaN(point.Y) || float.IsNaN(point.Z)) continue;

                var p = point;
                // Each point is projected onto each axis by a dot product, and the running maximum
                // per axis is kept.
                Vector3.Dot(ref axis0, ref p, out varAxis);
                Vector3.Dot(ref axis2, ref p, out otherAxis);
                Vector3.Dot(ref axis1, ref p, out revaxis);
                Vector3.Dot(ref axis3, ref p, out revother);

                max0 = Math.Max(varAxis, max0);
                max2 = Math.Max(otherAxis, max2);

                max1 = Math.Max(revaxis, max1);
                max3 = Math.Max(revother, max3);
            }

            // Results are returned in axis order 0 to 3, matching the order of the input axes.
            return new[] {max0, max1, max2, max3};
        }

        internal static float LineAngle(RD.PointFloat pStart, RD.PointFloat pEnd)
        {
            float theta;
            float diffX = pEnd.X - pStart.X;
            float diffY = pEnd.Y - pStart.Y;

            // The result ranges over [0, 2pi) for non-vertical lines. A vertical line gives
            // +HalfPi upward and -HalfPi downward, and two equal points also give -HalfPi.
            if (diffX == 0)
            {
                if (pEnd.Y > pStart.Y)
                {
                    theta = HalfPi;
                }
                else
                {
                    theta = -HalfPi;
                }
            }
            else if (diffY >= 0)
            {
                if (diffX > 0)
                {
                    // First quadrant (including a horizontal line pointing right): plain
                    // arctangent, in [0, pi/2).
                    theta = (float) Math.Atan((diffY) / (diffX));
                }
                else
                {
                    // Second quadrant, or a horizontal line pointing left: the arctangent is zero
                    // or negative, so adding pi gives (pi/2, pi].
                    theta = (float) Math.PI + (float) Math.Atan((diffY) / (diffX));
                }
            }
            else if (diffX < 0)
            {
                // Third quadrant: the arctangent is positive, so adding pi gives (pi, 3pi/2).
                theta = (float) Math.PI + (float) Math.Atan((diffY) / (diffX));
            }
            else
            {
                // Fourth quadrant: the arctangent is negative, so adding 2pi gives (3pi/2, 2pi).
                theta = (float) (2 * Math.PI) + (float) Math.Atan((diffY) / (diffX));
            }

            return theta;
        }

        /// <summary>
        /// Same quadrant logic as LineAngle, taking raw coordinates instead of points.
        /// </summary>
        public static float CalcAngleOfLineVectorFloat(float x1, float y1, float x2, float y2)
        {
            float theta;
            float diffX = x2 - x1;
            float diffY = y2 - y1;

            if (diffX == 0)
            {
                if (y2 > y1)
                {
                    theta = HalfPi;
                }
                else
                {
                    theta = -HalfPi;
                }
            }
            else if (diffY >= 0)
            {
                if (diffX > 0)
                {
                    theta = (float) Math.Atan((diffY) / (diffX));
                }
                else
                {
                    theta = (float) Math.PI + (float) Math.Atan((diffY) / (diffX));
                }
            }
            else if (diffX < 0)
            {
                theta = (float) Math.PI + (float) Math.Atan((diffY) / (diffX));
            }
            else
            {
                theta = (float) (2 * Math.PI) + (float) Math.Atan((diffY) / (diffX));
            }

            return (theta);
        }

        /// <summary>
        /// Same quadrant logic, computed in double and using HalfPiDouble for vertical lines.
        /// </summary>
        public static double CalcAngleOfLineVectorDouble(PointFloat pointFrom, PointFloat pointTo)
        {
            double theta;
            double diffX = pointTo.X - pointFrom.X;
            double diffY = pointTo.Y - pointFrom.Y;

            if (diffX == 0)
            {
                if (pointTo.Y > pointFrom.Y)
                {
                    theta = HalfPiDouble;
                }
                else
                {
                    theta = -HalfPiDouble;
                }
            }
            else if (diffY >= 0)
            {
                if (diffX > 0)
                {
                    theta = Math.Atan((diffY) / (diffX));
                }
                else
                {
                    theta = Math.PI + Math.Atan((diffY) / (diffX));
                }
            }
            else if (diffX < 0)
            {
                theta = Math.PI + Math.Atan((diffY) / (diffX));
            }
            else
            {
                theta = 2 * Math.PI + Math.Atan((diffY) / (diffX));
            }

            return theta;
        }

        internal static bool IsPointWithinSegmentBounds(RD.PointFloat a1, RD.PointFloat a2, RD.PointFloat b1, RD.PointFloat b2,
                                                        RD.PointFloat intersection)
        {
            // The one-unit tolerance widens each segment's bounding box so that points just
            // outside, through float rounding, still count.
            double eps = 1.0;
            if (Math.Min(a1.X, a2.X) - eps <= intersection.X && intersection.X <= Math.Max(a1.X, a2.X) + eps)
                if (Math.Min(a1.Y, a2.Y) - eps <= intersection.Y && intersection.Y <= Math.Max(a1.Y, a2.Y) + eps)
                    if (Math.Min(b1.X, b2.X) - eps <= intersection.X && intersection.X <= Math.Max(b1.X, b2.X) + eps)
                        if (Math.Min(b1.Y, b2.Y) - eps <= intersection.Y && intersection.Y <= Math.Max(b1.Y, b2.Y) + eps)
                            return (true);

            return (false);
        }

        internal static bool SegmentIntersectsPolyline(RD.PointFloat start, RD.PointFloat end, RD.PointFloat[] points)
        {
            int pointCount;

            // Open polyline: fewer than two points gives no segment and returns false.
            pointCount = points.Length - 1;
            if (pointCount < 1)
                return (false);

            // Returns at the first segment whose intersection also passes the tolerant bounds
            // check.
            for (int i = 0; i < pointCount; i++)
                if (SegmentIntersection(start, end, points[i], points[i + 1], out var intersectionPoint))
                    if (IsPointWithinSegmentBounds(start, end, points[i], points[i + 1], intersectionPoint))
                        return (true);

            return (false);
        }

        /// <summary>
        /// Checks whether two rotated rectangles overlap. Angles in degrees.
        /// </summary>
        internal static bool RotatedRectanglesOverlap(RectangleRD rect1, double angle1, RectangleRD rect2,
                                                      double angle2)
        {
            float x1 = rect1.Left;
            float w1 = rect1.Width;
            float y1 = rect1.Top;
            float h1 = rect1.Height;

            float x2 = rect2.Left;
            float w2 = rect2.Width;
            float y2 = rect2.Top;
            float h2 = rect2.Height;

            // Angles arrive in degrees and are converted to radians here.
            double angle1Rad = Math.PI * angle1 / 180;
            double angle2Rad = Math.PI * angle2 / 180;

            var rect1Center = new RD.PointFloat(x1 + w1 / 2, y1 + h1 / 2);
            var rect2Center = new RD.PointFloat(x2 + w2 / 2, y2 + h2 / 2);

            // Corners are expressed relative to the rectangle center so the rotation below turns
            // them about the center.
            var r1LeftTop = new RD.PointFloat(x1 - rect1Center.X, y1 - rect1Center.Y);
            var r1RightTop = new RD.PointFloat(x1 + w1 - rect1Center.X, y1 - rect1Center.Y);
            var r1RightBottom = new RD.PointFloat(x1 + w1 - rect1Center.X, y1 + h1 - rect1Center.Y);
            var r1LeftBottom = new RD.PointFloat(x1 - rect1Center.X, y1 + h1 - rect1Center.Y);

            // Each corner is rotated by the negated angle, in the order left-top, right-top,
            // right-bottom, left-bottom. Later edge tests depend on this order.
            var points1 = new RD.PointFloat[]
            {
                RotatePoint(r1LeftTop, -angle1Rad),
                RotatePoint(r1RightTop, -angle1Rad),
                RotatePoint(r1RightBottom, -angle1Rad),
                RotatePoint(r1LeftBottom, -angle1Rad)
            };

            // Starting values make the first corner set all four bounds.
            float max_x1 = float.MinValue;
            float min_x1 = float.MaxValue;
            float max_y1 = float.MinValue;
            float min_y1 = float.MaxValue;
            for (int i = 0; i < 4; i++)
            {
                // Moves the rotated corners back to absolute coordinates while building their
                // axis-aligned bounding box.
                points1[i].X += rect1Center.X;
                points1[i].Y += rect1Center.Y;

                if (max_x1 < points1[i].X) max_x1 = points1[i].X;
                if (points1[i].X < min_x1) min_x1 = points1[i].X;
                if (max_y1 < points1[i].Y) max_y1 = points1[i].Y;
                if (points1[i].Y < min_y1) min_y1 = points1[i].Y;
            }

            var r2LeftTop = new RD.PointFloat(x2 - rect2Center.X, y2 - rect2Center.Y);
            var r2RightTop = new RD.PointFloat(x2 + w2 - rect2Center.X, y2 - rect2Center.Y);
            var r2RightBottom = new RD.PointFloat(x2 + w2 - rect2Center.X, y2 + h2 - rect2Center.Y);
            var r2LeftBottom = new RD.PointFloat(x2 - rect2Center.X, y2 + h2 - rect2Center.Y);

            var points2 = new RD.PointFloat[]
            {
                RotatePoint(r2LeftTop, -angle2Rad),
                RotatePoint(r2RightTop, -angle2Rad),
                RotatePoint(r2RightBottom, -angle2Rad),
                RotatePoint(r2LeftBottom, -angle2Rad)
            };

            float max_x2 = float.MinValue;
            float min_x2 = float.MaxValue;
            float max_y2 = float.MinValue;
            float min_y2 = float.MaxValue;

            for (int i = 0; i < 4; i++)
            {
                points2[i].X += rect2Center.X;
                points2[i].Y += rect2Center.Y;

                if (max_x2 < points2[i].X) max_x2 = points2[i].X;
                if (points2[i].X < min_x2) min_x2 = points2[i].X;
                if (max_y2 < points2[i].Y) max_y2 = points2[i].Y;
                if (points2[i].Y < min_y2) min_y2 = points2[i].Y;
            }

            // If the bounding boxes do not overlap, the rotated rectangles cannot overlap, which
            // avoids the 16 segment tests.
            if (
                max_x1 < min_x2 || max_x2 < min_x1 ||
                max_y1 < min_y2 || max_y2 < min_y1
            )
                return false;


            // Reloads the named corners from the rotated, translated arrays; the earlier values
            // were center-relative and unrotated.
            r1LeftTop = points1[0];
            r1RightTop = points1[1];
            r1RightBottom = points1[2];
            r1LeftBottom = points1[3];

            r2LeftTop = points2[0];
            r2RightTop = points2[1];
            r2RightBottom = points2[2];
            r2LeftBottom = points2[3];

            // Tests each of the four edges of rectangle 1 against each of the four edges of
            // rectangle 2, 16 pairs in all, returning at the first crossing.
            if (SegmentIntersection(r1LeftTop, r1RightTop, r2LeftTop, r2RightTop, out var tempPoint))
                return true;
            if (SegmentIntersection(r1RightTop, r1RightBottom, r2LeftTop, r2RightTop, out tempPoint))
                return true;
            if (SegmentIntersection(r1RightBottom, r1LeftBottom, r2LeftTop, r2RightTop, out tempPoint))
                return true;
            if (SegmentIntersection(r1LeftBottom, r1LeftTop, r2LeftTop, r2RightTop, out tempPoint))
                return true;
            //
            if (SegmentIntersection(r1LeftTop, r1RightTop, r2RightTop, r2RightBottom, out tempPoint))
                return true;
            if (SegmentIntersection(r1RightTop, r1RightBottom, r2RightTop, r2RightBottom, out tempPoint))
                return true;
            if (SegmentIntersection(r1RightBottom, r1LeftBottom, r2RightTop, r2RightBottom, out tempPoint))
                return true;
            if (SegmentIntersection(r1LeftBottom, r1LeftTop, r2RightTop, r2RightBottom, out tempPoint))
                return true;
            //
            if (SegmentIntersection(r1LeftTop, r1RightTop, r2RightBottom, r2LeftBottom, out tempPoint))
                return true;
            if (SegmentIntersection(r1RightTop, r1RightBottom, r2RightBottom, r2LeftBottom, out tempPoint))
                return true;
            if (SegmentIntersection(r1RightBottom, r1LeftBottom, r2RightBottom, r2LeftBottom, out tempPoint))
                return true;
            if (SegmentIntersection(r1LeftBottom, r1LeftTop, r2RightBottom, r2LeftBottom, out tempPoint))
                return true;
            //
            if (SegmentIntersection(r1LeftTop, r1RightTop, r2LeftBottom, r2LeftTop, out tempPoint))
                return true;
            if (SegmentIntersection(r1RightTop, r1RightBottom, r2LeftBottom, r2LeftTop, out tempPoint))
                return true;
            if (SegmentIntersection(r1RightBottom, r1LeftBottom, r2LeftBottom, r2LeftTop, out tempPoint))
                return true;
            if (SegmentIntersection(r1LeftBottom, r1LeftTop, r2LeftBottom, r2LeftTop, out tempPoint))
                return true;

            // Check if one is inside another
            if (IsInsideRectangle(points1, points2)) return true;
            if (IsInsideRectangle(points2, points1)) return true;

            return false;
        }

        internal static double RegressionLineAngleDeg(PointFloat[] points, bool reverseSign)
        {
            // A least-squares slope, as in LinearFitSolveFactors, is turned into an angle.
            int count = points.Length;
            double n = count;
            double sumX2 = 0;
            double sumXY = 0;
            double sumX = 0;
            double sumY = 0;
            for (int i = 0;
                 i < count;
                 i++)
            {
                double x = points[i].X;
                double y = points[i].Y;
                sumX2 += x * x;
                sumXY += x * y;
                sumX += x;
                sumY += y;
            }

            // det is not checked here. The slope becomes infinite or NaN when it is zero.
            double det = n * sumX2 - sumX * sumX;
            double angleSlopeRad =
                (n * sumXY - sumX * sumY) / det; // Slope for linear regression line y = ax + b, a = angleSlope.
            // Atan2(slope, 1) maps the slope to (-90, 90) degrees. Points (0,0) and (1,1) give
            // slope 1 and 45 degrees, or -45 when reverseSign is set.
            return (180 * Math.Atan2(reverseSign ? -angleSlopeRad : angleSlopeRad, 1) / Math.PI); // Angle in degrees.
        }

        private static bool IsInsideRectangle(RD.PointFloat[] biggerRect, RD.PointFloat[] insideCandidate)
        {
            // Bounds come from specific corners: minX and minY from corner 0, maxX from corner 1,
            // and maxY from corner 2.
            float minX = biggerRect[0].X;
            float maxX = biggerRect[1].X;
            float minY = biggerRect[0].Y;
            float maxY = biggerRect[2].Y;

            // Loops over biggerRect.Length, so insideCandidate needs at least as many points.
            // Every candidate point must lie within the bounds.
            for (int i = 0; i < biggerRect.Length; i++)
            {
                if (insideCandidate[i].X < minX || maxX < insideCandidate[i].X ||
                    insideCandidate[i].Y < minY || maxY < insideCandidate[i].Y)
                    return false;
            }

            return true;
        }

        internal static RD.PointFloat[] CenteredRectangleCorners(float width, float height,
                                                                 RD.PointFloat center = default(RD.PointFloat))
        {
            // Corners run (-x,+y), (+x,+y), (+x,-y), (-x,-y) about center. Width 4 and height 2 at
            // the origin give (-2,1), (2,1), (2,-1), (-2,-1).
            float x = width / 2;
            float y = height / 2;
            return new[]
            {
                new RD.PointFloat(-x + center.X, y + center.Y),
                new RD.PointFloat(x + center.X, y + center.Y),
                new RD.PointFloat(x + center.X, -y + center.Y),
                new RD.PointFloat(-x + center.X, -y + center.Y)
            };
        }

        /// <summary>
        /// Corner points of a rectangle rotated by angle in radians
        /// </summary>
        internal static RD.PointFloat[] RotatedRectangleCorners(RectangleRD rect, double angleRad)
        {
            // Rotates the CornerPoints corners about the origin, not about the rectangle center,
            // because the offset passed is the default point.
            RD.PointFloat[] corners = ExtensionsClass.CornerPoints(rect, false);
            RotatePoints(ref corners, angleRad, default(RD.PointFloat));
            return corners;
        }

        /// <summary>
        /// Rotates points by angle in radians and moves them by <paramref name="offset"/>
        /// </summary>
        internal static void RotatePoints(ref RD.PointFloat[] points, double angleRad,
                                          RD.PointFloat offset = default(RD.PointFloat))
        {
            // Sine and cosine are computed once and shared by every point.
            float sin = (float) Math.Sin(angleRad);
            float cos = (float) Math.Cos(angleRad);
            int pointCount = points.Length;
            for (int i = 0; i < pointCount; i++)
            {
                // Each element of the array is updated in place by PointFloat.Rotate, then
                // translated, so rotation happens before the offset.
                points[i].Rotate(sin, cos);
                points[i].X += offset.X;
                points[i].Y += offset.Y;
            }
        }

        public static double Gaussian(double input, double mean, double std)
        {
            // Unnormalized bell curve with peak 1 at the mean. For example, input = mean + std
            // gives exp(-0.5), about 0.607.
            return (1 * Math.Exp(-(input - mean) * (input - mean) / (2 * std * std)));
        }

        /// <summary>
        /// Points <b>
        /// ROTATION IN RADIANS
        /// </b>
        /// </summary>
        public static PointFloat Rotate(PointFloat point, double angleRad)
        {
            // An exact multiple of 2pi, including 0, returns the point unchanged without
            // trigonometry. Other angles go through float sine and cosine.
            if (angleRad % (2 * Math.PI) == 0)
            {
                return point;
            }

            float sin = (float) Math.Sin(angleRad);
            float cos = (float) Math.Cos(angleRad);
            float x = point.X, y = point.Y;
            // Standard 2D rotation matrix. For example, (1,0) rotated by pi/2 becomes about (0,1),
            // with a tiny leftover X from float rounding.
            return new PointFloat(x * cos - y * sin, x * sin + y * cos);
        }

        /// <summary>
        /// Angle in radians
        /// </summary>
        internal static RD.PointFloat RotatePoint(RD.PointFloat point, double angleRad)
        {
            // Same rotation as Rotate without the multiple-of-2pi shortcut, for the internal point
            // type.
            float sin = (float) Math.Sin(angleRad);
            float cos = (float) Math.Cos(angleRad);
            float x = point.X, y = point.Y;
            return (new RD.PointFloat(x * cos - y * sin, x * sin + y * cos));
        }

        internal static void MakePositive(ref RectangleRD rect)
        {
            // A negative width is normalized by moving X to the far edge. X = 10 with Width = -4
            // becomes X = 6 with Width = 4, covering the same span.
            if (rect.Width < 0)
            {
                rect.X += rect.Width;
                rect.Width *= -1;
            }

            // Height is handled independently in the same way: Y = 5 with Height = -3 becomes Y =
            // 2 with Height = 3.
            if (rect.Height < 0)
            {
                rect.Y += rect.Height;
                rect.Height *= -1;
            }
        }

        internal static void MakePositive(ref RectangleXYF rect)
        {
            // Same normalization for RectangleXYF.
            if (rect.Width < 0)
            {
                rect.X += rect.Width;
                rect.Width *= -1;
            }

            if (rect.Height < 0)
            {
                rect.Y += rect.Height;
                rect.Height *= -1;
            }
        }

        /// <summary>
        /// Height to the left
        /// </summary>
        internal static RD.PointFloat PerpendicularOffset(float width, float height, float angle)
        {
            // Squared width and height are weighted by the angle value through frac.
            double w2 = Math.Pow(width, 2);
            double h2 = Math.Pow(height, 2);
            double frac = Math.Sqrt(w2 * Math.Pow(angle, 2) + h2);
            // For width 2, height 1 and angle 1: w2 = 4, h2 = 1, frac = sqrt(5), about 2.236, so
            // the result is about (-1.789, 0.447). Angle 0 with width and height 1 gives (0, 1).
            return new RD.PointFloat((float) (-w2 * angle / frac), (float) (h2 / frac));
        }

        /// <summary>
        /// projects something on line <paramref name="what"/> IS the magnitude of the projection
        /// </summary>
        internal static double ProjectLength(double what, double angleRad)
        {
            // Scalar projection: a length of 10 at pi/3 gives 5.
            return Math.Cos(angleRad) * what;
        }

        internal static Vector3 ProjectOnto(Vector3 what, Vector3 on)
        {
            //https://stackoverflow.com/questions/65385127/how-to-solve-the-vector-projection-problem-shown-in-this-image-in-code
            on.Normalize();

            // on is normalized first, so the dot product is the signed length of what along on,
            // and scaling the unit vector by it gives the vector projection. on is a struct
            // parameter, so the caller's vector is not changed.
            Vector3.Dot(ref on, ref what, out var lengthAlongThere);
            return (on * lengthAlongThere);
        }

        /// <summary>
        /// projects something on line <paramref name="what"/> IS the magnitude of the projection
        /// </summary>
        internal static float ProjectionLength(Vector3 what, Vector3 on)
        {
            // Plain dot product with no normalization, so it equals the length along on only when
            // on has unit length.
            Vector3.Dot(ref what, ref on, out var lengthAlongThere);
            return lengthAlongThere;
        }

        internal static void ProjectionLength(ref Vector3 what, ref Vector3 on, ref float lengthAlongThere)
        {
            // Same dot product as the overload above, written into the caller's float through ref
            // parameters.
            Vector3.Dot(ref what, ref on, out lengthAlongThere);
        }

        internal static Vector3 RayPlaneIntersection(Vector3 direction, Vector3 origin, Vector3 planeNormal, Vector3 planeOrigin, out float distance)
        {
            // distance is the ray parameter, in multiples of direction, at which the ray meets the
            // plane. A direction parallel to the plane gives a zero denominator and a non-finite
            // distance.
            distance = Vector3.Dot(planeOrigin - origin, planeNormal) /
                       Vector3.Dot(planeNormal, direction);
            // The intersection is origin + distance * direction. A negative distance puts it
            // behind the origin.
            var intersection = origin + (distance * direction);
            return intersection;
        }

        /// <summary>
        /// perpendicular
        /// </summary>
        internal static Vector3 PerpendicularComponent(Vector3 comp, Vector3 with)
        {
            // Subtracts comp's projection onto with, leaving the part perpendicular to with. For
            // comp (1,1,0) and with (1,0,0) the result is (0,1,0).
            Vector3 projOfCompOnWith = comp - (Vector3.Dot(comp, with) / with.LengthSquared() * with);
            return projOfCompOnWith;
        }

        /// <summary>
        /// radians "angle between two vectors; line
        /// </summary>
        internal static double AngleBetween(Vector3 us, Vector3 them)
        {
            // dot product of v1 and v2 is equal to the product of their magnitudes times the cosine of the angle between them.
            return Math.Acos(Math.Max(Math.Min(Vector3.Dot(us, them) / (us.Length() * them.Length()), 1f), -1f));
        }

        internal static bool AreParallel(Vector3 us, Vector3 them)
        {
            // Normalizes local copies only. Opposite directions also count as parallel because the
            // absolute value of the dot product is taken.
            us.Normalize();
            them.Normalize();

            // Parallel unit vectors have |dot| equal to 1, so the test accepts a gap within
            // MathUtil.ZeroTolerance.
            return Math.Abs(Math.Abs(Vector3.Dot(us, them)) - 1.0f) < MathUtil.ZeroTolerance;
        }

        public static double AngleDegInFirstFullCircle(double value)
        {
            // Result lies in [0, 360). For example, -30 gives 330 and 725 gives 5.
            return AngleIn1stFull(360, value);
        }

        public static double AngleRadInFirstFullCircle(double value)
        {
            return AngleIn1stFull(2 * Math.PI, value);
        }

        private static double AngleIn1stFull(double fullCircleAngle, double angle)
        {
            // C#'s % keeps the sign of the dividend, so adding a full circle and taking % again
            // maps negatives into range. For -30: -30 % 360 = -30, +360 gives 330, and 330 % 360 =
            // 330.
            return (angle % fullCircleAngle + fullCircleAngle) %
                   fullCircleAngle; // https://stackoverflow.com/questions/5385024/mod-in-python
        }

        //https://gamedev.net/forums/topic/311742-vector-rotation-with-quaternions-continued/2981914/
        internal static Vector3 DominantAxis(Vector3 normal)
        {
            // Returns the signed unit axis of the largest-magnitude component of the normalized
            // normal. On ties X wins over Y and Z, and Y wins over Z, because the later branches
            // use strict comparisons.
            var unitNormal = ExtensionsClass.Normalized(normal);
            var up = Vector3.Zero;

            //https://stackoverflow.com/questions/18545230/how-to-rotate-a-2d-vector-to-a-plane-perpendicular-to-z-axis-in-3d
            if (Math.Abs(unitNormal.X) >= Math.Abs(unitNormal.Y) &&
                Math.Abs(unitNormal.X) >= Math.Abs(unitNormal.Z))
            {
                // The sign of the dominant component picks the positive or negative axis; zero
                // counts as positive.
                if (unitNormal.X >= 0)
                {
                    up = Vector3.UnitX;
                }
                else
                {
                    up = -Vector3.UnitX;
                }
            }
            else if (Math.Abs(unitNormal.Y) > Math.Abs(unitNormal.X) &&
                     Math.Abs(unitNormal.Y) >= Math.Abs(unitNormal.Z))
            {
                if (unitNormal.Y >= 0)
                {
                    up = Vector3.UnitY;
                }
                else
                {
                    up = -Vector3.UnitY;
                }
            }
            else if (Math.Abs(unitNormal.Z) > Math.Abs(unitNormal.X) &&
                     Math.Abs(unitNormal.Z) > Math.Abs(unitNormal.Y))
            {
                if (unitNormal.Z >= 0)
                {
                    up = Vector3.UnitZ;
                }
                else
                {
                    up = -Vector3.UnitZ;
                }
            }

            // Vector3.Zero remains only when no branch matches, for example when components are
            // NaN and every comparison fails.
            return up;
        }

        internal static void OrientationToVectors(OrientationModes mode, double[] p1, out Vector3 normal,
                                                  out Vector3 surfaceUp)
        {
            // Exactly three angles are required: index 0 rotates about X, 1 about Y and 2 about Z,
            // each passed to Quaternion.RotationAxis.
            if (p1.Length != 3)
            {
                throw new ArgumentException("Requires 3 values");
            }

            double xd = p1[0];
            double yd = p1[1];
            double zd = p1[2];

            Vector3 surfaceUp2 = Vector3.Zero;
            Vector3 normal2 = Vector3.Zero;


            // One quaternion per axis, built before the switch. The modes differ only in how these
            // are combined.
            var qy = Quaternion.RotationAxis(Vector3.UnitY, (float) yd);
            var qx = Quaternion.RotationAxis(Vector3.UnitX, (float) xd);
            var qz = Quaternion.RotationAxis(Vector3.UnitZ, (float) zd);

            switch (mode)
            {
                // All three rotations are composed into one quaternion, and both the up vector
                // (from UnitY) and the normal (from UnitZ) are transformed by it.
                case OrientationModes.ZXY_Extrinsic:
                {
                    //https://stackoverflow.com/a/62408905/3921810
                    var q = qy * (qx * qz);
                    surfaceUp2 = Vector3.Transform(Vector3.UnitY, q);
                    normal2 = Vector3.Transform(Vector3.UnitZ, q);
                    break;
                }
                // Mixed mode, also the fallback for unlisted modes: the normal gets only the Y and
                // X rotations, while surfaceUp gets only the Z rotation.
                case OrientationModes.XYZ_Mixed:
                default:
                {
                    //http://www.euclideanspace.com/maths/geometry/rotations/conversions/eulerToQuaternion/
                    var q = qy * qx;
                    surfaceUp2 = Vector3.Transform(Vector3.UnitY, qz);
                    normal2 = Vector3.Transform(Vector3.UnitZ, q);

                    break;
                }
            }

            // Outputs are assigned once at the end from the locals set in the chosen branch.
            surfaceUp = surfaceUp2;
            normal = normal2;
        }

        /// <summary>
        /// Calculates zxy axis rotation angles from
        /// <paramref name="normal"/> and <paramref name="surfaceUp"/>
        /// </summary>
        internal static double[] VectorsToOrientation(OrientationModes mode, Vector3 normal, Vector3 surfaceUp)
        {
            // Result layout matches the input of OrientationToVectors: index 0 is the X angle, 1
            // the Y angle and 2 the Z angle.
            double[] result = new double[3];

            // Normalized copies are used so that Asin receives a value within [-1, 1] for a valid
            // unit normal.
            var normal0 = ExtensionsClass.Normalized(normal);
            var surfaceUp0 = ExtensionsClass.Normalized(surfaceUp);


            switch (mode)
            {
                //https://gamedev.stackexchange.com/a/183168/136286
                case OrientationModes.XYZ_Mixed:
                {
                    // The Y angle is the heading of the normal in the XZ plane, and the X angle
                    // comes from the normal's Y component.
                    result[1] = Math.Atan2(normal0.X, normal0.Z);
                    result[0] = -Math.Asin(Vector3.Dot(normal0, Vector3.UnitY));
                    // The Z angle here is read directly from the un-normalized surfaceUp. Atan2
                    // depends only on the ratio of its arguments, so the vector's length does not
                    // change the result.
                    result[2] = Math.Atan2(-surfaceUp.X, surfaceUp.Y);

                    break;
                }
                case OrientationModes.ZXY_Extrinsic:
                {
                    // The X and Y angles are computed as in mixed mode.
                    result[0] = -Math.Asin(Vector3.Dot(normal0, Vector3.UnitY));
                    result[1] = Math.Atan2(normal0.X, normal0.Z);

                    // Undoes the X and Y rotations on the up vector so that the remaining tilt is
                    // the Z rotation alone, which is then read with Atan2.
                    var qq = Quaternion.RotationAxis(Vector3.UnitX, (float) -result[0]) *
                             Quaternion.RotationAxis(Vector3.UnitY, (float) -result[1]);
                    var surface1 = Vector3.Transform(surfaceUp0, qq);
                    result[2] = Math.Atan2(-surface1.X, surface1.Y);

                    break;
                }
                default:
                    // Any mode without a case branch throws, unlike OrientationToVectors, which
                    // falls back to mixed mode.
                    throw new ArgumentException($"Implemented modes only, was{mode}");
            }

            return result;
        }


        internal static void ApplyAspectRatio(ref RD.PointFloat pA, float extraRatio)
        {
            // The point is stretched on one axis only: a ratio below 1 divides Y (0.5 doubles Y),
            // and otherwise X is multiplied (2 doubles X).
            if (extraRatio < 1)
            {
                pA.Y /= extraRatio;
            }
            else
            {
                pA.X *= extraRatio;
            }
        }

        internal static bool ContainsNaN(Matrix matrix)
        {
            // Walks all 16 elements of the SharpDX Matrix through its indexer and stops at the
            // first NaN.
            bool hitRayIsFixed = false;
            for (int i = 0; i < 16; i++)
            {
                if (float.IsNaN(matrix[i]))
                {
                    hitRayIsFixed = true;
                    break;
                }
            }

            return hitRayIsFixed;
        }

        internal static RectangleRD BoundingRectangle(RD.PointFloat[] points)
        {
            // Start values make the first point set all four bounds. An empty array keeps them,
            // giving X = float.MaxValue and a negative width.
            float minX = float.MaxValue; //min x coordinate of rectangle
            float maxX = float.MinValue; //max x coordinate of rectangle
            float minY = float.MaxValue; //min y coordinate of rectangle
            float maxY = float.MinValue; //max y coordinate of rectangle

            for (int i = 0; i < points.Length; ++i)
            {
                if (points[i].X > maxX)
                {
                    maxX = points[i].X;
                }

                if (points[i].X < minX)
                {
                    minX = points[i].X;
                }

                if (points[i].Y > maxY)
                {
                    maxY = points[i].Y;
                }

                if (points[i].Y < minY)
                {
                    minY = points[i].Y;
                }
            }

            // Width and height are the spans between the extremes. For points (1,2) and (4,6) the
            // result is (1, 2, 3, 4).
            return (new RectangleRD(minX, minY, maxX - minX, maxY - minY));
        }

        internal static PointDouble3D Add(PointDouble3D a, PointDouble3D b)
        {
            // Component-wise sum in double.
            return (new PointDouble3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z));
        }

        internal static PointDouble3D Multiply(double d, PointDouble3D p)
        {
            // Scales each component by d.
            return (new PointDouble3D(d * p.X, d * p.Y, d * p.Z));
        }

        /// <summary>
        /// Shared format strings read by RadiansAsDegreesString, RadiansAsGradsString and
        /// RadiansAsString. They are static, so any change applies to every caller.
        /// </summary>
        private static string m_RoundFormat = "";
        private static string m_GradsRoundFormat = "";
        private static string m_PreciseDoubleFormat = "";
        private static readonly double epsilonDouble = 1e-12;
    }
}
