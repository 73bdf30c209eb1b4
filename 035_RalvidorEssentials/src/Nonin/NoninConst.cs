/*
 * Constants for a byte-framed serial protocol: STX and ETX delimiters, positions within a frame,
 * ACK and NAK codes, and enums for packet kinds, operation codes, streaming formats and info
 * codes. GetPrecision maps a streaming format to a precision class, and OperationCodeValid checks
 * a raw byte against OperationCode.
 */
using System;

namespace Ralvidor.Essentials.Nonin {
  public static class NoninConst {
    public const byte STX = 0x02;
    public const byte ETX = 0x03;

    /// <summary>
    /// These are byte positions within a frame whose byte 0 is STX.
    /// </summary>
    public const int PacketOperationCodePosition = 1;
    public const int PacketDataSizePosition = 2;
    public const int PacketIDCodePosition = 3;
    public const int PacketInfoPosition = 4;

    public const byte CODE_ACK = 0x06;
    public const byte CODE_NAK = 0x15;

    public enum SignalPacketPrecision {
      Unknown,
      Low,
      High,
      Draft
    }

    /// <summary>
    /// None, Logacy and any unlisted value give Unknown.
    /// </summary>
    public static SignalPacketPrecision GetPrecision(StreamingDataFormat format) {
      switch (format) {
        case StreamingDataFormat.LowResolutionContinuous: return SignalPacketPrecision.Low;
        case StreamingDataFormat.HighResolutionContinuous: return SignalPacketPrecision.High;
        case StreamingDataFormat.OnePerSecond: return SignalPacketPrecision.Draft;
        case StreamingDataFormat.Episodic: return SignalPacketPrecision.Draft;
      }
      return SignalPacketPrecision.Unknown;
    }

    public enum PacketType {
      Unknown = 0,
      NAK = 1,
      ACK = 2,
      Operation = 3,
      OperationAnswer = 4,
      Signal = 5
    }

    public enum OperationCode : byte {
      OPCODE_SETDATAFORMAT = 0x70,
      OPCODE_GETREVISION = 0x73,
      OPCODE_GETINFO = 0x74,
      OPCODE_BLUETOOTH_TIMEOUT = 0x75,
      /// <summary>
      /// Each answer code is its request code with the 0x80 bit set; for example, 0x73 becomes
      /// 0xF3.
      /// </summary>
      OPCODE_GETREVISION_ANSWER = 0xF3,
      OPCODE_GETINFO_ANSWER = 0xF4,
      OPCODE_BLUETOOTH_TIMEOUT_ANSWER = 0xF5
    }

    public enum StreamingDataFormat : byte {
      None = 0x00,
      Logacy = 0x01,
      LowResolutionContinuous = 0x02,
      HighResolutionContinuous = 0x07,
      OnePerSecond = 0x08,
      Episodic = 0x0D
    }

    public enum InfoCode : byte {
      INFOCODE_SERIAL = 0x02,
      INFOCODE_BT_TIMEOUT = 0x04,
      INFOCODE_MODEL = 0x05
    }

    /// <summary>
    /// Passing a byte works because OperationCode's underlying type is byte; Enum.IsDefined throws
    /// for a mismatched integer type.
    /// </summary>
    public static bool OperationCodeValid(byte OpCode) {
      return Enum.IsDefined(typeof(OperationCode), OpCode);
    }
  }
}
