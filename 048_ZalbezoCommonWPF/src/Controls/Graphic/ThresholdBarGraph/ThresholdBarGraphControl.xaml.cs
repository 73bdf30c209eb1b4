/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Zalbezo.Common.WPF.Controls.Graphic.ThresholdBarGraph
{
    public partial class ThresholdBarGraphControl : UserControl
    {
        public ThresholdBarGraphControl()
        {
            InitializeComponent();
        }
    }
}
