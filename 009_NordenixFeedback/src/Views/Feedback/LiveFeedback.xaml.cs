using System.Windows.Controls;

namespace Nordenix.Feedback.Views.Feedback
{
    /// <summary>
    /// Interaction logic for LiveFeedback.xaml
    /// </summary>
    public partial class LiveFeedback : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public LiveFeedback()
        {
            InitializeComponent();
        }
    }
}
