using System.Linq;
using System.Threading;
using MelroTor.Scenarios.Document.Calculators;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.WPF.Helpers;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.CoreUtils.ZScoreProcessing;
using Program.Tests.Engine;
using Program.Tests.Scenarios;
using Xunit;
using Zalbezo.Common.Services.DSP;

namespace Program.Tests.WpfCommon
{
    /// <summary>
    /// The head-map ranges that the multiple report computes for each recording (MultipleReportHelper through HeadMapHelper).
    /// </summary>
    public class MultipleReportTests
    {
        private const int Alpha = 2;

        [Fact]
        public void HeadMapRangesSpanTheChannelsOfEachBandAndZScoresStayInTheirRange()
        {
            // Channel c: 30 s of 9 Hz at (c + 1) µV.
            var adapter = DocumentKit.Open(DocumentKit.WriteNfe(EngineKit.TempFolder(), 30, c => DocumentKit.Sine(9, c + 1, 30)));
            adapter.SetSeazonedData(DocumentKit.LinkedEarsViewA());
            var calculator = new PowerAnalysisCalculator(adapter);
            calculator.Calculate(null, new ADSPService(), new CancellationTokenSource());

            var absolute = MultipleReportHelper.GetAbsoluteRangesForHeadMaps(HeadMapType.AbsolutePowerBand, calculator,
                ZScoreCondition.EyesClosed, MontageType.LinkedEars, 33, 3);
            var power = calculator.GetAbsolutePower();
            Assert.Equal(power.Length, absolute.Count);
            // The alpha map runs from the weakest channel to the strongest: power grows with the square of the amplitude.
            Assert.Equal(power[Alpha].Min(), absolute[Alpha].Min, 6);
            Assert.Equal(power[Alpha].Max(), absolute[Alpha].Max, 6);
            Assert.Equal(19 * 19, absolute[Alpha].Max / absolute[Alpha].Min, 0);

            var zScores = MultipleReportHelper.GetZScoreRangesForHeadMaps(HeadMapType.AbsolutePowerBand, calculator,
                ZScoreCondition.EyesClosed, MontageType.LinkedEars, 33, 3, false, true);
            Assert.Equal(absolute.Count, zScores.Count);
            Assert.All(zScores, r => Assert.InRange(r.Min, -3, r.Max));
            Assert.All(zScores, r => Assert.InRange(r.Max, r.Min, 3));

            // The 1 Hz maps of 1 to 12 Hz, the group of the alpha peak: one map a hertz.
            var oneHertz = MultipleReportHelper.GetZScoreRangesForHeadMaps(HeadMapType.AbsolutePowerHz0112, calculator,
                ZScoreCondition.EyesClosed, MontageType.LinkedEars, 33, 3, false, true);
            Assert.Equal(12, oneHertz.Count);
        }
    }
}
