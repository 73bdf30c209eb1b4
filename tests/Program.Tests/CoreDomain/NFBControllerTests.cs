/*
 * Tests the light neurofeedback controller over a player of one second of silent 19-channel data
 * at 256 Hz. It checks that source setup is refused while a setup is pending, and that a call that
 * throws does not leave the controller unavailable to other threads. The smoothing filter is
 * reached through a subclass that sets and calls the controller's protected members.
 */
using System;
using System.Linq;
using Nordenix.CoreUtils.Neurofeedback;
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

        [Fact]
        public void SourceIsSetUpOnlyOnceUntilItIsReady()
        {
            var names = EEG1020Helper.NordenixChannelNames19;
            // Each channel is one second of zeros, Rate samples long.
            var flat = new RecordingChunk(names.Select(_ => new double[Rate]).ToArray(), names.ToArray(), Rate);
            var player = new CommonSampleRateRecordingPlayer(flat, new RecordingPlayerSettings { PlayBackSpeed = 1 });
            using var controller = new NFBControllerLight(player);
            controller.SetupSource(Rate, names, EngineKit.TempFolder());
            // No samples have arrived yet, so the state stays SettingSourceInfo, and a second
            // SetupSource in that state throws.
            Assert.Equal(NFBState.SettingSourceInfo, controller.GetState()); // until data comes in
            Assert.Equal("NFBController is not in idle or ready for baseline/feedback state.",
                Assert.Throws<Exception>(() => controller.SetupSource(Rate, names, EngineKit.TempFolder())).Message);
        }

        [Fact]
        public async System.Threading.Tasks.Task AFailedCallReleasesTheControllerForOtherThreads()
        {
            var names = EEG1020Helper.NordenixChannelNames19;
            var flat = new RecordingChunk(names.Select(_ => new double[Rate]).ToArray(), names.ToArray(), Rate);
            using var controller = new NFBControllerLight(new CommonSampleRateRecordingPlayer(flat, new RecordingPlayerSettings()));
            // Resume throws because the controller is not paused.
            Assert.Throws<Exception>(() => controller.Resume()); // not paused
            var state = System.Threading.Tasks.Task.Run(controller.GetState);
            // GetState on another thread must finish within 5 s; it would not if the failed Resume
            // had kept the controller held.
            Assert.Same(state, await System.Threading.Tasks.Task.WhenAny(state, System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(5))));
        }

        // At 256 Hz a feedback update is a chunk of 12 samples, so the feedback series runs at 21.3 Hz.
        private class SmoothingProbe : NFBControllerLight
        {
            public SmoothingProbe(IEEGDataSource source) : base(source)
            {
                // GetSmoothingFilter needs the sampling rate and chunk size set here to place its
                // cut-off on the feedback series.
                CalculatorSettings = new NFBCalculatorSettings { SamplingRate = Rate };
                SamplesPerChunk = 12;
            }

            public double[] Smooth(double cutOff, double[] feedback) => GetSmoothingFilter(cutOff).Filter(feedback);
        }

        [Fact]
        public void SmoothedFeedbackSettlesOnASteadyFeedback()
        {
            var names = EEG1020Helper.NordenixChannelNames19;
            var flat = new RecordingChunk(names.Select(_ => new double[Rate]).ToArray(), names.ToArray(), Rate);
            using var probe = new SmoothingProbe(new CommonSampleRateRecordingPlayer(flat, new RecordingPlayerSettings()));
            // 200 updates at about 21.3 Hz is roughly 9.4 s of constant 0.6, long enough for a 0.5
            // Hz filter; its last output must match to three decimals.
            var smoothed = probe.Smooth(0.5, Enumerable.Repeat(0.6, 200).ToArray());
            Assert.Equal(0.6, smoothed[^1], 3);
        }
    }
}
