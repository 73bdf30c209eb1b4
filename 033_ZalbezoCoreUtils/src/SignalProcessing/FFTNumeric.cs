/*
 * Keeps a complex work buffer sized by FFTLength and transforms real float input in place with
 * MathNet's unscaled forward Fourier transform. Magnitude, power or phase is then read from the
 * first half of the bins. FFTLength must be set before FFT, and the getters report the most recent
 * transform.
 */
using System.Numerics;
using MathNet.Numerics;
using Zalbezo.CoreUtils.Interfaces;
using Complex = System.Numerics.Complex;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    /// <summary>
    /// Windowed numerics implementation for FFT
    /// </summary>
    public class FFTNumeric : IFFT
    {
        private Complex[] _data;
        private int _fftLength;

        /// <inheritdoc/>
        public int FFTLength
        {
            get { return _fftLength; }
            set
            {
                // Every assignment allocates a new zeroed buffer, which discards any previous
                // result.
                _fftLength = value;
                _data = new Complex[value];
            }
        }

        /// <inheritdoc/>
        public void FFT(float[] data)
        {
                
            // data may be shorter than FFTLength but not longer. Each float becomes a complex
            // value with a zero imaginary part.
            for (int i = 0; i < data.Length; i++)
            {
                _data[i] = data[i];
            }

            MathNet.Numerics.IntegralTransforms.Fourier.Forward(_data, MathNet.Numerics.IntegralTransforms.FourierOptions.NoScaling);
        }

        /// <inheritdoc/>
        public float[] GetMag()
        {
            // Only bins 0..N/2-1 are returned: for N = 512 that is 256 values, without the Nyquist
            // bin.
            var len = _data.Length / 2;
            var result = new float[len];
            for (int i = 0; i < len; i++)
            {
                result[i] = (float)_data[i].Magnitude; 
            }

            return result;
        }

        /// <inheritdoc/>
        public float[] GetPower()
        {
            var len = _data.Length / 2;
            var result = new float[len];
            for (int i = 0; i < len; i++)
            {
                result[i] = (float)_data[i].MagnitudeSquared();
            }

            return result;
        }

        /// <inheritdoc/>
        public float[] GetPhase()
        {
            var len = _data.Length / 2;
            var result = new float[len];
            for (int i = 0; i < len; i++)
            {
                // Phase is in radians, as given by Complex.Phase.
                result[i] = (float)_data[i].Phase;
            }

            return result;
        }
       
    }
}
