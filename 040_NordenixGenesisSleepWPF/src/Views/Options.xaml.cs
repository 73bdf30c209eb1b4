/*
 * Code-behind for a window that loads its XAML and closes itself when its close button is clicked,
 * with no other logic.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.GenesisSleep.WPF.Interfaces;
using Prism.Ioc;
using System.Windows;

namespace Nordenix.GenesisSleep.WPF.Views
{
    public partial class Options : Window
    {
        public Options()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
