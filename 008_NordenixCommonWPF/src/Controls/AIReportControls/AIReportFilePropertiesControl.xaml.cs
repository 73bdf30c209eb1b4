/*
 * Code-behind with just the constructor, which calls InitializeComponent to build the content
 * defined in XAML.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls.AIReportControls
{
    /// <summary>
    /// Interaction logic for AIReportFilePropertiesControl.xaml
    /// </summary>
    public partial class AIReportFilePropertiesControl : UserControl
    {
        public AIReportFilePropertiesControl()
        {
            InitializeComponent();
        }
    }
}
