/*
 * Bit flags for cursor data; Default sums all four, 1+2+4+8 = 15.
 */
using System;

namespace Arction.Wpf.ChartingMVVM
{
	[Flags]
	public enum IntensitySeriesCursorData
	{
		None = 0,
		X = 1,
		Y = 2,
		Value = 4,
		Color = 8,
		Default = X + Y + Value + Color
	}
}
