using System.Text.RegularExpressions;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class MarkdownHelper
    {
        /// <summary>
        /// Normalizes markdown output from AI assistants across any topic.
        /// Removes noise patterns that are common but inappropriate for display.
        /// Does NOT hardcode domain-specific word replacements.
        /// </summary>
        public static string NormalizeAiMarkdownOutput(string markdown)
        {
            // Null, empty and whitespace-only input all give an empty string, never null.
            if (string.IsNullOrWhiteSpace(markdown))
                return string.Empty;

            // Remove / convert markdown headers — flat observation text needs no headings
            markdown = StripHeadings(markdown);

            // Remove wrapping code-block fences the AI occasionally emits around prose
            markdown = StripCodeBlockWrappers(markdown);

            return markdown.Trim();
        }

        private static string StripHeadings(string markdown)
        {
            // Convert ## / ### heading lines to bold text so nothing is lost
            return Regex.Replace(markdown, @"^#{1,6}\s+(.+)$", "**$1**", RegexOptions.Multiline);
        }

        private static string StripCodeBlockWrappers(string markdown)
        {
            // Multiline lets this strip a fence and its language tag from any line, not only the
            // first and last lines.
            return Regex.Replace(markdown, @"^```[a-z]*\n?|\n?```$", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Multiline).Trim();
        }
    }
}
