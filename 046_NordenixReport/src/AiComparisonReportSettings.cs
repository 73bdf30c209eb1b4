/*
 * Carries the inputs for an AI comparison report across several assessments. These are patient
 * age, montage, AI summaries and charts, diagnostics, protocol recommendations, conclusion and
 * impression text, a comparison profiler result, and flags for which of EO, EC and ERP were
 * selected.
 */
using System;
using System.Collections.Generic;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;

namespace Nordenix.Report
{
    public class AIComparisonReportSettings : ReportSettings
    {
        public int PatientAgeAtRecording { get; set; }

        public Nordenix.Common.CascadeProcessing.Settings.MontageType MontageType { get; set; }

        public List<NFAISummary> NFAISummaries { get; set; }

        public DiagnosticInformationDto DiagnosticInformation { get; set; }

        public ProtocolRecommendationsResult OverallProtocolRecommendations { get; set; }

        public ProtocolRecommendationsResult OverallSingleMeasureProtocolRecommendations { get; set; }

        public string Conclusion { get; set; }

        public string Impression { get; set; }

        public List<AIChartImageDto> AICharts { get; set; }

        public int AssessmentCount { get; set; }

        /// <summary>
        /// Nothing in this class ties the length of this list to AssessmentCount.
        /// </summary>
        public List<DateTime> AssessmentDates { get; set; }

        public ComparisonProfilerResult ComparisonProfilerResult { get; set; }

        public bool EOSelected { get; set; }

        public bool ECSelected { get; set; }

        public bool ERPSelected { get; set; }
    }
}
