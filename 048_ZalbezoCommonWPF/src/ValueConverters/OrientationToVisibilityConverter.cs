/*
 * Shows or collapses an element according to whether a bound Orientation matches the name given as
 * the binding parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zalbezo.Common.WPF.ValueConverters
{
    public class OrientationToVisibilityConverter : IValueConverter
    {

        enum Parameters
        {
            Horizontal,
            Vertical
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both the cast and Enum.Parse throw unless the value is an Orientation and the
            // parameter is exactly "Horizontal" or "Vertical".
            bool booleanValue = (Orientation)value == Orientation.Horizontal;
            Parameters parameterValue =
                (Parameters)Enum.Parse(typeof(Parameters), (string)parameter);

            if (parameterValue == Parameters.Horizontal)
            {
                return booleanValue ?
                    Visibility.Visible : Visibility.Collapsed;

            }
            else
            {
                // Vertical shows the element for any orientation that is not Horizontal.
                return !booleanValue ?
                    Visibility.Visible : Visibility.Collapsed;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
