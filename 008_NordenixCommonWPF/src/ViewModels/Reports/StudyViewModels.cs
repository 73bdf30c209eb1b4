/*
 * Runs three study pages that pass EEG recordings to an analysis whose errors and cancellations
 * are reported as MATLAB ones. The two pre-post comparison view models collect at least two clean
 * set files and ask for a .docx target. They then build an NFReportHelper whose working folder the
 * comparison runs in, and turn the comparison output into a Word report. The group study view
 * model runs over one chosen folder instead. Each run shows the FDA warning first, runs the
 * blocking analysis inside Task.Factory.StartNew and sends progress back through the WPF
 * dispatcher; on an error, a null result or success it clears the in-progress state and refreshes
 * the run command.
 */
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.ViewModels.Reports;
using Nordenix.Common.WPF.Views;
using Nordenix.PowerReportSfNet5;
using Zalbezo.CoreUtils.Validators;
using NordeNix.Common.ML2Wrapper;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.Scenarios.Interfaces;
using Zalbezo.Common.WinServices;
using Enums = Zalbezo.Common.DataTypes.Enums;

namespace Nordenix.Common.WPF.ViewModels.Reports
{
    /// <summary>
    /// EEG pre-post comparison page. The user picks clean set files, the comparison runs with
    /// NFStudyAnalysisType.StandardComputation, and the result becomes a Word report whose location
    /// the page can open afterwards.
    /// </summary>
    public class EEGPrePostComparisonViewModel :StudyViewModelBase
    {
        /// <summary>
        /// Created fresh on each run from the chosen report path. Its WorkingFolder is where the
        /// comparison runs and where Analysis_Log.txt is looked for after a failure.
        /// </summary>
        private NFReportHelper _nfReportHelper;
        private readonly ICommonSettingsService _settingsService;
        public DelegateCommand OpenReportLocationCommand { get; set; }
        public DelegateCommand<string> RemoveRecordCommand { get; set; }
        public DelegateCommand SelectRecordsCommand { get; }
        public ObservableCollection<CleanSetFileModel> SelectedCleanSetFiles { get; set; }
        /// <summary>
        /// Becomes true only after the report file has been generated; errors and cancellation
        /// leave it false.
        /// </summary>
        public bool ReportReady { get; set; }
        public string OpenReportLocationTooltip { get; set; }
        public string LogoImagePath { get; set; }
        /// <summary>
        /// Assigned only when a run finishes successfully, so OpenReportLocation points at the last
        /// report that was fully written.
        /// </summary>
        private string _reportPath { get; set; }
        /// <summary>
        /// Null unless the settings enable the report template and the template file exists when
        /// the view model is built.
        /// </summary>
        public string TemplateCoverPath { get; set; }
        /// <summary>
        /// A comparison needs two or more files: with one file selected this returns false, with
        /// two it returns true. A null collection also counts as not runnable.
        /// </summary>
        protected override bool UpdateCanRun()
        {
            return SelectedCleanSetFiles != null && SelectedCleanSetFiles.Count >= 2;
        }

        /// <summary>
        /// Logo and template paths are read once here, so later settings changes only apply to a
        /// new instance.
        /// </summary>
        public EEGPrePostComparisonViewModel(ICommonSettingsService settingsService)
        {
            _settingsService = settingsService;
            LogoImagePath = settingsService.ReportLogoPath;            
            TemplateCoverPath = settingsService.UseReportTemplate && File.Exists(settingsService.ReportTemplatePath)
                ? settingsService.ReportTemplatePath
                : null;
            OpenReportLocationCommand = new DelegateCommand(OpenReportLocation);
            RemoveRecordCommand = new DelegateCommand<string>(_deleteSelectedRecord);
            SelectRecordsCommand = new DelegateCommand(_selectRecords);
            OpenReportLocationTooltip = "Report not generated yet.";
            RaisePropertyChanged(nameof(OpenReportLocationTooltip));
            SelectedCleanSetFiles = new ObservableCollection<CleanSetFileModel>();
        }

        /// <summary>
        /// Asks Explorer to open the report's folder with the file highlighted; the path is wrapped
        /// in quotes so spaces in it survive. If starting the process throws, the user gets an
        /// error box instead.
        /// </summary>
        private void OpenReportLocation()
        {
            try
            {
                Process.Start("Explorer.exe", "/select,\"" + _reportPath + "\"");
            }
            catch (Exception)
            {
                MessageBoxService.ShowError("I could not open the file location. Please open it manually.");
            }
        }

