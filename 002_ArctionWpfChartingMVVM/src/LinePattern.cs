using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Line patterns.
	/// </summary>
	[Description("Line patterns.")]
	public enum LinePattern
	{
		/// <summary>
		/// Solid line.
		/// </summary>
		[Description("Solid line.")]
		Solid = /* 0xFFFFFFFF = */ unchecked((int)-1),

		/// <summary>
		/// Dot line.
		/// </summary>
		[Description("Dot line.")]
		Dot = /* 0x0F0F0F0F = */ 252645135,

		/// <summary>
		/// Dash line.
		/// </summary>
		[Description("Dash line.")]
		Dash = /* 0x0000FFFF = */ 65535,

		/// <summary>
		/// Dash-dot line.
		/// </summary>
		[Description("Dash-dot line.")]
		DashDot = /* 0x03FFC030 = */ 67092528,

		/// <summary>
		/// Small dot line.
		/// </summary>
		[Description("Small dot line.")]
		SmallDot = /* 0x55555555 = */ 1431655765
	}
}
