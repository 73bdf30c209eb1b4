/*
 * Drives a device toolbar with four parts: a device selection dialog, an impedance-measurement
 * window, a label for the selected device, and hardware auto-detection that starts or stops the
 * device service's monitoring. The device service is resolved from the container. Its QCheck, Q21
 * EEG and LSL source availability events all lead to one method, which recomputes the impedance
 * button's enabled state, caption and tooltip. Inter-component events either re-read the
 * auto-detection setting or refresh the device label, and Dispose stops monitoring.
 */
using Nordenix.Common.WPF.Controls;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.ErrorHandling;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.ViewModels.Base;
using Prism.Commands;
using Prism.Ioc;
using System;
using System.Windows;
using System.Windows.Threading;
using Nordenix.Common.WPF.Controls.DeviceSelection;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using QCheckWindow = Nordenix.Common.WPF.Controls.QCheckWindow;
namespace MelroTor.WPF.ViewModels.ToolbarTrays
{
    public class DevicesToolbarViewModel : MelroTorViewComponent<NFViewManagerBase>
    {
        public DelegateCommand DeviceListCommand { get; }

        private readonly IDeviceService _deviceService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ICommonSettingsService _settingService;

        /// <summary>
        /// Has no change notification of its own; UpdateAutomaticDetection raises it after copying
        /// the setting.
        /// </summary>
        public bool IsEnableAutoDetectionOfHardware { get; set; }

        #region QCheck
        public bool IsImpedanceAvailable { get; set; }
        
        public string QCheckTooltip { get; set; }
        public string QCheckContent { get; set; }

        /// <summary>
        /// Enabled when any QCheck device is present or all Q21 devices can measure impedance. When
        /// both hold, the QCheck caption and tooltip are used, because that branch is tested first.
        /// </summary>
        private void _updateImpedanceButtonStatus()
        {
            bool isQCheckAvailable = _deviceService.AnyQCheckDevice();
            bool isQcheckUsable = _deviceService.AreAllQ21DevicesImpedanceCapable();
            IsImpedanceAvailable = isQCheckAvailable || isQcheckUsable;
            
            RaisePropertyChanged(nameof(IsImpedanceAvailable));

            if (!IsImpedanceAvailable)
            {
                QCheckContent = "Impedance";
                QCheckTooltip = "No QCheck device, Q21 with Impedance measurement capability, or Ralvidor device detected.";
            }
            else if (isQCheckAvailable)
            {
                QCheckContent = "QCheck";
                QCheckTooltip = "QCheck device found. Click to open the impedance measurement window";
            }
            else if (isQcheckUsable)
            {
                QCheckContent = "Impedance";
                QCheckTooltip = "Q21 with impedance capability detected. Click to open the impedance measurement window.";
            }
            
            RaisePropertyChanged(nameof(QCheckContent));
            RaisePropertyChanged(nameof(QCheckTooltip));
        }
        
        private void _deviceService_QCheckAvailabilityChanged(object sender, EventArgs e)
        {
            _updateImpedanceButtonStatus();
        }
        #endregion

        /// <summary>
        /// Both device lists are refreshed before the modal dialog opens, and the refresh buttons
        /// are hidden while auto-detection is on. ShowDialog blocks, so the button state is
        /// recomputed only after the dialog closes.
        /// </summary>
        private void DeviceSelection()
        {
            var deviceSelectionWindow = new DeviceSelectionWindow();
            if(IsEnableAutoDetectionOfHardware)
            {
                deviceSelectionWindow.HideRefreshButtons();
            }
            deviceSelectionWindow.RefreshNordenixDeviceList();
            deviceSelectionWindow.RefreshLSLSourceDeviceList(_deviceService.StreamDevices);
            App.BindPopupToMainWindow(deviceSelectionWindow);
            deviceSelectionWindow.ShowDialog();

            _updateImpedanceButtonStatus(); //in case a device is available but not selected
        }

        private void _deviceService_LSLSourceAvailabilityEventHandler(object sender, LSLSourceDeviceUpdateEventArgs e)
        {
            _updateImpedanceButtonStatus();
        }

