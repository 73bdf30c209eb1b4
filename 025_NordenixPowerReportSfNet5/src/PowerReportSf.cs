/*
 * Builds Word reports with Syncfusion DocIO: GenerateComparisonReport first calls _createCoverTOC,
 * which stores a new document in _wordDocument. That document comes either from a cover-page
 * template or from a blank Letter-size section, and gets page numbers, optional header and
 * clinician info, and a table of contents. The method then appends headings, a patient table,
 * image groups, single images and difference tables to section 0, and finally passes the output
 * name to _savePrePostReport. Because every step reads _wordDocument, _createCoverTOC must run
 * before anything else. The AI-report helpers build two-column patient and recording tables with
 * the same cell-writing helpers.
 */
using Accord;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.SeriesXY;
using System;
using System.Collections.Generic;
using System.IO;
using NordeNix.Common.ML2Wrapper;
using Nordenix.Report;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO;
using Syncfusion.Drawing;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Arction.Control.HeadMap;

namespace Nordenix.PowerReportSfNet5
{
    public partial class PowerReportSf : NordenixPowerReportBase
    {
        /// <summary>
        /// Read when a template is loaded (UseFontsFromTemplate) and in the constructor for the
        /// z-score palette ranges.
        /// </summary>
        private readonly IBaseSettingsService _settingsService;

        #region MEMBERS

        /// <summary>
        /// The document being built; replaced on every _createNewWordDocument call, so it is null
        /// until a report run has started.
        /// </summary>
        private WordDocument _wordDocument;

        /// <summary>
        /// Built once at construction from the z-score range, normal range and normal-range color
        /// of the settings service.
        /// </summary>
        private readonly ValueRangePalette _palette;

        #endregion MEMBERS

        #region INTERFACES + PUBLIC

