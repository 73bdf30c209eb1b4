/*
 * Code-behind for the heart-rate file view; it forwards a cancel request from the busy indicator
 * to the view model, which stops the running calculation.
 */
using System.ComponentModel;
using System.Windows.Controls;
using MelroTor.WPF.ViewModels.HeartRate;

namespace MelroTor.WPF.Views.HeartRates;

/// <summary>
/// Interaction logic for HeartRateFile.xaml
/// </summary>
public partial class HeartRateFile : UserControl
{
    public HeartRateFile()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Requires DataContext to be a HeartRateFileViewModel; any other context gives null here.
    /// </summary>
    private void BusyControl_OnCancellationRequestedEvent(object sender, CancelEventArgs e)
    {
        (DataContext as HeartRateFileViewModel).CancelCalculation();
    }
}
