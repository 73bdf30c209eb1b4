/*
 * Builds an optional band-pass and an optional 50 Hz or 60 Hz notch from FilterPackIIRSettings.
 * The band-pass is made of separate high-pass and low-pass biquads. Each block then runs through
 * high-pass, low-pass and notch, in that order. The sections keep their state between calls, so
 * one instance serves one continuous signal, and DC priming runs at most once per instance, before
 * the first block. FilterPackIIRSettings carries the configuration, with serialization support,
 * equality, a copy method, a factory default and a range check.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder;

namespace Zalbezo.CoreUtils.SignalProcessing.Filters.Contract
{
	public abstract class FilterIIRBase
	{
		protected readonly FilterPackIIRSettings Settings;
		protected readonly double SamplingRate;
		protected FilterIIRBase(FilterPackIIRSettings settings, double fs)
		{
            Settings = settings;
			SamplingRate = fs;
		}
		public abstract double[] Filter(double[] data);
	}
    public class SimpleFilterIIR : FilterIIRBase
    {
        private readonly FilterIIR2ndOrder _lpFilter;
        private readonly FilterIIR2ndOrder _hpFilter;
        private readonly FilterIIR2ndOrder _notchFilter;
        private bool _primed;

        public SimpleFilterIIR(FilterPackIIRSettings settings, double fs) : base(settings, fs)
        {
            // An edge at 0 or below leaves that section null, so the band-pass can be one-sided,
            // or pass the signal through when both edges are off.
            if (settings.BandPassEnabled)
            {
                if (settings.FMin > 0){ _hpFilter = FilterIIR2ndOrder.HPFFactory(fs, settings.FMin); }
                if (settings.FMax > 0) { _lpFilter = FilterIIR2ndOrder.LPFFactory(fs, settings.FMax); }
            }

            if (settings.NotchType == NotchType.Notch50Hz)
            {
                _notchFilter = FilterIIR2ndOrder.NotchFactory(fs, 50);
            }
            if (settings.NotchType == NotchType.Notch60Hz)
            {
                _notchFilter = FilterIIR2ndOrder.NotchFactory(fs, 60);
            }
        }

        public override double[] Filter(double[] data)
        {
            double[] outputBP;
            if (Settings.BandPassEnabled)
            {
				// Feeds the high-pass 20 seconds of the first sample's value so that its state
				// settles at the starting DC level before the real block arrives; those outputs
				// are discarded. The rate is truncated before multiplying: fs 250.5 gives 250 * 20
				// = 5000 samples. data must hold at least one sample here.
				if (Settings.DCPriming && !_primed)
				{
                    int len = (int)SamplingRate * 20;
                    var priming = new double[len];
					for (int i = 0; i < len; i++)
					{
						priming[i] = data[0];
					}
					_hpFilter?.Filter(priming);
					_primed = true;
				}
				var d1 = _hpFilter != null ? _hpFilter.Filter(data) : ArrayHelpers.DeepCopy(data);
				outputBP = _lpFilter != null ? _lpFilter?.Filter(d1) : d1;
				if (Settings.NotchType != NotchType.None){ outputBP = _notchFilter.Filter(outputBP); }
            }
            else
            {
                // With band-pass off and no notch, the same array object is returned, so a caller
                // that changes the result also changes data.
                outputBP = (Settings.NotchType != NotchType.None) ? _notchFilter.Filter(data) : data;
            }

            return outputBP;
        }
    }

    [System.Serializable]
    public class FilterPackIIRSettings : System.IEquatable<FilterPackIIRSettings>
    {
        private double _notchBandwidth;
		protected FilterPackIIRSettings(){ }

        public FilterPackIIRSettings(NotchType notchType, bool bandPassEnabled, double fMin, double fMax, bool dcPriming, double notchBandwidth)
        {
            NotchType = notchType;
            BandPassEnabled = bandPassEnabled;
            FMin = fMin;
            FMax = fMax;
            DCPriming = dcPriming;
            NotchBandwidth = notchBandwidth;
        }

        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Set a default value if it's still zero after deserialization
            if (NotchBandwidth == 0)
            {
                NotchBandwidth = 3; // Default value
            }
        }

        public NotchType NotchType { get; set; }
		public bool BandPassEnabled { get; set; }
        public double FMax { get; set; }
        public double FMin { get; set; }
		public bool DCPriming { get; set; }
        public double NotchBandwidth
        {
            get { return _notchBandwidth; }
            set
            {
                // A bandwidth of 0 is stored as 3; OnDeserialized applies the same rule to a zero
                // found after deserialization.
                _notchBandwidth = (value == 0) ? 3 : value;
            }
        }

        /// <summary>
        /// Notch at 60 Hz, band-pass 0.5 to 64 Hz, DC priming on, bandwidth 3; this passes Validate
        /// because 64 - 0.5 &gt;= 3.
        /// </summary>
        public static FilterPackIIRSettings FactoryDefault()
		{
			return new FilterPackIIRSettings(NotchType.Notch60Hz, true, 0.5, 64, true, 3);
		}
		/// <summary>
		/// Checks only the band edges, in order, and returns the first failure. For example, FMin 1
		/// with FMax 3.5 fails because the gap is 2.5. NotchType and BandPassEnabled are not
		/// checked.
		/// </summary>
		public bool Validate(out string message)
		{
			message = "";
            if (FMin <= 0)
            {
                message = "Minimum Frequency must be larger than zero. ";
                return false;
            }
            if (FMax - FMin < 3)
            {
                message = "Maximum Frequency must be at least 3 Hz larger than Minimum frequency. ";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares all six settings, using exact equality for the doubles.
        /// </summary>
        public bool Equals(FilterPackIIRSettings other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return NotchType == other.NotchType &&
                    FMin == other.FMin &&
                    FMax == other.FMax &&
                    BandPassEnabled == other.BandPassEnabled &&
                    DCPriming == other.DCPriming &&
                    NotchBandwidth == other.NotchBandwidth;
        }

        /// <summary>
        /// Goes through the public constructor, so the copy holds its own values and the
        /// zero-bandwidth rule applies again.
        /// </summary>
        public FilterPackIIRSettings DeepCopy()
        {
            return new FilterPackIIRSettings(NotchType, BandPassEnabled, FMin, FMax, DCPriming, NotchBandwidth);
        }
    }
}
