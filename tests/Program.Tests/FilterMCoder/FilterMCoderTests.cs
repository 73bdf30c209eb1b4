/*
 * Checks FilterMCoder's coefficient design and filtering at a sampling rate of 1000 Hz. Each test
 * designs a low-pass, high-pass or notch filter, then compares the B and A arrays with values
 * worked out by hand. One test runs a tone through a notch cascade to show the centre frequency is
 * removed. The last test covers the argument checks, filtering before any design, and use after
 * Dispose.
 */
using System;
using Xunit;

namespace Program.Tests.FilterMCoderTests
{
    // Expected coefficients worked out by hand with the bilinear transform s = 2(z-1)/(z+1)
    // (sample period 1) applied to the pre-warped analog Butterworth prototype.
    public class FilterMCoderTests
    {
        /// <summary>
        /// Checks the lengths first, so a wrong filter order fails clearly and not as an index
        /// error. Then each pair must agree to 9 decimal places.
        /// </summary>
        private static void Equal(double[] expected, ReadOnlySpan<double> actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 9);
        }

        [Fact]
        public void LowPassOrder2AtHalfNyquist()
        {
            // wn = 0.5: w = 2 tan(pi/4) = 2, H(s) = 4/(s^2 + 2*sqrt2*s + 4)
            // => b = [1 2 1]/(2+sqrt2), a = [1 0 (2-sqrt2)/(2+sqrt2)]
            using var f = new global::FilterMCoder.FilterMCoder(1000);
            // 250 Hz over the 500 Hz Nyquist frequency gives the wn = 0.5 of the comment above.
            f.DesignLPFilter(250, 2);
            double k = 1 / (2 + Math.Sqrt(2));
            Equal(new[] { k, 2 * k, k }, f.B);
            Equal(new[] { 1, 0, (2 - Math.Sqrt(2)) / (2 + Math.Sqrt(2)) }, f.A);
        }

        [Fact]
        public void LowPassOrder1AtQuarterNyquist()
        {
            // wn = 0.25: w = 2 tan(pi/8); H(s) = w/(s+w) => b = w/(2+w)[1 1], a = [1 (w-2)/(w+2)]
            using var f = new global::FilterMCoder.FilterMCoder(1000);
            // 125 Hz over the 500 Hz Nyquist frequency is wn = 0.25.
            f.DesignLPFilter(125, 1);
            double w = 2 * Math.Tan(Math.PI / 8);
            Equal(new[] { w / (2 + w), w / (2 + w) }, f.B);
            Equal(new[] { 1, (w - 2) / (w + 2) }, f.A);
        }

        [Fact]
        public void HighPassOrder1AtHalfNyquist()
        {
            // H(s) = s/(s+2) => 2(z-1)/(4z) => b = [0.5 -0.5], a = [1 0]
            using var f = new global::FilterMCoder.FilterMCoder(1000);
            f.DesignHPFilter(250, 1);
            Equal(new[] { 0.5, -0.5 }, f.B);
            Equal(new[] { 1.0, 0.0 }, f.A);
        }

        [Fact]
        public void NotchBiquadAndItsCascadeRemoveTheCentreFrequency()
        {
            // fs 1000, fc 250 (cos = 0), bw 10: r = 1 - pi*10/1000
            double r = 1 - Math.PI * 10 / 1000;
            using var f = new global::FilterMCoder.FilterMCoder(1000);
            // Order 2 is a single biquad with zeros on the unit circle at the centre frequency, so
            // B is [1, -2cos, 1] = [1, 0, 1].
            f.DesignNotchFilter(250, 10, 2);
            Equal(new[] { 1.0, 0, 1 }, f.B);
            Equal(new[] { 1, 0, r * r }, f.A);

            // Order 4 is that biquad squared: (1 + z^-2)^2 gives B = [1, 0, 2, 0, 1], and (1 + r^2
            // z^-2)^2 gives the A shown.
            f.DesignNotchFilter(250, 10, 4);
            Equal(new[] { 1.0, 0, 2, 0, 1 }, f.B);
            Equal(new[] { 1, 0, 2 * r * r, 0, r * r * r * r }, f.A);

            // Four seconds of a 250 Hz sine at 1000 Hz; only samples from 3000 on are checked, so
            // the start-up transient has died away.
            var x = new double[4000];
            for (int i = 0; i < x.Length; i++) x[i] = Math.Sin(2 * Math.PI * 250 * i / 1000.0);
            var y = f.Filter(x);
            for (int i = 3000; i < y.Length; i++) Assert.True(Math.Abs(y[i]) < 1e-3);
        }

        [Fact]
        public void RejectsBadDesignsAndUse()
        {
            // A sampling rate of 0 is rejected in the constructor.
            Assert.Throws<ArgumentOutOfRangeException>(() => new global::FilterMCoder.FilterMCoder(0));
            var f = new global::FilterMCoder.FilterMCoder(1000);
            // Filtering before any design throws, because there are no coefficients yet.
            Assert.Throws<InvalidOperationException>(() => f.Filter(new double[4]));
            // 500 Hz is exactly the Nyquist frequency at 1000 Hz and is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => f.DesignLPFilter(500));
            Assert.Throws<ArgumentOutOfRangeException>(() => f.DesignHPFilter(100, 0));
            // Order 3 is rejected for the notch, while orders 2 and 4 are accepted above.
            Assert.Throws<ArgumentException>(() => f.DesignNotchFilter(50, 5, 3));
            // A bandwidth of 60 Hz at a 50 Hz centre is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => f.DesignNotchFilter(50, 60));
            // Disposed by hand here, not with using, so the call after it can check for
            // ObjectDisposedException.
            f.Dispose();
            Assert.Throws<ObjectDisposedException>(() => f.DesignLPFilter(100));
        }
    }
}
