using System.Windows;
using System.Windows.Controls;

namespace SelbeLor.UserControls;

/// <summary>
/// Interaction logic for PlayStopControl.xaml
/// </summary>
public partial class PlayStopControl
{
    /// <summary>
    /// Play and stop view. Its logic lives in bindings.
    /// </summary>
    public PlayStopControl()
    {
        this.InitializeComponent();
    }
}
