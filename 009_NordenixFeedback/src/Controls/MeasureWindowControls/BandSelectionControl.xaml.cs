/*
 * Code-behind for the band selection control; the constructor only loads the XAML layout through
 * InitializeComponent and adds no logic.
 */
using System.Windows.Controls;
using System.Windows;

namespace Nordenix.Feedback.Controls.MeasureWindowControls
{
    /// <summary>
    /// Interaction logic for BandSelectionControl.xaml
    /// </summary>
    public partial class BandSelectionControl : UserControl
    {
        public BandSelectionControl()
        {
            InitializeComponent();
        }
    }
}
