/*
 * Checks that ResamplerX gives the expected length when changing rate and keeps a 10 Hz tone at
 * unit amplitude.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zalbezo.Common.Audio2;

namespace Program.Tests.Signal
{
    public class ResamplerTests
    {
        [Fact]
        public void ResamplesToAnotherRateKeepingTheSignal()
        {
            // 4 s of 10 Hz at 250 Hz become 4 s at 256 Hz: 1024 samples of the same 10 Hz sine.
            var input = Enumerable.Range(0, 1000).Select(i => Math.Sin(2 * Math.PI * 10 * i / 250.0)).ToArray();
            var output = new ResamplerX().Resample(new List<double[]> { input }, 250, 256)[0];
            Assert.Equal(1024, output.Length);
            double s = 0, c = 0;
            // Samples 256 to 767 are the middle 2 s at 256 Hz, exactly 20 cycles of 10 Hz, away
            // from both ends of the output.
            for (var i = 256; i < 768; i++)
            {
                s += output[i] * Math.Sin(2 * Math.PI * 10 * i / 256.0);
                c += output[i] * Math.Cos(2 * Math.PI * 10 * i / 256.0);
            }
            Assert.InRange(2 * Math.Sqrt(s * s + c * c) / 512, 0.95, 1.05);
        }
    }
}
