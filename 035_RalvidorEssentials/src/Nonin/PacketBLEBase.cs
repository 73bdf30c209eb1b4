/*
 * Base for BLE packets, whose type, time offset and counter are fixed by the constructor. Clone is
 * a shallow MemberwiseClone, so arrays held by derived packets are shared with the copy.
 */
using System;

namespace Ralvidor.Essentials.Nonin {
  public class PacketBleBase : ICloneable{
    public BLEPacketType PacketType { get; private set; }
    public DateTimeOffset TimeOffset { get; private set; }
    public int Counter { get; private set; }
    
    public  PacketBleBase(BLEPacketType PacketType, DateTimeOffset TimeOffset, int Counter) {
      this.PacketType = PacketType;
      this.TimeOffset = TimeOffset;
      this.Counter = Counter;
    }

    public object Clone()
    {
      return this.MemberwiseClone();
    }
  }
}
