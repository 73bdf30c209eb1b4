/*
 * Adds a numeric Id to the facility web data and inherits its comparison with license requests.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class FacilityDto : FacilityWebDto
    {
        public int Id { get; set; }
    }
}
