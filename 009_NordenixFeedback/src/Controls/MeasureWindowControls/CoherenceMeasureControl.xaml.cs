/*
 * Code-behind for the coherence measure control; the constructor only loads the XAML layout
 * through InitializeComponent and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Feedback.Controls.MeasureWindowControls
{
    /// <summary>
    /// Interaction logic for CoherenceMeasureControl.xaml
    /// </summary>
    public partial class CoherenceMeasureControl : UserControl
    {
        public CoherenceMeasureControl()
        {
            InitializeComponent();
        }
    }
}
