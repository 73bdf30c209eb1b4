namespace Nordenix.Common.WPF.Models.Events
{
    /// <summary>
    /// Event kinds exchanged between components; Dummy is the default value 0.
    /// </summary>
    public enum CommonInterComponentEventType
    {
        Dummy,
        CloseApp,
        RequestForClosingApplication = CloseApp,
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
        EEGPlotScrollTypeChanged = UpdateEEGPlotScrollOptions,
        UpdateEEGChannelOptions,
        PlotSettingChanged = UpdateEEGChannelOptions,
        /// <summary>
        /// Channel visibility and the Media values form request and notification pairs, so raise
        /// and handle them together.
        /// </summary>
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
        InvalidatePage
    }

    /// <summary>
    /// Events raised when patient data or the workspace changes.
    /// </summary>
    public enum PatientInterComponentEventType
    {
        ImportPatients,
        ImportPatient = ImportPatients,
        UpdatedPatient,
        EditPatient = UpdatedPatient,
        UpdatedRecordingPatientInformation,
        AddedPatient,
        CreatePatient = AddedPatient,
        DeletedPatient,
        DeletePatient = DeletedPatient,
        ChangedWorkspace,
        WorkspacePathChanged = ChangedWorkspace,
        Reinstate,
        ExportPatient
    }
}
