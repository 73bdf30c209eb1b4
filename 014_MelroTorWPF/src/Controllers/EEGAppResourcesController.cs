/*
 * Sets up the application's folders and files under the shared common folder at startup. Most
 * paths are expression-bodied properties that are recomputed on each read, so they follow
 * CommonAppResourcesController.CommonFolder. The two docking layout paths are static fields, fixed
 * once when the type initializes. InitializeApp must run before the user layout is read: it
 * creates the temp folders and then seeds the user docking layout from the bundled default if none
 * exists. ClearAppOnExit copies the EEG division setting into its temporary counterpart through
 * the Prism container and logs any failure instead of throwing.
 */
using System.IO;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.Scenarios.Controllers;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Prism.Ioc;
using System;

namespace MelroTor.WPF.Controllers;

public static class EEGAppResourcesController
{
    public static string AppName => "MelroTor";
    
    public static string PlaybackFilePath => ".\\Data\\TestRecordingWithHRData.nfx";
    public static string AppFolder => Path.Combine(CommonAppResourcesController.CommonFolder, AppName);
    public static string AppTempFolder => Path.Combine(AppFolder, CommonAppResourcesController.TempFolderName);
    public static readonly string ZScoresFileName = $"CurrentZScores.bin";
    public static string UserDockingLayoutFilePath = Path.Combine(AppFolder, "UserDockingLayout.xml");
    public static string ResourceDefaultDockingLayoutFilePath = Environment.CurrentDirectory + $"\\Resources\\Files\\EEGDefaultDockingLayout.xml";
    public static string EEGExtractERPTempFolderName => "TempERP";
    
    public static string EEGExtractERPTempFolder => Path.Combine(AppFolder, EEGExtractERPTempFolderName);
    public static long TempTotalSize =>
        FileSystemHelper.DirSize(new DirectoryInfo(AppTempFolder))
        + FileSystemHelper.DirSize(new DirectoryInfo(EEGExtractERPTempFolder));

    public static void InitializeApp()
    {
        // Creating the temp subfolders also creates AppFolder, and the layout copy below needs
        // AppFolder as its target directory.
        _initDirectories();
        _deleteOldTempFiles();
        _copyConfigFiles();
    }

    private static void _copyConfigFiles()
    {
        if (!File.Exists(UserDockingLayoutFilePath))
        {
            // The Exists check above stops a saved user layout from being replaced, because
            // File.Copy here does not overwrite.
            File.Copy(ResourceDefaultDockingLayoutFilePath, UserDockingLayoutFilePath);
        }
    }

    public static void ClearAppOnExit()
    {
        try
        {
            var settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

            settingsService.EEGTempDivision = settingsService.EEGDivision;
        }
        catch (Exception e)
        {
            NordenixLogHelper.LogForDiagnosticsAsync(e, "ClearAppOnExit Crashes");
        }
    }

    private static void _initDirectories()
    {
        Directory.CreateDirectory(AppTempFolder);
        Directory.CreateDirectory(EEGExtractERPTempFolder);
    }

    private static void _deleteOldTempFiles()
    {
    }
    
}
