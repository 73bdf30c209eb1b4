/*
 * Holds a recommendation as HTML, plus a recommended protocol as XML text and its file name.
 */
using Nordenix.Common.Cloud.Dtos;

namespace Nordenix.Common.Cloud;

public class NFBRecommendationResult
{
    public string RecommendationHtml { get; set; }
    public string RecommendedProtocolXml { get; set; }
    public string RecommendedProtocolFileName { get; set; }
}
