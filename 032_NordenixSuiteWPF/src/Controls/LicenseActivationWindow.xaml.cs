/*
 * Hosts the license options control and wires it to a new view model built from the four services
 * passed in, so all activation behaviour lives in that view model.
 */
using System.Windows;
using Nordenix.Common.License;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.ViewModels.License;
using Zalbezo.CoreUtils.Services.Interfaces;
using Prism.Events;

namespace Nordenix.Suite.WPF.Controls
{
    /// <summary>
    /// Window hosting the license activation options.
    /// </summary>
    public partial class LicenseActivationWindow : Window
    {
        public LicenseActivationWindow(ILicenseService licenceService, IEventAggregator eventAggregator, IMessageBoxService messageBoxService, IAppService appService)
        {
            InitializeComponent();

            // The view model is set on the named child control, not on the window, so bindings
            // outside that control do not inherit it.
            licenseOptionsControl.DataContext = new LicenseOptionsViewModel(licenceService, messageBoxService, eventAggregator, appService);
        }
    }
}
