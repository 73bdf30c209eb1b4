/*
 * Decodes a three-byte light state record: the status byte at offset 0, unpacked into battery
 * health, SD state and two flags as in the other info records, followed by BatteryPercent and
 * StimBatteryPercent as single bytes.
 */
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace Ralvidor.Essentials.Smart
{
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	unsafe internal struct InfoStateLight
	{

		[StructLayout(LayoutKind.Sequential, Size = 3)]
		unsafe public struct ContentsBuffer
		{
			public byte FixedElementField;
		}
		[FieldOffset(0)]
		internal ContentsBuffer contents;


		[FieldOffset(0)] 
		internal  byte     _Info;
		[FieldOffset(1)]
		internal byte BatteryPercent;
		[FieldOffset(2)]
		internal byte StimBatteryPercent;
		/// <summary>
		/// For status byte 0x0E this yields health 6 and SD state 1, with both flags false.
		/// </summary>
		public byte BatteryHealth { get { return (byte)(_Info & 7); } }
		public SDCardState SDState { get { return (SDCardState)(((_Info) & 56) >> 3); } }
		public bool AccellerometerActive { get { return ((_Info & 64) >0 ); } }
		public bool ImpedanceActive { get { return ((_Info & 128) > 0); } }

		internal InfoStateLight(byte[] contents_, long DataLength)
		{
			// Copies at most three bytes; a shorter payload leaves the remaining fields zero.
			int size = Marshal.SizeOf(typeof(InfoStateLight));
			_Info = 0;
			BatteryPercent = 0;
			StimBatteryPercent = 0;

			if (contents_ != null)
			{
				fixed (byte* _src = &this.contents.FixedElementField)
				{
					for (int i = 0; i < DataLength && i < size; i++)
						_src[i] = contents_[i];
				}
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("BAT: ");
			sb.Append(BatteryHealth);
			sb.Append(" SD: ");
			sb.Append(SDState);
			sb.Append(" ACC: ");
			sb.Append(AccellerometerActive);
			sb.Append(" IMP: ");
			sb.Append(ImpedanceActive);
			// The second BAT label prints the percentage byte, whereas the first printed the
			// health bits.
			sb.Append(" BAT: ");
			sb.Append(BatteryPercent);
			sb.Append(" STIMBAT: ");
			sb.Append(StimBatteryPercent);
			return sb.ToString();
		}
	}

}
