using System.Windows.Controls;

namespace SelbeLor.Views.ToolbarTrays
{
    /// <summary>
    /// Interaction logic for DevicesToolbar.xaml
    /// </summary>
    public partial class DevicesToolbar : UserControl
    {
        public DevicesToolbar()
        {
            // Loads the XAML-defined toolbar layout.
            InitializeComponent();
        }
    }
}
