/*
 * Five-step scale from MarkedlyWorse (0) to MarkedlyImproved (4), each step with a readable
 * Description label.
 */
using System.ComponentModel;

namespace Nordenix.Common.Cloud.Models;

public enum OverallClinicalImprovement
{
    [Description("Markedly Worse")]
    MarkedlyWorse,

    [Description("Slightly Worse")]
    SlightlyWorse,

    [Description("No Change")]
    NoChange,

    [Description("Slightly Improved")]
    SlightlyImproved,

    [Description("Markedly Improved")]
    MarkedlyImproved
}
