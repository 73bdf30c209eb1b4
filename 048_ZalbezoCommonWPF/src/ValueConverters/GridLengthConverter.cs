/*
 * Converts a bound double to a pixel GridLength and back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Zalbezo.Common.WPF.ValueConverters
{
    public class GridLengthConverter : IValueConverter
    {


        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unbox throws unless the value is a boxed double.
            double input = (double)value;
            return new GridLength(input);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the number is returned, so a Star or Auto length loses its unit.
            return ((GridLength)value).Value;
        }
        #endregion
    }
}
