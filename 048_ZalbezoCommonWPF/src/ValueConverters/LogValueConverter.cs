/*
 * Maps a normalised position onto an interval along an exponential curve and back. The interval
 * arrives as a Tuple<double, double> parameter holding the minimum and maximum. Both directions
 * build the same constants, so a change to one must be made in both.
 */
using System;
using System.Globalization;

namespace Zalbezo.Common.WPF.ValueConverters
{
    public class LogValueConverter : BaseValueConverter<LogValueConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter of another type fails this cast; a null parameter yields 0.
            var interval = (Tuple<double, double>)parameter;

            if (interval == null)
                return 0.0;

            if (value == null)
                return interval.Item1;

            var x1 = interval.Item1;
            // This is min + (max - min) / 5, not a midpoint: for (0, 100) it is 20.
            var x2 = interval.Item1 + (interval.Item2 - interval.Item1) / 5.0;
            var x3 = interval.Item2;

            // C and the denominator reach 0 only for an empty interval, and then the value passes
            // through unchanged.
            var C = x2 - x1;
            if (Math.Abs(C) < 1e-6)
                return ((double)value);

            var denominator = (x1 - 2.0 * x2 + x3);

            if (Math.Abs(denominator) < 1e-6)
                return ((double)value);

            // D + A * e^(B * v) gives min at 0, x2 at 0.5 and max at 1. B is 2 ln 4 for every
            // interval. For (0, 100), D = -6.67 and A = 6.67, so 0.5 maps to 20.
            var D = (x1 * x3 - x2 * x2) / denominator;
            var A = (x2 - x1) * (x2 - x1) / denominator;
            var B = 2.0 * Math.Log((x3 - x2) / C);

            return D + A * Math.Exp(B * ((double)value));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var interval = (Tuple<double, double>)parameter;

            if (interval == null)
                return 0.0;

            if (value == null)
                return interval.Item1;

            var x1 = interval.Item1;
            var x2 = interval.Item1 + (interval.Item2 - interval.Item1) / 5.0;
            var x3 = interval.Item2;

            var C = x2 - x1;
            if (Math.Abs(C) < 1e-6)
                return ((double)value);

            var denominator = (x1 - 2.0 * x2 + x3);

            if (Math.Abs(denominator) < 1e-6)
                return ((double)value);

            var D = (x1 * x3 - x2 * x2) / denominator;
            var A = (x2 - x1) * (x2 - x1) / denominator;
            var B = 2.0 * Math.Log((x3 - x2) / C);

            // Solves the Convert formula for v, so 20 with (0, 100) gives ln 4 / (2 ln 4) = 0.5.
            return Math.Log(((double)value - D) / A) / B;
        }
    }
}
