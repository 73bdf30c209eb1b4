/*
 * Decodes a signal frame of at least 5 bytes into PlethData and ServiceData; shorter or null
 * contents leave both at 0.
 */
namespace Ralvidor.Essentials.Nonin {
  public class PacketSignals : PacketData {

    public NoninConst.SignalPacketPrecision Precision { get; private set; }
    public int PlethData { get; private set; }
    public int ServiceData { get; private set; }

    public PacketSignals(byte[] contents, NoninConst.SignalPacketPrecision Precision) : base(contents) {
      this.packetType = NoninConst.PacketType.Signal;
      this.Precision = Precision;
      if (contents != null && contents.Length > 4) {
        //Особенность CrossRoads - все значения signed 16-битные задаются числами без знака, отнимаем 0x8000;
        int value = (contents[1] << 8) | contents[2];
        // Example: raw 0x8000 gives 0, 0x0000 gives -32768 and 0xFFFF gives 32767.
        PlethData = value - 0x8000;

        // ServiceData keeps bytes 0, 3 and 4 in its low three bytes. The top byte is 0 when byte 4
        // equals the wrapping sum of bytes 0 to 3, and 0x7F otherwise.
        byte sum = 0; for (int i = 0; i < 4; i++) sum += contents[i];
        byte isSum = (byte)((contents[4] == sum) ? 0x00 : 0x7F);
        ServiceData = contents[0] | (contents[3] << 8) | (contents[4] << 16) | (isSum << 24);
      }
    }
  }
}
