/*
 * Builds an outgoing request frame. With n data bytes the frame is n + 5 long: STX, opcode, n + 1,
 * the data, a one-byte sum and ETX. Without data it is the 4 bytes STX, opcode, 0, ETX. Data
 * longer than 255 bytes is cut to 255.
 */
using System;
using System.Collections.Generic;

namespace Ralvidor.Essentials.Nonin {
  public class PacketOperation : PacketData {

    public PacketOperation(NoninConst.OperationCode op, byte[]data = null) {
      byte dataSize = 0;
      if (data != null) {
        if (data.Length > 255) dataSize = 0xFF;
        else dataSize = (byte)data.Length;

      }
      byte[] Result = null;
      if (dataSize > 0) {
        int DataLen = NoninConst.PacketInfoPosition + dataSize + 1/*SUM*/;
        Result = new byte[DataLen];
        Result[0] = NoninConst.STX;
        Result[NoninConst.PacketOperationCodePosition] = (byte)op;
        Result[NoninConst.PacketDataSizePosition] = (byte)(dataSize+1);
        int index = NoninConst.PacketInfoPosition - 1;
        for (int i = 0; i < dataSize; i++) {
          Result[index++] = data[i];
        }
        index = NoninConst.PacketInfoPosition - 1;
        if (op == NoninConst.OperationCode.OPCODE_SETDATAFORMAT) index = NoninConst.PacketOperationCodePosition;
        // The sum wraps at 256 and covers the data bytes; for OPCODE_SETDATAFORMAT it also covers
        // the opcode and size bytes. For example, data 0x10, 0x20 sums to 0x30, or to 0xA3 after
        // adding 0x70 and 0x03.
        byte SUM = 0x00;
        for (int i = index; i < (Result.Length - 2); i++) {
          SUM += Result[i];
        }
        Result[Result.Length-2] = SUM;
        Result[Result.Length-1] = NoninConst.ETX;

      } else {
        Result = new byte[NoninConst.PacketInfoPosition + dataSize];
        Result[0] = NoninConst.STX;
        Result[NoninConst.PacketOperationCodePosition] = (byte)op;
        Result[NoninConst.PacketDataSizePosition] = dataSize;
        Result[3] = NoninConst.ETX;
      }
      Contents = new byte[Result.Length];
      Result.CopyTo(Contents, 0);      
    }
  }
}
