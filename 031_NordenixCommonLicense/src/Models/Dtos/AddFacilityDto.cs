/*
 * Carries the contact and facility-name fields for adding a facility; UpdateWebFacilityDto extends
 * it.
 */
using Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.Common.License.Models.Dtos
{
    public class AddFacilityDto : IDto
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FacilityName { get; set; }

        public string Email { get; set; }
    }
}
