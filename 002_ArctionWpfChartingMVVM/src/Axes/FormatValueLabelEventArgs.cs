/*
 * Passes an axis and value to format; Axis starts null, Value NaN.
 */
namespace Arction.Wpf.ChartingMVVM.Axes
{
	public class FormatValueLabelEventArgs : ChartEventArgs
	{
		public AxisBase Axis;
		public double Value;
		public FormatValueLabelEventArgs()
		{
			Axis = null;
			Value = double.NaN;
		}
	}
}
