/*
 * Maps an acknowledgement packet onto a packed struct: the 17-byte base header, then CmdCtr at
 * offset 17 and Result at 18. A one-byte fixed buffer at offset 0 gives GetContents the struct's
 * address, and GetStructureSize reports 19 bytes, so the base SetBytes and GetBytes treat those
 * first 19 bytes as header and fields.
 */
using System.Runtime.InteropServices;

namespace Ralvidor.Essentials.Flow {
  /// <summary>
  /// Пакет подтверждения SPI
  /// </summary>
  public class PacketAck : PacketBase {
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct PacketAsk_ {
      [FieldOffset(0)]
      public PacketBase.PacketHeader_ header;
      [FieldOffset(17)]
      public byte CmdCtr;
      [FieldOffset(18)]
      public byte Result;
      [FieldOffset(0)]
      internal unsafe fixed byte Contents[1];
    }

    public PacketAsk_ packetdata;

    public AckResult Result { get { return (AckResult)packetdata.Result; } }

    /// <summary>
    /// Ensure the header data in the packet structure is filled in correctly
    /// </summary>
    public override void UpdateHeaderData() {
      base.packetdata.header = this.packetdata.header;
    }

    protected override unsafe byte* GetContents() {
      fixed (byte* p = this.packetdata.Contents) return p;
    }

    public override int GetStructureSize() {
      return Marshal.SizeOf(typeof(PacketAck.PacketAsk_));
    }

  }
}
