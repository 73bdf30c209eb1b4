/*
 * Runs impedance checks over simulated amplifiers, as the check window builds them: the device
 * service lists the simulated chains and the factory makes a controller driven by a multimedia
 * timer. ImpedanceUpdate events go into a BlockingCollection, so the test thread can wait for each
 * one with a timeout. The first test covers the 42 labels of two 21-contact sets, update indices 0
 * and 1, the switch to contact voltages, and that reads stop after disposal. The second covers a
 * single connector's labels and the factory's refusals.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.Impedance;
using Program.Tests.Engine;
using Xunit;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.Common.WinServices;

namespace Program.Tests.CoreDomain
{
    public class ImpedanceTests
    {
        [Fact]
        public void ImpedanceCheckOverTheSimulatedAmplifiersReportsEveryContact()
        {
            // As the QCheck window does: the device service lists the (simulated) Q21 chains, the factory builds the check.
            var devices = new DeviceService(new NordenixGetSimConnections());
            devices.RefreshNFDevices();
            var updates = new BlockingCollection<ImpedanceUpdateArgs>();
            using var controller = ImpedanceControllerFactory.CreateQ21(devices.GetQ21EEGDevices(), true, new MultimediaTimer());
            controller.ImpedanceUpdate += (_, e) => updates.Add(e);
            controller.ErrorOccurred += (_, e) => throw e;

            // Labels 0 to 20 belong to the first set, ending in REF2, and 21 to 41 to the second,
            // ending in REF2B.
            Assert.Equal(42, controller.ChannelLabels.Count);
            Assert.Equal(("F8", "REF2", "FT10", "REF2B"), (controller.ChannelLabels[0], controller.ChannelLabels[20], controller.ChannelLabels[21], controller.ChannelLabels[41]));
            controller.Start();
            Assert.True(updates.TryTake(out var first, 5000));
            Assert.True(updates.TryTake(out var second, 5000));
            Assert.Equal((0, 1), (first.Index, second.Index));
            // Every simulated contact reads 10 kOhm.
            Assert.All(first.Values, v => Assert.Equal(10, v)); // kOhm

            controller.ReadImpedance = false; // contact voltages instead
            // Updates already queued before the switch may still hold impedances, so WaitFor keeps
            // taking until a voltage update of 0.132 arrives.
            Assert.True(EngineKit.WaitFor(() => updates.TryTake(out var u, 5000) && u.Values.All(v => Math.Abs(v - 0.132) < 1e-9)));
            controller.Dispose();
            // The sleep lets a read already under way land; the queue is then drained, and 300 ms
            // must pass with nothing new.
            Thread.Sleep(100);
            while (updates.TryTake(out _)) { }
            Assert.False(updates.TryTake(out _, 300)); // no read after disposal
        }

        [Fact]
        public void QCheckUsesTheLabelsOfItsConnectorAndMissingAmplifiersAreRefused()
        {
            using var qCheck = ImpedanceControllerFactory.CreateQCheck(1, true, new MultimediaTimer());
            Assert.Equal(new[] { "FC2", "REF2B", "Fpz" }, qCheck.ChannelLabels.Take(3));
            var updates = new BlockingCollection<ImpedanceUpdateArgs>();
            qCheck.ImpedanceUpdate += (_, e) => updates.Add(e);
            qCheck.Start();
            Assert.True(updates.TryTake(out var update, 5000));
            // A single connector gives one set of 21 values, each 850 in the simulation.
            Assert.Equal(21, update.Values.Length);
            Assert.All(update.Values, v => Assert.Equal(850, v));

            // An empty chain list is refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => ImpedanceControllerFactory.CreateQ21(new NordenixDeviceChainList(), true, new MultimediaTimer()));
            var real = new NordenixDeviceChainList { new NordenixDeviceChain { InterfaceHandle = 0x51 } };
            // With the flag false, a chain built only from an interface handle is refused with
            // this message.
            Assert.Equal("No Nordenix device found.", Assert.Throws<Exception>(() => ImpedanceControllerFactory.CreateQ21(real, false, new MultimediaTimer())).Message);
        }
    }
}
