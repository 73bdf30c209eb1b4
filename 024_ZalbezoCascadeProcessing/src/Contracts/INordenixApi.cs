/*
 * Per-device EEG API. It covers setting the ADC clock source, starting reception, reading one
 * sample at a time with its timestamp, aborting, releasing, and querying the device type and
 * details.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface INordenixApi
    {
         void Release();
         double StartReceivingEEG();
         void SetADCClockSource(ClockSyncType syncType);
         void AbortReceivingEEG();
         int[] ReceiveSingleEEGDataSample(out ulong time);
         NordenixDeviceType GetEEGDeviceType();
         NordenixDevice GetEEGDevice();
    }
}
