/*
 * Shows the given bitmap plot view model in a window by making it the window's data context.
 */
using System.Windows;
using SelbeLor.ViewModels;

namespace SelbeLor.UserControls;

/// <summary>
/// Interaction logic for EEGBitmapPlot.xaml
/// </summary>
public partial class EEGBitmapPlot : Window
{
    public EEGBitmapPlot(EEGBitmapPlotViewModel eegPlotViewModel)
    {
        this.InitializeComponent();
        DataContext = eegPlotViewModel;
    }
}
