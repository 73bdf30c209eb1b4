using Zalbezo.Common.Features.SingleChannel.BatchCalculators.BinnedSpectrum;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.RangedSpectrum
{
    public class RangedSpectrumBatchCalculatorSpecification : BinnedSpectrumBatchCalculatorSpecification
    {
        /// <summary>
        /// Frequency value (Hz) that is the minimum of the range of interest
        /// </summary>
        public double FMinHz { get; set; }
        /// <summary>
        /// Frequency value (Hz) that is the maximum of the range of interest
        /// </summary>
        public double FMaxHz { get; set; }
    }
}
