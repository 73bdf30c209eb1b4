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
        /// Shows the item selector beside its head map; no logic of its own.
        /// </summary>
        public FeedbackItemSelectorControl()
        {
            InitializeComponent();
        }
    }
}
