namespace Ralvidor.Essentials.Flow {
  public partial class PacketBase {
    /// <summary>
    /// First byte of this packet's structure; a packet with its own structure returns that one, so the bytes copied
    /// by SetBytes/GetBytes (StructureSize of them) fit it.
    /// </summary>
    protected virtual unsafe byte* GetContents() {
      fixed (byte* p = this.packetdata.Contents) return p;
    }
  }
}
