/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout; it adds
 * no logic of its own.
 */
using System.Windows.Controls;

namespace Nordenix.Arction.Control.HeartSpectrumMetrics
{
    /// <summary>
    /// Interaction logic for HeartSpectrumMetricsControl.xaml
    /// </summary>
    public partial class HeartSpectrumMetricsControl : UserControl
    {
        public HeartSpectrumMetricsControl()
        {
            InitializeComponent();
        }
    }
}
