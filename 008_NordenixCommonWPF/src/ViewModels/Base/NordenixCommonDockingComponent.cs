using Nordenix.Common.WPF.Models.ViewManagers.Base;

namespace Nordenix.Common.WPF.ViewModels.Base;

public abstract class NordenixCommonDockingComponent<TViewManager> : NordenixCommonViewComponent<TViewManager>
    where TViewManager : NFViewManagerBase
{
    /// <summary>
    /// Adds nothing; the view manager is built by the NordenixCommonViewComponent constructor.
    /// </summary>
    public NordenixCommonDockingComponent()
    {
    }
}
