using System.Text.RegularExpressions;

namespace Nordenix.Common.Cloud
{
    /// <summary>
    /// Strips any leading / trailing text an LLM emitted around its actual XML root element,
    /// such as ```xml ... ``` Markdown fences or explanatory prose.
    ///
    ///   - Trims leading whitespace / BOM / zero-width space / markdown code fence opener
    ///     (``` + optional language tag on its own line).
    ///   - Trims trailing code fence closer.
    ///   - Falls back to "first &lt;  through last  &gt;" if text still surrounds the XML.
    /// </summary>
    public static class ProtocolXmlSanitizer
    {
        // Leading fence. Matches "```" optionally followed by a language identifier,
        // optionally followed by a newline.
        private static readonly Regex LeadingFence = new Regex(@"^\s*```[a-zA-Z0-9_-]*[ \t]*\r?\n?", RegexOptions.Compiled);

        // Trailing fence. Matches a newline + optional whitespace + "```" at end of string,
        // plus any trailing whitespace the model might have left.
        private static readonly Regex TrailingFence = new Regex(@"\r?\n?[ \t]*```\s*$", RegexOptions.Compiled);

        public static string Clean(string xml)
        {
            // Null, empty and whitespace-only input is returned unchanged.
            if (string.IsNullOrWhiteSpace(xml))
                return xml;

            // Strip BOM and zero-width space characters from both ends.
            var sanitized = xml.Trim().Trim('\uFEFF', '\u200B').Trim();

            // Repeatedly peel code fences off — some models emit ```xml\n...\n``` and
            // others emit ```\n```xml\n...\n``` when their output gets re-formatted.
            // Iterate until we stop finding fences so nested wrappings still unwrap.
            string previous;
            // Each pass strips one opening and one closing fence; the loop stops once a pass
            // changes nothing, so it always ends.
            do
            {
                previous = sanitized;
                sanitized = LeadingFence.Replace(sanitized, string.Empty);
                sanitized = TrailingFence.Replace(sanitized, string.Empty).Trim();
            } while (!string.Equals(previous, sanitized, System.StringComparison.Ordinal));

            // Fallback: if after fence strip there's still non-XML text at the
            // start or end, slice from the first '<' to the last '>'.
            int firstAngle = sanitized.IndexOf('<');
            int lastAngle = sanitized.LastIndexOf('>');

            // Text before the first '<' is cut, and anything after the last '>' goes too.
            if (firstAngle > 0 && lastAngle > firstAngle)
                sanitized = sanitized.Substring(firstAngle, lastAngle - firstAngle + 1);
            else if (firstAngle >= 0 && lastAngle > firstAngle && lastAngle < sanitized.Length - 1)
                sanitized = sanitized.Substring(0, lastAngle + 1);

            return sanitized.Trim();
        }
    }
}
