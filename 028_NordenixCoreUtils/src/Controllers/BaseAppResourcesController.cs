/*
 * Builds the paths of shared folders and files under the current user's local application data
 * folder. Every property recomputes its path on each read, so there is no cached state.
 */
using System;
using System.IO;

namespace Nordenix.CoreUtils.Controllers
{
    public static class BaseAppResourcesController
    {
        #region Folders

        /// <summary>
        /// Nordenix application common folder. all nordenix applications use this folder for 
        /// their log, settings, etc.
        /// </summary>
        public static string CommonFolder
        {
            get
            {
                // LocalApplicationData is per user, so the resulting path differs between user
                // accounts.
                string localAppDataFolder = System.Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData);

                return Path.Combine(localAppDataFolder, "NordenixCommon");
            }
        }

        private static string MatlabLibFolder
        {
            get { return Path.Combine(CommonFolder, "MatlabLib"); }
        }

        public static string MatlabLib2026Folder
        {
            get { return Path.Combine(MatlabLibFolder, "r2026a"); }
        }

        public static string MatlabLib2026VersionPath
        {
            // Resolves to CommonFolder\MatlabLib\r2026a\R2026AVersion.txt.
            get { return Path.Combine(MatlabLib2026Folder, "R2026AVersion.txt"); }
        }

        #endregion Folders

        #region File names
        /// <summary>
        /// A bare file name with no folder. Callers combine it with a folder themselves.
        /// </summary>
        public static string MatlabLib2026Filename
        {
            get { return "NorleVex.ctf"; }
        }

        #endregion File names
    }
}
