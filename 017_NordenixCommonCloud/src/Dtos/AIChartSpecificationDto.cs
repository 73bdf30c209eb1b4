/*
 * Specification for one AI chart. The JsonProperty attributes make Newtonsoft.Json read and write
 * these properties under lowercase keys such as "filename".
 */
using Newtonsoft.Json;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIChartSpecificationDto
    {
        [JsonProperty("filename")]
        public string Filename { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("section")]
        public string Section { get; set; }

        [JsonProperty("explanation")]
        public string Explanation { get; set; }
    }
}
