/*
 * Response wrapping one set of overall protocol recommendations.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class AIOverallProtocolsResponseBody
    {
        public ProtocolRecommendationsResult ProtocolRecommendationsResult { get; set; }
    }
}
