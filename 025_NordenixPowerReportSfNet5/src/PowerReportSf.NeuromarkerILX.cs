/*
 * Builds a multi-assessment comparison report in the shared _wordDocument from image, chart and
 * text artifacts that already sit in a working folder. GenerateAIComparisonReport works out every
 * artifact path first, then writes sections in a fixed order: cover and TOC, disclaimer, patient
 * and recording tables, Summary, Results, Detailed Analysis and Clinical Profiles. Nearly all
 * content goes into the document's first section. References get their own new section, and then
 * the file is saved. Most images are optional and are skipped when missing. Markdown text is
 * inserted through the document object rather than the section. The two private helpers fill the
 * patient and recording tables that appear near the top.
 */
using Nordenix.Arction.Control;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Consts;
using Nordenix.Report;
using NordeNix.Common.ML2Wrapper;
using Zalbezo.CoreUtils.Enums;
using Nordenix.PowerReportSfNet5.Helpers;
using Syncfusion.DocIO.DLS;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Nordenix.PowerReportSfNet5
{
    public partial class PowerReportSf
    {
        /// <summary>
        /// The method is async only because markdown insertion and the recommendation helpers are
        /// awaited. The steps run one after another, so paragraphs appear in the order of the calls
        /// below.
        /// </summary>
        public async Task GenerateAIComparisonReport(string outputFileName, string workingfolder, AIComparisonReportSettings reportSettings)
        {
            // All AI profile artifacts, the per-profile comparison images and the combined
            // profiles chart among them, are looked up under this one subfolder of the working
            // folder.
            var aiProfilesFolder = Path.Combine(workingfolder, CommonCloudConsts.AIProfilesFolderName);
            string scoresFileName = Path.Combine(aiProfilesFolder, CommonCloudConsts.AssessmentsProfileScoresFileName);

            string allProfileImagePath = Path.Combine(aiProfilesFolder, "AllProfiles.tiff");
            string allESsImagePath = Path.Combine(workingfolder, CommonCloudConsts.AIProfilesFolderName, CommonCloudConsts.FeatureComparisonFileName);
            // The three ERP topography images share this head-maps folder nested under the ERP
            // comparison folder. Each of them is inserted twice: once in Summary and once in the
            // ERP part of Detailed Analysis.
            string erpComparisonFolder = Path.Combine(workingfolder, CommonCloudConsts.ERPComparisonFolderName, CommonCloudConsts.MatlabFiguresFolderName, CommonCloudConsts.MatlabFiguresHeadMapsFolderName);
            string erpImageFile = Path.Combine(erpComparisonFolder, "P300Topography.jpeg");
            string erpErspImagePath = Path.Combine(erpComparisonFolder, "ERSPTopography.jpeg");
            string erpItcImagePath = Path.Combine(erpComparisonFolder, "ITCTopography.jpeg");
            //--overall FOOF
            string foofFeaturesPlotPath = Path.Combine(workingfolder, "FOOFFeaturesPlot.tiff");
            //--GetErpReactionTimesPlotDataImage
            string erpReactionTimesPlotPath = Path.Combine(workingfolder, "ERPReactionTimesPlot.tiff");
            // This path is also passed to the recording table, where its existence alone decides
            // the "Heart Rate Data" row.
            string ecHrvPlotPath = Path.Combine(workingfolder, "ECHRVPlot.tiff");
            string ecFeaturesPlotPath = Path.Combine(workingfolder, "ECFeaturesPlot.tiff");
            //--
            Dictionary<NFProfileAssistantType, string> profileScoresCSVFilePaths = new Dictionary<NFProfileAssistantType, string>();
            Dictionary<NFProfileAssistantType, string> profileScoreComparisonImagePaths = new Dictionary<NFProfileAssistantType, string>();
            // A null summary list is treated as empty, so no paths are registered. Dictionary.Add
            // throws ArgumentException if two summaries share the same profile type, because each
            // type can map to only one path.
            foreach (var summary in reportSettings.NFAISummaries ?? new List<NFAISummary>())
            {
                profileScoresCSVFilePaths.Add(summary.NFProfileAssistantType, Path.Combine(aiProfilesFolder, CommonCloudConsts.GetCsvFileName(summary.NFProfileAssistantType, true)));
                // The image name is the enum value's ToString plus ".tiff", so a type named Foo
                // maps to "Foo.tiff". This is the same key the Clinical Profiles loop looks up
                // later.
                profileScoreComparisonImagePaths.Add(summary.NFProfileAssistantType, Path.Combine(aiProfilesFolder, summary.NFProfileAssistantType + ".tiff"));
            }
            //--
            _createCoverTOC(reportSettings);
            // S stays bound to this first section until References, and every heading, table and
            // picture below is appended to it.
            IWSection S = _wordDocument.Sections[0];
            //--
            _addDisclaimer(S, headingLevel: 1);
            //--
            var currentFootnoteIndex = 0;

            {//Patient Information
                // A heading with no level argument is used for the report's top-level headings.
                // Sub-headings below pass 2, 3 or 4.
                SfFormattingHelper.AddHeadingParagraph(S).AppendText("Patient Information");
                _addComparisonPatientInformationTable(S, reportSettings);
            }
            {//Recording Information
                SfFormattingHelper.AddHeadingParagraph(S).AppendText("Recording Information");
                // The EC heart-rate plot path is passed in only so the table can report whether
                // heart rate data was detected.
                _addComparisonRecordingInformationTable(S, reportSettings, ecHrvPlotPath);

                // Longitudinal assessment timeline
                if (reportSettings.AssessmentDates?.Count >= 2)
                {
                    // The timeline appears only with two or more dates. A null list gives a null
                    // count, and null >= 2 is false, so it is skipped.
                    _addAssessmentTimeline(S, reportSettings.AssessmentDates);
                }

                // Insert Report Generation Date
                IWParagraph reportDateParagraph = S.AddParagraph();
                // The date comes from the local clock and is formatted with the current culture's
                // long date pattern ("D").
                reportDateParagraph.AppendText("Report Generation Date:" + "\t" + DateTime.Now.ToString("D"));
            }
            {//Summary
                SfFormattingHelper.AddHeadingParagraph(S).AppendText("Summary");
                // Each Summary plot is optional. The File.Exists check comes before FileMode.Open,
                // which would throw on a missing file. The using block disposes the stream after
                // the picture is inserted.
                if (!string.IsNullOrEmpty(ecFeaturesPlotPath) && File.Exists(ecFeaturesPlotPath))
                    using (var ecFeaturesIMGStream = new FileStream(ecFeaturesPlotPath, FileMode.Open))
                        _addPageWidthPicture(S, ecFeaturesIMGStream);

                if (!string.IsNullOrEmpty(foofFeaturesPlotPath) && File.Exists(foofFeaturesPlotPath))
                    using (var foofFeaturesIMGStream = new FileStream(foofFeaturesPlotPath, FileMode.Open))
                        _addPageWidthPicture(S, foofFeaturesIMGStream);

                if (!string.IsNullOrEmpty(ecHrvPlotPath) && File.Exists(ecHrvPlotPath))
                    using (var ecHrvIMGStream = new FileStream(ecHrvPlotPath, FileMode.Open))
                        _addPageWidthPicture(S, ecHrvIMGStream);

                if (!string.IsNullOrEmpty(erpReactionTimesPlotPath) && File.Exists(erpReactionTimesPlotPath))
                    using (var erpReactionTimesIMGStream = new FileStream(erpReactionTimesPlotPath, FileMode.Open))
                        _addPageWidthPicture(S, erpReactionTimesIMGStream);

                // The ERP, ERSP and ITC sub-headings sit inside the existence check, so a heading
                // is written only when its image is actually inserted.
                if (!string.IsNullOrEmpty(erpImageFile) && File.Exists(erpImageFile))
                {
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("ERP Amplitude");
                    using (var erpImageStream = new FileStream(erpImageFile, FileMode.Open))
                        _addPageWidthPicture(S, erpImageStream);
                }

                if (!string.IsNullOrEmpty(erpErspImagePath) && File.Exists(erpErspImagePath))
                {
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("ERSP");
                    using (var erpErspstream = new FileStream(erpErspImagePath, FileMode.Open))
                        _addPageWidthPicture(S, erpErspstream);
                }

                if (!string.IsNullOrEmpty(erpItcImagePath) && File.Exists(erpItcImagePath))
                {
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("ITC 04-16 Hz");
                    using (var erpItcstream = new FileStream(erpItcImagePath, FileMode.Open))
                        _addPageWidthPicture(S, erpItcstream);
                }

                // The Profiles block, with its chart, caption and summary table, depends only on
                // the combined image existing. Without that image, the summary table is also left
                // out.
                if (!string.IsNullOrEmpty(allProfileImagePath) && File.Exists(allProfileImagePath))
                {
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("Profiles");
                    using (var allProfilesStream = new FileStream(allProfileImagePath, FileMode.Open))
                        _addPageWidthPicture(S, allProfilesStream);
                    // The caption explains the bar order within each profile group: assessment 1
                    // on the left and the latest assessment on the right.
                    var profilesFootnote = "Within each profile group, results are arranged left to right in order — the leftmost bar shows Assessment 1, and the rightmost bar shows the most recent assessment.";
                    _addImageCaption(S, profilesFootnote);
                    // The table receives the assessment count, alongside the summaries, for its
                    // per-assessment layout.
                    _addComparisonProfilesSummaryTable(S, reportSettings.NFAISummaries, reportSettings.AssessmentCount);
                }
            }
            {//Results
                SfFormattingHelper.AddHeadingParagraph(S).AppendText("Results");

                // The Conclusion heading and its markdown appear only when the text is non-empty.
                if (!string.IsNullOrEmpty(reportSettings.Conclusion))
                {
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("Conclusion");
                    // Markdown is inserted through the document object, not through S, right after
                    // the heading is added to S.
                    await _wordDocument.InsertMarkdownIntoDocument(reportSettings.Conclusion);
                }

                // One "Clinical Impression" heading covers both sources. It is written if either
                // AI charts or impression text exist. When both exist, the chart explanation comes
                // first and the markdown follows.
                if ((reportSettings.AICharts?.Count > 0) || (!string.IsNullOrEmpty(reportSettings.Impression)))
                {
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("Clinical Impression");

                    if (reportSettings.AICharts?.Count > 0)
                    {
                        _addAIChartsTextExplanation(reportSettings.AICharts, S);
                    }

                    if (!string.IsNullOrEmpty(reportSettings.Impression))
                    {
                        await _wordDocument.InsertMarkdownIntoDocument(reportSettings.Impression);
                    }
                }

                // Overall protocol recommendations are written first and single-measure
                // recommendations second. Each helper is awaited before the next starts, so their
                // content does not interleave.
                await _addOverallRecommendation(reportSettings.OverallProtocolRecommendations, _wordDocument, S, 1);
                await _addOverallSingleMeasureRecommendation(reportSettings.OverallSingleMeasureProtocolRecommendations, _wordDocument, S, 2);
            }
            {//Detailed Analysis
                // Detailed Analysis repeats several Summary plots under their own level-2
                // headings. The aperiodic helper returns the updated footnote counter, which is
                // stored back so that later footnotes keep counting from there.
                SfFormattingHelper.AddHeadingParagraph(S).AppendText("Detailed Analysis");
                //--PDR & Asymmetry
                if (!string.IsNullOrEmpty(ecFeaturesPlotPath) && File.Exists(ecFeaturesPlotPath))
                {
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("Posterior Dominant Rhythm (PDR) and Asymmetry");
                    using (var ecFeaturesIMGStream = new FileStream(ecFeaturesPlotPath, FileMode.Open))
                        _addPageWidthPicture(S, ecFeaturesIMGStream);
                }
                //--FOOF + ASP
                currentFootnoteIndex = _addAperiodicPart(foofFeaturesPlotPath, S, 2, currentFootnoteIndex);
                //--HRV
                if (!string.IsNullOrEmpty(ecHrvPlotPath) && File.Exists(ecHrvPlotPath))
                {
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("HRV");
                    using (var ecHrvIMGStream = new FileStream(ecHrvPlotPath, FileMode.Open))
                        _addPageWidthPicture(S, ecHrvIMGStream);
                }
                //--EO
                var eoComparisonReportFolder = Path.Combine(workingfolder, CommonCloudConsts.EOComparisonFolderName);
                // Eyes Open content needs both the user's selection and an existing comparison
                // folder. Either missing skips the whole block, headings included.
                if (reportSettings.EOSelected && Directory.Exists(eoComparisonReportFolder))
                {
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("Eyes Open");
                    SfFormattingHelper.AddHeadingParagraph(S, 3).AppendText("Head Maps");
                    // ComparisonProfilerResult must be non-null here, because its common-channel
                    // list is read unconditionally once EO is selected.
                    var eoCommonChannels = reportSettings.ComparisonProfilerResult.EOCommonChannels;
                    // The directory helper is built from the folder and the number of common
                    // channels. It supplies the head-map, spectrum and percentage-change paths
                    // used below.
                    var eoDirs = new NFPrePostComparisonDirectories(eoComparisonReportFolder, eoCommonChannels.Count);
                    var headMapMultiItemInfo = new MultiImageTagInformation
                    {
                        Title = "Band HeadMap Comparisons",
                        AlternateText = "No comparison data",
                        FolderName = eoDirs.HeadMapsFolder,
                        FileNames = NFPrePostComparisonDirectories.BandHeadMapFileNames,
                        Tags = NFPrePostComparisonDirectories.BandHeadMapTags
                    };
                    // Head maps use a fixed set of band file names and tags, so they do not depend
                    // on which channels are common.
                    _addMultiImageAndTagTable(headMapMultiItemInfo, S);
                    //--
                    SfFormattingHelper.AddHeadingParagraph(S, 3).AppendText("Absolute Power Changes");
                    // The helper's returned list size controls the loop, whatever the assessment
                    // count passed in.
                    var percentageChangeFileNames = eoDirs.GetPercentageChangeImagePaths(reportSettings.AssessmentCount);
                    var filesCount = percentageChangeFileNames.Count;
                    for (int i = 0; i < filesCount; i++)
                    {
                        // Each loop pass writes a level-4 heading. For i = 0 the text is
                        // "Assessment-1 to Assessment2", for i = 1 it is "Assessment-1 to
                        // Assessment3", and so on. The heading is written even when that image
                        // file is missing.
                        SfFormattingHelper.AddHeadingParagraph(S, 4, "Assessment-1 to Assessment" + (i + 2));
                        if (File.Exists(percentageChangeFileNames[i]))
                            using (var stream = new FileStream(percentageChangeFileNames[i], FileMode.Open))
                                _addFullPagePicture(_wordDocument.Sections[0], stream, 60);
                    }
                    var spectrumMultiItemInfo = new MultiImageInformation
                    {
                        Title = "Channel Spectrum Comparisons",
                        AlternateText = "No comparison",
                        FolderName = eoDirs.ChannelSpectrumsFolder,
                        FileNames = eoDirs.ChannelSpectrumFileNames
                    };
                    // Channel spectrum images are inserted as a plain image group with no tags,
                    // using file names produced by the directory helper.
                    _addImageGroup(spectrumMultiItemInfo, S);
                }
                //--EC
                var ecComparisonReportFolder = Path.Combine(workingfolder, CommonCloudConsts.ECComparisonFolderName);
                // The Eyes Closed block mirrors the EO block step for step, but uses the EC folder
                // and EC common channels.
                if (reportSettings.ECSelected && Directory.Exists(ecComparisonReportFolder))
                {
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("Eyes Closed");
                    SfFormattingHelper.AddHeadingParagraph(S, 3).AppendText("Head Maps");
                    var ecCommonChannels = reportSettings.ComparisonProfilerResult.ECCommonChannels;
                    var ecDirs = new NFPrePostComparisonDirectories(ecComparisonReportFolder, ecCommonChannels.Count);
                    var headMapMultiItemInfo = new MultiImageTagInformation
                    {
                        Title = "Band HeadMap Comparisons",
                        AlternateText = "No comparison data",
                        FolderName = ecDirs.HeadMapsFolder,
                        FileNames = NFPrePostComparisonDirectories.BandHeadMapFileNames,
                        Tags = NFPrePostComparisonDirectories.BandHeadMapTags
                    };
                    _addMultiImageAndTagTable(headMapMultiItemInfo, S);
                    //--
                    SfFormattingHelper.AddHeadingParagraph(S, 3).AppendText("Absolute Power Changes");
                    // The same loop rule applies: one heading per returned path, and a picture
                    // only when the file exists.
                    var percentageChangeFileNames = ecDirs.GetPercentageChangeImagePaths(reportSettings.AssessmentCount);
                    var filesCount = percentageChangeFileNames.Count;
                    for (int i = 0; i < filesCount; i++)
                    {
                        SfFormattingHelper.AddHeadingParagraph(S, 4, "Assessment-1 to Assessment" + (i + 2));
                        if (File.Exists(percentageChangeFileNames[i]))
                            using (var stream = new FileStream(percentageChangeFileNames[i], FileMode.Open))
                                _addFullPagePicture(_wordDocument.Sections[0], stream, 60);
                    }
                    var spectrumMultiItemInfo = new MultiImageInformation
                    {
                        Title = "Channel Spectrum Comparisons",
                        AlternateText = "No comparison",
                        FolderName = ecDirs.ChannelSpectrumsFolder,
                        FileNames = ecDirs.ChannelSpectrumFileNames
                    };
                    _addImageGroup(spectrumMultiItemInfo, S);
                }
                //--ERP
                var erpComparisonReportFolder = Path.Combine(workingfolder, CommonCloudConsts.ERPComparisonFolderName);
                // The ERP block is gated the same way as EO and EC: the flag must be set and the
                // ERP comparison folder must exist.
                if (reportSettings.ERPSelected && Directory.Exists(erpComparisonReportFolder))
                {
                    var erpCommonChannels = reportSettings.ComparisonProfilerResult.ERPCommonChannels;
                    var erpDirs = new NFPrePostComparisonDirectories(erpComparisonReportFolder, erpCommonChannels.Count);
                    SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText("ERP");
                    SfFormattingHelper.AddHeadingParagraph(S, 3).AppendText("Test Taking");
                    // Reaction-time statistics from the profiler result feed the test-taking part.
                    // This happens before the optional reaction-time plot.
                    _addERPTestTakingPart(S, reportSettings.ComparisonProfilerResult.ERPReactionTimeStats);
                    if (!string.IsNullOrEmpty(erpReactionTimesPlotPath) && File.Exists(erpReactionTimesPlotPath))
                    {
                        SfFormattingHelper.AddHeadingParagraph(S, 3).AppendText("Reaction Time");
                        using (var erpReactionTimesIMGStream = new FileStream(erpReactionTimesPlotPath, FileMode.Open))
                            _addPageWidthPicture(S, erpReactionTimesIMGStream);
                    }
                    // ERP channel plots come from the spectrum folder, using the helper's
                    // ERP-specific file list.
                    var spectrumMultiItemInfo = new MultiImageInformation
                    {
                        Title = "Channel ERP Comparisons",
                        AlternateText = "No comparison",
                        FolderName = erpDirs.ChannelSpectrumsFolder,
                        FileNames = erpDirs.ChannelERPFiles
                    };
                    // For the ERP, ERSP and ITC tables, file names are generated from the common
                    // channel list and the same list serves as tags. Each image is therefore
                    // labelled with the channel it was generated for.
                    var erpImageMultiItemInfo = new MultiImageTagInformation
                    {
                        Title = "ERP Image Comparisons",
                        AlternateText = "No comparison data",
                        FolderName = erpDirs.ERPImagesFolder,
                        FileNames = NFPrePostComparisonDirectories.GenerateERPImageFileNames(erpCommonChannels),
                        Tags = erpCommonChannels
                    };
                    var erspImageMultiItemInfo = new MultiImageTagInformation
                    {
                        Title = "ERSP Time-Frequency Image Comparisons",
                        AlternateText = "No comparison data",
                        FolderName = erpDirs.ERSPTFImagesFolder,
                        FileNames = NFPrePostComparisonDirectories.GenerateERSPTFImageFileNames(erpCommonChannels),
                        Tags = erpCommonChannels
                    };
                    var itcImageMultiItemInfo = new MultiImageTagInformation
                    {
                        Title = "ITC Time-Frequency Image Comparisons",
                        AlternateText = "No comparison data",
                        FolderName = erpDirs.ITCImagesFolder,
                        FileNames = NFPrePostComparisonDirectories.GenerateITCImageFileNames(erpCommonChannels),
                        Tags = erpCommonChannels
                    };
                    // This heading overload takes the text directly instead of appending it to the
                    // returned paragraph.
                    SfFormattingHelper.AddHeadingParagraph(S, 3, "ERP Plots");
                    _addImageGroup(spectrumMultiItemInfo, S);
                    SfFormattingHelper.AddHeadingParagraph(S, 3, "ERP Images");
                    _addMultiImageAndTagTable(erpImageMultiItemInfo, S);
                    //--ERSP
                    if (!string.IsNullOrEmpty(erpErspImagePath) && File.Exists(erpErspImagePath))
                    {
                        // The ERSP topography is optional. The time-frequency table that follows
                        // is added whether or not the topography exists.
                        SfFormattingHelper.AddHeadingParagraph(S, 3, "ERSP Topography 300-500 ms, 0-60 Hz");
                        using (var erspErspstream = new FileStream(erpErspImagePath, FileMode.Open))
                            _addPageWidthPicture(S, erspErspstream);
                    }
                    SfFormattingHelper.AddHeadingParagraph(S, 3, "ERSP Time Frequency Images");
                    _addMultiImageAndTagTable(erspImageMultiItemInfo, S);
                    //--ITC
                    SfFormattingHelper.AddHeadingParagraph(S, 3, "Inter Trial Coherence (ITC)");
                    if (!string.IsNullOrEmpty(erpItcImagePath) && File.Exists(erpItcImagePath))
                    {
                        SfFormattingHelper.AddHeadingParagraph(S, 3, "ITC Topography 300-500 ms, 0-60 Hz");
                        using (var erpItcstream = new FileStream(erpItcImagePath, FileMode.Open))
                            _addPageWidthPicture(S, erpItcstream);
                    }
                    SfFormattingHelper.AddHeadingParagraph(S, 3, "ITC Time Frequency Images");
                    _addMultiImageAndTagTable(itcImageMultiItemInfo, S);
                }
            }
            {//Clinical Profiles
                SfFormattingHelper.AddHeadingParagraph(S).AppendText("Clinical Profiles");
                // With a null or empty summary list, only the "Clinical Profiles" heading is
                // written.
                if (reportSettings.NFAISummaries?.Count > 0)
                {
                    foreach (var item in reportSettings.NFAISummaries)
                    {
                        // Null entries are skipped here.
                        if (item == null) continue;
                        SfFormattingHelper.AddHeadingParagraph(S, 2).AppendText(item.NFProfileAssistantType.ToString());
                        // The key is found because the lookup table was filled from this same list
                        // at the start of the method.
                        var profileCompareImageFileName = profileScoreComparisonImagePaths[item.NFProfileAssistantType];
                        // The profile comparison image must exist, because it is opened with
                        // FileMode.Open and no existence check. Without it, FileNotFoundException
                        // ends report generation.
                        using (var imageStream = new FileStream(profileCompareImageFileName, FileMode.Open))
                        {
                            _addPageWidthPicture(S, imageStream);
                            // The summary markdown goes in right after the profile image, while
                            // the image stream is still open inside the using block.
                            await _wordDocument.InsertMarkdownIntoDocument(item.SummaryText);
                            // Null-conditional access treats a missing recommendation object the
                            // same as empty text. The protocol sub-section is written only when at
                            // least one recommendation kind has content.
                            var hasNFB = !string.IsNullOrEmpty(item.NFBRecommendation?.RecommendationHtml);
                            var hasStim = !string.IsNullOrEmpty(item.StimRecommendation?.RecommendationFormatted);
                            if (hasNFB || hasStim)
                            {
                                SfFormattingHelper.AddHeadingParagraph(S, 3).AppendText("Protocol Recommendations");
                                // The two flags are passed on, so the helper can write only the
                                // recommendation kinds that are present. Their headings use level
                                // 4, below this level-3 heading.
                                await _addProtocolRecommendationSection(item, hasNFB, hasStim, _wordDocument, S, 4);
                            }
                        }
                    }
                }
            }
            //--
            S = _wordDocument.AddSection();
            // The NewPage break starts References on a fresh page after all preceding content.
            S.BreakCode = SectionBreakCode.NewPage;
            //--
            SfFormattingHelper.AddHeadingParagraph(S).AppendText("References");
            // References go into the new section, after which the whole report is saved to the
            // output file name.
            _addReferences(S);
            //--
            _saveQuantitativeReport(outputFileName);
        }

        // Comparison report: Patient Information table without "Baseline
        // Event Time" (which is single-assessment-specific).
        // For longitudinal comparison, we show only demographics that
        // apply across the comparison.
        private void _addComparisonPatientInformationTable(IWSection section, AIComparisonReportSettings reportSettings)
        {
            // The table is created before its cells are sized. ResetCells then fixes it at eight
            // rows of label and value.
            IWTable table = section.AddTable();
            // 8 rows (no Baseline Event Time row)
            table.ResetCells(8, 2);
            // rowIndex is incremented only after each value cell is written. The label and value
            // for one row therefore share the same index, and the last row ends at index 7.
            int rowIndex = 0;
            // RecordingInfo may be null. Each value uses null-conditional access and falls back to
            // an empty string.
            var gen = reportSettings.RecordingInfo;

            _addText2Table(table[rowIndex, 0], "Patient Name");
            _addText2Table(table[rowIndex++, 1], gen?.FullName ?? string.Empty);

            _addText2Table(table[rowIndex, 0], "Patient ID");
            // With a null gen, the ToString call is skipped and the ?? fallback gives an empty
            // cell.
            _addText2Table(table[rowIndex++, 1], gen?.PatientID.ToString() ?? string.Empty);

            _addText2Table(table[rowIndex, 0], "Date Of Birth");
            // The date of birth uses the long date pattern, like the generation date.
            _addText2Table(table[rowIndex++, 1], gen?.DOB.ToString("D") ?? string.Empty);

            _addText2Table(table[rowIndex, 0], "Age at Test Date");
            // This value comes straight from the settings, not from RecordingInfo, so it has no
            // null fallback.
            _addText2Table(table[rowIndex++, 1], reportSettings.PatientAgeAtRecording.ToString("D"));

            // BaselineEventTime REMOVED — not meaningful in comparison context

            _addText2Table(table[rowIndex, 0], "Gender");
            _addText2Table(table[rowIndex++, 1], gen?.Gender ?? string.Empty);

            _addText2Table(table[rowIndex, 0], "Handedness");
            // An empty or "0" handedness shows as "Unknown". With a null gen, IsNullOrEmpty is
            // true and short-circuits before gen.Handedness is read.
            _addText2Table(table[rowIndex++, 1],
                string.IsNullOrEmpty(gen?.Handedness) || gen.Handedness == "0" ? "Unknown" : gen.Handedness);

            _addText2Table(table[rowIndex, 0], "Ethnicity");
            _addText2Table(table[rowIndex++, 1], gen?.Ethnicity ?? string.Empty);

            _addText2Table(table[rowIndex, 0], "Clinical Presentation and Observations");
            // The final row uses rowIndex without incrementing it, which fills row 7 of the eight
            // rows.
            _addText2Table(table[rowIndex, 1], reportSettings.DiagnosticInformation?.ClinicalObservations ?? string.Empty);
        }

        // Comparison report: Recording Information table without
        // "Date Recorded" / "Date Range" rows (event-specific, belongs to
        // individual reports only).
        private void _addComparisonRecordingInformationTable(
            IWSection section,
            AIComparisonReportSettings reportSettings,
            string ecHeartRatePlotPath)
        {
            // The three rows are, in order: recordings used, montage type and heart rate data.
            IWTable table = section.AddTable();
            // 3 rows instead of 5 (removed Date Recorded + Date Range)
            table.ResetCells(3, 2);

            // Each selected recording type appends its name plus ", ". For example, EC and ERP
            // selected give "Eyes Closed, ERP, ".
            string recordingTypesUsed = string.Empty;
            if (reportSettings.ECSelected) recordingTypesUsed += "Eyes Closed, ";
            if (reportSettings.EOSelected) recordingTypesUsed += "Eyes Open, ";
            if (reportSettings.ERPSelected) recordingTypesUsed += "ERP, ";
            // The last two characters are removed only when something was appended, so "Eyes
            // Closed, ERP, " becomes "Eyes Closed, ERP". With nothing selected the string stays
            // empty and Remove is never called with a negative index.
            if (!string.IsNullOrEmpty(recordingTypesUsed))
                recordingTypesUsed = recordingTypesUsed.Remove(recordingTypesUsed.Length - 2);

            _addText2Table(table[0, 0], "Recordings Used");
            _addText2Table(table[0, 1], recordingTypesUsed);

            _addText2Table(table[1, 0], "Montage Type");
            _addText2Table(table[1, 1], reportSettings.MontageType.ToString());

            // Only the file's existence is checked, not its contents. The same path decides
            // whether the HRV plot is inserted in the report body.
            bool heartRateExists = File.Exists(ecHeartRatePlotPath);
            _addText2Table(table[2, 0], "Heart Rate Data");
            _addText2Table(table[2, 1], heartRateExists ? "Detected" : "Not Detected");
        }
    }
}
