/*
 * Packs filter-list choices into one int: low-pass in bits 0–3, high-pass in bits 4–7 and notch in
 * bits 8–15, with each mask covering its group's enable bit. Default enables all three, giving
 * 0x1011 (4113).
 */
using Ralvidor.Essentials;
using Ralvidor.Utils;

namespace Ralvidor.Essentials.Filtering
{
    public enum FilterListOptions
    {
        None = 0,
        LowPassEnabled = 1,
        LowPassMask = 0b0000_0000_0000_1111,
        HighPassEnabled = 0b0000_0000_0001_0000,
        HighPassMask = 0b0000_0000_1111_0000,
        Notch50HzEnabled = 0b0000_0001_0000_0000,
        Notch60HzEnabled = 0b0000_0010_0000_0000,
        NotchHzMask = 0b0000_1111_0000_0000,
        NotchEnabled = 0b0001_0000_0000_0000,
        NotchMultipleEnabled = 0b0010_0000_0000_0000,
        NotchWideEnabled = 0b0100_0000_0000_0000,
        NotchMask = 0b1111_1111_0000_0000,
        Default = LowPassEnabled | HighPassEnabled | NotchEnabled,
    }
}
