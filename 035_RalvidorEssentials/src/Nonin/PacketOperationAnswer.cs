using System.Linq;
using System.Text;

namespace Ralvidor.Essentials.Nonin {
  public class PacketOperationAnswer : PacketData {
    public PacketOperationAnswer(byte[] contents) : base(contents) { this.packetType = NoninConst.PacketType.OperationAnswer; }
    public PacketOperationAnswer(NoninConst.PacketType packetType) : base(null) { this.packetType = packetType; }

    /// <summary>
    /// Информационное сообщение
    /// </summary>
    /// <param name="OxyRevision"></param>
    /// <param name="BluetoothRevision"></param>
    /// <param name="USBRevision"></param>
    /// <returns>
    /// Информацтя о версии устройства (probe)
    /// </returns>
    /// <remarks>
    /// <para>
    /// Packet (from (General Data Format for Oxy devices) Page 3-4
    /// </para>
    /// </remarks>
    public bool GetRevisionInfo(ref byte OxyRevision, ref byte BluetoothRevision, ref byte USBRevision) {
      // Outputs are zeroed first, so a false return never leaves the caller's earlier values
      // behind.
      OxyRevision = 0;
      BluetoothRevision = 0;
      USBRevision = 0;

      // Only a revision answer with exactly three data bytes fills the outputs; anything else
      // returns false with all three at 0.
      if (OpCode == (byte)NoninConst.OperationCode.OPCODE_GETREVISION_ANSWER) {
        if (Data != null) {
          if (Data.Length == 3) {
            OxyRevision = Data[0];
            BluetoothRevision = Data[1];
            USBRevision = Data[2];
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Информационное сообщение
    /// </summary>
    /// <returns>
    /// Название модели
    /// </returns>
    /// <remarks>
    /// <para>
    /// Packet (from (General Data Format for Oxy devices) Page 3-4
    /// </para>
    /// </remarks>
    public string GetModelName() {
      if (OpCode == (byte)NoninConst.OperationCode.OPCODE_GETINFO_ANSWER) {
        if (IDCode == (byte)NoninConst.InfoCode.INFOCODE_MODEL) {
          //Data [0] -> IDCode - must be 0x05
          //Data [...] -> ASCII string
          if (Data != null && Data.Length > 0) {
            string Result = null;
            unsafe {
              // Pins Data so the pointer stays valid while DecodeString reads from it.
              fixed (byte* ptr = &(Data[0])) {
                Result = StringOperations.DecodeString(ptr, 1, Data.Length-1);
              }
            }
            return Result;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Информационное сообщение
    /// </summary>
    /// <returns>
    /// серийный номер
    /// </returns>
    /// <remarks>
    /// <para>
    /// Packet (from (General Data Format for Oxy devices) Page 3-4
    /// </para>
    /// </remarks>
    public string GetSerialNumber() {
      if (OpCode == (byte)NoninConst.OperationCode.OPCODE_GETINFO_ANSWER) {
        if (IDCode == (byte)NoninConst.InfoCode.INFOCODE_SERIAL) {
          //Data [0] -> IDCode - must be 0x02
          //Data [...] -> ASCII string
          if (Data != null && Data.Length > 1) {
            string Result = null;
            unsafe {
              fixed (byte* ptr = &(Data[0])) {
                // Skips the ID code at offset 0 and takes Data.Length-2 bytes, leaving out the
                // last byte; with 10 data bytes this decodes 8 characters.
                Result = StringOperations.DecodeString(ptr, 1, Data.Length - 2);
              }
            }
            return Result;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Информационное сообщение
    /// </summary>
    /// <returns>
    /// результат установки таймаута Bluetooth
    /// </returns>
    /// <remarks>
    /// <para>
    /// Packet (from (General Data Format for Oxy devices) Page 3-5
    /// </para>
    /// </remarks>
    public int BlueToothTimeoutResult() {
      if (OpCode == (byte)NoninConst.OperationCode.OPCODE_BLUETOOTH_TIMEOUT_ANSWER) {
        if (IDCode == (byte)NoninConst.InfoCode.INFOCODE_BT_TIMEOUT) {
          // Data[0] is the ID code and Data[1] the result; 255 is returned when the packet is not
          // a matching timeout answer or has no result byte.
          if (Data != null && Data.Length > 1) {
            return Data[1];
          }
        }
      }
      return 255;
    }

    public override string ToString() {
      var Result = new StringBuilder();

      Result.Append(this.packetType);

      return Result.ToString();
    }
  }
}
