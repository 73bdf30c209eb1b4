using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace MelroTor.WPF.Views.HeartRates;

/// <summary>
/// Interaction logic for HeartRate.xaml
/// </summary>
public partial class HeartRate
{
    /// <summary>
    /// Builds the heart rate view; all content comes from its XAML.
    /// </summary>
    public HeartRate()
    {
        InitializeComponent();
    }
}
