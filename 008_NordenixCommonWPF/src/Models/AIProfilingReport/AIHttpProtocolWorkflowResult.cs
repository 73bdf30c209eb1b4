/*
 * Holds the combined outcome of an AI protocol workflow: the cloud profiler result, summaries,
 * recommendation sets, report text, charts, credit usage and a failure flag. No property has an
 * initializer, so the lists stay null until something assigns them.
 */
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;
using System.Collections.Generic;

namespace Nordenix.Common.WPF.Models.AIProfilingReport
{
    public class AIHttpProtocolWorkflowResult
    {
        public CloudProfilerResult CloudResult { get; set; }
        public List<NFAISummary> NFAISummaries { get; set; }
        public ProtocolRecommendationsResult OverallProtocolRecommendations { get; set; }
        public ProtocolRecommendationsResult OverallSingleMeasureProtocolRecommendations { get; set; }
        public bool AnyRequestFailed { get; set; }
        public string Impression { get; set; }
        public string Conclusion { get; set; }
        public List<AIChartImageDto> AICharts { get; set; }
        public bool CreditsCharged { get; set; }
        public int CreditsCount { get; set; }
    }
}
