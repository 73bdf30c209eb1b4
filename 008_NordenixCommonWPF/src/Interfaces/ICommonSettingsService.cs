/*
 * Declares the application-wide settings contract, extending IBaseSettingsService with values for
 * reports, EEG and heart-rate plotting, video and audio capture, backups, recent files, filtering
 * and montage, ERP task design, neurofeedback display and the assessment monitor. Most values are
 * read-write properties, while a few limits and defaults are read-only. Grouped operations cover
 * stimulus files, chart styles, typed report settings and resets by area. Changes are announced
 * through a single event that carries no data, so listeners must re-read whatever they depend on.
 */
using Nordenix.Arction.Control.Models.ChartStyles;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.DataProcessing;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.Scenarios.Models.Enums;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using Nordenix.Report;
using System;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Enums;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.Arction.Control.Models;
using Nordenix.Common.WPF.Models.Dtos;
using System.Windows.Media;
using System.Windows.Input;
using Zalbezo.Common.DataTypes.Enums;

namespace Nordenix.Common.WPF.Interfaces
{
    public interface ICommonSettingsService : IBaseSettingsService
    {
        /// <summary>
        /// Handlers get plain EventArgs with no word of which setting changed, and nothing in this
        /// contract ties the event to particular setters.
        /// </summary>
        event EventHandler CommonSettingsChangedEvent;
        string ReportLogoPath { get; set; }
        string ReportTitle { get; set; }
        SubLoretaOptions SubLoretaOptions { get; set; }
        bool IsIncludeHR { get; set; }
        /// <summary>
        /// The minimum and maximum startup screen lengths are get-only, so through this interface
        /// callers can set only the current length and cannot move the range.
        /// </summary>
        double MinEEGStartupScreenLength { get; }
        double MaxEEGStartupScreenLength { get; }
        double EEGStartupScreenLength { get; set; }
        double EEGTempDivision { get; set; }
        bool FillStackedSpectrums { get; set; }
        double CombinedSpectrumTraceThickness { get; set; }
        bool IsIncludeZScoreReport { get; set; }
        bool IsIncludeTabularReport { get; set; }
        string ChartStyle { get; set; }
        int AIReportMinCleanDataSec { get; set; }
        bool SaveVideo { get; set; }
        bool SaveAudio { get; set; }
        string SaveVideoPath { get; set; }
        string LastSelectedCamera { get; set; }
        string LastSelectedMic { get; set; }
        EEGDeviceSelectionType LastSelectedEEGDeviceSelectionType { get; set; }
        bool UseSyncCable { get; set; }
        string OfflineDuration { get; set; }
        bool BackupEnabled { get; set; }
        string BackupFolderPath { get; set; }
        DateTime? LastBackupDate { get; set; }
        List<string> RecentFiles { get; set; }
        BasicFilteringOptions Filtering { get; set; }
        MontageType MontageType { get; set; }
        string ACCDBFileName { get; set; }
        /// <summary>
        /// The path is get-only while the file name is settable, so callers can change only the
        /// name here and read the resulting path back.
        /// </summary>
        string ACCDBFilePath { get; }
        double HeartRateCenter { get; set; }
        double HeartRateDivision { get; set; }
        double EEGMaxDivision { get; set; }
        double EEGMinDivision { get; set; }
        double EEGDivision { get; set; }
        bool PatientAskSaving { get; set; }
        double Center { get; set; }
        /// <summary>
        /// Unlike the startup screen bounds, MinCenter and MaxCenter are settable, so callers can
        /// move the range as well as the value.
        /// </summary>
        double MinCenter { get; set; }
        double MaxCenter { get; set; }
        double EEGTraceThickness { get; set; }
        double HeartRateTraceThickness { get; set; }
        bool RequirePatientAndRecordingInformation { get; set; }
        double HRChannelScale { get; set; }
        double HRBChannelScale { get; set; }
        EEGScrollTypeOptions EEGPlotScrollTypeOptions { get; set; }
        List<ToolbarContextMenuDto> ToolbarContextMenuConfig { get; set; }
        bool ShowWarningMessageForRequiredPrograms { get; set; }
        ERPTaskScheme ERPTaskScheme { get; set; }
        bool IsTestSignal { get; set; }
        bool IsWarningStimEnabled { get; set; }
        bool IsRippleEffectEnabled { get; set; }
        int BucketCountForAudioAnalysis { get; set; }
        int BucketCountForVisualAnalysis { get; set; }
        int BucketCountForMixedAnalysis { get; set; }
        int NumberOfModalitiesForAudio { get; set; }
        int NumberOfModalitiesForVisual { get; set; }
        int NumberOfModalitiesForMixed { get; set; }
        int GoPercentageForAudioTask { get; set; }
        int GoPercentageForVisualTask { get; set; }
        int GoPercentageForMixedTask { get; set; }
        int PercentageForVisualStim { get; set; }
        int StimDurationForVisualTask { get; set; }
        int StimDurationForMixedTask { get; set; }
        int PolyGraphScale { get; set; }
        Color TaskPageBackgroundColor { get; set; }
        bool ShallExecuteLoreta { get; set; }
        bool ShallExecuteSIFT { get; set; }
        int StimulusPeriod { get; set; }
        FilterPackIIRSettings ERPFiltering { get; set; }
        Key TaskPageClickShortcut { get; set; }
        /// <summary>
        /// This is read-only, like FeedbackMarginUpdateIntervalDefault below, so it cannot be tuned
        /// through this interface.
        /// </summary>
        int NoMouseClickThreshold { get; }
        string FeedbackChartStyle { get; set; }
        double FeedbackAbsoluteRangeStdFactor { get; set; }
        double FeedbackSmoothing { get; set; }
        NormalizedRangeMode FeedbackNormalizedRangeMode { get; set; }
        double FeedbackNormalizedRangeManualMin { get; set; }
        double FeedbackNormalizedRangeManualMax { get; set; }
        int FeedbackMarginUpdateInterval { get; set; }
        int FeedbackMarginUpdateIntervalDefault { get; }
        double FeedbackTrimRangeMin { get; set; }
        double FeedbackTrimRangeMax { get; set; }
        int FeedbackSessionRecordingLength { get; set; }
        /// <summary>
        /// The normalized range maximum comes before the minimum, so positional calls must follow
        /// this order. marginUpdateInterval is a double here while the FeedbackMarginUpdateInterval
        /// property is an int, so any conversion is up to the implementation. absoluteRangeValue is
        /// named differently from FeedbackAbsoluteRangeStdFactor.
        /// </summary>
        void SetFeedbackSessionSettings(double normalizedRangeMax, double normalizedRangeMin, double marginUpdateInterval,
                           double absoluteRangeValue, double smoothing, NormalizedRangeMode NormalizedRangeMode, double FeedbackTrimRangeMin, double FeedbackTrimRangeMax);

