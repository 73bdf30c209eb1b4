/*
 * EEG data sources numbered 0 to 9, each with display text in Description that often differs from
 * the member name, e.g. Ralvidor201BT shows as EEG-201BT and Discover24E as Discovery 24E.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum EEGDataSource
    {
        [Description("Emulator")] Emulator = 0,
        [Description("Recording")] Recording = 1,
        [Description("Sample Recording")] SampleRecording = 2,
        [Description("Neurosynch")]         Neurosynch  = 3,
        [Description("EEG-201BT")]          Ralvidor201BT = 4,
        [Description("Discovery 24E")]      Discover24E = 5,
        [Description("Q20/21")]             Q21        = 6,
        [Description("EpocPlus/Insight")]   Emotiv     = 7,
        [Description("Nexus")]              Nexus      = 8,
        [Description("Cognionix Compact Amplifier")] CgxCamp = 9
    }
}
