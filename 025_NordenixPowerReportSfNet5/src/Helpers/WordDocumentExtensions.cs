using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.Scenarios.Helpers;
using Newtonsoft.Json;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using System.Text.RegularExpressions;

namespace Nordenix.PowerReportSfNet5.Helpers;

public static class WordDocumentExtensions
{
    public static async Task InsertMarkdownIntoDocument(this WordDocument mainDocument, string markdownContent)
    {
        if (string.IsNullOrWhiteSpace(markdownContent)) return;

        try
        {
            // Pre-normalise the AI-generated markdown before parsing.
            markdownContent = MarkdownHelper.NormalizeAiMarkdownOutput(markdownContent);

            var markdownDoc = await TryParseMarkdownDocumentAsync(markdownContent);
            if (markdownDoc == null)
            {
                AppendPlainText(mainDocument, markdownContent);
                return;
            }

            using (markdownDoc)
            {
                if (markdownDoc.Sections.Count == 0)
                {
                    // Parser returned no usable sections.  Fall back to a
                    // plain-text paragraph rather than silently dropping
                    // the content.
                    AppendPlainText(mainDocument, markdownContent);
                    return;
                }
                // Markdown has no separate normalised form, so the same text fills both diagnostic
                // fields.
                await TryInsertEntitiesAsync(mainDocument, markdownDoc,
                    originalHtml: markdownContent, safeHtml: markdownContent);
            }
        }
        catch (Exception ex)
        {
            // Last-resort fallback: never lose source content just because
            // of a markdown parser bug.
            AppendPlainText(mainDocument, markdownContent);
            // The plain-text fallback runs before logging, so the content is kept even if logging
            // throws.
            await NordenixLogHelper.LogForDiagnosticsAsync(ex, nameof(InsertMarkdownIntoDocument));
        }
    }


