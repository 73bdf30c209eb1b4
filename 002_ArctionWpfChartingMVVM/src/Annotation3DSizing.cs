using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Annotation3D sizing type.
	/// </summary>
	[Description("Annotation3D sizing type.")]
	public enum Annotation3DSizing
	{
		/// <summary>
		/// Automatic size by text content.
		/// </summary>
		[Description("Automatic size by text content.")]
		Automatic,

		/// <summary>
		/// Manual size in screen coordinates.
		/// </summary>
		[Description("Manual size in screen coordinates.")]
		ScreenCoordinates,
	}
}
