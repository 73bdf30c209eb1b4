using System.Windows.Controls;

namespace Nordenix.Feedback.Views.Feedback
{
    /// <summary>
    /// Interaction logic for FeedbackContainer.xaml
    /// </summary>
    public partial class FeedbackContainer : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public FeedbackContainer()
        {
            InitializeComponent();
        }
    }
}
