/*
 * Extends AddFacilityDto with FacilityCode and a suspension flag for updates.
 */
namespace Nordenix.Common.License.Models.Dtos
{
    public class UpdateWebFacilityDto : AddFacilityDto
    {
        public string FacilityCode { get; set; }


        public bool IsSuspended { get; set; }
    }
}
