/*
 * Adds a numeric Id to NordenixLicenseResponseWebDto; Equals ignores it.
 */
namespace Nordenix.Common.License.Models.Dtos
{
    public class NordenixLicenseResponseDto : NordenixLicenseResponseWebDto
    {
        public int Id { get; set; }
    }
}
