/*
 * Generates a test cosine signal on a timer. TaskLoopInitialWork derives the tick period and
 * samples per tick from the settings, publishes the sampling rate, subscribes to the timer and
 * starts it. Each tick builds one chunk: row 0 holds the cosine, every other channel gets a copy,
 * PeakCrossing is raised when a value goes from negative to zero or above, and the chunk is
 * emitted with the running tick index. A shared lock keeps tick processing and cancellation from
 * overlapping.
 */
using System;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Settings.Sources;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Lsl;

namespace Zalbezo.CascadeProcessing.Engines.Sources
{
    public class SinusoidalSource:ProcessingBlockBase,IPeakCrossing
    {
        private const int TickDurationMs = 40;
        private readonly IZalbezoTimer _timer;
        private readonly INetworkPublisher _networkPublisher;
        /// <summary>
        /// Counts emitted ticks; it is both the chunk Index and the time base of the cosine.
        /// </summary>
        private int _timeIndex;
        private int _samplePerTick;
        private int _tickPeriodms;

        /// <summary>
        /// Carried across ticks so that a crossing at a chunk boundary is still detected; starting
        /// at 1 means the first sample cannot fire.
        /// </summary>
        private double _oldSample;

        private double _timeMultiplier;
        private readonly object _lockTimer;

        public event EventHandler<PeakXingEvtArgs> PeakCrossing;
        
        public SinusoidalSource(SinusoidalSourceSettings settings,IZalbezoTimer timer,INetworkPublisher networkPublisher):base(settings)
        {
            _oldSample = 1;
            _timer = timer;
            _networkPublisher = networkPublisher;
            _lockTimer = new object();
        }

        protected override bool TaskLoopInitialWork()
        {
            var thisSettings = (SinusoidalSourceSettings) Settings;
            _timeIndex = 0;
            _tickPeriodms = TimingHelpers.CalcTimerAndSamples(thisSettings.SamplingRate, TickDurationMs, out _samplePerTick);
            // Phase advance per tick in radians, 2π·f·period; e.g. f = 10 Hz with a 40 ms period
            // gives 0.8π. Sample j then sits at a fraction j/_samplesPerTick of the way through
            // the tick.
            _timeMultiplier = 2 * Math.PI * thisSettings.Frequency * _tickPeriodms / 1000.0;
            _timer.Interval = _tickPeriodms;
            _timer.Elapsed += _timer_Elapsed;

            OnMetaDataReady(new MetaDataEventArgs
            {
                
                ProcMetaData = new BlockMetaData
                {
                    DataRate = thisSettings.SamplingRate,
                }

            });
            _timer.Start();
            return true;
        }

        private void _timer_Elapsed(object sender, EventArgs e)
        {
            // Paused ticks are skipped without advancing _timeIndex, so after resume the waveform
            // continues where it stopped.
            if (Paused)
            {
                return;
            }

            lock (_lockTimer)
            {
                var thisSet = (SinusoidalSourceSettings)Settings;
                // A ChannelCount of 0 makes the write to result[0, j] below throw
                // IndexOutOfRangeException.
                var result = new double[thisSet.ChannelCount, _samplePerTick];


                for (var j = 0; j < _samplePerTick; j++)
                {
                    var newVal = thisSet.Amplitude * Math.Cos(_timeMultiplier * (_timeIndex + ((double) j) / _samplePerTick)
                                                 + thisSet.Phase);
                    result[0, j] = newVal;


                    // Fires on an upward crossing, e.g. -0.2 followed by 0.3; an exact 0 after a
                    // negative value also counts.
                    if (_oldSample < 0 && newVal >= 0)
                    {
                        PeakCrossing?.Invoke(this, new PeakXingEvtArgs());
                    }
                    
                    _oldSample = newVal;
                }

            
                for (var j = 1; j < thisSet.ChannelCount; j++)
                {
                    for (var k = 0; k < _samplePerTick; k++)
                    {
                        result[j, k] = result[0, k];
                    }
                }

                OnDataOutputReady(new DataOutputReadyEventArgs
                {
                    ProcResult = new DataFlow {
                        Index = _timeIndex, Data =  result
                    }
                });
                _timeIndex++;
            }
            
        }

        protected override void TaskCancelled()
        {
            // Taking the tick lock waits for any tick in progress to finish before the timer is
            // stopped and disposed.
            lock (_lockTimer)
            {
                if (_timer.IsRunning)
                {
                    _timer.Stop();
                }
                _timer.Elapsed -= _timer_Elapsed;
                _timer.Dispose();
            }

        }
    }
}
