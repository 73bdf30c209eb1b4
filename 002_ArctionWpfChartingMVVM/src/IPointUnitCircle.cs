using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Radial point.
	/// </summary>
	public interface IPointUnitCircle : IPointRound
	{
		/// <summary>
		/// X direction coordinate.
		/// </summary>
		[Description("X direction coordinate.")]
		double X { get; set; }

		/// <summary>
		/// Y direction coordinate.
		/// </summary>
		[Description("Y direction coordinate.")]
		double Y { get; set; }
	}
}
