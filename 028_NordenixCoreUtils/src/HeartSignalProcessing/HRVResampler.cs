/*
 * Detects heart beats in a sampled signal, drops implausible inter-beat intervals and resamples
 * beat-derived heart rate and intensity onto an evenly spaced time grid. GetBeats flags steep
 * negative values of the differenced signal as beat positions, turns them into intervals, cleans
 * them with _getCleanBeats and then stores each beat's peak amplitude. The resulting list has the
 * shape PrepareForResampling takes; it builds per-beat arrays plus the grid, and Interpolate
 * evaluates both series on that grid. HeartSignalBuffer keeps a sliding 12-second window with the
 * absolute index of its oldest sample, and OfflineHeartRateProcessor pushes a whole recording
 * through it chunk by chunk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.Interpolation;
using MathNet.Numerics.Statistics;
using Zalbezo.Common.ComplexOperations;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder;
using Nordenix.CoreUtils.InverseProcessing;

namespace Nordenix.CoreUtils.HeartSignalProcessing
{
    /// <summary>
    /// The four uneven arrays hold one entry per beat, in beat order. EvenTime is a single-row
    /// matrix of grid times in seconds, the shape that GridDataV4 and the [0, i] indexing in
    /// Interpolate expect.
    /// </summary>
    public class ResamplingInformation
    {
        public double[] UnEvenTime { get; set; }
        public double[] UnEvenIntensity { get; set; }
        public double[] UnEvenHeartRate { get; set; }
        public double[] InterBeatIntervalsClean { get; set; }
        public double[,] EvenTime { get; set; }

    }

    public class HeartRateProcessorBase
    {
        protected FilterIIR2ndOrder FilterULF;
        protected FilterIIR2ndOrder FilterVLF;
        protected FilterIIR2ndOrder FilterLF;
        protected FilterIIR2ndOrder FilterHF;
        protected readonly double HRVSamplingInterval;
        protected const int MIN_IBI_COUNT = 4;
        /// <summary>
        /// Samples per second; converts sample indices to seconds and interval lengths in samples
        /// to milliseconds.
        /// </summary>
        protected readonly int IncomingSamplingRate;

        /// <summary>
        /// Both values are later used as divisors, so zero or negative values are rejected here.
        /// </summary>
        protected HeartRateProcessorBase(int samplingRate, double hrvSamplingInterval)
        {
            if (samplingRate <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(samplingRate),
                    "Sampling rate must be greater than zero.");
            }

            if (hrvSamplingInterval <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(hrvSamplingInterval),
                    "HRV sampling interval must be greater than zero.");
            }

            IncomingSamplingRate = samplingRate;
            HRVSamplingInterval = hrvSamplingInterval;
        }

        /// <summary>
        /// Needs at least one beat, in ascending time order, because the first and last entries
        /// bound the grid. The grid holds the multiples of HRVSamplingInterval inside [first,
        /// last]. Example: beats at 1.3 s and 5.9 s with a 0.25 s interval give ceil(5.2) = 6 and
        /// floor(23.6) = 23, so 18 points from 1.5 s to 5.75 s. Every grid time lies inside the
        /// beat range, so no interpolator has to extrapolate.
        /// </summary>
        protected ResamplingInformation PrepareForResampling(List<BeatInfo> beats)
        {
            var numberOfBeats = beats.Count;
            var unEvenTime = new double[numberOfBeats];
            var firstBeatTime = ((double)beats[0].BeatTimeIndex) / IncomingSamplingRate;
            var lastBeatTime = ((double)beats[numberOfBeats - 1].BeatTimeIndex) / IncomingSamplingRate;

            var firstResampledTimeStamp = (int) (Math.Ceiling(firstBeatTime / HRVSamplingInterval));
            var lastResampledTimeStamp = (int) Math.Floor(lastBeatTime / HRVSamplingInterval);
            var resampledLength = lastResampledTimeStamp - firstResampledTimeStamp + 1;

            // With fewer than two grid points there is nothing to resample, so this throws instead
            // of returning a degenerate grid.
            if (resampledLength <= 1)
            {
                throw new Exception("too narrow time range.");
            }

            var evenTime = new double[1, resampledLength];
            for (var i = firstResampledTimeStamp; i <= lastResampledTimeStamp; i++)
            {
                evenTime[0, i - firstResampledTimeStamp] = i * HRVSamplingInterval;
            }

            var unEvenIntensity = new double[numberOfBeats];
            var unEvenHeartRate = new double[numberOfBeats];
            var interBeatIntervalsClean = new double[numberOfBeats];

            for (var i = 0; i < numberOfBeats; i++)
            {
                unEvenTime[i] = ((double) beats[i].BeatTimeIndex) / IncomingSamplingRate;
                unEvenIntensity[i] = beats[i].Intensity;
                // Converts an interval in milliseconds to beats per minute: 800 ms gives 60000 /
                // 800 = 75 bpm. Beats from GetBeats carry millisecond intervals because
                // _getCleanBeats converted them.
                unEvenHeartRate[i] = 1000.0 * 60 / beats[i].InterBeatInterval;
                interBeatIntervalsClean[i] = beats[i].InterBeatInterval;
            }

            var resamplingInfo = new ResamplingInformation
            {
                UnEvenTime = unEvenTime,
                UnEvenIntensity = unEvenIntensity,
                UnEvenHeartRate = unEvenHeartRate,
                InterBeatIntervalsClean = interBeatIntervalsClean,
                EvenTime = evenTime
            };
            return resamplingInfo;

        }

        /// <summary>
        /// Builds one interpolant over (beat time, intensity) and one over (beat time, heart rate),
        /// then evaluates both at every grid time. Both outputs have the grid's length, not the
        /// beat count. The sorted MathNet builders require UnEvenTime in ascending order, and any
        /// enum value not handled here throws.
        /// </summary>
        protected HRAndIntensity Interpolate(ResamplingInformation resamplingInfo, HRInterpolationType interpolationType = HRInterpolationType.LinearSpline)
        {
            // Despite its name, this is the number of beats. It sizes the second-coordinate array
            // passed to GridDataV4.
            var evenTimeLength = resamplingInfo.UnEvenTime.Length;
            double[] resampledIntensity;
            double[] resampledHR;
            switch (interpolationType)
            {
                case HRInterpolationType.GridV4:
                    // Both coordinate arrays stay at their default of zero, so the gridding runs
                    // over points on a single line. Row 0 of each result is the resampled series.
                    var unevenVoltage = new double[evenTimeLength];
                    var evenVoltage = new double[1, resamplingInfo.EvenTime.Length];
                    var grid = new GridHelper();
                    resampledIntensity = grid.GridDataV4(resamplingInfo.UnEvenTime, unevenVoltage, resamplingInfo.UnEvenIntensity, resamplingInfo.EvenTime, evenVoltage)
                        .GetRow(0);
                    resampledHR = grid.GridDataV4(resamplingInfo.UnEvenTime, unevenVoltage, resamplingInfo.UnEvenHeartRate, resamplingInfo.EvenTime, evenVoltage)
                        .GetRow(0);
                    break;

                case HRInterpolationType.BaryCentric:
                    // Floater–Hormann barycentric rational interpolation through every beat
                    // sample.
                    var baryCentric = Barycentric.InterpolateRationalFloaterHormannSorted(resamplingInfo.UnEvenTime, resamplingInfo.UnEvenIntensity);
                    resampledIntensity = new double[resamplingInfo.EvenTime.Length];
                    for (var i = 0; i < resamplingInfo.EvenTime.Length; i++)
                    {
                        resampledIntensity[i] = baryCentric.Interpolate(resamplingInfo.EvenTime[0, i]);
                    }

                    baryCentric = Barycentric.InterpolateRationalFloaterHormannSorted(resamplingInfo.UnEvenTime, resamplingInfo.UnEvenHeartRate);
                    resampledHR = new double[resamplingInfo.EvenTime.Length];
                    for (var i = 0; i < resamplingInfo.EvenTime.Length; i++)
                    {
                        resampledHR[i] = baryCentric.Interpolate(resamplingInfo.EvenTime[0, i]);
                    }
                    break;
                case HRInterpolationType.LinearSpline:
                    // Piecewise linear interpolation between neighbouring beats.
                    var linear = LinearSpline.InterpolateSorted(resamplingInfo.UnEvenTime, resamplingInfo.UnEvenIntensity);
                    resampledIntensity = new double[resamplingInfo.EvenTime.Length];
                    for (var i = 0; i < resamplingInfo.EvenTime.Length; i++)
                    {
                        resampledIntensity[i] = linear.Interpolate(resamplingInfo.EvenTime[0, i]);
                    }

                    linear = LinearSpline.InterpolateSorted(resamplingInfo.UnEvenTime, resamplingInfo.UnEvenHeartRate);
                    resampledHR = new double[resamplingInfo.EvenTime.Length];
                    for (var i = 0; i < resamplingInfo.EvenTime.Length; i++)
                    {
                        resampledHR[i] = linear.Interpolate(resamplingInfo.EvenTime[0, i]);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new HRAndIntensity
            {
                HeartRate = resampledHR,
                Intensity = resampledIntensity
            };
        }

        /// <summary>
        /// Converts each interval from samples to milliseconds and keeps only beats that pass three
        /// tests: the interval is within 300–2000 ms; it differs by at most 200 ms from the
        /// previous beat's interval, whether or not that beat was kept; and, once five beats have
        /// been kept, it is within 0.8–1.2 times their mean. Intensity is not copied; GetBeats
        /// fills it in afterwards. Example at 256 Hz: 205 samples becomes 800.78 ms.
        /// </summary>
        private List<BeatInfo> _getCleanBeats(IReadOnlyList<BeatInfo> ibi)
        {
            var numberOfBeats = ibi.Count;
            var cleanBeats = new List<BeatInfo>(numberOfBeats);
            double lasIBIInMS;
            {
                var window = new Queue<double>(5);
                // Seeding with the first interval makes the first beat's difference test compare
                // it with itself and pass.
                lasIBIInMS = 1000.0 * ibi[0].InterBeatInterval / IncomingSamplingRate;
                for (var i = 0; i < numberOfBeats; i++)
                {
                    // There is only five consecutive beats that are checked here
                    var ibiInMS = 1000.0 * ibi[i].InterBeatInterval / IncomingSamplingRate;
                    var invalidIBI = ibiInMS < 300.0 || ibiInMS > 2000.0;
                    // That beat is valid if it's between 300 to 2000
                    // The difference of the that beat is valid if less than 200ms with the previous beat
                    var needToReplaceIBI = Math.Abs(lasIBIInMS - ibiInMS) > 200.0;

                    // That beat is valid if the difference with the previous 5 beats are
                    // between 0.8 to 1.2 times the average of those beats
                    var invalidRateComparedToLast5 = false;
                    // The window holds only accepted intervals, so this test runs only after five
                    // beats have been accepted. Example: a mean of 800 ms and an interval of 1000
                    // ms give a ratio of 1.25, so the beat is rejected.
                    if (window.Count >= 5)
                    {
                        var averageOfLast5Interval = Statistics.Mean(window.ToArray());
                        var intervalError = ibiInMS / averageOfLast5Interval;
                        invalidRateComparedToLast5 = intervalError > 1.2 || intervalError < 0.8;
                    }

                    // Updated even for rejected beats, so the next beat's 200 ms test is measured
                    // against this one.
                    lasIBIInMS = ibiInMS;

                    var validBeat = !(invalidIBI || needToReplaceIBI || invalidRateComparedToLast5);

                    if (validBeat)
                    {
                        cleanBeats.Add(new BeatInfo
                        {
                            BeatTimeIndex = ibi[i].BeatTimeIndex,
                            InterBeatInterval = ibiInMS
                        });
                        // Dropping the oldest entry keeps the window at no more than five accepted
                        // intervals.
                        if (window.Count >= 5)
                        {
                            window.Dequeue();
                        }
                        window.Enqueue(ibiInMS);
                    }
                }

            }

            return cleanBeats;
        }

        /// <summary>
        /// timeIndex is the absolute sample index of data[0]; it is added to beat positions so the
        /// results refer to the whole recording. Returns null when data covers less than two
        /// seconds, when fewer than five positions are found, or when fewer than three beats
        /// survive cleaning.
        /// </summary>
        protected List<BeatInfo> GetBeats(double[] data, int timeIndex)
        {
            if (data.Length < 2 * IncomingSamplingRate) // at least 2 seconds
            {
                return null;
            }

            var dataDiff = data.Diff();
            var std = Statistics.StandardDeviation(dataDiff);
            // The threshold is measured from zero, not from the mean: only values of dataDiff more
            // than two standard deviations below zero are flagged.
            var threshold = -2.0 * std;

            var length = dataDiff.Length;
            var diffMaximumFilter = new int[length];
            for (var i = 0; i < length; i++)
            {
                if (dataDiff[i] < threshold)
                {
                    diffMaximumFilter[i] = 1;
                }
            }

            //remove initial beats
            for (var i = 0; i < 16; i++)
            {
                diffMaximumFilter[i] = 0;
            }

            // Each pass clears the last flag of every run, so each run becomes one shorter. After
            // two passes, runs of one or two flags disappear. Example: a run 1,1,1 is left as a
            // single 1. A run reaching the final index is not trimmed, because nothing follows it.
            for (var j = 0; j < 2; j++)
            {
                for (var i = 1; i < length; i++)
                {
                    if (diffMaximumFilter[i] == 0 && diffMaximumFilter[i - 1] == 1)
                    {
                        diffMaximumFilter[i - 1] = 0;
                    }
                }
            }

            var beatStarts = diffMaximumFilter.Diff().Find();
            // Five positions give at least four intervals.
            if (beatStarts.IsNullOrEmpty() || beatStarts.Length < 5)
            {
                return null;
            }
            var ibi = beatStarts.Diff();

            var numberOfBeats = ibi.Length;
            var beats = new List<BeatInfo>(numberOfBeats);
            // Interval ibi[i] is paired with the later position beatStarts[i + 1], which becomes
            // the beat's absolute time.
            for (var i = 0; i < numberOfBeats; i++)
            {
                beats.Add(new BeatInfo
                {
                    BeatTimeIndex = beatStarts[i + 1] + timeIndex,
                    InterBeatInterval = ibi[i]
                });
            }

            var cleanBeats = _getCleanBeats(beats);
            var numberOfCleanBeats = cleanBeats.Count;

            if (numberOfCleanBeats < 3)
            {
                return null;
            }

            // A 250 ms half-window in samples. At 256 Hz: 1000 / 256 = 3.90625 ms per sample, and
            // 250 / 3.90625 = 64 samples.
            var range = (int)Math.Floor(250.0 / (1000.0 / IncomingSamplingRate));
            for (var i = 0; i < numberOfCleanBeats; i++)
            {
                // Converts the absolute index back to an offset into data. The window [beat −
                // range, beat + range) is clamped to the array bounds.
                var tempBeatHR = cleanBeats[i].BeatTimeIndex - timeIndex;
                var minRange = tempBeatHR - range;
                if (minRange < 0)
                {
                    minRange = 0;
                }

                var maxRange = tempBeatHR + range;
                if (maxRange > data.Length)
                {
                    maxRange = data.Length;
                }

                // Starting at −1 means a window whose values are all at or below −1 reports −1 as
                // its intensity.
                var maxOfCurrentRange = -1.0;
                for (var j = minRange; j < maxRange; j++)
                {
                    var tempValue = data[j];
                    if (tempValue > maxOfCurrentRange)
                    {
                        maxOfCurrentRange = tempValue;
                    }
                }

                cleanBeats[i].Intensity = maxOfCurrentRange;
            }

            return cleanBeats;
        }


    }

    /// <summary>
    /// Holds at most the most recent 12 seconds of samples. _bufferStartIndex counts the samples
    /// dropped so far, which is the position of the oldest retained sample in the stream. Example
    /// at 256 Hz: capacity is 3072, and after 3100 fed samples the start index is 28.
    /// </summary>
    public class HeartSignalBuffer
    {
        public const int BufferLengthSec = 12;
        private readonly Queue<double> _data;
        private readonly int _bufferLength;
        private int _bufferStartIndex;

        public HeartSignalBuffer(double samplingRate)
        {
            // A fractional sampling rate is truncated after multiplying by 12.
            _bufferLength = (int)(samplingRate * BufferLengthSec);
            _data = new Queue<double>(_bufferLength);
        }

        public double[] Feed(double[] samples, out int timeIndex)
        {
            foreach (var sample in samples)
            {
                if (_data.Count >= _bufferLength)
                {
                    _data.Dequeue();
                    _bufferStartIndex++;
                }
                _data.Enqueue(sample);
            }

            timeIndex = _bufferStartIndex;
            // Returns a new array on each call, so callers do not see later changes to the queue.
            return _data.ToArray();
        }
    }

    public class OfflineHeartRateProcessor : RealTimeHeartRateProcessor
    {
        /// <summary>
        /// Kept for the lifetime of the processor, so its window and start index carry over between
        /// TickWholeData calls.
        /// </summary>
        private readonly HeartSignalBuffer _dataFeeder;

        public event EventHandler<Zalbezo.Common.DataTypes.Events.ZalbezoProgressEventArgs> OnProgress;

        public OfflineHeartRateProcessor(int samplingRate, double hrvSamplingInterval)
            : base(samplingRate, hrvSamplingInterval)
        {
            _dataFeeder = new HeartSignalBuffer(samplingRate);
        }

        /// <summary>
        /// Filters the whole recording once, then feeds it in chunks of IncomingSamplingRate / 8
        /// samples (32 at 256 Hz). Samples past the last full chunk are ignored. After each chunk,
        /// the current buffer window is passed to the inherited per-buffer step with the window's
        /// absolute start index. The first non-null statistic becomes the result and later non-null
        /// ones are appended to it. Cancellation, checked before starting and after each chunk,
        /// returns null and discards partial results.
        /// </summary>
        public HRVTimeDomainStatistics TickWholeData(double[] data, int timeIndex, FilterIIRBase filter, System.Threading.CancellationTokenSource tokenSource = null)
        {
            if (tokenSource != null && tokenSource.IsCancellationRequested)
            {
                return null;
            }

            var filteredData = filter.Filter(data);
            var chunkSamples = IncomingSamplingRate / 8;
            var chunkNumber = data.Length / chunkSamples;

            HRVTimeDomainStatistics result = null;
            for (var i = 0; i < chunkNumber; i++)
            {
                // Integer arithmetic: the reported percent runs from 0 up to 100·(n−1)/n and never
                // reaches 100.
                OnProgress?.Invoke(this, new Zalbezo.Common.DataTypes.Events.ZalbezoProgressEventArgs() { Percent = 100 * i / chunkNumber, Message = "Heart Rate Signal processing." });

                var tempData = _dataFeeder.Feed(filteredData.SubArray(chunkSamples, i * chunkSamples), out var bufferIndex);

                var stat = base.TickBufferedData(tempData, timeIndex + bufferIndex);
                if (result == null)
                {
                    result = stat;
                }
                else if (stat != null)
                {
                    result.Append(stat);
                }

                if (tokenSource != null && tokenSource.IsCancellationRequested)
                {
                    return null;
                }
            }

            return result;
        }
    }
}
