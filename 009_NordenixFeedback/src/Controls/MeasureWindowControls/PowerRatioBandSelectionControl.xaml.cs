/*
 * Code-behind for the power ratio band selection control; the constructor only loads the XAML
 * layout through InitializeComponent and adds no logic.
 */
using System.Windows.Controls;
using System.Windows;

namespace Nordenix.Feedback.Controls.MeasureWindowControls
{
    /// <summary>
    /// Interaction logic for PowerRatioBandSelectionControl.xaml
    /// </summary>
    public partial class PowerRatioBandSelectionControl : UserControl
    {
        public PowerRatioBandSelectionControl()
        {
            InitializeComponent();
        }
    }
}
