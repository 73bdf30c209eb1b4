/*
 * Defines records that map JSON keys onto chart requests, then drives a fixed sequence of pipeline
 * calls from the command line. The report is converted and uploaded, and the resulting file id
 * plus the features JSON produce chart requests. Those requests yield chart file ids, which are
 * downloaded into a "charts" folder next to the output. Every uploaded id is then deleted, and the
 * DOCX is assembled and converted.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MelmeRia;

public record EegSection(
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("content")] string Content);

public record ChartRequest(
    [property: JsonPropertyName("filename")] string Filename,
    [property: JsonPropertyName("description")] string Description,
    [property: JsonPropertyName("section")] string Section,
    [property: JsonPropertyName("explanation")] string Explanation);

/// <summary>
/// The chart_requests value can be null after deserialization, which is why Main substitutes an
/// empty list at each use.
/// </summary>
public record ClinicalOutput(
    [property: JsonPropertyName("chart_requests")] List<ChartRequest> ChartRequests);

/// <summary>
/// Runs the report pipeline: MelmeRia &lt;report.docx&gt; &lt;features.json&gt; &lt;output.docx&gt; [section heading].
/// The report goes out as a PDF without the patient rows; the charts land under the heading, and the
/// assembled report is written beside the output as .pdf too. The key comes from ANTHROPIC_API_KEY.
/// </summary>
public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        // Fewer than three arguments prints usage and exits with code 2; a fourth argument
        // replaces the default heading.
        if (args.Length < 3)
        {
            Console.WriteLine("usage: MelmeRia <report.docx> <features.json> <output.docx> [section heading]");
            return 2;
        }
        var (reportDocx, featuresPath, outputDocx) = (args[0], args[1], args[2]);
        var contentHeader = args.Length > 3 ? args[3] : "Eyes Closed Analysis";
        var pipeline = new EegReportPipeline(Environment.GetEnvironmentVariable("ANTHROPIC_API_KEY") ?? "");
        var workFolder = Path.GetDirectoryName(Path.GetFullPath(outputDocx))!;
        // For output "out/report.docx" the temporary upload is "out/report.upload.pdf", deleted
        // locally once the remote files are removed.
        var reportPdf = Path.Combine(workFolder, Path.GetFileNameWithoutExtension(outputDocx) + ".upload.pdf");
        var featuresJson = await File.ReadAllTextAsync(featuresPath);

        pipeline.ConvertDocxToPdf(reportDocx, reportPdf);
        var pdfFileId = await pipeline.UploadFileAsync(reportPdf, "application/pdf");
        var content = await pipeline.ReformatReportAsync(pdfFileId, featuresJson, CancellationToken.None);
        var chartFileIds = await pipeline.GenerateChartsAsync(featuresJson, content.ChartRequests ?? new List<ChartRequest>(), CancellationToken.None);
        var chartsFolder = Path.Combine(workFolder, "charts");
        await pipeline.DownloadAndSaveChartsAsync(chartFileIds, CancellationToken.None, chartsFolder);
        // Prepend adds the report's id in front of the chart ids, so one loop deletes all uploads
        // after the charts are saved.
        foreach (var fileId in chartFileIds.Values.Prepend(pdfFileId))
            await pipeline.DeleteFileAsync(fileId);
        File.Delete(reportPdf);

        pipeline.AssembleFinalDocx(content with { ChartRequests = content.ChartRequests ?? new List<ChartRequest>() },
            contentHeader, chartsFolder, reportDocx, outputDocx);
        // ChangeExtension turns "out/report.docx" into "out/report.pdf".
        pipeline.ConvertDocxToPdf(outputDocx, Path.ChangeExtension(outputDocx, ".pdf"));
        return 0;
    }
}
