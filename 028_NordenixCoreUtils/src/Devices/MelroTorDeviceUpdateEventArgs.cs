/*
 * Event arguments that carry the EEG device chains found by a device poll.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Nordenix.CoreUtils.Devices
{
    public class MelroTorDeviceUpdateEventArgs : DeviceUpdateEventArgsBase
    {
        public NordenixDeviceChainList AvailableEEGDevices { get; set; }
    }
}
