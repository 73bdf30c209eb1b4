/*
 * Credit history row with a timestamp. Usage and upload counts are nullable, so either may be
 * absent.
 */
using Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.Common.Cloud.Dtos
{
    public class CreditsDetailsDto : IDto
    {
        public DateTime DateTime { get; set; }
        public int? UsageCount { get; set; }
        public int? Upload { get; set; }
    }
}
