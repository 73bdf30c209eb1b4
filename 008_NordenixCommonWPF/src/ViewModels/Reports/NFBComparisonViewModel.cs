/*
 * Manages a list of neurofeedback recordings and compares one protocol measure across them, for
 * chart rows and axis limits. Added files are checked in the background against the first accepted
 * patient, recording device and channel list. Compare first extracts each file into baseline and
 * session files in a per-instance temp folder, loads them as one set of sessions, and asks the
 * feedback document service for the comparison. Two flags, RequiresExtractFiles and
 * RequiresComparison, record which of these steps must run again. Reordering, adding or removing
 * files sets both flags, and selecting a new measure sets RequiresComparison.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.Models.NFBComparison;
using Nordenix.Common.WPF.ViewModels.Base;
using Zalbezo.Common.WPF.Controls.Popups;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.WPF.Interfaces;
using Syncfusion.Data.Extensions;
using Prism.Commands;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.Scenarios.Interfaces;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.Common.WPF.ViewModels.Reports
{
    /// <summary>
    /// Owns a temp working folder, which is created in the constructor and whose shared parent is
    /// emptied in Dispose.
    /// </summary>
    public class NFBComparisonViewModel : NordenixViewModelBase
    {
        #region FIELDS

        private readonly IFeedbackDocumentServiceBase _feedbackDocumentService;
        private readonly INFBProtocolService _nfbProtocolService;
        private readonly string _workingFolder;
        /// <summary>
        /// Raw-view channel names of the first accepted file; every later file must match this
        /// list, ignoring case.
        /// </summary>
        private List<string>? _channelNames;
        /// <summary>
        /// Set while files are being extracted, so that measure changes made then do not mark the
        /// comparison as stale.
        /// </summary>
        private bool _isLoadingFiles;

        /// <summary>
        /// The last comparison matrix from the service, kept so that a session type switch can
        /// rebuild rows without calling the service again.
        /// </summary>
        private NFBComparisonResult? _latestResult;
        /// <summary>
        /// True when the rows shown no longer match the current files or selection; setting it to
        /// true also clears the rows.
        /// </summary>
        private bool _requiresComparison;
        /// <summary>
        /// True when the extracted session files in the working folder no longer match
        /// FeedbackFiles, by content or by order.
        /// </summary>
        private bool _requiresExtractFiles;
        /// <summary>
        /// The help page path is resolved against the application base directory, in this folder.
        /// </summary>
        private string _feedbackHelpFileFolder => "NFNeurofeedbackHelpFiles";
        private string _feedbackHelpFilePath => "NFBPrePostComparison.html";
        #endregion

        #region COMMANDS

        public DelegateCommand<NFBFileModel>? RemoveFeedbackCommand { get; set; }
        public DelegateCommand<NFBFileModel>? SetProtocolCommand { get; set; }
        public DelegateCommand? AddFeedbacksCommand { get; set; }
        public DelegateCommand? CompareCommand { get; set; }
        public DelegateCommand? RemoveAllFeedbacksCommand { get; set; }
        public DelegateCommand? ChooseProtocolCommand { get; set; }
        public DelegateCommand? ChoosePreconfiguredProtocolCommand { get; set; }
        /// <summary>
        /// Move commands get CanMoveUp and CanMoveDown as their can-execute checks, so the first
        /// item cannot move up and the last cannot move down.
        /// </summary>
        public DelegateCommand<NFBFileModel>? MoveUpCommand { get; }
        public DelegateCommand<NFBFileModel>? MoveDownCommand { get; }
        public DelegateCommand? NFBPrePostComparisonHelpCommand { get; }

        /// <summary>
        /// Toggles the file list between ascending and descending order by file name.
        /// </summary>
        public DelegateCommand? PreviewMouseLeftButtonDownCommand { get; }

        #endregion

        #region PROPERTIES
        /// <summary>
        /// List order matters: the position of a file sets its extracted file names, its row in the
        /// comparison matrix and its displayed number No.
        /// </summary>
        public ObservableCollection<NFBFileModel> FeedbackFiles { get; set; }

        /// <summary>
        /// One row per file, built from _latestResult in the same order as FeedbackFiles.
        /// </summary>
        public ObservableCollection<NFBFileComparisonModel> FeedbackComparisonModels { get; set; }

        public string SelectedProtocolSummary
        {
            get
            {
                if (SelectedProtocol == null)
                {
                    return "No Protocol Selected";
                }

                return SelectedProtocol.GetSummary();
            }
        }

        /// <summary>
        /// Reference patient taken from the first accepted batch; it is only filled while still
        /// null, so later batches are checked against it.
        /// </summary>
        public PatientInformation? PatientInformation { get; private set; }

        public RecordingInformation? RecordingInformation { get; private set; }

        public string PatientSummary
        {
            get => _getPatientSummary();
        }

        /// <summary>
        /// Negation of RequiresComparison for bindings; the RequiresComparison setter raises change
        /// notifications for both.
        /// </summary>
        public bool DoesNotRequireComparison => !RequiresComparison;

        public bool RequiresComparison
        {
            get => _requiresComparison;
            // Rows are cleared on the UI thread through the dispatcher, because this setter is
            // also reached from code that runs off it.
            set
            {
                _requiresComparison = value;
                if (value)
                {
                    Application.Current.Dispatcher.Invoke(() => FeedbackComparisonModels.Clear());
                }

                RaisePropertyChanged(nameof(RequiresComparison));
                RaisePropertyChanged(nameof(DoesNotRequireComparison));
            }
        }
        public bool RequiresExtractFiles
        {
            get => _requiresExtractFiles;
            set
            {
                _requiresExtractFiles = value;
                RaisePropertyChanged(nameof(RequiresExtractFiles));
            }
        }

        public NFBProtocol? SelectedProtocol
        {
            get => _selectedProtocol;
            // Selecting a protocol also selects its first feedback, which then selects that
            // feedback's first measure. A null protocol clears only the protocol and leaves the
            // older feedback and measure selection in place.
            set
            {
                if (_selectedProtocol != value)
                {
                    _selectedProtocol = value;
                    RaisePropertyChanged(nameof(SelectedProtocol));
                    RaisePropertyChanged(nameof(SelectedProtocolSummary));

                    if (value == null)
                    {
                        return;
                    }

                    SelectedFeedback = value.Feedbacks?.FirstOrDefault();
                }
            }
        }

        private NFBProtocol? _selectedProtocol;

        public FeedbackPackage? SelectedFeedback
        {
            get => _selectedFeedback;
            // Only a change to a non-null value moves on to picking the first measure of the new
            // feedback.
            set
            {
                if (_selectedFeedback != value)
                {
                    _selectedFeedback = value;
                    RaisePropertyChanged(nameof(SelectedFeedback));

                    if (value == null)
                    {
                        return;
                    }

                    SelectedMeasure = value.Measures?.FirstOrDefault();
                }
            }
        }

        private FeedbackPackage? _selectedFeedback;

        public MeasureBase? SelectedMeasure
        {
            get => _selectedMeasure;
            // There is no equality check, so setting the same measure again still raises the
            // change event and, outside file loading, marks the comparison as stale.
            set
            {
                _selectedMeasure = value;
                RaisePropertyChanged(nameof(SelectedMeasure));
                if (!_isLoadingFiles && value != null)
                {
                    RequiresComparison = true;
                }
            }
        }
        private MeasureBase? _selectedMeasure;

        /// <summary>
        /// Axis maximum, minimum and tick interval are computed at the end of
        /// _compareMeasureAcrossSessions, rounded to two decimals.
        /// </summary>
        public double FeedbackMeasureDataMaximum
        {
            get => _feedbackMeasureDataMaximum;
            set
            {
                _feedbackMeasureDataMaximum = value;
                RaisePropertyChanged(nameof(FeedbackMeasureDataMaximum));
            }
        }
        private double _feedbackMeasureDataMaximum;

        public double FeedbackMeasureDataMinimum
        {
            get => _feedbackMeasureDataMinimum;
            set
            {
                _feedbackMeasureDataMinimum = value;
                RaisePropertyChanged(nameof(FeedbackMeasureDataMinimum));
            }
        }
        private double _feedbackMeasureDataMinimum;

        public double FeedbackMeasureDataInterval
        {
            get => _feedbackMeasureDataInterval;
            set
            {
                _feedbackMeasureDataInterval = value;
                RaisePropertyChanged(nameof(FeedbackMeasureDataInterval));
            }
        }
        private double _feedbackMeasureDataInterval;

        /// <summary>
        /// Filled from every value of FeedbackEEGSessionType, in declaration order.
        /// </summary>
        public ObservableCollection<FeedbackEEGSessionType> EEGSessionTypes { get; set; }

        public FeedbackEEGSessionType SelectedEEGSessionType
        {
            get => _selectedEEGSessionType;
            set
            {
                if (_selectedEEGSessionType != value)
                {
                    _selectedEEGSessionType = value;
                    RaisePropertyChanged(nameof(SelectedEEGSessionType));
                    // Switching between baseline and session values reuses _latestResult and only
                    // rebuilds the chart rows. The service is not called again, and nothing is
                    // rebuilt while the result is out of date.
                    if (!RequiresComparison)
                    {
                        _compareMeasureAcrossSessions(false);
                    }
                }
            }
        }
        private FeedbackEEGSessionType _selectedEEGSessionType;


        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Both services are shared by all handlers. The document service is used to open files one
        /// at a time, to extract them and to compare them, so its state changes from one call to
        /// the next.
        /// </summary>
        public NFBComparisonViewModel(IFeedbackDocumentServiceBase feedbackDocumentService, INFBProtocolService nfbProtocolService)
        {
            _feedbackDocumentService = feedbackDocumentService;
            _nfbProtocolService = nfbProtocolService;
            // Each instance gets its own folder, stamped to the second, under a shared Nordenix
            // temp folder.
            _workingFolder = Path.Combine(Path.GetTempPath(), "Nordenix", $"NFBComparison_{DateTime.Now:yyyy_MM_dd_HH_mm_ss}");
            Directory.CreateDirectory(_workingFolder);
            // Async handlers are wrapped in async lambdas, so the commands themselves return at
            // once and the handlers go on in the background.
            RemoveFeedbackCommand = new DelegateCommand<NFBFileModel>(async (model) => await _removeFeedbackCommandHandler(model));
            SetProtocolCommand = new DelegateCommand<NFBFileModel>(_setProtocolCommandHandler);
            AddFeedbacksCommand = new DelegateCommand(async () => await _addFeedbackCommandHandler());
            CompareCommand = new DelegateCommand(async () => await _compareCommandhandler());
            RemoveAllFeedbacksCommand = new DelegateCommand(async () => await _resetFeedbackCommandHandler());
            ChooseProtocolCommand = new DelegateCommand(_chooseProtocolCommandHandler);
            ChoosePreconfiguredProtocolCommand = new DelegateCommand(_choosePreconfiguredProtocolCommand);
            MoveUpCommand = new DelegateCommand<NFBFileModel>(_moveUp, CanMoveUp);
            MoveDownCommand = new DelegateCommand<NFBFileModel>(_moveDown, CanMoveDown);
            NFBPrePostComparisonHelpCommand = new DelegateCommand(_openHtmlSection);
            PreviewMouseLeftButtonDownCommand = new DelegateCommand(_previewMouseLeftButtonDownCommandHandler);
            FeedbackFiles = new ObservableCollection<NFBFileModel>();
            FeedbackComparisonModels = new ObservableCollection<NFBFileComparisonModel>();

            // FeedbackFiles already exists here, so if the session type setter triggers a row
            // rebuild, that rebuild returns early on the empty list.
            EEGSessionTypes =  Enum.GetValues(typeof(FeedbackEEGSessionType)).Cast<FeedbackEEGSessionType>().ToObservableCollection();
            SelectedEEGSessionType = EEGSessionTypes.First();
        }
        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// With fewer than two files there is nothing to sort. Any reorder goes through _reIndex,
        /// which marks the extracted files as stale.
        /// </summary>
        private void _previewMouseLeftButtonDownCommandHandler()
        {
            if (FeedbackFiles == null || FeedbackFiles.Count < 2)
            {
                return;
            }

            var currentNames = FeedbackFiles.Select(p => p.FileName).ToList();

            var ascending = currentNames.OrderBy(n => n, StringComparer.OrdinalIgnoreCase);

            List<NFBFileModel> reordered;
            // Example: names "b.nfx", "A.nfx" are not ascending, so the list becomes A, b. A
            // second click finds them ascending and makes it b, A.
            if (currentNames.SequenceEqual(ascending))
            {
                // Already sorted ascending -> switch to descending
                reordered = FeedbackFiles.OrderByDescending(p => p.FileName, StringComparer.OrdinalIgnoreCase).ToList();
            }
            else
            {
                // Sort ascending
                reordered = FeedbackFiles.OrderBy(p => p.FileName, StringComparer.OrdinalIgnoreCase).ToList();
            }

            FeedbackFiles.Clear();
            foreach (var item in reordered)
            {
                FeedbackFiles.Add(item);
            }

            _reIndex();
        }

        /// <summary>
        /// Reads patient data from the file models, not from the PatientInformation property, so
        /// the summary follows the files currently in the list.
        /// </summary>
        private string _getPatientSummary()
        {
            if (FeedbackFiles == null || FeedbackFiles.Count == 0)
            {
                return "No Patient Information";
            }

            var firstPatient = FeedbackFiles.FirstOrDefault()?.PatientInformation;
            if (firstPatient == null)
            {
                return "Incomplete Patient Information";
            }

            // A file with no patient data, or a different first name, last name (both ignoring
            // case) or date of birth, counts as a different patient.
            var hasMultiplePatients = FeedbackFiles.Any(f =>
                f.PatientInformation == null ||
                !string.Equals(f.PatientInformation.FirstName, firstPatient.FirstName, StringComparison.InvariantCultureIgnoreCase) ||
                !string.Equals(f.PatientInformation.LastName, firstPatient.LastName, StringComparison.InvariantCultureIgnoreCase) ||
                f.PatientInformation.DateOfBirth != firstPatient.DateOfBirth);

            if (hasMultiplePatients)
            {
                return "Different Patients Detected";
            }

            return $"{firstPatient.FirstName} {firstPatient.LastName} (DOB: {firstPatient.DateOfBirth:d})";
        }

        /// <summary>
        /// IndexOf returns -1 for an item not in the list, so such an item cannot move up.
        /// </summary>
        private bool CanMoveUp(NFBFileModel item)
        {
            return item != null && FeedbackFiles.IndexOf(item) > 0;
        }

        private bool CanMoveDown(NFBFileModel item)
        {
            return item != null && FeedbackFiles.IndexOf(item) < FeedbackFiles.Count - 1;
        }

        /// <summary>
        /// Remove then insert moves the item one place and leaves every other item in its relative
        /// order; renumbering is left to _reIndex.
        /// </summary>
        private void _moveUp(NFBFileModel item)
        {
            int idx = FeedbackFiles.IndexOf(item);
            if (idx > 0)
            {
                FeedbackFiles.RemoveAt(idx);
                FeedbackFiles.Insert(idx - 1, item);
                _reIndex();
            }
        }

        private void _moveDown(NFBFileModel item)
        {
            int idx = FeedbackFiles.IndexOf(item);
            // The idx >= 0 check keeps an item that is not in the list from being inserted.
            if (idx >= 0 && idx < FeedbackFiles.Count - 1)
            {
                FeedbackFiles.RemoveAt(idx);
                FeedbackFiles.Insert(idx + 1, item);
                _reIndex();
            }
        }
        /// <summary>
        /// Clears and re-adds every item after setting No to its 1-based position, so bound views
        /// show the new numbers. This work is queued on the dispatcher, so the flags change only
        /// when that queued action runs. Passing false keeps the extracted files marked as current.
        /// </summary>
        private void _reIndex(bool requiresExtractFiles = true)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // On an empty list the flags are left unchanged.
                if (!FeedbackFiles.Any())
                {
                    return;
                }

                var items = FeedbackFiles.ToList();
                FeedbackFiles.Clear();
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].No = i + 1;
                    FeedbackFiles.Add(items[i]);
                }

                RequiresExtractFiles = requiresExtractFiles;
                RequiresComparison = true;
            });
        }

        private void _openHtmlSection()
        {
            try
            {
                var htmlFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _feedbackHelpFileFolder, _feedbackHelpFilePath);
                var processStartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = htmlFilePath,
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(processStartInfo);
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError($"Failed to open help file: {ex.Message}", "Error");
            }
        }

        /// <summary>
        /// Both flags are set here directly as well as in the queued renumbering, so they are
        /// already set when this handler returns.
        /// </summary>
        private async Task _removeFeedbackCommandHandler(NFBFileModel model)
        {
            FeedbackFiles.Remove(model);
            _reIndex();
            RequiresExtractFiles = true;
            RequiresComparison = true;
        }

        /// <summary>
        /// Takes the protocol stored in the chosen recording, which starts the feedback and measure
        /// cascade.
        /// </summary>
        private void _setProtocolCommandHandler(NFBFileModel model)
        {
            if(model.Protocol == null)
            {
                MessageBoxService.ShowError("The feedback file is missing protocol information.");
                return;
            }
            SelectedProtocol = model.Protocol;            
        }

        /// <summary>
        /// Opens each chosen file in the document service on a background task and validates it.
        /// Errors drop the whole batch, while warnings let the user decide. Accepted models are
        /// appended and numbered, and the first accepted batch sets the reference patient,
        /// recording and channels.
        /// </summary>
        private async Task _addFeedbackCommandHandler()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Select Neurofeedback Files",
                Filter = "NFX Files (*.nfx)|*.nfx",
                CheckFileExists = true,
                Multiselect = true
            };
            if (!openFileDialog.ShowDialog().GetValueOrDefault())
            {
                return;
            }

            // Paths already in the list are dropped by exact, case-sensitive string comparison.
            var files = openFileDialog.FileNames
                                      .Where(f => !FeedbackFiles.Any(file => Equals(file.FilePath, f)))
                                      .ToList();
            if (!files.Any())
            {
                MessageBoxService.ShowError("All selected feedback files were already added.");
                return;
            }

            var progressBar = new CircularProgressBarPopup("Neurofeedback Comparison", "Validating Neurofeedback sessions...");
            var allWarnings = new List<string>();
            var allErrors = new List<string>();

            // Existing references are copied before the background work. Any that are still null
            // fall back to the first valid file of this batch.
            var baselinePatient = this.PatientInformation;
            var baselineRecording = this.RecordingInformation;
            var baselineChannels = _channelNames;

            PatientInformation? firstNewPatient = null;
            RecordingInformation? firstNewRecording = null;
            List<string>? firstNewChannels = null;
            var newNFBModels = new List<NFBFileModel>();

            // The task fills allErrors, allWarnings and newNFBModels and stops the popup in its
            // finally block; the code after ShowProgress then reads those lists.
            Task.Factory.StartNew(() =>
            {
                try
                {
                foreach (var file in files)
                {
                    // Each file is opened into the shared service before its patient, recording,
                    // channels and protocol are read, so the reads must stay in this order within
                    // one iteration.
                    _feedbackDocumentService.OpenDocumentFromFile(file, out _);
                    var incomingPatient = _feedbackDocumentService.GetPatientInformation();
                    var incomingRecording = _feedbackDocumentService.GetRecordingInformation();

                    if (incomingPatient == null)
                    {
                        allErrors.Add("Missing patient information: " + Path.GetFileName(file));
                        continue;
                    }

                    if (incomingRecording == null)
                    {
                        allErrors.Add("Missing recording information: " + Path.GetFileName(file));
                        continue;
                    }

                    // Files with missing information or a non-neurofeedback condition are skipped
                    // with continue, so they set no reference values.
                    if (incomingRecording.ConditionType != EvaluatedCondition.Neurofeedback)
                    {
                        allErrors.Add("Recording is not a neurofeedback session: " + Path.GetFileName(file));
                        continue;
                    }

                    // Channel names are read from the raw channel view and compared in order, so
                    // the same names in a different order count as a mismatch.
                    var incomingChannels = _feedbackDocumentService.GetChannelNames(new MontageOutputSetting()
                    {
                        OutputView = ChannelViewType.ViewRaw
                    }).Values.ToList();

                    if (firstNewPatient == null)
                        firstNewPatient = incomingPatient;

                    if (firstNewRecording == null)
                        firstNewRecording = incomingRecording;

                    if (firstNewChannels == null)
                        firstNewChannels = incomingChannels;

                    // For the first valid file of an empty list, each reference is that file's own
                    // value, so it cannot raise a warning against itself.
                    var referencePatient = baselinePatient ?? firstNewPatient;
                    var referenceRecording = baselineRecording ?? firstNewRecording;
                    var referenceChannels = baselineChannels ?? firstNewChannels;

                    if (!string.Equals(incomingPatient.FirstName, referencePatient.FirstName, StringComparison.InvariantCultureIgnoreCase) ||
                        !string.Equals(incomingPatient.LastName, referencePatient.LastName, StringComparison.InvariantCultureIgnoreCase) ||
                        incomingPatient.DateOfBirth != referencePatient.DateOfBirth)
                    {
                        allWarnings.Add($"Patient information mismatch ({Path.GetFileName(file)}){Environment.NewLine}" +
                                        $"  Expected: {referencePatient.FirstName} {referencePatient.LastName} ({referencePatient.DateOfBirth:dd.MM.yyyy}){Environment.NewLine}" +
                                        $"  Found:    {incomingPatient.FirstName} {incomingPatient.LastName} ({incomingPatient.DateOfBirth:dd.MM.yyyy})");
                    }

                    if (!string.Equals(incomingRecording.DeviceType, referenceRecording.DeviceType, StringComparison.InvariantCultureIgnoreCase))
                    {
                        allWarnings.Add($"Recording device mismatch ({Path.GetFileName(file)}){Environment.NewLine}" +
                                        $"  Expected: {referenceRecording.DeviceType}{Environment.NewLine}" +
                                        $"  Found:    {incomingRecording.DeviceType}");
                    }

                    // A channel mismatch is reported as an error, but the model is still built;
                    // since any error aborts the batch, the model is then dropped.
                    if (!referenceChannels.SequenceEqual(incomingChannels, StringComparer.InvariantCultureIgnoreCase))
                    {
                        allErrors.Add("Channel names do not match: " + Path.GetFileName(file));
                    }

                    newNFBModels.Add(new NFBFileModel
                    {
                        FilePath = file,
                        Protocol = _feedbackDocumentService.GetNFBProtocol(),
                        RecordingDate = incomingRecording.RecordingTime,
                        PatientInformation = _feedbackDocumentService.GetPatientInformation(),
                        TotalTimeLength = _feedbackDocumentService.GetTotalTimeLength()
                    });
                }
                }
                catch (Exception ex)
                {
                    allErrors.Add(ex.Message);
                }
                finally
                {
                    progressBar.StopProgress();
                }
            });
            progressBar.ShowProgress(true);

            // A single error among several files rejects every file in the batch, and the flags
            // stay as they were.
            if (allErrors.Any())
            {
                MessageBoxService.ShowError(string.Join(Environment.NewLine, allErrors));
                return;
            }
            if (allWarnings.Any())
            {
                string question = "The following warnings were detected:\n\n" + string.Join(Environment.NewLine, allWarnings) + "\n\nDo you want to continue and add the files anyway?";
                var continueProcess = MessageBoxService.ShowYesNo(question, CustomDialogIcons.Question);
                if (continueProcess == CustomDialogResults.No)
                    return;
            }

            // Numbers continue after the existing list: with 3 files present, two new ones get No
            // 4 and 5.
            int startingIndex = FeedbackFiles.Count;
            foreach (var model in newNFBModels)
            {
                model.No = ++startingIndex;
                FeedbackFiles.Add(model);
            }

            // The first file's protocol is used only when nothing is selected yet; an existing
            // selection is kept.
            if (SelectedProtocol == null && FeedbackFiles.Any())
            {
                SelectedProtocol = FeedbackFiles.FirstOrDefault()?.Protocol;
            }
            // ??= keeps the first accepted values, so adding later files never replaces the
            // reference patient, recording or channels.
            PatientInformation ??= firstNewPatient;
            RecordingInformation ??= firstNewRecording;
            _channelNames ??= firstNewChannels;

            RequiresExtractFiles = true;
            RequiresComparison = true;
        }

        /// <summary>
        /// Only the list and the flags are reset; PatientInformation, RecordingInformation, the
        /// channel list and the selected protocol remain as they were.
        /// </summary>
        private async Task _resetFeedbackCommandHandler()
        {
            FeedbackFiles.Clear();
            RequiresExtractFiles = true;
            RequiresComparison = true;
        }

        private void _chooseProtocolCommandHandler()
        {
            _chooseProtocol(false);
        }

        /// <summary>
        /// Loads a protocol file through the protocol service and selects it; on failure the error
        /// is shown and the current selection stays.
        /// </summary>
        private void _chooseProtocol(bool openPreconfigured = false)
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Select a Protocol",
                Filter = "Nordenix Protocol File Format (*.prt)|*.prt",
                CheckFileExists = true,
            };

            // The preconfigured option only changes the folder the dialog opens in, under the
            // application base directory.
            if(openPreconfigured)
            {
                var folderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReadyProtocols");
                openFileDialog.InitialDirectory = folderPath;
            }
            openFileDialog.ShowDialog();
            var lPath = openFileDialog.FileName;
            // The dialog result is not checked; a cancelled dialog leaves FileName empty, which
            // ends the method here.
            if (string.IsNullOrEmpty(lPath))
            {
                return;
            }

            NFBProtocol? protocol = null;
            try
            {
                // A failed result is turned into an exception, so a service failure and a thrown
                // error both reach the same error box.
                var result = _nfbProtocolService.Load(lPath);
                if (!result.IsSuccessful)
                    throw result.Exception ?? new Exception("Unknown error occurred during protocol loading.");
                protocol = result.Data;
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError(ex.Message, "Load Protocol Error");
                return;
            }

            if (protocol != null)
                SelectedProtocol = protocol;
        }

        private void _choosePreconfiguredProtocolCommand()
        {
            _chooseProtocol(true);
        }
        /// <summary>
        /// Empties the working folder and extracts every listed file into a baseline and a session
        /// file named by its position. A failure in one file is collected and the loop goes on to
        /// the next.
        /// </summary>
        private async Task _reloadFeedbackFilesAsync()
        {
            // Measure changes made during loading are kept from setting RequiresComparison.
            _isLoadingFiles = true;
            FeedbackComparisonModels.Clear();
            var progressBar = new CircularProgressBarPopup("Feedback Comparison", "Creating feedback measures...");
            Exception? exception = null;

            var fileExceptions = new List<Exception>();

            // The async lambda's finally runs after the last awaited extraction, so the popup
            // stops only when the loop is done or fails.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    _clearDirectory(_workingFolder);
                    for (int i = 0; i < FeedbackFiles.Count; i++)
                    {
                        progressBar.SetMessage($"Extracting {i + 1}. file");
                        int fileNumber = i + 1;
                        // Names use the 1-based position with two digits: the third file becomes
                        // NFBaseline03.xdf and NFSession03.xdf.
                        string sessionFilename = $"NFSession{fileNumber:00}.xdf";
                        string baselineFilename = $"NFBaseline{fileNumber:00}.xdf";
                        try
                        {
                            var result = await _feedbackDocumentService.FeedbackOpenDocumentFromFile(FeedbackFiles[i].FilePath, _workingFolder, baselineFilename, sessionFilename, false);
                            if(result.Exception != null)
                            {
                                throw result.Exception;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Partial output of the failed file is deleted, so the loading step
                            // cannot pick up half-written files.
                            if (File.Exists(Path.Combine(_workingFolder, baselineFilename)))
                                File.Delete(Path.Combine(_workingFolder, baselineFilename));
                            if (File.Exists(Path.Combine(_workingFolder, sessionFilename)))
                                File.Delete(Path.Combine(_workingFolder, sessionFilename));
                            fileExceptions.Add(new Exception("Error loading feedback file '" + FeedbackFiles[i].FilePath + "': " + ex.Message, ex));
                            continue;
                        }

                        // Progress is the share of files handled so far: after the second of four
                        // files it is 50. A failed file skips this update.
                        progressBar.SetProgress((int)(((double)(i + 1) / FeedbackFiles.Count) * 100));
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                finally
                {
                    progressBar.StopProgress();
                }
            });
            progressBar.ShowProgress(true);

            // A failure outside the per-file handling returns before RequiresExtractFiles is
            // cleared; the compare handler checks that flag to stop.
            if (exception != null)
            {
                MessageBoxService.ShowError(exception.Message);
                return;
            }

            // The patient summary is refreshed and files are renumbered without marking them for
            // extraction again.
            Application.Current.Dispatcher.Invoke(() =>
            {
                RaisePropertyChanged(nameof(PatientSummary));
                _reIndex(false);
            });

            // Per-file errors are shown together but do not stop the compare, because
            // RequiresExtractFiles is still cleared below.
            if (fileExceptions.Any())
            {
                string exMessages = string.Join(Environment.NewLine, fileExceptions.Select(ex => ex.Message));
                MessageBoxService.ShowError(exMessages);
            }
            _isLoadingFiles = false;
            RequiresExtractFiles = false;
        }

        /// <summary>
        /// Runs the steps that the flags require: extraction and session loading only when files
        /// changed, then a fresh comparison each time.
        /// </summary>
        private async Task _compareCommandhandler()
        {
            if (FeedbackFiles == null || !FeedbackFiles.Any())
            {
                return;
            }

            if (RequiresExtractFiles)
            {
                await _reloadFeedbackFilesAsync();
                // Still set means extraction failed as a whole, so the sessions are not loaded and
                // no comparison is run.
                if (RequiresExtractFiles)
                {
                    return;
                }
                var progressBar = new CircularProgressBarPopup("Compare Measure", "Loading sessions...");
                Exception? exception = null;

                Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        // All file paths are passed in list order, which must match the
                        // NFBaseline/NFSession numbering made during extraction.
                        await _feedbackDocumentService.LoadMultipleSessions(_workingFolder, FeedbackFiles.Select(f => f.FilePath).ToArray());
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    finally
                    {
                        progressBar.StopProgress();
                    }
                });
                progressBar.ShowProgress(true);
                if (exception != null)
                {
                    MessageBoxService.ShowError(exception.Message);
                    return;
                }
            }

            // Rows are cleared only after a comparison has run, so a failed comparison leaves the
            // stale rows flag set.
            _compareMeasureAcrossSessions(true);
            RequiresComparison = false;
        }


        /// <summary>
        /// With reCalculateResults true, the service is asked again for the selected protocol,
        /// feedback index and measure index; with false, only the rows and axis are rebuilt from
        /// _latestResult. The axis ends on multiples of a nice step, with at most about seven
        /// intervals.
        /// </summary>
        private void _compareMeasureAcrossSessions(bool reCalculateResults)
        {
            // ToZero rounding cuts toward zero at two decimals (2.957 becomes 2.95), while
            // AwayFromZero rounds halves up in size.
            static double ms(double v, MidpointRounding midpointRounding = MidpointRounding.AwayFromZero) => Math.Round(v, 2, midpointRounding);

            if (FeedbackFiles == null || !FeedbackFiles.Any())
            {
                return;
            }
            var progressBar = new CircularProgressBarPopup("Compare Measure", "Processing measures...");
            Exception? exception = null;
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    // The service takes positions, not objects. A missing protocol or feedback
                    // selection throws inside the try and is shown like any other comparison
                    // error.
                    var indexOfProtocol = SelectedProtocol!.Feedbacks.IndexOf(SelectedFeedback!);
                    var indexOfMeasure = SelectedFeedback!.Measures.IndexOf(SelectedMeasure!);
                    if (reCalculateResults)
                    {
                        _latestResult = _feedbackDocumentService.CompareMeasureAcrossSessions(SelectedProtocol!, indexOfProtocol, indexOfMeasure);
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                finally
                {
                    progressBar.StopProgress();
                }
            });
            progressBar.ShowProgress(true);

            if (exception != null)
            {
                // The result of earlier inputs is dropped, so a later switch of session type
                // cannot build rows from a matrix that no longer matches FeedbackFiles.
                _latestResult = null;
                MessageBoxService.ShowError(exception.Message);
                return;
            }

            // Old rows are removed before rebuilding, and stay empty when no result is stored.
            FeedbackComparisonModels.Clear();

            if (_latestResult == null)
            {
                return;
            }

            // Populate the ComparisonModel results and find the min and max.
            for (int i = 0; i < FeedbackFiles.Count; i++)
            {
                double baselineResult;
                double sessionResult;

                // Each matrix row i belongs to FeedbackFiles[i]: column 0 holds the baseline value
                // and column 1 the session value, taken from the session or the baseline data set.
                if (SelectedEEGSessionType == FeedbackEEGSessionType.Session)
                {
                    baselineResult = _latestResult.SessionValues[i, 0];
                    sessionResult = _latestResult.SessionValues[i, 1];
                }
                else
                {
                    baselineResult = _latestResult.BaselineValues[i, 0];
                    sessionResult = _latestResult.BaselineValues[i, 1];
                }

                var file = FeedbackFiles[i];
                var compareModel = new NFBFileComparisonModel(file.No, baselineResult, sessionResult, file.RecordingDate);

                FeedbackComparisonModels.Add(compareModel);
            }
            // Both axis limits are computed over every row; the list is not empty, because
            // FeedbackFiles had at least one item.
            var smallestDecimal = Math.Pow(10, -2);
            var maxNoOfIntervals = 7;

            var dataMax = FeedbackComparisonModels.Max(f => f.MeasureDataMax);
            var dataMin = FeedbackComparisonModels.Min(f => f.MeasureDataMin);
            // Example: raw 1.0857 gives magnitude 1, and the first candidate step of at least raw
            // is 2. The last return is only reached if rounding keeps every candidate below raw.
            double ChooseNiceInterval(double raw)
            {
                // Returns the smallest “nice” step (1,2,2.5,5,10 × 10ˣ) ≥ raw
                var magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
                var niceCandidates = new[] { 1d, 2d, 2.5, 5d, 10d };
                foreach (var f in niceCandidates)
                {
                    var step = f * magnitude;
                    if (step >= raw) return step;
                }
                return 10 * magnitude;
            }

            // When every value is equal, the range would be zero and Log10 would fail, so a fixed
            // ±0.05 band is used: a value of 3 gives an axis from 2.95 to 3.05 in steps of 0.05.
            if (dataMax - dataMin == 0)
            {
                double buffer = smallestDecimal * 5;// default range of +/- 0.05 AU from center point if all points are same value

                FeedbackMeasureDataMinimum = ms(dataMin - buffer, MidpointRounding.ToZero);
                FeedbackMeasureDataMaximum = ms(dataMax + buffer, MidpointRounding.AwayFromZero);
                FeedbackMeasureDataInterval = ms(buffer, MidpointRounding.AwayFromZero);
                return;
            }

            // Example: min 1.3 and max 8.9 give raw (7.6 / 7) = 1.0857, so the step is 2. The
            // limits snap outward to multiples of it: 0 to 10.
            var interval = ChooseNiceInterval((dataMax - dataMin) / maxNoOfIntervals);
            var minValue = Math.Floor(dataMin / interval) * interval;
            var maxValue = Math.Ceiling(dataMax / interval) * interval;

            FeedbackMeasureDataMinimum = ms(minValue, MidpointRounding.ToZero);
            FeedbackMeasureDataMaximum = ms(maxValue, MidpointRounding.AwayFromZero);
            FeedbackMeasureDataInterval = ms(interval, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Deletes every file and every subfolder, recursively, but keeps the folder itself; a
        /// missing path does nothing.
        /// </summary>
        public void _clearDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            var directoryInfo = new DirectoryInfo(path);

            foreach (var file in directoryInfo.GetFiles())
            {
                file.Delete();
            }

            foreach (var subDirectory in directoryInfo.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }

        /// <summary>
        /// Clears the temp content before base disposal runs.
        /// </summary>
        public override void Dispose()
        {
            // This clears the whole shared Nordenix temp folder, including folders made by other
            // instances. The folder itself is kept.
            var rootPath = Directory.GetParent(_workingFolder).FullName;
            if (Directory.Exists(rootPath))
            {
                _clearDirectory(rootPath);
            }
            base.Dispose();
        }
        #endregion
    }
}
