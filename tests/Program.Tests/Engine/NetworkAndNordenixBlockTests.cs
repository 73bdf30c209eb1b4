using System;
using System.Collections.Generic;
using System.Linq;
using Nordenix.Common.CascadeProcessing.Engines;
using Nordenix.Common.CascadeProcessing.Settings;
using Xunit;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CascadeProcessing.Settings.Sources;

namespace Program.Tests.Engine
{
    // Block loops hold pool threads while they run, so the pipeline tests run one at a time.
    [Collection("Engine")]
    public class NetworkAndNordenixBlockTests
    {
        [Fact]
        public void PublisherBlockStreamsOverLslToTheLabRecorderBlock()
        {
            var streamName = "EngineTest-" + Guid.NewGuid().ToString("N");
            var diagram = new CascadeDiagram { DiagramName = "LSL loop" };
            diagram.BlockSettings.AddRange(new ProcessingBlockSettingsBase[]
            {
                // The recorder comes first, so it stops before the stream it reads goes away.
                new LabRecorderBlockSettings { Id = 2, Tag = "Recorder", StreamNames = new List<string> { streamName }, StreamToPlot = streamName },
                new SinusoidalSourceSettings { Id = 0, Tag = "Sine", SamplingRate = 100, Frequency = 1, Amplitude = 3, ChannelCount = 2 },
                new NetworkPublisherBlockSettings { Id = 1, Tag = "Publisher", StreamName = streamName, DataFormat = NetworkPublishDataFormat.Double64 }
            });
            diagram.Connections = new List<CascadeConnection> { new(0, 1) };
            ProcessingBlockSettingsBase.PropagateLabels(diagram.BlockSettings.Skip(1).ToList());
            Assert.True(diagram.CheckIntegrityBeforeRun(out var msg), msg);

            var indicator = new Indicator();
            var controller = new ProcessingController(diagram, EngineKit.Services(), indicator);
            controller.Start();
            try
            {
                // The recorder resolves the published stream by name and hands on its samples: 2 channels, amplitude 3.
                Assert.True(EngineKit.WaitFor(() => indicator.Data.Count(d => d.BlockId == 2) >= 30, 15000));
                var received = indicator.Data.Where(d => d.BlockId == 2).Select(d => d.Data.Data).ToList();
                Assert.All(received, data => Assert.Equal(2, data.GetLength(0)));
                var samples = received.SelectMany(d => d.Cast<double>()).ToList();
                Assert.InRange(samples.Max(), 2.5, 3.0001);
                Assert.InRange(samples.Min(), -3.0001, -2.5);
            }
            finally
            {
                controller.Stop();
            }
        }

        [Fact]
        public void MontageBlockTakesEachChannelAgainstTheAverageOfTheOthers()
        {
            // Q21 input: 19 EEG rows then the heart row. Column 0: Fp1 at 24 and the rest at 5; column 1: row i at i.
            var input = new double[20, 2];
            for (var r = 0; r < 20; r++)
            {
                input[r, 0] = r == 0 ? 24 : 5;
                input[r, 1] = r;
            }
            var settings = new EEG1020MontageConverterBlockSettings(EngineKit.Services());
            settings.SetDefaults();
            settings.OutputMontageSetting.MontageType = MontageType.AverageReference;

            var output = EngineKit.RunBlock(settings, 256, input);

            Assert.Equal(20, output.GetLength(0));
            Assert.Equal(19, output[0, 0], 9);
            for (var r = 0; r < 19; r++)
            {
                if (r > 0) Assert.Equal(5 - 109.0 / 18, output[r, 0], 9);
                Assert.Equal(r - (171.0 - r) / 18, output[r, 1], 9);
            }
            Assert.Equal(new[] { 5.0, 19.0 }, new[] { output[19, 0], output[19, 1] });
        }

