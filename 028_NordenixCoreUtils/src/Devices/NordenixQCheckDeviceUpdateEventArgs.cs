/*
 * Event arguments with the QCheck device chains found by a poll; they carry no status.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using System;

namespace Nordenix.CoreUtils.Devices
{
    public class NordenixQCheckDeviceUpdateEventArgs : EventArgs
    {
        public NordenixDeviceChainList AvailableQCheckDevices { get; set; }
    }
}
