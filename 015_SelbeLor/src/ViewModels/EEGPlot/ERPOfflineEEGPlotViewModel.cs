using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.ViewModels.EEGPlot;
using Nordenix.Common.WPF.Models.ViewManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;

namespace SelbeLor.ViewModels.EEGPlot;

/// <summary>
/// Offline EEG plot view model bound to FileViewManager; it only passes false to its base
/// constructor.
/// </summary>
public class ERPOfflineEEGPlotViewModel : CommonOfflineEEGPlotViewModel<FileViewManager>
{
    public ERPOfflineEEGPlotViewModel() : base(false)
    {
    }

}
