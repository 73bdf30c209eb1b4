using System.Windows;
using System.Windows.Controls;
using MelroTor.WPF.ViewModels.Spectrums;

namespace MelroTor.WPF.Views.Spectrums;

/// <summary>
/// Interaction logic for RealTimeSpectrum.xaml
/// </summary>
public partial class RealtimeSpectrum
{
    /// <summary>
    /// Builds the live spectrum view; InitializeComponent loads the XAML markup and its named
    /// elements.
    /// </summary>
    public RealtimeSpectrum()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Toggles selection of every channel at once through the live or file spectrum view model
    /// (App.xaml shows both through this view).
    /// </summary>
    private void SelectDeselect(object sender, RoutedEventArgs e)
    {
        if (DataContext is SpectrumFileViewModel file) file.SelectDeselectAllChannels();
        else (DataContext as SpectrumLiveViewModel).SelectDeselectAllChannels();
    }
}
