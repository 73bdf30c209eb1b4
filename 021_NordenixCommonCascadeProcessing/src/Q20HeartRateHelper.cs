/*
 * Supplies fixed HRV filter settings, with only the notch type chosen by the caller, and a
 * constant sampling interval of 0.3.
 */
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Nordenix.Common.CascadeProcessing
{
    public class Q20HeartRateHelper
    {
        public static FilterPackIIRSettings GetHRVFilterSettings(NotchType notch)
        {
            return new FilterPackIIRSettings(notch, true, 0.5, 40, true, 3);
        }

        // Hardcoded for Q20
        public const double HRVSamplingInterval = 0.3;

    }
}
