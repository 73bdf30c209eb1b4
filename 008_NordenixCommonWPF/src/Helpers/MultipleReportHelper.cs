/*
 * Builds the settings object for a multi-section EEG report. It combines patient, recording and
 * clinician details read from the document adapter with image folders already written under paths
 * derived from the source file path, and with band tables computed on demand from the power
 * analysis calculator. GenerateReportSettings is the entry point: it picks the analysis label and
 * duration, then calls IncludeResults to decide whether Z-score sections can be used and to
 * collect the head-map image lists, then fills the spectrum, EEG plot and tabular sections. Image
 * folders are listed by _getFileNames and then reordered either by channel position (_order) or
 * numerically by frequency (OrderByCustom). The two range helpers turn each head map's channel
 * values into one range per map for the Z-score summary pages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Accord;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Arction.Control.Markers;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.WPF.Consts;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.CoreUtils.ZScoreProcessing;
using MelroTor.Presenter.Models;
using MelroTor.Scenarios.Document;
using MelroTor.Scenarios.Document.Calculators;
using Nordenix.Report;

namespace Nordenix.Common.WPF.Helpers
{
    /// <summary>
    /// Holds no state of its own; output depends only on the arguments and, for image lists, on
    /// what the report folders contain at call time.
    /// </summary>
    public static class MultipleReportHelper
    {
        /// <summary>
        /// Returns the settings object obtained from settingsService, with its analysis, recording,
        /// clinician, image and table sections overwritten from the given document. filePath is
        /// used only to derive report image folders through CommonPathConst. The EEG plot folder
        /// and both spectrum folders must already exist, because their listings are indexed or
        /// iterated without a null check.
        /// </summary>
        public static ReportSettings GenerateReportSettings(ICommonSettingsService settingsService,
                                                            string filePath,
                                                            NFXDocumentAdapter adapter,
                                                            PowerAnalysisCalculator powerAnalysisCalculator,
                                                            MontageOptions montageOptions,
                                                            ShowOnlySelectedMarkersModel selectedMarkersModel = null,
                                                            bool isShowOnlySelectedMarkers = false)
        {
            var patientInformation = adapter.GetPatientInformation();
            var recordingInformation = adapter.GetRecordingInformation();
            var samplingRate = adapter.SamplingRate;

            var presenterSelection = new WindowedSelection(0, 0);

            string analysisType;
            string timeSpan;
            // Three cases pick the label and duration, tested in this order: a selected range,
            // then the selected-markers mode, then the whole recording.
            if (presenterSelection.IsRangeSelected())
            {
                analysisType = $"Interval: [{SecondsToElapsedFormat(presenterSelection.From)} - {SecondsToElapsedFormat(presenterSelection.To)}]";
                // Duration is the selection width divided by the sampling rate; for example a
                // width of 7680 at 256 Hz gives 30 seconds, formatted as 00:00:30.
                timeSpan = SecondsToElapsedFormat((presenterSelection.To - presenterSelection.From) / samplingRate);
            }
            else if (isShowOnlySelectedMarkers)
            {
                // In this mode the duration is the sample count of the first returned channel
                // divided by the sampling rate, so 30720 samples at 256 Hz give 120 s, shown as
                // 00:02:00. The bool passed is whether the adapter reports an HR channel index of
                // zero or more.
                var markedSeconds = (double)adapter.GetSeazonedData(adapter.HRChannelIndex >= 0)[0].Length / samplingRate;
                // selectedMarkersModel must be non-null in this mode. Only markers with
                // IsViewSelected set are listed, comma-joined in model order. TrimEnd applies to
                // the joined names only, not to the prefix, so with nothing selected the label
                // keeps its trailing space.
                analysisType = "Selected Markers: " + string.Join(", ", selectedMarkersModel.SelectedMarkers.Where(x => x.IsViewSelected).Select(x => x.Name)).TrimEnd();
                timeSpan = SecondsToElapsedFormat(markedSeconds);
            }
            else
            {
                analysisType = "Entire Recording";
                // GetTotalTimeLength is treated as seconds here, since it goes straight into the
                // seconds formatter.
                timeSpan = SecondsToElapsedFormat(adapter.GetTotalTimeLength());
            }

            RecordingDetails recordingInfo = null;
            // Recording details are filled only when patient information exists.
            // recordingInformation is then read without its own null check, so both must be
            // present together.
            if (patientInformation != null)
            {
                recordingInfo = new RecordingDetails()
                {
                    PatientFirstName = patientInformation.FirstName,
                    PatientLastName = patientInformation.LastName,
                    DOB = patientInformation.DateOfBirth,
                    Gender = patientInformation.Gender,
                    Condition = recordingInformation.EyesOpenClosed,
                    Ethnicity = patientInformation.Ethnicity,
                    Handedness = patientInformation.Handedness,
                    PatientID = patientInformation.PatientId,
                    ChannelCount = adapter.GetRawChannelCount(),
                    SamplingRate = adapter.SamplingRate,
                    DeviceType = adapter.DeviceType,
                };
            }

            ClinicianInformation clinicianInfo = null;
            // Clinician details are attached only when recording information exists and
            // CollectionHelper.IsNullOrEmpty returns false for its Clinician value; otherwise
            // ClinicianInfo stays null.
            if (recordingInformation != null && !CollectionHelper.IsNullOrEmpty(recordingInformation.Clinician))
            {
                clinicianInfo = ClinicianInformation.GetADummyClinicianInformation(recordingInformation.Clinician);
            }

            // Must run before the tabular section. It turns includeZScores off when the Z-score
            // availability check fails, and that returned value, not the raw setting, decides
            // below whether Z-score tables are added.
            IncludeResults(settingsService, filePath, adapter, powerAnalysisCalculator, montageOptions, out var includeZScores, out var headMaps, out var zScoredHeadMaps, out var zScoredSummaryHeadMaps);

            // The settings object comes from the service and its sections are overwritten here;
            // any field not assigned below keeps whatever the service returned.
            var reportSettings = settingsService.GetReportSettings<ReportSettings>();
            reportSettings.ReportTitle = settingsService.ReportTitle;
            reportSettings.AnalysisInfo = new AnalysisInformation()
            {
                PowerAnalysisType = analysisType,
                AnalysisTimeSpan = TimeSpan.Parse(timeSpan, CultureInfo.InvariantCulture),
                Montage = montageOptions.MontageType.GetDescription(),
                ChannelViewType = montageOptions.OutputSetting.OutputView.ToString(),
            };
            reportSettings.RecordingInfo = recordingInfo;
            reportSettings.ClinicianInfo = clinicianInfo;
            reportSettings.HeadMaps = headMaps;
            reportSettings.ZScoredHeadMaps = zScoredHeadMaps;
            reportSettings.ZScoredSummaryHeadMaps = zScoredSummaryHeadMaps;
            reportSettings.ZScoredSummaryLegendBoxPath = CommonPathConst.ReportZScoreLegendBoxPath(filePath);
            // Stacked spectrum images are reordered to montage channel order by _order. Only the
            // stacked set carries the calculator's peak frequencies.
            reportSettings.AbsolutePowerSpectrumImagesStacked = new SpectrumImageInformation()
            {
                FolderName = CommonPathConst.ReportAbsolutePowerStackedSpectrum(filePath),
                FileNames = _order(_getFileNames(CommonPathConst.ReportAbsolutePowerStackedSpectrum(filePath)), adapter, montageOptions),
                PeakFrequencies = powerAnalysisCalculator.GetPeakFrequencies()
            };
            reportSettings.AbsolutePowerSpectrumImagesCombined = new SpectrumImageInformation()
            {
                FolderName = CommonPathConst.ReportAbsolutePowerCombinedSpectrum(filePath),
                FileNames = _order(_getFileNames(CommonPathConst.ReportAbsolutePowerCombinedSpectrum(filePath)), adapter, montageOptions)
            };
            reportSettings.EEGPlotInfo = new EEGPlotInformation()
            {
                PlotImagePath = _getFileNames(CommonPathConst.ReportEEGPlot(filePath))[0],
                FilteringOptions = settingsService.Filtering
            };

            // Tables are built only when the montage and output view support head maps and the
            // tabular report is enabled; otherwise Tabulars keeps the value from the service.
            if (MontageHelper.IsAvailableHeadMap(montageOptions.OutputSetting.OutputView, montageOptions.MontageType) && settingsService.IsIncludeTabularReport)
            {
                var useGenderAwareZScores = settingsService.UseGenderAwareZScores;
                // Gender is compared as text against the Female enum name, so a missing patient or
                // any other spelling counts as not female.
                var isFemale = patientInformation?.Gender == GenderType.Female.ToString();
                // Capacity hint only: twice the slots when each raw table is paired with a Z-score
                // table.
                var tabSize = includeZScores ? 18 : 9;
                reportSettings.Tabulars = new List<ReportTabularInformation>(tabSize);
                // Each GetHeadMaps call recomputes maps from the calculator. The second bool
                // argument selects Z-score values when true and raw values when false, the same
                // switch the two range helpers at the end of the class use.
                var multiHeadMapData = HeadMapHelper.GetHeadMaps(HeadMapType.AbsolutePowerBand, false, false, powerAnalysisCalculator,
                                                                 adapter.GetZScoreCondition(), montageOptions.MontageType,
                                                                 adapter.PatientAgeAtRecording, settingsService.ZScoreRange,
                                                                 useGenderAwareZScores, isFemale);
                reportSettings.Tabulars.Add(tabularInfo(multiHeadMapData, HeadMapType.AbsolutePowerBand,
                                                        "Band Absolute Power Data (uV)", false));
                if (includeZScores)
                {
                    multiHeadMapData = HeadMapHelper.GetHeadMaps(HeadMapType.AbsolutePowerBand, true, false, powerAnalysisCalculator,
                                                                 adapter.GetZScoreCondition(), montageOptions.MontageType,
                                                                 adapter.PatientAgeAtRecording, settingsService.ZScoreRange,
                                                                 useGenderAwareZScores, isFemale);
                    reportSettings.Tabulars.Add(tabularInfo(multiHeadMapData, HeadMapType.AbsolutePowerBand, "Band Absolute Power Data (ZScore)", true));
                }

                // Walks every head-map type from AbsolutePowerHz0112 through PowerRatio in enum
                // order. When Z-scores are included, each raw table is followed by its Z-score
                // table.
                for (var i = HeadMapType.AbsolutePowerHz0112; i <= HeadMapType.PowerRatio; ++i)
                {
                    multiHeadMapData = HeadMapHelper.GetHeadMaps(i, false, false, powerAnalysisCalculator,
                                                                 adapter.GetZScoreCondition(), montageOptions.MontageType,
                                                                 adapter.PatientAgeAtRecording, settingsService.ZScoreRange,
                                                                 useGenderAwareZScores, isFemale);
                    reportSettings.Tabulars.Add(tabularInfo(multiHeadMapData, i, i.GetDescription(), false));
                    if (includeZScores)
                    {
                        multiHeadMapData = HeadMapHelper.GetHeadMaps(i, true, false, powerAnalysisCalculator,
                                                                     adapter.GetZScoreCondition(), montageOptions.MontageType,
                                                                     adapter.PatientAgeAtRecording, settingsService.ZScoreRange,
                                                                     useGenderAwareZScores, isFemale);
                        reportSettings.Tabulars.Add(tabularInfo(multiHeadMapData, i, i.GetDescription() + " (Z-Score)", true));
                    }
                }

                // Relative power and power ratio tables are then added with fixed titles, each raw
                // table followed by its Z-score table when Z-scores are included.
                multiHeadMapData = HeadMapHelper.GetHeadMaps(HeadMapType.RelativePower, false, false, powerAnalysisCalculator,
                                                             adapter.GetZScoreCondition(), montageOptions.MontageType,
                                                             adapter.PatientAgeAtRecording, settingsService.ZScoreRange,
                                                             useGenderAwareZScores, isFemale);
                reportSettings.Tabulars.Add(tabularInfo(multiHeadMapData, HeadMapType.RelativePower, "Relative Power Data (uV)", false));
                if (includeZScores)
                {
                    multiHeadMapData = HeadMapHelper.GetHeadMaps(HeadMapType.RelativePower, true, false, powerAnalysisCalculator,
                                                                 adapter.GetZScoreCondition(), montageOptions.MontageType,
                                                                 adapter.PatientAgeAtRecording, settingsService.ZScoreRange,
                                                                 useGenderAwareZScores, isFemale);
                    reportSettings.Tabulars.Add(tabularInfo(multiHeadMapData, HeadMapType.RelativePower, "Relative Power Data (Z-Score)", true));
                }

                multiHeadMapData = HeadMapHelper.GetHeadMaps(HeadMapType.PowerRatio, false, false, powerAnalysisCalculator,
                                                             adapter.GetZScoreCondition(), montageOptions.MontageType,
                                                             adapter.PatientAgeAtRecording, settingsService.ZScoreRange,
                                                             useGenderAwareZScores, isFemale);
                reportSettings.Tabulars.Add(tabularInfo(multiHeadMapData, HeadMapType.PowerRatio, "Band Power Ratios (%)", false));
                if (includeZScores)
                {
                    multiHeadMapData = HeadMapHelper.GetHeadMaps(HeadMapType.PowerRatio, true, false, powerAnalysisCalculator,
                                                                 adapter.GetZScoreCondition(), montageOptions.MontageType,
                                                                 adapter.PatientAgeAtRecording, settingsService.ZScoreRange,
                                                                 useGenderAwareZScores, isFemale);
                    reportSettings.Tabulars.Add(tabularInfo(multiHeadMapData, HeadMapType.PowerRatio, "Band Power Ratios (Z-Score)", true));
                }
            }

            // Cleared so no evaluation section from the service's settings carries into this
            // report.
            reportSettings.Evaluation = null;

            return reportSettings;

            // Local function that captures adapter and montageOptions. Z-score tables take row
            // labels from the montage with a fixed ViewAAndB view and HR excluded; raw tables use
            // the montage's own output setting. In both cases any label containing "HR" is then
            // dropped. Each head map adds its ChannelData array as one TableData entry, in the
            // order GetHeadMaps returns them, and the columns are the band labels for mapType.
            ReportTabularInformation tabularInfo(MultiHeadMapData multiHeadMapData, HeadMapType mapType, string title, bool isZScore = false)
            {
                var names = new List<string>();
                if (isZScore)
                {
                    names = adapter.GetChannelNames(montageOptions.MontageType, new MontageOutputSetting()
                    {
                        IncludeHR = false,
                        OutputView = ChannelViewType.ViewAAndB
                    }).Values.ToList();
                }
                else
                {
                    names = adapter.GetChannelNames(montageOptions.MontageType, montageOptions.OutputSetting).Values.ToList();
                }

                var vals = new List<double[]>();
                foreach (var headMapData in multiHeadMapData)
                {
                    double[] channelData = headMapData.ChannelData;
                    vals.Add(channelData);
                }

                var bandNames = PowerAnalysis.GetTabularBandLabels(mapType);

                return new ReportTabularInformation()
                {
                    Title = title,
                    RowLabels = names.Where(x => !x.Contains("HR")).ToList(),
                    ColumnNames = bandNames,
                    TableData = vals,
                    IsZScoreData = isZScore,
                };
            }
        }

        /// <summary>
        /// Head-map listing without the NoLegend variants, which the Z-score summary refers to by
        /// name instead. The folder must exist, since a null listing makes Where throw.
        /// </summary>
        private static List<string> _getZScoreFileNames(string dir)
        {
            return _getFileNames(dir).Where(fn => !fn.Contains("NoLegend")).ToList();
        }

        /// <summary>
        /// Returns the full paths of *.jpeg files in dir, oldest write first, or null when dir is
        /// null or does not exist. An existing empty folder gives an empty list.
        /// </summary>
        private static List<string> _getFileNames(string dir)
        {
            if (dir == null)
            {
                return null;
            }

            if (!Directory.Exists(dir))
            {
                return null;
            }

            // Ordering by LastWriteTime makes the list follow the order the images were written
            // rather than name order; callers that need another order reorder it afterwards.
            return new DirectoryInfo(dir).GetFiles("*.jpeg").OrderBy(f => f.LastWriteTime).Select(x => x.FullName).ToList();
        }

        /// <summary>
        /// Reorders images to the montage's channel order by matching each file name without its
        /// extension, exactly and case-sensitively, against the channel names. For channels [A, B,
        /// C] and files C.jpeg, A.jpeg and X.jpeg, the result is the paths of A.jpeg then C.jpeg.
        /// When two files map to one channel, the later one in the input wins. fileNames must not
        /// be null.
        /// </summary>
        private static List<string> _order(List<string> fileNames, NFXDocumentAdapter adapter, MontageOptions montageOptions)
        {
            // The array is sized by channel count and indexed by channel position. File names
            // that match no channel are skipped, and unfilled positions are dropped.
            var channelNames =
                adapter.GetChannelNames(montageOptions.MontageType, montageOptions.OutputSetting).Values.ToList();
            var names = new string[channelNames.Count];
            foreach (var fileName in fileNames)
            {
                var name = Path.GetFileNameWithoutExtension(fileName);
                // FindIndex returns the first match, so a channel name listed twice only ever
                // fills its first position.
                var i = channelNames.FindIndex(x => x.Equals(name));
                if (i >= 0)
                {
                    names[i] = fileName;
                }
            }
            return names.Where(x => x != null).ToList();
        }


        /// <summary>
        /// Fills the head-map image lists and the Z-score summary descriptions, and reports whether
        /// Z-score sections are used. includeZScores starts from the setting and is cleared when
        /// the availability check fails. alternateText receives the check's message and is reused
        /// at the end for placeholder entries.
        /// </summary>
        public static void IncludeResults(ICommonSettingsService settingsService, string fileName, NFXDocumentAdapter adapter, PowerAnalysisCalculator powerAnalysisCalculator, MontageOptions montageOptions,
                                          out bool includeZScores, out List<MultiImageInformation> headMaps, out List<ZScoredHeadMapImageInformation> zScoredHeadMaps,
                                          out List<ZScoredHeadMapImageInformation> zScoredSummaryHeadMaps)
        {
            includeZScores = settingsService.IsIncludeZScoreReport;

            var patientInformation = adapter.GetPatientInformation();
            var alternateText = "";

            if (settingsService.IsIncludeZScoreReport)
            {
                // Availability is judged with BasicFilteringOptions defaults rather than the
                // user's filtering, together with a DeepCopy of the montage options and the
                // recording's device, condition, age and gender.
                if (!ZScoreHelper.GetZScoreAvailabilityForSelectedParameters(out alternateText, adapter.IsQ21Recording, adapter.DeviceType, adapter.Condition,
                                                                            adapter.PatientAgeAtRecording, patientInformation?.Gender, new PolyGraphFilteringAndMontageOptions()
                                                                            {
                                                                                FilteringSettings = BasicFilteringOptions.DefaultOptions(),
                                                                                MontageSettings = montageOptions.DeepCopy(),
                                                                            }))
                {
                    includeZScores = false;
                }
            }
            // Sections are added in a fixed order (band absolute, single Hz, relative, ratio),
            // each raw list followed by its Z-score list when enabled. That gives 8 entries with
            // Z-scores and 4 without, matching the capacity.
            headMaps = new List<MultiImageInformation>(includeZScores ? 8 : 4);
            var absolutePowerHeadMaps = new MultiImageInformation()
            {
                FolderName = CommonPathConst.ReportBandAbsolutePowerHeadMapPath(fileName),
                FileNames = _getFileNames(CommonPathConst.ReportBandAbsolutePowerHeadMapPath(fileName)),
                Title = "Band Absolute Power Head Maps (uV)"
            };
            headMaps.Add(absolutePowerHeadMaps);
            if (includeZScores)
            {
                headMaps.Add(new MultiImageInformation()
                {
                    FolderName = CommonPathConst.ReportBandAbsolutePowerZScoresHeadMapPath(fileName),
                    FileNames = _getZScoreFileNames(CommonPathConst.ReportBandAbsolutePowerZScoresHeadMapPath(fileName)),
                    Title = "Band Absolute Power Head Maps (Z-Score)"
                });
            }
            // Single-Hz images are sorted numerically by the frequency in their names. This folder
            // must exist, since OrderByCustom cannot take a null list.
            headMaps.Add(new MultiImageInformation()
            {
                FolderName = CommonPathConst.ReportAbsolutePower1HzPath(fileName),
                FileNames = OrderByCustom(_getFileNames(CommonPathConst.ReportAbsolutePower1HzPath(fileName))),
                Title = "Absolute Power Single Hz Bin Head Maps"
            });
            if (includeZScores)
            {
                headMaps.Add(new MultiImageInformation()
                {
                    FolderName = CommonPathConst.ReportAbsolutePower1HzZScorePath(fileName),
                    FileNames = OrderByCustom(_getZScoreFileNames(CommonPathConst.ReportAbsolutePower1HzZScorePath(fileName))),
                    Title = "Absolute Power Single Hz Bin Head Maps (Z-SCore)",
                });
            }
            headMaps.Add(new MultiImageInformation()
            {
                FolderName = CommonPathConst.ReportRelativePowerPath(fileName),
                FileNames = _getFileNames(CommonPathConst.ReportRelativePowerPath(fileName)),
                Title = "Relative Power Head Maps (%)"
            });
            if (includeZScores)
            {
                headMaps.Add(new MultiImageInformation()
                {
                    FolderName = CommonPathConst.ReportRelativePowerZScoresPath(fileName),
                    FileNames = _getZScoreFileNames(CommonPathConst.ReportRelativePowerZScoresPath(fileName)),
                    Title = "Relative Power Head Maps (Z-Score)"
                });
            }
            headMaps.Add(new MultiImageInformation()
            {
                FolderName = CommonPathConst.ReportPowerRatioHeadMapPath(fileName),
                FileNames = _getFileNames(CommonPathConst.ReportPowerRatioHeadMapPath(fileName)),
                Title = "Power Ratio Head Maps"
            });
            if (includeZScores)
            {
                headMaps.Add(new MultiImageInformation()
                {
                    FolderName = CommonPathConst.ReportPowerRatioZScoresPath(fileName),
                    FileNames = _getFileNames(CommonPathConst.ReportPowerRatioZScoresPath(fileName)),
                    Title = "Power Ratio Head Maps (Z-Score)"
                });
            }

            // Both Z-score lists start null and are replaced below only when Z-scores are included
            // or were requested.
            zScoredHeadMaps = null;
            zScoredSummaryHeadMaps = null;
            if (includeZScores)
            {
                // Two summary entries (absolute and relative) and three detailed entries
                // (absolute, relative and ratio) are added below.
                zScoredSummaryHeadMaps = new List<ZScoredHeadMapImageInformation>(2);

                zScoredHeadMaps = new List<ZScoredHeadMapImageInformation>(3);

                // Two consecutive bands are removed starting at the Alpha1 band index constant,
                // because after the first RemoveAt the next band shifts into that index. For
                // labels [a, b, c, d, e] and index 2, the result is [a, b, e]. The same double
                // removal is applied to each range list used with these names, so positions stay
                // aligned.
                var bandNames = BandDefinition.NordenixBandDefinitions().Bands.Select(definition => definition.Label).ToList();
                bandNames.RemoveAt(BandDefinition.NordenixAlpha1BandIndex);
                bandNames.RemoveAt(BandDefinition.NordenixAlpha1BandIndex);
                // Image file names are the remaining band labels plus .jpeg, so the images must be
                // saved under exactly these names.
                var zScoreImageFileNames = bandNames.Select(label => label + ".jpeg").ToList();

                // Summary pages use their own band set. Titles show the label and frequency
                // limits, so a band labelled L from 8 to 12 Hz is titled "L (8-12 Hz)", and the
                // images are the NoLegend variants.
                var definitions = BandDefinition.ZScoreSummaryBandDefinitions();
                var zScoreImageTitles = definitions.Bands.Select(definition => $"{definition.Label} ({definition.FMinHz}-{definition.FMaxHz} Hz)").ToList();

                var zScoreWithoutLegendImageNames = definitions.Bands.Select(definition => definition.Label + "NoLegend.jpeg").ToList();

                var useGenderAwareZScores = settingsService.UseGenderAwareZScores;
                // Reads Gender without a null check, so patient information must be present
                // whenever Z-scores are included.
                var isFemale = patientInformation.Gender == GenderType.Female.ToString();
                // These summary ranges are not reduced; only the detailed entries further down
                // drop the two bands.
                var zScoreRanges = GetZScoreRangesForHeadMaps(HeadMapType.AbsolutePowerBand, powerAnalysisCalculator, adapter.GetZScoreCondition(), montageOptions.MontageType, adapter.PatientAgeAtRecording,
                                                              settingsService.ZScoreRange, useGenderAwareZScores, isFemale);

                zScoredSummaryHeadMaps.Add(new ZScoredHeadMapImageInformation()
                {
                    Title = "Absolute Power",
                    FolderName = CommonPathConst.ReportBandAbsolutePowerZScoresHeadMapPath(fileName),
                    FileNames = zScoreWithoutLegendImageNames,
                    ZScoreRanges = zScoreRanges,
                    Titles = zScoreImageTitles
                });

                zScoreRanges = GetZScoreRangesForHeadMaps(HeadMapType.RelativePower, powerAnalysisCalculator, adapter.GetZScoreCondition(), montageOptions.MontageType, adapter.PatientAgeAtRecording,
                                                          settingsService.ZScoreRange, useGenderAwareZScores, isFemale);
                zScoredSummaryHeadMaps.Add(new ZScoredHeadMapImageInformation()
                {
                    Title = "Relative Power",
                    FolderName = CommonPathConst.ReportRelativePowerZScoresPath(fileName),
                    FileNames = zScoreWithoutLegendImageNames,
                    ZScoreRanges = zScoreRanges,
                    Titles = zScoreImageTitles
                });

                // For the detailed absolute entry, both the Z-score ranges and the absolute ranges
                // are cut by the same two bands as bandNames, so index i of each list describes
                // the same band.
                zScoreRanges = GetZScoreRangesForHeadMaps(HeadMapType.AbsolutePowerBand, powerAnalysisCalculator, adapter.GetZScoreCondition(), montageOptions.MontageType, adapter.PatientAgeAtRecording,
                                                          settingsService.ZScoreRange, useGenderAwareZScores, isFemale);
                zScoreRanges.RemoveAt(BandDefinition.NordenixAlpha1BandIndex);
                zScoreRanges.RemoveAt(BandDefinition.NordenixAlpha1BandIndex);

                var absRanges = GetAbsoluteRangesForHeadMaps(HeadMapType.AbsolutePowerBand, powerAnalysisCalculator, adapter.GetZScoreCondition(), montageOptions.MontageType, adapter.PatientAgeAtRecording,
                                                                  settingsService.ZScoreRange);
                absRanges.RemoveAt(BandDefinition.NordenixAlpha1BandIndex);
                absRanges.RemoveAt(BandDefinition.NordenixAlpha1BandIndex);

                var title = string.Empty;
                // Condition only sets the title prefix; any condition other than eyes open or eyes
                // closed is shown as Unknown.
                switch (adapter.Condition)
                {
                    case EvaluatedCondition.EyesOpen:
                        title = "Eyes Open";
                        break;
                    case EvaluatedCondition.EyesClosed:
                        title = "Eyes Closed";
                        break;
                    default:
                        title = "Unknown";
                        break;
                }

                // Z-score images come from FolderName and the matching absolute images from
                // AbsoluteImagesFolder, both under the same file names.
                zScoredHeadMaps.Add(new ZScoredHeadMapImageInformation()
                {
                    Title = title + " Absolute Power Summary",
                    TextAfterTitle = "Z-Score Normative (Top) / Absolute Value in Micro Volts Squared (Bottom)",
                    FolderName = CommonPathConst.ReportBandAbsolutePowerZScoresHeadMapPath(fileName),
                    FileNames = zScoreImageFileNames,
                    ZScoreRanges = zScoreRanges,
                    AbsoluteRanges = absRanges,
                    Titles = bandNames,
                    AbsoluteImagesFolder = CommonPathConst.ReportBandAbsolutePowerHeadMapPath(fileName)
                });

                zScoreRanges = GetZScoreRangesForHeadMaps(HeadMapType.RelativePower, powerAnalysisCalculator, adapter.GetZScoreCondition(), montageOptions.MontageType, adapter.PatientAgeAtRecording,
                                                                      settingsService.ZScoreRange, useGenderAwareZScores, isFemale);
                zScoreRanges.RemoveAt(BandDefinition.NordenixAlpha1BandIndex);
                zScoreRanges.RemoveAt(BandDefinition.NordenixAlpha1BandIndex);

                absRanges = GetAbsoluteRangesForHeadMaps(HeadMapType.RelativePower, powerAnalysisCalculator, adapter.GetZScoreCondition(), montageOptions.MontageType, adapter.PatientAgeAtRecording,
                                                                  settingsService.ZScoreRange);
                absRanges.RemoveAt(BandDefinition.NordenixAlpha1BandIndex);
                absRanges.RemoveAt(BandDefinition.NordenixAlpha1BandIndex);

                zScoredHeadMaps.Add(new ZScoredHeadMapImageInformation()
                {
                    Title = title + " Relative Power",
                    TextAfterTitle = "Z-Score Normative (Top) / Percent Value % (Bottom)",
                    FolderName = CommonPathConst.ReportRelativePowerZScoresPath(fileName),
                    FileNames = zScoreImageFileNames,
                    ZScoreRanges = zScoreRanges,
                    AbsoluteRanges = absRanges,
                    Titles = bandNames,
                    AbsoluteImagesFolder = CommonPathConst.ReportRelativePowerPath(fileName)
                });

                // Power ratios skip the band removal. Their titles are the ratio labels, and their
                // file names come from mapping each label through PowerRatioLabel2FileName.
                zScoreRanges = GetZScoreRangesForHeadMaps(HeadMapType.PowerRatio, powerAnalysisCalculator, adapter.GetZScoreCondition(), montageOptions.MontageType, adapter.PatientAgeAtRecording,
                                                          settingsService.ZScoreRange, useGenderAwareZScores, isFemale);
                absRanges = GetAbsoluteRangesForHeadMaps(HeadMapType.PowerRatio, powerAnalysisCalculator, adapter.GetZScoreCondition(), montageOptions.MontageType, adapter.PatientAgeAtRecording,
                                                         settingsService.ZScoreRange);

                var powerRatioLabels = new NordenixPowerBasedSpectralVariableCalculator().GetAllPowerRatioLabels();
                zScoreImageFileNames = powerRatioLabels.Select(NordenixPowerBasedSpectralVariableCalculator.PowerRatioLabel2FileName).ToList();

                zScoredHeadMaps.Add(new ZScoredHeadMapImageInformation()
                {
                    Title = title + " Power Ratios",
                    TextAfterTitle = "Z-Score Normative (Top) / Absolute Ratio-a/b- (Bottom)",
                    FolderName = CommonPathConst.ReportPowerRatioZScoresPath(fileName),
                    FileNames = zScoreImageFileNames,
                    ZScoreRanges = zScoreRanges,
                    AbsoluteRanges = absRanges,
                    Titles = powerRatioLabels,
                    AbsoluteImagesFolder = CommonPathConst.ReportPowerRatioHeadMapPath(fileName)
                });
            }
            else
            {
                // When Z-scores were requested but the check failed, each Z-score list holds a
                // single entry carrying only the check's message. When they were not requested,
                // both lists stay null.
                if (settingsService.IsIncludeZScoreReport)
                {
                    zScoredHeadMaps = new List<ZScoredHeadMapImageInformation>()
                    {
                        new()
                        {
                            AlternateText = alternateText
                        },
                    };
                    zScoredSummaryHeadMaps = new List<ZScoredHeadMapImageInformation>()
                    {
                        new()
                        {
                            AlternateText = alternateText
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Sorts single-Hz images numerically by the integer in names such as "12 Hz.jpeg", giving
        /// 1, 2, 10 instead of the ordinal 1, 10, 2. Each value is rebuilt as "N Hz" and mapped
        /// back to the first path containing a backslash, that text and a dot. A name that is not
        /// an integer after stripping makes Convert.ToInt32 throw, and a rebuilt name with no match
        /// makes First throw.
        /// </summary>
        private static List<string> OrderByCustom(List<string> getFileNames)
        {
            var names = getFileNames.Select(x =>
                                                    {
                                                        var fileInfo = new FileInfo(x);
                                                        // Replace removes every occurrence of the extension
                                                        // text and of " Hz", not only a trailing one.
                                                        return Convert.ToInt32(fileInfo.Name.Replace(fileInfo.Extension, null).Replace(" Hz", null));
                                                    }).OrderBy(x => x).Select(x => $"{x} Hz").ToList();
            // Rewrites the list in place from rebuilt names to full paths, keeping the numeric
            // order.
            for (int i = 0; i < names.Count; i++)
            {
                var realNames = getFileNames.First(x => x.Contains(@"\" + names[i] + "."));
                names[i] = realNames;
            }
            return names;
        }
        /// <summary>
        /// Formats seconds as hh:mm:ss from the TimeSpan parts, truncating fractions. Days are not
        /// printed, so 3725.4 gives 01:02:05 and 90000 (one day and one hour) gives 01:00:00.
        /// </summary>
        public static string SecondsToElapsedFormat(double second)
        {
            var t = TimeSpan.FromSeconds(second);
            return $"{t.Hours:D2}:{t.Minutes:D2}:{t.Seconds:D2}";
        }

        /// <summary>
        /// Builds Z-score head maps (second GetHeadMaps argument true) and returns one range per
        /// map, taken by GetRange over that map's channel values, in map order. Each call
        /// recomputes the maps, so repeated calls for the same type repeat the work.
        /// </summary>
        public static List<DoubleRange> GetZScoreRangesForHeadMaps(HeadMapType headMapType, PowerAnalysisCalculator powerAnalysisCalculator, ZScoreCondition condition,
                                                                   MontageType montageType, int age, double zScoreRange, bool useGenderAwareZScores, bool isFemale)
        {
            var maps = HeadMapHelper.GetHeadMaps(headMapType, true, false, powerAnalysisCalculator, condition, montageType, age, zScoreRange, useGenderAwareZScores, isFemale);
            var zRanges = new List<DoubleRange>(maps.Count);
            foreach (var map in maps)
            {
                zRanges.Add(map.ChannelData.GetRange());
            }

            return zRanges;
        }

        /// <summary>
        /// Works like the Z-score variant but with raw values (second argument false), and the
        /// gender arguments are not passed to GetHeadMaps.
        /// </summary>
        public static List<DoubleRange> GetAbsoluteRangesForHeadMaps(HeadMapType headMapType, PowerAnalysisCalculator powerAnalysisCalculator, ZScoreCondition condition,
                                                                     MontageType montageType, int age, double zScoreRange)
        {
            var maps = HeadMapHelper.GetHeadMaps(headMapType, false, false, powerAnalysisCalculator, condition, montageType, age, zScoreRange);
            var zRanges = new List<DoubleRange>(maps.Count);
            foreach (var map in maps)
            {
                zRanges.Add(map.ChannelData.GetRange());
            }
            return zRanges;
        }
    }



}
