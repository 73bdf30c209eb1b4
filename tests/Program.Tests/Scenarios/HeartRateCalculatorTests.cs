/*
 * Checks heart-rate statistics on a synthetic channel of identical sharp peaks. The channel is
 * wrapped in a HeartDataModel, filtered through a SimpleFilterIIR and passed to
 * HeartRateCalculator.Calculate. The test then checks that its statistics rows and spectrum show a
 * constant rate and no variability.
 */
using System;
using System.Linq;
using MelroTor.Scenarios.Document;
using MelroTor.Scenarios.Document.Calculators;
using Xunit;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Program.Tests.Scenarios
{
    public class HeartRateCalculatorTests
    {
        [Fact]
        public void RegularBeatsGiveTheirRateSteadyVariabilityAndASpectrum()
        {
            // Two minutes at 250 Hz with a sharp beat every 200 samples: 75 beats per minute.
            const int fs = 250;
            var data = new double[fs * 120];
            // Peaks sit at samples 100, 300, ..., 29900, so there are 150 of them; the bound peak
            // + 3 keeps each seven-sample triangle (250, 500, 750, 1000, 750, 500, 250) inside the
            // array.
            for (var peak = 100; peak + 3 < data.Length; peak += 200)
                for (var k = -3; k <= 3; k++)
                    data[peak + k] = 1000 * (1 - Math.Abs(k) / 4.0);
            var calculator = new HeartRateCalculator(new HeartDataModel { HRChannelData = data, SamplingRate = fs });
            var filter = new SimpleFilterIIR(new FilterPackIIRSettings(NotchType.None, true, 5, 40, false, 2), fs);

            var (statistics, spectrum) = calculator.Calculate(0, null, filter, null);

            Assert.Equal(7, statistics.GetLength(0));
            // Row 1 holds one rate per column, and each must be 60 * 250 / 200 = 75 beats per
            // minute within 0.5.
            var heartRate = Enumerable.Range(0, statistics.GetLength(1)).Select(i => statistics[1, i]).ToArray();
            Assert.True(heartRate.Length >= 10);
            Assert.All(heartRate, rate => Assert.Equal(75, rate, 0.5));
            // Row 6 must open with an exact zero followed by two values that round to zero at one
            // decimal.
            Assert.Equal(0, statistics[6, 0]);
            Assert.Equal(0, statistics[6, 1], 1);
            Assert.Equal(0, statistics[6, 2], 1);
            // A steady rate has no variability: the spectrum of the rate about its mean is flat zero.
            Assert.Equal(3, spectrum.GetLength(0));
            Assert.All(Enumerable.Range(0, spectrum.GetLength(1)).Select(i => spectrum[1, i]), power => Assert.Equal(0, power, 3));
        }
    }
}
