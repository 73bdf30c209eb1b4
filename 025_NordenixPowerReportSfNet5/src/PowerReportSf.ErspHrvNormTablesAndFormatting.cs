/*
 * Builds parts of a Syncfusion DocIO Word report: an ERSP explanation that follows a landscape
 * image page, an HRV section with a feature table read from CSV and an optional heat-map page, and
 * norm-comparison tables for absolute band power and band-power ratios. The report methods take
 * the current section by ref and may replace it with a newly added section, so the caller keeps
 * writing into whichever section was added last. Both norm-result classes build on the three-row
 * grid from StartNormTable and then fill one column per band, colouring each patient value by its
 * evaluation result. SfFormattingHelper supplies the extension methods used throughout for
 * headings, bold text, font size, cell centering and page headers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordenix.Common.Cloud.Helpers;
using Nordenix.Common.Cloud.Models;
using Nordenix.Common.Scenarios;
using Nordenix.CoreUtils;
using Nordenix.PowerReportSfNet5;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Drawing;

namespace Nordenix.PowerReportSfNet5
{
    public partial class PowerReportSf : Report.NordenixPowerReportBase
    {
        /// <summary>
        /// Places the ERSP image page first, then always starts a fresh section for the explanatory
        /// text. If the image is missing, AddPageSection adds nothing, but the text still goes into
        /// a new section. The paragraph ref ends up pointing at the last interpretation paragraph,
        /// so the caller can keep appending after it.
        /// </summary>
        private void AddAP2Section(string imagePath, string heading, int headingLevel, ref IWSection currentSection, ref IWParagraph paragraph)
        {
            AddPageSection(imagePath, heading, headingLevel, ref currentSection);
            // AddPageSection already leaves currentSection on a section that follows the picture.
            // This call adds another section, and the text below goes into it.
            currentSection = _wordDocument.AddSection();
            paragraph = currentSection.AddParagraph();
            paragraph.AppendText("Event-related spectral perturbations (ERSP) measure changes in the spectral power across frequency bands as a function of time, locked to the stimulus, relative to the baseline (pre-stimulus). ERSP examines power fluctuations (increases or decreases) over the next few hundred milliseconds after the stimulus. Expect a power increase in theta/alpha (red), and a power decrease in alpha/beta (blue).");
            paragraph = currentSection.AddParagraph();
            paragraph.AppendText("Clinical / Cognitive Interpretation:");
            paragraph = currentSection.AddParagraph();
            // Each interpretation paragraph starts with a bold band label returned by AppendText.
            // The explanation after it is appended as a separate, unformatted text range in the
            // same paragraph.
            var text = paragraph.AppendText("Power increase in Theta ");
            text.Bold();
            paragraph.AppendText(
                "is often linked to working memory, attention, error processing, and cognitive control. May be absent in ADHD or schizophrenia. Look at midline frontal (Fz, FCz) and frontocentral electrodes.");
            paragraph = currentSection.AddParagraph();
            text = paragraph.AppendText("Power decrease in Alpha ");
            text.Bold();
            paragraph.AppendText(
                "indicates cortical activation (since alpha reflects idling). Significant decrease over occipital cortex occurs with visual attention. Absent suppression may suggest impaired attentional engagement (e.g., dementia). Look at Occipital (O1, O2, Oz) and parietal (Pz, P3, P4) electrodes. (Shin et al, Javitt DC et al,.)");
            paragraph = currentSection.AddParagraph();
            text = paragraph.AppendText("Power decrease in Beta ");
            text.Bold();
            paragraph.AppendText(
                "in motor tasks precedes movement (desynchronization of motor cortex).  Abnormal beta modulation is seen in Parkinson’s disease. Look at Sensorimotor areas: C3 (left motor cortex), C4 (right motor cortex), Cz (midline).");
            paragraph = currentSection.AddParagraph();
            text = paragraph.AppendText("Mild power increase in Gamma (>30 Hz) ");
            text.Bold();
            paragraph.AppendText(
                "is associated with sensory integration, binding, and higher cognition. Attenuated gamma may indicate deficits in perceptual or cognitive integration (e.g., schizophrenia, autism, ADHD). (Chen, Chun-Chuan et al. See references).");
        }

        /// <summary>
        /// Adds a landscape section with a heading and a full-page picture, then moves
        /// currentSection to a new section so that later content does not land on the picture page.
        /// If the path is null, empty or points to a missing file, it returns with currentSection
        /// unchanged.
        /// </summary>
        private void AddPageSection(string imagePath, string heading, int headingLevel,
            ref IWSection currentSection)
        {
            if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
                return;
            currentSection = _wordDocument.AddSection();
            currentSection.PageSetup.Orientation = PageOrientation.Landscape;
            var paragraph =
                SfFormattingHelper.AddHeadingParagraph(currentSection, headingLevel);
            // The heading text is appended to the heading paragraph, so it takes the heading style
            // chosen for headingLevel. For example, level 2 gives Heading2.
            paragraph.AppendText(heading);   
            using (var fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
            {
                // The picture is inserted while the stream is still open, inside the using block.
                // The third argument (150 here) is passed through to _addFullPagePicture.
                _addFullPagePicture(currentSection, fileStream, 150);
                currentSection = _wordDocument.AddSection();
            }
        }

        /// <summary>
        /// Writes a feature table for the named features found in the CSV. There is one header row
        /// plus one row per returned feature. If the helper returns no rows, nothing is added at
        /// all, not even the optional page break.
        /// </summary>
        private void AddFeatureTable(string csvPath, IWSection currentSection, IWParagraph paragraph, List<string> aperiodicTableFeatureNames, bool createNewPage)
        {
            var featuresTable = SessionFeaturesHelper.GetFeaturesTableFromCsv(csvPath, aperiodicTableFeatureNames);
            var nRow = featuresTable.Count;
            if (nRow > 0)
            {
                if (createNewPage)
                {
                    // The page break goes into a new paragraph of the same section, before the
                    // table. The paragraph reassignment stays local to this method.
                    paragraph = currentSection.AddParagraph();
                    paragraph.AppendBreak(BreakType.PageBreak);
                }
                var header = new List<string>
                {
                    "FeatureName", "Unit", "Value", "Percentile", "Distance To Median", "Description"
                };
                var nColumn = header.Count;
                var table = currentSection.AddTable();
                // Row 0 holds the headers, so data row i goes into table row i + 1. For example, 7
                // features give an 8 × 6 table.
                table.ResetCells(nRow + 1, nColumn);
                for (int col = 0; col < nColumn; col++)
                {
                    table[0, col].AddParagraph().AppendText(header[col]);
                    table[0, col].CellFormat.BackColor = Color.LightGray;
                }
                for (int row = 0; row < nRow; row++)
                {
                    var sft = featuresTable[row];
                    // DistanceToMedian is parsed once per row. The parsed number decides the text
                    // colour of both the Percentile and Distance To Median cells. If the text does
                    // not parse as a double, both cells stay black.
                    var isDouble = double.TryParse(sft.DistanceToMedian, out var value);
                    _addTextToTable(table, row + 1, 0, sft.FeatureName, string.Empty, Color.Black);
                    _addTextToTable(table, row + 1, 1, sft.Unit, string.Empty, Color.Black);
                    _addTextToTable(table, row + 1, 2, sft.Value, string.Empty, Color.Black);
                    _addTextToTable(table, row + 1, 3, sft.Percentile, string.Empty, 
                        isDouble ? _getRedIfAboveOrEqualThreshold(value, 40) : Color.Black);
                    _addTextToTable(table, row + 1, 4, sft.DistanceToMedian, string.Empty, 
                        isDouble ? _getRedIfAboveOrEqualThreshold(value, 40) : Color.Black);
                    _addTextToTable(table, row + 1, 5, sft.Description, string.Empty, Color.Black);
                }
                // Fitting to content runs after every cell is filled, so column widths follow the
                // longest text in each column.
                table.AutoFit(AutoFitType.FitToContent);
            }
        }

        /// <summary>
        /// Writes the HRV heading, explanatory paragraphs and feature table into the current
        /// section. If the eyes-closed HRV heat-map image exists, it then adds a landscape new-page
        /// section holding that picture, followed by another fresh section.
        /// </summary>
        private void AddHrviSection(Report.AISingleReportSettings reportSettings, ref IWSection currentSection, int headingLevel2,
            ref IWParagraph paragraph)
        {
            // The heading is added to the section passed in, not a new one, so it follows whatever
            // content came before on the same page flow.
            var heading = SfFormattingHelper.AddHeadingParagraph(currentSection, headingLevel2);
            heading.AppendText("HRV");
            heading.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            paragraph = currentSection.AddParagraph();
            paragraph.AppendText("HRV metrics often correlate with EEG power bands; for instance, the high-frequency (HF) component of the heart rate (linked to parasympathetic activity) is frequently associated with increased Alpha and Theta power, signaling states of relaxed alertness or cognitive control. Conversely, suppressed HRV often mirrors \"cortical desynchrony\" or heightened Beta activity, which is typical of high stress or anxiety.");
            paragraph = currentSection.AddParagraph();
            paragraph.AppendText(
                "SDNN reflects the total variability contributed by both the sympathetic and parasympathetic systems. A low SDNN is often a clinical red flag for decreased resilience, high stress, or increased cardiac risk.");
            paragraph = currentSection.AddParagraph();
            paragraph.AppendText("RMSSD captures short-term, beat-to-beat changes and is the primary marker of parasympathetic (vagal) tone. A higher RMSSD indicates a healthy ability to \"brake\" the heart rate and recover from stressors, while a low RMSSD is frequently observed in individuals with chronic fatigue, burnout, or poor sleep quality.");
            paragraph = currentSection.AddParagraph();
            paragraph.AppendText("The LF/HF Ratio is a snapshot of \"Sympathovagal Balance.\" LF/HF > 2 suggests Sympathetic Dominance. The body is in a \"fight or flight\" or high-arousal state. You might see this during periods of acute stress, or in patients with chronic hypertension. LF/HF < 1.5 suggests Parasympathetic Dominance. The body is in a \"rest and digest\" state, prioritizing recovery, digestion, and energy conservation.");
            // These names select the rows that GetFeaturesTableFromCsv returns for the HRV table.
            // Their order here is the list passed to the helper.
            var aperiodicTableFeatureNames = new List<string>
            {
                "MeanHREC",
                "SDNNEC",
                "RMSSDEC",
                "LogVLFPowerEC",
                "LogLFPowerEC",
                "LogHFPowerEC",
                "LFHFRatioEC"
            };
            // createNewPage is false, so the table follows the explanatory text directly, without
            // a page break.
            AddFeatureTable(reportSettings.AllFeaturesCsvPath, currentSection, paragraph, aperiodicTableFeatureNames, false);

            var heatMapImagePath = reportSettings.ECHRVImagePath;
            // Without a usable heat-map path, the method stops here and currentSection remains the
            // section that holds the table.
            if (string.IsNullOrEmpty(heatMapImagePath) || !File.Exists(heatMapImagePath))
                return;
            currentSection = _wordDocument.AddSection();
            // A new-page break code together with landscape orientation puts the heat map on its
            // own landscape page.
            currentSection.BreakCode = SectionBreakCode.NewPage;
            currentSection.PageSetup.Orientation = PageOrientation.Landscape;
            // Adds an empty right-aligned paragraph to the odd-page header of this section.
            SfFormattingHelper.AddHeader(currentSection, "");

            using (var fileStream = new FileStream(heatMapImagePath, FileMode.Open))
            {
                // Uses 60 as the third argument here, where AddPageSection uses 150 for its
                // picture. Afterwards currentSection moves to a new section following the picture.
                _addFullPagePicture(currentSection, fileStream, 60);
                currentSection = _wordDocument.AddSection();
            }
        }
    }

    public class ReportNormResultBase
    {
        /// <summary>
        /// Creates a 3-row table with one label column plus nDataColumn data columns. Row 0 is the
        /// band header row, row 1 holds the patient's results and row 2 holds the norms. Cell [0,0]
        /// is left empty. For example, 5 bands give a 3 × 6 table whose first column reads blank,
        /// "Result" and "Norm (vRMS)".
        /// </summary>
        protected static IWTable StartNormTable(IWSection section, int nDataColumn)
        {
            var table = section.AddTable();
            table.ResetCells(3, nDataColumn + 1);
            // Add header and so we are basically done with the first column
            var cell = table[1, 0];
            var par = cell.AddParagraph();
            cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
            par.CenterParagraphInCell();
            par.AppendText("Result");
            cell = table[2, 0];
            par = cell.AddParagraph();
            cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
            par.CenterParagraphInCell();
            par.AppendText("Norm (vRMS)");
            return table;
        }
    }
    /// <summary>
    /// Renders a NormResult as an introductory sentence followed by a table. Each column shows a
    /// band label, the patient's RMS band power coloured by its evaluation, and the norm range.
    /// </summary>
    public class ReportAbsolutePowerNormResult : ReportNormResultBase
    {
        private readonly Nordenix.CoreUtils.PowerProcessing.NormResult _result;
        public ReportAbsolutePowerNormResult(Nordenix.CoreUtils.PowerProcessing.NormResult result)
        {
            _result = result;
        }

        /// <summary>
        /// Columns 1..nBands map to index col - 1 in the band list, EvaluatedBandPowersRms,
        /// EvaluationResult and VrmsRange. These collections are read in parallel by that index.
        /// </summary>
        public void AddToDocumentSection(IWSection section)
        {
            var para = section.AddParagraph();
            para.AppendText(
                $"Based on the patient's age of {_result.Age}, the channel averaged EEG band power norms and patient's values are provided in the following table:");
            var bandDefinitions = _result.Norm.Bands.Bands;
            var nBands = bandDefinitions.Count;
            var table = StartNormTable(section, nBands);
            for (int col = 1; col < nBands + 1; col++)
            {
                var cell = table[0, col];
                para = cell.AddParagraph();
                cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                para.CenterParagraphInCell();
                para.AppendText(bandDefinitions[col - 1].Label); // Band label
                cell = table[1, col];
                para = cell.AddParagraph();
                cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                para.CenterParagraphInCell();
                // The "00.00" format pads to at least two integer digits and rounds to two
                // decimals. For example, 7.5 becomes "07.50" and 123.456 becomes "123.46".
                var textRange = para.AppendText($"{_result.EvaluatedBandPowersRms[col - 1]:00.00}");
                // Below-normal values are shown in bold blue, normal values in green and
                // above-normal values in bold red. Any other enum value throws and stops the
                // document build.
                switch (_result.EvaluationResult[col - 1])
                {
                    case Nordenix.CoreUtils.PowerProcessing.PowerNormResultType.BelowNormal:
                        textRange.CharacterFormat.TextColor = Color.Blue;
                        textRange.CharacterFormat.Bold = true;
                        break;
                    case Nordenix.CoreUtils.PowerProcessing.PowerNormResultType.Normal:
                        textRange.CharacterFormat.TextColor = Color.Green;
                        break;
                    case Nordenix.CoreUtils.PowerProcessing.PowerNormResultType.AboveNormal:
                        textRange.CharacterFormat.TextColor = Color.Red;
                        textRange.CharacterFormat.Bold = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                cell = table[2, col];
                para = cell.AddParagraph();
                cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                para.CenterParagraphInCell();
                // The norm cell shows "min-max" in the same two-decimal format, for example
                // "03.20-12.75", in 7-point text.
                var tr = para.AppendText(
                    $"{_result.Norm.VrmsRange[col - 1].Min:00.00}-{_result.Norm.VrmsRange[col - 1].Max:00.00}");
                tr.Font(7);
            }
        }
    }

    /// <summary>
    /// Renders a PowerRatioNormResult in the same three-row layout. Each column header names the
    /// two bands forming the ratio, the patient's ratio is coloured by its evaluation, and the norm
    /// row shows the upper bound.
    /// </summary>
    public class ReportPowerRatioResult : ReportNormResultBase
    {
        private readonly Nordenix.CoreUtils.PowerProcessing.PowerRatioNormResult _result;
        public ReportPowerRatioResult(Nordenix.CoreUtils.PowerProcessing.PowerRatioNormResult result)
        {
            _result = result;
        }

        public void AddToDocumentSection(IWSection section)
        {
            var para = section.AddParagraph();
            para.AppendText(
                $"Based on the patient's age of {_result.AgeAtRecording}, the channel averaged EEG band power ratios and patient's values are provided in the following table:");
            // The evaluation band pairs decide both the column count and, through Item1 and Item2,
            // which band labels form each header. Item1 and Item2 are indexes into the Nordenix
            // band definitions list.
            var powerRatioEvaluationBands = Nordenix.CoreUtils.PowerProcessing.PowerRatioNorm.GetPowerRatioEvaluationBands();
            var bandDefinitions = Zalbezo.Common.DataTypes.Eeg.BandDefinition.NordenixBandDefinitions().Bands;
            var nBands = powerRatioEvaluationBands.Count;
            var table = StartNormTable(section, nBands);
            for (int col = 1; col < nBands + 1; col++)
            {
                var cell = table[0, col];
                para = cell.AddParagraph();
                cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                para.CenterParagraphInCell();
                // Builds the header as "<label of Item1>-<label of Item2>", joined by a hyphen.
                var band = $"{bandDefinitions[powerRatioEvaluationBands[col - 1].Item1].Label}-{bandDefinitions[powerRatioEvaluationBands[col - 1].Item2].Label}";
                para.AppendText(band); 
                cell = table[1, col];
                para = cell.AddParagraph();
                cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                para.CenterParagraphInCell();
                var textRange = para.AppendText($"{_result.EvaluatedPowerRatios[col - 1]:00.00}");
                    // Only Normal (green) and AboveNormal (bold red) are listed here. Any other
                    // evaluation value throws ArgumentOutOfRangeException.
                    switch (_result.EvaluationResult[col - 1])
                {
                    case Nordenix.CoreUtils.PowerProcessing.PowerRatioNormResultType.Normal:
                        textRange.CharacterFormat.TextColor = Color.Green;
                        break;
                    case Nordenix.CoreUtils.PowerProcessing.PowerRatioNormResultType.AboveNormal:
                        textRange.CharacterFormat.TextColor = Color.Red;
                        textRange.CharacterFormat.Bold = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                cell = table[2, col];
                para = cell.AddParagraph();
                cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                para.CenterParagraphInCell();
                // The norm for a ratio is shown only as an upper limit, for example "<02.50", in
                // 7-point text.
                var tr = para.AppendText(
                    $"<{_result.Norm.Maximums[col - 1]:00.00}");
                tr.Font(7);
            }
        }
    }


    /// <summary>
    /// Extension methods that apply DocIO formatting to sections, paragraphs and text ranges, so
    /// the report code can set common styles in one call.
    /// </summary>
    public static class SfFormattingHelper
    {
        /// <summary>
        /// Centres the text horizontally, and clears the left indent and after-paragraph spacing,
        /// so a paragraph inside a table cell sits centred without extra offset or trailing space.
        /// </summary>
        public static void CenterParagraphInCell(this IWParagraph paragraph)
        {
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            paragraph.ParagraphFormat.LeftIndent = 0;
            paragraph.ParagraphFormat.AfterSpacing = 0;
        }

        public static void Bold(this IWTextRange text)
        {
            text.CharacterFormat.Bold = true;
        }

        public static void Font(this IWTextRange text, int fontSize)
        {
            text.CharacterFormat.FontSize = fontSize;
        }

        /// <summary>
        /// This overload sets the font size as well as bold. The single-argument Bold leaves the
        /// size unchanged.
        /// </summary>
        public static void Bold(this IWTextRange text, int fontSize)
        {
            text.CharacterFormat.FontSize = fontSize;
            text.CharacterFormat.Bold = true;
        }

        /// <summary>
        /// Adds a styled heading paragraph and appends the text to it. Unlike the overload below,
        /// it does not return the paragraph.
        /// </summary>
        public static void AddHeadingParagraph(this IWSection section, int headingNo, string txt)
        {
            var p = AddHeadingParagraph(section, headingNo);
            p.AppendText(txt);
        }

        /// <summary>
        /// Levels 1 to 3 map to Heading1 to Heading3. Any other level, including 0, 4 or a negative
        /// number, falls through to Heading5. When no level is given, the default is Heading1.
        /// </summary>
        public static IWParagraph AddHeadingParagraph(this IWSection section, int headingLevel = 1)
        {
            var p = section.AddParagraph();

            switch (headingLevel)
            {
                case 1:
                    p.ApplyStyle(BuiltinStyle.Heading1);
                    break;
                case 2:
                    p.ApplyStyle(BuiltinStyle.Heading2);
                    break;
                case 3:
                    p.ApplyStyle(BuiltinStyle.Heading3);
                    break;
                default:
                    p.ApplyStyle(BuiltinStyle.Heading5);
                    break;
            }

            return p;
        }

        /// <summary>
        /// Returns a Normal-style paragraph that is horizontally centred, so the caller can append
        /// text or images to it.
        /// </summary>
        public static IWParagraph AddCenteredParagraph(this IWSection section)
        {
            var p = section.AddParagraph();
            p.ApplyStyle(BuiltinStyle.Normal);
            p.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            return p;
        }

        public static IWParagraph AddTextParagraph(this IWSection section)
        {
            var p = section.AddParagraph();
            p.ApplyStyle(BuiltinStyle.Normal);
            return p;
        }
        /// <summary>
        /// Convenience overload that adds a Normal-style paragraph and writes the text into it in
        /// one call.
        /// </summary>
        public static void AddTextParagraph(this IWSection section, string txt)
        {
            var p = section.AddTextParagraph();
            p.AppendText(txt);
        }

        /// <summary>
        /// Appends a right-aligned paragraph to the section's odd-page header. Calling it more than
        /// once adds another header paragraph each time. Passing an empty string still adds an
        /// empty paragraph.
        /// </summary>
        public static void AddHeader(this IWSection section, string headerText)
        {
            var header = (WParagraph)section.HeadersFooters.OddHeader.AddParagraph();
            header.AppendText(headerText);
            header.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
        }
    }
}
