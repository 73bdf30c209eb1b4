/*
 * Fits a polynomial of the given order to x and y, returning doubles.
 */
namespace Zalbezo.CoreUtils.Interfaces
{
    public interface IFit
    {
        double[] FitPolynomial(double[] x, double[] y, int order);
    }
}
