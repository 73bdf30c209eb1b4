// Stand-in for the jitir digital filter library that Ralvidor.Essentials (035) uses. Its filters implement 035's
// own IFilter and take 035's FilterState and LowPassCoefficientMode, and SoftFilter is named in 035's namespace,
// so these sources are compiled into 035 (a separate assembly would need 035 and be needed by it).
// The filters filter for real: first-order high- and low-pass, a second-order low-pass whose response follows
// its coefficient mode, and mains notches, all designed with the bilinear transform; -3 dB at the cut-off.
using System;
using Ralvidor.Essentials;

namespace Ralvidor.Essentials
{
    /// <summary>A filter setting as listed to the user: frequency in Hz, notch width in Hz, order and harmonic flags.</summary>
    public struct SoftFilter : IEquatable<SoftFilter>
    {
        public double Freq;
        public double Delta;
        public FilterFlags Flags;
        /// <summary>The same setting in another unit (a high-pass's time constant in seconds).</summary>
        public double AlternateValue;

        public SoftFilter(double freq) : this(freq, 0, FilterFlags.Order_Default) { }

        public SoftFilter(double freq, double delta, FilterFlags flags)
        {
            Freq = freq;
            Delta = delta;
            Flags = flags;
            AlternateValue = 0;
        }

        public bool Equals(SoftFilter other) => Freq == other.Freq && Delta == other.Delta && Flags == other.Flags;
        public override bool Equals(object obj) => obj is SoftFilter other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Freq, Delta, Flags);
        public static bool operator ==(SoftFilter a, SoftFilter b) => a.Equals(b);
        public static bool operator !=(SoftFilter a, SoftFilter b) => !a.Equals(b);
    }
}

namespace jitir
{
    /// <summary>
    /// A cascade of biquad sections y = b0 x + b1 x1 + b2 x2 - a1 y1 - a2 y2. The history is x1, x2, y1, y2 of each
    /// section in turn. A new or recomputed filter is Frustrated until its owner seeds the history and adapts it.
    /// </summary>
    public abstract class BiquadFilter_double : IFilter
    {
        private double[][] _coefficients = Array.Empty<double[]>();
        private double[] _history = Array.Empty<double>();
        private FilterState _state = FilterState.Frustrated;

        protected BiquadFilter_double(double samplingFrequency) => SamplingFrequency = samplingFrequency;

        public double SamplingFrequency { get; }

        public void Compute(double Freq)
        {
            _coefficients = Design(Freq);
            _history = new double[4 * _coefficients.Length];
            _state = FilterState.Frustrated;
        }

        /// <summary>The sections' coefficients { b0, b1, b2, a1, a2 } for the cut-off or centre <paramref name="freq"/>.</summary>
        protected abstract double[][] Design(double freq);

        public float Apply(float data)
        {
            double x = data;
            for (var s = 0; s < _coefficients.Length; s++)
            {
                var c = _coefficients[s];
                var h = 4 * s;
                var y = c[0] * x + c[1] * _history[h] + c[2] * _history[h + 1] - c[3] * _history[h + 2] - c[4] * _history[h + 3];
                _history[h + 1] = _history[h];
                _history[h] = x;
                _history[h + 3] = _history[h + 2];
                _history[h + 2] = y;
                x = y;
            }
            return (float)x;
        }

        public bool SetState(FilterState state)
        {
            _state = state;
            return true;
        }

        public bool IsFrustrated() => _state == FilterState.Frustrated;

        /// <summary>Sets the history from its start; a first-order filter's history is its last input and output.</summary>
        public void SetHistoryData(double[] data) => Array.Copy(data, _history, Math.Min(data.Length, _history.Length));

        public double[] GetHistoryData() => (double[])_history.Clone();

        /// <summary>tan(pi f / fs), the bilinear transform's pre-warped frequency.</summary>
        protected double Warp(double freq) => Math.Tan(Math.PI * Math.Min(freq, 0.499 * SamplingFrequency) / SamplingFrequency);
    }

    /// <summary>First-order high-pass; the history is { last input, last output }.</summary>
    public class HighPassFilter_double : BiquadFilter_double
    {
        public HighPassFilter_double(double samplingFrequency) : base(samplingFrequency) { }

