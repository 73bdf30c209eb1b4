/*
 * Two Int16 fields, four bytes in all, embedded in NativeRecord as its Pair field.
 */
using System;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	internal struct ShortPair
	{
		public Int16 First;
		public Int16 Second;
	}
}
