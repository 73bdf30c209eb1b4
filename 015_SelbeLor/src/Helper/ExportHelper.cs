/*
 * After a successful export, asks the user whether to open the exported files and, on yes, opens
 * each path with its default program. Any exception is shown as an error message.
 */
using System.Diagnostics;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.DataTypes.Enums;
using SelbeLor.Services;

namespace SelbeLor.Helper
{
    public static class ExportHelper
    {
        /// <summary>
        /// The service is fetched from the shared provider on every access, not stored.
        /// </summary>
        private static IMessageBoxService _messageBoxService => CoreServicesProvider.Instance.Provider.MessageBoxService;

        public static void HandleExportResult(bool isSuccessful, List<string> filePaths)
        {
            if (!isSuccessful) return;

            try
            {
                var result = _messageBoxService.ShowYesNo("Exported, Would you like to open the file(s)?",
                    CustomDialogIcons.Question);
                // Any answer other than No opens the files.
                if (result == CustomDialogResults.No) return;
                foreach (var file in filePaths)
                    Process.Start(new ProcessStartInfo { FileName = file, UseShellExecute = true });
            }
            catch (System.Exception e)
            {
                _messageBoxService.ShowError(e.Message, "Open File Error");
            }
        }
    }
}
