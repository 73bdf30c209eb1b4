/*
 * Tests the simulated acquisition device and the hardware device classes with no hardware
 * attached. The simulated tests connect, start in EEG or impedance mode, and check what arrives
 * through an LSL inlet or the impedance event, then stop and disconnect. The hardware tests check
 * the failure messages and return values, and one test checks the two time modes of the time
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ralvidor.Essentials;
using RalvidorInterface.Models;
using Xunit;
using Zalbezo.Common.DataTypes.Devices.Ralvidor;
using Zalbezo.Common.Devices.Ralvidor;
using Zalbezo.Common.Devices.Ralvidor.LSLBased;
using Zalbezo.CoreUtils.Lsl;

namespace Program.Tests.Devices
{
    public class RalvidorTests
    {
        private class SimulatedRalvidor : RalvidorDeviceLSLSimulated
        {
            /// <summary>
            /// Collects every message the device reports so the tests can check them after
            /// stopping.
            /// </summary>
            public readonly List<string> Messages = new List<string>();

            public override void AddMessage(string message)
            {
                // Each add takes the list's lock so that adds from several threads do not
                // interleave.
                lock (Messages) Messages.Add(message);
            }
        }

        [Fact]
        public void SimulatedDeviceStreamsItsSamplesOverLsl()
        {
            var device = new SimulatedRalvidor();
            Assert.True(device.Connect(false, out var properties));
            Assert.Equal(new[] { 250.0, 500.0 }, properties.SupportedSamplingRates);

            // Starts with the reported defaults. The rate check below shows the default rate is
            // 250 Hz.
            device.Start(RalvidorMode.EEG, properties.DefaultSamplingRate, properties.DefaultReferenceType);
            try
            {
                // Waits up to 5 s for at least one stream with this name.
                var info = liblsl.resolve_stream("name", "Ralvidor LSL", 1, 5.0).Single();
                Assert.Equal(34, info.channel_count());
                Assert.Equal(250.0, info.nominal_srate());
                using var inlet = new liblsl.StreamInlet(info);
                var chunk = new double[20, 34];
                // pull_chunk fills up to 20 samples of 34 channels, with their timestamps, and
                // returns the count. A count of 20 means a full chunk arrived within 5 s.
                Assert.Equal(20, inlet.pull_chunk(chunk, new double[20], 5.0));
                Assert.All(chunk.Cast<double>(), value => Assert.InRange(value, -10, 10));
                Assert.Contains(chunk.Cast<double>(), value => value != 0);
            }
            finally
            {
                // Stopping in finally removes the stream even if an assertion failed, so later
                // tests do not resolve it.
                device.StopAndDisconnect();
            }
            Assert.Contains("Acquisition ended.", device.Messages);
            // After the stop, no stream with the name is found within 0.5 s.
            Assert.Empty(liblsl.resolve_stream("name", "Ralvidor LSL", 1, 0.5));
        }

        [Fact]
        public void SimulatedDeviceStreamsWhenStartedAfterAStopWhileIdle()
        {
            var device = new SimulatedRalvidor();
            device.Connect(false, out var properties);
            // Stopping while connected but idle must not block a later start.
            device.StopAndDisconnect();

            device.Start(RalvidorMode.EEG, properties.DefaultSamplingRate, properties.DefaultReferenceType);
            try
            {
                Assert.Single(liblsl.resolve_stream("name", "Ralvidor LSL", 1, 5.0));
            }
            finally
            {
                device.StopAndDisconnect();
            }
        }

        [Fact]
        public void SimulatedImpedanceModeReportsEveryChannelWithoutStreaming()
        {
            var device = new SimulatedRalvidor();
            // The event may fire many times. Only the first report is kept.
            var reported = new FirstImpedanceReport();
            device.ImpedanceEvent += (_, impedances) => reported.Add(impedances);
            device.Connect(false, out _);
            device.Start(RalvidorMode.Impedance, 250, ReferenceMode.LinkedElectrodes);
            var first = reported.WaitFirst();
            device.StopAndDisconnect();

            // Impedance reports 34 entries, the same as the EEG channel count.
            Assert.Equal(34, first.Count);
            Assert.Equal("FP1", first[0].Item1);
            Assert.All(first, channel => Assert.InRange(channel.Item2, 0, 100));
        }

        [Fact]
        public void HardwareDevicesReportThatNoneIsFound()
        {
            var messages = new List<string>();
            var lsl = new RalvidorInterfaceRalvidorDeviceLSL();
            lsl.AddMessageEvent += (_, message) => messages.Add(message);
            // With nothing attached, connecting fails and logs a message instead of throwing.
            Assert.False(lsl.Connect(true, out _));
            Assert.Equal("No Device Found.", messages.Last());
            lsl.Disconnect();
            lsl.StopAndDisconnect();
            // Disconnecting and stopping without a connection only log a message.
            Assert.Equal("connect first.", messages.Last());

            Assert.False(new RalvidorDevice().Launch(ProtocolClassID.SmartCheck0, out var error));
            Assert.Equal("No devices found", error);
        }

        [Fact]
        public void TimeProviderCounterAndSystemTimeAdvanceAfterTheStart()
        {
            var time = new IndiferentTimeProvider();
            // Starting an hour in the past keeps counter time clearly apart from the wall clock.
            var start = DateTime.Now.AddHours(-1);
            time.Start(start);
            Thread.Sleep(30);
            // Counter mode advances from the given start by the elapsed time, at least 20 ms after
            // the 30 ms sleep.
            Assert.InRange(time.GetTime(ProvidedTimeMode.Counter), start.AddMilliseconds(20), start.AddSeconds(5));
            // System-time mode returns the current clock, not the given start.
            Assert.InRange(time.GetTime(ProvidedTimeMode.SystemTime), DateTime.Now.AddSeconds(-5), DateTime.Now);
        }

        private class FirstImpedanceReport
        {
            private readonly ManualResetEventSlim _reported = new ManualResetEventSlim();
            private List<Tuple<string, double>> _first;

            public void Add(List<Tuple<string, double>> impedances)
            {
                // Later reports are ignored, so the checks see one stable list.
                if (_first != null) return;
                _first = impedances;
                // Set releases WaitFirst.
                _reported.Set();
            }

            public List<Tuple<string, double>> WaitFirst()
            {
                // The test fails if no report arrives within 5 s.
                Assert.True(_reported.Wait(5000));
                return _first;
            }
        }
    }
}
