/*
 * Drives a toolbar that starts, pauses, resumes and stops a recording through a recording service
 * resolved from the container. It exposes the button icon, tooltip, enabled state, allocated time
 * and elapsed length for binding. The play/stop state is never stored here: every property reads
 * it from the service, so each transition must be followed by property-change notifications. When
 * the service reports a start, device details are captured into initial data; when a stop
 * completes, that data is inserted into the view manager and RecordingEnded is published. Time
 * updates refresh the elapsed length and trigger an automatic stop once the allocated minutes are
 * reached, while device, playback-option, mode and document events recompute the allocation and
 * the play button's state.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.LiveRecording;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Common.Scenarios.Helpers;
using MelroTor.Presenter.Interfaces;
using MelroTor.Presenter.Models.ServiceDtos;
using MelroTor.Scenarios.Models;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.ViewModels.Base;
using MelroTor.WPF.ViewModels.Tabulars;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.ViewModels;
using Zalbezo.Common.Windows;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.Common.WPF.Controls.Popups;
using Zalbezo.Common.WPF.Helpers;
using MelroTor.WPF.Interfaces;
using MelroTor.WPF.Models.Events;
using Prism.Commands;
using Prism.Ioc;

namespace MelroTor.WPF.ViewModels.ToolbarTrays
{
    /// <summary>
    /// Recording Toolbar
    /// </summary>
    public class RecordingToolbarViewModel : MelroTorViewComponent<NFViewManagerBase>
    {
        // default prism constructor for DI
        public RecordingToolbarViewModel()
        {
            // Services come from the global container locator, so the container must already be
            // set up when this constructor runs.
            _dockingLayout = ContainerLocator.Current.Resolve<IDockingLayout>();

            _recordingService = ContainerLocator.Current.Resolve<IRecordingService>();
            _recordingService.RecordingStartedEvent += _recordingService_RecordingStartedEvent;
            // The async handler is wrapped in a lambda the event sees as returning void, so the
            // service does not wait for the handler to finish.
            _recordingService.TimeUpdateEvent += async (s, e) => await _recordingService_TimeUpdateEvent(s, e);
            _recordingService.RecordingErrorEvent += RecordingServiceOnRecordingErrorEvent;

            _deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
            _deviceService.PlaybackOptionsChanged += _deviceService_PlaybackOptionsChanged;

            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
           

            // This must come after the recording service is resolved, because the setter writes
            // the value to it and publishes it in seconds (10 minutes becomes 600).
            AllocatedTime = 10;

            // Sets the initial icon, tooltip and dependent notifications from whatever state the
            // service is already in.
            _playStopStateChanged();

            PlayPauseOrResumeCommand = new DelegateCommand(PlayPauseOrResume);
            StopCommand = new DelegateCommand(async () => await StopHandler());
        }

        private readonly IRecordingService _recordingService;
        private readonly IDeviceService _deviceService;
        private readonly IDockingLayout _dockingLayout;
        private readonly ICommonSettingsService _settingsService;
        /// <summary>
        /// Device and file details captured when a recording starts; _saveRecording consumes them
        /// and clears this field.
        /// </summary>
        private RecordingInitialData _initialData;
        /// <summary>
        /// Recording length limit in minutes.
        /// </summary>
        private double _allocatedTime;
        /// <summary>
        /// Whole seconds elapsed as last reported by the service; reset to 0 when a stop begins.
        /// </summary>
        private int _secondsPassed;
        /// <summary>
        /// Prevents more than one automatic stop from being scheduled while time updates keep
        /// arriving past the limit; cleared again when a recording is running.
        /// </summary>
        private bool _isAutoStopHandling;
        /// <summary>
        /// Session-only choice from the "don't show again" checkbox; once true, the prompt is
        /// skipped and the last _closeAnalysisWindows answer is reused.
        /// </summary>
        private bool _doNotShowAnalysisWindowOpenWarning { get; set; }
        private bool _closeAnalysisWindows { get; set; }

        public bool IsRecordingMode
        {
            get
            {
                return ViewManager.IsRecordingMode;
            }
        }

        public bool IsPlaybackInRecordingMode
        {
            get
            {
                // True only when playback is the selected source and the view is in recording mode.
                return _deviceService.SelectedEEGSource == EEGDeviceSelectionType.Playback &&
                       IsRecordingMode;
            }
        }

        public bool IsEnablePlay { get; set; }

        public string PlayButtonToolTip { get; set; } = "Start New Recording";

        /// <summary>
        /// Service errors are marshalled to the UI thread and trigger a stop that still saves what
        /// was recorded; failures of that stop are logged and shown.
        /// </summary>
        private void RecordingServiceOnRecordingErrorEvent(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.InvokeAsync(async () =>
                           {
                               try
                               {
                                   await StopAsync(true);
                               }
                               catch (Exception ex)
                               {
                                   await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Stop failed after recording error.");
                                   MessageBoxService.ShowError(ExceptionHelper.FormatExceptionString(ex));
                               }
                           });
        }

        private void _deviceService_PlaybackOptionsChanged(object sender, PlaybackOptionsChangedArgs e)
        {
            if (e.IsPlayback)
            {
                // The total length is divided by 60 to get minutes, e.g. 1800 becomes an
                // allocation of 30.
                AllocatedTime = e.TotalTimeLength / 60.0;
                // The AllocatedTime setter raises no change notification itself, so callers raise
                // it explicitly.
                RaisePropertyChanged(nameof(AllocatedTime));
                RaisePropertyChanged(nameof(IsTimeSetEnabled));
            }
            else
            {
                // Leaving playback resets the limit to the default of 10 minutes.
                AllocatedTime = 10;
                RaisePropertyChanged(nameof(AllocatedTime));
                RaisePropertyChanged(nameof(IsTimeSetEnabled));
            }
        }

        protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
            {
                // A mode change alters the icon, tooltip and enabled state of the play button.
                UpdateIsEnablePlay();
            }

            if (eventArgs.EventType == InterComponentEventType.DocumentOpened)
            {
                // An opened document's total length is converted to minutes; the setter also
                // pushes it to the recording service and other components.
                var oldTime = ViewManager.GetTotalLength();
                AllocatedTime = oldTime / 60.0;
                RaisePropertyChanged(nameof(AllocatedTime));
            }
        }

        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == CommonInterComponentEventType.SelectedDeviceChanged)
            {
                UpdateIsEnablePlay();
            }
        }

        /// <summary>
        /// Play is enabled when any device is available or when playback is selected in recording
        /// mode.
        /// </summary>
        private void UpdateIsEnablePlay()
        {
            var anyDeviceAvailable = _deviceService.AnyDeviceAvailable;
            // Pause icon while playing, play icon for playback in recording mode, otherwise the
            // record icon; the same choice is made in _playStopStateChanged.
            PlayPauseButtonIcon = this._playStopState == PlayStopState.Playing ? "Solid_Pause" : IsPlaybackInRecordingMode ? "Solid_Play" : "Solid_RecordVinyl";
            IsEnablePlay = anyDeviceAvailable || IsPlaybackInRecordingMode;
            UpdatePlayButtonTooltip();
            RaisePropertyChanged(nameof(PlayPauseButtonIcon));
            RaisePropertyChanged(nameof(IsEnablePlay));
        }

        private void UpdatePlayButtonTooltip()
        {

            // Checks run in priority order: playing first, then a missing device unless playback
            // is selected, then not being in recording mode, then playback versus a new recording.
            if (this._playStopState == PlayStopState.Playing)
            {
                PlayButtonToolTip = "Pause";
            }
            else if (!_deviceService.AnyDeviceAvailable && _deviceService.SelectedEEGSource != EEGDeviceSelectionType.Playback)
            {
                PlayButtonToolTip = "Select device to start new recording";
            }
            else if (!IsRecordingMode)
            {
                PlayButtonToolTip = "You can not start a new recording, because there is already recorded data. Goto Menu->Recording->New to start a new recording.";
            }
            else if (_deviceService.SelectedEEGSource == EEGDeviceSelectionType.Playback)
            {
                PlayButtonToolTip = "Start Playback";
            }
            else
            {
                PlayButtonToolTip = "Start New Recording";
            }
            RaisePropertyChanged(nameof(PlayButtonToolTip));
        }

        public DelegateCommand PlayPauseOrResumeCommand { get; }
        public DelegateCommand StopCommand { get; }

        /// <summary>
        /// Always read live from the service, so it can never go stale here, but nothing is
        /// notified when it changes.
        /// </summary>
        private PlayStopState _playStopState
        {
            get
            {
                return _recordingService.GetPlayStopState();
            }
        }

        /// <summary>
        /// Before a start, open analysis containers may be closed according to the user's answer;
        /// the service then decides whether to start, pause or resume.
        /// </summary>
        private void PlayPauseOrResume()
        {
            NordenixLogHelper.AddUserAction(nameof(PlayPauseOrResume));

            try
            {
                var analysisWindowsOpened = DocumentComponentHelper.GetOpenedDocuments().OfType<IAnalysisContainer>().Any();
                // Only a start from ReadyToPlay looks for analysis windows; pause and resume skip
                // the prompt.
                if (_playStopState == PlayStopState.ReadyToPlay && analysisWindowsOpened)
                {
                    if (!_doNotShowAnalysisWindowOpenWarning)
                    {
                        var dialogResult = MessageBoxService.ShowYesNoShowAgainPrompt(
                                                                                                            "One or more analysis windows are open. Do you" +
                                                                                                            " want to close the analysis windows when recording? This may reduce processing" +
                                                                                                            " load and improve recording performance. ",
                                                                                                            "Analysis Window(s) are Open",
                                                                                                            Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question,
                                                                                                            "Don't Show me again for this session",
                                                                                                            out var doNotShowAgain);
                        _closeAnalysisWindows = dialogResult == Zalbezo.Common.DataTypes.Enums.CustomDialogResults.Yes;
                        _doNotShowAnalysisWindowOpenWarning = doNotShowAgain;
                    }

                    // With the warning suppressed, the stored answer still applies, so an earlier
                    // Yes keeps closing analysis windows on each later start.
                    if (_closeAnalysisWindows)
                    {
                        _dockingLayout.RemoveContainerFromType(typeof(IAnalysisContainer));
                    }
                }

                _recordingService.PlayPauseOrResume();
            }
            catch (Exception e)
            {
                // The state is read again after the failure: if it is still ReadyToPlay the error
                // came from starting, otherwise from pausing or resuming.
                if (_playStopState == PlayStopState.ReadyToPlay)
                {
                    // Live recording exceptions show their own message and are logged only when
                    // they ask to be.
                    var liveException = e as LiveRecordingException;
                    if (liveException != null)
                    {
                        MessageBoxService.ShowError(liveException.Message, @"Task Initialization Error");
                        if (liveException.ShallLog)
                        {
                            NordenixLogHelper.LogForDiagnosticsAsync(e, @"Task Initialization Error");
                        }
                    }
                    else if (e.Message.Contains("Bus error", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Other start errors are classified by a case-insensitive substring of
                        // their message.
                        MessageBoxService.ShowError("Device Connection Error. Is the device still powered on?", @"Connection Error");
                    }
                    else if (e.Message.Contains("No Nordenix device found", StringComparison.InvariantCultureIgnoreCase))
                    {
                        MessageBoxService.ShowError(e.Message, @"Connection Error");
                    }
                    else
                    {
                        NordenixLogHelper.LogForDiagnosticsAsync(e, @"Task Initialization Error");
                        MessageBoxService.ShowError(ExceptionHelper.FormatExceptionString(e), @"Task Initialization Error");
                    }
                }
                else
                {
                    NordenixLogHelper.LogForDiagnosticsAsync(e, @"Task Pause/Resume Error");
                    MessageBoxService.ShowError(ExceptionHelper.FormatExceptionString(e));
                }
            }
            // Runs even after a failure, so icon, tooltip and bindings reflect whatever state the
            // service ended in.
            _playStopStateChanged();
        }

        /// <summary>
        /// Stops and saves on user request; every exception is reported here so none leave the
        /// command.
        /// </summary>
        private async Task StopHandler()
        {
            NordenixLogHelper.AddUserAction("User pressed stop button.");
            try
            {
                await StopAsync(true);
            }
            catch (IOException e)
            {
                // IOExceptions with any other message are logged and shown to the user.
                if (e.Message.Contains("XDF file does not contain"))
                {
                    // An IOException with this text is shown as a short hint about amplifier power
                    // or connection instead of the full exception.
                    MessageBoxService.ShowError(
                        "no data recorded. Please check amp power / connection.", "Acquisition Error");
                }
                else
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(
                    e, "Stop failed when pressed stop button.", false);
                    MessageBoxService.ShowError(ExceptionHelper.FormatExceptionString(e));
                }
            }
            catch (Exception ex)
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(
                ex, "Stop failed when pressed stop button.", false);
                MessageBoxService.ShowError(ExceptionHelper.FormatExceptionString(ex));
            }
        }

        /// <summary>
        /// Does nothing if no recording is running. Otherwise it resets the elapsed display, shows
        /// a non-blocking progress popup, stops the service on a worker thread, closes the popup,
        /// refreshes state and optionally saves.
        /// </summary>
        private async Task StopAsync(bool saveRecording = true)
        {
            if (_playStopState == PlayStopState.ReadyToPlay)
            {
                return;
            }

            // Reset before stopping, so RecordLength reads 00:00:00 while the stop runs.
            _secondsPassed = 0;
            RaisePropertyChanged(nameof(RecordLength));

            CircularProgressBarPopup progressBar = null;

            // The popup is created on the dispatcher thread; the captured variable lets the worker
            // close it later.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                progressBar = new CircularProgressBarPopup(string.Empty, "Stopping Recording...");
                progressBar.ShowProgressDoNotBlockThread();
            });

            // The service stop runs off the UI thread so the popup stays responsive.
            await Task.Run(
                async () =>
                {
                    try
                    {
                        await _recordingService.StopAsync();
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // The popup is closed whether or not the stop threw; an exception then
                        // propagates and skips the state refresh and save below.
                        if (progressBar != null)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                                                                {
                                                                    progressBar?.StopProgress();
                                                                });
                        }
                    }
                });

            _playStopStateChanged();
            if (saveRecording)
            {
                _saveRecording();
            }
        }


        public string PlayPauseButtonIcon { get; set; }
        /// <summary>
        /// True in every state except ReadyToPlay, so any state other than Playing also counts.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return _playStopState != PlayStopState.ReadyToPlay;
            }
        }




        /// <summary>
        /// Must be called after each possible state change because the state lives in the service.
        /// While not ReadyToPlay it publishes RecordingStarted, so this also fires after a pause or
        /// resume.
        /// </summary>
        private void _playStopStateChanged()
        {
            PlayPauseButtonIcon = this._playStopState == PlayStopState.Playing ? "Solid_Pause" : IsPlaybackInRecordingMode ? "Solid_Play" : "Solid_RecordVinyl";
            RaisePropertyChanged(nameof(IsTimeSetEnabled));
            RaisePropertyChanged(nameof(IsPlaying));
            RaisePropertyChanged(nameof(PlayPauseButtonIcon));
            if (IsPlaying)
            {
                EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs() { EventType = InterComponentEventType.RecordingStarted });
                // Re-arms the automatic stop for the current run.
                _isAutoStopHandling = false;
            }

            UpdatePlayButtonTooltip();
        }

        /// <summary>
        /// Hands the captured start data to the view manager, adds the recorded video when the
        /// service can save one, and publishes RecordingEnded even when insertion fails.
        /// </summary>
        private void _saveRecording()
        {
            // This relies on _initialData having been set by the RecordingStartedEvent handler. If
            // that event carried no save path, _initialData is null and nothing is inserted.
            if (_initialData == null)
            {
                EEGPrismHelper.PublishInterComponentEvent(this.EventAggregator, InterComponentEventType.RecordingEnded, null);
                return;
            }

            // The temporary file path becomes the current recording path before the data is
            // inserted.
            ApplicationHelper.SetCurrentRecordingFilePath(_initialData.TempFilePath);

            try
            {
                ViewManager.InsertRecordingData(_initialData);
                ViewManager.ApplyPredefinedMarkerColors();
                if (_recordingService.CanSaveVideo())
                {
                    // The video's duration is measured from the recorded file, with an offset of
                    // 0.
                    var videoPath = this._recordingService.RecordedVideoPath;
                    var recordedVideo = new MediaDefinition()
                                        {
                                            FilePath = videoPath,
                                            Name = "Recorded",
                                            Offset = 0,
                                            VideoLength = VideoHelpers.GetVideoDuration(videoPath)
                                        };
                    ViewManager.AddMediaDefinition(recordedVideo);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Cleared even on failure, so a later stop cannot insert the same start data
                // again.
                _initialData = null;
                EEGPrismHelper.PublishInterComponentEvent(this.EventAggregator, InterComponentEventType.RecordingEnded, null);
            }
        }


        /// <summary>
        /// The time limit can only be changed while nothing is running.
        /// </summary>
        public bool IsTimeSetEnabled
        {
            get
            {
                return !IsPlaying;
            }
        }

        /// <summary>
        /// Stored in minutes; the service receives minutes, while other components receive seconds,
        /// e.g. 10 becomes 600.
        /// </summary>
        public double AllocatedTime
        {
            get => _allocatedTime;
            set
            {
                _allocatedTime = value;
                _recordingService.AllocationTime = value;

                EEGPrismHelper.PublishInterComponentEvent(this.EventAggregator, InterComponentEventType.AllocationTimeChanged, value * 60);
            }
        }

        public string RecordLength
        {
            // Formats whole seconds as hh:mm:ss, e.g. 125 gives 00:02:05.
            get => TimeSpan.FromSeconds(_secondsPassed).ToString();
        }

        private async Task _recordingService_TimeUpdateEvent(object sender, RecordingTimeArgs e)
        {
            // Ignored unless the state is Playing, so no other state updates the length or
            // triggers an automatic stop.
            if (_playStopState != PlayStopState.Playing)
            {
                return;
            }


            // Fractions are truncated, so the length notification fires at most once per whole
            // second.
            var seconds = (int)e.Seconds;

            if (seconds != _secondsPassed)
            {
                _secondsPassed = seconds;
                RaisePropertyChanged(nameof(RecordLength));
            }

            // An automatic stop happens once elapsed seconds reach the allocation: with 10 minutes
            // it triggers at 600 seconds.
            if (_secondsPassed >= AllocatedTime * 60)
            {
                // Updates that arrive before the scheduled stop finishes return here.
                if (_isAutoStopHandling)
                {
                    return;
                }

                _isAutoStopHandling = true;

                // The stop runs on the UI thread, where the progress popup and message boxes are
                // created.
                await Application.Current.Dispatcher.InvokeAsync(async () =>
                                                                 {
                                                                     try
                                                                     {
                                                                         await StopAsync(true);
                                                                         MessageBoxService.ShowInformation("Recording Completed");
                                                                     }
                                                                     catch (Exception ex)
                                                                     {
                                                                         await NordenixLogHelper.LogForDiagnosticsAsync(ex,
                                                                             $@"Stop failed after set recording time elapsed. Set recording time was:{AllocatedTime} minutes.");
                                                                         MessageBoxService.ShowError(ExceptionHelper.FormatExceptionString(ex));
                                                                     }
                                                                 });
            }
        }

        /// <summary>
        /// Captures device type and serial number at start time. Without a save path nothing is
        /// captured, and exceptions thrown here propagate back into the event raiser.
        /// </summary>
        private void _recordingService_RecordingStartedEvent(object sender, RecordingStartedArgs e)
        {
            if (e.SavePath == null)
            {
                return;
            }

            string deviceType;
            string serialNumber;

            // Playback uses a fixed label for both fields.
            if (_deviceService.SelectedEEGSource == EEGDeviceSelectionType.Playback)
            {
                deviceType = "playback";
                serialNumber = "playback";
            }
            else if (_deviceService.SelectedEEGSource == EEGDeviceSelectionType.Nordenix)
            {
                var eegDevices = _deviceService.GetQ21EEGDevices();
                if (eegDevices == null)
                {
                    throw new Exception("No Device Found");
                }

                var eegDeviceCount = eegDevices.Count;
                // More than one entry is labelled with the double-device name and serial
                // "Multiple"; exactly one uses the type and serial of its first device.
                switch (eegDeviceCount)
                {
                    case 0:
                        throw new Exception("No Device Found");
                    case > 1:
                        deviceType = RecordingInformation.DoubleDeviceName;
                        serialNumber = "Multiple";
                        break;
                    default:
                        deviceType = eegDevices[0].Devices[0].Type.ToString();
                        serialNumber = eegDevices[0].Devices[0].Serial.ToString();
                        break;
                }
            }
            else
            {
                var streams = _deviceService.GetSelectedStreamDevices();
                // Any other source uses the selected streams, with a null list counting as zero. A
                // single stream supplies its name and source id, using "Unknown" when the id is
                // empty.
                switch (streams?.Count ?? 0)
                {
                    case 0:
                        throw new Exception("No Device Found");
                    case 1:
                        serialNumber = string.IsNullOrEmpty(streams[0].SourceId) ? "Unknown" : streams[0].SourceId;
                        deviceType = streams[0].Name;
                        break;
                    default:
                        serialNumber = "Multiple Streams";
                        deviceType = "Multiple Streams";
                        break;
                }
            }

            // RecordingTime is the local time at which the start event is handled.
            _initialData = new RecordingInitialData() { DeviceType = deviceType, DeviceSerialNumber = serialNumber, RecordingTime = DateTime.Now, TempFilePath = e.SavePath };
        }
    }
}
