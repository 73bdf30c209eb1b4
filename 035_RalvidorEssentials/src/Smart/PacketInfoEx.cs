	/*
	 * Parses an extended info packet by picking, from the info type byte, one decoder box for the
	 * payload, then exposes the values such packets can carry as properties. Each property asks
	 * the box for a capability interface and falls back to a default when the box lacks it, so
	 * callers can read any property for any info type without checking the type first. The base
	 * PacketData supplies DataType, Data, GetDataLength and packetType.
	 */
	using System.Linq;
	using System.Text;


namespace Ralvidor.Essentials.Smart
{
// complete response AA BB CC 02 132..134 <packet type> <packetsubtype> ...
		public class PacketInfoEx : PacketData // to distiguish this packet from old first version info packet
		{
			/// <summary>
			/// Stays null when the info type matches no case below; every property then returns its
			/// default.
			/// </summary>
			InfoBox box = null;
			protected SmartConst.InfoType containedInfoType = SmartConst.InfoType.INFO_TYPE_UNDEFINED;
			public PacketInfoEx(byte[] contents)
				: base(contents)
			{

				
				containedInfoType = SmartConst.InfoType.INFO_TYPE_UNDEFINED;

				int len = GetDataLength();

				SmartConst.InfoType type = (SmartConst.InfoType)DataType;
				containedInfoType = type;
				// Each case hands the same payload and length to a different decoder; an unlisted
				// type builds nothing, but containedInfoType still records it.
				switch (type)
				{
				
				case SmartConst.InfoType.INFO_TYPE_IDS:
					box = new InfoBoxIDS(Data, len);
					break;
				case SmartConst.InfoType.INFO_TYPE_IDS_EX:
					box = new InfoBoxIDSEx(Data, len);
					break;

				case SmartConst.InfoType.INFO_TYPE_INFO:
					box = new InfoBoxInfo(Data, len);
					break;
				case SmartConst.InfoType.INFO_TYPE_INFO_2:
					box = new InfoBoxInfo2(Data, len);
					break;
				case SmartConst.InfoType.INFO_TYPE_INFO_16:
					box = new InfoBoxInfo16(Data, len);
					break;
				case SmartConst.InfoType.INFO_TYPE_INFO_64:
					box = new InfoBoxInfo64(Data, len);
					break;
				case SmartConst.InfoType.INFO_TYPE_INFO_EXT: // version 8+
					box = new InfoBoxInfoExt(Data, len);
					break;
				case SmartConst.InfoType.INFO_TYPE_STATE: // version 12+
					box = new InfoBoxInfoState(Data, len);
					break;
				case SmartConst.InfoType.INFO_TYPE_DEVICE: // version 15+
					box = new InfoBoxInfoDevice(Data, len);
					break;
				case SmartConst.InfoType.INFO_TYPE_INFO_DISK: // version 16+
					box = new InfoBoxInfoDisk(Data, len);
					break;

					case SmartConst.InfoType.INFO_TYPE_ADS_GAINS:
						box = new InfoBoxGains(Data, len);
						break;
					case SmartConst.InfoType.INFO_TYPE_CONSOLE_LINES:
						box = new InfoBoxSettings(Data, len);
						break;
					case SmartConst.InfoType.INFO_TYPE_QCHANNELS:
						box = new InfoBoxQChannels(Data, len);
						break;
					case SmartConst.InfoType.INFO_TYPE_INFO_BATTERY:
						box = new InfoBoxInfoBattery(Data, len);
						break;
			
				}
			}
			public short DeviceID
			{	get
				{
					// Returns 0 when the box cannot identify the device, for example for an
					// INFO_TYPE_STATE packet, whose InfoBoxInfoState lacks this interface.
					IInfoBoxDeviceIdentification  b = box as IInfoBoxDeviceIdentification ;
					if (b != null) return b.GetID();
					else return 0;
				}
			}

			public uint DeviceSerialNumber
			{
				get
				{
					IInfoBoxDeviceIdentification  b = box as IInfoBoxDeviceIdentification ;
					if (b != null) return b.GetSerialNumber();
					else return 0;
				}
			}

			public short ProgramVersion
			{
				get
				{
					IInfoBoxDeviceIdentification  b = box as IInfoBoxDeviceIdentification ;
					if (b != null) return b.GetFirmwareMajor();
					else return 0;
				}
			}

			public short ProgramSubVersion
			{
				get
				{
					IInfoBoxDeviceIdentification  b = box as IInfoBoxDeviceIdentification ;
					if (b != null) return b.GetFirmwareMinor();
					else return 0;
				}
			}

