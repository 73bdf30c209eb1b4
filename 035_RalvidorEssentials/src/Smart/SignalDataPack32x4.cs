/*
 * Decodes one 32x4 signal packet; the layout matches 32x2, with SetParameters' last argument 4 and
 * offsets 2, 5 and 15 for subtype, status words and samples.
 */
namespace Ralvidor.Essentials.Smart
{
	public class SignalDataPack32x4 : SignalDataPackBase
	{
		/// <summary>
		/// 138 + 128*2 = 394 bytes, while PACKETDATASIZE_CHECK keeps 138.
		/// </summary>
		public const int PACKETDATASIZE = 138+128*2;
		public const int PACKETDATASIZE_CHECK = 138;

		public SignalDataPack32x4()
		{
			PacketDataSize = PACKETDATASIZE;
			SetParameters(4, 4, 8, 3, 4);
			SubTypePosition = 2;
			ServiceDataPosition = 5;
			SignalDataPosition = 15;
		}

		public override void SetData(byte[] contents_)
		{
			if (ChipCount == 0)
				return;
			// ServiceChannelCount must be at least 4, since indexes 0-3 are written below.
			ServiceData = new int[ServiceChannelCount];
			Signal = new int[TotalSignalChannelCount * Density];
			int packetType = contents_[SubTypePosition]; // 0 - ADS1292, 1 - AFE4400

			ServiceData[0] = packetType;
			ServiceData[1] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition);     // ADS signal status register
			ServiceData[2] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 4);    // AFE signal status register
			ServiceData[3] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 6); // impedance DAC on/off state + impedance range

			for (int i = 0; i < Signal.Length; i++)
			{
				Signal[i] = ByteProcess.GetInt3(contents_, SignalDataPosition + i * BPS);
			}
		}

	}


}
