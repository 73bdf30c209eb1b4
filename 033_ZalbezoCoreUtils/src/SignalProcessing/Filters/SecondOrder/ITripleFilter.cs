/*
 * Filters a double array and returns a double array.
 */
namespace Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder
{
    public interface ITripleFilter
    {
        double[] Filter(double[] arr);
    }
}
