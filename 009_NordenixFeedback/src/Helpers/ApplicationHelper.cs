/*
 * Keeps the main window's title and one recording file path that the whole process shares. The
 * title setters put a fixed constant first and do nothing while there is no main window. The path
 * is written and read under a shared lock object.
 */
using System.IO;
using System.Windows;

namespace Nordenix.Feedback.Helpers
{
    public static class ApplicationHelper
    {
        private const string Title = "Nordenix Feedback";
        /// <summary>
        /// The lock object is created in the static constructor before any member can run, so the
        /// path accessors always have a non-null monitor to take.
        /// </summary>
        private static readonly object _lockCurrentRecordingFilePath;
        private static string _currentRecordingFilePath;

        static ApplicationHelper()
        {
            _lockCurrentRecordingFilePath = new object();
        }

        public static void SetDefaultTitle()
        {
            if (Application.Current.MainWindow != null)
                Application.Current.MainWindow.Title = Title;
        }

        public static void SetTitle(string title)
        {
            // A call with "s1" sets the title to the constant, then " | ", then "s1".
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
        /// This reads the field without taking the lock. For "C:\rec\s1.edf" it returns "s1", and
        /// Path.GetFileNameWithoutExtension returns null while the path is null.
        /// </summary>
        public static string CurrentRecordingFileNameWithoutExtension => Path.GetFileNameWithoutExtension(_currentRecordingFilePath);
    }
}
