/*
 * Bit-flag profile codes. The Smart profiles use bits 8–14, SmartsAndBFBMask covers bits 8–15, and
 * AnyWithoutSmarts is its exact complement.
 */
namespace Ralvidor.Essentials
{
	public enum CommutationProfileCode : uint
	{
		Unknown = 0,

		Base201 = 0x00000001,
		Base202 = 0x00000002,
		Base202FullEEG = 0x00000008,

		MCS = 0x00000010,

		SmartBCI24 = 0x00000100,
		SmartBCI32 = 0x00000200,
		SmartBCI64 = 0x00000400,
		SmartBFB2 = 0x00000800,
		SmartBFB8 = 0x00001000,
		SmartBFB16 = 0x00002000,
		SmartBFB6 = 0x00004000,

		AnyWithoutSmarts = 0xFFFF00FF,
		SmartsAndBFBMask = 0x0000FF00,

		All = 0xFFFFFFFF
	}
}
