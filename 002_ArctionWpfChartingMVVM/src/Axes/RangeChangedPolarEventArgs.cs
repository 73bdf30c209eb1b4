/*
 * Range-change arguments for a polar axis; Axis starts null.
 */
namespace Arction.Wpf.ChartingMVVM.Axes
{
    public class RangeChangedPolarEventArgs : RangeChangedBaseEventArgs
    {
	    public AxisPolarBase Axis;

		public RangeChangedPolarEventArgs()
	    {
			Axis = null;
	    }
    }
}
