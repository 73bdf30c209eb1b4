/*
 * Drives a toolbar for choosing the EEG data source and starting impedance measurement. The
 * constructor subscribes to three device service events. Each handler recomputes the impedance
 * button's state, label and tooltip, and refreshes the selection dialog if it is open. Opening the
 * selection dialog blocks until it closes. After that the device text is updated and a data source
 * change event is published. Starting impedance stops device monitoring and shows a modal window.
 * Exceptions the app recognises are reported; all others are rethrown.
 */
using System;
using Nordenix.CoreUtils.Devices;
using Nordenix.Common.WPF.Interfaces;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.CoreUtils.ErrorHandling;
using SelbeLor.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Nordenix.Common.WPF.Controls;
using Nordenix.Common.WPF.Controls.DeviceSelection;

namespace SelbeLor.ViewModels.ToolbarTrays;

public class DevicesToolbarViewModel : BindableBase
{
    #region Attribute
    readonly IDeviceService _deviceService;
    readonly IMessageBoxService _messageBoxService;
    readonly ICommonSettingsService _settingService;
    /// <summary>
    /// Non-null only while the selection dialog is shown, so the availability handlers can update
    /// that open dialog.
    /// </summary>
    DeviceSelectionWindow _deviceSelectionWindow = null;
    #endregion
    #region View Properties

    public bool IsVisible { get; set; }

    public DelegateCommand DeviceListCommand { get; }

    public DelegateCommand StartImpedanceCommand { get; }

    /// <summary>
    /// These setters raise no notification themselves; the methods that assign them raise it by
    /// name afterwards.
    /// </summary>
    public bool IsImpedanceAvailable { get; set; }
    public string QCheckTooltip { get; set; }
    public string QCheckContent { get; set; }
    public string DeviceInfoText { get; set; }
    #endregion

    public void _setVisibility(bool IsHidden) { }

    #region Construction
    public DevicesToolbarViewModel(IMessageBoxService messageBoxService, ICommonSettingsService settingsService)
    {
        this.IsVisible = false;

        _messageBoxService = messageBoxService;
        _settingService = settingsService;

        DeviceListCommand = new DelegateCommand(DeviceSelection);

        // Resolved from the container instead of injected.
        _deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
        _deviceService.QCheckAvailabilityChanged += _deviceService_QCheckAvailabilityChanged;
        _deviceService.Q21EEGDeviceAvailabilityEventHandler += _deviceServiceOnQ21EEGDeviceAvailabilityEventHandler;
        _deviceService.LSLSourceAvailabilityEventHandler += _deviceService_LSLSourceAvailabilityEventHandler;
        QCheckContent = "Impedance";

        StartImpedanceCommand = new DelegateCommand(_startImpedance);
    }
    #endregion
    #region Methods
    /// <summary>
    /// Checks three cases: nothing capable gives a disabled "Impedance" button, a QCheck device
    /// gives "QCheck", and impedance-capable Q21 devices alone give "Impedance". QCheck wins when
    /// both are present.
    /// </summary>
    private void _updateImpedanceButtonStatus()
    {
        bool QcheckAvailable = _deviceService.AnyQCheckDevice();
        bool Q21WithImpedance = _deviceService.AreAllQ21DevicesImpedanceCapable();
        IsImpedanceAvailable = QcheckAvailable || Q21WithImpedance;
        RaisePropertyChanged("IsImpedanceAvailable");
        if (!IsImpedanceAvailable)
        {
            QCheckContent = "Impedance";
            QCheckTooltip = "No QCheck device, Q21 with Impedance measurement capability detected.";
        }
        else if (QcheckAvailable)
        {
            QCheckContent = "QCheck";
            QCheckTooltip = "QCheck device found. Click to open the impedance measurement window";
        }
        else if (Q21WithImpedance)
        {
            QCheckContent = "Impedance";
            QCheckTooltip = "Q21 with impedance capability detected. Click to open the impedance measurement window.";
        }

        RaisePropertyChanged("QCheckContent");
        RaisePropertyChanged("QCheckTooltip");
    }

    private void _deviceService_QCheckAvailabilityChanged(object sender, EventArgs e) => _updateImpedanceButtonStatus();