        private void DeviceServiceOnQ21EEGDeviceAvailabilityEventHandler(object sender, MelroTorDeviceUpdateEventArgs e)
        {
            _updateImpedanceButtonStatus();
        }

        /// <summary>
        /// Monitoring stays stopped while the modal impedance window is open. After a normal close
        /// it is restarted only if the auto-detection setting is on.
        /// </summary>
        private void _startImpedance()
        {
            _deviceService.StopMonitoring();
            try
            {
                var window = new QCheckWindow(_messageBoxService, _deviceService, App.SimulateNFDevices);
                App.BindPopupToMainWindow(window);
                window.ShowDialog();
                
            }
            catch (Exception e)
            {
                // Exceptions with no matching user notification are rethrown with their original
                // stack trace; on both error paths monitoring stays stopped.
                var notification = SpecialExceptionUserNotifications.FindSpecialException(e);
                if (notification == null)
                {
                    // not a special exception, pass it along
                    throw;
                }

                // The error box is queued on the UI dispatcher instead of shown inline, and the
                // devices are refreshed before returning.
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    _messageBoxService.ShowError(notification.UserMsg, notification.Caption);
                });

                _deviceService.RefreshNFDevices();
                return;
            }
            
            if (_settingService.IsEnableAutoDetectionOfHardware)
            {
                _deviceService.StartMonitoring();
            }
        }

        public DelegateCommand StartImpedanceCommand { get; }

        /// <summary>
        /// Copies the persisted setting into the bindable flag and makes the monitoring state match
        /// it.
        /// </summary>
        private void UpdateAutomaticDetection()
        {
            IsEnableAutoDetectionOfHardware = _settingService.IsEnableAutoDetectionOfHardware;
            
            if (IsEnableAutoDetectionOfHardware)
            {
                _deviceService.StartMonitoring();
            }
            else
            {
                _deviceService.StopMonitoring();
            }
            
            RaisePropertyChanged(nameof(IsEnableAutoDetectionOfHardware));
        }

        /// <summary>
        /// The device service comes from the container rather than the parameters. Its events are
        /// subscribed before UpdateAutomaticDetection may start monitoring. QCheckTooltip stays
        /// unset until one of those events fires or the selection dialog closes.
        /// </summary>
        public DevicesToolbarViewModel(IMessageBoxService messageBoxService,
            ICommonSettingsService settingsService)
        {
            _messageBoxService = messageBoxService;
            _settingService = settingsService;
            DeviceListCommand = new DelegateCommand(DeviceSelection);
            _deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
            _deviceService.QCheckAvailabilityChanged += _deviceService_QCheckAvailabilityChanged;
            _deviceService.Q21EEGDeviceAvailabilityEventHandler += DeviceServiceOnQ21EEGDeviceAvailabilityEventHandler;
            _deviceService.LSLSourceAvailabilityEventHandler += _deviceService_LSLSourceAvailabilityEventHandler;
            QCheckContent = "Impedance";
            StartImpedanceCommand = new DelegateCommand(_startImpedance);
            UpdateAutomaticDetection();
        }
        /// <summary>
        /// A null or empty name shows "No-Device".
        /// </summary>
        private void UpdateDeviceInfoText(string deviceName)
        {
            if (!string.IsNullOrEmpty(deviceName))
                DeviceInfoText = deviceName;
            else
            {
                DeviceInfoText = "No-Device";
            }

            RaisePropertyChanged(nameof(DeviceInfoText));
        }
        /// <summary>
        /// The two event types are checked independently; all other types are ignored.
        /// </summary>
        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.EnableAutoHardwareDetection)
            {
                UpdateAutomaticDetection();
            }

            if (eventArgs.EventType == Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.SelectedDeviceChanged)
            {
                var selectedDevName = _deviceService.GetSelectedDeviceInfo();
                UpdateDeviceInfoText(selectedDevName);
            }
        }

        public string DeviceInfoText { get; set; }

        /// <summary>
        /// Base cleanup runs first, then monitoring is stopped if the device service was resolved.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            
            if (_deviceService == null)
            {
                return;
            }
            
            _deviceService?.StopMonitoring();
        }
    }
}
