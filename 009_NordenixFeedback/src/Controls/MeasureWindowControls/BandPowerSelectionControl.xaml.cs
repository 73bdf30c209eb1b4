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
        /// Band, shortcut, training and site controls bound to the view model; no behavior of its own.
        /// </summary>
        public BandPowerSelectionControl()
        {
            InitializeComponent();
        }
    }
}
