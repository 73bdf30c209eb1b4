/*
 * Runs an ERP task recording by wrapping an ERPTaskController around the EEG data source chosen in
 * the device service. The caller first sets the task environment and the task settings;
 * PlayPauseOrResume then builds the controller on the first press and cycles between playing and
 * paused after that. StopAsync tears down the controller and source, stops any video, restarts or
 * stops hardware monitoring and returns to ready-to-play. Controller events are re-raised from
 * this service, and a task exception marks the run as cancelled, stops it and shows an error on
 * the UI dispatcher. The stopping flag is guarded by a lock because stops can come from controller
 * threads.
 */
#nullable disable
using System;
using System.Collections.Generic;
using SelbeLor.Interfaces;
using static System.Environment;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Prism.Ioc;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.Services.DSP;
using Zalbezo.Common.WinServices;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.ERPProcessing;
using Nordenix.CoreUtils.ErrorHandling;
using Nordenix.CoreUtils.LiveRecording;
using MelroTor.Presenter.Interfaces;
using MelroTor.Scenarios.Models;

namespace SelbeLor.Services
{
    public class ERPRecordingService : IERPRecordingService
    {
        #region Services (readonly)

        private readonly IDataProcessingService _dataProcessingService;
        private readonly IDeviceService _deviceService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ICommonSettingsService _settingsService;
        private readonly IVideoRecorderService _videoRecorderService;

        #endregion Services (readonly)

        /// <summary>
        /// Set only when video recording starts; it keeps the last path after a stop.
        /// </summary>
        public string RecordedVideoPath { get; private set; }

        #region Members

        /// <summary>
        /// Created per run in _initControl and set to null by StopAsync; null means no run is
        /// active.
        /// </summary>
        private ERPTaskController _control;
        private IEEGDataSource _source;
        /// <summary>
        /// Created only after the controller has started and the stream begins; cancelled and
        /// disposed in _disposeControl.
        /// </summary>
        private CancellationTokenSource _sourceCancellation;
        private ERPTaskSettings _taskSettings;
        private string[] _channelNames;
        private string _appName;
        private string _saveDirectoryPath;
        /// <summary>
        /// Stimulus presenter handed to each new controller; it must be set through
        /// SetTaskEnvironment before starting.
        /// </summary>
        private IERPStimulusPresenter _stim;

        /// <summary>
        /// Set by a task exception so that the StopAsync call that follows does not throw while the
        /// state is still being handled.
        /// </summary>
        private bool _isCancelled;
        /// <summary>
        /// Records whether this run started the video recorder, so StopAsync only stops a recorder
        /// it started.
        /// </summary>
        private bool _videoStarted;

        #endregion Members

        #region IRecordingService and IERPRecordingService members

        public event EventHandler RecordingErrorEvent;
        public event EventHandler<PlayStopStateEventModel> PlayStopStateChangedEvent;

        public event EventHandler<RecordingStartedArgs> RecordingStartedEvent;
        public event EventHandler<SignalUpdateArgs> SignalUpdateEvent;
        public event EventHandler<RecordingTimeArgs> TimeUpdateEvent;
        public event EventHandler<ERPModalityFinishedArgs> ModalityFinishedEvent;
        public event EventHandler<ERPTaskCompletedArgs> TaskCompletedEvent;

        public RecordingStartedArgs CurrentRecording { get; private set; }

        #endregion IRecordingService and IERPRecordingService members

        #region ctor

        /// <summary>
        /// All five services come from the static Prism container locator, so this must be
        /// constructed after the container is ready.
        /// </summary>
        public ERPRecordingService()
        {
            _dataProcessingService = Prism.Ioc.ContainerLocator.Container.Resolve<IDataProcessingService>();
            _deviceService = Prism.Ioc.ContainerLocator.Container.Resolve<IDeviceService>();
            _messageBoxService = Prism.Ioc.ContainerLocator.Container.Resolve<IMessageBoxService>();
            _settingsService = Prism.Ioc.ContainerLocator.Container.Resolve<ICommonSettingsService>();
            _videoRecorderService = Prism.Ioc.ContainerLocator.Container.Resolve<IVideoRecorderService>();
        }

        #endregion ctor

        #region Private Properties

