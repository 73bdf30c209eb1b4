using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using static Zalbezo.CoreUtils.Lsl.liblsl;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.CoreUtils.XDF;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Analysis;
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.LiveRecording
{
    /// <summary>
    /// Shared orchestration for live EEG recording: opening and closing the XDF
    /// file, publishing the signal as an LSL stream, recording marker streams,
    /// coupling to the active EEG data source and forwarding of the
    /// consumed signal chunks to the application specific
    /// <see cref="ProcessChunk"/> implementation.
    /// The class itself knows nothing about GUIs or signal transformation; every
    /// application derives from it and provides its own processing and its own
    /// way of visualizing the incoming data.
    /// </summary>
    public abstract class LiveRecordingControllerBase : NObject
    {
        /// <summary>
        /// Stream id of the EEG signal inside the XDF file.
        /// Marker streams continue with higher ids.
        /// </summary>
        private const int SignalStreamId = 1;

        /// <summary>
        /// Boundary markers are only written for pauses of at least this length.
        /// </summary>
        private const double BoundaryMarkerMinTime = 10.0;

        /// <summary>
        /// Raw sample blocks arrive through the NewEEGData event; the handler is attached in Start
        /// and detached first thing in Dispose.
        /// </summary>
        private readonly IEEGDataSource _source;

        /// <summary>
        /// Hand-off from the source callback thread to the single consumer task; set to null once
        /// that task has drained and disposed it.
        /// </summary>
        private BlockingCollection<SignalChunk> _chunkQueue;
        private readonly int _samplesPerChunk;
        private readonly int _nChannel;

        /// <summary>
        /// Chunk being filled by the source callback; a fresh array is allocated after every
        /// enqueue, so a queued chunk is never written into again.
        /// </summary>
        private double[,] _chunk;
        private double[] _chunkStamps;
        private int _chunkSampleIndex;
        /// <summary>
        /// Recording-wide index of the first sample of the chunk being filled; it grows by
        /// _samplesPerChunk per completed chunk, including chunks dropped at completion.
        /// </summary>
        private int _sampleIndex;

        private long _processedSamples;
        private bool _listeningToSource;
        /// <summary>
        /// Set by the consumer when ProcessChunk or the file write throws; from then on new data is
        /// ignored and queued chunks are skipped.
        /// </summary>
        private volatile bool _faulted;

        private readonly object _xdfLock = new object();
        private XDFWriter _xdfWriter;
        private readonly object _outletLock = new object();
        private readonly Dictionary<string, (int streamId, StreamOutlet outlet)> _markerStreams
            = new Dictionary<string, (int streamId, StreamOutlet outlet)>();
        /// <summary>
        /// File buffer of half a second of signal, so the file gets fewer and larger signal chunks;
        /// for example 250 Hz gives 125 samples per write.
        /// </summary>
        private int _signalBufferLength;
        private int _signalBufferIndex;
        private List<double[]> _signalBuffer;
        private double[] _signalStampsBuffer;
        private StreamOutlet _signalOutlet;
        private LslStreamRecorder _lslStreamRecorder;

        private double _startTime;
        private double _pauseTime;

        /// <summary>
        /// Events collected under the recording mutex and raised only after it is released, so
        /// handlers can call back into the controller without deadlocking.
        /// </summary>
        private readonly List<Action> _pendingEvents = new List<Action>();

        /// <summary>Shared setting of this recording session.</summary>
        protected readonly LiveRecordingSettings Settings;

        /// <summary>Current state of the recording.</summary>
        protected volatile LiveRecordingState State;

        /// <summary>Raised when the recording controller switches to a new state.</summary>
        public EventHandler<LiveRecordingStateArgs> NewState;

        /// <summary>Raised when a task inside the recording controller throws an exception.</summary>
        public EventHandler<TaskExceptionEventArgs> TaskExceptionEvt;

        /// <summary>Raised when the recording starts, after the output files are opened.</summary>
        public EventHandler<RecordingStartedArgs> RecordingStarted;

        /// <summary>Raised periodically with the currently recorded time.</summary>
        public EventHandler<RecordingTimeArgs> TimeUpdate;

        /// <summary>Raised with a copy of the processed signal, as queued by the derived class.</summary>
        public EventHandler<SignalUpdateArgs> SignalUpdate;

        /// <summary>Sampling rate of the incoming signal.</summary>
        public int SamplingRate => Settings.SamplingRate;

        /// <summary>Path of the xdf recording file; set once the recording started.</summary>
        public string SavePath { get; private set; }

        /// <summary>Created session folder.</summary>
        public string SessionFolder => Settings.SessionFolder;

        /// <summary>
        /// Called for every consumed signal chunk; the implementation performs
        /// the application specific processing and visualization updates.
        /// Runs on the thread which consumes the signal chunks.
        /// </summary>
        protected abstract void ProcessChunk(SignalChunk chunk);

        /// <summary>
        /// Builds a recording session and initializes the signal chunking.
        /// </summary>
        protected LiveRecordingControllerBase(IEEGDataSource source, LiveRecordingSettings settings)
        {
            // All field setup happens here, before the consumer task starts, so the task sees a
            // fully built queue.
            _source = source;
            // A source whose stream fails is reported like the controller's own faults.
            _source.ExceptionOccurred += (_, e) => RaiseTaskException(e.Ex);
            Settings = settings;
            State = LiveRecordingState.Idle;

            _nChannel = settings.ChannelLabels.Count;
            // Chunk length in samples from the rate and the interval; for example 250 Hz with 40
            // ms gives 10 samples per chunk.
            _samplesPerChunk = TimingHelpers.CalcSamplesPerChunk(
                settings.SamplingRate, settings.ChunkIntervalMs, out _);
            _chunk = new double[_nChannel, _samplesPerChunk];
            _chunkStamps = new double[_samplesPerChunk];

            _chunkQueue = new BlockingCollection<SignalChunk>(new ConcurrentQueue<SignalChunk>());

            // LongRunning gives the blocking consumer its own thread instead of a pool thread;
            // faults are reported through TaskExceptionEvt.
            Task.Factory.StartNew(
                    _consumeChunks,
                    TaskCreationOptions.LongRunning)
                .ContinueWith(c =>
                    {
                        TaskExceptionEvt?.Invoke(this, new TaskExceptionEventArgs
                        {
                            Ex = new Exception("Signal chunk queue task. Ex: " + c.Exception?.Message,
                                c.Exception)
                        });
                    },
                    TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>Opens the xdf file, proclaims the streams and starts listening to the source.</summary>
        public void Start()
        {
            MutexSafeCall.WaitOne();
            try
            {
                // Only the Idle state may start, so a disposed or stopped controller cannot reopen
                // the file.
                if (State != LiveRecordingState.Idle)
                {
                    throw new Exception("The recording controller can only be started once.");
                }

                _openRecording();

                // The start time is taken before the source is attached, so it comes before every
                // sample time stamp.
                _startTime = liblsl.local_clock();
                _setState(LiveRecordingState.Recording);
                OnStarted();

                // The source is attached last, once the file, the outlets and the Recording state
                // exist, so the first block is never dropped or written to a missing writer.
                _source.NewEEGData += _sourceOnNewEEGData;
                _listeningToSource = true;
            }
            finally
            {
                MutexSafeCall.ReleaseMutex();
            }

            // RecordingStarted is raised outside the mutex, so handlers may call Pause or markers
            // without blocking.
            var startedArgs = new RecordingStartedArgs
            {
                SessionFolder = Settings.SessionFolder,
                SavePath = SavePath,
                SamplingRate = Settings.SamplingRate
            };
            RecordingStarted?.Invoke(this, startedArgs);

            _firePendingEvents();
        }

        /// <summary>Stops recording data; the file and the streams stay open.</summary>
        public void Pause() => SafeCallAndRaise(_pause);

        private void _pause()
        {
            // Pausing when not recording does nothing, so repeated calls are harmless.
            if (State != LiveRecordingState.Recording) return;
            _pauseTime = liblsl.local_clock();
            _setState(LiveRecordingState.Paused);
            OnPausedChanged(true);
        }

        /// <summary>
        /// Continues a paused recording. Chunking restarts at a fresh boundary
        /// and, if the pause was long enough, gets a boundary marker.
        /// </summary>
        public void Resume() => SafeCallAndRaise(_resume);

        private void _resume()
        {
            if (State != LiveRecordingState.Paused) return;

            // Resuming drops the partly filled chunk; its samples would otherwise join with
            // post-pause samples across the gap.
            _chunkSampleIndex = 0;
            // The boundary marker needs more than 10 s between the recording start and the pause,
            // and it carries the pause time.
            if (Settings.PredefinedMarkerStreamName != null
                && _pauseTime - _startTime > BoundaryMarkerMinTime)
            {
                WriteMarker(Settings.PredefinedMarkerStreamName, MarkerConsts.BoundaryMarkerName, _pauseTime);
            }

            _setState(LiveRecordingState.Recording);
            OnPausedChanged(false);
        }

        /// <summary>Writes a predefined marker into the predefined marker stream.</summary>
        public void SendPredefinedMarker(PredefinedMarkerRequest request)
        {
            if (Settings.PredefinedMarkerStreamName == null) return;
            if (State != LiveRecordingState.Recording && State != LiveRecordingState.Paused) return;

            // SecondsAgo moves the marker back in time to the moment the user meant; 2 s ago gives
            // now minus 2.0 in LSL seconds.
            var timeStamp = liblsl.local_clock() - request.SecondsAgo;
            WriteMarker(Settings.PredefinedMarkerStreamName, request.MarkerName, timeStamp);
        }


        /// <summary>Writes the cancel marker for the last predefined marker into the predefined marker stream.</summary>
        public void CancelLastPredefinedMarker()
        {
            if (Settings.PredefinedMarkerStreamName == null) return;
            if (State != LiveRecordingState.Recording && State != LiveRecordingState.Paused) return;

            var timeStamp = liblsl.local_clock();
            WriteMarker(Settings.PredefinedMarkerStreamName, MarkerConsts.CancelLastPredefinedMarkerName, timeStamp);
        }

        /// <summary>Stops processing, closes the xdf file and releases all resources.</summary>
        public override void Dispose()
        {
            if (Disposed) return;

            // The source is detached before the mutex is taken, so no new chunks are produced
            // while shutting down.
            if (_listeningToSource)
            {
                _source.NewEEGData -= _sourceOnNewEEGData;
                _listeningToSource = false;
            }

            // An abandoned mutex still counts as acquired, so Dispose goes on to close the file.
            try { MutexSafeCall.WaitOne(); }
            catch (AbandonedMutexException) { }
            Disposed = true;

            // Completing the queue ends the consumer loop; chunks still queued are skipped because
            // Disposed is already set.
            _chunkQueue?.CompleteAdding();

            try
            {
                if (State != LiveRecordingState.Idle)
                {
                    OnStopping();
                }
            }
            finally
            {
                // The file is closed in finally, so an exception in OnStopping still flushes and
                // closes it.
                _closeRecording();
                _setState(LiveRecordingState.Done);
                MutexSafeCall.ReleaseMutex();
            }

            _firePendingEvents();
            base.Dispose();
        }

        /// <summary>
        /// Creates the xdf file, the signal stream and every marker stream.
        /// </summary>
        private void _openRecording()
        {
            var channels = Settings.ChannelLabels;
            var signalInfo = new LSLStreamInfo
            {
                Name = Settings.SignalStreamName,
                Type = "EEG",
                SourceId = Settings.SignalStreamName,
                ChannelFormat = "double64",
                NominalSamplingRate = Settings.SamplingRate,
                ChannelCount = channels.Count,
                Description = new LSLEEGMetaData()
                {
                    Channels = channels
                        .Select(label => new EEGChannel()
                        {
                            Label = label,
                            Location = ElectrodeLocation.Factory(label),
                            Unit = "microvolts"
                        })
                        .ToArray()
                }
            };

            // The signal keeps id 1, the marker streams take 2, 3, and so on in list order, and
            // the additional LSL streams follow after them.
            var streamId = SignalStreamId;
            if (Settings.Save)
            {
                if (!Directory.Exists(Settings.SessionFolder))
                {
                    Directory.CreateDirectory(Settings.SessionFolder);
                }
                SavePath = Path.Combine(Settings.SessionFolder, Settings.XdfFileName);
                _xdfWriter = new XDFWriter(SavePath);
                _xdfWriter.WriteStreamHeader(signalInfo, streamId);

                // Integer division; rates below 2 Hz still get a buffer of one sample.
                _signalBufferLength = Math.Max(1, Settings.SamplingRate / 2);
                _signalBufferIndex = 0;
                _signalBuffer = new List<double[]>(_nChannel);
                for (var channel = 0; channel < _nChannel; channel++)
                {
                    _signalBuffer.Add(new double[_signalBufferLength]);
                }
                _signalStampsBuffer = new double[_signalBufferLength];
            }

            if (Settings.PublishSignalToLsl)
            {
                _signalOutlet = new StreamOutlet(signalInfo.ToInletInfo());
            }

            foreach (var markerName in Settings.MarkerStreamNames)
            {
                streamId++;
                var markerInfo = new LSLStreamInfo
                {
                    Name = markerName,
                    Type = "Events",
                    SourceId = markerName,
                    ChannelFormat = "string",
                    NominalSamplingRate = 0.0,
                    ChannelCount = 1,
                    Description = new LSLEEGMetaData()
                    {
                        Channels = new EEGChannel[] { new EEGChannel() { Label = "Markers" } }
                    }
                };
                // With Save off there is no writer, but the marker outlets are still created and
                // markers are still published live.
                _xdfWriter?.WriteStreamHeader(markerInfo, streamId);

                var outlet = new StreamOutlet(new StreamInfo(
                    markerName, "Events", 1, 0.0,
                    channel_format_t.cf_string, markerName));

                _markerStreams[markerName] = (streamId, outlet);
            }

            // Additional LSL streams are stored parallel to the signal and the
            // own marker streams, directly from the LSL network into the file.
            if (_xdfWriter != null && Settings.AdditionalLslStreamsToRecord.Count > 0)
            {
                // The recorder shares the file lock and gets the next free stream id, so its
                // headers and chunks never interleave with the own writes.
                _lslStreamRecorder = new LslStreamRecorder(
                    Settings.AdditionalLslStreamsToRecord, _xdfWriter, _xdfLock, streamId + 1,
                    () => State == LiveRecordingState.Paused);
                _lslStreamRecorder.ExceptionOccurred += (_, ex) => RaiseTaskException(ex);
                _lslStreamRecorder.Start();
            }
        }

        /// <summary>Buffers the signal chunk and writes it into the file in larger blocks.</summary>
        private void _writeSignal(SignalChunk chunk)
        {
            // When Save is off the signal buffers were never allocated, so this early return is
            // required.
            if (_xdfWriter == null) return;

            var nSample = chunk.Data.GetLength(1);
            for (var sampleIndex = 0; sampleIndex < nSample; sampleIndex++)
            {
                for (var channel = 0; channel < _nChannel; channel++)
                {
                    _signalBuffer[channel][_signalBufferIndex] = chunk.Data[channel, sampleIndex];
                }
                _signalStampsBuffer[_signalBufferIndex] = chunk.TimeStamps[sampleIndex];

                _signalBufferIndex++;
                // A full buffer is written as one chunk; the remainder waits for the next chunk or
                // for the flush at close.
                if (_signalBufferIndex >= _signalBufferLength)
                {
                    lock (_xdfLock)
                    {
                        _xdfWriter.WriteDoubleChunk(SignalStreamId, _signalBuffer, _signalStampsBuffer);
                    }
                    _signalBufferIndex = 0;
                }
            }
        }

        /// <summary>
        /// Flushes the remaining buffer and closes the lsl outlets and the file.
        /// </summary>
        private void _closeRecording()
        {
            // The own signal chunking stopped with the source handler above;
            // everything which waits for new stream data goes first, so it can
            // never deadlock the xdf file access below.
            (_lslStreamRecorder as IDisposable)?.Dispose();
            // The LSL recorder is stopped before the xdf lock is taken, because its task also
            // locks the writer.
            _lslStreamRecorder = null;

            lock (_outletLock)
            {
                _signalOutlet?.Dispose();
                _signalOutlet = null;
            }

            lock (_xdfLock)
            {
                // The partial buffer is trimmed to its filled length, so no stale samples from
                // earlier blocks get into the file.
                if (_xdfWriter != null && _signalBufferIndex > 0)
                {
                    _xdfWriter.WriteDoubleChunk(
                        SignalStreamId,
                        _signalBuffer.Select(channel => channel.Take(_signalBufferIndex).ToArray()).ToList(),
                        _signalStampsBuffer.Take(_signalBufferIndex).ToArray());
                    _signalBufferIndex = 0;
                }

                foreach (var marker in _markerStreams.Values)
                {
                    marker.outlet?.Dispose();
                }
                _markerStreams.Clear();

                _xdfWriter?.Dispose();
                _xdfWriter = null;
            }
        }

        /// <summary>
        /// Source callback: chunks the incoming signal and enqueues every
        /// completed chunk for consumption.
        /// </summary>
        private void _sourceOnNewEEGData(object sender, SourceDataEventArgs e)
        {
            // Blocks arriving while paused, idle, done or faulted are dropped without being
            // chunked.
            if (State != LiveRecordingState.Recording || _faulted) return;

            // Extra source channels are ignored; missing ones stay zero in the chunk.
            var nChannel = Math.Min(e.Data.GetLength(0), _nChannel);
            var nSample = e.Data.GetLength(1);

            // One clock reading per callback: all samples of the block are
            // placed at the point in time the block arrived, spaced by the
            // nominal sampling period from the end of the block towards the
            // past.
            var arrival = liblsl.local_clock();

            // The live signal goes out immediately and without the
            // chunking latency which the recording needs anyway.
            if (_signalOutlet != null)
            {
                lock (_outletLock)
                {
                    // The outlet is checked again under the lock because close may have disposed
                    // it after the outer null check.
                    _signalOutlet?.push_chunk(ArrayHelpers.Transpoze(e.Data), arrival);
                }
            }

            for (var sampleIndex = 0; sampleIndex < nSample; sampleIndex++)
            {
                for (var channel = 0; channel < nChannel; channel++)
                {
                    _chunk[channel, _chunkSampleIndex] = e.Data[channel, sampleIndex];
                }
                // Per-sample stamps run back from the arrival time; for example 5 samples at 250
                // Hz give arrival minus 0.016, 0.012, 0.008, 0.004 and 0.
                _chunkStamps[_chunkSampleIndex] = arrival - (nSample - 1 - sampleIndex) / (double)Settings.SamplingRate;
                _chunkSampleIndex++;

                if (_chunkSampleIndex >= _samplesPerChunk)
                {
                    _chunkSampleIndex = 0;

                    var chunkQueue = _chunkQueue;
                    if (chunkQueue != null && !chunkQueue.IsAddingCompleted)
                    {
                        try
                        {
                            chunkQueue.Add(new SignalChunk
                            {
                                SampleIndex = _sampleIndex,
                                Data = _chunk,
                                TimeStamps = _chunkStamps,
                            });
                        }
                        catch (InvalidOperationException)
                        {
                            break; // the queue was completed while Add waited
                        }
                    }

                    // The sample index advances even when the enqueue was skipped, so later chunks
                    // keep their place on the recording time axis.
                    _sampleIndex += _samplesPerChunk;
                    _chunk = new double[_nChannel, _samplesPerChunk];
                    _chunkStamps = new double[_samplesPerChunk];
                }
            }
        }

        /// <summary>Consumes the chunks, enforces exclusive access and feeds the processing.</summary>
        private void _consumeChunks()
        {
            foreach (var chunk in _chunkQueue.GetConsumingEnumerable())
            {
                // After dispose or a fault the loop keeps draining the queue without doing work,
                // so the queue can finish.
                if (Disposed || _faulted) continue;

                try
                {
                    MutexSafeCall.WaitOne();
                }
                catch (ObjectDisposedException)
                {
                    break;
                }

                Exception exception = null;
                try
                {
                    // Checked again under the mutex, because Dispose may have run while this
                    // thread was waiting.
                    if (!Disposed)
                    {
                        _writeSignal(chunk);

                        // The sample count is raised before ProcessChunk, so RecordedTime already
                        // includes this chunk.
                        Interlocked.Add(ref _processedSamples, chunk.Data.GetLength(1));
                        ProcessChunk(chunk);

                        // The time update is queued and raised once the
                        // recording mutex is released.
                        var timeArgs = new RecordingTimeArgs { Seconds = RecordedTime };
                        RaiseLater(() => TimeUpdate?.Invoke(this, timeArgs));
                    }
                }
                catch (Exception ex)
                {
                    // A fault stops all further processing; the exception is raised only after the
                    // mutex is released.
                    _faulted = true;
                    exception = ex;
                }
                finally
                {
                    MutexSafeCall.ReleaseMutex();
                }

                // Events queued during processing, for example signal updates, are raised here
                // outside the mutex.
                _firePendingEvents();
                if (exception != null) RaiseTaskException(exception);
            }

            _chunkQueue.Dispose();
            _chunkQueue = null;
        }

        /// <summary>Switches the state and queues the change event.</summary>
        private void _setState(LiveRecordingState newState)
        {
            // Both states go into the event arguments, so handlers can tell which transition
            // happened.
            var oldState = State;
            State = newState;

            var args = new LiveRecordingStateArgs { OldState = oldState, NewState = newState };
            RaiseLater(() => NewState?.Invoke(this, args));
        }

        /// <summary>
        /// Executes the in-call/out-call behaviour for an external request:
        /// the action and the resulting events run under the recording mutex,
        /// the events themselves are raised after it.
        /// </summary>
        /// <param name="action">In-call behaviour.</param>
        protected void SafeCallAndRaise(Action action)
        {
            // This early check avoids waiting on the mutex after dispose; the check is repeated
            // under the mutex.
            if (Disposed) return;

            MutexSafeCall.WaitOne();
            try
            {
                if (!Disposed)
                {
                    action();
                }
            }
            finally
            {
                MutexSafeCall.ReleaseMutex();
            }
            _firePendingEvents();
        }

        /// <summary>
        /// Queues an event for firing outside of the recording mutex.
        /// </summary>
        protected void RaiseLater(Action raise)
        {
            lock (_pendingEvents)
            {
                _pendingEvents.Add(raise);
            }
        }

        /// <summary>Fires all queued events.</summary>
        private void _firePendingEvents()
        {
            List<Action> events;
            lock (_pendingEvents)
            {
                if (_pendingEvents.Count == 0) return;
                // The list is copied and cleared under the lock, so handlers that queue more
                // events cannot change the list being iterated.
                events = new List<Action>(_pendingEvents);
                _pendingEvents.Clear();
            }

            foreach (var raise in events)
            {
                raise();
            }
        }

        /// <summary>Passes a task exception to the application.</summary>
        protected void RaiseTaskException(Exception ex)
        {
            TaskExceptionEvt?.Invoke(this, new TaskExceptionEventArgs { Ex = ex });
        }

        /// <summary>Called once the xdf file and streams are open and recording runs.</summary>
        protected virtual void OnStarted() { }

        /// <summary>Called on pause and on resume. Runs inside the recording mutex.</summary>
        protected virtual void OnPausedChanged(bool paused) { }

        /// <summary>Called once before the xdf file closes.</summary>
        protected virtual void OnStopping() { }

        /// <summary>Recorded time, based on the number of processed samples.</summary>
        protected double RecordedTime => (double)Interlocked.Read(ref _processedSamples) / Settings.SamplingRate;

        /// <summary>Queues the signal copy for visualization.</summary>
        /// <param name="chunk">The consumed signal chunk.</param>
        /// <param name="processedData">The processed channel data (channels x samples).</param>
        protected void RaiseSignalUpdate(SignalChunk chunk, double[,] processedData)
        {
            var args = new SignalUpdateArgs
            {
                Time = (double)chunk.SampleIndex / Settings.SamplingRate,
                Data = processedData,
                SamplingRate = Settings.SamplingRate,
            };
            RaiseLater(() => SignalUpdate?.Invoke(this, args));
        }

        /// <summary>Writes one marker sample into the marker stream and into the file.</summary>
        /// <param name="streamName">Marker stream name.</param>
        /// <param name="marker">Marker text.</param>
        /// <param name="timeStamp">LSL time of the marker event.</param>
        protected void WriteMarker(string streamName, string marker, double timeStamp)
        {
            lock (_xdfLock)
            {
                // Unknown stream names, and all names once the file is closed, are ignored without
                // a message.
                if (!_markerStreams.TryGetValue(streamName, out var markerStream))
                {
                    return;
                }

                markerStream.outlet?.push_sample(new[] { marker }, timeStamp);
                _xdfWriter?.WriteStringChunk(
                    markerStream.streamId,
                    new List<string[]>(1) { new[] { marker } },
                    new[] { timeStamp });
            }
        }
    }
}
