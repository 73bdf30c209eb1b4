/*
 * Reclaims disk space from old feedback sessions. In both the NewSessions and OpenSessions folders
 * it keeps the newest NFBSession_* subfolder by creation time and treats every other matching
 * subfolder as removable. GetTempSize sums the bytes of exactly the folders ClearTemp would
 * delete, so the two agree on what counts as temporary. Subfolders whose names don't match the
 * pattern are left alone.
 */
using System.IO;
using System;
using System.Linq;

namespace Nordenix.Feedback.Controllers
{
    public static class FeedbackDataController
    {
        public static void InitializeApp()
        {
        }

        public static void ClearTemp()
        {
            // ClearTemp does nothing when the Temp folder is missing; GetTempSize needs no such
            // guard because each helper checks its own folder.
            if (Directory.Exists(FeedbackAppResourcesController.AppTempFolder))
            {
                _deleteOldSessionSubfolders(FeedbackAppResourcesController.NewSessionsFolderPath);
                _deleteOldSessionSubfolders(FeedbackAppResourcesController.OpenSessionsFolderPath);
            }
        }

        public static long GetTempSize()
        {
            long totalSize = 0;

            totalSize += _getOldSessionSubfoldersSize(FeedbackAppResourcesController.NewSessionsFolderPath);
            totalSize += _getOldSessionSubfoldersSize(FeedbackAppResourcesController.OpenSessionsFolderPath);

            return totalSize;
        }

        private static void _deleteOldSessionSubfolders(string parentPath)
        {
            if (!Directory.Exists(parentPath))
            {
                return;
            }

            var parentFolder = new DirectoryInfo(parentPath);

            var sessionFolders = parentFolder
                .GetDirectories("NFBSession_*")
                .OrderByDescending(d => d.CreationTime)
                .ToList();

            // Keep the most recent folder and delete the rest
            var mostRecentFolder = sessionFolders.FirstOrDefault();

            // With no session folders, mostRecentFolder is null and the loop never runs; with one
            // folder, nothing is deleted. The reference comparison works because both sides come
            // from the same list.
            foreach (var folder in sessionFolders)
            {
                if (folder != mostRecentFolder)
                {
                    // Deletion is recursive, and a folder whose deletion throws is skipped
                    // silently so the remaining folders are still tried.
                    try
                    {
                        folder.Delete(true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static long _getOldSessionSubfoldersSize(string parentPath)
        {
            if (!Directory.Exists(parentPath))
            {
                return 0;
            }

            var parentFolder = new DirectoryInfo(parentPath);

            var sessionFolders = parentFolder
                .GetDirectories("NFBSession_*")
                .OrderByDescending(d => d.CreationTime)
                .ToList();

            // Skip the most recent folder
            var mostRecentFolder = sessionFolders.FirstOrDefault();

            long totalSize = 0;
            foreach (var folder in sessionFolders)
            {
                if (folder != mostRecentFolder)
                {
                    try
                    {
                        totalSize += _getDirectorySize(folder);
                    }
                    catch { }
                }
            }

            return totalSize;
        }

        /// <summary>
        /// Sums file lengths across all subfolders. GetFiles builds the whole array before the loop
        /// starts, so if it throws, the folder counts as 0 bytes rather than a partial sum.
        /// </summary>
        private static long _getDirectorySize(DirectoryInfo directoryInfo)
        {
            long size = 0;
            try
            {
                foreach (var fileInfo in directoryInfo.GetFiles("*", SearchOption.AllDirectories))
                {
                    size += fileInfo.Length;
                }
            }
            catch { }
            return size;
        }
    }
}
