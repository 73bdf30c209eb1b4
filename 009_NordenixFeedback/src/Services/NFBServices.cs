/*
 * Gives the neurofeedback controller its IIR filters: LPFFactory wraps settings built around
 * cutoff fc, with no notch, in an ACoderFilterIIR running at sample rate sRate.
 */
using Zalbezo.Common.Services.DSP;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.CoreUtils.Neurofeedback;
namespace Nordenix.Feedback.Services
{ 

    public class NFBServices : INFBControllerServices
    { 
        public FilterIIRBase LPFFactory(double sRate, double fc)
        { 
            var lpfSettings = new FilterPackIIRSettings(NotchType.None, true, -1, fc, false, 3); 
            return new ACoderFilterIIR(lpfSettings, sRate); 
        }
    }
}
