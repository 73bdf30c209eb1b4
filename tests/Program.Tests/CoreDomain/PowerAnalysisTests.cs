using System;
using System.Linq;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.HeadMap;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.CoreUtils.ZScoreProcessing;
using Xunit;

namespace Program.Tests.CoreDomain
{
    public class PowerAnalysisTests
    {
        private const int Rate = 256;
        private const int O1 = 8; // in the CapA order of the 19 channels

        /// <summary>8 s of the 19 CapA channels: a 10 Hz sine of 20 uV, O1 a 6 Hz sine of 5 uV; analysed as the EEG program does.</summary>
        private static PowerAnalysis Analysed()
        {
            var data = Enumerable.Range(0, 19).Select(c => Enumerable.Range(0, Rate * 8)
                .Select(i => (c == O1 ? 5.0 : 20.0) * Math.Sin(2 * Math.PI * (c == O1 ? 6 : 10) * i / Rate)).ToArray()).ToList();
            var analysis = new PowerAnalysis();
            analysis.SetDataAndRunSpectrumAnalysis(new SetDataOptions
            {
                EEGData = data, SamplingRate = Rate, EpochLength = 2, OverLapPercent = 75, ChannelView = ChannelViewType.ViewA
            });
            return analysis;
        }

        [Fact]
        public void PowerAnalysisOfKnownSinesPutsTheirPowerInTheirBands()
        {
            var analysis = Analysed();
            // Hanning: the peak bin holds A^2/4, its two neighbours a quarter of that each (df = 0.5 Hz).
            Assert.Equal(100, analysis.AbsolutePower1Hz[9][0], 0);
            Assert.Equal(6.25, analysis.AbsolutePower1Hz[5][O1], 1);
            Assert.Equal(150, analysis.AbsolutePower[2][0], 0); // Alpha 8-12 Hz
            Assert.Equal(125, analysis.AbsolutePower[4][0], 0); // Alpha2 10-12 Hz: the peak and the bin above
            Assert.Equal(9.375, analysis.AbsolutePower[1][O1], 1); // Theta
            Assert.Equal(100, analysis.RelativePower[1][O1], 3);
            Assert.Equal(10, analysis.GetPeakFrequencies()[0][2]);
            Assert.Equal(6, analysis.GetPeakFrequencies()[O1][1]);

            var maps = analysis.GetMultiHeadMapData(HeadMapType.AbsolutePowerBand);
            Assert.Equal(PowerAnalysis.GetTabularBandLabels(HeadMapType.AbsolutePowerBand), maps.Select(m => m.Title));
            Assert.Same(analysis.AbsolutePower[2], maps[2].ChannelData);
            Assert.Equal((100, 100), (maps[2].GridData.GetLength(0), maps[2].GridData.GetLength(1)));
            var all = analysis.AbsolutePower.Take(11).SelectMany(b => b).ToArray();
            var sd = MathNet.Numerics.Statistics.Statistics.StandardDeviation(all);
            Assert.Equal(all.Average() - sd, maps.Min, 6);
            Assert.Equal(all.Average() + sd, maps.Max, 6);

            var hz = analysis.GetHeadMapOnlyChannelData(HeadMapType.AbsolutePowerHz0112);
            Assert.Equal(Enumerable.Range(1, 12).Select(f => "F" + f), hz.Select(m => m.Title));
            Assert.All(hz, m => Assert.Null(m.GridData));
        }

        [Fact]
        public void ResultsAreRefusedBeforeTheAnalysisRuns()
        {
            var analysis = new PowerAnalysis();
            Assert.Equal("Power Analysis has not been conducted yet.", Assert.Throws<Exception>(() => analysis.GetSpectrum()).Message);
            Assert.Throws<Exception>(() => analysis.GetMultiHeadMapData(HeadMapType.RelativePower));
        }

        private static HeadMapZScoreCalculationSpecification Spec(PowerAnalysis analysis, QEEGType type, int age = 30) => new()
        {
            Condition = ZScoreCondition.EyesClosed, Montage = MontageType.LinkedEars, QeegType = type, AgeAtRecording = age,
            Data = type == QEEGType.RelativePower ? analysis.RelativePower : analysis.AbsolutePower, Data1Hz = analysis.AbsolutePower1Hz
        };

