/*
 * Builds AI profiling reports from cloud profiler results and EEG recording files, then hands the
 * assembled settings to PowerReportSf to render. GenerateReportAsync drives the single-assessment
 * path. _generateReportImagesAndSettingsHeadless renders score and feature gauges to PNG through
 * _gaugeRenderTargetBitmap, calls _createNfxReportSetting once per EC or EO recording to compute
 * power head maps, and gathers everything into one AISingleReportSettings, after which the
 * per-recording report folders are deleted. GenerateComparisonReportAsync fills an
 * AIComparisonReportSettings from comparison output without rendering images, and both paths start
 * from _createAIReportSettingsWithTemplate. GetERPTargetingPairs picks the electrode pairs the
 * single report takes, and the CSV helpers copy profile result files between folders.
 */
using Zalbezo.Common.Services.DSP;
using Zalbezo.CoreUtils.Enums;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Markers;
using Nordenix.Arction.Control.Models.HeadMaps;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Consts;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.Cloud.Enums;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Consts;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.AIProfilingReport;
using Nordenix.Common.WPF.Models.AIReportComparison;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.NFFile;
using MelroTor.Presenter.Models;
using MelroTor.Scenarios.Document;
using MelroTor.Scenarios.Document.Calculators;
using Nordenix.PowerReportSfNet5;
using Nordenix.Report;
using NordeNix.Common.ML2Wrapper.MagicProfiler;
using Syncfusion.UI.Xaml.Gauges;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Nordenix.Common.WPF.Helpers;

/// <summary>
/// Every member is static, so no instance state is shared between calls; all per-report state lives
/// in the settings objects each call builds.
/// </summary>
public class AIProfilingReportHelper
{
    #region Methods

    /// <summary>
    /// Starts from whatever report template the settings service returns for T and overwrites its
    /// title and patient block. When patientInformation is null, RecordingInfo is explicitly set to
    /// null rather than left as the template had it, so a report without a patient carries no
    /// patient fields.
    /// </summary>
    private static T _createAIReportSettingsWithTemplate<T>(ICommonSettingsService settingsService, PatientInformation? patientInformation) where T : ReportSettings, new()
    {
        RecordingDetails? recordingDetails = null;
        if (patientInformation != null)
        {
            recordingDetails = new RecordingDetails
            {
                PatientFirstName = patientInformation.FirstName,
                PatientLastName = patientInformation.LastName,
                DOB = patientInformation.DateOfBirth,
                Gender = patientInformation.Gender,
                Ethnicity = patientInformation.Ethnicity,
                Handedness = patientInformation.Handedness,
                PatientID = patientInformation.PatientId
            };
        }
        // The returned template object is modified in place and handed back; both report paths
        // call this before filling in their own fields.
        var commonReportSettings = settingsService.GetReportSettings<T>();
        commonReportSettings.ReportTitle = settingsService.ReportTitle;
        commonReportSettings.RecordingInfo = recordingDetails;
        return commonReportSettings;
    }

