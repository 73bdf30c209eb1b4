/*
 * Closes the splash window when its SplashVideoViewModel raises RequestClose. The handler is
 * attached once the window has loaded.
 */
using Nordenix.Suite.WPF.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Suite.WPF.Views
{
    /// <summary>
    /// Interaction logic for SplashVideo.xaml
    /// </summary>
    public partial class SplashVideo : Window
    {
        public SplashVideo()
        {
            InitializeComponent();
            this.Loaded += (_, _) =>
            {
                if (DataContext is SplashVideoViewModel vm)
                {
                    // Dispatcher.Invoke runs Close on the window's UI thread.
                    vm.RequestClose += () => Dispatcher.Invoke(Close);
                }
            };
        }
    }
}
