/*
 * Backs the toolbar area: it decides which toolbar trays are visible, tracks whether a recording
 * is playing and whether the EEG plot is loaded, and pushes a channel layout to the document
 * service while recording mode is on. Tray visibility starts from the saved context-menu
 * configuration merged with each tray's default. The visibility command writes that configuration
 * back to settings, and the Selected flags are then recomputed from it. Device, playback and LSL
 * availability events, and a switch into recording mode, all lead into SetChannelInfo. Services
 * are resolved from the Prism container in the constructor, and their event subscriptions are
 * removed in Dispose.
 */
using Nordenix.CoreUtils.Devices;
using MelroTor.WPF.Models.Events;
using Zalbezo.Common.ViewModels.Base;
using System.Linq;
using System.Collections.Generic;
using System;
using Prism.Commands;
using Prism.Ioc;
using MelroTor.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Consts;
using Nordenix.Common.WPF.Models.Dtos;
using Nordenix.Common.WPF.Interfaces;
using MelroTor.Scenarios.Models;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.License;
using Zalbezo.Common.DataTypes;
using MelroTor.Presenter.Interfaces;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.WPF.Models.ViewManagers.Base;

namespace MelroTor.WPF.ViewModels
{
    public class ToolbarsViewModel : MelroTorViewComponent<NFViewManagerBase>
    {
        /// <summary>
        /// Reads no menu state of its own; it persists whatever IsSelected values ContextMenuList
        /// holds when it fires, then recomputes the Selected flags.
        /// </summary>
        public RelayCommand ChangeVisibilityCommand { get; set; }
            
        /// <summary>
        /// A null path is ignored; otherwise the action is logged and the docking layout, resolved
        /// on each call, performs the navigation.
        /// </summary>
        public DelegateCommand<string> NavigateCommand { get; }
        /// <summary>
        /// These flags are plain auto-properties, so bindings only see a change because
        /// UpdateToolbarVisibility raises PropertyChanged for each one.
        /// </summary>
        public bool SelectedMarker { get; set; }
        public bool SelectedRecording { get; set; }
        public bool SelectedFiltering { get; set; }
        public bool SelectedDevices { get; set; }
        public bool SelectedMontage { get; set; }
        public bool SelectedChartStyling { get; set; }
        public bool SelectedAnalyze { get; set; }
        public bool IsLicenseActivated
        {
            get { return _licenseService.IsLicenseActivated; }
        }

        /// <summary>
        /// Read from the runtime configuration on every access; it gates the Analyze tray.
        /// </summary>
        public bool IsLegacyMode => NordenixRuntimeConfiguration.Mode == NordenixMode.ModeLegacy;

        readonly IRecordingService  _recordingService;
        readonly ILicenseService _licenseService;
        readonly ICommonSettingsService _settingsService;
        readonly IDeviceService _deviceService;
        readonly IDocumentService _documentService;

        public ToolbarsViewModel()
        {
            ChangeVisibilityCommand = new RelayCommand(ChangeVisibilityCommandHandler);
            NavigateCommand = new DelegateCommand<string>(Navigate);
            // Resolution goes through ContainerLocator, so the Prism container must be set up
            // before this view model is constructed.
            _recordingService = ContainerLocator.Current.Resolve<IRecordingService>();
            _recordingService.PlayStopStateChangedEvent += _recordingService_PlayStopStateChangedEvent;
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            _licenseService = ContainerLocator.Current.Resolve<ILicenseService>();
            _deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
            _documentService = ContainerLocator.Current.Resolve<IDocumentService>();
            _deviceService.PlaybackOptionsChanged += _deviceService_PlaybackOptionsChanged;
            _deviceService.Q21EEGDeviceAvailabilityEventHandler += _deviceServiceQ21EEGDeviceAvailabilityEventHandler;
            _deviceService.LSLSourceAvailabilityEventHandler += _deviceServiceLSLSourceAvailabilityEventHandler;
            // Must follow the service resolution above, because it reads the settings service.
            SetToolbarContextMenuConfiguration();
            // Bindings read IsRecordingMode from the view manager once this notification is
            // raised.
            RaisePropertyChanged(nameof(IsRecordingMode));
        }

