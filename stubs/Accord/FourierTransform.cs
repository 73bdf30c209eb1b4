// Stand-in for Accord.NET's FFT (Accord.Math.FourierTransform, Accord.Math.Transforms.FourierTransform2): hands on to
// MathNet.Numerics, which transforms any length.
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace Accord.Math
{
    public static class FourierTransform
    {
        public enum Direction
        {
            Forward
        }
    }
}

namespace Accord.Math.Transforms
{
    public static class FourierTransform2
    {
        /// <summary>
        /// Transforms in place, unscaled: X[k] = sum of x[n] e^(-2 pi i k n / N).
        /// </summary>
        public static void FFT(Complex[] data, FourierTransform.Direction direction)
        {
            Fourier.Forward(data, FourierOptions.Matlab);
        }
    }
}
