/*
 * Builds, for each channel, an EpochEEGFeaturesCalculator from the batch specs. EpochLength
 * seconds times the channel's sampling rate gives the epoch sample count, and RoundToNextPowerof2
 * of it gives the FFT length. The window type and band definitions pass through unchanged.
 */
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.WithFFT;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.EEG
{
    public class LargeFileEEGBatchCalculator : LargeFileFFTBatchCalculator
    {
        public LargeFileEEGBatchCalculator(LargeDataFileBase largeFile, EEGBatchCalculationSpecification specs) : base(largeFile, specs)
        {
        }

        protected override EpochFeatureCalculatorBase CreateSingleEpochFeatureCalculator(ImportedChannelDefinition channelDefinition)
        {
            // Throws InvalidCastException unless Specs is an EEGBatchCalculationSpecification.
            var actualSpecs = (EEGBatchCalculationSpecification) Specs;

            // First specifiy what the FFT/Accord is doing

            var samplesPerEpoch = actualSpecs.EpochLength * channelDefinition.SamplingRate;
            var nFFT = samplesPerEpoch.RoundToNextPowerof2();
            // The band list is assigned by reference, so every channel's calculator shares the
            // same list instance.
            var spec = new EpochEEGClassification
            {
                WindowType = actualSpecs.WindowType,
                SamplesPerEpoch = samplesPerEpoch,
                Nfft = nFFT,
                BandDefinitions = actualSpecs.BandDefinitions
            };

            return new EpochEEGFeaturesCalculator(channelDefinition, spec);
        }
    }
}
