/*
 * Converts a recording with the .nfx extension into an .xdf file in a given working folder and
 * returns that file's path. The extension is checked first, then the document is loaded through
 * the adapter, and the export settings carry the target path.
 */
using System;
using Nordenix.CoreUtils.NFFile;
using System.IO;
using MelroTor.Scenarios.Document;

namespace MelroTor.Scenarios.Helpers
{
    public static class ExportHelper
    {
        public static string ExportNFXToXDFLinkedEarsMontagedUnfiltered(string workingFolder, string nfxFilePath)
        {
            // The check ignores case, so "scan.NFX" is accepted. Any other or missing extension
            // throws before anything is read.
            if (!Path.GetExtension(nfxFilePath).ToLowerInvariant().Equals(".nfx"))
            {
                throw new Exception($"{nfxFilePath} is not a nfx file");
            }
            var nfxReader = new NFXDocumentAdapter(null);

            nfxReader.FromNFXDocumentFilePath(
                nfxFilePath);
            // The output keeps the input's base name, so "scan.nfx" exported to folder "out"
            // becomes "out/scan.xdf".
            var filePath =
                Path.Combine(workingFolder, Path.GetFileNameWithoutExtension(nfxFilePath) + ".xdf");
            var settings = new NFXExportSettings
            {
                FilePath = filePath,
                IndexMin=-1
            };

            nfxReader.ExportToXDF(settings);

            return filePath;
        }
    }
}
