/*
 * Creates a MultiChannelIIRFilterBase from filter-pack settings, a filter count nFilter and fs.
 */
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Zalbezo.CoreUtils.Services.Interfaces
{
    public interface IDSPServices
    {
        MultiChannelIIRFilterBase CreateMultiChannelIIRFilter(FilterPackIIRSettings settings, int nFilter, double fs);
    }
}
