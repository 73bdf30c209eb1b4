/*
 * Queries connected Nordenix devices by kind, each returning a NordenixDeviceChainList; the EEG
 * and stimulation queries take a maximum device count.
 */
namespace Zalbezo.Common.DataTypes.Devices.Nordenix
{
    public interface INordenixGetConnections
    {
        NordenixDeviceChainList GetConnectedEEGDevices(int maxDeviceCount);
        NordenixDeviceChainList GetConnectedQCheckDevices();
        NordenixDeviceChainList GetConnectedStimulationDevices(int maxDeviceCount);
        int NumberOfOnlinePcanInterfaces();
    }
}
