/*
 * Wraps a copied byte array of one device packet and reads its framing fields from fixed
 * positions: packet type, data type, status and checksum, with start and end delimiters around
 * them. The type, data type and status getters fall back to PACK_UNKNOWN or 0 when Contents is
 * null or no longer than 1, 2 or 3 bytes. CheckSumValid and DelimitersValid index Contents
 * directly and need a packet long enough. GetDataLength takes the data size from the packet type,
 * or from the status byte for other types; ToString shows the three fields.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System;

namespace Ralvidor.Essentials.Smart
{
    public abstract class PacketBase : IThreadablePacket
    {
        /// <summary>
        /// Заголовок в виде массива байт.
        /// </summary>
        public byte[] Contents { get; protected set; }

        /// <summary>
        /// Gives 0 for a packet built without contents.
        /// </summary>
        public int ContentsLength { get { return Contents != null ? Contents.Length : 0; } }

        /// <summary>
        /// Тип пакета.
        /// </summary>
        public SmartConst.PacketType packetType
        {
            get
            {
                if (Contents != null)
                {
                    if (Contents.Length > 1)
                    {
                        // A byte that is not a defined PacketType value gives PACK_UNKNOWN rather
                        // than an undefined enum value.
                        byte pt = this.Contents[SmartConst.PacketTypePosition];
                        if (Enum.IsDefined(typeof(SmartConst.PacketType), pt))
                            return (SmartConst.PacketType)pt;
                    }
                }
                return SmartConst.PacketType.PACK_UNKNOWN;
            }
        }

        public int GetPacketTypeCode()
        {
            // Returns the type byte, or the PACK_UNKNOWN value when the packet cannot be read.
            return (byte)this.packetType;
        }

        /// <summary>
        /// Returns 0 here; subclasses that have subtypes override it.
        /// </summary>
        public virtual int GetPacketSubTypeCode()
        {
            return 0;
        }

        /// <summary>
        /// Тип данных.
        /// </summary>
        public byte DataType
        {
            get
            {
                if (Contents != null)
                {
                    if (Contents.Length > 2)
                    {
                        return Contents[SmartConst.PacketDataTypePosition];
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Статус данных
        /// </summary>
        public int DataStatus
        {
            get
            {
                if (Contents != null)
                {
                    if (Contents.Length > 3)
                    {
                        return Contents[SmartConst.PacketStatusPosition];
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Length of extended data of packet: fixed for signal packets, otherwise taken from the data status.
        /// </summary>
        public virtual int GetDataLength()
        {
            // Signal packets have a fixed size of 10 bytes plus channels × samples × 3; for
            // example, 32×4 gives 10 + 384 = 394.
            if (packetType == SmartConst.PacketType.PACK_SIGNALS_32x4)
                return 10 + 32 * 4 * 3;
            if (packetType == SmartConst.PacketType.PACK_SIGNALS_32x8)
                return 10 + 32 * 8 * 3;
            if (packetType == SmartConst.PacketType.PACK_SIGNALS_64x8)
                return 10 + 64 * 8 * 3;

            // Other packet types carry their length in the status byte, so it is at most 255.
            return DataStatus;
        }

        /// <summary>
        /// Контрольная сумма совпадает с вычисленным значением.
        /// </summary>
        public bool CheckSumValid()
        {
            byte header = Contents[SmartConst.PacketTypePosition];
            byte data = Contents[SmartConst.PacketDataTypePosition];
            byte dsize = Contents[SmartConst.PacketStatusPosition];
            byte CRC = Contents[SmartConst.PacketCheckSumPosition];
            // The sum of the three bytes wraps modulo 256, so 0x80 + 0x90 + 0x10 = 0x120 becomes
            // 0x20.
            byte calcCRC = (byte)(header + data + dsize);
            return calcCRC == CRC;
        }

        /// <summary>
        /// Delimiters valid(0xA5 and 0x5A -is correct).
        /// </summary>
        public bool DelimitersValid()
        {
            // Only the first and last byte are tested, and Contents has to be non-null and
            // non-empty.
            return (Contents[0] == SmartConst.START_DELIMITER && Contents[Contents.Length - 1] == SmartConst.END_DELIMITER);
        }

        public PacketBase()
        {
        }

        public PacketBase(byte[] contents)
        {
            // The array is copied, so later changes to the caller's buffer do not reach the
            // packet; null leaves Contents null.
            if (contents != null)
            {
                Contents = new byte[contents.Length];
                contents.CopyTo(Contents, 0);
            }
        }

        public override string ToString()
        {
            StringBuilder res = new StringBuilder();
            res.Append(" PacketType: ");
            res.Append(packetType);
            res.Append(" DataType: ");
            res.Append(DataType.ToString("X2"));
            res.Append(" Status:");
            // The status is shown as eight hex digits, so 5 prints as 00000005.
            res.Append(DataStatus.ToString("X8"));
            return res.ToString();
        }

    }
}
