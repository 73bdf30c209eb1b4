/*
 * Interpolates scattered scalar samples onto query points with a biharmonic spline, where each
 * sample is the centre of a Green's function r²(ln r − 1). GridDataV4 builds the pairwise sample
 * distances with MeshGrid and a complex subtraction, then solves for weights that make the surface
 * pass through the samples. It then sums the weighted Green's functions at each query point.
 * MakeScalpGrid feeds it a square grid centred on the origin together with the electrode
 * coordinates from DataProc. The two GridDataV4 overloads share these steps and differ only in
 * whether the query set is a matrix or a vector.
 */
using Zalbezo.CoreUtils.Helpers;

using System;
using System.Collections.Generic;
using System.Numerics;

using Accord.Math;

using Zalbezo.Common.DataTypes.Analysis;
using Zalbezo.CoreUtils.HeadMap;

namespace Zalbezo.Common.ComplexOperations
{
    public class GridHelper : IGridHelper
    {
        public double[,] MakeScalpGrid(double[] values, int nrect)
        {
            // Both ends sit half a cell (0.5/nrect) inside ±0.5, so the points fall at cell
            // centres. With even spacing, nrect = 4 gives −0.375, −0.125, 0.125 and 0.375.
            double[] gv = ArrayHelpers.LinSpace(-0.5 + 0.5 / nrect, 0.5 - 0.5 / nrect, nrect);
            double[,] xg = MeshGrid(gv, out double[,] yg);
            return GridDataV4(DataProc.ElectrodeLocsX, DataProc.ElectrodeLocsY, values, xg, yg);
        }


        public double[,] GridDataV4(double[] x, double[] y, double[] vals, double[,] xq, double[,] yq)
        {
            var xy = ComplexHelper.FromRealVec(x, y);
            var d_xy = MeshGrid(xy, out Complex[,] d_yx);
            
            // Entry [i, j] becomes xy[j] − xy[i], so its magnitude is the distance between samples
            // i and j. Substractip overwrites d_xy, which is not used again.
            var r2 = d_xy.Substractip(d_yx).Magnitude();
            var g = r2.ElSquare().Multiply(r2.Apply(p => Math.Log(p) - 1));
            // Diagonal distances are zero, and ln 0 leaves r²(ln r − 1) undefined there. The
            // function's limit at r = 0 is 0, so the diagonal is set to that.
            g.SetDiagonalip(0);

            double[] w;
            try {
                w = Matrix.Solve(g, vals, false);
            } catch (Exception ex) {
                throw new Exception("Solve failed: g: [" + g.GetLength(0) + ", " + g.GetLength(1) + "], vals: " + vals.Length, ex);
            }

            var rows = xq.GetLength(0);
            var cols = xq.GetLength(1);
            var res = new double[rows, cols];
            
            var xqyq = ComplexHelper.FromRealMatrixes(xq,yq);
            
            for (int i = 0; (i < rows); i++) {
                for (int j = 0; (j < cols); j++) {

                    var cxy = xqyq[i, j];
                    var r2xy = xy.Apply(complex => cxy - complex).Magnitude();
                    
                    var rxy = r2xy.ElSquare().Multiply(r2xy.Apply(p => Math.Log(p) - 1));
                    // A query point that coincides with a sample has zero distance to it. That
                    // term is forced to 0, matching the diagonal of g.
                    foreach (var posit in r2xy.Find(num => num == 0))
                    {
                        rxy[posit] = 0;
                    }

                    // The interpolated value is the weighted sum of every sample's Green's
                    // function evaluated at this query point.
                    res[i, j] = Matrix.Dot(rxy, w);
                }
            }
            return res;
        }

        public double[] GridDataV4(double[] x, double[] y, double[] vals, double[] xq, double[] yq)
        {
            var xy = ComplexHelper.FromRealVec(x, y);
            var d_xy = MeshGrid(xy, out Complex[,] d_yx);
            
            var r2 = d_xy.Substractip(d_yx).Magnitude();
            var g = r2.ElSquare().Multiply(r2.Apply(p => Math.Log(p) - 1));
            g.SetDiagonalip(0);

            double[] w;
            try {
                w = Matrix.Solve(g, vals, false);
            } catch (Exception ex) {
                throw new Exception("Solve failed: g: [" + g.GetLength(0) + ", " + g.GetLength(1) + "], vals: " + vals.Length, ex);
            }

            var rows = xq.Length;
            var res = new double[rows];

            var xqyq = ComplexHelper.FromRealVec(xq,yq);
            
            for (int i = 0; (i < rows); i++) {

                var cxy = xqyq[i];
                var r2xy = xy.Apply(complex => cxy - complex).Magnitude();

                var r = r2xy.ElSquare().Multiply(r2xy.Apply(p => Math.Log(p) - 1));
                foreach (var posit in r2xy.Find(num => num == 0)) {
                    r[posit] = 0;
                }

                res[i] = Matrix.Dot(r, w);
            }
            return res;
        }
        
        /// <summary>
        /// Builds square meshgrids from a single axis vector: x repeats xgv along each row and y
        /// repeats it down each column. For xgv = [a, b], x = [[a, b], [a, b]] and y = [[a, a], [b,
        /// b]].
        /// </summary>
        public T[,] MeshGrid<T>(IReadOnlyList<T> xgv, out T[,] y) where T : new()
        {
            int l = xgv.Count;
            var x = new T[l, l];
            y = new T[l, l];
            
            for (int i = 0; (i < l); i++) {
                for (int j = 0; (j < l); j++) {
                    x[i, j] = xgv[j];
                    y[i,j] = xgv[i];
                }
            }

            return x;
        }
    }
}
