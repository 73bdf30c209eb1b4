/*
 * Creates the toolbar tray view and puts it into the toolbars region. At construction it records
 * the first item of each non-empty toolbar, so that InvalidateToolbars can refresh the view model
 * behind each one.
 */
using MelroTor.WPF.Controllers;
using MelroTor.WPF.ViewModels;
using MelroTor.WPF.Views;
using Prism.Ioc;
using Prism.Regions;
using System.Linq;
using System.Collections.Generic;
using Nordenix.Common.WPF.Interfaces;
using System.Windows.Controls;
using Nordenix.Common.WPF.ViewModels.Base;
using MelroTor.WPF.Models;

namespace MelroTor.WPF.Docking
{
    public class ToolbarsManager
    {
        private readonly IRegionManager _regionManager;
        private readonly Toolbars _toolbars;
        private List<UserControl> _toolbarItems;

        public ToolbarsManager(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _toolbars = new Toolbars();
            // Toolbars without items are skipped. A first item that is not a UserControl becomes a
            // null entry, which InvalidateToolbars skips.
            _toolbarItems = _toolbars.toolBarTray.ToolBars.Where(x => x.Items.Count > 0).Select(x => x.Items[0] as UserControl).ToList();
        }

        public void CreateViews()
        {
            _regionManager.Regions[RegionController.ToolbarsRegion].Add(_toolbars);
        }

        /// <summary>
        /// Calls InvalidatePage on each recorded item whose DataContext is an IViewComponent; other
        /// items are left alone.
        /// </summary>
        public void InvalidateToolbars()
        {
            foreach (var toolbarItem in _toolbarItems)//InvalidatePage should be called even if the item is invisible
            {
                if (toolbarItem != null)
                {
                    if (toolbarItem.DataContext is IViewComponent view)
                    {
                        view.InvalidatePage();
                    }
                }
            }
        }
    }
}
