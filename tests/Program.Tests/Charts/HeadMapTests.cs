using System;
using System.Linq;
using Nordenix.Common.CascadeProcessing;
using Nordenix.CoreUtils.HeadMap;
using Xunit;

namespace Program.Tests.Charts
{
    public class HeadMapTests
    {
        [Fact]
        public void RaisedElectrodePeaksTheInterpolatedMapAtItsPlace()
        {
            // As the head map view models build it: the 19 electrodes of view A, a 100 x 100 grid over 0..95.
            var locations = NFHeadMapGenerator.GetNFHeadMapChannelLocations(ChannelViewType.ViewA, true);
            var values = new double[locations.Length];
            values[4] = 10; // C3
            var map = new NFHeadMapGenerator(ChannelViewType.ViewA).GenerateHeadMapValues(values);

            Assert.Equal(100, map.GetLength(0));
            var peak = Enumerable.Range(0, map.Length).Select(i => (row: i / 100, col: i % 100))
                .OrderByDescending(p => map[p.row, p.col]).First();
            double step = 95.0 / 99;
            Assert.True(Math.Abs(peak.col * step - locations[4].X) <= step && Math.Abs(peak.row * step - locations[4].Y) <= step);
            Assert.InRange(map[peak.row, peak.col], 9, 10.5);
        }

        [Fact]
        public void ReportZScoreViewHasTheTenTwentyLayout()
        {
            // The report draws z-score maps in the decompressed view: the 19 electrodes of view A, all zero on the dummy grid.
            Assert.Equal(19, NFHeadMapGenerator.GetNFHeadMapChannelLocations(ChannelViewType.ViewA, true).Length);
            Assert.All(NFHeadMapGenerator.GetDummyGridData(ChannelViewType.ViewA).Cast<double>(), v => Assert.Equal(0, v, 9));
        }
    }
}
