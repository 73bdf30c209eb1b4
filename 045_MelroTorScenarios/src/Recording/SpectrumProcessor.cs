/*
 * Turns a stream of multichannel samples into per-channel power spectra over 4-second
 * Hanning-windowed segments. Feed hands each block to a shared buffer. When the buffer yields a
 * full window, every channel row is transformed by one reused FFT and the lower half of its power
 * bins is copied out. Axis describes the bin spacing in hertz.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing;
using Nordenix.CoreUtils.DataProcessing;
using System;

namespace MelroTor.Scenarios.Recording
{
    internal class SpectrumProcessor
    {
        /// <summary>
        /// The constructor passes the 500 ms difference between these two values, not the 3500 ms
        /// overlap itself, to the buffer as its third argument.
        /// </summary>
        private const int WindowLengthMs = 4000;
        private const int WindowOverlapMs = 3500;

        private readonly int _nChannel;
        private readonly MultiChannelDoubleBuffer _buffer;
        private readonly WindowedRealFFT _fft;

        public int ChannelCount => _nChannel;
        public int Nfft { get; }
        public SpectrumAxisInfo Axis { get; }

        public SpectrumProcessor(int samplingRate, int nChannel)
        {
            _nChannel = nChannel;
            // At 250 Hz this gives 1000 samples per window and 125 samples for the 500 ms
            // difference. Ceiling rounds fractional counts up.
            var windowSize = (int)Math.Ceiling(1d * samplingRate * WindowLengthMs / 1000);
            var overlapSize = (int)Math.Ceiling(1d * samplingRate * (WindowLengthMs - WindowOverlapMs) / 1000);
            _buffer = new MultiChannelDoubleBuffer(nChannel, windowSize, overlapSize);
            // DeltaX below is samplingRate / Nfft, so 250 Hz with an Nfft of 1024 gives about
            // 0.244 Hz per bin.
            Nfft = MathHelpers.RoundToNextPowerof2((int)Math.Round(1d * samplingRate * WindowLengthMs / 1000));
            var fft = new Zalbezo.Common.FFTAccord.AccordFFT { FFTLength = Nfft };
            _fft = new WindowedRealFFT(windowSize, Nfft,
                fft, FFTWindowType.Hanning);
            Axis = new SpectrumAxisInfo
            {
                XMin = 0,
                DeltaX = 1d * samplingRate / Nfft,
                XUnit = "Hz",
                YMin = 0,
                YMax = 10,
            };
        }

        public double[,] Feed(double[,] data, out double[,] window)
        {
            // A null window means no complete window is ready yet. The result and window are then
            // both null, so callers must check.
            window = _buffer.FeedNewSamples(data);
            if (window == null)
            {
                return null;
            }

            // Only bins 0 to Nfft/2 - 1 are kept, and row i of the result holds the power of
            // window row i.
            var returnN = Nfft / 2;
            var spectrum = new double[_nChannel, returnN];
            for (var i = 0; i < _nChannel; i++)
            {
                _fft.FFT(ArrayHelpers.GetRow(window, i));
                var power = _fft.GetPower();
                for (var j = 0; j < returnN; j++)
                {
                    spectrum[i, j] = power[j];
                }
            }

            return spectrum;
        }
    }
}
