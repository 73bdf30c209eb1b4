/*
 * Choice of color target for point coloring; Off, value 0, is the default.
 */
namespace Arction.Wpf.ChartingMVVM
{
	public enum PointColoringTarget
	{
		Off,
		Color1,
		Color2,
		Color3,
		BorderColor
	}
}
