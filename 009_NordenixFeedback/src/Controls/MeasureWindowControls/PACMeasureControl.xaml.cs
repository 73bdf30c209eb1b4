/*
 * Code-behind for the PAC measure control; the constructor only loads the XAML layout through
 * InitializeComponent and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Nordenix.Feedback.Controls.MeasureWindowControls
{
    /// <summary>
    /// Interaction logic for PACMeasureControl.xaml
    /// </summary>
    public partial class PACMeasureControl : UserControl
    {
        public PACMeasureControl()
        {
            InitializeComponent();
        }
    }
}
