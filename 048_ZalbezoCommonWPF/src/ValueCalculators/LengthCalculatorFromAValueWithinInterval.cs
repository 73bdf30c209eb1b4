/*
 * Scales a base length by how far a value lies between a minimum and a maximum, for a
 * multi-binding of four values; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Zalbezo.Common.WPF.ValueCalculators
{
    public class LengthCalculatorFromAValueWithinInterval : IMultiValueConverter
    {
        public double UnitCoeff { get; set; }

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            double baseLength = 1.0;
            double curValue = 0.5;
            double maxValue = 1.0;
            double minValue = 0.0;

            // Items must be boxed doubles. A boxed int or any other type keeps the default set
            // above.
            if (value[0] != null && value[0] is double) baseLength = (double)value[0];
            if (value[1] != null && value[1] is double) curValue = (double)value[1];
            if (value[2] != null && value[2] is double) maxValue = (double)value[2];
            if (value[3] != null && value[3] is double) minValue = (double)value[3];

            // UnitCoeff starts at 0 unless set. With UnitCoeff 1, base 200, value 30, min 0 and
            // max 100 the result is 200 * 0.3 = 60.
            return (this.UnitCoeff * baseLength * ((curValue - minValue) / (maxValue - minValue)));
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
