using System.Windows.Controls;

namespace MelroTor.WPF.Views.Spectrums;

/// <summary>
/// Interaction logic for SpectrumContainer.xaml
/// </summary>
public partial class SpectrumContainer : UserControl
{
    /// <summary>
    /// Builds the spectrum container; all content comes from its XAML.
    /// </summary>
    public SpectrumContainer()
    {
        InitializeComponent();
    }
}
