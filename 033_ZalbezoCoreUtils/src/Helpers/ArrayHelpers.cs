/*
 * Static helper and extension methods for numeric arrays. They convert between float, double and
 * int element types and reshape data between rectangular, jagged and List forms. They also cover
 * elementwise arithmetic, statistics, normalization, random and synthetic signals, text formatting
 * and binary file I/O. The methods are independent and share no state except one lazily created
 * Random instance used by the random generators. Binary readers and writers pair up by layout: a
 * rectangular matrix is an int32 row count, an int32 column count, then values column by column,
 * while the jagged and list forms use the header orders given at each method. Most methods
 * allocate a new result; the void arithmetic methods and those whose names end in ip or InPlace
 * modify their argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using System.IO;
using MathNet.Numerics.Statistics;

using System.Runtime.CompilerServices;
using System.Text;
using Accord;
using Accord.Math;

namespace Zalbezo.CoreUtils.Helpers
{
    /// <summary>
    /// Every member is static; most are extension methods on arrays or List collections, and
    /// overloads sharing a name differ by element type or rank.
    /// </summary>
    public static class ArrayHelpers
    {
        /// <summary>
        /// Copies the first nChannel rows of a rectangular array into separate row arrays, each as
        /// long as the column count. A smaller nChannel leaves the remaining rows out; a larger one
        /// throws IndexOutOfRangeException when the missing row is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[][] ToSubRowArrays(this double[,] arr, int nChannel)
        {
            double[][] data = new double[nChannel][];
            int nSamples = arr.GetLength(1);

            for (int c = 0; c < nChannel; c++)
            {
                double[] subArr = new double[nSamples]; 

                for (int i = 0; i < nSamples; i++)
                    subArr[i] = arr[c, i];
                data[c] = subArr;
            }

            return data;
        }

        /// <summary>
        /// Returns a new array of square roots computed in double and narrowed to float; a negative
        /// element becomes NaN.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float[] Sqrt(this float[] arr)
        {
            float[] res = new float[arr.Length];
            for (int i = 0; i < arr.Length; i++)
                res[i] = (float)Math.Sqrt(arr[i]);

            return res;
        }

        /// <summary>
        /// The result has the length of indices, not of arr, with arr[indices[i]] at each position.
        /// Indices may repeat or skip positions: arr {10, 20, 30} with indices {2, 0, 2} gives {30,
        /// 10, 30}.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] ReOrder(this double[] arr, int[] indices)
        {
            int len = indices.Length;
            double[] res = new double[len];
            for (int i = 0; i < len; i++)
                res[i] = arr[indices[i]];

            return res;
        }

        /// <summary>
        /// Makes two LINQ passes for the minimum and maximum and wraps them in an Accord
        /// DoubleRange. An empty array makes Min throw InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DoubleRange GetRange(this double[] arr)
        {
            double min = arr.Min();
            double max = arr.Max();

            return new DoubleRange(min, max);
        }

        /// <summary>
        /// Keeps every factor-th element starting at index 0. The output length is the integer
        /// quotient of the length by factor, so a trailing partial block is dropped: 10 elements
        /// with factor 3 give indices 0, 3 and 6, and index 9 is not used. A factor of zero throws
        /// DivideByZeroException.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] Decimate(this double[] arr, int factor)
        {
            int N = arr.Length / factor;
            double[] res = new double[N];
            for (int i = 0; i < N; i++)
                res[i] = arr[i * factor];

            return res;
        }

        /// <summary>
        /// Appends N zeros: the result has length arr.Length + N, and the new tail keeps the
        /// default value 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] ZeroExtend(this double[] arr, int N)
        {
            int curLen = arr.Length;
            double[] zeroExtended = new double[curLen + N];
            for (int i = 0; i < curLen; i++)
                zeroExtended[i] = arr[i];

            return zeroExtended;
        }

        /// <summary>
        /// Here N is the final length, unlike ZeroExtend, where it is the number of elements added.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] ZeroPad(this double[] arr, int N)
        {
            int oldLen = arr.Length;
            // When no padding is needed the input instance itself is returned rather than a copy,
            // so later writes to the result also change arr.
            if (oldLen >= N)  // N is the total len after zeropadding
                return arr;

            double[] zeroPadded = new double[N];

            for (int i = 0; i < oldLen; i++)
                zeroPadded[i] = arr[i];

            return zeroPadded;
        }

        /// <summary>
        /// Calculates the numeric difference of element i+1 and element i of array.
        /// Size of the result is one less than the size of the input array itself.
        /// </summary>
        /// <param name="arr">An array for elementwise difference calculation</param>
        /// <returns>The result of the difference of array elements</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] Diff(this double[] arr)
        {
            // Example: {1, 4, 9} gives {3, 5}. An empty input asks for an array of length -1,
            // which throws OverflowException.
            int curLen = arr.Length;
            double[] diffArr = new double[curLen - 1];
            for (int i = 0; i < curLen - 1; i++) 
                diffArr[i] = arr[i + 1] - arr[i];

            return diffArr;
        }

        /// <summary>
        /// Calculates the numeric difference of element i+1 and element i of array.
        /// Size of the result is one less than the size of the input array itself.
        /// </summary>
        /// <param name="arr">An array for elementwise difference calculation</param>
        /// <returns>The result of the difference of array elements</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int[] Diff(this int[] arr)
        {
            // The subtraction uses C#'s default unchecked int arithmetic, so a difference beyond
            // the int range wraps around unless overflow checking is enabled for the build.
            int curLen = arr.Length;
            int[] diffArr = new int[curLen - 1];
            for (int i = 0; i < curLen - 1; i++)
                diffArr[i] = arr[i + 1] - arr[i];

            return diffArr;
        }

        /// <summary>
        /// Finds indices of all positive elements in a given array.
        /// </summary>
        /// <param name="arr">An array to be searched.</param>
        /// <returns>An int array cointaining the indices of the positive elemnts of the input.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int[] Find(this int[] arr)
        {
            // Only strictly positive values qualify, so zeros are skipped: {0, 3, -1, 2} gives {1,
            // 3}. Indices come out in ascending order.
            int curLen = arr.Length;
            List<int> foundIndices = new List<int>();
            for (int i = 0; i < curLen; i++)
                if (arr[i] > 0)
                    foundIndices.Add(i);

            return foundIndices.ToArray();
        }

        /// <summary>
        /// Calculates the Root Mean Square (RMS) value of the input data
        /// </summary>
        /// <param name="arr">The array for RMS calculation</param>
        /// <returns></returns>
        public static double Rms(this double[] arr)
        {
            // Squares each element, averages over the array length and takes the root: {3, 4}
            // gives sqrt(25 / 2), about 3.536. An empty array gives 0 / 0, so the result is NaN.
            return Math.Sqrt(arr.Sum(d => d * d) / arr.Length);
        }

        /// <summary>
        /// Round entire array to specified decimal point to be compared in test functions
        /// </summary>
        /// <param name="arr">The array to be rounded</param>
        /// <param name="nDecimalPoints">The decimal point to be rounded to</param>
        public static void Round(this double[,] arr, int nDecimalPoints)
        {
            // Rounds in place with Math.Round's default midpoint rule, which rounds halves to the
            // nearest even digit: 2.5 with zero decimals becomes 2 and 3.5 becomes 4.
            int nRows = arr.GetLength(0);
            int nColumns = arr.GetLength(1);

            for (int i = 0; i < nRows; i++)
                for (int j = 0; j < nColumns; j++)
                    arr[i, j] = Math.Round(arr[i, j], nDecimalPoints);
        }

        /// <summary>
        /// Converts a multi-dimensional array to a 1-dimensional array
        /// </summary>
        /// <param name="arr">Array data</param>
        /// <param name="columnMajor">TRUE if data is to be flattened in columnMajor ordering</param>
        /// <returns></returns>
        public static double[] Flatten2D(this double[,] arr, bool columnMajor = true)
        {
            // Column-major order walks down each column before moving right: [[1, 2], [3, 4]]
            // becomes {1, 3, 2, 4}. ToVector and ToColumnArray use row-major order instead.
            int nRows = arr.GetLength(0);
            int nColumns = arr.GetLength(1);

            double[] data = new double[nRows * nColumns];
            int ind = 0;
            if (columnMajor)
            {
                for (int j = 0; j < nColumns; j++)
                    for (int i = 0; i < nRows; i++)
                    {
                        data[ind] = arr[i, j];
                        ind++;
                    }
            }
            else
                throw new NotImplementedException();

            return data;
        }

        /// <summary>
        /// Returns a subarray of a given array from a given offset and length
        /// </summary>
        /// <param name="arr">Array data</param>
        /// <param name="n">Length of subarray</param>
        /// <param name="offset">Starting offset</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float[] SubArray(this float[] arr, int n, int offset = 0)
        {
            // Copies n elements starting at offset, so offset + n must not exceed the array
            // length.
            var subArr = new float[n];
            for (int ch = 0; ch < n; ch++)
                subArr[ch] = arr[ch + offset];

            return subArr;
        }

        /// <summary>
        /// Returns a subset of channel data from settable indices
        /// </summary>
        /// <param name="channelData">Original channel data</param>
        /// <param name="indexMin">Starting index</param>
        /// <param name="indexMax">End index</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static List<double[]> GetSubData(this List<double[]> channelData, int indexMin = -1, int indexMax = -1)
        {
            // The bounds check reads only the first channel's length, so every channel is expected
            // to have at least that many samples. An empty list throws when element 0 is read.
            int nTotalSamples = channelData[0].Length;
            // The default -1 for both indices passes this check, so the defaults reach Accord's
            // GetSubVector unchanged.
            if (indexMin >= nTotalSamples || indexMax >= nTotalSamples || indexMin > indexMax)
                throw new ArgumentException("index Error: Total # of Samples= " + nTotalSamples + ", index min= " + indexMin + ", index max= " + indexMax);

            int nChannels = channelData.Count;
            var subData = new List<double[]>(nChannels);

            for (int ch = 0; ch < nChannels; ch++)
                subData.Add(channelData[ch].GetSubVector(indexMin, indexMax));

            return subData;
        }

        /// <summary>
        /// Returns a subset of channel data from settable indices
        /// </summary>
        /// <param name="channelData">Original channel data</param>
        /// <param name="indexMin">Starting index</param>
        /// <param name="indexMax">End index</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static List<float[]> GetSubData(this List<float[]> channelData, int indexMin = -1, int indexMax = -1)
        {
            // Same guard on the first channel's length and the same per-channel cut as the double
            // overload.
            int nTotalSamples = channelData[0].Length;
            if (indexMin >= nTotalSamples || indexMax >= nTotalSamples || indexMin > indexMax)
                throw new ArgumentException("index Error: Total # of Samples= " + nTotalSamples + ", index min= "
                    + indexMin + ", index max= " + indexMax);

            int nChannels = channelData.Count;
            var subData = new List<float[]>(nChannels);
            for (int ch = 0; ch < nChannels; ch++)
                subData.Add(channelData[ch].GetSubVector(indexMin, indexMax));

            return subData;
        }

        /// <summary>
        /// Returns a subarray of a given array from a given offset and length
        /// </summary>
        /// <param name="arr">Array data</param>
        /// <param name="n">Length of subarray</param>
        /// <param name="offset">Starting offset</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] SubArray(this double[] arr, int n, int offset = 0)
        {
            // Copies elements offset through offset + n - 1: {5, 6, 7, 8} with n 2 and offset 1
            // gives {6, 7}.
            double[] subArr = new double[n];
            for (int ch = 0; ch < n; ch++)
                subArr[ch] = arr[ch + offset];

            return subArr;
        }

        /// <summary>
        /// Calculates the magnitude of a given array
        /// Usually used with sparse vectors
        /// </summary>
        /// <param name="arr">Array data</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double Magnitude(this IEnumerable<double> arr)
        {
            // Euclidean norm, the square root of the sum of squares: {3, 4} gives 5. The sequence
            // is enumerated once, and an empty one gives 0.
            return Math.Sqrt(arr.Sum(d => d * d));
        }

        /// <summary>
        /// Converts integer array to its double type equivalent
        /// </summary>
        /// <param name="arr">Input data to be converted</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] ToDouble(this int[] arr)
        {
            // Every int converts to double exactly, since double holds integers up to 2^53 without
            // loss.
            int nn = arr.Length;
            double[] res = new double[nn];

            for (int i = 0; i < nn; i++)
                res[i] = arr[i];

            return res;
        }

        /// <summary>
        /// Converts float matrix to its double type equivalent
        /// </summary>
        /// <param name="arr">Input data to be converted</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static List<double[]> ToDouble(this List<float[]> arr)
        {
            // Each channel keeps its own length, so ragged lists convert without truncation; the
            // outer list and every inner array are new.
            int nCh = arr.Count;
            var res = new List<double[]>(nCh);

            for (int ch = 0; ch < nCh; ch++)
            {
                int nn = arr[ch].Length;
                double[] arr1 = new double[nn];

                for (int i = 0; i < nn; i++)
                    arr1[i] = arr[ch][i];

                res.Add(arr1);
            }

            return res;
        }

        /// <summary>
        /// Converts float array to its double type equivalent
        /// </summary>
        /// <param name="arr">Input data to be converted</param>
        /// <param name="convertNonFiniteValues">TRUE is infinitive or NaN values are to be converted to zero</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] ToDouble(this float[] arr, bool convertNonFiniteValues = false)
        {
            int nn = arr.Length;
            double[] res = new double[nn];

            if (convertNonFiniteValues)
            {
                for (int i = 0; i < nn; i++)
                {
                    var v = arr[i];
                    // The float is widened to double for these tests, which keeps infinities and
                    // NaN as they are. With the flag set such elements become 0; otherwise the
                    // else branch passes them through unchanged.
                    if (double.IsInfinity(v) || double.IsNaN(v))
                        res[i] = 0;
                    else
                        res[i] = v;
                }
            }
            else
                for (int i = 0; i < nn; i++)
                    res[i] = arr[i];

            return res;
        }

        /// <summary>
        /// Converts double array to its float type equivalent
        /// </summary>
        /// <param name="arr">Input data to be converted</param>
        /// <param name="startIndex">Optional start index</param>
        /// <param name="endIndex">Optional end index</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float[] ToFloat(this double[] arr, int startIndex = -1, int endIndex = -1)
        {
            // -1 is the sentinel for both bounds, meaning the first element and the last element
            // respectively; the end index is inclusive.
            if (startIndex == -1)
                startIndex = 0;

            if (endIndex == -1)
                endIndex = arr.Length - 1;

            // Example: startIndex 2 and endIndex 4 give 4 - 2 + 1 = 3 elements, arr[2] through
            // arr[4]. Values beyond float range become infinity when cast.
            int nn = endIndex - startIndex + 1;
            float[] res = new float[nn];

            for (int i = startIndex; i <= endIndex; i++)
                res[i - startIndex] = (float)arr[i];

            return res;
        }

        /// <summary>
        /// Converts double matrix to its float type equivalent
        /// </summary>
        /// <param name="arr">Input data to be converted</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float[][] ToFloat(this double[][] arr)
        {
            // The column count comes from the first row and is used for every row, so each row
            // must be at least that long; longer rows lose their extra elements.
            int nRow = arr.Length;
            int nCol = arr[0].Length;

            float[][] actualMatrix = new float[nRow][];
            for (int i = 0; i < nRow; i++)
            {
                actualMatrix[i] = new float[nCol];
                for (int j = 0; j < nCol; j++)
                {
                    actualMatrix[i][j] = (float)arr[i][j];
                }
            }
            return actualMatrix;
        }

        /// <summary>
        /// Converts double array to its float type equivalent
        /// </summary>
        /// <param name="arr">Input data to be converted</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float[,] ToFloat(this double[,] arr)
        {
            // Casts each element to float in a new array of the same shape, keeping about seven
            // significant digits.
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            float[,] actualMatrix = new float[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    actualMatrix[i, j] = (float)arr[i, j];

            return actualMatrix;
        }

        /// <summary>
        /// Produces a (rows × columns) by 1 matrix in row-major order: [[1, 2], [3, 4]] becomes the
        /// column {1, 2, 3, 4}, unlike Flatten2D's {1, 3, 2, 4}.
        /// </summary>
        public static double[,] ToColumnArray(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            double[,] column = new double[nRow * nCol, 1];
            int ind = 0;
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                {
                    column[ind, 0] = arr[i, j];
                    ind++;
                }
            return column;

        }

        /// <summary>
        /// Returns true at the first true column of row irow; a zero-column array returns false.
        /// </summary>
        public static bool AnyCol(this bool[,] arr, int irow)
        {
            int nCol = arr.GetLength(1);

            for (int j = 0; j < nCol; j++)
                if (arr[irow, j])
                    return true;

            return false;
        }

        /// <summary>
        /// Clears every element in place.
        /// </summary>
        public static void SetFalse(this bool[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    arr[i, j] = false;
        }

        /// <summary>
        /// Triple-loop product, AB[i, j] being the sum over k of A[i, k] * B[k, j]: [[1, 2]] times
        /// [[3], [4]] gives [[11]]. A's column count is the inner dimension and is not compared
        /// with B's row count, so B needs at least that many rows.
        /// </summary>
        public static double[,] MatrixMultiply(this double[,] A, double[,] B)
        {
            int nRow = A.GetLength(0);
            int nCol = A.GetLength(1);
            int nCol2 = B.GetLength(1);
            double[,] AB = new double[nRow, nCol2];

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol2; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < nCol; k++)
                        sum += A[i, k] * B[k, j];

                    AB[i, j] = sum;
                }

            return AB;
        }

        /// <summary>
        /// Scans one column, returning the minimum and setting max through the out parameter.
        /// Because both start at infinities, a zero-row array returns positive infinity with max
        /// negative infinity.
        /// </summary>
        public static double ColMinMax(double[,] arr, int icol, out double max)
        {
            double min = double.PositiveInfinity;
            max = double.NegativeInfinity;

            for (int i = 0; i < arr.GetLength(0); i++)
            {
                double temp = arr[i, icol];
                if (arr[i, icol] > max)
                    max = temp;
                if (arr[i, icol] < min)
                    min = temp;
            }
            return min;
        }

        /// <summary>
        /// Finds the minimum and maximum values of the arr
        /// </summary>
        /// <param name="arr">The input array</param>
        /// <param name="max">The out put max value</param>
        /// <returns>The minimum value</returns>
        public static double MinMax(this double[,] arr, out double max)
        {
            // Same seeding as ColMinMax but over every element, so an empty array returns positive
            // infinity with max negative infinity.
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double min = double.PositiveInfinity;
            max = double.NegativeInfinity;
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                {
                    double temp = arr[i, j];
                    if (temp < min)
                        min = temp;
                    if (temp > max)
                        max = temp;
                }

            return min;
        }

        /// <summary>
        /// Rows before irow go to the returned array and the rest to arr2. With 5 rows and irow 2,
        /// the result holds rows 0-1 and arr2 rows 2-4. irow must lie in 0..nRow, and either part
        /// may have zero rows.
        /// </summary>
        public static double[,] SplitVertical(this double[,] arr, int irow, out double[,] arr2)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double[,] arr1 = new double[irow, nCol];
            arr2 = new double[nRow - irow, nCol];

            for (int i = 0; i < irow; i++)
                for (int j = 0; j < nCol; j++)
                    arr1[i, j] = arr[i, j];
            for (int i = irow; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    arr2[i - irow, j] = arr[i, j];

            return arr1;
        }

        /// <summary>
        /// Stacks arr2 under arr1. A column mismatch throws InvalidEnumArgumentException from
        /// System.ComponentModel, which derives from ArgumentException, so handlers for
        /// ArgumentException also catch it.
        /// </summary>
        public static double[,] ConcatVertical(this double[,] arr1, double[,] arr2)
        {
            int nCol1 = arr1.GetLength(1);
            int nCol2 = arr2.GetLength(1);
            if (nCol1 != nCol2)
                throw new InvalidEnumArgumentException("Number of columns must be the same in order to concatenate two arrays vertically.");

            int nRow1 = arr1.GetLength(0);
            int nRow2 = arr2.GetLength(0);
            double[,] ans = new double[nRow1 + nRow2, nCol1];

            for (int i = 0; i < nRow1; i++)
                for (int j = 0; j < nCol1; j++)
                    ans[i, j] = arr1[i, j];
            for (int i = 0; i < nRow2; i++)
                for (int j = 0; j < nCol2; j++)
                    ans[nRow1 + i, j] = arr2[i, j];

            return ans;
        }

        /// <summary>
        /// Elementwise comparison with an absolute tolerance; a difference equal to precision still
        /// counts as equal. Only arr1's dimensions are iterated, so arr2 must be at least as large.
        /// </summary>
        public static bool Same(double[,] arr1, double[,] arr2, double precision)
        {
            int nRow = arr1.GetLength(0);
            int nCol = arr1.GetLength(1);

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    if (Math.Abs(arr1[i, j] - arr2[i, j]) > precision)
                        return false;

            return true;
        }

        /// <summary>
        /// Same rule for vectors: arr2 must be at least as long as arr1, and its extra elements are
        /// ignored.
        /// </summary>
        public static bool Same(double[] arr1, double[] arr2, double precision)
        {
            int nn = arr1.Length;
            for (int i = 0; i < nn; i++)
                if (Math.Abs(arr1[i] - arr2[i]) > precision)
                    return false;

            return true;
        }

        /// <summary>
        /// Maps [frommin, frommax] linearly onto [tomin, tomax] in place: with source [0, 10] and
        /// target [-1, 1], 5 becomes 0 and 10 becomes 1. Values outside the source range land
        /// outside the target range, and equal frommin and frommax divide by zero.
        /// </summary>
        public static void ReScale(this double[] data, double frommin, double frommax, double tomin, double tomax)
        {
            int nArr = data.Length;
            for (int i = 0; i < nArr; i++)
                data[i] = ((tomax - tomin) * (data[i] - frommin) / (frommax - frommin) + tomin);
        }

        /// <summary>
        /// Multiplies in place and returns nothing, unlike the float[] ScalarMultiply, which
        /// returns a new array.
        /// </summary>
        public static void ScalarMultiply(this double[,] arr, double c)
        {
            int row = arr.GetLength(0);
            int col = arr.GetLength(1);
            for (int i = 0; i < row; i++)
                for (int j = 0; j < col; j++)
                    arr[i, j] *= c;
        }

        /// <summary>
        /// In place scalar multiplication of array data
        /// </summary>
        /// <param name="arr">The array to be multiplied</param>
        /// <param name="c">Multiplicaiton coefficient</param>
        public static void ScalarMultiplyInPlace(this List<double[]> arr, double c)
        {
            // The sample count comes from the first channel; each channel must have at least that
            // many samples, and elements beyond it stay unscaled.
            int nCh = arr.Count;
            int nn = arr[0].Length;
            for (int ch = 0; ch < nCh; ch++)
                for (int i = 0; i < nn; i++)
                    arr[ch][i] *= c;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ScalarMultiplyInPlace(this double[] arr, double c)
        {
            int nSamples = arr.Length;
            for (int smp = 0; smp < nSamples; smp++)
                arr[smp] *= c;
        }

        /// <summary>
        /// In place scalar multiplication of array data
        /// </summary>
        /// <param name="arr">Array to be multiplied</param>
        /// <param name="c">Multiplication coefficient</param>
        public static void ScalarMultiplyInPlace(this List<float[]> arr, double c)
        {
            // The product is computed in double and cast back to float per element; as in the
            // double overload, the first channel's length governs every channel.
            int nCh = arr.Count;
            int nn = arr[0].Length;
            for (int ch = 0; ch < nCh; ch++)
                for (int i = 0; i < nn; i++)
                    arr[ch][i] = (float)(arr[ch][i] * c);
        }

        /// <summary>
        /// In place scalar multiplication of array data
        /// </summary>
        /// <param name="arr">The array to be multiplied</param>
        /// <param name="c">An array of multiplication coefficients</param>
        public static void ScalarMultiplyInPlace(this List<float[]> arr, double[] c)
        {
            // Channel ch is scaled by c[ch], so c needs one entry per channel: with c {2, 0.5},
            // channel 0 doubles and channel 1 halves.
            int nCh = arr.Count;
            int nn = arr[0].Length;
            for (int ch = 0; ch < nCh; ch++)
                for (int i = 0; i < nn; i++)
                    arr[ch][i] = (float)(arr[ch][i] * c[ch]);
        }

        /// <summary>
        /// Returns a new scaled array and leaves arr unchanged.
        /// </summary>
        public static float[] ScalarMultiply(this float[] arr, float c)
        {
            int len = arr.Length;
            float[] res = new float[len];
            for (int i = 0; i < len; i++)
                res[i] = arr[i] * c;

            return res;
        }

        /// <summary>
        /// Writes d on the main diagonal up to the smaller dimension, in place, and returns the
        /// same instance for chaining: a 2×3 array gets d at [0, 0] and [1, 1].
        /// </summary>
        public static double[,] SetDiagonalip(this double[,] arr, double d)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            int min = nRow;
            if (nCol < min)
                min = nCol;

            for (int i = 0; i < min; i++)
                arr[i, i] = d;

            return arr;
        }

        /// <summary>
        /// Adds s to every element in place and returns the same instance; Add below writes the
        /// same sums into a new array.
        /// </summary>
        public static double[,] Addip(this double[,] arr, double s)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    arr[i, j] += s;

            return arr;
        }

        /// <summary>
        /// Leaves arr unchanged and returns a new array of shifted values.
        /// </summary>
        public static double[,] Add(this double[,] arr, double s)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double[,] res = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    res[i, j] = arr[i, j] + s;

            return res;
        }

        /// <summary>
        /// Adds arr2 into arr element by element; arr2 must be at least as long as arr, and its
        /// extra elements are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddInPlace(this float[] arr, float[] arr2)
        {
            int nn = arr.Length;
            for (int i = 0; i < nn; i++)
                arr[i] += arr2[i];
        }

        /// <summary>
        /// Subtracts the first row of arrB from every row of arrA: arrA [[5, 6], [7, 8]] with arrB
        /// row {1, 2} gives [[4, 4], [6, 6]]. Only arrB's row 0 is read, and it needs at least
        /// arrA's column count.
        /// </summary>
        public static double[,] Reference(this double[,] arrA, double[,] arrB)
        {
            int nRow = arrA.GetLength(0);
            int nCol = arrA.GetLength(1);

            double[,] res = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    res[i, j] = arrA[i, j] - arrB[0, j];

            return res;
        }

        /// <summary>
        /// Elementwise difference into a new array over arrA's dimensions; arrB must be at least
        /// that large.
        /// </summary>
        public static double[,] Substract(this double[,] arrA, double[,] arrB)
        {
            int nRow = arrA.GetLength(0);
            int nCol = arrA.GetLength(1);

            double[,] res = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    res[i, j] = arrA[i, j] - arrB[i, j];

            return res;
        }

        /// <summary>
        /// Elementwise sum of all matrices, shaped from the first; each other matrix must be at
        /// least that large. An empty list throws when element 0 is read.
        /// </summary>
        public static double[,] Add(this List<double[,]> inputdata)
        {
            int nRow = inputdata[0].GetLength(0);
            int nCol = inputdata[0].GetLength(1);

            double[,] A = new double[nRow, nCol];

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    foreach (var res in inputdata)
                        A[i, j] += res[i, j];

            return A;
        }

        /// <summary>
        /// Loads input channel data in the form of List of columns
        /// </summary>
        /// <param name="reader">The reader that contains data</param>
        /// <returns></returns>
        public static List<float[]> LoadAsListOfColumns(BinaryReader reader)
        {
            // The header is the sample count, then the channel count, followed by floats channel
            // by channel, which is the layout SaveAsListOfColumns writes. Each list entry becomes
            // one channel. A stream shorter than the header promises throws EndOfStreamException.
            int nSamples = reader.ReadInt32();
            int nChannels = reader.ReadInt32();
            var data = new List<float[]>(nChannels);
            for (int ch = 0; ch < nChannels; ch++)
                data.Add(new float[nSamples]);

            for (int ch = 0; ch < nChannels; ch++)
                for (int smp = 0; smp < nSamples; smp++)
                    data[ch][smp] = reader.ReadSingle();

            return data;
        }

        /// <summary>
        /// Loads input channel data in the form of List of rows
        /// </summary>
        /// <param name="reader">The reader that contains data</param>
        /// <returns></returns>
        public static List<float[]> LoadAsListOfRows(BinaryReader reader)
        {
            // Reads the same layout as LoadAsListOfColumns but transposes it: each list entry
            // holds one sample across all channels, so data[smp][ch] is filled while the stream is
            // still read channel by channel.
            int nSamples = reader.ReadInt32();
            int nChannels = reader.ReadInt32();
            var data = new List<float[]>(nSamples);
            for (int smp = 0; smp < nSamples; smp++)
                data.Add(new float[nChannels]);

            for (int ch = 0; ch < nChannels; ch++)
                for (int smp = 0; smp < nSamples; smp++)
                    data[smp][ch] = reader.ReadSingle();

            return data;
        }
        /// <summary>
        /// Reads an int32 row count m, an int32 column count n, then m × n doubles in column-major
        /// order, the layout SaveAsBinary(double[,]) writes. FromBinaryReader2D reads the same
        /// format.
        /// </summary>
        public static double[,] ReadfromBinaryReader(BinaryReader reader)
        {
            int m = reader.ReadInt32();
            int n = reader.ReadInt32();

            double[,] matrix = new double[m, n];
            for (int j = 0; j < n; j++)
            {
                for (int i = 0; i < m; i++)
                    matrix[i, j] = reader.ReadDouble();
            }
            return matrix;
        }

        /// <summary>
        /// Same header and column-major order, but each value is an int32 widened to double.
        /// </summary>
        public static double[,] ReadAsIntegerfromBinaryReader(BinaryReader reader)
        {
            int m = reader.ReadInt32();
            int n = reader.ReadInt32();

            var matrix = new double[m, n];
            for (int j = 0; j < n; j++)
            {
                for (int i = 0; i < m; i++)
                    matrix[i, j] = reader.ReadInt32();
            }
            return matrix;
        }

        /// <summary>
        /// Same layout as ReadAsIntegerfromBinaryReader, kept as int.
        /// </summary>
        public static int[,] ReadIntegerFromBinaryReader(BinaryReader reader)
        {
            int m = reader.ReadInt32();
            int n = reader.ReadInt32();

            var matrix = new int[m, n];
            for (int j = 0; j < n; j++)
            {
                for (int i = 0; i < m; i++)
                    matrix[i, j] = reader.ReadInt32();
            }
            return matrix;
        }

        /// <summary>
        /// Same layout with float values widened to double; this reads what SaveAsBinary(float[,])
        /// writes.
        /// </summary>
        public static double[,] ReadAsSinglesFromBinaryReader(BinaryReader reader)
        {
            int m = reader.ReadInt32();
            int n = reader.ReadInt32();

            var matrix = new double[m, n];
            for (int j = 0; j < n; j++)
            {
                for (int i = 0; i < m; i++)
                    matrix[i, j] = reader.ReadSingle();
            }
            return matrix;
        }

        /// <summary>
        /// Reads an int32 length followed by that many int32 values, the layout SaveAsBinary(int[])
        /// writes.
        /// </summary>
        public static int[] ReadIntVectorFromReader(BinaryReader reader)
        {
            int n = reader.ReadInt32();

            var matrix = new int[n];
            for (int i = 0; i < n; i++)
                matrix[i] = reader.ReadInt32();

            return matrix;
        }

        /// <summary>
        /// Same format as ReadfromBinaryReader. The using block disposes the BinaryReader, which
        /// also closes the passed stream, so the caller cannot read from it afterwards.
        /// </summary>
        public static double[,] ReadfromStream(Stream stream)
        {
            using (var reader = new BinaryReader(stream))
            {
                int m = reader.ReadInt32();
                int n = reader.ReadInt32();

                var matrix = new double[m, n];
                for (int j = 0; j < n; j++)
                {
                    for (int i = 0; i < m; i++)
                        matrix[i, j] = reader.ReadDouble();
                }
                return matrix;
            }
        }

        /// <summary>
        /// Averages position by position across the list: {1, 2} and {3, 6} give {2, 4}. The length
        /// comes from the first array, and each position makes a full LINQ pass over the list.
        /// </summary>
        public static double[] Mean(this List<double[]> arrList)
        {
            int nCh = arrList[0].Length;
            int nn = arrList.Count;
            double[] mean = new double[nCh];

            for (int i = 0; i < nCh; i++)
            {
                double sum = arrList.Sum(arr => arr[i]);
                mean[i] = sum / nn;
            }

            return mean;
        }
        /// <summary>
        /// Float counterpart; the per-position division is done in float.
        /// </summary>
        public static float[] Mean(this List<float[]> arrList)
        {
            int nCh = arrList[0].Length;
            int nn = arrList.Count;
            float[] mean = new float[nCh];

            for (int i = 0; i < nCh; i++)
            {
                float sum = arrList.Sum(arr => arr[i]);
                mean[i] = sum / nn;
            }

            return mean;
        }


        /// <summary>
        /// Elementwise mean of equally shaped matrices, shaped from the first; an empty list throws
        /// when element 0 is read.
        /// </summary>
        public static double[,] Mean(this List<double[,]> arrList)
        {
            int nRow = arrList[0].GetLength(0);
            int nCol = arrList[0].GetLength(1);

            int nn = arrList.Count;
            double[,] mean = new double[nRow, nCol];

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                {
                    double sum = arrList.Sum(element => element[i, j]);
                    sum /= nn;
                    mean[i, j] = sum;
                }

            return mean;
        }

        /// <summary>
        /// Float counterpart of the matrix mean above.
        /// </summary>
        public static float[,] Mean(this List<float[,]> arrList)
        {
            int nRow = arrList[0].GetLength(0);
            int nCol = arrList[0].GetLength(1);

            int nn = arrList.Count;
            float[,] mean = new float[nRow, nCol];

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                {
                    float sum = arrList.Sum(element => element[i, j]);
                    sum /= nn;
                    mean[i, j] = sum;
                }

            return mean;
        }

        /// <summary>
        /// Averages across the first dimension, treating arr3D[k, , ] as page k, so the result has
        /// the shape of one page.
        /// </summary>
        public static double[,] Mean(double[,,] arr3D)
        {
            int nRow = arr3D.GetLength(1);
            int nCol = arr3D.GetLength(2);

            int nn = arr3D.GetLength(0);
            double[,] mean = new double[nRow, nCol];

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < nn; k++)
                        sum += arr3D[k, i, j];
                    sum /= nn;
                    mean[i, j] = sum;
                }

            return mean;
        }

        /// <summary>
        /// Grand mean of all elements. Dividing by nRow and then by nCol equals dividing by their
        /// product; an empty array gives NaN.
        /// </summary>
        public static double Mean(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double mean = 0;
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    mean += arr[i, j];

            return (mean / nRow / nCol);
        }

        /// <summary>
        /// Mean of one row. Only the upper bound is checked; a negative iRow throws
        /// IndexOutOfRangeException on the first read.
        /// </summary>
        public static double MeanRow(double[,] arr, int iRow)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            if (iRow >= nRow)
                throw new ArgumentOutOfRangeException("Array has less than " + (iRow + 1) + " rows");

            double mean = 0;
            for (int j = 0; j < nCol; j++)
                mean += arr[iRow, j];

            return (mean / nCol);
        }

        /// <summary>
        /// Flips every boolean in place.
        /// </summary>
        public static void Invert(bool[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    arr[i, j] = !arr[i, j];
        }

        /// <summary>
        /// Zeroes the square of side 2 × zsize + 1 centred on (ci, cj): zsize 1 clears the 3×3
        /// block from (ci - 1, cj - 1) to (ci + 1, cj + 1). The whole block must lie inside the
        /// array.
        /// </summary>
        public static void SetZeroArea(double[,] arr, int ci, int cj, int zsize)
        {
            for (int i = ci - zsize; i <= ci + zsize; i++)
                for (int j = cj - zsize; j <= cj + zsize; j++)
                    arr[i, j] = 0;
        }

        /// <summary>
        /// Scales every element by normfactor / max, so the largest element becomes normfactor.
        /// Only scaling is applied: with normfactor 1, values {2, 4} become {0.5, 1}, and a
        /// negative maximum flips every sign.
        /// </summary>
        public static void Normalize(double[,] arr, double normfactor)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double max = double.NegativeInfinity;
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    if (arr[i, j] > max)
                        max = arr[i, j];

            double c = normfactor / max;
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    arr[i, j] *= c;
        }

        /// <summary>
        /// Scales the imput vector between [0, normfactor]
        /// </summary>
        /// <param name="arr">The input array to be normalized</param>
        /// <param name="normFactor">They normalization maximum values. The range of the output array is [0, normfactor].</param>
        public static void Normalize(double[] arr, double normFactor)
        {
            // Scales in place by normFactor / max, the same rule as the matrix overload; the
            // minimum is not shifted.
            int nn = arr.Length;
            double max = double.NegativeInfinity;
            for (int i = 0; i < nn; i++)
                if (arr[i] > max)
                    max = arr[i];

            double c = normFactor / max;
            for (int i = 0; i < nn; i++)
                arr[i] *= c;
        }

        /// <summary>
        /// Returns a new array divided by the maximum, so the largest element becomes 1 and arr is
        /// unchanged. An empty array makes Max throw InvalidOperationException.
        /// </summary>
        public static float[] Normalize(this float[] arr)
        {
            int nn = arr.Length;
            float[] res = new float[nn];
            float max = arr.Max();
            for (int i = 0; i < nn; i++)
                res[i] = arr[i] / max;

            return res;
        }

        /// <summary>
        /// Gives value's position within [min, max], 0 at min and 1 at max: 15 in [10, 20] gives
        /// 0.5. A value outside the range throws a plain Exception.
        /// </summary>
        private static double NormalizeAgainstMinMaxValues(double value, double min, double max)
        {
            if (value < min || value > max)
                throw new Exception("NormalizeAgainstMinMaxValues: value is not in the [min, max] range");

            return (value - min) / (max - min);
        }

        /// <summary>
        /// Uses per-element bounds from min and max, which must match arr's shape. An out-of-range
        /// element throws partway through, leaving earlier elements already normalized.
        /// </summary>
        public static void Normalize(this double[,] arr, double[,] min, double[,] max)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    arr[i, j] = NormalizeAgainstMinMaxValues(arr[i, j], min[i, j], max[i, j]);
        }

        /// <summary>
        /// Maps [min, max] onto [0, 1] with one shared range. There is no range check here, so
        /// values outside the range map outside [0, 1].
        /// </summary>
        public static void Normalize(this double[,] arr, double min, double max)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double denum = max - min;
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    arr[i, j] = (arr[i, j] - min) / denum;
        }

        /// <summary>
        /// Copies island into ocean with its top-left corner at (offset_i, offset_j), widening to
        /// double; the island must fit inside ocean at that offset.
        /// </summary>
        public static void ArrayPut(float[,] island, double[,] ocean, int offset_i, int offset_j)
        {
            int nRow = island.GetLength(0);
            int nCol = island.GetLength(1);
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    ocean[i + offset_i, j + offset_j] = island[i, j];
        }
        /// <summary>
        /// Tiles v end to end M times: {1, 2} with M 3 gives {1, 2, 1, 2, 1, 2}.
        /// </summary>
        public static double[] Repmat1D(this double[] v, int M) // M is number of subdivisions in the vertical direction
        {
            double[] m = new double[M * v.Length];

            for (int i = 0; i < M; i++)
            {
                for (int j = 0; j < v.Length; j++)
                {
                    m[i * v.Length + j] = v[j];
                }
            }

            return m;
        }
        /// <summary>
        /// Stacks M copies of v as the rows of an M × v.Length matrix.
        /// </summary>
        public static double[,] repmat(double[] v, int M) // M is number of subdivisions in the vertical direction
        {
            var m = new double[M, v.Length];

            for (int i = 0; i < M; i++)
            {
                for (int j = 0; j < v.Length; j++)
                {
                    m[i, j] = v[j];
                }
            }

            return m;
        }

        /// <summary>
        /// Writes island into ocean at the offset in one of three modes. fIgnoreZeros is tested
        /// first and copies only strictly positive values, so negatives are skipped as well as
        /// zeros. fAdd is consulted only when fIgnoreZeros is false and accumulates instead of
        /// overwriting. With neither flag the values overwrite.
        /// </summary>
        public static void ArrayPut(this double[,] island, double[,] ocean, int offset_i, int offset_j, bool fIgnoreZeros = false, bool fAdd = false)
        {
            int nRow = island.GetLength(0);
            int nCol = island.GetLength(1);

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    if (fIgnoreZeros)
                    {
                        if (island[i, j] > 0)
                            ocean[i + offset_i, j + offset_j] = island[i, j];
                    }
                    else if (fAdd)
                        ocean[i + offset_i, j + offset_j] += island[i, j];
                    else
                        ocean[i + offset_i, j + offset_j] = island[i, j];
        }

        /// <summary>
        /// Shifts arr left by the input's column count and writes inputarr into the freed columns
        /// on the right, so the newest columns are last. With 5 columns and a 2-column input, old
        /// columns 2-4 move to 0-2 and the input fills 3-4.
        /// </summary>
        public static void FIFOInputFromRight(this double[,] arr, double[,] inputarr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            int winSize = inputarr.GetLength(1);
            int nShift = arr.GetLength(1) - winSize;
            // Copying left to right works because each source column j + winSize lies to the right
            // of its destination and has not yet been overwritten.
            for (int j = 0; j < nShift; j++)
                for (int i = 0; i < nRow; i++)
                    arr[i, j] = arr[i, j + winSize];

            // inputarr must have at least nRow rows and no more columns than arr.
            for (int j = 0; j < winSize; j++)
                for (int i = 0; i < nRow; i++)
                    arr[i, j + nShift] = inputarr[i, j];
        }

        /// <summary>
        /// Works on the strictly lower triangle of one page, where the row index exceeds the column
        /// index, leaving the diagonal and upper part untouched. It maps the triangle's [min, max]
        /// onto [-n, n].
        /// </summary>
        public static void NormalizeLowerTriangle(double[,,] arr, int page, double n)
        {
            int nRow = arr.GetLength(1);
            int nCol = arr.GetLength(2);

            double max = double.NegativeInfinity;
            double min = double.PositiveInfinity;

            for (int i = 1; i < nRow; i++)
                for (int j = 0; j < i; j++)
                {
                    if (arr[page, i, j] > max)
                        max = arr[page, i, j];
                    if (arr[page, i, j] < min)
                        min = arr[page, i, j];
                }

            // Example: min 0, max 10 and n 1 give c 0.2, so 0 becomes -1, 5 becomes 0 and 10
            // becomes 1. If every triangle value is equal, max - min is 0 and c is infinite.
            double c = 2 * n / (max - min);
            for (int i = 1; i < nRow; i++)
                for (int j = 0; j < i; j++)
                    arr[page, i, j] = c * (arr[page, i, j] - min) - n;
        }

        /// <summary>
        /// Same strictly lower-triangle mapping onto [-n, n] for a plain matrix.
        /// </summary>
        public static void NormalizeLowerTriangle(double[,] arr, double n)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double max = double.NegativeInfinity;
            double min = double.PositiveInfinity;

            for (int i = 1; i < nRow; i++)
                for (int j = 0; j < i; j++)
                {
                    if (arr[i, j] > max)
                        max = arr[i, j];
                    if (arr[i, j] < min)
                        min = arr[i, j];
                }

            double c = 2 * n / (max - min);
            for (int i = 1; i < nRow; i++)
                for (int j = 0; j < i; j++)
                    arr[i, j] = c * (arr[i, j] - min) - n;
        }

        public static void ArraySpread(double[] salt, double[,] arr)
        {
            // The grid side is the integer square root of the salt length. Points are placed every
            // nRow/len rows and nCol/len columns. With a 10x10 target and 4 salt values, len is 2
            // and the step is 5, so values land at [0,0], [0,5], [5,0] and [5,5]. If the
            // dimensions are not multiples of len, only the first len grid points along each
            // axis are filled.
            int len = (int)Math.Sqrt(salt.Length);
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            int sprev = arr.GetLength(0) / len;
            int sin = arr.GetLength(1) / len;

            int k = 0;
            for (int i = 0; i < len * sprev; i += sprev)
                for (int j = 0; j < len * sin; j += sin)
                    arr[i, j] = salt[k++];
        }

        /// <summary>
        /// Largest absolute value per row. The seed -1 is below any absolute value, so the first
        /// element always replaces it, and a zero-column array yields -1 for each row.
        /// </summary>
        public static double[] RowAbsMax(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double[] max = new double[nRow];
            for (int i = 0; i < nRow; i++)
                max[i] = -1;

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                {
                    double abs = Math.Abs(arr[i, j]);
                    if (max[i] < abs)
                        max[i] = abs;
                }
            return max;
        }

        /// <summary>
        /// Calculates the L-1 norm on the difference of arr1 and arr2. Sums up the absolute differences for each element.
        /// </summary>
        public static double DiffNorm0(double[,] arr1, double[,] arr2)
        {
            // Only arr1's shape is iterated, so arr2 must be at least as large. Example: [[1, 2]]
            // against [[2, 0]] gives 1 + 2 = 3.
            int nRow = arr1.GetLength(0);
            int nCol = arr1.GetLength(1);

            double diff = 0;
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    diff += Math.Abs(arr1[i, j] - arr2[i, j]);

            return diff;
        }

        /// <summary>
        /// Same sum of absolute differences over all three dimensions.
        /// </summary>
        public static double DiffNorm0(double[,,] arr1, double[,,] arr2)
        {
            int nRow = arr1.GetLength(0);
            int nCol = arr1.GetLength(1);

            int nCol2 = arr1.GetLength(2);

            double diff = 0;
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    for (int k = 0; k < nCol2; k++)
                        diff += Math.Abs(arr1[i, j, k] - arr2[i, j, k]);

            return diff;
        }

        /// <summary>
        /// Divides each element by b in place using float arithmetic, so a b of 0 yields infinities
        /// or NaN rather than an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void DivInPlace(this float[] arr, int b)
        {
            int nn = arr.Length;
            for (int i = 0; i < nn; i++)
                arr[i] /= b;
        }

        /// <summary>
        /// Elementwise quotient into a new array; arr2 must be at least arr1's size.
        /// </summary>
        public static double[,] Div(double[,] arr1, double[,] arr2)
        {
            int nRow = arr1.GetLength(0);
            int nCol = arr1.GetLength(1);

            double[,] res = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    res[i, j] = arr1[i, j] / arr2[i, j];

            return res;
        }

        /// <summary>
        /// Averages only the listed columns of one row. Repeated indices count each time they
        /// appear, and an empty iCols gives 0 / 0, which is NaN.
        /// </summary>
        public static double MeanRow(double[,] arr, int iRow, int[] iCols)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            if (iRow >= nRow)
                throw new ArgumentOutOfRangeException("Array has less than " + (iRow + 1) + " rows");

            double mean = iCols.Sum(el => arr[iRow, el]);
            return (mean / iCols.Length);
        }

        /// <summary>
        /// Sums every array into ans, then divides once by the count: {1, 2} and {3, 6} give {2,
        /// 4}. The length comes from the first array.
        /// </summary>
        public static float[] Average(this List<float[]> arrlist)
        {
            int nRow = arrlist[0].Length;
            int nn = arrlist.Count;
            float[] ans = new float[nRow];

            foreach (var arr in arrlist)
                for (int i = 0; i < nRow; i++)
                    ans[i] += arr[i];

            for (int i = 0; i < nRow; i++)
                ans[i] /= nn;

            return ans;
        }

        /// <summary>
        /// Returns one value per column, each the mean of that column over all rows: [[1, 2], [3,
        /// 4]] gives {2, 3}. ColumnAverage below gives one value per row instead.
        /// </summary>
        public static double[] RowAverage(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double[] sum = new double[nCol];
            for (int p = 0; p < nCol; p++)
            {
                double column = 0;
                for (int q = 0; q < nRow; q++)
                    column += arr[q, p];

                sum[p] = column / nRow; ;
            }

            return sum;
        }

        /// <summary>
        /// Returns one value per row, each the mean across its columns: [[1, 2], [3, 4]] gives
        /// {1.5, 3.5}.
        /// </summary>
        public static double[] ColumnAverage(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double[] sum = new double[nRow];
            for (int p = 0; p < nRow; p++)
            {
                double column = 0;
                for (int q = 0; q < nCol; q++)
                    column += arr[p, q];

                sum[p] = column / nCol;
            }

            return sum;
        }

        /// <summary>
        /// Performs the rowwise averaging of each row. Array is tricated as an array of arrays.
        /// Therefore, not a regular 2D array type.
        /// </summary>
        /// <param name="arr">The 2D array of arrays. Intentionally does not use double[,] format since double[][] is much faster in terms of array ellement acces </param>
        /// <returns></returns>
        public static double[] Average(this double[][] arr)
        {
            // Each row keeps its own length; LINQ Average throws InvalidOperationException on an
            // empty row.
            int nRow = arr.Length;
            double[] result = new double[nRow];
            for (int i = 0; i < nRow; i++)
                result[i] = arr[i].Average();

            return result;
        }

        /// <summary>
        /// Mean of row rowno, the same value MeanRow gives but without its range check.
        /// </summary>
        public static double RowMean(this double[,] arr, int rowno)
        {
            int nCol = arr.GetLength(1);
            double sum = 0;
            for (int j = 0; j < nCol; j++)
                sum += arr[rowno, j];

            return sum / nCol;
        }

        /// <summary>
        /// Sums down each column, one value per column, in the same orientation as RowAverage: [[1,
        /// 2], [3, 4]] gives {4, 6}.
        /// </summary>
        public static double[] RowSum(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double[] sum = new double[nCol];
            for (int p = 0; p < nCol; p++)
            {
                double column = 0;
                for (int q = 0; q < nRow; q++)
                    column += arr[q, p];
                sum[p] = column;
            }

            return sum;
        }

        /// <summary>
        /// Sums across each row, one value per row: [[1, 2], [3, 4]] gives {3, 7}.
        /// </summary>
        public static double[] ColumnSum(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double[] sum = new double[nRow];
            for (int p = 0; p < nRow; p++)
            {
                double column = 0;
                for (int q = 0; q < nCol; q++)
                    column += arr[p, q];
                sum[p] = column;
            }

            return sum;
        }

        /// <summary>
        /// Elementwise mean of equally shaped 3-D arrays, shaped from the first entry.
        /// </summary>
        public static double[,,] Mean(List<double[,,]> arrList)
        {
            int nRow = arrList[0].GetLength(0);
            int nCol = arrList[0].GetLength(1);
            int nCol2 = arrList[0].GetLength(2);

            int nn = arrList.Count;
            double[,,] mean = new double[nRow, nCol, nCol2];

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    for (int k = 0; k < nCol2; k++)
                    {
                        double sum = 0;
                        foreach (var arr in arrList)
                            sum += arr[i, j, k];

                        sum /= nn;
                        mean[i, j, k] = sum;
                    }

            return mean;
        }

        /// <summary>
        /// Copies the 2-D slice at first index iPage into a new array.
        /// </summary>
        public static double[,] GetPage(double[,,] arr3D, int iPage)
        {
            int nRow = arr3D.GetLength(1);
            int nCol = arr3D.GetLength(2);
            double[,] page = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    page[i, j] = arr3D[iPage, i, j];

            return page;
        }

        /// <summary>
        /// Copies rows iRowStart through iRowEnd of column iCol, both inclusive; -1 for the end
        /// means the last row. With 5 rows, start 1 and end -1, the result holds 4 values from rows
        /// 1-4.
        /// </summary>
        public static double[] GetColumn(this double[,] arr2D, int iCol, int iRowStart = 0, int iRowEnd = -1)
        {
            int nRow = arr2D.GetLength(0);

            if (iRowEnd == -1)
                iRowEnd = nRow - 1;

            double[] col = new double[iRowEnd - iRowStart + 1];

            for (int i = iRowStart; i <= iRowEnd; i++)
                col[i - iRowStart] = arr2D[i, iCol];

            return col;
        }

        /// <summary>
        /// Treats each list entry as a row and takes element iCol of rows iRowStart through
        /// iRowEnd, inclusive.
        /// </summary>
        public static double[] GetColumn(this List<double[]> arr2D, int iCol, int iRowStart = 0, int iRowEnd = -1)
        {
            int nRow = arr2D.Count;
            if (iRowEnd == -1)
                iRowEnd = nRow - 1;

            double[] col = new double[iRowEnd - iRowStart + 1];

            for (int i = iRowStart; i <= iRowEnd; i++)
                col[i - iRowStart] = arr2D[i][iCol];

            return col;
        }

        /// <summary>
        /// Writes rowData into row iRow from column 0. A shorter rowData leaves the remaining
        /// columns unchanged, and a longer one throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ReplaceRow(this double[,] arr2D, double[] rowData, int iRow)
        {
            int n = rowData.Length;
            for (int i = 0; i < n; i++)
                arr2D[iRow, i] = rowData[i];
        }

        /// <summary>
        /// Copies row iRow into a new vector as long as the column count.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] GetRow(this double[,] arr2D, int iRow)
        {
            int nCol = arr2D.GetLength(1);
            double[] rowVec = new double[nCol];

            for (int j = 0; j < nCol; j++)
                rowVec[j] = arr2D[iRow, j];

            return rowVec;
        }

        /// <summary>
        /// Wraps a vector as an n × 1 matrix; ToRowArray below gives the 1 × n form.
        /// </summary>
        public static double[,] ToColumnArray(this double[] data)
        {
            int n = data.Length;
            var dataCol = new double[n, 1];
            for (int i = 0; i < n; i++)
                dataCol[i, 0] = data[i];

            return dataCol;
        }

        /// <summary>
        /// Row-major flattening: element (i, j) lands at i × nCol + j, so [[1, 2], [3, 4]] gives
        /// {1, 2, 3, 4}.
        /// </summary>
        public static double[] ToVector(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            double[] vec = new double[nRow * nCol];

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    vec[i * nCol + j] = arr[i, j];

            return vec;
        }

        /// <summary>
        /// Copies the vector into the single row of a 1 × n matrix.
        /// </summary>
        public static double[,] ToRowArray(this double[] data)
        {
            int n = data.Length;
            var row = new double[1, n];
            for (int i = 0; i < n; i++)
                row[0, i] = data[i];

            return row;
        }

        /// <summary>
        /// Each list entry becomes a row. The width comes from the first entry, so every entry
        /// needs at least that many elements.
        /// </summary>
        public static double[,] To2DArray(this List<double[]> data)
        {
            int n = data.Count;
            int m = data[0].Length;
            double[,] vec = new double[n, m];

            for (int i = 0; i < n; i++)
                for (int j = 0; j < m; j++)
                    vec[i, j] = data[i][j];

            return vec;
        }

        /// <summary>
        /// Keeps only columns fromIndex through toIndex, inclusive, of every entry: from 2 to 4
        /// gives 3 columns.
        /// </summary>
        public static double[,] To2DArray(this List<double[]> data, int fromIndex, int toIndex)
        {
            int nn = data.Count;
            int m = toIndex - fromIndex + 1;
            double[,] vec = new double[nn, m];

            for (int i = 0; i < nn; i++)
                for (int j = 0; j < m; j++)
                    vec[i, j] = data[i][fromIndex + j];

            return vec;
        }

        /// <summary>
        /// Limits each element in place. The lower bound is applied last, so if min exceeds max
        /// every element ends up equal to min: with min 5 and max 3, 10 becomes 3 and then 5.
        /// </summary>
        public static void Clamp(this double[] vec, double min, double max)
        {
            for (int i = 0; i < vec.Length; i++)
            {
                if (vec[i] > max)
                    vec[i] = max;
                if (vec[i] < min)
                    vec[i] = min;
            }
        }

        /// <summary>
        /// Copies each matrix row into its own array, one list entry per row; To2DArray reverses
        /// this.
        /// </summary>
        public static List<double[]> ToList(this double[,] data)
        {
            int nRow = data.GetLength(0);
            int nCol = data.GetLength(1);

            var list = new List<double[]>(nRow);

            for (int i = 0; i < nRow; i++)
            {
                double[] row = new double[nCol];
                for (int j = 0; j < nCol; j++)
                    row[j] = data[i, j];

                list.Add(row);
            }

            return list;
        }

        /// <summary>
        /// Opens an existing file, which throws FileNotFoundException if it is missing, and reads
        /// it with FromBinaryReader1D; disposing the reader closes the file.
        /// </summary>
        public static double[] FromBinaryFile1D(string fname)
        {
            using (var reader = new BinaryReader(File.Open(fname, FileMode.Open)))
            {
                return FromBinaryReader1D(reader);
            }
        }

        /// <summary>
        /// Reads an int32 length followed by that many doubles, the layout SaveAsBinary(double[])
        /// writes.
        /// </summary>
        public static double[] FromBinaryReader1D(BinaryReader reader)
        {
            int len = reader.ReadInt32();

            double[] arr = new double[len];
            for (int i = 0; i < len; i++)
                arr[i] = reader.ReadDouble();

            return arr;
        }

        /// <summary>
        /// File wrapper around FromBinaryReader2D that closes the file when done.
        /// </summary>
        public static double[,] FromBinaryFile2D(string fname)
        {
            using (var reader = new BinaryReader(File.Open(fname, FileMode.Open)))
            {
                return FromBinaryReader2D(reader);
            }
        }

        /// <summary>
        /// Same column-major layout as ReadfromBinaryReader: int32 rows, int32 columns, then
        /// doubles column by column.
        /// </summary>
        public static double[,] FromBinaryReader2D(this BinaryReader reader)
        {
            int m = reader.ReadInt32();
            int n = reader.ReadInt32();

            double[,] arr = new double[m, n];
            for (int j = 0; j < n; j++)
                for (int i = 0; i < m; i++)
                    arr[i, j] = reader.ReadDouble();

            return arr;
        }

        /// <summary>
        /// Reads a vector from binary file
        /// </summary>
        /// <param name="reader">Input Reader Instance</param>
        /// <returns></returns>
        public static double[] GetVectorStoredAsFloatArrFromBinaryReader(BinaryReader reader)
        {
            // Reads the two int32 dimensions but returns all m × n floats as one flat double
            // vector in stream order. SaveAsBinary(double[][]) writes such a stream row by row,
            // and SaveAsBinary2DFloat writes one with m equal to 1.
            int m = reader.ReadInt32();
            int n = reader.ReadInt32();

            double[] arr = new double[m * n];
            for (int i = 0; i < m * n; i++)
                arr[i] = reader.ReadSingle();

            return arr;
        }

        /// <summary>
        /// Float variant of the column-major matrix format, matching SaveAsBinary(float[,]).
        /// </summary>
        public static float[,] FromBinaryReader2DFloat(BinaryReader reader)
        {
            int m = reader.ReadInt32();
            int n = reader.ReadInt32();

            float[,] arr = new float[m, n];
            for (int j = 0; j < n; j++)
                for (int i = 0; i < m; i++)
                    arr[i, j] = reader.ReadSingle();

            return arr;
        }

        /// <summary>
        /// File wrapper around FromBinaryReader2DFloat.
        /// </summary>
        public static float[,] FromBinaryFile2DFloat(string filePath)
        {
            using (var reader = new BinaryReader(File.Open(filePath, FileMode.Open)))
            {
                return FromBinaryReader2DFloat(reader);
            }
        }

        /// <summary>
        /// Stacks the list entries as pages along the first dimension, shaped from the first entry;
        /// each entry must be at least that large, and larger ones are truncated.
        /// </summary>
        public static double[,,] FromList(List<double[,]> list2D)
        {
            int nPage = list2D.Count;
            int nRow = list2D[0].GetLength(0);
            int nCol = list2D[0].GetLength(1);
            double[,,] arr = new double[nPage, nRow, nCol];
            int ind = 0;
            foreach (var d2 in list2D)
            {
                for (int i = 0; i < nRow; i++)
                    for (int j = 0; j < nCol; j++)
                        arr[ind, i, j] = d2[i, j];

                ind++;
            }

            return arr;
        }

        /// <summary>
        /// Element-by-element copy into a new array of the same shape.
        /// </summary>
        public static double[,,] Clone(double[,,] sourceArr)
        {
            int nRow = sourceArr.GetLength(0);
            int nCol = sourceArr.GetLength(1);
            int nCol2 = sourceArr.GetLength(2);
            double[,,] arr = new double[nRow, nCol, nCol2];

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    for (int k = 0; k < nCol2; k++)
                        arr[i, j, k] = sourceArr[i, j, k];

            return arr;
        }

        /// <summary>
        /// Copies the requested rows in the given order, one array per index. Duplicates give
        /// duplicate rows, and an out-of-range index throws, unlike in GetRows.
        /// </summary>
        public static List<double[]> GetRowsAsList(this double[,] arr, List<int> rows)
        {
            int nCol = arr.GetLength(1);
            int nn = rows.Count;
            var arrList = new List<double[]>(nn);
            for (int k = 0; k < nn; k++)
            {
                double[] row = new double[nCol];
                for (int j = 0; j < nCol; j++)
                    row[j] = arr[rows[k], j];

                arrList.Add(row);
            }

            return arrList;
        }

        /// <summary>
        /// Indices at or beyond the row count are dropped before copying, so the result may have
        /// fewer rows than requested: with 3 rows, {0, 5, 2} gives rows 0 and 2.
        /// </summary>
        public static double[,] GetRows(this double[,] arr, List<int> rows)
        {
            int nCol = arr.GetLength(1);

            var filteredRows = rows.FindAll(val => val < arr.GetLength(0)); ;
            int nn = filteredRows.Count;
            double[,] res = new double[nn, nCol];
            for (int i = 0; i < nn; i++)
                for (int j = 0; j < nCol; j++)
                    res[i, j] = arr[filteredRows[i], j];

            return res;
        }

        /// <summary>
        /// Same filtering for columns: indices at or past the column count are dropped, and the
        /// rest are copied in the given order.
        /// </summary>
        public static double[,] GetColumns(this double[,] arr, List<int> columns)
        {
            int nRow = arr.GetLength(0);

            var filteredCol = columns.FindAll(val => val < arr.GetLength(1));
            int nCol = filteredCol.Count;
            double[,] res = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    res[i, j] = arr[i, filteredCol[j]];

            return res;
        }

        /// <summary>
        /// Sums the block with inclusive bounds on both axes: rows 0-1 and columns 0-1 add four
        /// elements.
        /// </summary>
        public static double Sum(this double[,] arr, int rowStart, int rowEnd, int colStart, int colEnd)
        {
            double sum = 0;
            for (int i = rowStart; i <= rowEnd; i++)
                for (int j = colStart; j <= colEnd; j++)
                    sum += arr[i, j];

            return sum;
        }

        /// <summary>
        /// Applies Decimate's rule to each channel: every factor-th sample from index 0, with the
        /// count taken from the first channel's length divided by factor. An empty list returns an
        /// empty list before factor is used.
        /// </summary>
        public static List<double[]> SimpleSubSample(this List<double[]> data, int factor)
        {
            int nn = data.Count;
            if (nn <= 0) return new List<double[]>();

            int nSamples = data[0].Length / factor;
            List<double[]> subSampled = new List<double[]>(nn);
            for (int i = 0; i < nn; i++)
            {
                double[] sArr = new double[nSamples];
                for (int j = 0; j < nSamples; j++)
                    sArr[j] = data[i][j * factor];

                subSampled.Add(sArr);
            }

            return subSampled;
        }

        /// <summary>
        /// Copies the inclusive block of rows rowStart..rowEnd and columns colStart..colEnd into a
        /// new array indexed from zero.
        /// </summary>
        public static double[,] GetSubArr(this double[,] arr, int rowStart, int rowEnd, int colStart, int colEnd)
        {
            double[,] sum = new double[rowEnd - rowStart + 1, colEnd - colStart + 1];
            for (int i = rowStart; i <= rowEnd; i++)
                for (int j = colStart; j <= colEnd; j++)
                    sum[i - rowStart, j - colStart] = arr[i, j];

            return sum;
        }

        /// <summary>
        /// Returns true at the first NaN or infinity, and false when every element is finite.
        /// </summary>
        public static bool NotFinite(double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    if (double.IsInfinity(arr[i, j]) || double.IsNaN(arr[i, j]))
                        return true;

            return false;
        }

        /// <summary>
        /// Checks one row for zeros; -0.0 compares equal to 0, so it counts as zero.
        /// </summary>
        public static bool AllZeroRow(double[,] arr, int rowIndex)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            if (rowIndex >= nRow)
                throw new ArgumentOutOfRangeException("RowIndex bigger than array row count");

            for (int j = 0; j < nCol; j++)
                if (arr[rowIndex, j] != 0)
                    return false;

            return true;
        }

        /// <summary>
        /// Returns a new array of squares; ElSquare(double[]) computes the same values.
        /// </summary>
        public static double[] Square(this double[] arr)
        {
            int len = arr.Length;
            double[] result = new double[len];

            for (int i = 0; i < len; i++)
                result[i] = arr[i] * arr[i];

            return result;
        }

        /// <summary>
        /// Integers from min to max inclusive, as doubles: (2, 5) gives {2, 3, 4, 5}. A max of min
        /// - 1 gives an empty array.
        /// </summary>
        public static double[] Range(int min, int max)
        {
            int len = max - min + 1;
            double[] range = new double[len];

            for (int i = 0; i < len; i++)
                range[i] = min + i;

            return range;
        }

        public static double[] Range(int min, int max, int step)
        {
            // The count uses integer division, so max is included only when whole steps reach it:
            // (0, 10, 3) gives length 4 and {0, 3, 6, 9}. A step of 0 throws
            // DivideByZeroException.
            int len = (max - min) / step + 1;
            double[] range = new double[len];

            for (int i = 0; i < len; i++)
                range[i] = min + i * step;

            return range;
        }

        /// <summary>
        /// Returns nElements consecutive integers starting at min: (3, 4) gives {3, 4, 5, 6}.
        /// </summary>
        public static int[] RangeInt(int min, int nElements)
        {
            int[] result = new int[nElements];
            for (int i = 0; i < nElements; i++)
                result[i] = min + i;

            return result;
        }

        /// <summary>
        /// Generates a set of evenly-spaced neighboring samples from [min, max].
        /// However, the resulting set will not have "reliable" spaced samples between,
        /// due to floating points operations.
        /// </summary>
        /// <param name="min">Minimum value for sampling rnage</param>
        /// <param name="max">Maximum value for sampling rnage</param>
        /// <param name="nElements">Number of evenly-spaced neighboring samples</param>
        /// <returns>Double array entailing a set of evently-spaced samples between (inclusive) [min, max]</returns>
        public static double[] LinSpace(double min, double max, int nElements)
        {
            if (nElements <= 0)
                throw new ArgumentOutOfRangeException("nElements", "Number of Elements must be larger than zero.");

            // A single element has no spacing, so only min is returned and max is ignored.
            if (nElements == 1)
                return new[] { min };

            double[] result = new double[nElements];
            // The span is divided into nElements - 1 gaps: (0, 1, 5) gives delta 0.25 and {0,
            // 0.25, 0.5, 0.75, 1}. Each value is computed from min rather than by repeated
            // addition, so rounding errors do not accumulate.
            double delta = (max - min) / (nElements - 1);
            for (int i = 0; i < nElements; i++)
                result[i] = min + i * delta;

            return result;
        }

        /// <summary>
        /// Matrix filled with 1; the overloads below do the same for double and int vectors.
        /// </summary>
        public static double[,] Ones(int m, int n)
        {
            double[,] arr = new double[m, n];
            for (int i = 0; i < m; i++)
                for (int j = 0; j < n; j++)
                    arr[i, j] = 1;

            return arr;
        }
        public static double[] Ones(int m)
        {
            double[] arr = new double[m];
            for (int i = 0; i < m; i++)
                arr[i] = 1;

            return arr;
        }
        public static int[] OnesInt(int m)
        {
            var arr = new int[m];
            for (int i = 0; i < m; i++)
                arr[i] = 1;

            return arr;
        }

        /// <summary>
        /// Returns false at the first non-zero element; an empty array counts as all zero.
        /// </summary>
        public static bool AllZero(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    if (arr[i, j] != 0)
                        return false;

            return true;
        }

        /// <summary>
        /// Values are maximumValue × (2u - 1) with u in [0, 1), so for a positive maximumValue they
        /// fall in [-maximumValue, maximumValue).
        /// </summary>
        public static double[] Random1DArr(int n, double maximumValue = 1)
        {
            // The shared generator is created on first use by any random method and reused
            // afterwards, so successive calls continue one sequence instead of reseeding.
            if (_randObj == null)
                _randObj = new Random();

            double[] data = new double[n];
            for (int i = 0; i < n; i++)
                data[i] = maximumValue * (_randObj.NextDouble() * 2 - 1);

            return data;
        }

        /// <summary>
        /// Shared by Random1DArr, Random1DSingleArr, Random1DIntArr and Random2DArr, and null until
        /// the first of them runs.
        /// </summary>
        private static Random _randObj;

        /// <summary>
        /// Samples cos(2π fc i / fs) from i = 0: with fs 8 and fc 1, one period spans 8 samples
        /// starting 1, 0.707, 0.
        /// </summary>
        public static double[] SinusoidalData(double fs, double fc, int nSamples)
        {
            double[] data = new double[nSamples];
            for (int i = 0; i < nSamples; i++)
                data[i] = Math.Cos(2 * Math.PI * fc * i / fs);

            return data;
        }

        /// <summary>
        /// Uniform floats in [-1, 1) from the shared generator.
        /// </summary>
        public static float[] Random1DSingleArr(int N)
        {
            if (_randObj == null)
                _randObj = new Random();

            float[] data = new float[N];
            for (int i = 0; i < N; i++)
                data[i] = (float)(_randObj.NextDouble() * 2 - 1);

            return data;
        }

        /// <summary>
        /// Scales a uniform double into [min, max) and truncates toward zero. For a non-negative
        /// min the results lie in min..max - 1; negative values round toward zero, so with min -5
        /// and max 5 a draw of -4.5 becomes -4.
        /// </summary>
        public static int[] Random1DIntArr(int N, int min, int max)
        {
            if (_randObj == null)
                _randObj = new Random();

            int[] data = new int[N];
            var range = max - min;
            for (int i = 0; i < N; i++)
                data[i] = (int)(_randObj.NextDouble() * range + min);

            return data;
        }

        /// <summary>
        /// Same cosine as SinusoidalData, with the phase step 2π freq / srate computed once and the
        /// result returned as float.
        /// </summary>
        public static float[] SinusoidalSignalFloat(double freq, int srate, int N)
        {
            var data = new float[N];
            double constVal = 2 * Math.PI * freq / srate;
            for (int i = 0; i < N; i++)
                data[i] = (float)(Math.Cos(constVal * i));

            return data;
        }

        /// <summary>
        /// Fills an m × n matrix with uniform values in [-1, 1) from the shared generator.
        /// </summary>
        public static double[,] Random2DArr(int m, int n)
        {
            if (_randObj == null)
                _randObj = new Random();

            var data = new double[m, n];
            for (int i = 0; i < m; i++)
                for (int j = 0; j < n; j++)
                    data[i, j] = _randObj.NextDouble() * 2 - 1;

            return data;
        }

        /// <summary>
        /// Every slot receives c; for a reference type T they all hold the same object, not copies.
        /// </summary>
        public static T[] Constant1DArr<T>(int N, T c)
        {
            var data = new T[N];
            for (int i = 0; i < N; i++)
                data[i] = c;

            return data;
        }

        /// <summary>
        /// Copies the first N elements; N must not exceed the array length.
        /// </summary>
        public static double[] Crop(this double[] arr, int N)
        {
            double[] res = new double[N];
            for (int i = 0; i < N; i++)
                res[i] = arr[i];

            return res;
        }

        /// <summary>
        /// Replaces negative elements with 0 in place.
        /// </summary>
        public static void RemoveNegatives(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    if (arr[i, j] < 0)
                        arr[i, j] = 0;
        }

        /// <summary>
        /// Formats each value with at least three integer digits and two decimals, each followed by
        /// a tab, so 3.14159 gives 003.14 and a tab. The current culture picks the decimal
        /// separator.
        /// </summary>
        public static string ToLine(this double[] arr)
        {
            int cols = arr.Length;
            string result = "";

            for (int j = 0; j < cols; j++)
                result += string.Format("{0:000.00}\t", arr[j]);

            return result;
        }

        /// <summary>
        /// Same format for float values.
        /// </summary>
        public static string ToLine(this float[] arr)
        {
            int cols = arr.Length;
            string result = "";

            for (int j = 0; j < cols; j++)
                result += string.Format("{0:000.00}\t", arr[j]);

            return result;
        }

        /// <summary>
        /// Builds one line per row in the ToLine format, each ending with a newline character.
        /// Having no this parameter, it is called as ArrayHelpers.ToString(arr).
        /// </summary>
        public static string ToString(double[,] arr)
        {
            int rows = arr.GetLength(0);
            int cols = arr.GetLength(1);

            string result = "";
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                    result += string.Format("{0:000.00}\t", arr[i, j]);

                result += "\n";
            }

            return result;
        }

        /// <summary>
        /// Produces the same text as ToLine(double[]), built with a StringBuilder.
        /// </summary>
        public static string ToString(double[] arr)
        {
            int cols = arr.Length;
            StringBuilder sb = new StringBuilder("");

            for (int j = 0; j < cols; j++)
                sb.Append(string.Format("{0:000.00}\t", arr[j]));

            return sb.ToString();
        }

        /// <summary>
        /// Helper function for parameter reporting purposes
        /// </summary>
        /// <param name="data">Integer array for data</param>
        /// <returns></returns>
        public static string[,] NumbersToString(int[,] data)
        {
            int nRow = data.GetLength(0);
            int nCol = data.GetLength(1);
            string[,] result = new string[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    result[i, j] = data[i, j].ToString();

            return result;
        }

        /// <summary>
        /// Helper function for parameter reporting purposes
        /// </summary>
        /// <param name="data">Double array for data</param>
        /// <returns></returns>
        public static string[,] NumbersToString(double[,] data)
        {
            // Same conversion for doubles; each value uses its default ToString under the current
            // culture.
            int nRow = data.GetLength(0);
            int nCol = data.GetLength(1);
            string[,] result = new string[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    result[i, j] = data[i, j].ToString();

            return result;
        }

        /// <summary>
        /// Returns a new nCol × nRow array with res[j, i] = arr[i, j].
        /// </summary>
        public static double[,] Transpoze(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);
            double[,] res = new double[nCol, nRow];

            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    res[j, i] = arr[i, j];

            return res;
        }

        /// <summary>Extract the some column from the 2-D 'jagged' array</summary>
        public static double[] GetColumn(this double[][] arr, int columnIndex)
        {
            // Each row must be long enough to contain columnIndex; otherwise rows may differ in
            // length.
            double[] res = new double[arr.Length];
            for (int i = 0; i < arr.Length; i++)
                res[i] = arr[i][columnIndex];

            return res;
        }

        /// <summary>
        /// Transposes a jagged array into one list entry per column: {{1, 2}, {3, 4}} gives {1, 3}
        /// and {2, 4}. The column count comes from the first row.
        /// </summary>
        public static List<double[]> GetAsListOfColumns(this double[][] arr)
        {
            int nRow = arr.Length;
            int nCol = arr[0].Length;

            var data = new List<double[]>(nCol);
            for (int ch = 0; ch < nCol; ch++)
                data.Add(new double[nRow]);

            for (int smp = 0; smp < nRow; smp++)
                for (int ch = 0; ch < nCol; ch++)
                    data[ch][smp] = arr[smp][ch];

            return data;
        }

        /// <summary>
        /// Copies each row into a new array of the first row's width, keeping the row order; the
        /// list shares no arrays with the input.
        /// </summary>
        public static List<double[]> GetAsListOfRows(this double[][] arr)
        {
            int nRow = arr.Length;
            int nCol = arr[0].Length;

            var data = new List<double[]>(nRow);
            for (int ch = 0; ch < nRow; ch++)
                data.Add(new double[nCol]);

            for (int smp = 0; smp < nRow; smp++)
                for (int ch = 0; ch < nCol; ch++)
                    data[smp][ch] = arr[smp][ch];

            return data;
        }

        /// <summary>
        /// Formats one page, selected by the first index, in the same layout as the 2-D ToString.
        /// </summary>
        public static string ToString(double[,,] arr, int page)
        {
            int rows = arr.GetLength(1);
            int cols = arr.GetLength(2);

            string result = "";
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                    result += string.Format("{0:000.00}\t", arr[page, i, j]);

                result += "\n";
            }

            return result;
        }

        /// <summary>
        /// The output is "length;" followed by the values separated by spaces. "N5" inserts group
        /// separators, for example 1234.5 becomes "1,234.50000". Deserialize accepts these
        /// separators.
        /// </summary>
        public static string Serialize(double[] arr)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0};", arr.Length);

            foreach (double d in arr)
            {
                sb.AppendFormat("{0} ", d.ToString("N5", CultureInfo.InvariantCulture));
            }

            // Removes the space after the last value; left in place, Split(' ') in Deserialize
            // would yield an empty token, and double.Parse rejects it.
            sb.Remove(sb.Length - 1, 1); //remove last character
            return sb.ToString();
        }

        /// <summary>
        /// Writes one line per row, each value in fixed-point notation with precision decimals
        /// under the invariant culture and followed by a space; precision 5 writes 1.5 as 1.50000.
        /// An existing file is overwritten.
        /// </summary>
        public static void SaveAsASCII(this double[,] arr, string filename, int precision = 5)
        {
            StringBuilder sb = new StringBuilder();
            var st = "F" + precision; // "F5";
            for (int i = 0; i < arr.GetLength(0); ++i)
            {
                for (int j = 0; j < arr.GetLength(1); ++j)
                {
                    sb.AppendFormat("{0} ", arr[i, j].ToString(st, CultureInfo.InvariantCulture));
                }
                sb.Append(Environment.NewLine);
            }

            File.WriteAllText(filename, sb.ToString());
        }

        /// <summary>
        /// Writes every value on one line, separated by spaces, with up to six decimals and no
        /// trailing zeros: 1.5 stays 1.5 and 1.23456789 becomes 1.234568.
        /// </summary>
        public static void SaveAsASCII(this double[] vec, String filename)
        {
            StringBuilder sb = new StringBuilder();

            foreach (double d in vec)
            {
                sb.AppendFormat("{0} ", d.ToString("0.######", CultureInfo.InvariantCulture));
            }

            File.WriteAllText(filename, sb.ToString());
        }

        /// <summary>
        /// Float counterpart with up to five decimals.
        /// </summary>
        public static void SaveAsASCII(this float[] vec, String filename)
        {
            StringBuilder sb = new StringBuilder();

            foreach (float d in vec)
            {
                sb.AppendFormat("{0} ", d.ToString("0.#####", CultureInfo.InvariantCulture));
            }

            File.WriteAllText(filename, sb.ToString());
        }

        /// <summary>
        /// Writes an int32 length and then the floats; FileMode.Create replaces any existing file.
        /// </summary>
        public static void SaveAsBinary(this float[] vec, string filename)
        {
            using (var writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
            {
                int nn = vec.Length;
                writer.Write(nn);

                for (int i = 0; i < nn; i++)
                    writer.Write(vec[i]);
            }
        }

        /// <summary>
        /// Opens the file and delegates to the writer overload below.
        /// </summary>
        public static void SaveAsBinary(this double[] vec, string filename)
        {
            using (var writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
            {
                vec.SaveAsBinary(writer);
            }
        }

        /// <summary>
        /// Length-prefixed doubles, the layout FromBinaryReader1D reads.
        /// </summary>
        public static void SaveAsBinary(this double[] vec, BinaryWriter writer)
        {
            int nn = vec.Length;
            writer.Write(nn);

            for (int i = 0; i < nn; i++)
                writer.Write(vec[i]);
        }

        /// <summary>
        /// Writes the header of a 1 × nn matrix (1, then nn) followed by floats, so
        /// FromBinaryReader2DFloat reads it back as a single row and
        /// GetVectorStoredAsFloatArrFromBinaryReader as a flat vector.
        /// </summary>
        public static void SaveAsBinary2DFloat(this double[] vec, BinaryWriter writer)
        {
            int nn = vec.Length;
            writer.Write(1);
            writer.Write(nn);

            for (int i = 0; i < nn; i++)
                writer.Write((float)vec[i]);
        }

        /// <summary>
        /// Length-prefixed int32 values, read back by ReadIntVectorFromReader.
        /// </summary>
        public static void SaveAsBinary(this int[] vec, string filename)
        {
            using (var writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
            {
                int nn = vec.Length;
                writer.Write(nn);

                for (int i = 0; i < nn; i++)
                    writer.Write(vec[i]);
            }
        }

        public static void SaveAsBinary(this float[,] arr, string filename)
        {
            using (var writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
            {
                arr.SaveAsBinary(writer);
            }
        }

        /// <summary>
        /// Writes int32 rows, int32 columns, then floats column by column, the layout
        /// FromBinaryReader2DFloat reads.
        /// </summary>
        public static void SaveAsBinary(this float[,] arr, BinaryWriter writer)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            writer.Write(nRow);
            writer.Write(nCol);

            for (int j = 0; j < nCol; j++)
                for (int i = 0; i < nRow; i++)
                    writer.Write(arr[i, j]);
        }

        public static void SaveAsBinary(this double[,] arr, string fName)
        {
            using (var writer = new BinaryWriter(File.Open(fName, FileMode.Create)))
            {
                arr.SaveAsBinary(writer);
            }
        }

        /// <summary>
        /// Writes int32 rows, int32 columns, then doubles column by column; FromBinaryReader2D and
        /// ReadfromBinaryReader read this layout.
        /// </summary>
        public static void SaveAsBinary(this double[,] arr, BinaryWriter writer)
        {
            int rows = arr.GetLength(0);
            int cols = arr.GetLength(1);

            writer.Write(rows);
            writer.Write(cols);

            for (int j = 0; j < cols; j++)
                for (int i = 0; i < rows; i++)
                    writer.Write(arr[i, j]);
        }

        /// <summary>
        /// Saves the instane of current data in BinaryFormat
        /// </summary>
        /// <param name="arr">The input array to be saved </param>
        /// <param name="filename">Output file path</param>
        public static void SaveAsBinary(this List<float[][]> arr, string filename)
        {
            using (var writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
            {
                arr.SaveAsBinary(writer);
            }
        }

        /// <summary>
        /// Treats the list as pages of equally shaped jagged matrices. For each cell it gathers the
        /// value from every page, returns the mean and passes the standard deviation out through
        /// stds. MathNet's StandardDeviation is the sample estimate with an n - 1 denominator, so a
        /// single page gives NaN.
        /// </summary>
        public static double[,] CalcMeanAndStds(this List<float[][]> arr, out double[,] stds)
        {
            int n = arr.Count;
            int rows = arr[0].Length;
            int cols = arr[0][0].Length;

            var mean = new double[rows, cols];
            stds = new double[rows, cols];

            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                {
                    var vals = new double[n];
                    for (int page = 0; page < n; page++)
                        vals[page] = arr[page][i][j];

                    double mean1 = vals.Average();
                    double std = MathNet.Numerics.Statistics.Statistics.StandardDeviation(vals);

                    mean[i, j] = mean1;
                    stds[i, j] = std;
                }

            return mean;
        }

        /// <summary>
        /// The header order is rows, columns, pages, and each page follows in column-major order.
        /// The jagged format below differs: its header puts the page count first and stores pages
        /// row by row.
        /// </summary>
        public static List<float[,]> FromBinaryReader3DMatrix(BinaryReader reader)
        {
            int rows = reader.ReadInt32();
            int cols = reader.ReadInt32();
            int pages = reader.ReadInt32();

            var result = new List<float[,]>(pages);

            for (int page = 0; page < pages; page++)
            {
                float[,] temp = new float[rows, cols];
                for (int j = 0; j < cols; j++)
                    for (int i = 0; i < rows; i++)
                        temp[i, j] = reader.ReadSingle();

                result.Add(temp);
            }

            return result;
        }

        /// <summary>
        /// Reads the page count, rows and columns, then each page row by row, matching
        /// SaveAsBinary(List&lt;float[][]&gt;, BinaryWriter).
        /// </summary>
        public static List<float[][]> FromBinaryReader3DJaggedFloat(BinaryReader reader)
        {
            int n = reader.ReadInt32();
            int rows = reader.ReadInt32();
            int cols = reader.ReadInt32();

            var result = new List<float[][]>(n);

            for (int page = 0; page < n; page++)
            {
                float[][] temp = new float[rows][];
                for (int i = 0; i < rows; i++)
                    temp[i] = new float[cols];

                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++)
                        temp[i][j] = reader.ReadSingle();

                result.Add(temp);
            }

            return result;
        }

        public static List<float[][]> FromBinaryFile3DJaggedFloat(string fileName)
        {
            using (var reader = new BinaryReader(File.Open(fileName, FileMode.Open)))
            {
                return FromBinaryReader3DJaggedFloat(reader);
            }
        }
        /// <summary>
        /// Dimensions come from the first page and its first row, so every page must be at least
        /// that size. Writes n, rows and cols, then the values page by page, row by row.
        /// </summary>
        public static void SaveAsBinary(this List<float[][]> arr, BinaryWriter writer)
        {
            int n = arr.Count;
            int rows = arr[0].Length;
            int cols = arr[0][0].Length;

            writer.Write(n);
            writer.Write(rows);
            writer.Write(cols);

            for (int page = 0; page < n; page++)
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++)
                        writer.Write(arr[page][i][j]);
        }

        /// <summary>
        /// Opens the file with FileMode.Create and delegates to the writer overload.
        /// </summary>
        public static void SaveAsBinary(this double[][] arr, string filename)
        {
            int rows = arr.Length;
            int cols = arr[0].Length;
            using (var writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
            {
                arr.SaveAsBinary(writer);
            }
        }

        /// <summary>
        /// Writes rows and columns, then each row's values narrowed to float, row by row, with the
        /// width taken from the first row. GetVectorStoredAsFloatArrFromBinaryReader reads this
        /// back as a flat vector.
        /// </summary>
        public static void SaveAsBinary(this double[][] arr, BinaryWriter writer)
        {
            int rows = arr.Length;
            int cols = arr[0].Length;

            writer.Write(rows);
            writer.Write(cols);

            for (int j = 0; j < rows; j++)
                for (int i = 0; i < cols; i++)
                    writer.Write((float)arr[j][i]);
        }

        /// <summary>
        /// Writes a 2D matrix into binary file. The data is arranged in the form that List entries are assumed to be the column vectors of the data.
        /// </summary>
        /// <param name="data">The 2D List data. Elements of the <param name="data"/> are to be column vectors.</param>
        /// <param name="filename">The output file for writing the data</param>
        public static void SaveAsListOfColumns(this List<float[]> data, string filename)
        {
            // The header is the first channel's sample count followed by the channel count, and
            // the samples follow channel by channel, the layout LoadAsListOfColumns reads.
            using (var writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
            {
                int nData = data.Count;
                int nSamples = data[0].Length;
                writer.Write(nSamples);
                writer.Write(nData);
                for (int ch = 0; ch < nData; ch++)
                    for (int smp = 0; smp < nSamples; smp++)
                        writer.Write(data[ch][smp]);
            }
        }

        /// <summary>
        /// Writes a 2D matrix into binary file. The data is arranged in the form that List entries are assumed to be the column vectors of the data.
        /// </summary>
        /// <param name="data">The 2D List data. Elements of the <param name="data"/> are to be column vectors.</param>
        /// <param name="filename">The output file for writing the data</param>
        public static void SaveAsListOfColumns(this List<double[]> data, string filename)
        {
            // Same layout with each double narrowed to float, so LoadAsListOfColumns can load it.
            using (var writer = new BinaryWriter(File.Open(filename, FileMode.Create)))
            {
                int nData = data.Count;
                int nSamples = data[0].Length;
                writer.Write(nSamples);
                writer.Write(nData);
                for (int ch = 0; ch < nData; ch++)
                    for (int smp = 0; smp < nSamples; smp++)
                        writer.Write((float)data[ch][smp]);
            }
        }

        /// <summary>
        /// Float counterpart of Square, returning a new array.
        /// </summary>
        public static float[] Square(this float[] vec)
        {
            float[] res = new float[vec.Length];
            for (int i = 0; i < vec.Length; i++)
                res[i] = (vec[i] * vec[i]);

            return res;
        }

        /// <summary>
        /// Writes "rows cols;" and then the values row by row, separated by spaces, with up to five
        /// decimals and no group separators: [[1, 2.5], [3, 4]] gives "2 2;1 2.5 3 4".
        /// </summary>
        public static string Serialize(double[,] arr)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} {1};", arr.GetLength(0), arr.GetLength(1));

            for (int i = 0; i < arr.GetLength(0); i++)
                for (int j = 0; j < arr.GetLength(1); j++)
                    sb.AppendFormat("{0} ", arr[i, j].ToString("0.#####", CultureInfo.InvariantCulture));

            sb.Remove(sb.Length - 1, 1); //remove last character
            return sb.ToString();
        }

        /// <summary>
        /// Same format with three dimensions in the header and the last index varying fastest.
        /// </summary>
        public static string Serialize(double[,,] arr)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} {1} {2};", arr.GetLength(0), arr.GetLength(1), arr.GetLength(2));

            for (int i = 0; i < arr.GetLength(0); i++)
                for (int j = 0; j < arr.GetLength(1); j++)
                    for (int k = 0; k < arr.GetLength(2); k++)
                        sb.AppendFormat("{0} ", arr[i, j, k].ToString("0.#####", CultureInfo.InvariantCulture));

            sb.Remove(sb.Length - 1, 1); //remove last character
            return sb.ToString();
        }

        /// <summary>
        /// The number count before ';' decides the rank: one gives a double[], two a double[,] and
        /// three a double[,,]. Values are read row-major with the last index fastest, so "2 2;1 2 3
        /// 4" gives [[1, 2], [3, 4]]. A header of more than three numbers matches no case, and the
        /// method returns null.
        /// </summary>
        public static Array Deserialize(string arrayStr)
        {
            string[] split = arrayStr.Split(';');
            int[] g_dims = split[0].Split(' ').Select(int.Parse).ToArray();
            // The values are parsed with the invariant culture. Thousands separators, as produced
            // by the "N5" format in Serialize(double[]), are allowed by the number style used here.
            double[] values = split[1].Split(' ').Select(v => double.Parse(v, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture)).ToArray();
            Array result = null;

            switch (g_dims.Length)
            {
                case 1:
                    result = values;
                    break;

                case 2:
                    double[,] result2d = new double[g_dims[0], g_dims[1]];
                    for (int i = 0; i < g_dims[0]; i++)
                        for (int j = 0; j < g_dims[1]; j++)
                            result2d[i, j] = values[i * g_dims[1] + j];

                    result = result2d;
                    break;

                case 3:
                    // Element (i, j, k) sits at i × d1 × d2 + j × d2 + k: with dimensions 2, 3, 4,
                    // element (1, 2, 3) is at 12 + 8 + 3 = 23.
                    double[,,] result3d = new double[g_dims[0], g_dims[1], g_dims[2]];
                    for (int i = 0; i < g_dims[0]; i++)
                        for (int j = 0; j < g_dims[1]; j++)
                            for (int k = 0; k < g_dims[2]; k++)
                                result3d[i, j, k] = values[i * g_dims[1] * g_dims[2] + j * g_dims[2] + k];

                    result = result3d;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns arr1 followed by arr2 in a new array of their combined length.
        /// </summary>
        public static double[] Append(double[] arr1, double[] arr2)
        {
            int n1 = arr1.Length;
            int n2 = arr2.Length;
            int n = n1 + n2;
            double[] arr = new double[n];

            int ind = 0;
            for (int i = 0; i < n1; i++)
                arr[ind++] = arr1[i];

            for (int i = 0; i < n2; i++)
                arr[ind++] = arr2[i];

            return arr;
        }

        /// <summary>
        /// Returns null for null input, and otherwise a new array holding the same element values.
        /// </summary>
        public static double[] DeepCopy(this double[] data)
        {
            if (data == null)
                return null;

            int len = data.GetLength(0);
            double[] copy = new double[len];
            for (int i = 0; i < len; i++)
                copy[i] = data[i];

            return copy;
        }

        public static float[] DeepCopy(this float[] data)
        {
            if (data == null)
                return null;

            int len = data.GetLength(0);
            float[] copy = new float[len];
            for (int i = 0; i < len; i++)
                copy[i] = data[i];

            return copy;
        }

        /// <summary>
        /// Element-by-element copy into a new array of the same shape.
        /// </summary>
        public static double[,] DeepCopy(this double[,] data)
        {
            int nRow = data.GetLength(0);
            int nCol = data.GetLength(1);

            double[,] copy = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    copy[i, j] = data[i, j];

            return copy;
        }
        /// <summary>
        /// The new array holds the same string references; strings are immutable, so the copy still
        /// behaves independently.
        /// </summary>
        public static String[] DeepCopy(this String[] data)
        {
            if (data == null)
                return null;

            int len = data.Length;
            String[] copy = new String[len];
            for (int i = 0; i < len; i++)
                copy[i] = data[i];

            return copy;
        }

        /// <summary>
        /// Calculates the elementwise log of an input matrix
        /// </summary>
        /// <param name="arr">The input matrix</param>
        /// <returns></returns>
        public static double[,] Log(this double[,] arr)
        {
            // Natural logarithm of each element into a new array; 0 gives negative infinity and
            // negative values give NaN.
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double[,] copy = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    copy[i, j] = Math.Log(arr[i, j]);

            return copy;
        }

        /// <summary>
        /// Squares each element into a new array.
        /// </summary>
        public static double[,] ElSquare(this double[,] arr)
        {
            int nRow = arr.GetLength(0);
            int nCol = arr.GetLength(1);

            double[,] copy = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
                for (int j = 0; j < nCol; j++)
                    copy[i, j] = arr[i, j] * arr[i, j];

            return copy;
        }

        public static double[] ElSquare(this double[] arr)
        {
            int nRow = arr.Length;
            var copy = new double[nRow];
            for (int i = 0; i < nRow; i++)
                copy[i] = arr[i] * arr[i];

            return copy;
        }

        /// <summary>
        /// Copies the outer array and every inner array; null inner arrays stay null in the copy.
        /// </summary>
        public static String[][] DeepCopy(String[][] data)
        {
            if (data == null)
                return null;

            int nSamples = data.GetLength(0);
            String[][] copy = new String[nSamples][];

            for (int i = 0; i < nSamples; i++)
            {
                if (data[i] != null)
                {
                    int len = data[i].Length;
                    copy[i] = new String[len];
                    for (int j = 0; j < len; j++)
                        copy[i][j] = data[i][j];
                }
            }

            return copy;
        }

        /// <summary>
        /// Returns the most repeating element (the mode) of an int array
        /// </summary>
        /// <param name="arr">Integer array to be searched</param>
        /// <param name="k">Maximum range of elements</param>
        /// <returns>The most repeating element in array</returns>
        public static int maxRepeating(this int[] arr, int k)
        {
            // Count the occurrences of every element
            int n = arr.Length;
            // Each value is used as an index into countList, so every element must lie in 0..k -
            // 1.
            int[] countList = new int[k];
            for (int i = 0; i < n; i++)
                countList[arr[i]]++;

            //maximum value
            int maxValue = -1;

            //index / matching element
            int matchingElement = 0;

            // Find index of the maximum repeating element
            for (int i = 0; i < k; i++)
            {
                // The strict comparison keeps the first value found, so ties go to the smallest
                // value: {2, 1, 2, 1} with k 3 counts {0, 2, 2} and returns 1. An empty array
                // returns 0 when k is positive.
                if (countList[i] > maxValue)
                {
                    maxValue = countList[i];
                    matchingElement = i;
                }
            }

            return matchingElement;
        }
    }
}
