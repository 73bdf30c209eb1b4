using System.ComponentModel;
using System.Windows.Media.Media3D;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Smith chart point.
	/// </summary>
	public interface IPointSmith : IPointRound
	{
		/// <summary>
		/// RealValue component.
		/// </summary>
		[Description("RealValue component.")]
		double RealValue { get; set; }

		/// <summary>
		/// Imaginary component.
		/// </summary>
		[Description("Imaginary component.")]
		double ImgValue { get; set; }
	}
}
