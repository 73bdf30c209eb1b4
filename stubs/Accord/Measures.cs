// Stand-in for Accord.NET's Accord.Statistics.Measures: hands on to MathNet.Numerics.Statistics.
using MathNet.Numerics.Statistics;
using MathNetStatistics = MathNet.Numerics.Statistics.Statistics;

namespace Accord.Statistics
{
    public static class Measures
    {
        public static double Mean(this double[] values)
        {
            return ArrayStatistics.Mean(values);
        }

        /// <summary>
        /// The middle value, or the mean of the two middle values for an even count.
        /// </summary>
        public static double Median(this double[] values, bool alreadySorted = false)
        {
            return alreadySorted ? SortedArrayStatistics.Median(values) : MathNetStatistics.Median(values);
        }

        public static double StandardDeviation(this double[] values, bool unbiased = true)
        {
            return unbiased ? ArrayStatistics.StandardDeviation(values) : ArrayStatistics.PopulationStandardDeviation(values);
        }

        /// <summary>
        /// Deviations are taken from the given mean; unbiased divides by n - 1, else by n.
        /// </summary>
        public static double StandardDeviation(this double[] values, double mean, bool unbiased = true)
        {
            double sum = 0;
            foreach (var x in values)
                sum += (x - mean) * (x - mean);
            return System.Math.Sqrt(sum / (unbiased ? values.Length - 1 : values.Length));
        }

        /// <summary>
        /// Excess kurtosis: the sample estimate G2 when unbiased, else the population g2 = m4 / m2^2 - 3.
        /// </summary>
        public static double Kurtosis(this double[] values, bool unbiased = true)
        {
            return unbiased ? MathNetStatistics.Kurtosis(values) : MathNetStatistics.PopulationKurtosis(values);
        }

        /// <summary>
        /// The sample estimate G1 when unbiased, else the population g1 = m3 / m2^1.5.
        /// </summary>
        public static double Skewness(this double[] values, bool unbiased = true)
        {
            return unbiased ? MathNetStatistics.Skewness(values) : MathNetStatistics.PopulationSkewness(values);
        }
    }
}
