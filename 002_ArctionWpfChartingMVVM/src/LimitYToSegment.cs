/*
 * Three Y limiting modes; None is 0, so it is the default.
 */
namespace Arction.Wpf.ChartingMVVM
{
	public enum LimitYToSegment
	{
		None,
		Clip,
		ClampToSegment
	}
}
