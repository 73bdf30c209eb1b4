/*
 * Report options for pre/post comparison; unlike CommonSettings, the flag is a plain bool and
 * defaults to false.
 */
namespace Nordenix.Common.WPF.Models.Settings
{
    public class PrePostComparisonSettings
    {
        public bool UseReportTemplate { get; set; }
        public string ReportTemplatePath { get; set; }
        public string ReportLogoName { get; set; }
    }
}
