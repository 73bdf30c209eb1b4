/*
 * Multiplies the first dataLength samples by a precomputed window, converts them to float, and
 * passes an FFT-length buffer to an injected FFT engine. The getters read the engine's latest
 * result, so they reflect the most recent FFT call.
 */
using System.Numerics;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    public class WindowedRealFFT
    {
        private readonly double[] _wnd;
        private readonly int _dataLength;
        private readonly float[] _data;
        protected readonly IFFT FFTEngine;

        /// <summary>
        /// Sets the engine's FFT length and builds a window of dataLength points.
        /// </summary>
        public WindowedRealFFT(int dataLength, int fftLength, IFFT fftEngine, FFTWindowType windowType = FFTWindowType.Hanning)
        {
            FFTEngine = fftEngine;
            FFTEngine.FFTLength = fftLength;
            var wnd = new DSPWindowHelper();
            _wnd = wnd.GenerateWindow(windowType, dataLength);
            _dataLength = dataLength;
            // The buffer has fftLength entries but only the first dataLength are ever written.
            // When fftLength > dataLength, the rest stay zero, which acts as zero padding.
            _data = new float[fftLength];
        }

        /// <summary>
        /// The input needs at least dataLength samples; any samples beyond that are ignored.
        /// </summary>
        public virtual void FFT(double[] data)
        {
            for (var i = 0; i < _dataLength; i++)            
                _data[i] =(float)(data[i] * _wnd[i]);
            FFTEngine.FFT(_data);      
        }

        public void FFT(float[] data)
        {
            for (var i = 0; i < _dataLength; i++)
                _data[i] = (float)(data[i] * _wnd[i]);
            FFTEngine.FFT(_data);
        }
        public virtual float[] GetMag()
        {
            return FFTEngine.GetMag();
        }

        public virtual float[] GetPower()
        {
            return FFTEngine.GetPower();
        }

        public virtual float[] GetPhase()
        {
            return FFTEngine.GetPhase();
        }
    }
}
