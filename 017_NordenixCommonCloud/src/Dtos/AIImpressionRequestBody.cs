/*
 * Request for an impression: the file URL together with profile summaries made earlier.
 */
using Nordenix.Common.Cloud.Models;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIImpressionRequestBody
    {
        public string FileURL { get; set; }

        public List<NFAISummary> Summaries { get; set; }
    }
}
