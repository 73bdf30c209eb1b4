/*
 * Response listing the chart specifications returned for a specification request.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class AIChartSpecificationResponseBody
    {
        public List<AIChartSpecificationDto> Specifications { get; set; } 
    }
}
