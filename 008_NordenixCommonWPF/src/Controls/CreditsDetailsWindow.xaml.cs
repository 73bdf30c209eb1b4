/*
 * Code-behind for a window that only loads its XAML content.
 */
using System.Windows;

namespace Nordenix.Common.WPF.Controls;

public partial class CreditsDetailsWindow
{
    public CreditsDetailsWindow()
    {
        InitializeComponent();
    }
}
