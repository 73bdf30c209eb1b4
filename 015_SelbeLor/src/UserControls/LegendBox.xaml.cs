using System.Windows;
using System.Windows.Controls;
using SelbeLor.Models;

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
