using System;
using System.Collections.Generic;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.WithFFT;
using Zalbezo.CoreUtils.Recording;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.BinnedSpectrum
{
    public class EpochBinnedSpectrumCalculatorSpecification : EpochFFTSpecification
    {
        /// <summary>
        /// Number of spectral FFT Points to take together and average together
        /// </summary>
        public int GroupingCount { get; set; }
    }

    /// <summary>
    /// This class is used to calculate the magnitude of the FFT across each epoch, but averaging across several FFT points.  For example, with a Grouping value of 50
    /// a 2000 Hz sampled signal with an FFT length of 2048 will be groupd into 0-48.8 Hz, 48.8-97.7 Hz, ....
    /// </summary>
    public class EpochBinnedSpectrumCalculator : EpochFFTCalculator
    {
        /// <summary>
        /// Each output bin averages NGrouping spectrum points.
        /// </summary>
        protected readonly int NGrouping;
        protected readonly int NTotalBinCount;
        protected double DeltaGroupF;

        public EpochBinnedSpectrumCalculator(ImportedChannelDefinition channelDefinition, EpochBinnedSpectrumCalculatorSpecification specification) : base(channelDefinition, specification)
        {
            NGrouping = specification.GroupingCount;
            // Example: Nfft 2048 and grouping 50 give 1024 points and ceiling(20.48) = 21 bins,
            // the last averaging the 24 leftover points.
            NTotalBinCount = (int)Math.Ceiling(Specification.Nfft / 2.0 / NGrouping);  // Only half of FFT are used to reconstruct original signal
            // Example: 50 * 2000 / 2048 gives about 48.8 Hz per grouped bin.
            DeltaGroupF = NGrouping * channelDefinition.SamplingRate /(double) Specification.Nfft;
        }

        public override float[] CalculateEpochFeatures(double[] epochData)
        {
            var mag = base.CalculateEpochFeatures(epochData);


            var bins = new float[NTotalBinCount];
            var count = 0;
            var binIndex = 0;
            var accum = 0.0f;
            // Full groups are averaged in order; a partial group is left in accum when the loop
            // ends.
            foreach (var fftMag in mag)
            {
                accum += fftMag;
                count++;

                if (count < NGrouping)
                {
                    continue;
                }

                // Average out
                bins[binIndex] = accum / NGrouping;
                count = 0;
                accum = 0;
                binIndex++;
            }

            if (count > 0) // Remainder
            {
                // A partial last group is divided by its own count, not by NGrouping.
                bins[NTotalBinCount-1] = accum / count;
            }

            return bins;
        }

        public override List<string> GetFeatureTitles()
        {
            var titles = new List<string>(NTotalBinCount);
            for (var i = 0; i < NTotalBinCount; i++)
            {
                titles.Add($"{(i * DeltaGroupF):F3}");
            }


            return titles;
        }
    }
}
