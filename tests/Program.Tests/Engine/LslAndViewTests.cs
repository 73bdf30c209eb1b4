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
    public class LslAndViewTests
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