        /// <summary>
        /// Appends sections in a fixed order under level-1 and level-2 headings, which the table of
        /// contents (levels 1 to 3) picks up.
        /// </summary>
        public override void GenerateComparisonReport(string outputFileName, ComparisonReportSettings settings)
        {
            // Must come first: it creates _wordDocument, which the next line indexes.
            _createCoverTOC(settings);

            // Main section
            var wSection = _wordDocument.Sections[0];

            /// PATIENT AND RECORDING INFORMATION PARAGRAPH
            wSection.AddHeadingParagraph(1, "Patient and Recording Information");
            // One label column plus one value column per recording.
            _addPatientAndRecordingInformationTable(wSection, settings.RecordingInfoList);

            // 1. CHANNEL SPECTRUMS
            wSection.AddHeadingParagraph(1, "Channel Spectrums");
            _addImageGroup(settings.ChannelSpectrums, wSection, 2, 60);

            // 2. HEAD MAP IMAGES
            wSection.AddHeadingParagraph(1, "Head Maps");
            _addMultiImageAndTagTable(settings.HeadMaps, wSection);

            // 3. Band power percentage changes
            wSection.AddHeadingParagraph(1, "Band Power Percentage Changes");
            // This count also bounds the z-score loop below, so both image lists are walked with
            // the same index.
            int percentageChangeCount = settings.PercentageChangeImagesPath.Count;

            // A missing image file is skipped silently, but its level-2 heading has already been
            // added.
            for (int i = 0; i < percentageChangeCount; i++)
            {
                // A subheading appears only when there is more than one comparison; with 3 paths
                // they read "Pre-Treatment to Post-1" through "Post-3", while a single path gets
                // none.
                if (percentageChangeCount > 1) wSection.AddHeadingParagraph(2, $"Pre-Treatment to Post-{i + 1}");
                if (File.Exists(settings.PercentageChangeImagesPath[i]))
                {
                    // The stream is opened with FileMode.Open and disposed as soon as the picture
                    // has been added; Sections[0] is the same section as wSection.
                    using (var imgStreamPercentageChange = new FileStream(settings.PercentageChangeImagesPath[i], FileMode.Open))
                    {
                        _addFullPagePicture(_wordDocument.Sections[0], imgStreamPercentageChange, 60);
                    }
                }
            }

            // From this point, if there are "Traditional ERSP or ERP plots", skip them and go to AI Processed ones
            if (settings.ERPPlots == null)
            {
                // Z-score changes appear only when ERPPlots is null; an ERP comparison skips this
                // whole block.
                wSection.AddHeadingParagraph(1, "Band Power Z-Score Changes");
                // A null list falls back to the availability message, or to a fixed "No Z-Score
                // data." line.
                if (settings.BandPowerZScoreChangeImagesPath != null)
                {
                    // Indexed by the percentage-change count, so this list needs at least that
                    // many entries or the indexer throws.
                    for (int k = 0; k < percentageChangeCount; k++)
                    {
                        if (File.Exists(settings.BandPowerZScoreChangeImagesPath[k]))
                        {
                            using (var imgStream = new FileStream(settings.BandPowerZScoreChangeImagesPath[k], FileMode.Open))
                            {
                                _addFullPagePicture(wSection, imgStream, 60);
                            }
                        }
                    }
                }
                else if (!settings.ZScoreAvailabilityMsg.IsNullOrEmpty())
                {
                    wSection.AddTextParagraph(settings.ZScoreAvailabilityMsg);
                }
                else
                {
                    wSection.AddTextParagraph("No Z-Score data.");
                }
            }

            // P300 topography
            if (settings.P300TopographyImagePath != null && File.Exists(settings.P300TopographyImagePath))
            {
                // This heading is written only when the file exists.
                wSection.AddHeadingParagraph(1, "ERP Topography Change 300-500 ms");
                using (var imgP300TopStream = new FileStream(settings.P300TopographyImagePath, FileMode.Open))
                {
                    _addPageWidthPicture(wSection, imgP300TopStream);
                }
            }

            // Channel ERP Plots (Pre/Post)
            if (settings.ERPPlots != null)
            {
                // Added only for ERP comparisons, the same condition that suppressed the z-score
                // block above.
                wSection.AddHeadingParagraph(1, "Channel ERP Plots");
                _addImageGroup(settings.ERPPlots, wSection, 2, 60);
            }

            // ERP images
            if (settings.ERPImages != null)
            {
                wSection.AddHeadingParagraph(1, "ERP Images");
                _addMultiImageAndTagTable(settings.ERPImages, wSection);
            }

            // ERSP images
            if (settings.ERSPTopographyImagePath != null)
                wSection.AddHeadingParagraph(1, $"Event-Related Spectral Perturbation (ERSP)");
            // The level-1 ERSP heading above is written whenever the path is set, even if the file
            // is missing; this level-2 heading and image need the file as well.
            if (settings.ERSPTopographyImagePath != null && File.Exists(settings.ERSPTopographyImagePath))
            {
                wSection.AddHeadingParagraph(2, $"ERSP Topography 300-500 ms, 0-60 Hz");
                using (var imgERSPTopStream = new FileStream(settings.ERSPTopographyImagePath, FileMode.Open))
                {
                    _addPageWidthPicture(wSection, imgERSPTopStream);
                }
            }

            // Checked independently of the ERSP path, so when that path is null these images fall
            // under the previous level-1 heading.
            if (settings.ERSPImages != null)
            {
                wSection.AddHeadingParagraph(2, "ERSP Time Frequency Images");
                _addMultiImageAndTagTable(settings.ERSPImages, wSection);
            }

            // ITC images
            if (settings.ITCTopographyImagePath != null)
            {
                // Unlike ERSP, the ITC images are nested here and are ignored entirely when the
                // topography path is null.
                wSection.AddHeadingParagraph(1, "Inter Trial Coherence (ITC)");
                if (File.Exists(settings.ITCTopographyImagePath))
                {
                    wSection.AddHeadingParagraph(2, "ITC Topography 300-500 ms, 0-60 Hz");
                    using (var imgStream = new FileStream(settings.ITCTopographyImagePath, FileMode.Open))
                    {
                        _addPageWidthPicture(wSection, imgStream);
                    }
                }
                if (settings.ITCImages != null)
                {
                    wSection.AddHeadingParagraph(2, "ITC Time Frequency Images");
                    _addMultiImageAndTagTable(settings.ITCImages, wSection);
                }
            }

            // Always written, even when there are no tables to list under it.
            wSection.AddHeadingParagraph(1).AppendText("Data Tables");

            if (!settings.Tabulars.IsNullOrEmpty())
            {
                foreach (var item in settings.Tabulars)
                {
                    // Each item must be a ReportDifferenceTabularInformation, otherwise the cast
                    // throws InvalidCastException.
                    var tableReport = new DifferenceTable((ReportDifferenceTabularInformation)item);
                    tableReport.AddToDocument(wSection, 2);
                }
            }

            _savePrePostReport(outputFileName);
        }

