/*
 * Builds the byte frame for one device command: start delimiter, packet type, command code, data
 * length, a one-byte check sum, the data, and an end delimiter. ToString describes the packet
 * through members inherited from PacketData.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System;

namespace Ralvidor.Essentials.Smart
{
    public class PacketCommand : PacketData
    {
        public PacketCommand(SmartConst.DeviceCommand cmd, byte[] data = null)
        {
            byte datalen = 0;
            if (data != null)
            {
                if (data.Length > 255)
                    datalen = 255;
                else
                    datalen = (byte)data.Length;
            }
            SmartConst.PacketType pt = SmartConst.PacketType.PACK_COMMAND;
            // The check byte is type plus command plus length, kept to its low eight bits. For
            // example, type 2, command 0x10 and 3 data bytes give 0x15.
            byte[] sign = { SmartConst.START_DELIMITER, (byte)pt, (byte)cmd, datalen, (byte)((byte)pt + (byte)cmd + datalen) };
            // The frame is the five header bytes, the data and one end byte, so 3 data bytes give
            // a 9-byte frame.
            Contents = new byte[sign.Length + datalen + 1];
            sign.CopyTo(Contents, 0);
            if (datalen > 0)
                data.CopyTo(Contents, sign.Length);
            Contents[Contents.Length - 1] = SmartConst.END_DELIMITER;
        }

        public override string ToString()
        {
            StringBuilder res = new StringBuilder();
            res.Append(" PacketType: ");
            res.Append(packetType);
            res.Append(" DataType: ");
            res.Append((SmartConst.DeviceCommand)DataType);
            res.Append(" [");
            res.Append(DataType.ToString("X2"));
            res.Append("]");
            return res.ToString();
        }

    }
}
