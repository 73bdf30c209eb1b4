/*
 * Per-profile entry in profile requests: the assistant type, its daily session frequency and a
 * summary string.
 */
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Enums;

namespace Nordenix.Common.Cloud.Dtos
{
    public class ProfileProcessRequestDto
    {
        public NFProfileAssistantType NFProfileAssistantType { get; set; }

        public DailySessionFrequency DailySessionFrequency { get; set; }
        public string Summary { get; set; }
    }
}
