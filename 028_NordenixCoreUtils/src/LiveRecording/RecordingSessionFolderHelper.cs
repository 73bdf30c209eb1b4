using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Nordenix.CoreUtils.LiveRecording
{
    /// <summary>
    /// Creates the session folder of a live recording.
    /// </summary>
    public static class RecordingSessionFolderHelper
    {
        /// <summary>
        /// Creates <c>&lt;rootFolder&gt;/&lt;appName&gt;Recording_&lt;session&gt;_&lt;timestamp&gt;</c>
        /// and returns its path.
        /// </summary>
        /// <param name="rootFolder">Data root folder.</param>
        /// <param name="appName">App name providing the app folder prefix.</param>
        /// <param name="sessionName">Session name; "DN" if null.</param>
        public static string Create(string rootFolder, string appName, string sessionName)
        {
            var timestamp = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
            // Whitespace runs become a single underscore; "my test" gives "my_test".
            var session = Regex.Replace(sessionName ?? "DN", @"\s+", "_");
            // The timestamp has second resolution, so two sessions with the same name in the same
            // second share one folder.
            var folder = Path.Combine(rootFolder, $"{appName}Recording_{session}_{timestamp}");

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }
    }
}
