/*
 * Builds a scalp grid matrix from an array of values and nrect.
 */
namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IMatrixLibrary
    {

        double[,] MakeScalpGrid(double[] vals, int nrect);

    }
}