			public long TotalClusters
			{
				get
				{
					// Answered by InfoBoxInfoDevice and InfoBoxInfoDisk, which hold the cluster
					// counts at offsets 15 and 0 of their records; InfoBoxInfoState, which also
					// decodes FreeClusters, gives 0 here.
					IInfoBoxDiskInformation b = box as IInfoBoxDiskInformation;
					if (b != null) return b.GetTotalClusters();
					else return 0;
				}
			}

			public long FreeClusters
			{
				get
				{
					IInfoBoxDiskInformation b = box as IInfoBoxDiskInformation;
					if (b != null) return b.GetFreeClusters();
					else return 0;
				}
			}

			public long BytesPerCluster
			{
				get
				{
					IInfoBoxDiskInformation b = box as IInfoBoxDiskInformation;
					if (b != null) return b.GetBytesPerCluster();
					else return 0;
				}
			}

			public int BytesPerSample
			{
				get
				{
					IInfoBoxDiskInformation b = box as IInfoBoxDiskInformation;
					if (b != null) return b.GetBytesPerSample();
					else return 0;
				}
			}

			public int RecordLengthSeconds
			{
				get
				{
					// Answered by boxes implementing IInfoBoxRecording, such as InfoBoxInfoState;
					// the raw int field is passed through unchanged.
					IInfoBoxRecording b = box as IInfoBoxRecording;
					if (b != null) return b.GetRecordLength();
					else return 0;
				}
			}

			public int RecordLengthLimitSeconds
			{
				get
				{
					IInfoBoxRecording b = box as IInfoBoxRecording;
					if (b != null) return b.GetRecordLengthLimit();
					else return 0;
				}
			}

			public byte StandByTimeOutMinutes
			{
				get
				{
					IInfoBoxRecording b = box as IInfoBoxRecording;
					if (b != null) return b.GetTimeOut();
					else return 0;
				}
			}

			public SDCardState SDState
			{
				get
				{
					// Falls back to SD_CLOSED rather than 0 when the box carries no SD state.
					IInfoBoxSDState b = box as IInfoBoxSDState;
					if (b != null) return b.GetSDState();
					else return SDCardState.SD_CLOSED;
				}
			}

			public int BatteryPercents
			{
				get
				{
					// For InfoBoxInfoState this is the percentage byte as sent; InfoBoxInfoExt,
					// InfoBoxInfoDevice and InfoBoxInfo64 convert health bits through
					// HealthToPercent.
					IInfoBoxBatteryState b = box as IInfoBoxBatteryState;
					if (b != null) return b.GetBatteryPercent();
					else return 0;
				}
			}

			public byte[] RefBytes
			{
				get
				{
					// Array length depends on the box: 8 for INFO_TYPE_INFO_64, 4 for
					// INFO_TYPE_DEVICE, 3 for INFO_TYPE_INFO_EXT, and the fallback is one zero
					// byte, so callers must check Length rather than assume a size.
					IInfoBoxReferents b = box as IInfoBoxReferents;
					if (b != null) return b.GetReferentBytes();
					else
					{
						byte[] t = new byte[1];
						return t;
					}
				}
			}

			public byte[] ShortsBytes
			{
				get
				{
					IInfoBoxShorts b = box as IInfoBoxShorts;
					if (b != null) return b.GetShortsBytes();
					else
					{
						byte[] t = new byte[1];
						return t;
					}
				}
			}

			public ElectrodeHardwareFlags ElectrodeFlags
			{
				get
				{
					IInfoBoxElectrodeFlags b = box as IInfoBoxElectrodeFlags;
					if (b != null) return b.GetElectrodeFlags();
					else return ElectrodeHardwareFlags.Standard;
				}
			}

		public byte[] ADSGains
			{
				get
				{
				// Unlike the byte-array properties above, the fallback here is null, not a
				// one-byte array.
				IInfoBoxGains b = box as IInfoBoxGains;
				if (b != null)
				{
					return b.GetGains();

				}
				else return null;
				}
			}

			public WifiSettings Settings { get { IInfoBoxSettings b = box as IInfoBoxSettings; if (b != null)return b.GetWifiSettings(); return null; } }
			public int ChannelCount { get { IInfoBoxChannelCount b = box as IInfoBoxChannelCount; if (b != null)return b.GetNumberOfChannels(); return 0; } }


			/// <summary>
			/// Returns the info type byte read in the constructor, whether or not a box was built
			/// for it.
			/// </summary>
			public override int GetPacketSubTypeCode()
			{
				return (byte)containedInfoType;
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(packetType);
				sb.Append(" ");
				// Prints " no BOX" when the type matched no case.
				if (box != null)
					sb.Append(" " + box.ToString());
				else sb.Append(" no BOX");
				return sb.ToString();

			}
		}
}
