using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MelroTor.Scenarios.Document.Calculators;
using Program.Tests.Engine;
using Xunit;
using Zalbezo.Common.Inverse.SourceModel.Loreta2394Model;
using Zalbezo.Common.Services.DSP;

namespace Program.Tests.Scenarios
{
    public class CalculatorTests
    {
        private const int Alpha = 2, Beta = 5;

        [Fact]
        public void PowerAnalysisFindsTheBandOfEachHalfAndKeepsWholeAndSelectionApart()
        {
            // Channel c: 15 s of 9 Hz, then 15 s of 20 Hz, both of (c + 1) µV.
            var adapter = DocumentKit.Open(DocumentKit.WriteNfe(EngineKit.TempFolder(), 30,
                c => DocumentKit.Sine(9, c + 1, 15).Concat(DocumentKit.Sine(20, c + 1, 15)).ToArray()));
            adapter.SetSeazonedData(DocumentKit.LinkedEarsViewA());
            var calculator = new PowerAnalysisCalculator(adapter);
            var progress = new List<int>();
            calculator.OnProgressEvent += (_, e) => progress.Add((int)e.Percent);

            calculator.Calculate(null, new ADSPService(), new CancellationTokenSource());

            Assert.True(calculator.IsLatestAnalysisSpectrumComputed());
            Assert.Equal(100, progress.Last());
            var whole = calculator.GetAbsolutePower();
            Assert.Equal(19, whole[Alpha].Length);
            // Both halves carry the same energy, and power grows with the square of the amplitude.
            Assert.Equal(1, whole[Beta][4] / whole[Alpha][4], 1);
            Assert.Equal(19 * 19, whole[Alpha][18] / whole[Alpha][0], 0);

            var secondHalf = new FreeSelectionInformation { FromIndex = 15 * 256, ToIndex = 30 * 256 - 1 };
            calculator.Calculate(secondHalf, new ADSPService(), new CancellationTokenSource());

            var spectrum = calculator.GetSpectrum();
            Assert.Equal(19, spectrum.Powers.Count);
            var power = spectrum.Powers[4].ToList();
            Assert.Equal(20, spectrum.FreqAxis[power.IndexOf(power.Max())], 0);
            Assert.True(calculator.GetRelativePower()[Beta][4] > 0.95);
            Assert.True(calculator.GetAbsolutePower()[Alpha][4] < whole[Alpha][4] / 100);
            // The norm spectra follow the same selection.
            var zScorePower = calculator.GetAbsolutePowerForZScores();
            Assert.True(zScorePower[Beta][4] > 100 * zScorePower[Alpha][4]);

            // The whole recording is then taken from the cache: progress jumps to 100 at once.
            progress.Clear();
            calculator.Calculate(null, new ADSPService(), new CancellationTokenSource());
            Assert.Equal(new[] { 100 }, progress);
            Assert.Equal(whole[Alpha], calculator.GetAbsolutePower()[Alpha]);

            // A cancelled request computes nothing, and an empty selection is refused.
            var fresh = new PowerAnalysisCalculator(adapter);
            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();
            fresh.Calculate(null, new ADSPService(), cancelled);
            Assert.False(fresh.IsLatestAnalysisSpectrumComputed());
            Assert.Throws<Exception>(() => fresh.Calculate(new FreeSelectionInformation { FromIndex = 0, ToIndex = 0 }, new ADSPService(), new CancellationTokenSource()));
        }

        [Fact]
        public void BrainDataFollowsTheSignalEnvelopeAndSumsTheSelectedArea()
        {
            // Every channel carries the same 10 Hz sine, 70 s long: longer than one source window.
            var adapter = DocumentKit.Open(DocumentKit.WriteNfe(EngineKit.TempFolder(), 70, c => DocumentKit.Sine(10, 10, 70)));
            adapter.SetSeazonedData(DocumentKit.LinkedEarsViewA());
            var model = adapter.GetViewASurfaceDataModel();
            Assert.Equal(19, model.ViewASeazonedData.Count);
            var calculator = new BrainDataCalculator(model, 0, new ADSPService());

            var voxels = calculator.Calculate(0, 255);
            var loreta = new Loreta2394Calculator();
            Assert.Equal(loreta.NVoxel, voxels.GetLength(0));
            Assert.Equal(256, voxels.GetLength(1));
            // A linear inverse of one scalp pattern: each voxel's magnitude is the rectified sine times a constant.
            for (var v = 0; v < voxels.GetLength(0); v++)
            {
                var scale = voxels[v, 6] / Math.Abs(Math.Sin(2 * Math.PI * 10 * 6 / 256));
                foreach (var t in new[] { 0, 3, 13, 40, 200 })
                    Assert.Equal(scale * Math.Abs(Math.Sin(2 * Math.PI * 10 * t / 256)), voxels[v, t], 4);
            }
            // A window longer than the limit keeps the 15360 samples around its middle.
            Assert.Equal(15361, calculator.Calculate(0, null).GetLength(1));
            // An inverted range collapses to its start sample.
            Assert.Equal(1, calculator.Calculate(300, 100).GetLength(1));

            // One sample of the selected area: the sum of the area's voxels' magnitudes, in the first band.
            var area = loreta.Atlases[2].Areas[0].VoxelIndices;
            var level = calculator.CalculateActivityLevel(6, 6);
            Assert.Equal(11, level.Length);
            Assert.Equal(area.Sum(v => voxels[v, 6]), level[0], 6);
            Assert.All(level.Skip(1), value => Assert.Equal(0, value));

            calculator.SetSubLoretaBrodmanArea(-1);
            Assert.Null(calculator.CalculateActivityLevel(6, 6));
        }
    }
}
