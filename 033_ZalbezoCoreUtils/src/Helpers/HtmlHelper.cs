/*
 * Turns plain or HTML text into a flat sequence of <p> paragraphs inside a root <div> for an
 * editor, and opens local HTML files in the default browser. NormalizeAiOutputForWord sniffs the
 * input: plain text is HTML-encoded and split into paragraphs. Either form then passes through
 * _normalizeForSyncfusion, which runs the private rewrite steps in a fixed order. Every step is a
 * regex rewrite on the whole string, not a parse, so it relies on simple, well-formed markup.
 * OpenHtmlSection looks up the browser in the Windows registry.
 */
using System;
using System.Linq;
using Zalbezo.Common.DataTypes.Results;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Diagnostics;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class HtmlHelper
    {
        /// <summary>
        /// True if any listed opening tag appears anywhere. Text whose only tags are others, such
        /// as a lone &lt;table&gt;, counts as plain and gets encoded.
        /// </summary>
        private static bool _looksLikeHtml(string text)
        {
            // very cheap sniff – you can expand later
            return Regex.IsMatch(
                text,
                @"<\s*(p|h\d|div|span|ul|ol|li|br|strong|em|dl|dt|dd)\b",
                RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Encoding comes first so the tags added here are not escaped. For example, "A\nB\n\nC"
        /// becomes "&lt;p&gt;A&lt;br/&gt;B&lt;/p&gt;&lt;p&gt;C&lt;/p&gt;". A line holding only
        /// spaces does not separate paragraphs, since the split needs the newlines next to each
        /// other.
        /// </summary>
        private static string _plainTextToHtml(string text)
        {
            // Escape HTML-sensitive chars but keep your formatting
            text = WebUtility.HtmlEncode(text);

            // Split on blank lines first to create paragraphs
            string[] blocks = Regex.Split(text, @"\r?\n\r?\n+");

            var sb = new StringBuilder();

            foreach (string block in blocks)
            {
                string[] lines = Regex.Split(block.Trim(), @"\r?\n");

                sb.Append("<p>");
                sb.Append(string.Join("<br/>", lines));
                sb.Append("</p>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads the user's chosen program id for http links, falling back to "http", then reads
        /// that id's open command. From a command such as "\"C:\Apps\b.exe\" --url \"%1\"",
        /// everything up to ".exe" is kept and the quotes are trimmed, giving C:\Apps\b.exe. If no
        /// command is found, "iexplore.exe" is returned.
        /// </summary>
        private static string _getDefaultBrowserPath()
        {
            const string userChoicePath = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";

            using (var userChoiceKey = Registry.CurrentUser.OpenSubKey(userChoicePath))
            {
                var progId = userChoiceKey?.GetValue("ProgId") as string ?? "http";

                string path = Registry.ClassesRoot
                    .OpenSubKey($@"{progId}\shell\open\command")?
                    .GetValue(null) as string;

                // path is usually like: "C:\Program Files (x86)\Microsoft\Edge\Application\msedge.exe" -- "%1"
                if (path != null)
                {
                    int idx = path.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                    if (idx > 0)
                    {
                        path = path.Substring(0, idx + 4).Trim('"');
                    }
                }

                return path ?? "iexplore.exe";
            }
        }

        /// <summary>
        /// Each table becomes one &lt;p&gt; per row, holding the row's cell contents joined by " |
        /// ": &lt;tr&gt;&lt;td&gt;A&lt;/td&gt;&lt;td&gt;B&lt;/td&gt;&lt;/tr&gt; gives &lt;p&gt;A |
        /// B&lt;/p&gt;. Rows with no td or th cells are dropped, and the lazy match ends each table
        /// at the first &lt;/table&gt;.
        /// </summary>
        public static string _normalizeTablesForSyncfusion(string html)
        {
            // Collapse tables into text
            html = Regex.Replace(
                html,
                @"<table[^>]*>(.*?)</table>",
                match =>
                {
                    // Get all rows
                    var rows = Regex.Matches(
                        match.Groups[1].Value,
                        @"<tr[^>]*>(.*?)</tr>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    var sb = new StringBuilder();

                    foreach (Match row in rows)
                    {
                        // Get all cells in this row
                        var cells = Regex.Matches(
                            row.Groups[1].Value,
                            @"<(td|th)[^>]*>(.*?)</\1>",
                            RegexOptions.IgnoreCase | RegexOptions.Singleline);

                        if (cells.Count == 0)
                        {
                            continue;
                        }

                        var cellTexts = cells.Cast<Match>()
                            .Select(c => c.Groups[2].Value.Trim());

                        sb.Append("<p>");
                        sb.Append(string.Join(" | ", cellTexts));
                        sb.Append("</p>");
                    }

                    return sb.ToString();
                },
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            return html;
        }

        /// <summary>
        /// Order matters here. Tables and lists are flattened before &lt;br&gt; conversion.
        /// Definition lists emit &lt;strong&gt;, so nested-strong collapsing comes after them.
        /// &lt;br&gt; turns into &lt;/p&gt;&lt;p&gt;, which the orphan wrapper looks for. Empty
        /// paragraphs from &lt;hr&gt; and &lt;br&gt; are merged afterwards, and the root
        /// &lt;div&gt; goes on last so it encloses everything. Blank input comes back unchanged.
        /// </summary>
        private static string _normalizeForSyncfusion(string html)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return html;
            }

            // Tables → paragraphs of text (no grid styling to lose)
            html = _normalizeTablesForSyncfusion(html);

            // Converts OL/LI to plain paragraphs with "1. text"
            html = _normalizeOrderedLists(html);

            // Converts UL/LI to plain paragraphs with "• text"
            html = _normalizeInorderedLists(html);

            // dl / dt / dd → paragraphs
            html = _normalizeDefinitionLists(html);

            // HR → empty paragraph
            html = _normalizeHorizontalRules(html);

            // Collapse nes-ted <strong> tags
            html = _collapseNestedStrong(html);

            // Line breaks to seperate p elements
            html = _normalizeLineBreaks(html);

            // Add paragraphs around orphans
            html = _wrapOrphanInlineRunsInParagraphs(html);

            // Merge empty paragraphs
            html = _collapseEmptyParagraphs(html);

            // Add root div if doesn't exist
            html = _ensureRootDivWrapper(html);

            return html;
        }

        /// <summary>
        /// Each pass removes one level of nesting, so the loop repeats until nothing changes: three
        /// nested levels become two, then one. Every replacement shortens the text, so the loop
        /// always ends.
        /// </summary>
        private static string _collapseNestedStrong(string html)
        {
            // Handles repeated patterns like <strong><strong>text</strong></strong>
            string oldHtml;
            do
            {
                oldHtml = html;

                html = Regex.Replace(
                    html,
                    @"<strong>\s*<strong>(.*?)</strong>\s*</strong>",
                    "<strong>$1</strong>",
                    RegexOptions.Singleline);
            }
            while (html != oldHtml);

            return html;
        }

        /// <summary>
        /// Splits the surrounding paragraph: &lt;p&gt;A&lt;br/&gt;B&lt;/p&gt; gives
        /// &lt;p&gt;A&lt;/p&gt;&lt;p&gt;B&lt;/p&gt;. Whitespace around the tag is removed as well.
        /// </summary>
        private static string _normalizeLineBreaks(string html)
        {
            // Convert <br> or <br/> into a paragraph break
            html = Regex.Replace(
                html,
                @"\s*<br\s*/?>\s*",
                "</p><p>",
                RegexOptions.IgnoreCase);

            return html;
        }

        /// <summary>
        /// Wraps a run from &lt;em&gt; or &lt;strong&gt; to the nearest closing &lt;/em&gt; or
        /// &lt;/strong&gt; in &lt;p&gt;. This happens when the run is not directly after &lt;p&gt;,
        /// nor after &lt;/p&gt; plus optional whitespace, and is followed by a paragraph start or
        /// the end of the text. For example, "Intro
        /// &lt;strong&gt;Note&lt;/strong&gt;&lt;p&gt;x&lt;/p&gt;" gives
        /// "Intro&lt;p&gt;&lt;strong&gt;Note&lt;/strong&gt;&lt;/p&gt;&lt;p&gt;x&lt;/p&gt;", with
        /// the leading space consumed.
        /// </summary>
        private static string _wrapOrphanInlineRunsInParagraphs(string html)
        {
            // Wrap any standalone <em> or <strong> run in its own <p>
            html = Regex.Replace(
                html,
                @"(?<!</p>\s*)(?<!<p>)\G?\s*((?:<em>|<strong>).*?(?:</em>|</strong>))\s*(?=</p><p>|<p[\s>]|$)",
                "<p>$1</p>",
                RegexOptions.Singleline);

            return html;
        }

        /// <summary>
        /// First empties whitespace-only paragraphs, then replaces any run of two or more with a
        /// single one: "&lt;p&gt;&lt;/p&gt; &lt;p&gt;&lt;/p&gt;&lt;p&gt;&lt;/p&gt;" gives
        /// "&lt;p&gt;&lt;/p&gt;".
        /// </summary>
        private static string _collapseEmptyParagraphs(string html)
        {
            // Trim whitespace inside <p></p>
            html = Regex.Replace(
                html,
                @"<p>\s*</p>",
                "<p></p>",
                RegexOptions.IgnoreCase);

            // Collapse runs of empty paragraphs
            html = Regex.Replace(
                html,
                @"(<p>\s*</p>\s*){2,}",
                "<p></p>",
                RegexOptions.IgnoreCase);

            return html;
        }

        /// <summary>
        /// Checks only the start: text that begins with &lt;div or &lt;html is left as is, even
        /// when more top-level elements follow.
        /// </summary>
        private static string _ensureRootDivWrapper(string html)
        {
            // Word sometimes complains if there are multiple top-level elements
            if (!html.TrimStart().StartsWith("<div", StringComparison.OrdinalIgnoreCase) &&
                !html.TrimStart().StartsWith("<html", StringComparison.OrdinalIgnoreCase))
            {
                html = "<div>" + html + "</div>";
            }

            return html;
        }

        /// <summary>
        /// Matches only &lt;hr&gt;, &lt;hr/&gt; and &lt;hr /&gt;; an &lt;hr&gt; with attributes is
        /// left in place.
        /// </summary>
        private static string _normalizeHorizontalRules(string html)
        {
            // Convert <hr> tags to empty paragraphs
            html = Regex.Replace(
                html,
                @"<hr\s*/?>",
                "<p></p>",
                RegexOptions.IgnoreCase);

            return html;
        }

        /// <summary>
        /// A &lt;dt&gt; followed by its &lt;dd&gt; becomes one paragraph with the term in bold:
        /// &lt;dt&gt;T&lt;/dt&gt;&lt;dd&gt;D&lt;/dd&gt; gives
        /// &lt;p&gt;&lt;strong&gt;T&lt;/strong&gt; D&lt;/p&gt;. Unpaired items only lose their tags
        /// and keep their text.
        /// </summary>
        private static string _normalizeDefinitionLists(string html)
        {
            // Convert <dt>Term</dt><dd>Description</dd> into per-pair paragraphs
            html = Regex.Replace(
                html,
                @"<dt>(.*?)</dt>\s*<dd>(.*?)</dd>",
                "<p><strong>$1</strong> $2</p>",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Remove any remaining dl/dt/dd tags
            html = Regex.Replace(
                html,
                @"</?(dl|dt|dd)[^>]*>",
                "",
                RegexOptions.IgnoreCase);

            return html;
        }

        /// <summary>
        /// Each &lt;li&gt; in a &lt;ul&gt; becomes "&lt;p&gt;• text&lt;/p&gt;". Text between items
        /// is dropped, and the lazy match ends each list at the first &lt;/ul&gt;.
        /// </summary>
        private static string _normalizeInorderedLists(string html)
        {
            html = Regex.Replace(
                html,
                @"<ul[^>]*>(.*?)</ul>",
                match =>
                {
                    var items = Regex.Matches(
                        match.Groups[1].Value,
                        @"<li[^>]*>(.*?)</li>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    var sb = new StringBuilder();
                    foreach (Match item in items)
                    {
                        sb.Append($"<p>• {item.Groups[1].Value}</p>");
                    }

                    return sb.ToString();
                },
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            return html;
        }

        /// <summary>
        /// Items are numbered from 1 in each list, ignoring any start attribute:
        /// &lt;ol&gt;&lt;li&gt;a&lt;/li&gt;&lt;li&gt;b&lt;/li&gt;&lt;/ol&gt; gives &lt;p&gt;1.
        /// a&lt;/p&gt;&lt;p&gt;2. b&lt;/p&gt;.
        /// </summary>
        private static string _normalizeOrderedLists(string html)
        {
            // Replace <ol>...</ol> with numbered paragraphs "1. blah"
            html = Regex.Replace(
                html,
                @"<ol[^>]*>(.*?)</ol>",
                match =>
                {
                    var items = Regex.Matches(
                        match.Groups[1].Value,
                        @"<li[^>]*>(.*?)</li>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    var sb = new StringBuilder();
                    int i = 1;
                    foreach (Match item in items)
                    {
                        sb.Append($"<p>{i}. {item.Groups[1].Value}</p>");
                        i++;
                    }

                    return sb.ToString();
                },
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            return html;
        }

        /// <summary>
        /// Null or whitespace input yields an empty string. Otherwise, HTML-looking input is used
        /// as is, and anything else is encoded and split into paragraphs before normalization.
        /// </summary>
        public static string NormalizeAiOutputForWord(string aiOutput)
        {
            if (string.IsNullOrWhiteSpace(aiOutput))
            {
                return string.Empty;
            }

            string html;
            if (_looksLikeHtml(aiOutput))
            {
                html = aiOutput;
            }
            else
            {
                html = _plainTextToHtml(aiOutput);
            }

            // EditorType-specific adjustments
            html = _normalizeForSyncfusion(html);
            return html;
        }

        /// <summary>
        /// Builds a file URI from the absolute path and appends anchor unchanged, so the anchor
        /// must carry its own "#". The browser executable is started directly with that URI as its
        /// argument. Any failure, from the registry, the Uri or the launch, is stored in the
        /// result's Exception instead of thrown. IsSuccessful is set only once Process.Start
        /// returns.
        /// </summary>
        public static Result OpenHtmlSection(string fullPath, string anchor)
        {
            var result = new Result();
            try
            {
                var browserPath = _getDefaultBrowserPath();
                var uri = new Uri(fullPath).AbsoluteUri + anchor;
                var psi = new ProcessStartInfo
                {
                    FileName = browserPath,
                    Arguments = uri,
                    UseShellExecute = false
                };
                Process.Start(psi);
                result.IsSuccessful = true;
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }

            return result;
        }

        /// <summary>
        /// Opens the page at its top, with no anchor.
        /// </summary>
        public static Result OpenHtml(string fullPath)
        {
            return OpenHtmlSection(fullPath, string.Empty);
        }
    }
}
