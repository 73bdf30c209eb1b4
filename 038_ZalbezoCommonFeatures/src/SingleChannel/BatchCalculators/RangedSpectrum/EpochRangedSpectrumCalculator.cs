using System.Collections.Generic;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.BinnedSpectrum;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.RangedSpectrum
{
    public class EpochRangedSpectrumCalculatorSpecification : EpochBinnedSpectrumCalculatorSpecification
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

    /// <summary>
    /// This class is used to calculate the magnitude of the FFT across each epoch, but only between the range specified, e.g.. between 10 and 50 Hz
    /// </summary>
    public class EpochRangedSpectrumCalculator : EpochBinnedSpectrumCalculator
    {
        private readonly int _iBinStart;
        private readonly int _iBinEnd;

        public EpochRangedSpectrumCalculator(ImportedChannelDefinition channelDefinition, EpochRangedSpectrumCalculatorSpecification specification) : base(channelDefinition, specification)
        {
            // Minus one marks a bound not yet found; if FMaxHz is never reached within the bins,
            // _iBinEnd falls back to the last bin.
            _iBinStart = -1;
            _iBinEnd = -1;
            for (var i = 0; i < NTotalBinCount; i++)
            {
                var freq = i * DeltaGroupF;
                // The start is the first grouped bin whose lower edge frequency is at or above
                // FMinHz.
                if (freq >= specification.FMinHz && _iBinStart < 0)
                {
                    _iBinStart = i;
                }

                // The end is the first grouped bin at or above FMaxHz, so that bin is included.
                if (freq < specification.FMaxHz || _iBinEnd >= 0)
                {
                    continue;
                }

                _iBinEnd = i;
                break;
            }

            if (_iBinEnd < 0)
            {
                _iBinEnd = NTotalBinCount - 1;
            }
        }

        public override float[] CalculateEpochFeatures(double[] epochData)
        {
            // The full binned spectrum is computed first, then cut to the chosen bins, so grouping
            // stays aligned to bin 0.
            return VectorHelper.GetRange(base.CalculateEpochFeatures(epochData), _iBinStart, _iBinEnd);
        }

        public override List<string> GetFeatureTitles()
        {
            var titles = new List<string>(NTotalBinCount);
            // Titles run inclusively from start to end and must match the length GetRange returns.
            for (var i = _iBinStart; i <= _iBinEnd; i++)
            {
                titles.Add($"{(i * DeltaGroupF):F3}");
            }


            return titles;
        }
    }
}
