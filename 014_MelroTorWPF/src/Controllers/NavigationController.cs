/*
 * Holds the string keys that name navigation targets, grouped by feature: head maps, stacked and
 * combined spectrums, EEG plots, heart rate, brain model and media, plus the tabular, options,
 * dashboard, patient and dummy views. Most feature groups pair a realtime or live key and a file
 * or offline key with a container key. The keys are public static fields, not constants, so a
 * reassignment at runtime is seen by every reader.
 */
namespace MelroTor.WPF.Controllers;

public class NavigationController
{
    public static string NavigateToTabular = "Tabular";
    public static string NavigateToOptions = "Options";
    public static string NavigateToDocumentDashboard = "DocumentDashboard";
    public static string NavigateToPatientWindow = "PatientWindow";

    //Head Map and Spectrum
    public static string NavigateToRealtimeHeadMap = "RealtimeHeadMap";
    public static string NavigateToFileHeadMap = "FileHeadMap";
    public static string NavigateToHeadMapContainer = "HeadMapContainer";

    public static string NavigateToStackedSpectrumContainer = "StackedSpectrumContainer";
    public static string NavigateToFileStackedSpectrum = "FileStackedSpectrum";
    public static string NavigateToRealtimeStackedSpectrum = "RealtimeStackedSpectrum";

    /// <summary>
    /// The value differs from the field name. Anything matched against this key must use
    /// "SpectrumContainer", not the word Combined.
    /// </summary>
    public static string NavigateToCombinedSpectrumContainer = "SpectrumContainer";
    public static string NavigateToRealtimeSpectrum = "RealtimeSpectrum";
    public static string NavigateToFileSpectrum = "FileSpectrum";


    //EEG
    public static string NavigateToOfflineEEGPlot = "CommonOfflineEEGPlot";
    public static string NavigateToLiveEEGPlot = "CommonLiveEEGPlot";
    public static string NavigateToEEGPlot = "EEGPlotContainer";

    //Dummy
    public static string NavigateToDummyDocument = "DummyDocument";
    public static string NavigateToDummyPane = "DummyPane";

    //Heart Rate
    public static string NavigateToHeartRate = "HeartRate";
    public static string NavigateToHeartRateFile = "HeartRateFile";
    public static string NavigateToHeartRateContainer = "HeartRateContainer";

    //Brain Model
    public static string NavigateBrainModel = "BrainModel";
    public static string NavigateBrainModelFile = "BrainModelFile";
    public static string NavigateToBrainContainer = "BrainContainer";

    //Common - Media
    public static string NavigateToMediaRealtime = "MediaRealtime";
    public static string NavigateToMediaFile = "MediaFile";
    public static string NavigateToMedia = "MediaContainer";
}
