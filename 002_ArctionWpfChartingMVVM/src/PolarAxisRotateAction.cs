using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Wheel action on polar circumference.
	/// </summary>
	[Description("Wheel action on polar circumference.")]
	public enum PolarAxisRotateAction
	{
		/// <summary>
		/// None is value 0, so by default the wheel takes no action.
		/// </summary>
		None,
		Rotate,
		RotateAll
	}
}
