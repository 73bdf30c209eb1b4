/*
 * Code-behind for the feedback EEG plot container; it only loads the XAML content in its
 * constructor.
 */
using System.Windows.Controls;

namespace Nordenix.Feedback.Views.EEGPlot
{
    /// <summary>
    /// Interaction logic for FeedbackEEGPlotContainer.xaml
    /// </summary>
    public partial class FeedbackEEGPlotContainer : UserControl
    {
        public FeedbackEEGPlotContainer()
        {
            InitializeComponent();
        }
    }
}
