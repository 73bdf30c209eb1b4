/*
 * Wraps a page's view model in a DocumentWrapper for the docking manager. Only the exact
 * OptionsViewModel and DashboardViewModel types are accepted; any other type, including a subclass
 * of these, throws ArgumentOutOfRangeException, which aborts Navigate and the layout scan.
 */
using Nordenix.Common.WPF.Docking.Wrappers;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.GenesisSleep.WPF.ViewModels;
using System;

namespace Nordenix.GenesisSleep.WPF.Docking.Wrappers;

public class DockingWrapperFactory
{
    public DockingWrapper Create(IDockingComponent documentComponent)
    {
        if (documentComponent.GetType() == typeof(OptionsViewModel))
        {
            return new DocumentWrapper(documentComponent);
        }
        if (documentComponent.GetType() == typeof(DashboardViewModel))
        {
            return new DocumentWrapper(documentComponent);
        }

        throw new ArgumentOutOfRangeException();
    }
}
