/*
 * Code-behind for the options view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MelroTor.WPF.Views.Options;

public partial class Options
{
    public Options()
    {
        InitializeComponent();
    }
}
