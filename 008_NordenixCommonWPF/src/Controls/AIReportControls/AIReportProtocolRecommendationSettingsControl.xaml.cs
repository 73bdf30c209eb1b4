/*
 * Holds only the constructor call to InitializeComponent; the control's content and any bindings
 * are set in its XAML.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls.AIReportControls
{
    /// <summary>
    /// Interaction logic for AIReportProtocolRecommendationSettingsControl.xaml
    /// </summary>
    public partial class AIReportProtocolRecommendationSettingsControl : UserControl
    {
        public AIReportProtocolRecommendationSettingsControl()
        {
            InitializeComponent();
        }
    }
}
