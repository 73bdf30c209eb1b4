/*
 * Int flags for extra channels; InfoValueChannelEnabled (0x300) is both InfoValue_ bits 0x100 and
 * 0x200, and All (0xFF) covers bits 0–7 only, omitting them.
 */
using System;

namespace Ralvidor.Essentials
{
    [Flags]
    public enum ExtraChannelConfig
    {
        None = 0,
        InfoValueChannelEnabled = 0x300,
        AccelerometerChannelEnabled = 0x001 << 1,
        SyncChannelsEnabled = 0x001 << 2,
        FeedbackChannelEnabled = 0x001 << 3,
        PulseOximeterChannelsEnabled = 0x001 << 4,
        TestSignal = 0x001 << 5,
        PolyToEEGModeEnabled = 0x0001 << 7,

        InfoValue_ImpedancelDataEnabled = 0x001 << 8,
        InfoValue_DCDataEnabled = 0x001 << 9,
        All = 0xFF
    }
}
