/*
 * Nine fields, including the ShortPair from this namespace; Handle is an IntPtr, so the struct's
 * size and later offsets vary with process bitness.
 */
using System;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	internal struct NativeRecord
	{
		public UInt32 Value1;
		public UInt32 Value2;
		public UInt32 Value3;
		public IntPtr Handle;
		public ShortPair Pair;
		public UInt32 Value4;
		public UInt32 Value5;
		public UInt64 LongValue;
		public UInt32 Value6;
	}
}
