// Stand-in for the BusyIndicator library's BusyMask: a plain control that shows its content and, while busy,
// keeps the user from interacting with it.
using System.Windows;
using System.Windows.Controls;

namespace BusyIndicator
{
    public class BusyMask : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            nameof(IsBusy), typeof(bool), typeof(BusyMask), new PropertyMetadata(false, OnIsBusyChanged));

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mask = (BusyMask)d;
            mask.IsHitTestVisible = !(bool)e.NewValue;
            mask.Cursor = (bool)e.NewValue ? System.Windows.Input.Cursors.Wait : null;
        }
    }
}
