/*
 * Static path and file utilities: a recursive case-insensitive file search, network-path
 * detection, absolute and relative path conversion, media-type checks by extension through
 * MimeTypeMap, and name generation. NextAvailableFilename escapes the path and inserts a numbered
 * placeholder, then _getNextFilename probes the disk for a free index. No method keeps state, but
 * the disk-probing ones read the file system at call time, so their answers can change before the
 * caller acts on them.
 */
using System;
using MimeTypes;
using System.IO;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class FilePathHelper
    {
        /// <summary>
        /// Searches depth-first: files in the current folder are checked before any subfolder, and
        /// the first match wins. An error in a subfolder is caught inside that recursive call,
        /// which returns null, so the search goes on with its siblings. An error listing the
        /// current folder ends the search at this level. Errors are printed to the console, and a
        /// file that is not found also gives null.
        /// </summary>
        public static string FindFile(string parentFolder, string fileName)
        {
            try
            {
                // Recursive search for the file
                foreach (var file in Directory.GetFiles(parentFolder))
                {
                    if (Path.GetFileName(file).Equals(fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        return file;
                    }
                }

                foreach (var directory in Directory.GetDirectories(parentFolder))
                {
                    var result = FindFile(directory, fileName);
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                Console.WriteLine($"Access denied to folder: {parentFolder}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred: {ex.Message}");
            }

            return null; // Return null if the file is not found
        }

        /// <summary>
        /// Checks if the  Drive is a network drive
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsNetworkPath(string path)
        {
            // Detect UNC path
            if (path.StartsWith(@"\\") ||
                // Detect Unix/Linux NAS Path
                path.StartsWith("/") || path.StartsWith("\\"))
            {
                // Any path that starts with a slash or backslash, including a UNC prefix and a
                // rooted Unix-style path, counts as network without touching the disk.
                return true;
            }

            // For other paths the drive root, such as "C:\", decides. A relative path has an empty
            // root and gives false.
            string root = Path.GetPathRoot(path);

            if (CollectionHelper.IsNullOrEmpty(root))
            {
                return false;
            }

            DriveInfo driveInfo = new DriveInfo(root);

            // True only for a drive that the OS reports as network-mapped.
            return driveInfo.DriveType == DriveType.Network;
        }

        /// <summary>
        /// Path.Combine drops baseDirectory when relativePath is itself rooted, and GetFullPath
        /// resolves "." and ".." segments: base "C:\a\b" with "..\c" gives "C:\a\c". An empty
        /// relativePath throws ArgumentNullException rather than returning the base.
        /// </summary>
        public static string GetAbsolutePath(string baseDirectory, string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentNullException(nameof(relativePath));
            }

            // Combine the base directory and the relative path
            return Path.GetFullPath(Path.Combine(baseDirectory, relativePath));
        }

        /// <summary>
        /// Both paths must be absolute, since they go through the Uri constructor. Paths without an
        /// extension get a trailing separator first so they are read as folders. Example: from
        /// "C:\a\b" to "C:\a\c\d.txt" gives "C:\a\b\" and "C:\a\c\d.txt"; MakeRelativeUri yields
        /// "../c/d.txt", and the file-scheme branch turns it into "..\c\d.txt".
        /// </summary>
        public static string GetRelativePath(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException(nameof(fromPath));
            }

            if (string.IsNullOrEmpty(toPath))
            {
                throw new ArgumentNullException(nameof(toPath));
            }

            Uri fromUri = new Uri(AppendDirectorySeparatorChar(fromPath));
            Uri toUri = new Uri(AppendDirectorySeparatorChar(toPath));

            // Paths with different schemes, such as a file path and an http address, cannot be
            // related, so the target comes back unchanged.
            if (fromUri.Scheme != toUri.Scheme)
            {
                return toPath;
            }

            // MakeRelativeUri percent-encodes characters such as spaces; unescaping restores them.
            string relativePath = Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());

            if (string.Equals(toUri.Scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase))
            {
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        /// <summary>
        /// Any path with an extension counts as a file and is left alone, so a folder name
        /// containing a dot gets no separator.
        /// </summary>
        private static string AppendDirectorySeparatorChar(string path)
        {
            // Can only append a Directory, if you don't have a file
            if (!Path.HasExtension(path) &&
                !path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return path + Path.DirectorySeparatorChar;
            }

            return path;
        }

        /// <summary>
        /// Only the extension's MIME type from MimeTypeMap decides, and only its top-level type is
        /// checked; the file's content is never read.
        /// </summary>
        public static bool IsVideoFile(this string filePath)
        {
            string mimeType = MimeTypeMap.GetMimeType(Path.GetExtension(filePath));
            return mimeType.StartsWith("video");
        }

        public static bool IsAudioFile(this string filePath)
        {
            string mimeType = MimeTypeMap.GetMimeType(Path.GetExtension(filePath));
            return mimeType.StartsWith("audio");
        }

        public static bool IsImageFile(this string filePath)
        {
            string mimeType = MimeTypeMap.GetMimeType(Path.GetExtension(filePath));
            return mimeType.StartsWith("image");
        }

        /// <summary>
        /// True when the extension's MIME type is video, audio or image, that is, whenever any of
        /// the three checks above would be true.
        /// </summary>
        public static bool IsMediaFile(this string filePath)
        {
            string mimeType = MimeTypeMap.GetMimeType(Path.GetExtension(filePath));
            return
                mimeType.StartsWith("video")
                || mimeType.StartsWith("audio")
                || mimeType.StartsWith("image");
        }

        /// <summary>
        /// Moves the file name into a subfolder named after the file without its extension.
        /// "C:\x\clip.mp4" gives "C:\x\clip\clip.mp4", and with newExtension ".json" it gives
        /// "C:\x\clip\clip.json". Only the string is built; no folder is created.
        /// </summary>
        public static string AddSubfolderWithFileName(string filePath, string newExtension = null)
        {
            string dir = Path.GetDirectoryName(filePath);
            string fileNameWithExtension = Path.GetFileName(filePath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);

            // GetDirectoryName returns null for a root path, which has no folder to nest the file
            // under.
            if (dir == null)
            {
                throw new InvalidOperationException();
            }

            string newPath = Path.Combine(dir, fileNameWithoutExtension, fileNameWithExtension);

            if (newExtension != null)
            {
                return Path.ChangeExtension(newPath, newExtension);
            }

            return newPath;
        }

        /// <summary>
        /// Appends the local time to the second, then a dot and the extension. Names take the shape
        /// prefix + "yyyyMMddHHmmss" + "." + extension, so the extension is passed without its dot.
        /// </summary>
        public static string GenerateUniqueFileName(string prefix, string extension)
        {
            return

                prefix
                + DateTime.Now.ToString("yyyyMMddHHmmss")
                + "." + extension;
        }

        /// <summary>
        /// Finds the index n where the pattern with n - 1 exists and with n does not, starting from
        /// 1. The first loop doubles max until a free index appears; the second bisects between min
        /// (existing) and max (free). With (1), (2) and (3) present, max goes 2 then 4, pivot 3
        /// exists, and 4 is returned. This is the lowest free index only when the existing numbers
        /// form an unbroken run.
        /// </summary>
        static string _getNextFilename(string pattern)
        {
            // Formatting with index 1 does two jobs: it tests for a placeholder (an unchanged
            // string means there is none) and gives the first candidate.
            string tmp = string.Format(pattern, 1);
            if (tmp == pattern)
                throw new ArgumentException("The pattern must include an index place-holder", nameof(pattern));

            if (!File.Exists(tmp))
                return tmp; // short-circuit if no matches

            int min = 1, max = 2; // min is inclusive, max is exclusive/untested

            while (File.Exists(string.Format(pattern, max)))
            {
                min = max;
                max *= 2;
            }

            while (max != min + 1)
            {
                int pivot = (max + min) / 2;
                if (File.Exists(string.Format(pattern, pivot)))
                    min = pivot;
                else
                    max = pivot;
            }

            return string.Format(pattern, max);
        }

        /// <summary>
        /// Inserted before the extension, with {0} filled by the index, as in "report (2).txt".
        /// </summary>
        const string numberPattern = " ({0})";

        /// <summary>
        /// Returns path itself if it is free; otherwise returns the first numbered variant found by
        /// _getNextFilename. "C:\d\report.txt" becomes the pattern "C:\d\report ({0}).txt" and
        /// then, for example, "C:\d\report (1).txt".
        /// </summary>
        public static string NextAvailableFilename(string path)
        {
            // Short-cut if already available
            if (!File.Exists(path))
                return path;

            // Braces in the real path are doubled so string.Format keeps them literal and replaces
            // only the inserted {0}.
            string escaped = path.Replace("{", "{{").Replace("}", "}}");

            // If path has extension then insert the number pattern just before the extension and return next filename
            if (Path.HasExtension(path))
                return _getNextFilename(escaped.Insert(escaped.LastIndexOf(Path.GetExtension(escaped)), numberPattern));

            // Otherwise just append the pattern to the path and return next filename
            return _getNextFilename(escaped + numberPattern);
        }

        /// <summary>
        /// True only if the file can be opened for reading with no sharing, meaning no other handle
        /// holds it. A missing file throws FileNotFoundException, which is an IOException, so it
        /// also yields false. The stream is closed at once.
        /// </summary>
        public static bool IsFileAvailable(string filePath)
        {
            try
            {
                // Try to open the file with read access and no sharing
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return true;  // File is available
                }
            }
            catch (IOException)
            {
                return false; // File is in use or locked
            }
            catch (UnauthorizedAccessException)
            {
                return false; // Permission issues
            }
        }
    }
}
