using System.Windows.Controls;

namespace Nordenix.Feedback.Views
{
    /// <summary>
    /// Interaction logic for TopMenu.xaml
    /// </summary>
    public partial class TopMenu : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public TopMenu()
        {
            InitializeComponent();
        }
    }
}
