using System.Windows.Controls;

namespace MelroTor.WPF.Views.ToolbarTrays;

/// <summary>
/// Interaction logic for RecordingToolbar.xaml; its commands come from RecordingToolbarViewModel.
/// </summary>
public partial class RecordingToolbar : UserControl
{
    public RecordingToolbar()
    {
        InitializeComponent();
    }
}
