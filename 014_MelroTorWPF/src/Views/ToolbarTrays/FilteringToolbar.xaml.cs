using System.Windows.Controls;

namespace MelroTor.WPF.Views.ToolbarTrays;

/// <summary>
/// Interaction logic for FilteringToolbar.xaml; its commands come from FilteringToolbarViewModel.
/// </summary>
public partial class FilteringToolbar : UserControl
{
    public FilteringToolbar()
    {
        InitializeComponent();
    }
}