    private static async Task<WordDocument?> TryParseMarkdownDocumentAsync(string markdown)
    {
        try
        {
            using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(markdown));
            return new WordDocument(stream, FormatType.Markdown);
        }
        catch (Exception ex)
        {
            // Logged under the public method's name so parse failures group with the caller.
            await NordenixLogHelper.LogForDiagnosticsAsync(ex, nameof(InsertMarkdownIntoDocument));
            return null;
        }
    }

    public static async Task InsertHtmlIntoDocument(this WordDocument mainDocument, string htmlContent)
    {
        if (string.IsNullOrWhiteSpace(htmlContent)) return;

        // Split into top-level chunks and parse each independently.
        // If one chunk fails, only that chunk falls back to plain text.
        var chunks = SplitIntoTopLevelChunks(htmlContent);
        foreach (var chunk in chunks)
        {
            // Chunks are already trimmed and filtered by the splitter. This check only matters for
            // the whole-input fallback list.
            if (string.IsNullOrWhiteSpace(chunk)) continue;
            await InsertChunkAsync(mainDocument, chunk);
        }
    }

    /// <summary>
    /// Splits HTML into top-level block elements.
    /// E.g. "&lt;p&gt;Title&lt;/p&gt;\n&lt;ul&gt;&lt;li&gt;item&lt;/li&gt;&lt;/ul&gt;" →
    /// ["&lt;p&gt;Title&lt;/p&gt;", "&lt;ul&gt;&lt;li&gt;item&lt;/li&gt;&lt;/ul&gt;"]
    /// </summary>
    private static List<string> SplitIntoTopLevelChunks(string html)
    {
        // Splits before each opening block tag at nesting depth zero and keeps the tag in the
        // following chunk, so "<p>a</p><p>b</p>" gives two chunks. Text before the first block tag
        // becomes its own chunk. Closing tags are tracked, so a nested block such as a p inside a
        // table cell stays inside its outer chunk.
        var chunks = SplitAtTopLevelBlockTags(html)
            .Select(c => c.Trim())
            .Where(c => !string.IsNullOrWhiteSpace(c))
            .ToList();

        // If no block-level tags were found, treat the whole thing as a single chunk
        if (chunks.Count == 0)
            return new List<string> { html };

        return chunks;
    }

    private static IEnumerable<string> SplitAtTopLevelBlockTags(string html)
    {
        var depth = 0;
        var start = 0;
        foreach (Match m in Regex.Matches(html,
                     @"<(/?)(p|h[1-6]|ul|ol|dl|blockquote|hr|table|article|div|section)(?:\s[^>]*)?>",
                     RegexOptions.IgnoreCase))
        {
            if (m.Groups[1].Length > 0)
            {
                if (depth > 0) depth--;
                continue;
            }
            if (depth == 0 && m.Index > start)
            {
                yield return html.Substring(start, m.Index - start);
                start = m.Index;
            }
            if (!m.Groups[2].Value.Equals("hr", StringComparison.OrdinalIgnoreCase)) depth++;
        }
        yield return html.Substring(start);
    }

    /// <summary>
    /// Inserts a single top-level HTML block into the document.
    /// If parsing fails, the block falls back to plain text.
    /// </summary>
    private static async Task InsertChunkAsync(WordDocument mainDocument, string chunk)
    {
        try
        {
            // Clean up common malformed markup before parsing
            var safeChunk = HtmlHelper.NormalizeAiOutputForWord(chunk);

            // The original chunk is passed alongside the normalised one only so both can be
            // written to the diagnostic file. Only the normalised chunk is parsed.
            var htmlDoc = await TryParseHtmlDocumentAsync(chunk, safeChunk);
            if (htmlDoc == null)
            {
                // The fallback uses the original chunk, not the normalised one.
                AppendPlainText(mainDocument, chunk);
                return;
            }

            using (htmlDoc)
            {
                if (htmlDoc.Sections.Count == 0)
                {
                    AppendPlainText(mainDocument, chunk);
                    return;
                }
                await TryInsertEntitiesAsync(mainDocument, htmlDoc, chunk, safeChunk);
            }
        }
        catch (Exception ex)
        {
            AppendPlainText(mainDocument, chunk);
            await NordenixLogHelper.LogForDiagnosticsAsync(ex, nameof(InsertChunkAsync));
        }
    }

    private static async Task<WordDocument?> TryParseHtmlDocumentAsync(string originalHtml, string safeHtml)
    {
        try
        {
            using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(safeHtml));
            return new WordDocument(stream, FormatType.Html);
        }
        catch (Exception ex)
        {
            var diagnosticPath = await WriteDiagnosticFileAsync(originalHtml, safeHtml);
            await NordenixLogHelper.LogForDiagnosticsAsync(ex, nameof(InsertHtmlIntoDocument), true, [diagnosticPath]);
            return null;
        }
    }

    private static async Task<string> WriteDiagnosticFileAsync(string originalHtml, string safeHtml)
    {
        var diagnosticPayload = new { originalHtml, safeHtml };
        var json = JsonConvert.SerializeObject(diagnosticPayload);

        var diagnosticPath = Path.Combine(Path.GetTempPath(),
            $"InsertHtmlIntoDocument_{DateTime.UtcNow:yyyyMMdd_HHmmss}.json");

        await File.WriteAllTextAsync(diagnosticPath, json);
        return diagnosticPath;
    }

    private static void AppendPlainText(WordDocument document, string text)
    {
        try
        {
            // Strip HTML tags so we get just the readable text, decode entities, and collapse whitespace
            var plainText = Regex.Replace(text, @"<[^>]+>", " ");
            plainText = System.Net.WebUtility.HtmlDecode(plainText);
            plainText = Regex.Replace(plainText, @"\s+", " ").Trim();
            // Nothing is appended when the text is only markup or whitespace.
            if (string.IsNullOrWhiteSpace(plainText)) return;

            // Goes into LastSection, which throws when the document has no sections. That
            // exception is swallowed below, unlike TryInsertEntitiesAsync, which creates a
            // section.
            var paragraph = document.LastSection.Body.AddParagraph();
            paragraph.AppendText(plainText);
        }
        catch
        {
            // Last resort: if even plain text insertion fails, silently skip
        }
    }

    private static async Task TryInsertEntitiesAsync(WordDocument mainDocument, WordDocument htmlDoc,
                                                     string originalHtml, string safeHtml)
    {
        var htmlSection = htmlDoc.Sections[0];
        // Content goes into the last section. A section is created only when the document has
        // none.
        var targetSection = mainDocument.Sections.Count > 0
            ? mainDocument.LastSection
            : mainDocument.AddSection();

        // Remember the target's entity count so a failed insertion can be rolled back
        // without leaving orphaned entities in the target document
        var entitiesToAdd = htmlSection.Body.ChildEntities.Cast<Entity>().ToList();
        // The rollback point. With 3 existing entities and a failure on the fourth clone, the
        // count goes 3 → 6 and rollback trims it back to 3.
        var originalCount = targetSection.Body.ChildEntities.Count;

        try
        {
            foreach (var entity in entitiesToAdd)
            {
                // Clones each entity because the source document is disposed once this method
                // returns. Entities outside the first section of the parsed document are never
                // copied.
                targetSection.Body.ChildEntities.Add(entity.Clone());
            }
        }
        catch (Exception ex)
        {
            // Roll back any partially-cloned entities
            RollbackEntities(targetSection, originalCount);
            // Fall back to plain text
            AppendPlainText(mainDocument, originalHtml);
            var diagnosticPath = await WriteDiagnosticFileAsync(originalHtml, safeHtml);
            await NordenixLogHelper.LogForDiagnosticsAsync(ex,
                $"{nameof(InsertHtmlIntoDocument)} - entity insertion failed", true, [diagnosticPath]);
        }
    }

    private static void RollbackEntities(IWSection targetSection, int originalCount)
    {
        try
        {
            // Removes from the end until the count is back to the value recorded before insertion,
            // so entities that were already in the section stay. A later failure is swallowed,
            // which can leave some cloned entities in place.
            while (targetSection.Body.ChildEntities.Count > originalCount)
            {
                targetSection.Body.ChildEntities.RemoveAt(targetSection.Body.ChildEntities.Count - 1);
            }
        }
        catch
        {
            // If rollback fails, we've done our best
        }
    }
}
