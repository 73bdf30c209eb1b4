using System.Windows;
using System.Windows.Controls;

namespace MelroTor.WPF.Controls;

/// <summary>
/// Interaction logic for ExportWindow.xaml
/// </summary>
public partial class ExportWindow : Window
{
    /// <summary>
    /// Shows the export choices of ExportWindowViewModel, set as DataContext by the caller.
    /// </summary>
    public ExportWindow()
    {
        InitializeComponent();
    }
}
