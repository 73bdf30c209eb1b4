namespace Arction.Wpf.ChartingMVVM.Series3D
{
	/// <summary>
	/// Series collection that is displayed on SurfaceChart.
	/// </summary>
	public class SurfaceMeshSeries3DCollection : ChildObjectCollection<SurfaceMeshSeries3D>
	{
		/// <summary>
		/// Construct new Series Collection.
		/// </summary>
		public SurfaceMeshSeries3DCollection()
			: base()
		{
		}
	}
}
