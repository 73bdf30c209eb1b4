/*
 * WPF user control with no logic of its own; its constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace Nordenix.Arction.Control.Charts.Series.Feedback
{
    public partial class FeedbackSeriesChartControl : UserControl
    {
        public FeedbackSeriesChartControl()
        {
            InitializeComponent();
        }
    }
}