        int AssessmentMonitorIndex { get; set; }
        LengthUnit AssessmentMonitorSettingsLengthUnit { get; set; }
        double AssessmentMonitorWidth { get; set; }
        double AssessmentMonitorDistance { get; set; }
        int AssessmentSoundDeviceId { get; set; }

        /// <summary>
        /// Stimulus files are addressed by modality flag, stimulus type and index. When filePath is
        /// omitted from the setter it is passed as null, and how null is handled is left to the
        /// implementation.
        /// </summary>
        string GetPathForStim(bool isVisual, StimType stimType, int stimIndex);
        void SetPathForStim(bool isVisual, StimType stimType, int stimIndex, string filePath = null);
        /// <summary>
        /// These take no modality flag, so images and sounds are split by method rather than by
        /// isVisual.
        /// </summary>
        List<string> GetImagePaths(StimType stimType);
        List<string> GetSoundPaths(StimType stimType);
        void SetEnableForStim(bool isVisual, StimType stimType, int stimIndex, bool isEnabled);
        List<bool> GetEnabledStims(bool isVisual, StimType stimType);

        /// <summary>
        /// T must derive from ReportSettingsBase and have a parameterless constructor. This lets an
        /// implementation build a fresh instance with new T() for any report type.
        /// </summary>
        T GetReportSettings<T>() where T : ReportSettingsBase, new();

        /// <summary>
        /// The main chart style is fetched for the channel names passed in, while the feedback
        /// style takes no arguments.
        /// </summary>
        ChartStyleModel GetChartStyle(List<string> channelNames);
        void SetChartStyle(ChartStyleModel styles);
        ChartStyleModel GetFeedbackChartStyle();
        void SetFeedbackChartStyle(ChartStyleModel style);

        /// <summary>
        /// Resets are split by area, so one group can be restored without touching the others.
        /// </summary>
        void ResetEEGSettings();
        void ResetERPSettings();
        void ResetReportSettings();
        void ResetSuiteSettings();
    }



}
