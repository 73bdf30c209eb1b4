/*
 * Checks the band model used with the real-time spectrum through three bands, Theta 4 to 8 Hz,
 * Alpha 8 to 13 Hz and Beta 13 to 32 Hz. Each point's X is a frequency in Hz and its Y a value.
 * The test expects each point to be stored in every band whose range holds its frequency, and
 * expects toggling and resetting to act on those bands. A second test checks how elapsed seconds
 * are written in a band title.
 */
using System.Collections.Generic;
using System.Linq;
using Arction.Wpf.Charting;
using Nordenix.Arction.Control;
using Nordenix.Arction.Control.RealtimeSpectrum;
using Xunit;

namespace Program.Tests.Charts
{
    public class SpectrumBandTests
    {
        private static BandDefinitionModel _model() => new BandDefinitionModel
        {
            BandDefinitionInfos = new List<BandDefinitionInfo>
            {
                new BandDefinitionInfo { Label = "Theta", FMinHz = 4, FMaxHz = 8 },
                new BandDefinitionInfo { Label = "Alpha", FMinHz = 8, FMaxHz = 13 },
                new BandDefinitionInfo { Label = "Beta", FMinHz = 13, FMaxHz = 32 },
            }
        };

        [Fact]
        public void SpectrumPointsGoToTheBandsThatHoldTheirFrequencyAndResetEmptiesThem()
        {
            var model = _model();

            // SetValues is expected to return true when at least one band takes the point; 6 Hz
            // lies only in Theta.
            Assert.True(model.SetValues(new AreaSeriesPoint(6, 1.5)));
            // A point on a shared edge belongs to both bands.
            Assert.True(model.SetValues(new AreaSeriesPoint(8, 2.5)));
            // 40 Hz is above Beta's 32 Hz top, so no band takes it and the call is expected to
            // return false.
            Assert.False(model.SetValues(new AreaSeriesPoint(40, 9)));

            var byLabel = model.BandDefinitionInfos.ToDictionary(b => b.Label);
            // Theta holds 6 and then 8, in arrival order, so a band's upper edge counts as inside
            // it, just as Alpha's lower edge does.
            Assert.Equal(new[] { 6.0, 8.0 }, byLabel["Theta"].Values.Select(p => p.X));
            Assert.Equal(new[] { 2.5 }, byLabel["Alpha"].Values.Select(p => p.Y));
            Assert.Empty(byLabel["Beta"].Values);

            // Only the named band flips; the other bands keep their state.
            model.ToggleBand("Alpha");
            Assert.False(byLabel["Alpha"].IsEnabled);
            Assert.True(byLabel["Theta"].IsEnabled);

            model.Reset();
            Assert.All(model.BandDefinitionInfos, b => Assert.Empty(b.Values));
        }

        [Fact]
        public void ElapsedTimeOfABandTitleIsHoursMinutesSeconds()
        {
            // 3725.9 s is 1 h, 2 min and 5.9 s, and the expected text ends in 05, so the fraction
            // is dropped rather than rounded.
            Assert.Equal("01:02:05", FormatHelper.SecondsToElapsedFormat(3725.9));
        }
    }
}
