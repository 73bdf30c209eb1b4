/*
 * Records credits used, naming the facility by its code rather than by its numeric id.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class AddCreditsUsageByFacilityCodeDto
    {
        public string FacilityCode { get; set; }
        public int CreditsCount { get; set; }
    }
}
