/*
 * Turns one raw channel into heart-rate output for the live recording controller. Process copies
 * that channel into a one-row matrix, filters it, and hands it to _calcTimeDomainStatistics, which
 * buffers samples and merges the statistics from the real-time processor until at least three
 * heart-rate values exist, then packs them into a seven-row matrix and starts over. Each packed
 * batch also appends its heart-rate row to a session-long list from which _calcSpectrum derives
 * the frequency-domain output. Buffer, merged statistics, session list and spectrum counter
 * persist between calls, so one instance serves one continuous recording.
 */
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing;
using Nordenix.CoreUtils.HeartSignalProcessing;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace MelroTor.Scenarios.Recording
{
    /// <summary>
    /// Analyzes the heart channel of the raw signal:
    /// filters and buffers the channel, derives the time domain heart rate statistics,
    /// and -- once enough statistics have been accumulated -- the heart rate spectrum.
    /// </summary>
    internal class HeartRateProcessor
    {
        /// <summary>
        /// Fewer heart-rate values than this are held back and merged with the next batch; row 6 of
        /// the packed output needs three columns for its three scalars.
        /// </summary>
        private const int MinOutputLength = 3;
        /// <summary>
        /// Buffering period in seconds handed to the real-time processor; DataRate is its inverse,
        /// 1 / 0.3 ≈ 3.33 updates per second.
        /// </summary>
        private const double BufferingDuration = 0.3;

        private readonly int _heartChannelIndex;
        private readonly Zalbezo.CoreUtils.SignalProcessing.Filters.Contract.MultiChannelIIRFilterBase _filter;
        private readonly IHeartRateProcessor _heartRateProcessor;
        private readonly HeartSignalBuffer _buffer;

        private HRVTimeDomainStatistics _stats;
        private readonly List<double> _sessionHeartRates;
        private int _spectrumUpdateIndex;

        /// <summary>
        /// Statistics are emitted once per buffering period.
        /// </summary>
        public static double DataRate => 1.0 / BufferingDuration;

        public HeartRateProcessor(IDSPServices dspServices, int samplingRate, NotchType notchType, int heartChannelIndex)
        {
            _heartChannelIndex = heartChannelIndex;
            // The filter is created for a single channel, matching the one-row matrix built in
            // Process.
            _filter = dspServices.CreateMultiChannelIIRFilter(Q20HeartRateHelper.GetHRVFilterSettings(notchType), 1, samplingRate);
            _heartRateProcessor = new RealTimeHeartRateProcessor(samplingRate, BufferingDuration);
            _buffer = new HeartSignalBuffer(samplingRate);
            // Initial capacity only; the list keeps every heart-rate value of the session and
            // nothing here clears it.
            _sessionHeartRates = new List<double>(2000);
        }

        /// <param name="rawData">Raw signal (channels x samples); the heart channel is read at the configured channel index.</param>
        public void Process(double[,] rawData, out double[,] statistics, out double[,] spectrum, out int spectrumIndex)
        {
            statistics = null;
            spectrum = null;
            // Without a new spectrum the reported index is the counter's current value, i.e. the
            // index the next spectrum will get.
            spectrumIndex = _spectrumUpdateIndex;

            // A chunk without the configured heart row produces no output and leaves all state
            // untouched.
            if (rawData.GetLength(0) <= _heartChannelIndex)
            {
                return;
            }

            int sampleCount = rawData.GetLength(1);
            double[,] heartChannel = new double[1, sampleCount];
            for (int i = 0; i < sampleCount; i++)
            {
                heartChannel[0, i] = rawData[_heartChannelIndex, i];
            }

            double[,] filtered = _filter.Filter(heartChannel);
            statistics = _calcTimeDomainStatistics(ArrayHelpers.GetRow(filtered, 0));
            if (statistics == null)
            {
                return;
            }

            spectrum = _calcSpectrum(statistics);
            if (spectrum != null)
            {
                // Post-increment: the first spectrum is reported with index 0 and the counter
                // moves to 1.
                spectrumIndex = _spectrumUpdateIndex++;
            }
        }

        private double[,] _calcTimeDomainStatistics(double[] samples)
        {
            double[] buffer = _buffer.Feed(samples, out int bufferSize);
            HRVTimeDomainStatistics newStats = _heartRateProcessor.TickBufferedData(buffer, bufferSize);
            if (newStats == null)
            {
                return null;
            }

            if (_stats == null)
            {
                _stats = newStats;
            }
            else
            {
                // Statistics from ticks that were too short to emit are appended, so none are lost
                // before output.
                _stats.Append(newStats);
            }

            int size = _stats.HeartRate.Length;
            if (size < MinOutputLength)
            {
                return null;
            }

            // 0: intensity, 1: heart rate, 2: ULF, 3: VLF, 4: LF, 5: HF,
            // 6/0: bad signal flag, 6/1: RMSSD, 6/2: SDNN
            double[,] result = new double[7, size];
            for (int i = 0; i < size; i++)
            {
                // A null intensity array yields NaN in every column of row 0.
                result[0, i] = _stats.Intensity?[i] ?? double.NaN;
                result[1, i] = _stats.HeartRate[i];
                // ULF may be shorter than the heart-rate array; missing entries are written as 0
                // instead of indexing past its end.
                result[2, i] = _stats.ULF.Length <= i ? 0 : _stats.ULF[i];
                result[3, i] = _stats.VLF[i];
                result[4, i] = _stats.LF[i];
                result[5, i] = _stats.HF[i];
            }
            result[6, 0] = _stats.BadSignal ? 1 : 0;
            result[6, 1] = _stats.RMSSD;
            result[6, 2] = _stats.SDNN;

            // Clearing after output makes each batch hold only values not yet emitted.
            _stats = null;
            return result;
        }

        private double[,] _calcSpectrum(double[,] statistics)
        {
            int size = statistics.GetLength(1);
            for (int i = 0; i < size; i++)
            {
                _sessionHeartRates.Add(statistics[1, i]);
            }

            // The whole session history is passed each time, so every spectrum covers all
            // heart-rate values since construction.
            HRVFrequencyDomainStatistics fd = _heartRateProcessor.GetHRVFrequencyDomainStatistics(_sessionHeartRates.ToArray());
            if (fd == null)
            {
                return null;
            }

            int length = fd.PowerSpectralDensity.Length;
            double[,] result = new double[3, length];
            for (int i = 0; i < length; i++)
            {
                result[0, i] = fd.FrequencyAxis[i];
                result[1, i] = fd.PowerSpectralDensity[i];
            }
            // Row 2 is written into its first six columns, so this relies on the spectral density
            // having at least six points and on three peak frequencies and three percentage powers
            // being present.
            result[2, 0] = fd.PeakFrequencies[0];
            result[2, 1] = fd.PeakFrequencies[1];
            result[2, 2] = fd.PeakFrequencies[2];
            result[2, 3] = fd.PercentagePowers[0];
            result[2, 4] = fd.PercentagePowers[1];
            result[2, 5] = fd.PercentagePowers[2];
            return result;
        }
    }
}
