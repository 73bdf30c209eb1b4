/*
 * Shared core of the SPI packets: a packed header, a byte data block, and SetBytes and GetBytes,
 * which move a raw buffer into and out of the packet. Each derived packet declares its own struct
 * with the header at offset 0 and exposes it through GetStructureSize and GetContents. The
 * constructor calls the virtual GetStructureSize, so StructureSize already holds the derived
 * struct's size. A buffer is split at StructureSize: the front goes into the struct and the rest
 * into Data.Bytes.
 */
using System;
using System.Linq;
using System.Text;

using System.Runtime.InteropServices;

namespace Ralvidor.Essentials.Flow {
  /// <summary>
  /// Базовый пакет SPI, содержащий заголовок
  /// </summary>
  public partial class PacketBase {
    /// <summary>
    /// The header is 17 bytes, which matches PacketSizeMin: Marker at 0 (4 bytes), size at 4 (2),
    /// Crc32 at 6 (4), TimeStamp at 10 (4), then one byte each for type, receiver and sender at 14,
    /// 15 and 16.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct PacketHeader_ {
      [FieldOffset(0)]
      public UInt32 Marker;
      [FieldOffset(SizePosition)]
      private ushort _PacketSize;
      [FieldOffset(CRCPosition)]
      public UInt32 Crc32;
      [FieldOffset(TimeStampPosition)]
      internal UInt32 TimeStamp;
      [FieldOffset(PackTypePosition)]
      private byte _PackType;
      [FieldOffset(ReceiveNodePosition)]
      private byte _ReceiveNodeID;
      [FieldOffset(SentNodePosition)]
      private byte _SentNodeID;

      public const UInt32 MarkerValue = 0x80000000;

      /// <summary>
      /// The setters truncate; for example, PacketSize = 70000 stores 4464, since only the low 16
      /// bits fit.
      /// </summary>
      public int PacketSize { get { return _PacketSize; } set {_PacketSize = (ushort)value;} }      
      public PacketType PackType { get { return (PacketType)_PackType; } set {_PackType = (byte)value;} }      
      public NodeID ReceiveNodeID { get { return (NodeID)_ReceiveNodeID; } set {_ReceiveNodeID = (byte)value;} }
      public NodeID SentNodeID { get { return (NodeID)_SentNodeID; } set {_SentNodeID = (byte)value; } }
    }

    /// <summary>
    /// All four arrays sit at offset 0 and so share one reference, which SetSize and SetBytes
    /// allocate as bytes. ShortCount and IntCount give the element counts for the wider views.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct DataUnion {
      [FieldOffset(0)]
      public byte[] Bytes;
      [FieldOffset(0)]
      public short[] Shorts;
      [FieldOffset(0)]
      public int[] Ints;
      [FieldOffset(0)]
      public float[] Floats;

