/*
 * Carries a stimulation recommendation as one string, RecommendationFormatted.
 */
namespace Nordenix.Common.Cloud
{
    public class StimRecommendationResult
    {
        public string RecommendationFormatted { get; set; }
    }
}
