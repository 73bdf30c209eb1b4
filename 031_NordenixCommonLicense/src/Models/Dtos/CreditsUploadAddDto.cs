/*
 * Payload adding a whole number of credits to a facility by id.
 */
using Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.Common.License.Models.Dtos
{
    public class CreditsUploadAddDto : IDto
    {
        public int Credits { get; set; }

        public int FacilityId { get; set; }
    }
}
