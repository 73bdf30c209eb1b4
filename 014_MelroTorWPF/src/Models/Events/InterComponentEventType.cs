/*
 * Names the kinds of events that components send to one another, covering selection, recording,
 * documents, markers, reports, charts and option updates.
 */
namespace MelroTor.WPF.Models.Events
{
    public enum InterComponentEventType
    {
        /// <summary>
        /// Only this member has an explicit value, and each later one counts up by one, so
        /// RecordingModeChanged is 1 and FileSaved is 33; inserting or reordering members shifts
        /// every value after that point.
        /// </summary>
        WindowSelection = 0,
        RecordingModeChanged,
        DocumentOpened,
        DocumentOpenedRequest,
        AllocationTimeChanged,
        SelectMarker,
        ShowOnlySelectedMarkers,
        ShowMarkers,
        AnalyzeSelection,
        CombinedSpectrumRedrawComplete,
        StackedSpectrumRedrawComplete,
        HeadMapRedrawComplete,
        AnalyzeButtonSimulate,
        RecordingStarted,
        RecordingEnded,
        UpdatedMarkers,
        RemovedMarker,
        AddedMarker,
        /// <summary>
        /// The report members come in pairs, each name followed by its matching Completed value.
        /// </summary>
        EEGPlotReport,
        EEGPlotReportCompleted,
        AbsolutePowerCombinedSpectrumReport,
        AbsolutePowerCombinedSpectrumReportCompleted,
        AbsolutePowerStackedSpectrumReport,
        AbsolutePowerStackedSpectrumReportCompleted,
        CleanDataOnly,
        ToggleCleanDataOnly,
        OpenRecordingCommand,
        UpdateRecordingDefaultPatientInformation,
        ResetCharts,
        UpdateMontageOptions,
        UpdateHeartRateOptions,
        UpdateCombinedSpectrumOptions,
        UpdateStackedSpectrumOptions,
        FileSaved
    }
}
