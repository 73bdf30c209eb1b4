/*
 * Builds Butterworth low-pass, high-pass and band-pass filters of order 2 * numSections as
 * cascades of second-order sections, each processing one sample per call. Each section is designed
 * with the bilinear transform and a prewarped cutoff, then split into a three-tap numerator over
 * past inputs (FIRFilterImplementation) and a two-tap feedback part over past outputs
 * (IIRFilterImplementation). The band-pass runs the full low-pass cascade and then the high-pass
 * cascade on every sample. All delay lines persist across calls, so an instance filters one
 * continuous stream.
 */
namespace Zalbezo.CoreUtils.SignalProcessing.Filters.NOrder
{
	public class LowpassFilterButterworthImplementation
	{
		private readonly LowpassFilterButterworthSection[] _section;
		public LowpassFilterButterworthImplementation(double cutoffFrequencyHz, int numSections, double fs)
		{
			_section = new LowpassFilterButterworthSection[numSections];
			for (int i = 0; i < numSections; ++i)
			{
				// Section k is one of n = 2 * numSections poles. For example, numSections 2 gives
				// n = 4, and Ck is about 0.383 for k = 1 and 0.924 for k = 2; twice these are the
				// middle terms of the fourth-order Butterworth factors.
				_section[i] = new LowpassFilterButterworthSection(cutoffFrequencyHz, i + 1, numSections * 2, fs);
			}
		}
		public double Compute(double input)
		{
			double output = input;
			for (int i = 0; i < _section.Length; ++i)
			{
				output = _section[i].compute(output);
			}
			return output;
		}
	}

	public class LowpassFilterButterworthSection
	{
		private readonly FIRFilterImplementation _firFilter = new FIRFilterImplementation(3);
        private readonly IIRFilterImplementation _iirFilter = new IIRFilterImplementation(2);
        protected double gain;
		protected double[] a = new double[3];
		protected double[] b = new double[2];

		public LowpassFilterButterworthSection(double cutoffFrequencyHz, double k, double n, double Fs)
		{
			// Prewarps the cutoff so the digital response lands at cutoffFrequencyHz after the
			// bilinear transform; the tangent requires the cutoff to stay below Fs/2.
			var Wa = 2 * Fs * System.Math.Tan(System.Math.PI * cutoffFrequencyHz / Fs);
			var Ck = -System.Math.Cos(System.Math.PI * (2 * k + n - 1) / (2 * n));
			
			//numerator
			a[0] = Wa * Wa; 
			a[1] = 2 * Wa * Wa;
			a[2] = Wa * Wa;

			//denominator
			var denom = (4 * Fs * Fs) + (4 * Fs * Ck * Wa) + (Wa * Wa);
			// The feedback terms are divided by -denom so that IIRFilterImplementation can add
			// them, and gain applies 1/denom to the input instead of scaling the numerator.
			b[0] = ((2 * Wa * Wa) - (8 * Fs * Fs)) / (-denom);
			b[1] =  ((4 * Fs * Fs) - (4 * Fs * Ck * Wa) + (Wa * Wa)) / (-denom);
			gain = 1 / denom;
		}

		public double compute(double input)
		{
			return _iirFilter.compute(_firFilter.compute(gain * input, a), b);                        
		}
	}

	public class HighpassFilterButterworthImplementation
	{
		protected HighpassFilterButterworthSection[] section;
		public HighpassFilterButterworthImplementation(double cutoffFrequencyHz, int numSections, double Fs)
		{
			section = new HighpassFilterButterworthSection[numSections];

			for (int i = 0; i < numSections; ++i)
			{
				section[i] = new HighpassFilterButterworthSection(cutoffFrequencyHz, i + 1, numSections * 2, Fs);
			}
		}
		public double compute(double input)
		{
			double output = input;
			for (int i = 0; i < section.Length; ++i)
			{
				output = section[i].compute(output);
			}

			return output;
		}
	}

