/*
 * Converts a bound value back for a multi-binding by returning a one-element array that flags
 * whether the value is a Thickness.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace Zalbezo.Common.WPF.Controls.Graphic.ThresholdBarGraph
{
	public partial class LineMarginCalculator : IMultiValueConverter
	{
		public double UnitCoeff { get; set; }
		public double Right { get; set; }
		public double Top { get; set; }
		public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value is not a Thickness, so it yields { 0 }.
			if (value is Thickness)
			{
				return new object[] { 1 };
			}
			return new object[] { 0 };
		}
	}
}