    /// <summary>
    /// Creates the report and image folders, renders gauge PNGs for each available score and EC
    /// feature, computes EC and EO head-map settings, fixes the file paths for ERP and plot images,
    /// and packs them into one AISingleReportSettings. A recording whose path is null or empty
    /// skips its section entirely, and the Include flags record which sections were requested.
    /// </summary>
    private static async Task<AISingleReportSettings> _generateReportImagesAndSettingsHeadless(
        ICommonSettingsService settingsService,
        MontageOptions montageOptions,
        PatientInformation? patientInformation,
        AIHttpProtocolWorkflowResult aiHttpProtocolWorkflowResult,
        ERPTaskMetaDataResult? erpTaskMetaDataResult,
        string? eoFilePath,
        string? ecFilePath,
        string? erpFilePath,
        string reportFilePath,
        int patientAgeAtRecording,
        Zalbezo.Common.Inverse.Targeting.TargetingPair maxPowerPairFrontal,
        Zalbezo.Common.Inverse.Targeting.TargetingPair maxPowerPairTemporal,
        DiagnosticInformationDto? diagnosticInformation)
    {
        // reportFilePath must include a folder; the report itself, the images subfolder and every
        // TIFF path below are placed in or under that folder.
        var reportDirPath = Path.GetDirectoryName(reportFilePath)!;

        // Either value may be null; reads of their members below go through null checks or
        // null-conditional access.
        var cloudProfilerResult = aiHttpProtocolWorkflowResult.CloudResult;
        var nfAISummaries = aiHttpProtocolWorkflowResult.NFAISummaries;
        string reportImagesDirPath;

        try
        {
            if (!Directory.Exists(reportDirPath))
                Directory.CreateDirectory(reportDirPath);

            // Gauge PNGs go into a subfolder derived from the report folder, while the TIFF plot
            // paths below sit directly in the report folder; both folders are created up front so
            // the FileStreams opened later never hit a missing directory.
            reportImagesDirPath = CommonPathConst.AIReportImagesDirPath(reportDirPath);
            if (!Directory.Exists(reportImagesDirPath))
                Directory.CreateDirectory(reportImagesDirPath);
        }
        catch (Exception)
        {
            throw;
        }

        // Initialised here only so the variable can be returned after the delegate below replaces
        // it.
        var reportSettings = new AISingleReportSettings();
        // Feature gauges (PDR and alpha asymmetry) and profile score gauges are kept in separate
        // lists that become AIFeaturesResult and AIProfilesResult; each list keeps the order in
        // which entries are added below.
        var aiFeaturesInformations = new List<AIImageResultInformation>();
        var aiProfilesInformations = new List<AIImageResultInformation>();

        try
        {
            // Every WPF object below (SfCircularGauge, brushes, RenderTargetBitmap,
            // PngBitmapEncoder) is created and used inside this delegate, as WPF visuals are bound
            // to the thread that created them; the awaited head-map work in
            // _createNfxReportSetting is also started from here.
            await WpfExecution.RunAsync(async () =>
            {
                // One adapter is reused for EC and then EO; each _createNfxReportSetting call
                // loads its own file into it, so those calls have to stay sequential.
                var aiAdapter = new NFXDocumentAdapter(new ADSPService());
                ReportSettings? ecReportSettings = null;
                bool isEcCleanDataUsed = false;
                ReportSettings? eoReportSettings = null;
                bool isEoCleanDataUsed = false;
                // Empty strings, not null, mark sections that are absent; they are copied into the
                // settings unchanged.
                string ecCombinedSpectrumImagePath = string.Empty;
                string eoCombinedSpectrumImagePath = string.Empty;
                string erpCombinedSpectrumImagePath = string.Empty;
                string erpReactionTimesImgPath = string.Empty;
                string ecEEGPlotImagePath = string.Empty;
                string eoEEGPlotImagePath = string.Empty;
                string erpEEGPlotImagePath = string.Empty;
                // Six bands split the 0–100 profile-score scale into roughly 16.7-point steps from
                // green to red; for example a score of 45 falls in the 33–50 yellow band and a
                // score of 90 in the red band.
                var colorRanges = new List<CircularRange>
                {
                    new() { StartValue = 0, EndValue = 17, Stroke = new SolidColorBrush(Colors.Green) },
                    new() { StartValue = 17, EndValue = 33, Stroke = new SolidColorBrush(Colors.GreenYellow) },
                    new() { StartValue = 33, EndValue = 50, Stroke = new SolidColorBrush(Colors.Yellow) },
                    new() { StartValue = 50, EndValue = 66, Stroke = new SolidColorBrush(Colors.Orange) },
                    new() { StartValue = 66, EndValue = 83, Stroke = new SolidColorBrush(Colors.OrangeRed) },
                    new() { StartValue = 83, EndValue = 100, Stroke = new SolidColorBrush(Colors.Red) }
                };
                // Without Scores no profile gauges are produced at all. Each score below is then
                // checked on its own, and a NaN score yields neither an image nor a list entry, so
                // the profiles list holds only the scores that were computed.
                if (cloudProfilerResult?.Scores != null)
                {
                    if (!double.IsNaN(cloudProfilerResult.Scores.DegenerativeScore))
                    {
                        // Each score block follows the same steps: render the gauge, encode it as
                        // a single-frame PNG, write it (FileMode.Create replaces an older file of
                        // the same name), then add an entry pairing the image with the first
                        // summary of the matching assistant type. That summary is null when none
                        // matches or the summary list is null.
                        var degenerativeScoreImage = _gaugeRenderTargetBitmap(cloudProfilerResult.Scores.DegenerativeScore, string.Empty, 0, 100, colorRanges);
                        var degenerativeScoreImagePath = Path.Combine(reportImagesDirPath, "ZalbezoDegenerativeGauge.png");
                        using (var degenerativeScoreFileStream = new FileStream(degenerativeScoreImagePath, FileMode.Create))
                        {
                            var degenerativeScoreEncoder = new PngBitmapEncoder();
                            degenerativeScoreEncoder.Frames.Add(BitmapFrame.Create(degenerativeScoreImage));
                            degenerativeScoreEncoder.Save(degenerativeScoreFileStream);
                        }
                        // The eight score blocks add entries in a fixed order (Degenerative,
                        // Developmental, ADHD, Mood, PTSD, Personality, Substance, TBI), and
                        // AIProfilesResult receives them in that order.
                        aiProfilesInformations.Add(new AIImageResultInformation { FilePath = degenerativeScoreImagePath, NFAISummary = nfAISummaries?.FirstOrDefault(sum => sum.NFProfileAssistantType == NFProfileAssistantType.Degenerative), Title = "Degenerative Score" });
                    }

                    if (!double.IsNaN(cloudProfilerResult.Scores.DevelopmentalScore))
                    {
                        var developmentalScoreImage = _gaugeRenderTargetBitmap(cloudProfilerResult.Scores.DevelopmentalScore, string.Empty, 0, 100, colorRanges);
                        var developmentalScoreImagePath = Path.Combine(reportImagesDirPath, "DevelopmentalGauge.png");
                        using (var developmentalScoreFileStream = new FileStream(developmentalScoreImagePath, FileMode.Create))
                        {
                            var developmentalScoreEncoder = new PngBitmapEncoder();
                            developmentalScoreEncoder.Frames.Add(BitmapFrame.Create(developmentalScoreImage));
                            developmentalScoreEncoder.Save(developmentalScoreFileStream);
                        }
                        aiProfilesInformations.Add(new AIImageResultInformation { FilePath = developmentalScoreImagePath, NFAISummary = nfAISummaries?.FirstOrDefault(sum => sum.NFProfileAssistantType == NFProfileAssistantType.Developmental), Title = "Developmental Score" });
                    }

                    if (!double.IsNaN(cloudProfilerResult.Scores.ADHDScore))
                    {
                        var adhdScoreImage = _gaugeRenderTargetBitmap(cloudProfilerResult.Scores.ADHDScore, string.Empty, 0, 100, colorRanges);
                        var adhdScoreImagePath = Path.Combine(reportImagesDirPath, "ADHDGauge.png");
                        using (var adhdScoreFileStream = new FileStream(adhdScoreImagePath, FileMode.Create))
                        {
                            var adhdScoreEncoder = new PngBitmapEncoder();
                            adhdScoreEncoder.Frames.Add(BitmapFrame.Create(adhdScoreImage));
                            adhdScoreEncoder.Save(adhdScoreFileStream);
                        }
                        aiProfilesInformations.Add(new AIImageResultInformation { FilePath = adhdScoreImagePath, NFAISummary = nfAISummaries?.FirstOrDefault(sum => sum.NFProfileAssistantType == NFProfileAssistantType.ADHD), Title = "ADHD Score" });
                    }

                    if (!double.IsNaN(cloudProfilerResult.Scores.MoodScore))
                    {
                        var moodScoreImage = _gaugeRenderTargetBitmap(cloudProfilerResult.Scores.MoodScore, string.Empty, 0, 100, colorRanges);
                        var moodScoreImagePath = Path.Combine(reportImagesDirPath, "MoodGauge.png");
                        using (var moodScoreFileStream = new FileStream(moodScoreImagePath, FileMode.Create))
                        {
                            var moodScoreEncoder = new PngBitmapEncoder();
                            moodScoreEncoder.Frames.Add(BitmapFrame.Create(moodScoreImage));
                            moodScoreEncoder.Save(moodScoreFileStream);
                        }
                        aiProfilesInformations.Add(new AIImageResultInformation { FilePath = moodScoreImagePath, NFAISummary = nfAISummaries?.FirstOrDefault(sum => sum.NFProfileAssistantType == NFProfileAssistantType.Mood), Title = "Mood Score" });
                    }

                    if (!double.IsNaN(cloudProfilerResult.Scores.PTSDScore))
                    {
                        var ptsdScoreImage = _gaugeRenderTargetBitmap(cloudProfilerResult.Scores.PTSDScore, string.Empty, 0, 100, colorRanges);
                        var ptsdScoreImagePath = Path.Combine(reportImagesDirPath, "PTSDGauge.png");
                        using (var ptsdScoreFileStream = new FileStream(ptsdScoreImagePath, FileMode.Create))
                        {
                            var ptsdScoreEncoder = new PngBitmapEncoder();
                            ptsdScoreEncoder.Frames.Add(BitmapFrame.Create(ptsdScoreImage));
                            ptsdScoreEncoder.Save(ptsdScoreFileStream);
                        }
                        aiProfilesInformations.Add(new AIImageResultInformation { FilePath = ptsdScoreImagePath, NFAISummary = nfAISummaries?.FirstOrDefault(sum => sum.NFProfileAssistantType == NFProfileAssistantType.PTSD), Title = "PTSD Score" });
                    }

                    if (!double.IsNaN(cloudProfilerResult.Scores.PersonalityScore))
                    {
                        var personalityScoreImage = _gaugeRenderTargetBitmap(cloudProfilerResult.Scores.PersonalityScore, string.Empty, 0, 100, colorRanges);
                        var personalityScoreImagePath = Path.Combine(reportImagesDirPath, "PersonalityGauge.png");
                        using (var personalityScoreFileStream = new FileStream(personalityScoreImagePath, FileMode.Create))
                        {
                            var personalityScoreEncoder = new PngBitmapEncoder();
                            personalityScoreEncoder.Frames.Add(BitmapFrame.Create(personalityScoreImage));
                            personalityScoreEncoder.Save(personalityScoreFileStream);
                        }
                        aiProfilesInformations.Add(new AIImageResultInformation { FilePath = personalityScoreImagePath, NFAISummary = nfAISummaries?.FirstOrDefault(sum => sum.NFProfileAssistantType == NFProfileAssistantType.Personality), Title = "Personality Disorder Score" });
                    }

                    if (!double.IsNaN(cloudProfilerResult.Scores.SubstanceScore))
                    {
                        var substanceScoreImage = _gaugeRenderTargetBitmap(cloudProfilerResult.Scores.SubstanceScore, string.Empty, 0, 100, colorRanges);
                        var substanceScoreImagePath = Path.Combine(reportImagesDirPath, "SubstanceGauge.png");
                        using (var substanceScoreFileStream = new FileStream(substanceScoreImagePath, FileMode.Create))
                        {
                            var substanceScoreEncoder = new PngBitmapEncoder();
                            substanceScoreEncoder.Frames.Add(BitmapFrame.Create(substanceScoreImage));
                            substanceScoreEncoder.Save(substanceScoreFileStream);
                        }
                        aiProfilesInformations.Add(new AIImageResultInformation { FilePath = substanceScoreImagePath, NFAISummary = nfAISummaries?.FirstOrDefault(sum => sum.NFProfileAssistantType == NFProfileAssistantType.Substance), Title = "Substance Score" });
                    }

                    if (!double.IsNaN(cloudProfilerResult.Scores.TBIScore))
                    {
                        var tbiScoreImage = _gaugeRenderTargetBitmap(cloudProfilerResult.Scores.TBIScore, string.Empty, 0, 100, colorRanges);
                        var tbiScoreImagePath = Path.Combine(reportImagesDirPath, "TBIGauge.png");
                        using (var tbiScoreFileStream = new FileStream(tbiScoreImagePath, FileMode.Create))
                        {
                            var tbiScoreEncoder = new PngBitmapEncoder();
                            tbiScoreEncoder.Frames.Add(BitmapFrame.Create(tbiScoreImage));
                            tbiScoreEncoder.Save(tbiScoreFileStream);
                        }
                        aiProfilesInformations.Add(new AIImageResultInformation { FilePath = tbiScoreImagePath, NFAISummary = nfAISummaries?.FirstOrDefault(sum => sum.NFProfileAssistantType == NFProfileAssistantType.TBI), Title = "TBI Score" });
                    }
                }

                // The two EC TIFF paths are only named here; this method doesn't write them.
                // _createNfxReportSetting loads the EC file, computes head maps and reports
                // whether the marked clean segment was long enough to use.
                if (!string.IsNullOrEmpty(ecFilePath))
                {
                    ecCombinedSpectrumImagePath = Path.Combine(reportDirPath, "ECCombinedSpectrum.tiff");
                    ecEEGPlotImagePath = Path.Combine(reportDirPath, "ECEEGPlot.tiff");
                    (ecReportSettings, isEcCleanDataUsed) = await _createNfxReportSetting(settingsService, aiAdapter, montageOptions, ecFilePath);
                    // Alpha asymmetry bands are symmetric around zero on a −3 to 3 dB scale: below
                    // 1 dB in magnitude is green, 1–2 is yellow and 2–3 is red. This matches the
                    // ±2 dB limit quoted in the information text below.
                    var alphaAsymmetryRanges = new List<CircularRange>
                    {
                        new() { StartValue = -3, EndValue = -2, Stroke = new SolidColorBrush(Colors.Red) },
                        new() { StartValue = -2, EndValue = -1, Stroke = new SolidColorBrush(Colors.Yellow) },
                        new() { StartValue = -1, EndValue = 1, Stroke = new SolidColorBrush(Colors.Green) },
                        new() { StartValue = 1, EndValue = 2, Stroke = new SolidColorBrush(Colors.Yellow) },
                        new() { StartValue = 2, EndValue = 3, Stroke = new SolidColorBrush(Colors.Red) }
                    };
                    // PDR bands over 5–15 Hz: 9–11 is green, 8–9 and 11–12 are yellow, and the
                    // rest is red. For example 10.2 Hz lands in green and 7.5 Hz in red.
                    var pafRanges = new List<CircularRange>
                    {
                        new() { StartValue = 5, EndValue = 8, Stroke = new SolidColorBrush(Colors.Red) },
                        new() { StartValue = 8, EndValue = 9, Stroke = new SolidColorBrush(Colors.Yellow) },
                        new() { StartValue = 9, EndValue = 11, Stroke = new SolidColorBrush(Colors.Green) },
                        new() { StartValue = 11, EndValue = 12, Stroke = new SolidColorBrush(Colors.Yellow) },
                        new() { StartValue = 12, EndValue = 15, Stroke = new SolidColorBrush(Colors.Red) }
                    };
                    // The feature gauges need the cloud result even when EC data is present;
                    // without it the EC section contributes only its head-map settings.
                    if (cloudProfilerResult != null)
                    {
                        // The PDR gauge is rendered even when PAF is NaN. _gaugeRenderTargetBitmap
                        // then draws the scale with no needle and a NaN label, and the entry below
                        // swaps in the explanatory text.
                        var pafImage = _gaugeRenderTargetBitmap(cloudProfilerResult.PAF, "Hz", 5, 15, pafRanges);
                        var pafImagePath = Path.Combine(reportImagesDirPath, "PAF_Corcoran.png");
                        using (var pafFileStream = new FileStream(pafImagePath, FileMode.Create))
                        {
                            var pafEncoder = new PngBitmapEncoder();
                            pafEncoder.Frames.Add(BitmapFrame.Create(pafImage));
                            pafEncoder.Save(pafFileStream);
                        }

                        const string pafECMethodText = "The Posterior Dominant Rhythm (PDR) is calculated using the Corcoran method described in Corcoran et. al. (2018).";
                        // Used as the trailing text in the NaN case, so that entry has nothing
                        // after the superscript.
                        string pafECMethodText2 = string.Empty;
                        const string pafECMethodTextAfterOther = " The PDR reflects processing speed and serves as a developmental marker. By age 10–15, the PDR matures into the 8–12 Hz range; in seniority, it begins to decline by approximately 0.5 Hz per decade. ";
                        // A NaN PAF selects the "could not be calculated" text; any numeric PAF
                        // selects the method description followed by the maturation note.
                        if (double.IsNaN(cloudProfilerResult.PAF))
                        {
                            const string noPDREC = "For some recordings, The Posterior Dominant Rhythm (PDR) can not be calculated just using the EC recording. This happened for this recording and PDR could not be calculated";
                            aiFeaturesInformations.Add(new AIImageResultInformation { FilePath = pafImagePath, InformationText = noPDREC, InformationTextAfterSuperscript = pafECMethodText2, Title = "Posterior Dominant Rhythm (PDR) (Corcoran Method)", Footnote = "Corcoran (2012). Toward a reliable, automated method of individual posterior (PDR) quantification. Psychophysiology, 55(7)" });
                        }
                        else
                        {
                            aiFeaturesInformations.Add(new AIImageResultInformation { FilePath = pafImagePath, InformationText = pafECMethodText, InformationTextAfterSuperscript = pafECMethodTextAfterOther, Title = "Posterior Dominant Rhythm (PDR) (Corcoran Method)", Footnote = "Corcoran (2012). Toward a reliable, automated method of individual posterior (PDR) quantification. Psychophysiology, 55(7)" });
                        }

                        // The EC/EO comparison gauge needs both recordings. It plots Alpha2 on the
                        // same 5–15 Hz bands and points at an extra figure, Alpha2Figure.tiff,
                        // beside the images folder, which this method doesn't write.
                        if (!string.IsNullOrEmpty(eoFilePath))
                        {
                            var paf2 = _gaugeRenderTargetBitmap(cloudProfilerResult.Alpha2, "Hz", 5, 15, pafRanges);
                            var paf2ImagePath = Path.Combine(reportImagesDirPath, "PAF_Ec_Eo.png");
                            using (var paf2FileStream = new FileStream(paf2ImagePath, FileMode.Create))
                            {
                                var paf2Encoder = new PngBitmapEncoder();
                                paf2Encoder.Frames.Add(BitmapFrame.Create(paf2));
                                paf2Encoder.Save(paf2FileStream);
                            }

                            var paf2Text = "The above image of the client’s The Posterior Dominant Rhythm (PDR) is calculated by comparing the Eyes Closed Recording to the Eyes Open Recording. The frequency tagged with the red line falls within the 6-14 Hz band and represents the maximum power increase from Eyes Open to Eyes Closed. The highest Eyes Closed peak is reported as the PDR. Corcoran Method and EC/EO comparison method should provide similar results. Review the above Power plot visually to verify the results.";
                            aiFeaturesInformations.Add(new AIImageResultInformation { FilePath = paf2ImagePath, AdditionalImageFilePath = Path.Combine(Directory.GetParent(reportImagesDirPath)!.FullName, "Alpha2Figure.tiff"), InformationText = paf2Text, Title = "Posterior Dominant Rhythm (PDR) (By Comparing EC and EO)" });
                        }

                        // Rendered whenever the cloud result exists, in dB on the −3 to 3 scale
                        // with the symmetric bands defined above.
                        var alphaAsymmetryImage = _gaugeRenderTargetBitmap(cloudProfilerResult.AlphaAsymmetry, "dB", -3, 3, alphaAsymmetryRanges);
                        var alphaAsymmetryImagePath = Path.Combine(reportImagesDirPath, "alpha_asymmetry.png");
                        using (var alphaAsymmetryFileStream = new FileStream(alphaAsymmetryImagePath, FileMode.Create))
                        {
                            var alphaAsymmetryEncoder = new PngBitmapEncoder();
                            alphaAsymmetryEncoder.Frames.Add(BitmapFrame.Create(alphaAsymmetryImage));
                            alphaAsymmetryEncoder.Save(alphaAsymmetryFileStream);
                        }

                        aiFeaturesInformations.Add(new AIImageResultInformation
                        {
                            FilePath = alphaAsymmetryImagePath,
                            Title = "Frontal Alpha Asymmetry",
                            InformationText = "Alpha asymmetry is calculated as the difference of logarithmic 8–12 Hz power between F3 and F4. An asymmetry of more than +2 dB or less than −2 dB is considered abnormal. (F3 − F4 → positive means left hemisphere higher in power.)"
                        });
                    }
                }

                // EO contributes only head-map settings and plot paths; no gauges are drawn from
                // it.
                if (!string.IsNullOrEmpty(eoFilePath))
                {
                    eoCombinedSpectrumImagePath = Path.Combine(reportDirPath, "EOCombinedSpectrum.tiff");
                    eoEEGPlotImagePath = Path.Combine(reportDirPath, "EOEEGPlot.tiff");
                    (eoReportSettings, isEoCleanDataUsed) = await _createNfxReportSetting(settingsService, aiAdapter, montageOptions, eoFilePath);
                }

                // Both values stay null when no ERP file was given, and IncludeErpResult is then
                // false as well.
                AIERPImageResultInformation? aiERPImageResultInformation = null;
                ERPReactionTimeStats? erpReactionTimeStats = null;
                if (!string.IsNullOrEmpty(erpFilePath))
                {
                    // The three brain-model views are written through ReportHelper before their
                    // paths are stored, using the frontal and temporal pairs passed in;
                    // GetERPTargetingPairs can supply these.
                    var stimulationTargetingUpImagePath = Path.Combine(reportDirPath, "stimulationTargetingUp.jpeg");
                    var stimulationTargetingSideImagePath = Path.Combine(reportDirPath, "stimulationTargetingSide.jpeg");
                    var stimulationTargetingBackImagePath = Path.Combine(reportDirPath, "stimulationTargetingBack.jpeg");
                    await ReportHelper.SaveStimulationBrainModelForAIReportERP(stimulationTargetingUpImagePath, stimulationTargetingSideImagePath, stimulationTargetingBackImagePath, maxPowerPairFrontal, maxPowerPairTemporal);
                    erpCombinedSpectrumImagePath = Path.Combine(reportDirPath, "ERPCombinedSpectrum.tiff");
                    erpEEGPlotImagePath = Path.Combine(reportDirPath, "ERPEEGPlot.tiff");
                    // Mutates the caller's ERP metadata object by adding two plot paths; the same
                    // object is later stored as ERPTaskMetaDataResult, so the paths travel with
                    // it.
                    if (erpTaskMetaDataResult != null)
                    {
                        erpTaskMetaDataResult.GoNoGoChannelPlotsImagePath = Path.Combine(reportDirPath, "Go_NoGo_ChannelPlots.tiff");
                        erpTaskMetaDataResult.ChannelERSPImagePath = Path.Combine(reportDirPath, "ChannelERSP.tiff");
                    }

                    // The PLV figures are expected in the parent of the images folder; this method
                    // only builds their paths.
                    aiERPImageResultInformation = new AIERPImageResultInformation
                    {
                        PLVPercentileFilePath = Path.Combine(Directory.GetParent(reportImagesDirPath)!.FullName, "PLVPercentile.tiff"),
                        PLVFrontalFilePath = Path.Combine(Directory.GetParent(reportImagesDirPath)!.FullName, "PLVFrontal.tiff"),
                        PLVTemporalFilePath = Path.Combine(Directory.GetParent(reportImagesDirPath)!.FullName, "PLVTemporal.tiff"),
                        StimulationBrainModelUpImagePath = stimulationTargetingUpImagePath,
                        StimulationBrainModelSideImagePath = stimulationTargetingSideImagePath,
                        StimulationBrainModelBackImagePath = stimulationTargetingBackImagePath
                    };

                    erpReactionTimesImgPath = Path.Combine(reportDirPath, "ERPReactionTimes.tiff");
                    // Null when there is no cloud result or the result carries no reaction-time
                    // stats.
                    erpReactionTimeStats = cloudProfilerResult?.ERPReactionTimeStats;
                }

                // These three paths are set whichever recordings were supplied. The CSV path
                // points into the AI profiles subfolder of the report folder and uses the same
                // session-features file name that CopyCsvFiles copies for a single report.
                var ecHRVImagePath = Path.Combine(reportDirPath, "ECHRVPlot.tiff");
                var aperiodicCurveFigurePath = Path.Combine(reportDirPath, "FOOOFFigure.tiff");
                var allFeaturesCsvPath = Path.Combine(reportDirPath, CommonCloudConsts.AIProfilesFolderName, CommonCloudConsts.SessionFeaturesFileName);

                try
                {
                    // Replaces the placeholder object created earlier; the outer method returns
                    // whatever this assignment left, and any exception while filling is rethrown
                    // instead of returning a partly filled object.
                    reportSettings = _createAIReportSettingsWithTemplate<AISingleReportSettings>(settingsService, patientInformation);

                    reportSettings.AIFeaturesResult = new AIImageResult { AIImageResultInformations = aiFeaturesInformations };
                    reportSettings.AIProfilesResult = new AIImageResult { AIImageResultInformations = aiProfilesInformations };
                    reportSettings.CloudProfilerResult = cloudProfilerResult;
                    reportSettings.MontageType = montageOptions.MontageType;
                    // The Include flags depend only on whether a file path was given, not on what
                    // was produced; for example an EC path without a cloud result still sets
                    // IncludeEcResult while adding no feature gauges.
                    reportSettings.IncludeEcResult = !string.IsNullOrEmpty(ecFilePath);
                    reportSettings.IncludeEoResult = !string.IsNullOrEmpty(eoFilePath);
                    reportSettings.IncludeErpResult = !string.IsNullOrEmpty(erpFilePath);
                    reportSettings.PatientAgeAtRecording = patientAgeAtRecording;
                    reportSettings.EcReportSettings = ecReportSettings;
                    reportSettings.EoReportSettings = eoReportSettings;
                    reportSettings.EcCleanDataUsed = isEcCleanDataUsed;
                    reportSettings.EoCleanDataUsed = isEoCleanDataUsed;
                    reportSettings.AIERPImageResult = aiERPImageResultInformation;
                    reportSettings.EcCombinedSpectrumImagePath = ecCombinedSpectrumImagePath;
                    reportSettings.EoCombinedSpectrumImagePath = eoCombinedSpectrumImagePath;
                    reportSettings.ErpCombinedSpectrumImagePath = erpCombinedSpectrumImagePath;
                    reportSettings.EoEEGPlotImagePath = eoEEGPlotImagePath;
                    reportSettings.EcEEGPlotImagePath = ecEEGPlotImagePath;
                    reportSettings.ErpEEGPlotImagePath = erpEEGPlotImagePath;
                    reportSettings.ERPTaskMetaDataResult = erpTaskMetaDataResult;
                    reportSettings.ERPReactionTimeStats = erpReactionTimeStats;
                    reportSettings.ERPReactionTimesImgPath = erpReactionTimesImgPath;
                    reportSettings.NFAISummaries = nfAISummaries;
                    reportSettings.AperiodicCurveFigurePath = aperiodicCurveFigurePath;
                    reportSettings.AllFeaturesCsvPath = allFeaturesCsvPath;
                    reportSettings.DiagnosticInformation = diagnosticInformation;
                    reportSettings.OverallProtocolRecommendations = aiHttpProtocolWorkflowResult.OverallProtocolRecommendations;
                    reportSettings.OverallSingleMeasureProtocolRecommendations = aiHttpProtocolWorkflowResult.OverallSingleMeasureProtocolRecommendations;
                    // True only when HRV features exist and HRVMissing is false; a null cloud
                    // result or null features make the lifted comparison evaluate to false.
                    reportSettings.ECHRVExists = cloudProfilerResult?.ECHRVFeatures?.HRVMissing == false;
                    reportSettings.ECHRVImagePath = ecHRVImagePath;
                    reportSettings.Conclusion = aiHttpProtocolWorkflowResult.Conclusion;
                    reportSettings.Impression = aiHttpProtocolWorkflowResult.Impression;
                    reportSettings.AICharts = aiHttpProtocolWorkflowResult.AICharts;
                    reportSettings.MaxPowerPairFrontal = maxPowerPairFrontal;
                    reportSettings.MaxPowerPairTemporal = maxPowerPairTemporal;
                }
                catch (Exception exception)
                {
                    // The failure is written to the console and to the diagnostics log before
                    // rethrowing, so the caller still receives it.
                    Console.WriteLine(exception);
                    await NordenixLogHelper.LogForDiagnosticsAsync(exception, "BuildAIReportSettingsAsync Error");
                    throw;
                }
            });
            // Read after the awaited delegate has finished, which is what makes the replacement
            // made inside it visible here.
            return reportSettings;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Renders a 300×200 half-circle Syncfusion gauge off-screen and returns it as a 96 DPI bitmap.
    /// The value is printed with two decimals followed by the unit, and NaN produces no needle. The
    /// scale starts at 180 degrees and sweeps 180, so startValue sits at one end of the arc and
    /// endValue at the other.
    /// </summary>
    private static RenderTargetBitmap _gaugeRenderTargetBitmap(double value, string unit, int startValue, int endValue, List<CircularRange> circularRanges)
    {
        // Create a SfCircularGauge
        var sfCircularGauge = new SfCircularGauge { Width = 300, Height = 200 };

        // Create an annotation for the gauge
        var textblock = new TextBlock()
        {
            Text = value.ToString("F2") + " " + unit,
            FontWeight = FontWeights.Bold,
            FontSize = 15,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Bottom
        };

        var gaugeAnnotation = new GaugeAnnotation { Content = textblock, Angle = 270, Offset = 1 };
        var annotations = new CircularGaugeAnnotationCollection { gaugeAnnotation };
        sfCircularGauge.Annotations = annotations;
        // Create a circular scale
        var numberOfIntervals = endValue - startValue;
        // Aims for about ten labelled steps using integer division, with a floor of 1 for spans
        // under ten. For example 0..100 gives a span of 100 and an interval of 10, 5..15 gives
        // 10/10 = 1, −3..3 gives a span of 6 and an interval of 1, and 25 would give 2.
        var interval = numberOfIntervals < 10 ? 1 : numberOfIntervals / 10;
        var circularScale = new CircularScale
        {
            RimStroke = new SolidColorBrush(Colors.LightGray),
            RimStrokeThickness = 20,
            LabelPosition = LabelPosition.Inside,
            StartValue = startValue,
            EndValue = endValue,
            Interval = interval,
            StartAngle = 180,
            SweepAngle = 180,
            // Define tick settings
            MajorTickSettings = new MajorTickSetting
            {
                StrokeThickness = 1,
                Length = 10
            },
            MinorTickSettings = new MinorTickSetting
            {
                StrokeThickness = 1,
                Length = 5
            }
        };

        // Add pointer and range to the gauge
        foreach (var circularRange in circularRanges)
        {
            // The caller's list decides band bounds and colours; ranges are added in the order
            // given.
            circularScale.Ranges.Add(circularRange);
        }

        // With NaN the pointer collection is cleared to null, so no needle is drawn and the label
        // shows the NaN text.
        if (double.IsNaN(value))
        {
            circularScale.Pointers = null;
        }
        else
        {
            var pointer = new CircularPointer
            {
                PointerType = PointerType.NeedlePointer,
                Value = value,
                NeedleLengthFactor = 0.5,
                NeedlePointerType = NeedlePointerType.Arrow,
                PointerCapDiameter = 12,
                NeedlePointerStroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#757575")!,
                KnobFill = (SolidColorBrush)new BrushConverter().ConvertFrom("#757575")!, 
                KnobStroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#757575")!, 
                NeedlePointerStrokeThickness = 7
            };
            // Adds the single arrow needle, drawn in one grey for stroke, knob fill and knob
            // outline, to the scale's pointer collection.
            circularScale.Pointers.Add(pointer);
        }

        sfCircularGauge.Scales.Add(circularScale);

        // Render the gauge to a DrawingVisual
        var visual = new DrawingVisual();
        // The gauge is never placed in a window, so it is laid out by hand. Measuring against
        // unbounded space returns its fixed 300×200 desired size, Arrange at that size sets
        // ActualWidth and ActualHeight, and UpdateLayout completes pending layout before the
        // control is painted through a VisualBrush into the DrawingVisual.
        using (var drawingContext = visual.RenderOpen())
        {
            sfCircularGauge.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            sfCircularGauge.Arrange(new Rect(sfCircularGauge.DesiredSize));

            sfCircularGauge.UpdateLayout();
            sfCircularGauge.RenderSize = new System.Windows.Size(300, 200);
            sfCircularGauge.InvalidateVisual();
            drawingContext.DrawRectangle(new VisualBrush(sfCircularGauge), null, new System.Windows.Rect(new Point(), new System.Windows.Size(300, 200)));
        }

        // Create a RenderTargetBitmap and render the gauge
        var rtb = new RenderTargetBitmap((int)sfCircularGauge.ActualWidth, (int)sfCircularGauge.ActualHeight, 96, 96, PixelFormats.Pbgra32);
        // The bitmap's size comes from ActualWidth and ActualHeight, which the Arrange call fixed
        // at 300×200; rendering the DrawingVisual captures the VisualBrush copy of the gauge.
        rtb.Render(visual);
        return rtb;
    }

    /// <summary>
    /// Loads one NFX recording into the shared adapter and runs power analysis over either its
    /// "Clean"-marked data or the whole recording. It then writes absolute and, when available,
    /// z-score head maps into that recording's report folder. It returns a ReportSettings holding
    /// their image information together with a flag that tells whether clean data was used.
    /// </summary>
    private static async Task<(ReportSettings, bool)> _createNfxReportSetting(ICommonSettingsService settingsService, NFXDocumentAdapter adapter, MontageOptions montageOptions, string nfxFilePath)
    {
        var reportSettings = new ReportSettings();
        adapter.FromNFXDocumentFilePath(nfxFilePath);
        var markerLabels = adapter.GetMarkers();
        // Only the "Clean" marker is selected; the model serves only to feed its marker Ids into
        // the index lookup below.
        var item = new ShowOnlySelectedMarkersModel()
        {
            SelectedMarkers = new List<MarkerModel> { new(adapter.SamplingRate) { Id = "Clean", Name = "Clean", IsViewSelected = true } }
        };
        var selectedMarkerLabelIndices = new Zalbezo.CoreUtils.Helpers.EquatableList<int>();
        foreach (var selectedMarkerModel in item.SelectedMarkers)
        {
            // FindIndex returns −1 when no label is named "Clean"; the index list is used only
            // inside the branch below, which runs only when clean marker data is reported.
            selectedMarkerLabelIndices.Add(markerLabels.FindIndex(m => m.Name.Equals(selectedMarkerModel.Id)));
        }

        // Whether a clean-only attempt is made at all depends on this check for "Clean" marker
        // data.
        var isBreaksMarkerExist = adapter.HasMarkerData(new NFMarkerLabel { Name = "Clean" });
        var isCleanDataUsed = false;
        var isBreaksDataExistAndEnough = false;
        // The same default filter options are used for the clean attempt and for the fallback.
        var filteringOptions = BasicFilteringOptions.DefaultOptions();
        if (isBreaksMarkerExist)
        {
            adapter.SetSeazonedData(new SeazonedDataOptions { FilteringOptions = filteringOptions, MontageSettings = montageOptions, MarkerLabelIndices = selectedMarkerLabelIndices });
            // Clean data counts only when the first array returned has at least SamplingRate ×
            // AIReportMinCleanDataSec samples. For example, at 250 Hz with a 60 s minimum, 15,000
            // samples are needed, and 12,000 falls back to the full recording.
            isBreaksDataExistAndEnough = adapter.GetSeazonedData(false)[0].Length >= (adapter.SamplingRate * settingsService.AIReportMinCleanDataSec);
            isCleanDataUsed = isBreaksDataExistAndEnough;
        }

        if (!isBreaksDataExistAndEnough)
        {
            // The fallback reapplies the data settings with no marker selection, so power analysis
            // covers the whole recording and isCleanDataUsed stays false.
            adapter.SetSeazonedData(new SeazonedDataOptions { FilteringOptions = filteringOptions, MontageSettings = montageOptions, MarkerLabelIndices = null });
        }

        var powerAnalysisCalculator = new PowerAnalysisCalculator(adapter);
        // The token source is created inline and never kept, so nothing can cancel the
        // calculation.
        powerAnalysisCalculator.Calculate(null, new ADSPService(), new CancellationTokenSource());
        var patientInformation = adapter.GetPatientInformation();
        // Z-score maps need both the settings switch and availability for this recording's device,
        // condition, age and gender. When the switch is off, short-circuit evaluation skips the
        // availability check.
        var zScoreAvailabilityForSelectedParameters = settingsService.IsIncludeZScoreReport && ZScoreHelper.GetZScoreAvailabilityForSelectedParameters(out _, adapter.IsQ21Recording, adapter.DeviceType, adapter.Condition, adapter.PatientAgeAtRecording, patientInformation.Gender, new PolyGraphFilteringAndMontageOptions {FilteringSettings = BasicFilteringOptions.DefaultOptions(), MontageSettings = montageOptions.DeepCopy() });
        var customHeadMapTypes = new List<CustomHeadMapSubType> { CustomHeadMapSubType.Absolute };
        if (zScoreAvailabilityForSelectedParameters)
            customHeadMapTypes.Add(CustomHeadMapSubType.ZScore);
        var headMapDataList = new List<HeadMapDataDto>();
        var montageType = montageOptions.MontageType;
        var channelViewType = montageOptions.OutputSetting.OutputView;
        // Adds one entry per head-map type and sub type. With z-scores available each type gets an
        // absolute and a z-score entry, otherwise only the absolute one; for example 5 types give
        // 10 or 5 entries. Only the ZScore sub type is normalised.
        foreach (var customHeadMapType in Enum.GetValues(typeof(CustomHeadMapType)).Cast<CustomHeadMapType>())
        {
            foreach (var customHeadMapSubType in customHeadMapTypes)
            {
                var withNormalization = customHeadMapSubType == CustomHeadMapSubType.ZScore;
                var headMapType = customHeadMapType.GetHeadMapType();
                // The final argument to GetHeadMaps compares the gender text with the name of
                // GenderType.Male, so any other value, including null, counts as not male.
                headMapDataList.Add(new HeadMapDataDto
                {
                    CustomSubType = customHeadMapSubType,
                    HeadMapType = headMapType,
                    Data = HeadMapHelper.GetHeadMaps(
                        headMapType,
                        withNormalization,
                        true,
                        powerAnalysisCalculator,
                        adapter.GetZScoreCondition(),
                        montageType,
                        adapter.PatientAgeAtRecording,
                        settingsService.ZScoreRange,
                        settingsService.UseGenderAwareZScores,
                        patientInformation.Gender == Zalbezo.Common.DataTypes.Enums.GenderType.Male.ToString())
                });
            }
        }

        // Head maps go into this recording's own report folder, which GenerateReportAsync deletes
        // for EC and EO files once the AI report is generated. The save finishes before
        // IncludeResults gathers head-map image information below.
        await WpfExecution.RunAsync(async () =>
        {
            await ReportHelper.SaveHeadlessHeadMaps(
                includeZScore: zScoreAvailabilityForSelectedParameters,
                channelViewType,
                headMapDataList: headMapDataList,
                reportDirPath: CommonPathConst.ReportDirPath(nfxFilePath),
                legendBoxfolderPath: CommonPathConst.ReportZScoreLegendBoxFolderPath(nfxFilePath),
                legendBoxfileName: CommonPathConst.ReportZScoreLegendBoxPath(nfxFilePath),
                settingsService.ZScoreRange,
                settingsService.ZScoreNormalRange,
                settingsService.ZScoreNormalRangeColor
            );
        });

        // Only the three head-map image sets are kept from IncludeResults; its first out value is
        // discarded.
        MultipleReportHelper.IncludeResults(settingsService, nfxFilePath, adapter, powerAnalysisCalculator, montageOptions, out _, out var headMapsImageInformation, out var zScoredHeadMapsImageInformation, out var zScoredMagnitudeHeadMapsImageInformation);
        reportSettings.HeadMaps = headMapsImageInformation;
        reportSettings.ZScoredHeadMaps = zScoredHeadMapsImageInformation;
        reportSettings.ZScoredSummaryHeadMaps = zScoredMagnitudeHeadMapsImageInformation;
        // The legend-box path is the same one passed as legendBoxfileName to the save call above.
        reportSettings.ZScoredSummaryLegendBoxPath = CommonPathConst.ReportZScoreLegendBoxPath(nfxFilePath);
        return (reportSettings, isCleanDataUsed);
    }

    #endregion

    /// <summary>
    /// Chooses stimulation targeting pairs for the ERP report. By default both outputs are the
    /// first pair from the targeting data, which is null when there are none. When an ERP PAC/PLV
    /// result exists, each output becomes the pair with the highest power at the frontal or the
    /// temporal ROI respectively.
    /// </summary>
    public static void GetERPTargetingPairs(CloudProfilerResult? cloudResult, out Zalbezo.Common.Inverse.Targeting.TargetingPair maxPowerPairFrontal, out Zalbezo.Common.Inverse.Targeting.TargetingPair maxPowerPairTemporal)
    {
        var targetingHelper = new Zalbezo.Common.Inverse.Targeting.TargetingHelper();
        var pairs = targetingHelper.GetTargetingData().Pairs;
        maxPowerPairFrontal = pairs.FirstOrDefault()!;
        maxPowerPairTemporal = pairs.FirstOrDefault()!;
        if (cloudResult?.ErpPacPlvResult != null)
        {
            maxPowerPairFrontal = pairs.MaxBy(p => p.Powers[cloudResult.ErpPacPlvResult.FrontalROI])!;
            maxPowerPairTemporal = pairs.MaxBy(p => p.Powers[cloudResult.ErpPacPlvResult.TemporalROI])!;
            // When the two pairs share an electrode in opposite positions, the temporal pair's
            // electrodes are swapped so the shared electrode sits in the same slot. For example,
            // frontal (A,B) with temporal (C,A) turns the temporal pair into (A,C).
            if (maxPowerPairFrontal.Electrode1.Equals(maxPowerPairTemporal.Electrode2) || maxPowerPairFrontal.Electrode2.Equals(maxPowerPairTemporal.Electrode1))
            {
                var temp = maxPowerPairTemporal.Electrode2;
                maxPowerPairTemporal.Electrode2 = maxPowerPairTemporal.Electrode1;
                maxPowerPairTemporal.Electrode1 = temp;
            }
        }
    }

    /// <summary>
    /// Single-assessment entry point. It first builds the images and settings, then generates the
    /// report on a thread-pool task, then deletes the EO and EC per-recording report folders that
    /// _createNfxReportSetting filled with head maps; the ERP recording's folder is not touched
    /// here.
    /// </summary>
    public static async Task GenerateReportAsync(ICommonSettingsService settingsService, MontageOptions montageOptions, string? eoFilePath, string? ecFilePath, string? erpFilePath, string reportFilePath, PatientInformation patientInformation, AIHttpProtocolWorkflowResult aiHttpProtocolWorkflowResult, ERPTaskMetaDataResult? erpTaskMetaDataResult, int patientAgeAtRecording, Zalbezo.Common.Inverse.Targeting.TargetingPair maxPowerPairFrontal, Zalbezo.Common.Inverse.Targeting.TargetingPair maxPowerPairTemporal, DiagnosticInformationDto? diagnosticInformation)
    {
        var settings = await _generateReportImagesAndSettingsHeadless(settingsService, montageOptions, patientInformation, aiHttpProtocolWorkflowResult, erpTaskMetaDataResult, eoFilePath, ecFilePath, erpFilePath, reportFilePath, patientAgeAtRecording, maxPowerPairFrontal, maxPowerPairTemporal, diagnosticInformation);
        // Report generation and folder cleanup run through Task.Run, only after all gauge
        // rendering in the previous step has completed.
        await Task.Run(async () =>
        {
            await new PowerReportSf(settingsService).GenerateAIReport(reportFilePath, settings);
            if (!string.IsNullOrEmpty(eoFilePath))
            {
                var eoReportDirPath = CommonPathConst.ReportDirPath(eoFilePath);
                if (Directory.Exists(eoReportDirPath))
                {
                    // Only IOException is ignored, so a folder still in use is left behind; other
                    // failures, such as denied access, propagate out of the task to the caller.
                    try
                    {
                        Directory.Delete(eoReportDirPath, true);
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            if (!string.IsNullOrEmpty(ecFilePath))
            {
                var ecReportDirPath = CommonPathConst.ReportDirPath(ecFilePath);
                if (Directory.Exists(ecReportDirPath))
                {
                    try
                    {
                        Directory.Delete(ecReportDirPath, true);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        });
    }

    /// <summary>
    /// Maps each summary to one request in the same order, and gives every request the same daily
    /// session frequency. An empty list yields an empty result; a null list throws when enumerated.
    /// </summary>
    public static List<ProfileProcessRequestDto> GetProfileProcesses(List<NFAISummary> nfAISummaries, DailySessionFrequency dailySessionFrequency)
    {
        var profileProcesses = new List<ProfileProcessRequestDto>();
        foreach (var nfaiSummary in nfAISummaries)
        {
            profileProcesses.Add(new ProfileProcessRequestDto
            {
                NFProfileAssistantType = nfaiSummary.NFProfileAssistantType,
                Summary = nfaiSummary.SummaryText,
                DailySessionFrequency = dailySessionFrequency
            });
        }

        return profileProcesses;
    }

    /// <summary>
    /// Comparison path: no images are rendered here. Settings are filled from the template, the
    /// workflow result and the comparison output, then the report is generated on a thread-pool
    /// task that also receives workingfolder.
    /// </summary>
    public static async Task GenerateComparisonReportAsync(ICommonSettingsService settingsService, MontageOptions montageOptions, PatientInformation? patientInformation, AIHttpProtocolWorkflowResult aiHttpProtocolWorkflowResult, string reportFilePath, string workingfolder, int patientAgeAtRecording, AIReportComparisonContext context, MagicComparisonOutputData magicComparisonOutputData)
    {
        var reportSettings = _createAIReportSettingsWithTemplate<AIComparisonReportSettings>(settingsService, patientInformation);
        var nfAISummaries = aiHttpProtocolWorkflowResult.NFAISummaries;
        reportSettings.MontageType = montageOptions.MontageType;
        reportSettings.PatientAgeAtRecording = patientAgeAtRecording;
        reportSettings.NFAISummaries = nfAISummaries;
        reportSettings.DiagnosticInformation = context.DiagnosticInformation;
        reportSettings.OverallProtocolRecommendations = aiHttpProtocolWorkflowResult.OverallProtocolRecommendations;
        reportSettings.OverallSingleMeasureProtocolRecommendations = aiHttpProtocolWorkflowResult.OverallSingleMeasureProtocolRecommendations;
        reportSettings.Conclusion = aiHttpProtocolWorkflowResult.Conclusion;
        reportSettings.Impression = aiHttpProtocolWorkflowResult.Impression;
        reportSettings.AICharts = aiHttpProtocolWorkflowResult.AICharts;
        reportSettings.ComparisonProfilerResult = new ComparisonProfilerResult
        {
            ECCommonChannels = magicComparisonOutputData.ECCommonChannels,
            EOCommonChannels = magicComparisonOutputData.EOCommonChannels,
            ERPCommonChannels = magicComparisonOutputData.ERPCommonChannels,
            ERPReactionTimeStats = magicComparisonOutputData.ERPReactionTimeStats,
            Scores = magicComparisonOutputData.Scores
        };

        reportSettings.AssessmentCount = context.Sets.Count;
        // Dates are sorted oldest first; AssessmentCount counts every set, including sets with
        // equal dates.
        reportSettings.AssessmentDates = context.Sets.OrderBy(s => s.RecordingDate).Select(s => s.RecordingDate).ToList();
        // Each Selected flag is true when any set holds at least one file of that type; with no
        // sets, all three are false and the count is zero.
        reportSettings.EOSelected = context.Sets.Any(s => s.Files.Any(f => f.FileType == SessionFileType.Eo));
        reportSettings.ECSelected = context.Sets.Any(s => s.Files.Any(f => f.FileType == SessionFileType.Ec));
        reportSettings.ERPSelected = context.Sets.Any(s => s.Files.Any(f => f.FileType == SessionFileType.Erp));
        await Task.Run(async () =>
        {
            await new PowerReportSf(settingsService).GenerateAIComparisonReport(reportFilePath, workingfolder, reportSettings);
        });
    }

    /// <summary>
    /// Picks the comparison or single-session file names and copies each enabled profile's results.
    /// The Degenerative flag governs both its own file and the Alzheimer file, and entries passed
    /// true are copied whenever the source exists.
    /// </summary>
    public static void CopyCsvFiles(EvaluateProfile evaluateProfile, string profilesFolder, string featuresFolder, bool isComparison)
    {
        // Comparison copies use the Comparison-prefixed names and always attempt the two
        // cross-assessment files.
        if (isComparison)
        {
            CopyIfEnabled(evaluateProfile.TBI, CommonCloudConsts.ComparisonTBIResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Degenerative, CommonCloudConsts.ComparisonDegenerativeResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Degenerative, CommonCloudConsts.ComparisonAlzheimerResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Mood, CommonCloudConsts.ComparisonMoodResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.PTSD, CommonCloudConsts.ComparisonPTSDResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Developmental, CommonCloudConsts.ComparisonDevelopmentalResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.ADHD, CommonCloudConsts.ComparisonADHDResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Substance, CommonCloudConsts.ComparisonSubstanceResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Personality, CommonCloudConsts.ComparisonPersonalityResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(true, CommonCloudConsts.AssessmentsProfileScoresFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(true, CommonCloudConsts.FeatureComparisonFileName, profilesFolder, featuresFolder);
        }
        else
        {
            // Single-session copies use the per-session names; the session features CSV is always
            // attempted.
            CopyIfEnabled(evaluateProfile.TBI, CommonCloudConsts.TBIResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Degenerative, CommonCloudConsts.DegenerativeResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Degenerative, CommonCloudConsts.AlzheimerResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Mood, CommonCloudConsts.MoodResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.PTSD, CommonCloudConsts.PTSDResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Developmental, CommonCloudConsts.DevelopmentalResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.ADHD, CommonCloudConsts.ADHDResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Substance, CommonCloudConsts.SubstanceResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(evaluateProfile.Personality, CommonCloudConsts.PersonalityResultsFileName, profilesFolder, featuresFolder);
            CopyIfEnabled(true, CommonCloudConsts.SessionFeaturesFileName, profilesFolder, featuresFolder);
        }
    }

    /// <summary>
    /// Returns without copying when the profile is disabled or the source path doesn't exist. Only
    /// the file-name part of fileName is used for the destination, and an existing destination file
    /// is overwritten.
    /// </summary>
    public static void CopyIfEnabled(bool isEnabled, string fileName, string profilesFolder, string featuresFolder)
    {
        if (!isEnabled) return;
        var sourceFile = Path.Combine(profilesFolder, fileName);
        if (!Path.Exists(sourceFile)) return;
        var destFile = Path.Combine(featuresFolder, Path.GetFileName(fileName));
        File.Copy(sourceFile, destFile, overwrite: true);
    }
}
