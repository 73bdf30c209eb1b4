/*
 * Response returning the per-profile summaries made for a profile protocols request.
 */
using Nordenix.Common.Cloud.Models;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIProfileProtocolsResponseBody
    {
        public List<NFAISummary> NFAISummaries { get; set; }
    }
}
