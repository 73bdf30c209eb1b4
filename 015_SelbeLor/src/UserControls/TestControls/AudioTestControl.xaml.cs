using System.Windows;
using System.Windows.Controls;

namespace SelbeLor.UserControls.TestControls;

/// <summary>
/// Interaction logic for AudioTestControl.xaml
/// </summary>
public partial class AudioTestControl
{
    /// <summary>
    /// View for the audio stimulus test. It has no code-behind logic.
    /// </summary>
    public AudioTestControl()
    {
        this.InitializeComponent();
    }
}
