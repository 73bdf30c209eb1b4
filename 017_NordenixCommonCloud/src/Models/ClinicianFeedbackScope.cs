using System.ComponentModel;

namespace Nordenix.Common.Cloud.Models;

/// <summary>
/// Sets what a clinician's feedback applies to.
/// </summary>
public enum ClinicianFeedbackScope
{
    /// <summary>
    /// Feedback applies to the entire course of treatment.
    /// </summary>
    Overall,

    /// <summary>
    /// Feedback applies only to changes observed between two specific assessments.
    /// </summary>
    [Description("Between Two Assessments")]
    BetweenAssessments
}
