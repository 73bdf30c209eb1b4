/*
 * Carries the state of an AI report comparison: the recording sets, patient and report details,
 * profile choice, recommendation settings, clinician feedback and diagnostics.
 */
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.Cloud.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using System;
using System.Collections.Generic;

namespace Nordenix.Common.WPF.Models.AIReportComparison
{
    public class AIReportComparisonContext
    {
        /// <summary>
        /// Sets and ClinicianFeedbackEntries start as empty lists, so they can be enumerated
        /// straight away. The other references stay null until assigned.
        /// </summary>
        public List<ComparisonSet> Sets { get; set; } = new List<ComparisonSet>();
        public string PatientName { get; set; }
        public DateTime ReportDate { get; set; }
        public EvaluateProfile SelectedProfiles { get; set; }
        public ComparisonRecommendationSettings RecommendationSettings { get; set; }
        public List<ClinicianFeedbackEntry> ClinicianFeedbackEntries { get; set; } = new List<ClinicianFeedbackEntry>();
        public DiagnosticInformationDto DiagnosticInformation { get; set; }
    }

    /// <summary>
    /// Holds the same three generate flags and measure type as the workflow request, but all of
    /// them are settable.
    /// </summary>
    public class ComparisonRecommendationSettings
    {
        public bool GenerateProtocolForMatchingProfile { get; set; }
        public bool GenerateProtocolForOverall { get; set; }
        public bool GenerateProtocolForOverallSingleMeasure { get; set; }
        public MeasureType SelectedMeasureType { get; set; }
    }
}
