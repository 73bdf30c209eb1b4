/*
 * Request for chart specifications: the file URL, existing profile summaries and a comparison
 * flag.
 */
using Nordenix.Common.Cloud.Models;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIChartSpecificationRequestBody
    {
        public string FileURL { get; set; }

        public List<NFAISummary> Profiles { get; set; }

        public bool IsComparison { get; set; }  
    }
}
