using System;
using System.Windows;
using Zalbezo.Common.WPF.ValueCalculators;

namespace Zalbezo.Common.WPF.Controls.Graphic.ThresholdBarGraph
{
	public partial class LineMarginCalculator
	{
		/// <summary>
		/// Margin that puts the line at a value within its interval: the left margin is the length that
		/// LengthCalculatorFromAValueWithinInterval gives for the same values and UnitCoeff; Top and Right are kept.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var left = (double)new LengthCalculatorFromAValueWithinInterval { UnitCoeff = UnitCoeff }.Convert(values, targetType, parameter, culture);
			return new Thickness(left, Top, Right, 0);
		}
	}
}
