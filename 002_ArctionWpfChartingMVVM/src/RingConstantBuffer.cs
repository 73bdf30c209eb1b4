/*
 * Eight 4-byte fields, mixing float and Int32, packed with Pack = 1 into exactly 32 bytes in
 * declaration order; reordering them changes their offsets.
 */
using System;
using System.Runtime.InteropServices;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct RingConstantBuffer
	{
		internal float SweepValue;
		internal Int32 TotalValue;
		internal float Size;

		internal float RingInnerSizeRatio;
		internal float HighlightSizeRatio;
		internal float HighlightSizeRatioInv;

		internal Int32 ActiveIndex;
		internal Int32 ActiveIndexPrevious;
	}
}
