using System;
using System.Windows.Controls;
using MelroTor.WPF.ViewModels.ToolbarTrays;

namespace MelroTor.WPF.Views.ToolbarTrays;

/// <summary>
/// Interaction logic for MontageToolbar.xaml; its commands come from MontageToolbarViewModel.
/// </summary>
public partial class MontageToolbar : UserControl
{
    public MontageToolbar()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A channel view picked by the user is applied at once; Apply there is enabled only by a montage type change.
    /// </summary>
    private void ChannelView_DropDownClosed(object sender, EventArgs e)
    {
        (DataContext as MontageToolbarViewModel)?.OnApplyCommand.Execute();
    }
}
