using FilterMCoder.Design;
using System;

namespace FilterMCoder
{
    /// <summary>
    /// A consolidated, self-contained digital Butterworth filter library.
    /// Supports Low-Pass, High-Pass, and Notch (Band-Stop) filter designs.
    /// Filter coefficients can be designed once and cached, then applied
    /// repeatedly to sample buffers from a listening source.
    /// </summary>
    public sealed class FilterMCoder : IDisposable
    {
        /// <summary>
        /// Feedforward and feedback coefficients; after a design both have length nz + 1, and _a[0]
        /// is 1 for Butterworth designs, so the filter loops never divide by it.
        /// </summary>
        private double[] _b = Array.Empty<double>();
        private double[] _a = Array.Empty<double>();
        /// <summary>
        /// Transposed direct form II delay line with nz = order entries. It is replaced on every
        /// design, so earlier state is dropped.
        /// </summary>
        private double[] _z = Array.Empty<double>();
        private bool _isDesigned;
        private bool _disposed;

        /// <summary>Sample rate (Hz) that was supplied at construction time.</summary>
        public double SampleRate { get; }

        /// <summary>
        /// The cutoff frequency (Hz) of the most recently designed filter,
        /// or <c>0</c> if no filter has been designed yet.
        /// </summary>
        public double CutoffFrequency { get; private set; }

        /// <summary>
        /// <c>true</c> once a filter design method has been called successfully;
        /// the filtering methods require this to be <c>true</c>.
        /// </summary>
        public bool IsDesigned => _isDesigned && !_disposed;

        /// <summary>Read-only view of the designed numerator (feedforward) coefficients.</summary>
        public ReadOnlySpan<double> B => _b;

        /// <summary>Read-only view of the designed denominator (feedback) coefficients.</summary>
        public ReadOnlySpan<double> A => _a;

        /// <param name="sampleRate">
        /// Sample rate of the audio source in Hz (e.g. 44 100 or 48 000).
        /// Must be positive.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="sampleRate"/> is zero or negative.
        /// </exception>
        public FilterMCoder(double sampleRate)
        {
            // Also rejects nothing for NaN, since NaN <= 0 is false; every later range check
            // compares against SampleRate / 2.
            if (sampleRate <= 0)
                throw new ArgumentOutOfRangeException(nameof(sampleRate),
                    "Sample rate must be positive.");

            SampleRate = sampleRate;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Swapping in empty arrays, not nulling them, keeps B and A returning empty spans
            // after disposal.
            _b = Array.Empty<double>();
            _a = Array.Empty<double>();
            _z = Array.Empty<double>();
            _isDesigned = false;
            _disposed = true;
        }

        // -------------------------------------------------------------------------
        // Filter design
        // -------------------------------------------------------------------------

        /// <summary>
        /// Designs an Nth-order Butterworth <b>low-pass</b> filter and caches the coefficients.
        /// </summary>
        /// <param name="fc">Cutoff frequency in Hz. Must satisfy <c>0 &lt; fc &lt; SampleRate/2</c>.</param>
        /// <param name="degree">Filter order. Defaults to <c>2</c>.</param>
        /// <exception cref="ObjectDisposedException">The instance has been disposed.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="fc"/> is outside the valid range, or <paramref name="degree"/> is less than 1.
        /// </exception>
        public void DesignLPFilter(double fc, int degree = 2)
        {
            ThrowIfDisposed();
            // wn is fc divided by Nyquist, so 1 kHz at 48 kHz gives 1000 / 24000 ≈ 0.0417.
            var wn = NormalizeFrequency(fc, nameof(fc));
            (_b, _a) = ButterworthDesigner.LowPass(degree, wn);
            ApplyDesign(fc);
        }

