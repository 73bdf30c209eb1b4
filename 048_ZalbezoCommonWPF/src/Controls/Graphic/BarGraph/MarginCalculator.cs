using System;
using System.Windows;

namespace Zalbezo.Common.WPF.Controls.Graphic.BarGraph
{
    public partial class MarginCalculator
    {
        /// <summary>
        /// Margin of the bar from Value, Min, Max and the container's width (in that order): the bar fills the share of
        /// the width that Value takes between Min and Max, from the left; the rest is the right margin.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 4 || values[3] is not double width)
                return new Thickness(0);
            double value = System.Convert.ToDouble(values[0]);
            double min = System.Convert.ToDouble(values[1]);
            double max = System.Convert.ToDouble(values[2]);
            double share = max > min ? Math.Clamp((value - min) / (max - min), 0, 1) : 0;
            return new Thickness(0, 0, width * (1 - share), 0);
        }
    }
}
