using System.Runtime.InteropServices;

namespace Ralvidor.Essentials.Flow {
  /// <summary>
  /// Control Packet Request - Пакет запрошено устройство
  /// </summary>
  public class PacketControl : PacketBase {
    /// <summary>
    /// Структура пакета с шапкой пакета
    /// </summary>
    /// <remarks>
    /// <para>
    /// Порядок следования элементов соответсвует документу для разработчикам:
    ///   -	Introducing_the_Modular_Flow.doc 
    /// Выравнивание, согласно установкам RowKeyByte
    /// </para>
    /// </remarks>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct PacketControl_ {
      /// <summary>
      /// After the 17-byte header come the command counter at 17 and the two-byte command ID at
      /// 18-19.
      /// </summary>
      [FieldOffset(0)]
      public PacketBase.PacketHeader_ header;
      [FieldOffset(17)]
      public byte CmdCtr;
      [FieldOffset(18)]
      public ushort CmdID;
      [FieldOffset(0)]
      internal unsafe fixed byte Contents[1];
    }

    public PacketControl_ packetdata;

    internal byte CommandCounter { get { return this.packetdata.CmdCtr; } set { this.packetdata.CmdCtr = value; } }

    /// <summary>
    /// The setter narrows to a byte, so a stored ID is always 0-255 and its high byte is zero.
    /// </summary>
    internal CmdID CommandID { get { return(CmdID)this.packetdata.CmdID; } set { this.packetdata.CmdID = (byte)value; } }

    /// <summary>
    /// Ensure the header data in the packet structure is filled in correctly
    /// </summary>
    public override void  UpdateHeaderData() {
      // Copies this packet's header into the base structure, which is the one the base class
      // reads.
      base.packetdata.header = this.packetdata.header;
    }

    protected override unsafe byte* GetContents() {
      fixed (byte* p = this.packetdata.Contents) return p;
    }

    public override int GetStructureSize() {
      return Marshal.SizeOf(typeof(PacketControl.PacketControl_));
    }

    public override string ToString() {
      return base.ToString();
    }

 
  }
}
