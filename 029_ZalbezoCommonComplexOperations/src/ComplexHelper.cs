/*
 * Extension and factory helpers for System.Numerics.Complex arrays: conjugation, conjugate
 * transpose, building complex vectors and matrices from paired real and imaginary arrays, and
 * element-wise matrix subtraction. Every method except Substractip allocates a new result and
 * leaves its inputs unchanged. Sizes always come from the first argument, so the second must be at
 * least as large in each dimension or indexing throws.
 */
using System.Numerics;

namespace Zalbezo.Common.ComplexOperations {
    public static class ComplexHelper {
        public static Complex Conj(this Complex c) {
            return new Complex(c.Real, -c.Imaginary);
        }

        /// <summary>
        /// Applies the scalar Conj element by element into a new array of the same length; an empty
        /// input gives an empty result.
        /// </summary>
        public static Complex[] Conj(this Complex[] cvec) {
            var l = cvec.Length;
            var res = new Complex[l];
            for (int i = 0; (i < l); i++) {
                res[i] = Conj(cvec[i]);
            }
            return res;
        }

        /// <summary>
        /// The result swaps dimensions, so a 2×3 input gives a 3×2 output where res[j, i] is the
        /// conjugate of carr[i, j].
        /// </summary>
        public static Complex[,] ConjTranspoze(this Complex[,] carr) {
            var rows = carr.GetLength(0);
            var cols = carr.GetLength(1);

            var res = new Complex[cols, rows];
            for (int i = 0; (i < rows); i++) {
                for (int j = 0; (j < cols); j++) {
                    res[j, i] = Conj(carr[i, j]);
                }
            }
            return res;
        }

        public static Complex[] FromRealVec(double[] x, double[] y) {
            var len = x.Length;
            var res = new Complex[len];
            for (int i = 0; (i < len); i++) {

                res[i] = new Complex(x[i], y[i]);
            }
            return res;
        }

        public static Complex[,] FromRealMatrixes(double[,] x, double[,] y) {
            var rows = x.GetLength(0);
            var cols = x.GetLength(1);

            var res = new Complex[rows, cols];
            for (int i = 0; (i < rows); i++) {
                for (int j = 0; (j < cols); j++) {
                    res[i, j] = new Complex(x[i, j], y[i, j]);
                }
            }
            return res;
        }

        public static Complex[,] Substract(this Complex[,] a, Complex[,] b) {
            var rows = a.GetLength(0);
            var cols = a.GetLength(1);
            var res = new Complex[rows, cols];
            for (int i = 0; (i < rows); i++) {
                for (int j = 0; (j < cols); j++) {
                    res[i, j] = a[i, j] - b[i, j];
                }
            }
            return res;
        }

        /// <summary>
        /// In-place variant: a is overwritten with a − b and that same instance is returned, so
        /// every holder of a sees the change.
        /// </summary>
        public static Complex[,] Substractip(this Complex[,] a, Complex[,] b) {
            int rows = a.GetLength(0);
            int cols = a.GetLength(1);

            for (int i = 0; (i < rows); i++) {
                for (int j = 0; (j < cols); j++) {
                    a[i, j] -= b[i, j];
                }
            }
            return a;
        }
    }
}