        private bool _isDeviceSelectionTypePlayback //workaround call
            => _deviceService.SelectedEEGSource == EEGDeviceSelectionType.Playback;

        #endregion Private Properties

        #region IERPRecordingService Methods

        /// <summary>
        /// Video is never recorded for playback sources, even when the setting is on.
        /// </summary>
        public bool CanSaveVideo()
        {
            //if video cam not exist, _settings.SaveVideo always false, just for safety
            return _settingsService.SaveVideo && !_isDeviceSelectionTypePlayback;
        }

        /// <summary>
        /// Must be called before PlayPauseOrResume, because _initControl uses the save directory,
        /// app name and presenter to build the session folder and controller.
        /// </summary>
        public void SetTaskEnvironment(string appName, string saveDirectoryPath, IERPStimulusPresenter stim)
        {
            _appName = appName;
            _saveDirectoryPath = saveDirectoryPath;
            _stim = stim;
        }

        public void SetTaskSettings(ERPTaskSettings taskSettings)
        {
            _taskSettings = taskSettings;
        }

        public double AllocationTime { get; set; }
        /// <summary>
        /// Builds the controller settings from _taskSettings and the current device selection,
        /// creates the controller and subscribes to its events. It throws when a non-playback
        /// source is chosen and no device is available, and turns an ArgumentException from the
        /// controller constructor into a Nordenix exception after disposing the source.
        /// </summary>
        private void _initControl()
        {

            if (_deviceService.SelectedEEGSource != EEGDeviceSelectionType.Playback &&
                !_deviceService.AnyDeviceAvailable)
            {
                throw LiveRecordingException.NoDevice();
            }

            var settings = _taskSettings;
            // Also returns the sampling rate through the out parameter, which feeds SamplingRate
            // below.
            _source = _deviceService.GetSelectedDataSource(false, out var samRate);

            var names = _deviceService.GetChannels();

            _channelNames = names.ToArray();


            // A timestamp suffix to the second keeps the stream names of different runs on the
            // same machine apart.
            var sSuffix = DateTime.Now.ToString("yyyyMMddHHmmss");
            // The same marker stream name is used for the marker list, the task markers and the
            // predefined markers below, so all markers go to one stream.
            var sInMarkerStreamName = MachineName + "ERPTaskMarker" + sSuffix;

            var montage = settings.MontageOptions;

            ERPTaskControllerSettings controlSettings = new ERPTaskControllerSettings
            {
                SamplingRate = samRate,

                //LSL
                ChannelLabels = names,

                //Save
                SessionFolder = RecordingSessionFolderHelper.Create(_saveDirectoryPath, _appName, settings.SessionName),

                Save = settings.Save,

                MarkerStreamNames = new List<string>() { sInMarkerStreamName },
                TaskMarkerStreamName = sInMarkerStreamName,
                PredefinedMarkerStreamName = sInMarkerStreamName,

                MontageType = montage.MontageType,
                AverageReferenceExcludedChannels = new System.Collections.Generic.List<int>(),
                MontageOutputSetting = montage.OutputSetting.DeepCopy(),

                FilterSettings = settings.DigitalFiltering,
                BypassFiltering = false,

                TaskSettings = new ERPTaskRunnerSettings
                {
                    ERPTaskScheme = settings.ERPTaskScheme,
                    StimulationEnables = settings.StimulationEnables,
                    GoProbability = settings.GoProbability,
                    VisualStimProbability = settings.VisualStimProbability,
                    WarningOrStimTime = settings.StimDurationTime,
                    OddBallPeriod = _settingsService.StimulusPeriod,
                    NoMouseClickThreshold = _settingsService.NoMouseClickThreshold,
                }
            };


            // Device and playback sources publish their own signal stream under a new name, while
            // a stream source reuses the selected stream's name and is not republished.
            if (_deviceService.SelectedEEGSource != EEGDeviceSelectionType.LSLSource)
            {
                //EEG from the device
                controlSettings.SignalStreamName = MachineName + "MelroTor" + sSuffix;
                controlSettings.PublishSignalToLsl = true;
                controlSettings.ChannelMapInfo = NFChannelMapInfo.FromChannelNameList(names);
            }
            else
            {
                //EEG from a stream, note that "source" is not always LSL!. It can be Shortream etc.\

                var streamToPlot = _deviceService.GetSelectedStreamToPlot();

                controlSettings.SignalStreamName = streamToPlot.Name;
                controlSettings.PublishSignalToLsl = false;

                //If LSL: include additional streams from the same source
                controlSettings.AdditionalLslStreamsToRecord = _deviceService.GetSelectedStreamDevices()
                    .Select(stream => stream.Name).Where(name => name != streamToPlot.Name).ToList(); ;

                controlSettings.ChannelMapInfo = _deviceService.LSLChannelMapInfo.GetNFChannelMapInfo();
            }

            try
            {
                _control = new ERPTaskController(_source, controlSettings, new ADSPService(), new MultimediaTimer(), _stim);
            }
            catch (ArgumentException e)
            {
                // The source was already opened by GetSelectedDataSource, so it is released here
                // before the error is rethrown.
                _source.Dispose();
                _source = null;
                throw ExceptionHelper.CreateNFException(e.Message);
            }

            // Cleared for each new run so that a previous task exception does not affect the next
            // stop.
            _isCancelled = false;
            _control.TaskExceptionEvt += _controlOnTaskException;

            _control.RecordingStarted += _controlOnRecordingStarted;
            _control.SignalUpdate += _controlOnSignalUpdate;
            _control.TimeUpdate += _controlOnTimeUpdate;
            _control.ModalityFinished += _controlOnModalityFinished;
            _control.TaskCompleted += _controlOnTaskCompleted;
        }

