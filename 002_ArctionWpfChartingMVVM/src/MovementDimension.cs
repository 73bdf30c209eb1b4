using System;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Flags specifying point movement dimension.
	/// </summary>
	[Flags]
	[Description("Flags specifying point movement dimension.")]
	public enum MovementDimension
	{
		/// <summary>
		/// Move on X dimension.
		/// </summary>
		[Description("Move on X dimension.")]
		X = 1,

		/// <summary>
		/// Move on Y dimension.
		/// </summary>
		[Description("Move on Y dimension.")]
		Y = 2,

		/// <summary>
		/// Move on Z dimension.
		/// </summary>
		[Description("Move on Z dimension.")]
		Z = 4
	}
}
