/*
 * Builds a protocol with one package of two weighted measures and checks what it reports. The
 * measures are alpha band power at O1 and O2, trained up, and theta PLV between F3 and F4, trained
 * down. The checks cover an availability report that names the missing channel, the channel count
 * a source measure needs, and a validation failure that mentions the weights.
 */
using System.Collections.Generic;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Xunit;

namespace Program.Tests.CoreDomain
{
    public class NFBProtocolTests
    {
        /// <summary>
        /// The weights 3 and 1 pair with the two measures in order.
        /// </summary>
        internal static NFBProtocol TwoMeasureProtocol() => new NFBProtocol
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
        public void AvailabilityAndValidationReportWhatIsMissing()
        {
            var protocol = TwoMeasureProtocol();
            // F4 is absent, so the connectivity pair cannot be built and the report names it.
            var missing = protocol.IsAvailable(256, new List<string> { "O1", "O2", "F3" });
            Assert.False(missing.IsSuccessful);
            Assert.Contains("F4", missing.Information);
            Assert.True(protocol.IsAvailable(256, new List<string> { "O1", "O2", "F3", "F4" }).IsSuccessful);

            var source = new SourceBandPower { Name = "Source", Band = new ProtocolBand(8, 12), Sites = new Sites { "ROI" } };
            // Only the number of entries differs, since all names are null: 13 channels are
            // refused and 14 are accepted.
            Assert.False(source.IsAvailable(256, new List<string>(new string[13])).IsSuccessful);
            Assert.True(source.IsAvailable(256, new List<string>(new string[14])).IsSuccessful);

            // One weight now stands against two measures, and the first measure has no name and no
            // sites; the report mentions the weights.
            protocol.Feedbacks[0].Weights = new List<double> { 1 };
            protocol.Feedbacks[0].Measures[0] = new SurfaceBandPower { Name = "", Band = new ProtocolBand(8, 12), Sites = new Sites() };
            var invalid = protocol.Validate();
            Assert.False(invalid.IsSuccessful);
            Assert.Contains("weight", invalid.Information);
        }
    }
}
