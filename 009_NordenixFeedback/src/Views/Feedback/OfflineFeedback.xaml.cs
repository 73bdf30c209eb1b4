using System.Windows.Controls;

namespace Nordenix.Feedback.Views.Feedback
{
    /// <summary>
    /// Interaction logic for OfflineFeedback.xaml
    /// </summary>
    public partial class OfflineFeedback : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public OfflineFeedback()
        {
            InitializeComponent();
        }
    }
}
