/*
 * Bit-flag data events. UserButton1–4 use bits 1–4 and UserButton5–8 use bits 20–23, and
 * UserButtonMask ORs all eight so a single AND tests for any user button.
 */
namespace Ralvidor.Essentials
{
	public enum DataEvent : uint
	{
		None = 0,

		Flash = 1,

		UserButton1 = 2,
		UserButton2 = 4,
		UserButton3 = 8,
		UserButton4 = 16,

		EventVideo = 128,
		Audio = 256,
		LeftAlign = 1024,
		RightAlign = 2048,
		Recording = 4096,
		Monitoring = 8192,
		EventAudio = 16384,//событие начала вывода звука
		EventEnternalSync = 32768,

		UserButton5 = 0x00100000,
		UserButton6 = 0x00200000,
		UserButton7 = 0x00400000,
		UserButton8 = 0x00800000,

		UserButtonMask = UserButton2 | UserButton3 | UserButton4 | UserButton1 |UserButton5 | UserButton6 | UserButton7 | UserButton8 
	}
}
