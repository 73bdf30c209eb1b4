/*
 * Provides the shared base view model for pages that run an ERP Go/NoGo task; subclasses supply
 * the stimulus presentation, the modality limit and the task parameters. InitializeTask hands this
 * page to the recording service together with the task settings, and subject clicks and the
 * configured shortcut key are forwarded to that service. Recording events drive the run: each
 * finished modality raises the count, and reaching MaxModalityCount stops the task. A TaskSummary
 * is filled from the recording-started and task-completed events plus a settings snapshot taken at
 * the first modality, and OnStop saves it once both events have arrived. The page also owns the
 * optional EEG plot and media windows and, on exit, navigates to the analysis page only after a
 * saved run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.ERPProcessing;
using Nordenix.CoreUtils.LiveRecording;
using Nordenix.CoreUtils.Models.Enums;
using Nordenix.Common.WPF;
using Nordenix.Common.WPF.Models.Enums;
using MelroTor.Scenarios.Models;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Common.Scenarios.Models.Enums;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.ViewModels.Media;
using SelbeLor.Controllers;
using SelbeLor.Interfaces;
using SelbeLor.Views.EEGPlot;
using MelroTor.Presenter.Interfaces;
using SelbeLor.ViewModels.EEGPlot;
using SelbeLor.Views.Media;
using Prism.Commands;
using Prism.Events;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Regions;
using Zalbezo.Common.DataTypes.Enums;
using System.Windows;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.ViewModels;
using System.IO;
using SelbeLor.Helper;

namespace SelbeLor.ViewModels
{
    public abstract class TaskPage : IndicatorPage, IERPStimulusPresenter
    {
        private IDocumentService _documentService;
        private readonly ICommonSettingsService _settingsService;
        private readonly IDeviceService _deviceService;
        private readonly IDataService _dataService;

        /// <summary>
        /// Collects one run's scheme, settings snapshot, temporary data path, results and video;
        /// OnStop saves it through the data service.
        /// </summary>
        private TaskSummary _taskSummary;
        /// <summary>
        /// Makes ModalityFinished take the settings snapshot only at the first modality.
        /// </summary>
        private bool _firstModalArrived;
        /// <summary>
        /// Counts the RecordingStarted and TaskCompleted events received; OnStop saves only once
        /// this has reached 2.
        /// </summary>
        private int _taskSummaryReady;

        private int _numberOfModalities;
        /// <summary>
        /// Setting the count also pushes it into an open EEG plot view model, so the plot follows
        /// the run.
        /// </summary>
        public int NumberOfModalities
        {
            get => _numberOfModalities;
            protected set
            {
                _numberOfModalities = value;

                if (EEGPlotContainerViewModel != null)
                    EEGPlotContainerViewModel.NumberOfModalities = value;
            }
        }
        /// <summary>
        /// Holds the count of the last stopped run, used to seed an EEG plot that is opened while
        /// no run is counting.
        /// </summary>
        private int _numberOfModalitiesAfterTaskCompletion;
        public abstract int MaxModalityCount { get; }

        public bool IsWarningStimEnabled { get; private set; }
        public bool IsSimpleTaskScheme { get; private set; }

        protected ERPTaskType TaskType { get; set; }

        /// <summary>
        /// Holds the whole seconds shown by RecordLength; for example, 75 displays as 00:01:15.
        /// </summary>
        private int _secondsPassed;
        private readonly IEEGService _eegService;

        private EEGPlotContainerViewModel EEGPlotContainerViewModel;
        private MediaRealtimeViewModel MediaRealtimeViewModel;
        private ERPMediaRealtimeWindow ERPMediaRealtimeWindow;
        /// <summary>
        /// Is set when a run was saved; it selects the Message text and whether Exit goes to the
        /// analysis page.
        /// </summary>
        private bool _taskCarriedOut = false;
        private double _samplingRate;

        public string RecordLength => TimeSpan.FromSeconds(_secondsPassed).ToString();
        /// <summary>
        /// Shows the click area whenever the task is not playing.
        /// </summary>
        public bool ClickableAreaVisible => PlayStopState != PlayStopState.Playing;

        public bool IsRippleEffectEnabled => SettingsService.IsRippleEffectEnabled;
        /// <summary>
        /// Builds a new brush from the configured background color on every read.
        /// </summary>
        public SolidColorBrush TasksColor => new(SettingsService.TaskPageBackgroundColor);

        public string Message => _taskCarriedOut ? "Task has ended - you can view analysis by exiting this page" : "Push the Play button to start the task";

        public DelegateCommand SubjectClickedCommand { get; }

        protected List<string> WaitImagePaths { get; private set; }
        protected List<string> GoImagePaths { get; private set; }
        protected List<string> NoGoImagePaths { get; private set; }

        public string WaitImagePath { get; set; }
        public string GoImagePath { get; set; }
        public string NoGoImagePath { get; set; }

        protected IEnumerable<string> WaitSoundPaths => SettingsService.GetSoundPaths(StimType.Wait);
        protected IEnumerable<string> GoSoundPaths => SettingsService.GetSoundPaths(StimType.Go);
        protected IEnumerable<string> NoGoSoundPaths => SettingsService.GetSoundPaths(StimType.NoGo);
        public string CrossHairPath => ERPDataController.CrossHairPath;

        protected TaskPage(IDataService dataService, IEEGService eegService, IDeviceService deviceService, IEventAggregator eventAggregator, IRegionManager regionManager, ICommonSettingsService settingsService, INordenixGetConnections nordenixGetConnections, IERPRecordingService recordingService, IDocumentService documentService, IDataProcessingService dataProcessingService)
            : base(eventAggregator, regionManager, settingsService, nordenixGetConnections, recordingService, dataProcessingService)
        {
            _documentService = documentService;
            _settingsService = settingsService;
            _deviceService = deviceService;
            _dataService = dataService;
            _eegService = eegService;

            _taskSummary = new TaskSummary();
            _firstModalArrived = false;
            _taskSummaryReady = 0;
            NumberOfModalities = 0;
            _secondsPassed = 0;

            SubjectClickedCommand = new DelegateCommand(MouseClicked);

            // Reads the image paths here and again in OnNavigatedTo, so changed settings reach a
            // page that is shown again.
            WaitImagePaths = SettingsService.GetImagePaths(StimType.Wait);
            GoImagePaths = SettingsService.GetImagePaths(StimType.Go);
            NoGoImagePaths = SettingsService.GetImagePaths(StimType.NoGo);

            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                // Closing the main window also closes the EEG plot, which is a separate window
                // held by the EEG service.
                Application.Current.MainWindow.Closed += (_, _) => _eegService.EEGPlotContainer?.Close();
            }
        }

        public override double GoProbability
        {
            get
            {
                // Out-of-range percentages fall back to an even 0.5; for example, 30 gives 0.3 and
                // 120 gives 0.5.
                if (GoPercentage < 0 || GoPercentage > 100)
                {
                    return 0.5;
                }
                else
                {
                    return GoPercentage / 100.0;
                }
            }
        }

        public override double VisualStimProbability
        {
            get
            {
                // Applies the same mapping as GoProbability to the visual-stimulus percentage.
                if (VisualStimPercentage < 0 || VisualStimPercentage > 100)
                {
                    return 0.5;
                }
                else
                {
                    return VisualStimPercentage / 100.0;
                }
            }
        }

        public override int StimDurationTime
        {
            get
            {
                // Durations outside 100 to 1000 ms fall back to 200; for example, 50 gives 200 and
                // 400 stays 400.
                if (StimDurationTimeForTask < 100 || StimDurationTimeForTask > 1000)
                {
                    return 200;
                }

                return StimDurationTimeForTask;
            }
        }

        public override bool IsLicenceActivated => _dataService.IsLicenseActivated;


        public abstract int GoPercentage { get; }
        public abstract int VisualStimPercentage { get; }
        public abstract int StimDurationTimeForTask { get; }

        public abstract string SessionTitleTaskText { get; }

        protected abstract void OnModalityFinished();

        public abstract void Initialize();

        public abstract void SendWarning(bool visual, int warningStimIndex);
        public abstract void SendStim(bool go, bool visual, int stimIndex);
        public abstract void CeaseWarningOrStim();

        public void OnKeyPressed(Key key)
        {
            // Only the configured shortcut key counts as a subject response. Key presses pass a
            // non-null object and mouse clicks pass null, so the recording service receives a
            // different argument for each.
            if (_settingsService.TaskPageClickShortcut == key)
            {
                SubjectClicked(new object());
            }
        }

        private void MouseClicked()
        {
            SubjectClicked(null);
        }

        private void SubjectClicked(object value)
        {
            RecordingService.SubjectClicked(value);
        }


        public override void InitializeTask()
        {
            // Clears the document service and invalidates an open EEG plot before the scheme
            // check, so both are reset even when the check throws.
            _documentService.Reset();
            (EEGPlotContainerViewModel as NordenixDockingComponentBase)?.InvalidatePage();
            

            // IsSimpleTaskScheme is true whenever the scheme is not Cued. The Cued scheme needs
            // the wait stimulus enabled, or the task does not start.
            if (!IsSimpleTaskScheme && !IsWarningStimEnabled)
            {
                throw ExceptionHelper.CreateNFException("Please Enable Wait Stimulus to run cued scheme.");
            }

            // Passes this page, which implements the stimulus-presenter interface, to the
            // recording service together with the app name and sessions.
            RecordingService.SetTaskEnvironment(ERPDataController.AppName, ERPDataController.AppSessions, this);
            // The probability and duration values come from the range-checked getters above, and
            // Save follows licence activation.
            RecordingService.SetTaskSettings(new ERPTaskSettings
            {
                SessionName = _dataService.GetSessionName(),
                DigitalFiltering = DigitalFiltering,
                MontageOptions = MontageOptions,
                ERPTaskScheme = ERPTaskScheme,
                GoProbability = GoProbability,
                StimDurationTime = StimDurationTime,
                StimulationEnables = StimulationEnables,
                VisualStimProbability = VisualStimProbability,
                Save = IsLicenceActivated,
            });
        }

        public override bool CanOpenEEGPlot => EEGPlotContainerViewModel == null;
        public override bool CanOpenMediaWindow => MediaRealtimeViewModel == null;

        public override void OpenEEGPlot()
        {
            // Only the Cued scheme uses the configured stimulus period; other schemes use 3000 ms.
            // The plot takes seconds, so 1500 becomes 1.5.
            int stimulusPeriod = SettingsService.ERPTaskScheme == ERPTaskScheme.CuedGoNoGo ? SettingsService.StimulusPeriod : 3000;
            double stimulusPeriodSecondsCast = stimulusPeriod / 1000.0;


            // EEGPlot needs to be initialized with refreshed viewModel
            EEGPlotContainerViewModel = new EEGPlotContainerViewModel(MaxModalityCount, stimulusPeriodSecondsCast);
            // A running count seeds the new plot; with no count yet, it shows the last stopped
            // run's count.
            EEGPlotContainerViewModel.NumberOfModalities = NumberOfModalities > 0 ? NumberOfModalities : _numberOfModalitiesAfterTaskCompletion;
            _eegService.EEGPlotContainer = new EEGPlotContainer
            {
                DataContext = EEGPlotContainerViewModel
            };

            _eegService.EEGPlotContainer.Show();
            PlayStopViewModel.ResetEEGPlotOpenProperty();
            // Closing the window clears the view model, which makes CanOpenEEGPlot true again.
            _eegService.EEGPlotContainer.Closed += (_, _) =>
            {
                EEGPlotContainerViewModel = null;
                PlayStopViewModel.ResetEEGPlotOpenProperty();
            };
        }

        public override void OpenMediaWindow()
        {
            // MediaWindow needs to be initialized with refreshed viewModel
            MediaRealtimeViewModel = new MediaRealtimeViewModel();
            ERPMediaRealtimeWindow = new ERPMediaRealtimeWindow(MediaRealtimeViewModel);

            ERPMediaRealtimeWindow.Show();
            PlayStopViewModel.ResetMediaWindowOpenProperty();
            (MediaRealtimeViewModel as NordenixDockingComponentBase)?.InvalidatePage();
            // Closing the window disposes and clears the view model, which makes
            // CanOpenMediaWindow true again.
            ERPMediaRealtimeWindow.Closed += (_, _) =>
            {
                MediaRealtimeViewModel.Dispose();
                MediaRealtimeViewModel = null;
                PlayStopViewModel.ResetMediaWindowOpenProperty();
            };
        }

        /// <summary>
        /// Replaces the EEG plot window with a fresh one from OpenEEGPlot at the same position and
        /// size. Closing the old window first runs its Closed handler, which clears the old view
        /// model before the new one is built.
        /// </summary>
        private void _prepareEEGPlot()
        {
            var left = _eegService.EEGPlotContainer.Left;
            var top = _eegService.EEGPlotContainer.Top;
            var width = _eegService.EEGPlotContainer.Width;
            var height = _eegService.EEGPlotContainer.Height;

            _eegService.EEGPlotContainer.Close();
            OpenEEGPlot();

            _eegService.EEGPlotContainer.Left = left;
            _eegService.EEGPlotContainer.Top = top;
            _eegService.EEGPlotContainer.Width = width;
            _eegService.EEGPlotContainer.Height = height;
            PlayStopViewModel.ResetEEGPlotOpenProperty();
            _eegService.EEGPlotContainer.Closed += (_, _) =>
            {
                EEGPlotContainerViewModel = null;
                PlayStopViewModel.ResetEEGPlotOpenProperty();
            };
        }

        /// <summary>
        /// Keeps the recording's save path as the run's temporary data file and counts one of the
        /// two events OnStop waits for.
        /// </summary>
        protected override void RecordingStarted(RecordingStartedArgs e)
        {
            _taskSummary.TaskDataTempFilePath = e.SavePath;

            _taskSummaryReady++;
        }

        /// <summary>
        /// Stores the run's modality results and counts the other event OnStop waits for.
        /// </summary>
        protected override void TaskCompleted(ERPTaskCompletedArgs e)
        {
            _taskSummary.TaskData = new ERPTaskMetaData { ModalityResults = e.ModalityResults };
            _taskSummaryReady++;
        }

        /// <summary>
        /// A stopped run is stored in the session once both its recording and its results
        /// arrived; a run stopped by an error (saveFile false) is dropped. Every run's count is kept
        /// for a reopened EEG plot and the next run counts from 0 (the open plot keeps its count).
        /// </summary>
        protected override void OnStop(bool saveFile)
        {
            _numberOfModalitiesAfterTaskCompletion = NumberOfModalities;
            _numberOfModalities = 0;
            if (!saveFile || _taskSummaryReady < 2)
                return;
            _dataService.SaveTaskRun(_taskSummary, TaskType);
            _taskCarriedOut = true;
            RaisePropertyChanged(nameof(Message));
        }

        protected override void TimeUpdated(RecordingTimeArgs e)
        {
            // Only a change in the whole-second value updates RecordLength; 3.2 and then 3.7 both
            // give 3, so the second call does nothing.
            if ((int)e.Seconds == _secondsPassed)
                return;

            _secondsPassed = (int)e.Seconds;
            RaisePropertyChanged(nameof(RecordLength));
        }

        protected override void ModalityFinished(ERPModalityFinishedArgs e)
        {
            if (!_firstModalArrived)
            {
                // The Cued scheme also records its period. For example, Cued with 1500 is stored
                // as "CuedGoNoGo, 1500 ms".
                _taskSummary.TaskScheme = SettingsService.ERPTaskScheme == ERPTaskScheme.CuedGoNoGo ?
                    $"{ERPTaskScheme.CuedGoNoGo}, {SettingsService.StimulusPeriod} ms" :
                    $"{SettingsService.ERPTaskScheme}";
                // The warning and ripple settings are read only at the first modality, so later
                // changes to them do not reach this run's summary.
                _taskSummary.IsWarningStimEnabled = SettingsService.IsWarningStimEnabled;
                _taskSummary.IsRippleEffectEnabled = SettingsService.IsRippleEffectEnabled;

                _firstModalArrived = true;
            }

            // The count rises before OnModalityFinished runs, so subclasses see the new value.
            NumberOfModalities++;
            RaisePropertyChanged(nameof(NumberOfModalities));

            OnModalityFinished();

            // The run stops when the count equals MaxModalityCount.
            if (NumberOfModalities == MaxModalityCount)
            {
                _stop();
            }
        }

        public override void Exit()
        {
            // If the recorded video file is not on disk, the summary is marked as having no video.
            ERPMediaRealtimeWindow?.Close();

            if (!File.Exists(RecordingService.RecordedVideoPath))
            {
                _taskSummary.VideoPath = string.Empty;
                _taskSummary.VideoSaveStatus = ERPSaveStatus.Empty;
            }

            // Without a saved run there is nothing to analyse, so the page returns to the
            // dashboard.
            if (!_taskCarriedOut)
            {
                RegionManager.RequestNavigate(RegionController.ContentRegion, NavigationController.NavigateToDashboard);
                return;
            }

            // The task type goes to the analysis page through the navigation parameters.
            var uri = NavigationController.NavigateToTaskAnalysis;
            var navigationParameters = new NavigationParameters {
                { NavigationController.TaskType, TaskType }
            };
            RegionManager.RequestNavigate(RegionController.ContentRegion, uri, navigationParameters);
        }

        /// <summary>
        /// After the base stop, the summary records the video path with status New, or an empty
        /// path with status Empty when no video path was recorded.
        /// </summary>
        public override void _stop()
        {
            base._stop();

            if (string.IsNullOrEmpty(RecordingService.RecordedVideoPath))
            {
                _taskSummary.VideoPath = string.Empty;
                _taskSummary.VideoSaveStatus = ERPSaveStatus.Empty;
                return;
            }

            _taskSummary.VideoPath = RecordingService.RecordedVideoPath;
            _taskSummary.VideoSaveStatus = ERPSaveStatus.New;
        }

        /// <summary>
        /// Both properties depend on the play state, so bindings are told to read them again.
        /// </summary>
        public override void PlayStopStateChanged()
        {
            base.PlayStopStateChanged();

            RaisePropertyChanged(nameof(ClickableAreaVisible));
            RaisePropertyChanged(nameof(Message));
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Sets the title only when the navigation carries a task type; it joins the session
            // name, ".erp - " and the subclass's task text.
            if (navigationContext.Parameters[NavigationController.TaskType] != null)
            {
                var title = _dataService.GetSessionName();
                title += ".erp - " + SessionTitleTaskText;
                ApplicationHelper.SetTitle(title);
            }

            WaitImagePaths = SettingsService.GetImagePaths(StimType.Wait);
            GoImagePaths = SettingsService.GetImagePaths(StimType.Go);
            NoGoImagePaths = SettingsService.GetImagePaths(StimType.NoGo);

            // This is true for every scheme except Cued, whose stimuli come from the wait lists.
            IsSimpleTaskScheme = ERPTaskScheme != ERPTaskScheme.CuedGoNoGo;
            // The wait stimulus counts as enabled for every scheme except SimpleGoNoGo. For SimpleGoNoGo
            // it follows the setting.
            IsWarningStimEnabled = ERPTaskScheme != ERPTaskScheme.SimpleGoNoGo || SettingsService.IsWarningStimEnabled;

            // A fresh visit starts with no saved run, so Message shows the start prompt again.
            _taskCarriedOut = false;

            RaisePropertyChanged(nameof(PlayStopState));
            RaisePropertyChanged(nameof(TasksColor));
            RaisePropertyChanged(nameof(IsRippleEffectEnabled));
            RaisePropertyChanged(nameof(ClickableAreaVisible));
            RaisePropertyChanged(nameof(Message));
            RaisePropertyChanged(nameof(MaxModalityCount));

            // update EEG Plot Container on the NEW TASK PAGE
            if (_eegService.EEGPlotContainer != null && _eegService.EEGPlotContainer.IsLoaded)
            {
                // _eegService persists, but eegPlotContainer gets destroyed when the page is replaced with task page
                //because EEGPlotContainer is another window, when exited from task analysis noew this is removed from dependency
                //so we need to set it again!
                _prepareEEGPlot();
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Clears the document service before the base navigation handling runs.
            _documentService.Reset();
            base.OnNavigatedFrom(navigationContext);

        }

    }
}
