/*
 * Code-behind for the live dashboard's settings popup and sliders. The gear button fills the
 * interval spin box from the view model and opens the popup. Default resets only the spin box. OK
 * writes the value back and applies the session settings. Cancel closes the popup without writing
 * anything. A slider's finished drag runs the command held in its Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Nordenix.Feedback.ViewModels.Dashboard;
using Xceed.Wpf.Toolkit;

namespace Nordenix.Feedback.Views.Dashboard
{
    /// <summary>
    /// Interaction logic for LiveDashboard.xaml
    /// </summary>
    public partial class LiveDashboard : UserControl
    {
        public LiveDashboard()
        {
            InitializeComponent();
        }

        private void GearButton_Click(object sender, RoutedEventArgs e)
        {
            // Without a LiveDashboardViewModel the popup is not opened.
            if (DataContext is not LiveDashboardViewModel vm) return;

            UpdateIntervalUpDown.Value = vm.MarginUpdateInterval;
            SettingsPopup.IsOpen = true;
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is not LiveDashboardViewModel vm) return;

            // Only the spin box changes here; the view model is untouched until OK.
            UpdateIntervalUpDown.Value = vm.MarginUpdateIntervalDefault;
        }

        /// <summary>
        /// Runs the drag-completed command that the slider's Tag binds once a drag ends.
        /// </summary>
        private void Slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            ((sender as FrameworkElement)?.Tag as ICommand)?.Execute(null);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            SettingsPopup.IsOpen = false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is not LiveDashboardViewModel vm)
            {
                // The popup still closes when there is no view model.
                SettingsPopup.IsOpen = false;
                return;
            }

            var interval = UpdateIntervalUpDown.Value;

            // An empty spin box leaves the interval unchanged, but UpdateSessionSettings is still
            // called.
            if (interval != null)
                vm.MarginUpdateInterval = interval.Value;

            vm.UpdateSessionSettings();

            SettingsPopup.IsOpen = false;
        }
    }
}
