using System.Windows.Controls;

namespace MelroTor.WPF.Views.ToolbarTrays;

/// <summary>
/// Interaction logic for AnalyzeToolbar.xaml; its commands come from AnalyzeToolbarViewModel.
/// </summary>
public partial class AnalyzeToolbar : UserControl
{
    public AnalyzeToolbar()
    {
        InitializeComponent();
    }
}
