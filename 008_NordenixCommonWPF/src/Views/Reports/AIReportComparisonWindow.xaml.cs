/*
 * Code-behind for a window whose closing can be vetoed by its view model, through the window's
 * cancelable Closing event.
 */
namespace Nordenix.Common.WPF.Views.Reports
{
    using System.ComponentModel;
    using System.Windows;
    using Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison;

    /// <summary>
    /// Interaction logic for AIReportComparisonWindow.xaml
    /// </summary>
    public partial class AIReportComparisonWindow : Window
    {
        public AIReportComparisonWindow()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // OnClosing runs only when the data context is an AIReportComparisonViewModel; a false
            // result sets Cancel and the window stays open, while any other data context lets it
            // close.
            if (this.DataContext is AIReportComparisonViewModel viewModel &&
                !viewModel.OnClosing())
            {
                e.Cancel = true;
            }
        }
    }
}
