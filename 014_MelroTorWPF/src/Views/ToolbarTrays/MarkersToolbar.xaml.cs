using System.Windows.Controls;

namespace MelroTor.WPF.Views.ToolbarTrays;

/// <summary>
/// Interaction logic for MarkersToolbar.xaml
/// </summary>
public partial class MarkersToolbar : UserControl
{
    /// <summary>
    /// Builds the markers toolbar; its commands come from MarkersToolbarViewModel.
    /// </summary>
    public MarkersToolbar()
    {
        InitializeComponent();
    }
}