        private void Navigate(string navigatePath)
        {
            if (navigatePath == null) return;
            NordenixLogHelper.AddUserAction("Navigate: " + navigatePath);
            var layout = ContainerLocator.Current.Resolve<IDockingLayout>();
            layout.Navigate(navigatePath);
        }
        public void SetToolbarContextMenuConfiguration()
        {
            var contextMenuItems = _settingsService.ToolbarContextMenuConfig;

            // The list is rebuilt from the tray catalogue, so saved entries whose titles are no
            // longer in the catalogue are dropped, and new trays appear with their defaults.
            ContextMenuList = new List<ToolbarContextMenuDto>();
            foreach (var trayName in EEGToolbarTrayNames.GetAll())
            {
                ContextMenuList.Add(
                    new ToolbarContextMenuDto
                    {
                        Order = trayName.Order,
                        Title = trayName.Title,
                        IsSelected = contextMenuItems.Any(s => s.Title.Equals(trayName.Title))
                            ? contextMenuItems.FirstOrDefault(s => s.Title.Equals(trayName.Title)).IsSelected
                            : trayName.IsSelected
                    });
            }

            RaisePropertyChanged(nameof(ContextMenuList));
            UpdateToolbarVisibility();
        }

        private void ChangeVisibilityCommandHandler()
        {
            UpdateToolbarContextMenuConfiguration();
        }
        private void UpdateToolbarContextMenuConfiguration()
        {
            // Persisting comes before the refresh, so settings and the visible trays reflect the
            // same list.
            _settingsService.ToolbarContextMenuConfig = ContextMenuList;
            UpdateToolbarVisibility();
        }
        private void UpdateToolbarVisibility()
        {
            // Returns the IsSelected value of the first menu entry whose Title equals the given
            // key.
            bool IsSelected(string title) => ContextMenuList.FirstOrDefault(x=>x.Title == title).IsSelected;

            SelectedRecording = IsSelected(EEGToolbarTrayNames.Recording.Key);
            SelectedFiltering = IsSelected(EEGToolbarTrayNames.Filtering.Key);
            SelectedDevices = IsSelected(EEGToolbarTrayNames.Devices.Key);
            SelectedMontage = IsSelected(EEGToolbarTrayNames.Montage.Key);
            SelectedMarker = IsSelected(EEGToolbarTrayNames.Marker.Key);
            SelectedChartStyling = IsSelected(EEGToolbarTrayNames.ChartStyling.Key);
            // The Analyze tray is shown only in legacy mode, even when its menu entry is selected.
            SelectedAnalyze = IsSelected(EEGToolbarTrayNames.Analyze.Key) && IsLegacyMode;
            RaisePropertyChanged(nameof(SelectedRecording));
            RaisePropertyChanged(nameof(SelectedFiltering));
            RaisePropertyChanged(nameof(SelectedDevices));
            RaisePropertyChanged(nameof(SelectedMontage));
            RaisePropertyChanged(nameof(SelectedMarker));
            RaisePropertyChanged(nameof(SelectedChartStyling));
            RaisePropertyChanged(nameof(SelectedAnalyze));
        }

        /// <summary>
        /// Only the recording service's play/stop event changes this value.
        /// </summary>
        public bool IsRecordingPlaying { get; set; }

        /// <summary>
        /// Computed from the view manager; notification is raised at construction and on
        /// RecordingModeChanged.
        /// </summary>
        public bool IsRecordingMode => ViewManager.IsRecordingMode;

        /// <summary>
        /// Changed only by the WindowLoaded and WindowUnLoaded handling below.
        /// </summary>
        public bool IsEEGActive { get; set; }

        public List<ToolbarContextMenuDto> ContextMenuList { get; set; }

        private void _recordingService_PlayStopStateChangedEvent(object sender, PlayStopStateEventModel e)
        {
            // Only Playing counts as playing; a pause or a stop does not.
            IsRecordingPlaying = e.NewState == PlayStopState.Playing;
            RaisePropertyChanged(nameof(IsRecordingPlaying));
        }

        /// <summary>
        /// All three device handlers ignore their arguments and recompute the whole channel layout.
        /// </summary>
        private void _deviceServiceQ21EEGDeviceAvailabilityEventHandler(object sender, MelroTorDeviceUpdateEventArgs e)
        {
            SetChannelInfo();
        }

