/*
 * Two enums name the kinds of message exchanged between components: one for app, window, device,
 * chart, media, navigation and document messages, and one for patient list and workspace changes.
 * Both use default numbering from zero in declaration order. Inserting a member therefore shifts
 * every later value, which matters wherever values are stored or compared as integers.
 */
namespace Nordenix.Common.WPF.Models.Events
{
    public enum CommonInterComponentEventType
    {
        /// <summary>
        /// Dummy is 0, the default value of the enum.
        /// </summary>
        Dummy,
        CloseApp,
        WindowLoaded,
        WindowUnLoaded,
        HardwareConfigUpdated,
        SelectedDeviceChanged,
        FilteringAndMontageOptionsChanged,
        RenderingComplete,
        ChartStyleUpdated,
        FeedbackChartStyleUpdated,
        RefreshAnnotations,
        ChangeChannelVisibility,
        GetChannelVisibilities,
        UpdateEEGPlotScrollOptions,
        UpdateEEGChannelOptions,
        EEGPLotFileOpened,
        MediaFilePosition,
        MediaReplayed,
        MediaPlayed,
        MediaStopped,
        MoveToNextInterval,
        MediaTimeSlider,
        MediaChanged,
        StopMedia,
        Navigate,
        NavigationComplete,
        AVSideSwitched,
        ClearCharts,
        CloseDocument,
        CombinedSpectrumRequestChannelCheck,
        CombinedSpectrumVisibilityChanged,
        EnableAutoHardwareDetection,
        ResetMediaToEnd,
        DocumentActivated,
        ReleaseNotesClosed,
        ChartBackgroundColorChanged,
        IdentityApplying,
    }

    /// <summary>
    /// This enum is numbered from zero on its own, so its values overlap the ones above.
    /// </summary>
    public enum PatientInterComponentEventType
    {
        ImportPatients,
        UpdatedPatient,
        UpdatedRecordingPatientInformation,
        AddedPatient,
        DeletedPatient,
        ChangedWorkspace,
        Reinstate,
        RefreshPatientList,
        PatientSelectionAndFilterReset,
        CloseFile,
        ExportPatient,
    }
}
