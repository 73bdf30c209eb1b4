/*
 * Pairs the facility data before and after an update, each as an UpdateWebFacilityDto.
 */
using Nordenix.Common.License.Models.Dtos;

namespace Nordenix.Common.License.Responses
{
    public class UpdateFacilityResponse
    {
        public UpdateWebFacilityDto OldFacility { get; set; }
        public UpdateWebFacilityDto NewFacility { get; set; }
    }
}
