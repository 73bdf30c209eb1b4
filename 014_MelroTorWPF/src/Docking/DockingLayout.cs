/*
 * Exposes the docking area to the rest of the application through IDockingLayout, with one
 * DockingAdapter per instance, created in the constructor. CreateViews places the adapter in the
 * docking region, and the other members pass straight through to it. Navigate turns a path into a
 * view-model type first and reports failures to the user.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using MelroTor.WPF.Controllers;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Windows;

namespace MelroTor.WPF.Docking
{
    public class DockingLayout : IDockingLayout
    {
        private readonly IRegionManager _regionManager;
        private readonly DockingAdapter _dockingAdapter;
        private readonly IMessageBoxService _messageBoxService;

        public DockingLayout(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _dockingAdapter = new DockingAdapter();
            // The message box service is resolved from the container once, when the layout is
            // constructed.
            _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
        }

        public void InvalidateDocumentPages()
        {
            _dockingAdapter.InvalidateDocumentPages();
        }

        /// <summary>
        /// The initial-load handler is attached before the adapter is added to the region, so it is
        /// in place before the adapter loads.
        /// </summary>
        public void CreateViews()
        {
            _dockingAdapter.HandleInitialLoad();
            _regionManager.Regions[RegionController.DockingRegion].Add(_dockingAdapter);
        }

        public void SaveLayout()
        {
            _dockingAdapter.SaveDockState();
        }

        /// <summary>
        /// A path with no matching type does nothing. Exceptions from the lookup or the navigation
        /// are logged and shown as an error box, so they do not reach the caller.
        /// </summary>
        public void Navigate(string navigatePath)
        {
            try
            {
                var type = ViewModels.Base.NordenixDocumentFactory.GetViewModelType(navigatePath);
                if (type != null)
                {
                    _dockingAdapter.Navigate(type);
                }
            }
            catch (Exception ex)
            {
                Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.LogForDiagnosticsAsync(ex, "Navigation type error in DockingLayout");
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
}
