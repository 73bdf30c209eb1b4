/*
 * Polls three kinds of devices on each refresh, EEG chains, QCheck devices and stimulation chains,
 * each in its own block. Each block keeps the last list it published, compares the new poll with
 * it, and raises its event only on a change, after storing the new list. A query that throws
 * counts as finding no devices. Subscribers get deep copies, so changes they make never reach the
 * stored list that later polls compare against.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using System;

namespace Nordenix.CoreUtils.Devices
{
    public class Q21AndQCheckMonitor:DeviceMonitorBase
    {
        #region Events
        public event EventHandler<MelroTorDeviceUpdateEventArgs> MelroTorDeviceAvailabilityEventHandler;
        public event EventHandler<NordenixQCheckDeviceUpdateEventArgs> QCheckDeviceAvailabilityEventHandler;
        public event EventHandler<NordenixStimulationDeviceUpdateEventArgs> StimulationDeviceAvailabilityEventHandler;
        #endregion

        #region Constructor
        public Q21AndQCheckMonitor(INordenixGetConnections nordenixGetConnections)
        {
            _nordenixGetConnections = nordenixGetConnections;
        }
        #endregion

        #region Members
        /// <summary>
        /// Supplies the three device queries and is fixed at construction.
        /// </summary>
        private readonly INordenixGetConnections _nordenixGetConnections;
        /// <summary>
        /// The last EEG list published. It is null until devices first appear and becomes null
        /// again after a loss.
        /// </summary>
        private NordenixDeviceChainList _latestAvailableEEGDevices;
        /// <summary>
        /// The last QCheck list published. Unlike the other two lists, it drives no status.
        /// </summary>
        private NordenixDeviceChainList _latestQCheckStatus;
        /// <summary>
        /// The last stimulation list published, kept by the same rules as the EEG list.
        /// </summary>
        private NordenixDeviceChainList _latestAvailableStimulationDevices;
        #endregion

        #region Protected Methods
        protected override void Refresh(object protocol)
        {
            #region EEG Monitoring
            // This starting value is never published, because every path that publishes assigns a
            // status first.
            DeviceUpdateStatus statusEEG = DeviceUpdateStatus.DeviceLost;
            NordenixDeviceChainList q21Update;
            try
            {
                q21Update = _nordenixGetConnections.GetConnectedEEGDevices(4);

            }
            catch
            {
                q21Update = null;
            }
            bool shouldPublish = false;
            // Update Change to either new device or change event
            if (_latestAvailableEEGDevices == null)
            {
                // For example, a null stored list and a poll that finds one chain publish
                // NoPreviousDeviceNewDevice, while a null stored list and a null poll publish
                // nothing.
                if (q21Update != null)
                {
                    shouldPublish = true;
                    statusEEG = DeviceUpdateStatus.NoPreviousDeviceNewDevice;
                }
            }
            //Device was there previously check if lost first
            else if (q21Update == null)
            {
                // Storing null here means the next poll that finds devices reports
                // NoPreviousDeviceNewDevice again, not DeviceChange.
                statusEEG = DeviceUpdateStatus.DeviceLost;
                shouldPublish = true;
            }
            //Device list has previously and after event check for changes
            else
            {
                // An equal list, for example the same chains polled twice, publishes nothing and
                // keeps the stored list.
                shouldPublish = !_latestAvailableEEGDevices.Same(q21Update);
                statusEEG = DeviceUpdateStatus.DeviceChange;
            }
            //Check that there is significant change in device list
            if (shouldPublish)
            {
                _latestAvailableEEGDevices = q21Update;
                // Stored before raising, so the stored list is current when handlers run. After a
                // loss the event carries a null list with DeviceLost.
                MelroTorDeviceAvailabilityEventHandler?.Invoke(
                    this, new MelroTorDeviceUpdateEventArgs
                    {
                        AvailableEEGDevices = _latestAvailableEEGDevices?.DeepCopy(),
                        Status = statusEEG
                    });
            }
            #endregion

            #region QCheck Monitoring
            // Qcheck
            // Get available Qcheck device
            NordenixDeviceChainList qCheckStatus;
            try
            {
                qCheckStatus = _nordenixGetConnections.GetConnectedQCheckDevices();
            }
            catch
            {
                qCheckStatus = null;
            }
            // Update Change to either new device or change event
            shouldPublish = false;
            // There is no branch for a loss here. A null poll after a stored list goes to Same
            // with null, and the stored list is replaced only if Same reports a difference.
            if (_latestQCheckStatus == null)
            {
                if (qCheckStatus != null)
                {
                    shouldPublish = true;
                }
            }
            //Device list has previously and after event check for changes
            else
            {
                shouldPublish = !_latestQCheckStatus.Same(qCheckStatus);
            }
            // Check that there is significant change in device list
            if (shouldPublish)
            {
                _latestQCheckStatus = qCheckStatus;
                QCheckDeviceAvailabilityEventHandler?.Invoke(
                    this, new NordenixQCheckDeviceUpdateEventArgs
                    {
                        AvailableQCheckDevices = _latestQCheckStatus?.DeepCopy()
                    });
            }
            #endregion

            #region Stimulation Device Monitoring
            //Stimulation
            DeviceUpdateStatus statusStimulation = DeviceUpdateStatus.DeviceLost;
            // Follows the same rules as the EEG block, with its own stored list and status.
            NordenixDeviceChainList stimulationUpdate;
            try
            {
                stimulationUpdate = _nordenixGetConnections.GetConnectedStimulationDevices(4);

            }
            catch
            {
                stimulationUpdate = null;
            }
            shouldPublish = false;
            // Update Change to either new device or change event
            if (_latestAvailableStimulationDevices == null)
            {
                if (stimulationUpdate != null)
                {
                    shouldPublish = true;
                    statusStimulation = DeviceUpdateStatus.NoPreviousDeviceNewDevice;
                }
            }
            //Device was there previously check if lost first
            else if (stimulationUpdate == null)
            {
                statusStimulation = DeviceUpdateStatus.DeviceLost;
                shouldPublish = true;
            }
            //Device list has previously and after event check for changes
            else
            {
                shouldPublish = !_latestAvailableStimulationDevices.Same(stimulationUpdate);
                statusStimulation = DeviceUpdateStatus.DeviceChange;
            }
            //Check that there is significant change in device list
            if (shouldPublish)
            {
                // Stored before raising, as in the EEG block. After a loss the event carries a
                // null list.
                _latestAvailableStimulationDevices = stimulationUpdate;
                StimulationDeviceAvailabilityEventHandler?.Invoke(
                    this, new NordenixStimulationDeviceUpdateEventArgs
                    {
                        AvailableStimulationDevices = _latestAvailableStimulationDevices?.DeepCopy(),
                        Status = statusStimulation
                    });
            }
            #endregion
        }
        #endregion
    }
}
