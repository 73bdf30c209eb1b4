/*
 * Builds Word reports with Syncfusion DocIO, one comparing several recordings and one from AI and
 * cloud profiler results. GenerateMultiRecordingReport walks the recordings in a fixed order of
 * report parts: cover and TOC, analysis and patient tables, per-recording results, text
 * placeholders, EEG plots, head maps, stacked and combined spectra, then tabular data, and saves
 * to the output file. GenerateAIReport does the same for one AI settings object, awaiting the
 * markdown and recommendation helpers and counting footnotes as it goes. Both methods write into
 * the shared _wordDocument field and must call _createCoverTOC before reading Sections[0]. A local
 * currentSection is replaced each time a new section is added, and the nested local functions
 * write into whichever section it holds when they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Nordenix.PowerReportSfNet5.Helpers;
using Nordenix.Report;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment;

namespace Nordenix.PowerReportSfNet5
{
    public partial class PowerReportSf : NordenixPowerReportBase
    {
        /// <summary>
        /// The list must hold at least one entry, since settings[0] drives the cover, the EEG plot
        /// check and the tabular part. With one entry, headings get " - condition" appended; with
        /// more, each recording gets its own level-2 heading named by its condition.
        /// </summary>
        public override void GenerateMultiRecordingReport(string outputFileName,
            List<ReportSettings> settings)
        {
            // Writes the checked settings back into the caller's list in place, so every later
            // read of settings[i] sees the result of _checkSetSettings.
            for (int i = 0, e = settings.Count; i < e; i++)
            {
                settings[i] = _checkSetSettings(settings[i]);
            }
            // The cover and table of contents come from the first recording's settings only, and
            // they create the first section that firstSection then points to.
            _createCoverTOC(settings[0]);
            WSection firstSection = _wordDocument.Sections[0];
            // Left unassigned here because the local functions below capture it by reference; it
            // is set to null and then to real sections before any of them is called.
            IWSection currentSection;


            void AddAnalysisInformation()
            {
                IWParagraph paragraph;
                paragraph = SfFormattingHelper.AddHeadingParagraph(firstSection, headingLevel: 1);
                paragraph.AppendText("Analysis Information");


                IWTable table = firstSection.AddTable();

                // Writes left-aligned 11 pt text into the cell at row, col. Cells are looked up by
                // index, so the table must already have been sized by ResetCells.
                void AddText2Table(int row, int col, string textStr)
                {
                    IWParagraph cellParagraph = table[row, col].AddParagraph();
                    cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                    cellParagraph.AppendText(textStr).CharacterFormat.FontSize = 11;
                }


                // The table has four rows, one per label, and one column per recording plus a
                // label column; two recordings give a 4 x 3 table with recordings in columns 1 and
                // 2.
                table.ResetCells(4, settings.Count + 1);
                AddText2Table(0, 0, "Analysis Type");
                AddText2Table(1, 0, "Analysis Time Length");
                AddText2Table(2, 0, "Montage");
                AddText2Table(3, 0, "Selected View");

                for (int i = 0, e = settings.Count; i < e; i++)
                {
                    AddText2Table(0, i + 1, settings[i].AnalysisInfo.PowerAnalysisType);
                    AddText2Table(1, i + 1, settings[i].AnalysisInfo.AnalysisTimeSpan.ToString());
                    AddText2Table(2, i + 1, settings[i].AnalysisInfo.Montage);
                    AddText2Table(3, i + 1, settings[i].AnalysisInfo.ChannelViewType);
                }
            }


            AddAnalysisInformation();

            IWParagraph paragraph =
                SfFormattingHelper.AddHeadingParagraph(section: _wordDocument.Sections[0], headingLevel: 1);
            paragraph.AppendText("Patient and Recording Information");
            _addPatientAndRecordingInformationTable(firstSection, settings.Select(s => s.RecordingInfo).ToList());

            // Writes one head map entry into the current section: "No Data." for a null entry, the
            // alternate text (or "No Data." when that is empty) when NoHeadMap reports no map,
            // otherwise the image group.
            void AddHeadMapTable2Report(MultiImageInformation mapInfo)
            {
                if (mapInfo == null)
                {
                    paragraph = currentSection.AddParagraph();
                    paragraph.AppendText("No Data.");
                    return;
                }

                if (mapInfo.NoHeadMap())
                {
                    paragraph = currentSection.AddParagraph();
                    paragraph.AppendText(CollectionHelper.IsNullOrEmpty(mapInfo.AlternateText) ? "No Data." : mapInfo.AlternateText);
                }
                else
                {
                    _addImageGroup(mapInfo, currentSection, 3, 70);
                }
            }

            _AddGeneralInformation(settings);

            currentSection = null;
            // A single recording gets one "Results - condition" heading; several recordings get
            // one new section each, with the level-1 "Results" heading only in the first and a
            // page header naming the condition in every one.
            if (settings.Count == 1)
            {
                currentSection = _wordDocument.AddSection();
                paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 1);
                paragraph.AppendText("Results");
                paragraph.AppendText(" - " + settings[0].RecordingInfo.Condition);
                _addConclusion(settings[0], currentSection, false);
            }
            else
            {
                for (int eNum = 0, eCount = settings.Count; eNum < eCount; eNum++)
                {
                    currentSection = _wordDocument.AddSection();

                    if (eNum == 0)
                    {
                        paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 1);
                        paragraph.AppendText("Results");
                    }

                    SfFormattingHelper.AddHeader(currentSection, settings[eNum].RecordingInfo.Condition);
                    paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 2);
                    paragraph.AppendText(settings[eNum].RecordingInfo.Condition);
                    _addConclusion(settings[eNum], currentSection, true);
                }
            }

            // The conclusion, impression and treatment placeholders go into whichever results
            // section was added last, so they follow the final recording's conclusion.
            paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 2);
            paragraph.AppendText("Conclusions");

            paragraph = SfFormattingHelper.AddTextParagraph(currentSection);
            paragraph.AppendText("ENTER Conclusions");

            paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 2);
            paragraph.AppendText("Clinical Impression");

            paragraph = SfFormattingHelper.AddTextParagraph(currentSection);
            paragraph.AppendText("ENTER Clinical Impression");

            paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 2);
            paragraph.AppendText("Treatment Plan and Recommendations");

            paragraph = SfFormattingHelper.AddTextParagraph(currentSection);
            paragraph.AppendText("ENTER Treatment Plan");

            // Add EEG Plots.
            if (settings[0].EEGPlotInfo != null)
            {
                currentSection = _wordDocument.AddSection();
                currentSection.BreakCode = SectionBreakCode.NewPage;
                currentSection.PageSetup.Orientation = PageOrientation.Landscape;
                SfFormattingHelper.AddHeader(currentSection, "");

                paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 1);
                paragraph.AppendText("EEG Plot Snippet");

                // Bypassed filtering keeps the "No Filtering" text; otherwise the notch
                // description and band-pass flag are added, and FMin and FMax only when band-pass
                // is on.
                string filteringOptions = "EEG Plot Filtering Options; No Filtering";
                if (!settings[0].EEGPlotInfo.FilteringOptions.ByPassFiltering)
                {
                    filteringOptions = "EEG Plot Filtering Options; NotchType:" + settings[0].EEGPlotInfo.FilteringOptions.NotchType.GetDescription() + ", BandPassEnabled: " + settings[0].EEGPlotInfo.FilteringOptions.BandPassEnabled;
                    if (settings[0].EEGPlotInfo.FilteringOptions.BandPassEnabled)
                    {
                        filteringOptions += ", FMin: " + settings[0].EEGPlotInfo.FilteringOptions.FMin + ", FMax: " + settings[0].EEGPlotInfo.FilteringOptions.FMax;
                    }
                }
                if (settings.Count == 1)
                {
                    paragraph.AppendText(" - " + settings[0].RecordingInfo.Condition);

                    // FileMode.Open throws if the image file is missing, and the using block
                    // closes the stream once the picture has been added.
                    using (FileStream fs = new FileStream(settings[0].EEGPlotInfo.PlotImagePath, FileMode.Open))
                    {
                        _addFullPagePicture(currentSection, fs, 60, filteringOptions, null, true);
                    }
                }
                else
                {
                    for (int eNum = 0, eCount = settings.Count; eNum < eCount; eNum++)
                    {
                        paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 2);
                        paragraph.AppendText(settings[eNum].RecordingInfo.Condition);

                        using (FileStream fs = new FileStream(settings[eNum].EEGPlotInfo.PlotImagePath, FileMode.Open))
                        {
                            _addFullPagePicture(currentSection, fs, 60, filteringOptions, null, true);
                        }
                    }
                }
            }


            // add HeadMaps.
            int maxCount = settings.Max(s => s.HeadMaps.Count);
            for (int columnIndex = 0; columnIndex < maxCount; columnIndex++)
            {
                for (int s = 0; s < settings.Count; s++)
                {
                    if (settings[s].HeadMaps.Count <= columnIndex)
                        continue;

                    MultiImageInformation info = settings[s].HeadMaps[columnIndex];
                    // With one recording, each head map gets its own section with a level-1
                    // heading of the map title plus the condition.
                    if (settings.Count == 1)
                    {
                        currentSection = _wordDocument.AddSection();
                        SfFormattingHelper.AddHeader(currentSection, "");
                        paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 1);
                        paragraph.AppendText(settings[0].HeadMaps[columnIndex].Title);
                        paragraph.AppendText(" - " + settings[0].RecordingInfo.Condition);
                        AddHeadMapTable2Report(settings[s].HeadMaps[columnIndex]);
                    }
                    else
                    {
                        string condition = settings[s].RecordingInfo.Condition;

                        currentSection = _wordDocument.AddSection();

                        // The page header shows the condition only when the entry has more than 15
                        // file names. A null entry makes the null-conditional comparison false, so
                        // 16 files give the condition and a null entry gives an empty header.
                        SfFormattingHelper.AddHeader(currentSection, info?.FileNames.Count > 15 ? condition : "");
                        // The map title heading is written only while the first recording is
                        // handled, so later recordings at the same index fall under it with just
                        // their condition heading.
                        if (s == 0)
                        {
                            paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 1);
                            paragraph.AppendText(settings[0].HeadMaps[columnIndex].Title);
                        }

                        paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 2);
                        paragraph.AppendText(condition);
                        AddHeadMapTable2Report(settings[s].HeadMaps[columnIndex]);
                    }
                }
            }

            // Adds the stacked spectrum images to the current section, or "No Data." when the
            // entry is null.
            void AddStackedSpectrumData(SpectrumImageInformation stackedSpectrumImageInformation)
            {
                if (stackedSpectrumImageInformation != null)
                {
                    _addSpectrumImageGroup(stackedSpectrumImageInformation, currentSection);
                }
                else
                {
                    paragraph = currentSection.AddParagraph();
                    paragraph.AppendText("No Data.");
                }
            }

            // Only the first file name is used, joined to FolderName. A null entry, an empty name
            // list or an empty first name gives "No Data."
            void AddCombinedSpectrumData(SpectrumImageInformation spectrumSetting)
            {
                if (spectrumSetting != null && !CollectionHelper.IsNullOrEmpty(spectrumSetting.FileNames) &&
                    !CollectionHelper.IsNullOrEmpty(spectrumSetting.FileNames[0]))
                {
                    using (FileStream fs = new FileStream(Path.Combine(spectrumSetting.FolderName, spectrumSetting.FileNames[0]), FileMode.Open))
                    {
                        _addFullPagePicture(currentSection, fs, 60, null, null, true);
                    }
                }
                else
                {
                    paragraph = currentSection.AddParagraph();
                    paragraph.AppendText("No Data.");
                }
            }


            // No new section is added here, so the stacked spectra follow whatever section was
            // last current: the last head map section, the EEG plot section or the last results
            // section.
            paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 1);
            paragraph.AppendText("Power Spectrums - Stacked");


            if (settings.Count == 1)
            {
                paragraph.AppendText(" - " + settings[0].RecordingInfo.Condition);
                AddStackedSpectrumData(settings[0].AbsolutePowerSpectrumImagesStacked);
            }
            else
            {
                for (int eNum = 0, eCount = settings.Count; eNum < eCount; eNum++)
                {
                    paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 2);
                    paragraph.AppendText(settings[eNum].RecordingInfo.Condition);
                    AddStackedSpectrumData(settings[eNum].AbsolutePowerSpectrumImagesStacked);
                }
            }

            // The combined spectra start a new landscape page of their own.
            currentSection = _wordDocument.AddSection();
            currentSection.BreakCode = SectionBreakCode.NewPage;
            currentSection.PageSetup.Orientation = PageOrientation.Landscape;
            paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 1);
            paragraph.AppendText("Power Spectrums - Combined");

            if (settings.Count == 1)
            {
                paragraph.AppendText(" - " + settings[0].RecordingInfo.Condition);
                AddCombinedSpectrumData(settings[0].AbsolutePowerSpectrumImagesCombined);
            }
            else
            {
                for (int eNum = 0, eCount = settings.Count; eNum < eCount; eNum++)
                {
                    paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 2);
                    paragraph.AppendText(settings[eNum].RecordingInfo.Condition);
                    AddCombinedSpectrumData(settings[eNum].AbsolutePowerSpectrumImagesCombined);
                }
            }

            // The number of tables and their titles come from the first recording, and each other
            // recording's Tabulars is read at the same indexes.
            if (!CollectionHelper.IsNullOrEmpty(settings[0].Tabulars))
            {
                currentSection = _wordDocument.AddSection();
                currentSection.BreakCode = SectionBreakCode.NewPage;
                currentSection.PageSetup.Orientation = PageOrientation.Portrait;

                int tabCount = settings[0].Tabulars.Count;
                for (int tab = 0; tab < tabCount; tab++)
                {
                    paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 1);
                    paragraph.AppendText(settings[0].Tabulars[tab].Title);

                    for (int s = 0; s < settings.Count; s++)
                    {
                        if (settings.Count == 1)
                        {
                            paragraph.AppendText(" - " + settings[0].RecordingInfo.Condition);
                        }
                        else
                        {
                            paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: 2);
                            paragraph.AppendText(settings[s].RecordingInfo.Condition);
                        }

                        if (settings[s].Tabulars[tab] != null)
                        {
                            _AddSpectrumTable(settings[s].Tabulars[tab], currentSection);
                        }
                        else
                        {
                            paragraph = currentSection.AddParagraph();
                            paragraph.AppendText("No Data.");
                        }

                        // Each recording's table, or its "No Data." line, is followed by a page
                        // break.
                        currentSection.AddParagraph().AppendBreak(BreakType.PageBreak);
                    }
                }
            }
            _saveQuantitativeReport(outputFileName);
        }
        /// <summary>
        /// Async because the markdown insertion and the recommendation helpers are awaited. Parts
        /// are added only when their inputs exist, and the report always ends with references and
        /// is saved.
        /// </summary>
        public async Task GenerateAIReport(
            string outputFileName,
            AISingleReportSettings reportSettings)
        {
            var cloudProfilerResult = reportSettings.CloudProfilerResult;
            // Creates the cover and TOC, and with them the first section that the rest of the
            // report starts writing into.
            _createCoverTOC(reportSettings);
            IWSection
                currentSection = _wordDocument
                    .Sections[0];
            const int headingLevel1 = 1, headingLevel2 = 2, headingLevel3 = 3;
            _addDisclaimer(currentSection, headingLevel1);
            IWParagraph paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel1);
            paragraph.AppendText("Patient Information");
            _addPatientInformationTableAIReport(currentSection, reportSettings);
            paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel1);
            paragraph.AppendText("Recording Information");
            _addRecordingInformationTableAIReport(currentSection, reportSettings);
            paragraph = currentSection.AddParagraph();
            // The "D" format is the long date pattern of the current culture, taken at generation
            // time.
            paragraph.AppendText("Report Generation Date:\t" + DateTime.Now.ToString("D"));
            paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel1);
            paragraph.AppendText("Results");
            // Add AI Chart Texts
            if (!string.IsNullOrEmpty(reportSettings.Conclusion))
            {
                paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel2);
                paragraph.AppendText("Conclusion");
                // The markdown goes in through a document-level helper rather than through
                // currentSection.
                await _wordDocument.InsertMarkdownIntoDocument(reportSettings.Conclusion);
            }

            // A null chart list makes the null-conditional comparison false, so no charts are
            // added. The "Clinical Impression" heading is written once when either charts or
            // impression text exist.
            var shouldAddAiChart = reportSettings.AICharts?.Count > 0;
            var shouldAddImpression = !string.IsNullOrEmpty(reportSettings.Impression);
            if (shouldAddAiChart || shouldAddImpression)
            {
                paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel2);
                paragraph.AppendText("Clinical Impression");
            }
            if (shouldAddAiChart)
            {
                _addAIChartsTextExplanation(reportSettings.AICharts, currentSection);
            }

            if (shouldAddImpression)
            {
                await _wordDocument.InsertMarkdownIntoDocument(reportSettings.Impression);
            }

            // Overall recommendations use a level-1 heading and single-measure recommendations a
            // level-2 heading.
            await _addOverallRecommendation(reportSettings.OverallProtocolRecommendations, _wordDocument, currentSection, headingLevel1);
            await _addOverallSingleMeasureRecommendation(reportSettings.OverallSingleMeasureProtocolRecommendations, _wordDocument, currentSection, headingLevel2);

            if (reportSettings.IncludeEoResult)
            {
                paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel1);
                paragraph.AppendText("Eyes Open");
                _addZScoreSummary(reportSettings.EoReportSettings, currentSection, out paragraph, headingLevel: headingLevel2, "Fast Fourier Transform Z-Scores Summary");
                // Marks the current section to begin on a new page before the eyes-open plots and
                // spectrum are added.
                currentSection.BreakCode = SectionBreakCode.NewPage;
                // Add EO EEG Plot
                _addEEGPlotImage(reportSettings.EoEEGPlotImagePath, " Eyes Open EEG Plot", cloudProfilerResult?.EODynamics, headingLevel3);
                // currentSection is passed by ref so the helper can replace it with a section it
                // adds, and later parts follow on from that one.
                AddPageSection(reportSettings.EoCombinedSpectrumImagePath, "Eyes Open Absolute Power Combined Spectrum", headingLevel3, ref currentSection);
            }

            if (reportSettings.IncludeEcResult)
            {
                paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel1);
                paragraph.AppendText("Eyes Closed");
                _addZScoreSummary(reportSettings.EcReportSettings, currentSection, out paragraph, headingLevel: headingLevel2, "Fast Fourier Transform Z-Scores Summary");
                // Add EC EEG Plot
                _addEEGPlotImage(reportSettings.EcEEGPlotImagePath, " Eyes Closed EEG Plot", cloudProfilerResult?.ECDynamics, headingLevel3); AddPageSection(reportSettings.EcCombinedSpectrumImagePath, "Eyes Closed Absolute Power Combined Spectrum", headingLevel3, ref currentSection);

                //add HRV for ec
                if (reportSettings.ECHRVExists && File.Exists(reportSettings.ECHRVImagePath))
                {
                    AddHrviSection(reportSettings, ref currentSection, headingLevel2, ref paragraph);
                }
            }

            if (reportSettings.IncludeErpResult)
            {
                // The ERP part is skipped entirely when there is no task metadata, even if ERP
                // results were asked for.
                if (reportSettings.ERPTaskMetaDataResult is not null)
                {
                    paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel1);
                    paragraph.AppendText("ERP");
                    _addERPOverview(currentSection, reportSettings.ERPTaskMetaDataResult, reportSettings.ERPReactionTimeStats, reportSettings.ERPReactionTimesImgPath, 20, headingLevel2);
                    //erp plots
                    _addEEGPlotImage(reportSettings.ErpEEGPlotImagePath, "Raw EEG Plot", cloudProfilerResult?.ERPDynamics, headingLevel3);
                    AddPageSection(reportSettings.ERPTaskMetaDataResult.GoNoGoChannelPlotsImagePath, "ERP Plot ", headingLevel2, ref currentSection);
                    AddAP2Section(reportSettings.ERPTaskMetaDataResult.ChannelERSPImagePath, "ERSP Plot", headingLevel2, ref currentSection, ref paragraph);
                    AddPageSection(reportSettings.ErpCombinedSpectrumImagePath, "ERP Combined Spectrum", headingLevel2, ref currentSection);
                }
            }
            // Counts the footnotes added so far. The image group and ERP helpers return how many
            // they added, which is summed with +=, while the aperiodic and feature table helpers
            // take the running count and return the new total, which is assigned.
            int currentFootnoteIndex = 0;

            if (reportSettings.AIFeaturesResult is not null && reportSettings.AIFeaturesResult.AIImageResultInformations.Any())
            {
                paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel1);
                paragraph.AppendText("Features");
                currentFootnoteIndex += await _addAIImageGroup(reportSettings.AIFeaturesResult, _wordDocument,
                    currentSection, headingLevel: headingLevel2, 70);
                if (File.Exists(reportSettings.AperiodicCurveFigurePath))
                {
                    // Runs only when the figure file exists, because _addAperiodicPart opens it
                    // with FileMode.Open.
                    currentFootnoteIndex = _addAperiodicPart(reportSettings.AperiodicCurveFigurePath, currentSection, headingLevel2, currentFootnoteIndex);

                    // These measure names are passed as they stand to AddFeatureTable to choose
                    // the aperiodic rows.
                    var aperiodicMeasures = new List<string>
                    {
                        "AvPow1HzOneOverFEC",
                        "OneOverFCurveSlopeEC",
                        "AvPow1HzOneOverFEO",
                        "OneOverFCurveSlopeEO",
                        "AvPow1HzOneOverFVO",
                        "OneOverFCurveSlopeVO",
                    };
                    AddFeatureTable(reportSettings.AllFeaturesCsvPath, currentSection, paragraph, aperiodicMeasures, false);
                }

                //Adding a table
                if (cloudProfilerResult is not null)
                {
                    // The page break makes the features result table start on a new page.
                    paragraph = currentSection.AddParagraph();
                    paragraph.AppendBreak(BreakType.PageBreak);

                    currentFootnoteIndex = _addFeaturesResultTable(cloudProfilerResult, currentSection,
                        reportSettings.IncludeEcResult, reportSettings.IncludeEoResult, reportSettings.IncludeErpResult, headingLevel: headingLevel1, currentFootnoteIndex, 20);
                }
            }
            if (reportSettings.AIProfilesResult is not null && reportSettings.AIProfilesResult.AIImageResultInformations.Any())
            {
                currentFootnoteIndex += await _addAIImageGroup(reportSettings.AIProfilesResult, _wordDocument, currentSection, headingLevel: headingLevel1, 70);
                // The profiles table goes in a new section with NoBreak, so it continues on the
                // same page as the profile images.
                currentSection = _wordDocument.AddSection();
                currentSection.BreakCode = SectionBreakCode.NoBreak;
                _addProfilesResultTable(reportSettings.AIProfilesResult.AIImageResultInformations, currentSection, headingLevel1);
            }

            // A new page section is added only when the current one already has content, so an
            // empty section is reused instead of leaving a blank page.
            if (!_isSectionEmpty(currentSection))
            {
                currentSection = _wordDocument.AddSection();
                currentSection.BreakCode = SectionBreakCode.NewPage;
            }

            if (reportSettings.IncludeErpResult)
            {
                // The ERP group needs both the ERP flag and a PAC/PLV result from the cloud
                // profiler.
                if (cloudProfilerResult?.ErpPacPlvResult is not null)
                {
                    currentFootnoteIndex += _addERPGroup(reportSettings, cloudProfilerResult, currentSection, headingLevel: headingLevel1);
                }
            }


            paragraph = SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel1);
            paragraph.AppendText("References");
            _addReferences(currentSection);
            _saveQuantitativeReport(outputFileName);
        }

        /// <summary>
        /// Adds the aperiodic 1/f heading, an explanatory paragraph with one citation footnote, a
        /// description paragraph and the figure scaled to page width. It returns the footnote count
        /// plus one, so an input of 2 returns 3.
        /// </summary>
        private int _addAperiodicPart(string aperiodicCurveFigurePath, IWSection currentSection, int headingLevel2, int currentFootnoteIndex)
        {
            SfFormattingHelper.AddHeadingParagraph(section: currentSection, headingLevel: headingLevel2).AppendText("Aperiodic 1/f Curve");
            IWParagraph footnoteText = currentSection.AddParagraph();
            footnoteText.AppendText("The erratic background activity in the EEG — also called the 1/f slope, scale-free activity, or aperiodic activity — describes  the flatness or steepness of the EEG spectrum. The slope can provide information about brain's inner workings. Older adults have more aperiodic activity; as the brain ages, it becomes increasingly dominated by white noise. ");
            footnoteText.AppendText(" The aperiodic component dynamically changes with age, task demands, and cognitive states.");
            // The footnote is attached to the explanatory paragraph, which is why the count is
            // increased once right after it.
            footnoteText.AppendFootnote(FootnoteType.Footnote).TextBody.AddParagraph().AppendText("Donoghue, T. et. al. (2020), Parameterizing neural power spectra into periodic and aperiodic components. Nature Neuroscience, 23(12), 1655–1665.");
            currentFootnoteIndex++;
            currentSection.AddParagraph().AppendText(" Below figures show the aperiodic component of the EC, EO and ERP recordings and its comparison against the 10th, 50th and 90th percentiles for subject’s age. The bar graphs show the percentiles of 1/f slope and subject’s power (at 1 Hz) derived from the aperiodic component.");
            // FileMode.Open throws if the file is missing, which is why the caller checks
            // File.Exists first; the stream is closed after the picture is added.
            using (FileStream fs = new FileStream(aperiodicCurveFigurePath, FileMode.Open))
            {
                _addPageWidthPicture(currentSection, fs);
            }
            return currentFootnoteIndex;
        }
    }
}
