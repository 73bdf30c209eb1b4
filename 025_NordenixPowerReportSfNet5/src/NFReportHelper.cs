/*
 * Builds a pre/post comparison report on a background task. GenerateComparisonReport first runs
 * CheckTemplateCompatibility, which may reset the template settings after asking the user. It then
 * creates the folder helper from WorkingFolder and the channel count. Inside the task it assembles
 * a ComparisonReportSettings from the options and that helper, and passes it with the report path
 * to PowerReportSf. The band-power table is always added, while the z-score table and the ERP
 * sections depend on flags in the output data. Recording details are copied into report records,
 * with fallbacks for unparsable IDs and birth dates.
 */
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Report;
using Zalbezo.CoreUtils.Services.Interfaces;
using NordeNix.Common.ML2Wrapper;
using Zalbezo.Common.DataTypes.Enums;       // CustomDialogIcons
using Zalbezo.Common.DataTypes.Results;     // Result
using Zalbezo.Common.DataTypes.Eeg;

namespace Nordenix.PowerReportSfNet5;

public class NFReportHelper
{
    /// <summary>
    /// Both services are used for the template check, and the settings service is also handed to
    /// the report generator.
    /// </summary>
    private readonly IBaseSettingsService _settingsService;
    private readonly IMessageBoxService _messageBoxService;

    /// <summary>
    /// Destination path of the report, which is also the source of WorkingFolder.
    /// </summary>
    private readonly string _filePath;

 
    public string WorkingFolder { get; }

    /// <summary>
    /// Rebuilt at the start of each GenerateComparisonReport call; the task reads every folder and
    /// image path it needs from this field.
    /// </summary>
    private NFPrePostComparisonDirectories _folders;

    public NFReportHelper(string reportFilePath, 
                          IBaseSettingsService settingsService, IMessageBoxService messageBoxService)
    {
        _filePath = reportFilePath;
        _settingsService = settingsService;
        _messageBoxService = messageBoxService;

        // Fixed once here from the report path and reused by every report this instance generates.
        WorkingFolder = NordenixMatlabAnalyzer.GetDefaultMatlabWorkingDirectory(reportFilePath);
    }

