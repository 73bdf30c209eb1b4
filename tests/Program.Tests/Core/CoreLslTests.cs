/*
 * Runs a real LSL round trip: an outlet for a two-channel stream, made with a name unique to this
 * run, is found by an EEG inlet that looks it up by that name. A chunk pushed into the outlet must
 * then arrive as ordered, timestamped samples through the inlet's events. Closing the outlet must
 * then reach the inlet as a disconnect. Every wait is bounded, so a lost stream fails the test
 * instead of hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zalbezo.CoreUtils.Lsl;

namespace Program.Tests.Core
{
    public class CoreLslTests
    {
        [Fact]
        public async Task EegInletResolvesTheOutletByNameReceivesItsSamplesInOrderAndSeesItClose()
        {
            var info = LSLStreamInfo.Factory2Channel();
            // A fresh GUID keeps the inlet from resolving some other stream of the same name that
            // is open on the network.
            info.Name = "CoreLslTest-" + Guid.NewGuid();
            info.NominalSamplingRate = 100;
            var outlet = new liblsl.StreamOutlet(info.ToInletInfo());

            var received = new BlockingCollection<Tuple<double, double[]>>();
            var disconnected = new ManualResetEventSlim();
            LSLStreamInfo resolved = null;
            using var inlet = new LSLEEGInlet(info.Name, 100);
            inlet.StreamResolved += (_, e) => resolved = e.StreamInfo;
            inlet.SampleReady += (_, e) => e.Samples.ForEach(received.Add);
            inlet.StreamDisconnected += (_, _) => disconnected.Set();
            var resolving = inlet.ResolveAsync();
            // WhenAny against a 10 s delay bounds the wait; the result equals the resolving task
            // only if resolution finished first.
            Assert.True(await Task.WhenAny(resolving, Task.Delay(10000)) == resolving, "stream not resolved");

            Assert.Equal(new[] { "T3", "T4" }, resolved.ChannelNames());
            Assert.Equal(100, inlet.SamplingRate);
            // Three chunk lengths of samples, so the order is checked across more than one chunk.
            int n = inlet.ChunkLength * 3;
            var data = new double[n, 2];
            for (int s = 0; s < n; s++) { data[s, 0] = s; data[s, 1] = -s; }
            // The chunk's timestamp of 500.0 belongs to its last sample, and earlier samples are
            // expected 1/100 s apart before it; with a ChunkLength of 10, n is 30 and the first
            // sample is stamped 500 - 0.29 = 499.71.
            outlet.push_chunk(data, 500.0);

            // Each take waits up to 5 s; a sample that never arrives becomes null and fails the
            // next assertion.
            var got = Enumerable.Range(0, n).Select(_ => received.TryTake(out var x, 5000) ? x : null).ToList();
            Assert.All(got, Assert.NotNull);
            Assert.Equal(Enumerable.Range(0, n).Select(s => (double)s), got.Select(x => x.Item2[0]));
            Assert.Equal(Enumerable.Range(0, n).Select(s => (double)-s), got.Select(x => x.Item2[1]));
            Assert.Equal(500.0, got.Last().Item1, 9);
            Assert.Equal(500.0 - (n - 1) / 100.0, got.First().Item1, 9);

            outlet.Dispose();
            // Disposing the outlet must raise StreamDisconnected on the inlet within 5 s.
            Assert.True(disconnected.Wait(5000), "closing the outlet did not reach the inlet");
        }
    }
}
