using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Program.Tests.Engine;
using Xunit;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Services.EEGFileSources;
using Zalbezo.CoreUtils.Recording;

namespace Program.Tests.CoreDomain
{
    public class NFBControllerTests
    {
        private const int Rate = 256;

        /// <summary>
        /// 24 s of the 19 channels at 10 Hz: 0-8 s alpha of 10 and 20 uV by turns each second (the baseline),
        /// 8-16 s a weak alpha of 2 uV, 16-24 s a strong one of 40 uV.
        /// </summary>
        private static RecordingChunk AlphaRecording()
        {
            double Amplitude(int i) => i < 8 * Rate ? (i / Rate % 2 == 0 ? 10 : 20) : i < 16 * Rate ? 2 : 40;
            var channel = Enumerable.Range(0, 24 * Rate).Select(i => Amplitude(i) * Math.Sin(2 * Math.PI * 10 * i / Rate)).ToArray();
            var names = EEG1020Helper.NordenixChannelNames19;
            return new RecordingChunk(names.Select(_ => channel).ToArray(), names.ToArray(), Rate);
        }

        private static void WaitForState(NFBControllerBase controller, NFBState state) =>
            Assert.True(EngineKit.WaitFor(() => controller.GetState() == state, 20000), $"state {controller.GetState()}, expected {state}");

        [Fact]
        public void SourceIsSetUpOnlyOnceUntilItIsReady()
        {
            var player = new CommonSampleRateRecordingPlayer(AlphaRecording(), new RecordingPlayerSettings { PlayBackSpeed = 1 });
            using var controller = new NFBControllerLight(player);
            controller.SetupSource(Rate, EEG1020Helper.NordenixChannelNames19, EngineKit.TempFolder());
            Assert.Equal(NFBState.SettingSourceInfo, controller.GetState()); // until data comes in
            Assert.Equal("NFBController is not in idle or ready for baseline/feedback state.",
                Assert.Throws<Exception>(() => controller.SetupSource(Rate, EEG1020Helper.NordenixChannelNames19, EngineKit.TempFolder())).Message);
        }

        [Fact]
        public void AlphaProtocolGivesFeedbackOnceAlphaRisesAboveItsBaselineRange()
        {
            var folder = EngineKit.TempFolder();
            var player = new CommonSampleRateRecordingPlayer(AlphaRecording(), new RecordingPlayerSettings { Loop = true, PlayBackSpeed = 4 });
            var controller = new NFBControllerLight(player);
            var updates = new ConcurrentQueue<NFBUpdateArgs>();
            Exception failure = null;
            controller.NFBUpdate += (_, e) => updates.Enqueue(e);
            controller.TaskExceptionEvt += (_, e) => failure = e.Ex;
            try
            {
                controller.SetupSource(Rate, EEG1020Helper.NordenixChannelNames19, folder); // as the feedback program starts it
                player.StartEEGStream(new CancellationTokenSource());
                WaitForState(controller, NFBState.ReadyForBaseline);

                player.Jump2Time(0);
                Assert.True(controller.StartBaseline(new NFBSettings { BaselineRecordingLengthSec = 6, NFBProtocol = NFBProtocol.GetDefault() }));
                WaitForState(controller, NFBState.ReadyForFeedback);
                Assert.Null(failure);
                var range = controller.BaselineRanges[0][0]; // alpha power on O1, O2: mean -+ sd of the 10 and 20 uV seconds
                Assert.True(range.Min > 0 && range.Max > range.Min);

                player.Jump2Time(8);
                controller.StartFeedback(new FeedbackSessionSettings
                {
                    AbsoluteRangeStdFactor = 1, Smoothing = 0.05, MarginUpdateInterval = 1, SessionRecordingLengthSec = 60,
                    NormalizedRangeMode = NormalizedRangeMode.Manual, NormalizedRangeManual = Tuple.Create(0.0, 100.0),
                    SlowActivityBand = new ProtocolBand(0, 1), FinalFeedbackTrimRange = Tuple.Create(0.0, 1.0)
                });
                Assert.True(EngineKit.WaitFor(() => updates.Any(u => u.Feedbacks?[0].Feedback.Item1 == 1), 20000), "no full feedback");
                Assert.Null(failure);

                var feedback = updates.Where(u => u.Feedbacks != null).Select(u => u.Feedbacks[0]).ToList();
                // Weak alpha sits below the baseline range: no reward; strong alpha above it: full reward.
                var firstFull = feedback.FindIndex(f => f.Feedback.Item1 == 1);
                Assert.Contains(feedback.Take(firstFull), f => f.Feedback.Item1 == 0 && f.MeasureStats[0].Absolute < range.Min);
                Assert.True(feedback[firstFull].MeasureStats[0].Absolute > range.Max);
                Assert.All(feedback, f => Assert.InRange(f.CombinedNormalized, 0, 100));
            }
            finally
            {
                player.Dispose();
                controller.Dispose();
            }
            Assert.Equal(NFBState.Done, controller.GetState());
            Assert.True(File.Exists(Path.Combine(folder, NFBBase.SessionXDFFileName)));
        }
    }
}
