/*
 * Applies y = a * x + B to a bound number and inverts it on the way back. The slope comes from the
 * parameter when that converts, and from A otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Zalbezo.Common.WPF.ValueConverters
{
    public class FirstDegreeFunctionConverter : IValueConverter
    {
        public double A { get; set; }
        public double B { get; set; }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double a = GetDoubleValue(parameter, A);
            double x = GetDoubleValue(value, 0);
            return a * x + B;
        }

        /// <summary>
        /// Every conversion failure is swallowed and the default is used, so a bad value reads as 0
        /// and a bad parameter as A.
        /// </summary>
        private double GetDoubleValue(object parameter, double defaultValue)
        {
            double a;
            if (parameter != null)
            {
                try
                {
                    a = System.Convert.ToDouble(parameter);
                }
                catch
                {
                    a = defaultValue;
                }
            }
            else
                a = defaultValue;
            return a;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double a = GetDoubleValue(parameter, A);
            // With parameter 2 and B 1, Convert turns 3 into 7, and 7 comes back as (7 - 1) / 2 =
            // 3. A slope of 0 divides by zero.
            return (GetDoubleValue(value, 0) - B)/a;
        }
    }
}
