/*
 * Bundles an NFBRecommendationResult and a StimRecommendationResult. Neither is initialised, so
 * either may be null.
 */
namespace Nordenix.Common.Cloud
{
    #region Additional classes for specific information

    public class ProtocolRecommendationsResult
    {
        public NFBRecommendationResult NFBRecommendation { get; set; }

        public StimRecommendationResult StimRecommendation { get; set; }
    }

    #endregion

}
