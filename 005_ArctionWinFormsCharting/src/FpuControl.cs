using System.Windows.Forms;
using System.Linq;
using System.Runtime.InteropServices;

#region Floating point control

/// <summary>
/// This class provides access to the precision control bits
/// of the floating point control word.
/// </summary>
internal class FpuControl
{
	/// <summary>  This enum is taken from Float.h defines of MSVC++, these belong to the precision control bits of the CPU control word</summary>
	internal enum FPU_PRECISION_CONTROL : int
	{
		_PC_64 = 0x0000,   // 64 bits
		_PC_53 = 0x00010000,   // 53 bits
		_PC_24 = 0x00020000    // 24 bits
	}
	/// <summary>
	/// _controlfp returns the control word after the change is applied. A mask of 0 leaves every
	/// bit alone, so passing 0 only reads the word.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
	private static extern int _controlfp(int newControlState, int mask);

	/// <summary>  Sets the CPU-control word (used to set floating point precision) </summary>
	internal static void SetPrecision(FPU_PRECISION_CONTROL precision)
	{
		// The mask 0x30000 covers only the two precision-control bits, so the other control-word
		// settings stay unchanged.
		_controlfp((int)precision, 0x00030000);
	}

	/// <summary>  Returns bits requested from floating point CPU control word </summary>
	internal static int GetPrecision()
	{

		int mask = 0x00030000;  // support for these bits at 0x00030000
		int currPrecision = 0;
		currPrecision = _controlfp(0, 0);   // query
		currPrecision &= mask;  // we are not interested about others bits
		// The result maps the masked bits to mantissa width, for example 0x10000 becomes 53. The
		// bit pattern 0x30000 falls through and returns -1.
		switch (currPrecision)
		{
			case 0x00000:
				return 64;
			case 0x10000:
				return 53;
			case 0x20000:
				return 24;
		};

		// in case of unknown bits
		return -1;

	}
}
#endregion
