/*
 * Window that loads its XAML and closes when its skip button is clicked; no other code here closes
 * it.
 */
using System.Windows;

namespace Nordenix.GenesisSleep.WPF.Views
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