        /// <summary>
        /// Finds the first entry whose FilePath equals the command parameter (ordinal,
        /// case-sensitive) and removes it in place. The run state is then re-evaluated, so going
        /// from two files to one disables the run.
        /// </summary>
        private void _deleteSelectedRecord(string filePath)
        {

            var index = SelectedCleanSetFiles.ToList().FindIndex(x => x.FilePath == filePath);

            SelectedCleanSetFiles.RemoveAt(index);
            RaisePropertyChanged(nameof(SelectedCleanSetFiles));
            UpdateCanRunBase();
        }
        /// <summary>
        /// The order is warning, save dialog, target checks, network prompt, analysis, then report.
        /// Every exit after SetInProgress(true) sets InProgress back to false and calls
        /// UpdateCanRunBase, so the page does not stay busy.
        /// </summary>
        protected override async void RunStudy()
        {
            // Declining the warning ends the run before any dialog opens.
            var fdaAccepted = await FDAWarningHelper.DisplayWarning();

            if (!fdaAccepted)
            {
                return;
            }

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Enter report name",
                FileName = "Report",
                Filter = "Word Documents (.docx)|*.docx"
            };

            var result = dlg.ShowDialog();
            if (result == true)
            {
                var fileName = dlg.FileName;

                // If CheckFileInUseProcess returns false the run stops; the target is checked
                // before anything is written to it.
                if (!CheckFileInUseProcess(fileName))
                {
                    return;
                }

                // A report path with non-ASCII characters is refused with the single-path message,
                // the same rule applied to the selected input files.
                if (PathValidator.ContainsNonAsciiCharacters(fileName))
                {
                    MessageBoxService.ShowError($"{fileName}{Environment.NewLine}{PathValidator.ContainsNonAsciiCharactersMessageSinglePath}");
                    return;
                }

                // A network target prompts the user before anything runs.
                if (FilePathHelper.IsNetworkPath(dlg.FileName))
                {
                    var title = "Network Drive Warning";
                    string message = $"The location {dlg.FileName} seems to be a network location not on this computer. Running analysis on a network drive is known to create issues due to network speed, access rights etc.";
                    var answer = MessageBoxService.ShowYesNoCancel(message,title,Enums.CustomDialogIcons.Information,new []{"Continue","Select a local folder for me", "Cancel"});
                    // No sends the report to the user's Documents folder under the same file
                    // name. Cancel cancels the run. Any other answer keeps the network path.
                    if (answer == Enums.CustomDialogResults.No)
                        fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), dlg.SafeFileName);
                    if(answer == Enums.CustomDialogResults.Cancel)
                        return;
                }

                // From here on the page is busy, and each exit below has to undo this.
                SetInProgress(true);

                UpdateProgress("Trying to start EEGLAB Comparison...");

                // This must exist before _runPrePostComparisonAsync runs, because that method
                // reads its WorkingFolder as the comparison's working folder.
                _nfReportHelper = new NFReportHelper(fileName, _settingsService, MessageBoxService);

                NordenixPrePostComparisonOutputData outputData;

                try
                {
                    outputData = await _runPrePostComparisonAsync();
                }
                catch (Exception ex)
                {
                    UpdateProgress("Error in Matlab: " + ex.Message);

                    InProgress = false;
                    RaisePropertyChanged(nameof(InProgress));
                    UpdateCanRunBase();

                    // If the comparison got far enough to write Analysis_Log.txt in the working
                    // folder, that log is attached to the diagnostics. Otherwise null is passed
                    // and only the exception is logged.
                    var analysisLogPath = Path.Combine(_nfReportHelper.WorkingFolder, "Analysis_Log.txt");

                    List<string> otherFilesLocations = null; 
                    if (File.Exists(analysisLogPath))
                    {
                        otherFilesLocations = new List<string> { analysisLogPath };
                    }
                
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Exception during EEG Pre-Post Analysis", throwInDebugMode: false, otherFilesLocations, true);
                    
                    return;
                }

                // A null result without an exception is treated as cancellation: only the progress
                // text changes and nothing is logged.
                if (outputData is null)
                {
                    UpdateProgress("Cancelled in MATLAB.");

                    InProgress = false;
                    RaisePropertyChanged(nameof(InProgress));
                    UpdateCanRunBase();

                    return;
                }

