/*
 * Builds a notch filter as a cascade of identical second-order sections. Each section has zeros on
 * the unit circle at the centre frequency and poles at the same angle, pulled inward to radius mi.
 * The order/2 sections are combined by convolving their coefficient arrays.
 */
using System;

namespace FilterMCoder.Design
{
    internal static class NotchDesigner
    {
        /// <param name="fs">Sample rate in Hz.</param>
        /// <param name="fc">Centre frequency of the notch in Hz.</param>
        /// <param name="bwHz">-3 dB bandwidth of the notch in Hz.</param>
        /// <param name="order">Filter order (must be an even positive integer).</param>
        internal static (double[] b, double[] a) Design(double fs, double fc, double bwHz, int order)
        {
            if (order < 2 || order % 2 != 0)
                throw new ArgumentException("Notch filter order must be a positive even integer (minimum 2).", nameof(order));
            if (fc <= 0 || fc >= fs / 2.0)
                throw new ArgumentOutOfRangeException(nameof(fc), "Centre frequency must be in the open interval (0, fs/2).");

            double omegaC = 2.0 * Math.PI * fc / fs;
            double omegaBW = 2.0 * Math.PI * bwHz / fs;
            // Pole radius follows the bandwidth: fs = 48000 and bwHz = 480 give omegaBW ≈ 0.0628
            // and mi ≈ 0.969, and a narrower notch puts the poles closer to the zeros.
            double mi = 1.0 - omegaBW / 2.0;
            mi = Math.Clamp(mi, 0.0, 1.0);

            double cosW = Math.Cos(omegaC);

            // Zeros sit at e^{±jωc}: 1 - 2cos(ωc)z^-1 + z^-2.
            double[] hoB = { 1.0, -2.0 * cosW, 1.0 };
            double[] hoA = { 1.0, -2.0 * mi * cosW, mi * mi };

            double[] fB = hoB;
            double[] fA = hoA;
            int iterations = order / 2;

            // The loop starts at 1 because fB and fA already hold one section; order 4 needs one
            // convolution and yields 5 coefficients.
            for (int i = 1; i < iterations; i++)
            {
                fB = Convolve(fB, hoB);
                fA = Convolve(fA, hoA);
            }

            return (fB, fA);
        }

        internal static double[] Convolve(double[] p, double[] q)
        {
            // The product of polynomials with p and q coefficients has p+q-1 coefficients.
            var result = new double[p.Length + q.Length - 1];
            for (int i = 0; i < p.Length; i++)
                for (int j = 0; j < q.Length; j++)
                    result[i + j] += p[i] * q[j];
            return result;
        }
    }
}
