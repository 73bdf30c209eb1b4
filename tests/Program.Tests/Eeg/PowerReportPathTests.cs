using System;
using System.IO;
using MelroTor.WPF.Helpers;
using Xunit;

namespace Program.Tests.Eeg
{
    public class PowerReportPathTests
    {
        [Fact]
        public void PowerReportImagesGoToTheFolderOfTheOpenedRecording()
        {
            var reports = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelroTorReport");

            ApplicationHelper.SetCurrentRecordingFilePath(Path.Combine("recordings", "patient1.nfx"));
            Assert.Equal(Path.Combine(reports, "patient1"), PathConst.ReportDirPath);
            Assert.Equal(Path.Combine(reports, "patient1", "AbsolutePowerBand") + "ZScore", PathConst.ReportBandAbsolutePowerZScoresHeadMapPath);

            // Opening another recording moves the report with it.
            ApplicationHelper.SetCurrentRecordingFilePath(Path.Combine("recordings", "patient2.nfx"));
            Assert.Equal(Path.Combine(reports, "patient2", "LegendBoxZScore", "LegendBox.jpeg"), PathConst.ReportZScoreLegendBoxPath);
        }
    }
}
