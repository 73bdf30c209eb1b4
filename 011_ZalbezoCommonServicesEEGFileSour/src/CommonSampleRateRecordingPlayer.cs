/*
 * Plays a stored multichannel recording back as if it were a live EEG source. The constructor
 * checks the recording and schedules a single Resolved event that reports the common sampling rate
 * and channel count. StartEEGStream then runs a multimedia timer. On each tick it copies a fixed
 * block of samples from a shared read position into a channel-by-sample array and raises
 * NewEEGData. Jump2Time moves that position under a lock shared with the tick handler, and Pause,
 * Resume and Dispose set flags that each tick checks.
 */
using System;
using System.Threading;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.Common.WinServices;

namespace Zalbezo.Common.Services.EEGFileSources
{
    public class CommonSampleRateRecordingPlayer : IEEGRecordedDataSource
    {
        /// <summary>
        /// Channel 0's data length sets how many samples playback runs for, both when seeking and
        /// when streaming.
        /// </summary>
        private readonly RecordingChunk _recording;
        private bool _stopRequested;
        private bool _paused;
        /// <summary>
        /// Guards _sampleNo, which Jump2Time and the timer tick handler both change from different
        /// threads.
        /// </summary>
        private readonly object _sampleNoLock;
        private int _sampleNo;
        private readonly RecordingPlayerSettings _settings;
        private readonly Timer _resolveTimer;
        private MultimediaTimer _signalTimer;


        /// <param name="recording">RecordingChunk</param>
        /// <param name="settings">RecordingPlayerSettings</param>
        public CommonSampleRateRecordingPlayer(RecordingChunk recording, RecordingPlayerSettings settings)
        {
            _recording = recording ?? throw new Exception("recording is null");
            if (!_recording.IsValid())
            {
                throw new Exception("recording has no valid data.");
            }

            _settings = settings;
            _sampleNoLock = new object();
            _resolveTimer = new Timer(_timerCallback);
            // Fires once after 300 ms; an infinite period means the callback never repeats.
            _resolveTimer.Change(300, Timeout.Infinite);
        }

        private void _timerCallback(object state)
        {
            // The callback runs only once, so the timer is disposed before Resolved is raised.
            _resolveTimer.Dispose();
            Resolved?.Invoke(this, new InletResolvedEventArgs
            {
                Success = true,
                SamplingRate = _recording.CommonSamplingRate,
                ChannelCount = _recording.Channels.Count
            });
        }

        public void Dispose()
        {
            // Only sets a flag; the next tick of the running playback timer sees it and disposes
            // that timer.
            _stopRequested = true;
        }

        public event EventHandler<SourceDataEventArgs> NewEEGData;

        public event EventHandler<InletResolvedEventArgs> Resolved;

        public event EventHandler<SourceEndedEventArgs> SourceEnded;

        /// <summary>
        /// Sets the read pointer to specified time in seconds (from the start of recording).
        /// </summary>
        public int Jump2Time(double timeSec)
        {
            if (timeSec < 0 || timeSec > _recording.Duration)
            {
                throw new ArgumentOutOfRangeException(nameof(timeSec), "Requested time is out of bounds");
            }

            // For example, 1.5 s at 250 Hz gives sample 375.
            var newSampleNo = (int)Math.Round(timeSec * _recording.CommonSamplingRate);
            // timeSec equal to Duration can round to one past the end, so it is clamped to the
            // last index.
            if (newSampleNo >= _recording.Channels[0].Data.Length)
            {
                newSampleNo = _recording.Channels[0].Data.Length - 1;
            }

            lock (_sampleNoLock)
            {
                _sampleNo = newSampleNo;
            }

            MessageFromSource?.Invoke(this, new MessageFromSourceEventArgs { Message = "Time travel!" });
            return newSampleNo;
        }

        public void Resolve()
        {
            throw new NotSupportedException();
        }

        public event EventHandler<MessageFromSourceEventArgs> MessageFromSource;

        public event EventHandler<TaskExceptionEventArgs> ExceptionOccurred;

        public void Pause()
        {
            _paused = true;
        }
        
        public void Resume()
        {
            _paused = false;
        }

        public void StartEEGStream(CancellationTokenSource ct)
        {
            var fs = (int)Math.Round(_recording.CommonSamplingRate); 
            var nChan = _recording.Channels.Count;
            var dataIntervalMs = TimingHelpers.CalcTimerAndSamples(fs, 40, out var samplesPerTick); // millseconds
            // The tick interval is divided by playback speed; for example, a 40 ms interval at
            // speed 2 becomes 20 ms, so the same block size is sent twice as often.
            var dataInterval = (int)(dataIntervalMs / _settings.PlayBackSpeed); // in milliseconds
            // Very high speeds could truncate the interval to 0, so it is held at a minimum of 1
            // ms.
            if (dataInterval < 1)
            {
                dataInterval = 1;
            }

            var maxRec = _recording.Channels[0].Data.Length;
            // Each start plays from the beginning and replaces any earlier Jump2Time position.
            _sampleNo = 0;

            _signalTimer = new MultimediaTimer { Interval = dataInterval };
            _signalTimer.Elapsed += (_, __) =>
            {
                try
                {
                    if (_stopRequested)
                    {
                        _signalTimer.Dispose();
                        return;
                    }

                    // While paused, ticks return without advancing, so the position is kept for
                    // Resume.
                    if (_paused)
                    {
                        return;
                    }

                    // Row i holds channel i, and column j holds the j-th sample of this tick.
                    var buffer = new double[nChan, samplesPerTick];
                    lock (_sampleNoLock)
                    {
                        for (var j = 0; j < samplesPerTick; j++)
                        {
                            // This is checked before each sample, so a loop can wrap partway
                            // through a block and the block is still filled from sample 0.
                            if (_sampleNo >= maxRec)
                            {
                                if (_settings.Loop)
                                {
                                    _sampleNo = 0;
                                    SourceEnded?.Invoke(this, new SourceEndedEventArgs { Restarting = true });
                                }
                                else
                                {
                                    // Without looping, the timer stops and the partly filled
                                    // buffer is never sent.
                                    _signalTimer.Dispose();
                                    SourceEnded?.Invoke(this, new SourceEndedEventArgs { Restarting = false });
                                    return;
                                }
                            }

                            for (var i = 0; i < nChan; i++)
                            {
                                buffer[i, j] = _recording.Channels[i].Data[_sampleNo];
                            }

                            _sampleNo++;
                        }
                    }
                    
                    NewEEGData?.Invoke(this, new SourceDataEventArgs{Data = buffer});
                }
                catch (Exception exc)
                {
                    // Subscribers are told of the failure before the exception is rethrown to the
                    // timer.
                    ExceptionOccurred?.Invoke(this, new TaskExceptionEventArgs { Ex = exc });
                    throw;
                }
            };

            _signalTimer.Start();
        }

        /// <summary>
        /// Recorded playback supplies only EEG data, so an impedance stream is not available.
        /// </summary>
        public void StartImpedanceStream(CancellationTokenSource ct)
        {
            throw new NotSupportedException();
        }
    }
}
