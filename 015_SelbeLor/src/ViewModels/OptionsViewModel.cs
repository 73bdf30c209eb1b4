/*
 * Presents the task settings held by ICommonSettingsService as bindable properties for the options
 * page, and adds cache, temporary-recording and licence handling. Most properties pass straight
 * through to the service and raise no notification of their own. Bindings are refreshed instead by
 * _raisePropertChanges, which runs when the service raises CommonSettingsChangedEvent or after a
 * reset, and by the command handlers that cap percentages and write values back. The cache size is
 * computed on each read and re-announced when TopMenuHideEvent reports the menu shown and after
 * the cache is emptied. Leaving the page publishes LicenceActivatedEvent whenever a licence is
 * active.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.ViewModels;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.Scenarios;
using Nordenix.Common.License;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.ViewModels.License;
using SelbeLor.Controllers;
using SelbeLor.Models;
using SelbeLor.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace SelbeLor.ViewModels
{
    public class OptionsViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Set on the first OnNavigatedTo and never cleared, so later navigations to this same
        /// instance return early.
        /// </summary>
        private bool _didNavigatedBefore;
        private readonly ICommonSettingsService _settingsService;
        private readonly INordenixGetConnections _deviceService;
        private readonly ILicenseService _licenceService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Built in the injecting constructor from the licence service, message box service, event
        /// aggregator and app service, so the licence section of the page binds through this
        /// property.
        /// </summary>
        public LicenseOptionsViewModel LicenseVM { get; set; }
        public OptionsViewModel()
        {
            if (_settingsService != null && RuntimeConfiguration.Mode == SelbeLorMode.OddBallOnly)
            {
                ERPTaskScheme = ERPTaskScheme.Oddball;
            }
        }

        public bool IsTestSignalVisible => false;
        /// <summary>
        /// The task-scheme choice is shown only in Legacy mode; in OddBallOnly mode the constructor
        /// fixes the scheme to Oddball instead.
        /// </summary>
        public bool IsTaskSchemeVisible => RuntimeConfiguration.Mode == SelbeLorMode.Legacy;
        public bool IsTestSignal
        {
            get => _settingsService.IsTestSignal;
            set => _settingsService.IsTestSignal = value;
        }

        public int NumberOfModalitiesForAudio
        {
            get => _settingsService.NumberOfModalitiesForAudio;
            set => _settingsService.NumberOfModalitiesForAudio = value;
        }

        public int NumberOfModalitiesForVisual
        {
            get => _settingsService.NumberOfModalitiesForVisual;
            set => _settingsService.NumberOfModalitiesForVisual = value;
        }

        public int NumberOfModalitiesForMixed
        {
            get => _settingsService.NumberOfModalitiesForMixed;
            set => _settingsService.NumberOfModalitiesForMixed = value;
        }

        public int GoPercentageForAudioTask
        {
            get => _settingsService.GoPercentageForAudioTask;
            set => _settingsService.GoPercentageForAudioTask = value;
        }

        public int GoPercentageForVisualTask
        {
            get => _settingsService.GoPercentageForVisualTask;
            set => _settingsService.GoPercentageForVisualTask = value;
        }

        public int GoPercentageForMixedTask
        {
            get => _settingsService.GoPercentageForMixedTask;
            set => _settingsService.GoPercentageForMixedTask = value;
        }
        public int PercentageForVisualStim
        {
            get => _settingsService.PercentageForVisualStim;
            set => _settingsService.PercentageForVisualStim = value;
        }

        /// <summary>
        /// Plain view-model state with no link to the settings service, raising its own change
        /// notification so the view can react while a key press is awaited.
        /// </summary>
        bool _isAwaitingShortcutInput = false;
        public bool IsAwaitingShortcutInput
        {
            get => _isAwaitingShortcutInput;
            set
            {
                _isAwaitingShortcutInput = value;
                RaisePropertyChanged("IsAwaitingShortcutInput");
            }
        }

        /// <summary>
        /// Exposes the stored Key as its enum name, for example Key.F5 reads as "F5".
        /// </summary>
        public string TaskPageClickShortcutKey
        {
            get => _settingsService.TaskPageClickShortcut.ToString();
            set
            {
                // Blank text or a name that Enum.TryParse rejects leaves the stored key as it was;
                // the parse is case-sensitive and also accepts numeric strings. No change
                // notification is raised here, so the view refreshes only through
                // _raisePropertChanges.
                if (!string.IsNullOrWhiteSpace(value) && Enum.TryParse(value, out Key key))
                {
                    _settingsService.TaskPageClickShortcut = key;
                }

            }
        }

        /// <summary>
        /// Read-only and recomputed on every get, so the view sees a new value only when
        /// "CacheSize" is raised.
        /// </summary>
        public string CacheSize
        {
            get
            {
                // Converts bytes to megabytes and rounds to two decimals: 1,572,864 bytes gives
                // 1.5 and shows "1.5 MB", and 5,242,880 bytes gives "5 MB". ToString uses the
                // current culture, so the decimal separator can differ between machines.
                var mByteSize = 1024.0 * 1024.0;
                var size = Math.Round(ERPDataController.GetSizeOfAppSessions() / mByteSize, 2).ToString();
                return size + " MB";
            }
        }

        public DelegateCommand<string> GoPercentageChangedCommand { get; private set; }
        public DelegateCommand<string> NumberOfModalitiesChangedCommand { get; private set; }
        public DelegateCommand PercentageForVisualStimChangedCommand { get; private set; }
        public DelegateCommand EmptyCacheCommand { get; private set; }
        public DelegateCommand<string> SaveSettingsCommand { get; private set; }
        public DelegateCommand ResetCommand { get; private set; }

        public DelegateCommand OpenTemporaryRecordingsCommand { get; set; }
        public DelegateCommand ShowTemporaryRecordingsHelpInformationCommand { get; set; }

        public bool IsWarningStimEnabled
        {
            get => _settingsService.IsWarningStimEnabled;
            set => _settingsService.IsWarningStimEnabled = value;
        }
        public bool IsRippleEffectEnabled
        {
            get => _settingsService.IsRippleEffectEnabled;
            set => _settingsService.IsRippleEffectEnabled = value;
        }

        public int StimDurationForVisualTask
        {
            get => _settingsService.StimDurationForVisualTask;
            set => _settingsService.StimDurationForVisualTask = value;
        }

        public int StimDurationForMixedTask
        {
            get => _settingsService.StimDurationForMixedTask;
            set => _settingsService.StimDurationForMixedTask = value;
        }

        /// <summary>
        /// Derived from ERPTaskScheme and re-announced by its setter and by _raisePropertChanges.
        /// </summary>
        public bool IsSimpleTaskScheme
        {
            get => ERPTaskScheme == ERPTaskScheme.SimpleGoNoGo;
        }

        public bool IsOddballTaskScheme
        {
            get => ERPTaskScheme == ERPTaskScheme.Oddball;
        }

        /// <summary>
        /// The setter stores the scheme and raises the two derived flags, but not "ERPTaskScheme"
        /// itself; that name is raised only from _raisePropertChanges.
        /// </summary>
        public ERPTaskScheme ERPTaskScheme
        {
            get => _settingsService.ERPTaskScheme;
            set
            {
                _settingsService.ERPTaskScheme = value;
                RaisePropertyChanged("IsSimpleTaskScheme");
                RaisePropertyChanged("IsOddballTaskScheme");
            }
        }

        public Color TaskPageBackgroundColor
        {
            get => _settingsService.TaskPageBackgroundColor;
            set => _settingsService.TaskPageBackgroundColor = value;
        }

        public bool ShallExecuteLoreta
        {
            get => _settingsService.ShallExecuteLoreta;
            set => _settingsService.ShallExecuteLoreta = value;
        }

        public bool ShallExecuteSIFT
        {
            get => _settingsService.ShallExecuteSIFT;
            set => _settingsService.ShallExecuteSIFT = value;
        }
        public int StimulusPeriod
        {
            get => _settingsService.StimulusPeriod;
            set => _settingsService.StimulusPeriod = value;
        }

        public OptionsViewModel(IEventAggregator eventAggregator, ICommonSettingsService settingsService, INordenixGetConnections deviceService, ILicenseService licenceService, IMessageBoxService messageBoxService, IAppService appService)
        {
            _settingsService = settingsService;
            _deviceService = deviceService;
            _licenceService = licenceService;
            _eventAggregator = eventAggregator;
            // Message boxes shown by this class come from CoreServicesProvider, while the injected
            // messageBoxService parameter is passed only to LicenseVM.
            _messageBoxService = CoreServicesProvider.Instance.Provider.MessageBoxService;
            LicenseVM = new LicenseOptionsViewModel(licenceService, messageBoxService, eventAggregator, appService);

            // Subscribing here means any change made to the settings through the service
            // re-announces every bound setting on this view model.
            _settingsService.CommonSettingsChangedEvent += _settingService_CommonSettingsChangedEventHandler;
            _didNavigatedBefore = false;

            // TopMenuHideEvent carries whether the menu is hidden; when it is shown, the cache
            // size is re-read so it reflects sessions stored since the last read.
            eventAggregator.GetEvent<TopMenuHideEvent>().Subscribe((IsHidden) =>
            {
                if (!IsHidden)
                {
                    RaisePropertyChanged("CacheSize");
                }
            }, ThreadOption.UIThread);

            ResetCommand = new DelegateCommand(_resetCommandHandler);
            GoPercentageChangedCommand = new DelegateCommand<string>(GoPercentageChanged);
            NumberOfModalitiesChangedCommand = new DelegateCommand<string>(NumberOfModalitiesChanged);
            PercentageForVisualStimChangedCommand = new DelegateCommand(PercentageForVisualStimChanged);
            EmptyCacheCommand = new DelegateCommand(EmptyCache);
            OpenTemporaryRecordingsCommand = new DelegateCommand(_openTemporaryRecordings);
            ShowTemporaryRecordingsHelpInformationCommand = new DelegateCommand(_showTemporaryRecordingsHelpInformation);

            // In OddBallOnly mode the scheme is forced to Oddball through the property setter, so
            // the value is written into the settings service as soon as this view model is
            // created.
            if (RuntimeConfiguration.Mode == SelbeLorMode.OddBallOnly)
            {
                ERPTaskScheme = ERPTaskScheme.Oddball;
            }
        }

        /// <summary>
        /// Checks that the temporary folder exists and then that it is not empty, showing an
        /// information box and stopping at the first failed check; only when both pass is Explorer
        /// started on the folder path.
        /// </summary>
        private void _openTemporaryRecordings()
        {
            if (!Directory.Exists(ERPAppResourcesController.AppTempFolder))
            {
                _messageBoxService.ShowInformation("No Temporary Recordings found.", "Temporary Recordings folder not found.");
                return;
            }
            if (FileSystemHelper.IsDirectoryEmpty(ERPAppResourcesController.AppTempFolder))
            {
                _messageBoxService.ShowInformation("No Temporary Recordings found.", "Temporary Recordings folder is empty.");
                return;
            }
            System.Diagnostics.Process.Start("Explorer.exe", ERPAppResourcesController.AppTempFolder);
        }

        private void _showTemporaryRecordingsHelpInformation()
        {
            string message =
                "If your recording was interrupted for some reason, you can recover your temporary recording from the temporary recordings folder.\n" +
                "The recording is temporarily stored as an xdf file in this folder. ";
             _messageBoxService.ShowInformation(message, "Temporary Recordings Help Information");
        }

        private void _settingService_CommonSettingsChangedEventHandler(object sender, EventArgs e)
        {
            _raisePropertChanges();
        }

        /// <summary>
        /// Asks for confirmation first. Only a Cancel result stops the deletion; any other result
        /// goes on to empty the cache and re-announce CacheSize.
        /// </summary>
        private void EmptyCache()
        {
            string messageString = "Are you sure to delete cached sessions? Any unsaved session data will be permanently deleted";
            var result = _messageBoxService.ShowOkCancel(messageString, CustomDialogIcons.Question);

            if (result == CustomDialogResults.Cancel)
            {
                return;
            }
            ERPDataController.EmptyCache();
            RaisePropertyChanged("CacheSize");
        }

        /// <summary>
        /// After the service restores the defaults, every bound property is re-announced so the
        /// page shows the reset values.
        /// </summary>
        private void _resetCommandHandler()
        {
            _settingsService.ResetERPSettings();
            _raisePropertChanges();
        }

        /// <summary>
        /// Lists every setting shown on the page; a new pass-through property needs its name added
        /// here or it will not refresh after a reset or an outside change.
        /// </summary>
        private void _raisePropertChanges()
        {
            RaisePropertyChanged("ERPTaskScheme");
            RaisePropertyChanged("IsSimpleTaskScheme");
            RaisePropertyChanged("IsOddballTaskScheme");
            RaisePropertyChanged("IsTestSignal");
            RaisePropertyChanged("IsWarningStimEnabled");
            RaisePropertyChanged("IsRippleEffectEnabled");
            RaisePropertyChanged("NumberOfModalitiesForAudio");
            RaisePropertyChanged("NumberOfModalitiesForVisual");
            RaisePropertyChanged("NumberOfModalitiesForMixed");
            RaisePropertyChanged("GoPercentageForAudioTask");
            RaisePropertyChanged("GoPercentageForVisualTask");
            RaisePropertyChanged("GoPercentageForMixedTask");
            RaisePropertyChanged("PercentageForVisualStim");
            RaisePropertyChanged("StimDurationForVisualTask");
            RaisePropertyChanged("StimDurationForMixedTask");
            RaisePropertyChanged("TaskPageBackgroundColor");
            RaisePropertyChanged("ShallExecuteLoreta");
            RaisePropertyChanged("ShallExecuteSIFT");
            RaisePropertyChanged("StimulusPeriod");
            RaisePropertyChanged("TaskPageClickShortcutKey");
        }

        /// <summary>
        /// Caps all three go percentages at 100 whatever taskType is, for example an entry of 150
        /// becomes 100. Values below 100 are left unchanged.
        /// </summary>
        private void GoPercentageChanged(string taskType)
        {
            if (GoPercentageForAudioTask > 100)
            {
                GoPercentageForAudioTask = 100;
            }
            if (GoPercentageForVisualTask > 100)
            {
                GoPercentageForVisualTask = 100;
            }
            if (GoPercentageForMixedTask > 100)
            {
                GoPercentageForMixedTask = 100;
            }

            // Because each property writes straight to the service, these assignments store the
            // value the property already holds; an unrecognised taskType writes nothing but still
            // gets the capping and notifications.
            if (taskType == "Audio")
            {
                _settingsService.GoPercentageForAudioTask = GoPercentageForAudioTask;
            }
            if (taskType == "Visual")
            {
                _settingsService.GoPercentageForVisualTask = GoPercentageForVisualTask;
            }
            if (taskType == "Mixed")
            {
                _settingsService.GoPercentageForMixedTask = GoPercentageForMixedTask;
            }
            // Raised for all three so that a text box holding a capped value shows 100 instead of
            // what was typed.
            RaisePropertyChanged("GoPercentageForAudioTask");
            RaisePropertyChanged("GoPercentageForVisualTask");
            RaisePropertyChanged("GoPercentageForMixedTask");
        }

        /// <summary>
        /// Writes the named count back to the service without any range check and raises no
        /// notification; any taskType other than Audio, Visual or Mixed does nothing.
        /// </summary>
        private void NumberOfModalitiesChanged(string taskType)
        {
            if (taskType == "Audio")
            {
                _settingsService.NumberOfModalitiesForAudio = NumberOfModalitiesForAudio;
            }
            if (taskType == "Visual")
            {
                _settingsService.NumberOfModalitiesForVisual = NumberOfModalitiesForVisual;
            }
            if (taskType == "Mixed")
            {
                _settingsService.NumberOfModalitiesForMixed = NumberOfModalitiesForMixed;
            }
        }

        /// <summary>
        /// Caps the value at 100 in the same way as the go percentages, for example 120 becomes
        /// 100, then stores it and re-announces it so the view shows the capped number.
        /// </summary>
        private void PercentageForVisualStimChanged()
        {
            if (PercentageForVisualStim > 100)
            {
                PercentageForVisualStim = 100;
            }
            _settingsService.PercentageForVisualStim = PercentageForVisualStim;
            RaisePropertyChanged("PercentageForVisualStim");
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // To avoid repeating code
            if (_didNavigatedBefore) return;

            _didNavigatedBefore = true;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse the existing instance for every navigation to this
            // page, which keeps _didNavigatedBefore meaningful.
            return true;  //Accept navigation to any instance of this page
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // A licence activated on this page (LicenseVM) is announced, so the menu and dashboard
            // flags that depend on it are read again.
            if (_licenceService.IsLicenseActivated)
                _eventAggregator.GetEvent<LicenceActivatedEvent>().Publish();
        }
    }
}
