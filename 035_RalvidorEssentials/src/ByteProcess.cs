/*
 * Reads and writes multi-byte integers at an offset in a byte array. The ushort and UInt4 readers
 * are big-endian, while GetUInt4Backward and both four-byte writers are little-endian. A value
 * written by SetUInt4 therefore reads back with GetUInt4Backward.
 */
using System;

namespace Ralvidor.Essentials
{
    public class ByteProcess
    {
        /// <summary>
        /// Big-endian: bytes 0x12, 0x34 give 0x1234, and SetUshort writes the same order.
        /// </summary>
        public static ushort GetUshort(byte[] b, int Index)
        { return (ushort)((b[Index] << 8) + b[Index + 1]); }
        public static void SetUshort(byte[] b, int Index, ushort value)
        {
            b[Index + 1] = (byte)(value & 0xFF);
            b[Index] = (byte)((value & 0xFF00) >> 8);
        }

        /// <summary>
        /// Places the three bytes in the top 24 bits and leaves the low byte zero, so 0xFF, 0xFF,
        /// 0xFF gives 0xFFFFFF00, which is -256.
        /// </summary>
        public static int GetInt3(byte[] b, int Index)
        { return GetInt3(b[Index], b[Index + 1], b[Index + 2]); }
        static int GetInt3(byte b1, byte b2, byte b3)
        { return (b1 << 24) + (b2 << 16) + (b3 << 8); }

        public static UInt32 GetUInt4Backward(byte[] b, int Index)
        { return GetUInt4(b[Index + 3], b[Index + 2], b[Index + 1], b[Index]); }

        public static UInt32 GetUInt4(byte[] b, int Index)
        { return GetUInt4(b[Index], b[Index + 1], b[Index + 2], b[Index + 3]); }

        static UInt32 GetUInt4(byte b1, byte b2, byte b3, byte b4)
        { return (UInt32)((b1 << 24) + (b2 << 16) + (b3 << 8) + b4); }

        public static void SetInt4(byte[] b, int Index, int value)
        {
            b[Index] = (byte)(value & 0xFF);
            b[Index + 1] = (byte)((value & 0xFF00) >> 8);
            b[Index + 2] = (byte)((value & 0xFF0000) >> 16);
            b[Index + 3] = (byte)((value & 0xFF000000L) >> 24);
        }

        public static void SetUInt4(byte[] b, int Index, UInt32 value)
        {
            b[Index] = (byte)(value & 0xFF);
            b[Index + 1] = (byte)((value & 0xFF00) >> 8);
            b[Index + 2] = (byte)((value & 0xFF0000) >> 16);
            b[Index + 3] = (byte)((value & 0xFF000000L) >> 24);
        }
    }

}