    /// <summary>
    /// Returns without generating anything when the template check fails. Otherwise it builds the
    /// settings and runs the generator on a thread-pool task, so an exception thrown there surfaces
    /// when the returned task is awaited.
    /// </summary>
    public async Task GenerateComparisonReport(ComparisonReportOptions options)
    {
        // A failed result means the template could not be loaded and the user declined the reset.
        var result = CheckTemplateCompatibility(_settingsService, _messageBoxService);
        if (!result.IsSuccessful)
        {
            return;
        }

        // Must be set before the task starts, because the settings built inside it take their
        // folders and file names from here.
        _folders = new NFPrePostComparisonDirectories(WorkingFolder, options.OutputData.NumberOfChannels );

        // StartNew with an action returns a plain Task, which completes once the generator call
        // below returns.
        await Task.Factory.StartNew(() =>
                                    {
                                        // A new generator is created per call, sharing the
                                        // settings service.
                                        var generator = new PowerReportSf(_settingsService);

                                        // The image sections point at folders and file names from
                                        // the folder helper. The z-score change image paths stay
                                        // null when IncludeZScores is false.
                                        var settings = new ComparisonReportSettings()
                                                       {
                                                           LogoImagePath = options.LogoImagePath,
                                                           TemplateCoverPagePath = options.TemplateCoverPath,
                                                           ReportTitle = options.ReportTitle,
                                                           ClinicianInfo = ClinicianInformation.GetADummyClinicianInformation(options.OutputData.Clinician),
                                                           RecordingInfoList = _extractRecordingDetails(options.OutputData.RecordingDetails),
                                                           ChannelSpectrums = new MultiImageInformation()
                                                                              {
                                                                                  Title = "Channel Spectrum Comparisons",
                                                                                  AlternateText = "No comparison",
                                                                                  FolderName = _folders.ChannelSpectrumsFolder,
                                                                                  FileNames = _folders.ChannelSpectrumFileNames
                                                                              },
                                                           HeadMaps = new MultiImageTagInformation()
                                                                      {
                                                                          Title = "Band HeadMap Comparisons",
                                                                          AlternateText = "No comparison data",
                                                                          FolderName = _folders.HeadMapsFolder,
                                                                          FileNames = NFPrePostComparisonDirectories.BandHeadMapFileNames,
                                                                          Tags = NFPrePostComparisonDirectories.BandHeadMapTags
                                                                      },
                                                           PercentageChangeImagesPath = _folders.GetPercentageChangeImagePaths(options.OutputData.BandPowers.Count),
                                                           ZScoreAvailabilityMsg = options.OutputData.ZScoreAvailability,
                                                           BandPowerZScoreChangeImagesPath = options.OutputData.IncludeZScores ? _folders.GetBandPowerZScoreChangeImagePaths(options.OutputData.BandPowers.Count) : null
                                                       };

                                        // Only a capacity hint; the list still grows if more
                                        // tables are added.
                                        int numTabulars = options.OutputData.ZScoresAvailable ? 2 : 1;
                                        settings.Tabulars = new List<ReportTabularInformation>(numTabulars);


                                        int numChannels = options.OutputData.NumberOfChannels;

                                        // BandPowers[0] is the baseline and every later entry a
                                        // post recording; with three entries numPostStudy is 2 and
                                        // postData holds entries 1 and 2.
                                        int numPostStudy = options.OutputData.BandPowers.Count - 1;
                                        var postData = new List<List<double[]>>(numPostStudy);
                                        for (int iPost = 1; iPost < options.OutputData.BandPowers.Count; iPost++)
                                        {
                                            postData.Add(options.OutputData.BandPowers[iPost]);
                                        }

                                        // Each recording holds one array per band column, each
                                        // array having one value per channel row, which matches
                                        // how DifferenceTable reads TableData[col][row]. Exactly
                                        // 19 channels selects the 19-name label list, and any
                                        // other count falls back to the 37-name list. The band
                                        // labels become the columns, so each recording needs at
                                        // least one array per band.
                                        var tabular = new ReportDifferenceTabularInformation
                                                      {
                                                          Title = "Band Power Percentage Changes",
                                                          RowLabels = numChannels == 19 ? EEG1020Helper.NordenixChannelNames19 : EEG1020Helper.NordenixChannelNames37,
                                                          ColumnNames = BandDefinition.NordenixBandDefinitions().Bands.Select(x => x.Label).ToList(),
                                                          IsZScoreData = false,
                                                          TableData = options.OutputData.BandPowers[0],
                                                          PostTablesData = postData,
                                                          TopLeftText = "Site/ Band"
                                                      };
                                        settings.Tabulars.Add(tabular);

                                        // The z-score table mirrors the band-power one with
                                        // ZScores[0] as baseline. IsZScoreData makes
                                        // DifferenceTable print absolute differences instead of
                                        // percentages.
                                        if (options.OutputData.IncludeZScores)
                                        {
                                            var postDataZ = new List<List<double[]>>(numPostStudy);
                                            // The loop bound comes from BandPowers, so ZScores
                                            // needs at least as many entries as BandPowers.
                                            for (int iPost = 1; iPost < options.OutputData.BandPowers.Count; iPost++)
                                            {
                                                postDataZ.Add(options.OutputData.ZScores[iPost]);
                                            }
                                            var tabularZ = new ReportDifferenceTabularInformation
                                            {
                                                Title = "Z-Score Changes",
                                                RowLabels = numChannels == 19 ? EEG1020Helper.NordenixChannelNames19 : EEG1020Helper.NordenixChannelNames37,
                                                ColumnNames = BandDefinition.NordenixBandDefinitions().Bands.Select(x => x.Label).ToList(),
                                                IsZScoreData = true,
                                                TableData = options.OutputData.ZScores[0],
                                                PostTablesData = postDataZ,
                                                TopLeftText = "Site/ Band"
                                            };
                                            settings.Tabulars.Add(tabularZ);
                                        }

                                        // The ERP sections and topography paths are set only when
                                        // ERP data is available; otherwise they keep their default
                                        // values.
                                        if (options.OutputData.ERPAvailable)
                                        {
                                            settings.ERPPlots = new MultiImageInformation()
                                                                {
                                                                    Title = "Channel ERP Comparisons",
                                                                    AlternateText = "No comparison",
                                                                    FolderName = _folders.ChannelSpectrumsFolder,
                                                                    FileNames = _folders.ChannelERPFiles
                                                                };

                                            // The same label list is passed to build each
                                            // section's file names and is used as that section's
                                            // tags.
                                            List<string> channelLabels = options.OutputData.ChannelLabels;
                                            settings.ERPImages = new MultiImageTagInformation()
                                                                 {
                                                                     Title = "ERP Image Comparisons",
                                                                     AlternateText = "No comparison data",
                                                                     FolderName = _folders.ERPImagesFolder,
                                                                     FileNames = NFPrePostComparisonDirectories.GenerateERPImageFileNames(channelLabels),
                                                                     Tags = channelLabels
                                                                 };
                                            settings.ERSPImages = new MultiImageTagInformation()
                                                                  {
                                                                      Title = "ERSP Time-Frequency Image Comparisons",
                                                                      AlternateText = "No comparison data",
                                                                      FolderName = _folders.ERSPTFImagesFolder,
                                                                      FileNames = NFPrePostComparisonDirectories.GenerateERSPTFImageFileNames(channelLabels),
                                                                      Tags = channelLabels
                                                                  };

                                            settings.ITCImages = new MultiImageTagInformation()
                                                                 {
                                                                     Title = "ITC Time-Frequency Image Comparisons",
                                                                     AlternateText = "No comparison data",
                                                                     FolderName = _folders.ITCImagesFolder,
                                                                     FileNames = NFPrePostComparisonDirectories.GenerateITCImageFileNames(channelLabels),
                                                                     Tags = channelLabels
                                                                 };



                                            settings.P300TopographyImagePath = _folders.P300TopographyImagePath;
                                            settings.ERSPTopographyImagePath = _folders.ERSPTopographyImagePath;
                                            settings.ITCTopographyImagePath = _folders.ITCTopographyImagePath;
                                        }

                                        // Runs synchronously inside the task, passing the
                                        // constructor's path along with the assembled settings.
                                        generator.GenerateComparisonReport(_filePath, settings);
                                    });
    }

