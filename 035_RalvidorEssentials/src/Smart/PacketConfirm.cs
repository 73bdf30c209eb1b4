/*
 * Decodes a confirmation packet: the constructor reads the confirmed command code from the byte at
 * PacketDataTypePosition, and Status reads the base DataStatus as a ConfirmStatus. ToString joins
 * packet type, command and status into one line.
 */
using System.Text;

namespace Ralvidor.Essentials.Smart
{
    public class PacketConfirm : PacketBase
    {
        public new SmartConst.DeviceCommand Command { get; private set; } = SmartConst.DeviceCommand.CMD_NOP;
        new public SmartConst.ConfirmStatus Status { get { return (SmartConst.ConfirmStatus)DataStatus; } }

        public PacketConfirm(byte[] contents) : base(contents)
        { 
            // If the buffer is too short to hold that byte, Command keeps its CMD_NOP default
            // instead of throwing.
            var cmdindex = SmartConst.PacketDataTypePosition;
            if (cmdindex < contents.Length)
                Command = (SmartConst.DeviceCommand)contents[cmdindex];
        }

        public override string ToString()
        {
            var strbld = new StringBuilder();
            strbld.Append(packetType);
            strbld.Append(" CMD ");
            strbld.Append(Command);
            strbld.Append(" STATUS ");
            strbld.Append(Status);
            return strbld.ToString();
        }
    }
}
