/*
 * Builds the file-system paths for report output: everything sits in a per-recording temp folder
 * beside the recording, and each z-score variant is the plain name with a suffix. Only strings are
 * built; nothing here creates or checks a directory.
 */
using System.IO;

namespace Nordenix.Common.WPF.Consts;

public static class CommonPathConst
{
    /// <summary>
    /// Appended straight onto the name, not as a subfolder: "...\AbsolutePowerBand" becomes
    /// "...\AbsolutePowerBandZScore".
    /// </summary>
    private static string ZScoreAdd => "ZScore";

    public static string ReportBandAbsolutePowerHeadMapPath(string fileName) => Path.Combine(ReportDirPath(fileName), "AbsolutePowerBand");
    public static string ReportBandAbsolutePowerZScoresHeadMapPath(string fileName) => ReportBandAbsolutePowerHeadMapPath(fileName) + ZScoreAdd;

    public static string ReportAbsolutePower1HzPath(string fileName) => Path.Combine(ReportDirPath(fileName), "AbsolutePower1Hz");
    public static string ReportAbsolutePower1HzZScorePath(string fileName) => ReportAbsolutePower1HzPath(fileName) + ZScoreAdd;

    public static string ReportRelativePowerPath(string fileName) => Path.Combine(ReportDirPath(fileName), "RelativePower");
    public static string ReportRelativePowerZScoresPath(string fileName) => ReportRelativePowerPath(fileName)+ ZScoreAdd;

    public static string ReportPowerRatioHeadMapPath(string fileName) => Path.Combine(ReportDirPath(fileName), "PowerRatio");
    public static string ReportPowerRatioZScoresPath(string fileName) => ReportPowerRatioHeadMapPath(fileName) + ZScoreAdd;

    public static string ReportAbsolutePowerStackedSpectrum(string fileName) => Path.Combine(ReportDirPath(fileName), "AbsolutePowerStackedSpectrum");

    public static string ReportAbsolutePowerCombinedSpectrum(string fileName) => Path.Combine(ReportDirPath(fileName), "AbsolutePowerCombinedSpectrum");

    public static string ReportEEGPlot(string fileName) => Path.Combine(ReportDirPath(fileName), "EEGPlot");

    public static string ReportZScoreLegendBoxFolderPath(string fileName) => Path.Combine(ReportDirPath(fileName), "LegendBox" + ZScoreAdd);

    /// <summary>
    /// The only member here that returns a name with an extension; it sits inside the
    /// LegendBoxZScore folder.
    /// </summary>
    public static string ReportZScoreLegendBoxPath(string fileName) => Path.Combine(ReportZScoreLegendBoxFolderPath(fileName), "LegendBox.jpeg");
    
    /// <summary>
    /// For "D:\rec\session1.edf" this gives "D:\rec\ReportTempFoldersession1", with no separator
    /// before the file name. If GetDirectoryName returns null, as for a root path, Path.Combine
    /// throws ArgumentNullException.
    /// </summary>
    public static string ReportDirPath(string filePath) => Path.Combine(Path.GetDirectoryName(filePath), $"ReportTempFolder{Path.GetFileNameWithoutExtension(filePath)}");
 
    /// <summary>
    /// Takes a report folder rather than a recording path, so it does not go through ReportDirPath.
    /// </summary>
    public static string AIReportImagesDirPath(string reportFolder) => Path.Combine(reportFolder, "Images");
}
