/*
 * Proposed new minimum and maximum start as NaN and CancelRendering as false; the derived class
 * adds Axis, starting null.
 */
namespace Arction.Wpf.ChartingMVVM.Axes
{
	public abstract class RangeChangedBaseEventArgs : ChartEventArgs
	{
		public bool CancelRendering;
		public double NewMax;
		public double NewMin;

		public RangeChangedBaseEventArgs()
		{
			CancelRendering = false;
			NewMax = double.NaN;
			NewMin = double.NaN;
		}
	}

	public class RangeChangedEventArgs : RangeChangedBaseEventArgs
	{
		public AxisBase Axis;

		public RangeChangedEventArgs()
		{
			Axis = null;
		}
	}
}
