using System.Windows;
using System.Windows.Controls;
using SelbeLor.Models;
using SelbeLor.Models.Scenarios.Definitions;

namespace SelbeLor.UserControls;

/// <summary>
/// Interaction logic for LegendBox.xaml
/// </summary>
public partial class LegendBox : UserControl
{
    /// <summary>
    /// Legend view. Its content comes from XAML bindings.
    /// </summary>
    public LegendBox()
    {
        this.InitializeComponent();
    }
}
