using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.Matlab
{
    public static class MatlabHelper
    {
        /// <summary>
        /// Reads a matrix that a MATLAB routine wrote: Int32 rows, Int32 columns, then the doubles column by column.
        /// </summary>
        public static async Task<double[,]> ReadDoubleMatrixFromBinaryFile(string filePath)
        {
            await using var stream = await FileSystemHelper.TryGetFileStreamAsync(filePath);
            using var reader = new BinaryReader(stream);
            return reader.FromBinaryReader2D();
        }

        /// <summary>
        /// Deletes the MATLAB Runtime's extraction caches ("mcrCache*") of the user: under MCR_CACHE_ROOT when it is
        /// set, else under the temporary folder's folder of the user. True when none remains.
        /// </summary>
        public static bool TryDeleteMCRCacheRoot(string userName)
        {
            var root = Environment.GetEnvironmentVariable("MCR_CACHE_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Path.GetTempPath(), userName);
            if (!Directory.Exists(root))
                return true;

            foreach (var cache in Directory.GetDirectories(root, "mcrCache*"))
            {
                try
                {
                    Directory.Delete(cache, true);
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                }
            }

            return !Directory.GetDirectories(root, "mcrCache*").Any();
        }
    }
}
