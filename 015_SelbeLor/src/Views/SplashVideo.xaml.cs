using System.Windows;

namespace SelbeLor.Views
{
    /// <summary>
    /// Interaction logic for SplashVideo.xaml
    /// </summary>
    public partial class SplashVideo  : Window
    {
        /// <summary>
        /// Holds no logic of its own; playback is defined in the XAML.
        /// </summary>
        public SplashVideo()
        {
            InitializeComponent();
        }
    }
}