        /// <summary>
        /// Designs an Nth-order Butterworth <b>high-pass</b> filter and caches the coefficients.
        /// </summary>
        /// <param name="fc">Cutoff frequency in Hz. Must satisfy <c>0 &lt; fc &lt; SampleRate/2</c>.</param>
        /// <param name="degree">Filter order. Defaults to <c>2</c>.</param>
        /// <exception cref="ObjectDisposedException">The instance has been disposed.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="fc"/> is outside the valid range, or <paramref name="degree"/> is less than 1.
        /// </exception>
        public void DesignHPFilter(double fc, int degree = 2)
        {
            ThrowIfDisposed();
            var wn = NormalizeFrequency(fc, nameof(fc));
            (_b, _a) = ButterworthDesigner.HighPass(degree, wn);
            ApplyDesign(fc);
        }

        /// <summary>
        /// Designs a <b>notch (band-stop)</b> filter centred at <paramref name="fc"/> with the
        /// specified -3 dB bandwidth, and caches the coefficients.
        /// </summary>
        /// <param name="fc">Centre frequency of the notch in Hz. Must satisfy <c>0 &lt; fc &lt; SampleRate/2</c>.</param>
        /// <param name="bwHz">-3 dB bandwidth of the notch in Hz. Must satisfy <c>bwHz &gt; 0</c>.</param>
        /// <param name="degree">Filter order (must be an even positive integer). Defaults to <c>2</c>.</param>
        /// <exception cref="ObjectDisposedException">The instance has been disposed.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="fc"/> is outside the valid range, or <paramref name="bwHz"/> is not positive.
        /// </exception>
        public void DesignNotchFilter(double fc, double bwHz, int degree = 2)
        {
            ThrowIfDisposed();
            ValidateCutoff(fc, nameof(fc));
            // The whole band fc ± bwHz must sit inside (0, Nyquist). At 48 kHz with fc = 50, any
            // bwHz of 50 or more is rejected.
            if (bwHz <= 0 || fc + bwHz >= SampleRate / 2 || fc - bwHz <= 0)
                throw new ArgumentOutOfRangeException(nameof(bwHz),
                    "Bandwidth must be positive and within valid frequency range.");

            (_b, _a) = NotchDesigner.Design(SampleRate, fc, bwHz, degree);
            // The degree check lives in NotchDesigner, so an odd or too small degree surfaces as
            // ArgumentException, not ArgumentOutOfRangeException.
            ApplyDesign(fc);
        }

        // -------------------------------------------------------------------------
        // Filtering
        // -------------------------------------------------------------------------

        /// <summary>
        /// Applies the cached filter to a buffer of time-series audio samples.
        /// A new output array is allocated; the input array is not modified.
        /// The internal state is preserved between calls, so this method is safe
        /// to call repeatedly on successive chunks from a streaming source.
        /// </summary>
        /// <param name="x">Input samples.</param>
        /// <exception cref="ObjectDisposedException">The instance has been disposed.</exception>
        /// <exception cref="InvalidOperationException">No filter has been designed yet.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="x"/> is <c>null</c>.</exception>
        public double[] Filter(double[] x)
        {
            ArgumentNullException.ThrowIfNull(x);
            ThrowIfDisposed();
            ThrowIfNotDesigned();

            int n = x.Length;
            double[] y = new double[n];
            int nz = _z.Length;

            for (int i = 0; i < n; i++)
            {
                double xi = x[i];
                // Transposed direct form II: the output uses the current input plus the first
                // delay slot. With nz = 0, _z[0] would be out of range, but every design here has
                // order ≥ 1, so nz ≥ 1.
                double yi = _b[0] * xi + _z[0];
                y[i] = yi;

                // Each slot has to be read before it is overwritten, so this runs in ascending j:
                // slot j takes slot j + 1's old value.
                for (int j = 0; j < nz - 1; j++)
                    _z[j] = _b[j + 1] * xi - _a[j + 1] * yi + _z[j + 1];

                // The last slot has no later slot to fold in.
                if (nz > 0)
                    _z[nz - 1] = _b[nz] * xi - _a[nz] * yi;
            }

            return y;
        }

