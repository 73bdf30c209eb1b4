using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Polar point.
	/// </summary>
	public interface IPointPolar : IPointRound
	{
		/// <summary>
		/// Amplitude.
		/// </summary>
		[Description("Amplitude.")]
		double Amplitude { get; set; }

		/// <summary>
		/// Angle value (degrees).
		/// </summary>
		[Description("Angle value (degrees).")]
		double Angle { get; set; }
	}
}
