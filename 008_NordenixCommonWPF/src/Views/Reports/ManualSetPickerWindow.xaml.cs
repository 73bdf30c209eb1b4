/*
 * Code-behind for a dialog that reports OK through the view model's IsOkClicked flag rather than
 * DialogResult; both buttons close the window.
 */
namespace Nordenix.Common.WPF.Views.Reports
{
    using System.Windows;
    using Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison;

    /// <summary>
    /// Interaction logic for ManualSetPickerWindow.xaml
    /// </summary>
    public partial class ManualSetPickerWindow : Window
    {
        public ManualSetPickerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Leaves IsOkClicked as it was, so the caller sees whatever value the view model already
        /// held.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// IsOkClicked is set before Close so it is in place once the window shuts; without a
        /// ManualSetPickerViewModel, OK acts like Cancel.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ManualSetPickerViewModel viewModel)
            {
                viewModel.IsOkClicked = true;
            }

            this.Close();
        }
    }
}
