using System.Windows.Controls;
using Nordenix.Feedback.ViewModels.ToolbarTrays;

namespace Nordenix.Feedback.Views.ToolbarTrays
{
    /// <summary>
    /// Interaction logic for FeedbackEEGSessionTypeSelectionToolbar.xaml
    /// </summary>
    public partial class FeedbackEEGSessionTypeSelectionToolbar : UserControl
    {
        /// <summary>
        /// Code-behind loads the XAML and hands a selection change to the view model's command.
        /// </summary>
        public FeedbackEEGSessionTypeSelectionToolbar()
        {
            InitializeComponent();
        }

        private void SessionType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as FeedbackEEGSessionTypeSelectionToolbarViewModel)?.OnSelectionChangedCommand.Execute();
        }
    }
}
