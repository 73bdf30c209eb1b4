/*
 * Builds the AI-report parts of a Syncfusion DocIO Word document. These are generated chart images
 * with optional explanation text, a fixed disclaimer, an EEG plot page listing detected
 * high-frequency intervals, an ERP reaction-time overview, and a PLV/PAC table with stimulation
 * placement text. Most methods write into a section passed in by the caller. The EEG plot instead
 * gets a new landscape section added to the shared _wordDocument, so content appears in the order
 * the methods are called. SfFormattingHelper supplies heading and body paragraphs, and tables are
 * filled cell by cell through _addTextToTable. Pictures are read from Base64 strings or from files
 * through streams that a using scope disposes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NordeNix.Common.ML2Wrapper;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Inverse;
using Zalbezo.Common.Inverse.SourceModel;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.Common.Inverse.SourceModel.LCMV5003Model;
using Zalbezo.Common.Inverse.Targeting;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.CoreUtils;
using Nordenix.Report;
using Syncfusion.DocIO.DLS;

namespace Nordenix.PowerReportSfNet5
{
    public partial class PowerReportSf : NordenixPowerReportBase
    {        
        /// <summary>
        /// Appends each chart in list order. A chart is a blank spacer paragraph, then an optional
        /// explanation paragraph above the picture, the centred picture, and an optional caption
        /// below it. When both flags are true, the same explanation text appears twice. A null list
        /// or section returns without writing anything. Null entries, entries with no image text
        /// and entries that decode to zero bytes are skipped one by one.
        /// </summary>
        private void _addAICharts(List<AIChartImageDto> reportSettingsAICharts, IWSection currentSection, bool addFootnoteExplanation, bool addTextExplanation) 
        {
            if(reportSettingsAICharts == null) 
            {
                return;
            }
            if (currentSection == null) 
            {
                return;
            }
            foreach (AIChartImageDto aiChart in reportSettingsAICharts) 
            {
                if (aiChart == null) 
                { 
                    continue;
                }
                if (string.IsNullOrEmpty(aiChart.Base64Image)) 
                {
                    continue;
                }
                // Malformed Base64 throws FormatException out of this method, and the charts
                // already written stay in the section.
                var imageBytes = Convert.FromBase64String(aiChart.Base64Image);
                if (imageBytes.Length == 0) 
                {
                    continue;
                }
                // using var disposes the stream at the end of each loop iteration, after
                // AppendPicture has read it.
                using var memoryStream = new MemoryStream(imageBytes);
                // This blank paragraph before each chart keeps consecutive charts apart.
                currentSection.AddParagraph();

                // explanation
                if (addTextExplanation && !string.IsNullOrWhiteSpace(aiChart.Explanation))
                {
                    _addImageExplanation(currentSection, aiChart.Explanation);
                }

                // Image
                IWParagraph paraImage = currentSection.AddParagraph();
                paraImage.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                var imageWPicture = paraImage.AppendPicture(memoryStream);
                // Uniform factor that fits the picture inside a 421 by 246 box while keeping its
                // aspect ratio. For an 842 by 200 image the two ratios are 0.5 and 1.23, so 0.5 is
                // used and the result is 421 by 100. The factor can exceed 1, so small images are
                // enlarged.
                float scale = Math.Min(421f / imageWPicture.Width, 246f / imageWPicture.Height);
                imageWPicture.Width *= scale;
                imageWPicture.Height *= scale;
                // Inline wrapping keeps the picture in the paragraph's text flow, so the centred
                // alignment set above applies to it.
                imageWPicture.TextWrappingStyle = TextWrappingStyle.Inline;
                
                if (addFootnoteExplanation && !string.IsNullOrWhiteSpace(aiChart.Explanation))
                {
                    _addImageCaption(currentSection, aiChart.Explanation);
                }
            }
        }

        private static void _addImageExplanation(IWSection currentSection, string text)
        {
            // Plain body paragraph with default formatting. Surrounding whitespace is trimmed, and
            // the caller has already rejected whitespace-only text.
            currentSection.AddParagraph().AppendText(text.Trim());
        }
        
        /// <summary>
        /// Writes a centred 9 pt italic grey caption paragraph, not a Word footnote.
        /// </summary>
        private static void _addImageCaption(IWSection currentSection, string text)
        {
            IWParagraph explanationParagraph = currentSection.AddParagraph();
            explanationParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            
            var textRange = explanationParagraph.AppendText(text.Trim());
            // The font settings apply only to this text run, not to the paragraph, so later
            // paragraphs keep their own formatting.
            textRange.CharacterFormat.FontName = "Calibri";
            textRange.CharacterFormat.FontSize = 9;
            textRange.CharacterFormat.Italic = true;
            textRange.CharacterFormat.TextColor = Syncfusion.Drawing.Color.FromArgb(85, 85, 85);
        }

        /// <summary>
        /// Writes a heading at the given level followed by fixed disclaimer paragraphs that use no
        /// report data. Where part of a sentence must be bold, the paragraph is built from three
        /// runs appended in order: a plain prefix, a bold run and a plain suffix. Together they
        /// read as one sentence.
        /// </summary>
        private static void _addDisclaimer(IWSection currentSection, int headingLevel)
        {
            SfFormattingHelper.AddHeadingParagraph(currentSection, headingLevel).AppendText("Disclaimer");

            const string sentence1 =
                "This report and its associated findings were generated by a cascade of automatic analysis algorithms, machine learning models and automated artificial intelligence systems using population data and data derived from this recorded session. " +
                "The information is provided solely for informational purposes and suggests data driven protocol options only; it does not constitute medical advice, diagnosis, or treatment.";
            SfFormattingHelper.AddTextParagraph(currentSection).AppendText(sentence1);

            const string sentence2 = 
"The QEEG analysis and Z-Score functionality of the NordeNix Analysis Suite is FDA-cleared under a 510(k) clearance as a clinical decision-support tool";       
            var p2 = SfFormattingHelper.AddTextParagraph(currentSection);
            // Only this first run is bold. The rest of the sentence, starting with its full stop,
            // is appended as a separate plain run.
            var textRange2 = p2.AppendText(sentence2);
            textRange2.CharacterFormat.Bold = true;
            p2.AppendText(". It is intended to assist qualified healthcare professionals in reviewing and interpreting neurophysiological data and does not independently diagnose, treat, or determine clinical outcomes.");

            const string infoSentence = 
"The software components in NF Suite ";
            const string boldSentence = 
"that use EEGLAB are for research purposes only";
            const string infoSentence2 = 
" and not all of them are evaluated by the FDA. The following modules in the Nordenix Suite use EEGLAB: AI Report, Pre/Post Comparison, Group Study, Launch EEGLAB Shortcut, Independent Component Analysis in NF- EEG, NF-ERP and NF-Neurofeedback. These modules use Component Analysis and Inverse Source Modeling using LCMV as well as machine Learning to profile the EEG recordings. These functionalities are not cleared for clinical use and must not be used in the diagnosis of disease or other conditions, or in the cure, mitigation, treatment, or prevention of disease.";
            var currentParagraph = SfFormattingHelper.AddTextParagraph(currentSection);
            currentParagraph.AppendText(infoSentence);
            var bold = currentParagraph.AppendText(boldSentence);
            bold.CharacterFormat.Bold = true;
            currentParagraph.AppendText(infoSentence2);
            
            const string line1 = "The NordeNix Genesis device is ";
            const string boldLine1 = 
"FDA-cleared solely for the treatment of Insomnia";
            const string line12 = 
". Any use of the Genesis device outside of this cleared indication is designated as Research Use Only (RUO) and has not been evaluated or approved by the FDA for diagnostic or therapeutic purposes.";

            currentParagraph = SfFormattingHelper.AddTextParagraph(currentSection);
            currentParagraph.AppendText(line1);
            var bold1 = currentParagraph.AppendText(boldLine1);
            bold1.CharacterFormat.Bold = true;
            currentParagraph.AppendText(line12);

            const string line2 = "The NordeNix Octavia device is ";
            const string boldLine2 = 
"not FDA-cleared and is considered a photo biomodulation wellness device";
            const string line22 = 
". Its use is limited to wellness, research, evaluation, and investigational purposes and is not intended to diagnose, treat, cure, or prevent any disease or condition.";

            var p1 = SfFormattingHelper.AddTextParagraph(currentSection);
            p1.AppendText(line2);
            var boldText1 = p1.AppendText(boldLine2);
            boldText1.CharacterFormat.Bold = true;
            p1.AppendText(line22);

            const string sentence3 =
"NordeNix Inc. makes no representations or warranties, express or implied, regarding the accuracy, completeness, or clinical appropriateness of the information contained herein. All findings and recommendations must be independently reviewed, clinically validated, and approved by a licensed healthcare professional prior to any clinical use or implementation.";
            SfFormattingHelper.AddTextParagraph(currentSection).AppendText(sentence3);

            const string sentence4 =
"All clinical decisions, treatment selections, and patient outcomes remain the sole responsibility of the treating clinician. NordeNix, Inc. expressly disclaims any liability for adverse outcomes, improper use, or reliance on this information without appropriate professional judgment and oversight.";
            IWParagraph para = SfFormattingHelper.AddTextParagraph(currentSection);
            para.AppendText(sentence4);
            // The page break is appended to the last paragraph, so whatever the caller writes next
            // starts on a new page.
            para.AppendBreak(BreakType.PageBreak);
        }
        /// <summary>
        /// Adds a section that starts on a new landscape page and holds a heading, the plot image
        /// and a text block listing detected intervals. A null, empty or missing path returns
        /// before any section is created, so no blank page is left behind.
        /// </summary>
        private void _addEEGPlotImage(string eegPlotImagePath, string heading, RecordingDynamics recordingDynamics, int headingLevel)
        {
            if (string.IsNullOrEmpty(eegPlotImagePath) || !File.Exists(eegPlotImagePath))
            {
                return;
            }
            IWSection section = _wordDocument.AddSection();
            section.BreakCode = SectionBreakCode.NewPage;
            section.PageSetup.Orientation = PageOrientation.Landscape;
            SfFormattingHelper.AddHeadingParagraph(section, headingLevel).AppendText(heading);
            using FileStream fileStream = new(Path.Combine(new string[] { eegPlotImagePath }), FileMode.Open);
            // The file stream opened above stays open until the method ends. It covers the
            // _addFullPagePictureWithInformation call that receives it.
            var insight = new System.Text.StringBuilder();
            insight.AppendLine("Detections:");
            insight.AppendLine($"Possible HFO (High Frequency Oscillations 80-120 Hz):");
            // HFOIntervals is a two-dimensional array with one row per interval: column 0 is the
            // start and column 1 the end. Length counts all elements, so a null or empty array
            // falls to the None detected branch. For example, rows {12, 15} and {40, 42} add the
            // lines [12-15] and [40-42], formatted with the current culture.
            if (recordingDynamics != null && recordingDynamics.HFOIntervals != null && recordingDynamics.HFOIntervals.Length > 0)
            {
                for (int i = 0; i < recordingDynamics.HFOIntervals.GetLength(0); i++)
                {
                    insight.AppendLine($"[{recordingDynamics.HFOIntervals[i, 0]}-{recordingDynamics.HFOIntervals[i, 1]}]");
                }
            }
            else
            {
                insight.AppendLine($"None detected.");
            }
            // The insight text is fully built before this call, so the plot and its detection list
            // land together in the new section.
            _addFullPagePictureWithInformation(section, fileStream, insight.ToString(), 60);
        }

        /// <summary>
        /// Writes a task summary paragraph, a trial-count table, a reaction-time table and the
        /// reaction-time image into the given section. If either the metadata or the statistics is
        /// null, the method returns before anything is written.
        /// </summary>
        private void _addERPOverview(IWSection section, ERPTaskMetaDataResult erpTaskMetaDataResult, ERPReactionTimeStats erpReactionTimeStats, string reactionTimesImgPath, int percentileReference, int headingLevel)
        {
            if (erpTaskMetaDataResult == null)
            {
                return;
            }
            if (erpReactionTimeStats == null)
            {
                return;
            }
            var currentParagraph = SfFormattingHelper.AddTextParagraph(section);
            currentParagraph.AppendText("Task Scheme: ");
            currentParagraph.AppendText(erpTaskMetaDataResult.TaskScheme).CharacterFormat.Bold = true;
            currentParagraph.AppendBreak(BreakType.LineBreak);
            currentParagraph.AppendText("ERP recording has: ");
            // IncludedTaskTypes are joined with a comma and no space, so types A and B render as
            // A,B.
            currentParagraph.AppendText(string.Join(',', erpTaskMetaDataResult.IncludedTaskTypes)).CharacterFormat.Bold = true;
            currentParagraph.AppendText(" task(s). ");
            // A null TaskType prints as an empty bold run, so the sentence has no task name.
            currentParagraph.AppendText(erpTaskMetaDataResult.TaskType ?? string.Empty).CharacterFormat.Bold = true;
            currentParagraph.AppendText(" task was used in the AI analysis.");
            currentParagraph.AppendBreak(BreakType.LineBreak);
            SfFormattingHelper.AddHeadingParagraph(section, headingLevel).AppendText("Test Taking");
            // The statistics are wrapped in a one-element list, so the shared test-taking table
            // shows a single value column with an empty header.
            _addERPTestTakingPart(section, [erpReactionTimeStats]);
            SfFormattingHelper.AddHeadingParagraph(section, headingLevel).AppendText("Reaction Time");
            var table = section.AddTable();
            // Five rows by three columns: label, this recording's value and the reference range.
            // Row 0 is the header.
            table.ResetCells(5, 3);
            //row 0 not colored
            _addTextToTable(table, 0, 0, string.Empty, string.Empty, Syncfusion.Drawing.Color.Black);
            _addTextToTable(table, 0, 1, string.Empty, string.Empty, Syncfusion.Drawing.Color.Black);
            _addTextToTable(table, 0, 2, "Reference Range, Age = " + erpReactionTimeStats.Age + ", 80th Percentile", string.Empty, Syncfusion.Drawing.Color.Black);
            //row 1
            int medianMs = (int)Math.Round(erpReactionTimeStats.MedianAbsolute * 1000.0);
            // Absolute values are multiplied by 1000 and rounded to whole milliseconds, so 0.4126
            // becomes 412.6 and then 413 ms. Only Item2 of the reference range is shown, prefixed
            // with <.
            int medianBoundMs = (int)Math.Round(erpReactionTimeStats.MedianReferenceRange.Item2 * 1000.0);
            _addTextToTable(table, 1, 0, "Median (millisecond)", string.Empty, Syncfusion.Drawing.Color.Black);
            _addTextToTable(table, 1, 1, medianMs + " ms", string.Empty, Syncfusion.Drawing.Color.Black);
            _addTextToTable(table, 1, 2, "< " + medianBoundMs.ToString() + " ms", string.Empty, Syncfusion.Drawing.Color.Black);
            //row 2
            _addTextToTable(table, 2, 0, "Median (Percentile)", string.Empty, Syncfusion.Drawing.Color.Black);
            // The median percentile is formatted with invariant culture, so a fractional value
            // prints with a dot whatever the machine culture.
            _addTextToTable(table, 2, 1, erpReactionTimeStats.MedianPercentile.ToString(CultureInfo.InvariantCulture), string.Empty, Syncfusion.Drawing.Color.Black);
            // Percentile rows show percentileReference as a lower bound, so 20 renders as > 20.
            _addTextToTable(table, 2, 2, "> " + percentileReference, string.Empty, Syncfusion.Drawing.Color.Black);
            //row 3
            int varMs = (int)Math.Round(erpReactionTimeStats.VarianceAbsolute * 1000.0);
            // Variance follows the same seconds-to-rounded-milliseconds step as the median: 0.0554
            // becomes 55 ms.
            int varianceBoundMs = (int)Math.Round(erpReactionTimeStats.VariancenReferenceRange.Item2 * 1000.0);
            _addTextToTable(table, 3, 0, "Variance (millisecond)", string.Empty, Syncfusion.Drawing.Color.Black);
            _addTextToTable(table, 3, 1, varMs + " ms", string.Empty, Syncfusion.Drawing.Color.Black);
            _addTextToTable(table, 3, 2, "< " + varianceBoundMs.ToString() + " ms", string.Empty, Syncfusion.Drawing.Color.Black);
            _addTextToTable(table, 4, 0, "Variance  (Percentile)", string.Empty, Syncfusion.Drawing.Color.Black);
            _addTextToTable(table, 4, 1, erpReactionTimeStats.VariancePercentile.ToString(), string.Empty, Syncfusion.Drawing.Color.Black);
            _addTextToTable(table, 4, 2, "> " + percentileReference, string.Empty, Syncfusion.Drawing.Color.Black);
            //image
            currentParagraph = SfFormattingHelper.AddTextParagraph(section);
            currentParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            // The image file is opened read-only. The stream stays open until the method returns,
            // and a missing file throws before the picture is added.
            using var imageFileStream = new FileStream(reactionTimesImgPath, FileMode.Open, FileAccess.Read);
            var image = currentParagraph.AppendPicture(imageFileStream);
            image.HorizontalAlignment = Syncfusion.DocIO.ShapeHorizontalAlignment.Center;
            image.TextWrappingStyle = TextWrappingStyle.Inline;
            // Width and height are set independently, so the picture takes this 330 by 220 shape
            // whatever its own proportions.
            image.Height = 220;
            image.Width = 330;
            // BreakCode is a property of this section, so setting it last still applies to the
            // whole section.
            section.BreakCode = SectionBreakCode.NewPage;
        }

        /// <summary>
        /// Builds a seven-row table with a label column, one value column per statistics entry and
        /// a final reference column, so n entries give n + 2 columns. Labels and reference text are
        /// written once, and the loop fills the value columns in list order. An empty list gives a
        /// two-column table with labels and references only.
        /// </summary>
        private void _addERPTestTakingPart(IWSection section, List<ERPReactionTimeStats> erpReactionTimeStatsList) 
        {
            int n = erpReactionTimeStatsList.Count;
            int nColumns = n + 2;
            var table = section.AddTable();
            table.ResetCells(7, nColumns); // 7 rows: 0-6
            // The reference column always comes after all value columns. Its rows 4 to 6 carry
            // fixed thresholds: at least 95% correct, at most 10% omission and at most 3%
            // commission.
            int referenceColumn = nColumns - 1;
            //row 0
            _addTextToTable(table, 0, 0, string.Empty, string.Empty, Syncfusion.Drawing.Color.Black);
            //row 1
            _addTextToTable(table, 1, 0, "Number of Trials", string.Empty, Syncfusion.Drawing.Color.Black);
            //row 2
            _addTextToTable(table, 2, 0, "Go", string.Empty, Syncfusion.Drawing.Color.Black);
            //row 3
            _addTextToTable(table, 3, 0, "No-Go", string.Empty, Syncfusion.Drawing.Color.Black);
            //row 4
            _addTextToTable(table, 4, 0, "Correct", string.Empty, Syncfusion.Drawing.Color.Black);
            //row 5
            _addTextToTable(table, 5, 0, "Missed/Late (Omission)", string.Empty, Syncfusion.Drawing.Color.Black);
            //row 6
            _addTextToTable(table, 6, 0, "Wrong (Commission)", string.Empty, Syncfusion.Drawing.Color.Black);
            //other cells
            for (int i = 0; i < n; i++)
            {
                var item = erpReactionTimeStatsList[i];
                // nTotal, the Go plus No-Go trial count, is the base for the Correct percentage.
                // For example, 141 correct out of 120 Go and 30 No-Go prints 141 (94.0%). Omission
                // and commission percentages come from the statistics as they are, not recomputed
                // here, and F1 uses the current culture's decimal separator.
                int nTotal = item.NGo + item.NNoGo;
                int col = i + 1;
                // Column headers appear only when several entries are compared. With n = 1 the
                // header cell is empty; with n = 2 the headers are Assessment - 1 and Assessment -
                // 2.
                string assessmentIndexer = n > 1 ? "Assessment - " + col : string.Empty;
                //row 0
                _addTextToTable(table, 0, col, assessmentIndexer, string.Empty, Syncfusion.Drawing.Color.Black);
                //row 1
                _addTextToTable(table, 1, col, nTotal.ToString(), string.Empty, Syncfusion.Drawing.Color.Black);
                //row 2
                _addTextToTable(table, 2, col, item.NGo.ToString(), string.Empty, Syncfusion.Drawing.Color.Black);
                //row 3
                _addTextToTable(table, 3, col, item.NNoGo.ToString(), string.Empty, Syncfusion.Drawing.Color.Black);
                //row 4
                _addTextToTable(table, 4, col, item.NCorrect + " (" + (100.0 * item.NCorrect / nTotal).ToString("F1") + "%)", string.Empty, Syncfusion.Drawing.Color.Black);
                //row 5
                _addTextToTable(table, 5, col, item.NMissed + " (" + item.OmissionErrorRate.ToString("F1") + "%)", string.Empty, Syncfusion.Drawing.Color.Black);
                //row 6
                _addTextToTable(table, 6, col, item.NWrong + " (" + item.CommissionErrorRate.ToString("F1") + "%)", string.Empty, Syncfusion.Drawing.Color.Black);
            }
            //last column
            //row 0
            _addTextToTable(table, 0, referenceColumn, "Reference Range", string.Empty, Syncfusion.Drawing.Color.Black);
            //row 1
            _addTextToTable(table, 1, referenceColumn, string.Empty, string.Empty, Syncfusion.Drawing.Color.Black);
            //row 2
            _addTextToTable(table, 2, referenceColumn, string.Empty, string.Empty, Syncfusion.Drawing.Color.Black);
            //row 3
            _addTextToTable(table, 3, referenceColumn, string.Empty, string.Empty, Syncfusion.Drawing.Color.Black);
            //row 4
            _addTextToTable(table, 4, referenceColumn, ">= " + 95 + "%", string.Empty, Syncfusion.Drawing.Color.Black);
            //row 5
            _addTextToTable(table, 5, referenceColumn, "<= " + 10 + "%", string.Empty, Syncfusion.Drawing.Color.Black);
            //row 6
            _addTextToTable(table, 6, referenceColumn, "<= " + 3 + "%", string.Empty, Syncfusion.Drawing.Color.Black);
        }

        /// <summary>
        /// Builds the PLV/PAC part as an eight-row, two-column table in firstSection and returns
        /// how many footnoted references it added. Rows other than 4 and 5 merge both cells into
        /// one full-width cell, so all their content goes into column 0. Rows 4 and 5 keep two
        /// side-by-side cells for the frontal and temporal region. Each image path in
        /// AIERPImageResult is opened with FileMode.Open, so a missing file throws before the table
        /// is complete.
        /// </summary>
        private int _addERPGroup(AISingleReportSettings reportSettings, CloudProfilerResult cloudProfilerResult, IWSection firstSection, int headingLevel)
        {
            // Incremented once, for the single footnote below, so a call that completes returns 1.
            int nRecommendationsAdded = 0;
            // An undefined scheme value yields a null name.
            string erpTaskSchemeName = Enum.GetName(typeof(ERPTaskScheme), cloudProfilerResult.ErpPacPlvResult.TaskScheme);
            SfFormattingHelper.AddHeadingParagraph(firstSection, headingLevel).AppendText("PLV/PAC");
            var table = firstSection.AddTable();
            // tableNRows sizes the table and bounds the merge loop. Adding a row means raising it
            // and revisiting the row 4 and 5 exception.
            int tableNRows = 8;
            table.ResetCells(tableNRows, 2);
            for (int i = 0; i < tableNRows; i++)
            {
                // In merged rows the first cell takes the full 500 width and the continuation cell
                // zero. The two unmerged rows are split into two cells 255 wide each.
                if (i != 4 && i != 5)
                {
                    table[i, 0].Width = 500;
                    table[i, 0].CellFormat.HorizontalMerge = CellMerge.Start;
                    table[i, 1].Width = 0;
                    table[i, 1].CellFormat.HorizontalMerge = CellMerge.Continue;
                }
                else
                {
                    //these two rows have no cell merge
                    table[i, 0].Width = 255;
                    table[i, 1].Width = 255;
                }
            }
            //row 0
            IWParagraph paragraph = table[0, 0].AddParagraph();
            paragraph.AppendText("Theta Phase Locking Between Frontal and Temporal Regions").CharacterFormat.Bold = true;
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            //row 1
            paragraph = table[1, 0].AddParagraph();
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            using (var imageFileStream = new FileStream(reportSettings.AIERPImageResult.PLVPercentileFilePath, FileMode.Open)) { 
                var image = paragraph.AppendPicture(imageFileStream);
                image.TextWrappingStyle = TextWrappingStyle.Inline;
                //resize image to fit the cell
                float currentCellWidth = table[1, 0].Width;
                // The picture is resized to the cell's content width, which is the width minus
                // left and right padding, and its height follows the original aspect ratio. In a
                // 500-wide cell with padding of 5 on each side, an 800 by 400 image becomes 490 by
                // 245.
                float currentCellPadding = table[1, 0].CellFormat.Paddings.Left + table[1, 0].CellFormat.Paddings.Right;
                float newImageWidth = currentCellWidth - currentCellPadding;
                // The ratio must be read before Width changes; setting Width first would lose the
                // original proportion.
                float imageAspectRatio = image.Height / image.Width;
                image.Width = newImageWidth;
                image.Height = newImageWidth * imageAspectRatio;
            }
            //row 2
            BaseAtlas atlas = new LCMV5003Calculator().Atlases[0];
            // Region names come from the first atlas of a new LCMV5003Calculator, indexed by the
            // frontal and temporal ROI numbers of the profiler result. The electrode pairs come
            // from the report settings.
            TargetingPair pairMaximaFrontal = reportSettings.MaxPowerPairFrontal;
            TargetingPair pairMaximaTemporal = reportSettings.MaxPowerPairTemporal;
            string frontalBiggestSource = atlas.Areas[cloudProfilerResult.ErpPacPlvResult.FrontalROI].AreaName;
            // For electrodes A and B the text reads "A (anode) - B (cathode) " with a trailing
            // space, which separates it from the next run.
            string frontalBiggestTargetingPair = pairMaximaFrontal.Electrode1
                + " (anode) - "
                + pairMaximaFrontal.Electrode2 + " (cathode) ";
            string temporalBiggestSource = atlas.Areas[cloudProfilerResult.ErpPacPlvResult.TemporalROI].AreaName;
            string temporalBiggestTargetingPair = pairMaximaTemporal.Electrode1
                + " (anode) - "
                + pairMaximaTemporal.Electrode2 + " (cathode) ";
            //paragraph
            paragraph = table[2, 0].AddParagraph();
            // Each bullet is a separate paragraph in the merged row-2 cell, with the default
            // bullet style applied.
            paragraph.ListFormat.ApplyDefBulletStyle();
            paragraph.AppendText("PLV (Phase-Locking Value) represents the phase-locking in theta during long-range cortical interactions between regions");
            // The footnote is inserted right after the first fragment, so its reference mark sits
            // before the text appended next.
            var footnote = paragraph.AppendFootnote(Syncfusion.DocIO.FootnoteType.Footnote);
            footnote.TextBody.AddParagraph().AppendText("2019, Reinhart et.al, Working memory revived in older adults by synchronizing rhythmic brain circuits, Nature Neuroscience.");
            nRecommendationsAdded++;
            paragraph.AppendText(", during a short-term memory test like oddball, cued Go/No-Go or Simple Go/No-Go ERP test");
            //paragraph
            paragraph = table[2, 0].AddParagraph();
            paragraph.ListFormat.ApplyDefBulletStyle();
            paragraph.AppendText("Everyone has a specific theta frequency in which the maximum phase-locking occurs during inter-region communication.");
            //paragraph
            paragraph = table[2, 0].AddParagraph();
            paragraph.ListFormat.ApplyDefBulletStyle();
            paragraph.AppendText("The above graph shows the PLV results of this ");
            paragraph.AppendText(erpTaskSchemeName).CharacterFormat.Bold = true;
            paragraph.AppendText(" ERP test. The Frontal and Temporal region pairs on the Y-Axis are expected to have significant phase-locking during this test.");
            //paragraph
            paragraph = table[2, 0].AddParagraph();
            paragraph.ListFormat.ApplyDefBulletStyle();
            paragraph.AppendText("The values are presented as percentiles. A percentile of less than 50 represents a lower PLV compared to the population, and likewise, a percentile of more than 50 represents a higher PLV compared to the population.");
            //paragraph
            paragraph = table[2, 0].AddParagraph();
            paragraph.ListFormat.ApplyDefBulletStyle();
            paragraph.AppendText("In this recording, the lowest phase-locking (compared to the population), occurs between ");
            paragraph.AppendText(frontalBiggestSource + " and " + temporalBiggestSource + ".").CharacterFormat.Bold = true;
            //paragraph
            paragraph = table[2, 0].AddParagraph();
            paragraph.ListFormat.ApplyDefBulletStyle();
            paragraph.AppendText("This individual’s tuned task theta frequency is ");
            paragraph.AppendText(cloudProfilerResult.ErpPacPlvResult.TunedTheta + " Hz. ").CharacterFormat.Bold = true;
            paragraph.AppendText("The maximum PLV across regions occurs at this frequency. ");
            // Left alignment is set on this last bullet only; the other bullets keep the cell's
            // default alignment.
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            //row 3
            //paragraph
            paragraph = table[3, 0].AddParagraph();
            //paragraph
            paragraph = table[3, 0].AddParagraph();
            // The empty paragraph added just before this one puts a blank line above the row-3
            // title.
            paragraph.AppendText("Phase Amplitude Coupling within Region").CharacterFormat.Bold = true;
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            //row 4
            paragraph = table[4, 0].AddParagraph();
            // Row 4 puts the frontal region name over column 0 and the temporal one over column 1,
            // matching the two images in row 5.
            paragraph.AppendText(frontalBiggestSource).CharacterFormat.Bold = true;
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            paragraph = table[4, 1].AddParagraph();
            paragraph.AppendText(temporalBiggestSource).CharacterFormat.Bold = true;
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            //row 5
            paragraph = table[5, 0].AddParagraph();
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            using (var imageFileStream = new FileStream(reportSettings.AIERPImageResult.PLVFrontalFilePath, FileMode.Open))
            {
                var image = paragraph.AppendPicture(imageFileStream);
                image.TextWrappingStyle = TextWrappingStyle.Inline;
                // HeightScale and WidthScale are percentages of the picture's original size. Here
                // 15 and 10 shrink it to 15% of its height and 10% of its width, which changes its
                // proportions.
                image.HeightScale = 15f;
                image.WidthScale = 10f;
            }
            paragraph = table[5, 1].AddParagraph();
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            using (var imageFileStream = new FileStream(reportSettings.AIERPImageResult.PLVTemporalFilePath, FileMode.Open))
            {
                var image = paragraph.AppendPicture(imageFileStream);
                image.TextWrappingStyle = TextWrappingStyle.Inline;
                image.HeightScale = 15f;
                image.WidthScale = 10f;
            }
            //row 6
            paragraph = table[6, 0].AddParagraph();
            // Row 6 holds three plain paragraphs of reading guidance with no data values inserted.
            paragraph.AppendText("The figures above show details of the  Event Related Spectral Potential, " +
                "Event Related Potential Image Across Trials and Phase-Amplitude Coupling between Theta and Gamma " +
                "for these two regions (the weakest theta phase locking pair).");
            //paragraph
            paragraph = table[6, 0].AddParagraph();
            paragraph.AppendText("Look at the ERP Image across trials and see if it shows consistent responses (organized vertical strips). ");
            //paragraph
            paragraph = table[6, 0].AddParagraph();
            paragraph.AppendText("In the Phase Amplitude Coupling (PAC) graph, review the coupling between various theta and Gamma frequencies. If the overall picture shows coupling less than ~0.5; this represents low coupling. ");
            //row 7
            paragraph = table[7, 0].AddParagraph();
            //3d brain model images
            using (var imageFileStream = new FileStream(reportSettings.AIERPImageResult.StimulationBrainModelUpImagePath, FileMode.Open))
            {
                // The three brain-model views go into one centred paragraph as consecutive inline
                // pictures, so they sit side by side when they fit the cell width. The first uses
                // a 14% width scale, the other two 10%.
                var image = paragraph.AppendPicture(imageFileStream);
                image.TextWrappingStyle = TextWrappingStyle.Inline;
                image.HeightScale = 15f;
                image.WidthScale = 14f;
            }
            using (var imageFileStream = new FileStream(reportSettings.AIERPImageResult.StimulationBrainModelSideImagePath, FileMode.Open))
            {
                var image = paragraph.AppendPicture(imageFileStream);
                image.TextWrappingStyle = TextWrappingStyle.Inline;
                image.HeightScale = 15f;
                image.WidthScale = 10f;
            }
            using (var imageFileStream = new FileStream(reportSettings.AIERPImageResult.StimulationBrainModelBackImagePath, FileMode.Open))
            {
                var image = paragraph.AppendPicture(imageFileStream);
                image.TextWrappingStyle = TextWrappingStyle.Inline;
                image.HeightScale = 15f;
                image.WidthScale = 10f;
            }
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            //paragraph
            paragraph = table[7, 0].AddParagraph();
            paragraph.ListFormat.ApplyDefBulletStyle();
            // The recommendation interleaves plain runs with bold runs for the targeting pairs,
            // region names and tuned theta value. It reuses the same strings shown earlier in the
            // table.
            paragraph.AppendText($"To increase the Theta Phase locking between {frontalBiggestSource} and {temporalBiggestSource}, " +
                $"place a splitter in the anode and cathode to create four electrodes per unit, " +
                $"and place them at ");
            paragraph.AppendText(frontalBiggestTargetingPair).CharacterFormat.Bold = true;
            paragraph.AppendText(" (for maximum stimulation at ");
            paragraph.AppendText(frontalBiggestSource).CharacterFormat.Bold = true;
            paragraph.AppendText(") And ");
            paragraph.AppendText(temporalBiggestTargetingPair).CharacterFormat.Bold = true;
            paragraph.AppendText(" (for maximum stimulation at ");
            paragraph.AppendText(temporalBiggestSource).CharacterFormat.Bold = true;
            paragraph.AppendText(")  and run a tACs which includes ");
            // TunedTheta is turned into text with the current culture's number format, the same as
            // in the bullet above.
            paragraph.AppendText(cloudProfilerResult.ErpPacPlvResult.TunedTheta + " Hz ").CharacterFormat.Bold = true;
            paragraph.AppendText("theta and corresponding Gamma (review the PAC figures above). " +
                "To stimulate other pairs of regions, use the Stimulation Targeting Tool. ");

            // A new paragraph carrying a page break follows the table, so later content starts on
            // a new page.
            firstSection.AddParagraph().AppendBreak(BreakType.PageBreak);
            return nRecommendationsAdded;
        }
    }
}
