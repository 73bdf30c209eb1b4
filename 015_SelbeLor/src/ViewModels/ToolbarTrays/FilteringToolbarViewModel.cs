/*
 * Edits and applies the ERP filter settings: notch type, notch bandwidth and band-pass range. Each
 * editable setter calls OnChangeInPopup. That method builds candidate settings, checks whether
 * they differ from the stored ones, and validates them against the highest allowed FMax. The
 * result sets ErrorMessage and IsApplyEnabled. _getOptions reloads the stored settings on
 * construction, when the popup opens and when an identity is being applied. Applying clamps the
 * range, stores the settings, passes them to the data processing service, refreshes the summary
 * and publishes a change event.
 */
using System;
using Prism.Commands;
using Prism.Events;
using Nordenix.CoreUtils;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;



using Nordenix.Common.WPF.Interfaces;


using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Models.ViewManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.Presenter.Interfaces;

namespace SelbeLor.ViewModels.ToolbarTrays;

public class FilteringToolbarViewModel : NordenixCommonViewComponent<NFViewManagerBase>
{
    readonly ICommonSettingsService _settingsService;
    readonly IEventAggregator _eventAggregator;
    readonly IDeviceService _deviceService;
    readonly IMessageBoxService _messageBoxService;
    readonly IDataProcessingService _dataProcessingService;
    private NotchType _notchType;
    private bool _bandPassEnabled;
    private double _fMin;
    private double _fMax;
    private NotchBandwidth _notchBandwidth;

    public DelegateCommand OnApplyCommand { get; }
    public DelegateCommand PopupOpenedCommand { get; }
    public DelegateCommand PopupClosedCommand { get; }
    public DelegateCommand ResetCommand { get; }
    public NotchType NotchType
    {
        get => _notchType;
        set
        {
            _notchType = value;
            OnChangeInPopup();
            RaisePropertyChanged(nameof(NotchType));
            RaisePropertyChanged(nameof(IsNotchEnabled));
        }
    }
    public bool BandPassEnabled
    {
        get => _bandPassEnabled;
        set
        {
            _bandPassEnabled = value;
            OnChangeInPopup();
            RaisePropertyChanged(nameof(BandPassEnabled));
        }
    }
    public double FMin
    {
        get => _fMin;
        set
        {
            _fMin = value;
            OnChangeInPopup();
            RaisePropertyChanged(nameof(FMin));
        }
    }
    public double FMax
    {
        get => _fMax;
        set
        {
            _fMax = value;
            OnChangeInPopup();
            RaisePropertyChanged(nameof(FMax));
        }
    }
    public NotchBandwidth NotchBandwidth
    {
        get => _notchBandwidth;
        set
        {
            _notchBandwidth = value;
            RaisePropertyChanged(nameof(NotchBandwidth));
            OnChangeInPopup();
        }
    }
    /// <summary>
    /// Bridges the enum and a double through int, so a value such as 50.7 is cut to 50 before the
    /// enum cast.
    /// </summary>
    double _notchBandwidthDouble
    {
        get => (int)NotchBandwidth;
        //use this when double value change. e.g slider value
        set => NotchBandwidth = (NotchBandwidth)(int)value;
    }
    /// <summary>
    /// Notified from the NotchType setter, since it derives from that value.
    /// </summary>
    public bool IsNotchEnabled => NotchType != NotchType.None;
    public string ErrorMessage { get; set; }
    public bool IsApplyEnabled { get; set; }
    /// <summary>
    /// Apply is enabled only when the candidate settings are valid and differ from the stored ones.
    /// During _getOptions or a reset, each setter runs this on partly updated values; only the last
    /// call sees them all.
    /// </summary>
    private void OnChangeInPopup()
    {
        var newSettings = new FilterPackIIRSettings(NotchType, BandPassEnabled, FMin, FMax, true, _notchBandwidthDouble);
        var fitlteringOptionsNotChanged = _settingsService.ERPFiltering.Equals(newSettings);
        var valid = FilterHelper.Validate(
            newSettings,
            _maxFMaxValue,
            out var msgInvalid);
        ErrorMessage = valid ? "" : msgInvalid;
        RaisePropertyChanged(nameof(ErrorMessage));
        IsApplyEnabled = !fitlteringOptionsNotChanged && valid;
        RaisePropertyChanged(nameof(IsApplyEnabled));
    }

