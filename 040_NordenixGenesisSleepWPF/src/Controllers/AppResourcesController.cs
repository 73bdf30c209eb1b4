/*
 * Holds the location of the user's docking layout file inside the shared application folder, and
 * prepares it at startup: InitializeApp copies the shipped default layout into place when no user
 * copy exists yet.
 */
using Nordenix.Common.Scenarios.Controllers;
using System;
using System.IO;

namespace Nordenix.GenesisSleep.WPF.Controllers;

public static class AppResourcesController
{
    //----Directories
    public static string AppFolder => CommonAppResourcesController.AppFolder;

    public static string UserDockingLayoutFilePath = Path.Combine(AppFolder, "UserDockingLayout.xml");

    public static void InitializeApp()
    {
        _initDirectories();
        _deleteOldTempFiles();
        _copyConfigFiles();
    }

    private static void _copyConfigFiles()
    {
        // An existing user layout is kept as it is, so a saved arrangement survives restarts.
        if (!File.Exists(UserDockingLayoutFilePath))
        {
            File.Copy(Environment.CurrentDirectory + "\\Resources\\Files\\DefaultDockingLayout.xml", UserDockingLayoutFilePath);
        }
    }

    public static void ClearAppOnExit()
    {
        // Leave blank
    }

    private static void _initDirectories()
    {
        // Leave blank
    }

    private static void _deleteOldTempFiles()
    {
        // Leave blank
    }
}
