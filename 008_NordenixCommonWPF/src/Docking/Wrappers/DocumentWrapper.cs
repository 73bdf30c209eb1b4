/*
 * Hosts its component as a pinnable document tab. Auto-hide and docking are turned off, so the tab
 * stays in the document area.
 */
using Syncfusion.Windows.Tools.Controls;

namespace Nordenix.Common.WPF.Docking.Wrappers;

public class DocumentWrapper : DockingWrapper
{
    public DocumentWrapper(ViewModels.Base.IDockingComponent documentComponent) : base(documentComponent)
    {
        DockingManager.SetState(this, DockState.Document);
        DocumentContainer.SetAllowPin(this, true);
        DocumentContainer.SetShowPin(this, true);

        DockingManager.SetCanAutoHide(this, false);
        DockingManager.SetCanDock(this, false);
    }
}
