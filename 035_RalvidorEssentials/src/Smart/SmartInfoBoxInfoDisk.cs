/*
 * Decodes a 30-byte disk info record with cluster counts, cluster size, bytes-per-sample variants
 * and a FAT type, then wraps it as InfoBoxInfoDisk, which PacketInfoEx builds for
 * INFO_TYPE_INFO_DISK. The wrapper answers the IInfoBoxDiskInformation queries; FatType reaches
 * callers only through ToString, and the 8x8 and 64x8 fields through neither.
 */
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;


namespace Ralvidor.Essentials.Smart
{
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	unsafe internal struct InfoDisk
	{

		[StructLayout(LayoutKind.Sequential, Size = 30)]
		unsafe public struct ContentsBuffer
		{
			public byte FixedElementField;
		}
		[FieldOffset(0)]
		internal ContentsBuffer contents;

		/// <summary>
		/// Fills bytes 17-29 so that the field layout spans the full 30 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 13)]
		unsafe public struct ReservedBuffer
		{
			public byte FixedElementField;
		}
		[FieldOffset(0)]
		internal int TotalClusters;
		[FieldOffset(4)]
		internal int FreeClusters;
		[FieldOffset(8)]
		public int BytesPerCluster;
		[FieldOffset(12)]
		public byte BytesPerDiscrete;
		[FieldOffset(13)]
		public byte FatType;
		[FieldOffset(14)]
		public byte BytesPerDiscrete8x8;
		/// <summary>
		/// Takes two bytes at offsets 15-16 in host byte order.
		/// </summary>
		[FieldOffset(15)]
		public short BytesPerDiscrete64x8;
		[FieldOffset(17)]
		internal ReservedBuffer Reserved;
		internal InfoDisk(byte[] contents_, long DataLength)
		{
			int size = Marshal.SizeOf(typeof(InfoDisk));
			TotalClusters = 0;
			FreeClusters = 0;
			BytesPerCluster = 0;
			BytesPerDiscrete = 0;
			FatType = 0;
			BytesPerDiscrete8x8 = 0;
			BytesPerDiscrete64x8 = 0;
			if (contents_ != null)
			{
				fixed (byte* _src = &this.contents.FixedElementField)
				{
					// Copies at most 30 bytes; with DataLength 12, BytesPerDiscrete and everything
					// after it keep their zeroed values.
					for (int i = 0; i < DataLength && i < size; i++)
						_src[i] = contents_[i];
				}
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(" TotalClusters: ");
			sb.Append(TotalClusters);
			sb.Append(" FreeClusters: ");
			sb.Append(FreeClusters);
			sb.Append(" BytesPerCluster: ");
			sb.Append(BytesPerCluster);
			sb.Append(" BytesPerDiscreet: ");
			sb.Append(BytesPerDiscrete);
			sb.Append(" FAT: ");
			sb.Append(FatType);
			return sb.ToString();
		}
	}

	public class InfoBoxInfoDisk : InfoBox, IInfoBoxDiskInformation
		{
	
			InfoDisk infoDisk__;
			public InfoBoxInfoDisk(byte[] contents_, long DataLength)
			{
				infoDisk__ = new InfoDisk(contents_, DataLength);
	
			}

			/// <summary>
			/// The same value InfoBoxInfoDevice reports, read here from offset 0 instead of 15, and
			/// sign-extended to long.
			/// </summary>
			public long GetTotalClusters()
			{
				return infoDisk__.TotalClusters;
			}

			public long GetFreeClusters()
			{
				return infoDisk__.FreeClusters;
			}

			public int GetBytesPerCluster()
			{
				return infoDisk__.BytesPerCluster;
			}

			public int GetBytesPerSample() // 0x0A for 24-bit versions,0x0C for 32-bit versions
			{
				return infoDisk__.BytesPerDiscrete;
			}
	
	
		

			public override string ToString()
			{
				return infoDisk__.ToString();
			}
		}

}
