using System.Windows.Controls;

namespace MelroTor.WPF.Views.HeadMaps;

/// <summary>
/// Interaction logic for HeadMapContainer.xaml
/// </summary>
public partial class HeadMapContainer : UserControl
{
    /// <summary>
    /// Builds the head map container; all content comes from its XAML.
    /// </summary>
    public HeadMapContainer()
    {
        InitializeComponent();
    }
}
