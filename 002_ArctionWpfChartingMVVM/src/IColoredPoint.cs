using System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Interface for point with color
	/// </summary>
	public interface IColoredPoint
	{
		/// <summary>
		/// Both get and set are part of the contract, so every implementer must allow the color to
		/// be written as well as read.
		/// </summary>
		Color PointColor { get; set; }
	}
}
