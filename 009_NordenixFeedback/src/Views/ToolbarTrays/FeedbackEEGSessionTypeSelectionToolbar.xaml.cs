using System.Windows.Controls;

namespace Nordenix.Feedback.Views.ToolbarTrays
{
    /// <summary>
    /// Interaction logic for FeedbackEEGSessionTypeSelectionToolbar.xaml
    /// </summary>
    public partial class FeedbackEEGSessionTypeSelectionToolbar : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public FeedbackEEGSessionTypeSelectionToolbar()
        {
            InitializeComponent();
        }
    }
}
