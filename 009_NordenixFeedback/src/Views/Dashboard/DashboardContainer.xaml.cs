using System.Windows.Controls;

namespace Nordenix.Feedback.Views.Dashboard
{
    /// <summary>
    /// Interaction logic for DashboardContainer.xaml
    /// </summary>
    public partial class DashboardContainer : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the dashboard content is defined in markup and
        /// bindings.
        /// </summary>
        public DashboardContainer()
        {
            InitializeComponent();
        }
    }
}
