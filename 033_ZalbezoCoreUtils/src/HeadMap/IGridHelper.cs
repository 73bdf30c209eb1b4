/*
 * Gridding contract: GridDataV4 maps scattered x, y, vals onto 2D or 1D query points; MeshGrid
 * returns the x grid and outputs y.
 */
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.HeadMap
{
    public interface IGridHelper
    {
        double[,] GridDataV4(double[] x, double[] y, double[] vals, double[,] xq, double[,] yq);
        double[] GridDataV4(double[] x, double[] y, double[] vals, double[] xq, double[] yq);
        T[,] MeshGrid<T>(IReadOnlyList<T> xgv, out T[,] y) where T : new();
        double[,] MakeScalpGrid(double[] values, int nrect);
    }
}
