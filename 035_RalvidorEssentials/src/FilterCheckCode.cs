/*
 * Overlays a 32-bit value with its four bytes and derives an 8-bit additive checksum from them.
 */
using System.Runtime.InteropServices;

namespace Ralvidor.Essentials
{
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct FilterCheckCode
    {
        [FieldOffset(0)] public uint value;
        [FieldOffset(0)] public byte byte0;
        [FieldOffset(1)] public byte byte1;
        [FieldOffset(2)] public byte byte2;
        [FieldOffset(3)] public byte byte3;


        /// <summary>
        /// The byte sum wraps at 256: 0x01020304 gives 10, and 0xFFFFFFFF gives 252.
        /// </summary>
        public byte Code { get { return (byte)(byte0 + byte1 + byte2 + byte3); } }

        public FilterCheckCode(uint value)
        {
            this.byte0 = 0;
            this.byte1 = 0;
            this.byte2 = 0;
            this.byte3 = 0;
            // Set last, so the zeroed overlapping bytes take on its contents.
            this.value = value;
        }
    }
}
