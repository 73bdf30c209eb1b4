using System;
using Xunit;
using Zalbezo.Common.FFTAccord;

namespace Program.Tests.Maths
{
    public class AccordFFTTests
    {
        [Fact]
        public void SpectrumOfOffsetSine()
        {
            // x[n] = 1 + 2 sin(2 pi n / 8): X[0] = 8, X[1] = -8i (2 * N/2 = 8, phase -pi/2), every other
            // bin 0. Magnitudes: |X0|/N = 1, 2|X1|/N = 2; powers: their squares.
            var x = new float[8];
            for (int n = 0; n < 8; n++)
                x[n] = (float)(1 + 2 * Math.Sin(2 * Math.PI * n / 8));
            var fft = new AccordFFT { FFTLength = 8 };
            fft.FFT(x);

            var mag = fft.GetMag();
            var power = fft.GetPower();
            Assert.Equal(4, mag.Length);
            Assert.Equal(new[] { 1f, 2f, 0f, 0f }, mag, (a, b) => Math.Abs(a - b) < 1e-5);
            Assert.Equal(new[] { 1f, 4f, 0f, 0f }, power, (a, b) => Math.Abs(a - b) < 1e-5);
            Assert.Equal(-Math.PI / 2, fft.GetPhase()[1], 5);
        }
    }
}
