/*
 * Shared base for measures that compare the power in two frequency bands over a set of sites. The
 * availability check depends on the concrete type: the source variant checks only the channel
 * count, while other types require each site to be among the input channel names. Summary, binary
 * output and validation all use Band1, Band2 and Sites.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.CoreUtils.Helpers;
using Newtonsoft.Json;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class PowerRatioMeasure : MeasureBase
    {
        public ProtocolBand Band1 { get; set; }
        public ProtocolBand Band2 { get; set; }

        public Sites Sites { get; set; }

        public override Result IsAvailable(int sRate, System.Collections.Generic.List<string> inputChannelNames)
        {

            Result result = new Result();
            // Type is overridden by subclasses, so this one method serves both the source and the
            // surface variants.
            if (Type == MeasureType.SourcePowerRatio)
            {
                result.IsSuccessful = IsSourceTypeAvailable(inputChannelNames.Count);
                if (!result.IsSuccessful)
                {
                    result.Information = string.Format("Source connectivity measure requires at least 14 channels, but only {0} were provided.", inputChannelNames.Count);
                }
            }
            else
            {
                // Collects every site missing from the input. For example, sites O1, O2 with
                // inputs O1, Cz give notfound = [O2], and the message lists O2.
                var notfound = Sites
                    .Where(site => !inputChannelNames.Contains(site))
                    .ToList();

                result.IsSuccessful = !notfound.Any();
                if (!result.IsSuccessful)
                {
                    result.Information = " Measure Name: " + this.Name + ", Missing channels: " + string.Join(", ", notfound);
                }
            }

            return result;
        }


        public override string GetSummary()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  Sites: " + string.Join(", ", Sites));
            sb.Append($"  Band1: [{Band1.FMin} - {Band1.FMax}], ");
            sb.AppendLine($"  Band2: [{Band2.FMin} - {Band2.FMax}]");
            sb.Append(base.GetSummary());
            return sb.ToString();
        }
        protected override void MeasureChildSerialize(BinaryWriter writer)
        {
            // Writes the Band1 bounds, then the Band2 bounds, then the site count and names; both
            // bands and Sites must be non-null here.
            Band1.Serialize(writer);
            Band2.Serialize(writer);
            Sites.Serialize(writer);
        }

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
