using System.IO;
using Nordenix.Common.Scenarios.Controllers;

namespace SelbeLor.Controllers;

/// <summary>
/// Contains all of the common global variables for the ERP app.
/// </summary>
public static class ERPAppResourcesController
{
    /// <summary>
    /// Name of the application.
    /// </summary>
    public static string AppName => "SelbeLor";

    /// <summary>
    /// Path of ERP playback file.
    /// </summary>
    public static string PlaybackFilePath => ".\\Data\\TestRecordingWithHRData.nfx";

    /// <summary>
    /// Main application data folder.
    /// </summary>
    public static string AppFolder => Path.Combine(CommonAppResourcesController.CommonFolder, AppName);

    /// <summary>
    /// App Temp folder located in the main application data folder.
    /// </summary>
    public static string AppTempFolder => Path.Combine(AppFolder, CommonAppResourcesController.TempFolderName);
}
