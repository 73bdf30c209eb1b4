/*
 * Pixel formats: None is 0 and so the default, ARGB 1, BGRA 2.
 */
namespace Arction.Wpf.ChartingMVVM
{
	public enum PixelFormat
	{
		None,

		ARGB, 

		BGRA,
	}
}
