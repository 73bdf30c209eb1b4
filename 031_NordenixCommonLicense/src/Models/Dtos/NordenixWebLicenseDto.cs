/*
 * Adds Id and FacilityId to the fields of NordenixWebLicenseWebDto.
 */
namespace Nordenix.Common.License.Models.Dtos
{
    public class NordenixWebLicenseDto : NordenixWebLicenseWebDto
    {
        public int Id { get; set; }

        public int FacilityId { get; set; }
    }
}
