/*
 * Three public Int32 fields, copied by value whenever the struct is assigned.
 */
using System;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	internal struct IntTriple
	{
		public Int32 First;
		public Int32 Second;
		public Int32 Third;
	}
}
