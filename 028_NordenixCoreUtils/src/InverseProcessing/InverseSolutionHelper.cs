/*
 * Supplies one fixed IIR filter-pack setting, built from the caller's notch choice and constant
 * values passed through unchanged.
 */
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Nordenix.CoreUtils.InverseProcessing
{
    public class InverseSolutionHelper
    {
        public static FilterPackIIRSettings GetLORETAFilterSettings(NotchType notch)
        {
            return new FilterPackIIRSettings(notch, true, 0.3, 64, true, 3);
        }
    }
}
