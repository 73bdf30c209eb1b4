/*
 * Response holding the conclusion and the impression as HTML strings.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class AIImpressionResponseBody
    {
        public string ConclusionHtml { get; set; }

        public string ImpressionHtml { get; set; }
    }
}
