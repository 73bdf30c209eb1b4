/*
 * Copies the data block out of a raw frame: DataSize bytes starting at the ID code position, so
 * Data[0] is the ID code.
 */
using System;

namespace Ralvidor.Essentials.Nonin {
  public abstract class PacketData : PacketBase {
    public byte[] Data { get; protected set; }
    public PacketData() { }
    public PacketData(byte[] contents) : base(contents) {
      if (contents != null) {
        int DataSize = this.DataSize;
        if (DataSize > 0) {
          //В контенте Data[DataSize]+IDCode
          this.Data = new byte[DataSize];
          for (int Index = 0; Index < DataSize; Index++) {
            int Index1 = Index + NoninConst.PacketIDCodePosition;
            // Copying stops at the frame's end and leaves the rest zero; for example, a 6-byte
            // frame with size 4 fills Data[0] to Data[2] from bytes 3 to 5.
            if (Index1 >= contents.Length) break;
            Data[Index] = contents[Index1];
          }
        }
      }
    }
  }

}
