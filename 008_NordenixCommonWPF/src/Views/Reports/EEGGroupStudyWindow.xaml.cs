namespace Nordenix.Common.WPF.Views.Reports
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for EEGGroupStudyWindow.xaml
    /// </summary>
    public partial class EEGGroupStudyWindow : Window
    {
        public EEGGroupStudyWindow()
        {
            // Loads the window markup; this class adds no behaviour of its own.
            InitializeComponent();
        }
    }
}
