/*
 * Defines a phase amplitude coupling measure over one or more regions of interest, with a low and
 * a high frequency bound. It reports its type as PAC and checks availability only by the input
 * channel count. Validation requires at least one ROI, and the child serialization step writes the
 * ROIs and then both frequencies.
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
    public class PACMeasure : MeasureBase
    {
        public override MeasureType Type => MeasureType.PAC;

        public override Result IsAvailable(int sRate, System.Collections.Generic.List<string> inputChannelNames)
        {
            var result = new Result();
            // Only the channel count matters here: the sampling rate and the channel names are not
            // examined, and the message text is built from the count alone.
            result.IsSuccessful = IsSourceTypeAvailable(inputChannelNames.Count);
            if (!result.IsSuccessful)
            {
                result.Information = string.Format("Source connectivity measure requires at least 14 channels, but only {0} were provided.", inputChannelNames.Count);
            }
            return result;
        }

        public override string GetMeasureInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("PAC Measure calculates the Phase Amplitude Coupling (PAC) between two frequency bands on one or more regions of interest (ROIs).");
            sb.AppendLine("PAC is the correlation of the phase of the low frequency to the amplitude of the high frequency.");

            return sb.ToString();
        }

        public override string GetSummary()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"  ROIs: {string.Join(", ", ROIs)}");
            sb.AppendLine($"  Band: [{FLow} - {FHigh}]");
            sb.Append(base.GetSummary());
            return sb.ToString();

        }

        protected override void MeasureChildSerialize(BinaryWriter writer)
        {
            // The order is fixed: the ROI count and names, then FLow and FHigh as doubles, so a
            // reader must consume them in the same sequence.
            ROIs.Serialize(writer);
            writer.Write(FLow);
            writer.Write(FHigh);
        }

        public override Result Validate()
        {

            // Appends to the base result, so base messages stay in front; a null or empty ROI list
            // forces failure.
            Result result = base.Validate();
            if (ROIs == null || !ROIs.Any())
            {
                result.Information += "At least one ROI must be selected";
                result.IsSuccessful = false;
            }

            return result;
        }




        public Sites ROIs { get; set; }
        public double FLow { get; set; }
        public double FHigh { get; set; }
    }
}
