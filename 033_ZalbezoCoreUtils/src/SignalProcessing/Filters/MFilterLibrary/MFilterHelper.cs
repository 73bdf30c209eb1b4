/*
 * Computes second-order notch coefficients for centre fc at rate fs. The numerator zeros sit at
 * the normalized frequency through its cosine, and the denominator reuses that term scaled by b0.
 */
using System;

namespace Zalbezo.CoreUtils.SignalProcessing.Filters.MFilterLibrary
{
	public static class MFilterHelper
	{
		public static void DesignNotch(double fs, double fc, out double[] b , out double[] a)
		{
			a = new double[3];
			b = new double[3];
			double b0;

			double Wn = fc / (fs / 2);
			b0 = 1 / (1.0000000000000002 * System.Math.Tan((Wn / 35) * System.Math.PI / 2) + 1);
			Wn = System.Math.Cos(Wn * System.Math.PI);

			b[0] = b0;
			b[1] = b0 * (-2 * Wn);
			b[2] = b0;

			a[0] = 1;
			a[1] = -2 * b0 * Wn;
			a[2] = 2 * b0 - 1;
		}
	}
}
