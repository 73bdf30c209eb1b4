/*
 * Holds device info records. InfoBox is the common base and provides a health-level conversion.
 * Each subclass parses its bytes into an explicit-layout struct and exposes one value through an
 * interface method. Each struct copies at most min(DataLength, buffer size, contents_.Length)
 * bytes over zeroed fields, so missing bytes read as zero.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Ralvidor.Essentials.Smart
{
    public class InfoBox
    {
        public InfoBox()
        {

        }

        /// <summary>
        /// Maps a health level of 0–5 to a percentage, so 3 gives 50; any other level gives 0.
        /// </summary>
        public static int HealthToPercent(int health)
        {
            switch(health)
            {
                case 0: return 0 ;
                case 1: return 5 ;
                case 2: return 25;
                case 3: return 50;
                case 4: return 75;
                case 5: return 100;
            }
            return 0;
        }
    }


    /// <summary>
    /// Four-byte record of which only byte 0, the battery level, is read.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, CharSet = CharSet.Ansi)]
    internal unsafe struct InfoBattery
    {
        [FieldOffset(0)]
        internal fixed byte contents[4];

        [FieldOffset(0)]
        internal byte BatteryPercent;
        [FieldOffset(1)]
        internal byte reserved1;
        [FieldOffset(2)]
        internal byte reserved2;
        [FieldOffset(3)]
        internal byte reserved3;

        internal InfoBattery(byte[] contents_, long DataLength)
        {
            int n = Marshal.SizeOf(typeof(InfoBattery));
            BatteryPercent = 0;
            reserved1 = 0;
            reserved2 = 0;
            reserved3 = 0;
            if (contents_ != null)
            {
                fixed (byte* p = &contents[0])
                {
                    for (int i = 0; i < DataLength && i < 4 && i < contents_.Length; i++)
                        p[i] = contents_[i];
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("InfiBattery. BAT: ");
            sb.Append(BatteryPercent);
            return sb.ToString();
        }
    }

    public class InfoBoxInfoBattery : InfoBox, IInfoBoxBatteryState
    {
        private InfoBattery infoBattery__;
        public InfoBoxInfoBattery( byte[] contents_, long DataLength)
        {
            infoBattery__ = new InfoBattery(contents_, DataLength);
        }
        /// <summary>
        /// Returns byte 0 as received, so the result is 0–255 with no scaling.
        /// </summary>
        public int GetBatteryPercent()
        {
            return infoBattery__.BatteryPercent;
        }
        public override string ToString()
        {
            return infoBattery__.ToString();
        }
    }


    /// <summary>
    /// Eight-byte buffer whose byte 0 is the channel count; Reserved covers bytes 2–5.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, CharSet = CharSet.Ansi)]
    internal unsafe struct QChannels
    {
        [FieldOffset(0)]
        internal fixed byte contents[8];

        [FieldOffset(0)]
        internal byte qChannels;
        [FieldOffset(2)]
        internal uint Reserved;

        public QChannels(byte[] contents_, long DataLength)
        {
            int n = Marshal.SizeOf(typeof(Ids));
            qChannels = 0;
            Reserved = 0;
            if (contents_ != null)
            {
                fixed (byte* p = &contents[0])
                {
                    for (int i = 0; i < DataLength && i < 8 && i < contents_.Length; i++)
                        p[i] = contents_[i];
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(qChannels);
            return sb.ToString();
        }
    }


    public class InfoBoxQChannels : InfoBox, IInfoBoxChannelCount
    {
        private QChannels qchannels__;
        public InfoBoxQChannels(byte[] contents_, long DataLength)
        {
            qchannels__ = new QChannels(contents_, DataLength);
        }
        /// <summary>
        /// Returns byte 0 as received; a null or empty buffer gives 0.
        /// </summary>
        public int GetNumberOfChannels()
        {
            return qchannels__.qChannels;
        }
        public override string ToString()
        {
            return qchannels__.ToString();
        }
    }
}
