using System.Windows.Controls;

namespace SelbeLor.Views.ToolbarTrays
{
    /// <summary>
    /// Interaction logic for FilteringToolbar.xaml
    /// </summary>
    public partial class FilteringToolbar : UserControl
    {
        public FilteringToolbar()
        {
            // Loads the XAML-defined toolbar layout.
            InitializeComponent();
        }
    }
}
