// Stand-in for Accord.NET's matrix and vector extensions (Accord.Math.Matrix, Elementwise, ComplexMatrix): only the
// members that the parts call; the linear solve hands on to MathNet.Numerics.
using System;
using System.Numerics;
using MathNet.Numerics.LinearAlgebra;

namespace Accord.Math
{
    public static class Matrix
    {
        public static int IndexOf<T>(T[] array, T value)
        {
            return Array.IndexOf(array, value);
        }

        public static double Min(double[] values)
        {
            double min = values[0];
            for (int i = 1; i < values.Length; i++)
                if (values[i] < min)
                    min = values[i];
            return min;
        }

        public static double Max(double[] values)
        {
            double max = values[0];
            for (int i = 1; i < values.Length; i++)
                if (values[i] > max)
                    max = values[i];
            return max;
        }

        public static double[] ToDouble(float[] values)
        {
            return Array.ConvertAll(values, x => (double)x);
        }

        public static double[,] ToDouble(this float[,] values)
        {
            var result = new double[values.GetLength(0), values.GetLength(1)];
            for (int i = 0; i < values.GetLength(0); i++)
                for (int j = 0; j < values.GetLength(1); j++)
                    result[i, j] = values[i, j];
            return result;
        }

        public static double[,] Transpose(double[,] matrix)
        {
            var result = new double[matrix.GetLength(1), matrix.GetLength(0)];
            for (int i = 0; i < matrix.GetLength(0); i++)
                for (int j = 0; j < matrix.GetLength(1); j++)
                    result[j, i] = matrix[i, j];
            return result;
        }

        /// <summary>
        /// Solves matrix x = rightSide (LU decomposition for a square matrix).
        /// </summary>
        public static double[] Solve(double[,] matrix, double[] rightSide, bool leastSquares = false)
        {
            // leastSquares is ignored in this stub, unlike in Accord, where true asks for a
            // least-squares solution. Here MathNet's Solve alone picks the method.
            return Matrix<double>.Build.DenseOfArray(matrix).Solve(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(rightSide)).ToArray();
        }

        public static double Dot(double[] a, double[] b)
        {
            double sum = 0;
            for (int i = 0; i < a.Length; i++)
                sum += a[i] * b[i];
            return sum;
        }

        /// <summary>
        /// Element by element product.
        /// </summary>
        public static double[,] Multiply(this double[,] a, double[,] b)
        {
            var result = new double[a.GetLength(0), a.GetLength(1)];
            for (int i = 0; i < a.GetLength(0); i++)
                for (int j = 0; j < a.GetLength(1); j++)
                    result[i, j] = a[i, j] * b[i, j];
            return result;
        }

        /// <summary>
        /// Element by element product.
        /// </summary>
        public static double[] Multiply(this double[] a, double[] b)
        {
            var result = new double[a.Length];
            for (int i = 0; i < a.Length; i++)
                result[i] = a[i] * b[i];
            return result;
        }

        public static double[] Multiply(this double[] a, double x)
        {
            return Elementwise.Multiply(a, x);
        }

        public static TResult[] Apply<T, TResult>(this T[] values, Func<T, TResult> func)
        {
            return Array.ConvertAll(values, x => func(x));
        }

        public static TResult[,] Apply<T, TResult>(this T[,] values, Func<T, TResult> func)
        {
            var result = new TResult[values.GetLength(0), values.GetLength(1)];
            for (int i = 0; i < values.GetLength(0); i++)
                for (int j = 0; j < values.GetLength(1); j++)
                    result[i, j] = func(values[i, j]);
            return result;
        }

        /// <summary>
        /// The indices of the values that match.
        /// </summary>
        public static int[] Find<T>(this T[] values, Func<T, bool> predicate)
        {
            var found = new System.Collections.Generic.List<int>();
            for (int i = 0; i < values.Length; i++)
                if (predicate(values[i]))
                    found.Add(i);
            return found.ToArray();
        }

        public static double[] Abs(this double[] values)
        {
            return Array.ConvertAll(values, System.Math.Abs);
        }

        public static double[,] Abs(this double[,] values)
        {
            return values.Apply(System.Math.Abs);
        }

        /// <summary>
        /// The rows from startRow to endRow and the columns from startColumn to endColumn, each end excluded.
        /// </summary>
        public static double[,] Get(this double[,] matrix, int startRow, int endRow, int startColumn, int endColumn)
        {
            var result = new double[endRow - startRow, endColumn - startColumn];
            for (int i = startRow; i < endRow; i++)
                for (int j = startColumn; j < endColumn; j++)
                    result[i - startRow, j - startColumn] = matrix[i, j];
            return result;
        }

        public static double[][] ToJagged(this double[,] matrix)
        {
            var result = new double[matrix.GetLength(0)][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new double[matrix.GetLength(1)];
                for (int j = 0; j < result[i].Length; j++)
                    result[i][j] = matrix[i, j];
            }
            return result;
        }

        /// <summary>
        /// One row a jagged row; the rows must have the same length.
        /// </summary>
        public static double[,] ToMatrix(this double[][] rows)
        {
            var result = new double[rows.Length, rows.Length == 0 ? 0 : rows[0].Length];
            for (int i = 0; i < rows.Length; i++)
                for (int j = 0; j < rows[i].Length; j++)
                    result[i, j] = rows[i][j];
            return result;
        }

        public static bool IsEqual(this object a, object b)
        {
            // For arrays, object.Equals compares references, so two distinct arrays with the same
            // values give false here. Accord's IsEqual instead compares arrays element by element.
            return Equals(a, b);
        }
    }

    public static class Elementwise
    {
        public static double[] Multiply(double[] a, double x)
        {
            return Array.ConvertAll(a, v => v * x);
        }

        public static double[,] Divide(double[,] a, double x)
        {
            return a.Apply(v => v / x);
        }
    }

    public static class ComplexMatrix
    {
        public static double[] Magnitude(this Complex[] values)
        {
            return Array.ConvertAll(values, c => c.Magnitude);
        }

        public static double[,] Magnitude(this Complex[,] values)
        {
            return values.Apply(c => c.Magnitude);
        }
    }
}
