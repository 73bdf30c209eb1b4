/*
 * Holds application-wide state for the main window: setting its title and tracking the current
 * recording file path behind a lock. It also checks an update feed through Velopack.
 */
using Velopack;
using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace MelroTor.WPF.Helpers
{
    public static class ApplicationHelper
    {
        const string Title = "MelroTor";
        /// <summary>
        /// Guards _currentRecordingFilePath between the setter and the getter.
        /// </summary>
        static readonly object _lockCurrentRecordingFilePath;
        static string _currentRecordingFilePath;

        static ApplicationHelper()
        {
            _lockCurrentRecordingFilePath = new object();
        }

        /// <summary>
        /// Does nothing when no main window exists yet.
        /// </summary>
        public static void SetDefaultTitle()
        {
            if (Application.Current.MainWindow != null)
                Application.Current.MainWindow.Title = Title;
        }

        public static void SetTitle(string title)
        {
            // Produces "MelroTor | name", e.g. SetTitle("rec1") gives "MelroTor | rec1".
            if (Application.Current.MainWindow != null)
                Application.Current.MainWindow.Title = $"{Title} | {title}";
        }

        public static void SetCurrentRecordingFilePath(string filePath)
        {
            lock (_lockCurrentRecordingFilePath)
            {
                _currentRecordingFilePath = filePath;
            }
        }

        public static string GetCurrentRecordingFilePath()
        {
            lock (_lockCurrentRecordingFilePath)
            {
                return _currentRecordingFilePath;
            }
        }
        
        /// <summary>
        /// Reads the field without taking the lock. A null path yields null, which in turn makes
        /// the paths in PathConst throw.
        /// </summary>
        public static string CurrentRecordingFileNameWithoutExtension => Path.GetFileNameWithoutExtension(_currentRecordingFilePath);
        public static bool OpenedByRecording { set; get; } = false;

        /// <summary>
        /// The UpdateManager is built from the configured feed address on every call.
        /// </summary>
        public static async Task<UpdateInfo> GetUpdateInfo()
        {
            // The feed address comes from the UpdateFeedUrl app setting.
            var updateManager = new UpdateManager(ConfigurationManager.AppSettings["UpdateFeedUrl"]);
            return await updateManager.CheckForUpdatesAsync();
        }
    }
}
