/*
 * Carries a Smith axis and its new reference value; only library code can construct it, and
 * CancelRendering starts false.
 */
namespace Arction.Wpf.ChartingMVVM.Axes
{
	public class RangeChangedSmithEventArgs : ChartEventArgs
	{
		public bool CancelRendering;
		public AxisSmithBase Axis;
		public double NewReferenceValue;

		internal RangeChangedSmithEventArgs(AxisSmithBase owner, double refValue)
		{
			this.Axis = owner;
			this.NewReferenceValue = refValue;
		}
	}
}
