/*
 * Hosts its component as a docked pane that can auto-hide and re-dock but cannot be turned into a
 * document tab.
 */
using Syncfusion.Windows.Tools.Controls;

namespace Nordenix.Common.WPF.Docking.Wrappers;

public class PaneWrapper : DockingWrapper
{
    public PaneWrapper(ViewModels.Base.IDockingComponent documentComponent) : base(documentComponent)
    {
        DockingManager.SetState(this, DockState.Dock);
        DockingManager.SetCanAutoHide(this, true);
        DockingManager.SetCanDock(this, true);

        DockingManager.SetCanDocument(this, false);
    }
}
