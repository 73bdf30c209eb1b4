using System.Windows.Controls;

namespace MelroTor.WPF.Views.HeartRates;

/// <summary>
/// Interaction logic for HeartRateContainer.xaml
/// </summary>
public partial class HeartRateContainer : UserControl
{
    /// <summary>
    /// Builds the heart rate container; all content comes from its XAML.
    /// </summary>
    public HeartRateContainer()
    {
        InitializeComponent();
    }
}
