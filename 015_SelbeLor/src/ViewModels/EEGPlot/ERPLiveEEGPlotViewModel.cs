using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.ViewModels.EEGPlot;
using Nordenix.Common.WPF.Models.ViewManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;

namespace SelbeLor.ViewModels.EEGPlot;

/// <summary>
/// Live EEG plot view model bound to LiveViewManager; it adds nothing to its generic base class.
/// </summary>
public class ERPLiveEEGPlotViewModel : CommonLiveEEGPlotViewModel<LiveViewManager>
{
    public ERPLiveEEGPlotViewModel() 
    {
    }
}
