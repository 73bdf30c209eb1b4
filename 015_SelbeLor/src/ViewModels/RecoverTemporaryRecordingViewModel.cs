/*
 * Lets the user pick recorded task files in an open-file dialog and sorts each one into the audio,
 * visual or mixed slot by the abbreviations of its marker definitions. On reconstruct, every
 * filled slot is rebuilt into a TaskSummary by walking the file's annotated markers. The summaries
 * go to the data service, and the view then navigates to the dashboard with the path it returns.
 * The three slots are fixed positions in TaskFiles (0 audio, 1 visual, 2 mixed). One document
 * adapter is reloaded for each file just before its markers are read. SelectTaskEnable and
 * CanReconstructERP are computed, so every path change must raise their notifications by hand.
 */
using Zalbezo.Common.DataTypes.Enums;
using SelbeLor.Interfaces;
using SelbeLor.Controllers;
using SelbeLor.Models;
using MelroTor.Scenarios.Document;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Common.WPF.Models.Enums;
using Zalbezo.Common.DataTypes;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.Services.DSP;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Common.Scenarios;
using Zalbezo.Common.ViewModels.Base;
using Microsoft.Win32;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using MelroTor.Presenter.Models;
using Nordenix.Common.WPF.Models;
using MelroTor.Scenarios;
using System.Timers;

namespace SelbeLor.ViewModels
{
    public class RecoverTemporaryRecordingViewModel : BindableBase
    {
        private readonly IRegionManager _regionManager;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IDataService _dataService;
        /// <summary>
        /// One adapter serves both file selection and recovery; each use loads a file into it
        /// immediately before querying markers, annotations or timing.
        /// </summary>
        private readonly NFXDocumentAdapter _documentAdapter;
        private string _visualTaskFilePath;
        private string _mixedTaskFilePath;
        /// <summary>
        /// A file whose marker definitions include "Au" counts as audio and one with "Vi" as
        /// visual; a file with both counts as mixed.
        /// </summary>
        private const string AudioMarkerAbbreviation = "Au";
        private const string VisualMarkerAbbreviation = "Vi";

        public ICommand ReconstructERPCommand { get; }

        /// <summary>
        /// Maps onto slot 0; this and the two properties below depend on the constructor creating
        /// the slots in Audio, Visual, Mixed order.
        /// </summary>
        public string AudioTaskFilePath
        {
            get => TaskFiles[0].FilePath;
            set => TaskFiles[0].FilePath = value;
        }

        public string VisualTaskFilePath
        {
            get => TaskFiles[1].FilePath;
            set => TaskFiles[1].FilePath = value;
        }

        public string MixedTaskFilePath
        {
            get => TaskFiles[2].FilePath;
            set => TaskFiles[2].FilePath = value;
        }
        public ObservableCollection<TaskFile> TaskFiles { get; set; }

        /// <summary>
        /// True while at least one slot is still empty; as a computed value it only refreshes when
        /// a change notification is raised for it.
        /// </summary>
        public bool SelectTaskEnable => TaskFiles.Any(t => string.IsNullOrEmpty(t.FilePath));
        public ICommand SelectTaskFileCommand { get; }

        public ICommand ResetTaskFilesCommand { get; }

        public ICommand RemoveTaskFileCommand { get; }

        /// <summary>
        /// Services come from Prism's static container locator rather than constructor parameters.
        /// </summary>
        public RecoverTemporaryRecordingViewModel()
        {
            _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
            _dataService = ContainerLocator.Current.Resolve<IDataService>();
            _regionManager = ContainerLocator.Current.Resolve<IRegionManager>();
            _documentAdapter = new NFXDocumentAdapter(new ADSPService());

            // The order of these entries fixes which index each path property reads and writes.
            TaskFiles = new ObservableCollection<TaskFile>
            {
                new TaskFile
                {
                    Type = ERPTaskType.Audio,
                },

                new TaskFile
                {
                    Type = ERPTaskType.Visual,
                },

                new TaskFile
                {
                    Type = ERPTaskType.Mixed,
                },
            };



            SelectTaskFileCommand = new RelayCommand(_selectTaskFile);
            ResetTaskFilesCommand = new RelayCommand(_resetTaskFiles);
            RemoveTaskFileCommand = new RelayCommand<ERPTaskType>(_removeTaskFile);
            ReconstructERPCommand = new RelayCommand(_reconstructERP);
        }

