/*
 * Saves recordings with chosen eye conditions and times into a fresh temp folder and one of its
 * subfolders, adds a file that is not a recording, and scans the folder with SessionFileScanner.
 * The asserts show that sets are numbered in date order and that a set holds at most one file of
 * each condition. Neurofeedback recordings are dropped, and files in subfolders are found. The
 * unreadable file still gets a set of its own, typed Ec but with no patient age.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nordenix.Common.WPF.Models.AIReportComparison;
using Nordenix.Common.WPF.Services;
using Nordenix.CoreUtils.NFFile;
using Program.Tests.CoreDomain;
using Xunit;

namespace Program.Tests.WpfCommon
{
    /// <summary>
    /// The recording sessions of a folder grouped into comparison sets (SessionFileScanner, as the AI report comparison uses it).
    /// </summary>
    public class SessionFileScannerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own folder, and Dispose
        /// deletes it with everything inside.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("sessions-").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Changes only the condition and time of the recording built by
        /// NFXDocumentTests.Recording, and fails at once if the save reports it cannot save.
        /// </summary>
        private void Save(string name, string condition, DateTime recorded)
        {
            var document = NFXDocumentTests.Recording();
            document.DocumentSummary.RecordingInfo.EyesOpenClosed = condition;
            document.DocumentSummary.RecordingInfo.RecordingTime = recorded;
            Assert.True(NordenixDocumentReader.SaveNFXDocument(document, Path.Combine(_folder, name)).CanSave);
        }

        [Fact]
        public async Task RecordingsAreGroupedByDayIntoOneFileOfEachCondition()
        {
            var day1 = new DateTime(2024, 3, 1, 9, 0, 0);
            Save("a.nfx", "Eyes Open", day1);
            Save("b.nfx", "Eyes Closed", day1.AddMinutes(10));
            // A second Eyes Open on the same day cannot join set 1, which already has one. So day1
            // yields two sets: set 1 holds a and b (Eo and Ec), and set 2 holds only c.
            Save("c.nfx", "Eyes Open", day1.AddMinutes(20));
            Save("d.nfx", "Neurofeedback", day1.AddMinutes(30));
            Directory.CreateDirectory(Path.Combine(_folder, "later"));
            Save(Path.Combine("later", "e.nfx"), "Eyes Closed", day1.AddDays(2));
            // Plain text cannot be read as a recording, so this file has no recording date or age.
            File.WriteAllText(Path.Combine(_folder, "broken_EC.nfx"), "not a recording");

            var sets = await new SessionFileScanner().ScanFolderAsync(_folder);

            // The neurofeedback recording is left out; the unreadable file counts by its creation day.
            var recorded = sets.Where(s => s.RecordingDate < DateTime.Today).ToList();
            // Only dates before today are kept, which leaves out the broken file's set, dated
            // today.
            Assert.Equal(new[] { 1, 2, 3 }, recorded.Select(s => s.SetNumber));
            Assert.Equal(new[] { day1.Date, day1.Date, day1.Date.AddDays(2) }, recorded.Select(s => s.RecordingDate));
            Assert.Equal(new[] { SessionFileType.Eo, SessionFileType.Ec }, recorded[0].Files.Select(f => f.FileType).OrderBy(t => t));
            Assert.Equal(SessionFileType.Eo, Assert.Single(recorded[1].Files).FileType);
            Assert.Equal(SessionFileType.Ec, Assert.Single(recorded[2].Files).FileType);
            // The age is read back from the saved recording.
            Assert.Equal(33, recorded[0].Files[0].PatientAge);
            // The broken file's set comes after the three recorded sets and is the only one left.
            var broken = Assert.Single(sets.Skip(3)).Files.Single();
            Assert.Equal((SessionFileType.Ec, (int?)null), (broken.FileType, broken.PatientAge));
        }
    }
}
