/*
 * A three-step startup wizard (choose a session mode, then a patient, then an EEG device) runs in
 * one window, swapping step controls into MainContentControl until it closes with DialogResult
 * true. Window_Loaded first makes sure the database exists and checks the license through the web
 * service. Only after that does it create the three step controls and subscribe to their patient
 * and device events, so the controls are null before loading finishes. _currentStep decides what
 * Back and Forward do and which step the visibility helpers act on. Callers read
 * SelectedSessionType, SelectedPatient and OpenSessionFilePath after the dialog returns.
 */
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.ErrorHandling;
using Nordenix.Common.WPF.Controls;
using Nordenix.Common.WPF.Controls.DeviceSelection;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Controls;
using Nordenix.Feedback.Interfaces;
using Nordenix.Feedback.Models.Enums;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.License;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Nordenix.Common.Scenarios.Models.Enums;
using Newtonsoft.Json;
using MelroTor.Persistence.Interfaces;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace Nordenix.Feedback.Views
{
    public partial class StartupWindow
    {
        /// <summary>
        /// Steps in wizard order; BackButton_Click moves back one step and ForwardButton_Click
        /// moves forward one step after that step's checks pass.
        /// </summary>
        private enum NavigationStep
        {
            SessionSelection,
            SelectPatient,
            DeviceSelection
        }

        /// <summary>
        /// Set when Forward is pressed on the first step with a mode chosen, even if the later
        /// checks then stop the wizard from advancing.
        /// </summary>
        public SessionMode SelectedSessionType { get; private set; }

        /// <summary>
        /// Set only when the user confirms a file in the open-file dialog; otherwise it keeps its
        /// previous value.
        /// </summary>
        public string OpenSessionFilePath { get; private set; }

        private readonly IFeedbackAppService _feedbackAppService;
        private readonly IDeviceService _deviceService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ICommonSettingsService _settingsService;
        private readonly IWebService _webService;
        private readonly ILicenseService _licenseService;
        private readonly IDatabaseInitializer _databaseInitializer;

        /// <summary>
        /// Each Show* method sets this, and the forward-button helpers compare against it so that
        /// events arriving while another step is shown do not change the button.
        /// </summary>
        private NavigationStep _currentStep = NavigationStep.SessionSelection;

        private SessionSelectionControl _sessionSelectionControl;
        private PatientAddAndSelectControl _patientSelectionControl;
        private DeviceSelectionControl _deviceSelectionControl;

        /// <summary>
        /// Keeps the last non-null patient; a null selection clears SelectedPatientText but leaves
        /// this unchanged.
        /// </summary>
        public PatientDto SelectedPatient { get; private set; }
        public string SelectedPatientText { get; set; }
        public string SelectedDeviceText { get; set; }

        /// <summary>
        /// Stays false until the license check in Window_Loaded returns Continue; while false,
        /// Forward on the first step never advances.
        /// </summary>
        bool _isLicenseFound;

        public StartupWindow(
            IDatabaseInitializer databaseInitializer,
            IFeedbackAppService appService,
            IWebService webService,
            ILicenseService licenseService,
            IDeviceService deviceService,
            IMessageBoxService messageBoxService,
            ICommonSettingsService settingsService)
        {
            Title = FeedbackAppResourcesController.AppTitle;
            InitializeComponent();

            _databaseInitializer = databaseInitializer;
            _deviceService = deviceService;
            _feedbackAppService = appService;
            _messageBoxService = messageBoxService;
            _settingsService = settingsService;
            _webService = webService;
            _licenseService = licenseService;

            // Shown in the info box until the device control raises its OK event with a
            // description.
            SelectedDeviceText = "No Device Selected";
        }

        /// <summary>
        /// The device control's OK event passes its description string; the handler refreshes the
        /// info box, then the forward and impedance buttons, from the device service's current
        /// state.
        /// </summary>
        private void _deviceSelectionControl_OkClickedEvent(object sender, string eventArgs)
        {
            SelectedDeviceText = eventArgs;
            _updateInfoBoxDeviceSelection();
            _setDeviceSelectionForwardButtonVisibility();
            _updateImpedanceButtonStatus();
        }

        /// <summary>
        /// Enables the button only when the device service reports that all Q21 devices can measure
        /// impedance; the tooltip explains either outcome.
        /// </summary>
        private void _updateImpedanceButtonStatus()
        {
            if (_deviceService.AreAllQ21DevicesImpedanceCapable())
            {
                ImpedanceButton.IsEnabled = true;
                ImpedanceButton.ToolTip = "Q21 with impedance capability detected. Click to open the impedance measurement window.";
            }
            else
            {
                ImpedanceButton.IsEnabled = false;
                ImpedanceButton.ToolTip = "No QCheck device, Q21 with Impedance measurement capability, or Ralvidor device detected.";
            }
        }

        private void _updateInfoBoxDeviceSelection()
        {
            _updateInfoBox(false, SelectedDeviceText);
        }
        private void _updateInfoBoxPatientSelection()
        {
            _updateInfoBox(true, SelectedPatientText);
        }

        /// <summary>
        /// Rebuilds the text block as a bold label followed by the text. For devices, any text
        /// containing "playback" in any letter case, such as "File Playback", is shortened to
        /// "Playback". Patient text is shown unchanged.
        /// </summary>
        private void _updateInfoBox(bool isPatient, string text)
        {
            var label = "Selected Device: ";
            if (isPatient)
            {
                label = "Selected Patient: ";
            }
            else
            {
                // The null/empty check comes first so that ToLowerInvariant is never called on
                // null.
                if (!string.IsNullOrEmpty(text) && text.ToLowerInvariant().Contains("playback"))
                {
                    text = "Playback";
                }
            }

            InfoTextBlock.Inlines.Clear();
            InfoTextBlock.Inlines.Add(new Run(label) { FontWeight = FontWeights.Bold });
            InfoTextBlock.Inlines.Add(new Run(text));

        }

        /// <summary>
        /// A null selection only clears the text and returns. SelectedPatient, the info box and the
        /// forward button keep their current state until the next update.
        /// </summary>
        private void _patientSelectionControl_SelectPatientEvent(object sender, PatientDto e)
        {
            if (e is null)
            {
                SelectedPatientText = string.Empty;
                return;
            }

            // For example, Id 7 produces "Id=7, Name= " followed by the first name, a space and
            // the last name.
            SelectedPatientText = $"Id={e.Id}, Name= {e.FirstName} {e.LastName}";
            SelectedPatient = e;
            _updateInfoBoxPatientSelection();
            _setPatientSelectionForwardButtonVisibility();
        }

        /// <summary>
        /// Collapsed, unlike Hidden, also removes the button from layout.
        /// </summary>
        private void _setForwardButtonVisibility(bool isVisible)
        {
            ForwardButton.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Hides Forward on the patient step until some patient text exists; on any other step it
        /// does nothing.
        /// </summary>
        private void _setPatientSelectionForwardButtonVisibility()
        {
            if (_currentStep == NavigationStep.SelectPatient)
            {
                var isVisible = !string.IsNullOrEmpty(SelectedPatientText);
                _setForwardButtonVisibility(isVisible);
            }
        }

        /// <summary>
        /// On the device step, Forward is shown for Playback always, for Nordenix only when at
        /// least one Q21 device exists, and for LSL only when at least one stream is selected.
        /// NoSelection and any other value keep it hidden, and a null list counts as empty through
        /// ?.Any() == true.
        /// </summary>
        private void _setDeviceSelectionForwardButtonVisibility()
        {
            if (_currentStep != NavigationStep.DeviceSelection)
            {
                return;
            }

            var isVisible = false;
            switch (_deviceService.SelectedEEGSource)
            {
                case EEGDeviceSelectionType.Playback:
                    isVisible = true;
                    break;
                case EEGDeviceSelectionType.Nordenix:
                    var devices = _deviceService.GetQ21EEGDevices();
                    isVisible = devices?.Any() == true;
                    break;
                case EEGDeviceSelectionType.LSLSource:
                    var streams = _deviceService.GetSelectedStreamDevices();
                    isVisible = streams?.Any() == true;
                    break;
                case EEGDeviceSelectionType.NoSelection:
                    break;
            }

            _setForwardButtonVisibility(isVisible);
        }

        /// <summary>
        /// On the first step, Forward is always visible and Back and Impedance are hidden, because
        /// the checks run on click.
        /// </summary>
        private void ShowSessionSelectionControl()
        {
            MainContentControl.Content = _sessionSelectionControl;
            BackButton.Visibility = Visibility.Collapsed;
            ImpedanceButton.Visibility = Visibility.Collapsed;
            _setForwardButtonVisibility(true);
            DeviceSelectionWarningLabel.Visibility = Visibility.Collapsed;
            _currentStep = NavigationStep.SessionSelection;
        }

        /// <summary>
        /// The step is set before the forward helper runs, because that helper acts only when
        /// _currentStep is SelectPatient.
        /// </summary>
        private void ShowSelectPatientControl()
        {
            MainContentControl.Content = _patientSelectionControl;
            _updateInfoBoxPatientSelection();
            BackButton.Visibility = Visibility.Visible;
            ImpedanceButton.Visibility = Visibility.Collapsed;
            _currentStep = NavigationStep.SelectPatient;
            _setPatientSelectionForwardButtonVisibility();
            DeviceSelectionWarningLabel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The same order applies here: set the step first, then the buttons. Impedance is visible
        /// here, but it is enabled only when _updateImpedanceButtonStatus allows it.
        /// </summary>
        private void ShowDeviceSelectionControl()
        {
            MainContentControl.Content = _deviceSelectionControl;
            _updateInfoBoxDeviceSelection();
            BackButton.Visibility = Visibility.Visible;
            ImpedanceButton.Visibility = Visibility.Visible;
            _currentStep = NavigationStep.DeviceSelection;
            _setDeviceSelectionForwardButtonVisibility();
            _updateImpedanceButtonStatus();
            DeviceSelectionWarningLabel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Device monitoring stops while the modal impedance window is open. It restarts only after
        /// the window closes normally, and only if hardware auto-detection is enabled. The catch
        /// path returns without restarting it.
        /// </summary>
        private void ImpedanceButton_Click(object sender, RoutedEventArgs e)
        {
            // stop the monitoring service before showing the QCheck window
            _deviceService.StopMonitoring();
            try
            {
                // show the QCheck window
                var window = new QCheckWindow(
                    _messageBoxService,
                    _deviceService,
                    App.SimulateNFDevices);

                window.ShowDialog();
            }
            catch (Exception exc)
            {
                // Only exceptions that SpecialExceptionUserNotifications recognises are handled
                // here; all others are rethrown.
                var notification = SpecialExceptionUserNotifications.FindSpecialException(exc);
                if (notification is null)
                {
                    // A bare throw keeps the original stack trace.
                    throw;
                }

                // InvokeAsync queues the error box on the dispatcher so that this handler can
                // finish refreshing devices and return first.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    _messageBoxService.ShowError(notification.UserMsg, notification.Caption);
                });
                _deviceService.RefreshNFDevices();
                return;
            }

            if (_settingsService.IsEnableAutoDetectionOfHardware)
            {
                _deviceService.StartMonitoring();
            }
        }

        /// <summary>
        /// There is no SessionSelection case because Back is collapsed on the first step.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            switch (_currentStep)
            {
                case NavigationStep.SelectPatient:
                    ShowSessionSelectionControl();
                    break;
                case NavigationStep.DeviceSelection:
                    ShowSelectPatientControl();
                    break;
            }
        }

        /// <summary>
        /// Each case checks its step's preconditions, and any failed check returns silently so the
        /// wizard stays on the current step.
        /// </summary>
        private async void ForwardButton_Click(object sender, RoutedEventArgs e)
        {
            switch (_currentStep)
            {
                case NavigationStep.SessionSelection:
                    if (MainContentControl.Content is not SessionSelectionControl sessionSelectionControl)
                    {
                        return;
                    }

                    if (sessionSelectionControl.SelectedSessionType is null)
                    {
                        return;
                    }

                    SelectedSessionType = sessionSelectionControl.SelectedSessionType.Value;

                    // ProtocolDesigner is recorded as the selected type but stops here, before the
                    // license check.
                    if (SelectedSessionType == SessionMode.ProtocolDesigner)
                    {
                        return;
                    }

                    // Without a license, neither OpenSession nor NewSession advances.
                    if (!_isLicenseFound)
                    {
                        return;
                    }

                    if (SelectedSessionType == SessionMode.OpenSession)
                    {
                        if (!_openSession())
                        {
                            return;
                        }
                        // OpenSession skips the patient and device steps; DialogResult true tells
                        // the caller to use OpenSessionFilePath.
                        DialogResult = true;
                        Close();
                    }
                    else
                    {
                        // Session types other than OpenSession and NewSession pass the licence
                        // check but do not advance.
                        if (SelectedSessionType == SessionMode.NewSession)
                        {
                            ShowSelectPatientControl();
                        }
                    }
                    break;

                case NavigationStep.SelectPatient:
                    if (MainContentControl.Content is not PatientAddAndSelectControl patientAndSelectControl)
                    {
                        return;
                    }

                    // A negative id means no patient is selected.
                    var patientId = patientAndSelectControl.GetSelectedPatientId();
                    if (patientId < 0)
                    {
                        return;
                    }

                    ShowDeviceSelectionControl();
                    break;
                case NavigationStep.DeviceSelection:
                    // This step is not validated again; Forward is only visible here when
                    // _setDeviceSelectionForwardButtonVisibility allowed it.
                    DialogResult = true;
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Returns true only when the user confirms an existing .nfx file; a cancelled dialog
        /// returns false and leaves OpenSessionFilePath unchanged.
        /// </summary>
        private bool _openSession()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog()
            {
                Title = "Select a File",
                Filter = "NFX Files (*.nfx)|*.nfx",
                CheckFileExists = true
            };

            if (dlg.ShowDialog() == true)
            {
                // Get the file path
                OpenSessionFilePath = dlg.FileName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any close that did not set a result, such as the title-bar button, reports false so the
        /// caller can tell cancellation apart from completion.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!DialogResult.HasValue)
            {
                DialogResult = false;
            }
        }

        /// <summary>
        /// Forward stays disabled while the database setup and license check are awaited. Any
        /// exception from the license check counts as no license. The step controls and their event
        /// subscriptions exist only after both awaits finish.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Disable forward button until license check has completed
            ForwardButton.IsEnabled = false;

            // Initialize the database
            await _databaseInitializer.EnsureDatabaseCreated(_settingsService.WorkspacePath);

            // Check the license
            try
            {
                var result = await _webService.CheckLicense(false);
                // Only a Continue result counts as a license; any other WebServiceResult leaves
                // the flag false.
                _isLicenseFound = result == WebServiceResult.Continue;
            }
            catch (Exception)
            {
                 _isLicenseFound = false;
            }

            // Restore forward button to its state
            ForwardButton.IsEnabled = true;

            _sessionSelectionControl = new SessionSelectionControl(_feedbackAppService);
            _patientSelectionControl = new PatientAddAndSelectControl();
            _deviceSelectionControl = new DeviceSelectionControl(false);

            MainContentControl.Content = _sessionSelectionControl;

            ShowSessionSelectionControl();

            // Subscribed only after the controls are created, since they are built in this handler
            // rather than in the constructor.
            _patientSelectionControl.SelectPatientEvent += _patientSelectionControl_SelectPatientEvent;
            _deviceSelectionControl.OkClickedEvent += _deviceSelectionControl_OkClickedEvent;
        }
    }
}
