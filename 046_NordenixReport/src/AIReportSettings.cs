/*
 * Holds, as plain auto-properties with no logic, the values of a ReportSettings-derived object:
 * inclusion flags, AI image results, nested EC and EO settings, image and CSV paths, protocol
 * recommendations and free-text conclusions.
 */
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;
using System.Collections.Generic;

namespace Nordenix.Report
{
    /// <summary>
    /// Inherits every ReportSettings member and adds only properties, so a new instance starts with
    /// false flags, zero age and null references until a caller sets them.
    /// </summary>
    public class AIReportSettings : ReportSettings
    {
        public bool IncludeEcResult { get; set; }
        public bool IncludeEoResult { get; set; }
        public bool IncludeErpResult { get; set; }
        public int PatientAgeAtRecording { get; set; }
        public AIImageResult AIFeaturesResult { get; set; }
        public AIImageResult AIProfilesResult { get; set; }
        public AIERPImageResultInformation AIERPImageResult { get; set; }
        /// <summary>
        /// These nested ReportSettings objects are separate from this instance; setting them leaves
        /// its inherited properties unchanged.
        /// </summary>
        public ReportSettings EcReportSettings { get; set; }
        public ReportSettings EoReportSettings { get; set; }
        public bool EcCleanDataUsed { get; set; }
        public bool EoCleanDataUsed { get; set; }
        public MontageType MontageType { get; set; }
        public string EcCombinedSpectrumImagePath { get; set; }
        public string EoCombinedSpectrumImagePath { get; set; }
        public string ErpCombinedSpectrumImagePath { get; set; }
        public string EcEEGPlotImagePath { get; set; }
        public string EoEEGPlotImagePath { get; set; }
        public string ErpEEGPlotImagePath { get; set; }
        public ERPTaskMetaDataResult ERPTaskMetaDataResult { get; set; }
        public string ERPReactionTimesImgPath { get; set; }
        public ERPReactionTimeStats ERPReactionTimeStats { get; set; }
        /// <summary>
        /// Stays null unless assigned, since no list is created here.
        /// </summary>
        public List<NFAISummary> NFAISummaries { get; set; }
        public string AllFeaturesCsvPath { get; set; }
        public string AperiodicCurveFigurePath { get; set; }
        public DiagnosticInformationDto DiagnosticInformation { get; set; }
        public ProtocolRecommendationsResult OverallProtocolRecommendations { get; set; }
        public ProtocolRecommendationsResult OverallSingleMeasureProtocolRecommendations { get; set; }
        public bool ECHRVExists { get; set; }
        public string ECHRVImagePath { get; set; }

        /// <summary>
        /// No length or content rule is enforced on these texts.
        /// </summary>
        public string Conclusion { get; set; }
        public string Impression { get; set; }
    }
}
