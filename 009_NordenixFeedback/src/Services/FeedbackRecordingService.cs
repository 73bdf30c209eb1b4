using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MelroTor.Presenter.Interfaces;
using MelroTor.Scenarios.Models;
using NordeNix.Common.ML2Wrapper;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.LiveRecording;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Interfaces;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;

namespace Nordenix.Feedback.Services
{
    /// <summary>
    /// Runs the neurofeedback controller over the selected EEG source: baseline, feedback
    /// sessions, and the protocol and ranges they use. The controller and its source are rebuilt
    /// by InitializeControl and torn down by DisposeNFBController, and the controller's events are
    /// relayed as this service's events.
    /// </summary>
    public class FeedbackRecordingService : IFeedbackRecordingService, IRecordingService
    {
        private readonly IDeviceService _deviceService;
        private readonly IDataProcessingService _dataProcessingService;
        private readonly INFBProtocolService _protocolService;

        private NFBControllerBase _control;
        private IEEGDataSource _source;
        private CancellationTokenSource _sourceCancellation;
        private List<string> _channels;
        private int _samplingRate;

        private NFBProtocol _nfbProtocol;
        private ProtocolRanges _protocolRanges;
        private string _loadedProtocolFile;
        private PlayStopState _playStopState = PlayStopState.ReadyToPlay;

        #region Events

        public event EventHandler<NewStateArgs> NewStateArrivedEvent;
        public event EventHandler<NFBUpdateArgs> NewFeedbackDataArrivedEvent;
        public event EventHandler NFBProtocolLoadedEvent;

        public event EventHandler RecordingErrorEvent;
        public event EventHandler<PlayStopStateEventModel> PlayStopStateChangedEvent;
        public event EventHandler<RecordingStartedArgs> RecordingStartedEvent;
        public event EventHandler<SignalUpdateArgs> SignalUpdateEvent;
        public event EventHandler<RecordingTimeArgs> TimeUpdateEvent;

        #endregion Events

        public FeedbackRecordingService(IDeviceService deviceService, IDataProcessingService dataProcessingService, INFBProtocolService protocolService)
        {
            _deviceService = deviceService;
            _dataProcessingService = dataProcessingService;
            _protocolService = protocolService;
        }

        public RecordingStartedArgs CurrentRecording { get; private set; }
        public double AllocationTime { get; set; }
        public string RecordedVideoPath { get; private set; }
        public LslStreamProtocol StreamProtocol { get; private set; }

        #region Controller

        /// <summary>
        /// Builds a new controller over the selected source and starts the source; the controller
        /// then goes from SettingSourceInfo to ReadyForBaseline on the first data after its wake
        /// up. The MATLAB calculation is used where its runtime is installed; without it the light
        /// controller computes the surface measures itself.
        /// </summary>
        public void InitializeControl()
        {
            DisposeNFBController();

            if (_deviceService.SelectedEEGSource != EEGDeviceSelectionType.Playback && !_deviceService.AnyDeviceAvailable)
            {
                throw LiveRecordingException.NoDevice();
            }

            _source = _deviceService.GetSelectedDataSource(false, out _samplingRate);
            _channels = _deviceService.GetChannels();

            try
            {
                _control = new NFBController(_source, NordenixMatlabService.GetNFBLib(), new NFBServices());
            }
            // No MATLAB runtime: missing (InvalidProgramException) or its platform refused.
            catch (Exception ex) when (ex is InvalidProgramException || ex is TypeInitializationException)
            {
                _control = new NFBControllerLight(_source);
            }

            _control.NewState += _controlOnNewState;
            _control.NFBUpdate += _controlOnNFBUpdate;
            _control.TaskExceptionEvt += _controlOnTaskException;
            _control.SetupSource(_samplingRate, _channels, FeedbackAppResourcesController.CurrentSessionFolder);

            _sourceCancellation = new CancellationTokenSource();
            _source.StartEEGStream(_sourceCancellation);
            _setPlayStopState(PlayStopState.Playing);
        }

