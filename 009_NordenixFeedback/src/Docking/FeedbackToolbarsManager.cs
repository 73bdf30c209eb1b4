/*
 * Creates the FeedbackToolbars tray once and captures the first item of each non-empty toolbar.
 * CreateViews puts the tray into the toolbars region, and InvalidateToolbars asks the view model
 * behind each captured item to refresh.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Views;
using Prism.Regions;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Nordenix.Feedback.Docking
{
    public class FeedbackToolbarsManager
    {
        #region Fields
        private readonly IRegionManager _regionManager;
        private readonly FeedbackToolbars _toolbars;

        private List<UserControl> _toolbarItems;
        #endregion

        #region Constructor
        public FeedbackToolbarsManager(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _toolbars = new FeedbackToolbars();
            // Captured once at construction: only each toolbar's first item is kept, and items
            // added later are not tracked. An item that is not a UserControl becomes null here.
            _toolbarItems = _toolbars.toolBarTray.ToolBars
                .Where(x => x.Items.Count > 0)
                .Select(x => x.Items[0] as UserControl)!
                .ToList();
        }
        #endregion

        #region public methods
        public void CreateViews()
        {
            _regionManager.Regions[RegionController.ToolbarsRegion].Add(_toolbars);
        }
        public void InvalidateToolbars()
        {
            foreach (var item in _toolbarItems)
            {
                // Skips the nulls left by the cast when the list was built.
                if (item != null)
                {
                    // Items whose DataContext is not an IViewComponent are not refreshed.
                    if (item.DataContext is IViewComponent viewModel)
                        viewModel.InvalidatePage();
                }
            }
        }
        #endregion
    }
}
