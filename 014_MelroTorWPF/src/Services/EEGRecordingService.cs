/*
 * Runs one EEG recording session as a small state machine: PlayPauseOrResume starts a new
 * recording from ReadyToPlay, then toggles between Playing and Paused, and StopAsync tears
 * everything down and returns to ReadyToPlay. On start, a recording controller is built from the
 * selected data source and the current processing options, and its events are relayed as this
 * service's own events, with the start info and latest spectrum cached. Option changes from the
 * data processing service are pushed into the running controller and are ignored while
 * ReadyToPlay. Video recording can run alongside, and device monitoring is stopped at start and
 * restored at stop according to the auto-detection setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.LiveRecording;
using MelroTor.Presenter.Interfaces;
using MelroTor.Scenarios.DataProcessing;
using MelroTor.Scenarios.Models;
using MelroTor.Scenarios.Recording;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.Services.DSP;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using MelroTor.WPF.Controllers;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Interfaces;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Services.Interfaces;
using NFFilteringOptions = Nordenix.CoreUtils.DataProcessing.BasicFilteringOptions;
using Nordenix.Common.Scenarios.DataProcessing;
using Prism.Ioc;

namespace MelroTor.WPF.Services
{
    public class EEGRecordingService : IEEGRecordingService, IRecordingService
    {
        /// <summary>
        /// Passed with SessionName to RecordingSessionFolderHelper.Create, together with the app
        /// temp folder, to make the folder for each recording.
        /// </summary>
        private const string AppName = "MelroTor";
        private const string SessionName = "Hello";

        /// <summary>
        /// These field initializers resolve from the Prism container while the object is being
        /// constructed, so the container must be set up before this service is created.
        /// </summary>
        private readonly IDataProcessingService _dataProcessingService = ContainerLocator.Current.Resolve<IDataProcessingService>();
        private readonly IDeviceService _deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
        private readonly IVideoRecorderService _videoRecorderService = ContainerLocator.Current.Resolve<IVideoRecorderService>();
        private readonly ICommonSettingsService _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
        private readonly IDocumentService _documentService = ContainerLocator.Current.Resolve<IDocumentService>();
        private readonly IMessageBoxService _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>(); 

        /// <summary>
        /// Controller, source and token exist only between a start and the following stop;
        /// _disposeControl sets all three back to null.
        /// </summary>
        private EEGRecordingController _control = null;
        private IEEGDataSource _source = null;
        private CancellationTokenSource _sourceCancellation = null;
        /// <summary>
        /// Records whether video recording was started for the current recording, so StopAsync
        /// knows whether to stop it.
        /// </summary>
        private bool _videoStarted = false;

        /// <summary>
        /// Cycle: ReadyToPlay goes to Playing, Playing to Paused, Paused back to Playing; only
        /// StopAsync returns to ReadyToPlay.
        /// </summary>
        private PlayStopState _playStopState = PlayStopState.ReadyToPlay;

        //Stopping state
        private bool _stopping = false;
        /// <summary>
        /// Guards _stopping, which StopAsync writes and IsStopping reads.
        /// </summary>
        private readonly object _stoppingLock = new object();

        #region Events

        /// <summary>
        /// Raised from _controlOnTaskException when the controller reports a task failure.
        /// </summary>
        public event EventHandler RecordingErrorEvent;
        public event EventHandler<PlayStopStateEventModel> PlayStopStateChangedEvent;
        public event EventHandler<RecordingStartedArgs> RecordingStartedEvent;
        public event EventHandler<SignalUpdateArgs> SignalUpdateEvent;
        public event EventHandler<RecordingTimeArgs> TimeUpdateEvent;
        public event EventHandler<MelroTor.Scenarios.Recording.SpectrumUpdateArgs> SpectrumUpdateEvent;
        public event EventHandler<MelroTor.Scenarios.Recording.PowerMapUpdateArgs> PowerMapUpdateEvent;
        public event EventHandler<BrainUpdateArgs> BrainUpdateEvent;
        public event EventHandler<MelroTor.Scenarios.Recording.AreaActivityUpdateArgs> AreaActivityUpdateEvent;
        public event EventHandler<MelroTor.Scenarios.Recording.HeartRateUpdateArgs> HeartRateUpdateEvent;
        public event EventHandler<HeartSpectrumUpdateArgs> HeartSpectrumUpdateEvent;

        #endregion Events

        // Last recording info
        public RecordingStartedArgs CurrentRecording { get; private set; }
        /// <summary>
        /// Cleared on each recording start and replaced on each spectrum update, so it stays null
        /// until the current recording's first spectrum arrives.
        /// </summary>
        public MelroTor.Scenarios.Recording.SpectrumUpdateArgs LastSpectrum { get; private set; }

        private bool _isDeviceSelectionTypePlayback => _deviceService.SelectedEEGSource == EEGDeviceSelectionType.Playback;
        
        public bool CanSaveVideo()
        {
            // Both conditions must hold: with SaveVideo on and the playback source selected, the
            // result is false and no video is recorded.
            return _settingsService.SaveVideo && !this._isDeviceSelectionTypePlayback;
        }

        public EEGRecordingService()
        {
            // These subscriptions let option changes made during a recording reach the running
            // controller.
            _dataProcessingService.FilteringOptionsChangedEvent += _dataProcessingService_FilteringOptionsChangedEvent;
            _dataProcessingService.MontageOptionsChangedEvent += _dataProcessingService_MontageOptionsChangedEvent;
            _dataProcessingService.PowerMapOptionsChangedEvent += _dataProcessingService_PowerMapOptionsChangedEvent;
            _dataProcessingService.SubLoretaOptionsChangedEvent += _dataProcessingService_SubLoretaOptionsChangedEvent;
        }

        public double AllocationTime { get; set; }

        /// <summary>
        /// Set when video recording starts; it keeps the last path after the recording stops.
        /// </summary>
        public string RecordedVideoPath { get; private set; }
        
        /// <summary>
        /// Each option depends on both the live processing flags and the montage: power maps need
        /// the PowerMaps flag and an available head map for the output view and montage type,
        /// Loreta needs its flag and an available brain map, and heart rate needs only its flag.
        /// </summary>
        private static void _getRequiredProcessing(MontageOptions montageOptions, out bool includePowerMaps, out bool includeLoreta, out bool includeHeartRate)
        {
            var liveEEG = EEGLiveProcessingHelper.GetRequiredLiveProcessing();

            includePowerMaps = liveEEG.HasFlag(EEGLiveProcessing.PowerMaps) && MontageHelper.IsAvailableHeadMap(montageOptions.OutputSetting.OutputView, montageOptions.MontageType);
            includeLoreta = liveEEG.HasFlag(EEGLiveProcessing.Loreta) && MontageHelper.IsAvailableBrainMap(montageOptions.OutputSetting.OutputView, montageOptions.MontageType);
            includeHeartRate = liveEEG.HasFlag(EEGLiveProcessing.HeartRate);
        }

        private void _initControl()
        {

            // Playback reads from a file, so the device check applies only to other sources.
            if (_deviceService.SelectedEEGSource != EEGDeviceSelectionType.Playback && !_deviceService.AnyDeviceAvailable)
            {
                throw LiveRecordingException.NoDevice();
            }

            _getRequiredProcessing(MontageOptions, out var includePowerMaps, out var includeLoreta, out var includeHeartRate);

            //recording
            _source = _deviceService.GetSelectedDataSource(includeLoreta, out int samplingRate);
            var channels = _deviceService.GetChannels();

            // The timestamp has a resolution of one second, so two starts within the same second
            // produce identical stream names.
            var dateTimeString = DateTime.Now.ToString("yyyyMMddHHmmss");
            var markerStream = System.Environment.MachineName + "MarkerPublisher" + dateTimeString;
            var isNordenixLsl = _deviceService.SelectedEEGSource == EEGDeviceSelectionType.LSLSource;

            // The marker stream list holds only the predefined marker stream, named machine name +
            // "MarkerPublisher" + timestamp.
            var settings = new EEGRecordingControllerSettings()
            {
                SamplingRate = samplingRate,
                ChannelLabels = channels,
                SessionFolder = RecordingSessionFolderHelper.Create(EEGAppResourcesController.AppTempFolder, AppName, SessionName),
                Save = true,
                MarkerStreamNames = new List<string>() { markerStream },
                PredefinedMarkerStreamName = markerStream,
                MontageOptions = MontageOptions,
                FilteringOptions = FilteringOptions,
                PowerMapOptions = PowerMapOptions,
                SubLoretaOptions = SubLoretaOptions,
                IncludePowerMaps = includePowerMaps,
                IncludeLORETA = includeLoreta,
                IncludeHeartRate = includeHeartRate,
                HRChannelIndex = App.HRChannelIndexWhileRecording
            };

            // For an LSL source the signal already comes from an LSL stream, so it is not
            // published again; the other selected streams are recorded as well, with the plotted
            // stream removed by name.
            if (isNordenixLsl)
            {
                var streamToPlot = this._deviceService.GetSelectedStreamToPlot();
                settings.SignalStreamName = streamToPlot.Name;

                settings.PublishSignalToLsl = false;
                var additionalStreamList = _deviceService.GetSelectedStreamDevices()
                                                         .Select(stream => stream.Name)
                                                         .Where(name => name != streamToPlot.Name)?.ToList();

                settings.AdditionalLslStreamsToRecord = additionalStreamList;
                settings.ChannelMapInfo = _deviceService.LSLChannelMapInfo.GetNFChannelMapInfo();
            }
            else
            {
                // For other sources the signal is published to LSL under machine name + AppName +
                // timestamp, and the channel map is built from the plain channel names.
                settings.SignalStreamName = System.Environment.MachineName + AppName + dateTimeString;
                settings.PublishSignalToLsl = true;
                settings.ChannelMapInfo = NFChannelMapInfo.FromChannelNameList(channels, false);
            }

            // Every handler attached here must be detached in _disposeControl.
            _control = new EEGRecordingController(_source, settings, new ADSPService());
            _control.TaskExceptionEvt += _controlOnTaskException;
            _control.RecordingStarted += _controlOnRecordingStarted;
            _control.SignalUpdate += _controlOnSignalUpdate;
            _control.TimeUpdate += _controlOnTimeUpdate;
            _control.SpectrumUpdate += _controlOnSpectrumUpdate;
            _control.PowerMapUpdate += _controlOnPowerMapUpdate;
            _control.BrainUpdate += _controlOnBrainUpdate;
            _control.AreaActivityUpdate += _controlOnAreaActivityUpdate;
            _control.HeartRateUpdate += _controlOnHeartRateUpdate;
            _control.HeartSpectrumUpdate += _controlOnHeartSpectrumUpdate;
        }

        /// <summary>
        /// The null checks let this run when nothing was created, in which case it only resets the
        /// fields; the controller is disposed first, then the token is cancelled before the source
        /// and the token are disposed.
        /// </summary>
        private void _disposeControl()
        {
            if (_control != null)
            {
                _control.Dispose();
                _control.TaskExceptionEvt -= _controlOnTaskException;
                _control.RecordingStarted -= _controlOnRecordingStarted;
                _control.SignalUpdate -= _controlOnSignalUpdate;
                _control.TimeUpdate -= _controlOnTimeUpdate;
                _control.SpectrumUpdate -= _controlOnSpectrumUpdate;
                _control.PowerMapUpdate -= _controlOnPowerMapUpdate;
                _control.BrainUpdate -= _controlOnBrainUpdate;
                _control.AreaActivityUpdate -= _controlOnAreaActivityUpdate;
                _control.HeartRateUpdate -= _controlOnHeartRateUpdate;
                _control.HeartSpectrumUpdate -= _controlOnHeartSpectrumUpdate;
            }


            _sourceCancellation?.Cancel();
            _source?.Dispose();
            _sourceCancellation?.Dispose();
            _sourceCancellation = null;
            _source = null;
            _control = null;
        }

        /// <summary>
        /// Everything is wrapped in try/catch because an async void handler has no task for a
        /// caller to observe; the controller is disposed here, but the field and the play state are
        /// left unchanged, so StopAsync still runs the full teardown.
        /// </summary>
        private async void _controlOnTaskException(object sender, TaskExceptionEventArgs e)
        {
            try
            {
                _control?.Dispose();
                RecordingErrorEvent?.Invoke(this, EventArgs.Empty);
                await LiveRecordingErrorHelper.ReportAsync(e.Ex, _messageBoxService);
            }
            catch(Exception ex)
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Recording error handling failed", false, null, true);
            }
            
        }

        private void _controlOnRecordingStarted(object sender, RecordingStartedArgs e)
        {
            // Start info is cached, and the previous recording's spectrum is dropped so that
            // LastSpectrum never refers to an older recording.
            CurrentRecording = e;
            LastSpectrum = null;

            RecordingStartedEvent?.Invoke(this, e);
        }

        private void _controlOnSignalUpdate(object sender, SignalUpdateArgs e)
        {
            SignalUpdateEvent?.Invoke(this,e);
        }

        private void _controlOnTimeUpdate(object sender, RecordingTimeArgs e)
        {
            TimeUpdateEvent?.Invoke(this,e);
        }

        private void _controlOnSpectrumUpdate(object sender, SpectrumUpdateArgs e)
        {
            // Cached before relaying, so that a subscriber reading LastSpectrum sees this update.
            LastSpectrum = e;

            SpectrumUpdateEvent?.Invoke(this, e);
        }

        private void _controlOnPowerMapUpdate(object sender, PowerMapUpdateArgs e)
        {
            PowerMapUpdateEvent?.Invoke(this, e);
        }

        private void _controlOnBrainUpdate(object sender, BrainUpdateArgs e)
        {
            BrainUpdateEvent?.Invoke(this, e);
            
        }

        private void _controlOnAreaActivityUpdate(object sender, AreaActivityUpdateArgs e)
        {
            AreaActivityUpdateEvent?.Invoke(this, e);
        }

        private void _controlOnHeartRateUpdate(object sender, HeartRateUpdateArgs e)
        {
            HeartRateUpdateEvent?.Invoke(this, e);
        }

        private void _controlOnHeartSpectrumUpdate(object sender, HeartSpectrumUpdateArgs e)
        {
            HeartSpectrumUpdateEvent?.Invoke(this, e);
        }

        public void JumpToSpecificTimeInPlayback(double value)
        {
            // Jumping is possible only while Playing or Paused, and only on a recorded source; a
            // live source is silently ignored.
            if (_playStopState == PlayStopState.ReadyToPlay)
                return;

            if (_source is IEEGRecordedDataSource recordedSource)
            {
                recordedSource.Jump2Time(value);

            }
        }

        public void SendPredefinedMarker(PredefinedMarkerRequest request)
        {
            //Do only for live data
            if (_playStopState == PlayStopState.ReadyToPlay)
                return;

            _control?.SendPredefinedMarker(request);
        }
       public void CancelLastPredefinedMarker()
        {
            //Do only for live data
            if (_playStopState == PlayStopState.ReadyToPlay)
                return;

            _control?.CancelLastPredefinedMarker();
        }

        private void _dataProcessingService_FilteringOptionsChangedEvent(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine($"Filtering options changed. " +
                $"HighPassFilter = {this.FilteringOptions.FMin}, " +
                $"LowPassFilter = {this.FilteringOptions.FMax}, " +
                $"NotchFilter = {this.FilteringOptions.NotchType}.");

            // The new options are logged every time, but forwarded only to a running recording; a
            // new start reads the current options in any case.
            if (_playStopState == PlayStopState.ReadyToPlay)
                return;

            _control?.UpdateFilteringOptions(this.FilteringOptions);
        }

        private void _dataProcessingService_MontageOptionsChangedEvent(object sender, System.EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine($"Montage options changed. " +
                $"MontageType = {this.MontageOptions.MontageType}, " +
                $"OutputView = {this.MontageOptions.OutputSetting.OutputView}.");

            if (_playStopState == PlayStopState.ReadyToPlay)
                return;

            // Power map and Loreta availability depend on the montage, so both flags are
            // recomputed; the heart rate flag is discarded because UpdateMontage does not take it.
            _getRequiredProcessing(MontageOptions, out var includePowerMaps, out var includeLoreta, out var _);
            this._control?.UpdateMontage(this.MontageOptions, includePowerMaps, includeLoreta);
        }

        private void _dataProcessingService_SubLoretaOptionsChangedEvent(object? sender, EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine($"SubLORETA options changed. " +
                $"SelectedAreaIndex = {this.SubLoretaOptions.SelectedAreaIndex}");
            // Unlike the other option handlers this one does not check the play state; the
            // null-conditional call does nothing when no controller exists.
            _control?.UpdateSelectedArea(SubLoretaOptions.SelectedAreaIndex);
        }

        private void _dataProcessingService_PowerMapOptionsChangedEvent(object sender, System.EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine($"PowerMap type changed. New type = {this.PowerMapOptions.Type}");

            if (_playStopState == PlayStopState.ReadyToPlay)
                return;

            // Forwards only the map type, and only while a recording is running.
            _control?.UpdatePowerMapType(PowerMapOptions.Type);
        }

        //PlayPause
        public bool IsStopping
        {
            get
            {
                // Taking the lock gives readers the value that StopAsync last wrote.
                lock (_stoppingLock)
                {
                    return _stopping;
                }
            }
        }
        /// <summary>
        /// True while Paused as well as Playing.
        /// </summary>
        public bool IsPlaying => _playStopState != PlayStopState.ReadyToPlay;

        /// <summary>
        /// Every call moves one step and raises PlayStopStateChangedEvent with the old and new
        /// state. On a start, monitoring is stopped before the checks, so if NoDevice or
        /// PlaybackFileNotFound is thrown, monitoring stays off and the state remains ReadyToPlay.
        /// </summary>
        public PlayStopState PlayPauseOrResume()
        {
            var previousState = this._playStopState;

            if (_playStopState == PlayStopState.ReadyToPlay)
            {
                //Stop monitoring
                _deviceService.StopMonitoring();

                //Initialize for a new Start
                if (_isDeviceSelectionTypePlayback && !System.IO.File.Exists(_deviceService.PlaybackFilePath))
                    throw LiveRecordingException.PlaybackFileNotFound();

                // This must come before Start and StartEEGStream, because it creates both _control
                // and _source.
                _initControl();

                //Start EEG
                _control.Start();

                // Stopping relies on this token and on disposing the source.
                _sourceCancellation = new CancellationTokenSource();
                // Each start gets a new token, and _disposeControl cancels it on stop.
                _source.StartEEGStream(_sourceCancellation);

                if (this.CanSaveVideo())
                {
                    // The prefix is the first two letters of the last name followed by the first
                    // two letters of the first name and an underscore, with Math.Min covering
                    // shorter names; for LastName "Xy" and FirstName "Abc" it is "XyAb_". If
                    // either name is "unknown" in any letter case, the prefix is left out.
                    var nameprefix = string.Empty;
                    var patientInfo = this._documentService.GetPatientInformation();
                    if (patientInfo != null)
                    {
                        if (!string.Equals(patientInfo.FirstName.ToLower(), "unknown", StringComparison.Ordinal)
                            && !string.Equals(patientInfo.LastName.ToLower(), "unknown", StringComparison.Ordinal))
                        {
                            nameprefix = $"{patientInfo.LastName.Substring(0, Math.Min(2, patientInfo.LastName.Length))}{patientInfo.FirstName.Substring(0, Math.Min(2, patientInfo.FirstName.Length))}_";
                        }
                    }
                    nameprefix += DateTime.Now.ToString("yyyyMMdd_HHmmss");
                    // The timestamp has no dot, so ChangeExtension simply appends ".avi" to the
                    // combined folder and name.
                    this.RecordedVideoPath = System.IO.Path.ChangeExtension(System.IO.Path.Combine($"{this._settingsService.SaveVideoPath}", $"{nameprefix}"), ".avi");
                    this._videoRecorderService.Start(RecordedVideoPath);
                    _videoStarted = true;
                }

                _playStopState = PlayStopState.Playing;
            }
            else if (_playStopState == PlayStopState.Playing)
            {
                //pause
                _control.Pause();
                // Pausing stops the controller before the source, and resuming reverses that
                // order.
                _source.Pause();

                // The setting is checked again at this point, so pausing and resuming the video
                // follow the current setting.
                if (this.CanSaveVideo())
                {
                    this._videoRecorderService.Pause();
                }

                _playStopState = PlayStopState.Paused;
            }
            else if (_playStopState == PlayStopState.Paused)
            {
                //resume
                _source.Resume();
                _control.Resume();

                if (this.CanSaveVideo())
                {
                    this._videoRecorderService.Resume();
                }

                _playStopState = PlayStopState.Playing;
            }

            PlayStopStateChangedEvent?.Invoke(this, new PlayStopStateEventModel(previousState, _playStopState));

            return _playStopState;
        }

        /// <summary>
        /// Throws if nothing is running. While teardown runs, IsStopping reports true. An
        /// ApplicationException from disposal is logged and the stop continues with the video,
        /// monitoring and state reset.
        /// </summary>
        public async Task<PlayStopState> StopAsync()
        {
            if (_playStopState == PlayStopState.ReadyToPlay)
                throw new Exception("Stop pressed while in playing mode");

            lock (_stoppingLock)
            {
                _stopping = true;
            }

            try
            {
                _disposeControl();
            }
            catch (ApplicationException ex)
            {
                // The error is logged with its flag set to true, whereas the one in
                // _controlOnTaskException uses false.
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Recording source stop error", true, null, true);
            }

            // The video is stopped and saved whenever it was started for this recording, even if
            // the setting changed during the recording.
            if (_videoStarted)
            {
                _videoStarted = false;
                try
                {
                    await this._videoRecorderService.StopAsync();
                }
                catch (Exception ex)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "_videoRecorderService StopAsync error", true, null, true);
                    this._messageBoxService.ShowError("Failed to stop and save the video.", "Video Stop Error");
                }
            }

            // Cleared before monitoring is restored, so IsStopping is already false while the
            // device service restarts.
            lock (_stoppingLock)
            {
                _stopping = false;
            }
            // The settings service is resolved again here to read the current auto-detection flag;
            // the monitoring change runs on a thread pool thread.
            await Task.Run(() =>
            {
                var appSettings = ContainerLocator.Current.Resolve<ICommonSettingsService>();

                if (appSettings.IsEnableAutoDetectionOfHardware)
                    _deviceService.StartMonitoring();
                else
                    _deviceService.StopMonitoring();
            });

            // Set only after teardown and monitoring are done, so IsPlaying stays true throughout
            // the stop.
            _playStopState = PlayStopState.ReadyToPlay;

            PlayStopStateChangedEvent?.Invoke(this, new PlayStopStateEventModel(PlayStopState.Playing, _playStopState));

            return _playStopState;
        }

        public string[] GetChannelNames()
        {
            return this.GetChannelNames(true);
        }

        /// <summary>
        /// Without a controller this returns a one-element array holding an empty string, not an
        /// empty array; the parameterless overload includes heart rate.
        /// </summary>
        public string[] GetChannelNames(bool includeHR)
        {
            return _control?.GetChannelNames(includeHR) ?? new string[] { string.Empty };
        }

        public PlayStopState GetPlayStopState()
        {
            return this._playStopState;
        }
        public void ReloadProperties()
        {
        }

        public bool HasHeartData => _deviceService.HasHeartData;

        /// <summary>
        /// Like the three option properties below, this reads through to the data processing
        /// service on every access, so it always reflects the latest options.
        /// </summary>
        public MontageOptions MontageOptions => _dataProcessingService.MontageOptions;

        public SubLoretaOptions SubLoretaOptions => _dataProcessingService.SubLoretaOptions;

        public PowerMapOptions PowerMapOptions => _dataProcessingService.PowerMapOptions;

        public NFFilteringOptions FilteringOptions => _dataProcessingService.FilteringOptions;
    }
}
