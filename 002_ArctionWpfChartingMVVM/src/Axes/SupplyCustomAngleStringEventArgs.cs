/*
 * Angle and LabelAngle start as NaN and AngleAsString as empty, until the raiser or a handler
 * fills them.
 */
namespace Arction.Wpf.ChartingMVVM.Axes
{
	public class SupplyCustomAngleStringEventArgs : ChartEventArgs
	{
		public double Angle;
		public string AngleAsString;
		public double LabelAngle;

		public SupplyCustomAngleStringEventArgs()
		{
			Angle = double.NaN;
			AngleAsString = "";
			LabelAngle = double.NaN;
		}
	}
}
