/*
 * Response returning the list of per-profile AI summaries for a summary request.
 */
using Nordenix.Common.Cloud.Models;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIProfileSummaryResponseBody
    {
        public List<NFAISummary> NFAISummaries { get; set; }
    }
}
