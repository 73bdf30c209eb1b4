/*
 * Batch calculator whose per-channel epoch calculator returns the single-sided FFT magnitude of
 * each epoch. CreateSingleEpochFeatureCalculator turns one channel definition into an
 * EpochFFTCalculator by converting the epoch length in seconds into a sample count and deriving
 * the FFT length from it.
 */
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.SignalProcessing;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.WithFFT
{
    public class LargeFileFFTBatchCalculator: LargeFileBatchCalculatorBase
    {
        public LargeFileFFTBatchCalculator(LargeDataFileBase largeFile, FFTBatchCalculationSpecification specs) : base(largeFile, specs)
        {
        }

        protected override EpochFeatureCalculatorBase CreateSingleEpochFeatureCalculator(ImportedChannelDefinition channelDefinition)
        {
            // Throws InvalidCastException unless Specs is an FFTBatchCalculationSpecification.
            var actualSpecs = (FFTBatchCalculationSpecification) Specs;

            // First specifiy what the FFT/Accord is doing

            var samplesPerEpoch = actualSpecs.EpochLength * channelDefinition.SamplingRate;
            var nFFT = CalculateEpochFFTLength(actualSpecs.EpochLength, channelDefinition.SamplingRate);
            var spec = new EpochFFTSpecification { WindowType = actualSpecs.WindowType, SamplesPerEpoch = samplesPerEpoch, Nfft = nFFT };

            return new EpochFFTCalculator(channelDefinition, spec);
        }

        /// <summary>
        /// Epoch seconds times samples per second, passed through RoundToNextPowerof2; e.g. 4 s at
        /// 256 Hz gives a 1024-sample product before rounding.
        /// </summary>
        public static int CalculateEpochFFTLength(int epochLength, int samplingRate)
        {
            return (epochLength * samplingRate).RoundToNextPowerof2();
        }
    }
}
