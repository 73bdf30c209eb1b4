using Zalbezo.Common.DataTypes.Devices.Nordenix;
using System;

namespace Nordenix.CoreUtils.Devices
{
    /// <summary>
    /// Base of IDeviceService; holds the availability events and the device reset.
    /// </summary>
    public interface IDeviceMonitoringService 
    {
        event EventHandler QCheckAvailabilityChanged;
        event EventHandler<MelroTorDeviceUpdateEventArgs> Q21EEGDeviceAvailabilityEventHandler;
        void StartMonitoring();
        void StopMonitoring();

        /// <summary>
        /// Devices disappear and appear again. Advanced functions get problems. A complete reset of the Nordenix EEG library is needed.
        /// </summary>
        void RefreshNFDevices();
        NordenixDeviceChainList GetQ21EEGDevices();

        bool AnyQCheckDevice();
    }
}
