/*
 * Backs the feedback toolbars with a navigation command and a context-menu list that controls
 * which toolbars are shown. The settings service is resolved from the Prism container at
 * construction and the menu is built right away. Each menu entry comes from EEGToolbarTrayNames,
 * with its selection taken from the saved configuration when a saved entry has the same title.
 * Navigation logs the user action and hands the path to the docking layout.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Dtos;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.Consts;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Ioc;
using Prism;

namespace Nordenix.Feedback.ViewModels
{
    public class FeedbackToolbarsViewModel : NordenixCommonViewComponent<NFViewManagerBase>
    {
        private readonly ICommonSettingsService _settingsService;

        public override string Header => string.Empty;

        #region Commands

        public DelegateCommand<string> NavigateCommand { get; }

        #endregion

        public FeedbackToolbarsViewModel()
        {
            NavigateCommand = new DelegateCommand<string>(Navigate);

            // The service comes from the global ContainerLocator, so the container must be built
            // before this view model is created; the next call reads the service.
            _settingsService = Prism.Ioc.IContainerProviderExtensions.Resolve<ICommonSettingsService>(Prism.Ioc.ContainerLocator.Current);
            SetToolbarContextMenuConfiguration();

            RaisePropertyChanged(nameof(IsRecordingMode));
        }

        private void Navigate(string navigatePath)
        {
            // A null path is ignored and nothing is logged.
            if (navigatePath == null)
                return;
            // Log the action
            NordenixLogHelper.AddUserAction("Navigate: " + navigatePath);
            // The docking layout is resolved on each navigation rather than kept.
            var app = Prism.Ioc.IContainerProviderExtensions.Resolve<IDockingLayout>(Prism.Ioc.ContainerLocator.Current);
            app.Navigate(navigatePath);
        }

        public void SetToolbarContextMenuConfiguration()
        {
            var toolbarContextMenuConfig = _settingsService.ToolbarContextMenuConfig;
            // A new list is built on every call, in the order EEGToolbarTrayNames.GetAll returns.
            ContextMenuList = new List<ToolbarContextMenuDto>();

            foreach (var trayName in EEGToolbarTrayNames.GetAll())
            {
                // A saved entry with the same title, compared case-sensitively, overrides the
                // tray's default; for example, a saved "X" with IsSelected false turns off a tray
                // "X" whose default is true. The saved configuration must not be null.
                ContextMenuList.Add(new ToolbarContextMenuDto
                {
                    Order = trayName.Order,
                    Title = trayName.Title,
                    IsSelected = toolbarContextMenuConfig.Any(s => s.Title.Equals(trayName.Title))
                      ? toolbarContextMenuConfig.FirstOrDefault(s => s.Title.Equals(trayName.Title)).IsSelected
                      : trayName.IsSelected
                });
            }

            // The property now refers to a new list instance, so the view is told to re-read it.
            RaisePropertyChanged(nameof(ContextMenuList));
            UpdateToolbarVisibility();
        }
        private void ChangeVisibilityCommandHandler()
        {
            UpdateToolbarContextMenuConfiguration();
        }

        private void UpdateToolbarContextMenuConfiguration()
        {
            // The current list instance itself is handed to the settings service as the saved
            // configuration.
            _settingsService.ToolbarContextMenuConfig = ContextMenuList;
            UpdateToolbarVisibility();
        }

        private void UpdateToolbarVisibility()
        {
        }

        /// <summary>
        /// Read from the view manager on each get; it is announced only from the constructor.
        /// </summary>
        public bool IsRecordingMode => ViewManager.IsRecordingMode;

        public bool IsEEGActive { get; set; } = false;

        public List<ToolbarContextMenuDto> ContextMenuList { get; set; }
        private bool IsToolbarVisible(string title) => ContextMenuList.FirstOrDefault(x => x.Title == title).IsSelected;
    }
}
