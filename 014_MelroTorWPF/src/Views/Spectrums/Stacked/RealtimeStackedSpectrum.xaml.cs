using System.Windows.Controls;

namespace MelroTor.WPF.Views.Spectrums.Stacked;

/// <summary>
/// Interaction logic for RealtimeStackedSpectrum.xaml
/// </summary>
public partial class RealtimeStackedSpectrum
{
    /// <summary>
    /// Builds the live stacked spectrum view from its XAML.
    /// </summary>
    public RealtimeStackedSpectrum()
    {
        InitializeComponent();
    }
}
