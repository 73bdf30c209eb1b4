/*
 * Protocol designer window that passes its lifecycle to ProtocolDesignerWindowViewModel: loading
 * runs the model's loaded command with the window, and closing asks the model whether to go ahead.
 */
using Nordenix.Feedback.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Feedback.Views
{
    /// <summary>
    /// Interaction logic for ProtocolDesignerWindow.xaml
    /// </summary>
    public partial class ProtocolDesignerWindow : Window
    {
        public ProtocolDesignerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless the DataContext is a ProtocolDesignerWindowViewModel.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as ProtocolDesignerWindowViewModel;
            if (vm != null && sender is Window window)
                vm.OnLoadedCommandDef.Execute(this);
        }

        /// <summary>
        /// If OnClosing returns false, the close is cancelled; with no matching DataContext, the
        /// window closes normally.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var vm = this.DataContext as ProtocolDesignerWindowViewModel;
            if (vm!=null && !vm.OnClosing())
                e.Cancel = true;
        }
    }
}
