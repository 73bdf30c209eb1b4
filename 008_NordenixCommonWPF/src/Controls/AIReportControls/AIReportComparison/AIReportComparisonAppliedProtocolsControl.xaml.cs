/*
 * Code-behind that only calls InitializeComponent to load its XAML; the control adds no behaviour
 * in C# beyond UserControl.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls.AIReportControls.AIReportComparison
{
    /// <summary>
    /// Interaction logic for AIReportComparisonAppliedProtocolsControl.xaml
    /// </summary>
    public partial class AIReportComparisonAppliedProtocolsControl : UserControl
    {
        public AIReportComparisonAppliedProtocolsControl()
        {
            InitializeComponent();
        }
    }
}
