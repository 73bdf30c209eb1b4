/*
 * Carries the IIR filter settings of the base class plus a flag that bypasses filtering. The
 * public constructors take the six base values either one by one or from another settings object,
 * and DeepCopy builds a new instance from the same seven values.
 */
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using System;

namespace Nordenix.CoreUtils.DataProcessing
{
    [Serializable]
    public class BasicFilteringOptions: FilterPackIIRSettings
    {
        private BasicFilteringOptions() : base()
        {

        }
        public BasicFilteringOptions(NotchType notchType, bool bandPassEnabled, double fMin, double fMax, bool dcPriming, double notchBandWidth, bool bypassFiltering) : base(notchType, bandPassEnabled, fMin,fMax,dcPriming,notchBandWidth)
        {
            ByPassFiltering = bypassFiltering;
        }

        /// <summary>
        /// Copies the six values out of baseSettings, which must be non-null, and adds the bypass
        /// flag.
        /// </summary>
        public BasicFilteringOptions(FilterPackIIRSettings baseSettings, bool bypassFiltering) : base(baseSettings.NotchType, baseSettings.BandPassEnabled, baseSettings.FMin, baseSettings.FMax, baseSettings.DCPriming, baseSettings.NotchBandwidth)
        {
            ByPassFiltering = bypassFiltering;
        }
        public bool ByPassFiltering { get; set; }

        /// <summary>
        /// Uses the factory defaults, with filtering not bypassed.
        /// </summary>
        public static BasicFilteringOptions DefaultOptions()
        {
            return new BasicFilteringOptions(FilterPackIIRSettings.FactoryDefault(), false);
        }

        /// <summary>
        /// Unlike GetHashCode, the copy also carries the bypass flag.
        /// </summary>
        public BasicFilteringOptions DeepCopy()
        {
            return new BasicFilteringOptions(NotchType, BandPassEnabled, FMin, FMax, DCPriming, NotchBandwidth, ByPassFiltering);
        }

        // Built from the values that Equals compares (ByPassFiltering is not one), so equal options
        // hash alike.
        public override int GetHashCode() => HashCode.Combine(NotchType, BandPassEnabled, FMin, FMax, DCPriming, NotchBandwidth);
    }
}
