using System.Windows.Controls;

namespace MelroTor.WPF.Views;

/// <summary>
/// Interaction logic for TopMenu.xaml
/// </summary>
public partial class TopMenu : UserControl
{
    /// <summary>
    /// Builds the main menu; its commands come from TopMenuViewModel.
    /// </summary>
    public TopMenu()
    {
        InitializeComponent();
    }
}
