/*
 * Factory contract returning a FilterIIRBase for a sampling rate and fc value.
 */
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Nordenix.CoreUtils.Neurofeedback
{
    public interface INFBControllerServices
    {
        FilterIIRBase LPFFactory(double sRate, double fc);
    }
}
