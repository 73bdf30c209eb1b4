using System.Windows.Controls;

namespace MelroTor.WPF.Views.HeadMaps;

/// <summary>
/// Interaction logic for RealtimeHeadMap.xaml
/// </summary>
public partial class RealtimeHeadMap
{
    /// <summary>
    /// Builds the live head map view; all content comes from its XAML.
    /// </summary>
    public RealtimeHeadMap()
    {
        InitializeComponent();
    }
}
