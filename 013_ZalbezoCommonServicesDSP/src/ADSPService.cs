/*
 * Factory that returns a multi-channel filter holding nFilter independent ACoderFilterIIR
 * channels, all built from the same settings and sampling rate.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Zalbezo.Common.Services.DSP
{
    public class ADSPService : IDSPServices
    {
        public MultiChannelIIRFilterBase CreateMultiChannelIIRFilter(FilterPackIIRSettings settings, int nFilter, double fs)
        {
            return new ACoderMultiChannelFilter(settings, nFilter, fs);
        }
    }
}
