using System.Windows.Controls;

namespace MelroTor.WPF.Views.Spectrums.Stacked;

/// <summary>
/// Interaction logic for StackedSpectrumContainer.xaml
/// </summary>
public partial class StackedSpectrumContainer : UserControl
{
    /// <summary>
    /// Builds the stacked spectrum container; all content comes from its XAML.
    /// </summary>
    public StackedSpectrumContainer()
    {
        InitializeComponent();
    }
}
