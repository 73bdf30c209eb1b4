namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Touch zoom direction options.
	/// </summary>
	[System.ComponentModel.Description("Touch zoom direction options.")]
	public enum MultiTouchZoomDirection
	{
		/// <summary>
		/// Rails is value 0, so it is the default direction.
		/// </summary>
		Rails,
		XAxis,
		YAxis,
		Free
	}
}
