using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Nordenix.Common.Scenarios.Models;
using Nordenix.Common.Scenarios.Models.Enums;
using SelbeLor.Controllers;
using Xunit;

namespace Program.Tests.Erp
{
    /// <summary>The ERP program's start: the stimuli shipped beside it reach the paths that a task plays by default.</summary>
    public class ErpAppTests
    {
        [Fact]
        public void CheckInAppFilesPutsTheShippedDefaultStimuliWhereTheTasksLook()
        {
            ERPDataController.CheckInAppFiles();

            foreach (var visual in new[] { false, true })
                foreach (var stim in new[] { StimType.Go, StimType.NoGo })
                    Assert.True(File.Exists(new ERPMediaFilePath { IsVisual = visual, StimType = stim }.DefaultPath));
        }

        [Fact]
        public void StimulusMediaDefaultsHoldOneEntryPerSlotSoAStoredChoiceSurvivesALoad()
        {
            var paths = new ERPMediaFilePaths();
            paths.SetDefaultsIfEmptyOrNull();
            var chosen = Path.GetTempFileName();
            paths.SetPathForStim(true, StimType.Go, 2, chosen);

            var serializer = new XmlSerializer(typeof(ERPMediaFilePaths));
            var stored = new StringWriter();
            serializer.Serialize(stored, paths);
            var loaded = (ERPMediaFilePaths)serializer.Deserialize(new StringReader(stored.ToString()));
            File.Delete(chosen);

            // The settings service replaces a stored list that does not hold exactly 24 entries with the defaults.
            Assert.Equal(24, loaded.MediaPaths.Count);
            Assert.Equal(24, loaded.MediaPaths.Select(p => (p.IsVisual, p.StimType, p.Index)).Distinct().Count());
            Assert.Equal(chosen, loaded.GetPathForStim(true, StimType.Go, 2));
        }
    }
}
