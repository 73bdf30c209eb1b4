/*
 * Drives EEGRecordingController end to end, first over the simulated Nordenix amplifiers and then
 * over a looped in-memory recording, and checks what it emits: spectra, head maps, voxel values,
 * area activity, heart rates, state changes and the saved XDF file. Event handlers only enqueue
 * into concurrent queues, which the test polls with EngineKit.WaitFor until enough updates or any
 * fault arrive. In the streaming tests the controller is started before the source streams, then
 * disposed before the source is cancelled and disposed, and the assertions run only after that
 * teardown. Two smaller tests cover montage renaming and a device that stops mid-stream, and the
 * last records an extra LSL integer stream through LslStreamRecorder and reads it back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MelroTor.Scenarios.DataProcessing;
using MelroTor.Scenarios.Recording;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.DataProcessing;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.LiveRecording;
using Program.Tests.Engine;
using Zalbezo.CascadeProcessing.Contracts;
using Xunit;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.Services.EEGFileSources;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Inverse.SourceModel.Loreta2394Model;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.Common.Devices.Minozo;
using Zalbezo.Common.Services.DSP;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.XDF;

namespace Program.Tests.Scenarios
{
    public class RecordingTests
    {
        [Fact]
        public void RecordsTheSimulatedAmplifiersThroughEveryProcessorAndStops()
        {
            // As the EEG program does: the simulated connections give two amplifiers, cap A and cap B.
            var devices = new DeviceService(new NordenixGetSimConnections());
            // The refresh comes before the source is selected, so the simulated amplifiers are
            // already known when AnyDeviceAvailable and GetSelectedDataSource are read.
            devices.RefreshNFDevices();
            devices.SetSelectedEEGSource(EEGDeviceSelectionType.Nordenix);
            Assert.True(devices.AnyDeviceAvailable);
            var source = devices.GetSelectedDataSource(false, out var samplingRate);
            var channels = devices.GetChannels();
            // 40 labels across both simulated caps; the saved file is later expected to hold all
            // 40, while the montage output keeps only 19.
            Assert.Equal(40, channels.Count);

            // This exact montage object is later passed to IsCalculatedWith, tying the last
            // spectrum to linked ears, view A and no heart channel.
            var montage = new MontageOptions { MontageType = MontageType.LinkedEars, OutputSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewA, IncludeHR = false } };
            // Save turns on file writing, the Guid makes the LSL stream name unique to this run,
            // and HRChannelIndex 19 points heart rate at the twentieth channel.
            var settings = new EEGRecordingControllerSettings
            {
                SamplingRate = samplingRate,
                ChannelLabels = channels,
                SessionFolder = RecordingSessionFolderHelper.Create(EngineKit.TempFolder(), "MelroTor", "Hello"),
                Save = true,
                SignalStreamName = "MelroTorTest" + Guid.NewGuid().ToString("N"),
                MontageOptions = montage,
                FilteringOptions = new BasicFilteringOptions(NotchType.Notch50Hz, true, 1, 40, true, 3, false),
                PowerMapOptions = PowerMapOptions.GetDefaultOptions(),
                SubLoretaOptions = SubLoretaOptions.GetDefaultOptions(),
                IncludePowerMaps = true,
                IncludeLORETA = true,
                IncludeHeartRate = true,
                HRChannelIndex = 19,
                ChannelMapInfo = NFChannelMapInfo.FromChannelNameList(channels, false)
            };
            var spectra = new ConcurrentQueue<SpectrumUpdateArgs>();
            var maps = new ConcurrentQueue<PowerMapUpdateArgs>();
            var brains = new ConcurrentQueue<BrainUpdateArgs>();
            var areas = new ConcurrentQueue<AreaActivityUpdateArgs>();
            var states = new ConcurrentQueue<LiveRecordingState>();
            var faults = new ConcurrentQueue<Exception>();
            // The same source is handed to the controller here and started separately below; the
            // controller does not start it.
            var controller = new EEGRecordingController(source, settings, new ADSPService());
            controller.SpectrumUpdate += (_, e) => spectra.Enqueue(e);
            controller.PowerMapUpdate += (_, e) => maps.Enqueue(e);
            controller.BrainUpdate += (_, e) => brains.Enqueue(e);
            controller.AreaActivityUpdate += (_, e) => areas.Enqueue(e);
            controller.NewState += (_, e) => states.Enqueue(e.NewState);
            // Collecting faults lets the wait below end early on failure instead of running the
            // full 30 seconds.
            controller.TaskExceptionEvt += (_, e) => faults.Enqueue(e.Ex);
            // Linked-ears output names each channel with an "-LE" suffix.
            Assert.Equal(new[] { "Fp1-LE", "Fp2-LE", "F3-LE" }, controller.ChannelNames.Take(3));

            controller.Start();
            var cancellation = new CancellationTokenSource();
            source.StartEEGStream(cancellation);
            // && binds tighter than ||, so the wait ends once both brain and area updates exist,
            // or as soon as any fault arrives, with a 30000 ms cap.
            var done = EngineKit.WaitFor(() => !brains.IsEmpty && !areas.IsEmpty || !faults.IsEmpty, 30000);
            controller.Dispose();
            cancellation.Cancel();
            source.Dispose();

            // Faults are checked before the wait result so that a failure reports the exception
            // rather than just a timeout.
            Assert.Empty(faults);
            Assert.True(done);
            // Exactly two state changes are expected, Recording and then Done, with Done arriving
            // by the time the controller is disposed.
            Assert.Equal(new[] { LiveRecordingState.Recording, LiveRecordingState.Done }, states);

            // Row j of cap A is a cosine of 20 - j cycles per 250 samples; the Nordenix source is read at 256 Hz.
            var spectrum = spectra.Last();
            // 19 rows: the view A EEG channels, without the heart channel that this montage leaves
            // out.
            Assert.Equal(19, spectrum.Power.GetLength(0));
            Assert.True(spectrum.IsCalculatedWith(montage));
            foreach (var row in new[] { 0, 9, 18 })
            {
                var power = Enumerable.Range(0, spectrum.Power.GetLength(1)).Select(k => spectrum.Power[row, k]).ToList();
                // The bin index of the largest power times the axis spacing gives the peak in Hz.
                var peak = power.IndexOf(power.Max()) * spectrum.Axis.DeltaX;
                // With 256 Hz, row 0 expects 20 × 256 / 250 = 20.48 Hz and row 18 expects 2 × 256
                // / 250 = 2.048 Hz, each within 0.5 Hz.
                Assert.Equal((20 - row) * samplingRate / 250.0, peak, 0.5);
            }
            var headMaps = maps.Last().HeadMaps;
            Assert.NotEmpty(headMaps);
            // Each head map holds one value per output channel.
            Assert.All(headMaps, map => Assert.Equal(19, map.ChannelData.Length));
            // One value per voxel of the shipped source model.
            Assert.Equal(new Loreta2394Calculator().GridLoc.GetLength(0), brains.Last().VoxelValues.GetLength(0));
            Assert.All(areas.Last().BandValues, value => Assert.True(value >= 0));

            // The recording was written to the session folder, and the document reader opens it with every channel.
            Assert.Equal(Path.Combine(settings.SessionFolder, LiveRecordingSettings.DefaultXdfFileName), controller.SavePath);
            var recorded = DocumentKit.Open(controller.SavePath);
            Assert.Equal(40, recorded.GetRawChannelCount());
            // At least 11 × 250 = 2750 samples must have been written.
            Assert.True(recorded.GetTotalNumberOfSamples() >= 11 * 250);
        }

        [Fact]
        public void AMontageSwitchRenamesTheChannelsOnlyWhenTypeOrViewChanges()
        {
            var labels = NordenixChannelLabels.GetDeviceChannelLabels(2).ToList();
            var settings = new EEGRecordingControllerSettings
            {
                SamplingRate = 256,
                ChannelLabels = labels,
                SessionFolder = EngineKit.TempFolder(),
                MontageOptions = new MontageOptions { MontageType = MontageType.LinkedEars, OutputSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewA, IncludeHR = true } },
                FilteringOptions = new BasicFilteringOptions(NotchType.Notch50Hz, true, 1, 40, true, 3, false),
                PowerMapOptions = PowerMapOptions.GetDefaultOptions(),
                SubLoretaOptions = SubLoretaOptions.GetDefaultOptions(),
                ChannelMapInfo = NFChannelMapInfo.FromChannelNameList(labels, false)
            };
            // A single simulated cap-A device; the controller is never started, so only its
            // channel naming is exercised.
            var controller = new EEGRecordingController(new NFEEGSource(new List<INordenixApi> { new Q21SimDevice(NordenixCapConnector.A) }, false), settings, new ADSPService());
            var changes = new List<string[]>();
            controller.ChannelsChanged += (_, e) => changes.Add(e.ChannelNames);

            // IncludeHR is true, so the 19 EEG names are followed by "HR".
            Assert.Equal(20, controller.ChannelNames.Length);
            Assert.Equal("HR", controller.ChannelNames.Last());
            // Passing false leaves the heart channel out.
            Assert.Equal(19, controller.GetChannelNames(false).Length);

            // Same type and view: nothing is rebuilt, whatever else differs.
            controller.UpdateMontage(new MontageOptions { MontageType = MontageType.LinkedEars, OutputSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewA, IncludeHR = false } }, true, false);
            // Only IncludeHR differed, so no ChannelsChanged event was raised.
            Assert.Empty(changes);
            controller.UpdateMontage(new MontageOptions { MontageType = MontageType.LinkedEars, OutputSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewB, IncludeHR = false } }, true, false);
            // Switching to view B raises exactly one rename.
            var names = Assert.Single(changes);
            Assert.Equal(18, names.Length);
            Assert.Equal("AF3-LE", names[0]);
            // The event hands out the very array the controller now exposes.
            Assert.Same(names, controller.ChannelNames);
            controller.Dispose();
        }

        [Fact]
        public void AnAmplifierThatStopsAnsweringIsReportedAsARecordingFault()
        {
            var labels = NordenixChannelLabels.GetDeviceChannelLabels(1).ToList();
            var settings = new EEGRecordingControllerSettings
            {
                SamplingRate = 256,
                ChannelLabels = labels,
                SessionFolder = EngineKit.TempFolder(),
                MontageOptions = new MontageOptions { MontageType = MontageType.LinkedEars, OutputSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewA, IncludeHR = false } },
                FilteringOptions = new BasicFilteringOptions(NotchType.Notch50Hz, true, 1, 40, true, 3, false),
                PowerMapOptions = PowerMapOptions.GetDefaultOptions(),
                SubLoretaOptions = SubLoretaOptions.GetDefaultOptions(),
                ChannelMapInfo = NFChannelMapInfo.FromChannelNameList(labels, false)
            };
            // The device is kept in its own variable so the test can abort it while the source
            // reads from it.
            var device = new Q21SimDevice(NordenixCapConnector.A);
            var source = new NFEEGSource(new List<INordenixApi> { device }, false);
            var controller = new EEGRecordingController(source, settings, new ADSPService());
            var faults = new ConcurrentQueue<Exception>();
            controller.TaskExceptionEvt += (_, e) => faults.Enqueue(e.Ex);
            // No cancellation source and no controller Start: the fault still reaches
            // TaskExceptionEvt.
            source.StartEEGStream(null);
            // The device stops mid-stream, so the stream's next read fails.
            device.AbortReceivingEEG();
            Assert.True(EngineKit.WaitFor(() => !faults.IsEmpty, 5000), "the failed read was not reported");
            // Exactly one fault is reported, and it wraps the device's own error as its inner
            // exception.
            Assert.Equal("EEG not started.", Assert.Single(faults).InnerException.Message);
            controller.Dispose();
            source.Dispose();
        }

        [Fact]
        public void PlaysARecordingBackAndGivesTheHeartRateOfItsHeartChannel()
        {
            // 19 flat EEG channels and a heart channel with a sharp beat every 200 samples at 250 Hz: 75 beats per minute.
            const int fs = 250;
            // 30 seconds at 250 Hz is 7500 samples.
            var heart = new double[fs * 30];
            // Beats sit at samples 100, 300, 500 and so on; the loop stops before a pulse would
            // run past the end. 200 samples at 250 Hz is 0.8 s, which is 75 beats per minute.
            for (var peak = 100; peak + 3 < heart.Length; peak += 200)
                for (var k = -3; k <= 3; k++)
                    heart[peak + k] = 1000 * (1 - Math.Abs(k) / 4.0);
            var labels = NordenixChannelLabels.GetChannelLabels(NordenixCapConnector.A);
            // 19 zero channels, then the heart trace appended as index 19, matching
            // HRChannelIndex.
            var data = Enumerable.Range(0, 19).Select(_ => new double[heart.Length]).Append(heart).ToList();
            // Loop keeps the player producing data after the 30 seconds of samples are used up,
            // while the wait below can last up to 20 s.
            var source = new CommonSampleRateRecordingPlayer(new RecordingChunk(data, labels, fs), new RecordingPlayerSettings { PlayBackSpeed = 8, Loop = true });
            var settings = new EEGRecordingControllerSettings
            {
                SamplingRate = fs,
                ChannelLabels = labels,
                SessionFolder = EngineKit.TempFolder(),
                SignalStreamName = "MelroTorTest" + Guid.NewGuid().ToString("N"),
                MontageOptions = new MontageOptions { MontageType = MontageType.LinkedEars, OutputSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewA, IncludeHR = false } },
                FilteringOptions = new BasicFilteringOptions(NotchType.Notch50Hz, true, 1, 40, true, 3, false),
                PowerMapOptions = PowerMapOptions.GetDefaultOptions(),
                SubLoretaOptions = SubLoretaOptions.GetDefaultOptions(),
                IncludeHeartRate = true,
                HRChannelIndex = 19,
                ChannelMapInfo = NFChannelMapInfo.FromChannelNameList(labels.ToList(), false)
            };
            var hearts = new ConcurrentQueue<HeartRateUpdateArgs>();
            var controller = new EEGRecordingController(source, settings, new ADSPService());
            controller.HeartRateUpdate += (_, e) => hearts.Enqueue(e);

            controller.Start();
            source.StartEEGStream(new CancellationTokenSource());
            // Waits for at least three heart rate updates, for up to 20 seconds.
            var done = EngineKit.WaitFor(() => hearts.Count >= 3, 20000);
            controller.Dispose();
            source.Dispose();

            Assert.True(done);
            Assert.Equal(EEGRecordingController.HeartRateDataRate, hearts.First().DataRate);
            // Row 1 of each update's data is flattened across all updates, in arrival order.
            var rates = hearts.SelectMany(update => Enumerable.Range(0, update.Data.GetLength(1)).Select(i => update.Data[1, i])).ToList();
            // The latest rate must be within 0.5 of 75 bpm.
            Assert.Equal(75, rates.Last(), 0.5);
        }

        [Fact]
        public void AnAdditionalIntegerLslStreamIsRecordedUpToItsLastSample()
        {
            // A 100 Hz counter on LSL, recorded beside the signal as the recording controller does; the file is written in half seconds.
            var name = "Counter" + Guid.NewGuid().ToString("N");
            var path = Path.Combine(EngineKit.TempFolder(), "extra.xdf");
            // One int32 channel at a nominal 100 Hz, using the name as both stream name and source
            // id; using disposes the outlet when the method ends.
            using var outlet = new liblsl.StreamOutlet(new liblsl.StreamInfo(name, "Counter", 1, 100, liblsl.channel_format_t.cf_int32, name));
            var writer = new XDFWriter(path);
            var recorder = new LslStreamRecorder(new List<string> { name }, writer, new object(), 2, () => false);
            recorder.Start();
            // Pushes the counter values 1 to 160, about 10 ms apart.
            for (var i = 1; i <= 160; i++)
            {
                outlet.push_sample(new[] { i });
                Thread.Sleep(10);
            }
            // The extra pause lets the recorder pull and write the tail of the stream before it is
            // stopped.
            Thread.Sleep(300);
            // The recorder is disposed before the writer, so it has finished writing before the
            // file is closed.
            recorder.Dispose();
            writer.Dispose();

            var counter = RecordingChunk.GetFirstStreamFromXDFFile(path, "Counter").Channels[0].Data;
            // More than 100 samples means over one second of the counter was kept.
            Assert.True(counter.Length > 100);
            // The samples must form one unbroken run ending at 160; with 150 samples, for example,
            // the expected values are 11 to 160.
            Assert.Equal(Enumerable.Range(161 - counter.Length, counter.Length).Select(i => (double)i), counter);
        }
    }
}
