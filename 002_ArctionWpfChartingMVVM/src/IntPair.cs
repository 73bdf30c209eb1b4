/*
 * Two public int fields; default(IntPair) holds zero in both.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	internal struct IntPair
	{
		public int First;
		public int Second;
	}
}