        /// <summary>
        /// Clears all three slots and then refreshes both computed flags so the bound controls
        /// re-evaluate.
        /// </summary>
        private void _resetTaskFiles()
        {
            AudioTaskFilePath = string.Empty;
            VisualTaskFilePath = string.Empty;
            MixedTaskFilePath = string.Empty;

            foreach (var f in TaskFiles)
                f.FilePath = string.Empty;

            RaisePropertyChanged(nameof(SelectTaskEnable));
            RaisePropertyChanged(nameof(CanReconstructERP));
        }

        /// <summary>
        /// A cancelled dialog returns an empty string and ends here. A file that fails to load
        /// shows its error and changes no slot. Otherwise the file's marker abbreviations choose
        /// the slot. A file with neither abbreviation fills nothing, though notifications are still
        /// raised.
        /// </summary>
        private void _selectTaskFile()
        {
            var result = _selectTaskFileDialog();

            if (string.IsNullOrEmpty(result)) return;

            // Loading here checks that the file is readable and makes its markers available for
            // classification.
            try { _documentAdapter.FromNFXDocumentFilePath(result); }
            catch (Exception e)
            {
                _messageBoxService.ShowError($"Could not load the selected file: {result}\nError:\n{e.Message}");
                return;
            }

            var markers = _documentAdapter.GetMarkers();

            var audioExists = markers.Any(m => m.Abbreviation.Equals(AudioMarkerAbbreviation));
            var visualExists = markers.Any(m => m.Abbreviation.Equals(VisualMarkerAbbreviation));

            // Example: markers "Au" and "Vi" both present go to the mixed slot; only "Au" goes to
            // audio.
            if (audioExists && visualExists)
                _setMixedFilePath(result);
            else if (audioExists)
                _setAudioFilePath(result);
            else if (visualExists)
                _setVisualFilePath(result);

            RaisePropertyChanged(nameof(TaskFiles));
            RaisePropertyChanged(nameof(SelectTaskEnable));
            RaisePropertyChanged(nameof(CanReconstructERP));
        }

        /// <summary>
        /// The type text is the enum name, for example "Visual".
        /// </summary>
        private string _getTaskFileOverwriteMessage(string type)
        {
            return $"Selected file is a(n) {type} task. {type} task is already selected. Do you want to overwrite the task?";
        }

        /// <summary>
        /// Fills an empty slot directly; an occupied slot is replaced only if the user answers Yes,
        /// otherwise the old path stays.
        /// </summary>
        private void _setVisualFilePath(string filePath)
        {
            if (string.IsNullOrEmpty(VisualTaskFilePath))
            {
                VisualTaskFilePath = filePath;
            }
            else
            {
                var result = _messageBoxService.ShowYesNo(_getTaskFileOverwriteMessage(TaskFiles[1].Type.ToString()), CustomDialogIcons.Question);

                if (result == CustomDialogResults.Yes)
                    VisualTaskFilePath = filePath;
            }
        }

        private void _setAudioFilePath(string filePath)
        {
            if (string.IsNullOrEmpty(AudioTaskFilePath))
            {
                AudioTaskFilePath = filePath;
            }
            else
            {
                var result = _messageBoxService.ShowYesNo(_getTaskFileOverwriteMessage(TaskFiles[0].Type.ToString()), CustomDialogIcons.Question);

                if (result == CustomDialogResults.Yes)
                    AudioTaskFilePath = filePath;
            }
        }

