/*
 * Holds a settable device connection provider and a playback file path.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace MelroTor.Scenarios.Devices
{
    public interface IDeviceConnector
    {
        INordenixGetConnections NordenixConnector { get; set; }
        string PlaybackFilePath { get; set; }
    }
}