        /// <summary>
        /// Safe to call with no controller. The source is cancelled before it is disposed.
        /// </summary>
        public void DisposeNFBController()
        {
            if (_control != null)
            {
                _control.Dispose();
                _control.NewState -= _controlOnNewState;
                _control.NFBUpdate -= _controlOnNFBUpdate;
                _control.TaskExceptionEvt -= _controlOnTaskException;
                _control = null;
            }

            _sourceCancellation?.Cancel();
            _source?.Dispose();
            _sourceCancellation?.Dispose();
            _sourceCancellation = null;
            _source = null;
        }

        private void _controlOnNewState(object sender, NewStateArgs e)
        {
            // The baseline ranges arrive with the move to ReadyForFeedback.
            if (e.Data is ProtocolRanges ranges)
            {
                _protocolRanges = ranges;
            }
            NewStateArrivedEvent?.Invoke(this, e);
        }

        private void _controlOnNFBUpdate(object sender, NFBUpdateArgs e)
        {
            NewFeedbackDataArrivedEvent?.Invoke(this, e);
        }

        /// <summary>
        /// An async void handler: nothing may escape it, so a failure to log is dropped.
        /// </summary>
        private async void _controlOnTaskException(object sender, TaskExceptionEventArgs e)
        {
            RecordingErrorEvent?.Invoke(this, EventArgs.Empty);
            try
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(e.Ex, "Neurofeedback controller error", false, null, true);
            }
            catch (Exception)
            {
            }
        }

        public NFBState GetCurrentNFBState()
        {
            return _control?.GetState() ?? NFBState.Idle;
        }

        public List<string> GetChannels()
        {
            return _channels ?? _deviceService.GetChannels();
        }

        /// <summary>
        /// Feedback values per second: one per chunk of the controller's update interval.
        /// </summary>
        public double GetFeedbackSamplingRate()
        {
            var interval = _control?.RealUpdateInterval ?? 0;
            return interval > 0 ? 1000 / interval : 0;
        }

        #endregion Controller

        #region Baseline and feedback

        public bool StartBaseline(NFBSettings nfbSettings)
        {
            return _control.StartBaseline(nfbSettings);
        }

        public void CancelBaseline()
        {
            _control?.CancelBaseline();
        }

        public void StartFeedback(FeedbackSessionSettings sessionSettings)
        {
            _control.StartFeedback(sessionSettings);
        }

