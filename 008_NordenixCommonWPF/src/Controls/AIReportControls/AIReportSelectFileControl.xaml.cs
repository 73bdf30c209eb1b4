/*
 * Builds its XAML-defined content in the constructor and adds no other code behind it.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls.AIReportControls
{
    /// <summary>
    /// Interaction logic for AIReportSelectFileControl.xaml
    /// </summary>
    public partial class AIReportSelectFileControl : UserControl
    {
        public AIReportSelectFileControl()
        {
            InitializeComponent();
        }
    }
}
