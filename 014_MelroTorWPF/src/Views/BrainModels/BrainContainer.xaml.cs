using System.Windows.Controls;

namespace MelroTor.WPF.Views.BrainModels;

/// <summary>
///     Interaction logic for BrainContainer.xaml
/// </summary>
public partial class BrainContainer : UserControl
{
    /// <summary>
    /// Empty container; it has no code-behind logic.
    /// </summary>
    public BrainContainer()
    {
        InitializeComponent();
    }
}
