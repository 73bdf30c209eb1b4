/*
 * Decodes one 24x2 signal packet: SetData reads a subtype byte, three status words and a block of
 * samples read with GetInt3, at offsets fixed in the constructor.
 */
namespace Ralvidor.Essentials.Smart
{
	public class SignalDataPack24x2 : SignalDataPackBase
	{
		public const int PACKETDATASIZE = 153;
		public const int PACKETDATASIZE_CHECK = 153;
		public SignalDataPack24x2()
		{
			PacketDataSize = PACKETDATASIZE;
			SetParameters(3, 4, 8, 3, 2);
			SubTypePosition = 2;
			ServiceDataPosition = 5;
			SignalDataPosition = 14;
		}

		public override void SetData(byte[] contents_)
		{
			// With ChipCount 0 the method returns before allocating, leaving ServiceData and
			// Signal as they were.
			if (ChipCount == 0)
				return;
			ServiceData = new int[ServiceChannelCount];
			Signal = new int[TotalSignalChannelCount * Density];
			int packetType = contents_[SubTypePosition]; // 0 - ADS1292, 1 - AFE4400

			ServiceData[0] = packetType;
			ServiceData[1] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition);     // ADS signal status register
			ServiceData[2] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 4);    // AFE signal status register
			ServiceData[3] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 6); // impedance DAC on/off state + impedance range

			// Sample i starts at 14 + i*BPS, e.g. sample 2 at 14 + 2*BPS; Signal.Length is
			// TotalSignalChannelCount * Density.
			for (int i = 0; i < Signal.Length; i++)
			{
				Signal[i] = ByteProcess.GetInt3(contents_, SignalDataPosition + i * BPS);
			}
		}

	}
}
