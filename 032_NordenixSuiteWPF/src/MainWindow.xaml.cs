/*
 * Main launcher window. At construction it shows the license expiry date and the version, can play
 * a splash video for up to 20 seconds, and starts background checks for application, library and
 * splash-screen updates. Once loaded it makes sure the workspace database exists, runs any due
 * backup and checks the license, and shuts the application down unless that check returns
 * Continue. Its buttons start the sibling programs and help pages through a shared existence check
 * and launcher, open license-gated report windows, run the AI report preflight (update check, then
 * credit lookup) and install or start a companion device tool.
 */
using Nordenix.Suite.WPF.Views;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Nordenix.Common.License;
using Nordenix.CoreUtils.Devices;
using MelroTor.Persistence.Interfaces;
using Zalbezo.CoreUtils;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using Zalbezo.Common.WPF.Controls.Popups;
using Nordenix.Common.WPF.Controls;
using Prism.Events;
using Prism.Ioc;
using System.Diagnostics.CodeAnalysis;
using Nordenix.Suite.WPF.Controls;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Views.Reports;
using Nordenix.Common.WPF.ViewModels.Reports;
using Nordenix.Common.Scenarios.Models.Enums;
using Nordenix.Common.Cloud;
using Nordenix.CoreUtils.Controllers;
using Nordenix.Suite.WPF.Services;
using Nordenix.Common.WPF.Views.StimulationTargeting;
using Nordenix.Common.WPF.ViewModels.StimulationTargeting;
using Nordenix.CoreUtils.ErrorHandling;
using Zalbezo.Common.WPF.Helpers;
using Nordenix.Suite.WPF.ViewModels;
using Nordenix.Suite.WPF.Controllers;
using Nordenix.Suite.WPF.Helpers;
using Nordenix.Common.WPF.Services;
using Nordenix.Common.WPF.Controllers;
using System.Text.Json;
using RestSharp;
using System.Net;
using Nordenix.Common.License.Models.Enums;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.License.Models;
using NordeNix.Common.ML2Wrapper;
using Nordenix.Common.WPF.ViewModels.Reports.AIReport;
using Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison;
using Velopack;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.CoreUtils;
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Nordenix.Suite.WPF
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Injected services, assigned once in the constructor. The AI report, group study and
        /// credit lookup paths resolve some services from the container instead of using these
        /// fields.
        /// </summary>
        private readonly ICommonSettingsService _settingsService;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IDeviceService _deviceService;
        private readonly ILicenseService _licenseService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppService _appService;
        private readonly IWebService _webService;
        private readonly ITimeTracker _timeTrackerService;
        private readonly IFeedbackDocumentServiceBase _feedbackDocumentService;
        private readonly INFBProtocolService _nfbProtocolService;
        private readonly IPatientDatabaseBackupService _backupService;
        /// <summary>
        /// The contact-support and feedback buttons both open this support page through the shell.
        /// </summary>
        private const string ContactSupportURL = "https://support.example/#support";
        private const string NordeNixGroupURL = "https://groups.example/g/user-group";
        private const string TutorialsURL = "https://videos.example/tutorials";

        /// <summary>
        /// Builds the warning shown by the feature license checks. The text starts with a space, so
        /// "EEG" yields " EEG License Not Found".
        /// </summary>
        private string _licenseNotFoundMessage(string programName) => " " + programName + " License Not Found";
        
        /// <summary>
        /// Assigned in _enableSplashVideo when the splash setting allows it, and left null
        /// otherwise.
        /// </summary>
        SplashVideo _splashVideo;


        // Note: When adding a new program, be sure to update the Program.ProgramName string to 
        // ensure the program correctly recalibrates at each launch
        private static string EEGName => "MelroTor";
        /// <summary>
        /// The bare name is what _isApplicationRunning passes to process lookup, which matches
        /// names without the extension. The ".exe" form is a relative path, so File.Exists resolves
        /// it against the current directory.
        /// </summary>
        private static string EEGExeName => EEGName + ".exe";

        private static string ERPName => "SelbeLor";
        private static string ERPExeName => ERPName + ".exe";

        private static string NeurofeedbackName => "Neurofeedback";
        private static string NeurofeedbackExeName => NeurofeedbackName + ".exe";

        private static string CeregramName => "NordenixCeregram";
        private static string CeregramExeName => CeregramName + ".exe";

        // Note, the path below should match the path in the help file .html:
        // Note: The help file is the HTML format help file shipped with the program.
        private static string EEGHelperName => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFEEGHelpFiles", "nfeegHelpMain.html");
        /// <summary>
        /// These help pages are absolute paths under the application base directory, so they are
        /// found whatever the current directory is, unlike the executable names above.
        /// </summary>
        private static string ERPHelperName => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFERPHelpFiles", "nferpHelpMain.html");
        private static string ZalbezoFeedbackHelperName => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFNeurofeedbackHelpFiles", "NFNeurofeedback.html");

        /// <summary>
        /// Relative PDF names handed straight to the shell. They are resolved against the current
        /// directory, and no existence check runs before they are opened.
        /// </summary>
        private static string EEGAnalysisUserManualName => "NF-EEG Analysis User Manual.pdf";
        private static string ERPUserManualName => "NF-ERP User Manual.pdf";
        /// <summary>
        /// Absolute path to the getting-started page. It is opened through the shell without first
        /// checking that the file exists.
        /// </summary>
        private static string GettingStartedFileName => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFSuiteHelpFiles", "NFSuiteGettingStarted.html");

        //Ralvidor Interface
        private static string RalvidorInterfaceExePath => @"RalvidorInterface\RalvidorInterface.exe";

        /// <summary>
        /// One timer bounds the splash video. Its Tick handler is attached in _enableSplashVideo,
        /// and _closeSplashVideo stops it.
        /// </summary>
        readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// InitializeComponent must run first because it creates the named text blocks filled
        /// below. The rest of the body stores the services, sets the header text, optionally starts
        /// the splash and kicks off the update checks before the Loaded handler is registered.
        /// </summary>
        public MainWindow(
            IDatabaseInitializer databaseInitializer,
            ILicenseService licenseService,
            ICommonSettingsService commonSettingsService,
            IBusyIndicatorService busyIndicatorService,
            IMessageBoxService messageBoxService,
            IDeviceService deviceService,
            IEventAggregator eventAggregator,
            IAppService appService,
            ITimeTracker timeTracker,
            IWebService webService,
            IFeedbackDocumentServiceBase feedbackDocumentService,
            INFBProtocolService nfbProtocolService,
            IPatientDatabaseBackupService backupService)
        {
            InitializeComponent();

            _timeTrackerService = timeTracker;
            _licenseService = licenseService;
            _settingsService = commonSettingsService;
            _busyIndicatorService = busyIndicatorService;
            _messageBoxService = messageBoxService;
            _deviceService = deviceService;
            _eventAggregator = eventAggregator;
            _appService = appService;
            _webService = webService;
            _feedbackDocumentService = feedbackDocumentService;
            _nfbProtocolService = nfbProtocolService;
            _backupService = backupService;

            // The expiry date uses the short-date pattern "d" of the user's culture. Without a
            // stored date the header reads "No License Found".
            this.licenseExpirationDateTextBlock.Text = _licenseService.LicenseExpirationDate.HasValue
                ? "License Expiration Date: " + _licenseService.LicenseExpirationDate.Value.ToString("d",
                    CultureInfo.CurrentCulture)
                : "No License Found";

            // Fallback that is shown when the version service cannot be resolved or throws. The
            // empty catch lets the window open anyway.
            var versionNumber = "0.0.0";

            try
            {
                var versionService = ContainerLocator.Current.Resolve<IVersionService>();
                versionNumber = versionService.VersionNumber;
            }
            catch (Exception)
            {
                //do nothing
            }

            // On the normal update channel GetUpdateChannelLabel returns an empty string, so the
            // text is just "Version: " plus the number. On a test channel the channel name follows
            // in parentheses.
            versionTextBlock.Text = "Version: " + versionNumber + GetUpdateChannelLabel();

            // The splash plays unless the user disabled it in settings. It is then closed by the
            // 20-second timer, not by startup finishing.
            if(!_settingsService.DoNotShowSplashScreen)
            {
                _enableSplashVideo();
            }

            // The returned task is not awaited, so the constructor returns and the window can load
            // while the connectivity, update, library and splash-screen checks continue. The
            // method logs its own failures.
            _checkForUpdates();

            // Runs once the window is loaded, in a fixed order: the workspace database must exist
            // before the backup service reads it, and both finish before the licence is checked. A
            // Continue status is the only path that keeps the application open.
            Loaded += async (s, e) =>
            {
                // Open Database in case it doesn't exist.
                await databaseInitializer.EnsureDatabaseCreated(_settingsService.WorkspacePath);            

                // Check if we need to create a daily backup of the patients.db
                await _backupService.RunBackupIfDueAsync();

                // The true argument is passed through to the web service unchanged. Every status
                // other than Continue ends in Shutdown below, including network failures.
                var status = await _webService.CheckLicense(true);

                if (status == WebServiceResult.Continue)
                {
                    return;
                }

                if (status == WebServiceResult.SendLicense)
                {
                    // The activation dialog is modal, so the Shutdown call below runs only after
                    // the user closes it, whatever they did inside it.
                    var licenseActivationWindow = new LicenseActivationWindow(_licenseService, _eventAggregator,
                        _messageBoxService, _appService);

                    App.BindPopupToMainWindow(licenseActivationWindow);
                    licenseActivationWindow.ShowDialog();
                }

                Application.Current.Shutdown();

            };

            // Closing fires for the close button and for any other way the window closes, so the
            // time tracker is stopped on each path.
            Closing += _closingEventHandler;
        }

        /// <summary>
        /// Stops the time tracker and leaves the close uncancelled.
        /// </summary>
        private void _closingEventHandler(object? sender, CancelEventArgs e)
        {
            _timeTrackerService.Stop();
        }

        private void _showLicenseSuspendedWarningMessage()
        {
            ShowWarningMessageAndShutDown("Your license is not valid. Please contact Nordenix support.");
        }

        private void _showOfflineTimeLimitWarningMessage()
        {
            ShowWarningMessageAndShutDown("Your offline time limit has expired. Please connect to internet and restart the application!");
        }

        /// <summary>
        /// The warning is shown first and then Shutdown is requested. The suspended-license and
        /// offline-time-limit messages above both go through here.
        /// </summary>
        private void ShowWarningMessageAndShutDown(string message)
        {
            _messageBoxService.ShowWarning(message);
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// The 20-second interval caps how long the splash stays up, for example while a slow
        /// database schema update runs. Topmost keeps the video above the main window meanwhile.
        /// </summary>
        private void _enableSplashVideo()
        {
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 20);
            _dispatcherTimer.Tick += new EventHandler(_dispatcherTimer_Tick);

            _splashVideo = new SplashVideo();

            _splashVideo.Show();

            // if for any reason userDatabase is heavy, and schema
            // update takes too long, after 20 s splash video will be
            // closed by the timer.
            _splashVideo.Topmost = true;
            // The timer starts after the video is shown, so the full 20 seconds count from when it
            // appears.
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// The first tick closes the splash. Because _closeSplashVideo also stops the timer, no
        /// second tick follows.
        /// </summary>
        private void _dispatcherTimer_Tick(object? sender, EventArgs e)
        {
            _closeSplashVideo();
        }

        /// <summary>
        /// The timer is stopped before the window is closed, so this runs once for each time the
        /// timer is started.
        /// </summary>
        private void _closeSplashVideo()
        {
            _dispatcherTimer.Stop();
            _splashVideo.Close();
        }

        /// <summary>
        /// Runs the startup chain in a fixed order: connectivity probe, application update, library
        /// update, then splash-screen update. When offline it returns before any of them. An
        /// exception outside the inner install catch is logged and ends the chain, so a failing
        /// update lookup also skips the library and splash-screen checks.
        /// </summary>
        private async Task _checkForUpdates()
        {
            try
            {
                // The connectivity probe runs on a thread-pool thread so the check does not block
                // the UI thread.
                bool isInternetAvailable = await Task.Run(() =>
                    WebHelper.InternetAvailable());

                if (!isInternetAvailable)
                {
                    return;
                }

                // The update feed location comes from the "UpdateFeedUrl" app setting.
                var updateManager = new UpdateManager(ConfigurationManager.AppSettings["UpdateFeedUrl"]);

                var newVersion = await updateManager.CheckForUpdatesAsync();

                // A null result means no newer release was found. If one is found, the user
                // chooses with OK or Cancel. Cancel skips the install, but the library and
                // splash-screen checks still run.
                if (newVersion != null)
                {
                    var result = _messageBoxService.ShowOkCancel(
                        GetMessage(newVersion),
                        CustomDialogIcons.Warning);

                    if (result == CustomDialogResults.OK)
                    {
                        try
                        {
                            // Install errors are caught here on their own, so a failed install is
                            // logged and the following library and splash-screen checks still run.
                            await _installUpdate(updateManager, newVersion);
                        }
                        catch (Exception ex)
                        {
                            _logUpdateException(ex);
                        }
                    }
                }

                await _checkForMatlabLib();
                await _checkForSplashScreen();
            }
            catch (Exception ex)
            {
                _logUpdateException(ex);
            }
        }

        /// <summary>
        /// Writes the exception through a logger guarded by the named mutex "ExceptionLogMutex"
        /// with a 2500 ms timeout. Other code using the same mutex name therefore does not write
        /// the log at the same moment. It is identical to _logException but static, so static
        /// update code can call it.
        /// </summary>
        private static void _logUpdateException(Exception e)
        {
            SynchronizationHelper.AccessSharedResource(
                () =>
                {
                    new ExceptionLogger(SuiteAppResourcesController.AppName).LogException(e);
                },
                exceptionAction: null,
                mutexName: "ExceptionLogMutex",
                timeOut: 2500);
        }

        /// <summary>
        /// The download runs on a thread-pool task and reports progress into the popup through
        /// SetProgress. The popup is shown only after that task has started.
        /// </summary>
        private static async Task _installUpdate(UpdateManager updateManager, UpdateInfo newVersion)
        {
            var progressBar = new CircularProgressBarPopup("Progress", "Installing updates...");
            var installTask = Task.Run(async () =>
            {
                try
                {
                    await updateManager.DownloadUpdatesAsync(
                        newVersion,
                        progress: progressBar.SetProgress);
                }
                finally
                {
                    // StopProgress sits in finally so the popup ends even when the download
                    // throws. In that case the exception skips ApplyUpdatesAndRestart and surfaces
                    // through installTask to the caller, which logs it.
                    progressBar.StopProgress();
                }

                // Apply updates and restart the application
                updateManager.ApplyUpdatesAndRestart(newVersion);
            });

            // ShowProgress runs on the calling thread while the task works in the background.
            // Awaiting installTask afterwards rethrows any download failure.
            progressBar.ShowProgress();

            await installTask;
        }

        /// <summary>
        /// Reads the locally recorded library version and hands it, with the remote version and zip
        /// settings and the target folder, to the download helper. A true result is treated as "the
        /// library changed" and the user is told to restart.
        /// </summary>
        private async Task _checkForMatlabLib()
        {
            // The null-forgiving operator only quiets the compiler. A missing setting still passes
            // null on to the helper.
            var matlabLib2026VersionUrl = ConfigurationManager.AppSettings["MatlabLib2026VersionUrl"]!;
            var matlabLib2026ZipUrl = ConfigurationManager.AppSettings["MatlabLib2026ZipUrl"]!;

            int localVersion = 0;
            if (File.Exists(BaseAppResourcesController.MatlabLib2026VersionPath))
            {
                var versionText = File.ReadAllText(BaseAppResourcesController.MatlabLib2026VersionPath).Trim();
                // TryParse sets the out value to 0 on failure. A file containing " 7" trims to "7"
                // and gives 7, while "abc" gives 0, the same as a missing file.
                int.TryParse(versionText, out localVersion);
            }

            try
            {
                var updated = await DownloadHelper.DownloadAndExtractZipWithProgressAsync(
                    BaseAppResourcesController.MatlabLib2026Filename, 
                    matlabLib2026VersionUrl,
                    matlabLib2026ZipUrl,
                    BaseAppResourcesController.MatlabLib2026Folder,
                    BaseAppResourcesController.MatlabLib2026VersionPath,
                    localVersion,
                    false);

                if (updated)
                {
                    this._messageBoxService.ShowInformation("MATLAB Library has been updated. Please restart the Suite application.");
                }
            }
            catch (Exception ex)
            {
                // Library failures are logged with a restart hint. Because they are caught here,
                // the splash-screen check that follows still runs.
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Update Matlab Lib Error. Please restart Nordenix Suite to update.");
            }
        }

        /// <summary>
        /// Uses the same version-file scheme as the library check, with the splash-screen folder
        /// and version path. The helper's result is not used, so no message is shown after an
        /// update.
        /// </summary>
        private async Task _checkForSplashScreen()
        {
            var fileName = "Splash Screen";
            var splashScreenVersionUrl = ConfigurationManager.AppSettings["SplashScreenVersionUrl"]!;
            var splashScreenZipUrl = ConfigurationManager.AppSettings["SplashScreenZipUrl"]!;

            int localVersion = 0;
            if (File.Exists(SuiteAppResourcesController.SplashScreenVersionPath))
            {
                var versionText = File.ReadAllText(SuiteAppResourcesController.SplashScreenVersionPath).Trim();
                int.TryParse(versionText, out localVersion);
            }

            try
            {
                await DownloadHelper.DownloadAndExtractZipWithProgressAsync(
                    fileName,
                    splashScreenVersionUrl,
                    splashScreenZipUrl,
                    SuiteAppResourcesController.SplashScreenFolder,
                    SuiteAppResourcesController.SplashScreenVersionPath,
                    localVersion,
                    false);
            }
            catch (Exception ex)
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Update Splash Screens Error");
            }
        }

        /// <summary>
        /// Returns an empty string on the normal channel. On a test channel it returns the channel
        /// name in parentheses with a leading space, so it reads naturally after the version
        /// number.
        /// </summary>
        private static string GetUpdateChannelLabel()
        {
            if (!ApplicationHelper.IsTestChannel())
            {
                return string.Empty;
            }

            return " (" + ApplicationHelper.GetUpdateChannel() + ")";
        }

        /// <summary>
        /// Builds the text of the OK/Cancel update prompt. If the target release carries no
        /// version, the null-conditional leaves the "New version" line blank.
        /// </summary>
        private static string GetMessage(UpdateInfo updateInfo)
        {
            return "New version available!\n\n" +
                "Current version: " + Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.VersionNumber + "\n" +
                "New version: " + updateInfo.TargetFullRelease.Version?.ToString() + "\n\n" +
                "Update application now? Nordenix Suite will restart automatically after update. " +
                "If not, please start Nordenix Suite manually.";
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            var optionsWindow = new SuiteOptions();
            App.BindPopupToMainWindow(optionsWindow);
            optionsWindow.ShowDialog();
        }
        /// <summary>
        /// WPF's DragMove throws unless the left button is down, so the state check guards it. This
        /// lets the custom title bar move the window.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// Matches running processes by name without the extension. Any process with that name
        /// counts, including ones this window did not start.
        /// </summary>
        private bool _isApplicationRunning(string appName)
        {
            return Process.GetProcessesByName(appName).Length > 0;
        }

        /// <summary>
        /// Unlike the ERP button, this path has no running-instance check, so several EEG instances
        /// can be started.
        /// </summary>
        private void EegButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkExeExists(EEGName, EEGExeName))
                return;

            _startProcessHandlingUnauthorizedAccess(EEGName, EEGExeName);
        }

        /// <summary>
        /// This method aims to load the ERP program through the main menu. The menu will make sure
        /// another instance of the ERP application is not already running.
        /// 
        /// If no ERP application is running, ERP will load.
        /// 
        /// If ERP is already running, a message dialog notifying the user that only one instance of ERP can be
        /// running at any given time. Additionally, a pop-up message:
        /// "Another instance of the ERP application is already running."
        /// is displayed, and the ERP application will not be allowed to open.
        /// </summary>
        private void ErpButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkExeExists(ERPName, ERPExeName))
                return;

            // ERPName, not ERPExeName, is passed because process names exclude ".exe". The dialog
            // uses the WPF MessageBox directly rather than _messageBoxService.
            if (_isApplicationRunning(ERPName))
            {
                MessageBox.Show(
                    "Another instance of the ERP application is already running.",
                    "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            _startProcessHandlingUnauthorizedAccess(ERPName, ERPExeName);
        }

        private void NeurofeedbackButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkExeExists(NeurofeedbackName, NeurofeedbackExeName))
            {
                // When the file is missing, _checkExeExists has already shown its generic warning,
                // and this information box follows it.
                _messageBoxService.ShowInformation("Neurofeedback executable not found. Check you installation. Reach out to Nordenix tech-support.");
                return;
            }

            _startProcessHandlingUnauthorizedAccess(NeurofeedbackName, NeurofeedbackExeName);
        }

        private void AssessmentButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkExeExists(CeregramName, CeregramExeName))
            {
                _messageBoxService.ShowInformation("Ceregram executable not found. Check you installation. Reach out to Nordenix tech-support.");
                return;
            }

            _startProcessHandlingUnauthorizedAccess(CeregramName, CeregramExeName);
        }

        /// <summary>
        /// An async void handler. It continues only when the warning helper returns true, meaning
        /// the user accepted the warning.
        /// </summary>
        private async void EEGLABButton_Click(object sender, RoutedEventArgs e)
        {
            if (!await FDAWarningHelper.DisplayWarning())
                return;

            // The popup is bound to the main window before it is marked busy, and the finally
            // block frees it on every path.
            var busyIndicatorPopup = new BusyIndicatorPopup(false);
            // just for counter
            busyIndicatorPopup.SetProgress(0, "Starting Matlab Runtime and EEGLAB");

            App.BindPopupToMainWindow(busyIndicatorPopup);

            busyIndicatorPopup.SetBusy(false);

            try
            {
                // The library is loaded asynchronously, and then RunEEGLAB is called on the UI
                // thread.
                var nordenixMatlabLib = await NordenixMatlabService.GetLib();
                nordenixMatlabLib.RunEEGLAB();
            }
            catch (InvalidProgramException)
            {
                // An InvalidProgramException is reported to the user as a missing runtime. The
                // popup is freed before the error so it does not sit over the dialog, and finally
                // frees it again.
                busyIndicatorPopup.SetFree(false);
                _messageBoxService.ShowError("Matlab Runtime not found");
            }
            catch (Exception exception)
            {
                // Any other failure goes to the diagnostics logger with the extra flag set to
                // true, and no separate message is shown here.
                await NordenixLogHelper.LogForDiagnosticsAsync(exception, "EEGLAB Launch Error", true);
            }
            finally
            {
                busyIndicatorPopup.SetFree(false);
            }
        }

        /// <summary>
        /// Opened through the shell so the default handler shows the HTML page. There is no
        /// existence check, so a missing file surfaces as an exception from Process.Start.
        /// </summary>
        private void GettingStartedButton_Click(object sender, RoutedEventArgs e)
        {
            var exe = new ProcessStartInfo
            {
                FileName = GettingStartedFileName,
                UseShellExecute = true
            };
            Process.Start(exe);
        }

        /// <summary>
        /// These three handlers only open XAML popups. The buttons inside those popups lead to the
        /// handlers further down.
        /// </summary>
        private void UserManualButton_Click(object sender, RoutedEventArgs e)
        {
            UserManualPopup.IsOpen = true;
        }

        private void LocalHelpFileButton_Click(object sender, RoutedEventArgs e)
        {
            HelpFilePopup.IsOpen = true;
        }

        private void ContactUsButton_Click(object sender, RoutedEventArgs e)
        {
            ContactUsPopup.IsOpen = true;
        }

        /// <summary>
        /// The PDF opens with the default viewer. Its name is relative, so it must exist in the
        /// current directory or Process.Start throws.
        /// </summary>
        private void OpenEegAnalysisUserManual_Click(object sender, RoutedEventArgs e)
        {
            var exe = new ProcessStartInfo
            {
                FileName = EEGAnalysisUserManualName,
                UseShellExecute = true
            };
            Process.Start(exe);
        }

        private void OpenErpUserManual_Click(object sender, RoutedEventArgs e)
        {
            var exe = new ProcessStartInfo
            {
                FileName = ERPUserManualName,
                UseShellExecute = true
            };
            Process.Start(exe);
        }

        /// <summary>
        /// Help pages go through the same existence check as executables. Because their extension
        /// is ".html", the launcher opens them through the shell, not as a process.
        /// </summary>
        private void OpenEegHelp_Click(object sender, RoutedEventArgs e)
        {
            var programName = "NF-EEG Help";
            #nullable disable
            if (!_checkExeExists(programName, EEGHelperName))
                return;
            #nullable enable

            _startProcessHandlingUnauthorizedAccess(programName, EEGHelperName);
        }

        private void OpenErpHelp_Click(object sender, RoutedEventArgs e)
        {
            var programName = "NF-ERP Help";
            #nullable disable
            if (!_checkExeExists(programName, ERPHelperName))
                return;
            #nullable enable

            _startProcessHandlingUnauthorizedAccess(programName, ERPHelperName);
        }

        private void OpenZalbezoFeedbackHelp_Click(object sender, RoutedEventArgs e)
        {
            var programName = "Neurofeedback Help";
            #nullable disable
            if (!_checkExeExists(programName, ZalbezoFeedbackHelperName))
                return;
            #nullable enable

            _startProcessHandlingUnauthorizedAccess(programName, ZalbezoFeedbackHelperName);
        }

        /// <summary>
        /// Helper function that takes a path to an executable or url and handles any
        /// UnauthorizedAccessExceptions that might occur if there is a lock on the file
        /// or the IO user does not have the proper permissions to access it.
        /// </summary>
        /// <param name="name">The name of the launched program</param>
        /// <param name="exe">The full path to a file or url</param>
        private void _startProcessHandlingUnauthorizedAccess(string name, string exe)
        {
            try
            {
                // The comparison ignores case, so "Tool.EXE" counts as an executable. Anything
                // else, including HTML files and URLs, is opened by the system's default handler.
                var isExe = string.Equals(Path.GetExtension(exe), ".exe", StringComparison.OrdinalIgnoreCase);
                if (!isExe)
                {
                    // Non-exe targets should be opened by the system default app.
                    var exeInfo = new ProcessStartInfo
                    {
                        FileName = exe,
                        UseShellExecute = true
                    };
                    Process.Start(exeInfo);
                    return;
                }

                // Executables start through RedirectedProcessLauncher with an empty argument
                // string and null as the third argument.
                RedirectedProcessLauncher.Start(exe, "", null);
            }
            catch (UnauthorizedAccessException)
            {
                // Only UnauthorizedAccessException becomes a warning here. Any other exception
                // from either launch path propagates to the click handler.
                var warningMsg = "I could not launch " + name +
                    ". Access to the file was denied. This may be caused by insufficient permissions, " +
                    "anti-virus software, or another program locking the file.";
                _messageBoxService.ShowWarning(warningMsg, name + " Access Denied");
                return;
            }
        }

        /// <summary>
        /// Helper function that checks that the given file exists and warns the user if it does not.
        /// </summary>
        /// <param name="programName">The name of the program to launch</param>
        /// <param name="exePath">The path to the file</param>
        private bool _checkExeExists(string programName, string exePath)
        {
            // File.Exists returns false not only for a missing file but also for an empty or
            // invalid path, or one the process cannot read. A relative path is resolved against
            // the current directory.
            if (!File.Exists(exePath))
            {
                string msg = "I could not launch " + programName + " . There may be several reasons for this, " +
                    "anti-virus software preventing access e.t.c. Please restart NF Suite. " +
                    "If the problem persists, try re-starting your computer. If the problem " +
                    "still not resolved, contact Nordenix Support or re-install NF Suite.";

                _messageBoxService.ShowWarning(msg, programName + " Not Found");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the support page through the shell. The feedback button below opens the same
        /// constant.
        /// </summary>
        private void ContactSupportButton_Click(object sender, RoutedEventArgs e)
        {
            var contactSupportPageProcess = new ProcessStartInfo
            {
                FileName = ContactSupportURL,
                UseShellExecute = true
            };
            Process.Start(contactSupportPageProcess);
        }

        private void EMailingListButton_Click(object sender, RoutedEventArgs e)
        {
            var newEMailingListProcess = new ProcessStartInfo
            {
                FileName = NordeNixGroupURL,
                UseShellExecute = true
            };
            Process.Start(newEMailingListProcess);
        }

        private void TutorialsButton_Click(object sender, RoutedEventArgs e)
        {
            var newTutorialsProcess = new ProcessStartInfo
            {
                FileName = TutorialsURL,
                UseShellExecute = true
            };
            Process.Start(newTutorialsProcess);
        }

        private void FeedbackButton_Click(object sender, RoutedEventArgs e)
        {
            var contactSupportPageProcess = new ProcessStartInfo
            {
                FileName = ContactSupportURL,
                UseShellExecute = true
            };
            Process.Start(contactSupportPageProcess);
            return;
        }

        /// <summary>
        /// Opens the activation window from the menu. Unlike the startup path for the SendLicense
        /// status, closing it does not shut the application down.
        /// </summary>
        private void PurchaseLicenseButton_Click(object sender, RoutedEventArgs e)
        {
            var licenseActivationWindow = new LicenseActivationWindow(_licenseService, _eventAggregator,
                _messageBoxService, _appService);

            App.BindPopupToMainWindow(licenseActivationWindow);
            licenseActivationWindow.ShowDialog();
        }

        /// <summary>
        /// Helper function that checks the user license and notifies them if
        /// the feature they are trying to launch is not enabled.
        /// </summary>
        private bool _checkEEGLicense()
        {
            // Each feature check shows its own warning, so callers only return when it gives
            // false. The ERP and Neurofeedback variants below follow the same pattern.
            if (!_licenseService.CheckFeatureEnabled(LicenseFeatureType.EEG))
            {
                _messageBoxService.ShowWarning(_licenseNotFoundMessage("EEG"));
                return false;
            }
            return true;
        }

        private bool _checkNeurofeedbackLicense()
        {
            if (!_licenseService.CheckFeatureEnabled(LicenseFeatureType.Neurofeedback))
            {
                _messageBoxService.ShowWarning(_licenseNotFoundMessage("Neurofeedback"));
                return false;
            }
            return true;
        }

        private bool _checkERPLicense()
        {
            if (!_licenseService.CheckFeatureEnabled(LicenseFeatureType.ERP))
            {
                _messageBoxService.ShowWarning(_licenseNotFoundMessage("ERP"));
                return false;
            }
            return true;
        }

        private void PrePostComparisonButton_Click(object sender, RoutedEventArgs e)
        {
            // The window opens only when the EEG feature is licensed. The view model receives the
            // shared settings service.
            if (!_checkEEGLicense()) return;

            var wnd = new EEGPrePostReportWindow();
            wnd.DataContext = new EEGPrePostComparisonViewModel(_settingsService);
            App.BindPopupToMainWindow(wnd);
            wnd.ShowDialog();
        }

        private void NeurofeedbackComparisonButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkNeurofeedbackLicense()) return;

            // A second gate after the license: the cut-off date helper must also return true
            // before the window is built.
            if (!CutOffDateHelper.CheckNFBComparisonOffDate(true)) return;

            NFBComparisonReportWindow wnd = new NFBComparisonReportWindow();
            wnd.DataContext = new NFBComparisonViewModel(_feedbackDocumentService, _nfbProtocolService);
            App.BindPopupToMainWindow(wnd);
            wnd.ShowDialog();
        }

        /// <summary>
        /// Unlike the other report windows, non-special exceptions here are logged and possibly
        /// shown instead of being rethrown. The window is disposed in finally once the dialog
        /// closes or fails.
        /// </summary>
        private async void StimulationTargetingToolButton_Click(object sender, RoutedEventArgs e)
        {
            var stimulationTargetingToolWindow = new StimulationTargetingToolWindow();

            stimulationTargetingToolWindow.DataContext = new StimulationTargetingBrainModelViewModel();

            try
            {
                stimulationTargetingToolWindow.ShowDialog();
            }
            catch (Exception exception)
            {
                // For a recognised special exception, the exception's own message is shown under a
                // fixed caption and logging is skipped.
                var notification = SpecialExceptionUserNotifications.FindSpecialException(exception);

                string errorCaption;

                if (notification is not null)
                {
                    errorCaption = "Stimulation Targeting Tool Error";
                    // InvokeAsync queues the error dialog on the dispatcher, so it shows after
                    // this handler has unwound rather than from inside the catch.
                    Application.Current.Dispatcher.InvokeAsync(
                        new Action(
                            () =>
                            {
                                _messageBoxService.ShowError(exception.Message, errorCaption);
                            }));
                    return;
                }

                await NordenixLogHelper.LogForDiagnosticsAsync(exception,
                    "Stimulation Targeting Tool Error");

                // ExceptionHelper decides whether the user sees the formatted exception text.
                // Otherwise the failure is only logged.
                if (ExceptionHelper.ShowMessageToUser(exception))
                {
                    var innerExceptionMessage = ExceptionHelper.FormatExceptionString(exception);

                    Application.Current.Dispatcher.InvokeAsync(
                        new Action(
                            () =>
                            {
                                _messageBoxService.ShowError(innerExceptionMessage,
                                    "Oops!!! Santa Barbara, we have a problem.");
                            }));
                }
            }
            finally
            {
                stimulationTargetingToolWindow.Dispose();
            }
        }

        /// <summary>
        /// Gated by the EEG license. Special exceptions from the modal dialog are turned into a
        /// queued error box, and any other exception is rethrown with "throw;", which keeps its
        /// original stack trace.
        /// </summary>
        private void GroupStudyButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkEEGLicense()) return;

            var wnd = new EEGGroupStudyWindow();
            wnd.DataContext = new EEGGroupStudyViewModel();
            App.BindPopupToMainWindow(wnd);
            try
            {
                wnd.ShowDialog();
            }
            catch(Exception exception)
            {
                // The message box service is resolved from the container here rather than taken
                // from the injected field.
                IMessageBoxService messageBox = ContainerLocator.Current.Resolve<IMessageBoxService>();
                var notification = SpecialExceptionUserNotifications.FindSpecialException(exception);

                if (notification != null)
                {
                    Application.Current.Dispatcher.InvokeAsync(
                        new Action(
                            () =>
                            {
                                messageBox.ShowError(notification.UserMsg, notification.Caption);
                            }));
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern as the EEG group study, gated by the ERP license. No view model is assigned
        /// here.
        /// </summary>
        private void ERPGroupStudyButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkERPLicense()) return;

            var wnd = new ERPGroupStudyWindow();
            App.BindPopupToMainWindow(wnd);
            try
            {
                wnd.ShowDialog();
            }
            catch (Exception exception)
            {
                IMessageBoxService messageBox = ContainerLocator.Current.Resolve<IMessageBoxService>();

                var notification = SpecialExceptionUserNotifications.FindSpecialException(exception);

                if (notification != null)
                {
                    Application.Current.Dispatcher.InvokeAsync(
                        new Action(
                            () =>
                            {
                                messageBox.ShowError(notification.UserMsg, notification.Caption);
                            }));
                }
                else
                {
                    throw;
                }
            }
        }

        private void ERPPrePostComparisonButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkERPLicense()) return;

            var vm = new SuiteERPPrePostComparisonViewModel(_settingsService, _messageBoxService);
            var wnd = new ERPPrePostReportWnd { DataContext = vm };
            App.BindPopupToMainWindow(wnd);
            try
            {
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                // Unlike the group study handlers, a special exception is shown at once rather
                // than queued, and the handler then returns. Any other exception is rethrown.
                var notification = SpecialExceptionUserNotifications.FindSpecialException(ex);

                if (notification != null)
                {
                    _messageBoxService.ShowError(notification.UserMsg, notification.Caption);
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Opens the popup whose buttons lead to the single and comparison AI report handlers.
        /// </summary>
        private void AIReportButton_Click(object sender, RoutedEventArgs e)
        {
            AIReportPopup.IsOpen = true;
        }

        /// <summary>
        /// License check, preflight, then window. Each early return has already shown its own
        /// message.
        /// </summary>
        private async void SingleAIReportButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkEEGLicense())
                return;

            var vm = new AIProfilingViewModel();

            if (!await _prepareAIReportAsync(vm, "Single AI report"))
                return;

            var window = new AIProfilingWindow
            {
                DataContext = vm
            };

            _showAIWindow(window);
        }

        private async void ComparisonAIReportButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkEEGLicense())
                return;

            var vm = new AIReportComparisonViewModel();

            if (!await _prepareAIReportAsync(vm, "AI Comparison report"))
                return;

            try
            {
                // The result is discarded. Failures are swallowed so that the comparison window
                // still opens.
                await StimProtocolListProvider.GetAllAsync();
            }
            catch (Exception)
            {
                // ignore for not blocking task because of this for now
            }

            var window = new AIReportComparisonWindow
            {
                DataContext = vm
            };

            _showAIWindow(window);
        }

        /// <summary>
        /// Instance twin of _logUpdateException, using the same named mutex and 2500 ms timeout.
        /// </summary>
        private void _logException(Exception ex)
        {
            SynchronizationHelper.AccessSharedResource(
                () =>
                {
                    new ExceptionLogger(SuiteAppResourcesController.AppName).LogException(ex);
                },
                exceptionAction: null,
                mutexName: "ExceptionLogMutex",
                timeOut: 2500);
        }

        /// <summary>
        /// Sends a GET request for the facility's credits with the function key header, creating a
        /// new client for each call. It returns null for a non-200 status, an empty or whitespace
        /// body, or text that does not parse. NumberStyles.Any with the invariant culture accepts
        /// thousands separators, so a body of "1,250" gives 1250 and "12.5" gives 12.5.
        /// </summary>
        private async Task<double?> _getAvailableCreditsAsync()
        {
            var licenseService = ContainerLocator.Current.Resolve<ILicenseService>();
            var restClient = new RestClient(ConfigurationManager.AppSettings["APIBaseUrl"]);
            var restRequest = new RestRequest($"availablecredits/getbyfacilityid/{licenseService.FacilityId}")
                .AddHeader("x-functions-key", licenseService.FunctionAccessKey)
                .AddHeader("Accept", "application/json");

            var response = await restClient.ExecuteAsync(restRequest);

            if (response.StatusCode != HttpStatusCode.OK) return null;

            if (string.IsNullOrWhiteSpace(response.Content)) return null;

            if (!double.TryParse(response.Content, NumberStyles.Any, CultureInfo.InvariantCulture, out var credits))
                return null;

            return credits;
        }

        /// <summary>
        /// Binds the window to the main window and shows it modally. A special exception becomes a
        /// queued error box, and any other exception is rethrown to the click handler.
        /// </summary>
        private void _showAIWindow(Window window)
        {
            var messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();

            App.BindPopupToMainWindow(window);
            try
            {
                window.ShowDialog();
            }
            catch (Exception e)
            {
                var notification = SpecialExceptionUserNotifications.FindSpecialException(e);

                if (notification == null) throw;

                Application.Current.Dispatcher.InvokeAsync(
                    () => { messageBoxService.ShowError(notification.UserMsg, notification.Caption); });
            }
        }

        /// <summary>
        /// Runs in a fixed order: disclaimer, update check, then credit lookup. It returns true
        /// only when no newer release was found (or the lookup failed) and the credits are
        /// positive, and it stores the credits on the view model. Every false path has already
        /// shown its own message.
        /// </summary>
        private async Task<bool> _prepareAIReportAsync(AIReportViewModelBase vm, string reportName)
        {
            var messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
            var busyIndicator = _busyIndicatorService.InitBusyIndicator();

            try
            {
                // An information-only disclaimer with a fixed 525 by 350 size. It offers no
                // cancel, so the flow continues once it is dismissed.
                messageBoxService.ShowInformation(
                    "Cloud-based AI analysis will be included in the report. The recording will be " +
                    "uploaded to the cloud, PHI (protected health information) will be removed. You & patient also agree " +
                    "that the data file may be added to a publicly available EEG database for z-score / AI database or protocol generation / research purposes.",
                    "Disclaimer", 525, 350);

                _busyIndicatorService.SetBusy(busyIndicator, "Checking for Updates...");

                try
                {
                    var newVersion = await ApplicationHelper.GetUpdateInfo();

                    if (newVersion != null)
                    {
                        // A newer release blocks the report. The busy indicator is freed before
                        // the message so it does not cover the dialog.
                        _busyIndicatorService.SetFree(busyIndicator, false, true);

                        messageBoxService.ShowInformation(
                            "AI Comparison works with the latest version of the software." + Environment.NewLine +
                            "Current Version: " + NordenixLogHelper.VersionNumber + Environment.NewLine +
                            $"Latest Version: {newVersion.TargetFullRelease.Version}" +
                            Environment.NewLine + "Please update your software and re-start.",
                            "Update Required");

                        return false;
                    }
                }
                catch (Exception e)
                {
                    // Errors from the update lookup are logged and ignored, so the preflight still
                    // moves on to the credit check when the feed cannot be reached.
                    _logException(e);
                }

                _busyIndicatorService.SetBusyProgress(busyIndicator, 50, "Waiting Server for credits");

                var credits = await _getAvailableCreditsAsync();

                // Freed before either credit message can appear. The finally block frees the
                // indicator again on every exit.
                _busyIndicatorService.SetFree(busyIndicator, false, false);

                if (credits == null)
                {
                    messageBoxService.ShowError("Unable to retrieve available credits.", "Unexpected Error");
                    return false;
                }

                // Zero or negative credits block the report and offer a link to the purchase page.
                if (credits <= 0)
                {
                    messageBoxService.ShowErrorHyperlink(
                        $"Not Enough Credits for {reportName}. You can contact NordeNix for credits. You can purchase credits ",
                        "Insufficient Credits", "click here", CreditsController.PurchaseCreditsUrl);
                    return false;
                }

                // The cast truncates toward zero, so 12.9 credits are stored as 12.
                vm.AvailableCredits = ((int)credits);
                return true;
            }
            catch (Exception e)
            {
                // Covers failures outside the update lookup, such as the credit request itself,
                // and reports them in a generic message.
                _logException(e);
                messageBoxService.ShowError("An unexpected error occurred while preparing the AI report.",
                    "Unexpected Error");
                return false;
            }
            finally
            {
                _busyIndicatorService.SetFree(busyIndicator, false, true);
            }
        }

        private void EEGMultipleReportButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_checkEEGLicense()) return;

            // The view model is built with the false flag and the shared settings and busy
            // services, and its page is invalidated before the window shows. Errors are handled
            // like the group studies: special exceptions are queued as errors, others rethrown.
            var vm = new MultipleReportViewModel(false, _settingsService, _busyIndicatorService);
            vm.InvalidatePage();

            var mWindow = new MultipleRecordReport();
            mWindow.DataContext = vm;
            App.BindPopupToMainWindow(mWindow);
            try
            {                      
                mWindow.ShowDialog();
            }
            catch(Exception exception)
            {
                IMessageBoxService messageBox = ContainerLocator.Current.Resolve<IMessageBoxService>();

                var notification = SpecialExceptionUserNotifications.FindSpecialException(exception);

                if (notification != null)
                {
                    Application.Current.Dispatcher.InvokeAsync(
                        new Action(
                            () =>
                            {
                                messageBox.ShowError(notification.UserMsg, notification.Caption);
                            }));
                }
                else
                {
                    throw;
                }
            }
        }

        private void RalvidorInterfaceButton_Click(object sender, RoutedEventArgs e)
        {
            // A relative path resolved against the current directory. There is no existence check,
            // so a missing file throws from Process.Start.
            var exe = new ProcessStartInfo
            {
                FileName = RalvidorInterfaceExePath,
                UseShellExecute = true
            };
            Process.Start(exe);
        }

        /// <summary>
        /// A re-entrancy guard for the handler below. It is cleared in that handler's finally
        /// block.
        /// </summary>
        private bool _isMindSyncLightConnectBusy;

        /// <summary>
        /// If the tool is installed and running, an information box appears; if installed but not
        /// running, it is launched. Otherwise the user is offered a download, and the install runs
        /// behind a cancellable progress popup.
        /// </summary>
        private async void MindSyncLightConnectButton_Click(object sender, RoutedEventArgs e)
        {
            var mindSyncLightConnect = new MindSyncLightConnectService();

            // The handler runs on the UI thread, so a second click made during one of the awaits
            // sees the flag set and returns at once.
            if (_isMindSyncLightConnectBusy)
                return;

            _isMindSyncLightConnectBusy = true;
            try
            {
                if (mindSyncLightConnect.IsInstalled)
                {
                    if (mindSyncLightConnect.IsRunning())
                    {
                        _messageBoxService.ShowInformation(
                            $"{MindSyncLightConnectService.DisplayName} is already running.",
                            MindSyncLightConnectService.DisplayName);
                        return;
                    }

                    // The false argument is passed through unchanged. A failed launch shows the
                    // result's Information text as a warning.
                    var launchResult = await mindSyncLightConnect.LaunchAsync(false);
                    if (!launchResult.IsSuccessful)
                    {
                        _messageBoxService.ShowWarning(
                            launchResult.Information,
                            MindSyncLightConnectService.DisplayName + " Launch Error");
                    }
                    return;
                }

                // Not installed - offer to download and install it.
                var confirmation = _messageBoxService.ShowOkCancel(
                    $"{MindSyncLightConnectService.DisplayName} is not installed. It connects a MindSync Light " +
                    $"device and streams its EEG to LSL.{Environment.NewLine}{Environment.NewLine}" +
                    "Do you want to download and install it now?",
                    "Install MindSyncLight-Connect",
                    CustomDialogIcons.Question);

                if (confirmation != CustomDialogResults.OK)
                    return;

                // Unlike the startup check, this connectivity probe runs synchronously on the UI
                // thread.
                if (!WebHelper.InternetAvailable())
                {
                    _messageBoxService.ShowWarning(
                        $"No internet connection. {MindSyncLightConnectService.DisplayName} cannot be " +
                        "downloaded, please try again when you are online.",
                        MindSyncLightConnectService.DisplayName);
                    return;
                }

                // The token source is disposed when the method exits, after the install task has
                // completed.
                using var cts = new CancellationTokenSource();
                var progressBar = new CircularProgressBarPopup("Downloading",
                    $"Downloading {MindSyncLightConnectService.DisplayName}...", true);

                var isInstalling = false;
                // Cancel is honoured only during the download. Once the install callback sets
                // isInstalling, clicks are ignored so the install is not interrupted.
                progressBar.CancellationRequestedEvent += (_, _) =>
                {
                    if (Volatile.Read(ref isInstalling))
                        return;

                    cts.Cancel();
                    progressBar.StopProgress();
                };

                var lastPercent = -1;
                // Created on the UI thread, so its callbacks are posted back there. Repeats are
                // dropped: reports of 12.3 and then 12.8 both truncate to 12, so only the first
                // updates the bar. Reports after a cancel are ignored.
                var downloadProgress = new Progress<double>(percent =>
                {
                    var current = (int)percent;
                    if (current == lastPercent || cts.IsCancellationRequested)
                        return;

                    lastPercent = current;
                    progressBar.SetProgress(lastPercent);
                });

                Result installResult = null;
                // Runs off the UI thread, and finally closes the popup whether the task succeeds,
                // fails or is cancelled.
                var installTask = Task.Run(async () =>
                {
                    try
                    {
                        installResult = await mindSyncLightConnect.DownloadInstallAndLaunchAsync(
                            downloadProgress,
                            () =>
                            {
                                // This volatile write pairs with the volatile read in the cancel
                                // handler, which can run on a different thread.
                                Volatile.Write(ref isInstalling, true);
                                progressBar.SetMessage("Installing MindSyncLight-Connect...");
                            },
                            cts.Token);
                    }
                    finally
                    {
                        progressBar.StopProgress();
                    }
                });

                progressBar.ShowProgress();
                await installTask;

                // Shows the cancel notice only when the user cancelled before the install phase
                // began and the result failed. Later failures fall through to the error path
                // below.
                if (cts.IsCancellationRequested && !isInstalling && !installResult.IsSuccessful)
                {
                    _messageBoxService.ShowInformation("Download cancelled.", MindSyncLightConnectService.DisplayName);
                    return;
                }

                // The result's exception, when there is one, is logged before the Information text
                // is shown to the user.
                if (!installResult.IsSuccessful)
                {
                    if (installResult.Exception != null)
                    {
                        await NordenixLogHelper.LogForDiagnosticsAsync(
                            installResult.Exception, "MindSyncLight-Connect Install Error");
                    }

                    _messageBoxService.ShowError(
                        $"{MindSyncLightConnectService.DisplayName} could not be installed and started." +
                        $"{Environment.NewLine}{installResult.Information}",
                        "MindSyncLight-Connect Install Error");
                }
            }
            catch (Exception ex)
            {
                // Catches failures from any step, including the rethrow of installTask, then logs
                // them and shows the message.
                await NordenixLogHelper.LogForDiagnosticsAsync(ex,
                    MindSyncLightConnectService.DisplayName + " Launch Error");
                _messageBoxService.ShowError(ex.Message,
                    MindSyncLightConnectService.DisplayName + " Error");
            }
            finally
            {
                // Cleared on every exit path, so the button works again after an early return or
                // an error.
                _isMindSyncLightConnectBusy = false;
            }
        }

        private void ImpedanceButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The busy popup covers the device scan. It is freed before any result message is
                // shown.
                var busyIndicatorPopup = _busyIndicatorService.InitBusyIndicator(false,false);
                _busyIndicatorService.SetBusy(busyIndicatorPopup, "Detecting Devices...");

                _deviceService.RefreshNFDevices();

                var anyQCheckDevice = _deviceService.AnyQCheckDevice();

                NordenixDeviceChainList q21DeviceChainList = _deviceService.GetQ21EEGDevices();
                var allQ21DevicesImpedanceCapable = _deviceService.AreAllQ21DevicesImpedanceCapable();

                var showQCheckWindow = false;
                // For example, with no QCheck device, and a Q21 list present but one device in it
                // not impedance capable, the condition is false and the error below appears.
                if (anyQCheckDevice || (q21DeviceChainList != null && allQ21DevicesImpedanceCapable))
                {
                    showQCheckWindow = true;
                }

                _busyIndicatorService.SetFree(busyIndicatorPopup, false, false);

                if (!showQCheckWindow)
                {
                    _messageBoxService.ShowError("No Impedance device found;");
                    return;
                }

                // The window receives the simulation flag from App. If it reports no impedance
                // device, the handler returns silently and the window is never shown.
                var qCheckWindow = new QCheckWindow(_messageBoxService, _deviceService, App.SimulateNFDevices);

                if (!qCheckWindow.AnyImpedanceDeviceFound)
                    return;

                App.BindPopupToMainWindow(qCheckWindow);

                qCheckWindow.ShowDialog();
            }
            catch (Exception exception)
            {
                // Any exception from detection or the window is shown with its message under the
                // "Device Error" caption.
                _messageBoxService.ShowError(exception.Message, "Device Error");
            }
        }
    }
}
