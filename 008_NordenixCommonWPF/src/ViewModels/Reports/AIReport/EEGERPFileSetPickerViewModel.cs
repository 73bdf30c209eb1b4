/*
 * Lets the user pick an eyes-closed and an eyes-open recording (.nfx) and an ERP session file
 * (.erp), checks each one, and exposes the results to the view and to callers. Each picker clears
 * its own messages, shows a file dialog, runs its checks and stores path, age, gender and
 * recording date on success, or an error message through _resetNFXProps on failure. Diagnoses from
 * the EC and EO files are kept per slot in _fileDiagnoses and merged into Diagnoses on every
 * change. ERP files are opened through an ERPDataController that works in a temporary folder
 * created by the constructor and deleted by Dispose. FileSelectionEvent tells listeners to re-read
 * the validity and summary methods after a pick attempt.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.Validators;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Services.DSP;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Common.WPF.Controllers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.AIReportComparison;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.ViewModels.Base;
using MelroTor.Scenarios.Document;
using Nordenix.CoreUtils;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReport
{
    public class EEGERPFileSetPickerViewModel : NordenixViewModelBase
    {
        /// <summary>
        /// Raised after each EC/EO pick attempt, including a cancelled dialog or a failure. For ERP
        /// it is raised after the file is processed, but not when the dialog is cancelled.
        /// </summary>
        public event EventHandler? FileSelectionEvent;

        private readonly MontageOptions _aiMontageOptions;
        private readonly ICommonSettingsService _settingsService;
        /// <summary>
        /// Diagnoses per source file, keyed "EC" or "EO"; a slot is removed when its file is
        /// rejected.
        /// </summary>
        private readonly Dictionary<string, List<PatientDiagnosisType>> _fileDiagnoses = [];
        
        public DelegateCommand SelectEcFileCommand { get; }
        public DelegateCommand SelectEoFileCommand { get; }
        public DelegateCommand SelectErpFileCommand { get; }
        public DelegateCommand SelectFileInfoCommand { get; }
        
        public List<ErpTaskConfiguration> ErpTaskConfigurations { get; }
        /// <summary>
        /// Total time length in seconds of the accepted EC file; no EO counterpart is stored.
        /// </summary>
        public int EcTotalLength { get; private set; }

        public string? EcFilePath
        {
            get => _ecFilePath;
            set
            {
                _ecFilePath = value;
                RaisePropertyChanged(nameof(EcFilePath));
            }
        }

        /// <summary>
        /// Computed on each read and not raised as a property change, so listeners re-read it after
        /// FileSelectionEvent. True only when a path is set and no error is pending.
        /// </summary>
        public bool IsEcFileValid
        {
            get => !string.IsNullOrEmpty(EcFilePath) && string.IsNullOrEmpty(EcFileErrorMessage);
        }

        public string? EoFilePath
        {
            get => _eoFilePath;
            set
            {
                _eoFilePath = value;
                RaisePropertyChanged(nameof(EoFilePath));
            }
        }

        public bool IsEoFileValid
        {
            get => !string.IsNullOrEmpty(EoFilePath) && string.IsNullOrEmpty(EoFileErrorMessage);
        }

        public string? ErpFilePath
        {
            get => _erpFilePath;
            set
            {
                _erpFilePath = value;
                RaisePropertyChanged(nameof(ErpFilePath));
            }
        }

        public bool IsErpFileValid
        {
            get => !string.IsNullOrEmpty(ErpFilePath) && string.IsNullOrEmpty(ErpFileErrorMessage);
        }

        public string? EcFileErrorMessage
        {
            get => _ecFileErrorMessage;
            set
            {
                _ecFileErrorMessage = value;
                RaisePropertyChanged(nameof(EcFileErrorMessage));
            }
        }

        public string? EoFileErrorMessage
        {
            get => _eoFileErrorMessage;
            set
            {
                _eoFileErrorMessage = value;
                RaisePropertyChanged(nameof(EoFileErrorMessage));
            }
        }

        public string? ErpFileErrorMessage
        {
            get => _erpFileErrorMessage;
            set
            {
                _erpFileErrorMessage = value;
                RaisePropertyChanged(nameof(ErpFileErrorMessage));
            }
        }

        public string? EoFileWarningMessage
        {
            get => _eoFileWarningMessage;
            set
            {
                _eoFileWarningMessage = value;
                RaisePropertyChanged(nameof(EoFileWarningMessage));
            }
        }

        public string? EcFileWarningMessage
        {
            get => _ecFileWarningMessage;
            set
            {
                _ecFileWarningMessage = value;
                RaisePropertyChanged(nameof(EcFileWarningMessage));
            }
        }

        public int? EoFileAge { get; private set; }
        public int? EcFileAge { get; private set; }
        public int? ErpFileAge { get; private set; }
        public string? EcFileGender { get; private set; }
        public string? EoFileGender { get; private set; }

        private string? _tempFolder;
        private ERPDataController _erpDataController;
        private string? _ecFilePath;
        private string? _eoFilePath;
        private string? _erpFilePath;
        private string? _ecFileErrorMessage;
        private string? _eoFileErrorMessage;
        private string? _erpFileErrorMessage;
        private string? _eoFileWarningMessage;
        private string? _ecFileWarningMessage;
        private ObservableCollection<PatientDiagnosisType> _diagnoses;

        public ObservableCollection<PatientDiagnosisType> Diagnoses
        {
            get => _diagnoses;
            set
            {
                _diagnoses = value;
                RaisePropertyChanged(nameof(Diagnoses));
            }
        }

        public DateTime? EoRecordingDate { get; private set; }
        public DateTime? EcRecordingDate { get; private set; }

        public EEGERPFileSetPickerViewModel(MontageOptions montageOptions)
        {
            // Resolved through the Prism container; it supplies the minimum clean-data length used
            // for the Z-Score warning.
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            
            SelectEcFileCommand = new DelegateCommand(_selectECFiles);
            SelectEoFileCommand = new DelegateCommand(_selectEOFiles);
            SelectErpFileCommand = new DelegateCommand(_selectERPFiles);
            SelectFileInfoCommand = new DelegateCommand(() => HelpFileHelper.OpenNFAIProfilerHelpAnchor("#select-file"));
            Diagnoses = [];

            _aiMontageOptions = montageOptions;

            // A new, uniquely named temporary directory is made per view model, so separate
            // instances do not share the controller's working files.
            _tempFolder = Directory.CreateTempSubdirectory().FullName;
            _erpDataController = new ERPDataController(_tempFolder);
            ErpTaskConfigurations = [];
        }

        private void _selectECFiles() => _selectNFXFile(EvaluatedCondition.EyesClosed);

        private void _selectEOFiles() => _selectNFXFile(EvaluatedCondition.EyesOpen);

        /// <summary>
        /// Shared by both NFX pickers; isEC decides which set of properties is written. The checks
        /// run in order: non-ASCII path, condition type, patient info present, recording not before
        /// birth. The first failure stops the pick through _resetNFXProps.
        /// </summary>
        private void _selectNFXFile(EvaluatedCondition expectedCondition)
        {
            try
            {
                bool isEC = expectedCondition == EvaluatedCondition.EyesClosed;

                if (isEC)
                {
                    // Old messages are cleared before the dialog opens, so cancelling leaves the
                    // previous path but no old error or warning.
                    EcFileErrorMessage = string.Empty;
                    EcFileWarningMessage = string.Empty;
                }
                else
                {
                    EoFileErrorMessage = string.Empty;
                    EoFileWarningMessage = string.Empty;
                }

                var openFileDialog = new OpenFileDialog
                {
                    Multiselect = false,
                    Title = $"Select {expectedCondition.GetDescription()} File",
                    DefaultExt = "Nordenix EEG File Format",
                    Filter = "Nordenix EEG File Format (*.nfx)|*.nfx",
                };

                // ShowDialog returns bool?; only an explicit true continues. The finally block
                // still raises FileSelectionEvent on cancel.
                if (openFileDialog.ShowDialog() != true)
                    return;

                string filePath = openFileDialog.FileName;

                if (PathValidator.ContainsNonAsciiCharacters(filePath))
                {
                    var message = PathValidator.ContainsNonAsciiCharactersMessageSinglePath;
                    _resetNFXProps(isEC, message);
                    return;
                }

                var docAdapter = new NFXDocumentAdapter(new ADSPService());
                docAdapter.FromNFXDocumentFilePath(filePath);
                var recordingInfo = docAdapter.GetRecordingInformation();

                // A file recorded under the other condition (for example EO in the EC slot) is
                // rejected before any of its patient data is read.
                if (recordingInfo.ConditionType != expectedCondition)
                {
                    var message = $"Selected Recording is not {expectedCondition.GetDescription()} recording.";
                    _resetNFXProps(isEC, message);
                    return;
                }

                var patientInfo = docAdapter.GetPatientInformation();
                if (patientInfo is null)
                {
                    var message = "The recording has no patient information.";
                    _resetNFXProps(isEC, message);
                    return;
                }

                // This runs after the null check so that patientInfo can be dereferenced.
                if (recordingInfo.RecordingTime < patientInfo.DateOfBirth)
                {
                    var message = "Recording date is earlier than DOB.";
                    _resetNFXProps(isEC, message);
                    return;
                }

                if (isEC)
                {
                    EcFileAge = docAdapter.PatientAgeAtRecording;
                    EcFileGender = patientInfo.Gender;
                    EcRecordingDate = recordingInfo.RecordingTime;
                }
                else
                {
                    EoFileAge = docAdapter.PatientAgeAtRecording;
                    EoFileGender = patientInfo.Gender;
                    EoRecordingDate = recordingInfo.RecordingTime;
                }
                
                var totalTimeLength = docAdapter.GetTotalTimeLength(); // seconds
                // The clean length is a sample count divided by the sampling rate, giving seconds.
                // For example, 30720 clean samples at 256 Hz give 120 s.
                var cleanTimeLength = docAdapter.GetCleanDataLength(_aiMontageOptions) / docAdapter.SamplingRate; // seconds

                // With a minimum setting of 180 s, that 120 s file is still accepted but gets the
                // warning "(120.0 s)". The F1 format keeps one decimal.
                var zScoreCleanMarkerSelectionMessage = cleanTimeLength >= _settingsService.AIReportMinCleanDataSec
                    ? string.Empty
                    : $"Warning: Clean marker selection length for Z-Scores is not enough ({cleanTimeLength:F1} s). Whole data will be used for Z-Scores.";
                
                
                // The path is set only here, after every check has passed. If an exception is
                // thrown earlier, the slot keeps its previous path, even though age, gender and
                // date may already have been updated.
                if (isEC)
                {
                    EcFileWarningMessage = zScoreCleanMarkerSelectionMessage;
                    EcFilePath = filePath;
                    EcTotalLength = totalTimeLength;
                }
                else
                {
                    EoFileWarningMessage = zScoreCleanMarkerSelectionMessage;
                    EoFilePath = filePath;
                }
                
                // Persist diagnoses from selected file
                _fileDiagnoses[isEC ? "EC" : "EO"] = recordingInfo.DiagnosisList ?? [];
                _rebuildDiagnoses();
            }
            catch (Exception ex)
            {
                // An exception from opening or reading the document is shown as a message box
                // instead of being set as the slot's error message.
                var title = expectedCondition == EvaluatedCondition.EyesClosed
                    ? "Eyes Closed File Error"
                    : "Eyes Open File Error";
                    
                MessageBoxService.ShowError(ex.Message, title);   
            }
            finally
            {
                FileSelectionEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rejects the file for one slot. It sets the message as that slot's error, blanks the path
        /// so Is*FileValid becomes false, clears age and gender, and drops the slot's diagnoses.
        /// The recording date is not cleared here.
        /// </summary>
        private void _resetNFXProps(bool isEC, string? message)
        {
            if (isEC)
            {
                EcFileErrorMessage = message;
                EcFilePath = string.Empty;
                EcTotalLength = 0;
                EcFileAge = null;
                EcFileGender = string.Empty;
                _fileDiagnoses.Remove("EC");
            }
            else
            {
                EoFileErrorMessage = message;
                EoFilePath = string.Empty;
                EoFileAge = null;
                EoFileGender = string.Empty;
                _fileDiagnoses.Remove("EO");
            }

            _rebuildDiagnoses();
        }

        private void _selectERPFiles()
        {
            // Adds a task only when its extracted file exists on disk and the session has a
            // summary for it, so a session may yield zero to three configurations.
            void AddErpTask(string filePath, ERPTaskType taskType, TaskSummary? taskSummary)
            {
                if (!File.Exists(filePath) || taskSummary is null)
                {
                    return;
                }

                ErpTaskConfigurations.Add(new ErpTaskConfiguration(taskType, taskSummary.GetTaskScheme(), taskSummary.RecordedOn));
            }
            
            ErpFileErrorMessage = string.Empty;
            
            var openFileDialog = new OpenFileDialog
            {
                Multiselect = false,
                Title = "Select ERP File",
                DefaultExt = "Nordenix ERP File Format",
                Filter = "Nordenix ERP File Format (*.erp)|*.erp",
            };

            if (openFileDialog.ShowDialog() != true)
                return;

            string erpFilePath = openFileDialog.FileName;
            
            // A non-ASCII path is not opened; the empty path skips loading below, so ErpFileAge is
            // cleared and listeners are still notified.
            if (PathValidator.ContainsNonAsciiCharacters(erpFilePath))
            {
                ErpFileErrorMessage = PathValidator.ContainsNonAsciiCharactersMessageSinglePath;
                erpFilePath = string.Empty;
            }

            ErpFilePath = erpFilePath;
            
            SessionData? sessionData = null;
            
            if (!string.IsNullOrEmpty(erpFilePath))
            {
                sessionData = _erpDataController.OpenERPData(_erpFilePath!);
            }

            // If the file is not opened, ErpTaskConfigurations is not cleared and keeps the
            // entries from the last session that did open.
            if (sessionData is null)
            {
                ErpFileAge = null;
                FileSelectionEvent?.Invoke(this, EventArgs.Empty);
                return;
            }

            // The task list is rebuilt in a fixed order: audio, then visual, then mixed.
            ErpTaskConfigurations.Clear();

            AddErpTask(_erpDataController.AudioTaskFilePath, ERPTaskType.Audio, sessionData.AudioTaskSummary);
            AddErpTask(_erpDataController.VisualTaskFilePath, ERPTaskType.Visual, sessionData.VisualTaskSummary);
            AddErpTask(_erpDataController.MixedTaskFilePath, ERPTaskType.Mixed, sessionData.MixedTaskSummary);

            // Without a date of birth, ErpFileAge is cleared.
            if (sessionData.PatientInformation?.DateOfBirth != null)
            {
                ErpFileAge = sessionData.PatientAgeAtRecording;
            }
            else
            {
                ErpFileAge = null;
            }

            FileSelectionEvent?.Invoke(this, EventArgs.Empty);
        }

        private void _rebuildDiagnoses()
        {
            // Merges both slots and removes duplicates. For example, EC [A, B] and EO [B, C] give
            // three entries. A new collection is assigned, so bindings receive a property change
            // rather than item changes.
            Diagnoses = new ObservableCollection<PatientDiagnosisType>(_fileDiagnoses.Values.SelectMany(x => x).Distinct());
        }

        /// <summary>
        /// The AI summary needs all three files valid and the ERP tasks to form a visual oddball
        /// set.
        /// </summary>
        public bool IsEnableAISummary() => IsEcFileValid && IsEoFileValid && IsErpFileValid && IsVisualOddballERPSelected();
        
        public bool AnyEOorECorERPSelected() => IsEcFileValid || IsEoFileValid || IsErpFileValid;
        
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as EC valid, or EO valid, or (ERP
        /// valid and visual oddball).
        /// </summary>
        public bool AnyEOorECorVisualOddballERPSelected() => IsEcFileValid || IsEoFileValid || IsErpFileValid && IsVisualOddballERPSelected();

        public bool IsVisualOddballERPSelected() => ErpTaskConfigurations.IsVisualOddball();

        /// <summary>
        /// The EO age takes priority, then EC, then ERP; the result is null only when none is
        /// known.
        /// </summary>
        public int? GetPatientAge() => EoFileAge ?? EcFileAge ?? ErpFileAge ?? null;
        
        /// <summary>
        /// The ERP file is never used for gender. An empty string means neither NFX file supplied
        /// one.
        /// </summary>
        public string GetPatientGender() => !string.IsNullOrEmpty(EoFileGender) 
                                            ? EoFileGender 
                                            : !string.IsNullOrEmpty(EcFileGender) 
                                                ? EcFileGender 
                                                : string.Empty;

        /// <summary>
        /// Clears paths, messages and diagnoses, which makes every Is*FileValid false. Ages,
        /// genders, dates and ERP task configurations are left as they were.
        /// </summary>
        public void Reset()
        {
            EcFilePath = string.Empty;
            EcTotalLength = 0;
            EcFileWarningMessage = string.Empty;
            EcFileErrorMessage = string.Empty;
            EoFilePath = string.Empty;
            EoFileWarningMessage = string.Empty;
            EoFileErrorMessage = string.Empty;
            ErpFilePath = string.Empty;
            ErpFileErrorMessage = string.Empty;
            _fileDiagnoses.Clear();
            Diagnoses.Clear();
        }

        /// <summary>
        /// The temporary folder is deleted recursively with everything the controller wrote. A
        /// failure to delete leaves it on disk and does not make Dispose throw.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            try
            {
                if (Directory.Exists(_tempFolder))
                {
                    Directory.Delete(_tempFolder!, true);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
