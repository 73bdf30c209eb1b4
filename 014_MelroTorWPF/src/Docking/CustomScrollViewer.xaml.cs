using System.Windows.Controls;

namespace MelroTor.WPF.Docking
{
    /// <summary>
    /// Interaction logic for CustomScrollViewer.xaml
    /// </summary>
    public partial class CustomScrollViewer : UserControl
    {
        /// <summary>
        /// Hosts an empty user control; it has no logic beyond loading its XAML.
        /// </summary>
        public CustomScrollViewer()
        {
            InitializeComponent();
        }
    }
}
