/*
 * Produces a styled EEG report by talking to a remote file-and-messages API over one shared
 * HttpClient and editing Word documents with Syncfusion DocIO. A typical run converts the source
 * DOCX to PDF with patient-identifying table rows removed, uploads the PDF, asks the model for
 * chart requests, generates each chart in a separate code-execution call, downloads the PNGs into
 * a folder, and finally inserts them under a chosen heading of a restyled DOCX copy. The methods
 * do not call each other across these stages, so the caller sequences them and carries file ids
 * and chart filenames between them. The chart filenames written by DownloadAndSaveChartsAsync are
 * the ones AssembleFinalDocx looks up in chartsFolder.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using ColorF = Syncfusion.Drawing.Color;

namespace MelmeRia;

public class EegReportPipeline
{
    private readonly string _apiKey;
    /// <summary>
    /// Shared by every request; the auth and version headers set in the constructor ride on all
    /// uploads, messages, downloads and deletes.
    /// </summary>
    private readonly HttpClient _http;
    // EEG_REPORT_API_URL points the pipeline at another service (a stand-in on this machine).
    private readonly string BaseUrl = Environment.GetEnvironmentVariable("EEG_REPORT_API_URL") ?? "https://api.anthropic.com/v1";

    /// <summary>
    /// Headers are added once to DefaultRequestHeaders, so a second pipeline instance gets its own
    /// client rather than mutating this one.
    /// </summary>
    public EegReportPipeline(string apiKey)
    {
        _apiKey = apiKey;
        // The 30-minute timeout applies to every call, including model and code-execution
        // requests; the cancellation tokens passed to the async methods can end them sooner.
        _http = new HttpClient { Timeout = TimeSpan.FromMinutes(30) };
        _http.DefaultRequestHeaders.Add("x-api-key", _apiKey);
        _http.DefaultRequestHeaders.Add("anthropic-version", "2023-06-01");
        // The beta header opts in to the file and code-execution features that the upload,
        // download and chart-generation methods rely on.
        _http.DefaultRequestHeaders.Add("anthropic-beta", "files-api-2025-04-14,code-execution-2025-05-22");
    }


    /// <summary>
    /// The source DOCX is opened read-only and edited only in memory, so the row removal affects
    /// the PDF and never the file on disk.
    /// </summary>
    public void ConvertDocxToPdf(string docxPath, string pdfPath)
    {
        using var fs = new FileStream(docxPath, FileMode.Open, FileAccess.Read);
        using WordDocument wordDocument = new WordDocument(fs, FormatType.Docx);

        // Strip sensitive Patient Information rows before converting
        _removePatientInformationSection(wordDocument);

        using DocIORenderer renderer = new DocIORenderer();
        // Rendering happens after the patient rows are stripped; reversing these steps would put
        // the identifying rows into the PDF.
        using var pdf = renderer.ConvertToPDF(wordDocument);

        using var output = new FileStream(pdfPath, FileMode.Create, FileAccess.Write);
        // FileMode.Create overwrites any existing PDF at pdfPath.
        pdf.Save(output);

        Console.WriteLine($"✓ Converted to PDF: {pdfPath}");
    }
    
    /// <summary>
    /// Scans each section's top-level body items; after a "Patient Information" heading it cleans
    /// the first table that follows and stops, or stops early at the next heading-styled paragraph
    /// if no table comes first.
    /// </summary>
    private void _removePatientInformationSection(WordDocument wordDocument)
    {
        foreach (WSection section in wordDocument.Sections)
        {
            WTextBody body = section.Body;
            // Reset per section, so each section can have its own patient block handled
            // independently.
            bool  removing      = false;

            foreach (TextBodyItem child in body.ChildEntities)
            {
                // Detect the "Patient Information" heading paragraph
                if (child is WParagraph paragraph &&
                    _isPatientInformationHeader(paragraph))
                {
                    removing = true;
                    continue;                 // skip the heading itself
                }

                // The table check runs before the next-heading check, so a table directly after
                // the patient heading is cleaned even if later headings exist.
                if (removing)
                {
                    // Remove the sensitive table rows but keep the table itself
                    if (child is WTable table)
                    {
                        _removeSensitiveRowsFromTable(table);
                        // Only the first table after the heading is cleaned; later tables in the
                        // same section are left untouched.
                        break;
                    }
                }
                
                // Detect the next section heading to stop searching
                if (removing && child is WParagraph headingPara && _isNewSectionHeader(headingPara))
                {
                    // A heading reached before any table ends the search for this section without
                    // changing anything.
                    break;
                }
            }
        }
    }

    // Removes Patient Name / Patient ID / Date of Birth rows from the table
    // while leaving the table itself in place.
    private void _removeSensitiveRowsFromTable(WTable table)
    {
        // Matching is whole-string and case-insensitive after trimming, so a label like "Patient
        // Name:" with a colon would not match and its row stays.
        string[] sensitiveLabels = { "patient name", "patient id", "date of birth" };

        // Rows are collected first and removed afterwards, because removing from table.Rows while
        // enumerating it would disturb the iteration.
        var rowsToRemove = new List<WTableRow>();

        foreach (WTableRow row in table.Rows)
        {
            // First cell holds the field label in the original document
            WTableCell? firstCell = row.Cells.Count > 0 ? row.Cells[0] : null;
            // Rows with no cells are skipped rather than treated as a match.
            if (firstCell == null) continue;

            // Flatten all paragraph text inside the cell
            string cellText = string.Concat(firstCell.ChildEntities
                .OfType<WParagraph>()
                .SelectMany(p => p.ChildEntities.OfType<WTextRange>())
                .Select(tr => tr.Text))
                .Trim();

            // Example: a first cell with runs "Patient " and "ID" concatenates to "Patient ID",
            // which equals "patient id" ignoring case, so the row is removed.
            if (sensitiveLabels.Any(label =>
                    cellText.Equals(label, StringComparison.OrdinalIgnoreCase)))
            {
                rowsToRemove.Add(row);
            }
        }

        foreach (WTableRow row in rowsToRemove)
            table.Rows.Remove(row);
    }

    /// <summary>
    /// A paragraph counts as the patient heading if its style name contains "PatientInformation" or
    /// its trimmed text equals either spelling, in any case.
    /// </summary>
    private bool _isPatientInformationHeader(WParagraph paragraph)
    {
        if (paragraph.StyleName?.Contains(
                "PatientInformation",
                StringComparison.OrdinalIgnoreCase) == true)
            return true;

        string text = paragraph.Text.Trim();
        return text.Equals("Patient Information",
                   StringComparison.OrdinalIgnoreCase)
            || text.Equals("PatientInformation",
                   StringComparison.OrdinalIgnoreCase);
    }
    /// <summary>
    /// Any style starting with "Heading" matches, including Word's "heading 1" form, because the
    /// comparison ignores case.
    /// </summary>
    private bool _isNewSectionHeader(WParagraph paragraph)
    {
        return (paragraph.StyleName ?? string.Empty)
                .StartsWith("Heading", StringComparison.OrdinalIgnoreCase);
    }
    

    // ── 2. FILE UPLOAD ────────────────────────────────────────────────────────

    public async Task<string> UploadFileAsync(string filePath, string mimeType)
    {
        using var form = new MultipartFormDataContent();
        // The whole file is read into memory before upload, so large files cost their full size in
        // RAM.
        var fileContent = new ByteArrayContent(await File.ReadAllBytesAsync(filePath));
        fileContent.Headers.ContentType =
            new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
        form.Add(fileContent, "file", Path.GetFileName(filePath));

        // Every endpoint is built by appending a path to BaseUrl, so BaseUrl must not end with a
        // slash (".../v1" + "/files" works; ".../v1/" yields "//files").
        var response = await _http.PostAsync($"{BaseUrl}/files", form);
        response.EnsureSuccessStatusCode();

        var json   = await response.Content.ReadAsStringAsync();
        // The returned id is what ReformatReportAsync, DownloadFileAsync and DeleteFileAsync take
        // as a file reference.
        var fileId = JsonDocument.Parse(json).RootElement.GetProperty("id").GetString()!;

        Console.WriteLine($"✓ Uploaded {Path.GetFileName(filePath)}: {fileId}");
        return fileId;
    }

    
    // ── 4. PASS 1 — TEXT REFORMATTING ────────────────────────────────────────

    public async Task<ClinicalOutput> ReformatReportAsync(
        string pdfFileId,
        string featuresJSONContent,
        CancellationToken cancellationToken)
    {
        // The prompt asks only for chart requests; each request's filename and explanation later
        // drive DownloadAndSaveChartsAsync and AssembleFinalDocx.
        var prompt = @"You are a senior clinical neurophysiologist. You have been given:
1. An EEG analysis report (PDF) covering Eyes Closed, Eyes Open, and ERP tasks, 
   plus HRV analysis, with both text and embedded figures.
2. A CSV file containing percentile values for each EEG and HRV feature.

Your tasks:
CHART REQUESTS: Identify 4-6 charts that would best visualize 
   the CSV percentile data (e.g. radar chart of band powers, 
   bar chart of HRV features vs. normative percentiles, etc.)
   
Rules:
- Do NOT suggest bubble charts or scatter plots
- Stick to bar charts, radar/spider charts, gauge charts, and line charts
- Each chart should be focused and simple enough to generate quickly

Return ONLY a JSON object with this exact structure (no markdown fences):
{
  ""chart_requests"": [
    {
      ""filename"": ""band_powers_radar.png"", 
      ""description"": ""Radar chart showing EEG band power percentiles across all bands. Use the columns: Delta, Theta, Alpha, Beta, Gamma from the CSV."",
      ""section"": ""Eyes Closed Analysis"",
      ""explanation"": ""This chart compares the patient's brainwave activity to normative reference values. Higher or lower percentile values may indicate differences in cortical activation patterns. It provides a quick visual overview of overall EEG balance.""
    },
    ...
  ]
}";

        // The user message carries three blocks in order: the uploaded PDF referenced by file id,
        // the feature JSON as text, then the instructions.
        var requestBody = new
        {
            model      = "claude-sonnet-4-6",
            max_tokens = 64000,
            messages   = new[]
            {
                new
                {
                    role    = "user",
                    content = new object[]
                    {
                        new { type = "document", source = new { type = "file", file_id = pdfFileId }, title = "EEG Analysis Report" },
                        new { type = "text", text = $"EEG/HRV Feature Percentiles (JSON):\n\n{featuresJSONContent}" },
                        new { type = "text", text = prompt }
                    }
                }
            }
        };
        
        var httpRequest = new HttpRequestMessage(HttpMethod.Post, $"{BaseUrl}/messages")
        {
            Content = new StringContent(
                        JsonSerializer.Serialize(requestBody),
                        Encoding.UTF8,
                        "application/json")
        };

        // The cancellation token covers only sending and receiving headers; reading the body below
        // is not cancellable.
        var response = await _http.SendAsync(httpRequest, cancellationToken);
        var content  = await response.Content.ReadAsStringAsync();

        // On failure the response body is folded into the exception message so the API's error
        // detail is kept.
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException(
                $"Anthropic API error {(int)response.StatusCode}: {content}");

        var root     = JsonDocument.Parse(content).RootElement;
        // Only the first content block's text is used. With Multiline, ^ and $ match at every
        // line, so "```json\n{...}\n```" becomes "{...}" even when fences sit on their own lines.
        var cleaned  = Regex.Replace(
            root.GetProperty("content")[0].GetProperty("text").GetString()!,
            @"^```json\s*|^```\s*|\s*```$", "",
            RegexOptions.Multiline).Trim();

        Console.WriteLine("✓ Pass 1 complete — text reformatted");
        // Deserialization maps the cleaned JSON onto ClinicalOutput; malformed JSON throws here
        // rather than returning null.
        return JsonSerializer.Deserialize<ClinicalOutput>(cleaned)!;
    }

    // ── 5. PASS 2 — CHART GENERATION ─────────────────────────────────────────

    public async Task<Dictionary<string, string>> GenerateChartsAsync(
        string featuresJSONContent,
        List<ChartRequest> chartRequests,
        CancellationToken cancellationToken)
    {
        // Maps each request's Filename to the file id of the image the code-execution run
        // produced; requests without an image are simply absent.
        var fileIdMap = new Dictionary<string, string>();

        foreach (ChartRequest chartRequest in chartRequests)
        {
            try
            {
                JsonDocument resultDoc = await _generateSingleChartAsync(featuresJSONContent, chartRequest, cancellationToken);
                // An unexpected response shape throws inside _extractGeneratedFile and is caught
                // below, dropping only that chart.
                string fileId = _extractGeneratedFile(resultDoc.RootElement);

                // An empty id means the run produced no file output, so the chart is skipped.
                if (string.IsNullOrWhiteSpace(fileId))
                    continue;

                // Dictionary.Add throws on a repeated Filename; the catch then skips it, so the
                // first chart with a given name wins.
                fileIdMap.Add(chartRequest.Filename, fileId);
            }
            catch (Exception)
            {
                // Skip failed chart and continue with others
                continue;
            }
        }

        return fileIdMap;
    }

    /// <summary>
    /// Sends one chart request per call with the code-execution tool enabled and returns the raw
    /// parsed response for the caller to search.
    /// </summary>
    private async Task<JsonDocument> _generateSingleChartAsync(
        string featuresJSONContent,
        ChartRequest chartRequest,
        CancellationToken cancellationToken)
    {
        // In this interpolated verbatim string {{ and }} become literal braces and "" becomes a
        // quote, so the model sees display({"image/png": buf.read()}, raw=True).
        var prompt = $@"You have a JSON file with EEG and HRV feature percentiles.
Generate exactly one chart.

Chart: {chartRequest.Description}

Style:
- Clean, professional medical/clinical style
- White background with subtle gridlines
- Blues/teals for EEG, greens for HRV
- Clear titles, axis labels, legend where appropriate
- Horizontal reference line at 50th percentile where relevant
- Use blue color in low percentiles, red color for high percentiles in the charts and plots

Output instructions (follow exactly):
- Call plt.tight_layout() before saving
- Save the chart using this exact pattern:
  
  import io
  buf = io.BytesIO()
  plt.savefig(buf, dpi=150, format='png', bbox_inches='tight', facecolor='white')
  buf.seek(0)
  display({{""image/png"": buf.read()}}, raw=True)
  plt.close()
  
- Do NOT use plt.savefig with a filename
- Do NOT use plt.show()";

        // Unlike pass 1, no PDF is attached; the chart is built from the feature JSON and the
        // description alone.
        var requestBody = new
        {
            model      = "claude-sonnet-4-6",
            max_tokens = 64000,
            tools      = new[] { new { type = "code_execution_20250522", name = "code_execution" } },
            messages   = new[]
            {
                new
                {
                    role    = "user",
                    content = new object[]
                    {
                        new { type = "text", text = $"EEG/HRV Feature Percentiles (JSON):\n\n{featuresJSONContent}" },
                        new { type = "text", text = prompt }
                    }
                }
            }
        };

        var httpRequest = new HttpRequestMessage(HttpMethod.Post, $"{BaseUrl}/messages")
        {
            Content = new StringContent(
                JsonSerializer.Serialize(requestBody),
                Encoding.UTF8,
                "application/json")
        };

        var response = await _http.SendAsync(httpRequest, cancellationToken);
        // A non-success status throws here, which GenerateChartsAsync catches and treats as a
        // skipped chart.
        response.EnsureSuccessStatusCode();

        var responseContent = await response.Content.ReadAsStringAsync();
        return JsonDocument.Parse(responseContent);
    }

    /// <summary>
    /// Returns the first file_id found in a code_execution_output item nested in a
    /// code_execution_tool_result block, searching blocks in response order.
    /// </summary>
    private static string _extractGeneratedFile(JsonElement root)
    {
        foreach (var block in root.GetProperty("content").EnumerateArray())
        {
            if (block.TryGetProperty("type", out var type) &&
                type.GetString() == "code_execution_tool_result" &&
                block.TryGetProperty("content", out var toolContent) &&
                toolContent.TryGetProperty("content", out var nested))
            {
                // The path is content[] → block.content.content[] → item.file_id; blocks lacking
                // any level are passed over.
                foreach (var item in nested.EnumerateArray())
                {
                    if (item.TryGetProperty("type", out var itemType) &&
                        itemType.GetString() == "code_execution_output" &&
                        item.TryGetProperty("file_id", out var fileIdProp))
                    {
                        return fileIdProp.GetString()!;
                    }
                }
            }
        }
        // Empty string signals "no image" to GenerateChartsAsync instead of throwing.
        return string.Empty;
    }



    // ── 7. DOWNLOAD CHARTS & SAVE ─────────────────────────────────────────────

    public async Task<byte[]> DownloadFileAsync(string fileId, CancellationToken cancellationToken)
    {
        // Fetches the raw bytes of a stored file; any non-success status throws
        // HttpRequestException.
        var response = await _http.GetAsync($"{BaseUrl}/files/{fileId}/content", cancellationToken);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsByteArrayAsync();
    }

    /// <summary>
    /// Downloads every mapped chart, writes it under outputFolder using its requested filename, and
    /// returns the bytes keyed by filename.
    /// </summary>
    public async Task<Dictionary<string, byte[]>> DownloadAndSaveChartsAsync(
        Dictionary<string, string> chartFileIds,
        CancellationToken cancellationToken,
        string outputFolder = "charts")
    {
        // Creating an existing directory is a no-op, so repeated runs reuse the folder.
        Directory.CreateDirectory(outputFolder);
        var chartImages = new Dictionary<string, byte[]>();

        foreach (var (filename, fileId) in chartFileIds)
        {
            try
            {
                var bytes = await DownloadFileAsync(fileId, cancellationToken);
                // The bytes are recorded before writing, so a failed disk write still leaves the
                // chart in the returned dictionary but not on disk.
                chartImages[filename] = bytes;
                await File.WriteAllBytesAsync(Path.Combine(outputFolder, filename), bytes, cancellationToken);
            }
            catch (Exception ex)
            {
                // Errors are logged per chart and the loop continues, so one failed download does
                // not stop the rest.
                Console.WriteLine(ex);
            }
        }

        return chartImages;
    }

    // ── 8. CLEANUP ────────────────────────────────────────────────────────────

    public async Task DeleteFileAsync(string fileId)
    {
        // The response is not inspected, so a failed delete passes silently.
        await _http.DeleteAsync($"{BaseUrl}/files/{fileId}");
    }
    
    
    /// <summary>
    /// Copies the original DOCX to outputPath, restyles it, adds header banners, inserts the chart
    /// images and captions after the heading matching contentHeader, and saves over the copy.
    /// </summary>
    public void AssembleFinalDocx(
    ClinicalOutput content,
    string contentHeader,
    string chartsFolder,
    string originalDocxPath,
    string outputPath)
    {
        // Work on a copy so we never touch the original
        File.Copy(originalDocxPath, outputPath, overwrite: true);

        // The copy is opened read-write so the same stream can be truncated and rewritten at the
        // end.
        using (var fs = new FileStream(outputPath, FileMode.Open, FileAccess.ReadWrite))
        using (var document = new WordDocument(fs, FormatType.Docx))
        {
            // Set up styles BEFORE writing content so everything picks them up
            EnsureStyles(document);
            // Margins are set before headers are added so the banner has the 72-point top margin
            // to sit in.
            FixSectionMargins(document);          // room for the header banner
            EnsureHeaderInAllSections(document);  // every portrait section gets the banner

            // ── 1. Find the target section by heading text ────────────
            var sectionHeader = FindHeadingParagraph(document, contentHeader);
            if (sectionHeader is null)
            {
                Console.WriteLine($"⚠ Section not found for chart: {contentHeader}");
                // Returning here skips the save, so outputPath holds an unmodified copy of the
                // original.
                return;
            }

            // ── 2. Insert charts (+ explanation) inline after the heading ─
            foreach (var chart in content.ChartRequests)
            {
                var imagePath = Path.Combine(chartsFolder, chart.Filename);
                if (!File.Exists(imagePath))
                {
                    Console.WriteLine($"⚠ Chart file not found: {imagePath}");
                    continue;
                }

                // Each chart is inserted directly after the heading, pushing earlier ones down, so
                // charts appear in reverse order: with requests A then B, B ends up above A.
                InsertChartAfterHeading(document, sectionHeader, imagePath,
                                        chart.Explanation);
            }

            // ── 3. Apply consistent styles to existing paragraphs ─────
            ApplyStylesToExistingContent(document);

            // ── 4. Save back to the copy ──────────────────────────────
            fs.SetLength(0);
            // SetLength(0) before saving removes the old bytes; otherwise a shorter new document
            // would leave trailing data from the original.
            fs.Position = 0;
            document.Save(fs, FormatType.Docx);
            Console.WriteLine($"✓ Final report saved: {outputPath}");
        }
    }

    // ── HELPER: locate a heading paragraph by its text ───
    private WParagraph? FindHeadingParagraph(WordDocument document, string headingText)
    {
        // Returns the first top-level heading-styled paragraph whose text contains headingText,
        // ignoring case; "Eyes Closed" would match "Eyes Closed Analysis", and an empty
        // headingText matches the first heading.
        foreach (WSection section in document.Sections)
            foreach (var child in section.Body.ChildEntities)
                if (child is WParagraph para &&
                    (para.StyleName ?? "").StartsWith("Heading", StringComparison.OrdinalIgnoreCase) &&
                    para.Text.Contains(headingText, StringComparison.OrdinalIgnoreCase))
                    return para;
        // Paragraphs inside tables, headers or footers are never searched.
        return null;
    }

    // ── HELPER: insert picture + caption right after a heading ──
    private void InsertChartAfterHeading(
    WordDocument    document,
    WParagraph      headingPara,
    string          imagePath,
    string          explanation)
    {
        // Resolve owner body and current position
        WTextBody body = headingPara.OwnerTextBody
                         ?? throw new InvalidOperationException("Cannot resolve text body");

        // Inserts spacer, picture, optional caption and spacer as consecutive siblings, starting
        // right after the heading.
        int insertIndex = body.ChildEntities.IndexOf(headingPara) + 1;

        // ── Spacer before ──
        var spacerPre = new WParagraph(document);
        // insertIndex++ keeps each new paragraph after the one just inserted.
        body.ChildEntities.Insert(insertIndex++, spacerPre);

        // ── Picture paragraph ──
        var picPara = new WParagraph(document);
        picPara.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

        // The stream stays open until the method ends, after AppendPicture has consumed it.
        using var imgStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read);
        var picture = picPara.AppendPicture(imgStream) as WPicture;
        
        // The picture is fit inside a 421 × 246 box in the same units as picture.Width and Height.
        float maxWidth = 421f;
        float maxHeight = 246f;

        float originalWidth = picture.Width;
        float originalHeight = picture.Height;

        float widthScale = maxWidth / originalWidth;
        float heightScale = maxHeight / originalHeight;
        // The smaller scale keeps the aspect ratio: 1000 × 400 gives 0.421 and 0.615, so 421 ×
        // 168.4; small images are enlarged too, as 200 × 100 becomes 421 × 210.5.
        float scale = Math.Min(widthScale, heightScale);

        picture.Width = originalWidth * scale;
        picture.Height = originalHeight * scale;
        
        // Inline wrapping makes the image flow as part of its paragraph, so the centre alignment
        // applies to it.
        picture.TextWrappingStyle = TextWrappingStyle.Inline;
        body.ChildEntities.Insert(insertIndex++, picPara);

        // ── Caption (explanation) ──
        if (!string.IsNullOrWhiteSpace(explanation))
        {
            var captionPara = new WParagraph(document);
            // "Caption" is defined by EnsureStyles, which runs earlier in AssembleFinalDocx.
            captionPara.ApplyStyle("Caption");
            captionPara.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            captionPara.AppendText(explanation.Trim());
            body.ChildEntities.Insert(insertIndex++, captionPara);
        }

        // ── Spacer after ──
        var spacerPost = new WParagraph(document);
        // No increment is needed here because this is the last insertion.
        body.ChildEntities.Insert(insertIndex, spacerPost);
    }

    // ── HELPER: style pass over every paragraph and table in the document ──
    private void ApplyStylesToExistingContent(WordDocument document)
    {
        // Only top-level body paragraphs and tables are restyled; paragraphs inside table cells
        // get only the run formatting from ApplyTableStyle.
        foreach (WSection section in document.Sections)
        {
            foreach (var child in section.Body.ChildEntities)
            {
                if (child is WParagraph para)
                    ApplyParagraphStyle(document, para);
                else if (child is WTable table)
                    ApplyTableStyle(table);
            }
        }
    }

    // ── HELPER: define / re-define named styles in the document ─────────
    private void EnsureStyles(WordDocument document)
    {
        // Returns the existing paragraph style of that name or adds a new one, so the settings
        // below overwrite existing definitions rather than duplicate them.
        WParagraphStyle GetOrAdd(string name)
        {
            if (document.Styles.FindByName(name) is WParagraphStyle found)
                return found;
            return document.AddParagraphStyle(name) as WParagraphStyle;
        }

        // ── Heading 1 ─────────────────────────────────────────────────
        var h1 = GetOrAdd("Heading1");
        h1.CharacterFormat.FontName  = "Calibri Light";
        h1.CharacterFormat.FontSize  = 16f;
        h1.CharacterFormat.Bold      = true;
        // The same navy (11, 37, 69) is reused for headings, the banner border and the first table
        // column.
        h1.CharacterFormat.TextColor = ColorF.FromArgb(11, 37, 69);
        h1.ParagraphFormat.BeforeSpacing = 18f;
        h1.ParagraphFormat.AfterSpacing  = 10f;
        h1.ParagraphFormat.OutlineLevel  = OutlineLevel.Level1;
        h1.ParagraphFormat.Borders.Bottom.BorderType = BorderStyle.Single;
        h1.ParagraphFormat.Borders.Bottom.LineWidth  = 0.75f;
        h1.ParagraphFormat.Borders.Bottom.Color      = ColorF.FromArgb(11, 37, 69);

        // ── Heading 2 ─────────────────────────────────────────────────
        var h2 = GetOrAdd("Heading2");
        h2.CharacterFormat.FontName  = "Calibri Light";
        h2.CharacterFormat.FontSize  = 13f;
        h2.CharacterFormat.Bold      = true;
        h2.CharacterFormat.TextColor = ColorF.FromArgb(19, 49, 92);
        h2.ParagraphFormat.BeforeSpacing = 14f;
        h2.ParagraphFormat.AfterSpacing  = 6f;
        h2.ParagraphFormat.OutlineLevel  = OutlineLevel.Level2;

        // ── Heading 3 — sub-section headers (e.g. "EC1 Time Domain") ─
        var h3 = GetOrAdd("Heading3");
        h3.CharacterFormat.FontName  = "Calibri Light";
        h3.CharacterFormat.FontSize  = 11f;
        h3.CharacterFormat.Bold      = true;
        h3.CharacterFormat.TextColor = ColorF.FromArgb(11, 37, 69);
        h3.ParagraphFormat.BeforeSpacing = 10f;
        h3.ParagraphFormat.AfterSpacing  = 4f;
        h3.ParagraphFormat.OutlineLevel  = OutlineLevel.Level3;

        // ── Normal ────────────────────────────────────────────────────
        var normal = GetOrAdd("Normal");
        normal.CharacterFormat.FontName  = "Calibri";
        normal.CharacterFormat.FontSize  = 11f;
        normal.ParagraphFormat.AfterSpacing = 8f;
        normal.ParagraphFormat.LineSpacing   = 13.8f;

        // ── Caption (chart explanations) ──────────────────────────────
        var caption = GetOrAdd("Caption");
        caption.CharacterFormat.FontName  = "Calibri";
        caption.CharacterFormat.FontSize  = 9f;
        caption.CharacterFormat.Italic    = true;
        caption.CharacterFormat.TextColor = ColorF.FromArgb(85, 85, 85);
        caption.ParagraphFormat.AfterSpacing      = 10f;
        caption.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

        // ── List Paragraph — used for bullet/numbered items ───────────
        var listPara = GetOrAdd("ListParagraph");
        listPara.CharacterFormat.FontName = "Calibri";
        listPara.CharacterFormat.FontSize = 11f;
        listPara.ParagraphFormat.AfterSpacing  = 4f;
        listPara.ParagraphFormat.LeftIndent    = 36f;
    }

    // ── HELPER: apply the right paragraph style based on heading level ──
    private void ApplyParagraphStyle(WordDocument document, WParagraph para)
    {
        // If the paragraph already has a recognised heading style, just
        // normalise its formatting to the canonical style definition.
        string style = para.StyleName ?? "";

        // Both the "Heading1" and the "heading 1" naming forms are mapped onto the canonical
        // styles defined in EnsureStyles; any other style is left as is.
        switch (style)
        {
            case "Heading1":
            case "heading 1":
                para.ApplyStyle("Heading1");
                break;

            case "Heading2":
            case "heading 2":
                para.ApplyStyle("Heading2");
                break;

            case "Heading3":
            case "heading 3":
                para.ApplyStyle("Heading3");
                break;

            case "Caption":
                para.ApplyStyle("Caption");
                break;

            case "List Paragraph":
            case "ListParagraph":
                para.ApplyStyle("ListParagraph");
                break;
        }
    }

    // ── HELPER: page setup, different first page, section-aware headers ──
    private void EnsureHeaderInAllSections(WordDocument document)
    {
        // Page numbering restarts at 1 in the first section, and that section's first page uses
        // its separate first-page header.
        var firstSection = document.Sections[0];
        if (firstSection is null) return;

        // The banner below is written only to HeadersFooters.Header, so the first page of the
        // first section does not show it.
        firstSection.PageSetup.DifferentFirstPage = true;
        firstSection.PageSetup.PageStartingNumber = 1;
        firstSection.PageSetup.RestartPageNumbering = true;
        
        foreach (WSection section in document.Sections)
        {
            // Landscape sections keep their existing header.
            if (section.PageSetup.Orientation == PageOrientation.Landscape) continue;

            var header = section.HeadersFooters.Header;

            // Skip if EEG header already applied
            if (header.Paragraphs
                .OfType<WParagraph>()
                .SelectMany(p => p.ChildEntities.OfType<WTextRange>())
                .Any(r => r.Text.Contains("Quantitative EEG")))
                continue;

            // The existing header is emptied completely before the banner is added, so any prior
            // header content in portrait sections is lost.
            while (header.ChildEntities.Count > 0)
                header.ChildEntities.RemoveAt(0);

            ApplyEegHeaderParagraph(header);
        }
    }
    
    /// <summary>
    /// Builds the right-aligned banner paragraph with a thin navy rule under it.
    /// </summary>
    private void ApplyEegHeaderParagraph(HeaderFooter header)
    {
        var headerParagraph = header.AddParagraph() as WParagraph;

        // ── Alignment: right ──────────────────────────────────────────
        headerParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;

        // ── Bottom border: single, 0.5 pt, dark navy ─────────
        headerParagraph.ParagraphFormat.Borders.Bottom.BorderType = BorderStyle.Single;
        headerParagraph.ParagraphFormat.Borders.Bottom.LineWidth  = 0.5f;
        headerParagraph.ParagraphFormat.Borders.Bottom.Color      = ColorF.FromArgb(11, 37, 69);

        // ── Spacing after ───────
        headerParagraph.ParagraphFormat.AfterSpacing = 20f;

        // ── Text content ───────────────────────────────────────────
        // Written in normal case; AllCaps renders it upper-case
        // without mutating the string.
        var headerText = headerParagraph.AppendText("Quantitative EEG Report") as WTextRange;

        // ── Character formatting ──────────────────────
        headerText.CharacterFormat.FontName  = "Calibri Light";
        headerText.CharacterFormat.FontSize  = 7.5f;
        headerText.CharacterFormat.Bold      = false;
        // AllCaps changes only the display, so the stored text keeps the "Quantitative EEG" casing
        // that the duplicate check in EnsureHeaderInAllSections searches for.
        headerText.CharacterFormat.AllCaps   = true;
        headerText.CharacterFormat.TextColor = ColorF.FromArgb(27, 54, 93);  // #1B365D
        headerText.CharacterFormat.CharacterSpacing = 2.5f;
    }
    
    /// <summary>
    /// Landscape sections are skipped to match EnsureHeaderInAllSections, which gives them no
    /// banner.
    /// </summary>
    private void FixSectionMargins(WordDocument document)
    {
        foreach (WSection section in document.Sections)
        {
            if (section.PageSetup.Orientation == PageOrientation.Landscape) continue;

            section.PageSetup.Margins.Top = 72f;        // 1 inch — room for header banner
            section.PageSetup.HeaderDistance = 35f;     // gap between page edge and header text
        }
    }
    
    // ── HELPER: style every cell inside a table (first cell of each row emphasised) ───────────
    private void ApplyTableStyle(WTable table)
    {
        // Every run in the first cell of each row becomes bold navy and other cells become
        // non-bold; all cells get Calibri 10.
        foreach (WTableRow row in table.Rows)
        {
            // Reset for each row, so the emphasis always lands on the first column.
            bool isFirstCell = true;

            foreach (WTableCell cell in row.Cells)
            {
                // Only text runs directly inside cell paragraphs are touched; nested tables and
                // other inline items keep their formatting.
                foreach (WParagraph para in cell.Paragraphs)
                foreach (var child in para.ChildEntities)
                    if (child is WTextRange tr)
                    {
                        tr.CharacterFormat.FontName = "Calibri";
                        tr.CharacterFormat.FontSize = 10f;
                        if (isFirstCell)
                        {
                            tr.CharacterFormat.Bold = true;
                            tr.CharacterFormat.TextColor = ColorF.FromArgb(11, 37, 69);
                        }
                        else
                        {
                            tr.CharacterFormat.Bold = false;
                        }
                    }

                isFirstCell = false;
            }
        }
    }
}
