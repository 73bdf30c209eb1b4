/*
 * Byte flags naming measure kinds; All (0xFF) also sets the unnamed bits 16, 32 and 128.
 */
using System;

namespace Ralvidor.Essentials
{
    [Flags]
    public enum EmitterMeasureSetScope : byte
    {
        None = 0,
        Count = 1,
        Spread = 2,
        Sum = 4,
        Fir = 8,
        SqrSum = 64,
        All = 0xFF
    }
}
