/*
 * Bit flags naming live EEG processing kinds; several can be combined with bitwise OR, and zero
 * means None.
 */
using System;

namespace MelroTor.WPF.Interfaces
{
    [Flags]
    public enum EEGLiveProcessing
    {
        None = 0,
        PowerMaps = 1,
        Loreta = 2,
        HeartRate = 4
    }
}
