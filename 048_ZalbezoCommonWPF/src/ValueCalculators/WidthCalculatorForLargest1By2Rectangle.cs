/*
 * Returns the width of the largest rectangle twice as tall as it is wide that fits in the bound
 * width and height after fixed margins.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Zalbezo.Common.WPF.ValueCalculators
{
    public class WidthCalculatorForLargest1By2Rectangle : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            double width = 0;
            double height = 0;

            if (value[0] != null)
                width = System.Convert.ToDouble(value[0]);

            if (value[1] != null)
                height = System.Convert.ToDouble(value[1]);

            // Takes 15 off the width and 30 off the height, halves the height, keeps the smaller
            // and clamps at 0, so width 215 and height 430 give min(200, 200) = 200.
            return Math.Max(0, Math.Min(width - 15, (height - 30) / 2.0));
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
