using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Suite.WPF.Views
{
    /// <summary>
    /// Interaction logic for SuiteOptions.xaml
    /// </summary>
    public partial class SuiteOptions : Window
    {
        /// <summary>
        /// Code-behind holds no logic; behaviour comes from the XAML and its bindings.
        /// </summary>
        public SuiteOptions()
        {
            InitializeComponent();
        }

        // The step length box is enabled only for "Set Step"; the view model refreshes that on this command.
        private void ScrollSpeedOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as ViewModels.SuiteOptionsViewModel)?.ScrollSpeedOptionChangedCommand.Execute();
        }
    }
}
