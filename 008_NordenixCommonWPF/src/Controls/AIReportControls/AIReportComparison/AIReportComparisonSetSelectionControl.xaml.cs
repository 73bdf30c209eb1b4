/*
 * Its only code is the constructor loading the XAML, so changes to what it shows belong in the
 * markup.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls.AIReportControls.AIReportComparison
{
    /// <summary>
    /// Interaction logic for AIReportComparisonSetSelectionControl.xaml
    /// </summary>
    public partial class AIReportComparisonSetSelectionControl : UserControl
    {
        public AIReportComparisonSetSelectionControl()
        {
            InitializeComponent();
        }
    }
}
