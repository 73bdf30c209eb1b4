/*
 * Lays out an acquisition stream packet: the 17-byte header, a channel byte at 17, a 32-bit sample
 * counter at 18 and a 16-bit sample frequency at 22, 24 bytes in all. The samples follow in
 * Data.Bytes, as split off by the base SetBytes. GetContents and GetStructureSize expose this
 * struct to the base copy routines, and UpdateHeaderData copies its header into the base
 * packetdata that the base ToString reads.
 */
using System;
using System.Linq;
using System.Text;

using System.Runtime.InteropServices;

namespace Ralvidor.Essentials.Flow {
  /// <summary>
  /// Пакет потоковой информации от Acquisition модулей 
  /// </summary>
  public class PacketStream : PacketBase {
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct PacketStream_ {
      [FieldOffset(0)]
      public PacketBase.PacketHeader_ header;
      [FieldOffset(17)]
      public byte ChnlID;
      [FieldOffset(17 + 1)]
      public UInt32 SampleCtr;
      [FieldOffset(17 + 1 + 4)]
      public UInt16 SampleFreq;
      [FieldOffset(0)]
      internal unsafe fixed byte Contents[1];
      public ChannelStreamID ChannelID { get { return (ChannelStreamID)this.ChnlID;} }
      /// <summary>
      /// True only for the three compact channel IDs; any other byte value, named in
      /// ChannelStreamID or not, gives false.
      /// </summary>
      public bool IsCompactStream { get { return ((this.ChannelID == ChannelStreamID.CHNL_1298_CMPCT) || (this.ChannelID == ChannelStreamID.CHNL_1299_2_CMPCT) || (this.ChannelID == ChannelStreamID.CHNL_1299_CMPCT)); } }
    }


    public PacketStream_ packetdata;

    public ChannelStreamID StreamID { get { return (ChannelStreamID)this.packetdata.ChnlID; } }
    internal ushort SampleFrequency { get { return this.packetdata.SampleFreq; } }
    internal UInt32 SampleControl { get { return this.packetdata.SampleCtr; } }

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
      return Marshal.SizeOf(typeof(PacketStream.PacketStream_));
    }

    public override string ToString() {
      StringBuilder Result = new StringBuilder();
      Result.Append(base.ToString());
      Result.Append(" CH: " + this.packetdata.ChnlID.ToString());
      Result.Append(" F: " + this.packetdata.SampleFreq.ToString());
      Result.Append(" C: " + this.packetdata.SampleCtr.ToString());
      Result.Append(" B: " + this.ByteCount.ToString());
      // Each data byte is printed as a decimal. ByteCount is zero when SetBytes found nothing
      // after the struct, and otherwise a multiple of 4.
      if (this.ByteCount!=0) {
        for (int i = 0; i < this.ByteCount; i++) {
          Result.Append(" "+ this.Data.Bytes[i].ToString());
        }
      }
      return Result.ToString();
    }

  }
}
