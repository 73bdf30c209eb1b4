/*
 * Lays out twelve 4-byte fields back to back for byte-exact interop.
 */
using System;
using System.Runtime.InteropServices;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Sequential layout with Pack = 1 adds no padding, so the struct is exactly 48 bytes; adding,
	/// removing or reordering fields shifts the offset of every later field.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct LineConstantBuffer
	{
		internal Int32 ClipServerCoordinates;
		internal Int32 IsPolar;
		internal float LineLocalThicknessXInv;
		internal float LineLocalThicknessYInv;
		internal float Width;
		internal float Height;
		internal float JointWidth;
		internal float JointHeight;
		internal float LineLocalThicknessX;
		internal float LineLocalThicknessY;

		internal Int32 DataPointCount;
		internal Int32 SegmentVertexCount;
	}
}
