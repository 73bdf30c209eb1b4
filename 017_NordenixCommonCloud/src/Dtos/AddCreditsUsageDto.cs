/*
 * Records credits used, naming the facility by its numeric id.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class AddCreditsUsageDto
    {
        public int FacilityId { get; set; }
        public int CreditsCount { get; set; }
    }
}
