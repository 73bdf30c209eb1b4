using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// MeshModel rendering order.
	/// </summary>
	[Description("MeshModel rendering order.")]
	public enum MeshModelRenderingOrder
	{
		/// <summary>
		/// BeforeSeries is value 0 and so is the default when nothing is set.
		/// </summary>
		BeforeSeries,
		AfterSeries
	}
}
