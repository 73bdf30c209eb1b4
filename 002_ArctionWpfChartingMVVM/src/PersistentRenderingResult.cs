/*
 * Result codes: Ok is 0, and the three Invalid codes take 1 to 3.
 */
namespace Arction.Wpf.ChartingMVVM
{
	public enum PersistentRenderingResult
	{
		Ok = 0,
		InvalidXAxisScrollingModeInSeries,
		InvalidOwnerView,
		InvalidXAxis
	}
}
