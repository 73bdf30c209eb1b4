/*
 * Code-behind for a window whose only behavior is loading its XAML and closing itself when its
 * close button is clicked.
 */
using Nordenix.GenesisSleep.WPF.Properties;
using Nordenix.GenesisSleep.WPF.Services;
using Prism.Events;
using Prism.Ioc;
using System.Windows;

namespace Nordenix.GenesisSleep.WPF.Views
{
    public partial class InfoWindow : Window
    {
        public InfoWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
