/*
 * Only the XAML is loaded here; no events, properties or other code are added in C#.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls.AIReportControls
{
    /// <summary>
    /// Interaction logic for AIReportFinalControl.xaml
    /// </summary>
    public partial class AIReportFinalControl : UserControl
    {
        public AIReportFinalControl()
        {
            InitializeComponent();
        }
    }
}
