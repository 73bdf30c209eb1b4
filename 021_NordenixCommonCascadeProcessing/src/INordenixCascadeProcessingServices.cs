/*
 * Extends the cascade processing services with factory methods for a stimulus component, two
 * impedance devices (one opened from a PCAN handle), a heart rate processor, and a montage
 * converter built from a montage type, a channel map and excluded channels.
 */
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing.Contracts;

namespace Nordenix.Common.CascadeProcessing
{
    public interface INordenixCascadeProcessingServices : ICascadeProcessingServices
    {
        IStim CreateStim();
        INordenixImpedanceDevice CreateQCheck();
        INordenixImpedanceDevice CreateQ21Impedance(ushort pcanHandle);
        IHeartRateProcessor CreateHeartRateProcessor();
        IMontageConverter CreateMontageConverter(MontageType montageType, NFChannelMapInfo channelMapInfo, List<int> averageReferenceExcludedChannels);
    }
}