        /// <summary>
        /// Releases the controller, cancels and disposes the source stream and clears the source;
        /// it is also reached after a failed start, where the controller or source may be null.
        /// </summary>
        private void _disposeControl()
        {
            ERPTaskController control = _control;

            if (control != null)
            {
                control!.Dispose();

                _control.TaskExceptionEvt -= _controlOnTaskException;

                _control.RecordingStarted -= _controlOnRecordingStarted;
                _control.SignalUpdate -= _controlOnSignalUpdate;
                _control.TimeUpdate -= _controlOnTimeUpdate;
                _control.ModalityFinished -= _controlOnModalityFinished;
                _control.TaskCompleted -= _controlOnTaskCompleted;
            }

            // The stream is cancelled before the source is disposed, and the token source is
            // disposed last.
            _sourceCancellation?.Cancel();
            _source?.Dispose();
            _sourceCancellation?.Dispose();
            _sourceCancellation = null;

            _source = null;

        }



        private void _controlOnRecordingStarted(object sender, RecordingStartedArgs e)
        {
            // Keeps the latest start arguments so that they can be read through CurrentRecording
            // after the event.
            CurrentRecording = e;
            RecordingStartedEvent?.Invoke(this, e);
        }

        private void _controlOnSignalUpdate(object sender, SignalUpdateArgs e)
        {
            SignalUpdateEvent?.Invoke(this, e);
        }

        private void _controlOnTimeUpdate(object sender, RecordingTimeArgs e)
        {
            TimeUpdateEvent?.Invoke(this, e);
        }

        private void _controlOnModalityFinished(object sender, ERPModalityFinishedArgs e)
        {
            ModalityFinishedEvent?.Invoke(this, e);
        }

