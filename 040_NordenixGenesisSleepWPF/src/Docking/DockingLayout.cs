/*
 * Exposes layout operations to the rest of the app by passing each call to the single
 * DockingAdapter it creates, and CreateViews places that adapter into the docking region. Navigate
 * turns a path string into a view model type through the document factory. A null type is ignored,
 * and any exception is logged and shown to the user as an error message instead of propagating.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.GenesisSleep.WPF.Controllers;
using Nordenix.GenesisSleep.WPF.ViewModels.Base;
using Prism.Ioc;
using Prism.Regions;
using System;

namespace Nordenix.GenesisSleep.WPF.Docking;

public class DockingLayout : IDockingLayout
{
    private readonly IRegionManager _regionManager;
    private readonly DockingAdapter _dockingAdapter;
    private readonly IMessageBoxService _messageBoxService;

    public DockingLayout(IRegionManager regionManager)
    {
        _regionManager = regionManager;
        _dockingAdapter = new DockingAdapter();
        // Resolved from the Prism container during construction, so the container must be ready
        // before this class is created.
        _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
    }

    public void InvalidateDocumentPages()
    {
        _dockingAdapter.InvalidateDocumentPages();
    }

    public void CreateViews()
    {
        _dockingAdapter.HandleInitialLoad();
        _regionManager.Regions[RegionController.DockingRegion].Add(_dockingAdapter);
    }

    public void SaveLayout()
    {
        _dockingAdapter.SaveDockState();
    }

    public void Navigate(string navigatePath)
    {
        try
        {
            Type viewModelType = GenesisSleepDocumentFactory.GetViewModelType(navigatePath);
            if (viewModelType != null)
                _dockingAdapter.Navigate(viewModelType);
        }
        catch (Exception ex)
        {
            NordenixLogHelper.LogForDiagnosticsAsync(ex, "Navigation type error in DockingLayout");
            _messageBoxService.ShowError("Cannot open the page.", "Open Page Error");
        }
    }

    public void ResetLayout()
    {
        _dockingAdapter.ResetDockState();
    }

    public void RemoveContainerFromType(Type type)
    {
        _dockingAdapter.RemoveContainerFromType(type);
    }
}
