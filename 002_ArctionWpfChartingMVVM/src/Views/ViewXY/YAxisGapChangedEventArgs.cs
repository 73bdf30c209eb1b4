using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.AxisXY;


namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Y axis gap changed event arg class.
	/// </summary>
	public class YAxisGapChangedEventArgs : ChartEventArgs
	{

		/// <summary>
		/// Averaged Y axis height.
		/// </summary>
		public double AveragedHeight;
	}
}
