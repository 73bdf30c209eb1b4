/*
 * Code-behind for the colour picker control; its constructor only loads the component defined in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalbezo.Common.WPF.Controls.Input
{
    /// <summary>
    /// Interaction logic for ColorPickerControl.xaml
    /// </summary>
    public partial class ColorPickerControl : UserControl
    {
        public ColorPickerControl()
        {
            InitializeComponent();
        }
    }
}
