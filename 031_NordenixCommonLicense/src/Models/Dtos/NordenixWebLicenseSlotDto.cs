/*
 * Adds NordenixWebLicenseId and redeclares the Id already present on NordenixWebLicenseSlotWebDto.
 */
namespace Nordenix.Common.License.Models.Dtos
{
    public class NordenixWebLicenseSlotDto : NordenixWebLicenseSlotWebDto
    {
        public int Id { get; set; }

        public int NordenixWebLicenseId { get; set; }
    }
}
