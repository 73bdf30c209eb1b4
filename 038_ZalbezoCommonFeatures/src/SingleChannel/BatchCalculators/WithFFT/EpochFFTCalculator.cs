using System.Collections.Generic;
using Zalbezo.CoreUtils.Recording;
using System.Linq;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.Common.FFTAccord;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.WithFFT
{
    /// <summary>
    /// Nfft is at least SamplesPerEpoch when built by the batch calculators, which round up to a
    /// power of two.
    /// </summary>
    public class EpochFFTSpecification
    {
        /// <summary>
        /// Number of samples in each epoch
        /// </summary>
        public int SamplesPerEpoch { get; set; }

        /// <summary>
        /// Number of FFT points to calculate (number of spectral bins)
        /// </summary>
        public int Nfft { get; set; }

        /// <summary>
        /// FFT Window to apply before calculating FFT points
        /// </summary>
        public FFTWindowType WindowType { get; set; }
    }

    /// <summary>
    /// This class is used to calculate the magnitude of the FFT across each epoch
    /// </summary>
    public class EpochFFTCalculator : EpochFeatureCalculatorBase
    {
        private readonly WindowedRealFFT _windowedRealFft;
        protected readonly EpochFFTSpecification Specification;

        /// <summary>
        /// The FFT object is built once here and reused for every epoch, so one instance should not
        /// be shared across threads.
        /// </summary>
        public EpochFFTCalculator(ImportedChannelDefinition channelDefinition, EpochFFTSpecification specification)
            : base(channelDefinition)
        {
            Specification = specification;
            AccordFFT fft = new AccordFFT {FFTLength = specification.Nfft };
            _windowedRealFft = new WindowedRealFFT(specification.SamplesPerEpoch, specification.Nfft, fft, specification.WindowType);
        }

        public override float[] CalculateEpochFeatures(double[] epochData)
        {


            // An all-zero epoch skips the FFT and returns Nfft/2 zeros, the same length as a
            // normal result.
            if (epochData.All(el => el == 0))
            {
                return new float[Specification.Nfft/2]; // Zero out if zero
            }

            _windowedRealFft.FFT(epochData);

            return _windowedRealFft.GetMag();
        }

        public override List<string> GetFeatureTitles()
        {
            // Title i is the frequency of bin i: with 256 Hz sampling and Nfft 2048, resolution is
            // 0.125 Hz, so bin 8 is "1.000".
            var npoints = Specification.Nfft/2; // Consider only single sided FFT
            var freqResolution = ChannelDefinition.SamplingRate/(double) (Specification.Nfft);

            var titles = new List<string>(npoints);

            for (var i = 0; i < npoints; i++)
            {
                titles.Add($"{(i*freqResolution):F3}");
            }


            return titles;
        }
    }
}
