using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.CoreUtils.ERPProcessing;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.CoreUtils.DataProcessing;
using Prism.Ioc;

namespace SelbeLor.Controllers;

/// <summary>
/// Holds the app's data folders and handles saving, opening and exporting sessions and task XDF
/// files.
/// </summary>
public class ERPDataController : ErpDocumentControllerBase
{
    private readonly IMessageBoxService _messageBoxService;
        
    public static string AppName => "SelbeLor";

    /// <summary>
    /// Common application data folder.
    /// Local App Data Folder, App should have access.
    /// </summary>
    public static string CommonFolder => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NordenixCommon");

    /// <summary>
    /// App Temp folder located in the main application data folder.
    /// </summary>
    public static string AppTempFolder => Path.Combine(AppFolder, "Temp");
    /// <summary>
    /// Scratch folder used for unpacking sessions opened by OpenERPData.
    /// </summary>
    public static string AppTempUnzipFolder => Path.Combine(AppTempFolder, "Unzip");
    /// <summary>
    /// Temp Audio Task File path
    /// </summary>
    public static string AudioTaskFilePath => Path.Combine(AppTempFolder, "AudioTask.xdf");
    /// <summary>
    /// Temp Visual Task File path
    /// </summary>
    public static string VisualTaskFilePath => Path.Combine(AppTempFolder, "VisualTask.xdf");
    /// <summary>
    /// Temp Mixed Task File path
    /// </summary>
    public static string MixedTaskFilePath => Path.Combine(AppTempFolder, "MixedTask.xdf");
    /// <summary>
    /// Temporary folder name
    /// </summary>
    public static string EEGLabWorkingFolderName => "EEGLABWorkingFolder";
    /// <summary>
    /// Main application data folder located in the common folder.
    /// </summary>
    public static string AppFolder => $"{Path.Combine(CommonFolder, AppName)}/";
    /// <summary>
    /// Contains all of the sessions recordings.
    /// </summary>
    public static string AppSessions => $"{Path.Combine(AppFolder, @"Sessions/")}";
    /// <summary>
    /// Path containing the stims,GIFs.
    /// </summary>
    public static string AppMedia => $"{Path.Combine(AppFolder, "Media/")}";
    /// <summary>
    /// Path containing the stims shipped with the application.
    /// </summary>
    private static string StimsInAppFolder =>
        Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Media/", "Stims/");
    /// <summary>
    /// Path the shipped stims are copied to; they are browsed from here inside the app.
    /// </summary>
    public static string AppStims => $"{Path.Combine(AppMedia, "Stims/")}";
    /// <summary>
    /// Path containing the saved reconstruct jsons.
    /// </summary>
    public static string AppReconstruct => $"{Path.Combine(AppFolder, @"Reconstruct/")}";
    /// <summary>
    /// Path containing the saved login file.
    /// </summary>
    public static string AppLicence => $"{Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SelbeLorLicence/")}";
    /// <summary>
    /// Path containing the crosshair image.
    /// </summary>
    public static string CrossHairPath => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources/", "crosshair.png");

    /// <summary>
    /// Constructor.
    /// </summary>
    public ERPDataController()
    {
        // The constructor creates every working folder, so later file operations can assume they
        // exist.
        _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();

        // Make sure that all needed files/folders are created.
        Directory.CreateDirectory(AppFolder);
        Directory.CreateDirectory(AppSessions);
        Directory.CreateDirectory(AppTempFolder);
        Directory.CreateDirectory(AppTempUnzipFolder);
        Directory.CreateDirectory(AppMedia);
        Directory.CreateDirectory(AppStims);
        Directory.CreateDirectory(AppReconstruct);
    }

    /// <summary>
    /// Saves the current session information under the given folder.
    /// </summary>
    /// <param name="copyVideos"></param>
    /// <param name="filePath"></param>
    public void SaveERPData(bool copyVideos, string filePath, SessionData sessionData)
    {
        // The temporary task XDF files are passed in as the sources for the save.
        var results = SaveERPData(copyVideos, filePath, sessionData, AppTempFolder, AudioTaskFilePath, VisualTaskFilePath, MixedTaskFilePath);

        // A null or empty result means there is nothing to report.
        if (results == null || !results.Any()) return;

        var action = copyVideos ? "copy" : "move";
        var sb = new StringBuilder();
        foreach (var r in results)
        {
            if (!r.IsSuccessful)
            {
                sb.AppendLine($"Failed to {action} {r.Information} video. ");
                _ = NordenixLogHelper.LogForDiagnosticsAsync(r.Exception, "Save ERP Data Video Error");
            }
        }

        // The warning is shown whenever results is non-empty, even if every item succeeded.
        _messageBoxService.ShowWarning(sb.ToString(), "Video Error");
    }

    /// <summary>
    /// Opens the exported session under the given folder.
    /// </summary>
    /// <param name="filePath"></param>
    public async Task<SessionData> OpenERPData(string filePath)
    {
        try
        {
            // A non-empty message is a warning from the base class; the session still opens.
            var result = OpenERPData(filePath, AppTempFolder, AppTempUnzipFolder, out var message);
            if (!string.IsNullOrEmpty(message)) _messageBoxService.ShowWarning(message);
            return result;
        }
        catch (Exception e)
        {
            // A failure shows the error, logs it and returns null, so callers must check for null.
            _messageBoxService.ShowError(e.Message, "Open Erp Error");
            await NordenixLogHelper.LogForDiagnosticsAsync(e, "Open Erp Error");
            return null;
        }
    }

    /// <summary>
    /// Returns the total size in bytes of every file under Sessions, and 0 if the folder is
    /// missing.
    /// </summary>
    public static long GetSizeOfAppSessions()
    {
        if (!Directory.Exists(AppSessions)) return 0;
            
        var dirInfo = new DirectoryInfo(AppSessions);
        var folderSize = DirectorySize(dirInfo);
        return folderSize;
    }

    /// <summary>
    /// Deletes every session subfolder recursively but leaves the files at the top level.
    /// </summary>
    public static void EmptyCache()
    {
        var dirInfo = new DirectoryInfo(AppSessions);

        foreach (var folder in dirInfo.EnumerateDirectories())
            folder.Delete(true);
    }

    /// <summary>
    /// Sums the file sizes of this folder and, recursively, of all its subfolders.
    /// </summary>
    private static long DirectorySize(DirectoryInfo dInfo)
    {
        var totalSize = dInfo.EnumerateFiles().Sum(file => file.Length);

        totalSize += dInfo.EnumerateDirectories().Sum(dir => DirectorySize(dir));

        return totalSize;
    }

    public void MoveTaskXDFFile(string tempFilePath, ERPTaskType taskType)
    {
        // Null or empty input is ignored, so no copy happens.
        if (tempFilePath.IsNullOrEmpty()) return;
            
        var fileName = "";
        if (taskType == ERPTaskType.Visual)
            fileName = "VisualTask.xdf";
        if (taskType == ERPTaskType.Audio)
            fileName = "AudioTask.xdf";
        if (taskType == ERPTaskType.Mixed)
            fileName = "MixedTask.xdf";
        // Copies and overwrites, keeping the source file; the target names match
        // AudioTaskFilePath, VisualTaskFilePath and MixedTaskFilePath.
        File.Copy(tempFilePath, Path.Combine(AppTempFolder, fileName), true);
    }

    /// <summary>
    /// Copies the temporary XDF for this task type to filePath, overwriting any existing file.
    /// </summary>
    public void ExportXDF(string filePath, ERPTaskType taskType)
    {
        var xdffilePath = "";

        if (taskType == ERPTaskType.Visual)
            xdffilePath = VisualTaskFilePath;

        if (taskType == ERPTaskType.Audio)
            xdffilePath = AudioTaskFilePath;

        if (taskType == ERPTaskType.Mixed)
            xdffilePath = MixedTaskFilePath;

        File.Copy(xdffilePath, filePath, true);
    }

    public void ExportModalities(System.Collections.Generic.List<ERPModalityInfo> modalities, string filefullpath)
    {
        ERPModalityInfo.WriteModalities2CsvFile(modalities, filefullpath);
    }

    /// <summary>
    /// Syncs the stims shipped with the app into the user's media folder, typically at startup.
    /// </summary>
    public static void CheckInAppFiles()
    {
        CheckInStimFiles();
    }

    private static void CheckInStimFiles()
    {
        // CreateDirectory returns the existing folder when it already exists.
        var appStimsDir = Directory.CreateDirectory(AppStims);
        var soundDirInApp = new DirectoryInfo(StimsInAppFolder);
        if (StimsInAppFolder == null) return;
        // Only the subfolders of the shipped Stims folder are copied, and files sitting at its top
        // level are skipped.
        var dirsInApp = soundDirInApp.GetDirectories();
        foreach (var d in dirsInApp)
        {
            var dirName = d.Name;
            var path = Path.Combine(appStimsDir.FullName, dirName + @"/");
            var directory = Directory.CreateDirectory(path);
            var fis = d.GetFiles();

            foreach (var fi in fis)
            {
                // A file missing from the target is copied straight away.
                if (directory.GetFiles().All(x => x.Name != fi.Name))
                {
                    fi.CopyTo(Path.Combine(directory.FullName, fi.Name), true);
                    continue;
                }
                //if file exists compare them by last modified info (utc datetime) that come from by their writing time
                var appFile = directory.GetFiles().First(x => x.Name == fi.Name);
                // Any difference in write time, newer or older, makes the shipped file overwrite
                // the user copy.
                if (appFile.LastWriteTimeUtc != fi.LastWriteTimeUtc)
                {
                    fi.CopyTo(Path.Combine(directory.FullName, fi.Name), true);
                }
            }
        }
    }
}
