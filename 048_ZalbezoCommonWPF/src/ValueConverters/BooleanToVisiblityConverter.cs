/*
 * Maps a boolean to a Visibility, with the parameter choosing both the polarity and how a false
 * value hides the element.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Zalbezo.Common.WPF.ValueConverters
{
    public class BooleanToVisiblityConverter : BaseValueConverter<BooleanToVisiblityConverter>
    {

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no parameter the mapping is inverted: true hides the element and false shows
            // it. The state used is Hidden, not Collapsed, and a value that is not a bool fails
            // the cast.
            if (parameter == null)
            {
                if ((bool) value)
                    return Visibility.Hidden;
                else
                    return Visibility.Visible;
            }
            else if (parameter is string)
            {

                if ((bool) value)
                    return Visibility.Visible;
                else
                {
                    // Only the exact, case-sensitive string "Collapse" collapses; any other string
                    // hides.
                    if ((string) parameter == "Collapse")
                        return Visibility.Collapsed;
                    else
                        return Visibility.Hidden;
                }
            }
            else
            {
                // A parameter that is not a string gives the plain mapping, with Hidden for false.
                if ((bool) value)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
