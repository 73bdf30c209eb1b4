/*
 * FFT batch settings plus the list of band definitions that the EEG epoch calculator turns into
 * per-band features.
 */
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.WithFFT;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.EEG
{
    public class EEGBatchCalculationSpecification : FFTBatchCalculationSpecification
    {
        public System.Collections.Generic.List<DataTypes.Eeg.BandDefinition> BandDefinitions { get; set; }
    }
}
