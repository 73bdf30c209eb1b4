/*
 * Kinds of change in the detected device list, each with a Description text, and the selectable
 * EEG data sources; NoSelection, at zero, is the default of that enum.
 */
using System.ComponentModel;

namespace Nordenix.CoreUtils.Devices
{
    public enum DeviceUpdateStatus
    {
        [Description("No previous Device and now there is a new device.")]
        NoPreviousDeviceNewDevice = 0,
        [Description("There was one or more device and now there is no device.")]
        DeviceLost = 1,
        [Description("There was one or more device and the number of devices changed.")]
        DeviceChange = 2
    }

    public enum EEGDeviceSelectionType
    {
        NoSelection,
        Playback,
        Nordenix,
        LSLSource,
        NewNIDevice,
        AlphaSendPRO,
    }
}