        /// <summary>
        /// In-place variant of <see cref="Filter"/>. The filtered samples overwrite
        /// the original buffer directly, avoiding an allocation.
        /// </summary>
        /// <param name="x">Samples to filter in-place.</param>
        /// <exception cref="ObjectDisposedException">The instance has been disposed.</exception>
        /// <exception cref="InvalidOperationException">No filter has been designed yet.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="x"/> is <c>null</c>.</exception>
        public void FilterInPlace(double[] x)
        {
            ArgumentNullException.ThrowIfNull(x);
            ThrowIfDisposed();
            ThrowIfNotDesigned();

            int n = x.Length;
            int nz = _z.Length;

            for (int i = 0; i < n; i++)
            {
                double xi = x[i];
                double yi = _b[0] * xi + _z[0];
                // The input sample was already copied into xi, so overwriting x[i] before the
                // state update is harmless.
                x[i] = yi;

                for (int j = 0; j < nz - 1; j++)
                    _z[j] = _b[j + 1] * xi - _a[j + 1] * yi + _z[j + 1];

                if (nz > 0)
                    _z[nz - 1] = _b[nz] * xi - _a[nz] * yi;
            }
        }

        /// <summary>
        /// Filters a single sample. Useful for real-time, sample-by-sample processing
        /// where buffering is not required.
        /// </summary>
        /// <param name="x">The input sample.</param>
        /// <exception cref="ObjectDisposedException">The instance has been disposed.</exception>
        /// <exception cref="InvalidOperationException">No filter has been designed yet.</exception>
        public double FilterSample(double x)
        {
            ThrowIfDisposed();
            ThrowIfNotDesigned();

            int nz = _z.Length;
            // Shares _z with Filter and FilterInPlace, so mixing single samples and buffers
            // continues one stream.
            double y = _b[0] * x + _z[0];

            for (int j = 0; j < nz - 1; j++)
                _z[j] = _b[j + 1] * x - _a[j + 1] * y + _z[j + 1];

            if (nz > 0)
                _z[nz - 1] = _b[nz] * x - _a[nz] * y;

            return y;
        }

        /// <summary>
        /// Resets the internal filter state to zero. Call this when restarting
        /// playback from the beginning or after a seek operation, so the new
        /// audio context starts with a clean slate.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The instance has been disposed.</exception>
        /// <exception cref="InvalidOperationException">No filter has been designed yet.</exception>
        public void Reset()
        {
            ThrowIfDisposed();
            ThrowIfNotDesigned();
            // Clears only the history; the coefficients stay, so no redesign is needed.
            Array.Clear(_z, 0, _z.Length);
        }

        // -------------------------------------------------------------------------
        // Private helpers
        // -------------------------------------------------------------------------

        private void ApplyDesign(double fc)
        {
            CutoffFrequency = fc;

            // Pads the shorter polynomial with trailing zeros so the loops can index _b and _a up
            // to nz without checks. The designers here already return equal lengths, so padding is
            // a no-op for them.
            int nz = Math.Max(_b.Length, _a.Length) - 1;
            _b = PadRight(_b, nz + 1);
            _a = PadRight(_a, nz + 1);
            // A fresh zeroed state means a new design starts silent instead of running the old
            // state through new coefficients.
            _z = new double[nz];
            _isDesigned = true;
        }

        private static double[] PadRight(double[] arr, int length)
        {
            // Returns the same instance when no padding is needed, so the caller may end up
            // sharing the array.
            if (arr.Length == length) return arr;
            var padded = new double[length];
            arr.CopyTo(padded, 0);
            return padded;
        }

        private double NormalizeFrequency(double fc, string paramName)
        {
            ValidateCutoff(fc, paramName);
            return fc / (SampleRate / 2.0);
        }

        private void ValidateCutoff(double fc, string paramName)
        {
            if (fc <= 0 || fc >= SampleRate / 2.0)
                throw new ArgumentOutOfRangeException(paramName,
                    $"Frequency must be in the open interval (0, {SampleRate / 2.0} Hz).");
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(FilterMCoder));
        }

        private void ThrowIfNotDesigned()
        {
            if (!_isDesigned)
                throw new InvalidOperationException(
                    "No filter has been designed. Call DesignLPFilter, DesignHPFilter, " +
                    "or DesignNotchFilter first.");
        }
    }
}