        private void _deviceService_PlaybackOptionsChanged(object sender, PlaybackOptionsChangedArgs e)
        {
            SetChannelInfo();
        }

        private void _deviceServiceLSLSourceAvailabilityEventHandler(object sender, LSLSourceDeviceUpdateEventArgs e)
        {
            SetChannelInfo();
        }

        private void SetChannelInfo()
        {
            // Outside recording mode, nothing is sent to the document service.
            if (!IsRecordingMode)
                return;
            // Before any channel map exists, HR is included by default. Once a map exists, HR is
            // included only if the map has an HR channel index of zero or more.
            var viewOpts = new MontageOutputSetting { IncludeHR = _documentService.ChannelMap != null ? _documentService.HRChannelIndex >= 0 : true };
            // For playback, the document service receives the device service's channel list
            // instead of the options built here.
            if(_deviceService.SelectedEEGSource == EEGDeviceSelectionType.Playback)
            {
                viewOpts.OutputView = _deviceService.PlaybackFile.SupportsViewA ? ChannelViewType.ViewA : ChannelViewType.Unknown;
                viewOpts.IncludeHR = _deviceService.PlaybackFile.HasHRChannel;
                _documentService.SetChannelInfo(_deviceService.GetChannels());
                return;
            }
            if (_deviceService.SelectedEEGSource == EEGDeviceSelectionType.LSLSource)
            {
                // A missing LSL channel map counts as having no HR channel.
                viewOpts.IncludeHR = _deviceService.LSLChannelMapInfo?.HRExists == true;
                viewOpts.OutputView = ChannelViewType.Unknown;
                _documentService.SetChannelInfo(viewOpts);
                return;
            }
            // For a local device, a null list or a count of zero or one gives ViewA, and two or
            // more devices give ViewAAndB.
            if (_deviceService.GetQ21EEGDevices() == null || _deviceService.GetQ21EEGDevices().Count <=1)
                viewOpts.OutputView = ChannelViewType.ViewA;
            else
                viewOpts.OutputView = ChannelViewType.ViewAAndB;
            _documentService.SetChannelInfo(viewOpts);
        }

        protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            base.OnInterComponentEvent(eventArgs);
            // For this event, Data is cast to bool and is true when entering recording mode.
            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
            {
                if ((bool)eventArgs.Data)
                {
                    // The channel layout is pushed only when entering recording mode; leaving it
                    // just refreshes the binding below.
                    SetChannelInfo();
                }
                RaisePropertyChanged(nameof(IsRecordingMode));
            }
        }

        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            base.OnCommonInterComponentEvent(eventArgs);
            if (eventArgs.EventType == CommonInterComponentEventType.WindowLoaded)
            {
                // A loaded view is recognised as the EEG plot by its type's full name, so
                // renaming or moving that view model's namespace breaks this check.
                var isEEG = eventArgs.Data.GetType().FullName.Contains("ViewModels.EEGPlot");
                // Loading a non-EEG view leaves IsEEGActive unchanged; only the EEG plot's
                // WindowUnLoaded clears it.
                if (isEEG)
                {
                    IsEEGActive = isEEG;
                    RaisePropertyChanged(nameof(IsEEGActive));
                }
            }
            if (eventArgs.EventType == CommonInterComponentEventType.WindowUnLoaded && eventArgs.Data != null )
            {
                // WindowUnLoaded carrying the EEG plot view model means the plot is no longer shown,
                // so the EEG-only tools are disabled.
                if ( eventArgs.Data.GetType().FullName?.Contains("ViewModels.EEGPlot") ?? false)
                {
                    IsEEGActive = false;
                    RaisePropertyChanged(nameof(IsEEGActive));

                }
            }
        }

        public override void Dispose()
        {
            // Removing the handlers means the services no longer hold references to this view
            // model or call into it after disposal.
            base.Dispose();
            _recordingService.PlayStopStateChangedEvent -= _recordingService_PlayStopStateChangedEvent;
            _deviceService.PlaybackOptionsChanged -= _deviceService_PlaybackOptionsChanged;
            _deviceService.Q21EEGDeviceAvailabilityEventHandler -= _deviceServiceQ21EEGDeviceAvailabilityEventHandler;
            _deviceService.LSLSourceAvailabilityEventHandler -= _deviceServiceLSLSourceAvailabilityEventHandler;
        }
    }
}
