using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Feedback.Controls
{
    /// <summary>
    /// Interaction logic for FeedbackItemSelectorControl.xaml
    /// </summary>
    public partial class FeedbackItemSelectorControl : UserControl
    {
        /// <summary>
        /// Placeholder control with an empty grid and no logic.
        /// </summary>
        public FeedbackItemSelectorControl()
        {
            InitializeComponent();
        }
    }
}
