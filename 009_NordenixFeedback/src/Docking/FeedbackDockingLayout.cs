/*
 * Implements IDockingLayout by forwarding each call to a single DockingAdapter created in the
 * constructor. CreateViews subscribes the adapter's layout loading and then places it in the
 * docking region. Navigate turns a path string into a view model type before the adapter opens or
 * activates the page. Navigation failures are logged and reported to the user in a message box
 * rather than propagated.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Feedback.ViewModels.Base;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Docking;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Runtime.CompilerServices;

namespace Nordenix.Feedback.Docking
{
    public class FeedbackDockingLayout : IDockingLayout
    {
        private readonly IRegionManager _regionManager;
        private readonly DockingAdapter _dockingAdapter;
        private readonly IMessageBoxService _messageBoxService;

        public FeedbackDockingLayout(IRegionManager regionManager){
            _regionManager = regionManager;
            _dockingAdapter = new DockingAdapter();
            // Resolved through the static ContainerLocator, so the container must be set up before
            // this class is constructed.
            _messageBoxService = ContainerLocator.Container.Resolve<IMessageBoxService>();          
        }

        public void InvalidateDocumentPages() {
            _dockingAdapter.InvalidateDocumentPages();
        }

        public void CreateViews() {
            // Must run before the adapter is added to the region: it only subscribes to the
            // docking manager's Loaded event, and a Loaded event that has already fired would not
            // read the layout.
            _dockingAdapter.HandleInitialLoad();
            _regionManager.Regions[RegionController.DockingRegion].Add(_dockingAdapter);
        }

        public void SaveLayout(){
            _dockingAdapter.SaveDockState();
        }

        public void Navigate(string navigatePath)
        {
            try{
                // Null when the path names no known page; navigation is then skipped silently,
                // with no message.
                Type? viewModelType = NordenixFeedbackDocumentFactory.GetViewModelType(navigatePath);
                if (viewModelType != null){
                    _dockingAdapter.Navigate(viewModelType);
                }
            }
            catch (Exception e){
                // DockingAdapter.Navigate clears all open pages and rethrows on failure, so this
                // catch is where that error ends up.
                NordenixLogHelper.LogForDiagnosticsAsync(e, "Navigation type error in DockingLayout", false);
                _messageBoxService.ShowError("Cannot open the page.", "Open Page Error");
            }
        }   

        public void ResetLayout(){
            // Deletes the user layout file and reloads the pages from the default layout.
            _dockingAdapter.ResetDockState();

        }

        public void RemoveContainerFromType(Type type){
            _dockingAdapter.RemoveContainerFromType(type);
        }    
    }
}
