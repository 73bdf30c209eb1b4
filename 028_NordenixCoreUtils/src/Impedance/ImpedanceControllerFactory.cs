/*
 * Builds ImpedanceControllers for two device kinds, each backed by real hardware or, when simulate
 * is set, a simulated device. The Q21 path wraps at most two chained devices polled every 50 ms,
 * with each device's list position selecting its connector labels. The QCheck path wraps the first
 * connected device, polled every 200 ms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.Common.Devices.Minozo;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.CoreUtils.Impedance
{
    public static class ImpedanceControllerFactory
    {
        private const int Q21ReadIntervalMs = 50;
        private const int QCheckReadIntervalMs = 200;
        private const int MaxQ21DeviceCount = 2;

        /// <summary>
        /// An empty or null list throws. Only the first two chains are used; position 0 gets
        /// connector A labels and position 1 gets connector B labels.
        /// </summary>
        public static ImpedanceController CreateQ21(
            NordenixDeviceChainList q21Devices, bool simulate, IZalbezoTimer timer)
        {
            if (q21Devices == null || q21Devices.Count <= 0)
            {
                throw new ArgumentNullException(nameof(q21Devices), "no device");
            }

            var count = Math.Min(q21Devices.Count, MaxQ21DeviceCount);
            var devices = new List<ImpedanceDeviceChannels>(count);
            for (var i = 0; i < count; i++)
            {
                devices.Add(ImpedanceDeviceChannels.Q21(
                    _createQ21Device(q21Devices[i].InterfaceHandle, simulate), i));
            }

            return new ImpedanceController(devices, Q21ReadIntervalMs, timer);
        }

        /// <summary>
        /// connectorIndex only selects the label set: 0 or below gives connector A, anything else
        /// gives connector B.
        /// </summary>
        public static ImpedanceController CreateQCheck(
            int connectorIndex, bool simulate, IZalbezoTimer timer)
        {
            return new ImpedanceController(
                new[] { ImpedanceDeviceChannels.QCheck(_createQCheckDevice(simulate), connectorIndex) },
                QCheckReadIntervalMs, timer);
        }

        /// <summary>
        /// Looks up the connected device chains, selects the one matching the given handle and
        /// checks that its first EEG device supports impedance measurement. Each missing step
        /// throws.
        /// </summary>
        private static INordenixImpedanceDevice _createQ21Device(ushort pcanHandle, bool simulate)
        {
            if (simulate)
            {
                return new Q21ImpedanceSimDevice();
            }

            var list = NordenixQ20API.GetConnectedEEGDevices(4);
            if (list == null)
            {
                throw new Exception("No Nordenix device found.");
            }

            var chain = list.GetChain(pcanHandle);
            if (chain == null)
            {
                throw new Exception("pcan handle not valid");
            }

            var api = new NordenixQ20API(chain.InterfaceHandle);
            if (!api.ConnectedEEGDevices[0].ImpedanceCapable)
            {
                throw new Exception("This device does not support Impedance Measurement.");
            }

            return new Q21ImpedanceDevice(api);
        }

        private static INordenixImpedanceDevice _createQCheckDevice(bool simulate)
        {
            if (simulate)
            {
                return new QCheckSimDevice();
            }

            // Only the first connected device is used.
            var list = QCheckDevice.GetConnectedQCheckDevices();
            if (list == null)
            {
                throw new Exception("Can not create QCheck device, because there are no QCheck devices connected to the system.");
            }

            return new QCheckDevice(list[0].InterfaceHandle);
        }
    }
}
