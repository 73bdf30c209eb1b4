/*
 * Loads its XAML layout in the constructor and nothing else; all behaviour comes from UserControl
 * and the markup.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls.AIReportControls.AIReportComparison
{
    /// <summary>
    /// Interaction logic for AIReportComparisonGenerateControl.xaml
    /// </summary>
    public partial class AIReportComparisonGenerateControl : UserControl
    {
        public AIReportComparisonGenerateControl()
        {
            InitializeComponent();
        }
    }
}