      public void  SetSize(int BytesCount) {
        Bytes = new byte[BytesCount];
      }
    }


  ///<summary>для получения размера структуры для пакета без данных</summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct PacketEmpty_ {
      [FieldOffset(0)]
      public PacketBase.PacketHeader_ header;
      [FieldOffset(0)]
      internal unsafe fixed byte Contents[1];
    }



    public PacketEmpty_ packetdata;
    
    public DataUnion Data;
    
    public static bool PacketTypeValid(byte Value) { return Enum.IsDefined(typeof(PacketType), Value); }
    public static bool PacketSizeValid(int Value) { return ((Value >= PacketSizeMin) && (Value <= PacketSizeMax)); }
    public int ByteCount { get; private set; }
    public int ShortCount { get; private set; }
    internal int IntCount { get; private set; }

    public static bool IsMarker(UInt32 Value) { return (0x80000000 == Value); }
    public uint PrecalculatedCRC = 0;

    public const int SizePosition       = 4; //Только для Spi
    public const int CRCPosition        = 6;
    public const int TimeStampPosition  = 10;
    public const int PackTypePosition   = 14;
    public const int ReceiveNodePosition= 15;
    public const int SentNodePosition   = 16;
    public const int PacketSizeMin      = 17;
    public const int PacketSizeMax      = 2048;

    protected int StructureSize = 0;
    protected int PointerSize = 0;

    public PacketBase() {
      this.packetdata.header.Marker = PacketHeader_.MarkerValue;
      this.StructureSize = this.GetStructureSize();
      this.PointerSize = IntPtr.Size;
    }

    /// <summary>
    /// Ensure the header data in the packet structure is filled in correctly
    /// </summary>
    public virtual void UpdateHeaderData() {

    }

    /// <summary>
    /// Размер структуры пакета в байтах без блока Data
    /// </summary>
    /// <returns></returns>
    public virtual int GetStructureSize() {
      return Marshal.SizeOf(typeof(PacketBase.PacketEmpty_));
    }
    /// <summary>
    /// Повторение PacketCore.SetBytes
    /// </summary>
    /// <param name="buffer"></param>
    public virtual unsafe void SetBytes(Byte[] buffer) {
      // Example with a 24-byte struct: a 30-byte buffer leaves 6 data bytes, rounded down to 4, so
      // the last 2 are dropped. A 26-byte buffer leaves 2, raised to 4, so 2 are copied and 2 stay
      // zero. A 20-byte buffer gives no data block and overwrites only the first 20 struct bytes.
      int DataByteCount = buffer.Length - this.StructureSize; 
      if (DataByteCount>0) {
        int DataByteCount1 = DataByteCount / 4; if (DataByteCount1 == 0) DataByteCount1 = 1;//Из-за TimeStamp
        this.ByteCount = DataByteCount1*4;
        this.Data.Bytes = new byte[this.ByteCount];
        this.IntCount = this.ByteCount / 4;
        this.ShortCount = this.ByteCount / 2;
      } else {
        this.Data.Bytes = null;
        this.ByteCount = 0;
        this.IntCount = 0;
        this.ShortCount = 0;
      }
      int HeaderByteCount = Math.Min(buffer.Length, this.StructureSize);
      int CopyByteCount = Math.Min(this.ByteCount, Math.Max(DataByteCount, 0));
      fixed (byte* pbuffer = buffer) {
        byte* pcontents = this.GetContents();
        // Writes through the pointer from GetContents, which a derived packet points at its own
        // struct, so the header lands in the derived packetdata.
        for (int index = 0; index < HeaderByteCount; index++) pcontents[index] = pbuffer[index];

        if (this.ByteCount > 0) {
          fixed (byte* pdata = &(this.Data.Bytes[0])) {
            for (int index = 0; index < CopyByteCount; index++) pdata[index] = pbuffer[index + this.StructureSize];
          }
        }
      }
    }

    public unsafe byte[] GetBytes() {
      int DataLength = 0;
      if (this.Data.Bytes != null) DataLength = this.Data.Bytes.Length;
      // The length is StructureSize plus the data block, for example 24 + 4 = 28. The header bytes
      // are read from the derived struct as they stand.
      int Length = this.StructureSize + DataLength;
      byte[] Result = new byte[Length];
      fixed (byte* pbuffer = &Result[0]) {
        byte* pcontents = this.GetContents();
        for (int index = 0; index < this.StructureSize; index++) pbuffer[index] = pcontents[index];
        if (DataLength > 0) {
          fixed (byte* pdata = &(this.Data.Bytes[0])) {
            for (int index = 0; index < DataLength; index++) pbuffer[index + this.StructureSize] = pdata[index];
          }
        }
      }
      return Result;
    }



    /// <summary>
    /// Reads the base packetdata header, which in a derived packet matches only after
    /// UpdateHeaderData has copied it over.
    /// </summary>
    public override string ToString() {
      StringBuilder Result = new StringBuilder();
      Result.Append("Type: " + this.packetdata.header.PackType.ToString());
      Result.Append(" Size: " + this.packetdata.header.PacketSize.ToString());
      Result.Append(" R: " + this.packetdata.header.ReceiveNodeID.ToString());
      Result.Append(" S: " + this.packetdata.header.SentNodeID.ToString());
      return Result.ToString();
    }



  }
}
