/*
 * Extends the general batch specs with the FFT window type to apply before each epoch's transform.
 */
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base;
using Zalbezo.CoreUtils.SignalProcessing;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.WithFFT
{
    public class FFTBatchCalculationSpecification : BatchFeatureCalculationSpecs
    {
        public FFTWindowType WindowType { get; set; }
    }
}
