/*
 * Holds a connectivity measure's band, site pairs and connectivity type, and fills in the shared
 * measure operations for them. Availability flattens the pairs into their distinct channels and
 * requires each of them among the input names. The summary shows the pairs as Channel1-Channel2,
 * then the band, the type and the base training line. Serialization writes the type as an int,
 * then the band, then the pairs, after the base header. Validation adds a pair check to the base
 * name check.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    /// <summary>
    /// Connectivity in one band between the channels of each site pair.
    /// </summary>
    [Serializable]
    public abstract class ConnectivityMeasure : MeasureBase
    {
        public ProtocolBand Band { get; set; }
        public SitePairs Pairs { get; set; }
        public ConnectivityType ConnectivitySetting { get; set; }

        /// <summary>
        /// Pairs (Fz,Cz) and (Cz,Pz) check Fz, Cz and Pz once each, so a missing shared channel is
        /// named only once in the result.
        /// </summary>
        public override Result IsAvailable(int sRate, System.Collections.Generic.List<string> inputChannelNames)
        {
            return SitesAvailable(Pairs.SelectMany(p => new[] { p.Channel1, p.Channel2 }).Distinct(), inputChannelNames);
        }

        public override string GetSummary()
        {
            var sb = new StringBuilder();
            sb.AppendLine("  Pairs: " + string.Join(", ", Pairs.Select(p => p.Channel1 + "-" + p.Channel2)));
            sb.AppendLine($"  Band: [{Band.FMin} - {Band.FMax}]");
            sb.AppendLine("  Connectivity: " + ConnectivitySetting);
            sb.Append(base.GetSummary());
            return sb.ToString();
        }

        protected override void MeasureChildSerialize(BinaryWriter writer)
        {
            // The stream order is type, band, pairs, and a reader of it has to take them in that
            // order.
            writer.Write((int)ConnectivitySetting);
            Band.Serialize(writer);
            Pairs.Serialize(writer);
        }

        public override Result Validate()
        {
            Result result = base.Validate();
            if (Pairs == null || !Pairs.Any())
            {
                result.Information += "At least one pair must be selected. ";
                result.IsSuccessful = false;
            }
            return result;
        }
    }
}
