/*
 * Copies a two-dimensional double array, element by element, into a new float array of the same
 * shape.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using System.Numerics;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class ArrayTypeConversionHelper
    {
        public static float[,] ToSinglePrecision(this double[,] arr)
        {
            int rows = arr.GetLength(0);
            int cols = arr.GetLength(1);
            var vals = new float[rows, cols];

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    // The cast narrows each value: digits beyond float precision are rounded, and
                    // magnitudes past the float range become infinity.
                    vals[i,j] = (float) arr[i,j];
                }
            }

            return vals;
        }
    }
}
