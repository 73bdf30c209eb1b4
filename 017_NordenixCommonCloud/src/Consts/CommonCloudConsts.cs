/*
 * Holds the folder names, file names and paths for local profiler artifacts and per-profile result
 * files. Clinical profile folders and message template paths are built under the application base
 * directory with Path.Combine. Comparison result names are made by putting a shared prefix in
 * front of the plain CSV names. A private map links assistant types to their results CSV names,
 * and GetCsvFileName reads that map and adds the comparison prefix when asked. Every member is a
 * get-only computed property, so each access rebuilds its value rather than reading a stored one.
 */
using Zalbezo.CoreUtils.Enums;

namespace Nordenix.Common.Cloud.Consts;

public static class CommonCloudConsts
{
    /// <summary>
    /// Lookup table used by GetCsvFileName. The initializer can refer to properties declared
    /// further down because they are computed getters, not fields, so declaration order causes no
    /// static initialization problem.
    /// </summary>
    private static readonly Dictionary<NFProfileAssistantType, string> CsvFileNames = new()
    {
        { NFProfileAssistantType.Degenerative, DegenerativeResultsFileName },
        { NFProfileAssistantType.TBI, TBIResultsFileName },
        { NFProfileAssistantType.Mood, MoodResultsFileName },
        { NFProfileAssistantType.PTSD, PTSDResultsFileName },
        { NFProfileAssistantType.Developmental, DevelopmentalResultsFileName},
        { NFProfileAssistantType.ADHD, ADHDResultsFileName },
        { NFProfileAssistantType.Substance, SubstanceResultsFileName },
        { NFProfileAssistantType.Personality, PersonalityResultsFileName },
    };

    public static string EOComparisonFolderName => "EOComparison";

    public static string ECComparisonFolderName => "ECComparison";

    public static string ERPComparisonFolderName => "ERPComparison";

    public static string MatlabFiguresFolderName => "figures";

    public static string MatlabFiguresHeadMapsFolderName => "HeadMapPlots";

    /// <summary>
    /// Base application path used for all local CloudProfiler artifacts.
    /// </summary>
    public static string BasePath => AppContext.BaseDirectory;

    /// <summary>
    /// CloudProfilerResult binary file stored in the local artifact folder.
    /// </summary>
    public static string LocalProfilerMetaDataFileName => "LocalProfilerResult.bin";

    /// <summary>
    /// Resolves to a ClinicalProfiles folder under the application base directory. The Comparison
    /// folder and every message template path below are built from it.
    /// </summary>
    public static string ClinicalProfilesFolder => Path.Combine(BasePath, "ClinicalProfiles");

    public static string ClinicalProfilesComparisonFolder => Path.Combine(ClinicalProfilesFolder, "Comparison");

    public static string AIProfilesFolderName => "Profiles";

    public static string AIChartsFolderName => "AICharts";

    /// <summary>
    /// Shared prefix for comparison names, for example "TBI.csv" becomes "Comparison_TBI.csv".
    /// Because it is private, callers get prefixed names through the Comparison* properties or
    /// GetCsvFileName.
    /// </summary>
    private static string ComparisonResultPrefix => "Comparison_";

    public static string TBIResultsFileName => "TBI.csv";

    public static string ComparisonTBIResultsFileName => $"{ComparisonResultPrefix}{TBIResultsFileName}";

    /// <summary>
    /// No key in CsvFileNames maps to this name, so GetCsvFileName never returns it. Callers read
    /// the property directly.
    /// </summary>
    public static string AlzheimerResultsFileName => "Alzheimer.csv";

    public static string ComparisonAlzheimerResultsFileName => $"{ComparisonResultPrefix}{AlzheimerResultsFileName}";

    public static string DegenerativeResultsFileName => "Degenerative.csv";

    public static string ComparisonDegenerativeResultsFileName => $"{ComparisonResultPrefix}{DegenerativeResultsFileName}";

    public static string MoodResultsFileName => "Mood.csv";

    public static string ComparisonMoodResultsFileName => $"{ComparisonResultPrefix}{MoodResultsFileName}";

