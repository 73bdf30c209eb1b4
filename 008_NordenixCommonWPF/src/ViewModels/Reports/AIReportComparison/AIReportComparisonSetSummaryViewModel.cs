using Nordenix.Common.WPF.Models.AIReportComparison;
using Nordenix.Common.WPF.ViewModels.Base;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison;

/// <summary>
/// Read-only summary of the sets in the context, shown before the report is generated.
/// </summary>
public class AIReportComparisonSetSummaryViewModel : NordenixViewModelBase
{
    private List<ComparisonSet> _sets = new();

    public List<ComparisonSet> Sets
    {
        get => _sets;
        set
        {
            _sets = value;
            RaisePropertyChanged(nameof(Sets));
        }
    }

    /// <summary>
    /// Takes the context's list without copying it.
    /// </summary>
    public void Refresh(AIReportComparisonContext context) => Sets = context.Sets;

    /// <summary>
    /// Replaces the list with an empty one and raises Sets, leaving context.Sets untouched.
    /// </summary>
    public void Reset() => Sets = new();
}
