/*
 * Drives a seven-page wizard that compares several recording sets and produces an AI comparison
 * report. Each page is a control bound to its own sub view model. This class moves between the
 * pages, copies page state into a shared AIReportComparisonContext when certain pages are left or
 * entered, and hides the profile page when the sets lack EO, EC or ERP files. Pressing start on
 * the last page runs one pipeline in order: local MATLAB analysis, a de-identified zip upload to
 * Blob Storage, a cloud AI workflow call, .docx report generation and credit accounting. Each
 * failure and cancellation branch clears the in-progress state and resets the generate page's step
 * indicator before returning.
 */
using Azure.Core;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.DataTypes.Results;
using NordeNix.Common.ML2Wrapper;
using NordeNix.Common.ML2Wrapper.MagicProfiler;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Consts;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Controllers;
using Nordenix.Common.WPF.Controls.AIReportControls;
using Nordenix.Common.WPF.Controls.AIReportControls.AIReportComparison;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.AIProfilingReport;
using Nordenix.Common.WPF.Models.AIReportComparison;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.ViewModels.Reports.AIReport;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.NFFile;
using MelroTor.Scenarios.Document;
using MelroTor.Scenarios.Helpers;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Zalbezo.Common.DataTypes.Enums;
using System.Windows;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison
{
    /// <summary>
    /// Navigation and the generation pipeline live here. Each page's own data stays in its sub view
    /// model until the step hooks or _runComparison copy it into _context.
    /// </summary>
    public class AIReportComparisonViewModel : AIReportViewModelBase
    {
        /// <summary>
        /// Zero-based position of the profile selection page in _pages, which is the fifth page. It
        /// must stay equal to that control's index in the list, or the skip logic in _next and
        /// _previous targets the wrong page.
        /// </summary>
        private const int Step5ProfileIndex = 4;

        private readonly ILicenseService _licenseService;
        private readonly ICommonSettingsService _settingsService;
        /// <summary>
        /// Cloud AI workflow. Its ProgressEvent is forwarded to the generate page's progress text
        /// from the constructor onward.
        /// </summary>
        private readonly IAIHttpWorkflow _aiHttpWorkflow;
        /// <summary>
        /// Built once in the constructor from the BlobServiceClientUrl connection string and reused
        /// for every upload.
        /// </summary>
        private readonly BlobServiceClient _blobServiceClient;
        /// <summary>
        /// Target container read from app settings. Each run uploads one GUID-named zip into it.
        /// </summary>
        private readonly string _containerName;

        /// <summary>
        /// Shared state handed between pages. Sets, applied protocols, diagnostic information,
        /// selected profiles and recommendation settings are written into it as the user moves
        /// through the wizard and before generation. The whole object is then passed to the report
        /// generator.
        /// </summary>
        private readonly AIReportComparisonContext _context;

        // Sub-VM'ler — her adım kendi VM'ine sahip
        private readonly AIReportComparisonSetSelectionViewModel _setSelectionVm;
        private readonly AIReportComparisonSetSummaryViewModel _setSummaryVm;
        private readonly AIReportFilePropertiesViewModel _diagnosticInfoVm;
        private readonly AIReportComparisonAppliedProtocolsViewModel _appliedProtocolsVm;
        /// <summary>
        /// Profile page, reachable only when _shouldShowProfileStep finds EO, EC and ERP files
        /// among the selected sets.
        /// </summary>
        private readonly AIReportEvaluateViewModel _profileSelectionVm;
        private readonly AIReportProtocolRecommendationSettingsViewModel _protocolSettingsVm;
        private readonly AIReportComparisonGenerateViewModel _generateVm;

        /// <summary>
        /// Page controls in wizard order. The literal indices 0, 1 and 3 in _onLeavingStep and
        /// _onEnteringStep, and Step5ProfileIndex, all rely on this order.
        /// </summary>
        private readonly List<object> _pages;

        /// <summary>
        /// True when step 5 (profile selection) was skipped because the
        /// selected sets do not contain EO, EC and ERP files. When going
        /// Previous from step 6, we decrement by 2 to land on step 4.
        /// </summary>
        private bool _step5WasSkipped;

        public DelegateCommand NextCommand { get; }
        public DelegateCommand PreviousCommand { get; }
        public DelegateCommand CloseCommand { get; }
        /// <summary>
        /// Receives the hosting window so that CloseCommand can close it.
        /// </summary>
        public DelegateCommand<Window> OnLoadedCommand { get; }

        private object _currentPage;
        private int _currentIndex;
        private Window _window;
        /// <summary>
        /// Replaced with a new source at the start of each run. It is cancelled by the generate
        /// page's cancel event or by OnClosing, and its token is checked between pipeline phases.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set only after a report is written successfully; until then the open-report and
        /// open-folder actions return immediately.
        /// </summary>
        private string _reportFilePath;

        /// <summary>
        /// Setting the index is how pages change. The setter swaps CurrentPage, which in turn
        /// refreshes the button state bindings.
        /// </summary>
        public int CurrentIndex
        {
            get => _currentIndex;
            private set
            {
                _currentIndex = value;
                CurrentPage = _pages[value];
            }
        }

        /// <summary>
        /// Also raises change notifications for the four button properties, since all of them
        /// depend on the current index.
        /// </summary>
        public object CurrentPage
        {
            get => _currentPage;
            private set
            {
                _currentPage = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsNextVisible));
                RaisePropertyChanged(nameof(IsPreviousVisible));
                RaisePropertyChanged(nameof(IsNextEnable));
                RaisePropertyChanged(nameof(IsPreviousEnable));
            }
        }

        public bool IsPreviousVisible => _currentIndex > 0;
        /// <summary>
        /// Previous is enabled exactly when the generate page's StartTheProcessEnabled is true, on
        /// every page. OnClosing reads the same flag as the sign that no analysis is running.
        /// </summary>
        public bool IsPreviousEnable => _generateVm.StartTheProcessEnabled;
        public bool IsNextVisible => _currentIndex < _pages.Count - 1;
        /// <summary>
        /// On the first page, Next waits for a valid set selection; on every other page it is
        /// enabled. The constructor re-raises this property whenever the selection's IsValid
        /// changes.
        /// </summary>
        public bool IsNextEnable => _currentIndex != 0 ? true : _setSelectionVm.IsValid;

        /// <summary>
        /// Sum of the credits priced on the profile page and the protocol settings page, with a
        /// missing page counting as zero. For example, 3 and 2 give 5, which _runComparison
        /// compares with AvailableCredits before anything runs.
        /// </summary>
        public int TotalCredits => (_profileSelectionVm?.GetPageCredits() ?? 0) + (_protocolSettingsVm?.GetPageCredits() ?? 0);


        public AIReportComparisonViewModel()
        {
            // Services come from the Prism container locator because this view model has a
            // parameterless constructor.
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            _licenseService = ContainerLocator.Current.Resolve<ILicenseService>();
            _aiHttpWorkflow = ContainerLocator.Current.Resolve<IAIHttpWorkflow>();
            // This subscription is made before _generateVm is assigned further down, which is why
            // _updateProgress tolerates a null generate view model.
            _aiHttpWorkflow.ProgressEvent += (_, msg) => _updateProgress(msg);

            ConnectionStringSettings connectionString = ConfigurationManager.ConnectionStrings["BlobServiceClientUrl"];
            // Pins the Blob service version and uses exponential retries: up to 5 retries,
            // starting at 2 seconds and capped at 10 seconds between attempts. The 5-minute
            // network timeout applies to each attempt, not to the whole upload.
            BlobClientOptions options = new(BlobClientOptions.ServiceVersion.V2025_05_05);
            options.Retry.MaxRetries = 5;
            options.Retry.Mode = RetryMode.Exponential;
            options.Retry.Delay = TimeSpan.FromSeconds(2);
            options.Retry.MaxDelay = TimeSpan.FromSeconds(10);
            options.Retry.NetworkTimeout = TimeSpan.FromMinutes(5);

            _blobServiceClient = new BlobServiceClient(connectionString.ConnectionString, options);
            _containerName = ConfigurationManager.AppSettings["AIComparisonReportContainerName"];

            _context = new AIReportComparisonContext
            {
                ReportDate = DateTime.Today
            };

            _setSelectionVm = new AIReportComparisonSetSelectionViewModel();
            // Keeps the Next button's enabled state in step with the selection page's validity.
            _setSelectionVm.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(AIReportComparisonSetSelectionViewModel.IsValid))
                    RaisePropertyChanged(nameof(IsNextEnable));
            };

            _setSummaryVm = new AIReportComparisonSetSummaryViewModel();
            _diagnosticInfoVm = new AIReportFilePropertiesViewModel();
            _appliedProtocolsVm = new AIReportComparisonAppliedProtocolsViewModel();

            _profileSelectionVm = new AIReportEvaluateViewModel();
            // Enables the protocol page's matching-profile option only while some profile is
            // selected, and refreshes the credit total.
            _profileSelectionVm.TotalCreditsChangedEvent += (_, _) =>
            {
                _protocolSettingsVm.IsGenerateProtocolForMatchingProfileEnabled = _profileSelectionVm.AnyProfileSelected;
                RaisePropertyChanged(nameof(TotalCredits));
            };

            _protocolSettingsVm = new AIReportProtocolRecommendationSettingsViewModel();
            _protocolSettingsVm.TotalCreditsChangedEvent += (_, _) => RaisePropertyChanged(nameof(TotalCredits));

            _generateVm = new AIReportComparisonGenerateViewModel();
            // The generate page raises these events. Start, reset, open report and open folder are
            // routed to the pipeline and helpers below, and cancel signals the current run's
            // token.
            _generateVm.StartTheProcessEvent += _generateStartTheProcess;
            _generateVm.CancelEvent += (_, _) => _cancellationTokenSource?.Cancel();
            _generateVm.ResetEvent += _generateReset;
            _generateVm.OpenReportEvent += (_, _) => _openReport();
            _generateVm.OpenReportFolderEvent += (_, _) => _openReportFolder();

            // The indices in the trailing comments are the positions used by the navigation code.
            _pages = new List<object>
            {
                new AIReportComparisonSetSelectionControl { DataContext = _setSelectionVm },          // 0
                new AIReportComparisonSetSummaryControl { DataContext = _setSummaryVm },              // 1
                new AIReportFilePropertiesControl { DataContext = _diagnosticInfoVm },                // 2
                new AIReportComparisonAppliedProtocolsControl { DataContext = _appliedProtocolsVm },  // 3
                new AIReportEvaluateControl { DataContext = _profileSelectionVm },                    // 4
                new AIReportProtocolRecommendationSettingsControl { DataContext = _protocolSettingsVm }, // 5
                new AIReportComparisonGenerateControl { DataContext = _generateVm }                   // 6
            };
            // Shows the set selection page first, which also raises the initial button state
            // notifications.
            CurrentIndex = 0;

            NextCommand = new DelegateCommand(_next);
            PreviousCommand = new DelegateCommand(_previous);
            CloseCommand = new DelegateCommand(() => _window?.Close());
            OnLoadedCommand = new DelegateCommand<Window>(w => _window = w);
        }

        /// <summary>
        /// Runs the leave hook for the current page, then chooses the next index, jumping over the
        /// profile page when it does not apply. It then runs the enter hook for that index and only
        /// afterwards switches the page, so the page is refreshed before it becomes visible. Does
        /// nothing on the last page.
        /// </summary>
        private void _next()
        {
            if (_currentIndex >= _pages.Count - 1)
                return;

            _onLeavingStep(_currentIndex);

            int nextIndex = _currentIndex + 1;

            // Skip step 5 (profile selection) unless EO, EC and ERP files all exist
            if (nextIndex == Step5ProfileIndex && !_shouldShowProfileStep())
            {
                // Example: leaving page 3 with no ERP file in any set gives nextIndex 4, which is
                // bumped to 5 and remembered so that Previous can come back to 3.
                nextIndex++;
                _step5WasSkipped = true;
            }
            else if (nextIndex == Step5ProfileIndex)
            {
                // Cleared when the profile page is actually shown, so a later Previous from page 5
                // stops on it.
                _step5WasSkipped = false;
            }

            _onEnteringStep(nextIndex);
            CurrentIndex = nextIndex;
        }

        /// <summary>
        /// Steps back one page, using the flag set by _next to jump from page 5 over a hidden
        /// profile page straight to page 3. The leave hook is not run when going back, only the
        /// enter hook of the target page.
        /// </summary>
        private void _previous()
        {
            if (_currentIndex <= 0)
                return;

            int prevIndex = _currentIndex - 1;

            // Skip step 5 back to step 4 if it was skipped
            if (prevIndex == Step5ProfileIndex && _step5WasSkipped)
                prevIndex--;

            // Entering page 1 or page 3 from either direction refreshes that page from the current
            // selection.
            _onEnteringStep(prevIndex);
            CurrentIndex = prevIndex;
        }

        /// <summary>
        /// Saves page state into the shared context when moving forward off page 0 (selected sets)
        /// or page 3 (applied protocols). Other pages keep their values in their own view models
        /// until generation reads them.
        /// </summary>
        private void _onLeavingStep(int index)
        {
            if (index == 0)
            {
                _context.Sets = _setSelectionVm.GetSelectedSets();
            }
            else if (index == 3)
            {
                _appliedProtocolsVm.SaveTo(_context);
            }
        }

        /// <summary>
        /// Loads the shared context into pages as they open. Page 1 also decides whether profile
        /// evaluation is enabled and whether EO, EC or visual oddball ERP content applies,
        /// requiring every set to qualify; with no sets, All returns true for both. Page 3 re-reads
        /// the sets before activating, because the selection may have changed since an earlier
        /// visit.
        /// </summary>
        private void _onEnteringStep(int index)
        {
            if (index == 1)
            {
                _context.Sets = _setSelectionVm.GetSelectedSets();
                _setSummaryVm.Refresh(_context);

                _profileSelectionVm.IsEnabled = _context.Sets.All(s => s.IsEnableAISummary);
                _protocolSettingsVm.AnyEOorECorVisualOddballERPSelected = _context.Sets.All(s => s.AnyEOorECorVisualOddballERPSelected);
                // Passes the patient age from the selection page, which may be null, to the
                // profile page.
                _profileSelectionVm.SetAge(_setSelectionVm.GetPatientAge());
            }
            else if (index == 3)
            {
                _context.Sets = _setSelectionVm.GetSelectedSets();
                _appliedProtocolsVm.OnActivated(_context);
            }
        }

        /// <summary>
        /// The three file types are pooled across all selected sets. An EO file in one set plus EC
        /// and ERP files in another still shows the page; a type missing from every set hides it.
        /// </summary>
        private bool _shouldShowProfileStep()
        {
            var types = _context.Sets
                .SelectMany(s => s.Files)
                .Select(f => f.FileType)
                .ToHashSet();
            return types.Contains(SessionFileType.Eo)
                && types.Contains(SessionFileType.Ec)
                && types.Contains(SessionFileType.Erp);
        }

        /// <summary>
        /// Exceptions are caught here because an exception escaping an async void handler is not
        /// returned to the event raiser. IsPreviousEnable is raised first so the Previous button
        /// reflects the generate page's state as the run starts.
        /// </summary>
        private async void _generateStartTheProcess(object sender, EventArgs e)
        {
            try
            {
                RaisePropertyChanged(nameof(IsPreviousEnable));
                await _runComparison();
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError(ex.Message, "Error Starting Process");
            }
        }

        /// <summary>
        /// Advances the generate page's step indicator and refreshes the Previous button's enabled
        /// state along with it.
        /// </summary>
        private void _nextStep()
        {
            _generateVm.NextStep();
            RaisePropertyChanged(nameof(IsPreviousEnable));
        }

        /// <summary>
        /// Runs the full generation pipeline. It stops before any work if credits are short or the
        /// FDA warning is declined. Otherwise it gathers page values into _context, prepares
        /// folders and runs four phases, each in its own try block that resets the progress state
        /// and returns on failure. Credits are deducted locally only when the cloud result reports
        /// CreditsCharged.
        /// </summary>
        private async Task _runComparison()
        {
            // Example: 5 credits needed with 4 available shows the message and returns with
            // nothing started.
            if (AvailableCredits < TotalCredits)
            {
                MessageBoxService.ShowError($"You need {TotalCredits} credits but only have {AvailableCredits}.", "Insufficient Credits");
                return;
            }

            if (!await FDAWarningHelper.DisplayWarning())
                return;

            // Build AIReportComparisonContext
            _appliedProtocolsVm.SaveTo(_context);

            // Diagnostic values are copied into a DTO here, and _createComparisonInformationFile
            // later serializes that DTO into the upload.
            _context.DiagnosticInformation = new DiagnosticInformationDto
            {
                ClinicalObservations = _diagnosticInfoVm.ClinicalObservations,
                ExcludeFromDatabase = _diagnosticInfoVm.ExcludeFromDatabase,
                HasEpilepsyOrSeizureHistory = _diagnosticInfoVm.HasEpilepsyOrSeizure,
                SelectedTBIPhase = _diagnosticInfoVm.SelectedTBIPhase,
                HasTBI = _diagnosticInfoVm.HasTBI,
                HasMedication = _diagnosticInfoVm.HasMedication,
                MedicationDetails = _diagnosticInfoVm.MedicationDetails
            };

            // The same profile list is fetched again below as evaluateProfile. It is passed to the
            // local analysis, the CSV copy and the cloud request.
            _context.SelectedProfiles = _profileSelectionVm.GetEvaluateProfile();

            _context.RecommendationSettings = new ComparisonRecommendationSettings
            {
                GenerateProtocolForMatchingProfile = _protocolSettingsVm.GenerateProtocolForMatchingProfile,
                GenerateProtocolForOverall = _protocolSettingsVm.GenerateProtocolForOverall,
                GenerateProtocolForOverallSingleMeasure = _protocolSettingsVm.GenerateProtocolForOverallSingleMeasure,
                SelectedMeasureType = _protocolSettingsVm.SelectedMeasureType
            };

            var evaluateProfile = _profileSelectionVm.GetEvaluateProfile();
            var sets = _context.Sets;
            var selectedErpTaskType = _setSelectionVm.SelectedErpTaskType;

            // Falls back to an AIComparisonReports folder under My Documents when no folder was
            // chosen or the chosen one no longer exists. Directory.CreateDirectory does nothing
            // when the folder already exists.
            string reportFolder = _setSelectionVm.ReportFolder;
            if (string.IsNullOrEmpty(reportFolder) || !Directory.Exists(reportFolder))
            {
                reportFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "AIComparisonReports");
            }
            Directory.CreateDirectory(reportFolder);

            DateTime reportTimestamp = DateTime.Now;
            // The report is named by local time to the second,
            // AIComparisonReport_yyyy-MM-dd_HH-mm-ss.docx, inside the report folder. The same
            // timestamp is sent with the cloud request.
            string reportFullPath = Path.Combine(reportFolder, $"AIComparisonReport_{reportTimestamp:yyyy-MM-dd_HH-mm-ss}.docx");

            // Each run gets a GUID-named working folder for the analysis output, while TempERP and
            // TempAssessments are fixed names shared by every run in this report folder.
            string workingFolder = Path.Combine(reportFolder, Guid.NewGuid().ToString());
            string erpTempFolder = Path.Combine(reportFolder, "TempERP");
            string assessmentsFolder = Path.Combine(reportFolder, "TempAssessments");

            Directory.CreateDirectory(workingFolder);
            Directory.CreateDirectory(assessmentsFolder);

            // The order here is: a new cancellation source, busy state on, ReportGenerated
            // cleared, and the step indicator reset through ResetCurrentStepTo2. Only then does
            // the first _nextStep mark local analysis as the current step.
            _cancellationTokenSource = new CancellationTokenSource();
            _setInProgress(true);
            _generateVm.ReportGenerated = false;
            _generateVm.ResetCurrentStepTo2();
            _updateProgress("Starting comparison...");

            _nextStep();

            MagicComparisonOutputData? magicOutput = null;
            // ERP files are opened through this controller, which is given erpTempFolder. The
            // per-set copy below expects the chosen task's XDF file to be in that folder once the
            // session is opened.
            var erpDataController = new ERPDataController(erpTempFolder);
            // Rewrites the EO and EC copies during the de-identification loop of the upload phase.
            var adapter = new NFXDocumentAdapter(new Zalbezo.Common.Services.DSP.ADSPService());

            // Defaults kept when no set has ERP data: the horizontal scheme and age 35.
            var selectedTaskScheme = ERPTaskScheme.Horizontal;
            int erpAge = 35;

            // ── 1. Local analysis (MATLAB) ───────────────────────────────────────
            try
            {
                // The exports and RunProcess are synchronous calls, so they run on a pool thread.
                // The exported paths, erpAge, the scheme and magicOutput are captured locals that
                // are read after the await.
                await Task.Factory.StartNew(() =>
                {
                    // Returning here leaves magicOutput null, which the code after the await
                    // treats as a cancellation.
                    if (_cancellationTokenSource.IsCancellationRequested) return;

                    List<string> eoFiles = new();
                    List<string> ecFiles = new();
                    List<string> erpFiles = new();

                    for (int i = 0; i < sets.Count; i++)
                    {
                        var set = sets[i];
                        // Each set's exports go to TempAssessments/<1-based set index>. An
                        // existing folder from an earlier run is deleted first so that stale files
                        // cannot mix in.
                        string setFolder = Path.Combine(assessmentsFolder, (i + 1).ToString());
                        if (Directory.Exists(setFolder))
                            Directory.Delete(setFolder, true);
                        Directory.CreateDirectory(setFolder);

                        var eo = set.Files.FirstOrDefault(f => f.FileType == SessionFileType.Eo);
                        var ec = set.Files.FirstOrDefault(f => f.FileType == SessionFileType.Ec);
                        var erp = set.Files.FirstOrDefault(f => f.FileType == SessionFileType.Erp);

                        // A missing EO or EC file adds a null placeholder, removed when the input
                        // is built. Each list therefore ends up with one path per set that has
                        // that file type.
                        eoFiles.Add(eo != null ? ExportHelper.ExportNFXToXDFLinkedEarsMontagedUnfiltered(setFolder, eo.FilePath) : null);
                        ecFiles.Add(ec != null ? ExportHelper.ExportNFXToXDFLinkedEarsMontagedUnfiltered(setFolder, ec.FilePath) : null);

                        if (erp != null)
                        {
                            var sessionData = erpDataController.OpenERPData(erp.FilePath);
                            // The age comes from the first ERP session with a positive recorded
                            // age. Example: sets with recorded ages 0, 42 and 50 leave erpAge at
                            // 35, then set it to 42; the 50 is ignored because erpAge is no longer
                            // 35.
                            if (erpAge == 35 && sessionData.PatientAgeAtRecording > 0)
                                erpAge = sessionData.PatientAgeAtRecording;

                            string erpFileName = string.Empty;
                            // The scheme is overwritten by each ERP set, so the last set with ERP
                            // data decides it. A set whose ERP file has no summary for the chosen
                            // task type throws ArgumentException, which aborts the whole local
                            // analysis through the catch below.
                            switch (selectedErpTaskType)
                            {
                                case ERPTaskType.Audio when sessionData.AudioTaskSummary != null:
                                    selectedTaskScheme = sessionData.AudioTaskSummary.GetTaskScheme();
                                    erpFileName = "AudioTask.xdf";
                                    break;
                                case ERPTaskType.Visual when sessionData.VisualTaskSummary != null:
                                    selectedTaskScheme = sessionData.VisualTaskSummary.GetTaskScheme();
                                    erpFileName = "VisualTask.xdf";
                                    break;
                                case ERPTaskType.Mixed when sessionData.MixedTaskSummary != null:
                                    selectedTaskScheme = sessionData.MixedTaskSummary.GetTaskScheme();
                                    erpFileName = "MixedTask.xdf";
                                    break;
                                default:
                                    throw new ArgumentException("Invalid ERP task type");
                            }

                            // Copies the task's XDF file from TempERP into the set folder.
                            // File.Copy without overwrite needs the destination to be absent,
                            // which the folder reset above ensures.
                            string src = Path.Combine(erpTempFolder, erpFileName);
                            string dest = Path.Combine(setFolder, erpFileName);
                            File.Copy(src, dest);
                            erpFiles.Add(dest);
                        }
                        else
                        {
                            erpFiles.Add(null!);
                        }
                    }

                    // Maps the selection to the analysis task type: Audio to Auditory, Mixed to
                    // Mixed, and anything else to Visual.
                    var taskType = selectedErpTaskType == ERPTaskType.Audio ? TaskType.Auditory
                                        : selectedErpTaskType == ERPTaskType.Mixed ? TaskType.Mixed
                                        : TaskType.Visual;

                    // The null placeholders are filtered out here, so the file lists reach the
                    // analysis without gaps.
                    var input = new MagicComparisonInputData
                    {
                        WorkingDirectory = workingFolder,
                        EOFiles = eoFiles.Where(p => p != null).ToList()!,
                        ECFiles = ecFiles.Where(p => p != null).ToList()!,
                        ERPFiles = erpFiles.Where(p => p != null).ToList()!,
                        ERPTaskType = taskType,
                        ERPTaskScheme = selectedTaskScheme,
                        ERPAge = erpAge,
                        EvaluateProfile = evaluateProfile,
                        IncludeZScores = _settingsService.IsIncludeZScoreReport
                    };

                    // The progress callback feeds both the status text and the progress bar while
                    // the analysis runs on the pool thread.
                    var tracker = new NordenixMagicComparison(
                        new NFMatlabAnalysisInformationBase { WorkingFolder = workingFolder },
                        new Zalbezo.Common.WinServices.MultimediaTimer());
                    tracker.ProgressEventHandler += (_, e) =>
                    {
                        _updateProgress(e.Message);
                        _updateProgressBarValue(e.Percent);
                    };

                    // The same cancellation source that the generate page's cancel event signals
                    // is handed to the analysis.
                    magicOutput = tracker.RunProcess(_cancellationTokenSource, input);
                });
            }
            catch (Exception ex)
            {
                // Attaches the analysis log from the working folder to the diagnostics entry when
                // that log exists. No message box is shown for failures in this phase.
                _updateProgress("Error in local analysis");
                string logFile = Path.Combine(workingFolder, "Analysis_Log.txt");
                List<string>? logFiles = null;
                if (File.Exists(logFile))
                {
                    logFiles = new List<string> { logFile };
                }
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "AI Comparison Local Analysis Error", false, logFilePaths: logFiles);

                _setInProgress(false);
                _generateVm.ResetCurrentStepTo2();
                return;
            }

            // A null result, including the early return when cancellation was requested before the
            // task did its work, is reported as cancelled.
            if (magicOutput == null)
            {
                _updateProgress("Cancelled in MATLAB.");
                _setInProgress(false);
                _generateVm.ResetCurrentStepTo2();
                return;
            }

            _updateProgress("Local analysis complete.");
            // The progress bar moves to 50 after the analysis; the upload phase later sets 80 and
            // the report phase 100.
            _updateProgressBarValue(50);

            // Upload folder
            string uploadsFolder = Path.Combine(workingFolder, "Upload");
            // Upload layout: the working folder's Upload directory holds the profiles folder, one
            // Set<SetNumber> folder per set and the information XML. It is zipped and then deleted
            // before the upload.
            Directory.CreateDirectory(uploadsFolder);
            string uploadProfilesFolder = Path.Combine(uploadsFolder, CommonCloudConsts.AIProfilesFolderName);
            Directory.CreateDirectory(uploadProfilesFolder);

            // Profile CSVs
            string profilesFolder = Path.Combine(workingFolder, CommonCloudConsts.AIProfilesFolderName);
            // Copies the selected profiles' CSV files from the analysis output into the upload
            // tree.
            AIProfilingReportHelper.CopyCsvFiles(evaluateProfile, profilesFolder, uploadProfilesFolder, true);

            // Diagnosis + PHI
            var diagnoses = _diagnosticInfoVm.DiagnosisListComboBoxViewModel.SelectedDiagnoses.ToList();
            // Declared outside the try block so that the catch can delete a partly uploaded blob
            // and the cloud phase can use the SAS URI.
            BlobClient? blobClient = null;
            Uri blobStorageUri = null;
            // The zip is built in the system temp folder, outside the tree being zipped, and is
            // removed by the finally block whatever the outcome.
            string zipFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".zip");
            PatientInformation? patientInfo = null;

            try
            {
                // Files are copied into the upload tree, and only the copies are de-identified and
                // stamped with the selected diagnoses; the source paths are only read. Copying
                // without overwrite fails if two files in one set share a file name.
                foreach (var set in sets)
                {
                    string setFolder = Path.Combine(uploadsFolder, $"Set{set.SetNumber}");
                    Directory.CreateDirectory(setFolder);

                    foreach (var file in set.Files)
                    {
                        string destPath = Path.Combine(setFolder, file.FileName);
                        File.Copy(file.FilePath, destPath);

                        if (file.FileType == SessionFileType.Eo || file.FileType == SessionFileType.Ec)
                        {
                            adapter.FromNFXDocumentFilePath(destPath);
                            adapter.RemovePHI();
                            adapter.SetDiagnosis(diagnoses);
                            adapter.ToFile(destPath);
                            // The first EO, EC or ERP copy processed supplies the patient
                            // information used in the report; later files do not replace it.
                            patientInfo ??= adapter.GetPatientInformation();
                        }
                        else if (file.FileType == SessionFileType.Erp)
                        {
                            var erpData = erpDataController.OpenERPData(destPath);
                            // All three ERP task statuses are forced to CarriedOutLoaded on the uploaded
                            // copy, whatever their state in the source file.
                            erpData.AudioTaskStatus = TaskRunStatus.CarriedOutLoaded;
                            erpData.VisualTaskStatus = TaskRunStatus.CarriedOutLoaded;
                            erpData.MixedTaskStatus = TaskRunStatus.CarriedOutLoaded;
                            erpData.RemovePHI();
                            erpData.AddDiagnosis(diagnoses);
                            erpDataController.SaveERPData(destPath, erpData);
                            patientInfo ??= erpData.PatientInformation;
                        }
                    }
                }

                // Written into the upload tree so that it travels inside the zip.
                _createComparisonInformationFile(uploadsFolder);

                _updateProgress("Compressing files...");
                ZipFile.CreateFromDirectory(uploadsFolder, zipFilePath);
                Directory.Delete(uploadsFolder, true);

                // Cancellation is checked after compression, before any network traffic, and the
                // progress bar is cleared as well.
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _setInProgress(false);
                    _generateVm.ResetCurrentStepTo2();
                    _updateProgressBarValue(0);
                    return;
                }

                _nextStep();

                // ── 2. Upload ────────────────────────────────────────────────────
                _updateProgress("Uploading...");
                _updateProgressBarValue(80);

                var containerClient = _blobServiceClient.GetBlobContainerClient(_containerName);
                // A fresh GUID name for each upload keeps runs apart in the container; overwrite
                // is allowed.
                string blobName = Guid.NewGuid() + ".zip";
                blobClient = containerClient.GetBlobClient(blobName);
                await using (var fs = File.OpenRead(zipFilePath))
                {
                    await blobClient.UploadAsync(fs, overwrite: true, _cancellationTokenSource.Token);
                }
                // The SAS URI created for the uploaded blob is what the cloud request uses to
                // locate the zip.
                blobStorageUri = AzureHelper.CreateServiceSASBlob(blobClient);

                // Cancellation after the upload removes the blob again before resetting.
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    await blobClient.DeleteIfExistsAsync();
                    _setInProgress(false);
                    _generateVm.ResetCurrentStepTo2();
                    return;
                }

                _nextStep();
            }
            catch (Exception ex)
            {
                // Deletes the blob whenever a client was created for it. DeleteIfExistsAsync also
                // covers a failed upload that left nothing behind.
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "AI Comparison Upload Error", true);
                if (blobClient != null)
                    await blobClient.DeleteIfExistsAsync();

                _setInProgress(false);
                _generateVm.ResetCurrentStepTo2();
                _updateProgress("Upload failed.");
                MessageBoxService.ShowError("File upload failed. Please try again later.", "Upload Failed");
                return;
            }
            finally
            {
                // Runs on every path out of the upload block, including the early returns.
                if (File.Exists(zipFilePath)) File.Delete(zipFilePath);
            }

            // ── 3. Cloud AI ──────────────────────────────────────────────────────
            string functionAppUrl = ConfigurationManager.AppSettings["AIBundledFunctionAppUrl"];
            // Assigned only on the success path. Every catch below returns, so the report phase
            // always sees a value.
            AIHttpProtocolWorkflowResult workflowResult;
            try
            {
                _updateProgress("Started Cloud AI Analysis...");

                // Bundles the blob URI, function app URL, recommendation flags, session frequency,
                // profiles, report folder, graph option, report timestamp and cancellation token
                // into one request.
                var request = new AIHttpProtocolWorkflowRequest(
                    blobStorageUri.AbsoluteUri,
                    functionAppUrl,
                    _context.RecommendationSettings.GenerateProtocolForMatchingProfile,
                    _context.RecommendationSettings.GenerateProtocolForOverall,
                    _context.RecommendationSettings.GenerateProtocolForOverallSingleMeasure,
                    _context.RecommendationSettings.SelectedMeasureType,
                    _protocolSettingsVm.DailySessionFrequency,
                    evaluateProfile,
                    reportFolder,
                    _generateVm.IncludeAIGeneratedGraphs,
                    reportTimestamp,
                    _cancellationTokenSource.Token);

                var result = await _aiHttpWorkflow.ExecuteComparisonAsync(request);
                // A failed result that carries an exception is rethrown, so the exception's type
                // decides between the cancelled branch and the error branch below.
                if (!result.IsSuccessful && result.Exception != null) throw result.Exception;

                workflowResult = result.Data;

                // Fill comparison scores
                var summaries = workflowResult.NFAISummaries;
                int setCount = _context.Sets.Count;

                // Scores must hold one entry per selected set, in set order. Each summary gets a
                // list with one score per set; for 3 sets and 2 summaries, 6 lookups fill two
                // lists of 3 values, and a null score is kept as is.
                if (magicOutput.Scores != null)
                {
                    foreach (var nfSummary in summaries)
                    {
                        nfSummary.ComparisonScores = new List<double?>();
                        for (int setIdx = 0; setIdx < setCount; setIdx++)
                        {
                            double? score = magicOutput.Scores[setIdx].GetScoreByNFProfileAssistantType(nfSummary.NFProfileAssistantType);
                            nfSummary.ComparisonScores.Add(score);
                        }
                    }
                }

                _nextStep();
            }
            catch (OperationCanceledException)
            {
                _setInProgress(false);
                _generateVm.ResetCurrentStepTo2();
                _updateProgress("Operation cancelled.");
                return;
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError(ex.Message, "AI Function App Connection Error");
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "AI Comparison Function Error");
                _setInProgress(false);
                _generateVm.ResetCurrentStepTo2();
                return;
            }

            // ── 4. Report ────────────────────────────────────────────────────────
            try
            {
                var montageOptions = AIReportController.GetMontageOptions();
                // Falls back to 35 when the selection page has no age, the same default used for
                // the ERP analysis.
                int age = _setSelectionVm.GetPatientAge() ?? 35;

                _updateProgress("Generating report...");
                await AIProfilingReportHelper.GenerateComparisonReportAsync(
                    _settingsService,
                    montageOptions,
                    patientInfo,
                    workflowResult,
                    reportFullPath,
                    workingFolder,
                    age,
                    _context,
                    magicOutput);

                // Recorded only now, so the open-report and open-folder actions act only on a
                // finished report.
                _reportFilePath = reportFullPath;
                _updateProgress("AI comparison report created.");
                _updateProgressBarValue(100);
                _generateVm.ReportGenerated = true;
                _nextStep();
            }
            catch (OperationCanceledException)
            {
                _setInProgress(false);
                _generateVm.ResetCurrentStepTo2();
                _updateProgress("Operation cancelled.");
                return;
            }
            catch (Exception ex)
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "AI Comparison Report Error");
                _setInProgress(false);
                _generateVm.ResetCurrentStepTo2();
                // Credits the cloud already charged are still deducted locally, and the AI output
                // is written as text into the report folder under the report's base name. The
                // message says whether that fallback copy was saved.
                if (workflowResult != null && workflowResult.CreditsCharged)
                {
                    string? fallbackPath = AIReportFallbackWriter.Write(reportFolder, Path.GetFileNameWithoutExtension(reportFullPath), workflowResult);
                    AvailableCredits -= workflowResult.CreditsCount;
                    MessageBoxService.ShowError(
                        fallbackPath == null
                            ? ex.Message + "\n\nThe AI analysis completed and credits were charged, but the report could not be created and the fallback copy could not be saved."
                            : ex.Message + "\n\nThe AI analysis completed and credits were charged, but the report could not be created. A text copy of the AI output was saved to:\n" + fallbackPath,
                        "Generate AI Comparison Report Error");
                }
                else
                {
                    MessageBoxService.ShowError(ex.Message, "Generate AI Comparison Report Error");
                }
                return;
            }

            // ── 5. Credits / Done ────────────────────────────────────────────────
            if (workflowResult != null && workflowResult.CreditsCharged)
            {
                // There are three outcomes here. A confirmed charge deducts CreditsCount from the
                // local balance. A failed sub-request leaves credits untouched and shows a notice.
                // Otherwise the user is told the charge could not be confirmed.
                AvailableCredits -= workflowResult.CreditsCount;
            }
            else if (workflowResult != null && workflowResult.AnyRequestFailed)
            {
                // At least one sub-request failed before settle. Report was still
                // built from whatever succeeded, but credits were not consumed.
                MessageBoxService.ShowInformation(
                    "The report was completed with some errors. Credits were not deducted. Some sections or protocol recommendations may be incomplete or missing.",
                    "AI Comparison Report");
            }
            else
            {
                MessageBoxService.ShowInformation(
                    "The report was completed, but the credit charge could not be confirmed. Please contact NordeNix if your balance looks incorrect.",
                    "AI Comparison Report");
            }

            // Reached only after a successful report; every earlier return has already cleared the
            // in-progress state.
            _setInProgress(false);
        }

        private static string _generateComparisonReportFolder(string firstFilePath, out string reportFileName)
        {
            reportFileName = "AIComparison_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            string reportFolderPath = Path.Combine(Path.GetDirectoryName(firstFilePath), reportFileName);
            Directory.CreateDirectory(reportFolderPath);
            return reportFolderPath;
        }

        /// <summary>
        /// Writes facility details from the license service, the suite version, a UTC upload time,
        /// the diagnostic information and clinician feedback as XML. It reads
        /// _context.DiagnosticInformation, so it must run after _runComparison fills that field.
        /// </summary>
        private void _createComparisonInformationFile(string uploadFolder)
        {
            string fileName = Path.Combine(uploadFolder, CommonCloudConsts.AIReportInformationFileName);
            var facilityDto = new FacilityDto
            {
                FirstName = _licenseService.FirstName,
                LastName = _licenseService.LastName,
                FacilityName = _licenseService.FacilityName,
                Email = _licenseService.Email
            };

            var info = new AIReportInformation
            {
                Facility = facilityDto,
                SuiteVersion = NordenixLogHelper.VersionNumber,
                UploadDate = DateTime.UtcNow,
                DiagnosticInformation = _context.DiagnosticInformation,
                ClinicianFeedbackEntries = _context.ClinicianFeedbackEntries
            };

            var serializer = new XmlSerializer(typeof(AIReportInformation));
            // File.Create truncates any existing file of that name before the serializer writes to
            // it.
            using var writer = File.Create(fileName);
            serializer.Serialize(writer, info);
        }

        /// <summary>
        /// Also refreshes IsPreviousEnable, since the Previous button depends on the generate
        /// page's state.
        /// </summary>
        private void _setInProgress(bool inProgress)
        {
            _generateVm.InProgress = inProgress;
            RaisePropertyChanged(nameof(IsPreviousEnable));
        }

        /// <summary>
        /// The null checks cover AI workflow progress events raised before _generateVm exists,
        /// because that handler is attached earlier in the constructor.
        /// </summary>
        private void _updateProgress(string message) => _generateVm?.UpdateProgress(message);
        private void _updateProgressBarValue(int value)
        {
            if (_generateVm != null)
                _generateVm.ProgressBarValue = value;
        }

        /// <summary>
        /// Clears each page's view model and returns to the first page.
        /// </summary>
        private void _generateReset(object sender, EventArgs e)
        {
            _protocolSettingsVm.Reset();
            _profileSelectionVm.Reset();
            _appliedProtocolsVm.Reset();
            _diagnosticInfoVm.Reset();
            _setSummaryVm.Reset();
            _setSelectionVm.Reset();
            CurrentIndex = 0;
            RaisePropertyChanged(nameof(IsNextVisible));
        }

        /// <summary>
        /// UseShellExecute lets the shell open the .docx with its associated application; any error
        /// is shown in a message box.
        /// </summary>
        private void _openReport()
        {
            if (string.IsNullOrEmpty(_reportFilePath)) return;
            try
            {
                System.Diagnostics.Process process = new()
                {
                    StartInfo =
                    {
                        FileName = _reportFilePath,
                        UseShellExecute = true
                    }
                };
                process.Start();
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError(ex.Message, "Open Report Error");
            }
        }

        /// <summary>
        /// Explorer's /select switch opens the parent of the given path with that item highlighted;
        /// here the item is the report's folder.
        /// </summary>
        private void _openReportFolder()
        {
            if (string.IsNullOrEmpty(_reportFilePath)) return;
            try
            {
                System.Diagnostics.Process.Start("Explorer.exe", "/select," + Path.GetDirectoryName(_reportFilePath));
            }
            catch { }
        }

        /// <summary>
        /// Returns whether the window may close. When the generate page allows starting, closing
        /// proceeds at once. Otherwise the user must confirm, and a confirmed close cancels the
        /// current run.
        /// </summary>
        public bool OnClosing()
        {
            if (_generateVm.StartTheProcessEnabled)
                return true;

            if (MessageBoxService.ShowYesNo("Analysis in progress. Are you sure you want to close?", CustomDialogIcons.Question) == CustomDialogResults.No)
                return false;

            _cancellationTokenSource?.Cancel();
            return true;
        }

        /// <summary>
        /// Detaches the start and reset handlers from the generate page after the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (_generateVm != null)
            {
                _generateVm.StartTheProcessEvent -= _generateStartTheProcess;
                _generateVm.ResetEvent -= _generateReset;
            }
        }
    }
}
