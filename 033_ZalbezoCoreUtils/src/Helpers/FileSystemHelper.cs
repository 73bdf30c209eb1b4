/*
 * Static file-system utilities: emptiness and size checks, delete and rename helpers, retrying
 * stream opening, lock checks, and paths under the user's local application data folder.
 * DataMapPath builds those paths and creates their parent folder. GetPatientDataDirectory relies
 * on that by ending its name with a separator, so the patient folder itself gets created.
 * CreateOrUpdatePatientDataDirectory then empties that folder or keeps it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.LocalDb;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class FileSystemHelper
    {
        public static string AwsDirInput => "C:\\Sites\\norvinor.example\\www\\uploads\\";

        /// <summary>
        /// Stops at the first entry found instead of listing the whole folder; a missing folder
        /// throws.
        /// </summary>
        public static bool IsDirectoryEmpty(string path)
        {
            using (var enumerator = Directory.EnumerateFileSystemEntries(path).GetEnumerator())
            {
                return !enumerator.MoveNext();
            }
        }

        /// <summary>
        /// A missing file is a silent no-op. A failed delete is written to the console and not
        /// rethrown.
        /// </summary>
        public static void TryDeleteFile(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"Delete failed: " + path + ", " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the total size in bytes of every file in d and, recursively, in all its
        /// subfolders; a missing folder counts as 0.
        /// </summary>
        public static long DirSize(DirectoryInfo d)
        {
            if (!d.Exists)
            {
                return 0;
            }

            long results = d.GetFiles().Sum(fi => fi.Length);

            DirectoryInfo[] dis = d.GetDirectories();
            return results + dis.Sum(DirSize);
        }

        /// <summary>
        /// Tries up to 30 opens, waiting delay milliseconds after each IOException, so about 29 ×
        /// delay in all. The exception filter stops catching on the last try, so a file still
        /// locked then throws instead of returning null; other exceptions throw at once. The caller
        /// owns the returned stream and must dispose it.
        /// </summary>
        public static async Task<FileStream> TryGetFileStreamAsync(string filePath, int delay)
        {
            FileStream stream = null;
            for (int numTries = 0; numTries < 30; numTries++)
            {
                try
                {
                    stream = new FileStream(filePath, FileMode.Open);
                    break;
                }
                catch (IOException) when (numTries < 29)
                {
                    await Task.Delay(delay);
                }
            }

            return stream;
        }

        /// <summary>
        /// Uses 100 ms between tries, up to about 2.9 seconds in all.
        /// </summary>
        public static async Task<FileStream> TryGetFileStreamAsync(string filePath)
        {
            return await TryGetFileStreamAsync(filePath, 100);
        }

        /// <summary>
        /// Renames an existing file out of the way to the first free name_oldN.ext, with N counting
        /// from 1. With "a.txt" and "a_old1.txt" present, "a.txt" becomes "a_old2.txt". Returns
        /// false, doing nothing, if the file is missing.
        /// </summary>
        public static bool SafeExistingFile(string filename)
        {
            if (!File.Exists(filename))
            {
                return false;
            }

            string ext = Path.GetExtension(filename);
            string name = Path.GetFileNameWithoutExtension(filename);
            string dir = Path.GetDirectoryName(filename) ?? "";
            int oldNumber = 1;
            string oldFileName;

            do
            {
                oldFileName = Path.Combine(dir, name + "_old" + oldNumber + ext);
                oldNumber++;
            }
            while (File.Exists(oldFileName));

            File.Move(filename, oldFileName);

            return true;
        }

        /// <summary>
        /// Combines the local application data folder, a fixed vendor folder, "Content" and the
        /// given parts. Unlike DataMapPath, it creates nothing.
        /// </summary>
        public static string ContentMapPath(params string[] fname)
        {
            return
                // ReSharper disable once AssignNullToNotNullAttribute
                Path.Combine(
                    Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "NorviNor,LLC",
                        "Content"),
                    Path.Combine(fname));
        }

        /// <summary>
        /// Creates the parent of the combined path if needed, so the caller can write the file at
        /// once. For a path ending in a separator, that parent is the path itself.
        /// </summary>
        public static string DataMapPath(params string[] fname)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            var path = Path.Combine(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "NorviNor,LLC"),
                Path.Combine(fname));

            // ReSharper disable once AssignNullToNotNullAttribute
            string dirName = Path.GetDirectoryName(path);
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }

            return path;
        }

        /// <summary>
        /// The folder name is the date of birth as yyyyMMdd, then the first and last name, joined
        /// by underscores. The trailing backslash makes DataMapPath create the patient folder
        /// itself.
        /// </summary>
        public static string GetPatientDataDirectory(Patient patient)
        {
            return DataMapPath(
                "Patients",
                patient.DOB.ToString("yyyyMMdd") + "_" + patient.FirstName + "_" + patient.LastName + "\\");
        }

        /// <summary>
        /// With fNew, everything inside the folder is deleted, subfolders recursively, while the
        /// folder itself stays. Without fNew, the folder is only created if it does not yet exist.
        /// </summary>
        public static void CreateOrUpdatePatientDataDirectory(Patient patient, bool fNew)
        {
            string dirPath = GetPatientDataDirectory(patient);
            bool fExists = Directory.Exists(dirPath);

            if (fNew)
            {
                // Empty existing directory
                if (fExists)
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    var di = new DirectoryInfo(dirPath);
                    foreach (var fi in di.GetFiles())
                    {
                        fi.Delete();
                    }

                    foreach (var mi in di.GetDirectories())
                    {
                        mi.Delete(true);
                    }
                }
                else
                {
                    Directory.CreateDirectory(dirPath);
                }
            }
            else if (!fExists)
            {
                Directory.CreateDirectory(dirPath);
            }
        }

        /// <summary>
        /// A missing file counts as not locked. Otherwise returns true when an exclusive read open
        /// fails with IOException; UnauthorizedAccessException is not caught and reaches the
        /// caller. FilePathHelper.IsFileAvailable answers the reverse question but returns false
        /// for a missing file.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            if (!File.Exists(file.FullName))
            {
                return false;
            }

            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }

            //file is not locked
            return false;
        }
    }
}
