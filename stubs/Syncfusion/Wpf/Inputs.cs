// Stand-in for Syncfusion.Windows.Shared and Syncfusion.Windows.Controls.Input (editors, colour palette, range
// slider): plain controls with the values that the views bind.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Shared
{
    public class IntegerTextBox : TextBox
    {
        /// <summary>
        /// Setting Value fills Text, but typed text never updates Value, unlike Syncfusion's
        /// IntegerTextBox, which keeps the two in step.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(long?), typeof(IntegerTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextBox)d).Text = e.NewValue?.ToString()));

        public long? Value
        {
            get => (long?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    public class DoubleTextBox : TextBox { }

    public class ColorPickerPalette : Control
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color),
            typeof(System.Windows.Media.Color), typeof(ColorPickerPalette),
            new PropertyMetadata(System.Windows.Media.Colors.Black, (d, e) => ((ColorPickerPalette)d).ColorChanged?.Invoke(d, e)));

        public System.Windows.Media.Color Color
        {
            get => (System.Windows.Media.Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public event PropertyChangedCallback ColorChanged;
    }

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