        private void _setMixedFilePath(string filePath)
        {
            if (string.IsNullOrEmpty(MixedTaskFilePath))
            {
                MixedTaskFilePath = filePath;
            }
            else
            {
                var result = _messageBoxService.ShowYesNo(_getTaskFileOverwriteMessage(TaskFiles[2].Type.ToString()), CustomDialogIcons.Question);

                if (result == CustomDialogResults.Yes)
                    MixedTaskFilePath = filePath;
            }
        }

        /// <summary>
        /// Enum values other than the three task types fall through and change nothing.
        /// </summary>
        private void _removeTaskFile(ERPTaskType taskType)
        {
            switch (taskType)
            {
                case ERPTaskType.Audio:
                    _removeAudioTask();
                    break;
                case ERPTaskType.Visual:
                    _removeVisualTask();
                    break;
                case ERPTaskType.Mixed:
                    _removeMixedTask();
                    break;
            }
        }

        private void _removeAudioTask()
        {
            AudioTaskFilePath = string.Empty;
            RaisePropertyChanged(nameof(SelectTaskEnable));
            RaisePropertyChanged(nameof(CanReconstructERP));
        }

        private void _removeVisualTask()
        {
            VisualTaskFilePath = string.Empty;
            RaisePropertyChanged(nameof(SelectTaskEnable));
            RaisePropertyChanged(nameof(CanReconstructERP));
        }

        private void _removeMixedTask()
        {
            MixedTaskFilePath = string.Empty;
            RaisePropertyChanged(nameof(SelectTaskEnable));
            RaisePropertyChanged(nameof(CanReconstructERP));
        }

        /// <summary>
        /// Starts in the local application data sessions folder if it exists, otherwise in My
        /// Documents, and shows only .xdf files.
        /// </summary>
        private string _selectTaskFileDialog()
        {
            var sessionDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
               "NordenixCommon", "SelbeLor", "Sessions");

            var dlg = new OpenFileDialog
            {
                Filter = "XDF files (*.xdf)|*.xdf",
                Title = "Select Task File",
                InitialDirectory = Directory.Exists(sessionDir) ? sessionDir : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };

            // ShowDialog returns a nullable bool, so cancel and close both yield the empty string.
            return dlg.ShowDialog() == true ? dlg.FileName : string.Empty;
        }

        /// <summary>
        /// True once any slot holds a path, so reconstruction works with only one task recovered.
        /// </summary>
        public bool CanReconstructERP => TaskFiles.Any(t => !string.IsNullOrEmpty(t.FilePath));
        /// <summary>
        /// Each filled slot gets its rebuilt summary and a loaded status; empty slots keep
        /// SessionData's defaults. All three paths, including empty ones, go to the data service.
        /// Errors thrown by recovery or by the service are not caught here.
        /// </summary>
        private void _reconstructERP()
        {
            var sessionData = new SessionData();
            if (!string.IsNullOrEmpty(AudioTaskFilePath))
            {
                sessionData.AudioTaskSummary = _recoverTask(AudioTaskFilePath);
                sessionData.AudioTaskStatus = TaskRunStatus.CarriedOutLoaded;
            }

            if (!string.IsNullOrEmpty(VisualTaskFilePath))
            {
                sessionData.VisualTaskSummary = _recoverTask(VisualTaskFilePath);
                sessionData.VisualTaskStatus = TaskRunStatus.CarriedOutLoaded;
            }

            if (!string.IsNullOrEmpty(MixedTaskFilePath))
            {
                sessionData.MixedTaskSummary = _recoverTask(MixedTaskFilePath);
                sessionData.MixedTaskStatus = TaskRunStatus.CarriedOutLoaded;
            }

            var filePath = _dataService.ReconstructERP(sessionData, AudioTaskFilePath, VisualTaskFilePath, MixedTaskFilePath);

            // Slots are cleared before navigating so the page starts empty if it is shown again.
            _resetTaskFiles();

            // The dashboard receives this page as the source and the file path returned by the
            // data service.
            var navParameters = new NavigationParameters
            {
                { "Source", NavigationController.NavigateToRecoverTemporaryRecordingPage },
                { "FilePath", filePath }
            };

            _regionManager.RequestNavigate(RegionController.ContentRegion,
                NavigationController.NavigateToDashboard, navParameters);
        }