        protected override double[][] Design(double freq)
        {
            var k = Warp(freq);
            var norm = 1 / (1 + k);
            return new[] { new[] { norm, -norm, 0, (k - 1) * norm, 0 } };
        }
    }

    /// <summary>First-order low-pass; the history is { last input, last output }.</summary>
    public class LowPassFilter_double : BiquadFilter_double
    {
        public LowPassFilter_double(double samplingFrequency) : base(samplingFrequency) { }

        protected override double[][] Design(double freq)
        {
            var k = Warp(freq);
            var norm = 1 / (1 + k);
            return new[] { new[] { k * norm, k * norm, 0, (k - 1) * norm, 0 } };
        }
    }

    /// <summary>Second-order low-pass whose pole quality follows the mode (Bessel, Chebyshev ripple, Butterworth).</summary>
    public class LowPassSecondOrderFilter_double : BiquadFilter_double
    {
        private readonly LowPassCoefficientMode _mode;

        public LowPassSecondOrderFilter_double(double samplingFrequency, LowPassCoefficientMode mode) : base(samplingFrequency)
        {
            _mode = mode;
        }

        protected override double[][] Design(double freq)
        {
            double q;
            switch (_mode)
            {
                case LowPassCoefficientMode.BESSEL: q = 1 / Math.Sqrt(3); break;
                case LowPassCoefficientMode.TCHEBYSHEV0_5: q = 0.8637; break;
                case LowPassCoefficientMode.TCHEBYSHEV1: q = 0.9565; break;
                case LowPassCoefficientMode.TCHEBYSHEV2: q = 1.1286; break;
                case LowPassCoefficientMode.TCHEBYSHEV3: q = 1.3049; break;
                default: q = 1 / Math.Sqrt(2); break;
            }
            // The pole frequency that puts the -3 dB point of 1 / (s^2 + s/q + 1) at the cut-off.
            var b = 1 / (q * q) - 2;
            var cutoffOverPole = Math.Sqrt((-b + Math.Sqrt(b * b + 4)) / 2);
            var k = Warp(freq) / cutoffOverPole;
            var norm = 1 / (1 + k / q + k * k);
            var b0 = k * k * norm;
            return new[] { new[] { b0, 2 * b0, b0, 2 * (k * k - 1) * norm, (1 - k / q + k * k) * norm } };
        }
    }

    /// <summary>Second-order notch at the mains frequency, stopping a band <c>delta</c> Hz wide (at least 1 Hz).</summary>
    public class NotchLowOrderFilter_double : BiquadFilter_double
    {
        private readonly double _delta;
        private readonly int _sections;

        public NotchLowOrderFilter_double(double samplingFrequency, double delta) : this(samplingFrequency, delta, 1) { }

        protected NotchLowOrderFilter_double(double samplingFrequency, double delta, int sections) : base(samplingFrequency)
        {
            _delta = Math.Max(delta, 1);
            _sections = Math.Max(sections, 1);
        }

        protected override double[][] Design(double freq)
        {
            var w0 = 2 * Math.PI * freq / SamplingFrequency;
            var bandwidth = 2 * Math.PI * _delta / SamplingFrequency;
            var r = Math.Max(0, 1 - bandwidth / 2);
            var cos = Math.Cos(w0);
            // Zeros on the unit circle at the mains frequency, poles just inside; gain 1 at DC.
            var gain = (1 - 2 * r * cos + r * r) / (2 - 2 * cos);
            var section = new[] { gain, -2 * cos * gain, gain, -2 * r * cos, r * r };
            var sections = new double[_sections][];
            for (var i = 0; i < _sections; i++) sections[i] = section;
            return sections;
        }
    }

    /// <summary>Higher-order notch: <c>sections</c> second-order notches in cascade, for a deeper and steeper stop.</summary>
    public class NotchHighOrderFilter_double : NotchLowOrderFilter_double
    {
        public NotchHighOrderFilter_double(double samplingFrequency, double delta, int sections)
            : base(samplingFrequency, delta, sections)
        {
        }
    }
}