    public static string PTSDResultsFileName => "PTSD.csv";

    public static string ComparisonPTSDResultsFileName => $"{ComparisonResultPrefix}{PTSDResultsFileName}";

    public static string DevelopmentalResultsFileName => "Developmental.csv";

    public static string ComparisonDevelopmentalResultsFileName => $"{ComparisonResultPrefix}{DevelopmentalResultsFileName}";

    public static string ADHDResultsFileName => "ADHD.csv";

    public static string ComparisonADHDResultsFileName => $"{ComparisonResultPrefix}{ADHDResultsFileName}";


    public static string SubstanceResultsFileName => "Substance.csv";

    public static string ComparisonSubstanceResultsFileName => $"{ComparisonResultPrefix}{SubstanceResultsFileName}";

    public static string PersonalityResultsFileName => "Personality.csv";

    public static string ComparisonPersonalityResultsFileName => $"{ComparisonResultPrefix}{PersonalityResultsFileName}";

    public static string SessionFeaturesFileName => "SessionFeatures.csv";

    public static string AssessmentsProfileScoresFileName => "AssessmentsProfileScores.csv";

    public static string FeatureComparisonFileName => "FeatureComparison.csv";

    public static string AIReportInformationFileName => "AIReportInformation.xml";

    /// <summary>
    /// The shared ProfileFeatureCommon.md sits in ClinicalProfiles, while
    /// ComparisonMessageCommon.md sits in its Comparison subfolder.
    /// </summary>
    public static string ProfileFeatureCommonMsgFilePath => Path.Combine(ClinicalProfilesFolder, $"ProfileFeatureCommon.md");

    public static string ComparisonMessageCommonFilePath => Path.Combine(ClinicalProfilesComparisonFolder, $"ComparisonMessageCommon.md");

    /// <summary>
    /// Per-profile summary request templates follow the pattern
    /// ClinicalProfiles/&lt;Profile&gt;Message.md.
    /// </summary>
    public static string AlzheimerSummaryRequestFilePath => System.IO.Path.Combine(ClinicalProfilesFolder, $"AlzheimerMessage.md");

    public static string DegenerativeSummaryRequestFilePath => Path.Combine(ClinicalProfilesFolder, $"DegenerativeMessage.md");

    public static string DevelopmentalSummaryRequestFilePath => Path.Combine(ClinicalProfilesFolder, $"DevelopmentalMessage.md");

    public static string ADHDSummaryRequestFilePath => Path.Combine(ClinicalProfilesFolder, $"ADHDMessage.md");

    public static string MoodSummaryRequestFilePath => Path.Combine(ClinicalProfilesFolder, $"MoodMessage.md");

    public static string PersonalitySummaryRequestFilePath => Path.Combine(ClinicalProfilesFolder, $"PersonalityMessage.md");

    public static string PTSDSummaryRequestFilePath => Path.Combine(ClinicalProfilesFolder, $"PTSDMessage.md");

    public static string SubstanceSummaryRequestFilePath => Path.Combine(ClinicalProfilesFolder, $"SubstanceMessage.md");

    public static string TBISummaryRequestFilePath => Path.Combine(ClinicalProfilesFolder, $"TBIMessage.md");

    /// <summary>
    /// Resolves the standard CSV output filename for the given assistant type.
    /// </summary>
    public static string GetCsvFileName(NFProfileAssistantType nfProfileAssistantType, bool isComparison)
    {
        // A type with no map entry gives an empty string instead of throwing.
        var csvFileName = CsvFileNames.TryGetValue(nfProfileAssistantType, out var fileName) ? fileName : string.Empty;
        // Returns the plain name when no comparison is asked for. It also returns when the lookup
        // failed, so an unknown type comes back empty rather than as a bare "Comparison_".
        if (!isComparison || string.IsNullOrEmpty(csvFileName))
        {
            return csvFileName;
        }

        // Comparison case: for example, (PTSD, true) gives "Comparison_PTSD.csv", the same as
        // ComparisonPTSDResultsFileName.
        return $"{ComparisonResultPrefix}{csvFileName}";
    }
}
