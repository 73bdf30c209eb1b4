/*
 * Turns buffers of heart-signal samples into heart rate and HRV statistics as data arrives.
 * TickBufferedData gets beats from the base class and drops those at or within the dead time of
 * the last output beat. It passes the rest to TickNewBeats. TickNewBeats keeps the four most
 * recent beats for interpolation and every inter-beat interval for SDNN and RMSSD. It returns only
 * interpolated samples later than those already returned, and runs four band-pass filters whose
 * state lasts across calls. GetHRVFrequencyDomainStatistics is independent: it computes a spectrum
 * and band powers for a given heart-rate series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.Statistics;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.Common.FFTAccord;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder;

namespace Nordenix.CoreUtils.HeartSignalProcessing
{
    /// <summary>
    /// processes data in real-time
    /// </summary>
    public class RealTimeHeartRateProcessor : HeartRateProcessorBase, IHeartRateProcessor
    {
        private readonly AccordFFT _fft;

        public RealTimeHeartRateProcessor(int samplingRate, double hrvSamplingInterval)
            : base(samplingRate, hrvSamplingInterval)
        {
            _fft = new AccordFFT();
            // The dead time is 0.3 s in samples, rounded up. For example, at 256 Hz it is
            // ceil(76.8) = 77.
            _deadTime = (int)Math.Ceiling(0.3 * IncomingSamplingRate);
        }

        /// <summary>
        /// Holds the last interpolated time already returned. It is set to -1 when the state is
        /// first created, so the first output keeps every sample.
        /// </summary>
        private double _latestEvenTime;
        /// <summary>
        /// Starts at 0, so on the first call, beats at or before the dead time are skipped.
        /// </summary>
        private int _latestProcessedAndOutputBeatTimeIndex;

        private Queue<BeatInfo> _beats;
        /// <summary>
        /// Holds every interval since the first call and is never trimmed, so SDNN and RMSSD cover
        /// the whole session.
        /// </summary>
        private List<double> _IBIs;
        private readonly int _deadTime;

        /// <param name="timeIndex">the time of the first sample</param>
        public HRVTimeDomainStatistics TickBufferedData(double[] data, int timeIndex)
        {
            var beats = GetBeats(data, timeIndex);

            if (beats == null)
                return null;

            int count = beats.Count;
            int indexOfFirstNewBeatToConsider = 0;
            // Skips beats up to the last output beat plus the dead time. For example, with the
            // last output at 1000 and a dead time of 77, beats at 1077 or earlier are dropped,
            // which also removes beats repeated from overlapping buffers.
            while (beats[indexOfFirstNewBeatToConsider].BeatTimeIndex <= _latestProcessedAndOutputBeatTimeIndex + _deadTime)
            {
                indexOfFirstNewBeatToConsider++;
                if (indexOfFirstNewBeatToConsider >= count)
                    break;
            }

            if (indexOfFirstNewBeatToConsider >= count)
                return null;

            var newOutputBeats = new List<BeatInfo>(count - indexOfFirstNewBeatToConsider);

            for (int i = indexOfFirstNewBeatToConsider; i < count; i++)
                newOutputBeats.Add(beats[i]);


            var hr = TickNewBeats(newOutputBeats);

            // Records the newest beat passed on, so the next buffer's overlap is filtered out.
            _latestProcessedAndOutputBeatTimeIndex = newOutputBeats[newOutputBeats.Count - 1].BeatTimeIndex;


            return hr;
        }

       

        /// <summary>
        /// queues the beats and updates the current heart rayte and 
        /// HRV processing stats if possible
        /// </summary>
        /// <param name="beatInfos"></param>
        public HRVTimeDomainStatistics TickNewBeats(List<BeatInfo> beatInfos)
        {
            // State is created lazily on the first call.
            if (_beats == null)
            {
                _beats = new Queue<BeatInfo>(8);
                _IBIs = new List<double>(4);
                _latestEvenTime = -1;
            }

            foreach (var newBeat in beatInfos)
            {
                _beats.Enqueue(newBeat);
                _IBIs.Add(newBeat.InterBeatInterval);
            }
           


            // Interpolation needs four beats. Until then, the method returns null after queuing
            // the beats and intervals.
            if (_beats.Count < 4)
                return null;

            while (_beats.Count > 4)
                _beats.Dequeue();

            var interpRes = PrepareForResampling(_beats.ToList());
            var hr = Interpolate(interpRes, HRInterpolationType.LinearSpline);

            var hrListAfterLastValidEvenTime = new List<double>();
            var intensityListAfterLastValidEvenTime = new List<double>();

            int length = hr.HeartRate.Length;
            int i = 0;
            // Skips interpolated samples at or before the last returned time, so the overlap
            // between successive four-beat windows is not returned twice.
            while (interpRes.EvenTime[0, i] <= _latestEvenTime)
                i++;
            // Throws if the new window adds no later time point.
            if (i >= length)
                throw new Exception("no data with new beat???");
            _latestEvenTime = interpRes.EvenTime[0, length - 1];

            for (; i < length; i++)
            {
                hrListAfterLastValidEvenTime.Add(hr.HeartRate[i]);
                intensityListAfterLastValidEvenTime.Add(hr.Intensity[i]);
            }

            var hrUpdated = new HRAndIntensity
            {
                HeartRate = hrListAfterLastValidEvenTime.ToArray(),
                Intensity = intensityListAfterLastValidEvenTime.ToArray()
            };

            // The filters are created once, at the HRV sampling rate fs = 1 / HRVSamplingInterval.
            // The bands are 0.0001–0.0033, 0.0033–0.04, 0.04–0.15 and 0.15–0.4 Hz.
            if (FilterULF == null)
            {
                var fs = 1.0 / HRVSamplingInterval;
                FilterULF = FilterIIR2ndOrder.BPFFactory(fs, 0.0001, 0.0033);
                FilterVLF = FilterIIR2ndOrder.BPFFactory(fs, 0.0033, 0.04);
                FilterLF = FilterIIR2ndOrder.BPFFactory(fs, 0.04, 0.15);
                FilterHF = FilterIIR2ndOrder.BPFFactory(fs, 0.15, 0.4);

                // Feeds the mean heart rate through each filter so its state settles near that
                // level before real data arrives. With a 0.25 s interval, filterSpinCount is 40,
                // giving 24000, 1200, 120 and 40 samples, that is 6000 s, 300 s, 30 s and 10 s.
                var mean = Accord.Statistics.Measures.Mean(hrUpdated.HeartRate);
                var filterSpinCount = (int)(10 / HRVSamplingInterval);
                var count = 600 * filterSpinCount;
                for (i = 0; i < count; i++)
                    FilterULF.Filter(mean);
                count = 30 * filterSpinCount;
                for (i = 0; i < count; i++)
                    FilterVLF.Filter(mean);
                count = 3 * filterSpinCount;
                for (i = 0; i < count; i++)
                    FilterLF.Filter(mean);
                count = 1 * filterSpinCount;
                for (i = 0; i < count; i++)
                    FilterHF.Filter(mean);

            }

            var ULF = FilterULF.Filter(hrUpdated.HeartRate);
            var VLF = FilterVLF.Filter(hrUpdated.HeartRate);
            var LF = FilterLF.Filter(hrUpdated.HeartRate);
            var HF = FilterHF.Filter(hrUpdated.HeartRate);
            // RMSSD and SDNN are computed over all intervals gathered since the first call.
            var rmssd = Rmssd(_IBIs.ToArray());
            return new HRVTimeDomainStatistics
            {
                BadSignal = false,
                Intensity = hrUpdated.Intensity,
                HeartRate = hrUpdated.HeartRate,
                SDNN = _IBIs.StandardDeviation(),
                RMSSD =
                    rmssd,
                ULF = ULF,
                VLF = VLF,
                LF = LF,
                HF = HF
            };
        }



        /// <summary>
        /// Computes the root mean square of successive differences. For [800, 810, 790], the
        /// differences are 10 and -20, so the result is sqrt((100 + 400) / 2) ≈ 15.81. Fewer than
        /// two intervals gives 0.
        /// </summary>
        private static double Rmssd(double[] ibiMs)
        {
            if (ibiMs.Length < 2)
                return 0.0;

            var squaresSum = 0.0;

            for (var i = 0; i < ibiMs.Length - 1; i++)
            {
                var error = ibiMs[i + 1] - ibiMs[i];
                squaresSum += error * error;
            }
            
            return Math.Sqrt(squaresSum / (ibiMs.Length - 1));
        }
        
        /// <summary>
        /// Works on the assumption that HR updates once every second: heartRateData length is no longer than 1[s]
        /// </summary>
        public HRVFrequencyDomainStatistics GetHRVFrequencyDomainStatistics(double[] heartRateData)
        {
            // The cap of ten seconds of incoming samples only limits the FFT size. The next power
            // of two is used, with at least 16 points, so 100 gives 128.
            int len = heartRateData.Length;

            if (len > IncomingSamplingRate * 10)
                len = IncomingSamplingRate * 10;

            var zeroPaddedDataLength = MathHelpers.RoundToNextPowerof2(len);
            if(zeroPaddedDataLength<16)
                zeroPaddedDataLength = 16;

            var fft = (new WindowedAveragedRealFFT(zeroPaddedDataLength, zeroPaddedDataLength, _fft, calculateMagnitude: true));
            var data = VectorHelper.Substract(heartRateData, Accord.Statistics.Measures.Mean(heartRateData));

            fft.FFT(data);

            // Sets the bin width. For example, a 0.25 s interval with 128 points gives 4 / 128 =
            // 0.03125 Hz.
            double df = 1.0 / HRVSamplingInterval / zeroPaddedDataLength;

            var numBands = HRVFrequencyDomainStatistics.HRVBands.Length - 1;

            var powerSpectralDensity = fft.GetMag().ScalarMultiply(2f / zeroPaddedDataLength);

            var peakFrequencies = new double[numBands];
            var powers = new double[numBands];

            // Finds the number of bins that reach the top band limit. Fewer than 6 bins gives
            // null.
            var indexOfLastByBandLimit = (int)Math.Ceiling(HRVFrequencyDomainStatistics.HRVBands[numBands] / df) + 1;

            if (indexOfLastByBandLimit < 6)
                return null;

            // Squares the scaled magnitudes to give the power in each bin.
            var powerSpectralDensitySquare = Accord.Math.Matrix.ToDouble(powerSpectralDensity.SubArray(indexOfLastByBandLimit, 0)).Square();

            for (int band = 0; band < numBands; band++)
            {
                // The start is rounded up and the end rounded down, so only bins inside a band are
                // summed. A bin lying exactly on a shared limit is counted in both bands.
                var indexOfBandStart = (int)Math.Ceiling(
                    HRVFrequencyDomainStatistics.HRVBands[band] / df);

                var indexOfBandEnd = (int)Math.Floor(HRVFrequencyDomainStatistics.HRVBands[band + 1] / df);

                var maxPower = double.NegativeInfinity;
                // If a band holds no bins, its power stays 0 and its peak frequency becomes -df.
                int maxPeakInd = -1;
                for (int i = indexOfBandStart; i <= indexOfBandEnd; i++)
                {
                    powers[band] += powerSpectralDensitySquare[i];
                    if (powerSpectralDensitySquare[i] > maxPower)
                    {
                        maxPower = powerSpectralDensitySquare[i];
                        maxPeakInd = i;
                    }
                }

                peakFrequencies[band] = maxPeakInd * df;
            }

            var percentagePowers = new double[numBands];

            // Percentages are relative to the sum of the band powers, not to the whole spectrum. A
            // zero total gives NaN.
            var totalPower = powers.Sum();

            for (int i = 0; i < numBands; i++)
            {
                percentagePowers[i] = 100d * powers[i] / totalPower;
            }

            var frequencyAxis = ArrayHelpers.RangeInt(0, indexOfLastByBandLimit).Select(num => num * df).ToArray();

            return new HRVFrequencyDomainStatistics
            {
                PeakFrequencies = peakFrequencies,
                PowerSpectralDensity = powerSpectralDensitySquare,
                FrequencyAxis = frequencyAxis,
                PercentagePowers = percentagePowers
            };
        }
    }
}
