/*
 * Runs an ERP stimulus task on top of a live recording. The controller builds a montage-and-filter
 * processor for the signal data and an ERPTaskRunner for the stimulus timeline. It writes the
 * runner's markers into the recording's marker stream and passes the runner's events on to its own
 * subscribers. The base class's start, pause and stop hooks are mapped onto the runner.
 */
using System;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.Interfaces;
using Nordenix.CoreUtils.LiveRecording;
using Nordenix.CoreUtils.EEGProcessing;

namespace Nordenix.CoreUtils.ERPProcessing
{
    public class ERPTaskController : LiveRecordingControllerBase
    {
        public EventHandler<ERPModalityFinishedArgs> ModalityFinished;
        public EventHandler<ERPTaskCompletedArgs> TaskCompleted;

        public bool IsCancelled { get; private set; }
        public string[] ChannelNames => _montageFilterProcessor.OutputLabels;

        private readonly ERPTaskControllerSettings _settings;
        private readonly MontageFilterProcessor _montageFilterProcessor;
        private readonly ERPTaskRunner _taskRunner;

        public ERPTaskController(IEEGDataSource source, ERPTaskControllerSettings settings, IDSPServices dspServices, IZalbezoTimer timer, IERPStimulusPresenter stim) : base(source, settings)
        {
            _settings = settings;
            // Invalid task settings abort construction with an ArgumentException carrying the
            // validation message.
            if (!settings.TaskSettings.Validate(out var msg))
                throw new ArgumentException(msg);
            _montageFilterProcessor = new MontageFilterProcessor(dspServices, settings.SamplingRate, settings.ChannelMapInfo,
                settings.MontageType, settings.AverageReferenceExcludedChannels, settings.MontageOutputSetting, settings.FilterSettings, settings.BypassFiltering);
            // Every marker the runner produces is written, with the runner's timestamp, to the
            // stream named by TaskMarkerStreamName.
            _taskRunner = new ERPTaskRunner(settings.TaskSettings, timer, stim, (marker, timeStamp) =>
            {
                WriteMarker(_settings.TaskMarkerStreamName, marker, timeStamp);
            });
            _taskRunner.ModalityFinished += (_, args) => { ModalityFinished?.Invoke(this, args); };
            // A runner failure marks the controller cancelled before the exception is passed on.
            _taskRunner.ExceptionOccurred += (_, ex) =>
            {
                IsCancelled = true;
                RaiseTaskException(ex);
            };
        }

        public void SubjectClicked()
        {
            // Clicks outside the Recording state are dropped before they reach the runner.
            if (State != LiveRecordingState.Recording)
                return;
            _taskRunner.SubjectClicked();
        }

        protected override void OnStarted()
        {
            _taskRunner.Start();
        }

        protected override void OnPausedChanged(bool paused)
        {
            if (paused)
                _taskRunner.Pause();
            else
                _taskRunner.Resume();
        }

        protected override void OnStopping()
        {
            var args = new ERPTaskCompletedArgs
            {
                ModalityResults = _taskRunner.Stop()
            };
            // The runner is stopped and its results captured now; only the TaskCompleted
            // notification goes through RaiseLater.
            RaiseLater(() => { TaskCompleted?.Invoke(this, args); });
        }

        protected override void ProcessChunk(SignalChunk chunk)
        {
            // Subscribers get both the original chunk and its montage-filtered data.
            RaiseSignalUpdate(chunk, _montageFilterProcessor.Process(chunk.Data));
        }
    }
}
