/*
 * Credit totals for a facility identified by email. All three amounts are nullable doubles, so a
 * missing figure stays null instead of becoming zero.
 */
using Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.Common.Cloud.Dtos
{
    public class FacilityCreditsOverviewDto : IDto
    {
        public string Email { get; set; }

        public double? TotalCreditsUploaded { get; set; }

        public double? TotalCreditsUsed { get; set; }

        public double? AvailableCredits { get; set; }
    }
}
