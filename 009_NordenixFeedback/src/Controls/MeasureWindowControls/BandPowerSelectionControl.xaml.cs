using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Feedback.Controls.MeasureWindowControls
{
    /// <summary>
    /// Interaction logic for BandPowerSelectionControl.xaml
    /// </summary>
    public partial class BandPowerSelectionControl : UserControl
    {
        /// <summary>
        /// Placeholder control with an empty grid and no behavior.
        /// </summary>
        public BandPowerSelectionControl()
        {
            InitializeComponent();
        }
    }
}
