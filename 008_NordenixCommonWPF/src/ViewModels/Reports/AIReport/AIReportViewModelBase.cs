/*
 * Base for AI report view models that adds an AvailableCredits balance, which raises a change
 * notification on every set, even when the value is unchanged.
 */
namespace Nordenix.Common.WPF.ViewModels.Reports.AIReport;

using Nordenix.Common.WPF.ViewModels.Base;

public abstract class AIReportViewModelBase : NordenixViewModelBase
{
    private int _availableCredits;

    public int AvailableCredits
    {
        get => _availableCredits;
        set
        {
            _availableCredits = value;
            RaisePropertyChanged(nameof(AvailableCredits));
        }
    }
}
