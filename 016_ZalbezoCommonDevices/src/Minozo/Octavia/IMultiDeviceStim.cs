using System;
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    /// <summary>Stimulators on all CAN interfaces: connect, list them by chain, start and stop one Octavia.</summary>
    public interface IMultiDeviceStim : IDisposable
    {
        void Connect();
        NordenixDeviceChainList GetDevices();
        void StartOctavia(int iOctaviaDevice, OctaviaChannelSettings channelSettings);
        void StopOctavia(int iOctaviaDevice);
    }
}
