/*
 * Adds Id and IsSuspended to the add payload's fields, which are keyed by FacilityId.
 */
namespace Nordenix.Common.License.Models.Dtos
{
    public class UpdateNordenixWebLicenseDto : AddNordenixWebLicenseDto
    {
        public int Id { get; set; }

        public bool IsSuspended { get; set; }
    }
}
