// Stand-in for Accord.NET's t-tests (Accord.Statistics.Testing) and Student's t distribution
// (Accord.Statistics.Distributions.Univariate): two-tailed tests of a zero mean or a zero difference; the
// distribution hands on to MathNet.Numerics.
using MathNet.Numerics.Distributions;
using MathNet.Numerics.Statistics;
using Accord.Statistics.Distributions.Univariate;

namespace Accord.Statistics.Distributions.Univariate
{
    public class TDistribution
    {
        private readonly StudentT _t;

        public TDistribution(double degreesOfFreedom)
        {
            _t = new StudentT(0, 1, degreesOfFreedom);
        }

        public double DistributionFunction(double x)
        {
            return _t.CumulativeDistribution(x);
        }
    }
}

namespace Accord.Statistics.Testing
{
    /// <summary>
    /// One-sample t-test of the hypothesis that the mean is 0, against a mean different from 0.
    /// </summary>
    public class TTest
    {
        public TTest(double[] sample)
        {
            int n = sample.Length;
            double t = ArrayStatistics.Mean(sample) / (ArrayStatistics.StandardDeviation(sample) / System.Math.Sqrt(n));
            PValue = TwoTailed(t, n - 1);
        }

        public double PValue { get; }

        internal static double TwoTailed(double t, double degreesOfFreedom)
        {
            return 2 * new TDistribution(degreesOfFreedom).DistributionFunction(-System.Math.Abs(t));
        }
    }

    /// <summary>
    /// Student's two-sample t-test with pooled variance, of the hypothesis that both means are equal.
    /// </summary>
    public class TwoSampleTTest
    {
        public TwoSampleTTest(double[] sample1, double[] sample2)
        {
            int n1 = sample1.Length, n2 = sample2.Length;
            double pooled = ((n1 - 1) * ArrayStatistics.Variance(sample1) + (n2 - 1) * ArrayStatistics.Variance(sample2)) / (n1 + n2 - 2);
            double t = (ArrayStatistics.Mean(sample1) - ArrayStatistics.Mean(sample2)) / System.Math.Sqrt(pooled * (1.0 / n1 + 1.0 / n2));
            PValue = TTest.TwoTailed(t, n1 + n2 - 2);
        }

        public double PValue { get; }
    }
}
