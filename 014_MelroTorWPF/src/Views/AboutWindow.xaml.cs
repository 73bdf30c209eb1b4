using System.Windows;

namespace MelroTor.WPF.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutWindow"/> class.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
            // Only Mode8 shows the combined product name and the EEGLAB notice; every other mode
            // hides that notice but keeps its layout space.
            if (NordenixRuntimeConfiguration.Mode == NordenixMode.Mode8)
            {
                net6Text.Text = "MelroTor";
                containsEEGLAB.Visibility = Visibility.Visible;
            }
            else
            {
                net6Text.Text = "MelroTor Acquisition";
                containsEEGLAB.Visibility = Visibility.Hidden;
            }
            // Fixed text; no version number is read or formatted here.
            version.Text = "Version: See NF-Suite Version";
        }
        #endregion Constructor
    }
}
