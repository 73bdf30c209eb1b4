using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Latitude postfix N and S (North, South)
	/// </summary>
	public enum LatitudePostfix
	{
		/// <summary>
		/// North.
		/// </summary>
		[Description("North.")]
		N,
		/// <summary>
		/// South.
		/// </summary>
		[Description("South.")]
		S
	}
}
