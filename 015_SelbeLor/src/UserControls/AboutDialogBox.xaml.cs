using System.Windows;
using SelbeLor.Controllers;

namespace SelbeLor.UserControls;

/// <summary>
/// Interaction logic for AboutDialogBox.xaml
/// </summary>
public partial class AboutDialogBox : Window
{

    /// <summary>
    /// Modal About window. It has no code-behind logic.
    /// </summary>
    public AboutDialogBox()
    {
        this.InitializeComponent();
    }
}
