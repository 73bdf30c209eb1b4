/*
 * Response carrying the chart images made by an AI chart generation request.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class AIChartGenerationResponseBody
    {
        public List<AIChartImageDto> ChartImages { get; set; }
    }
}
