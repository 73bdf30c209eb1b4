/*
 * Holds a band-power measure's band and site list and fills in the shared measure operations for
 * them. Availability requires every site among the input channel names, the summary lists the
 * sites and band before the base training line, serialization writes the band and then the sites
 * after the base header, and validation adds a site check to the base name check. SourceBandPower
 * replaces the availability rule with a channel-count check.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    /// <summary>
    /// Spectral power in one band averaged over the sites; the source variant overrides availability.
    /// </summary>
    [Serializable]
    public abstract class BandPowerMeasure : MeasureBase
    {
        public ProtocolBand Band { get; set; }
        public Sites Sites { get; set; }

        public override Result IsAvailable(int sRate, System.Collections.Generic.List<string> inputChannelNames)
        {
            return SitesAvailable(Sites, inputChannelNames);
        }

        public override string GetSummary()
        {
            var sb = new StringBuilder();
            sb.AppendLine("  Sites: " + string.Join(", ", Sites));
            sb.AppendLine($"  Band: [{Band.FMin} - {Band.FMax}]");
            sb.Append(base.GetSummary());
            return sb.ToString();
        }

        protected override void MeasureChildSerialize(BinaryWriter writer)
        {
            Band.Serialize(writer);
            Sites.Serialize(writer);
        }

        /// <summary>
        /// The base result is kept, so a missing name and an empty site list are both reported in
        /// Information.
        /// </summary>
        public override Result Validate()
        {
            Result result = base.Validate();
            if (Sites == null || !Sites.Any())
            {
                result.Information += "At least one site must be selected. ";
                result.IsSuccessful = false;
            }
            return result;
        }
    }
}
