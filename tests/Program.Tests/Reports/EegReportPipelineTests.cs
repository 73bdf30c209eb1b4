/*
 * Tests the last stages of the report pipeline: assembling charts into a Word report and
 * converting it to PDF, then a full run through the program entry point against an in-process API
 * server. WriteReport builds a small Word document, and PdfText pulls the visible strings back out
 * of a PDF for text checks. The first test drives AssembleFinalDocx and ConvertDocxToPdf directly.
 * The second calls Main with a report, a features file and an output path, then inspects both the
 * Word output and the PDF beside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using MelmeRia;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Program.Tests.Reports
{
    /// <summary>039's last steps: the charts go into the report under their heading, and the PDF leaves out the patient rows.</summary>
    public class EegReportPipelineTests : IDisposable
    {
        /// <summary>
        /// A small PNG stored as base64, written to disk as the only chart file that exists.
        /// </summary>
        internal const string PngBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAIAAADwyuo0AAAAEElEQVR4nGP4z8AARwzIHABvqgf5gNwAKAAAAABJRU5ErkJggg==";

        /// <summary>
        /// Created for each test instance and deleted, with everything under it, in Dispose.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("reports").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>A report as Word writes it: two headings, the patient table and a finding.</summary>
        internal static void WriteReport(string path)
        {
            using var doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document);
            var main = doc.AddMainDocumentPart();
            // Only a bold Heading1 style is defined here, so the size and colour checked later
            // must come from the pipeline.
            main.AddNewPart<StyleDefinitionsPart>().Styles = new W.Styles(
                new W.Style(new W.StyleName { Val = "heading 1" }, new W.StyleRunProperties(new W.Bold())) { StyleId = "Heading1", Type = W.StyleValues.Paragraph });
            W.Paragraph Heading(string text) => new W.Paragraph(new W.ParagraphProperties(new W.ParagraphStyleId { Val = "Heading1" }), new W.Run(new W.Text(text)));
            W.TableRow Row(string label, string value) => new W.TableRow(
                new W.TableCell(new W.Paragraph(new W.Run(new W.Text(label)))), new W.TableCell(new W.Paragraph(new W.Run(new W.Text(value)))));
            main.Document = new W.Document(new W.Body(
                Heading("Patient Information"),
                new W.Table(Row("Patient Name", "Jane Roe"), Row("Date of Birth", "1970-01-01"), Row("Recording", "Eyes closed 5 min")),
                Heading("Eyes Closed Analysis"),
                new W.Paragraph(new W.Run(new W.Text("Posterior alpha is within norms."))),
                new W.SectionProperties(new W.PageSize { Width = 12240, Height = 15840 })));
        }

        internal static string PdfText(string path)
        {
            var text = new StringBuilder();
            // Content streams nest sequences and operators, and only string operands carry text,
            // so the walk recurses into both and appends each string it reaches.
            void Walk(CObject o)
            {
                if (o is CSequence seq) foreach (var child in seq) Walk(child);
                else if (o is COperator op) foreach (var operand in op.Operands) Walk(operand);
                else if (o is CString s) text.Append(s.Value);
            }
            using var pdf = PdfReader.Open(path, PdfDocumentOpenMode.Import);
            foreach (var page in pdf.Pages) Walk(ContentReader.ReadContent(page));
            // Runs of whitespace collapse to single spaces, so the assertions do not depend on
            // line breaks or spacing in the content stream.
            return System.Text.RegularExpressions.Regex.Replace(text.ToString(), @"\s+", " ");
        }

        [Fact]
        public void AssembledReportHoldsTheChartUnderItsHeadingAndItsPdfLeavesOutThePatient()
        {
            var report = Path.Combine(_folder, "report.docx");
            var output = Path.Combine(_folder, "final.docx");
            var pdf = Path.Combine(_folder, "final.pdf");
            var charts = Directory.CreateDirectory(Path.Combine(_folder, "charts")).FullName;
            WriteReport(report);
            File.WriteAllBytes(Path.Combine(charts, "alpha.png"), Convert.FromBase64String(PngBase64));
            // The second request names a chart file that was never written, so its caption must
            // not appear in the output.
            var content = new ClinicalOutput(new List<ChartRequest>
            {
                new ChartRequest("alpha.png", "Alpha band percentiles", "Eyes Closed Analysis", "Alpha sits near the median."),
                new ChartRequest("missing.png", "Not generated", "Eyes Closed Analysis", "Never shown.")
            });
            var pipeline = new EegReportPipeline("key");

            pipeline.AssembleFinalDocx(content, "Eyes Closed", charts, report, output);
            pipeline.ConvertDocxToPdf(output, pdf);

            using (var doc = WordprocessingDocument.Open(output, false))
            {
                var body = doc.MainDocumentPart.Document.Body;
                var blocks = body.ChildElements.Where(e => e is W.Paragraph || e is W.Table).ToList();
                var heading = blocks.OfType<W.Paragraph>().Single(p => p.InnerText == "Eyes Closed Analysis");
                // the heading now wears the pipeline's Heading1: 16 pt, dark navy
                var styleId = heading.ParagraphProperties.ParagraphStyleId.Val.Value;
                var style = doc.MainDocumentPart.StyleDefinitionsPart.Styles.Elements<W.Style>().Single(s => s.StyleId == styleId);
                // Word stores font size in half-points, so 32 is 16 pt.
                Assert.Equal("32", style.StyleRunProperties.FontSize.Val.Value);
                Assert.Equal("0B2545", style.StyleRunProperties.Color.Val.Value);
                // spacer, picture, caption, spacer follow the heading
                var picture = (W.Paragraph)blocks[blocks.IndexOf(heading) + 2];
                var blip = picture.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Single();
                Assert.IsAssignableFrom<ImagePart>(doc.MainDocumentPart.GetPartById(blip.Embed.Value));
                Assert.Equal("Alpha sits near the median.", blocks[blocks.IndexOf(heading) + 3].InnerText);
                Assert.DoesNotContain("Never shown.", body.InnerText);
                var cells = body.Descendants<W.TableCell>().Select(c => c.InnerText).ToList();
                // All six table cells survive in the Word output; only the PDF drops patient rows.
                Assert.Equal(new[] { "Patient Name", "Jane Roe", "Date of Birth", "1970-01-01", "Recording", "Eyes closed 5 min" }, cells);
                Assert.Contains(doc.MainDocumentPart.HeaderParts, h => h.Header.InnerText == "Quantitative EEG Report");
            }

            var text = PdfText(pdf);
            Assert.Contains("Patient Information", text);
            Assert.Contains("Eyes closed 5 min", text);
            Assert.Contains("Eyes Closed Analysis", text);
            Assert.Contains("Alpha sits near the median.", text);
            // The name and birth-date rows are missing from the PDF, while the recording row
            // stays.
            Assert.DoesNotContain("Jane Roe", text);
            Assert.DoesNotContain("1970-01-01", text);
            using var read = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
            // At least one page carries an XObject resource, which is where PDF places embedded
            // images such as the chart.
            Assert.Contains(read.Pages.Cast<PdfSharp.Pdf.PdfPage>(), p => p.Resources.Elements.GetDictionary("/XObject") != null);
        }
            [Fact]
        public async System.Threading.Tasks.Task StartRunsThePipelineAgainstTheServiceAndLeavesNoUploadBehind()
        {
            using var service = new AnthropicApi.AnthropicApiServer();
            // The run is pointed at the in-process server through this environment variable.
            Environment.SetEnvironmentVariable("EEG_REPORT_API_URL", service.BaseUrl);
            var report = Path.Combine(_folder, "report.docx");
            var features = Path.Combine(_folder, "features.json");
            var output = Path.Combine(_folder, "final.docx");
            WriteReport(report);
            File.WriteAllText(features, "{\"Alpha\": {\"O1\": 55, \"O2\": 61}, \"HRV\": {\"SDNN\": 40}}");

            // Main takes the report, the features file and the output path, and a successful run
            // returns 0.
            Assert.Equal(0, await global::MelmeRia.Program.Main(new[] { report, features, output }));

            // The intermediate upload PDF beside the output is gone once the run finishes.
            Assert.False(File.Exists(Path.Combine(_folder, "final.upload.pdf")));
            using (var doc = WordprocessingDocument.Open(output, false))
            {
                var body = doc.MainDocumentPart.Document.Body;
                Assert.Equal(2, body.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Count());
                // The chart text carries the feature values from the features file.
                Assert.Contains("This chart shows the Alpha percentiles (O1 55, O2 61)", body.InnerText);
            }
            // The PDF is written next to the output, with the same name and a .pdf extension.
            var text = PdfText(Path.ChangeExtension(output, ".pdf"));
            Assert.Contains("Eyes Closed Analysis", text);
            Assert.Contains("HRV percentiles", text);
            Assert.DoesNotContain("Jane Roe", text);
        }
    }
}
