/*
 * Request for per-profile protocols: the file URL plus one entry per profile, each with its own
 * frequency and summary.
 */
using Nordenix.Common.Cloud.Enums;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIProfileProtocolsRequestBody
    {
        public string FileURL { get; set; }
        public List<ProfileProcessRequestDto> ProfileProcessesDto { get; set; }
    }
}
