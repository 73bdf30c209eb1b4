namespace Nordenix.Common.Cloud.Models;

/// <summary>
/// Four levels ordered from best to worst, with Excellent as 0 and Poor as 3.
/// </summary>
public enum PatientCooperationLevel
{
    Excellent,
    Good,
    Moderate,
    Poor
}
