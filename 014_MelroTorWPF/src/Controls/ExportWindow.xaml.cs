using System.Windows;
using System.Windows.Controls;

namespace MelroTor.WPF.Controls;

/// <summary>
/// Interaction logic for ExportWindow.xaml
/// </summary>
public partial class ExportWindow : Window
{
    /// <summary>
    /// Shows an empty grid; the window has no content of its own.
    /// </summary>
    public ExportWindow()
    {
        InitializeComponent();
    }
}
