using System.Windows.Controls;

namespace MelroTor.WPF.Views.ToolbarTrays;

/// <summary>
/// Interaction logic for DevicesToolbar.xaml; its commands come from DevicesToolbarViewModel.
/// </summary>
public partial class DevicesToolbar : UserControl
{
    public DevicesToolbar()
    {
        InitializeComponent();
    }
}
