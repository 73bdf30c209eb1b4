using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Engines;
using Nordenix.Common.CascadeProcessing.Settings;
using Xunit;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.LSL;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CascadeProcessing.Settings.Sources;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.XDF;

namespace Program.Tests.Engine
{
    // Block loops hold pool threads while they run, so the pipeline tests run one at a time.
    [Collection("Engine")]
    public class NetworkAndNordenixBlockTests
    {
        [Fact]
        public void PublishedSignalAndMarkersReachTheLabRecorderOverLslAndAreSaved()
        {
            var eegName = "EngineEEG-" + Guid.NewGuid().ToString("N");
            var markerName = "EngineMarkers-" + Guid.NewGuid().ToString("N");
            var diagram = new CascadeDiagram { DiagramName = "LSL record" };
            diagram.BlockSettings.AddRange(new ProcessingBlockSettingsBase[]
            {
                // The recorder comes first, so it stops before the streams it reads go away.
                new LabRecorderBlockSettings { Id = 3, Tag = "Recorder", StreamNames = new List<string> { eegName, markerName }, StreamToPlot = eegName, Save = true },
                new SinusoidalSourceSettings { Id = 0, Tag = "Sine", SamplingRate = 100, Frequency = 1, Amplitude = 3, ChannelCount = 2 },
                new NetworkPublisherBlockSettings { Id = 1, Tag = "Publisher", StreamName = eegName, DataFormat = NetworkPublishDataFormat.Double64 },
                new MarkerPublisherBlockSettings { Id = 2, Tag = "Markers", StreamName = markerName }
            });
            diagram.Connections = new List<CascadeConnection> { new(0, 1) };
            ProcessingBlockSettingsBase.PropagateLabels(diagram.BlockSettings.Skip(1).Take(2).ToList());
            // 021's marker block is not one of 024's design elements, so this program saves no design.
            var dir = EngineKit.TempFolder();
            var services = new Nordenix.CascadeProcessingServices.NordenixProcessingServices(
                new Zalbezo.CascadeProcessing.Contracts.CascadeProcessingCommonSettings { AppName = "Test", SaveDirectoryPath = dir }, null, false);
            var indicator = new Indicator();
            var controller = new ProcessingController(diagram, services, indicator);
            controller.Start();
            try
            {
                // The recorder resolves both streams by name and hands on the plotted one: 2 channels, amplitude 3.
                Assert.True(EngineKit.WaitFor(() => indicator.Data.Count(d => d.BlockId == 3) >= 20, 15000));
                Assert.All(indicator.Data.Where(d => d.BlockId == 3), d => Assert.Equal(2, d.Data.Data.GetLength(0)));
                controller.UpdateBlockSettings(2, MarkerPublisherBlock.SendMarkerPropertyName, new PredefinedMarkerRequest { MarkerName = "Eyes Open" });
                var count = indicator.Data.Count(d => d.BlockId == 3);
                Assert.True(EngineKit.WaitFor(() => indicator.Data.Count(d => d.BlockId == 3) >= count + 50, 15000));
            }
            finally
            {
                controller.Stop();
            }

            var xdf = new XDFFile<LSLStreamInfo>();
            xdf.Load(Directory.GetFiles(controller.SessionFolderPath, "*.xdf").Single());
            Assert.Equal(new List<string> { "Eyes Open" }, xdf.GetEventsStream().Samples[0]);
            var eeg = xdf.GetDoubleStreamByStreamId(1);
            Assert.Equal(2, eeg.Samples.Length);
            Assert.InRange(eeg.Samples[0].Max(), 2.5, 3.0001);
        }

        [Fact]
        public void LslSourceReportsAStreamWhoseIntegerFormatItCannotRead()
        {
            var name = "EngineInt-" + Guid.NewGuid().ToString("N");
            using var outlet = new liblsl.StreamOutlet(new liblsl.StreamInfo(name, "EEG", 2, 100, liblsl.channel_format_t.cf_int32, name));
            using var source = new LSLEEGDataSource(name);
            var failure = new TaskCompletionSource<Exception>();
            source.ExceptionOccurred += (_, e) => failure.TrySetResult(e.Ex);
            source.StartEEGStream(null);
            Assert.True(failure.Task.Wait(10000), "the unreadable stream was not reported");
            Assert.IsType<NotImplementedException>(failure.Task.Result.InnerException);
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
        public void HeartRateBlockFindsTheBeatsOfTheHeartChannelAndTheirVariability()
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
            Assert.Equal(7, output.GetLength(0));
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
