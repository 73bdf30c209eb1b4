/*
 * Request for an AI summary: the file URL and the profile to evaluate.
 */
using Nordenix.Common.Cloud.Models;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AISummaryRequestBody
    {
        public string FileURL { get; set; }

        public EvaluateProfile EvaluateProfile { get; set; }
    }
}
