/*
 * Response holding the comparison and the conclusion, both as HTML strings.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class AIComparisonResponseBody
    {
        public string ComparisonHtml { get; set; }

        public string ConclusionHtml { get; set; }
    }
}
