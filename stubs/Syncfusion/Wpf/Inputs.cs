// Stand-in for Syncfusion.Windows.Shared and Syncfusion.Windows.Controls.Input (editors, colour palette, range
// slider): plain controls with the values that the views bind.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Shared
{
    public class IntegerTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(long?), typeof(IntegerTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextBox)d).Text = e.NewValue?.ToString()));

        public long? Value
        {
            get => (long?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    public class DoubleTextBox : TextBox { }

    public class ColorPickerPalette : Control { }

    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);
    }
}

namespace Syncfusion.Windows.Controls.Input
{
    public class SfRangeSlider : Control
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public double RangeStart { get; set; }
        public double RangeEnd { get; set; } = 100;
        public bool ShowRange { get; set; }
    }
}
