/*
 * Main window view model that runs start-up and shutdown work through commands bound to the
 * window. OnLoadedCommand makes sure the database exists in the workspace, may start a helper
 * program and warn about required programs, and then checks the license, shutting the application
 * down unless the check returns Continue. OnClosingCommand stops the time tracker and stores the
 * selected EEG source in settings. A UI-thread subscription to the inter-component event ends the
 * process when the release notes close. The splash-video helpers and the static BackupSettings are
 * separate utilities that the window's commands do not call.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.Scenarios.Models.Enums;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.CoreUtils.Devices;
using MelroTor.Persistence.Interfaces;
using SelbeLor.Services;
using SelbeLor.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Nordenix.Common.WPF.Interfaces;
using System.Reflection;
using System.Windows.Threading;
using System.Diagnostics;
using Zalbezo.CoreUtils.Services.Interfaces;


namespace SelbeLor.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        #region Variables

        private readonly IDatabaseInitializer _databaseInitializer;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ICommonSettingsService _settingsService;
        private readonly ITimeTracker _timeTrackingService;
        private readonly ILicenseService _licenseService;
        private readonly IWebService _webService;
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// Drives the automatic closing of the splash video.
        /// </summary>
        readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer();
        private SplashVideo _splashVideo;

        protected readonly IMessageBoxService _messageBoxService;

        #endregion Variables

        #region Properties

        public string Title => "SelbeLor";
        public DelegateCommand OnLoadedCommand { get; }
        public DelegateCommand OnClosingCommand { get; }
        #endregion Properties

        public MainWindowViewModel(IDatabaseInitializer databaseInitializer, IRegionManager regionManager, IEventAggregator eventAggregator, ICommonSettingsService settingsService, ITimeTracker timeTrackingService, ILicenseService licenseService, IWebService webService, IDeviceService deviceService)
        {
            _databaseInitializer = databaseInitializer;
            _timeTrackingService = timeTrackingService;
            _licenseService = licenseService;
            _webService = webService;
            _messageBoxService = CoreServicesProvider.Instance.Provider.MessageBoxService;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _settingsService = settingsService;
            _deviceService = deviceService;

            // Replaces the injected aggregator with the one the container locator resolves; the
            // subscription below and later uses go to that instance.
            _eventAggregator = ContainerLocator.Current.Resolve<IEventAggregator>();
            // ThreadOption.UIThread makes the handler run on the UI thread whichever thread
            // publishes.
            _eventAggregator.GetEvent<CommonInterComponentEvent>().Subscribe(_commonInterComponentEventSubscription, ThreadOption.UIThread);

            // The command runs the async load as a fire-and-forget lambda, so callers of Execute
            // do not wait for the load to finish.
            OnLoadedCommand = new DelegateCommand(async () => { await OnLoadedAsync(); });
            OnClosingCommand = new DelegateCommand(_onClosingCommandHandler);
        }

        private void _onClosingCommandHandler()
        {
            _timeTrackingService.Stop();
            // Stores the source selected at close time as the last selection in settings.
            _settingsService.LastSelectedEEGDeviceSelectionType = _deviceService.SelectedEEGSource;
        }

        private async Task OnLoadedAsync()
        {
            // Awaited first, so the database exists before the license check and any other load
            // step.
            await _databaseInitializer.EnsureDatabaseCreated(_settingsService.WorkspacePath);

            if (App.ForwardToReleaseNotes)
            {
                // Starts the helper executable by file name only, with no arguments, when the
                // application flag asks for it.
                var process = new Process();
                process.StartInfo.FileName = "NFERPHelpBrowser.exe";
                process.Start();
            }

            if (_settingsService.ShowWarningMessageForRequiredPrograms)
            {
                // The warning appears only when the setting allows it and at least one of the two
                // programs is missing.
                if (!App.IsLoretaInstalled || !App.IsMPICH2Installed)
                {
                    ShowWarningMessageForRequiredPrograms();
                    // Clearing the flag after the dialog means later loads skip the warning.
                    _settingsService.ShowWarningMessageForRequiredPrograms = false;
                }
            }

            // Any license result other than Continue shuts the application down.
            var result = await _webService.CheckLicense(false);

            // Any result other than Continue shuts the application down once the load steps above
            // have run.
            if (result != WebServiceResult.Continue)
            {
                Application.Current.Shutdown();
            }
        }

        private void ShowWarningMessageForRequiredPrograms()
        {
            // One section is added for each missing program, so both sections appear when both are
            // missing.
            var warningMessage = "";
            if (!App.IsLoretaInstalled)
            {
                warningMessage += "In order to carry out LORETA Analysis on the recordings, "
                   + "LORETA 2003 - June from Key Institute is required. "
                   + "\n\nPlease install LORETA from the following link. "
                   + "\n      https://www.uzh.ch/keyinst/loretaOldy.htm " + "\n";
            }
            if (!App.IsMPICH2Installed)
            {
                warningMessage += "For ICA Analysis, MPICH2 is required. "
                   + "\n\nPlease install MPICH2 from the following link. "
                   + "\nvendor.example" + "\n";
            }
            var neverShowAgain = _messageBoxService.ShowInformationWithShowAgainPrompt(warningMessage);
            // Stores the inverse of the prompt's answer: choosing not to see it again turns the
            // setting off.
            _settingsService.ShowWarningMessageForRequiredPrograms = !neverShowAgain;
        }

        public static void BackupSettings()
        {
            // Copies the per-user config file to last.config in the parent of the executable's
            // folder, overwriting any earlier copy; File.Copy throws if the per-user file does not
            // exist yet.
            var path = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            var currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var backupPath = currentPath + "\\..\\last.config";

            File.Copy(path, backupPath, true);
        }

        private void EnableSplashVideo()
        {
            // A fixed 17-second interval: the first tick closes the splash video.
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 17);
            _dispatcherTimer.Tick += DispatcherTimer_Tick;

            _splashVideo = new SplashVideo();
            _splashVideo.Show();
            _splashVideo.Topmost = true;

            _dispatcherTimer.Start();
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            CloseSplashVideo();
        }

        private void CloseSplashVideo()
        {
            // The timer is stopped first so it does not tick again after the video is closed.
            _dispatcherTimer.Stop();

            _splashVideo.Close();
        }

        private void _commonInterComponentEventSubscription(CommonInterComponentEventArgs eventArgs)
        {
            // Only ReleaseNotesClosed is acted on; other event types are ignored. Environment.Exit
            // ends the process at once, without running OnClosingCommand.
            switch (eventArgs.EventType)
            {
                case CommonInterComponentEventType.ReleaseNotesClosed:
                    System.Environment.Exit(0);
                    break;
            }
        }
    }
}
