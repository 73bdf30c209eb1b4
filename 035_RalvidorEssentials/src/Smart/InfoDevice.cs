/*
 * Decodes a 32-byte device info record by overlaying named fields on the raw bytes, and wraps it
 * as InfoBoxInfoDevice, which answers PacketInfoEx's identification, disk, SD, battery, electrode
 * and referent queries. The InfoDevice constructor copies the payload into the overlay; the
 * wrapper's getters then read fields or unpack bits from the status byte at offset 0. Multi-byte
 * fields take the host's byte order because they are read straight from the copied bytes.
 */
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;


namespace Ralvidor.Essentials.Smart
{
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	unsafe internal struct InfoDevice
	{

		/// <summary>
		/// Sized to 32 bytes so that the address of its single byte marks the start of a 32-byte
		/// raw area, which the constructor writes past that byte by pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 32)]
		unsafe public struct ContentsBuffer
		{
			public byte FixedElementField;
		}
		[FieldOffset(0)]
		internal ContentsBuffer contents;


		/// <summary>
		/// Each named field sits at a fixed offset over the same bytes as contents, so copying raw
		/// bytes into contents sets all fields at once.
		/// </summary>
		[FieldOffset(0)] 
		internal  byte     _Info;
		[FieldOffset(1)]
		internal short deviceID;
		[FieldOffset(3)]
		internal short deviceNum;
		[FieldOffset(5)]
		internal short programVer;
		[FieldOffset(7)]
		internal short programSubVer;
		[FieldOffset(9)]
		internal byte referents1;
		[FieldOffset(10)]
		internal byte referents2;
		[FieldOffset(11)]
		internal byte referents3;
		[FieldOffset(12)]
		internal byte shorts1;
		[FieldOffset(13)]
		internal byte shorts2;
		[FieldOffset(14)]
		internal byte shorts3;
		[FieldOffset(15)]
		internal int TotalClusters;
		[FieldOffset(19)]
		internal int FreeClusters;
		[FieldOffset(23)]
		public int BytesPerCluster;
		[FieldOffset(27)]
		public byte BytesPerDiscrete;
		[FieldOffset(28)]
		internal byte ReferentsHi;
		[FieldOffset(29)]
		internal byte ShortsHi;
		[FieldOffset(30)]
		internal byte ChannelCount;
		[FieldOffset(31)]
		internal byte DryMode;

		/// <summary>
		/// Joins three bytes into a 24-bit value, lowest first: bytes 0x01, 0x02, 0x03 give
		/// 0x030201.
		/// </summary>
		public uint Shorts { get { return (uint)(shorts1 | (shorts2 << 8) | (shorts3 << 16)); } }
		/// <summary>
		/// The status byte packs battery health in bits 0-2, SD state in bits 3-5 and two flags in
		/// bits 6 and 7; for 0x4D this gives health 5, SD state 1, accelerometer true and impedance
		/// false.
		/// </summary>
		public byte BatteryHealth { get { return (byte)(_Info & 7); } }
		public SDCardState SDState { get { return (SDCardState)(((_Info) & 56) >> 3); } }
		public bool AccellerometerActive { get { return ((_Info & 64) >0 ); } }
		public bool ImpedanceActive { get { return ((_Info & 128) > 0); } }

		internal InfoDevice(byte[] contents_, long DataLength)
		{
			int size = Marshal.SizeOf(typeof(InfoDevice));
			// These zeroings together cover every byte of the 32-byte layout, so bytes that a
			// short payload does not reach stay zero.
			_Info = 0;
			deviceID = 0;
			deviceNum = 0;
			programVer = 0;
			programSubVer = 0;
			referents1 = 0;
			referents2 = 0;
			referents3 = 0;
			shorts1 = 0;
			shorts2 = 0;
			shorts3 = 0;
			TotalClusters = 0;
			FreeClusters = 0;
			BytesPerCluster = 0;
			BytesPerDiscrete = 0;
			ReferentsHi = 0;
			ShortsHi = 0;
			ChannelCount = 0;
			DryMode = 0;

			if (contents_ != null)
			{
				fixed (byte* _src = &this.contents.FixedElementField)
				{
					// Copies min(DataLength, size) bytes, so contents_ must hold at least that
					// many; with DataLength 20, bytes 0-19 arrive and FreeClusters receives only
					// its first byte.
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
			sb.Append(" SHORTS: ");
			sb.Append(Shorts);
			sb.Append(" TotalClusters: ");
			sb.Append(TotalClusters);
			sb.Append(" FreeClusters: ");
			sb.Append(FreeClusters);
			sb.Append(" BytesPerCluster: ");
			sb.Append(BytesPerCluster);
			sb.Append(" BytesPerDiscreet: ");
			sb.Append(BytesPerDiscrete);
			sb.Append(" RefHi: ");
			sb.Append(ReferentsHi);
			sb.Append(" ShortsHi: ");
			sb.Append(ShortsHi);
			return sb.ToString();
		}
	}

	
	// response from firmware version 15 and higher
		public class InfoBoxInfoDevice : InfoBox, IInfoBoxDeviceIdentification, IInfoBoxDiskInformation, IInfoBoxSDState, IInfoBoxBatteryState, IInfoBoxElectrodeFlags, IInfoBoxReferents
		{
	
			InfoDevice infodevice__;

			public InfoBoxInfoDevice(byte[] contents_, long DataLength)
			{
				infodevice__ = new InfoDevice(contents_, DataLength);
			}

			public short GetID()
			{
				return infodevice__.deviceID;
			}

			public uint GetSerialNumber()
			{
				// deviceNum is a signed short; it is read as an unsigned 16-bit value before widening,
				// e.g. 0x8000 becomes 0x00008000.
				return (uint)(ushort)infodevice__.deviceNum;
			}

			public short GetFirmwareMajor()
			{
				return infodevice__.programVer;
			}

			public short GetFirmwareMinor()
			{
				return infodevice__.programSubVer;
			}

			/// <summary>
			/// The int field is sign-extended to long, so raw bytes with the top bit set come out
			/// negative.
			/// </summary>
			public long GetTotalClusters()
			{
				return infodevice__.TotalClusters;
			}

			public long GetFreeClusters()
			{
				return infodevice__.FreeClusters;
			}

			public int GetBytesPerCluster()
			{
				return infodevice__.BytesPerCluster;
			}

			public int GetBytesPerSample() // 0x0A for 24-bit versions,0x0C for 32-bit versions
			{
				return infodevice__.BytesPerDiscrete;
			}
			public SDCardState GetSDState()
			{
				return infodevice__.SDState;
			}

			public int GetBatteryPercent()
			{
				return HealthToPercent(infodevice__.BatteryHealth);
			}

			public ElectrodeHardwareFlags GetElectrodeFlags()
			{
				return (ElectrodeHardwareFlags)infodevice__.DryMode;
			}

			/// <summary>
			/// Returns four bytes: the three low referent bytes from offsets 9-11, then ReferentsHi
			/// from offset 28.
			/// </summary>
			public byte[] GetReferentBytes()
			{
				byte[] buf = new byte[4];
				buf[0] = infodevice__.referents1;
				buf[1] = infodevice__.referents2;
				buf[2] = infodevice__.referents3;
				buf[3] = infodevice__.ReferentsHi;
				return buf;
			}


			public override string ToString()
			{
				return infodevice__.ToString();
			}
		}
}
