using System;
using System.Collections.Generic;
using Xunit;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.EEG;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.RangedSpectrum;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.SignalProcessing;

namespace Program.Tests.Maths
{
    public class EEGFeaturesTests
    {
        private static EpochEEGFeaturesCalculator Calculator() =>
            new EpochEEGFeaturesCalculator(new ImportedChannelDefinition { SamplingRate = 64 },
                new EpochEEGClassification
                {
                    SamplesPerEpoch = 64, Nfft = 64, WindowType = FFTWindowType.Hamming,
                    BandDefinitions = new List<BandDefinition>
                    {
                        new BandDefinition { FMinHz = 4, FMaxHz = 8, Label = "Theta" },
                        new BandDefinition { FMinHz = 8, FMaxHz = 13, Label = "Alpha" }
                    }
                });

        [Fact]
        public void FeaturesOfA10HzCosine()
        {
            // 64 samples at 64 Hz, Nfft 64: 1 Hz bins. x = 2 cos(2 pi 10 n / 64) times the periodic
            // Hamming window 0.53836 - 0.46164 cos(2 pi n / 64) is 1.07672 cos at bin 10 and -0.46164 cos
            // at bins 9 and 11: the single-sided magnitudes are 0.46164, 1.07672, 0.46164 there, else 0.
            var x = new double[64];
            for (int n = 0; n < 64; n++)
                x[n] = 2 * Math.Cos(2 * Math.PI * 10 * n / 64);
            var calculator = Calculator();

            var f = calculator.CalculateEpochFeatures(x);
            var titles = calculator.GetFeatureTitles();
            Assert.Equal(titles.Count, f.Length);
            double Feature(string title) => f[titles.IndexOf(title)];

            Assert.Equal(2.0, Feature("Average Total Power"), 4);        // bins 4..13
            Assert.Equal(0.0, Feature("Average Theta Power"), 4);        // bins 4..8
            Assert.Equal(2.0, Feature("Average Alpha Power"), 4);        // bins 8..13
            Assert.Equal(1.0, Feature("Relative Alpha Power"), 4);
            Assert.Equal(10, Feature("Peak Frequency"), 4);
            Assert.Equal(10, Feature("Peak Alpha Frequency"), 4);
            Assert.Equal(0.0, Feature("Ratio Theta/Alpha"), 4);
            // Sample SDs from the sum of squares: all 32 bins (mean 1/16), and the six alpha slots
            // 0, 0.46164, 1.07672, 0.46164, 0 and 0 of bins 8..13 (mean 1/3).
            double squares = 2 * 0.46164 * 0.46164 + 1.07672 * 1.07672;
            Assert.Equal(Math.Sqrt((squares - 32 / 256.0) / 31), Feature("Spectral SD"), 4);
            Assert.Equal(Math.Sqrt((squares - 6 / 9.0) / 5), Feature("Spectral SD Alpha"), 4);
            // Sample excess kurtosis G2 = (n-1)/((n-2)(n-3)) ((n+1) g2 + 6), g2 = m4/m2^2 - 3, of the
            // 32 magnitudes: 16.2533.
            Assert.Equal(16.2533, Feature("Spectral Kurtosis"), 3);

            Assert.Equal(2.0, Feature("Absolute Extreme Raw Value"), 5);
            Assert.Equal(0.0, Feature("Raw Mean"), 5);
            Assert.Equal(8 / Math.Tan(Math.PI / 32), Feature("Sum of Absolute Values"), 3);
            Assert.Equal(Math.Sqrt(2), Feature("RMS"), 5);
            Assert.Equal(Math.Sqrt(128.0 / 63), Feature("Raw SD"), 5);
            // Ten whole cycles: g2 = (3A^4/8) / (A^2/2)^2 - 3 = -1.5, so G2 = 63/(62*61) (65 * -1.5 + 6).
            Assert.Equal(63.0 / (62 * 61) * (65 * -1.5 + 6), Feature("Raw Kurtosis"), 4);
            Assert.Equal(0.0, Feature("Skewness"), 4);
        }

        [Fact]
        public void BandPowerHoldsTheBinAtItsUpperEdge()
        {
            // The 10 Hz cosine of FeaturesOfA10HzCosine: 9..11 Hz is bins 9, 10 and 11; 10..10.5 Hz is bin 10 alone.
            var calculator = new EpochEEGFeaturesCalculator(new ImportedChannelDefinition { SamplingRate = 64 },
                new EpochEEGClassification
                {
                    SamplesPerEpoch = 64, Nfft = 64, WindowType = FFTWindowType.Hamming,
                    BandDefinitions = new List<BandDefinition> { new BandDefinition { FMinHz = 9, FMaxHz = 11, Label = "Wide" }, new BandDefinition { FMinHz = 10, FMaxHz = 10.5, Label = "Narrow" } }
                });
            var x = new double[64];
            for (int n = 0; n < 64; n++)
                x[n] = 2 * Math.Cos(2 * Math.PI * 10 * n / 64);

            var f = calculator.CalculateEpochFeatures(x);
            var titles = calculator.GetFeatureTitles();
            Assert.Equal(2.0, f[titles.IndexOf("Average Wide Power")], 4);
            Assert.Equal(1.07672, f[titles.IndexOf("Average Narrow Power")], 4);
        }

        [Fact]
        public void FractalExponentOfARampIsOne()
        {
            // A straight line has curve length (63 / k) at every delay k: log length against log(1/k) has slope 1.
            var ramp = new double[64];
            for (int n = 0; n < 64; n++)
                ramp[n] = n;
            Assert.Equal(1.0, Calculator().FractalExponent(ramp), 6);
        }

        [Fact]
        public void FlatZeroEpochGivesNumbersNotNaN()
        {
            // No spectrum: relative powers and ratios fall back to 0, undefined moments are stored as 0,
            // and 64 equal samples at 64 Hz are one second of flat signal.
            var calculator = Calculator();
            var f = calculator.CalculateEpochFeatures(new double[64]);
            var titles = calculator.GetFeatureTitles();

            Assert.DoesNotContain(f, float.IsNaN);
            Assert.Equal(0f, f[titles.IndexOf("Relative Alpha Power")]);
            Assert.Equal(0f, f[titles.IndexOf("Ratio Alpha/Theta")]);
            Assert.Equal(0f, f[titles.IndexOf("Raw Kurtosis")]);
            Assert.Equal(0f, f[titles.IndexOf("Skewness")]);
            Assert.Equal(1f, f[titles.IndexOf("Longest Flat Signal")]);
        }

        [Fact]
        public void RangedSpectrumUpToTheNyquistFrequencyRunsToTheLastBin()
        {
            // 64 Hz, Nfft 64, one point a bin: bins 0..31 Hz, so no bin reaches 32 Hz and 8..32 Hz is bins 8..31.
            var calculator = new EpochRangedSpectrumCalculator(new ImportedChannelDefinition { SamplingRate = 64 },
                new EpochRangedSpectrumCalculatorSpecification
                {
                    SamplesPerEpoch = 64, Nfft = 64, WindowType = FFTWindowType.Hamming, GroupingCount = 1, FMinHz = 8, FMaxHz = 32
                });
            var x = new double[64];
            for (int n = 0; n < 64; n++)
                x[n] = 2 * Math.Cos(2 * Math.PI * 10 * n / 64);

            var f = calculator.CalculateEpochFeatures(x);
            var titles = calculator.GetFeatureTitles();
            Assert.Equal(24, f.Length);
            Assert.Equal(24, titles.Count);
            Assert.Equal(1.07672, f[2], 4);   // bin 10, as in FeaturesOfA10HzCosine
        }
    }
}
