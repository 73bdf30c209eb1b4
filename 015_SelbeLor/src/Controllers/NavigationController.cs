/*
 * Holds the string keys for navigation: one view key for the dashboard, options, test, recovery,
 * study and group study pages, and one key per audio, visual and mixed task for the task, analysis
 * and ERP graph pages. It also holds a TaskType name and the strings Audio, Visual and Mixed.
 */
namespace SelbeLor.Controllers;

public class NavigationController
{
    /// <summary>
    /// These fields are static but not readonly, so any code can reassign a key while the program
    /// runs.
    /// </summary>
    public static string NavigateToDashboard = "Dashboard";
    public static string NavigateToOptions = "Options";
    public static string NavigateToVisualTask = "VisualTask";
    public static string NavigateToAudioTask = "AudioTask";
    public static string NavigateToMixedTask = "MixedTask";
    public static string NavigateToTestPage = "TestPage";
    public static string NavigateToRecoverTemporaryRecordingPage = "RecoverTemporaryRecordingPage";
    public static string NavigateToGroupStudy = "ERPGroupStudyPage";
    public static string TaskType = "TaskType";
    public static string NavigateToTaskAnalysis = "TaskAnalysis";
    public static string NavigateToAudioTaskAnalysis = "AudioTaskAnalysis";
    public static string NavigateToVisualTaskAnalysis = "VisualTaskAnalysis";
    public static string NavigateToMixedTaskAnalysis = "MixedTaskAnalysis";
    public static string NavigateToERPGraph = "ERPGraph";
    public static string NavigateToAudioTaskERPGraph = "AudioTaskERPGraph";
    public static string NavigateToVisualTaskERPGraph = "VisualTaskERPGraph";
    public static string NavigateToMixedTaskERPGraph = "MixedTaskERPGraph";
    public static string Audio = "Audio";
    public static string Visual = "Visual";
    public static string Mixed = "Mixed";
    public static string NavigateToStudy = "Study";
}
