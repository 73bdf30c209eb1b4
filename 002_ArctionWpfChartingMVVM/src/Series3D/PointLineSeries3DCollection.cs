using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM.Series3D
{
	/// <summary>
	/// Container for point line series.
	/// </summary>
	public class PointLineSeries3DCollection : Arction.Wpf.ChartingMVVM.ChildObjectCollection<PointLineSeries3D>
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public PointLineSeries3DCollection()
			: base()
		{

		}


	}
}
