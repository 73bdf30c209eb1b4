/*
 * The constructor only loads the XAML content; this control has no C# behaviour of its own.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls.AIReportControls
{
    /// <summary>
    /// Interaction logic for AIReportEvaluateControl.xaml
    /// </summary>
    public partial class AIReportEvaluateControl : UserControl
    {
        public AIReportEvaluateControl()
        {
            InitializeComponent();
        }
    }
}
