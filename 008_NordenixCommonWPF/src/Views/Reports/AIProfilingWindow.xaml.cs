/*
 * Code-behind for a window that lets its view model refuse to close, by cancelling the window's
 * Closing event.
 */
namespace Nordenix.Common.WPF.Views.Reports
{
    using System.ComponentModel;
    using System.Windows;
    using Nordenix.Common.WPF.ViewModels.Reports.AIReport;

    /// <summary>
    /// Interaction logic for AIProfilingWindow.xaml
    /// </summary>
    public partial class AIProfilingWindow : Window
    {
        public AIProfilingWindow()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled only when the data context is an AIProfilingViewModel whose
            // OnClosing returns false; a null or other data context never blocks it.
            if (this.DataContext is AIProfilingViewModel viewModel &&
                !viewModel.OnClosing())
            {
                e.Cancel = true;
            }
        }
    }
}
