/*
 * Wraps a Q21AndQCheckMonitor built from the given connections, passes on its two availability
 * events and keeps the last device list each one reported. EEG updates are stored and raised again
 * on every call. QCheck updates raise the argument-free QCheckAvailabilityChanged only when the
 * list differs from the cached one. StartMonitoring and StopMonitoring check _isMonitoring, so a
 * repeated call returns early and never reaches the inner monitor.
 */
using System;

using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Nordenix.CoreUtils.Devices
{
    public class DeviceMonitoringService : IDeviceMonitoringService
    {
        private readonly Q21AndQCheckMonitor _nfDeviceMonitor;
        private bool _isMonitoring;
        #region Event Handlers
        private NordenixDeviceChainList _availableEEGDevices;
        public event EventHandler QCheckAvailabilityChanged;
        private NordenixDeviceChainList _availableQCheckDevices;

        private void NFDeviceMonitorQCheckNFDeviceAvailabilityEventHandler(object sender, NordenixQCheckDeviceUpdateEventArgs e)
        {
            var hasChanged = false;
            // When nothing is cached or the cache is empty, only a list with at least one device
            // counts as a change. For example, null to empty raises nothing. When a list is
            // already cached, Same decides.
            if (_availableQCheckDevices == null || _availableQCheckDevices.Count <= 0)
            {
                if ((e.AvailableQCheckDevices != null) && (e.AvailableQCheckDevices.Count > 0))
                    hasChanged = true;
            }
            else
            {
                hasChanged = !_availableQCheckDevices.Same(e.AvailableQCheckDevices);
            }

            if (!hasChanged)
                return;

            // The cache is replaced only on a change, and AnyQCheckDevice reads this cached list.
            _availableQCheckDevices = e.AvailableQCheckDevices;

            QCheckAvailabilityChanged?.Invoke(this, new EventArgs());
        }

        public event EventHandler<MelroTorDeviceUpdateEventArgs> Q21EEGDeviceAvailabilityEventHandler;

        private void NFDeviceMonitorEEGNFDeviceAvailabilityEventHandler(object sender, MelroTorDeviceUpdateEventArgs e)
        {
            // The EEG list is replaced on every update without a comparison, and the inner
            // monitor's sender is passed on instead of this.
            _availableEEGDevices = e.AvailableEEGDevices;
            Q21EEGDeviceAvailabilityEventHandler?.Invoke(sender, e);
        }
        #endregion

        #region constructor
        /// <summary>
        /// The constructor is protected, so only subclasses can create the service.
        /// </summary>
        protected DeviceMonitoringService(INordenixGetConnections nordenixConnections)
        {
            _isMonitoring = false;

            _nfDeviceMonitor = new Q21AndQCheckMonitor(nordenixConnections);
            _nfDeviceMonitor.MelroTorDeviceAvailabilityEventHandler += NFDeviceMonitorEEGNFDeviceAvailabilityEventHandler;
            _nfDeviceMonitor.QCheckDeviceAvailabilityEventHandler += NFDeviceMonitorQCheckNFDeviceAvailabilityEventHandler;
        }
        #endregion
        #region Monitoring

        public void StartMonitoring()
        {
            if (_isMonitoring)
                return;

            _nfDeviceMonitor.StartMonitoring();
            // The flag is set after the inner call, so if StartMonitoring throws, the flag stays
            // false.
            _isMonitoring = true;
        }

        public void StopMonitoring()
        {
            if (!_isMonitoring)
                return;

            _nfDeviceMonitor.StopMonitoring();
            _isMonitoring = false;
        }

        public void RefreshNFDevices()
        {
            // This refreshes with a null protocol whether monitoring is running or not.
            _nfDeviceMonitor.RefreshDevices(null);
        }

        public NordenixDeviceChainList GetQ21EEGDevices()
        {
            // Returns null until the first EEG availability event arrives.
            return _availableEEGDevices;
        }

        public bool AnyQCheckDevice()
        {
            return _availableQCheckDevices != null && _availableQCheckDevices.Count > 0;
        }

        #endregion
    }
}
