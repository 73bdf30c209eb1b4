using Nordenix.Common.Cloud.Enums;

namespace Nordenix.Common.Cloud.Dtos
{
    /// <summary>
    /// Request for the bundled workflow. The boolean flags choose which optional stages are run.
    /// </summary>
    public class AIBundledWorkflowRequestBody
    {
        /// <summary>
        /// The full File URL that will be used to download the CSV files that are part of the selected parent folder
        /// </summary>
        public string FileURL { get; set; }

        public bool GenerateProtocolsForMatchingProfile {  get; set; }

        public bool GenerateProtocolsForOverall { get; set; }

        /// <summary>
        /// MeasureType is a string here, while the single-measure request itself uses the
        /// MeasureType enum.
        /// </summary>
        public bool GenerateProtocolForOverallSingleMeasure { get; set; }
        public string MeasureType { get; set; }

        /// <summary>
        /// SingleSessionPerDay, or TwoSessionsPerDay
        /// </summary>
        public DailySessionFrequency DailySessionFrequency { get; set; }

        public EvaluateProfile EvaluateProfile { get; set; }

        public bool IncludeAIGeneratedGraphs { get; set; }

        public bool IsComparison { get; set; }
    }
}
