/*
 * Runs a five-page wizard that takes eyes-open, eyes-closed and ERP recording files through local
 * profiling, cloud AI analysis and report generation. Page navigation goes through CurrentIndex,
 * whose setter picks the control from _pages and refreshes the Next/Previous bindings. Events from
 * the child view models flow back here: file selection enables later options, credit changes
 * refresh TotalCredits, and the final page's start, cancel, reset and open events drive the run
 * and its results. A run in _runStudy checks credits and files and confirms recording consistency.
 * It then profiles the files on a background task, strips patient identity from copies, zips and
 * uploads them to Azure Blob Storage, calls the AI HTTP workflow with a SAS link, writes the .docx
 * report and deducts credits. Each run creates a new _cancellationTokenSource, which the cancel
 * event and OnClosing signal, and it sets _reportFilePath only when the report is written.
 */
using Accord.Statistics;
using Azure;
using Azure.Core;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using NAudio.CoreAudioApi.Interfaces;
using NordeNix.Common.ML2Wrapper;
using NordeNix.Common.ML2Wrapper.MagicProfiler;
using NLog;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using Nordenix.Common.Scenarios.Interfaces;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using Nordenix.Common.Cloud;
using Nordenix.Common.License;
using Nordenix.Common.WPF.Controllers;
using Nordenix.Common.WPF.Controls.AIReportControls;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.AIProfilingReport;
using Nordenix.CoreUtils.DataProcessing;
using MelroTor.Presenter;
using MelroTor.Scenarios.Document;
using MelroTor.Scenarios.Helpers;
using Nordenix.PowerReportSfNet5;
using Nordenix.Report;
using Nordenix.CoreUtils;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Common.Cloud.Consts;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.Cloud.Enums;
using Accord;
using Zalbezo.Common.Inverse.Targeting;
using Zalbezo.Common.Services.DSP;
using Nordenix.Common.CascadeProcessing.ERP;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Events;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Common.Scenarios.Helpers;
using Zalbezo.Common.WinServices;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReport
{
    /// <summary>
    /// AvailableCredits and MessageBoxService are not declared in this class and come through
    /// AIReportViewModelBase; _runStudy reads and lowers AvailableCredits after a charged run.
    /// </summary>
    public class AIProfilingViewModel : AIReportViewModelBase
    {
        /// <summary>
        /// License details supply the facility block written into the uploaded information file by
        /// _createInformationFile.
        /// </summary>
        private readonly ILicenseService _licenseService;
        private readonly ICommonSettingsService _settingsService;

        /// <summary>
        /// The constructor resolves this from the container and subscribes to its ProgressEvent so
        /// the cloud workflow's messages reach the final page's progress label; Dispose detaches
        /// that handler.
        /// </summary>
        private readonly IAIHttpWorkflow _aiHttpWorkflow;
        
        public DelegateCommand NextCommand { get; }
        public DelegateCommand PreviousCommand { get; }
        public DelegateCommand CloseCommand { get; }
        public DelegateCommand<Window> OnLoadedCommand { get; }
        /// <summary>
        /// Holds the five page controls in wizard order: select file, file properties, evaluate,
        /// protocol settings, final. CurrentIndex indexes this list, and IsNextVisible compares
        /// against its count.
        /// </summary>
        private readonly List<Object> _pages;
        private readonly AIReportFilePropertiesViewModel _aIReportFilePropertiesViewModel;
        private readonly AIReportEvaluateViewModel _aiReportEvaluateViewModel;
        private readonly AIReportSelectFileViewModel _aiReportSelectFileViewModel;
        private readonly AIReportProtocolRecommendationSettingsViewModel _aiReportProtocolRecommendationSettingsViewModel;
        private readonly AIReportFinalViewModel _aiReportFinalViewModel;
        /// <summary>
        /// Built once in the constructor from configuration and reused for every upload; uploads go
        /// to the container named by _containerName.
        /// </summary>
        private readonly BlobServiceClient _blobServiceClient;
        private readonly string _containerName;

        private object _currentPage;
        /// <summary>
        /// Replaced at the start of each run's processing phase; stays null until the first run
        /// gets that far, which is why the cancel paths use the null-conditional call.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set only after a report is written successfully and cleared by the cleanup helper, so
        /// the open-report and open-folder handlers use the last successful report.
        /// </summary>
        private string _reportFilePath;
        /// <summary>
        /// The window captured on first load, closed by _closeCommandHandler; null until
        /// OnLoadedCommand runs.
        /// </summary>
        private Window _control;
        private int _currentIndex;

        /// <summary>
        /// These read through to the select-file page on every access, so each use in _runStudy
        /// sees whatever that page currently holds rather than a snapshot.
        /// </summary>
        private string _eoFilePath => _aiReportSelectFileViewModel.EoFilePath;
        private string _ecFilePath => _aiReportSelectFileViewModel.EcFilePath;
        private string _erpFilePath => _aiReportSelectFileViewModel.ErpFilePath;
        private int _ecTotalLength => _aiReportSelectFileViewModel.EcTotalLength;
        /// <summary>
        /// The setter does no range check; the Next and Previous handlers keep the value between 0
        /// and _pages.Count - 1, and an index outside that range throws from the list indexer.
        /// </summary>
        public int CurrentIndex
        {
            get => _currentIndex;
            private set
            {
                _currentIndex = value;
                // Assigning CurrentPage is what refreshes the page bindings and re-initialises the
                // file-properties page when it is entered.
                CurrentPage = _pages[value];
            }
        }
        /// <summary>
        /// Backing value for InProgress; the property setter raises the change notification.
        /// </summary>
        public bool _inProgress;
        private bool _reportGenerated;


        /// <summary>
        /// Sums the credit cost of the evaluate and protocol pages, counting a missing page as 0;
        /// for example 3 credits from evaluation plus 2 from protocols gives 5, which _runStudy
        /// compares against AvailableCredits.
        /// </summary>
        public int TotalCredits => (_aiReportEvaluateViewModel?.GetPageCredits() ?? 0)
                                   + (_aiReportProtocolRecommendationSettingsViewModel?.GetPageCredits() ?? 0);

        /// <summary>
        /// Wiring order matters: the child view models and their event handlers must exist before
        /// _pages is built, and _pages must exist before CurrentIndex is set.
        /// </summary>
        public AIProfilingViewModel()
        {
            // Services come from the Prism container through ContainerLocator rather than
            // constructor injection, so the container must be initialised before this view model
            // is created.
            _licenseService = ContainerLocator.Current.Resolve<ILicenseService>();
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

            _aiHttpWorkflow = ContainerLocator.Current.Resolve<IAIHttpWorkflow>();
            _aiHttpWorkflow.ProgressEvent += _aiHttpWorkflowProgressEventHandler;


            // The connection string entry named BlobServiceClientUrl must be present in the
            // application configuration; its ConnectionString is read when the BlobServiceClient
            // is constructed.
            var blobClientUrl = ConfigurationManager.ConnectionStrings["BlobServiceClientUrl"];
            // The client pins the service version and retries up to 5 times with exponential
            // backoff starting from 2 seconds and capped at 10 seconds; each network attempt may
            // take up to 5 minutes so large zip uploads are not cut short.
            var options = new BlobClientOptions(BlobClientOptions.ServiceVersion.V2025_05_05)
            {
                Retry =
                {
                    MaxRetries = 5,
                    Mode = RetryMode.Exponential,
                    Delay = TimeSpan.FromSeconds(2),
                    MaxDelay = TimeSpan.FromSeconds(10),
                    // Set a longer timeout for large file uploads. 
                    NetworkTimeout = TimeSpan.FromMinutes(5) 
                }
            };

            

            _blobServiceClient = new BlobServiceClient(blobClientUrl.ConnectionString, options);
            // The container name comes from appSettings and is used for every upload in _runStudy.
            _containerName = ConfigurationManager.AppSettings["BlobServiceContainerName"];

            // The select-file page gets the montage options from AIReportController; its
            // FileSelectionEvent drives the Next button and the options on later pages.
            _aiReportSelectFileViewModel = new AIReportSelectFileViewModel(AIReportController.GetMontageOptions());
            _aiReportSelectFileViewModel.FileSelectionEvent += _aiReportSelectFileViewModel_FileSelectionEventHandler;
            _aIReportFilePropertiesViewModel = new AIReportFilePropertiesViewModel();
            _aiReportEvaluateViewModel = new AIReportEvaluateViewModel();
            // Changes on the evaluate page go through a handler that also toggles the
            // matching-profile protocol option, while protocol-page changes only refresh the
            // total.
            _aiReportEvaluateViewModel.TotalCreditsChangedEvent += (s, e) =>
            {
                _aiReportEvaluateViewModelTotalCreditsChangedEventHandler();
            };
            _aiReportProtocolRecommendationSettingsViewModel = new AIReportProtocolRecommendationSettingsViewModel();
            _aiReportProtocolRecommendationSettingsViewModel.TotalCreditsChangedEvent += (s, e) =>          
            {
                _refreshTotalCredits();
            };
            _aiReportFinalViewModel = new AIReportFinalViewModel();
            // The final page raises these events; StartTheProcessEvent launches _runStudy and
            // CancelEvent signals the current token.
            _aiReportFinalViewModel.CancelEvent += _aiReportFinalViewModel_CancelEventHandler;
            _aiReportFinalViewModel.StartTheProcessEvent += _aiReportFinalViewModel_StartTheProcessEvent;
            _aiReportFinalViewModel.ResetEvent += _aiReportFinalViewModel_ResetEventHandler;
            _aiReportFinalViewModel.OpenReportEvent += _aiReportFinalViewModel_OpenReportEventHandler;
            _aiReportFinalViewModel.OpenReportFolderEvent += _aiReportFinalViewModel_OpenReportFolderEventHandler;


            // The type checks in CurrentPage and IsNextEnable rely on these control types, and
            // each control's DataContext is the view model this class also keeps a reference to.
            _pages = new List<object>
            {
                new AIReportSelectFileControl {DataContext = _aiReportSelectFileViewModel},
                new AIReportFilePropertiesControl{ DataContext = _aIReportFilePropertiesViewModel},
                new AIReportEvaluateControl{DataContext =_aiReportEvaluateViewModel},
               new AIReportProtocolRecommendationSettingsControl{DataContext = _aiReportProtocolRecommendationSettingsViewModel},
                 new AIReportFinalControl{DataContext = _aiReportFinalViewModel},
            };
            // Setting index 0 shows the select-file page and raises the initial visibility and
            // enable notifications.
            CurrentIndex = 0;
            NextCommand = new DelegateCommand(_nextCommandHandler);
            PreviousCommand = new DelegateCommand(_previousCommandHandler);
            CloseCommand = new DelegateCommand(_closeCommandHandler);
            OnLoadedCommand = new DelegateCommand<Window>(_onLoadedCommandHandler);
        }

        /// <summary>
        /// Forwards cloud workflow progress text to the final page's progress label.
        /// </summary>
        private void _aiHttpWorkflowProgressEventHandler(object sender, string e)
        {
            _updateProgress(e);
        }

        /// <summary>
        /// The matching-profile protocol option is only offered when at least one profile is
        /// selected on the evaluate page; the credit total is then re-raised because both pages can
        /// have changed cost.
        /// </summary>
        private void _aiReportEvaluateViewModelTotalCreditsChangedEventHandler()
        {
            _aiReportProtocolRecommendationSettingsViewModel.IsGenerateProtocolForMatchingProfileEnabled =
                _aiReportEvaluateViewModel.AnyProfileSelected;
            _refreshTotalCredits();
        }

        /// <summary>
        /// Raising the notification makes bindings call the TotalCredits getter, which recomputes
        /// the sum from both pages.
        /// </summary>
        private void _refreshTotalCredits()
        {
            this.RaisePropertyChanged(nameof(TotalCredits));
        }

        /// <summary>
        /// Only the first window passed in is kept, so later Loaded calls do not replace it.
        /// </summary>
        private void _onLoadedCommandHandler(Window window)
        {
            if (_control == null)
            {
                _control = window;
            }

            // With report templates switched off there is nothing to validate, so the window stays
            // open.
            if (!_settingsService.UseReportTemplate)
            {
                return;
            }

            // An incompatible template closes the wizard immediately, before any run can start.
            var reportTemplateValidationResult = NFReportHelper.CheckTemplateCompatibility(_settingsService, MessageBoxService);
            if (!reportTemplateValidationResult.IsSuccessful)
            {
                _closeCommandHandler();
            }
        }

        /// <summary>
        /// An async void event handler; the try/catch turns any exception escaping _runStudy into a
        /// message box instead of letting it reach the UI synchronization context unhandled.
        /// </summary>
        private async void _aiReportFinalViewModel_StartTheProcessEvent(object sender, EventArgs e)
        {
            // map any exceptions to message box
            try
            {
                await _runStudy();
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError(ex.Message, "Error Starting Process");
            }
        }

        /// <summary>
        /// Only signals the token; _runStudy notices it at its checkpoints and on awaited calls
        /// that take the token, and does its own cleanup there.
        /// </summary>
        private void _aiReportFinalViewModel_CancelEventHandler(object sender, EventArgs e)
        {
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Each file selection change re-evaluates Next, decides whether the evaluate page is
        /// usable, passes the ERP/oddball selection state to the protocol page, and sends the
        /// patient age to the evaluate page.
        /// </summary>
        private void _aiReportSelectFileViewModel_FileSelectionEventHandler(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(IsNextEnable));

            var isAIReportEnabled = _aiReportSelectFileViewModel.IsEnableAISummary();
            {
                _aiReportEvaluateViewModel.IsEnabled = isAIReportEnabled;
                _aiReportProtocolRecommendationSettingsViewModel.AnyEOorECorVisualOddballERPSelected =
                    _aiReportSelectFileViewModel.AnyEOorECorVisualOddballERPSelected();
            }

            _aiReportEvaluateViewModel.SetAge(_aiReportSelectFileViewModel.GetPatientAge());
        }

        /// <summary>
        /// Clears the four input pages and returns to the first page; the final page's own state is
        /// not reset here.
        /// </summary>
        private void _aiReportFinalViewModel_ResetEventHandler(object sender, EventArgs e)
        {
            _aiReportSelectFileViewModel.Reset();
            _aIReportFilePropertiesViewModel.Reset();
            _aiReportEvaluateViewModel.Reset();
            _aiReportProtocolRecommendationSettingsViewModel.Reset();
            CurrentIndex = 0;
            // Raised explicitly because IsNextVisible depends on CurrentIndex, which has just
            // changed.
            RaisePropertyChanged(nameof(IsNextVisible));
        }

        public bool InProgress
        {
            get => _inProgress;
            set
            {
                _inProgress = value;
                RaisePropertyChanged(nameof(InProgress));
            }
        }

        /// <summary>
        /// The value is mirrored into the final page so its buttons for opening the report follow
        /// the run outcome.
        /// </summary>
        public bool ReportGenerated
        {
            get => _reportGenerated;
            set
            {
                _reportGenerated = value;
                _aiReportFinalViewModel.ReportGenerated = value;
                RaisePropertyChanged(nameof(ReportGenerated));
            }
        }

        /// <summary>
        /// Every page change re-raises the navigation properties, because they depend on which page
        /// is shown.
        /// </summary>
        public object CurrentPage
        {
            get => _currentPage;
            set
            {
                _currentPage = value;
                RaisePropertyChanged(nameof(CurrentPage));
                // Entering the file-properties page resets it and reloads the diagnoses chosen on
                // the select-file page, so edits made there are discarded each time the user
                // navigates away and back.
                if (value is AIReportFilePropertiesControl)
                {
                    _aIReportFilePropertiesViewModel.Reset();
                    _aIReportFilePropertiesViewModel.SetSelectedDiagnoses(
                        _aiReportSelectFileViewModel.GetDiagnosesList());
                }
                RaisePropertyChanged(nameof(IsNextVisible));
                RaisePropertyChanged(nameof(IsPreviousVisible));
                RaisePropertyChanged(nameof(IsNextEnable));
            }
        }

        /// <summary>
        /// Previous is hidden on the first page only; whether it is enabled follows the final
        /// page's StartTheProcessEnabled flag.
        /// </summary>
        public bool IsPreviousVisible => CurrentIndex > 0;
        public bool IsPreviousEnable => _aiReportFinalViewModel.StartTheProcessEnabled;

        /// <summary>
        /// With five pages, Next is visible on indexes 0 to 3 and hidden on the final page.
        /// </summary>
        public bool IsNextVisible => CurrentIndex < _pages.Count - 1;

        /// <summary>
        /// On the select-file page Next needs at least one eyes-open, eyes-closed or ERP file;
        /// every other page always enables it.
        /// </summary>
        public bool IsNextEnable => 
            !(CurrentPage is AIReportSelectFileControl) || 
            _aiReportSelectFileViewModel.AnyEOorECorERPSelected();

        /// <summary>
        /// Starts Explorer with /select on the report's directory, which highlights that folder
        /// inside its parent; any failure is reported to the user.
        /// </summary>
        private void _aiReportFinalViewModel_OpenReportFolderEventHandler(object sender, EventArgs e)
        {
            try
            {
                Process.Start("Explorer.exe", "/select," + Path.GetDirectoryName(_reportFilePath));
            }
            catch (Exception)
            {
                MessageBoxService.ShowError("I could not open the report output location. Please open it manually.");
            }
        }

        /// <summary>
        /// Opens the report with its shell-associated application by using UseShellExecute.
        /// </summary>
        private void _aiReportFinalViewModel_OpenReportEventHandler(object sender, EventArgs e)
        {
            var p = new Process
            {
                StartInfo = { FileName = _reportFilePath, UseShellExecute = true }
            };
            p.Start();
        }

        /// <summary>
        /// Stops at the last page, keeping CurrentIndex inside the _pages range.
        /// </summary>
        private void _nextCommandHandler()
        {
            if (CurrentIndex < _pages.Count - 1)
            {
                CurrentIndex++;
            }
        }

        /// <summary>
        /// Stops at the first page, keeping CurrentIndex non-negative.
        /// </summary>
        private void _previousCommandHandler()
        {
            if (CurrentIndex > 0)
            {
                CurrentIndex--;
            }
        }

        /// <summary>
        /// Does nothing if the window was never captured by OnLoadedCommand.
        /// </summary>
        private void _closeCommandHandler()
        {
            _control?.Close();
        }

        /// <summary>
        /// Advances the final page's step display and re-raises IsPreviousEnable, since that flag
        /// reads the final page's start state.
        /// </summary>
        public void NextStep()
        {
            _aiReportFinalViewModel?.NextStep();
            RaisePropertyChanged(nameof(IsPreviousEnable));
        }

        /// <summary>
        /// Moves the final page's step display back to its step 2 and re-raises IsPreviousEnable;
        /// _runStudy calls this before each run and on every cleanup.
        /// </summary>
        public void ResetCurrentStepTo2()
        {
            _aiReportFinalViewModel?.ResetCurrentStepTo2();
            RaisePropertyChanged(nameof(IsPreviousEnable));
        }

        /// <summary>
        /// Only checks paths that were given; an empty path is not an error here. If the
        /// eyes-closed and ERP files are missing, the message reads "Eyes Closed, Erp,  file(s) not
        /// found" and the result is false.
        /// </summary>
        private bool _checkFilesExist()
        {
            bool result = true;
            var errString = String.Empty;
            if (!CollectionHelper.IsNullOrEmpty(_ecFilePath) && !File.Exists(_ecFilePath))
            {
                errString += "Eyes Closed, ";
            }

            if (!CollectionHelper.IsNullOrEmpty(_eoFilePath) && !File.Exists(_eoFilePath))
            {
                errString += "Eyes Open, ";
            }

            if (!CollectionHelper.IsNullOrEmpty(_erpFilePath) && !File.Exists(_erpFilePath))
            {
                errString += "Erp, ";
            }

            if (!String.IsNullOrEmpty(errString))
            {
                errString += " file(s) not found";
                result = false;
                MessageBoxService.ShowError(errString, "File Not Found");
            }

           return result;
        }

        /// <summary>
        /// Returns a folder path, not a file. The directory comes from the last non-empty path in
        /// the order EC, EO, ERP, and the folder name is the prefix followed by each selected
        /// file's name without extension in that same order. For example, with prefix AIReport_, EC
        /// C:\a\x.ext and ERP D:\b\y.ext, the result is D:\b\AIReport_xy.
        /// </summary>
        private string _generateReportOutputPath(string originalReportFilenamePrefix)
        {
            var sb = new StringBuilder(originalReportFilenamePrefix);
            string directory = null;

            if (!CollectionHelper.IsNullOrEmpty(_ecFilePath))
            {
                directory = Path.GetDirectoryName(_ecFilePath);
                sb.Append(Path.GetFileNameWithoutExtension(_ecFilePath));
            }

            if (!CollectionHelper.IsNullOrEmpty(_eoFilePath))
            {
                directory = Path.GetDirectoryName(_eoFilePath);
                sb.Append(Path.GetFileNameWithoutExtension(_eoFilePath));
            }

            if (!CollectionHelper.IsNullOrEmpty(_erpFilePath))
            {
                directory = Path.GetDirectoryName(_erpFilePath);
                sb.Append(Path.GetFileNameWithoutExtension(_erpFilePath));
            }

            // No selected file means no directory, so the method throws; the caller's exception
            // handler shows the message.
            if (directory == null)
            {
                throw new Exception("at least one file required.");
            }

            directory = Path.Combine(directory, sb.ToString());

            return directory;
        }


        /// <summary>
        /// Checks that all selected recordings name the same patient and lie within 90 days of a
        /// reference recording, and puts the reference subject name in Data for the report file
        /// name. IsSuccessful is true only when nothing differs or the user presses OK; an
        /// unreadable ERP file or an unset ERP date of birth returns it false.
        /// </summary>
        private DataResult<String> _showFileWarnings(NFXDocumentAdapter adapter, ERPDataController
            erpDataController)
        {
            var result = new DataResult<string>();

            // Each of these flags is true when its path is empty, so !isEyesOpen means an
            // eyes-open file was selected.
            var isEyesClosed = string.IsNullOrEmpty(_ecFilePath);
            var isEyesOpen = string.IsNullOrEmpty(_eoFilePath);
            var isErp = string.IsNullOrEmpty(_erpFilePath);

            var subjectName = string.Empty;
            var referenceDate = default(DateTime);

            // The 90-day threshold in ticks is compared against absolute tick differences, so a
            // recording before or after the reference counts the same.
            var dateTimeWarningTicksThreshold = TimeSpan.FromDays(90).Ticks;

            var isNameWarning = false;
            var warningList = string.Empty;
            var isDateWarning = false;

            var isNameMissingWarning = false;
            // Reference priority is eyes-open, then eyes-closed, then ERP; the first selected file
            // sets subjectName and referenceDate.
            if (!isEyesOpen)
            {
                // process eyes open file as the reference
                adapter.FromNFXDocumentFilePath(_eoFilePath);
                var patInfo = adapter.GetPatientInformation();
                subjectName = patInfo.FirstName + " " + patInfo.LastName;
                warningList += "EO: " + subjectName + Environment.NewLine;
                referenceDate = adapter.GetRecordingInformation().RecordingTime;
            }

            /*
             The firstname last name composite should match all three
             The recording date should be within three months
            */

            if (!isEyesClosed)
            {
                if (isEyesOpen)
                {
                    //we didn't have EO, so this is the reference.
                    adapter.FromNFXDocumentFilePath(_ecFilePath);
                    var patInfo = adapter.GetPatientInformation();
                    subjectName = patInfo.FirstName + " " + patInfo.LastName;
                    warningList += "EC: " + subjectName + Environment.NewLine;
                    referenceDate = adapter.GetRecordingInformation().RecordingTime;
                }
                else
                {
                    //compare it to the reference
                    adapter.FromNFXDocumentFilePath(_ecFilePath);
                    var patInfo = adapter.GetPatientInformation();
                    var patName = patInfo.FirstName + " " + patInfo.LastName;
                    var dateTimeRecording = adapter.GetRecordingInformation().RecordingTime;
                    // Names are compared case-insensitively, so "Ann Lee" and "ann lee" match; the
                    // EC name is listed either way so the warning shows every recording's name.
                    if (!subjectName.Equals(patName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isNameWarning = true;
                    }
                    warningList += "EC: " + patName + Environment.NewLine;

                    // For example, recordings 73 days apart pass, while 91 days apart sets the
                    // date warning.
                    if (Math.Abs(dateTimeRecording.Ticks - referenceDate.Ticks) > dateTimeWarningTicksThreshold)
                    {
                        isDateWarning = true;
                    }
                }
            }

            if (!isErp)
            {
                SessionData sessionData;
                try
                {
                    // Loading the ERP file here uses the controller's temp folder; only
                    // FormatException is treated as an unreadable file.
                    sessionData = erpDataController.OpenERPData(_erpFilePath);
                }
                catch (FormatException)
                {
                    // failed to open the ERP file, show message and return
                    MessageBoxService.ShowError("Can not open the ERP file. ERP file may be corrupt or there are access violation issues on the file location or user application data folder.");
                    return result;
                }
                // If no eyes-open or eyes-closed file was picked, the ERP file is the reference.
                var subjectNameFromErp = sessionData.PatientInformation.FirstName + " " + sessionData.PatientInformation.LastName;;
                // With only an ERP file selected it becomes the reference, so its own name and
                // date comparisons below cannot fail.
                if (isEyesOpen && isEyesClosed)
                {
                    subjectName = subjectNameFromErp;
                    referenceDate = sessionData.GetRecordedOn();
                }

                // Unlike EO and EC, the ERP name is only added to the list when it differs from
                // the reference.
                if (!subjectName.Equals(subjectNameFromErp, StringComparison.InvariantCultureIgnoreCase))
                {
                    isNameWarning = true;
                    warningList += "ERP: " + subjectNameFromErp + Environment.NewLine;
                }

                // The three task summaries are compared in turn against the reference date, and
                // each check is skipped once a date warning is already set; a null summary is not
                // compared.
                if (!isDateWarning)
                {
                    if (sessionData.AudioTaskSummary != null)
                    {
                        if (Math.Abs(sessionData.AudioTaskSummary.RecordedOn.Ticks - referenceDate.Ticks) > dateTimeWarningTicksThreshold)
                        {
                            isDateWarning = true;
                        }
                    }
                }
                if (!isDateWarning)
                {
                    if (sessionData.VisualTaskSummary != null)
                    {
                        if (Math.Abs(sessionData.VisualTaskSummary.RecordedOn.Ticks - referenceDate.Ticks) > dateTimeWarningTicksThreshold)
                        {
                            isDateWarning = true;
                        }
                    }
                }
                if (!isDateWarning)
                {
                    if (sessionData.MixedTaskSummary != null)
                    {
                        if (Math.Abs(sessionData.MixedTaskSummary.RecordedOn.Ticks - referenceDate.Ticks) > dateTimeWarningTicksThreshold)
                        {
                            isDateWarning = true;
                        }
                    }
                }

                // An ERP date of birth left at DateTime.MinValue counts as unset and ends the
                // check with an error.
                if (sessionData.PatientInformation.DateOfBirth==DateTime.MinValue)
                {
                    isNameMissingWarning = true;
                }
            }

            result.Data = subjectName;

            var warningMessage = string.Empty;

            // This check comes before the name/date prompt, so an unset date of birth stops the
            // run even when names and dates agree; Data is still filled in.
            if (isNameMissingWarning)
            {
                warningMessage = "ERP File Date of birth is not set for the patient. ";
                MessageBoxService.ShowError(warningMessage);
                return result;
            }

            if (!isNameWarning && !isDateWarning)
            {
                // all named same and same date, all good!
                result.IsSuccessful = true;
                return result;
            }

            if (isNameWarning)
            {
                warningMessage = "The patient name is not the same across all recordings. " + Environment.NewLine +
                                 warningList;
            }

            if (isDateWarning)
            {
                warningMessage += "There is a gap of more than 3 months between recording times. ";
            }

            warningMessage += "Continue anyway?";

            // OK continues with the run; any other answer leaves IsSuccessful false and the caller
            // stops.
            var resultAnyway = MessageBoxService.ShowOkCancel(warningMessage, CustomDialogIcons.Warning);
            result.IsSuccessful = resultAnyway.Equals(CustomDialogResults.OK);
            return result;
        }


        /// <summary>
        /// The gates run in order: credits, regulatory warning, step reset, file existence,
        /// consistency prompt and report-file availability. Any gate that fails returns before the
        /// progress state is set. After that, every failure or cancellation branch resets the UI
        /// through the cleanup helpers at the end of this method.
        /// </summary>
        private async Task _runStudy()
        {
            // For example, 4 available credits against a total of 5 stops here with the shortfall
            // in the message.
            if (AvailableCredits < TotalCredits)
            {
                var message =
                    $"You do not have enough credits to run the AI Report. You need {TotalCredits} credits, but you only have {AvailableCredits} credits.";
                MessageBoxService.ShowError(message, "Insufficient Credits");
                return;
            }

            if (!await FDAWarningHelper.DisplayWarning())
            {
                return;
            }

            ResetCurrentStepTo2();
            if (!_checkFilesExist())
            {
                return;
            }

            // Only a path is computed here; the folder is created along with the working folder
            // below.
            var reportFolder = _generateReportOutputPath("AIReport_");

            var info = new NFMatlabAnalysisInformationBase();

            var diagnosticInformation = new DiagnosticInformationDto
            {
                ClinicalObservations = _aIReportFilePropertiesViewModel.ClinicalObservations,
                ExcludeFromDatabase = _aIReportFilePropertiesViewModel.ExcludeFromDatabase,
                HasEpilepsyOrSeizureHistory = _aIReportFilePropertiesViewModel.HasEpilepsyOrSeizure,
                SelectedTBIPhase = _aIReportFilePropertiesViewModel.SelectedTBIPhase,
                HasTBI = _aIReportFilePropertiesViewModel.HasTBI,
                HasMedication = _aIReportFilePropertiesViewModel.HasMedication,
                MedicationDetails = _aIReportFilePropertiesViewModel.MedicationDetails,
                Age = _aiReportSelectFileViewModel.GetPatientAge(),
                Gender = _aiReportSelectFileViewModel.GetPatientGender()
            };

            // A fresh GUID subfolder isolates this run's intermediate files;
            // Directory.CreateDirectory also creates the report folder above it.
            var workingFolder = Path.Combine(reportFolder, Guid.NewGuid().ToString());
            var tempFolder = Path.Combine(workingFolder, "TempERP");

            Directory.CreateDirectory(workingFolder);
            // One adapter is reused for the consistency check and later for the upload copies;
            // each FromNFXDocumentFilePath call replaces what it holds.
            var adapter = new NFXDocumentAdapter(new ADSPService());
            var erpDataController = new ERPDataController(tempFolder);

            // Captured once so the report file name and the cloud request carry the same time.
            var reportTimestamp = DateTime.Now;
            string reportFullPath;
            try
            {
                var fileWarningsResult = _showFileWarnings(adapter, erpDataController);
                if (!fileWarningsResult.IsSuccessful)
                {
                    return;
                }
                var initials = StringHelper.GetInitials(fileWarningsResult.Data);

                //Report file name should contain the initials and date
                var reportBaseFilename = $"{initials}_{reportTimestamp:yyyy-MM-dd_HH-mm-ss}";
                reportFullPath = Path.Combine(reportFolder, reportBaseFilename + ".docx");
                // A false result stops the run before any processing starts.
                if (!CheckFileInUseProcess(reportFullPath))
                {
                    return;
                }
            }
            catch (Exception e)
            {

                MessageBoxService.ShowError(e.Message, "AI Report Information Error ");
                await NordenixLogHelper.LogForDiagnosticsAsync(e, "Exception during AI Report Patient and Recording Information", false);
                return;
            }

            // The evaluate profile is read on the UI thread before the background task starts and
            // is reused for profile copying and the cloud request.
            var evaluateProfile = _aiReportEvaluateViewModel.GetEvaluateProfile();

            // A new token source per run; the cancel event and OnClosing signal this instance.
            _cancellationTokenSource = new CancellationTokenSource();
            _setInProgress(true);
            _updateProgress("Starting...");
            this.ReportGenerated = false;
            // Advances the final page past its start step once processing has begun.
            NextStep();

            info.WorkingFolder = workingFolder;
            NordenixMagicProfilerOutputData magicProfilerOutput = null;
            var cancelled = _cancellationTokenSource.IsCancellationRequested;
            if (cancelled)
            {
                _cleanMagicProfilerOutputFilesAndFolders();
                _updateProgress(string.Empty);
                return;
            }
            Exception localAnalysisError = null;
            try
            {
                // The profiler runs off the UI thread; its progress callbacks update the final
                // page from the background thread. Exceptions thrown inside surface at the await
                // and are caught below.
                await Task.Factory.StartNew(() =>
                {
                    var analyzer = new NordenixMagicProfiler(info, new MultimediaTimer());
                    analyzer.ProgressEventHandler += (a, e) =>
                    {
                        _updateProgress(e.Message);
                        _updateProgressBarValue(e.Percent);
                    };

                    string eyesClosedFileconvertedToXdfPath;
                    string eyesOpenFileconvertedToXdfPath;
                    try
                    {
                        // Selected EC and EO files are exported to XDF in the working folder; an
                        // unselected file stays null and is passed to the profiler as null.
                        eyesClosedFileconvertedToXdfPath = CollectionHelper.IsNullOrEmpty(_ecFilePath)
                            ? null
                            : ExportHelper.ExportNFXToXDFLinkedEarsMontagedUnfiltered(workingFolder, _ecFilePath);
                        eyesOpenFileconvertedToXdfPath = CollectionHelper.IsNullOrEmpty(_eoFilePath)
                            ? null
                            : ExportHelper.ExportNFXToXDFLinkedEarsMontagedUnfiltered(workingFolder, _eoFilePath);
                    }
                    catch (IOException)
                    {
                        MessageBoxService.ShowError("Network/Drive error occurred. Couldn't access " + workingFolder, "AI report Error");
                        return;
                    }

                    SessionData sessionData = null;
                    if (!CollectionHelper.IsNullOrEmpty(_erpFilePath))
                    {
                        // The ERP session is opened again inside the task; the task file paths
                        // checked next belong to the same controller.
                        sessionData = erpDataController.OpenERPData(_erpFilePath);
                    }

                    // A task is included when its file exists at the controller's path; its scheme
                    // stays Unsupported when the file is missing or the session has no summary for
                    // that task.
                    bool isAudioTask = File.Exists(erpDataController.AudioTaskFilePath);
                    var sessionAuditoryTaskScheme = ERPTaskScheme.Unsupported;
                    if (isAudioTask)
                    {
                        if (sessionData?.AudioTaskSummary != null)
                        {
                            sessionAuditoryTaskScheme = sessionData.AudioTaskSummary.GetTaskScheme();
                        }
                    }

                    bool isVisualTask = File.Exists(erpDataController.VisualTaskFilePath);
                    var sessionVisualTaskScheme = ERPTaskScheme.Unsupported;
                    if (isVisualTask)
                    {
                        if (sessionData?.VisualTaskSummary != null)
                        {
                            sessionVisualTaskScheme = sessionData.VisualTaskSummary.GetTaskScheme();
                        }
                    }

                    bool isMixedTask = File.Exists(erpDataController.MixedTaskFilePath);
                    var sessionMixedTaskScheme = ERPTaskScheme.Unsupported;
                    if (isMixedTask)
                    {
                        if (sessionData?.MixedTaskSummary != null)
                        {
                            sessionMixedTaskScheme = sessionData.MixedTaskSummary.GetTaskScheme();

                        }
                    }

                    // Age 35 is used for ERP analysis when no ERP file is selected; otherwise the
                    // session's age at recording is used.
                    var erpAge = 35;
                    if (sessionData != null)
                    {
                       erpAge = sessionData.PatientAgeAtRecording;
                    }

                    var inputData = new NordenixMagicProfilerInputData
                    {
                        ReportDirectory = reportFolder,
                        EyesClosedFilePath = eyesClosedFileconvertedToXdfPath,
                        EyesOpenFilePath = eyesOpenFileconvertedToXdfPath,
                        ERPAudioTaskFilePath = isAudioTask ? erpDataController.AudioTaskFilePath : null,
                        ERPVisualTaskFilePath = isVisualTask ? erpDataController.VisualTaskFilePath : null,
                        ERPMixedTaskFilePath = File.Exists(erpDataController.MixedTaskFilePath) ? erpDataController.MixedTaskFilePath : null,
                        DumpPlots = _aiReportFinalViewModel.DumbPlots,
                        IncludeZScores = true,
                        AudioTaskScheme = (int) sessionAuditoryTaskScheme,
                        VisualTaskScheme = (int) sessionVisualTaskScheme,
                        MixedTaskScheme = (int) sessionMixedTaskScheme,
                        WorkingDirectory = workingFolder,
                        ERPAge = erpAge,
                        EvaluateProfile = evaluateProfile,
                        Diagnoses = _aIReportFilePropertiesViewModel.GetSelectedDiagnoses().Select(d=>d.ToString()).ToList(),
                        EpilepsyOrSeizureHistory = diagnosticInformation.HasEpilepsyOrSeizureHistory,
                        TBIPhase = diagnosticInformation.SelectedTBIPhase
                    };
                    // A null return from RunProcess is treated below as cancellation rather than
                    // as an error.
                    magicProfilerOutput = analyzer.RunProcess(_cancellationTokenSource, inputData);
                });
            }
            catch (Exception e)
            {
                localAnalysisError = e;
            }

            // Analysis errors are logged with Analysis_Log.txt from the working folder when that
            // file exists; the UI is then reset.
            if (localAnalysisError != null)
            {
                _updateProgress("Error in local analysis" + localAnalysisError.Message);
                var log = Path.Combine(workingFolder, "Analysis_Log.txt");
                List<string> finalLogPaths = null;
                if (File.Exists(log))
                {
                    finalLogPaths = new List<string> { log };
                }
                await NordenixLogHelper.LogForDiagnosticsAsync(localAnalysisError, "Exception during NF AIReport Local Analysis",
                    false, finalLogPaths, true);
                _cleanMagicProfilerOutputFilesAndFolders();
                return;
            }

            // Copy the matched ERP profiles for upload to the cloud

            var profilesFolder = Path.Combine(reportFolder, CommonCloudConsts.AIProfilesFolderName);

            if (magicProfilerOutput == null)
            {
                _updateProgress("Cancelled in MATLAB.");
                _cancelReport();
                _cleanMagicProfilerOutputFilesAndFolders();
                return;
            }

            _updateProgress("Generating AI Summary");
            _updateProgress("Local Operations Complete.");
            _updateProgressBarValue(50);

            // Patient details and age are taken from the first selected source in the order EO,
            // EC, ERP before identity is removed; age 35 remains only if none sets it.
            Nordenix.CoreUtils.NFFile.PatientInformation patientInfo = null;
            ERPTaskMetaDataResult erpTaskMetaDataResult = null;
            var patientAge = 35;

            // Everything for the cloud is staged in an Upload folder inside the working folder,
            // then zipped.
            var uploadFolder = Path.Combine(workingFolder, "Upload");
            Directory.CreateDirectory(uploadFolder);

            var profileCopyPath = Path.Combine(uploadFolder, CommonCloudConsts.AIProfilesFolderName);
            Directory.CreateDirectory(profileCopyPath);
            // Matched profile CSVs for the evaluate profile are copied into the upload staging
            // folder.
            AIProfilingReportHelper.CopyCsvFiles(evaluateProfile, profilesFolder, profileCopyPath, false);
            // Local profiler results are saved into the same folder so they are zipped alongside
            // the recordings.
            NordenixMagicProfiler.SaveLocalResults(magicProfilerOutput, uploadFolder);

            _createInformationFile(uploadFolder, diagnosticInformation);

            BlobClient blobClient = null;
            Uri blobStorageUri = null;

            // The zip goes to the system temp folder under a GUID name; the finally block deletes
            // it whatever happens.
            var zipFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".zip");

            try
            {
                Exception uploadError = null;
                try
                {
                    var selectedDiagnoses = _aIReportFilePropertiesViewModel.DiagnosisListComboBoxViewModel.SelectedDiagnoses.ToList();

                    // Copies of the recordings without patient identity are uploaded
                    if (!CollectionHelper.IsNullOrEmpty(_eoFilePath))
                    {
                        // File.Copy without overwrite would throw if the target existed; the GUID
                        // working folder keeps this copy's destination new. Patient information is
                        // read from the copy before RemovePHI so the local report still has it.
                        var eyesOpenUploadPath = Path.Combine(uploadFolder, Path.GetFileName(_eoFilePath));
                        File.Copy(_eoFilePath, eyesOpenUploadPath);
                        adapter.FromNFXDocumentFilePath(eyesOpenUploadPath);
                        patientInfo = adapter.GetPatientInformation();
                        patientAge = adapter.PatientAgeAtRecording;
                        adapter.RemovePHI();
                        adapter.SetDiagnosis(selectedDiagnoses);
                        adapter.ToFile(eyesOpenUploadPath);
                    }

                    if (!CollectionHelper.IsNullOrEmpty(_ecFilePath))
                    {
                        var eyesClosedUploadPath = Path.Combine(uploadFolder, Path.GetFileName(_ecFilePath));
                        File.Copy(_ecFilePath, eyesClosedUploadPath);
                        adapter.FromNFXDocumentFilePath(eyesClosedUploadPath);
                        var eyesClosedPatientInfo = adapter.GetPatientInformation();
                        // Eyes-open details take precedence; eyes-closed details are used only
                        // when no eyes-open file was selected.
                        if (patientInfo == null)
                        {
                            patientInfo = eyesClosedPatientInfo;
                            patientAge = adapter.PatientAgeAtRecording;
                        }
                        adapter.RemovePHI();
                        adapter.SetDiagnosis(selectedDiagnoses);
                        adapter.ToFile(eyesClosedUploadPath);
                    }

                    if (!CollectionHelper.IsNullOrEmpty(_erpFilePath))
                    {
                        var erpUploadPath = Path.Combine(uploadFolder, Path.GetFileName(_erpFilePath));
                        File.Copy(_erpFilePath, erpUploadPath);
                        var erpSessionData = erpDataController.OpenERPData(erpUploadPath);
                        // Task statuses on the uploaded ERP copy are forced to CarriedOutLoaded.
                        erpSessionData.AudioTaskStatus = TaskRunStatus.CarriedOutLoaded;
                        erpSessionData.VisualTaskStatus = TaskRunStatus.CarriedOutLoaded;
                        erpSessionData.MixedTaskStatus = TaskRunStatus.CarriedOutLoaded;

                        // Behaviour metrics come from a single task chosen in the order Visual,
                        // Mixed, Audio, while includedTaskTypes lists every task present in that
                        // same order.
                        List<ERPModalityInfo> modalityResults = null;
                        var taskType = string.Empty;
                        string taskScheme = null;
                        var includedTaskTypes = new List<string>();
                        if (erpSessionData.VisualTaskSummary != null)
                        {
                            includedTaskTypes.Add("Visual");
                            taskType = "Visual";
                            taskScheme = erpSessionData.VisualTaskSummary.TaskScheme;
                            modalityResults = erpSessionData.VisualTaskSummary.TaskData?.ModalityResults;
                        }

                        if (erpSessionData.MixedTaskSummary != null)
                        {
                            includedTaskTypes.Add("Mixed");
                            if (string.IsNullOrEmpty(taskType))
                            {
                                taskType = "Mixed";
                                taskScheme = erpSessionData.MixedTaskSummary.TaskScheme;
                                // For a mixed task only trials with a visual stimulus are counted.
                                modalityResults = erpSessionData.MixedTaskSummary.TaskData.ModalityResults
                                    .Where(mr => mr.IsStimVisual).ToList();
                            }
                        }

                        if (erpSessionData.AudioTaskSummary != null)
                        {
                            includedTaskTypes.Add("Audio");
                            if (string.IsNullOrEmpty(taskType))
                            {
                                taskType = "Audio";
                                taskScheme = erpSessionData.AudioTaskSummary.TaskScheme;
                                modalityResults = erpSessionData.AudioTaskSummary.TaskData?.ModalityResults;
                            }
                        }

                        // Results other than Correct, False and Missed are not counted, and
                        // reaction speeds are collected from Go trials only. For example, 3 Go
                        // trials with speeds 300, 350 and 400 give a mean of 350 and a sample
                        // standard deviation of 50.
                        if (modalityResults != null)
                        {
                            var totalCount = modalityResults.Count;
                            var goCount = modalityResults.Count(mr => mr.Go);
                            var correctCount = 0;
                            var missedCount = 0;
                            var wrongCount = 0;
                            // Sized by the Go count, so the loop fills it exactly once per Go
                            // trial in list order.
                            var reactionSpeeds = new double[goCount];
                            var goIndex = 0;
                            for (var index = 0; index < totalCount; index++)
                            {
                                var modalityInfo = modalityResults[index];
                                switch (modalityInfo.Result)
                                {
                                    case ERPModalityResult.Correct:
                                        correctCount++;
                                        break;
                                    case ERPModalityResult.False:
                                        wrongCount++;
                                        break;
                                    case ERPModalityResult.Missed:
                                        missedCount++;
                                        break;
                                }

                                if (modalityInfo.Go)
                                {
                                    reactionSpeeds[goIndex++] = modalityInfo.ReactionSpeed;
                                }
                            }

                            var reactionSpeedMean = Measures.Mean(reactionSpeeds);
                            // The true argument selects the unbiased (sample) standard deviation
                            // in Accord.
                            var reactionSpeedStd = Measures.StandardDeviation(reactionSpeeds, true);
                            erpTaskMetaDataResult = new ERPTaskMetaDataResult
                            {
                                IncludedTaskTypes = includedTaskTypes,
                                TaskType = taskType,
                                TaskScheme = taskScheme ?? "Unknown (Oddball Assumed)",
                                TotalCount = totalCount,
                                CorrectCount = correctCount,
                                WrongCount = wrongCount,
                                MissedCount = missedCount,
                                ReactionSpeedMean = reactionSpeedMean,
                                ReactionSpeedStd = reactionSpeedStd
                            };
                        }

                        if (patientInfo == null)
                        {
                            patientInfo = erpSessionData.PatientInformation;
                            patientAge = erpSessionData.PatientAgeAtRecording;
                        }
                        // Identity is removed and the selected diagnoses added on the copy, which
                        // is then saved over the uploaded file.
                        erpSessionData.RemovePHI();
                        erpSessionData.AddDiagnosis(selectedDiagnoses);
                        erpDataController.SaveERPData(erpUploadPath, erpSessionData);
                    }

                    _updateProgress("Compressing Files...");

                    // The staging folder is zipped and then deleted; the rest of the working
                    // folder stays until later.
                    ZipFile.CreateFromDirectory(uploadFolder, zipFilePath);

                    Directory.Delete(uploadFolder, true);

                    // Checked after compression so a cancel during file preparation stops before
                    // any upload.
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        _cancelReport();
                        _cleanMagicProfilerOutputFilesAndFolders();
                        _updateProgressBarValue(0);
                        return;
                    }

                    NextStep();

                    // Upload the file to the cloud
                    _updateProgress("Uploading Zip File...");
                    _updateProgressBarValue(80);

                    // Each upload gets a fresh GUID blob name, so overwrite only matters if a name
                    // repeats.
                    var containerClient = _blobServiceClient.GetBlobContainerClient(_containerName);
                    var customBlobName = Guid.NewGuid().ToString() + ".zip";
                    blobClient = containerClient.GetBlobClient(customBlobName);
                    await using (var fileStream = File.OpenRead(zipFilePath))
                    {
                        // The token is passed to the upload; a cancellation here throws and takes
                        // the upload-error branch below.
                        await blobClient.UploadAsync(fileStream, overwrite: true, cancellationToken: _cancellationTokenSource.Token);
                    }

                    // The SAS URI created for the blob is what the cloud workflow receives in
                    // place of the file.
                    blobStorageUri = AzureHelper.CreateServiceSASBlob(blobClient);

                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        // The default token is used so deleting the uploaded blob is not itself
                        // cancelled by the signalled token.
                        await blobClient.DeleteIfExistsAsync(cancellationToken: default);
                        _cleanMagicProfilerOutputFilesAndFolders();
                        return;
                    }

                    NextStep();
                }
                catch (Exception e)
                {
                    uploadError = e;
                }

                // On upload failure the error is logged, any created blob is deleted, the report
                // state is cleared and the user is told to retry.
                if (uploadError != null)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(uploadError, "AI Report Upload Error");
                    if (blobClient != null)
                    {
                        await blobClient.DeleteIfExistsAsync();
                    }
                    _cancelReport();
                    _cleanMagicProfilerOutputFilesAndFolders();
                    MessageBoxService.ShowError("AI Report file upload failed. Please try again later.",
                        "Upload Failed");
                    return;
                }
            }
            finally
            {

                // Runs on every exit from the upload block, including the early returns, so the
                // temp zip never outlives the upload step.
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }
            }

            CloudProfilerResult cloudResult = null;
            AIHttpProtocolWorkflowResult aiHttpProtocolWorkflowResult = null;
            _updateProgress("Started Cloud AI Analysis...");


            Exception aiWorkflowError = null;
            // Protocol settings are read once here and passed into the workflow request.
            var generateProtocolForMatchingProfile =
                _aiReportProtocolRecommendationSettingsViewModel.GenerateProtocolForMatchingProfile;
            var generateProtocolForOverall = _aiReportProtocolRecommendationSettingsViewModel.GenerateProtocolForOverall;
            var generateProtocolForOverallSingleMeasure =
                _aiReportProtocolRecommendationSettingsViewModel.GenerateProtocolForOverallSingleMeasure;
            var selectedMeasureType = _aiReportProtocolRecommendationSettingsViewModel.SelectedMeasureType;
            var dailySessionFrequency = _aiReportProtocolRecommendationSettingsViewModel.DailySessionFrequency;
            // The function app URL comes from appSettings and is passed to the workflow with the
            // blob URI.
            var aifunctionAppUrl = ConfigurationManager.AppSettings["AIBundledFunctionAppUrl"];

            try
            {
                var request = new AIHttpProtocolWorkflowRequest(
                    blobStorageUri.AbsoluteUri,
                    aifunctionAppUrl,
                    generateProtocolForMatchingProfile,
                    generateProtocolForOverall,
                    generateProtocolForOverallSingleMeasure,
                    selectedMeasureType,
                    dailySessionFrequency,
                    evaluateProfile,
                    reportFolder,
                    _aiReportFinalViewModel.IncludeAIGeneratedGraphs,
                    reportTimestamp,
                    _cancellationTokenSource.Token
                );

                // Progress during this call arrives through the workflow's ProgressEvent
                // subscribed in the constructor.
                var workflowResult = await _aiHttpWorkflow.ExecuteSingleAsync(request);

                if (!workflowResult.IsSuccessful && workflowResult.Exception != null)
                {
                    // Rethrowing the workflow's own exception sends it to the generic handler
                    // below, which shows it and cleans up.
                    throw workflowResult.Exception;
                }

                aiHttpProtocolWorkflowResult = workflowResult.Data;
                cloudResult = aiHttpProtocolWorkflowResult.CloudResult;
                NextStep();
            }
            catch (System.OperationCanceledException e)
            {
                _setInProgress(false);
                _cancelReport();
                _cleanMagicProfilerOutputFilesAndFolders();
                _updateProgress("Operation cancelled");
                return;
            }
            catch (Exception e)
            {
                aiWorkflowError = e;
            }

            if (aiWorkflowError != null)
            {
                var aiErrorCaption = "AI Function App Connection Error";
                MessageBoxService.ShowError(aiWorkflowError.Message, aiErrorCaption);
                await NordenixLogHelper.LogForDiagnosticsAsync(aiWorkflowError, aiErrorCaption, false, null, false);
                _cancelReport();
                _cleanMagicProfilerOutputFilesAndFolders();
                _updateProgress(aiErrorCaption);
                return;
            }

            try
            {
                // The working folder is removed once the cloud step succeeds; a failure to delete
                // it is ignored.
                Directory.Delete(workingFolder, true);
            }
            catch (Exception)
            {
            }

            if (cloudResult == null)
            {
                _updateProgress("AI Completed");
            }
            else
            {
                // When the cloud result lacks reaction-time statistics but the local profiler
                // produced them, the gap is logged and the local values are used for the report.
                if (cloudResult.ERPReactionTimeStats == null && magicProfilerOutput.ERPReactionTimeStats != null)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(
                        new Exception("Cloud ERPReactionTimeStats is null, but magicProfilerOutput.ERPReactionTimeStats is not null"),
                        "ERPReactionTimeStats Error"
                    );
                    cloudResult.ERPReactionTimeStats = magicProfilerOutput.ERPReactionTimeStats;


                }

                    // The completion message includes the cloud result's PAF and Alpha2 values.
                    _updateProgress("AI Completed. IFA1=" + cloudResult.PAF.ToString() + ", IFA2=" + cloudResult.Alpha2.ToString());
            }
            _updateProgressBarValue(90);
            NextStep();

            Exception error = null;

            try
            {
                TargetingPair eyesOpenTargetingPair;
                TargetingPair eyesClosedTargetingPair;
                // Targeting pairs are extracted from the cloud result and passed with patient,
                // task and diagnostic data to build the .docx at reportFullPath.
                AIProfilingReportHelper.GetERPTargetingPairs(cloudResult, out eyesOpenTargetingPair, out eyesClosedTargetingPair);
                await AIProfilingReportHelper.GenerateReportAsync(_settingsService, AIReportController.GetMontageOptions(),
                    _eoFilePath,
                    _ecFilePath,
                    _erpFilePath,
                    reportFullPath,
                    patientInfo,
                    aiHttpProtocolWorkflowResult,
                    erpTaskMetaDataResult,
                    patientAge,
                    eyesOpenTargetingPair,
                    eyesClosedTargetingPair,
                    diagnosticInformation);
                // A cancel signalled during report generation is raised here and handled by the
                // cancellation branch.
                _cancellationTokenSource.Token.ThrowIfCancellationRequested();

                _updateProgressBarValue(95);
                // Stored only after the report exists so the open handlers never point at a report
                // that was not written.
                _reportFilePath = reportFullPath;
                _updateProgress("AI report created.");
                _updateProgressBarValue(100);

                ReportGenerated = true;
            }
            catch (OperationCanceledException e)
            {
                _setInProgress(false);
                _cancelReport();
                _cleanMagicProfilerOutputFilesAndFolders();
                _updateProgress("Operation cancelled");
                return;
            }
            catch (Exception e)
            {
                error = e;
            }

            if (error != null)
            {
                var caption = "Generate AI Report Error";
                await NordenixLogHelper.LogForDiagnosticsAsync(error, caption, false);
                _setInProgress(false);
                _cancelReport();
                _cleanMagicProfilerOutputFilesAndFolders();
                // When the cloud already charged credits, the AI output is saved as a text
                // fallback next to the report and the local credit balance is reduced, so the user
                // still has the paid-for output.
                if (aiHttpProtocolWorkflowResult != null && aiHttpProtocolWorkflowResult.CreditsCharged)
                {
                    var fallbackPath = AIReportFallbackWriter.Write(reportFolder,
                        Path.GetFileNameWithoutExtension(reportFullPath), aiHttpProtocolWorkflowResult);
                    AvailableCredits -= aiHttpProtocolWorkflowResult.CreditsCount;
                    MessageBoxService.ShowError(
                        fallbackPath == null
                            ? "The AI analysis completed and credits were charged, but the report could not be created and the fallback copy could not be saved."
                            : "The AI analysis completed and credits were charged, but the report could not be created. A text copy of the AI output was saved to:\n" + fallbackPath,
                        caption);
                }
                else
                {
                    MessageBoxService.ShowError(error.Message, caption);
                }
                _updateProgress(caption);
                return;
            }

            // A final cancellation check before the success cleanup, in case the token was
            // signalled after generation finished.
            if (_cancellationTokenSource.IsCancellationRequested)
            {
                _cancelReport();
                _cleanMagicProfilerOutputFilesAndFolders();
                _updateProgress("Cancelled.");
                return;
            }

            // On success the cloud profiles folder is removed; unless plot dumping is on, every
            // other intermediate file is removed too.
            _cleanCloudProfilesFolder();
            if (_aiReportFinalViewModel.DumbPlots == false)
            {
                _cleanFolderFilesTooSoon();
            }

            NextStep();

            // Credits are only deducted when the workflow confirms the charge; a failed
            // sub-request or an unconfirmed charge leaves the balance untouched and informs the
            // user.
            if (aiHttpProtocolWorkflowResult != null && aiHttpProtocolWorkflowResult.CreditsCharged)
            {
                AvailableCredits -= aiHttpProtocolWorkflowResult.CreditsCount;
            }
            else if (aiHttpProtocolWorkflowResult != null && aiHttpProtocolWorkflowResult.AnyRequestFailed)
            {
                MessageBoxService.ShowInformation("The report was completed with some errors. Credits were not deducted. Some sections or protocol recommendations may be incomplete or missing.", "AI Report");
            }
            else
            {
                MessageBoxService.ShowInformation("The report was completed, but the credit charge could not be confirmed. Please contact NordeNix if your balance looks incorrect.", "AI Report");
            }

            // Local functions capture profilesFolder, reportFolder and reportFullPath from this
            // run, so they clean only this run's output.
            void _cleanCloudProfilesFolder()
            {
                if (!Directory.Exists(profilesFolder))
                {
                    return;
                }
                Directory.Delete(profilesFolder, true);
            }

            // Removes a partly written report file, ignoring a file that is locked, and then
            // clears intermediates and profiles.
            void _cancelReport()
            {
                if (File.Exists(reportFullPath))
                {
                    try
                    {
                        File.Delete(reportFullPath);
                    }
                    catch (IOException)
                    {
                    }
                }
                _cleanFolderFilesTooSoon();
                _cleanCloudProfilesFolder();
            }

            // Keeps only top-level files whose extension is exactly .prt or .docx, with a
            // case-sensitive comparison, and deletes all subdirectories including this run's
            // working folder; locked items are skipped.
            void _cleanFolderFilesTooSoon()
            {
                foreach (var file in Directory.GetFiles(reportFolder))
                {
                    if (Path.GetExtension(file) != ".prt" && Path.GetExtension(file) != ".docx")
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (IOException)
                        {
                        }
                    }
                }

                foreach (var directory in Directory.GetDirectories(reportFolder))
                {
                    try
                    {
                        Directory.Delete(directory, true);
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            // Resets the run's UI state only: result flag, report path, step display, progress bar
            // and in-progress flag. It deletes no files.
            void _cleanMagicProfilerOutputFilesAndFolders()
            {
                ReportGenerated = false;
                _reportFilePath = string.Empty;
                ResetCurrentStepTo2();
                _updateProgressBarValue(0);
                _setInProgress(false);
            }
        }

        /// <summary>
        /// The InProgress setter already raises the notification, so the second raise only repeats
        /// it.
        /// </summary>
        private void _setInProgress(bool inProgress)
        {
            InProgress = inProgress;
            RaisePropertyChanged(nameof(InProgress));
        }

        /// <summary>
        /// Set the progress label for the this view forwards to the final view model,
        /// Next step increments the progress up a step (do not call before a step is finished)
        /// </summary>
        /// <param name="message"></param>
        private void _updateProgress(string message)
        {
            _aiReportFinalViewModel?.UpdateProgress(message);
        }

        /// <summary>
        /// This view forwards to the final view model
        /// </summary>
        /// <param name="value"></param>
        private void _updateProgressBarValue(int value)
        {
            // Skipped when the final page is absent, matching the null-conditional call in
            // _updateProgress.
            if (_aiReportFinalViewModel == null) return;
            _aiReportFinalViewModel.ProgressBarValue = value;
        }


        /// <summary>
        /// Writes an XML information file into the upload folder so it is zipped and uploaded with
        /// the recordings. It carries the facility details from the license, the suite version, the
        /// UTC upload time, the diagnostic information and the eyes-closed total length.
        /// </summary>
        private void _createInformationFile(string uploadFolder, DiagnosticInformationDto diagnosticInformation)
        {
            var informationPath = Path.Combine(uploadFolder, CommonCloudConsts.AIReportInformationFileName);
            var facility = new FacilityDto
            {
                FirstName = _licenseService.FirstName,
                LastName = _licenseService.LastName,
                FacilityName = _licenseService.FacilityName,
                Email = _licenseService.Email,
                FacilityCode = _licenseService.FacilityCode,
            };

            var informationData = new AIReportInformation
            {
                Facility = facility,
                SuiteVersion = Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.VersionNumber,
                UploadDate = DateTime.UtcNow,
                DiagnosticInformation = diagnosticInformation,
                ECFileLength = _ecTotalLength
            };

            var serializer = new XmlSerializer(typeof(AIReportInformation));

            // File.Create overwrites any existing file at this path.
            using (var xmlFile = File.Create(informationPath))
            {
                serializer.Serialize(xmlFile, informationData);
            }
        }

        /// <summary>
        /// Detaches the event handlers attached in the constructor for the child view models and
        /// the HTTP workflow.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if(_aiReportSelectFileViewModel!=null)
                _aiReportSelectFileViewModel.FileSelectionEvent -= _aiReportSelectFileViewModel_FileSelectionEventHandler;
            if(_aiReportEvaluateViewModel!=null)
                _aiReportEvaluateViewModel.TotalCreditsChangedEvent -= (s, e) =>
                {
                    _aiReportEvaluateViewModelTotalCreditsChangedEventHandler();
                };
            if (_aiReportProtocolRecommendationSettingsViewModel != null)
                _aiReportProtocolRecommendationSettingsViewModel.TotalCreditsChangedEvent -= (s, e) =>
                {
                    _refreshTotalCredits();
                };
            if (_aiReportFinalViewModel != null)
            {
                _aiReportFinalViewModel.CancelEvent -= _aiReportFinalViewModel_CancelEventHandler;
                _aiReportFinalViewModel.StartTheProcessEvent -= _aiReportFinalViewModel_StartTheProcessEvent;
                _aiReportFinalViewModel.ResetEvent -= _aiReportFinalViewModel_ResetEventHandler;
                _aiReportFinalViewModel.OpenReportEvent -= _aiReportFinalViewModel_OpenReportEventHandler;
                _aiReportFinalViewModel.OpenReportFolderEvent -= _aiReportFinalViewModel_OpenReportFolderEventHandler;
            }
            if (_aiHttpWorkflow is not null)
                _aiHttpWorkflow.ProgressEvent -= _aiHttpWorkflowProgressEventHandler;
        }

        /// <summary>
        /// Returns whether the window may close. When the final page allows starting a run, nothing
        /// is running and closing is allowed. Otherwise the user confirms, and a Yes signals the
        /// run's token so it stops at its next cancellation check.
        /// </summary>
        public bool OnClosing()
        {
            if (_aiReportFinalViewModel.StartTheProcessEnabled)
            {
                return true;
            }

            var dialogResult = MessageBoxService.ShowYesNo("Analysis in progress. Are you sure you want to close?", CustomDialogIcons.Question);
            if (dialogResult == CustomDialogResults.No)
            {
                return false;
            }

            _cancellationTokenSource?.Cancel();
            return true;
        }
    }
}
