using System;
using System.Windows;

namespace Zalbezo.Common.WPF.Controls.Graphic.ThresholdBarGraph
{
	public partial class LineMarginCalculator
	{
		/// <summary>
		/// Margin that puts the line at a value within its interval, from base length, current, maximum and minimum (in
		/// that order, as LengthCalculatorFromAValueWithinInterval takes them): the left margin is UnitCoeff times the
		/// value's share of the base length; Top and Right are kept.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double baseLength = values.Length > 0 && values[0] is double b ? b : 1.0;
			double curValue = values.Length > 1 && values[1] is double c ? c : 0.5;
			double maxValue = values.Length > 2 && values[2] is double max ? max : 1.0;
			double minValue = values.Length > 3 && values[3] is double min ? min : 0.0;
			double left = UnitCoeff * baseLength * ((curValue - minValue) / (maxValue - minValue));
			return new Thickness(left, Top, Right, 0);
		}
	}
}
