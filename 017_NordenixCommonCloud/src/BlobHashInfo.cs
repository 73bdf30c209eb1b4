/*
 * Scans subfolders for .hash files and finds folders that share a hash. GetAllHashInformation
 * builds one BlobHashInfo per subfolder of localFolder, filling FileNames and Hashes in parallel
 * by index. GetMatchingHashInformation then compares one entry's hashes against that list.
 */
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Common.Cloud;

public class BlobHashInfo
{
    public string FolderName { get; set; }

    public List<byte[]> Hashes { get; set; }
    public List<string> FileNames { get; set; }

    public override string ToString()
    {
        // Puts the folder and then each hash string on separate lines; FileNames are not included.
        var res_ = new System.Text.StringBuilder("\n" + FolderName);
        foreach (var hash in Hashes)
        {
            res_.Append("\n" + HashHelper.GetHashString(hash));
        }

        return res_.ToString();
    }
}

public static class BlobHashHelper
{
    public static List<BlobHashInfo> GetAllHashInformation(string localFolder)
    {
        var dirs = Directory.GetDirectories(localFolder);
        var allHashInfos = new List<BlobHashInfo>(dirs.Length);
        foreach (var directory in dirs)
        {
            var hashFiles = Directory.GetFiles(directory, "*.hash");
            // Subfolders without .hash files get no entry, so the result can be shorter than dirs.
            if (hashFiles.IsNullOrEmpty())
            {
                Console.WriteLine($"hash inf missing. folder may be empty: {directory}");
                continue;
            }

            var fileNames = new List<string>(hashFiles.Length);
            var hashes = new List<byte[]>(hashFiles.Length);
            foreach (var hashFile in hashFiles)
            {
                fileNames.Add(Path.GetFileNameWithoutExtension(hashFile));
                hashes.Add(HashHelper.GetFileHash(hashFile));
            }

            allHashInfos.Add(new BlobHashInfo { FolderName = directory, FileNames = fileNames, Hashes = hashes });
        }

        return allHashInfos;
    }

    public static List<BlobHashInfo> GetMatchingHashInformation(BlobHashInfo hashInfo, List<BlobHashInfo> allHashInfos)
    {
        List<BlobHashInfo> matchingHashInfos = null;
        foreach (var blobHashInfo in allHashInfos)
        {
            // The comparer is needed because byte arrays otherwise compare by reference, so equal
            // hashes held in different arrays would never match.
            if (blobHashInfo.Hashes.Intersect(hashInfo.Hashes, new HashEqualityComparer()).Any())
            {
                matchingHashInfos ??= [];
                matchingHashInfos.Add(blobHashInfo);
            }
        }

        // Returns null, not an empty list, when no entry shares a hash, so callers must check for
        // null.
        return matchingHashInfos;
    }
}
