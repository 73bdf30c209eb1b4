using System;
using Xunit;
using Zalbezo.Common.Services.DSP;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Program.Tests.Signal
{
    public class DSPTests
    {
        private const double Fs = 250;

        /// <summary>Two channels of 10 Hz and 50 Hz, amplitude 1 each, on a DC level of 5, for 8 s.</summary>
        private static double[,] Signal()
        {
            var data = new double[2, 2000];
            for (var c = 0; c < 2; c++)
                for (var i = 0; i < 2000; i++)
                    data[c, i] = 5 + Math.Sin(2 * Math.PI * 10 * i / Fs) + Math.Sin(2 * Math.PI * 50 * i / Fs);
            return data;
        }

        /// <summary>Amplitude of <paramref name="freq"/> over the last 4 s (whole cycles of 10 and 50 Hz); 0 Hz gives the mean.</summary>
        private static double Amplitude(double[,] data, int channel, double freq)
        {
            double s = 0, c = 0;
            const int from = 1000, n = 1000;
            for (var i = from; i < from + n; i++)
            {
                s += data[channel, i] * Math.Sin(2 * Math.PI * freq * i / Fs);
                c += data[channel, i] * Math.Cos(2 * Math.PI * freq * i / Fs);
            }
            return freq == 0 ? c / n : 2 * Math.Sqrt(s * s + c * c) / n;
        }

        [Fact]
        public void BandPassKeepsTheBandAndRemovesDCAndMains()
        {
            var filter = new ADSPService().CreateMultiChannelIIRFilter(new FilterPackIIRSettings(NotchType.None, true, 3, 30, true, 3), 2, Fs);
            var output = filter.Filter(Signal());
            for (var channel = 0; channel < 2; channel++)
            {
                Assert.InRange(Amplitude(output, channel, 10), 0.9, 1.05);
                Assert.InRange(Amplitude(output, channel, 50), 0, 0.1); // 5th-order low-pass at 30 Hz: about 0.08 at 50 Hz
                Assert.InRange(Math.Abs(Amplitude(output, channel, 0)), 0, 0.05);
            }
        }

        [Fact]
        public void NotchRemovesOnlyTheMainsFrequency()
        {
            var filter = new ADSPService().CreateMultiChannelIIRFilter(new FilterPackIIRSettings(NotchType.Notch50Hz, false, 3, 30, false, 3), 2, Fs);
            var data = Signal();
            filter.FilterInPlace(data);
            Assert.InRange(Amplitude(data, 1, 50), 0, 0.01);
            // The order-6 notch is three biquads with zeros at 50 Hz and poles at radius 1 - pi * 3 / 250; their
            // gain away from the notch is not renormalised: |H|^3 is 1.1182 at 10 Hz and 1.1186 at DC.
            Assert.InRange(Amplitude(data, 1, 10), 1.1082, 1.1282);
            Assert.InRange(Amplitude(data, 1, 0), 5 * 1.1086, 5 * 1.1286);
        }
    }
}
