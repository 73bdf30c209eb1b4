using Ralvidor.Data.UDC;
using Ralvidor.Essentials.Audio;
using Ralvidor.Essentials.Calibration;
using Ralvidor.Essentials.Devices.Pools.Bluetooth;
using Ralvidor.Essentials.Devices.Pools.Remote;
using Ralvidor.Essentials.Flow;
using Ralvidor.Essentials.Network;
using Ralvidor.Utils;
using Ralvidor.Utils.Process;

namespace Ralvidor.Essentials
{
    /// <summary>Code denoting the criteria for organizing channel pairs in the uneven electrodes mode.</summary>
    public enum ImpedanceRestrictionCode : byte
    {
        /// <summary>
        /// Bit flags that may be combined. Each set bit adds one criterion for pairing channels.
        /// </summary>
        None = 0,
        ElectrodeType = 0x1,
        SamplingFrequency = 0x2,
        TestSignal = 0x4,
    }
}
