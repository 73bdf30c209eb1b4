/*
 * Code-behind for a WPF user control; the constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;
using System.Windows;

namespace Nordenix.Arction.Control.Markers
{
    /// <summary>
    /// Interaction logic for MarkerControl.xaml
    /// </summary>
    public partial class MarkerControl : UserControl
    {
        public MarkerControl()
        {
            this.InitializeComponent();
        }
    }
}
