/*
 * One-way converter that clamps a double to 0..1 for use as a gradient offset; with the parameter
 * string "True" the clamped value is divided by four, e.g. 0.8 becomes 0.2 and 1.5 becomes 0.25.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Zalbezo.Common.WPF.Controls.VideoPlayer
{
    public class ValueToGradientOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double, or the cast throws.
            var convertedValue = (double)value;

            if (convertedValue < 0) convertedValue = 0;
            if (convertedValue > 1) convertedValue = 1;

            if ((string)parameter == "True") convertedValue = convertedValue / 4;

            return convertedValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