        private void _controlOnTaskCompleted(object sender, ERPTaskCompletedArgs e)
        {
            TaskCompletedEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Runs on the controller's thread: it marks the run as cancelled so that StopAsync skips
        /// its state check, raises the error event, and queues the message box on the UI
        /// dispatcher.
        /// </summary>
        private void _controlOnTaskException(object sender, TaskExceptionEventArgs e)
        {
            _isCancelled = true;
            //transfer Cxception to dispatch and show it on UI
            var notification = SpecialExceptionUserNotifications.FindSpecialException(e.Ex);
            Exception ex = e.Ex;
            StopAsync(); //This handler is an event handler from the same control that is being stopped, so we must return first to escape its thread
            RecordingErrorEvent?.Invoke(this, EventArgs.Empty);
            // A recognized exception shows its prepared message; any other one is logged for
            // diagnostics and shown with its formatted text.
            if (notification != null)
                Application.Current?.Dispatcher.InvokeAsync(() => _messageBoxService.ShowError(notification.UserMsg, notification.Caption));
            else
            {
                NordenixLogHelper.LogForDiagnosticsAsync(ex, "Task Exception", true, null, true);
                Application.Current?.Dispatcher.InvokeAsync(() =>
                {
                    string s = ex.FormatExceptionString();
                    _messageBoxService.ShowError(s, "Oops!!! Santa Barbara, we have a problem.");
                });
            }
        }

        /// <summary>
        /// Jumps to a specific time when TimeUpdate (also file) event is triggered
        /// </summary>
        /// <param name="value">desired jump time in seconds</param>
        public void JumpToSpecificTimeInPlayback(double value)
        {
            //not applicable since playback is disabled for ERP
            return;
        }

        /// <summary>
        /// Sends a predefined marker
        /// </summary>
        public void SendPredefinedMarker(PredefinedMarkerRequest request)
        {
            // Does nothing when no run is active.
            _control?.SendPredefinedMarker(request);
        }

        /// <summary>
        /// Cancels last predefined marker
        /// </summary>
        public void CancelLastPredefinedMarker()
        {
            _control?.CancelLastPredefinedMarker();
        }

        #endregion IERPRecordingService Methods

        #region IRecordingService methods

        private readonly object _stoppingLock = new();
        private bool _stopping;
        /// <summary>
        /// Reads the flag under the same lock that StopAsync uses when it sets and clears it around
        /// disposal and video stop.
        /// </summary>
        public bool IsStopping
        {
            get
            {
                bool s = false;
                lock (_stoppingLock)
                    s = _stopping;
                return s;
            }

        }

        /// <summary>
        /// True when playing and also when paused; false only in ready-to-play.
        /// </summary>
        public bool IsPlaying => !(_playStopState == PlayStopState.ReadyToPlay);



        private PlayStopState _playStopState = PlayStopState.ReadyToPlay;

        /// <summary>
        /// One button cycles the state: ready-to-play starts a new run, paused resumes and playing
        /// pauses. The state-changed event is raised with old and new state after any transition,
        /// and is skipped on the early returns when the device check or initialization fails.
        /// </summary>
        public PlayStopState PlayPauseOrResume()
        {
            var oldState = _playStopState;

            if (_playStopState == PlayStopState.ReadyToPlay)// Start
            {
                //multi-devices check
                if (_deviceService.SelectedEEGSource == EEGDeviceSelectionType.Nordenix)
                {

                    //if there is no Q21 or pcan interface - error
                    var q21Devices = _deviceService.GetQ21EEGDevices();
                    // For the Nordenix source an empty device list stops the start here with an
                    // error message and the state unchanged.
                    if (q21Devices.Count <= 0)
                    {
                        _messageBoxService.ShowError("Streaming failed to start: No available PCAN interfaces found.\n" +
                                                     "Please make sure that the device is connected to the computer, is turned on, \n" +
                                                     "and is not currently in use by any other software.");
                        return _playStopState;
                    }

                }
                try
                {
                    _initControl();
                }
                catch (Exception ex)
                {
                    // Initialization errors are caught here; each exception decides whether it is
                    // logged and whether it is shown to the user.
                    if (ex.SendDiagnostics())
                    {
                        NordenixLogHelper.LogForDiagnosticsAsync(ex, "Task Initialization Error", true, null, true);
                    }
                    if (ex.ShowMessageToUser())
                    {
                        _messageBoxService.ShowError(ex.Message, "Task Initialization Error");
                    }
                }

                // A failed initialization leaves _control null, because StopAsync clears it, so
                // the method returns without changing state.
                if (_control == null)
                    return _playStopState;

                // The controller is started before the source stream, so it is subscribed when the
                // first samples arrive.
                _control.Start();
                _sourceCancellation = new CancellationTokenSource();
                _source.StartEEGStream(_sourceCancellation);

                if (CanSaveVideo())
                {
                    string sSessionFolder = _control.SessionFolder;
                    string videoName = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                    // The video file goes in the controller's session folder, named by date and
                    // time to the second with an .avi extension added.
                    RecordedVideoPath = Path.ChangeExtension(Path.Combine(sSessionFolder, videoName), ".avi");
                    _videoRecorderService.Start(RecordedVideoPath);
                    _videoStarted = true;
                }

                _playStopState = PlayStopState.Playing;
            }
            else if (_playStopState == PlayStopState.Paused)
            {//Resume
                if (CanSaveVideo())
                    _videoRecorderService.Resume();
                // Resume wakes the source before the controller, the reverse of the pause order
                // below.
                _source.Resume();
                _control.Resume();
                _playStopState = PlayStopState.Playing;
            }
            else if (_playStopState == PlayStopState.Playing)
            {//Pause
                if (CanSaveVideo())
                    _videoRecorderService.Pause();
                _control.Pause();
                _source.Pause();
                _playStopState = PlayStopState.Paused;
            }

            PlayStopStateChangedEvent?.Invoke(this, new PlayStopStateEventModel(oldState, _playStopState));
            return _playStopState;
        }

        /// <summary>
        /// Stops the current run and returns to ready-to-play. Outside a task exception, calling it
        /// in ready-to-play throws. The controller and source are disposed before the video is
        /// stopped, and the stopping flag covers both steps.
        /// </summary>
        public async Task<PlayStopState> StopAsync()
        {
            bool isCancelled = IsCancelled();
            if (!isCancelled)
            {
                if (_playStopState == PlayStopState.ReadyToPlay)
                {
                    throw new Exception("Stop pressed while in playing mode");
                }
            }

            lock (_stoppingLock)
                _stopping = true;

            _disposeControl();
            _control = null;
            if (_videoStarted)
            {
                _videoStarted = false;
                try
                {
                    // A video stop failure is logged and shown, but the stop continues and the
                    // state still resets.
                    await _videoRecorderService.StopAsync();
                }
                catch (Exception ex)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "_videoRecorderService StopAsync error", true, null, true);
                    _messageBoxService.ShowError("Failed to stop and save the video.", "Video Stop Error");
                }
            }

