/*
 * Kinds of session file used in AI report comparison: Eo, Ec and Erp.
 */
namespace Nordenix.Common.WPF.Models.AIReportComparison
{
    public enum SessionFileType
    {
        Eo,
        Ec,
        Erp
    }
}
