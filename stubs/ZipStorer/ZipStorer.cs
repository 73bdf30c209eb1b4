// Stand-in for ZipStorer: reads a zip archive's central directory and extracts its entries, handing on to
// System.IO.Compression. The archive is read into memory when opened, so no file handle stays open.
using System.Collections.Generic;

namespace System.IO.Compression
{
    public class ZipFileEntry
    {
        internal ZipFileEntry(ZipArchiveEntry entry)
        {
            Entry = entry;
            FilenameInZip = entry.FullName;
        }

        internal ZipArchiveEntry Entry { get; }

        public string FilenameInZip { get; }
    }

    public class ZipStorer : IDisposable
    {
        private readonly ZipArchive _archive;

        private ZipStorer(ZipArchive archive) => _archive = archive;

        public void Dispose() => _archive.Dispose();

        /// <summary>Opens the archive at <paramref name="filename"/>; only reading is offered.</summary>
        public static ZipStorer Open(string filename, FileAccess access)
        {
            if (access != FileAccess.Read) throw new NotSupportedException("Only reading a zip archive is supported.");
            return new ZipStorer(new ZipArchive(new MemoryStream(File.ReadAllBytes(filename)), ZipArchiveMode.Read));
        }

        /// <summary>The archive's entries; folder entries only when <paramref name="includeDirectories"/>.</summary>
        public List<ZipFileEntry> ReadCentralDir(bool includeDirectories)
        {
            var entries = new List<ZipFileEntry>();
            foreach (var entry in _archive.Entries)
            {
                var isDirectory = entry.FullName.EndsWith("/", StringComparison.Ordinal);
                if (!isDirectory || includeDirectories) entries.Add(new ZipFileEntry(entry));
            }
            return entries;
        }

        /// <summary>Writes the entry's content to <paramref name="filename"/>, creating its folder.</summary>
        public bool ExtractFile(ZipFileEntry zfe, string filename)
        {
            var directory = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            if (zfe.FilenameInZip.EndsWith("/", StringComparison.Ordinal)) return Directory.Exists(filename) || Directory.CreateDirectory(filename).Exists;
            zfe.Entry.ExtractToFile(filename, overwrite: true);
            return true;
        }
    }
}
