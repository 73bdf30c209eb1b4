/*
 * Abstract base of the framed packets: the constructor copies the raw frame into Contents, and
 * OpCode, DataSize and IDCode read bytes 1, 2 and 3 of it. packetType starts as Unknown until a
 * derived class sets it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Ralvidor.Essentials.Nonin {
  /// <summary>
  /// Базовый пакет DTSx
  /// </summary>
  public abstract class PacketBase: IThreadablePacket {
    private NoninConst.PacketType _packetType = NoninConst.PacketType.Unknown;
    
    public NoninConst.PacketType packetType { get { return _packetType; } set { _packetType = value; } }    

    public int GetPacketTypeCode() {
      return (int)packetType;
    }
    public virtual int GetPacketSubTypeCode() {
      return 0;
    }
    /// <summary>
    /// These getters give 0 when Contents is null or too short; a 2-byte frame yields its byte 1 as
    /// OpCode but 0 for DataSize and IDCode.
    /// </summary>
    public byte OpCode { get { if (Contents != null) { if (Contents.Length > 1) return Contents[NoninConst.PacketOperationCodePosition]; } return 0; } }
    public int DataSize { get { if (Contents != null) { if (Contents.Length > 2) return Contents[NoninConst.PacketDataSizePosition]; } return 0; } }
    public byte IDCode { get { if (Contents != null) { if (Contents.Length > 3) return Contents[NoninConst.PacketIDCodePosition]; } return 0; } }
    public byte[] Contents { get; protected set; }
    public int ContentsLength { get { return Contents != null ? Contents.Length : 0; } }

    public PacketBase() { }

    /// <summary>
    /// A null argument leaves Contents null.
    /// </summary>
    public PacketBase(byte[] contents) {
      if (contents != null) {
        this.Contents = new byte[contents.Length];
        contents.CopyTo(this.Contents, 0);
      }
    }

    public override string ToString() {
      var Result = new StringBuilder();
      return Result.ToString();
    }

    public int GetDataSize() { return 0; }
  }
}
