/*
 * Buffers multi-channel samples and, each time the base buffer hands over a full window, returns
 * each channel's Blackman-Harris-windowed power and phase spectrum.
 */
using System.Numerics;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    /// <summary>
    /// Arrays are indexed [channel, bin] and hold only the first half of the bins.
    /// </summary>
    public class FFTResult
    {
        public double[,] Power { get; set; }
        public double[,] Phase { get; set; }
    }

    public class SlidingFFT : MultiChannelBuffer<FFTResult>
    {
        private readonly WindowedRealFFT _windowedRealFFT;    
        private readonly int _channelCount;

        public SlidingFFT(int nFFT, int nSkip, int nChannel, IFFT fftEngine) :
            base(nChannel, nFFT, nSkip)
        {            
            _channelCount = nChannel;
            _windowedRealFFT = new WindowedRealFFT(nFFT, nFFT, fftEngine, FFTWindowType.BlackmanHarris);
        }

        /// <summary>
        /// Copies each channel's buffer, transforms it and keeps bins 0..nSample/2-1. For example,
        /// 1024 samples give 512 bins. Array sizes use _channelCount while the loop uses NChannel;
        /// both come from the constructor's nChannel.
        /// </summary>
        protected override FFTResult ProcessBuffer()
        {
            var nSample = Buffer[0].Count;
            var power = new double[_channelCount, nSample / 2];
            var phase = new double[_channelCount, nSample / 2];

            for (var iChan = 0; iChan < NChannel; iChan++)
            {
                var data = Buffer[iChan].ToArray();                
                _windowedRealFFT.FFT(data);
                var f_power = _windowedRealFFT.GetPower();
                var f_phase = _windowedRealFFT.GetPhase();
                for(var i=0; i<nSample/2; i++)
                {
                    power[iChan, i] = f_power[i];
                    phase[iChan, i] = f_phase[i];
                }
            }

            return new FFTResult() {Power = power, Phase = phase};
        }
    }
}
