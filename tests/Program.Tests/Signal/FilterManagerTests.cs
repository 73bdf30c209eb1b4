/*
 * Tests FilterManager on one channel. Each test puts filters built by the static Compute helpers
 * into filterGroup[0], then runs ProcessDataChannel over a 2000-sample buffer that it overwrites
 * in place. It then measures what is left of each tone by correlating the last 1000 samples with a
 * sine and a cosine.
 */
using System;
using Ralvidor.Essentials;
using Xunit;

namespace Program.Tests.Signal
{
    /// <summary>035's FilterManager filters a channel through the jitir filters it computes.</summary>
    public class FilterManagerTests
    {
        private const double Fs = 250;

        /// <summary>
        /// Eight seconds at 250 Hz: a DC level plus two unit-amplitude sines, as floats because
        /// ProcessDataChannel filters a float buffer.
        /// </summary>
        private static float[] Signal(double dc, double f1, double f2)
        {
            var data = new float[2000];
            for (var i = 0; i < data.Length; i++)
                data[i] = (float)(dc + Math.Sin(2 * Math.PI * f1 * i / Fs) + Math.Sin(2 * Math.PI * f2 * i / Fs));
            return data;
        }

        /// <summary>Amplitude of <paramref name="freq"/> over the last 4 s; 0 Hz gives the mean.</summary>
        private static double Amplitude(float[] data, double freq)
        {
            double s = 0, c = 0;
            // Samples 1000 to 1999 span 4 s, which is a whole number of cycles for every tone used
            // (40 at 10 Hz, 200 at 50 Hz, 400 at 100 Hz), so the other tones cancel out; leaving
            // out the first 4 s keeps the filters' start-up response out of the sums.
            for (var i = 1000; i < 2000; i++)
            {
                s += data[i] * Math.Sin(2 * Math.PI * freq * i / Fs);
                c += data[i] * Math.Cos(2 * Math.PI * freq * i / Fs);
            }
            // A unit sine gives sums of about 500, so 2 * 500 / 1000 = 1; at 0 Hz the cosine is 1
            // and c / 1000 is the mean.
            return freq == 0 ? c / 1000 : 2 * Math.Sqrt(s * s + c * c) / 1000;
        }

        [Fact]
        public void CertifiedNotchRemovesTheMainsAndKeepsTheEEG()
        {
            var manager = new FilterManager(1, 1, 2000);
            manager.filterGroup[0].NotchFilterList = FilterManager.ComputeNotchArray(Fs, FilterCoefficientManager.GetCertifiedNotch(1)); // 50 Hz, 5 Hz wide, order 4
            var data = Signal(0, 10, 50);

            // The notch test sets only the last of the three flags, while the band test below sets
            // only the first two.
            manager.ProcessDataChannel(data, 0, 0, 0, 2000, false, false, true);

            Assert.InRange(Amplitude(data, 50), 0, 0.01);
            Assert.InRange(Amplitude(data, 10), 0.95, 1.05);
        }

        [Fact]
        public void HighAndLowPassKeepTheBandOnly()
        {
            var manager = new FilterManager(1, 1, 2000);
            manager.filterGroup[0].HighFilter = FilterManager.ComputeHigh(Fs, 5.3); // first order: 10 / sqrt(10^2 + 5.3^2) = 0.88 at 10 Hz
            manager.filterGroup[0].LowFilter = FilterManager.ComputeLow(Fs, 35, 2); // second order, Bessel: -3 dB at 35 Hz
            var data = Signal(5, 10, 100);

            manager.ProcessDataChannel(data, 0, 0, 0, 2000, true, true, false);

            Assert.InRange(Math.Abs(Amplitude(data, 0)), 0, 0.05);
            Assert.InRange(Amplitude(data, 10), 0.8, 0.92);
            Assert.InRange(Amplitude(data, 100), 0, 0.2);
        }
    }
}