	public class HighpassFilterButterworthSection
	{
		protected double gain;
		protected FIRFilterImplementation firFilter = new FIRFilterImplementation(3);
		protected IIRFilterImplementation iirFilter = new IIRFilterImplementation(2);
		protected double[] a = new double[3];
		protected double[] b = new double[2];

		public HighpassFilterButterworthSection(double cutoffFrequencyHz, double k, double n, double Fs)
		{
			// Wc is the reciprocal of the prewarped analog cutoff, so 1/Wc plays the role that Wa
			// plays in the low-pass section.
			var Wc = 1 / (2 * Fs * System.Math.Tan(System.Math.PI * cutoffFrequencyHz / Fs));
			var Ck = -System.Math.Cos(System.Math.PI * (2 * k + n - 1) / (2 * n));

			// The numerator 4Fs^2(1 - 2z^-1 + z^-2) sums to zero, so a constant input is blocked.
			a[0] = 4 * Fs * Fs;
			a[1] = -8 * Fs * Fs;
			a[2] = 4 * Fs * Fs;

			var denom = (4 * Fs * Fs) + (4 * Fs * Ck / Wc) + 1 / (Wc * Wc);
			b[0] = ((2 / (Wc * Wc) - (8 * Fs * Fs))) / (-denom); 
			b[1] = ((4 * Fs * Fs) - (4 * Fs * Ck / Wc) + 1 / (Wc * Wc)) / (-denom);
			gain = 1 / denom;
		}

		public double compute(double input)
		{
			return iirFilter.compute(firFilter.compute(gain * input, a), b);
		}
	}

	public class BandpassFilterButterworthImplementation
	{
		protected LowpassFilterButterworthImplementation lowpassFilter;
		protected HighpassFilterButterworthImplementation  highpassFilter;

		public BandpassFilterButterworthImplementation(double bottomFrequencyHz, double topFrequencyHz, int numSections, double Fs)
		{
			lowpassFilter = new LowpassFilterButterworthImplementation(topFrequencyHz, numSections, Fs);
			highpassFilter = new HighpassFilterButterworthImplementation(bottomFrequencyHz, numSections, Fs);
		}
		public double compute(double input)
		{
			// The low-pass runs first, and both cascades keep their state; the array overload
			// returns a new array while advancing the same state sample by sample.
			return highpassFilter.compute(lowpassFilter.Compute(input));
		}
		public double[] compute(double[] inputs)
		{
			var result = new double[inputs.Length];
			for (var i = 0; i < inputs.Length; i++)
			{
				result[i] = compute(inputs[i]);
			}
			return result;
        }
	}

	public class FIRFilterImplementation
	{
		protected double[] z;

		public FIRFilterImplementation(int order)
		{
			z = new double[order];
		}

		public double compute(double input, double[] a)
		{
			double y = 0;

			// Shifts the delay line from its end so that each z[i-1] is read before it is
			// overwritten. z[0] becomes the newest input, and y accumulates the dot product with
			// a.
			for (int i = a.Length-1; i >=0 ; --i)
			{
				if (i > 0)
				{
					z[i] = z[i - 1];
				}
				else
				{
					z[i] = input;
				}

				y += a[i] * z[i];
			}

			return y;
		}
	}
	
	public class IIRFilterImplementation
	{
		protected double[] z;
		public IIRFilterImplementation(int order)
		{
			z = new double[order];
		}
		public double compute(double input, double[] a)
		{
			// Uses the stored outputs before shifting; z[0] then takes this output, so the
			// feedback always acts on the previous two outputs.
			double output = input;
			for (int i = 0; i < a.Length; ++i)
			{
				output += (a[i] * z[i]);
			}

			for (int i = a.Length - 1; i >= 0; --i)
			{
				if (i > 0)
				{
					z[i] = z[i - 1];
				}
				else
				{
					z[i] = output;
				}
			}

			return output;
		}
	}
}
