/*
 * Request for overall protocol recommendations: the file URL and the number of sessions per day to
 * plan for.
 */
using Nordenix.Common.Cloud.Enums;

namespace Nordenix.Common.Cloud.Dtos
{
    public class AIOverallProtocolsRequestBody
    {
        public string FileURL { get; set; }

        public DailySessionFrequency DailySessionFrequency { get; set; }
    }
}
