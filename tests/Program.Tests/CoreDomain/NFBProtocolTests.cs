using System.Collections.Generic;
using System.IO;
using Nordenix.Common.Scenarios.Implementations;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Xunit;

namespace Program.Tests.CoreDomain
{
    public class NFBProtocolTests
    {
        private static NFBProtocol TwoMeasureProtocol() => new NFBProtocol
        {
            Name = "Alpha/Theta",
            Description = "Alpha up, theta coherence down",
            Feedbacks = new List<FeedbackPackage>
            {
                new FeedbackPackage
                {
                    Name = "Package", Description = "Package",
                    Weights = new List<double> { 3, 1 },
                    Measures = new List<MeasureBase>
                    {
                        new SurfaceBandPower { Name = "Alpha", Uptrain = true, Band = new ProtocolBand(8, 12), Sites = new Sites { "O1", "O2" } },
                        new SurfaceConnectivity
                        {
                            Name = "Theta coherence", Uptrain = false, Band = new ProtocolBand(4, 8),
                            ConnectivitySetting = ConnectivityType.PLV,
                            Pairs = new SitePairs { new SitePair { Channel1 = "F3", Channel2 = "F4" } }
                        }
                    }
                }
            }
        };

        [Fact]
        public void ProtocolSavedAsXmlLoadsBackWithItsMeasures()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            var service = new XmlNFBProtocolService();
            try
            {
                Assert.True(service.SaveFile(TwoMeasureProtocol(), path).IsSuccessful);
                var loaded = service.Load(path);
                Assert.True(loaded.IsSuccessful, loaded.Exception?.ToString());
                var measures = loaded.Data.Feedbacks[0].Measures;
                var alpha = Assert.IsType<SurfaceBandPower>(measures[0]);
                Assert.Equal(new[] { "O1", "O2" }, alpha.Sites);
                Assert.Equal(12, alpha.Band.FMax);
                var coherence = Assert.IsType<SurfaceConnectivity>(measures[1]);
                Assert.False(coherence.Uptrain);
                Assert.Equal(ConnectivityType.PLV, coherence.ConnectivitySetting);
                Assert.Equal("F4", coherence.Pairs[0].Channel2);
                Assert.True(loaded.Data.Validate().IsSuccessful);
                Assert.Equal(new List<string> { "O1", "O2", "F3", "F4" }, loaded.Data.GetUsedChannelNames());
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void AvailabilityAndValidationReportWhatIsMissing()
        {
            var protocol = TwoMeasureProtocol();
            var missing = protocol.IsAvailable(256, new List<string> { "O1", "O2", "F3" });
            Assert.False(missing.IsSuccessful);
            Assert.Contains("F4", missing.Information);
            Assert.True(protocol.IsAvailable(256, new List<string> { "O1", "O2", "F3", "F4" }).IsSuccessful);

            var source = new SourceBandPower { Name = "Source", Band = new ProtocolBand(8, 12), Sites = new Sites { "ROI" } };
            Assert.False(source.IsAvailable(256, new List<string>(new string[13])).IsSuccessful);
            Assert.True(source.IsAvailable(256, new List<string>(new string[14])).IsSuccessful);

            protocol.Feedbacks[0].Weights = new List<double> { 1 };
            protocol.Feedbacks[0].Measures[0] = new SurfaceBandPower { Name = "", Band = new ProtocolBand(8, 12), Sites = new Sites() };
            var invalid = protocol.Validate();
            Assert.False(invalid.IsSuccessful);
            Assert.Contains("weight", invalid.Information);
        }

        [Fact]
        public void CombinedMeasureWeighsUpAndDownTrainedValuesWithinTheirRanges()
        {
            var package = TwoMeasureProtocol().Feedbacks[0];
            var ranges = new FeedbackRanges(2) { new MeasureRange { Min = 0, Max = 10 }, new MeasureRange { Min = 0, Max = 1 } };
            // alpha 7.5 of 0..10 up-trained -> 75; coherence 0.25 of 0..1 down-trained -> 75; weights 3:1 -> 75
            Assert.Equal(75, package.GetCombinedNormalizedMeasure(ranges, new[] { 7.5, 0.25 }), 9);
            // alpha 10 -> 100, coherence 1 -> 0: (3*100 + 1*0) / 4 = 75; alpha 0, coherence 0 -> 25
            Assert.Equal(75, package.GetCombinedNormalizedMeasure(ranges, new[] { 10.0, 1.0 }), 9);
            Assert.Equal(25, package.GetCombinedNormalizedMeasure(ranges, new[] { 0.0, 0.0 }), 9);
        }
    }
}
