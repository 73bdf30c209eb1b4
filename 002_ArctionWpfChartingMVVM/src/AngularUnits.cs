using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Angular units.
	/// </summary>
	[Description("Angular units.")]
	public enum AngularUnits
	{
		/// <summary>
		/// In degrees, circle is divided int 360 units
		/// </summary>
		[Description("In degrees, circle is divided int 360 units")]
		Degrees = 0,

		/// <summary>
		/// In radian, circle is divided into 2xPI units
		/// </summary>
		[Description("In radian, circle is divided into 2xPI units")]
		Radians = 1,

		/// <summary>
		/// In gradian, circle is divided into 400 units
		/// </summary>
		[Description("In gradian, circle is divided into 400 units")]
		Gradians = 2,
	}
}
