/*
 * Builds per-application resource paths under a shared common folder and creates the application
 * folder once InitializeApp supplies its name. Until InitializeApp runs, the folder name is empty,
 * so AppFolder resolves to CommonFolder itself and the docking layout file path points there.
 */
using Nordenix.CoreUtils.Controllers;
using System.IO;

namespace Nordenix.Common.Scenarios.Controllers
{
    public static class CommonAppResourcesController
    {
        private static string _appFolderName = string.Empty;

        public static string UserDockingLayoutFilePath =>
            Path.Combine(AppFolder, "UserDockingLayout.xml");

        public static string AppFolder => Path.Combine(CommonFolder, _appFolderName);
        public static string CommonFolder => BaseAppResourcesController.CommonFolder;
        public static string TempFolderName => @"Temp";

        public static void InitializeApp(string appFolderName)
        {
            _appFolderName = appFolderName;
            _initDirectories();
        }

        private static void _initDirectories()
        {
            // CreateDirectory also creates any missing parent folders and does nothing if the
            // folder already exists, so calling InitializeApp again is harmless.
            Directory.CreateDirectory(AppFolder);
        }
    }
}
