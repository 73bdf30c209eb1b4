/*
 * Builds, for each channel, an EpochBinnedSpectrumCalculator that averages FFT magnitudes in
 * groups of Grouping points. The epoch sample count is EpochLength seconds times the channel's
 * sampling rate, and the FFT length is that count passed through RoundToNextPowerof2.
 */
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.WithFFT;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.BinnedSpectrum
{
    public class LargeFileBinnedSpectrumBatchCalculator : LargeFileFFTBatchCalculator
    {
        public LargeFileBinnedSpectrumBatchCalculator(LargeDataFileBase largeFile, BinnedSpectrumBatchCalculatorSpecification specs) : base(largeFile, specs)
        {
        }

        protected override EpochFeatureCalculatorBase CreateSingleEpochFeatureCalculator(ImportedChannelDefinition channelDefinition)
        {
            // Throws InvalidCastException unless Specs is a
            // BinnedSpectrumBatchCalculatorSpecification.
            var actualSpecs = (BinnedSpectrumBatchCalculatorSpecification) Specs;

            // First specifiy what the FFT/Accord is doing

            var samplesPerEpoch = actualSpecs.EpochLength * channelDefinition.SamplingRate;
            var nFFT = samplesPerEpoch.RoundToNextPowerof2();
            // Grouping becomes GroupingCount and must be positive, since the epoch calculator
            // divides by it when sizing its bins.
            var spec = new EpochBinnedSpectrumCalculatorSpecification
            {
                WindowType = actualSpecs.WindowType,
                SamplesPerEpoch = samplesPerEpoch,
                Nfft = nFFT,
                GroupingCount = actualSpecs.Grouping
            };

            return new EpochBinnedSpectrumCalculator(channelDefinition, spec);
        }
    }
}
