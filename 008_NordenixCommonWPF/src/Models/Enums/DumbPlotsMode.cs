/*
 * Chooses between producing the report alone and producing the report with all plots.
 */
namespace Nordenix.Common.WPF.Models.Enums
{
    public enum DumbPlotsMode
    {
        ReportOnly,
        ReportAndAllPlots
    }
}
