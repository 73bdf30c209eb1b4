using System.Windows.Controls;

namespace Nordenix.Feedback.Views.Dashboard
{
    /// <summary>
    /// Interaction logic for OfflineDashboard.xaml
    /// </summary>
    public partial class OfflineDashboard : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the offline dashboard is driven by bindings.
        /// </summary>
        public OfflineDashboard()
        {
            InitializeComponent();
        }
    }
}
