/*
 * Runs a neurofeedback session as a state machine driven by incoming EEG data. Samples from the
 * data source event are packed into fixed-size chunks, and a background consumer task filters each
 * chunk, computes feedback values when a session is running, writes XDF streams and raises
 * NFBUpdate. The usual order is SetupSource (background WakeUp), then ReadyForBaseline, then
 * StartBaseline (record a baseline or load one from file, then analyse it), then ReadyForFeedback,
 * then StartFeedback and FeedbackRecording or Paused, ending in Done through Dispose. State, the
 * chunk buffer, the sample counter and the XDF writer are shared between the data-source thread,
 * the consumer task and public calls, and the shown code guards them with MutexSafeCall.
 * Subclasses supply the signal work: wake-up, baseline statistics, filtering, feature values and
 * the smoothing filter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Accord.Statistics;
using ICSharpCode.SharpZipLib.Zip;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.CoreUtils.XDF;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Common.CascadeProcessing;
using Nordenix.CoreUtils.NFFile;
using MathHelpers = Zalbezo.CoreUtils.Helpers.MathHelpers;

namespace Nordenix.CoreUtils.Neurofeedback
{
    public abstract class NFBControllerBase : NFBBase
    {
        /// <summary>
        /// One block of raw EEG passed from the data-source thread to the consumer task.
        /// SampleIndex is the recording-relative index of the block's first column and is used to
        /// build its timestamps.
        /// </summary>
        protected class NFBEEGChunk
        {
            public int SampleIndex { get; set; }
            public double[,] Data { get; set; }
        }

        /// <summary>
        /// Holds the session event list, which starts with the baseline-range text written when a
        /// feedback XDF file is opened.
        /// </summary>
        private NFBSessionEvents _events;
        /// <summary>
        /// Tracks the subscription to NewEEGData so that Dispose unsubscribes only once.
        /// </summary>
        private bool _listeningToEEGData;

        /// <summary>
        /// Per-feedback ranges taken from baseline statistics. They are set by the baseline tasks
        /// or by a slow-band change, and feedback ranges are derived from them.
        /// </summary>
        public ProtocolRanges BaselineRanges { get; private set; }
        private readonly IEEGDataSource _eegDataSource;

        protected NFBState State;
        /// <summary>
        /// Producer-consumer queue filled by _calc on the data-source thread and drained by the
        /// task started in the constructor. That task disposes it and sets it to null after Dispose
        /// completes adding, and _calc checks for this before adding.
        /// </summary>
        protected BlockingCollection<NFBEEGChunk> EEGChunkQueue;

        /// <summary>
        /// Number of chunks processed during feedback. _doFeedback recomputes the normalized window
        /// each time this count is a multiple of _fvHistoryLength.
        /// </summary>
        private int _nSessionChunk;

        /// <summary>
        /// Reused accumulation buffer. _calc queues a deep copy of it because the next chunk
        /// overwrites it in place.
        /// </summary>
        private double[,] _chunk; // nSourceChannels x nSamples

        /// <summary>
        /// Next column to write in _chunk. It wraps to 0 each time SamplesPerChunk samples have
        /// been collected.
        /// </summary>
        private int _chunkSampleIndex;
        protected int SamplesPerChunk;


        /// <summary>
        /// Samples emitted in full chunks since the current recording began. It advances only in
        /// whole chunks, so the end-of-recording checks and marker timestamps have chunk
        /// resolution.
        /// </summary>
        private int _sampleIndex;

        /// <summary>
        /// Produces the referenced filtered labels that are reported with the ReadyForBaseline
        /// state.
        /// </summary>
        private Task<List<string>> _wakeUpTask;
        private Task _wakeAndCalculateBaselineTask; // wake up + calc from baseline file.
        /// <summary>
        /// Baseline computation from a freshly recorded file. An empty result string means success.
        /// </summary>
        private Task<string> _baselineCalculationsTask;

        protected List<string> ReferencedFilteredLabels;

        protected string BaselineXDFPath => Path.Combine(CalculatorSettings.SessionFolder, BaselineXDFFileName);
        private string SessionXDFPath => Path.Combine(CalculatorSettings.SessionFolder, SessionXDFFileName);
        private XDFWriter _xdfWriter;

        protected NFBCalculatorSettings CalculatorSettings;
        private FeedbackSessionSettings _feedbackSessionSettings;

        /// <summary>
        /// Desired chunk period in milliseconds, passed to TimingHelpers.CalcSamplesPerChunk.
        /// </summary>
        private const int DesiredUpdateIntervalSurfaceOnlyProtocol = 50;

        private const int DesiredUpdateIntervalSourceProtocol = 50;


        /// <summary>
        /// Chunk period in milliseconds as returned by CalcSamplesPerChunk. It sets the history
        /// length, the feedback stream rate and the smoothing threshold.
        /// </summary>
        public double RealUpdateInterval { get; protected set; }

        public EventHandler<NFBUpdateArgs> NFBUpdate;
        public EventHandler<TaskExceptionEventArgs> TaskExceptionEvt;

        public EventHandler<NewStateArgs> NewState;
        /// <summary>
        /// Example: a 60 s baseline at 250 Hz gives 15000 samples, the count at which _calc reports
        /// the baseline complete.
        /// </summary>
        private int BaselineRecordingLengthSample => CalculatorSettings.BaselineRecordingLengthSec * CalculatorSettings.SamplingRate;
        private int SessionRecordingLengthSample => _feedbackSessionSettings.SessionRecordingLengthSec * CalculatorSettings.SamplingRate;

        public const int DefaultMarginUpdateInterval = 15;

        /// <summary>
        /// Bounds for the mean of the normalized history in auto mode, so the centre of the
        /// feedback window stays within 25..75.
        /// </summary>
        private const double ThresholdLowerLimit = 25;
        private const double ThresholdUpperLimit = 75;
        /// <summary>
        /// The auto window half-width is the sample standard deviation times MarginFactor divided
        /// by 2, clamped to between MarginLowerLimit/2 and MarginLowerLimit, which is 7.5..15.
        /// </summary>
        const double MarginFactor = 1;
        const double MarginLowerLimit = 15;
        const double MarginUpperLimit = 30;

        /// <summary>
        /// Baseline ranges widened by AbsoluteRangeStdFactor, indexed by feedback and then by
        /// measure, each with Min and Max.
        /// </summary>
        private ProtocolRanges _usedRanges;
        /// <summary>
        /// Number of chunks in the normalization history window, computed in _startFeedback.
        /// </summary>
        private int _fvHistoryLength;
        /// <summary>
        /// One entry per protocol feedback, created in _startFeedback and indexed like Feedbacks.
        /// </summary>
        private List<FeedbackRealtimeStats> _realtimeStats;


        /// <summary>
        /// While paused, the data handler discards incoming samples and _sampleIndex stops, so the
        /// session length counts only unpaused time.
        /// </summary>
        public void Pause()
        {
            SafeCall(_pause);
        }

        private void _pause()
        {
            State = NFBState.Paused;
            NewState?.Invoke(this, new NewStateArgs { OldState = NFBState.FeedbackRecording, NewState = NFBState.Paused });
        }

        public void Resume()
        {
            SafeCall(_resume);
        }

        private void _resume()
        {
            // Resume is valid only from Paused. Otherwise it throws and the state is unchanged.
            if (State != NFBState.Paused)
                throw new Exception("NFBController is not in paused state.");
            State = NFBState.FeedbackRecording;
            NewState?.Invoke(this, new NewStateArgs { OldState = NFBState.Paused, NewState = NFBState.FeedbackRecording });
        }

        /// <summary>
        /// Reads State under the mutex. If waiting throws ObjectDisposedException and State is
        /// already Done, Done is returned; otherwise the exception is rethrown.
        /// </summary>
        public NFBState GetState()
        {
            try
            {
                MutexSafeCall.WaitOne();
            }
            catch (ObjectDisposedException ex)
            {
                if (State == NFBState.Done)
                    return NFBState.Done;
                else
                    throw;
            }

            var s = State;
            MutexSafeCall.ReleaseMutex();
            return s;
        }

        /// <summary>
        /// Resets FinalFeedbackTrimRange to the full range (0,1) when it is null, its lower bound
        /// is below 0 or its upper bound is above 1. For example (-0.1, 0.8) becomes (0,1), not
        /// (0,0.8).
        /// </summary>
        private void _checkFeedbackSessionSettings()
        {
            Tuple<double, double> tr = null;

            if (_feedbackSessionSettings.FinalFeedbackTrimRange == null)
                tr = new Tuple<double, double>(0, 1);
            else
            {
                if (_feedbackSessionSettings.FinalFeedbackTrimRange.Item1 < 0)
                    tr = new Tuple<double, double>(0, 1);
                if (_feedbackSessionSettings.FinalFeedbackTrimRange.Item2 > 1)
                    tr = new Tuple<double, double>(0, 1);
            }

            if (tr != null)
            {
                _feedbackSessionSettings.FinalFeedbackTrimRange = tr;
            }
        }

        public void UpdateSessionSettings(FeedbackSessionSettings feedbackSessionSettings)
        {
            SafeCall(feedbackSessionSettings, _updateSessionSettings);
        }

        /// <summary>
        /// Applies only the settings that changed, comparing against the previous
        /// _feedbackSessionSettings. Because of that, the assignment at the end must come after all
        /// the comparisons.
        /// </summary>
        private void _updateSessionSettings(FeedbackSessionSettings feedbackSessionSettings)
        {
            if (!feedbackSessionSettings.SlowActivityBand.Equals(_feedbackSessionSettings.SlowActivityBand))
            {
                double[,] stats;
                // The subclass recomputes baseline statistics for the new band. If it returns a
                // non-empty error string, the previous ranges stay in use without any error being
                // raised.
                var ret = UpdateSlowActivityBand(
                    feedbackSessionSettings.SlowActivityBand.FMin,
                    feedbackSessionSettings.SlowActivityBand.FMax, out stats);
                if (ret.IsNullOrEmpty())
                {
                    BaselineRanges = CalculatorSettings.NFBProtocol.ExtractBaselineRanges(stats);
                    _usedRanges = BaselineRanges.Adjust(feedbackSessionSettings.AbsoluteRangeStdFactor);
                }
            }

            if (feedbackSessionSettings.AbsoluteRangeStdFactor != _feedbackSessionSettings.AbsoluteRangeStdFactor)
            {
                // Ranges are re-derived from BaselineRanges, so repeated changes do not compound
                // the widening.
                _usedRanges = BaselineRanges.Adjust(feedbackSessionSettings.AbsoluteRangeStdFactor);
            }

            if (feedbackSessionSettings.Smoothing != _feedbackSessionSettings.Smoothing)
            {
                // Smoothing is in seconds, so the cutoff is in Hz. For example, 2 s gives 0.5 Hz.
                var smoothingCutOffFreq = 1 / feedbackSessionSettings.Smoothing;

                // Each feedback gets a new filter, which discards the old filter's state. This
                // requires StartFeedback to have run, since _realtimeStats is null before then.
                foreach (var feedbackRealtimeStats in _realtimeStats)
                {
                    feedbackRealtimeStats.SmoothingFilter = GetSmoothingFilter(smoothingCutOffFreq);
                }
            }
            _feedbackSessionSettings = feedbackSessionSettings;

            // Validates the newly stored settings object, correcting its trim range in place.
            _checkFeedbackSessionSettings();
        }

        protected abstract string UpdateSlowActivityBand(double fMin, double fMax, out double[,] stats);
        protected abstract FilterIIRBase GetSmoothingFilter(double smoothingCutOffFreq);

        /// <summary>
        /// Running state for one feedback: the normalized history, the smoothing filter, and the
        /// current window on the 0..100 normalized scale that maps to 0..1 feedback.
        /// </summary>
        private class FeedbackRealtimeStats
        {
            public Queue<double> NormalizedFvHistory;
            public FilterIIRBase SmoothingFilter;
            public double NormalizedMeasureLowerLimit;
            public double NormalizedMeasureUpperLimit;
        }


        /// <summary>
        /// Computes one chunk's statistics for feedback iFeedback. The protocol combines the values
        /// into a normalized measure using the used ranges. The history is updated, and the window
        /// is refreshed periodically. The measure is then mapped through the window to 0..1,
        /// smoothed and trimmed.
        /// </summary>
        private FeedbackStatistics _doFeedback(int iFeedback, double[] fvs)
        {
            var fbProtocol = CalculatorSettings.NFBProtocol.Feedbacks[iFeedback];
            var usedRanges = _usedRanges[iFeedback];
            var realtimeStats = _realtimeStats[iFeedback];

            var nMeasure = fbProtocol.Measures.Count;
            var normalizedMeasure = fbProtocol.GetCombinedNormalizedMeasure(usedRanges, fvs);

            // The history stores the value before the 0..100 clamp, so the auto mean and deviation
            // see the raw values.
            realtimeStats.NormalizedFvHistory.Enqueue(normalizedMeasure);
            if (realtimeStats.NormalizedFvHistory.Count > _fvHistoryLength)
            {
                realtimeStats.NormalizedFvHistory.Dequeue();
            }
            normalizedMeasure = MathHelpers.Clamp(normalizedMeasure, 0, 100);

            var lst = new List<MeasureStatistics>(nMeasure);

            for (int i = 0; i < nMeasure; i++)
            {
                lst.Add(new MeasureStatistics
                {
                    Absolute = fvs[i],
                    Absolute2NormalizeRange = new Tuple<double, double>(usedRanges[i].Min, usedRanges[i].Max)
                });
            }

            var s = new FeedbackStatistics
            {
                MeasureStats = lst,
                CombinedNormalized = normalizedMeasure,
                Feedback = new Tuple<double, double>(.5, .5),
                Norm2FeedbackRange = new Tuple<double, double>(realtimeStats.NormalizedMeasureLowerLimit,
                    realtimeStats.NormalizedMeasureUpperLimit)
            };

            // Warm-up: until the history holds _fvHistoryLength values, neutral feedback (.5,.5)
            // is returned with the initial 10..90 window, and the smoothing filter is not fed.
            if (realtimeStats.NormalizedFvHistory.Count < _fvHistoryLength)
            {
                return s;
            }

            // _nSessionChunk is incremented before this call, so the window is first computed on
            // the chunk that fills the history and then every _fvHistoryLength chunks. For
            // example, a 15 s margin interval with 50 ms chunks gives 300 chunks.
            if (_nSessionChunk % _fvHistoryLength == 0)
            {
                if (_feedbackSessionSettings.NormalizedRangeMode == NormalizedRangeMode.Auto)
                {
                    var v = realtimeStats.NormalizedFvHistory.ToArray();
                    // Example: history mean 80 is clamped to 75, and a deviation of 10 halves to 5
                    // and is raised to 7.5, giving a window of [67.5, 82.5]. Since the mean stays
                    // in 25..75 and the half-width in 7.5..15, the 0/100 limits below never bind,
                    // and the width is always 15..30.
                    var mean = Measures.Mean(v);

                    if (mean < ThresholdLowerLimit)
                        mean = ThresholdLowerLimit;
                    else if (mean > ThresholdUpperLimit)
                        mean = ThresholdUpperLimit;
                    // Accord's sample (unbiased) standard deviation of the history.
                    var std = Measures.StandardDeviation(v, true) * MarginFactor / 2;

                    if (std > MarginLowerLimit)
                        std = MarginLowerLimit;
                    else if (std < MarginLowerLimit * .5)
                        std = .5 * MarginLowerLimit;

                    realtimeStats.NormalizedMeasureLowerLimit = Math.Max(0, mean - std);
                    realtimeStats.NormalizedMeasureUpperLimit = Math.Min(100, mean + std);
                }
                else
                {
                    // In manual mode the window is taken exactly as configured.
                    realtimeStats.NormalizedMeasureLowerLimit = _feedbackSessionSettings.NormalizedRangeManual.Item1;
                    realtimeStats.NormalizedMeasureUpperLimit = _feedbackSessionSettings.NormalizedRangeManual.Item2;
                }

                // Reports the refreshed window; otherwise the statistics keep the window set at
                // construction.
                s.Norm2FeedbackRange = new Tuple<double, double>(realtimeStats.NormalizedMeasureLowerLimit, realtimeStats.NormalizedMeasureUpperLimit);
            }
            
            // Clamps the 0..100 measure into the window so that the mapped feedback stays within
            // 0..1.
            var n = normalizedMeasure;
            if (n < realtimeStats.NormalizedMeasureLowerLimit)
            {
                n = realtimeStats.NormalizedMeasureLowerLimit;
            }

            if (n > realtimeStats.NormalizedMeasureUpperLimit)
            {
                n = realtimeStats.NormalizedMeasureUpperLimit;
            }

            // Maps linearly onto 0..1. For example, window [67.5, 82.5] and n = 75 give 0.5.
            var feedback = (n - realtimeStats.NormalizedMeasureLowerLimit) /
                           (realtimeStats.NormalizedMeasureUpperLimit - realtimeStats.NormalizedMeasureLowerLimit);

            double fbSmoothed;
            // Smoothing only applies when its period exceeds two chunk periods. With 50 ms chunks,
            // Smoothing must be above 0.1 s. The filter is fed one value per chunk.
            if (_feedbackSessionSettings.Smoothing > 2 * RealUpdateInterval / 1000)
            {
                fbSmoothed = realtimeStats.SmoothingFilter.Filter(new[] { feedback })[0];
            }
            else
                fbSmoothed = feedback;

            // Only the smoothed value is trimmed. Feedback holds the raw mapped value and the
            // trimmed, smoothed value.
            if (fbSmoothed > _feedbackSessionSettings.FinalFeedbackTrimRange.Item2)
                fbSmoothed = _feedbackSessionSettings.FinalFeedbackTrimRange.Item2;
            if (fbSmoothed < _feedbackSessionSettings.FinalFeedbackTrimRange.Item1)
                fbSmoothed = _feedbackSessionSettings.FinalFeedbackTrimRange.Item1;

            s.Feedback = new Tuple<double, double>(feedback, fbSmoothed);
            return s;
        }



        /// <summary>
        /// Starts the consumer task and subscribes to the data source right away.
        /// CalculatorSettings stays null until SetupSource, and the handler ignores data in Idle.
        /// </summary>
        protected NFBControllerBase(IEEGDataSource eegDataSource)
        {
            _eegDataSource = eegDataSource;
            State = NFBState.Idle;

            EEGChunkQueue = new BlockingCollection<NFBEEGChunk>(new ConcurrentQueue<NFBEEGChunk>());

            Task.Factory.StartNew(() =>
            {
                // Blocks until chunks arrive. The loop ends once Dispose calls CompleteAdding and
                // the queue is empty.
                foreach (var d in EEGChunkQueue.GetConsumingEnumerable())
                {
                    // After Dispose, queued chunks are drained without processing.
                    if(Disposed) continue;

                    // The mutex is held for the whole chunk so that State cannot change between
                    // the feedback and recording decisions. It is released in finally before
                    // NFBUpdate is raised.
                    MutexSafeCall.WaitOne();
                    ProtocolStatistics feedbackStats = null;
                    double[,] filteredReferencedData;
                    double[,] cleanData = null;
                    try
                    {

                    // Chunks can also come from ReadyForBaseline and BaselineRecording. The state
                    // is read at consumption time, and only FeedbackRecording computes feature
                    // values.
                    if (State == NFBState.FeedbackRecording)
                    {
                        var protocol = CalculatorSettings.NFBProtocol;
                        var allFvsChunk = FeedChunkGetFeedback(d.Data, out filteredReferencedData, out cleanData);
                        // Splits the flat feature vector into one array per feedback, in the same
                        // order as protocol.Feedbacks.
                        var chunkFvs = protocol.BreakDownFvs(allFvsChunk);
                        // Must run before _doFeedback, whose window refresh depends on this count.
                        _nSessionChunk++;
                        feedbackStats = new ProtocolStatistics(protocol.Feedbacks.Count);

                        for (int i = 0; i < protocol.Feedbacks.Count; i++)
                        {
                            feedbackStats.Add(_doFeedback(i, chunkFvs[i]));
                        }

                        // The statistics are converted once, and that chunk goes both to the
                        // subclass outlet and to the XDF feedback stream.
                        var lslChunk = protocol.InstantaneousStats2LSLChunk(feedbackStats);
                        SendStats(protocol, lslChunk);

                        _xdfWriter?.WriteDoubleChunk(NFBXDFFile.FeedbackStreamId, lslChunk, null);

                    }
                    else
                    {
                        filteredReferencedData = FeedChunkGetFilteredReferencedData(d.Data);
                    }

                    // The raw data, not the filtered data, goes to stream id 1, the EEG header
                    // written in _startXDFWriter. Example: SampleIndex 250 at 250 Hz stamps the
                    // first column at 1.0 s.
                    if (State == NFBState.BaselineRecording || State == NFBState.FeedbackRecording)
                    {
                        var nS = d.Data.GetLength(1);
                        var times = new double[nS];
                        for (int i = 0; i < nS; i++)
                            times[i] = ((double)d.SampleIndex + i) / CalculatorSettings.SamplingRate;
                        _xdfWriter?.WriteDoubleChunk(1, d.Data, times);
                    }

                    }
                    finally
                    {
                        MutexSafeCall.ReleaseMutex();
                    }

                    NFBUpdate?.Invoke(this, new NFBUpdateArgs() { Time = (double)d.SampleIndex / CalculatorSettings.SamplingRate, 
                        Feedbacks = feedbackStats, FilteredReferencedData = filteredReferencedData,CleanData = cleanData});
                }

                // The consumer owns the queue's disposal. Setting the field to null lets _calc
                // stop adding.
                EEGChunkQueue.Dispose();
                EEGChunkQueue = null;
            }).ContinueWith(c =>
            {
                // Runs only if the consumer loop faults and reports the fault through
                // TaskExceptionEvt along with the state at that time.
                TaskExceptionEvt?.Invoke(this,
                    new TaskExceptionEventArgs()
                    {
                        Ex =
                            new Exception("EEG Queue task. Ex: " + c.Exception?.Message + ", State=" + State.ToString(),
                                c.Exception)
                    });
            }, TaskContinuationOptions.OnlyOnFaulted);

            // Subscribes after the queue and consumer exist, so the first data event already finds
            // the queue.
            _eegDataSource.NewEEGData += EEGDataSourceOnNewEEGData;
            _listeningToEEGData = true;
        }


        /// <summary>
        /// Allowed from Idle or from either Ready state, and refused while a wake-up is running. It
        /// replaces CalculatorSettings with defaults (1 s baseline, default protocol, no existing
        /// baseline). The data handler finishes the move to ReadyForBaseline once WakeUp completes.
        /// Each early exit releases the mutex that was taken by hand here.
        /// </summary>
        public void SetupSource(int sRate, List<string> channelNames, string sessionFolder)
        {
            MutexSafeCall.WaitOne();
            if (State != NFBState.Idle && State != NFBState.ReadyForBaseline && State != NFBState.ReadyForFeedback)
            {
                MutexSafeCall.ReleaseMutex();
                throw new Exception("NFBController is not in idle or ready for baseline/feedback state.");
            }

            if (_wakeUpTask != null && _wakeUpTask.Status == TaskStatus.Running)
            {
                MutexSafeCall.ReleaseMutex();
                throw new Exception("SetupSource already running.");
            }

            CalculatorSettings = new NFBCalculatorSettings
            {
                ChannelNames = channelNames,
                SamplingRate = sRate,
                SessionFolder = sessionFolder,
                UseExistingBaseline = false,
                BaselineRecordingLengthSec = 1,
                NFBProtocol = NFBProtocol.GetDefault()
            };
            // The subclass hook sees the new settings before WakeUp starts.
            SendCalculatorSettings();

            _wakeUpTask = Task<List<string>>.Factory.StartNew(WakeUp);

            _wakeUpTask.ContinueWith(c =>
            {
                TaskExceptionEvt?.Invoke(this, new TaskExceptionEventArgs() { Ex = new Exception("Wake Up Task", c.Exception) });
            }, TaskContinuationOptions.OnlyOnFaulted);
            var oldState = State;
            State = NFBState.SettingSourceInfo;
            NewState?.Invoke(this, new NewStateArgs { OldState = oldState, NewState = NFBState.SettingSourceInfo });
            MutexSafeCall.ReleaseMutex();
        }

        /// <summary>
        /// Returns fixed patient fields that _startXDFWriter copies into the XDF header metadata.
        /// </summary>
        private PatientInformation _getPatientInformation()
        {
            var pi = new PatientInformation
            {
                FirstName = "John",
                LastName = "Smith",
                Ethnicity = "Caucasian",
                DateOfBirth = new DateTime(1980, 1, 1)
            };
            return pi;
        }

        public void CancelBaseline()
        {
            SafeCall(_cancelBaseline);
        }

        /// <summary>
        /// Closes the partial baseline writer and returns to ReadyForBaseline. _sampleIndex is
        /// reset by the next StartBaseline.
        /// </summary>
        private void _cancelBaseline()
        {
            if (State != NFBState.BaselineRecording)
            {
                throw new Exception("not in Baseline Recording state.");
            }

            _xdfWriter?.Dispose();
            _xdfWriter = null;
            State = NFBState.ReadyForBaseline;
            NewState?.Invoke(this, new NewStateArgs() { OldState = NFBState.BaselineRecording, NewState = NFBState.ReadyForBaseline, Data = ReferencedFilteredLabels });
        }

        public void CancelFeedback()
        {
            SafeCall(_cancelFeedback);
        }


        protected virtual void StopFeedbackOutlet() { }

        /// <summary>
        /// Valid from FeedbackRecording or Paused. It closes the session writer and the outlet so
        /// that a later StartFeedback can open new ones, since _startXDFWriter requires a null
        /// writer.
        /// </summary>
        private void _cancelFeedback()
        {
            if (State != NFBState.FeedbackRecording && State != NFBState.Paused)
            {
                throw new Exception("not in Feedback state.");
            }

            _xdfWriter?.Dispose();
            _xdfWriter = null;
            StopFeedbackOutlet();
            var oldState = State;
            State = NFBState.ReadyForFeedback;
            NewState?.Invoke(this, new NewStateArgs() { OldState = oldState, NewState = NFBState.ReadyForFeedback });
        }

        public void StartFeedback(FeedbackSessionSettings sessionSettings)
        {
            SafeCall(sessionSettings, _startFeedback);
        }

        /// <summary>
        /// Needs BaselineRanges and RealUpdateInterval from the baseline phase. The history length
        /// is the margin interval divided by the chunk period and rounded up, for example ceil(15 *
        /// 1000 / 50) = 300 chunks.
        /// </summary>
        private void _startFeedback(FeedbackSessionSettings feedbackSessionSettings)
        {
            _feedbackSessionSettings = feedbackSessionSettings;
            _checkFeedbackSessionSettings();
            _usedRanges = BaselineRanges.Adjust(_feedbackSessionSettings.AbsoluteRangeStdFactor);
            _fvHistoryLength = (int)Math.Ceiling(_feedbackSessionSettings.MarginUpdateInterval * 1000 / RealUpdateInterval);

            if (State != NFBState.ReadyForFeedback)
                throw new Exception("NFBController is not in ready for feedback state.");

            // Opens the session XDF file and, through StartFeedbackOutlet, the subclass outlet.
            _startXDFWriter(false);

            var smoothingCutOffFreq = 1 / (feedbackSessionSettings.Smoothing);
            var nF = CalculatorSettings.NFBProtocol.Feedbacks.Count;
            _realtimeStats = new List<FeedbackRealtimeStats>(nF);
            for (int i = 0; i < nF; i++)
            {
                // Each feedback starts with window 10..90, which is reported only until the first
                // full history replaces it.
                _realtimeStats.Add(new FeedbackRealtimeStats
                {
                    NormalizedFvHistory = new Queue<double>(_fvHistoryLength),
                    NormalizedMeasureLowerLimit = Math.Max(0, 10),
                    NormalizedMeasureUpperLimit = 90,
                    SmoothingFilter = GetSmoothingFilter(smoothingCutOffFreq)
                });
            }

            // Both counters restart so that window timing and the session length end check start
            // from this point.
            _nSessionChunk = 0;
            _sampleIndex = 0;

            State = NFBState.FeedbackRecording;
            NewState?.Invoke(this, new NewStateArgs() { OldState = NFBState.ReadyForFeedback, NewState = NFBState.FeedbackRecording });
        }


        /// <summary>
        /// Returns false without any state change when an existing baseline file is more than 1 s
        /// shorter than required. For example, a 60 s baseline needs a Duration of at least 59 s.
        /// Read errors propagate after the mutex is released.
        /// </summary>
        public bool StartBaseline(NFBSettings settings)
        {
            MutexSafeCall.WaitOne();
            CalculatorSettings.UpDateFromNFBSettings(settings);
            if (CalculatorSettings.UseExistingBaseline)
            {
                try
                {
                    var recording = RecordingChunk.FromXDFFile(BaselineXDFPath, out var _);
                    if (recording.Duration < CalculatorSettings.BaselineRecordingLengthSec - 1)
                    {
                        MutexSafeCall.ReleaseMutex();
                        return false;
                    }
                }
                catch
                {
                    MutexSafeCall.ReleaseMutex();
                    throw;
                }
            }

            // The chunk size is recomputed because the updated settings may switch between source
            // and surface protocols.
            var desiredUpdateInterval = CalculatorSettings.NFBProtocol.IsSourceProtocol
                ? DesiredUpdateIntervalSourceProtocol
                : DesiredUpdateIntervalSurfaceOnlyProtocol;
            SamplesPerChunk = TimingHelpers.CalcSamplesPerChunk(CalculatorSettings.SamplingRate,
                desiredUpdateInterval, out var realUpdatePeriod);
            RealUpdateInterval = realUpdatePeriod;

            // Reallocating the buffer drops any partial chunk collected in ReadyForBaseline.
            _chunk = new double[CalculatorSettings.ChannelNames.Count, SamplesPerChunk];
            _chunkSampleIndex = 0;

            if (State != NFBState.ReadyForBaseline && State != NFBState.ReadyForFeedback)
            {
                MutexSafeCall.ReleaseMutex();
                throw new Exception("NFBController is not in ReadyForBaseline or ReadyForFeedback state.");
            }
            SendCalculatorSettings();

            // For a fresh recording, WakeUp runs again in the background. The handler ignores data
            // in BaselineRecording until it finishes, so the baseline counts from that point.
            if (!CalculatorSettings.UseExistingBaseline)
            {
                _sampleIndex = 0;
                _wakeUpTask = Task<List<string>>.Factory.StartNew(WakeUp);
                _startXDFWriter(true);
                State = NFBState.BaselineRecording;
            }
            else
            {
               // For an existing file, wake-up and baseline computation run in one task, and the
               // handler polls it in BaselineAnalysis.
               _wakeAndCalculateBaselineTask = Task.Factory.StartNew(() =>
                {
                    WakeUp();
                    var ret = CalculateBaselineParams(BaselineXDFPath, out var stats);
                    if (ret.IsNullOrEmpty())
                    {
                        BaselineRanges = CalculatorSettings.NFBProtocol.ExtractBaselineRanges(stats);
                    }
                    else
                        throw new Exception(ret);
                }).ContinueWith(c =>
                {
                    TaskExceptionEvt?.Invoke(this,
                        new TaskExceptionEventArgs()
                        {
                            Ex = new Exception("Wake and Calculate Baseline Task.", c.Exception)
                        });
                }, TaskContinuationOptions.OnlyOnFaulted);

                State = NFBState.BaselineAnalysis;
            }

            NewState?.Invoke(this, new NewStateArgs { OldState = NFBState.ReadyForBaseline, NewState = State });
            MutexSafeCall.ReleaseMutex();
            return true;
        }

        private EEGChannel[] _generateXdfEegChannels()
        {
            var calcChannels = CalculatorSettings.ChannelNames;
            var channelCount = calcChannels.Count;
            var eegCh = new EEGChannel[channelCount];
            for (int i = 0; i < channelCount; i++)
            {
                eegCh[i] = new EEGChannel { Label = calcChannels[i] };
            }

            return eegCh;
        }

        /// <summary>
        /// Writes the stream headers: EEG (id 1) and markers always, plus the feedback statistics
        /// and NFB events streams for a session. It throws if a writer is still open, so every path
        /// that ends a recording must dispose the writer and set it to null.
        /// </summary>
        private void _startXDFWriter(bool isBaseline)
        {
            if (_xdfWriter != null)
                throw new Exception("bug: XDF writer must be null here.");

            var xdfPath = isBaseline ? BaselineXDFPath : SessionXDFPath;
            _xdfWriter = new XDFWriter(xdfPath);

            var pi = _getPatientInformation();

            var ei = new LSLEEGMetaData
            {
                Channels = _generateXdfEegChannels(),
                NFX = new XDFNFXMetaData
                {
                    RecordingType = isBaseline ? "NFBaseline" : "NFSession",
                    RecordingTime = DateTime.Now.ToString(CultureInfo.InvariantCulture),
                    Ethnicity = pi.Ethnicity,
                    FirstName = pi.FirstName,
                    LastName = pi.LastName,
                    DOB = pi.DateOfBirth.ToString(CultureInfo.InvariantCulture),
                    Comments = "no comment",
                    DeviceSerialNo = "123",
                }
            };

            var info = new LSLStreamInfo
            {
                ChannelCount = ei.Channels.Length,
                Type = "EEG",
                NominalSamplingRate = CalculatorSettings.SamplingRate,
                Description = ei,
                Name = "NFB Data",
                ChannelFormat = "double64",
                SourceId = "NoSourceId",
           };
            // Id 1 matches the literal the consumer uses for raw EEG chunks.
            _xdfWriter.WriteStreamHeader(info, 1);

            // Markers
            info = new LSLStreamInfo
            {
                ChannelCount = 1,
                Type = "events",
                NominalSamplingRate = 0,
                Description = new LSLEEGMetaData { Channels = new[] { new EEGChannel { Label = "Markers" } } },
                Name = "events",
                ChannelFormat = "string",
                SourceId = "NoSourceId",
            };
            _xdfWriter.WriteStreamHeader(info, NFBXDFFile.MarkerEventsStreamId);

            if (isBaseline)
                return;

            var ch = CalculatorSettings.NFBProtocol.GetLSLChannelNames();

            // Feedback 
            info = new LSLStreamInfo
            {
                ChannelCount = ch.Length,
                Type = "FeedbackStat",
                NominalSamplingRate = 1000.0 / RealUpdateInterval,
                Description =
                    new LSLEEGMetaData
                    {
                        Channels =
                            ch,
                        NFX = new XDFNFXMetaData
                        {
                            RecordingType = "FeedbackStat",
                            RecordingTime = DateTime.Now.ToString(CultureInfo.InvariantCulture),
                            Ethnicity = pi.Ethnicity,
                            FirstName = pi.FirstName,
                            LastName = pi.LastName,
                            DOB = pi.DateOfBirth.ToString(CultureInfo.InvariantCulture),
                            Comments = "no comment",
                            DeviceSerialNo = "123",
                        }
                    },
                Name = "NordenixNFB",
                ChannelFormat = "double64",
                SourceId = "NoSourceId",
            };
            _xdfWriter.WriteStreamHeader(info, NFBXDFFile.FeedbackStreamId);

            // The subclass outlet is started with the same stream info as the XDF header.
            StartFeedbackOutlet(info);

            info = new LSLStreamInfo
            {
                ChannelCount = 1,
                Type = "NFBEvents",
                NominalSamplingRate = 0,
                Description =
                    new LSLEEGMetaData { Channels = new[] { new EEGChannel { Label = "Events" } } },
                Name = "NFBEvents",
                ChannelFormat = "string",
                SourceId = "NoSourceId",
            };
            _xdfWriter.WriteStreamHeader(info, NFBXDFFile.EventsStreamId);

            var baselineRangeText = "Baseline Range: " + CalculatorSettings.NFBProtocol.GetStatString(BaselineRanges);
            // The baseline ranges are recorded as the first event, at time 0.
            _xdfWriter.WriteStringChunk(NFBXDFFile.EventsStreamId, new List<string[]>(1) { new[] { baselineRangeText } }, new double[] { 0 });
            _events = new NFBSessionEvents { new NFBSessionEvent { SampleIndex = 0, EventDescription = baselineRangeText } };
        }


        /// <summary>
        /// Ignored outside the recording states or without an open writer. The timestamp is the
        /// recording time minus SecondsAgo, floored at 0. For example, _sampleIndex 5000 at 250 Hz
        /// is 20 s, and SecondsAgo 3 gives 17 s.
        /// </summary>
        public void SendPredefinedMarker(PredefinedMarkerRequest request)
        {
            if (_xdfWriter == null || (State != NFBState.BaselineRecording && State != NFBState.FeedbackRecording)) return;

            var stamp = Math.Max(0, _sampleIndex / (double)CalculatorSettings.SamplingRate - request.SecondsAgo);

            _xdfWriter.WriteStringChunk(NFBXDFFile.MarkerEventsStreamId, new List<string[]>(1) { new[] { request.MarkerName } }, new double[] { stamp });
        }

        /// <summary>
        /// Writes the cancel marker name at the current recording time. Its meaning is left to
        /// whatever reads the file.
        /// </summary>
        public void CancelLastPredefinedMarker()
        {
            if (_xdfWriter == null || (State != NFBState.BaselineRecording && State != NFBState.FeedbackRecording)) return;

            var stamp = _sampleIndex / (double)CalculatorSettings.SamplingRate;
            _xdfWriter.WriteStringChunk(NFBXDFFile.MarkerEventsStreamId, new List<string[]>(1) { new[] { MarkerConsts.CancelLastPredefinedMarkerName } }, new double[] { stamp});
        }

        protected virtual void StartFeedbackOutlet(LSLStreamInfo feedbackStreamInfo)
        {
        }

        protected virtual void SendCalculatorSettings()
        {
        }


        /// <summary>
        /// Runs on the data source's thread and holds the mutex for the whole call. Every throw or
        /// early return first releases it. What happens to the block depends on State.
        /// </summary>
        private void EEGDataSourceOnNewEEGData(object sender, SourceDataEventArgs e)
        {
            MutexSafeCall.WaitOne();
            var nChannel = e.Data.GetLength(0);
            var nSample = e.Data.GetLength(1);

            switch (State)
            {
                // Polls the wake-up task on each block, and samples arriving meanwhile are
                // discarded. When it finishes, chunking is set up and the state moves to
                // ReadyForBaseline. The block that triggers the change is not processed.
                case NFBState.SettingSourceInfo:
                    if (!_wakeUpTask.IsCompleted)
                        break;

                    if (_wakeUpTask.IsFaulted || _wakeUpTask.IsCanceled)
                    {
                        MutexSafeCall.ReleaseMutex();
                        throw new Exception("WakeUp task did not complete.", _wakeUpTask.Exception);
                    }

                    ReferencedFilteredLabels = _wakeUpTask.Result;

                    var desiredUpdateInterval = CalculatorSettings.NFBProtocol.IsSourceProtocol ? DesiredUpdateIntervalSourceProtocol : DesiredUpdateIntervalSurfaceOnlyProtocol;
                    SamplesPerChunk = TimingHelpers.CalcSamplesPerChunk(CalculatorSettings.SamplingRate, desiredUpdateInterval, out var realUpdatePeriod);
                    RealUpdateInterval = realUpdatePeriod;

                    this._chunk = new double[CalculatorSettings.ChannelNames.Count, SamplesPerChunk];

                    State = NFBState.ReadyForBaseline;

                    _sampleIndex = 0;
                    NewState?.Invoke(this, new NewStateArgs { OldState = NFBState.SettingSourceInfo, NewState = NFBState.ReadyForBaseline, Data = ReferencedFilteredLabels });


                    break;
                // Chunks are queued so that filtered data flows to NFBUpdate, but _calc never
                // reports an end here.
                case NFBState.ReadyForBaseline:
                    for (var i = 0; i < nSample; i++)
                        _calc(i);
                    break;

                case NFBState.BaselineRecording:
                    // Data is dropped until the wake-up started by StartBaseline completes.
                    if (!_wakeUpTask.IsCompleted)
                        break;

                    // More data after the full length is an error, because the last chunk normally
                    // moves the state to BaselineAnalysis.
                    if (_sampleIndex >= BaselineRecordingLengthSample)
                    {
                        MutexSafeCall.ReleaseMutex();
                        throw new Exception("Already got the required samples for baseline.");
                    }


                    for (var i = 0; i < nSample; i++)
                    {
                        if (_calc(i))
                        {
                            // The writer is closed before CalculateBaselineParams reads the same
                            // file.
                            _xdfWriter.Dispose();
                            _xdfWriter = null;

                            _baselineCalculationsTask = Task.Factory.StartNew(() =>
                            {
                                var ret = CalculateBaselineParams(BaselineXDFPath, out var statsResult);
                                if (ret.IsNullOrEmpty())
                                {
                                    BaselineRanges = CalculatorSettings.NFBProtocol.ExtractBaselineRanges(statsResult);
                                }
                                else
                                    throw new Exception(ret);
                                return ret;
                            });

                            _baselineCalculationsTask.ContinueWith(c =>
                                {
                                    TaskExceptionEvt?.Invoke(this,
                                        new TaskExceptionEventArgs()
                                        {
                                            Ex = new Exception("Baseline Calculations task.", c.Exception)
                                        });
                                },
                                TaskContinuationOptions.OnlyOnFaulted);


                            State = NFBState.BaselineAnalysis;
                            NewState?.Invoke(this,
                                new NewStateArgs
                                {
                                    OldState = NFBState.BaselineRecording,
                                    NewState = NFBState.BaselineAnalysis
                                });
                            // Stops the loop, so the rest of the block is not recorded.
                            break;
                        }
                    }
                    break;
                // Each block only polls the baseline task, and its samples are discarded. With an
                // existing baseline, Canceled or RanToCompletion of the stored task ends the wait.
                // For a fresh recording, Canceled, Faulted or a non-empty result string throw.
                // Waiting and running statuses keep waiting.
                case NFBState.BaselineAnalysis:
                    bool bCompleted = false;
                    if (CalculatorSettings.UseExistingBaseline)
                    {

                        if (_wakeAndCalculateBaselineTask == null)
                        {
                            MutexSafeCall.ReleaseMutex();
                            throw new Exception("WakeAndCalculateBaselineTask is null.");
                        }
                        switch (_wakeAndCalculateBaselineTask.Status)
                        {
                            case TaskStatus.Canceled:
                                bCompleted = true;
                                break;
                            case TaskStatus.Faulted:
                                MutexSafeCall.ReleaseMutex();
                                throw new Exception("wakeAndCalculateBaselineTask was faulted.");
                            case TaskStatus.RanToCompletion:
                                bCompleted = true;
                                break;
                            default:
                                MutexSafeCall.ReleaseMutex();
                                throw new ArgumentOutOfRangeException();
                            case TaskStatus.Created:
                                break;
                            case TaskStatus.WaitingForActivation:
                                break;
                            case TaskStatus.WaitingToRun:
                                break;
                            case TaskStatus.Running:
                                break;
                            case TaskStatus.WaitingForChildrenToComplete:
                                break;
                        }
                    }
                    else
                    {
                        if (_baselineCalculationsTask == null)
                        {
                            MutexSafeCall.ReleaseMutex();
                            throw new Exception("BaselineCalculationsTask is null.");
                        }

                        switch (_baselineCalculationsTask.Status)
                        {
                            case TaskStatus.Canceled:
                                MutexSafeCall.ReleaseMutex();
                                throw new Exception("baselineCalculationsTask was canceled.");
                            case TaskStatus.Faulted:
                                MutexSafeCall.ReleaseMutex();
                                throw new Exception("baselineCalculationsTask was faulted.");
                            case TaskStatus.RanToCompletion:
                                var ret = _baselineCalculationsTask.Result;
                                if (!ret.IsNullOrEmpty())
                                {
                                    MutexSafeCall.ReleaseMutex();
                                    throw new Exception("baselineCalculationsTask error result: " + ret);
                                }

                                bCompleted = true;
                                break;
                            default:
                                MutexSafeCall.ReleaseMutex();
                                throw new ArgumentOutOfRangeException();
                            case TaskStatus.Created:
                                break;
                            case TaskStatus.WaitingForActivation:
                                break;
                            case TaskStatus.WaitingToRun:
                                break;
                            case TaskStatus.Running:
                                break;
                            case TaskStatus.WaitingForChildrenToComplete:
                                break;
                        }
                    }

                    // The finished BaselineRanges travel in the event's Data.
                    if (bCompleted)
                    {
                        State = NFBState.ReadyForFeedback;
                        NewState?.Invoke(this,
                            new NewStateArgs
                            {
                                OldState = NFBState.BaselineAnalysis,
                                NewState = NFBState.ReadyForFeedback,
                                Data = BaselineRanges
                            });
                    }

                    break;
                // When the session length is reached, the mutex is released before Dispose, which
                // takes it itself and ends with base.Dispose. The rest of the block is discarded.
                case NFBState.FeedbackRecording:
                    for (var i = 0; i < nSample; i++)
                    {
                        if (_calc(i))
                        {
                            MutexSafeCall.ReleaseMutex();
                            Dispose();
                            return;
                        }
                    }

                    break;
                case NFBState.Done:
                    MutexSafeCall.ReleaseMutex();
                    throw new Exception("NFBController not supposed to receive EEG data in Done state.");
                default:
                    MutexSafeCall.ReleaseMutex();
                    throw new ArgumentOutOfRangeException();
                // Data arriving in these states is discarded.
                case NFBState.Idle:
                case NFBState.ReadyForFeedback:
                case NFBState.Paused:
                    MutexSafeCall.ReleaseMutex();
                    return;
            }
            MutexSafeCall.ReleaseMutex();
            return;


            // Copies one sample column into the buffer. When the buffer is full, it queues a copy
            // stamped with its start index and advances _sampleIndex. It returns true once the
            // current recording's target length is reached. Example: SamplesPerChunk 10 and a 60 s
            // baseline at 250 Hz (15000 samples) return true on the 1500th chunk.
            bool _calc(int dataSampleIndex)
            {
                // _chunk: nSourceChannels x nSamples
                for (int j = 0; j < nChannel; j++)
                {
                    // The incoming channel count must not exceed the buffer's row count,
                    // ChannelNames.Count.
                    _chunk[j, _chunkSampleIndex] = e.Data[j, dataSampleIndex];
                }

                _chunkSampleIndex++;

                if (_chunkSampleIndex < SamplesPerChunk)
                {
                    return false;
                }

                _chunkSampleIndex = 0;

                // Skipped once the consumer has disposed the queue or the queue is completed. The
                // index still advances below.
                if (EEGChunkQueue != null && !EEGChunkQueue.IsCompleted)
                {
                    EEGChunkQueue.Add(new NFBEEGChunk { SampleIndex = _sampleIndex, Data = _chunk.DeepCopy() });
                }

                _sampleIndex += SamplesPerChunk;

                // ReadyForBaseline has no target length.
                if (State == NFBState.ReadyForBaseline)
                    return false;

                var s = State == NFBState.FeedbackRecording ? SessionRecordingLengthSample : BaselineRecordingLengthSample;

                return _sampleIndex >= s;


            }

        }


        /// <summary>
        /// Runs on a background task and returns the labels published with ReadyForBaseline.
        /// </summary>
        protected abstract List<string> WakeUp();

        /// <summary>
        /// Must return an empty string on success with statistics in stats, or a message that the
        /// callers turn into an exception.
        /// </summary>
        protected abstract string CalculateBaselineParams(string baselineXDFPath, out double[,] stats);
        protected abstract double[,] FeedChunkGetFilteredReferencedData(double[,] data);
        protected abstract double[,] FeedChunkGetFeedback(double[,] data, out double[,] chunkFilteredReferenced, out double[,] chunkClean);

        /// <summary>
        /// Subclass hook that receives each feedback chunk alongside the XDF write.
        /// </summary>
        protected virtual void SendStats(NFBProtocol protocol, List<double[]> lslChunk)
        {
        }

        /// <summary>
        /// Repeat calls return at once. It unsubscribes first so no new data arrives, then takes
        /// the mutex; after an AbandonedMutexException, WaitOne still holds it. It completes the
        /// queue so the consumer loop ends, disposes only tasks that have finished, since
        /// Task.Dispose rejects running ones, closes the writer and moves to Done.
        /// </summary>
        public override void Dispose()
        {
            if(Disposed) return;
            Disposed = true;

            if (_listeningToEEGData)
            {
                _eegDataSource.NewEEGData -= EEGDataSourceOnNewEEGData;
                _listeningToEEGData = false;
            }

            try{
                MutexSafeCall.WaitOne();
            }catch (AbandonedMutexException){}

            EEGChunkQueue?.CompleteAdding();


            if (_wakeUpTask?.Status == TaskStatus.Canceled || _wakeUpTask?.Status == TaskStatus.Faulted || _wakeUpTask?.Status == TaskStatus.RanToCompletion)
                _wakeUpTask?.Dispose();
            if (_baselineCalculationsTask?.Status == TaskStatus.Canceled || _baselineCalculationsTask?.Status == TaskStatus.Faulted || _baselineCalculationsTask?.Status == TaskStatus.RanToCompletion)
                _baselineCalculationsTask?.Dispose();
            if (_wakeAndCalculateBaselineTask?.Status == TaskStatus.Canceled || _wakeAndCalculateBaselineTask?.Status == TaskStatus.Faulted || _wakeAndCalculateBaselineTask?.Status == TaskStatus.RanToCompletion)
                _wakeAndCalculateBaselineTask?.Dispose();

            _xdfWriter?.Dispose();
            _xdfWriter = null;

            var oldState = State;
            State = NFBState.Done;
            NewState?.Invoke(this, new NewStateArgs { OldState = oldState, NewState = NFBState.Done });
            MutexSafeCall.ReleaseMutex();
            base.Dispose();
        }



    }
}