    /// <summary>
    /// Maps each input record to one RecordingDetails in the same order; an empty list gives an
    /// empty result.
    /// </summary>
    private static List<RecordingDetails> _extractRecordingDetails(List<NordenixPrePostComparisonRecordingDetails> detailsList)
    {
        int count = detailsList.Count;
        var rc = new List<RecordingDetails>(count);
        for (int i = 0; i < count; i++)
        {
            // A non-integer Id falls back to 1, e.g. "42" becomes 42 but "A42" becomes 1.
            int pdId = int.TryParse(detailsList[i].Id, out int intId) ? intId : 1;

            // DateTime.TryParse uses the current culture, and an unparsable or null DOB falls back
            // to a fixed default date.
            DateTime dob = DateTime.TryParse(detailsList[i].DOB, out DateTime parsed) ? parsed : new DateTime(2000, 1, 1);
            rc.Add(new RecordingDetails()
                   {
                       PatientFirstName = detailsList[i].FirstName,
                       PatientLastName = detailsList[i].LastName,
                       PatientID = pdId,
                       Handedness = detailsList[i].Handedness,
                       Gender = detailsList[i].Gender,
                       Ethnicity = detailsList[i].Ethnicity,
                       DOB = dob,
                       Condition = detailsList[i].Condition
                   });
        }

        return rc;
    }

    /// <summary>
    /// Succeeds at once when report templates are switched off. Otherwise it tries to load the
    /// template as a .docx file, and on failure asks the user whether to reset to the default
    /// templates and continue or to stop.
    /// </summary>
    public static Result CheckTemplateCompatibility(IBaseSettingsService settingsService, IMessageBoxService messageBoxService)
    {
        var result = new Result();
        if (!settingsService.UseReportTemplate)
        {
            result.IsSuccessful = true;
            return result;
        }
        // Any exception from opening or parsing the file, including a missing file, is swallowed
        // and leaves IsSuccessful false.
        try
        {
            using var stream = new FileStream(settingsService.ReportTemplatePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            // The document is constructed only to prove the template loads, and is then discarded.
            new Syncfusion.DocIO.DLS.WordDocument(stream, Syncfusion.DocIO.FormatType.Docx);
            result.IsSuccessful = true;
        }
        catch (Exception)
        {
        }

        if (!result.IsSuccessful)
        {
            // The dialog offers a reset choice and a close choice; its answer decides the result
            // below.
            CustomDialogResults rc = messageBoxService.ShowOkCancel("The template file could not be opened. It may be invalid or incompatible.",
                                                    "Report Template Error",
                                                    CustomDialogIcons.Stop,
                                                    new[] { "Reset template to default and continue",
                                                    "Close" });


            // Only an OK result resets the templates and reports success. Any other answer leaves
            // the result failed, so the caller stops before generating.
            if (rc == CustomDialogResults.OK)
            {
                settingsService.ResetTemplatesToDefault();
                result.IsSuccessful = true;
            }
        }

        return result;
    }
}
