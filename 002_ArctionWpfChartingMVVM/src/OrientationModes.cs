/*
 * Two orientation modes: XYZ_Mixed is 0, the default, and ZXY_Extrinsic is 1.
 */
namespace Arction.Wpf.ChartingMVVM
{
	public enum OrientationModes
	{
		XYZ_Mixed,
		ZXY_Extrinsic
	}
}
