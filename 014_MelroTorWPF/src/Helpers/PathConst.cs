/*
 * Builds the folder paths for report images under local app data, one folder per current
 * recording. Each property is computed again on every read, so it follows the recording path as it
 * changes. A recording path must be set first, because a null name makes Path.Combine throw.
 */
using System;
using System.IO;

namespace MelroTor.WPF.Helpers
{
    public static class PathConst
    {
        /// <summary>
        /// One folder per recording under local app data, e.g. ...\MelroTorReport\rec1 for
        /// rec1.edf.
        /// </summary>
        public static string ReportDirPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MelroTorReport", ApplicationHelper.CurrentRecordingFileNameWithoutExtension);
        public static string ReportBandAbsolutePowerHeadMapPath => Path.Combine(ReportDirPath, "AbsolutePowerBand");
        /// <summary>
        /// ZScoreAdd is appended without a separator, so …\rec1\AbsolutePowerBand becomes the
        /// sibling folder …\rec1\AbsolutePowerBandZScore rather than a subfolder.
        /// </summary>
        public static string ReportBandAbsolutePowerZScoresHeadMapPath => ReportBandAbsolutePowerHeadMapPath + ZScoreAdd;

        public static string ReportAbsolutePower1HzPath => Path.Combine(ReportDirPath, "AbsolutePower1Hz");
        public static string ReportAbsolutePower1HzZScorePath => ReportAbsolutePower1HzPath + ZScoreAdd;
        public static string ReportRelativePowerPath => Path.Combine(ReportDirPath, "RelativePower");
        public static string ReportRelativePowerZScoresPath => ReportRelativePowerPath + ZScoreAdd;
        public static string ReportPowerRatioHeadMapPath => Path.Combine(ReportDirPath, "PowerRatio");
        public static string ReportPowerRatioZScoresPath => ReportPowerRatioHeadMapPath + ZScoreAdd;

        public static string ReportAbsolutePowerStackedSpectrum => Path.Combine(ReportDirPath, "AbsolutePowerStackedSpectrum");
        public static string ReportAbsolutePowerCombinedSpectrum => Path.Combine(ReportDirPath, "AbsolutePowerCombinedSpectrum");
        public static string ReportEEGPlot => Path.Combine(ReportDirPath, "EEGPlot");

        static string ZScoreAdd => "ZScore";
        public static string ReportZScoreLegendBoxFolderPath => Path.Combine(ReportDirPath, "LegendBox" + ZScoreAdd);
        /// <summary>
        /// The legend image file, for example …\rec1\LegendBoxZScore\LegendBox.jpeg.
        /// </summary>
        public static string ReportZScoreLegendBoxPath => Path.Combine(ReportZScoreLegendBoxFolderPath, "LegendBox.jpeg");
    }
}
