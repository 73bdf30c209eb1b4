using System.Windows.Controls;

namespace MelroTor.WPF.Views.HeadMaps;

/// <summary>
/// Interaction logic for FileHeadMap.xaml
/// </summary>
public partial class FileHeadMap : UserControl
{
    /// <summary>
    /// Builds the file-based head map view from its XAML.
    /// </summary>
    public FileHeadMap()
    {
        InitializeComponent();
    }
}
