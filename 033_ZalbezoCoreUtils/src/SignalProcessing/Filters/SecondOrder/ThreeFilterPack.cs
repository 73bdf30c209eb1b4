/*
 * Validates a three-way filter configuration and builds a cascade of the enabled biquads.
 * ThreeFilterPackSettings checks each enabled frequency against a fixed minimum and a ceiling just
 * below half the original rate. ThreeFilterPack then designs the enabled sections at the
 * up-sampled rate it is given and runs every block through them in low-pass, high-pass, notch
 * order. Filter state persists between Filter calls, so one instance serves one continuous signal.
 */
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder
{
	public class ThreeFilterPackSettings
	{
		public static double MinLowPass => 0.3;
		public static double MinHighPass => 0.3;
		public static double MinNotch => 1;
		
        public bool LowPassEnabled { get; set; }
		public bool HighPassEnabled { get; set; }
		public bool NotchEnabled { get; set; }
		
		public double LowPassFrequency { get; set; }
		public double HighPassFrequency { get; set; }
		public double NotchFrequency { get; set; }

        public bool IsValid(out string msg, int originalSamplingRate)
        {
            // The rate is halved with integer division: originalSamplingRate 250 gives maxFreq
            // 124, so an enabled frequency must lie in [minimum, 124). The first failing check
            // sets msg and returns.
            int maxFreq = originalSamplingRate / 2 - 1;

            if (LowPassEnabled && (LowPassFrequency < MinLowPass || LowPassFrequency >= maxFreq))
            {
                msg = $"Low Pass Frequency must be within [{MinLowPass},{maxFreq}] Hz range.";
                return false;
            }
            if (HighPassEnabled && (HighPassFrequency < MinHighPass || HighPassFrequency >= maxFreq))
            {
                msg = $"High Pass Frequency must be within [{MinHighPass},{maxFreq}] Hz range.";
                return false;
            }
            if (NotchEnabled && (NotchFrequency < MinNotch || NotchFrequency >= maxFreq))
            {
                msg = $"Notch Frequency must be within [{MinNotch},{maxFreq}] Hz range.";
                return false;
            }

            // A high-pass at 1 Hz, for example, needs a low-pass of at least 4 Hz; the check
            // applies only when both filters are enabled.
            if (HighPassEnabled && LowPassEnabled && LowPassFrequency < HighPassFrequency + 3)
            {
                msg = "Low Pass Frequency must be at least 3 Hz above the High Pass Frequency";
                return false;
            }

            msg = "";
            return true;
        }
	}
    public abstract class TripleFilterBase : ITripleFilter
    {
        protected readonly ThreeFilterPackSettings Settings;
        protected readonly int SamplingRate;
        protected TripleFilterBase(ThreeFilterPackSettings packSettings, int upSampledRate)
        {
            Settings = packSettings;
            SamplingRate = upSampledRate;
        }
        public abstract double[] Filter(double[] arr);
    }
    public class ThreeFilterPack : TripleFilterBase
    {
        private readonly List<FilterIIR2ndOrder> _filters;
        /// <summary>
        /// Sections are designed at upSampledRate, not at the rate IsValid checks against. With
        /// nothing enabled the list is empty, and Filter returns the input values unfiltered.
        /// </summary>
        public ThreeFilterPack(ThreeFilterPackSettings packSettings, int upSampledRate) : base(packSettings, upSampledRate)
        {
            _filters = new List<FilterIIR2ndOrder>(3);
            if (packSettings.LowPassEnabled)
            {
                _filters.Add(FilterIIR2ndOrder.LPFFactory(upSampledRate, packSettings.LowPassFrequency));
            }
            if (packSettings.HighPassEnabled)
            {
                _filters.Add(FilterIIR2ndOrder.HPFFactory(upSampledRate, packSettings.HighPassFrequency));
            }
            if (packSettings.NotchEnabled)
            {
                _filters.Add(FilterIIR2ndOrder.NotchFactory(upSampledRate, packSettings.NotchFrequency));
            }
        }

        public override double[] Filter(double[] arr)
        {
            return FilterIIR2ndOrder.Filter(_filters, arr);
        }
    }
}
