/*
 * Holds eight Int32 values and two IntPtr fields, Hdc and HdcSrc, whose size follows the process:
 * 4 bytes in 32-bit and 8 bytes in 64-bit.
 */
using System;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	internal struct BlitParameters
	{
		public Int32 Value1;
		public Int32 Value2;
		public IntPtr Hdc;
		public Int32 Bitmask;
		public Int32 XDest;
		public Int32 YDest;
		public Int32 CxDest;
		public IntPtr HdcSrc;
		public Int32 XSrc;
		public Int32 YSrc;
	}
}
