/*
 * Plain UserControl code-behind: the constructor builds the XAML-defined content and no other C#
 * logic is attached here.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls.AIReportControls.AIReportComparison
{
    /// <summary>
    /// Interaction logic for AIReportComparisonSetSummaryControl.xaml
    /// </summary>
    public partial class AIReportComparisonSetSummaryControl : UserControl
    {
        public AIReportComparisonSetSummaryControl()
        {
            InitializeComponent();
        }
    }
}