            lock (_stoppingLock)
                _stopping = false;

            // Hardware monitoring is switched on a background task and not awaited, so the state
            // can return to ready-to-play before it finishes.
            Task.Run(() =>
            {
                var commonSettingsService = Prism.Ioc.ContainerLocator.Container.Resolve<ICommonSettingsService>();

                if (commonSettingsService.IsEnableAutoDetectionOfHardware)
                {
                    _deviceService.StartMonitoring();
                }
                else
                {
                    _deviceService.StopMonitoring();
                }
            });

            _playStopState = PlayStopState.ReadyToPlay;

            // The event is raised synchronously on the UI dispatcher and always reports Playing as
            // the old state, even when the run was paused.
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                PlayStopStateChangedEvent?.Invoke(this, new PlayStopStateEventModel(PlayStopState.Playing, _playStopState));
            });

            return _playStopState;
        }

        public string[] GetChannelNames()
        {
            return GetChannelNames(true);
        }

        /// <summary>
        /// Returns the names captured in the last _initControl; before any run it returns an array
        /// with one empty element.
        /// </summary>
        public string[] GetChannelNames(bool includeHR)
        {
            var ch = _channelNames;

            return ch ?? new string[] { string.Empty };
        }

        public PlayStopState GetPlayStopState()
        {
            return _playStopState;
        }
        public void ReloadProperties()
        {
        }

        /// <summary>
        /// Stays true after a task exception until the next _initControl clears it.
        /// </summary>
        public bool IsCancelled()
        {
            return _isCancelled;
        }

        #endregion IRecordingService methods

        #region Public Properties

        public bool HasHeartData => _deviceService.HasHeartData;

        /// <summary>
        /// Official method to fetch appropriate montage setting.
        /// </summary>
        public Nordenix.CoreUtils.DataProcessing.MontageOptions MontageOptions => _dataProcessingService.MontageOptions;

        /// <summary>
        /// Official method to fetch appropriate filtering setting.
        /// </summary>
        public BasicFilteringOptions FilteringOptions => _dataProcessingService.FilteringOptions;

        #endregion Public Properties

        /// <summary>
        /// Forwards the subject's response to the running controller; does nothing when no run is
        /// active.
        /// </summary>
        public void SubjectClicked(object value)
        {
            _control?.SubjectClicked();
        }
    }
}
