/*
 * Request for an AI comparison: the file URL and the profile to evaluate.
 */
using Nordenix.Common.Cloud.Models;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIComparisonRequestBody
    {
        public string FileURL { get; set; }

        public EvaluateProfile EvaluateProfile { get; set; }
    }
}
