/*
 * Contract for application settings: workspace, patient and database locations, startup and
 * hardware flags, report template options, marker colors and z-score display ranges.
 */
namespace Nordenix.Common.Scenarios.Interfaces
{
    public interface IBaseSettingsService
    {
        void Reset();
        string WorkspacePath { get; set; }
        string PatientFolderName { get; set; }
        /// <summary>
        /// Read-only here, unlike DBFileName, which callers can set.
        /// </summary>
        string SQLLiteFilePath { get; }
        string DBFileName { get; set; }
        bool DoNotShowSplashScreen { get; set; }
        bool IsEnableAutoDetectionOfHardware { get; set; }
        bool DoNotShowLicenseExpiredMessage { get; set; }
        bool UseReportTemplate { get; set; }
        bool UseFontsFromTemplate { get; set; }
        string ReportTemplatePath { get; set; }
        string CleanMarkerColor { get; set; }
        string ArtifactMarkerColor { get; set; }
        string BetaContentMarkerColor { get; set; }
        string BetaSpindleMarkerColor { get; set; }
        string SlowTransientsMarkerColor { get; set; }
        string MuRhythmMarkerColor { get; set; }
        string KindlingRhythmMarkerColor { get; set; }
        string SpikeMarkerColor { get; set; }
        string SharpMarkerColor { get; set; }
        string SpikeAndWaveMarkerColor { get; set; }
        string PolyspikeMarkerColor { get; set; }
        string ComplexMarkerColor { get; set; }
        string SleepSpindlesMarkerColor { get; set; }
        string KComplexMarkerColor { get; set; }

        /// <summary>
        /// Returns a color for the named marker, taking a fallback color from the caller.
        /// </summary>
        string GetPredefinedMarkerColor(string markerName, string fallbackColor);
        double ZScoreRange { get; set; }
        double ZScoreNormalRange { get; set; }
        string ZScoreNormalRangeColor { get; set; }
        bool UseGenderAwareZScores { get; set; }
        /// <summary>
        /// Sets both z-score ranges in one call rather than through the two separate setters.
        /// </summary>
        void SetZScoreRanges(double zScoreRange, double zScoreNormalRange);
        void ResetTemplatesToDefault();
        /// <summary>
        /// Callers can leave out workspacePath; it then defaults to null and the implementation
        /// picks the folder.
        /// </summary>
        string PatientRecordingFolderFullName(int patientId, string workspacePath= null);
    }
}
