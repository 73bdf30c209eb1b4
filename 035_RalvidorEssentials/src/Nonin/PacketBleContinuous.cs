/*
 * Holds one continuous reading: status, battery, pulse, saturation and amplitude index, with flags
 * from the status byte exposed as properties. Bits 0x20, 0x02 and 0x08 mean their flag when set,
 * while SensorAlarm is true when bit 0x10 is clear.
 */
using System;
using System.Text;

namespace Ralvidor.Essentials.Nonin {
  public class PacketBleContinuous : PacketBleBase {

    public byte Status;
    public byte Battery;
    public Int16 Pulse;
    public Int16 Sat;
    public int AmplitudeIndex;
    
    public bool LowBatteries { get { return (Status & 0x20) > 0; } }
    /// <summary>
    /// Example: Status 0x30 gives LowBatteries true and SensorAlarm false, while Status 0x00 gives
    /// SensorAlarm true.
    /// </summary>
    public bool SensorAlarm { get { return (Status & 0x10) == 0; } }
    public bool WeakSignal { get { return (Status & 0x02) > 0; } }
    public bool Searching { get { return (Status & 0x08) > 0; } }


    public PacketBleContinuous(DateTimeOffset TimeOffset, int Counter) : base(BLEPacketType.Continuous, TimeOffset, Counter) {
    }
    
    public override string ToString() {
      var Result = new StringBuilder();

      Result.AppendFormat("Status {0} L:{1} SA:{2} WS:{3} SS:{4}", this.Status.ToString("X2"),this.LowBatteries, this.SensorAlarm, this.WeakSignal, this.Searching);
      Result.AppendFormat("Bat {0} ", this.Battery);
      Result.AppendFormat("Counter {0} ", this.Counter);
      Result.AppendFormat("AI {0} ", this.AmplitudeIndex);
      Result.AppendFormat("Sat {0} ", this.Sat);
      Result.AppendFormat("Pulse {0} ", this.Pulse);

      return Result.ToString();
    }
  }
}
