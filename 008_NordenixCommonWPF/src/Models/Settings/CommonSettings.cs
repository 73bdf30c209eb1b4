/*
 * Plain settings container grouped into general display, predefined marker colors, ERP,
 * neurofeedback, monitor and z-score, and backup options, with no logic of its own. Every bool,
 * number, enum, color and date member is nullable, so an unset value stays distinct from false,
 * zero or a default enum. Strings and lists start null. NFViewManagerBase reads and writes the
 * same kinds of values through the settings service, for example recent files and chart styles.
 */
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Models;
using System;
using System.Collections.Generic;
using Nordenix.Common.Scenarios.DataProcessing;
using Nordenix.Common.WPF.Models.Dtos;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.Arction.Control.Models;
using System.Windows;
using System.Windows.Media;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Enums;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.CoreUtils.Neurofeedback;

namespace Nordenix.Common.WPF.Models.Settings
{
    public class CommonSettings
    {
        #region General
        /// <summary>
        /// A null value in any of these nullable members means it was never set; a reader must
        /// supply its own default rather than treating it as false.
        /// </summary>
        public bool? DoNotShowSplashScreen { get; set; }
        public bool? DoNotShowLicenseExpiredMessage { get; set; }
        public bool? UseReportTemplate { get; set; }
        public bool? UseFontsFromTemplate { get; set; }
        public string ReportTemplatePath { get; set; }
        public string ReportLogoPath { get; set; }
        public string ReportTitle { get; set; }
        public string WorkspacePath { get; set; }
        public string PatientFolderName { get; set; }
        public string DBFileName { get; set; }
        public bool? IsEnableAutoDetectionOfHardware { get; set; }
        public SubLoretaOptions SubLoretaOptions { get; set; }
        public bool? IsIncludeHR { get; set; }

        public double? EEGStartupScreenLength { get; set; }

        public double? EEGTempDivision { get; set; }
        public bool? FillStackedSpectrums { get; set; }
        public double? CombinedSpectrumTraceThickness { get; set; }
        public bool? IsIncludeZScoreReport { get; set; }
        public bool? IsIncludeTabularReport { get; set; }
        public string ChartStyle { get; set; }
        /// <summary>
        /// NFViewManagerBase.SetRecentFiles replaces this list reference wholesale on the settings
        /// service instead of adding to it.
        /// </summary>
        public List<string> RecentFiles { get; set; }
        public BasicFilteringOptions Filtering { get; set; }
        public MontageType? MontageType { get; set; }
        public string ACCDBFileName { get; set; }
        public double? HeartRateCenter { get; set; }
        public double? HeartRateDivision { get; set; }
        /// <summary>
        /// The minimum, maximum and current division values are independent properties; nothing in
        /// this class keeps EEGDivision between EEGMinDivision and EEGMaxDivision.
        /// </summary>
        public double? EEGMaxDivision { get; set; }
        public double? EEGMinDivision { get; set; }
        public double? EEGDivision { get; set; }
        public bool? PatientAskSaving { get; set; }
        /// <summary>
        /// As with the divisions, Center is not checked against MinCenter and MaxCenter here.
        /// </summary>
        public double? Center { get; set; }
        public double? MinCenter { get; set; }
        public double? MaxCenter { get; set; }

        public double? EEGTraceThickness { get; set; }
        public double? HeartRateTraceThickness { get; set; }

        public bool? RequirePatientAndRecordingInformation { get; set; }

        public double? HRChannelScale { get; set; }
        public double? HRBChannelScale { get; set; }

        public EEGScrollTypeOptions EEGPlotScrollTypeOptions { get; set; }
        /// <summary>
        /// Each entry carries a title, an order and a selected flag; the list order is not required
        /// to match the Order values.
        /// </summary>
        public List<ToolbarContextMenuDto> ToolbarContextMenuConfig { get; set; }
        #endregion

        #region Predefined Marker Color Settings

        /// <summary>
        /// Holds one color string per predefined marker kind.
        /// NFViewManagerBase.ApplyPredefinedMarkerColors applies them through the settings
        /// service's GetPredefinedMarkerColor.
        /// </summary>
        public string CleanMarkerColor { get; set; }
        public string ArtifactMarkerColor { get; set; }
        public string BetaContentMarkerColor { get; set; }
        public string BetaSpindleMarkerColor { get; set; }
        public string SlowTransientsMarkerColor { get; set; }
        public string MuRhythmMarkerColor { get; set; }
        public string KindlingRhythmMarkerColor { get; set; }
        public string SpikeMarkerColor { get; set; }
        public string SharpMarkerColor { get; set; }
        public string SpikeAndWaveMarkerColor { get; set; }
        public string PolyspikeMarkerColor { get; set; }
        public string ComplexMarkerColor { get; set; }
        public string SleepSpindlesMarkerColor { get; set; }
        public string KComplexMarkerColor { get; set; }
        #endregion Predefined Marker Color Settings

