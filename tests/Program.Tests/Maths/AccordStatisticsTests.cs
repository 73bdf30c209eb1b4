using System;
using Xunit;
using Zalbezo.Common.Statistic;

namespace Program.Tests.Maths
{
    public class AccordStatisticsTests
    {
        private readonly AccordStatistics _statistics = new AccordStatistics();

        [Fact]
        public void MeanMedianAndSampleDeviation()
        {
            // Squared deviations from 5 sum to 32, over n - 1 = 7.
            var data = new double[] { 9, 2, 4, 4, 7, 4, 5, 5 };
            Assert.Equal(5, _statistics.Mean(data), 12);
            Assert.Equal(4.5, _statistics.Median(data), 12);
            // alreadySorted is trusted: the middle pair of the given order, 4 and 7.
            Assert.Equal(5.5, _statistics.Median(data, true), 12);
            Assert.Equal(Math.Sqrt(32.0 / 7), _statistics.StandardDeviation(data, 5), 12);
        }

        [Fact]
        public void MarkOutliersRemovesFarValueUntilWithinIqr()
        {
            // {1,2,3,4,100}: mean 22, 100 is 78 away; Q1 = 1.5, Q3 = (4+100)/2 = 52, 1.5 IQR = 75.75 < 78.
            // Then {1,2,3,4}: 1.5 away, 1.5 IQR = 1.5 * (3.5 - 1.5) = 3, so the search stops.
            Assert.Equal(new[] { 2 }, _statistics.MarkOutliers(new double[] { 3, 1, 100, 2, 4 }));
        }

        [Fact]
        public void PairedTTestIsTwoTailedOnNminus1Freedom()
        {
            // Differences 1..5: t = 3 / (sqrt(2.5) / sqrt(5)) = sqrt(18), 4 degrees of freedom:
            // p = 2 (1 - F(sqrt 18)) = 0.01324 with F for 4 degrees from its closed form.
            var differences = new double[] { 1, 2, 3, 4, 5 };
            Assert.True(_statistics.PairedTTest(differences, 0.0133));
            Assert.False(_statistics.PairedTTest(differences, 0.0132));
        }

        [Fact]
        public void IndependentTTestPoolsVariance()
        {
            // Means 2 and 5, pooled variance 1: t = -3 / sqrt(2/3), t^2 = 13.5, 4 degrees: p = 0.02131.
            var a = new double[] { 1, 2, 3 };
            var b = new double[] { 4, 5, 6 };
            Assert.True(_statistics.IndependentTTest(a, b, 0.0214));
            Assert.False(_statistics.IndependentTTest(a, b, 0.0213));
        }
    }
}
