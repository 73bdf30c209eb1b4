using System.Windows.Controls;

namespace MelroTor.WPF.Views.Tabulars;

/// <summary>
/// Interaction logic for Tabular.xaml
/// </summary>
public partial class Tabular : UserControl
{
    /// <summary>
    /// Builds the tabular view; its view model fills the Tabulars grid.
    /// </summary>
    public Tabular()
    {
        InitializeComponent();
    }
}
