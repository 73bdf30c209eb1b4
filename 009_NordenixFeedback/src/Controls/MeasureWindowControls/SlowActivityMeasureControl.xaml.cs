/*
 * Code-behind for the slow activity measure control; the constructor only loads the XAML layout
 * through InitializeComponent and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Nordenix.Feedback.Controls.MeasureWindowControls
{
    /// <summary>
    /// Interaction logic for SlowActivityMeasureControl.xaml
    /// </summary>
    public partial class SlowActivityMeasureControl : UserControl
    {
        public SlowActivityMeasureControl()
        {
            InitializeComponent();
        }
    }
}