    private void DeviceSelection()
    {
        // A new dialog is made on each click; its lists are filled before showing because
        // ShowDialog blocks until the user closes it.
        _deviceSelectionWindow = new DeviceSelectionWindow();
        _deviceSelectionWindow.RefreshNordenixDeviceList();
        _deviceSelectionWindow.RefreshLSLSourceDeviceList(_deviceService.StreamDevices);
        App.BindPopupToMainWindow(_deviceSelectionWindow);
        _deviceSelectionWindow.ShowDialog();
        // Cleared once the dialog closes, so later events no longer try to refresh a closed
        // window.
        _deviceSelectionWindow = null;
        _setDeviceInfoText();

        //Announce to the system that data source has been changed
        var eventAgregator = ContainerLocator.Current.Resolve<IEventAggregator>();
        // Published on every close, whether or not the user actually changed the source.
        eventAgregator.GetEvent<SelectedDataSourceChangedEvent>().Publish();
    }

    private void _deviceServiceOnQ21EEGDeviceAvailabilityEventHandler(object sender, MelroTorDeviceUpdateEventArgs e)
    {
        // Any Q21 availability change forces the selected source back to Nordenix, overriding a
        // user's LSL choice.
        EEGDeviceSelectionType deviceSelectionType = EEGDeviceSelectionType.Nordenix;
        _deviceService.SetSelectedEEGSource(deviceSelectionType);
        // Only updates the open dialog's selected button; the stored source was already set on the
        // line above.
        _changeDeviceSelectionWindow(deviceSelectionType);

        _setDeviceInfoText();
        // Null-conditional because these events also arrive while no dialog is open.
        _deviceSelectionWindow?.RefreshNordenixDeviceList();
        _updateImpedanceButtonStatus();
    }

    /// <summary>
    /// Unlike the Q21 handler, this one never changes the stored source; it only moves the dialog's
    /// selection and refreshes its stream list from the event.
    /// </summary>
    private void _deviceService_LSLSourceAvailabilityEventHandler(object sender, LSLSourceDeviceUpdateEventArgs e)
    {
        EEGDeviceSelectionType deviceSelectionType = EEGDeviceSelectionType.LSLSource;
        _changeDeviceSelectionWindow(deviceSelectionType);
        _deviceSelectionWindow?.RefreshLSLSourceDeviceList(e.StreamInfos);
        _updateImpedanceButtonStatus();
    }

    private void _changeDeviceSelectionWindow(EEGDeviceSelectionType deviceSelectionType)
    {
        if (_deviceSelectionWindow != null)
        {
            // Invoke runs the call on the UI thread and waits for it to finish, so it works
            // whichever thread raised the device event.
            App.Current.Dispatcher.Invoke(() => _deviceSelectionWindow.SetSelectedDeviceButton(deviceSelectionType));
        }
    }

    private void _startImpedance()
    {
        // Monitoring is stopped before the impedance window opens; this method does not restart
        // it.
        _deviceService.StopMonitoring();

        try
        {
            var qCheckWindow = new QCheckWindow(_messageBoxService, _deviceService, App.SimulateNFDevices);
            App.BindPopupToMainWindow(qCheckWindow);
            qCheckWindow.ShowDialog();
        }
        catch (Exception ex)
        {
            // A null result means the exception is not one the app recognises, and it is rethrown
            // with its stack intact. Recognised ones are shown through the dispatcher without
            // waiting, and then the device list is refreshed.
            var specialUserNotification = SpecialExceptionUserNotifications.FindSpecialException(ex);
            if (specialUserNotification != null)
            {
                App.Current.Dispatcher.InvokeAsync(() => _messageBoxService.ShowError(specialUserNotification.UserMsg, specialUserNotification.Caption));
                _deviceService.RefreshNFDevices();
            }
            else
            {
                throw;
            }
        }
    }
    #endregion
    private void _setDeviceInfoText()
    {
        String str = _deviceService.GetSelectedDeviceInfo();
        UpdateDeviceInfoText(str);
    }

    /// <summary>
    /// A null or empty name is shown as "No-Device".
    /// </summary>
    private void UpdateDeviceInfoText(string deviceName)
    {
        // Here you can update your UI properties or elements with the new data
        if (!string.IsNullOrEmpty(deviceName))
        {
            DeviceInfoText = deviceName;
        }
        else
        {
            DeviceInfoText = "No-Device";
        }
        RaisePropertyChanged(nameof(DeviceInfoText));

    }
}