        #endregion INTERFACES + PUBLIC

        /// <summary>
        /// Returns whether the template was loaded; the local function sets templateUsed through
        /// the closure, which is why the flag is read only after createWordDocument returns.
        /// </summary>
        private bool _createNewWordDocument(ReportSettingsBase settings)
        {
            bool templateUsed = false;
            _wordDocument = createWordDocument(settings.TemplateCoverPagePath);
            return templateUsed;

            WordDocument createWordDocument(string templatePath)
            {
                // A null or empty path skips straight to the blank document.
                if (!templatePath.IsNullOrEmpty())
                {
                    // Any exception while loading or preparing the template is swallowed, and the
                    // blank document is built instead.
                    try
                    {
                        // FileShare.ReadWrite lets the template open even while another process
                        // has it open for writing; the stream is disposed when the try block
                        // exits, after the WordDocument has been constructed.
                        using var fileStream = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        // FormatType.Automatic lets DocIO detect the file format.
                        var wordDocument = new WordDocument(fileStream, FormatType.Automatic);
                        templateUsed = true;
                        // Only templated documents get their heading runs recolored; blank
                        // documents keep the default styling.
                        if (_settingsService.UseFontsFromTemplate)
                        {
                            _applyTemplateRunColors(wordDocument);
                        }
                        _addPageNumbers(wordDocument);
                        return wordDocument;
                    }
                    catch
                    {
                    }
                }

                // No template but need page numbers.
                var doc = new WordDocument();
                // AddSection returns the interface type, so the cast with as guards the page-setup
                // access.
                var s = doc.AddSection() as WSection;
                if (s != null)
                {
                    // 72 points is one inch, applied to all four margins.
                    s.PageSetup.Margins.All = 72;
                    s.PageSetup.PageSize = PageSize.Letter;
                }
                _addPageNumbers(doc);
                return doc;
            }
        }

        /// <summary>
        /// Appends a right-aligned PAGE field to the footer of every section; in a template it goes
        /// after any existing footer content.
        /// </summary>
        private void _addPageNumbers(WordDocument document)
        {
            foreach (WSection section in document.Sections)
            {
                var paragraph = section.HeadersFooters.Footer.AddParagraph();
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
                paragraph.AppendField("Page", FieldType.FieldPage);
            }
        }

        /// <summary>
        /// A section counts as empty when its body has no entities, or exactly one paragraph with
        /// no children.
        /// </summary>
        private static bool _isSectionEmpty(IWSection section)
        {
            var entities = section.Body.ChildEntities;
            if (entities.Count == 0)
                return true;
            if (entities.Count == 1)
                return entities[0] is WParagraph p && p.ChildEntities.Count == 0;
            return false;
        }

        private static void _removeEmptySections(WordDocument document)
        {
            // Walks backwards so RemoveAt does not shift indices not yet checked, and stops before
            // index 0 so the first section is always kept; with sections 1 and 2 empty out of 3,
            // index 2 is removed first, then index 1.
            for (int i = document.Sections.Count - 1; i > 0; i--)
            {
                if (_isSectionEmpty(document.Sections[i]))
                    document.Sections.RemoveAt(i);
            }
        }

