/*
 * Extends the single-recording ReportSettings with what the AI report needs. That covers flags for
 * which of the EC, EO and ERP results to include, and a separate nested ReportSettings for each of
 * EC and EO. It also carries image and CSV paths, ERP task data and reaction-time statistics, AI
 * summaries and charts, diagnostics, protocol recommendations and frontal and temporal targeting
 * pairs.
 */
using System.Collections.Generic;
using Zalbezo.Common.Inverse.Targeting;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;

namespace Nordenix.Report
{
    /// <summary>
    /// Report settings for the single-recording AI report.
    /// </summary>
    public class AISingleReportSettings : ReportSettings
    {
        public bool IncludeEcResult { get; set; }
        public bool IncludeEoResult { get; set; }
        public bool IncludeErpResult { get; set; }
        /// <summary>
        /// Stored age, unlike RecordingDetails.AgeAtReportTime, which is computed from DOB whenever
        /// it is read.
        /// </summary>
        public int PatientAgeAtRecording { get; set; }
        public AIImageResult AIFeaturesResult { get; set; }
        public AIImageResult AIProfilesResult { get; set; }
        public AIERPImageResultInformation AIERPImageResult { get; set; }
        /// <summary>
        /// Nested settings objects, so one AI report carries full per-condition settings for EC and
        /// EO alongside the settings it inherits.
        /// </summary>
        public ReportSettings EcReportSettings { get; set; }
        public ReportSettings EoReportSettings { get; set; }
        /// <summary>
        /// Set per condition, separately for EC and EO.
        /// </summary>
        public bool EcCleanDataUsed { get; set; }
        public bool EoCleanDataUsed { get; set; }
        public Nordenix.Common.CascadeProcessing.Settings.MontageType MontageType { get; set; }
        public string EcCombinedSpectrumImagePath { get; set; }
        public string EoCombinedSpectrumImagePath { get; set; }
        public string ErpCombinedSpectrumImagePath { get; set; }

        public string EcEEGPlotImagePath { get; set; }
        public string EoEEGPlotImagePath { get; set; }
        public string ErpEEGPlotImagePath { get; set; }
        public ERPTaskMetaDataResult ERPTaskMetaDataResult { get; set; }

        public string ERPReactionTimesImgPath { get; set; }
        public ERPReactionTimeStats ERPReactionTimeStats { get; set; }
        public List<NFAISummary> NFAISummaries { get; set; }
        public string AllFeaturesCsvPath { get; set; }
        public string AperiodicCurveFigurePath { get; set; }

        public DiagnosticInformationDto DiagnosticInformation { get; set; }

        /// <summary>
        /// The overall and single-measure recommendations are kept as two separate results of the
        /// same type.
        /// </summary>
        public ProtocolRecommendationsResult OverallProtocolRecommendations { get; set; }

        public ProtocolRecommendationsResult OverallSingleMeasureProtocolRecommendations { get; set; }

        public bool ECHRVExists { get; set; }
        public string ECHRVImagePath { get; set; }
        public string Conclusion { get; set; }
        public string Impression { get; set; }
        public List<AIChartImageDto> AICharts { get; set; }
        public CloudProfilerResult CloudProfilerResult { get; set; }
        /// <summary>
        /// TargetingPair comes from the imported Zalbezo inverse-targeting namespace; one pair is
        /// held for frontal and one for temporal.
        /// </summary>
        public TargetingPair MaxPowerPairFrontal { get; set; }
        public TargetingPair MaxPowerPairTemporal { get; set; }
    }
}
