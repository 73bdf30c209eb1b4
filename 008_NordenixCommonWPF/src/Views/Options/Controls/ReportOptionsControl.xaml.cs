/*
 * Code-behind for a report-options user control; its constructor does nothing beyond loading the
 * control's markup-defined content.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Views.Options.Controls
{
    /// <summary>
    /// Interaction logic for ReportOptionsControl.xaml
    /// </summary>
    public partial class ReportOptionsControl : UserControl
    {
        public ReportOptionsControl()
        {
            InitializeComponent();
        }
    }
}
