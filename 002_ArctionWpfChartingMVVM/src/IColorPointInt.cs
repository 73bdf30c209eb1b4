/*
 * Extends a colored point with a read-only integer ColorInt beside PointColor.
 */
namespace Arction.Wpf.ChartingMVVM
{
	internal interface IColorPointInt : IColoredPoint
	{
		int ColorInt { get; }
	}
}
