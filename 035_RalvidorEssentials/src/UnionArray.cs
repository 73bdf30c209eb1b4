/*
 * Gives typed array views over a single array reference through overlapping fields.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralvidor.Essentials
{
    [StructLayout(LayoutKind.Explicit, Pack=1)]
    public struct UnionArray
    {
        [FieldOffset(0)] public Int64[] data_long;
        [FieldOffset(0)] public int[] data_int;
        [FieldOffset(0)] public Int16[] data_short;
        [FieldOffset(0)] public float[] data_float;
        [FieldOffset(0)] public byte[] data_byte;

        /// <summary>
        /// Allocates a new zeroed byte array only when the length changes, otherwise keeping the
        /// contents. Every overlapping field then refers to that array.
        /// </summary>
        public void SetLength(int ByteLength)
        {
            bool needAllocate = true;
            if (data_byte != null)
                if (data_byte.Length == ByteLength) needAllocate = false;

            if (needAllocate)
                data_byte = new byte[ByteLength];

        }

    }
}
