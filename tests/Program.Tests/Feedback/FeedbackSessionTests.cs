/*
 * Runs a whole neurofeedback session against a synthetic EEG. AlphaStream pushes a 10 Hz alpha
 * plus a 6 Hz theta into an LSL outlet in real time, and LiveService builds a
 * FeedbackRecordingService whose device service reads that stream. The test drives the states in
 * order: initialize, baseline (cancelled once, then completed), feedback with weak and then strong
 * alpha, pause and resume, and stop. It then saves an .nfx and reads it back. State changes reach
 * the test as events queued into a BlockingCollection, which WaitForState consumes. AlphaStream,
 * LiveService and WaitForState are internal so FeedbackProtocolTests can reuse them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Nordenix.Common.Scenarios.Implementations;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Services;
using Xunit;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.CoreUtils.Lsl;

namespace Program.Tests.Feedback
{
    /// <summary>
    /// A neurofeedback session as the program runs it: the recording service over an LSL EEG
    /// stream that the test plays, with the device service set to that stream.
    /// </summary>
    // The session folder is one static of the program: its tests run one at a time.
    [Collection("FeedbackSessionFolder")]
    public class FeedbackSessionTests
    {
        /// <summary>
        /// Sets the pace of the stream and the expected feedback rate, 250 / 12 per second.
        /// </summary>
        private const int SamplingRate = 250;

        /// <summary>
        /// An EEG stream on O1 and O2 played in real time: a 10 Hz alpha whose amplitude the test
        /// sets, slowly modulated so that the baseline has a spread, and a steady 6 Hz theta.
        /// </summary>
        internal sealed class AlphaStream : IDisposable
        {
            private readonly liblsl.StreamOutlet _outlet;
            private readonly Thread _thread;
            /// <summary>
            /// Set by Dispose on the test thread and read by the play thread on every loop.
            /// </summary>
            private volatile bool _stop;
            /// <summary>
            /// The play thread reads it for each sample, so a change from the test shows up in the
            /// next chunk.
            /// </summary>
            public volatile float AlphaAmplitude = 10;
            public LSLStreamInfo Info { get; }

            /// <summary>
            /// describe receives the outlet info's desc before the outlet is created from it, so
            /// that is where a test adds extra metadata.
            /// </summary>
            public AlphaStream(Action<liblsl.XMLElement> describe = null)
            {
                Info = LSLStreamInfo.Factory2Channel();
                // The GUID gives each test's stream its own name.
                Info.Name = "FeedbackTest-" + Guid.NewGuid();
                Info.Description.Channels = new[] { new EEGChannel { Label = "O1" }, new EEGChannel { Label = "O2" } };
                var outletInfo = Info.ToInletInfo();
                describe?.Invoke(outletInfo.desc());
                _outlet = new liblsl.StreamOutlet(outletInfo);
                // A background thread does not keep the test process alive if Dispose is never
                // reached.
                _thread = new Thread(_play) { IsBackground = true };
                _thread.Start();
            }

            /// <summary>
            /// Paces pushes by wall-clock time. Each pass pushes the samples owed since the last
            /// push: after 0.1 s with 20 pushed, due = 25 − 20 = 5 rows.
            /// </summary>
            private void _play()
            {
                var clock = Stopwatch.StartNew();
                long pushed = 0;
                while (!_stop)
                {
                    long due = (long)(clock.Elapsed.TotalSeconds * SamplingRate) - pushed;
                    if (due > 0)
                    {
                        var chunk = new double[due, 2];
                        for (int i = 0; i < due; i++)
                        {
                            // Time is taken from the absolute sample index, so the waveform stays
                            // continuous across chunk boundaries.
                            double t = (pushed + i) / (double)SamplingRate;
                            // A 3 s sine scales the alpha by 0.6 to 1.4. At amplitude 10 the
                            // envelope ranges from 6 to 14, which gives the baseline a spread.
                            double alpha = AlphaAmplitude * (1 + 0.4 * Math.Sin(2 * Math.PI * t / 3)) * Math.Sin(2 * Math.PI * 10 * t);
                            double theta = 5 * Math.Sin(2 * Math.PI * 6 * t);
                            // Both channels carry the same signal.
                            chunk[i, 0] = alpha + theta;
                            chunk[i, 1] = alpha + theta;
                        }
                        _outlet.push_chunk(chunk);
                        pushed += due;
                    }
                    Thread.Sleep(20);
                }
            }

            /// <summary>
            /// The flag stops the loop, and Join waits for it, so nothing is pushed after the
            /// outlet is disposed.
            /// </summary>
            public void Dispose()
            {
                _stop = true;
                _thread.Join();
                _outlet.Dispose();
            }
        }

        /// <summary>
        /// One package: alpha power up-trained (weight 3) and the theta/alpha ratio down-trained
        /// (weight 1), both on O1 and O2.
        /// </summary>
        private static NFBProtocol AlphaProtocol() => new NFBProtocol
        {
            Name = "Alpha up",
            Description = "Alpha up, theta/alpha down",
            Feedbacks = new List<FeedbackPackage>
            {
                new FeedbackPackage
                {
                    // Weights 3 and 1 follow the order of the measures: band power first, then the
                    // ratio.
                    Name = "Alpha", Description = "Alpha",
                    Weights = new List<double> { 3, 1 },
                    Measures = new List<MeasureBase>
                    {
                        new SurfaceBandPower { Name = "Alpha", Uptrain = true, Band = new ProtocolBand(8, 12), Sites = new Sites { "O1", "O2" } },
                        new SurfacePowerRatio { Name = "Theta/Alpha", Uptrain = false, Band1 = new ProtocolBand(4, 8), Band2 = new ProtocolBand(8, 12), Sites = new Sites { "O1", "O2" } }
                    }
                }
            }
        };

        /// <summary>
        /// The manual normalized range of 0 to 100 and the trim of 0.2 to 0.8 are the bounds the
        /// test checks the feedback against.
        /// </summary>
        private static FeedbackSessionSettings SessionSettings() => new FeedbackSessionSettings
        {
            AbsoluteRangeStdFactor = 1,
            Smoothing = 1,
            FinalFeedbackTrimRange = new Tuple<double, double>(0.2, 0.8),
            NormalizedRangeMode = NormalizedRangeMode.Manual,
            NormalizedRangeManual = new Tuple<double, double>(0, 100),
            MarginUpdateInterval = 1,
            SlowActivityBand = new ProtocolBand(0.1, 1),
            SessionRecordingLengthSec = 120
        };

        /// <summary>
        /// Selects only the test's stream, and LSL as the EEG source, so the recording service
        /// reads from that stream.
        /// </summary>
        internal static FeedbackRecordingService LiveService(AlphaStream stream)
        {
            var deviceService = new FeedbackDeviceService(new NordenixGetConnections());
            deviceService.SetSelectedStreamDevices(new List<LSLStreamInfo> { stream.Info }, stream.Info);
            deviceService.SetSelectedEEGSource(EEGDeviceSelectionType.LSLSource);
            return new FeedbackRecordingService(deviceService, new FeedbackDataProcessingService(), new XmlNFBProtocolService());
        }

        /// <summary>
        /// Takes states in order, waiting up to 200 ms for each. States other than the wanted one
        /// are consumed and lost to later waits. The timeout is checked only between takes, so it
        /// can run over by up to 200 ms.
        /// </summary>
        internal static void WaitForState(BlockingCollection<NFBState> states, NFBState wanted, int timeoutMs)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < timeoutMs)
            {
                if (states.TryTake(out var s, 200) && s == wanted)
                    return;
            }
            Assert.Fail($"state {wanted} not reached");
        }

        [Fact]
        public void FeedbackFollowsTheMeasureWithinItsRangesAndTrimThroughPauseAndStopAndTheSessionIsSavedAndReadBack()
        {
            FeedbackAppResourcesController.InitializeSessionFolder(SessionMode.NewSession);
            var sessionFolder = FeedbackAppResourcesController.CurrentSessionFolder;
            using var stream = new AlphaStream();
            var service = LiveService(stream);
            var states = new BlockingCollection<NFBState>();
            var updates = new ConcurrentQueue<(DateTime Time, FeedbackStatistics Stats)>();
            service.NewStateArrivedEvent += (_, e) => states.Add(e.NewState);
            service.NewFeedbackDataArrivedEvent += (_, e) =>
            {
                // Each update is stamped with its arrival time so the windows below can select by
                // time. Only the first package is kept.
                if (e.Feedbacks != null) updates.Enqueue((DateTime.UtcNow, e.Feedbacks[0]));
            };
            var protocol = AlphaProtocol();
            try
            {
                service.InitializeControl();
                WaitForState(states, NFBState.ReadyForBaseline, 15000);
                // The channel list comes from the stream's O1 and O2 labels.
                Assert.Equal(new List<string> { "O1", "O2" }, service.GetChannels());

                // A stopped baseline returns to ReadyForBaseline; the next one runs its 6 s at
                // alpha amplitude 10, giving each measure a range.
                var baseline = new NFBSettings { BaselineRecordingLengthSec = 6, NFBProtocol = protocol };
                Assert.True(service.StartBaseline(baseline));
                Assert.Equal(NFBState.BaselineRecording, service.GetCurrentNFBState());
                // Cancelling takes effect before the call returns: the state is checked straight
                // afterwards.
                service.CancelBaseline();
                Assert.Equal(NFBState.ReadyForBaseline, service.GetCurrentNFBState());
                Assert.True(service.StartBaseline(baseline));
                WaitForState(states, NFBState.ReadyForFeedback, 30000);
                // Index 0 is the first package. Each measure has a Min and a Max taken from the
                // completed baseline.
                var ranges = service.GetProtocolRanges()[0];
                Assert.True(ranges[0].Min < ranges[0].Max && ranges[1].Min < ranges[1].Max);
                // One feedback value a chunk of 12 samples (48 ms, the whole-sample chunk nearest 50 ms).
                Assert.Equal(SamplingRate / 12.0, service.GetFeedbackSamplingRate(), 6);

                // Weak alpha: below the baseline range; then strong alpha: above it.
                stream.AlphaAmplitude = 2;
                service.StartFeedback(SessionSettings());
                Assert.Equal(NFBState.FeedbackRecording, service.GetCurrentNFBState());
                Thread.Sleep(4000);
                // The weak window is the last second before the change to strong alpha. The first
                // seconds after each change are left out.
                var weakFrom = DateTime.UtcNow.AddSeconds(-1);
                stream.AlphaAmplitude = 30;
                Thread.Sleep(3500);
                var strongFrom = DateTime.UtcNow.AddSeconds(-1);
                var all = updates.ToList();
                var weak = all.Where(u => u.Time >= weakFrom && u.Time < weakFrom.AddSeconds(1)).Select(u => u.Stats).ToList();
                var strong = all.Where(u => u.Time >= strongFrom).Select(u => u.Stats).ToList();
                Assert.NotEmpty(weak);
                Assert.NotEmpty(strong);

                // The measures follow the signal: alpha power up, theta/alpha down.
                Assert.True(strong.Min(s => s.MeasureStats[0].Absolute) > 10 * weak.Max(s => s.MeasureStats[0].Absolute));
                // Theta stays fixed, so the theta/alpha ratio falls as alpha rises.
                Assert.True(strong.Max(s => s.MeasureStats[1].Absolute) < weak.Min(s => s.MeasureStats[1].Absolute));
                // The package combines its measures by weight, each normalized in its own range;
                // the feedback follows: none below the range, full above it.
                foreach (var s in weak.Concat(strong))
                {
                    // Maps each Absolute to a percent of its normalize range. For example, a range
                    // of (2, 6) and a value of 5 gives 75.
                    var n = s.MeasureStats.Select(m => (m.Absolute - m.Absolute2NormalizeRange.Item1) / (m.Absolute2NormalizeRange.Item2 - m.Absolute2NormalizeRange.Item1) * 100).ToList();
                    // The down-trained ratio enters as 100 − n, and the sum is divided by the
                    // total weight of 4 and clamped. For example, n = (120, −10) gives (360 + 110)
                    // / 4 = 117.5, which clamps to 100.
                    Assert.Equal(Math.Clamp((3 * n[0] + (100 - n[1])) / 4, 0, 100), s.CombinedNormalized, 6);
                    // Item2 must stay within the trim range of 0.2 to 0.8 from SessionSettings.
                    Assert.InRange(s.Feedback.Item2, 0.2, 0.8);
                }
                // Item1 is 0 for every weak value and 1 for every strong value.
                Assert.All(weak, s => Assert.Equal(0, s.Feedback.Item1));
                Assert.All(strong, s => Assert.Equal(1, s.Feedback.Item1));

                // Pause stops the feedback, resume brings it back.
                Assert.True(service.PauseResumeFeedback().IsSuccessful);
                Assert.Equal(NFBState.Paused, service.GetCurrentNFBState());
                // The first sleep lets updates already in flight arrive before the count is taken.
                Thread.Sleep(300);
                var countPaused = updates.Count;
                Thread.Sleep(700);
                Assert.Equal(countPaused, updates.Count);
                Assert.True(service.PauseResumeFeedback().IsSuccessful);
                Assert.Equal(NFBState.FeedbackRecording, service.GetCurrentNFBState());
                Thread.Sleep(700);
                Assert.True(updates.Count > countPaused);

                // Stop ends the session; pause/resume is then refused with its reason.
                service.StopFeedback();
                Assert.Equal(NFBState.Done, service.GetCurrentNFBState());
                // After Stop, pause/resume returns a failed result carrying an
                // InvalidOperationException rather than throwing.
                var refused = service.PauseResumeFeedback();
                Assert.False(refused.IsSuccessful);
                Assert.IsType<InvalidOperationException>(refused.Exception);
            }
            finally
            {
                // Disposing in finally ends the controller's work even when an assertion fails.
                service.DisposeNFBController();
            }

            // Save: baseline and session into one .nfx; offline replay reads it back.
            var nfxPath = Path.Combine(sessionFolder, "session.nfx");
            var patient = new PatientInformation { FirstName = "Test", LastName = "Patient", DateOfBirth = new DateTime(1990, 1, 1) };
            // The session folder's recordings are written together with the protocol into one .nfx
            // file.
            Assert.True(NordenixDocumentReader.SaveFeedbackFile(protocol, nfxPath, sessionFolder, patient));
            var replay = new NordenixDocumentReader().CreateFromFilePath(nfxPath);
            // Data is loaded before CurrentChunk is read.
            replay.RecordingData.LoadAllData();
            replay.FeedbackStats.LoadAllData();
            Assert.Equal("Alpha up", replay.NFBProtocol.Name);
            Assert.Equal(2, replay.NFBProtocol.Feedbacks[0].Measures.Count);
            Assert.Equal(new[] { "O1", "O2" }, replay.RecordingData.CurrentChunk.GetChannelNames());
            // The recording must cover at least the 6 s baseline plus the 7.5 s of weak and strong
            // alpha.
            Assert.True(replay.RecordingData.CurrentChunk.Duration > 6 + 7);
            Assert.True(replay.FeedbackStats.CurrentChunk.Duration > 7);
            // The folder is deleted only when every check has passed.
            Directory.Delete(sessionFolder, true);
        }
    }
}
