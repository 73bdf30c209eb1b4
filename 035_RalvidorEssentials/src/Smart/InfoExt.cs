/*
 * Decodes an eight-byte extended info record (status byte, three referent bytes, three shorts
 * bytes, electrode byte) and wraps it as InfoBoxInfoExt for PacketInfoEx's SD, battery, electrode
 * and referent queries. The status byte is unpacked the same way as in InfoDevice.
 */
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;


namespace Ralvidor.Essentials.Smart
{
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	unsafe internal struct InfoExt
	{

		[StructLayout(LayoutKind.Sequential, Size = 8)]
		unsafe public struct ContentsBuffer
		{
			public byte FixedElementField;
		}
		[FieldOffset(0)]
		internal ContentsBuffer contents;


		[FieldOffset(0)] 
		internal  byte     _Info;
		[FieldOffset(1)]
		internal byte referents1;
		[FieldOffset(2)]
		internal byte referents2;
		[FieldOffset(3)]
		internal byte referents3;
		[FieldOffset(4)]
		internal byte shorts1;
		[FieldOffset(5)]
		internal byte shorts2;
		[FieldOffset(6)]
		internal byte shorts3;
		[FieldOffset(7)]
		internal byte DryMode;


		public byte BatteryHealth { get { return (byte)(_Info & 7); } }
		public SDCardState SDState { get { return (SDCardState)(((_Info) & 56) >> 3); } }
		public bool AccellerometerActive { get { return ((_Info & 64) >0 ); } }
		public bool ImpedanceActive { get { return ((_Info & 128) > 0); } }

		/// <summary>
		/// The fields cover all eight bytes, so zeroing them first leaves unreached bytes zero; the
		/// loop then copies at most eight payload bytes.
		/// </summary>
		internal InfoExt(byte[] contents_, long DataLength)
		{
			int size = Marshal.SizeOf(typeof(InfoExt));
			_Info = 0;
			referents1 = 0;
			referents2 = 0;
			referents3 = 0;
			shorts1 = 0;
			shorts2 = 0;
			shorts3 = 0;
			DryMode = 0;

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
			return sb.ToString();
		}
	}

	// response from firmware version 8 and higher
		public class InfoBoxInfoExt : InfoBox, IInfoBoxSDState, IInfoBoxBatteryState, IInfoBoxElectrodeFlags, IInfoBoxReferents
		{
	
			/// <summary>
			/// The shorts bytes are decoded but this wrapper does not implement IInfoBoxShorts, so
			/// PacketInfoEx.ShortsBytes returns its one-zero-byte default for this record.
			/// </summary>
			InfoExt infoext__;
	
			public InfoBoxInfoExt(byte[] contents_, long DataLength)
			{
				infoext__ = new InfoExt(contents_, DataLength);
	
	
			}

		
			public SDCardState GetSDState()
			{
				return infoext__.SDState;
			}

			public int GetBatteryPercent()
			{
				return HealthToPercent(infoext__.BatteryHealth);
			}

			/// <summary>
			/// DryMode at offset 7 is cast directly to ElectrodeHardwareFlags.
			/// </summary>
			public ElectrodeHardwareFlags GetElectrodeFlags()
			{
				return (ElectrodeHardwareFlags)infoext__.DryMode;
			}

			public byte[] GetReferentBytes()
			{
				// Three bytes here, where InfoBoxInfoDevice adds a fourth high byte and
				// InfoBoxInfo64 gives eight.
				byte[] buf = new byte[3];
				buf[0] = infoext__.referents1;
				buf[1] = infoext__.referents2;
				buf[2] = infoext__.referents3;
				return buf;
			}

			public override string ToString()
			{
				return infoext__.ToString();
			}
		}
}
