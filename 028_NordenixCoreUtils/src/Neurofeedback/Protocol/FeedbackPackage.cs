/*
 * Groups measures with one weight each, matched by index, and turns their values into one feedback
 * score. GetCombinedNormalizedMeasure reads ranges and values by the same index as Measures.
 * IsAvailable stops at the first measure that is not available. Validate gathers every message,
 * including each measure's own, and fails when any was added. Serialization writes the count, then
 * each measure followed by its weight.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Zalbezo.Common.DataTypes.Results;
using Newtonsoft.Json;
using Nordenix.CoreUtils.Neurofeedback;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    /// <summary>
    /// A group of measures whose values, weighted by Weights (paired with Measures by index), give
    /// one feedback value of the protocol.
    /// </summary>
    [Serializable]
    public class FeedbackPackage : ProtocolElementBase
    {
        public List<MeasureBase> Measures { get; set; }
        public List<double> Weights { get; set; }

        /// <summary>
        /// A package is source-based when any of its measures is.
        /// </summary>
        [JsonIgnore]
        public bool IsSourceFeedback => Measures.Exists(m => m.IsSourceType);

        /// <summary>
        /// Maps each measure value onto 0..100 within its range (a down-trained measure is turned
        /// over, so a lower value scores higher) and returns their weighted average.
        /// </summary>
        public double GetCombinedNormalizedMeasure(FeedbackRanges ranges, double[] fvs)
        {
            double sum = 0, weightSum = 0;
            for (int i = 0; i < Measures.Count; i++)
            {
                // With Min 2, Range 8 and value 6 the score is (6-2)/8*100 = 50. Nothing clamps
                // the score, so a value outside the range scores below 0 or above 100. A zero
                // range scores the midpoint, 50.
                var normalized = ranges[i].Range == 0 ? 50 : (fvs[i] - ranges[i].Min) / ranges[i].Range * 100;
                // Down-training turns a score of 30 into 70, so lower values are rewarded.
                if (!Measures[i].Uptrain)
                    normalized = 100 - normalized;
                sum += Weights[i] * normalized;
                weightSum += Weights[i];
            }
            // Weights 1 and 3 with scores 20 and 60 give (20+180)/4 = 65; all-zero weights give 0
            // instead of dividing by zero.
            return weightSum == 0 ? 0 : sum / weightSum;
        }

        public Result IsAvailable(int sRate, List<string> inputChannelNames)
        {
            // The result of the first unavailable measure is returned as it is, so missing
            // channels of later measures are not reported.
            foreach (MeasureBase measure in Measures)
            {
                Result subResult = measure.IsAvailable(sRate, inputChannelNames);
                if (!subResult.IsSuccessful)
                    return subResult;
            }
            return new Result { IsSuccessful = true };
        }

        public string GetSummary()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < Measures.Count; i++)
            {
                sb.AppendLine($" Measure {i + 1}: {Measures[i].Name} ({Measures[i].Type}), weight {Weights[i]}");
                sb.Append(Measures[i].GetSummary());
            }
            return sb.ToString();
        }

        protected override void ElementChildSerialize(BinaryWriter writer)
        {
            // The count goes first, then each measure with its weight after it; Weights must have
            // at least as many entries as Measures, or indexing throws.
            writer.Write(Measures.Count);
            for (int i = 0; i < Measures.Count; i++)
            {
                Measures[i].Serialize(writer);
                writer.Write(Weights[i]);
            }
        }

        public Result Validate()
        {
            var result = new Result { Information = string.Empty };
            if (string.IsNullOrEmpty(Name))
                result.Information += "Name can not be empty. ";
            // Weights are checked only when measures exist, and measures are validated only when
            // the weight count matches.
            if (Measures == null || !Measures.Any())
                result.Information += "Feedback Package must contain at least one Measure. ";
            else if (Weights == null || Weights.Count != Measures.Count)
                result.Information += "Each Measure must have a weight. ";
            else
            {
                // Weights 0 and 0 fail the sum test; weights 0 and 2 pass.
                if (Weights.Any(w => w < 0) || Weights.Sum() <= 0)
                    result.Information += "Weights must not be negative and at least one must be positive. ";
                for (int i = 0; i < Measures.Count; i++)
                {
                    var r = Measures[i].Validate();
                    if (!r.IsSuccessful)
                        result.Information += $"Measure {i + 1} is invalid: " + r.Information;
                }
            }
            // Success depends only on the text being empty, so every failing check has to append a
            // message.
            result.IsSuccessful = string.IsNullOrEmpty(result.Information);
            return result;
        }
    }
}
