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
    }
}
