/*
 * Tests the Ralvidor filter code against a synthetic 250 Hz recording stored as interleaved rows
 * per tick. It checks that the certified notch removes a 50 Hz tone from one channel while keeping
 * a 10 Hz tone and leaving the other channel untouched. It also checks the low-pass, high-pass and
 * notch lists that a container builds.
 */
using System;
using System.Linq;
using Ralvidor.Essentials;
using Ralvidor.Essentials.Filtering;
using Xunit;

namespace Program.Tests.Devices
{
    public class RalvidorFilterTests
    {
        private const double Rate = 250;

        /// <summary>Amplitude of the f Hz component of row 0 over the last second of the ring.</summary>
        private static double Amplitude(float[] data, int rows, int ticks, double f)
        {
            double re = 0, im = 0;
            // Only the last 250 ticks are summed, so the filter's start-up transient is excluded.
            // The phase uses the absolute tick, which suits tones with a whole number of cycles
            // per second.
            for (int tick = ticks - (int)Rate; tick < ticks; tick++)
            {
                re += data[tick * rows] * Math.Cos(2 * Math.PI * f * tick / Rate);
                im += data[tick * rows] * Math.Sin(2 * Math.PI * f * tick / Rate);
            }
            // This is a single-bin DFT. For a pure sine of amplitude A, the magnitude of (re, im)
            // is A * 250 / 2, so the formula returns A.
            return 2 * Math.Sqrt(re * re + im * im) / Rate;
        }

        [Fact]
        public void CertifiedNotchRemovesMainsAndKeepsTheSignal()
        {
            const int rows = 2, ticks = 1000;
            var data = new float[rows * ticks];
            for (int tick = 0; tick < ticks; tick++)
            {
                double t = tick / Rate;
                data[tick * rows] = data[tick * rows + 1] = (float)(1000 * Math.Sin(2 * Math.PI * 10 * t) + 1000 * Math.Sin(2 * Math.PI * 50 * t));
            }
            // Keeps a copy of row 1 so the last assert can prove that filtering touched only
            // channel 0.
            var untouched = data.Where((_, i) => i % rows == 1).ToArray();
            var manager = new FilterManager(1, rows, ticks);
            manager.filterGroup[0].NotchFilterList = FilterManager.ComputeNotchArray(Rate, FilterCoefficientManager.GetCertifiedNotch(1));

            manager.ProcessDataChannel(data, 0, 0, 0, ticks, false, false, true);

            // The 50 Hz tone starts at 1000 and must end below 50, at least a twentyfold drop. The
            // 10 Hz tone must stay within 10 percent of 1000.
            Assert.InRange(Amplitude(data, rows, ticks, 50), 0, 50);
            Assert.InRange(Amplitude(data, rows, ticks, 10), 900, 1100);
            Assert.Equal(untouched, data.Where((_, i) => i % rows == 1));
        }

        [Fact]
        public void FilterListsFollowTheSamplingRateAndLowPassLimit()
        {
            var container = new FilterContainer();
            container.Populate(12, 100, false, FilterListOptions.None);

            // A limit of 100 Hz is widened to 150 and keeps the first value at or above it.
            Assert.Equal(new[] { 15.0, 30, 70, 150 }, container.LowPassList.Select(filter => filter.Freq));
            Assert.Equal(5.3, container.HighPassList[0].Freq);
            Assert.Equal(0.03, container.HighPassList[0].AlternateValue);
            // Only the 50 Hz single notches: 60 Hz, harmonics and wide notches are not asked for.
            Assert.Equal(new[] { 0.0, 50, 50 }, container.NotchList.Select(filter => filter.Freq));
            // Index 2 is the second 50 Hz entry in NotchList, the one the certified notch matches.
            Assert.Equal(2, container.GetValidatedNotchFilterIndex(FilterCoefficientManager.GetCertifiedNotch(2)));
        }
    }
}
