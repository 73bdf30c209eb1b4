/*
 * Holds a conclusion and a clinical impression mapped from JSON keys "Conclusion" and "Clinical
 * Impression".
 */
using Newtonsoft.Json;

namespace Nordenix.Common.Cloud.Models
{
    public class ClinicalResult
    {
        [JsonProperty("Conclusion")]
        public string? Conclusion {  get; set; }

        [JsonProperty("Clinical Impression")]
        public string? ClinicalImpression { get; set; }
    }
}
