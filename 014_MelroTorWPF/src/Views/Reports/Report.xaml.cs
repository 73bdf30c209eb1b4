using System.Windows.Controls;

namespace MelroTor.WPF.Views.Reports;

/// <summary>
/// Interaction logic for Report.xaml
/// </summary>
public partial class Report
{
    /// <summary>
    /// Builds the report view; all content comes from its XAML.
    /// </summary>
    public Report()
    {
        InitializeComponent();
    }
}
