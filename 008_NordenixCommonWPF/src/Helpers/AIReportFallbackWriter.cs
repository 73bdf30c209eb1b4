/*
 * Turns an AI workflow result into a plain-text report and saves it in the folder meant for the
 * report document. Write checks its inputs, builds a timestamped file name and hands the result to
 * Build. Build assembles the sections in a fixed order: header, key measures, impression,
 * conclusion, one block per profile summary, then the two overall recommendations. Every HTML
 * value goes through StripHtml before it is appended. Each section is optional, so a sparse result
 * still produces a short file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Nordenix.Common.WPF.Models.AIProfilingReport;

namespace Nordenix.Common.WPF.Helpers
{
    /// <summary>
    /// Fallback writer for the AI Report.
    ///
    /// When the report document generation throws, the upload credits
    /// have already been charged but the PDF isn't on disk. Without this, the
    /// user's analysis is silent — they've paid and have nothing.
    ///
    /// This writer emits a plain .txt file with the AI summaries, impression,
    /// conclusion, and both protocol recommendations so they can save the data.
    /// Best-effort: any failure here is swallowed.
    /// </summary>
    public static class AIReportFallbackWriter
    {
        /// <summary>
        /// Returns the full path of the written file, or null when nothing was written, whether
        /// because of bad input or any exception while creating the folder or writing the file.
        /// </summary>
        public static string Write(string reportFolder, string reportBaseName, AIHttpProtocolWorkflowResult result)
        {
            if (string.IsNullOrWhiteSpace(reportFolder) || result == null) return null;

            try
            {
                // A blank base name still yields a usable file name instead of one that starts
                // with an underscore.
                if (string.IsNullOrWhiteSpace(reportBaseName)) reportBaseName = "AIReport";
                Directory.CreateDirectory(reportFolder);
                // The invariant culture keeps the timestamp digits and separators stable on any
                // locale. The timestamp has one-second resolution, so two writes with the same
                // base name in the same second target the same file, and the later one replaces
                // the earlier.
                var fileName = reportBaseName + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture) + "_Fallback.txt";
                var fallbackPath = Path.Combine(reportFolder, fileName);
                File.WriteAllText(fallbackPath, Build(result), Encoding.UTF8);
                return fallbackPath;
            }
            catch
            {
                // Keep the failure path bulletproof — never let the fallback itself crash the UI flow.
                return null;
            }
        }

        private static string Build(AIHttpProtocolWorkflowResult r)
        {
            var sb = new StringBuilder();
            Header(sb, "NORDENIX AI REPORT — FALLBACK COPY");
            sb.AppendLine($"Generated: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            sb.AppendLine("The report document could not be created on this machine, but the AI analysis below completed successfully.");
            sb.AppendLine("Credits for this analysis have already been charged.");
            sb.AppendLine();

            // Values show up to three decimals with no trailing zeros, so 10.12345 prints as
            // 10.123 and 10 prints as 10.
            if (r.CloudResult != null)
            {
                Header(sb, "KEY MEASURES");
                sb.AppendLine($"PAF (Hz):         {r.CloudResult.PAF:0.###}");
                sb.AppendLine($"Alpha (EC/EO):    {r.CloudResult.Alpha2:0.###}");
                sb.AppendLine($"Alpha Asymmetry:  {r.CloudResult.AlphaAsymmetry:0.###} dB");
                sb.AppendLine();
            }

            if (!string.IsNullOrWhiteSpace(r.Impression))
            {
                Header(sb, "CLINICAL IMPRESSION");
                sb.AppendLine(StripHtml(r.Impression));
                sb.AppendLine();
            }

            if (!string.IsNullOrWhiteSpace(r.Conclusion))
            {
                Header(sb, "CONCLUSION");
                sb.AppendLine(StripHtml(r.Conclusion));
                sb.AppendLine();
            }

            if (r.NFAISummaries != null && r.NFAISummaries.Count > 0)
            {
                foreach (var summary in r.NFAISummaries)
                {
                    // The profile header is written even when the summary text and both
                    // recommendations are empty, so every summary leaves a visible section.
                    Header(sb, $"PROFILE — {summary.NFProfileAssistantType}");
                    if (!string.IsNullOrWhiteSpace(summary.SummaryText))
                        sb.AppendLine(StripHtml(summary.SummaryText));
                    AppendRecommendation(sb, "Neurofeedback recommendation", summary.NFBRecommendation?.RecommendationHtml);
                    AppendProtocolFile(sb, summary.NFBRecommendation?.RecommendedProtocolFileName);
                    AppendRecommendation(sb, "Stimulation recommendation", summary.StimRecommendation?.RecommendationFormatted);
                    sb.AppendLine();
                }
            }

            AppendOverall(sb, "OVERALL PROTOCOL RECOMMENDATION", r.OverallProtocolRecommendations);
            AppendOverall(sb, "OVERALL SINGLE-MEASURE PROTOCOL RECOMMENDATION", r.OverallSingleMeasureProtocolRecommendations);

            return sb.ToString();
        }

        private static void AppendOverall(StringBuilder sb, string title, Common.Cloud.ProtocolRecommendationsResult rec)
        {
            // When rec itself is null, both conditional reads yield null and the method returns
            // here, so the plain rec accesses below only run with a non-null rec.
            if (rec?.NFBRecommendation == null && rec?.StimRecommendation == null) return;
            Header(sb, title);
            AppendRecommendation(sb, "Neurofeedback recommendation", rec.NFBRecommendation?.RecommendationHtml);
            AppendProtocolFile(sb, rec.NFBRecommendation?.RecommendedProtocolFileName);
            AppendRecommendation(sb, "Stimulation recommendation", rec.StimRecommendation?.RecommendationFormatted);
            sb.AppendLine();
        }

        private static void AppendRecommendation(StringBuilder sb, string label, string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return;
            // The blank line separates the label from whatever came before it in the same section.
            sb.AppendLine();
            sb.AppendLine($"{label}:");
            sb.AppendLine(StripHtml(value));
        }

        private static void AppendProtocolFile(StringBuilder sb, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
                sb.AppendLine($"Saved protocol file: {fileName}");
        }

        private static void Header(StringBuilder sb, string title)
        {
            sb.AppendLine(new string('=', 70));
            sb.AppendLine(title);
            sb.AppendLine(new string('=', 70));
        }

        private static string StripHtml(string html)
        {
            if (string.IsNullOrWhiteSpace(html)) return string.Empty;
            // Convert breaks/list items to newlines before stripping tags so paragraphs survive.
            var text = Regex.Replace(html, "<(br|BR)\\s*/?>", "\n");
            // Only closing tags of block elements become newlines, so "<p>A</p><p>B</p>" becomes A
            // and B on separate lines, with a trailing newline that the final Trim removes.
            text = Regex.Replace(text, "</(p|P|div|DIV|li|LI|h[1-6])>", "\n");
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            text = text.Replace("&nbsp;", " ").Replace("&amp;", "&").Replace("&lt;", "<").Replace("&gt;", ">");
            // Runs of three or more newlines shrink to a single blank line, so stacked closing
            // tags cannot leave large gaps.
            text = Regex.Replace(text, "\n{3,}", "\n\n");
            return text.Trim();
        }
    }
}
