/*
 * Result of a bundled AI workflow run: the profiler result, per-profile summaries, overall
 * protocol recommendations, impression and conclusion text, charts, warnings and credit details.
 * NFAISummaries and Warnings start as empty lists, so callers can add to them at once. AICharts
 * starts as null.
 */
using Nordenix.Common.Cloud.Models;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIBundledWorkflowResponseBody
    {
        public CloudProfilerResult CloudResult { get; set; }

        public List<NFAISummary> NFAISummaries { get; set; } = new List<NFAISummary>();

        public ProtocolRecommendationsResult OverallProtocolRecommendations { get; set; }

        public ProtocolRecommendationsResult OverallSingleMeasureProtocolRecommendations { get; set; }

        public string Impression { get; set; }

        public string Conclusion { get; set; }

        public List<AIChartImageDto> AICharts { get; set; }

        public List<string> Warnings { get; set; } = new List<string>();

        public bool AnyRequestFailed { get; set; }

        public bool CreditsCharged { get; set; }

        public int CreditsCount { get; set; }

    }
}
