/*
 * Base for slow activity measures, which work on one band over a set of sites using a chosen
 * method. It marks itself as carrying runtime parameters and writes the method, band and sites in
 * binary form. Validation requires at least one site, and subclasses supply the type and the
 * availability check.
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
    public abstract class SlowActivityMeasureBase : MeasureBase
    {
        public SlowActivityMethod Method { get; set; }
        public ProtocolBand Band { get; set; }
        public Sites Sites { get; set; }

        /// <summary>
        /// Always true for this family. NFBProtocol.GetRuntimeParameters returns the band of the
        /// first measure of this kind that it finds.
        /// </summary>
        public override bool ContainsRuntimeParameters => true;

        protected override void MeasureChildSerialize(BinaryWriter writer)
        {
            // Method is written as its int value, so reordering the enum members changes the
            // stream.
            writer.Write((int)Method);
            Band.Serialize(writer);
            Sites.Serialize(writer);
        }

        public override string GetSummary()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  Method: " + Method);
            sb.AppendLine("  Sites: " + string.Join(", ", Sites));
            sb.AppendLine($"  Slow Band: [{Band.FMin} - {Band.FMax}] Hz");
            sb.Append(base.GetSummary());
            return sb.ToString();
        }

        public override string GetMeasureInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Slow Activity Measure trains on Slow Cortical Potentials (SCPs), ie. activity less than 1 Hz.");
            sb.AppendLine("SCPs are shifts in the cortical electrical activity lasting from several hundred milliseconds to several seconds.");

            return sb.ToString();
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
