namespace Nordenix.Common.WPF.Docking;

/// <summary>
/// Interaction logic for CustomScrollViewer.xaml
/// </summary>
public partial class CustomScrollViewer
{
    /// <summary>
    /// Code-behind only loads the XAML; all behaviour is defined in markup.
    /// </summary>
    public CustomScrollViewer()
    {
        InitializeComponent();
    }
}
