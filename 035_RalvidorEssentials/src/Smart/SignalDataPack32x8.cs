/*
 * Decodes one 32x8 signal packet using the same offsets as 32x4, with SetParameters' last argument
 * 8.
 */
namespace Ralvidor.Essentials.Smart
{
	public class SignalDataPack32x8 : SignalDataPackBase
	{
		/// <summary>
		/// 394 + 128*3 = 778 bytes; PACKETDATASIZE_CHECK is only 10.
		/// </summary>
		public const int PACKETDATASIZE = 394 + 128*3;
		public const int PACKETDATASIZE_CHECK = 10;
	
		public SignalDataPack32x8()
		{
			PacketDataSize = PACKETDATASIZE;
			SetParameters(4, 4, 8, 3, 8);
			SubTypePosition = 2;
			ServiceDataPosition = 5;
			SignalDataPosition = 15;
		}

		public override void SetData(byte[] contents_)
		{
			if (ChipCount == 0)
				return;
			ServiceData = new int[ServiceChannelCount];
			Signal = new int[TotalSignalChannelCount * Density];
			// The subtype byte at offset 2 becomes ServiceData[0]; status words follow from
			// offsets 5, 9 and 11.
			int packetType = contents_[SubTypePosition]; // 0 - ADS1292, 1 - AFE4400

			ServiceData[0] = packetType;
			ServiceData[1] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition);     // ADS signal status register
			ServiceData[2] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 4);    // AFE signal status register
			ServiceData[3] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 6); // impedance DAC on/off state + impedance range

			// Reads Signal.Length values, each from 15 + i*BPS; contents_ must extend past the
			// last one.
			for (int i = 0; i < Signal.Length; i++)
			{
				Signal[i] = ByteProcess.GetInt3(contents_, SignalDataPosition + i * BPS);
			}
		}

	}

}