        /// <summary>
        /// Pauses a running feedback session or resumes a paused one; in any other state the
        /// result carries the reason.
        /// </summary>
        public Result PauseResumeFeedback()
        {
            var result = new Result();
            try
            {
                switch (GetCurrentNFBState())
                {
                    case NFBState.FeedbackRecording:
                        _control.Pause();
                        break;
                    case NFBState.Paused:
                        _control.Resume();
                        break;
                    default:
                        throw new InvalidOperationException("No feedback session is running.");
                }
                result.IsSuccessful = true;
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return result;
        }

        public void UpdateSessionSettings(FeedbackSessionSettings sessionSettings)
        {
            _control?.UpdateSessionSettings(sessionSettings);
        }

        /// <summary>
        /// Leaves the session unsaved and returns the controller to ReadyForFeedback.
        /// </summary>
        public void CancelFeedback()
        {
            _control?.CancelFeedback();
        }

        /// <summary>
        /// Ends the session with what was recorded so far, as reaching its length does: the
        /// controller closes its files and goes to Done.
        /// </summary>
        public void StopFeedback()
        {
            _control?.Dispose();
        }

        public List<double[]> GetBaselineCleanData()
        {
            return (_control as NFBController)?.BaselineClean?.GetData();
        }

        public List<double[]> GetBaselineFilteredData()
        {
            return (_control as NFBController)?.BaselineFilteredRef?.GetData();
        }

        #endregion Baseline and feedback

        #region Protocol

        public void SetProtocolRanges(ProtocolRanges protocolRanges)
        {
            _protocolRanges = protocolRanges;
        }

        public ProtocolRanges GetProtocolRanges()
        {
            return _protocolRanges;
        }

        public void SetNFBProtocol(NFBProtocol nfbProtocol)
        {
            _nfbProtocol = nfbProtocol;
            NFBProtocolLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        public NFBProtocol GetNFBProtocol()
        {
            return _nfbProtocol;
        }

        public void SetLoadedProtocolFile(string filePath)
        {
            _loadedProtocolFile = filePath;
        }

        public string GetLoadedProtocolFile()
        {
            return _loadedProtocolFile;
        }

        /// <summary>
        /// Reads the protocol that the selected LSL stream carries in its description. A source
        /// other than LSL, or a stream without a protocol, is a success with no data; a protocol
        /// that cannot be read is a failure whose data names its file.
        /// </summary>
        public DataResult<LslStreamProtocol> LoadProtocolFromSelectedStream()
        {
            var result = new DataResult<LslStreamProtocol> { IsSuccessful = true };
            var stream = _deviceService.SelectedEEGSource == EEGDeviceSelectionType.LSLSource
                ? _deviceService.GetSelectedStreamToPlot()
                : null;
            if (stream == null)
            {
                return result;
            }

            var infos = liblsl.resolve_stream("name", stream.Name, 1, 2.0);
            var desc = infos.Length > 0 ? new liblsl.StreamInlet(infos[0]).info().desc().child(LslStreamProtocol.DescElementName) : null;
            if (desc == null || desc.empty())
            {
                return result;
            }

            var streamProtocol = new LslStreamProtocol { StreamName = stream.Name, FileName = desc.child("file_name").child_value() };
            var loaded = _protocolService.LoadFromXml(desc.child("xml").child_value());
            result.Data = streamProtocol;
            if (!loaded.IsSuccessful)
            {
                result.IsSuccessful = false;
                result.Information = loaded.Exception?.Message;
                return result;
            }

            streamProtocol.Protocol = loaded.Data;
            StreamProtocol = streamProtocol;
            SetLoadedProtocolFile(streamProtocol.FileName);
            SetNFBProtocol(loaded.Data);
            return result;
        }

        public void ReleaseStreamProtocol()
        {
            StreamProtocol = null;
        }

        #endregion Protocol

        #region IRecordingService

        public bool IsPlaying => _playStopState != PlayStopState.ReadyToPlay;
        public bool IsStopping => false;
        public bool HasHeartData => _deviceService.HasHeartData;
        public BasicFilteringOptions FilteringOptions => _dataProcessingService.FilteringOptions;
        public MontageOptions MontageOptions => _dataProcessingService.MontageOptions;

        /// <summary>
        /// Starts the source and controller when stopped; otherwise pauses or resumes the source.
        /// </summary>
        public PlayStopState PlayPauseOrResume()
        {
            switch (_playStopState)
            {
                case PlayStopState.ReadyToPlay:
                    InitializeControl();
                    break;
                case PlayStopState.Playing:
                    _source.Pause();
                    _setPlayStopState(PlayStopState.Paused);
                    break;
                case PlayStopState.Paused:
                    _source.Resume();
                    _setPlayStopState(PlayStopState.Playing);
                    break;
            }
            return _playStopState;
        }

        public Task<PlayStopState> StopAsync()
        {
            DisposeNFBController();
            _setPlayStopState(PlayStopState.ReadyToPlay);
            return Task.FromResult(_playStopState);
        }

        private void _setPlayStopState(PlayStopState state)
        {
            var old = _playStopState;
            _playStopState = state;
            PlayStopStateChangedEvent?.Invoke(this, new PlayStopStateEventModel(old, state));
        }

        public PlayStopState GetPlayStopState()
        {
            return _playStopState;
        }

        public string[] GetChannelNames()
        {
            return GetChannelNames(true);
        }

        public string[] GetChannelNames(bool includeHR)
        {
            return GetChannels()?.ToArray() ?? new string[] { string.Empty };
        }

        public void JumpToSpecificTimeInPlayback(double value)
        {
            (_source as IEEGRecordedDataSource)?.Jump2Time(value);
        }

        public void SendPredefinedMarker(PredefinedMarkerRequest request)
        {
            _control?.SendPredefinedMarker(request);
        }

        public void CancelLastPredefinedMarker()
        {
            _control?.CancelLastPredefinedMarker();
        }

        public void ReloadProperties()
        {
        }

        public bool CanSaveVideo()
        {
            return false;
        }

        #endregion IRecordingService
    }
}