                UpdateProgress("Creating report...");

                // The analysis output is combined with the logo and optional cover template that
                // were read in the constructor.
                var reportOptions = new ComparisonReportOptions
                {
                    OutputData = outputData,
                    ReportTitle = "EEG Comparison Report",
                    LogoImagePath = LogoImagePath,
                    TemplateCoverPath = TemplateCoverPath
                };

                try
                {
                    await _nfReportHelper.GenerateComparisonReport(reportOptions);
                }
                catch (Exception ex)
                {
                    UpdateProgress("Error in creating report: " + ex.Message);

                    InProgress = false;
                    RaisePropertyChanged(nameof(InProgress));
                    UpdateCanRunBase();

                    // Unlike analysis failures, report failures attach no extra files to the log.
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Exception during EEG Pre-Post Report", throwInDebugMode: false);

                    return;
                }

                UpdateProgress("Comparison Report Complete.");
                // This uses fileName, not dlg.FileName, so a report redirected to Documents by the
                // network prompt is the one Explorer later selects.
                _reportPath = fileName;

                ReportReady = true;
                RaisePropertyChanged(nameof(ReportReady));

                OpenReportLocationTooltip = "Push to open report location in windows explorer.";
                RaisePropertyChanged(nameof(OpenReportLocationTooltip));

