/*
 * Adds the facility's numeric Id to the code-keyed fields of UpdateWebFacilityDto.
 */
namespace Nordenix.Common.License.Models.Dtos
{
    public class UpdateFacilityDto : UpdateWebFacilityDto
    {
        public int Id { get; set; }
    }
}