        #region Settings about ERP

        public bool? ShowWarningMessageForRequiredPrograms { get; set; }
        public ERPTaskScheme? ERPTaskScheme { get; set; }
        public bool? IsTestSignal { get; set; }
        public bool? IsWarningStimEnabled { get; set; }
        public bool? IsRippleEffectEnabled { get; set; }
        /// <summary>
        /// The bucket, modality and go-percentage settings come as triples, one value each for the
        /// audio, visual and mixed tasks. The percentages are stored as plain ints with no range
        /// enforced here.
        /// </summary>
        public int? BucketCountForAudioAnalysis { get; set; }
        public int? BucketCountForVisualAnalysis { get; set; }
        public int? BucketCountForMixedAnalysis { get; set; }
        public int? NumberOfModalitiesForAudio { get; set; }
        public int? NumberOfModalitiesForVisual { get; set; }
        public int? NumberOfModalitiesForMixed { get; set; }
        public int? GoPercentageForAudioTask { get; set; }
        public int? GoPercentageForVisualTask { get; set; }
        public int? GoPercentageForMixedTask { get; set; }
        public int? PercentageForVisualStim { get; set; }

        public int? StimDurationForVisualTask { get; set; }
        public int? StimDurationForMixedTask { get; set; }

        public int? PolyGraphScale { get; set; }

        /// <summary>
        /// System.Windows.Media.Color is a struct, so it is wrapped in Nullable to allow an unset
        /// state like the other members.
        /// </summary>
        public Color? TaskPageBackgroundColor { get; set; }

        public bool? ShallExecuteLoreta { get; set; }
        public bool? ShallExecuteSIFT { get; set; }
        public FilterPackIIRSettings ERPFiltering { get; set; }
        public int? StimulusPeriod { get; set; }

        /// <summary>
        /// A WPF keyboard key, nullable so that no shortcut can be configured.
        /// </summary>
        public System.Windows.Input.Key? TaskPageClickShortcut { get; set; }

        public int? AIReportMinCleanDataSec { get; set; }

        /// <summary>
        /// ERP audio files paths
        /// </summary>
        public ERPMediaFilePaths ERPMediaFilePaths { get; set; }

        /// <summary>
        /// The duration is kept as text, so any parsing and validation happen wherever it is read.
        /// </summary>
        public string OfflineDuration { get; set; }
        public bool? SaveAudio { get; set; }
        public string SaveVideoPath { get; set; }
        public string LastSelectedCamera { get; set; }
        public string LastSelectedMic { get; set; }
        
        public bool? UseSyncCable { get; set; }
        #endregion

        #region Neurofeedback
        public string FeedbackChartStyle { get; set; }
        public double? FeedbackAbsoluteRangeStdFactor { get; set; }
        public double? FeedbackSmoothing { get; set; }
        /// <summary>
        /// The manual minimum and maximum below are stored beside the mode; nothing here checks
        /// that the minimum is below the maximum.
        /// </summary>
        public NormalizedRangeMode? FeedbackNormalizedRangeMode { get; set; }
        public double? FeedbackNormalizedRangeManualMin { get; set; }
        public double? FeedbackNormalizedRangeManualMax { get; set; }
        public int? FeedbackMarginUpdateInterval { get; set; }
        /// <summary>
        /// The trim bounds are independent doubles; their order is not enforced in this class.
        /// </summary>
        public double? FeedbackTrimRangeMax { get; set; }
        public double? FeedbackTrimRangeMin { get; set; }
        public int? FeedbackSessionRecordingLength { get; set; }
        #endregion

        #region Other
        public EEGDeviceSelectionType? LastSelectedEEGDeviceSelectionType { get; set; }
        public int? AssessmentMonitorIndex { get; set; }
        public LengthUnit? AssessmentMonitorSettingsLengthUnit { get; set; }
        public double? AssessmentMonitorWidth { get; set; }
        public double? AssessmentMonitorDistance { get; set; }
        public int? AssessmentSoundDeviceId { get; set; }

        //Z-Score settings
        public double? ZScoreRange { get; set; }
        /// <summary>
        /// The color is held as a string, like the marker colors, and the range width as a nullable
        /// double.
        /// </summary>
        public double? ZScoreNormalRange { get; set; }
        public string ZScoreNormalRangeColor { get; set; }
        public bool? UseGenderAwareZScores { get; set; }
        #endregion

        #region Backup Settings

        /// <summary>
        /// LastBackupDate stays null until a date is assigned, which separates "never recorded"
        /// from any real date.
        /// </summary>
        public bool? BackupEnabled { get; set; }
        public string BackupFolderPath { get; set; }
        public DateTime? LastBackupDate { get; set; }
        #endregion Backup
    }
}