                InProgress = false;
                RaisePropertyChanged(nameof(InProgress));
                UpdateCanRunBase();
            }
        }



        /// <summary>
        /// Builds the comparison and its input inside Task.Factory.StartNew and returns the
        /// RunProcess result, which may be null. The file list is read from SelectedCleanSetFiles
        /// when the task body runs.
        /// </summary>
        private async Task<NordenixPrePostComparisonOutputData> _runPrePostComparisonAsync()
        {
            var result = await Task.Factory.StartNew(() =>
            {
                var nordenixPrePostComparison = new NordenixPrePostComparison(new NFMatlabAnalysisInformationBase()
                {
                    WorkingFolder = _nfReportHelper.WorkingFolder
                }, new MultimediaTimer());

                var inputData = new NordenixPrePostComparisonInputData()
                {
                    CleanSetPaths = SelectedCleanSetFiles.Select(c => c.FilePath).ToList(),
                    AnalysisType = NFStudyAnalysisType.StandardComputation
                };

                // Progress is raised from within the task, so each update is marshalled
                // synchronously onto the UI thread with Dispatcher.Invoke before bound properties
                // change. For example, Percent 40 with message "Filtering" shows "%40 Filtering".
                nordenixPrePostComparison.ProgressEventHandler += (_, args) =>
                {
                    Application.Current.Dispatcher.Invoke(
                        () =>
                        {
                            UpdateProgress("%" + args.Percent + " " + args.Message);
                        });
                };

                return nordenixPrePostComparison.RunProcess(null,inputData);
            });

            return result;
        }


        /// <summary>
        /// Lets the user add several .set files at once. If any chosen path has a non-ASCII
        /// character, all such paths are listed in one error and none of the selection is added.
        /// </summary>
        private void _selectRecords()
        {

            var ofd = new Microsoft.Win32.OpenFileDialog()
            {
                Multiselect = true,
                Title = "Open an Existing Recording",
                DefaultExt = "Clean Set Files",
                Filter = "Nordenix ICA Analysis Clean Set files (*.set)|*.set;",
            };

            if (ofd.ShowDialog() == true)
            {
                var paths = ofd.FileNames;

                List<string> filesPathsWithNonPureASCIIChars = new List<string>();

                foreach (var filePath in paths)
                {
                    if (PathValidator.ContainsNonAsciiCharacters(filePath))
                    {
                        filesPathsWithNonPureASCIIChars.Add(filePath);
                    }
                }

                if (filesPathsWithNonPureASCIIChars.Any())
                {
                    MessageBoxService.ShowError($"{string.Join($",{Environment.NewLine}", filesPathsWithNonPureASCIIChars)}{Environment.NewLine}{PathValidator.ContainsNonAsciiCharactersMessageMultiPath}");
                    return;
                }
                var files = paths.Select(x => new CleanSetFileModel()
                {
                    FilePath = x
                });

                // Existing entries come first, followed by the new ones. The result replaces the
                // collection instead of being added to it, so the PropertyChanged below is what
                // makes bound lists pick up the new instance.
                var models = SelectedCleanSetFiles.ToList().Concat(files.ToList()).Distinct();
                SelectedCleanSetFiles = new ObservableCollection<CleanSetFileModel>(models.ToList());

                RaisePropertyChanged(nameof(SelectedCleanSetFiles));
                UpdateCanRunBase();

            }
        }




    }
    /// <summary>
    /// Group study page. The user picks one folder, the study runs on it with StandardIcaResults,
    /// and its working folder is the NFGroupStudy subfolder of that folder.
    /// </summary>
    public class ERPGroupStudyPageViewModel:StudyViewModelBase
    {
        public string SourceFolder { get; set; }

        public DelegateCommand SelectSourceFolderCommand { get; set; }

        public DelegateCommand OpenOutputLocationCommand { get; set; }

        /// <summary>
        /// Becomes true only after a run returns non-null output.
        /// </summary>
        public bool StudyReady { get; set; }
        public string OpenOutputLocationTooltip { get; set; }

        public ERPGroupStudyPageViewModel()
        {
            this.SelectSourceFolderCommand = new DelegateCommand(this.SelectSourceFolder);
            this.OpenOutputLocationCommand = new DelegateCommand(this.OpenOutputLocation);
        }

        /// <summary>
        /// Selects the NFGroupStudy subfolder in Explorer, the same folder _runGroupStudyAsync uses
        /// as its working folder. A failure is reported in the progress text rather than in a
        /// message box.
        /// </summary>
        private void OpenOutputLocation()
        {
            try
            {
                Process.Start("Explorer.exe", "/select,\"" + Path.Combine(SourceFolder,"NFGroupStudy") + "\"");
            }
            catch (Exception)
            {
                UpdateProgress("I could not open the output location. Please open it manually.");
            }
        }

        /// <summary>
        /// Follows the same sequence as the comparison pages but without a save dialog: warning,
        /// busy state, analysis, then one of three endings (exception, null result treated as
        /// cancellation, success). Each ending clears InProgress and refreshes the run command.
        /// </summary>
        protected override async void RunStudy()
        {
            var isNetworkFolder = FilePathHelper.IsNetworkPath(SourceFolder);
            
            var fdaAccepted = await FDAWarningHelper.DisplayWarning();

            if (!fdaAccepted)
            {
                return;
            }

            SetInProgress(true);

            UpdateProgress("Trying to start EEGLAB Group Study...");

            string outputData = null;

            try
            {
                outputData = await _runGroupStudyAsync();
            }
            catch (Exception ex)
            {
                UpdateProgress("Error in Matlab: " + ex.Message);

                InProgress = false;
                RaisePropertyChanged(nameof(InProgress));
                UpdateCanRunBase();

                // Here the log is looked for directly in SourceFolder, not in the NFGroupStudy
                // working folder.
                var analysisLogPath = Path.Combine(SourceFolder, "Analysis_Log.txt");

                List<string> otherFilesLocations = null; 
                if (File.Exists(analysisLogPath))
                {
                    otherFilesLocations = new List<string> { analysisLogPath };
                }
                
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Exception during EEG Group Study Analysis", throwInDebugMode: false, otherFilesLocations, true);

                return;
            }

            // As in the comparison pages, a null result without an exception is reported as
            // cancellation and not logged.
            if (outputData is null)
            {
                UpdateProgress("Cancelled in MATLAB.");

                InProgress = false;
                RaisePropertyChanged(nameof(InProgress));
                UpdateCanRunBase();

                return;
            }

            UpdateProgress("Group Study Complete.");

            StudyReady = true;
            RaisePropertyChanged(nameof(StudyReady));

            OpenOutputLocationTooltip = "Push to open report location in windows explorer.";
            RaisePropertyChanged(nameof(OpenOutputLocationTooltip));

            InProgress = false;
            RaisePropertyChanged(nameof(InProgress));
            UpdateCanRunBase();
        }
        /// <summary>
        /// Runs RunProcess inside Task.Factory.StartNew with working folder SourceFolder plus
        /// NFGroupStudy, so C:\Data gives C:\Data\NFGroupStudy. Progress goes through the
        /// dispatcher, and the result string is returned unchanged; the caller only distinguishes
        /// null.
        /// </summary>
        private async Task<string> _runGroupStudyAsync()
        {
            var result = await Task.Factory.StartNew(() =>
            {
                var nordenixGroupStudy = new NordenixGroupStudy(new NFMatlabAnalysisInformationBase()
                {
                    WorkingFolder = Path.Combine(SourceFolder, "NFGroupStudy")
                }, new MultimediaTimer());

                var inputData = new NordenixGroupStudyInputData
                {
                    SourceFolder = SourceFolder,
                    AnalysisType = NFStudyAnalysisType.StandardIcaResults
                };
                 

                nordenixGroupStudy.ProgressEventHandler += (_, args) =>
                {
                    Application.Current.Dispatcher.Invoke(
                        () =>
                        {
                            UpdateProgress("%" + args.Percent + " " + args.Message);
                        });
                };

                return nordenixGroupStudy.RunProcess(null,inputData);
            });


            return result;
        }

        /// <summary>
        /// Uses the WinForms folder dialog, which the using declaration disposes when the method
        /// returns. Cancelling leaves SourceFolder unchanged, and a non-ASCII path is rejected with
        /// the single-path message before it is stored.
        /// </summary>
        private void SelectSourceFolder()
        {           

            using System.Windows.Forms.FolderBrowserDialog dialog = new()
            {
                Description = "Select folder containing clean set files"
            };

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var selectedPath = dialog.SelectedPath;

            if (PathValidator.ContainsNonAsciiCharacters(selectedPath))
            {
                MessageBoxService.ShowError($"{selectedPath}{Environment.NewLine}{PathValidator.ContainsNonAsciiCharactersMessageSinglePath}");
                return;
            }

            SourceFolder = selectedPath;
            RaisePropertyChanged(nameof(SourceFolder));

            UpdateCanRunBase();
        }

        /// <summary>
        /// Only requires a non-empty folder path; the folder's contents are not checked here.
        /// </summary>
        protected override bool UpdateCanRun()
        {
            return !SourceFolder.IsNullOrEmpty();
        }
    } 

    /// <summary>
    /// One selected file in the comparison lists; RemoveRecordCommand finds entries by FilePath.
    /// </summary>
    public class CleanSetFileModel
    {
        public string FilePath { get; set; }
    }
    /// <summary>
    /// ERP variant of the pre-post comparison. It runs with StandardIcaResults, shows some errors
    /// through the message box service passed to its constructor, and writes progress through
    /// _updateProgress. It also skips diagnostic logging when the analysis reports incompatible set
    /// files.
    /// </summary>
    public class ERPPrePostComparisonViewModel : StudyViewModelBase
    {
        /// <summary>
        /// Unlike the EEG page, this constructor sets "Not started." as the first progress text.
        /// </summary>
        public ERPPrePostComparisonViewModel(ICommonSettingsService settingsService, IMessageBoxService messageBoxService) : base()
        {
            _settingsService = settingsService;
            _messageBoxService = messageBoxService;

            LogoImagePath = settingsService.ReportLogoPath;
            TemplateCoverPath = (settingsService.UseReportTemplate && File.Exists(settingsService.ReportTemplatePath)) 
                ? settingsService.ReportTemplatePath 
                : null;

            OpenReportLocationCommand = new DelegateCommand(_openReportLocation);
            RemoveRecordCommand = new DelegateCommand<string>(_deleteSelectedRecord);
            SelectRecordsCommand = new DelegateCommand(_selectRecords);
            OpenReportLocationTooltip = "Report not generated yet.";
            RaisePropertyChanged(nameof(OpenReportLocationTooltip));
            SelectedCleanSetFiles = new ObservableCollection<CleanSetFileModel>();

            _updateProgress("Not started.");
        }

        private ObservableCollection<CleanSetFileModel> _selectedCleanSetFiles;
        /// <summary>
        /// The setter calls UpdateCanRunBase on every assignment, so replacing the list in the
        /// constructor or in _selectRecords refreshes the run state at once. Removing an entry in
        /// place bypasses the setter, which is why _deleteSelectedRecord calls UpdateCanRunBase
        /// itself.
        /// </summary>
        public ObservableCollection<CleanSetFileModel> SelectedCleanSetFiles
        {
            get => _selectedCleanSetFiles;
            set { _selectedCleanSetFiles = value; UpdateCanRunBase(); }
        }

        public bool ReportReady { get; set; }
        public DelegateCommand OpenReportLocationCommand { get; set; }
        public DelegateCommand<string> RemoveRecordCommand { get; set; }
        public DelegateCommand SelectRecordsCommand { get; }
        public string LogoImagePath { get; set; }
        public string ReportPath { get; set; }
        public string OpenReportLocationTooltip { get; set; }
        public string TemplateCoverPath { get; set; }












        /// <summary>
        /// Same flow as the EEG page except that the ASCII check comes before the file-in-use check
        /// and there is no network prompt. On success, ReportPath is taken straight from the
        /// dialog.
        /// </summary>
        protected override async void RunStudy()
        {
            var fdaAccepted = await FDAWarningHelper.DisplayWarning();

            if (!fdaAccepted)
            {
                return;
            }
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Enter report name",
                FileName = "ERPComparisonReport",
                Filter = "Word Documents (.docx)|*.docx"
            };

            var result = dlg.ShowDialog();

            if (result == true)
            {
                var fileName = dlg.FileName;
                if (PathValidator.ContainsNonAsciiCharacters(fileName))
                {
                    MessageBoxService.ShowError($"{fileName}{Environment.NewLine}{PathValidator.ContainsNonAsciiCharactersMessageSinglePath}");
                    return;
                }

                if (!CheckFileInUseProcess(dlg.FileName))
                {
                    return;
                }

                SetInProgress(true);

                _updateProgress("Trying to start EEGLAB ERP Comparison...");


                _nfReportHelper = new NFReportHelper(fileName, _settingsService, _messageBoxService);

                NordenixPrePostComparisonOutputData outputData;

                try
                {
                    outputData = await _runPrePostComparisonAsync();
                }
                catch (Exception ex)
                {
                    _updateProgress("Error in Matlab: " + ex.Message);

                    SetInProgress(false);

                    
                    // Messages containing "Incompatible Set Files", in any letter case, end the
                    // run here once the text has been shown in the progress line; no diagnostics
                    // are written for them.
                    if (ex.Message.Contains("Incompatible Set Files", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return;
                    }
                    

                    var analysisLogPath = Path.Combine(_nfReportHelper.WorkingFolder, "Analysis_Log.txt");

                    List<string> otherFilesLocations = null; 
                    if (File.Exists(analysisLogPath))
                    {
                        otherFilesLocations = new List<string> { analysisLogPath };
                    }
                
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Exception during ERP Pre-Post Analysis", throwInDebugMode: false, otherFilesLocations, true);

                    return;
                }

                if (outputData is null)
                {
                    _updateProgress("Cancelled in MATLAB.");

                    SetInProgress(false);

                    return;
                }

                _updateProgress("Creating report...");

                var reportOptions = new ComparisonReportOptions
                {
                    OutputData = outputData,
                    ReportTitle = "ERP Comparison Report",
                    LogoImagePath = LogoImagePath,
                    TemplateCoverPath = TemplateCoverPath
                };

                try
                {
                    await _nfReportHelper.GenerateComparisonReport(reportOptions);
                }
                catch (Exception ex)
                {
                    _updateProgress("Error in creating report: " + ex.Message);

                    SetInProgress(false);

                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Exception during ERP Pre-Post Report", throwInDebugMode: false);

                    return;
                }

                _updateProgress("Comparison Report Complete.");
                // Assigned and announced only after the report exists, so bindings and
                // _openReportLocation never see a path for a failed run.
                ReportPath = dlg.FileName;
                RaisePropertyChanged(nameof(ReportPath));
                ReportReady = true;
                RaisePropertyChanged(nameof(ReportReady));
                SetInProgress(false);
            }
        }

        /// <summary>
        /// Same as the EEG comparison task but with StandardIcaResults, and progress goes through
        /// _updateProgress.
        /// </summary>
        private async Task<NordenixPrePostComparisonOutputData> _runPrePostComparisonAsync()
        {
            var result = await Task.Factory.StartNew(() =>
            {
                var nordenixPrePostComparison = new NordenixPrePostComparison(new NFMatlabAnalysisInformationBase()
                {
                    WorkingFolder = _nfReportHelper.WorkingFolder
                }, new MultimediaTimer());

                var inputData = new NordenixPrePostComparisonInputData()
                {
                    CleanSetPaths = SelectedCleanSetFiles.Select(x => x.FilePath).ToList(),
                    AnalysisType = NFStudyAnalysisType.StandardIcaResults
                };

                nordenixPrePostComparison.ProgressEventHandler += (_, args) =>
                {
                    Application.Current.Dispatcher.Invoke(
                        () =>
                        {
                            _updateProgress("%" + args.Percent + " " + args.Message);
                        });
                };

                return nordenixPrePostComparison.RunProcess(null,inputData);
            });

            return result;
        }




        /// <summary>
        /// Selects the report in Explorer; a failure is shown through the message box service
        /// passed to the constructor.
        /// </summary>
        private void _openReportLocation()
        {

            try
            {
                Process.Start("Explorer.exe", "/select,\"" + ReportPath + "\"");
            }
            catch (Exception)
            {
                _messageBoxService.ShowError("I could not open the file location. Please open it manually.");
            }

        }
        /// <summary>
        /// Select yields one element per entry, so Count() is simply the number of entries and this
        /// reduces to "not null and at least two entries". For example, one file gives 1 &lt; 2,
        /// which is false; three files give true.
        /// </summary>
        protected override bool UpdateCanRun() => !(SelectedCleanSetFiles == null || SelectedCleanSetFiles.Select(s => s.FilePath.IsNullOrEmpty()).Count() < 2);

        /// <summary>
        /// Sets ProgressMessage and raises its notification directly without any thread
        /// marshalling, so calls from the analysis task are wrapped in Dispatcher.Invoke.
        /// </summary>
        private void _updateProgress(string message)
        {
            ProgressMessage = message;
            RaisePropertyChanged(nameof(ProgressMessage));
        }

        /// <summary>
        /// Removes the first entry with an exactly matching FilePath, in place, then refreshes the
        /// run state because the property setter is not involved.
        /// </summary>
        private void _deleteSelectedRecord(string filePath)
        {

            var index = SelectedCleanSetFiles.ToList().FindIndex(x => x.FilePath == filePath);

            SelectedCleanSetFiles.RemoveAt(index);
            RaisePropertyChanged(nameof(SelectedCleanSetFiles));
            UpdateCanRunBase();
        }

        /// <summary>
        /// Same selection rules as the EEG page: any non-ASCII path rejects the whole selection.
        /// Assigning the merged list goes through the property setter, which already refreshes the
        /// run state.
        /// </summary>
        private void _selectRecords()
        {
            var ofd = new Microsoft.Win32.OpenFileDialog()
            {
                Multiselect = true,
                Title = "Open an Existing Recording",
                DefaultExt = "Clean Set Files",
                Filter = "Nordenix ICA Analysis Clean Set files (*.set)|*.set;",
            };

            if (ofd.ShowDialog() == true)
            {
                var paths = ofd.FileNames;

                List<string> filesPathsWithNonPureASCIIChars = new List<string>();

                foreach (var filePath in paths)
                {
                    if (PathValidator.ContainsNonAsciiCharacters(filePath))
                    {
                        filesPathsWithNonPureASCIIChars.Add(filePath);
                    }
                }

                if (filesPathsWithNonPureASCIIChars.Any())
                {
                    MessageBoxService.ShowError($"{string.Join($",{Environment.NewLine}", filesPathsWithNonPureASCIIChars)}{Environment.NewLine}{PathValidator.ContainsNonAsciiCharactersMessageMultiPath}");
                    return;
                }
                var files = paths.Select(x => new CleanSetFileModel()
                {
                    FilePath = x
                });

                var models = SelectedCleanSetFiles.ToList().Concat(files.ToList()).Distinct();
                SelectedCleanSetFiles = new ObservableCollection<CleanSetFileModel>(models.ToList());

                RaisePropertyChanged(nameof(SelectedCleanSetFiles));
                UpdateCanRunBase();

            }
        }



        /// <summary>
        /// Created anew in each RunStudy call from the chosen report path;
        /// _runPrePostComparisonAsync reads its WorkingFolder.
        /// </summary>
        private NFReportHelper _nfReportHelper;
        private readonly ICommonSettingsService _settingsService;
        private readonly IMessageBoxService _messageBoxService;
    }

    /// <summary>
    /// Display state for one recording: name, colour string, tooltip, clean-data flag and channel
    /// view types. IsValid starts as true, so a recording counts as valid until something sets it
    /// to false. ChannelViewTypes stays null until it is assigned.
    /// </summary>
    public class RecordingStateModel
    {
        public RecordingStateModel()
        {
            IsValid = true;
        }
        public string FileName { get; set; }
        public string BackgroundColor { get; set; }
        public bool IsExistCleanData { get; set; }
        public string Tooltip { get; set; }
        public bool IsValid { get; set; }
        public List<ChannelViewType> ChannelViewTypes { get; set; }
    }
}
