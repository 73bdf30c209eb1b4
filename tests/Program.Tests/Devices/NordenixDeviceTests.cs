/*
 * Checks the Nordenix device layer in two modes. With no adapter attached, discovery reports
 * nothing and the direct device constructors throw. With simulated devices in place of amplifiers,
 * impedance meters and stimulators, each test drives one object through start, read and dispose.
 * It checks the shapes and values the object produces and the exceptions it throws when calls come
 * in the wrong order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Enums;
using Xunit;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.Devices.Minozo;
using Zalbezo.Common.Devices.Minozo.Octavia;
using Zalbezo.Common.Devices.Nordenix;

namespace Program.Tests.Devices
{
    public class NordenixDeviceTests
    {
        [Fact]
        public async Task HardwareDiscoveryFindsNothingWithoutAdapter()
        {
            // With no adapter, the device queries return null rather than an empty list, so
            // callers must test for null before iterating.
            var connections = new NordenixGetConnections();
            Assert.Equal(0, connections.NumberOfOnlinePcanInterfaces());
            Assert.Null(connections.GetConnectedEEGDevices(4));
            Assert.Null(connections.GetConnectedQCheckDevices());
            Assert.Null(connections.GetConnectedStimulationDevices(4));
            // The using block still disposes the Genesis object even though Connect finds nothing
            // and returns null.
            using (var genesis = new GenesisSleepAPI())
                Assert.Null(await genesis.Connect());
            // The Octavia constructor searches for hardware itself and throws an
            // ApplicationException carrying this exact text when the search is empty.
            var noOctavia = Assert.Throws<ApplicationException>(() => new SingleOctaviaAPI());
            Assert.Equal("No Device found", noOctavia.Message);
            // Opening a channel with no adapter is a bus error, which the discovery loops skip.
            var busError = Assert.Throws<Exception>(() => new NordenixQ20API(0x51));
            Assert.Contains("bus error", busError.Message);
        }

        [Fact]
        public void SimulatedAmplifierStreamsScaledChunks()
        {
            // The collection hands chunks from the stream's event thread to the test thread, and
            // the 5000 ms timeout on TryTake turns a silent stream into a failed assert instead of
            // a hang.
            var chunks = new BlockingCollection<double[,]>();
            var source = new NFEEGSource(new List<INordenixApi> { new Q21SimDevice(NordenixCapConnector.A) }, false);
            source.NewEEGData += (_, e) => chunks.Add(e.Data);
            // The source is disposed once three chunks have arrived, so the bound checks below run
            // on data that is no longer changing.
            source.StartEEGStream(null);
            var received = new List<double[,]>();
            for (int i = 0; i < 3; i++)
            {
                Assert.True(chunks.TryTake(out var chunk, 5000));
                received.Add(chunk);
            }
            source.Dispose();

            // 20 channels; channel j is a cosine of amplitude (j + 21) / 20 * 223.70 raw units, scaled to microvolts.
            Assert.All(received, chunk => Assert.Equal(20, chunk.GetLength(0)));
            for (int j = 0; j < 20; j++)
            {
                // Worked example for j = 0: (21 / 20 * 223.6962 + 1) * 0.020873221905779 is about
                // 235.881 * 0.02087, or roughly 4.92. The + 1 gives one raw unit of slack before
                // scaling.
                double bound = ((j + 21) / 20.0 * 223.6962 + 1) * 0.020873221905779;
                Assert.All(received, chunk =>
                {
                    for (int t = 0; t < chunk.GetLength(1); t++) Assert.InRange(chunk[j, t], -bound, bound);
                });
            }
            // Requires at least one nonzero sample, so an all-zero stream cannot pass the bound
            // checks by default.
            Assert.Contains(received.SelectMany(chunk => chunk.Cast<double>()), value => value != 0);
        }

        [Fact]
        public void SimulatedConnectionsListTheirChains()
        {
            var connections = new NordenixGetSimConnections();

            var eeg = connections.GetConnectedEEGDevices(4);
            // Each EEG chain sits on its own interface handle and holds a single AtlantisX_A
            // device.
            Assert.Equal(new ushort[] { 0x51, 0x52 }, eeg.Select(chain => chain.InterfaceHandle));
            Assert.All(eeg, chain => Assert.Equal(NordenixDeviceType.AtlantisX_A, chain.Devices.Single().Type));
            Assert.Equal(2, connections.NumberOfOnlinePcanInterfaces());
            // Clearing the returned list does not change what the next call returns, so callers
            // may modify the list they get.
            eeg.Clear();
            Assert.Equal(2, connections.GetConnectedEEGDevices(4).Count);
            Assert.Null(connections.GetConnectedQCheckDevices());

            // The stimulation list alternates between four and three chains.
            var stimulation = connections.GetConnectedStimulationDevices(4);
            // The first call yields serials 1 to 4. The second call drops serial 2 and yields 1,
            // 3, 4. The third call is back to four chains.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, stimulation.Select(chain => chain.Devices.Single().Serial));
            Assert.All(stimulation, chain => Assert.Equal(NordenixDeviceType.XPulse_B, chain.Devices.Single().Type));
            Assert.Equal(new byte[] { 1, 3, 4 }, connections.GetConnectedStimulationDevices(4).Select(chain => chain.Devices.Single().Serial));
            Assert.Equal(4, connections.GetConnectedStimulationDevices(4).Count);
        }

        [Fact]
        public void SimulatedQ21ImpedanceFlowsThroughTheBaseConversions()
        {
            var device = new Q21ImpedanceSimDevice();
            // Each read takes its own CancellationTokenSource. The impedance matrix has 20 rows of
            // 10, and every contact voltage equals 0.132 to 10 decimal places.
            var impedance = device.GetImpedance(new CancellationTokenSource());
            var voltages = device.GetContactVoltages(new CancellationTokenSource());

            Assert.Equal(20, impedance.GetLength(0));
            Assert.All(impedance.Cast<double>(), value => Assert.Equal(10, value));
            Assert.All(voltages.Cast<double>(), value => Assert.Equal(0.132, value, 10));
        }

        [Fact]
        public void SimulatedQCheckReportsEveryContact()
        {
            // Unlike the Q21 test, the voltages are read before the impedance here. One more row
            // than the Q21 device gives 21 contacts, with 2.5 for each voltage and 850 for each
            // impedance.
            var device = new QCheckSimDevice();
            var voltages = device.GetContactVoltages(new CancellationTokenSource());
            var impedance = device.GetImpedance(new CancellationTokenSource());

            Assert.Equal(21, voltages.GetLength(0));
            Assert.All(voltages.Cast<double>(), value => Assert.Equal(2.5, value));
            Assert.All(impedance.Cast<double>(), value => Assert.Equal(850, value));
        }

        [Fact]
        public void SimulatedOctaviaGuardsItsStimulation()
        {
            // The simulated Octavia enforces call order. Stop before Start throws "not started.",
            // a second Start throws "already generating.", and any call after Dispose throws
            // "disposed".
            var octavia = new SingleOctaviaSim();
            var settings = new OctaviaChannelSettings
            {
                new OctaviaSingleChannelSetting { Enabled = true, Level = 1, Frequency = 10, Waveform = OctaviaWaveform.Sinus }
            };

            Assert.Equal(0x51, octavia.GetInterface());
            Assert.Equal("not started.", Assert.Throws<Exception>(() => octavia.Stop()).Message);
            octavia.Start(settings);
            Assert.Equal("already generating.", Assert.Throws<Exception>(() => octavia.Start(settings)).Message);
            octavia.Stop();
            octavia.Dispose();
            Assert.Equal("disposed", Assert.Throws<Exception>(() => octavia.GetInterface()).Message);
        }

        [Fact]
        public void SimulatedStimulatorsAppearAfterConnect()
        {
            // GetDevices returns null until Connect is called. After Connect there are two chains,
            // and chain 0 lists the Octavia ahead of the KarmaRx. StartOctavia accepts an empty
            // settings list but throws once the simulation is disposed.
            var stimulators = new MultiStimDevicesSimulation();
            Assert.Null(stimulators.GetDevices());

            stimulators.Connect();
            var chains = stimulators.GetDevices();
            Assert.Equal(new ushort[] { 0x51, 0x52 }, chains.Select(chain => chain.InterfaceHandle));
            Assert.Equal(new[] { NordenixDeviceType.OctaviaV6p5, NordenixDeviceType.KarmaRx }, chains[0].Devices.Select(device => device.Type));
            stimulators.StartOctavia(0, new OctaviaChannelSettings());

            stimulators.Dispose();
            Assert.Throws<Exception>(() => stimulators.StartOctavia(0, new OctaviaChannelSettings()));
        }
    }
}
