/*
 * Parses short device status records by overlaying named byte fields on a fixed byte buffer with
 * explicit layout. Each constructor zeroes the named fields and then copies the smallest of
 * DataLength, the buffer size and contents_.Length bytes. Short input therefore leaves the
 * remaining fields zero, and extra input is ignored. The named fields and properties read those
 * same bytes.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Ralvidor.Essentials.Smart
{
    /// <summary>
    /// Byte 0 is the stop cause. Reserved covers bytes 2–5, and byte 5 lies past the five copied
    /// bytes, so it is only ever zero from the constructor.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, CharSet = CharSet.Ansi)]
    internal unsafe struct RecordState
    {
        [FieldOffset(0)]
        internal fixed byte contents[5];

        [FieldOffset(0)]
        internal byte Cause_;
        [FieldOffset(2)]
        internal uint Reserved;

        public StopCause Cause { get { return (StopCause)Cause_; } }

        internal RecordState(byte[] contents_, long DataLength)
        {
            int n = Marshal.SizeOf(typeof(RecordState));
            Cause_ = 0;
            Reserved = 0;
            if (contents_ != null)
            {
                fixed (byte* p = &contents[0])
                {
                    // For example, a 3-byte contents_ with DataLength 10 copies bytes 0–2, and
                    // Cause comes from byte 0.
                    for (int i = 0; i < DataLength && i < 5 && i < contents_.Length; i++)
                        p[i] = contents_[i];
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CAUSE: ");
            sb.Append(Cause);
            return sb.ToString();
        }
    }

    /// <summary>
    /// Byte 1 is the stimulator battery level and byte 2 the stimulator state. Reserved2 at offset
    /// 3 lies past the three copied bytes, so the constructor leaves it zero.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, CharSet = CharSet.Ansi)]
    internal unsafe struct InfoStimState
    {
        [FieldOffset(0)]
        internal fixed byte contents[3];

        [FieldOffset(0)]
        internal byte Reserved1;
        [FieldOffset(1)]
        internal byte _StimBatteryPercent;
        [FieldOffset(2)]
        internal byte _StimState;
        [FieldOffset(3)]
        internal byte Reserved2;

        public byte StimBatteryPercent { get { return _StimBatteryPercent; } }
        public StimulatorState StimState { get { return (StimulatorState)_StimState; } }

        internal InfoStimState(byte[] contents_, long DataLength)
        {
            int n = Marshal.SizeOf(typeof(InfoStimState));
            Reserved1 = 0;
            _StimBatteryPercent = 0;
            _StimState = 0;
            Reserved2 = 0;
            if (contents_ != null)
            {
                fixed (byte* p = &contents[0])
                {
                    for (int i = 0; i < DataLength && i < 3 && i < contents_.Length; i++)
                        p[i] = contents_[i];
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("STIMBAT: ");
            sb.Append(StimBatteryPercent);
            sb.Append(" STIMSTATE: ");
            sb.Append(StimState);
            sb.Append(" RES1: ");
            sb.Append(Reserved1);
            sb.Append(" RES2: ");
            sb.Append(Reserved2);
            return sb.ToString();
        }
    }


    /// <summary>
    /// Two-byte record whose first byte is the raw dry-electrode state, which ToString shows as a
    /// number.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, CharSet = CharSet.Ansi)]
    internal unsafe struct DryElectrode
    {
        [FieldOffset(0)]
        internal fixed byte contents[2];

        [FieldOffset(0)]
        internal byte DryState;
        [FieldOffset(sizeof(byte))]
        internal byte Reserved;

        internal DryElectrode(byte[] contents_, long DataLength)
        {
            int n = Marshal.SizeOf(typeof(DryElectrode));
            DryState = 0;
            Reserved = 0;
            if (contents_ != null)
            {
                fixed (byte* p = &contents[0])
                {
                    for (int i = 0; i < DataLength && i < 2 && i < contents_.Length; i++)
                        p[i] = contents_[i];
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DRY STATE: ");
            sb.Append(DryState);
            return sb.ToString();
        }
    }
}
