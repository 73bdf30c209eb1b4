// Stand-in for Syncfusion.Windows.Controls.Notification (SfBusyIndicator): a plain content control with a header
// that, while busy, keeps the user from interacting with its content.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Controls.Notification
{
    public class SfBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator),
            new PropertyMetadata(true, (d, e) => ((UIElement)d).IsHitTestVisible = !(bool)e.NewValue));

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public object Header { get; set; }
    }
}
