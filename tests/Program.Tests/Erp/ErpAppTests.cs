using System.IO;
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
    }
}
