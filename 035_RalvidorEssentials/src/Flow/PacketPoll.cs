/*
 * Adds no fields, so it keeps the base header-only struct and its size.
 */
namespace Ralvidor.Essentials.Flow {
  public class PacketPoll : PacketBase {
    public override void  UpdateHeaderData() {
      this.packetdata.header = this.packetdata.header;
    }

    public override string ToString() {
      return base.ToString();
    }

  }
}