        /// <summary>
        /// Only top-level body paragraphs are visited, so text inside tables is untouched; only
        /// WTextRange children are recolored.
        /// </summary>
        private void _applyTemplateRunColors(WordDocument document)
        {
            foreach (WSection section in document.Sections)
            {
                foreach (Entity bodyEntity in section.Body.ChildEntities)
                {
                    if (bodyEntity is WParagraph paragraph)
                    {
                        // Spaces are removed so "Heading 2" becomes "Heading2" and matches
                        // "heading2" case-insensitively; since heading1 is tested first,
                        // "Heading10" would also count as heading1.
                        string style = paragraph.StyleName.Replace(" ", "");
                        Color? color = null;
                        if (style.Contains("heading1", StringComparison.OrdinalIgnoreCase))
                            color = Color.Black;
                        else if (style.Contains("heading2", StringComparison.OrdinalIgnoreCase))
                            color = Color.FromArgb(0xD4, 0xAC, 0x0D);
                        else if (style.Contains("heading3", StringComparison.OrdinalIgnoreCase))
                            color = Color.FromArgb(0xC0, 0x39, 0x2B);
                        if (color != null)
                        {
                            foreach (Entity childEntity in paragraph.ChildEntities)
                            {
                                if (childEntity is WTextRange textRange)
                                    textRange.CharacterFormat.TextColor = color.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mutates the settings in place and returns the same object: missing recording or
        /// clinician info is replaced by the dummy objects, and existing recording info gets its
        /// gaps filled.
        /// </summary>
        private static ReportSettings _checkSetSettings(ReportSettings settings)
        {
            if (settings.RecordingInfo == null)
            {
                settings.RecordingInfo = RecordingDetails.GetADummyRecordingDetail();
            }
            else
            {
                settings.RecordingInfo.FillGaps();
            }

            if (settings.ClinicianInfo == null)
                settings.ClinicianInfo = ClinicianInformation.GetADummyClinicianInformation();

            return settings;
        }

        private void _createCoverTOC(ReportSettingsBase settings)
        {
            // Sets _wordDocument; everything after this line depends on it.
            bool templateUsed = _createNewWordDocument(settings);

            // Main section
            var wSection = _wordDocument.Sections[0];

            // Report header, added only when a template is not being used (i.e. template already has it)
            if (!templateUsed)
            {
                _addReportHeader(settings);
                _addClinicianInfo(settings.ClinicianInfo);
            }

            // Table of Contents
            wSection.AddParagraph().AppendBreak(BreakType.PageBreak);
            var tocParagraph = wSection.AddParagraph();
            tocParagraph.AppendText("Table Of Contents").Bold(14);
            // Collects heading levels 1 to 3; the field shows entries only once it is updated in
            // the saved document.
            tocParagraph.AppendTOC(1, 3);
        }

        private void _addPatientAndRecordingInformationTable(WSection section, List<RecordingDetails> recordingDetailsList)
        {
            // Added before the table but filled at the end, so the generation-date line appears
            // above the table.
            var paragraph = section.AddTextParagraph();

            int roundCount = recordingDetailsList.Count;
            var table = section.AddTable();

            void AddText2Table(int row, int col, string textStr)
            {
                var paragraph = table[row, col].AddParagraph();
                paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                paragraph.AppendText(textStr).CharacterFormat.FontSize = 11;
            }

            // Eight fixed rows; two recordings, for example, give three columns.
            table.ResetCells(8, roundCount + 1);
            AddText2Table(0, 0, "Patient Name");
            AddText2Table(1, 0, "Patient ID");
            AddText2Table(2, 0, "Date Of Birth");
            AddText2Table(3, 0, "Age at Report Time");
            AddText2Table(4, 0, "Gender");
            AddText2Table(5, 0, "Handedness");
            AddText2Table(6, 0, "Ethnicity");
            AddText2Table(7, 0, "Condition");

            for (int i = 0; i < roundCount; i++)
            {
                AddText2Table(0, i + 1, recordingDetailsList[i].FullName);
                AddText2Table(1, i + 1, recordingDetailsList[i].PatientID.ToString());
                AddText2Table(2, i + 1, recordingDetailsList[i].DOB.ToString("D"));
                AddText2Table(3, i + 1, recordingDetailsList[i].AgeAtReportTime.ToString("D"));
                AddText2Table(4, i + 1, recordingDetailsList[i].Gender);
                // A Handedness of "0" is shown as "Unknown".
                AddText2Table(5, i + 1, recordingDetailsList[i].Handedness.Equals("0") ? "Unknown" : recordingDetailsList[i].Handedness);
                AddText2Table(6, i + 1, recordingDetailsList[i].Ethnicity);
                AddText2Table(7, i + 1, recordingDetailsList[i].Condition);
            }

            // Uses the local clock and the current culture's long date format.
            paragraph.AppendText("Report Generation Date:\t" + DateTime.Now.ToString("D"));
        }

        /// <summary>
        /// Null becomes an empty string so the appended run always gets text.
        /// </summary>
        private void _addText2Table(WTableCell cell, string textStr)
        {
            if (textStr == null)
                textStr = string.Empty;

            var paragraph = cell.AddParagraph();
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            paragraph.AppendText(textStr).CharacterFormat.FontSize = 11;
        }

        /// <summary>
        /// Writes a green check or a red cross followed by "(*)", which the footnote built in
        /// _addRecordingInformationTableAIReport explains.
        /// </summary>
        private void _addBool2Table(WTableCell cell, bool value)
        {
            var paragraph = cell.AddParagraph();
            paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            var checkBox = value ? "✔" : "✘";
            var textRange = paragraph.AppendText(checkBox);
            textRange.CharacterFormat.FontSize = 11;
            textRange.CharacterFormat.TextColor = value ? Color.Green : Color.Red;
            paragraph.AppendText("(*)");
        }

        /// <summary>
        /// Eight rows by two columns; the i++ in each value call moves to the next row after each
        /// label/value pair, and the last pair keeps i at 7.
        /// </summary>
        private void _addPatientInformationTableAIReport(IWSection section,
            AISingleReportSettings reportSettings)
        {
            section.AddTextParagraph();

            int rows = 8;
            var table = section.AddTable();
            table.ResetCells(rows, 2);
            int i = 0;
            var recordingInfo = reportSettings.RecordingInfo;
            _addText2Table(table[i, 0], "Patient Name");
            _addText2Table(table[i++, 1], recordingInfo.FullName);
            _addText2Table(table[i, 0], "Patient ID");
            _addText2Table(table[i++, 1], recordingInfo.PatientID.ToString());
            _addText2Table(table[i, 0], "Date Of Birth");
            _addText2Table(table[i++, 1], recordingInfo.DOB.ToString("D"));
            _addText2Table(table[i, 0], "Age at Test Date");
            _addText2Table(table[i++, 1], reportSettings.PatientAgeAtRecording.ToString("D"));
            _addText2Table(table[i, 0], "Gender");
            _addText2Table(table[i++, 1], recordingInfo.Gender);
            _addText2Table(table[i, 0], "Handedness");
            // Null, empty and "0" all become "Unknown".
            _addText2Table(table[i++, 1], string.IsNullOrEmpty(recordingInfo.Handedness) ? "Unknown" : recordingInfo.Handedness.Equals("0") ? "Unknown" : recordingInfo.Handedness);
            _addText2Table(table[i, 0], "Ethnicity");
            _addText2Table(table[i++, 1], recordingInfo.Ethnicity);
            _addText2Table(table[i, 0], "Clinical Presentation and Observations");
            _addText2Table(table[i, 1], reportSettings.DiagnosticInformation.ClinicalObservations);

        }

        /// <summary>
        /// Rows are Recordings Used and Heart Rate (2), plus one each for EC and EO, plus Montage
        /// Type when either is included: both gives 5, EO only gives 4, neither gives 2. ERP adds
        /// no row.
        /// </summary>
        private void _addRecordingInformationTableAIReport(IWSection section,
            AISingleReportSettings reportSettings)
        {
            section.AddTextParagraph();

            int rows = 2;
            if (reportSettings.IncludeEcResult) rows++;
            if (reportSettings.IncludeEoResult) rows++;
            if (rows > 2) rows++;

            var table = section.AddTable();
            table.ResetCells(rows, 2);
            var recordingsUsed = string.Empty;
            if (reportSettings.IncludeEcResult)
                recordingsUsed += "Eyes Closed, ";
            if (reportSettings.IncludeEoResult)
                recordingsUsed += "Eyes Open, ";
            if (reportSettings.IncludeErpResult)
                recordingsUsed += "ERP, ";

            // Removes the trailing ", ", so "Eyes Closed, Eyes Open, " becomes "Eyes Closed, Eyes
            // Open".
            if (!string.IsNullOrEmpty(recordingsUsed))
                recordingsUsed = recordingsUsed.Remove(recordingsUsed.Length - 2);

            int i = 0;
            _addText2Table(table[i, 0], "Recordings Used");
            _addText2Table(table[i++, 1], recordingsUsed);
            // The EO row comes before the EC row even though the Recordings Used text lists EC
            // first; i only advances for rows that are written, so the count stays in step with
            // rows.
            if (reportSettings.IncludeEoResult)
            {
                _addText2Table(table[i, 0], "Eyes Open Artifacted Data Used?");
                _addBool2Table(table[i++, 1], reportSettings.EoCleanDataUsed);
            }
            if (reportSettings.IncludeEcResult)
            {
                _addText2Table(table[i, 0], "Eyes Closed Artifacted Data Used?");
                _addBool2Table(table[i++, 1], reportSettings.EcCleanDataUsed);
            }

            if (rows > 2)
            {
                _addText2Table(table[i, 0], "Montage Type");
                _addText2Table(table[i++, 1], reportSettings.MontageType.ToString());
            }
            // "Detected" requires both the flag and an existing image file.
            bool hrvOk = reportSettings.ECHRVExists && File.Exists(reportSettings.ECHRVImagePath);
            _addText2Table(table[i, 0], "Heart Rate Data");
            _addText2Table(table[i, 1], hrvOk ? "Detected" : "Not Detected");

            // post table info:
            var p = SfFormattingHelper.AddTextParagraph(section);
            // The footnote is split into separate runs so the cross and the check can take their
            // own colors while all the text stays 8-point italic.
            var introText = p.AppendText("(*) Denotes whether artifacted data was used in Z-Scores, an ex (");
            introText.CharacterFormat.FontSize = 8;
            introText.CharacterFormat.Italic = true;
            var exText = p.AppendText("✘");
            exText.CharacterFormat.FontSize = 8;
            exText.CharacterFormat.Italic = true;
            exText.CharacterFormat.TextColor = Color.Red;
            var exMeaningText = p.AppendText(") means the original, un-artifacted data was used, a checkmark (");
            exMeaningText.CharacterFormat.FontSize = 8;
            exMeaningText.CharacterFormat.Italic = true;
            var checkText = p.AppendText("✔");
            checkText.CharacterFormat.FontSize = 8;
            checkText.CharacterFormat.Italic = true;
            checkText.CharacterFormat.TextColor = Color.Green;
            var checkMeaningText = p.AppendText(") means the recording was artifacted by the user in NF EEG using epoch selection and only this edited data portion was used in Z-Scores (Edited data must be longer than 1 minute to be reliable). Note that artifacted data is used only in (1) traditional Z-Scores, (2) Absolute Powers, (3) Relative Powers and (4) Power ratios. The advanced parts of the AI report use the whole recording and execute an automatic cleaning & analysis procedure.");
            checkMeaningText.CharacterFormat.FontSize = 8;
            checkMeaningText.CharacterFormat.Italic = true;
        }

        /// <summary>
        /// Builds the palette from the parameter before the field is assigned; after that, the
        /// service stays fixed for the instance's lifetime.
        /// </summary>
        public PowerReportSf(IBaseSettingsService settingsService)
        {
            _palette = HeadMapModel.CreateZScoreValueRangePalette(null, settingsService.ZScoreRange, settingsService.ZScoreNormalRange, settingsService.ZScoreNormalRangeColor);

            _settingsService = settingsService;
        }
    }
}
