/*
 * Answers each discovery request from live hardware: EEG chains come from NordenixQ20API, QCheck
 * chains from QCheckDevice, and stimulation chains from the base-class probe restricted to Genesis
 * device types.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Zalbezo.Common.Devices.Nordenix
{
    /// <summary>
    /// This class is responsible of choosing the connected device type
    /// </summary>
    public class NordenixGetConnections : INordenixGetConnections
    {
        public NordenixDeviceChainList GetConnectedEEGDevices(int maxDeviceCount)
        {
            return NordenixQ20API.GetConnectedEEGDevices(maxDeviceCount);
        }

        public NordenixDeviceChainList GetConnectedQCheckDevices()
        {
            return QCheckDevice.GetConnectedQCheckDevices();
        }

        public NordenixDeviceChainList GetConnectedStimulationDevices(int maxDeviceCount)
        {
            return NordenixDeviceAPIBase.GetConnectedRequestedDevicesOnAllInterfaces(maxDeviceCount, GenesisAPI.GenesisDeviceTypes);
        }

        public int NumberOfOnlinePcanInterfaces()
        {
            // Reports 0 when the interface query returns null.
            return NordenixCANBUSApiBase.GetOnlinePcanInterfaces()?.Count ?? 0;
        }
    }
}
