/*
 * Carries the inputs for one comparison report: the analysis output data plus the logo, cover
 * template and title.
 */
using NordeNix.Common.ML2Wrapper;

namespace Nordenix.PowerReportSfNet5;

public class ComparisonReportOptions
{
    public NordenixPrePostComparisonOutputData OutputData { get; set; }

    public string LogoImagePath { get; set; }
    public string TemplateCoverPath { get; set; }
    public string ReportTitle { get; set; }
}