        [Fact]
        public void ZScoresOfTheAnalysisAgainstThePlaceholderNorms()
        {
            // The shipped norms are placeholders (mean 0, sd 1): a power z-score is the power in dB, a relative one the percentage.
            var analysis = Analysed();
            var wide = new NordenixZScoreCalculator2(new ZScoreCalculationSettingsBase { ZScoreRange = 1000 });
            var power = wide.GetZScoreMultiHeadMapData(Spec(analysis, QEEGType.Power));
            Assert.Equal(11, power.Count);
            for (var band = 0; band < 11; band++)
                for (var c = 0; c < 19; c++)
                    Assert.Equal(10 * Math.Log10(analysis.AbsolutePower[band][c]), power[band].ChannelData[c], 9);
            var hz = wide.GetZScoreMultiHeadMapData(Spec(analysis, QEEGType.Power1Hz));
            Assert.Equal("F10", hz[9].Title);
            Assert.Equal(20, hz[9].ChannelData[0], 1); // 100 uV^2 at 10 Hz
            Assert.Equal(100, wide.GetZScoreMultiHeadMapData(Spec(analysis, QEEGType.RelativePower))[1].ChannelData[O1], 3);

            // The gender-aware norms, and the clamp to the configured range.
            var clamped = new NordenixZScoreCalculator2(new ZScoreCalculationSettingsBase { ZScoreRange = 3, UseNFGenderAwareFitStats = true });
            var alpha = clamped.GetZScoreMultiHeadMapData(Spec(analysis, QEEGType.Power))[2].ChannelData;
            Assert.Equal(3, alpha[0]);
            Assert.Equal(-3, alpha[O1]);
        }

        [Fact]
        public void OutlyingChannelZScoreIsReplacedByItsNeighbours()
        {
            // Relative power z-scores equal the data under the placeholder norms; Cz (17) stands out in every band.
            var data = Enumerable.Range(0, 11).Select(_ => Enumerable.Range(0, 19).Select(c => c == 17 ? 2.9 : 0.01 * c).ToArray()).ToArray();
            var spec = new HeadMapZScoreCalculationSpecification
            {
                Condition = ZScoreCondition.EyesOpen, Montage = MontageType.AverageReference, QeegType = QEEGType.RelativePower, AgeAtRecording = 40, Data = data
            };
            var corrected = new NordenixZScoreCalculator2(new ZScoreCalculationSettingsBase { ZScoreRange = 3, CorrectionMethod = ZScoreCorrectionMethod.AllData })
                .GetZScoreMultiHeadMapData(spec)[0].ChannelData;
            Assert.Equal((0.16 + 0.04 + 0.05 + 0.18) / 4, corrected[17], 9); // Fz, C3, C4, Pz
            Assert.Equal(0.08, corrected[8], 9);
        }

        [Fact]
        public void ZScoresNeedAnAgeWithinTheNorms()
        {
            var analysis = Analysed();
            var calculator = new NordenixZScoreCalculator2(new ZScoreCalculationSettingsBase { ZScoreRange = 3 });
            Assert.Equal("Age at recording is less than 7", Assert.Throws<Exception>(() => calculator.GetZScoreMultiHeadMapData(Spec(analysis, QEEGType.Power, 6))).Message);
            var old = Spec(analysis, QEEGType.Power, 95);
            calculator.GetZScoreMultiHeadMapData(old);
            Assert.Equal(80, old.AgeAtRecording); // capped to the oldest norm
        }

        [Fact]
        public void HeadMapGridPassesThroughTheElectrodeValues()
        {
            var values = Enumerable.Range(0, 19).Select(i => (double)i).ToArray();
            var grid = new NFHeadMapGenerator(ChannelViewType.ViewA).GenerateHeadMapValues(values);
            Assert.Equal((100, 100), (grid.GetLength(0), grid.GetLength(1)));
            // The grid spans 0..95 in 100 steps, rows along y; each electrode's nearest node holds about its own value.
            var locations = NFHeadMapGenerator.GetNFHeadMapChannelLocations(ChannelViewType.ViewA, true);
            for (var e = 0; e < 19; e++)
            {
                var row = (int)Math.Round(locations[e].Y * 99 / 95);
                var column = (int)Math.Round(locations[e].X * 99 / 95);
                Assert.InRange(grid[row, column], e - 0.5, e + 0.5);
            }
            Assert.Empty(NFHeadMapGenerator.GetNFHeadMapChannelLocations(ChannelViewType.ViewA, false));
        }

        [Fact]
        public void PlaceholderHeadMapIsEmptyOnlyForTheRawView()
        {
            // The raw view has no electrode layout; the A and B view gets its 37-channel placeholder grid.
            Assert.Empty(NFHeadMapGenerator.GetDummyGridData(ChannelViewType.ViewRaw));
            Assert.Equal(100, NFHeadMapGenerator.GetDummyGridData(ChannelViewType.ViewAAndB).GetLength(0));
        }
    }
}