        [Fact]
        public void HeartRateBlockFindsTheBeatsOfTheHeartChannel()
        {
            // 12 s at 256 Hz; channel 1 beats every 192 samples (80 bpm), each beat falling over 4 samples.
            var data = new double[2, 12 * 256];
            for (var i = 0; i < data.GetLength(1); i++)
                data[1, i] = (i % 192) switch { < 4 => 100, < 8 => 100 - 25 * (i % 192 - 3), _ => 0 };

            var output = EngineKit.RunBlock(new HeartRateCalculatorSettings { HeartChannelNo = 1 }, 256, data);

            Assert.NotNull(output);
            Assert.Equal(7, output.GetLength(0));
            for (var i = 0; i < output.GetLength(1); i++)
                Assert.InRange(output[1, i], 79, 81);
        }

        [Fact]
        public void HeartRateBlockGivesTheBeatToBeatVariability()
        {
            // 20 s at 256 Hz; beats come 180 then 204 samples apart (703.125 and 796.875 ms), so every successive
            // difference is 93.75 ms (RMSSD) and the intervals spread about 46.9 ms around their mean (SDNN).
            var data = new double[2, 20 * 256];
            for (var i = 0; i < data.GetLength(1); i++)
            {
                var sinceBeat = i % 384 < 180 ? i % 384 : i % 384 - 180;
                data[1, i] = sinceBeat switch { < 4 => 100, < 8 => 100 - 25 * (sinceBeat - 3), _ => 0 };
            }

            var output = EngineKit.RunBlock(new HeartRateCalculatorSettings { HeartChannelNo = 1 }, 256, data);

            Assert.NotNull(output);
            Assert.Equal(93.75, output[6, 1], 6);
            Assert.InRange(output[6, 2], 46.875, 50);
            for (var i = 0; i < output.GetLength(1); i++)
                Assert.InRange(output[1, i], 75, 86);
        }

        [Fact]
        public void HeartSpectrumBlockPutsAHeartRateSwingOf4sInTheHighFrequencyBand()
        {
            // 60 s of heart rate at the calculator's output rate (one value every 0.3 s) swinging at 0.25 Hz.
            var heartRate = new double[2, 200];
            for (var i = 0; i < 200; i++)
                heartRate[1, i] = 75 + 5 * Math.Sin(2 * Math.PI * 0.25 * i * 0.3);

            var output = EngineKit.RunBlock(new HeartSpectrumMetricsSettings(), 1 / 0.3, heartRate);

            // Row 0 is the frequency axis (0.3 s and 256 bins: 1/76.8 Hz apart), row 1 the power and row 2
            // the ULF, VLF and LF peaks, then the ULF, VLF, LF and HF percentage powers.
            Assert.Equal(1 / 76.8, output[0, 1], 9);
            var peakBin = Enumerable.Range(0, output.GetLength(1)).OrderByDescending(bin => output[1, bin]).First();
            Assert.InRange(output[0, peakBin], 0.24, 0.26);
            Assert.InRange(output[2, 6], 90, 100);
            Assert.InRange(output[2, 3] + output[2, 4] + output[2, 5] + output[2, 6], 99.999, 100.001);
        }

        [Fact]
        public void SpectrumViewShowsThePowerRowsOnAHertzAxis()
        {
            var indicator = new Indicator();
            var diagram = PipelineTests.Chain("Spectrum view",
                new SinusoidalSourceSettings { SamplingRate = 256, Frequency = 16, Amplitude = 1, ChannelCount = 2 },
                new SpectrumBlockSettings { Scaling = 1, FFTLengthMs = 1000, FFTOverlapMs = 500 },
                new SpectrumViewBlockSettings());
            var controller = new ProcessingController(diagram, EngineKit.Services(), indicator);
            controller.Start();
            try
            {
                Assert.True(EngineKit.WaitFor(() => indicator.Data.Count(d => d.BlockId == 2) >= 3, 15000));
                var axis = (SpectrumViewBlockMetaData)indicator.MetaData.First(m => m.MetaData.MetaData is SpectrumViewBlockMetaData).MetaData.MetaData;
                Assert.Equal(1.0, axis.DeltaX);
                Assert.Equal("Hz", axis.XUnit);

                var power = indicator.Data.Last(d => d.BlockId == 2).Data.Data;
                Assert.Equal(2, power.GetLength(0));
                Assert.Equal(16, Enumerable.Range(0, power.GetLength(1)).OrderByDescending(bin => power[0, bin]).First());
            }
            finally
            {
                controller.Stop();
            }
        }
    }
}
