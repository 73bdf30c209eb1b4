/*
 * Code-behind for the EEG plot container; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MelroTor.WPF.Views.EEGPlots;

public partial class EEGPlotContainer
{
    public EEGPlotContainer()
    {
        InitializeComponent();
    }
}