        /// <summary>
        /// Rebuilds one task's summary from its file. It first decides whether warning markers
        /// exist and measures the spacing of go/no-go stimuli to choose block or alternating
        /// scheme. It then walks the recorded markers in trial groups to classify each response.
        /// </summary>
        private TaskSummary _recoverTask(string taskFilePath)
        {
            _documentAdapter.FromNFXDocumentFilePath(taskFilePath);

            var markers = _documentAdapter.GetMarkers();
            var recordingInformation = _documentAdapter.GetRecordingInformation();
            // Case-insensitive substring test on marker definition names, not on recorded
            // occurrences.
            var isWarningStimEnabled = markers.Any(m => m.Name.ToLowerInvariant().Contains("warning"));
            var annotations = _documentAdapter.GetAnnotations();
            var nfMarkers = annotations.NFMarkers;

            // Collects positions in the definition list whose names contain "go" or "no" in any
            // case; recorded markers refer to definitions by these positions through LabelIndex.
            var goNoGoMarkerIndexes = markers.Where(marker =>
                    marker.Name.ToLowerInvariant().Contains("go") ||
                    marker.Name.ToLowerInvariant().Contains("no"))
                .Select(marker => markers.IndexOf(marker)).ToList();

            // Keeps only the recorded occurrences of those stimulus definitions, in their recorded
            // order.
            var goNoGoMarkers = nfMarkers.Where(m => goNoGoMarkerIndexes.Contains(m.LabelIndex)).ToList();
            var count = goNoGoMarkers.Count;
            // With fewer than two stimuli no gap can be measured, so the summary carries only
            // warning flag, recording time and length, without scheme or trial data.
            if (count < 2)
            {
                return new TaskSummary
                {
                    IsWarningStimEnabled = isWarningStimEnabled,
                    RecordedOn = recordingInformation.RecordingTime,
                    RecordLength = TimeSpan.FromSeconds(_documentAdapter.GetTotalTimeLength()),
                };
            }

            // The first gap seeds both extremes and the loop scans the rest. Example: starts 0,
            // 500, 1000, 1510 give gaps 500, 500, 510, so min 500 and max 510.
            var minCluster = goNoGoMarkers[1].Start - goNoGoMarkers[0].Start;
            var maxCluster = minCluster;

            for (var i = 1; i < count - 1; i++)
            {
                var diff = goNoGoMarkers[i + 1].Start - goNoGoMarkers[i].Start;

                if (diff < minCluster)
                    minCluster = diff;

                if (diff > maxCluster)
                    maxCluster = diff;
            }

            // Start values are sample positions, since they are divided by SamplingRate to get
            // seconds, so the margin is 50 ms in samples. Example: 250 Hz gives ceil(12.5) = 13. A
            // spread of 10 is below 13 and gives Block; larger spreads give Alternating.
            var margin = Math.Ceiling(0.05 * _documentAdapter.SamplingRate);
            var taskScheme = (maxCluster - minCluster) < margin ? ERPTaskScheme.Block : ERPTaskScheme.Alternating;
            var erpTaskMetaData = new ERPTaskMetaData
            {
                ModalityResults = new List<ERPModalityInfo>()
            };

            // With warnings, each trial is warning, stimulus, then either a response or the next
            // trial's warning.
            if (isWarningStimEnabled)
            {
                var overallMarkerCount = nfMarkers.Count;
                var index = 0;
                while (index < overallMarkerCount)
                {
                    // Stops once fewer than three markers remain from index, so a trailing
                    // incomplete trial is not recorded.
                    if (overallMarkerCount <= index + 1 || overallMarkerCount <= index + 2)
                        break;

                    // The stimulus is the marker after the warning; its definition sets modality
                    // by abbreviation and go versus no-go by name.
                    var warningMarker = markers.ElementAt(nfMarkers[index + 1].LabelIndex);
                    var isVisual = warningMarker.Abbreviation.Equals(VisualMarkerAbbreviation);
                    var isGo = warningMarker.Name.ToLowerInvariant().Contains("go");
                    var Result = ERPModalityResult.Missed;
                    var markers2sToSkip = 2;
                    var nextMarker = markers.ElementAt(nfMarkers[index + 2].LabelIndex);
                    // No response before the next warning: a go stimulus was missed, and a
                    // withheld no-go counts as correct. The group is two markers.
                    if (nextMarker.Name.ToLowerInvariant().Contains("warning"))
                    {
                        Result = isGo ? ERPModalityResult.Missed : ERPModalityResult.Correct;
                    }
                    else
                    {
                        // A response marker whose name contains "correct" scores Correct, any
                        // other scores False, and the group grows to three markers.
                        Result = nextMarker.Name.ToLowerInvariant().Contains("correct") ? ERPModalityResult.Correct : ERPModalityResult.False;
                        markers2sToSkip = 3;
                    }



                    // Times are seconds from recording start, for example Start 2500 at 250 Hz
                    // gives 10 s; a missed trial gets response time 0.
                    erpTaskMetaData.ModalityResults.Add(new ERPModalityInfo
                    {
                        Go = isGo,
                        IsStimVisual = isVisual,
                        ResponseTime = Result == ERPModalityResult.Missed ? 0 : (double)nfMarkers[index + 2].Start / _documentAdapter.SamplingRate,
                        Result = Result,
                        StimTime = (double)nfMarkers[index + 1].Start / _documentAdapter.SamplingRate,
                        WarningTime = (double)nfMarkers[index].Start / _documentAdapter.SamplingRate
                    });
                    index += markers2sToSkip;
                }
            }
            else
            {
                // Without warnings, each trial is a stimulus followed by either a response or the
                // next stimulus.
                var overallMarkerCount = nfMarkers.Count;
                var index = 0;
                while (index < overallMarkerCount)
                {
                    // Stops at the last marker because a stimulus needs a following marker to be
                    // classified.
                    if (overallMarkerCount <= index + 1)
                        break;

                    var stimMarker = markers.ElementAt(nfMarkers[index].LabelIndex);
                    var isVisual = stimMarker.Abbreviation.Equals(VisualMarkerAbbreviation);
                    var isGo = stimMarker.Name.ToLowerInvariant().Contains("go");
                    var Result = ERPModalityResult.Missed;
                    var markers2StemToSkip = 1;
                    var nextMarker = markers.ElementAt(nfMarkers[index + 1].LabelIndex);
                    // A following stimulus means no response: missed for go, correct for no-go,
                    // advancing one marker.
                    if (nextMarker.Name.ToLowerInvariant().Contains("stim"))
                    {
                        Result = isGo ? ERPModalityResult.Missed : ERPModalityResult.Correct;
                    }
                    else
                    {
                        // A response advances two markers and scores Correct only if its name
                        // contains "correct".
                        Result = nextMarker.Name.ToLowerInvariant().Contains("correct") ? ERPModalityResult.Correct : ERPModalityResult.False;
                        markers2StemToSkip = 2;
                    }

                    erpTaskMetaData.ModalityResults.Add(new ERPModalityInfo
                    {
                        Go = isGo,
                        IsStimVisual = isVisual,
                        ResponseTime = Result == ERPModalityResult.Missed ? 0 : (double)nfMarkers[index + 1].Start / _documentAdapter.SamplingRate,
                        Result = Result,
                        StimTime = (double)nfMarkers[index].Start / _documentAdapter.SamplingRate,
                    });
                    index += markers2StemToSkip;

                }
            }




            // The scheme is stored as its enum name, for example "Block".
            return new TaskSummary
            {
                IsWarningStimEnabled = isWarningStimEnabled,
                RecordedOn = recordingInformation.RecordingTime,
                RecordLength = TimeSpan.FromSeconds(_documentAdapter.GetTotalTimeLength()),
                TaskScheme = taskScheme.ToString(),
                TaskData = erpTaskMetaData
            };
        }


    }
}
