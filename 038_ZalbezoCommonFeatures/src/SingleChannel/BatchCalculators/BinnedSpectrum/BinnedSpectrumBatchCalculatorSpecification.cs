/*
 * FFT batch settings plus Grouping, the number of spectral points averaged into each output bin.
 */
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.WithFFT;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.BinnedSpectrum
{
    public class BinnedSpectrumBatchCalculatorSpecification : FFTBatchCalculationSpecification
    {
        public int Grouping { get; set; }
    }
}
