/*
 * Runs the main window's startup, loading and closing for a feedback session. The constructor
 * checks the license, subscribes to inter-component events and shows the modal StartupWindow. If
 * that dialog is accepted, the chosen session type, file path and patient are stored in the app
 * service and pushed into the ViewManager, and the two commands are created. If it is not
 * accepted, a shutdown flag is set and both commands stay null. When the window loads, the docking
 * and toolbar views are created, an opened session file is loaded with retries, and a
 * license-expiry notice may be shown. On closing, the NFB controller is disposed and the EEG
 * source choice is saved.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Models.ViewManagers.Base;
using Nordenix.Feedback.Interfaces;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Models.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.License;
using Nordenix.Feedback.Docking;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Helpers;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.Common.Scenarios.Interfaces;
using MelroTor.Persistence.Interfaces;
using Nordenix.Feedback.Views;
using Nordenix.CoreUtils.Devices;
using MelroTor.Presenter.Interfaces;
using Nordenix.CoreUtils.NFFile;

namespace Nordenix.Feedback.ViewModels
{
    public class MainWindowViewModel : NordenixCommonDocumentComponent<FeedbackViewManagerBase>
    {
        private readonly IDockingLayout _dockingLayout;
        private readonly FeedbackToolbarsManager _toolbarsManager;
        private readonly IMessageBoxService _messageBoxService;
        private readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer();
        private readonly ITimeTracker _timeTrackingService;
        private readonly ILicenseService _licenseService;
        private readonly IWebService _webService;
        private readonly ICommonSettingsService _settingsService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPatientService _patientService;
        private readonly IDeviceService _deviceService;
        private readonly IFeedbackAppService _appService;

        public DelegateCommand OnLoadedCommand { get; }
        public DelegateCommand OnClosingCommand { get; }

        public string ProgramTitle => FeedbackAppResourcesController.AppTitle;
        /// <summary>
        /// Copied from the app service in the constructor for open sessions. After each failed
        /// open, _onLoadedAsync replaces it with the user's next file choice, and an empty value
        /// makes the application shut down.
        /// </summary>
        private string _openSessionFilePath;

        public MainWindowViewModel(
            IDatabaseInitializer databaseInitializer,
            ICommonSettingsService settingsService,
            IEventAggregator eventAggregator,
            IMessageBoxService messageBoxService,
            IDockingLayout dockingLayout,
            IDocumentService documentService,
            IFeedbackAppService appService,
            IFeedbackRecordingService feedbackRecordingService,
            ITimeTracker timeTrackingService,
            ILicenseService licenseService,
            IWebService webService,
            IDeviceService deviceService)
        {
            // The license is checked first, before any service is stored or any dialog is shown.
            if (!licenseService.IsLicenseActivated)
            {
                messageBoxService.ShowWarning("Feedback license is not found. Please request license from suite application", "License Error");
                Application.Current.Shutdown();
            }
            _settingsService = settingsService;

            _eventAggregator = eventAggregator;

            _messageBoxService = messageBoxService;

            _settingsService = settingsService;

            _dockingLayout = dockingLayout;

            _timeTrackingService = timeTrackingService;

            _licenseService = licenseService;

            _webService = webService;
            _deviceService = deviceService;
            _appService = appService;

            // Handlers run on the UI thread because the CloseApp handler shuts the process down
            // from here.
            _eventAggregator.GetEvent<CommonInterComponentEvent>().Subscribe(_commonInterComponentEventSubscription, ThreadOption.UIThread);

            // StartupWindow receives the same services and collects the session type, an optional
            // file path and an optional patient.
            StartupWindow startupWindow = new StartupWindow(databaseInitializer, appService, webService, licenseService, deviceService, messageBoxService, settingsService);
            var dialogResult = startupWindow.ShowDialog();

            // ShowDialog returns a nullable bool, so both false and null (a window closed without
            // a result) take the shutdown branch.
            if (dialogResult != true) {
                // The flag lets _onLoadedAsync return at once if the window still gets its Loaded
                // event.
                appService.SetShutdownApp(true);
                Application.Current.Shutdown();
            } else {
                appService.SetSessionMode(startupWindow.SelectedSessionType);
                FeedbackAppResourcesController.InitializeSessionFolder(startupWindow.SelectedSessionType);
                // An empty path or a null patient is not written, so the app service keeps
                // whatever value it already held.
                if (!string.IsNullOrEmpty(startupWindow.OpenSessionFilePath)){
                    appService.SetOpenSessionFilePath(startupWindow.OpenSessionFilePath);
                }
                if (startupWindow.SelectedPatient != null){
                    appService.SetSelectedPatient(startupWindow.SelectedPatient);
                }

                // The mode is read back from the app service rather than from the dialog, so later
                // code and this branch see the same stored value.
                if (appService.GetSessionMode() == SessionMode.OpenSession) {
                    // This path may be empty, in which case _onLoadedAsync shuts the application
                    // down instead of opening anything.
                    _openSessionFilePath = appService.GetOpenSessionFilePath();
                    ViewManager.SetSessionMode(SessionMode.OpenSession);
                } else {
                    //new session
                    var patientDto = appService.GetSelectedPatient();
                    // A new session cannot proceed without a patient, so a missing one ends the
                    // application here.
                    if(patientDto == null) {
                        appService.SetShutdownApp(true);
                        Application.Current.Shutdown();
                        return;
                    }

                    ViewManager.SetSessionMode(SessionMode.NewSession);

                    // Gender and Handedness are turned into strings with ToString, and the
                    // remaining patient fields are copied as they are.
                    PatientInformation patientInformation = new PatientInformation {
                        DateOfBirth = patientDto.BirthDate,
                        Ethnicity = patientDto.Ethnicity,
                        FirstName = patientDto.FirstName,
                        Gender = patientDto.Gender.ToString(),
                        Handedness = patientDto.Handedness.ToString(),
                        LastName = patientDto.LastName,
                        PatientId = patientDto.Id,
                        TreatmentPlan = patientDto.TreatmentPlan
                    };
                    ViewManager.SetPatientInformation(patientInformation);

                    //Load the neurofeedback protocol carried by the selected LSL stream, if any.
                    var lslProtocolResult = feedbackRecordingService.LoadProtocolFromSelectedStream();
                    // A failed protocol load only produces a warning; the session still starts and
                    // the user picks a protocol by hand. Because Data is accessed with ?., a
                    // failed result with no data leaves the file name empty in the message.
                    if (!lslProtocolResult.IsSuccessful) {
                        _messageBoxService.ShowWarning(
                            $"The LSL stream carries a neurofeedback protocol ({lslProtocolResult.Data?.FileName}) that could not be read:{Environment.NewLine}" +
                            $"{lslProtocolResult.Information}{Environment.NewLine}{Environment.NewLine}" +
                            "Please select a protocol manually.",
                            "LSL Stream Protocol");
                    }
                }

                // The toolbars manager is resolved from the Prism container and is not a
                // constructor parameter.
                _toolbarsManager = ContainerLocator.Container.Resolve<FeedbackToolbarsManager>();

                // DelegateCommand takes an Action, so the async lambda runs as fire-and-forget and
                // the command does not wait for loading to finish.
                OnLoadedCommand = new DelegateCommand(async () => await _onLoadedAsync());
                OnClosingCommand = new DelegateCommand(_onClosingCommandHandler);
            }
            _timeTrackingService = timeTrackingService;
            _licenseService = licenseService;
            _webService = webService;
        }

        /// <summary>
        /// Returns the chosen .nfx path, or String.Empty on cancel. In _onLoadedAsync's retry loop,
        /// that empty string is what makes the application shut down.
        /// </summary>
        private string _openSession()
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.Title = "Select a File";
            fileDialog.Filter = "NFX Files (*.nfx)|*.nfx";
            // Only a file that exists can be returned, so a typed name for a missing file is
            // rejected by the dialog itself.
            fileDialog.CheckFileExists = true;
            if(fileDialog.ShowDialog() == true)
            {
                return fileDialog.FileName;
            }
            else
            {
                return String.Empty;
            }
        }

        private void _onClosingCommandHandler()
        {
            // When the state is Done, the controller is not disposed and the EEG source is not
            // saved.
            if(ViewManager.GetCurrentNFBState() == NFBState.Done) {
                return;
            }
            ViewManager.DisposeNFBController();
            // Stores the current EEG source as the last selection in the shared settings.
            _settingsService.LastSelectedEEGDeviceSelectionType = _deviceService.SelectedEEGSource;
        }

        private async Task _onLoadedAsync()
        {
            // Set when startup was cancelled, so no views are built.
            if (_appService.GetShutdownApp()){
                return;
            }
            // Docking views and then toolbar views are created before any session file is opened.
            _dockingLayout.CreateViews();

            _toolbarsManager.CreateViews();

            // This is a retry loop. The first attempt uses the path from the startup dialog. On
            // failure the error is shown and logged, and a file dialog asks for another .nfx file.
            // Cancelling gives an empty path, which shuts the application down on the next pass.
            if (ViewManager.GetSessionMode() == SessionMode.OpenSession) {
                bool isOpened = false;
                while (!isOpened) {
                    if(string.IsNullOrEmpty(_openSessionFilePath)){
                        Application.Current.Shutdown();
                        return;
                    }
                    try {
                        var fileResult = await ViewManager.FeedbackOpenDocumentFromFile(_openSessionFilePath);
                        // Success is recorded before any exception is rethrown. A failed result
                        // that carries an exception is therefore shown and logged like a thrown
                        // one. A failed result without an exception goes straight to the file
                        // dialog with no message.
                        isOpened = fileResult.IsSuccessful;
                        if(fileResult.Exception != null) {
                            throw fileResult.Exception;
                        }
                    } catch(Exception ex) {
                        _messageBoxService.ShowError(ex.Message, "Open Feedback Error");
                        await NordenixLogHelper.LogForDiagnosticsAsync(ex, "FeedbackOpenDocumentFromFile", false, null, true);
                    }
                    if (!isOpened) {
                        _openSessionFilePath = _openSession();
                    }
                }
                // The title is set to the path that finally opened, which may differ from the one
                // chosen at startup.
                ApplicationHelper.SetTitle(_openSessionFilePath);
            }

            // If the license is not expired, the suppress flag is reset so that a later expiry is
            // announced again. If it is expired and the flag is false, the prompt is shown and its
            // return value becomes the new flag, so true hides the notice on later loads.
            var isExpired = _licenseService.IsLicenseExpired;
            if (!isExpired) {
                _settingsService.DoNotShowLicenseExpiredMessage = false;
            } else if (isExpired && !_settingsService.DoNotShowLicenseExpiredMessage) {
                
                var result = _messageBoxService.ShowWarningWithShowAgainPrompt("Your license has expired. Renew to access the latest features.", "Licence Expired");
                _settingsService.DoNotShowLicenseExpiredMessage = result;
            }
        }

        private void _commonInterComponentEventSubscription(CommonInterComponentEventArgs eventArgs)
        {
            // Only CloseApp is handled here; every other event type is ignored.
            if (eventArgs.EventType == CommonInterComponentEventType.CloseApp)
            {
                // The App cleanup runs first, then Environment.Exit(0) ends the process directly
                // instead of going through the WPF shutdown sequence.
                App.ApplicationCloses();
                Environment.Exit(0);
            }
        }
    }
}
