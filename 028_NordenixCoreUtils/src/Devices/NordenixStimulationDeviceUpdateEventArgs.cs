/*
 * Event arguments with the stimulation device chains found by a poll and a change status.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using System;

namespace Nordenix.CoreUtils.Devices
{
    public class NordenixStimulationDeviceUpdateEventArgs : EventArgs
    {
        public DeviceUpdateStatus Status { get; set; }
        public NordenixDeviceChainList AvailableStimulationDevices { get; set; }
    }
}
