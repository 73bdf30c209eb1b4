/*
 * Edits signal filter settings (notch type and bandwidth, band-pass on/off, FMin and FMax) in
 * popup copies that are validated on every change and committed to the view manager only on Apply.
 * Each popup setter calls OnChangeInPopup. It compares the copies with
 * ViewManager.FilteringOptions and enables Apply only when something differs and
 * FilterHelper.Validate accepts the values against a limit derived from the sampling rate.
 * Applying clamps FMax, stores the options, reapplies filtering and montage, and publishes
 * FilteringAndMontageOptionsChanged except on a recording-mode change. A device change reloads the
 * committed options and applies them again.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.ErrorHandling;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.Toolbars;
using MelroTor.WPF.ViewModels.Base;
using Prism.Commands;
using Prism.Ioc;

namespace MelroTor.WPF.ViewModels.ToolbarTrays
{
    public class FilteringToolbarViewModel : MelroTorViewComponent<FilteringAndMontageToolbarViewManager>
    {
        public DelegateCommand OnApplyCommand { get; }
        public DelegateCommand PopupOpenedCommand { get; }
        public DelegateCommand PopupClosedCommand { get; }
        public DelegateCommand ResetCommand { get; }
        public bool IsApplyEnabled { get; set; }

        public string Summarize { get; set; }

        /// <summary>
        /// The services are resolved before GetOptions because setting the popup values runs
        /// validation, which in recording mode reads the sampling rate from the device service.
        /// </summary>
        public FilteringToolbarViewModel()
        {
            OnApplyCommand = new DelegateCommand(_applyFiltering);
            PopupOpenedCommand = new DelegateCommand(PopupOpened);
            PopupClosedCommand = new DelegateCommand(PopupClosed);
            ResetCommand = new DelegateCommand(_resetFiltering);
            _deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
            _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
            GetOptions();
        }


        /// <summary>
        /// Reloading and then applying clamps FMax against the new device's sampling rate, and the
        /// change is published.
        /// </summary>
        protected override void CommonInterComponentEventSubscription(CommonInterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.SelectedDeviceChanged)
            {
                GetOptions();
                _applyFiltering();
            }
        }

        /// <summary>
        /// Passing false applies the options without publishing FilteringAndMontageOptionsChanged.
        /// </summary>
        protected override void InterComponentEventSubscription(InterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
            {
                _applyFiltering(false);
            }
        }



        #region bind

        private NotchType _notchTypeInPopup;

        /// <summary>
        /// Each popup setter notifies its binding and reruns OnChangeInPopup, so Apply and the
        /// error text follow every edit.
        /// </summary>
        public NotchType NotchTypeInPopup
        {
            get => _notchTypeInPopup;
            set
            {
                _notchTypeInPopup = value;
                RaisePropertyChanged(nameof(NotchTypeInPopup));
                RaisePropertyChanged(nameof(IsNotchEnabled));
                OnChangeInPopup();
            }
        }


        private bool _bandPassEnabledInPopup;

        public bool BandPassEnabledInPopup
        {
            get => _bandPassEnabledInPopup;
            set
            {
                _bandPassEnabledInPopup = value;
                RaisePropertyChanged(nameof(BandPassEnabledInPopup));
                OnChangeInPopup();
            }
        }


        private double _fMinInPopup;

        public double FMinInPopup
        {
            get => _fMinInPopup;
            set
            {
                _fMinInPopup = value;
                RaisePropertyChanged(nameof(FMinInPopup));
                OnChangeInPopup();
            }
        }

        private double _fMaxInPopup;

        public double FMaxInPopup
        {
            get => _fMaxInPopup;
            set
            {
                _fMaxInPopup = value;
                RaisePropertyChanged(nameof(FMaxInPopup));
                OnChangeInPopup();
            }
        }
        private NotchBandwidth _notchBandwidthInPopup;

        public NotchBandwidth NotchBandwidthInPopup
        {
            get => _notchBandwidthInPopup;
            set
            {
                _notchBandwidthInPopup = value;
                RaisePropertyChanged(nameof(NotchBandwidthInPopup));
                OnChangeInPopup();
            }
        }

        /// <summary>
        /// Bridges the enum and the double used by the filter options. The setter truncates first,
        /// so 1.9 becomes enum value 1, and an integer with no matching member is stored without
        /// error.
        /// </summary>
        private double _notchBandwidthInPopupDouble
        {
            get
            { return (int)NotchBandwidthInPopup; }

            set { NotchBandwidthInPopup = (NotchBandwidth)(int)value; }
        }

        public bool IsNotchEnabled => NotchTypeInPopup != NotchType.None;

        #endregion

        private int _samplingRate =>
            ViewManager.IsRecordingMode ?
                _deviceService.GetCurrentSamplingRate() :
                ViewManager.SamplingRate;

        /// <summary>
        /// Uses integer division: 250 Hz gives 250/2 − 1 = 124, and 255 Hz also gives 124.
        /// </summary>
        private int _maxFMaxValue => (_samplingRate / 2) - 1;

        public string ErrorMessage { get; set; }

        /// <summary>
        /// The five comparisons only decide isModified. Validation runs regardless, so an unchanged
        /// but invalid setting still shows its error while Apply stays off.
        /// </summary>
        private void OnChangeInPopup()
        {
            var currOptions = ViewManager.FilteringOptions;
            bool isModified = false;
            if (currOptions.NotchType != NotchTypeInPopup)
            {
                isModified = true;
            }
            if (currOptions.BandPassEnabled != BandPassEnabledInPopup)
            {
                isModified = true;
            }
            if (currOptions.FMin != FMinInPopup)
            {
                isModified = true;
            }
            if (currOptions.FMax != FMaxInPopup)
            {
                isModified = true;
            }
            if (currOptions.NotchBandwidth != _notchBandwidthInPopupDouble)
            {
                isModified = true;
            }

            var isValid = FilterHelper.Validate(
                new FilterPackIIRSettings(NotchTypeInPopup, BandPassEnabledInPopup, FMinInPopup, FMaxInPopup, true, _notchBandwidthInPopupDouble),
                _maxFMaxValue,
                out var msg);

            ErrorMessage = isValid ? "" : msg;
            RaisePropertyChanged(nameof(ErrorMessage));

            IsApplyEnabled = isModified & isValid;
            RaisePropertyChanged(nameof(IsApplyEnabled));
        }

        private void PopupClosed()
        {
        }


        /// <summary>
        /// Copies the committed options into the popup; each setter reruns OnChangeInPopup.
        /// Afterwards Apply is forced off, the error text is cleared and the summary is rebuilt
        /// from the loaded values.
        /// </summary>
        private void GetOptions()
        {
            var options = ViewManager.FilteringOptions;
            NotchTypeInPopup = options.NotchType;
            BandPassEnabledInPopup = options.BandPassEnabled;
            FMinInPopup = options.FMin;
            FMaxInPopup = options.FMax;
            _notchBandwidthInPopupDouble = options.NotchBandwidth;
            IsApplyEnabled = false;
            RaisePropertyChanged(nameof(IsApplyEnabled));
            ErrorMessage = "";
            RaisePropertyChanged(nameof(ErrorMessage));
            UpdateSummarize();
        }

        /// <summary>
        /// Reopening the popup discards any edits that were never applied.
        /// </summary>
        private void PopupOpened()
        {
            GetOptions();
        }

        /// <summary>
        /// Only the popup values change; nothing is committed, and the summary keeps showing the
        /// committed options until Apply.
        /// </summary>
        private void _resetFiltering()
        {
            var defaults = BasicFilteringOptions.DefaultOptions();
            NotchTypeInPopup = defaults.NotchType;
            BandPassEnabledInPopup = defaults.BandPassEnabled;
            FMinInPopup = defaults.FMin;
            FMaxInPopup = defaults.FMax;
            _notchBandwidthInPopupDouble = defaults.NotchBandwidth;
        }

        private void _applyFiltering()
        {
            _applyFiltering(true);
        }

        private void _applyFiltering(bool publishEvent)
        {
            // FMax is clamped to the limit, and FMin is lowered to stay at least 3 Hz below it: at
            // 250 Hz, FMax 200 becomes 124, and FMin 123 becomes 121.
            if (FMaxInPopup > _maxFMaxValue)
            {
                var msg = "FMax cannot exceed half of the sampling rate. It has been adjusted to the maximum permissible value. ";

                FMaxInPopup = _maxFMaxValue;
                if (FMinInPopup + 3 > FMaxInPopup)
                {
                    FMinInPopup = FMaxInPopup - 3;
                    msg += "FMin has been adjusted to ensure a valid range.";
                }

                _messageBoxService.ShowInformation(msg, "Filter Changed");
            }

            // Invalid settings return silently here; the popup's ErrorMessage is the only
            // feedback.
            var isValid = FilterHelper.Validate(
                new FilterPackIIRSettings(NotchTypeInPopup, BandPassEnabledInPopup, FMinInPopup, FMaxInPopup, true, _notchBandwidthInPopupDouble),
                _maxFMaxValue,
                out _);

            if (!isValid)
            {
                return;
            }
            
            // The bypass flag comes from the current IsApplyingFiltering, so applying new values
            // keeps the existing bypass state.
            ViewManager.SetFilteringOptions(
                new BasicFilteringOptions(NotchTypeInPopup, BandPassEnabledInPopup, FMinInPopup, FMaxInPopup, true, _notchBandwidthInPopupDouble, !IsApplyingFiltering));

            ViewManager.UpdateByPassingOption(!IsApplyingFiltering);
            
            IsApplyEnabled = false;
            UpdateSummarize();
            RaisePropertyChanged(nameof(IsApplyEnabled));

            // Filtering and montage are reapplied only after the new options and bypass flag are
            // stored.
            ViewManager.ReApplyFilteringAndMontageOptions();

            NordenixLogHelper.AddUserAction("Filter Applied");
            if (publishEvent)
            {
                EventAggregator
                    .GetEvent<CommonInterComponentEvent>()
                    .Publish(new CommonInterComponentEventArgs
                    {
                        EventType = Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.FilteringAndMontageOptionsChanged

                    });
            }
        }

        /// <summary>
        /// Built from the popup values: band-pass 0.5 to 40 with the notch off gives "0.5-40 Hz,
        /// Notch Off", and with band-pass off the text starts "BP Disabled".
        /// </summary>
        private void UpdateSummarize()
        {
            Summarize =
                (BandPassEnabledInPopup
                    ? $"{FMinInPopup}-{FMaxInPopup} Hz"
                    : "BP Disabled") +
                    ", Notch " +
                    (NotchTypeInPopup == NotchType.None
                        ? "Off"
                        : NotchTypeInPopup.GetDescription());

            RaisePropertyChanged(nameof(Summarize));
        }

        /// <summary>
        /// True when the committed options are not bypassed. The setter flips only the bypass flag,
        /// reapplies and publishes, leaves the popup values untouched and raises no change
        /// notification for itself.
        /// </summary>
        public bool IsApplyingFiltering
        {
            get =>
                !ViewManager.FilteringOptions.ByPassFiltering;
            set
            {
                ViewManager.UpdateByPassingOption(!value);
                ViewManager.ReApplyFilteringAndMontageOptions();
                EventAggregator
                    .GetEvent<CommonInterComponentEvent>()
                    .Publish(new CommonInterComponentEventArgs
                    {
                        EventType =
                            Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.FilteringAndMontageOptionsChanged
                    });
            }
        }

        private readonly IDeviceService _deviceService;
        private readonly IMessageBoxService _messageBoxService;
    }
}
