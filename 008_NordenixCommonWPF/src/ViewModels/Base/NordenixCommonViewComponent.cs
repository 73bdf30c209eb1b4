/*
 * Creates the TViewManager through NFServices in the constructor and then registers its events.
 * Dispose unregisters those events, disposes the manager and clears the field.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;

namespace Nordenix.Common.WPF.ViewModels.Base;

public abstract class NordenixCommonViewComponent<TViewManager> : NordenixDockingComponentBase, IViewComponent
    where TViewManager : NFViewManagerBase
{
    protected TViewManager ViewManager;
    
    protected NordenixCommonViewComponent()
    {
        // Called from the base constructor, so an override of RegisterViewManagerEvents runs
        // before the derived class's constructor body.
        CreateViewManager();
        RegisterViewManagerEvents(shallUnRegister: false);
    }

    protected virtual void RegisterViewManagerEvents(bool shallUnRegister)
    {
    }

    protected void CreateViewManager()
    {
        // The cast throws if NFServices returns an object that is not a TViewManager.
        ViewManager = (TViewManager)NFServices.GenerateViewManager(typeof(TViewManager));
    }

    public override void Dispose()
    {
        base.Dispose();
        RegisterViewManagerEvents(shallUnRegister: true);
        ViewManager.Dispose();
        ViewManager = null;
    }
}
