/*
 * Decodes one 202-byte 32x2 signal packet: SetData reads the subtype byte at offset 2, status
 * words at offsets 5, 9 and 11, then GetInt3 samples from offset 15.
 */
namespace Ralvidor.Essentials.Smart
{
	public class SignalDataPack32x2 : SignalDataPackBase
	{
		public const int PACKETDATASIZE = 202;
		public const int PACKETDATASIZE_CHECK = 202;
		public SignalDataPack32x2()
		{
			PacketDataSize = PACKETDATASIZE;
			SetParameters(4, 4, 8, 3, 2);
			SubTypePosition = 2;
			ServiceDataPosition = 5;
			SignalDataPosition = 15;
		}

		public override void SetData(byte[] contents_)
		{
			// Returns with nothing allocated when ChipCount is 0, so any earlier arrays survive.
			if (ChipCount == 0)
				return;
			ServiceData = new int[ServiceChannelCount];
			Signal = new int[TotalSignalChannelCount * Density];
			int packetType = contents_[SubTypePosition]; // 0 - ADS1292, 1 - AFE4400

			ServiceData[0] = packetType;
			ServiceData[1] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition);     // ADS signal status register
			ServiceData[2] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 4);    // AFE signal status register
			ServiceData[3] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 6); // impedance DAC on/off state + impedance range

			// Sample i is read at 15 + i*BPS, one position later than in the 24x2 packet.
			for (int i = 0; i < Signal.Length; i++)
			{
				Signal[i] = ByteProcess.GetInt3(contents_, SignalDataPosition + i * BPS);
			}
		}

	}
}
