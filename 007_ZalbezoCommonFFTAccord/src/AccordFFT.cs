/*
 * Runs a forward FFT on real float samples and reports one-sided magnitude, power and phase
 * spectra. Setting FFTLength allocates the complex buffer that FFT transforms in place and every
 * getter reads, so FFTLength must be set, and FFT called, before any getter.
 */
using System.Numerics;
using Accord.Math;
using Accord.Math.Transforms;
using MathNet.Numerics;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.Common.FFTAccord
{
    public class AccordFFT : IFFT
    {
        private Complex[]? _fftBuffer = default!;
        public int FFTLength{
            set => _fftBuffer = new Complex[ value ];
            get => _fftBuffer!.Length;
        }

        public void FFT( float[] data )
        {
            // Copies the first FFTLength samples in as real parts, so data needs at least that
            // many.
            for( int i = 0 ; i < _fftBuffer!.Length ; i++ )
                _fftBuffer[ i ] = data[ i ];
            FourierTransform2.FFT( _fftBuffer, FourierTransform.Direction.Forward );
        }

        public float[] GetMag()
        {
            int binCount = _fftBuffer!.Length / 2;
            float[]? magnitudes = new float[ binCount ];
            // With N=8 there are 4 bins: DC is divided by 8, and bins 1..3 are doubled then
            // divided by 8 to fold in their mirror bins.
            magnitudes[ 0 ] = ( float )( _fftBuffer[ 0 ].Magnitude / _fftBuffer.Length );
            for( int i = 1 ; i < binCount ; i++ )
                magnitudes[ i ] = ( float )( _fftBuffer[ i ].Magnitude * 2.0 / _fftBuffer.Length );
            return magnitudes;
        }

        public float[] GetPower()
        {
            int binCount = _fftBuffer!.Length / 2;
            float[]? powers = new float[ binCount ];
            powers[ 0 ] = ( float )( _fftBuffer[ 0 ].MagnitudeSquared( ) / _fftBuffer.Length /
                                   _fftBuffer.Length );
            for( int i = 1 ; i < binCount ; i++ )
                powers[ i ] = ( float )( _fftBuffer[ i ].MagnitudeSquared( ) * 4.0 / _fftBuffer.Length /
                                       _fftBuffer.Length );
            return powers;
        }

        public float[] GetPhase()
        {
            int binCount = _fftBuffer!.Length / 2;
            float[]? phases = new float[ binCount ];
            for( int i = 0 ; i < binCount ; i++ )
                phases[ i ] = ( float )_fftBuffer[ i ].Phase;
            return phases;
        }
    }
}
