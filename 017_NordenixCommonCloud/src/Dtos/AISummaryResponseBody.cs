/*
 * Response carrying the profiler result together with the AI summaries made for it.
 */
using Nordenix.Common.Cloud.Models;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AISummaryResponseBody
    {
        public CloudProfilerResult Result {  get; set; }

        public List<NFAISummary> NFAISummaries { get; set; }
    }
}
