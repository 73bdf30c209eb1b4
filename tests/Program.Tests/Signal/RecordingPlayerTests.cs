/*
 * Plays a RecordingChunk through CommonSampleRateRecordingPlayer once at normal speed and checks
 * two things. Pacing is checked by the wall-clock time until SourceEnded. Content is checked by
 * gathering every NewEEGData block and comparing each sample with its index.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.Services.EEGFileSources;
using Zalbezo.CoreUtils.Recording;

namespace Program.Tests.Signal
{
    public class RecordingPlayerTests
    {
        [Fact]
        public void ReplaysARecordingAtItsSampleRate()
        {
            // 2 s at 250 Hz on two channels; each sample holds its own index (channel 1 negated).
            var ramp = Enumerable.Range(0, 500).Select(i => (double)i).ToArray();
            var recording = new RecordingChunk(new[] { ramp, ramp.Select(v => -v).ToArray() }, new[] { "Fp1", "Fp2" }, 250);
            var player = new CommonSampleRateRecordingPlayer(recording, new RecordingPlayerSettings { Loop = false, PlayBackSpeed = 1 });
            // A ConcurrentQueue, so blocks can be added from whatever thread raises NewEEGData.
            var blocks = new ConcurrentQueue<double[,]>();
            var ended = new ManualResetEventSlim();
            player.NewEEGData += (s, e) => blocks.Enqueue(e.Data);
            player.SourceEnded += (s, e) => ended.Set();

            var clock = Stopwatch.StartNew();
            player.StartEEGStream(new CancellationTokenSource());
            // Wait returns false after 10 s, so a player that never ends fails the test instead of
            // hanging it.
            Assert.True(ended.Wait(TimeSpan.FromSeconds(10)));
            var elapsed = clock.Elapsed.TotalSeconds;
            player.Dispose();

            // 500 samples at 250 Hz take 2 s, delivered 10 samples (40 ms) a block.
            Assert.InRange(elapsed, 1.9, 3.0);
            Assert.All(blocks, b => Assert.Equal(10, b.GetLength(1)));
            // Flattening the blocks in arrival order and comparing sample i with (i, -i) shows
            // that no sample was dropped, repeated or reordered and that the channels kept their
            // order; 500 samples in blocks of 10 make 50 blocks.
            var samples = blocks.SelectMany(b => Enumerable.Range(0, b.GetLength(1)).Select(j => (b[0, j], b[1, j]))).ToList();
            Assert.Equal(500, samples.Count);
            for (var i = 0; i < samples.Count; i++) Assert.Equal(((double)i, (double)-i), samples[i]);
        }
    }
}
