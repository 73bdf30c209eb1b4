/*
 * Designs digital Butterworth low-pass and high-pass filters. The analog prototype poles lie on
 * the unit circle. They are moved to the cutoff, by scaling for low-pass or by reciprocal mapping
 * for high-pass, and then carried to the z-plane with a bilinear transform. BuildDigitalFilter
 * pads any missing zeros, expands the roots into polynomials in powers of z^-1, and scales the
 * numerator so the gain is one at DC or at Nyquist. Both returned arrays have order+1 entries, and
 * a[0] is 1.
 */
using System;
using System.Numerics;

namespace FilterMCoder.Design
{
    internal static class ButterworthDesigner
    {
        /// <param name="order">Filter order (must be ≥ 1).</param>
        /// <param name="wn">Normalised cutoff frequency in <c>(0, 1)</c>, where <c>1</c> = Nyquist.</param>
        internal static (double[] b, double[] a) LowPass(int order, double wn)
        {
            ValidateInputs(order, wn);

            // The cutoff is prewarped to match ApplyBlt's (2+s)/(2-s) mapping, so the digital
            // cutoff lands exactly at wn; for example, wn = 0.5 gives omega = 2·tan(π/4) = 2.
            double omega = 2.0 * Math.Tan(Math.PI * wn / 2.0);
            var analogPoles = Scale(GetNormalizedPoles(order), omega);

            // LP analog: zeros at s = -∞ (represented as -1 after BLT)
            return BuildDigitalFilter(
                analogZeros: Array.Empty<Complex>(),
                analogPoles: analogPoles,
                evaluateGainAt: Complex.One,          // DC
                excessZeroAt: new Complex(-1, 0));    // -∞ → -1 after BLT
        }

        /// <param name="order">Filter order (must be ≥ 1).</param>
        /// <param name="wn">Normalised cutoff frequency in <c>(0, 1)</c>, where <c>1</c> = Nyquist.</param>
        internal static (double[] b, double[] a) HighPass(int order, double wn)
        {
            ValidateInputs(order, wn);

            double omega = 2.0 * Math.Tan(Math.PI * wn / 2.0);
            // The substitution s → omega/s turns the low-pass prototype into a high-pass one, and
            // the poles stay in the left half-plane.
            var analogPoles = Invert(GetNormalizedPoles(order), omega);

            return BuildDigitalFilter(
                analogZeros: new Complex[order],       // N zeros at s = 0 before BLT
                analogPoles: analogPoles,
                evaluateGainAt: new Complex(-1, 0),    // Nyquist
                excessZeroAt: Complex.Zero);            // excess zeros already present
        }

        // -------------------------------------------------------------------------
        // Private helpers
        // -------------------------------------------------------------------------

        private static Complex[] GetNormalizedPoles(int order)
        {
            var poles = new Complex[order];
            for (int k = 0; k < order; k++)
            {
                // phi stays strictly between π/2 and 3π/2, so every pole has a negative real part;
                // for N = 2 it gives 3π/4 and 5π/4, which is -0.707 ± 0.707j.
                double phi = Math.PI * (2.0 * k + order + 1) / (2.0 * order);
                poles[k] = new Complex(Math.Cos(phi), Math.Sin(phi));
            }
            return poles;
        }

        private static Complex[] Scale(Complex[] poles, double omega)
        {
            var result = new Complex[poles.Length];
            for (int i = 0; i < poles.Length; i++)
                result[i] = poles[i] * omega;
            return result;
        }

        private static Complex[] Invert(Complex[] poles, double omega)
        {
            var result = new Complex[poles.Length];
            for (int i = 0; i < poles.Length; i++)
                result[i] = omega / poles[i];
            return result;
        }

        private static (double[] b, double[] a) BuildDigitalFilter(
            Complex[] analogZeros,
            Complex[] analogPoles,
            Complex evaluateGainAt,
            Complex excessZeroAt)
        {
            int p = analogPoles.Length;
            int z = analogZeros.Length;
            // excess counts the zeros at infinity: p for low-pass, 0 for high-pass.
            int excess = p - z;

            // Digitise
            var digZeros = ApplyBlt(analogZeros);
            var digPoles = ApplyBlt(analogPoles);

            // Pad excess zeros
            var allZeros = new Complex[z + excess];
            digZeros.CopyTo(allZeros, 0);
            // A zero at s = ∞ maps to z = -1 in the limit of the bilinear transform, which is why
            // low-pass passes -1 here.
            for (int i = z; i < allZeros.Length; i++)
                allZeros[i] = excessZeroAt;

            // Build polynomials
            double[] bPoly = RootsToPoly(allZeros);
            double[] aPoly = RootsToPoly(digPoles);

            // Normalise gain
            double num = EvalPoly(bPoly, evaluateGainAt);
            double den = EvalPoly(aPoly, evaluateGainAt);
            // Evaluating at z = ±1 is valid even though the coefficients are in powers of z^-1,
            // because z and 1/z coincide there. Both polynomials also have equal length, so
            // den/num sets the response magnitude to exactly one at that point.
            double gain = den / num;
            // Dividing by the leading denominator coefficient gives the a[0] = 1 form that the
            // filtering recursion relies on.
            double denMax = aPoly[0];

            var bOut = new double[bPoly.Length];
            var aOut = new double[aPoly.Length];
            for (int i = 0; i < bOut.Length; i++) bOut[i] = bPoly[i] * gain / denMax;
            for (int i = 0; i < aOut.Length; i++) aOut[i] = aPoly[i] / denMax;

            return (bOut, aOut);
        }

        private static Complex[] ApplyBlt(Complex[] roots)
        {
            var result = new Complex[roots.Length];
            for (int i = 0; i < roots.Length; i++)
                result[i] = (2.0 + roots[i]) / (2.0 - roots[i]);
            return result;
        }

        private static double[] RootsToPoly(Complex[] roots)
        {
            var poly = new Complex[] { Complex.One };

            foreach (var root in roots)
            {
                // Each root contributes a factor (1 - root·z^-1); multiplying the factors one at a
                // time grows the polynomial by one coefficient per root.
                var factor = new Complex[] { Complex.One, -root };
                var next = new Complex[poly.Length + 1];

                for (int i = 0; i < poly.Length; i++)
                {
                    next[i] += poly[i] * factor[0];
                    next[i + 1] += poly[i] * factor[1];
                }

                poly = next;
            }

            var result = new double[poly.Length];
            for (int i = 0; i < poly.Length; i++)
                result[i] = poly[i].Real;

            return result;
        }

        private static double EvalPoly(double[] poly, Complex z)
        {
            var result = Complex.Zero;
            foreach (var c in poly)
                result = result * z + c;
            return result.Real;
        }

        private static void ValidateInputs(int order, double wn)
        {
            if (order < 1)
                throw new ArgumentOutOfRangeException(nameof(order), "Filter order must be at least 1.");
            if (wn <= 0.0 || wn >= 1.0)
                throw new ArgumentOutOfRangeException(nameof(wn), "Normalised cutoff frequency must be in the open interval (0, 1).");
        }
    }
}
