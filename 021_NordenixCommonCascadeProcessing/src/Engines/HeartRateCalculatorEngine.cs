/*
 * Turns one heart signal channel into heart-rate and HRV output. GenerateMetaData sizes a rolling
 * sample buffer from the input rate and declares a 10/3 Hz output rate, and it must run before
 * DoProcessing feeds that buffer. Each call hands the whole buffer to the IHeartRateProcessor and
 * accumulates the returned statistics until at least three heart-rate values exist, then emits
 * them and starts over.
 */
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Common.CascadeProcessing.Engines
{
    public class HeartRateCalculatorEngine : ProcessingBlockBase
    {
        private readonly HeartRateDataFeeder _dataFeeder;
        private double _inputSamplingRate;
        private readonly IHeartRateProcessor _heartRateProcessor;
        private HRVTimeDomainStatistics _stats;

        public HeartRateCalculatorEngine(ProcessingBlockSettingsBase settings, IHeartRateProcessor heartRateProcessor) : base(settings)
        {
            _heartRateProcessor = heartRateProcessor;
            _dataFeeder = new HeartRateDataFeeder();
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // SettingsChange-Type settings must be retrieved here because the cast result can change during flow.
            var settings = (HeartRateCalculatorSettings)Settings;

            // Only the configured channel row of input slot 0 is buffered; timeIndex is the number
            // of samples dropped from the front of the buffer so far.
            var heartSamples = _dataFeeder.Feed(inputData[0].GetRow(settings.HeartChannelNo), out int timeIndex);

            var data = _heartRateProcessor.TickBufferedData(heartSamples, timeIndex);
            if (data == null)
                return null; // too early to compute anything accurately.

            if (_stats == null)
                _stats = data;
            else
            {
                _stats.Append(data);
            }

            var heartRateCount = _stats.HeartRate.Length;
            // Three columns is the minimum because row 6 stores three scalars in columns 0 to 2.
            if (heartRateCount < 3)
                return null; // insufficient data

            // Rows 0 to 5 hold intensity (NaN when absent), heart rate, ULF (0 past its length),
            // VLF, LF and HF; row 6 holds the bad-signal flag, RMSSD and SDNN, and its other
            // columns stay 0.
            var result = new double[7, heartRateCount];
            for (var i = 0; i < heartRateCount; i++)
            {
                result[0, i] = _stats.Intensity?[i] ?? double.NaN;
                result[1, i] = _stats.HeartRate[i];
                result[2, i] = _stats.ULF.Length <= i ? 0 : _stats.ULF[i];
                result[3, i] = _stats.VLF[i];
                result[4, i] = _stats.LF[i];
                result[5, i] = _stats.HF[i];
            }

            result[6, 0] = _stats.BadSignal ? 1 : 0;
            result[6, 1] = _stats.RMSSD;
            result[6, 2] = _stats.SDNN;

            // Clearing the accumulator means the next output contains only statistics gathered
            // after this one.
            _stats = null;
            return result;
        }

        protected override MetaDataEventArgs GenerateMetaData()
        {
            _inputSamplingRate = InputMetaData[0].ProcMetaData.DataRate;
            _dataFeeder.CreateBuffer(_inputSamplingRate);
            return new MetaDataEventArgs()
            {
                ProcMetaData =
                    new BlockMetaData()
                    {
                        DataRate = 3.3333333333333335
                    }
            };
        }
    }

}
