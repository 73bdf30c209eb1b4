/*
 * Builds, for each channel, an EpochRangedSpectrumCalculator, which bins the FFT magnitudes like
 * the binned-spectrum calculator and then keeps only the bins between FMinHz and FMaxHz. The
 * sample count and FFT length are derived the same way as in the other large-file calculators.
 */
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.BinnedSpectrum;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;


namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.RangedSpectrum
{
    public class LargeFileRangedSpectrumBatchCalculator : LargeFileBinnedSpectrumBatchCalculator
    {

        public LargeFileRangedSpectrumBatchCalculator(LargeDataFileBase largeFile, BinnedSpectrumBatchCalculatorSpecification specs) : base(largeFile, specs)
        {
        }

        protected override EpochFeatureCalculatorBase CreateSingleEpochFeatureCalculator(ImportedChannelDefinition channelDefinition)
        {
            // Although the constructor's parameter type is the binned specification, Specs must be
            // a RangedSpectrumBatchCalculatorSpecification here, which carries FMinHz and FMaxHz;
            // otherwise this cast throws InvalidCastException.
            var actualSpecs = (RangedSpectrumBatchCalculatorSpecification) Specs;

            // First specifiy what the FFT/Accord is doing

            var samplesPerEpoch = actualSpecs.EpochLength * channelDefinition.SamplingRate;
            var nFFT = samplesPerEpoch.RoundToNextPowerof2();
            var spec = new EpochRangedSpectrumCalculatorSpecification
            {
                WindowType = actualSpecs.WindowType,
                SamplesPerEpoch = samplesPerEpoch,
                Nfft = nFFT,
                GroupingCount = actualSpecs.Grouping,
                FMinHz = actualSpecs.FMinHz,
                FMaxHz = actualSpecs.FMaxHz
            };

            return new EpochRangedSpectrumCalculator(channelDefinition, spec);
        }
    }
}
