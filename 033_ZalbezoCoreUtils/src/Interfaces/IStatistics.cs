/*
 * Statistics over double arrays. Median can skip sorting via alreadySorted, StandardDeviation
 * takes a precomputed mean, and the t-tests return a bool for a given pValue.
 */
namespace Zalbezo.CoreUtils.Interfaces
{
    public interface IStatistics
    {
        double Mean(double[] data);

        double Median(double[] data, bool alreadySorted);

        double StandardDeviation(double[] data, double mean);

        int[] MarkOutliers(double[] data);

        bool PairedTTest(double[] sampleDifferences, double pValue);

        bool IndependentTTest(double[] samples1, double[] samples2, double pValue);
    }
}
