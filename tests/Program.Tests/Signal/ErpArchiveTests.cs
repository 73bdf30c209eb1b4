/*
 * Tests opening .erp session archives through OpenERPData by building small zip archives in a
 * fresh temp folder with ZipFile. The checks cover where SessionData.xml is extracted, that a
 * session is still returned when one entry points outside the folder, and that a relative video
 * path resolves against the archive's own folder. Each test deletes its temp root at the end.
 */
using System.IO;
using System.IO.Compression;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.ERPProcessing;
using Xunit;

namespace Program.Tests.Signal
{
    public class ErpArchiveTests
    {
        /// <summary>
        /// Exists only to call OpenERPData from the base class under a test-friendly name.
        /// </summary>
        private class ErpDocumentController : ErpDocumentControllerBase
        {
            public SessionData Open(string filePath, string tempFolder, string unzipFolder, out string message)
                => OpenERPData(filePath, tempFolder, unzipFolder, out message);
        }

        [Fact]
        public void ArchiveTheFirstReaderRefusesIsReadByZipStorerWithoutWritingOutsideTheFolder()
        {
            // An entry that climbs out of the unzip folder makes FastZip refuse the archive; the ZipStorer
            // fallback extracts the session and skips that entry.
            var root = Directory.CreateTempSubdirectory("erp").FullName;
            var archive = Path.Combine(root, "session.erp");
            using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("SessionData.xml").Open()))
                    writer.Write("<?xml version=\"1.0\"?><SessionData />");
                // This entry's path would resolve to the temp root, one level above the unzip
                // folder.
                using (var writer = new StreamWriter(zip.CreateEntry("../outside.txt").Open()))
                    writer.Write("x");
            }
            var temp = Directory.CreateDirectory(Path.Combine(root, "temp")).FullName;
            var unzip = Directory.CreateDirectory(Path.Combine(root, "unzip")).FullName;

            var session = new ErpDocumentController().Open(archive, temp, unzip, out _);

            Assert.NotNull(session);
            // The session file ends up in the temp folder, not in the unzip folder.
            Assert.True(File.Exists(Path.Combine(temp, "SessionData.xml")));
            // Nothing was written to the parent of the unzip folder.
            Assert.False(File.Exists(Path.Combine(root, "outside.txt")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void VideoStoredRelativeToTheArchiveInASubfolderIsFoundOnOpen()
        {
            var root = Directory.CreateTempSubdirectory("erp").FullName;
            var video = Path.Combine(root, "videos", "rec.mp4");
            Directory.CreateDirectory(Path.GetDirectoryName(video));
            File.WriteAllText(video, "v");
            var archive = Path.Combine(root, "session.erp");
            using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("SessionData.xml").Open()))
                writer.Write($"<?xml version=\"1.0\"?><SessionData><AudioTaskSummary><VideoPath>{Path.Combine("videos", "rec.mp4")}</VideoPath></AudioTaskSummary></SessionData>");
            var temp = Directory.CreateDirectory(Path.Combine(root, "temp")).FullName;
            var unzip = Directory.CreateDirectory(Path.Combine(root, "unzip")).FullName;

            var session = new ErpDocumentController().Open(archive, temp, unzip, out var message);

            // The relative path comes back as the full path next to the archive.
            Assert.Equal(video, session.AudioTaskSummary.VideoPath);
            // An empty message means the open produced no warning.
            Assert.Equal(string.Empty, message);
            Directory.Delete(root, true);
        }
    }
}
