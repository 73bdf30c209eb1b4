/*
 * User control with a bindable Message string, registered as a dependency property so XAML can
 * bind to it. When nothing is set, it reads "None Provided".
 */
using System.Windows;
using System.Windows.Controls;

namespace MelroTor.WPF.Controls;

/// <summary>
/// Interaction logic for PageContentMessage.xaml
/// </summary>
public partial class PageContentMessage : UserControl
{
    public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(PageContentMessage), new PropertyMetadata("None Provided"));

    public string Message
    {
        get => (string)GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }

    public PageContentMessage()
    {
        InitializeComponent();
    }
}
