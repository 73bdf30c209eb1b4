/*
 * Decodes a 15-byte state record holding the status byte, recording size and limit, a battery
 * percentage, free clusters and a stand-by timeout, and wraps it as InfoBoxInfoState for
 * PacketInfoEx's recording, SD and battery queries. The four-byte fields sit at offsets 1, 5 and
 * 10, which the packed explicit layout allows without padding.
 */
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;


namespace Ralvidor.Essentials.Smart
{
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	unsafe internal struct InfoState
	{

		[StructLayout(LayoutKind.Sequential, Size = 15)]
		unsafe public struct ContentsBuffer
		{
			public byte FixedElementField;
		}
		[FieldOffset(0)]
		internal ContentsBuffer contents;

		[FieldOffset(0)] 
		internal  byte     _Info;
		[FieldOffset(1)]
		internal int RecordSize;
		[FieldOffset(5)]
		internal int RecordLimit; // maximum allowable record length used to calculate remained record length
		[FieldOffset(9)]
		internal byte BatteryPercent;
		[FieldOffset(10)]
		internal int FreeClusters;
		[FieldOffset(14)]
		internal byte StandByTimeOut;
		public byte BatteryHealth { get { return (byte)(_Info & 7); } }
		public SDCardState SDState { get { return (SDCardState)(((_Info) & 56) >> 3); } }
		public bool AccellerometerActive { get { return ((_Info & 64) >0 ); } }
		public bool ImpedanceActive { get { return ((_Info & 128) > 0); } }

		internal InfoState(byte[] contents_, long DataLength)
		{
			// Copies at most 15 bytes; the zeroed fields keep any bytes past DataLength at zero.
			int size = Marshal.SizeOf(typeof(InfoState));
			_Info = 0;
			RecordSize = 0;
			RecordLimit = 0;
			BatteryPercent = 0;
			FreeClusters = 0;
			StandByTimeOut = 0;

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
			sb.Append(" RecSize: ");
			sb.Append(RecordSize);
			sb.Append(" RecLimit: ");
			sb.Append(RecordLimit);
			sb.Append(" Free: ");
			sb.Append(FreeClusters);
			// BAT appears twice: first the three health bits of the status byte, then the separate
			// percentage byte at offset 9.
			sb.Append(" BAT: ");
			sb.Append(BatteryPercent);
			sb.Append(" TIMEOUT: ");
			sb.Append(StandByTimeOut);
			return sb.ToString();
		}
	}

	// from version 12 and higher
		public class InfoBoxInfoState : InfoBox, IInfoBoxRecording, IInfoBoxSDState, IInfoBoxBatteryState
		{
			/// <summary>
			/// FreeClusters is decoded but this wrapper does not implement IInfoBoxDiskInformation,
			/// so PacketInfoEx.FreeClusters reports 0 for this record.
			/// </summary>
			InfoState infostate__;
	
	
			public InfoBoxInfoState(byte[] contents_, long DataLength)
			{
				infostate__ = new InfoState(contents_, DataLength);
			}

			public int GetRecordLength()
			{
				return infostate__.RecordSize;
			}

			public int GetRecordLengthLimit()
			{
				return infostate__.RecordLimit;
			}
			public byte GetTimeOut()
			{
				return infostate__.StandByTimeOut;
			}
			public SDCardState GetSDState()
			{
				return infostate__.SDState;
			}

			public int GetBatteryPercent()
			{
				// Unlike the other boxes, the battery value is the byte at offset 9 as sent, not
				// HealthToPercent of the health bits.
				return infostate__.BatteryPercent; // % from 0 to 100
			}

		

			public override string ToString()
			{
				return infostate__.ToString();
			}
		}
}
