#nullable disable
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.CascadeProcessingServices
{
    /// <summary>
    /// Spectrum of each chunk, channel by channel: one row of magnitudes per channel, with the phases of the
    /// same bins in the phase rows. Channels are the rows of the chunk and samples its columns.
    /// </summary>
    public class FastEEGTransform : IFastEEGTransform
    {
        private readonly IFFT _fft;

        public int SamplingRate { get; set; }
        public int ChannelCount { get; set; }

        public FastEEGTransform(IFFT fft)
        {
            _fft = fft;
        }

        public double[,] FeedNewBIOChunk(double[,] inputarr, out double[,] phase)
        {
            var nSamples = inputarr.GetLength(1);
            _fft.FFTLength = nSamples;
            var nBins = nSamples / 2;
            var magnitude = new double[ChannelCount, nBins];
            phase = new double[ChannelCount, nBins];
            var samples = new float[nSamples];
            for (var ch = 0; ch < ChannelCount; ch++)
            {
                for (var i = 0; i < nSamples; i++)
                    samples[i] = (float)inputarr[ch, i];
                _fft.FFT(samples);
                var mag = _fft.GetMag();
                var pha = _fft.GetPhase();
                for (var bin = 0; bin < nBins; bin++)
                {
                    magnitude[ch, bin] = mag[bin];
                    phase[ch, bin] = pha[bin];
                }
            }

            return magnitude;
        }
    }
}