    public FilteringToolbarViewModel(
        ICommonSettingsService settingsService,
        IEventAggregator eventAggregator,
        IDeviceService deviceService,
        IMessageBoxService messageBoxService,
        IDataProcessingService dataProcessingService)
    {
        _settingsService = settingsService;
        _eventAggregator = eventAggregator;
        _deviceService = deviceService;
        _messageBoxService = messageBoxService;
        _dataProcessingService = dataProcessingService;
        OnApplyCommand = new DelegateCommand(_applyFiltering);
        PopupOpenedCommand = new DelegateCommand(_popupOpened);
        PopupClosedCommand = new DelegateCommand(_popupClosed);
        ResetCommand = new DelegateCommand(_resetFiltering);

        _getOptions();
    }

    /// <summary>
    /// Only the IdentityApplying event type is handled; all other event types are ignored.
    /// </summary>
    protected override void CommonInterComponentEventSubscription(CommonInterComponentEventArgs eventArgs)
    {
        // Filtering is reapplied when the identity is applied, using the stored settings reloaded
        // into this view model.
        if (eventArgs.EventType == CommonInterComponentEventType.IdentityApplying)
        {
            _getOptions();
            _applyFiltering();
        }
    }

    public string Summarize
    {
        get; set;
    }
    private void _popupClosed() { }

    /// <summary>
    /// Assigning through the properties, not the fields, raises notifications and revalidates after
    /// each value.
    /// </summary>
    private void _getOptions()
    {
        NotchType = _settingsService.ERPFiltering.NotchType;
        BandPassEnabled = _settingsService.ERPFiltering.BandPassEnabled;
        FMin = _settingsService.ERPFiltering.FMin;
        FMax = _settingsService.ERPFiltering.FMax;
        _notchBandwidthDouble = _settingsService.ERPFiltering.NotchBandwidth;
        UpdateSummarize();
    }

    private void _popupOpened()
    {
        _getOptions();
    }

    /// <summary>
    /// Integer division: a 500 Hz sampling rate gives 500 / 2 - 1 = 249, and 251 Hz gives 125 - 1 =
    /// 124.
    /// </summary>
    private int _maxFMaxValue => _deviceService.GetCurrentSamplingRate() / 2 - 1;

    public override string Header => string.Empty;


    /// <summary>
    /// Loads the factory defaults into the editor only; nothing is stored or applied until Apply
    /// runs.
    /// </summary>
    private void _resetFiltering()
    {
        var defaultValue = FilterPackIIRSettings.FactoryDefault();
        NotchType = defaultValue.NotchType;
        BandPassEnabled = defaultValue.BandPassEnabled;
        FMin = defaultValue.FMin;
        FMax = defaultValue.FMax;
        _notchBandwidthDouble = defaultValue.NotchBandwidth;
    }

    private void _applyFiltering()
    {
        // Clamps FMax and keeps FMin at least 3 below it. At 500 Hz, with FMax 300 and FMin 248,
        // FMax becomes 249 and FMin becomes 246.
        if (FMax > _maxFMaxValue)
        {
            var message =
                "FMax cannot exceed half of the sampling rate. It has been adjusted to the maximum permissible value. ";
            FMax = _maxFMaxValue;
            if (FMin + 3 > FMax)
            {
                FMin = FMax - 3;
                message += "FMin has been adjusted to ensure a valid range.";
            }

            _messageBoxService.ShowInformation(message, "Filter Changed");
        }
        var newSettings = new BasicFilteringOptions(
            NotchType,
            BandPassEnabled,
            FMin,
            FMax,
            true,
            _notchBandwidthDouble,
            false);
        // Stored first, then pushed to processing; the event afterwards tells other components the
        // options changed.
        _settingsService.ERPFiltering = newSettings;
        _dataProcessingService.SetFilteringOptions(newSettings);
        UpdateSummarize();
        _eventAggregator.GetEvent<CommonInterComponentEvent>()
            .Publish(
                new CommonInterComponentEventArgs
                {
                    EventType = CommonInterComponentEventType.FilteringAndMontageOptionsChanged
                });
    }

    private void UpdateSummarize()
    {
        // Builds text such as "1-30 Hz, Notch Off", or "BP Disabled, Notch " followed by the notch
        // type's description.
        Summarize = (BandPassEnabled ? $"{FMin}-{FMax} Hz" : "BP Disabled")
                    + ", Notch "
                    + (NotchType == NotchType.None
                        ? "Off"
                        : NotchType.GetDescription());
        RaisePropertyChanged(nameof(Summarize));
    }
}
