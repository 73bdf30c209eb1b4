namespace Arction.Wpf.ChartingMVVM.Series3D
{
	/// <summary>
	/// Series collection that is displayed on SurfaceChart.
	/// </summary>
	public class SurfaceGridSeries3DCollection : ChildObjectCollection<SurfaceGridSeries3D>
	{
		/// <summary>
		/// Construct new Series Collection.
		/// </summary>
		public SurfaceGridSeries3DCollection() : base()
		{
		}
	}
}
