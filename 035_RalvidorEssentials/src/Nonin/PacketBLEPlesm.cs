/*
 * Wraps an Int16 sample array. SetData keeps the caller's array itself, so later changes to that
 * array show here.
 */
using System;

namespace Ralvidor.Essentials.Nonin {
  public class PacketBlePlesm: PacketBleBase {
    public Int16[] pdata = null;

    public PacketBlePlesm(DateTimeOffset TimeOffset, int Counter) : base(BLEPacketType.Plesm,TimeOffset,Counter) {
    }
    public void SetData(Int16[] pdata) {
      this.pdata = pdata;
    }
  }
}
