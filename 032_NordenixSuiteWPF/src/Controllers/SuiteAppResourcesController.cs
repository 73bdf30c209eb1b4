/*
 * Builds the suite's application folder and file paths, each rooted under the shared common folder
 * so the temp, splash screen and EULA locations nest inside one app directory. Every property
 * recomputes its path on each access.
 */
using Nordenix.Common.Scenarios.Controllers;
using System.IO;

namespace Nordenix.Suite.WPF.Controllers
{
    public static class SuiteAppResourcesController
    {
        public static string AppName => "NordenixSuite";
        public static string AppFolder
        {
            get => Path.Combine(CommonAppResourcesController.CommonFolder, AppName);
        }
        public static string AppTempFolder => Path.Combine(AppFolder, CommonAppResourcesController.TempFolderName);
        public static string SplashScreenFolder => Path.Combine(AppFolder, "SplashScreen");
        /// <summary>
        /// Nested two levels down, through SplashScreenFolder under AppFolder.
        /// </summary>
        public static string SplashScreenVersionPath => Path.Combine(SplashScreenFolder, "SplashScreenVersion.txt");

        /// <summary>
        /// EULA Acceptance folder
        /// </summary>
        public static string EULAAcceptanceFolder => Path.Combine(AppFolder, "EULA");
    }
}
