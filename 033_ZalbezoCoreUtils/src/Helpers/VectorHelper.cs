/*
 * Array helpers for numeric vectors and jagged arrays: all-zero and NaN checks, index-map
 * reordering, inclusive-range slicing, element-wise arithmetic and a linear search. Methods ending
 * in InPlace overwrite their first array. The others that return arrays build new ones, with two
 * exceptions: the double[] GetSubVector returns its input when the range covers all of it, and
 * jagged results share their rows with the source.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class VectorHelper
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsAllZeroVector(this double[] arr)
        {
            // True for an empty array. Any NaN element makes it false, and -0.0 counts as zero.
            return arr.All(d => d == 0);
        }

        /// <summary>
        /// out[i] = arr[map[i]]
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="map"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] GetMappedVector(this double[] arr, int[] map)
        {
            // The result length follows map, not arr. Indices may repeat or skip elements, and an
            // index outside arr throws.
            var mappedArr = new double[map.Length];
            for (int i = 0; i < map.Length; i++)
            {
                mappedArr[i] = arr[map[i]];
            }
            return mappedArr;
        }

        /// <summary>
        /// Inclusive range
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="iStart"></param>
        /// <param name="iEnd"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] GetSubVector(this double[] arr, int iStart, int iEnd)
        {
            // Bounds are inclusive: iStart 2 and iEnd 4 give length 3, and iEnd = iStart - 1 gives
            // an empty array.
            var subVectorLen = iEnd - iStart + 1;
            // A range covering the whole array returns the same instance, so writes to the result
            // change the caller's array. For double arrays this overload is chosen over the
            // generic one, which always copies.
            if (iStart == 0 && subVectorLen == arr.Length)
                return arr;
            var subVector = new double[subVectorLen];
            for (int i = iStart; i <= iEnd; i++)
            {
                subVector[i - iStart] = arr[i];
            }
            return subVector;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasNaNValue(this double[] arr)
        {
            return arr.Any(double.IsNaN);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] GetNaNVector(int nElements)
        {
            // New arrays are zero-filled, so each slot is set to NaN explicitly.
            var nanVector = new double[nElements];
            for (int i = 0; i < nElements; i++)
            {
                nanVector[i] = double.NaN;
            }

            return nanVector;
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void DivInPlace(this double[] arr1, double[] arr2)
        {
            var N = arr1.Length;
            for (var i = 0; i < N; i++)
            {
                // The loop length comes from arr1, so arr2 must be at least as long. Dividing by
                // zero yields infinity or NaN, not an exception.
                arr1[i] /= arr2[i];
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void CumulativeSumInPlace(this double[] arr)
        {
            var N = arr.Length;
            for (var i = 1; i < N; i++)
            {
                // Each slot adds the already summed previous slot, so [1, 2, 3] becomes [1, 3, 6].
                // Starting at 1 leaves arr[0] as it is and lets empty arrays pass.
                arr[i] = arr[i] + arr[i - 1];
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SubstractInPlace(this double[] arrA, double[] arrB)
        {
            var N = arrA.Length;
            for (var i = 0; i < N; i++)
            {
                // The length comes from arrA, so extra elements in a longer arrB are ignored.
                arrA[i] -= arrB[i];
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] Substract(this double[] arrA, double[] arrB)
        {
            var N = arrA.Length;
            var arrC = new double[N];
            for (var i = 0; i < N; i++)
            {
                arrC[i] = arrA[i] - arrB[i];
            }

            return arrC;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[] Substract(this double[] arrA, double c)
        {
            var N = arrA.Length;
            var arrC = new double[N];
            for (var i = 0; i < N; i++)
            {
                arrC[i] = arrA[i] - c;
            }

            return arrC;
        }

        /// <summary>
        /// Inclusive range
        /// </summary>
        /// <param name="arrA"></param>
        /// <param name="iStart"></param>
        /// <param name="iEnd"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T[] GetRange<T>(this T[] arrA, int iStart, int iEnd)
        {
            // Always copies, even for the full range, and uses the same inclusive bounds as
            // GetSubVector.
            var arrB = new T[iEnd - iStart + 1];
            for (var i = iStart; i <= iEnd; i++)
            {
                arrB[i - iStart] = arrA[i];
            }

            return arrB;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int FindIndexOf<T>(this T[] arrA, T el, int iStartSearch = 0) where T : IComparable
        {
            for (var i = iStartSearch; i < arrA.Length; i++)
            {
                // Matches with Equals, not CompareTo. Returns -1 when nothing matches or when
                // iStartSearch is at or past the end.
                if (arrA[i].Equals(el))
                {
                    return i;
                }
            }

            return -1;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T[] GetSubVector<T>(this T[] vec, int iStart, int iEnd)
        {
            var subVector = new T[iEnd - iStart + 1];
            for (int i = iStart; i <= iEnd; i++)
            {
                subVector[i - iStart] = vec[i];
            }
            return subVector;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T[][] GetSubVector<T>(this T[][] vec, int iStart, int iEnd)
        {
            // Copies row references only, so the returned rows are the same arrays as those in
            // vec.
            var subVector = new T[iEnd - iStart + 1][];
            for (int i = iStart; i <= iEnd; i++)
            {
                subVector[i - iStart] = vec[i];
            }
            return subVector;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double[][] GetMappedVector(this double[][] arr, int[] map)
        {
            var arrMapped = new double[map.Length][];
            for (int i = 0; i < map.Length; i++)
            {
                // Rows are shared with arr, and a repeated map index puts the same row in several
                // places.
                arrMapped[i] = arr[map[i]];
            }
            return arrMapped;
        }
    }
}
