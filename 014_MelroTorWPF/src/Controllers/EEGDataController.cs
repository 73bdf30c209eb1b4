/*
 * Removes both temp folders named by EEGAppResourcesController, deleting each one recursively and
 * only if it exists, so a missing folder is not an error. AppFolder and AppLicence are separate
 * paths under local application data, recomputed on each read.
 */
using System;
using System.IO;

namespace MelroTor.WPF.Controllers
{
    public static class EEGDataController
    {
        public static string AppFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelroTor/");
        public static string AppLicence => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelroTorLicense/");

        public static void ClearTemp()
        {
            if (Directory.Exists(EEGAppResourcesController.AppTempFolder))
                Directory.Delete(EEGAppResourcesController.AppTempFolder, true);
            if (Directory.Exists(EEGAppResourcesController.EEGExtractERPTempFolder))
                Directory.Delete(EEGAppResourcesController.EEGExtractERPTempFolder, true);
        }
    }
}
